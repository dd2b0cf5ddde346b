/// <summary>
/// Checks whether every shape in an IShapeWriter agrees on one property, and writes one property
/// value to every shape. Checks compare each shape with the first and stop at the first difference,
/// so a single shape counts as agreeing.
/// </summary>
internal class RangeHelpers {
    internal static bool AllShareValue(IShapeWriter shapes, PropertySet.PropertyId id) {
        int count = shapes.Count;
        if (count == 1) {
            return true;
        }
        int first = shapes.ᜀ(0).ᜁ(id).ᜈ();
        for (int i = 1; i < count; i++) {
            if (shapes.ᜀ(i).ᜁ(id).ᜈ() != first) {
                return false;
            }
        }
        return true;
    }
    internal static bool AllShareFlag(IShapeWriter shapes, PropertySet.PropertyId id, uint mask, uint value) {
        int count = shapes.Count;
        if (count == 1) {
            return true;
        }
        // Agreement here means the same boolean result from ᜀ(id, mask, value), so shapes agree if
        // every test is true or every test is false.
        bool first = shapes.ᜀ(0).ᜀ(id, mask, value);
        for (int i = 1; i < count; i++) {
            if (shapes.ᜀ(i).ᜀ(id, mask, value) != first) {
                return false;
            }
        }
        return true;
    }
    internal static void ApplyToAll(IShapeWriter shapes, PropertySet.PropertyId id, uint mask, bool value, ᝤ change) {
        int count = shapes.Count;
        for (int i = 0; i < count; i++) {
            PropertySet.gy shape = shapes.ᜀ(i);
            shape.ᜀ(id, mask, value);
            // Each shape gets change through ᜂ right after its own value is set, one shape at a
            // time.
            shape.ᜂ(change);
        }
    }
    internal static void ApplyToAll(IShapeWriter shapes, PropertySet.PropertyId id, uint value, ᝤ change) {
        int count = shapes.Count;
        for (int i = 0; i < count; i++) {
            PropertySet.gy shape = shapes.ᜀ(i);
            shape.ᜀ(id, value);
            shape.ᜂ(change);
        }
    }
}
