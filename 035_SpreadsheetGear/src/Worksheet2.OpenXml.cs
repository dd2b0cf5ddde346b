internal partial class Worksheet2 : IWorksheetBase, SpreadsheetGear.IWorksheet, SpreadsheetGear.ISheet, SpreadsheetGear.IPrintable, SpreadsheetGear.Advanced.Cells.IValues, SpreadsheetGear.IWorksheetWindowInfos, ISheetContent, SpreadsheetGear.ITab, IComparableWorksheet<Worksheet2>
{
  /// <summary>
  /// Brings the row-format and row-height maps into line with the entries stored at index 1048575
  /// before a save. When that entry in cellFormats differs from the default in any bit kept by the
  /// mask, the map is rebuilt through ResetFrom from index 0 with that entry's full value.
  /// cellComments gets the same treatment without a mask. WriteWorksheet calls this first, so
  /// WriteSheetFormatPr and WriteColumns read the adjusted defaults.
  /// </summary>
  internal void SyncStyleIndexes()
  {
    // 65279 keeps every bit of a 16-bit value except the one worth 256, so a difference in that
    // bit alone never triggers a reset.
    const int styleMask = 65279;
    int lastRowFlags = this.cellFormats.GetValue(1048575) & styleMask;
    int defaultFlags = this.cellFormats.DefaultValue() & styleMask;
    if (lastRowFlags != defaultFlags)
      this.cellFormats.ResetFrom((Worksheet2) null, 0, this.cellFormats.GetValue(1048575));
    // The height map is compared unmasked; when its entry already equals the default there is
    // nothing to rebuild and the method returns.
    if (this.cellComments.GetValue(1048575) == this.cellComments.DefaultValue())
      return;
    this.cellComments.ResetFrom((Worksheet2) null, 0, this.cellComments.GetValue(1048575));
  }

  /// <summary>
  /// Takes the byte at offset 16 and drops its top bit with &amp; 127, so 138 becomes 10. Only
  /// results from 8 to 63 become a tab colour; for example, 200 gives 72, which is out of range,
  /// and extensionList keeps its old value.
  /// </summary>
  internal void ReadTabColor(BiffWriter record)
  {
    int colorIndex = (int) record.ReadByte(16) & (int) sbyte.MaxValue;
    if (colorIndex < 8 || colorIndex > 63)
      return;
    this.extensionList = ColorValue.FromIndex(colorIndex);
  }

  /// <summary>
  /// SheetKind is set to Chart before the root is read, so every element handler reached through
  /// context.OnElement already sees a chart sheet. ReadRoot gets the expected root name and
  /// namespace and hands each child to the context.
  /// </summary>
  internal void ReadChartSheet(IXmlReader reader)
  {
    Worksheet2.ChartSheetWriteContext context = new Worksheet2.ChartSheetWriteContext();
    context.Owner = this;
    context.Reader = reader;
    this.SheetKind = SpreadsheetGear.SheetType.Chart;
    context.Reader.ReadRoot("chartsheet", global::XmlNames.Spreadsheet, new ReaderCallback(context.OnElement));
  }

  /// <summary>
  /// Writes a chart sheet part as a fixed sequence of child elements. The calls run in the order
  /// the elements appear, so reordering them reorders the output. The protection, margins and
  /// drawing writers are shared with WriteWorksheet.
  /// </summary>
  internal void WriteChartSheet(XmlWriter writer)
  {
    System.Xml.XmlWriter xmlWriter = writer.Inner();
    xmlWriter.WriteStartElement("chartsheet", global::XmlNames.Spreadsheet);
    // The r prefix is declared on the root so that child elements such as drawing can write r:id
    // attributes under it.
    xmlWriter.WriteAttributeString("xmlns", "r", (string) null, global::XmlNames.Relationships);
    this.WriteSheetProperties(writer);
    this.WriteSheetViewsPart(writer);
    this.WriteProtection(writer);
    this.WritePageMargins(writer);
    // Chart sheets pass true as the last argument, while WriteWorksheet passes false for the same
    // page setup call.
    this.GetPageLayout().WritePageSetup(writer, (string) null, true);
    this.GetPageLayout().WriteHeaderFooter(writer, (string) null);
    this.WriteDrawing(writer);
    xmlWriter.WriteEndElement();
  }

  /// <summary>
  /// Reads a whole worksheet part into this sheet. The sheet is marked modified and autoRefresh is
  /// stored before any element is read. ClearForLoad also runs first, so the handlers fill an
  /// emptied sheet. IsLoading stays true for the whole ReadRoot call and is cleared only after it
  /// returns normally.
  /// </summary>
  internal void LoadWorksheet(IXmlReader reader, bool autoRefresh, Workbook2.LoadContext loadContext)
  {
    Worksheet2.SaveContext context = new Worksheet2.SaveContext();
    context.Owner = this;
    context.Reader = reader;
    context.Context = loadContext;
    base.SetModified(true);
    this.autoRefresh = autoRefresh;
    this.IsLoading = true;
    this.ClearForLoad();
    context.Reader.MoveToContent();
    context.Reader.ReadRoot("worksheet", global::XmlNames.Spreadsheet, new ReaderCallback(context.OnElement));
    this.IsLoading = false;
  }

  /// <summary>
  /// Reads the children of the conditional-formatting extension element through the context's
  /// OnElement callback. The current reader position is the parent.
  /// </summary>
  private void ReadConditionalFormattingExt(IXmlReader reader)
  {
    Worksheet2.LoadWorksheetContext context = new Worksheet2.LoadWorksheetContext();
    context.Owner = this;
    context.Reader = reader;
    context.Reader.ReadChildren(new ReaderCallback(context.OnElement));
  }

  /// <summary>
  /// Flushes whatever the writer has queued as pending extensions into one
  /// extLst/ext/x14:conditionalFormattings chain. The method writes nothing when nothing is queued.
  /// It runs last in WriteWorksheet, so anything queued by the earlier parts is included. The three
  /// end calls close the three opened elements in reverse order.
  /// </summary>
  private void WriteConditionalFormattingExt(XmlWriter writer)
  {
    if (!writer.HasPendingExtensions())
      return;
    writer.WriteStartElement("extLst");
    writer.WriteStartElement("ext");
    writer.Inner().WriteAttributeString("xmlns", "x14", (string) null, global::XmlNames.X14);
    writer.WriteStringAttribute("uri", "{78C0D931-6437-407d-A8EE-F0AAD7539E65}");
    writer.WriteStartElement("x14", "conditionalFormattings");
    writer.PendingExtensions().Write(writer);
    writer.WriteEndElement();
    writer.WriteEndElement();
    writer.WriteEndElement();
  }

  /// <summary>
  /// Writes a worksheet part. SyncStyleIndexes must come first because later steps read the map
  /// defaults it may rebuild. The child elements follow in call order. WriteColumns gets a null
  /// BiffWriter, which selects its XML branch. Pending conditional-format extensions are written
  /// last, just before the root is closed.
  /// </summary>
  internal void WriteWorksheet(XmlWriter writer)
  {
    this.SyncStyleIndexes();
    System.Xml.XmlWriter xmlWriter = writer.Inner();
    xmlWriter.WriteStartElement("worksheet", global::XmlNames.Spreadsheet);
    xmlWriter.WriteAttributeString("xmlns", "r", (string) null, global::XmlNames.Relationships);
    this.WriteSheetPr(writer);
    this.WriteDimension(writer);
    this.WriteSheetViews(writer);
    this.WriteSheetFormatPr(writer);
    this.WriteColumns(writer, (BiffWriter) null);
    this.WriteSheetData(writer);
    this.WriteSheetProtection(writer);
    this.WriteHeaderFooter(writer);
    this.WritePageBreaks(writer);
    this.mergeAreas.Render(writer);
    this.hyperlinks.WriteXml(writer);
    this.chartObjects.Write(writer);
    this.GetPageLayout().WritePrintOptions(writer);
    this.WritePageMargins(writer);
    this.GetPageLayout().WritePageSetup(writer, (string) null, false);
    this.GetPageLayout().WriteHeaderFooter(writer, (string) null);
    this.rangeShifter.WriteXml(writer, true);
    this.paneView.WriteXml(writer, false);
    this.WriteDrawing(writer);
    this.WriteConditionalFormattingExt(writer);
    xmlWriter.WriteEndElement();
  }

  /// <summary>
  /// Attributes are read before children because an XmlReader can only reach attributes while it is
  /// still on the start element.
  /// </summary>
  private void ReadSheetProperties(IXmlReader reader)
  {
    Worksheet2.SheetPropsLoadContext context = new Worksheet2.SheetPropsLoadContext();
    context.Owner = this;
    context.Reader = reader;
    context.Reader.ReadAttributes(new ReaderCallback(context.OnAttribute));
    context.Reader.ReadChildren(new ReaderCallback(context.OnElement));
  }

  /// <summary>
  /// Always writes sheetPr, even with no content. The tabColor child is added only when the colour
  /// in extensionList is neither automatic nor empty. The non-short-circuit | evaluates both checks
  /// either way.
  /// </summary>
  private void WriteSheetProperties(XmlWriter writer)
  {
    bool hasTabColor = !(this.extensionList.IsAutomatic() | this.extensionList.IsEmpty());
    writer.WriteStartElement("sheetPr");
    if (hasTabColor)
      writer.WriteColor("tabColor", this.extensionList, false);
    writer.WriteEndElement();
  }

  /// <summary>
  /// These four one-line members let the chart-sheet reader and writer reuse the worksheet code for
  /// sheet views and protection.
  /// </summary>
  private void ReadSheetViewsPart(IXmlReader reader) => this.ReadSheetViews(reader);

  private void WriteSheetViewsPart(XmlWriter writer) => this.WriteSheetViews(writer);

  private void ReadProtection(IXmlReader reader) => this.ReadSheetProtection(reader);

  private void WriteProtection(XmlWriter writer) => this.WriteSheetProtection(writer);

  /// <summary>
  /// Same pattern as ReadSheetProperties: the context first reads the attributes, then the child
  /// elements.
  /// </summary>
  private void ReadSheetPr(IXmlReader reader)
  {
    Worksheet2.SheetPrSaveContext context = new Worksheet2.SheetPrSaveContext();
    context.Owner = this;
    context.Reader = reader;
    context.Reader.ReadAttributes(new ReaderCallback(context.OnAttribute));
    context.Reader.ReadChildren(new ReaderCallback(context.OnElement));
  }

  /// <summary>
  /// Omits sheetPr entirely when it would carry nothing. writeOutline matches WriteOutlinePr: it is
  /// true when IsVisible is set or when any of summary-below, summary-right or outline symbols is
  /// off, which are exactly the cases in which outlinePr gets an attribute. writePageSetup matches
  /// WritePageSetUpPr in the same way: it is true when isTabSelected is false or FitToPage is true.
  /// </summary>
  private void WriteSheetPr(XmlWriter writer)
  {
    bool hasTabColor = !(this.extensionList.IsAutomatic() | this.extensionList.IsEmpty());
    bool writeOutline = this.displayOptions.IsVisible || !(this.displayOptions.SummaryRowBelow & this.displayOptions.SummaryColumnRight & this.sheetData.ShowOutlineSymbols());
    bool writePageSetup = !this.isTabSelected || this.GetPageLayout().FitToPage;
    // Example: no flags set and a non-empty codeName. The method still writes sheetPr if the
    // package writes code names, and returns early if it does not.
    if (!(this.isFrozen | this.showZeros | hasTabColor | writeOutline | writePageSetup) && (this.extraRecords.IsEmpty() || !writer.Package().WritesCodeNames()))
      return;
    writer.WriteStartElement("sheetPr");
    if (this.isFrozen)
      writer.WriteBool("transitionEvaluation", true);
    if (this.showZeros)
      writer.WriteBool("transitionEntry", true);
    // Uses the same condition as the early return, so codeName is written only when the package
    // accepts code names.
    if (!this.extraRecords.IsEmpty() && writer.Package().WritesCodeNames())
      writer.WriteText("codeName", ref this.extraRecords);
    if (hasTabColor)
      writer.WriteColor("tabColor", this.extensionList, false);
    if (writeOutline)
      this.WriteOutlinePr(writer);
    if (writePageSetup)
      this.WritePageSetUpPr(writer);
    writer.WriteEndElement();
  }

  /// <summary>
  /// Only the attributes matter here. FinishElement then moves the reader past the element so the
  /// caller resumes at the next sibling.
  /// </summary>
  private void ReadPageSetUpPr(IXmlReader reader)
  {
    Worksheet2.PageSetupContext context = new Worksheet2.PageSetupContext();
    context.Owner = this;
    context.Reader = reader;
    context.Reader.ReadAttributes(new ReaderCallback(context.OnAttribute));
    context.Reader.FinishElement();
  }

  /// <summary>
  /// Each attribute appears only in its non-default state. autoPageBreaks is written when
  /// isTabSelected is false, and fitToPage when FitToPage is true.
  /// </summary>
  private void WritePageSetUpPr(XmlWriter writer)
  {
    writer.WriteStartElement("pageSetUpPr");
    writer.WriteIfFalse("autoPageBreaks", this.isTabSelected);
    writer.WriteIfTrue("fitToPage", this.GetPageLayout().FitToPage);
    writer.WriteEndElement();
  }

  private void ReadOutlinePr(IXmlReader reader)
  {
    Worksheet2.OutlineContext context = new Worksheet2.OutlineContext();
    context.Owner = this;
    context.Reader = reader;
    context.Reader.ReadAttributes(new ReaderCallback(context.OnAttribute));
  }

  /// <summary>
  /// applyStyles is written only when true. The other three attributes are written only when false,
  /// so a sheet using the opposite states produces a bare outlinePr.
  /// </summary>
  private void WriteOutlinePr(XmlWriter writer)
  {
    writer.WriteStartElement("outlinePr");
    writer.WriteIfTrue("applyStyles", this.displayOptions.IsVisible);
    writer.WriteIfFalse("summaryBelow", this.displayOptions.SummaryRowBelow);
    writer.WriteIfFalse("summaryRight", this.displayOptions.SummaryColumnRight);
    writer.WriteIfFalse("showOutlineSymbols", this.sheetData.ShowOutlineSymbols());
    writer.WriteEndElement();
  }

  /// <summary>
  /// The context fields are cleared first, so any attribute absent from the element reaches
  /// IProtectionInfo.Create as 0 or null. protectionInfo is replaced on every call. It combines
  /// protectionKind with the algorithm name, hash, salt, legacy password and spin count collected
  /// by OnAttribute.
  /// </summary>
  private void ReadSheetProtection(IXmlReader reader)
  {
    Worksheet2.ProtectionContext context = new Worksheet2.ProtectionContext();
    context.Owner = this;
    context.Reader = reader;
    context.SpinCount = 0;
    context.AlgorithmName = (string) null;
    context.HashValue = (string) null;
    context.SaltValue = (string) null;
    context.LegacyPassword = 0U;
    context.Reader.ReadAttributes(new ReaderCallback(context.OnAttribute));
    this.protectionInfo = IProtectionInfo.Create(this.protectionKind, context.AlgorithmName, context.HashValue, context.SaltValue, context.LegacyPassword, context.SpinCount);
  }

  /// <summary>
  /// Writes nothing unless hasOverlay is set. Password data is added only when protectionInfo
  /// exists and reports a password. Chart sheets write content instead of sheet and leave out
  /// scenarios. This method also serves chart sheets through WriteProtection.
  /// </summary>
  private void WriteSheetProtection(XmlWriter writer)
  {
    if (!this.hasOverlay)
      return;
    writer.WriteStartElement("sheetProtection");
    if (this.protectionInfo != null && this.protectionInfo.HasPassword())
      this.protectionInfo.Write(writer, false);
    bool isChart = this.SheetKind == SpreadsheetGear.SheetType.Chart;
    writer.WriteBool(isChart ? "content" : "sheet", true);
    writer.WriteBool("objects", true);
    if (!isChart)
      writer.WriteBool("scenarios", true);
    writer.WriteEndElement();
  }

  /// <summary>
  /// ApplyPendingChanges is called only after both the attributes and all children have been read.
  /// </summary>
  private void ReadHeaderFooter(IXmlReader reader)
  {
    Worksheet2.DimensionContext context = new Worksheet2.DimensionContext();
    context.Owner = this;
    context.Reader = reader;
    context.Reader.ReadAttributes(new ReaderCallback(context.OnAttribute));
    context.Reader.ReadChildren(new ReaderCallback(context.OnElement));
    this.ApplyPendingChanges();
  }

  /// <summary>
  /// When changeTracker is null the method writes no element at all.
  /// </summary>
  private void WriteHeaderFooter(XmlWriter writer)
  {
    if (this.changeTracker == null)
      return;
    this.changeTracker.Write(writer);
  }

  /// <summary>
  /// A dimension element without a ref attribute is rejected. MoveToAttribute leaves the reader on
  /// that attribute, which ReadArea then parses. Only the last row and last column of the area are
  /// kept.
  /// </summary>
  private void ReadDimension(IXmlReader reader)
  {
    if (!reader.Inner().MoveToAttribute("ref"))
      reader.ThrowInvalid();
    AreaRef area;
    reader.ReadArea(out area);
    this.lastUsedRow = area.LastRow();
    this.lastUsedColumn = area.LastColumn();
  }

  /// <summary>
  /// The ref attribute is taken from selectionRange.
  /// </summary>
  private void WriteDimension(XmlWriter writer)
  {
    writer.WriteStartElement("dimension");
    writer.WriteArea("ref", ref this.selectionRange);
    writer.WriteEndElement();
  }

  private void ReadPageMargins(IXmlReader reader)
  {
    Worksheet2.MarginsContext context = new Worksheet2.MarginsContext();
    context.Owner = this;
    context.Reader = reader;
    context.Reader.ReadAttributes(new ReaderCallback(context.OnAttribute));
  }

  /// <summary>
  /// Always writes all six margins from the page layout. The header value comes from its Margin
  /// property and the footer value from FooterMargin.
  /// </summary>
  private void WritePageMargins(XmlWriter writer)
  {
    writer.WriteStartElement("pageMargins");
    writer.WriteDouble("left", this.GetPageLayout().LeftMargin);
    writer.WriteDouble("right", this.GetPageLayout().RightMargin);
    writer.WriteDouble("top", this.GetPageLayout().TopMargin);
    writer.WriteDouble("bottom", this.GetPageLayout().BottomMargin);
    writer.WriteDouble("header", this.GetPageLayout().Margin);
    writer.WriteDouble("footer", this.GetPageLayout().FooterMargin);
    writer.WriteEndElement();
  }

  private void ReadDrawing(IXmlReader reader)
  {
    Worksheet2.DrawingContext context = new Worksheet2.DrawingContext();
    context.Owner = this;
    context.Reader = reader;
    context.Reader.ReadAttributes(new ReaderCallback(context.OnAttribute));
    context.Reader.FinishElement();
  }

  /// <summary>
  /// Skipped when there are no drawing shapes. One new relationship id is taken and used for both
  /// the r:id attribute and the WritePart call, which ties this element to the new drawing part.
  /// WriteDrawingPart is passed as a callback to produce the part's content.
  /// </summary>
  private void WriteDrawing(XmlWriter writer)
  {
    if (this.drawingShapes == null || this.drawingShapes.Count == 0)
      return;
    writer.WriteStartElement("drawing");
    string key = writer.NextRelationshipId();
    writer.Inner().WriteAttributeString("r", "id", (string) null, key);
    writer.WritePart(writer.Package().NextDrawingPartName(), "http://schemas.openxmlformats.org/officeDocument/2006/relationships/drawing", "application/vnd.openxmlformats-officedocument.drawing+xml", key, new System.Action<XmlWriter>(this.WriteDrawingPart));
    writer.WriteEndElement();
  }

  /// <summary>
  /// Index starts at 0 before ReadElementList hands each child element to OnElement.
  /// </summary>
  private void ReadSheetViews(IXmlReader reader)
  {
    Worksheet2.SheetViewContext context = new Worksheet2.SheetViewContext();
    context.Owner = this;
    context.Reader = reader;
    context.Index = 0;
    context.Reader.ReadElementList(new ReaderCallback(context.OnElement));
  }

  /// <summary>
  /// Each observer writes its own sheetView child. The sheetViews element is still written, empty,
  /// when there are no observers.
  /// </summary>
  private void WriteSheetViews(XmlWriter writer)
  {
    writer.WriteStartElement("sheetViews");
    for (int index = 0; index < this.observers.Count(); ++index)
      this.observers.Get(index).WriteSheetView(writer, this);
    writer.WriteEndElement();
  }

  /// <summary>
  /// The context starts from the current row and column flag defaults, cut to 16 bits. Any flag
  /// that no attribute changes therefore keeps its old value when the results are stored back as
  /// the new defaults.
  /// </summary>
  private void ReadSheetFormatDefaults(IXmlReader reader)
  {
    Worksheet2.SheetFormatContext context = new Worksheet2.SheetFormatContext();
    context.Owner = this;
    context.Reader = reader;
    context.RowFlags = (Worksheet2.CellFlags) (ushort) this.cellFormats.DefaultValue();
    context.ColumnFlags = (Worksheet2.SheetFlags) (ushort) this.cellFlags.DefaultValue();
    context.CustomHeight = false;
    context.Reader.ReadAttributes(new ReaderCallback(context.OnAttribute));
    this.cellFormats.SetDefaultValue((int) (ushort) context.RowFlags);
    this.cellFlags.SetDefaultValue((int) (ushort) context.ColumnFlags);
  }

  /// <summary>
  /// defaultColWidth is 0 when the default column flags include Hidden. Otherwise it is written
  /// only when hasAutoFilter is set, as the default width divided by 256: 2304 gives 9.0.
  /// defaultRowHeight is the default height divided by 20, so 300 gives 15.0, the inverse of the ht
  /// × 20 conversion in ReadSheetData.
  /// </summary>
  private void WriteSheetFormatPr(XmlWriter writer)
  {
    writer.WriteStartElement("sheetFormatPr");
    if ((this.DefaultColumnFlags() & Worksheet2.SheetFlags.Hidden) != (Worksheet2.SheetFlags) 0)
      writer.WriteInt("defaultColWidth", 0);
    else if (this.hasAutoFilter)
      writer.WriteDouble("defaultColWidth", (double) this.cellContents.DefaultValue() * (1.0 / 256.0));
    writer.WriteDouble("defaultRowHeight", (double) this.cellComments.DefaultValue() / 20.0);
    Worksheet2.CellFlags rowFlags = (Worksheet2.CellFlags) (ushort) this.cellFormats.DefaultValue();
    writer.WriteIfTrue("customHeight", (rowFlags & Worksheet2.CellFlags.Frozen) != 0);
    // zeroHeight reflects the Selected bit, the same bit ReadSheetData sets for hidden rows and
    // for rows whose height rounds to zero.
    writer.WriteIfTrue("zeroHeight", (rowFlags & Worksheet2.CellFlags.Selected) != 0);
    writer.WriteIfTrue("thickTop", (rowFlags & Worksheet2.CellFlags.Hidden2) != 0);
    writer.WriteIfTrue("thickBottom", (rowFlags & Worksheet2.CellFlags.Locked2) != 0);
    // Level counts are written minus one, so a count of 3 gives outlineLevelRow 2. A count of 0
    // omits the attribute.
    int rowLevels = this.displayOptions.RowLevelCount();
    if (rowLevels != 0)
      writer.WriteInt("outlineLevelRow", rowLevels - 1);
    int columnLevels = this.displayOptions.ColumnLevelCount();
    if (columnLevels != 0)
      writer.WriteInt("outlineLevelCol", columnLevels - 1);
    writer.WriteEndElement();
  }

  private void ReadColumns(IXmlReader reader)
  {
    Worksheet2.ColumnsContext context = new Worksheet2.ColumnsContext();
    context.Owner = this;
    context.Reader = reader;
    context.Index = 0;
    context.Reader.ReadElementList(new ReaderCallback(context.OnElement));
  }

  /// <summary>
  /// Serves both output formats: XML col elements when writer is non-null, and binary column
  /// records through WriteColumnBinary when it is null. At each position the method takes the
  /// current run from the flag, style and width maps. The segment ends at the nearest run end, so
  /// all three values are constant inside it. Only segments that differ from the defaults are
  /// emitted. column then jumps past the segment, so the loop runs once per segment, not once per
  /// column.
  /// </summary>
  private void WriteColumns(XmlWriter writer, BiffWriter biff)
  {
    int column = 0;
    bool started = false;
    Worksheet2.SheetFlags defaultFlags = this.DefaultColumnFlags();
    int defaultWidth = this.cellContents.DefaultValue();
    // A hidden default column is compared against width 0, so stored widths are measured against
    // that value instead.
    if ((defaultFlags & Worksheet2.SheetFlags.Hidden) != (Worksheet2.SheetFlags) 0)
      defaultWidth = 0;
    // The style baseline is 15 in binary mode and 0 in XML mode.
    int defaultStyle = writer == null ? 15 : 0;
    while (column <= 16383)
    {
      int flagsStart;
      int flagsEnd;
      int flags;
      this.cellFlags.GetRun(column, out flagsStart, out flagsEnd, out flags);
      int styleStart;
      int styleEnd;
      CellEditor style;
      this.columnStyles.GetRun(column, out styleStart, out styleEnd, out style);
      int widthStart;
      int widthEnd;
      int width;
      this.cellContents.GetRun(column, out widthStart, out widthEnd, out width);
      // Example: the flag run covers 0–16383, the style run 0–9 and the width run 0–4. The segment
      // is 0–4, and the next pass starts at column 5.
      int lastColumn = flagsEnd;
      if (styleEnd < lastColumn)
        lastColumn = styleEnd;
      if (widthEnd < lastColumn)
        lastColumn = widthEnd;
      // Because && binds tighter than ||, hasAutoFilter only forces a record in binary mode. In
      // binary mode a record is also forced for a segment that reaches column 255 with a style
      // other than the workbook's normal style.
      if (flags != (int) (ushort) defaultFlags || width != defaultWidth || style.StyleIndex() != defaultStyle || biff != null && (lastColumn >= (int) byte.MaxValue && (object) style != (object) this.workbook.NormalStyle() || this.hasAutoFilter))
      {
        if (writer != null)
        {
          // cols is opened lazily on the first emitted segment, so a sheet with only default
          // columns writes no cols element.
          if (!started)
          {
            writer.WriteStartElement("cols");
            started = true;
          }
          writer.WriteStartElement("col");
          // min and max are one-based, so the zero-based segment 0–4 is written as min 1, max 5.
          writer.WriteInt("min", column + 1);
          writer.WriteInt("max", lastColumn + 1);
          // Width is stored in 1/256 units, so 2432 gives 9.5.
          writer.WriteDouble("width", (double) width * (1.0 / 256.0));
          if (style.StyleIndex() != 0)
            writer.WriteInt("style", style.StyleIndex());
          // Flag bits map to attributes: 8 is hidden, 64 bestFit, 32 customWidth, 128 phonetic, 16
          // collapsed, and the low three bits give the outline level, 0 to 7.
          if ((flags & 8) != 0)
            writer.WriteBool("hidden", true);
          if ((flags & 64) != 0)
            writer.WriteBool("bestFit", true);
          if ((flags & 32) != 0)
            writer.WriteBool("customWidth", true);
          if ((flags & 128) != 0)
            writer.WriteBool("phonetic", true);
          if ((flags & 7) != 0)
            writer.WriteInt("outlineLevel", flags & 7);
          if ((flags & 16) != 0)
            writer.WriteBool("collapsed", true);
          writer.WriteEndElement();
        }
        else
        {
          // Only segments starting at or below column 255 produce a binary record. Once a segment
          // reaches 255 the loop stops, so later columns are never visited.
          if (column <= (int) byte.MaxValue)
            this.WriteColumnBinary(biff, column, lastColumn, flags, width, style.StyleIndex());
          if (lastColumn >= (int) byte.MaxValue)
            break;
        }
      }
      column = lastColumn + 1;
    }
    // In binary mode started never becomes true, so the method returns before calling
    // WriteEndElement on the null writer.
    if (!started)
      return;
    writer.WriteEndElement();
  }

  /// <summary>
  /// Writes one binary column record: first and last column, width, style index, an options word
  /// and a trailing zero. Every field is 16 bits. A last column of 255 or more is stored as 256.
  /// </summary>
  private void WriteColumnBinary(BiffWriter biff, int firstColumn, int lastColumn, int flags, int width, int styleIndex)
  {
    biff.BeginRecord((BiffWriter.RecordPart) 125);
    if (lastColumn >= (int) byte.MaxValue)
      lastColumn = 256;
    biff.WriteUInt16(firstColumn);
    biff.WriteUInt16(lastColumn);
    biff.WriteUInt16(width);
    biff.WriteUInt16(styleIndex);
    // The outline level is shifted into bits 8 to 10. Example: flags 8|3 = 11 gives 3 << 8 = 768,
    // then hidden adds 1, so options is 769.
    int options = (flags & 7) << 8;
    if ((flags & 8) != 0)
      options |= 1;
    if ((flags & 32) != 0)
      options |= 2;
    if ((flags & 64) != 0)
      options |= 4;
    if ((flags & 128) != 0)
      options |= 8;
    if ((flags & 16) != 0)
      options |= 4096;
    biff.WriteUInt16(options);
    biff.WriteUInt16(0);
    biff.EndRecord();
  }

  private void ReadPageBreaks(IXmlReader reader)
  {
    Worksheet2.PageBreakContext context = new Worksheet2.PageBreakContext();
    context.Owner = this;
    context.Reader = reader;
    int count;
    if (context.Reader.TryReadInt("count", out count))
      this.dimensions.RemoveAt(count);
    // Area and Found are reset before the children are read. The breaks are sorted only when a
    // child element was found.
    context.Area = new AreaRef();
    context.Found = false;
    context.Reader.ReadChildren(new ReaderCallback(context.OnElement));
    if (!context.Found)
      return;
    this.dimensions.Sort2();
  }

  private void WritePageBreaks(XmlWriter writer) => this.dimensions.WriteXml(writer);

  /// <summary>
  /// Maps the cell's t attribute by its first character. A single b, e, n or s selects boolean,
  /// error, number or shared string. inlineStr and str also call BeginString so the result sink is
  /// ready for text. Any other value, such as st, which is neither s nor str, goes to ThrowInvalid.
  /// </summary>
  private static Worksheet2.CellType ReadCellType(IXmlReader reader, Calc.IResultSink value)
  {
    reader.LoadValue(false);
    switch ((char) ((IUnsignedValueReader) reader).Value.FirstChar())
    {
      case 'b':
        if (((IUnsignedValueReader) reader).Value.Length() == 1)
          return Worksheet2.CellType.Boolean;
        break;
      case 'e':
        if (((IUnsignedValueReader) reader).Value.Length() == 1)
          return Worksheet2.CellType.Error;
        break;
      case 'i':
        if (((IUnsignedValueReader) reader).Value.Is("inlineStr"))
        {
          value.BeginString();
          return Worksheet2.CellType.InlineString;
        }
        break;
      case 'n':
        if (((IUnsignedValueReader) reader).Value.Length() == 1)
          return Worksheet2.CellType.Number;
        break;
      case 's':
        if (((IUnsignedValueReader) reader).Value.Length() == 1)
          return Worksheet2.CellType.SharedString;
        if (((IUnsignedValueReader) reader).Value.Is("str"))
        {
          value.BeginString();
          return Worksheet2.CellType.FormulaString;
        }
        break;
    }
    reader.ThrowInvalid();
    return Worksheet2.CellType.Number;
  }

  /// <summary>
  /// Returns the formula stored under the given si index. ThrowInvalid is called when no shared
  /// formula has been stored yet or the index was never stored.
  /// </summary>
  private static Calc.EvalResult GetSharedFormula(IXmlReader reader, System.Collections.Generic.Dictionary<int, Calc.EvalResult> sharedFormulas, int sharedIndex)
  {
    Calc.EvalResult formula = (Calc.EvalResult) null;
    if (sharedFormulas == null || !sharedFormulas.TryGetValue(sharedIndex, out formula))
      reader.ThrowInvalid();
    return formula;
  }

  /// <summary>
  /// Streams the sheetData element with the raw XmlReader. Row and column counters supply positions
  /// when r attributes are missing. Row attributes set height, flags and row style. Cell attributes
  /// set style and value type. The f, v and is children then build formulas, cached results or
  /// constants. A shared formula's master cell is either spread over its ref range at once
  /// (deferShared) or kept by si index for the cells that follow it.
  /// </summary>
  private void ReadSheetData(IXmlReader reader, bool deferShared)
  {
    System.Xml.XmlReader xmlReader = reader.Inner();
    // stringIndex holds the shared-string index read from v until the same cell stores it.
    int stringIndex = 0;
    // Starting at -1 makes the first row without an r attribute row 0. Each row likewise restarts
    // column at -1.
    int row = -1;
    AreaRef formulaRef = new AreaRef();
    Worksheet2.FormulaKind formulaKind = Worksheet2.FormulaKind.Normal;
    CellAddress input1 = new CellAddress();
    CellAddress input2 = new CellAddress();
    Calc.IResultSink value = new Calc.IResultSink(false);
    TextCursor formulaText = new TextCursor(reader.StringPool(), 31);
    // The dictionary is created only when the first shared master is read with deferShared false.
    System.Collections.Generic.Dictionary<int, Calc.EvalResult> sharedFormulas = (System.Collections.Generic.Dictionary<int, Calc.EvalResult>) null;
    int sharedIndex = 0;
    while (!xmlReader.EOF)
    {
      reader.MoveNext();
      if (reader.LocalName() == "row")
      {
        // IsEmptyElement is captured before moving to the attributes, because XmlReader reports
        // false for it while positioned on an attribute.
        bool isEmptyRow = xmlReader.IsEmptyElement;
        ++row;
        int column = -1;
        CellEditor rowStyle = (CellEditor) null;
        Worksheet2.CellFlags rowFlags = (Worksheet2.CellFlags) 0;
        bool hasHeight = false;
        if (xmlReader.MoveToFirstAttribute())
        {
          bool customFormat = false;
          int height = 0;
          int styleIndex = 0;
          do
          {
            string attributeName = reader.AttributeName();
            switch (attributeName)
            {
              case "r":
                row = reader.ReadRowNumber();
                break;
              case "s":
                styleIndex = reader.ReadInt(0, (int) ushort.MaxValue - 1);
                break;
              case "ht":
                hasHeight = true;
                // ht is stored times 20 and rounded, so 15 gives 300. A height that rounds to 0,
                // such as 0.02, marks the row with the same Selected bit as hidden.
                height = (int) System.Math.Round(reader.ReadDouble() * 20.0);
                if (height == 0)
                  rowFlags |= Worksheet2.CellFlags.Selected;
                break;
              case "outlineLevel":
                // The outline level, 0 to 7, is ORed into the low bits, and the row outline state
                // is flagged dirty.
                rowFlags = (Worksheet2.CellFlags) (ushort) ((ushort) rowFlags | (ushort) reader.ReadInt(0, 7));
                this.displayOptions.SetRowDirty(true);
                break;
              case "collapsed":
                if (reader.ReadBool())
                  rowFlags |= Worksheet2.CellFlags.Wrapped;
                break;
              case "customFormat":
                customFormat = reader.ReadBool();
                break;
              case "customHeight":
                hasHeight = true;
                if (reader.ReadBool())
                  rowFlags |= Worksheet2.CellFlags.Frozen;
                break;
              case "hidden":
                if (reader.ReadBool())
                  rowFlags |= Worksheet2.CellFlags.Selected;
                break;
              case "thickBot":
                if (reader.ReadBool())
                  rowFlags |= Worksheet2.CellFlags.Locked2;
                break;
              case "thickTop":
                if (reader.ReadBool())
                  rowFlags |= Worksheet2.CellFlags.Hidden2;
                break;
            }
          }
          while (xmlReader.MoveToNextAttribute());
          // A height of 0 is never stored, whether the attribute was absent or rounded down to
          // zero.
          if (height != 0)
            this.cellComments.SetValue(row, height);
          // rowStyle is set only for customFormat rows. The cells of this row then compare their
          // style against it instead of the column style.
          if (customFormat)
            this.rowStyles.SetStyle(row, rowStyle = reader.LoadContext().Styles.CellFormats.Get(styleIndex));
        }
        // When neither ht nor customHeight appears, the row takes the bit worth 32 from the
        // default row flags.
        if (!hasHeight)
          rowFlags = (Worksheet2.CellFlags) (ushort) ((ushort) rowFlags | (ushort) this.cellFormats.DefaultValue() & 32);
        // Every row element stores its flags, even when they are zero.
        this.cellFormats.SetValue(row, (int) (ushort) rowFlags);
        if (!isEmptyRow)
        {
          while (!xmlReader.EOF)
          {
            reader.MoveNext();
            if (reader.LocalName() == "c")
            {
              ++column;
              bool isEmptyCell = xmlReader.IsEmptyElement;
              int cellStyleIndex = 0;
              Worksheet2.CellType cellType = Worksheet2.CellType.Number;
              Worksheet2.FormulaFlags formulaFlags = Worksheet2.FormulaFlags.None;
              bool hasRef = false;
              // Reset per cell so a result parsed for the previous cell never leaks into this one.
              value.Reset();
              if (xmlReader.MoveToFirstAttribute())
              {
                do
                {
                  string attributeName = reader.AttributeName();
                  switch (attributeName)
                  {
                    case "r":
                      reader.ReadCellReference(ref row, ref column);
                      break;
                    case "t":
                      cellType = Worksheet2.ReadCellType(reader, value);
                      break;
                    case "s":
                      cellStyleIndex = reader.ReadInt(0, (int) ushort.MaxValue - 1);
                      break;
                  }
                }
                while (xmlReader.MoveToNextAttribute());
              }
              // A cell style is stored only when it differs from the baseline, which is the row
              // style if one was set and the column style otherwise.
              CellEditor columnStyle = rowStyle;
              if (columnStyle == null)
                columnStyle = this.columnStyles.GetStyle(column);
              CellEditor cellStyle = reader.LoadContext().Styles.CellFormats.Get(cellStyleIndex);
              if ((object) cellStyle != (object) columnStyle)
                this.SetCellStyle(row, column, cellStyle);
              if (!isEmptyCell)
              {
                reader.MoveNext();
                if (reader.LocalName() == "f")
                {
                  // The f element's own emptiness replaces isEmptyCell, so an empty f skips the
                  // text read.
                  isEmptyCell = xmlReader.IsEmptyElement;
                  formulaFlags = Worksheet2.FormulaFlags.Formula;
                  // formulaKind is declared outside the loops, so it is reset for every f element.
                  // Otherwise a previous cell's kind would carry over.
                  formulaKind = Worksheet2.FormulaKind.Normal;
                  formulaText.Clear();
                  if (xmlReader.MoveToFirstAttribute())
                  {
                    do
                    {
                      string attributeName = reader.AttributeName();
                      switch (attributeName)
                      {
                        case "t":
                          switch (xmlReader.Value)
                          {
                            case "shared":
                              formulaKind = Worksheet2.FormulaKind.Shared;
                              break;
                            case "array":
                              formulaKind = Worksheet2.FormulaKind.Array;
                              break;
                            case "dataTable":
                              formulaKind = Worksheet2.FormulaKind.DataTable;
                              break;
                            case "normal":
                              formulaKind = Worksheet2.FormulaKind.Normal;
                              break;
                            default:
                              reader.ThrowInvalid();
                              break;
                          }
                          break;
                        case "aca":
                          if (reader.ReadBool())
                            formulaFlags |= Worksheet2.FormulaFlags.AlwaysCalculateArray;
                          break;
                        case "ref":
                          hasRef = true;
                          reader.ReadArea(out formulaRef);
                          break;
                        case "dt2D":
                          if (reader.ReadBool())
                            formulaFlags |= Worksheet2.FormulaFlags.TwoDimensional;
                          break;
                        case "dtr":
                          if (reader.ReadBool())
                            formulaFlags |= Worksheet2.FormulaFlags.RowInput;
                          break;
                        case "del1":
                          if (reader.ReadBool())
                            formulaFlags |= Worksheet2.FormulaFlags.DeleteInput1;
                          break;
                        case "del2":
                          if (reader.ReadBool())
                            formulaFlags |= Worksheet2.FormulaFlags.DeleteInput2;
                          break;
                        case "r1":
                          reader.ReadCellAddress(out input1);
                          break;
                        case "r2":
                          reader.ReadCellAddress(out input2);
                          break;
                        case "ca":
                          if (reader.ReadBool())
                            formulaFlags |= Worksheet2.FormulaFlags.CalculateAlways;
                          break;
                        case "si":
                          // Setting SharedIndex here is what allows a shared formula later.
                          // Without si, the shared case rejects the cell.
                          sharedIndex = reader.ReadIndex();
                          formulaFlags |= Worksheet2.FormulaFlags.SharedIndex;
                          break;
                        case "bx":
                          reader.IgnoreAttribute();
                          break;
                      }
                    }
                    while (xmlReader.MoveToNextAttribute());
                  }
                  if (!isEmptyCell && reader.BeginContent())
                  {
                    reader.ReadText(ref formulaText);
                    reader.EndContent();
                  }
                  // Moves from the f element to its next sibling, which may be v, is or the cell's
                  // end.
                  reader.MoveNext();
                }
                if (reader.LocalName() == "v" && !xmlReader.IsEmptyElement)
                {
                  if (reader.BeginContent())
                  {
                    switch (cellType)
                    {
                      case Worksheet2.CellType.Number:
                        // Infinity and NaN both fail the test against double.MaxValue and become
                        // #NUM. Magnitudes below the smallest positive normal double, including 0
                        // and values such as 1e-310, are stored as Zero.
                        double number = reader.ReadContentDouble();
                        double magnitude = System.Math.Abs(number);
                        if (magnitude <= double.MaxValue)
                        {
                          if (magnitude >= 2.2250738585072014E-308)
                          {
                            value.SetNumber(number);
                          }
                          else
                          {
                            value.SetZero();
                            cellType = Worksheet2.CellType.Zero;
                          }
                        }
                        else
                        {
                          value.SetError(SpreadsheetGear.ValueError.Num);
                          cellType = Worksheet2.CellType.Error;
                        }
                        break;
                      case Worksheet2.CellType.SharedString:
                        // Stored as the file's index and translated through MapSharedString only
                        // when the constant is written.
                        stringIndex = xmlReader.ReadContentAsInt();
                        break;
                      case Worksheet2.CellType.Boolean:
                        value.SetBoolean(xmlReader.ReadContentAsBoolean());
                        break;
                      case Worksheet2.CellType.Error:
                        reader.LoadValue(false);
                        SpreadsheetGear.ValueError error;
                        // Error text that does not parse falls back to #N/A.
                        if (!((IUnsignedValueReader) reader).Value.TryParseError(out error))
                          error = SpreadsheetGear.ValueError.NA;
                        value.SetError(error);
                        reader.EndContent();
                        break;
                      case Worksheet2.CellType.FormulaString:
                        reader.ReadTextContent(ref value.Text);
                        value.CommitString();
                        reader.EndContent();
                        break;
                      default:
                        reader.ThrowInvalid();
                        return;
                    }
                  }
                  reader.MoveNext();
                }
                if (reader.LocalName() == "is" && !xmlReader.IsEmptyElement)
                {
                  // Inline text is accepted only on a cell typed inlineStr with no formula. It is
                  // added to the workbook's shared strings with its runs, and the cell gets the
                  // returned key.
                  if (formulaFlags != Worksheet2.FormulaFlags.None || cellType != Worksheet2.CellType.InlineString)
                    reader.ThrowInvalid();
                  SparseMap.MapSlot[] runs;
                  this.workbook.RichText().ReadInlineString(reader, ref value.Text, out runs);
                  int key = this.workbook.SharedStrings().Add(ref value.Text, runs);
                  this.SetSharedString(row, column, key);
                }
                else
                {
                  if (reader.LocalName() == "extLst")
                    reader.Skip();
                  if (formulaFlags != Worksheet2.FormulaFlags.None)
                  {
                    // When the formula text is empty, the cell is handled further down as either a
                    // data table or a shared follower.
                    if (!formulaText.IsEmpty())
                    {
                      switch (formulaKind)
                      {
                        case Worksheet2.FormulaKind.Normal:
                          // The formula is parsed at this cell in A1 style. The parser is reset
                          // after each successful parse.
                          Calc.EvalResult formula = this.FormulaParser().Parse(ref formulaText, this, row, column, SpreadsheetGear.ReferenceStyle.A1);
                          if (formula == null)
                            reader.ThrowInvalid();
                          this.SetFormula(row, column, formula);
                          this.FormulaParser().Reset();
                          break;
                        case Worksheet2.FormulaKind.Shared:
                          if ((formulaFlags & Worksheet2.FormulaFlags.SharedIndex) == Worksheet2.FormulaFlags.None)
                            reader.ThrowInvalid();
                          // A master with ref is either spread over its range anchored at this
                          // cell when deferShared is true, or set on this cell and stored under
                          // si, replacing any earlier formula with the same index.
                          if (hasRef)
                          {
                            Calc.EvalResult sharedFormula = this.FormulaParser().Parse(ref formulaText, this, row, column, SpreadsheetGear.ReferenceStyle.A1);
                            if (sharedFormula == null)
                              reader.ThrowInvalid();
                            if (deferShared)
                            {
                              this.SetFormulaRange(sharedFormula, row, column, formulaRef.FirstRow(), formulaRef.FirstColumn(), formulaRef.LastRow(), formulaRef.LastColumn(), false);
                            }
                            else
                            {
                              this.SetFormula(row, column, sharedFormula);
                              if (sharedFormulas == null)
                                sharedFormulas = new System.Collections.Generic.Dictionary<int, Calc.EvalResult>();
                              sharedFormulas[sharedIndex] = sharedFormula;
                            }
                            this.FormulaParser().Reset();
                          }
                          else if (!deferShared && (formulaFlags & Worksheet2.FormulaFlags.SharedIndex) != Worksheet2.FormulaFlags.None)
                          {
                            this.SetFormula(row, column, Worksheet2.GetSharedFormula(reader, sharedFormulas, sharedIndex));
                          }
                          break;
                        case Worksheet2.FormulaKind.Array:
                          if (hasRef)
                          {
                            // An array formula is parsed against the whole ref range and set on it
                            // from the first cell. Without ref the cell is ignored.
                            Calc.EvalResult arrayFormula = this.FormulaParser().Parse(ref formulaText, this, formulaRef, SpreadsheetGear.ReferenceStyle.A1);
                            if (arrayFormula == null)
                              reader.ThrowInvalid();
                            this.SetFormulaRange(arrayFormula, formulaRef.FirstRow(), formulaRef.FirstColumn(), formulaRef.FirstRow(), formulaRef.FirstColumn(), formulaRef.LastRow(), formulaRef.LastColumn(), true);
                            this.FormulaParser().Reset();
                          }
                          break;
                        default:
                          reader.ThrowInvalid();
                          break;
                      }
                    }
                    else if (formulaKind == Worksheet2.FormulaKind.DataTable)
                    {
                      // A data table is accepted only when ref exists and its top-left cell is
                      // this cell. Orientation: dt2D gives (true, true), dtr alone gives (true,
                      // false), and neither gives (false, true).
                      if (!hasRef || row != formulaRef.FirstRow() || column != formulaRef.FirstColumn())
                        reader.ThrowInvalid();
                      Calc.EvalResult dataTable = this.FormulaParser().CreateDataTable(this, row, column, row, column, formulaRef.LastRow(), formulaRef.LastColumn(), input1, input2, (formulaFlags & Worksheet2.FormulaFlags.TwoDimensional) != Worksheet2.FormulaFlags.None || (formulaFlags & Worksheet2.FormulaFlags.RowInput) != Worksheet2.FormulaFlags.None, (formulaFlags & Worksheet2.FormulaFlags.TwoDimensional) != Worksheet2.FormulaFlags.None || (formulaFlags & Worksheet2.FormulaFlags.RowInput) == Worksheet2.FormulaFlags.None, (formulaFlags & Worksheet2.FormulaFlags.DeleteInput1) != Worksheet2.FormulaFlags.None, (formulaFlags & Worksheet2.FormulaFlags.DeleteInput2) != Worksheet2.FormulaFlags.None);
                      this.SetFormulaRange(dataTable, row, column, row, column, formulaRef.LastRow(), formulaRef.LastColumn(), true);
                    }
                    else if (!deferShared && (formulaFlags & Worksheet2.FormulaFlags.SharedIndex) != Worksheet2.FormulaFlags.None)
                    {
                      this.SetFormula(row, column, Worksheet2.GetSharedFormula(reader, sharedFormulas, sharedIndex));
                    }
                    // The cached result is stored only when v actually supplied a value.
                    if (!value.IsEmpty())
                      this.SetCachedValue(row, column, value);
                  }
                  else
                  {
                    // Cells already covered by an array formula keep it: their value goes through
                    // SetResult instead. In C#, each continue inside the switch restarts the cell
                    // loop, skipping that call.
                    CellBlock block = this.GetColumnBlocks(column)[column];
                    Calc.EvalResult existing = block.GetFormula(row);
                    if (existing == null || !Calc.EvalResult.IsArrayFormula(existing.Kind()))
                    {
                      switch (cellType)
                      {
                        case Worksheet2.CellType.Number:
                          // A numeric cell without a v value stores nothing.
                          if (!value.HasNumber())
                            continue;
                          block.SetValue(row, value.Number, true);
                          continue;
                        case Worksheet2.CellType.Zero:
                          block.SetValue(row, 0.0, true);
                          continue;
                        case Worksheet2.CellType.SharedString:
                          this.SetSharedString(row, column, reader.MapSharedString(stringIndex));
                          continue;
                        case Worksheet2.CellType.Boolean:
                          block.SetValue(row, value.BooleanValue(), true);
                          continue;
                        case Worksheet2.CellType.Error:
                          block.SetValue(row, value.ErrorValue(), true);
                          continue;
                        case Worksheet2.CellType.FormulaString:
                          int key = this.workbook.SharedStrings().Add(ref value.Text);
                          this.SetSharedString(row, column, key);
                          continue;
                        default:
                          reader.ThrowInvalid();
                          return;
                      }
                    }
                    block.SetResult(row, value);
                  }
                }
              }
            }
            else if (reader.LocalName() == "extLst")
              reader.Skip();
            else if (xmlReader.NodeType == System.Xml.XmlNodeType.EndElement && xmlReader.LocalName == "row")
              break;
          }
        }
      }
      else if (xmlReader.NodeType == System.Xml.XmlNodeType.EndElement && xmlReader.LocalName == "sheetData")
        break;
    }
  }
}
