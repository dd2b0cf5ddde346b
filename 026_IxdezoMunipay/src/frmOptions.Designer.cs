namespace Ixdezo.Munipay;
partial class frmOptions
{
    private System.Windows.Forms.MaskedTextBox txtEFInput_3;
    private System.Windows.Forms.MaskedTextBox txtEFInput_2;
    private System.Windows.Forms.MaskedTextBox txtEFInput_4;
    private System.Windows.Forms.Label Label6;
    private System.Windows.Forms.Label Label5;
    private System.Windows.Forms.Label Label4;
    private Ixdezo.Common.CustomGroupBox frEF;
    private System.Windows.Forms.MaskedTextBox txtCOInput_2;
    private System.Windows.Forms.MaskedTextBox txtCOInput_1;
    private System.Windows.Forms.MaskedTextBox txtCOInput_0;
    private System.Windows.Forms.Label Label13;
    private System.Windows.Forms.Label Label12;
    private System.Windows.Forms.Label Label11;
    private System.Windows.Forms.Label Label10;
    private System.Windows.Forms.Label Label1;
    private Ixdezo.Common.CustomGroupBox Frame2;
    private System.Windows.Forms.MaskedTextBox txtGFInput_1;
    private System.Windows.Forms.MaskedTextBox txtGFInput_2;
    private System.Windows.Forms.MaskedTextBox txtGFInput_0;
    private System.Windows.Forms.Label Label9;
    private System.Windows.Forms.Label Label8;
    private System.Windows.Forms.Label Label7;
    private Ixdezo.Common.CustomGroupBox frGF;
    private System.Windows.Forms.Button cmdCancel;
    private System.Windows.Forms.Button cmdOK;
    private System.Windows.Forms.MaskedTextBox txtCOInput_3;
    private System.Windows.Forms.MaskedTextBox txtCOInput_4;

    
    private System.ComponentModel.IContainer components = null;
        
    protected override void Dispose(bool disposing) {
        if(disposing && components != null)
            components.Dispose();
        base.Dispose(disposing);
    }
        
    #region Windows Form Designer generated code
    [System.Diagnostics.DebuggerStepThrough]
    private void InitializeComponent() {
        frEF = new Ixdezo.Common.CustomGroupBox();
        txtEFInput_3 = new System.Windows.Forms.MaskedTextBox();
        txtEFInput_2 = new System.Windows.Forms.MaskedTextBox();
        txtEFInput_4 = new System.Windows.Forms.MaskedTextBox();
        Label6 = new System.Windows.Forms.Label();
        Label5 = new System.Windows.Forms.Label();
        Label4 = new System.Windows.Forms.Label();
        Frame2 = new Ixdezo.Common.CustomGroupBox();
        txtCOInput_3 = new System.Windows.Forms.MaskedTextBox();
        txtCOInput_4 = new System.Windows.Forms.MaskedTextBox();
        txtCOInput_2 = new System.Windows.Forms.MaskedTextBox();
        txtCOInput_1 = new System.Windows.Forms.MaskedTextBox();
        txtCOInput_0 = new System.Windows.Forms.MaskedTextBox();
        Label13 = new System.Windows.Forms.Label();
        Label12 = new System.Windows.Forms.Label();
        Label11 = new System.Windows.Forms.Label();
        Label10 = new System.Windows.Forms.Label();
        Label1 = new System.Windows.Forms.Label();
        frGF = new Ixdezo.Common.CustomGroupBox();
        txtGFInput_1 = new System.Windows.Forms.MaskedTextBox();
        txtGFInput_2 = new System.Windows.Forms.MaskedTextBox();
        txtGFInput_0 = new System.Windows.Forms.MaskedTextBox();
        Label9 = new System.Windows.Forms.Label();
        Label8 = new System.Windows.Forms.Label();
        Label7 = new System.Windows.Forms.Label();
        cmdCancel = new System.Windows.Forms.Button();
        cmdOK = new System.Windows.Forms.Button();
        frEF.SuspendLayout();
        Frame2.SuspendLayout();
        frGF.SuspendLayout();
        SuspendLayout();
        // 
        // frEF
        // 
        frEF.Controls.Add(txtEFInput_3);
        frEF.Controls.Add(txtEFInput_2);
        frEF.Controls.Add(txtEFInput_4);
        frEF.Controls.Add(Label6);
        frEF.Controls.Add(Label5);
        frEF.Controls.Add(Label4);
        frEF.Location = new System.Drawing.Point(407, 211);
        frEF.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
        frEF.Name = "frEF";
        frEF.Padding = new System.Windows.Forms.Padding(4, 3, 4, 3);
        frEF.Size = new System.Drawing.Size(363, 188);
        frEF.TabIndex = 2;
        frEF.TabStop = false;
        frEF.Text = "Municipality w/ Enterprise Fund";
        frEF.TitleFontSize = 11F;
        // 
        // txtEFInput_3
        // 
        txtEFInput_3.Location = new System.Drawing.Point(277, 90);
        txtEFInput_3.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
        txtEFInput_3.Name = "txtEFInput_3";
        txtEFInput_3.Size = new System.Drawing.Size(70, 25);
        txtEFInput_3.TabIndex = 3;
        txtEFInput_3.Tag = "F=EF_MaxAvgResidentialChargeTotal;";
        // 
        // txtEFInput_2
        // 
        txtEFInput_2.Location = new System.Drawing.Point(277, 36);
        txtEFInput_2.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
        txtEFInput_2.Name = "txtEFInput_2";
        txtEFInput_2.Size = new System.Drawing.Size(70, 25);
        txtEFInput_2.TabIndex = 1;
        txtEFInput_2.Tag = "F=EF_MaxAvgResidentialChargeIncrease;";
        // 
        // txtEFInput_4
        // 
        txtEFInput_4.Location = new System.Drawing.Point(277, 145);
        txtEFInput_4.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
        txtEFInput_4.Name = "txtEFInput_4";
        txtEFInput_4.Size = new System.Drawing.Size(70, 25);
        txtEFInput_4.TabIndex = 5;
        txtEFInput_4.Tag = "F=EF_MinWorkingCapital;";
        // 
        // Label6
        // 
        Label6.Location = new System.Drawing.Point(14, 139);
        Label6.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
        Label6.Name = "Label6";
        Label6.Size = new System.Drawing.Size(259, 37);
        Label6.TabIndex = 4;
        Label6.Text = "Min Enterprise Fund working capital as % of anticipated expenses + net transfers:";
        Label6.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
        // 
        // Label5
        // 
        Label5.Location = new System.Drawing.Point(44, 30);
        Label5.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
        Label5.Name = "Label5";
        Label5.Size = new System.Drawing.Size(229, 37);
        Label5.TabIndex = 0;
        Label5.Text = "Max avg residential charge increase as % of median household income:";
        Label5.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
        // 
        // Label4
        // 
        Label4.Location = new System.Drawing.Point(48, 85);
        Label4.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
        Label4.Name = "Label4";
        Label4.Size = new System.Drawing.Size(226, 37);
        Label4.TabIndex = 2;
        Label4.Text = "Max avg residential charge total as % of median household income:";
        Label4.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
        // 
        // Frame2
        // 
        Frame2.Controls.Add(txtCOInput_3);
        Frame2.Controls.Add(txtCOInput_4);
        Frame2.Controls.Add(txtCOInput_2);
        Frame2.Controls.Add(txtCOInput_1);
        Frame2.Controls.Add(txtCOInput_0);
        Frame2.Controls.Add(Label13);
        Frame2.Controls.Add(Label12);
        Frame2.Controls.Add(Label11);
        Frame2.Controls.Add(Label10);
        Frame2.Controls.Add(Label1);
        Frame2.Location = new System.Drawing.Point(14, 14);
        Frame2.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
        Frame2.Name = "Frame2";
        Frame2.Padding = new System.Windows.Forms.Padding(4, 3, 4, 3);
        Frame2.Size = new System.Drawing.Size(756, 175);
        Frame2.TabIndex = 0;
        Frame2.TabStop = false;
        Frame2.Text = "Common";
        Frame2.TitleFontSize = 11F;
        // 
        // txtCOInput_3
        // 
        txtCOInput_3.Location = new System.Drawing.Point(675, 22);
        txtCOInput_3.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
        txtCOInput_3.Name = "txtCOInput_3";
        txtCOInput_3.Size = new System.Drawing.Size(70, 25);
        txtCOInput_3.TabIndex = 3;
        txtCOInput_3.Tag = "F=CO_InterestRate;";
        // 
        // txtCOInput_4
        // 
        txtCOInput_4.Location = new System.Drawing.Point(675, 77);
        txtCOInput_4.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
        txtCOInput_4.Name = "txtCOInput_4";
        txtCOInput_4.Size = new System.Drawing.Size(70, 25);
        txtCOInput_4.TabIndex = 7;
        txtCOInput_4.Tag = "F=CO_MinGFBalance;";
        // 
        // txtCOInput_2
        // 
        txtCOInput_2.Location = new System.Drawing.Point(277, 132);
        txtCOInput_2.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
        txtCOInput_2.Name = "txtCOInput_2";
        txtCOInput_2.Size = new System.Drawing.Size(70, 25);
        txtCOInput_2.TabIndex = 9;
        txtCOInput_2.Tag = "F=CO_PenaltyPaymentSchedule;";
        // 
        // txtCOInput_1
        // 
        txtCOInput_1.Location = new System.Drawing.Point(277, 77);
        txtCOInput_1.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
        txtCOInput_1.Name = "txtCOInput_1";
        txtCOInput_1.Size = new System.Drawing.Size(70, 25);
        txtCOInput_1.TabIndex = 5;
        txtCOInput_1.Tag = "F=CO_SuperfundContributionNoteMaturity;";
        // 
        // txtCOInput_0
        // 
        txtCOInput_0.Location = new System.Drawing.Point(277, 22);
        txtCOInput_0.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
        txtCOInput_0.Name = "txtCOInput_0";
        txtCOInput_0.Size = new System.Drawing.Size(70, 25);
        txtCOInput_0.TabIndex = 1;
        txtCOInput_0.Tag = "F=CO_ComplianceCostsBondMaturity;";
        // 
        // Label13
        // 
        Label13.Location = new System.Drawing.Point(73, 71);
        Label13.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
        Label13.Name = "Label13";
        Label13.Size = new System.Drawing.Size(204, 37);
        Label13.TabIndex = 4;
        Label13.Text = "Note maturity period for Superfund contribution [years]:";
        Label13.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
        // 
        // Label12
        // 
        Label12.AutoSize = true;
        Label12.Location = new System.Drawing.Point(58, 134);
        Label12.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
        Label12.Name = "Label12";
        Label12.Size = new System.Drawing.Size(221, 19);
        Label12.TabIndex = 8;
        Label12.Text = "Penalty payment schedule [years]:";
        // 
        // Label11
        // 
        Label11.AutoSize = true;
        Label11.Location = new System.Drawing.Point(582, 26);
        Label11.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
        Label11.Name = "Label11";
        Label11.Size = new System.Drawing.Size(90, 19);
        Label11.TabIndex = 2;
        Label11.Text = "Interest Rate:";
        // 
        // Label10
        // 
        Label10.Location = new System.Drawing.Point(412, 72);
        Label10.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
        Label10.Name = "Label10";
        Label10.Size = new System.Drawing.Size(259, 37);
        Label10.TabIndex = 6;
        Label10.Text = "Min General Fund balance as % of anticipated expenditures + net transfers:";
        Label10.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
        // 
        // Label1
        // 
        Label1.Location = new System.Drawing.Point(110, 17);
        Label1.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
        Label1.Name = "Label1";
        Label1.Size = new System.Drawing.Size(167, 37);
        Label1.TabIndex = 0;
        Label1.Text = "Bond maturity period for compliance costs [years]:";
        Label1.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
        // 
        // frGF
        // 
        frGF.Controls.Add(txtGFInput_1);
        frGF.Controls.Add(txtGFInput_2);
        frGF.Controls.Add(txtGFInput_0);
        frGF.Controls.Add(Label9);
        frGF.Controls.Add(Label8);
        frGF.Controls.Add(Label7);
        frGF.Location = new System.Drawing.Point(14, 211);
        frGF.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
        frGF.Name = "frGF";
        frGF.Padding = new System.Windows.Forms.Padding(4, 3, 4, 3);
        frGF.Size = new System.Drawing.Size(360, 188);
        frGF.TabIndex = 1;
        frGF.TabStop = false;
        frGF.Text = "City/Town/Village";
        frGF.TitleFontSize = 11F;
        // 
        // txtGFInput_1
        // 
        txtGFInput_1.Location = new System.Drawing.Point(277, 90);
        txtGFInput_1.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
        txtGFInput_1.Name = "txtGFInput_1";
        txtGFInput_1.Size = new System.Drawing.Size(70, 25);
        txtGFInput_1.TabIndex = 3;
        txtGFInput_1.Tag = "F=GF_MaxONDPVRatio;";
        // 
        // txtGFInput_2
        // 
        txtGFInput_2.Location = new System.Drawing.Point(277, 145);
        txtGFInput_2.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
        txtGFInput_2.Name = "txtGFInput_2";
        txtGFInput_2.Size = new System.Drawing.Size(70, 25);
        txtGFInput_2.TabIndex = 5;
        txtGFInput_2.Tag = "F=GF_MaxPropertyTaxIncrease;";
        // 
        // txtGFInput_0
        // 
        txtGFInput_0.Location = new System.Drawing.Point(277, 36);
        txtGFInput_0.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
        txtGFInput_0.Name = "txtGFInput_0";
        txtGFInput_0.Size = new System.Drawing.Size(70, 25);
        txtGFInput_0.TabIndex = 1;
        txtGFInput_0.Tag = "F=GF_MaxDebtServiceRatio;";
        // 
        // Label9
        // 
        Label9.Location = new System.Drawing.Point(42, 140);
        Label9.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
        Label9.Name = "Label9";
        Label9.Size = new System.Drawing.Size(235, 37);
        Label9.TabIndex = 4;
        Label9.Text = "Max property tax increase on median home as % of median income:";
        Label9.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
        // 
        // Label8
        // 
        Label8.AutoSize = true;
        Label8.Location = new System.Drawing.Point(129, 39);
        Label8.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
        Label8.Name = "Label8";
        Label8.Size = new System.Drawing.Size(148, 19);
        Label8.TabIndex = 0;
        Label8.Text = "Max debt service ratio:";
        // 
        // Label7
        // 
        Label7.Location = new System.Drawing.Point(9, 94);
        Label7.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
        Label7.Name = "Label7";
        Label7.Size = new System.Drawing.Size(268, 19);
        Label7.TabIndex = 2;
        Label7.Text = "Max overall-net-debt:property-value ratio:";
        // 
        // cmdCancel
        // 
        cmdCancel.BackColor = System.Drawing.Color.FromArgb(40, 160, 203);
        cmdCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
        cmdCancel.FlatStyle = System.Windows.Forms.FlatStyle.System;
        cmdCancel.Font = new System.Drawing.Font("Segoe UI", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point);
        cmdCancel.ForeColor = System.Drawing.Color.White;
        cmdCancel.Location = new System.Drawing.Point(695, 405);
        cmdCancel.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
        cmdCancel.Name = "cmdCancel";
        cmdCancel.Size = new System.Drawing.Size(75, 29);
        cmdCancel.TabIndex = 4;
        cmdCancel.Text = "CANCEL";
        cmdCancel.UseVisualStyleBackColor = false;
        cmdCancel.Click += cmdCancel_Click;
        // 
        // cmdOK
        // 
        cmdOK.BackColor = System.Drawing.Color.FromArgb(40, 160, 203);
        cmdOK.FlatStyle = System.Windows.Forms.FlatStyle.System;
        cmdOK.Font = new System.Drawing.Font("Segoe UI", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point);
        cmdOK.ForeColor = System.Drawing.Color.White;
        cmdOK.Location = new System.Drawing.Point(607, 405);
        cmdOK.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
        cmdOK.Name = "cmdOK";
        cmdOK.Size = new System.Drawing.Size(75, 29);
        cmdOK.TabIndex = 3;
        cmdOK.Text = "OK";
        cmdOK.UseVisualStyleBackColor = false;
        cmdOK.Click += cmdOK_Click;
        // 
        // frmOptions
        // 
        AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
        ClientSize = new System.Drawing.Size(785, 446);
        Controls.Add(frEF);
        Controls.Add(Frame2);
        Controls.Add(frGF);
        Controls.Add(cmdCancel);
        Controls.Add(cmdOK);
        ForeColor = System.Drawing.Color.Black;
        FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
        Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
        MaximizeBox = false;
        MinimizeBox = false;
        StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
        Name = "frmOptions";
        frEF.ResumeLayout(false);
        frEF.PerformLayout();
        Frame2.ResumeLayout(false);
        Frame2.PerformLayout();
        frGF.ResumeLayout(false);
        frGF.PerformLayout();
        ResumeLayout(false);
    }
    #endregion
}
