/*
 * Shows and seeds one run's specific cost estimates, with on-time and delayed columns for capital
 * investment and for one-time expenditure. The constructor binds the form to that run's specific
 * section and marks the four editable cost boxes as doubles. When the form loads, it first loads
 * the run's spreadsheet, then fills the dates from it. Only while the specific section is still
 * empty does it fill the original costs, cost indexes and suggested costs. Saving goes through a
 * Yes/No confirmation.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;
using Ixdezo.Common;

namespace Ixdezo.Ben
{
	internal class frmSpecific : BaseForm
	{
		/// <summary>
		/// Run name, used in the title and as the key under the runs section.
		/// </summary>
		readonly string _run;
		private MaskedTextBox txtCostDate_1;
		private MaskedTextBox txtCostDate_0;
		private Label Label8;
		private Label Label4;
		private CustomGroupBox Frame1;
		private TextBox txtCostIndex_4;
		private TextBox txtCostIndex_5;
		private TextBox txtCostIndex_6;
		private TextBox txtCostIndex_7;
		private MaskedTextBox txtCost_3;
		private MaskedTextBox txtCost_2;
		private MaskedTextBox txtOriginalCost_2;
		private MaskedTextBox txtOriginalCost_3;
		private Label Label29;
		private Label Label30;
		private Label lblDivide_2;
		private Label lblDivide_3;
		private Label lblMultiply_2;
		private Label lblMultiply_3;
		private Label Label36;
		private Label Label37;
		private Label Label38;
		private Label Label39;
		private CustomGroupBox Frame4;
		private TextBox txtCostIndex_0;
		private TextBox txtCostIndex_1;
		private TextBox txtCostIndex_2;
		private TextBox txtCostIndex_3;
		private MaskedTextBox txtCost_1;
		private MaskedTextBox txtCost_0;
		private MaskedTextBox txtOriginalCost_0;
		private MaskedTextBox txtOriginalCost_1;
		private Label Label14;
		private Label Label15;
		private Label lblDivide_0;
		private Label lblDivide_1;
		private Label lblMultiply_0;
		private Label lblMultiply_1;
		private Label Label23;
		private Label Label24;
		private Label Label27;
		private Label Label28;
		private CustomGroupBox Frame3;
		private Button cmdOK;
		private Button cmdCancel;
		private Label label1;
		private IContainer components = null;

		public frmSpecific(IniTree colMain, string run) : base(colMain, colMain[Constants.RUNS_SEC][run][Globals.SPECIFIC_SEC], "1070")
		{
			_run = run;
			InitializeComponent();
			// Only the txtCost boxes are enabled in the designer, so these four are the only user
			// inputs.
			Util.SetInputType(txtCost_0, ControlType.Double);
			Util.SetInputType(txtCost_1, ControlType.Double);
			Util.SetInputType(txtCost_2, ControlType.Double);
			Util.SetInputType(txtCost_3, ControlType.Double);
		}

		protected override void Load_FormCustom()
		{
			Text = _run + ": Specific Cost Estimates";
			// Replaces the designer's "/" and "*" with the division and multiplication signs.
			lblDivide_0.Text = lblDivide_1.Text = lblDivide_2.Text = lblDivide_3.Text = new string(Convert.ToChar(247), 1);
			lblMultiply_0.Text = lblMultiply_1.Text = lblMultiply_2.Text = lblMultiply_3.Text = new string(Convert.ToChar(215), 1);
			// Must run before the Spreadsheet.Instance reads below, which depend on this run's
			// sheet being loaded.
			Spreadsheet.LoadSS(_colMain, _run, true);
			// The cell holds an OLE Automation date number; double.Parse throws if the cell is not
			// numeric.
			txtCostDate_0.Text = DateTime.FromOADate(double.Parse(Spreadsheet.Instance["SpecCost", "B5"])).ToString("dd-MMM-yyyy");
			txtCostDate_1.Text = DateTime.FromOADate(double.Parse(Spreadsheet.Instance["SpecCost", "C5"])).ToString("dd-MMM-yyyy");
			var run = _colMain[Constants.RUNS_SEC][_run][Constants.RUN_SEC];
			// An empty specific section means nothing has been saved yet; otherwise none of these
			// fields is set here.
			if (_colMain[Constants.RUNS_SEC][_run][Globals.SPECIFIC_SEC].Count == 0)
			{
				// "C0" gives currency with no decimals in the current culture, e.g. 1234.4 shows
				// as "$1,234" in en-US.
				txtOriginalCost_0.Text = decimal.Parse(run["CI_Cost"]).ToString("C0");
				txtOriginalCost_1.Text = txtOriginalCost_0.Text;
				txtOriginalCost_2.Text = decimal.Parse(run["OT_Cost"]).ToString("C0");
				txtOriginalCost_3.Text = txtOriginalCost_2.Text;
				// Both columns share the index at the original estimate date; the specific-date
				// index differs by column (B on-time, C delayed).
				txtCostIndex_0.Text = Spreadsheet.Instance["Input", "B34"];
				txtCostIndex_1.Text = txtCostIndex_0.Text;
				txtCostIndex_2.Text = Spreadsheet.Instance["SpecCost", "B7"];
				txtCostIndex_3.Text = Spreadsheet.Instance["SpecCost", "C7"];
				txtCostIndex_4.Text = Spreadsheet.Instance["Input", "B42"];
				txtCostIndex_5.Text = txtCostIndex_4.Text;
				txtCostIndex_6.Text = Spreadsheet.Instance["SpecCost", "B10"];
				txtCostIndex_7.Text = Spreadsheet.Instance["SpecCost", "C10"];
				// Parsing through decimal throws on a non-numeric cell.
				Util.SetBoundValue(txtCost_0, decimal.Parse(Spreadsheet.Instance["SpecCost", "B8"]).ToString());
				Util.SetBoundValue(txtCost_1, decimal.Parse(Spreadsheet.Instance["SpecCost", "C8"]).ToString());
				Util.SetBoundValue(txtCost_2, decimal.Parse(Spreadsheet.Instance["SpecCost", "B11"]).ToString());
				Util.SetBoundValue(txtCost_3, decimal.Parse(Spreadsheet.Instance["SpecCost", "C11"]).ToString());
			}
		}

		/// <summary>
		/// Saving goes ahead only when the user answers Yes.
		/// </summary>
		protected override bool cmdOK_ClickCustom() => Util.DisplayConfirmMsg("Warning: Saving this screen will prevent any further changes to this run on prior screens.  Continue?") == DialogResult.Yes;

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Capital investment and one-time expenditure use mirrored layouts, with on-time at x=322
		/// and delayed at x=425.
		/// </summary>
		[DebuggerStepThrough]
		private void InitializeComponent()
		{
			this.Frame1 = new CustomGroupBox();
			this.label1 = new Label();
			this.txtCostDate_1 = new MaskedTextBox();
			this.txtCostDate_0 = new MaskedTextBox();
			this.Label8 = new Label();
			this.Label4 = new Label();
			this.Frame4 = new CustomGroupBox();
			this.txtCostIndex_4 = new TextBox();
			this.txtCostIndex_5 = new TextBox();
			this.txtCostIndex_6 = new TextBox();
			this.txtCostIndex_7 = new TextBox();
			this.txtCost_3 = new MaskedTextBox();
			this.txtCost_2 = new MaskedTextBox();
			this.txtOriginalCost_2 = new MaskedTextBox();
			this.txtOriginalCost_3 = new MaskedTextBox();
			this.Label29 = new Label();
			this.Label30 = new Label();
			this.lblDivide_2 = new Label();
			this.lblDivide_3 = new Label();
			this.lblMultiply_2 = new Label();
			this.lblMultiply_3 = new Label();
			this.Label36 = new Label();
			this.Label37 = new Label();
			this.Label38 = new Label();
			this.Label39 = new Label();
			this.Frame3 = new CustomGroupBox();
			this.txtCostIndex_0 = new TextBox();
			this.txtCostIndex_1 = new TextBox();
			this.txtCostIndex_2 = new TextBox();
			this.txtCostIndex_3 = new TextBox();
			this.txtCost_1 = new MaskedTextBox();
			this.txtCost_0 = new MaskedTextBox();
			this.txtOriginalCost_0 = new MaskedTextBox();
			this.txtOriginalCost_1 = new MaskedTextBox();
			this.Label14 = new Label();
			this.Label15 = new Label();
			this.lblDivide_0 = new Label();
			this.lblDivide_1 = new Label();
			this.lblMultiply_0 = new Label();
			this.lblMultiply_1 = new Label();
			this.Label23 = new Label();
			this.Label24 = new Label();
			this.Label27 = new Label();
			this.Label28 = new Label();
			this.cmdOK = new Button();
			this.cmdCancel = new Button();
			this.Frame1.SuspendLayout();
			this.Frame4.SuspendLayout();
			this.Frame3.SuspendLayout();
			this.SuspendLayout();
			// 
			// Frame1
			// 
			this.Frame1.Controls.Add(this.label1);
			this.Frame1.Controls.Add(this.txtCostDate_1);
			this.Frame1.Controls.Add(this.txtCostDate_0);
			this.Frame1.Controls.Add(this.Label8);
			this.Frame1.Controls.Add(this.Label4);
			this.Frame1.Location = new Point(10, 22);
			this.Frame1.Margin = new Padding(4, 3, 4, 3);
			this.Frame1.Name = "Frame1";
			this.Frame1.Padding = new Padding(4, 3, 4, 3);
			this.Frame1.Size = new Size(520, 70);
			this.Frame1.TabIndex = 0;
			this.Frame1.TabStop = false;
			this.Frame1.Text = "Installation Date";
			this.Frame1.TitleFontSize = 11F;
			// 
			// label1
			// 
			this.label1.AutoSize = true;
			this.label1.Location = new Point(280, 40);
			this.label1.Name = "label1";
			this.label1.Size = new Size(41, 18);
			this.label1.TabIndex = 2;
			this.label1.Text = "Date:";
			// 
			// txtCostDate_1
			// 
			this.txtCostDate_1.Enabled = false;
			this.txtCostDate_1.Location = new Point(425, 37);
			this.txtCostDate_1.Margin = new Padding(4, 3, 4, 3);
			this.txtCostDate_1.Name = "txtCostDate_1";
			this.txtCostDate_1.Size = new Size(89, 25);
			this.txtCostDate_1.TabIndex = 4;
			this.txtCostDate_1.Tag = "A=Delayed;";
			// 
			// txtCostDate_0
			// 
			this.txtCostDate_0.Enabled = false;
			this.txtCostDate_0.Location = new Point(322, 37);
			this.txtCostDate_0.Margin = new Padding(4, 3, 4, 3);
			this.txtCostDate_0.Name = "txtCostDate_0";
			this.txtCostDate_0.Size = new Size(89, 25);
			this.txtCostDate_0.TabIndex = 3;
			this.txtCostDate_0.Tag = "A=On-Time;";
			// 
			// Label8
			// 
			this.Label8.AutoSize = true;
			this.Label8.Location = new Point(441, 18);
			this.Label8.Margin = new Padding(4, 0, 4, 0);
			this.Label8.Name = "Label8";
			this.Label8.Size = new Size(59, 18);
			this.Label8.TabIndex = 1;
			this.Label8.Text = "Delayed";
			this.Label8.TextAlign = ContentAlignment.TopRight;
			// 
			// Label4
			// 
			this.Label4.AutoSize = true;
			this.Label4.Location = new Point(335, 18);
			this.Label4.Margin = new Padding(4, 0, 4, 0);
			this.Label4.Name = "Label4";
			this.Label4.Size = new Size(62, 18);
			this.Label4.TabIndex = 0;
			this.Label4.Text = "On-Time";
			this.Label4.TextAlign = ContentAlignment.TopRight;
			// 
			// Frame4
			// 
			this.Frame4.Controls.Add(this.txtCostIndex_4);
			this.Frame4.Controls.Add(this.txtCostIndex_5);
			this.Frame4.Controls.Add(this.txtCostIndex_6);
			this.Frame4.Controls.Add(this.txtCostIndex_7);
			this.Frame4.Controls.Add(this.txtCost_3);
			this.Frame4.Controls.Add(this.txtCost_2);
			this.Frame4.Controls.Add(this.txtOriginalCost_2);
			this.Frame4.Controls.Add(this.txtOriginalCost_3);
			this.Frame4.Controls.Add(this.Label29);
			this.Frame4.Controls.Add(this.Label30);
			this.Frame4.Controls.Add(this.lblDivide_2);
			this.Frame4.Controls.Add(this.lblDivide_3);
			this.Frame4.Controls.Add(this.lblMultiply_2);
			this.Frame4.Controls.Add(this.lblMultiply_3);
			this.Frame4.Controls.Add(this.Label36);
			this.Frame4.Controls.Add(this.Label37);
			this.Frame4.Controls.Add(this.Label38);
			this.Frame4.Controls.Add(this.Label39);
			this.Frame4.Location = new Point(10, 282);
			this.Frame4.Margin = new Padding(4, 3, 4, 3);
			this.Frame4.Name = "Frame4";
			this.Frame4.Padding = new Padding(4, 3, 4, 3);
			this.Frame4.Size = new Size(520, 182);
			this.Frame4.TabIndex = 2;
			this.Frame4.TabStop = false;
			this.Frame4.Text = "One-Time, Nondepreciable Expenditure";
			this.Frame4.TitleFontSize = 11F;
			// 
			// txtCostIndex_4
			// 
			this.txtCostIndex_4.Enabled = false;
			this.txtCostIndex_4.Location = new Point(322, 68);
			this.txtCostIndex_4.Margin = new Padding(4, 3, 4, 3);
			this.txtCostIndex_4.MaxLength = 0;
			this.txtCostIndex_4.Name = "txtCostIndex_4";
			this.txtCostIndex_4.Size = new Size(89, 25);
			this.txtCostIndex_4.TabIndex = 6;
			this.txtCostIndex_4.Tag = "A=On-Time;";
			// 
			// txtCostIndex_5
			// 
			this.txtCostIndex_5.Enabled = false;
			this.txtCostIndex_5.Location = new Point(425, 68);
			this.txtCostIndex_5.Margin = new Padding(4, 3, 4, 3);
			this.txtCostIndex_5.MaxLength = 0;
			this.txtCostIndex_5.Name = "txtCostIndex_5";
			this.txtCostIndex_5.Size = new Size(89, 25);
			this.txtCostIndex_5.TabIndex = 7;
			this.txtCostIndex_5.Tag = "A=Delayed;";
			// 
			// txtCostIndex_6
			// 
			this.txtCostIndex_6.Enabled = false;
			this.txtCostIndex_6.Location = new Point(322, 108);
			this.txtCostIndex_6.Margin = new Padding(4, 3, 4, 3);
			this.txtCostIndex_6.MaxLength = 0;
			this.txtCostIndex_6.Name = "txtCostIndex_6";
			this.txtCostIndex_6.Size = new Size(89, 25);
			this.txtCostIndex_6.TabIndex = 11;
			this.txtCostIndex_6.Tag = "A=On-Time;";
			// 
			// txtCostIndex_7
			// 
			this.txtCostIndex_7.Enabled = false;
			this.txtCostIndex_7.Location = new Point(425, 108);
			this.txtCostIndex_7.Margin = new Padding(4, 3, 4, 3);
			this.txtCostIndex_7.MaxLength = 0;
			this.txtCostIndex_7.Name = "txtCostIndex_7";
			this.txtCostIndex_7.Size = new Size(89, 25);
			this.txtCostIndex_7.TabIndex = 12;
			this.txtCostIndex_7.Tag = "A=Delayed;";
			// 
			// txtCost_3
			// 
			this.txtCost_3.Location = new Point(425, 148);
			this.txtCost_3.Margin = new Padding(4, 3, 4, 3);
			this.txtCost_3.Name = "txtCost_3";
			this.txtCost_3.Size = new Size(89, 25);
			this.txtCost_3.TabIndex = 17;
			this.txtCost_3.Tag = "F=OT_CS_DL_Cost;A=Delayed;";
			// 
			// txtCost_2
			// 
			this.txtCost_2.Location = new Point(322, 148);
			this.txtCost_2.Margin = new Padding(4, 3, 4, 3);
			this.txtCost_2.Name = "txtCost_2";
			this.txtCost_2.Size = new Size(89, 25);
			this.txtCost_2.TabIndex = 16;
			this.txtCost_2.Tag = "F=OT_CS_OT_Cost;A=On-Time;";
			// 
			// txtOriginalCost_2
			// 
			this.txtOriginalCost_2.Enabled = false;
			this.txtOriginalCost_2.Location = new Point(322, 25);
			this.txtOriginalCost_2.Margin = new Padding(4, 3, 4, 3);
			this.txtOriginalCost_2.Name = "txtOriginalCost_2";
			this.txtOriginalCost_2.Size = new Size(89, 25);
			this.txtOriginalCost_2.TabIndex = 1;
			this.txtOriginalCost_2.Tag = "A=On-Time;";
			// 
			// txtOriginalCost_3
			// 
			this.txtOriginalCost_3.Enabled = false;
			this.txtOriginalCost_3.Location = new Point(425, 25);
			this.txtOriginalCost_3.Margin = new Padding(4, 3, 4, 3);
			this.txtOriginalCost_3.Name = "txtOriginalCost_3";
			this.txtOriginalCost_3.Size = new Size(89, 25);
			this.txtOriginalCost_3.TabIndex = 2;
			this.txtOriginalCost_3.Tag = "A=Delayed;";
			// 
			// Label29
			// 
			this.Label29.AutoSize = true;
			this.Label29.Location = new Point(174, 28);
			this.Label29.Margin = new Padding(4, 0, 4, 0);
			this.Label29.Name = "Label29";
			this.Label29.Size = new Size(147, 18);
			this.Label29.TabIndex = 0;
			this.Label29.Text = "Original Cost Estimate:";
			// 
			// Label30
			// 
			this.Label30.AutoSize = true;
			this.Label30.Location = new Point(176, 151);
			this.Label30.Margin = new Padding(4, 0, 4, 0);
			this.Label30.Name = "Label30";
			this.Label30.Size = new Size(145, 18);
			this.Label30.TabIndex = 15;
			this.Label30.Text = "Specific Cost Estimate:";
			// 
			// lblDivide_2
			// 
			this.lblDivide_2.AutoSize = true;
			this.lblDivide_2.Location = new Point(359, 50);
			this.lblDivide_2.Margin = new Padding(4, 0, 4, 0);
			this.lblDivide_2.Name = "lblDivide_2";
			this.lblDivide_2.Size = new Size(14, 18);
			this.lblDivide_2.TabIndex = 3;
			this.lblDivide_2.Text = "/";
			// 
			// lblDivide_3
			// 
			this.lblDivide_3.Location = new Point(462, 50);
			this.lblDivide_3.Margin = new Padding(4, 0, 4, 0);
			this.lblDivide_3.Name = "lblDivide_3";
			this.lblDivide_3.Size = new Size(14, 15);
			this.lblDivide_3.TabIndex = 4;
			this.lblDivide_3.Text = "/";
			// 
			// lblMultiply_2
			// 
			this.lblMultiply_2.Location = new Point(360, 93);
			this.lblMultiply_2.Margin = new Padding(4, 0, 4, 0);
			this.lblMultiply_2.Name = "lblMultiply_2";
			this.lblMultiply_2.Size = new Size(13, 15);
			this.lblMultiply_2.TabIndex = 8;
			this.lblMultiply_2.Text = "*";
			// 
			// lblMultiply_3
			// 
			this.lblMultiply_3.Location = new Point(463, 93);
			this.lblMultiply_3.Margin = new Padding(4, 0, 4, 0);
			this.lblMultiply_3.Name = "lblMultiply_3";
			this.lblMultiply_3.Size = new Size(13, 15);
			this.lblMultiply_3.TabIndex = 9;
			this.lblMultiply_3.Text = "*";
			// 
			// Label36
			// 
			this.Label36.Location = new Point(359, 133);
			this.Label36.Margin = new Padding(4, 0, 4, 0);
			this.Label36.Name = "Label36";
			this.Label36.Size = new Size(15, 15);
			this.Label36.TabIndex = 13;
			this.Label36.Text = "=";
			// 
			// Label37
			// 
			this.Label37.Location = new Point(461, 133);
			this.Label37.Margin = new Padding(4, 0, 4, 0);
			this.Label37.Name = "Label37";
			this.Label37.Size = new Size(15, 15);
			this.Label37.TabIndex = 14;
			this.Label37.Text = "=";
			// 
			// Label38
			// 
			this.Label38.AutoSize = true;
			this.Label38.Location = new Point(4, 71);
			this.Label38.Margin = new Padding(4, 0, 4, 0);
			this.Label38.Name = "Label38";
			this.Label38.Size = new Size(317, 18);
			this.Label38.TabIndex = 5;
			this.Label38.Text = "Cost Index Value as of Original Cost Estimate Date:";
			// 
			// Label39
			// 
			this.Label39.AutoSize = true;
			this.Label39.Location = new Point(6, 111);
			this.Label39.Margin = new Padding(4, 0, 4, 0);
			this.Label39.Name = "Label39";
			this.Label39.Size = new Size(315, 18);
			this.Label39.TabIndex = 10;
			this.Label39.Text = "Cost Index Value as of Specific Cost Estimate Date:";
			// 
			// Frame3
			// 
			this.Frame3.Controls.Add(this.txtCostIndex_0);
			this.Frame3.Controls.Add(this.txtCostIndex_1);
			this.Frame3.Controls.Add(this.txtCostIndex_2);
			this.Frame3.Controls.Add(this.txtCostIndex_3);
			this.Frame3.Controls.Add(this.txtCost_1);
			this.Frame3.Controls.Add(this.txtCost_0);
			this.Frame3.Controls.Add(this.txtOriginalCost_0);
			this.Frame3.Controls.Add(this.txtOriginalCost_1);
			this.Frame3.Controls.Add(this.Label14);
			this.Frame3.Controls.Add(this.Label15);
			this.Frame3.Controls.Add(this.lblDivide_0);
			this.Frame3.Controls.Add(this.lblDivide_1);
			this.Frame3.Controls.Add(this.lblMultiply_0);
			this.Frame3.Controls.Add(this.lblMultiply_1);
			this.Frame3.Controls.Add(this.Label23);
			this.Frame3.Controls.Add(this.Label24);
			this.Frame3.Controls.Add(this.Label27);
			this.Frame3.Controls.Add(this.Label28);
			this.Frame3.Location = new Point(10, 98);
			this.Frame3.Margin = new Padding(4, 3, 4, 3);
			this.Frame3.Name = "Frame3";
			this.Frame3.Padding = new Padding(4, 3, 4, 3);
			this.Frame3.Size = new Size(520, 178);
			this.Frame3.TabIndex = 1;
			this.Frame3.TabStop = false;
			this.Frame3.Text = "Capital Investment";
			this.Frame3.TitleFontSize = 11F;
			// 
			// txtCostIndex_0
			// 
			this.txtCostIndex_0.Enabled = false;
			this.txtCostIndex_0.Location = new Point(322, 61);
			this.txtCostIndex_0.Margin = new Padding(4, 3, 4, 3);
			this.txtCostIndex_0.MaxLength = 0;
			this.txtCostIndex_0.Name = "txtCostIndex_0";
			this.txtCostIndex_0.Size = new Size(89, 25);
			this.txtCostIndex_0.TabIndex = 6;
			this.txtCostIndex_0.Tag = "A=On-Time;";
			// 
			// txtCostIndex_1
			// 
			this.txtCostIndex_1.Enabled = false;
			this.txtCostIndex_1.Location = new Point(425, 61);
			this.txtCostIndex_1.Margin = new Padding(4, 3, 4, 3);
			this.txtCostIndex_1.MaxLength = 0;
			this.txtCostIndex_1.Name = "txtCostIndex_1";
			this.txtCostIndex_1.Size = new Size(89, 25);
			this.txtCostIndex_1.TabIndex = 7;
			this.txtCostIndex_1.Tag = "A=Delayed;";
			// 
			// txtCostIndex_2
			// 
			this.txtCostIndex_2.Enabled = false;
			this.txtCostIndex_2.Location = new Point(322, 101);
			this.txtCostIndex_2.Margin = new Padding(4, 3, 4, 3);
			this.txtCostIndex_2.MaxLength = 0;
			this.txtCostIndex_2.Name = "txtCostIndex_2";
			this.txtCostIndex_2.Size = new Size(89, 25);
			this.txtCostIndex_2.TabIndex = 11;
			this.txtCostIndex_2.Tag = "A=On-Time;";
			// 
			// txtCostIndex_3
			// 
			this.txtCostIndex_3.Enabled = false;
			this.txtCostIndex_3.Location = new Point(425, 101);
			this.txtCostIndex_3.Margin = new Padding(4, 3, 4, 3);
			this.txtCostIndex_3.MaxLength = 0;
			this.txtCostIndex_3.Name = "txtCostIndex_3";
			this.txtCostIndex_3.Size = new Size(89, 25);
			this.txtCostIndex_3.TabIndex = 12;
			this.txtCostIndex_3.Tag = "A=Delayed;";
			// 
			// txtCost_1
			// 
			this.txtCost_1.Location = new Point(425, 141);
			this.txtCost_1.Margin = new Padding(4, 3, 4, 3);
			this.txtCost_1.Name = "txtCost_1";
			this.txtCost_1.Size = new Size(89, 25);
			this.txtCost_1.TabIndex = 17;
			this.txtCost_1.Tag = "F=CI_CS_DL_Cost;A=Delayed;";
			// 
			// txtCost_0
			// 
			this.txtCost_0.Location = new Point(322, 141);
			this.txtCost_0.Margin = new Padding(4, 3, 4, 3);
			this.txtCost_0.Name = "txtCost_0";
			this.txtCost_0.Size = new Size(89, 25);
			this.txtCost_0.TabIndex = 16;
			this.txtCost_0.Tag = "F=CI_CS_OT_Cost;A=On-Time;";
			// 
			// txtOriginalCost_0
			// 
			this.txtOriginalCost_0.Enabled = false;
			this.txtOriginalCost_0.Location = new Point(322, 21);
			this.txtOriginalCost_0.Margin = new Padding(4, 3, 4, 3);
			this.txtOriginalCost_0.Name = "txtOriginalCost_0";
			this.txtOriginalCost_0.Size = new Size(89, 25);
			this.txtOriginalCost_0.TabIndex = 1;
			this.txtOriginalCost_0.Tag = "A=On-Time;";
			// 
			// txtOriginalCost_1
			// 
			this.txtOriginalCost_1.Enabled = false;
			this.txtOriginalCost_1.Location = new Point(425, 21);
			this.txtOriginalCost_1.Margin = new Padding(4, 3, 4, 3);
			this.txtOriginalCost_1.Name = "txtOriginalCost_1";
			this.txtOriginalCost_1.Size = new Size(89, 25);
			this.txtOriginalCost_1.TabIndex = 2;
			this.txtOriginalCost_1.Tag = "A=Delayed;";
			// 
			// Label14
			// 
			this.Label14.AutoSize = true;
			this.Label14.Location = new Point(174, 24);
			this.Label14.Margin = new Padding(4, 0, 4, 0);
			this.Label14.Name = "Label14";
			this.Label14.Size = new Size(147, 18);
			this.Label14.TabIndex = 0;
			this.Label14.Text = "Original Cost Estimate:";
			// 
			// Label15
			// 
			this.Label15.AutoSize = true;
			this.Label15.Location = new Point(176, 144);
			this.Label15.Margin = new Padding(4, 0, 4, 0);
			this.Label15.Name = "Label15";
			this.Label15.Size = new Size(145, 18);
			this.Label15.TabIndex = 15;
			this.Label15.Text = "Specific Cost Estimate:";
			// 
			// lblDivide_0
			// 
			this.lblDivide_0.Location = new Point(359, 46);
			this.lblDivide_0.Margin = new Padding(4, 0, 4, 0);
			this.lblDivide_0.Name = "lblDivide_0";
			this.lblDivide_0.Size = new Size(14, 15);
			this.lblDivide_0.TabIndex = 3;
			this.lblDivide_0.Text = "/";
			// 
			// lblDivide_1
			// 
			this.lblDivide_1.Location = new Point(462, 46);
			this.lblDivide_1.Margin = new Padding(4, 0, 4, 0);
			this.lblDivide_1.Name = "lblDivide_1";
			this.lblDivide_1.Size = new Size(14, 15);
			this.lblDivide_1.TabIndex = 4;
			this.lblDivide_1.Text = "/";
			// 
			// lblMultiply_0
			// 
			this.lblMultiply_0.Location = new Point(360, 86);
			this.lblMultiply_0.Margin = new Padding(4, 0, 4, 0);
			this.lblMultiply_0.Name = "lblMultiply_0";
			this.lblMultiply_0.Size = new Size(13, 15);
			this.lblMultiply_0.TabIndex = 8;
			this.lblMultiply_0.Text = "*";
			// 
			// lblMultiply_1
			// 
			this.lblMultiply_1.Location = new Point(463, 86);
			this.lblMultiply_1.Margin = new Padding(4, 0, 4, 0);
			this.lblMultiply_1.Name = "lblMultiply_1";
			this.lblMultiply_1.Size = new Size(13, 15);
			this.lblMultiply_1.TabIndex = 9;
			this.lblMultiply_1.Text = "*";
			// 
			// Label23
			// 
			this.Label23.Location = new Point(359, 126);
			this.Label23.Margin = new Padding(4, 0, 4, 0);
			this.Label23.Name = "Label23";
			this.Label23.Size = new Size(15, 15);
			this.Label23.TabIndex = 13;
			this.Label23.Text = "=";
			// 
			// Label24
			// 
			this.Label24.Location = new Point(462, 126);
			this.Label24.Margin = new Padding(4, 0, 4, 0);
			this.Label24.Name = "Label24";
			this.Label24.Size = new Size(15, 15);
			this.Label24.TabIndex = 14;
			this.Label24.Text = "=";
			// 
			// Label27
			// 
			this.Label27.AutoSize = true;
			this.Label27.Location = new Point(4, 64);
			this.Label27.Margin = new Padding(4, 0, 4, 0);
			this.Label27.Name = "Label27";
			this.Label27.Size = new Size(317, 18);
			this.Label27.TabIndex = 5;
			this.Label27.Text = "Cost Index Value as of Original Cost Estimate Date:";
			// 
			// Label28
			// 
			this.Label28.AutoSize = true;
			this.Label28.Location = new Point(6, 104);
			this.Label28.Margin = new Padding(4, 0, 4, 0);
			this.Label28.Name = "Label28";
			this.Label28.Size = new Size(315, 18);
			this.Label28.TabIndex = 10;
			this.Label28.Text = "Cost Index Value as of Specific Cost Estimate Date:";
			// 
			// cmdOK
			// 
			this.cmdOK.BackColor = Color.FromArgb(40, 160, 203);
			this.cmdOK.FlatStyle = FlatStyle.Flat;
			this.cmdOK.Font = new Font("Segoe UI", 9F, FontStyle.Bold);
			this.cmdOK.ForeColor = Color.White;
			this.cmdOK.Location = new Point(367, 470);
			this.cmdOK.Margin = new Padding(4, 3, 4, 3);
			this.cmdOK.Name = "cmdOK";
			this.cmdOK.Size = new Size(76, 25);
			this.cmdOK.TabIndex = 1;
			this.cmdOK.Text = "OK";
			this.cmdOK.UseVisualStyleBackColor = false;
			// 
			// cmdCancel
			// 
			this.cmdCancel.BackColor = Color.FromArgb(40, 160, 203);
			this.cmdCancel.DialogResult = DialogResult.Cancel;
			this.cmdCancel.FlatStyle = FlatStyle.Flat;
			this.cmdCancel.Font = new Font("Segoe UI", 9F, FontStyle.Bold);
			this.cmdCancel.ForeColor = Color.White;
			this.cmdCancel.Location = new Point(451, 470);
			this.cmdCancel.Margin = new Padding(4, 3, 4, 3);
			this.cmdCancel.Name = "cmdCancel";
			this.cmdCancel.Size = new Size(76, 25);
			this.cmdCancel.TabIndex = 2;
			this.cmdCancel.Text = "CANCEL";
			this.cmdCancel.UseVisualStyleBackColor = false;
			// 
			// frmSpecific
			// 
			this.AutoScaleMode = AutoScaleMode.Inherit;
			this.ClientSize = new Size(546, 503);
			this.Controls.Add(this.Frame1);
			this.Controls.Add(this.Frame4);
			this.Controls.Add(this.Frame3);
			this.Controls.Add(this.cmdOK);
			this.Controls.Add(this.cmdCancel);
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.Margin = new Padding(4, 3, 4, 3);
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "frmSpecific";
			this.Frame1.ResumeLayout(false);
			this.Frame1.PerformLayout();
			this.Frame4.ResumeLayout(false);
			this.Frame4.PerformLayout();
			this.Frame3.ResumeLayout(false);
			this.Frame3.PerformLayout();
			this.ResumeLayout(false);
		}
	}
}
