/*
 * Reads one worksheet's records from a BIFF record stream into this sheet. ReadRecords pulls
 * records until an EOF record or an unexpected BOF ends the loop. It switches on the low byte of
 * each record type, then checks the full type before acting. Cell records write values, shared
 * strings, styles and formulas. Other records feed page layout, window and pane state, calculation
 * settings, row and column tables, merged areas, filters, hyperlinks and drawing shapes. Some
 * state carries from one record to the next: the last non-continuation record type, the cached
 * formula result, the next column without a column record, the merge order and the selected shape
 * IDs. After the loop a fixed set of cleanup steps runs, and IsLoading stays true until the end.
 */
using System.Collections.Generic;
using RecordPart = BiffWriter.RecordPart;

internal partial class Worksheet2 : IWorksheetBase, SpreadsheetGear.IWorksheet, SpreadsheetGear.ISheet, SpreadsheetGear.IPrintable, SpreadsheetGear.Advanced.Cells.IValues, SpreadsheetGear.IWorksheetWindowInfos, ISheetContent, SpreadsheetGear.ITab, IComparableWorksheet<Worksheet2>
{
    /// <summary>
    /// The reader must already sit on this sheet's first record, because the loop calls MoveNext
    /// before it looks at any type. Each case matches on the low byte of the type, so one case can
    /// hold several full types. For example, 515 &amp; 255 = 3 and 2146 &amp; 255 = 98. Each case
    /// then compares the full type and ignores any other record that shares the low byte. The
    /// method returns only after the EOF branch or the invalid-BOF branch sets finished.
    /// </summary>
    internal void ReadRecords(BiffWriter reader)
    {
        // Holds the last merged area added so far, across every merged-cells record. The next area
        // is compared with it to detect order.
        AreaRef previousMerge = default(AreaRef);
        // Once this is set, the merged areas are sorted once after the loop, not kept sorted
        // during it.
        bool mergesUnsorted = false;
        IsLoading = true;
        // Column formats start from the workbook's default style index and cover columns 0 through
        // 16383. Column records later fill ranges inside that span.
        columnFormats.Initialize(workbook.GetDefaultStyleIndex(), workbook.GetStyleCount(), 16383);
        GetPageLayout().BeginLoad();
        // Calculation records are applied only when this is non-null. When ShouldReadCalcSettings
        // is true, a fresh settings object is installed and filled. Otherwise, at load depth 0,
        // the existing settings are edited in place. In every other case these records are read
        // and then dropped.
        CellContext.CalcSettings calcSettings = null;
        if (workbookSet.ShouldReadCalcSettings())
        {
            workbookSet.SetCalcSettings(calcSettings = new CellContext.CalcSettings());
        }
        else if (workbookSet.LoadDepth() == 0)
        {
            calcSettings = workbookSet.GetCalcSettings();
        }
        // Set by the last hyperlink record. A following tooltip record is passed on only while
        // this holds true.
        bool hyperlinkPending = false;
        workbook.GetDefaultStyleIndex();
        EvalContext context = GetEvalContext();
        // The eval context is attached only when the sink asks for it, so formula token parsing
        // can use the reader.
        if (((BiffSink)reader).NeedsEvalContext)
        {
            context.Attach(reader);
        }
        // A single result object is reused for every formula. A formula record fills it, and a
        // string record that follows can overwrite its text before it is applied again to the same
        // cell.
        Calc.IResultSink result = new Calc.IResultSink(false);
        reader.SetWorksheet(this);
        // Tracks the type of the last record that was not a continuation (type 60). A chain of
        // continuation records then still routes to the owner that came before the whole chain.
        RecordPart previousType = reader.RecordType();
        List<DrawingShapes.ShapeImpl> selectedShapes = null;
        // The first column not yet covered by a column-info record. Gaps before the next record's
        // first column are filled with the default format.
        int nextColumn = 0;
        bool finished = false;
        while (!finished)
        {
            // Continuation records leave previousType unchanged. Several continuations in a row
            // therefore all see the same owning type.
            if (reader.RecordType() != (RecordPart)60)
            {
                previousType = reader.RecordType();
            }
            reader.MoveNext();
            switch ((int)reader.RecordType() & 255)
            {
                case 0:
                {
                    // A tooltip is attached only when the hyperlink record just before it reported
                    // success through hyperlinkPending.
                    if (reader.RecordType() == RecordPart.HyperlinkTooltip)
                    {
                        if (hyperlinkPending)
                        {
                            chartObjects.ReadTooltip(reader);
                        }
                        break;
                    }
                    if (reader.RecordType() != RecordPart.Dimensions)
                    {
                        break;
                    }
                    // The used range is taken from the row count at offset 4 and the column count
                    // at offset 10.
                    int rowCount = reader.ReadInt32At(4);
                    reader.ReadInt16At(8);
                    int columnCount = reader.ReadInt16At(10);
                    usedRowCount = rowCount;
                    usedColumnCount = columnCount;
                    break;
                }
                case 1:
                {
                    if (reader.RecordType() != RecordPart.Blank)
                    {
                        break;
                    }
                    reader.RequireLength(6);
                    reader.ReadCellHeader(0);
                    break;
                }
                case 3:
                {
                    // Type 515 has low byte 3 (515 & 255).
                    if (reader.RecordType() != (RecordPart)515)
                    {
                        break;
                    }
                    reader.RequireLength(14);
                    reader.ReadCellHeader(0);
                    // If TryReadNumberAt fails, the cell gets a #NUM! error instead of a number.
                    if (reader.TryReadNumberAt(6))
                    {
                        base.SetNumber(reader.Row(), reader.Column(), reader.Number, false);
                        break;
                    }
                    base.SetError(reader.Row(), reader.Column(), SpreadsheetGear.ValueError.Num);
                    break;
                }
                case 4:
                {
                    if (reader.RecordType() != RecordPart.Label)
                    {
                        break;
                    }
                    reader.RequireLength(8);
                    reader.ReadCellHeader(0);
                    // Skips past the six-byte cell header so the string read starts at the text.
                    reader.Skip(6);
                    reader.ReadString(ref reader.Text);
                    // The text is added to the workbook's shared string table, and the cell stores
                    // only the returned index.
                    SetSharedString(reader.Row(), reader.Column(), workbook.GetSharedStrings().Add(ref reader.Text));
                    // An extra 16-bit value is consumed only when RecordLength reports 2 after the
                    // string.
                    if (reader.RecordLength() != 2)
                    {
                        break;
                    }
                    reader.ReadUInt16();
                    break;
                }
                case 5:
                {
                    if (reader.RecordType() != RecordPart.BoolErr)
                    {
                        break;
                    }
                    reader.RequireLength(8);
                    reader.ReadCellHeader(0);
                    byte value = reader.ReadByteAt(6);
                    // Byte 7 chooses the kind: 0 means byte 6 is a boolean, where any nonzero byte
                    // is true. Any other value means byte 6 is an error code, mapped through
                    // ToValueError.
                    if (reader.ReadByteAt(7) == 0)
                    {
                        SetBoolean(reader.Row(), reader.Column(), value != 0);
                        break;
                    }
                    base.SetError(reader.Row(), reader.Column(), ToValueError((ByteCode)(int)value));
                    break;
                }
                case 6:
                {
                    // Types 6 and 1030 both reach this case, since 1030 & 255 = 6.
                    if (reader.RecordType() != (RecordPart)6 && reader.RecordType() != (RecordPart)1030)
                    {
                        break;
                    }
                    reader.RequireLength(22);
                    reader.ReadCellHeader(0);
                    // When bytes 12 and 13 are not both 255, the eight bytes at offset 6 are the
                    // cached number. When both are 255, byte 6 gives the kind of cached result and
                    // byte 8 holds its value.
                    if (reader.UInt8At(12) != 255 || reader.UInt8At(13) != 255)
                    {
                        result.ReadNumber(reader, 6);
                    }
                    else
                    {
                        switch (reader.UInt8At(6))
                        {
                            // Kinds 0 and 3 clear the cached text. For a text result, a string
                            // record (type 519) comes next and supplies the text.
                            case 0:
                            case 3:
                                result.ClearText();
                                break;
                            case 1:
                                result.SetBoolean(reader.UInt8At(8) != 0);
                                break;
                            case 2:
                                result.SetError(ToValueError((ByteCode)(int)reader.UInt8At(8)));
                                break;
                            default:
                                reader.ReportInvalidRecord();
                                break;
                        }
                    }
                    reader.ReadUInt16At(14);
                    // The token length sits at offset 20, and the tokens start at offset 22.
                    int formulaLength = reader.ReadUInt16At(20);
                    reader.SeekTo(22);
                    // Only a five-byte formula whose first token byte is 1 or 2 counts as a
                    // pointer to a base cell. Bytes 1 to 4 then hold that cell's row and column.
                    // Any other formula is parsed directly.
                    if (formulaLength != 5 || reader.UInt8At(0) != 1 && reader.UInt8At(0) != 2)
                    {
                        SetFormula(reader.Row(), reader.Column(), context.ReadFormula(formulaLength, reader));
                    }
                    else
                    {
                        reader.RequireLength(5);
                        int baseRow = reader.ReadUInt16At(1);
                        int baseColumn = reader.ReadUInt16At(3);
                        // Cells other than the base cell only get a reference to the shared
                        // formula at the base. Only the base cell reads the record that follows.
                        if (baseRow != reader.Row() || baseColumn != reader.Column())
                        {
                            SetFormula(reader.Row(), reader.Column(), SharedFormulaReference(baseRow, baseColumn));
                        }
                        else
                        {
                            // The base cell's formula lives in the next record, so the reader
                            // advances here. That record must be Array, Table or type 1212, or it
                            // is reported as invalid.
                            reader.MoveNext();
                            bool isArray = reader.RecordType() == RecordPart.Array;
                            bool isTable = reader.RecordType() == RecordPart.Table;
                            if (!isArray && !isTable && reader.RecordType() != (RecordPart)1212)
                            {
                                reader.ReportInvalidRecord();
                            }
                            AreaRef area = default(AreaRef);
                            // Array and type 1212 records start with a six-byte range: two 16-bit
                            // rows, then two one-byte columns.
                            if (!isTable)
                            {
                                reader.RequireLength(6);
                                area.SetFirstRow(reader.ReadUInt16At(0));
                                area.SetLastRow(reader.ReadUInt16At(2));
                                area.SetFirstColumn((int)reader.ReadByteAt(4));
                                area.SetLastColumn((int)reader.ReadByteAt(5));
                                reader.SeekTo(6);
                            }
                            if (!area.IsValid())
                            {
                                reader.ReportInvalidRecord();
                            }
                            // After the range, array records seek straight to offset 6. Type 1212
                            // records skip two more bytes before their token length.
                            if (isArray)
                            {
                                reader.RequireLength(6);
                                reader.ReadUInt16At(0);
                                reader.SeekTo(6);
                            }
                            else if (!isTable)
                            {
                                reader.Skip(2);
                            }
                            if (isTable)
                            {
                                // A table record is 16 bytes: a range, a 16-bit options word, and
                                // two input cells given as row and column pairs.
                                reader.RequireLength(16);
                                int firstRow = reader.ReadUInt16At(0);
                                int lastRow = reader.ReadUInt16At(2);
                                int firstColumn = reader.ReadByteAt(4);
                                int lastColumn = reader.ReadByteAt(5);
                                area.Set(firstRow, firstColumn, lastRow, lastColumn);
                                // The anchor is set to -1,-1 on the range built for this table.
                                area.Anchor.Set(-1, -1);
                                if (!ChangeTracker.IsValidArea(firstRow, firstColumn, lastRow, lastColumn))
                                {
                                    reader.ReportInvalidRecord();
                                }
                                int options = reader.ReadUInt16At(6);
                                // Bits 4 and 8 of the options word (mask 12) give hasInput, and
                                // the value 4 alone clears usesRowInput. For example, options 4
                                // gives hasInput true and usesRowInput false, while options 8
                                // gives both true. Bits 16 and 32 mark the first and second inputs
                                // as deleted.
                                bool hasInput = (options & 12) != 0;
                                bool usesRowInput = !((options & 12) == 4);
                                bool firstInputDeleted = (options & 16) != 0;
                                bool secondInputDeleted = (options & 32) != 0;
                                int firstInputRow = reader.ReadUInt16At(8);
                                int firstInputColumn = reader.ReadUInt16At(10);
                                int secondInputRow = reader.ReadUInt16At(12);
                                int secondInputColumn = reader.ReadUInt16At(14);
                                CellAddress firstInput;
                                // A column of 65535 means the input cell is absent. That input
                                // gets a default address and is marked as deleted.
                                if (firstInputColumn != 65535)
                                {
                                    firstInput = new CellAddress(firstInputRow, firstInputColumn);
                                }
                                else
                                {
                                    firstInput = default(CellAddress);
                                    firstInputDeleted = true;
                                }
                                CellAddress secondInput;
                                if (secondInputColumn != 65535)
                                {
                                    secondInput = new CellAddress(secondInputRow, secondInputColumn);
                                }
                                else
                                {
                                    secondInput = default(CellAddress);
                                    secondInputDeleted = true;
                                }
                                SetFormula(reader.Row(), reader.Column(), context.CreateTableFormula(this, reader.Row(), reader.Column(), firstRow, firstColumn, lastRow, lastColumn, firstInput, secondInput, hasInput, usesRowInput, firstInputDeleted, secondInputDeleted));
                            }
                            else
                            {
                                // For arrays and type 1212, the token length is read after the
                                // header and the tokens follow it.
                                formulaLength = reader.ReadUInt16();
                            }
                            if (!isTable)
                            {
                                Calc.EvalResult formula;
                                if (isArray)
                                {
                                    // Array formulas are parsed with their range, so the result
                                    // covers the whole array area.
                                    formula = context.ReadFormula(formulaLength, reader, area);
                                }
                                else
                                {
                                    formula = context.ReadFormula(formulaLength, reader);
                                }
                                SetFormula(reader.Row(), reader.Column(), formula);
                            }
                        }
                    }
                    // Every path through this case ends by applying the cached result to the cell
                    // after its formula is set. This includes shared references, tables and plain
                    // formulas.
                    SetFormulaValue(reader.Row(), reader.Column(), result);
                    break;
                }
                case 7:
                {
                    // Type 519 has low byte 7.
                    if (reader.RecordType() != (RecordPart)519)
                    {
                        break;
                    }
                    // No cell header is read here. The text goes to the row and column the reader
                    // still holds from the formula record before it, so the formula's cached value
                    // becomes this string.
                    reader.ReadString(ref result.Text);
                    result.CommitText();
                    SetFormulaValue(reader.Row(), reader.Column(), result);
                    break;
                }
                case 8:
                {
                    if (reader.RecordType() != RecordPart.Row)
                    {
                        break;
                    }
                    reader.RequireLength(16);
                    // Offset 0 is the row and offset 4 the column end. Both must pass the
                    // ChangeTracker checks.
                    int row = reader.ReadUInt16At(0);
                    int columnEnd = reader.ReadUInt16At(4);
                    if (!ChangeTracker.IsValidRow(row) || !ChangeTracker.IsValidColumn(columnEnd))
                    {
                        reader.ReportInvalidRecord();
                    }
                    // Only the low 15 bits of the height are kept. For example, 0x812C & 32767 =
                    // 300.
                    int height = reader.ReadUInt16At(6) & 32767;
                    int options = reader.ReadUInt16At(12);
                    int extra = reader.ReadUInt16At(14);
                    // The low three option bits become the starting row flags. Any nonzero value
                    // marks row display options as dirty.
                    CellFlags rowFlags = (CellFlags)(ushort)(options & 7);
                    if ((ushort)rowFlags != 0)
                    {
                        displayOptions.SetRowDirty(true);
                    }
                    if ((options & 16) != 0)
                    {
                        rowFlags |= CellFlags.Wrapped;
                    }
                    if ((options & 32) != 0)
                    {
                        rowFlags |= CellFlags.Selected;
                    }
                    if ((options & 64) != 0)
                    {
                        rowFlags |= CellFlags.Frozen;
                    }
                    // Bits 4096 and 8192 of the field at offset 14 add two more flags. The low 12
                    // bits of that field hold a style index, used below.
                    if ((extra & 4096) != 0)
                    {
                        rowFlags |= CellFlags.Hidden2;
                    }
                    if ((extra & 8192) != 0)
                    {
                        rowFlags |= CellFlags.Locked2;
                    }
                    // A height of 0 is replaced by the table's default value, and the Selected
                    // flag is added.
                    if (height == 0)
                    {
                        height = cellComments.DefaultValue();
                        rowFlags |= CellFlags.Selected;
                    }
                    cellFormats.Set(row, (int)(ushort)rowFlags);
                    cellComments.Set(row, height);
                    // A row style is stored only when option bit 128 is set and the style looked
                    // up by index is not the default style.
                    if ((options & 128) == 0)
                    {
                        break;
                    }
                    int styleIndex = extra & 4095;
                    CellEditor style = reader.LoadContext.Formats.Get(styleIndex);
                    if (style.IsDefault())
                    {
                        break;
                    }
                    rowStyles.Set(row, style);
                    break;
                }
                case 9:
                {
                    if (reader.RecordType() != RecordPart.Bof)
                    {
                        break;
                    }
                    // A nested BOF must carry 1536 in its first field. Otherwise it is reported as
                    // invalid.
                    if (reader.ReadUInt16() != 1536)
                    {
                        reader.ReportInvalidRecord();
                    }
                    BiffSink.RecordFlag substream = (BiffSink.RecordFlag)reader.ReadUInt16();
                    // An embedded chart substream is passed to the shapes when objects are being
                    // read. If ReadChart returns false, or objects are off, the records are
                    // skipped through to the matching EOF.
                    if (substream == BiffSink.RecordFlag.Chart)
                    {
                        if (workbookSet.ReadObjects)
                        {
                            if (GetShapes().ReadChart(reader))
                            {
                                break;
                            }
                        }
                        RecordPart skipped;
                        do
                        {
                            reader.MoveNext();
                            skipped = reader.RecordType();
                        }
                        while (skipped != RecordPart.Eof && skipped != RecordPart.Bof);
                        // Hitting another BOF before the EOF means nesting the reader does not
                        // accept here.
                        if (skipped == RecordPart.Bof)
                        {
                            reader.ReportInvalidRecord();
                        }
                        break;
                    }
                    // A BOF for any substream other than a chart is reported as invalid and ends
                    // this sheet's loop.
                    reader.ReportInvalidRecord();
                    finished = true;
                    break;
                }
                case 10:
                {
                    if (reader.RecordType() != RecordPart.Eof)
                    {
                        break;
                    }
                    // Shapes collected from selection records are applied before FinishLoading
                    // runs.
                    sheetData.SetSelectedShapes(selectedShapes);
                    FinishLoading();
                    finished = true;
                    break;
                }
                case 12:
                {
                    if (reader.RecordType() != RecordPart.CalcCount)
                    {
                        break;
                    }
                    // The iteration count is read even when calcSettings is null, so the reader's
                    // position still moves past it.
                    ushort iterationCount = reader.ReadUInt16();
                    if (calcSettings == null)
                    {
                        break;
                    }
                    calcSettings.SetMaxIterations((int)iterationCount);
                    break;
                }
                case 13:
                {
                    if (reader.RecordType() != RecordPart.CalcMode)
                    {
                        break;
                    }
                    // The 16-bit value is cast to short before the enum cast. The result must pass
                    // ChangeTracker.IsValid before it is stored.
                    SpreadsheetGear.Calculation calculation = (SpreadsheetGear.Calculation)(short)reader.ReadUInt16();
                    if (!ChangeTracker.IsValid(calculation))
                    {
                        reader.ReportInvalidRecord();
                    }
                    if (calcSettings == null)
                    {
                        break;
                    }
                    calcSettings.Calculation = calculation;
                    // The workbook set is notified only when the calculation mode is actually
                    // stored.
                    workbookSet.OnCalculationChanged();
                    break;
                }
                case 15:
                {
                    if (reader.RecordType() != RecordPart.RefMode)
                    {
                        break;
                    }
                    SpreadsheetGear.ReferenceStyle referenceStyle = (SpreadsheetGear.ReferenceStyle)reader.ReadInt16();
                    if (!ChangeTracker.IsValid(referenceStyle))
                    {
                        reader.ReportInvalidRecord();
                    }
                    if (calcSettings == null)
                    {
                        break;
                    }
                    calcSettings.ReferenceStyle = referenceStyle;
                    break;
                }
                case 16:
                {
                    if (reader.RecordType() != RecordPart.Delta)
                    {
                        break;
                    }
                    if (calcSettings == null)
                    {
                        break;
                    }
                    // Here the value goes to workbookSet.MaxChange, not into calcSettings, but it
                    // is still gated on calcSettings being non-null. A failed number read leaves
                    // MaxChange unchanged.
                    if (!reader.TryReadNumber())
                    {
                        break;
                    }
                    workbookSet.MaxChange = reader.Number;
                    break;
                }
                case 17:
                {
                    if (reader.RecordType() != RecordPart.Iteration)
                    {
                        break;
                    }
                    bool iteration = reader.ReadBoolean();
                    if (calcSettings == null)
                    {
                        break;
                    }
                    calcSettings.Iteration = iteration;
                    break;
                }
                case 18:
                {
                    if (reader.RecordType() != RecordPart.Protect)
                    {
                        break;
                    }
                    hasOverlay = reader.ReadBoolean();
                    break;
                }
                case 19:
                {
                    if (reader.RecordType() != RecordPart.Password)
                    {
                        break;
                    }
                    ushort passwordHash = reader.ReadUInt16();
                    // A hash of 0 leaves the protection as it is.
                    if (passwordHash == 0)
                    {
                        break;
                    }
                    GetProtection().SetPasswordHash(passwordHash);
                    break;
                }
                case 20:
                {
                    if (reader.RecordType() != (RecordPart)20)
                    {
                        break;
                    }
                    GetPageLayout().ReadHeaderRecord(reader);
                    break;
                }
                case 21:
                {
                    if (reader.RecordType() != (RecordPart)21)
                    {
                        break;
                    }
                    GetPageLayout().ReadFooterRecord(reader);
                    break;
                }
                case 26:
                {
                    if (reader.RecordType() != RecordPart.VerticalPageBreaks)
                    {
                        break;
                    }
                    // This record type is handed to paneView, which reads the rest.
                    paneView.Read(reader);
                    break;
                }
                case 27:
                {
                    if (reader.RecordType() != RecordPart.HorizontalPageBreaks)
                    {
                        break;
                    }
                    // This record type is handed to rangeShifter.
                    rangeShifter.Read(reader);
                    break;
                }
                case 28:
                {
                    if (reader.RecordType() != (RecordPart)28)
                    {
                        break;
                    }
                    // Note records are read only when the workbook set is loading objects.
                    // Otherwise they are ignored.
                    if (!workbookSet.ReadObjects)
                    {
                        break;
                    }
                    GetShapes().ReadNote(reader);
                    break;
                }
                case 29:
                {
                    if (reader.RecordType() != (RecordPart)29)
                    {
                        break;
                    }
                    ChartListener window = sheetData;
                    // The fields come in order: a one-byte pane, the active row, the active
                    // column, the index of the area holding the active cell, the area count, and
                    // then each area as two 16-bit rows followed by two one-byte columns.
                    ChartListener.ChartRef paneType = (ChartListener.ChartRef)reader.ReadByte();
                    int activeRow = reader.ReadUInt16();
                    int activeColumn = reader.ReadUInt16();
                    ushort activeIndex = reader.ReadUInt16();
                    ushort areaCount = reader.ReadUInt16();
                    if (!ChartListener.IsValidPane(paneType) || !ChangeTracker.IsValidCell(activeRow, activeColumn) || activeIndex >= areaCount)
                    {
                        reader.ReportInvalidRecord();
                    }
                    int firstRow = reader.ReadUInt16();
                    int lastRow = reader.ReadUInt16();
                    int firstColumn = reader.ReadByte();
                    int lastColumn = reader.ReadByte();
                    CellRange activeCell;
                    CellRange selection;
                    // A single one-cell area becomes both the selection and the active cell, and
                    // no area array is built.
                    if (areaCount == 1 && firstRow == lastRow && firstColumn == lastColumn)
                    {
                        selection = activeCell = new CellRange(this, firstRow, firstColumn);
                    }
                    else
                    {
                        AreaRef[] areas = new AreaRef[(int)areaCount];
                        int areaIndex = 0;
                        while (true)
                        {
                            // An area that starts at row 0 and ends at row 16383 or 65535 is
                            // widened to end at row 1048575. An area covering columns 0 to 255 is
                            // widened to end at column 16383. So 0..65535 by 0..255 becomes
                            // 0..1048575 by 0..16383.
                            if (firstRow == 0)
                            {
                                if (lastRow == 16383 || lastRow == 65535)
                                {
                                    lastRow = 1048575;
                                }
                            }
                            if (firstColumn == 0 && lastColumn == 255)
                            {
                                lastColumn = 16383;
                            }
                            if (!ChangeTracker.IsValidArea(firstRow, firstColumn, lastRow, lastColumn))
                            {
                                reader.ReportInvalidRecord();
                            }
                            areas[areaIndex].Set(firstRow, firstColumn, lastRow, lastColumn);
                            // The first area was read before the loop. Each later pass reads the
                            // next area, and the loop stops after areaCount areas are stored.
                            if (++areaIndex == areaCount)
                            {
                                break;
                            }
                            firstRow = reader.ReadUInt16();
                            lastRow = reader.ReadUInt16();
                            firstColumn = reader.ReadByte();
                            lastColumn = reader.ReadByte();
                        }
                        selection = areaCount == 1 ? new CellRange(this, areas[0]) : new CellRange.MultiAreaRange(this, areas);
                        // If the active cell lies outside the selection, the top-left cell of the
                        // first area takes its place.
                        if (!selection.ContainsCell(activeRow, activeColumn))
                        {
                            activeRow = selection.Areas[0].Row;
                            activeColumn = selection.Areas[0].Column;
                        }
                        activeCell = new CellRange(this, activeRow, activeColumn);
                    }
                    // The active index is passed through unchanged along with the active cell and
                    // the selection.
                    window.GetPane(paneType).Assign(activeCell, (int)activeIndex, selection, false);
                    break;
                }
                case 33:
                {
                    if (reader.RecordType() != RecordPart.Array)
                    {
                        break;
                    }
                    reader.ReportInvalidRecord();
                    break;
                }
                case 37:
                {
                    if (reader.RecordType() != RecordPart.DefaultRowHeight)
                    {
                        break;
                    }
                    ushort options = reader.ReadUInt16();
                    int height = reader.ReadUInt16();
                    // Bit 1 starts the flags with Frozen. Bits 2, 4 and 8 add Selected, Hidden2
                    // and Locked2.
                    CellFlags rowFlags = (CellFlags)0;
                    if ((options & 1) != 0)
                    {
                        rowFlags = CellFlags.Frozen;
                    }
                    if ((options & 2) != 0)
                    {
                        rowFlags |= CellFlags.Selected;
                    }
                    if ((options & 4) != 0)
                    {
                        rowFlags |= CellFlags.Hidden2;
                    }
                    if ((options & 8) != 0)
                    {
                        rowFlags |= CellFlags.Locked2;
                    }
                    // A height of 0 becomes 255 and adds Selected. This matches how row records
                    // treat a zero height.
                    if (height == 0)
                    {
                        height = 255;
                        rowFlags |= CellFlags.Selected;
                    }
                    // These values become the defaults for rows with no row record of their own.
                    cellFormats.SetDefault((int)(ushort)rowFlags);
                    cellComments.SetDefault(height);
                    break;
                }
                case 38:
                {
                    if (reader.RecordType() != RecordPart.LeftMargin)
                    {
                        break;
                    }
                    ((BiffSink)reader).ReadDouble(ref GetPageLayout().LeftMargin);
                    break;
                }
                case 39:
                {
                    if (reader.RecordType() != RecordPart.RightMargin)
                    {
                        break;
                    }
                    ((BiffSink)reader).ReadDouble(ref GetPageLayout().RightMargin);
                    break;
                }
                case 40:
                {
                    if (reader.RecordType() != RecordPart.TopMargin)
                    {
                        break;
                    }
                    ((BiffSink)reader).ReadDouble(ref GetPageLayout().TopMargin);
                    break;
                }
                case 41:
                {
                    if (reader.RecordType() != RecordPart.BottomMargin)
                    {
                        break;
                    }
                    ((BiffSink)reader).ReadDouble(ref GetPageLayout().BottomMargin);
                    break;
                }
                case 42:
                {
                    if (reader.RecordType() != RecordPart.PrintHeaders)
                    {
                        break;
                    }
                    GetPageLayout().PrintHeadings = reader.ReadBoolean();
                    break;
                }
                case 43:
                {
                    if (reader.RecordType() != RecordPart.PrintGridlines)
                    {
                        break;
                    }
                    GetPageLayout().PrintGridlines = reader.ReadBoolean();
                    break;
                }
                case 60:
                {
                    if (reader.RecordType() != (RecordPart)60)
                    {
                        break;
                    }
                    // A continuation after a Drawing, type 93, TextObject or EOF record is
                    // appended to the shape drawing data, but only while objects are being read.
                    // After a PrinterSettings record, it goes to the page layout. After any other
                    // type it is ignored.
                    if (previousType == RecordPart.Drawing || previousType == (RecordPart)93 || previousType == RecordPart.TextObject || previousType == RecordPart.Eof)
                    {
                        if (!workbookSet.ReadObjects)
                        {
                            break;
                        }
                        DrawingShapes.ShapeImpl.ShapeList2.ShapeLinker.AppendDrawing(GetShapes(), reader.RecordData());
                        break;
                    }
                    if (previousType != RecordPart.PrinterSettings)
                    {
                        break;
                    }
                    GetPageLayout().ReadPrinterSettingsContinue(reader);
                    break;
                }
                case 62:
                {
                    if (reader.RecordType() != RecordPart.Window2)
                    {
                        break;
                    }
                    ChartListener window = sheetData;
                    // The options word is masked with 63999 before it is stored as pane flags.
                    ChartListener.SheetOptions options = (ChartListener.SheetOptions)reader.ReadUInt16();
                    window.PaneFlags = options & (ChartListener.SheetOptions)63999;
                    window.SetTopRow((int)reader.ReadUInt16());
                    window.SetLeftColumn((int)reader.ReadUInt16());
                    // After the top row and left column come the gridline colour index and two
                    // skipped bytes. The two zoom values are read after those.
                    window.SetGridlineColorIndex((int)reader.ReadInt16());
                    reader.Skip(2);
                    window.ZoomScalePage = reader.ReadUInt16();
                    window.ZoomScale = reader.ReadUInt16();
                    break;
                }
                case 65:
                {
                    if (reader.RecordType() != (RecordPart)65)
                    {
                        break;
                    }
                    // The fields come in order: two 16-bit split positions, a 16-bit top row, a
                    // one-byte left column with one padding byte, and the active pane, which must
                    // be valid.
                    sheetData.Split.HorizontalPosition = reader.ReadUInt16();
                    sheetData.Split.VerticalPosition = reader.ReadUInt16();
                    sheetData.Split.SetTopRow((int)reader.ReadUInt16());
                    sheetData.Split.SetLeftColumn((int)reader.ReadByte());
                    reader.Skip(1);
                    ChartListener.ChartRef activePane = (ChartListener.ChartRef)reader.ReadUInt16();
                    if (!ChartListener.IsValidPane(activePane))
                    {
                        reader.ReportInvalidRecord();
                    }
                    sheetData.SetActivePane(activePane);
                    break;
                }
                case 77:
                {
                    if (reader.RecordType() != RecordPart.PrinterSettings)
                    {
                        break;
                    }
                    GetPageLayout().ReadPrinterSettings(reader);
                    break;
                }
                case 85:
                {
                    if (reader.RecordType() != RecordPart.DefColWidth)
                    {
                        break;
                    }
                    int defaultWidth = reader.ReadUInt16();
                    if (defaultWidth == 0)
                    {
                        break;
                    }
                    // A nonzero default width w is stored as w * 256 + 365. For example, 8 gives
                    // 2413. A width of 0 leaves the default and hasAutoFilter unchanged.
                    cellContents.SetDefault(defaultWidth * 256 + 365);
                    hasAutoFilter = true;
                    break;
                }
                case 93:
                {
                    if (reader.RecordType() != (RecordPart)93)
                    {
                        break;
                    }
                    // A type 93 record longer than 6 bytes whose first three 16-bit fields are 21,
                    // 18 and 15 marks this sheet as a dialog sheet. This check runs even when
                    // objects are not being read.
                    if (reader.RecordLength() > 6 && reader.ReadUInt16At(0) == 21 && reader.ReadUInt16At(2) == 18 && reader.ReadUInt16At(4) == 15)
                    {
                        isDialogSheet = true;
                    }
                    if (!workbookSet.ReadObjects)
                    {
                        break;
                    }
                    GetShapes().ReadObject(reader);
                    break;
                }
                case 95:
                {
                    if (reader.RecordType() != (RecordPart)95)
                    {
                        break;
                    }
                    bool recalcBeforeSave = reader.ReadBoolean();
                    if (calcSettings == null)
                    {
                        break;
                    }
                    calcSettings.RecalcBeforeSave = recalcBeforeSave;
                    break;
                }
                case 98:
                {
                    // Type 2146 has low byte 98.
                    if (reader.RecordType() != (RecordPart)2146)
                    {
                        break;
                    }
                    ReadTabColor(reader);
                    break;
                }
                case 125:
                {
                    if (reader.RecordType() != (RecordPart)125)
                    {
                        break;
                    }
                    reader.RequireLength(10);
                    int firstColumn = reader.ReadUInt16At(0);
                    int lastColumn = reader.ReadUInt16At(2);
                    int width = reader.ReadUInt16At(4);
                    reader.SetXfOffset(6);
                    int options = reader.ReadUInt16At(8);
                    // Columns skipped between the last column record and this one get the default
                    // format. For example, with nextColumn 0 and a record starting at column 2,
                    // columns 0 and 1 are filled.
                    if (firstColumn > nextColumn)
                    {
                        columnFormats.Fill(nextColumn, firstColumn - 1, columnFormats.DefaultValue());
                    }
                    // A last column of 256 sets the fallback format from this record's XF and
                    // extends the range to column 16383.
                    if (lastColumn == 256)
                    {
                        columnFormats.SetFallback(reader.XfIndex());
                        lastColumn = 16383;
                    }
                    if (!ChangeTracker.IsValidColumnRange(firstColumn, lastColumn))
                    {
                        reader.ReportInvalidRecord();
                    }
                    // Bits 8 to 10 of the options word become the starting flags. A nonzero value
                    // marks column display options as dirty.
                    SheetFlags columnFlags = (SheetFlags)(ushort)(options >> 8 & 7);
                    if ((ushort)columnFlags != 0)
                    {
                        displayOptions.SetColumnDirty(true);
                    }
                    if ((options & 1) != 0)
                    {
                        columnFlags |= SheetFlags.Hidden;
                    }
                    if ((options & 2) != 0)
                    {
                        columnFlags |= SheetFlags.CustomWidth;
                    }
                    if ((options & 4) != 0)
                    {
                        columnFlags |= SheetFlags.BestFit;
                    }
                    if ((options & 8) != 0)
                    {
                        columnFlags |= SheetFlags.Phonetic;
                    }
                    if ((options & 4096) != 0)
                    {
                        columnFlags |= SheetFlags.Collapsed;
                    }
                    // A range ending at column 255 is widened to column 16383. This check runs
                    // after the range validation above.
                    if (lastColumn == 255)
                    {
                        lastColumn = 16383;
                    }
                    columnFormats.Fill(firstColumn, lastColumn, reader.XfIndex());
                    // A width of 0 leaves the stored widths unchanged and marks the columns as
                    // hidden.
                    if (width != 0)
                    {
                        cellContents.SetRange(firstColumn, lastColumn, width);
                    }
                    else
                    {
                        columnFlags |= SheetFlags.Hidden;
                    }
                    cellFlags.SetRange(firstColumn, lastColumn, (int)(ushort)columnFlags);
                    // The next record's gap fill starts after the last column covered here,
                    // including a widened one.
                    nextColumn = lastColumn + 1;
                    break;
                }
                case 126:
                {
                    if (reader.RecordType() == RecordPart.Rk)
                    {
                        reader.RequireLength(10);
                        reader.ReadCellHeader(0);
                        // DecodeRk returns 0 on success. Any other result stores #NUM! in the
                        // cell.
                        if ((int)reader.DecodeRk(6) == 0)
                        {
                            base.SetNumber(reader.Row(), reader.Column(), reader.Number, false);
                            break;
                        }
                        base.SetError(reader.Row(), reader.Column(), SpreadsheetGear.ValueError.Num);
                        break;
                    }
                    if (reader.RecordType() != RecordPart.AutoFilter12)
                    {
                        break;
                    }
                    // AutoFilter12 records are used only after a filter-info record has created
                    // the filter in changeTracker. Otherwise they are ignored.
                    if (changeTracker == null)
                    {
                        break;
                    }
                    changeTracker.ReadFilter12(reader);
                    break;
                }
                case 128:
                {
                    if (reader.RecordType() != (RecordPart)128)
                    {
                        break;
                    }
                    displayOptions.Read(reader);
                    break;
                }
                case 129:
                {
                    if (reader.RecordType() != RecordPart.WsBool)
                    {
                        break;
                    }
                    ushort options = reader.ReadUInt16();
                    // Each option bit maps to its own sheet setting. The outline is shown only
                    // when bit 1024 is set and bit 512 is clear, i.e. (options & 1536) == 1024.
                    isTabSelected = (options & 1) != 0;
                    isFrozen = (options & 16384) != 0;
                    showZeros = (options & 32768) != 0;
                    displayOptions.IsVisible = (options & 32) != 0;
                    displayOptions.SummaryRowBelow = (options & 64) != 0;
                    displayOptions.SummaryColumnRight = (options & 128) != 0;
                    GetPageLayout().FitToPage = (options & 256) != 0;
                    sheetData.SetShowOutline((options & 1536) == 1024);
                    break;
                }
                case 130:
                {
                    if (reader.RecordType() != (RecordPart)130)
                    {
                        break;
                    }
                    GetPageLayout().GridSet = reader.ReadBoolean();
                    break;
                }
                case 131:
                {
                    if (reader.RecordType() != (RecordPart)131)
                    {
                        break;
                    }
                    GetPageLayout().CenterHorizontally = reader.ReadBoolean();
                    break;
                }
                case 132:
                {
                    if (reader.RecordType() != RecordPart.VCenter)
                    {
                        break;
                    }
                    GetPageLayout().CenterVertically = reader.ReadBoolean();
                    break;
                }
                case 153:
                {
                    if (reader.RecordType() != (RecordPart)153)
                    {
                        break;
                    }
                    ushort standardWidth = reader.ReadUInt16();
                    // A nonzero width replaces the default column width and sets hasAutoFilter. A
                    // width of 0 instead adds bit 8 to the default column flags.
                    if (standardWidth != 0)
                    {
                        cellContents.SetDefault((int)standardWidth);
                        hasAutoFilter = true;
                        break;
                    }
                    cellFlags.SetDefault(cellFlags.DefaultValue() | 8);
                    break;
                }
                case 155:
                {
                    if (reader.RecordType() != (RecordPart)155)
                    {
                        break;
                    }
                    hasMergedCells = true;
                    break;
                }
                case 157:
                {
                    if (reader.RecordType() != RecordPart.AutoFilterInfo)
                    {
                        break;
                    }
                    int filterColumnCount = reader.ReadUInt16();
                    AreaRef filterArea;
                    Calc.DefinedName filterName;
                    // The filter is built only when a filter-database name exists and its area has
                    // exactly the column count from the record. The filter records that follow
                    // depend on this object.
                    if (TryGetFilterDatabase(out filterName, out filterArea) && filterArea.ColumnCount() == filterColumnCount)
                    {
                        changeTracker = new AutoFilter(this, filterArea);
                        break;
                    }
                    // On a mismatch, hasMergedCells is cleared and any filter-database name that
                    // was found is deleted.
                    hasMergedCells = false;
                    if (filterName == null)
                    {
                        break;
                    }
                    filterName.Delete();
                    break;
                }
                case 158:
                {
                    if (reader.RecordType() != RecordPart.AutoFilter)
                    {
                        break;
                    }
                    if (changeTracker == null)
                    {
                        break;
                    }
                    changeTracker.ReadFilter(reader);
                    break;
                }
                case 160:
                {
                    if (reader.RecordType() != (RecordPart)160)
                    {
                        break;
                    }
                    int numerator = reader.ReadUInt16();
                    int denominator = reader.ReadUInt16();
                    // A zero denominator is reported as invalid, and the zoom is left unchanged.
                    if (denominator == 0)
                    {
                        reader.ReportInvalidRecord();
                        break;
                    }
                    // The zoom is stored as numerator * 100 / denominator with integer division.
                    // For example, 3/2 gives 150.
                    sheetData.ZoomScale = (ushort)(numerator * 100 / denominator);
                    break;
                }
                case 161:
                {
                    if (reader.RecordType() != (RecordPart)161)
                    {
                        break;
                    }
                    GetPageLayout().ReadSetupRecord(reader);
                    break;
                }
                case 170:
                {
                    if (reader.RecordType() != RecordPart.BlockBegin)
                    {
                        break;
                    }
                    // All records up to the matching BlockEnd are skipped unread. This assumes a
                    // BlockEnd will eventually appear.
                    do
                    {
                        reader.MoveNext();
                    }
                    while (reader.RecordType() != RecordPart.BlockEnd);
                    break;
                }
                case 176:
                {
                    // Type 432 has low byte 176.
                    if (reader.RecordType() != (RecordPart)432)
                    {
                        break;
                    }
                    mergeAreas.AddRangeRule(reader);
                    break;
                }
                case 178:
                {
                    if (reader.RecordType() != RecordPart.DataValidations)
                    {
                        break;
                    }
                    hyperlinks.ReadHeader(reader);
                    break;
                }
                case 182:
                {
                    if (reader.RecordType() != RecordPart.TextObject)
                    {
                        break;
                    }
                    if (!workbookSet.ReadObjects)
                    {
                        break;
                    }
                    GetShapes().ReadTextObject(reader);
                    break;
                }
                case 184:
                {
                    if (reader.RecordType() != RecordPart.Hyperlink)
                    {
                        break;
                    }
                    // The result is kept so that only a tooltip right after a hyperlink that read
                    // successfully gets attached.
                    hyperlinkPending = chartObjects.ReadHyperlink(reader);
                    break;
                }
                case 186:
                {
                    // Type 442 has low byte 186. Its string is kept in extraRecords only when the
                    // workbook set reads VBA.
                    if (reader.RecordType() == (RecordPart)442)
                    {
                        if (workbookSet.ReadVBA)
                        {
                            reader.ReadString(ref extraRecords);
                        }
                    }
                    break;
                }
                case 189:
                {
                    if (reader.RecordType() != (RecordPart)189)
                    {
                        break;
                    }
                    reader.RequireLength(4);
                    int row = reader.ReadUInt16At(0);
                    int column = reader.ReadUInt16At(2);
                    // Each cell takes six bytes: a two-byte XF plus a four-byte RK value, after a
                    // four-byte header. For a 24-byte record, (24 - 4) / 6 - 1 = 2, so lastColumn
                    // = column + 2, which covers three cells.
                    int lastColumn = column + (reader.RecordLength() - 4) / 6 - 1;
                    if (!ChangeTracker.IsValidRow(row) || !ChangeTracker.IsValidColumnRange(column, lastColumn))
                    {
                        reader.ReportInvalidRecord();
                    }
                    int offset = 4;
                    while (column <= lastColumn)
                    {
                        reader.SetXfOffset(offset);
                        SetCellStyle(row, column, reader.XfIndex());
                        // Each cell gets its style first, then either its decoded number or #NUM!
                        // when DecodeRk fails.
                        if ((int)reader.DecodeRk(offset + 2) == 0)
                        {
                            base.SetNumber(row, column, reader.Number, false);
                        }
                        else
                        {
                            base.SetError(row, column, SpreadsheetGear.ValueError.Num);
                        }
                        column++;
                        offset += 6;
                    }
                    break;
                }
                case 190:
                {
                    if (reader.RecordType() == (RecordPart)190)
                    {
                        reader.RequireLength(4);
                        int row = reader.ReadUInt16At(0);
                        int column = reader.UInt8At(2);
                        // Each cell takes two bytes of XF after a four-byte header, and one
                        // trailing two-byte field is left over. For a 12-byte record, (8 >> 1) - 2
                        // = 2, which covers three cells. The range is checked only when it is not
                        // empty.
                        int lastColumn = column + (reader.RecordLength() - 4 >> 1) - 2;
                        if (!ChangeTracker.IsValidRow(row) || lastColumn >= column && !ChangeTracker.IsValidColumnRange(column, lastColumn))
                        {
                            reader.ReportInvalidRecord();
                        }
                        int offset = 4;
                        while (column <= lastColumn)
                        {
                            reader.SetXfOffset(offset);
                            SetCellStyle(row, column, reader.XfIndex());
                            column++;
                            offset += 2;
                        }
                        break;
                    }
                    if (reader.RecordType() != RecordPart.DataValidation)
                    {
                        break;
                    }
                    hyperlinks.ReadRule(reader);
                    break;
                }
                case 214:
                {
                    if (reader.RecordType() != (RecordPart)214)
                    {
                        break;
                    }
                    reader.RequireLength(8);
                    reader.ReadCellHeader(0);
                    reader.Skip(6);
                    reader.ReadString(ref reader.Text);
                    // The text is wrapped together with the format runs read after it. The run
                    // count is passed by reference and bounded by the text length.
                    SparseMap richText = new SparseMap(ref reader.Text);
                    int runCount = reader.ReadUInt16();
                    SparseMap.MapSlot[] runs = reader.ReadFormatRuns(ref runCount, richText.Length());
                    int stringIndex = workbook.GetSharedStrings().Add(ref richText, runs);
                    SetSharedString(reader.Row(), reader.Column(), stringIndex);
                    break;
                }
                case 229:
                {
                    if (reader.RecordType() != RecordPart.MergedCells)
                    {
                        break;
                    }
                    // Merged areas from every record go into one growing list. mergeIndex starts
                    // at the list's current size, so an index of 0 means the very first merge on
                    // the sheet, and that one is not compared with anything.
                    int mergeIndex = dimensions.Size();
                    int mergeEnd = mergeIndex + reader.ReadUInt16();
                    dimensions.RemoveAt(mergeEnd);
                    AreaRef merged = default(AreaRef);
                    for (; mergeIndex < mergeEnd; mergeIndex++)
                    {
                        merged.SetFirstRow((int)reader.ReadUInt16());
                        merged.SetLastRow((int)reader.ReadUInt16());
                        merged.SetFirstColumn((int)reader.ReadUInt16());
                        merged.SetLastColumn((int)reader.ReadUInt16());
                        if (!merged.IsValid())
                        {
                            reader.ReportInvalidRecord();
                        }
                        // Any area that sorts before the one added just before it marks the list
                        // as unsorted. For example, an area at row 5 followed by one at row 2
                        // triggers this.
                        if (mergeIndex != 0 && previousMerge.CompareTo(merged) > 0)
                        {
                            mergesUnsorted = true;
                        }
                        dimensions.Add(merged);
                        previousMerge = merged;
                    }
                    break;
                }
                case 236:
                {
                    // Drawing records are appended to the shape data only while objects are being
                    // read.
                    if (reader.RecordType() != RecordPart.Drawing)
                    {
                        break;
                    }
                    if (!workbookSet.ReadObjects)
                    {
                        break;
                    }
                    DrawingShapes.ShapeImpl.ShapeList2.ShapeLinker.AppendDrawing(GetShapes(), reader.RecordData());
                    break;
                }
                case 237:
                {
                    if (reader.RecordType() != (RecordPart)237)
                    {
                        break;
                    }
                    if (!workbookSet.ReadObjects)
                    {
                        break;
                    }
                    // Eight bytes are skipped, then the shape count is read, then eight more bytes
                    // are skipped before the list of shape IDs.
                    reader.Skip(8);
                    int shapeCount = reader.ReadInt32();
                    reader.Skip(8);
                    DrawingShapes.ShapeImpl.ShapeList2 shapes = GetShapes();
                    for (int i = 0; i < shapeCount; i++)
                    {
                        int shapeId = reader.ReadInt32();
                        // IDs that match no loaded shape are dropped. The list is created only
                        // when the first match appears, so it stays null if nothing matches.
                        DrawingShapes.ShapeImpl shape = shapes.FindById(shapeId);
                        if (shape != null)
                        {
                            if (selectedShapes == null)
                            {
                                selectedShapes = new List<DrawingShapes.ShapeImpl>();
                            }
                            selectedShapes.Add(shape);
                        }
                    }
                    break;
                }
                case 253:
                {
                    if (reader.RecordType() != RecordPart.LabelSst)
                    {
                        break;
                    }
                    reader.RequireLength(10);
                    reader.ReadCellHeader(0);
                    if (!ChangeTracker.IsValidCell(reader.Row(), reader.Column()))
                    {
                        reader.ReportInvalidRecord();
                    }
                    // The index into the shared string table sits at offset 6. The text is written
                    // straight into the column block for that cell.
                    uint sharedStringIndex = reader.ReadUInt32At(6);
                    GetColumnBlocks(reader.Column())[reader.Column()].SetText(reader.Row(), reader.SharedString((int)sharedStringIndex), true);
                    break;
                }
                default:
                    break;
            }
        }
        // Sorting happens once here, and only when some merge arrived out of order.
        if (mergesUnsorted)
        {
            dimensions.Sort2();
        }
        // The calc settings are installed again after CompleteLoad, so values read from this
        // sheet's records are in place.
        CompleteLoad();
        if (calcSettings != null)
        {
            workbookSet.SetCalcSettings(calcSettings);
        }
        // Printer settings data that is exactly 8224 bytes long is discarded.
        if (pageLayout != null && pageLayout.PrinterSettingsData != null && pageLayout.PrinterSettingsData.Length == 8224)
        {
            pageLayout.PrinterSettingsData = null;
        }
        // When both split positions are 0, the pane flags are masked with 65527, which clears only
        // the bit with value 8.
        if ((sheetData.Split.HorizontalPosition | sheetData.Split.VerticalPosition) == 0)
        {
            sheetData.PaneFlags &= (ChartListener.SheetOptions)65527;
        }
        // Each width entry whose value differs from the default has its column span updated in the
        // flag table. The mask 65503 is every 16-bit bit except 32, and it is passed with the
        // value 32.
        for (int i = 0; i < cellContents.Count(); i++)
        {
            CellFlagTable.CalcChainEntry entry = cellContents.Entries()[i];
            if (entry.Value() != cellContents.DefaultValue())
            {
                cellFlags.UpdateRange(entry.Start(), entry.End(), 65503, 32);
            }
        }
        // Loading is marked finished only after every post-loop step has run.
        IsLoading = false;
    }
}
