/*
 * Describes a cell fill (pattern, fore color, back color and an optional effect) set once by the
 * constructors, and compares fills by value: IsSameAs checks colors by ARGB and defers to the
 * effect's own comparison, while GetHashCode mixes the same fields.
 */
using CellFormat2;
using SpreadsheetGear;

internal class FillStyle
{
    #region Member Variables

    private Pattern pattern;
    private Color foreColor;
    private Color backColor;
    private FillEffect effect;

    #endregion
    #region Constructors

    /// <summary>
    /// Shorthand for a solid fill in one color, with Colors.Empty as back color and no effect.
    /// </summary>
    internal FillStyle(Color color)
        :
        this(Pattern.Solid, color, Colors.Empty, null)
    { }

    internal FillStyle(Pattern pattern, Color foreColor, Color backColor, FillEffect effect)
    {
        Initialize(pattern, foreColor, backColor, effect);
    }

    #endregion

    #region Methods

    public override int GetHashCode()
    {
        // Colors are hashed by ARGB value, matching how IsSameAs compares them.
        int num = HashCombiner.Combine((int)pattern, foreColor.ToArgb(), backColor.ToArgb());
        if (effect != null)
        {
            // The effect's hash is added only when an effect is present; with no effect, the hash
            // rests on pattern and colors alone.
            num += HashCombiner.Combine(effect.GetHashCode());
        }
        return num;
    }

    internal Color GetForeColor()
    {
        return foreColor;
    }

    internal FillEffect GetEffect()
    {
        return effect;
    }

    internal Pattern GetPattern()
    {
        return pattern;
    }

    internal Color GetBackColor()
    {
        return backColor;
    }

    internal bool IsSameAs(FillStyle other)
    {
        // A null effect matches only another null effect; otherwise the effect's own IsSameAs
        // decides. The other fill must not be null.
        return pattern == other.pattern && foreColor.ToArgb() == other.foreColor.ToArgb() && backColor.ToArgb() == other.backColor.ToArgb() && (effect == null ? other.effect == null : effect.IsSameAs(other.effect));
    }

    private void Initialize(Pattern pattern, Color foreColor, Color backColor, FillEffect effect)
    {
        this.pattern = pattern;
        this.foreColor = foreColor;
        this.backColor = backColor;
        this.effect = effect;
    }

    #endregion
}
