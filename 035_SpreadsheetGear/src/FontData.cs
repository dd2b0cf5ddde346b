/*
 * Holds one font's formatting (height, style bits, color, underline, theme font, family, charset
 * and name) as a pooled record in a per-workbook FontTable, which interns equal fonts through
 * GetInternal. A single flags field packs the style bits together with "Set" bits that mark which
 * attributes were stated explicitly. MergeFrom, WriteTo and the run-property writers use those Set
 * bits to tell explicit values from inherited ones. Fonts are read from and written to XML font
 * and rPr elements and binary font records, and FontTable numbers them as it writes them.
 * FontTable also reads and writes shared-string rich text, pairing each run's start position with
 * an interned font.
 */
using System;
using System.Collections.Generic;
using SpreadsheetGear;
using SpreadsheetGear.Themes;

internal partial class FontData : RecordBase<FontData, FontData.FontTable>, IComparableWorksheet<FontData>
{
	#region Fields
	/// <summary>
	/// Keyed by upper-case font name and filled once in the static constructor; ApplyDefaultMetrics
	/// looks up family and charset here for a font that has neither.
	/// </summary>
	private static readonly Dictionary<string, FontDefault> fontDefaults;
	internal static readonly ColorValue DefaultColor;

	/// <summary>
	/// Packs style bits such as Bold and Italic, one Set bit per attribute, and the bookkeeping
	/// bits Cached, Owned and FamilyCharsetComputed; most methods below keep or drop one of these
	/// groups with a mask.
	/// </summary>
	private FillKind flags;
	private byte charset;
	private RichRuns richRuns;
	private byte family;
	/// <summary>
	/// Stored in twentieths of a point, so 11 pt is held as 220.
	/// </summary>
	private ushort height;
	private string fontName;
	private ColorValue color;
	private byte underline;
	private byte themeFont;
	#endregion

	#region Overrides
	public override int GetHashCode()
	{
		// Uses GetComparableFlags rather than the raw flags, so the Owned and
		// FamilyCharsetComputed bits never change the hash, in line with what IsSameAs compares.
		return HashCombiner.Combine((int)this.GetComparableFlags(), color.GetHashCode(), HashCombiner.Combine(fontName), (int)height);
	}
	#endregion

	#region Properties
	/// <summary>
	/// A font not marked Cached compares on its style bits alone, so its Set bits are ignored. Once
	/// Cached, the Set bits count as well and only Owned and FamilyCharsetComputed are dropped.
	/// </summary>
	private FillKind GetComparableFlags()
	{
		if ((flags & FillKind.Cached) == 0)
			return flags & FillKind.StyleMask;
		return flags & ~(FillKind.Owned | FillKind.FamilyCharsetComputed);
	}

	internal bool IsBold()
	{
		return this.HasBold();
	}

	internal void SetBold(bool value)
	{
		this.SetBoldFlag(value);
	}

	internal byte Charset()
	{
		return charset;
	}

	internal RichRuns RichRuns()
	{
		return richRuns;
	}

	internal void SetRichRuns(RichRuns runs)
	{
		richRuns = runs;
	}

	internal int Height()
	{
		return height;
	}

	internal void SetHeight(int value)
	{
		height = (ushort)value;
	}

	internal bool IsItalic()
	{
		return this.HasItalic();
	}

	internal void SetItalic(bool value)
	{
		this.SetItalicFlag(value);
	}

	internal override FontData GetSelf()
	{
		return this;
	}

	internal string FontName()
	{
		return fontName;
	}

	internal void SetFontName(string name)
	{
		// Choosing an explicit name detaches the font from the theme, so neither ReadFrom's final
		// theme lookup nor SetScheme's name swap applies to it afterwards.
		this.SetThemeFont(ThemeFont.None);
		fontName = name;
	}

	internal bool IsOutline()
	{
		return this.HasOutline();
	}

	internal void SetOutline(bool value)
	{
		this.SetOutlineFlag(value);
	}

	internal ColorValue Color()
	{
		return color;
	}

	internal void SetColor(ColorValue value)
	{
		color = value;
	}

	private int GetColorIndex()
	{
		return color.ToIndex(this.GetWorkbook(), true);
	}

	internal bool IsShadow()
	{
		return this.HasShadow();
	}

	internal void SetShadow(bool value)
	{
		this.SetShadowFlag(value);
	}

	internal bool IsStrike()
	{
		return this.HasStrike();
	}

	internal void SetStrike(bool value)
	{
		this.SetStrikeFlag(value);
	}

	internal bool IsSubscript()
	{
		return this.HasSubscript();
	}

	internal void SetSubscript(bool value)
	{
		this.SetSubscriptFlag(value);
		// Subscript and superscript exclude each other: turning one on clears the other, while
		// turning one off leaves the other as it was.
		if (value)
			this.SetSuperscriptFlag(false);
	}

	internal bool IsSuperscript()
	{
		return this.HasSuperscript();
	}

	internal void SetSuperscript(bool value)
	{
		this.SetSuperscriptFlag(value);
		if (value)
			this.SetSubscriptFlag(false);
	}

	internal ThemeFont Scheme()
	{
		return this.GetThemeFont();
	}

	internal void SetScheme(ThemeFont value)
	{
		// Acts only on a change; for Major or Minor the name is taken from the workbook's theme
		// fonts, and any other value keeps the current name.
		if (this.GetThemeFont() != value)
		{
			this.SetThemeFont(value);
			if (value == ThemeFont.Major || value == ThemeFont.Minor)
				fontName = this.GetWorkbook().GetThemeFonts().GetFontName(value);
		}
	}

	internal UnderlineStyle Underline()
	{
		return this.GetUnderlineValue();
	}

	internal void SetUnderline(UnderlineStyle value)
	{
		this.SetUnderlineValue(value);
	}
	#endregion

	#region Cell editor
	internal void WriteRunProperties(CellEditor.Property.Collection properties)
	{
		// Color is emitted only when ColorSet is on, and the scheme only when the name was set and
		// a theme font is chosen, so inherited values are not pinned to the run.
		if (this.IsColorSet())
			color.AddTo(properties, CellEditor.PropertyKind.FontColor);
		if (this.IsNameSet() && this.GetThemeFont() != ThemeFont.None)
			properties.Add(new CellEditor.Property(CellEditor.PropertyKind.FontScheme, this.GetThemeFont()));
	}

	internal void ApplyRunProperties(CellEditor editor, ref CellEditor.PropertyBuffer buffer, int index)
	{
		// Unlike WriteRunProperties, this always applies the color, whether or not ColorSet is on.
		color.AddTo(editor, ref buffer, index, CellEditor.PropertyKind.FontColor);
		if (this.GetThemeFont() != ThemeFont.None)
			buffer.Set(editor, index, new CellEditor.Property(CellEditor.PropertyKind.FontScheme, this.GetThemeFont()));
	}
	#endregion

	#region ResetFields
	internal override void ResetFields()
	{
		// Clears the name, the rich runs and every flag except Cached; height, color and the other
		// fields keep their values until the next Initialize or CopyFrom.
		base.ResetFields();
		fontName = "";
		if (richRuns != null)
		{
			richRuns.Release();
			richRuns = null;
		}
		flags &= FillKind.Cached;
	}
	#endregion

	#region CopyFrom
	internal override void CopyFrom(FontData source)
	{
		height = source.height;
		flags = source.flags;
		// ColorValue.Clone is given both the target and the source workbook, so the copy can come
		// from a font that belongs to another workbook.
		color = ColorValue.Clone(source.color, this.GetWorkbook(), source.GetWorkbook());
		this.SetUnderlineValue(source.GetUnderlineValue());
		this.SetThemeFont(source.GetThemeFont());
		family = source.family;
		charset = source.charset;
		fontName = source.fontName;
		// OnChanged runs only after every field is in place, as it does in Initialize.
		OnChanged();
	}
	#endregion

	#region Equals
	internal bool IsSameAs(FontData that)
	{
		return
			that.height == height &&
			that.GetComparableFlags() == this.GetComparableFlags() &&
			ColorValue.AreEqual(that.color, color) &&
			that.GetUnderlineValue() == this.GetUnderlineValue() &&
			that.GetThemeFont() == this.GetThemeFont() &&
			this.GetContext().GetNameResolver().IsFontMatch(that.fontName, fontName);
	}

	bool IComparableWorksheet<FontData>.IsSameRecord(FontData that)
	{
		return this.IsSameAs(that);
	}
	#endregion

	static FontData()
	{
		fontDefaults = new Dictionary<string, FontDefault>();
		// Fonts built by InitDefaults, CreateFont and ReadFontsPart start with this theme text
		// color.
		DefaultColor = ColorValue.FromTheme(ColorSchemeIndex.Text1, 0);
		// Both names map to family 2 and charset 0; the lookup key is upper-cased first, so
		// "Calibri" finds CALIBRI.
		fontDefaults.Add("CALIBRI", new FontDefault(2, 0));
		fontDefaults.Add("CAMBRIA", new FontDefault(2, 0));
	}

	#region Initialize
	internal void Initialize(
		int xlIndex,
		FillKind exFlags,
		ColorValue color,
		UnderlineStyle underlineStyle,
		ThemeFont themeFont,
		byte family,
		byte charSet,
		string fontName)
	{
		// xlIndex is taken as the height in twentieths of a point and cast to ushort.
		height = (ushort)xlIndex;
		// Keeps only the Cached bit from before and takes every other bit from exFlags, so a
		// font's cached state survives re-initialization.
		flags = flags & FillKind.Cached | exFlags;
		this.color = color;
		this.SetUnderlineValue(underlineStyle);
		this.SetThemeFont(themeFont);
		this.family = family;
		this.charset = charSet;
		this.fontName = fontName;
		OnChanged();
	}
	#endregion

	#region MergeFrom
	internal void MergeFrom(FontData source)
	{
		// added is source.flags & ~flags, the bits the source has and this font lacks. Example: if
		// this font has BoldSet and the source has BoldSet and ItalicSet, only italic is copied
		// and bold keeps this font's value.
		FillKind added = source.flags ^ (flags & source.flags);
		if ((added & FillKind.HeightSet) != 0)
			height = source.height;
		if ((added & FillKind.SchemeSet) != 0)
			this.SetThemeFont(source.GetThemeFont());
		if ((added & FillKind.NameSet) != 0)
			fontName = source.fontName;
		if ((added & FillKind.BoldSet) != 0)
			this.SetBoldFlag(source.HasBold());
		if ((added & FillKind.ItalicSet) != 0)
			this.SetItalicFlag(source.HasItalic());
		if ((added & FillKind.ColorSet) != 0)
			color = source.color;
		if ((added & FillKind.CharsetSet) != 0)
			charset = source.charset;
		if ((added & FillKind.FamilySet) != 0)
			family = source.family;
		if ((added & FillKind.UnderlineSet) != 0)
			this.SetUnderlineValue(source.GetUnderlineValue());
		if ((added & FillKind.StrikeSet) != 0)
			this.SetStrikeFlag(source.HasStrike());
		if ((added & FillKind.VertAlignSet) != 0)
		{
			// One VertAlignSet bit covers both subscript and superscript, so the two are copied
			// together.
			this.SetSubscriptFlag(source.HasSubscript());
			this.SetSuperscriptFlag(source.HasSuperscript());
		}
		if ((added & FillKind.OutlineSet) != 0)
			this.SetOutlineFlag(source.HasOutline());
		if ((added & FillKind.ShadowSet) != 0)
			this.SetShadowFlag(source.HasShadow());
		if ((added & FillKind.CondenseSet) != 0)
			this.SetCondenseFlag(source.HasCondense());
		if ((added & FillKind.ExtendSet) != 0)
			this.SetExtendFlag(source.HasExtend());
		// Only the new Set bits are merged here; style values arrived through the setters above,
		// so explicit attributes already on this font are never overwritten.
		flags |= added & FillKind.SetMask;
	}
	#endregion

	#region Serialized - ReadFrom - Read xml font element.
	internal void ReadFrom(IXmlReader reader, bool rPr)
	{
		CellContext context = this.GetContext();
		// Starts from context defaults with no Set bits, so each child element below turns on only
		// its own Set bit.
		this.Initialize(context.GetDefaultFontHeight(), FillKind.None, ColorValue.FromIndex(64), UnderlineStyle.None, context.GetDefaultThemeFont(), 0, 0, context.DefaultFontName);
		reader.ReadElement(delegate
		{
			switch (reader.GetLocalName())
			{
				case "sz":
					// Make sure this is at least 20 (1 pt).
					height = (ushort)Math.Round(reader.ReadDoubleValue() * 20d);
					if (height < 20) height = 20;
					flags |= FillKind.HeightSet;
					return;
				case "name":
					// An explicit name drops the theme font unless a scheme element came earlier;
					// a scheme that comes later still sets it, and the lookup after the loop then
					// replaces the name.
					if ((flags & FillKind.SchemeSet) == 0)
						this.SetThemeFont(ThemeFont.None);
					// A font element takes its name from name and an rPr element from rFont; the
					// other tag breaks out of the switch and is skipped.
					if (!rPr)
					{
						fontName = reader.ReadStringValue();
						flags |= FillKind.NameSet;
						// An empty name falls back to the context's default font name, while
						// NameSet stays on.
						if (!ChangeTracker.HasText(fontName))
							fontName = context.DefaultFontName;
						return;
					}
					break;
				case "rFont":
					if ((flags & FillKind.SchemeSet) == 0)
						this.SetThemeFont(ThemeFont.None);
					if (rPr)
					{
						fontName = reader.ReadStringValue();
						flags |= FillKind.NameSet;
						if (!ChangeTracker.HasText(fontName))
							fontName = context.DefaultFontName;
						return;
					}
					break;
				case "b":
					// b, i, strike, outline, shadow, condense and extend all follow one pattern:
					// the style bit is set only when the value reads true, but the Set bit is
					// always set, so an explicit false still counts as set.
					if (reader.ReadBoolValue()) flags |= FillKind.Bold;
					flags |= FillKind.BoldSet;
					return;
				case "i":
					if (reader.ReadBoolValue()) flags |= FillKind.Italic;
					flags |= FillKind.ItalicSet;
					return;
				case "color":
					color = reader.ReadColor(true, false);
					color.ValidateIndex();
					flags |= FillKind.ColorSet;
					return;
				case "charset":
					charset = (byte)reader.ReadIntValue();
					flags |= FillKind.CharsetSet;
					return;
				case "family":
					family = (byte)reader.ReadIntValue();
					flags |= FillKind.FamilySet;
					return;
				case "u":
					this.SetUnderlineValue(reader.ReadUnderlineStyle());
					flags |= FillKind.UnderlineSet;
					return;
				case "strike":
					if (reader.ReadBoolValue()) flags |= FillKind.Strike;
					flags |= FillKind.StrikeSet;
					return;
				case "vertAlign":
					// Reads the val attribute directly. An unknown value is reported, yet
					// VertAlignSet is still turned on, which leaves the font at baseline.
					string val = reader.GetXmlReader().GetAttribute("val");
					switch (val)
					{
						case "subscript":
							flags |= FillKind.Subscript;
							break;
						case "superscript":
							flags |= FillKind.Superscript;
							break;
						case "baseline":
							break;
						default:
							reader.ReportInvalidValue();
							break;
					}
					flags |= FillKind.VertAlignSet;
					return;
				case "outline":
					if (reader.ReadBoolValue()) flags |= FillKind.Outline;
					flags |= FillKind.OutlineSet;
					return;
				case "shadow":
					if (reader.ReadBoolValue()) flags |= FillKind.Shadow;
					flags |= FillKind.ShadowSet;
					return;
				case "condense":
					if (reader.ReadBoolValue()) flags |= FillKind.Condense;
					flags |= FillKind.CondenseSet;
					return;
				case "extend":
					if (reader.ReadBoolValue()) flags |= FillKind.Extend;
					flags |= FillKind.ExtendSet;
					return;
				case "scheme":
					this.SetThemeFont(ThemeFonts.Parse(reader.GetXmlReader().GetAttribute("val")));
					flags |= FillKind.SchemeSet;
					return;
			}
			reader.Skip();
		});
		// After all children are read, a theme font replaces the name with the theme's font name
		// when the workbook has theme fonts; otherwise the name that was read, or the default,
		// stays.
		if (this.GetThemeFont() != ThemeFont.None)
		{
			ThemeFonts themeFonts = this.GetWorkbook().GetThemeFonts();
			if (themeFonts != null)
				fontName = themeFonts.GetFontName(this.GetThemeFont());
		}
	}
	#endregion

	#region ApplyDefaultMetrics
	internal void ApplyDefaultMetrics()
	{
		// Runs at most once per font: family and charset must both be zero and the computed bit
		// not yet set. The bit is set even on a miss, so an unknown name is not looked up again.
		if ((family | charset) == 0 && (flags & FillKind.FamilyCharsetComputed) == 0)
		{
			FontDefault fontDefault;
			if (fontDefaults.TryGetValue(this.GetSettings().GetTextInfo().ToUpper(fontName), out fontDefault))
			{
				family = fontDefault.Family;
				charset = fontDefault.Charset;
			}
			flags |= FillKind.FamilyCharsetComputed;
		}
	}
	#endregion

	#region Serialized - Write xml font element.
	internal void WriteTo(XmlWriter writer, bool rPr, FillKind forced)
	{
		writer.WriteStartElement(rPr ? "rPr" : "font");
		// A font without the Cached bit writes size, color, name and scheme on its own; a Cached
		// font writes those only when forced carries the matching Set bit.
		bool writeAll = (flags & FillKind.Cached) == 0;
		// Boolean styles are written when they are on or when forced; an off value is written as
		// false only if forced asks for it.
		if (this.IsBold() || (forced & FillKind.BoldSet) != 0)
			writer.WriteBoolElement("b", this.IsBold());
		if (IsItalic() || (forced & FillKind.ItalicSet) != 0)
			writer.WriteBoolElement("i", IsItalic());
		if (IsStrike() || (forced & FillKind.StrikeSet) != 0)
			writer.WriteBoolElement("strike", IsStrike());
		if ((flags & FillKind.Condense) != 0 || (forced & FillKind.CondenseSet) != 0)
			writer.WriteBoolElement("condense", (flags & FillKind.Condense) != 0);
		if ((flags & FillKind.Extend) != 0 || (forced & FillKind.ExtendSet) != 0)
			writer.WriteBoolElement("extend", (flags & FillKind.Extend) != 0);
		if (IsOutline() || (forced & FillKind.OutlineSet) != 0)
			writer.WriteBoolElement("outline", IsOutline());
		if (IsShadow() || (forced & FillKind.ShadowSet) != 0)
			writer.WriteBoolElement("shadow", IsShadow());
		if (Underline() != UnderlineStyle.None || (forced & FillKind.UnderlineSet) != 0)
			writer.WriteUnderline(Underline());
		// Subscript is tested first, so if both bits were on the element would say subscript.
		if (IsSubscript() || IsSuperscript() || (forced & FillKind.VertAlignSet) != 0)
		{
			writer.WriteStartElement("vertAlign");
			writer.WriteAttribute("val", IsSubscript() ? "subscript" : IsSuperscript() ? "superscript" : "baseline");
			writer.WriteEndElement();
		}
		if (writeAll || (forced & FillKind.HeightSet) != 0)
			writer.WriteSize(height / 20d);
		if (writeAll || (forced & FillKind.ColorSet) != 0)
		{
			// In writeAll mode an automatic color is left out; when only forced requests it, the
			// color is written even if it is automatic.
			if (!writeAll || !color.IsAutomatic())
				writer.WriteColor("color", color, false);
		}
		if (writeAll || (forced & FillKind.NameSet) != 0)
			writer.WriteValueElement(rPr ? "rFont" : "name", fontName);
		if (writeAll)
			ApplyDefaultMetrics();
		if (family != 0 || (forced & FillKind.FamilySet) != 0)
		{
			// A family above 5 is not written, even when forced.
			if (family <= 5)
				writer.WriteIntElement("family", family);
		}
		if (charset != 0 || (forced & FillKind.CharsetSet) != 0)
			writer.WriteIntElement("charset", charset);
		// In writeAll mode the scheme is written whenever a theme font is set; otherwise it is
		// written only when forced asks for it, even if the theme font is None.
		if (writeAll ? this.GetThemeFont() != ThemeFont.None : (forced & FillKind.SchemeSet) != 0)
			writer.WriteScheme(this.GetThemeFont());
		writer.WriteEndElement();
	}
	#endregion

	internal override void ReleaseRuns()
	{
		if (richRuns != null)
		{
			richRuns.Release();
			richRuns = null;
		}
	}

	#region Serialized - Write biff font record.
	internal void WriteBinary(BiffWriter writer)
	{
		writer.BeginRecord(BiffWriter.RecordPart.Font);
		writer.WriteUInt16(this.Height());
		int val = 0;
		// Bits 2, 8, 16 and 32 are the same bits ReadFont tests, so italic, strike, outline and
		// shadow read back unchanged.
		if (IsItalic()) val |= 2;
		if (IsStrike()) val |= 8;
		if (IsOutline()) val |= 16;
		if (IsShadow()) val |= 32;
		writer.WriteUInt16(val);
		val = this.GetColorIndex();
		// A color index of 64 is written as 32767; on reading, ReadFont passes the value through
		// ColorIndexValidator.GetIcvFont.
		if (val == 64) val = 32767;
		writer.WriteUInt16(val);
		// Bold is written as 700 and normal as 400; ReadFont treats any value of 700 or more as
		// bold.
		writer.WriteUInt16(this.IsBold() ? 700 : 400);
		val = 0;
		// Subscript is bit 2 and superscript bit 1, the same bits ReadFont reads.
		if (IsSubscript()) val |= 2;
		if (IsSuperscript()) val |= 1;
		writer.WriteUInt16(val);
		val = (int)Underline();
		// Underline values from SingleAccounting upward are written as the value minus 2 with bit
		// 32 set; ReadFont reverses this by taking the low two bits and adding 2 when bit 32 is
		// on.
		if (val >= (int)UnderlineStyle.SingleAccounting)
			val = val - 2 | 32;
		writer.WriteByte(val);
		writer.WriteByte(family);
		writer.WriteByte(charset);
		// Fills the single byte that ReadFont skips.
		writer.WriteByte(0);
		int ccFont = fontName.Length;
		writer.StringBuffer.Set(fontName);
		writer.WriteByte(ccFont);
		// grbit is 0 when the name can be stored compressed and 1 otherwise; the same value goes
		// into the record and into WriteChars, so the stored flag matches the character encoding.
		int grbit = writer.StringBuffer.IsCompressible() ? 0 : 1;
		writer.WriteByte(grbit);
		writer.WriteChars(ref writer.StringBuffer, ccFont, grbit);
		writer.EndRecord();
	}
	#endregion

	internal void InitDefaults()
	{
		CellContext context = this.GetContext();
		// Uses the same defaults ReadFrom starts from, but with DefaultColor.
		this.Initialize(context.GetDefaultFontHeight(), FillKind.None, DefaultColor, UnderlineStyle.None, context.GetDefaultThemeFont(), 0, 0, context.DefaultFontName);
	}

	#region Constructors
	internal FontData(FontTable table, FillKind initialFlags) : base(table)
	{
		// InitDefaults fills every field, then flags is replaced wholesale by initialFlags, which
		// drops any Cached bit that Initialize had kept.
		this.InitDefaults();
		flags = initialFlags;
	}

	private FontData(FontTable table) : base(table)
	{
		// The pool constructor used by __NewObjectFromPool; only fontName is given a value here.
		fontName = "";
	}
	#endregion

	#region Flags
	private bool HasBold()
	{
		return this.HasFlag(FillKind.Bold);
	}

	private void SetBoldFlag(bool value)
	{
		this.SetFlag(FillKind.Bold, value);
	}

	private bool HasItalic()
	{
		return this.HasFlag(FillKind.Italic);
	}

	private void SetItalicFlag(bool value)
	{
		this.SetFlag(FillKind.Italic, value);
	}

	private bool HasOutline()
	{
		return this.HasFlag(FillKind.Outline);
	}

	private void SetOutlineFlag(bool value)
	{
		this.SetFlag(FillKind.Outline, value);
	}

	private bool HasShadow()
	{
		return this.HasFlag(FillKind.Shadow);
	}

	private void SetShadowFlag(bool value)
	{
		this.SetFlag(FillKind.Shadow, value);
	}

	private bool HasCondense()
	{
		return this.HasFlag(FillKind.Condense);
	}

	private void SetCondenseFlag(bool value)
	{
		this.SetFlag(FillKind.Condense, value);
	}

	private bool HasExtend()
	{
		return this.HasFlag(FillKind.Extend);
	}

	private void SetExtendFlag(bool value)
	{
		this.SetFlag(FillKind.Extend, value);
	}

	private bool HasStrike()
	{
		return this.HasFlag(FillKind.Strike);
	}

	private void SetStrikeFlag(bool value)
	{
		this.SetFlag(FillKind.Strike, value);
	}

	private bool HasSubscript()
	{
		return this.HasFlag(FillKind.Subscript);
	}

	private void SetSubscriptFlag(bool value)
	{
		this.SetFlag(FillKind.Subscript, value);
	}

	private bool HasSuperscript()
	{
		return this.HasFlag(FillKind.Superscript);
	}

	private void SetSuperscriptFlag(bool value)
	{
		this.SetFlag(FillKind.Superscript, value);
	}

	private bool HasFlag(FillKind flag)
	{
		return (flags & flag) != 0;
	}

	/// <summary>
	/// Sets or clears exactly the given bits and leaves all others alone.
	/// </summary>
	private void SetFlag(FillKind flag, bool value)
	{
		if (value)
		{
			flags |= flag;
			return;
		}
		flags &= ~flag;
	}

	private UnderlineStyle GetUnderlineValue()
	{
		return (UnderlineStyle)underline;
	}

	private void SetUnderlineValue(UnderlineStyle value)
	{
		underline = (byte)value;
	}

	private ThemeFont GetThemeFont()
	{
		return (ThemeFont)themeFont;
	}

	private void SetThemeFont(ThemeFont value)
	{
		themeFont = (byte)value;
	}

	internal FillKind GetPersistentFlags()
	{
		// Returns only the Set bits; style and bookkeeping bits are left out.
		return flags & FillKind.SetMask;
	}

	internal static bool AreFlagsEqual(FontData first, FontData second)
	{
		// A null font counts as having no Set bits, so null and a font without any Set bits
		// compare equal.
		FillKind firstFlags = first != null ? first.GetPersistentFlags() : FillKind.None;
		FillKind secondFlags = second != null ? second.GetPersistentFlags() : FillKind.None;
		return firstFlags == secondFlags;
	}

	internal bool IsBoldSet()
	{
		return (flags & FillKind.BoldSet) != 0;
	}

	internal void SetBoldSet(bool value)
	{
		if (value)
		{
			flags |= FillKind.BoldSet;
			return;
		}
		flags &= ~FillKind.BoldSet;
	}

	internal bool IsBoldOrItalicSet()
	{
		return (flags & (FillKind.BoldSet | FillKind.ItalicSet)) != 0;
	}

	internal bool IsItalicSet()
	{
		return (flags & FillKind.ItalicSet) != 0;
	}

	internal void SetItalicSet(bool value)
	{
		if (value)
		{
			flags |= FillKind.ItalicSet;
			return;
		}
		flags &= ~FillKind.ItalicSet;
	}

	internal bool IsColorSet()
	{
		return (flags & FillKind.ColorSet) != 0;
	}

	internal void SetColorSet(bool value)
	{
		if (value)
		{
			flags |= FillKind.ColorSet;
			return;
		}
		flags &= ~FillKind.ColorSet;
	}

	internal bool IsHeightSet()
	{
		return (flags & FillKind.HeightSet) != 0;
	}

	internal void SetHeightSet(bool value)
	{
		if (value)
		{
			flags |= FillKind.HeightSet;
			return;
		}
		flags &= ~FillKind.HeightSet;
	}

	internal bool IsNameSet()
	{
		return (flags & FillKind.NameSet) != 0;
	}

	internal void SetNameSet(bool value)
	{
		if (value)
		{
			flags |= FillKind.NameSet;
			return;
		}
		flags &= ~FillKind.NameSet;
	}

	internal bool IsStrikeSet()
	{
		return (flags & FillKind.StrikeSet) != 0;
	}

	internal void SetStrikeSet(bool value)
	{
		if (value)
		{
			flags |= FillKind.StrikeSet;
			return;
		}
		flags &= ~FillKind.StrikeSet;
	}

	internal bool IsUnderlineSet()
	{
		return (flags & FillKind.UnderlineSet) != 0;
	}

	internal void SetUnderlineSet(bool value)
	{
		if (value)
		{
			flags |= FillKind.UnderlineSet;
			return;
		}
		flags &= ~FillKind.UnderlineSet;
	}

	internal bool IsVertAlignSet()
	{
		return (flags & FillKind.VertAlignSet) != 0;
	}

	internal void SetVertAlignSet(bool value)
	{
		if (value)
		{
			flags |= FillKind.VertAlignSet;
			return;
		}
		flags &= ~FillKind.VertAlignSet;
	}

	internal FillKind GetAllFlags()
	{
		return flags;
	}

	internal bool IsOwned()
	{
		return (flags & FillKind.Owned) != 0;
	}

	internal void ClearTransientFlags()
	{
		// Clears only the Owned bit.
		flags &= ~FillKind.Owned;
	}

	internal void MarkOwned()
	{
		flags |= FillKind.Owned;
	}

	internal void MarkCached()
	{
		flags |= FillKind.Cached;
	}

	internal void ClearNonPersistent()
	{
		// Keeps the style, Owned, FamilyCharsetComputed and Set bits and drops any other bit.
		flags &= FillKind.StyleMask | FillKind.Owned | FillKind.FamilyCharsetComputed | FillKind.SetMask;
	}

	internal void ClearCached()
	{
		// Clears every Set bit and leaves the style and bookkeeping bits.
		flags &= ~FillKind.SetMask;
	}
	#endregion

	#region FontTable
	internal class FontTable : RecordBase<FontData, FontTable>.RecordTable
	{
		internal FontTable(Workbook2 workbook) : base(workbook, 1) {}

		internal void ReleaseFont(FontData font)
		{
			font.ReleaseRuns();
		}

		internal void ReleaseAllFonts()
		{
			// Releases the rich runs of every font in the table, in no particular order.
			ForEachUnordered(new Action<FontData>(this.ReleaseFont));
		}

		internal SparseMap.MapSlot[] ReadRunFonts(SparseMap.MapSlot[] runs, Workbook2 targetWorkbook, bool addReferences)
		{
			SparseMap.MapSlot[] newRuns = new SparseMap.MapSlot[runs.Length];
			for (int i = 0; i < runs.Length; i++)
			{
				// Each run keeps its start position, while its font is imported into this table
				// through ImportInternal; references are added only when addReferences is true.
				int index = runs[i].Key();
				FontData font = this.ImportInternal(runs[i].Font());
				newRuns[i] = new SparseMap.MapSlot(index, font);
				if (addReferences)
					font.AddReferences();
			}
			return newRuns;
		}

		internal FontData CreateFont(int xlIndex, FillKind exFlags, string xlFontName)
		{
			FontData result = this.NewInternal();
			// Built with DefaultColor, no underline, no theme font and zero family and charset,
			// then interned, so an equal existing font is returned in place of the new one.
			result.Initialize(xlIndex, exFlags, FontData.DefaultColor, UnderlineStyle.None, ThemeFont.None, 0, 0, xlFontName);
			return this.GetInternal(result);
		}

		internal override FontData __NewObjectFromPool()
		{
			return new FontData(this);
		}

		internal FontData ReadFont(BiffWriter rr)
		{
			ushort height = rr.ReadUInt16();
			ushort styles = rr.ReadUInt16();
			FillKind flags = FillKind.None;
			if ((styles & 2) != 0) flags |= FillKind.Italic;
			if ((styles & 8) != 0) flags |= FillKind.Strike;
			if ((styles & 16) != 0) flags |= FillKind.Outline;
			if ((styles & 32) != 0) flags |= FillKind.Shadow;
			ushort ci = (ushort)ColorIndexValidator.GetIcvFont(rr.ReadUInt16());
			if (rr.ReadUInt16() >= 700) flags |= FillKind.Bold;
			styles = rr.ReadUInt16();
			if ((styles & 2) != 0) flags |= FillKind.Subscript;
			if ((styles & 1) != 0) flags |= FillKind.Superscript;
			styles = rr.ReadByte();
			UnderlineStyle underline = (UnderlineStyle)(styles & 3);
			// Example: low bits 1 with bit 32 on give the underline value 3; without bit 32 the
			// low two bits are used as they are.
			if (underline != UnderlineStyle.None && (styles & 32) != 0) underline = (UnderlineStyle)((int)underline + 2);
			byte family = rr.ReadByte();
			byte charSet = rr.ReadByte();
			// Skips the byte that WriteBinary writes as zero.
			rr.Skip(1);
			int cch = rr.ReadByte();
			int options = rr.ReadByte();
			// cch and options come straight from the record and tell ReadChars how many characters
			// to read and how they are stored.
			rr.ReadChars(cch, options, ref rr.GetReader().String);
			FontData result = this.NewInternal();
			// Same one-point floor as the XML sz element.
			if (height < 20) height = 20;
			string fontName = rr.GetReader().String.ToString();
			// An empty name falls back to the reader's default font name.
			if (!ChangeTracker.HasText(fontName))
				fontName = rr.GetReader().DefaultFontName;
			result.Initialize(height, flags, ColorValue.FromIndex(ci), underline, ThemeFont.None, family, charSet, fontName);
			result = this.GetInternal(result);
			// The interned font is also appended to the loader's font list in record order.
			rr.Loader.Fonts.Add(result);
			return result;
		}

		internal void ReadFontCount(IXmlReader rr)
		{
			int count;
			// When the count attribute is present the table is pre-sized with it; otherwise no
			// pre-sizing happens.
			if (rr.TryGetAttribute("count", out count))
				CheckGrowSize(count);

			rr.ReadChildren(delegate
			{
				string name = rr.GetLocalName();
				if (name == "font")
				{
					this.ReadFontsPart(rr);
					return;
				}
				rr.Skip();
			});
		}

		internal void ReadSharedStrings(IXmlReader rr, ref SparseMap text, out SparseMap.MapSlot[] runs)
		{
			SparseMap builder = text;
			// The builder is cleared first so text from an earlier string doesn't carry over;
			// slots stays null when the string has no runs.
			builder.SetLength(0);
			SparseMap.MapSlot[] slots = null;
			rr.ReadElement(delegate
			{
				switch (rr.GetLocalName())
				{
					case "t":
						// An empty t element adds no text.
						if (rr.GetXmlReader().IsEmptyElement)
							break;
						bool preserveSpace = false;
						((IUnsignedValueReader)rr).ReadPreserveSpace(ref preserveSpace);
						if (!rr.MoveToText())
							break;
						rr.ReadText(ref builder, preserveSpace);
						return;
					case "r":
						this.ReadRun(rr, ref builder, ref slots);
						return;
					case "rPh":
					case "phoneticPr":
						rr.SkipElement();
						return;
					default:
						rr.Skip();
						break;
				}
			});
			text = builder;
			runs = slots;
		}

		internal void WriteSharedString(XmlWriter rw, string elementName, ref SparseMap text, SparseMap.MapSlot[] runs)
		{
			rw.WriteStartElement(elementName);
			// Without runs the whole text goes into one t element; with runs, each r element spans
			// from one run start to the next.
			if (runs == null)
			{
				rw.WriteText("t", ref text);
			}
			else
			{
				int position = 0;
				int runIndex = 0;
				// Example: text "Hello World" (11 chars) with runs at 0 and 6 writes an r with the
				// first font and "Hello ", then an r with the second font and "World". If the
				// first run starts at 3, the first r has no rPr and holds chars 0 to 2.
				while (position < text.Length())
				{
					rw.WriteStartElement("r");
					if (runIndex < runs.Length && position == runs[runIndex].Key())
					{
						runs[runIndex].Font().WriteTo(rw, true, FillKind.None);
						runIndex++;
					}
					int end = runIndex < runs.Length ? runs[runIndex].Key() : text.Length();
					rw.WriteText("t", ref text, position, end - position);
					position = end;
					rw.WriteEndElement();
				}
			}
			rw.WriteEndElement();
		}

		private void ReadRun(IXmlReader rr, ref SparseMap text, ref SparseMap.MapSlot[] runs)
		{
			FontData runFont = null;
			SparseMap builder = text;
			SparseMap.MapSlot[] slots = runs;
			rr.ReadChildren(delegate
			{
				switch (rr.GetLocalName())
				{
					case "t":
						int start = builder.Length();
						bool preserveSpace = false;
						((IUnsignedValueReader)rr).ReadPreserveSpace(ref preserveSpace);
						if (!rr.GetXmlReader().IsEmptyElement && rr.MoveToText())
							rr.ReadText(ref builder, preserveSpace);
						// A t with no rPr before it adds text but no run entry, so on writing that
						// text falls under the preceding run.
						if (runFont == null)
							break;
						// The run is keyed by where its text began in the builder, and runFont is
						// cleared so each rPr applies to one t only.
						slots = SparseMap.MapSlot.EntryList.Upsert(slots, start, runFont);
						runFont = null;
						return;
					case "rPr":
						// rPr starts from a copy of the workbook's default font, so attributes it
						// leaves out keep the default values; the result is then interned.
						runFont = this.NewCopy(this.GetWorkbook().GetDefaultFont());
						runFont.ReadFrom(rr, true);
						runFont = this.GetInternal(runFont);
						return;
					default:
						rr.Skip();
						break;
				}
			});
			text = builder;
			runs = slots;
		}

		internal void WriteFonts(XmlWriter rw, List<FontData> fonts)
		{
			rw.WriteStartElement("fonts");
			int count = fonts.Count;
			rw.WriteAttribute("count", count);
			// Every font is written in list order as a font element with no forced bits.
			for (int i = 0; i < count; i++)
				fonts[i].WriteTo(rw, false, FillKind.None);
			rw.WriteEndElement();
		}

		internal void ReadFontsPart(IXmlReader rr)
		{
			// Starts from context defaults with DefaultColor and no theme font, reads the element,
			// interns it and appends it to the workbook font list in document order.
			FontData font = this.NewInternal();
			font.Initialize(this.GetContext().GetDefaultFontHeight(), FillKind.None, FontData.DefaultColor, UnderlineStyle.None, ThemeFont.None, 0, 0, this.GetContext().DefaultFontName);
			font.ReadFrom(rr, false);
			font = this.GetInternal(font); // intern it
			rr.GetLoader().Book.Fonts.Add(font);
		}

		internal void WriteFontsBinary(BiffWriter rw)
		{
			FontData defaultFont = this.GetWorkbook().GetDefaultFont();
			((IIndexed<FontData>)defaultFont).SetIndex(0);
			for (int i = 0; i < 4; i++)
				defaultFont.WriteBinary(rw);
			int nextIndex = 4;
			this.ForEach(new Action<FontData>(delegate(FontData font)
			{
				// The default font is skipped by reference so it is not written a fifth time.
				if (!ReferenceEquals(font, defaultFont))
				{
					((IIndexed<FontData>)font).SetIndex(nextIndex++);
					font.WriteBinary(rw);
				}
			}));
		}
	}
	#endregion

	/// <summary>
	/// A family and charset pair stored in fontDefaults.
	/// </summary>
	private class FontDefault
	{
		internal byte Family;
		internal byte Charset;

		internal FontDefault(int family, int charSet)
		{
			this.Family = (byte)family;
			this.Charset = (byte)charSet;
		}
	}
}
