internal partial class Worksheet2 : IWorksheetBase, SpreadsheetGear.IWorksheet, SpreadsheetGear.ISheet, SpreadsheetGear.IPrintable, SpreadsheetGear.Advanced.Cells.IValues, SpreadsheetGear.IWorksheetWindowInfos, ISheetContent, SpreadsheetGear.ITab, IComparableWorksheet<Worksheet2> {
    internal partial class CellRange : SpreadsheetGear.IRange, System.Collections.IEnumerable, SpreadsheetGear.IPrintable, SpreadsheetGear.IHyperlinks {
        internal sealed partial class CellBlock {
            internal sealed partial class Interior2 : InteriorBase, SpreadsheetGear.IInterior {
                /// <summary>
                /// The getter reports the pattern color cached for the whole block, and the setter
                /// writes one color into the pattern color of each cell of Scope.range that passes
                /// its test. Most setters of this class and of its gradient types follow the same
                /// loop, so it serves as the model for them.
                /// </summary>
                public SpreadsheetGear.Color PatternColor {
                    get {
                        this.Refresh();
                        // Refresh first loads the block's cached state. When the cached pattern is
                        // None, it replaces both cached colors with ColorValue.gmf, so an
                        // unpatterned range reports the color derived from gmf. ᜀ(workbookContext,
                        // false) returns the public SpreadsheetGear.Color for the stored
                        // ColorValue.
                        return CachedPatternColor.ᜀ(this.workbookContext, false);
                    }
                    set {
                        // BeginEdit calls workbookContext.eck() before anything is read or
                        // written. Each setter here and each gradient edit reaches it first,
                        // directly or through GetGradientData.
                        this.BeginEdit();
                        this.Scope.range.ᜀ(false, false, false, true);
                        bool changed = false;
                        // The new color is built once from value, outside the loop, so every cell
                        // that is rewritten receives the same ColorValue.
                        ColorValue color = ColorValue.ᜀ(value, false);
                        // The cursor walks Scope.range cell by cell, and the loop ends when
                        // CurrentCell() returns null. An empty range runs no edits, leaves changed
                        // false and sends no notification.
                        Worksheet2.CellRange.RangeCursor cursor = new Worksheet2.CellRange.RangeCursor(this.Scope.range, false);
                        while (cursor.CurrentCell() != null) {
                            // A cell is rewritten if ColorValue.ᜀ returns true for its current
                            // pattern color and the new one, if its pattern is None, or if its
                            // hwv() is false. Cells that fail all three tests keep their format
                            // but still pass through FlushCell below.
                            if (ColorValue.ᜀ(cursor.CurrentCell().ᜌ().ᜆ(), color) || cursor.CurrentCell().ᜌ().ᜄ() == SpreadsheetGear.Pattern.None || !cursor.CurrentCell().hwv()) {
                                // Only cells being edited are resolved into a CellEditor. The
                                // format goes through ecu().ᜂ, takes the new color, goes back
                                // through ecu().ᜄ and is stored on the editor with ᜀ, after which
                                // ᜋ(true) is set. The same steps repeat in every edit loop of this
                                // class.
                                CellEditor editor = cursor.ResolveCell();
                                CellFormat2 format = this.workbookContext.ecu().ᜂ(editor.ᜌ());
                                format.ᜃ(color);
                                editor.ᜀ(this.workbookContext.ecu().ᜄ(format));
                                editor.ᜋ(true);
                                changed = true;
                            }
                            // FlushCell runs for each visited cell, edited or not, before
                            // CurrentCell() is asked for the next one.
                            cursor.FlushCell();
                        }
                        // NotifyChanged runs at most once per assignment, and only when a cell was
                        // rewritten. Setting a value that no cell needed produces no notification.
                        if (changed) {
                            this.NotifyChanged();
                        }
                    }
                }
                /// <summary>
                /// Unlike the PatternColor getter, this returns the stored ColorValue itself with
                /// no conversion. After Refresh it is ColorValue.gmf when the cached pattern is
                /// None.
                /// </summary>
                public ColorValue GetCachedPatternColor() {
                    this.Refresh();
                    return CachedPatternColor;
                }
                /// <summary>
                /// Writes a ColorValue as it is, without the public Color conversion. When
                /// color.ᜉ() is true, no color is written and the Pattern property is set to None
                /// instead. Unlike the PatternColor setter, the test below does not rewrite a cell
                /// just because its pattern is None.
                /// </summary>
                public void SetCachedPatternColor(ColorValue color) {
                    this.BeginEdit();
                    if (!color.ᜉ()) {
                        this.Scope.range.ᜀ(false, false, false, true);
                        bool changed = false;
                        Worksheet2.CellRange.RangeCursor cursor = new Worksheet2.CellRange.RangeCursor(this.Scope.range, false);
                        while (cursor.CurrentCell() != null) {
                            if (ColorValue.ᜀ(cursor.CurrentCell().ᜌ().ᜆ(), color) || !cursor.CurrentCell().hwv()) {
                                CellEditor editor = cursor.ResolveCell();
                                CellFormat2 format = this.workbookContext.ecu().ᜂ(editor.ᜌ());
                                format.ᜃ(color);
                                editor.ᜀ(this.workbookContext.ecu().ᜄ(format));
                                editor.ᜋ(true);
                                changed = true;
                            }
                            cursor.FlushCell();
                        }
                        if (changed) {
                            this.NotifyChanged();
                            return;
                        }
                    } else {
                        Pattern = SpreadsheetGear.Pattern.None;
                    }
                }
                /// <summary>
                /// This is true only while HasCachedPatternColor holds. LoadFormat sets that flag,
                /// and CacheFormat clears it when ColorValue.ᜀ returns true for the cached pattern
                /// color and a later cell's pattern color.
                /// </summary>
                public bool PatternColorDefined {
                    get {
                        this.Refresh();
                        return this.HasCachedPatternColor;
                    }
                }
                public int PatternColorIndex {
                    get {
                        this.Refresh();
                        // The index comes from CachedPatternColor.ᜁ(workbookContext, false), so it
                        // reflects the Refresh adjustment: an unpatterned range reports the index
                        // derived from ColorValue.gmf.
                        return CachedPatternColor.ᜁ(this.workbookContext, false);
                    }
                    set {
                        this.BeginEdit();
                        // The value -2 is never written as a color; it takes the else branch and
                        // sets Pattern to None. Any other value, for example 5, becomes a
                        // ColorValue once through ColorValue.ᜀ(int) and is applied to the cells
                        // that pass the test below.
                        if (value != -2) {
                            this.Scope.range.ᜀ(false, false, false, true);
                            bool changed = false;
                            ColorValue color = ColorValue.ᜀ(value);
                            Worksheet2.CellRange.RangeCursor cursor = new Worksheet2.CellRange.RangeCursor(this.Scope.range, false);
                            while (cursor.CurrentCell() != null) {
                                if (ColorValue.ᜀ(cursor.CurrentCell().ᜌ().ᜆ(), color) || !cursor.CurrentCell().hwv()) {
                                    CellEditor editor = cursor.ResolveCell();
                                    CellFormat2 format = this.workbookContext.ecu().ᜂ(editor.ᜌ());
                                    format.ᜃ(color);
                                    editor.ᜀ(this.workbookContext.ecu().ᜄ(format));
                                    editor.ᜋ(true);
                                    changed = true;
                                }
                                cursor.FlushCell();
                            }
                            if (changed) {
                                this.NotifyChanged();
                                return;
                            }
                        } else {
                            Pattern = SpreadsheetGear.Pattern.None;
                        }
                    }
                }
                /// <summary>
                /// The setter keeps part of each cell's own pattern color. The new ColorValue is
                /// built per cell from value and that cell's format.ᜆ().ᜃ(), so two cells with
                /// different ᜃ() results can end up with different colors for the same value.
                /// </summary>
                public SpreadsheetGear.Themes.ColorSchemeIndex PatternThemeColor {
                    get {
                        this.Refresh();
                        return CachedPatternColor.ᜌ();
                    }
                    set {
                        this.BeginEdit();
                        this.Scope.range.ᜀ(false, false, false, true);
                        bool changed = false;
                        Worksheet2.CellRange.RangeCursor cursor = new Worksheet2.CellRange.RangeCursor(this.Scope.range, false);
                        while (cursor.CurrentCell() != null) {
                            // The format is read from the cell before it is resolved, and that
                            // same object is later passed to ecu().ᜂ for the edit. The
                            // PatternColor setter instead reads editor.ᜌ().
                            CellFormat2 format = cursor.CurrentCell().ᜌ();
                            ColorValue color = ColorValue.ᜀ(value, format.ᜆ().ᜃ());
                            // This uses the same three tests as the PatternColor setter, but
                            // compares the cell's pattern color against the new color built for
                            // that cell.
                            if (ColorValue.ᜀ(format.ᜆ(), color) || !cursor.CurrentCell().hwv() || format.ᜄ() == SpreadsheetGear.Pattern.None) {
                                CellEditor editor = cursor.ResolveCell();
                                format = this.workbookContext.ecu().ᜂ(format);
                                format.ᜃ(color);
                                editor.ᜀ(this.workbookContext.ecu().ᜄ(format));
                                editor.ᜋ(true);
                                changed = true;
                            }
                            cursor.FlushCell();
                        }
                        if (changed) {
                            this.NotifyChanged();
                        }
                    }
                }
                /// <summary>
                /// The getter returns CachedPatternColor.ᜂ(), which after Refresh is gmf's value
                /// for an unpatterned range.
                /// </summary>
                public double PatternTintAndShade {
                    get {
                        this.Refresh();
                        return CachedPatternColor.ᜂ();
                    }
                    set {
                        this.BeginEdit();
                        this.Scope.range.ᜀ(false, false, false, true);
                        bool changed = false;
                        Worksheet2.CellRange.RangeCursor cursor = new Worksheet2.CellRange.RangeCursor(this.Scope.range, false);
                        while (cursor.CurrentCell() != null) {
                            CellFormat2 format = cursor.CurrentCell().ᜌ();
                            // Only cells whose pattern color gives ᜊ() equal to ColorValue.agd.ᜃ
                            // are touched; every other cell is skipped. Assigning a tint to a
                            // range with no such colors changes nothing and sends no notification.
                            if (format.ᜆ().ᜊ() == ColorValue.agd.ᜃ) {
                                // The new color keeps the cell's ColorSchemeIndex from ᜌ() and
                                // pairs it with value, converted by ColorValue.ᜀ(double) and cast
                                // to int.
                                ColorValue color = ColorValue.ᜀ(format.ᜆ().ᜌ(), (int)ColorValue.ᜀ(value));
                                if (ColorValue.ᜀ(format.ᜆ(), color) || !cursor.CurrentCell().hwv() || format.ᜄ() == SpreadsheetGear.Pattern.None) {
                                    CellEditor editor = cursor.ResolveCell();
                                    format = this.workbookContext.ecu().ᜂ(format);
                                    format.ᜁ(color);
                                    // A cell whose pattern is None is also given Pattern.Solid, so
                                    // every cell this setter rewrites ends with a pattern other
                                    // than None.
                                    if (format.ᜄ() == SpreadsheetGear.Pattern.None) {
                                        format.ᜂ(SpreadsheetGear.Pattern.Solid);
                                    }
                                    editor.ᜀ(this.workbookContext.ecu().ᜄ(format));
                                    editor.ᜋ(true);
                                    changed = true;
                                }
                            }
                            cursor.FlushCell();
                        }
                        if (changed) {
                            this.NotifyChanged();
                        }
                    }
                }
                /// <summary>
                /// This works on the cell's main color from format.ᜅ() instead of the pattern
                /// color. Each cell's new color is built from value and that cell's own ᜅ().ᜃ(),
                /// and the result is stored with format.ᜂ(color).
                /// </summary>
                public SpreadsheetGear.Themes.ColorSchemeIndex ThemeColor {
                    get {
                        this.Refresh();
                        return CachedColor.ᜌ();
                    }
                    set {
                        this.BeginEdit();
                        this.Scope.range.ᜀ(false, false, false, true);
                        bool changed = false;
                        Worksheet2.CellRange.RangeCursor cursor = new Worksheet2.CellRange.RangeCursor(this.Scope.range, false);
                        while (cursor.CurrentCell() != null) {
                            CellFormat2 format = cursor.CurrentCell().ᜌ();
                            ColorValue color = ColorValue.ᜀ(value, format.ᜅ().ᜃ());
                            // Cells with pattern None are rewritten too, but their pattern stays
                            // None. Refresh therefore keeps reporting ColorValue.gmf for a range
                            // whose cached pattern is None.
                            if (ColorValue.ᜀ(format.ᜅ(), color) || !cursor.CurrentCell().hwv() || format.ᜄ() == SpreadsheetGear.Pattern.None) {
                                CellEditor editor = cursor.ResolveCell();
                                format = this.workbookContext.ecu().ᜂ(format);
                                format.ᜂ(color);
                                editor.ᜀ(this.workbookContext.ecu().ᜄ(format));
                                editor.ᜋ(true);
                                changed = true;
                            }
                            cursor.FlushCell();
                        }
                        if (changed) {
                            this.NotifyChanged();
                        }
                    }
                }
                public double TintAndShade {
                    get {
                        this.Refresh();
                        return CachedColor.ᜂ();
                    }
                    set {
                        this.BeginEdit();
                        this.Scope.range.ᜀ(false, false, false, true);
                        bool changed = false;
                        Worksheet2.CellRange.RangeCursor cursor = new Worksheet2.CellRange.RangeCursor(this.Scope.range, false);
                        while (cursor.CurrentCell() != null) {
                            CellFormat2 format = cursor.CurrentCell().ᜌ();
                            // This applies the same restriction as PatternTintAndShade to the main
                            // color. Only cells whose ᜅ().ᜊ() equals ColorValue.agd.ᜃ take the new
                            // tint, and their pattern is not changed.
                            if (format.ᜅ().ᜊ() == ColorValue.agd.ᜃ) {
                                ColorValue color = ColorValue.ᜀ(format.ᜅ().ᜌ(), (int)ColorValue.ᜀ(value));
                                if (ColorValue.ᜀ(format.ᜅ(), color) || !cursor.CurrentCell().hwv() || format.ᜄ() == SpreadsheetGear.Pattern.None) {
                                    CellEditor editor = cursor.ResolveCell();
                                    format = this.workbookContext.ecu().ᜂ(format);
                                    format.ᜂ(color);
                                    editor.ᜀ(this.workbookContext.ecu().ᜄ(format));
                                    editor.ᜋ(true);
                                    changed = true;
                                }
                            }
                            cursor.FlushCell();
                        }
                        if (changed) {
                            this.NotifyChanged();
                        }
                    }
                }
                /// <summary>
                /// The scope block supplies the range that every setter walks and the EnsureLoaded
                /// call behind Refresh. The workbook is used for color conversion, for format
                /// handling through ecu() and for the eck() call in BeginEdit.
                /// </summary>
                internal Interior2(Workbook2 workbook, Worksheet2.CellRange.CellBlock scope) {
                    this.workbookContext = workbook;
                    this.Scope = scope;
                }
                /// <summary>
                /// Folds one more cell into the cached summary, and only ever sets flags to false.
                /// HasCachedPattern clears when the cell's pattern differs from CachedPattern, and
                /// each color flag clears when ColorValue.ᜀ returns true for the cached color and
                /// the cell's color. The cached values are left unchanged, so once a flag is false
                /// its value no longer describes the whole range.
                /// </summary>
                internal void CacheFormat(CellEditor editor) {
                    CellFormat2 format = editor.ᜌ();
                    if (ColorValue.ᜀ(CachedColor, format.ᜅ())) {
                        HasCachedColor = false;
                    }
                    if (CachedPattern != format.ᜄ()) {
                        HasCachedPattern = false;
                    }
                    if (ColorValue.ᜀ(CachedPatternColor, format.ᜆ())) {
                        this.HasCachedPatternColor = false;
                    }
                    // The gradient summary survives only while the pattern does. Example: if A1
                    // and A2 share a linear gradient pattern, HasCachedPattern stays true and the
                    // gradients are compared through Gradient.ᜁ. If A2 had a solid pattern,
                    // HasCachedPattern is already false and GradientValid is cleared without
                    // comparing. A null Gradient with an unchanged pattern leaves GradientValid
                    // true.
                    if (this.GradientValid) {
                        if (HasCachedPattern) {
                            if (this.Gradient != null && !this.Gradient.ᜁ(format.ᜃ())) {
                                this.GradientValid = false;
                                return;
                            }
                        } else {
                            this.GradientValid = false;
                        }
                    }
                }
                /// <summary>
                /// Calls range.ᜀ with CalcFlags value 2. Every setter here, and every gradient edit
                /// through Commit, calls this only after at least one cell was rewritten.
                /// </summary>
                internal void NotifyChanged() {
                    this.Scope.range.ᜀ((CalcFlags)2);
                }
                /// <summary>
                /// Seeds the cache from one cell: every cached value is taken from its format, and
                /// every flag, GradientValid included, is set to true. CacheFormat compares against
                /// these values and can only clear flags, so a flag that is still true means this
                /// cell and every later cell agreed. Gradient stores whatever format.ᜃ() returns,
                /// and GetGradientAt later compares other cells' results against it by reference.
                /// </summary>
                internal void LoadFormat(CellEditor editor) {
                    CellFormat2 format = editor.ᜌ();
                    CachedColor = format.ᜅ();
                    HasCachedColor = true;
                    CachedPattern = format.ᜄ();
                    HasCachedPattern = true;
                    CachedPatternColor = format.ᜆ();
                    this.HasCachedPatternColor = true;
                    this.Gradient = format.ᜃ();
                    this.GradientValid = true;
                }
                /// <summary>
                /// Makes sure the block's cache is loaded through Scope.EnsureLoaded. When the
                /// cached pattern is None, it then replaces both stored colors with ColorValue.gmf.
                /// Every getter of Interior2 calls this first, directly or through GetGradientData.
                /// </summary>
                private void Refresh() {
                    this.Scope.EnsureLoaded();
                    if (CachedPattern == SpreadsheetGear.Pattern.None) {
                        CachedColor = ColorValue.gmf;
                        CachedPatternColor = ColorValue.gmf;
                    }
                }
                private void BeginEdit() {
                    this.workbookContext.eck();
                }
                /// <summary>
                /// Base for the linear and rectangular gradient views, which also serves as its own
                /// IColorStops collection. It holds the owning Interior2, and through
                /// GetGradientData it checks on each access that a cached gradient exists and that
                /// the cached pattern matches the one the subclass reports.
                /// </summary>
                internal abstract class GradientBase : SpreadsheetGear.IGradient, SpreadsheetGear.IColorStops {
                    private Worksheet2.CellRange.CellBlock.Interior2 interior;
                    protected abstract SpreadsheetGear.Pattern GetGradientPattern();
                    /// <summary>
                    /// The owner must already hold a cached Gradient; the check owner.Gradient !=
                    /// null is passed to ArgumentGuard.ᜀ.
                    /// </summary>
                    internal GradientBase(Worksheet2.CellRange.CellBlock.Interior2 owner) {
                        interior = owner;
                        ArgumentGuard.ᜀ(owner.Gradient != null);
                    }
                    /// <summary>
                    /// The gradient check runs before the collection is handed out, so asking for
                    /// ColorStops on a range whose pattern no longer matches throws
                    /// InvalidOperationException. The collection returned is this same object.
                    /// </summary>
                    SpreadsheetGear.IColorStops SpreadsheetGear.IGradient.ColorStops {
                        get {
                            this.GetGradientData();
                            return this;
                        }
                    }
                    SpreadsheetGear.IColorStop SpreadsheetGear.IColorStops.this[int index] {
                        get {
                            // A negative index throws IndexOutOfRangeException at once. For any
                            // other index GetGradientData runs first, so a stale gradient throws
                            // InvalidOperationException before the count ᜀ() is compared. With
                            // three stops, indexes 0 to 2 are accepted and 3 throws.
                            if (index < 0 || index >= this.GetGradientData().ᜀ()) {
                                throw new System.IndexOutOfRangeException("Invalid color stop index.");
                            }
                            return this.CreateColorStop(index);
                        }
                    }
                    int SpreadsheetGear.IColorStops.Count {
                        get {
                            return this.GetGradientData().ᜀ();
                        }
                    }
                    /// <summary>
                    /// Adds a stop at position to each cell that still shares the cached gradient
                    /// object, by calling ᜇ(position) on that cell's fill effect.
                    /// </summary>
                    SpreadsheetGear.IColorStop SpreadsheetGear.IColorStops.Add(double position) {
                        this.GetGradientData();
                        Worksheet2.CellRange.CellBlock block = interior.Scope;
                        block.range.ᜀ(false, false, false, true);
                        bool changed = false;
                        // stopIndex stays -1 if no cell matched, and the returned stop is built
                        // anyway with that index. Otherwise each edited cell overwrites it, so the
                        // returned ColorStop carries the index from the last cell edited. Example:
                        // two matching cells whose ᜇ calls return 1 and then 2 give a stop with
                        // index 2.
                        int stopIndex = -1;
                        Worksheet2.CellRange.RangeCursor cursor = new Worksheet2.CellRange.RangeCursor(block.range, false);
                        while (cursor.CurrentCell() != null) {
                            if (this.GetGradientAt(cursor) != null) {
                                Workbook2 workbook = interior.workbookContext;
                                CellEditor editor = cursor.ResolveCell();
                                CellFormat2 format = workbook.ecu().ᜂ(editor.ᜌ());
                                stopIndex = format.ᜃ().ᜇ(position);
                                editor.ᜀ(workbook.ecu().ᜄ(format));
                                editor.ᜋ(true);
                                changed = true;
                            }
                            cursor.FlushCell();
                        }
                        if (changed) {
                            this.Commit();
                        }
                        return this.CreateColorStop(stopIndex);
                    }
                    /// <summary>
                    /// Calls ᜉ() on the fill effect of each cell that shares the cached gradient
                    /// object; cells with any other gradient object are skipped.
                    /// </summary>
                    void SpreadsheetGear.IColorStops.Clear() {
                        this.GetGradientData();
                        Worksheet2.CellRange.CellBlock block = interior.Scope;
                        block.range.ᜀ(false, false, false, true);
                        bool changed = false;
                        Worksheet2.CellRange.RangeCursor cursor = new Worksheet2.CellRange.RangeCursor(block.range, false);
                        while (cursor.CurrentCell() != null) {
                            if (this.GetGradientAt(cursor) != null) {
                                Workbook2 workbook = interior.workbookContext;
                                CellEditor editor = cursor.ResolveCell();
                                CellFormat2 format = workbook.ecu().ᜂ(editor.ᜌ());
                                format.ᜃ().ᜉ();
                                editor.ᜀ(workbook.ecu().ᜄ(format));
                                editor.ᜋ(true);
                                changed = true;
                            }
                            cursor.FlushCell();
                        }
                        if (changed) {
                            this.Commit();
                        }
                    }
                    private Worksheet2.CellRange.CellBlock.Interior2.GradientBase.ColorStop CreateColorStop(int index) {
                        return new Worksheet2.CellRange.CellBlock.Interior2.GradientBase.ColorStop(this, index);
                    }
                    /// <summary>
                    /// Every gradient and stop access runs through here, getters included. It
                    /// starts an edit with BeginEdit, reloads the cache with Refresh, and throws
                    /// InvalidOperationException when there is no cached gradient or when the
                    /// cached pattern differs from GetGradientPattern(). Example: a LinearGradient2
                    /// obtained earlier throws once the range's cached pattern becomes
                    /// RectangularGradient.
                    /// </summary>
                    private CellFormat2.FillEffect GetGradientData() {
                        interior.BeginEdit();
                        interior.Refresh();
                        CellFormat2.FillEffect gradient = interior.Gradient;
                        if (interior.Gradient == null || interior.CachedPattern != GetGradientPattern()) {
                            throw new System.InvalidOperationException("Invalid gradient object.");
                        }
                        return gradient;
                    }
                    /// <summary>
                    /// Picks out only cells that share the very object cached in interior.Gradient.
                    /// The casts to object make this a reference comparison, so a cell whose fill
                    /// effect is a separate object, however alike, returns null and is left alone
                    /// by every gradient edit.
                    /// </summary>
                    private CellFormat2.FillEffect GetGradientAt(Worksheet2.CellRange.RangeCursor cursor) {
                        CellFormat2.FillEffect gradient = cursor.CurrentCell().ᜌ().ᜃ();
                        if ((object)gradient != (object)interior.Gradient) {
                            return null;
                        }
                        return gradient;
                    }
                    /// <summary>
                    /// The gradient and stop edits reach interior.NotifyChanged only through here.
                    /// </summary>
                    private void Commit() {
                        interior.NotifyChanged();
                    }
                    /// <summary>
                    /// A handle to one stop, holding the owning gradient view and an index into its
                    /// stops. Delete sets gradient to null, after which every IColorStop member
                    /// throws InvalidOperationException through GetGradientData.
                    /// </summary>
                    internal class ColorStop : SpreadsheetGear.IColorStop {
                        private Worksheet2.CellRange.CellBlock.Interior2.GradientBase gradient;
                        private int index;
                        internal ColorStop(Worksheet2.CellRange.CellBlock.Interior2.GradientBase owner, int stopIndex) {
                            gradient = owner;
                            index = stopIndex;
                        }
                        SpreadsheetGear.Color SpreadsheetGear.IColorStop.Color {
                            get {
                                // Reads the stop's color from the cached gradient, not from any
                                // particular cell.
                                return this.GetGradientData().ᜅ(index);
                            }
                            set {
                                this.GetGradientData();
                                Worksheet2.CellRange.CellBlock block = gradient.interior.Scope;
                                block.range.ᜀ(false, false, false, true);
                                bool changed = false;
                                Worksheet2.CellRange.RangeCursor cursor = new Worksheet2.CellRange.RangeCursor(block.range, false);
                                while (cursor.CurrentCell() != null) {
                                    CellFormat2.FillEffect stops = this.GetGradientAt(cursor);
                                    // A cell is rewritten only if it shares the cached gradient
                                    // object and its stop at index holds a color other than value,
                                    // so assigning the current color changes no cell.
                                    if (stops != null && stops.ᜅ(index) != value) {
                                        Workbook2 workbook = this.GetWorkbook();
                                        CellEditor editor = cursor.ResolveCell();
                                        CellFormat2 format = workbook.ecu().ᜂ(editor.ᜌ());
                                        format.ᜃ().ᜀ(index, ColorValue.ᜀ(value));
                                        editor.ᜀ(workbook.ecu().ᜄ(format));
                                        editor.ᜋ(true);
                                        changed = true;
                                    }
                                    cursor.FlushCell();
                                }
                                if (changed) {
                                    this.Commit();
                                }
                            }
                        }
                        double SpreadsheetGear.IColorStop.Position {
                            get {
                                return this.GetGradientData().ᜆ(index);
                            }
                            set {
                                this.GetGradientData();
                                // CellFormat2.FillEffect.ᜀ is called with value before the first
                                // cell is visited, so if it throws, no cell has been changed.
                                CellFormat2.FillEffect.ᜀ(value);
                                int stopIndex = index;
                                Worksheet2.CellRange.CellBlock block = gradient.interior.Scope;
                                block.range.ᜀ(false, false, false, true);
                                bool changed = false;
                                Worksheet2.CellRange.RangeCursor cursor = new Worksheet2.CellRange.RangeCursor(block.range, false);
                                while (cursor.CurrentCell() != null) {
                                    CellFormat2.FillEffect stops = this.GetGradientAt(cursor);
                                    if (stops != null && stops.ᜆ(stopIndex) != value) {
                                        Workbook2 workbook = this.GetWorkbook();
                                        CellEditor editor = cursor.ResolveCell();
                                        CellFormat2 format = workbook.ecu().ᜂ(editor.ᜌ());
                                        // Moving a stop can reorder the stops, so the index is
                                        // replaced with the stop's new place. Later cells in the
                                        // loop still hold the old stops and use the original
                                        // index; later calls use the new index.
                                        index = format.ᜃ().ᜀ(stopIndex, value);
                                        editor.ᜀ(workbook.ecu().ᜄ(format));
                                        editor.ᜋ(true);
                                        changed = true;
                                    }
                                    cursor.FlushCell();
                                }
                                if (changed) {
                                    this.Commit();
                                }
                            }
                        }
                        SpreadsheetGear.Themes.ColorSchemeIndex SpreadsheetGear.IColorStop.ThemeColor {
                            get {
                                // The theme color comes from ᜌ() of the stop's ColorValue, the
                                // same accessor the Interior2 ThemeColor getter uses.
                                return this.GetGradientData().ᜃ(index).ᜌ();
                            }
                            set {
                                this.GetGradientData();
                                Worksheet2.CellRange.CellBlock block = gradient.interior.Scope;
                                block.range.ᜀ(false, false, false, true);
                                bool changed = false;
                                Worksheet2.CellRange.RangeCursor cursor = new Worksheet2.CellRange.RangeCursor(block.range, false);
                                while (cursor.CurrentCell() != null) {
                                    CellFormat2.FillEffect stops = this.GetGradientAt(cursor);
                                    if (stops != null) {
                                        if (stops.ᜃ(index).ᜌ() != value) {
                                            Workbook2 workbook = this.GetWorkbook();
                                            CellEditor editor = cursor.ResolveCell();
                                            CellFormat2 format = workbook.ecu().ᜂ(editor.ᜌ());
                                            // The new stop color takes value as its
                                            // ColorSchemeIndex and carries over stops.ᜃ(index).ᜃ()
                                            // from the stop's old color.
                                            format.ᜃ().ᜀ(index, ColorValue.ᜀ(value, stops.ᜃ(index).ᜃ()));
                                            editor.ᜀ(workbook.ecu().ᜄ(format));
                                            editor.ᜋ(true);
                                            changed = true;
                                        }
                                    }
                                    cursor.FlushCell();
                                }
                                if (changed) {
                                    this.Commit();
                                }
                            }
                        }
                        double SpreadsheetGear.IColorStop.TintAndShade {
                            get {
                                return this.GetGradientData().ᜃ(index).ᜂ();
                            }
                            set {
                                // The stop's color is read once from the cached gradient. The tint
                                // is applied only when its ᜊ() equals ColorValue.agd.ᜃ; otherwise
                                // the assignment does nothing and no cell is visited.
                                ColorValue color = this.GetGradientData().ᜃ(index);
                                if (color.ᜊ() == ColorValue.agd.ᜃ) {
                                    Worksheet2.CellRange.CellBlock block = gradient.interior.Scope;
                                    block.range.ᜀ(false, false, false, true);
                                    bool changed = false;
                                    Worksheet2.CellRange.RangeCursor cursor = new Worksheet2.CellRange.RangeCursor(block.range, false);
                                    while (cursor.CurrentCell() != null) {
                                        // The test compares value with the cached color's ᜂ()
                                        // rather than with each cell's own stop. Only cells
                                        // sharing the cached gradient object pass GetGradientAt,
                                        // so they hold that same stop. The new color keeps
                                        // color.ᜌ() and takes the converted tint, as the Interior2
                                        // tint setters do.
                                        if (this.GetGradientAt(cursor) != null && color.ᜂ() != value) {
                                            Workbook2 workbook = this.GetWorkbook();
                                            CellEditor editor = cursor.ResolveCell();
                                            CellFormat2 format = workbook.ecu().ᜂ(editor.ᜌ());
                                            format.ᜃ().ᜀ(index, ColorValue.ᜀ(color.ᜌ(), (int)ColorValue.ᜀ(value)));
                                            editor.ᜀ(workbook.ecu().ᜄ(format));
                                            editor.ᜋ(true);
                                            changed = true;
                                        }
                                        cursor.FlushCell();
                                    }
                                    if (changed) {
                                        this.Commit();
                                    }
                                }
                            }
                        }
                        /// <summary>
                        /// Removes the stop at index from each cell sharing the cached gradient,
                        /// through ᜂ(index). The handle is then cut loose by nulling gradient, so
                        /// any further use throws "Invalid color stop.".
                        /// </summary>
                        void SpreadsheetGear.IColorStop.Delete() {
                            this.GetGradientData();
                            Worksheet2.CellRange.CellBlock block = gradient.interior.Scope;
                            block.range.ᜀ(false, false, false, true);
                            bool changed = false;
                            Worksheet2.CellRange.RangeCursor cursor = new Worksheet2.CellRange.RangeCursor(block.range, false);
                            while (cursor.CurrentCell() != null) {
                                if (this.GetGradientAt(cursor) != null) {
                                    Workbook2 workbook = this.GetWorkbook();
                                    CellEditor editor = cursor.ResolveCell();
                                    CellFormat2 format = workbook.ecu().ᜂ(editor.ᜌ());
                                    format.ᜃ().ᜂ(index);
                                    editor.ᜀ(workbook.ecu().ᜄ(format));
                                    editor.ᜋ(true);
                                    changed = true;
                                }
                                cursor.FlushCell();
                            }
                            if (changed) {
                                this.Commit();
                            }
                            gradient = null;
                        }
                        internal Workbook2 GetWorkbook() {
                            return gradient.interior.workbookContext;
                        }
                        /// <summary>
                        /// Checks that the handle is still attached, that the gradient passes its
                        /// own checks, and that index is below the current stop count. Example: a
                        /// stop created with index 2 on a gradient that now has two stops throws
                        /// "Invalid color stop index.".
                        /// </summary>
                        private CellFormat2.FillEffect GetGradientData() {
                            if (gradient == null) {
                                throw new System.InvalidOperationException("Invalid color stop.");
                            }
                            CellFormat2.FillEffect stops = gradient.GetGradientData();
                            if (index >= stops.ᜀ()) {
                                throw new System.InvalidOperationException("Invalid color stop index.");
                            }
                            return stops;
                        }
                        private CellFormat2.FillEffect GetGradientAt(Worksheet2.CellRange.RangeCursor cursor) {
                            return gradient.GetGradientAt(cursor);
                        }
                        private void Commit() {
                            gradient.Commit();
                        }
                    }
                    /// <summary>
                    /// Linear gradient view, for which GetGradientPattern reports LinearGradient.
                    /// Degree is read with ᜁ() and written with ᜂ(value) on each cell that shares
                    /// the cached gradient object.
                    /// </summary>
                    internal class LinearGradient2 : Worksheet2.CellRange.CellBlock.Interior2.GradientBase, SpreadsheetGear.ILinearGradient, SpreadsheetGear.IGradient {
                        internal LinearGradient2(Worksheet2.CellRange.CellBlock.Interior2 owner) : base(owner) {
                        }
                        double SpreadsheetGear.ILinearGradient.Degree {
                            get {
                                return this.GetGradientData().ᜁ();
                            }
                            set {
                                this.GetGradientData();
                                Worksheet2.CellRange.CellBlock block = interior.Scope;
                                block.range.ᜀ(false, false, false, true);
                                bool changed = false;
                                Worksheet2.CellRange.RangeCursor cursor = new Worksheet2.CellRange.RangeCursor(block.range, false);
                                while (cursor.CurrentCell() != null) {
                                    CellFormat2.FillEffect gradient = base.GetGradientAt(cursor);
                                    // Cells already at value are skipped, so assigning the current
                                    // degree changes nothing and Commit is not called.
                                    if (gradient != null && gradient.ᜁ() != value) {
                                        Workbook2 workbook = interior.workbookContext;
                                        CellEditor editor = cursor.ResolveCell();
                                        CellFormat2 format = workbook.ecu().ᜂ(editor.ᜌ());
                                        format.ᜃ().ᜂ(value);
                                        editor.ᜀ(workbook.ecu().ᜄ(format));
                                        editor.ᜋ(true);
                                        changed = true;
                                    }
                                    cursor.FlushCell();
                                }
                                if (changed) {
                                    base.Commit();
                                }
                            }
                        }
                        protected override SpreadsheetGear.Pattern GetGradientPattern() {
                            return SpreadsheetGear.Pattern.LinearGradient;
                        }
                    }
                    /// <summary>
                    /// Rectangular gradient view, for which GetGradientPattern reports
                    /// RectangularGradient. Its four edge properties run the same loop as Degree,
                    /// each through its own pair of accessors on the fill effect.
                    /// </summary>
                    internal class RectangularGradient2 : Worksheet2.CellRange.CellBlock.Interior2.GradientBase, SpreadsheetGear.IRectangularGradient, SpreadsheetGear.IGradient {
                        internal RectangularGradient2(Worksheet2.CellRange.CellBlock.Interior2 owner) : base(owner) {
                        }
                        double SpreadsheetGear.IRectangularGradient.RectangleBottom {
                            get {
                                return base.GetGradientData().ᜂ();
                            }
                            set {
                                base.GetGradientData();
                                // FillEffect.ᜁ is called with the new edge value before any cell
                                // is visited, so if it throws, no cell has been changed. The same
                                // call precedes the Left, Right and Top edits.
                                CellFormat2.FillEffect.ᜁ(value);
                                Worksheet2.CellRange.CellBlock block = interior.Scope;
                                block.range.ᜀ(false, false, false, true);
                                bool changed = false;
                                Worksheet2.CellRange.RangeCursor cursor = new Worksheet2.CellRange.RangeCursor(block.range, false);
                                while (cursor.CurrentCell() != null) {
                                    CellFormat2.FillEffect gradient = base.GetGradientAt(cursor);
                                    // Each edge reads and writes through different accessors:
                                    // Bottom reads ᜂ() and writes ᜃ(value), Left reads ᜃ() and
                                    // writes ᜄ, Right reads ᜄ() and writes ᜅ, and Top reads ᜅ()
                                    // and writes ᜆ.
                                    if (gradient != null && gradient.ᜂ() != value) {
                                        Workbook2 workbook = interior.workbookContext;
                                        CellEditor editor = cursor.ResolveCell();
                                        CellFormat2 format = workbook.ecu().ᜂ(editor.ᜌ());
                                        format.ᜃ().ᜃ(value);
                                        editor.ᜀ(workbook.ecu().ᜄ(format));
                                        editor.ᜋ(true);
                                        changed = true;
                                    }
                                    cursor.FlushCell();
                                }
                                if (changed) {
                                    base.Commit();
                                }
                            }
                        }
                        double SpreadsheetGear.IRectangularGradient.RectangleLeft {
                            get {
                                return base.GetGradientData().ᜃ();
                            }
                            set {
                                base.GetGradientData();
                                CellFormat2.FillEffect.ᜁ(value);
                                Worksheet2.CellRange.CellBlock block = interior.Scope;
                                block.range.ᜀ(false, false, false, true);
                                bool changed = false;
                                Worksheet2.CellRange.RangeCursor cursor = new Worksheet2.CellRange.RangeCursor(block.range, false);
                                while (cursor.CurrentCell() != null) {
                                    CellFormat2.FillEffect gradient = base.GetGradientAt(cursor);
                                    if (gradient != null && gradient.ᜃ() != value) {
                                        Workbook2 workbook = interior.workbookContext;
                                        CellEditor editor = cursor.ResolveCell();
                                        CellFormat2 format = workbook.ecu().ᜂ(editor.ᜌ());
                                        format.ᜃ().ᜄ(value);
                                        editor.ᜀ(workbook.ecu().ᜄ(format));
                                        editor.ᜋ(true);
                                        changed = true;
                                    }
                                    cursor.FlushCell();
                                }
                                if (changed) {
                                    base.Commit();
                                }
                            }
                        }
                        double SpreadsheetGear.IRectangularGradient.RectangleRight {
                            get {
                                return base.GetGradientData().ᜄ();
                            }
                            set {
                                base.GetGradientData();
                                CellFormat2.FillEffect.ᜁ(value);
                                Worksheet2.CellRange.CellBlock block = interior.Scope;
                                block.range.ᜀ(false, false, false, true);
                                bool changed = false;
                                Worksheet2.CellRange.RangeCursor cursor = new Worksheet2.CellRange.RangeCursor(block.range, false);
                                while (cursor.CurrentCell() != null) {
                                    CellFormat2.FillEffect gradient = base.GetGradientAt(cursor);
                                    if (gradient != null && gradient.ᜄ() != value) {
                                        Workbook2 workbook = interior.workbookContext;
                                        CellEditor editor = cursor.ResolveCell();
                                        CellFormat2 format = workbook.ecu().ᜂ(editor.ᜌ());
                                        format.ᜃ().ᜅ(value);
                                        editor.ᜀ(workbook.ecu().ᜄ(format));
                                        editor.ᜋ(true);
                                        changed = true;
                                    }
                                    cursor.FlushCell();
                                }
                                if (changed) {
                                    base.Commit();
                                }
                            }
                        }
                        double SpreadsheetGear.IRectangularGradient.RectangleTop {
                            get {
                                return base.GetGradientData().ᜅ();
                            }
                            set {
                                base.GetGradientData();
                                CellFormat2.FillEffect.ᜁ(value);
                                Worksheet2.CellRange.CellBlock block = interior.Scope;
                                block.range.ᜀ(false, false, false, true);
                                bool changed = false;
                                Worksheet2.CellRange.RangeCursor cursor = new Worksheet2.CellRange.RangeCursor(block.range, false);
                                while (cursor.CurrentCell() != null) {
                                    CellFormat2.FillEffect gradient = base.GetGradientAt(cursor);
                                    if (gradient != null && gradient.ᜅ() != value) {
                                        Workbook2 workbook = interior.workbookContext;
                                        CellEditor editor = cursor.ResolveCell();
                                        CellFormat2 format = workbook.ecu().ᜂ(editor.ᜌ());
                                        format.ᜃ().ᜆ(value);
                                        editor.ᜀ(workbook.ecu().ᜄ(format));
                                        editor.ᜋ(true);
                                        changed = true;
                                    }
                                    cursor.FlushCell();
                                }
                                if (changed) {
                                    base.Commit();
                                }
                            }
                        }
                        protected override SpreadsheetGear.Pattern GetGradientPattern() {
                            return SpreadsheetGear.Pattern.RectangularGradient;
                        }
                    }
                }
            }
        }
        internal partial class RangeEditScope : System.IDisposable {
            /// <summary>
            /// The global:: prefix selects the top-level CellBlock type, not the nested
            /// Worksheet2.CellRange.CellBlock that holds Interior2.
            /// </summary>
            private global::CellBlock[] cellBatch;
            private int firstRow;
            /// <summary>
            /// startAddress and endAddress, like mergeStart and mergeEnd, are CellFlagTable values
            /// rather than plain row or column numbers.
            /// </summary>
            private CellFlagTable startAddress;
            private CellFlagTable endAddress;
            private Worksheet2.CellRange.RangeEditScope.RangeState kinds;
            private Worksheet2.ColumnDimensions options;
            private System.Collections.Generic.List<Worksheet2.CellRange.RangeEditScope.CellBinding> cellBindings;
            private System.Collections.Generic.List<NamedRange> hyperlinkChanges;
            private System.Collections.Generic.List<Worksheet2.CellRange.RangeEditScope.HyperlinkChange> hyperlinkEntries;
            private System.Collections.Generic.List<Worksheet2.CellRange.RangeEditScope.ColumnBinding> columnBindings;
            private System.Collections.Generic.List<DrawingShapes.ShapeImpl.ShapeEntry> shapeEdits;
            private Worksheet2.AutoFilter shapeCollection;
            private System.Collections.Generic.List<Worksheet2.RuleComparer.ConditionRuleContainer.PivotItem> listObjectEdits;
            private System.Collections.Generic.List<Worksheet2.DataValidationSet.TableItem> tableEdits;
            private Worksheet2.CellRange range;
            private int rowIndex;
            private CellFlagTable mergeStart;
            private CellFlagTable mergeEnd;
            private Worksheet2.CellRange.RangeEditScope.SavedCellState[] savedCells;
        }
    }
}
