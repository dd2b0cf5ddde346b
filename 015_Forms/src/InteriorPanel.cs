/*
 * Edits the fill of the current selection's interior as one of three kinds: none, pattern or
 * gradient. LoadFillState reads the interior from the attached source, picks the radio button and
 * fills the gradient controls, then layoutSubpanel shows the option table for the chosen kind.
 * User edits reach easyApply through the event handlers. HandleCommand builds a command with the
 * source's builder according to the checked radio button and the sender control, executes it, and
 * reloads the controls if execution fails. The gradientStops list and pendingStopIndex carry state
 * from one reload to the next. Both depend on Attach having set the source.
 */
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using SpreadsheetGear.Commands;
using SpreadsheetGear.Shapes;

internal class InteriorPanel : PanelBase
{
    /// <summary>
    /// Built in the constructor from the solid-color, pattern-color and pattern pickers; Attach
    /// gives it each new source.
    /// </summary>
    private ChartControlBase.Presenter presenter;

    /// <summary>
    /// Working copy of the interior's gradient stops, refilled by LoadFillState and cleared when no
    /// gradient is defined; HandleCommand sends it back when restoring a gradient or changing its
    /// type.
    /// </summary>
    private System.Collections.Generic.List<GradientModel.GradientStop> gradientStops;

    /// <summary>
    /// Stop index to select on the next gradient load, or -1 for none; -1 makes LoadFillState use
    /// the stop combo's current selection instead.
    /// </summary>
    private int pendingStopIndex;

    private System.ComponentModel.IContainer components;

    private System.Windows.Forms.TableLayoutPanel tableLayoutPanelMain;

    private System.Windows.Forms.TableLayoutPanel tableLayoutPanelFillType;

    private System.Windows.Forms.RadioButton radioButtonFillNone;

    private System.Windows.Forms.RadioButton radioButtonFillPattern;

    private System.Windows.Forms.RadioButton radioButtonFillGradient;

    private System.Windows.Forms.TableLayoutPanel tableLayoutPanelGradient;

    private System.Windows.Forms.TableLayoutPanel tableLayoutPanelGradientOptions;

    private System.Windows.Forms.Label labelGradientType;

    private System.Windows.Forms.ComboBox comboBoxGradientType;

    private System.Windows.Forms.Label labelGradientDirection;

    private System.Windows.Forms.Label labelGradientAngle;

    private System.Windows.Forms.NumericUpDown numericUpDownGradientAngle;

    private System.Windows.Forms.TableLayoutPanel tableLayoutPanelGradientStops;

    private System.Windows.Forms.ComboBox comboBoxGradientStops;

    private System.Windows.Forms.TableLayoutPanel tableLayoutPanelGradientStopButtons;

    private System.Windows.Forms.Button buttonGradientStopAdd;

    private System.Windows.Forms.Button buttonGradientStopDelete;

    private System.Windows.Forms.Label labelGradientStopColor;

    private ColorPicker2 colorPickerGradientStop;

    private System.Windows.Forms.Label labelGradientStopPosition;

    private System.Windows.Forms.NumericUpDown numericUpDownGradientStopPosition;

    private LineLabel lineLabelGradientStops;

    private LineLabel lineLabelGradientOptions;

    private System.Windows.Forms.TableLayoutPanel tableLayoutPanelFillOptionsPattern;

    private System.Windows.Forms.Label labelColor;

    private LineLabel lineLabelPatternOptions;

    private ColorPicker2 colorPickerColor;

    private System.Windows.Forms.Label labelGradientPreset;

    private GradientPresetPicker gradientPresetPickerDropDown1;

    private GradientDirectionPicker gradientDirectionPickerDropDown1;

    private PatternPicker patternPicker;

    private ColorPicker2 colorPickerPatternColor;

    private System.Windows.Forms.Label labelPatternColor;

    private System.Windows.Forms.Label labelPattern;

    /// <summary>
    /// Passes a null ParentHost to the hosting constructor.
    /// </summary>
    public InteriorPanel()
        : this((ParentHost)null) { }

    internal InteriorPanel(ParentHost host)
        : base(host)
    {
        InitializeComponent();
        // Runs after InitializeComponent because it needs the picker instances that method
        // creates.
        presenter = new ChartControlBase.Presenter(getOwnerControl(), this, colorPickerColor.getAdapter(), colorPickerPatternColor.getAdapter(), patternPicker.getAdapter(), false);
        // getGradientType parses the combo's Text back with PickerLayout.parseGradientType, so
        // these texts must round-trip through that parser.
        PickerLayout.fillListControl(comboBoxGradientType, PickerLayout.getListCellTexts(PickerLayout.GradientTypeListCells));
        // The stop color picker offers neither automatic nor none, so every stop color it returns
        // is a concrete choice.
        colorPickerGradientStop.setAllowAutomatic(false);
        colorPickerGradientStop.setAllowNone(false);
        // The angle is edited as an integer from 0 to 360. The stop position is shown as a percent
        // from 0 to 100 and is stored as a fraction, so 35 in the box means 0.35.
        numericBinding1 = createNumericBinding(numericUpDownGradientAngle, NumericBinding.IntegerFormat, 0.0, 360.0);
        numericBinding2 = createNumericBinding(numericUpDownGradientStopPosition, NumericBinding.IntegerFormat, 0.0, 100.0);
        // Starts with no pending stop and an empty stop list, so the first gradient load uses the
        // combo selection.
        pendingStopIndex = -1;
        gradientStops = new System.Collections.Generic.List<GradientModel.GradientStop>();
    }

    override internal void UpdateEnabled()
    {
        // Reads the source, so this must not run before Attach.
        this.Enabled = source.isEnabled();
    }

    internal void Attach(InteriorHost.Source newSource)
    {
        // The source is set on the panel and the presenter before refreshState, so any reload
        // reads the new source.
        source = newSource;
        presenter.setSource(newSource);
        base.refreshState();
    }

    override internal void LoadFillState()
    {
        // Stays Unknown when nothing is selected, which hides the radio buttons and both option
        // tables below.
        FillKind chosenSubpanel = FillKind.Unknown;
        if (source.hasSelection())
        {
            SpreadsheetGear.IInterior interior = source.getInterior();
            SpreadsheetGear.Pattern pattern = interior.Pattern;
            bool patternDefined = interior.PatternDefined;
            // Pattern.None counts as no fill only when PatternDefined is true; otherwise the
            // pattern table is shown.
            if (pattern == SpreadsheetGear.Pattern.None)
            {
                if (patternDefined)
                {
                    chosenSubpanel = FillKind.None;
                }
                else
                {
                    chosenSubpanel = FillKind.Pattern;
                }
            }
            else if (pattern != SpreadsheetGear.Pattern.LinearGradient && pattern != SpreadsheetGear.Pattern.RectangularGradient)
            {
                chosenSubpanel = FillKind.Pattern;
            }
            else
            {
                chosenSubpanel = FillKind.Gradient;
                // Relies on the interior being a GradientAdapter when its pattern is a gradient;
                // the as cast gives null otherwise.
                GradientFill.IGradientData gradientData = (interior as GradientAdapter).getGradientData();
                bool isLinear = pattern == SpreadsheetGear.Pattern.LinearGradient;
                bool gradientDefined = interior.GradientDefined;
                // Both branches below fill these locals, and one shared sequence then applies them
                // to the controls.
                SpreadsheetGear.Shapes.PresetGradientType presetGradientType;
                bool presetEnabled;
                GradientModel.GradientShapeType gradientType;
                bool typeEnabled;
                GradientModel.ColorChoice colorChoice;
                PickerMode gradientDirection;
                bool directionEnabled;
                double angle;
                bool angleEnabled;
                int stopIndex;
                bool stopsEnabled;
                bool addEnabled;
                bool deleteEnabled;
                double position;
                bool positionEnabled;
                LineColorFormat colorStop;
                bool stopColorEnabled;
                if (gradientDefined)
                {
                    // Refreshes the shared stop list, which the direction picker and HandleCommand
                    // reuse.
                    gradientData.copyColorStops(gradientStops);
                    int stopCount = gradientStops.Count;
                    System.Collections.Generic.List<string> stopNames = new System.Collections.Generic.List<string>(stopCount);
                    // Combo item i shows as "Stop i+1", so the combo's SelectedIndex equals the
                    // stop index.
                    for (int i = 0; i < stopCount; i++)
                    {
                        stopNames.Add("Stop " + (i + 1));
                    }
                    PickerLayout.setListItems(comboBoxGradientStops, stopNames);
                    presetGradientType = GradientConverter.getPresetGradientType(gradientStops);
                    presetEnabled = true;
                    gradientType = isLinear ? GradientModel.GradientShapeType.Linear : GradientModel.GradientShapeType.Path;
                    typeEnabled = true;
                    colorChoice = gradientData.getColorChoice();
                    gradientDirection = isLinear ? PickerMode.Angle : PickerMode.Path;
                    directionEnabled = true;
                    // Only linear gradients have an angle; path gradients show 0 with the angle
                    // box disabled.
                    angle = isLinear ? gradientData.getAngle() : 0.0;
                    angleEnabled = isLinear;
                    // A stop index left by Add, Delete or ModifyStop takes priority over the
                    // combo's current selection.
                    stopIndex = ((pendingStopIndex != -1) ? pendingStopIndex : getGradientStop());
                    stopsEnabled = true;
                    // Clamps the index into the stop list. With 3 stops, a stored 5 becomes 2 and
                    // a combo index of -1 becomes 0.
                    if (stopIndex < 0)
                    {
                        stopIndex = 0;
                    }
                    else if (stopIndex >= stopCount)
                    {
                        stopIndex = stopCount - 1;
                    }
                    // Add is enabled below 10 stops and Delete above 2.
                    addEnabled = stopCount < 10;
                    deleteEnabled = stopCount > 2;
                    colorStop = gradientData.getColorStop(stopIndex);
                    position = gradientData.getPosition(stopIndex);
                    positionEnabled = true;
                    stopColorEnabled = true;
                }
                else
                {
                    // With no gradient defined, everything except the preset and type pickers is
                    // disabled. Clearing gradientStops makes the gradient radio create a new
                    // gradient rather than restore one.
                    presetGradientType = default(SpreadsheetGear.Shapes.PresetGradientType);
                    presetEnabled = true;
                    gradientType = GradientModel.GradientShapeType.Linear;
                    typeEnabled = true;
                    colorChoice = default(GradientModel.ColorChoice);
                    gradientDirection = PickerMode.Angle;
                    directionEnabled = false;
                    angle = 0.0;
                    angleEnabled = false;
                    stopIndex = 0;
                    stopsEnabled = false;
                    addEnabled = false;
                    deleteEnabled = false;
                    position = 0.0;
                    positionEnabled = false;
                    colorStop = null;
                    stopColorEnabled = false;
                    gradientStops.Clear();
                }
                // Theme colors are handed to the preset picker before its selection is set or
                // cleared.
                gradientPresetPickerDropDown1.setThemeColors(getThemeColors());
                labelGradientPreset.Enabled = (gradientPresetPickerDropDown1.Enabled = presetEnabled);
                if (gradientDefined)
                {
                    gradientPresetPickerDropDown1.setPresetGradientType(presetGradientType);
                }
                else
                {
                    gradientPresetPickerDropDown1.clearSelection();
                }
                labelGradientType.Enabled = (comboBoxGradientType.Enabled = typeEnabled);
                if (gradientDefined)
                {
                    comboBoxGradientType.Text = PickerLayout.getGradientTypeText(gradientType);
                }
                else
                {
                    comboBoxGradientType.SelectedIndex = -1;
                }
                // The direction picker gets the type and stop list on every load, including the
                // empty list when no gradient is defined.
                gradientDirectionPickerDropDown1.setGradient(getThemeColors(), gradientDirection, gradientType, gradientStops);
                labelGradientDirection.Enabled = (gradientDirectionPickerDropDown1.Enabled = directionEnabled);
                if (gradientDefined)
                {
                    // Only the value that matches the picker mode is pushed: the angle for linear
                    // gradients, the color choice for path gradients.
                    switch (gradientDirection)
                    {
                        case PickerMode.Angle:
                            gradientDirectionPickerDropDown1.setAngle(angle);
                            break;
                        case PickerMode.Path:
                            gradientDirectionPickerDropDown1.setColorChoice(colorChoice);
                            break;
                    }
                }
                else
                {
                    gradientDirectionPickerDropDown1.clearSelection();
                }
                labelGradientAngle.Enabled = (numericUpDownGradientAngle.Enabled = angleEnabled);
                if (gradientDefined)
                {
                    numericBinding1.setText(angle.ToString());
                }
                else
                {
                    numericBinding1.setText("");
                }
                comboBoxGradientStops.Enabled = stopsEnabled;
                if (gradientDefined)
                {
                    comboBoxGradientStops.SelectedIndex = stopIndex;
                }
                else
                {
                    comboBoxGradientStops.SelectedIndex = -1;
                }
                buttonGradientStopAdd.Enabled = addEnabled;
                buttonGradientStopDelete.Enabled = deleteEnabled;
                labelGradientStopPosition.Enabled = (numericUpDownGradientStopPosition.Enabled = positionEnabled);
                if (gradientDefined)
                {
                    // Stored positions are fractions, so 0.25 is shown as 25.
                    numericBinding2.setText((position * 100.0).ToString());
                }
                else
                {
                    numericBinding2.setText("");
                }
                labelGradientStopColor.Enabled = (colorPickerGradientStop.Enabled = stopColorEnabled);
                colorPickerGradientStop.setThemeColors(getThemeColors(), false);
                if (gradientDefined)
                {
                    colorPickerGradientStop.setColorModel(colorStop);
                }
                else
                {
                    colorPickerGradientStop.clearColorModel();
                }
                // Both bindings accept the texts just set, whether a value or empty.
                numericBinding1.acceptValue();
                numericBinding2.acceptValue();
                // The pending index is used by one load only.
                pendingStopIndex = -1;
            }
        }
        // The radio buttons are shown only when a fill kind was found, and only the matching one
        // is checked.
        bool visible = chosenSubpanel != FillKind.Unknown;
        PickerLayout.setRadioState(radioButtonFillNone, chosenSubpanel == FillKind.None, visible);
        PickerLayout.setRadioState(radioButtonFillPattern, chosenSubpanel == FillKind.Pattern, visible);
        PickerLayout.setRadioState(radioButtonFillGradient, chosenSubpanel == FillKind.Gradient, visible);
        // Must follow the radio updates because it reads their Checked state.
        layoutSubpanel();
    }

    override internal void HandleCommand(object sender)
    {
        // With no selection there is nothing to edit, so no command is built.
        if (!source.hasSelection())
        {
            return;
        }
        SpreadsheetGear.Commands.Command commandToExecute;
        InteriorHost.InteriorCommandBuilder builder;
        // The builder fills in commandToExecute, which is executed after the switch.
        source.createInteriorTaskState(out commandToExecute, out builder);
        // Uses the checked radio button, not the interior, so a newly chosen fill kind decides the
        // task.
        switch (getCurrentChosenSubpanel())
        {
            case FillKind.None:
                builder.createNoneTask();
                break;
            case FillKind.Pattern:
                builder.createPatternTask();
                break;
            case FillKind.Gradient:
                // Re-checking Gradient restores the stops cached by the last load if there are
                // any. The cache is empty when the interior had no gradient, and then a new
                // gradient is created.
                if (sender == radioButtonFillGradient)
                {
                    if (gradientStops.Count > 0)
                    {
                        builder.createGradientTask(InteriorCommandId.RestoreGradient, CommandFlags.None, getGradientType(), getColorChoice(), getAngle(), gradientStops);
                    }
                    else
                    {
                        builder.createGradientTask(InteriorCommandId.NewGradient);
                    }
                }
                else if (sender == gradientPresetPickerDropDown1)
                {
                    builder.createGradientTask(InteriorCommandId.Preset, getPresetGradientType());
                }
                else if (sender == comboBoxGradientType || sender == gradientDirectionPickerDropDown1 || sender == numericUpDownGradientAngle)
                {
                    InteriorCommandId commandId = InteriorCommandId.Update;
                    CommandFlags flags = CommandFlags.None;
                    GradientModel.GradientShapeType gradientType = GradientModel.GradientShapeType.Linear;
                    GradientModel.ColorChoice colorChoice = default(GradientModel.ColorChoice);
                    double angle = 0.0;
                    System.Collections.Generic.List<GradientModel.GradientStop> stops = null;
                    // Changing the type resends the stops and resets the direction. For example,
                    // choosing Linear sends the flags GradientType, GradientStops and Angle with
                    // angle 90; choosing Path sends the default color choice instead.
                    if (sender == comboBoxGradientType)
                    {
                        flags |= CommandFlags.GradientType | CommandFlags.GradientStops;
                        stops = gradientStops;
                        gradientType = getGradientType();
                        switch (gradientType)
                        {
                            case GradientModel.GradientShapeType.Linear:
                                angle = 90.0;
                                flags |= CommandFlags.Angle;
                                break;
                            case GradientModel.GradientShapeType.Path:
                                colorChoice = default(GradientModel.ColorChoice);
                                flags |= CommandFlags.ColorChoice;
                                break;
                        }
                    }
                    else if (sender == gradientDirectionPickerDropDown1)
                    {
                        // The picker's mode decides whether an angle or a color choice is sent.
                        switch (gradientDirectionPickerDropDown1.getPickerMode())
                        {
                            case PickerMode.Angle:
                                angle = getDirectionAngle();
                                flags |= CommandFlags.Angle;
                                break;
                            case PickerMode.Path:
                                colorChoice = getColorChoice();
                                flags |= CommandFlags.ColorChoice;
                                break;
                        }
                    }
                    else
                    {
                        // Only the angle box reaches this branch.
                        angle = getAngle();
                        flags |= CommandFlags.Angle;
                    }
                    builder.createGradientTask(commandId, flags, gradientType, colorChoice, angle, stops);
                }
                else if (sender == buttonGradientStopAdd || sender == buttonGradientStopDelete || sender == numericUpDownGradientStopPosition || sender == colorPickerGradientStop)
                {
                    // The selected stop, its position and its color are read for every stop task,
                    // and stopFlags marks which field a ModifyStop changes.
                    InteriorCommandId stopCommandId;
                    CommandFlags stopFlags = CommandFlags.None;
                    int gradientStop = getGradientStop();
                    double gradientStopPosition = getGradientStopPosition();
                    ColorValue2 gradientStopColor = getGradientStopColor();
                    if (sender == buttonGradientStopAdd)
                    {
                        stopCommandId = InteriorCommandId.AddStop;
                        // The pre-increment changes both the pending index and the index passed to
                        // the builder. With index 1 selected, both become 2, so the new stop is
                        // selected after the reload.
                        pendingStopIndex = ++gradientStop;
                    }
                    else if (sender == buttonGradientStopDelete)
                    {
                        stopCommandId = InteriorCommandId.DeleteStop;
                        // Selects the previous stop after the reload. Deleting index 0 gives -1,
                        // the no-pending value, so the reload falls back to the combo selection
                        // and clamps it.
                        pendingStopIndex = gradientStop - 1;
                    }
                    else if (sender == numericUpDownGradientStopPosition)
                    {
                        stopCommandId = InteriorCommandId.ModifyStop;
                        stopFlags |= CommandFlags.StopPosition;
                    }
                    else
                    {
                        stopCommandId = InteriorCommandId.ModifyStop;
                        stopFlags |= CommandFlags.StopColor;
                    }
                    builder.createGradientTask(stopCommandId, stopFlags, gradientStop, gradientStopPosition, gradientStopColor);
                }
                break;
        }
        // On success, a stop modification keeps the selection on the index the builder reports. On
        // failure, refreshState reloads every control from the interior, which discards the edit
        // shown in the UI.
        if (base.executeCommand(commandToExecute))
        {
            InteriorCommandId executedId = builder.getCommandId();
            if (executedId == InteriorCommandId.ModifyStop)
            {
                pendingStopIndex = builder.getGradientStopIndex();
            }
        }
        else
        {
            this.refreshState();
        }
    }

    override internal string Title
    {
        get
        {
            return "Select interior options";
        }
    }

    /// <summary>
    /// Checks None, then Pattern, then Gradient; Unknown when no button is checked, as after a load
    /// with no selection.
    /// </summary>
    private FillKind getCurrentChosenSubpanel()
    {
        if (radioButtonFillNone.Checked)
        {
            return FillKind.None;
        }
        if (radioButtonFillPattern.Checked)
        {
            return FillKind.Pattern;
        }
        if (radioButtonFillGradient.Checked)
        {
            return FillKind.Gradient;
        }
        return FillKind.Unknown;
    }

    /// <summary>
    /// Reads the angle box through its binding, not the direction picker; HandleCommand uses this
    /// for the restore and angle-box paths.
    /// </summary>
    private double getAngle()
    {
        return numericBinding1.getValue();
    }

    /// <summary>
    /// Returns 0 when the picker is in path mode.
    /// </summary>
    private double getDirectionAngle()
    {
        PickerMode pickerMode = gradientDirectionPickerDropDown1.getPickerMode();
        if (pickerMode == PickerMode.Angle)
        {
            return gradientDirectionPickerDropDown1.getAngle();
        }
        return 0.0;
    }

    /// <summary>
    /// Returns the default choice when the picker is in angle mode.
    /// </summary>
    private GradientModel.ColorChoice getColorChoice()
    {
        PickerMode pickerMode = gradientDirectionPickerDropDown1.getPickerMode();
        if (pickerMode == PickerMode.Path)
        {
            return gradientDirectionPickerDropDown1.getColorChoice();
        }
        return default(GradientModel.ColorChoice);
    }

    private GradientModel.GradientShapeType getGradientType()
    {
        return PickerLayout.parseGradientType(comboBoxGradientType.Text);
    }

    private SpreadsheetGear.Shapes.PresetGradientType getPresetGradientType()
    {
        return gradientPresetPickerDropDown1.getPresetGradientType();
    }

    private ColorValue2 getGradientStopColor()
    {
        return colorPickerGradientStop.getColorModel();
    }

    /// <summary>
    /// -1 when no stop is selected.
    /// </summary>
    private int getGradientStop()
    {
        return comboBoxGradientStops.SelectedIndex;
    }

    /// <summary>
    /// Converts the percent to a fraction and clamps it to 0 to 1. For example, 120 gives 1.0 and
    /// -5 gives 0.0.
    /// </summary>
    private double getGradientStopPosition()
    {
        double position = numericBinding2.getValue() / 100.0;
        if (position < 0.0)
        {
            position = 0.0;
        }
        else if (position > 1.0)
        {
            position = 1.0;
        }
        return position;
    }

    /// <summary>
    /// null when the host's color source is not a ColorValue.
    /// </summary>
    private ColorValue getThemeColors()
    {
        return (object)getParentHost().getColorSource() as ColorValue;
    }

    /// <summary>
    /// At most one option table is shown: the pattern table for Pattern, the gradient table for
    /// Gradient, and neither for None or Unknown. Visible is written only when it changes, inside
    /// one suspended layout pass.
    /// </summary>
    private void layoutSubpanel()
    {
        tableLayoutPanelMain.SuspendLayout();
        bool visible = false;
        bool visible2 = false;
        FillKind chosenSubpanel = getCurrentChosenSubpanel();
        if (chosenSubpanel != FillKind.Gradient)
        {
            if (chosenSubpanel == FillKind.Pattern)
            {
                visible = true;
            }
        }
        else
        {
            visible2 = true;
        }
        if (tableLayoutPanelFillOptionsPattern.Visible != visible)
        {
            tableLayoutPanelFillOptionsPattern.Visible = visible;
        }
        if (tableLayoutPanelGradient.Visible != visible2)
        {
            tableLayoutPanelGradient.Visible = visible2;
        }
        tableLayoutPanelMain.ResumeLayout();
    }

    private void buttonGradientStopAddDeleteClicked(object sender, System.EventArgs e)
    {
        base.easyApply(sender);
    }

    /// <summary>
    /// CheckedChanged fires on both the button being cleared and the one being checked; only the
    /// checked one applies, so each switch applies once.
    /// </summary>
    private void radioButtonChanged(object sender, System.EventArgs e)
    {
        if (((System.Windows.Forms.RadioButton)sender).Checked)
        {
            base.easyApply(sender);
        }
    }

    private void pickerChanged(object sender, System.EventArgs e)
    {
        base.easyApply(sender);
    }

    /// <summary>
    /// Selecting another stop builds no command. When shouldFullApplyGradientStopChange returns
    /// false, the reload shows the newly selected stop's position and color, because
    /// pendingStopIndex is -1 and the combo index is used.
    /// </summary>
    private void comboBoxChanged(object sender, System.EventArgs e)
    {
        if (sender == comboBoxGradientStops)
        {
            if (!shouldFullApplyGradientStopChange())
            {
                this.refreshState();
                return;
            }
        }
        else
        {
            base.easyApply(sender);
        }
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
    /// The main table holds the fill-kind radios in column 0, the pattern table in column 1 and the
    /// gradient table in column 2. The radios, both combos, the buttons and the gradient pickers
    /// get handlers here; the two NumericUpDown controls get none.
    /// </summary>
    private void InitializeComponent()
    {
        tableLayoutPanelMain = new System.Windows.Forms.TableLayoutPanel();
        tableLayoutPanelFillType = new System.Windows.Forms.TableLayoutPanel();
        radioButtonFillNone = new System.Windows.Forms.RadioButton();
        radioButtonFillPattern = new System.Windows.Forms.RadioButton();
        radioButtonFillGradient = new System.Windows.Forms.RadioButton();
        tableLayoutPanelGradient = new System.Windows.Forms.TableLayoutPanel();
        tableLayoutPanelGradientOptions = new System.Windows.Forms.TableLayoutPanel();
        labelGradientType = new System.Windows.Forms.Label();
        comboBoxGradientType = new System.Windows.Forms.ComboBox();
        labelGradientDirection = new System.Windows.Forms.Label();
        labelGradientAngle = new System.Windows.Forms.Label();
        numericUpDownGradientAngle = new System.Windows.Forms.NumericUpDown();
        labelGradientPreset = new System.Windows.Forms.Label();
        gradientPresetPickerDropDown1 = new GradientPresetPicker();
        gradientDirectionPickerDropDown1 = new GradientDirectionPicker();
        tableLayoutPanelGradientStops = new System.Windows.Forms.TableLayoutPanel();
        labelGradientStopColor = new System.Windows.Forms.Label();
        colorPickerGradientStop = new ColorPicker2();
        labelGradientStopPosition = new System.Windows.Forms.Label();
        numericUpDownGradientStopPosition = new System.Windows.Forms.NumericUpDown();
        lineLabelGradientStops = new LineLabel();
        tableLayoutPanelGradientStopButtons = new System.Windows.Forms.TableLayoutPanel();
        comboBoxGradientStops = new System.Windows.Forms.ComboBox();
        buttonGradientStopAdd = new System.Windows.Forms.Button();
        buttonGradientStopDelete = new System.Windows.Forms.Button();
        lineLabelGradientOptions = new LineLabel();
        tableLayoutPanelFillOptionsPattern = new System.Windows.Forms.TableLayoutPanel();
        patternPicker = new PatternPicker();
        colorPickerPatternColor = new ColorPicker2();
        labelColor = new System.Windows.Forms.Label();
        lineLabelPatternOptions = new LineLabel();
        colorPickerColor = new ColorPicker2();
        labelPatternColor = new System.Windows.Forms.Label();
        labelPattern = new System.Windows.Forms.Label();
        tableLayoutPanelMain.SuspendLayout();
        tableLayoutPanelFillType.SuspendLayout();
        tableLayoutPanelGradient.SuspendLayout();
        tableLayoutPanelGradientOptions.SuspendLayout();
        ((System.ComponentModel.ISupportInitialize)numericUpDownGradientAngle).BeginInit();
        tableLayoutPanelGradientStops.SuspendLayout();
        ((System.ComponentModel.ISupportInitialize)numericUpDownGradientStopPosition).BeginInit();
        tableLayoutPanelGradientStopButtons.SuspendLayout();
        tableLayoutPanelFillOptionsPattern.SuspendLayout();
        SuspendLayout();
        tableLayoutPanelMain.ColumnCount = 3;
        tableLayoutPanelMain.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
        tableLayoutPanelMain.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
        tableLayoutPanelMain.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
        tableLayoutPanelMain.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 20f));
        tableLayoutPanelMain.Controls.Add(tableLayoutPanelFillType, 0, 0);
        tableLayoutPanelMain.Controls.Add(tableLayoutPanelGradient, 2, 0);
        tableLayoutPanelMain.Controls.Add(tableLayoutPanelFillOptionsPattern, 1, 0);
        tableLayoutPanelMain.Dock = System.Windows.Forms.DockStyle.Fill;
        tableLayoutPanelMain.Location = new System.Drawing.Point(0, 0);
        tableLayoutPanelMain.Margin = new System.Windows.Forms.Padding(0);
        tableLayoutPanelMain.Name = "tableLayoutPanelMain";
        tableLayoutPanelMain.Padding = new System.Windows.Forms.Padding(8, 5, 8, 8);
        tableLayoutPanelMain.RowCount = 1;
        tableLayoutPanelMain.RowStyles.Add(new System.Windows.Forms.RowStyle());
        tableLayoutPanelMain.Size = new System.Drawing.Size(680, 480);
        tableLayoutPanelMain.TabIndex = 0;
        tableLayoutPanelFillType.AutoSize = true;
        tableLayoutPanelFillType.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
        tableLayoutPanelFillType.ColumnCount = 1;
        tableLayoutPanelFillType.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
        tableLayoutPanelFillType.Controls.Add(radioButtonFillNone, 0, 0);
        tableLayoutPanelFillType.Controls.Add(radioButtonFillPattern, 0, 1);
        tableLayoutPanelFillType.Controls.Add(radioButtonFillGradient, 0, 2);
        tableLayoutPanelFillType.Location = new System.Drawing.Point(11, 8);
        tableLayoutPanelFillType.Name = "tableLayoutPanelFillType";
        tableLayoutPanelFillType.RowCount = 3;
        tableLayoutPanelFillType.RowStyles.Add(new System.Windows.Forms.RowStyle());
        tableLayoutPanelFillType.RowStyles.Add(new System.Windows.Forms.RowStyle());
        tableLayoutPanelFillType.RowStyles.Add(new System.Windows.Forms.RowStyle());
        tableLayoutPanelFillType.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20f));
        tableLayoutPanelFillType.Size = new System.Drawing.Size(71, 69);
        tableLayoutPanelFillType.TabIndex = 0;
        radioButtonFillNone.AutoSize = true;
        radioButtonFillNone.Location = new System.Drawing.Point(3, 3);
        radioButtonFillNone.Name = "radioButtonFillNone";
        radioButtonFillNone.Size = new System.Drawing.Size(51, 17);
        radioButtonFillNone.TabIndex = 0;
        radioButtonFillNone.TabStop = true;
        radioButtonFillNone.Text = "&None";
        radioButtonFillNone.UseVisualStyleBackColor = true;
        radioButtonFillNone.CheckedChanged += new System.EventHandler(radioButtonChanged);
        radioButtonFillPattern.AutoSize = true;
        radioButtonFillPattern.Location = new System.Drawing.Point(3, 26);
        radioButtonFillPattern.Name = "radioButtonFillPattern";
        radioButtonFillPattern.Size = new System.Drawing.Size(59, 17);
        radioButtonFillPattern.TabIndex = 1;
        radioButtonFillPattern.TabStop = true;
        radioButtonFillPattern.Text = "&Pattern";
        radioButtonFillPattern.UseVisualStyleBackColor = true;
        radioButtonFillPattern.CheckedChanged += new System.EventHandler(radioButtonChanged);
        radioButtonFillGradient.AutoSize = true;
        radioButtonFillGradient.Location = new System.Drawing.Point(3, 49);
        radioButtonFillGradient.Name = "radioButtonFillGradient";
        radioButtonFillGradient.Size = new System.Drawing.Size(65, 17);
        radioButtonFillGradient.TabIndex = 2;
        radioButtonFillGradient.TabStop = true;
        radioButtonFillGradient.Text = "&Gradient";
        radioButtonFillGradient.UseVisualStyleBackColor = true;
        radioButtonFillGradient.CheckedChanged += new System.EventHandler(radioButtonChanged);
        tableLayoutPanelGradient.AutoSize = true;
        tableLayoutPanelGradient.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
        tableLayoutPanelGradient.ColumnCount = 1;
        tableLayoutPanelGradient.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
        tableLayoutPanelGradient.Controls.Add(tableLayoutPanelGradientOptions, 0, 1);
        tableLayoutPanelGradient.Controls.Add(tableLayoutPanelGradientStops, 0, 7);
        tableLayoutPanelGradient.Controls.Add(lineLabelGradientStops, 0, 3);
        tableLayoutPanelGradient.Controls.Add(tableLayoutPanelGradientStopButtons, 0, 5);
        tableLayoutPanelGradient.Controls.Add(lineLabelGradientOptions, 0, 0);
        tableLayoutPanelGradient.Location = new System.Drawing.Point(354, 8);
        tableLayoutPanelGradient.Name = "tableLayoutPanelGradient";
        tableLayoutPanelGradient.RowCount = 8;
        tableLayoutPanelGradient.RowStyles.Add(new System.Windows.Forms.RowStyle());
        tableLayoutPanelGradient.RowStyles.Add(new System.Windows.Forms.RowStyle());
        tableLayoutPanelGradient.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 5f));
        tableLayoutPanelGradient.RowStyles.Add(new System.Windows.Forms.RowStyle());
        tableLayoutPanelGradient.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 5f));
        tableLayoutPanelGradient.RowStyles.Add(new System.Windows.Forms.RowStyle());
        tableLayoutPanelGradient.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 5f));
        tableLayoutPanelGradient.RowStyles.Add(new System.Windows.Forms.RowStyle());
        tableLayoutPanelGradient.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20f));
        tableLayoutPanelGradient.Size = new System.Drawing.Size(266, 262);
        tableLayoutPanelGradient.TabIndex = 2;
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
        tableLayoutPanelGradientOptions.Controls.Add(gradientPresetPickerDropDown1, 1, 0);
        tableLayoutPanelGradientOptions.Controls.Add(gradientDirectionPickerDropDown1, 1, 2);
        tableLayoutPanelGradientOptions.Location = new System.Drawing.Point(3, 24);
        tableLayoutPanelGradientOptions.Name = "tableLayoutPanelGradientOptions";
        tableLayoutPanelGradientOptions.RowCount = 4;
        tableLayoutPanelGradientOptions.RowStyles.Add(new System.Windows.Forms.RowStyle());
        tableLayoutPanelGradientOptions.RowStyles.Add(new System.Windows.Forms.RowStyle());
        tableLayoutPanelGradientOptions.RowStyles.Add(new System.Windows.Forms.RowStyle());
        tableLayoutPanelGradientOptions.RowStyles.Add(new System.Windows.Forms.RowStyle());
        tableLayoutPanelGradientOptions.Size = new System.Drawing.Size(150, 107);
        tableLayoutPanelGradientOptions.TabIndex = 1;
        labelGradientType.Anchor = System.Windows.Forms.AnchorStyles.Left;
        labelGradientType.AutoSize = true;
        labelGradientType.Location = new System.Drawing.Point(3, 34);
        labelGradientType.Name = "labelGradientType";
        labelGradientType.Size = new System.Drawing.Size(34, 13);
        labelGradientType.TabIndex = 2;
        labelGradientType.Text = "T&ype:";
        comboBoxGradientType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
        comboBoxGradientType.FormattingEnabled = true;
        comboBoxGradientType.Location = new System.Drawing.Point(61, 30);
        comboBoxGradientType.Name = "comboBoxGradientType";
        comboBoxGradientType.Size = new System.Drawing.Size(86, 21);
        comboBoxGradientType.TabIndex = 3;
        comboBoxGradientType.SelectedIndexChanged += new System.EventHandler(comboBoxChanged);
        labelGradientDirection.Anchor = System.Windows.Forms.AnchorStyles.Left;
        labelGradientDirection.AutoSize = true;
        labelGradientDirection.Location = new System.Drawing.Point(3, 61);
        labelGradientDirection.Name = "labelGradientDirection";
        labelGradientDirection.Size = new System.Drawing.Size(52, 13);
        labelGradientDirection.TabIndex = 4;
        labelGradientDirection.Text = "&Direction:";
        labelGradientAngle.Anchor = System.Windows.Forms.AnchorStyles.Left;
        labelGradientAngle.AutoSize = true;
        labelGradientAngle.Location = new System.Drawing.Point(3, 87);
        labelGradientAngle.Name = "labelGradientAngle";
        labelGradientAngle.Size = new System.Drawing.Size(37, 13);
        labelGradientAngle.TabIndex = 6;
        labelGradientAngle.Text = "Angl&e:";
        numericUpDownGradientAngle.Increment = new decimal(new int[4] { 10, 0, 0, 0 });
        numericUpDownGradientAngle.Location = new System.Drawing.Point(61, 84);
        numericUpDownGradientAngle.Maximum = new decimal(new int[4] { 360, 0, 0, 0 });
        numericUpDownGradientAngle.Name = "numericUpDownGradientAngle";
        numericUpDownGradientAngle.Size = new System.Drawing.Size(52, 20);
        numericUpDownGradientAngle.TabIndex = 7;
        labelGradientPreset.Anchor = System.Windows.Forms.AnchorStyles.Left;
        labelGradientPreset.AutoSize = true;
        labelGradientPreset.Location = new System.Drawing.Point(3, 7);
        labelGradientPreset.Name = "labelGradientPreset";
        labelGradientPreset.Size = new System.Drawing.Size(33, 13);
        labelGradientPreset.TabIndex = 0;
        labelGradientPreset.Text = "Style:";
        gradientPresetPickerDropDown1.Location = new System.Drawing.Point(61, 3);
        gradientPresetPickerDropDown1.Name = "gradientPresetPicker";
        gradientPresetPickerDropDown1.Size = new System.Drawing.Size(86, 21);
        gradientPresetPickerDropDown1.TabIndex = 1;
        gradientPresetPickerDropDown1.Text = "gradientPresetPickerDropDown1";
        gradientPresetPickerDropDown1.addChangedHandler(new System.EventHandler(pickerChanged));
        gradientDirectionPickerDropDown1.Location = new System.Drawing.Point(61, 57);
        gradientDirectionPickerDropDown1.Name = "gradientDirectionPicker";
        gradientDirectionPickerDropDown1.Size = new System.Drawing.Size(86, 21);
        gradientDirectionPickerDropDown1.TabIndex = 5;
        gradientDirectionPickerDropDown1.Text = "gradientDirectionPickerDropDown1";
        gradientDirectionPickerDropDown1.addChangedHandler(new System.EventHandler(pickerChanged));
        tableLayoutPanelGradientStops.AutoSize = true;
        tableLayoutPanelGradientStops.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
        tableLayoutPanelGradientStops.ColumnCount = 4;
        tableLayoutPanelGradientStops.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
        tableLayoutPanelGradientStops.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 8f));
        tableLayoutPanelGradientStops.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
        tableLayoutPanelGradientStops.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 8f));
        tableLayoutPanelGradientStops.Controls.Add(labelGradientStopColor, 0, 1);
        tableLayoutPanelGradientStops.Controls.Add(colorPickerGradientStop, 2, 1);
        tableLayoutPanelGradientStops.Controls.Add(labelGradientStopPosition, 0, 0);
        tableLayoutPanelGradientStops.Controls.Add(numericUpDownGradientStopPosition, 2, 0);
        tableLayoutPanelGradientStops.Location = new System.Drawing.Point(3, 206);
        tableLayoutPanelGradientStops.Name = "tableLayoutPanelGradientStops";
        tableLayoutPanelGradientStops.RowCount = 2;
        tableLayoutPanelGradientStops.RowStyles.Add(new System.Windows.Forms.RowStyle());
        tableLayoutPanelGradientStops.RowStyles.Add(new System.Windows.Forms.RowStyle());
        tableLayoutPanelGradientStops.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20f));
        tableLayoutPanelGradientStops.Size = new System.Drawing.Size(255, 53);
        tableLayoutPanelGradientStops.TabIndex = 4;
        labelGradientStopColor.Anchor = System.Windows.Forms.AnchorStyles.Left;
        labelGradientStopColor.AutoSize = true;
        labelGradientStopColor.Location = new System.Drawing.Point(3, 33);
        labelGradientStopColor.Name = "labelGradientStopColor";
        labelGradientStopColor.Size = new System.Drawing.Size(34, 13);
        labelGradientStopColor.TabIndex = 2;
        labelGradientStopColor.Text = "&Color:";
        colorPickerGradientStop.Dock = System.Windows.Forms.DockStyle.Fill;
        colorPickerGradientStop.Location = new System.Drawing.Point(64, 29);
        colorPickerGradientStop.Name = "colorPickerGradientStop";
        colorPickerGradientStop.Size = new System.Drawing.Size(180, 21);
        colorPickerGradientStop.TabIndex = 3;
        colorPickerGradientStop.Text = "colorPickerDropDown1";
        colorPickerGradientStop.addChangedHandler(new System.EventHandler(pickerChanged));
        labelGradientStopPosition.Anchor = System.Windows.Forms.AnchorStyles.Left;
        labelGradientStopPosition.AutoSize = true;
        labelGradientStopPosition.Location = new System.Drawing.Point(3, 6);
        labelGradientStopPosition.Name = "labelGradientStopPosition";
        labelGradientStopPosition.Size = new System.Drawing.Size(47, 13);
        labelGradientStopPosition.TabIndex = 0;
        labelGradientStopPosition.Text = "P&osition:";
        numericUpDownGradientStopPosition.Location = new System.Drawing.Point(64, 3);
        numericUpDownGradientStopPosition.Name = "numericUpDownGradientStopPosition";
        numericUpDownGradientStopPosition.Size = new System.Drawing.Size(52, 20);
        numericUpDownGradientStopPosition.TabIndex = 1;
        lineLabelGradientStops.Dock = System.Windows.Forms.DockStyle.Top;
        lineLabelGradientStops.Location = new System.Drawing.Point(3, 142);
        lineLabelGradientStops.Name = "lineLabelGradientStops";
        lineLabelGradientStops.Size = new System.Drawing.Size(260, 15);
        lineLabelGradientStops.TabIndex = 2;
        lineLabelGradientStops.Text = "Gradient stops";
        tableLayoutPanelGradientStopButtons.AutoSize = true;
        tableLayoutPanelGradientStopButtons.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
        tableLayoutPanelGradientStopButtons.ColumnCount = 4;
        tableLayoutPanelGradientStopButtons.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
        tableLayoutPanelGradientStopButtons.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 5f));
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
        comboBoxGradientStops.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
        comboBoxGradientStops.FormattingEnabled = true;
        comboBoxGradientStops.Location = new System.Drawing.Point(3, 3);
        comboBoxGradientStops.Name = "comboBoxGradientStops";
        comboBoxGradientStops.Size = new System.Drawing.Size(75, 21);
        comboBoxGradientStops.TabIndex = 0;
        comboBoxGradientStops.SelectedIndexChanged += new System.EventHandler(comboBoxChanged);
        buttonGradientStopAdd.Location = new System.Drawing.Point(89, 3);
        buttonGradientStopAdd.Name = "buttonGradientStopAdd";
        buttonGradientStopAdd.Size = new System.Drawing.Size(75, 21);
        buttonGradientStopAdd.TabIndex = 1;
        buttonGradientStopAdd.Text = "&Add";
        buttonGradientStopAdd.UseVisualStyleBackColor = true;
        buttonGradientStopAdd.Click += new System.EventHandler(buttonGradientStopAddDeleteClicked);
        buttonGradientStopDelete.Location = new System.Drawing.Point(170, 3);
        buttonGradientStopDelete.Name = "buttonGradientStopDelete";
        buttonGradientStopDelete.Size = new System.Drawing.Size(75, 21);
        buttonGradientStopDelete.TabIndex = 2;
        buttonGradientStopDelete.Text = "De&lete";
        buttonGradientStopDelete.UseVisualStyleBackColor = true;
        buttonGradientStopDelete.Click += new System.EventHandler(buttonGradientStopAddDeleteClicked);
        lineLabelGradientOptions.Dock = System.Windows.Forms.DockStyle.Top;
        lineLabelGradientOptions.Location = new System.Drawing.Point(3, 3);
        lineLabelGradientOptions.Name = "lineLabelGradientOptions";
        lineLabelGradientOptions.Size = new System.Drawing.Size(260, 15);
        lineLabelGradientOptions.TabIndex = 0;
        lineLabelGradientOptions.Text = "Fill options";
        tableLayoutPanelFillOptionsPattern.AutoSize = true;
        tableLayoutPanelFillOptionsPattern.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
        tableLayoutPanelFillOptionsPattern.ColumnCount = 4;
        tableLayoutPanelFillOptionsPattern.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
        tableLayoutPanelFillOptionsPattern.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 8f));
        tableLayoutPanelFillOptionsPattern.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
        tableLayoutPanelFillOptionsPattern.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 8f));
        tableLayoutPanelFillOptionsPattern.Controls.Add(patternPicker, 2, 6);
        tableLayoutPanelFillOptionsPattern.Controls.Add(colorPickerPatternColor, 2, 4);
        tableLayoutPanelFillOptionsPattern.Controls.Add(labelColor, 0, 2);
        tableLayoutPanelFillOptionsPattern.Controls.Add(lineLabelPatternOptions, 0, 0);
        tableLayoutPanelFillOptionsPattern.Controls.Add(colorPickerColor, 2, 2);
        tableLayoutPanelFillOptionsPattern.Controls.Add(labelPatternColor, 0, 4);
        tableLayoutPanelFillOptionsPattern.Controls.Add(labelPattern, 0, 6);
        tableLayoutPanelFillOptionsPattern.Location = new System.Drawing.Point(88, 8);
        tableLayoutPanelFillOptionsPattern.Name = "tableLayoutPanelPattern";
        tableLayoutPanelFillOptionsPattern.RowCount = 7;
        tableLayoutPanelFillOptionsPattern.RowStyles.Add(new System.Windows.Forms.RowStyle());
        tableLayoutPanelFillOptionsPattern.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 5f));
        tableLayoutPanelFillOptionsPattern.RowStyles.Add(new System.Windows.Forms.RowStyle());
        tableLayoutPanelFillOptionsPattern.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 5f));
        tableLayoutPanelFillOptionsPattern.RowStyles.Add(new System.Windows.Forms.RowStyle());
        tableLayoutPanelFillOptionsPattern.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 5f));
        tableLayoutPanelFillOptionsPattern.RowStyles.Add(new System.Windows.Forms.RowStyle());
        tableLayoutPanelFillOptionsPattern.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20f));
        tableLayoutPanelFillOptionsPattern.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20f));
        tableLayoutPanelFillOptionsPattern.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20f));
        tableLayoutPanelFillOptionsPattern.Size = new System.Drawing.Size(260, 117);
        tableLayoutPanelFillOptionsPattern.TabIndex = 1;
        patternPicker.Dock = System.Windows.Forms.DockStyle.Fill;
        patternPicker.Location = new System.Drawing.Point(87, 93);
        patternPicker.Name = "patternPicker";
        patternPicker.Size = new System.Drawing.Size(162, 21);
        patternPicker.TabIndex = 6;
        patternPicker.Text = "themeColorPickerDropDown2";
        colorPickerPatternColor.Dock = System.Windows.Forms.DockStyle.Fill;
        colorPickerPatternColor.Location = new System.Drawing.Point(87, 61);
        colorPickerPatternColor.Name = "colorPickerPatternColor";
        colorPickerPatternColor.Size = new System.Drawing.Size(162, 21);
        colorPickerPatternColor.TabIndex = 4;
        colorPickerPatternColor.Text = "colorPickerPatternColor";
        labelColor.Anchor = System.Windows.Forms.AnchorStyles.Left;
        labelColor.AutoSize = true;
        labelColor.Location = new System.Drawing.Point(3, 33);
        labelColor.Name = "labelColor";
        labelColor.Size = new System.Drawing.Size(34, 13);
        labelColor.TabIndex = 1;
        labelColor.Text = "&Color:";
        tableLayoutPanelFillOptionsPattern.SetColumnSpan(lineLabelPatternOptions, 4);
        lineLabelPatternOptions.Dock = System.Windows.Forms.DockStyle.Top;
        lineLabelPatternOptions.Location = new System.Drawing.Point(3, 3);
        lineLabelPatternOptions.Name = "lineLabelPatternOptions";
        lineLabelPatternOptions.Size = new System.Drawing.Size(254, 15);
        lineLabelPatternOptions.TabIndex = 0;
        lineLabelPatternOptions.Text = "Fill options";
        colorPickerColor.Dock = System.Windows.Forms.DockStyle.Fill;
        colorPickerColor.Location = new System.Drawing.Point(87, 29);
        colorPickerColor.Name = "colorPickerColor";
        colorPickerColor.Size = new System.Drawing.Size(162, 21);
        colorPickerColor.TabIndex = 2;
        colorPickerColor.Text = "colorPickerSolid";
        labelPatternColor.Anchor = System.Windows.Forms.AnchorStyles.Left;
        labelPatternColor.AutoSize = true;
        labelPatternColor.Location = new System.Drawing.Point(3, 65);
        labelPatternColor.Name = "labelPatternColor";
        labelPatternColor.Size = new System.Drawing.Size(70, 13);
        labelPatternColor.TabIndex = 3;
        labelPatternColor.Text = "&Pattern color:";
        labelPattern.Anchor = System.Windows.Forms.AnchorStyles.Left;
        labelPattern.AutoSize = true;
        labelPattern.Location = new System.Drawing.Point(3, 97);
        labelPattern.Name = "labelPattern";
        labelPattern.Size = new System.Drawing.Size(44, 13);
        labelPattern.TabIndex = 5;
        labelPattern.Text = "&Pattern:";
        base.AutoScaleDimensions = new System.Drawing.SizeF(6f, 13f);
        base.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        base.Controls.Add(tableLayoutPanelMain);
        base.Name = "PanelInterior";
        base.Size = new System.Drawing.Size(680, 480);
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
        ((System.ComponentModel.ISupportInitialize)numericUpDownGradientStopPosition).EndInit();
        tableLayoutPanelGradientStopButtons.ResumeLayout(false);
        tableLayoutPanelFillOptionsPattern.ResumeLayout(false);
        tableLayoutPanelFillOptionsPattern.PerformLayout();
        ResumeLayout(false);
    }
}
