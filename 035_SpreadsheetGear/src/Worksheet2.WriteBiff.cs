/*
 * Writes one worksheet as a sequence of binary records through a BiffWriter. Chart sheets hand off
 * to their chart. Other sheets write, in a fixed order, calculation and page settings, protection,
 * column info and dimensions, then make a row-by-row pass that emits a Row record and the cell
 * records for that row, then drawings, window, pane, selection and trailing records. A per-column
 * RowEntry array, capped at 256 columns, carries state across rows: a cursor hint for fast cell
 * lookup, and the bounds and anchor of any shared-formula rectangle covering the column.
 * FindSharedRange grows such a rectangle and records it there, so later cells in it write only a
 * reference to its anchor.
 */
using System;
using System.Xml;

internal partial class Worksheet2
{
    /// <summary>
    /// Emits every record for the sheet in the order the calls below appear. Record order is
    /// carried only by call order, so moving a block moves its records in the output.
    /// </summary>
    internal void WriteBiff(BiffWriter writer)
    {
        // Runs before the chart check, so chart sheets are prepared too.
        this.PrepareSave();
        // One state slot per column, at most 256. Columns past that limit are never read as
        // values. They only reach the blank-style path further down. Shared-formula column bounds
        // are also written as single bytes.
        RowEntry[] sharedState = new RowEntry[Math.Min(columns.Length, 256)];
        for (int index = 0; index < sharedState.Length; index++)
        {
            // A value of -1 means no shared range covers the column. The first formula met in any
            // row (row ≥ 0) then passes the "SharedLastRow < row" test and may start a new range.
            sharedState[index].SharedLastRow = -1;
        }
        // Chart sheets write only the chart's records and skip everything below.
        if (this.Type == SpreadsheetGear.SheetType.Chart)
        {
            this.GetChart().WriteBiff(writer, false);
            return;
        }
        // The same writer object is used through BiffSink for its Write and WriteRaw overloads of
        // booleans, doubles and raw words.
        BiffSink sink = (BiffSink)writer;
        CellContext.CalculationSettings calcSettings = workbookSet.GetCalculationSettings();
        ChartListener windowInfo = sheetData;
        PageLayout pageSetup = this.GetPageLayout();
        EvalContext encoder = GetEvalContext();

        // Each calculation setting gets its own record holding one value, taken from the workbook
        // set's settings.
        writer.BeginRecord(RecordPart.CalcMode);
        writer.WriteUInt16((short)calcSettings.CalculationMode);
        writer.EndRecord();
        writer.BeginRecord(RecordPart.CalcCount);
        writer.WriteUInt16(calcSettings.MaxIterations());
        writer.EndRecord();
        writer.BeginRecord(RecordPart.RefMode);
        writer.WriteUInt16((short)calcSettings.ReferenceMode);
        writer.EndRecord();
        writer.BeginRecord(RecordPart.Iteration);
        sink.Write(calcSettings.Iteration);
        writer.EndRecord();
        writer.BeginRecord(RecordPart.Delta);
        // MaxChange goes through WriteRaw, unlike the Write overloads used for the neighbouring
        // boolean settings.
        sink.WriteRaw(calcSettings.MaxChange);
        writer.EndRecord();
        writer.BeginRecord(RecordPart.SaveRecalc);
        sink.Write(calcSettings.SaveRecalc);
        writer.EndRecord();
        // Print-headings, print-gridlines and grid-set flags all come from the sheet's page
        // layout.
        writer.BeginRecord(RecordPart.PrintHeaders);
        sink.Write(pageSetup.PrintHeadings);
        writer.EndRecord();
        writer.BeginRecord(RecordPart.PrintGridlines);
        sink.Write(pageSetup.PrintGridlines);
        writer.EndRecord();
        writer.BeginRecord(RecordPart.GridSet);
        sink.Write(pageSetup.GridSet);
        writer.EndRecord();
        // The body of the Guts record is filled entirely by displayOptions.
        writer.BeginRecord(RecordPart.Guts);
        displayOptions.WriteGuts(writer);
        writer.EndRecord();

        // Each default row flag maps to one option bit: Frozen 1, Selected 2, Hidden2 4, Locked2
        // 8. Frozen plus Hidden2, for example, gives 5. The default height from cellComments
        // follows the option word.
        writer.BeginRecord(RecordPart.DefaultRowHeight);
        int options = 0;
        // Only the low 16 bits of the default row-format value are read as CellFlags.
        CellFlags flags = (CellFlags)(ushort)cellFormats.DefaultValue();
        if ((flags & CellFlags.Frozen) != 0)
        {
            options = 1;
        }
        if ((flags & CellFlags.Selected) != 0)
        {
            options |= 2;
        }
        if ((flags & CellFlags.Hidden2) != 0)
        {
            options |= 4;
        }
        if ((flags & CellFlags.Locked2) != 0)
        {
            options |= 8;
        }
        writer.WriteUInt16(options);
        writer.WriteUInt16(cellComments.DefaultValue());
        writer.EndRecord();

        // isFrozen assigns rather than ORs, so it must stay the first bit set. Each later option
        // ORs in its own bit. For example, showZeros with FitToPage and nothing else gives 32768 |
        // 256 = 33024.
        writer.BeginRecord(RecordPart.WsBool);
        options = isFrozen ? 16384 : 0;
        if (showZeros)
        {
            options |= 32768;
        }
        if (isTabSelected)
        {
            options |= 1;
        }
        if (displayOptions.ApplyStyles)
        {
            options |= 32;
        }
        if (displayOptions.SummaryBelow)
        {
            options |= 64;
        }
        if (displayOptions.SummaryRight)
        {
            options |= 128;
        }
        if (pageSetup.FitToPage)
        {
            options |= 256;
        }
        if (windowInfo.ShowOutlineSymbols())
        {
            options |= 1024;
        }
        writer.WriteUInt16(options);
        writer.EndRecord();

        // Range and pane records are written by their owning objects before the header and footer.
        rangeShifter.WriteRecords(writer);
        paneView.WriteRecords(writer);

        // FormatHeader fills the writer's shared scratch text. The Header record is always
        // written, with an empty body when the text is empty.
        pageSetup.FormatHeader(ref writer.scratchText);
        writer.BeginRecord(RecordPart.Header);
        if (writer.scratchText.Count() != 0)
        {
            writer.WriteString(ref writer.scratchText);
        }
        writer.EndRecord();
        // The same scratch buffer is reused here, so the header text must already be written
        // before FormatFooter replaces it.
        pageSetup.FormatFooter(ref writer.scratchText);
        writer.BeginRecord(RecordPart.Footer);
        if (writer.scratchText.Count() != 0)
        {
            writer.WriteString(ref writer.scratchText);
        }
        writer.EndRecord();

        // Centring flags and the four margins come from the page layout, one record each.
        writer.BeginRecord(RecordPart.HCenter);
        sink.Write(pageSetup.CenterHorizontally);
        writer.EndRecord();
        writer.BeginRecord(RecordPart.VCenter);
        sink.Write(pageSetup.CenterVertically);
        writer.EndRecord();
        writer.BeginRecord(RecordPart.LeftMargin);
        sink.Write(pageSetup.LeftMargin);
        writer.EndRecord();
        writer.BeginRecord(RecordPart.RightMargin);
        sink.Write(pageSetup.RightMargin);
        writer.EndRecord();
        writer.BeginRecord(RecordPart.TopMargin);
        sink.Write(pageSetup.TopMargin);
        writer.EndRecord();
        writer.BeginRecord(RecordPart.BottomMargin);
        sink.Write(pageSetup.BottomMargin);
        writer.EndRecord();
        // A Pls record exists only when the layout holds printer-settings bytes. They are copied
        // into it unchanged.
        if (pageSetup.PrinterSettings != null)
        {
            writer.BeginRecord(RecordPart.Pls);
            writer.WriteBytes(pageSetup.PrinterSettings);
            writer.EndRecord();
        }

        // Setup fields are written in a fixed order: paper size, scale, first page number, fit
        // width, fit height, flags, horizontal and vertical resolution, two margins and copies.
        writer.BeginRecord(RecordPart.Setup);
        writer.WriteUInt16((ushort)pageSetup.SheetPaperSize);
        writer.WriteUInt16(pageSetup.Scale);
        writer.WriteUInt16(pageSetup.FirstPageNumber);
        writer.WriteUInt16((int)pageSetup.FitToWidth);
        writer.WriteUInt16((int)pageSetup.FitToHeight);
        writer.WriteUInt16((int)pageSetup.SetupFlags);
        writer.WriteUInt16((int)pageSetup.HorizontalDpi);
        writer.WriteUInt16((int)pageSetup.VerticalDpi);
        sink.Write(pageSetup.Margin);
        sink.Write(pageSetup.FooterMargin);
        writer.WriteUInt16((int)pageSetup.Copies);
        writer.EndRecord();

        // All three protection records appear only when hasOverlay is true, and each carries that
        // same flag.
        if (hasOverlay)
        {
            writer.BeginRecord(RecordPart.Protect);
            sink.Write(hasOverlay);
            writer.EndRecord();
            writer.BeginRecord(RecordPart.ScenProtect);
            sink.Write(hasOverlay);
            writer.EndRecord();
            writer.BeginRecord(RecordPart.ObjProtect);
            sink.Write(hasOverlay);
            writer.EndRecord();
        }
        // A Password record is written only for a protected sheet with a non-zero hash. A zero
        // hash produces no record.
        if (protectionInfo != null && protectionInfo.IsProtected())
        {
            ushort passwordHash = protectionInfo.PasswordHash();
            if (passwordHash != 0)
            {
                writer.BeginRecord(RecordPart.Password);
                writer.WriteUInt16((int)passwordHash);
                writer.EndRecord();
            }
        }

        // The default column width is always written as 8, whatever the sheet holds.
        writer.BeginRecord(RecordPart.DefColWidth);
        writer.WriteUInt16(8);
        writer.EndRecord();
        // Passing a null XmlWriter selects the binary form of the column info output.
        this.WriteColumnInfo((XmlWriter)null, writer);
        // Records from changeTracker follow the column info only when a tracker exists.
        if (changeTracker != null)
        {
            changeTracker.Write(writer);
        }

        // Bounds come from selectionRange, replaced by a default AreaRef when invalid.
        // rangeClipped is raised only when that replacement changed the range.
        writer.BeginRecord(RecordPart.Dimensions);
        AreaRef dimension = selectionRange;
        if (!dimension.IsValid())
        {
            dimension = default(AreaRef);
        }
        if (!dimension.SameAs(ref selectionRange))
        {
            writer.rangeClipped = true;
        }
        // The used range only sets the first row at which the row pass looks for cells. An invalid
        // range falls back to the default AreaRef.
        AreaRef used = usedRange;
        if (!used.IsValid())
        {
            used = default(AreaRef);
        }
        // Last row and last column are written exclusive. Rows 0 to 9 and columns 2 to 4 are
        // written as 0, 10, 2 and 5, followed by a zero word.
        writer.WriteInt32(dimension.FirstRow());
        writer.WriteInt32(dimension.LastRow() + 1);
        writer.WriteInt16(dimension.FirstColumn());
        writer.WriteInt16(dimension.LastColumn() + 1);
        writer.WriteInt16(0);
        writer.EndRecord();

        BiffSink.RkValue rk = default(BiffSink.RkValue);
        BiffSink.RkValue nextRk = default(BiffSink.RkValue);
        // The mask 65279 clears the 256 bit of the default row format. Each row's format gets the
        // same mask below, so the comparison ignores that bit on both sides.
        CellFlags defaultFlags = (CellFlags)(ushort)(cellFormats.DefaultValue() & 65279);
        int dimFirstColumn = dimension.FirstColumn();
        int dimLastColumn = dimension.LastColumn();
        CellBlock.Cursor cursor = default(CellBlock.Cursor);
        CellBlock.CellCursor cellCursor = CellBlock.CellCursor.EmptyCursor();
        // nextBlockRow and nextMaskRow are the rows at which the row extent and the blank mask
        // must be refreshed. Both start at the first used row.
        int nextBlockRow = used.FirstRow();
        int nextMaskRow = nextBlockRow;
        // The first column is greater than the last, so the span is empty. Rows before the first
        // refresh therefore write no cells.
        int rowFirstColumn = 1;
        int rowLastColumn = 0;
        BitMask blankMask = default(BitMask);
        // The blank mask starts cleared. UpdateBlankMask refills it whenever the scan reaches
        // nextMaskRow.
        blankMask.Initialize(false, 16383);

        // Rows are scanned up to 65536 because row indexes are written as 16-bit words. The skip
        // below can jump several rows at once.
        for (int row = 0; row < 65536; row++)
        {
            if (row >= nextBlockRow)
            {
                // GetRowExtent refreshes this row's column span and moves nextBlockRow to the next
                // row where the span must be recomputed.
                this.GetRowExtent(ref dimFirstColumn, ref dimLastColumn, ref nextBlockRow, ref rowFirstColumn, ref rowLastColumn, row);
            }
            if (row >= nextMaskRow)
            {
                this.UpdateBlankMask(dimFirstColumn, dimLastColumn, ref nextMaskRow, ref blankMask, row);
            }
            int col = rowFirstColumn;
            int lastCol = rowLastColumn;
            int height = cellComments.GetValue(row);
            flags = (CellFlags)(ushort)(cellFormats.GetValue(row) & 65279);
            CellEditor rowStyle = rowStyles.GetStyle(row);
            if (rowStyle != null)
            {
                // A row style is dropped when its XF index is above 4095. It is also dropped when
                // the row has no cells and the style is just the column default, while a column
                // default exists.
                if (rowStyle.XfIndex() > 4095 || col > lastCol && ReferenceEquals(rowStyle, columnStyles.DefaultValue()) && columnStyles.HasDefault())
                {
                    rowStyle = null;
                }
            }
            // A row is written only when it has cells, has the Frozen flag with a non-default
            // height, has flags differing from the masked default, or has a row style. Otherwise
            // the scan jumps to one row before the nearest change in the extent or the three row
            // maps, and the loop increment lands on that change. With nextBlockRow 500 and the
            // earliest map change at 120, row becomes 119 and the next pass handles 120.
            if (!(col <= lastCol || (flags & CellFlags.Frozen) != 0 && height != cellComments.DefaultValue() || flags != defaultFlags || rowStyle != null))
            {
                row = ArrayCopy.Min(nextBlockRow, rowStyles.NextChange(row), cellFormats.NextChange(row), cellComments.NextChange(row)) - 1;
                continue;
            }

            // The Row record holds the row, the first column and the exclusive last column (0 and
            // 0 when the row has no cells), the height, four zero bytes, an option word and an XF
            // word.
            writer.BeginRecord(RecordPart.Row);
            writer.WriteUInt16(row);
            if (col <= lastCol)
            {
                writer.WriteUInt16(col);
                writer.WriteUInt16(lastCol + 1);
            }
            else
            {
                writer.WriteUInt16(0);
                writer.WriteUInt16(0);
            }
            writer.WriteUInt16(height);
            writer.WriteInt32(0);
            // The low three flag bits pass through and 256 is always set. Wrapped, Selected,
            // Frozen and a row style add 16, 32, 64 and 128. Low bits of 2 plus Wrapped give 2 |
            // 256 | 16 = 274.
            options = ((ushort)flags & 7) | 256;
            if ((flags & CellFlags.Wrapped) != 0)
            {
                options |= 16;
            }
            if ((flags & CellFlags.Selected) != 0)
            {
                options |= 32;
            }
            if ((flags & CellFlags.Frozen) != 0)
            {
                options |= 64;
            }
            if (rowStyle != null)
            {
                options |= 128;
            }
            writer.WriteUInt16(options);
            // The XF word holds the row style's index, or 15 when there is none. Hidden2 adds 4096
            // and Locked2 adds 8192.
            options = rowStyle != null ? rowStyle.XfIndex() : 15;
            if ((flags & CellFlags.Hidden2) != 0)
            {
                options |= 4096;
            }
            if ((flags & CellFlags.Locked2) != 0)
            {
                options |= 8192;
            }
            writer.WriteUInt16(options);
            writer.EndRecord();

            // The style is reused by each cell branch. Value cells set it from GetCellStyle, and
            // the blank path sets it from GetBlankStyle.
            CellEditor style = null;
            // The MulRk and MulBlank branches advance col themselves. The loop's increment then
            // resumes just after the last cell they wrote.
            for (; col <= lastCol; col++)
            {
                if (col < sharedState.Length)
                {
                    CellBlock column = columns[col];
                    // LocateIn starts from the column's stored hint and updates it, so the next
                    // row in the same column resumes near the block found here.
                    cursor.LocateIn(column, ref sharedState[col].CursorHint, row);
                    // Cells of kind Codes are not written as values. They drop to the blank-style
                    // path below.
                    if (cursor.Kind != CellBlock.CellKind.Codes)
                    {
                        style = GetCellStyle(row, col);
                        // The writer's shared cellValue receives the current cell's value through
                        // VisitCell. The Rk, LabelSst and BoolErr branches read it back from
                        // writer.cellValue.
                        Calc.ReadOptions result = writer.cellValue;
                        column.blocks.items[cursor.BlockIndex].VisitCell(column, row, (Calc.IResultSink)result, false);
                        if (cursor.Kind == CellBlock.CellKind.Formulas)
                        {
                            // A Formula record holds row, column and XF, then an 8-byte
                            // cached-result slot, an option word, four zero bytes, and finally
                            // either tokens or a 5-byte reference.
                            cellCursor.AttachSpan(column, ref cursor);
                            writer.BeginRecord(RecordPart.Formula);
                            writer.WriteUInt16(row);
                            writer.WriteUInt16(col);
                            writer.WriteXf(style);
                            bool writeString = false;
                            // The slot depends on the value kind. Text2 writes the numeric value
                            // as a double and Empty2 writes eight zeros. Error2 writes six zeros
                            // and 65535, and also asks for a String record after the formula.
                            // Boolean writes 3 and padding. Number2 writes 1 and a lock byte. Any
                            // other kind writes 2 and the error byte. Every kind except Text2 and
                            // Empty2 ends with 65535.
                            switch (cellCursor.CellKind())
                            {
                                case CellValueKind.Text2:
                                    sink.Write(cellCursor.NumericValue());
                                    break;
                                case CellValueKind.Empty2:
                                    writer.WriteZeros(8);
                                    break;
                                case CellValueKind.Error2:
                                    writer.WriteZeros(6);
                                    writer.WriteUInt16(65535);
                                    writeString = true;
                                    break;
                                case CellValueKind.Boolean:
                                    writer.WriteByte(3);
                                    writer.WriteZeros(5);
                                    writer.WriteUInt16(65535);
                                    break;
                                case CellValueKind.Number2:
                                    writer.WriteUInt16(1);
                                    writer.WriteByte(cellCursor.IsLocked() ? 1 : 0);
                                    writer.WriteZeros(3);
                                    writer.WriteUInt16(65535);
                                    break;
                                default:
                                    writer.WriteUInt16(2);
                                    writer.WriteByte(ErrorToByte(cellCursor.ErrorValue()));
                                    writer.WriteZeros(3);
                                    writer.WriteUInt16(65535);
                                    break;
                            }

                            // The option word gets bit 1 when the formula or its table always
                            // calculates, and bit 2 when HasStyleAt is true. Shared cells add bit
                            // 8 further down.
                            int formulaFlags = 0;
                            Calc.EvalResult formula = cellCursor.Style();
                            if (formula.AlwaysCalculate() | cellCursor.GetTable().AlwaysCalculate())
                            {
                                formulaFlags = 1;
                            }
                            if (cellCursor.HasStyleAt())
                            {
                                formulaFlags |= 2;
                            }
                            Calc.EvalResult.EntryKind entryKind = formula.GetEntryKind();
                            // Single-cell formulas take the shared or unshared path. Multi-cell
                            // entries, meaning array or data-table formulas, take the else branch.
                            if (!Calc.EvalResult.IsMultiCell(entryKind))
                            {
                                Calc.FormulaEvaluator.EvalResult tokens, extra;
                                // When SharedLastRow is below this row, no earlier shared range
                                // covers the cell, so a new range may start here. Otherwise the
                                // cell lies inside a range already written, and only its anchor
                                // reference is stored.
                                if (sharedState[col].SharedLastRow < row)
                                {
                                    int sharedLastRow, sharedLastColumn;
                                    // Sharing is tried unless the formula refuses it at this cell,
                                    // or the workbook forces unshared formulas for a volatile
                                    // result. The search allows rows up to 65535, needs at least 6
                                    // cells and keeps under 255.
                                    if (!formula.CannotShare(row, col) && !(workbook.forceUnsharedFormulas & result.IsVolatile()) && this.FindSharedRange(cellCursor, row, col, 65535, out sharedLastRow, out sharedLastColumn, sharedState, row, 6, 255))
                                    {
                                        // The last column is clamped to 255 because the
                                        // SharedFormula record stores it as one byte.
                                        if (sharedLastColumn > 255)
                                        {
                                            sharedLastColumn = 255;
                                        }
                                        // The anchor's own Formula record carries flag 8 and a
                                        // 5-byte reference to itself. It is closed here and the
                                        // SharedFormula record follows. Rows 10 to 12 by columns 3
                                        // to 4 give a cell count of 3 × 2 = 6.
                                        writer.WriteUInt16(formulaFlags | 8);
                                        writer.WriteZeros(4);
                                        writer.WriteUInt16(5);
                                        writer.WriteByte(1);
                                        writer.WriteUInt16(row);
                                        writer.WriteUInt16(col);
                                        writer.EndRecord();
                                        writer.BeginRecord(RecordPart.SharedFormula);
                                        writer.WriteUInt16(row);
                                        writer.WriteUInt16(sharedLastRow);
                                        writer.WriteByte(col);
                                        writer.WriteByte(sharedLastColumn);
                                        writer.WriteZeros(1);
                                        int cellCount = (sharedLastRow - row + 1) * (sharedLastColumn - col + 1);
                                        writer.WriteByte(cellCount);
                                        // Passing true encodes the shared form of the formula.
                                        // Extra data is appended after the tokens only when it is
                                        // not empty.
                                        encoder.Encode(cellCursor, true, out tokens, out extra);
                                        writer.WriteUInt16(tokens.Length());
                                        writer.WriteBytes(tokens.Data(), 0, tokens.Length());
                                        if (extra.Length() != 0)
                                        {
                                            writer.WriteBytes(extra.Data(), 0, extra.Length());
                                        }
                                    }
                                    else
                                    {
                                        // An unshared formula writes its own tokens, encoded with
                                        // false, right after the option word and padding.
                                        writer.WriteUInt16(formulaFlags);
                                        writer.WriteZeros(4);
                                        encoder.Encode(cellCursor, false, out tokens, out extra);
                                        writer.WriteUInt16(tokens.Length());
                                        writer.WriteBytes(tokens.Data(), 0, tokens.Length());
                                        if (extra.Length() != 0)
                                        {
                                            writer.WriteBytes(extra.Data(), 0, extra.Length());
                                        }
                                    }
                                }
                                else
                                {
                                    // The anchor row and column stored by FindSharedRange are
                                    // written here. The cells below the anchor then refer back to
                                    // the tokens written with it.
                                    writer.WriteUInt16(formulaFlags | 8);
                                    writer.WriteZeros(4);
                                    writer.WriteUInt16(5);
                                    writer.WriteByte(1);
                                    writer.WriteUInt16(sharedState[col].SharedFirstRow);
                                    writer.WriteUInt16((int)sharedState[col].SharedFirstColumn);
                                }
                            }
                            else
                            {
                                // When OffsetByOne is set, the area's first row and column are
                                // each moved up by one before writing. The Array bit chooses
                                // reference byte 1, otherwise 2 is written.
                                bool offsetByOne = (entryKind & Calc.EvalResult.EntryKind.OffsetByOne) != 0;
                                bool isArray = (entryKind & Calc.EvalResult.EntryKind.Array) != 0;
                                writer.WriteUInt16(formulaFlags);
                                writer.WriteZeros(4);
                                AreaRef area = formula.GetArea();
                                if (area.IsDefined())
                                {
                                    if (offsetByOne)
                                    {
                                        int first = area.FirstRow();
                                        area.SetFirstRow(first + 1);
                                        first = area.FirstColumn();
                                        area.SetFirstColumn(first + 1);
                                    }
                                    writer.WriteUInt16(5);
                                    writer.WriteByte(isArray ? 1 : 2);
                                    writer.WriteUInt16(area.FirstRow());
                                    writer.WriteUInt16(area.FirstColumn());
                                    // Only the anchor cell, whose position matches the area's
                                    // first row and first column, closes its Formula record and
                                    // adds an Array or Table record. The other cells of the area
                                    // keep only the reference.
                                    if (cellCursor.Position() == area.FirstRow() && cellCursor.Width() == area.FirstColumn())
                                    {
                                        writer.EndRecord();
                                        if (isArray)
                                        {
                                            writer.BeginRecord(RecordPart.Array);
                                            writer.WriteUInt16(area.FirstRow());
                                            writer.WriteUInt16(area.LastRow());
                                            writer.WriteByte(area.FirstColumn());
                                            writer.WriteByte(area.LastColumn());
                                            // Array flags use bit 1 for always-calculate and bit 2
                                            // for HasFlagAt. The tokens follow four zero bytes.
                                            int arrayFlags = 0;
                                            if (formula.AlwaysCalculate())
                                            {
                                                arrayFlags = 1;
                                            }
                                            if (cellCursor.HasFlagAt())
                                            {
                                                arrayFlags |= 2;
                                            }
                                            writer.WriteUInt16(arrayFlags);
                                            writer.WriteZeros(4);
                                            Calc.FormulaEvaluator.EvalResult arrayTokens, arrayExtra;
                                            encoder.Encode(cellCursor, false, out arrayTokens, out arrayExtra);
                                            writer.WriteUInt16(arrayTokens.Length());
                                            writer.WriteBytes(arrayTokens.Data(), 0, arrayTokens.Length());
                                            if (arrayExtra.Length() != 0)
                                            {
                                                writer.WriteBytes(arrayExtra.Data(), 0, arrayExtra.Length());
                                            }
                                        }
                                        else
                                        {
                                            writer.BeginRecord(RecordPart.Table);
                                            writer.WriteUInt16(area.FirstRow());
                                            writer.WriteUInt16(area.LastRow());
                                            writer.WriteByte(area.FirstColumn());
                                            writer.WriteByte(area.LastColumn());
                                            // Table flags: 1 for always-calculate, 2 for
                                            // HasStyleAt, 12 for two inputs or 4 for a row input
                                            // only, and 16 or 32 when the first or second input is
                                            // deleted. A two-input table with its second input
                                            // deleted and no other bits gives 12 | 32 = 44.
                                            Calc.DataTableFormula table = (Calc.DataTableFormula)(object)formula;
                                            CellReference input = table.RowInput();
                                            int tableFlags = 0;
                                            if (formula.AlwaysCalculate())
                                            {
                                                tableFlags = 1;
                                            }
                                            if (cellCursor.HasStyleAt())
                                            {
                                                tableFlags |= 2;
                                            }
                                            if (table.IsTwoInput())
                                            {
                                                tableFlags |= 12;
                                            }
                                            else if (table.IsRowInput())
                                            {
                                                tableFlags |= 4;
                                            }
                                            if (table.firstInputDeleted)
                                            {
                                                tableFlags |= 16;
                                            }
                                            if (table.secondInputDeleted)
                                            {
                                                tableFlags |= 32;
                                            }
                                            writer.WriteUInt16(tableFlags);
                                            // A deleted input is written as 65535, 65535 in place
                                            // of its row and column, so the record length stays
                                            // the same.
                                            if (!table.firstInputDeleted)
                                            {
                                                writer.WriteUInt16(input.GetRow());
                                                writer.WriteUInt16(input.GetColumn());
                                            }
                                            else
                                            {
                                                writer.WriteUInt16(65535);
                                                writer.WriteUInt16(65535);
                                            }
                                            input = table.ColumnInput();
                                            if (!table.secondInputDeleted)
                                            {
                                                writer.WriteUInt16(input.GetRow());
                                                writer.WriteUInt16(input.GetColumn());
                                            }
                                            else
                                            {
                                                writer.WriteUInt16(65535);
                                                writer.WriteUInt16(65535);
                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    // With no defined area, the token stream is 2 bytes long: 28,
                                    // then the N/A error code.
                                    writer.WriteUInt16(2);
                                    writer.WriteByte(28);
                                    writer.WriteByte(ErrorToByte(SpreadsheetGear.ValueError.NA));
                                }
                            }
                            // For Error2 results the Formula record is closed here and a String
                            // record carrying the cell text follows. The shared EndRecord below
                            // then closes it.
                            if (writeString)
                            {
                                writer.EndRecord();
                                writer.BeginRecord(RecordPart.String);
                                SparseMap text;
                                cellCursor.ReadText(out text);
                                writer.WriteLongString(ref text);
                            }
                        }
                        else
                        {
                            switch (result.GetMatchKind())
                            {
                                case Calc.MatchKind.Number:
                                    // A value that rk cannot encode gets a Number record, written
                                    // through sink.Write(ref rk).
                                    if (!rk.TryEncode(result.NumberValue()))
                                    {
                                        writer.BeginRecord(RecordPart.Number);
                                        writer.WriteUInt16(row);
                                        writer.WriteUInt16(col);
                                        writer.WriteXf(style);
                                        sink.Write(ref rk);
                                        break;
                                    }
                                    // The code looks one column ahead, staying within lastCol and
                                    // the 256-column cap. A run starts only if that column is also
                                    // a number that nextRk can encode. With no match, a single Rk
                                    // record is written.
                                    bool hasNext = false;
                                    if (col < lastCol && col + 1 < sharedState.Length)
                                    {
                                        // The look-ahead moves the shared column and cursor. The
                                        // current cell is already held in rk and style, so nothing
                                        // is lost.
                                        column = columns[col + 1];
                                        cursor.LocateIn(column, ref sharedState[col + 1].CursorHint, row);
                                        hasNext = cursor.Kind == CellBlock.CellKind.Numbers && nextRk.TryEncode(column.doubleValues.items[cursor.Offset]);
                                    }
                                    if (!hasNext)
                                    {
                                        writer.BeginRecord(RecordPart.Rk);
                                        writer.WriteUInt16(row);
                                        writer.WriteUInt16(col);
                                        writer.WriteXf(style);
                                        sink.WriteRaw(ref rk);
                                        break;
                                    }
                                    // A MulRk record holds row and first column, then one XF and
                                    // value pair per cell, then the last column. Numbers in
                                    // columns 2 to 4 give three pairs and a trailing 4. The loop
                                    // increment then continues at 5.
                                    writer.BeginRecord(RecordPart.MulRk);
                                    writer.WriteUInt16(row);
                                    writer.WriteUInt16(col);
                                    writer.WriteXf(style);
                                    sink.WriteRaw(ref rk);
                                    while (hasNext)
                                    {
                                        col++;
                                        rk = nextRk;
                                        style = GetCellStyle(row, col);
                                        hasNext = false;
                                        if (col < lastCol && col + 1 < sharedState.Length)
                                        {
                                            column = columns[col + 1];
                                            cursor.LocateIn(column, ref sharedState[col + 1].CursorHint, row);
                                            hasNext = cursor.Kind == CellBlock.CellKind.Numbers && nextRk.TryEncode(column.doubleValues.items[cursor.Offset]);
                                        }
                                        writer.WriteXf(style);
                                        sink.WriteRaw(ref rk);
                                    }
                                    writer.WriteUInt16(col);
                                    break;
                                // The stored integer of a text cell goes to AddSharedString, and
                                // the returned index is written as a raw word.
                                case Calc.MatchKind.Text:
                                    writer.BeginRecord(RecordPart.LabelSst);
                                    writer.WriteUInt16(row);
                                    writer.WriteUInt16(col);
                                    writer.WriteXf(style);
                                    sink.WriteRaw((uint)writer.AddSharedString(column.intValues.items[cursor.Offset]));
                                    break;
                                default:
                                    // Booleans write their value byte followed by 0. Errors write
                                    // the error byte followed by 1.
                                    writer.BeginRecord(RecordPart.BoolErr);
                                    writer.WriteUInt16(row);
                                    writer.WriteUInt16(col);
                                    writer.WriteXf(style);
                                    if (writer.cellValue.IsBoolean())
                                    {
                                        writer.WriteByte(writer.cellValue.BooleanValue() ? 1 : 0);
                                        writer.WriteByte(0);
                                    }
                                    else
                                    {
                                        writer.WriteByte(ErrorToByte(writer.cellValue.ErrorValue()));
                                        writer.WriteByte(1);
                                    }
                                    break;
                            }
                        }
                        // This single EndRecord closes whichever record the value or formula
                        // branches left open, including a trailing String record.
                        writer.EndRecord();
                        continue;
                    }
                }

                // Cells with no value, cells past column 255 and Codes cells arrive here.
                // GetBlankStyle returns either a style and the end of its span, or null with
                // spanEnd set to the column to skip to.
                int spanEnd;
                if ((style = this.GetBlankStyle(row, col, out spanEnd, ref blankMask)) != null)
                {
                    // The span is clamped to the row's last column so the record never goes past
                    // the row extent.
                    if (lastCol < spanEnd)
                    {
                        spanEnd = lastCol;
                    }
                    CellEditor nextStyle = null;
                    int nextSpanEnd;
                    // MulBlank is used when the span covers more than one cell, or when the next
                    // column is empty but has its own blank style. Otherwise one Blank record is
                    // written.
                    if (spanEnd < lastCol && !this.HasCellAt(row, spanEnd + 1) && (nextStyle = this.GetNextBlankStyle(row, spanEnd + 1, out nextSpanEnd)) != null || col < spanEnd)
                    {
                        writer.BeginRecord(RecordPart.MulBlank);
                        writer.WriteUInt16(row);
                        writer.WriteUInt16(col);
                        // One XF is written per column up to spanEnd. Further empty, styled
                        // columns are then appended until a cell, the end of the row or a column
                        // with no style stops the run.
                        for (; col <= spanEnd; col++)
                        {
                            writer.WriteXf(style);
                        }
                        while (nextStyle != null)
                        {
                            writer.WriteXf(nextStyle);
                            col++;
                            if (col > lastCol || this.HasCellAt(row, col))
                            {
                                break;
                            }
                            nextStyle = this.GetNextBlankStyle(row, col, out nextSpanEnd);
                        }
                        // col is stepped back to the last column written, which is recorded as the
                        // record's end. Example: col 5 and spanEnd 7, column 8 blank with a style,
                        // and a cell at 9. XFs are written for 5 to 8, col reaches 9 and then
                        // drops to 8.
                        col--;
                        writer.WriteUInt16(col);
                    }
                    else
                    {
                        writer.BeginRecord(RecordPart.Blank);
                        writer.WriteUInt16(row);
                        writer.WriteUInt16(col);
                        writer.WriteXf(style);
                    }
                    writer.EndRecord();
                }
                else
                {
                    // With no style, col jumps to spanEnd, and the loop increment moves past the
                    // skipped columns.
                    col = spanEnd;
                }
            }
        }

        if (drawingShapes != null && drawingShapes.Count != 0)
        {
            // Shapes are serialized through the drawing writer. A selection record follows only
            // when the window lists selected shapes.
            DrawingShapes.ShapeImpl.ShapeCollection.Serializer.Write(drawingShapes, writer.GetDrawingWriter());
            if (windowInfo.selectedShapes != null)
            {
                int selectedCount = windowInfo.selectedShapes.Count;
                writer.BeginRecord(RecordPart.MsoDrawingSelection);
                DrawingShapes.ShapeImpl shape = (DrawingShapes.ShapeImpl)(object)windowInfo.selectedShapes[selectedCount - 1];
                sink.WriteRaw(4044947456u);
                // The length is 12 plus 4 per selected shape, so 3 shapes give 24. The ID of the
                // last selected shape comes before the list of every selected ID.
                writer.WriteInt32(12 + selectedCount * 4);
                writer.WriteInt32(selectedCount);
                writer.WriteZeros(4);
                writer.WriteInt32(shape.MsoID);
                for (int shapeIndex = 0; shapeIndex < selectedCount; shapeIndex++)
                {
                    shape = (DrawingShapes.ShapeImpl)(object)windowInfo.selectedShapes[shapeIndex];
                    writer.WriteInt32(shape.MsoID);
                }
                writer.EndRecord();
            }
        }

        writer.BeginRecord(RecordPart.Window2);
        ChartListener.SheetOptions sheetOptions = windowInfo.options;
        // The active sheet adds ShowWhiteSpace and ShowOutlineSymbols to the stored window
        // options.
        if (workbook.sheetTabs.ActiveIndex() == this.Index)
        {
            sheetOptions |= ChartListener.SheetOptions.ShowWhiteSpace | ChartListener.SheetOptions.ShowOutlineSymbols;
        }
        writer.WriteUInt16((int)(ushort)sheetOptions);
        // Top row and left column are clamped to 65535 and 255. A default grid colour is written
        // as 64.
        writer.WriteUInt16(Math.Min(windowInfo.TopRow(), 65535));
        writer.WriteUInt16(Math.Min(windowInfo.LeftColumn(), 255));
        writer.WriteUInt16(windowInfo.UsesDefaultGridColor() ? 64 : windowInfo.gridlineColor);
        writer.WriteZeros(2);
        writer.WriteUInt16((int)windowInfo.pageBreakZoom);
        writer.WriteUInt16((int)windowInfo.zoom);
        writer.WriteZeros(4);
        writer.EndRecord();
        // An Scl record is written only when zoom is set and not 100. It stores the zoom over 100.
        if (windowInfo.zoom != 0 && windowInfo.zoom != 100)
        {
            writer.BeginRecord(RecordPart.Scl);
            writer.WriteUInt16((int)windowInfo.zoom);
            writer.WriteUInt16(100);
            writer.EndRecord();
        }

        int paneCount = windowInfo.Count;
        // A Pane record is written when the pane count is not 1. Split positions are clamped to
        // 32000.
        if (paneCount != 1)
        {
            writer.BeginRecord(RecordPart.Pane);
            writer.WriteUInt16(Math.Min(32000, windowInfo.split.SplitX));
            writer.WriteUInt16(Math.Min(32000, windowInfo.split.SplitY));
            writer.WriteUInt16(Math.Min(windowInfo.split.TopRow(), 65535));
            writer.WriteUInt16(Math.Min(windowInfo.split.LeftColumn(), 255));
            writer.WriteUInt16((int)windowInfo.activePane.GetPaneType());
            writer.EndRecord();
        }
        // Each pane gets one Selection record: the pane kind byte, the clamped active cell, the
        // offset, the area count and each area.
        for (int paneIndex = 0; paneIndex < paneCount; paneIndex++)
        {
            ChartListener.ChartRef paneKind = windowInfo.GetPaneKind(paneIndex);
            ChartListener.ChartDescriptor pane = windowInfo.GetPane(paneKind);
            writer.BeginRecord(RecordPart.Selection);
            writer.WriteByte((int)paneKind);
            CellRange range = pane.GetActiveRange();
            writer.WriteUInt16(Math.Min(range.Row, 65535));
            writer.WriteUInt16(Math.Min(range.Column, 255));
            writer.WriteUInt16(pane.GetOffset());
            range = pane.GetPaneRange();
            writer.WriteUInt16(range.AreaCount());
            for (int areaIndex = 0; areaIndex < range.AreaCount(); areaIndex++)
            {
                AreaRef area = range.GetArea(areaIndex);
                int firstRow = Math.Min(area.FirstRow(), 65535);
                int lastRow = Math.Min(area.LastRow(), 65535);
                // A full-column area spanning rows 0 to 65535 is written with 16383 as its last
                // row. Other areas keep their clamped rows.
                if (firstRow == 0 && lastRow == 65535)
                {
                    lastRow = 16383;
                }
                writer.WriteUInt16(firstRow);
                writer.WriteUInt16(lastRow);
                writer.WriteByte(Math.Min(area.FirstColumn(), 255));
                writer.WriteByte(Math.Min(area.LastColumn(), 255));
            }
            writer.EndRecord();
        }

        bool zeroWidth = (this.GetSheetFlags() & SheetFlags.ZeroStandardWidth) != 0;
        // StandardWidth is written only when an autofilter exists or the zero-width flag is set.
        // With that flag the value is 0.
        if (hasAutoFilter | zeroWidth)
        {
            writer.BeginRecord(RecordPart.StandardWidth);
            writer.WriteUInt16(zeroWidth ? 0 : cellContents.DefaultValue());
            writer.EndRecord();
        }
        // Dimension, hyperlink, merge and chart object records are each written by their owners.
        // The CodeName string appears only when extraRecords is not empty, and the extensions come
        // last.
        dimensions.Write(writer);
        hyperlinks.WriteRecords(writer);
        mergeAreas.WriteRecords(writer);
        chartObjects.WriteRecords(writer);
        if (extraRecords.Count() != 0)
        {
            writer.BeginRecord(RecordPart.CodeName);
            writer.WriteString(ref extraRecords);
            writer.EndRecord();
        }
        this.WriteExtensions(writer);
    }

    /// <summary>
    /// Writes a SheetExt record only when the extension list is neither empty nor automatic. The
    /// record is a fixed 2146 header word, ten zero bytes, a raw 20 and the list's colour converted
    /// for the workbook.
    /// </summary>
    internal void WriteExtensions(BiffWriter writer)
    {
        if (!(extensionList.IsEmpty() | extensionList.IsAutomatic()))
        {
            writer.BeginRecord(RecordPart.SheetExt);
            writer.WriteUInt16(2146);
            writer.WriteZeros(10);
            ((BiffSink)writer).WriteRaw(20u);
            writer.WriteInt32(extensionList.ToBiffColor(workbook, false));
            writer.EndRecord();
        }
    }

    /// <summary>
    /// Finds the largest rectangle anchored at (row, column) whose cells all point to the same
    /// formula object. Rows are grown first, down this column's run, limited by maxRow, the block
    /// end and maxCells. Columns are then grown to the right while every cell of each new column
    /// over those rows matches. On success each covered column's state records the last row, the
    /// anchor row and the anchor column, and true is returned.
    /// </summary>
    private bool FindSharedRange(CellBlock.CellCursor cell, int row, int column, int maxRow, out int lastRow, out int lastColumn, RowEntry[] sharedState, int firstRow, int minCells, int maxCells)
    {
        // Depth indexes the cell context's block entries. Each entry gives a formula object and
        // the last row of its run.
        int index = cell.Depth();
        CellBlock.BlockEntry[] entries = this.GetCellContext().GetBlockEntries();
        Calc.EvalResult formula = entries[index].Style();
        int end = entries[index].End;
        // Disabling shared formulas for the workbook set makes every call fall through to the
        // failure result.
        if (!workbookSet.sharedFormulasDisabled)
        {
            // Sharing is tried only when this entry's run goes past the row, or the formula object
            // is used more than once.
            if (row < end || formula.UseCount() > 1u)
            {
                CellBlock block = entries[index].Block;
                int rowEnd = row;
                // The run is the block the column's cursor hint points at. The row limit is capped
                // so the rows stay under maxCells: from row 10 with maxCells 255 and run end 400,
                // the limit becomes 264.
                CellBlock.Block run = block.blocks.items[sharedState[column].CursorHint];
                int limit = Math.Min(maxRow, run.End());
                if (limit - row >= maxCells)
                {
                    limit = row + maxCells - 1;
                }
                // Each step checks the cell just after the current end. If it belongs to the same
                // formula object, the end advances to that entry's End. The loop stops at the
                // limit or at a different formula.
                while (true)
                {
                    rowEnd = Math.Min(limit, end);
                    if (rowEnd == limit)
                    {
                        break;
                    }
                    index = block.objectValues.items[run.CellOffset + (rowEnd + 1 - run.Start)].EntryIndex();
                    if (!ReferenceEquals(entries[index].Style(), formula))
                    {
                        break;
                    }
                    end = entries[index].End;
                }
                int columnEnd = column;
                CellBlock.Cursor probe = default(CellBlock.Cursor);
                // The test measures the rectangle as it would be with the next column added. With
                // 50 rows the sizes checked are 100, 150, 200, 250 and then 300, so at most 5
                // columns, or 250 cells, are taken when maxCells is 255.
                for (; columnEnd + 1 < sharedState.Length && (columnEnd - column + 2) * (rowEnd - row + 1) < maxCells; columnEnd++)
                {
                    // Columns already covered by a shared range reaching this row stop the growth,
                    // so ranges never overlap.
                    if (sharedState[columnEnd + 1].SharedLastRow >= row)
                    {
                        break;
                    }
                    block = columns[columnEnd + 1];
                    probe.LocateIn(block, ref sharedState[columnEnd + 1].CursorHint, row);
                    if (probe.Kind != CellBlock.CellKind.Formulas)
                    {
                        break;
                    }
                    run = block.blocks.items[probe.BlockIndex];
                    if (run.End() < rowEnd)
                    {
                        break;
                    }
                    // Entries in the candidate column are walked from the anchor row. A different
                    // formula before rowEnd leaves scanRow at or below rowEnd, and the column is
                    // rejected.
                    int scanRow = row;
                    do
                    {
                        index = block.objectValues.items[run.CellOffset + (scanRow - run.Start)].EntryIndex();
                        if (!ReferenceEquals(entries[index].Style(), formula))
                        {
                            break;
                        }
                        scanRow = entries[index].End + 1;
                    } while (scanRow <= rowEnd);
                    if (scanRow <= rowEnd)
                    {
                        break;
                    }
                }
                // With the caller's minimum of 6, three rows by two columns succeed. Five rows in
                // one column fail and leave the state untouched.
                if ((rowEnd - row + 1) * (columnEnd - column + 1) >= minCells)
                {
                    lastRow = rowEnd;
                    lastColumn = columnEnd;
                    for (int i = column; i <= columnEnd; i++)
                    {
                        sharedState[i].SharedLastRow = rowEnd;
                        sharedState[i].SharedFirstRow = firstRow;
                        sharedState[i].SharedFirstColumn = (short)column;
                    }
                    return true;
                }
            }
        }
        // On failure both outputs point at the cell itself.
        lastRow = row;
        lastColumn = column;
        return false;
    }
}
