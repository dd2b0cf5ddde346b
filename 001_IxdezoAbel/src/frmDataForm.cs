/*
 * Collects a tax form, a most recent tax year and a number of years, writes them to the "Read"
 * sheet of the shared Spreadsheet instance, recalculates and prints the "Form" sheet. The year's
 * upper bound is read from cell B26 when the form loads. The lower bound is reset whenever the
 * year box loses focus or the years count changes. Printing goes ahead only when the base
 * required-field check passes, and that check calls the override here.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using SGWorkbook = SpreadsheetGear.IWorkbook;
using SGWorksheet = SpreadsheetGear.IWorksheet;
using Ixdezo.Common;

namespace Ixdezo.Abel
{
	internal class frmDataForm : BaseForm
	{
		/// <summary>
		/// Upper bound for the year box, set in Load_FormCustom; it is 0 until then.
		/// </summary>
		int _maxTaxYear;
		
		public frmDataForm() : base(new IniTree(), new IniTree(), null)
		{
			this.InitializeComponent();
			// No bounds are set here; UpdateUiState applies them later.
			Util.SetInputType(this.txtTaxYear, ControlType.Integer, null, null, false, false);
		}
		protected override void Load_FormCustom()
		{
			// int.Parse throws if the cell's text is not an integer.
			_maxTaxYear = int.Parse(Spreadsheet.Instance["Read", "B26"]);
		}
		private void txtTaxYear_Leave(object sender, EventArgs e)
		{
			this.UpdateUiState();
		}
		private void cboTaxYears_SelectedIndexChanged(object sender, EventArgs e)
		{
			this.UpdateUiState();
		}
		private void UpdateUiState()
		{
			int minTaxYear;
			if (this.cboTaxYears.SelectedIndex != -1)
			{
				// Items are strings, so the selection is cast, then parsed. For example, "4" gives
				// a lower bound of 1999, while "5" falls to the default of 2000.
				switch (int.Parse((string)this.cboTaxYears.SelectedItem))
				{
					case 3:
						minTaxYear = 1998;
						break;
					case 4:
						minTaxYear = 1999;
						break;
					default:
						minTaxYear = 2000;
						break;
				}
			}
			else
			{
				// With no count chosen, the lowest bound, 1998, applies.
				minTaxYear = 1998;
			}
			Util.SetInputType(this.txtTaxYear, ControlType.Integer, minTaxYear, this._maxTaxYear, false, false);
		}
		private void cmdPrint_Click(object sender, EventArgs e)
		{
			if (base.AreRequiredFieldsFilled())
			{
				this.DoPrint();
			}
		}
		protected override bool AreRequiredFieldsFilledCustom()
		{
			// Mono has no ValidateText; the box has no validating type, so it checks nothing more there.
			if (Type.GetType("Mono.Runtime") == null)
				this.txtTaxYear.ValidateText();
			// The box counts as filled only when the error provider holds no error for it.
			return string.IsNullOrEmpty(base.ErrorProvider.GetError(this.txtTaxYear));
		}
		
		private void DoPrint()
		{
			Spreadsheet.Instance["Read", "B10"] = (string)this.cboTaxForm.SelectedItem;
			Spreadsheet.Instance["Read", "B11"] = this.txtTaxYear.Text;
			Spreadsheet.Instance["Read", "B12"] = (string)this.cboTaxYears.SelectedItem;
			// Runs after the three writes and before B13 is read for the print call.
			Spreadsheet.Instance.Calculate();
			Spreadsheet.Instance.PrintOneSheet("Form", Spreadsheet.Instance["Read", "B13"], SpreadsheetGear.PageOrientation.Portrait);
		}
		#region Nested Types
		#region Windows Form Designer Generated Code
		#region NestedTypes
		#endregion
		#region PublicFields
		#endregion
		#region ProtectedProperties
		#endregion
		#region PrivateFields
		private System.ComponentModel.IContainer components = null;
		private System.Windows.Forms.Button cmdCancel;
		private System.Windows.Forms.Button cmdPrint;
		private System.Windows.Forms.ComboBox cboTaxForm;
		private System.Windows.Forms.ComboBox cboTaxYears;
		private System.Windows.Forms.MaskedTextBox txtTaxYear;
		private System.Windows.Forms.Label Label10;
		private System.Windows.Forms.Label Label8;
		private System.Windows.Forms.Label Label5;
		#endregion
		#region ProtectedMethods
		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}
		#endregion
		#region PrivateMethods
		[System.Diagnostics.DebuggerStepThrough()]private void InitializeComponent()
		{
			this.cmdCancel = new System.Windows.Forms.Button();
			this.cmdPrint = new System.Windows.Forms.Button();
			this.cboTaxForm = new System.Windows.Forms.ComboBox();
			this.cboTaxYears = new System.Windows.Forms.ComboBox();
			this.txtTaxYear = new System.Windows.Forms.MaskedTextBox();
			this.Label10 = new System.Windows.Forms.Label();
			this.Label8 = new System.Windows.Forms.Label();
			this.Label5 = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// cmdCancel
			// 
			this.cmdCancel.BackColor = System.Drawing.Color.FromArgb(40, 160, 203);
			this.cmdCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.cmdCancel.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.cmdCancel.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Bold);
			this.cmdCancel.ForeColor = System.Drawing.Color.White;
			this.cmdCancel.Location = new System.Drawing.Point(273, 63);
			this.cmdCancel.Name = "cmdCancel";
			this.cmdCancel.Size = new System.Drawing.Size(65, 25);
			this.cmdCancel.TabIndex = 7;
			this.cmdCancel.Text = "DONE";
			this.cmdCancel.UseVisualStyleBackColor = false;
			// 
			// cmdPrint
			// 
			this.cmdPrint.BackColor = System.Drawing.Color.FromArgb(40, 160, 203);
			this.cmdPrint.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.cmdPrint.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Bold);
			this.cmdPrint.ForeColor = System.Drawing.Color.White;
			this.cmdPrint.Location = new System.Drawing.Point(197, 63);
			this.cmdPrint.Name = "cmdPrint";
			this.cmdPrint.Size = new System.Drawing.Size(65, 25);
			this.cmdPrint.TabIndex = 6;
			this.cmdPrint.Text = "PRINT";
			this.cmdPrint.UseVisualStyleBackColor = false;
			this.cmdPrint.Click += new System.EventHandler(this.cmdPrint_Click);
			// 
			// cboTaxForm
			// 
			this.cboTaxForm.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cboTaxForm.FormattingEnabled = true;
			this.cboTaxForm.Items.AddRange(new object[] {
			"1120",
			"1120S",
			"1065"});
			this.cboTaxForm.Location = new System.Drawing.Point(12, 28);
			this.cboTaxForm.Name = "cboTaxForm";
			this.cboTaxForm.Size = new System.Drawing.Size(77, 26);
			this.cboTaxForm.TabIndex = 1;
			this.cboTaxForm.Tag = "F=Form;";
			// 
			// cboTaxYears
			// 
			this.cboTaxYears.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cboTaxYears.FormattingEnabled = true;
			this.cboTaxYears.Items.AddRange(new object[] {
			"3",
			"4",
			"5"});
			this.cboTaxYears.Location = new System.Drawing.Point(224, 28);
			this.cboTaxYears.Name = "cboTaxYears";
			this.cboTaxYears.Size = new System.Drawing.Size(77, 26);
			this.cboTaxYears.TabIndex = 5;
			this.cboTaxYears.Tag = "F=TaxYears;";
			this.cboTaxYears.SelectedIndexChanged += new System.EventHandler(this.cboTaxYears_SelectedIndexChanged);
			// 
			// txtTaxYear
			// 
			this.txtTaxYear.Location = new System.Drawing.Point(100, 28);
			this.txtTaxYear.Name = "txtTaxYear";
			this.txtTaxYear.Size = new System.Drawing.Size(61, 25);
			this.txtTaxYear.TabIndex = 3;
			this.txtTaxYear.Tag = "F=TaxYear;";
			this.txtTaxYear.Leave += new System.EventHandler(this.txtTaxYear_Leave);
			// 
			// Label10
			// 
			this.Label10.AutoSize = true;
			this.Label10.Location = new System.Drawing.Point(12, 12);
			this.Label10.Name = "Label10";
			this.Label10.Size = new System.Drawing.Size(44, 18);
			this.Label10.TabIndex = 0;
			this.Label10.Text = "Form:";
			// 
			// Label8
			// 
			this.Label8.AutoSize = true;
			this.Label8.Location = new System.Drawing.Point(100, 12);
			this.Label8.Name = "Label8";
			this.Label8.Size = new System.Drawing.Size(118, 18);
			this.Label8.TabIndex = 2;
			this.Label8.Text = "Most Recent Year:";
			// 
			// Label5
			// 
			this.Label5.AutoSize = true;
			this.Label5.Location = new System.Drawing.Point(224, 12);
			this.Label5.Name = "Label5";
			this.Label5.Size = new System.Drawing.Size(114, 18);
			this.Label5.TabIndex = 4;
			this.Label5.Text = "Number of Years:";
			// 
			// frmDataForm
			// 
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
			this.ClientSize = new System.Drawing.Size(345, 100);
			this.Controls.Add(this.cmdCancel);
			this.Controls.Add(this.cmdPrint);
			this.Controls.Add(this.cboTaxForm);
			this.Controls.Add(this.cboTaxYears);
			this.Controls.Add(this.txtTaxYear);
			this.Controls.Add(this.Label10);
			this.Controls.Add(this.Label8);
			this.Controls.Add(this.Label5);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "frmDataForm";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Print Data Request Form";
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		#endregion
		#endregion
		#endregion
	}
}
