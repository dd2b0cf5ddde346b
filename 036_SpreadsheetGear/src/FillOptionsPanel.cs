/*
 * Edits one shape's fill through a panel with None, Solid, Gradient and Automatic choices.
 * BindFillContext stores the fill context, and RefreshFillPanel reads the fill from that context
 * and pushes it into the controls and radio buttons. ApplyFillChange uses the control that raised
 * the change as the sender: it gets a command and its FillCommands from the context, records only
 * what that sender changed, then executes the command. Two fields carry state between these calls.
 * gradientStops is a copy of the stops taken at the last gradient refresh, and pendingStopIndex
 * keeps the stop chosen by Add or Delete until the next refresh. BindFillContext must run before
 * SyncEnabled, RefreshFillPanel or ApplyFillChange, because all three dereference the context.
 */
using System;

internal class FillOptionsPanel : ExplorerView
{
    #region Fields

    /// <summary>
    /// Null until BindFillContext assigns it; SyncEnabled, RefreshFillPanel and ApplyFillChange
    /// call into it without a null check.
    /// </summary>
    private FillEditors.FillContext context;
    /// <summary>
    /// Wraps the gradient angle up-down over the 0 to 360 range; GradientAngle reads the value back
    /// through it.
    /// </summary>
    private AngleSliderBinder angleBinder;
    /// <summary>
    /// Wraps the stop position up-down over 0 to 100. The fill stores a position as a fraction, so
    /// RefreshFillPanel multiplies by 100 and ApplyFillChange divides by 100: 0.25 shows as 25, and
    /// 25 is sent back as 0.25.
    /// </summary>
    private AngleSliderBinder stopPositionBinder;
    /// <summary>
    /// Stops copied from the fill at the last gradient refresh, and cleared when the gradient has
    /// none. ApplyFillChange replays them when the Gradient radio is picked again, and the
    /// direction picker receives them in Setup.
    /// </summary>
    private System.Collections.Generic.List<GradientKinds.GradientStop> gradientStops;
    /// <summary>
    /// Stop index to select on the next gradient refresh; -1 means none. Add and Delete set it, and
    /// the end of the gradient branch in RefreshFillPanel resets it to -1.
    /// </summary>
    private int pendingStopIndex;
    private System.ComponentModel.IContainer components;
    private System.Windows.Forms.TableLayoutPanel tableLayoutPanelMain;
    private System.Windows.Forms.TableLayoutPanel tableLayoutPanelFillType;
    /// <summary>
    /// SelectedFillKind tests these four radios in declaration order and returns the first one that
    /// is checked.
    /// </summary>
    private System.Windows.Forms.RadioButton radioButtonFillNone;
    private System.Windows.Forms.RadioButton radioButtonFillSolid;
    private System.Windows.Forms.RadioButton radioButtonFillGradient;
    private System.Windows.Forms.RadioButton radioButtonFillAuto;
    /// <summary>
    /// Shown only while Gradient is the selected fill kind; UpdatePanelVisibility sets this.
    /// </summary>
    private System.Windows.Forms.TableLayoutPanel tableLayoutPanelGradient;
    private System.Windows.Forms.TableLayoutPanel tableLayoutPanelGradientOptions;
    private System.Windows.Forms.Label labelGradientType;
    private System.Windows.Forms.ComboBox comboBoxGradientType;
    private System.Windows.Forms.Label labelGradientDirection;
    private System.Windows.Forms.Label labelGradientAngle;
    private System.Windows.Forms.NumericUpDown numericUpDownGradientAngle;
    private System.Windows.Forms.TableLayoutPanel tableLayoutPanelGradientStops;
    /// <summary>
    /// Filled with "Stop 1" to "Stop n" at each gradient refresh; its SelectedIndex is the stop
    /// index sent with every stop command.
    /// </summary>
    private System.Windows.Forms.ComboBox comboBoxGradientStops;
    /// <summary>
    /// Range 0 to 100 percent; the value is divided by 100 into a fraction before it is sent.
    /// </summary>
    private System.Windows.Forms.TrackBar trackBarGradientStopTransparency;
    private System.Windows.Forms.Label labelGradientStopTransparency;
    private System.Windows.Forms.TableLayoutPanel tableLayoutPanelGradientStopButtons;
    private System.Windows.Forms.Button buttonGradientStopAdd;
    private System.Windows.Forms.Button buttonGradientStopDelete;
    private System.Windows.Forms.Label labelGradientStopColor;
    private ColorMenu colorPickerGradientStop;
    private System.Windows.Forms.Label labelGradientStopPosition;
    private System.Windows.Forms.NumericUpDown numericUpDownGradientStopPosition;
    private LineLabel lineLabelGradientStops;
    private LineLabel lineLabelGradientOptions;
    /// <summary>
    /// Shown only while Solid is the selected fill kind, by the same rule as the gradient panel.
    /// </summary>
    private System.Windows.Forms.TableLayoutPanel tableLayoutPanelSolid;
    private System.Windows.Forms.TrackBar trackBarSolidTransparency;
    private System.Windows.Forms.Label labelSolidTransparency;
    private System.Windows.Forms.Label labelSolidColor;
    private LineLabel lineLabelSolidOptions;
    private ColorMenu colorPickerSolid;
    private System.Windows.Forms.Label labelGradientPreset;
    private GradientPresetPicker gradientPresetPicker;
    private GradientDirectionPicker gradientDirectionPicker;

    #endregion

    #region Initialization

    /// <summary>
    /// Chains to the host constructor with a null DialogHost.
    /// </summary>
    public FillOptionsPanel() : this((DialogHost)null)
    {
    }

    /// <summary>
    /// Builds the controls, then configures them; the steps below use the controls, so
    /// InitializeComponent has to run first.
    /// </summary>
    internal FillOptionsPanel(DialogHost host) : base(host)
    {
        // Creates every control and wires the event handlers; the combo, pickers and binders below
        // depend on it.
        this.InitializeComponent();

        // Initialize comboBoxGradientType.

        global::SpreadsheetUiHelpers.SetDataSource(comboBoxGradientType, global::SpreadsheetUiHelpers.GetListItems(global::SpreadsheetUiHelpers.GradientTypeListShapes));

        // Hide automatic and none choices of solid color.

        colorPickerSolid.SetAutomaticVisible(false);
        colorPickerSolid.SetNoneVisible(false);

        // Hide automatic and none choices of stop color.

        colorPickerGradientStop.SetAutomaticVisible(false);
        colorPickerGradientStop.SetNoneVisible(false);

        // Gradient angle.

        angleBinder = CreateSliderBinder(numericUpDownGradientAngle, AngleRange.Numeric, 0.0, 360.0);

        // Gradient stop position.

        stopPositionBinder = CreateSliderBinder(numericUpDownGradientStopPosition, AngleRange.Numeric, 0.0, 100.0);

        // Starts with no pending stop and an empty stop cache, so the first gradient refresh falls
        // back to the combo's selection.
        pendingStopIndex = -1;
        gradientStops = new System.Collections.Generic.List<GradientKinds.GradientStop>();
    }

    #endregion

    #region Methods/Properties

    /// <summary>
    /// Enables or disables the whole panel from the bound context; calling this before
    /// BindFillContext dereferences a null context.
    /// </summary>
    internal override void SyncEnabled()
    {
        Enabled = context.IsEnabled();
    }

    /// <summary>
    /// Stores the context and shows the Automatic radio only when the context reports that
    /// automatic fill is allowed.
    /// </summary>
    internal void BindFillContext(FillEditors.FillContext fillContext)
    {
        // Set.
        context = fillContext;

        // Automatic only where allowed.

        radioButtonFillAuto.Visible = fillContext.AllowsAutomatic();

        // Asks for a refresh so the controls show the fill of the newly bound context.
        RequestRefresh();
    }

    /// <summary>
    /// Reads the current fill and sets every control from it. The fill kind comes out as follows:
    /// an invalid context or an undefined fill gives Unknown; an automatic fill gives Automatic; an
    /// invisible fill gives None; a visible Gradient or Solid fill gives that kind. Any other
    /// visible fill type stays Unknown, and in that case no option controls are touched.
    /// </summary>
    internal override void RefreshFillPanel()
    {
        // Stays Unknown unless one of the branches below identifies the fill; Unknown leaves all
        // four radios in their indeterminate state.
        FillKind fillKind = FillKind.Unknown;

        if (context.IsValid())
        {
            SpreadsheetGear.Shapes.IFillFormat fill;
            bool automatic, defined;

            // Returns the fill together with two flags: whether the fill is automatic and whether
            // its state is defined at all.
            context.GetFill(out fill, out automatic, out defined);

            if (defined)
            {
                // Automatic is tested before Visible, so an automatic fill shows as Automatic
                // whatever its visibility.
                if (automatic)
                {
                    fillKind = FillKind.Automatic;
                }
                else if (fill.Visible)
                {
                    // Computed characteristics.

                    switch (fill.Type)
                    {
                        // Each gradient control gets a value plus defined and enabled flags in a
                        // first pass; the second pass after the separator applies them all.
                        case SpreadsheetGear.Shapes.FillType.Gradient:

                            // Gradient fill.
                            fillKind = FillKind.Gradient;

                            // Determine state.

                            GradientFormatView gradient = (GradientFormatView)fill;

                            SpreadsheetGear.Shapes.PresetGradientType preset;
                            bool presetDefined, presetEnabled;
                            GradientKinds.GradientKind gradientKind;
                            bool kindDefined, kindEnabled;
                            GradientKinds.GradientDirectionKind direction;
                            DirectionMode directionMode;
                            bool directionDefined, directionEnabled;
                            double angle;
                            bool angleDefined, angleEnabled;

                            // When the gradient's options can be read, each option gets its real
                            // value; otherwise the else branch uses placeholders marked as not
                            // defined.
                            if (gradient.HasOptions())
                            {
                                preset = fill.PresetGradientType;
                                // A Mixed preset counts as not defined, so the preset picker is
                                // cleared instead of showing a preset.
                                presetDefined = preset != SpreadsheetGear.Shapes.PresetGradientType.Mixed;
                                presetEnabled = true;

                                gradientKind = gradient.GetKind();
                                kindDefined = true;
                                kindEnabled = true;

                                direction = gradient.GetDirection();

                                // A Linear gradient edits its direction as an angle; every other
                                // kind uses the Color2 direction mode.
                                directionMode = (gradientKind == GradientKinds.GradientKind.Linear ? DirectionMode.Angle : DirectionMode.Color2);

                                // Linear, Radial and Rectangular gradients enable the direction
                                // picker; any other kind leaves it disabled and undefined.
                                switch (gradientKind)
                                {
                                    case GradientKinds.GradientKind.Linear:
                                    case GradientKinds.GradientKind.Radial:

                                        directionDefined = directionEnabled = true;

                                        break;

                                    default:

                                        directionDefined = directionEnabled = gradientKind == GradientKinds.GradientKind.Rectangular;

                                        break;
                                }

                                angle = gradient.GetAngle();

                                // Only a Linear gradient enables the angle up-down; for other
                                // kinds it is disabled and shows empty text.
                                angleDefined = angleEnabled = gradientKind == GradientKinds.GradientKind.Linear;

                            }
                            else
                            {
                                // Unknown.

                                preset = SpreadsheetGear.Shapes.PresetGradientType.Brass;
                                // Brass is never displayed, because presetDefined is false and the
                                // picker gets ClearSelection. The picker stays enabled so that a
                                // preset can still be chosen.
                                presetDefined = false;
                                presetEnabled = true;

                                // Linear and Angle mode here only feed
                                // gradientDirectionPicker.Setup; the direction and angle controls
                                // are disabled.
                                gradientKind = GradientKinds.GradientKind.Linear;
                                kindDefined = false;
                                kindEnabled = true;

                                direction = GradientKinds.GradientDirectionKind.Default;

                                directionMode = DirectionMode.Angle;

                                directionDefined = directionEnabled = false;

                                angle = 0.0;

                                angleDefined = angleEnabled = false;
                            }

                            /*******************************************/

                            int stopIndex;

                            bool stopDefined, stopEnabled, addEnabled, deleteEnabled;
                            double position;
                            bool positionDefined, positionEnabled;
                            ColorValue stopColor;
                            bool colorDefined, colorEnabled;
                            double transparency;
                            bool transparencyDefined, transparencyEnabled;

                            if (gradient.HasStops())
                            {
                                // A pending index from Add or Delete takes priority over the
                                // combo's current selection. The combo is read before SetItems
                                // below replaces its items.
                                stopIndex = (pendingStopIndex != -1 ? pendingStopIndex : comboBoxGradientStops.SelectedIndex);

                                stopDefined = stopEnabled = true;

                                SpreadsheetGear.Shapes.IGradientStops stops = fill.GradientStops;

                                int count = stops.Count;

                                // The cache is rebuilt from the fill each time, so it always
                                // matches the stops that were just read.
                                gradientStops.Clear();
                                gradientStops.Capacity = count;

                                System.Collections.Generic.List<string> names = new System.Collections.Generic.List<string>();

                                for (int i = 0; i < count; i++)
                                {
                                    SpreadsheetGear.Shapes.IGradientStop stop = stops[i];

                                    // Each stop color must be a ColorFormatAdapter to be converted
                                    // into a ColorValue.
                                    ColorValue color = ((ColorFormatAdapter)stop.Color).ToColorValue();

                                    double stopPosition = stop.Position;
                                    double stopTransparency = stop.Transparency;

                                    gradientStops.Add(GradientKinds.GradientStop.Create(stopPosition, color, stopTransparency));

                                    // Names are 1-based: three stops give "Stop 1", "Stop 2" and
                                    // "Stop 3".
                                    names.Add("Stop " + (i + 1));
                                }

                                // Overwrite.

                                global::SpreadsheetUiHelpers.SetItems(comboBoxGradientStops, names);

                                // Clamps the index into the stop range. With 3 stops, a pending
                                // index of 3 becomes 2 and a combo index of -1 becomes 0.
                                if (stopIndex < 0)
                                {
                                    stopIndex = 0;
                                }
                                else if (stopIndex >= count)
                                {
                                    stopIndex = count - 1;
                                }

                                // Add is enabled below 10 stops and Delete above 2, so this panel
                                // keeps a gradient between 2 and 10 stops.
                                addEnabled = (count < 10);

                                // Setup.

                                deleteEnabled = (count > 2);

                                // Activate current selected index.

                                SpreadsheetGear.Shapes.IGradientStop currentStop = stops[stopIndex];
                                // Only this selected stop feeds the position, color and
                                // transparency controls; the loop above copied all stops into the
                                // cache.
                                SpreadsheetGear.Shapes.IColorFormat colorFormat = currentStop.Color;
                                ColorFormatAdapter adapter = (ColorFormatAdapter)colorFormat;

                                position = currentStop.Position;

                                positionDefined = positionEnabled = true;

                                stopColor = adapter.ToColorValue();
                                // Whether the color counts as defined comes from
                                // SchemeColorDefined; when it is false, SetColorPicker clears the
                                // picker.
                                colorDefined = colorFormat.SchemeColorDefined;
                                colorEnabled = true;

                                transparency = currentStop.Transparency;

                                transparencyDefined = transparencyEnabled = true;
                            }
                            else
                            {
                                // No stops.

                                stopIndex = 0;
                                // With no stops, every stop control is disabled and gets
                                // placeholder values.
                                stopEnabled = stopDefined = false;
                                addEnabled = false;
                                deleteEnabled = false;
                                position = 0.0;
                                positionDefined = positionEnabled = false;
                                stopColor = null;
                                colorDefined = false;
                                colorEnabled = false;
                                transparency = 0.0;
                                transparencyDefined = transparencyEnabled = false;

                                // An empty cache makes a later pick of the Gradient radio send
                                // NewGradient instead of RestoreGradient.
                                gradientStops.Clear();
                            }

                            /*******************************************/

                            // Set it.

                            gradientPresetPicker.SetModel(CurrentModel);

                            // Each label is enabled together with its control, so the two always
                            // grey out as a pair.
                            labelGradientPreset.Enabled = gradientPresetPicker.Enabled = presetEnabled;
                            if (presetDefined)
                            {
                                gradientPresetPicker.SetPreset(preset);
                            }
                            else
                            {
                                gradientPresetPicker.ClearSelection();
                            }

                            labelGradientType.Enabled = comboBoxGradientType.Enabled = kindEnabled;

                            if (kindDefined)
                            {
                                // The kind is shown through its display text; SelectedGradientKind
                                // turns the text back with TextToGradientKind.
                                comboBoxGradientType.Text = global::SpreadsheetUiHelpers.GradientKindToText(gradientKind);
                            }
                            else
                            {
                                comboBoxGradientType.SelectedIndex = -1;
                            }

                            // Receives the freshly rebuilt stop cache, so this call must follow
                            // the stop loop above.
                            gradientDirectionPicker.Setup(CurrentModel, directionMode, gradientKind, gradientStops);

                            labelGradientDirection.Enabled = gradientDirectionPicker.Enabled = directionEnabled;
                            if (directionDefined)
                            {
                                // The mode chosen above decides whether the picker shows an angle
                                // or a Color2 direction.
                                switch (directionMode)
                                {
                                    case DirectionMode.Angle:
                                        gradientDirectionPicker.SetAngle(angle);
                                        break;

                                    case DirectionMode.Color2:

                                        gradientDirectionPicker.SetDirection(direction);
                                        break;
                                }
                            }
                            else
                            {
                                gradientDirectionPicker.ClearSelection();
                            }

                            labelGradientAngle.Enabled = numericUpDownGradientAngle.Enabled = angleEnabled;
                            if (angleDefined)
                            {
                                // ToString uses the current culture to format the angle.
                                angleBinder.SetText(angle.ToString());
                            }
                            else
                            {
                                angleBinder.SetText("");
                            }

                            comboBoxGradientStops.Enabled = stopEnabled;
                            if (stopDefined)
                            {
                                // A change of selection raises SelectedIndexChanged. For this
                                // combo the handler goes to TryApplyPending instead of
                                // NotifyChanged.
                                comboBoxGradientStops.SelectedIndex = stopIndex;
                            }
                            else
                            {
                                comboBoxGradientStops.SelectedIndex = -1;
                            }

                            buttonGradientStopAdd.Enabled = addEnabled;
                            buttonGradientStopDelete.Enabled = deleteEnabled;

                            labelGradientStopPosition.Enabled = numericUpDownGradientStopPosition.Enabled = positionEnabled;
                            if (positionDefined)
                            {
                                // Shows the fraction as a percent: a position of 0.4 appears as
                                // 40.
                                stopPositionBinder.SetText((position * 100.0).ToString());
                            }
                            else
                            {
                                stopPositionBinder.SetText("");
                            }

                            labelGradientStopColor.Enabled = colorPickerGradientStop.Enabled = colorEnabled;

                            // Color/scheme.

                            SetColorPicker(colorPickerGradientStop, stopColor, colorDefined);

                            labelGradientStopTransparency.Enabled = trackBarGradientStopTransparency.Enabled = transparencyEnabled;

                            // When transparency is not defined, SetTransparency puts the track bar
                            // at its midpoint, 50.
                            SetTransparency(trackBarGradientStopTransparency, transparency, transparencyDefined);

                            // Both binders redraw after their text has been set above.
                            angleBinder.UpdateDisplay();
                            stopPositionBinder.UpdateDisplay();

                            // The pending index is consumed only here, so it survives any refresh
                            // that reaches another fill kind.
                            pendingStopIndex = -1;

                            break;

                        // A solid fill sets only the color picker and the transparency track bar;
                        // the enabled states of the solid controls are left alone.
                        case SpreadsheetGear.Shapes.FillType.Solid:

                            // Solid fill.

                            fillKind = FillKind.Solid;

                            SpreadsheetGear.Shapes.IColorFormat foreColor = fill.ForeColor;
                            ColorValue solidColor = ((ColorFormatAdapter)foreColor).ToColorValue();
                            bool solidColorDefined = foreColor.SchemeColorDefined;
                            double solidTransparency = fill.Transparency;
                            // When the fill's transparency is not defined, the solid track bar
                            // shows 50 instead of the read value.
                            bool solidTransparencyDefined = fill.TransparencyDefined;

                            SetColorPicker(colorPickerSolid, solidColor, solidColorDefined);
                            SetTransparency(trackBarSolidTransparency, solidTransparency, solidTransparencyDefined);

                            break;
                    }
                }
                else
                {
                    // Not visible.

                    fillKind = FillKind.None;
                }
            }
        }

        /*******************************************/

        // Set it regardless of style.

        bool known = fillKind != FillKind.Unknown;

        // Each radio is checked only when it matches fillKind. When the kind is Unknown, known is
        // false for all four.
        global::SpreadsheetUiHelpers.SetRadioState(radioButtonFillNone, fillKind == FillKind.None, known);
        global::SpreadsheetUiHelpers.SetRadioState(radioButtonFillSolid, fillKind == FillKind.Solid, known);
        global::SpreadsheetUiHelpers.SetRadioState(radioButtonFillGradient, fillKind == FillKind.Gradient, known);
        global::SpreadsheetUiHelpers.SetRadioState(radioButtonFillAuto, fillKind == FillKind.Automatic, known);

        // Runs after the radio states are set, because UpdatePanelVisibility reads the radios to
        // decide which panel to show.
        UpdatePanelVisibility();
    }

    /// <summary>
    /// Turns one control change into a fill command. The sender decides which values are flagged as
    /// changed, and the command runs once at the end.
    /// </summary>
    internal override void ApplyFillChange(object sender)
    {
        if (context.IsValid())
        {
            SpreadsheetGear.Commands.Command command;
            FillEditors.FillCommands commands;

            // The context supplies a command plus a FillCommands object; Apply calls on the
            // FillCommands record the change, and ExecuteCommand below runs the command.
            context.CreateCommand(out command, out commands);

            // The fill kind comes from the radios, not from the fill. If no radio is checked, the
            // switch matches nothing and only ExecuteCommand runs.
            FillKind fillKind = SelectedFillKind;

            // Set via button.

            switch (fillKind)
            {
                case FillKind.Automatic:

                    commands.ApplyAutomatic();
                    break;

                case FillKind.None:

                    commands.ApplyNone();
                    break;

                case FillKind.Solid:

                    FillChangeFlags solidFlags = FillChangeFlags.None;
                    ColorValue solidColor = colorPickerSolid.Color();
                    // Converts the track bar percent to a fraction: 35 becomes 0.35.
                    double solidTransparency = trackBarSolidTransparency.Value / 100.0;

                    // Switching to Solid sends transparency 0. It sends the color only when the
                    // picker holds one.
                    if (sender == radioButtonFillSolid)
                    {
                        if (colorPickerSolid.HasColor())
                        {
                            solidFlags |= FillChangeFlags.Color;
                        }

                        solidFlags |= FillChangeFlags.Transparency;
                        solidTransparency = 0.0;
                    }
                    else if (sender == colorPickerSolid)
                    {
                        solidFlags |= FillChangeFlags.Color;
                    }
                    else if (sender == trackBarSolidTransparency)
                    {
                        solidFlags |= FillChangeFlags.Transparency;
                    }

                    // Other senders leave the flags at None, so the color and transparency values
                    // are passed but none is marked as changed.
                    commands.Apply(solidFlags, solidColor, solidTransparency);

                    break;

                case FillKind.Gradient:

                    // Switching back to Gradient replays the cached stops with the current kind,
                    // direction and angle; if the cache is empty, a new default gradient is
                    // requested instead.
                    if (sender == radioButtonFillGradient)
                    {
                        if (gradientStops.Count > 0)
                        {
                            commands.Apply(FillCommandKind.RestoreGradient, SelectedGradientKind, GradientDirection, GradientAngle, gradientStops);
                        }
                        else
                        {
                            commands.Apply(FillCommandKind.NewGradient);
                        }
                    }
                    else if (sender == gradientPresetPicker)
                    {
                        commands.Apply(FillCommandKind.ApplyPreset, SelectedPreset);
                    }
                    else if (sender == comboBoxGradientType || sender == gradientDirectionPicker || sender == numericUpDownGradientAngle)
                    {
                        // Kind, direction and angle are always passed, but the flags name only the
                        // value that this sender changed.
                        FillCommandKind commandKind = FillCommandKind.UpdateGradient;
                        FillChangeFlags optionFlags = FillChangeFlags.None;
                        GradientKinds.GradientKind gradientKind = SelectedGradientKind;
                        GradientKinds.GradientDirectionKind direction = GradientDirection;
                        double angle = GradientAngle;

                        if (sender == comboBoxGradientType)
                        {
                            optionFlags |= FillChangeFlags.Kind;
                        }
                        else
                        {
                            if (sender == gradientDirectionPicker)
                            {
                                // In Angle mode the picker's angle replaces the up-down's angle;
                                // in Color2 mode the picker's direction is used.
                                switch (gradientDirectionPicker.GetMode())
                                {
                                    case DirectionMode.Angle:

                                        angle = DirectionAngle;
                                        optionFlags |= FillChangeFlags.Angle;
                                        break;

                                    case DirectionMode.Color2:

                                        direction = GradientDirection;
                                        optionFlags |= FillChangeFlags.Direction;
                                        break;
                                }
                            }
                            else
                            {
                                // Only the angle up-down reaches this branch, so the angle is
                                // flagged.
                                optionFlags |= FillChangeFlags.Angle;
                            }
                        }

                        commands.Apply(commandKind, optionFlags, gradientKind, direction, angle);
                    }
                    else if (sender == buttonGradientStopAdd || sender == buttonGradientStopDelete || sender == numericUpDownGradientStopPosition || sender == colorPickerGradientStop || sender == trackBarGradientStopTransparency)
                    {
                        FillCommandKind stopCommand;
                        FillChangeFlags stopFlags = FillChangeFlags.None;
                        // Every stop command targets the stop selected in the combo, and Add and
                        // Delete adjust this index below.
                        int stopIndex = comboBoxGradientStops.SelectedIndex;
                        ColorValue stopColor = colorPickerGradientStop.Color();
                        // Turns the percent back into a fraction: 40 becomes 0.4.
                        double stopPosition = stopPositionBinder.GetValue() / 100.0;
                        double stopTransparency = trackBarGradientStopTransparency.Value / 100.0;

                        if (sender == buttonGradientStopAdd)
                        {
                            stopCommand = FillCommandKind.AddStop;

                            stopFlags |= FillChangeFlags.Color | FillChangeFlags.Position | FillChangeFlags.Transparency;

                            // The new stop goes after the selected one and takes the current
                            // color, position and transparency. With index 1 selected, index 2 is
                            // sent and becomes the pending selection.
                            pendingStopIndex = stopIndex = stopIndex + 1;
                        }
                        else if (sender == buttonGradientStopDelete)
                        {
                            // Delete flags no values. Deleting index 0 gives -1, which
                            // RefreshFillPanel treats as no pending index, so it falls back to the
                            // combo selection and clamps it.
                            stopCommand = FillCommandKind.DeleteStop;

                            pendingStopIndex = stopIndex - 1;
                        }
                        else if (sender == numericUpDownGradientStopPosition)
                        {
                            stopCommand = FillCommandKind.UpdateStop;
                            stopFlags |= FillChangeFlags.Position;
                        }
                        else if (sender == colorPickerGradientStop)
                        {
                            stopCommand = FillCommandKind.UpdateStop;
                            stopFlags |= FillChangeFlags.Color;
                        }
                        else
                        {
                            stopCommand = FillCommandKind.UpdateStop;
                            stopFlags |= FillChangeFlags.Transparency;
                        }

                        commands.Apply(stopCommand, stopFlags, stopIndex, stopPosition, stopColor, stopTransparency);
                    }

                    break;
            }

            // When ExecuteCommand returns false, a refresh is requested so the controls are read
            // again from the fill.
            if (!ExecuteCommand(command))
            {
                RequestRefresh();
            }
        }
    }

    #endregion

    #region Exposed Methods/Properties

    /// <summary>
    /// Fixed help text for this panel.
    /// </summary>
    internal override string HelpText
    {
        get { return "Select fill options"; }
    }

    /// <summary>
    /// Returns Unknown when none of the four radios is checked.
    /// </summary>
    private FillKind SelectedFillKind
    {
        get
        {
            if (radioButtonFillNone.Checked)
            {
                return FillKind.None;
            }
            else if (radioButtonFillSolid.Checked)
            {
                return FillKind.Solid;
            }
            else if (radioButtonFillGradient.Checked)
            {
                return FillKind.Gradient;
            }
            else if (radioButtonFillAuto.Checked)
            {
                return FillKind.Automatic;
            }

            return FillKind.Unknown;
        }
    }

    /// <summary>
    /// Reads the angle through the binder, not straight from the up-down.
    /// </summary>
    private double GradientAngle
    {
        get { return angleBinder.GetValue(); }
    }

    /// <summary>
    /// Gives 0.0 whenever the direction picker is not in Angle mode.
    /// </summary>
    private double DirectionAngle
    {
        get
        {
            DirectionMode mode = gradientDirectionPicker.GetMode();
            return mode == DirectionMode.Angle ? gradientDirectionPicker.GetAngle() : 0.0;
        }
    }

    /// <summary>
    /// Gives Default whenever the direction picker is not in Color2 mode.
    /// </summary>
    private GradientKinds.GradientDirectionKind GradientDirection
    {
        get
        {
            DirectionMode mode = gradientDirectionPicker.GetMode();
            return mode == DirectionMode.Color2 ? gradientDirectionPicker.GetDirection() : GradientKinds.GradientDirectionKind.Default;
        }
    }

    /// <summary>
    /// Reads the kind from the combo's display text, the reverse of GradientKindToText.
    /// </summary>
    private GradientKinds.GradientKind SelectedGradientKind
    {
        get { return global::SpreadsheetUiHelpers.TextToGradientKind(comboBoxGradientType.Text); }
    }

    private SpreadsheetGear.Shapes.PresetGradientType SelectedPreset
    {
        get { return gradientPresetPicker.GetPreset(); }
    }

    /// <summary>
    /// The as cast gives null when the host's gradient model is not a GradientModel.
    /// </summary>
    private GradientModel CurrentModel
    {
        get { return GetDialogHost().GetGradientModel() as GradientModel; }
    }

    /// <summary>
    /// Layout is suspended so that both visibility changes cause a single layout pass.
    /// </summary>
    private void UpdatePanelVisibility()
    {
        tableLayoutPanelMain.SuspendLayout();

        tableLayoutPanelSolid.Visible = SelectedFillKind == FillKind.Solid;
        tableLayoutPanelGradient.Visible = SelectedFillKind == FillKind.Gradient;

        tableLayoutPanelMain.ResumeLayout();
    }

    /// <summary>
    /// The binder is initialized with the current model before a color is set; an undefined color
    /// clears the picker instead.
    /// </summary>
    private void SetColorPicker(ColorMenu colorMenu, ColorValue color, bool defined)
    {
        ColorBinder binder = colorMenu.Model();

        binder.Initialize(CurrentModel, true);

        if (defined)
        {
            binder.SetColor(color);
        }
        else
        {
            binder.ClearColor();
        }
    }

    /// <summary>
    /// Converts a fraction to a track bar position by truncation, so 0.257 becomes 25; when the
    /// value is not defined, the bar is placed at 50.
    /// </summary>
    private void SetTransparency(System.Windows.Forms.TrackBar trackBar, double dValue, bool visible)
    {
        if (visible)
        {
            trackBar.Value = (int)(dValue * 100.0);
        }
        else
        {
            trackBar.Value = 50;
        }
    }

    /*******************************************/

    private void OnButtonClick(object sender, EventArgs e)
    {
        // The Add and Delete buttons are both wired here, and ApplyFillChange tells them apart by
        // sender.
        NotifyChanged(sender);
    }

    /// <summary>
    /// CheckedChanged fires on the radio that loses its check as well as on the one that gains it;
    /// only the checked one notifies, so one switch sends one notification.
    /// </summary>
    private void OnRadioButtonCheckedChanged(object sender, EventArgs e)
    {
        if (((System.Windows.Forms.RadioButton)sender).Checked)
        {
            NotifyChanged(sender);
        }
    }

    private void OnPickerValueChanged(object sender, EventArgs e)
    {
        NotifyChanged(sender);
    }

    /// <summary>
    /// Picking a stop sends no command. If TryApplyPending returns false, a refresh is requested,
    /// and RefreshFillPanel then reads this combo's index to choose which stop to show.
    /// </summary>
    private void OnComboBoxSelectedIndexChanged(object sender, EventArgs e)
    {
        if (sender == comboBoxGradientStops)
        {
            if (!TryApplyPending())
            {
                RequestRefresh();
            }
        }
        else
        {
            NotifyChanged(sender);
        }
    }

    private void OnTrackBarValueChanged(object sender, EventArgs e)
    {
        NotifyChanged(sender);
    }

    #endregion

    #region Core

    /// <summary>
    /// Disposes the component container when one is set, then the base control.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
        if (disposing && components != null)
        {
            components.Dispose();
        }

        base.Dispose(disposing);
    }

    /// <summary>
    /// Lays out the panel: fill type radios in the first column, solid options in the second and
    /// gradient options in the third. It wires radios to CheckedChanged, combos to
    /// SelectedIndexChanged, track bars to ValueChanged, buttons to Click and pickers through
    /// AddValueChanged. The two up-downs get no handler here; the constructor wraps them in slider
    /// binders.
    /// </summary>
    private void InitializeComponent()
    {
        tableLayoutPanelMain = new System.Windows.Forms.TableLayoutPanel();
        tableLayoutPanelFillType = new System.Windows.Forms.TableLayoutPanel();
        radioButtonFillNone = new System.Windows.Forms.RadioButton();
        radioButtonFillSolid = new System.Windows.Forms.RadioButton();
        radioButtonFillGradient = new System.Windows.Forms.RadioButton();
        radioButtonFillAuto = new System.Windows.Forms.RadioButton();
        tableLayoutPanelGradient = new System.Windows.Forms.TableLayoutPanel();
        tableLayoutPanelGradientOptions = new System.Windows.Forms.TableLayoutPanel();
        labelGradientType = new System.Windows.Forms.Label();
        comboBoxGradientType = new System.Windows.Forms.ComboBox();
        labelGradientDirection = new System.Windows.Forms.Label();
        labelGradientAngle = new System.Windows.Forms.Label();
        numericUpDownGradientAngle = new System.Windows.Forms.NumericUpDown();
        labelGradientPreset = new System.Windows.Forms.Label();
        gradientPresetPicker = new GradientPresetPicker();
        gradientDirectionPicker = new GradientDirectionPicker();
        tableLayoutPanelGradientStops = new System.Windows.Forms.TableLayoutPanel();
        trackBarGradientStopTransparency = new System.Windows.Forms.TrackBar();
        labelGradientStopTransparency = new System.Windows.Forms.Label();
        labelGradientStopColor = new System.Windows.Forms.Label();
        colorPickerGradientStop = new ColorMenu();
        labelGradientStopPosition = new System.Windows.Forms.Label();
        numericUpDownGradientStopPosition = new System.Windows.Forms.NumericUpDown();
        lineLabelGradientStops = new LineLabel();
        tableLayoutPanelGradientStopButtons = new System.Windows.Forms.TableLayoutPanel();
        comboBoxGradientStops = new System.Windows.Forms.ComboBox();
        buttonGradientStopAdd = new System.Windows.Forms.Button();
        buttonGradientStopDelete = new System.Windows.Forms.Button();
        lineLabelGradientOptions = new LineLabel();
        tableLayoutPanelSolid = new System.Windows.Forms.TableLayoutPanel();
        trackBarSolidTransparency = new System.Windows.Forms.TrackBar();
        labelSolidTransparency = new System.Windows.Forms.Label();
        labelSolidColor = new System.Windows.Forms.Label();
        lineLabelSolidOptions = new LineLabel();
        colorPickerSolid = new ColorMenu();
        tableLayoutPanelMain.SuspendLayout();
        tableLayoutPanelFillType.SuspendLayout();
        tableLayoutPanelGradient.SuspendLayout();
        tableLayoutPanelGradientOptions.SuspendLayout();
        ((System.ComponentModel.ISupportInitialize)numericUpDownGradientAngle).BeginInit();
        tableLayoutPanelGradientStops.SuspendLayout();
        ((System.ComponentModel.ISupportInitialize)trackBarGradientStopTransparency).BeginInit();
        ((System.ComponentModel.ISupportInitialize)numericUpDownGradientStopPosition).BeginInit();
        tableLayoutPanelGradientStopButtons.SuspendLayout();
        tableLayoutPanelSolid.SuspendLayout();
        ((System.ComponentModel.ISupportInitialize)trackBarSolidTransparency).BeginInit();
        SuspendLayout();
        // 
        // tableLayoutPanelMain
        // 
        tableLayoutPanelMain.ColumnCount = 3;
        tableLayoutPanelMain.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
        tableLayoutPanelMain.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
        tableLayoutPanelMain.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
        tableLayoutPanelMain.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 20F));
        tableLayoutPanelMain.Controls.Add(tableLayoutPanelFillType, 0, 0);
        tableLayoutPanelMain.Controls.Add(tableLayoutPanelGradient, 2, 0);
        tableLayoutPanelMain.Controls.Add(tableLayoutPanelSolid, 1, 0);
        tableLayoutPanelMain.Dock = System.Windows.Forms.DockStyle.Fill;
        tableLayoutPanelMain.Location = new System.Drawing.Point(0, 0);
        tableLayoutPanelMain.Margin = new System.Windows.Forms.Padding(0);
        tableLayoutPanelMain.Name = "tableLayoutPanelMain";
        tableLayoutPanelMain.Padding = new System.Windows.Forms.Padding(8, 5, 8, 8);
        tableLayoutPanelMain.RowCount = 1;
        tableLayoutPanelMain.RowStyles.Add(new System.Windows.Forms.RowStyle());
        tableLayoutPanelMain.Size = new System.Drawing.Size(680, 480);
        tableLayoutPanelMain.TabIndex = 0;
        // 
        // tableLayoutPanelFillType
        // 
        tableLayoutPanelFillType.AutoSize = true;
        tableLayoutPanelFillType.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
        tableLayoutPanelFillType.ColumnCount = 1;
        tableLayoutPanelFillType.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
        tableLayoutPanelFillType.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 20F));
        tableLayoutPanelFillType.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 20F));
        tableLayoutPanelFillType.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 20F));
        tableLayoutPanelFillType.Controls.Add(radioButtonFillNone, 0, 0);
        tableLayoutPanelFillType.Controls.Add(radioButtonFillSolid, 0, 1);
        tableLayoutPanelFillType.Controls.Add(radioButtonFillGradient, 0, 2);
        tableLayoutPanelFillType.Controls.Add(radioButtonFillAuto, 0, 3);
        tableLayoutPanelFillType.Location = new System.Drawing.Point(11, 8);
        tableLayoutPanelFillType.Name = "tableLayoutPanelFillType";
        tableLayoutPanelFillType.RowCount = 4;
        tableLayoutPanelFillType.RowStyles.Add(new System.Windows.Forms.RowStyle());
        tableLayoutPanelFillType.RowStyles.Add(new System.Windows.Forms.RowStyle());
        tableLayoutPanelFillType.RowStyles.Add(new System.Windows.Forms.RowStyle());
        tableLayoutPanelFillType.RowStyles.Add(new System.Windows.Forms.RowStyle());
        tableLayoutPanelFillType.Size = new System.Drawing.Size(78, 92);
        tableLayoutPanelFillType.TabIndex = 0;
        // 
        // radioButtonFillNone
        // 
        radioButtonFillNone.AutoSize = true;
        radioButtonFillNone.Location = new System.Drawing.Point(3, 3);
        radioButtonFillNone.Name = "radioButtonFillNoFill";
        radioButtonFillNone.Size = new System.Drawing.Size(51, 17);
        radioButtonFillNone.TabIndex = 0;
        radioButtonFillNone.TabStop = true;
        radioButtonFillNone.Text = "&None";
        radioButtonFillNone.UseVisualStyleBackColor = true;
        radioButtonFillNone.CheckedChanged += OnRadioButtonCheckedChanged;
        // 
        // radioButtonFillSolid
        // 
        radioButtonFillSolid.AutoSize = true;
        radioButtonFillSolid.Location = new System.Drawing.Point(3, 26);
        radioButtonFillSolid.Name = "radioButtonFillSolid";
        radioButtonFillSolid.Size = new System.Drawing.Size(48, 17);
        radioButtonFillSolid.TabIndex = 1;
        radioButtonFillSolid.TabStop = true;
        radioButtonFillSolid.Text = "&Solid";
        radioButtonFillSolid.UseVisualStyleBackColor = true;
        radioButtonFillSolid.CheckedChanged += OnRadioButtonCheckedChanged;
        // 
        // radioButtonFillGradient
        // 
        radioButtonFillGradient.AutoSize = true;
        radioButtonFillGradient.Location = new System.Drawing.Point(3, 49);
        radioButtonFillGradient.Name = "radioButtonFillGradient";
        radioButtonFillGradient.Size = new System.Drawing.Size(65, 17);
        radioButtonFillGradient.TabIndex = 2;
        radioButtonFillGradient.TabStop = true;
        radioButtonFillGradient.Text = "&Gradient";
        radioButtonFillGradient.UseVisualStyleBackColor = true;
        radioButtonFillGradient.CheckedChanged += OnRadioButtonCheckedChanged;
        // 
        // radioButtonFillAuto
        // 
        radioButtonFillAuto.AutoSize = true;
        radioButtonFillAuto.Location = new System.Drawing.Point(3, 72);
        radioButtonFillAuto.Name = "radioButtonFillAuto";
        radioButtonFillAuto.Size = new System.Drawing.Size(72, 17);
        radioButtonFillAuto.TabIndex = 3;
        radioButtonFillAuto.TabStop = true;
        radioButtonFillAuto.Text = "A&utomatic";
        radioButtonFillAuto.UseVisualStyleBackColor = true;
        radioButtonFillAuto.CheckedChanged += OnRadioButtonCheckedChanged;
        // 
        // tableLayoutPanelGradient
        // 
        tableLayoutPanelGradient.AutoSize = true;
        tableLayoutPanelGradient.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
        tableLayoutPanelGradient.ColumnCount = 1;
        tableLayoutPanelGradient.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
        tableLayoutPanelGradient.Controls.Add(tableLayoutPanelGradientOptions, 0, 1);
        tableLayoutPanelGradient.Controls.Add(tableLayoutPanelGradientStops, 0, 7);
        tableLayoutPanelGradient.Controls.Add(lineLabelGradientStops, 0, 3);
        tableLayoutPanelGradient.Controls.Add(tableLayoutPanelGradientStopButtons, 0, 5);
        tableLayoutPanelGradient.Controls.Add(lineLabelGradientOptions, 0, 0);
        tableLayoutPanelGradient.Location = new System.Drawing.Point(361, 8);
        tableLayoutPanelGradient.Name = "tableLayoutPanelGradient";
        tableLayoutPanelGradient.RowCount = 8;
        tableLayoutPanelGradient.RowStyles.Add(new System.Windows.Forms.RowStyle());
        tableLayoutPanelGradient.RowStyles.Add(new System.Windows.Forms.RowStyle());
        tableLayoutPanelGradient.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 5F));
        tableLayoutPanelGradient.RowStyles.Add(new System.Windows.Forms.RowStyle());
        tableLayoutPanelGradient.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 5F));
        tableLayoutPanelGradient.RowStyles.Add(new System.Windows.Forms.RowStyle());
        tableLayoutPanelGradient.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 5F));
        tableLayoutPanelGradient.RowStyles.Add(new System.Windows.Forms.RowStyle());
        tableLayoutPanelGradient.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
        tableLayoutPanelGradient.Size = new System.Drawing.Size(266, 313);
        tableLayoutPanelGradient.TabIndex = 2;
        // 
        // tableLayoutPanelGradientOptions
        // 
        tableLayoutPanelGradientOptions.AutoSize = true;
        tableLayoutPanelGradientOptions.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
        tableLayoutPanelGradientOptions.ColumnCount = 2;
        tableLayoutPanelGradientOptions.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
        tableLayoutPanelGradientOptions.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
        tableLayoutPanelGradientOptions.Controls.Add(labelGradientType, 0, 1);
        tableLayoutPanelGradientOptions.Controls.Add(comboBoxGradientType, 1, 1);
        tableLayoutPanelGradientOptions.Controls.Add(labelGradientDirection, 0, 2);
        tableLayoutPanelGradientOptions.Controls.Add(labelGradientAngle, 0, 3);
        tableLayoutPanelGradientOptions.Controls.Add(numericUpDownGradientAngle, 1, 3);
        tableLayoutPanelGradientOptions.Controls.Add(labelGradientPreset, 0, 0);
        tableLayoutPanelGradientOptions.Controls.Add(gradientPresetPicker, 1, 0);
        tableLayoutPanelGradientOptions.Controls.Add(gradientDirectionPicker, 1, 2);
        tableLayoutPanelGradientOptions.Location = new System.Drawing.Point(3, 24);
        tableLayoutPanelGradientOptions.Name = "tableLayoutPanelGradientOptions";
        tableLayoutPanelGradientOptions.RowCount = 4;
        tableLayoutPanelGradientOptions.RowStyles.Add(new System.Windows.Forms.RowStyle());
        tableLayoutPanelGradientOptions.RowStyles.Add(new System.Windows.Forms.RowStyle());
        tableLayoutPanelGradientOptions.RowStyles.Add(new System.Windows.Forms.RowStyle());
        tableLayoutPanelGradientOptions.RowStyles.Add(new System.Windows.Forms.RowStyle());
        tableLayoutPanelGradientOptions.Size = new System.Drawing.Size(150, 107);
        tableLayoutPanelGradientOptions.TabIndex = 1;
        // 
        // labelGradientType
        // 
        labelGradientType.Anchor = System.Windows.Forms.AnchorStyles.Left;
        labelGradientType.AutoSize = true;
        labelGradientType.Location = new System.Drawing.Point(3, 34);
        labelGradientType.Name = "labelGradientType";
        labelGradientType.Size = new System.Drawing.Size(34, 13);
        labelGradientType.TabIndex = 2;
        labelGradientType.Text = "T&ype:";
        // 
        // comboBoxGradientType
        // 
        comboBoxGradientType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
        comboBoxGradientType.FormattingEnabled = true;
        comboBoxGradientType.Location = new System.Drawing.Point(61, 30);
        comboBoxGradientType.Name = "comboBoxGradientType";
        comboBoxGradientType.Size = new System.Drawing.Size(86, 21);
        comboBoxGradientType.TabIndex = 3;
        comboBoxGradientType.SelectedIndexChanged += OnComboBoxSelectedIndexChanged;
        // 
        // labelGradientDirection
        // 
        labelGradientDirection.Anchor = System.Windows.Forms.AnchorStyles.Left;
        labelGradientDirection.AutoSize = true;
        labelGradientDirection.Location = new System.Drawing.Point(3, 61);
        labelGradientDirection.Name = "labelGradientDirection";
        labelGradientDirection.Size = new System.Drawing.Size(52, 13);
        labelGradientDirection.TabIndex = 4;
        labelGradientDirection.Text = "&Direction:";
        // 
        // labelGradientAngle
        // 
        labelGradientAngle.Anchor = System.Windows.Forms.AnchorStyles.Left;
        labelGradientAngle.AutoSize = true;
        labelGradientAngle.Location = new System.Drawing.Point(3, 87);
        labelGradientAngle.Name = "labelGradientAngle";
        labelGradientAngle.Size = new System.Drawing.Size(37, 13);
        labelGradientAngle.TabIndex = 6;
        labelGradientAngle.Text = "Angl&e:";
        // 
        // numericUpDownGradientAngle
        // 
        numericUpDownGradientAngle.Increment = new decimal(new int[] { 10, 0, 0, 0 });
        numericUpDownGradientAngle.Location = new System.Drawing.Point(61, 84);
        numericUpDownGradientAngle.Maximum = new decimal(new int[] { 360, 0, 0, 0 });
        numericUpDownGradientAngle.Name = "numericUpDownGradientAngle";
        numericUpDownGradientAngle.Size = new System.Drawing.Size(52, 20);
        numericUpDownGradientAngle.TabIndex = 7;
        // 
        // labelGradientPreset
        // 
        labelGradientPreset.Anchor = System.Windows.Forms.AnchorStyles.Left;
        labelGradientPreset.AutoSize = true;
        labelGradientPreset.Location = new System.Drawing.Point(3, 7);
        labelGradientPreset.Name = "labelGradientPreset";
        labelGradientPreset.Size = new System.Drawing.Size(40, 13);
        labelGradientPreset.TabIndex = 0;
        labelGradientPreset.Text = "P&reset:";
        // 
        // gradientPresetPicker
        // 
        gradientPresetPicker.Location = new System.Drawing.Point(61, 3);
        gradientPresetPicker.Name = "gradientPresetPicker";
        gradientPresetPicker.Size = new System.Drawing.Size(86, 21);
        gradientPresetPicker.TabIndex = 1;
        gradientPresetPicker.Text = "gradientPresetPickerDropDown1";
        gradientPresetPicker.AddValueChanged(OnPickerValueChanged);
        // 
        // gradientDirectionPicker
        // 
        gradientDirectionPicker.Location = new System.Drawing.Point(61, 57);
        gradientDirectionPicker.Name = "gradientDirectionPicker";
        gradientDirectionPicker.Size = new System.Drawing.Size(86, 21);
        gradientDirectionPicker.TabIndex = 5;
        gradientDirectionPicker.Text = "gradientDirectionPickerDropDown1";
        gradientDirectionPicker.AddValueChanged(OnPickerValueChanged);
        // 
        // tableLayoutPanelGradientStops
        // 
        tableLayoutPanelGradientStops.AutoSize = true;
        tableLayoutPanelGradientStops.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
        tableLayoutPanelGradientStops.ColumnCount = 4;
        tableLayoutPanelGradientStops.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
        tableLayoutPanelGradientStops.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 8F));
        tableLayoutPanelGradientStops.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
        tableLayoutPanelGradientStops.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 8F));
        tableLayoutPanelGradientStops.Controls.Add(trackBarGradientStopTransparency, 1, 2);
        tableLayoutPanelGradientStops.Controls.Add(labelGradientStopTransparency, 0, 2);
        tableLayoutPanelGradientStops.Controls.Add(labelGradientStopColor, 0, 1);
        tableLayoutPanelGradientStops.Controls.Add(colorPickerGradientStop, 2, 1);
        tableLayoutPanelGradientStops.Controls.Add(labelGradientStopPosition, 0, 0);
        tableLayoutPanelGradientStops.Controls.Add(numericUpDownGradientStopPosition, 2, 0);
        tableLayoutPanelGradientStops.Location = new System.Drawing.Point(3, 206);
        tableLayoutPanelGradientStops.Name = "tableLayoutPanelGradientStops";
        tableLayoutPanelGradientStops.RowCount = 3;
        tableLayoutPanelGradientStops.RowStyles.Add(new System.Windows.Forms.RowStyle());
        tableLayoutPanelGradientStops.RowStyles.Add(new System.Windows.Forms.RowStyle());
        tableLayoutPanelGradientStops.RowStyles.Add(new System.Windows.Forms.RowStyle());
        tableLayoutPanelGradientStops.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
        tableLayoutPanelGradientStops.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
        tableLayoutPanelGradientStops.Size = new System.Drawing.Size(260, 104);
        tableLayoutPanelGradientStops.TabIndex = 4;
        // 
        // trackBarGradientStopTransparency
        // 
        tableLayoutPanelGradientStops.SetColumnSpan(trackBarGradientStopTransparency, 3);
        trackBarGradientStopTransparency.Location = new System.Drawing.Point(81, 56);
        trackBarGradientStopTransparency.Maximum = 100;
        trackBarGradientStopTransparency.Name = "trackBarGradientStopTransparency";
        trackBarGradientStopTransparency.Size = new System.Drawing.Size(176, 45);
        trackBarGradientStopTransparency.TabIndex = 5;
        trackBarGradientStopTransparency.TickFrequency = 10;
        trackBarGradientStopTransparency.ValueChanged += OnTrackBarValueChanged;
        // 
        // labelGradientStopTransparency
        // 
        labelGradientStopTransparency.AutoSize = true;
        labelGradientStopTransparency.Location = new System.Drawing.Point(3, 61);
        labelGradientStopTransparency.Margin = new System.Windows.Forms.Padding(3, 8, 0, 0);
        labelGradientStopTransparency.Name = "labelGradientStopTransparency";
        labelGradientStopTransparency.Size = new System.Drawing.Size(75, 13);
        labelGradientStopTransparency.TabIndex = 4;
        labelGradientStopTransparency.Text = "&Transparency:";
        // 
        // labelGradientStopColor
        // 
        labelGradientStopColor.Anchor = System.Windows.Forms.AnchorStyles.Left;
        labelGradientStopColor.AutoSize = true;
        labelGradientStopColor.Location = new System.Drawing.Point(3, 33);
        labelGradientStopColor.Name = "labelGradientStopColor";
        labelGradientStopColor.Size = new System.Drawing.Size(34, 13);
        labelGradientStopColor.TabIndex = 2;
        labelGradientStopColor.Text = "&Color:";
        // 
        // colorPickerGradientStop
        // 
        colorPickerGradientStop.Dock = System.Windows.Forms.DockStyle.Fill;
        colorPickerGradientStop.Location = new System.Drawing.Point(89, 29);
        colorPickerGradientStop.Name = "colorPickerGradientStop";
        colorPickerGradientStop.Size = new System.Drawing.Size(160, 21);
        colorPickerGradientStop.TabIndex = 3;
        colorPickerGradientStop.Text = "colorPickerDropDown1";
        colorPickerGradientStop.AddValueChanged(OnPickerValueChanged);
        // 
        // labelGradientStopPosition
        // 
        labelGradientStopPosition.Anchor = System.Windows.Forms.AnchorStyles.Left;
        labelGradientStopPosition.AutoSize = true;
        labelGradientStopPosition.Location = new System.Drawing.Point(3, 6);
        labelGradientStopPosition.Name = "labelGradientStopPosition";
        labelGradientStopPosition.Size = new System.Drawing.Size(47, 13);
        labelGradientStopPosition.TabIndex = 0;
        labelGradientStopPosition.Text = "P&osition:";
        // 
        // numericUpDownGradientStopPosition
        // 
        numericUpDownGradientStopPosition.Location = new System.Drawing.Point(89, 3);
        numericUpDownGradientStopPosition.Name = "numericUpDownGradientStopPosition";
        numericUpDownGradientStopPosition.Size = new System.Drawing.Size(52, 20);
        numericUpDownGradientStopPosition.TabIndex = 1;
        // 
        // lineLabelGradientStops
        // 
        lineLabelGradientStops.Dock = System.Windows.Forms.DockStyle.Top;
        lineLabelGradientStops.Location = new System.Drawing.Point(3, 142);
        lineLabelGradientStops.Name = "lineLabelGradientStops";
        lineLabelGradientStops.Size = new System.Drawing.Size(260, 15);
        lineLabelGradientStops.TabIndex = 2;
        lineLabelGradientStops.Text = "Gradient stops";
        // 
        // tableLayoutPanelGradientStopButtons
        // 
        tableLayoutPanelGradientStopButtons.AutoSize = true;
        tableLayoutPanelGradientStopButtons.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
        tableLayoutPanelGradientStopButtons.ColumnCount = 4;
        tableLayoutPanelGradientStopButtons.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
        tableLayoutPanelGradientStopButtons.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 5F));
        tableLayoutPanelGradientStopButtons.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
        tableLayoutPanelGradientStopButtons.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
        tableLayoutPanelGradientStopButtons.Controls.Add(comboBoxGradientStops, 0, 0);
        tableLayoutPanelGradientStopButtons.Controls.Add(buttonGradientStopAdd, 2, 0);
        tableLayoutPanelGradientStopButtons.Controls.Add(buttonGradientStopDelete, 3, 0);
        tableLayoutPanelGradientStopButtons.Location = new System.Drawing.Point(3, 168);
        tableLayoutPanelGradientStopButtons.Name = "tableLayoutPanelGradientStopButtons";
        tableLayoutPanelGradientStopButtons.RowCount = 1;
        tableLayoutPanelGradientStopButtons.RowStyles.Add(new System.Windows.Forms.RowStyle());
        tableLayoutPanelGradientStopButtons.Size = new System.Drawing.Size(248, 27);
        tableLayoutPanelGradientStopButtons.TabIndex = 3;
        // 
        // comboBoxGradientStops
        // 
        comboBoxGradientStops.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
        comboBoxGradientStops.FormattingEnabled = true;
        comboBoxGradientStops.Location = new System.Drawing.Point(3, 3);
        comboBoxGradientStops.Name = "comboBoxGradientStops";
        comboBoxGradientStops.Size = new System.Drawing.Size(75, 21);
        comboBoxGradientStops.TabIndex = 0;
        comboBoxGradientStops.SelectedIndexChanged += OnComboBoxSelectedIndexChanged;
        // 
        // buttonGradientStopAdd
        // 
        buttonGradientStopAdd.Location = new System.Drawing.Point(89, 3);
        buttonGradientStopAdd.Name = "buttonGradientStopAdd";
        buttonGradientStopAdd.Size = new System.Drawing.Size(75, 21);
        buttonGradientStopAdd.TabIndex = 1;
        buttonGradientStopAdd.Text = "&Add";
        buttonGradientStopAdd.UseVisualStyleBackColor = true;
        buttonGradientStopAdd.Click += OnButtonClick;
        // 
        // buttonGradientStopDelete
        // 
        buttonGradientStopDelete.Location = new System.Drawing.Point(170, 3);
        buttonGradientStopDelete.Name = "buttonGradientStopDelete";
        buttonGradientStopDelete.Size = new System.Drawing.Size(75, 21);
        buttonGradientStopDelete.TabIndex = 2;
        buttonGradientStopDelete.Text = "De&lete";
        buttonGradientStopDelete.UseVisualStyleBackColor = true;
        buttonGradientStopDelete.Click += OnButtonClick;
        // 
        // lineLabelGradientOptions
        // 
        lineLabelGradientOptions.Dock = System.Windows.Forms.DockStyle.Top;
        lineLabelGradientOptions.Location = new System.Drawing.Point(3, 3);
        lineLabelGradientOptions.Name = "lineLabelGradientOptions";
        lineLabelGradientOptions.Size = new System.Drawing.Size(260, 15);
        lineLabelGradientOptions.TabIndex = 0;
        lineLabelGradientOptions.Text = "Fill options";
        // 
        // tableLayoutPanelSolid
        // 
        tableLayoutPanelSolid.AutoSize = true;
        tableLayoutPanelSolid.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
        tableLayoutPanelSolid.ColumnCount = 4;
        tableLayoutPanelSolid.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
        tableLayoutPanelSolid.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 8F));
        tableLayoutPanelSolid.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
        tableLayoutPanelSolid.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 8F));
        tableLayoutPanelSolid.Controls.Add(trackBarSolidTransparency, 1, 4);
        tableLayoutPanelSolid.Controls.Add(labelSolidTransparency, 0, 4);
        tableLayoutPanelSolid.Controls.Add(labelSolidColor, 0, 2);
        tableLayoutPanelSolid.Controls.Add(lineLabelSolidOptions, 0, 0);
        tableLayoutPanelSolid.Controls.Add(colorPickerSolid, 2, 2);
        tableLayoutPanelSolid.Location = new System.Drawing.Point(95, 8);
        tableLayoutPanelSolid.Name = "tableLayoutPanelSolid";
        tableLayoutPanelSolid.RowCount = 5;
        tableLayoutPanelSolid.RowStyles.Add(new System.Windows.Forms.RowStyle());
        tableLayoutPanelSolid.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 5F));
        tableLayoutPanelSolid.RowStyles.Add(new System.Windows.Forms.RowStyle());
        tableLayoutPanelSolid.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 5F));
        tableLayoutPanelSolid.RowStyles.Add(new System.Windows.Forms.RowStyle());
        tableLayoutPanelSolid.Size = new System.Drawing.Size(260, 109);
        tableLayoutPanelSolid.TabIndex = 1;
        // 
        // trackBarSolidTransparency
        // 
        tableLayoutPanelSolid.SetColumnSpan(trackBarSolidTransparency, 3);
        trackBarSolidTransparency.Location = new System.Drawing.Point(81, 61);
        trackBarSolidTransparency.Maximum = 100;
        trackBarSolidTransparency.Name = "trackBarSolidTransparency";
        trackBarSolidTransparency.Size = new System.Drawing.Size(176, 45);
        trackBarSolidTransparency.TabIndex = 4;
        trackBarSolidTransparency.TickFrequency = 10;
        trackBarSolidTransparency.ValueChanged += OnTrackBarValueChanged;
        // 
        // labelSolidTransparency
        // 
        labelSolidTransparency.AutoSize = true;
        labelSolidTransparency.Location = new System.Drawing.Point(3, 66);
        labelSolidTransparency.Margin = new System.Windows.Forms.Padding(3, 8, 0, 0);
        labelSolidTransparency.Name = "labelSolidTransparency";
        labelSolidTransparency.Size = new System.Drawing.Size(75, 13);
        labelSolidTransparency.TabIndex = 3;
        labelSolidTransparency.Text = "&Transparency:";
        // 
        // labelSolidColor
        // 
        labelSolidColor.Anchor = System.Windows.Forms.AnchorStyles.Left;
        labelSolidColor.AutoSize = true;
        labelSolidColor.Location = new System.Drawing.Point(3, 33);
        labelSolidColor.Name = "labelSolidColor";
        labelSolidColor.Size = new System.Drawing.Size(34, 13);
        labelSolidColor.TabIndex = 1;
        labelSolidColor.Text = "&Color:";
        // 
        // lineLabelSolidOptions
        // 
        tableLayoutPanelSolid.SetColumnSpan(lineLabelSolidOptions, 4);
        lineLabelSolidOptions.Dock = System.Windows.Forms.DockStyle.Top;
        lineLabelSolidOptions.Location = new System.Drawing.Point(3, 3);
        lineLabelSolidOptions.Name = "lineLabelSolidOptions";
        lineLabelSolidOptions.Size = new System.Drawing.Size(254, 15);
        lineLabelSolidOptions.TabIndex = 0;
        lineLabelSolidOptions.Text = "Fill options";
        // 
        // colorPickerSolid
        // 
        colorPickerSolid.Dock = System.Windows.Forms.DockStyle.Fill;
        colorPickerSolid.Location = new System.Drawing.Point(89, 29);
        colorPickerSolid.Name = "colorPickerSolid";
        colorPickerSolid.Size = new System.Drawing.Size(160, 21);
        colorPickerSolid.TabIndex = 2;
        colorPickerSolid.Text = "colorPickerSolid";
        colorPickerSolid.AddValueChanged(OnPickerValueChanged);
        // 
        // PanelFill
        // 
        AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
        AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        Controls.Add(tableLayoutPanelMain);
        Name = "PanelFill";
        Size = new System.Drawing.Size(680, 480);
        tableLayoutPanelMain.ResumeLayout(false);
        tableLayoutPanelMain.PerformLayout();
        tableLayoutPanelFillType.ResumeLayout(false);
        tableLayoutPanelFillType.PerformLayout();
        tableLayoutPanelGradient.ResumeLayout(false);
        tableLayoutPanelGradient.PerformLayout();
        tableLayoutPanelGradientOptions.ResumeLayout(false);
        tableLayoutPanelGradientOptions.PerformLayout();
        ((System.ComponentModel.ISupportInitialize)numericUpDownGradientAngle).EndInit();
        tableLayoutPanelGradientStops.ResumeLayout(false);
        tableLayoutPanelGradientStops.PerformLayout();
        ((System.ComponentModel.ISupportInitialize)trackBarGradientStopTransparency).EndInit();
        ((System.ComponentModel.ISupportInitialize)numericUpDownGradientStopPosition).EndInit();
        tableLayoutPanelGradientStopButtons.ResumeLayout(false);
        tableLayoutPanelSolid.ResumeLayout(false);
        tableLayoutPanelSolid.PerformLayout();
        ((System.ComponentModel.ISupportInitialize)trackBarSolidTransparency).EndInit();
        ResumeLayout(false);
    }

    #endregion
}
