internal partial class CellXf : gf<CellXf, CellXf.XfCollection>, IEquatable<CellXf>
{
    /// <summary>
    /// Cell xfs hash the same fields that the equality below compares, and style xfs fall back to
    /// the base hash to match their identity-only equality. Because of the ushort cast, only the
    /// low 16 bits of flags enter the hash. Tag and the cached ៜ are not used.
    /// </summary>
    public override int GetHashCode()
    {
        if (!IsCellStyle())
        {
            return HashOps.ᜀ(HashOps.ᜀ(HashOps.ᜀ(HashOps.ᜀ(font.GetBaseHashCode(), numberFormat.ᜂ(), border.GetBaseHashCode(), fill.GetBaseHashCode()), (int)(ushort)flags, (int)hAlign, (int)vAlign), (int)readingOrder, (int)indent, parent.GetBaseHashCode()), (int)rotation);
        }
        return GetBaseHashCode();
    }

    /// <summary>
    /// The fill check runs only when border.ᜊ() is false.
    /// </summary>
    internal bool HasExtendedBorderOrFill()
    {
        return border.ᜊ() || fill.ᜁ();
    }

    /// <summary>
    /// Cell xfs are equal when font, number format, border, fill and parent are the very same
    /// objects and flags, both alignments, reading order, rotation and indent all match. A style xf
    /// is equal only to itself. Only this xf's IsCellStyle bit picks the branch; the other xf's
    /// flags are compared inside the cell branch.
    /// </summary>
    bool IEquatable<CellXf>.ឬ(CellXf other)
    {
        if (!IsCellStyle())
        {
            return (object)font == (object)other.font && (object)numberFormat == (object)other.numberFormat && (object)border == (object)other.border && (object)fill == (object)other.fill && flags == other.flags && hAlign == other.hAlign && vAlign == other.vAlign && readingOrder == other.readingOrder && rotation == other.rotation && indent == other.indent && (object)parent == (object)other.parent;
        }
        return (object)this == (object)other;
    }

    /// <summary>
    /// XfCollection.coe creates xfs through this constructor. Formatting is filled in afterwards by
    /// Init, ReadStyle, ReadCellXf or CopyFrom.
    /// </summary>
    internal CellXf(XfCollection owner)
        : base(owner)
    {
    }

    internal bool JustifyLastLine()
    {
        return (flags & XfFlags.JustifyLastLine) != 0;
    }

    /// <summary>
    /// Each boolean setter in this class sets or clears one XfFlags bit and leaves every other bit
    /// untouched.
    /// </summary>
    internal void JustifyLastLine(bool value)
    {
        if (value)
        {
            flags |= XfFlags.JustifyLastLine;
        }
        else
        {
            flags &= ~XfFlags.JustifyLastLine;
        }
    }

    /// <summary>
    /// Returns the font field, the same ChartLayout that the Font setter stores.
    /// </summary>
    internal ChartLayout Border()
    {
        return font;
    }

    /// <summary>
    /// When ᝡ() is nonzero, the new value gets ddp and the old one gets ddr before the swap. When
    /// ᝡ() is zero, the field is replaced with no calls. ddp runs first, so passing the current
    /// font calls ddp and then ddr on the same object. A null on either side skips its call.
    /// </summary>
    internal void Font(ChartLayout value)
    {
        if (this.ᝡ() != 0u)
        {
            if (value != null)
            {
                value.ddp();
            }
            if (font != null)
            {
                font.ddr();
            }
        }
        font = value;
    }

    internal Format NumberFormat()
    {
        return numberFormat;
    }

    /// <summary>
    /// Unlike the font, border and fill setters, this setter never makes ddp or ddr calls, whatever
    /// ᝡ() returns.
    /// </summary>
    internal void NumberFormat(Format value)
    {
        numberFormat = value;
    }

    internal bool Hidden()
    {
        return (flags & XfFlags.Hidden) != 0;
    }

    internal void Hidden(bool value)
    {
        if (value)
        {
            flags |= XfFlags.Hidden;
        }
        else
        {
            flags &= ~XfFlags.Hidden;
        }
    }

    /// <summary>
    /// This bit splits xfs into styles and cell formats. It chooses identity or field equality,
    /// decides whether parent is set, flips how apply attributes are read and written in XML, and
    /// decides whether WriteRecord packs a parent index.
    /// </summary>
    internal bool IsCellStyle()
    {
        return (flags & XfFlags.IsCellStyle) != 0;
    }

    internal void IsCellStyle(bool value)
    {
        if (value)
        {
            flags |= XfFlags.IsCellStyle;
        }
        else
        {
            flags &= ~XfFlags.IsCellStyle;
        }
    }

    internal bool QuotePrefix()
    {
        return (flags & XfFlags.QuotePrefix) != 0;
    }

    internal void QuotePrefix(bool value)
    {
        if (value)
        {
            flags |= XfFlags.QuotePrefix;
        }
        else
        {
            flags &= ~XfFlags.QuotePrefix;
        }
    }

    internal bool Locked()
    {
        return (flags & XfFlags.Locked) != 0;
    }

    internal void Locked(bool value)
    {
        if (value)
        {
            flags |= XfFlags.Locked;
        }
        else
        {
            flags &= ~XfFlags.Locked;
        }
    }

    internal SpreadsheetGear.HAlign GetHAlign()
    {
        return (SpreadsheetGear.HAlign)hAlign;
    }

    /// <summary>
    /// hAlign is kept as one byte. ReadCellXf fills it from three bits and ReadAlignment fills it
    /// from the parsed attribute.
    /// </summary>
    internal void HAlign(SpreadsheetGear.HAlign value)
    {
        hAlign = (byte)value;
    }

    internal int Indent()
    {
        return indent;
    }

    /// <summary>
    /// The byte cast keeps only the low 8 bits, so 260 becomes 4. WriteRecord can pack only 0–15
    /// and sends larger values as an Indent operand.
    /// </summary>
    internal void Indent(int value)
    {
        indent = (byte)value;
    }

    /// <summary>
    /// Returns the border field as stored, with no copy.
    /// </summary>
    internal ឆ Border2()
    {
        return border;
    }

    /// <summary>
    /// Follows the same ddp/ddr rule as the Font setter. CopyBorder, SetBorder, WithBorders and
    /// MergeStyle assign the border field directly and skip that rule.
    /// </summary>
    internal void Border(ឆ value)
    {
        if (this.ᝡ() != 0u)
        {
            if (value != null)
            {
                value.ddp();
            }
            if (border != null)
            {
                border.ddr();
            }
        }
        border = value;
    }

    internal ស Fill()
    {
        return fill;
    }

    /// <summary>
    /// Follows the same ddp/ddr rule as the Font setter, gated on ᝡ().
    /// </summary>
    internal void Fill(ស value)
    {
        if (this.ᝡ() != 0u)
        {
            if (value != null)
            {
                value.ddp();
            }
            if (fill != null)
            {
                fill.ddr();
            }
        }
        fill = value;
    }

    /// <summary>
    /// Rotation is stored as one unsigned byte. Values 0–90 come back unchanged. Values 91–180 come
    /// back as 90 minus the stored value, so 135 yields -45 and 180 yields -90. Anything above 180
    /// yields 255.
    /// </summary>
    internal int TextRotation()
    {
        int value = rotation;
        if (value <= 90)
        {
            return value;
        }
        if (value <= 180)
        {
            return 90 - value;
        }
        return 255;
    }

    /// <summary>
    /// Inverse of the getter: non-negative values are stored as given, and negatives as 90 minus
    /// the value, so -45 becomes 135 and -90 becomes 180. The byte cast wraps anything outside
    /// 0–255, so 300 becomes 44 and -166 becomes 0.
    /// </summary>
    internal void TextRotation(int value)
    {
        if (value >= 0)
        {
            rotation = (byte)value;
        }
        else
        {
            rotation = (byte)(90 - value);
        }
    }

    /// <summary>
    /// Reads the QuotePrefix bit, the same bit QuotePrefix() reads; SetIsCell writes that bit too.
    /// </summary>
    internal bool IsCell()
    {
        return (flags & XfFlags.QuotePrefix) != 0;
    }

    internal void SetIsCell(bool value)
    {
        if (value)
        {
            flags |= XfFlags.QuotePrefix;
        }
        else
        {
            flags &= ~XfFlags.QuotePrefix;
        }
    }

    internal int ReadingOrder()
    {
        return readingOrder;
    }

    /// <summary>
    /// Stored as a byte. ReadCellXf fills it from two bits, so the binary path gives 0–3.
    /// </summary>
    internal void ReadingOrder(int value)
    {
        readingOrder = (byte)value;
    }

    internal bool ShrinkToFit()
    {
        return (flags & XfFlags.ShrinkToFit) != 0;
    }

    internal void ShrinkToFit(bool value)
    {
        if (value)
        {
            flags |= XfFlags.ShrinkToFit;
        }
        else
        {
            flags &= ~XfFlags.ShrinkToFit;
        }
    }

    /// <summary>
    /// Returns this typed as CellXf for the generic base gf&lt;CellXf, XfCollection&gt;.
    /// </summary>
    internal override CellXf Self()
    {
        return this;
    }

    /// <summary>
    /// An Apply bit marks a group this xf sets for itself. Apply copies a group from the parent
    /// only when neither this xf nor the parent has the group's bit.
    /// </summary>
    internal bool ApplyNumberFormat()
    {
        return (flags & XfFlags.ApplyNumberFormat) != 0;
    }

    internal void ApplyNumberFormat(bool value)
    {
        if (value)
        {
            flags |= XfFlags.ApplyNumberFormat;
        }
        else
        {
            flags &= ~XfFlags.ApplyNumberFormat;
        }
    }

    internal bool ApplyFont()
    {
        return (flags & XfFlags.ApplyFont) != 0;
    }

    internal void ApplyFont(bool value)
    {
        if (value)
        {
            flags |= XfFlags.ApplyFont;
        }
        else
        {
            flags &= ~XfFlags.ApplyFont;
        }
    }

    internal bool ApplyAlignment()
    {
        return (flags & XfFlags.ApplyAlignment) != 0;
    }

    internal void ApplyAlignment(bool value)
    {
        if (value)
        {
            flags |= XfFlags.ApplyAlignment;
        }
        else
        {
            flags &= ~XfFlags.ApplyAlignment;
        }
    }

    internal bool ApplyBorder()
    {
        return (flags & XfFlags.ApplyBorder) != 0;
    }

    internal void ApplyBorder(bool value)
    {
        if (value)
        {
            flags |= XfFlags.ApplyBorder;
        }
        else
        {
            flags &= ~XfFlags.ApplyBorder;
        }
    }

    internal bool ApplyFill()
    {
        return (flags & XfFlags.ApplyFill) != 0;
    }

    internal void ApplyFill(bool value)
    {
        if (value)
        {
            flags |= XfFlags.ApplyFill;
        }
        else
        {
            flags &= ~XfFlags.ApplyFill;
        }
    }

    internal bool ApplyProtection()
    {
        return (flags & XfFlags.ApplyProtection) != 0;
    }

    internal void ApplyProtection(bool value)
    {
        if (value)
        {
            flags |= XfFlags.ApplyProtection;
        }
        else
        {
            flags &= ~XfFlags.ApplyProtection;
        }
    }

    /// <summary>
    /// Each Inherits getter is the negation of the matching Apply bit. Each paired setter stores
    /// the inverse, so passing true clears the Apply bit.
    /// </summary>
    internal bool InheritsNumberFormat()
    {
        return (flags & XfFlags.ApplyNumberFormat) == 0;
    }

    internal void InheritsNumberFormat(bool value)
    {
        if (!value)
        {
            flags |= XfFlags.ApplyNumberFormat;
        }
        else
        {
            flags &= ~XfFlags.ApplyNumberFormat;
        }
    }

    internal bool InheritsFont()
    {
        return (flags & XfFlags.ApplyFont) == 0;
    }

    internal void InheritsFont(bool value)
    {
        if (!value)
        {
            flags |= XfFlags.ApplyFont;
        }
        else
        {
            flags &= ~XfFlags.ApplyFont;
        }
    }

    internal bool InheritsAlignment()
    {
        return (flags & XfFlags.ApplyAlignment) == 0;
    }

    /// <summary>
    /// Inverse setter for ApplyAlignment, paired with InheritsAlignment: true clears the bit and
    /// false sets it.
    /// </summary>
    internal void Reserved(bool value)
    {
        if (!value)
        {
            flags |= XfFlags.ApplyAlignment;
        }
        else
        {
            flags &= ~XfFlags.ApplyAlignment;
        }
    }

    internal bool InheritsBorder()
    {
        return (flags & XfFlags.ApplyBorder) == 0;
    }

    /// <summary>
    /// Inverse setter for ApplyBorder, paired with InheritsBorder: true clears the bit and false
    /// sets it.
    /// </summary>
    internal void Reserved2(bool value)
    {
        if (!value)
        {
            flags |= XfFlags.ApplyBorder;
        }
        else
        {
            flags &= ~XfFlags.ApplyBorder;
        }
    }

    internal bool InheritsFill()
    {
        return (flags & XfFlags.ApplyFill) == 0;
    }

    /// <summary>
    /// Inverse setter for ApplyFill, paired with InheritsFill: true clears the bit and false sets
    /// it.
    /// </summary>
    internal void ReadPatterns(bool value)
    {
        if (!value)
        {
            flags |= XfFlags.ApplyFill;
        }
        else
        {
            flags &= ~XfFlags.ApplyFill;
        }
    }

    internal bool InheritsProtection()
    {
        return (flags & XfFlags.ApplyProtection) == 0;
    }

    internal void InheritsProtection(bool value)
    {
        if (!value)
        {
            flags |= XfFlags.ApplyProtection;
        }
        else
        {
            flags &= ~XfFlags.ApplyProtection;
        }
    }

    /// <summary>
    /// Equality, hashing, CopyFrom and the readers and writers never read tag.
    /// </summary>
    internal object Tag()
    {
        return tag;
    }

    internal void Tag(object value)
    {
        tag = value;
    }

    internal SpreadsheetGear.VAlign VAlign()
    {
        return (SpreadsheetGear.VAlign)vAlign;
    }

    internal void VAlign(SpreadsheetGear.VAlign value)
    {
        vAlign = (byte)value;
    }

    /// <summary>
    /// True for any stored byte other than 0, including the 91–180 encodings and values above 180.
    /// </summary>
    internal bool HasRotation()
    {
        return rotation != 0;
    }

    internal bool WrapText()
    {
        return (flags & XfFlags.WrapText) != 0;
    }

    internal void WrapText(bool value)
    {
        if (value)
        {
            flags |= XfFlags.WrapText;
        }
        else
        {
            flags &= ~XfFlags.WrapText;
        }
    }

    /// <summary>
    /// Passes the absolute value of TextRotation to ᝫ().ᜀ, so 45 and -45 both pass 45 and a stored
    /// 200 passes 255. It then calls ddp on each non-null font, border, fill and parent. Dispose
    /// calls ddr on the same four references.
    /// </summary>
    internal override void Release()
    {
        this.ᝫ().ᜀ(System.Math.Abs(TextRotation()));
        if (font != null)
        {
            font.ddp();
        }
        if (border != null)
        {
            border.ddp();
        }
        if (fill != null)
        {
            fill.ddp();
        }
        if (parent != null)
        {
            parent.ddp();
        }
    }

    /// <summary>
    /// Clears the component references and the cache after base.Reset, without any ddr calls. Flags
    /// and the scalar fields are not touched here.
    /// </summary>
    internal override void Reset()
    {
        base.Reset();
        font = null;
        fill = null;
        border = null;
        numberFormat = null;
        Cache(null);
        parent = null;
    }

    /// <summary>
    /// Source may belong to another workbook or collection. Font, border and fill always pass
    /// through this workbook's own collections via ᜅ. The number format is reused only when both
    /// xfs share ᝫ(), and is otherwise mapped through ᜤ().ᜀ. Flags and scalar fields are copied
    /// verbatim. The parent is then settled by one of three cases, and dds() runs last.
    /// </summary>
    internal override void CopyFrom(CellXf source)
    {
        font = this.ᝫ().ᜣ().ᜅ(source.font);
        numberFormat = (object)this.ᝫ() == (object)source.ᝫ() ? source.numberFormat : this.ᝫ().ᜤ().ᜀ(source.numberFormat);
        border = this.ᝫ().ekg().ᜅ(source.border);
        fill = this.ᝫ().ekh().ᜅ(source.fill);
        flags = source.flags;
        hAlign = source.hAlign;
        vAlign = source.vAlign;
        readingOrder = source.readingOrder;
        rotation = source.rotation;
        indent = source.indent;
        // This runs after flags were copied, so it reflects source. A style copied into a cell-xf
        // collection becomes a cell xf based on source, with IsCellStyle and all six Apply bits
        // cleared. A style copied into a style collection keeps whatever parent it already had.
        if (IsCellStyle())
        {
            if (!this.ᝪ().IsStyleCollection())
            {
                flags &= ~(XfFlags.IsCellStyle | XfFlags.ApplyNumberFormat | XfFlags.ApplyFont | XfFlags.ApplyAlignment | XfFlags.ApplyBorder | XfFlags.ApplyFill | XfFlags.ApplyProtection);
                parent = source;
            }
        }
        else if ((object)this.ᝪ() == (object)source.ᝪ())
        {
            // Both xfs are in the same collection, so the parent style object is shared as it is.
            parent = source.parent;
        }
        else
        {
            // In a different collection, the source's parent style is found through its cached ៜ,
            // so source.parent must be set. Built-in entries (ᜃ() true) are looked up by ᜅ() and
            // ᜆ(), and others by the styles indexer. If no entry is found, ᜁ creates one and it
            // gets a ddp. The parent becomes that entry's ᜋ().
            ៜ.ami styles = this.ᝫ().ᜎ();
            ៜ sourceStyle = source.parent.Cache();
            if (sourceStyle.ᜃ())
            {
                ៜ builtInStyle = styles.ᜀ(sourceStyle.ᜅ(), sourceStyle.ᜆ());
                parent = builtInStyle.ᜋ();
            }
            else
            {
                ៜ style = styles[sourceStyle];
                if (style == null)
                {
                    style = styles.ᜁ(sourceStyle);
                    style.ddp();
                }
                parent = style.ᜋ();
            }
        }
        dds();
    }

    /// <summary>
    /// Compares the border references, not their contents.
    /// </summary>
    internal bool SharesBorder(CellXf other)
    {
        return (object)border == (object)other.border;
    }

    /// <summary>
    /// Assigns the other xf's border object directly, with no ddp or ddr calls.
    /// </summary>
    internal void CopyBorder(CellXf other)
    {
        border = other.border;
    }

    /// <summary>
    /// When border.ᜀ(borders) returns the same border object, this xf is returned untouched.
    /// Otherwise a clone from owner.ᜂ(this) takes the new border, and whatever owner.ᜄ yields for
    /// that clone is returned. This xf itself is never modified.
    /// </summary>
    internal CellXf WithBorders(ច[] borders)
    {
        ឆ updated = border.ᜀ(borders);
        if ((object)updated != (object)border)
        {
            XfCollection owner = this.ᝪ();
            CellXf copy = owner.ᜂ(this);
            copy.border = updated;
            return owner.ᜄ(copy);
        }
        return this;
    }

    /// <summary>
    /// Has the same shape as WithBorders, with the border produced by border.ᜂ(other.border). No
    /// other field of other is used.
    /// </summary>
    internal CellXf MergeStyle(CellXf other)
    {
        ឆ updated = border.ᜂ(other.border);
        if ((object)updated != (object)border)
        {
            XfCollection owner = this.ᝪ();
            CellXf copy = owner.ᜂ(this);
            copy.border = updated;
            return owner.ᜄ(copy);
        }
        return this;
    }

    /// <summary>
    /// True only when flag is clear in both sets. For example, with ApplyFont set on the xf alone
    /// it returns false, and Apply keeps the xf's own font.
    /// </summary>
    private static bool NeitherHas(XfFlags first, XfFlags second, XfFlags flag)
    {
        if ((first & flag) == 0 && (second & flag) == 0)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Pulls each formatting group from the parent when NeitherHas holds for that group. Font,
    /// border and fill swaps call ddp on the parent's object and ddr on the dropped one, but only
    /// when ᝯ() is nonzero or force is true. The number format and the bit groups are copied with
    /// no calls. A null parent throws at the first flags read.
    /// </summary>
    internal void Apply(bool force)
    {
        uint refCount = this.ᝯ();
        bool adjustRefs = refCount != 0u | force;
        CellXf style = Parent();
        if (NeitherHas(Flags(), style.Flags(), XfFlags.ApplyNumberFormat))
        {
            numberFormat = style.numberFormat;
        }
        if (NeitherHas(Flags(), style.Flags(), XfFlags.ApplyFont))
        {
            ChartLayout styleFont = Parent().font;
            if (adjustRefs)
            {
                styleFont.ddp();
                font.ddr();
            }
            font = styleFont;
        }
        if (NeitherHas(Flags(), style.Flags(), XfFlags.ApplyAlignment))
        {
            // Clears WrapText, JustifyLastLine and ShrinkToFit, then ORs in the parent's
            // AlignmentFlags bits. Horizontal and vertical alignment, indent and rotation are
            // copied as one block; reading order stays as it is.
            flags = flags & ~(XfFlags.WrapText | XfFlags.JustifyLastLine | XfFlags.ShrinkToFit) | style.flags & XfFlags.AlignmentFlags;
            hAlign = style.hAlign;
            vAlign = style.vAlign;
            indent = style.indent;
            rotation = style.rotation;
        }
        if (NeitherHas(Flags(), style.Flags(), XfFlags.ApplyBorder))
        {
            ឆ styleBorder = Parent().border;
            if (adjustRefs)
            {
                styleBorder.ddp();
                border.ddr();
            }
            border = styleBorder;
        }
        if (NeitherHas(Flags(), style.Flags(), XfFlags.ApplyFill))
        {
            ស styleFill = Parent().fill;
            if (adjustRefs)
            {
                styleFill.ddp();
                fill.ddr();
            }
            fill = styleFill;
        }
        if (NeitherHas(Flags(), style.Flags(), XfFlags.ApplyProtection))
        {
            // Locked and Hidden are cleared and replaced by the parent's ProtectionFlags bits.
            flags = flags & ~(XfFlags.Locked | XfFlags.Hidden) | style.flags & XfFlags.ProtectionFlags;
        }
        // base.ᜀ gets the ᝯ() value read before any change.
        base.ᜀ(refCount);
    }

    internal XfFlags Flags()
    {
        return flags;
    }

    /// <summary>
    /// Replaces the whole flag set without touching components or the parent.
    /// </summary>
    internal void Flags(XfFlags value)
    {
        flags = value;
    }

    /// <summary>
    /// A lazy clone for ApplyRecords. On the first call value is null and gets a copy of the
    /// current font from ᜣ().ᜂ. Later calls return that same working copy, so several records edit
    /// one object.
    /// </summary>
    internal ChartLayout Font(ref ChartLayout value)
    {
        if (value == null)
        {
            value = this.ᝫ().ᜣ().ᜂ(font);
        }
        return value;
    }

    /// <summary>
    /// The same lazy clone as Font(ref), for the fill via ekh().ᜂ.
    /// </summary>
    internal ស FillOrDefault(ref ស value)
    {
        if (value == null)
        {
            value = this.ᝫ().ekh().ᜂ(fill);
        }
        return value;
    }

    /// <summary>
    /// Clones the border on first use, reads one color from reader into the edge at index, and
    /// stores the edge back with borders.ᜀ(index, edge).
    /// </summary>
    internal void WriteBorder(ChartBinaryReader reader, ref ឆ borders, SpreadsheetGear.BordersIndex index)
    {
        if (borders == null)
        {
            borders = this.ᝫ().ekg().ᜂ(border);
        }
        ច edge = borders.ᜀ(index);
        edge.ᜀ(ReadColor(reader));
        borders.ᜀ(index, edge);
    }

    /// <summary>
    /// Reads count operand records and applies them to this xf. Font, fill and border edits go into
    /// working copies made on first use, so a part no record touches keeps its current object. At
    /// the end each copy passes through its collection's ᜄ and is installed through the setters,
    /// which apply the ddp/ddr rule. Indent is written straight to the field.
    /// </summary>
    internal void ApplyRecords(ChartBinaryReader reader, int count)
    {
        ChartLayout newFont = null;
        ស newFill = null;
        ឆ newBorder = null;
        for (int i = 0; i < count; i++)
        {
            // Each record starts with two 16-bit reads. The low byte of the first is the kind; the
            // second is read and discarded.
            OperandKind kind = (OperandKind)(byte)reader.ᜠ();
            reader.ᜠ();
            switch (kind)
            {
                case OperandKind.ForeColor:
                    FillOrDefault(ref newFill).ᜀ(Fill(reader));
                    break;
                case OperandKind.BackColor:
                    FillOrDefault(ref newFill).ᜁ(Fill(reader));
                    break;
                // For a Solid fill the pattern foreground color goes to ᜀ, and otherwise to ᜁ.
                // PatternBackColor makes the mirror choice.
                case OperandKind.PatternForeColor:
                    FillOrDefault(ref newFill);
                    if (newFill.ᜄ() == SpreadsheetGear.Pattern.Solid)
                    {
                        newFill.ᜀ(ReadColor(reader));
                    }
                    else
                    {
                        newFill.ᜁ(ReadColor(reader));
                    }
                    break;
                case OperandKind.PatternBackColor:
                    FillOrDefault(ref newFill);
                    if (newFill.ᜄ() == SpreadsheetGear.Pattern.Solid)
                    {
                        newFill.ᜁ(ReadColor(reader));
                    }
                    else
                    {
                        newFill.ᜀ(ReadColor(reader));
                    }
                    break;
                case OperandKind.TextColor:
                    Font(ref newFont).ᜀ(ReadColor(reader));
                    break;
                case OperandKind.FontScheme:
                    Font(ref newFont).ᜁ((SpreadsheetGear.Themes.ThemeFont)reader.gjj());
                    break;
                case OperandKind.TopBorderColor:
                    WriteBorder(reader, ref newBorder, SpreadsheetGear.BordersIndex.EdgeTop);
                    break;
                case OperandKind.BottomBorderColor:
                    WriteBorder(reader, ref newBorder, SpreadsheetGear.BordersIndex.EdgeBottom);
                    break;
                case OperandKind.LeftBorderColor:
                    WriteBorder(reader, ref newBorder, SpreadsheetGear.BordersIndex.EdgeLeft);
                    break;
                case OperandKind.RightBorderColor:
                    WriteBorder(reader, ref newBorder, SpreadsheetGear.BordersIndex.EdgeRight);
                    break;
                // The color goes to DiagonalDown when newBorder.ᜆ() holds, otherwise to DiagonalUp
                // when ᜇ() holds.
                case OperandKind.DiagonalBorderColor:
                    {
                        if (newBorder == null)
                        {
                            newBorder = this.ᝫ().ekg().ᜂ(border);
                        }
                        if (newBorder.ᜆ())
                        {
                            WriteBorder(reader, ref newBorder, SpreadsheetGear.BordersIndex.DiagonalDown);
                        }
                        else if (newBorder.ᜇ())
                        {
                            WriteBorder(reader, ref newBorder, SpreadsheetGear.BordersIndex.DiagonalUp);
                        }
                        break;
                    }
                // This restores the full indent that WriteRecord moves into an Indent operand when
                // it exceeds 15.
                case OperandKind.Indent:
                    indent = (byte)reader.ᜠ();
                    break;
                // Every other kind, including Gradient, goes to the fill. ᜊ() is called on the
                // working fill, and then its ᜃ() reads the rest from reader.
                default:
                    FillOrDefault(ref newFill).ᜊ();
                    newFill.ᜃ().ᜀ(reader);
                    break;
            }
        }
        // Installation order is font, fill, border, and each one happens only if some record
        // touched it.
        if (newFont != null)
        {
            Font(this.ᝫ().ᜣ().ᜄ(newFont));
        }
        if (newFill != null)
        {
            Fill(this.ᝫ().ekh().ᜄ(newFill));
        }
        if (newBorder != null)
        {
            Border(this.ᝫ().ekg().ᜄ(newBorder));
        }
    }

    /// <summary>
    /// Used by every color kind except ForeColor and BackColor, which read through Fill(reader)
    /// instead.
    /// </summary>
    internal ColorSelection ReadColor(ChartBinaryReader reader)
    {
        return reader.ᜉ();
    }

    internal ColorSelection Fill(ChartBinaryReader reader)
    {
        return reader.ᜈ();
    }

    /// <summary>
    /// Unpacks the binary xf fields. In type, bits 0, 1, 2 and 3 are Locked, Hidden, IsCellStyle
    /// and QuotePrefix. In align, bits 0–2 are horizontal, bit 3 is WrapText, bits 4–6 are
    /// vertical, bit 7 is JustifyLastLine and bits 8–15 are rotation. In indentFlags, bits 0–3 are
    /// indent, bit 4 is ShrinkToFit, bits 6–7 are reading order and bits 10–15 are the six Apply
    /// bits. WriteRecord packs the same layout.
    /// </summary>
    internal void ReadCellXf(CellXf style, ChartLayout xfFont, Format format, ushort type, ushort align, ushort indentFlags, ushort borderLines, ushort borderColors, uint extra, ushort fillColors)
    {
        parent = style;
        // The font goes through the setter, so its ddp/ddr rule applies. Number format, border and
        // fill are assigned directly.
        Font(xfFont);
        numberFormat = format;
        XfFlags result = XfFlags.None;
        if ((type & 1) != 0)
        {
            result |= XfFlags.Locked;
        }
        if ((type & 2) != 0)
        {
            result |= XfFlags.Hidden;
        }
        if ((type & 4) != 0)
        {
            result |= XfFlags.IsCellStyle;
        }
        if ((type & 8) != 0)
        {
            result |= XfFlags.QuotePrefix;
        }
        // For example, align 0x2D1B gives hAlign 3 (0x1B & 7) and WrapText from bit 3. vAlign is
        // (0x2D1 & 7) = 1, bit 7 is clear, and rotation is 0x2D = 45, read back as 45.
        hAlign = (byte)(align & 7);
        if ((align & 8) != 0)
        {
            result |= XfFlags.WrapText;
        }
        vAlign = (byte)(align >> 4 & 7);
        if ((align & 128) != 0)
        {
            result |= XfFlags.JustifyLastLine;
        }
        rotation = (byte)(align >> 8);
        // For example, indentFlags 0x0C53 gives indent 3, ShrinkToFit from bit 4, reading order
        // (0x40 >> 6) = 1, and ApplyNumberFormat and ApplyFont from bits 10 and 11.
        indent = (byte)(indentFlags & 15);
        if ((indentFlags & 16) != 0)
        {
            result |= XfFlags.ShrinkToFit;
        }
        readingOrder = (byte)((indentFlags & 192) >> 6);
        if ((indentFlags & 1024) != 0)
        {
            result |= XfFlags.ApplyNumberFormat;
        }
        if ((indentFlags & 2048) != 0)
        {
            result |= XfFlags.ApplyFont;
        }
        if ((indentFlags & 4096) != 0)
        {
            result |= XfFlags.ApplyAlignment;
        }
        if ((indentFlags & 8192) != 0)
        {
            result |= XfFlags.ApplyBorder;
        }
        if ((indentFlags & 16384) != 0)
        {
            result |= XfFlags.ApplyFill;
        }
        if ((indentFlags & 32768) != 0)
        {
            result |= XfFlags.ApplyProtection;
        }
        if ((fillColors & 16384) != 0)
        {
            result |= XfFlags.PivotButton;
        }
        // flags is replaced wholesale, so every bit set before this call is dropped.
        flags = result;
        // Style nibbles come from borderLines: left bits 0–3, right 4–7, top 8–11, bottom 12–15.
        // The diagonal style is extra bits 21–24. Colors are 7-bit indices: left and right in
        // borderColors bits 0–6 and 7–13, and top, bottom and diagonal in extra bits 0–6, 7–13 and
        // 14–20. Each index passes through ali.ᜋ.
        ច bottom = ច.ᜀ((BorderStyle2)(borderLines >> 12 & 15), ali.ᜋ((int)(extra >> 7 & 127)));
        ច diagonal = ច.ᜀ((BorderStyle2)(int)(extra >> 21 & 15u), ali.ᜋ((int)(extra >> 14 & 127)));
        ច left = ច.ᜀ((BorderStyle2)(borderLines & 15), ali.ᜋ(borderColors & 127));
        ច right = ច.ᜀ((BorderStyle2)(borderLines >> 4 & 15), ali.ᜋ(borderColors >> 7 & 127));
        ច top = ច.ᜀ((BorderStyle2)(borderLines >> 8 & 15), ali.ᜋ((int)(extra & 127)));
        // borderColors bits 14 and 15 add the flags ᜂ and ᜁ to the starting value ahf.ᜀ.
        ឆ.ahf diagonalFlags = ឆ.ahf.ᜀ;
        if ((borderColors & 16384) != 0)
        {
            diagonalFlags |= ឆ.ahf.ᜂ;
        }
        if ((borderColors & 32768) != 0)
        {
            diagonalFlags |= ឆ.ahf.ᜁ;
        }
        border = this.ᝫ().ekg().ᜀ(top, left, bottom, right, diagonal, diagonalFlags);
        // The pattern takes extra bits 26 and up. The fill colors are two 7-bit indices in
        // fillColors: foreground in bits 0–6 and background in bits 7–13.
        SpreadsheetGear.Pattern pattern = (SpreadsheetGear.Pattern)(int)(extra >> 26);
        int foreIndex = fillColors & 127;
        int backIndex = fillColors >> 7 & 127;
        // Pattern 0 forces both indices to 82. Otherwise, after aku.ᜀ for patterns where ស.ᜁ
        // holds, an index below 8 or at 64 and above is replaced. The foreground becomes 65 for
        // Solid and 64 otherwise, and the background becomes 65.
        if ((int)pattern == 0)
        {
            foreIndex = backIndex = 82;
        }
        else
        {
            if (ស.ᜁ(pattern))
            {
                aku.ᜀ(ref foreIndex, ref backIndex);
            }
            if (foreIndex < 8 || foreIndex >= 64)
            {
                foreIndex = pattern == SpreadsheetGear.Pattern.Solid ? 65 : 64;
            }
            if (backIndex < 8 || backIndex >= 64)
            {
                backIndex = 65;
            }
        }
        ColorSelection foreColor = ColorSelection.ᜂ(foreIndex);
        ColorSelection backColor = ColorSelection.ᜂ(backIndex);
        fill = this.ᝫ().ekh().ᜀ(pattern, foreColor, backColor);
        dds();
    }

    /// <summary>
    /// Runs Init with the components of the xf from ᝏ().ᜋ(), so flags and alignment take Init's
    /// defaults.
    /// </summary>
    internal void CopyFromSheet()
    {
        CellXf normal = this.ᝫ().ᝏ().ᜋ();
        Init(normal.font, normal.numberFormat, normal.border, normal.fill);
    }

    /// <summary>
    /// Sets all four components directly, with no ddp calls. Flags are reset to Locked alone,
    /// alignment to General and Bottom, reading order, rotation and indent to zero, and the cache
    /// is cleared. In a style collection the xf becomes a style with no parent; otherwise its
    /// parent is the xf from ᝏ().ᜋ(). dds() runs last.
    /// </summary>
    internal void Init(ChartLayout xfFont, Format format, ឆ borders, ស xfFill)
    {
        GradientFillFormat workbook = this.ᝫ();
        font = xfFont;
        numberFormat = format;
        border = borders;
        fill = xfFill;
        flags = XfFlags.Locked;
        HAlign(SpreadsheetGear.HAlign.General);
        VAlign(SpreadsheetGear.VAlign.Bottom);
        ReadingOrder(0);
        TextRotation(0);
        Indent(0);
        parent = null;
        Cache(null);
        if (this.ᝪ().IsStyleCollection())
        {
            flags |= XfFlags.IsCellStyle;
        }
        else
        {
            parent = workbook.ᝏ().ᜋ();
        }
        dds();
    }

    /// <summary>
    /// Maps SpreadsheetML horizontal alignment strings. Any unlisted string falls back to General,
    /// the same as "general", rather than being rejected.
    /// </summary>
    private static SpreadsheetGear.HAlign ParseHAlign(string value)
    {
        switch (value)
        {
            case "center":
                return SpreadsheetGear.HAlign.Center;
            case "centerContinuous":
                return SpreadsheetGear.HAlign.CenterAcrossSelection;
            case "distributed":
                return SpreadsheetGear.HAlign.Distributed;
            case "fill":
                return SpreadsheetGear.HAlign.Fill;
            case "general":
                return SpreadsheetGear.HAlign.General;
            case "justify":
                return SpreadsheetGear.HAlign.Justify;
            case "left":
                return SpreadsheetGear.HAlign.Left;
            case "right":
                return SpreadsheetGear.HAlign.Right;
            default:
                return SpreadsheetGear.HAlign.General;
        }
    }

    /// <summary>
    /// The inverse of ParseHAlign. An unlisted enum value writes "general".
    /// </summary>
    private static string HAlignToString(SpreadsheetGear.HAlign value)
    {
        switch (value)
        {
            case SpreadsheetGear.HAlign.Center:
                return "center";
            case SpreadsheetGear.HAlign.CenterAcrossSelection:
                return "centerContinuous";
            case SpreadsheetGear.HAlign.Distributed:
                return "distributed";
            case SpreadsheetGear.HAlign.Fill:
                return "fill";
            case SpreadsheetGear.HAlign.General:
                return "general";
            case SpreadsheetGear.HAlign.Justify:
                return "justify";
            case SpreadsheetGear.HAlign.Left:
                return "left";
            case SpreadsheetGear.HAlign.Right:
                return "right";
            default:
                return "general";
        }
    }

    /// <summary>
    /// An unlisted string falls back to Bottom, the default that WriteAlignment leaves unwritten.
    /// </summary>
    private static SpreadsheetGear.VAlign ParseVAlign(string value)
    {
        switch (value)
        {
            case "bottom":
                return SpreadsheetGear.VAlign.Bottom;
            case "center":
                return SpreadsheetGear.VAlign.Center;
            case "distributed":
                return SpreadsheetGear.VAlign.Distributed;
            case "justify":
                return SpreadsheetGear.VAlign.Justify;
            case "top":
                return SpreadsheetGear.VAlign.Top;
            default:
                return SpreadsheetGear.VAlign.Bottom;
        }
    }

    private static string VAlignToString(SpreadsheetGear.VAlign value)
    {
        switch (value)
        {
            case SpreadsheetGear.VAlign.Bottom:
                return "bottom";
            case SpreadsheetGear.VAlign.Center:
                return "center";
            case SpreadsheetGear.VAlign.Distributed:
                return "distributed";
            case SpreadsheetGear.VAlign.Justify:
                return "justify";
            case SpreadsheetGear.VAlign.Top:
                return "top";
            default:
                return "bottom";
        }
    }

    /// <summary>
    /// The delegate runs once per attribute of the alignment element. Known attributes overwrite
    /// fields in place and the rest go to reader.ᜯ(). Absent attributes keep their earlier values,
    /// which ReadStyle resets to defaults. textRotation is stored as a raw byte, so 135 stays 135
    /// and TextRotation reads it as -45. indent and relativeIndent both write the same field.
    /// </summary>
    internal void ReadAlignment(ChartXmlReader reader)
    {
        reader.ᜀ(delegate
        {
            switch (reader.cen())
            {
                case "horizontal":
                    hAlign = (byte)ParseHAlign(reader.cfb());
                    break;
                case "vertical":
                    vAlign = (byte)ParseVAlign(reader.cfb());
                    break;
                case "textRotation":
                    rotation = (byte)reader.cex();
                    break;
                case "wrapText":
                    if (reader.ceu())
                    {
                        flags |= XfFlags.WrapText;
                    }
                    else
                    {
                        flags &= ~XfFlags.WrapText;
                    }
                    break;
                case "indent":
                case "relativeIndent":
                    indent = (byte)reader.cex();
                    break;
                case "justifyLastLine":
                    if (reader.ceu())
                    {
                        flags |= XfFlags.JustifyLastLine;
                    }
                    else
                    {
                        flags &= ~XfFlags.JustifyLastLine;
                    }
                    break;
                case "shrinkToFit":
                    if (reader.ceu())
                    {
                        flags |= XfFlags.ShrinkToFit;
                    }
                    else
                    {
                        flags &= ~XfFlags.ShrinkToFit;
                    }
                    break;
                case "readingOrder":
                    readingOrder = (byte)reader.cex();
                    break;
                default:
                    reader.ᜯ();
                    break;
            }
        });
    }

    /// <summary>
    /// Runs only when hpa() returns 65535. It adds this xf to registry.ᜉ for a style or registry.ᜈ
    /// for a cell xf, and calls ᝪ().ᜆ(this). Fill, border and font then each call ᜀ with the
    /// registry list for their kind.
    /// </summary>
    internal void Register(agt registry)
    {
        if (hpa() == 65535)
        {
            if (IsCellStyle())
            {
                registry.ᜉ.ᜁ(this);
            }
            else
            {
                registry.ᜈ.ᜁ(this);
            }
            this.ᝪ().ᜆ(this);
            fill.ᜀ((System.Collections.Generic.List<ស>)registry.ᜂ);
            ((gf<ឆ, ឆ.ahd>)border).ᜀ((System.Collections.Generic.List<ឆ>)registry.ᜁ);
            font.ᜀ((System.Collections.Generic.List<ChartLayout>)registry.ᜆ);
        }
    }

    /// <summary>
    /// The element is written only when something differs from the defaults ReadStyle sets: an
    /// AlignmentFlags bit, a nonzero horizontal byte, a vertical value other than Bottom, or a
    /// nonzero rotation, indent or reading order. Inside it, each attribute is also written only
    /// when non-default, so reading with defaults first restores the same state.
    /// </summary>
    internal void WriteAlignment(ChartXmlWriter writer)
    {
        if ((flags & XfFlags.AlignmentFlags) != 0 || (int)GetHAlign() != 0 || VAlign() != SpreadsheetGear.VAlign.Bottom || TextRotation() != 0 || Indent() != 0 || ReadingOrder() != 0)
        {
            writer.ᜁ("alignment");
            if ((int)GetHAlign() != 0)
            {
                writer.ᜁ("horizontal", HAlignToString(GetHAlign()));
            }
            if (VAlign() != SpreadsheetGear.VAlign.Bottom)
            {
                writer.ᜁ("vertical", VAlignToString(VAlign()));
            }
            // Writes the raw stored byte, not TextRotation(), so -45 goes out as 135 and
            // ReadAlignment stores it back unchanged.
            if (TextRotation() != 0)
            {
                writer.ᜀ("textRotation", (int)rotation);
            }
            if (WrapText())
            {
                writer.ᜀ("wrapText", true);
            }
            if (Indent() != 0)
            {
                writer.ᜀ("indent", Indent());
            }
            if (JustifyLastLine())
            {
                writer.ᜀ("justifyLastLine", true);
            }
            if (ShrinkToFit())
            {
                writer.ᜀ("shrinkToFit", true);
            }
            if (ReadingOrder() != 0)
            {
                writer.ᜀ("readingOrder", ReadingOrder());
            }
            writer.ᜇ();
        }
    }

    /// <summary>
    /// Reads the protection element's attributes into Locked and Hidden; unknown attributes go to
    /// ᜯ().
    /// </summary>
    internal void ReadGroup(ChartXmlReader reader)
    {
        reader.ᜀ(delegate
        {
            switch (reader.cen())
            {
                case "locked":
                    if (reader.ceu())
                    {
                        flags |= XfFlags.Locked;
                    }
                    else
                    {
                        flags &= ~XfFlags.Locked;
                    }
                    break;
                case "hidden":
                    if (reader.ceu())
                    {
                        flags |= XfFlags.Hidden;
                    }
                    else
                    {
                        flags &= ~XfFlags.Hidden;
                    }
                    break;
                default:
                    reader.ᜯ();
                    break;
            }
        });
    }

    /// <summary>
    /// Locked set with Hidden clear is the default and writes no element. Otherwise the element
    /// carries locked=false and/or hidden=true, so Locked plus Hidden writes only hidden=true.
    /// </summary>
    internal void WriteProtection(ChartXmlWriter writer)
    {
        if ((flags & XfFlags.ProtectionFlags) != XfFlags.Locked)
        {
            writer.ᜁ("protection");
            if (!Locked())
            {
                writer.ᜀ("locked", false);
            }
            if (Hidden())
            {
                writer.ᜀ("hidden", true);
            }
            writer.ᜇ();
        }
    }

    /// <summary>
    /// Reads one xf element. Fields are first reset to defaults (Locked, General, Bottom, zeros).
    /// Attributes then collect ids and flags, the ids are resolved, the parent is chosen and child
    /// elements are read; dds() runs last.
    /// </summary>
    internal void ReadStyle(ChartXmlReader reader)
    {
        int numFmtId = 0;
        int fontId = 0;
        int fillId = 0;
        int borderId = 0;
        int xfId = 0;
        flags = XfFlags.Locked;
        if (this.ᝪ().IsStyleCollection())
        {
            flags |= XfFlags.IsCellStyle;
        }
        HAlign(SpreadsheetGear.HAlign.General);
        VAlign(SpreadsheetGear.VAlign.Bottom);
        TextRotation(0);
        Indent(0);
        ReadingOrder(0);
        // Apply attributes are read relative to the xf kind. For a cell xf, a value of true sets
        // the Apply bit; for a style xf, false sets it. For example, applyFont="0" on a style sets
        // ApplyFont, and WriteXf writes that bit back as applyFont="0". An absent attribute leaves
        // its bit clear.
        bool applyValue = !IsCellStyle();
        reader.ᜀ(delegate
        {
            switch (reader.cen())
            {
                case "numFmtId":
                    numFmtId = reader.cex();
                    break;
                case "fontId":
                    fontId = reader.cex();
                    break;
                case "fillId":
                    fillId = reader.cex();
                    break;
                case "borderId":
                    borderId = reader.cex();
                    break;
                case "xfId":
                    xfId = reader.cex();
                    break;
                case "quotePrefix":
                    if (reader.ceu())
                    {
                        flags |= XfFlags.QuotePrefix;
                    }
                    else
                    {
                        flags &= ~XfFlags.QuotePrefix;
                    }
                    break;
                case "pivotButton":
                    if (reader.ceu())
                    {
                        flags |= XfFlags.PivotButton;
                    }
                    else
                    {
                        flags &= ~XfFlags.PivotButton;
                    }
                    break;
                case "applyNumberFormat":
                    if (reader.ceu() == applyValue)
                    {
                        flags |= XfFlags.ApplyNumberFormat;
                    }
                    else
                    {
                        flags &= ~XfFlags.ApplyNumberFormat;
                    }
                    break;
                case "applyFont":
                    if (reader.ceu() == applyValue)
                    {
                        flags |= XfFlags.ApplyFont;
                    }
                    else
                    {
                        flags &= ~XfFlags.ApplyFont;
                    }
                    break;
                case "applyFill":
                    if (reader.ceu() == applyValue)
                    {
                        flags |= XfFlags.ApplyFill;
                    }
                    else
                    {
                        flags &= ~XfFlags.ApplyFill;
                    }
                    break;
                case "applyBorder":
                    if (reader.ceu() == applyValue)
                    {
                        flags |= XfFlags.ApplyBorder;
                    }
                    else
                    {
                        flags &= ~XfFlags.ApplyBorder;
                    }
                    break;
                case "applyAlignment":
                    if (reader.ceu() == applyValue)
                    {
                        flags |= XfFlags.ApplyAlignment;
                    }
                    else
                    {
                        flags &= ~XfFlags.ApplyAlignment;
                    }
                    break;
                case "applyProtection":
                    if (reader.ceu() == applyValue)
                    {
                        flags |= XfFlags.ApplyProtection;
                    }
                    else
                    {
                        flags &= ~XfFlags.ApplyProtection;
                    }
                    break;
                default:
                    reader.ᜯ();
                    break;
            }
        });
        // numFmtId is resolved through the workbook's format collection and the other ids through
        // registry lists filled earlier. Each id is 0 when its attribute is missing.
        numberFormat = this.ᝫ().ᜤ().ᜂ(numFmtId);
        agt registry = reader.ᜇ().crk;
        font = registry.ᜆ.ᜀ(fontId);
        fill = registry.ᜂ.ᜀ(fillId);
        border = registry.ᜁ.ᜀ(borderId);
        // Styles get no parent. A cell xf takes registry.ᜉ entry xfId when it is in range;
        // otherwise, including for a negative id, ᝫ().ᜁ(registry) runs and the parent is the xf
        // from ᝏ().ᜋ().
        if (IsCellStyle())
        {
            parent = null;
        }
        else if (xfId >= 0 && xfId < registry.ᜉ.Count)
        {
            parent = registry.ᜉ.ᜀ(xfId);
        }
        else
        {
            this.ᝫ().ᜁ(registry);
            parent = this.ᝫ().ᝏ().ᜋ();
        }
        // alignment and protection are parsed, extLst goes to ᜧ(), and any other child goes to
        // ceq().
        reader.ᜂ(delegate
        {
            switch (reader.ceo())
            {
                case "alignment":
                    ReadAlignment(reader);
                    break;
                case "protection":
                    ReadGroup(reader);
                    break;
                case "extLst":
                    reader.ᜧ();
                    break;
                default:
                    reader.ceq();
                    break;
            }
        });
        dds();
    }

    /// <summary>
    /// Writes the form ReadStyle reads: the four ids, xfId only for cell xfs (the parent's ᝥ()),
    /// quotePrefix and pivotButton only when set, each set Apply bit as applyValue, and then the
    /// alignment and protection children.
    /// </summary>
    internal void WriteXf(ChartXmlWriter writer)
    {
        writer.ᜁ("xf");
        writer.ᜀ("numFmtId", numberFormat.ᜅ());
        writer.ᜀ("fontId", font.ᝥ());
        writer.ᜀ("fillId", fill.ᝥ());
        writer.ᜀ("borderId", border.ᝥ());
        bool applyValue = !IsCellStyle();
        if (!IsCellStyle())
        {
            writer.ᜀ("xfId", parent.ᝥ());
        }
        if (QuotePrefix())
        {
            writer.ᜀ("quotePrefix", true);
        }
        if ((flags & XfFlags.PivotButton) != 0)
        {
            writer.ᜀ("pivotButton", true);
        }
        if (ApplyNumberFormat())
        {
            writer.ᜀ("applyNumberFormat", applyValue);
        }
        if (ApplyFont())
        {
            writer.ᜀ("applyFont", applyValue);
        }
        if (ApplyFill())
        {
            writer.ᜀ("applyFill", applyValue);
        }
        if (ApplyBorder())
        {
            writer.ᜀ("applyBorder", applyValue);
        }
        if (ApplyAlignment())
        {
            writer.ᜀ("applyAlignment", applyValue);
        }
        if (ApplyProtection())
        {
            writer.ᜀ("applyProtection", applyValue);
        }
        WriteAlignment(writer);
        WriteProtection(writer);
        writer.ᜇ();
    }

    /// <summary>
    /// Calls ddr on each non-null font, border, fill and parent, then nulls them together with the
    /// number format, which gets no call. A second call finds only nulls.
    /// </summary>
    internal override void Dispose()
    {
        if (font != null)
        {
            font.ddr();
        }
        if (border != null)
        {
            border.ddr();
        }
        if (fill != null)
        {
            fill.ddr();
        }
        if (parent != null)
        {
            parent.ddr();
        }
        font = null;
        border = null;
        fill = null;
        numberFormat = null;
        parent = null;
    }

    /// <summary>
    /// Clones the border through ekg().ᜂ, sets one edge, and stores ekg().ᜄ's result directly.
    /// There are no ddp/ddr calls and no new xf, so this xf changes in place.
    /// </summary>
    internal void SetBorder(SpreadsheetGear.BordersIndex index, ច edge)
    {
        ឆ.ahd borders = this.ᝫ().ekg();
        ឆ copy = borders.ᜂ(border);
        copy.ᜀ(index, edge);
        border = borders.ᜄ(copy);
    }

    /// <summary>
    /// Writes one binary xf record, type 224, in the layout ReadCellXf unpacks, and returns the
    /// position from the writer's ᜀ. Before packing, font, fill and border may add operands under
    /// index, the running record count that Write passes in.
    /// </summary>
    private uint WriteRecord(ChartBinaryReader writer, uint position, ref OperandSet operands, int index)
    {
        int operandCount = operands.Count();
        font.ᜀ(this, ref operands, index);
        fill.ᜀ(this, ref operands, index);
        border.ᜀ(this, ref operands, index);
        writer.ᜀ((ChartBinaryReader.agy)224);
        writer.ᜀ(font);
        writer.gjm(numberFormat.ᜅ());
        int type = 0;
        int align = 0;
        int indentFlags = 0;
        int borderLines = 0;
        int borderColors = 0;
        uint extra = 0u;
        int fillColors = 0;
        if (Locked())
        {
            type |= 1;
        }
        if (Hidden())
        {
            type |= 2;
        }
        if (IsCellStyle())
        {
            // 65524 sets bit 2 (IsCellStyle when read back) and every bit from 4 to 15, leaving
            // bits 0, 1 and 3 free for Locked, Hidden and QuotePrefix. A cell xf instead puts its
            // parent's ᝥ() in bits 4 and up, which Read takes as the parent position.
            type |= 65524;
        }
        else
        {
            type |= parent.ᝥ() << 4;
        }
        if (QuotePrefix())
        {
            type |= 8;
        }
        // For example, hAlign 2, vAlign 1 and rotation 135 pack as 2 | 1<<4 | 135<<8 = 0x8712.
        align |= hAlign | vAlign << 4 | rotation << 8;
        if (WrapText())
        {
            align |= 8;
        }
        if (JustifyLastLine())
        {
            align |= 128;
        }
        int indentValue = indent;
        // Only four bits hold indent, so larger values are written as 15 and the full value goes
        // into an Indent operand that ApplyRecords restores. Indent 20 writes 15 here plus an
        // operand holding 20.
        if (indentValue > 15)
        {
            operands.Add(this, index, new StyleOperand(OperandKind.Indent, indentValue));
            indentValue = 15;
        }
        indentFlags |= indentValue | readingOrder << 6;
        if (ShrinkToFit())
        {
            indentFlags |= 16;
        }
        if (ApplyNumberFormat())
        {
            indentFlags |= 1024;
        }
        if (ApplyFont())
        {
            indentFlags |= 2048;
        }
        if (ApplyAlignment())
        {
            indentFlags |= 4096;
        }
        if (ApplyBorder())
        {
            indentFlags |= 8192;
        }
        if (ApplyFill())
        {
            indentFlags |= 16384;
        }
        if (ApplyProtection())
        {
            indentFlags |= 32768;
        }
        if ((flags & XfFlags.PivotButton) != 0)
        {
            fillColors |= 16384;
        }
        // Fills borderLines, borderColors and extra by ref, in the bit layout ReadCellXf unpacks.
        border.ᜀ(ref borderLines, ref borderColors, ref extra);
        SpreadsheetGear.Pattern pattern = fill.ᜄ();
        int foreIndex;
        int backIndex;
        // Patterns 19 and 20 are written as Solid, with the foreground from fill.ᜃ().ᜋ() and
        // background 65. Other patterns take indices from the fill's two colors and pass through
        // aku.ᜀ where ស.ᜁ(pattern) holds, as on reading. Any index of 64 or more is then replaced
        // by 64 or 65 depending on Solid.
        if ((int)pattern == 19 || (int)pattern == 20)
        {
            pattern = SpreadsheetGear.Pattern.Solid;
            foreIndex = fill.ᜃ().ᜋ();
            backIndex = 65;
        }
        else
        {
            foreIndex = fill.ᜅ().ᜄ(this.ᝫ(), pattern != SpreadsheetGear.Pattern.Solid);
            backIndex = fill.ᜆ().ᜄ(this.ᝫ(), false);
            if (ស.ᜁ(pattern))
            {
                aku.ᜀ(ref foreIndex, ref backIndex);
            }
            if (foreIndex >= 64)
            {
                foreIndex = pattern == SpreadsheetGear.Pattern.Solid ? 65 : 64;
            }
            if (backIndex >= 64)
            {
                backIndex = pattern == SpreadsheetGear.Pattern.Solid ? 64 : 65;
            }
        }
        extra |= (uint)(int)pattern << 26;
        // Bit 25 of extra is set only for a cell xf that gained operands in this call, from font,
        // fill, border or indent. Each record has a fresh index, so its first operand always opens
        // a new group, and a change in Count marks exactly that.
        if (operands.Count() != operandCount && !IsCellStyle())
        {
            extra |= 33554432u;
        }
        fillColors |= foreIndex | backIndex << 7;
        // This field order is what Read(ChartBinaryReader) consumes after the font and format:
        // type, align, indentFlags, borderLines, borderColors, extra, fillColors.
        writer.gjm(type);
        writer.gjm(align);
        writer.gjm(indentFlags);
        writer.gjm(borderLines);
        writer.gjm(borderColors);
        ((FunctionCallContext)writer).ᜁ(extra);
        writer.gjm(fillColors);
        position = ((FunctionCallContext)writer).ᜀ(position);
        writer.ᜊ();
        return position;
    }

    /// <summary>
    /// Reset and Init clear this value; ResetForCache, ParentSheet, CopyFrom and the binary Write
    /// read it.
    /// </summary>
    internal ៜ Cache()
    {
        return Cache2;
    }

    internal void Cache(ៜ value)
    {
        Cache2 = value;
    }

    internal CellXf Parent()
    {
        return parent;
    }

    /// <summary>
    /// True when other is this xf's parent and MergeFlags(other) leaves flags unchanged, meaning
    /// each Apply bit set here is also set on other within ApplyAll. ApplyFont set here but not on
    /// other makes it false.
    /// </summary>
    internal bool IsSame(CellXf other)
    {
        if ((object)parent != (object)other || MergeFlags(other) != flags)
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// Keeps every non-Apply bit of flags, and keeps an Apply bit only when other also has it
    /// within ApplyAll.
    /// </summary>
    internal XfFlags MergeFlags(CellXf other)
    {
        return flags & ~(XfFlags.ApplyNumberFormat | XfFlags.ApplyFont | XfFlags.ApplyAlignment | XfFlags.ApplyBorder | XfFlags.ApplyFill | XfFlags.ApplyProtection) | flags & (other.flags & XfFlags.ApplyAll);
    }

    /// <summary>
    /// Rebases this xf on newParent: ddr on the old parent (which must be non-null), ddp on the new
    /// one, then Apply(true), which makes ddp/ddr calls even when ᝯ() is zero. If the collection's
    /// indexer then yields an entry for the changed xf, a visitor redirects each reference to this
    /// onto that entry, calling ddp per reference, and this xf is disposed. Otherwise base.ᜀ gets
    /// the ᝯ() value read at the start.
    /// </summary>
    internal void ReplaceAndRelease(CellXf newParent)
    {
        uint refCount = this.ᝯ();
        parent.ddr();
        parent = newParent;
        newParent.ddp();
        Apply(true);
        CellXf existing = this.ᝪ()[this];
        if (existing != null)
        {
            this.ᝪ().ᜉ().ᜀ(new aot(delegate (ref CellXf xf)
            {
                if ((object)xf == (object)this)
                {
                    xf = existing;
                    existing.ddp();
                }
            }));
            Dispose();
            return;
        }
        base.ᜀ(refCount);
    }

    /// <summary>
    /// Sets parent with no ddp or ddr and trims the Apply bits to those newParent also has.
    /// </summary>
    internal void AssignParent(CellXf newParent)
    {
        parent = newParent;
        flags = MergeFlags(newParent);
    }

    /// <summary>
    /// Throws when parent is null, so it suits cell xfs only.
    /// </summary>
    internal ៜ ParentSheet()
    {
        return parent.Cache();
    }

    internal partial class XfCollection : gf<CellXf, CellXf.XfCollection>.gi
    {
        /// <summary>
        /// The base receives 16 for a style collection and 1 otherwise. isStyleCollection also
        /// drives XML element names, the defaults in ReadStyle and Init, and how CopyFrom handles
        /// styles.
        /// </summary>
        internal XfCollection(GradientFillFormat workbook, bool isStyleCollection)
            : base(workbook, ((!isStyleCollection) ? 1 : 16))
        {
            this.isStyleCollection = isStyleCollection;
        }

        internal bool IsStyleCollection()
        {
            return isStyleCollection;
        }

        /// <summary>
        /// If source.ᝩ() already holds an xf, it is returned as it is. Otherwise a clone takes the
        /// format, passes through ᜄ, and the result is stored on source with source.ᜀ for the next
        /// call.
        /// </summary>
        internal CellXf WithNumberFormat(CellXf source, Format format)
        {
            if (source.ᝩ() != null)
            {
                return source.ᝩ();
            }
            CellXf copy = ᜂ(source);
            copy.NumberFormat(format);
            CellXf result = ᜄ(copy);
            source.ᜀ(result);
            return result;
        }

        /// <summary>
        /// Uses the same memo on source.ᝩ(), but the clone and ᜄ go through ᜉ().ekf() rather than
        /// this collection, and the clone has Locked cleared.
        /// </summary>
        internal CellXf GetUnlocked(CellXf source)
        {
            if (source.ᝩ() != null)
            {
                return source.ᝩ();
            }
            CellXf copy = ᜉ().ekf().ᜂ(source);
            copy.Locked(false);
            copy = ᜉ().ekf().ᜄ(copy);
            source.ᜀ(copy);
            return copy;
        }

        internal override CellXf coe()
        {
            return new CellXf(this);
        }

        /// <summary>
        /// Calls Apply(false) on each xf whose parent's cache is cache, re-pulling inherited
        /// groups. Every visited xf needs a non-null parent; ddp/ddr calls happen only where ᝯ() is
        /// nonzero.
        /// </summary>
        internal void ResetForCache(ៜ cache)
        {
            ForEachUnordered(delegate (CellXf xf)
            {
                if ((object)xf.Parent().Cache() == (object)cache)
                {
                    xf.Apply(false);
                }
            });
        }

        /// <summary>
        /// Reads one record after its font and format. If bit 2 of type is clear, the record is a
        /// cell xf here whose parent is list entry type &gt;&gt; 4: 0 when out of range, and entry
        /// 0 when that entry is not a style. If bit 2 is set, the record becomes a style in
        /// ᜉ().ᜱ(). The result of target.ᜄ is appended to reader.ghy.ᜈ, so later parent indices
        /// refer to positions in that list.
        /// </summary>
        internal CellXf Read(ChartBinaryReader reader)
        {
            ChartLayout font = reader.ᜅ();
            Format format = reader.gjc().ᜤ().ᜀ(reader);
            ushort type = reader.ᜠ();
            CellXf style = null;
            XfCollection target = this;
            int existingCount = reader.ghy.ᜈ.Count;
            CellXf xf;
            if ((type & 4) == 0)
            {
                int styleIndex = type >> 4;
                if (styleIndex >= reader.ghy.ᜈ.Count)
                {
                    styleIndex = 0;
                }
                style = reader.ghy.ᜈ.ᜀ(styleIndex);
                if (!style.IsCellStyle())
                {
                    style = reader.ghy.ᜈ.ᜀ(0);
                }
                xf = ᜐ();
            }
            else
            {
                target = ᜉ().ᜱ();
                xf = target.ᜐ();
            }
            ushort align = reader.ᜠ();
            // The -33 mask clears bit 5 (value 32) before decoding.
            ushort indentFlags = (ushort)(reader.ᜠ() & -33);
            ushort borderLines = reader.ᜠ();
            ushort borderColors = reader.ᜠ();
            uint extra = reader.ᜡ();
            ushort fillColors = reader.ᜠ();
            xf.ReadCellXf(style, font, format, type, align, indentFlags, borderLines, borderColors, extra, fillColors);
            xf = target.ᜄ(xf);
            reader.ghy.ᜈ.ᜀ(xf);
            // When this record takes position 15 of the list, 15 entries having been read before
            // it, and is a cell xf, it is passed to ᜉ().ᜀ.
            if (existingCount == 15 && !xf.IsCellStyle())
            {
                ᜉ().ᜀ(xf);
            }
            return xf;
        }

        /// <summary>
        /// A count attribute lets CheckGrowSize grow the storage up front. Only xf children are
        /// read; any other child goes to ceq().
        /// </summary>
        internal void Read(ChartXmlReader reader)
        {
            int count;
            if (reader.ᜁ("count", out count))
            {
                CheckGrowSize(count);
            }
            reader.ᜂ(delegate
            {
                if (reader.ceo() == "xf")
                {
                    ReadXf(reader);
                }
                else
                {
                    reader.ceq();
                }
            });
        }

        /// <summary>
        /// The element is cellStyleXfs or cellXfs by collection kind. The caller supplies the list
        /// and its order, and count is the list length.
        /// </summary>
        internal void Write(ChartXmlWriter writer, System.Collections.Generic.List<CellXf> xfs)
        {
            writer.ᜁ((!IsStyleCollection()) ? "cellXfs" : "cellStyleXfs");
            int count = xfs.Count;
            writer.ᜀ("count", count);
            for (int i = 0; i < count; i++)
            {
                xfs[i].WriteXf(writer);
            }
            writer.ᜇ();
        }

        /// <summary>
        /// Reads an xf, passes it through ᜄ, and appends the result to the registry list for its
        /// kind, so XML xfId values index that list. The first cell xf read, while the list is
        /// still empty, is also passed to ᜉ().ᜀ, as the binary reader does at position 15.
        /// </summary>
        internal void ReadXf(ChartXmlReader reader)
        {
            ags<CellXf, XfCollection> target = ((!IsStyleCollection()) ? reader.ᜇ().crk.ᜈ : reader.ᜇ().crk.ᜉ);
            CellXf xf = ᜐ();
            xf.ReadStyle(reader);
            xf = ᜄ(xf);
            if (target.Count == 0 && !IsStyleCollection())
            {
                ᜉ().ᜀ(xf);
            }
            target.ᜀ(xf);
        }

        /// <summary>
        /// Writes every xf record in positional order. Slot 15 holds the normal xf from ᜉ().ᝐ().
        /// Styles are numbered through their cache's ᜀ(ref nextIndex), which can advance nextIndex
        /// from 16, and those below 16 fill slots. Slots 0–15 are written first, then styles with
        /// hpa() of 16 or more, then each cell xf except normal, numbered onward from nextIndex.
        /// The collected operands are written last.
        /// </summary>
        internal void Write(ChartBinaryReader writer)
        {
            CellXf normal = ᜉ().ᝐ();
            normal.ᜈ(15);
            int nextIndex = 16;
            CellXf[] list = new CellXf[16];
            list[15] = normal;
            OperandSet operands = default(OperandSet);
            ᜉ().ᜱ().ᜀ(delegate (CellXf xf)
            {
                int index = xf.Cache().ᜀ(ref nextIndex);
                if (index >= 0)
                {
                    xf.ᜈ(index);
                    if (index < list.Length)
                    {
                        list[index] = xf;
                    }
                }
                else
                {
                    // A negative index from the cache gives ᜈ(0) and no slot.
                    xf.ᜈ(0);
                }
            });
            CellXf filler = null;
            int count = 0;
            uint position = 0u;
            for (int i = 0; i < list.Length; i++)
            {
                CellXf xf = list[i];
                // Empty slots 1–14 share one filler: a fresh style set up by CopyFromSheet, with
                // every Apply bit except ApplyFont. ᜈ(i) renumbers it for each slot it fills.
                if (xf == null && i >= 1 && i <= 14)
                {
                    if (filler == null)
                    {
                        filler = ᜉ().ᜱ().coe();
                        filler.CopyFromSheet();
                        filler.flags |= XfFlags.ApplyNumberFormat | XfFlags.ApplyAlignment | XfFlags.ApplyBorder | XfFlags.ApplyFill | XfFlags.ApplyProtection;
                        filler.dds();
                    }
                    xf = filler;
                    xf.ᜈ(i);
                }
                // count++ gives every record its own operand index in write order.
                position = xf.WriteRecord(writer, position, ref operands, count++);
            }
            ᜉ().ᜱ().ᜀ(delegate (CellXf xf)
            {
                if (xf.hpa() >= 16)
                {
                    position = xf.WriteRecord(writer, position, ref operands, count++);
                }
            });
            ᜀ(delegate (CellXf xf)
            {
                // The normal xf is skipped here because slot 15 already wrote it.
                if ((object)xf != (object)normal)
                {
                    xf.ᜈ(nextIndex++);
                    position = xf.WriteRecord(writer, position, ref operands, count++);
                }
            });
            // Gets the total record count and the last position.
            operands.Write(writer, count, position);
        }
    }

    internal partial struct StyleOperand
    {
        internal partial class OperandGroup
        {
            internal CellXf Xf()
            {
                return xf;
            }

            internal int Index()
            {
                return index;
            }

            /// <summary>
            /// A group starts empty, but OperandSet.Add creates a group only right before adding to
            /// it, so groups in a set are never empty.
            /// </summary>
            internal OperandGroup(CellXf xf, int index)
            {
                this.xf = xf;
                this.index = index;
                operands = new System.Collections.Generic.List<StyleOperand>();
            }

            /// <summary>
            /// Both overloads append a copy of the struct; the ref form only avoids copying the
            /// parameter.
            /// </summary>
            internal void Add(ref StyleOperand operand)
            {
                operands.Add(operand);
            }

            internal void Add(StyleOperand operand)
            {
                operands.Add(operand);
            }

            /// <summary>
            /// True only for the same xf object and the same record index.
            /// </summary>
            internal bool Matches(CellXf other, int otherIndex)
            {
                if ((object)xf == (object)other)
                {
                    return index == otherIndex;
                }
                return false;
            }

            /// <summary>
            /// Emits a record of type 2173 that carries the record index and the operand count,
            /// then each operand.
            /// </summary>
            internal void Write(ChartBinaryReader writer)
            {
                writer.ᜀ((ChartBinaryReader.agy)2173);
                writer.gjm(2173);
                writer.gjn(12);
                writer.gjm(index);
                writer.gjn(2);
                writer.gjm(operands.Count);
                for (int i = 0; i < operands.Count; i++)
                {
                    operands[i].Write(writer);
                }
                writer.ᜊ();
            }

            /// <summary>
            /// Writes nothing for an empty group. Otherwise it writes the fixed words 0, 65535 and
            /// 0, the count, and each operand, with no record header, unlike Write.
            /// </summary>
            internal void WriteEmbedded(ChartBinaryReader writer)
            {
                int count = operands.Count;
                if (count != 0)
                {
                    writer.gjm(0);
                    writer.gjm(65535);
                    writer.gjm(0);
                    writer.gjm(count);
                    for (int i = 0; i < count; i++)
                    {
                        operands[i].Write(writer);
                    }
                }
            }
        }

        /// <summary>
        /// The theme font shares the one-byte value field with the Indent value.
        /// </summary>
        private SpreadsheetGear.Themes.ThemeFont ThemeFontValue()
        {
            return (SpreadsheetGear.Themes.ThemeFont)value;
        }

        private void ThemeFontValue(SpreadsheetGear.Themes.ThemeFont themeFont)
        {
            value = (byte)themeFont;
        }

        /// <summary>
        /// C# requires a struct constructor to assign every field, so each constructor sets the
        /// fields it does not use to empty values.
        /// </summary>
        internal StyleOperand(OperandKind kind, ColorSelection color)
        {
            this.kind = kind;
            this.color = color;
            value = 0;
            gradient = null;
        }

        internal StyleOperand(OperandKind kind, SpreadsheetGear.Themes.ThemeFont themeFont)
        {
            this.kind = kind;
            color = default(ColorSelection);
            value = 0;
            gradient = null;
            ThemeFontValue(themeFont);
        }

        /// <summary>
        /// The value is stored as a byte, so anything above 255 wraps. WriteRecord uses this
        /// constructor for Indent.
        /// </summary>
        internal StyleOperand(OperandKind kind, int value)
        {
            this.kind = kind;
            color = default(ColorSelection);
            this.value = (byte)value;
            gradient = null;
        }

        internal StyleOperand(OperandKind kind, ស.GradientData gradient)
        {
            this.kind = kind;
            color = default(ColorSelection);
            value = 0;
            this.gradient = gradient;
        }

        /// <summary>
        /// Each operand starts with its kind. FontScheme then writes 5 and the theme font, and
        /// Indent writes 6 and the value. Gradient hands the rest to the gradient. Every other kind
        /// is a color: 20, the color type, a body that depends on the type, and a closing gjn(8).
        /// </summary>
        internal void Write(ChartBinaryReader writer)
        {
            switch (kind)
            {
                case OperandKind.FontScheme:
                    writer.gjm((int)kind);
                    writer.gjm(5);
                    writer.gjh((int)ThemeFontValue());
                    break;
                case OperandKind.Indent:
                    writer.gjm((int)kind);
                    writer.gjm(6);
                    writer.gjm(value);
                    break;
                case OperandKind.Gradient:
                    writer.gjm((int)kind);
                    gradient.ᜁ(writer);
                    break;
                default:
                    {
                        writer.gjm((int)kind);
                        writer.gjm(20);
                        writer.gjm((int)color.ᜊ());
                        switch (color.ᜊ())
                        {
                            case ColorSelection.ahs.ᜀ:
                                writer.gjn(6);
                                break;
                            case ColorSelection.ahs.ᜂ:
                                {
                                    writer.gjn(2);
                                    SpreadsheetGear.Color rgb = color.ᜍ();
                                    // R goes to the low byte, then G, then B, so R 0x12, G 0x34, B
                                    // 0x56 packs as 0x563412.
                                    int packed = rgb.R | (rgb.G << 8) | (rgb.B << 16);
                                    writer.gjk(packed);
                                    break;
                                }
                            default:
                                // Remaining color types write the converted ᜂ() value, then the
                                // scheme index from ᜋ() as left by the by-ref call just before it.
                                writer.gjj((int)ColorSelection.ᜀ(color.ᜂ()));
                                SpreadsheetGear.Themes.ColorSchemeIndex schemeIndex = color.ᜋ();
                                bq.ᜀ(ref schemeIndex);
                                writer.gjk((int)schemeIndex);
                                break;
                        }
                        writer.gjn(8);
                        break;
                    }
            }
        }
    }

    internal partial struct OperandSet
    {
        /// <summary>
        /// Counts groups, not operands, and returns 0 before the first Add. WriteRecord compares it
        /// before and after a record to detect new operands.
        /// </summary>
        internal int Count()
        {
            if (groups == null)
            {
                return 0;
            }
            return groups.Count;
        }

        /// <summary>
        /// Does nothing unless xf.ᝬ().ifa is true. The operand joins the last group when that group
        /// matches xf and index, and otherwise starts a new group. Only the last group is checked,
        /// so operands for one xf and index share a group only when they are added consecutively.
        /// </summary>
        internal void Add(CellXf xf, int index, StyleOperand operand)
        {
            if (xf.ᝬ().ifa)
            {
                if (groups == null)
                {
                    groups = new System.Collections.Generic.List<StyleOperand.OperandGroup>();
                }
                StyleOperand.OperandGroup group = null;
                if (groups.Count == 0 || !(group = groups[groups.Count - 1]).Matches(xf, index))
                {
                    groups.Add(group = new StyleOperand.OperandGroup(xf, index));
                }
                group.Add(ref operand);
            }
        }

        /// <summary>
        /// Writes nothing when no group was ever created. Otherwise a record of type 2172 carries
        /// count and position, and then each group writes its own record in the order groups were
        /// added.
        /// </summary>
        internal void Write(ChartBinaryReader writer, int count, uint position)
        {
            if (groups != null)
            {
                writer.ᜀ((ChartBinaryReader.agy)2172);
                writer.gjm(2172);
                writer.gjn(12);
                writer.gjm(count);
                ((FunctionCallContext)writer).ᜁ(position);
                writer.ᜊ();
                for (int i = 0; i < groups.Count; i++)
                {
                    groups[i].Write(writer);
                }
            }
        }
    }
}
