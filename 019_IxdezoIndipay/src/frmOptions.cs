/*
 * Defines the optional-inputs dialog for one run: interest rate, payment period in years and
 * living-expense share, each as a masked text box. The base form is given the options section
 * found under the runs section for that run. The constructor limits each box's input type and
 * range once InitializeComponent has created the boxes. Load_FormCustom sets the title and takes
 * each box's default from the Option sheet of the spreadsheet model.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Ixdezo.Common;

namespace Ixdezo.Indipay
{
    /// <summary>A run's optional inputs; each shows the model's default until the run saves its own.</summary>
    internal class frmOptions : BaseForm
    {
        private readonly string _run;
        private Button cmdOK;
        private Button cmdCancel;
        private MaskedTextBox txtInterestRate;
        private MaskedTextBox txtPaymentYears;
        private MaskedTextBox txtLivingExpenseShare;
        private Label Label1;
        private Label Label2;
        private Label Label3;
        private IContainer components = null;

        /// <summary>
        /// The run name is kept for the title and for loading the spreadsheet when the form loads.
        /// </summary>
        public frmOptions(IniTree colMain, string run) : base(colMain, colMain[Constants.RUNS_SEC][run][Globals.OPTIONS_SEC], "1050")
        {
            _run = run;
            InitializeComponent();
            // Must follow InitializeComponent, since the boxes do not exist before it. The ranges
            // are 0 to 0.99 for the rate, 1 to 30 whole years, and 0 to 1 for the share.
            Util.SetInputType(txtInterestRate, ControlType.Double, 0m, .99m, false);
            Util.SetInputType(txtPaymentYears, ControlType.Integer, 1, 30, false);
            Util.SetInputType(txtLivingExpenseShare, ControlType.Fraction, 0m, 1m, false);
        }

        protected override void Load_FormCustom()
        {
            Text = _run + ": Optional Inputs";
            // The defaults are the model's own, with the run loaded but not its options.
            Spreadsheet.LoadSS(_colMain, _run, false);
            // Cells B2, B3 and B4 feed the rate, years and share boxes in that order.
            Util.SetDefault(txtInterestRate, Spreadsheet.Instance["Option", "B2"]);
            Util.SetDefault(txtPaymentYears, Spreadsheet.Instance["Option", "B3"]);
            Util.SetDefault(txtLivingExpenseShare, Spreadsheet.Instance["Option", "B4"]);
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
        /// Creates the three label and box rows and the two buttons, with layout suspended until
        /// all controls are added.
        /// </summary>
        [System.Diagnostics.DebuggerStepThrough]
        private void InitializeComponent()
        {
            cmdOK = new Button();
            cmdCancel = new Button();
            txtInterestRate = new MaskedTextBox();
            txtPaymentYears = new MaskedTextBox();
            txtLivingExpenseShare = new MaskedTextBox();
            Label1 = new Label();
            Label2 = new Label();
            Label3 = new Label();
            SuspendLayout();
            //
            // Label1
            //
            Label1.AutoSize = true;
            Label1.Location = new Point(12, 16);
            Label1.Name = "Label1";
            Label1.TabIndex = 0;
            Label1.Text = "Interest Rate:";
            //
            // txtInterestRate
            //
            txtInterestRate.Location = new Point(214, 13);
            txtInterestRate.Name = "txtInterestRate";
            txtInterestRate.Size = new Size(77, 25);
            txtInterestRate.TabIndex = 1;
            txtInterestRate.Tag = "F=Interest_Rate;A=Interest Rate;";
            //
            // Label2
            //
            Label2.AutoSize = true;
            Label2.Location = new Point(12, 49);
            Label2.Name = "Label2";
            Label2.TabIndex = 2;
            Label2.Text = "Payment Period (Years):";
            //
            // txtPaymentYears
            //
            txtPaymentYears.Location = new Point(214, 46);
            txtPaymentYears.Name = "txtPaymentYears";
            txtPaymentYears.Size = new Size(77, 25);
            txtPaymentYears.TabIndex = 3;
            txtPaymentYears.Tag = "F=Payment_Years;A=Payment Period;";
            //
            // Label3
            //
            Label3.AutoSize = true;
            Label3.Location = new Point(12, 82);
            Label3.Name = "Label3";
            Label3.TabIndex = 4;
            Label3.Text = "Living Expenses (Share):";
            //
            // txtLivingExpenseShare
            //
            txtLivingExpenseShare.Location = new Point(214, 79);
            txtLivingExpenseShare.Name = "txtLivingExpenseShare";
            txtLivingExpenseShare.Size = new Size(77, 25);
            txtLivingExpenseShare.TabIndex = 5;
            txtLivingExpenseShare.Tag = "F=Living_Expense_Share;A=Living Expenses;";
            //
            // cmdOK
            //
            cmdOK.BackColor = Color.FromArgb(40, 160, 203);
            cmdOK.FlatStyle = FlatStyle.Flat;
            cmdOK.Font = new Font("Segoe UI", 9f, FontStyle.Bold);
            cmdOK.ForeColor = Color.White;
            cmdOK.Location = new Point(146, 118);
            cmdOK.Name = "cmdOK";
            cmdOK.Size = new Size(69, 25);
            cmdOK.TabIndex = 6;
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
            cmdCancel.Location = new Point(222, 118);
            cmdCancel.Name = "cmdCancel";
            cmdCancel.Size = new Size(69, 25);
            cmdCancel.TabIndex = 7;
            cmdCancel.Text = "CANCEL";
            cmdCancel.UseVisualStyleBackColor = false;
            //
            // frmOptions
            //
            AutoScaleMode = AutoScaleMode.Inherit;
            ClientSize = new Size(305, 155);
            Controls.Add(Label1);
            Controls.Add(txtInterestRate);
            Controls.Add(Label2);
            Controls.Add(txtPaymentYears);
            Controls.Add(Label3);
            Controls.Add(txtLivingExpenseShare);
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
