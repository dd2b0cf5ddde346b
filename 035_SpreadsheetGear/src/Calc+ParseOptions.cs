/*
 * Represents one item of an external link, such as a DDE item, an OLE item or a defined name from
 * another workbook, kept in an ExternalLinkCollection owned by an ExternalLink. Each item holds
 * its name, an optional sheet index, option flags, opaque raw bytes and an optional linked
 * EvalResult. UpdateLink resolves the name against the open source workbook, stores the match in
 * fke and may rebuild linkedSource from it. Evaluation uses fke when it is set, otherwise
 * linkedSource under a recursion guard kept in evaluationState, and otherwise reports a Name or
 * Ref error. The Load and Write methods move the same fields to and from XML elements and binary
 * BIFF records.
 */
using SpreadsheetGear;
using SpreadsheetGear.CustomFunctions;

internal partial class Calc
{
  internal sealed partial class ParseOptions : RecordBase<ParseOptions, ParseOptions.ExternalLinkCollection>, IComparableWorksheet<ParseOptions>
  {
    internal const ExternalLinkOptions OptionsMask = ExternalLinkOptions.AdviseMask;

    internal ParseOptions(ExternalLinkCollection owner)
      : base(owner)
    {
      // An evaluationState of -1 marks the item as idle, and IsEvaluating treats any value of 0 or
      // more as busy.
      this.evaluationState = -1;
      this.itemName = SparseMap.Empty2;
    }

    internal Function GetFunction()
    {
      // Looks the item's plain name up through the context's hsm.
      return this.ᝬ().hsm.ᜀ(this.GetItemText(true));
    }

    internal bool IsEvaluating() => this.evaluationState >= 0;

    internal string GetItemText(bool plain) => this.itemName.ᜌ(plain || !this.itemName.ᜉ() ? 0 : 6);

    internal Calc.ᢉ LinkedName() => this.fke;

    internal bool IsLinkActive() => this.OwnerLink().IsLinkActive();

    internal bool IsSourceEmbedded() => this.OwnerLink().IsSourceEmbedded();

    internal bool HasLinkSource() => this.OwnerLink().HasLinkSource();

    internal sealed partial class ExternalLinkCollection : RecordBase<ParseOptions, ExternalLinkCollection>.gi
    {
      private int baseIndex;
      internal readonly ExternalLink externalBook;

      /// <summary>
      /// AllowDuplicates is set, so several items with the same name can sit in one link's
      /// collection.
      /// </summary>
      internal ExternalLinkCollection(ExternalLink link)
        : base(link.ᝫ(), 0)
      {
        this.externalBook = link;
        this.AllowDuplicates = true;
      }

      internal ParseOptions this[BiffSink sink, int index]
      {
        get
        {
          // The index is offset by baseIndex into the sink's fya.ᜄ list. An index outside that
          // list calls sink.ៜ() before the read.
          if (index < 0 || this.baseIndex + index >= sink.fya.ᜄ.Count)
            sink.ៜ();
          return sink.fya.ᜄ.ᜀ(this.baseIndex + index);
        }
      }
    }

    internal override ParseOptions AsReference() => this;

    internal SparseMap ItemName() => this.itemName;

    internal int SheetIndex() => this.sheetIndex;

    internal ExternalLink OwnerLink() => this.ᝪ().externalBook;

    internal EvalResult LinkedSource() => this.linkedSource;

    /// <summary>
    /// Resolution order: the flags of fke when it is set, then those of linkedSource, and
    /// FunctionFlags.ᜀ when neither exists.
    /// </summary>
    internal FunctionFlags GetFunctionFlags()
    {
      if (this.fke != null)
        return this.fke.fuq();
      if (this.linkedSource == null)
        return FunctionFlags.ᜀ;
      return this.linkedSource.ᜏ();
    }

    /// <summary>
    /// Registration pairs with Unregister: the owning link gets deh() here and dei() there, and the
    /// linked source gets ឨ() here and ឬ() there.
    /// </summary>
    internal override void Register()
    {
      this.OwnerLink().deh();
      if (this.linkedSource == null)
        return;
      this.linkedSource.ឨ();
    }

    /// <summary>
    /// Chooses between target.ᜁ and target.ᜂ with the same plain and itemName.ᜉ() test that
    /// GetItemText uses.
    /// </summary>
    internal void UpdateItemName(ref SparseMap target, bool plain)
    {
      if (plain || !this.itemName.ᜉ())
        target.ᜁ(ref this.itemName);
      else
        target.ᜂ(ref this.itemName);
    }

    /// <summary>
    /// The call into linkedSource runs only while args.ᜀ accepts that object, and args.ᜁ is called
    /// with the same object afterward. If there is no fke and no source, or the guard refuses, the
    /// result is ᜁ | ᜂ.
    /// </summary>
    internal EvalResult.yc GetResultFlags(ref EvalContext.EvalArgs args, int index, ValueKind kind, bool flag)
    {
      if (this.fke != null)
        return this.fke.ᜀ(ref args, index, kind, flag);
      if (this.linkedSource != null)
      {
        if (args.ᜀ((object) this.linkedSource))
        {
          EvalResult.yc result = this.linkedSource.__nc5bb6900708789b2bc4472d3(ref args, index, kind, flag);
          args.ᜁ((object) this.linkedSource);
          return result;
        }
      }
      return EvalResult.yc.ᜁ | EvalResult.yc.ᜂ;
    }

    internal override void ResetState()
    {
      base.ResetState();
      this.fke = (Calc.ᢉ) null;
      this.itemName = SparseMap.Empty2;
      this.linkedSource = (EvalResult) null;
      this.linkKind = ExternalLinkOptions.None;
      this.hasIcon = false;
      this.sheetIndex = 0;
    }

    internal override void CopyFrom(ParseOptions source)
    {
      // The copy shares the source's linkedSource object and takes rawData through ArrayCopy.ᜀ.
      // Going through Initialize also runs dej().
      this.Initialize(ref source.itemName, source.sheetIndex, source.linkedSource, source.linkKind, ArrayCopy.ᜀ(source.rawData));
    }

    internal FunctionFlags ResolveValue()
    {
      // Re-resolves without notifications so that the flags reflect the current source workbook.
      this.UpdateLink(false);
      return this.GetFunctionFlags();
    }

    public override int GetHashCode()
    {
      // Uses the same two parts that IsSameItem compares: the item name and the sheet index.
      return HashCombiner.ᜀ(this.itemName.ᜑ(), this.sheetIndex);
    }

    internal bool IsSameItem(ParseOptions other)
    {
      if (!this.ᝨ().ᜅ(ref this.itemName, ref other.itemName))
        return false;
      return this.sheetIndex == other.sheetIndex;
    }

    internal void Calculate(ref EvalContext.EvalArgs args, ReadOptions options)
    {
      if (this.fke != null)
      {
        this.fke.ᜀ(ref args, options);
      }
      else
      {
        bool wasEvaluating;
        int previousState;
        // args.ᜀ checks evaluationState and saves the earlier state in wasEvaluating and
        // previousState. Those saved values are handed back after the source has been evaluated.
        // When there is no source or the guard refuses, the sink receives a Name or Ref error.
        if (this.linkedSource != null && args.ᜀ((object) this, ref this.evaluationState, out wasEvaluating, out previousState))
        {
          this.linkedSource.__n22961783c688a3947d7f4bb9(ref args, options);
          args.ᜀ((object) this, ref this.evaluationState, wasEvaluating, previousState);
        }
        else
          ((IResultSink) options).ᜁ(ref args, this.GetMissingError());
      }
    }

    private ValueError GetMissingError()
    {
      // Name when the owning link has no source at all, and Ref when it has one but this item
      // could not supply a value.
      if (!this.HasLinkSource())
        return ValueError.Name;
      return ValueError.Ref;
    }

    internal void Recalculate(ref EvalContext.EvalArgs args, ReadOptions options)
    {
      if (this.fke != null)
      {
        this.fke.ᜀ(ref args, options);
      }
      else
      {
        bool wasEvaluating;
        int previousState;
        if (this.linkedSource != null && args.ᜀ((object) this, ref this.evaluationState, out wasEvaluating, out previousState))
        {
          this.linkedSource.__n425ca45b935a07a89990d32f(ref args, options);
          args.ᜀ((object) this, ref this.evaluationState, wasEvaluating, previousState);
        }
        else
          ((IResultSink) options).ᜁ(ref args, this.GetMissingError());
      }
    }

    internal void Refresh(ref EvalContext.EvalArgs args)
    {
      if (this.fke != null)
        this.fke.ᜃ(ref args);
      else
        args.ᜀ(this.linkedSource, ref this.evaluationState, ref this.cachedIndex, this.GetMissingError());
    }

    internal void ClearEvaluationState()
    {
      this.evaluationState = -1;
    }

    /// <summary>
    /// Moves evaluationState from -1 to 0. Any other state makes this return false, so ReleaseLink
    /// does nothing while the item is busy, and a nested ReleaseLink cannot call ឩ twice.
    /// </summary>
    internal bool TryBeginUpdate()
    {
      if (this.evaluationState != -1)
        return false;
      this.evaluationState = 0;
      return true;
    }

    internal void ReleaseLink(ref EvalContext.EvalArgs args)
    {
      if (this.linkedSource == null || !this.TryBeginUpdate())
        return;
      this.linkedSource.ឩ(ref args);
      this.ClearEvaluationState();
    }

    internal void GetReference(out TextCursor cursor)
    {
      cursor = new TextCursor(this.ᝬ().hvl(), this.itemName);
    }

    internal void Initialize(ref SparseMap name, int sheet, EvalResult source, ExternalLinkOptions options, byte[] data)
    {
      this.itemName = new SparseMap(ref name);
      // dej() runs only after all the fields are assigned.
      this.InitializeFields(sheet, source, options, data);
    }

    internal void InitializeFields(int sheet, EvalResult source, ExternalLinkOptions options, byte[] data)
    {
      this.linkKind = options;
      this.sheetIndex = sheet;
      this.linkedSource = source;
      this.rawData = data;
      this.dej();
    }

    internal ArrayAccessor CreateRange(Workbook2 workbook, int first, int last)
    {
      ExternalLink link = this.OwnerLink();
      ExternalLink.DefinedName firstName = (ExternalLink.DefinedName) null;
      ExternalLink.DefinedName lastName = (ExternalLink.DefinedName) null;
      // Both indices must be 0 or more for the owning link's defined names to be looked up.
      // Otherwise both names stay null.
      if (first >= 0 && last >= 0)
      {
        firstName = link.ᜀ(first);
        lastName = link.ᜀ(last);
      }
      return workbook.ᜢ().GetOrAdd(link, firstName, lastName, false);
    }

    internal override void Unregister()
    {
      this.itemName = SparseMap.Empty2;
      if (this.linkedSource != null)
        this.linkedSource.ឬ(this.OwnerLink().ᝣ());
      this.OwnerLink().dei();
    }

    internal void OnSheetRemoved(Workbook2 workbook)
    {
      // Acts only when fke belongs to the given workbook, and then re-resolves with notifications.
      if (this.fke == null || (object) this.fke.ᝫ() != (object) workbook)
        return;
      this.UpdateLink(true);
    }

    /// <summary>
    /// Rebuilds fke, sheetIndex and linkedSource from the source workbook. A sheet-scoped lookup is
    /// tried first when sheetIndex is in range, then an unscoped lookup that sets the sheet to -1.
    /// When the workbook is not open or GetSecondaryFlag() is set, the lookup is skipped, so name
    /// stays null and fke is cleared, while the existing sheetIndex and linkedSource are kept. If
    /// nothing changed, the method returns before any flags are read or any notifications are sent.
    /// </summary>
    internal void UpdateLink(bool notify)
    {
      ExternalLinkCollection owner = this.ᝪ();
      EvalContext calc = owner.ᜊ().hsm;
      ExternalLink link = owner.externalBook;
      Workbook2 workbook = link.GetSourceWorkbook();
      Calc.ᢉ name = (Calc.ᢉ) null;
      int sheet = this.sheetIndex;
      EvalResult source = this.linkedSource;
      if (workbook != null && !link.GetSecondaryFlag())
      {
        if (sheet >= 0 && sheet < workbook.ᜰ())
          name = workbook.ᜠ().ᜀ(this.itemName, workbook.ᜂ(sheet), true);
        else
          sheet = -1;
        if (name == null)
        {
          name = workbook.ᜠ().ᜀ(this.itemName, (Worksheet2) null, true);
          if (name != null)
            sheet = -1;
        }
        // A cached source is dropped when no name was found or when SaveLinkValues is off.
        if (name == null || !this.ᝫ().SaveLinkValues)
          source = (EvalResult) null;
      }
      if ((object) name == (object) this.fke && sheet == this.sheetIndex && (object) source == (object) this.linkedSource)
        return;
      bool recalculate = false;
      FunctionFlags previousFlags = this.GetFunctionFlags();
      uint updateMask = this.ᝯ();
      if ((object) name != (object) this.fke)
      {
        if (name != null && this.ᝫ().SaveLinkValues)
        {
          // The calc setting read through ᜏ() is restored through ᜃ() after the name's definition
          // has been evaluated into a new source. Any path that returns early from this block must
          // also restore it.
          bool previousSetting = calc.ᜏ();
          source = (EvalResult) null;
          EvalResult definition = name.fup();
          if (definition != null)
          {
            CalcContext context = new CalcContext(workbook.ᜂ(0), owner.externalBook.ᝫ().ᜂ(0), false, default(AreaRef), default(AreaRef), false, false);
            // A full recalculation at the end is requested only when calc.gor.ᜀ() is 0 and the
            // item has an update mask.
            recalculate = calc.gor.ᜀ() == 0 && updateMask != 0U;
            context.ᜀ(true);
            source = context.ᜀ(definition, 0, 0, 0, 0, ParseFlags.ᜁ, (Worksheet2) null, false);
          }
          if (source == null)
            source = calc.ᜂ((EvalResult) calc.ᜀ(ValueError.Ref));
          calc.ᜃ(previousSetting);
        }
        this.fke = name;
      }
      if ((object) source != (object) this.linkedSource)
      {
        // The new source gets ឨ() and the old one gets ឬ() only when updateMask is non-zero, which
        // matches the pairing done in Register and Unregister.
        if (updateMask != 0U)
        {
          if (source != null)
            source.ឨ();
          if (this.linkedSource != null)
            this.linkedSource.ឬ(this.ᝬ().hsm);
        }
        this.linkedSource = source;
      }
      this.sheetIndex = sheet;
      base.ᜀ(updateMask);
      if (notify && updateMask != 0U)
      {
        // gpm() runs only when the flags before the change were empty, and gpp() runs for every
        // notified change.
        if (Calc.IsEmptyFlags(previousFlags))
          calc.gpm();
        calc.gpp();
      }
      if (!recalculate)
        return;
      calc.ᜐ();
    }

    internal void LoadDdeLink(IXmlReader reader)
    {
      ExternalLinkAttributesReader state = new ExternalLinkAttributesReader();
      state.item = this;
      state.reader = reader;
      // A DDE item starts with ValueMask as its option flags, and an OLE item starts with
      // RefreshOnOpen. The attribute callbacks run on these defaults, and dej() runs after the
      // reader finishes.
      this.linkKind = ExternalLinkOptions.ValueMask;
      state.reader.ᜀ(new ReaderCallback(state.ReadAttributes));
      state.reader.ᜂ(new ReaderCallback(state.ReadValuesElement));
      this.dej();
    }

    internal void WriteDdeItem(XmlWriter writer)
    {
      writer.ᜁ("ddeItem");
      writer.ᜁ("name", ref this.itemName);
      // Each flag attribute is written only when its bit is set, so a cleared flag leaves the
      // attribute out.
      if ((this.linkKind & ExternalLinkOptions.Ole) != ExternalLinkOptions.None)
        writer.ᜀ("ole", true);
      if ((this.linkKind & ExternalLinkOptions.Advise) != ExternalLinkOptions.None)
        writer.ᜀ("advise", true);
      if ((this.linkKind & ExternalLinkOptions.PreferPic) != ExternalLinkOptions.None)
        writer.ᜀ("preferPic", true);
      writer.ᜇ();
    }

    internal void LoadOleLink(IXmlReader reader)
    {
      OleLinkAttributesReader state = new OleLinkAttributesReader();
      state.item = this;
      state.reader = reader;
      this.linkKind = ExternalLinkOptions.RefreshOnOpen;
      state.reader.ᜀ(new ReaderCallback(state.ReadOleLinkAttributes));
      state.reader.byp();
      this.dej();
    }

    internal void WriteOleItem(XmlWriter writer)
    {
      writer.ᜁ("oleItem");
      writer.ᜁ("name", ref this.itemName);
      if (this.hasIcon)
        writer.ᜀ("icon", true);
      if ((this.linkKind & ExternalLinkOptions.Advise) != ExternalLinkOptions.None)
        writer.ᜀ("advise", true);
      if ((this.linkKind & ExternalLinkOptions.PreferPic) != ExternalLinkOptions.None)
        writer.ᜀ("preferPic", true);
      writer.ᜇ();
    }

    internal void LoadDefinedName(IXmlReader reader)
    {
      DefinedNameReader state = new DefinedNameReader();
      state.item = this;
      state.reader = reader;
      state.reference = this.ᝬ();
      // The shared hsr buffer is cleared before the attributes are read. If the attributes leave
      // text in it, that text is parsed as an R1C1 formula. sheetIndex starts at -1 and keeps that
      // value unless an attribute sets it.
      state.reference.hsr.ᜅ(0);
      state.sheetIndex = -1;
      state.reader.ᜀ(new ReaderCallback(state.ReadDefinedNameAttributes));
      EvalResult formula = (EvalResult) null;
      if (state.reference.hsr.ᜇ() != 0)
      {
        TextCursor cursor = new TextCursor(state.reader.ᜆ(), state.reference.hsr);
        EvalContext calc = state.reference.hsm;
        cursor.ᜄ('=');
        formula = calc.ᜀ(ref cursor, this.ᝫ().ᜄ(0), 0, 0, ParseFlags.ᜁ, ReferenceStyle.R1C1, (Worksheet2) null, EvalContext.agn.ago.ᜂ, false, true, false, false);
      }
      this.InitializeFields(state.sheetIndex, formula, ExternalLinkOptions.None, (byte[]) null);
    }

    internal void WriteDefinedName(XmlWriter writer)
    {
      writer.ᜁ("definedName");
      writer.ᜁ("name", ref this.itemName);
      // refersTo is written only for sources of type ᡸ or ង and only when SaveLinkValues is on.
      // The text is built in the shared hsr buffer as '=' followed by the R1C1 form of the source.
      if (this.linkedSource is ᡸ || this.linkedSource is ង)
      {
        if (this.ᝫ().SaveLinkValues)
        {
          CellContext context = this.ᝬ();
          context.hsr.ᜅ(0);
          context.hsr.ᜃ('=');
          context.hsm.ᜀ(ref context.hsm.gpq().ᜀ, this.ᝫ().ᜂ(0), 0, 0, this.linkedSource, ReferenceStyle.R1C1, ref context.hsr);
          writer.ᜁ("refersTo", ref context.hsr);
        }
      }
      // sheetId is written only when the index falls inside the owning link's sheet count.
      if (this.sheetIndex >= 0 && this.sheetIndex < this.OwnerLink().GetSheetCount())
        writer.ᜀ("sheetId", this.sheetIndex);
      writer.ᜇ();
    }

    internal void WriteBinary(BiffWriter writer, int index)
    {
      this.ᜈ(index);
      writer.ᜀ(BiffWriter.RecordPart.ᜬ);
      // The record holds the option flags truncated to 16 bits, then the sheet index plus one (0
      // when it is out of range, so index 2 is written as 3), then the fixed value 2, then the
      // name's length, a width flag and its characters.
      writer.fzn((int) (ushort) this.linkKind);
      writer.fzn(this.sheetIndex >= 0 && this.sheetIndex < this.OwnerLink().GetSheetCount() ? this.sheetIndex + 1 : 0);
      writer.fzo(2);
      writer.fyh.ᜅ(ref this.itemName);
      // When ᝨ().ᜅ returns a code of 0 or more, the name is replaced by that single character
      // before it is written.
      int builtInCode = this.ᝨ().ᜅ(ref writer.fyh);
      if (builtInCode >= 0)
      {
        writer.fyh.ᜅ(1);
        writer.fyh.ᜀ(0, (char) builtInCode);
      }
      int length = writer.fyh.ᜇ();
      int highByte = writer.fyh.ᜄ() ? 0 : 1;
      writer.fzj(length);
      writer.fzj(highByte);
      writer.ᜀ(ref writer.fyh, length, highByte);
      // After the name, the record holds one of three payloads: the two encoded parts of a source
      // of type ᡸ or ង when SaveLinkValues is on, a 0 when the link has no source, or otherwise
      // the stored rawData as it is.
      if (this.linkedSource is ᡸ || this.linkedSource is ង)
      {
        if (this.ᝫ().SaveLinkValues)
        {
          FormulaEvaluator.EvalResult first;
          FormulaEvaluator.EvalResult second;
          writer.fzf().hsm.ᜀ(this.linkedSource, true, false, out first, out second);
          writer.fzn(first.ᜁ());
          writer.ᜁ(first.ᜀ(), 0, first.ᜁ());
          if (second.ᜁ() != 0)
            writer.ᜁ(second.ᜀ(), 0, second.ᜁ());
        }
      }
      else if (!this.HasLinkSource())
        writer.fzn(0);
      else if (this.rawData != null)
        writer.ᜀ(this.rawData);
      writer.ᜊ();
    }

    internal ExternalLinkOptions LinkKind() => this.linkKind;

    bool IComparableWorksheet<ParseOptions>.ឭ(ParseOptions other)
    {
      return this.IsSameItem(other);
    }

    private ExternalLinkOptions linkKind;
    private bool hasIcon;
    /// <summary>
    /// -1 when idle and 0 while TryBeginUpdate holds the item. Calculate and Recalculate pass it to
    /// args to guard against recursion.
    /// </summary>
    private int evaluationState;
    private SparseMap itemName;
    private int sheetIndex;
    private EvalResult linkedSource;
    /// <summary>
    /// Never read here, and passed by ref to args only in Refresh.
    /// </summary>
    private int cachedIndex;
    private byte[] rawData;
  }
}
