/*
 * Works out a chart frame from the Layout() measurements and passes it to Output() as a fixed
 * order of SetRegion calls, then one SetPlotArea call. The showSurface, showValues and
 * showPlotArea switches decide which regions get real extents and which get zeros. Flag setting
 * runs only when Output() reports the flag pair, and both async render overrides just return a
 * completed false result.
 */
using System.Threading.Tasks;

internal abstract class RendererBase : ViewRenderer
{
    internal RendererBase(ViewEditor editor) : base(editor)
    {
    }

    internal override void RenderFrame(double scale, int offset, int extent, bool showPlotArea, bool showValues, bool showSurface)
    {
        int chartWidth = Layout().GetChartWidth();
        int chartHeight = Layout().GetChartHeight();
        int xValueAreaBottom = Layout().GetValueAreaBottom();
        int valueAreaLeft = Layout().GetValueAreaLeft();
        int valueAreaHeight = Layout().GetValueAreaHeight();
        int valueAreaWidth = Layout().GetValueAreaWidth();
        Output().SetRegion(false, true, false, false, 0, 0, 0, 0, 0, 0);
        Output().SetRegion(false, false, false, false, 0, 0, 0, 0, 0, 0);
        if (showSurface)
        {
            int h = xValueAreaBottom;
            int w = chartHeight;
            int by = offset;
            int dx = valueAreaWidth;
            Output().SetRegion(true, true, true, false, h, h, w, w, by, dx);
        }
        else
            Output().SetRegion(true, true, false, false, 0, 0, 0, 0, 0, 0);

        // The plot area's vertical position comes from valuesBottom. It starts at the value-area
        // bottom and is shifted down by offset when the surface is shown. If both values and plot
        // area are shown, it is replaced by the scaled top below.
        int valuesBottom = xValueAreaBottom;
        if (showSurface)
            valuesBottom += offset;

        if (showValues)
        {
            int valueAreaTop;
            if (showPlotArea)
            {
                // The scaled height truncates toward zero, so scale 0.5 with height 201 gives 100.
                valueAreaTop = (int)(scale * valueAreaHeight);
                valuesBottom = valueAreaTop;
            }
            else
                valueAreaTop = chartWidth;

            int x = valueAreaLeft;
            // This is the distance from the top edge to the bottom, so a bottom of 300 and a top
            // of 100 give 200.
            int y = xValueAreaBottom - valueAreaTop;
            int valueAreaHeight2 = extent;
            Output().SetRegion(true, false, true, false, valueAreaTop, valueAreaTop, x, x, y, valueAreaHeight2);
        }
        else
        {
            Output().SetRegion(true, false, false, false, 0, 0, 0, 0, 0, 0);
        }
        if (showPlotArea)
        {
            int y = valueAreaLeft;
            // For example, valuesBottom 100 with chartWidth 40 gives 60.
            int y2 = valuesBottom - chartWidth;
            int valueAreaHeight2 = extent;
            Output().SetPlotArea(true, chartWidth, y, y2, valueAreaHeight2);
        }
        else
        {
            Output().SetPlotArea(false, 0, 0, 0, 0);
        }
    }

    internal override void ApplyFlags(bool first, bool second)
    {
        // SetFlags is skipped entirely when HasFlags is false for this pair.
        if (Output().HasFlags(first, second))
        {
            Output().SetFlags(first, second, 0, 9, 1, 10, 0);
        }
    }

    internal override Task<bool> RenderAsync(IViewContext context, bool includeSelection, ViewRenderer.RenderKind kind, bool forPrint, int pageIndex, bool highQuality)
    {
        // No drawing happens here, and callers get an already completed false.
        return AwaitExtensions.FromResult(false);
    }

    internal override Task<bool> RenderAsyncWithOptions(IViewContext context, bool includeSelection, bool includeHeaders, ViewRenderer.RenderKind kind, bool forPrint, int pageIndex, bool highQuality, bool final)
    {
        return AwaitExtensions.FromResult(false);
    }
}
