/*
 * Collects the financial figures for a case in a fixed-size dialog whose base form gets the main
 * IniTree, its financial section and the code "1060". Each input's Tag holds a field key in the
 * form "F=key;". The constructor sets each input's accepted number type. On load, either the
 * governmental-fund or the enterprise-fund groups are disabled according to the case's entity
 * type. Before the dialog is accepted, direct net debt is checked against overall net debt.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Ixdezo.Common;

namespace Ixdezo.Munipay;

/// <summary>Financial Data dialog.</summary>
internal class frmFinancialData : BaseForm
{
    private MaskedTextBox txtEFInput_7;
    private MaskedTextBox txtEFInput_6;
    private MaskedTextBox txtEFInput_5;
    private MaskedTextBox txtEFInput_4;
    private MaskedTextBox txtEFInput_1;
    private MaskedTextBox txtEFInput_0;
    private Label Label14;
    private Label Label13;
    private Label Label12;
    private Label Label11;
    private Label Label8;
    private Label Label6;
    private CustomGroupBox frEF_0;
    private CheckBox chkStateDebtLimit;
    private MaskedTextBox txtGFInput_0;
    private MaskedTextBox txtGFInput_1;
    private MaskedTextBox txtGFInput_3;
    private MaskedTextBox txtGFInput_2;
    private MaskedTextBox txtGFInput_4;
    private Label Label5;
    private Label Label4;
    private Label lblOverallNetDebt;
    private Label Label2;
    private Label Label1;
    private CustomGroupBox frGF_0;
    private MaskedTextBox txtGFInput_6;
    private MaskedTextBox txtGFInput_5;
    private MaskedTextBox txtGFInput_7;
    private Label Label16;
    private Label Label17;
    private Label Label18;
    private CustomGroupBox frGF_1;
    private Label Label22;
    private Label Label23;
    private CustomGroupBox frEF_1;
    private MaskedTextBox txtCOInput_2;
    private MaskedTextBox txtCOInput_3;
    private Label Label21;
    private Label Label20;
    private CustomGroupBox Frame5;
    private MaskedTextBox txtCOInput_0;
    private MaskedTextBox txtCOInput_1;
    private Label Label15;
    private Label Label7;
    private CustomGroupBox Frame3;
    private Button cmdCancel;
    private Button cmdOK;
    private MaskedTextBox txtCOInput_4;
    private Label label3;
    private MaskedTextBox txtEFInput_9;
    private MaskedTextBox txtEFInput_8;
    private System.ComponentModel.IContainer components = null;

    public frmFinancialData(IniTree colMain)
        : base(colMain, colMain[Globals.FINANCIAL_SEC], "1060")
    {
        InitializeComponent();

        Util.SetInputType(txtCOInput_0, ControlType.Decimal, null, null, false, false);
        Util.SetInputType(txtCOInput_1, ControlType.Decimal, null, null, false, false);
        Util.SetInputType(txtCOInput_2, ControlType.Decimal, null, null, false, false);
        // The two estimate-year inputs, this one and txtGFInput_7, are Integer and pass 1989 where
        // every other input passes null.
        Util.SetInputType(txtCOInput_3, ControlType.Integer, 1989, null, false, false);
        Util.SetInputType(txtCOInput_4, ControlType.Decimal, null, null, false, false);

        Util.SetInputType(txtGFInput_0, ControlType.Decimal, null, null, false, false);
        Util.SetInputType(txtGFInput_1, ControlType.Decimal, null, null, false, false);
        Util.SetInputType(txtGFInput_2, ControlType.Decimal, null, null, false, false);
        Util.SetInputType(txtGFInput_3, ControlType.Decimal, null, null, false, false);
        Util.SetInputType(txtGFInput_4, ControlType.Decimal, null, null, false, false);
        Util.SetInputType(txtGFInput_5, ControlType.Decimal, null, null, false, false);
        Util.SetInputType(txtGFInput_6, ControlType.Decimal, null, null, false, false);
        Util.SetInputType(txtGFInput_7, ControlType.Integer, 1989, null, false, false);

        Util.SetInputType(txtEFInput_0, ControlType.Decimal, null, null, false, false);
        Util.SetInputType(txtEFInput_1, ControlType.Decimal, null, null, false, false);
        Util.SetInputType(txtEFInput_4, ControlType.Decimal, null, null, false, false);
        Util.SetInputType(txtEFInput_5, ControlType.Decimal, null, null, false, false);
        Util.SetInputType(txtEFInput_6, ControlType.Decimal, null, null, false, false);
        Util.SetInputType(txtEFInput_7, ControlType.Decimal, null, null, false, false);
        Util.SetInputType(txtEFInput_8, ControlType.Decimal, null, null, false, false);
        // The serviced-household count accepts only positive integers; the other EF inputs are
        // decimals.
        Util.SetInputType(txtEFInput_9, ControlType.PositiveInteger, null, null, false, false);
    }

    protected override void Load_FormCustom()
    {
        // This is the base form's load hook, so the group enabling happens each time the dialog
        // loads.
        UpdateUiState();
    }

    private void UpdateUiState()
    {
        // If "Entity_GF" is "1", the enterprise-fund groups are disabled. Any other value disables
        // the two governmental-fund groups.
        if (_colMain[Constants.CASE_SEC]["Entity_GF"] == "1")
        {
            frEF_0.Enabled = frEF_1.Enabled = false;
        }
        else
        {
            // Disabling a group box also makes its child inputs report Enabled as false, which is
            // what lets the net-debt check below skip itself for non-GF cases.
            frGF_0.Enabled = frGF_1.Enabled = false;
        }
    }

    private void chkStateDebtLimit_CheckStateChanged(object sender, EventArgs e)
    {
        // The checkbox starts checked in the designer, so the limit amount is editable until it is
        // unchecked.
        txtGFInput_4.Enabled = chkStateDebtLimit.CheckState == CheckState.Checked;
        // The text is cleared on every toggle, in both directions, so checking the box again
        // starts with an empty amount.
        txtGFInput_4.Text = null;
    }

    protected override bool AreRequiredFieldsFilledCustom()
    {
        bool result = true;
        // The check runs only when both debt inputs are enabled, which means only for GF cases.
        if (txtGFInput_2.Enabled && txtGFInput_3.Enabled)
        {
            // [..^1] drops the label's last character, its trailing colon, so "Overall Net Debt:"
            // becomes "Overall Net Debt" in the message.
            string msg = "Must be less than or equal to \"" + lblOverallNetDebt.Text[..^1] + "\"";
            // Currency parsing accepts symbols and group separators. For example, "$500" against
            // "$400" gives 500 > 400, so the form is blocked.
            if (decimal.Parse(txtGFInput_2.Text, System.Globalization.NumberStyles.Currency) >
                decimal.Parse(txtGFInput_3.Text, System.Globalization.NumberStyles.Currency))
            {
                result = false;
                // The error message is attached to the direct-net-debt input, not the overall one.
                Util.ErrorControlWithMessage(txtGFInput_2, msg);
            }
        }

        return result;
    }

    protected override void Dispose(bool disposing)
    {
        // components is only non-null if the designer created a container; none of the controls
        // here are added to it.
        if (disposing && components != null)
        {
            components.Dispose();
        }

        base.Dispose(disposing);
    }

    [System.Diagnostics.DebuggerStepThrough]
    private void InitializeComponent()
    {
        this.frEF_0 = new CustomGroupBox();
        this.txtEFInput_7 = new MaskedTextBox();
        this.txtEFInput_6 = new MaskedTextBox();
        this.txtEFInput_5 = new MaskedTextBox();
        this.txtEFInput_4 = new MaskedTextBox();
        this.txtEFInput_1 = new MaskedTextBox();
        this.txtEFInput_0 = new MaskedTextBox();
        this.Label14 = new Label();
        this.Label13 = new Label();
        this.Label12 = new Label();
        this.Label11 = new Label();
        this.Label8 = new Label();
        this.Label6 = new Label();
        this.frGF_0 = new CustomGroupBox();
        this.chkStateDebtLimit = new CheckBox();
        this.txtGFInput_0 = new MaskedTextBox();
        this.txtGFInput_1 = new MaskedTextBox();
        this.txtGFInput_3 = new MaskedTextBox();
        this.txtGFInput_2 = new MaskedTextBox();
        this.txtGFInput_4 = new MaskedTextBox();
        this.Label5 = new Label();
        this.Label4 = new Label();
        this.lblOverallNetDebt = new Label();
        this.Label2 = new Label();
        this.Label1 = new Label();
        this.frGF_1 = new CustomGroupBox();
        this.txtGFInput_6 = new MaskedTextBox();
        this.txtGFInput_5 = new MaskedTextBox();
        this.txtGFInput_7 = new MaskedTextBox();
        this.Label16 = new Label();
        this.Label17 = new Label();
        this.Label18 = new Label();
        this.frEF_1 = new CustomGroupBox();
        this.txtEFInput_9 = new MaskedTextBox();
        this.txtEFInput_8 = new MaskedTextBox();
        this.Label22 = new Label();
        this.Label23 = new Label();
        this.Frame5 = new CustomGroupBox();
        this.txtCOInput_2 = new MaskedTextBox();
        this.txtCOInput_3 = new MaskedTextBox();
        this.Label21 = new Label();
        this.Label20 = new Label();
        this.Frame3 = new CustomGroupBox();
        this.txtCOInput_0 = new MaskedTextBox();
        this.txtCOInput_1 = new MaskedTextBox();
        this.Label15 = new Label();
        this.Label7 = new Label();
        this.cmdCancel = new Button();
        this.cmdOK = new Button();
        this.txtCOInput_4 = new MaskedTextBox();
        this.label3 = new Label();
        this.frEF_0.SuspendLayout();
        this.frGF_0.SuspendLayout();
        this.frGF_1.SuspendLayout();
        this.frEF_1.SuspendLayout();
        this.Frame5.SuspendLayout();
        this.Frame3.SuspendLayout();
        this.SuspendLayout();
        //
        // frEF_0
        //
        this.frEF_0.Controls.Add(this.txtEFInput_7);
        this.frEF_0.Controls.Add(this.txtEFInput_6);
        this.frEF_0.Controls.Add(this.txtEFInput_5);
        this.frEF_0.Controls.Add(this.txtEFInput_4);
        this.frEF_0.Controls.Add(this.txtEFInput_1);
        this.frEF_0.Controls.Add(this.txtEFInput_0);
        this.frEF_0.Controls.Add(this.Label14);
        this.frEF_0.Controls.Add(this.Label13);
        this.frEF_0.Controls.Add(this.Label12);
        this.frEF_0.Controls.Add(this.Label11);
        this.frEF_0.Controls.Add(this.Label8);
        this.frEF_0.Controls.Add(this.Label6);
        this.frEF_0.Location = new System.Drawing.Point(463, 161);
        this.frEF_0.Margin = new Padding(4, 2, 4, 2);
        this.frEF_0.Name = "frEF_0";
        this.frEF_0.Padding = new Padding(4, 2, 4, 2);
        this.frEF_0.Size = new Size(404, 206);
        this.frEF_0.TabIndex = 5;
        this.frEF_0.TabStop = false;
        this.frEF_0.Text = "Enterprise Fund";
        this.frEF_0.TitleFontSize = 11F;
        //
        // txtEFInput_7
        //
        this.txtEFInput_7.Location = new System.Drawing.Point(285, 163);
        this.txtEFInput_7.Margin = new Padding(4, 2, 4, 2);
        this.txtEFInput_7.Name = "txtEFInput_7";
        this.txtEFInput_7.Size = new Size(110, 25);
        this.txtEFInput_7.TabIndex = 11;
        this.txtEFInput_7.Tag = "F=EF_AnticipatedExpenses;";
        //
        // txtEFInput_6
        //
        this.txtEFInput_6.Location = new System.Drawing.Point(285, 135);
        this.txtEFInput_6.Margin = new Padding(4, 2, 4, 2);
        this.txtEFInput_6.Name = "txtEFInput_6";
        this.txtEFInput_6.Size = new Size(110, 25);
        this.txtEFInput_6.TabIndex = 9;
        this.txtEFInput_6.Tag = "F=EF_OperatingExpenses;";
        //
        // txtEFInput_5
        //
        this.txtEFInput_5.Location = new System.Drawing.Point(285, 106);
        this.txtEFInput_5.Margin = new Padding(4, 2, 4, 2);
        this.txtEFInput_5.Name = "txtEFInput_5";
        this.txtEFInput_5.Size = new Size(110, 25);
        this.txtEFInput_5.TabIndex = 7;
        this.txtEFInput_5.Tag = "F=EF_OperatingRevenues;";
        //
        // txtEFInput_4
        //
        this.txtEFInput_4.Location = new System.Drawing.Point(285, 78);
        this.txtEFInput_4.Margin = new Padding(4, 2, 4, 2);
        this.txtEFInput_4.Name = "txtEFInput_4";
        this.txtEFInput_4.Size = new Size(110, 25);
        this.txtEFInput_4.TabIndex = 5;
        this.txtEFInput_4.Tag = "F=EF_AnnualDebtPayments;";
        //
        // txtEFInput_1
        //
        this.txtEFInput_1.Location = new System.Drawing.Point(285, 49);
        this.txtEFInput_1.Margin = new Padding(4, 2, 4, 2);
        this.txtEFInput_1.Name = "txtEFInput_1";
        this.txtEFInput_1.Size = new Size(110, 25);
        this.txtEFInput_1.TabIndex = 3;
        this.txtEFInput_1.Tag = "F=EF_CurrentLiabilities;";
        //
        // txtEFInput_0
        //
        this.txtEFInput_0.Location = new System.Drawing.Point(285, 20);
        this.txtEFInput_0.Margin = new Padding(4, 2, 4, 2);
        this.txtEFInput_0.Name = "txtEFInput_0";
        this.txtEFInput_0.Size = new Size(110, 25);
        this.txtEFInput_0.TabIndex = 1;
        this.txtEFInput_0.Tag = "F=EF_CurrentAssets;";
        //
        // Label14
        //
        this.Label14.AutoSize = true;
        this.Label14.Location = new System.Drawing.Point(143, 138);
        this.Label14.Margin = new Padding(4, 0, 4, 0);
        this.Label14.Name = "Label14";
        this.Label14.Size = new Size(134, 18);
        this.Label14.TabIndex = 8;
        this.Label14.Text = "Operating Expenses:";
        //
        // Label13
        //
        this.Label13.AutoSize = true;
        this.Label13.Location = new System.Drawing.Point(140, 109);
        this.Label13.Margin = new Padding(4, 0, 4, 0);
        this.Label13.Name = "Label13";
        this.Label13.Size = new Size(137, 18);
        this.Label13.TabIndex = 6;
        this.Label13.Text = "Operating Revenues:";
        //
        // Label12
        //
        this.Label12.AutoSize = true;
        this.Label12.Location = new System.Drawing.Point(19, 166);
        this.Label12.Margin = new Padding(4, 0, 4, 0);
        this.Label12.Name = "Label12";
        this.Label12.Size = new Size(258, 18);
        this.Label12.TabIndex = 10;
        this.Label12.Text = "Anticipated Expenses Plus Net Transfers:";
        //
        // Label11
        //
        this.Label11.AutoSize = true;
        this.Label11.Location = new System.Drawing.Point(124, 81);
        this.Label11.Margin = new Padding(4, 0, 4, 0);
        this.Label11.Name = "Label11";
        this.Label11.Size = new Size(153, 18);
        this.Label11.TabIndex = 4;
        this.Label11.Text = "Annual Debt Payments:";
        //
        // Label8
        //
        this.Label8.AutoSize = true;
        this.Label8.Location = new System.Drawing.Point(156, 52);
        this.Label8.Margin = new Padding(4, 0, 4, 0);
        this.Label8.Name = "Label8";
        this.Label8.Size = new Size(121, 18);
        this.Label8.TabIndex = 2;
        this.Label8.Text = "Current Liabilities:";
        //
        // Label6
        //
        this.Label6.AutoSize = true;
        this.Label6.Location = new System.Drawing.Point(175, 23);
        this.Label6.Margin = new Padding(4, 0, 4, 0);
        this.Label6.Name = "Label6";
        this.Label6.Size = new Size(102, 18);
        this.Label6.TabIndex = 0;
        this.Label6.Text = "Current Assets:";
        //
        // frGF_0
        //
        this.frGF_0.Controls.Add(this.chkStateDebtLimit);
        this.frGF_0.Controls.Add(this.txtGFInput_0);
        this.frGF_0.Controls.Add(this.txtGFInput_1);
        this.frGF_0.Controls.Add(this.txtGFInput_3);
        this.frGF_0.Controls.Add(this.txtGFInput_2);
        this.frGF_0.Controls.Add(this.txtGFInput_4);
        this.frGF_0.Controls.Add(this.Label5);
        this.frGF_0.Controls.Add(this.Label4);
        this.frGF_0.Controls.Add(this.lblOverallNetDebt);
        this.frGF_0.Controls.Add(this.Label2);
        this.frGF_0.Controls.Add(this.Label1);
        this.frGF_0.Location = new System.Drawing.Point(12, 161);
        this.frGF_0.Margin = new Padding(4, 2, 4, 2);
        this.frGF_0.Name = "frGF_0";
        this.frGF_0.Padding = new Padding(4, 2, 4, 2);
        this.frGF_0.Size = new Size(430, 206);
        this.frGF_0.TabIndex = 4;
        this.frGF_0.TabStop = false;
        this.frGF_0.Text = "Governmental Funds for City/Town/Village";
        this.frGF_0.TitleFontSize = 11F;
        //
        // chkStateDebtLimit
        //
        this.chkStateDebtLimit.AutoSize = true;
        this.chkStateDebtLimit.Checked = true;
        this.chkStateDebtLimit.CheckState = CheckState.Checked;
        this.chkStateDebtLimit.Location = new System.Drawing.Point(302, 137);
        this.chkStateDebtLimit.Margin = new Padding(4, 2, 4, 2);
        this.chkStateDebtLimit.Name = "chkStateDebtLimit";
        this.chkStateDebtLimit.Size = new Size(133, 22);
        this.chkStateDebtLimit.TabIndex = 8;
        this.chkStateDebtLimit.Tag = "F=GF_StateDebtLimit;";
        this.chkStateDebtLimit.Text = "State Debt Limit?";
        this.chkStateDebtLimit.CheckStateChanged += this.chkStateDebtLimit_CheckStateChanged;
        //
        // txtGFInput_0
        //
        this.txtGFInput_0.Location = new System.Drawing.Point(299, 19);
        this.txtGFInput_0.Margin = new Padding(4, 2, 4, 2);
        this.txtGFInput_0.Name = "txtGFInput_0";
        this.txtGFInput_0.Size = new Size(110, 25);
        this.txtGFInput_0.TabIndex = 1;
        this.txtGFInput_0.Tag = "F=GF_AnnualDebtPayments;";
        //
        // txtGFInput_1
        //
        this.txtGFInput_1.Location = new System.Drawing.Point(299, 48);
        this.txtGFInput_1.Margin = new Padding(4, 2, 4, 2);
        this.txtGFInput_1.Name = "txtGFInput_1";
        this.txtGFInput_1.Size = new Size(110, 25);
        this.txtGFInput_1.TabIndex = 3;
        this.txtGFInput_1.Tag = "F=GF_TotalRevenues;";
        //
        // txtGFInput_3
        //
        this.txtGFInput_3.Location = new System.Drawing.Point(299, 106);
        this.txtGFInput_3.Margin = new Padding(4, 2, 4, 2);
        this.txtGFInput_3.Name = "txtGFInput_3";
        this.txtGFInput_3.Size = new Size(110, 25);
        this.txtGFInput_3.TabIndex = 7;
        this.txtGFInput_3.Tag = "F=GF_OverallNetDebt;";
        //
        // txtGFInput_2
        //
        this.txtGFInput_2.Location = new System.Drawing.Point(299, 77);
        this.txtGFInput_2.Margin = new Padding(4, 2, 4, 2);
        this.txtGFInput_2.Name = "txtGFInput_2";
        this.txtGFInput_2.Size = new Size(110, 25);
        this.txtGFInput_2.TabIndex = 5;
        this.txtGFInput_2.Tag = "F=GF_DirectNetDebt;";
        //
        // txtGFInput_4
        //
        this.txtGFInput_4.Location = new System.Drawing.Point(299, 163);
        this.txtGFInput_4.Margin = new Padding(4, 2, 4, 2);
        this.txtGFInput_4.Name = "txtGFInput_4";
        this.txtGFInput_4.Size = new Size(110, 25);
        this.txtGFInput_4.TabIndex = 10;
        this.txtGFInput_4.Tag = "F=GF_AmountStateDebtLimit;";
        //
        // Label5
        //
        this.Label5.AutoSize = true;
        this.Label5.Location = new System.Drawing.Point(173, 166);
        this.Label5.Margin = new Padding(4, 0, 4, 0);
        this.Label5.Name = "Label5";
        this.Label5.Size = new Size(112, 18);
        this.Label5.TabIndex = 9;
        this.Label5.Text = "Amount of Limit:";
        //
        // Label4
        //
        this.Label4.AutoSize = true;
        this.Label4.Location = new System.Drawing.Point(177, 80);
        this.Label4.Margin = new Padding(4, 0, 4, 0);
        this.Label4.Name = "Label4";
        this.Label4.Size = new Size(108, 18);
        this.Label4.TabIndex = 4;
        this.Label4.Text = "Direct Net Debt:";
        //
        // lblOverallNetDebt
        //
        this.lblOverallNetDebt.AutoSize = true;
        this.lblOverallNetDebt.Location = new System.Drawing.Point(169, 109);
        this.lblOverallNetDebt.Margin = new Padding(4, 0, 4, 0);
        this.lblOverallNetDebt.Name = "lblOverallNetDebt";
        this.lblOverallNetDebt.Size = new Size(116, 18);
        this.lblOverallNetDebt.TabIndex = 6;
        this.lblOverallNetDebt.Text = "Overall Net Debt:";
        //
        // Label2
        //
        this.Label2.AutoSize = true;
        this.Label2.Location = new System.Drawing.Point(179, 51);
        this.Label2.Margin = new Padding(4, 0, 4, 0);
        this.Label2.Name = "Label2";
        this.Label2.Size = new Size(106, 18);
        this.Label2.TabIndex = 2;
        this.Label2.Text = "Total Revenues:";
        //
        // Label1
        //
        this.Label1.AutoSize = true;
        this.Label1.Location = new System.Drawing.Point(132, 22);
        this.Label1.Margin = new Padding(4, 0, 4, 0);
        this.Label1.Name = "Label1";
        this.Label1.Size = new Size(153, 18);
        this.Label1.TabIndex = 0;
        this.Label1.Text = "Annual Debt Payments:";
        //
        // frGF_1
        //
        this.frGF_1.Controls.Add(this.txtGFInput_6);
        this.frGF_1.Controls.Add(this.txtGFInput_5);
        this.frGF_1.Controls.Add(this.txtGFInput_7);
        this.frGF_1.Controls.Add(this.Label16);
        this.frGF_1.Controls.Add(this.Label17);
        this.frGF_1.Controls.Add(this.Label18);
        this.frGF_1.Location = new System.Drawing.Point(12, 392);
        this.frGF_1.Margin = new Padding(4, 2, 4, 2);
        this.frGF_1.Name = "frGF_1";
        this.frGF_1.Padding = new Padding(4, 2, 4, 2);
        this.frGF_1.Size = new Size(430, 109);
        this.frGF_1.TabIndex = 6;
        this.frGF_1.TabStop = false;
        this.frGF_1.Text = "City/Town/Village";
        this.frGF_1.TitleFontSize = 11F;
        //
        // txtGFInput_6
        //
        this.txtGFInput_6.Location = new System.Drawing.Point(299, 48);
        this.txtGFInput_6.Margin = new Padding(4, 2, 4, 2);
        this.txtGFInput_6.Name = "txtGFInput_6";
        this.txtGFInput_6.Size = new Size(110, 25);
        this.txtGFInput_6.TabIndex = 3;
        this.txtGFInput_6.Tag = "F=GF_MedianHomeValue;";
        //
        // txtGFInput_5
        //
        this.txtGFInput_5.Location = new System.Drawing.Point(299, 19);
        this.txtGFInput_5.Margin = new Padding(4, 2, 4, 2);
        this.txtGFInput_5.Name = "txtGFInput_5";
        this.txtGFInput_5.Size = new Size(110, 25);
        this.txtGFInput_5.TabIndex = 1;
        this.txtGFInput_5.Tag = "F=GF_MarketValueTaxableProperty;";
        //
        // txtGFInput_7
        //
        this.txtGFInput_7.Location = new System.Drawing.Point(299, 76);
        this.txtGFInput_7.Margin = new Padding(4, 2, 4, 2);
        this.txtGFInput_7.Name = "txtGFInput_7";
        this.txtGFInput_7.Size = new Size(110, 25);
        this.txtGFInput_7.TabIndex = 5;
        this.txtGFInput_7.Tag = "F=GF_MHVEstimateYear;";
        //
        // Label16
        //
        this.Label16.AutoSize = true;
        this.Label16.Location = new System.Drawing.Point(66, 22);
        this.Label16.Margin = new Padding(4, 0, 4, 0);
        this.Label16.Name = "Label16";
        this.Label16.Size = new Size(217, 18);
        this.Label16.TabIndex = 0;
        this.Label16.Text = "Market Value of Taxable Property:";
        //
        // Label17
        //
        this.Label17.AutoSize = true;
        this.Label17.Location = new System.Drawing.Point(146, 51);
        this.Label17.Margin = new Padding(4, 0, 4, 0);
        this.Label17.Name = "Label17";
        this.Label17.Size = new Size(137, 18);
        this.Label17.TabIndex = 2;
        this.Label17.Text = "Median Home Value:";
        //
        // Label18
        //
        this.Label18.AutoSize = true;
        this.Label18.Location = new System.Drawing.Point(173, 79);
        this.Label18.Margin = new Padding(4, 0, 4, 0);
        this.Label18.Name = "Label18";
        this.Label18.Size = new Size(110, 18);
        this.Label18.TabIndex = 4;
        this.Label18.Text = "Year of Estimate:";
        //
        // frEF_1
        //
        this.frEF_1.Controls.Add(this.txtEFInput_9);
        this.frEF_1.Controls.Add(this.txtEFInput_8);
        this.frEF_1.Controls.Add(this.Label22);
        this.frEF_1.Controls.Add(this.Label23);
        this.frEF_1.Location = new System.Drawing.Point(463, 392);
        this.frEF_1.Margin = new Padding(4, 2, 4, 2);
        this.frEF_1.Name = "frEF_1";
        this.frEF_1.Padding = new Padding(4, 2, 4, 2);
        this.frEF_1.Size = new Size(404, 101);
        this.frEF_1.TabIndex = 7;
        this.frEF_1.TabStop = false;
        this.frEF_1.Text = "System Information";
        this.frEF_1.TitleFontSize = 11F;
        //
        // txtEFInput_9
        //
        this.txtEFInput_9.Location = new System.Drawing.Point(285, 62);
        this.txtEFInput_9.Margin = new Padding(4, 2, 4, 2);
        this.txtEFInput_9.Name = "txtEFInput_9";
        this.txtEFInput_9.Size = new Size(110, 25);
        this.txtEFInput_9.TabIndex = 3;
        this.txtEFInput_9.Tag = "F=EF_ServicedHouseholds;";
        //
        // txtEFInput_8
        //
        this.txtEFInput_8.Location = new System.Drawing.Point(285, 26);
        this.txtEFInput_8.Margin = new Padding(4, 2, 4, 2);
        this.txtEFInput_8.Name = "txtEFInput_8";
        this.txtEFInput_8.Size = new Size(110, 25);
        this.txtEFInput_8.TabIndex = 1;
        this.txtEFInput_8.Tag = "F=EF_AverageAnnualResidentialCharge;";
        //
        // Label22
        //
        this.Label22.Location = new System.Drawing.Point(41, 20);
        this.Label22.Margin = new Padding(4, 0, 4, 0);
        this.Label22.Name = "Label22";
        this.Label22.Size = new Size(236, 37);
        this.Label22.TabIndex = 0;
        this.Label22.Text = "Average Annual Residential Charge (i.e., 45,000 Gallons Consumption):";
        this.Label22.TextAlign = ContentAlignment.TopRight;
        //
        // Label23
        //
        this.Label23.AutoSize = true;
        this.Label23.Location = new System.Drawing.Point(136, 65);
        this.Label23.Margin = new Padding(4, 0, 4, 0);
        this.Label23.Name = "Label23";
        this.Label23.Size = new Size(141, 18);
        this.Label23.TabIndex = 2;
        this.Label23.Text = "Serviced Households:";
        //
        // Frame5
        //
        this.Frame5.Controls.Add(this.txtCOInput_2);
        this.Frame5.Controls.Add(this.txtCOInput_3);
        this.Frame5.Controls.Add(this.Label21);
        this.Frame5.Controls.Add(this.Label20);
        this.Frame5.Location = new System.Drawing.Point(463, 15);
        this.Frame5.Margin = new Padding(4, 2, 4, 2);
        this.Frame5.Name = "Frame5";
        this.Frame5.Padding = new Padding(4, 2, 4, 2);
        this.Frame5.Size = new Size(404, 83);
        this.Frame5.TabIndex = 1;
        this.Frame5.TabStop = false;
        this.Frame5.Text = "Income";
        this.Frame5.TitleFontSize = 11F;
        //
        // txtCOInput_2
        //
        this.txtCOInput_2.Location = new System.Drawing.Point(285, 19);
        this.txtCOInput_2.Margin = new Padding(4, 2, 4, 2);
        this.txtCOInput_2.Name = "txtCOInput_2";
        this.txtCOInput_2.Size = new Size(110, 25);
        this.txtCOInput_2.TabIndex = 1;
        this.txtCOInput_2.Tag = "F=CO_MedianHouseholdIncome;";
        //
        // txtCOInput_3
        //
        this.txtCOInput_3.Location = new System.Drawing.Point(285, 48);
        this.txtCOInput_3.Margin = new Padding(4, 2, 4, 2);
        this.txtCOInput_3.Name = "txtCOInput_3";
        this.txtCOInput_3.Size = new Size(110, 25);
        this.txtCOInput_3.TabIndex = 3;
        this.txtCOInput_3.Tag = "F=CO_MHIEstimateYear;";
        //
        // Label21
        //
        this.Label21.AutoSize = true;
        this.Label21.Location = new System.Drawing.Point(167, 51);
        this.Label21.Margin = new Padding(4, 0, 4, 0);
        this.Label21.Name = "Label21";
        this.Label21.Size = new Size(110, 18);
        this.Label21.TabIndex = 2;
        this.Label21.Text = "Year of Estimate:";
        //
        // Label20
        //
        this.Label20.AutoSize = true;
        this.Label20.Location = new System.Drawing.Point(99, 22);
        this.Label20.Margin = new Padding(4, 0, 4, 0);
        this.Label20.Name = "Label20";
        this.Label20.Size = new Size(178, 18);
        this.Label20.TabIndex = 0;
        this.Label20.Text = "Median Household Income:";
        //
        // Frame3
        //
        this.Frame3.Controls.Add(this.txtCOInput_0);
        this.Frame3.Controls.Add(this.txtCOInput_1);
        this.Frame3.Controls.Add(this.Label15);
        this.Frame3.Controls.Add(this.Label7);
        this.Frame3.Location = new System.Drawing.Point(12, 12);
        this.Frame3.Margin = new Padding(4, 2, 4, 2);
        this.Frame3.Name = "Frame3";
        this.Frame3.Padding = new Padding(4, 2, 4, 2);
        this.Frame3.Size = new Size(430, 86);
        this.Frame3.TabIndex = 0;
        this.Frame3.TabStop = false;
        this.Frame3.Text = "General Fund";
        this.Frame3.TitleFontSize = 11F;
        //
        // txtCOInput_0
        //
        this.txtCOInput_0.Location = new System.Drawing.Point(299, 22);
        this.txtCOInput_0.Margin = new Padding(4, 2, 4, 2);
        this.txtCOInput_0.Name = "txtCOInput_0";
        this.txtCOInput_0.Size = new Size(110, 25);
        this.txtCOInput_0.TabIndex = 1;
        this.txtCOInput_0.Tag = "F=CO_GFUnreservedBalance;";
        //
        // txtCOInput_1
        //
        this.txtCOInput_1.Location = new System.Drawing.Point(299, 54);
        this.txtCOInput_1.Margin = new Padding(4, 2, 4, 2);
        this.txtCOInput_1.Name = "txtCOInput_1";
        this.txtCOInput_1.Size = new Size(110, 25);
        this.txtCOInput_1.TabIndex = 3;
        this.txtCOInput_1.Tag = "F=CO_GFExpenditures;";
        //
        // Label15
        //
        this.Label15.AutoSize = true;
        this.Label15.Location = new System.Drawing.Point(9, 57);
        this.Label15.Margin = new Padding(4, 0, 4, 0);
        this.Label15.Name = "Label15";
        this.Label15.Size = new Size(282, 18);
        this.Label15.TabIndex = 2;
        this.Label15.Text = "Anticipated Expenditures Plus Net Transfers:";
        //
        // Label7
        //
        this.Label7.AutoSize = true;
        this.Label7.Location = new System.Drawing.Point(36, 25);
        this.Label7.Margin = new Padding(4, 0, 4, 0);
        this.Label7.Name = "Label7";
        this.Label7.Size = new Size(255, 18);
        this.Label7.TabIndex = 0;
        this.Label7.Text = "Sum of Assigned + Unassigned Balances:";
        //
        // cmdCancel
        //
        this.cmdCancel.BackColor = Color.FromArgb(40, 160, 203);
        this.cmdCancel.DialogResult = DialogResult.Cancel;
        this.cmdCancel.FlatStyle = FlatStyle.Flat;
        this.cmdCancel.Font = new Font("Segoe UI", 9F, FontStyle.Bold);
        this.cmdCancel.ForeColor = Color.White;
        this.cmdCancel.Location = new System.Drawing.Point(803, 504);
        this.cmdCancel.Margin = new Padding(4, 2, 4, 2);
        this.cmdCancel.Name = "cmdCancel";
        this.cmdCancel.Size = new Size(66, 24);
        this.cmdCancel.TabIndex = 9;
        this.cmdCancel.Text = "CANCEL";
        this.cmdCancel.UseVisualStyleBackColor = false;
        //
        // cmdOK
        //
        this.cmdOK.BackColor = Color.FromArgb(40, 160, 203);
        this.cmdOK.FlatStyle = FlatStyle.Flat;
        this.cmdOK.Font = new Font("Segoe UI", 9F, FontStyle.Bold);
        this.cmdOK.ForeColor = Color.White;
        this.cmdOK.Location = new System.Drawing.Point(730, 504);
        this.cmdOK.Margin = new Padding(4, 2, 4, 2);
        this.cmdOK.Name = "cmdOK";
        this.cmdOK.Size = new Size(66, 24);
        this.cmdOK.TabIndex = 8;
        this.cmdOK.Text = "OK";
        this.cmdOK.UseVisualStyleBackColor = false;
        //
        // txtCOInput_4
        //
        this.txtCOInput_4.Location = new System.Drawing.Point(305, 114);
        this.txtCOInput_4.Margin = new Padding(4, 2, 4, 2);
        this.txtCOInput_4.Name = "txtCOInput_4";
        this.txtCOInput_4.Size = new Size(110, 25);
        this.txtCOInput_4.TabIndex = 3;
        this.txtCOInput_4.Tag = "F=CO_UnrestrictedNetPosition;";
        //
        // label3
        //
        this.label3.Location = new System.Drawing.Point(115, 108);
        this.label3.Margin = new Padding(4, 0, 4, 0);
        this.label3.Name = "label3";
        this.label3.Size = new Size(182, 37);
        this.label3.TabIndex = 2;
        this.label3.Text = "Unrestricted Net Position for Governmental Activities:";
        this.label3.TextAlign = ContentAlignment.TopRight;
        //
        // frmFinancialData
        //
        this.AutoScaleMode = AutoScaleMode.Inherit;
        this.ClientSize = new Size(882, 539);
        this.Controls.Add(this.txtCOInput_4);
        this.Controls.Add(this.label3);
        this.Controls.Add(this.frEF_0);
        this.Controls.Add(this.frGF_0);
        this.Controls.Add(this.frGF_1);
        this.Controls.Add(this.frEF_1);
        this.Controls.Add(this.Frame5);
        this.Controls.Add(this.Frame3);
        this.Controls.Add(this.cmdCancel);
        this.Controls.Add(this.cmdOK);
        this.FormBorderStyle = FormBorderStyle.FixedDialog;
        this.Margin = new Padding(4, 2, 4, 2);
        this.MaximizeBox = false;
        this.MinimizeBox = false;
        this.Name = "frmFinancialData";
        this.ShowInTaskbar = false;
        this.Text = "Financial Data";
        this.frEF_0.ResumeLayout(false);
        this.frEF_0.PerformLayout();
        this.frGF_0.ResumeLayout(false);
        this.frGF_0.PerformLayout();
        this.frGF_1.ResumeLayout(false);
        this.frGF_1.PerformLayout();
        this.frEF_1.ResumeLayout(false);
        this.frEF_1.PerformLayout();
        this.Frame5.ResumeLayout(false);
        this.Frame5.PerformLayout();
        this.Frame3.ResumeLayout(false);
        this.Frame3.PerformLayout();
        this.ResumeLayout(false);
        this.PerformLayout();
    }
}
