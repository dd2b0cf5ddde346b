/// <summary>
/// Edits one conditional format. A type combo box, an applies-to text box and a stop-if-true check
/// box sit in the top row of the main table, and a type-specific sub-panel is swapped into row 1
/// below them. LoadFromCondition copies the stored condition into these controls and calls ᥖ() on
/// the matching sub-panel. When a control changes, OnControlChanged builds a command and passes it
/// to ᜀ(command). Sub-panels are created on first use and cached in fields, so each type reuses one
/// instance.
/// </summary>
internal class ConditionHost : ConditionPanelBase {
    /// <summary>
    /// Required designer variable.
    /// </summary>
    private System.ComponentModel.IContainer components = null;

    private System.Windows.Forms.TableLayoutPanel tableLayoutPanelMain;
    private System.Windows.Forms.Label labelType;
    private System.Windows.Forms.ComboBox comboBoxType;
    private System.Windows.Forms.TableLayoutPanel tableLayoutPanelOptions;
    private System.Windows.Forms.TextBox textBoxAppliesTo;
    private System.Windows.Forms.Label labelAppliesTo;
    private System.Windows.Forms.CheckBox checkBoxStopIfTrue;

    public ConditionHost() : this(null) {}
    internal ConditionHost(PanelContext context) : base(context) {
        InitializeComponent();
        // The combo box items come from FormatConditionTypeList, and SelectedType maps the chosen
        // text back through ContextMenuHelper.ᜌ, so the list and that mapping must stay in step.
        ContextMenuHelper.ᜁ(comboBoxType, ContextMenuHelper.ᜀ(ContextMenuHelper.FormatConditionTypeList));
        ᜀ(comboBoxType, ContextMenuHelper.FormatConditionTypeList.Length);
        panelQualified = ᜀ(textBoxAppliesTo, labelAppliesTo, true);
    }
    /// <summary>
    /// Enabled comes from ᜐ().kjf(). The sub-panel swap runs only while the host is enabled, so a
    /// disabled host keeps whatever sub-panel it last showed.
    /// </summary>
    internal override void UpdateEnabled() {
        Enabled = ᜐ().kjf();
        if (Enabled) {
            UpdatePanel();
        }
    }

    /// <summary>
    /// The stored condition is read by FormatCondition, CreateCommand and LoadFromCondition.
    /// LoadFromCondition uses it without a null check, so it must be set before loading.
    /// </summary>
    internal void SetCondition(SpreadsheetGear.IFormatCondition condition) {
        _formatCondition = condition;
        ᥖ();
    }

    internal override void LoadFromCondition() {
        SpreadsheetGear.FormatConditionType type = _formatCondition.Type;
        ContextMenuHelper.ᜀ(comboBoxType, ContextMenuHelper.ᜀ(type), true);
        ContextMenuHelper.ᜀ(checkBoxStopIfTrue, _formatCondition.StopIfTrue, true, true);
        ContextMenuHelper.ᜀ(panelQualified, _formatCondition.AppliesTo.Address);
        // Each type with options gets its sub-panel through its getter, which creates it on first
        // use, and then calls ᥖ() on it.
        switch (type)
        {
            case SpreadsheetGear.FormatConditionType.CellValue:
                GetCellValuePanel().ᥖ();
                break;
            case SpreadsheetGear.FormatConditionType.Expression:
                GetExpressionPanel().ᥖ();
                break;
            case SpreadsheetGear.FormatConditionType.TextString:
                GetTextStringPanel().ᥖ();
                break;
            case SpreadsheetGear.FormatConditionType.TimePeriod:
                GetTimePeriodPanel().ᥖ();
                break;
            case SpreadsheetGear.FormatConditionType.AboveAverageCondition:
                GetAboveAveragePanel().ᥖ();
                break;
            case SpreadsheetGear.FormatConditionType.Top10:
                GetTop10Panel().ᥖ();
                break;
            case SpreadsheetGear.FormatConditionType.UniqueValues:
                GetUniqueValuesPanel().ᥖ();
                break;
            case SpreadsheetGear.FormatConditionType.IconSets:
                GetIconSetPanel().ᥖ();
                break;
            case SpreadsheetGear.FormatConditionType.Databar:
                GetDatabarPanel().ᥖ();
                break;
            case SpreadsheetGear.FormatConditionType.ColorScale:
                GetColorScalePanel().ᥖ();
                break;
            // These four types have no sub-panel, so only the shared type, stop-if-true and
            // address controls are loaded for them.
            case SpreadsheetGear.FormatConditionType.BlanksCondition:
            case SpreadsheetGear.FormatConditionType.NoBlanksCondition:
            case SpreadsheetGear.FormatConditionType.ErrorsCondition:
            case SpreadsheetGear.FormatConditionType.NoErrorsCondition:
                break;
        }
    }
    /// <summary>
    /// Builds at most one command, for the type combo box or one of the two shared fields. A change
    /// from any other control leaves command null, and that null is still passed to ᜀ.
    /// </summary>
    internal override void OnControlChanged(object control) {
        SpreadsheetGear.Commands.Command command = null;
        if (control == comboBoxType) {
            // Cell value, expression, text string and time period ask their sub-panel for the
            // command. Every other listed type uses the plain CreateCommand.
            switch (SelectedType)
            {
                case SpreadsheetGear.FormatConditionType.CellValue:
                    command = GetCellValuePanel().ᜄ();
                    break;
                case SpreadsheetGear.FormatConditionType.Expression:
                    command = GetExpressionPanel().CreateExpressionCommand();
                    break;
                case SpreadsheetGear.FormatConditionType.TextString:
                    command = GetTextStringPanel().BuildCommand();
                    break;
                case SpreadsheetGear.FormatConditionType.TimePeriod:
                    command = GetTimePeriodPanel().BuildCommand();
                    break;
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
                    command = CreateCommand();
                    break;
            }
        } else if (control == checkBoxStopIfTrue || control == textBoxAppliesTo) {
            // Stop-if-true and applies-to edits share one ayy command built from ᜐ().kjx() and the
            // current condition. Only the value of the control that changed is set on it.
            ConditionCommands.ayy changeCommand = new ConditionCommands.ayy(ᜐ().kjx(), FormatCondition);
            if (control == checkBoxStopIfTrue) {
                changeCommand.ᜀ(checkBoxStopIfTrue.Checked);
            } else if (control == textBoxAppliesTo) {
                changeCommand.ᜀ(GetAppliesToRange());
            }
            command = changeCommand;
        }
        // When ᜀ(command) returns false, ᥖ() runs, the same call SetCondition makes after it
        // stores a condition.
        if (!ᜀ(command)) {
            ᥖ();
        }
    }

    /// <summary>
    /// Only the applies-to text box can be refused: it is accepted only when its text yields a
    /// range. Every other control returns true.
    /// </summary>
    internal override bool CanApplyTo(object control) {
        return (control != textBoxAppliesTo || GetAppliesToRange() != null);
    }

    /// <summary>
    /// Empty text gives null without any evaluation. A single leading "=" is removed, so "=A1:B5"
    /// and "A1:B5" both reach EvaluateRange as "A1:B5", while "==A1" becomes "=A1".
    /// </summary>
    private SpreadsheetGear.IRange GetAppliesToRange() {
        string address = textBoxAppliesTo.Text;
        if (address.Length > 0) {
            if (address.StartsWith("=")) {
                address = address.Remove(0, 1);
            }
            return ᜐ().ᝨ().EvaluateRange(address);
        }
        return null;
    }

    /// <summary>
    /// Pairs the stored condition with the type now selected in the combo box, which may differ
    /// from the condition's own type right after the user changes it.
    /// </summary>
    internal SpreadsheetGear.Commands.Command CreateCommand() {
        return new ConditionCommands.FormatConditionCommand(ᜐ().kjx(), FormatCondition, SelectedType);
    }

    /// <summary>
    /// The <see cref="SpreadsheetGear.IFormatCondition"/> the panel is editing.
    /// </summary>
    internal SpreadsheetGear.IFormatCondition FormatCondition {
        get { return _formatCondition; }
    }

    /// <summary>
    /// Read from the combo box text rather than from the condition, so it follows the user's choice
    /// at once.
    /// </summary>
    private SpreadsheetGear.FormatConditionType SelectedType {
        get { return ContextMenuHelper.ᜌ(comboBoxType.Text); }
    }

    /// <summary>
    /// Wired to CheckStateChanged in InitializeComponent. Like the combo box handler below, it only
    /// hands the sender to ᜀ.
    /// </summary>
    private void checkBox_CheckChanged(object sender, System.EventArgs e)
    {
        ᜀ(sender);
    }

    private void comboBoxType_SelectedIndexChanged(object sender, System.EventArgs e)
    {
        ᜀ(sender);
    }

    /// <summary>
    /// Gets a description of the panel.
    /// </summary>
    internal override string HelpText {
        get {return "Select or enter conditional format options";}
    }

    /// <summary>
    /// Picks the sub-panel for the selected type and shows it in row 1 of the main table. Row 1 is
    /// left empty for the blank and error types. Applies-to stays enabled for every type, but
    /// stop-if-true is turned off for icon sets, data bars and color scales.
    /// </summary>
    private void UpdatePanel()
    {
        bool appliesToEnabled = true;
        bool stopIfTrueEnabled = true;
        ConditionPanelBase panel = null;
        switch (SelectedType)
        {
            case SpreadsheetGear.FormatConditionType.CellValue:
                panel = GetCellValuePanel();
                break;
            case SpreadsheetGear.FormatConditionType.Expression:
                panel = GetExpressionPanel();
                break;
            case SpreadsheetGear.FormatConditionType.TextString:
                panel = GetTextStringPanel();
                break;
            case SpreadsheetGear.FormatConditionType.TimePeriod:
                panel = GetTimePeriodPanel();
                break;
            case SpreadsheetGear.FormatConditionType.AboveAverageCondition:
                panel = GetAboveAveragePanel();
                break;
            case SpreadsheetGear.FormatConditionType.Top10:
                panel = GetTop10Panel();
                break;
            case SpreadsheetGear.FormatConditionType.UniqueValues:
                panel = GetUniqueValuesPanel();
                break;
            case SpreadsheetGear.FormatConditionType.IconSets:
                stopIfTrueEnabled = false;
                panel = GetIconSetPanel();
                break;
            case SpreadsheetGear.FormatConditionType.Databar:
                stopIfTrueEnabled = false;
                panel = GetDatabarPanel();
                break;
            case SpreadsheetGear.FormatConditionType.ColorScale:
                stopIfTrueEnabled = false;
                panel = GetColorScalePanel();
                break;
            case SpreadsheetGear.FormatConditionType.BlanksCondition:
            case SpreadsheetGear.FormatConditionType.NoBlanksCondition:
            case SpreadsheetGear.FormatConditionType.ErrorsCondition:
            case SpreadsheetGear.FormatConditionType.NoErrorsCondition:
                break;
        }

        // Row 1 is changed only when the sub-panel there differs from the chosen one, so repeated
        // calls for the same type leave the layout untouched.
        System.Windows.Forms.Control control = tableLayoutPanelMain.GetControlFromPosition(0, 1);
        if (control != panel)
        {
            tableLayoutPanelMain.SuspendLayout();
            if (control != null)
            {
                // Controls.Remove does not dispose the old sub-panel, so its cached field can show
                // it again later.
                tableLayoutPanelMain.Controls.Remove(control);
            }
            if (panel != null)
            {
                if (panel.Dock != System.Windows.Forms.DockStyle.Fill)
                {
                    panel.Dock = System.Windows.Forms.DockStyle.Fill;
                }
                // TabIndex is one past the options table's. With the designer's 0, the sub-panel
                // gets 1, so tabbing moves from the top row into it.
                int tabIndex = tableLayoutPanelOptions.TabIndex + 1;
                if (panel.TabIndex != tabIndex)
                {
                    panel.TabIndex = tabIndex;
                }
                tableLayoutPanelMain.Controls.Add(panel, 0, 1);
            }
            tableLayoutPanelMain.ResumeLayout();
        }
        // The enabled flags are written only when their value differs from the current one.
        if (textBoxAppliesTo.Enabled != appliesToEnabled)
        {
            textBoxAppliesTo.Enabled = appliesToEnabled;
        }
        if (checkBoxStopIfTrue.Enabled != stopIfTrueEnabled)
        {
            checkBoxStopIfTrue.Enabled = stopIfTrueEnabled;
        }
    }

    /// <summary>
    /// Each getter passes this host to the new sub-panel's constructor on first call and returns
    /// the same cached instance after that.
    /// </summary>
    private ᦀ GetCellValuePanel() {
        if (_ce == null) {
            _ce = new ᦀ(this);
        }
        return _ce;
    }
    private ExpressionPanel GetExpressionPanel() {
        if (_expression == null) {
            _expression = new ExpressionPanel(this);
        }
        return _expression;
    }
    private TextStringPanel GetTextStringPanel() {
        if (_ts == null) {
            _ts = new TextStringPanel(this);
        }
        return _ts;
    }
    private TimePeriodPanel GetTimePeriodPanel() {
        if (_dp == null) {
            _dp = new TimePeriodPanel(this);
        }
        return _dp;
    }
    private brj GetAboveAveragePanel() {
        if (_aac == null) {
            _aac = new brj(this);
        }
        return _aac;
    }
    private Top10Panel GetTop10Panel() {
        if (_t10 == null) {
            _t10 = new Top10Panel(this);
        }
        return _t10;
    }
    private ᦋ GetUniqueValuesPanel() {
        if (_uv == null) {
            _uv = new ᦋ(this);
        }
        return _uv;
    }
    private IconSetPanel GetIconSetPanel() {
        if (_is == null) {
            _is = new IconSetPanel(this);
        }
        return _is;
    }
    private ᦃ GetDatabarPanel() {
        if (_db == null) {
            _db = new ᦃ(this);
        }
        return _db;
    }
    private ᦁ GetColorScalePanel() {
        if (_cs == null) {
            _cs = new ᦁ(this);
        }
        return _cs;
    }
    /// <summary>
    /// Null until SetCondition is called.
    /// </summary>
    private SpreadsheetGear.IFormatCondition _formatCondition = null;
    /// <summary>
    /// One cached sub-panel per type that has options. Each stays null until its getter first runs.
    /// </summary>
    private ᦀ _ce = null;
    private ExpressionPanel _expression = null;
    private TextStringPanel _ts = null;
    private TimePeriodPanel _dp = null;
    private brj _aac = null;
    private Top10Panel _t10 = null;
    private ᦋ _uv = null;
    private IconSetPanel _is = null;
    private ᦃ _db = null;
    private ᦁ _cs = null;
    /// <summary>
    /// Set in the constructor from the applies-to text box and its label. LoadFromCondition writes
    /// the condition's address through it.
    /// </summary>
    private ComparisonInput panelQualified = null;
    /// <summary>
    /// Clean up any resources being used.
    /// </summary>
    protected override void Dispose( bool disposing )
    {
        if( disposing && (components != null) )
        {
            components.Dispose();
        }
        base.Dispose( disposing );
    }

    #region Component Designer generated code
    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
            this.tableLayoutPanelMain = new System.Windows.Forms.TableLayoutPanel();
            this.tableLayoutPanelOptions = new System.Windows.Forms.TableLayoutPanel();
            this.textBoxAppliesTo = new System.Windows.Forms.TextBox();
            this.labelType = new System.Windows.Forms.Label();
            this.labelAppliesTo = new System.Windows.Forms.Label();
            this.comboBoxType = new System.Windows.Forms.ComboBox();
            this.checkBoxStopIfTrue = new System.Windows.Forms.CheckBox();
            this.tableLayoutPanelMain.SuspendLayout();
            this.tableLayoutPanelOptions.SuspendLayout();
            this.SuspendLayout();
            // 
            // tableLayoutPanelMain
            // 
            this.tableLayoutPanelMain.ColumnCount = 1;
            this.tableLayoutPanelMain.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanelMain.Controls.Add(this.tableLayoutPanelOptions, 0, 0);
            this.tableLayoutPanelMain.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanelMain.Location = new System.Drawing.Point(0, 0);
            this.tableLayoutPanelMain.Margin = new System.Windows.Forms.Padding(0);
            this.tableLayoutPanelMain.MinimumSize = new System.Drawing.Size(320, 220);
            this.tableLayoutPanelMain.Name = "tableLayoutPanelMain";
            this.tableLayoutPanelMain.Padding = new System.Windows.Forms.Padding(8);
            this.tableLayoutPanelMain.RowCount = 3;
            this.tableLayoutPanelMain.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanelMain.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanelMain.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanelMain.Size = new System.Drawing.Size(480, 840);
            this.tableLayoutPanelMain.TabIndex = 0;
            // 
            // tableLayoutPanelOptions
            // 
            this.tableLayoutPanelOptions.AutoSize = true;
            this.tableLayoutPanelOptions.ColumnCount = 3;
            this.tableLayoutPanelOptions.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanelOptions.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanelOptions.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanelOptions.Controls.Add(this.textBoxAppliesTo, 1, 1);
            this.tableLayoutPanelOptions.Controls.Add(this.labelType, 0, 0);
            this.tableLayoutPanelOptions.Controls.Add(this.labelAppliesTo, 1, 0);
            this.tableLayoutPanelOptions.Controls.Add(this.comboBoxType, 0, 1);
            this.tableLayoutPanelOptions.Controls.Add(this.checkBoxStopIfTrue, 2, 1);
            this.tableLayoutPanelOptions.Dock = System.Windows.Forms.DockStyle.Top;
            this.tableLayoutPanelOptions.Location = new System.Drawing.Point(8, 8);
            this.tableLayoutPanelOptions.Margin = new System.Windows.Forms.Padding(0);
            this.tableLayoutPanelOptions.Name = "tableLayoutPanelOptions";
            this.tableLayoutPanelOptions.RowCount = 2;
            this.tableLayoutPanelOptions.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanelOptions.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanelOptions.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.tableLayoutPanelOptions.Size = new System.Drawing.Size(464, 40);
            this.tableLayoutPanelOptions.TabIndex = 0;
            // 
            // textBoxAppliesTo
            // 
            this.textBoxAppliesTo.Dock = System.Windows.Forms.DockStyle.Fill;
            this.textBoxAppliesTo.Location = new System.Drawing.Point(140, 16);
            this.textBoxAppliesTo.Margin = new System.Windows.Forms.Padding(10, 3, 3, 3);
            this.textBoxAppliesTo.Name = "textBoxAppliesTo";
            this.textBoxAppliesTo.Size = new System.Drawing.Size(227, 20);
            this.textBoxAppliesTo.TabIndex = 3;
            // 
            // labelType
            // 
            this.labelType.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.labelType.AutoSize = true;
            this.labelType.Location = new System.Drawing.Point(3, 0);
            this.labelType.Name = "labelType";
            this.labelType.Size = new System.Drawing.Size(34, 13);
            this.labelType.TabIndex = 0;
            this.labelType.Text = "&Type:";
            // 
            // labelAppliesTo
            // 
            this.labelAppliesTo.AutoSize = true;
            this.labelAppliesTo.Location = new System.Drawing.Point(140, 0);
            this.labelAppliesTo.Margin = new System.Windows.Forms.Padding(10, 0, 3, 0);
            this.labelAppliesTo.Name = "labelAppliesTo";
            this.labelAppliesTo.Size = new System.Drawing.Size(56, 13);
            this.labelAppliesTo.TabIndex = 1;
            this.labelAppliesTo.Text = "&Applies to:";
            // 
            // comboBoxType
            // 
            this.comboBoxType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxType.FormattingEnabled = true;
            this.comboBoxType.Location = new System.Drawing.Point(3, 16);
            this.comboBoxType.Name = "comboBoxType";
            this.comboBoxType.Size = new System.Drawing.Size(124, 21);
            this.comboBoxType.TabIndex = 2;
            this.comboBoxType.SelectedIndexChanged += new System.EventHandler(this.comboBoxType_SelectedIndexChanged);
            // 
            // checkBoxStopIfTrue
            // 
            this.checkBoxStopIfTrue.AutoSize = true;
            this.checkBoxStopIfTrue.Location = new System.Drawing.Point(380, 18);
            this.checkBoxStopIfTrue.Margin = new System.Windows.Forms.Padding(10, 5, 3, 3);
            this.checkBoxStopIfTrue.Name = "checkBoxStopIfTrue";
            this.checkBoxStopIfTrue.Size = new System.Drawing.Size(81, 17);
            this.checkBoxStopIfTrue.TabIndex = 4;
            this.checkBoxStopIfTrue.Text = "Stop if &True";
            this.checkBoxStopIfTrue.UseVisualStyleBackColor = true;
            this.checkBoxStopIfTrue.CheckStateChanged += new System.EventHandler(this.checkBox_CheckChanged);
            // 
            // PanelConditionalFormat
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.tableLayoutPanelMain);
            this.Name = "PanelConditionalFormat";
            this.Size = new System.Drawing.Size(480, 840);
            this.tableLayoutPanelMain.ResumeLayout(false);
            this.tableLayoutPanelMain.PerformLayout();
            this.tableLayoutPanelOptions.ResumeLayout(false);
            this.tableLayoutPanelOptions.PerformLayout();
            this.ResumeLayout(false);

    }
    #endregion

}
