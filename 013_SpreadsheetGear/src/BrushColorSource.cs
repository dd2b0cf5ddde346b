/*
 * Wraps a WPF brush as a color source; the spreadsheet color is converted from that brush anew on
 * each request.
 */
using System.Runtime.CompilerServices;
using System.Windows.Media;
using Color = SpreadsheetGear.Color;

internal class BrushColorSource : ColorSourceBase
{
	private readonly Brush brush;

	internal BrushColorSource(Brush value)
	{
		this.brush = value;
	}

	[SpecialName]
	internal override Brush GetBrush()
	{
		return this.brush;
	}

	[SpecialName]
	internal override Color GetColor()
	{
		return ColorConverter.ToColor(this.GetBrush());
	}
}
