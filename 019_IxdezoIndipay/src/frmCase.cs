/*
 * Defines the case dialog: a name box, and for applicant and spouse, five drop-down lists of tax
 * forms laid out in year columns. The BaseForm constructor receives the main IniTree and its case
 * section. Each input's Tag carries semicolon-separated key=value entries. CANCEL closes the
 * dialog through its DialogResult.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Ixdezo.Common;

namespace Ixdezo.Indipay
{
    /// <summary>
    /// The case's information: its name and the tax form that the applicant and the spouse filed in each
    /// year; the Phase 2 Tax grid opens the columns of the years given a form.
    /// </summary>
    internal class frmCase : BaseForm
    {
        private Label Label1;
        private TextBox txtName;
        private Label Label2;
        private Label Label3;
        private Label Label4;
        private Label Label5;
        private Label Label6;
        private Label Label7;
        private Label Label8;
        /// <summary>
        /// Every form list, applicant or spouse, starts with an empty item, so a year can be left
        /// without a form. Drop-down list style means only listed items can be chosen.
        /// </summary>
        private ComboBox cboApplicantForm_Y1;
        private ComboBox cboApplicantForm_Y2;
        private ComboBox cboApplicantForm_Y3;
        private ComboBox cboApplicantForm_Y4;
        private ComboBox cboApplicantForm_Y5;
        private Label Label9;
        private ComboBox cboSpouseForm_Y1;
        private ComboBox cboSpouseForm_Y2;
        private ComboBox cboSpouseForm_Y3;
        private ComboBox cboSpouseForm_Y4;
        private ComboBox cboSpouseForm_Y5;
        private Button cmdOK;
        private Button cmdCancel;
        /// <summary>
        /// Stays null unless something creates it; Dispose only disposes it when it is set.
        /// </summary>
        private IContainer components = null;

        /// <summary>
        /// The base form receives the whole tree as well as the case section.
        /// </summary>
        public frmCase(IniTree colMain) : base(colMain, colMain[Constants.CASE_SEC])
        {
            InitializeComponent();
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
        /// Creates every control, fixes its position and tab order, and sets its Tag, with layout
        /// suspended until all the controls are added.
        /// </summary>
        [System.Diagnostics.DebuggerStepThrough]
        private void InitializeComponent()
        {
            Label1 = new Label();
            txtName = new TextBox();
            Label2 = new Label();
            Label3 = new Label();
            Label4 = new Label();
            Label5 = new Label();
            Label6 = new Label();
            Label7 = new Label();
            Label8 = new Label();
            cboApplicantForm_Y1 = new ComboBox();
            cboApplicantForm_Y2 = new ComboBox();
            cboApplicantForm_Y3 = new ComboBox();
            cboApplicantForm_Y4 = new ComboBox();
            cboApplicantForm_Y5 = new ComboBox();
            Label9 = new Label();
            cboSpouseForm_Y1 = new ComboBox();
            cboSpouseForm_Y2 = new ComboBox();
            cboSpouseForm_Y3 = new ComboBox();
            cboSpouseForm_Y4 = new ComboBox();
            cboSpouseForm_Y5 = new ComboBox();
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
            Label1.Text = "Name:";
            //
            // txtName
            //
            txtName.Location = new Point(100, 13);
            txtName.Name = "txtName";
            txtName.Size = new Size(440, 25);
            txtName.TabIndex = 1;
            txtName.Tag = "F=Name;A=Name;";
            //
            // Label2
            //
            Label2.AutoSize = true;
            Label2.Location = new Point(12, 49);
            Label2.Name = "Label2";
            Label2.TabIndex = 2;
            Label2.Text = "Tax Form:";
            //
            // Label3
            //
            Label3.AutoSize = true;
            Label3.Location = new Point(100, 49);
            Label3.Name = "Label3";
            Label3.TabIndex = 3;
            Label3.Text = "Year 1";
            //
            // Label4
            //
            Label4.AutoSize = true;
            Label4.Location = new Point(190, 49);
            Label4.Name = "Label4";
            Label4.TabIndex = 4;
            Label4.Text = "Year 2";
            //
            // Label5
            //
            Label5.AutoSize = true;
            Label5.Location = new Point(280, 49);
            Label5.Name = "Label5";
            Label5.TabIndex = 5;
            Label5.Text = "Year 3";
            //
            // Label6
            //
            Label6.AutoSize = true;
            Label6.Location = new Point(370, 49);
            Label6.Name = "Label6";
            Label6.TabIndex = 6;
            Label6.Text = "Year 4";
            //
            // Label7
            //
            Label7.AutoSize = true;
            Label7.Location = new Point(460, 49);
            Label7.Name = "Label7";
            Label7.TabIndex = 7;
            Label7.Text = "Year 5";
            //
            // Label8
            //
            Label8.AutoSize = true;
            Label8.Location = new Point(12, 74);
            Label8.Name = "Label8";
            Label8.TabIndex = 8;
            Label8.Text = "Applicant:";
            //
            // cboApplicantForm_Y1
            //
            cboApplicantForm_Y1.DropDownStyle = ComboBoxStyle.DropDownList;
            cboApplicantForm_Y1.Items.AddRange(new object[] { "", "1040", "1040-SR" });
            cboApplicantForm_Y1.Location = new Point(100, 71);
            cboApplicantForm_Y1.Name = "cboApplicantForm_Y1";
            cboApplicantForm_Y1.Size = new Size(82, 26);
            cboApplicantForm_Y1.TabIndex = 9;
            cboApplicantForm_Y1.Tag = "S=TAX_FORM;F=ApplicantForm_Y1;A=Applicant's Form, Year 1;";
            //
            // cboApplicantForm_Y2
            //
            cboApplicantForm_Y2.DropDownStyle = ComboBoxStyle.DropDownList;
            cboApplicantForm_Y2.Items.AddRange(new object[] { "", "1040", "1040-SR" });
            cboApplicantForm_Y2.Location = new Point(190, 71);
            cboApplicantForm_Y2.Name = "cboApplicantForm_Y2";
            cboApplicantForm_Y2.Size = new Size(82, 26);
            cboApplicantForm_Y2.TabIndex = 10;
            cboApplicantForm_Y2.Tag = "S=TAX_FORM;F=ApplicantForm_Y2;A=Applicant's Form, Year 2;";
            //
            // cboApplicantForm_Y3
            //
            cboApplicantForm_Y3.DropDownStyle = ComboBoxStyle.DropDownList;
            cboApplicantForm_Y3.Items.AddRange(new object[] { "", "1040", "1040-SR" });
            cboApplicantForm_Y3.Location = new Point(280, 71);
            cboApplicantForm_Y3.Name = "cboApplicantForm_Y3";
            cboApplicantForm_Y3.Size = new Size(82, 26);
            cboApplicantForm_Y3.TabIndex = 11;
            cboApplicantForm_Y3.Tag = "S=TAX_FORM;F=ApplicantForm_Y3;A=Applicant's Form, Year 3;";
            //
            // cboApplicantForm_Y4
            //
            cboApplicantForm_Y4.DropDownStyle = ComboBoxStyle.DropDownList;
            cboApplicantForm_Y4.Items.AddRange(new object[] { "", "1040", "1040-SR" });
            cboApplicantForm_Y4.Location = new Point(370, 71);
            cboApplicantForm_Y4.Name = "cboApplicantForm_Y4";
            cboApplicantForm_Y4.Size = new Size(82, 26);
            cboApplicantForm_Y4.TabIndex = 12;
            cboApplicantForm_Y4.Tag = "S=TAX_FORM;F=ApplicantForm_Y4;A=Applicant's Form, Year 4;";
            //
            // cboApplicantForm_Y5
            //
            cboApplicantForm_Y5.DropDownStyle = ComboBoxStyle.DropDownList;
            cboApplicantForm_Y5.Items.AddRange(new object[] { "", "1040", "1040-SR" });
            cboApplicantForm_Y5.Location = new Point(460, 71);
            cboApplicantForm_Y5.Name = "cboApplicantForm_Y5";
            cboApplicantForm_Y5.Size = new Size(82, 26);
            cboApplicantForm_Y5.TabIndex = 13;
            cboApplicantForm_Y5.Tag = "S=TAX_FORM;F=ApplicantForm_Y5;A=Applicant's Form, Year 5;";
            //
            // Label9
            //
            Label9.AutoSize = true;
            Label9.Location = new Point(12, 107);
            Label9.Name = "Label9";
            Label9.TabIndex = 14;
            Label9.Text = "Spouse:";
            //
            // cboSpouseForm_Y1
            //
            cboSpouseForm_Y1.DropDownStyle = ComboBoxStyle.DropDownList;
            cboSpouseForm_Y1.Items.AddRange(new object[] { "", "1040", "1040-SR" });
            cboSpouseForm_Y1.Location = new Point(100, 104);
            cboSpouseForm_Y1.Name = "cboSpouseForm_Y1";
            cboSpouseForm_Y1.Size = new Size(82, 26);
            cboSpouseForm_Y1.TabIndex = 15;
            cboSpouseForm_Y1.Tag = "S=TAX_FORM;F=SpouseForm_Y1;A=Spouse's Form, Year 1;";
            //
            // cboSpouseForm_Y2
            //
            cboSpouseForm_Y2.DropDownStyle = ComboBoxStyle.DropDownList;
            cboSpouseForm_Y2.Items.AddRange(new object[] { "", "1040", "1040-SR" });
            cboSpouseForm_Y2.Location = new Point(190, 104);
            cboSpouseForm_Y2.Name = "cboSpouseForm_Y2";
            cboSpouseForm_Y2.Size = new Size(82, 26);
            cboSpouseForm_Y2.TabIndex = 16;
            cboSpouseForm_Y2.Tag = "S=TAX_FORM;F=SpouseForm_Y2;A=Spouse's Form, Year 2;";
            //
            // cboSpouseForm_Y3
            //
            cboSpouseForm_Y3.DropDownStyle = ComboBoxStyle.DropDownList;
            cboSpouseForm_Y3.Items.AddRange(new object[] { "", "1040", "1040-SR" });
            cboSpouseForm_Y3.Location = new Point(280, 104);
            cboSpouseForm_Y3.Name = "cboSpouseForm_Y3";
            cboSpouseForm_Y3.Size = new Size(82, 26);
            cboSpouseForm_Y3.TabIndex = 17;
            cboSpouseForm_Y3.Tag = "S=TAX_FORM;F=SpouseForm_Y3;A=Spouse's Form, Year 3;";
            //
            // cboSpouseForm_Y4
            //
            cboSpouseForm_Y4.DropDownStyle = ComboBoxStyle.DropDownList;
            cboSpouseForm_Y4.Items.AddRange(new object[] { "", "1040", "1040-SR" });
            cboSpouseForm_Y4.Location = new Point(370, 104);
            cboSpouseForm_Y4.Name = "cboSpouseForm_Y4";
            cboSpouseForm_Y4.Size = new Size(82, 26);
            cboSpouseForm_Y4.TabIndex = 18;
            cboSpouseForm_Y4.Tag = "S=TAX_FORM;F=SpouseForm_Y4;A=Spouse's Form, Year 4;";
            //
            // cboSpouseForm_Y5
            //
            cboSpouseForm_Y5.DropDownStyle = ComboBoxStyle.DropDownList;
            cboSpouseForm_Y5.Items.AddRange(new object[] { "", "1040", "1040-SR" });
            cboSpouseForm_Y5.Location = new Point(460, 104);
            cboSpouseForm_Y5.Name = "cboSpouseForm_Y5";
            cboSpouseForm_Y5.Size = new Size(82, 26);
            cboSpouseForm_Y5.TabIndex = 19;
            cboSpouseForm_Y5.Tag = "S=TAX_FORM;F=SpouseForm_Y5;A=Spouse's Form, Year 5;";
            //
            // cmdOK
            //
            cmdOK.BackColor = Color.FromArgb(40, 160, 203);
            cmdOK.FlatStyle = FlatStyle.Flat;
            cmdOK.Font = new Font("Segoe UI", 9f, FontStyle.Bold);
            cmdOK.ForeColor = Color.White;
            cmdOK.Location = new Point(395, 142);
            cmdOK.Name = "cmdOK";
            cmdOK.Size = new Size(69, 25);
            cmdOK.TabIndex = 20;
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
            cmdCancel.Location = new Point(471, 142);
            cmdCancel.Name = "cmdCancel";
            cmdCancel.Size = new Size(69, 25);
            cmdCancel.TabIndex = 21;
            cmdCancel.Text = "CANCEL";
            cmdCancel.UseVisualStyleBackColor = false;
            //
            // frmCase
            //
            AutoScaleMode = AutoScaleMode.Inherit;
            ClientSize = new Size(570, 179);
            Controls.Add(Label1);
            Controls.Add(txtName);
            Controls.Add(Label2);
            Controls.Add(Label3);
            Controls.Add(Label4);
            Controls.Add(Label5);
            Controls.Add(Label6);
            Controls.Add(Label7);
            Controls.Add(Label8);
            Controls.Add(cboApplicantForm_Y1);
            Controls.Add(cboApplicantForm_Y2);
            Controls.Add(cboApplicantForm_Y3);
            Controls.Add(cboApplicantForm_Y4);
            Controls.Add(cboApplicantForm_Y5);
            Controls.Add(Label9);
            Controls.Add(cboSpouseForm_Y1);
            Controls.Add(cboSpouseForm_Y2);
            Controls.Add(cboSpouseForm_Y3);
            Controls.Add(cboSpouseForm_Y4);
            Controls.Add(cboSpouseForm_Y5);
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
