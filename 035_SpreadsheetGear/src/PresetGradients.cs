/// <summary>
/// Holds a fixed table of gradient stop lists, one per preset, and converts between a preset and
/// its stops. GetStops looks up a preset's list and can build a mirrored copy that runs out to the
/// middle and back, optionally read in reverse. FindPreset goes the other way: it scans the tables
/// for one that matches a given list and falls back to Mixed. AllStops ties each enum value, by its
/// integer, to its table.
/// </summary>
internal static class PresetGradients {
    /// <summary>
    /// Builds one stop from a position in hm form and an int that goes straight into a new ie; hm.ᜁ
    /// turns the position into the form the kx.ll constructor takes.
    /// </summary>
    private static kx.ll Stop(PropertySet.hm position, int color) {
        return new kx.ll(PropertySet.hm.ᜁ(position), new ie(color));
    }
    /// <summary>
    /// With mirror set, builds a new array that squeezes the stops into the first half and repeats
    /// them backwards in the second half, so the result ends on the colour it starts with; reverse
    /// reads the table from its last stop.
    /// </summary>
    internal static kx.ll[] GetStops(SpreadsheetGear.Shapes.PresetGradientType type, bool reverse, bool mirror) {
        // Only enum integers that index AllStops are accepted, which is 0 through 23 for its 24
        // tables.
        if ((int)type < 0 || (int)type >= AllStops.Length) {
            throw new System.ArgumentException();
        }
        kx.ll[] stops = AllStops[(int)type];
        // The shared table entry itself is returned here, not a copy, so writing into it would
        // change the preset for every later caller.
        if (!mirror) {
            return stops;
        }
        // Counts runs of equal positions; a stop at the same position as its predecessor adds
        // nothing.
        int distinct = 1;
        for (int i = 1; i < stops.Length; i++) {
            if (stops[i].ᜁ() != stops[i - 1].ᜁ()) {
                distinct++;
            }
        }
        // The mirrored list shares its middle stop, so a three-stop table gives 3 * 2 - 1 = 5
        // entries.
        int total = distinct * 2 - 1;
        kx.ll[] result = new kx.ll[total];
        kx.ll previous = null;
        int count = 0;
        // Fills result[0..distinct-1], keeping only the first stop met in each run of equal
        // positions.
        for (int k = 0; k < stops.Length; k++) {
            kx.ll stop = stops[reverse ? stops.Length - 1 - k : k];
            if (previous == null || stop.ᜁ() != previous.ᜁ()) {
                // Reversed positions become 1 - p so the sequence still rises; halving puts them
                // in 0 to 0.5, e.g. Gradient14's 0, 0.5, 1 becomes 0, 0.25, 0.5.
                float position = reverse ? 1f - stop.ᜁ() : stop.ᜁ();
                result[count++] = new kx.ll(position / 2f, stop.ᜀ());
                previous = stop;
            }
        }
        // Reads the first half backwards from index distinct - 2, so the middle stop is not
        // doubled, and places each at 1 - p; for Gradient14, i = 3 copies result[1] to 0.75 and i
        // = 4 copies result[0] to 1, giving colours A, B, C, B, A.
        for (int i = distinct; i < total; i++) {
            kx.ll source = result[total - 1 - i];
            result[i] = new kx.ll(1f - source.ᜁ(), source.ᜀ());
        }
        return result;
    }
    internal static kx.ll[] GetStops(SpreadsheetGear.Shapes.PresetGradientType type) {
        return GetStops(type, false, false);
    }
    /// <summary>
    /// Tries each table in enum order with SameStop as the element test for ArrayCopy.ᜀ. The first
    /// table for which that call returns true wins, and the cast relies on table i sitting at enum
    /// value i.
    /// </summary>
    internal static SpreadsheetGear.Shapes.PresetGradientType FindPreset(System.Collections.Generic.IList<kx.ll> stops) {
        for (int i = 0; i < AllStops.Length; i++) {
            if (ArrayCopy.ᜀ<kx.ll>(AllStops[i], stops, SameStop)) {
                return (SpreadsheetGear.Shapes.PresetGradientType)i;
            }
        }
        return SpreadsheetGear.Shapes.PresetGradientType.Mixed;
    }
    /// <summary>
    /// Positions are compared after passing both through hm.ᜀ, the form the tables are built from,
    /// rather than as raw floats; colours must be Equal.
    /// </summary>
    private static bool SameStop(kx.ll first, kx.ll second) {
        return PropertySet.hm.ᜁ(PropertySet.hm.ᜀ(first.ᜁ()), PropertySet.hm.ᜀ(second.ᜁ())) && first.ᜀ().Equals(second.ᜀ());
    }
    /// <summary>
    /// Each table's positions rise from 0 to 1. Its place in AllStops, not its field name, decides
    /// which preset it is.
    /// </summary>
    private static readonly kx.ll[] Gradient0 = new kx.ll[] { Stop(PropertySet.hm.ᜀ(0f), 8541696), Stop(PropertySet.hm.ᜀ(0.13f), 16754688), Stop(PropertySet.hm.ᜀ(0.28f), 8541696), Stop(PropertySet.hm.ᜀ(0.43f), 16754688), Stop(PropertySet.hm.ᜀ(0.58f), 8541696), Stop(PropertySet.hm.ᜀ(0.72f), 16754688), Stop(PropertySet.hm.ᜀ(0.87f), 8541696), Stop(PropertySet.hm.ᜀ(1f), 16754688) };
    private static readonly kx.ll[] Gradient1 = new kx.ll[] { Stop(PropertySet.hm.ᜀ(0f), 13421823), Stop(PropertySet.hm.ᜀ(0.18f), 10079487), Stop(PropertySet.hm.ᜀ(0.36f), 10053375), Stop(PropertySet.hm.ᜀ(0.61f), 13408767), Stop(PropertySet.hm.ᜀ(0.82f), 10079487), Stop(PropertySet.hm.ᜀ(1f), 13421823) };
    private static readonly kx.ll[] Gradient2 = new kx.ll[] { Stop(PropertySet.hm.ᜀ(0f), 16777215), Stop(PropertySet.hm.ᜀ(0.16f), 2039583), Stop(PropertySet.hm.ᜀ(0.18f), 16777215), Stop(PropertySet.hm.ᜀ(0.42f), 6513507), Stop(PropertySet.hm.ᜀ(0.53f), 13619151), Stop(PropertySet.hm.ᜀ(0.66f), 13619151), Stop(PropertySet.hm.ᜀ(0.76f), 2039583), Stop(PropertySet.hm.ᜀ(0.79f), 16777215), Stop(PropertySet.hm.ᜀ(1f), 8355711) };
    private static readonly kx.ll[] Gradient3 = new kx.ll[] { Stop(PropertySet.hm.ᜀ(0f), 13355979), Stop(PropertySet.hm.ᜀ(0.13f), 6250335), Stop(PropertySet.hm.ᜀ(0.21f), 6250335), Stop(PropertySet.hm.ᜀ(0.63f), 16777215), Stop(PropertySet.hm.ᜀ(0.67f), 11711154), Stop(PropertySet.hm.ᜀ(0.69f), 2697513), Stop(PropertySet.hm.ᜀ(0.82f), 7829367), Stop(PropertySet.hm.ᜀ(1f), 15395562) };
    private static readonly kx.ll[] Gradient4 = new kx.ll[] { Stop(PropertySet.hm.ᜀ(0f), 6201087), Stop(PropertySet.hm.ᜀ(0.4f), 8766207), Stop(PropertySet.hm.ᜀ(0.7f), 12900075), Stop(PropertySet.hm.ᜀ(1f), 16772090) };
    private static readonly kx.ll[] Gradient5 = new kx.ll[] { Stop(PropertySet.hm.ᜀ(0f), 16555979), Stop(PropertySet.hm.ᜀ(0.13f), 16298057), Stop(PropertySet.hm.ᜀ(0.21f), 16298057), Stop(PropertySet.hm.ᜀ(0.63f), 16705522), Stop(PropertySet.hm.ᜀ(0.67f), 16339616), Stop(PropertySet.hm.ᜀ(0.69f), 12912713), Stop(PropertySet.hm.ᜀ(0.82f), 11812485), Stop(PropertySet.hm.ᜀ(1f), 16298057) };
    private static readonly kx.ll[] Gradient6 = new kx.ll[] { Stop(PropertySet.hm.ᜀ(0f), 130), Stop(PropertySet.hm.ᜀ(0.3f), 6684815), Stop(PropertySet.hm.ᜀ(0.65f), 12189798), Stop(PropertySet.hm.ᜀ(0.9f), 16711680), Stop(PropertySet.hm.ᜀ(1f), 16744960) };
    private static readonly kx.ll[] Gradient7 = new kx.ll[] { Stop(PropertySet.hm.ᜀ(0f), 16773632), Stop(PropertySet.hm.ᜀ(0.45f), 16742912), Stop(PropertySet.hm.ᜀ(0.7f), 16712448), Stop(PropertySet.hm.ᜀ(1f), 5048328) };
    private static readonly kx.ll[] Gradient8 = new kx.ll[] { Stop(PropertySet.hm.ᜀ(0f), 8685764), Stop(PropertySet.hm.ᜀ(0.53f), 13950719), Stop(PropertySet.hm.ᜀ(0.83f), 13950719), Stop(PropertySet.hm.ᜀ(1f), 9874324) };
    private static readonly kx.ll[] Gradient9 = new kx.ll[] { Stop(PropertySet.hm.ᜀ(0f), 15129772), Stop(PropertySet.hm.ᜀ(0.12f), 15128458), Stop(PropertySet.hm.ᜀ(0.3f), 13085772), Stop(PropertySet.hm.ᜀ(0.45f), 15128458), Stop(PropertySet.hm.ᜀ(0.77f), 13085772), Stop(PropertySet.hm.ᜀ(1f), 15129772) };
    private static readonly kx.ll[] Gradient10 = new kx.ll[] { Stop(PropertySet.hm.ᜀ(0f), 16508078), Stop(PropertySet.hm.ᜀ(0.13f), 12423722), Stop(PropertySet.hm.ᜀ(0.21f), 12423722), Stop(PropertySet.hm.ᜀ(0.63f), 16508078), Stop(PropertySet.hm.ᜀ(0.67f), 12423722), Stop(PropertySet.hm.ᜀ(0.69f), 8609303), Stop(PropertySet.hm.ᜀ(0.82f), 10651977), Stop(PropertySet.hm.ᜀ(1f), 16442295) };
    private static readonly kx.ll[] Gradient11 = new kx.ll[] { Stop(PropertySet.hm.ᜀ(0f), 14478325), Stop(PropertySet.hm.ᜀ(0.08f), 8628163), Stop(PropertySet.hm.ᜀ(0.13f), 7770041), Stop(PropertySet.hm.ᜀ(0.21f), 8628163), Stop(PropertySet.hm.ᜀ(0.52f), 16777215), Stop(PropertySet.hm.ᜀ(0.56f), 10249571), Stop(PropertySet.hm.ᜀ(0.58f), 8400941), Stop(PropertySet.hm.ᜀ(0.71f), 12603982), Stop(PropertySet.hm.ᜀ(0.94f), 15456980), Stop(PropertySet.hm.ᜀ(1f), 5580316) };
    private static readonly kx.ll[] Gradient12 = new kx.ll[] { Stop(PropertySet.hm.ᜀ(0f), 0), Stop(PropertySet.hm.ᜀ(0.2f), 64), Stop(PropertySet.hm.ᜀ(0.5f), 4194368), Stop(PropertySet.hm.ᜀ(0.75f), 9371712), Stop(PropertySet.hm.ᜀ(0.9f), 15889152), Stop(PropertySet.hm.ᜀ(1f), 16760576) };
    private static readonly kx.ll[] Gradient13 = new kx.ll[] { Stop(PropertySet.hm.ᜀ(0f), 14070172), Stop(PropertySet.hm.ᜀ(0.3f), 13934188), Stop(PropertySet.hm.ᜀ(0.7f), 10900776), Stop(PropertySet.hm.ᜀ(1f), 6696978) };
    private static readonly kx.ll[] Gradient14 = new kx.ll[] { Stop(PropertySet.hm.ᜀ(0f), 14543823), Stop(PropertySet.hm.ᜀ(0.5f), 10270830), Stop(PropertySet.hm.ᜀ(1f), 1403667) };
    private static readonly kx.ll[] Gradient15 = new kx.ll[] { Stop(PropertySet.hm.ᜀ(0f), 0), Stop(PropertySet.hm.ᜀ(0.4f), 660108), Stop(PropertySet.hm.ᜀ(0.7f), 1580231), Stop(PropertySet.hm.ᜀ(0.88f), 7341524), Stop(PropertySet.hm.ᜀ(1f), 9190801) };
    private static readonly kx.ll[] Gradient16 = new kx.ll[] { Stop(PropertySet.hm.ᜀ(0f), 251048), Stop(PropertySet.hm.ᜀ(0.25f), 2217696), Stop(PropertySet.hm.ᜀ(0.75f), 34790), Stop(PropertySet.hm.ᜀ(1f), 23743) };
    private static readonly kx.ll[] Gradient17 = new kx.ll[] { Stop(PropertySet.hm.ᜀ(0f), 16773073), Stop(PropertySet.hm.ᜀ(0.65f), 15789013), Stop(PropertySet.hm.ᜀ(1f), 13747103) };
    private static readonly kx.ll[] Gradient18 = new kx.ll[] { Stop(PropertySet.hm.ᜀ(0f), 3381759), Stop(PropertySet.hm.ᜀ(0.16f), 52428), Stop(PropertySet.hm.ᜀ(0.47f), 10066431), Stop(PropertySet.hm.ᜀ(0.6f), 3041170), Stop(PropertySet.hm.ᜀ(0.71f), 3355596), Stop(PropertySet.hm.ᜀ(0.81f), 1143039), Stop(PropertySet.hm.ᜀ(1f), 26265) };
    private static readonly kx.ll[] Gradient19 = new kx.ll[] { Stop(PropertySet.hm.ᜀ(0f), 10879915), Stop(PropertySet.hm.ᜀ(0.21f), 530939), Stop(PropertySet.hm.ᜀ(0.35f), 1740104), Stop(PropertySet.hm.ᜀ(0.52f), 16776960), Stop(PropertySet.hm.ᜀ(0.73f), 15613719), Stop(PropertySet.hm.ᜀ(0.88f), 15210342), Stop(PropertySet.hm.ᜀ(1f), 10879915) };
    private static readonly kx.ll[] Gradient20 = new kx.ll[] { Stop(PropertySet.hm.ᜀ(0f), 16724889), Stop(PropertySet.hm.ᜀ(0.25f), 16737843), Stop(PropertySet.hm.ᜀ(0.5f), 16776960), Stop(PropertySet.hm.ᜀ(0.75f), 108431), Stop(PropertySet.hm.ᜀ(1f), 3368703) };
    private static readonly kx.ll[] Gradient21 = new kx.ll[] { Stop(PropertySet.hm.ᜀ(0f), 130), Stop(PropertySet.hm.ᜀ(0.13f), 18431), Stop(PropertySet.hm.ᜀ(0.28f), 130), Stop(PropertySet.hm.ᜀ(0.43f), 18431), Stop(PropertySet.hm.ᜀ(0.58f), 130), Stop(PropertySet.hm.ᜀ(0.72f), 18431), Stop(PropertySet.hm.ᜀ(0.87f), 130), Stop(PropertySet.hm.ᜀ(1f), 18431) };
    private static readonly kx.ll[] Gradient22 = new kx.ll[] { Stop(PropertySet.hm.ᜀ(0f), 16777215), Stop(PropertySet.hm.ᜀ(0.07f), 15132390), Stop(PropertySet.hm.ᜀ(0.32f), 8225942), Stop(PropertySet.hm.ᜀ(0.47f), 15132390), Stop(PropertySet.hm.ᜀ(0.85f), 8225942), Stop(PropertySet.hm.ᜀ(1f), 15132390) };
    private static readonly kx.ll[] Gradient23 = new kx.ll[] { Stop(PropertySet.hm.ᜀ(0f), 16509639), Stop(PropertySet.hm.ᜀ(0.18f), 16705522), Stop(PropertySet.hm.ᜀ(0.36f), 16435069), Stop(PropertySet.hm.ᜀ(0.61f), 16492925), Stop(PropertySet.hm.ᜀ(0.82f), 16503964), Stop(PropertySet.hm.ᜀ(1f), 16705522) };
    /// <summary>
    /// Static readonly fields initialise in textual order, so this must stay after Gradient0
    /// through Gradient23, or it would capture nulls.
    /// </summary>
    private static readonly kx.ll[][] AllStops = new kx.ll[][] { Gradient0, Gradient1, Gradient2, Gradient3, Gradient4, Gradient5, Gradient6, Gradient7, Gradient8, Gradient9, Gradient10, Gradient11, Gradient12, Gradient13, Gradient14, Gradient15, Gradient16, Gradient17, Gradient18, Gradient19, Gradient20, Gradient21, Gradient22, Gradient23 };
}
