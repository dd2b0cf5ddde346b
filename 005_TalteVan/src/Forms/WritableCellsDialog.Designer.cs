using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using Microsoft.VisualBasic.CompilerServices;
using TalteVan.My.Resources.Languages;
using SpreadsheetGear;
using SpreadsheetGear.Windows.Forms;


namespace TalteVan.Forms
{
    [DesignerGenerated()]
    public partial class WritableCellsDialog : Form
    {
        // System.Windows.Forms.Form überschreibt den Löschvorgang, um die Komponentenliste zu bereinigen.
        [DebuggerNonUserCode()]
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
                components.Dispose();
            base.Dispose(disposing);
        }

        // Wird vom Windows Form-Designer benötigt.
        private IContainer components;
        // Hinweis: Das folgende Verfahren ist für den Windows Form-Designer erforderlich.
        // Das Bearbeiten ist mit dem Windows Form-Designer möglich.  
        // Das Bearbeiten mit dem Code-Editor ist nicht möglich.
        [DebuggerStepThrough()]
        private void InitializeComponent()
        {
            this.lbxCells = new System.Windows.Forms.ListBox();
            this.btnRemoveCell = new System.Windows.Forms.Button();
            this.btnAddCell = new System.Windows.Forms.Button();
            this.btnOK = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // lbxCells
            // 
            this.lbxCells.FormattingEnabled = true;
            this.lbxCells.ItemHeight = 16;
            this.lbxCells.Location = new System.Drawing.Point(4, 49);
            this.lbxCells.Margin = new System.Windows.Forms.Padding(4);
            this.lbxCells.Name = "lbxCells";
            this.lbxCells.Size = new System.Drawing.Size(284, 324);
            this.lbxCells.TabIndex = 0;
            // 
            // btnRemoveCell
            // 
            this.btnRemoveCell.Location = new System.Drawing.Point(196, 2);
            this.btnRemoveCell.Margin = new System.Windows.Forms.Padding(4);
            this.btnRemoveCell.Name = "btnRemoveCell";
            this.btnRemoveCell.Size = new System.Drawing.Size(43, 39);
            this.btnRemoveCell.TabIndex = 1;
            this.btnRemoveCell.Text = "-";
            this.btnRemoveCell.UseVisualStyleBackColor = true;
            // 
            // btnAddCell
            // 
            this.btnAddCell.Location = new System.Drawing.Point(247, 2);
            this.btnAddCell.Margin = new System.Windows.Forms.Padding(4);
            this.btnAddCell.Name = "btnAddCell";
            this.btnAddCell.Size = new System.Drawing.Size(43, 39);
            this.btnAddCell.TabIndex = 2;
            this.btnAddCell.Text = "+";
            this.btnAddCell.UseVisualStyleBackColor = true;
            // 
            // btnOK
            // 
            this.btnOK.Location = new System.Drawing.Point(77, 381);
            this.btnOK.Margin = new System.Windows.Forms.Padding(4);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new System.Drawing.Size(139, 38);
            this.btnOK.TabIndex = 3;
            this.btnOK.Text = "OK";
            this.btnOK.UseVisualStyleBackColor = true;
            // 
            // WritableCellsDialog
            // 
            this.AcceptButton = this.btnOK;
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(298, 427);
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.btnAddCell);
            this.Controls.Add(this.btnRemoveCell);
            this.Controls.Add(this.lbxCells);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Margin = new System.Windows.Forms.Padding(4);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "WritableCellsDialog";
            this.Text = "Beschreibbare Zellen auswählen...";
            this.TopMost = true;
            this.ResumeLayout(false);

        }

        internal virtual ListBox lbxCells
        {
            get
            {
                return _lbxCells;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                MouseEventHandler handler = lbxCells_MouseClick;
                ListBox tempLbxCells = _lbxCells;
                if (tempLbxCells != null)
                {
                    tempLbxCells.MouseClick -= handler;
                }
                _lbxCells = value;
                tempLbxCells = _lbxCells;
                if (tempLbxCells != null)
                {
                    tempLbxCells.MouseClick += handler;
                }
            }
        }
        private ListBox _lbxCells;

        internal virtual Button btnRemoveCell
        {
            get
            {
                return _btnRemoveCell;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                EventHandler handler = btnRemoveCell_Click;
                Button tempBtnRemoveCell = _btnRemoveCell;
                if (tempBtnRemoveCell != null)
                {
                    tempBtnRemoveCell.Click -= handler;
                }
                _btnRemoveCell = value;
                tempBtnRemoveCell = _btnRemoveCell;
                if (tempBtnRemoveCell != null)
                {
                    tempBtnRemoveCell.Click += handler;
                }
            }
        }
        private Button _btnRemoveCell;

        internal virtual Button btnAddCell
        {
            get
            {
                return _btnAddCell;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                EventHandler handler = btnAddCell_Click;
                Button tempBtnAddCell = _btnAddCell;
                if (tempBtnAddCell != null)
                {
                    tempBtnAddCell.Click -= handler;
                }
                _btnAddCell = value;
                tempBtnAddCell = _btnAddCell;
                if (tempBtnAddCell != null)
                {
                    tempBtnAddCell.Click += handler;
                }
            }
        }
        private Button _btnAddCell;

        internal virtual Button btnOK
        {
            get
            {
                return _btnOK;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                EventHandler handler = btnOK_Click;
                Button tempBtnOK = _btnOK;
                if (tempBtnOK != null)
                {
                    tempBtnOK.Click -= handler;
                }
                _btnOK = value;
                tempBtnOK = _btnOK;
                if (tempBtnOK != null)
                {
                    tempBtnOK.Click += handler;
                }
            }
        }
        private Button _btnOK;
    }

}
