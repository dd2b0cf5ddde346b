/*
 * A WinForms panel that edits one entry of the sort-key list, chosen by the index given to Bind.
 * LoadSettings rebuilds the list of candidate columns or rows from the settings range and
 * orientation. It then selects the key's stored position and checks the matching order and
 * data-option buttons. SaveSettings writes the selection and buttons back to the key and passes
 * the settings to the host's sort document. The key's Key value is an offset into the listed
 * items, where 0 is the first column or row of the range.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Forms;
using SpreadsheetGear;

#pragma warning disable 1572, 1573, 1574

internal partial class PanelSortKey : PanelBase
{
	/// <summary>
	/// Zero-based position in GetSortKeys; the label shows it plus one.
	/// </summary>
	private int keyIndex;

	/// <summary>
	/// Caps the list length: a range 5000 columns wide lists only 2000 of them, since colLast
	/// becomes colFirst + 1999.
	/// </summary>
	private const int MaxKeys = 2000;

	private System.ComponentModel.IContainer components = null;

	private System.Windows.Forms.TableLayoutPanel tableLayoutPanelMain;

	private System.Windows.Forms.TableLayoutPanel tableLayoutPanelOrder;

	private LineLabel lineLabelOrder;

	private System.Windows.Forms.RadioButton radioButtonOrderAscending;

	private System.Windows.Forms.RadioButton radioButtonOrderDescending;

	private System.Windows.Forms.TableLayoutPanel tableLayoutPanelDataOption;

	private System.Windows.Forms.RadioButton radioButtonDataOptionNormal;

	private System.Windows.Forms.RadioButton radioButtonDataOptionTextAsNumbers;

	private LineLabel lineLabelDataOption;
	
	private Label labelKey;
	
	private System.Windows.Forms.ListBox listBoxKey;
	
	public PanelSortKey()
		: this(null)
	{
	}	

	internal PanelSortKey(ParentHost host)
		: base(host)
	{
		this.InitializeComponent();
	}

	internal void Bind(ISortSettings settings, int index)
	{
		this.sortSettings = settings;
		this.keyIndex = index;
		// Index 0 gives "Key &1:"; the ampersand makes the digit the label's mnemonic.
		this.labelKey.Text = "Key &" + (this.keyIndex + 1) + ":";
		base.RefreshPanel();
	}

	internal override void UpdateEnabledState()
	{
		this.Enabled = this.GetWorkbookView().HasActiveSheet();
	}

	internal override void LoadSettings()
	{
		// The list is rebuilt first so Items.Count matches the current range and orientation
		// before the stored key is checked against it.
		this._refreshKeys();

		SortKey sortKey = this.CurrentSortKey;
		
		// A stale key past the end, for example Key 5 after the range shrank to 3 columns, is
		// reset to 0.
		if (listBoxKey.Items.Count <= sortKey.Key)
			sortKey.Key = 0;
			
		// Changing SelectedIndex raises SelectedIndexChanged, which reaches _onListBoxKeyChanged.
		listBoxKey.SelectedIndex = sortKey.Key;
		
		switch (sortKey.Order)
		{
			case SpreadsheetGear.SortOrder.Ascending:
				this.radioButtonOrderAscending.Checked = true;
				break;
			case SpreadsheetGear.SortOrder.Descending:
				this.radioButtonOrderDescending.Checked = true;
				break;
		}
			
		switch (sortKey.DataOption)
		{
			case SortDataOption.Normal:
				this.radioButtonDataOptionNormal.Checked = true;
				break;
			case SortDataOption.TextAsNumbers:
				this.radioButtonDataOptionTextAsNumbers.Checked = true;
				break;
		}
	}

	internal override void SaveSettings(object sender)
	{
		SortKey sortKey = this.CurrentSortKey;
		
		// SelectedIndex is -1 when nothing is selected, and that value is stored as is.
		this.CurrentSortKey.Key = listBoxKey.SelectedIndex;
		
		if (radioButtonOrderAscending.Checked)
			sortKey.Order = SpreadsheetGear.SortOrder.Ascending;
		else if (radioButtonOrderDescending.Checked)
			sortKey.Order = SpreadsheetGear.SortOrder.Descending;
		
		if (radioButtonDataOptionNormal.Checked)
			sortKey.DataOption = SortDataOption.Normal;
		else if (radioButtonDataOptionTextAsNumbers.Checked)
			sortKey.DataOption = SortDataOption.TextAsNumbers;
		
		this.SortDocument.ApplySortSettings(sortSettings);
	}

	private void radio_CheckedChanged(object sender, EventArgs e)
	{
		this.OnControlChanged(sender);
	}

	[SuppressMessage("Microsoft.Usage", "CA2214")]
	private void _onListBoxKeyChanged(object sender, EventArgs e)
	{
		this.OnControlChanged(sender);
	}

	[SuppressMessage("Microsoft.Usage", "CA2214")]
	internal override string HelpTopic
	{
		get
		{
			// No help
			return null;
		}
	}

	[SuppressMessage("Microsoft.Usage", "CA2214")]
	private SortKey CurrentSortKey
	{
		get
		{
			// Looks the key up on every access; keyIndex must be a valid index into GetSortKeys.
			return sortSettings.GetSortKeys()[this.keyIndex];
		}
	}

	[SuppressMessage("Microsoft.Usage", "CA2214")]
	private ISortDocument SortDocument
	{
		get
		{
			return this.GetHost().GetSortDocument();
		}
	}

	private void _refreshKeys()
	{
		// sheetCells stays null with no active sheet, which turns off header lookup below.
		IRange sheetCells = this.GetWorkbookView().HasActiveSheet() ? this.GetWorkbookView().GetActiveSheet().Cells : null;
		
		ICellRange range = this.sortSettings.GetRange();
		int rowFirst = range.GetFirstRow();
		int rowLast = range.GetLastRow();
		int colFirst = range.GetFirstColumn();
		int colLast = range.GetLastColumn();

		this.listBoxKey.Items.Clear();
		if (sortSettings.GetOrientation() == SortOrientation.Rows)
		{
			// A header is read only when a row exists above the range. For a range starting at row
			// 4, each header comes from row 3 of that column.
			bool useTopRowAsHeaders = sheetCells != null && rowFirst > 0;
			if (colLast - colFirst + 1 > PanelSortKey.MaxKeys)
				colLast = colFirst + PanelSortKey.MaxKeys - 1;

			for (int i = colFirst; i <= colLast; i++)
			{
				// Each entry is "Column " plus the name returned by GetColumnName for index i.
				string item = string.Concat("Column ", ColorHelper.GetColumnName(this.GetHost().GetWorkbookSet(), i));
				if (useTopRowAsHeaders) 
				{
					string header = sheetCells[rowFirst - 1, i].Text;
					// With header text "Price", the item becomes "Column <name>   (Price)"; empty
					// text leaves it bare.
					if (header != null && header.Length > 0)
						item += "   (" + header + ")";
				}
				listBoxKey.Items.Add(item);
			}
		}
		else
		{
			// Mirrors the Rows branch: headers come from the column left of the range, and the
			// list is capped to MaxKeys rows.
			bool useLeftColAsHeaders = sheetCells != null && colFirst > 0;
			if (rowLast - rowFirst + 1 > PanelSortKey.MaxKeys)
				rowLast = rowFirst + PanelSortKey.MaxKeys - 1;

			for (int i = rowFirst; i <= rowLast; i++)
			{
				// Row indexes are zero-based, so i = 0 is listed as "Row 1".
				string item = "Row " + (i + 1).ToString();
				if (useLeftColAsHeaders)
				{
					string header = sheetCells[i, colFirst - 1].Text;
					if (header != null && header.Length > 0)
						item += "   (" + header + ")";
				}
				listBoxKey.Items.Add(item);
			}
		}
	}

	protected override void Dispose(bool disposing)
	{
		if (disposing && (components != null))
		{
			components.Dispose();
		}
		base.Dispose(disposing);
	}

	private void InitializeComponent()
	{
		this.tableLayoutPanelMain = new System.Windows.Forms.TableLayoutPanel();
		this.tableLayoutPanelDataOption = new System.Windows.Forms.TableLayoutPanel();
		this.radioButtonDataOptionNormal = new System.Windows.Forms.RadioButton();
		this.radioButtonDataOptionTextAsNumbers = new System.Windows.Forms.RadioButton();
		this.tableLayoutPanelOrder = new System.Windows.Forms.TableLayoutPanel();
		this.radioButtonOrderAscending = new System.Windows.Forms.RadioButton();
		this.radioButtonOrderDescending = new System.Windows.Forms.RadioButton();
		this.lineLabelOrder = new LineLabel();
		this.lineLabelDataOption = new LineLabel();
		this.listBoxKey = new System.Windows.Forms.ListBox();
		this.labelKey = new System.Windows.Forms.Label();
		this.tableLayoutPanelMain.SuspendLayout();
		this.tableLayoutPanelDataOption.SuspendLayout();
		this.tableLayoutPanelOrder.SuspendLayout();
		this.SuspendLayout();
		// 
		// tableLayoutPanelMain
		// 
		this.tableLayoutPanelMain.ColumnCount = 1;
		this.tableLayoutPanelMain.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
		this.tableLayoutPanelMain.Controls.Add(this.tableLayoutPanelDataOption, 0, 7);
		this.tableLayoutPanelMain.Controls.Add(this.tableLayoutPanelOrder, 0, 4);
		this.tableLayoutPanelMain.Controls.Add(this.lineLabelOrder, 0, 3);
		this.tableLayoutPanelMain.Controls.Add(this.lineLabelDataOption, 0, 6);
		this.tableLayoutPanelMain.Controls.Add(this.listBoxKey, 0, 1);
		this.tableLayoutPanelMain.Controls.Add(this.labelKey, 0, 0);
		this.tableLayoutPanelMain.Dock = System.Windows.Forms.DockStyle.Fill;
		this.tableLayoutPanelMain.Location = new System.Drawing.Point(0, 0);
		this.tableLayoutPanelMain.Margin = new System.Windows.Forms.Padding(0);
		this.tableLayoutPanelMain.Name = "tableLayoutPanelMain";
		this.tableLayoutPanelMain.Padding = new System.Windows.Forms.Padding(8);
		this.tableLayoutPanelMain.RowCount = 8;
		this.tableLayoutPanelMain.RowStyles.Add(new System.Windows.Forms.RowStyle());
		this.tableLayoutPanelMain.RowStyles.Add(new System.Windows.Forms.RowStyle());
		this.tableLayoutPanelMain.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 10F));
		this.tableLayoutPanelMain.RowStyles.Add(new System.Windows.Forms.RowStyle());
		this.tableLayoutPanelMain.RowStyles.Add(new System.Windows.Forms.RowStyle());
		this.tableLayoutPanelMain.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 10F));
		this.tableLayoutPanelMain.RowStyles.Add(new System.Windows.Forms.RowStyle());
		this.tableLayoutPanelMain.RowStyles.Add(new System.Windows.Forms.RowStyle());
		this.tableLayoutPanelMain.Size = new System.Drawing.Size(480, 480);
		this.tableLayoutPanelMain.TabIndex = 0;
		// 
		// tableLayoutPanelDataOption
		// 
		this.tableLayoutPanelDataOption.AutoSize = true;
		this.tableLayoutPanelDataOption.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
		this.tableLayoutPanelDataOption.ColumnCount = 1;
		this.tableLayoutPanelDataOption.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
		this.tableLayoutPanelDataOption.Controls.Add(this.radioButtonDataOptionNormal, 0, 0);
		this.tableLayoutPanelDataOption.Controls.Add(this.radioButtonDataOptionTextAsNumbers, 0, 1);
		this.tableLayoutPanelDataOption.Location = new System.Drawing.Point(11, 226);
		this.tableLayoutPanelDataOption.Name = "tableLayoutPanelDataOption";
		this.tableLayoutPanelDataOption.RowCount = 2;
		this.tableLayoutPanelDataOption.RowStyles.Add(new System.Windows.Forms.RowStyle());
		this.tableLayoutPanelDataOption.RowStyles.Add(new System.Windows.Forms.RowStyle());
		this.tableLayoutPanelDataOption.Size = new System.Drawing.Size(127, 46);
		this.tableLayoutPanelDataOption.TabIndex = 5;
		// 
		// radioButtonDataOptionNormal
		// 
		this.radioButtonDataOptionNormal.AutoSize = true;
		this.radioButtonDataOptionNormal.Location = new System.Drawing.Point(3, 3);
		this.radioButtonDataOptionNormal.Name = "radioButtonDataOptionNormal";
		this.radioButtonDataOptionNormal.Size = new System.Drawing.Size(58, 17);
		this.radioButtonDataOptionNormal.TabIndex = 0;
		this.radioButtonDataOptionNormal.TabStop = true;
		this.radioButtonDataOptionNormal.Text = "&Normal";
		this.radioButtonDataOptionNormal.UseVisualStyleBackColor = true;
		this.radioButtonDataOptionNormal.CheckedChanged += new System.EventHandler(this.radio_CheckedChanged);
		// 
		// radioButtonDataOptionTextAsNumbers
		// 
		this.radioButtonDataOptionTextAsNumbers.AutoSize = true;
		this.radioButtonDataOptionTextAsNumbers.Location = new System.Drawing.Point(3, 26);
		this.radioButtonDataOptionTextAsNumbers.Name = "radioButtonDataOptionTextAsNumbers";
		this.radioButtonDataOptionTextAsNumbers.Size = new System.Drawing.Size(121, 17);
		this.radioButtonDataOptionTextAsNumbers.TabIndex = 1;
		this.radioButtonDataOptionTextAsNumbers.TabStop = true;
		this.radioButtonDataOptionTextAsNumbers.Text = "Sort &text as numbers";
		this.radioButtonDataOptionTextAsNumbers.UseVisualStyleBackColor = true;
		this.radioButtonDataOptionTextAsNumbers.CheckedChanged += new System.EventHandler(this.radio_CheckedChanged);
		// 
		// tableLayoutPanelOrder
		// 
		this.tableLayoutPanelOrder.AutoSize = true;
		this.tableLayoutPanelOrder.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
		this.tableLayoutPanelOrder.ColumnCount = 1;
		this.tableLayoutPanelOrder.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
		this.tableLayoutPanelOrder.Controls.Add(this.radioButtonOrderAscending, 0, 0);
		this.tableLayoutPanelOrder.Controls.Add(this.radioButtonOrderDescending, 0, 1);
		this.tableLayoutPanelOrder.Location = new System.Drawing.Point(11, 143);
		this.tableLayoutPanelOrder.Name = "tableLayoutPanelOrder";
		this.tableLayoutPanelOrder.RowCount = 2;
		this.tableLayoutPanelOrder.RowStyles.Add(new System.Windows.Forms.RowStyle());
		this.tableLayoutPanelOrder.RowStyles.Add(new System.Windows.Forms.RowStyle());
		this.tableLayoutPanelOrder.Size = new System.Drawing.Size(88, 46);
		this.tableLayoutPanelOrder.TabIndex = 3;
		// 
		// radioButtonOrderAscending
		// 
		this.radioButtonOrderAscending.AutoSize = true;
		this.radioButtonOrderAscending.Location = new System.Drawing.Point(3, 3);
		this.radioButtonOrderAscending.Name = "radioButtonOrderAscending";
		this.radioButtonOrderAscending.Size = new System.Drawing.Size(75, 17);
		this.radioButtonOrderAscending.TabIndex = 0;
		this.radioButtonOrderAscending.TabStop = true;
		this.radioButtonOrderAscending.Text = "&Ascending";
		this.radioButtonOrderAscending.UseVisualStyleBackColor = true;
		this.radioButtonOrderAscending.CheckedChanged += new System.EventHandler(this.radio_CheckedChanged);
		// 
		// radioButtonOrderDescending
		// 
		this.radioButtonOrderDescending.AutoSize = true;
		this.radioButtonOrderDescending.Location = new System.Drawing.Point(3, 26);
		this.radioButtonOrderDescending.Name = "radioButtonOrderDescending";
		this.radioButtonOrderDescending.Size = new System.Drawing.Size(82, 17);
		this.radioButtonOrderDescending.TabIndex = 1;
		this.radioButtonOrderDescending.TabStop = true;
		this.radioButtonOrderDescending.Text = "&Descending";
		this.radioButtonOrderDescending.UseVisualStyleBackColor = true;
		this.radioButtonOrderDescending.CheckedChanged += new System.EventHandler(this.radio_CheckedChanged);
		// 
		// lineLabelOrder
		// 
		this.lineLabelOrder.Dock = System.Windows.Forms.DockStyle.Top;
		this.lineLabelOrder.Location = new System.Drawing.Point(11, 122);
		this.lineLabelOrder.Name = "lineLabelOrder";
		this.lineLabelOrder.Size = new System.Drawing.Size(458, 15);
		this.lineLabelOrder.TabIndex = 2;
		this.lineLabelOrder.TabStop = false;
		this.lineLabelOrder.Text = "Order";
		// 
		// lineLabelDataOption
		// 
		this.lineLabelDataOption.Dock = System.Windows.Forms.DockStyle.Top;
		this.lineLabelDataOption.Location = new System.Drawing.Point(11, 205);
		this.lineLabelDataOption.Name = "lineLabelDataOption";
		this.lineLabelDataOption.Size = new System.Drawing.Size(458, 15);
		this.lineLabelDataOption.TabIndex = 4;
		this.lineLabelDataOption.TabStop = false;
		this.lineLabelDataOption.Text = "Data options";
		// 
		// listBoxKey
		// 
		this.listBoxKey.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
		this.listBoxKey.FormattingEnabled = true;
		this.listBoxKey.Location = new System.Drawing.Point(11, 24);
		this.listBoxKey.Name = "listBoxKey";
		this.listBoxKey.ScrollAlwaysVisible = true;
		this.listBoxKey.Size = new System.Drawing.Size(458, 82);
		this.listBoxKey.TabIndex = 1;
		this.listBoxKey.SelectedIndexChanged += _onListBoxKeyChanged;
		// 
		// labelKey
		// 
		this.labelKey.AutoSize = true;
		this.labelKey.Location = new System.Drawing.Point(11, 8);
		this.labelKey.Name = "labelKey";
		this.labelKey.Size = new System.Drawing.Size(28, 13);
		this.labelKey.TabIndex = 0;
		this.labelKey.Text = "Key:";
		// 
		// PanelSortKey
		// 
		this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
		this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
		this.Controls.Add(this.tableLayoutPanelMain);
		this.Name = "PanelSortKey";
		this.Size = new System.Drawing.Size(480, 480);
		this.tableLayoutPanelMain.ResumeLayout(false);
		this.tableLayoutPanelMain.PerformLayout();
		this.tableLayoutPanelDataOption.ResumeLayout(false);
		this.tableLayoutPanelDataOption.PerformLayout();
		this.tableLayoutPanelOrder.ResumeLayout(false);
		this.tableLayoutPanelOrder.PerformLayout();
		this.ResumeLayout(false);
	}
}
