/*
 * Edits one conditional format of a worksheet. The type combo box, the "applies to" text box and
 * the stop-if-true check box sit above a type-specific sub-panel. SetCondition stores the
 * condition and reloads, and LoadFromCondition copies its type, flags and address into the
 * controls before reloading the matching sub-panel. RefreshEnabled swaps that sub-panel into the
 * main layout through UpdateOptionsPanel. User changes come back through ApplyUserChange, which
 * builds one command for the control that changed. Sub-panels are created lazily, once each, and
 * reused, so LoadFromCondition, ApplyUserChange and UpdateOptionsPanel must agree on which getter
 * serves each type.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;
using SpreadsheetGear.Commands;

internal class PanelConditionalFormat : PanelBase
{
	/// <summary>
	/// Set only by SetCondition, and read directly by LoadFromCondition, so a condition must be
	/// supplied before the first load.
	/// </summary>
	private SpreadsheetGear.IFormatCondition formatCondition;
	/// <summary>
	/// Lazily created sub-panels, one per getter. Each stays null until its getter first runs, then
	/// is reused for the life of this panel.
	/// </summary>
	private CellValuePanel cellValuePanel;
	private ExpressionPanel expressionPanel;
	private ColorScalePanel colorScalePanel;
	private DataBarPanel dataBarPanel;
	private IconSetPanel iconSetPanel;
	private AboveAveragePanel aboveAveragePanel;
	private Top10Panel top10Panel;
	private DuplicatesPanel duplicatesPanel;
	private UniqueValuesPanel uniqueValuesPanel;
	private FormulaPanel formulaPanel;
	/// <summary>
	/// Returned by Build_ for the "applies to" text box and its label, and written through
	/// PickerLayout.SetTextEnabled when loading.
	/// </summary>
	private AppliesToEditor appliesToEditor;
	private IContainer components;
	private TableLayoutPanel tableLayoutPanelMain;
	private Label labelType;
	private ComboBox comboBoxType;
	private TableLayoutPanel tableLayoutPanelOptions;
	private TextBox textBoxAppliesTo;
	private Label labelAppliesTo;
	private CheckBox checkBoxStopIfTrue;

	public PanelConditionalFormat() : this(null)
	{
	}

	internal PanelConditionalFormat(ParentHost host) : base(host)
	{
		InitializeComponent_();
		// The combo holds the names of FormatConditionTypeList. ConditionType later maps the
		// selected text back to a type, so these names must round-trip through GetTypeFromName.
		PickerLayout.FillComboWithTag(this.comboBoxType, PickerLayout.GetNamesFromTypes(PickerLayout.FormatConditionTypeList));
		this.Build_(this.comboBoxType, PickerLayout.FormatConditionTypeList.Length);
		appliesToEditor = Build_(this.textBoxAppliesTo, this.labelAppliesTo, true);
	}

	internal override void RefreshEnabled()
	{
		// The sub-panel is only swapped while editing is allowed. A disabled panel keeps whatever
		// sub-panel it last showed.
		this.Enabled = this.Host().CanEdit();
		if (this.Enabled)
		{
			this.UpdateOptionsPanel();
		}
	}

	internal void SetCondition(SpreadsheetGear.IFormatCondition condition)
	{
		formatCondition = condition;
		// Storing first matters: the reload reads formatCondition.
		base.Reload();
	}

	internal override void LoadFromCondition()
	{
		SpreadsheetGear.FormatConditionType formatConditionType = this.formatCondition.Type;
		// Controls are filled in order: type first, then stop-if-true and address, then the
		// sub-panel for that type. Each switch arm reloads the same getter that UpdateOptionsPanel
		// shows for that type. Types with no arm, such as BlanksCondition, reload no sub-panel.
		PickerLayout.SetSelectedItemTag(this.comboBoxType, PickerLayout.GetNameFromType_(formatConditionType), true);
		PickerLayout.SetCheckedOrEnabled(this.checkBoxStopIfTrue, this.formatCondition.StopIfTrue, true, true);
		PickerLayout.SetTextEnabled(this.appliesToEditor, this.formatCondition.AppliesTo.Address);
		switch (formatConditionType)
		{
		case SpreadsheetGear.FormatConditionType.CellValue:
		{
			this.GetCellValuePanel().Reload();
			break;
		}
		case SpreadsheetGear.FormatConditionType.Expression:
		{
			this.GetExpressionPanel().Reload();
			break;
		}
		case SpreadsheetGear.FormatConditionType.TextString:
		{
			this.GetColorScalePanel().Reload();
			break;
		}
		case SpreadsheetGear.FormatConditionType.TimePeriod:
		{
			this.GetDataBarPanel().Reload();
			break;
		}
		case SpreadsheetGear.FormatConditionType.AboveAverageCondition:
		{
			this.GetIconSetPanel().Reload();
			break;
		}
		case SpreadsheetGear.FormatConditionType.Top10:
		{
			this.GetAboveAveragePanel().Reload();
			break;
		}
		case SpreadsheetGear.FormatConditionType.UniqueValues:
		{
			this.GetTop10Panel().Reload();
			break;
		}
		case SpreadsheetGear.FormatConditionType.IconSets:
		{
			this.GetDuplicatesPanel().Reload();
			break;
		}
		case SpreadsheetGear.FormatConditionType.Databar:
		{
			this.GetUniqueValuesPanel().Reload();
			break;
		}
		case SpreadsheetGear.FormatConditionType.ColorScale:
		{
			this.GetFormulaPanel().Reload();
			break;
		}
		}
	}

	/// <summary>
	/// Builds a single command for the control in sender, hands it to DoCommand_ and reloads when
	/// that returns false. This puts the controls back in line with the stored condition after a
	/// rejected edit.
	/// </summary>
	internal override void ApplyUserChange(object sender)
	{
		Command command = null;
		if (sender == this.comboBoxType)
		{
			// TextString and TimePeriod take their command from their own sub-panels. The listed
			// simple types fall through to CreateCommand, a plain type change. A type with no arm
			// leaves command null.
			switch (this.ConditionType)
			{
			case SpreadsheetGear.FormatConditionType.CellValue:
			{
				command = this.GetCellValuePanel().CreateCommand();
				break;
			}
			case SpreadsheetGear.FormatConditionType.Expression:
			{
				command = this.GetExpressionPanel().CreateCommand();
				break;
			}
			case SpreadsheetGear.FormatConditionType.TextString:
			{
				command = this.GetColorScalePanel().CreateCommand();
				break;
			}
			case SpreadsheetGear.FormatConditionType.TimePeriod:
			{
				command = this.GetDataBarPanel().CreateCommand();
				break;
			}
			case SpreadsheetGear.FormatConditionType.ColorScale:
			case SpreadsheetGear.FormatConditionType.Databar:
			case SpreadsheetGear.FormatConditionType.Top10:
			case SpreadsheetGear.FormatConditionType.IconSets:
			case SpreadsheetGear.FormatConditionType.UniqueValues:
			case SpreadsheetGear.FormatConditionType.BlanksCondition:
			case SpreadsheetGear.FormatConditionType.AboveAverageCondition:
			case SpreadsheetGear.FormatConditionType.NoBlanksCondition:
			case SpreadsheetGear.FormatConditionType.ErrorsCondition:
			case SpreadsheetGear.FormatConditionType.NoErrorsCondition:
			{
				command = this.CreateCommand();
				break;
			}
			}
		}
		else if (sender == this.checkBoxStopIfTrue || sender == this.textBoxAppliesTo)
		{
			// One property command covers both the check box and the address box. Only the setter
			// for the control that changed is called, so the other property is not sent.
			ConditionPropertyCommand propertyCommand = new ConditionPropertyCommand(this.Host().CommandTarget(), this.Condition);
			if (sender == this.checkBoxStopIfTrue)
			{
				propertyCommand.SetStopIfTrue(this.checkBoxStopIfTrue.Checked);
			}
			else if (sender == this.textBoxAppliesTo)
			{
				propertyCommand.SetAppliesTo(this.GetAppliesToRange());
			}
			command = propertyCommand;
		}
		if (!this.DoCommand_(command))
		{
			this.Reload();
		}
	}

	internal override bool IsValidInput(object sender)
	{
		// Only the address box is checked. Any other sender passes. Empty text gives a null range
		// and is rejected here.
		return sender != this.textBoxAppliesTo || this.GetAppliesToRange() != null;
	}

	/// <summary>
	/// Turns the address text into a range on the selected sheet. One leading "=" is dropped, so
	/// "=A1:B5" and "A1:B5" evaluate alike. Empty text returns null without evaluating.
	/// </summary>
	private SpreadsheetGear.IRange GetAppliesToRange()
	{
		string text = this.textBoxAppliesTo.Text;
		if (text.Length > 0)
		{
			if (text.StartsWith("="))
			{
				text = text.Remove(0, 1);
			}
			// The host's selected object is cast to a sheet. Evaluation happens against that
			// sheet, so the address is read relative to it.
			return ((SpreadsheetGear.ISheet) this.Host().SelectedObject()).EvaluateRange(text);
		}
		return null;
	}

	internal Command CreateCommand()
	{
		// Changes only the type of the stored condition, taking the type from the current combo
		// text.
		return new ChangeTypeCommand(this.Host().CommandTarget(), this.Condition, this.ConditionType);
	}

	internal SpreadsheetGear.IFormatCondition Condition
	{
		get
		{
			return this.formatCondition;
		}
	}

	private SpreadsheetGear.FormatConditionType ConditionType
	{
		get
		{
			// Derived from the combo text each time it is read, not cached, so it always follows
			// the current selection.
			return PickerLayout.GetTypeFromName(this.comboBoxType.Text);
		}
	}

	/// <summary>
	/// Both handlers forward to the shared change path in the base class. The address box is not
	/// wired here.
	/// </summary>
	private void checkBoxStopIfTrue_CheckStateChanged(object sender, EventArgs e)
	{
		base.OnControlChanged(sender);
	}

	private void comboBoxType_SelectedIndexChanged(object sender, EventArgs e)
	{
		base.OnControlChanged(sender);
	}

	internal override string Description
	{
		get
		{
			return "Select or enter conditional format options";
		}
	}

	/// <summary>
	/// Picks the sub-panel for the selected type and puts it in row 1, column 0 of the main table.
	/// The "applies to" box is enabled for every type. Stop-if-true is disabled only for IconSets,
	/// Databar and ColorScale. A type with no arm leaves panel null, so row 1 is emptied.
	/// </summary>
	private void UpdateOptionsPanel()
	{
		bool appliesToEnabled = true;
		bool stopIfTrueEnabled = true;
		PanelBase panel = null;
		switch (this.ConditionType)
		{
		case SpreadsheetGear.FormatConditionType.CellValue:
		{
			panel = this.GetCellValuePanel();
			break;
		}
		case SpreadsheetGear.FormatConditionType.Expression:
		{
			panel = this.GetExpressionPanel();
			break;
		}
		case SpreadsheetGear.FormatConditionType.TextString:
		{
			panel = this.GetColorScalePanel();
			break;
		}
		case SpreadsheetGear.FormatConditionType.TimePeriod:
		{
			panel = this.GetDataBarPanel();
			break;
		}
		case SpreadsheetGear.FormatConditionType.AboveAverageCondition:
		{
			panel = this.GetIconSetPanel();
			break;
		}
		case SpreadsheetGear.FormatConditionType.Top10:
		{
			panel = this.GetAboveAveragePanel();
			break;
		}
		case SpreadsheetGear.FormatConditionType.UniqueValues:
		{
			panel = this.GetTop10Panel();
			break;
		}
		case SpreadsheetGear.FormatConditionType.IconSets:
		{
			stopIfTrueEnabled = false;
			panel = this.GetDuplicatesPanel();
			break;
		}
		case SpreadsheetGear.FormatConditionType.Databar:
		{
			stopIfTrueEnabled = false;
			panel = this.GetUniqueValuesPanel();
			break;
		}
		case SpreadsheetGear.FormatConditionType.ColorScale:
		{
			stopIfTrueEnabled = false;
			panel = this.GetFormulaPanel();
			break;
		}
		}
		Control control;
		// Reference comparison. When the same sub-panel is already shown, the remove-and-add work
		// and the layout pass are skipped.
		if ((object) (control = this.tableLayoutPanelMain.GetControlFromPosition(0, 1)) != (object) panel)
		{
			// Layout is suspended so that removing the old panel and adding the new one cost one
			// layout pass.
			this.tableLayoutPanelMain.SuspendLayout();
			if (control != null)
			{
				this.tableLayoutPanelMain.Controls.Remove(control);
			}
			if (panel != null)
			{
				if (panel.Dock != DockStyle.Fill)
				{
					panel.Dock = DockStyle.Fill;
				}
				// The options table has TabIndex 0, so the sub-panel gets 1 and is tabbed to after
				// the type, address and stop-if-true controls.
				int tabIndex = this.tableLayoutPanelOptions.TabIndex + 1;
				if (panel.TabIndex != tabIndex)
				{
					panel.TabIndex = tabIndex;
				}
				this.tableLayoutPanelMain.Controls.Add(panel, 0, 1);
			}
			this.tableLayoutPanelMain.ResumeLayout();
		}
		// Enabled is only assigned when it changes, so an unchanged state sets nothing.
		if (this.textBoxAppliesTo.Enabled != appliesToEnabled)
		{
			this.textBoxAppliesTo.Enabled = appliesToEnabled;
		}
		if (this.checkBoxStopIfTrue.Enabled != stopIfTrueEnabled)
		{
			this.checkBoxStopIfTrue.Enabled = stopIfTrueEnabled;
		}
	}

	/// <summary>
	/// Lazy getter. The first call creates the sub-panel with this panel as its parent argument,
	/// and later calls return the same instance, so its controls keep their state across type
	/// switches.
	/// </summary>
	private CellValuePanel GetCellValuePanel()
	{
		if (this.cellValuePanel == null)
		{
			this.cellValuePanel = new CellValuePanel(this);
		}
		return this.cellValuePanel;
	}

	private ExpressionPanel GetExpressionPanel()
	{
		if (this.expressionPanel == null)
		{
			this.expressionPanel = new ExpressionPanel(this);
		}
		return this.expressionPanel;
	}

	private ColorScalePanel GetColorScalePanel()
	{
		if (this.colorScalePanel == null)
		{
			this.colorScalePanel = new ColorScalePanel(this);
		}
		return this.colorScalePanel;
	}

	private DataBarPanel GetDataBarPanel()
	{
		if (this.dataBarPanel == null)
		{
			this.dataBarPanel = new DataBarPanel(this);
		}
		return this.dataBarPanel;
	}

	private IconSetPanel GetIconSetPanel()
	{
		if (this.iconSetPanel == null)
		{
			this.iconSetPanel = new IconSetPanel(this);
		}
		return this.iconSetPanel;
	}

	private AboveAveragePanel GetAboveAveragePanel()
	{
		if (this.aboveAveragePanel == null)
		{
			this.aboveAveragePanel = new AboveAveragePanel(this);
		}
		return this.aboveAveragePanel;
	}

	private Top10Panel GetTop10Panel()
	{
		if (this.top10Panel == null)
		{
			this.top10Panel = new Top10Panel(this);
		}
		return this.top10Panel;
	}

	private DuplicatesPanel GetDuplicatesPanel()
	{
		if (this.duplicatesPanel == null)
		{
			this.duplicatesPanel = new DuplicatesPanel(this);
		}
		return this.duplicatesPanel;
	}

	private UniqueValuesPanel GetUniqueValuesPanel()
	{
		if (this.uniqueValuesPanel == null)
		{
			this.uniqueValuesPanel = new UniqueValuesPanel(this);
		}
		return this.uniqueValuesPanel;
	}

	private FormulaPanel GetFormulaPanel()
	{
		if (this.formulaPanel == null)
		{
			this.formulaPanel = new FormulaPanel(this);
		}
		return this.formulaPanel;
	}

	protected override void Dispose(bool disposing)
	{
		// The container is disposed only on an explicit dispose, and only if one exists. Base
		// disposal runs in every case.
		if (disposing && (this.components != null))
		{
			this.components.Dispose();
		}
		base.Dispose(disposing);
	}

	/// <summary>
	/// Builds the fixed layout. The main table has three rows: the options table, the swappable
	/// sub-panel slot, and a last row that takes all remaining height. The options table has labels
	/// in row 0 and, in row 1, the combo, address box and check box, with the middle column
	/// stretching.
	/// </summary>
	private void InitializeComponent_()
	{
		this.tableLayoutPanelMain = new TableLayoutPanel();
		this.tableLayoutPanelOptions = new TableLayoutPanel();
		this.textBoxAppliesTo = new TextBox();
		this.labelType = new Label();
		this.labelAppliesTo = new Label();
		this.comboBoxType = new ComboBox();
		this.checkBoxStopIfTrue = new CheckBox();
		this.tableLayoutPanelMain.SuspendLayout();
		this.tableLayoutPanelOptions.SuspendLayout();
		base.SuspendLayout();
		this.tableLayoutPanelMain.ColumnCount = 1;
		this.tableLayoutPanelMain.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100f));
		this.tableLayoutPanelMain.Controls.Add(this.tableLayoutPanelOptions, 0, 0);
		this.tableLayoutPanelMain.Dock = DockStyle.Fill;
		this.tableLayoutPanelMain.Location = new Point(0, 0);
		this.tableLayoutPanelMain.Margin = new Padding(0);
		this.tableLayoutPanelMain.MinimumSize = new Size(320, 220);
		this.tableLayoutPanelMain.Name = "tableLayoutPanelMain";
		this.tableLayoutPanelMain.Padding = new Padding(8);
		this.tableLayoutPanelMain.RowCount = 3;
		this.tableLayoutPanelMain.RowStyles.Add(new RowStyle());
		this.tableLayoutPanelMain.RowStyles.Add(new RowStyle());
		this.tableLayoutPanelMain.RowStyles.Add(new RowStyle(SizeType.Percent, 100f));
		this.tableLayoutPanelMain.Size = new Size(480, 840);
		this.tableLayoutPanelMain.TabIndex = 0;
		this.tableLayoutPanelOptions.AutoSize = true;
		this.tableLayoutPanelOptions.ColumnCount = 3;
		this.tableLayoutPanelOptions.ColumnStyles.Add(new ColumnStyle());
		this.tableLayoutPanelOptions.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100f));
		this.tableLayoutPanelOptions.ColumnStyles.Add(new ColumnStyle());
		// Tab order runs from the type label (0) and address label (1) to the combo (2), address
		// box (3) and check box (4). The "&" in the label texts gives the keyboard mnemonics.
		this.tableLayoutPanelOptions.Controls.Add(this.textBoxAppliesTo, 1, 1);
		this.tableLayoutPanelOptions.Controls.Add(this.labelType, 0, 0);
		this.tableLayoutPanelOptions.Controls.Add(this.labelAppliesTo, 1, 0);
		this.tableLayoutPanelOptions.Controls.Add(this.comboBoxType, 0, 1);
		this.tableLayoutPanelOptions.Controls.Add(this.checkBoxStopIfTrue, 2, 1);
		this.tableLayoutPanelOptions.Dock = DockStyle.Top;
		this.tableLayoutPanelOptions.Location = new Point(8, 8);
		this.tableLayoutPanelOptions.Margin = new Padding(0);
		this.tableLayoutPanelOptions.Name = "tableLayoutPanelOptions";
		this.tableLayoutPanelOptions.RowCount = 2;
		this.tableLayoutPanelOptions.RowStyles.Add(new RowStyle());
		this.tableLayoutPanelOptions.RowStyles.Add(new RowStyle());
		this.tableLayoutPanelOptions.RowStyles.Add(new RowStyle(SizeType.Absolute, 20f));
		this.tableLayoutPanelOptions.Size = new Size(464, 40);
		this.tableLayoutPanelOptions.TabIndex = 0;
		this.textBoxAppliesTo.Dock = DockStyle.Fill;
		this.textBoxAppliesTo.Location = new Point(140, 16);
		this.textBoxAppliesTo.Margin = new Padding(10, 3, 3, 3);
		this.textBoxAppliesTo.Name = "textBoxAppliesTo";
		this.textBoxAppliesTo.Size = new Size(227, 20);
		this.textBoxAppliesTo.TabIndex = 3;
		this.labelType.Anchor = AnchorStyles.Left;
		this.labelType.AutoSize = true;
		this.labelType.Location = new Point(3, 0);
		this.labelType.Name = "labelType";
		this.labelType.Size = new Size(34, 13);
		this.labelType.TabIndex = 0;
		this.labelType.Text = "&Type:";
		this.labelAppliesTo.AutoSize = true;
		this.labelAppliesTo.Location = new Point(140, 0);
		this.labelAppliesTo.Margin = new Padding(10, 0, 3, 0);
		this.labelAppliesTo.Name = "labelAppliesTo";
		this.labelAppliesTo.Size = new Size(56, 13);
		this.labelAppliesTo.TabIndex = 1;
		this.labelAppliesTo.Text = "&Applies to:";
		// DropDownList prevents free typing, so the combo text is always one of the filled names
		// that ConditionType looks up.
		this.comboBoxType.DropDownStyle = ComboBoxStyle.DropDownList;
		this.comboBoxType.FormattingEnabled = true;
		this.comboBoxType.Location = new Point(3, 16);
		this.comboBoxType.Name = "comboBoxType";
		this.comboBoxType.Size = new Size(124, 21);
		this.comboBoxType.TabIndex = 2;
		this.comboBoxType.SelectedIndexChanged += new EventHandler(this.comboBoxType_SelectedIndexChanged);
		this.checkBoxStopIfTrue.AutoSize = true;
		this.checkBoxStopIfTrue.Location = new Point(380, 18);
		this.checkBoxStopIfTrue.Margin = new Padding(10, 5, 3, 3);
		this.checkBoxStopIfTrue.Name = "checkBoxStopIfTrue";
		this.checkBoxStopIfTrue.Size = new Size(81, 17);
		this.checkBoxStopIfTrue.TabIndex = 4;
		this.checkBoxStopIfTrue.Text = "Stop if &True";
		this.checkBoxStopIfTrue.UseVisualStyleBackColor = true;
		this.checkBoxStopIfTrue.CheckStateChanged += new EventHandler(this.checkBoxStopIfTrue_CheckStateChanged);
		this.AutoScaleDimensions = new SizeF(6f, 13f);
		this.AutoScaleMode = AutoScaleMode.Font;
		base.Controls.Add(this.tableLayoutPanelMain);
		base.Name = "PanelConditionalFormat";
		base.Size = new Size(480, 840);
		// Layout is resumed in the reverse order of suspension, inner tables before the control
		// itself.
		this.tableLayoutPanelMain.ResumeLayout(false);
		this.tableLayoutPanelMain.PerformLayout();
		this.tableLayoutPanelOptions.ResumeLayout(false);
		this.tableLayoutPanelOptions.PerformLayout();
		base.ResumeLayout(false);
	}
}
