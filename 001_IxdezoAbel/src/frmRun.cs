/*
 * Edits one run's cost, penalty and Superfund inputs, using BaseForm with this run's section of
 * the shared IniTree. The constructor sets the input types from the case's Scale value and puts
 * the four cost-estimate and year boxes into paired arrays. Load_FormCustom then calls the
 * checkbox and Leave handlers directly, so enabled states match the loaded data. The Superfund
 * checkbox switches between the two group boxes and clears the one it disables, and a zero cost
 * empties the field that depends on it. Options are edited on a cloned tree and copied back only
 * when that dialog returns OK.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Ixdezo.Common;

namespace Ixdezo.Abel
{
    internal class frmRun : BaseForm
    {
        /// <summary>
        /// Key of this run under RUNS_SEC; it is used to look up the run's sections, shown in the
        /// caption and passed to frmOptions.
        /// </summary>
        private readonly string _run;
        /// <summary>
        /// Kept index-aligned with _txtCostYear: entry i here pairs with entry i there, and
        /// txtCostEstimate_Leave depends on that.
        /// </summary>
        private readonly MaskedTextBox[] _txtCostEstimate;
        private readonly MaskedTextBox[] _txtCostYear;
        private ComboBox cboTaxTreatment;
        private MaskedTextBox txtSuperfundRemediation;
        private Label Label15;
        private Label Label14;
        private Label Label1;
        private CustomGroupBox frSuperfund;
        private MaskedTextBox txtPenaltyPayment;
        private MaskedTextBox txtCostYear_0;
        private MaskedTextBox txtCostEstimate_1;
        private MaskedTextBox txtCostEstimate_2;
        private MaskedTextBox txtCostEstimate_3;
        private MaskedTextBox txtCostYear_1;
        private MaskedTextBox txtCostYear_2;
        private MaskedTextBox txtCostYear_3;
        private MaskedTextBox txtCostEstimate_0;
        private Label Label8;
        private Label Label13;
        private Label Label12;
        private Label Label11;
        private Label Label10;
        private Label Label9;
        private Label Label7;
        private CustomGroupBox frNonSuperfund;
        private CheckBox chkSuperfund;
        private Button cmdOptions;
        private Button cmdOK;
        private Button cmdCancel;
        private MaskedTextBox txtScale;
        private MaskedTextBox txtPenaltyYear;
        private Label Label6;
        private Label Label5;
        private ToolTip toolTip;
        // Required designer variable.
        private System.ComponentModel.IContainer components = null;

        public frmRun(IniTree colMain, string run)
            : base(colMain, colMain[Constants.RUNS_SEC][(Section)run][Constants.RUN_SEC], "1030")
        {
            _run = run;

            InitializeComponent();
            // Since frmRun is hidden, but not unloaded, textbox input types and validation must be 
            // set from code.
            ControlType type = _colMain[Constants.CASE_SEC]["Scale"] is "Dollars" ? ControlType.Currency : ControlType.Fraction;

            Util.SetInputType(txtCostEstimate_0, type);
            Util.SetInputType(txtCostEstimate_1, type);
            Util.SetInputType(txtCostEstimate_2, type);
            Util.SetInputType(txtCostEstimate_3, type);
            Util.SetInputType(txtSuperfundRemediation, type);

            // Year boxes, including the penalty year, accept 1995 through 2100; the penalty
            // payment shares the amount type chosen above.
            Util.SetInputType(txtCostYear_0, ControlType.Year, 1995, 2100);
            Util.SetInputType(txtCostYear_1, ControlType.Year, 1995, 2100);
            Util.SetInputType(txtCostYear_2, ControlType.Year, 1995, 2100);
            Util.SetInputType(txtCostYear_3, ControlType.Year, 1995, 2100);
            Util.SetInputType(txtPenaltyYear, ControlType.Year, 1995, 2100);
            Util.SetInputType(txtPenaltyPayment, type);

            // The arrays must be built after InitializeComponent, because the control fields are
            // still null before it runs.
            _txtCostEstimate = new[]
            {
                txtCostEstimate_0, txtCostEstimate_1, txtCostEstimate_2, txtCostEstimate_3
            };

            _txtCostYear = new[]
            {
                txtCostYear_0, txtCostYear_1, txtCostYear_2, txtCostYear_3
            };
        }

        protected override void Load_FormCustom()
        {
            Text = $"{_colMain[Constants.CASE_SEC]["Firm_Name"]}: {_run}";
            txtScale.Text = _colMain[Constants.CASE_SEC]["Scale"];

            // The Superfund state runs first, so a group it clears is already empty when the Leave
            // checks that follow disable the year boxes and tax treatment.
            chkSuperfund_CheckStateChanged(chkSuperfund, null);
            txtCostEstimate_Leave(txtCostEstimate_0, null);
            txtCostEstimate_Leave(txtCostEstimate_1, null);
            txtCostEstimate_Leave(txtCostEstimate_2, null);
            txtCostEstimate_Leave(txtCostEstimate_3, null);
            txtSuperfundRemediation_Leave(txtSuperfundRemediation, null);
        }

        private void cmdOptions_Click(object sender, EventArgs e)
        {
            if (AreRequiredFieldsFilled())
            {
                // frmOptions edits a clone, so cancelling that dialog leaves _colMain untouched.
                IniTree tmp = _colMain.Clone();

                using (frmOptions frm = new frmOptions(tmp, _run))
                {
                    if (frm.ShowDialog(this) is DialogResult.OK)
                    {
                        // The options section is replaced as a whole: the old entry is removed,
                        // then the clone's entry is added under the same key.
                        _colMain[Constants.RUNS_SEC][(Section)_run].Remove(Globals.OPTIONS_SEC);
                        _colMain[Constants.RUNS_SEC][(Section)_run].Add(Globals.OPTIONS_SEC,
                            tmp[Constants.RUNS_SEC][(Section)_run][Globals.OPTIONS_SEC]);
                    }
                }

                // Save run data even if options were changed. Form Unloading method might attempt to
                // save data too, but saving multiple times is okay.
                if (_colMain[Constants.RUNS_SEC][(Section)_run][Globals.OPTIONS_SEC].Count > 0)
                {
                    // Calls the OK handler directly with null arguments; when the options section
                    // is empty, this save is skipped.
                    cmdOK_Click(null, null);
                }
            }
        }

        private void txtCostEstimate_Leave(object sender, EventArgs e)
        {
            // If the cost estimate is zero or empty, the corresponding "year" text box needs to be
            // cleared.
            bool isZero = Util.IsZero((Control)sender);
            // For example, leaving txtCostEstimate_2 gives i = 2, so txtCostYear_2 is cleared and
            // disabled. The sender must be one of the four boxes in the array, or i is -1.
            int i = Array.IndexOf(_txtCostEstimate, (MaskedTextBox)sender);

            if (isZero)
            {
                _txtCostYear[i].Text = null;
            }

            _txtCostYear[i].Enabled = !isZero;
        }

        private void chkSuperfund_CheckStateChanged(object sender, EventArgs e)
        {
            // Only Checked enables the Superfund group; Unchecked and Indeterminate both enable
            // the Non Superfund group instead.
            frSuperfund.Enabled = ((CheckBox)sender).CheckState is CheckState.Checked;
            frNonSuperfund.Enabled = !frSuperfund.Enabled;

            // The two groups are always opposite, so exactly one group is cleared on each call;
            // the else branch runs whenever Superfund is enabled.
            if (!frSuperfund.Enabled)
            {
                Util.ClearChildControls(frSuperfund);
            }
            else if (!frNonSuperfund.Enabled)
            {
                Util.ClearChildControls(frNonSuperfund);
            }

            if (frSuperfund.Enabled && cboTaxTreatment.SelectedIndex is -1)
            {
                // Items[2] is "Deductible" in the designer's list, and it becomes the default when
                // the group is enabled with nothing selected.
                Util.SetBoundValue(cboTaxTreatment, (string)cboTaxTreatment.Items[2]);
            }
        }

        private void txtSuperfundRemediation_Leave(object sender, EventArgs e)
        {
            bool isZero = Util.IsZero((Control)sender);

            if (isZero)
            {
                // After this reset, checking Superfund again brings the selection back to the
                // Deductible default.
                cboTaxTreatment.SelectedIndex = -1;
            }

            cboTaxTreatment.Enabled = !isZero;
        }

        #region "Windows Form Designer generated code"

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // components owns the ToolTip, so it is disposed along with the form.
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        [System.Diagnostics.DebuggerStepThrough]
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.frSuperfund = new Ixdezo.Common.CustomGroupBox();
            this.cboTaxTreatment = new System.Windows.Forms.ComboBox();
            this.txtSuperfundRemediation = new System.Windows.Forms.MaskedTextBox();
            this.Label15 = new System.Windows.Forms.Label();
            this.Label14 = new System.Windows.Forms.Label();
            this.Label1 = new System.Windows.Forms.Label();
            this.frNonSuperfund = new Ixdezo.Common.CustomGroupBox();
            this.txtPenaltyPayment = new System.Windows.Forms.MaskedTextBox();
            this.txtCostYear_0 = new System.Windows.Forms.MaskedTextBox();
            this.txtCostEstimate_1 = new System.Windows.Forms.MaskedTextBox();
            this.txtCostEstimate_2 = new System.Windows.Forms.MaskedTextBox();
            this.txtCostEstimate_3 = new System.Windows.Forms.MaskedTextBox();
            this.txtCostYear_1 = new System.Windows.Forms.MaskedTextBox();
            this.txtCostYear_2 = new System.Windows.Forms.MaskedTextBox();
            this.txtCostYear_3 = new System.Windows.Forms.MaskedTextBox();
            this.txtCostEstimate_0 = new System.Windows.Forms.MaskedTextBox();
            this.Label8 = new System.Windows.Forms.Label();
            this.Label13 = new System.Windows.Forms.Label();
            this.Label12 = new System.Windows.Forms.Label();
            this.Label11 = new System.Windows.Forms.Label();
            this.Label10 = new System.Windows.Forms.Label();
            this.Label9 = new System.Windows.Forms.Label();
            this.Label7 = new System.Windows.Forms.Label();
            this.chkSuperfund = new System.Windows.Forms.CheckBox();
            this.cmdOptions = new System.Windows.Forms.Button();
            this.cmdOK = new System.Windows.Forms.Button();
            this.cmdCancel = new System.Windows.Forms.Button();
            this.txtScale = new System.Windows.Forms.MaskedTextBox();
            this.txtPenaltyYear = new System.Windows.Forms.MaskedTextBox();
            this.Label6 = new System.Windows.Forms.Label();
            this.Label5 = new System.Windows.Forms.Label();
            this.toolTip = new System.Windows.Forms.ToolTip(this.components);
            this.frSuperfund.SuspendLayout();
            this.frNonSuperfund.SuspendLayout();
            this.SuspendLayout();
            // 
            // frSuperfund
            // 
            this.frSuperfund.Controls.Add(this.cboTaxTreatment);
            this.frSuperfund.Controls.Add(this.txtSuperfundRemediation);
            this.frSuperfund.Controls.Add(this.Label15);
            this.frSuperfund.Controls.Add(this.Label14);
            this.frSuperfund.Controls.Add(this.Label1);
            this.frSuperfund.Location = new System.Drawing.Point(12, 342);
            this.frSuperfund.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            this.frSuperfund.Name = "frSuperfund";
            this.frSuperfund.Padding = new System.Windows.Forms.Padding(4, 3, 4, 3);
            this.frSuperfund.Size = new System.Drawing.Size(556, 80);
            this.frSuperfund.TabIndex = 7;
            this.frSuperfund.TabStop = false;
            this.frSuperfund.Text = "Superfund";
            this.frSuperfund.TitleFontSize = 11F;
            // 
            // cboTaxTreatment
            // 
            this.cboTaxTreatment.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cboTaxTreatment.FormattingEnabled = true;
            this.cboTaxTreatment.Items.AddRange(new object[] {
            "Non-Deductible",
            "Depreciable",
            "Deductible"});
            this.cboTaxTreatment.Location = new System.Drawing.Point(389, 43);
            this.cboTaxTreatment.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            this.cboTaxTreatment.Name = "cboTaxTreatment";
            this.cboTaxTreatment.Size = new System.Drawing.Size(154, 26);
            this.cboTaxTreatment.TabIndex = 4;
            this.cboTaxTreatment.Tag = "F=TaxTreatment;A=Tax Treatment;";
            this.toolTip.SetToolTip(this.cboTaxTreatment, "Typically fully deductible in incurred year, but can instead be a depreciable capi" +
        "tal investment, or even non-deductible");
            // 
            // txtSuperfundRemediation
            // 
            this.txtSuperfundRemediation.Location = new System.Drawing.Point(291, 43);
            this.txtSuperfundRemediation.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            this.txtSuperfundRemediation.Name = "txtSuperfundRemediation";
            this.txtSuperfundRemediation.Size = new System.Drawing.Size(89, 25);
            this.txtSuperfundRemediation.TabIndex = 3;
            this.txtSuperfundRemediation.Tag = "F=SuperfundRemediation;A=Cost Estimate;";
            this.txtSuperfundRemediation.Leave += new System.EventHandler(this.txtSuperfundRemediation_Leave);
            // 
            // Label15
            // 
            this.Label15.Location = new System.Drawing.Point(389, 24);
            this.Label15.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.Label15.Name = "Label15";
            this.Label15.Size = new System.Drawing.Size(104, 15);
            this.Label15.TabIndex = 1;
            this.Label15.Text = "Tax Treatment";
            // 
            // Label14
            // 
            this.Label14.Location = new System.Drawing.Point(291, 24);
            this.Label14.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.Label14.Name = "Label14";
            this.Label14.Size = new System.Drawing.Size(91, 15);
            this.Label14.TabIndex = 0;
            this.Label14.Text = "Cost Estimate";
            // 
            // Label1
            // 
            this.Label1.AutoSize = true;
            this.Label1.Location = new System.Drawing.Point(77, 46);
            this.Label1.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.Label1.Name = "Label1";
            this.Label1.Size = new System.Drawing.Size(211, 18);
            this.Label1.TabIndex = 2;
            this.Label1.Text = "CERCLA/Superfund Remediation:";
            // 
            // frNonSuperfund
            // 
            this.frNonSuperfund.Controls.Add(this.txtPenaltyPayment);
            this.frNonSuperfund.Controls.Add(this.txtCostYear_0);
            this.frNonSuperfund.Controls.Add(this.txtCostEstimate_1);
            this.frNonSuperfund.Controls.Add(this.txtCostEstimate_2);
            this.frNonSuperfund.Controls.Add(this.txtCostEstimate_3);
            this.frNonSuperfund.Controls.Add(this.txtCostYear_1);
            this.frNonSuperfund.Controls.Add(this.txtCostYear_2);
            this.frNonSuperfund.Controls.Add(this.txtCostYear_3);
            this.frNonSuperfund.Controls.Add(this.txtCostEstimate_0);
            this.frNonSuperfund.Controls.Add(this.Label8);
            this.frNonSuperfund.Controls.Add(this.Label13);
            this.frNonSuperfund.Controls.Add(this.Label12);
            this.frNonSuperfund.Controls.Add(this.Label11);
            this.frNonSuperfund.Controls.Add(this.Label10);
            this.frNonSuperfund.Controls.Add(this.Label9);
            this.frNonSuperfund.Controls.Add(this.Label7);
            this.frNonSuperfund.Location = new System.Drawing.Point(12, 115);
            this.frNonSuperfund.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            this.frNonSuperfund.Name = "frNonSuperfund";
            this.frNonSuperfund.Padding = new System.Windows.Forms.Padding(4, 3, 4, 3);
            this.frNonSuperfund.Size = new System.Drawing.Size(493, 213);
            this.frNonSuperfund.TabIndex = 5;
            this.frNonSuperfund.TabStop = false;
            this.frNonSuperfund.Text = "Non Superfund";
            this.frNonSuperfund.TitleFontSize = 11F;
            // 
            // txtPenaltyPayment
            // 
            this.txtPenaltyPayment.Location = new System.Drawing.Point(291, 26);
            this.txtPenaltyPayment.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            this.txtPenaltyPayment.Name = "txtPenaltyPayment";
            this.txtPenaltyPayment.Size = new System.Drawing.Size(89, 25);
            this.txtPenaltyPayment.TabIndex = 1;
            this.txtPenaltyPayment.Tag = "F=PenaltyPayment;";
            // 
            // txtCostYear_0
            // 
            this.txtCostYear_0.Location = new System.Drawing.Point(389, 82);
            this.txtCostYear_0.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            this.txtCostYear_0.Name = "txtCostYear_0";
            this.txtCostYear_0.Size = new System.Drawing.Size(70, 25);
            this.txtCostYear_0.TabIndex = 6;
            this.txtCostYear_0.Tag = "F=Depreciable_CI_Year;A=Estimate Year;";
            // 
            // txtCostEstimate_1
            // 
            this.txtCostEstimate_1.Location = new System.Drawing.Point(291, 115);
            this.txtCostEstimate_1.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            this.txtCostEstimate_1.Name = "txtCostEstimate_1";
            this.txtCostEstimate_1.Size = new System.Drawing.Size(89, 25);
            this.txtCostEstimate_1.TabIndex = 8;
            this.txtCostEstimate_1.Tag = "F=TD_OneTime;A=Cost Estimate;";
            this.txtCostEstimate_1.Leave += new System.EventHandler(this.txtCostEstimate_Leave);
            // 
            // txtCostEstimate_2
            // 
            this.txtCostEstimate_2.Location = new System.Drawing.Point(291, 147);
            this.txtCostEstimate_2.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            this.txtCostEstimate_2.Name = "txtCostEstimate_2";
            this.txtCostEstimate_2.Size = new System.Drawing.Size(89, 25);
            this.txtCostEstimate_2.TabIndex = 11;
            this.txtCostEstimate_2.Tag = "F=NTD_OneTime;A=Cost Estimate;";
            this.txtCostEstimate_2.Leave += new System.EventHandler(this.txtCostEstimate_Leave);
            // 
            // txtCostEstimate_3
            // 
            this.txtCostEstimate_3.Location = new System.Drawing.Point(291, 179);
            this.txtCostEstimate_3.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            this.txtCostEstimate_3.Name = "txtCostEstimate_3";
            this.txtCostEstimate_3.Size = new System.Drawing.Size(89, 25);
            this.txtCostEstimate_3.TabIndex = 14;
            this.txtCostEstimate_3.Tag = "F=AR_Costs;A=Cost Estimate;";
            this.txtCostEstimate_3.Leave += new System.EventHandler(this.txtCostEstimate_Leave);
            // 
            // txtCostYear_1
            // 
            this.txtCostYear_1.Location = new System.Drawing.Point(389, 115);
            this.txtCostYear_1.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            this.txtCostYear_1.Name = "txtCostYear_1";
            this.txtCostYear_1.Size = new System.Drawing.Size(70, 25);
            this.txtCostYear_1.TabIndex = 9;
            this.txtCostYear_1.Tag = "F=TD_OneTimeYear;A=Estimate Year;";
            // 
            // txtCostYear_2
            // 
            this.txtCostYear_2.Location = new System.Drawing.Point(389, 147);
            this.txtCostYear_2.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            this.txtCostYear_2.Name = "txtCostYear_2";
            this.txtCostYear_2.Size = new System.Drawing.Size(70, 25);
            this.txtCostYear_2.TabIndex = 12;
            this.txtCostYear_2.Tag = "F=NTD_OneTimeYear;A=Estimate Year;";
            // 
            // txtCostYear_3
            // 
            this.txtCostYear_3.Location = new System.Drawing.Point(389, 179);
            this.txtCostYear_3.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            this.txtCostYear_3.Name = "txtCostYear_3";
            this.txtCostYear_3.Size = new System.Drawing.Size(70, 25);
            this.txtCostYear_3.TabIndex = 15;
            this.txtCostYear_3.Tag = "F=AR_CostsYear;A=Estimate Year;";
            // 
            // txtCostEstimate_0
            // 
            this.txtCostEstimate_0.Location = new System.Drawing.Point(291, 82);
            this.txtCostEstimate_0.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            this.txtCostEstimate_0.Name = "txtCostEstimate_0";
            this.txtCostEstimate_0.Size = new System.Drawing.Size(89, 25);
            this.txtCostEstimate_0.TabIndex = 5;
            this.txtCostEstimate_0.Tag = "F=Depreciable_CI;A=Cost Estimate;";
            this.txtCostEstimate_0.Leave += new System.EventHandler(this.txtCostEstimate_Leave);
            // 
            // Label8
            // 
            this.Label8.AutoSize = true;
            this.Label8.Location = new System.Drawing.Point(81, 85);
            this.Label8.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.Label8.Name = "Label8";
            this.Label8.Size = new System.Drawing.Size(207, 18);
            this.Label8.TabIndex = 4;
            this.Label8.Text = "Depreciable Capital Investment:";
            // 
            // Label13
            // 
            this.Label13.AutoSize = true;
            this.Label13.Location = new System.Drawing.Point(40, 118);
            this.Label13.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.Label13.Name = "Label13";
            this.Label13.Size = new System.Drawing.Size(248, 18);
            this.Label13.TabIndex = 7;
            this.Label13.Text = "Tax-Deductible One-Time Expenditure:";
            // 
            // Label12
            // 
            this.Label12.AutoSize = true;
            this.Label12.Location = new System.Drawing.Point(123, 182);
            this.Label12.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.Label12.Name = "Label12";
            this.Label12.Size = new System.Drawing.Size(165, 18);
            this.Label12.TabIndex = 13;
            this.Label12.Text = "Annually Recurring Costs:";
            // 
            // Label11
            // 
            this.Label11.AutoSize = true;
            this.Label11.Location = new System.Drawing.Point(9, 150);
            this.Label11.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.Label11.Name = "Label11";
            this.Label11.Size = new System.Drawing.Size(279, 18);
            this.Label11.TabIndex = 10;
            this.Label11.Text = "Non-Tax-Deductible One-Time Expenditure:";
            // 
            // Label10
            // 
            this.Label10.AutoSize = true;
            this.Label10.Location = new System.Drawing.Point(389, 59);
            this.Label10.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.Label10.Name = "Label10";
            this.Label10.Size = new System.Drawing.Size(90, 18);
            this.Label10.TabIndex = 3;
            this.Label10.Text = "Estimate Year";
            // 
            // Label9
            // 
            this.Label9.AutoSize = true;
            this.Label9.Location = new System.Drawing.Point(291, 59);
            this.Label9.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.Label9.Name = "Label9";
            this.Label9.Size = new System.Drawing.Size(91, 18);
            this.Label9.TabIndex = 2;
            this.Label9.Text = "Cost Estimate";
            // 
            // Label7
            // 
            this.Label7.AutoSize = true;
            this.Label7.Location = new System.Drawing.Point(14, 28);
            this.Label7.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.Label7.Name = "Label7";
            this.Label7.Size = new System.Drawing.Size(274, 18);
            this.Label7.TabIndex = 0;
            this.Label7.Text = "Penalty Payment (expressed as lump sum):";
            // 
            // chkSuperfund
            // 
            this.chkSuperfund.Location = new System.Drawing.Point(12, 83);
            this.chkSuperfund.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            this.chkSuperfund.Name = "chkSuperfund";
            this.chkSuperfund.Size = new System.Drawing.Size(222, 20);
            this.chkSuperfund.TabIndex = 4;
            this.chkSuperfund.Tag = "F=Superfund;";
            this.chkSuperfund.Text = "CERCLA/Superfund Remediation?";
            this.chkSuperfund.CheckStateChanged += new System.EventHandler(this.chkSuperfund_CheckStateChanged);
            // 
            // cmdOptions
            // 
            this.cmdOptions.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(40)))), ((int)(((byte)(160)))), ((int)(((byte)(203)))));
            this.cmdOptions.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.cmdOptions.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Bold);
            this.cmdOptions.ForeColor = System.Drawing.Color.White;
            this.cmdOptions.Location = new System.Drawing.Point(406, 437);
            this.cmdOptions.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            this.cmdOptions.Name = "cmdOptions";
            this.cmdOptions.Size = new System.Drawing.Size(76, 29);
            this.cmdOptions.TabIndex = 29;
            this.cmdOptions.Text = "OPTIONS";
            this.cmdOptions.UseVisualStyleBackColor = false;
            this.cmdOptions.Click += new System.EventHandler(this.cmdOptions_Click);
            // 
            // cmdOK
            // 
            this.cmdOK.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(40)))), ((int)(((byte)(160)))), ((int)(((byte)(203)))));
            this.cmdOK.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.cmdOK.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Bold);
            this.cmdOK.ForeColor = System.Drawing.Color.White;
            this.cmdOK.Location = new System.Drawing.Point(317, 437);
            this.cmdOK.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            this.cmdOK.Name = "cmdOK";
            this.cmdOK.Size = new System.Drawing.Size(76, 29);
            this.cmdOK.TabIndex = 28;
            this.cmdOK.Text = "OK";
            this.cmdOK.UseVisualStyleBackColor = false;
            // 
            // cmdCancel
            // 
            this.cmdCancel.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(40)))), ((int)(((byte)(160)))), ((int)(((byte)(203)))));
            this.cmdCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cmdCancel.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.cmdCancel.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Bold);
            this.cmdCancel.ForeColor = System.Drawing.Color.White;
            this.cmdCancel.Location = new System.Drawing.Point(494, 437);
            this.cmdCancel.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            this.cmdCancel.Name = "cmdCancel";
            this.cmdCancel.Size = new System.Drawing.Size(76, 29);
            this.cmdCancel.TabIndex = 30;
            this.cmdCancel.Text = "CANCEL";
            this.cmdCancel.UseVisualStyleBackColor = false;
            // 
            // txtScale
            // 
            this.txtScale.Enabled = false;
            this.txtScale.Location = new System.Drawing.Point(89, 15);
            this.txtScale.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            this.txtScale.Name = "txtScale";
            this.txtScale.Size = new System.Drawing.Size(89, 25);
            this.txtScale.TabIndex = 1;
            this.txtScale.Tag = "F=ComplianceAnnualCosts;";
            // 
            // txtPenaltyYear
            // 
            this.txtPenaltyYear.Location = new System.Drawing.Point(324, 48);
            this.txtPenaltyYear.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            this.txtPenaltyYear.Name = "txtPenaltyYear";
            this.txtPenaltyYear.Size = new System.Drawing.Size(70, 25);
            this.txtPenaltyYear.TabIndex = 3;
            this.txtPenaltyYear.Tag = "F=PenaltyYear;";
            // 
            // Label6
            // 
            this.Label6.AutoSize = true;
            this.Label6.Location = new System.Drawing.Point(12, 51);
            this.Label6.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.Label6.Name = "Label6";
            this.Label6.Size = new System.Drawing.Size(311, 18);
            this.Label6.TabIndex = 2;
            this.Label6.Text = "Year When Costs and/or Penalty Will Be Incurred:";
            // 
            // Label5
            // 
            this.Label5.AutoSize = true;
            this.Label5.Location = new System.Drawing.Point(12, 18);
            this.Label5.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.Label5.Name = "Label5";
            this.Label5.Size = new System.Drawing.Size(75, 18);
            this.Label5.TabIndex = 0;
            this.Label5.Text = "Data Entry:";
            // 
            // frmRun
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
            this.ClientSize = new System.Drawing.Size(581, 478);
            this.Controls.Add(this.frSuperfund);
            this.Controls.Add(this.frNonSuperfund);
            this.Controls.Add(this.chkSuperfund);
            this.Controls.Add(this.cmdOptions);
            this.Controls.Add(this.cmdOK);
            this.Controls.Add(this.cmdCancel);
            this.Controls.Add(this.txtScale);
            this.Controls.Add(this.txtPenaltyYear);
            this.Controls.Add(this.Label6);
            this.Controls.Add(this.Label5);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frmRun";
            this.frSuperfund.ResumeLayout(false);
            this.frSuperfund.PerformLayout();
            this.frNonSuperfund.ResumeLayout(false);
            this.frNonSuperfund.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion
    }
}
