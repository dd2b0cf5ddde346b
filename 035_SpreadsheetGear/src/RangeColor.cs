/// <summary>
/// Reads and writes one colour across the shapes of an IShapeWriter. The nested flag picks which
/// format object is used, and fill picks which of two colour slots is touched. Reads take only the
/// first shape's format, while writes and the uniformity check pass over the shapes through
/// PropertySet.gy's helpers.
/// </summary>
internal class RangeColor : ᝡ {
    private readonly IShapeWriter shapes;
    private readonly bool nested;
    private readonly bool fill;
    internal RangeColor(IShapeWriter shapes, bool nested, bool fill) {
        this.shapes = shapes;
        this.nested = nested;
        this.fill = fill;
    }
    /// <summary>
    /// With nested set, the format comes from dfx().ᜂ() instead of ᜱ().
    /// </summary>
    private kx Format(PropertySet.gy shape) {
        if (!nested) {
            return shape.ᜱ();
        }
        return shape.dfx().ᜂ();
    }
    private kx Format(int index) {
        return this.Format(shapes.ᜀ(index));
    }
    public ie Color {
        get {
            if (!this.fill) {
                return this.Format(0).ᜈ();
            }
            return this.Format(0).ᜉ();
        }
        set {
            if (this.fill) {
                this.Apply(format => format.ᜂ(value));
                return;
            }
            this.Apply(format => format.ᜁ(value));
        }
    }
    public bool HasUniformColor {
        get {
            // Every shape is compared against the first shape's colour.
            ie color = Color;
            if (!this.fill) {
                return this.All(format => color.Equals(format.ᜈ()));
            }
            return this.All(format => color.Equals(format.ᜉ()));
        }
    }
    private bool All(System.Predicate<kx> match) {
        return PropertySet.gy.ᜀ(shapes, nested, match);
    }
    private void Apply(System.Action<kx> action) {
        PropertySet.gy.ᜀ(shapes, nested, action);
    }
}
