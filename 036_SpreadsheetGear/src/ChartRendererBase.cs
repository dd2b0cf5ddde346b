using SpreadsheetGear.Charts;

internal abstract class ChartRendererBase : IChartElement
{
	private IChart chart;

	internal abstract Canvas2 OpenData(ChartSource A_0);

	internal ChartRendererBase(IChart A_0)
	{
		this.chart = A_0;
	}

	internal void Draw(ChartSource A_0)
	{
		PlotArea2.PlotBounds bounds = this.GetPlotArea().GetPlotBounds();
		ChartDrawer drawer = new ChartDrawer(this);
		drawer.GetSettings().SetMode(DrawMode.Image);
		// The canvas from OpenData is disposed when drawing ends, even if drawing throws.
		using (Canvas2 canvas = this.OpenData(A_0))
		{
			// Plot bounds are converted to pixels through the source, so width and height follow
			// its scale.
			int width = A_0.ToPixelsX(bounds.GetWidth());
			int height = A_0.ToPixelsY(bounds.GetHeight());
			drawer.SetSize(width, height);
			drawer.Draw(canvas);
		}
	}

	private PlotArea2 GetPlotArea()
	{
		// The chart passed to the constructor must be a PlotArea2, or this cast throws.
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
