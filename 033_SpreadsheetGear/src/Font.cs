internal partial class Font : RecordBase<Font, Font.FontTable> {
    /// <summary>
    /// Maps an upper-cased font name to the family and charset that ResolveDefaults fills in when
    /// both are still zero; the static constructor lists exactly two names.
    /// </summary>
    private static readonly System.Collections.Generic.Dictionary<string, Font.FontDefaults> knownDefaults;
    private static readonly Color defaultColor;
    /// <summary>
    /// Packs the style bits (bold, italic and so on) together with one "set" bit per property,
    /// which records that the property was read or assigned explicitly, plus bookkeeping bits, one
    /// of which is the top bit set by MarkReadOnly. Most masks in this class are single bits of
    /// this field or their complements.
    /// </summary>
    private Font.aji flags;
    private byte charset;
    private DataBlock dataBlock;
    private byte family;
    /// <summary>
    /// Font size in twentieths of the value read from or written to the sz element: an sz of 11 is
    /// stored as 220 and written back as 220 / 20 = 11.
    /// </summary>
    private ushort height;
    private string name;
    private Color color;
    /// <summary>
    /// Underline style and theme font are kept as bytes and converted back to their enums by
    /// GetUnderlineValue and GetThemeFontValue.
    /// </summary>
    private byte underline;
    private byte themeFont;

    /// <summary>
    /// Hashes the same key flags, color, name and height that IsEqualTo compares, so two fonts that
    /// IsEqualTo reports as equal share these inputs.
    /// </summary>
    public override int GetHashCode() {
        return HashUtil.ᜀ((int)this.GetKeyFlags(), color.GetHashCode(), HashUtil.ᜀ(name), (int)height);
    }
    /// <summary>
    /// Picks which flag bits count for equality and hashing: with the top bit clear, only the ᜋ
    /// bits are kept; with it set, every bit except 0x4000 and 0x8000 is kept, so "set" bits then
    /// distinguish otherwise identical fonts.
    /// </summary>
    private Font.aji GetKeyFlags() {
        if ((flags & (Font.aji)2147483648u) == 0) {
            return flags & Font.aji.ᜋ;
        }
        return flags & (Font.aji)4294918143u;
    }
    internal bool IsBold() {
        return this.GetBoldBit();
    }
    internal void SetBold(bool value) {
        this.SetBoldBit(value);
    }
    internal byte GetCharset() {
        return charset;
    }
    internal DataBlock GetDataBlock() {
        return dataBlock;
    }
    internal void SetDataBlock(DataBlock value) {
        dataBlock = value;
    }
    internal int GetFontSize() {
        return height;
    }
    /// <summary>
    /// The value is truncated to 16 bits without checks; callers pass twentieths, not sz units.
    /// </summary>
    internal void SetFontSize(int value) {
        height = (ushort)value;
    }
    internal bool IsItalic() {
        return this.GetItalicBit();
    }
    internal void SetItalic(bool value) {
        this.SetItalicBit(value);
    }
    internal override Font Self() {
        return this;
    }
    internal string GetFontName() {
        return name;
    }
    /// <summary>
    /// Giving an explicit name detaches the font from any theme font, so a later theme change
    /// cannot overwrite the name.
    /// </summary>
    internal void SetFontName(string value) {
        this.SetThemeFontValue(SpreadsheetGear.Themes.ThemeFont.None);
        name = value;
    }
    internal bool IsOutline() {
        return this.GetOutlineBit();
    }
    internal void SetOutline(bool value) {
        this.SetOutlineBit(value);
    }
    internal Color GetColor() {
        return color;
    }
    internal void SetColor(Color value) {
        color = value;
    }
    private int GetColorIndex() {
        // Converts the color to an index in this font's context; WriteBinary writes the result.
        return color.ᜄ(this.ᝫ(), true);
    }
    internal bool IsShadow() {
        return this.GetShadowBit();
    }
    internal void SetShadow(bool value) {
        this.SetShadowBit(value);
    }
    internal bool IsStrikethrough() {
        return this.GetStrikeBit();
    }
    internal void SetStrikethrough(bool value) {
        this.SetStrikeBit(value);
    }
    internal bool IsSubscript() {
        return this.GetSubscriptBit();
    }
    /// <summary>
    /// Subscript and superscript exclude each other: turning one on clears the other, while turning
    /// one off leaves the other alone.
    /// </summary>
    internal void SetSubscript(bool value) {
        this.SetSubscriptBit(value);
        if (value) {
            this.SetSuperscriptBit(false);
        }
    }
    internal bool IsSuperscript() {
        return this.GetSuperscriptBit();
    }
    internal void SetSuperscript(bool value) {
        this.SetSuperscriptBit(value);
        if (value) {
            this.SetSubscriptBit(false);
        }
    }
    internal SpreadsheetGear.Themes.ThemeFont GetThemeFont() {
        return this.GetThemeFontValue();
    }
    /// <summary>
    /// Does nothing when the theme font is unchanged. For Major or Minor, the name is replaced by
    /// the scheme's font name; for other values the existing name stays.
    /// </summary>
    internal void SetThemeFont(SpreadsheetGear.Themes.ThemeFont value) {
        if (this.GetThemeFontValue() != value) {
            this.SetThemeFontValue(value);
            if (value == SpreadsheetGear.Themes.ThemeFont.Major || value == SpreadsheetGear.Themes.ThemeFont.Minor) {
                name = this.ᝫ().ᜑ().ᜁ(value);
            }
        }
    }
    internal SpreadsheetGear.UnderlineStyle GetUnderline() {
        return this.GetUnderlineValue();
    }
    internal void SetUnderline(SpreadsheetGear.UnderlineStyle value) {
        this.SetUnderlineValue(value);
    }
    /// <summary>
    /// Emits the color only when its "set" bit is on, and the theme font only when the name "set"
    /// bit is on and a theme font is present.
    /// </summary>
    internal void WriteProperties(apg.apn.apo properties) {
        if (this.IsColorSet()) {
            color.ᜀ(properties, (apg.apm)13);
        }
        if (this.IsNameSet() && this.GetThemeFontValue() != SpreadsheetGear.Themes.ThemeFont.None) {
            properties.ᜀ(new apg.apn((apg.apm)14, this.GetThemeFontValue()));
        }
    }
    /// <summary>
    /// Unlike the overload above, this one ignores the "set" bits: the color is always passed on,
    /// and the theme font whenever it is not None.
    /// </summary>
    internal void WriteProperties(apg target, ref apg.app list, int index) {
        color.ᜀ(target, ref list, index, (apg.apm)13);
        if (this.GetThemeFontValue() != SpreadsheetGear.Themes.ThemeFont.None) {
            list.ᜀ(target, index, new apg.apn((apg.apm)14, this.GetThemeFontValue()));
        }
    }
    /// <summary>
    /// Clears the name and releases the data block, then drops every flag except the top bit, so a
    /// reset font keeps that state.
    /// </summary>
    internal override void ResetState() {
        base.ResetState();
        name = "";
        if (dataBlock != null) {
            dataBlock.nrh();
            dataBlock = null;
        }
        // Keeps only the top bit and clears every style and "set" bit.
        flags &= (Font.aji)2147483648u;
    }
    /// <summary>
    /// Copies every field except the data block; the color goes through Color.ᜀ with both fonts'
    /// contexts, since source and target may belong to different contexts.
    /// </summary>
    internal override void CopyFrom(Font source) {
        height = source.height;
        flags = source.flags;
        color = Color.ᜀ(source.color, this.ᝫ(), source.ᝫ());
        this.SetUnderlineValue(source.GetUnderlineValue());
        this.SetThemeFontValue(source.GetThemeFontValue());
        family = source.family;
        charset = source.charset;
        name = source.name;
        // Runs after all fields are copied, as Initialize does.
        dld();
    }
    internal bool IsEqualTo(Font other) {
        // Compares height, key flags, color, underline, theme font and name, the name through the
        // comparer taken from the defaults source; family and charset are not compared.
        return other.height == height && other.GetKeyFlags() == this.GetKeyFlags() && Color.ᜁ(other.color, color) && other.GetUnderlineValue() == this.GetUnderlineValue() && other.GetThemeFontValue() == this.GetThemeFontValue() && this.ᝬ().ift().ᜂ(other.name, name);
    }
    bool IEquatableItem<Font>.ឬ(Font other) {
        return this.IsEqualTo(other);
    }
    static Font() {
        knownDefaults = new System.Collections.Generic.Dictionary<string, Font.FontDefaults>();
        // Theme color Text1 with a second argument of 0, used as the color for default-built
        // fonts.
        defaultColor = Color.ᜀ(SpreadsheetGear.Themes.ColorSchemeIndex.Text1, 0);
        knownDefaults.Add("CALIBRI", new Font.FontDefaults(2, 0));
        knownDefaults.Add("CAMBRIA", new Font.FontDefaults(2, 0));
    }
    /// <summary>
    /// Sets every property at once. The top bit of the old flags survives and is OR-ed with
    /// fontFlags, so a font marked by MarkReadOnly stays marked after re-initialization.
    /// </summary>
    internal void Initialize(int fontHeight, Font.aji fontFlags, Color fontColor, SpreadsheetGear.UnderlineStyle underlineStyle, SpreadsheetGear.Themes.ThemeFont fontTheme, byte fontFamily, byte fontCharset, string fontName) {
        height = (ushort)fontHeight;
        flags = flags & (Font.aji)2147483648u | fontFlags;
        color = fontColor;
        this.SetUnderlineValue(underlineStyle);
        this.SetThemeFontValue(fontTheme);
        family = fontFamily;
        charset = fontCharset;
        name = fontName;
        dld();
    }
    /// <summary>
    /// Copies into this font each property whose "set" bit is on in source but off here; properties
    /// already set here are never overwritten.
    /// </summary>
    internal void MergeFrom(Font source) {
        // Operator precedence makes this source.flags ^ (flags & source.flags), which equals
        // source.flags & ~flags. With source bits 0b0110 and own bits 0b0011, missing is 0b0100.
        Font.aji missing = source.flags ^ flags & source.flags;
        if ((missing & (Font.aji)67108864u) != 0) {
            height = source.height;
        }
        if ((missing & (Font.aji)536870912u) != 0) {
            this.SetThemeFontValue(source.GetThemeFontValue());
        }
        if ((missing & Font.aji.ᜎ) != 0) {
            name = source.name;
        }
        if ((missing & Font.aji.ᜑ) != 0) {
            this.SetBoldBit(source.GetBoldBit());
        }
        if ((missing & (Font.aji)1048576u) != 0) {
            this.SetItalicBit(source.GetItalicBit());
        }
        if ((missing & (Font.aji)33554432u) != 0) {
            color = source.color;
        }
        if ((missing & Font.aji.ᜏ) != 0) {
            charset = source.charset;
        }
        if ((missing & Font.aji.ᜐ) != 0) {
            family = source.family;
        }
        if ((missing & (Font.aji)134217728u) != 0) {
            this.SetUnderlineValue(source.GetUnderlineValue());
        }
        if ((missing & (Font.aji)2097152u) != 0) {
            this.SetStrikeBit(source.GetStrikeBit());
        }
        // A single "set" bit covers vertical alignment, so subscript and superscript are copied
        // together to keep them exclusive.
        if ((missing & (Font.aji)268435456u) != 0) {
            this.SetSubscriptBit(source.GetSubscriptBit());
            this.SetSuperscriptBit(source.GetSuperscriptBit());
        }
        if ((missing & (Font.aji)1073741824u) != 0) {
            this.SetOutlineBit(source.GetOutlineBit());
        }
        if ((missing & (Font.aji)4194304u) != 0) {
            this.SetShadowBit(source.GetShadowBit());
        }
        if ((missing & (Font.aji)8388608u) != 0) {
            this.SetCondenseBit(source.GetCondenseBit());
        }
        if ((missing & (Font.aji)16777216u) != 0) {
            this.SetExtendBit(source.GetExtendBit());
        }
        // Finally marks the copied properties as set here, limited to the ᜟ group of "set" bits.
        flags |= missing & Font.aji.ᜟ;
    }
    /// <summary>
    /// Resets the font to the defaults-source size, theme font and name with color index 64, then
    /// lets the element handler read the child elements and set value and "set" bits.
    /// </summary>
    internal void ReadFrom(IStyleReader reader, bool isRichText) {
        Font.FontElementReader elementReader = new Font.FontElementReader();
        elementReader.reader = reader;
        elementReader.font = this;
        elementReader.isRichText = isRichText;
        elementReader.defaults = this.ᝬ();
        // Initialize runs before reading, so properties missing from the element keep these
        // defaults instead of leftover values.
        this.Initialize(elementReader.defaults.ᜪ(), Font.aji.ᜀ, Color.ᜂ(64), SpreadsheetGear.UnderlineStyle.None, elementReader.defaults.ᜎ(), 0, 0, elementReader.defaults.DefaultFontName);
        elementReader.reader.ᜁ(new ChangeHandler(elementReader.ReadFontProperty));
        // After reading, a theme font overrides any name read, provided the context has a scheme
        // map; without one the read name stays.
        if (this.GetThemeFontValue() != SpreadsheetGear.Themes.ThemeFont.None) {
            SchemeMap schemeMap = this.ᝫ().ᜑ();
            if (schemeMap != null) {
                name = schemeMap.ᜁ(this.GetThemeFontValue());
            }
        }
    }
    /// <summary>
    /// Runs at most once per font: it acts only while family and charset are both zero and ᜍ is
    /// clear, then sets ᜍ. A font named "Calibri" with zero family and charset gets family 2 and
    /// charset 0; an unknown name just sets ᜍ.
    /// </summary>
    internal void ResolveDefaults() {
        if ((family | charset) == 0 && (flags & Font.aji.ᜍ) == 0) {
            Font.FontDefaults defaults;
            if (knownDefaults.TryGetValue(this.ᝨ().ᜍ().ToUpper(name), out defaults)) {
                family = defaults.Family;
                charset = defaults.Charset;
            }
            flags |= Font.aji.ᜍ;
        }
    }
    /// <summary>
    /// Writes a font or rPr element. With the top bit clear, size, color and name are written
    /// unconditionally; with it set, only properties that are true or listed in forced are written.
    /// </summary>
    internal void WriteTo(IStyleWriter writer, bool isRichText, Font.aji forced) {
        writer.ᜁ(isRichText ? "rPr" : "font");
        bool writeAll = (flags & (Font.aji)2147483648u) == 0;
        // Booleans are written when true or when forced; a forced false property is written with a
        // false value.
        if (this.IsBold() || (forced & Font.aji.ᜑ) != 0) {
            writer.ᜃ("b", this.IsBold());
        }
        if (IsItalic() || (forced & (Font.aji)1048576u) != 0) {
            writer.ᜃ("i", IsItalic());
        }
        if (IsStrikethrough() || (forced & (Font.aji)2097152u) != 0) {
            writer.ᜃ("strike", IsStrikethrough());
        }
        if ((flags & Font.aji.ᜈ) != 0 || (forced & (Font.aji)8388608u) != 0) {
            writer.ᜃ("condense", (flags & Font.aji.ᜈ) != 0);
        }
        if ((flags & Font.aji.ᜉ) != 0 || (forced & (Font.aji)16777216u) != 0) {
            writer.ᜃ("extend", (flags & Font.aji.ᜉ) != 0);
        }
        if (IsOutline() || (forced & (Font.aji)1073741824u) != 0) {
            writer.ᜃ("outline", IsOutline());
        }
        if (IsShadow() || (forced & (Font.aji)4194304u) != 0) {
            writer.ᜃ("shadow", IsShadow());
        }
        if (GetUnderline() != SpreadsheetGear.UnderlineStyle.None || (forced & (Font.aji)134217728u) != 0) {
            writer.ᜁ(GetUnderline());
        }
        if (IsSubscript() || IsSuperscript() || (forced & (Font.aji)268435456u) != 0) {
            writer.ᜁ("vertAlign");
            // Subscript wins when both bits are on; with neither bit on but forced, "baseline" is
            // written.
            writer.ᜁ("val", IsSubscript() ? "subscript" : IsSuperscript() ? "superscript" : "baseline");
            writer.ᜇ();
        }
        if (writeAll || (forced & (Font.aji)67108864u) != 0) {
            // Converts twentieths back to sz units: a height of 230 writes 11.5.
            writer.ᜀ(height / 20d);
        }
        if (writeAll || (forced & (Font.aji)33554432u) != 0) {
            // In full mode a color for which ᜅ is true is skipped; when forced, the color is
            // always written.
            if (!writeAll || !color.ᜅ()) {
                writer.ᜀ("color", color, false);
            }
        }
        if (writeAll || (forced & Font.aji.ᜎ) != 0) {
            writer.ᜃ(isRichText ? "rFont" : "name", name);
        }
        if (writeAll) {
            // Runs after the name is written but before family and charset, so fonts with known
            // names gain a family here.
            ResolveDefaults();
        }
        if (family != 0 || (forced & Font.aji.ᜐ) != 0) {
            // Family values above 5 are dropped even when forced.
            if (family <= 5) {
                writer.ᜂ("family", (int)family);
            }
        }
        if (charset != 0 || (forced & Font.aji.ᜏ) != 0) {
            writer.ᜂ("charset", (int)charset);
        }
        // In full mode the theme font is written when it is not None; otherwise only when its bit
        // is forced, whatever its value.
        if (writeAll ? this.GetThemeFontValue() != SpreadsheetGear.Themes.ThemeFont.None : (forced & (Font.aji)536870912u) != 0) {
            writer.ᜀ(this.GetThemeFontValue());
        }
        writer.ᜇ();
    }
    /// <summary>
    /// Releases and detaches the data block; other fields stay as they are.
    /// </summary>
    internal override void ReleaseData() {
        if (dataBlock != null) {
            dataBlock.nrh();
            dataBlock = null;
        }
    }
    /// <summary>
    /// Writes one binary font record: size, attribute bits (italic 2, strike 8, outline 16, shadow
    /// 32), color index, weight, script, underline, family, charset, a zero byte and the name.
    /// ReadFont reads the same layout.
    /// </summary>
    internal void WriteBinary(IBinaryWriter writer) {
        writer.ᜀ((IBinaryWriter.ahc)49);
        writer.gjn(this.GetFontSize());
        int value = 0;
        if (IsItalic()) {
            value |= 2;
        }
        if (IsStrikethrough()) {
            value |= 8;
        }
        if (IsOutline()) {
            value |= 16;
        }
        if (IsShadow()) {
            value |= 32;
        }
        writer.gjn(value);
        value = this.GetColorIndex();
        // A color index of 64 is written as 32767; ReadFont passes the stored index through
        // NumberUtil.ᜃ.
        if (value == 64) {
            value = 32767;
        }
        writer.gjn(value);
        // Boldness is written as weight 700 or 400; ReadFont treats any weight of 700 or more as
        // bold.
        writer.gjn(this.IsBold() ? 700 : 400);
        value = 0;
        if (IsSubscript()) {
            value |= 2;
        }
        if (IsSuperscript()) {
            value |= 1;
        }
        writer.gjn(value);
        // Underline styles from 3 up are shifted down by 2 with bit 32 added: style 3 is written
        // as 33 and style 4 as 34. ReadFont keeps the low two bits and adds 2 back when bit 32 is
        // set, so 33 reads back as 3.
        value = (int)GetUnderline();
        if (value >= 3) {
            value = value - 2 | 32;
        }
        writer.gji(value);
        writer.gji((int)family);
        writer.gji((int)charset);
        writer.gji(0);
        // The length is taken from name before it is passed to the writer's buffer. The following
        // flag is 0 when ᜄ on that buffer is true and 1 otherwise, and the same length and flag
        // are passed to the final string write.
        int nameLength = name.Length;
        writer.gig.ᜅ(name);
        writer.gji(nameLength);
        int nameFlags = writer.gig.ᜄ() ? 0 : 1;
        writer.gji(nameFlags);
        writer.ᜀ(ref writer.gig, nameLength, nameFlags);
        writer.ᜊ();
    }
    /// <summary>
    /// Resets to the defaults-source size, theme font and name with the static default color and no
    /// underline.
    /// </summary>
    internal void SetDefaults() {
        DefaultsSource defaults = this.ᝬ();
        this.Initialize(defaults.ᜪ(), Font.aji.ᜀ, defaultColor, SpreadsheetGear.UnderlineStyle.None, defaults.ᜎ(), 0, 0, defaults.DefaultFontName);
    }
    /// <summary>
    /// SetDefaults fills the fields, then initialFlags replaces the whole flag word, including the
    /// top bit that Initialize preserved.
    /// </summary>
    internal Font(Font.FontTable table, Font.aji initialFlags) : base(table) {
        this.SetDefaults();
        flags = initialFlags;
    }
    /// <summary>
    /// Used by NewItem; only the name is set to empty, the other fields keep their zero values.
    /// </summary>
    private Font(Font.FontTable table) : base(table) {
        name = "";
    }
    private bool GetBoldBit() {
        return this.IsFlagSet(Font.aji.ᜁ);
    }
    private void SetBoldBit(bool value) {
        this.ChangeFlag(Font.aji.ᜁ, value);
    }
    private bool GetItalicBit() {
        return this.IsFlagSet(Font.aji.ᜂ);
    }
    private void SetItalicBit(bool value) {
        this.ChangeFlag(Font.aji.ᜂ, value);
    }
    private bool GetOutlineBit() {
        return this.IsFlagSet(Font.aji.ᜄ);
    }
    private void SetOutlineBit(bool value) {
        this.ChangeFlag(Font.aji.ᜄ, value);
    }
    private bool GetShadowBit() {
        return this.IsFlagSet(Font.aji.ᜅ);
    }
    private void SetShadowBit(bool value) {
        this.ChangeFlag(Font.aji.ᜅ, value);
    }
    private bool GetCondenseBit() {
        return this.IsFlagSet(Font.aji.ᜈ);
    }
    private void SetCondenseBit(bool value) {
        this.ChangeFlag(Font.aji.ᜈ, value);
    }
    private bool GetExtendBit() {
        return this.IsFlagSet(Font.aji.ᜉ);
    }
    private void SetExtendBit(bool value) {
        this.ChangeFlag(Font.aji.ᜉ, value);
    }
    private bool GetStrikeBit() {
        return this.IsFlagSet(Font.aji.ᜃ);
    }
    private void SetStrikeBit(bool value) {
        this.ChangeFlag(Font.aji.ᜃ, value);
    }
    private bool GetSubscriptBit() {
        return this.IsFlagSet(Font.aji.ᜆ);
    }
    private void SetSubscriptBit(bool value) {
        this.ChangeFlag(Font.aji.ᜆ, value);
    }
    private bool GetSuperscriptBit() {
        return this.IsFlagSet(Font.aji.ᜇ);
    }
    private void SetSuperscriptBit(bool value) {
        this.ChangeFlag(Font.aji.ᜇ, value);
    }
    private bool IsFlagSet(Font.aji flag) {
        return (flags & flag) != 0;
    }
    /// <summary>
    /// Sets or clears a single bit; every Set…Bit helper goes through here.
    /// </summary>
    private void ChangeFlag(Font.aji flag, bool value) {
        if (value) {
            flags |= flag;
            return;
        }
        flags &= ~flag;
    }
    private SpreadsheetGear.UnderlineStyle GetUnderlineValue() {
        return (SpreadsheetGear.UnderlineStyle)underline;
    }
    private void SetUnderlineValue(SpreadsheetGear.UnderlineStyle value) {
        underline = (byte)value;
    }
    private SpreadsheetGear.Themes.ThemeFont GetThemeFontValue() {
        return (SpreadsheetGear.Themes.ThemeFont)themeFont;
    }
    private void SetThemeFontValue(SpreadsheetGear.Themes.ThemeFont value) {
        themeFont = (byte)value;
    }
    /// <summary>
    /// Returns only the ᜟ group of "set" bits, the same group MergeFrom adds to flags.
    /// </summary>
    internal Font.aji GetStoredAttributes() {
        return flags & Font.aji.ᜟ;
    }
    /// <summary>
    /// A null font counts as having no stored attributes, so null equals a font with none set.
    /// </summary>
    internal static bool AreFlagsEqual(Font first, Font second) {
        Font.aji firstFlags = first != null ? first.GetStoredAttributes() : 0;
        Font.aji secondFlags = second != null ? second.GetStoredAttributes() : 0;
        return firstFlags == secondFlags;
    }
    internal bool IsBoldSet() {
        return (flags & Font.aji.ᜑ) != 0;
    }
    internal void SetBoldSet(bool value) {
        if (value) {
            flags |= Font.aji.ᜑ;
            return;
        }
        // The mask clears only the bold "set" bit (0x80000); each Set…Set method below uses the
        // complement of its own bit the same way.
        flags &= (Font.aji)4294443007u;
    }
    internal bool IsBoldOrItalicSet() {
        // Tests the bold "set" bit and the italic "set" bit (0x80000 | 0x100000) together.
        return (flags & (Font.aji)1572864u) != 0;
    }
    internal bool IsItalicSet() {
        return (flags & (Font.aji)1048576u) != 0;
    }
    internal void SetItalicSet(bool value) {
        if (value) {
            flags |= (Font.aji)1048576u;
            return;
        }
        flags &= (Font.aji)4293918719u;
    }
    internal bool IsColorSet() {
        return (flags & (Font.aji)33554432u) != 0;
    }
    internal void SetColorSet(bool value) {
        if (value) {
            flags |= (Font.aji)33554432u;
            return;
        }
        flags &= (Font.aji)4261412863u;
    }
    internal bool IsHeightSet() {
        return (flags & (Font.aji)67108864u) != 0;
    }
    internal void SetHeightSet(bool value) {
        if (value) {
            flags |= (Font.aji)67108864u;
            return;
        }
        flags &= (Font.aji)4227858431u;
    }
    internal bool IsNameSet() {
        return (flags & Font.aji.ᜎ) != 0;
    }
    internal void SetNameSet(bool value) {
        if (value) {
            flags |= Font.aji.ᜎ;
            return;
        }
        flags &= (Font.aji)4294901759u;
    }
    internal bool IsStrikeSet() {
        return (flags & (Font.aji)2097152u) != 0;
    }
    internal void SetStrikeSet(bool value) {
        if (value) {
            flags |= (Font.aji)2097152u;
            return;
        }
        flags &= (Font.aji)4292870143u;
    }
    internal bool IsUnderlineSet() {
        return (flags & (Font.aji)134217728u) != 0;
    }
    internal void SetUnderlineSet(bool value) {
        if (value) {
            flags |= (Font.aji)134217728u;
            return;
        }
        flags &= (Font.aji)4160749567u;
    }
    internal bool IsVertAlignSet() {
        return (flags & (Font.aji)268435456u) != 0;
    }
    internal void SetVertAlignSet(bool value) {
        if (value) {
            flags |= (Font.aji)268435456u;
            return;
        }
        flags &= (Font.aji)4026531839u;
    }
    internal Font.aji GetFlags() {
        return flags;
    }
    internal bool IsDirty() {
        return (flags & Font.aji.ᜌ) != 0;
    }
    internal void ClearPending() {
        // Clears only bit 0x4000, one of the two bits GetKeyFlags drops when the top bit is set.
        flags &= (Font.aji)4294950911u;
    }
    internal void MarkDirty() {
        flags |= Font.aji.ᜌ;
    }
    internal void MarkReadOnly() {
        flags |= (Font.aji)2147483648u;
    }
    internal void ClearTransientFlags() {
        // Keeps the ᜋ, ᜌ, ᜍ and ᜟ groups and clears everything else, including the top bit unless
        // one of these groups contains it.
        flags &= Font.aji.ᜋ | Font.aji.ᜌ | Font.aji.ᜍ | Font.aji.ᜟ;
    }
    internal void ClearSpecialFlags() {
        // Keeps the low 16 bits and the top bit and clears bits 16 to 30, which include the "set"
        // bits used in this class.
        flags &= (Font.aji)2147549183u;
    }
    /// <summary>
    /// Table holding the fonts of one read context; it reads and writes the font lists and the
    /// rich-text runs that refer to fonts.
    /// </summary>
    internal class FontTable : RecordBase<Font, Font.FontTable>.RecordEntry {
        internal FontTable(ReadContext context) : base(context, 1) {
        }
        internal void ReleaseFont(Font font) {
            font.ReleaseData();
        }
        internal void ReleaseAll() {
            // Releases each font's data block; order does not matter.
            ForEachUnordered(new System.Action<Font>(this.ReleaseFont));
        }
        /// <summary>
        /// Builds a new run array with the same positions, replacing each run's font by the one ᜅ
        /// returns. With addReference true, dla is called on every returned font.
        /// </summary>
        internal RunList.RunEntry[] RemapRuns(RunList.RunEntry[] runs, ReadContext context, bool addReference) {
            RunList.RunEntry[] result = new RunList.RunEntry[runs.Length];
            for (int i = 0; i < runs.Length; i++) {
                int position = runs[i].ᜁ();
                Font font = this.ᜅ(runs[i].ᜀ());
                result[i] = new RunList.RunEntry(position, font);
                if (addReference) {
                    font.dla();
                }
            }
            return result;
        }
        /// <summary>
        /// Builds a font with only size, style bits and name given, the default color and no
        /// underline or theme font, and returns the font that ᜄ yields rather than the one built
        /// here.
        /// </summary>
        internal Font CreateFont(int height, Font.aji flags, string name) {
            Font font = this.ᜐ();
            font.Initialize(height, flags, Font.defaultColor, SpreadsheetGear.UnderlineStyle.None, SpreadsheetGear.Themes.ThemeFont.None, 0, 0, name);
            return this.ᜄ(font);
        }
        internal override Font NewItem() {
            return new Font(this);
        }
        /// <summary>
        /// Reads one binary font record in the layout that WriteBinary writes and turns its bit
        /// fields into style flags.
        /// </summary>
        internal Font ReadFont(IBinaryWriter reader) {
            ushort height = reader.ᜠ();
            ushort attributes = reader.ᜠ();
            Font.aji flags = Font.aji.ᜀ;
            if ((attributes & 2) != 0) {
                flags |= Font.aji.ᜂ;
            }
            if ((attributes & 8) != 0) {
                flags |= Font.aji.ᜃ;
            }
            if ((attributes & 16) != 0) {
                flags |= Font.aji.ᜄ;
            }
            if ((attributes & 32) != 0) {
                flags |= Font.aji.ᜅ;
            }
            // The raw color index is passed through NumberUtil.ᜃ and narrowed to 16 bits before
            // use.
            ushort colorIndex = (ushort)NumberUtil.ᜃ(reader.ᜠ());
            if (reader.ᜠ() >= 700) {
                flags |= Font.aji.ᜁ;
            }
            attributes = reader.ᜠ();
            if ((attributes & 2) != 0) {
                flags |= Font.aji.ᜆ;
            }
            if ((attributes & 1) != 0) {
                flags |= Font.aji.ᜇ;
            }
            attributes = reader.gjk();
            SpreadsheetGear.UnderlineStyle underline = (SpreadsheetGear.UnderlineStyle)(attributes & 3);
            // Bit 32 only matters when the low two bits give a style other than None; see the
            // worked numbers in WriteBinary.
            if (underline != SpreadsheetGear.UnderlineStyle.None && (attributes & 32) != 0) {
                underline = (SpreadsheetGear.UnderlineStyle)((int)underline + 2);
            }
            byte family = reader.gjk();
            byte charset = reader.gjk();
            // Skips the byte that WriteBinary writes as zero.
            reader.gjg(1);
            int nameLength = reader.gjk();
            int nameFlags = reader.gjk();
            reader.ᜀ(nameLength, nameFlags, ref reader.gje().icz);
            Font font = this.ᜐ();
            // Heights below 20 are raised to 20, as ReadFontProperty does for sz.
            if (height < 20) {
                height = 20;
            }
            string name = reader.gje().icz.ToString();
            // A name that FontNames.ᜂ rejects is replaced by the reader's default font name.
            if (!FontNames.ᜂ(name)) {
                name = reader.gje().DefaultFontName;
            }
            font.Initialize(height, flags, Color.ᜂ(colorIndex), underline, SpreadsheetGear.Themes.ThemeFont.None, family, charset, name);
            font = this.ᜄ(font);
            // The returned font, not the one built above, is passed on to the reader's state.
            reader.ghz.ᜆ.ᜀ(font);
            return font;
        }
        /// <summary>
        /// Reads the fonts element; a count attribute, when present, is used to grow the table
        /// first, and each child is then handled by ReadFontEntry.
        /// </summary>
        internal void ReadFonts(IStyleReader reader) {
            Font.FontTable.FontEntryReader entryReader = new Font.FontTable.FontEntryReader();
            entryReader.reader = reader;
            entryReader.table = this;
            int count;
            if (entryReader.reader.ᜁ("count", out count)) {
                CheckGrowSize(count);
            }
            entryReader.reader.ᜂ(new ChangeHandler(entryReader.ReadFontEntry));
        }
        /// <summary>
        /// Clears the text buffer to length 0, reads one shared-string item into it, and hands back
        /// the text and the runs (null when there are none).
        /// </summary>
        internal void ReadSharedStrings(IStyleReader reader, ref RunList text, out RunList.RunEntry[] runs) {
            Font.FontTable.SharedStringReader itemReader = new Font.FontTable.SharedStringReader();
            itemReader.reader = reader;
            itemReader.table = this;
            itemReader.text = text;
            itemReader.text.ᜅ(0);
            itemReader.runs = null;
            itemReader.reader.ᜁ(new ChangeHandler(itemReader.ReadSharedStringItem));
            text = itemReader.text;
            runs = itemReader.runs;
        }
        /// <summary>
        /// Writes plain text as one t element when there are no runs; otherwise writes one r per
        /// segment. For text of length 10 with runs at 0 and 4, it writes r(rPr, t[0..4)) then
        /// r(rPr, t[4..10)); with a single run at 3, the first r has no rPr and covers 0..3.
        /// </summary>
        internal void WriteRichText(IStyleWriter writer, string elementName, ref RunList text, RunList.RunEntry[] runs) {
            writer.ᜁ(elementName);
            if (runs == null) {
                writer.ᜂ("t", ref text);
            } else {
                int position = 0;
                int runIndex = 0;
                while (position < text.ᜇ()) {
                    writer.ᜁ("r");
                    // A run's font is written only when the run starts exactly at the current
                    // position; segments before the first run have no rPr.
                    if (runIndex < runs.Length && position == runs[runIndex].ᜁ()) {
                        runs[runIndex].ᜀ().WriteTo(writer, true, Font.aji.ᜀ);
                        runIndex++;
                    }
                    // The segment ends at the next run's start, or at the end of the text after
                    // the last run.
                    int end = runIndex < runs.Length ? runs[runIndex].ᜁ() : text.ᜇ();
                    writer.ᜀ("t", ref text, position, end - position);
                    position = end;
                    writer.ᜇ();
                }
            }
            writer.ᜇ();
        }
        /// <summary>
        /// Reads the children of one r element, adding text to the shared buffer and a run entry
        /// when an rPr came first.
        /// </summary>
        private void ReadRichTextRun(IStyleReader reader, ref RunList text, ref RunList.RunEntry[] runs) {
            Font.FontTable.RichTextRunReader runReader = new Font.FontTable.RichTextRunReader();
            runReader.reader = reader;
            runReader.table = this;
            runReader.currentFont = null;
            runReader.text = text;
            runReader.runs = runs;
            runReader.reader.ᜂ(new ChangeHandler(runReader.ReadRichTextItem));
            text = runReader.text;
            runs = runReader.runs;
        }
        /// <summary>
        /// Writes every font with full output and nothing forced; the count attribute is the list
        /// length.
        /// </summary>
        internal void WriteFonts(IStyleWriter writer, System.Collections.Generic.List<Font> fonts) {
            writer.ᜁ("fonts");
            int count = fonts.Count;
            writer.ᜀ("count", count);
            for (int i = 0; i < count; i++) {
                fonts[i].WriteTo(writer, false, Font.aji.ᜀ);
            }
            writer.ᜇ();
        }
        /// <summary>
        /// Each font element read here starts from the default size and name before its children
        /// are read, so missing properties take defaults rather than earlier values.
        /// </summary>
        internal void ReadDefaultFont(IStyleReader reader) {
            Font font = this.ᜐ();
            font.Initialize(this.ᜊ().ᜪ(), Font.aji.ᜀ, Font.defaultColor, SpreadsheetGear.UnderlineStyle.None, SpreadsheetGear.Themes.ThemeFont.None, 0, 0, this.ᜊ().DefaultFontName);
            font.ReadFrom(reader, false);
            font = this.ᜄ(font);
            reader.ᜇ().cri.ᜆ.ᜀ(font);
        }
        /// <summary>
        /// The font returned by eke gets index 0 and is written four times; every other font
        /// visited gets the next index from 4 up and is written once.
        /// </summary>
        internal void WriteBinaryFonts(IBinaryWriter writer) {
            Font.FontTable.FontIndexAssigner assigner = new Font.FontTable.FontIndexAssigner();
            assigner.writer = writer;
            assigner.defaultFont = this.ᜉ().eke();
            ((IIndexed<Font>)assigner.defaultFont).ᜈ(0);
            for (int i = 0; i < 4; i++) {
                assigner.defaultFont.WriteBinary(assigner.writer);
            }
            assigner.nextIndex = 4;
            this.ᜀ(new System.Action<Font>(assigner.AssignFontIndex));
        }
        private sealed class FontEntryReader {
            internal IStyleReader reader;
            internal Font.FontTable table;
            /// <summary>
            /// Only font elements are read; any other child goes to reader.ceo().
            /// </summary>
            internal void ReadFontEntry() {
                string elementName = reader.cem();
                if (elementName == "font") {
                    this.table.ReadDefaultFont(reader);
                    return;
                }
                reader.ceo();
            }
        }
        private sealed class SharedStringReader {
            internal IStyleReader reader;
            internal Font.FontTable table;
            internal RunList text;
            internal RunList.RunEntry[] runs;
            internal void ReadSharedStringItem() {
                string elementName = reader.cem();
                switch (elementName) {
                case "t":
                    // An empty t element adds nothing.
                    if (reader.ᜠ().IsEmptyElement) {
                        break;
                    }
                    bool preserveSpace = false;
                    ((IBoolReader)reader).ᜁ(ref preserveSpace);
                    if (!reader.ᜭ()) {
                        break;
                    }
                    reader.ᜀ(ref this.text, preserveSpace);
                    return;
                case "r":
                    this.table.ReadRichTextRun(reader, ref this.text, ref this.runs);
                    return;
                // Phonetic elements are handed to reader.ᜧ() and add neither text nor runs.
                case "rPh":
                case "phoneticPr":
                    reader.ᜧ();
                    return;
                default:
                    reader.ceo();
                    break;
                }
            }
        }
        private sealed class RichTextRunReader {
            internal IStyleReader reader;
            internal Font.FontTable table;
            internal Font currentFont;
            internal RunList text;
            internal RunList.RunEntry[] runs;
            internal void ReadRichTextItem() {
                string elementName = reader.cem();
                switch (elementName) {
                case "t":
                    // The run starts where the buffer ended before this t, so its position is a
                    // character offset into the whole item.
                    int start = this.text.ᜇ();
                    bool preserveSpace = false;
                    ((IBoolReader)reader).ᜁ(ref preserveSpace);
                    if (!reader.ᜠ().IsEmptyElement && reader.ᜭ()) {
                        reader.ᜀ(ref this.text, preserveSpace);
                    }
                    // Text with no rPr before it joins the preceding run; no run entry is added.
                    if (this.currentFont == null) {
                        break;
                    }
                    this.runs = RunList.RunEntry.aly.ᜀ(this.runs, start, this.currentFont);
                    // Cleared so a following t without its own rPr does not start a new run.
                    this.currentFont = null;
                    return;
                case "rPr":
                    // Each rPr makes a font from the one eke returns, reads the properties into it
                    // and keeps the font that ᜄ returns; it applies to the next t.
                    this.currentFont = this.table.ᜂ(this.table.ᜉ().eke());
                    this.currentFont.ReadFrom(reader, true);
                    this.currentFont = this.table.ᜄ(this.currentFont);
                    return;
                default:
                    reader.ceo();
                    break;
                }
            }
        }
        private sealed class FontIndexAssigner {
            internal IBinaryWriter writer;
            internal Font defaultFont;
            internal int nextIndex;
            /// <summary>
            /// Skips the font already written as index 0, so it is not written a fifth time.
            /// </summary>
            internal void AssignFontIndex(Font font) {
                if (!object.ReferenceEquals(font, defaultFont)) {
                    ((IIndexed<Font>)font).ᜈ(this.nextIndex++);
                    font.WriteBinary(this.writer);
                }
            }
        }
    }
    /// <summary>
    /// Family and charset pair taken from knownDefaults.
    /// </summary>
    private class FontDefaults {
        internal readonly byte Family;
        internal readonly byte Charset;
        internal FontDefaults(int family, int charset) {
            this.Family = (byte)family;
            this.Charset = (byte)charset;
        }
    }
    private sealed class FontElementReader {
        internal IStyleReader reader;
        internal Font font;
        internal bool isRichText;
        internal DefaultsSource defaults;
        /// <summary>
        /// Handles one child of a font or rPr element. Each recognised element stores its value and
        /// sets its "set" bit; boolean elements set the value bit only when reader.ᜎ() returns
        /// true, but always set the "set" bit.
        /// </summary>
        internal void ReadFontProperty() {
            string elementName = reader.cem();
            switch (elementName) {
            case "sz":
                // sz is converted to twentieths and rounded: 10.5 becomes 210; results below 20
                // are raised to 20.
                this.font.height = (ushort)System.Math.Round(reader.ᜍ() * 20d);
                if (this.font.height < 20) {
                    this.font.height = 20;
                }
                this.font.flags = this.font.flags | (Font.aji)67108864u;
                return;
            case "name":
                // A name clears the theme font unless a scheme element has already been read; a
                // scheme read later still sets it.
                if ((this.font.flags & (Font.aji)536870912u) == 0) {
                    this.font.SetThemeFontValue(SpreadsheetGear.Themes.ThemeFont.None);
                }
                // name counts only outside rich text; inside rich text it falls to reader.ceo()
                // after the switch like an unknown element, and rFont below mirrors this the other
                // way round.
                if (!this.isRichText) {
                    this.font.name = reader.ᜌ();
                    this.font.flags = this.font.flags | Font.aji.ᜎ;
                    if (!FontNames.ᜂ(this.font.name)) {
                        this.font.name = this.defaults.DefaultFontName;
                    }
                    return;
                }
                break;
            case "rFont":
                if ((this.font.flags & (Font.aji)536870912u) == 0) {
                    this.font.SetThemeFontValue(SpreadsheetGear.Themes.ThemeFont.None);
                }
                if (this.isRichText) {
                    this.font.name = reader.ᜌ();
                    this.font.flags = this.font.flags | Font.aji.ᜎ;
                    if (!FontNames.ᜂ(this.font.name)) {
                        this.font.name = this.defaults.DefaultFontName;
                    }
                    return;
                }
                break;
            case "b":
                if (reader.ᜎ()) {
                    this.font.flags = this.font.flags | Font.aji.ᜁ;
                }
                this.font.flags = this.font.flags | Font.aji.ᜑ;
                return;
            case "i":
                if (reader.ᜎ()) {
                    this.font.flags = this.font.flags | Font.aji.ᜂ;
                }
                this.font.flags = this.font.flags | (Font.aji)1048576u;
                return;
            case "color":
                this.font.color = reader.ᜀ(true, false);
                // ᜇ is called on the color read before it is stored, and the color "set" bit is
                // marked.
                this.font.color.ᜇ();
                this.font.flags = this.font.flags | (Font.aji)33554432u;
                return;
            case "charset":
                this.font.charset = (byte)reader.cte();
                this.font.flags = this.font.flags | Font.aji.ᜏ;
                return;
            case "family":
                this.font.family = (byte)reader.cte();
                this.font.flags = this.font.flags | Font.aji.ᜐ;
                return;
            case "u":
                this.font.SetUnderlineValue(reader.ctf());
                this.font.flags = this.font.flags | (Font.aji)134217728u;
                return;
            case "strike":
                if (reader.ᜎ()) {
                    this.font.flags = this.font.flags | Font.aji.ᜃ;
                }
                this.font.flags = this.font.flags | (Font.aji)2097152u;
                return;
            case "vertAlign":
                string alignment = reader.ᜠ().GetAttribute("val");
                switch (alignment) {
                case "subscript":
                    this.font.flags = this.font.flags | Font.aji.ᜆ;
                    break;
                case "superscript":
                    this.font.flags = this.font.flags | Font.aji.ᜇ;
                    break;
                case "baseline":
                    break;
                default:
                    // A val other than the three known values goes to reader.ᜐ(); the "set" bit is
                    // marked anyway.
                    reader.ᜐ();
                    break;
                }
                this.font.flags = this.font.flags | (Font.aji)268435456u;
                return;
            case "outline":
                if (reader.ᜎ()) {
                    this.font.flags = this.font.flags | Font.aji.ᜄ;
                }
                this.font.flags = this.font.flags | (Font.aji)1073741824u;
                return;
            case "shadow":
                if (reader.ᜎ()) {
                    this.font.flags = this.font.flags | Font.aji.ᜅ;
                }
                this.font.flags = this.font.flags | (Font.aji)4194304u;
                return;
            case "condense":
                if (reader.ᜎ()) {
                    this.font.flags = this.font.flags | Font.aji.ᜈ;
                }
                this.font.flags = this.font.flags | (Font.aji)8388608u;
                return;
            case "extend":
                if (reader.ᜎ()) {
                    this.font.flags = this.font.flags | Font.aji.ᜉ;
                }
                this.font.flags = this.font.flags | (Font.aji)16777216u;
                return;
            case "scheme":
                // The theme font is parsed from the val attribute by SchemeMap.ᜀ; ReadFrom later
                // uses it to replace the name when a scheme map exists.
                this.font.SetThemeFontValue(SchemeMap.ᜀ(reader.ᜠ().GetAttribute("val")));
                this.font.flags = this.font.flags | (Font.aji)536870912u;
                return;
            }
            // Reached for unknown elements and for name or rFont in the wrong context.
            reader.ceo();
        }
    }
}
