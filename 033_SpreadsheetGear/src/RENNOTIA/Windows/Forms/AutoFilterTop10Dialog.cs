/*
 * A dialog for a top-or-bottom filter criterion. Two radio pairs choose Top or Bottom and Items or
 * Percent, and a numeric box holds a whole number from 1 to 500, starting at 10. OK and Filter
 * both go through the inherited CommitEntry, which runs SetEx inside a validation bracket. OK then
 * closes the form, while Filter leaves it open for another entry. Close and Escape close it
 * without committing anything. The window's position is bound two-way to a saved user setting, so
 * the form reopens where it was last left.
 */
using System;
using System.Windows.Forms;
using SpreadsheetGear;

namespace RENNOTIA.Windows.Forms
{
	internal class AutoFilterTop10Dialog : Dialog
	{
		private CriteriaValidator _validatorCriteria;
		/// <summary>
		/// Base Form_Shown focuses this control, so the number box gets focus as soon as the dialog
		/// appears.
		/// </summary>
		internal override Control FocusControl {get {return numericUpDownCriteria;}}
		#region Constructors
		internal AutoFilterTop10Dialog(IWorkbookSet workbookSet) : base(workbookSet)
		{
			InitializeComponent();
			// This must run after InitializeComponent, because the validator wraps the numeric
			// control. Its 1 to 500 integer range matches the control's own Minimum and Maximum.
			_validatorCriteria = CreateCriteriaValidator(numericUpDownCriteria, CriteriaMode.Integer, 1, 500);
		}
		#endregion
		#region Private Properties
		private bool IsCheckedBottom {get{return radioButtonBottom.Checked;} set{radioButtonBottom.Checked=value;}}
		private bool IsCheckedItems {get{return radioButtonItems.Checked;} set{radioButtonItems.Checked=value;}}
		private bool IsCheckedPercent {get{return radioButtonPercent.Checked;} set{radioButtonPercent.Checked=value;}}
		private bool IsCheckedTop {get{return radioButtonTop.Checked;} set{radioButtonTop.Checked=value;}}
		/// <summary>
		/// Reads and writes go through the validator, not through the NumericUpDown's Value. The
		/// setter passes the number as text, so 25 is written as "25".
		/// </summary>
		private int CriteriaValue {get{return _validatorCriteria.GetIntValue();} set{_validatorCriteria.SetText(value.ToString());}}
		#endregion
		#region Event Handlers
		/// <summary>
		/// OK commits and then closes. If SetEx throws, CommitEntry reports the error and Close is
		/// never reached, so the dialog stays open.
		/// </summary>
		private void OK_Click(object sender, EventArgs e) { CommitEntry(sender, true); }
		private void Filter_Click(object sender, EventArgs e) { CommitEntry(sender, false); }
		private void Close_Click(object sender, EventArgs e) { Close(); }
		#endregion
#region Designer Generated Code
protected override void Dispose(bool disposing)
{
	if(disposing && (components != null))
	{
		components.Dispose();
	}
	base.Dispose(disposing);
}
private void InitializeComponent()
{
	this.tableLayoutPanelMain = new System.Windows.Forms.TableLayoutPanel();
	this.lineLabelCriteria = new LineLabel();
	this.tableLayoutPanelButtons = new System.Windows.Forms.TableLayoutPanel();
	this.buttonFilter = new System.Windows.Forms.Button();
	this.buttonOK = new System.Windows.Forms.Button();
	this.buttonClose = new System.Windows.Forms.Button();
	this.tableLayoutPanelCriteria = new System.Windows.Forms.TableLayoutPanel();
	this.tableLayoutPanelTopBottom = new System.Windows.Forms.TableLayoutPanel();
	this.radioButtonTop = new System.Windows.Forms.RadioButton();
	this.radioButtonBottom = new System.Windows.Forms.RadioButton();
	this.numericUpDownCriteria = new System.Windows.Forms.NumericUpDown();
	this.tableLayoutPanelItemsPercent = new System.Windows.Forms.TableLayoutPanel();
	this.radioButtonItems = new System.Windows.Forms.RadioButton();
	this.radioButtonPercent = new System.Windows.Forms.RadioButton();
	this.tableLayoutPanelMain.SuspendLayout();
	this.tableLayoutPanelButtons.SuspendLayout();
	this.tableLayoutPanelCriteria.SuspendLayout();
	this.tableLayoutPanelTopBottom.SuspendLayout();
	((System.ComponentModel.ISupportInitialize)(this.numericUpDownCriteria)).BeginInit();
	this.tableLayoutPanelItemsPercent.SuspendLayout();
	this.SuspendLayout();
	// 
	// tableLayoutPanelMain
	// 
	this.tableLayoutPanelMain.AutoSize = true;
	this.tableLayoutPanelMain.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
	this.tableLayoutPanelMain.ColumnCount = 1;
	this.tableLayoutPanelMain.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
	this.tableLayoutPanelMain.Controls.Add(this.lineLabelCriteria, 0, 0);
	this.tableLayoutPanelMain.Controls.Add(this.tableLayoutPanelButtons, 0, 3);
	this.tableLayoutPanelMain.Controls.Add(this.tableLayoutPanelCriteria, 0, 1);
	this.tableLayoutPanelMain.Location = new System.Drawing.Point(10, 10);
	this.tableLayoutPanelMain.Margin = new System.Windows.Forms.Padding(0);
	this.tableLayoutPanelMain.Name = "tableLayoutPanelMain";
	this.tableLayoutPanelMain.RowCount = 4;
	this.tableLayoutPanelMain.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
	this.tableLayoutPanelMain.RowStyles.Add(new System.Windows.Forms.RowStyle());
	this.tableLayoutPanelMain.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 10F));
	this.tableLayoutPanelMain.RowStyles.Add(new System.Windows.Forms.RowStyle());
	this.tableLayoutPanelMain.Size = new System.Drawing.Size(256, 123);
	this.tableLayoutPanelMain.TabIndex = 0;
	// 
	// lineLabelCriteria
	// 
	this.lineLabelCriteria.Dock = System.Windows.Forms.DockStyle.Top;
	this.lineLabelCriteria.Location = new System.Drawing.Point(3, 3);
	this.lineLabelCriteria.Name = "lineLabelCriteria";
	this.lineLabelCriteria.Size = new System.Drawing.Size(250, 15);
	this.lineLabelCriteria.TabIndex = 0;
	this.lineLabelCriteria.Text = "Criteria";
	// 
	// tableLayoutPanelButtons
	// 
	this.tableLayoutPanelButtons.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
	this.tableLayoutPanelButtons.AutoSize = true;
	this.tableLayoutPanelButtons.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
	this.tableLayoutPanelButtons.ColumnCount = 3;
	this.tableLayoutPanelButtons.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
	this.tableLayoutPanelButtons.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
	this.tableLayoutPanelButtons.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
	this.tableLayoutPanelButtons.Controls.Add(this.buttonFilter, 0, 0);
	this.tableLayoutPanelButtons.Controls.Add(this.buttonOK, 0, 0);
	this.tableLayoutPanelButtons.Controls.Add(this.buttonClose, 2, 0);
	this.tableLayoutPanelButtons.Location = new System.Drawing.Point(13, 91);
	this.tableLayoutPanelButtons.Margin = new System.Windows.Forms.Padding(3, 3, 0, 3);
	this.tableLayoutPanelButtons.Name = "tableLayoutPanelButtons";
	this.tableLayoutPanelButtons.RowCount = 1;
	this.tableLayoutPanelButtons.RowStyles.Add(new System.Windows.Forms.RowStyle());
	this.tableLayoutPanelButtons.Size = new System.Drawing.Size(243, 29);
	this.tableLayoutPanelButtons.TabIndex = 2;
	// 
	// buttonFilter
	// 
	this.buttonFilter.AutoSize = true;
	this.buttonFilter.Location = new System.Drawing.Point(84, 3);
	this.buttonFilter.MinimumSize = new System.Drawing.Size(75, 0);
	this.buttonFilter.Name = "buttonFilter";
	this.buttonFilter.Size = new System.Drawing.Size(75, 23);
	this.buttonFilter.TabIndex = 1;
	this.buttonFilter.Text = "&Filter";
	this.buttonFilter.UseVisualStyleBackColor = true;
	this.buttonFilter.Click += new System.EventHandler(this.Filter_Click);
	// 
	// buttonOK
	// 
	this.buttonOK.AutoSize = true;
	this.buttonOK.Location = new System.Drawing.Point(3, 3);
	this.buttonOK.MinimumSize = new System.Drawing.Size(75, 0);
	this.buttonOK.Name = "buttonOK";
	this.buttonOK.Size = new System.Drawing.Size(75, 23);
	this.buttonOK.TabIndex = 0;
	this.buttonOK.Text = "OK";
	this.buttonOK.UseVisualStyleBackColor = true;
	this.buttonOK.Click += new System.EventHandler(this.OK_Click);
	// 
	// buttonClose
	// 
	this.buttonClose.AutoSize = true;
	this.buttonClose.DialogResult = System.Windows.Forms.DialogResult.Cancel;
	this.buttonClose.Location = new System.Drawing.Point(165, 3);
	this.buttonClose.MinimumSize = new System.Drawing.Size(75, 0);
	this.buttonClose.Name = "buttonClose";
	this.buttonClose.Size = new System.Drawing.Size(75, 23);
	this.buttonClose.TabIndex = 2;
	this.buttonClose.Text = "Close";
	this.buttonClose.UseVisualStyleBackColor = true;
	this.buttonClose.Click += new System.EventHandler(this.Close_Click);
	// 
	// tableLayoutPanelCriteria
	// 
	this.tableLayoutPanelCriteria.AutoSize = true;
	this.tableLayoutPanelCriteria.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
	this.tableLayoutPanelCriteria.ColumnCount = 5;
	this.tableLayoutPanelCriteria.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
	this.tableLayoutPanelCriteria.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 15F));
	this.tableLayoutPanelCriteria.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
	this.tableLayoutPanelCriteria.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 15F));
	this.tableLayoutPanelCriteria.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
	this.tableLayoutPanelCriteria.Controls.Add(this.tableLayoutPanelTopBottom, 0, 0);
	this.tableLayoutPanelCriteria.Controls.Add(this.numericUpDownCriteria, 2, 0);
	this.tableLayoutPanelCriteria.Controls.Add(this.tableLayoutPanelItemsPercent, 4, 0);
	this.tableLayoutPanelCriteria.Location = new System.Drawing.Point(3, 23);
	this.tableLayoutPanelCriteria.Name = "tableLayoutPanelCriteria";
	this.tableLayoutPanelCriteria.RowCount = 1;
	this.tableLayoutPanelCriteria.RowStyles.Add(new System.Windows.Forms.RowStyle());
	this.tableLayoutPanelCriteria.Size = new System.Drawing.Size(250, 52);
	this.tableLayoutPanelCriteria.TabIndex = 1;
	// 
	// tableLayoutPanelTopBottom
	// 
	this.tableLayoutPanelTopBottom.AutoSize = true;
	this.tableLayoutPanelTopBottom.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
	this.tableLayoutPanelTopBottom.ColumnCount = 1;
	this.tableLayoutPanelTopBottom.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
	this.tableLayoutPanelTopBottom.Controls.Add(this.radioButtonTop, 0, 0);
	this.tableLayoutPanelTopBottom.Controls.Add(this.radioButtonBottom, 0, 1);
	this.tableLayoutPanelTopBottom.Location = new System.Drawing.Point(3, 3);
	this.tableLayoutPanelTopBottom.Name = "tableLayoutPanelTopBottom";
	this.tableLayoutPanelTopBottom.RowCount = 2;
	this.tableLayoutPanelTopBottom.RowStyles.Add(new System.Windows.Forms.RowStyle());
	this.tableLayoutPanelTopBottom.RowStyles.Add(new System.Windows.Forms.RowStyle());
	this.tableLayoutPanelTopBottom.Size = new System.Drawing.Size(64, 46);
	this.tableLayoutPanelTopBottom.TabIndex = 0;
	// 
	// radioButtonTop
	// 
	this.radioButtonTop.AutoSize = true;
	this.radioButtonTop.Location = new System.Drawing.Point(3, 3);
	this.radioButtonTop.Name = "radioButtonTop";
	this.radioButtonTop.Size = new System.Drawing.Size(44, 17);
	this.radioButtonTop.TabIndex = 0;
	this.radioButtonTop.TabStop = true;
	this.radioButtonTop.Text = "&Top";
	this.radioButtonTop.UseVisualStyleBackColor = true;
	// 
	// radioButtonBottom
	// 
	this.radioButtonBottom.AutoSize = true;
	this.radioButtonBottom.Location = new System.Drawing.Point(3, 26);
	this.radioButtonBottom.Name = "radioButtonBottom";
	this.radioButtonBottom.Size = new System.Drawing.Size(58, 17);
	this.radioButtonBottom.TabIndex = 1;
	this.radioButtonBottom.TabStop = true;
	this.radioButtonBottom.Text = "&Bottom";
	this.radioButtonBottom.UseVisualStyleBackColor = true;
	// 
	// numericUpDownCriteria
	// 
	this.numericUpDownCriteria.Location = new System.Drawing.Point(88, 6);
	this.numericUpDownCriteria.Margin = new System.Windows.Forms.Padding(3, 6, 3, 3);
	this.numericUpDownCriteria.Maximum = new decimal(new int[] {
            500,
            0,
            0,
            0});
	this.numericUpDownCriteria.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
	this.numericUpDownCriteria.Name = "numericUpDownCriteria";
	this.numericUpDownCriteria.Size = new System.Drawing.Size(70, 20);
	this.numericUpDownCriteria.TabIndex = 1;
	this.numericUpDownCriteria.Value = new decimal(new int[] {
            10,
            0,
            0,
            0});
	// 
	// tableLayoutPanelItemsPercent
	// 
	this.tableLayoutPanelItemsPercent.AutoSize = true;
	this.tableLayoutPanelItemsPercent.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
	this.tableLayoutPanelItemsPercent.ColumnCount = 1;
	this.tableLayoutPanelItemsPercent.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
	this.tableLayoutPanelItemsPercent.Controls.Add(this.radioButtonItems, 0, 0);
	this.tableLayoutPanelItemsPercent.Controls.Add(this.radioButtonPercent, 0, 1);
	this.tableLayoutPanelItemsPercent.Location = new System.Drawing.Point(179, 3);
	this.tableLayoutPanelItemsPercent.Name = "tableLayoutPanelItemsPercent";
	this.tableLayoutPanelItemsPercent.RowCount = 2;
	this.tableLayoutPanelItemsPercent.RowStyles.Add(new System.Windows.Forms.RowStyle());
	this.tableLayoutPanelItemsPercent.RowStyles.Add(new System.Windows.Forms.RowStyle());
	this.tableLayoutPanelItemsPercent.Size = new System.Drawing.Size(68, 46);
	this.tableLayoutPanelItemsPercent.TabIndex = 2;
	// 
	// radioButtonItems
	// 
	this.radioButtonItems.AutoSize = true;
	this.radioButtonItems.Location = new System.Drawing.Point(3, 3);
	this.radioButtonItems.Name = "radioButtonItems";
	this.radioButtonItems.Size = new System.Drawing.Size(50, 17);
	this.radioButtonItems.TabIndex = 0;
	this.radioButtonItems.TabStop = true;
	this.radioButtonItems.Text = "&Items";
	this.radioButtonItems.UseVisualStyleBackColor = true;
	// 
	// radioButtonPercent
	// 
	this.radioButtonPercent.AutoSize = true;
	this.radioButtonPercent.Location = new System.Drawing.Point(3, 26);
	this.radioButtonPercent.Name = "radioButtonPercent";
	this.radioButtonPercent.Size = new System.Drawing.Size(62, 17);
	this.radioButtonPercent.TabIndex = 1;
	this.radioButtonPercent.TabStop = true;
	this.radioButtonPercent.Text = "&Percent";
	this.radioButtonPercent.UseVisualStyleBackColor = true;
	// 
	// AutoFilterTop10Dialog
	// 
	this.AcceptButton = this.buttonOK;
	this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
	this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
	this.AutoSize = true;
	this.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
	this.CancelButton = this.buttonClose;
	this.ClientSize = new System.Drawing.Size(292, 175);
	this.Controls.Add(this.tableLayoutPanelMain);
	this.DataBindings.Add(new System.Windows.Forms.Binding("Location", global::SpreadsheetGear.Windows.Forms.Properties.Settings.Default, "AutoFilterTop10DialogLocation", true, System.Windows.Forms.DataSourceUpdateMode.OnPropertyChanged));
	this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
	this.Location = global::SpreadsheetGear.Windows.Forms.Properties.Settings.Default.AutoFilterTop10DialogLocation;
	this.MaximizeBox = false;
	this.MinimizeBox = false;
	this.Name = "AutoFilterTop10Dialog";
	this.Padding = new System.Windows.Forms.Padding(10);
	this.ShowIcon = false;
	this.ShowInTaskbar = false;
	this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
	this.Text = "Top 10 Filter";
	this.tableLayoutPanelMain.ResumeLayout(false);
	this.tableLayoutPanelMain.PerformLayout();
	this.tableLayoutPanelButtons.ResumeLayout(false);
	this.tableLayoutPanelButtons.PerformLayout();
	this.tableLayoutPanelCriteria.ResumeLayout(false);
	this.tableLayoutPanelCriteria.PerformLayout();
	this.tableLayoutPanelTopBottom.ResumeLayout(false);
	this.tableLayoutPanelTopBottom.PerformLayout();
	((System.ComponentModel.ISupportInitialize)(this.numericUpDownCriteria)).EndInit();
	this.tableLayoutPanelItemsPercent.ResumeLayout(false);
	this.tableLayoutPanelItemsPercent.PerformLayout();
	this.ResumeLayout(false);
	this.PerformLayout();

}
private System.ComponentModel.IContainer components;
private System.Windows.Forms.TableLayoutPanel tableLayoutPanelMain;
private System.Windows.Forms.TableLayoutPanel tableLayoutPanelButtons;
private System.Windows.Forms.Button buttonClose;
private System.Windows.Forms.Button buttonFilter;
private LineLabel lineLabelCriteria;
private System.Windows.Forms.TableLayoutPanel tableLayoutPanelCriteria;
private System.Windows.Forms.Button buttonOK;
private System.Windows.Forms.RadioButton radioButtonTop;
private System.Windows.Forms.RadioButton radioButtonBottom;
private System.Windows.Forms.NumericUpDown numericUpDownCriteria;
private System.Windows.Forms.RadioButton radioButtonItems;
private System.Windows.Forms.RadioButton radioButtonPercent;
private System.Windows.Forms.TableLayoutPanel tableLayoutPanelTopBottom;
private System.Windows.Forms.TableLayoutPanel tableLayoutPanelItemsPercent;
#endregion
	}
}
