namespace TalteVan.Forms
{
    using System;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Drawing;
    using System.Runtime.CompilerServices;
    using System.Windows.Forms;
    using Microsoft.VisualBasic.CompilerServices;

    [DesignerGenerated]
    public partial class CopyMasterAssemblyDialog : Form
    {
        private IContainer components;

        [AccessedThroughProperty("cbxMasterSheetNameStaysTheSame")]
        private CheckBox _cbxMasterSheetNameStaysTheSame;

        [AccessedThroughProperty("tbxPathOfMasterAssembly")]
        private TextBox _tbxPathOfMasterAssembly;

        [AccessedThroughProperty("tbxNewMasterSheetName")]
        private TextBox _tbxNewMasterSheetName;

        [AccessedThroughProperty("btnCopy")]
        private Button _btnCopy;

        [AccessedThroughProperty("btnCancel")]
        private Button _btnCancel;

        [AccessedThroughProperty("lblPathMasterAssembly")]
        private Label _lblPathMasterAssembly;

        [AccessedThroughProperty("lblNewMasterSheetName")]
        private Label _lblNewMasterSheetName;

        [AccessedThroughProperty("btnSelectMasterAssemblyPath")]
        private Button _btnSelectMasterAssemblyPath;

        [AccessedThroughProperty("lblMacroSheetWillBeSavedOnCopyInfo")]
        private Label _lblMacroSheetWillBeSavedOnCopyInfo;

        [DebuggerNonUserCode]
        protected override void Dispose(bool disposing)
        {
            try
            {
                if ((disposing && (this.components != null)))
                {
                    this.components.Dispose();
                }
            }
            finally
            {
                base.Dispose(disposing);
            }
        }

        [DebuggerStepThrough]
        private void InitializeComponent()
        {
            this.cbxMasterSheetNameStaysTheSame = new CheckBox();
            this.tbxPathOfMasterAssembly = new TextBox();
            this.tbxNewMasterSheetName = new TextBox();
            this.btnCopy = new Button();
            this.btnCancel = new Button();
            this.lblPathMasterAssembly = new Label();
            this.lblNewMasterSheetName = new Label();
            this.btnSelectMasterAssemblyPath = new Button();
            this.lblMacroSheetWillBeSavedOnCopyInfo = new Label();
            this.SuspendLayout();
            // 
            // cbxMasterSheetNameStaysTheSame
            // 
            this.cbxMasterSheetNameStaysTheSame.AutoSize = true;
            this.cbxMasterSheetNameStaysTheSame.Checked = true;
            this.cbxMasterSheetNameStaysTheSame.CheckState = CheckState.Checked;
            this.cbxMasterSheetNameStaysTheSame.Location = new Point(9, 38);
            this.cbxMasterSheetNameStaysTheSame.Margin = new Padding(2, 2, 2, 2);
            this.cbxMasterSheetNameStaysTheSame.Name = "cbxMasterSheetNameStaysTheSame";
            this.cbxMasterSheetNameStaysTheSame.Size = new Size(254, 17);
            this.cbxMasterSheetNameStaysTheSame.TabIndex = 0;
            this.cbxMasterSheetNameStaysTheSame.Text = "Master MacroSheet Name = Master Modellname";
            this.cbxMasterSheetNameStaysTheSame.UseVisualStyleBackColor = true;
            // 
            // tbxPathOfMasterAssembly
            // 
            this.tbxPathOfMasterAssembly.Location = new Point(160, 8);
            this.tbxPathOfMasterAssembly.Margin = new Padding(2, 2, 2, 2);
            this.tbxPathOfMasterAssembly.Name = "tbxPathOfMasterAssembly";
            this.tbxPathOfMasterAssembly.ReadOnly = true;
            this.tbxPathOfMasterAssembly.Size = new Size(284, 20);
            this.tbxPathOfMasterAssembly.TabIndex = 1;
            // 
            // tbxNewMasterSheetName
            // 
            this.tbxNewMasterSheetName.Enabled = false;
            this.tbxNewMasterSheetName.Location = new Point(160, 58);
            this.tbxNewMasterSheetName.Margin = new Padding(2, 2, 2, 2);
            this.tbxNewMasterSheetName.Name = "tbxNewMasterSheetName";
            this.tbxNewMasterSheetName.Size = new Size(284, 20);
            this.tbxNewMasterSheetName.TabIndex = 2;
            // 
            // btnCopy
            // 
            this.btnCopy.Location = new Point(352, 128);
            this.btnCopy.Margin = new Padding(2, 2, 2, 2);
            this.btnCopy.Name = "btnCopy";
            this.btnCopy.Size = new Size(90, 26);
            this.btnCopy.TabIndex = 3;
            this.btnCopy.Text = "Kopieren";
            this.btnCopy.UseVisualStyleBackColor = true;
            // 
            // btnCancel
            // 
            this.btnCancel.DialogResult = DialogResult.Cancel;
            this.btnCancel.Location = new Point(9, 128);
            this.btnCancel.Margin = new Padding(2, 2, 2, 2);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new Size(90, 26);
            this.btnCancel.TabIndex = 4;
            this.btnCancel.Text = "Abbrechen";
            this.btnCancel.UseVisualStyleBackColor = true;
            // 
            // lblPathMasterAssembly
            // 
            this.lblPathMasterAssembly.AutoSize = true;
            this.lblPathMasterAssembly.Location = new Point(9, 7);
            this.lblPathMasterAssembly.Margin = new Padding(2, 0, 2, 0);
            this.lblPathMasterAssembly.Name = "lblPathMasterAssembly";
            this.lblPathMasterAssembly.Size = new Size(122, 13);
            this.lblPathMasterAssembly.TabIndex = 5;
            this.lblPathMasterAssembly.Text = "Pfad: Master Baugruppe";
            // 
            // lblNewMasterSheetName
            // 
            this.lblNewMasterSheetName.AutoSize = true;
            this.lblNewMasterSheetName.Location = new Point(9, 58);
            this.lblNewMasterSheetName.Margin = new Padding(2, 0, 2, 0);
            this.lblNewMasterSheetName.Name = "lblNewMasterSheetName";
            this.lblNewMasterSheetName.Size = new Size(136, 13);
            this.lblNewMasterSheetName.TabIndex = 6;
            this.lblNewMasterSheetName.Text = "Neuer Master Sheet Name:";
            // 
            // btnSelectMasterAssemblyPath
            // 
            this.btnSelectMasterAssemblyPath.Location = new Point(446, 7);
            this.btnSelectMasterAssemblyPath.Margin = new Padding(2, 2, 2, 2);
            this.btnSelectMasterAssemblyPath.Name = "btnSelectMasterAssemblyPath";
            this.btnSelectMasterAssemblyPath.Size = new Size(30, 19);
            this.btnSelectMasterAssemblyPath.TabIndex = 7;
            this.btnSelectMasterAssemblyPath.Text = "...";
            this.btnSelectMasterAssemblyPath.UseVisualStyleBackColor = true;
            // 
            // lblMacroSheetWillBeSavedOnCopyInfo
            // 
            this.lblMacroSheetWillBeSavedOnCopyInfo.AutoSize = true;
            this.lblMacroSheetWillBeSavedOnCopyInfo.ForeColor = SystemColors.MenuHighlight;
            this.lblMacroSheetWillBeSavedOnCopyInfo.Location = new Point(9, 89);
            this.lblMacroSheetWillBeSavedOnCopyInfo.Margin = new Padding(2, 0, 2, 0);
            this.lblMacroSheetWillBeSavedOnCopyInfo.Name = "lblMacroSheetWillBeSavedOnCopyInfo";
            this.lblMacroSheetWillBeSavedOnCopyInfo.Size = new Size(464, 26);
            this.lblMacroSheetWillBeSavedOnCopyInfo.TabIndex = 8;
            this.lblMacroSheetWillBeSavedOnCopyInfo.Text = "Das aktive MacroSheet wird vor dem kopieren des Modells gespeichert.\r\nNach dem ko" +
                "pieren wird das Admin Fenster neu gestartet und das kopierte MacroSheet geladen." +
                "";
            // 
            // CopyMasterAssemblyDialog
            // 
            this.AcceptButton = this.btnCopy;
            this.AutoScaleDimensions = new SizeF(6.0F, 13.0F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new Size(485, 163);
            this.Controls.Add(this.lblMacroSheetWillBeSavedOnCopyInfo);
            this.Controls.Add(this.btnSelectMasterAssemblyPath);
            this.Controls.Add(this.lblNewMasterSheetName);
            this.Controls.Add(this.lblPathMasterAssembly);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnCopy);
            this.Controls.Add(this.tbxNewMasterSheetName);
            this.Controls.Add(this.tbxPathOfMasterAssembly);
            this.Controls.Add(this.cbxMasterSheetNameStaysTheSame);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.Margin = new Padding(2, 2, 2, 2);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "CopyMasterAssemblyDialog";
            this.Text = "Copy Master Model";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        internal virtual CheckBox cbxMasterSheetNameStaysTheSame
        {
            get
            {
                return this._cbxMasterSheetNameStaysTheSame;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                EventHandler eventHandler = new EventHandler(this.cbxMasterSheetNameStaysTheSame_CheckedChanged);
                var checkBox = this._cbxMasterSheetNameStaysTheSame;
                if (checkBox != null)
                {
                    checkBox.CheckedChanged -= eventHandler;
                }

                this._cbxMasterSheetNameStaysTheSame = value;
                checkBox = this._cbxMasterSheetNameStaysTheSame;
                if (checkBox != null)
                {
                    checkBox.CheckedChanged += eventHandler;
                }
            }
        }

        internal virtual TextBox tbxPathOfMasterAssembly
        {
            get
            {
                return this._tbxPathOfMasterAssembly;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                this._tbxPathOfMasterAssembly = value;
            }
        }

        internal virtual TextBox tbxNewMasterSheetName
        {
            get
            {
                return this._tbxNewMasterSheetName;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                this._tbxNewMasterSheetName = value;
            }
        }

        internal virtual Button btnCopy
        {
            get
            {
                return this._btnCopy;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                EventHandler eventHandler = new EventHandler(this.btnCopy_Click);
                var button = this._btnCopy;
                if (button != null)
                {
                    button.Click -= eventHandler;
                }

                this._btnCopy = value;
                button = this._btnCopy;
                if (button != null)
                {
                    button.Click += eventHandler;
                }
            }
        }

        internal virtual Button btnCancel
        {
            get
            {
                return this._btnCancel;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                EventHandler eventHandler = new EventHandler(this.btnCancel_Click);
                var button = this._btnCancel;
                if (button != null)
                {
                    button.Click -= eventHandler;
                }

                this._btnCancel = value;
                button = this._btnCancel;
                if (button != null)
                {
                    button.Click += eventHandler;
                }
            }
        }

        internal virtual Label lblPathMasterAssembly
        {
            get
            {
                return this._lblPathMasterAssembly;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                this._lblPathMasterAssembly = value;
            }
        }

        internal virtual Label lblNewMasterSheetName
        {
            get
            {
                return this._lblNewMasterSheetName;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                this._lblNewMasterSheetName = value;
            }
        }

        internal virtual Button btnSelectMasterAssemblyPath
        {
            get
            {
                return this._btnSelectMasterAssemblyPath;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                EventHandler eventHandler = new EventHandler(this.btnSelectMasterAssemblyPath_Click);
                var button = this._btnSelectMasterAssemblyPath;
                if (button != null)
                {
                    button.Click -= eventHandler;
                }

                this._btnSelectMasterAssemblyPath = value;
                button = this._btnSelectMasterAssemblyPath;
                if (button != null)
                {
                    button.Click += eventHandler;
                }
            }
        }

        internal virtual Label lblMacroSheetWillBeSavedOnCopyInfo
        {
            get
            {
                return this._lblMacroSheetWillBeSavedOnCopyInfo;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                this._lblMacroSheetWillBeSavedOnCopyInfo = value;
            }
        }
    }
}
