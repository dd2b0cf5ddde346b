/*
 * Edits one run's optional rates, years and payment terms. The base form is built over that run's
 * options section inside the runs section. When the form loads, the run's model is loaded and
 * cells of its Option sheet become each field's default. A field therefore shows the model's value
 * until the run stores its own.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Ixdezo.Common;

namespace Ixdezo.Abel
{
    /// <summary>A run's optional inputs; each shows the model's default (Option sheet) until the run saves its own.</summary>
    internal class frmOptions : BaseForm
    {
        /// <summary>
        /// The run's name serves as the key of its section, the prefix of the title and the run
        /// passed to the spreadsheet load.
        /// </summary>
        private readonly string _run;
        private Button cmdOK;
        private Button cmdCancel;
        private MaskedTextBox txtReinvestmentRate;
        private MaskedTextBox txtInflationRate;
        private MaskedTextBox txtDiscountRate;
        private MaskedTextBox txtSmoothingConstant;
        private MaskedTextBox txtIncomeTaxRate;
        private MaskedTextBox txtCashFlowYears;
        private MaskedTextBox txtPayments;
        private MaskedTextBox txtPaymentPeriod;
        private MaskedTextBox txtInterestRate;
        private Label Label1;
        private Label Label2;
        private Label Label3;
        private Label Label4;
        private Label Label5;
        private Label Label6;
        private Label Label7;
        private Label Label8;
        private Label Label9;
        private IContainer components = null;

        public frmOptions(IniTree colMain, string run) : base(colMain, colMain[Constants.RUNS_SEC][(Section)run][Globals.OPTIONS_SEC], "1070")
        {
            _run = run;
            // Bounds per field: the rates take fractions from 0 to .99, and the smoothing constant
            // and income tax rate take 0 to 1. The counts take whole numbers from 1 to 50 years, 1
            // to 12 payments and 1 to 30 years.
            InitializeComponent();
            Util.SetInputType(txtReinvestmentRate, ControlType.Fraction, 0m, .99m, false);
            Util.SetInputType(txtInflationRate, ControlType.Fraction, 0m, .99m, false);
            Util.SetInputType(txtDiscountRate, ControlType.Fraction, 0m, .99m, false);
            Util.SetInputType(txtSmoothingConstant, ControlType.Fraction, 0m, 1m, false);
            Util.SetInputType(txtIncomeTaxRate, ControlType.Fraction, 0m, 1m, false);
            Util.SetInputType(txtCashFlowYears, ControlType.Integer, 1, 50, false);
            Util.SetInputType(txtPayments, ControlType.Integer, 1, 12, false);
            Util.SetInputType(txtPaymentPeriod, ControlType.Integer, 1, 30, false);
            Util.SetInputType(txtInterestRate, ControlType.Fraction, 0m, .99m, false);
        }

        protected override void Load_FormCustom()
        {
            // A run named R1, for example, gets the title "R1: Optional Inputs".
            Text = _run + ": Optional Inputs";
            // The defaults are the model's own, with the run loaded but not its options.
            Spreadsheet.LoadSS(_colMain, _run, false);
            // These reads depend on LoadSS above having loaded the run. Cells map by position: B2
            // to B7 feed the first six fields, B8 and B9 are skipped, and B10 to B12 feed
            // payments, period and interest rate. A cell moved on the sheet needs its address
            // changed here.
            Util.SetDefault(txtReinvestmentRate, Spreadsheet.Instance["Option", "B2"]);
            Util.SetDefault(txtInflationRate, Spreadsheet.Instance["Option", "B3"]);
            Util.SetDefault(txtDiscountRate, Spreadsheet.Instance["Option", "B4"]);
            Util.SetDefault(txtSmoothingConstant, Spreadsheet.Instance["Option", "B5"]);
            Util.SetDefault(txtIncomeTaxRate, Spreadsheet.Instance["Option", "B6"]);
            Util.SetDefault(txtCashFlowYears, Spreadsheet.Instance["Option", "B7"]);
            Util.SetDefault(txtPayments, Spreadsheet.Instance["Option", "B10"]);
            Util.SetDefault(txtPaymentPeriod, Spreadsheet.Instance["Option", "B11"]);
            Util.SetDefault(txtInterestRate, Spreadsheet.Instance["Option", "B12"]);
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
            cmdOK = new Button();
            cmdCancel = new Button();
            txtReinvestmentRate = new MaskedTextBox();
            txtInflationRate = new MaskedTextBox();
            txtDiscountRate = new MaskedTextBox();
            txtSmoothingConstant = new MaskedTextBox();
            txtIncomeTaxRate = new MaskedTextBox();
            txtCashFlowYears = new MaskedTextBox();
            txtPayments = new MaskedTextBox();
            txtPaymentPeriod = new MaskedTextBox();
            txtInterestRate = new MaskedTextBox();
            Label1 = new Label();
            Label2 = new Label();
            Label3 = new Label();
            Label4 = new Label();
            Label5 = new Label();
            Label6 = new Label();
            Label7 = new Label();
            Label8 = new Label();
            Label9 = new Label();
            SuspendLayout();
            //
            // Label1
            //
            Label1.AutoSize = true;
            Label1.Location = new Point(12, 16);
            Label1.Name = "Label1";
            Label1.TabIndex = 0;
            Label1.Text = "Reinvestment Rate:";
            //
            // txtReinvestmentRate
            //
            txtReinvestmentRate.Location = new Point(214, 13);
            txtReinvestmentRate.Name = "txtReinvestmentRate";
            txtReinvestmentRate.Size = new Size(77, 25);
            txtReinvestmentRate.TabIndex = 1;
            txtReinvestmentRate.Tag = "F=ReinvestmentRate;A=Reinvestment Rate;";
            //
            // Label2
            //
            Label2.AutoSize = true;
            Label2.Location = new Point(12, 49);
            Label2.Name = "Label2";
            Label2.TabIndex = 2;
            Label2.Text = "Inflation Rate:";
            //
            // txtInflationRate
            //
            txtInflationRate.Location = new Point(214, 46);
            txtInflationRate.Name = "txtInflationRate";
            txtInflationRate.Size = new Size(77, 25);
            txtInflationRate.TabIndex = 3;
            txtInflationRate.Tag = "F=InflationRate;A=Inflation Rate;";
            //
            // Label3
            //
            Label3.AutoSize = true;
            Label3.Location = new Point(12, 82);
            Label3.Name = "Label3";
            Label3.TabIndex = 4;
            Label3.Text = "Discount Rate:";
            //
            // txtDiscountRate
            //
            txtDiscountRate.Location = new Point(214, 79);
            txtDiscountRate.Name = "txtDiscountRate";
            txtDiscountRate.Size = new Size(77, 25);
            txtDiscountRate.TabIndex = 5;
            txtDiscountRate.Tag = "F=DiscountRate;A=Discount Rate;";
            //
            // Label4
            //
            Label4.AutoSize = true;
            Label4.Location = new Point(12, 115);
            Label4.Name = "Label4";
            Label4.TabIndex = 6;
            Label4.Text = "Smoothing Constant:";
            //
            // txtSmoothingConstant
            //
            txtSmoothingConstant.Location = new Point(214, 112);
            txtSmoothingConstant.Name = "txtSmoothingConstant";
            txtSmoothingConstant.Size = new Size(77, 25);
            txtSmoothingConstant.TabIndex = 7;
            txtSmoothingConstant.Tag = "F=SmoothingConstant;A=Smoothing Constant;";
            //
            // Label5
            //
            Label5.AutoSize = true;
            Label5.Location = new Point(12, 148);
            Label5.Name = "Label5";
            Label5.TabIndex = 8;
            Label5.Text = "Income Tax Rate:";
            //
            // txtIncomeTaxRate
            //
            txtIncomeTaxRate.Location = new Point(214, 145);
            txtIncomeTaxRate.Name = "txtIncomeTaxRate";
            txtIncomeTaxRate.Size = new Size(77, 25);
            txtIncomeTaxRate.TabIndex = 9;
            txtIncomeTaxRate.Tag = "F=IncomeTaxRate;A=Income Tax Rate;";
            //
            // Label6
            //
            Label6.AutoSize = true;
            Label6.Location = new Point(12, 181);
            Label6.Name = "Label6";
            Label6.TabIndex = 10;
            Label6.Text = "Years of Future Cash Flow:";
            //
            // txtCashFlowYears
            //
            txtCashFlowYears.Location = new Point(214, 178);
            txtCashFlowYears.Name = "txtCashFlowYears";
            txtCashFlowYears.Size = new Size(77, 25);
            txtCashFlowYears.TabIndex = 11;
            txtCashFlowYears.Tag = "F=CashFlowYears;A=Cash Flow Years;";
            //
            // Label7
            //
            Label7.AutoSize = true;
            Label7.Location = new Point(12, 214);
            Label7.Name = "Label7";
            Label7.TabIndex = 12;
            Label7.Text = "Payments per Year:";
            //
            // txtPayments
            //
            txtPayments.Location = new Point(214, 211);
            txtPayments.Name = "txtPayments";
            txtPayments.Size = new Size(77, 25);
            txtPayments.TabIndex = 13;
            txtPayments.Tag = "F=Payments;A=Payments;";
            //
            // Label8
            //
            Label8.AutoSize = true;
            Label8.Location = new Point(12, 247);
            Label8.Name = "Label8";
            Label8.TabIndex = 14;
            Label8.Text = "Payment Period (Years):";
            //
            // txtPaymentPeriod
            //
            txtPaymentPeriod.Location = new Point(214, 244);
            txtPaymentPeriod.Name = "txtPaymentPeriod";
            txtPaymentPeriod.Size = new Size(77, 25);
            txtPaymentPeriod.TabIndex = 15;
            txtPaymentPeriod.Tag = "F=PaymentPeriod;A=Payment Period;";
            //
            // Label9
            //
            Label9.AutoSize = true;
            Label9.Location = new Point(12, 280);
            Label9.Name = "Label9";
            Label9.TabIndex = 16;
            Label9.Text = "Interest Rate on Payments:";
            //
            // txtInterestRate
            //
            txtInterestRate.Location = new Point(214, 277);
            txtInterestRate.Name = "txtInterestRate";
            txtInterestRate.Size = new Size(77, 25);
            txtInterestRate.TabIndex = 17;
            txtInterestRate.Tag = "F=InterestRate;A=Interest Rate;";
            //
            // cmdOK
            //
            cmdOK.BackColor = Color.FromArgb(40, 160, 203);
            cmdOK.FlatStyle = FlatStyle.Flat;
            cmdOK.Font = new Font("Segoe UI", 9f, FontStyle.Bold);
            cmdOK.ForeColor = Color.White;
            cmdOK.Location = new Point(146, 316);
            cmdOK.Name = "cmdOK";
            cmdOK.Size = new Size(69, 25);
            cmdOK.TabIndex = 18;
            cmdOK.Text = "OK";
            cmdOK.UseVisualStyleBackColor = false;
            //
            // cmdCancel
            //
            cmdCancel.BackColor = Color.FromArgb(40, 160, 203);
            cmdCancel.DialogResult = DialogResult.Cancel;
            cmdCancel.FlatStyle = FlatStyle.Flat;
            cmdCancel.Font = new Font("Segoe UI", 9f, FontStyle.Bold);
            cmdCancel.ForeColor = Color.White;
            cmdCancel.Location = new Point(222, 316);
            cmdCancel.Name = "cmdCancel";
            cmdCancel.Size = new Size(69, 25);
            cmdCancel.TabIndex = 19;
            cmdCancel.Text = "CANCEL";
            cmdCancel.UseVisualStyleBackColor = false;
            //
            // frmOptions
            //
            AutoScaleMode = AutoScaleMode.Inherit;
            ClientSize = new Size(305, 353);
            Controls.Add(Label1);
            Controls.Add(txtReinvestmentRate);
            Controls.Add(Label2);
            Controls.Add(txtInflationRate);
            Controls.Add(Label3);
            Controls.Add(txtDiscountRate);
            Controls.Add(Label4);
            Controls.Add(txtSmoothingConstant);
            Controls.Add(Label5);
            Controls.Add(txtIncomeTaxRate);
            Controls.Add(Label6);
            Controls.Add(txtCashFlowYears);
            Controls.Add(Label7);
            Controls.Add(txtPayments);
            Controls.Add(Label8);
            Controls.Add(txtPaymentPeriod);
            Controls.Add(Label9);
            Controls.Add(txtInterestRate);
            Controls.Add(cmdOK);
            Controls.Add(cmdCancel);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "frmOptions";
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
