/*
 * Edits data validation for the selected spreadsheet range on three tabs: criteria, input message
 * and error alert. LoadValidation copies a ValidationModel read for the range into the controls.
 * Each user edit runs RestorePreviousSelections, which asks ConfigureLabelsAndControls which
 * fields the chosen type and operator need, then shows, hides, enables and relabels controls to
 * match. Apply and Clear share one click handler. ApplyValidation either sends a clear command or
 * fills an ApplyValidationCommand's parameters from the controls, and if the command fails the
 * buttons' earlier enabled states come back.
 */
using System;
using System.Windows.Forms;
using SpreadsheetGear;

internal class ValidationPanel : PanelBase
{
    /// <summary>
    /// Set true before each apply or clear. ApplyValidation overwrites it with the result of
    /// ApplyCommand, and the click handler reads it afterwards to decide whether to restore the
    /// buttons' prior enabled states.
    /// </summary>
    bool _okPressed;
    System.ComponentModel.IContainer components;
    TableLayoutPanel _mainTableLayoutPanel;
    TableLayoutPanel _inputMessageTableLayoutPanel;
    CheckBox _showInputMessageCheckBox;
    Label _labelInputTitle;
    TextBox _inputTitleTextBox;
    Label _labelInputMessage;
    TextBox _inputMessageTextBox;
    TableLayoutPanel _errorAlertTableLayoutPanel;
    CheckBox _showErrorAlertCheckBox;
    Label _labelAlertStyle;
    Label _labelErrorTitle;
    Label _labelErrorMessage;
    ComboBox _alertStyleComboBox;
    TextBox _errorTitleTextBox;
    TextBox _errorMessageTextBox;
    TabControl _mainTabControl;
    TabPage _criteriaTabPage;
    TabPage _inputMessageTabPage;
    TabPage _errorAlertTabPage;
    TableLayoutPanel _criteriaTableLayoutPanel;
    Label _labelType;
    Label _labelOperator;
    Label _labelFormula1;
    Label _labelFormula2;
    ComboBox _typeComboBox;
    ComboBox _operatorComboBox;
    TextBox _formula1TextBox;
    TextBox _formula2TextBox;
    TableLayoutPanel _criteriaOptionsTableLayoutPanel;
    CheckBox _ignoreBlankCheckBox;
    CheckBox _inCellDropdownCheckBox;
    TableLayoutPanel _buttonsTableLayoutPanel;
    Button _buttonApply;
    Button _buttonClear;

    /// <summary>
    /// Passes a null host to the main constructor.
    /// </summary>
    public ValidationPanel()
        : this((ParentHost)null)
    {
    }

    internal ValidationPanel(ParentHost form)
        : base(form)
    {
        // The controls must exist before the combo boxes below can be bound.
        InitializeComponent();

        // Holds the settings read back for a range; LoadValidation fills it and then copies it
        // into the controls.
        _settings = new ValidationModel();

        // Each combo box is filled from the display strings of its list, and InitListControlForms
        // then gets that list's length.
        PickerLayout.BindListControl(_typeComboBox, PickerLayout.GetDisplayList(PickerLayout.ValidationTypeList));
        InitListControlForms(_typeComboBox, PickerLayout.ValidationTypeList.Length);

        PickerLayout.BindListControl(_operatorComboBox, PickerLayout.GetDisplayList(PickerLayout.ValidationOperatorList));
        InitListControlForms(_operatorComboBox, PickerLayout.ValidationOperatorList.Length);

        PickerLayout.BindListControl(_alertStyleComboBox, PickerLayout.GetDisplayList(PickerLayout.ValidationAlertStyleList));
        InitListControlForms(_alertStyleComboBox, PickerLayout.ValidationAlertStyleList.Length);
    }

    internal override void RefreshEnabledState()
    {
        // Controls are reconfigured only while the panel is enabled.
        this.Enabled = GetPanelParams().PanelsEnabled();

        if (this.Enabled)
        {
            // Passing false means Apply stays enabled only when the selected range has no
            // validation defined.
            RestorePreviousSelections(false);
        }
    }

    internal override void LoadValidation()
    {
        // When LoadSettingsForRange returns false nothing below runs, so the controls keep
        // whatever they showed before.
        if (_settings.LoadSettingsForRange(GetRange()))
        {
            // The enum values are turned back into combo text so that the matching list item is
            // selected.
            _typeComboBox.Text = PickerLayout.GetValidationTypeInternalString(_settings.Type);
            _operatorComboBox.Text = PickerLayout.GetValidationOperatorInternalString(_settings.OperatorType);
            _alertStyleComboBox.Text = PickerLayout.GetValidationAlertStyleInternalString(_settings.AlertStyle);
            PickerLayout.SetCheckBoxValues(_ignoreBlankCheckBox, _settings.IgnoreBlank, true, true);
            PickerLayout.SetCheckBoxValues(_inCellDropdownCheckBox, _settings.InCellDropdown, true, true);

            _formula1TextBox.Text = _settings.Formula1;
            _formula2TextBox.Text = _settings.Formula2;

            _inputTitleTextBox.Text = _settings.InputTitle;
            _inputMessageTextBox.Text = _settings.InputMessage;
            _errorTitleTextBox.Text = _settings.ErrorTitle;
            _errorMessageTextBox.Text = _settings.ErrorMessage;

            PickerLayout.SetCheckBoxValues(_showInputMessageCheckBox, _settings.ShowInput, true, true);
            PickerLayout.SetCheckBoxValues(_showErrorAlertCheckBox, _settings.ShowError, true, true);
        }
    }

    void ApplyButton_Click(object sender, EventArgs e)
    {
        // Apply and Clear are both wired to this handler, so sender tells which one was pressed.
        // The enabled states are captured before the call so they can be put back if the operation
        // fails.
        bool enabledStateButtonApply = _buttonApply.Enabled;
        bool enabledStateButtonClear = _buttonClear.Enabled;

        _okPressed = true;
        ApplyFunction(sender);

        // A false _okPressed means ApplyCommand reported failure, so the buttons return to their
        // state from before the click.
        if (!_okPressed)
        {
            _buttonClear.Enabled = enabledStateButtonClear;
            _buttonApply.Enabled = enabledStateButtonApply;
        }
    }

    internal override void ApplyValidation(object sender)
    {
        // With no workbook or range nothing is sent, and _okPressed keeps the true set by the
        // click handler.
        if (HasWorkbookAndRange)
        {
            ClearValidationCommand clearValidationCommand;
            // Clear takes this early return, so it reads none of the control values below.
            if (sender == _buttonClear)
            {
                clearValidationCommand = new ClearValidationCommand(SelectedRange);
                _okPressed = ApplyCommand(clearValidationCommand);
                return;
            }

            ValidationType validationTypeFromSelection = PickerLayout.GetValidationType(_typeComboBox.Text);
            ValidationAlertStyle validationAlertStyleFromSelection = PickerLayout.GetValidationAlertStyle(_alertStyleComboBox.Text);
            ValidationOperator validationOperatorFromSelection = PickerLayout.GetValidationOperator(_operatorComboBox.Text);
            string formula1FromSelection = null;
            string formula2FromSelection = null;

            bool operatorEnabled, ignoreBlankEnabled, inCellDropdownEnabled, 
                firstExpressionRequired, secondExpressionRequired;
            string labelFormula1Text, labelFormula2Text;

            // Only the two required flags are used here. They decide whether each formula is sent,
            // by the same rules that decide whether the formula boxes are visible.
            ConfigureLabelsAndControls(out operatorEnabled, out ignoreBlankEnabled, 
                out inCellDropdownEnabled,
                out firstExpressionRequired, out secondExpressionRequired, out labelFormula1Text, out labelFormula2Text);

            // A formula whose box is hidden goes out as null rather than as leftover text. For
            // example, switching the operator to Equal can leave an old maximum in the second box,
            // but Formula2 is sent as null.
            if (!firstExpressionRequired)
            {
                formula1FromSelection = null;
            }
            else
            {
                formula1FromSelection = _formula1TextBox.Text;
            }

            if (!secondExpressionRequired)
            {
                formula2FromSelection = null;
            }
            else
            {
                formula2FromSelection = _formula2TextBox.Text;
            }

            ApplyValidationCommand setValidationCommand = new ApplyValidationCommand(SelectedRange);

            // The command's parameter object is filled in place before ApplyCommand runs.
            ValidationModel validationParam = setValidationCommand.GetParameters();

            // Set the values
            validationParam.Type = validationTypeFromSelection;
            validationParam.AlertStyle = validationAlertStyleFromSelection;
            validationParam.OperatorType = validationOperatorFromSelection;
            validationParam.Formula1 = formula1FromSelection;
            validationParam.Formula2 = formula2FromSelection;

            // Titles and messages are sent even when their show check box is unchecked and the
            // boxes are disabled.
            validationParam.InputTitle = _inputTitleTextBox.Text;
            validationParam.InputMessage = _inputMessageTextBox.Text;
            validationParam.ErrorTitle = _errorTitleTextBox.Text;
            validationParam.ErrorMessage = _errorMessageTextBox.Text;

            validationParam.IgnoreBlank = _ignoreBlankCheckBox.Checked;
            validationParam.InCellDropdown = _inCellDropdownCheckBox.Checked;

            validationParam.ShowInput = _showInputMessageCheckBox.Checked;
            validationParam.ShowError = _showErrorAlertCheckBox.Checked;

            _okPressed = ApplyCommand(setValidationCommand);
        }
    }

    void SomeValueChanged(object sender, EventArgs e)
    {
        // Skipped while NonInteractive() reports true. Otherwise the edit counts as a change,
        // which turns Apply on.
        if (NonInteractive())
        {
            return;
        }

        RestorePreviousSelections(true);
    }

    void CheckBox_CheckedChanged(object sender, EventArgs e)
    {
        if (NonInteractive())
        {
            return;
        }

        RestorePreviousSelections(true);
    }

    void ComboBox_SelectedIndexChanged(object sender, EventArgs e)
    {
        if (NonInteractive())
        {
            return;
        }

        RestorePreviousSelections(true);
    }

    /// <summary>
    /// Reconfigures the controls from the current selections. When valuesChanged is true, Apply is
    /// forced on; when it is false, Apply is on only if the range has no validation defined.
    /// </summary>
    void RestorePreviousSelections(bool valuesChanged)
    {
        // The updates sit between BeginNonInteractive and EndNonInteractive. The finally block
        // makes the end call run even if an update throws.
        BeginNonInteractive();
        try
        {
            bool operatorEnabled, ignoreBlankEnabled, inCellDropdownEnabled,
                firstExpressionRequired, secondExpressionRequired;
            string labelFormula1Text, labelFormula2Text;
            ConfigureLabelsAndControls(out operatorEnabled, out ignoreBlankEnabled, 
                out inCellDropdownEnabled,
                out firstExpressionRequired, out secondExpressionRequired, out labelFormula1Text, out labelFormula2Text);

            // Each show check box enables or disables every input on its own tab.
            bool showInput = _showInputMessageCheckBox.Checked;
            bool showError = _showErrorAlertCheckBox.Checked;

            _labelOperator.Enabled = operatorEnabled;
            _operatorComboBox.Enabled = operatorEnabled;

            _labelFormula1.Text = labelFormula1Text;
            _labelFormula1.Visible = firstExpressionRequired;
            _formula1TextBox.Visible = firstExpressionRequired;

            _labelFormula2.Text = labelFormula2Text;
            _labelFormula2.Visible = secondExpressionRequired;
            _formula2TextBox.Visible = secondExpressionRequired;

            _ignoreBlankCheckBox.Enabled = ignoreBlankEnabled;
            _inCellDropdownCheckBox.Enabled = inCellDropdownEnabled;

            _labelInputTitle.Enabled = showInput;
            _labelInputMessage.Enabled = showInput;
            _inputTitleTextBox.Enabled = showInput;
            _inputMessageTextBox.Enabled = showInput;

            _labelAlertStyle.Enabled = showError;
            _labelErrorTitle.Enabled = showError;
            _labelErrorMessage.Enabled = showError;
            _alertStyleComboBox.Enabled = showError;
            _errorTitleTextBox.Enabled = showError;
            _errorMessageTextBox.Enabled = showError;

            _buttonApply.Enabled = (valuesChanged || (!SelectedRange.ValidationDefined));
            // Clear depends only on whether the range has validation, not on any edits.
            _buttonClear.Enabled = SelectedRange.HasValidation;
        }
        finally
        {
            EndNonInteractive();
        }
    }

    /// <summary>
    /// Works out the layout for the chosen type and operator without touching any control. This
    /// lets RestorePreviousSelections and ApplyValidation share the same rules.
    /// </summary>
    void ConfigureLabelsAndControls(out bool operatorEnabled, out bool ignoreBlankEnabled, out bool inCellDropdownEnabled, out bool firstExpressionRequired,
                                     out bool secondExpressionRequired, out string labelFormula1Text, out string labelFormula2Text)
    {
        ValidationType validationTypeFromSelection = PickerLayout.GetValidationType(_typeComboBox.Text);
        ValidationOperator validationOperatorFromSelection = PickerLayout.GetValidationOperator(_operatorComboBox.Text);

        operatorEnabled = true;
        ignoreBlankEnabled = true;
        // Defaults before the switch: operator and ignore blank are on, in-cell dropdown is off,
        // and there are no formula labels.
        inCellDropdownEnabled = false;
        labelFormula1Text = "";
        labelFormula2Text = "";

        bool twoValuesRequired;
        // The six comparison operators listed need one value. Any other operator is treated as a
        // range that needs two.
        switch (validationOperatorFromSelection)
        {
            case ValidationOperator.Equal:
            case ValidationOperator.NotEqual:
            case ValidationOperator.Greater:
            case ValidationOperator.Less:
            case ValidationOperator.GreaterEqual:
            case ValidationOperator.LessEqual:
                twoValuesRequired = false;
                break;
            default:
                twoValuesRequired = true;
                break;
        }

        // The & in each label text marks the access key letter.
        switch (validationTypeFromSelection)
        {
            case ValidationType.WholeNumber:
            case ValidationType.Decimal:
            case ValidationType.TextLength:
                if (twoValuesRequired)
                {
                    labelFormula1Text = "&Minimum:";
                    labelFormula2Text = "Ma&ximum:";
                }
                else
                {
                    labelFormula1Text = "&Value:";
                }
                break;

            // List and Custom ignore the operator: each shows one formula box and disables the
            // operator combo, and only List enables the in-cell dropdown.
            case ValidationType.List:
                operatorEnabled = false;
                labelFormula1Text = "Input &source:";
                inCellDropdownEnabled = true;
                break;

            // Example: Date with a two-value operator gives "B&egin date:" and "E&nd date:", so
            // both boxes are required; with Greater it gives only "&Date:".
            case ValidationType.Date:
                if (twoValuesRequired)
                {
                    labelFormula1Text = "B&egin date:";
                    labelFormula2Text = "E&nd date:";
                }
                else
                {
                    labelFormula1Text = "&Date:";
                }
                break;

            case ValidationType.Time:
                if (twoValuesRequired)
                {
                    labelFormula1Text = "B&egin time:";
                    labelFormula2Text = "E&nd time:";
                }
                else
                {
                    labelFormula1Text = "Ti&me:";
                }
                break;

            case ValidationType.Custom:
                operatorEnabled = false;
                labelFormula1Text = "&Formula:";
                break;

            // Any type not listed above leaves both labels empty. No formula box then shows, and
            // operator and ignore blank are disabled.
            default:
                operatorEnabled = false;
                ignoreBlankEnabled = false;
                break;
        }

        // The required flags come only from whether a label was set. A new case must set its label
        // text to get a formula box.
        firstExpressionRequired = labelFormula1Text.Length > 0;
        secondExpressionRequired = labelFormula2Text.Length > 0;
    }

    internal override IButtonControl DefaultButton
    {
        get { return _buttonApply; }
    }

    internal override PanelCategory Category
    {
        get { return PanelCategory.Validation; }
    }

    internal override string Instruction
    {
        get { return "Use the Apply or Clear buttons to update validation"; }
    }

    bool HasWorkbookAndRange
    {
        get { return GetPanelParams().HasWorkbookAndRange(); }
    }

    IRange SelectedRange
    {
        // Fetched anew from the panel parameters on every access rather than cached.
        get { return GetPanelParams().GetSelectedRange(); }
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
    /// Builds the three tab pages and the button row. It wires every text box to SomeValueChanged,
    /// every check box to CheckBox_CheckedChanged, every combo box to ComboBox_SelectedIndexChanged
    /// and both buttons to ApplyButton_Click.
    /// </summary>
    void InitializeComponent()
    {
        _mainTableLayoutPanel = new TableLayoutPanel();
        _mainTabControl = new TabControl();
        _criteriaTabPage = new TabPage();
        _criteriaTableLayoutPanel = new TableLayoutPanel();
        _labelType = new Label();
        _labelOperator = new Label();
        _labelFormula1 = new Label();
        _labelFormula2 = new Label();
        _formula1TextBox = new TextBox();
        _formula2TextBox = new TextBox();
        _typeComboBox = new ComboBox();
        _operatorComboBox = new ComboBox();
        _criteriaOptionsTableLayoutPanel = new TableLayoutPanel();
        _ignoreBlankCheckBox = new CheckBox();
        _inCellDropdownCheckBox = new CheckBox();
        _inputMessageTabPage = new TabPage();
        _inputMessageTableLayoutPanel = new TableLayoutPanel();
        _showInputMessageCheckBox = new CheckBox();
        _labelInputTitle = new Label();
        _inputTitleTextBox = new TextBox();
        _labelInputMessage = new Label();
        _inputMessageTextBox = new TextBox();
        _errorAlertTabPage = new TabPage();
        _errorAlertTableLayoutPanel = new TableLayoutPanel();
        _showErrorAlertCheckBox = new CheckBox();
        _labelAlertStyle = new Label();
        _alertStyleComboBox = new ComboBox();
        _labelErrorTitle = new Label();
        _errorTitleTextBox = new TextBox();
        _labelErrorMessage = new Label();
        _errorMessageTextBox = new TextBox();
        _buttonsTableLayoutPanel = new TableLayoutPanel();
        _buttonApply = new Button();
        _buttonClear = new Button();
        _mainTableLayoutPanel.SuspendLayout();
        _mainTabControl.SuspendLayout();
        _criteriaTabPage.SuspendLayout();
        _criteriaTableLayoutPanel.SuspendLayout();
        _criteriaOptionsTableLayoutPanel.SuspendLayout();
        _inputMessageTabPage.SuspendLayout();
        _inputMessageTableLayoutPanel.SuspendLayout();
        _errorAlertTabPage.SuspendLayout();
        _errorAlertTableLayoutPanel.SuspendLayout();
        _buttonsTableLayoutPanel.SuspendLayout();
        this.SuspendLayout();
        // 
        // tableLayoutPanelMain
        // 
        _mainTableLayoutPanel.ColumnCount = 1;
        _mainTableLayoutPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
        _mainTableLayoutPanel.Controls.Add(_mainTabControl, 0, 0);
        _mainTableLayoutPanel.Controls.Add(_buttonsTableLayoutPanel, 0, 1);
        _mainTableLayoutPanel.Dock = DockStyle.Fill;
        _mainTableLayoutPanel.Location = new System.Drawing.Point(0, 0);
        _mainTableLayoutPanel.Margin = new Padding(0);
        _mainTableLayoutPanel.MinimumSize = new System.Drawing.Size(380, 330);
        _mainTableLayoutPanel.Name = "tableLayoutPanelMain";
        _mainTableLayoutPanel.Padding = new Padding(8);
        _mainTableLayoutPanel.RowCount = 2;
        _mainTableLayoutPanel.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
        _mainTableLayoutPanel.RowStyles.Add(new RowStyle());
        _mainTableLayoutPanel.RowStyles.Add(new RowStyle(SizeType.Absolute, 20F));
        _mainTableLayoutPanel.Size = new System.Drawing.Size(480, 480);
        _mainTableLayoutPanel.TabIndex = 0;
        // 
        // tabControlMain
        // 
        _mainTabControl.Controls.Add(_criteriaTabPage);
        _mainTabControl.Controls.Add(_inputMessageTabPage);
        _mainTabControl.Controls.Add(_errorAlertTabPage);
        _mainTabControl.Dock = DockStyle.Fill;
        _mainTabControl.Location = new System.Drawing.Point(11, 11);
        _mainTabControl.Name = "tabControlMain";
        _mainTabControl.SelectedIndex = 0;
        _mainTabControl.Size = new System.Drawing.Size(458, 423);
        _mainTabControl.TabIndex = 0;
        // 
        // tabPageCriteria
        // 
        _criteriaTabPage.Controls.Add(_criteriaTableLayoutPanel);
        _criteriaTabPage.Location = new System.Drawing.Point(4, 22);
        _criteriaTabPage.Name = "tabPageCriteria";
        _criteriaTabPage.Padding = new Padding(3);
        _criteriaTabPage.Size = new System.Drawing.Size(450, 397);
        _criteriaTabPage.TabIndex = 0;
        _criteriaTabPage.Text = "Criteria";
        _criteriaTabPage.UseVisualStyleBackColor = true;
        // 
        // tableLayoutPanelCriteria
        // 
        _criteriaTableLayoutPanel.AutoSize = true;
        _criteriaTableLayoutPanel.AutoSizeMode = AutoSizeMode.GrowAndShrink;
        _criteriaTableLayoutPanel.ColumnCount = 2;
        _criteriaTableLayoutPanel.ColumnStyles.Add(new ColumnStyle());
        _criteriaTableLayoutPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
        _criteriaTableLayoutPanel.Controls.Add(_labelType, 0, 0);
        _criteriaTableLayoutPanel.Controls.Add(_labelOperator, 0, 3);
        _criteriaTableLayoutPanel.Controls.Add(_labelFormula1, 0, 6);
        _criteriaTableLayoutPanel.Controls.Add(_labelFormula2, 0, 9);
        _criteriaTableLayoutPanel.Controls.Add(_formula1TextBox, 0, 7);
        _criteriaTableLayoutPanel.Controls.Add(_formula2TextBox, 0, 10);
        _criteriaTableLayoutPanel.Controls.Add(_typeComboBox, 0, 1);
        _criteriaTableLayoutPanel.Controls.Add(_operatorComboBox, 0, 4);
        _criteriaTableLayoutPanel.Controls.Add(_criteriaOptionsTableLayoutPanel, 1, 1);
        _criteriaTableLayoutPanel.Dock = DockStyle.Fill;
        _criteriaTableLayoutPanel.Location = new System.Drawing.Point(3, 3);
        _criteriaTableLayoutPanel.Name = "tableLayoutPanelCriteria";
        _criteriaTableLayoutPanel.Padding = new Padding(8);
        _criteriaTableLayoutPanel.RowCount = 11;
        _criteriaTableLayoutPanel.RowStyles.Add(new RowStyle());
        _criteriaTableLayoutPanel.RowStyles.Add(new RowStyle());
        _criteriaTableLayoutPanel.RowStyles.Add(new RowStyle(SizeType.Absolute, 5F));
        _criteriaTableLayoutPanel.RowStyles.Add(new RowStyle());
        _criteriaTableLayoutPanel.RowStyles.Add(new RowStyle());
        _criteriaTableLayoutPanel.RowStyles.Add(new RowStyle(SizeType.Absolute, 10F));
        _criteriaTableLayoutPanel.RowStyles.Add(new RowStyle());
        _criteriaTableLayoutPanel.RowStyles.Add(new RowStyle());
        _criteriaTableLayoutPanel.RowStyles.Add(new RowStyle(SizeType.Absolute, 5F));
        _criteriaTableLayoutPanel.RowStyles.Add(new RowStyle());
        _criteriaTableLayoutPanel.RowStyles.Add(new RowStyle());
        _criteriaTableLayoutPanel.Size = new System.Drawing.Size(444, 391);
        _criteriaTableLayoutPanel.TabIndex = 0;
        // 
        // labelType
        // 
        _labelType.Anchor = AnchorStyles.Left;
        _labelType.AutoSize = true;
        _labelType.Location = new System.Drawing.Point(11, 8);
        _labelType.Name = "labelType";
        _labelType.Size = new System.Drawing.Size(34, 13);
        _labelType.TabIndex = 0;
        _labelType.Text = "&Type:";
        // 
        // labelOperator
        // 
        _labelOperator.Anchor = AnchorStyles.Left;
        _labelOperator.AutoSize = true;
        _labelOperator.Location = new System.Drawing.Point(11, 53);
        _labelOperator.Name = "labelOperator";
        _labelOperator.Size = new System.Drawing.Size(51, 13);
        _labelOperator.TabIndex = 2;
        _labelOperator.Text = "&Operator:";
        // 
        // labelFormula1
        // 
        _labelFormula1.AutoSize = true;
        _criteriaTableLayoutPanel.SetColumnSpan(_labelFormula1, 2);
        _labelFormula1.Location = new System.Drawing.Point(11, 103);
        _labelFormula1.Name = "labelFormula1";
        _labelFormula1.Size = new System.Drawing.Size(70, 13);
        _labelFormula1.TabIndex = 4;
        _labelFormula1.Text = "Formula One:";
        // 
        // labelFormula2
        // 
        _labelFormula2.AutoSize = true;
        _criteriaTableLayoutPanel.SetColumnSpan(_labelFormula2, 2);
        _labelFormula2.Location = new System.Drawing.Point(11, 147);
        _labelFormula2.Name = "labelFormula2";
        _labelFormula2.Size = new System.Drawing.Size(71, 13);
        _labelFormula2.TabIndex = 6;
        _labelFormula2.Text = "Formula Two:";
        // 
        // textBoxFormula1
        // 
        _criteriaTableLayoutPanel.SetColumnSpan(_formula1TextBox, 2);
        _formula1TextBox.Dock = DockStyle.Fill;
        _formula1TextBox.Location = new System.Drawing.Point(11, 119);
        _formula1TextBox.Name = "textBoxFormula1";
        _formula1TextBox.Size = new System.Drawing.Size(422, 20);
        _formula1TextBox.TabIndex = 5;
        _formula1TextBox.TextChanged += new EventHandler(SomeValueChanged);
        // 
        // textBoxFormula2
        // 
        _criteriaTableLayoutPanel.SetColumnSpan(_formula2TextBox, 2);
        _formula2TextBox.Dock = DockStyle.Fill;
        _formula2TextBox.Location = new System.Drawing.Point(11, 163);
        _formula2TextBox.Name = "textBoxFormula2";
        _formula2TextBox.Size = new System.Drawing.Size(422, 20);
        _formula2TextBox.TabIndex = 7;
        _formula2TextBox.TextChanged += new EventHandler(SomeValueChanged);
        // 
        // comboBoxType
        // 
        _typeComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
        _typeComboBox.FormattingEnabled = true;
        _typeComboBox.Location = new System.Drawing.Point(11, 24);
        _typeComboBox.Name = "comboBoxType";
        _typeComboBox.Size = new System.Drawing.Size(160, 21);
        _typeComboBox.TabIndex = 1;
        _typeComboBox.SelectedIndexChanged += new EventHandler(ComboBox_SelectedIndexChanged);
        // 
        // comboBoxOperator
        // 
        _operatorComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
        _operatorComboBox.FormattingEnabled = true;
        _operatorComboBox.Location = new System.Drawing.Point(11, 69);
        _operatorComboBox.Name = "comboBoxOperator";
        _operatorComboBox.Size = new System.Drawing.Size(160, 21);
        _operatorComboBox.TabIndex = 3;
        _operatorComboBox.SelectedIndexChanged += new EventHandler(ComboBox_SelectedIndexChanged);
        // 
        // tableLayoutPanelCriteriaOptions
        // 
        _criteriaOptionsTableLayoutPanel.AutoSize = true;
        _criteriaOptionsTableLayoutPanel.AutoSizeMode = AutoSizeMode.GrowAndShrink;
        _criteriaOptionsTableLayoutPanel.ColumnCount = 2;
        _criteriaOptionsTableLayoutPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 20F));
        _criteriaOptionsTableLayoutPanel.ColumnStyles.Add(new ColumnStyle());
        _criteriaOptionsTableLayoutPanel.Controls.Add(_ignoreBlankCheckBox, 1, 0);
        _criteriaOptionsTableLayoutPanel.Controls.Add(_inCellDropdownCheckBox, 1, 1);
        _criteriaOptionsTableLayoutPanel.Location = new System.Drawing.Point(177, 24);
        _criteriaOptionsTableLayoutPanel.Name = "tableLayoutPanelCriteriaOptions";
        _criteriaOptionsTableLayoutPanel.RowCount = 2;
        _criteriaTableLayoutPanel.SetRowSpan(_criteriaOptionsTableLayoutPanel, 4);
        _criteriaOptionsTableLayoutPanel.RowStyles.Add(new RowStyle());
        _criteriaOptionsTableLayoutPanel.RowStyles.Add(new RowStyle());
        _criteriaOptionsTableLayoutPanel.Size = new System.Drawing.Size(130, 46);
        _criteriaOptionsTableLayoutPanel.TabIndex = 8;
        // 
        // checkBoxIgnoreBlank
        // 
        _ignoreBlankCheckBox.AutoSize = true;
        _ignoreBlankCheckBox.Location = new System.Drawing.Point(23, 3);
        _ignoreBlankCheckBox.Name = "checkBoxIgnoreBlank";
        _ignoreBlankCheckBox.Size = new System.Drawing.Size(85, 17);
        _ignoreBlankCheckBox.TabIndex = 0;
        _ignoreBlankCheckBox.Text = "Ignore &blank";
        _ignoreBlankCheckBox.UseVisualStyleBackColor = true;
        _ignoreBlankCheckBox.CheckedChanged += new EventHandler(CheckBox_CheckedChanged);
        // 
        // checkBoxInCellDropdown
        // 
        _inCellDropdownCheckBox.AutoSize = true;
        _inCellDropdownCheckBox.Location = new System.Drawing.Point(23, 26);
        _inCellDropdownCheckBox.Name = "checkBoxInCellDropdown";
        _inCellDropdownCheckBox.Size = new System.Drawing.Size(104, 17);
        _inCellDropdownCheckBox.TabIndex = 1;
        _inCellDropdownCheckBox.Text = "&In-cell dropdown";
        _inCellDropdownCheckBox.UseVisualStyleBackColor = true;
        _inCellDropdownCheckBox.CheckedChanged += new EventHandler(CheckBox_CheckedChanged);
        // 
        // tabPageInputMessage
        // 
        _inputMessageTabPage.Controls.Add(_inputMessageTableLayoutPanel);
        _inputMessageTabPage.Location = new System.Drawing.Point(4, 22);
        _inputMessageTabPage.Name = "tabPageInputMessage";
        _inputMessageTabPage.Padding = new Padding(3);
        _inputMessageTabPage.Size = new System.Drawing.Size(450, 397);
        _inputMessageTabPage.TabIndex = 1;
        _inputMessageTabPage.Text = "Input Message";
        _inputMessageTabPage.UseVisualStyleBackColor = true;
        // 
        // tableLayoutPanelInputMessage
        // 
        _inputMessageTableLayoutPanel.AutoSize = true;
        _inputMessageTableLayoutPanel.AutoSizeMode = AutoSizeMode.GrowAndShrink;
        _inputMessageTableLayoutPanel.ColumnCount = 1;
        _inputMessageTableLayoutPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
        _inputMessageTableLayoutPanel.Controls.Add(_showInputMessageCheckBox, 0, 0);
        _inputMessageTableLayoutPanel.Controls.Add(_labelInputTitle, 0, 2);
        _inputMessageTableLayoutPanel.Controls.Add(_inputTitleTextBox, 0, 3);
        _inputMessageTableLayoutPanel.Controls.Add(_labelInputMessage, 0, 5);
        _inputMessageTableLayoutPanel.Controls.Add(_inputMessageTextBox, 0, 6);
        _inputMessageTableLayoutPanel.Dock = DockStyle.Fill;
        _inputMessageTableLayoutPanel.Location = new System.Drawing.Point(3, 3);
        _inputMessageTableLayoutPanel.Name = "tableLayoutPanelInputMessage";
        _inputMessageTableLayoutPanel.Padding = new Padding(8);
        _inputMessageTableLayoutPanel.RowCount = 7;
        _inputMessageTableLayoutPanel.RowStyles.Add(new RowStyle());
        _inputMessageTableLayoutPanel.RowStyles.Add(new RowStyle(SizeType.Absolute, 10F));
        _inputMessageTableLayoutPanel.RowStyles.Add(new RowStyle());
        _inputMessageTableLayoutPanel.RowStyles.Add(new RowStyle());
        _inputMessageTableLayoutPanel.RowStyles.Add(new RowStyle(SizeType.Absolute, 5F));
        _inputMessageTableLayoutPanel.RowStyles.Add(new RowStyle());
        _inputMessageTableLayoutPanel.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
        _inputMessageTableLayoutPanel.Size = new System.Drawing.Size(444, 391);
        _inputMessageTableLayoutPanel.TabIndex = 0;
        // 
        // checkBoxShowInputMessage
        // 
        _showInputMessageCheckBox.AutoSize = true;
        _showInputMessageCheckBox.Location = new System.Drawing.Point(11, 11);
        _showInputMessageCheckBox.Name = "checkBoxShowInputMessage";
        _showInputMessageCheckBox.Size = new System.Drawing.Size(214, 17);
        _showInputMessageCheckBox.TabIndex = 0;
        _showInputMessageCheckBox.Text = "&Show input message when cell is active";
        _showInputMessageCheckBox.UseVisualStyleBackColor = true;
        _showInputMessageCheckBox.CheckedChanged += new EventHandler(CheckBox_CheckedChanged);
        // 
        // labelInputTitle
        // 
        _labelInputTitle.AutoSize = true;
        _labelInputTitle.Location = new System.Drawing.Point(11, 41);
        _labelInputTitle.Name = "labelInputTitle";
        _labelInputTitle.Size = new System.Drawing.Size(30, 13);
        _labelInputTitle.TabIndex = 1;
        _labelInputTitle.Text = "&Title:";
        // 
        // textBoxInputTitle
        // 
        _inputTitleTextBox.Dock = DockStyle.Fill;
        _inputTitleTextBox.Location = new System.Drawing.Point(11, 57);
        _inputTitleTextBox.Name = "textBoxInputTitle";
        _inputTitleTextBox.Size = new System.Drawing.Size(422, 20);
        _inputTitleTextBox.TabIndex = 2;
        _inputTitleTextBox.TextChanged += new EventHandler(SomeValueChanged);
        // 
        // labelInputMessage
        // 
        _labelInputMessage.AutoSize = true;
        _labelInputMessage.Location = new System.Drawing.Point(11, 85);
        _labelInputMessage.Name = "labelInputMessage";
        _labelInputMessage.Size = new System.Drawing.Size(50, 13);
        _labelInputMessage.TabIndex = 3;
        _labelInputMessage.Text = "&Message";
        // 
        // textBoxInputMessage
        // 
        _inputMessageTextBox.AcceptsReturn = true;
        _inputMessageTextBox.Dock = DockStyle.Fill;
        _inputMessageTextBox.Location = new System.Drawing.Point(11, 101);
        _inputMessageTextBox.Multiline = true;
        _inputMessageTextBox.Name = "textBoxInputMessage";
        _inputMessageTextBox.ScrollBars = ScrollBars.Vertical;
        _inputMessageTextBox.Size = new System.Drawing.Size(422, 279);
        _inputMessageTextBox.TabIndex = 4;
        _inputMessageTextBox.TextChanged += new EventHandler(SomeValueChanged);
        // 
        // tabPageErrorAlert
        // 
        _errorAlertTabPage.Controls.Add(_errorAlertTableLayoutPanel);
        _errorAlertTabPage.Location = new System.Drawing.Point(4, 22);
        _errorAlertTabPage.Name = "tabPageErrorAlert";
        _errorAlertTabPage.Padding = new Padding(3);
        _errorAlertTabPage.Size = new System.Drawing.Size(450, 397);
        _errorAlertTabPage.TabIndex = 2;
        _errorAlertTabPage.Text = "Error Alert";
        _errorAlertTabPage.UseVisualStyleBackColor = true;
        // 
        // tableLayoutPanelErrorAlert
        // 
        _errorAlertTableLayoutPanel.AutoSize = true;
        _errorAlertTableLayoutPanel.AutoSizeMode = AutoSizeMode.GrowAndShrink;
        _errorAlertTableLayoutPanel.ColumnCount = 2;
        _errorAlertTableLayoutPanel.ColumnStyles.Add(new ColumnStyle());
        _errorAlertTableLayoutPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
        _errorAlertTableLayoutPanel.Controls.Add(_showErrorAlertCheckBox, 0, 0);
        _errorAlertTableLayoutPanel.Controls.Add(_labelAlertStyle, 0, 2);
        _errorAlertTableLayoutPanel.Controls.Add(_alertStyleComboBox, 1, 2);
        _errorAlertTableLayoutPanel.Controls.Add(_labelErrorTitle, 0, 4);
        _errorAlertTableLayoutPanel.Controls.Add(_errorTitleTextBox, 0, 5);
        _errorAlertTableLayoutPanel.Controls.Add(_labelErrorMessage, 0, 7);
        _errorAlertTableLayoutPanel.Controls.Add(_errorMessageTextBox, 0, 8);
        _errorAlertTableLayoutPanel.Dock = DockStyle.Fill;
        _errorAlertTableLayoutPanel.Location = new System.Drawing.Point(3, 3);
        _errorAlertTableLayoutPanel.Name = "tableLayoutPanelErrorAlert";
        _errorAlertTableLayoutPanel.Padding = new Padding(8);
        _errorAlertTableLayoutPanel.RowCount = 9;
        _errorAlertTableLayoutPanel.RowStyles.Add(new RowStyle());
        _errorAlertTableLayoutPanel.RowStyles.Add(new RowStyle(SizeType.Absolute, 10F));
        _errorAlertTableLayoutPanel.RowStyles.Add(new RowStyle());
        _errorAlertTableLayoutPanel.RowStyles.Add(new RowStyle(SizeType.Absolute, 10F));
        _errorAlertTableLayoutPanel.RowStyles.Add(new RowStyle());
        _errorAlertTableLayoutPanel.RowStyles.Add(new RowStyle());
        _errorAlertTableLayoutPanel.RowStyles.Add(new RowStyle(SizeType.Absolute, 5F));
        _errorAlertTableLayoutPanel.RowStyles.Add(new RowStyle());
        _errorAlertTableLayoutPanel.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
        _errorAlertTableLayoutPanel.Size = new System.Drawing.Size(444, 391);
        _errorAlertTableLayoutPanel.TabIndex = 0;
        // 
        // checkBoxShowError
        // 
        _showErrorAlertCheckBox.AutoSize = true;
        _errorAlertTableLayoutPanel.SetColumnSpan(_showErrorAlertCheckBox, 2);
        _showErrorAlertCheckBox.Location = new System.Drawing.Point(11, 11);
        _showErrorAlertCheckBox.Name = "checkBoxShowError";
        _showErrorAlertCheckBox.Size = new System.Drawing.Size(198, 17);
        _showErrorAlertCheckBox.TabIndex = 0;
        _showErrorAlertCheckBox.Text = "&Show error alert when validation fails";
        _showErrorAlertCheckBox.UseVisualStyleBackColor = true;
        _showErrorAlertCheckBox.CheckedChanged += new EventHandler(CheckBox_CheckedChanged);
        // 
        // labelAlertStyle
        // 
        _labelAlertStyle.Anchor = AnchorStyles.Left;
        _labelAlertStyle.AutoSize = true;
        _labelAlertStyle.Location = new System.Drawing.Point(11, 48);
        _labelAlertStyle.Name = "labelAlertStyle";
        _labelAlertStyle.Size = new System.Drawing.Size(55, 13);
        _labelAlertStyle.TabIndex = 1;
        _labelAlertStyle.Text = "Al&ert style:";
        // 
        // comboBoxAlertStyle
        // 
        _alertStyleComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
        _alertStyleComboBox.FormattingEnabled = true;
        _alertStyleComboBox.Location = new System.Drawing.Point(72, 44);
        _alertStyleComboBox.Name = "comboBoxAlertStyle";
        _alertStyleComboBox.Size = new System.Drawing.Size(137, 21);
        _alertStyleComboBox.TabIndex = 2;
        _alertStyleComboBox.SelectedIndexChanged += new EventHandler(ComboBox_SelectedIndexChanged);
        // 
        // labelErrorTitle
        // 
        _labelErrorTitle.AutoSize = true;
        _errorAlertTableLayoutPanel.SetColumnSpan(_labelErrorTitle, 2);
        _labelErrorTitle.Location = new System.Drawing.Point(11, 78);
        _labelErrorTitle.Name = "labelErrorTitle";
        _labelErrorTitle.Size = new System.Drawing.Size(30, 13);
        _labelErrorTitle.TabIndex = 3;
        _labelErrorTitle.Text = "&Title:";
        // 
        // textBoxErrorTitle
        // 
        _errorAlertTableLayoutPanel.SetColumnSpan(_errorTitleTextBox, 2);
        _errorTitleTextBox.Dock = DockStyle.Fill;
        _errorTitleTextBox.Location = new System.Drawing.Point(11, 94);
        _errorTitleTextBox.Name = "textBoxErrorTitle";
        _errorTitleTextBox.Size = new System.Drawing.Size(422, 20);
        _errorTitleTextBox.TabIndex = 4;
        _errorTitleTextBox.TextChanged += new EventHandler(SomeValueChanged);
        // 
        // labelErrorMessage
        // 
        _labelErrorMessage.AutoSize = true;
        _errorAlertTableLayoutPanel.SetColumnSpan(_labelErrorMessage, 2);
        _labelErrorMessage.Location = new System.Drawing.Point(11, 122);
        _labelErrorMessage.Name = "labelErrorMessage";
        _labelErrorMessage.Size = new System.Drawing.Size(53, 13);
        _labelErrorMessage.TabIndex = 5;
        _labelErrorMessage.Text = "&Message:";
        // 
        // textBoxErrorMessage
        // 
        _errorMessageTextBox.AcceptsReturn = true;
        _errorAlertTableLayoutPanel.SetColumnSpan(_errorMessageTextBox, 2);
        _errorMessageTextBox.Dock = DockStyle.Fill;
        _errorMessageTextBox.Location = new System.Drawing.Point(11, 138);
        _errorMessageTextBox.Multiline = true;
        _errorMessageTextBox.Name = "textBoxErrorMessage";
        _errorMessageTextBox.ScrollBars = ScrollBars.Vertical;
        _errorMessageTextBox.Size = new System.Drawing.Size(422, 242);
        _errorMessageTextBox.TabIndex = 6;
        _errorMessageTextBox.TextChanged += new EventHandler(SomeValueChanged);
        // 
        // tableLayoutPanelButtons
        // 
        _buttonsTableLayoutPanel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
        _buttonsTableLayoutPanel.AutoSize = true;
        _buttonsTableLayoutPanel.AutoSizeMode = AutoSizeMode.GrowAndShrink;
        _buttonsTableLayoutPanel.ColumnCount = 2;
        _buttonsTableLayoutPanel.ColumnStyles.Add(new ColumnStyle());
        _buttonsTableLayoutPanel.ColumnStyles.Add(new ColumnStyle());
        _buttonsTableLayoutPanel.Controls.Add(_buttonApply, 0, 0);
        _buttonsTableLayoutPanel.Controls.Add(_buttonClear, 1, 0);
        _buttonsTableLayoutPanel.Location = new System.Drawing.Point(307, 440);
        _buttonsTableLayoutPanel.Name = "tableLayoutPanelButtons";
        _buttonsTableLayoutPanel.RowCount = 1;
        _buttonsTableLayoutPanel.RowStyles.Add(new RowStyle());
        _buttonsTableLayoutPanel.Size = new System.Drawing.Size(162, 29);
        _buttonsTableLayoutPanel.TabIndex = 1;
        // 
        // buttonApply
        // 
        _buttonApply.AutoSize = true;
        _buttonApply.Location = new System.Drawing.Point(3, 3);
        _buttonApply.MinimumSize = new System.Drawing.Size(75, 0);
        _buttonApply.Name = "buttonApply";
        _buttonApply.Size = new System.Drawing.Size(75, 23);
        _buttonApply.TabIndex = 0;
        _buttonApply.Text = "&Apply";
        _buttonApply.UseVisualStyleBackColor = true;
        _buttonApply.Click += new EventHandler(ApplyButton_Click);
        // 
        // buttonClear
        // 
        _buttonClear.AutoSize = true;
        _buttonClear.Location = new System.Drawing.Point(84, 3);
        _buttonClear.MinimumSize = new System.Drawing.Size(75, 0);
        _buttonClear.Name = "buttonClear";
        _buttonClear.Size = new System.Drawing.Size(75, 23);
        _buttonClear.TabIndex = 1;
        _buttonClear.Text = "&Clear";
        _buttonClear.UseVisualStyleBackColor = true;
        _buttonClear.Click += new EventHandler(ApplyButton_Click);
        // 
        // PanelValidation
        // 
        this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
        this.AutoScaleMode = AutoScaleMode.Font;
        this.Controls.Add(_mainTableLayoutPanel);
        this.Name = "PanelValidation";
        this.Size = new System.Drawing.Size(480, 480);
        _mainTableLayoutPanel.ResumeLayout(false);
        _mainTableLayoutPanel.PerformLayout();
        _mainTabControl.ResumeLayout(false);
        _criteriaTabPage.ResumeLayout(false);
        _criteriaTabPage.PerformLayout();
        _criteriaTableLayoutPanel.ResumeLayout(false);
        _criteriaTableLayoutPanel.PerformLayout();
        _criteriaOptionsTableLayoutPanel.ResumeLayout(false);
        _criteriaOptionsTableLayoutPanel.PerformLayout();
        _inputMessageTabPage.ResumeLayout(false);
        _inputMessageTabPage.PerformLayout();
        _inputMessageTableLayoutPanel.ResumeLayout(false);
        _inputMessageTableLayoutPanel.PerformLayout();
        _errorAlertTabPage.ResumeLayout(false);
        _errorAlertTabPage.PerformLayout();
        _errorAlertTableLayoutPanel.ResumeLayout(false);
        _errorAlertTableLayoutPanel.PerformLayout();
        _buttonsTableLayoutPanel.ResumeLayout(false);
        _buttonsTableLayoutPanel.PerformLayout();
        this.ResumeLayout(false);
    }
}
