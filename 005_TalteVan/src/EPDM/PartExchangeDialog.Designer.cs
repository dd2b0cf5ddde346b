namespace TalteVan.EPDM
{
    using Microsoft.VisualBasic;
    using Microsoft.VisualBasic.CompilerServices;
    using System;
    using System.CodeDom.Compiler;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Drawing;
    using System.Runtime.CompilerServices;
    using System.Windows.Forms;
    using System.Resources;
    using DevComponents.AdvTree;
    using DevComponents.DotNetBar;

    [DesignerGenerated()]
    internal partial class PartExchangeDialog : Form
    {
        private System.ComponentModel.IContainer components;

        [AccessedThroughProperty("cmdExecute")]
        private Button _cmdExecute;
        [AccessedThroughProperty("atPartExchanger")]
        private AdvTree _atPartExchanger;
        [AccessedThroughProperty("colFilename")]
        private DevComponents.AdvTree.ColumnHeader _colFilename;
        [AccessedThroughProperty("colAction")]
        private DevComponents.AdvTree.ColumnHeader _colAction;
        [AccessedThroughProperty("colEpdmComponent")]
        private DevComponents.AdvTree.ColumnHeader _colEpdmComponent;
        [AccessedThroughProperty("colEpdmPath")]
        private DevComponents.AdvTree.ColumnHeader _colEpdmPath;
        [AccessedThroughProperty("ElementStyle2")]
        private ElementStyle _ElementStyle2;
        [AccessedThroughProperty("ElementStyle1")]
        private ElementStyle _ElementStyle1;
        [AccessedThroughProperty("ElementStyle3")]
        private ElementStyle _ElementStyle3;
        [AccessedThroughProperty("colComponent")]
        private DevComponents.AdvTree.ColumnHeader _colComponent;
        [AccessedThroughProperty("colComponentPath")]
        private DevComponents.AdvTree.ColumnHeader _colComponentPath;
        [AccessedThroughProperty("colUiid")]
        private DevComponents.AdvTree.ColumnHeader _colUiid;
        [AccessedThroughProperty("colSelectionString")]
        private DevComponents.AdvTree.ColumnHeader _colSelectionString;
        [AccessedThroughProperty("colActionIndex")]
        private DevComponents.AdvTree.ColumnHeader _colActionIndex;
        [AccessedThroughProperty("tsmNoChanges")]
        private ToolStripMenuItem _tsmNoChanges;
        [AccessedThroughProperty("ToolStripMenuItem1")]
        private ToolStripSeparator _ToolStripMenuItem1;
        [AccessedThroughProperty("tsmSelectFolder")]
        private ToolStripMenuItem _tsmSelectFolder;
        [AccessedThroughProperty("tsmSaveAsGenerateNumber")]
        private ToolStripMenuItem _tsmSaveAsGenerateNumber;
        [AccessedThroughProperty("tsmSaveAsName")]
        private ToolStripMenuItem _tsmSaveAsName;
        [AccessedThroughProperty("ExchangeContextMenuStrip")]
        private ContextMenuStrip _ExchangeContextMenuStrip;
        [AccessedThroughProperty("tsmExchange")]
        private ToolStripMenuItem _tsmExchange;
        [AccessedThroughProperty("cmdHelp")]
        private Button _cmdHelp;
        [AccessedThroughProperty("tsmSaveAsModelName")]
        private ToolStripMenuItem _tsmSaveAsModelName;
        [AccessedThroughProperty("ImageListTree")]
        private ImageList _ImageListTree;

        //Das Formular überschreibt den Löschevorgang, um die Komponentenliste zu bereinigen.
        [DebuggerNonUserCode()]
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
                components.Dispose();

            base.Dispose(disposing);
        }

        //Windows Form-Designer benötigt diese Prozedur.
        [DebuggerStepThrough()]
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            ComponentResourceManager resources = new ComponentResourceManager(typeof(PartExchangeDialog));
            this.ImageListTree = new System.Windows.Forms.ImageList(this.components);
            this.cmdHelp = new System.Windows.Forms.Button();
            this.cmdExecute = new System.Windows.Forms.Button();
            this.atPartExchanger = new DevComponents.AdvTree.AdvTree();
            this.colFilename = new DevComponents.AdvTree.ColumnHeader();
            this.colAction = new DevComponents.AdvTree.ColumnHeader();
            this.colEpdmComponent = new DevComponents.AdvTree.ColumnHeader();
            this.colEpdmPath = new DevComponents.AdvTree.ColumnHeader();
            this.colComponent = new DevComponents.AdvTree.ColumnHeader();
            this.colComponentPath = new DevComponents.AdvTree.ColumnHeader();
            this.colUiid = new DevComponents.AdvTree.ColumnHeader();
            this.colSelectionString = new DevComponents.AdvTree.ColumnHeader();
            this.colActionIndex = new DevComponents.AdvTree.ColumnHeader();
            this.ExchangeContextMenuStrip = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.tsmNoChanges = new System.Windows.Forms.ToolStripMenuItem();
            this.tsmExchange = new System.Windows.Forms.ToolStripMenuItem();
            this.tsmSaveAsGenerateNumber = new System.Windows.Forms.ToolStripMenuItem();
            this.tsmSaveAsModelName = new System.Windows.Forms.ToolStripMenuItem();
            this.tsmSaveAsName = new System.Windows.Forms.ToolStripMenuItem();
            this.ToolStripMenuItem1 = new System.Windows.Forms.ToolStripSeparator();
            this.tsmSelectFolder = new System.Windows.Forms.ToolStripMenuItem();
            this.ElementStyle2 = new DevComponents.DotNetBar.ElementStyle();
            this.ElementStyle1 = new DevComponents.DotNetBar.ElementStyle();
            this.ElementStyle3 = new DevComponents.DotNetBar.ElementStyle();
            ((System.ComponentModel.ISupportInitialize)(this.atPartExchanger)).BeginInit();
            this.ExchangeContextMenuStrip.SuspendLayout();
            this.SuspendLayout();
            // 
            // ImageListTree
            // 
            this.ImageListTree.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("ImageListTree.ImageStream")));
            this.ImageListTree.TransparentColor = System.Drawing.Color.Transparent;
            this.ImageListTree.Images.SetKeyName(0, "Assembly");
            this.ImageListTree.Images.SetKeyName(1, "Part");
            this.ImageListTree.Images.SetKeyName(2, "Drawing");
            this.ImageListTree.Images.SetKeyName(3, "no");
            this.ImageListTree.Images.SetKeyName(4, "Save");
            this.ImageListTree.Images.SetKeyName(5, "Exchange");
            // 
            // cmdHelp
            // 
            this.cmdHelp.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.cmdHelp.Location = new System.Drawing.Point(1063, 362);
            this.cmdHelp.Name = "cmdHelp";
            this.cmdHelp.Size = new System.Drawing.Size(114, 30);
            this.cmdHelp.TabIndex = 9;
            this.cmdHelp.Text = "Hilfe";
            this.cmdHelp.UseVisualStyleBackColor = true;
            // 
            // cmdExecute
            // 
            this.cmdExecute.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.cmdExecute.Location = new System.Drawing.Point(943, 362);
            this.cmdExecute.Name = "cmdExecute";
            this.cmdExecute.Size = new System.Drawing.Size(114, 30);
            this.cmdExecute.TabIndex = 11;
            this.cmdExecute.Text = "Ausführen";
            this.cmdExecute.UseVisualStyleBackColor = true;
            // 
            // atPartExchanger
            // 
            this.atPartExchanger.AccessibleRole = System.Windows.Forms.AccessibleRole.Outline;
            this.atPartExchanger.AllowDrop = true;
            this.atPartExchanger.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.atPartExchanger.BackColor = System.Drawing.SystemColors.Window;
            // 
            // 
            // 
            this.atPartExchanger.BackgroundStyle.Class = "TreeBorderKey";
            this.atPartExchanger.BackgroundStyle.CornerType = DevComponents.DotNetBar.eCornerType.Square;
            this.atPartExchanger.CellEdit = true;
            this.atPartExchanger.Columns.Add(this.colFilename);
            this.atPartExchanger.Columns.Add(this.colAction);
            this.atPartExchanger.Columns.Add(this.colEpdmComponent);
            this.atPartExchanger.Columns.Add(this.colEpdmPath);
            this.atPartExchanger.Columns.Add(this.colComponent);
            this.atPartExchanger.Columns.Add(this.colComponentPath);
            this.atPartExchanger.Columns.Add(this.colUiid);
            this.atPartExchanger.Columns.Add(this.colSelectionString);
            this.atPartExchanger.Columns.Add(this.colActionIndex);
            this.atPartExchanger.ContextMenuStrip = this.ExchangeContextMenuStrip;
            this.atPartExchanger.DragDropEnabled = false;
            this.atPartExchanger.DragDropNodeCopyEnabled = false;
            this.atPartExchanger.ExpandButtonType = DevComponents.AdvTree.eExpandButtonType.Triangle;
            this.atPartExchanger.GridColumnLines = false;
            this.atPartExchanger.ImageList = this.ImageListTree;
            this.atPartExchanger.LicenseKey = "F962CEC7-CD8F-4911-A9E9-CAB39962FC1F";
            this.atPartExchanger.Location = new System.Drawing.Point(12, 12);
            this.atPartExchanger.MultiSelect = true;
            this.atPartExchanger.MultiSelectRule = DevComponents.AdvTree.eMultiSelectRule.AnyNode;
            this.atPartExchanger.Name = "atPartExchanger";
            this.atPartExchanger.NodeStyle = this.ElementStyle2;
            this.atPartExchanger.ParentFieldNames = "Id, Parent";
            this.atPartExchanger.PathSeparator = ";";
            this.atPartExchanger.Size = new System.Drawing.Size(1165, 341);
            this.atPartExchanger.Styles.Add(this.ElementStyle2);
            this.atPartExchanger.Styles.Add(this.ElementStyle1);
            this.atPartExchanger.Styles.Add(this.ElementStyle3);
            this.atPartExchanger.TabIndex = 17;
            this.atPartExchanger.Text = "AdvTree1";
            // 
            // colFilename
            // 
            this.colFilename.ColumnName = "ComponentName";
            this.colFilename.DataFieldName = "ComponentName";
            this.colFilename.Editable = false;
            this.colFilename.Name = "colFilename";
            this.colFilename.SortingEnabled = false;
            this.colFilename.Text = "Dateiname";
            this.colFilename.Width.Absolute = 230;
            this.colFilename.Width.AutoSizeMinHeader = true;
            // 
            // colAction
            // 
            this.colAction.ColumnName = "Action";
            this.colAction.DataFieldName = "Action";
            this.colAction.Editable = false;
            this.colAction.Name = "colAction";
            this.colAction.SortingEnabled = false;
            this.colAction.Text = "Aktion";
            this.colAction.Width.Absolute = 40;
            this.colAction.Width.AutoSizeMinHeader = true;
            // 
            // colEpdmComponent
            // 
            this.colEpdmComponent.ColumnName = "ExchangeComponentName";
            this.colEpdmComponent.DataFieldName = "ExchangeComponentName";
            this.colEpdmComponent.Editable = false;
            this.colEpdmComponent.Name = "colEpdmComponent";
            this.colEpdmComponent.SortingEnabled = false;
            this.colEpdmComponent.Text = "EPDM Komponente";
            this.colEpdmComponent.Width.Absolute = 200;
            this.colEpdmComponent.Width.AutoSizeMinHeader = true;
            // 
            // colEpdmPath
            // 
            this.colEpdmPath.ColumnName = "ExchangeComponentDirectory";
            this.colEpdmPath.DataFieldName = "ExchangeComponentDirectory";
            this.colEpdmPath.Editable = false;
            this.colEpdmPath.Name = "colEpdmPath";
            this.colEpdmPath.SortingEnabled = false;
            this.colEpdmPath.Text = "EPDM Pfad ";
            this.colEpdmPath.Width.Absolute = 300;
            this.colEpdmPath.Width.AutoSizeMinHeader = true;
            // 
            // colComponent
            // 
            this.colComponent.ColumnName = "ComponentName";
            this.colComponent.DataFieldName = "ComponentName";
            this.colComponent.Editable = false;
            this.colComponent.Name = "colComponent";
            this.colComponent.Text = "Komponente";
            this.colComponent.Width.Absolute = 200;
            this.colComponent.Width.AutoSizeMinHeader = true;
            // 
            // colComponentPath
            // 
            this.colComponentPath.ColumnName = "ComponentDirectory";
            this.colComponentPath.DataFieldName = "ComponentDirectory";
            this.colComponentPath.Editable = false;
            this.colComponentPath.Name = "colComponentPath";
            this.colComponentPath.Text = "Pfad";
            this.colComponentPath.Width.Absolute = 300;
            this.colComponentPath.Width.AutoSizeMinHeader = true;
            // 
            // colUiid
            // 
            this.colUiid.ColumnName = "Uiid";
            this.colUiid.DataFieldName = "Uiid";
            this.colUiid.Editable = false;
            this.colUiid.Name = "colUiid";
            this.colUiid.Text = "UIID";
            this.colUiid.Width.Absolute = 230;
            this.colUiid.Width.AutoSizeMinHeader = true;
            // 
            // colSelectionString
            // 
            this.colSelectionString.ColumnName = "SelectionString";
            this.colSelectionString.DataFieldName = "SelectionString";
            this.colSelectionString.Editable = false;
            this.colSelectionString.Name = "colSelectionString";
            this.colSelectionString.Text = "Selektions String";
            this.colSelectionString.Visible = false;
            this.colSelectionString.Width.Absolute = 150;
            // 
            // colActionIndex
            // 
            this.colActionIndex.ColumnName = "ActionIndex";
            this.colActionIndex.DataFieldName = "ActionIndex";
            this.colActionIndex.Editable = false;
            this.colActionIndex.Name = "colActionIndex";
            this.colActionIndex.Text = "Aktion-Index";
            this.colActionIndex.Visible = false;
            this.colActionIndex.Width.Absolute = 150;
            // 
            // ExchangeContextMenuStrip
            // 
            this.ExchangeContextMenuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.tsmNoChanges,
            this.tsmExchange,
            this.tsmSaveAsGenerateNumber,
            this.tsmSaveAsModelName,
            this.tsmSaveAsName,
            this.ToolStripMenuItem1,
            this.tsmSelectFolder});
            this.ExchangeContextMenuStrip.Name = "AssemblyContextMenuStrip";
            this.ExchangeContextMenuStrip.Size = new System.Drawing.Size(299, 142);
            // 
            // tsmNoChanges
            // 
            this.tsmNoChanges.Name = "tsmNoChanges";
            this.tsmNoChanges.Size = new System.Drawing.Size(298, 22);
            this.tsmNoChanges.Text = "Keine Änderung";
            // 
            // tsmExchange
            // 
            this.tsmExchange.Name = "tsmExchange";
            this.tsmExchange.Size = new System.Drawing.Size(298, 22);
            this.tsmExchange.Text = "Austauschen";
            // 
            // tsmSaveAsGenerateNumber
            // 
            this.tsmSaveAsGenerateNumber.Name = "tsmSaveAsGenerateNumber";
            this.tsmSaveAsGenerateNumber.Size = new System.Drawing.Size(298, 22);
            this.tsmSaveAsGenerateNumber.Text = "Speichern unter... (mit Nummergenerator)";
            // 
            // tsmSaveAsModelName
            // 
            this.tsmSaveAsModelName.Name = "tsmSaveAsModelName";
            this.tsmSaveAsModelName.Size = new System.Drawing.Size(298, 22);
            this.tsmSaveAsModelName.Text = "Speichern unter... (verwende Modellname)";
            this.tsmSaveAsModelName.Visible = false;
            // 
            // tsmSaveAsName
            // 
            this.tsmSaveAsName.Name = "tsmSaveAsName";
            this.tsmSaveAsName.Size = new System.Drawing.Size(298, 22);
            this.tsmSaveAsName.Text = "Speichern unter...";
            // 
            // ToolStripMenuItem1
            // 
            this.ToolStripMenuItem1.Name = "ToolStripMenuItem1";
            this.ToolStripMenuItem1.Size = new System.Drawing.Size(295, 6);
            // 
            // tsmSelectFolder
            // 
            this.tsmSelectFolder.Name = "tsmSelectFolder";
            this.tsmSelectFolder.Size = new System.Drawing.Size(298, 22);
            this.tsmSelectFolder.Text = "Speicherort wählen";
            // 
            // ElementStyle2
            // 
            this.ElementStyle2.CornerType = DevComponents.DotNetBar.eCornerType.Square;
            this.ElementStyle2.Name = "ElementStyle2";
            this.ElementStyle2.TextColor = System.Drawing.SystemColors.ControlText;
            // 
            // ElementStyle1
            // 
            this.ElementStyle1.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(221)))), ((int)(((byte)(230)))), ((int)(((byte)(247)))));
            this.ElementStyle1.BackColor2 = System.Drawing.Color.FromArgb(((int)(((byte)(138)))), ((int)(((byte)(168)))), ((int)(((byte)(228)))));
            this.ElementStyle1.BackColorGradientAngle = 90;
            this.ElementStyle1.BorderBottom = DevComponents.DotNetBar.eStyleBorderType.Solid;
            this.ElementStyle1.BorderBottomWidth = 1;
            this.ElementStyle1.BorderColor = System.Drawing.Color.DarkGray;
            this.ElementStyle1.BorderLeft = DevComponents.DotNetBar.eStyleBorderType.Solid;
            this.ElementStyle1.BorderLeftWidth = 1;
            this.ElementStyle1.BorderRight = DevComponents.DotNetBar.eStyleBorderType.Solid;
            this.ElementStyle1.BorderRightWidth = 1;
            this.ElementStyle1.BorderTop = DevComponents.DotNetBar.eStyleBorderType.Solid;
            this.ElementStyle1.BorderTopWidth = 1;
            this.ElementStyle1.CornerDiameter = 4;
            this.ElementStyle1.CornerType = DevComponents.DotNetBar.eCornerType.Square;
            this.ElementStyle1.Description = "Blue";
            this.ElementStyle1.Name = "ElementStyle1";
            this.ElementStyle1.PaddingBottom = 1;
            this.ElementStyle1.PaddingLeft = 1;
            this.ElementStyle1.PaddingRight = 1;
            this.ElementStyle1.PaddingTop = 1;
            this.ElementStyle1.TextColor = System.Drawing.Color.Black;
            // 
            // ElementStyle3
            // 
            this.ElementStyle3.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(77)))), ((int)(((byte)(108)))), ((int)(((byte)(152)))));
            this.ElementStyle3.BackColor2 = System.Drawing.Color.Navy;
            this.ElementStyle3.BackColorGradientAngle = 90;
            this.ElementStyle3.BorderBottom = DevComponents.DotNetBar.eStyleBorderType.Solid;
            this.ElementStyle3.BorderBottomWidth = 1;
            this.ElementStyle3.BorderColor = System.Drawing.Color.Navy;
            this.ElementStyle3.BorderLeft = DevComponents.DotNetBar.eStyleBorderType.Solid;
            this.ElementStyle3.BorderLeftWidth = 1;
            this.ElementStyle3.BorderRight = DevComponents.DotNetBar.eStyleBorderType.Solid;
            this.ElementStyle3.BorderRightWidth = 1;
            this.ElementStyle3.BorderTop = DevComponents.DotNetBar.eStyleBorderType.Solid;
            this.ElementStyle3.BorderTopWidth = 1;
            this.ElementStyle3.CornerDiameter = 4;
            this.ElementStyle3.CornerType = DevComponents.DotNetBar.eCornerType.Square;
            this.ElementStyle3.Description = "BlueNight";
            this.ElementStyle3.Name = "ElementStyle3";
            this.ElementStyle3.PaddingBottom = 1;
            this.ElementStyle3.PaddingLeft = 1;
            this.ElementStyle3.PaddingRight = 1;
            this.ElementStyle3.PaddingTop = 1;
            this.ElementStyle3.TextColor = System.Drawing.Color.White;
            // 
            // PartExchangeDialog
            // 
            this.AcceptButton = this.cmdExecute;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(1189, 402);
            this.Controls.Add(this.atPartExchanger);
            this.Controls.Add(this.cmdExecute);
            this.Controls.Add(this.cmdHelp);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "PartExchangeDialog";
            this.Text = "Komponenten austauschen";
            ((System.ComponentModel.ISupportInitialize)(this.atPartExchanger)).EndInit();
            this.ExchangeContextMenuStrip.ResumeLayout(false);
            this.ResumeLayout(false);
        }
        internal virtual Button cmdExecute
        {
            get { return this._cmdExecute; }

            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                EventHandler handler = cmdExecute_Click;
                Button temp = this._cmdExecute;
                if (temp != null)
                {
                    temp.Click -= handler;
                }

                this._cmdExecute = value;
                temp = this._cmdExecute;
                if (temp != null)
                {
                    temp.Click += handler;
                }
            }
        }

        private AdvTree atPartExchanger
        {
            get { return this._atPartExchanger; }

            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                this._atPartExchanger = value;
            }
        }

        private DevComponents.AdvTree.ColumnHeader colFilename
        {
            get { return this._colFilename; }

            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                this._colFilename = value;
            }
        }

        private DevComponents.AdvTree.ColumnHeader colAction
        {
            get { return this._colAction; }

            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                this._colAction = value;
            }
        }

        private DevComponents.AdvTree.ColumnHeader colEpdmComponent
        {
            get { return this._colEpdmComponent; }

            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                this._colEpdmComponent = value;
            }
        }

        private DevComponents.AdvTree.ColumnHeader colEpdmPath
        {
            get { return this._colEpdmPath; }

            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                this._colEpdmPath = value;
            }
        }

        internal virtual ElementStyle ElementStyle2
        {
            get { return this._ElementStyle2; }

            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                this._ElementStyle2 = value;
            }
        }

        internal virtual ElementStyle ElementStyle1
        {
            get { return this._ElementStyle1; }

            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                this._ElementStyle1 = value;
            }
        }

        internal virtual ElementStyle ElementStyle3
        {
            get { return this._ElementStyle3; }

            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                this._ElementStyle3 = value;
            }
        }

        private DevComponents.AdvTree.ColumnHeader colComponent
        {
            get { return this._colComponent; }

            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                this._colComponent = value;
            }
        }

        private DevComponents.AdvTree.ColumnHeader colComponentPath
        {
            get { return this._colComponentPath; }

            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                this._colComponentPath = value;
            }
        }

        private DevComponents.AdvTree.ColumnHeader colUiid
        {
            get { return this._colUiid; }

            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                this._colUiid = value;
            }
        }

        private DevComponents.AdvTree.ColumnHeader colSelectionString
        {
            get { return this._colSelectionString; }

            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                this._colSelectionString = value;
            }
        }

        private DevComponents.AdvTree.ColumnHeader colActionIndex
        {
            get { return this._colActionIndex; }

            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                this._colActionIndex = value;
            }
        }

        private ToolStripMenuItem tsmNoChanges
        {
            get { return this._tsmNoChanges; }

            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                EventHandler handler = Tsm_Click;
                ToolStripMenuItem temp = this._tsmNoChanges;
                if (temp != null)
                {
                    temp.Click -= handler;
                }

                this._tsmNoChanges = value;
                temp = this._tsmNoChanges;
                if (temp != null)
                {
                    temp.Click += handler;
                }
            }
        }

        internal virtual ToolStripSeparator ToolStripMenuItem1
        {
            get { return this._ToolStripMenuItem1; }

            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                this._ToolStripMenuItem1 = value;
            }
        }

        private ToolStripMenuItem tsmSelectFolder
        {
            get { return this._tsmSelectFolder; }

            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                EventHandler handler = Tsm_Click;
                ToolStripMenuItem temp = this._tsmSelectFolder;
                if (temp != null)
                {
                    temp.Click -= handler;
                }

                this._tsmSelectFolder = value;
                temp = this._tsmSelectFolder;
                if (temp != null)
                {
                    temp.Click += handler;
                }
            }
        }

        private ToolStripMenuItem tsmSaveAsGenerateNumber
        {
            get { return this._tsmSaveAsGenerateNumber; }

            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                EventHandler handler = Tsm_Click;
                ToolStripMenuItem temp = this._tsmSaveAsGenerateNumber;
                if (temp != null)
                {
                    temp.Click -= handler;
                }

                this._tsmSaveAsGenerateNumber = value;
                temp = this._tsmSaveAsGenerateNumber;
                if (temp != null)
                {
                    temp.Click += handler;
                }
            }
        }

        private ToolStripMenuItem tsmSaveAsName
        {
            get { return this._tsmSaveAsName; }

            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                EventHandler handler = Tsm_Click;
                ToolStripMenuItem temp = this._tsmSaveAsName;
                if (temp != null)
                {
                    temp.Click -= handler;
                }

                this._tsmSaveAsName = value;
                temp = this._tsmSaveAsName;
                if (temp != null)
                {
                    temp.Click += handler;
                }
            }
        }

        private ContextMenuStrip ExchangeContextMenuStrip
        {
            get { return this._ExchangeContextMenuStrip; }

            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                CancelEventHandler handler1 = ExchangeContextMenuStrip_Opening;
                EventHandler handler2 = ExchangeContextMenuStrip_Opened;
                ContextMenuStrip temp = this._ExchangeContextMenuStrip;
                if (temp != null)
                {
                    temp.Opening -= handler1;
                    temp.Opened -= handler2;
                }

                this._ExchangeContextMenuStrip = value;
                temp = this._ExchangeContextMenuStrip;
                if (temp != null)
                {
                    temp.Opening += handler1;
                    temp.Opened += handler2;
                }
            }
        }

        private ToolStripMenuItem tsmExchange
        {
            get { return this._tsmExchange; }

            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                EventHandler handler = Tsm_Click;
                ToolStripMenuItem temp = this._tsmExchange;
                if (temp != null)
                {
                    temp.Click -= handler;
                }

                this._tsmExchange = value;
                temp = this._tsmExchange;
                if (temp != null)
                {
                    temp.Click += handler;
                }
            }
        }

        private Button cmdHelp
        {
            get { return this._cmdHelp; }

            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                this._cmdHelp = value;
            }
        }

        internal virtual ToolStripMenuItem tsmSaveAsModelName
        {
            get { return this._tsmSaveAsModelName; }

            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                EventHandler handler = Tsm_Click;
                ToolStripMenuItem temp = this._tsmSaveAsModelName;
                if (temp != null)
                {
                    temp.Click -= handler;
                }

                this._tsmSaveAsModelName = value;
                temp = this._tsmSaveAsModelName;
                if (temp != null)
                {
                    temp.Click += handler;
                }
            }
        }

        private ImageList ImageListTree
        {
            get { return this._ImageListTree; }

            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                this._ImageListTree = value;
            }
        }
    }
}
