/*
 * Wraps a spreadsheet color as a color source, building one solid WPF brush from it at
 * construction and returning that same brush on every request.
 */
using System.Runtime.CompilerServices;
using System.Windows.Media;
using Color = SpreadsheetGear.Color;

internal class ColorBrushSource : ColorSourceBase
{
	private readonly Color color;

	private readonly Brush brush;

	internal ColorBrushSource(Color value)
	{
		this.color = value;
		this.brush = new SolidColorBrush(ColorConverter.ToColor(value));
	}

	[SpecialName]
	internal override Brush GetBrush()
	{
		return this.brush;
	}

	[SpecialName]
	internal override Color GetColor()
	{
		return this.color;
	}

	internal override bool IsMatchingBrush(Brush other)
	{
		SolidColorBrush solidColorBrush = other as SolidColorBrush;
		// A null or non-solid brush returns false before any color comparison.
		return solidColorBrush != null && ColorConverter.AreEqual(solidColorBrush.Color, this.GetColor());
	}
}
