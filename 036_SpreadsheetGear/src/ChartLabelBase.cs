/*
 * Provides an abstract base for a chart label that keeps almost no state of its own and delegates
 * deletion, formatting, layout, characters and serialization to a bound host object, while
 * subclasses supply the label text, the content check, a flag and the commit step. Mutating
 * operations such as SetText and SetIndex prepare the part formatting, apply the change, then call
 * CommitChanges. Readers walk child elements by name in a callback and dispatch to layout, shape
 * and text handlers. Writers emit title, trendline label or data label children in a fixed order.
 */
using System.Diagnostics;
using System.Runtime.CompilerServices;
using SpreadsheetGear.Charts;

internal abstract partial class ChartLabelBase : ᠾ.api
{
	/// <summary>
	/// Set by Bind and cleared to null by Release; most members read it, so the label must be bound
	/// while in use.
	/// </summary>
	private ᠾ host;

	[SpecialName]
	internal abstract string GetLabelText();

	internal abstract bool ApplyFlag(bool value);

	[SpecialName]
	internal abstract bool HasContent();

	internal abstract void CommitChanges();

	internal ChartLabelBase(ᠾ owner)
	{
		// Binding both stores the owner and registers this label with it.
		this.Bind(owner);
	}

	[SpecialName]
	internal apx GetShapeProperties()
	{
		return this.GetChartPart().ᜂ();
	}

	[SpecialName]
	internal PlotArea2 GetPartFormatting()
	{
		return host.ikz();
	}

	[SpecialName]
	internal ᠸ GetDataLabelOptions()
	{
		return host.ilc();
	}

	[SpecialName]
	internal ᠸ PrepareDataLabelOptions()
	{
		// ResetLabel runs on every call, so each text read through this method resets the label
		// before the options are returned.
		ResetLabel();
		return this.GetDataLabelOptions();
	}

	[SpecialName]
	internal virtual int GetOrder()
	{
		return 0;
	}

	[SpecialName]
	internal ᠳ GetChartPart()
	{
		return host.ilf();
	}

	[SpecialName]
	internal bool IsDeleted()
	{
		return host.ᜏ();
	}

	[SpecialName]
	internal void SetDeleted(bool value)
	{
		host.ᜄ(value);
	}

	[SpecialName]
	internal bool HasFormatting()
	{
		return host.ᜟ();
	}

	[SpecialName]
	internal bool HasNumberFormat()
	{
		return this.GetDataLabelOptions().ᜐ();
	}

	[SpecialName]
	internal bool HasAnyContent()
	{
		// True when any of the three checks holds; for example a label that is neither deleted nor
		// formatted but has a number format still counts.
		return this.IsDeleted() || this.HasFormatting() || this.HasNumberFormat();
	}

	[SpecialName]
	internal ᠵ GetLayout()
	{
		return host.ᜡ();
	}

	[SpecialName]
	internal int GetPosition()
	{
		return host.ᜤ();
	}

	[SpecialName]
	internal void SetIndex(int index)
	{
		// Formatting is prepared first and CommitChanges runs last, the same bracket SetText uses.
		PrepareFormatting();
		ChartTypeMapper.ᜂ(index);
		host.ᜂ(index);
		this.CommitChanges();
	}

	[SpecialName]
	internal ᠾ GetHost()
	{
		return host;
	}

	internal virtual void CopyFrom(ChartLabelBase source, ur.ᝰ options)
	{
		host.ᜀ(source.host, options);
	}

	internal virtual void Release(SheetObject sheetObject)
	{
		// The host receives the sheet object before the reference is dropped; the label then stays
		// unbound until Bind is called again.
		host.ᜀ(sheetObject);
		host = null;
	}

	internal void SetStyle(ur.ᝯ style)
	{
		host.ᜀ(style);
	}

	internal void ResetState()
	{
		host.ᜮ();
	}

	internal void Flush()
	{
		host.ᜯ();
	}

	internal void PrepareFormatting()
	{
		this.GetPartFormatting().ᜤ();
	}

	internal void SetPosition(AhoOwner position)
	{
		host.ᜁ(position);
	}

	internal void SetDimensions(AhoOwner position, AhoOwner size)
	{
		host.ᜀ(position, size);
	}

	internal void ResetLabel()
	{
		host.ᜰ();
	}

	internal void DisableNumberFormat()
	{
		host.ᜍ(false);
	}

	internal void ApplyTextChange()
	{
		this.GetDataLabelOptions().ᜫ();
	}

	internal void MarkDirty()
	{
		host.ᜱ();
	}

	internal kx GetCharacters()
	{
		return host.ilh();
	}

	internal string GetDisplayText(bool formatted)
	{
		// ResolveText on its own skips this preparation, as the interface text getter does.
		PrepareFormatting();
		return this.ResolveText(formatted);
	}

	/// <summary>
	/// A deleted label's text wins over the number format, and the host's own text is used only
	/// when neither applies.
	/// </summary>
	internal string ResolveText(bool formatted)
	{
		if (this.IsDeleted())
		{
			return this.GetLabelText();
		}
		if (this.HasNumberFormat())
		{
			// The flag only picks which option accessor supplies the text; both go through
			// PrepareDataLabelOptions and so reset the label first.
			if (formatted)
			{
				return this.PrepareDataLabelOptions().ᜨ();
			}
			return this.PrepareDataLabelOptions().ᜪ();
		}
		return host.ila();
	}

	internal void SetText(string value)
	{
		PrepareFormatting();
		this.ApplyTextValue(value);
		this.CommitChanges();
	}

	internal void ApplyTextValue(string value)
	{
		// Setting text always clears the deleted state first.
		this.SetDeleted(false);
		// When ChartTypeMapper accepts the value it is stored on the data label options and the
		// host is marked dirty; otherwise it becomes the characters' text and the change is
		// applied through the options.
		if (ChartTypeMapper.ᜃ(value))
		{
			this.GetDataLabelOptions().ᜀ(value, false);
			MarkDirty();
		}
		else
		{
			GetCharacters().Characters.Text = value;
			ApplyTextChange();
		}
	}

	internal void Bind(ᠾ owner)
	{
		host = owner;
		host.ᜀ(this);
	}

	internal void WriteElement(aix target, arl context)
	{
		this.GetPartFormatting().ᜀ(target, context);
	}

	internal void ReadElement(ᜥ reader)
	{
		reader.ᜁ(delegate
		{
			// The callback runs once per child element; unknown names fall through to the default
			// reader call.
			switch (reader.cgv())
			{
			case "tx":
				this.ReadRichText(reader);
				break;
			case "layout":
				this.GetLayout().ᜃ(reader);
				break;
			case "overlay":
				// The overlay value is inverted before it reaches the layout.
				this.GetLayout().ᜁ(!reader.ᜏ());
				break;
			case "spPr":
				this.GetShapeProperties().ᜂ(reader);
				break;
			case "txPr":
				this.ReadTextProperties(reader);
				break;
			case "extLst":
				reader.ᜧ();
				break;
			default:
				reader.cgx();
				break;
			}
		});
	}

	internal void WriteTitle(ᜦ writer)
	{
		// Children go in this order: text, two layout calls, shape properties, then text
		// properties with no override; the element is closed last.
		writer.ᜄ("c", "title");
		this.WriteText(writer);
		this.GetLayout().ᜁ(writer);
		this.GetLayout().ᜂ(writer);
		this.GetShapeProperties().ᜂ(writer);
		this.WriteTextProperties(writer, null);
		writer.ᜇ();
	}

	/// <summary>
	/// Unlike ReadElement this also accepts numFmt, read into the data label options, and has no
	/// overlay case.
	/// </summary>
	internal void ReadTrendlineLabel(ᜥ reader)
	{
		reader.ᜁ(delegate
		{
			switch (reader.cgv())
			{
			case "layout":
				this.GetLayout().ᜃ(reader);
				break;
			case "tx":
				this.ReadRichText(reader);
				break;
			case "numFmt":
				this.GetDataLabelOptions().ᜉ(reader);
				break;
			case "spPr":
				this.GetShapeProperties().ᜂ(reader);
				break;
			case "txPr":
				this.ReadTextProperties(reader);
				break;
			case "extLst":
				reader.ᜧ();
				break;
			default:
				reader.cgx();
				break;
			}
		});
	}

	internal void WriteTrendlineLabel(ᜦ writer)
	{
		writer.ᜄ("c", "trendlineLbl");
		// Layout comes before text here, unlike WriteTitle, and the data label options are written
		// between text and shape properties.
		this.GetLayout().ᜁ(writer);
		this.WriteText(writer);
		this.GetDataLabelOptions().ᜀ(writer, false);
		this.GetShapeProperties().ᜂ(writer);
		this.WriteTextProperties(writer, null);
		writer.ᜇ();
	}

	internal bool ReadRichText(ᜥ reader)
	{
		// Reading tx undoes a deleted state; the result reports whether a rich child was seen, so
		// a strRef alone returns false.
		bool hasRich = false;
		this.SetDeleted(false);
		reader.ᜁ(delegate
		{
			switch (reader.cgv())
			{
			case "strRef":
				this.GetDataLabelOptions().ᜊ(reader);
				break;
			case "rich":
				this.ReadTextProperties(reader);
				hasRich = true;
				break;
			default:
				reader.cgx();
				break;
			}
		});
		return hasRich;
	}

	/// <summary>
	/// The tx element is written only when IsDeleted is false; otherwise nothing is written and
	/// false is returned.
	/// </summary>
	internal bool WriteText(ᜦ writer)
	{
		if (!this.IsDeleted())
		{
			writer.ᜄ("c", "tx");
			// A number format is written through the data label options; otherwise the host writes
			// its rich text.
			if (this.HasNumberFormat())
			{
				this.GetDataLabelOptions().ᜃ(writer);
			}
			else
			{
				host.ᜀ(writer, "rich", true);
			}
			writer.ᜇ();
			return true;
		}
		return false;
	}

	internal void ReadTextProperties(ᜥ reader)
	{
		host.ᜀ(reader);
	}

	/// <summary>
	/// An override source is used unless the host reports a state of its own that the override
	/// check does not accept; text properties are written only with an override, a deleted label or
	/// a number format.
	/// </summary>
	internal void WriteTextProperties(ᜦ writer, ᠾ overrideSource)
	{
		ᠾ target = host;
		bool useOverride = overrideSource != null;
		// Example: with an override given and the host's check false, the override is used; with
		// the check true, it is used only if the host accepts it.
		if (useOverride && (!host.ilg() || host.ᜁ(overrideSource)))
		{
			target = overrideSource;
		}
		// Without an override, a label that is neither deleted nor number-formatted writes no txPr
		// at all.
		if (useOverride || this.IsDeleted() || this.HasNumberFormat())
		{
			target.ᜀ(writer, "txPr", useOverride);
		}
	}

	internal void ReadAttributeValue(ᜥ reader, ᜢ.bs.bt.bu.ᜁ value)
	{
		host.ᜀ(reader, value);
	}

	internal void WriteDataLabel(ᜦ writer, ᠾ overrideSource, bool includeNumberFormat)
	{
		this.GetDataLabelOptions().ᜀ(writer, includeNumberFormat);
		this.GetShapeProperties().ᜂ(writer);
		this.WriteTextProperties(writer, overrideSource);
		string text = null;
		// Each of the nine listed positions maps to its code; any other value leaves text null and
		// no dLblPos element is written.
		switch (host.ilb())
		{
		case DataLabelPosition.Above:
			text = "t";
			break;
		case DataLabelPosition.Below:
			text = "b";
			break;
		case DataLabelPosition.BestFit:
			text = "bestFit";
			break;
		case DataLabelPosition.Center:
			text = "ctr";
			break;
		case DataLabelPosition.InsideBase:
			text = "inBase";
			break;
		case DataLabelPosition.InsideEnd:
			text = "inEnd";
			break;
		case DataLabelPosition.Left:
			text = "l";
			break;
		case DataLabelPosition.OutsideEnd:
			text = "outEnd";
			break;
		case DataLabelPosition.Right:
			text = "r";
			break;
		}
		if (text != null)
		{
			writer.ᜃ("c", "dLblPos", text);
		}
		writer.ᜁ("c", "showLegendKey", host.ᜦ());
		writer.ᜁ("c", "showVal", host.ᜩ());
		writer.ᜁ("c", "showCatName", host.ᜧ());
		// showSerName is written as false whatever the host's state.
		writer.ᜁ("c", "showSerName", false);
		writer.ᜁ("c", "showPercent", host.ᜨ());
		writer.ᜁ("c", "showBubbleSize", host.ᜥ());
	}

	[Conditional("DEBUG")]
	internal void ValidateState()
	{
		// Built only in DEBUG; the results are discarded, so this just runs the three getters.
		this.IsDeleted();
		this.HasFormatting();
		this.HasNumberFormat();
	}

	[SpecialName]
	bool ᠾ.api.ᜀ()
	{
		return false;
	}

	[SpecialName]
	void ᠾ.api.ᜀ(bool value)
	{
	}

	[SpecialName]
	int ᠾ.api.ᠨ()
	{
		return this.GetOrder();
	}

	AhoOwner ᠾ.api.ᠧ(bool value)
	{
		return this.ᠧ(value);
	}

	/// <summary>
	/// Returns null unless the label has content and is either deleted or has a number format; the
	/// text is resolved unformatted.
	/// </summary>
	string ᠾ.api.ᜁ()
	{
		if (this.HasContent() && (this.IsDeleted() || this.HasNumberFormat()))
		{
			return this.ResolveText(false);
		}
		return null;
	}

	bool ᠾ.api.ᠫ(bool value)
	{
		return this.ApplyFlag(value);
	}

	[SpecialName]
	bool ᠾ.api.ᜂ()
	{
		return this.HasContent();
	}

	[SpecialName]
	bool ᠾ.api.ᜃ()
	{
		return false;
	}

	void ᠾ.api.ᠭ()
	{
		this.CommitChanges();
	}

	void ᠾ.api.ᠮ(AhoOwner value)
	{
		this.ᠮ(value);
	}
}
