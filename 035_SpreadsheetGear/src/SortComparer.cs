/*
 * Sorts a rectangular worksheet region by rows or by columns, and holds the pane and view state of
 * one worksheet window. SortComparer is built with a region, an orientation, a case flag and sort
 * keys. Its Compare orders item offsets key by key. ApplySort sorts the items with it, then moves
 * cell values, formats, comments and single-line named ranges into the new order one permutation
 * cycle at a time, and reports whether any cell copy changed something. ChartListener keeps split,
 * freeze, zoom, scroll and selection state, reads and writes it as sheetView, pane and selection
 * elements, and adjusts splits and frozen panes when rows or columns are inserted or deleted.
 */
using System;
using System.Collections.Generic;

internal partial class Worksheet2 : IWorksheetBase, SpreadsheetGear.IWorksheet, SpreadsheetGear.ISheet, SpreadsheetGear.IPrintable, SpreadsheetGear.Advanced.Cells.IValues, SpreadsheetGear.IWorksheetWindowInfos, ISheetContent, SpreadsheetGear.ITab, IComparableWorksheet<Worksheet2>
{
    internal partial struct SortHelper
    {
        internal partial class SortComparer : IComparer<Worksheet2.SortHelper>
        {
            /// <summary>
            /// Orders two items by their original offsets within the region. For each key in turn
            /// it reads the key cell of each item: for row sorts that is the key column of each
            /// row, for column sorts the key row of each column. It returns at the first key that
            /// differs, with the result scaled by KeySign so the key's sign sets the direction.
            /// When every key ties it returns first - second, so equal items keep their original
            /// relative order; offsets 4 and 7 give -3.
            /// </summary>
            int IComparer<Worksheet2.SortHelper>.Compare(Worksheet2.SortHelper left, Worksheet2.SortHelper right)
            {
                int first = left.GetIndex();
                int second = right.GetIndex();
                SpreadsheetGear.SortKey[] sortKeys = this.keys;
                CellBlock firstCells, secondCells;
                Worksheet2 worksheet = this.sheet;
                EvalContext evalContext = worksheet.GetEvalContext();
                CellBlock.Cursor firstCursor = default(CellBlock.Cursor);
                CellBlock.Cursor secondCursor = default(CellBlock.Cursor);
                // Scratch buffers are fetched lazily, only when a key reaches a text or generic
                // comparison; numeric, flag and empty-cell outcomes need none.
                SortBuffers buffers = null;
                for (int keyIndex = 0; keyIndex < sortKeys.Length; keyIndex++)
                {
                    SpreadsheetGear.SortKey sortKey = sortKeys[keyIndex];
                    int keyOffset = sortKey.Key;
                    // For row sorts keyOffset is a column offset and first/second are row offsets,
                    // so both cursors walk one shared column block; for column sorts the roles
                    // swap and each item has its own column block.
                    if (this.orientation == SpreadsheetGear.SortOrientation.Rows)
                    {
                        firstCells = secondCells = worksheet.GetColumnCells(this.region.FirstColumn() + keyOffset);
                        firstCursor.MoveTo(firstCells, this.region.FirstRow() + first);
                        // The second cursor is derived from the first cursor in the same block, at
                        // the second item's row.
                        secondCursor.SetFromCursor(firstCells, ref firstCursor, this.region.FirstRow() + second);
                    }
                    else
                    {
                        firstCursor.MoveTo(firstCells = worksheet.GetColumnCells(this.region.FirstColumn() + first), this.region.FirstRow() + keyOffset);
                        secondCursor.MoveTo(secondCells = worksheet.GetColumnCells(this.region.FirstColumn() + second), this.region.FirstRow() + keyOffset);
                    }

                    // Empty cells sort after non-empty ones whatever the key's direction, because
                    // the -1 and 1 returns below are not multiplied by KeySign. Two empty cells
                    // tie on this key and go on to the next one.
                    if (firstCursor.Kind != CellBlock.CellKind.Empty2)
                    {
                        if (secondCursor.Kind != CellBlock.CellKind.Empty2)
                        {
                            Worksheet2.CellValueKind kind = firstCells.GetValueKind(ref firstCursor);
                            int result;
                            // The switch settles only pairs of the same value kind. Mixed kinds,
                            // kinds not listed and the cases that break out all reach the generic
                            // comparison after it.
                            if (kind == secondCells.GetValueKind(ref secondCursor))
                            {
                                switch (kind)
                                {
                                    // For kinds Empty2 and Text2 the values are read as doubles
                                    // and compared; when neither value is greater, the pair ties
                                    // on this key and the loop continues.
                                    case Worksheet2.CellValueKind.Empty2:
                                    case Worksheet2.CellValueKind.Text2:
                                        {
                                            double firstNumber = firstCells.blocks.runs[firstCursor.BlockIndex].GetNumber(firstCells, firstCursor.Position);
                                            double secondNumber = secondCells.blocks.runs[secondCursor.BlockIndex].GetNumber(secondCells, secondCursor.Position);
                                            if (firstNumber > secondNumber)
                                                return sortKey.KeySign;
                                            if (!(secondNumber > firstNumber))
                                                continue;
                                            return -sortKey.KeySign;
                                        }
                                    // For kinds Error2 and Boolean with a DataOption other than
                                    // Normal, the cell text is compared through the sheet's
                                    // culture, case-sensitively when the comparer was built with
                                    // caseSensitive set. With Normal, the break sends the pair on
                                    // to the generic comparison.
                                    case Worksheet2.CellValueKind.Error2:
                                    case Worksheet2.CellValueKind.Boolean:
                                        if (sortKey.DataOption != SpreadsheetGear.SortDataOption.Normal)
                                        {
                                            if (buffers == null)
                                                buffers = this.GetScratch();
                                            // The text is read into the reusable FirstValue and
                                            // SecondValue maps of the buffers, which are passed by
                                            // reference.
                                            SparseMap firstText = firstCells.blocks.runs[firstCursor.BlockIndex].GetText(firstCells, firstCursor.Position, ref buffers.FirstValue, false);
                                            SparseMap secondText = secondCells.blocks.runs[secondCursor.BlockIndex].GetText(secondCells, secondCursor.Position, ref buffers.SecondValue, false);
                                            int textResult = this.compareValues
                                                ? worksheet.GetCulture().CompareCaseSensitive(ref firstText, ref secondText)
                                                : worksheet.GetCulture().CompareIgnoreCase(ref firstText, ref secondText);
                                            if (textResult == 0)
                                                continue;
                                            return textResult * sortKey.KeySign;
                                        }
                                        break;
                                    // For kind Number2 the values are read as flags. Equal flags
                                    // continue to the next key; otherwise the item with the set
                                    // flag is greater, so true against false returns KeySign.
                                    case Worksheet2.CellValueKind.Number2:
                                        {
                                            bool firstFlag = firstCells.blocks.runs[firstCursor.BlockIndex].GetBoolean(firstCells, firstCursor.Position);
                                            bool secondFlag = secondCells.blocks.runs[secondCursor.BlockIndex].GetBoolean(secondCells, secondCursor.Position);
                                            if (firstFlag == secondFlag)
                                                continue;
                                            if (!firstFlag)
                                                return -sortKey.KeySign;
                                            return sortKey.KeySign;
                                        }
                                }
                            }

                            // Generic path: each value is written into a ReadOptions result sink,
                            // so the two can be compared as evaluated results.
                            if (buffers == null)
                                buffers = this.GetScratch();

                            firstCells.blocks.runs[firstCursor.BlockIndex].WriteValue(
                                firstCells, firstCursor.Position, (Calc.IResultSink)buffers.FirstResult, false);

                            secondCells.blocks.runs[secondCursor.BlockIndex].WriteValue(
                                secondCells, secondCursor.Position, (Calc.IResultSink)buffers.SecondResult, false);

                            // With DataOption Normal, text results are coerced to the best-fitting
                            // type using the sheet's culture and the workbook's Date1904 setting.
                            // Text that coerces to another type is then compared as that type.
                            if (sortKey.DataOption == SpreadsheetGear.SortDataOption.Normal)
                            {
                                if (buffers.FirstResult.IsText())
                                    buffers.FirstResult.Coerce(worksheet.GetCulture(), worksheet.workbook.Date1904, Calc.IResultSink.TypeHint.Best, -1);
                                if (buffers.SecondResult.IsText())
                                    buffers.SecondResult.Coerce(worksheet.GetCulture(), worksheet.workbook.Date1904, Calc.IResultSink.TypeHint.Best, -1);
                            }

                            // The culture's case-sensitive text comparison is used only when the
                            // comparer is case-sensitive and both results are still text. Every
                            // other pair uses CompareTo with the evaluation context's compare
                            // options.
                            if (!this.compareValues || !buffers.FirstResult.IsText() || !buffers.SecondResult.IsText())
                                result = buffers.FirstResult.CompareTo(ref evalContext.GetCompareSettings().Options, buffers.SecondResult);
                            else
                                result = worksheet.GetCulture().CompareCaseSensitive(ref buffers.FirstResult.Text, ref buffers.SecondResult.Text);

                            // A zero result moves on to the next key.
                            if (result != 0)
                                return result * sortKey.KeySign;
                        }
                        else
                            return -1;
                    }
                    else if (secondCursor.Kind != CellBlock.CellKind.Empty2)
                        return 1;
                }

                return first - second;
            }

            /// <summary>
            /// Captures the sort settings and allocates one SortHelper slot per row (row sort) or
            /// per column (column sort) of the normalized area. A null or empty key array is
            /// replaced by a single ascending Normal key at offset 0, so Compare always has at
            /// least one key. The caseSensitive flag is stored as compareValues, which Compare
            /// reads for its text comparisons.
            /// </summary>
            internal SortComparer(Worksheet2 worksheet, AreaRef area, SpreadsheetGear.SortOrientation sortOrientation, bool caseSensitive, SpreadsheetGear.SortKey[] sortKeys)
            {
                this.sheet = worksheet;
                // The area is normalized before it is stored, so every region bound read by
                // Compare and ApplySort comes from the normalized copy.
                worksheet.NormalizeArea(ref area);
                this.region = area;
                this.orientation = sortOrientation;
                this.compareValues = caseSensitive;
                if (sortKeys == null || sortKeys.Length == 0)
                {
                    sortKeys = new SpreadsheetGear.SortKey[] { new SpreadsheetGear.SortKey(0, SpreadsheetGear.SortOrder.Ascending, SpreadsheetGear.SortDataOption.Normal) };
                }
                this.keys = sortKeys;
                scratch = new SortBuffers();
                this.items = new Worksheet2.SortHelper[sortOrientation == SpreadsheetGear.SortOrientation.Rows ? this.region.RowCount() : this.region.ColumnCount()];
            }

            /// <summary>
            /// Returns null and leaves format untouched when the two formats are equal by
            /// EqualsFormat. Otherwise it copies format into an editable style, merges other into
            /// it, interns the result in the workbook style table and takes a reference on the
            /// interned format. It stores that format in format and also returns it, and the caller
            /// releases the returned value once it has used format, balancing the AddRef.
            /// </summary>
            private CellEditor ChainCells(ref CellEditor format, CellEditor other)
            {
                if (format.EqualsFormat(other))
                    return null;

                Workbook2 workbook = format.GetWorkbook();
                CellEditor editable = workbook.GetStyleTable().CreateEditable(format);
                editable.MergeFrom(other);
                CellEditor shared = workbook.GetStyleTable().Intern(editable);
                shared.AddRef();
                format = shared;
                return shared;
            }

            /// <summary>
            /// Sorts the items, then moves the region's contents into the new order in place. After
            /// sorting, items[i] holds the original offset whose content must end up at offset i.
            /// Comments and single-line named ranges are gathered first, keyed by their original
            /// positions, and then each permutation cycle is walked once. commentsMoved is set to
            /// true when any comment moves and is left unchanged otherwise; the return value is
            /// true when any cell copy reported a change.
            /// </summary>
            internal bool ApplySort(ref bool commentsMoved)
            {
                Worksheet2.SortHelper[] order = this.items;
                Dictionary<CellAddress, CommentImpl> comments;
                object[] rangesByIndex;
                CellBlock.CellValue2[] savedValues;
                CellEditor[] savedFormats;
                bool formatsPrepared, changed;

                // Hidden rows are held in place only for row sorts. Column sorts, and sheets
                // without hidden rows, sort every slot after each slot is set to its own offset.
                if (!this.sheet.HasHiddenRows() || this.orientation != SpreadsheetGear.SortOrientation.Rows)
                {
                    for (int position = 0; position < order.Length; position++)
                        order[position].index = position;
                    // do actual sort
                    Sorter.Sort<Worksheet2.SortHelper>(order, 0, order.Length, (IComparer<Worksheet2.SortHelper>)this, true);
                }
                else
                {
                    // Visible rows are gathered into the front of the array as offsets, and only
                    // those count entries are sorted. The scan starts at FirstRow because runEnd
                    // begins one row above it.
                    int count = 0;
                    int runStart = 0;
                    int runEnd = this.region.FirstRow() - 1;
                    // TryGetNextVisibleRun reports the next run of visible rows, bounded by the
                    // region's last row.
                    while (this.sheet.TryGetNextVisibleRun(runEnd + 1, this.region.LastRow(), ref runStart, ref runEnd, false))
                    {
                        while (runStart <= runEnd)
                            order[count++].index = runStart++ - this.region.FirstRow();
                    }
                    Sorter.Sort<Worksheet2.SortHelper>(order, 0, count, (IComparer<Worksheet2.SortHelper>)this, true);
                    // Back-fills from the end: hidden slots get their own offset, and visible
                    // slots take sorted entries from the end of the sorted prefix. The index read,
                    // count, is never above slot, so no unread entry is overwritten. For 4 rows
                    // with row 1 hidden and a sorted prefix [3,0,2], slot 3 gets 2, slot 2 gets 0,
                    // slot 1 keeps 1 and slot 0 gets 3, giving [3,1,0,2].
                    int slot = this.items.Length;
                    while (slot != 0)
                    {
                        slot--;
                        if (this.sheet.IsRowHidden(this.region.FirstRow() + slot))
                            this.items[slot].index = slot;
                        else
                        {
                            count--;
                            this.items[slot] = this.items[count];
                        }
                    }
                }

                // Comments inside the region are collected from the drawing shapes into a
                // dictionary keyed by their cell address before anything moves. The dictionary
                // stays null when the sheet has no drawing shapes.
                comments = null;
                if (this.sheet.drawingShapes != null)
                    this.sheet.drawingShapes.CollectComments(ref this.region, ref comments, this.orientation == SpreadsheetGear.SortOrientation.Rows);

                // Named ranges from chartObjects that lie inside the region and span a single row
                // (row sort) or a single column (column sort) are bucketed by their offset. The
                // array is allocated only when the first such range is found.
                rangesByIndex = null;
                for (int rangeIndex = 0; rangeIndex < this.sheet.chartObjects.GetCount(); rangeIndex++)
                {
                    NamedRange namedRange = this.sheet.chartObjects.GetAt(rangeIndex);
                    AreaRef area = namedRange.GetArea();
                    if (this.region.Contains(area))
                    {
                        int offset;
                        if (this.orientation == SpreadsheetGear.SortOrientation.Rows)
                        {
                            if (area.RowCount() != 1)
                                continue;
                            offset = area.FirstRow() - this.region.FirstRow();
                        }
                        else
                        {
                            if (area.ColumnCount() != 1)
                                continue;
                            offset = area.FirstColumn() - this.region.FirstColumn();
                        }

                        if (rangesByIndex == null)
                            rangesByIndex = new object[this.items.Length];

                        // Each bucket holds null, one NamedRange, or an ItemList once a second
                        // range shares the offset.
                        object existing = rangesByIndex[offset];
                        if (existing == null)
                        {
                            rangesByIndex[offset] = namedRange;
                            continue;
                        }

                        ItemList<NamedRange> list;
                        // The second range at an offset turns the single entry into a list holding
                        // both.
                        if (existing is NamedRange)
                        {
                            rangesByIndex[offset] = list = new ItemList<NamedRange>(2);
                            list.Add((NamedRange)existing);
                        }
                        else
                            list = (ItemList<NamedRange>)existing;

                        list.Add(namedRange);
                    }
                }

                // perform the permutation
                savedValues = null;
                savedFormats = null;
                formatsPrepared = false;
                changed = false;
                // Walks the permutation one cycle at a time. Every slot visited in a cycle is
                // reset to its own index, so later starts skip it. For order [2,0,1], start 0
                // saves row 0, copies row 2 into row 0 and row 1 into row 2, then writes the saved
                // row 0 into row 1.
                for (int start = 0; start < order.Length; start++)
                {
                    if (order[start].GetIndex() != start)
                    {
                        Worksheet2 worksheet = this.sheet;
                        int firstRow = this.region.FirstRow();
                        int firstColumn = this.region.FirstColumn();

                        if (this.orientation == SpreadsheetGear.SortOrientation.Rows)
                        {
                            int columnCount = this.region.ColumnCount();

                            // Row-sort formats are rebuilt once, at the first out-of-place slot,
                            // for every row from that slot to the region's last row. At that point
                            // the order entries from start onward are still untouched, so each
                            // row's source offset can be read from them.
                            if (!formatsPrepared)
                            {
                                bool rowsNeedUpdate = false;
                                // Columns are visited left to right. The loop stops at the first
                                // column past both the column style runs and the column caches,
                                // because every later column is past them too.
                                for (int c = 0; c < columnCount; c++)
                                {
                                    int column = firstColumn + c;
                                    bool beyondData = true;
                                    if (column < worksheet.columnStyleRuns.Length)
                                    {
                                        beyondData = false;
                                        int runStart, runEnd;
                                        CellEditor format;
                                        // GetRun reports the style run that holds the first moved
                                        // row, along with its format.
                                        worksheet.columnStyleRuns[column].GetRun(firstRow + start, out runStart, out runEnd, out format);
                                        // When that run ends before the last row, or the row
                                        // formats vary over the moved rows, the formats must be
                                        // permuted: a change set receives the source row's format
                                        // for each target row.
                                        if (runEnd < this.region.LastRow()
                                            || !worksheet.rowFormats.IsUniform(firstRow + start, this.region.LastRow()))
                                        {
                                            CellChangeSet changes = default(CellChangeSet);
                                            // The change set starts from the column's default
                                            // format.
                                            changes.Initialize(worksheet.workbook.GetStyleTable(), worksheet.columnStyleRuns[column].GetDefaultFormat(), 1048575);
                                            for (int row = firstRow + start; row <= this.region.LastRow(); row++)
                                            {
                                                // The source row's format comes from its original
                                                // offset in order. ChainCells may replace it with a
                                                // merge of that format and the target row's current
                                                // format.
                                                format = worksheet.GetCellFormat(firstRow + order[row - firstRow].GetIndex(), column);
                                                CellEditor current = worksheet.GetCellFormat(row, column);
                                                CellEditor merged = this.ChainCells(ref format, current);
                                                // The fallback is the row format, or the column
                                                // format when the row has none. A format that is the
                                                // same object as the fallback is stored as null, so
                                                // the cell keeps inheriting it.
                                                CellEditor fallback = worksheet.rowFormats.GetFormat(row);
                                                if (fallback == null)
                                                    fallback = worksheet.columnFormats.GetFormat(column);
                                                changes.SetFormat(row, !object.ReferenceEquals(format, fallback) ? format : null);
                                                // Releases the reference ChainCells took, once
                                                // SetFormat has been given the format.
                                                if (merged != null)
                                                    merged.Release();
                                            }
                                            // The change set is applied over the same row span as
                                            // both source and target. Row heights are then flagged
                                            // for invalidation and the change set is released.
                                            worksheet.columnStyleRuns[column].ApplyChanges(
                                                ref changes,
                                                firstRow + start, this.region.LastRow(),
                                                firstRow + start, this.region.LastRow());
                                            rowsNeedUpdate = true;
                                            changes.Release();
                                        }
                                        else if (format != null && format.AffectsLayout())
                                        {
                                            // When one run covers every moved row and the row
                                            // formats are uniform, no format moves. A format that
                                            // affects layout still forces row heights to be
                                            // recomputed.
                                            rowsNeedUpdate = true;
                                        }
                                    }
                                    // Column caches are invalidated for the moved rows of every
                                    // column that has a cache.
                                    if (column < worksheet.GetColumnCacheCount())
                                    {
                                        beyondData = false;
                                        worksheet.columnCaches[column].InvalidateRows(firstRow + start, this.region.LastRow());
                                    }
                                    if (beyondData)
                                        break;
                                }
                                // Row heights are invalidated once, across all columns, and only
                                // when some column needed it.
                                if (rowsNeedUpdate)
                                    worksheet.InvalidateRowHeights(firstRow + start, this.region.LastRow());
                                formatsPrepared = true;
                            }

                            // Holds one saved value per region column; it is allocated once and
                            // reused for every cycle.
                            if (savedValues == null)
                                savedValues = new CellBlock.CellValue2[columnCount];

                            // The start row's values are saved because the first copy in the cycle
                            // overwrites them.
                            int startRow = firstRow + start;
                            for (int c = 0; c < columnCount; c++)
                                worksheet.GetColumnCells(firstColumn + c).ReadValue(ref savedValues[c], startRow);

                            int slot = start;
                            // targetRow is where the next source row is copied; it starts at the
                            // saved row.
                            int targetRow = startRow;
                            int source = order[start].GetIndex();
                            while (true)
                            {
                                // Marks this slot as placed so the outer loop will not start
                                // another cycle here.
                                order[slot].SetIndex(slot);

                                int sourceRow = firstRow + source;

                                // Named ranges recorded at the source offset move to the target
                                // row. The bucket keys are original offsets, which stay valid
                                // because each source is visited once.
                                if (rangesByIndex != null)
                                {
                                    object entry = rangesByIndex[source];
                                    if (entry != null)
                                    {
                                        NamedRange single = entry as NamedRange;
                                        if (single != null)
                                        {
                                            single.MoveToRow(targetRow);
                                        }
                                        else
                                        {
                                            ItemList<NamedRange> list = (ItemList<NamedRange>)entry;
                                            for (int n = 0; n < list.GetCount(); n++)
                                                list.GetAt(n).MoveToRow(targetRow);
                                        }
                                    }
                                }

                                // Comments are looked up by their original address in the source
                                // row. A visible comment's shape is shifted by the distance from
                                // its current row to the target row before the comment's row is
                                // updated.
                                if (comments != null)
                                {
                                    for (int c = 0; c < columnCount; c++)
                                    {
                                        CommentImpl comment;
                                        if (comments.TryGetValue(new CellAddress(sourceRow, firstColumn + c), out comment))
                                        {
                                            if (comment.Visible)
                                                ((DrawingShapes.ShapeImpl)comment.Shape).GetPlacement().OffsetRows(targetRow - comment.GetRow());
                                            comment.SetRow(targetRow);
                                            commentsMoved = true;
                                        }
                                    }
                                }

                                // The cycle closes when the source is the start slot, whose
                                // content was saved. Its comments and ranges were moved above, and
                                // its values are written after the loop.
                                if (source == start)
                                    break;

                                // Each column copies the source row's cell into the target row;
                                // changed accumulates whether any copy reported a change.
                                for (int c = 0; c < columnCount; c++)
                                {
                                    CellBlock cells = worksheet.GetColumnCells(firstColumn + c);
                                    changed |= cells.AssignCell(sourceRow, targetRow);
                                }
                                // The source row is now free, so it becomes the next target.
                                slot = source;
                                targetRow = sourceRow;
                                source = order[source].GetIndex();
                            }

                            // overwrite gap with temporary copy
                            for (int c = 0; c < columnCount; c++)
                            {
                                // The saved start row is written into the last target, the row
                                // whose source was start. A saved value of kind Object holds a
                                // formula, and RemoveReference is called on it with that column's
                                // block and row before the write.
                                if (savedValues[c].kind == CellBlock.CellKind.Object)
                                    savedValues[c].formula.RemoveReference(worksheet.GetColumnCells(firstColumn + c), targetRow);
                                worksheet.GetColumnCells(firstColumn + c).WriteValue(targetRow, ref savedValues[c], false, false, true);
                            }
                        }
                        else
                        {
                            // Column sorts save both values and formats of the start column, one
                            // per region row. Each saved format takes a reference, released after
                            // the final write.
                            int rowCount = this.region.RowCount();

                            if (savedValues == null)
                            {
                                savedValues = new CellBlock.CellValue2[rowCount];
                                savedFormats = new CellEditor[rowCount];
                            }

                            // BeginMove is called on the start column's cache, when it has one,
                            // before its cells change; the same happens for each source column
                            // inside the cycle.
                            int startColumn = firstColumn + start;
                            if (startColumn < worksheet.columnCaches.Length)
                                worksheet.columnCaches[startColumn].BeginMove(firstRow, this.region.LastRow());

                            for (int r = 0; r < rowCount; r++)
                            {
                                ((IWorksheetBase)worksheet).ReadCellValue(ref savedValues[r], firstRow + r, startColumn);
                                CellEditor format = worksheet.GetCellFormat(firstRow + r, startColumn);
                                // The reference keeps the saved format alive while the column's
                                // own format is overwritten during the cycle.
                                format.AddRef();
                                savedFormats[r] = format;
                            }

                            int slot = start;
                            int targetColumn = startColumn;
                            int source = order[start].GetIndex();
                            while (true)
                            {
                                order[slot].SetIndex(slot);

                                int sourceColumn = firstColumn + source;

                                // Named ranges and comments move exactly as in the row branch,
                                // with columns in place of rows.
                                if (rangesByIndex != null)
                                {
                                    object entry = rangesByIndex[source];
                                    if (entry != null)
                                    {
                                        NamedRange single = entry as NamedRange;
                                        if (single != null)
                                        {
                                            single.MoveToColumn(targetColumn);
                                        }
                                        else
                                        {
                                            ItemList<NamedRange> list = (ItemList<NamedRange>)entry;
                                            for (int n = 0; n < list.GetCount(); n++)
                                                list.GetAt(n).MoveToColumn(targetColumn);
                                        }
                                    }
                                }

                                if (comments != null)
                                {
                                    for (int r = 0; r < rowCount; r++)
                                    {
                                        CommentImpl comment;
                                        if (comments.TryGetValue(new CellAddress(firstRow + r, sourceColumn), out comment))
                                        {
                                            if (comment.Visible)
                                                ((DrawingShapes.ShapeImpl)comment.Shape).GetPlacement().OffsetColumns(targetColumn - comment.GetColumn());
                                            comment.SetColumn(targetColumn);
                                            commentsMoved = true;
                                        }
                                    }
                                }

                                if (source == start)
                                    break;

                                if (sourceColumn < worksheet.columnCaches.Length)
                                    worksheet.columnCaches[sourceColumn].BeginMove(firstRow, this.region.LastRow());

                                // EnsureColumnBlocks makes sure a cell block exists for the target
                                // column. The source column's region rows are then copied over it,
                                // and a reported change also invalidates the target's region rows.
                                CellBlock target = worksheet.EnsureColumnBlocks(targetColumn)[targetColumn];
                                if (target.CopyRangeFrom(worksheet.GetColumnCells(sourceColumn), firstRow, firstRow, rowCount, rowCount, false, true, (Calc.CalcContext)null, false, false, true))
                                {
                                    changed = true;
                                    target.InvalidateRange(firstRow, this.region.LastRow());
                                }

                                // Each row's format is copied from source to target through
                                // ChainCells, and the reference ChainCells took is released after
                                // SetCellFormat.
                                for (int r = 0; r < rowCount; r++)
                                {
                                    CellEditor sourceFormat = worksheet.GetCellFormat(firstRow + r, sourceColumn);
                                    CellEditor targetFormat = worksheet.GetCellFormat(firstRow + r, targetColumn);
                                    CellEditor merged = this.ChainCells(ref sourceFormat, targetFormat);
                                    worksheet.SetCellFormat(firstRow + r, targetColumn, sourceFormat);
                                    if (merged != null)
                                        merged.Release();
                                }

                                slot = source;
                                targetColumn = sourceColumn;
                                source = order[source].GetIndex();
                            }

                            // The saved start column is written into the last target column, the
                            // one whose source was start.
                            for (int r = 0; r < rowCount; r++)
                            {
                                worksheet.WriteCellValue(ref savedValues[r], firstRow + r, targetColumn, false, false, true);
                                CellEditor savedFormat = savedFormats[r];
                                CellEditor targetFormat = worksheet.GetCellFormat(firstRow + r, targetColumn);
                                CellEditor merged = this.ChainCells(ref savedFormat, targetFormat);
                                worksheet.SetCellFormat(firstRow + r, targetColumn, savedFormat);
                                // Keeps the references balanced: savedFormat is either the saved
                                // original or the merged format ChainCells returned, and releasing
                                // it drops that one reference. When a merge happened, the original
                                // saved format's own AddRef is released as well.
                                savedFormat.Release();
                                if (merged != null)
                                    savedFormats[r].Release();
                            }

                            // EndMove is called on the cache of the column that received the saved
                            // copy.
                            if (targetColumn < worksheet.columnCaches.Length)
                                worksheet.columnCaches[targetColumn].EndMove(firstRow, this.region.LastRow());
                        }
                    }
                }

                return changed;
            }

            /// <summary>
            /// Scratch space reused across comparisons: two text maps for the DataOption text path
            /// and two result sinks for the generic path, one of each per compared item.
            /// </summary>
            private class SortBuffers
            {
                internal SparseMap FirstValue = SparseMap.Empty2;
                internal SparseMap SecondValue = SparseMap.Empty2;
                internal Calc.ReadOptions FirstResult = new Calc.ReadOptions();
                internal Calc.ReadOptions SecondResult = new Calc.ReadOptions();

                public SortBuffers()
                {
                }
            }
        }
    }

    internal partial class ChartListener : SpreadsheetGear.IWorksheetWindowInfo, SpreadsheetGear.IPanes
    {
        /// <summary>
        /// The pane treated as active. ActivePane returns it, and WritePane writes it as activePane
        /// when it is not TopLeft.
        /// </summary>
        internal ChartListener.ChartDescriptor CurrentPane;
        /// <summary>
        /// Bit flags read for page-break preview and for the split and frozen state that WritePane
        /// writes.
        /// </summary>
        internal ChartListener.SheetOptions PaneFlags;
        /// <summary>
        /// Written as colorId only when the grid color is not the default and this value differs
        /// from 64.
        /// </summary>
        internal int ColorId;
        internal ushort ZoomScalePage;
        /// <summary>
        /// Split sizes and the scrolling top-left cell. A zero XSplit or YSplit means no split on
        /// that axis, which Count uses to derive the number of panes.
        /// </summary>
        internal ChartListener.SplitState Split;
        private int lastRow;
        private int lastColumn;
        private short flags;
        /// <summary>
        /// Two scroll offsets per axis, chosen by the secondary flag of GetScrollX, GetScrollY and
        /// their setters.
        /// </summary>
        private float scrollXPrimary;
        private float scrollXSecondary;
        private float scrollYPrimary;
        private float scrollYSecondary;
        internal Calc.CalcContext ActiveSelection;
        /// <summary>
        /// Zero and 100 are not written as zoomScale.
        /// </summary>
        internal ushort ZoomScale;
        internal ushort ZoomScaleNormal;
        internal int scrollRow;
        internal int scrollColumn;
        private ChartListener.ChartDescriptor[] panes;
        private Worksheet2 ownerSheet;

        /// <summary>
        /// Maps a position to a pane kind and returns that pane, without the access and range
        /// checks of the IPanes indexer.
        /// </summary>
        internal ChartListener.ChartDescriptor this[int index]
        {
            get
            {
                return this.GetPane(this.GetPaneKindAt(index));
            }
        }

        /// <summary>
        /// Public indexer: verifies access and throws IndexOutOfRangeException for any index
        /// outside 0 to Count - 1.
        /// </summary>
        SpreadsheetGear.IPane SpreadsheetGear.IPanes.this[int index]
        {
            get
            {
                VerifyAccess();
                if (index >= 0 && index < Count)
                {
                    return this.GetPane(this.GetPaneKindAt(index));
                }
                throw new IndexOutOfRangeException();
            }
        }

        public SpreadsheetGear.IRange ActiveCell
        {
            get
            {
                return this.GetActiveCell();
            }
        }

        public int ActiveCellAreaIndex
        {
            get
            {
                return this.GetActiveCellAreaIndex();
            }
        }

        public SpreadsheetGear.IPane ActivePane
        {
            get
            {
                return CurrentPane;
            }
        }

        public int Count
        {
            get
            {
                // One pane, two when either split is set and four when both are; XSplit 3 with
                // YSplit 0 gives 2.
                return (Split.XSplit != 0 ? 2 : 1) * (Split.YSplit != 0 ? 2 : 1);
            }
        }

        public bool DisplayFormulas
        {
            get
            {
                return this.GetDisplayFormulas();
            }
            set
            {
                VerifyAccess();
                // Only a real change is stored and marks the view dirty, so setting the current
                // value does nothing.
                if (this.GetDisplayFormulas() != value)
                {
                    this.SetDisplayFormulas(value);
                    this.MarkDirty(DirtyFlag.View);
                }
            }
        }

        public bool DisplayGridlines
        {
            get
            {
                return GetDisplayGridlines();
            }
            set
            {
                VerifyAccess();
                if (GetDisplayGridlines() != value)
                {
                    this.SetDisplayGridlines(value);
                    // Gridlines use their own dirty flag rather than View.
                    this.MarkDirty(DirtyFlag.Gridlines);
                }
            }
        }

        public bool DisplayHeadings
        {
            get
            {
                return GetDisplayHeadings();
            }
            set
            {
                VerifyAccess();
                if (GetDisplayHeadings() != value)
                {
                    this.SetDisplayHeadings(value);
                    this.MarkDirty(DirtyFlag.View);
                }
            }
        }

        public bool DisplayOutline
        {
            get
            {
                return GetDisplayOutline();
            }
            set
            {
                VerifyAccess();
                if (GetDisplayOutline() != value)
                {
                    this.SetDisplayOutline(value);
                    this.MarkDirty(DirtyFlag.View);
                }
            }
        }

        public bool DisplayRightToLeft
        {
            get
            {
                return GetDisplayRightToLeft();
            }
        }

        public bool DisplayZeros
        {
            get
            {
                return GetDisplayZeros();
            }
            set
            {
                VerifyAccess();
                if (GetDisplayZeros() != value)
                {
                    this.SetDisplayZeros(value);
                    this.MarkDirty(DirtyFlag.View);
                }
            }
        }

        public bool FreezePanes
        {
            get
            {
                return IsFrozen();
            }
            set
            {
                VerifyAccess();
                // Freezes or unfreezes at the active cell; SetFrozen does nothing if the frozen
                // state already matches.
                SpreadsheetGear.IRange cell = ActiveCell;
                this.SetFrozen(cell.Row, cell.Column, value);
            }
        }

        /// <summary>
        /// Reads a sheetView element into this window. Its attributes, then its child elements, are
        /// dispatched to a SheetViewReader bound to this object and the reader.
        /// </summary>
        internal void RegisterEvents(IXmlReader reader)
        {
            ChartListener.SheetViewReader viewReader = new ChartListener.SheetViewReader();
            viewReader.window = this;
            viewReader.reader = reader;
            viewReader.reader.ReadAttributes(new ReaderCallback(viewReader.ReadSheetViewAttribute));
            viewReader.reader.ReadChildElements(new ReaderCallback(viewReader.ReadSheetViewChild));
        }

        /// <summary>
        /// Writes this window as a sheetView element, emitting each display attribute only when it
        /// differs from the value left implicit. Chart sheets skip the cell-display, outline, grid
        /// color, view and topLeftCell attributes and get zoomToFit instead. The pane and selection
        /// elements are written inside the element before it closes.
        /// </summary>
        internal void WriteSheetView(XmlWriter writer, Worksheet2 worksheet)
        {
            bool isChart = worksheet.SheetKind == SpreadsheetGear.SheetType.Chart;
            writer.WriteStartElement("sheetView");
            if (!isChart)
            {
                if (this.GetDisplayFormulas())
                {
                    writer.WriteAttribute("showFormulas", true);
                }
                if (!GetDisplayGridlines())
                {
                    writer.WriteAttribute("showGridLines", false);
                }
                if (!GetDisplayHeadings())
                {
                    writer.WriteAttribute("showRowColHeaders", false);
                }
                if (!GetDisplayZeros())
                {
                    writer.WriteAttribute("showZeros", false);
                }
                if (GetDisplayRightToLeft())
                {
                    writer.WriteAttribute("rightToLeft", true);
                }
            }
            // tabSelected is written when the workbook window at this object's Index has this
            // sheet as its active sheet.
            if (worksheet.workbook.GetWorkbookWindow(Index).GetActiveSheetIndex() == worksheet.Index)
            {
                writer.WriteAttribute("tabSelected", true);
            }
            if (!isChart)
            {
                if (!GetDisplayOutline())
                {
                    writer.WriteAttribute("showOutlineSymbols", false);
                }
                // A non-default grid color writes defaultGridColor false, plus colorId unless
                // ColorId is 64.
                if (!this.HasDefaultGridColor())
                {
                    writer.WriteAttribute("defaultGridColor", false);
                    if (ColorId != 64)
                    {
                        writer.WriteAttribute("colorId", ColorId);
                    }
                }
                if ((PaneFlags & ChartListener.SheetOptions.PageBreakPreview2) != 0)
                {
                    writer.WriteAttribute("view", "pageBreakPreview");
                }
                // The OR of row and column is zero only when both are zero, so topLeftCell is
                // skipped when the view scrolls from row 0, column 0.
                if ((GetScrollTopRow() | GetScrollLeftColumn()) != 0)
                {
                    writer.WriteAttribute("topLeftCell", new CellAddress(GetScrollTopRow(), GetScrollLeftColumn()));
                }
            }
            if (ZoomScale != 100 && ZoomScale != 0)
            {
                writer.WriteAttribute("zoomScale", (int)ZoomScale);
            }
            writer.WriteAttribute("workbookViewId", Index);
            if (worksheet.SheetKind == SpreadsheetGear.SheetType.Chart)
            {
                writer.WriteAttribute("zoomToFit", true);
            }
            this.WritePane(writer, worksheet);
            this.WriteSelections(writer);
            writer.WriteEndElement();
        }

        /// <summary>
        /// Reads a pane element. The pane kind defaults to TopLeft when no attribute sets it, and
        /// the resulting kind becomes the active pane.
        /// </summary>
        internal void RegisterPaneEvents(IXmlReader reader)
        {
            ChartListener.PaneReader paneReader = new ChartListener.PaneReader();
            paneReader.window = this;
            paneReader.reader = reader;
            paneReader.paneKind = ChartListener.ChartRef.TopLeft;
            paneReader.reader.ReadAttributes(new ReaderCallback(paneReader.ReadPaneAttribute));
            this.SetActivePane(paneReader.paneKind);
        }

        /// <summary>
        /// Writes a pane element only when a split exists on some axis. activePane is written when
        /// the current pane is not TopLeft. The state attribute follows PaneFlags: Split alone
        /// writes frozenSplit, Split with Frozen2 writes frozen, and any other combination writes
        /// none.
        /// </summary>
        internal void WritePane(XmlWriter writer, Worksheet2 worksheet)
        {
            if ((Split.XSplit | Split.YSplit) != 0)
            {
                writer.WriteStartElement("pane");
                writer.WriteAttribute("xSplit", Split.XSplit);
                writer.WriteAttribute("ySplit", Split.YSplit);
                writer.WriteAttribute("topLeftCell", new CellAddress(Split.GetTopLeftRow(), Split.GetTopLeftColumn()));
                if (CurrentPane.GetPaneType() != ChartListener.ChartRef.TopLeft)
                {
                    writer.WriteAttribute("activePane", FormatPanePosition(CurrentPane.GetPaneType()));
                }
                ChartListener.SheetOptions state = PaneFlags & (ChartListener.SheetOptions.Split | ChartListener.SheetOptions.Frozen2);
                if (state != ChartListener.SheetOptions.Split)
                {
                    if (state == (ChartListener.SheetOptions.Split | ChartListener.SheetOptions.Frozen2))
                    {
                        writer.WriteAttribute("state", "frozen");
                    }
                }
                else
                {
                    writer.WriteAttribute("state", "frozenSplit");
                }
                writer.WriteEndElement();
            }
        }

        /// <summary>
        /// Maps pane position text to a pane kind. An unknown value is reported to the reader and
        /// read as TopLeft.
        /// </summary>
        internal static ChartListener.ChartRef ParsePanePosition(string value, IXmlReader reader)
        {
            switch (value)
            {
                case "bottomLeft":
                    return ChartListener.ChartRef.BottomLeft;
                case "bottomRight":
                    return ChartListener.ChartRef.BottomRight;
                case "topLeft":
                    return ChartListener.ChartRef.TopLeft;
                case "topRight":
                    return ChartListener.ChartRef.TopRight;
                default:
                    reader.ReportInvalidValue();
                    return ChartListener.ChartRef.TopLeft;
            }
        }

        /// <summary>
        /// Inverse of ParsePanePosition; any kind not listed, including TopLeft, yields topLeft.
        /// </summary>
        internal static string FormatPanePosition(ChartListener.ChartRef pane)
        {
            switch (pane)
            {
                default:
                    return "topLeft";
                case ChartListener.ChartRef.BottomLeft:
                    return "bottomLeft";
                case ChartListener.ChartRef.BottomRight:
                    return "bottomRight";
                case ChartListener.ChartRef.TopRight:
                    return "topRight";
            }
        }

        /// <summary>
        /// Reads a selection element and assigns it to the pane it names, TopLeft by default. A
        /// missing selected range falls back to the active cell, then to the single cell at row 0,
        /// column 0. A missing active cell falls back to the range itself when it is one cell,
        /// otherwise to the range's top-left cell.
        /// </summary>
        internal void ReadSelection(IXmlReader reader, Worksheet2 worksheet)
        {
            ChartListener.SelectionReader selection = new ChartListener.SelectionReader();
            selection.reader = reader;
            selection.worksheet = worksheet;
            selection.paneKind = ChartListener.ChartRef.TopLeft;
            selection.activeCell = null;
            selection.selectedRange = null;
            selection.activeCellIndex = 0;
            selection.reader.ReadAttributes(new ReaderCallback(selection.ReadSelectionAttribute));
            if (selection.selectedRange == null)
            {
                selection.selectedRange = selection.activeCell;
                if (selection.selectedRange == null)
                {
                    selection.selectedRange = new Worksheet2.CellRange(selection.worksheet, 0, 0);
                }
            }
            if (selection.activeCell == null)
            {
                selection.activeCell = selection.selectedRange.IsSingleCell()
                    ? selection.selectedRange
                    : new Worksheet2.CellRange(selection.worksheet, selection.selectedRange.Row, selection.selectedRange.Column);
            }
            this.GetPane(selection.paneKind).Assign(selection.activeCell, selection.activeCellIndex, selection.selectedRange, false);
        }

        /// <summary>
        /// Writes one selection element per pane, in Count order. The TopLeft pane is skipped when
        /// its selection is the single cell at row 0, column 0, matching what ReadSelection assumes
        /// when no element is present. Other panes always write an element, omitting sqref for that
        /// default selection and omitting activeCellId when it is 0.
        /// </summary>
        internal void WriteSelections(XmlWriter writer)
        {
            for (int count = Count, paneIndex = 0; paneIndex < count; paneIndex++)
            {
                ChartListener.ChartRef kind = this.GetPaneKindAt(paneIndex);
                ChartListener.ChartDescriptor pane = this.GetPane(kind);
                Worksheet2.CellRange selection = pane.GetPaneRange();
                int activeIndex = pane.GetOffset();
                if (kind != ChartListener.ChartRef.TopLeft || !selection.IsSingleCell() || selection.Row != 0 || selection.Column != 0)
                {
                    writer.WriteStartElement("selection");
                    if (kind != ChartListener.ChartRef.TopLeft)
                    {
                        writer.WriteAttribute("pane", FormatPanePosition(kind));
                    }
                    Worksheet2.CellRange active = pane.GetActiveRange();
                    writer.WriteAttribute("activeCell", new CellAddress(active.Row, active.Column));
                    if (activeIndex != 0)
                    {
                        writer.WriteAttribute("activeCellId", activeIndex);
                    }
                    if (!selection.IsSingleCell() || selection.Row != 0 || selection.Column != 0)
                    {
                        writer.GetInnerWriter().WriteStartAttribute("sqref");
                        selection.WriteSqref(writer);
                        writer.GetInnerWriter().WriteEndAttribute();
                    }
                    writer.WriteEndElement();
                }
            }
        }

        /// <summary>
        /// Keeps the split and frozen area in step with inserted rows. A split below the insertion
        /// row moves down by count, capped at 1048575. For frozen panes the last frozen row is
        /// ScrollRow + YSplit - 1, and an insertion at or above it grows the frozen area. ScrollRow
        /// 0 and YSplit 3 with 2 rows inserted at row 1 give bottom 2 + 2 = 4 and YSplit 5; the new
        /// bottom is capped at 1048574.
        /// </summary>
        internal void OnRowsInserted(int row, int count)
        {
            int splitRow = this.GetSplitTopRow();
            if (splitRow > row)
            {
                this.SetSplitTopRow(Math.Min(splitRow + count, 1048575));
            }
            if (IsFrozen() && Split.YSplit != 0)
            {
                int top = ScrollRow;
                int bottom = top + Split.YSplit - 1;
                if (bottom >= row)
                {
                    Split.YSplit = Math.Min(bottom + count, 1048574) - top + 1;
                }
            }
        }

        /// <summary>
        /// Deletion counterpart of OnRowsInserted. A split below the deleted row moves up by count,
        /// but never to or above the freeze top row. The frozen area shrinks by count but keeps at
        /// least one row: ScrollRow 0 and YSplit 5 with 2 rows deleted at row 1 give max(4 - 2, 0)
        /// + 1 = 3.
        /// </summary>
        internal void OnRowsDeleted(int row, int count)
        {
            int splitRow = this.GetSplitTopRow();
            int newSplitRow = splitRow;
            if (splitRow > row)
            {
                this.SetSplitTopRow(newSplitRow = Math.Max(splitRow - count, this.GetFreezeTopRow() + 1));
            }
            if (IsFrozen() && Split.YSplit != 0)
            {
                int top = ScrollRow;
                int bottom = top + Split.YSplit - 1;
                if (bottom >= row)
                {
                    Split.YSplit = Math.Max(bottom - count, top) - top + 1;
                    bottom = top + Split.YSplit - 1;
                }
                // If the move put the split row at or above the last frozen row when it was below
                // it before, the split is pushed to the row just after the frozen area.
                if (newSplitRow <= bottom && splitRow > bottom)
                {
                    this.SetSplitTopRow(bottom + 1);
                }
            }
        }

        /// <summary>
        /// Column counterpart of OnRowsInserted. The split column is capped at 16383 and the last
        /// frozen column at 16382, and the new width is measured from GetScrollLeftColumn.
        /// </summary>
        internal void OnColumnsInserted(int column, int count)
        {
            int splitColumn = this.GetSplitLeftColumn();
            if (splitColumn > column)
            {
                this.SetSplitLeftColumn(Math.Min(splitColumn + count, 16383));
            }
            if (IsFrozen() && Split.XSplit != 0)
            {
                int right = ScrollColumn + Split.XSplit - 1;
                if (right >= column)
                {
                    Split.XSplit = Math.Min(right + count, 16382) - GetScrollLeftColumn() + 1;
                }
            }
        }

        /// <summary>
        /// Column counterpart of OnRowsDeleted. The split column moves left by count but never to
        /// or left of the freeze left column. The frozen width shrinks by count, bounded at the
        /// left frozen column, and a split that lands inside the frozen columns is pushed to just
        /// after them.
        /// </summary>
        internal void OnColumnsDeleted(int column, int count)
        {
            int splitColumn = this.GetSplitLeftColumn();
            int newSplitColumn = splitColumn;
            if (splitColumn > column)
            {
                this.SetSplitLeftColumn(newSplitColumn = Math.Max(splitColumn - count, this.GetFreezeLeftColumn() + 1));
            }
            if (IsFrozen() && Split.XSplit != 0)
            {
                int left = ScrollColumn;
                int right = left + Split.XSplit - 1;
                if (right >= column)
                {
                    Split.XSplit = Math.Max(right - count, left) - GetScrollLeftColumn() + 1;
                    right = left + Split.XSplit - 1;
                }
                if (newSplitColumn <= right && splitColumn > right)
                {
                    this.SetSplitLeftColumn(right + 1);
                }
            }
        }

        /// <summary>
        /// The primary and secondary scroll values are separate stores chosen by the flag; the
        /// getters and setters for both axes use the same choice.
        /// </summary>
        internal float GetScrollX(bool secondary)
        {
            if (!secondary)
            {
                return scrollXPrimary;
            }
            return scrollXSecondary;
        }

        internal void SetScrollX(bool secondary, float value)
        {
            if (secondary)
            {
                scrollXSecondary = value;
                return;
            }
            scrollXPrimary = value;
        }

        internal float GetScrollY(bool secondary)
        {
            if (!secondary)
            {
                return scrollYPrimary;
            }
            return scrollYSecondary;
        }

        internal void SetScrollY(bool secondary, float value)
        {
            if (secondary)
            {
                scrollYSecondary = value;
                return;
            }
            scrollYPrimary = value;
        }

        /// <summary>
        /// Does nothing when the frozen state already matches. Freezing turns the given cell, or
        /// the current split, into frozen split sizes, moves the scrolling top-left cell past the
        /// frozen area and copies the active pane's selection into every pane. Unfreezing clears
        /// the split and restores the previous split sizes, unless the freeze was created without a
        /// split. In both cases the panes are then refreshed and marked dirty.
        /// </summary>
        internal void SetFrozen(int row, int column, bool frozen)
        {
            if (IsFrozen() != frozen)
            {
                int previousColumns = 0;
                int previousRows = 0;
                if (frozen)
                {
                    // The active pane is captured before the split changes, so its selection can
                    // be copied to each pane afterwards.
                    ChartListener.ChartDescriptor activePane = CurrentPane;
                    if (Split.XSplit == 0 && Split.YSplit == 0)
                    {
                        // Without a split, the frozen sizes are the cell's distance from the
                        // scroll origin, at least 1 on any axis whose coordinate is non-zero.
                        // Scroll top 0 and row 3 give 3 frozen rows, while scroll top 5 and row 2
                        // give 1. A cell at row 0, column 0 freezes one row and one column.
                        int columns = column;
                        int rows = row;
                        if (columns != 0)
                        {
                            columns = Math.Max(columns - GetScrollLeftColumn(), 1);
                        }
                        if (rows != 0)
                        {
                            rows = Math.Max(rows - GetScrollTopRow(), 1);
                        }
                        if (columns == 0 && rows == 0)
                        {
                            columns = rows = 1;
                        }
                        Split.XSplit = columns;
                        Split.YSplit = rows;
                        // Records that this freeze did not come from an existing split, which
                        // decides what unfreezing restores.
                        this.SetFrozenNoSplit(true);
                    }
                    else
                    {
                        // An existing split is converted into frozen sizes from its visible rows
                        // and columns, at least one on each split axis.
                        if (Split.XSplit != 0)
                        {
                            Split.XSplit = Math.Max(this.GetVisibleSplitColumns(), 1);
                        }
                        if (Split.YSplit != 0)
                        {
                            Split.YSplit = Math.Max(this.GetVisibleSplitRows(), 1);
                        }
                    }
                    // The scrolling pane's top-left moves to at least the first cell after the
                    // frozen area, capped at column 16383 and row 1048575; it is never moved back.
                    if (Split.XSplit != 0)
                    {
                        int leftColumn = GetScrollLeftColumn() + Split.XSplit;
                        if (leftColumn > 16383)
                        {
                            leftColumn = 16383;
                        }
                        if (leftColumn > Split.GetTopLeftColumn())
                        {
                            Split.SetTopLeftColumn(leftColumn);
                        }
                    }
                    if (Split.YSplit != 0)
                    {
                        int topRow = GetScrollTopRow() + Split.YSplit;
                        if (topRow > 1048575)
                        {
                            topRow = 1048575;
                        }
                        if (topRow > Split.GetTopLeftRow())
                        {
                            Split.SetTopLeftRow(topRow);
                        }
                    }
                    // Every pane gets the active pane's active cell, offset and selected range.
                    for (int paneIndex = 0; paneIndex < ((SpreadsheetGear.IPanes)this).Count; paneIndex++)
                    {
                        ChartListener.ChartRef kind = this.GetPaneKindAt(paneIndex);
                        this.GetPane(kind);
                        this.GetPane(kind).Assign(activePane.GetActiveRange(), activePane.GetOffset(), activePane.GetPaneRange(), true);
                    }
                    this.SetFreezePanesFlag(true);
                }
                else
                {
                    // The split sizes are remembered so the split can be restored once freezing is
                    // removed.
                    previousColumns = Split.XSplit;
                    previousRows = Split.YSplit;
                    // A freeze created without a split restores no split and resets the top-left
                    // cell.
                    if (IsFrozenNoSplit())
                    {
                        previousColumns = previousRows = 0;
                        Split.SetTopLeftColumn(0);
                        Split.SetTopLeftRow(0);
                        this.SetFrozenNoSplit(false);
                    }
                    Split.XSplit = 0;
                    Split.YSplit = 0;
                    Split.SetTopLeftRow(0);
                    Split.SetTopLeftColumn(0);
                    this.SetFreezePanesFlag(false);
                    // RestoreColumnSplit and RestoreRowSplit run only after the split is cleared,
                    // and only for axes that had a split.
                    if (previousColumns != 0)
                    {
                        this.RestoreColumnSplit(previousColumns);
                    }
                    if (previousRows != 0)
                    {
                        this.RestoreRowSplit(previousRows);
                    }
                }
                RefreshPanes();
                this.MarkDirty(DirtyFlag.Panes);
            }
        }
    }
}
