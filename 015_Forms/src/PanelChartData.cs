/*
 * Binds the chart-data panel's controls to the current chart. LoadOptions copies the chart's
 * blank-cell and visible-cells settings into the controls, or falls back to defaults when no chart
 * is available. User edits reach SetProperty through the two event handlers. HandleControlChanged
 * then turns each edit into one of two commands: one sets the source range and series orientation,
 * the other sets blank-cell display and visible-only plotting. ValidateInput accepts the range
 * text only when it evaluates to a range on the chart's sheet.
 */
using System;
using System.Windows.Forms;
using SG = SpreadsheetGear;
using SGC = SpreadsheetGear.Commands;
using SGCH = SpreadsheetGear.Charts;

internal partial class PanelChartData : PanelBase
{
    /// <summary>
    /// Tracks edits to textBoxFormula so that a formula change is acted on only after it has been
    /// committed.
    /// </summary>
    AppliesToEditor _textBoxController;

    public PanelChartData() : this(null)
    {
    }

    internal PanelChartData(ParentHost propertyView) : base(propertyView)
    {
        // Must run first, because the controller below needs textBoxFormula to exist already.
        this.InitializeComponent();
        this._textBoxController = this.CreateTextBoxController(this.textBoxFormula, true);
        this._textBoxController.SelectionMode(true);
    }

    internal override void UpdateEnabledState()
    {
        // Disables the whole panel, with every child control, whenever the controller reports the
        // chart as not valid.
        this.Enabled = this.ChartController.ChartValid;
    }

    internal override void LoadOptions()
    {
        SGCH.DisplayBlanksAs displayBlanksAs;
        bool plotVisibleOnly;
        bool clearFormula;
        if (HasChart)
        {
            displayBlanksAs = Chart.DisplayBlanksAs;
            plotVisibleOnly = Chart.PlotVisibleOnly;
            clearFormula = false;
        }
        else
        {
            // With no chart, the controls show Zero, unchecked and an empty formula.
            displayBlanksAs = SGCH.DisplayBlanksAs.Zero;
            plotVisibleOnly = false;
            clearFormula = true;
        }

        // A value outside these three cases leaves the radio buttons as they were.
        switch (displayBlanksAs)
        {
            case SGCH.DisplayBlanksAs.Interpolated: this.radioButtonDispBlanksInterpolated.Checked = true; break;
            case SGCH.DisplayBlanksAs.NotPlotted: this.radioButtonDispBlanksNotPlotted.Checked = true; break;
            case SGCH.DisplayBlanksAs.Zero: this.radioButtonDispBlanksZero.Checked = true; break;
        }
        this.checkBoxPlotVisibleOnly.Checked = plotVisibleOnly;
        if (clearFormula)
            this.textBoxFormula.Text = "";
        // Clears the committed flag after loading, so the loaded text is not later taken for a
        // user edit.
        this._textBoxController.ResetHasCommittedModification();
    }

    internal override void HandleControlChanged(object sender)
    {
        if (sender == this.textBoxFormula || sender == this.radioButtonPlotByRows || sender == this.radioButtonPlotByColumns)
        {
            // A plot-by change commits any pending typing first, so the command below reads the
            // formula text the user sees.
            if (sender != this.textBoxFormula)
                this._textBoxController.CommitModifications();
            // A text box change is sent only when it holds a committed modification; a plot-by
            // change is always sent so the orientation takes effect.
            if (sender != this.textBoxFormula || this._textBoxController.HasCommittedModifications())
            {
                string formula = this.textBoxFormula.Text;
                SG.IRange sourceData = this.EvaluateRange(formula);
                // Columns is used whenever Rows is not checked.
                SGCH.RowCol plotBy = this.radioButtonPlotByRows.Checked ? SGCH.RowCol.Rows : SGCH.RowCol.Columns;
                AxisCommands.SetChartDataCommand command = new AxisCommands.SetChartDataCommand(this.Chart, sourceData, plotBy);
                base.Execute(command);
            }
        }
        else if (sender == this.radioButtonDispBlanksInterpolated || sender == this.radioButtonDispBlanksNotPlotted 
            || sender == this.radioButtonDispBlanksZero || sender == this.checkBoxPlotVisibleOnly)
        {
            SGCH.DisplayBlanksAs displayBlanksAs;
            // The checks run in priority order, and Zero is the result when neither of the first
            // two is checked.
            if (this.radioButtonDispBlanksInterpolated.Checked)
                displayBlanksAs = SGCH.DisplayBlanksAs.Interpolated;
            else if (this.radioButtonDispBlanksNotPlotted.Checked)
                displayBlanksAs = SGCH.DisplayBlanksAs.NotPlotted;
            else 
                displayBlanksAs = SGCH.DisplayBlanksAs.Zero;
            bool plotVisibleOnly = this.checkBoxPlotVisibleOnly.Checked;
            AxisCommands.SetDisplayBlanksCommand command = new AxisCommands.SetDisplayBlanksCommand(this.Chart, displayBlanksAs, plotVisibleOnly);
            base.Execute(command);
        }
    }

    internal override bool ValidateInput(object sender)
    {
        bool valid = true;
        try
        {
            // A sender that is not a TextBox gives null here, so the next line throws and the
            // catch returns false.
            TextBox textBox = sender as TextBox;
            string text = textBox.Text;
            if (textBox == this.textBoxFormula)
            {
                // Without a chart, any formula text counts as valid.
                if (HasChart)
                {
                    // Empty text is rejected before it is evaluated, and a null or throwing
                    // evaluation makes it invalid as well.
                    valid = this.textBoxFormula.TextLength > 0;
                    if (valid)
                        valid = (null != this.EvaluateRange(text));
                }
            }
        }
        catch (Exception)
        {
            valid = false;
        }
        return valid;
    }

    #region Private
    SGCH.IChart Chart
    {
        get { return this.ChartController.ITChart; }
    }

    bool HasChart
    {
        get { return (this.ChartController.IsChartAvailable); }
    }

    private SG.IRange EvaluateRange(string formula)
    {
        // Drops one leading equals sign, so "=A1:C4" is evaluated as "A1:C4" against the chart's
        // own sheet.
        if (formula.StartsWith("="))
            formula = formula.Remove(0, 1);
        return this.Chart.Sheet.EvaluateRange(formula);
    }

    void EventHandlerSetProperty(object sender, EventArgs e)
    {
        base.SetProperty(sender);
    }

    void EventHandlerSetProperty_CheckedChanged(object sender, EventArgs e)
    {
        // Switching a group raises CheckedChanged on both the old and the new button, and only the
        // newly checked one is forwarded. The check box uses the other handler because this cast
        // would fail for it.
        if (((RadioButton)sender).Checked)
            base.SetProperty(sender);
    }

    #region Dispose
    protected override void Dispose(bool disposing)
    {
        if (disposing)
        {
            if (null != components)
                components.Dispose();
        }
        base.Dispose(disposing);
    }
    #endregion // Dispose

    override internal string Title { get { return "Select or enter chart data options"; } }
    #endregion // Private
}
