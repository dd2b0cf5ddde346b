/*
 * Renders and hit-tests a chart shape over a cell range, handing drawing, arranging and state to a
 * RenderHelper that the constructor creates and Release disposes. The IChartHolder members expose
 * the owner's chart and, only when the current session contains it, its cached layout.
 */
using System;
using SpreadsheetGear.Charts;
using SpreadsheetGear.Shapes;

internal class ChartShapeRenderer : RangePair, IChartHolder
{
    private RenderHelper helper;

    internal ChartShapeRenderer(RangePair.RendererOptions options) : base(options)
    {
        this.helper = new RenderHelper(this);
    }

    internal IChart Layout()
    {
        return this.GetChartOwner().Chart;
    }

    internal RenderHelper GetChartHelper()
    {
        return this.helper;
    }

    /// <summary>
    /// Yields null when there is no session or the session lacks this chart, so callers must handle
    /// a missing layout.
    /// </summary>
    internal ChartLayoutModel.LayoutInfo ResolveSeriesBounds()
    {
        ChartSession session = this.GetSession();
        if ((session != null) && session.Contains(this.Layout()))
        {
            return session.GetLayoutCache().GetLayout();
        }
        return null;
    }

    internal override bool HitTest(ChartAccessor accessor, int x, int y)
    {
        // The margin is the larger of a scaled 75 and half the line width; with a scaled value of
        // 10 and a 30-wide line it is 15.
        int tolerance = Math.Max(accessor.ScaleValue(75), this.GetLineWidth() / 2);
        CellRange bounds = this.GetBounds();
        bounds.Inflate(tolerance, tolerance);
        return bounds.Contains(x, y);
    }

    internal override void OnShapeAttached(IShape shape)
    {
        base.OnShapeAttached(shape);
        this.GetState().Apply(Options.All);
    }

    internal override void ApplyState(Options options)
    {
        this.GetState().Apply(options);
    }

    internal override void Render(DrawContext context)
    {
        this.helper.Render(context);
        this.SetBorderThickness(context.GetScale().ToPixels(this.GetChartHelper().GetChartArea().Format.Line.Weight));
    }

    internal override void ArrangeContent(CellRange range)
    {
        base.ArrangeContent(range);
        this.helper.Arrange(range.GetWidth(), range.GetHeight());
    }

    private HelperState GetState()
    {
        return this.helper.GetState();
    }

    IChart IChartHolder.Chart()
    {
        return this.Layout();
    }

    ChartLayoutModel.LayoutInfo IChartHolder.Layout()
    {
        return this.ResolveSeriesBounds();
    }

    internal override void Release()
    {
        // The null check makes a repeated Release skip disposal, so the helper is disposed only
        // once.
        if (this.helper != null)
        {
            this.helper.Dispose();
            this.helper = null;
        }
        base.Release();
    }
}
