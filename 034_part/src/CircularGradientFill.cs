/*
 * Creates circular path-gradient fills. The nested builder gives its base factory one static unit
 * ellipse as the shape path, and wraps each brush in a CircularGradientFill that carries the
 * factory's fill context. That fill pads its bounds toward their diagonal.
 */
using System;
using System.Drawing.Drawing2D;
using System.Runtime.CompilerServices;
using SpreadsheetGear.Shapes;

internal class CircularGradientFill : GradientFillBase
{
	private CircularGradientFill(PathGradientBrush brush, FillContext context) : base(brush, context)
	{
	}

	protected override ShapeBounds ApplyRadialOffset(ShapeBounds bounds)
	{
		// A 3 by 4 box has a diagonal of 5, so the next line grows it by 1 across and 0.5 down.
		float diagonal = (float)Math.Sqrt((double)(bounds.GetWidth() * bounds.GetWidth() + bounds.GetHeight() * bounds.GetHeight()));
		bounds.Inflate((diagonal - bounds.GetWidth()) / 2f, (diagonal - bounds.GetHeight()) / 2f);
		return bounds;
	}

	internal class CircularFillBuilder : GradientFillBase.GradientFillFactory
	{
		static CircularFillBuilder()
		{
			// Built once, so every builder returns this same path.
			CircularGradientFill.CircularFillBuilder.ellipsePath = new GraphicsPath();
			CircularGradientFill.CircularFillBuilder.ellipsePath.AddEllipse(-0.5f, -0.5f, 1f, 1f);
		}

		internal CircularFillBuilder(IFillFormat fillFormat, bool flag, FillFormatting.FillOptions options) : base(fillFormat, flag, options)
		{
		}

		[SpecialName]
		protected override GraphicsPath GetShapePath()
		{
			return CircularGradientFill.CircularFillBuilder.ellipsePath;
		}

		protected override BrushFillBase CreateBrushWrapper(PathGradientBrush brush)
		{
			return new CircularGradientFill(brush, base.GetFillContext());
		}

		private static GraphicsPath ellipsePath;
	}
}
