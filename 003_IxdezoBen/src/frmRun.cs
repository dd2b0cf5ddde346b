/*
 * Provides a dialog for editing one run's compliance cost estimates, their estimate dates, and the
 * noncompliance and compliance dates, bound to that run's section of the shared IniTree. The
 * constructor pairs each cost box with a date box by index. The LostFocus handler uses that
 * pairing to clear and disable a date box when its cost is zero. Load and the Options button both
 * lock every input once the run's specific section has entries. Options edits a clone of the tree
 * and copies back only the options and specific sections, and only when the dialog returns OK.
 */
using Ixdezo.Common;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;

namespace Ixdezo.Ben;

internal class frmRun : BaseForm
{
    private readonly string _run;
    /// <summary>
    /// Parallel to _txtCEDate: the cost box at index i governs the date box at the same index.
    /// </summary>
    private readonly MaskedTextBox[] _txtCECost;
    private readonly MaskedTextBox[] _txtCEDate;
    private Button cmdOptions;
    private Button cmdOK;
    private Button cmdCancel;
    private MaskedTextBox txtNonCompDate;
    private MaskedTextBox txtCompDate;
    private Label lblCompDate;
    private Label lblNonCompDate;
    private CustomGroupBox frDates;
    private MaskedTextBox txtCECost_2;
    private MaskedTextBox txtCECost_1;
    private MaskedTextBox txtCECost_0;
    private MaskedTextBox txtCEDate_0;
    private MaskedTextBox txtCEDate_1;
    private MaskedTextBox txtCEDate_2;
    private Label Label5;
    private Label Label4;
    private Label _lblCE_2;
    private Label _lblCE_1;
    private Label _lblCE_0;
    private CustomGroupBox frCompliance;
    private IContainer components = null;

    public frmRun(IniTree colMain, string run)
        : base(colMain, colMain[Constants.RUNS_SEC][run][Constants.RUN_SEC], "1030")
    {
        _run = run;
        InitializeComponent();
        // Input types
        Util.SetInputType(txtCECost_0, ControlType.Float);
        Util.SetInputType(txtCECost_1, ControlType.Float);
        Util.SetInputType(txtCECost_2, ControlType.Float);
        Util.SetInputType(txtCEDate_0, ControlType.Date);
        Util.SetInputType(txtCEDate_1, ControlType.Date);
        Util.SetInputType(txtCEDate_2, ControlType.Date);
        Util.SetInputType(txtCompDate, ControlType.Date);
        Util.SetInputType(txtNonCompDate, ControlType.Date);
        // Lost focus
        _txtCECost = [txtCECost_0, txtCECost_1, txtCECost_2];
        _txtCEDate = [txtCEDate_0, txtCEDate_1, txtCEDate_2];
    }

    protected override void Load_FormCustom()
    {
        Text = _colMain[Constants.CASE_SEC]["Case_Name"] + ": " + _run;
        // Update date criteria units
        txtCECost_LostFocus(txtCECost_0, null);
        txtCECost_LostFocus(txtCECost_1, null);
        txtCECost_LostFocus(txtCECost_2, null);
        // Disable controls for stats
        if (_colMain[Constants.RUNS_SEC][_run][Globals.SPECIFIC_SEC].Count > 0)
        {
            EnableControls(false);
        }
    }//Load_FormCustom

    private void EnableControls(bool enable)
    {
        Util.EnableControls(enable,
            txtCECost_0, txtCEDate_0,
            txtCECost_1, txtCEDate_1,
            txtCECost_2, txtCEDate_2,
            txtNonCompDate, txtCompDate
        );
    }

    protected override bool AreRequiredFieldsFilledCustom()
    {
        // Check dates
        bool found = Util.DateCheck(txtNonCompDate, txtCompDate, "Noncompliance", "compliance", valuesRequired: false);
        if (found)
        {
            // Only the year parts are compared, so the rule is compliance year minus noncompliance
            // year at most 17. With noncompliance year N, N+17 gives 18 and passes, while N+18
            // gives 19 and fails.
            found = ((DateTime.Parse(txtCompDate.Text).Year + 1) - DateTime.Parse(txtNonCompDate.Text).Year) <= 18;
            if (!found)
            {
                Util.ErrorControlWithMessage(txtCompDate, "Compliance date may not be more than 18 years after the noncompliance date");
            }
        }
        return found;
    }

    private void cmdOptions_Click(object sender, EventArgs e)
    {
        if (AreRequiredFieldsFilled())
        {
            // Works on a clone so a cancelled options dialog leaves _colMain unchanged.
            IniTree colTemp = _colMain.Clone();
            using (var frm = new frmOptions(colTemp, _run))
            {
                if (frm.ShowDialog(this) == DialogResult.OK)
                {
                    // The options and specific sections are each removed, then re-added from the
                    // clone's version.
                    _colMain[Constants.RUNS_SEC][_run].Remove(Globals.OPTIONS_SEC);
                    _colMain[Constants.RUNS_SEC][_run].Add(Globals.OPTIONS_SEC, colTemp[Constants.RUNS_SEC][_run][Globals.OPTIONS_SEC]);
                    _colMain[Constants.RUNS_SEC][_run].Remove(Globals.SPECIFIC_SEC);
                    _colMain[Constants.RUNS_SEC][_run].Add(Globals.SPECIFIC_SEC, colTemp[Constants.RUNS_SEC][_run][Globals.SPECIFIC_SEC]);
                }
            }
            // Disable controls for stats
            if (_colMain[Constants.RUNS_SEC][_run][Globals.SPECIFIC_SEC].Count > 0)
            {
                EnableControls(false);
            }
            if (_colMain[Constants.RUNS_SEC][_run][Globals.OPTIONS_SEC].Count > 0)
            {
                // Once options exist, the OK handler runs straight away with null arguments.
                cmdOK_Click(null, null);
            }
        }
    }//cmdOptions_Click

    private void txtCECost_LostFocus(object sender, EventArgs e)
    {
        bool isZero = Util.IsZero((Control)sender);
        // The sender must be one of the three cost boxes; its position picks the matching date
        // box.
        int index = Array.IndexOf(_txtCECost, (MaskedTextBox)sender);
        if (isZero)
        {
            // A zero cost clears its estimate date, so no stale date remains behind the disabled
            // box.
            _txtCEDate[index].Text = null;
        }
        _txtCEDate[index].Enabled = !isZero;
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing && components != null)
        {
            components.Dispose();
        }
        base.Dispose(disposing);
    }

    /// <summary>
    /// Only the cost boxes get a LostFocus handler here, and cmdCancel's DialogResult closes the
    /// modal dialog as Cancel.
    /// </summary>
    [DebuggerStepThrough]
    private void InitializeComponent()
    {
        cmdOptions = new Button();
        cmdOK = new Button();
        cmdCancel = new Button();
        frDates = new CustomGroupBox();
        txtNonCompDate = new MaskedTextBox();
        txtCompDate = new MaskedTextBox();
        lblCompDate = new Label();
        lblNonCompDate = new Label();
        frCompliance = new CustomGroupBox();
        txtCECost_2 = new MaskedTextBox();
        txtCECost_1 = new MaskedTextBox();
        txtCECost_0 = new MaskedTextBox();
        txtCEDate_0 = new MaskedTextBox();
        txtCEDate_1 = new MaskedTextBox();
        txtCEDate_2 = new MaskedTextBox();
        Label5 = new Label();
        Label4 = new Label();
        _lblCE_2 = new Label();
        _lblCE_1 = new Label();
        _lblCE_0 = new Label();
        frDates.SuspendLayout();
        frCompliance.SuspendLayout();
        SuspendLayout();
        // 
        // cmdOptions
        // 
        cmdOptions.BackColor = Color.FromArgb(40, 160, 203);
        cmdOptions.FlatStyle = FlatStyle.Flat;
        cmdOptions.Font = new Font("Segoe UI", 9F, FontStyle.Bold);
        cmdOptions.ForeColor = Color.White;
        cmdOptions.Location = new Point(312, 294);
        cmdOptions.Margin = new Padding(4, 3, 4, 3);
        cmdOptions.Name = "cmdOptions";
        cmdOptions.Size = new Size(76, 29);
        cmdOptions.TabIndex = 4;
        cmdOptions.Text = "OPTIONS";
        cmdOptions.UseVisualStyleBackColor = false;
        cmdOptions.Click += cmdOptions_Click;
        // 
        // cmdOK
        // 
        cmdOK.BackColor = Color.FromArgb(40, 160, 203);
        cmdOK.FlatStyle = FlatStyle.Flat;
        cmdOK.Font = new Font("Segoe UI", 9F, FontStyle.Bold);
        cmdOK.ForeColor = Color.White;
        cmdOK.Location = new Point(223, 294);
        cmdOK.Margin = new Padding(4, 3, 4, 3);
        cmdOK.Name = "cmdOK";
        cmdOK.Size = new Size(76, 29);
        cmdOK.TabIndex = 3;
        cmdOK.Text = "OK";
        cmdOK.UseVisualStyleBackColor = false;
        // 
        // cmdCancel
        // 
        cmdCancel.BackColor = Color.FromArgb(40, 160, 203);
        cmdCancel.DialogResult = DialogResult.Cancel;
        cmdCancel.FlatStyle = FlatStyle.Flat;
        cmdCancel.Font = new Font("Segoe UI", 9F, FontStyle.Bold);
        cmdCancel.ForeColor = Color.White;
        cmdCancel.Location = new Point(400, 294);
        cmdCancel.Margin = new Padding(4, 3, 4, 3);
        cmdCancel.Name = "cmdCancel";
        cmdCancel.Size = new Size(76, 29);
        cmdCancel.TabIndex = 5;
        cmdCancel.Text = "CANCEL";
        cmdCancel.UseVisualStyleBackColor = false;
        // 
        // frDates
        // 
        frDates.Controls.Add(txtNonCompDate);
        frDates.Controls.Add(txtCompDate);
        frDates.Controls.Add(lblCompDate);
        frDates.Controls.Add(lblNonCompDate);
        frDates.Location = new Point(14, 180);
        frDates.Margin = new Padding(4, 3, 4, 3);
        frDates.Name = "frDates";
        frDates.Padding = new Padding(4, 3, 4, 3);
        frDates.Size = new Size(206, 98);
        frDates.TabIndex = 1;
        frDates.TabStop = false;
        frDates.Text = "Dates";
        frDates.TitleFontSize = 11F;
        // 
        // txtNonCompDate
        // 
        txtNonCompDate.Location = new Point(117, 25);
        txtNonCompDate.Margin = new Padding(4, 3, 4, 3);
        txtNonCompDate.Name = "txtNonCompDate";
        txtNonCompDate.Size = new Size(89, 25);
        txtNonCompDate.TabIndex = 1;
        txtNonCompDate.Tag = "F=NonComp_Date;";
        // 
        // txtCompDate
        // 
        txtCompDate.Location = new Point(117, 62);
        txtCompDate.Margin = new Padding(4, 3, 4, 3);
        txtCompDate.Name = "txtCompDate";
        txtCompDate.Size = new Size(89, 25);
        txtCompDate.TabIndex = 3;
        txtCompDate.Tag = "F=Comp_Date;";
        // 
        // lblCompDate
        // 
        lblCompDate.AutoSize = true;
        lblCompDate.Location = new Point(33, 65);
        lblCompDate.Margin = new Padding(4, 0, 4, 0);
        lblCompDate.Name = "lblCompDate";
        lblCompDate.Size = new Size(85, 18);
        lblCompDate.TabIndex = 2;
        lblCompDate.Text = "Compliance:";
        // 
        // lblNonCompDate
        // 
        lblNonCompDate.AutoSize = true;
        lblNonCompDate.Location = new Point(9, 28);
        lblNonCompDate.Margin = new Padding(4, 0, 4, 0);
        lblNonCompDate.Name = "lblNonCompDate";
        lblNonCompDate.Size = new Size(109, 18);
        lblNonCompDate.TabIndex = 0;
        lblNonCompDate.Text = "Noncompliance:";
        // 
        // frCompliance
        // 
        frCompliance.Controls.Add(txtCECost_2);
        frCompliance.Controls.Add(txtCECost_1);
        frCompliance.Controls.Add(txtCECost_0);
        frCompliance.Controls.Add(txtCEDate_0);
        frCompliance.Controls.Add(txtCEDate_1);
        frCompliance.Controls.Add(txtCEDate_2);
        frCompliance.Controls.Add(Label5);
        frCompliance.Controls.Add(Label4);
        frCompliance.Controls.Add(_lblCE_2);
        frCompliance.Controls.Add(_lblCE_1);
        frCompliance.Controls.Add(_lblCE_0);
        frCompliance.Location = new Point(14, 14);
        frCompliance.Margin = new Padding(4, 3, 4, 3);
        frCompliance.Name = "frCompliance";
        frCompliance.Padding = new Padding(4, 3, 4, 3);
        frCompliance.Size = new Size(476, 153);
        frCompliance.TabIndex = 0;
        frCompliance.TabStop = false;
        frCompliance.Text = "Compliance Components";
        frCompliance.TitleFontSize = 11F;
        // 
        // txtCECost_2
        // 
        txtCECost_2.Location = new Point(275, 112);
        txtCECost_2.Margin = new Padding(4, 3, 4, 3);
        txtCECost_2.Name = "txtCECost_2";
        txtCECost_2.Size = new Size(89, 25);
        txtCECost_2.TabIndex = 9;
        txtCECost_2.Tag = "F=Annual_Cost;A=Cost Estimate;";
        txtCECost_2.LostFocus += txtCECost_LostFocus;
        // 
        // txtCECost_1
        // 
        txtCECost_1.Location = new Point(275, 79);
        txtCECost_1.Margin = new Padding(4, 3, 4, 3);
        txtCECost_1.Name = "txtCECost_1";
        txtCECost_1.Size = new Size(89, 25);
        txtCECost_1.TabIndex = 6;
        txtCECost_1.Tag = "F=OT_Cost;A=Cost Estimate;";
        txtCECost_1.LostFocus += txtCECost_LostFocus;
        // 
        // txtCECost_0
        // 
        txtCECost_0.Location = new Point(275, 47);
        txtCECost_0.Margin = new Padding(4, 3, 4, 3);
        txtCECost_0.Name = "txtCECost_0";
        txtCECost_0.Size = new Size(89, 25);
        txtCECost_0.TabIndex = 3;
        txtCECost_0.Tag = "F=CI_Cost;A=Cost Estimate;";
        txtCECost_0.LostFocus += txtCECost_LostFocus;
        // 
        // txtCEDate_0
        // 
        txtCEDate_0.Location = new Point(373, 47);
        txtCEDate_0.Margin = new Padding(4, 3, 4, 3);
        txtCEDate_0.Name = "txtCEDate_0";
        txtCEDate_0.Size = new Size(89, 25);
        txtCEDate_0.TabIndex = 4;
        txtCEDate_0.Tag = "F=CI_Date;A= Estimate Date;";
        // 
        // txtCEDate_1
        // 
        txtCEDate_1.Location = new Point(373, 79);
        txtCEDate_1.Margin = new Padding(4, 3, 4, 3);
        txtCEDate_1.Name = "txtCEDate_1";
        txtCEDate_1.Size = new Size(89, 25);
        txtCEDate_1.TabIndex = 7;
        txtCEDate_1.Tag = "F=OT_Date;A= Estimate Date;";
        // 
        // txtCEDate_2
        // 
        txtCEDate_2.Location = new Point(373, 112);
        txtCEDate_2.Margin = new Padding(4, 3, 4, 3);
        txtCEDate_2.Name = "txtCEDate_2";
        txtCEDate_2.Size = new Size(89, 25);
        txtCEDate_2.TabIndex = 10;
        txtCEDate_2.Tag = "F=Annual_Date;A= Estimate Date;";
        // 
        // Label5
        // 
        Label5.Location = new Point(373, 24);
        Label5.Margin = new Padding(4, 0, 4, 0);
        Label5.Name = "Label5";
        Label5.Size = new Size(95, 15);
        Label5.TabIndex = 1;
        Label5.Text = "Estimate Date";
        // 
        // Label4
        // 
        Label4.Location = new Point(275, 24);
        Label4.Margin = new Padding(4, 0, 4, 0);
        Label4.Name = "Label4";
        Label4.Size = new Size(99, 15);
        Label4.TabIndex = 0;
        Label4.Text = "Cost Estimate";
        // 
        // _lblCE_2
        // 
        _lblCE_2.AutoSize = true;
        _lblCE_2.Location = new Point(146, 115);
        _lblCE_2.Margin = new Padding(4, 0, 4, 0);
        _lblCE_2.Name = "_lblCE_2";
        _lblCE_2.Size = new Size(129, 18);
        _lblCE_2.TabIndex = 8;
        _lblCE_2.Text = "Annually Recurring:";
        // 
        // _lblCE_1
        // 
        _lblCE_1.AutoSize = true;
        _lblCE_1.Location = new Point(15, 83);
        _lblCE_1.Margin = new Padding(4, 0, 4, 0);
        _lblCE_1.Name = "_lblCE_1";
        _lblCE_1.Size = new Size(260, 18);
        _lblCE_1.TabIndex = 5;
        _lblCE_1.Text = "One-Time, Nondepreciable Expenditure:";
        // 
        // _lblCE_0
        // 
        _lblCE_0.AutoSize = true;
        _lblCE_0.Location = new Point(146, 51);
        _lblCE_0.Margin = new Padding(4, 0, 4, 0);
        _lblCE_0.Name = "_lblCE_0";
        _lblCE_0.Size = new Size(129, 18);
        _lblCE_0.TabIndex = 2;
        _lblCE_0.Text = "Capital Investment:";
        // 
        // frmRun
        // 
        AutoScaleMode = AutoScaleMode.Inherit;
        ClientSize = new Size(507, 335);
        Controls.Add(cmdOptions);
        Controls.Add(cmdOK);
        Controls.Add(cmdCancel);
        Controls.Add(frDates);
        Controls.Add(frCompliance);
        FormBorderStyle = FormBorderStyle.FixedDialog;
        Margin = new Padding(4, 3, 4, 3);
        MaximizeBox = false;
        MinimizeBox = false;
        Name = "frmRun";
        frDates.ResumeLayout(false);
        frDates.PerformLayout();
        frCompliance.ResumeLayout(false);
        frCompliance.PerformLayout();
        ResumeLayout(false);
    }

}//frmRun
