/*
 * Edits the data bar settings of one conditional format through combo boxes, color pickers and
 * text boxes. LoadFromDatabar copies the condition's data bar into the controls. When a control
 * changes, its event handler passes the control to the base class. ApplyChange then builds one
 * command from whichever control raised the change and runs it, reloading the controls if it
 * fails. RefreshEnabledState disables the whole panel when the context is not editable; otherwise
 * it enables or disables dependent controls from the current combo box choices. The condition is
 * read through the host on each use rather than cached.
 */
using System;
using System.Windows.Forms;
using SpreadsheetGear;
using System.Drawing;

internal class DatabarPanel : ConditionPanelBase
{
    /// <summary>
    /// The parameterless constructor passes a null host, and the chained constructor then calls
    /// conditionHost.Owner() on that null.
    /// </summary>
    public DatabarPanel()
        : this((ConditionHost)null)
    {
    }

    internal DatabarPanel(ConditionHost conditionHost)
        : base(conditionHost.Owner())
    {
        // The host is stored before any control work, because Condition() and everything built on
        // it read the format condition through this field.
        host = conditionHost;
        InitializeComponent();
        // Each combo box is filled from its own display list, and its drop-down is sized to that
        // list's length. The minimum and maximum lists are separate, so each end offers only its
        // own value types.
        ContextMenuHelper.FillItems(comboBoxMinimumType, ContextMenuHelper.GetItems(ContextMenuHelper.ConditionValueDataBarMinTypesList));
        AdjustDropDown(comboBoxMinimumType, ContextMenuHelper.ConditionValueDataBarMinTypesList.Length);
        ContextMenuHelper.FillItems(comboBoxMaximumType, ContextMenuHelper.GetItems(ContextMenuHelper.ConditionValueDataBarMaxTypesList));
        AdjustDropDown(comboBoxMaximumType, ContextMenuHelper.ConditionValueDataBarMaxTypesList.Length);
        ContextMenuHelper.FillItems(comboBoxFillType, ContextMenuHelper.GetItems(ContextMenuHelper.DataBarFillTypeList));
        AdjustDropDown(comboBoxFillType, ContextMenuHelper.DataBarFillTypeList.Length);
        ContextMenuHelper.FillItems(comboBoxBorderType, ContextMenuHelper.GetItems(ContextMenuHelper.DataBarBorderTypeList));
        AdjustDropDown(comboBoxBorderType, ContextMenuHelper.DataBarBorderTypeList.Length);
        ContextMenuHelper.FillItems(comboBoxNegativeColorType, ContextMenuHelper.GetItems(ContextMenuHelper.DataBarNegativeColorTypeList));
        AdjustDropDown(comboBoxNegativeColorType, ContextMenuHelper.DataBarNegativeColorTypeList.Length);
        // The negative border color combo reuses the negative fill color list, so both are parsed
        // back with ParseNegativeColorType.
        ContextMenuHelper.FillItems(comboBoxNegativeBorderColorType, ContextMenuHelper.GetItems(ContextMenuHelper.DataBarNegativeColorTypeList));
        AdjustDropDown(comboBoxNegativeBorderColorType, ContextMenuHelper.DataBarNegativeColorTypeList.Length);
        // LoadFromDatabar writes text through these wrappers, while ApplyChange and IsValueValid
        // read the underlying text boxes directly.
        minimumInput = CreateComparisonInput(textBoxMinimum, true);
        maximumInput = CreateComparisonInput(textBoxMaximum, true);
    }

    internal override void RefreshEnabledState()
    {
        // When the context is not editable the method returns early, leaving the dependent enable
        // states as they were.
        Enabled = this.Context().IsEditable();
        if (!Enabled)
        {
            return;
        }
        this.UpdateControlStates();
    }

    internal override void LoadFromDatabar()
    {
        IDatabar databar = this.Databar();
        IConditionValue minPoint = databar.MinPoint;
        IConditionValue maxPoint = databar.MaxPoint;
        IDataBarBorder barBorder = databar.BarBorder;
        INegativeBarFormat negativeBarFormat = databar.NegativeBarFormat;
        // Combo boxes are selected by display name, which matches how the type getters further
        // down parse each combo's text back into an enum.
        ContextMenuHelper.SelectItem(comboBoxMinimumType, ContextMenuHelper.GetConditionValueTypeName(minPoint.Type), true);
        ContextMenuHelper.SelectItem(comboBoxMaximumType, ContextMenuHelper.GetConditionValueTypeName(maxPoint.Type), true);
        ContextMenuHelper.SelectItem(comboBoxFillType, ContextMenuHelper.GetDisplayName(databar.BarFillType), true);
        ContextMenuHelper.SelectItem(comboBoxBorderType, ContextMenuHelper.GetDisplayName(barBorder.Type), true);
        ContextMenuHelper.SelectItem(comboBoxNegativeColorType, ContextMenuHelper.GetDisplayName(negativeBarFormat.ColorType), true);
        ContextMenuHelper.SelectItem(comboBoxNegativeBorderColorType, ContextMenuHelper.GetDisplayName(negativeBarFormat.BorderColorType), true);
        // Colors are resolved against the active sheet's workbook, which is null when no sheet is
        // active.
        ContextMenuHelper.SetPickerColor(this.colorPickerFillColor, databar.BarColor, this.Workbook());
        ContextMenuHelper.SetPickerColor(colorPickerBorderColor, barBorder.Color, this.Workbook());
        ContextMenuHelper.SetPickerColor(colorPickerNegativeFillColor, negativeBarFormat.Color, this.Workbook());
        ContextMenuHelper.SetPickerColor(colorPickerNegativeBorderColor, negativeBarFormat.BorderColor, this.Workbook());
        ContextMenuHelper.SetText(minimumInput, ContextMenuHelper.GetValueText(minPoint));
        ContextMenuHelper.SetText(maximumInput, ContextMenuHelper.GetValueText(maxPoint));
    }

    internal override void ApplyChange(object source)
    {
        SpreadsheetGear.Commands.Command command = null;
        // A text box and its type combo share one branch, so changing either re-sends both value
        // and type. The value is parsed with the type currently selected. The constructor's third
        // argument is false here and true in the maximum branch, which is the only difference
        // between the two.
        if ((source == textBoxMinimum) || (source == comboBoxMinimumType))
        {
            ConditionCommands.ConditionCommand minimumCommand = new ConditionCommands.ConditionCommand(this.Context().Target(), this.Condition(), false);
            minimumCommand.SetValue(ContextMenuHelper.ParseConditionValue(textBoxMinimum, this.MinimumType()));
            minimumCommand.SetType(this.MinimumType());
            command = minimumCommand;
        } else if ((source == textBoxMaximum) || (source == comboBoxMaximumType))
        {
            ConditionCommands.ConditionCommand maximumCommand = new ConditionCommands.ConditionCommand(this.Context().Target(), this.Condition(), true);
            maximumCommand.SetValue(ContextMenuHelper.ParseConditionValue(textBoxMaximum, this.MaximumType()));
            maximumCommand.SetType(this.MaximumType());
            command = maximumCommand;
        } else
        {
            if ((source == comboBoxFillType) || (source == comboBoxBorderType) || (source == comboBoxNegativeColorType) || (source == comboBoxNegativeBorderColorType))
            {
                // Only the property of the combo that raised the change is set on the list
                // command. The other three data bar list settings are not touched.
                ConditionCommands.ListCommand listCommand = new ConditionCommands.ListCommand(this.Context().Target(), this.Condition());
                if (source == comboBoxFillType)
                {
                    listCommand.SetFillType(this.FillType());
                }
                else if (source == comboBoxBorderType)
                {
                    listCommand.SetBorderType(this.BorderType());
                }
                else if (source == comboBoxNegativeColorType)
                {
                    listCommand.SetNegativeColorType(this.NegativeColorType());
                }
                else if (source == comboBoxNegativeBorderColorType)
                {
                    listCommand.SetNegativeBorderColorType(this.NegativeBorderColorType());
                }
                command = listCommand;
            }
            else
            {
                if ((source == colorPickerFillColor) || (source == colorPickerBorderColor) || (source == colorPickerNegativeFillColor) || (source == colorPickerNegativeBorderColor))
                {
                    // As with the list command, one color command carries only the color of the
                    // picker that changed.
                    ConditionCommands.ColorCommand colorCommand = new ConditionCommands.ColorCommand(this.Context().Target(), this.Condition());
                    if (source == colorPickerFillColor)
                    {
                        colorCommand.SetBarColor(this.colorPickerFillColor.SelectedColor());
                    }
                    else if (source == colorPickerBorderColor)
                    {
                        colorCommand.SetBorderColor(colorPickerBorderColor.SelectedColor());
                    }
                    else if (source == colorPickerNegativeFillColor)
                    {
                        colorCommand.SetNegativeColor(colorPickerNegativeFillColor.SelectedColor());
                    }
                    else if (source == colorPickerNegativeBorderColor)
                    {
                        colorCommand.SetNegativeBorderColor(colorPickerNegativeBorderColor.SelectedColor());
                    }
                    command = colorCommand;
                }
            }
        }
        // A false result from ExecuteCommand triggers ReloadControls, so a rejected edit is
        // followed by reloading the controls.
        if (!this.ExecuteCommand(command))
        {
            this.ReloadControls();
        }
    }

    internal override bool IsValueValid(object source)
    {
        // Only the two text boxes can be invalid, and only when their text is null or empty.
        // Whitespace such as "  " passes, and every other source returns true.
        if (source == textBoxMinimum)
        {
            if (string.IsNullOrEmpty(textBoxMinimum.Text))
            {
                return false;
            }
        }
        else if ((source == textBoxMaximum) && string.IsNullOrEmpty(textBoxMaximum.Text))
        {
            return false;
        }
        return true;
    }

    private IFormatCondition Condition() =>
        host.FormatCondition();

    private IDatabar Databar() =>
        this.Condition().Databar;

    /// <summary>
    /// This getter and the ones below derive state from combo text, not from the selected index, so
    /// their results depend on the display names in the ContextMenuHelper lists.
    /// </summary>
    private DataBarBorderType BorderType() =>
        ContextMenuHelper.ParseBorderType(comboBoxBorderType.Text);

    private DataBarFillType FillType() =>
        ContextMenuHelper.ParseFillType(comboBoxFillType.Text);

    private DataBarNegativeColorType NegativeColorType() =>
        ContextMenuHelper.ParseNegativeColorType(comboBoxNegativeColorType.Text);

    private DataBarNegativeColorType NegativeBorderColorType() =>
        ContextMenuHelper.ParseNegativeColorType(comboBoxNegativeBorderColorType.Text);

    /// <summary>
    /// Parsing uses the minimum list, so the text is resolved against the same names the combo was
    /// filled with.
    /// </summary>
    private ConditionValueTypes MinimumType() =>
        ContextMenuHelper.ParseConditionValueType(ContextMenuHelper.ConditionValueDataBarMinTypesList, comboBoxMinimumType.Text);

    private ConditionValueTypes MaximumType() =>
        ContextMenuHelper.ParseConditionValueType(ContextMenuHelper.ConditionValueDataBarMaxTypesList, comboBoxMaximumType.Text);

    /// <summary>
    /// When no sheet is active this returns null, and the color pickers are then set without a
    /// workbook.
    /// </summary>
    private IWorkbook Workbook()
    {
        if (!this.Context().HasActiveSheet())
        {
            return null;
        }
        return this.Context().ActiveSheet().Workbook;
    }

    private void UpdateControlStates()
    {
        // flag and flag2 enable the minimum and maximum text boxes, flag3 the border color group,
        // flag4 the negative fill color and flag5 the negative border color. The text boxes start
        // enabled; the rest start disabled.
        bool flag = true;
        bool flag2 = true;
        bool flag3 = false;
        bool flag4 = false;
        bool flag5 = false;
        ConditionValueTypes conditionValueTypes = this.MinimumType();
        // LowestValue and AutomaticMin need no typed value, so the minimum text box is disabled
        // for them. The maximum check below does the same with HighestValue and AutomaticMax.
        if ((conditionValueTypes == ConditionValueTypes.LowestValue) || (conditionValueTypes == ConditionValueTypes.AutomaticMin))
        {
            flag = false;
        }
        conditionValueTypes = this.MaximumType();
        if ((conditionValueTypes == ConditionValueTypes.HighestValue) || (conditionValueTypes == ConditionValueTypes.AutomaticMax))
        {
            flag2 = false;
        }
        DataBarBorderType dataBarBorderType = this.BorderType();
        if (dataBarBorderType == DataBarBorderType.Solid)
        {
            flag3 = true;
        }
        DataBarNegativeColorType dataBarNegativeColorType = this.NegativeColorType();
        if (dataBarNegativeColorType == DataBarNegativeColorType.Color)
        {
            flag4 = true;
        }
        // The negative border color needs both conditions. For example, a Solid border with
        // negative border type Color gives flag5 true, while a non-Solid border leaves it false
        // whatever the negative border type is.
        if (flag3)
        {
            dataBarNegativeColorType = this.NegativeBorderColorType();
            if (dataBarNegativeColorType == DataBarNegativeColorType.Color)
            {
                flag5 = true;
            }
        }
        // Each Enabled property is written only when it differs from the computed flag.
        if (textBoxMinimum.Enabled != flag)
        {
            textBoxMinimum.Enabled = flag;
        }
        if (textBoxMaximum.Enabled != flag2)
        {
            textBoxMaximum.Enabled = flag2;
        }
        // The label's Enabled value stands for its whole group. The picker and the negative border
        // type controls are only ever set together with it, so they stay in step.
        if (labelBorderColor.Enabled != flag3)
        {
            labelBorderColor.Enabled = flag3;
            colorPickerBorderColor.Enabled = flag3;
            labelNegativeBorderType.Enabled = flag3;
            comboBoxNegativeBorderColorType.Enabled = flag3;
        }
        if (labelNegativeFillColor.Enabled != flag4)
        {
            labelNegativeFillColor.Enabled = flag4;
            colorPickerNegativeFillColor.Enabled = flag4;
        }
        if (labelNegativeBorderColor.Enabled != flag5)
        {
            labelNegativeBorderColor.Enabled = flag5;
            colorPickerNegativeBorderColor.Enabled = flag5;
        }
    }

    /// <summary>
    /// Both handlers forward the raising control as sender, which is how ApplyChange and
    /// IsValueValid tell the controls apart.
    /// </summary>
    private void OnSelectedIndexChanged(object sender, EventArgs e)
    {
        HandleControlChanged(sender);
    }

    private void OnColorChanged(object sender, EventArgs e)
    {
        HandleControlChanged(sender);
    }

    protected override void Dispose(bool disposing)
    {
        // Only the components container is disposed here; the controls themselves are released by
        // the base Dispose.
        if (disposing && components != null)
        {
            components.Dispose();
        }
        base.Dispose(disposing);
    }

    /// <summary>
    /// The main grid has four columns and ten rows, with fixed spacer rows between groups. Minimum
    /// sits in row 1, maximum in row 3, the bar format header and table in rows 5 and 6, and the
    /// negative format header and table in rows 8 and 9. Change handlers are attached here, after
    /// each control is created. Layout is suspended until every control is placed.
    /// </summary>
    private void InitializeComponent()
    {
        tableLayoutPanelMain = new TableLayoutPanel();
        lineLabelNegativeFormat = new LineLabel();
        tableLayoutPanelNegativeFormat = new TableLayoutPanel();
        labelNegativeBorderType = new Label();
        labelNegativeFillType = new Label();
        comboBoxNegativeColorType = new ComboBox();
        labelNegativeFillColor = new Label();
        colorPickerNegativeFillColor = new ColorPicker();
        comboBoxNegativeBorderColorType = new ComboBox();
        labelNegativeBorderColor = new Label();
        colorPickerNegativeBorderColor = new ColorPicker();
        lineLabelBarFormat = new LineLabel();
        textBoxMinimum = new TextBox();
        comboBoxMinimumType = new ComboBox();
        labelMinimum = new Label();
        labelMaximum = new Label();
        comboBoxMaximumType = new ComboBox();
        textBoxMaximum = new TextBox();
        tableLayoutPanelBarFormat = new TableLayoutPanel();
        labelBorderType = new Label();
        labelFillType = new Label();
        comboBoxFillType = new ComboBox();
        labelFillColor = new Label();
        colorPickerFillColor = new ColorPicker();
        comboBoxBorderType = new ComboBox();
        labelBorderColor = new Label();
        colorPickerBorderColor = new ColorPicker();
        tableLayoutPanelMain.SuspendLayout();
        tableLayoutPanelNegativeFormat.SuspendLayout();
        tableLayoutPanelBarFormat.SuspendLayout();
        SuspendLayout();
        tableLayoutPanelMain.AutoSize = true;
        tableLayoutPanelMain.ColumnCount = 4;
        tableLayoutPanelMain.ColumnStyles.Add(new ColumnStyle());
        tableLayoutPanelMain.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100f));
        tableLayoutPanelMain.ColumnStyles.Add(new ColumnStyle());
        tableLayoutPanelMain.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 88f));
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
        tableLayoutPanelMain.Dock = DockStyle.Top;
        tableLayoutPanelMain.Location = new System.Drawing.Point(0, 0);
        tableLayoutPanelMain.Margin = new Padding(0);
        tableLayoutPanelMain.Name = "tableLayoutPanelMain";
        tableLayoutPanelMain.RowCount = 10;
        tableLayoutPanelMain.RowStyles.Add(new RowStyle(SizeType.Absolute, 10f));
        tableLayoutPanelMain.RowStyles.Add(new RowStyle());
        tableLayoutPanelMain.RowStyles.Add(new RowStyle(SizeType.Absolute, 5f));
        tableLayoutPanelMain.RowStyles.Add(new RowStyle());
        tableLayoutPanelMain.RowStyles.Add(new RowStyle(SizeType.Absolute, 10f));
        tableLayoutPanelMain.RowStyles.Add(new RowStyle());
        tableLayoutPanelMain.RowStyles.Add(new RowStyle());
        tableLayoutPanelMain.RowStyles.Add(new RowStyle(SizeType.Absolute, 10f));
        tableLayoutPanelMain.RowStyles.Add(new RowStyle());
        tableLayoutPanelMain.RowStyles.Add(new RowStyle());
        tableLayoutPanelMain.Size = new System.Drawing.Size(480, 271);
        tableLayoutPanelMain.TabIndex = 0;
        tableLayoutPanelMain.SetColumnSpan(lineLabelNegativeFormat, 4);
        lineLabelNegativeFormat.Dock = DockStyle.Top;
        lineLabelNegativeFormat.Location = new System.Drawing.Point(3, 183);
        lineLabelNegativeFormat.Name = "lineLabelNegativeFormat";
        lineLabelNegativeFormat.Size = new System.Drawing.Size(474, 15);
        lineLabelNegativeFormat.TabIndex = 9;
        lineLabelNegativeFormat.TabStop = false;
        lineLabelNegativeFormat.Text = "Negative bar format";
        tableLayoutPanelNegativeFormat.AutoSize = true;
        tableLayoutPanelNegativeFormat.AutoSizeMode = AutoSizeMode.GrowAndShrink;
        tableLayoutPanelNegativeFormat.ColumnCount = 4;
        tableLayoutPanelMain.SetColumnSpan(tableLayoutPanelNegativeFormat, 4);
        tableLayoutPanelNegativeFormat.ColumnStyles.Add(new ColumnStyle());
        tableLayoutPanelNegativeFormat.ColumnStyles.Add(new ColumnStyle());
        tableLayoutPanelNegativeFormat.ColumnStyles.Add(new ColumnStyle());
        tableLayoutPanelNegativeFormat.ColumnStyles.Add(new ColumnStyle());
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
        tableLayoutPanelNegativeFormat.RowStyles.Add(new RowStyle(SizeType.Absolute, 5f));
        tableLayoutPanelNegativeFormat.RowStyles.Add(new RowStyle());
        tableLayoutPanelNegativeFormat.RowStyles.Add(new RowStyle(SizeType.Absolute, 5f));
        tableLayoutPanelNegativeFormat.RowStyles.Add(new RowStyle());
        tableLayoutPanelNegativeFormat.Size = new System.Drawing.Size(308, 64);
        tableLayoutPanelNegativeFormat.TabIndex = 8;
        labelNegativeBorderType.Anchor = AnchorStyles.Left;
        labelNegativeBorderType.AutoSize = true;
        labelNegativeBorderType.Location = new System.Drawing.Point(3, 44);
        labelNegativeBorderType.Margin = new Padding(3, 0, 0, 0);
        labelNegativeBorderType.Name = "labelNegativeBorderType";
        labelNegativeBorderType.Size = new System.Drawing.Size(41, 13);
        labelNegativeBorderType.TabIndex = 4;
        labelNegativeBorderType.Text = "&Border:";
        labelNegativeFillType.Anchor = AnchorStyles.Left;
        labelNegativeFillType.AutoSize = true;
        labelNegativeFillType.Location = new System.Drawing.Point(3, 12);
        labelNegativeFillType.Margin = new Padding(3, 0, 0, 0);
        labelNegativeFillType.Name = "labelNegativeFillType";
        labelNegativeFillType.Size = new System.Drawing.Size(22, 13);
        labelNegativeFillType.TabIndex = 0;
        labelNegativeFillType.Text = "&Fill:";
        comboBoxNegativeColorType.DropDownStyle = ComboBoxStyle.DropDownList;
        comboBoxNegativeColorType.FormattingEnabled = true;
        comboBoxNegativeColorType.Location = new System.Drawing.Point(47, 8);
        comboBoxNegativeColorType.Name = "comboBoxNegativeColorType";
        comboBoxNegativeColorType.Size = new System.Drawing.Size(108, 21);
        comboBoxNegativeColorType.TabIndex = 1;
        comboBoxNegativeColorType.SelectedIndexChanged += OnSelectedIndexChanged;
        labelNegativeFillColor.Anchor = AnchorStyles.Left;
        labelNegativeFillColor.AutoSize = true;
        labelNegativeFillColor.Location = new System.Drawing.Point(168, 12);
        labelNegativeFillColor.Margin = new Padding(10, 0, 0, 0);
        labelNegativeFillColor.Name = "labelNegativeFillColor";
        labelNegativeFillColor.Size = new System.Drawing.Size(34, 13);
        labelNegativeFillColor.TabIndex = 2;
        labelNegativeFillColor.Text = "&Color:";
        colorPickerNegativeFillColor.Location = new System.Drawing.Point(205, 8);
        colorPickerNegativeFillColor.Name = "colorPickerNegativeFillColor";
        colorPickerNegativeFillColor.Size = new System.Drawing.Size(100, 21);
        colorPickerNegativeFillColor.TabIndex = 3;
        colorPickerNegativeFillColor.Text = "themeColorPickerDropDown1";
        colorPickerNegativeFillColor.AddColorChangedHandler(new EventHandler(OnColorChanged));
        comboBoxNegativeBorderColorType.DropDownStyle = ComboBoxStyle.DropDownList;
        comboBoxNegativeBorderColorType.FormattingEnabled = true;
        comboBoxNegativeBorderColorType.Location = new System.Drawing.Point(47, 40);
        comboBoxNegativeBorderColorType.Name = "comboBoxNegativeBorderColorType";
        comboBoxNegativeBorderColorType.Size = new System.Drawing.Size(108, 21);
        comboBoxNegativeBorderColorType.TabIndex = 5;
        comboBoxNegativeBorderColorType.SelectedIndexChanged += OnSelectedIndexChanged;
        labelNegativeBorderColor.Anchor = AnchorStyles.Left;
        labelNegativeBorderColor.AutoSize = true;
        labelNegativeBorderColor.Location = new System.Drawing.Point(168, 44);
        labelNegativeBorderColor.Margin = new Padding(10, 0, 0, 0);
        labelNegativeBorderColor.Name = "labelNegativeBorderColor";
        labelNegativeBorderColor.Size = new System.Drawing.Size(34, 13);
        labelNegativeBorderColor.TabIndex = 6;
        labelNegativeBorderColor.Text = "&Color:";
        colorPickerNegativeBorderColor.Location = new System.Drawing.Point(205, 40);
        colorPickerNegativeBorderColor.Name = "colorPickerNegativeBorderColor";
        colorPickerNegativeBorderColor.Size = new System.Drawing.Size(100, 21);
        colorPickerNegativeBorderColor.TabIndex = 7;
        colorPickerNegativeBorderColor.Text = "themeColorPickerDropDown1";
        colorPickerNegativeBorderColor.AddColorChangedHandler(new EventHandler(OnColorChanged));
        tableLayoutPanelMain.SetColumnSpan(lineLabelBarFormat, 4);
        lineLabelBarFormat.Dock = DockStyle.Top;
        lineLabelBarFormat.Location = new System.Drawing.Point(3, 82);
        lineLabelBarFormat.Name = "lineLabelBarFormat";
        lineLabelBarFormat.Size = new System.Drawing.Size(474, 15);
        lineLabelBarFormat.TabIndex = 6;
        lineLabelBarFormat.TabStop = false;
        lineLabelBarFormat.Text = "Bar format";
        textBoxMinimum.Dock = DockStyle.Fill;
        textBoxMinimum.Location = new System.Drawing.Point(60, 13);
        textBoxMinimum.Name = "textBoxMinimum";
        textBoxMinimum.Size = new System.Drawing.Size(216, 20);
        textBoxMinimum.TabIndex = 1;
        comboBoxMinimumType.DropDownStyle = ComboBoxStyle.DropDownList;
        comboBoxMinimumType.FormattingEnabled = true;
        comboBoxMinimumType.Location = new System.Drawing.Point(289, 13);
        comboBoxMinimumType.Margin = new Padding(10, 3, 3, 3);
        comboBoxMinimumType.Name = "comboBoxMinimumType";
        comboBoxMinimumType.Size = new System.Drawing.Size(100, 21);
        comboBoxMinimumType.TabIndex = 2;
        comboBoxMinimumType.SelectedIndexChanged += OnSelectedIndexChanged;
        labelMinimum.Anchor = AnchorStyles.Left;
        labelMinimum.AutoSize = true;
        labelMinimum.Location = new System.Drawing.Point(3, 17);
        labelMinimum.Margin = new Padding(3, 0, 0, 0);
        labelMinimum.Name = "labelMinimum";
        labelMinimum.Size = new System.Drawing.Size(51, 13);
        labelMinimum.TabIndex = 0;
        labelMinimum.Text = "M&inimum:";
        labelMaximum.Anchor = AnchorStyles.Left;
        labelMaximum.AutoSize = true;
        labelMaximum.Location = new System.Drawing.Point(3, 49);
        labelMaximum.Margin = new Padding(3, 0, 0, 0);
        labelMaximum.Name = "labelMaximum";
        labelMaximum.Size = new System.Drawing.Size(54, 13);
        labelMaximum.TabIndex = 3;
        labelMaximum.Text = "M&aximum:";
        comboBoxMaximumType.DropDownStyle = ComboBoxStyle.DropDownList;
        comboBoxMaximumType.FormattingEnabled = true;
        comboBoxMaximumType.Location = new System.Drawing.Point(289, 45);
        comboBoxMaximumType.Margin = new Padding(10, 3, 3, 3);
        comboBoxMaximumType.Name = "comboBoxMaximumType";
        comboBoxMaximumType.Size = new System.Drawing.Size(100, 21);
        comboBoxMaximumType.TabIndex = 5;
        comboBoxMaximumType.SelectedIndexChanged += OnSelectedIndexChanged;
        textBoxMaximum.Dock = DockStyle.Fill;
        textBoxMaximum.Location = new System.Drawing.Point(60, 45);
        textBoxMaximum.Name = "textBoxMaximum";
        textBoxMaximum.Size = new System.Drawing.Size(216, 20);
        textBoxMaximum.TabIndex = 4;
        tableLayoutPanelBarFormat.AutoSize = true;
        tableLayoutPanelBarFormat.AutoSizeMode = AutoSizeMode.GrowAndShrink;
        tableLayoutPanelBarFormat.ColumnCount = 4;
        tableLayoutPanelMain.SetColumnSpan(tableLayoutPanelBarFormat, 4);
        tableLayoutPanelBarFormat.ColumnStyles.Add(new ColumnStyle());
        tableLayoutPanelBarFormat.ColumnStyles.Add(new ColumnStyle());
        tableLayoutPanelBarFormat.ColumnStyles.Add(new ColumnStyle());
        tableLayoutPanelBarFormat.ColumnStyles.Add(new ColumnStyle());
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
        tableLayoutPanelBarFormat.RowStyles.Add(new RowStyle(SizeType.Absolute, 5f));
        tableLayoutPanelBarFormat.RowStyles.Add(new RowStyle());
        tableLayoutPanelBarFormat.RowStyles.Add(new RowStyle(SizeType.Absolute, 5f));
        tableLayoutPanelBarFormat.RowStyles.Add(new RowStyle());
        tableLayoutPanelBarFormat.Size = new System.Drawing.Size(308, 64);
        tableLayoutPanelBarFormat.TabIndex = 7;
        labelBorderType.Anchor = AnchorStyles.Left;
        labelBorderType.AutoSize = true;
        labelBorderType.Location = new System.Drawing.Point(3, 44);
        labelBorderType.Margin = new Padding(3, 0, 0, 0);
        labelBorderType.Name = "labelBorderType";
        labelBorderType.Size = new System.Drawing.Size(41, 13);
        labelBorderType.TabIndex = 4;
        labelBorderType.Text = "&Border:";
        labelFillType.Anchor = AnchorStyles.Left;
        labelFillType.AutoSize = true;
        labelFillType.Location = new System.Drawing.Point(3, 12);
        labelFillType.Margin = new Padding(3, 0, 0, 0);
        labelFillType.Name = "labelFillType";
        labelFillType.Size = new System.Drawing.Size(22, 13);
        labelFillType.TabIndex = 0;
        labelFillType.Text = "&Fill:";
        comboBoxFillType.DropDownStyle = ComboBoxStyle.DropDownList;
        comboBoxFillType.FormattingEnabled = true;
        comboBoxFillType.Location = new System.Drawing.Point(47, 8);
        comboBoxFillType.Name = "comboBoxFillType";
        comboBoxFillType.Size = new System.Drawing.Size(108, 21);
        comboBoxFillType.TabIndex = 1;
        comboBoxFillType.SelectedIndexChanged += OnSelectedIndexChanged;
        labelFillColor.Anchor = AnchorStyles.Left;
        labelFillColor.AutoSize = true;
        labelFillColor.Location = new System.Drawing.Point(168, 12);
        labelFillColor.Margin = new Padding(10, 0, 0, 0);
        labelFillColor.Name = "labelFillColor";
        labelFillColor.Size = new System.Drawing.Size(34, 13);
        labelFillColor.TabIndex = 2;
        labelFillColor.Text = "&Color:";
        colorPickerFillColor.Location = new System.Drawing.Point(205, 8);
        colorPickerFillColor.Name = "colorPickerFillColor";
        colorPickerFillColor.Size = new System.Drawing.Size(100, 21);
        colorPickerFillColor.TabIndex = 3;
        colorPickerFillColor.Text = "themeColorPickerDropDown1";
        colorPickerFillColor.AddColorChangedHandler(new EventHandler(OnColorChanged));
        comboBoxBorderType.DropDownStyle = ComboBoxStyle.DropDownList;
        comboBoxBorderType.FormattingEnabled = true;
        comboBoxBorderType.Location = new System.Drawing.Point(47, 40);
        comboBoxBorderType.Name = "comboBoxBorderType";
        comboBoxBorderType.Size = new System.Drawing.Size(108, 21);
        comboBoxBorderType.TabIndex = 5;
        comboBoxBorderType.SelectedIndexChanged += OnSelectedIndexChanged;
        labelBorderColor.Anchor = AnchorStyles.Left;
        labelBorderColor.AutoSize = true;
        labelBorderColor.Location = new System.Drawing.Point(168, 44);
        labelBorderColor.Margin = new Padding(10, 0, 0, 0);
        labelBorderColor.Name = "labelBorderColor";
        labelBorderColor.Size = new System.Drawing.Size(34, 13);
        labelBorderColor.TabIndex = 6;
        labelBorderColor.Text = "&Color:";
        colorPickerBorderColor.Location = new System.Drawing.Point(205, 40);
        colorPickerBorderColor.Name = "colorPickerBorderColor";
        colorPickerBorderColor.Size = new System.Drawing.Size(100, 21);
        colorPickerBorderColor.TabIndex = 7;
        colorPickerBorderColor.Text = "themeColorPickerDropDown1";
        colorPickerBorderColor.AddColorChangedHandler(new EventHandler(OnColorChanged));
        AutoScaleDimensions = new System.Drawing.SizeF(6f, 13f);
        AutoScaleMode = AutoScaleMode.Font;
        AutoSize = true;
        Controls.Add(tableLayoutPanelMain);
        Margin = new Padding(0);
        Name = "PanelCFDatabar";
        Size = new System.Drawing.Size(480, 480);
        tableLayoutPanelMain.ResumeLayout(false);
        tableLayoutPanelMain.PerformLayout();
        tableLayoutPanelNegativeFormat.ResumeLayout(false);
        tableLayoutPanelNegativeFormat.PerformLayout();
        tableLayoutPanelBarFormat.ResumeLayout(false);
        tableLayoutPanelBarFormat.PerformLayout();
        ResumeLayout(false);
        PerformLayout();
    }

    private TableLayoutPanel tableLayoutPanelMain;
    private LineLabel lineLabelNegativeFormat;
    private TableLayoutPanel tableLayoutPanelNegativeFormat;
    private Label labelNegativeBorderType;
    private Label labelNegativeFillType;
    private ComboBox comboBoxNegativeColorType;
    private Label labelNegativeFillColor;
    private ColorPicker colorPickerNegativeFillColor;
    private ComboBox comboBoxNegativeBorderColorType;
    private Label labelNegativeBorderColor;
    private ColorPicker colorPickerNegativeBorderColor;
    private LineLabel lineLabelBarFormat;
    private TextBox textBoxMinimum;
    private ComboBox comboBoxMinimumType;
    private Label labelMinimum;
    private Label labelMaximum;
    private ComboBox comboBoxMaximumType;
    private TextBox textBoxMaximum;
    private TableLayoutPanel tableLayoutPanelBarFormat;
    private Label labelBorderType;
    private Label labelFillType;
    private ComboBox comboBoxFillType;
    private Label labelFillColor;
    private ColorPicker colorPickerFillColor;
    private ComboBox comboBoxBorderType;
    private Label labelBorderColor;
    private ColorPicker colorPickerBorderColor;
    /// <summary>
    /// Supplies the format condition being edited; it is set once in the constructor.
    /// </summary>
    private ConditionHost host;
    /// <summary>
    /// These wrap textBoxMinimum and textBoxMaximum and are used only to write loaded values back
    /// into them.
    /// </summary>
    private ComparisonInput minimumInput;
    private ComparisonInput maximumInput;
    private System.ComponentModel.IContainer components;
}
