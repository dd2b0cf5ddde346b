/*
 * Collects a case's firm, address, tax form, most recent tax year, number of years, scale, region
 * and analyst in a fixed dialog built over the main settings tree and its case section. State,
 * form, year count and scale are drop-down lists, so only their listed items can be chosen. Cancel
 * closes the dialog with DialogResult.Cancel.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Ixdezo.Common;

namespace Ixdezo.Abel
{
    /// <summary>
    /// The case's information: the firm and its state (PR or VI), the form, years and scale of its tax
    /// returns, the region and analyst.
    /// </summary>
    internal class frmCase : BaseForm
    {
        private Label Label1;
        private TextBox txtFirmName;
        private Label Label2;
        private TextBox txtAddress;
        private Label Label3;
        private TextBox txtCity;
        private Label Label4;
        private ComboBox cboState;
        private Label Label5;
        private TextBox txtZipCode;
        private Label Label6;
        private ComboBox cboForm;
        private Label Label7;
        private MaskedTextBox txtTaxYear;
        private Label Label8;
        private ComboBox cboTaxYears;
        private Label Label9;
        private ComboBox cboScale;
        private Label Label10;
        private TextBox txtRegion;
        private Label Label11;
        private TextBox txtAnalyst;
        private Button cmdOK;
        private Button cmdCancel;
        private IContainer components = null;

        /// <summary>
        /// InitializeComponent must come first: the year field stays null until it runs, so the
        /// input setup below would fail on it.
        /// </summary>
        public frmCase(IniTree colMain) : base(colMain, colMain[Constants.CASE_SEC])
        {
            InitializeComponent();
            // The tax years are read as whole numbers when the case goes into the model.
            Util.SetInputType(txtTaxYear, ControlType.Year, 1995, 2100);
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
        /// Layout is suspended while the controls are built and placed, then performed once at the
        /// end.
        /// </summary>
        [System.Diagnostics.DebuggerStepThrough]
        private void InitializeComponent()
        {
            Label1 = new Label();
            txtFirmName = new TextBox();
            Label2 = new Label();
            txtAddress = new TextBox();
            Label3 = new Label();
            txtCity = new TextBox();
            Label4 = new Label();
            cboState = new ComboBox();
            Label5 = new Label();
            txtZipCode = new TextBox();
            Label6 = new Label();
            cboForm = new ComboBox();
            Label7 = new Label();
            txtTaxYear = new MaskedTextBox();
            Label8 = new Label();
            cboTaxYears = new ComboBox();
            Label9 = new Label();
            cboScale = new ComboBox();
            Label10 = new Label();
            txtRegion = new TextBox();
            Label11 = new Label();
            txtAnalyst = new TextBox();
            cmdOK = new Button();
            cmdCancel = new Button();
            SuspendLayout();
            //
            // Label1
            //
            Label1.AutoSize = true;
            Label1.Location = new Point(12, 16);
            Label1.Name = "Label1";
            Label1.TabIndex = 0;
            Label1.Text = "Firm Name:";
            //
            // txtFirmName
            //
            txtFirmName.Location = new Point(170, 13);
            txtFirmName.Name = "txtFirmName";
            txtFirmName.Size = new Size(220, 25);
            txtFirmName.TabIndex = 1;
            txtFirmName.Tag = "F=Firm_Name;A=Firm Name;";
            //
            // Label2
            //
            Label2.AutoSize = true;
            Label2.Location = new Point(12, 49);
            Label2.Name = "Label2";
            Label2.TabIndex = 2;
            Label2.Text = "Address:";
            //
            // txtAddress
            //
            txtAddress.Location = new Point(170, 46);
            txtAddress.Name = "txtAddress";
            txtAddress.Size = new Size(220, 25);
            txtAddress.TabIndex = 3;
            txtAddress.Tag = "F=Address;A=Address;";
            //
            // Label3
            //
            Label3.AutoSize = true;
            Label3.Location = new Point(12, 82);
            Label3.Name = "Label3";
            Label3.TabIndex = 4;
            Label3.Text = "City:";
            //
            // txtCity
            //
            txtCity.Location = new Point(170, 79);
            txtCity.Name = "txtCity";
            txtCity.Size = new Size(220, 25);
            txtCity.TabIndex = 5;
            txtCity.Tag = "F=City;A=City;";
            //
            // Label4
            //
            Label4.AutoSize = true;
            Label4.Location = new Point(12, 115);
            Label4.Name = "Label4";
            Label4.TabIndex = 6;
            Label4.Text = "State:";
            //
            // cboState
            //
            cboState.DropDownStyle = ComboBoxStyle.DropDownList;
            cboState.Items.AddRange(new object[] { "PR", "VI" });
            cboState.Location = new Point(170, 112);
            cboState.Name = "cboState";
            cboState.Size = new Size(77, 26);
            cboState.TabIndex = 7;
            cboState.Tag = "F=State;A=State;";
            //
            // Label5
            //
            Label5.AutoSize = true;
            Label5.Location = new Point(12, 148);
            Label5.Name = "Label5";
            Label5.TabIndex = 8;
            Label5.Text = "Zip Code:";
            //
            // txtZipCode
            //
            txtZipCode.Location = new Point(170, 145);
            txtZipCode.Name = "txtZipCode";
            txtZipCode.Size = new Size(77, 25);
            txtZipCode.TabIndex = 9;
            txtZipCode.Tag = "F=ZipCode;A=Zip Code;";
            //
            // Label6
            //
            Label6.AutoSize = true;
            Label6.Location = new Point(12, 181);
            Label6.Name = "Label6";
            Label6.TabIndex = 10;
            Label6.Text = "Tax Form:";
            //
            // cboForm
            //
            cboForm.DropDownStyle = ComboBoxStyle.DropDownList;
            cboForm.Items.AddRange(new object[] { "1120", "1120S", "1065" });
            cboForm.Location = new Point(170, 178);
            cboForm.Name = "cboForm";
            cboForm.Size = new Size(77, 26);
            cboForm.TabIndex = 11;
            cboForm.Tag = "F=Form;A=Tax Form;";
            //
            // Label7
            //
            Label7.AutoSize = true;
            Label7.Location = new Point(12, 214);
            Label7.Name = "Label7";
            Label7.TabIndex = 12;
            Label7.Text = "Most Recent Tax Year:";
            //
            // txtTaxYear
            //
            txtTaxYear.Location = new Point(170, 211);
            txtTaxYear.Name = "txtTaxYear";
            txtTaxYear.Size = new Size(77, 25);
            txtTaxYear.TabIndex = 13;
            txtTaxYear.Tag = "F=TaxYear;A=Most Recent Tax Year;";
            //
            // Label8
            //
            Label8.AutoSize = true;
            Label8.Location = new Point(12, 247);
            Label8.Name = "Label8";
            Label8.TabIndex = 14;
            Label8.Text = "Number of Tax Years:";
            //
            // cboTaxYears
            //
            cboTaxYears.DropDownStyle = ComboBoxStyle.DropDownList;
            cboTaxYears.Items.AddRange(new object[] { "3", "4", "5" });
            cboTaxYears.Location = new Point(170, 244);
            cboTaxYears.Name = "cboTaxYears";
            cboTaxYears.Size = new Size(77, 26);
            cboTaxYears.TabIndex = 15;
            cboTaxYears.Tag = "F=TaxYears;A=Number of Tax Years;";
            //
            // Label9
            //
            Label9.AutoSize = true;
            Label9.Location = new Point(12, 280);
            Label9.Name = "Label9";
            Label9.TabIndex = 16;
            Label9.Text = "Scale:";
            //
            // cboScale
            //
            cboScale.DropDownStyle = ComboBoxStyle.DropDownList;
            cboScale.Items.AddRange(new object[] { "Dollars", "Thousands", "Millions" });
            cboScale.Location = new Point(170, 277);
            cboScale.Name = "cboScale";
            cboScale.Size = new Size(100, 26);
            cboScale.TabIndex = 17;
            cboScale.Tag = "F=Scale;A=Scale;";
            //
            // Label10
            //
            Label10.AutoSize = true;
            Label10.Location = new Point(12, 313);
            Label10.Name = "Label10";
            Label10.TabIndex = 18;
            Label10.Text = "Region:";
            //
            // txtRegion
            //
            txtRegion.Location = new Point(170, 310);
            txtRegion.Name = "txtRegion";
            txtRegion.Size = new Size(220, 25);
            txtRegion.TabIndex = 19;
            txtRegion.Tag = "F=Region;A=Region;";
            //
            // Label11
            //
            Label11.AutoSize = true;
            Label11.Location = new Point(12, 346);
            Label11.Name = "Label11";
            Label11.TabIndex = 20;
            Label11.Text = "Analyst:";
            //
            // txtAnalyst
            //
            txtAnalyst.Location = new Point(170, 343);
            txtAnalyst.Name = "txtAnalyst";
            txtAnalyst.Size = new Size(220, 25);
            txtAnalyst.TabIndex = 21;
            txtAnalyst.Tag = "F=Analyst;A=Analyst;";
            //
            // cmdOK
            //
            cmdOK.BackColor = Color.FromArgb(40, 160, 203);
            cmdOK.FlatStyle = FlatStyle.Flat;
            cmdOK.Font = new Font("Segoe UI", 9f, FontStyle.Bold);
            cmdOK.ForeColor = Color.White;
            cmdOK.Location = new Point(245, 381);
            cmdOK.Name = "cmdOK";
            cmdOK.Size = new Size(69, 25);
            cmdOK.TabIndex = 22;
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
            cmdCancel.Location = new Point(321, 381);
            cmdCancel.Name = "cmdCancel";
            cmdCancel.Size = new Size(69, 25);
            cmdCancel.TabIndex = 23;
            cmdCancel.Text = "CANCEL";
            cmdCancel.UseVisualStyleBackColor = false;
            //
            // frmCase
            //
            AutoScaleMode = AutoScaleMode.Inherit;
            ClientSize = new Size(420, 418);
            Controls.Add(Label1);
            Controls.Add(txtFirmName);
            Controls.Add(Label2);
            Controls.Add(txtAddress);
            Controls.Add(Label3);
            Controls.Add(txtCity);
            Controls.Add(Label4);
            Controls.Add(cboState);
            Controls.Add(Label5);
            Controls.Add(txtZipCode);
            Controls.Add(Label6);
            Controls.Add(cboForm);
            Controls.Add(Label7);
            Controls.Add(txtTaxYear);
            Controls.Add(Label8);
            Controls.Add(cboTaxYears);
            Controls.Add(Label9);
            Controls.Add(cboScale);
            Controls.Add(Label10);
            Controls.Add(txtRegion);
            Controls.Add(Label11);
            Controls.Add(txtAnalyst);
            Controls.Add(cmdOK);
            Controls.Add(cmdCancel);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "frmCase";
            Text = "Case Information";
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
