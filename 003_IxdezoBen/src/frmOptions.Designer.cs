using System.Windows.Forms; using Ixdezo.Common;

namespace Ixdezo.Ben;

internal partial class frmOptions : BaseForm
{
    
    //Form overrides dispose to clean up the component list.
    protected override void Dispose(bool disposing)
    {
        if (disposing && components != null)
        {
            components.Dispose();
        }
        base.Dispose(disposing);
    }

    //Required by the Windows Form Designer
    private System.ComponentModel.IContainer components = null;
    //NOTE: The following procedure is required by the Windows Form Designer
    //It can be modified using the Windows Form Designer.  
    //Do not modify it using the code editor.
    private System.Windows.Forms.Button cmdSpecific;
    private System.Windows.Forms.Button cmdCancel;
    private System.Windows.Forms.Button cmdOK;
    private System.Windows.Forms.ComboBox cboCostIndex_2;
    private System.Windows.Forms.Label Label8;
    private CustomGroupBox Frame4;
    private System.Windows.Forms.CheckBox chkDNA_1;
    private System.Windows.Forms.CheckBox chkTaxDeductible;
    private System.Windows.Forms.ComboBox cboCostIndex_1;
    private System.Windows.Forms.Label Label7;
    private CustomGroupBox Frame2;
    private System.Windows.Forms.CheckBox chkConsiderFutureReplacement;
    private System.Windows.Forms.CheckBox chkDNA_0;
    private System.Windows.Forms.MaskedTextBox txtUsefulLife;
    private System.Windows.Forms.ComboBox cboCostIndex_0;
    private System.Windows.Forms.Label Label5;
    private System.Windows.Forms.Label Label2;
    private CustomGroupBox Frame1;
    private System.Windows.Forms.MaskedTextBox txtDiscountRate;
    private System.Windows.Forms.Label Label1;
    [System.Diagnostics.DebuggerStepThrough()]
    private void InitializeComponent()
    {
        this.cmdSpecific = new System.Windows.Forms.Button();
        this.cmdSpecific.Click += new System.EventHandler(cmdSpecific_Click);
        this.cmdCancel = new System.Windows.Forms.Button();
        this.cmdOK = new System.Windows.Forms.Button();
        this.Frame4 = new CustomGroupBox();
        this.cboCostIndex_2 = new System.Windows.Forms.ComboBox();
        this.Label8 = new System.Windows.Forms.Label();
        this.Frame2 = new CustomGroupBox();
        this.chkDNA_1 = new System.Windows.Forms.CheckBox();
        this.chkTaxDeductible = new System.Windows.Forms.CheckBox();
        this.cboCostIndex_1 = new System.Windows.Forms.ComboBox();
        this.Label7 = new System.Windows.Forms.Label();
        this.Frame1 = new CustomGroupBox();
        this.chkConsiderFutureReplacement = new System.Windows.Forms.CheckBox();
        this.chkDNA_0 = new System.Windows.Forms.CheckBox();
        this.txtUsefulLife = new System.Windows.Forms.MaskedTextBox();
        this.cboCostIndex_0 = new System.Windows.Forms.ComboBox();
        this.Label5 = new System.Windows.Forms.Label();
        this.Label2 = new System.Windows.Forms.Label();
        this.txtDiscountRate = new System.Windows.Forms.MaskedTextBox();
        this.Label1 = new System.Windows.Forms.Label();
        this.Frame4.SuspendLayout();
        this.Frame2.SuspendLayout();
        this.Frame1.SuspendLayout();
        this.SuspendLayout();
        //
        //cmdSpecific
        //
        this.cmdSpecific.BackColor = System.Drawing.Color.FromArgb(40, 160, 203);
        this.cmdSpecific.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
        this.cmdSpecific.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Bold);
        this.cmdSpecific.ForeColor = System.Drawing.Color.White;
        this.cmdSpecific.Location = new System.Drawing.Point(202, 438);
        this.cmdSpecific.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
        this.cmdSpecific.Name = "cmdSpecific";
        this.cmdSpecific.Size = new System.Drawing.Size(163, 29);
        this.cmdSpecific.TabIndex = 6;
        this.cmdSpecific.Text = "SPECIFIC COST ESTIMATES";
        this.cmdSpecific.UseVisualStyleBackColor = false;
        //
        //cmdCancel
        //
        this.cmdCancel.BackColor = System.Drawing.Color.FromArgb(40, 160, 203);
        this.cmdCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
        this.cmdCancel.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
        this.cmdCancel.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Bold);
        this.cmdCancel.ForeColor = System.Drawing.Color.White;
        this.cmdCancel.Location = new System.Drawing.Point(373, 438);
        this.cmdCancel.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
        this.cmdCancel.Name = "cmdCancel";
        this.cmdCancel.Size = new System.Drawing.Size(76, 29);
        this.cmdCancel.TabIndex = 7;
        this.cmdCancel.Text = "CANCEL";
        this.cmdCancel.UseVisualStyleBackColor = false;
        //
        //cmdOK
        //
        this.cmdOK.BackColor = System.Drawing.Color.FromArgb(40, 160, 203);
        this.cmdOK.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
        this.cmdOK.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Bold);
        this.cmdOK.ForeColor = System.Drawing.Color.White;
        this.cmdOK.Location = new System.Drawing.Point(118, 438);
        this.cmdOK.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
        this.cmdOK.Name = "cmdOK";
        this.cmdOK.Size = new System.Drawing.Size(76, 29);
        this.cmdOK.TabIndex = 5;
        this.cmdOK.Text = "OK";
        this.cmdOK.UseVisualStyleBackColor = false;
        //
        //Frame4
        //
        this.Frame4.Controls.Add(this.cboCostIndex_2);
        this.Frame4.Controls.Add(this.Label8);
        this.Frame4.Location = new System.Drawing.Point(14, 360);
        this.Frame4.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
        this.Frame4.Name = "Frame4";
        this.Frame4.Padding = new System.Windows.Forms.Padding(4, 3, 4, 3);
        this.Frame4.Size = new System.Drawing.Size(437, 61);
        this.Frame4.TabIndex = 4;
        this.Frame4.TabStop = false;
        this.Frame4.Text = "Annually Recurring Costs";
        this.Frame4.TitleFontSize = 11.0F;
        //
        //cboCostIndex_2
        //
        this.cboCostIndex_2.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
        this.cboCostIndex_2.FormattingEnabled = true;
        this.cboCostIndex_2.Items.AddRange(new object[] {
            "2.5%",
            "ECI",
            "GDP",
            "PPI"});
        this.cboCostIndex_2.Location = new System.Drawing.Point(224, 24);
        this.cboCostIndex_2.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
        this.cboCostIndex_2.Name = "cboCostIndex_2";
        this.cboCostIndex_2.Size = new System.Drawing.Size(89, 26);
        this.cboCostIndex_2.TabIndex = 1;
        this.cboCostIndex_2.Tag = "F=Annual_Index;";
        //
        //Label8
        //
        this.Label8.AutoSize = true;
        this.Label8.Location = new System.Drawing.Point(71, 28);
        this.Label8.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
        this.Label8.Name = "Label8";
        this.Label8.Size = new System.Drawing.Size(152, 18);
        this.Label8.TabIndex = 0;
        this.Label8.Text = "Cost Index for Inflation:";
        //
        //Frame2
        //
        this.Frame2.Controls.Add(this.chkDNA_1);
        this.Frame2.Controls.Add(this.chkTaxDeductible);
        this.Frame2.Controls.Add(this.cboCostIndex_1);
        this.Frame2.Controls.Add(this.Label7);
        this.Frame2.Location = new System.Drawing.Point(14, 222);
        this.Frame2.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
        this.Frame2.Name = "Frame2";
        this.Frame2.Padding = new System.Windows.Forms.Padding(4, 3, 4, 3);
        this.Frame2.Size = new System.Drawing.Size(437, 126);
        this.Frame2.TabIndex = 3;
        this.Frame2.TabStop = false;
        this.Frame2.Text = "One-Time, Nondepreciable Expenditure";
        this.Frame2.TitleFontSize = 11.0F;
        //
        //chkDNA_1
        //
        this.chkDNA_1.AutoSize = true;
        this.chkDNA_1.Location = new System.Drawing.Point(227, 92);
        this.chkDNA_1.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
        this.chkDNA_1.Name = "chkDNA_1";
        this.chkDNA_1.Size = new System.Drawing.Size(163, 22);
        this.chkDNA_1.TabIndex = 3;
        this.chkDNA_1.Tag = "F=OT_DNA;";
        this.chkDNA_1.Text = "Delayed, Not Avoided";
        //
        //chkTaxDeductible
        //
        this.chkTaxDeductible.AutoSize = true;
        this.chkTaxDeductible.Location = new System.Drawing.Point(227, 60);
        this.chkTaxDeductible.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
        this.chkTaxDeductible.Name = "chkTaxDeductible";
        this.chkTaxDeductible.Size = new System.Drawing.Size(117, 22);
        this.chkTaxDeductible.TabIndex = 2;
        this.chkTaxDeductible.Tag = "F=OT_TaxDeductible;";
        this.chkTaxDeductible.Text = "Tax Deductible";
        //
        //cboCostIndex_1
        //
        this.cboCostIndex_1.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
        this.cboCostIndex_1.FormattingEnabled = true;
        this.cboCostIndex_1.Items.AddRange(new object[] {
            "2.5%",
            "ECI",
            "GDP",
            "PPI"});
        this.cboCostIndex_1.Location = new System.Drawing.Point(224, 24);
        this.cboCostIndex_1.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
        this.cboCostIndex_1.Name = "cboCostIndex_1";
        this.cboCostIndex_1.Size = new System.Drawing.Size(89, 26);
        this.cboCostIndex_1.TabIndex = 1;
        this.cboCostIndex_1.Tag = "F=OT_Index;";
        //
        //Label7
        //
        this.Label7.AutoSize = true;
        this.Label7.Location = new System.Drawing.Point(71, 28);
        this.Label7.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
        this.Label7.Name = "Label7";
        this.Label7.Size = new System.Drawing.Size(152, 18);
        this.Label7.TabIndex = 0;
        this.Label7.Text = "Cost Index for Inflation:";
        //
        //Frame1
        //
        this.Frame1.Controls.Add(this.chkConsiderFutureReplacement);
        this.Frame1.Controls.Add(this.chkDNA_0);
        this.Frame1.Controls.Add(this.txtUsefulLife);
        this.Frame1.Controls.Add(this.cboCostIndex_0);
        this.Frame1.Controls.Add(this.Label5);
        this.Frame1.Controls.Add(this.Label2);
        this.Frame1.Location = new System.Drawing.Point(14, 51);
        this.Frame1.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
        this.Frame1.Name = "Frame1";
        this.Frame1.Padding = new System.Windows.Forms.Padding(4, 3, 4, 3);
        this.Frame1.Size = new System.Drawing.Size(437, 158);
        this.Frame1.TabIndex = 2;
        this.Frame1.TabStop = false;
        this.Frame1.Text = "Capital Investment";
        this.Frame1.TitleFontSize = 11.0F;
        //
        //chkConsiderFutureReplacement
        //
        this.chkConsiderFutureReplacement.AutoSize = true;
        this.chkConsiderFutureReplacement.Location = new System.Drawing.Point(227, 56);
        this.chkConsiderFutureReplacement.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
        this.chkConsiderFutureReplacement.Name = "chkConsiderFutureReplacement";
        this.chkConsiderFutureReplacement.Size = new System.Drawing.Size(211, 22);
        this.chkConsiderFutureReplacement.TabIndex = 2;
        this.chkConsiderFutureReplacement.Tag = "F=CI_CFR;";
        this.chkConsiderFutureReplacement.Text = "Consider Future Replacement";
        //
        //chkDNA_0
        //
        this.chkDNA_0.AutoSize = true;
        this.chkDNA_0.Location = new System.Drawing.Point(227, 123);
        this.chkDNA_0.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
        this.chkDNA_0.Name = "chkDNA_0";
        this.chkDNA_0.Size = new System.Drawing.Size(163, 22);
        this.chkDNA_0.TabIndex = 5;
        this.chkDNA_0.Tag = "F=CI_DNA;";
        this.chkDNA_0.Text = "Delayed, Not Avoided";
        //
        //txtUsefulLife
        //
        this.txtUsefulLife.Location = new System.Drawing.Point(224, 88);
        this.txtUsefulLife.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
        this.txtUsefulLife.Name = "txtUsefulLife";
        this.txtUsefulLife.Size = new System.Drawing.Size(89, 25);
        this.txtUsefulLife.TabIndex = 4;
        this.txtUsefulLife.Tag = "F=CI_Useful_Life;";
        //
        //cboCostIndex_0
        //
        this.cboCostIndex_0.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
        this.cboCostIndex_0.FormattingEnabled = true;
        this.cboCostIndex_0.Items.AddRange(new object[] {
            "2.5%",
            "ECI",
            "GDP",
            "PPI"});
        this.cboCostIndex_0.Location = new System.Drawing.Point(224, 20);
        this.cboCostIndex_0.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
        this.cboCostIndex_0.Name = "cboCostIndex_0";
        this.cboCostIndex_0.Size = new System.Drawing.Size(89, 26);
        this.cboCostIndex_0.TabIndex = 1;
        this.cboCostIndex_0.Tag = "F=CI_Index;";
        //
        //Label5
        //
        this.Label5.AutoSize = true;
        this.Label5.Location = new System.Drawing.Point(71, 24);
        this.Label5.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
        this.Label5.Name = "Label5";
        this.Label5.Size = new System.Drawing.Size(152, 18);
        this.Label5.TabIndex = 0;
        this.Label5.Text = "Cost Index for Inflation:";
        //
        //Label2
        //
        this.Label2.AutoSize = true;
        this.Label2.Location = new System.Drawing.Point(12, 92);
        this.Label2.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
        this.Label2.Name = "Label2";
        this.Label2.Size = new System.Drawing.Size(211, 18);
        this.Label2.TabIndex = 3;
        this.Label2.Text = "Useful Life of Capital Equipment:";
        //
        //txtDiscountRate
        //
        this.txtDiscountRate.Location = new System.Drawing.Point(232, 15);
        this.txtDiscountRate.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
        this.txtDiscountRate.Name = "txtDiscountRate";
        this.txtDiscountRate.Size = new System.Drawing.Size(89, 25);
        this.txtDiscountRate.TabIndex = 1;
        this.txtDiscountRate.Tag = "F=Discount_Rate;";
        //
        //Label1
        //
        this.Label1.AutoSize = true;
        this.Label1.Location = new System.Drawing.Point(60, 18);
        this.Label1.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
        this.Label1.Name = "Label1";
        this.Label1.Size = new System.Drawing.Size(171, 18);
        this.Label1.TabIndex = 0;
        this.Label1.Text = "Discount/Compound Rate:";
        //
        //frmOptions
        //
        this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
        this.ClientSize = new System.Drawing.Size(467, 479);
        this.Controls.Add(this.cmdSpecific);
        this.Controls.Add(this.cmdCancel);
        this.Controls.Add(this.cmdOK);
        this.Controls.Add(this.Frame4);
        this.Controls.Add(this.Frame2);
        this.Controls.Add(this.Frame1);
        this.Controls.Add(this.txtDiscountRate);
        this.Controls.Add(this.Label1);
        this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
        this.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
        this.MaximizeBox = false;
        this.MinimizeBox = false;
        this.Name = "frmOptions";
        this.Frame4.ResumeLayout(false);
        this.Frame4.PerformLayout();
        this.Frame2.ResumeLayout(false);
        this.Frame2.PerformLayout();
        this.Frame1.ResumeLayout(false);
        this.Frame1.PerformLayout();
        this.ResumeLayout(false);
        this.PerformLayout();

    }
}
