/*
 * Wraps the shape from a context, read as a shape source, in an enabled builder.
 */
using SpreadsheetGear.Charts;

internal class ChartShapeFactory : ChartShapeFactoryBase
{
	internal ChartShapeFactory(IChart chart) : base(chart)
	{
	}

	internal override ShapeResult CreateChartShape(ShapeContext context)
	{
		ChartShapeBuilder builder = new ChartShapeBuilder();
		// A context that is not a ShapeSource becomes null here, so GetShape then throws.
		ShapeSource source = context as ShapeSource;
		builder.Initialize(source.GetShape(), context, false, false, false);
		builder.SetEnabled(true);
		return builder;
	}
}
