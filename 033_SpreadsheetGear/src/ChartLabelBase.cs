/*
 * An abstract base for chart labels such as titles, trendline labels and data labels, holding a
 * ChartPart that keeps the label's state; most members forward straight to that part. The label is
 * in one of three override states, deleted, custom format or its own text element, and ResolveText
 * picks the displayed text from them in priority order. The Read and Write methods move the label
 * to and from chart XML in the "c" namespace. SetPart links the part and this element in both
 * directions, so it must run before any other member; after Detach the part is null and forwarding
 * members throw NullReferenceException.
 */
using System.Diagnostics;
using SpreadsheetGear.Charts;

abstract partial class ChartLabelBase : ChartPart.IChartElement
{
	private ChartPart part;

	/// <summary>
	/// Binds the part through SetPart so the part also registers this element.
	/// </summary>
	internal ChartLabelBase(ChartPart series)
	{
		this.SetPart(series);
	}

	internal abstract string GetDeletedText();
	internal abstract bool IsVisibleFor(bool sentenceCase);
	internal abstract bool IsLinkedToSource();
	internal abstract void Refresh();

	internal TextFormat GetTextFormat()
	{
		return this.GetShapeProperties().ᜂ();
	}
	internal ChartModel GetDataSource()
	{
		return this.GetPart().ioc();
	}
	internal TextElement GetTextElement()
	{
		return this.GetPart().iof();
	}
	/// <summary>
	/// PrepareTextSource runs first so the returned element reflects the prepared source.
	/// </summary>
	internal TextElement EnsureTextElement()
	{
		this.PrepareTextSource();
		return this.GetTextElement();
	}
	internal virtual int GetDefaultIndex()
	{
		return 0;
	}
	internal ShapeProperties GetShapeProperties()
	{
		return this.GetPart().ioi();
	}
	internal bool IsDeleted()
	{
		return this.GetPart().ᜏ();
	}
	internal void SetDeleted(bool value)
	{
		this.GetPart().ᜄ(value);
	}
	internal bool HasCustomFormat()
	{
		return this.GetPart().ᜟ();
	}
	internal bool HasTextElement()
	{
		return this.GetTextElement().ᜐ();
	}
	internal bool HasAnyOverride()
	{
		return this.IsDeleted() || this.HasCustomFormat() || this.HasTextElement();
	}
	internal ChartLayout3 GetLayoutElement()
	{
		return this.GetPart().ᜡ();
	}
	internal int GetOffset()
	{
		return this.GetPart().ᜤ();
	}
	/// <summary>
	/// The order matters: the data source and the value are validated before anything is stored,
	/// and Refresh runs last so it sees the new index.
	/// </summary>
	internal void InitializeIndex(int value)
	{
		this.ValidateDataSource();
		ChartValidator.ᜂ(value);
		this.GetPart().ᜂ(value);
		this.Refresh();
	}
	internal ChartPart GetPart()
	{
		return this.part;
	}

	internal virtual void CopyFrom(ChartLabelBase src, BondFunctions.CopyOptions writer)
	{
		this.GetPart().ᜀ(src.GetPart(), writer);
	}
	/// <summary>
	/// Clears the part after the part's own detach call, so this label must not be used afterwards.
	/// </summary>
	internal virtual void Detach(Worksheet worksheet)
	{
		this.GetPart().ᜀ(worksheet);
		this.part = null;
	}
	internal void ApplyStyle(BondFunctions.RecordContext s)
	{
		this.GetPart().ᜀ(s);
	}
	internal void ClearContent()
	{
		this.GetPart().ᜮ();
	}
	internal void ClearFormatting()
	{
		this.GetPart().ᜯ();
	}
	internal void ValidateDataSource()
	{
		this.GetDataSource().ᜤ();
	}
	internal void ApplyLayout(ChartLayout value)
	{
		this.GetPart().ᜁ(value);
	}
	internal void ApplyLayoutPair(ChartLayout value, ChartLayout index)
	{
		this.GetPart().ᜀ(value, index);
	}
	internal void PrepareTextSource()
	{
		this.GetPart().ᜰ();
	}
	internal void ResetTextOverride()
	{
		this.GetPart().ᜍ(false);
	}
	internal void MarkTextDirty()
	{
		this.GetTextElement().ᜫ();
	}
	internal void NotifyTextChanged()
	{
		this.GetPart().ᜱ();
	}
	internal TextCharacters GetCharacters()
	{
		return this.GetPart().iok();
	}

	/// <summary>
	/// Validates the data source before resolving; ResolveText alone skips that check.
	/// </summary>
	internal string GetText(bool sentenceCase)
	{
		this.ValidateDataSource();
		return this.ResolveText(sentenceCase);
	}
	/// <summary>
	/// Deleted wins over a text element, which wins over the part's own text; sentenceCase only
	/// chooses between two accessors on the text element.
	/// </summary>
	internal string ResolveText(bool sentenceCase)
	{
		if (this.IsDeleted())
			return this.GetDeletedText();
		else if (this.HasTextElement())
		{
			if (sentenceCase)
				return this.EnsureTextElement().ᜨ();
			else
				return this.EnsureTextElement().ᜪ();
		}
		else
			return this.GetPart().iod();
	}
	internal void SetText(string value)
	{
		this.ValidateDataSource();
		this.SetTextValue(value);
		this.Refresh();
	}
	/// <summary>
	/// Clearing the deleted flag first keeps ResolveText from returning the deleted text. The
	/// validator check then decides whether the value goes into the text element, followed by a
	/// change notice to the part, or into the character run, which is then marked dirty.
	/// </summary>
	internal void SetTextValue(string value)
	{
		this.SetDeleted(false);
		if (ChartValidator.ᜃ(value))
		{
			this.GetTextElement().ᜀ(value, false);
			this.NotifyTextChanged();
		}
		else
		{
			this.GetCharacters().Characters.Text = value;
			this.MarkTextDirty();
		}
	}

	/// <summary>
	/// Registers this element with the new part so the part can call back through IChartElement.
	/// </summary>
	internal void SetPart(ChartPart series)
	{
		this.part = series;
		this.part.ᜀ((ChartPart.IChartElement)this);
	}
	internal void ApplyFormat(ChangeTarget target, ChangeFlags flags)
	{
		this.GetDataSource().ᜀ(target, flags);
	}
	/// <summary>
	/// Dispatches each child of the title by its local name; overlay stores the negation of the
	/// value read, and unknown children go to the reader's fallback call.
	/// </summary>
	internal void ReadTitle(ChartXmlReader reader)
	{
		reader.ᜁ(() =>
		{
			switch (reader.ceo())
			{
				case "tx":
					this.ReadSeriesText(reader);
					break;
				case "layout":
					this.GetLayoutElement().ᜃ(reader);
					break;
				case "overlay":
					this.GetLayoutElement().ᜁ(!reader.ᜏ());
					break;
				case "spPr":
					this.GetTextFormat().ᜂ(reader);
					break;
				case "txPr":
					this.ReadTextProperties(reader);
					break;
				case "extLst":
					reader.ᜧ();
					break;
				default:
					reader.ceq();
					break;
			}
		});
	}
	/// <summary>
	/// Children are written in a fixed order: text, two layout-element writes, shape properties,
	/// then text properties with no source part.
	/// </summary>
	internal void WriteTitle(ChartXmlWriter writer)
	{
		writer.ᜄ("c", "title");
		this.WriteRichText(writer);
		this.GetLayoutElement().ᜁ(writer);
		this.GetLayoutElement().ᜂ(writer);
		this.GetTextFormat().ᜂ(writer);
		this.WriteTextProperties(writer, (ChartPart)null);
		writer.ᜇ();
	}
	internal void ReadTrendlineLabel(ChartXmlReader reader)
	{
		reader.ᜁ(() =>
		{
			switch (reader.ceo())
			{
				case "layout":
					this.GetLayoutElement().ᜃ(reader);
					break;
				case "tx":
					this.ReadSeriesText(reader);
					break;
				case "numFmt":
					this.GetTextElement().ᜉ(reader);
					break;
				case "spPr":
					this.GetTextFormat().ᜂ(reader);
					break;
				case "txPr":
					this.ReadTextProperties(reader);
					break;
				case "extLst":
					reader.ᜧ();
					break;
				default:
					reader.ceq();
					break;
			}
		});
	}
	/// <summary>
	/// Unlike the title, layout is written before the text, and the text element writes its own
	/// part with false.
	/// </summary>
	internal void WriteTrendlineLabel(ChartXmlWriter writer)
	{
		writer.ᜄ("c", "trendlineLbl");
		this.GetLayoutElement().ᜁ(writer);
		this.WriteRichText(writer);
		this.GetTextElement().ᜀ(writer, false);
		this.GetTextFormat().ᜂ(writer);
		this.WriteTextProperties(writer, (ChartPart)null);
		writer.ᜇ();
	}
	/// <summary>
	/// Returns true only when a rich child was read; a strRef child goes to the text element
	/// instead.
	/// </summary>
	internal bool ReadSeriesText(ChartXmlReader reader)
	{
		bool isRichText = false;
		this.SetDeleted(false);
		reader.ᜁ(() =>
		{
			switch (reader.ceo())
			{
				case "strRef":
					this.GetTextElement().ᜊ(reader);
					break;
				case "rich":
					this.ReadTextProperties(reader);
					isRichText = true;
					break;
				default:
					reader.ceq();
					break;
			}
		});
		return isRichText;
	}
	/// <summary>
	/// A deleted label writes nothing and returns false; otherwise tx holds either the text
	/// element's content or the part's rich text.
	/// </summary>
	internal bool WriteRichText(ChartXmlWriter writer)
	{
		if (this.IsDeleted())
			return false;
		writer.ᜄ("c", "tx");
		if (this.HasTextElement())
			this.GetTextElement().ᜃ(writer);
		else
			this.part.ᜀ(writer, "rich", true);
		writer.ᜇ();
		return true;
	}
	internal void ReadTextProperties(ChartXmlReader reader)
	{
		this.part.ᜀ(reader);
	}
	/// <summary>
	/// A given source replaces this part unless ioj() is true and ᜁ(source) is false. txPr is
	/// written only with a source, a deleted label or a text element; for example, with a null
	/// source, not deleted and no text element, nothing is written.
	/// </summary>
	internal void WriteTextProperties(ChartXmlWriter writer, ChartPart source)
	{
		ChartPart target = this.part;
		bool hasSource = source != null;
		if (hasSource && (!this.part.ioj() || this.part.ᜁ(source)))
			target = source;
		if (hasSource || this.IsDeleted() || this.HasTextElement())
			target.ᜀ(writer, "txPr", hasSource);
	}
	internal void ReadElement(ChartXmlReader reader, ElementKind kind)
	{
		this.part.ᜀ(reader, kind);
	}
	/// <summary>
	/// Each known position maps to its code; any other position leaves value null and dLblPos is
	/// omitted, while showSerName is always written as false.
	/// </summary>
	internal void WriteDataLabel(ChartXmlWriter s, ChartPart s1, bool isRichText)
	{
		this.GetTextElement().ᜀ(s, isRichText);
		this.GetTextFormat().ᜂ(s);
		this.WriteTextProperties(s, s1);

		string value = null;
		switch (this.part.ioe())
		{
			case DataLabelPosition.Above:
				value = "t";
				break;
			case DataLabelPosition.Below:
				value = "b";
				break;
			case DataLabelPosition.BestFit:
				value = "bestFit";
				break;
			case DataLabelPosition.Center:
				value = "ctr";
				break;
			case DataLabelPosition.InsideBase:
				value = "inBase";
				break;
			case DataLabelPosition.InsideEnd:
				value = "inEnd";
				break;
			case DataLabelPosition.Left:
				value = "l";
				break;
			case DataLabelPosition.OutsideEnd:
				value = "outEnd";
				break;
			case DataLabelPosition.Right:
				value = "r";
				break;
		}
		if (value != null)
			s.ᜃ("c", "dLblPos", value);
		s.ᜁ("c", "showLegendKey", this.part.ᜦ());
		s.ᜁ("c", "showVal", this.part.ᜩ());
		s.ᜁ("c", "showCatName", this.part.ᜧ());
		s.ᜁ("c", "showSerName", false);
		s.ᜁ("c", "showPercent", this.part.ᜨ());
		s.ᜁ("c", "showBubbleSize", this.part.ᜥ());
	}

	/// <summary>
	/// Calls are removed unless DEBUG is defined; the assertion allows at most one of the three
	/// override states to be true.
	/// </summary>
	[Conditional("DEBUG")]
	internal void CheckState()
	{
		bool isDeleted = this.IsDeleted();
		bool hasCustomFormat = this.HasCustomFormat();
		bool hasText = this.HasTextElement();
		Debug.Assert((isDeleted && !hasCustomFormat && !hasText) || (!isDeleted && hasCustomFormat && !hasText) || (!isDeleted && !hasCustomFormat && hasText) || (!isDeleted && !hasCustomFormat && !hasText));
	}

	#region interface IChartElement

	bool ChartPart.IChartElement.ᜀ()
	{
		return false;
	}
	void ChartPart.IChartElement.ᜀ(bool value)
	{
	}
	int ChartPart.IChartElement.ᠧ()
	{
		return this.GetDefaultIndex();
	}
	ChartLayout ChartPart.IChartElement.ᠦ(bool sentenceCase)
	{
		return this.ᠦ(sentenceCase);
	}
	/// <summary>
	/// Returns resolved text only for a label linked to its source that is deleted or has its own
	/// text element; otherwise null.
	/// </summary>
	string ChartPart.IChartElement.ᜁ()
	{
		if (this.IsLinkedToSource())
		{
			if (this.IsDeleted() || this.HasTextElement())
				return this.ResolveText(false);
		}
		return null;
	}
	bool ChartPart.IChartElement.ᠪ(bool sentenceCase)
	{
		return this.IsVisibleFor(sentenceCase);
	}
	bool ChartPart.IChartElement.ᜂ()
	{
		return this.IsLinkedToSource();
	}
	bool ChartPart.IChartElement.ᜃ()
	{
		return false;
	}
	void ChartPart.IChartElement.ᠬ()
	{
		this.Refresh();
	}
	void ChartPart.IChartElement.ᠭ(ChartLayout value)
	{
		this.ᠭ(value);
	}

	#endregion
}
