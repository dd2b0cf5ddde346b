/*
 * Edits the data validation on the range that the host exposes as changeable. It offers three tabs
 * (criteria, input message and error alert) and Apply and Clear buttons. LoadFromRule copies an
 * active rule into the controls. Every control change passes through EnableApplyOnChange to
 * UpdateButtonsState, and a button click passes through OnCommandCallback to SaveToCommand, which
 * builds a set or clear command and runs it with Do. GetValidationOptions turns the selected type
 * and operator into captions and flags, and both the refresh and the save use it, so the saved
 * formulas match the boxes the user can see.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using SpreadsheetGear;
using SpreadsheetGear.Commands;

class ValidationPanel : ExplorerView
{
	/// <summary>
	/// Rule object read by LoadFromRule; its getters are used only when Active reports a rule for
	/// the active range.
	/// </summary>
	private Data.ValidationRule valid;
	/// <summary>
	/// Result of the last Do call. OnCommandCallback reads it afterwards to decide whether to
	/// restore the button states.
	/// </summary>
	private bool didCommand;

	public ValidationPanel() : this(null) { }
	internal ValidationPanel(DialogHost context) : base(context)
	{
		this.InitializeComponent();
		valid = new Data.ValidationRule();
		// The combos show translated text, but the save reads it back through ToValidationType and
		// the related converters, so the displayed text must round-trip through those helpers.
		SpreadsheetUiHelpers.FillList(comboBoxType, SpreadsheetUiHelpers.Translate(SpreadsheetUiHelpers.ValidationTypeList));
		this.SetComboItems(comboBoxType, SpreadsheetUiHelpers.ValidationTypeList.Length);
		SpreadsheetUiHelpers.FillList(comboBoxOperator, SpreadsheetUiHelpers.Translate(SpreadsheetUiHelpers.ValidationOperatorList));
		this.SetComboItems(comboBoxOperator, SpreadsheetUiHelpers.ValidationOperatorList.Length);
		SpreadsheetUiHelpers.FillList(comboBoxAlertStyle, SpreadsheetUiHelpers.Translate(SpreadsheetUiHelpers.ValidationAlertStyleList));
		this.SetComboItems(comboBoxAlertStyle, SpreadsheetUiHelpers.ValidationAlertStyleList.Length);
	}

	internal override void UpdateAvailability()
	{
		// Refresh passes false, so afterwards Apply is enabled only when the range has no
		// validation defined; user edits enable it later.
		this.Enabled = this.SystemServices.HasChart;
		if (this.Enabled)
			this.UpdateButtonsState(false);
	}

	internal override void LoadFromRule()
	{
		// With no active rule the controls keep whatever they held before.
		if (valid.Active(this.GetActiveRange()))
		{
			comboBoxType.Text = SpreadsheetUiHelpers.Translate(valid.GetValidationType());
			comboBoxOperator.Text = SpreadsheetUiHelpers.Translate(valid.GetOperator());
			comboBoxAlertStyle.Text = SpreadsheetUiHelpers.Translate(valid.GetAlertStyle());

			SpreadsheetUiHelpers.CheckboxCheck(checkBoxIgnoreBlank, valid.GetIgnoreBlank(), true, true);
			SpreadsheetUiHelpers.CheckboxCheck(checkBoxInCellDropdown, valid.GetInCellDropdown(), true, true);
			SpreadsheetUiHelpers.CheckboxCheck(checkBoxShowInputMessage, valid.GetShowInput(), true, true);
			SpreadsheetUiHelpers.CheckboxCheck(checkBoxShowError, valid.GetShowError(), true, true);

			textBoxFormula1.Text = valid.GetFormula1();
			textBoxFormula2.Text = valid.GetFormula2();
			textBoxInputTitle.Text = valid.GetInputTitle();
			textBoxInputMessage.Text = valid.GetInputMessage();
			textBoxErrorTitle.Text = valid.GetErrorTitle();
			textBoxErrorMessage.Text = valid.GetErrorMessage();
		}
	}

	internal override void SaveToCommand(object sender)
	{
		// Without change access nothing runs and didCommand keeps its previous value.
		if (this.AllowChangeAccess)
		{
			// The sender picks the action: the Clear button clears, and any other sender (the
			// Apply button) builds a full validation.
			if (sender == buttonClear)
			{
				var command = new Actions.ClearValidationCommand(this.ChangeableRange);
				didCommand = this.Do(command);
			}
			else
			{
				var validationType = SpreadsheetUiHelpers.ToValidationType(comboBoxType.Text);
				var alertStyle = SpreadsheetUiHelpers.ToValidationAlertStyle(comboBoxAlertStyle.Text);
				var validationOperator = SpreadsheetUiHelpers.ToValidationOperator(comboBoxOperator.Text);

				bool supportsOperator, supportsIgnoreBlank, supportsInCellDropdown;
				bool supportsError;
				bool supportsTelescopic;
				string titleFormula1;
				string titleFormula2;
				// Only the two formula flags are used here; the captions matter only to
				// UpdateButtonsState.
				GetValidationOptions(out supportsOperator, out supportsIgnoreBlank, out supportsInCellDropdown,
					out supportsError, out supportsTelescopic, out titleFormula1, out titleFormula2);

				// Formulas whose boxes are hidden are saved as null, not as leftover text. For
				// example, WholeNumber with Equal yields only a "&Value:" caption, so formula2 is
				// null even if textBoxFormula2 still holds an old maximum.
				string formula1 = supportsError ? textBoxFormula1.Text : null;
				string formula2 = supportsTelescopic ? textBoxFormula2.Text : null;

				var command = new Actions.SetValidationCommand(this.ChangeableRange);
				var validation = command.Validation;
				validation.ValidationType = validationType;
				validation.ValidationAlertStyle = alertStyle;
				validation.ValidationOperator = validationOperator;
				validation.Formula1 = formula1;
				validation.Formula2 = formula2;
				validation.InputTitle = textBoxInputTitle.Text;
				validation.InputMessage = textBoxInputMessage.Text;
				validation.ErrorTitle = textBoxErrorTitle.Text;
				validation.ErrorMessage = textBoxErrorMessage.Text;
				validation.ShowInput = checkBoxShowInputMessage.Checked;
				validation.ShowError = checkBoxShowError.Checked;
				validation.IgnoreBlank = checkBoxIgnoreBlank.Checked;
				validation.InCellDropdown = checkBoxInCellDropdown.Checked;
				didCommand = this.Do(command);
			}
		}
	}

	private void OnCommandCallback(object sender, EventArgs e)
	{
		// Remembers the button states so that a failed command leaves them as the user saw them.
		bool currentApplyButton = buttonApply.Enabled;
		bool currentClearButton = buttonClear.Enabled;
		// Preset to true so the buttons are restored only when a Do call actually reports false.
		didCommand = true;
		this.SaveToCommand(sender);
		if (!didCommand) // And restore button state later if failed.
		{
			buttonClear.Enabled = currentClearButton;
			buttonApply.Enabled = currentApplyButton;
		}
	}

	/// <summary>
	/// Handler wired to every editable control's change event; it marks the panel as edited by
	/// enabling Apply.
	/// </summary>
	private void EnableApplyOnChange(object sender, EventArgs args)
	{
		// Don't do anything while updating from dialog - this can mess up
		// attempts to disable apply/clear buttons after a command is excucted.
		if (this.IsUpdatingFromDialog)
			return;

		this.UpdateButtonsState(true);
	}

	/// <summary>
	/// Apply is the button triggered by the Enter key.
	/// </summary>
	internal override System.Windows.Forms.IButtonControl DefaultButton()
	{
		return this.buttonApply;
	}

	internal override HelpTopic GetHelpTopic()
	{
		return HelpTopic.Validation;
	}

	internal override String GetHelpText()
	{
		return "Use the Apply or Clear buttons to update validation";
	}

	private IRange IsChangableRange
	{
		get { return this.SystemServices.IsRangeChangable; }
	}

	private bool AllowChangeAccess
	{
		get { return this.SystemServices.HasChartChangeAccess; }
	}

	private IRange ChangeableRange
	{
		get { return this.SystemServices.ChangeableRange; }
	}

	/// <summary>
	/// Setting label text, visibility and enabling can raise change events. The updating flag makes
	/// EnableApplyOnChange ignore them, and try/finally clears the flag even if a step throws.
	/// </summary>
	private void UpdateButtonsState(bool enableApplyButton)
	{
		this.BeginUpdatingFromDialog();
		try
		{
			// Enabled vs. hidden / disabled
			bool enableOperator, enableIgnoreBlank, enableInCellDropdown;
			bool showFormula1, showFormula2;
			string titleFormula1, titleFormula2;
			GetValidationOptions(out enableOperator, out enableIgnoreBlank, out enableInCellDropdown,
				out showFormula1, out showFormula2, out titleFormula1, out titleFormula2);
			bool enableInput = checkBoxShowInputMessage.Checked;
			bool enableAlert = checkBoxShowError.Checked;

			labelOperator.Enabled = enableOperator;
			comboBoxOperator.Enabled = enableOperator;
			labelFormula1.Text = titleFormula1;
			labelFormula1.Visible = showFormula1;
			textBoxFormula1.Visible = showFormula1;
			labelFormula2.Text = titleFormula2;
			labelFormula2.Visible = showFormula2;
			textBoxFormula2.Visible = showFormula2;

			checkBoxIgnoreBlank.Enabled = enableIgnoreBlank;
			checkBoxInCellDropdown.Enabled = enableInCellDropdown;

			// Input message
			labelInputTitle.Enabled = enableInput;
			labelInputMessage.Enabled = enableInput;
			textBoxInputTitle.Enabled = enableInput;
			textBoxInputMessage.Enabled = enableInput;

			// Error alerts
			labelAlertStyle.Enabled = enableAlert;
			labelErrorTitle.Enabled = enableAlert;
			labelErrorMessage.Enabled = enableAlert;
			comboBoxAlertStyle.Enabled = enableAlert;
			textBoxErrorTitle.Enabled = enableAlert;
			textBoxErrorMessage.Enabled = enableAlert;

			// Buttons
			buttonApply.Enabled = enableApplyButton || !this.ChangeableRange.ValidationDefined;
			buttonClear.Enabled = this.ChangeableRange.HasValidation;
		}
		finally
		{
			this.EndUpdatingFromDialog();
		}
	}

	private void GetValidationOptions(out bool supportsOperator,
		out bool supportsIgnoreBlank, out bool supportsInCellDropdown,
		out bool supportsError,
		out bool supportsTelescopic,
		out string titleFormula1,
		out string titleFormula2)
	{
		// Reads the live combo text, so the result follows the current, possibly unsaved,
		// selection.
		var validationType = SpreadsheetUiHelpers.ToValidationType(comboBoxType.Text);
		var validationOperator = SpreadsheetUiHelpers.ToValidationOperator(comboBoxOperator.Text);

		// Most of the time, a formula1 only.
		supportsOperator = true;
		supportsIgnoreBlank = true;
		supportsInCellDropdown = false;
		titleFormula1 = "";
		titleFormula2 = "";
		switch (validationType)
		{
			case ValidationType.WholeNumber:
			case ValidationType.Decimal:
			case ValidationType.TextLength:
				// The six comparison operators take one value; any other operator falls to default
				// and gets two captions, so both formula boxes appear.
				switch (validationOperator)
				{
					case ValidationOperator.Equal:
					case ValidationOperator.NotEqual:
					case ValidationOperator.Greater:
					case ValidationOperator.Less:
					case ValidationOperator.GreaterEqual:
					case ValidationOperator.LessEqual:
						titleFormula1 = "&Value:";
						break;

					default:
						titleFormula1 = "&Minimum:";
						titleFormula2 = "Ma&ximum:";
						break;
				}
				break;

			// A list needs no operator, its single formula is the source, and only this type
			// enables the in-cell dropdown option.
			case ValidationType.List:
				supportsOperator = false;
				titleFormula1 = "Input &source:";
				supportsInCellDropdown = true;
				break;

			case ValidationType.Date:
				switch (validationOperator)
				{
					case ValidationOperator.Equal:
					case ValidationOperator.NotEqual:
					case ValidationOperator.Greater:
					case ValidationOperator.Less:
					case ValidationOperator.GreaterEqual:
					case ValidationOperator.LessEqual:
						titleFormula1 = "&Date:";
						break;

					default:
						titleFormula1 = "B&egin date:";
						titleFormula2 = "E&nd date:";
						break;
				}
				break;

			case ValidationType.Time:
				switch (validationOperator)
				{
					case ValidationOperator.Equal:
					case ValidationOperator.NotEqual:
					case ValidationOperator.Greater:
					case ValidationOperator.Less:
					case ValidationOperator.GreaterEqual:
					case ValidationOperator.LessEqual:
						titleFormula1 = "Ti&me:";
						break;

					default:
						titleFormula1 = "B&egin time:";
						titleFormula2 = "E&nd time:";
						break;
				}
				break;

			// A custom type takes one formula and no operator.
			case ValidationType.Custom:
				supportsOperator = false;
				titleFormula1 = "&Formula:";
				break;

			// Any type not listed above gets no captions, so both formula boxes hide, the operator
			// and ignore-blank options are disabled, and the save sends null formulas.
			default:
				supportsOperator = false;
				supportsIgnoreBlank = false;
				break;
		}
		// The flags come from the captions: a formula box counts only when it has a caption. For
		// example, Date with GreaterEqual gives "&Date:" and an empty second caption, so
		// supportsError is true and supportsTelescopic is false.
		supportsError = titleFormula1.Length > 0;
		supportsTelescopic = titleFormula2.Length > 0;
	}

	/// <summary>
	/// Disposes the designer container when there is one, then lets the base class release the
	/// controls.
	/// </summary>
	protected override void Dispose(bool disposing)
	{
		if (disposing && (components != null))
		{
			components.Dispose();
		}
		base.Dispose(disposing);
	}

	#region Windows Form Designer generated code

	/// <summary>
	/// Builds the tab layout. Every text box, combo box and check box reports changes to
	/// EnableApplyOnChange, and both buttons share OnCommandCallback, which tells them apart by
	/// sender.
	/// </summary>
	private void InitializeComponent()
	{
		this.tableLayoutPanelMain = new TableLayoutPanel();
		this.tabControlMain = new TabControl();
		this.tabPageCriteria = new TabPage();
		this.tableLayoutPanelCriteria = new TableLayoutPanel();
		this.labelType = new Label();
		this.labelOperator = new Label();
		this.labelFormula1 = new Label();
		this.labelFormula2 = new Label();
		this.textBoxFormula1 = new TextBox();
		this.textBoxFormula2 = new TextBox();
		this.comboBoxType = new ComboBox();
		this.comboBoxOperator = new ComboBox();
		this.tableLayoutPanelCriteriaOptions = new TableLayoutPanel();
		this.checkBoxIgnoreBlank = new CheckBox();
		this.checkBoxInCellDropdown = new CheckBox();

		this.tabPageInputMessage = new TabPage();
		this.tableLayoutPanelInputMessage = new TableLayoutPanel();
		this.checkBoxShowInputMessage = new CheckBox();
		this.labelInputTitle = new Label();
		this.textBoxInputTitle = new TextBox();
		this.labelInputMessage = new Label();
		this.textBoxInputMessage = new TextBox();

		this.tabPageErrorAlert = new TabPage();
		this.tableLayoutPanelErrorAlert = new TableLayoutPanel();
		this.checkBoxShowError = new CheckBox();
		this.labelAlertStyle = new Label();
		this.comboBoxAlertStyle = new ComboBox();
		this.labelErrorTitle = new Label();
		this.textBoxErrorTitle = new TextBox();
		this.labelErrorMessage = new Label();
		this.textBoxErrorMessage = new TextBox();

		this.tableLayoutPanelButtons = new TableLayoutPanel();
		this.buttonApply = new Button();
		this.buttonClear = new Button();
		this.tableLayoutPanelMain.SuspendLayout();
		this.tabControlMain.SuspendLayout();
		this.tabPageCriteria.SuspendLayout();
		this.tableLayoutPanelCriteria.SuspendLayout();
		this.tableLayoutPanelCriteriaOptions.SuspendLayout();
		this.tabPageInputMessage.SuspendLayout();
		this.tableLayoutPanelInputMessage.SuspendLayout();
		this.tabPageErrorAlert.SuspendLayout();
		this.tableLayoutPanelErrorAlert.SuspendLayout();
		this.tableLayoutPanelButtons.SuspendLayout();
		this.SuspendLayout();

		// tableLayoutPanelMain
		this.tableLayoutPanelMain.ColumnCount = 1;
		this.tableLayoutPanelMain.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
		this.tableLayoutPanelMain.Controls.Add(this.tabControlMain, 0, 0);
		this.tableLayoutPanelMain.Controls.Add(this.tableLayoutPanelButtons, 0, 1);
		this.tableLayoutPanelMain.Dock = DockStyle.Fill;
		this.tableLayoutPanelMain.Location = new System.Drawing.Point(0, 0);
		this.tableLayoutPanelMain.Margin = new Padding(0);
		this.tableLayoutPanelMain.MinimumSize = new System.Drawing.Size(380, 330);
		this.tableLayoutPanelMain.Name = "tableLayoutPanelMain";
		this.tableLayoutPanelMain.Padding = new Padding(8);
		this.tableLayoutPanelMain.RowCount = 2;
		this.tableLayoutPanelMain.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
		this.tableLayoutPanelMain.RowStyles.Add(new RowStyle());
		this.tableLayoutPanelMain.RowStyles.Add(new RowStyle(SizeType.Absolute, 20F));
		this.tableLayoutPanelMain.Size = new System.Drawing.Size(480, 480);
		this.tableLayoutPanelMain.TabIndex = 0;
		// tabControlMain
		this.tabControlMain.Controls.Add(this.tabPageCriteria);
		this.tabControlMain.Controls.Add(this.tabPageInputMessage);
		this.tabControlMain.Controls.Add(this.tabPageErrorAlert);
		this.tabControlMain.Dock = DockStyle.Fill;
		this.tabControlMain.Location = new System.Drawing.Point(11, 11);
		this.tabControlMain.Name = "tabControlMain";
		this.tabControlMain.SelectedIndex = 0;
		this.tabControlMain.Size = new System.Drawing.Size(458, 423);
		this.tabControlMain.TabIndex = 0;
		// tabPageCriteria
		this.tabPageCriteria.Controls.Add(this.tableLayoutPanelCriteria);
		this.tabPageCriteria.Location = new System.Drawing.Point(4, 22);
		this.tabPageCriteria.Name = "tabPageCriteria";
		this.tabPageCriteria.Padding = new Padding(3);
		this.tabPageCriteria.Size = new System.Drawing.Size(450, 397);
		this.tabPageCriteria.TabIndex = 0;
		this.tabPageCriteria.Text = "Criteria";
		this.tabPageCriteria.UseVisualStyleBackColor = true;
		// tableLayoutPanelCriteria
		this.tableLayoutPanelCriteria.AutoSize = true;
		this.tableLayoutPanelCriteria.AutoSizeMode = AutoSizeMode.GrowAndShrink;
		this.tableLayoutPanelCriteria.ColumnCount = 2;
		this.tableLayoutPanelCriteria.ColumnStyles.Add(new ColumnStyle());
		this.tableLayoutPanelCriteria.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
		this.tableLayoutPanelCriteria.Controls.Add(this.labelType, 0, 0);
		this.tableLayoutPanelCriteria.Controls.Add(this.labelOperator, 0, 3);
		this.tableLayoutPanelCriteria.Controls.Add(this.labelFormula1, 0, 6);
		this.tableLayoutPanelCriteria.Controls.Add(this.labelFormula2, 0, 9);
		this.tableLayoutPanelCriteria.Controls.Add(this.textBoxFormula1, 0, 7);
		this.tableLayoutPanelCriteria.Controls.Add(this.textBoxFormula2, 0, 10);
		this.tableLayoutPanelCriteria.Controls.Add(this.comboBoxType, 0, 1);
		this.tableLayoutPanelCriteria.Controls.Add(this.comboBoxOperator, 0, 4);
		this.tableLayoutPanelCriteria.Controls.Add(this.tableLayoutPanelCriteriaOptions, 1, 1);
		this.tableLayoutPanelCriteria.Dock = DockStyle.Fill;
		this.tableLayoutPanelCriteria.Location = new System.Drawing.Point(3, 3);
		this.tableLayoutPanelCriteria.Name = "tableLayoutPanelCriteria";
		this.tableLayoutPanelCriteria.Padding = new Padding(8);
		this.tableLayoutPanelCriteria.RowCount = 11;
		this.tableLayoutPanelCriteria.RowStyles.Add(new RowStyle());
		this.tableLayoutPanelCriteria.RowStyles.Add(new RowStyle());
		this.tableLayoutPanelCriteria.RowStyles.Add(new RowStyle(SizeType.Absolute, 5F));
		this.tableLayoutPanelCriteria.RowStyles.Add(new RowStyle());
		this.tableLayoutPanelCriteria.RowStyles.Add(new RowStyle());
		this.tableLayoutPanelCriteria.RowStyles.Add(new RowStyle(SizeType.Absolute, 10F));
		this.tableLayoutPanelCriteria.RowStyles.Add(new RowStyle());
		this.tableLayoutPanelCriteria.RowStyles.Add(new RowStyle());
		this.tableLayoutPanelCriteria.RowStyles.Add(new RowStyle(SizeType.Absolute, 5F));
		this.tableLayoutPanelCriteria.RowStyles.Add(new RowStyle());
		this.tableLayoutPanelCriteria.RowStyles.Add(new RowStyle());
		this.tableLayoutPanelCriteria.Size = new System.Drawing.Size(444, 391);
		this.tableLayoutPanelCriteria.TabIndex = 0;
		// labelType
		this.labelType.Anchor = AnchorStyles.Left;
		this.labelType.AutoSize = true;
		this.labelType.Location = new System.Drawing.Point(11, 8);
		this.labelType.Name = "labelType";
		this.labelType.Size = new System.Drawing.Size(34, 13);
		this.labelType.TabIndex = 0;
		this.labelType.Text = "&Type:";
		// labelOperator
		this.labelOperator.Anchor = AnchorStyles.Left;
		this.labelOperator.AutoSize = true;
		this.labelOperator.Location = new System.Drawing.Point(11, 53);
		this.labelOperator.Name = "labelOperator";
		this.labelOperator.Size = new System.Drawing.Size(51, 13);
		this.labelOperator.TabIndex = 2;
		this.labelOperator.Text = "&Operator:";
		// labelFormula1
		this.labelFormula1.AutoSize = true;
		this.tableLayoutPanelCriteria.SetColumnSpan(this.labelFormula1, 2);
		this.labelFormula1.Location = new System.Drawing.Point(11, 103);
		this.labelFormula1.Name = "labelFormula1";
		this.labelFormula1.Size = new System.Drawing.Size(70, 13);
		this.labelFormula1.TabIndex = 4;
		this.labelFormula1.Text = "Formula One:";
		// labelFormula2
		this.labelFormula2.AutoSize = true;
		this.tableLayoutPanelCriteria.SetColumnSpan(this.labelFormula2, 2);
		this.labelFormula2.Location = new System.Drawing.Point(11, 147);
		this.labelFormula2.Name = "labelFormula2";
		this.labelFormula2.Size = new System.Drawing.Size(71, 13);
		this.labelFormula2.TabIndex = 6;
		this.labelFormula2.Text = "Formula Two:";
		// textBoxFormula1
		this.tableLayoutPanelCriteria.SetColumnSpan(this.textBoxFormula1, 2);
		this.textBoxFormula1.Dock = DockStyle.Fill;
		this.textBoxFormula1.Location = new System.Drawing.Point(11, 119);
		this.textBoxFormula1.Name = "textBoxFormula1";
		this.textBoxFormula1.Size = new System.Drawing.Size(422, 20);
		this.textBoxFormula1.TabIndex = 5;
		this.textBoxFormula1.TextChanged += new EventHandler(this.EnableApplyOnChange);
		// textBoxFormula2
		this.tableLayoutPanelCriteria.SetColumnSpan(this.textBoxFormula2, 2);
		this.textBoxFormula2.Dock = DockStyle.Fill;
		this.textBoxFormula2.Location = new System.Drawing.Point(11, 163);
		this.textBoxFormula2.Name = "textBoxFormula2";
		this.textBoxFormula2.Size = new System.Drawing.Size(422, 20);
		this.textBoxFormula2.TabIndex = 7;
		this.textBoxFormula2.TextChanged += new EventHandler(this.EnableApplyOnChange);
		// comboBoxType
		this.comboBoxType.DropDownStyle = ComboBoxStyle.DropDownList;
		this.comboBoxType.FormattingEnabled = true;
		this.comboBoxType.Location = new System.Drawing.Point(11, 24);
		this.comboBoxType.Name = "comboBoxType";
		this.comboBoxType.Size = new System.Drawing.Size(160, 21);
		this.comboBoxType.TabIndex = 1;
		this.comboBoxType.SelectedIndexChanged += new EventHandler(this.EnableApplyOnChange);
		// comboBoxOperator
		this.comboBoxOperator.DropDownStyle = ComboBoxStyle.DropDownList;
		this.comboBoxOperator.FormattingEnabled = true;
		this.comboBoxOperator.Location = new System.Drawing.Point(11, 69);
		this.comboBoxOperator.Name = "comboBoxOperator";
		this.comboBoxOperator.Size = new System.Drawing.Size(160, 21);
		this.comboBoxOperator.TabIndex = 3;
		this.comboBoxOperator.SelectedIndexChanged += new EventHandler(this.EnableApplyOnChange);
		// tableLayoutPanelCriteriaOptions
		this.tableLayoutPanelCriteriaOptions.AutoSize = true;
		this.tableLayoutPanelCriteriaOptions.AutoSizeMode = AutoSizeMode.GrowAndShrink;
		this.tableLayoutPanelCriteriaOptions.ColumnCount = 2;
		this.tableLayoutPanelCriteriaOptions.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 20F));
		this.tableLayoutPanelCriteriaOptions.ColumnStyles.Add(new ColumnStyle());
		this.tableLayoutPanelCriteriaOptions.Controls.Add(this.checkBoxIgnoreBlank, 1, 0);
		this.tableLayoutPanelCriteriaOptions.Controls.Add(this.checkBoxInCellDropdown, 1, 1);
		this.tableLayoutPanelCriteriaOptions.Location = new System.Drawing.Point(177, 24);
		this.tableLayoutPanelCriteriaOptions.Name = "tableLayoutPanelCriteriaOptions";
		this.tableLayoutPanelCriteriaOptions.RowCount = 2;
		this.tableLayoutPanelCriteria.SetRowSpan(this.tableLayoutPanelCriteriaOptions, 4);
		this.tableLayoutPanelCriteriaOptions.RowStyles.Add(new RowStyle());
		this.tableLayoutPanelCriteriaOptions.RowStyles.Add(new RowStyle());
		this.tableLayoutPanelCriteriaOptions.Size = new System.Drawing.Size(130, 46);
		this.tableLayoutPanelCriteriaOptions.TabIndex = 8;
		// checkBoxIgnoreBlank
		this.checkBoxIgnoreBlank.AutoSize = true;
		this.checkBoxIgnoreBlank.Location = new System.Drawing.Point(23, 3);
		this.checkBoxIgnoreBlank.Name = "checkBoxIgnoreBlank";
		this.checkBoxIgnoreBlank.Size = new System.Drawing.Size(85, 17);
		this.checkBoxIgnoreBlank.TabIndex = 0;
		this.checkBoxIgnoreBlank.Text = "Ignore &blank";
		this.checkBoxIgnoreBlank.UseVisualStyleBackColor = true;
		this.checkBoxIgnoreBlank.CheckedChanged += new EventHandler(this.EnableApplyOnChange);
		// checkBoxInCellDropdown
		this.checkBoxInCellDropdown.AutoSize = true;
		this.checkBoxInCellDropdown.Location = new System.Drawing.Point(23, 26);
		this.checkBoxInCellDropdown.Name = "checkBoxInCellDropdown";
		this.checkBoxInCellDropdown.Size = new System.Drawing.Size(104, 17);
		this.checkBoxInCellDropdown.TabIndex = 1;
		this.checkBoxInCellDropdown.Text = "&In-cell dropdown";
		this.checkBoxInCellDropdown.UseVisualStyleBackColor = true;
		this.checkBoxInCellDropdown.CheckedChanged += new EventHandler(this.EnableApplyOnChange);
		// tabPageInputMessage
		this.tabPageInputMessage.Controls.Add(this.tableLayoutPanelInputMessage);
		this.tabPageInputMessage.Location = new System.Drawing.Point(4, 22);
		this.tabPageInputMessage.Name = "tabPageInputMessage";
		this.tabPageInputMessage.Padding = new Padding(3);
		this.tabPageInputMessage.Size = new System.Drawing.Size(450, 397);
		this.tabPageInputMessage.TabIndex = 1;
		this.tabPageInputMessage.Text = "Input Message";
		this.tabPageInputMessage.UseVisualStyleBackColor = true;
		// tableLayoutPanelInputMessage
		this.tableLayoutPanelInputMessage.AutoSize = true;
		this.tableLayoutPanelInputMessage.AutoSizeMode = AutoSizeMode.GrowAndShrink;
		this.tableLayoutPanelInputMessage.ColumnCount = 1;
		this.tableLayoutPanelInputMessage.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
		this.tableLayoutPanelInputMessage.Controls.Add(this.checkBoxShowInputMessage, 0, 0);
		this.tableLayoutPanelInputMessage.Controls.Add(this.labelInputTitle, 0, 2);
		this.tableLayoutPanelInputMessage.Controls.Add(this.textBoxInputTitle, 0, 3);
		this.tableLayoutPanelInputMessage.Controls.Add(this.labelInputMessage, 0, 5);
		this.tableLayoutPanelInputMessage.Controls.Add(this.textBoxInputMessage, 0, 6);
		this.tableLayoutPanelInputMessage.Dock = DockStyle.Fill;
		this.tableLayoutPanelInputMessage.Location = new System.Drawing.Point(3, 3);
		this.tableLayoutPanelInputMessage.Name = "tableLayoutPanelInputMessage";
		this.tableLayoutPanelInputMessage.Padding = new Padding(8);
		this.tableLayoutPanelInputMessage.RowCount = 7;
		this.tableLayoutPanelInputMessage.RowStyles.Add(new RowStyle());
		this.tableLayoutPanelInputMessage.RowStyles.Add(new RowStyle(SizeType.Absolute, 10F));
		this.tableLayoutPanelInputMessage.RowStyles.Add(new RowStyle());
		this.tableLayoutPanelInputMessage.RowStyles.Add(new RowStyle());
		this.tableLayoutPanelInputMessage.RowStyles.Add(new RowStyle(SizeType.Absolute, 5F));
		this.tableLayoutPanelInputMessage.RowStyles.Add(new RowStyle());
		this.tableLayoutPanelInputMessage.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
		this.tableLayoutPanelInputMessage.Size = new System.Drawing.Size(444, 391);
		this.tableLayoutPanelInputMessage.TabIndex = 0;
		// checkBoxShowInputMessage
		this.checkBoxShowInputMessage.AutoSize = true;
		this.checkBoxShowInputMessage.Location = new System.Drawing.Point(11, 11);
		this.checkBoxShowInputMessage.Name = "checkBoxShowInputMessage";
		this.checkBoxShowInputMessage.Size = new System.Drawing.Size(214, 17);
		this.checkBoxShowInputMessage.TabIndex = 0;
		this.checkBoxShowInputMessage.Text = "&Show input message when cell is active";
		this.checkBoxShowInputMessage.UseVisualStyleBackColor = true;
		this.checkBoxShowInputMessage.CheckedChanged += new EventHandler(this.EnableApplyOnChange);
		// labelInputTitle
		this.labelInputTitle.AutoSize = true;
		this.labelInputTitle.Location = new System.Drawing.Point(11, 41);
		this.labelInputTitle.Name = "labelInputTitle";
		this.labelInputTitle.Size = new System.Drawing.Size(30, 13);
		this.labelInputTitle.TabIndex = 1;
		this.labelInputTitle.Text = "&Title:";
		// textBoxInputTitle
		this.textBoxInputTitle.Dock = DockStyle.Fill;
		this.textBoxInputTitle.Location = new System.Drawing.Point(11, 57);
		this.textBoxInputTitle.Name = "textBoxInputTitle";
		this.textBoxInputTitle.Size = new System.Drawing.Size(422, 20);
		this.textBoxInputTitle.TabIndex = 2;
		this.textBoxInputTitle.TextChanged += new EventHandler(this.EnableApplyOnChange);
		// labelInputMessage
		this.labelInputMessage.AutoSize = true;
		this.labelInputMessage.Location = new System.Drawing.Point(11, 85);
		this.labelInputMessage.Name = "labelInputMessage";
		this.labelInputMessage.Size = new System.Drawing.Size(50, 13);
		this.labelInputMessage.TabIndex = 3;
		this.labelInputMessage.Text = "&Message";
		// textBoxInputMessage
		this.textBoxInputMessage.AcceptsReturn = true;
		this.textBoxInputMessage.Dock = DockStyle.Fill;
		this.textBoxInputMessage.Location = new System.Drawing.Point(11, 101);
		this.textBoxInputMessage.Multiline = true;
		this.textBoxInputMessage.Name = "textBoxInputMessage";
		this.textBoxInputMessage.ScrollBars = ScrollBars.Vertical;
		this.textBoxInputMessage.Size = new System.Drawing.Size(422, 279);
		this.textBoxInputMessage.TabIndex = 4;
		this.textBoxInputMessage.TextChanged += new EventHandler(this.EnableApplyOnChange);
		// tabPageErrorAlert
		this.tabPageErrorAlert.Controls.Add(this.tableLayoutPanelErrorAlert);
		this.tabPageErrorAlert.Location = new System.Drawing.Point(4, 22);
		this.tabPageErrorAlert.Name = "tabPageErrorAlert";
		this.tabPageErrorAlert.Padding = new Padding(3);
		this.tabPageErrorAlert.Size = new System.Drawing.Size(450, 397);
		this.tabPageErrorAlert.TabIndex = 2;
		this.tabPageErrorAlert.Text = "Error Alert";
		this.tabPageErrorAlert.UseVisualStyleBackColor = true;
		// tableLayoutPanelErrorAlert
		this.tableLayoutPanelErrorAlert.AutoSize = true;
		this.tableLayoutPanelErrorAlert.AutoSizeMode = AutoSizeMode.GrowAndShrink;
		this.tableLayoutPanelErrorAlert.ColumnCount = 2;
		this.tableLayoutPanelErrorAlert.ColumnStyles.Add(new ColumnStyle());
		this.tableLayoutPanelErrorAlert.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
		this.tableLayoutPanelErrorAlert.Controls.Add(this.checkBoxShowError, 0, 0);
		this.tableLayoutPanelErrorAlert.Controls.Add(this.labelAlertStyle, 0, 2);
		this.tableLayoutPanelErrorAlert.Controls.Add(this.comboBoxAlertStyle, 1, 2);
		this.tableLayoutPanelErrorAlert.Controls.Add(this.labelErrorTitle, 0, 4);
		this.tableLayoutPanelErrorAlert.Controls.Add(this.textBoxErrorTitle, 0, 5);
		this.tableLayoutPanelErrorAlert.Controls.Add(this.labelErrorMessage, 0, 7);
		this.tableLayoutPanelErrorAlert.Controls.Add(this.textBoxErrorMessage, 0, 8);
		this.tableLayoutPanelErrorAlert.Dock = DockStyle.Fill;
		this.tableLayoutPanelErrorAlert.Location = new System.Drawing.Point(3, 3);
		this.tableLayoutPanelErrorAlert.Name = "tableLayoutPanelErrorAlert";
		this.tableLayoutPanelErrorAlert.Padding = new Padding(8);
		this.tableLayoutPanelErrorAlert.RowCount = 9;
		this.tableLayoutPanelErrorAlert.RowStyles.Add(new RowStyle());
		this.tableLayoutPanelErrorAlert.RowStyles.Add(new RowStyle(SizeType.Absolute, 10F));
		this.tableLayoutPanelErrorAlert.RowStyles.Add(new RowStyle());
		this.tableLayoutPanelErrorAlert.RowStyles.Add(new RowStyle(SizeType.Absolute, 10F));
		this.tableLayoutPanelErrorAlert.RowStyles.Add(new RowStyle());
		this.tableLayoutPanelErrorAlert.RowStyles.Add(new RowStyle());
		this.tableLayoutPanelErrorAlert.RowStyles.Add(new RowStyle(SizeType.Absolute, 5F));
		this.tableLayoutPanelErrorAlert.RowStyles.Add(new RowStyle());
		this.tableLayoutPanelErrorAlert.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
		this.tableLayoutPanelErrorAlert.Size = new System.Drawing.Size(444, 391);
		this.tableLayoutPanelErrorAlert.TabIndex = 0;
		// checkBoxShowError
		this.checkBoxShowError.AutoSize = true;
		this.tableLayoutPanelErrorAlert.SetColumnSpan(this.checkBoxShowError, 2);
		this.checkBoxShowError.Location = new System.Drawing.Point(11, 11);
		this.checkBoxShowError.Name = "checkBoxShowError";
		this.checkBoxShowError.Size = new System.Drawing.Size(198, 17);
		this.checkBoxShowError.TabIndex = 0;
		this.checkBoxShowError.Text = "&Show error alert when validation fails";
		this.checkBoxShowError.UseVisualStyleBackColor = true;
		this.checkBoxShowError.CheckedChanged += new EventHandler(this.EnableApplyOnChange);
		// labelAlertStyle
		this.labelAlertStyle.Anchor = AnchorStyles.Left;
		this.labelAlertStyle.AutoSize = true;
		this.labelAlertStyle.Location = new System.Drawing.Point(11, 48);
		this.labelAlertStyle.Name = "labelAlertStyle";
		this.labelAlertStyle.Size = new System.Drawing.Size(55, 13);
		this.labelAlertStyle.TabIndex = 1;
		this.labelAlertStyle.Text = "Al&ert style:";
		// comboBoxAlertStyle
		this.comboBoxAlertStyle.DropDownStyle = ComboBoxStyle.DropDownList;
		this.comboBoxAlertStyle.FormattingEnabled = true;
		this.comboBoxAlertStyle.Location = new System.Drawing.Point(72, 44);
		this.comboBoxAlertStyle.Name = "comboBoxAlertStyle";
		this.comboBoxAlertStyle.Size = new System.Drawing.Size(137, 21);
		this.comboBoxAlertStyle.TabIndex = 2;
		this.comboBoxAlertStyle.SelectedIndexChanged += new EventHandler(this.EnableApplyOnChange);
		// labelErrorTitle
		this.labelErrorTitle.AutoSize = true;
		this.tableLayoutPanelErrorAlert.SetColumnSpan(this.labelErrorTitle, 2);
		this.labelErrorTitle.Location = new System.Drawing.Point(11, 78);
		this.labelErrorTitle.Name = "labelErrorTitle";
		this.labelErrorTitle.Size = new System.Drawing.Size(30, 13);
		this.labelErrorTitle.TabIndex = 3;
		this.labelErrorTitle.Text = "&Title:";
		// textBoxErrorTitle
		this.tableLayoutPanelErrorAlert.SetColumnSpan(this.textBoxErrorTitle, 2);
		this.textBoxErrorTitle.Dock = DockStyle.Fill;
		this.textBoxErrorTitle.Location = new System.Drawing.Point(11, 94);
		this.textBoxErrorTitle.Name = "textBoxErrorTitle";
		this.textBoxErrorTitle.Size = new System.Drawing.Size(422, 20);
		this.textBoxErrorTitle.TabIndex = 4;
		this.textBoxErrorTitle.TextChanged += new EventHandler(this.EnableApplyOnChange);
		// labelErrorMessage
		this.labelErrorMessage.AutoSize = true;
		this.tableLayoutPanelErrorAlert.SetColumnSpan(this.labelErrorMessage, 2);
		this.labelErrorMessage.Location = new System.Drawing.Point(11, 122);
		this.labelErrorMessage.Name = "labelErrorMessage";
		this.labelErrorMessage.Size = new System.Drawing.Size(53, 13);
		this.labelErrorMessage.TabIndex = 5;
		this.labelErrorMessage.Text = "&Message:";
		// textBoxErrorMessage
		this.textBoxErrorMessage.AcceptsReturn = true;
		this.tableLayoutPanelErrorAlert.SetColumnSpan(this.textBoxErrorMessage, 2);
		this.textBoxErrorMessage.Dock = DockStyle.Fill;
		this.textBoxErrorMessage.Location = new System.Drawing.Point(11, 138);
		this.textBoxErrorMessage.Multiline = true;
		this.textBoxErrorMessage.Name = "textBoxErrorMessage";
		this.textBoxErrorMessage.ScrollBars = ScrollBars.Vertical;
		this.textBoxErrorMessage.Size = new System.Drawing.Size(422, 242);
		this.textBoxErrorMessage.TabIndex = 6;
		this.textBoxErrorMessage.TextChanged += new EventHandler(this.EnableApplyOnChange);
		// tableLayoutPanelButtons
		this.tableLayoutPanelButtons.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
		this.tableLayoutPanelButtons.AutoSize = true;
		this.tableLayoutPanelButtons.AutoSizeMode = AutoSizeMode.GrowAndShrink;
		this.tableLayoutPanelButtons.ColumnCount = 2;
		this.tableLayoutPanelButtons.ColumnStyles.Add(new ColumnStyle());
		this.tableLayoutPanelButtons.ColumnStyles.Add(new ColumnStyle());
		this.tableLayoutPanelButtons.Controls.Add(this.buttonApply, 0, 0);
		this.tableLayoutPanelButtons.Controls.Add(this.buttonClear, 1, 0);
		this.tableLayoutPanelButtons.Location = new System.Drawing.Point(307, 440);
		this.tableLayoutPanelButtons.Name = "tableLayoutPanelButtons";
		this.tableLayoutPanelButtons.RowCount = 1;
		this.tableLayoutPanelButtons.RowStyles.Add(new RowStyle());
		this.tableLayoutPanelButtons.Size = new System.Drawing.Size(162, 29);
		this.tableLayoutPanelButtons.TabIndex = 1;
		// buttonApply
		this.buttonApply.AutoSize = true;
		this.buttonApply.Location = new System.Drawing.Point(3, 3);
		this.buttonApply.MinimumSize = new System.Drawing.Size(75, 0);
		this.buttonApply.Name = "buttonApply";
		this.buttonApply.Size = new System.Drawing.Size(75, 23);
		this.buttonApply.TabIndex = 0;
		this.buttonApply.Text = "&Apply";
		this.buttonApply.UseVisualStyleBackColor = true;
		this.buttonApply.Click += new EventHandler(this.OnCommandCallback);
		// buttonClear
		this.buttonClear.AutoSize = true;
		this.buttonClear.Location = new System.Drawing.Point(84, 3);
		this.buttonClear.MinimumSize = new System.Drawing.Size(75, 0);
		this.buttonClear.Name = "buttonClear";
		this.buttonClear.Size = new System.Drawing.Size(75, 23);
		this.buttonClear.TabIndex = 1;
		this.buttonClear.Text = "&Clear";
		this.buttonClear.UseVisualStyleBackColor = true;
		this.buttonClear.Click += new EventHandler(this.OnCommandCallback);
		// ValidationPanel
		this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
		this.AutoScaleMode = AutoScaleMode.Font;
		this.Controls.Add(this.tableLayoutPanelMain);
		this.Name = "PanelValidation";
		this.Size = new System.Drawing.Size(480, 480);
		this.tableLayoutPanelMain.ResumeLayout(false);
		this.tableLayoutPanelMain.PerformLayout();
		this.tabControlMain.ResumeLayout(false);
		this.tabPageCriteria.ResumeLayout(false);
		this.tabPageCriteria.PerformLayout();
		this.tableLayoutPanelCriteria.ResumeLayout(false);
		this.tableLayoutPanelCriteria.PerformLayout();
		this.tableLayoutPanelCriteriaOptions.ResumeLayout(false);
		this.tableLayoutPanelCriteriaOptions.PerformLayout();
		this.tabPageInputMessage.ResumeLayout(false);
		this.tabPageInputMessage.PerformLayout();
		this.tableLayoutPanelInputMessage.ResumeLayout(false);
		this.tableLayoutPanelInputMessage.PerformLayout();
		this.tabPageErrorAlert.ResumeLayout(false);
		this.tabPageErrorAlert.PerformLayout();
		this.tableLayoutPanelErrorAlert.ResumeLayout(false);
		this.tableLayoutPanelErrorAlert.PerformLayout();
		this.tableLayoutPanelButtons.ResumeLayout(false);
		this.tableLayoutPanelButtons.PerformLayout();
		this.ResumeLayout(false);
	}

	/// <summary>
	/// Not assigned in InitializeComponent; Dispose checks it for null before disposing.
	/// </summary>
	private IContainer components;
	private TableLayoutPanel tableLayoutPanelMain;
	private TableLayoutPanel tableLayoutPanelCriteria;
	private Label labelType;
	private Label labelOperator;
	private Label labelFormula1;
	private Label labelFormula2;
	private TextBox textBoxFormula1;
	private TextBox textBoxFormula2;
	private ComboBox comboBoxType;
	private ComboBox comboBoxOperator;
	private TableLayoutPanel tableLayoutPanelInputMessage;
	private CheckBox checkBoxShowInputMessage;
	private Label labelInputTitle;
	private TextBox textBoxInputTitle;
	private Label labelInputMessage;
	private TextBox textBoxInputMessage;
	private TableLayoutPanel tableLayoutPanelErrorAlert;
	private CheckBox checkBoxShowError;
	private Label labelAlertStyle;
	private ComboBox comboBoxAlertStyle;
	private Label labelErrorTitle;
	private TextBox textBoxErrorTitle;
	private Label labelErrorMessage;
	private TextBox textBoxErrorMessage;
	private TableLayoutPanel tableLayoutPanelButtons;
	private Button buttonApply;
	private Button buttonClear;
	private TabControl tabControlMain;
	private TabPage tabPageCriteria;
	private TabPage tabPageInputMessage;
	private TabPage tabPageErrorAlert;
	private TableLayoutPanel tableLayoutPanelCriteriaOptions;
	private CheckBox checkBoxIgnoreBlank;
	private CheckBox checkBoxInCellDropdown;
	#endregion
}
