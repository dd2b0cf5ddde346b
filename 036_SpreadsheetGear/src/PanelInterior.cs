/*
 * Edits the interior fill of the selected spreadsheet range as none, pattern or gradient. Attach
 * stores the FillSource and hands it to the pattern binder before refreshing. RefreshFromSelection
 * reads the selected interior and pushes its values into the controls. Control events go to
 * OnValueChanged. HandleCommand uses the sending control to decide which call to make on the
 * source's CommandBuilder, executes the command, and refreshes on failure.
 * _comboBoxGradientStopSelectedIndex carries the stop to select from one command into the next
 * refresh, and _source is used without a null check, so Attach must run before any refresh or
 * command.
 */
using System;
using System.Collections.Generic;

internal partial class PanelInterior : ExplorerView
{
    /// <summary>
    /// Set by Attach; read by RefreshEnabled, RefreshFromSelection and HandleCommand.
    /// </summary>
    private InteriorEditors.FillSource _source;
    /// <summary>
    /// Ties the solid color menu, the pattern color menu and the pattern chooser to the source; it
    /// gets the source in Attach.
    /// </summary>
    private ControlBinder2.FillBinder _ctxGradientPattern;
    /// <summary>
    /// Wraps the angle up-down with a range of 0 to 360; ApplyAngle reads its Value.
    /// </summary>
    private AngleSliderBinder _ntbxGradientAngle;
    /// <summary>
    /// Shows a stop's position as a percentage from 0 to 100, while the interior stores it from 0
    /// to 1; the conversion is done in RefreshFromSelection and ApplyGradientStopPosition.
    /// </summary>
    private AngleSliderBinder _ntbxGradientStopPosition;
    /// <summary>
    /// Filled from the interior when a gradient is defined and cleared otherwise. Its count decides
    /// whether switching to Gradient reuses these stops or applies the defaults.
    /// </summary>
    private List<GradientKinds.GradientStop> _gradientStops;
    /// <summary>
    /// Stop index to select on the next refresh; -1 means nothing is pending. Add, Delete and a
    /// successful ModifyStop set it, and the gradient branch of RefreshFromSelection resets it
    /// after use.
    /// </summary>
    private int _comboBoxGradientStopSelectedIndex;

    /// <summary>
    /// Chains to the main constructor with a null DialogHost.
    /// </summary>
    public PanelInterior()
        : this(null)
    {
    }

    internal PanelInterior(DialogHost context)
        : base(context)
    {
        // This has to run first because every later step uses controls that it creates.
        this.InitializeComponent();

        _ctxGradientPattern = new ControlBinder2.FillBinder(
            this.ContextChooser,
            this,
            this.colorPicker.Model,
            this.colorPickerPatternColor.Model,
            this.patternPicker.PatternChooser,
            false);

        // The type combo is filled with the gradient kind strings, and ApplyLinearOrRectangular
        // parses the chosen Text back into a kind.
        SpreadsheetUiHelpers.InitializeComboBoxDataSource(this.comboBoxGradientType, SpreadsheetUiHelpers.GetListCellStrings(SpreadsheetUiHelpers.GradientTypeListCells));
        // The stop color menu hides its automatic and none entries.
        this.colorPickerGradientStop.SetAutomaticVisible(false);
        this.colorPickerGradientStop.SetNoneVisible(false);
        // Integer angles from 0 to 360.
        _ntbxGradientAngle = this.CreateAngleBinder(
            this.numericUpDownGradientAngle,
            AngleRange.Integer,
            0d,
            360d);
        // Integer percentages from 0 to 100; ApplyGradientStopPosition divides by 100.
        _ntbxGradientStopPosition = this.CreateAngleBinder(
            this.numericUpDownGradientStopPosition,
            AngleRange.Integer,
            0d,
            100d);
        // Starts with no pending stop, so the first refresh uses the combo's own selection.
        _comboBoxGradientStopSelectedIndex = -1;
        _gradientStops = new System.Collections.Generic.List<GradientKinds.GradientStop>();
    }

    /// <summary>
    /// The panel's enabled state follows the source.
    /// </summary>
    internal override void RefreshEnabled()
    {
        this.Enabled = _source.IsEnabled;
    }

    /// <summary>
    /// Binds the panel to a fill source; it must be called before the refresh and command methods,
    /// which use _source.
    /// </summary>
    internal void Attach(InteriorEditors.FillSource source)
    {
        _source = source;
        _ctxGradientPattern.SetSource(source);
        // Refreshes so the controls show the new source.
        base.RefreshPanel();
    }

    /// <summary>
    /// Copies the selected interior into the controls. Without a selection the kind stays Unset and
    /// all three radio buttons are disabled and unchecked.
    /// </summary>
    internal override void RefreshFromSelection()
    {
        FillKind2 filltype = FillKind2.Unset;

        if (_source.HasSelection)
        {
            // Get the formatting for selected range and set the controls accordingly.
            SpreadsheetGear.IInterior interior = _source.SelectedInterior;
            SpreadsheetGear.Pattern pattern = interior.Pattern;
            // Pattern.None with a defined pattern means no fill. When the pattern is undefined,
            // the Pattern radio is checked instead.
            bool patternDefined = interior.PatternDefined;
            switch (pattern)
            {
                case SpreadsheetGear.Pattern.None:
                    if (patternDefined)
                        filltype = FillKind2.None2;
                    else
                        filltype = FillKind2.Pattern2;

                    break;
                case SpreadsheetGear.Pattern.LinearGradient:
                case SpreadsheetGear.Pattern.RectangularGradient:
                    filltype = FillKind2.Gradient2;
                    // The gradient details come from InteriorItem.GetGradient, so the selected
                    // interior is expected to be that type here.
                    var gradientInterior = (interior as InteriorItem).GetGradient();

                    bool linear = pattern == SpreadsheetGear.Pattern.LinearGradient;

                    bool gradientDefined = interior.GradientDefined;
                    SpreadsheetGear.Shapes.PresetGradientType presetGradientType;
                    bool presetGradientTypeEnabled;
                    GradientKinds.GradientKind gradientType;
                    bool gradientTypeEnabled;
                    GradientKinds.GradientDirectionKind gradientDirection;
                    DirectionMode directionMode;
                    bool gradientDirectionEnabled;
                    bool gradientAngleEnabled;
                    double gradientAngle;
                    int activeStopNumber;
                    bool comboBoxGradientStopsEnabled;
                    bool buttonGradientStopDeleteEnabled;
                    bool buttonGradientStopAddEnabled;
                    double gradientStopPosition;
                    bool gradientStopPositionEnabled;
                    ColorValue gradientStopColor;
                    bool gradientStopsEnabled;
                    // A defined gradient fills every control from the interior. In the else branch
                    // every control except the preset and type pickers is disabled and cleared.
                    if (gradientDefined)
                    {
                        // Load the gradient stops
                        gradientInterior.GetGradientStops(_gradientStops);

                        // Load the gradient stops drop down.
                        int gradientStopCount = _gradientStops.Count;
                        // The combo gets one label per stop, "Stop 1" to "Stop n", in the order
                        // GetGradientStops returned them.
                        List<string> gradientStopStrings = new List<string>(gradientStopCount);
                        for (int i = 0; i < gradientStopCount; i++)
                            gradientStopStrings.Add("Stop " + (i + 1));
                        SpreadsheetUiHelpers.SetComboBoxItems(this.comboBoxGradientStops, gradientStopStrings);

                        // Set the dialog preset gradient type to match the gradient stops.
                        presetGradientType = GradientPresetHelper.GetPresetGradientType(_gradientStops);
                        presetGradientTypeEnabled = true;

                        gradientType = linear ? GradientKinds.GradientKind.Linear : GradientKinds.GradientKind.Rectangular;
                        gradientTypeEnabled = true;

                        // Set the gradient direction.
                        gradientDirection = gradientInterior.Direction;
                        directionMode = linear ? DirectionMode.Angle : DirectionMode.Color2;
                        gradientDirectionEnabled = true;

                        gradientAngle = linear ? gradientInterior.Angle : 0d;
                        gradientAngleEnabled = linear;

                        // A pending index from the last command takes priority over the combo's
                        // current index. The result is clamped into range: with 4 stops, an index
                        // of 5 becomes 3 and -1 becomes 0.
                        activeStopNumber = _comboBoxGradientStopSelectedIndex != -1
                            ? _comboBoxGradientStopSelectedIndex
                            : this.ActiveStopNumber;
                        comboBoxGradientStopsEnabled = true;
                        if (activeStopNumber < 0)
                            activeStopNumber = 0;
                        else if (activeStopNumber >= gradientStopCount)
                            activeStopNumber = gradientStopCount - 1;
                        // A stop can be added only while there are fewer than 10, and deleted only
                        // while there are more than 2.
                        buttonGradientStopAddEnabled = gradientStopCount < 10;
                        buttonGradientStopDeleteEnabled = gradientStopCount > 2;

                        gradientStopColor = gradientInterior.GetStopColor(activeStopNumber);
                        // The position is stored from 0 to 1; for example 0.25 is shown as 25
                        // below.
                        gradientStopPosition = gradientInterior.GetStopPosition(activeStopNumber);
                        gradientStopPositionEnabled = true;
                        gradientStopsEnabled = true;
                    }
                    else
                    {
                        // These are placeholders for a gradient that is not defined. The preset
                        // picker is cleared below anyway, so Brass is never shown.
                        presetGradientType = SpreadsheetGear.Shapes.PresetGradientType.Brass;
                        presetGradientTypeEnabled = true;

                        gradientType = GradientKinds.GradientKind.Linear;
                        gradientTypeEnabled = true;
                        gradientDirection = GradientKinds.GradientDirectionKind.FromCenter;
                        directionMode = DirectionMode.Angle;
                        gradientDirectionEnabled = false;

                        gradientAngle = 0d;
                        gradientAngleEnabled = false;

                        activeStopNumber = 0;
                        comboBoxGradientStopsEnabled = false;
                        buttonGradientStopAddEnabled = false;
                        buttonGradientStopDeleteEnabled = false;
                        gradientStopPosition = 0d;
                        gradientStopPositionEnabled = false;

                        gradientStopColor = null;
                        gradientStopsEnabled = false;

                        // Clearing the stops keeps old ones from reaching the direction picker or
                        // the Gradient switch in HandleCommand.
                        _gradientStops.Clear();
                    }

                    // Set the enabled state of controls based on above properties.
                    this.ctxGradientPresetPicker.Context = this.Model;
                    this.labelGradientPreset.Enabled
                     = this.ctxGradientPresetPicker.Enabled
                     = presetGradientTypeEnabled;
                    if (gradientDefined)
                        this.ctxGradientPresetPicker.SelectedPreset = presetGradientType;
                    else
                        this.ctxGradientPresetPicker.ClearSelection();

                    this.labelGradientType.Enabled
                     = this.comboBoxGradientType.Enabled
                     = gradientTypeEnabled;
                    if (gradientDefined)
                        this.comboBoxGradientType.Text = SpreadsheetUiHelpers.GetString(gradientType);
                    else
                        this.comboBoxGradientType.SelectedIndex = -1;

                    // The direction picker is initialized with its mode, kind and stops before it
                    // is given a selection. Linear uses angle mode; rectangular uses the Color2
                    // direction mode.
                    this.ctxGradientDirectionPicker.Initialize(this.Model, directionMode, gradientType, _gradientStops);
                    this.labelGradientDirection.Enabled
                     = this.ctxGradientDirectionPicker.Enabled
                     = gradientDirectionEnabled;
                    if (gradientDefined)
                    {
                        switch (directionMode)
                        {
                            case DirectionMode.Angle:
                                this.ctxGradientDirectionPicker.SelectedAngle = gradientAngle;
                                break;

                            case DirectionMode.Color2:
                                this.ctxGradientDirectionPicker.SelectedDirection = gradientDirection;
                                break;
                        }
                    }
                    else
                        this.ctxGradientDirectionPicker.ClearSelection();

                    this.labelGradientAngle.Enabled = this.numericUpDownGradientAngle.Enabled = gradientAngleEnabled;
                    if (gradientDefined)
                    {
                        // The binder gets the text first, and ValidateText at the end checks it.
                        this._ntbxGradientAngle.Text = gradientAngle.ToString();
                    }
                    else
                    {
                        this._ntbxGradientAngle.Text = "";
                    }

                    this.comboBoxGradientStops.Enabled = comboBoxGradientStopsEnabled;
                    if (gradientDefined)
                        this.comboBoxGradientStops.SelectedIndex = activeStopNumber;
                    else
                        this.comboBoxGradientStops.SelectedIndex = -1;

                    this.buttonGradientStopAdd.Enabled = buttonGradientStopAddEnabled;
                    this.buttonGradientStopDelete.Enabled = buttonGradientStopDeleteEnabled;

                    this.labelGradientStopPosition.Enabled = this.numericUpDownGradientStopPosition.Enabled = gradientStopPositionEnabled;
                    if (gradientDefined)
                    {
                        // Scales the 0–1 stop position to a percentage, for example 0.4 becomes
                        // "40".
                        this._ntbxGradientStopPosition.Text = (gradientStopPosition * 100d).ToString();
                    }
                    else
                    {
                        this._ntbxGradientStopPosition.Text = "";
                    }

                    this.labelGradientStopColor.Enabled = this.colorPickerGradientStop.Enabled = gradientStopsEnabled;
                    // The color menu is initialized with the model before SetColor or
                    // ClearSelection.
                    this.colorPickerGradientStop.Initialize(this.Model, false);
                    if (gradientDefined)
                        this.colorPickerGradientStop.SetColor(gradientStopColor);
                    else
                        this.colorPickerGradientStop.ClearSelection();

                    // Both binders are validated after their Text has been set above.
                    _ntbxGradientAngle.ValidateText();
                    _ntbxGradientStopPosition.ValidateText();

                    // The pending stop has been used, so later refreshes go back to the combo's
                    // selection.
                    _comboBoxGradientStopSelectedIndex = -1;

                    break;
                // All other patterns count as a pattern fill.
                default:
                    filltype = FillKind2.Pattern2;
                    break;
            }
        }

        // The radios are enabled only when a fill kind could be determined.
        bool enable = filltype != FillKind2.Unset;
        SpreadsheetUiHelpers.SetCheckState(this.radioButtonFillNone, filltype == FillKind2.None2, enable);
        SpreadsheetUiHelpers.SetCheckState(this.radioButtonFillPattern, filltype == FillKind2.Pattern2, enable);
        SpreadsheetUiHelpers.SetCheckState(this.radioButtonFillGradient, filltype == FillKind2.Gradient2, enable);

        // Shows the options table that matches the checked radio.
        this.SetActiveOptionsTable();
    }

    /// <summary>
    /// Turns a change from the control in sender into a command on the selection. Which controller
    /// call is made depends on both the checked fill kind and which control sent the change.
    /// </summary>
    internal override void HandleCommand(object sender)
    {
        if (_source.HasSelection)
        {
            SpreadsheetGear.Commands.Command command;
            InteriorEditors.CommandBuilder controller;
            // The controller records the requested change into command, and ExecuteCommand below
            // runs it.
            _source.GetFillInteriorCommand(out command, out controller);

            switch (this.SelectedFillKind)
            {
                case FillKind2.None2:
                    controller.ApplyFormatNone();
                    break;
                case FillKind2.Pattern2:
                    controller.ApplyFormatPattern();
                    break;
                case FillKind2.Gradient2:
                    // Changing only the fill type radio reuses the stops from the last refresh if
                    // there are any; otherwise it applies the controller's default gradient.
                    if (sender == this.radioButtonFillGradient)
                    {
                        // Switching between none, pattern, and gradient - apply the defaults.
                        if (_gradientStops.Count > 0)
                            controller.ApplyFormatGradient(
                                FillCommandKind.GradientWithStops,
                                ApplyGradientDialogEntries.None,
                                this.ApplyLinearOrRectangular,
                                this.ApplyDirection,
                                this.ApplyAngle,
                                _gradientStops);
                        else
                            controller.ApplyFormatGradient(FillCommandKind.GradientDefaults);
                    }
                    else if (sender == this.ctxGradientPresetPicker)
                    {
                        // Apply the preset gradient
                        controller.ApplyFormatGradient(FillCommandKind.Preset, this.ApplyPresetGradientType);
                    }
                    else if (sender == this.comboBoxGradientType
                          || sender == this.ctxGradientDirectionPicker
                          || sender == this.numericUpDownGradientAngle)
                    {
                        // Each field starts at a default. The entries flags tell the controller
                        // which fields it should actually use.
                        FillCommandKind commandKind = FillCommandKind.Gradient;
                        ApplyGradientDialogEntries entriesUsedToApplyFormat = ApplyGradientDialogEntries.None;
                        GradientKinds.GradientKind linearOrRectangular = GradientKinds.GradientKind.Linear;
                        GradientKinds.GradientDirectionKind gradientDirection = GradientKinds.GradientDirectionKind.FromCenter;
                        double angle = 0;
                        List<GradientKinds.GradientStop> gradientStops = null;

                        if (sender == this.comboBoxGradientType)
                        {
                            // A type change resends the current stops. Linear then sets a 90
                            // degree angle and Rectangular sets the FromCenter direction.
                            entriesUsedToApplyFormat |= ApplyGradientDialogEntries.GradientType | ApplyGradientDialogEntries.GradientStops;
                            gradientStops = _gradientStops;
                            GradientKinds.GradientKind type = linearOrRectangular = this.ApplyLinearOrRectangular;
                            switch (type)
                            {
                                case GradientKinds.GradientKind.Linear:
                                    angle = 90;
                                    entriesUsedToApplyFormat |= ApplyGradientDialogEntries.Angle;
                                    break;
                                case GradientKinds.GradientKind.Rectangular:
                                    gradientDirection = GradientKinds.GradientDirectionKind.FromCenter;
                                    entriesUsedToApplyFormat |= ApplyGradientDialogEntries.Direction;
                                    break;
                            }
                        }
                        else if (sender == this.ctxGradientDirectionPicker)
                        {
                            // Only the value that matches the picker's current mode is sent.
                            switch (this.ctxGradientDirectionPicker.SelectionMode)
                            {
                                case DirectionMode.Angle:
                                    angle = this.ApplyPickerAngle;
                                    entriesUsedToApplyFormat |= ApplyGradientDialogEntries.Angle;
                                    break;

                                case DirectionMode.Color2:
                                    gradientDirection = this.ApplyDirection;
                                    entriesUsedToApplyFormat |= ApplyGradientDialogEntries.Direction;
                                    break;
                            }
                        }
                        else if (sender == this.numericUpDownGradientAngle)
                        {
                            // The value comes straight from the angle binder.
                            angle = this.ApplyAngle;
                            entriesUsedToApplyFormat |= ApplyGradientDialogEntries.Angle;
                        }

                        controller.ApplyFormatGradient(
                            commandKind,
                            entriesUsedToApplyFormat,
                            linearOrRectangular,
                            gradientDirection,
                            angle,
                            gradientStops);
                    }
                    else if (sender == this.buttonGradientStopAdd
                          || sender == this.buttonGradientStopDelete
                          || sender == this.numericUpDownGradientStopPosition
                          || sender == this.colorPickerGradientStop)
                    {
                        // All stop operations send the active stop index along with the current
                        // position and color; the flags show which of these changed.
                        FillCommandKind commandKind;
                        ApplyGradientDialogEntries entriesUsedToApplyFormat = ApplyGradientDialogEntries.None;
                        int activeStopNumber = this.ActiveStopNumber;
                        double gradientStopPosition = this.ApplyGradientStopPosition;
                        ColorChoice gradientStopColor = this.ApplyGradientStopColor;

                        if (sender == this.buttonGradientStopAdd)
                        {
                            commandKind = FillCommandKind.AddStop;
                            // Add selects the next slot. From active stop 1, index 2 is sent and
                            // also stored as pending.
                            _comboBoxGradientStopSelectedIndex = ++activeStopNumber;
                        }
                        else if (sender == this.buttonGradientStopDelete)
                        {
                            commandKind = FillCommandKind.DeleteStop;
                            // Delete sends the active index unchanged and stores the one before it
                            // as pending. From stop 0 that is -1, which means nothing is pending,
                            // so the combo's index is used instead.
                            _comboBoxGradientStopSelectedIndex = activeStopNumber - 1;
                        }
                        else if (sender == this.numericUpDownGradientStopPosition)
                        {
                            // Only the position is flagged as changed.
                            commandKind = FillCommandKind.ModifyStop;
                            entriesUsedToApplyFormat |= ApplyGradientDialogEntries.GradientStopPosition;
                        }
                        else
                        {
                            // Only the color is flagged as changed.
                            commandKind = FillCommandKind.ModifyStop;
                            entriesUsedToApplyFormat |= ApplyGradientDialogEntries.GradientStopColor;
                        }

                        controller.ApplyFormatGradient(
                            commandKind,
                            entriesUsedToApplyFormat,
                            activeStopNumber,
                            gradientStopPosition,
                            gradientStopColor);
                    }

                    break;
            }

            // If the command succeeded, remember the active stop; otherwise restore the controls.
            if (this.ExecuteCommand(command))
            {
                // After a ModifyStop succeeds, the stop number that the controller preserved
                // becomes the stop to select on the next refresh.
                FillCommandKind executedKind = controller.CommandKind;
                if (executedKind == FillCommandKind.ModifyStop)
                    _comboBoxGradientStopSelectedIndex = controller.PreservedActiveGradientStopNumber;
            }
            else
                this.RefreshPanel();
        }
    }

    internal override string Title
    {
        get { return "Select interior options"; }
    }

    /// <summary>
    /// Returns the first checked radio in the order None, Pattern, Gradient, or Unset when none is
    /// checked.
    /// </summary>
    private FillKind2 SelectedFillKind
    {
        get
        {
            if (this.radioButtonFillNone.Checked)
                return FillKind2.None2;
            if (this.radioButtonFillPattern.Checked)
                return FillKind2.Pattern2;
            if (this.radioButtonFillGradient.Checked)
                return FillKind2.Gradient2;
            return FillKind2.Unset;
        }
    }

    private double ApplyAngle
    {
        get { return _ntbxGradientAngle.Value; }
    }

    /// <summary>
    /// Returns 0 when the picker is not in angle mode.
    /// </summary>
    private double ApplyPickerAngle
    {
        get
        {
            DirectionMode mode = this.ctxGradientDirectionPicker.SelectionMode;
            if (mode == DirectionMode.Angle)
                return this.ctxGradientDirectionPicker.SelectedAngle;
            return 0d;
        }
    }

    /// <summary>
    /// Returns FromCenter when the picker is not in Color2 mode.
    /// </summary>
    private GradientKinds.GradientDirectionKind ApplyDirection
    {
        get
        {
            DirectionMode mode = this.ctxGradientDirectionPicker.SelectionMode;
            if (mode == DirectionMode.Color2)
                return this.ctxGradientDirectionPicker.SelectedDirection;
            return GradientKinds.GradientDirectionKind.FromCenter;
        }
    }

    /// <summary>
    /// Parses the combo's displayed text back into a gradient kind.
    /// </summary>
    private GradientKinds.GradientKind ApplyLinearOrRectangular
    {
        get { return SpreadsheetUiHelpers.GetGradientKind(this.comboBoxGradientType.Text); }
    }

    private SpreadsheetGear.Shapes.PresetGradientType ApplyPresetGradientType
    {
        get { return this.ctxGradientPresetPicker.SelectedPreset; }
    }

    private ColorChoice ApplyGradientStopColor
    {
        get { return this.colorPickerGradientStop.Choice; }
    }

    /// <summary>
    /// This is -1 when no stop is selected in the combo.
    /// </summary>
    private int ActiveStopNumber
    {
        get { return this.comboBoxGradientStops.SelectedIndex; }
    }

    /// <summary>
    /// Converts the percentage to 0–1 and clamps it: 37 becomes 0.37, 150 becomes 1 and -5 becomes
    /// 0.
    /// </summary>
    private double ApplyGradientStopPosition
    {
        get
        {
            double position = _ntbxGradientStopPosition.Value / 100d;
            if (position < 0d)
                position = 0d;
            else if (position > 1d)
                position = 1d;
            return position;
        }
    }

    /// <summary>
    /// This is null if the control's model is not a GradientModel.
    /// </summary>
    private GradientModel Model
    {
        get { return this.GetControl().GetModel() as GradientModel; }
    }

    /// <summary>
    /// Shows the pattern table for Pattern, the gradient table for Gradient, and neither for None
    /// or Unset.
    /// </summary>
    private void SetActiveOptionsTable()
    {
        this.tableLayoutPanelMain.SuspendLayout();
        bool patternVisible = false;
        bool gradientVisible = false;
        FillKind2 filltype = this.SelectedFillKind;
        if (filltype == FillKind2.Gradient2)
            gradientVisible = true;
        else if (filltype == FillKind2.Pattern2)
            patternVisible = true;

        // Visible is written only when it changes, and layout is suspended so the two changes are
        // laid out once.
        if (this.tableLayoutPanelPattern.Visible != patternVisible)
            this.tableLayoutPanelPattern.Visible = patternVisible;
        if (this.tableLayoutPanelGradient.Visible != gradientVisible)
            this.tableLayoutPanelGradient.Visible = gradientVisible;
        this.tableLayoutPanelMain.ResumeLayout();
    }

    /// <summary>
    /// Add and Delete pass themselves as the sender so HandleCommand can tell them apart.
    /// </summary>
    private void buttonListProperty_Click(object sender, System.EventArgs e)
    {
        base.OnValueChanged(sender);
    }

    /// <summary>
    /// CheckedChanged fires both on the radio being unchecked and on the one being checked, so only
    /// the checked one is forwarded.
    /// </summary>
    private void radioButtonFill_CheckedChanged(object sender, System.EventArgs e)
    {
        if (((System.Windows.Forms.RadioButton)sender).Checked)
            base.OnValueChanged(sender);
    }

    private void ctxPresetGradientPicker_SelectedPresetChanged(object sender, System.EventArgs e)
    {
        base.OnValueChanged(sender);
    }

    /// <summary>
    /// Shared by the type combo and the stops combo. Choosing a stop builds no command; it only
    /// refreshes the panel, so the new index is used as the active stop, and the refresh is skipped
    /// while IsRefreshing() returns true.
    /// </summary>
    private void comboBoxListType_SelectedIndexChanged(object sender, System.EventArgs e)
    {
        if (sender == this.comboBoxGradientStops)
        {
            if (!this.IsRefreshing())
                this.RefreshPanel();
        }
        else
        {
            // Changing the gradient type is sent on as a value change.
            base.OnValueChanged(sender);
        }
    }

    /// <summary>
    /// Wired to the stop color menu's SelectedColorChanged event.
    /// </summary>
    private void ctxColorPicker_SelectedColorChanged(object sender, System.EventArgs e)
    {
        base.OnValueChanged(sender);
    }

    /// <summary>
    /// Disposes the designer's components container, if there is one, and then the base class.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
        if (disposing && components != null)
            components.Dispose();

        base.Dispose(disposing);
    }
}
