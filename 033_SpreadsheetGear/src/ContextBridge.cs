/*
 * Forwards scroll and enable requests to a ChartDrawer, which it reaches by walking from the
 * stored workbook application to its ChartContext, then the PartBuilder, then the drawer. The
 * chain is walked again on every call, and only the application reference is kept. Results from
 * the drawer's scroll operations are converted through ActionHelper before being returned.
 */
using SpreadsheetGear;
using SpreadsheetGear.Advanced.Cells;
using SpreadsheetGear.Shapes;
using SpreadsheetGear.Drawing;
using SpreadsheetGear.Collections;
using SpreadsheetGear.Formatting;

internal class ContextBridge
{
    /// <summary>
    /// Set once by the constructor; every lookup chain starts from this reference.
    /// </summary>
    private IWorkbookApplication application;
	internal ContextBridge(IWorkbookApplication workbookApplication)
	{
		application = workbookApplication;
	}

    internal bool CanScroll()
	{
		return this.GetChartDrawer().CanScroll();
	}

    internal bool IsSuspended()
	{
		return this.GetChartDrawer().IsSuspended();
	}

    internal bool IsEnabled()
	{
		return this.GetChartDrawer().IsEnabled();
	}

    internal void SetEnabled(bool enabled)
	{
		this.GetChartDrawer().SetEnabled(enabled);
	}

    /// <summary>
    /// No drawer is cached, so a new chart context or part builder on the application takes effect
    /// on the next call.
    /// </summary>
    internal ChartDrawer GetChartDrawer() {
	    return this.GetPartBuilder().GetChartDrawer();
	}

    internal PartBuilder GetPartBuilder() {
	    return this.GetChartContext().GetPartBuilder();
	}

    internal ChartContext GetChartContext() {
	    return this.GetApplication().GetChartContext();
	}

    internal IWorkbookApplication GetApplication()
	{
		return application;
	}

    internal void ScrollIfNeeded()
	{
		this.GetChartDrawer().ScrollIfNeeded();
	}

    internal ActionResult BeginScroll(Context context, object state, Handler handler, bool horizontal, bool force)
	{
		// The drawer's raw result is converted to an ActionResult by ActionHelper.
		return ActionHelper.ToActionResult(this.GetChartDrawer().BeginScroll(context, state, handler, horizontal, force));
	}

    internal void Invalidate()
	{
	}

    internal void SetScrollInfo(double position, int minimum, int maximum, bool horizontal, bool visible, bool enabled)
	{
		this.GetChartDrawer().SetScrollInfo(position, minimum, maximum, horizontal, visible, enabled);
	}

    internal ClipboardResult<bool> ScrollToAsync(Context context, bool horizontal, ChartDrawer.ScrollKind kind, bool byPage, int amount)
	{
		// The final argument passed to the drawer is always true; the drawer's result is converted
		// to a ClipboardResult of bool.
		return ActionHelper.ToClipboardResult<bool>(this.GetChartDrawer().ScrollToAsync(context, horizontal, kind, byPage, amount, true));
	}
}
