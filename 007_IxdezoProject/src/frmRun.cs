/*
 * Edits one run's settings in a dialog: an initial expenditure row and an annually recurring row
 * (each with cost, estimate date and inflation rate), plus credited years, operation date and
 * discount rate. The constructor sets each box's input type and pairs the two rows' boxes into
 * index-matched arrays. On load, each cost box is checked so that a zero cost clears and disables
 * its row. Four boxes then get defaults from spreadsheet Input cells. Leaving a cost box repeats
 * the check for that row.
 */
namespace Ixdezo.Project {
	using System;
	using System.Windows.Forms;
	using Ixdezo.Common;
	using static Ixdezo.Common.Constants;

	class frmRun : BaseForm {
		readonly string _run;
		readonly MaskedTextBox[] _txtCECost, _txtCEDate, _txtInflation;

		/// <summary>
		/// The base form is given this run's own section of colMain, not the whole tree.
		/// </summary>
		public frmRun(IniTree colMain, string run) : base(colMain, colMain[RUNS_SEC][run][RUN_SEC], "1030") {
			_run = run;
			InitializeComponent();
			Util.SetInputType(txtCECost_0, ControlType.Currency);
			Util.SetInputType(txtCEDate_0, ControlType.Date);
			Util.SetInputType(txtInflation_0, ControlType.Decimal, 0M);
			Util.SetInputType(txtCECost_1, ControlType.Currency);
			Util.SetInputType(txtCEDate_1, ControlType.Date);
			Util.SetInputType(txtInflation_1, ControlType.Decimal, 0M);
			Util.SetInputType(txtCreditedYears, ControlType.Integer, 0, 15);
			Util.SetInputType(txtOperationDate, ControlType.Date);
			Util.SetInputType(txtDiscountRate, ControlType.Decimal, 0M, 0.99M);
			// Index 0 is the initial expenditure row and index 1 the annual row; txtCECost_Leave
			// uses one index across all three arrays.
			_txtCECost = new MaskedTextBox[] { txtCECost_0, txtCECost_1 };
			_txtCEDate = new MaskedTextBox[] { txtCEDate_0, txtCEDate_1 };
			_txtInflation = new MaskedTextBox[] { txtInflation_0, txtInflation_1 };
		}

		protected override void Load_FormCustom() {
			Text = _colMain[CASE_SEC]["Case_Name"] + ": " + _run;
			// Applies the zero-cost rule to the loaded values, since Leave fires only after the
			// user visits a box, and before the defaults, which it would clear. The handler ignores
			// e, so null is passed.
			txtCECost_Leave(txtCECost_0, null);
			txtCECost_Leave(txtCECost_1, null);
			// Loads the spreadsheet from colMain before its Input cells are read for the defaults
			// below.
			Spreadsheet.LoadSS(_colMain);
			Util.SetDefault(txtInflation_0, Spreadsheet.Instance["Input", "B26"]);
			Util.SetDefault(txtInflation_1, Spreadsheet.Instance["Input", "B35"]);
			Util.SetDefault(txtCreditedYears, Spreadsheet.Instance["Input", "B36"]);
			Util.SetDefault(txtDiscountRate, Spreadsheet.Instance["Input", "B22"]);
		}

		/// <summary>
		/// Sender must be one of _txtCECost, or IndexOf returns -1 and the array lookups throw.
		/// </summary>
		void txtCECost_Leave(object sender, EventArgs e) {
			bool isZero = Util.IsZero((Control)sender);
			int i = Array.IndexOf(_txtCECost, sender);
			if (isZero) {
				_txtCEDate[i].Text = null;
				_txtInflation[i].Text = null;
				// Credited years belong only to the annual row, so a zero annual cost also clears
				// them.
				if (i == 1) {
					txtCreditedYears.Text = null;
				}
			}
			// A nonzero cost re-enables the row, so editing a zero into a real cost restores it.
			_txtCEDate[i].Enabled = !isZero;
			_txtInflation[i].Enabled = !isZero;
			if (i == 1) {
				txtCreditedYears.Enabled = !isZero;
			}
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing) {
			if (disposing && (components != null)) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		Button cmdOK;
		Button cmdCancel;
		global::Ixdezo.Common.CustomGroupBox Frame1;
		MaskedTextBox txtDiscountRate;
		MaskedTextBox txtOperationDate;
		System.Windows.Forms.Label Label11;
		System.Windows.Forms.Label lblNonCompDate;
		global::Ixdezo.Common.CustomGroupBox Frame4;
		MaskedTextBox txtCreditedYears;
		MaskedTextBox txtCEDate_1;
		MaskedTextBox txtCECost_1;
		MaskedTextBox txtInflation_1;
		System.Windows.Forms.Label Label2;
		System.Windows.Forms.Label Label4;
		System.Windows.Forms.Label Label5;
		System.Windows.Forms.Label Label1;
		global::Ixdezo.Common.CustomGroupBox Frame2;
		MaskedTextBox txtCEDate_0;
		MaskedTextBox txtCECost_0;
		MaskedTextBox txtInflation_0;
		System.Windows.Forms.Label Label7;
		System.Windows.Forms.Label Label6;
		System.Windows.Forms.Label Label3;

		System.ComponentModel.IContainer components = null;

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		[System.Diagnostics.DebuggerStepThrough]
		void InitializeComponent() {
			cmdOK = new Button();
			cmdCancel = new Button();
			Frame1 = new global::Ixdezo.Common.CustomGroupBox();
			txtDiscountRate = new MaskedTextBox();
			txtOperationDate = new MaskedTextBox();
			Label11 = new System.Windows.Forms.Label();
			lblNonCompDate = new System.Windows.Forms.Label();
			Frame4 = new global::Ixdezo.Common.CustomGroupBox();
			txtCreditedYears = new MaskedTextBox();
			txtCEDate_1 = new MaskedTextBox();
			txtCECost_1 = new MaskedTextBox();
			txtInflation_1 = new MaskedTextBox();
			Label2 = new System.Windows.Forms.Label();
			Label4 = new System.Windows.Forms.Label();
			Label5 = new System.Windows.Forms.Label();
			Label1 = new System.Windows.Forms.Label();
			Frame2 = new global::Ixdezo.Common.CustomGroupBox();
			txtCEDate_0 = new MaskedTextBox();
			txtCECost_0 = new MaskedTextBox();
			txtInflation_0 = new MaskedTextBox();
			Label7 = new System.Windows.Forms.Label();
			Label6 = new System.Windows.Forms.Label();
			Label3 = new System.Windows.Forms.Label();
			Frame1.SuspendLayout();
			Frame4.SuspendLayout();
			Frame2.SuspendLayout();
			SuspendLayout();
			// 
			// cmdOK
			//
			cmdOK.BackColor = System.Drawing.Color.FromArgb(40, 160, 203);
			cmdOK.FlatStyle = FlatStyle.Flat;
			cmdOK.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point);
			cmdOK.ForeColor = System.Drawing.Color.White;
			cmdOK.Location = new System.Drawing.Point(272, 347);
			cmdOK.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
			cmdOK.Name = "cmdOK";
			cmdOK.Size = new System.Drawing.Size(76, 29);
			cmdOK.TabIndex = 3;
			cmdOK.Text = "OK";
			cmdOK.UseVisualStyleBackColor = false;
			// 
			// cmdCancel
			//
			cmdCancel.BackColor = System.Drawing.Color.FromArgb(40, 160, 203);
			cmdCancel.DialogResult = DialogResult.Cancel;
			cmdCancel.FlatStyle = FlatStyle.Flat;
			cmdCancel.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point);
			cmdCancel.ForeColor = System.Drawing.Color.White;
			cmdCancel.Location = new System.Drawing.Point(356, 347);
			cmdCancel.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
			cmdCancel.Name = "cmdCancel";
			cmdCancel.Size = new System.Drawing.Size(76, 29);
			cmdCancel.TabIndex = 4;
			cmdCancel.Text = "CANCEL";
			cmdCancel.UseVisualStyleBackColor = false;
			// 
			// Frame1
			//
			Frame1.Controls.Add(txtDiscountRate);
			Frame1.Controls.Add(txtOperationDate);
			Frame1.Controls.Add(Label11);
			Frame1.Controls.Add(lblNonCompDate);
			Frame1.Location = new System.Drawing.Point(12, 223);
			Frame1.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
			Frame1.Name = "Frame1";
			Frame1.Padding = new System.Windows.Forms.Padding(4, 3, 4, 3);
			Frame1.Size = new System.Drawing.Size(382, 99);
			Frame1.TabIndex = 2;
			Frame1.TabStop = false;
			Frame1.Text = "Project Components";
			Frame1.TitleFontSize = 11F;
			// 
			// txtDiscountRate
			//
			txtDiscountRate.Location = new System.Drawing.Point(201, 49);
			txtDiscountRate.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
			txtDiscountRate.Name = "txtDiscountRate";
			txtDiscountRate.Size = new System.Drawing.Size(89, 25);
			txtDiscountRate.TabIndex = 3;
			txtDiscountRate.Tag = "F=Discount_Rate;";
			// 
			// txtOperationDate
			//
			txtOperationDate.Location = new System.Drawing.Point(201, 18);
			txtOperationDate.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
			txtOperationDate.Name = "txtOperationDate";
			txtOperationDate.Size = new System.Drawing.Size(89, 25);
			txtOperationDate.TabIndex = 1;
			txtOperationDate.Tag = "F=Operation_Date;";
			// 
			// Label11
			//
			Label11.AutoSize = true;
			Label11.Location = new System.Drawing.Point(97, 52);
			Label11.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
			Label11.Name = "Label11";
			Label11.Size = new System.Drawing.Size(97, 18);
			Label11.TabIndex = 2;
			Label11.Text = "Discount Rate:";
			// 
			// lblNonCompDate
			//
			lblNonCompDate.AutoSize = true;
			lblNonCompDate.Location = new System.Drawing.Point(41, 21);
			lblNonCompDate.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
			lblNonCompDate.Name = "lblNonCompDate";
			lblNonCompDate.Size = new System.Drawing.Size(153, 18);
			lblNonCompDate.TabIndex = 0;
			lblNonCompDate.Text = "Project Operation Date:";
			// 
			// Frame4
			//
			Frame4.Controls.Add(txtCreditedYears);
			Frame4.Controls.Add(txtCEDate_1);
			Frame4.Controls.Add(txtCECost_1);
			Frame4.Controls.Add(txtInflation_1);
			Frame4.Controls.Add(Label2);
			Frame4.Controls.Add(Label4);
			Frame4.Controls.Add(Label5);
			Frame4.Controls.Add(Label1);
			Frame4.Location = new System.Drawing.Point(12, 104);
			Frame4.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
			Frame4.Name = "Frame4";
			Frame4.Padding = new System.Windows.Forms.Padding(4, 3, 4, 3);
			Frame4.Size = new System.Drawing.Size(315, 113);
			Frame4.TabIndex = 1;
			Frame4.TabStop = false;
			Frame4.Text = "Annually Recurring";
			Frame4.TitleFontSize = 11F;
			// 
			// txtCreditedYears
			//
			txtCreditedYears.Location = new System.Drawing.Point(201, 71);
			txtCreditedYears.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
			txtCreditedYears.Name = "txtCreditedYears";
			txtCreditedYears.Size = new System.Drawing.Size(89, 25);
			txtCreditedYears.TabIndex = 7;
			txtCreditedYears.Tag = "F=Annual_Credited_Years;";
			// 
			// txtCEDate_1
			//
			txtCEDate_1.Location = new System.Drawing.Point(105, 40);
			txtCEDate_1.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
			txtCEDate_1.Name = "txtCEDate_1";
			txtCEDate_1.Size = new System.Drawing.Size(89, 25);
			txtCEDate_1.TabIndex = 3;
			txtCEDate_1.Tag = "F=Annual_Date;";
			// 
			// txtCECost_1
			//
			txtCECost_1.Location = new System.Drawing.Point(9, 40);
			txtCECost_1.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
			txtCECost_1.Name = "txtCECost_1";
			txtCECost_1.Size = new System.Drawing.Size(89, 25);
			txtCECost_1.TabIndex = 1;
			txtCECost_1.Tag = "F=Annual_Cost;";
			txtCECost_1.Leave += txtCECost_Leave;
			// 
			// txtInflation_1
			//
			txtInflation_1.Location = new System.Drawing.Point(201, 40);
			txtInflation_1.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
			txtInflation_1.Name = "txtInflation_1";
			txtInflation_1.Size = new System.Drawing.Size(89, 25);
			txtInflation_1.TabIndex = 5;
			txtInflation_1.Tag = "F=Annual_Inflation;";
			// 
			// Label2
			//
			Label2.AutoSize = true;
			Label2.Location = new System.Drawing.Point(23, 74);
			Label2.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
			Label2.Name = "Label2";
			Label2.Size = new System.Drawing.Size(171, 18);
			Label2.TabIndex = 6;
			Label2.Text = "Number of Credited Years:";
			// 
			// Label4
			//
			Label4.AutoSize = true;
			Label4.Location = new System.Drawing.Point(9, 21);
			Label4.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
			Label4.Name = "Label4";
			Label4.Size = new System.Drawing.Size(91, 18);
			Label4.TabIndex = 0;
			Label4.Text = "Cost Estimate";
			// 
			// Label5
			//
			Label5.AutoSize = true;
			Label5.Location = new System.Drawing.Point(105, 21);
			Label5.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
			Label5.Name = "Label5";
			Label5.Size = new System.Drawing.Size(93, 18);
			Label5.TabIndex = 2;
			Label5.Text = "Estimate Date";
			// 
			// Label1
			//
			Label1.AutoSize = true;
			Label1.Location = new System.Drawing.Point(201, 21);
			Label1.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
			Label1.Name = "Label1";
			Label1.Size = new System.Drawing.Size(90, 18);
			Label1.TabIndex = 4;
			Label1.Text = "Inflation Rate";
			// 
			// Frame2
			//
			Frame2.Controls.Add(txtCEDate_0);
			Frame2.Controls.Add(txtCECost_0);
			Frame2.Controls.Add(txtInflation_0);
			Frame2.Controls.Add(Label7);
			Frame2.Controls.Add(Label6);
			Frame2.Controls.Add(Label3);
			Frame2.Location = new System.Drawing.Point(12, 12);
			Frame2.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
			Frame2.Name = "Frame2";
			Frame2.Padding = new System.Windows.Forms.Padding(4, 3, 4, 3);
			Frame2.Size = new System.Drawing.Size(418, 72);
			Frame2.TabIndex = 0;
			Frame2.TabStop = false;
			Frame2.Text = "Capital Investment or Other Initial Expenditure";
			Frame2.TitleFontSize = 11F;
			// 
			// txtCEDate_0
			//
			txtCEDate_0.Location = new System.Drawing.Point(105, 41);
			txtCEDate_0.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
			txtCEDate_0.Name = "txtCEDate_0";
			txtCEDate_0.Size = new System.Drawing.Size(89, 25);
			txtCEDate_0.TabIndex = 3;
			txtCEDate_0.Tag = "F=CI_Date;";
			// 
			// txtCECost_0
			//
			txtCECost_0.Location = new System.Drawing.Point(9, 41);
			txtCECost_0.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
			txtCECost_0.Name = "txtCECost_0";
			txtCECost_0.Size = new System.Drawing.Size(89, 25);
			txtCECost_0.TabIndex = 1;
			txtCECost_0.Tag = "F=CI_Cost;";
			txtCECost_0.Leave += txtCECost_Leave;
			// 
			// txtInflation_0
			//
			txtInflation_0.Location = new System.Drawing.Point(201, 41);
			txtInflation_0.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
			txtInflation_0.Name = "txtInflation_0";
			txtInflation_0.Size = new System.Drawing.Size(89, 25);
			txtInflation_0.TabIndex = 5;
			txtInflation_0.Tag = "F=CI_Inflation;";
			// 
			// Label7
			//
			Label7.AutoSize = true;
			Label7.Location = new System.Drawing.Point(9, 22);
			Label7.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
			Label7.Name = "Label7";
			Label7.Size = new System.Drawing.Size(91, 18);
			Label7.TabIndex = 0;
			Label7.Text = "Cost Estimate";
			// 
			// Label6
			//
			Label6.AutoSize = true;
			Label6.Location = new System.Drawing.Point(105, 22);
			Label6.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
			Label6.Name = "Label6";
			Label6.Size = new System.Drawing.Size(93, 18);
			Label6.TabIndex = 2;
			Label6.Text = "Estimate Date";
			// 
			// Label3
			//
			Label3.AutoSize = true;
			Label3.Location = new System.Drawing.Point(201, 22);
			Label3.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
			Label3.Name = "Label3";
			Label3.Size = new System.Drawing.Size(90, 18);
			Label3.TabIndex = 4;
			Label3.Text = "Inflation Rate";
			// 
			// frmRun
			//
			AutoScaleMode = AutoScaleMode.Inherit;
			ClientSize = new System.Drawing.Size(445, 390);
			Controls.Add(Frame4);
			Controls.Add(Frame2);
			Controls.Add(cmdOK);
			Controls.Add(cmdCancel);
			Controls.Add(Frame1);
			FormBorderStyle = FormBorderStyle.FixedDialog;
			Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
			MaximizeBox = false;
			MinimizeBox = false;
			Name = "frmRun";
			Frame1.ResumeLayout(false);
			Frame1.PerformLayout();
			Frame4.ResumeLayout(false);
			Frame4.PerformLayout();
			Frame2.ResumeLayout(false);
			Frame2.PerformLayout();
			ResumeLayout(false);

		}
	}
}
