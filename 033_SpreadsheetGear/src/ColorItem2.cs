/*
 * Describes a fill as a pattern, a foreground color, a background color and an optional gradient,
 * and compares two fills by value. Equals and GetHashCode both look at the ARGB values of the
 * colors rather than at the Color values themselves. The gradient takes part only when one is
 * present.
 */
using SpreadsheetGear;

/// <summary>
/// A fill described by pattern, foreground and background colors and an optional gradient.
/// </summary>
internal class ColorItem2
{
	private Pattern pattern;
	private Color foreground;
	private Color background;
	private Fills.GradientData gradient;

	/// <summary>
	/// A single color becomes a solid fill with that color as foreground, an empty background and
	/// no gradient.
	/// </summary>
	internal ColorItem2(Color color) : this(Pattern.Solid, color, Colors.Empty, null)
	{
	}

	internal ColorItem2(Pattern pattern, Color foreground, Color background, Fills.GradientData gradient)
	{
		this.Init(pattern, foreground, background, gradient);
	}

	public override int GetHashCode()
	{
		int hash = HashOps.Combine((int)pattern, foreground.ToArgb(), background.ToArgb());
		if (gradient != null)
		{
			// The gradient's hash is added only when a gradient exists, so a fill without one
			// hashes the same as its three base values alone.
			hash += HashOps.Combine(gradient.GetHashCode());
		}
		return hash;
	}

	internal Color Foreground
	{
		get { return foreground; }
	}

	internal Fills.GradientData Gradient
	{
		get { return gradient; }
	}

	internal Pattern Pattern
	{
		get { return pattern; }
	}

	internal Color Background
	{
		get { return background; }
	}

	internal bool Equals(ColorItem2 other)
	{
		// A null gradient matches only another null gradient. Otherwise IsSameAs decides whether
		// the two gradients match.
		return pattern == other.pattern
			&& foreground.ToArgb() == other.foreground.ToArgb()
			&& background.ToArgb() == other.background.ToArgb()
			&& (gradient == null ? other.gradient == null : gradient.IsSameAs(other.gradient));
	}

	private void Init(Pattern pattern, Color foreground, Color background, Fills.GradientData gradient)
	{
		this.pattern = pattern;
		this.foreground = foreground;
		this.background = background;
		this.gradient = gradient;
	}
}
