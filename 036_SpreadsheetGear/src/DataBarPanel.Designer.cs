internal class DataBarPanel : ExplorerView
{
	private ConditionEditorOwner owner;
	private ControlBinder minimumBinder;
	private ControlBinder maximumBinder;
	private System.ComponentModel.IContainer components = null;
	private System.Windows.Forms.TableLayoutPanel tableLayoutPanelMain;
	private System.Windows.Forms.TextBox textBoxMinimum;
	private System.Windows.Forms.ComboBox comboBoxMinimumType;
	private System.Windows.Forms.Label labelMinimum;
	private System.Windows.Forms.Label labelMaximum;
	private System.Windows.Forms.ComboBox comboBoxMaximumType;
	private System.Windows.Forms.TextBox textBoxMaximum;
	private LineLabel lineLabelBarFormat;
	private System.Windows.Forms.TableLayoutPanel tableLayoutPanelBarFormat;
	private System.Windows.Forms.Label labelFillType;
	private System.Windows.Forms.ComboBox comboBoxFillType;
	private System.Windows.Forms.Label labelFillColor;
	private ColorMenu colorPickerFillColor;
	private System.Windows.Forms.Label labelBorderType;
	private System.Windows.Forms.ComboBox comboBoxBorderType;
	private System.Windows.Forms.Label labelBorderColor;
	private ColorMenu colorPickerBorderColor;
	private System.Windows.Forms.TableLayoutPanel tableLayoutPanelNegativeFormat;
	private System.Windows.Forms.Label labelNegativeBorderType;
	private System.Windows.Forms.Label labelNegativeFillType;
	private System.Windows.Forms.ComboBox comboBoxNegativeColorType;
	private System.Windows.Forms.Label labelNegativeFillColor;
	private ColorMenu colorPickerNegativeFillColor;
	private System.Windows.Forms.ComboBox comboBoxNegativeBorderColorType;
	private System.Windows.Forms.Label labelNegativeBorderColor;
	private ColorMenu colorPickerNegativeBorderColor;
	private LineLabel lineLabelNegativeFormat;

	public DataBarPanel() : this(null)
	{
	}

	internal DataBarPanel(ConditionEditorOwner parent) : base(parent?.GetContext())
	{
		owner = parent;
		InitializeComponent();
		SpreadsheetUiHelpers.LoadList(comboBoxMinimumType, SpreadsheetUiHelpers.GetDisplayNames(SpreadsheetUiHelpers.ConditionValueDataBarMinTypesList));
		SetConditionValueComboBoxCustomItems(comboBoxMinimumType, SpreadsheetUiHelpers.ConditionValueDataBarMinTypesList.Length);
		SpreadsheetUiHelpers.LoadList(comboBoxMaximumType, SpreadsheetUiHelpers.GetDisplayNames(SpreadsheetUiHelpers.ConditionValueDataBarMaxTypesList));
		SetConditionValueComboBoxCustomItems(comboBoxMaximumType, SpreadsheetUiHelpers.ConditionValueDataBarMaxTypesList.Length);
		SpreadsheetUiHelpers.LoadList(comboBoxFillType, SpreadsheetUiHelpers.GetDisplayNames(SpreadsheetUiHelpers.DataBarFillTypeList));
		SetConditionValueComboBoxCustomItems(comboBoxFillType, SpreadsheetUiHelpers.DataBarFillTypeList.Length);
		SpreadsheetUiHelpers.LoadList(comboBoxBorderType, SpreadsheetUiHelpers.GetDisplayNames(SpreadsheetUiHelpers.DataBarBorderTypeList));
		SetConditionValueComboBoxCustomItems(comboBoxBorderType, SpreadsheetUiHelpers.DataBarBorderTypeList.Length);
		SpreadsheetUiHelpers.LoadList(comboBoxNegativeColorType, SpreadsheetUiHelpers.GetDisplayNames(SpreadsheetUiHelpers.DataBarNegativeColorTypeList));
		SetConditionValueComboBoxCustomItems(comboBoxNegativeColorType, SpreadsheetUiHelpers.DataBarNegativeColorTypeList.Length);
		SpreadsheetUiHelpers.LoadList(comboBoxNegativeBorderColorType, SpreadsheetUiHelpers.GetDisplayNames(SpreadsheetUiHelpers.DataBarNegativeColorTypeList));
		SetConditionValueComboBoxCustomItems(comboBoxNegativeBorderColorType, SpreadsheetUiHelpers.DataBarNegativeColorTypeList.Length);
		minimumBinder = AddTextControl(textBoxMinimum, highlightErrors: true);
		maximumBinder = AddTextControl(textBoxMaximum, highlightErrors: true);
	}

	internal override void DataBarHelper()
	{
		base.Enabled = GetExplorer().CanEdit();
		if (base.Enabled)
		{
			UpdateEnabledState();
		}
	}

	internal override void LoadDatabar()
	{
		SpreadsheetGear.IDatabar databar = Databar;
		SpreadsheetGear.IConditionValue minPoint = databar.MinPoint;
		SpreadsheetGear.IConditionValue maxPoint = databar.MaxPoint;
		SpreadsheetGear.IDataBarBorder barBorder = databar.BarBorder;
		SpreadsheetGear.INegativeBarFormat negativeBarFormat = databar.NegativeBarFormat;
		SpreadsheetUiHelpers.SetComboBoxSelectedIndex(comboBoxMinimumType, SpreadsheetUiHelpers.GetConditionValueTypeIndex(minPoint.Type), true);
		SpreadsheetUiHelpers.SetComboBoxSelectedIndex(comboBoxMaximumType, SpreadsheetUiHelpers.GetConditionValueTypeIndex(maxPoint.Type), true);
		SpreadsheetUiHelpers.SetComboBoxSelectedIndex(comboBoxFillType, SpreadsheetUiHelpers.GetIndex(databar.BarFillType), true);
		SpreadsheetUiHelpers.SetComboBoxSelectedIndex(comboBoxBorderType, SpreadsheetUiHelpers.GetIndex(barBorder.Type), true);
		SpreadsheetUiHelpers.SetComboBoxSelectedIndex(comboBoxNegativeColorType, SpreadsheetUiHelpers.GetIndex(negativeBarFormat.ColorType), true);
		SpreadsheetUiHelpers.SetComboBoxSelectedIndex(comboBoxNegativeBorderColorType, SpreadsheetUiHelpers.GetIndex(negativeBarFormat.BorderColorType), true);
		SpreadsheetUiHelpers.UpdateColorPickerValue(colorPickerFillColor, databar.BarColor, Workbook);
		SpreadsheetUiHelpers.UpdateColorPickerValue(colorPickerBorderColor, barBorder.Color, Workbook);
		SpreadsheetUiHelpers.UpdateColorPickerValue(colorPickerNegativeFillColor, negativeBarFormat.Color, Workbook);
		SpreadsheetUiHelpers.UpdateColorPickerValue(colorPickerNegativeBorderColor, negativeBarFormat.BorderColor, Workbook);
		SpreadsheetUiHelpers.SetText(minimumBinder, SpreadsheetUiHelpers.GetValueText(minPoint));
		SpreadsheetUiHelpers.SetText(maximumBinder, SpreadsheetUiHelpers.GetValueText(maxPoint));
	}

	internal override void ApplyChangeFor(object value)
	{
		SpreadsheetGear.Commands.Command command = null;
		if (value == textBoxMinimum || value == comboBoxMinimumType)
		{
			Actions.FormatConditionCommand2 minCommand = new Actions.FormatConditionCommand2(GetExplorer().GetCommandContext(), FormatCondition, onMax: false);
			minCommand.SetMinMaxValue(SpreadsheetUiHelpers.GetConditionValue(textBoxMinimum, MinimumType));
			minCommand.SetMinMaxType(MinimumType);
			command = minCommand;
		}
		else if (value == textBoxMaximum || value == comboBoxMaximumType)
		{
			Actions.FormatConditionCommand2 maxCommand = new Actions.FormatConditionCommand2(GetExplorer().GetCommandContext(), FormatCondition, onMax: true);
			maxCommand.SetMinMaxValue(SpreadsheetUiHelpers.GetConditionValue(textBoxMaximum, MaximumType));
			maxCommand.SetMinMaxType(MaximumType);
			command = maxCommand;
		}
		else if (value == comboBoxFillType || value == comboBoxBorderType || value == comboBoxNegativeColorType || value == comboBoxNegativeBorderColorType)
		{
			Actions.DataBarPropertyCommand propertyCommand = new Actions.DataBarPropertyCommand(GetExplorer().GetCommandContext(), FormatCondition);
			if (value == comboBoxFillType)
			{
				propertyCommand.SetFillType(FillType);
			}
			else if (value == comboBoxBorderType)
			{
				propertyCommand.SetBorderType(BorderType);
			}
			else if (value == comboBoxNegativeColorType)
			{
				propertyCommand.SetNegativeColorType(NegativeColorType);
			}
			else if (value == comboBoxNegativeBorderColorType)
			{
				propertyCommand.SetNegativeBorderColorType(NegativeBorderColorType);
			}
			command = propertyCommand;
		}
		else if (value == colorPickerFillColor || value == colorPickerBorderColor || value == colorPickerNegativeFillColor || value == colorPickerNegativeBorderColor)
		{
			Actions.DataBarColorCommand colorCommand = new Actions.DataBarColorCommand(GetExplorer().GetCommandContext(), FormatCondition);
			if (value == colorPickerFillColor)
			{
				colorCommand.SetBarColor(colorPickerFillColor.Choice());
			}
			else if (value == colorPickerBorderColor)
			{
				colorCommand.SetBorderColor(colorPickerBorderColor.Choice());
			}
			else if (value == colorPickerNegativeFillColor)
			{
				colorCommand.SetNegativeFillColor(colorPickerNegativeFillColor.Choice());
			}
			else if (value == colorPickerNegativeBorderColor)
			{
				colorCommand.SetNegativeBorderColor(colorPickerNegativeBorderColor.Choice());
			}
			command = colorCommand;
		}
		if (!ExecuteCommand(command))
		{
			RefreshView();
		}
	}

	internal override bool IsControlValid(object value)
	{
		if (value == textBoxMinimum)
		{
			if (string.IsNullOrEmpty(textBoxMinimum.Text))
			{
				return false;
			}
		}
		else if (value == textBoxMaximum && string.IsNullOrEmpty(textBoxMaximum.Text))
		{
			return false;
		}
		return true;
	}

	private SpreadsheetGear.IFormatCondition FormatCondition
	{
		get
		{
			return owner.GetFormatCondition();
		}
	}

	private SpreadsheetGear.IDatabar Databar
	{
		get
		{
			return FormatCondition.Databar;
		}
	}

	private SpreadsheetGear.DataBarBorderType BorderType
	{
		get
		{
			return SpreadsheetUiHelpers.GetDataBarBorderType(comboBoxBorderType.Text);
		}
	}

	private SpreadsheetGear.DataBarFillType FillType
	{
		get
		{
			return SpreadsheetUiHelpers.GetDataBarFillType(comboBoxFillType.Text);
		}
	}

	private SpreadsheetGear.DataBarNegativeColorType NegativeColorType
	{
		get
		{
			return SpreadsheetUiHelpers.GetDataBarNegativeColorType(comboBoxNegativeColorType.Text);
		}
	}

	private SpreadsheetGear.DataBarNegativeColorType NegativeBorderColorType
	{
		get
		{
			return SpreadsheetUiHelpers.GetDataBarNegativeColorType(comboBoxNegativeBorderColorType.Text);
		}
	}

	private SpreadsheetGear.ConditionValueTypes MinimumType
	{
		get
		{
			return SpreadsheetUiHelpers.GetConditionValueType(SpreadsheetUiHelpers.ConditionValueDataBarMinTypesList, comboBoxMinimumType.Text);
		}
	}

	private SpreadsheetGear.ConditionValueTypes MaximumType
	{
		get
		{
			return SpreadsheetUiHelpers.GetConditionValueType(SpreadsheetUiHelpers.ConditionValueDataBarMaxTypesList, comboBoxMaximumType.Text);
		}
	}

	private SpreadsheetGear.IWorkbook Workbook
	{
		get
		{
			if (GetExplorer().HasActiveWorksheet())
			{
				return GetExplorer().GetActiveWorksheet().Workbook;
			}
			return null;
		}
	}

	private void UpdateEnabledState()
	{
		bool minimumEnabled = true;
		bool maximumEnabled = true;
		bool borderEnabled = false;
		bool negativeFillColorEnabled = false;
		bool negativeBorderColorEnabled = false;
		switch (MinimumType)
		{
		case SpreadsheetGear.ConditionValueTypes.LowestValue:
		case SpreadsheetGear.ConditionValueTypes.AutomaticMin:
			minimumEnabled = false;
			break;
		}
		switch (MaximumType)
		{
		case SpreadsheetGear.ConditionValueTypes.HighestValue:
		case SpreadsheetGear.ConditionValueTypes.AutomaticMax:
			maximumEnabled = false;
			break;
		}
		switch (BorderType)
		{
		case SpreadsheetGear.DataBarBorderType.Solid:
			borderEnabled = true;
			break;
		}
		switch (NegativeColorType)
		{
		case SpreadsheetGear.DataBarNegativeColorType.Color:
			negativeFillColorEnabled = true;
			break;
		}
		if (borderEnabled)
		{
			switch (NegativeBorderColorType)
			{
			case SpreadsheetGear.DataBarNegativeColorType.Color:
				negativeBorderColorEnabled = true;
				break;
			}
		}
		if (textBoxMinimum.Enabled != minimumEnabled)
		{
			textBoxMinimum.Enabled = minimumEnabled;
		}
		if (textBoxMaximum.Enabled != maximumEnabled)
		{
			textBoxMaximum.Enabled = maximumEnabled;
		}
		if (labelBorderColor.Enabled != borderEnabled)
		{
			labelBorderColor.Enabled = borderEnabled;
			colorPickerBorderColor.Enabled = borderEnabled;
			labelNegativeBorderType.Enabled = borderEnabled;
			comboBoxNegativeBorderColorType.Enabled = borderEnabled;
		}
		if (labelNegativeFillColor.Enabled != negativeFillColorEnabled)
		{
			labelNegativeFillColor.Enabled = negativeFillColorEnabled;
			colorPickerNegativeFillColor.Enabled = negativeFillColorEnabled;
		}
		if (labelNegativeBorderColor.Enabled != negativeBorderColorEnabled)
		{
			labelNegativeBorderColor.Enabled = negativeBorderColorEnabled;
			colorPickerNegativeBorderColor.Enabled = negativeBorderColorEnabled;
		}
	}

	private void comboBox_SelectedIndexChanged(object sender, System.EventArgs e)
	{
		OnValueChanged(sender);
	}

	private void colorPicker_ChoiceChanged(object sender, System.EventArgs e)
	{
		OnValueChanged(sender);
	}

	protected override void Dispose(bool disposing)
	{
		if (disposing && components != null)
		{
			components.Dispose();
		}
		base.Dispose(disposing);
	}

	private void InitializeComponent()
	{
		tableLayoutPanelMain = new System.Windows.Forms.TableLayoutPanel();
		lineLabelNegativeFormat = new LineLabel();
		tableLayoutPanelNegativeFormat = new System.Windows.Forms.TableLayoutPanel();
		labelNegativeBorderType = new System.Windows.Forms.Label();
		labelNegativeFillType = new System.Windows.Forms.Label();
		comboBoxNegativeColorType = new System.Windows.Forms.ComboBox();
		labelNegativeFillColor = new System.Windows.Forms.Label();
		colorPickerNegativeFillColor = new ColorMenu();
		comboBoxNegativeBorderColorType = new System.Windows.Forms.ComboBox();
		labelNegativeBorderColor = new System.Windows.Forms.Label();
		colorPickerNegativeBorderColor = new ColorMenu();
		lineLabelBarFormat = new LineLabel();
		textBoxMinimum = new System.Windows.Forms.TextBox();
		comboBoxMinimumType = new System.Windows.Forms.ComboBox();
		labelMinimum = new System.Windows.Forms.Label();
		labelMaximum = new System.Windows.Forms.Label();
		comboBoxMaximumType = new System.Windows.Forms.ComboBox();
		textBoxMaximum = new System.Windows.Forms.TextBox();
		tableLayoutPanelBarFormat = new System.Windows.Forms.TableLayoutPanel();
		labelBorderType = new System.Windows.Forms.Label();
		labelFillType = new System.Windows.Forms.Label();
		comboBoxFillType = new System.Windows.Forms.ComboBox();
		labelFillColor = new System.Windows.Forms.Label();
		colorPickerFillColor = new ColorMenu();
		comboBoxBorderType = new System.Windows.Forms.ComboBox();
		labelBorderColor = new System.Windows.Forms.Label();
		colorPickerBorderColor = new ColorMenu();
		tableLayoutPanelMain.SuspendLayout();
		tableLayoutPanelNegativeFormat.SuspendLayout();
		tableLayoutPanelBarFormat.SuspendLayout();
		SuspendLayout();
		tableLayoutPanelMain.AutoSize = true;
		tableLayoutPanelMain.ColumnCount = 4;
		tableLayoutPanelMain.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
		tableLayoutPanelMain.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100f));
		tableLayoutPanelMain.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
		tableLayoutPanelMain.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 88f));
		tableLayoutPanelMain.Controls.Add(lineLabelNegativeFormat, 0, 8);
		tableLayoutPanelMain.Controls.Add(tableLayoutPanelNegativeFormat, 0, 9);
		tableLayoutPanelMain.Controls.Add(lineLabelBarFormat, 0, 5);
		tableLayoutPanelMain.Controls.Add(textBoxMinimum, 1, 1);
		tableLayoutPanelMain.Controls.Add(comboBoxMinimumType, 2, 1);
		tableLayoutPanelMain.Controls.Add(labelMinimum, 0, 1);
		tableLayoutPanelMain.Controls.Add(labelMaximum, 0, 3);
		tableLayoutPanelMain.Controls.Add(comboBoxMaximumType, 2, 3);
		tableLayoutPanelMain.Controls.Add(textBoxMaximum, 1, 3);
		tableLayoutPanelMain.Controls.Add(tableLayoutPanelBarFormat, 0, 6);
		tableLayoutPanelMain.Dock = System.Windows.Forms.DockStyle.Top;
		tableLayoutPanelMain.Location = new System.Drawing.Point(0, 0);
		tableLayoutPanelMain.Margin = new System.Windows.Forms.Padding(0);
		tableLayoutPanelMain.Name = "tableLayoutPanelMain";
		tableLayoutPanelMain.RowCount = 10;
		tableLayoutPanelMain.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 10f));
		tableLayoutPanelMain.RowStyles.Add(new System.Windows.Forms.RowStyle());
		tableLayoutPanelMain.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 5f));
		tableLayoutPanelMain.RowStyles.Add(new System.Windows.Forms.RowStyle());
		tableLayoutPanelMain.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 10f));
		tableLayoutPanelMain.RowStyles.Add(new System.Windows.Forms.RowStyle());
		tableLayoutPanelMain.RowStyles.Add(new System.Windows.Forms.RowStyle());
		tableLayoutPanelMain.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 10f));
		tableLayoutPanelMain.RowStyles.Add(new System.Windows.Forms.RowStyle());
		tableLayoutPanelMain.RowStyles.Add(new System.Windows.Forms.RowStyle());
		tableLayoutPanelMain.Size = new System.Drawing.Size(480, 271);
		tableLayoutPanelMain.TabIndex = 0;
		tableLayoutPanelMain.SetColumnSpan(lineLabelNegativeFormat, 4);
		lineLabelNegativeFormat.Dock = System.Windows.Forms.DockStyle.Top;
		lineLabelNegativeFormat.Location = new System.Drawing.Point(3, 183);
		lineLabelNegativeFormat.Name = "lineLabelNegativeFormat";
		lineLabelNegativeFormat.Size = new System.Drawing.Size(474, 15);
		lineLabelNegativeFormat.TabIndex = 9;
		lineLabelNegativeFormat.TabStop = false;
		lineLabelNegativeFormat.Text = "Negative bar format";
		tableLayoutPanelNegativeFormat.AutoSize = true;
		tableLayoutPanelNegativeFormat.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
		tableLayoutPanelNegativeFormat.ColumnCount = 4;
		tableLayoutPanelMain.SetColumnSpan(tableLayoutPanelNegativeFormat, 4);
		tableLayoutPanelNegativeFormat.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
		tableLayoutPanelNegativeFormat.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
		tableLayoutPanelNegativeFormat.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
		tableLayoutPanelNegativeFormat.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
		tableLayoutPanelNegativeFormat.Controls.Add(labelNegativeBorderType, 0, 3);
		tableLayoutPanelNegativeFormat.Controls.Add(labelNegativeFillType, 0, 1);
		tableLayoutPanelNegativeFormat.Controls.Add(comboBoxNegativeColorType, 1, 1);
		tableLayoutPanelNegativeFormat.Controls.Add(labelNegativeFillColor, 2, 1);
		tableLayoutPanelNegativeFormat.Controls.Add(colorPickerNegativeFillColor, 3, 1);
		tableLayoutPanelNegativeFormat.Controls.Add(comboBoxNegativeBorderColorType, 1, 3);
		tableLayoutPanelNegativeFormat.Controls.Add(labelNegativeBorderColor, 2, 3);
		tableLayoutPanelNegativeFormat.Controls.Add(colorPickerNegativeBorderColor, 3, 3);
		tableLayoutPanelNegativeFormat.Location = new System.Drawing.Point(3, 204);
		tableLayoutPanelNegativeFormat.Name = "tableLayoutPanelNegativeFormat";
		tableLayoutPanelNegativeFormat.RowCount = 4;
		tableLayoutPanelNegativeFormat.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 5f));
		tableLayoutPanelNegativeFormat.RowStyles.Add(new System.Windows.Forms.RowStyle());
		tableLayoutPanelNegativeFormat.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 5f));
		tableLayoutPanelNegativeFormat.RowStyles.Add(new System.Windows.Forms.RowStyle());
		tableLayoutPanelNegativeFormat.Size = new System.Drawing.Size(308, 64);
		tableLayoutPanelNegativeFormat.TabIndex = 8;
		labelNegativeBorderType.Anchor = System.Windows.Forms.AnchorStyles.Left;
		labelNegativeBorderType.AutoSize = true;
		labelNegativeBorderType.Location = new System.Drawing.Point(3, 44);
		labelNegativeBorderType.Margin = new System.Windows.Forms.Padding(3, 0, 0, 0);
		labelNegativeBorderType.Name = "labelNegativeBorderType";
		labelNegativeBorderType.Size = new System.Drawing.Size(41, 13);
		labelNegativeBorderType.TabIndex = 4;
		labelNegativeBorderType.Text = "&Border:";
		labelNegativeFillType.Anchor = System.Windows.Forms.AnchorStyles.Left;
		labelNegativeFillType.AutoSize = true;
		labelNegativeFillType.Location = new System.Drawing.Point(3, 12);
		labelNegativeFillType.Margin = new System.Windows.Forms.Padding(3, 0, 0, 0);
		labelNegativeFillType.Name = "labelNegativeFillType";
		labelNegativeFillType.Size = new System.Drawing.Size(22, 13);
		labelNegativeFillType.TabIndex = 0;
		labelNegativeFillType.Text = "&Fill:";
		comboBoxNegativeColorType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
		comboBoxNegativeColorType.FormattingEnabled = true;
		comboBoxNegativeColorType.Location = new System.Drawing.Point(47, 8);
		comboBoxNegativeColorType.Name = "comboBoxNegativeColorType";
		comboBoxNegativeColorType.Size = new System.Drawing.Size(108, 21);
		comboBoxNegativeColorType.TabIndex = 1;
		comboBoxNegativeColorType.SelectedIndexChanged += new System.EventHandler(comboBox_SelectedIndexChanged);
		labelNegativeFillColor.Anchor = System.Windows.Forms.AnchorStyles.Left;
		labelNegativeFillColor.AutoSize = true;
		labelNegativeFillColor.Location = new System.Drawing.Point(168, 12);
		labelNegativeFillColor.Margin = new System.Windows.Forms.Padding(10, 0, 0, 0);
		labelNegativeFillColor.Name = "labelNegativeFillColor";
		labelNegativeFillColor.Size = new System.Drawing.Size(34, 13);
		labelNegativeFillColor.TabIndex = 2;
		labelNegativeFillColor.Text = "&Color:";
		colorPickerNegativeFillColor.Location = new System.Drawing.Point(205, 8);
		colorPickerNegativeFillColor.Name = "colorPickerNegativeFillColor";
		colorPickerNegativeFillColor.Size = new System.Drawing.Size(100, 21);
		colorPickerNegativeFillColor.TabIndex = 3;
		colorPickerNegativeFillColor.Text = "themeColorPickerDropDown1";
		colorPickerNegativeFillColor.AddChoiceChanged(new System.EventHandler(colorPicker_ChoiceChanged));
		comboBoxNegativeBorderColorType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
		comboBoxNegativeBorderColorType.FormattingEnabled = true;
		comboBoxNegativeBorderColorType.Location = new System.Drawing.Point(47, 40);
		comboBoxNegativeBorderColorType.Name = "comboBoxNegativeBorderColorType";
		comboBoxNegativeBorderColorType.Size = new System.Drawing.Size(108, 21);
		comboBoxNegativeBorderColorType.TabIndex = 5;
		comboBoxNegativeBorderColorType.SelectedIndexChanged += new System.EventHandler(comboBox_SelectedIndexChanged);
		labelNegativeBorderColor.Anchor = System.Windows.Forms.AnchorStyles.Left;
		labelNegativeBorderColor.AutoSize = true;
		labelNegativeBorderColor.Location = new System.Drawing.Point(168, 44);
		labelNegativeBorderColor.Margin = new System.Windows.Forms.Padding(10, 0, 0, 0);
		labelNegativeBorderColor.Name = "labelNegativeBorderColor";
		labelNegativeBorderColor.Size = new System.Drawing.Size(34, 13);
		labelNegativeBorderColor.TabIndex = 6;
		labelNegativeBorderColor.Text = "&Color:";
		colorPickerNegativeBorderColor.Location = new System.Drawing.Point(205, 40);
		colorPickerNegativeBorderColor.Name = "colorPickerNegativeBorderColor";
		colorPickerNegativeBorderColor.Size = new System.Drawing.Size(100, 21);
		colorPickerNegativeBorderColor.TabIndex = 7;
		colorPickerNegativeBorderColor.Text = "themeColorPickerDropDown1";
		colorPickerNegativeBorderColor.AddChoiceChanged(new System.EventHandler(colorPicker_ChoiceChanged));
		tableLayoutPanelMain.SetColumnSpan(lineLabelBarFormat, 4);
		lineLabelBarFormat.Dock = System.Windows.Forms.DockStyle.Top;
		lineLabelBarFormat.Location = new System.Drawing.Point(3, 82);
		lineLabelBarFormat.Name = "lineLabelBarFormat";
		lineLabelBarFormat.Size = new System.Drawing.Size(474, 15);
		lineLabelBarFormat.TabIndex = 6;
		lineLabelBarFormat.TabStop = false;
		lineLabelBarFormat.Text = "Bar format";
		textBoxMinimum.Dock = System.Windows.Forms.DockStyle.Fill;
		textBoxMinimum.Location = new System.Drawing.Point(60, 13);
		textBoxMinimum.Name = "textBoxMinimum";
		textBoxMinimum.Size = new System.Drawing.Size(216, 20);
		textBoxMinimum.TabIndex = 1;
		comboBoxMinimumType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
		comboBoxMinimumType.FormattingEnabled = true;
		comboBoxMinimumType.Location = new System.Drawing.Point(289, 13);
		comboBoxMinimumType.Margin = new System.Windows.Forms.Padding(10, 3, 3, 3);
		comboBoxMinimumType.Name = "comboBoxMinimumType";
		comboBoxMinimumType.Size = new System.Drawing.Size(100, 21);
		comboBoxMinimumType.TabIndex = 2;
		comboBoxMinimumType.SelectedIndexChanged += new System.EventHandler(comboBox_SelectedIndexChanged);
		labelMinimum.Anchor = System.Windows.Forms.AnchorStyles.Left;
		labelMinimum.AutoSize = true;
		labelMinimum.Location = new System.Drawing.Point(3, 17);
		labelMinimum.Margin = new System.Windows.Forms.Padding(3, 0, 0, 0);
		labelMinimum.Name = "labelMinimum";
		labelMinimum.Size = new System.Drawing.Size(51, 13);
		labelMinimum.TabIndex = 0;
		labelMinimum.Text = "M&inimum:";
		labelMaximum.Anchor = System.Windows.Forms.AnchorStyles.Left;
		labelMaximum.AutoSize = true;
		labelMaximum.Location = new System.Drawing.Point(3, 49);
		labelMaximum.Margin = new System.Windows.Forms.Padding(3, 0, 0, 0);
		labelMaximum.Name = "labelMaximum";
		labelMaximum.Size = new System.Drawing.Size(54, 13);
		labelMaximum.TabIndex = 3;
		labelMaximum.Text = "M&aximum:";
		comboBoxMaximumType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
		comboBoxMaximumType.FormattingEnabled = true;
		comboBoxMaximumType.Location = new System.Drawing.Point(289, 45);
		comboBoxMaximumType.Margin = new System.Windows.Forms.Padding(10, 3, 3, 3);
		comboBoxMaximumType.Name = "comboBoxMaximumType";
		comboBoxMaximumType.Size = new System.Drawing.Size(100, 21);
		comboBoxMaximumType.TabIndex = 5;
		comboBoxMaximumType.SelectedIndexChanged += new System.EventHandler(comboBox_SelectedIndexChanged);
		textBoxMaximum.Dock = System.Windows.Forms.DockStyle.Fill;
		textBoxMaximum.Location = new System.Drawing.Point(60, 45);
		textBoxMaximum.Name = "textBoxMaximum";
		textBoxMaximum.Size = new System.Drawing.Size(216, 20);
		textBoxMaximum.TabIndex = 4;
		tableLayoutPanelBarFormat.AutoSize = true;
		tableLayoutPanelBarFormat.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
		tableLayoutPanelBarFormat.ColumnCount = 4;
		tableLayoutPanelMain.SetColumnSpan(tableLayoutPanelBarFormat, 4);
		tableLayoutPanelBarFormat.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
		tableLayoutPanelBarFormat.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
		tableLayoutPanelBarFormat.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
		tableLayoutPanelBarFormat.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
		tableLayoutPanelBarFormat.Controls.Add(labelBorderType, 0, 3);
		tableLayoutPanelBarFormat.Controls.Add(labelFillType, 0, 1);
		tableLayoutPanelBarFormat.Controls.Add(comboBoxFillType, 1, 1);
		tableLayoutPanelBarFormat.Controls.Add(labelFillColor, 2, 1);
		tableLayoutPanelBarFormat.Controls.Add(colorPickerFillColor, 3, 1);
		tableLayoutPanelBarFormat.Controls.Add(comboBoxBorderType, 1, 3);
		tableLayoutPanelBarFormat.Controls.Add(labelBorderColor, 2, 3);
		tableLayoutPanelBarFormat.Controls.Add(colorPickerBorderColor, 3, 3);
		tableLayoutPanelBarFormat.Location = new System.Drawing.Point(3, 103);
		tableLayoutPanelBarFormat.Name = "tableLayoutPanelBarFormat";
		tableLayoutPanelBarFormat.RowCount = 4;
		tableLayoutPanelBarFormat.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 5f));
		tableLayoutPanelBarFormat.RowStyles.Add(new System.Windows.Forms.RowStyle());
		tableLayoutPanelBarFormat.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 5f));
		tableLayoutPanelBarFormat.RowStyles.Add(new System.Windows.Forms.RowStyle());
		tableLayoutPanelBarFormat.Size = new System.Drawing.Size(308, 64);
		tableLayoutPanelBarFormat.TabIndex = 7;
		labelBorderType.Anchor = System.Windows.Forms.AnchorStyles.Left;
		labelBorderType.AutoSize = true;
		labelBorderType.Location = new System.Drawing.Point(3, 44);
		labelBorderType.Margin = new System.Windows.Forms.Padding(3, 0, 0, 0);
		labelBorderType.Name = "labelBorderType";
		labelBorderType.Size = new System.Drawing.Size(41, 13);
		labelBorderType.TabIndex = 4;
		labelBorderType.Text = "&Border:";
		labelFillType.Anchor = System.Windows.Forms.AnchorStyles.Left;
		labelFillType.AutoSize = true;
		labelFillType.Location = new System.Drawing.Point(3, 12);
		labelFillType.Margin = new System.Windows.Forms.Padding(3, 0, 0, 0);
		labelFillType.Name = "labelFillType";
		labelFillType.Size = new System.Drawing.Size(22, 13);
		labelFillType.TabIndex = 0;
		labelFillType.Text = "&Fill:";
		comboBoxFillType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
		comboBoxFillType.FormattingEnabled = true;
		comboBoxFillType.Location = new System.Drawing.Point(47, 8);
		comboBoxFillType.Name = "comboBoxFillType";
		comboBoxFillType.Size = new System.Drawing.Size(108, 21);
		comboBoxFillType.TabIndex = 1;
		comboBoxFillType.SelectedIndexChanged += new System.EventHandler(comboBox_SelectedIndexChanged);
		labelFillColor.Anchor = System.Windows.Forms.AnchorStyles.Left;
		labelFillColor.AutoSize = true;
		labelFillColor.Location = new System.Drawing.Point(168, 12);
		labelFillColor.Margin = new System.Windows.Forms.Padding(10, 0, 0, 0);
		labelFillColor.Name = "labelFillColor";
		labelFillColor.Size = new System.Drawing.Size(34, 13);
		labelFillColor.TabIndex = 2;
		labelFillColor.Text = "&Color:";
		colorPickerFillColor.Location = new System.Drawing.Point(205, 8);
		colorPickerFillColor.Name = "colorPickerFillColor";
		colorPickerFillColor.Size = new System.Drawing.Size(100, 21);
		colorPickerFillColor.TabIndex = 3;
		colorPickerFillColor.Text = "themeColorPickerDropDown1";
		colorPickerFillColor.AddChoiceChanged(new System.EventHandler(colorPicker_ChoiceChanged));
		comboBoxBorderType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
		comboBoxBorderType.FormattingEnabled = true;
		comboBoxBorderType.Location = new System.Drawing.Point(47, 40);
		comboBoxBorderType.Name = "comboBoxBorderType";
		comboBoxBorderType.Size = new System.Drawing.Size(108, 21);
		comboBoxBorderType.TabIndex = 5;
		comboBoxBorderType.SelectedIndexChanged += new System.EventHandler(comboBox_SelectedIndexChanged);
		labelBorderColor.Anchor = System.Windows.Forms.AnchorStyles.Left;
		labelBorderColor.AutoSize = true;
		labelBorderColor.Location = new System.Drawing.Point(168, 44);
		labelBorderColor.Margin = new System.Windows.Forms.Padding(10, 0, 0, 0);
		labelBorderColor.Name = "labelBorderColor";
		labelBorderColor.Size = new System.Drawing.Size(34, 13);
		labelBorderColor.TabIndex = 6;
		labelBorderColor.Text = "&Color:";
		colorPickerBorderColor.Location = new System.Drawing.Point(205, 40);
		colorPickerBorderColor.Name = "colorPickerBorderColor";
		colorPickerBorderColor.Size = new System.Drawing.Size(100, 21);
		colorPickerBorderColor.TabIndex = 7;
		colorPickerBorderColor.Text = "themeColorPickerDropDown1";
		colorPickerBorderColor.AddChoiceChanged(new System.EventHandler(colorPicker_ChoiceChanged));
		base.AutoScaleDimensions = new System.Drawing.SizeF(6f, 13f);
		base.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
		AutoSize = true;
		base.Controls.Add(tableLayoutPanelMain);
		base.Margin = new System.Windows.Forms.Padding(0);
		base.Name = "PanelCFDatabar";
		base.Size = new System.Drawing.Size(480, 480);
		tableLayoutPanelMain.ResumeLayout(false);
		tableLayoutPanelMain.PerformLayout();
		tableLayoutPanelNegativeFormat.ResumeLayout(false);
		tableLayoutPanelNegativeFormat.PerformLayout();
		tableLayoutPanelBarFormat.ResumeLayout(false);
		tableLayoutPanelBarFormat.PerformLayout();
		ResumeLayout(false);
		PerformLayout();
	}
}
