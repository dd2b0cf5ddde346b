/// <summary>
/// A renderer that draws nothing and reports no hit for any point.
/// </summary>
internal class NullChartRenderer : RangePair
{
    internal NullChartRenderer(RangePair.RendererOptions options) : base(options)
    {
    }

    internal override bool HitTest(ChartAccessor accessor, int x, int y)
    {
        return false;
    }

    internal override void Render(DrawContext context)
    {
    }
}
