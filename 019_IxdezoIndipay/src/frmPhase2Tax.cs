/*
 * Presents the Phase 2 tax return as a spreadsheet grid of applicant and spouse columns, where
 * each column's form is looked up in the tax-form section using the type in its header row. On
 * load, columns with no form are locked. Selecting a single unlocked cell writes its line, year
 * index and form into the shared Read sheet and shows the computed line reference. OK gathers the
 * entered cells into a fresh tree that replaces the Phase 2 tax section, and Print does the same
 * before showing the summary.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using SpreadsheetGear;
using SpreadsheetGear.Windows.Forms;
using Ixdezo.Common;

namespace Ixdezo.Indipay
{
    internal class frmPhase2Tax : BaseInputForm
    {
        private Button cmdPrint;
        private TextBox txtLineRef;
        private Button cmdOK;
        private Button cmdCancel;
        private Label Label1;
        private WorkbookView ssInput;
        private IContainer components = null;

        public frmPhase2Tax(IniTree colMain) : base(colMain, "2030", "Ph2Tax", "B18", 2, 1)
        {
            InitializeComponent();
        }

        protected override void Load_FormCustom()
        {
            Text = _colMain[Constants.CASE_SEC]["Name"] + ": " + "Phase 2 Tax Return";
        }

        protected override void GetDefaultsCustom()
        {
            // lock all the columns that aren't in a section with a form defined
            IRange rngUsed = _worksheet.Cells[ssInput.DisplayReference];
            // Only columns right of the frozen split are scanned, and each lock covers the rows
            // from the first data row to the last used row.
            for (int col = _windowInfo.SplitColumns; col < rngUsed.ColumnCount; col++)
            {
                WhichSection(col, out var yearIndex, out var form);
                if (string.IsNullOrEmpty(form))
                    _worksheet.Cells[_windowInfo.SplitRows, col, rngUsed.RowCount - 1, col].Locked = true;
            }

            Spreadsheet.PlaceCheckBoxesInInputSs(ssInput);
        }

        private void WhichSection(int col, out int yearIndex, out string form)
        {
            bool isApplicantColumn = IsApplicantColumn(col);
            // Year indexes are 1-based within each group; with SplitColumns 2, column 4 gives
            // applicant year 3 and column 8 gives spouse year 8-2-5+1 = 2.
            yearIndex = (isApplicantColumn ? col - _windowInfo.SplitColumns + 1 : col - _windowInfo.SplitColumns - 5 + 1);
            // The type comes from the row just above the first data row, and it also forms part of
            // the saved keys in cmdOK_ClickCustom.
            string type = _worksheet.Cells[_windowInfo.SplitRows - 1, col].Value.ToString();
            string text = (isApplicantColumn ? "ApplicantForm" : "SpouseForm") + "_" + type;
            form = _colMain[Globals.TAX_FORM_SEC][text];
        }

        private bool IsApplicantColumn(int col)
        {
            // The first five columns after the split belong to the applicant; every later column
            // belongs to the spouse.
            return col <= _windowInfo.SplitColumns + 5 - 1;
        }

        private void ssInput_RangeSelectionChanged(object sender,RangeSelectionChangedEventArgs e)
        {
            // Ranges of several cells and locked cells clear the line reference instead.
            if (e.RangeSelection.CellCount==1 && !e.RangeSelection.Locked)
            {
                WhichSection(e.RangeSelection.Column, out var yearIndex, out var form);
                Spreadsheet.Instance["Read", "B19"] = (e.RangeSelection.Row + 1 - _windowInfo.SplitRows).ToString();
                Spreadsheet.Instance["Read", "B20"] = yearIndex.ToString();
                Spreadsheet.Instance["Read", "B21"] = form;
                // Recalculation must follow the three writes so that B22 reflects the new inputs
                // before it is read.
                Spreadsheet.Instance.Calculate();
                txtLineRef.Text = Spreadsheet.Instance["Read", "B22"];
            }
            else
            {
                txtLineRef.Text = null;
            }
        }

        protected override bool cmdOK_ClickCustom()
        {
            IniTree iniTree = new IniTree();
            foreach (InputCell item in GetInputCells(enteredOnly: true))
            {
                string text = (IsApplicantColumn(item.Column) ? "Applicant" : "Spouse");
                // Produces keys such as "Applicant_1_<type>", matching the line numbering used for
                // the line reference.
                string key = $"{text}_{item.Row - _windowInfo.SplitRows + 1}_{_worksheet.Cells[_windowInfo.SplitRows - 1, item.Column].Value}";
                iniTree.SetValue(key, item.Value);
            }
            // The old tax section is removed before adding, so Add always starts without an
            // existing entry.
            _colMain[Globals.PHASE2_SEC].Remove(Globals.PHASE2_TAX_SEC);
            _colMain[Globals.PHASE2_SEC].Add(Globals.PHASE2_TAX_SEC, iniTree);
            return true;
        }

        private void cmdPrint_Click(object sender, EventArgs e)
        {
            // Saves the current entries first so the summary reflects unsaved edits.
            cmdOK_ClickCustom();
            OutputSpec[] outputSpec = new OutputSpec[1];
            outputSpec[0].SummaryRegion = "B23";
            outputSpec[0].Title = _colMain[Constants.CASE_SEC]["Name"] + ": " + "Phase 2 Tax Return Summary";
            outputSpec[0].HelpTopicId = HelpTopicId;
            outputSpec[0].SingleRun = true;
            outputSpec[0].HideGridLines = true;
            using (frmOutput frmOutput = new frmOutput(_colMain, outputSpec, 0, null))
            {
                frmOutput.ShowDialog(this);
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        [System.Diagnostics.DebuggerStepThrough]
        private void InitializeComponent()
        {
            components = new Container();
            ComponentResourceManager resources = new ComponentResourceManager(typeof(frmPhase2Tax));
            cmdPrint = new Button();
            txtLineRef = new TextBox();
            cmdOK = new Button();
            cmdCancel = new Button();
            Label1 = new Label();
            ssInput = new WorkbookView();
            SuspendLayout();
            //
            // cmdPrint
            //
            cmdPrint.Location = new Point(156, 312);
            cmdPrint.Name = "cmdPrint";
            cmdPrint.Size = new Size(76, 25);
            cmdPrint.TabIndex = 3;
            cmdPrint.Text = "Print";
            cmdPrint.Click += new EventHandler(cmdPrint_Click);
            //
            // txtLineRef
            //
            txtLineRef.Enabled = false;
            txtLineRef.Location = new Point(12, 28);
            txtLineRef.MaxLength = 0;
            txtLineRef.Multiline = true;
            txtLineRef.Name = "txtLineRef";
            txtLineRef.Size = new Size(800, 33);
            txtLineRef.TabIndex = 1;
            //
            // cmdOK
            //
            cmdOK.Location = new Point(232, 312);
            cmdOK.Name = "cmdOK";
            cmdOK.Size = new Size(76, 25);
            cmdOK.TabIndex = 4;
            cmdOK.Text = "OK";
            //
            // cmdCancel
            //
            cmdCancel.DialogResult = DialogResult.Cancel;
            cmdCancel.Location = new Point(308, 312);
            cmdCancel.Name = "cmdCancel";
            cmdCancel.Size = new Size(76, 25);
            cmdCancel.TabIndex = 5;
            cmdCancel.Text = "Cancel";
            //
            // Label1
            //
            Label1.Location = new Point(12, 12);
            Label1.Name = "Label1";
            Label1.AutoSize = true;
            Label1.TabIndex = 0;
            Label1.Text = "Line Reference:";
            //
            // ssInput
            //
            ssInput.Location = new Point(12, 68);
            ssInput.Name = "ssInput";
            ssInput.Size = new Size(280, 160);
            ssInput.TabIndex = 2;
            ssInput.WorkbookSetState = resources.GetString("ssInput.WorkbookSetState");
            ssInput.RangeSelectionChanged += new RangeSelectionChangedEventHandler(ssInput_RangeSelectionChanged);
            //
            // frmPhase2Tax
            //
            AutoScaleDimensions = new SizeF(7f, 15f);
            AutoScaleMode = AutoScaleMode.Inherit;
            ClientSize = new Size(542, 350);
            Controls.Add(ssInput);
            Controls.Add(cmdPrint);
            Controls.Add(txtLineRef);
            Controls.Add(cmdOK);
            Controls.Add(cmdCancel);
            Controls.Add(Label1);
            Name = "frmPhase2Tax";
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
