/*
 * Handles keyboard input for a chart item view hosted by a chart panel. ProcessEditKeyAsync sends
 * each key to a Try method, and that method's bool result becomes the key's handled flag. Each Try
 * method first lets the base class respond and acts only if the base did not handle the key.
 * Delete runs a clear-cell command on a validated range when the shape is a chart, Escape clears
 * the selection through the host panel, and Page Up/Down scroll the chart drawer. The host panel
 * is set at construction and supplies the plot area; the delete and selection paths do nothing
 * when that plot area is null.
 */
using SpreadsheetGear.Commands;

internal abstract class ItemViewBase : ChartRenderer
{
    #region Instance Fields

    /// <summary>
    /// Set once by the constructor and returned by Host; every plot-area lookup goes through it.
    /// </summary>
    private ChartPanelBase chartPanel;

    #endregion

    #region Constructors

    internal ItemViewBase(PickerOwner owner, ChartPanelBase chartPanel) : base(owner)
    {
        this.chartPanel = chartPanel;
    }

    #endregion

    #region Instance Properties

    internal ChartPanelBase Host()
    {
        return this.chartPanel;
    }


    internal override async ClipboardResult<bool> TryDeleteAsync(Context context, KeyInfo keyInfo)
    {
        bool handled = await ActionHelper.Configure<bool>(base.TryDeleteAsync(context, keyInfo));
        // Alt-modified keys, and views that disallow edit commands, fall back to the base result.
        if (handled || keyInfo.IsAltDown() || !this.GetView().AllowEditCommands)
        {
            return handled;
        }

        // C, V, X, Y and Z are also routed here by ProcessEditKeyAsync, but only Delete goes past
        // this check, so those keys report unhandled unless the base handled them.
        Key key = keyInfo.GetKey();
        if (key != Key.Delete)
        {
            return handled;
        }

        PlotAreaFormat plotArea = this.GetPlotArea(context);
        if (plotArea == null)
        {
            return handled;
        }

        ShapeKind kind = plotArea.GetChart().GetShape().GetKind();
        // Only a shape whose kind is Chart continues.
        if (kind == ShapeKind.None || kind != ShapeKind.Chart)
        {
            return handled;
        }

        CommandValidator validator = await ActionHelper.Configure<CommandValidator>(this.GetCommandValidatorAsync(context));
        if (!validator.IsValid())
        {
            return handled;
        }

        // The key counts as handled once the command has run, whatever its own result is.
        Command command = new ClearCommands.ClearCellCommand(validator.GetRange());
        await ActionHelper.Configure<bool>(this.ExecuteCommandAsync(context, command, true));
        handled = true;
        return handled;
    }

    internal override async ClipboardResult<bool> TryShowChartExplorerAsync(Context context, KeyInfo keyInfo)
    {
        bool handled = await ActionHelper.Configure<bool>(base.TryShowChartExplorerAsync(context, keyInfo));
        if (!handled)
        {
            Key key = keyInfo.GetKey();
            // Only Shift+F6 without Alt or Ctrl qualifies, and only when the view allows the
            // explorer and a command named "ChartExplorer" exists; this method marks the key
            // handled but runs nothing itself.
            if (key == Key.F6 && !keyInfo.IsAltDown() && !keyInfo.IsControlDown() && keyInfo.IsShiftDown() && this.GetView().AllowChartExplorer && this.FindCommand("ChartExplorer") != null)
            {
                handled = true;
            }
        }
        return handled;
    }

    #endregion
    #region Methods

    internal override async ActionResult ProcessEditKeyAsync(Context context, KeyInfo keyInfo)
    {
        // Every case below overwrites this flag, so this initial value never survives.
        keyInfo.SetHandled(true);
        switch (keyInfo.GetKey())
        {
            case Key.Escape:
                keyInfo.SetHandled(await ActionHelper.Configure<bool>(this.TryDefaultAsync(context, keyInfo)));
                break;

            case Key.PageUp:
            case Key.PageDown:
                keyInfo.SetHandled(await ActionHelper.Configure<bool>(this.TryPageAsync(context, keyInfo)));
                break;

            case Key.Left:
            case Key.Up:
            case Key.Right:
            case Key.Down:
                // Arrows are consumed only without Alt or Shift; Ctrl is not checked, so
                // Ctrl+arrow is also consumed.
                keyInfo.SetHandled(this.IsUnmodifiedKey(keyInfo));
                break;

            case Key.Delete:
            case Key.C:
            case Key.V:
            case Key.X:
            case Key.Y:
            case Key.Z:
                keyInfo.SetHandled(await ActionHelper.Configure<bool>(this.TryDeleteAsync(context, keyInfo)));
                break;

            case Key.F2:
            case Key.F3:
            case Key.F6:
            case Key.F9:
            case Key.F12:
                keyInfo.SetHandled(await ActionHelper.Configure<bool>(this.TryShowChartExplorerAsync(context, keyInfo)));
                break;

            default:
                keyInfo.SetHandled(false);
                break;
        }
    }

    internal override ActionResult HandleKeyUp(Context context, KeyUpArgs args)
    {
        return ActionHelper.Completed;
    }

    internal override ActionResult HandleKeyDown(Context context, KeyInfo keyInfo)
    {
        // Every key-down is marked handled and goes no further.
        keyInfo.SetHandled(true);
        return ActionHelper.Completed;
    }

    internal override async ClipboardResult<bool> TryPageAsync(Context context, KeyInfo keyInfo)
    {
        bool handled = await ActionHelper.Configure<bool>(base.TryPageAsync(context, keyInfo));
        if (handled)
        {
            return handled;
        }

        // Alt switches to horizontal scrolling. Page Down scrolls a page forward and Page Up a page
        // back. The key is handled whatever the scroll returns.
        bool vertical = !keyInfo.IsAltDown();
        bool pageDown = keyInfo.GetKey() == Key.PageDown;
        await ActionHelper.Configure<bool>(this.GetChartDrawer().ScrollAsync(context, vertical, pageDown ? ChartDrawer.ScrollKind.Forward : ChartDrawer.ScrollKind.Backward, true, 1));
        handled = true;
        return handled;
    }

    /// <summary>
    /// Ctrl is not checked, so Ctrl alone still counts as unmodified.
    /// </summary>
    private bool IsUnmodifiedKey(KeyInfo keyInfo)
    {
        if (keyInfo.IsAltDown() || keyInfo.IsShiftDown())
        {
            return false;
        }

        return true;
    }

    private async ClipboardResult<bool> TryDefaultAsync(Context context, KeyInfo keyInfo)
    {
        // Returns true even when there is no plot area and nothing is cleared, so Escape is always
        // consumed.
        await ActionHelper.ConfigureAction(this.ExecuteAsync(context, ExecuteMode.ClearSelection, ExecuteOptions.None));
        return true;
    }

    private async ActionResult ExecuteAsync(Context context, ExecuteMode mode, ExecuteOptions options)
    {
        PlotAreaFormat plotArea = this.GetPlotArea(context);
        if (plotArea == null)
        {
            return;
        }

        // The host executes first and updates after that, both with the same plot area.
        await ActionHelper.Configure<bool>(this.Host().ExecuteAsync(context, plotArea, 0, 0, mode, options, ExecuteFlags.Invalidate | ExecuteFlags.Update));
        await ActionHelper.Configure<bool>(this.Host().UpdateAsync(context, plotArea));
    }

    private PlotAreaFormat GetPlotArea(Context context)
    {
        return this.Host().GetPlotArea(context);
    }

    #endregion
}
