/*
 * Edits one criterion of a color scale conditional format: the minimum, midpoint or maximum,
 * chosen by the index passed to the constructor. The constructor sets the label and fills the
 * value-type list for that index. LoadValues copies the criterion's type, color and value into the
 * controls. ApplyChange builds a CriterionChangeCommand for whichever control changed.
 * EffectiveCriterionIndex maps the panel index to a slot in ColorScaleCriteria; a result of -1
 * makes both LoadValues and ApplyChange return early.
 */
using SpreadsheetGear;
using SpreadsheetGear.Commands;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

class ColorScaleCriterionPanel : ExplorerView
{
	ConditionEditorContext context;

	/// <summary>
	/// 0 is minimum, 1 midpoint, 2 maximum; any other value is treated like 0 by CriterionLabel and
	/// ValueTypes.
	/// </summary>
	int criterionIndex;

	ControlBinder valueBinder;

	private System.ComponentModel.IContainer components;

	private System.Windows.Forms.TableLayoutPanel tableLayoutPanelMain;

	private System.Windows.Forms.TextBox textBoxValue;

	private System.Windows.Forms.ComboBox comboBoxValueType;

	private System.Windows.Forms.Label labelCriterion;

	private ColorMenu colorPickerFormatColor;

	/// <summary>
	/// Passes a null context, so the base receives null, and builds the minimum panel.
	/// </summary>
	public ColorScaleCriterionPanel() : this(null, 0)
	{
	}

	internal ColorScaleCriterionPanel(ConditionEditorContext editorContext, int index) : base(editorContext == null ? null : editorContext.mho())
	{
		context = editorContext;
		criterionIndex = index;
		InitializeComponent();
		// Runs after InitializeComponent so it replaces the designer's placeholder label text.
		labelCriterion.Text = CriterionLabel();
		SpreadsheetUiHelpers.ᜁ(comboBoxValueType, SpreadsheetUiHelpers.ᜀ(ValueTypes()));
		ᜀ(comboBoxValueType, ValueTypes().Length);
		valueBinder = ᜀ(textBoxValue, true);
	}

	internal override void ColorScaleHelper()
	{
		Enabled = ᜐ().kex();
		// The value box's enabled state is refreshed only while the panel itself is enabled.
		if (Enabled)
		{
			UpdateValueEnabled();
		}
	}

	internal override void LoadValues()
	{
		// With no matching criterion there is nothing to display.
		if (!HasCriterion())
		{
			return;
		}
		SpreadsheetUiHelpers.ᜀ(comboBoxValueType, SpreadsheetUiHelpers.ᜁ(Criterion().Type), true);
		SpreadsheetUiHelpers.ᜀ(colorPickerFormatColor, Criterion().FormatColor, Workbook());
		SpreadsheetUiHelpers.ᜀ((ErrorIconBinder)valueBinder, SpreadsheetUiHelpers.ᜀ(Criterion()));
	}

	internal override void ApplyChange(object control)
	{
		if (!HasCriterion())
		{
			return;
		}
		Command command = null;
		// Any other control leaves command null, which is still passed to ᜀ below.
		if (control == colorPickerFormatColor || control == textBoxValue || control == comboBoxValueType)
		{
			var formatColorScaleCriterionCommand = new Actions.CriterionChangeCommand(ᜐ().kfq(), FormatCondition(), EffectiveCriterionIndex());
			if (control == colorPickerFormatColor)
			{
				formatColorScaleCriterionCommand.ᜀ(colorPickerFormatColor.Choice());
			}
			else if (control == textBoxValue)
			{
				formatColorScaleCriterionCommand.ᜀ(SpreadsheetUiHelpers.ᜀ(textBoxValue, SelectedValueType()));
			}
			else if (control == comboBoxValueType)
			{
				formatColorScaleCriterionCommand.ᜀ(SelectedValueType());
			}
			command = formatColorScaleCriterionCommand;
		}
		// ᥰ runs only when ᜀ returns false for the command.
		if (!ᜀ(command))
		{
			ᥰ();
		}
	}

	internal override bool IsValid(object control)
	{
		// Only an empty value box is invalid; every other control passes.
		if (control == textBoxValue && string.IsNullOrEmpty(textBoxValue.Text))
		{
			return false;
		}
		return true;
	}

	ConditionValueTypes[] ValueTypes()
	{
		switch (criterionIndex)
		{
			case 1:
				{
					return SpreadsheetUiHelpers.ConditionValueColorScaleMidTypesList;
				}

			case 2:
				{
					return SpreadsheetUiHelpers.ConditionValueColorScaleMaxTypesList;
				}

			default:
				{
					return SpreadsheetUiHelpers.ConditionValueColorScaleMinTypesList;
				}
		}
	}

	/// <summary>
	/// When Kind() is ColorScaleKind.ᜀ, the midpoint panel (1) has no slot and returns -1, and the
	/// maximum panel (2) maps to slot 1. Otherwise the index is used unchanged, so 2 stays 2.
	/// </summary>
	int EffectiveCriterionIndex()
	{
		if (Kind() == ColorScaleKind.ᜀ)
		{
			if (criterionIndex == 1)
			{
				return -1;
			}
			if (criterionIndex == 2)
			{
				return 1;
			}
		}
		return criterionIndex;
	}

	bool HasCriterion()
	{
		return !(EffectiveCriterionIndex() == -1);
	}

	string CriterionLabel()
	{
		switch (criterionIndex)
		{
			case 1:
				{
					return "Mi&dpoint:";
				}

			case 2:
				{
					return "M&aximum:";
				}

			default:
				{
					return "M&inimum:";
				}
		}
	}

	IFormatCondition FormatCondition()
	{
		return context.ᜃ();
	}

	IColorScale ColorScale()
	{
		return context.ᜄ();
	}

	ConditionRuleHolder RuleHolder()
	{
		return context.ᜅ();
	}

	IColorScaleCriterion Criterion()
	{
		// Callers check HasCriterion first, because an index of -1 must not reach the indexer.
		return ColorScale().ColorScaleCriteria[EffectiveCriterionIndex()];
	}

	ColorScaleKind Kind()
	{
		return (ColorScaleKind)RuleHolder().ᜆ();
	}

	ConditionValueTypes SelectedValueType()
	{
		// Looks up the combo text only within this panel's own list of value types.
		return SpreadsheetUiHelpers.ᜀ(ValueTypes(), comboBoxValueType.Text);
	}

	IWorkbook Workbook()
	{
		// Returns null when ᜐ().ᝆ() is false.
		if (!ᜐ().ᝆ())
		{
			return null;
		}
		return ᜐ().ᝨ().Workbook;
	}

	void UpdateValueEnabled()
	{
		var enabled = true;
		var valueType = SelectedValueType();
		// LowestValue and HighestValue disable the value box.
		if (((valueType == ConditionValueTypes.LowestValue || valueType == ConditionValueTypes.HighestValue)))
		{
			enabled = false;
		}
		// The box is assigned only when its state actually changes.
		if (textBoxValue.Enabled != enabled)
		{
			textBoxValue.Enabled = enabled;
		}
	}

	void comboBoxValueType_SelectedIndexChanged(object sender, EventArgs e)
	{
		ᜀ(sender);
	}

	void colorPickerFormatColor_Changed(object sender, EventArgs e)
	{
		ᜀ(sender);
	}

	protected override void Dispose(bool disposing)
	{
		if (((disposing && components != null)))
		{
			components.Dispose();
		}
		base.Dispose(disposing);
	}

	void InitializeComponent()
	{
		tableLayoutPanelMain = new System.Windows.Forms.TableLayoutPanel();
		textBoxValue = new System.Windows.Forms.TextBox();
		comboBoxValueType = new System.Windows.Forms.ComboBox();
		labelCriterion = new System.Windows.Forms.Label();
		colorPickerFormatColor = new ColorMenu();
		tableLayoutPanelMain.SuspendLayout();
		SuspendLayout();
		tableLayoutPanelMain.AutoSize = true;
		tableLayoutPanelMain.ColumnCount = 4;
		tableLayoutPanelMain.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 64F));
		tableLayoutPanelMain.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
		tableLayoutPanelMain.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
		tableLayoutPanelMain.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
		tableLayoutPanelMain.Controls.Add(textBoxValue, 2, 1);
		tableLayoutPanelMain.Controls.Add(comboBoxValueType, 3, 1);
		tableLayoutPanelMain.Controls.Add(labelCriterion, 0, 1);
		tableLayoutPanelMain.Controls.Add(colorPickerFormatColor, 1, 1);
		tableLayoutPanelMain.Dock = System.Windows.Forms.DockStyle.Top;
		tableLayoutPanelMain.Location = new System.Drawing.Point(0, 0);
		tableLayoutPanelMain.Margin = new System.Windows.Forms.Padding(5, 0, 0, 0);
		tableLayoutPanelMain.Name = "tableLayoutPanelMain";
		tableLayoutPanelMain.RowCount = 2;
		tableLayoutPanelMain.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 5F));
		tableLayoutPanelMain.RowStyles.Add(new System.Windows.Forms.RowStyle());
		tableLayoutPanelMain.Size = new System.Drawing.Size(480, 32);
		tableLayoutPanelMain.TabIndex = 0;
		textBoxValue.Dock = System.Windows.Forms.DockStyle.Fill;
		textBoxValue.Location = new System.Drawing.Point(180, 8);
		textBoxValue.Margin = new System.Windows.Forms.Padding(10, 3, 3, 3);
		textBoxValue.Name = "textBoxValue";
		textBoxValue.Size = new System.Drawing.Size(184, 20);
		textBoxValue.TabIndex = 2;
		comboBoxValueType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
		comboBoxValueType.FormattingEnabled = true;
		comboBoxValueType.Location = new System.Drawing.Point(377, 8);
		comboBoxValueType.Margin = new System.Windows.Forms.Padding(10, 3, 3, 3);
		comboBoxValueType.Name = "comboBoxValueType";
		comboBoxValueType.Size = new System.Drawing.Size(100, 21);
		comboBoxValueType.TabIndex = 3;
		comboBoxValueType.SelectedIndexChanged += comboBoxValueType_SelectedIndexChanged;
		labelCriterion.Anchor = System.Windows.Forms.AnchorStyles.Left;
		labelCriterion.AutoSize = true;
		labelCriterion.Location = new System.Drawing.Point(3, 12);
		labelCriterion.Name = "labelCriterion";
		labelCriterion.Size = new System.Drawing.Size(54, 13);
		labelCriterion.TabIndex = 0;
		labelCriterion.Text = "M&aximum:";
		colorPickerFormatColor.Location = new System.Drawing.Point(67, 8);
		colorPickerFormatColor.Name = "colorPickerFormatColor";
		colorPickerFormatColor.Size = new System.Drawing.Size(100, 21);
		colorPickerFormatColor.TabIndex = 1;
		colorPickerFormatColor.ᜀ(new EventHandler(colorPickerFormatColor_Changed));
		AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
		AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
		AutoSize = true;
		Controls.Add(tableLayoutPanelMain);
		Margin = new System.Windows.Forms.Padding(0);
		Name = "PanelCFColorScaleCriterion";
		Size = new System.Drawing.Size(480, 480);
		tableLayoutPanelMain.ResumeLayout(false);
		tableLayoutPanelMain.PerformLayout();
		ResumeLayout(false);
		PerformLayout();
	}
}
