/// <summary>
/// Holds a color and a float position as a mutable value; equality and hashing both use the two
/// fields, so stops match only when color and position both do.
/// </summary>
internal struct ColorStop
{
    private SpreadsheetGear.Color color;
    private float position;

    internal ColorStop(SpreadsheetGear.Color color, float position)
    {
        this.color = color;
        this.position = position;
    }

    internal SpreadsheetGear.Color GetColor()
    {
        return color;
    }

    /// <summary>
    /// As this is a struct, calling it on a copy, such as one read from a collection, leaves the
    /// original unchanged.
    /// </summary>
    internal void SetColor(SpreadsheetGear.Color value)
    {
        color = value;
    }

    internal float GetPosition()
    {
        return position;
    }

    internal void SetPosition(float value)
    {
        position = value;
    }

    public override bool Equals(object obj)
    {
        return obj is ColorStop && this == (ColorStop)obj;
    }

    public override int GetHashCode()
    {
        // Equal stops have equal fields, so XORing the two field hashes gives them equal hashes.
        return this.GetColor().GetHashCode() ^ this.GetPosition().GetHashCode();
    }

    public static bool operator ==(ColorStop left, ColorStop right)
    {
        // Positions compare with float ==, so a stop with a NaN position never equals itself.
        return left.GetColor() == right.GetColor() && left.GetPosition() == right.GetPosition();
    }

    public static bool operator !=(ColorStop left, ColorStop right)
    {
        return !(left == right);
    }
}
