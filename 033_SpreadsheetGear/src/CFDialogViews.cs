/*
 * Four WinForms panels, each editing one kind of conditional format: icon sets, text-contains
 * rules, date periods and top/bottom rank. Each panel reads its IFormatCondition from a
 * ConditionHost and fills its controls from it in LoadFromCondition. A control event goes through
 * HandleControlChanged, and ApplyChange then turns the changed control into a command for
 * ExecuteCommand, calling RevertChanges when that returns false. RefreshState enables a panel only
 * while the context is editable, and only then updates its controls.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using SpreadsheetGear;
using SpreadsheetGear.Commands;

/// <summary>
/// Edits an icon-set condition: picker, reverse and icon-only check boxes, plus one criterion row
/// per criterion of the condition.
/// </summary>
internal class IconSetPanel : ConditionPanelBase {
    private ConditionHost host;
    /// <summary>
    /// Pool of five criterion panels created in the constructor; panel i serves criterion i, and
    /// panels beyond the condition's criterion count stay hidden.
    /// </summary>
    private List<IconCriterionPanel> criterionPanels;
    private const int MaxCriteria = 5;
    private IContainer components;
    private TableLayoutPanel tableLayoutPanelMain;
    private Label labelIconSet;
    private IconSetPickerHost iconSetPicker;
    private CheckBox checkBoxReverseOrder;
    private CheckBox checkBoxShowIconOnly;
    private Label labelCriteria;

    /// <summary>
    /// Passes a null host, so the base receives a null context; methods that reach
    /// host.FormatCondition need a real host.
    /// </summary>
    public IconSetPanel() : this((ConditionHost) null) {
    }

    internal IconSetPanel(ConditionHost host) : base(host != null ? host.GetContext() : null) {
        this.host = host;
        this.InitializeComponent();
        this.criterionPanels = new List<IconCriterionPanel>(5);
        // The panels are only created here; they join the table later, in UpdateControls.
        for (int i = 0; i < 5; i++) {
            this.criterionPanels.Add(new IconCriterionPanel(this));
        }
    }

    /// <summary>
    /// When the panel is disabled, UpdateControls is skipped, so criterion rows keep whatever
    /// visibility they last had.
    /// </summary>
    internal override void RefreshState() {
        this.Enabled = this.GetContext().IsEditable();
        if (this.Enabled) {
            this.UpdateControls();
        }
    }

    /// <summary>
    /// The worksheet is handed to the picker before the icon set is selected in it.
    /// </summary>
    internal override void LoadFromCondition() {
        this.iconSetPicker.SetWorksheet(this.GetWorksheet());
        this.iconSetPicker.SetSelectedIconSet(this.GetIconSetCondition().IconSet.ID);
        ContextMenuHelper.SetCheckBox(this.checkBoxReverseOrder, this.GetIconSetCondition().ReverseOrder, true, true);
        ContextMenuHelper.SetCheckBox(this.checkBoxShowIconOnly, this.GetIconSetCondition().ShowIconOnly, true, true);
        // Assumes the criterion count does not exceed the five pooled panels; only the first count
        // panels get an index.
        int count = this.GetIconSetCondition().IconCriteria.Count;
        for (int i = 0; i < count; i++) {
            this.criterionPanels[i].SetCriterionIndex(i);
        }
    }

    /// <summary>
    /// Only the picker and the two check boxes build a command, and each sets just the property of
    /// the control that changed; any other source passes a null command to ExecuteCommand.
    /// </summary>
    internal override void ApplyChange(object source) {
        Command command = null;
        if (source == this.iconSetPicker || source == this.checkBoxReverseOrder || source == this.checkBoxShowIconOnly) {
            var iconSetCommand = new ConditionCommands.IconSetCommand(this.GetContext().GetCommandTarget(), this.GetCondition());
            if (source == this.iconSetPicker) {
                iconSetCommand.SetIconSet(this.iconSetPicker.GetSelectedIconSet());
            } else if (source == this.checkBoxReverseOrder) {
                iconSetCommand.SetReverseOrder(this.checkBoxReverseOrder.Checked);
            } else if (source == this.checkBoxShowIconOnly) {
                iconSetCommand.SetShowIconOnly(this.checkBoxShowIconOnly.Checked);
            }
            command = iconSetCommand;
        }
        if (!this.ExecuteCommand(command)) {
            this.RevertChanges();
        }
    }

    internal IFormatCondition GetCondition() {
        return this.host.FormatCondition();
    }

    private IIconSetCondition GetIconSetCondition() {
        return this.GetCondition().IconSetCondition;
    }

    private IWorksheet GetWorksheet() {
        if (!this.GetContext().HasActiveWorksheet()) {
            return null;
        }
        return this.GetContext().GetActiveWorksheet();
    }

    /// <summary>
    /// Layout is suspended so the visibility, tab and cell changes below take effect in one layout
    /// pass at ResumeLayout.
    /// </summary>
    private void UpdateControls() {
        this.tableLayoutPanelMain.SuspendLayout();
        int count = this.GetIconSetCondition().IconCriteria.Count;
        for (int i = 0; i < count; i++) {
            IconCriterionPanel panel = this.criterionPanels[i];
            if (!panel.Visible) {
                panel.Visible = true;
            }
            // Rows fill bottom-up: with 3 criteria, i=0 goes to row 7, i=1 to row 6 and i=2 to row
            // 5, just under the criteria label in row 4. TabIndex equals the row, so tabbing
            // follows the screen order.
            int row = 5 + (count - i - 1);
            if (panel.TabIndex != row) {
                panel.TabIndex = row;
            }
            // A panel is added only when its cell is empty, so later refreshes don't add it again;
            // each property is written only when it differs from its current value.
            if (this.tableLayoutPanelMain.GetControlFromPosition(0, row) == null) {
                if (panel.Dock != DockStyle.Fill) {
                    panel.Dock = DockStyle.Fill;
                }
                this.tableLayoutPanelMain.SetColumnSpan(panel, 3);
                this.tableLayoutPanelMain.Controls.Add(panel, 0, row);
            }
        }
        // Surplus panels are hidden, not removed, so they can be shown again if the criterion
        // count grows.
        for (int i = count; i < this.criterionPanels.Count; i++) {
            IconCriterionPanel unusedPanel = this.criterionPanels[i];
            if (unusedPanel.Visible) {
                unusedPanel.Visible = false;
            }
        }
        // Reversing is offered for every icon set except IconSet.Custom.
        bool canReverse = this.GetIconSetCondition().IconSet.ID != IconSet.Custom;
        if (this.checkBoxReverseOrder.Enabled != canReverse) {
            this.checkBoxReverseOrder.Enabled = canReverse;
        }
        this.tableLayoutPanelMain.ResumeLayout();
    }

    private void OnCheckStateChanged(object sender, EventArgs e) {
        this.HandleControlChanged(sender);
    }

    private void OnIconSetChanged(object sender, EventArgs e) {
        this.HandleControlChanged(sender);
    }

    protected override void Dispose(bool disposing) {
        if (disposing && this.components != null) {
            this.components.Dispose();
        }
        base.Dispose(disposing);
    }

    /// <summary>
    /// The table has ten rows: rows 0 and 3 are 10-point spacers, row 1 holds the icon-set label,
    /// row 2 the picker and both check boxes, row 4 the criteria label, and rows 5 to 9 take the up
    /// to five criterion panels.
    /// </summary>
    private void InitializeComponent() {
        this.tableLayoutPanelMain = new TableLayoutPanel();
        this.labelIconSet = new Label();
        this.iconSetPicker = new IconSetPickerHost();
        this.checkBoxReverseOrder = new CheckBox();
        this.checkBoxShowIconOnly = new CheckBox();
        this.labelCriteria = new Label();
        this.tableLayoutPanelMain.SuspendLayout();
        this.SuspendLayout();
        this.tableLayoutPanelMain.AutoSize = true;
        this.tableLayoutPanelMain.ColumnCount = 3;
        this.tableLayoutPanelMain.ColumnStyles.Add(new ColumnStyle());
        this.tableLayoutPanelMain.ColumnStyles.Add(new ColumnStyle());
        this.tableLayoutPanelMain.ColumnStyles.Add(new ColumnStyle());
        this.tableLayoutPanelMain.Controls.Add(this.labelIconSet, 0, 1);
        this.tableLayoutPanelMain.Controls.Add(this.iconSetPicker, 0, 2);
        this.tableLayoutPanelMain.Controls.Add(this.checkBoxReverseOrder, 1, 2);
        this.tableLayoutPanelMain.Controls.Add(this.checkBoxShowIconOnly, 2, 2);
        this.tableLayoutPanelMain.Controls.Add(this.labelCriteria, 0, 4);
        this.tableLayoutPanelMain.Dock = DockStyle.Top;
        this.tableLayoutPanelMain.Location = new Point(0, 0);
        this.tableLayoutPanelMain.Margin = new Padding(0);
        this.tableLayoutPanelMain.Name = "tableLayoutPanelMain";
        this.tableLayoutPanelMain.RowCount = 10;
        this.tableLayoutPanelMain.RowStyles.Add(new RowStyle(SizeType.Absolute, 10f));
        this.tableLayoutPanelMain.RowStyles.Add(new RowStyle());
        this.tableLayoutPanelMain.RowStyles.Add(new RowStyle());
        this.tableLayoutPanelMain.RowStyles.Add(new RowStyle(SizeType.Absolute, 10f));
        this.tableLayoutPanelMain.RowStyles.Add(new RowStyle());
        this.tableLayoutPanelMain.RowStyles.Add(new RowStyle());
        this.tableLayoutPanelMain.RowStyles.Add(new RowStyle());
        this.tableLayoutPanelMain.RowStyles.Add(new RowStyle());
        this.tableLayoutPanelMain.RowStyles.Add(new RowStyle());
        this.tableLayoutPanelMain.RowStyles.Add(new RowStyle());
        this.tableLayoutPanelMain.Size = new Size(480, 73);
        this.tableLayoutPanelMain.TabIndex = 0;
        this.labelIconSet.Anchor = AnchorStyles.Left;
        this.labelIconSet.AutoSize = true;
        this.labelIconSet.Location = new Point(3, 10);
        this.labelIconSet.Name = "labelIconSet";
        this.labelIconSet.Size = new Size(48, 13);
        this.labelIconSet.TabIndex = 0;
        this.labelIconSet.Text = "Icon &set:";
        this.iconSetPicker.Location = new Point(3, 26);
        this.iconSetPicker.Name = "iconSetPickerDropDown";
        this.iconSetPicker.Size = new Size(152, 21);
        this.iconSetPicker.TabIndex = 1;
        this.iconSetPicker.AddSelectionChangedHandler(new EventHandler(this.OnIconSetChanged));
        this.checkBoxReverseOrder.AutoSize = true;
        this.checkBoxReverseOrder.Location = new Point(168, 29);
        this.checkBoxReverseOrder.Margin = new Padding(10, 6, 3, 3);
        this.checkBoxReverseOrder.Name = "checkBoxReverseOrder";
        this.checkBoxReverseOrder.Size = new Size(116, 17);
        this.checkBoxReverseOrder.TabIndex = 2;
        this.checkBoxReverseOrder.Text = "&Reverse icon order";
        this.checkBoxReverseOrder.UseVisualStyleBackColor = true;
        this.checkBoxReverseOrder.CheckStateChanged += new EventHandler(this.OnCheckStateChanged);
        this.checkBoxShowIconOnly.AutoSize = true;
        this.checkBoxShowIconOnly.Location = new Point(297, 29);
        this.checkBoxShowIconOnly.Margin = new Padding(10, 6, 3, 3);
        this.checkBoxShowIconOnly.Name = "checkBoxShowIconOnly";
        this.checkBoxShowIconOnly.Size = new Size(98, 17);
        this.checkBoxShowIconOnly.TabIndex = 3;
        this.checkBoxShowIconOnly.Text = "Sh&ow icon only";
        this.checkBoxShowIconOnly.UseVisualStyleBackColor = true;
        this.checkBoxShowIconOnly.CheckStateChanged += new EventHandler(this.OnCheckStateChanged);
        this.labelCriteria.Anchor = AnchorStyles.Left;
        this.labelCriteria.AutoSize = true;
        this.labelCriteria.Location = new Point(3, 60);
        this.labelCriteria.Name = "labelCriteria";
        this.labelCriteria.Size = new Size(65, 13);
        this.labelCriteria.TabIndex = 4;
        this.labelCriteria.Text = "Icon &criteria:";
        this.AutoScaleDimensions = new SizeF(6f, 13f);
        this.AutoScaleMode = AutoScaleMode.Font;
        this.AutoSize = true;
        this.Controls.Add(this.tableLayoutPanelMain);
        this.Margin = new Padding(0);
        this.Name = "PanelCFIconSets";
        this.Size = new Size(480, 480);
        this.tableLayoutPanelMain.ResumeLayout(false);
        this.tableLayoutPanelMain.PerformLayout();
        this.ResumeLayout(false);
        this.PerformLayout();
    }
}

/// <summary>
/// Edits a text-string condition through an operator combo box and a comparison text box.
/// </summary>
internal class TextStringPanel : ConditionPanelBase {
    private ConditionHost host;
    private ComparisonInput comparisonInput;
    private IContainer components;
    private TableLayoutPanel tableLayoutPanelMain;
    private Label labelContainsOperator;
    private TextBox textBoxComparisonText;
    private Label labelComparisonText;
    private ComboBox comboBoxContainsOperator;

    public TextStringPanel() : this((ConditionHost) null) {
    }

    /// <summary>
    /// Combo items are the display names of ContainsOperatorList, and its length is passed as the
    /// drop-down item count; the text box and its label are wrapped in a ComparisonInput.
    /// </summary>
    internal TextStringPanel(ConditionHost host) : base(host != null ? host.GetContext() : null) {
        this.host = host;
        this.InitializeComponent();
        ContextMenuHelper.SetItems(this.comboBoxContainsOperator, ContextMenuHelper.GetDisplayNames(ContextMenuHelper.ContainsOperatorList));
        this.SetMaxDropDownItems(this.comboBoxContainsOperator, ContextMenuHelper.ContainsOperatorList.Length);
        this.comparisonInput = this.CreateComparisonInput(this.textBoxComparisonText, this.labelComparisonText, true);
    }

    internal override void RefreshState() {
        this.Enabled = this.GetContext().IsEditable();
        if (this.Enabled) {
            this.UpdateControls();
        }
    }

    /// <summary>
    /// The operator is chosen by display name and the text goes through comparisonInput, not
    /// straight into the text box.
    /// </summary>
    internal override void LoadFromCondition() {
        ContextMenuHelper.SelectItem(this.comboBoxContainsOperator, ContextMenuHelper.GetDisplayName(this.GetCondition().TextOperator), true);
        ContextMenuHelper.SetText(this.comparisonInput, this.GetCondition().Text);
    }

    /// <summary>
    /// Either source rebuilds the whole command from both controls, so operator and text are always
    /// sent together.
    /// </summary>
    internal override void ApplyChange(object source) {
        Command command = null;
        if (source == this.comboBoxContainsOperator || source == this.textBoxComparisonText) {
            command = this.BuildCommand();
        }
        if (!this.ExecuteCommand(command)) {
            this.RevertChanges();
        }
    }

    /// <summary>
    /// Only an empty text box, when it is the source, counts as invalid; every other source is
    /// valid.
    /// </summary>
    internal override bool IsValid(object source) {
        if (source == this.textBoxComparisonText && string.IsNullOrEmpty(this.textBoxComparisonText.Text)) {
            return false;
        }
        return true;
    }

    /// <summary>
    /// The operator is parsed back from the combo's display text; an empty text box leaves SetText
    /// uncalled, so no text is set on the command.
    /// </summary>
    internal Command BuildCommand() {
        var command = new ConditionCommands.FormatConditionCommand(this.GetContext().GetCommandTarget(), this.GetCondition(), FormatConditionType.TextString);
        command.SetTextOperator(this.GetContainsOperator());
        if (!string.IsNullOrEmpty(this.textBoxComparisonText.Text)) {
            command.SetText(this.textBoxComparisonText.Text);
        }
        return command;
    }

    private IFormatCondition GetCondition() {
        return this.host.FormatCondition();
    }

    private ContainsOperator GetContainsOperator() {
        return ContextMenuHelper.ParseContainsOperator(this.comboBoxContainsOperator.Text);
    }

    private void UpdateControls() {
    }

    private void OnComboBoxChanged(object sender, EventArgs e) {
        this.HandleControlChanged(sender);
    }

    protected override void Dispose(bool disposing) {
        if (disposing && this.components != null) {
            this.components.Dispose();
        }
        base.Dispose(disposing);
    }

    /// <summary>
    /// Row 0 and row 3 are 10-point spacers; the operator label and combo take rows 1 and 2, the
    /// text label and full-width text box take rows 4 and 5.
    /// </summary>
    private void InitializeComponent() {
        this.tableLayoutPanelMain = new TableLayoutPanel();
        this.labelContainsOperator = new Label();
        this.textBoxComparisonText = new TextBox();
        this.labelComparisonText = new Label();
        this.comboBoxContainsOperator = new ComboBox();
        this.tableLayoutPanelMain.SuspendLayout();
        this.SuspendLayout();
        this.tableLayoutPanelMain.AutoSize = true;
        this.tableLayoutPanelMain.ColumnCount = 1;
        this.tableLayoutPanelMain.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100f));
        this.tableLayoutPanelMain.Controls.Add(this.labelContainsOperator, 0, 1);
        this.tableLayoutPanelMain.Controls.Add(this.textBoxComparisonText, 0, 5);
        this.tableLayoutPanelMain.Controls.Add(this.labelComparisonText, 0, 4);
        this.tableLayoutPanelMain.Controls.Add(this.comboBoxContainsOperator, 0, 2);
        this.tableLayoutPanelMain.Dock = DockStyle.Top;
        this.tableLayoutPanelMain.Location = new Point(0, 0);
        this.tableLayoutPanelMain.Margin = new Padding(0);
        this.tableLayoutPanelMain.Name = "tableLayoutPanelMain";
        this.tableLayoutPanelMain.RowCount = 6;
        this.tableLayoutPanelMain.RowStyles.Add(new RowStyle(SizeType.Absolute, 10f));
        this.tableLayoutPanelMain.RowStyles.Add(new RowStyle());
        this.tableLayoutPanelMain.RowStyles.Add(new RowStyle());
        this.tableLayoutPanelMain.RowStyles.Add(new RowStyle(SizeType.Absolute, 10f));
        this.tableLayoutPanelMain.RowStyles.Add(new RowStyle());
        this.tableLayoutPanelMain.RowStyles.Add(new RowStyle());
        this.tableLayoutPanelMain.RowStyles.Add(new RowStyle(SizeType.Absolute, 20f));
        this.tableLayoutPanelMain.RowStyles.Add(new RowStyle(SizeType.Absolute, 20f));
        this.tableLayoutPanelMain.RowStyles.Add(new RowStyle(SizeType.Absolute, 20f));
        this.tableLayoutPanelMain.Size = new Size(480, 99);
        this.tableLayoutPanelMain.TabIndex = 0;
        this.labelContainsOperator.Anchor = AnchorStyles.Left;
        this.labelContainsOperator.AutoSize = true;
        this.labelContainsOperator.Location = new Point(3, 10);
        this.labelContainsOperator.Name = "labelContainsOperator";
        this.labelContainsOperator.Size = new Size(51, 13);
        this.labelContainsOperator.TabIndex = 0;
        this.labelContainsOperator.Text = "&Operator:";
        this.textBoxComparisonText.Dock = DockStyle.Fill;
        this.textBoxComparisonText.Location = new Point(3, 76);
        this.textBoxComparisonText.Name = "textBoxComparisonText";
        this.textBoxComparisonText.Size = new Size(474, 20);
        this.textBoxComparisonText.TabIndex = 3;
        this.labelComparisonText.AutoSize = true;
        this.labelComparisonText.Location = new Point(3, 60);
        this.labelComparisonText.Name = "labelComparisonText";
        this.labelComparisonText.Size = new Size(31, 13);
        this.labelComparisonText.TabIndex = 2;
        this.labelComparisonText.Text = "&Text:";
        this.comboBoxContainsOperator.DropDownStyle = ComboBoxStyle.DropDownList;
        this.comboBoxContainsOperator.FormattingEnabled = true;
        this.comboBoxContainsOperator.Location = new Point(3, 26);
        this.comboBoxContainsOperator.Name = "comboBoxContainsOperator";
        this.comboBoxContainsOperator.Size = new Size(124, 21);
        this.comboBoxContainsOperator.TabIndex = 1;
        this.comboBoxContainsOperator.SelectedIndexChanged += new EventHandler(this.OnComboBoxChanged);
        this.AutoScaleDimensions = new SizeF(6f, 13f);
        this.AutoScaleMode = AutoScaleMode.Font;
        this.AutoSize = true;
        this.Controls.Add(this.tableLayoutPanelMain);
        this.Margin = new Padding(0);
        this.Name = "PanelCFTextString";
        this.Size = new Size(480, 480);
        this.tableLayoutPanelMain.ResumeLayout(false);
        this.tableLayoutPanelMain.PerformLayout();
        this.ResumeLayout(false);
        this.PerformLayout();
    }
}

/// <summary>
/// Edits a time-period condition with one combo box of period choices.
/// </summary>
internal class TimePeriodPanel : ConditionPanelBase {
    private ConditionHost host;
    private IContainer components;
    private TableLayoutPanel tableLayoutPanelMain;
    private Label labelTimePeriods;
    private ComboBox comboBoxTimePeriods;

    public TimePeriodPanel() : this((ConditionHost) null) {
    }

    internal TimePeriodPanel(ConditionHost host) : base(host != null ? host.GetContext() : null) {
        this.host = host;
        this.InitializeComponent();
        // Items come from TimePeriodsList display names, the same list GetTimePeriod parses back
        // from.
        ContextMenuHelper.SetItems(this.comboBoxTimePeriods, ContextMenuHelper.GetDisplayNames(ContextMenuHelper.TimePeriodsList));
        this.SetMaxDropDownItems(this.comboBoxTimePeriods, ContextMenuHelper.TimePeriodsList.Length);
    }

    internal override void RefreshState() {
        this.Enabled = this.GetContext().IsEditable();
        if (this.Enabled) {
            this.UpdateControls();
        }
    }

    internal override void LoadFromCondition() {
        ContextMenuHelper.SelectItem(this.comboBoxTimePeriods, ContextMenuHelper.GetDisplayName(this.GetCondition().DateOperator), true);
    }

    internal override void ApplyChange(object source) {
        Command command = null;
        if (source == this.comboBoxTimePeriods) {
            command = this.BuildCommand();
        }
        if (!this.ExecuteCommand(command)) {
            this.RevertChanges();
        }
    }

    /// <summary>
    /// Builds a TimePeriod-type command whose date operator is the period currently shown in the
    /// combo.
    /// </summary>
    internal Command BuildCommand() {
        var command = new ConditionCommands.FormatConditionCommand(this.GetContext().GetCommandTarget(), this.GetCondition(), FormatConditionType.TimePeriod);
        command.SetDateOperator(this.GetTimePeriod());
        return command;
    }

    private IFormatCondition GetCondition() {
        return this.host.FormatCondition();
    }

    private TimePeriods GetTimePeriod() {
        return ContextMenuHelper.ParseTimePeriods(this.comboBoxTimePeriods.Text);
    }

    private void UpdateControls() {
    }

    private void OnComboBoxChanged(object sender, EventArgs e) {
        this.HandleControlChanged(sender);
    }

    protected override void Dispose(bool disposing) {
        if (disposing && this.components != null) {
            this.components.Dispose();
        }
        base.Dispose(disposing);
    }

    private void InitializeComponent() {
        this.tableLayoutPanelMain = new TableLayoutPanel();
        this.labelTimePeriods = new Label();
        this.comboBoxTimePeriods = new ComboBox();
        this.tableLayoutPanelMain.SuspendLayout();
        this.SuspendLayout();
        this.tableLayoutPanelMain.AutoSize = true;
        this.tableLayoutPanelMain.ColumnCount = 1;
        this.tableLayoutPanelMain.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100f));
        this.tableLayoutPanelMain.Controls.Add(this.labelTimePeriods, 0, 1);
        this.tableLayoutPanelMain.Controls.Add(this.comboBoxTimePeriods, 0, 2);
        this.tableLayoutPanelMain.Dock = DockStyle.Top;
        this.tableLayoutPanelMain.Location = new Point(0, 0);
        this.tableLayoutPanelMain.Margin = new Padding(0);
        this.tableLayoutPanelMain.Name = "tableLayoutPanelMain";
        this.tableLayoutPanelMain.RowCount = 3;
        this.tableLayoutPanelMain.RowStyles.Add(new RowStyle(SizeType.Absolute, 10f));
        this.tableLayoutPanelMain.RowStyles.Add(new RowStyle());
        this.tableLayoutPanelMain.RowStyles.Add(new RowStyle());
        this.tableLayoutPanelMain.RowStyles.Add(new RowStyle(SizeType.Absolute, 20f));
        this.tableLayoutPanelMain.RowStyles.Add(new RowStyle(SizeType.Absolute, 20f));
        this.tableLayoutPanelMain.RowStyles.Add(new RowStyle(SizeType.Absolute, 20f));
        this.tableLayoutPanelMain.Size = new Size(480, 50);
        this.tableLayoutPanelMain.TabIndex = 0;
        this.labelTimePeriods.Anchor = AnchorStyles.Left;
        this.labelTimePeriods.AutoSize = true;
        this.labelTimePeriods.Location = new Point(3, 10);
        this.labelTimePeriods.Name = "labelTimePeriods";
        this.labelTimePeriods.Size = new Size(56, 13);
        this.labelTimePeriods.TabIndex = 0;
        this.labelTimePeriods.Text = "&Occurring:";
        this.comboBoxTimePeriods.DropDownStyle = ComboBoxStyle.DropDownList;
        this.comboBoxTimePeriods.FormattingEnabled = true;
        this.comboBoxTimePeriods.Location = new Point(3, 26);
        this.comboBoxTimePeriods.Name = "comboBoxTimePeriods";
        this.comboBoxTimePeriods.Size = new Size(124, 21);
        this.comboBoxTimePeriods.TabIndex = 1;
        this.comboBoxTimePeriods.SelectedIndexChanged += new EventHandler(this.OnComboBoxChanged);
        this.AutoScaleDimensions = new SizeF(6f, 13f);
        this.AutoScaleMode = AutoScaleMode.Font;
        this.AutoSize = true;
        this.Controls.Add(this.tableLayoutPanelMain);
        this.Margin = new Padding(0);
        this.Name = "PanelCFTimePeriod";
        this.Size = new Size(480, 480);
        this.tableLayoutPanelMain.ResumeLayout(false);
        this.tableLayoutPanelMain.PerformLayout();
        this.ResumeLayout(false);
        this.PerformLayout();
    }
}

/// <summary>
/// Edits a top/bottom rank condition: direction combo, rank text box and percent check box.
/// </summary>
internal class Top10Panel : ConditionPanelBase {
    private ConditionHost host;
    private CommitOnEnterBinding rankInput;
    private IContainer components;
    private TableLayoutPanel tableLayoutPanelMain;
    private TextBox textBoxRank;
    private CheckBox checkBoxPercent;
    private ComboBox comboBoxTopBottom;
    private Label labelTopBottom;

    public Top10Panel() : this((ConditionHost) null) {
    }

    internal Top10Panel(ConditionHost host) : base(host != null ? host.GetContext() : null) {
        this.host = host;
        this.InitializeComponent();
        ContextMenuHelper.SetItems(this.comboBoxTopBottom, ContextMenuHelper.GetDisplayNames(ContextMenuHelper.TopBottomList));
        this.SetMaxDropDownItems(this.comboBoxTopBottom, ContextMenuHelper.TopBottomList.Length);
        // Wraps the rank box as a numeric input with zero bounds; for the rank box,
        // ApplyDefaultValues sets a minimum of 1 and a maximum of 100 or 1000.
        this.rankInput = this.CreateNumericInput(this.textBoxRank, ExportFormat.Xml, 0d, 0d);
        this.rankInput.SetLabel(this.labelTopBottom);
    }

    internal override void RefreshState() {
        this.Enabled = this.GetContext().IsEditable();
        if (this.Enabled) {
            this.UpdateControls();
        }
    }

    internal override void LoadFromCondition() {
        ContextMenuHelper.SelectItem(this.comboBoxTopBottom, ContextMenuHelper.GetDisplayName(this.GetTop10().TopBottom), true);
        // The stored rank is written to the input as its ToString text.
        ContextMenuHelper.SetText(this.rankInput, this.GetTop10().Rank.ToString());
        ContextMenuHelper.SetCheckBox(this.checkBoxPercent, this.GetTop10().Percent, true, true);
    }

    /// <summary>
    /// Every source sends the current rank along with the changed property, so toggling Percent
    /// also commits the rank text; the direction is set only when the combo is the source.
    /// </summary>
    internal override void ApplyChange(object source) {
        Command command = null;
        if (source == this.comboBoxTopBottom || source == this.textBoxRank || source == this.checkBoxPercent) {
            if (this.rankInput.HasValidValue()) {
                var top10Command = new ConditionCommands.Top10Command(this.GetContext().GetCommandTarget(), this.GetCondition());
                if (source == this.comboBoxTopBottom) {
                    top10Command.SetTopBottom(this.GetTopBottom());
                } else if (source == this.checkBoxPercent) {
                    top10Command.SetPercent(this.checkBoxPercent.Checked);
                }
                top10Command.SetRank(this.rankInput.GetValue());
                command = top10Command;
            } else {
                // An invalid rank ends the call before any command runs or revert happens, leaving
                // the entered text in place.
                return;
            }
        }
        if (!this.ExecuteCommand(command)) {
            this.RevertChanges();
        }
    }

    /// <summary>
    /// Keeps the format and bounds already in e and overrides the bounds only for the rank box:
    /// minimum 1, maximum 100 when Percent is checked, else 1000. With Percent checked, a rank of
    /// 150 is above the maximum; unchecked, it is within it.
    /// </summary>
    internal override void ApplyDefaultValues(object source, DataEventArgs e) {
        ExportFormat format = e.GetFormat();
        double minimum = e.GetMinimum();
        double maximum = e.GetMaximum();
        if (source == this.textBoxRank) {
            minimum = 1d;
            maximum = this.checkBoxPercent.Checked ? 100 : 1000;
        }
        e.SetFormat(format);
        e.SetMinimum(minimum);
        e.SetMaximum(maximum);
    }

    /// <summary>
    /// Creates a Top10-type command without setting rank, direction or percent on it.
    /// </summary>
    internal Command BuildCommand() {
        return new ConditionCommands.FormatConditionCommand(this.GetContext().GetCommandTarget(), this.GetCondition(), FormatConditionType.Top10);
    }

    private IFormatCondition GetCondition() {
        return this.host.FormatCondition();
    }

    private TopBottom GetTopBottom() {
        return ContextMenuHelper.ParseTopBottom(this.comboBoxTopBottom.Text);
    }

    private ITop10 GetTop10() {
        return this.GetCondition().Top10;
    }

    private void UpdateControls() {
    }

    private void OnCheckStateChanged(object sender, EventArgs e) {
        this.HandleControlChanged(sender);
    }

    private void OnComboBoxChanged(object sender, EventArgs e) {
        this.HandleControlChanged(sender);
    }

    protected override void Dispose(bool disposing) {
        if (disposing && this.components != null) {
            this.components.Dispose();
        }
        base.Dispose(disposing);
    }

    /// <summary>
    /// Row 0 is a 10-point spacer, row 1 holds the label, and row 2 holds the combo, rank box and
    /// percent check box across the three columns.
    /// </summary>
    private void InitializeComponent() {
        this.tableLayoutPanelMain = new TableLayoutPanel();
        this.textBoxRank = new TextBox();
        this.checkBoxPercent = new CheckBox();
        this.comboBoxTopBottom = new ComboBox();
        this.labelTopBottom = new Label();
        this.tableLayoutPanelMain.SuspendLayout();
        this.SuspendLayout();
        this.tableLayoutPanelMain.AutoSize = true;
        this.tableLayoutPanelMain.ColumnCount = 3;
        this.tableLayoutPanelMain.ColumnStyles.Add(new ColumnStyle());
        this.tableLayoutPanelMain.ColumnStyles.Add(new ColumnStyle());
        this.tableLayoutPanelMain.ColumnStyles.Add(new ColumnStyle());
        this.tableLayoutPanelMain.Controls.Add(this.textBoxRank, 1, 2);
        this.tableLayoutPanelMain.Controls.Add(this.checkBoxPercent, 2, 2);
        this.tableLayoutPanelMain.Controls.Add(this.comboBoxTopBottom, 0, 2);
        this.tableLayoutPanelMain.Controls.Add(this.labelTopBottom, 0, 1);
        this.tableLayoutPanelMain.Dock = DockStyle.Top;
        this.tableLayoutPanelMain.Location = new Point(0, 0);
        this.tableLayoutPanelMain.Margin = new Padding(0);
        this.tableLayoutPanelMain.Name = "tableLayoutPanelMain";
        this.tableLayoutPanelMain.RowCount = 3;
        this.tableLayoutPanelMain.RowStyles.Add(new RowStyle(SizeType.Absolute, 10f));
        this.tableLayoutPanelMain.RowStyles.Add(new RowStyle());
        this.tableLayoutPanelMain.RowStyles.Add(new RowStyle());
        this.tableLayoutPanelMain.Size = new Size(480, 50);
        this.tableLayoutPanelMain.TabIndex = 0;
        this.textBoxRank.Dock = DockStyle.Fill;
        this.textBoxRank.Location = new Point(140, 26);
        this.textBoxRank.Margin = new Padding(10, 3, 3, 3);
        this.textBoxRank.Name = "textBoxRank";
        this.textBoxRank.Size = new Size(108, 20);
        this.textBoxRank.TabIndex = 2;
        this.checkBoxPercent.AutoSize = true;
        this.checkBoxPercent.Location = new Point(261, 28);
        this.checkBoxPercent.Margin = new Padding(10, 5, 3, 3);
        this.checkBoxPercent.Name = "checkBoxPercent";
        this.checkBoxPercent.Size = new Size(63, 17);
        this.checkBoxPercent.TabIndex = 3;
        this.checkBoxPercent.Text = "Percent";
        this.checkBoxPercent.UseVisualStyleBackColor = true;
        this.checkBoxPercent.CheckStateChanged += new EventHandler(this.OnCheckStateChanged);
        this.comboBoxTopBottom.DropDownStyle = ComboBoxStyle.DropDownList;
        this.comboBoxTopBottom.FormattingEnabled = true;
        this.comboBoxTopBottom.Location = new Point(3, 26);
        this.comboBoxTopBottom.Name = "comboBoxTopBottom";
        this.comboBoxTopBottom.Size = new Size(124, 21);
        this.comboBoxTopBottom.TabIndex = 1;
        this.comboBoxTopBottom.SelectedIndexChanged += new EventHandler(this.OnComboBoxChanged);
        this.labelTopBottom.Anchor = AnchorStyles.Left;
        this.labelTopBottom.AutoSize = true;
        this.labelTopBottom.Location = new Point(3, 10);
        this.labelTopBottom.Name = "labelTopBottom";
        this.labelTopBottom.Size = new Size(80, 13);
        this.labelTopBottom.TabIndex = 0;
        this.labelTopBottom.Text = "&Format by rank:";
        this.AutoScaleDimensions = new SizeF(6f, 13f);
        this.AutoScaleMode = AutoScaleMode.Font;
        this.AutoSize = true;
        this.Controls.Add(this.tableLayoutPanelMain);
        this.Margin = new Padding(0);
        this.Name = "PanelCFTop10";
        this.Size = new Size(480, 480);
        this.tableLayoutPanelMain.ResumeLayout(false);
        this.tableLayoutPanelMain.PerformLayout();
        this.ResumeLayout(false);
        this.PerformLayout();
    }
}
