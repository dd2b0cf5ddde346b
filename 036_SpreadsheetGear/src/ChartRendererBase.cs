/*
 * Draws a chart's plot area as an image: the renderer wraps an IChart and gives ChartDrawer itself
 * as the chart element, while subclasses supply the canvas from a ChartSource.
 */
using SpreadsheetGear.Charts;

internal abstract class ChartRendererBase : IChartElement
{
	private IChart chart;

	internal abstract Canvas2 OpenData(ChartSource source);

	internal ChartRendererBase(IChart chart)
	{
		this.chart = chart;
	}

	internal void Draw(ChartSource source)
	{
		PlotArea2.PlotBounds bounds = this.GetPlotArea().GetPlotBounds();
		ChartDrawer drawer = new ChartDrawer(this);
		drawer.GetSettings().SetMode(DrawMode.Image);
		// The canvas is disposed once drawing ends, even if Draw throws; the drawer size is the
		// plot bounds converted to pixels by the source.
		using (Canvas2 canvas = this.OpenData(source))
		{
			int width = source.ToPixelsX(bounds.GetWidth());
			int height = source.ToPixelsY(bounds.GetHeight());
			drawer.SetSize(width, height);
			drawer.Draw(canvas);
		}
	}

	private PlotArea2 GetPlotArea()
	{
		// The chart must be a PlotArea2, or this cast throws.
		return (PlotArea2) this.chart;
	}

	IChart IChartElement.GetChart()
	{
		return this.chart;
	}

	PlotArea2.PlotFormat IChartElement.GetPlotFormat()
	{
		return null;
	}
}
