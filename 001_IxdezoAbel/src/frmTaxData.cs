/*
 * Shows a spreadsheet input grid for tax return values. Selecting one unlocked cell writes its row
 * and column into the shared Spreadsheet instance's "Read" sheet, recalculates, and shows the
 * lookup result as a line reference. On OK, every input cell is gathered into a new IniTree keyed
 * by row and the worksheet's row-0 header, and that tree replaces the TAX_SEC section of _colMain.
 * Print stores the input the same way first, then opens frmOutput as a modal dialog with a single
 * summary spec.
 */
using System;
using System.Windows.Forms;
using SpreadsheetGear.Data;
using Ixdezo.Common;

namespace Ixdezo.Abel
{
    /// <summary>
    /// Tax Return Data input form.
    /// </summary>
    internal class frmTaxData : Ixdezo.Common.BaseInputForm
    {

        private System.Windows.Forms.Button cmdPrint;
        private System.Windows.Forms.TextBox txtLineRef;
        private System.Windows.Forms.Button cmdOK;
        private System.Windows.Forms.Button cmdCancel;
        private System.Windows.Forms.MaskedTextBox txtScale;
        private System.Windows.Forms.Label Label1;
        private System.Windows.Forms.Label Label5;
        private SpreadsheetGear.Windows.Forms.WorkbookView ssInput;
        private System.ComponentModel.IContainer components = null;

        public frmTaxData(IniTree colMain) : base(colMain, "1060", "Fin", "B9", 1, 1)
        {
            InitializeComponent();
        }

        protected override void Load_FormCustom()
        {
            // *** SET THE FORM'S CAPTION. ***
            Text = _colMain[Ixdezo.Common.Constants.CASE_SEC]["Firm_Name"] + ": Tax Return Data";

            // *** WRITE THE NOMINAL ENGINERING SCALE. ***
            txtScale.Text = _colMain[Ixdezo.Common.Constants.CASE_SEC]["Scale"];
        }

        private void ssInput_RangeSelectionChanged(object sender, SpreadsheetGear.Windows.Forms.RangeSelectionChangedEventArgs e) //handles ssInput.RangeSelectionChanged
        {

            // *** IF THE SELECTED CELL IS NOT LOCKED AND IT IS JUST ONE CELL... ***

            if (e.RangeSelection.CellCount == 1 && ! e.RangeSelection.Locked)
            {
                // *** SET THE SELECTED CELL'S ROW AND COLUMN AS THE INPUT SPREADSHEET SEARCH VALUES. ***

                Spreadsheet.Instance["Read", "B15"] = e.RangeSelection.Row.ToString();
                // Row and Column are SpreadsheetGear's zero-based indexes, stored as text.
                // Selecting the third row of the second column writes "2" and "1".
                Spreadsheet.Instance["Read", "B16"] = e.RangeSelection.Column.ToString();

                // *** WRITE THE SEARCH RESULT. ***

                Spreadsheet.Instance.Calculate();
                // Calculate runs only after both inputs are written. Reading B17 before it would
                // show the lookup for the previously selected cell.
                txtLineRef.Text = Spreadsheet.Instance["Read", "B17"];

            }
            else //IF THE SELECTED CELLS ARE LOCKED OR MULTIPLE CELLS...
            {
                // *** CLEAR THE SEARCH RESULT. ***
                txtLineRef.Text = null;
            }
        } //ssInput_RangeSelectionChanged
        protected override bool cmdOK_ClickCustom()
        {
            // A fresh tree is built and the old section is replaced whole. Keys from cells not
            // returned this time therefore do not survive.
            var colTaxSec = new IniTree();

            // Each returned cell adds one key. For example, a cell in row 5 whose column has "A"
            // in row 0 of _worksheet gets the key "Tax_5_A".
            foreach (var curInputCell in GetInputCells(true))
            {
                // Set the section key. The column from the worksheet needs to be used instead of the column returned from GetInputCells. This is
                // because the Tax_Summary worksheet has two asset categories that short circuit the input spreadsheet, but settings are still stored in the
                // cfg file.
                var strKey = "Tax" + "_" + curInputCell.Row + "_" + _worksheet.Cells[0, curInputCell.Column].Value;

                // Store in memory object.
                colTaxSec.SetValue(strKey, curInputCell.Value);
            }

            // Remove the current tax section.
            _colMain.Remove(Globals.TAX_SEC);
            // Load tax section with values from above.
            _colMain.Add(Globals.TAX_SEC, colTaxSec);

            // Always reports success, since nothing in this method rejects input.
            return true;
        } //cmdOK_ClickCustom
        /// <summary>
        /// Storing first puts the values now on screen into _colMain, which is then handed to
        /// frmOutput.
        /// </summary>
        private void cmdPrint_Click(object sender, EventArgs e) //handles cmdPrint.Click
        {
            // *** STORE THE CURRENT INPUT. ***

            cmdOK_ClickCustom();

            // *** DEFINE THE SUMMARY OUTPUT. ***

            OutputSpec[] curOutputSpecs = new OutputSpec[]{ new OutputSpec()};

            curOutputSpecs[0].SummaryRegion = "B8";
            curOutputSpecs[0].Title = _colMain[Ixdezo.Common.Constants.CASE_SEC]["Firm_Name"] + ": Tax Return Data Summary";
            curOutputSpecs[0].HelpTopicId = HelpTopicId;
            curOutputSpecs[0].SingleRun = true;
            curOutputSpecs[0].HideGridLines = true;

            // *** SHOW THE OUTPUT. ***

            using (var frmOutput = new frmOutput(_colMain, curOutputSpecs))
            {
                // The dialog is modal, with this form as its owner. The using block disposes it
                // once it closes.
                frmOutput.ShowDialog(this);
            }
        } //cmdPrint_Click
        /// <summary>
        /// Disposes the designer container, if one was created, before the base form cleans up.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        [System.Diagnostics.DebuggerStepThrough()]
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmTaxData));
            this.cmdPrint = new System.Windows.Forms.Button();
            this.txtLineRef = new System.Windows.Forms.TextBox();
            this.cmdOK = new System.Windows.Forms.Button();
            this.cmdCancel = new System.Windows.Forms.Button();
            this.txtScale = new System.Windows.Forms.MaskedTextBox();
            this.Label1 = new System.Windows.Forms.Label();
            this.Label5 = new System.Windows.Forms.Label();
            this.ssInput = new SpreadsheetGear.Windows.Forms.WorkbookView();
            this.SuspendLayout();
            //
            //cmdPrint
            //
            this.cmdPrint.Location = new System.Drawing.Point(156, 312);
            this.cmdPrint.Name = "cmdPrint";
            this.cmdPrint.Size = new System.Drawing.Size(76, 25);
            this.cmdPrint.TabIndex = 5;
            this.cmdPrint.Text = "PRINT";
            this.cmdPrint.Click += new System.EventHandler(this.cmdPrint_Click);
            //
            //txtLineRef
            //
            this.txtLineRef.Enabled = false;
            this.txtLineRef.Location = new System.Drawing.Point(100, 28);
            this.txtLineRef.MaxLength = 0;
            this.txtLineRef.Multiline = true;
            this.txtLineRef.Name = "txtLineRef";
            this.txtLineRef.Size = new System.Drawing.Size(600, 40);
            this.txtLineRef.TabIndex = 3;
            //
            //cmdOK
            //
            this.cmdOK.Location = new System.Drawing.Point(232, 312);
            this.cmdOK.Name = "cmdOK";
            this.cmdOK.Size = new System.Drawing.Size(76, 25);
            this.cmdOK.TabIndex = 6;
            this.cmdOK.Text = "OK";
            //
            //cmdCancel
            //
            this.cmdCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cmdCancel.Location = new System.Drawing.Point(308, 312);
            this.cmdCancel.Name = "cmdCancel";
            this.cmdCancel.Size = new System.Drawing.Size(76, 25);
            this.cmdCancel.TabIndex = 7;
            this.cmdCancel.Text = "CANCEL";
            //
            //txtScale
            //
            this.txtScale.Enabled = false;
            this.txtScale.Location = new System.Drawing.Point(12, 28);
            this.txtScale.Name = "txtScale";
            this.txtScale.Size = new System.Drawing.Size(77, 20);
            this.txtScale.TabIndex = 1;
            //
            //Label1
            //
            this.Label1.Location = new System.Drawing.Point(100, 12);
            this.Label1.Name = "Label1";
            this.Label1.AutoSize = true;
            this.Label1.TabIndex = 2;
            this.Label1.Text = "Line Reference:";
            //
            //Label5
            //
            this.Label5.Location = new System.Drawing.Point(12, 12);
            this.Label5.Name = "Label5";
            this.Label5.AutoSize = true;
            this.Label5.TabIndex = 0;
            this.Label5.Text = "Data Entry:";
            //
            //ssInput
            //
            this.ssInput.Location = new System.Drawing.Point(12, 72);
            this.ssInput.Name = "ssInput";
            this.ssInput.Size = new System.Drawing.Size(274, 171);
            this.ssInput.TabIndex = 4;
            this.ssInput.WorkbookSetState = ((string)resources.GetObject("ssInput.WorkbookSetState"));
            this.ssInput.RangeSelectionChanged += new SpreadsheetGear.Windows.Forms.RangeSelectionChangedEventHandler(this.ssInput_RangeSelectionChanged);
            //
            //frmTaxData
            //
            this.AutoScaleDimensions = new System.Drawing.SizeF(7f, 15f);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
            this.ClientSize = new System.Drawing.Size(630, 350);
            this.Controls.Add(this.ssInput);
            this.Controls.Add(this.cmdPrint);
            this.Controls.Add(this.txtLineRef);
            this.Controls.Add(this.cmdOK);
            this.Controls.Add(this.cmdCancel);
            this.Controls.Add(this.txtScale);
            this.Controls.Add(this.Label1);
            this.Controls.Add(this.Label5);
            this.Name = "frmTaxData";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
