/*
 * Draws a gradient fill inside an outline taken from a shape source, wrapping each resulting
 * PathGradientBrush in a ConfiguredGradient. The nested fill builds its outline once in the
 * constructor and returns that same path as the outline.
 */
using System.Drawing.Drawing2D;
using SpreadsheetGear.Shapes;

internal class ConfiguredGradient : GradientBrushBase
{

  /// <summary>
  /// Constructor for gradient brush defined by PathGradientBrush.
  /// </summary>
  /// <param name="brush">The PathGradientBrush used to draw this segment.</param>
  private ConfiguredGradient(PathGradientBrush brush, GradientSettings fill_direction)
    : base(brush, fill_direction)
  {
  }

  internal class ConfiguredGradientFill : GradientBrushBase.GradientFillBase
  {
    internal ConfiguredGradientFill(ShapeSource source, IFillFormat fillFormat, bool flag, ᣔ.PathFactory factory)
      : base(fillFormat, flag, factory)
    {
      PathDescriptor descriptor = factory.ᜀ(source);
      // Stored in cr so GetOutlinePath returns this instance's path.
      cr = PathBuilder.ᜀ(descriptor);
    }

    internal override bool IsCustomShape()
    {
      return false;
    }

    protected override GraphicsPath GetOutlinePath()
    {
      return cr;
    }

    protected override FillResult WrapBrush(PathGradientBrush brush)
    {
      // Passes the fixed ᜆ setting for every brush.
      return new ConfiguredGradient(brush, GradientSettings.ᜆ);
    }
  }
}
