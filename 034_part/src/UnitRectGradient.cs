using System.Drawing;
using System.Drawing.Drawing2D;
using SpreadsheetGear.Shapes;

/// <summary>
/// Wraps a path gradient brush built over a fixed unit square, so the gradient is laid out in unit
/// space rather than shape space.
/// </summary>
internal class UnitRectGradient : GradientBrushBase
{
  /// <summary>
  /// Constructor for gradient brush defined by PathGradientBrush.
  /// </summary>
  /// <param name="brush">The PathGradientBrush used to draw this segment.</param>
  private UnitRectGradient(PathGradientBrush brush, GradientSettings fill_direction) : base(brush, fill_direction)
  {
  }

  /// <summary>
  /// Gradient fill over a unit square centred on the origin.
  /// </summary>
  internal class UnitRectGradientFill : GradientBrushBase.GradientFillBase
  {
    static UnitRectGradientFill()
    {
      // One outline path is created once per type and shared by every fill instance.
      cq = new GraphicsPath();
      // Corners at -0.5 and 0.5 give a 1 by 1 square whose centre is the origin.
      cq.AddRectangle(new RectangleF(-0.5f, -0.5f, 1, 1));
    }

    internal UnitRectGradientFill(IFillFormat fillFormat, bool flag, ᣔ.PathFactory factory)
      : base(fillFormat, flag, factory)
    {
    }

    internal UnitRectGradientFill(FillStop[] segments, GradientSettings fill_direction, ᣔ.PathFactory scale_method)
      : base(segments, fill_direction, scale_method)
    {
    }

    protected override GraphicsPath GetOutlinePath()
    {
      // Returns the shared static path, so callers must not modify or dispose it.
      return cq;
    }

    protected override FillResult WrapBrush(PathGradientBrush brush)
    {
      return new UnitRectGradient(brush, base.ᜅ());
    }
  }
}
