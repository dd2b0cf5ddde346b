/*
 * Keeps a worksheet's merged-cell areas and its conditional-format entries. ColumnDimensions
 * stores AreaRef areas in a gap buffer kept sorted by CompareTo, which its searches treat as
 * ascending first row. It also tracks MaxSpan, the tallest row count ever added, so a query can
 * binary-search with LowerBoundRow to MaxSpan - 1 rows above its target and walk forward until
 * areas start past the target's last row. RuleComparer holds a growable array of
 * conditional-format entries and one RuleSet state: EvaluateWithFlags matches rules for a
 * rectangle, FindResult evaluates and caches them per cell, and the Apply methods fold the matched
 * rules into formatting outputs.
 */
using System;
using System.Collections.Generic;

internal partial class Worksheet2 : IWorksheetBase, SpreadsheetGear.IWorksheet, SpreadsheetGear.ISheet, SpreadsheetGear.IPrintable, SpreadsheetGear.Advanced.Cells.IValues, SpreadsheetGear.IWorksheetWindowInfos, ISheetContent, SpreadsheetGear.ITab, IComparableWorksheet<Worksheet2>
{
    internal partial class ColumnDimensions : IComparer<AreaRef>
    {
        /// <summary>
        /// Calls ExpandBounds of each live area on the four bounds, single-cell areas included.
        /// Live entries sit before GapStart and after a gap of GapLength slots, so the index jumps
        /// straight over the gap. With no areas the bounds come back unchanged.
        /// </summary>
        internal void TransformAll(ref int firstRow, ref int firstColumn, ref int lastRow, ref int lastColumn)
        {
            AreaRef[] areas = this.Areas.Items;
            int index = 0;
            for (; index < this.Areas.GapStart; index++)
                areas[index].ExpandBounds(ref firstRow, ref firstColumn, ref lastRow, ref lastColumn);
            index += this.Areas.GapLength;
            for (; index < areas.Length; index++)
                areas[index].ExpandBounds(ref firstRow, ref firstColumn, ref lastRow, ref lastColumn);
        }

        /// <summary>
        /// Replaces row and column with the top-left cell of the area covering them, or leaves both
        /// as passed when no area covers the cell. Example: for an area spanning rows 4..6 and
        /// columns 2..3, cell (5,3) becomes (4,2).
        /// </summary>
        internal void GetTopLeftAt(ref int row, ref int column)
        {
            int index = this.FindIndex(row, column);
            if (index >= 0)
            {
                row = this.Areas.Items[index].FirstRow();
                column = this.Areas.Items[index].FirstColumn();
            }
        }

        /// <summary>
        /// Adds to result each stored area that intersects area, creating result on the first hit
        /// so it stays null when nothing intersects. With skipOverlapping set, an area that
        /// overlaps one already in result is left out, so earlier areas in sort order win. Areas
        /// result held before the call also block.
        /// </summary>
        internal void CollectOverlapping(ref ColumnDimensions result, AreaRef area, bool skipOverlapping)
        {
            if (this.Size() == 0)
                return;

            AreaRef[] areas = this.Areas.Items;
            // The scan starts MaxSpan - 1 rows above area's first row to catch merges reaching
            // down into it, and ends once an area starts below area's last row.
            for (int index = this.LowerBoundRow(area.FirstRow() - this.MaxSpan + 1);
                index < areas.Length && areas[index].FirstRow() <= area.LastRow();
                index = this.Areas.NextIndex(index))
            {
                if (areas[index].Intersects(area.FirstRow(), area.FirstColumn(), area.LastRow(), area.LastColumn()))
                {
                    if (result == null)
                        result = new ColumnDimensions(this.Owner);
                    if (!skipOverlapping || !result.OverlapsRange(areas[index].FirstRow(), areas[index].FirstColumn(), areas[index].LastRow(), areas[index].LastColumn()))
                        result.AddArea(areas[index]);
                }
            }
        }

        /// <summary>
        /// Grows area over every merge that overlaps it in one forward pass and returns true only
        /// when its bounds changed. Overlap is always tested against area as passed, while the
        /// growing lastRow only lengthens the scan, so a merge that touches just the newly added
        /// part is not pulled in during this call.
        /// </summary>
        internal bool ClipToMerged(ref AreaRef area)
        {
            bool result = false;
            if (this.Size() != 0)
            {
                AreaRef[] areas = this.Areas.Items;
                int index = this.LowerBoundRow(area.FirstRow() - this.MaxSpan + 1);
                int firstRow = area.FirstRow();
                int firstColumn = area.FirstColumn();
                int lastRow = area.LastRow();
                int lastColumn = area.LastColumn();
                for (; index < areas.Length && areas[index].FirstRow() <= lastRow; index = this.Areas.NextIndex(index))
                {
                    if (areas[index].Overlaps(area))
                        areas[index].ExpandBounds(ref firstRow, ref firstColumn, ref lastRow, ref lastColumn);
                }
                // Writes back only on a real change, so the return value tells whether any edge
                // moved.
                if (!area.EqualsBounds(firstRow, firstColumn, lastRow, lastColumn))
                {
                    area.SetBounds(firstRow, firstColumn, lastRow, lastColumn);
                    result = true;
                }
            }
            return result;
        }

        /// <summary>
        /// Grows the rectangle over each merge that overlaps it or borders it within one row or
        /// column, diagonals included, and whose top-left cell has content per Owner.HasContentAt.
        /// Later areas are tested against the enlarged bounds, and the scan end moves too because
        /// lastRow is reread each step. Example: rectangle rows 5..5, columns 2..2, and a merge at
        /// rows 6..7, columns 3..4 with content at (6,3) touch diagonally, giving rows 5..7,
        /// columns 2..4.
        /// </summary>
        internal void ExpandToAdjacent(ref int firstRow, ref int firstColumn, ref int lastRow, ref int lastColumn)
        {
            if (this.Size() == 0)
                return;

            AreaRef[] areas = this.Areas.Items;
            for (int index = this.LowerBoundRow(firstRow - this.MaxSpan + 1);
                index < areas.Length && areas[index].FirstRow() - 1 <= lastRow;
                index = this.Areas.NextIndex(index))
            {
                if (areas[index].LastRow() + 1 >= firstRow
                    && areas[index].FirstColumn() - 1 <= lastColumn
                    && areas[index].LastColumn() + 1 >= firstColumn
                    && this.Owner.HasContentAt(areas[index].FirstRow(), areas[index].FirstColumn()))
                {
                    areas[index].ExpandBounds(ref firstRow, ref firstColumn, ref lastRow, ref lastColumn);
                }
            }
        }

        /// <summary>
        /// Returns true when no stored merge overlaps area. Otherwise the answer comes from the
        /// first overlapping merge in sort order alone, through its Contains(area); later
        /// overlapping merges are not checked.
        /// </summary>
        internal bool CanMerge(AreaRef area)
        {
            if (this.Size() != 0)
            {
                AreaRef[] areas = this.Areas.Items;
                for (int index = this.LowerBoundRow(area.FirstRow() - this.MaxSpan + 1);
                    index < areas.Length && areas[index].FirstRow() <= area.LastRow();
                    index = this.Areas.NextIndex(index))
                {
                    if (areas[index].Overlaps(area))
                        return areas[index].Contains(area);
                }
            }
            return true;
        }

        /// <summary>
        /// True when some stored area covers the cell, single-cell areas included.
        /// </summary>
        internal bool Contains(int row, int column)
        {
            return this.FindIndex(row, column) >= 0;
        }

        /// <summary>
        /// Judges width only: an area more than one column wide gives true, while a one-column area
        /// spanning several rows gives false, as does a cell in no area.
        /// </summary>
        internal bool IsMultiCellMerge(int row, int column)
        {
            int index = this.FindIndex(row, column);
            return index >= 0 && this.Areas.Items[index].ColumnCount() != 1;
        }

        /// <summary>
        /// True when an intersecting area is more than one column wide; one-column areas are
        /// ignored however many rows they span, and an empty store gives false.
        /// </summary>
        internal bool IntersectsRange(int firstRow, int firstColumn, int lastRow, int lastColumn)
        {
            if (this.Size() != 0)
            {
                AreaRef[] areas = this.Areas.Items;
                for (int index = this.LowerBoundRow(firstRow - this.MaxSpan + 1);
                    index < areas.Length && areas[index].FirstRow() <= lastRow;
                    index = this.Areas.NextIndex(index))
                {
                    if (areas[index].Intersects(firstRow, firstColumn, lastRow, lastColumn) && areas[index].ColumnCount() != 1)
                        return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Sets found to whether an area covers the cell and returns true only for an area taller
        /// than one row. A wide one-row area therefore yields found true with a false result.
        /// </summary>
        internal bool TryGetAnchor(int row, int column, out bool found)
        {
            int index = this.FindIndex(row, column);
            if (index >= 0)
            {
                found = true;
                return this.Areas.Items[index].RowCount() != 1;
            }
            found = false;
            return false;
        }

        /// <summary>
        /// True for cells inside an area but not at its top-left corner. Example: for an area at
        /// rows 4..6, columns 2..3, cell (4,3) gives true, while (4,2) and uncovered cells give
        /// false.
        /// </summary>
        internal bool IsNonAnchor(int row, int column)
        {
            int index = this.FindIndex(row, column);
            return index >= 0 && (this.Areas.Items[index].FirstRow() != row || this.Areas.Items[index].FirstColumn() != column);
        }

        /// <summary>
        /// Same walk as IntersectsRange without the width filter, so any intersecting area gives
        /// true. CollectOverlapping calls this on its result to keep the collected areas apart.
        /// </summary>
        internal bool OverlapsRange(int firstRow, int firstColumn, int lastRow, int lastColumn)
        {
            if (this.Size() != 0)
            {
                AreaRef[] areas = this.Areas.Items;
                for (int index = this.LowerBoundRow(firstRow - this.MaxSpan + 1);
                    index < areas.Length && areas[index].FirstRow() <= lastRow;
                    index = this.Areas.NextIndex(index))
                {
                    if (areas[index].Intersects(firstRow, firstColumn, lastRow, lastColumn))
                        return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Looks up only the top-left cell of range. When that cell lies in a stored area, a new
        /// CellRange over the whole area is returned; otherwise range itself comes back.
        /// </summary>
        internal SpreadsheetGear.IRange GetMergedRange(SpreadsheetGear.IRange range)
        {
            int index = this.FindIndex(range.Row, range.Column);
            if (index < 0)
                return range;
            SpreadsheetGear.IRange result = new CellRange(this.Owner, this.Areas.Items[index]);
            return result;
        }

        /// <summary>
        /// On a hit, copies the covering area into area and returns true; on a miss area keeps
        /// whatever the caller put there.
        /// </summary>
        internal bool TryGetArea(int row, int column, ref AreaRef area)
        {
            int index = this.FindIndex(row, column);
            if (index >= 0)
            {
                area = this.Areas.Items[index];
                return true;
            }
            return false;
        }

        /// <summary>
        /// Returns the physical slot of the first area in sort order covering the cell, or -1.
        /// Starting MaxSpan - 1 rows up is what finds areas that begin above the row. Example: with
        /// MaxSpan 4 and row 10 the search starts at first row 7, since an area starting at row 6
        /// is at most 4 rows tall and ends by row 9.
        /// </summary>
        internal int FindIndex(int row, int column)
        {
            if (this.Size() != 0)
            {
                AreaRef[] areas = this.Areas.Items;
                int index = this.LowerBoundRow(row - this.MaxSpan + 1);
                while (index < areas.Length && areas[index].FirstRow() <= row)
                {
                    if (areas[index].LastRow() >= row && areas[index].LastColumn() >= column && areas[index].FirstColumn() <= column)
                        return index;
                    index = this.Areas.NextIndex(index);
                }
            }
            return -1;
        }

        /// <summary>
        /// Areas that cross the rectangle's edge, intersecting it without lying within it, are
        /// subtracted from a RangeSet holding the rectangle. The first remaining piece from the
        /// enumerator then supplies a row or a column, as returnRow selects. If nothing straddles,
        /// the rectangle's own first row or column is returned; if the subtraction leaves nothing,
        /// the result is -1.
        /// </summary>
        internal int FindExtent(int firstRow, int firstColumn, int lastRow, int lastColumn, bool returnRow)
        {
            RangeSet remaining = null;
            if (this.Size() != 0)
            {
                AreaRef[] areas = this.Areas.Items;
                for (int index = this.LowerBoundRow(firstRow - this.MaxSpan + 1);
                    index < areas.Length && areas[index].FirstRow() <= lastRow;
                    index = this.Areas.NextIndex(index))
                {
                    if (areas[index].Intersects(firstRow, firstColumn, lastRow, lastColumn) && !areas[index].IsWithin(firstRow, firstColumn, lastRow, lastColumn))
                    {
                        if (remaining == null)
                        {
                            // The set is built only on the first straddling area. Its AddArea call
                            // takes the column bounds before the row bounds.
                            remaining = new RangeSet(16383, 1048575);
                            remaining.AddArea(firstColumn, firstRow, lastColumn, lastRow);
                        }
                        remaining.Subtract(areas[index]);
                    }
                }
            }
            if (remaining != null)
            {
                RangeSet.RangeSetEnumerator enumerator = new RangeSet.RangeSetEnumerator(remaining);
                if (enumerator.MoveNext())
                {
                    AreaRef first;
                    enumerator.Current(out first);
                    return returnRow ? first.FirstRow() : first.FirstColumn();
                }
                return -1;
            }
            return returnRow ? firstRow : firstColumn;
        }

        /// <summary>
        /// Binary search for the first physical slot whose area's FirstRow is at least row, or
        /// areas.Length when there is none. Live items form two sorted runs, before GapStart and
        /// after the gap. The front run is searched when its last item starts at or after row, else
        /// the back run. Equal rows steer left to the earliest match. Example: front first rows 2,
        /// 5, 5, 9 and row 5: item 3 starts at 9, so the front run is searched; middle 1 equals 5
        /// and item 0 starts at 2, so 1 is returned.
        /// </summary>
        private int LowerBoundRow(int row)
        {
            AreaRef[] areas = this.Areas.Items;
            int low = 0;
            int high = this.Areas.GapStart - 1;
            if (high < 0 || areas[high].FirstRow() < row)
            {
                low = this.Areas.GapStart + this.Areas.GapLength;
                high = areas.Length - 1;
                if (low > high)
                    return areas.Length;
            }
            while (true)
            {
                int middle = (low + high) >> 1;
                int middleRow = areas[middle].FirstRow();
                if (middleRow > row)
                {
                    high = middle - 1;
                    if (high < low)
                        return middle;
                }
                else if (middleRow < row)
                {
                    low = middle + 1;
                    if (low > high)
                        return this.Areas.NextIndex(middle);
                }
                else
                {
                    if (middle <= low || areas[middle - 1].FirstRow() != row)
                        return middle;
                    high = middle - 1;
                }
            }
        }

        /// <summary>
        /// Inserts area at the logical position found by an upper-bound binary search on CompareTo,
        /// so an area equal to existing ones lands after them. MaxSpan is raised here and lowered
        /// nowhere in these methods, which keeps every search window tall enough. ItemCount is
        /// bumped here, as in the remove, move and resize methods.
        /// </summary>
        internal void AddArea(AreaRef area)
        {
            this.ItemCount++;
            if (area.RowCount() > this.MaxSpan)
                this.MaxSpan = area.RowCount();

            int low = 0;
            int high = this.Size() - 1;
            while (low <= high)
            {
                int middle = (low + high) >> 1;
                // Ties go right. Example: logical items A, B, B, C and a new B: the probes at 1
                // and 2 compare equal and move low up, the probe at 3 sends high down, and the
                // insert lands at 3, between the second B and C.
                if (area.CompareTo(this.Areas.ItemAt(middle)) < 0)
                    high = middle - 1;
                else
                    low = middle + 1;
            }
            this.Areas.Insert(low, ref area);
        }

        /// <summary>
        /// Deletes every area that intersects the rectangle, not only those lying inside it.
        /// </summary>
        internal void RemoveInRange(int firstRow, int firstColumn, int lastRow, int lastColumn)
        {
            if (this.Size() == 0)
                return;

            AreaRef[] areas = this.Areas.Items;
            // The search starts MaxSpan - 1 rows above firstRow, so merges that begin above the
            // range and reach into it are visited too.
            int index = this.LowerBoundRow(firstRow - this.MaxSpan + 1);
            while (index < areas.Length && areas[index].FirstRow() <= lastRow)
            {
                if (areas[index].Intersects(firstRow, firstColumn, lastRow, lastColumn))
                {
                    // Removal shifts the buffer, so the slot is re-derived from the logical
                    // position, which now names the next item; index is not advanced in this
                    // branch.
                    int logical = this.Areas.ToLogical(index);
                    this.Areas.RemoveRange(logical, 1);
                    this.ItemCount++;
                    index = this.Areas.ToPhysical(logical);
                }
                else
                {
                    index = this.Areas.NextIndex(index);
                }
            }
        }

        /// <summary>
        /// Copies source areas lying wholly within the source rectangle into this store, tiling the
        /// target by the source block's size so each repetition gets its own copy. Areas only
        /// partly inside the source rectangle are not copied. Example: source rows 2..3 (rowStep 2)
        /// and target rows 10..15 with equal column spans place each area at the tiles starting at
        /// rows 10, 12 and 14.
        /// </summary>
        internal void CopyAreas(ColumnDimensions source, int sourceFirstRow, int sourceFirstColumn, int sourceLastRow, int sourceLastColumn, int targetFirstRow, int targetFirstColumn, int targetLastRow, int targetLastColumn)
        {
            if (source.Size() == 0)
                return;

            AreaRef[] areas = source.Areas.Items;
            int index = source.LowerBoundRow(sourceFirstRow - source.MaxSpan + 1);
            if (index >= areas.Length)
                return;

            ObserverList<AreaRef> found = default(ObserverList<AreaRef>);
            found.Init();
            // Collecting before any AddArea means the inserts below never alter the list being
            // scanned, even when source is this store.
            while (areas[index].FirstRow() <= sourceLastRow)
            {
                if (areas[index].IsWithin(sourceFirstRow, sourceFirstColumn, sourceLastRow, sourceLastColumn))
                    found.Add(areas[index]);
                index = source.Areas.NextIndex(index);
                if (index >= areas.Length)
                    break;
            }

            if (found.Count() == 0)
                return;

            areas = found.GetItems();
            int rowStep = sourceLastRow - sourceFirstRow + 1;
            int columnStep = sourceLastColumn - sourceFirstColumn + 1;
            for (int row = targetFirstRow; row <= targetLastRow; row += rowStep)
            {
                for (int column = targetFirstColumn; column <= targetLastColumn; column += columnStep)
                {
                    for (int i = 0; i < found.Count(); i++)
                    {
                        AreaRef area = areas[i];
                        // Shifts the copy by the distance from the source block's top-left to this
                        // tile's top-left. AddArea then keeps the sort order and MaxSpan current.
                        area.Offset(row - sourceFirstRow, column - sourceFirstColumn);
                        this.AddArea(area);
                    }
                }
            }
        }

        /// <summary>
        /// Shifts each area intersecting the rectangle by the offsets, keeping its size. An area
        /// whose shifted last row falls above firstRow, or whose shifted last column falls left of
        /// firstColumn, is deleted instead. Example: with the rectangle starting at row 5 and
        /// rowOffset -3, an area at rows 5..6 would end at row 3, so it is removed. This walk has
        /// no row cutoff and runs to the end of the buffer.
        /// </summary>
        internal void MoveAreas(int firstRow, int firstColumn, int lastRow, int lastColumn, int rowOffset, int columnOffset)
        {
            if (this.Size() == 0)
                return;

            AreaRef[] areas = this.Areas.Items;
            int index = this.LowerBoundRow(firstRow - this.MaxSpan + 1);
            while (index < areas.Length)
            {
                AreaRef area = areas[index];
                if (area.Intersects(firstRow, firstColumn, lastRow, lastColumn))
                {
                    this.ItemCount++;
                    int newLastRow = area.LastRow() + rowOffset;
                    int newLastColumn = area.LastColumn() + columnOffset;
                    if (newLastRow < firstRow || newLastColumn < firstColumn)
                    {
                        // Same re-derivation as in RemoveInRange; continue skips NextIndex because
                        // the slot now holds the next item.
                        int logical = this.Areas.ToLogical(index);
                        this.Areas.RemoveRange(logical, 1);
                        index = this.Areas.ToPhysical(logical);
                        continue;
                    }
                    areas[index].SetBounds(area.FirstRow() + rowOffset, area.FirstColumn() + columnOffset, newLastRow, newLastColumn);
                }
                index = this.Areas.NextIndex(index);
            }
        }

        /// <summary>
        /// Moves every intersecting area by the offsets with its size unchanged and never removes
        /// one. Unlike MoveAreas, the walk stops once areas start below lastRow.
        /// </summary>
        internal void ResizeAreas(int firstRow, int firstColumn, int lastRow, int lastColumn, int rowOffset, int columnOffset)
        {
            if (this.Size() == 0)
                return;

            AreaRef[] areas = this.Areas.Items;
            for (int index = this.LowerBoundRow(firstRow - this.MaxSpan + 1);
                index < areas.Length && areas[index].FirstRow() <= lastRow;
                index = this.Areas.NextIndex(index))
            {
                if (areas[index].Intersects(firstRow, firstColumn, lastRow, lastColumn))
                {
                    this.ItemCount++;
                    areas[index].Offset(rowOffset, columnOffset);
                }
            }
        }

        /// <summary>
        /// Re-sorts the buffer with this class as comparer, which forwards to AreaRef.CompareTo,
        /// the same order AddArea keeps.
        /// </summary>
        internal void Sort2()
        {
            this.Areas.Sort(this);
        }

        /// <summary>
        /// Writes multi-cell areas as BIFF MergeCells records; single-cell areas are never written.
        /// The first pass counts multi-cell areas until one starts past row 65535, the largest
        /// value WriteUInt16 can hold. The second pass writes records of at most 1027 entries, each
        /// holding first row, last row, first column and last column. Example: 2500 counted areas
        /// give records of 1027, 1027 and 446 entries.
        /// </summary>
        internal void WriteBinary(BiffWriter writer)
        {
            int total = 0;
            AreaRef[] areas = this.Areas.Items;
            int index = this.Areas.ToPhysical(0);
            for (; index < areas.Length && areas[index].FirstRow() <= 65535; index = this.Areas.NextIndex(index))
            {
                if (areas[index].IsMultiCell())
                    total++;
            }

            index = this.Areas.ToPhysical(0);
            int written = 0;
            while (true)
            {
                int batch = Math.Min(total - written, 1027);
                if (batch == 0)
                    break;
                writer.BeginRecord(BiffWriter.RecordPart.MergeCells);
                writer.WriteUInt16(batch);
                // The second walk restarts at the first slot in the same order as the count, so
                // exactly the counted areas are written before every batch reaches zero.
                do
                {
                    AreaRef area = areas[index];
                    index = this.Areas.NextIndex(index);
                    if (area.IsMultiCell())
                    {
                        writer.WriteUInt16(area.FirstRow());
                        writer.WriteUInt16(area.LastRow());
                        writer.WriteUInt16(area.FirstColumn());
                        writer.WriteUInt16(area.LastColumn());
                        written++;
                        batch--;
                    }
                }
                while (batch != 0);
                writer.EndRecord();
            }
        }

        /// <summary>
        /// Writes a mergeCells element carrying Size() as its count, then one mergeCell per stored
        /// area, single-cell areas included, with no row limit. An empty store writes nothing at
        /// all.
        /// </summary>
        internal void WriteXml(XmlWriter writer)
        {
            int index = this.Areas.ToPhysical(0);
            AreaRef[] areas = this.Areas.Items;
            if (index >= areas.Length)
                return;

            writer.WriteStartElement("mergeCells");
            writer.WriteAttribute("count", this.Size());
            do
            {
                writer.WriteStartElement("mergeCell");
                writer.WriteAttribute("ref", ref areas[index]);
                writer.WriteEndElement();
                index = this.Areas.NextIndex(index);
            }
            while (index < areas.Length);
            writer.WriteEndElement();
        }

        int IComparer<AreaRef>.Compare(AreaRef x, AreaRef y)
        {
            return x.CompareTo(y);
        }

        /// <summary>
        /// Forward-only cursor for visiting cells in increasing row order. Initialize places it at
        /// the first area that could reach the starting row. Advance moves position past areas that
        /// end above the queried row and then looks ahead for one covering the cell. nextStart
        /// holds the first row of the area at position, or int.MaxValue when none remain.
        /// </summary>
        internal struct MergeAreaCursor
        {
            internal int nextStart;
            private ColumnDimensions owner;
            private int position;

            /// <summary>
            /// On an empty store owner stays unset and nextStart is int.MaxValue. GetBounds and
            /// Advance expect a cursor that found an area here.
            /// </summary>
            internal void Initialize(ColumnDimensions merges, int row)
            {
                this.nextStart = int.MaxValue;
                if (merges.Size() != 0)
                {
                    this.owner = merges;
                    AreaRef[] areas = merges.Areas.Items;
                    int index = merges.LowerBoundRow(row - merges.MaxSpan + 1);
                    if (index < areas.Length)
                    {
                        this.position = index;
                        this.nextStart = areas[index].FirstRow();
                    }
                }
            }

            /// <summary>
            /// Returns the column span of the first area from position onward that contains the
            /// cell. It expects such an area to exist, since the loop has no end check.
            /// </summary>
            internal void GetBounds(int row, int column, out int firstColumn, out int lastColumn)
            {
                AreaRef[] areas = this.owner.Areas.Items;
                int index = this.position;
                while (!areas[index].ContainsCell(row, column))
                    index = this.owner.Areas.NextIndex(index);
                firstColumn = areas[index].FirstColumn();
                lastColumn = areas[index].LastColumn();
            }

            /// <summary>
            /// Returns true when the cell lies in an area spanning more than one row, and sets
            /// found for any covering area; on a miss found keeps its value. The first loop moves
            /// position and nextStart past areas ending above row for good, returning false at the
            /// end or when the next area starts below row. The second loop looks further without
            /// moving position, so later cells of the same row scan from the same spot.
            /// </summary>
            internal bool Advance(int row, int column, ref bool found)
            {
                AreaRef[] areas = this.owner.Areas.Items;
                int index = this.position;
                int firstRow = this.nextStart;
                int lastRow = areas[index].LastRow();
                int firstColumn = areas[index].FirstColumn();
                int lastColumn = areas[index].LastColumn();

                while (lastRow < row)
                {
                    index = this.owner.Areas.NextIndex(index);
                    this.position = index;
                    if (index >= areas.Length)
                    {
                        this.nextStart = int.MaxValue;
                        return false;
                    }
                    firstRow = areas[index].FirstRow();
                    this.nextStart = firstRow;
                    lastRow = areas[index].LastRow();
                    firstColumn = areas[index].FirstColumn();
                    lastColumn = areas[index].LastColumn();
                    if (firstRow > row)
                        return false;
                }

                while (true)
                {
                    if (lastRow >= row && lastColumn >= column && firstColumn <= column)
                    {
                        found = true;
                        // Example: an area at rows 3..5 gives true at row 4, while a one-row area
                        // at row 4 gives false though found becomes true.
                        return firstRow < lastRow;
                    }
                    index = this.owner.Areas.NextIndex(index);
                    if (index >= areas.Length)
                        return false;
                    firstRow = areas[index].FirstRow();
                    lastRow = areas[index].LastRow();
                    firstColumn = areas[index].FirstColumn();
                    lastColumn = areas[index].LastColumn();
                    if (firstRow > row)
                        return false;
                }
            }
        }
    }

    internal partial class RuleComparer : IComparer<RuleComparer.ConditionRuleContainer>
    {
        /// <summary>
        /// Evaluation state for the current pass: the matched rule list, both flag sets and the
        /// per-cell result pool. Evaluate and Restore swap it as a whole.
        /// </summary>
        private RuleSet state;
        /// <summary>
        /// Evaluator version at the last refresh, recorded only when the evaluator was not
        /// calculating.
        /// </summary>
        private int sheetVersion;
        /// <summary>
        /// Context change stamp at the last refresh; ClearResults resets it to zero.
        /// </summary>
        private long calcStamp;
        /// <summary>
        /// Raised by each Add.
        /// </summary>
        private int changeCount;
        internal const int BaseLevel = 1;
        internal const int DefaultCapacity = 40;
        /// <summary>
        /// Only entries[0..count) are read.
        /// </summary>
        private int count;
        /// <summary>
        /// Highest index passed to NoteIndex or handed out by NextIndex.
        /// </summary>
        private int lastMatchIndex;
        private ConditionRuleContainer.PivotItem[] entries;
        private Worksheet2 owner;
        /// <summary>
        /// Flag bits that, when also requested, make EvaluateWithFlags adjust the rectangle through
        /// the owner.
        /// </summary>
        private CellFlags enabledFlags;

        internal RuleComparer(Worksheet2 owner)
        {
            this.owner = owner;
        }

        /// <summary>
        /// Appends item, growing the array to max(3, count * 17 / 10) when full. Example:
        /// capacities run 3, 5, 8, 13, 22 as each limit is reached.
        /// </summary>
        internal void Add(ConditionRuleContainer.PivotItem item)
        {
            this.changeCount++;
            if (this.entries == null || this.count == this.entries.Length)
            {
                ConditionRuleContainer.PivotItem[] grown = new ConditionRuleContainer.PivotItem[Math.Max(3, this.count * 17 / 10)];
                if (this.entries != null)
                    ArrayCopy.Copy(this.entries, grown, this.count);
                this.entries = grown;
            }
            this.entries[this.count++] = item;
        }

        internal void ResetAll()
        {
            for (int i = 0; i < this.count; i++)
                this.entries[i].ResetRules();
        }

        /// <summary>
        /// Drops each entry for which AnyRuleApplies returns true, stepping i back so the entry
        /// shifted into slot i is checked too, then calls Recalculate with level 1.
        /// </summary>
        internal void RemoveFinished()
        {
            for (int i = 0; i < this.count; i++)
            {
                if (this.entries[i].AnyRuleApplies())
                {
                    this.RemoveAt(i);
                    i--;
                }
            }
            this.Recalculate(1);
        }

        /// <summary>
        /// Subtracts the rectangle from every entry's cells and removes entries left without cells;
        /// i-- revisits the slot that RemoveAt refilled.
        /// </summary>
        internal void Update(int firstRow, int firstColumn, int lastRow, int lastColumn)
        {
            for (int i = 0; i < this.count; i++)
            {
                ConditionRuleContainer.PivotItem item = this.entries[i];
                item.SubtractArea(firstRow, firstColumn, lastRow, lastColumn);
                if (!item.HasCells())
                {
                    this.RemoveAt(i);
                    i--;
                }
            }
        }

        /// <summary>
        /// Subtracts each area of range from every entry by calling Update once per area.
        /// </summary>
        internal void AddFromRange(CellRange range)
        {
            for (int i = 0; i < range.AreaCount(); i++)
            {
                AreaRef area = range.GetAreaAt(i);
                this.Update(area.FirstRow(), area.FirstColumn(), area.LastRow(), area.LastColumn());
            }
        }

        /// <summary>
        /// Sets each entry's area from set through SetArea and removes entries that end up without
        /// cells.
        /// </summary>
        internal void ApplyRangeSet(RangeSet set)
        {
            for (int i = 0; i < this.count; i++)
            {
                ConditionRuleContainer.PivotItem item = this.entries[i];
                item.SetArea(set);
                if (!item.HasCells())
                {
                    this.RemoveAt(i);
                    i--;
                }
            }
        }

        /// <summary>
        /// Empties the list from the end, clearing each entry's rule states.
        /// </summary>
        internal void ClearAll()
        {
            while (this.count != 0)
                this.entries[--this.count].ClearRuleStates();
        }

        /// <summary>
        /// Fills a fresh array with copies of every source entry, made through a CalcContext whose
        /// source and target areas are both rows 0..1048575 and columns 0..16383. An empty source
        /// returns before anything changes.
        /// </summary>
        internal void CopyFrom(RuleComparer source)
        {
            int sourceCount = source.count;
            if (sourceCount == 0)
                return;

            this.entries = new ConditionRuleContainer.PivotItem[sourceCount];
            AreaRef all = new AreaRef(0, 0, 1048575, 16383);
            Calc.CalcContext context = new Calc.CalcContext(source.owner, this.owner, false, all, all, true, false);
            for (int i = 0; i < sourceCount; i++)
            {
                this.entries[i] = new ConditionRuleContainer.PivotItem(this.owner);
                this.entries[i].CopyFrom(context, source.entries[i], true);
                this.count++;
            }
        }

        /// <summary>
        /// Copies entries that touch the source rectangle to the target. From another comparer each
        /// entry is cloned into this one, its rules sorted and the clone added before MoveFrom
        /// places its cells. When source is this comparer, the entry itself goes to MoveFrom as
        /// both target and origin. A null context is built from the two rectangles.
        /// </summary>
        internal void CopyEntries(Calc.CalcContext context, RuleComparer source, int sourceFirstRow, int sourceFirstColumn, int sourceLastRow, int sourceLastColumn, int targetFirstRow, int targetFirstColumn, int targetLastRow, int targetLastColumn)
        {
            int sourceCount = source.count;
            if (sourceCount == 0)
                return;

            if (context == null)
                context = new Calc.CalcContext(source.owner, this.owner, false, new AreaRef(sourceFirstRow, sourceFirstColumn, sourceLastRow, sourceLastColumn), new AreaRef(targetFirstRow, targetFirstColumn, targetLastRow, targetLastColumn), false, false);

            for (int i = 0; i < sourceCount; i++)
            {
                ConditionRuleContainer.PivotItem item = source.entries[i];
                if (!item.IntersectsArea(sourceFirstRow, sourceFirstColumn, sourceLastRow, sourceLastColumn))
                    continue;

                ConditionRuleContainer.PivotItem target = item;
                if ((object)source != (object)this)
                {
                    target = new ConditionRuleContainer.PivotItem(this.owner);
                    target.CopyFrom(context, item, false);
                    target.SortRules(true);
                    this.Add(target);
                }
                target.MoveFrom(item, sourceFirstRow, sourceFirstColumn, sourceLastRow, sourceLastColumn, targetFirstRow, targetFirstColumn, targetLastRow, targetLastColumn);
            }
        }

        /// <summary>
        /// Clears the entry's rule states, shifts later entries left over it and nulls the freed
        /// last slot.
        /// </summary>
        internal void RemoveAt(int index)
        {
            this.entries[index].ClearRuleStates();
            if (index + 1 < this.count)
                ArrayCopy.Copy(this.entries, index + 1, this.entries, index, this.count - (index + 1));
            this.entries[--this.count] = null;
        }

        /// <summary>
        /// Finds item by reference and removes it; item must be in the list, since the search has
        /// no bound.
        /// </summary>
        internal void Remove(ConditionRuleContainer.PivotItem item)
        {
            int index = 0;
            while ((object)this.entries[index] != (object)item)
                index++;
            this.RemoveAt(index);
        }

        /// <summary>
        /// Passes the rectangle and offsets to each entry's UpdateArea and drops entries left
        /// without cells.
        /// </summary>
        internal void OffsetEntries(int firstRow, int firstColumn, int lastRow, int lastColumn, int rowOffset, int columnOffset)
        {
            for (int i = 0; i < this.count; i++)
            {
                ConditionRuleContainer.PivotItem item = this.entries[i];
                item.UpdateArea(firstRow, firstColumn, lastRow, lastColumn, rowOffset, columnOffset);
                if (!item.HasCells())
                {
                    this.RemoveAt(i);
                    i--;
                }
            }
        }

        /// <summary>
        /// Zeroes calcStamp and clears cached per-cell results: the pool held in state if there is
        /// one, else the pool parked in state.cellKeys.
        /// </summary>
        internal void ClearResults()
        {
            this.calcStamp = 0L;
            if (this.state.keyPool != null)
            {
                this.state.keyPool.Clear();
                return;
            }
            CellContext.CellKeyPool pool = this.state.cellKeys.Get();
            if (pool != null)
                pool.Clear();
        }

        /// <summary>
        /// Starts a fresh evaluation and hands the old state back through previous so Restore can
        /// bring it back. The held pool goes back to cellKeys first, so previous carries no pool.
        /// </summary>
        internal void Evaluate(int firstRow, int firstColumn, int lastRow, int lastColumn, CellFlags flags, out RuleSet previous)
        {
            this.ReleaseResult();
            previous = this.state;
            this.state = default(RuleSet);
            this.EvaluateWithFlags(firstRow, firstColumn, lastRow, lastColumn, flags);
        }

        /// <summary>
        /// Records flags, may adjust the rectangle, then matches rules. With no matching rules it
        /// returns before the refresh and holds no pool.
        /// </summary>
        internal void EvaluateWithFlags(int firstRow, int firstColumn, int lastRow, int lastColumn, CellFlags flags)
        {
            this.state.firstFlags = flags;
            // Only Flag1, Flag128 and Flag256, when both requested and enabled, route the bounds
            // through the owner's Adjust methods.
            if ((flags & this.enabledFlags & (CellFlags.Flag1 | CellFlags.Flag128 | CellFlags.Flag256)) != 0)
            {
                firstRow = this.owner.AdjustFirstRow(firstRow);
                firstColumn = this.owner.AdjustFirstColumn(firstColumn);
                lastRow = this.owner.AdjustLastRow(lastRow);
                lastColumn = this.owner.AdjustLastColumn(lastColumn);
            }

            // MatchRules also fills secondFlags, which later gate the Apply methods and
            // NextBoundary.
            this.state.ruleList = this.MatchRules(firstRow, firstColumn, lastRow, lastColumn, flags, out this.state.secondFlags);
            if (this.state.ruleList == null)
                return;

            global::CellContext context = this.owner.Context;
            EvalContext evaluator = context.Evaluator;
            // && binds tighter than ||: refresh when the version changed outside a calculation, or
            // whenever the context stamp moved. Example: a version change during calculation with
            // an unchanged stamp skips the refresh.
            if (evaluator.CurrentVersion() != this.sheetVersion && !evaluator.IsCalculating() || this.calcStamp != context.ChangeStamp())
            {
                this.ClearResults();
                for (int i = 0; i < this.count; i++)
                    this.entries[i].UpdateValueCache();
                // The version is not recorded during calculation, so once it ends a still-changed
                // version triggers the refresh.
                if (!evaluator.IsCalculating())
                    this.sheetVersion = evaluator.Version();
                this.calcStamp = context.ChangeStamp();
            }
            // Takes the pool out of cellKeys so this state holds it until released.
            this.AcquireResult();
        }

        /// <summary>
        /// Returns the pool and clears the rule list and first flags; secondFlags keep their value.
        /// </summary>
        internal void Reset()
        {
            this.ReleaseResult();
            this.state.ruleList = null;
            this.state.firstFlags = CellFlags.None;
        }

        /// <summary>
        /// Brings back a state saved by Evaluate, reacquiring a pool when IsFlagged is true.
        /// </summary>
        internal void Restore(ref RuleSet saved)
        {
            this.state = saved;
            if (this.state.IsFlagged())
                this.AcquireResult();
        }

        /// <summary>
        /// Hands the held pool back to cellKeys and drops the reference in state.
        /// </summary>
        private void ReleaseResult()
        {
            if (this.state.keyPool != null)
            {
                this.state.cellKeys.Release(this.state.keyPool);
                this.state.keyPool = null;
            }
        }

        /// <summary>
        /// If cellKeys holds a pool, moves it into keyPool and empties the cellKeys slot.
        /// </summary>
        private void AcquireResult()
        {
            this.state.keyPool = this.state.cellKeys.Get();
            if (this.state.keyPool != null)
                this.state.cellKeys.Set((CellContext.CellKeyPool)null);
        }

        /// <summary>
        /// A cached CellContext in keyPool is used as is. Otherwise rules are tried in list order:
        /// the context is created at the first rule whose range covers the cell, and each rule
        /// evaluating true is recorded until one with StopIfTrue matches. hasFormat is written only
        /// when a context exists, as true when a covering range has non-empty rules or the book is
        /// dirty.
        /// </summary>
        private CellContext FindResult(int row, int column, ref bool hasFormat)
        {
            CellContext result = null;
            if (this.state.ruleList != null)
            {
                if (this.state.keyPool != null)
                    result = this.state.keyPool.Find(row, column);

                if (result == null)
                {
                    for (int ruleCount = this.state.ruleList.Count(), i = 0; i < ruleCount; i++)
                    {
                        ConditionRuleContainer rule = this.state.ruleList.Get(i);
                        if (!rule.Range().ContainsPoint(row, column))
                            continue;

                        if (result == null)
                        {
                            result = new CellContext(row, column);
                            // Contexts are cached only when firstFlags equals AllBits; other
                            // passes rebuild them on each call.
                            if (this.state.firstFlags == CellFlags.AllBits)
                            {
                                if (this.state.keyPool == null)
                                    this.state.keyPool = new CellContext.CellKeyPool();
                                this.state.keyPool.Add(result);
                            }
                        }
                        if (rule.Range().HasNonEmptyRules())
                            result.hasFormat = true;
                        if (rule.Evaluate(result))
                        {
                            result.AddRule(rule);
                            if (rule.StopIfTrue())
                                break;
                        }
                    }
                }
            }
            if (result != null)
                hasFormat = result.hasFormat || this.owner.GetBook().IsDirty();
            return result;
        }

        /// <summary>
        /// The answer starts as current + 1. When secondFlags include Flag2, Flag4 or Flag16, each
        /// matched rule's area refines it through FindNext(first, result - 1, limit), each rule
        /// starting from the previous rule's answer, and a result equal to first ends the loop
        /// early.
        /// </summary>
        internal int NextBoundary(int first, int current, int limit)
        {
            int result = current + 1;
            if ((this.state.secondFlags & (CellFlags.Flag2 | CellFlags.Flag4 | CellFlags.Flag16)) != 0)
            {
                for (int ruleCount = this.state.ruleList.Count(), i = 0; i < ruleCount; i++)
                {
                    result = this.state.ruleList.Get(i).Range().Area().FindNext(first, result - 1, limit);
                    if (result == first)
                        break;
                }
            }
            return result;
        }

        /// <summary>
        /// Fills data-bar and icon output when secondFlags hold Flag2 or Flag4. The first matched
        /// rule whose AsIconSet yields a DataBarFormat sets bar, and the first whose AsTop10 yields
        /// an IconSetFormat sets icon. The walk ends once both are set, so earlier rules win.
        /// </summary>
        internal void ApplyBorders(int row, int column, ref BarGeometry bar, ref CellIconInfo icon, ref bool applied, ref bool hasFormat)
        {
            if ((this.state.secondFlags & (CellFlags.Flag2 | CellFlags.Flag4)) == 0)
                return;

            CellContext context = this.FindResult(row, column, ref hasFormat);
            if (context == null)
                return;

            ItemList<ConditionRuleContainer> rules = context.GetRules();
            if (rules == null)
                return;

            // Reading marks the bar as still open and Done the icon; each bit is cleared once its
            // output is set.
            ReadState pending = ReadState.Reading | ReadState.Done;
            for (int ruleCount = rules.Count(), i = 0; i < ruleCount; i++)
            {
                ConditionRuleContainer rule = rules.Get(i);
                if ((pending & ReadState.Reading) != 0)
                {
                    ConditionRuleContainer.ConditionRuleBase.DataBarFormat dataBar = rule.AsIconSet();
                    if (dataBar != null)
                    {
                        dataBar.FillBarGeometry(context, ref bar, ref applied);
                        pending &= ~ReadState.Reading;
                    }
                }
                if ((pending & ReadState.Done) != 0)
                {
                    ConditionRuleContainer.ConditionRuleBase.IconSetFormat iconSet = rule.AsTop10();
                    if (iconSet != null)
                    {
                        iconSet.ApplyToFormat(context, ref icon, ref applied);
                        pending &= ~ReadState.Done;
                    }
                }
                if (pending == 0)
                    break;
            }
        }

        /// <summary>
        /// Offers the font outputs to each matched rule's ApplyFontOverrides in order, starting
        /// from a fixed mask and stopping when remaining reaches zero. Like each Apply method it
        /// returns early when its secondFlags bits are absent, when FindResult yields no context,
        /// or when no rules matched; FindResult may already have set hasFormat.
        /// </summary>
        internal void ApplyFont(int row, int column, ref FontData.FillKind fontFlags, ref SpreadsheetGear.UnderlineStyle underline, ref SpreadsheetGear.Color color, ref bool applied, ref bool hasFormat)
        {
            if ((this.state.secondFlags & CellFlags.FlagMask96) == 0)
                return;

            CellContext context = this.FindResult(row, column, ref hasFormat);
            if (context == null)
                return;

            ItemList<ConditionRuleContainer> rules = context.GetRules();
            if (rules == null)
                return;

            FontData.FillKind remaining = (FontData.FillKind)171442176u;
            for (int ruleCount = rules.Count(), i = 0; i < ruleCount; i++)
            {
                rules.Get(i).ApplyFontOverrides(ref remaining, ref fontFlags, ref underline, ref color, ref applied);
                if (remaining == 0)
                    break;
            }
        }

        /// <summary>
        /// Uses a single pending flag instead of a mask: matched rules are offered color through
        /// ApplyBorderOverride in order until one clears pending.
        /// </summary>
        internal void ApplyFlags(int row, int column, ref ColorInfo color, ref bool hasFormat)
        {
            if ((this.state.secondFlags & CellFlags.Flag16) == 0)
                return;

            CellContext context = this.FindResult(row, column, ref hasFormat);
            if (context == null)
                return;

            ItemList<ConditionRuleContainer> rules = context.GetRules();
            if (rules == null)
                return;

            bool pending = true;
            for (int ruleCount = rules.Count(), i = 0; i < ruleCount; i++)
            {
                rules.Get(i).ApplyBorderOverride(ref pending, ref color);
                if (!pending)
                    break;
            }
        }

        /// <summary>
        /// Starts from ApplyFlags.All and offers the fill outputs, with the cell context, to each
        /// matched rule's ApplyFillOverrides until no flag remains.
        /// </summary>
        internal void ApplyFill(int row, int column, ref SpreadsheetGear.Pattern pattern, ref SpreadsheetGear.Color patternColor, ref SpreadsheetGear.Color backColor, ref CellFormat2.FillEffect effect, ref bool hasFormat)
        {
            if ((this.state.secondFlags & CellFlags.FlagMixed129) == 0)
                return;

            CellContext context = this.FindResult(row, column, ref hasFormat);
            if (context == null)
                return;

            ItemList<ConditionRuleContainer> rules = context.GetRules();
            if (rules == null)
                return;

            CellFormat2.ApplyFlags remaining = CellFormat2.ApplyFlags.All;
            for (int ruleCount = rules.Count(), i = 0; i < ruleCount; i++)
            {
                rules.Get(i).ApplyFillOverrides(context, ref remaining, ref pattern, ref patternColor, ref backColor, ref effect);
                if (remaining == 0)
                    break;
            }
        }

        /// <summary>
        /// Offers both format slots to ApplyCellOverrides with remaining set to Foreground and
        /// Background; firstSet and secondSet are passed through for the rules to update.
        /// </summary>
        internal void ApplyBorderStyle(int row, int column, ref global::CellFormat first, ref bool firstSet, ref global::CellFormat second, ref bool secondSet, ref SpreadsheetGear.Pattern pattern, ref bool hasFormat)
        {
            if ((this.state.secondFlags & (CellFlags.Flag1 | CellFlags.Flag128 | CellFlags.Flag256)) == 0)
                return;

            CellContext context = this.FindResult(row, column, ref hasFormat);
            if (context == null)
                return;

            ItemList<ConditionRuleContainer> rules = context.GetRules();
            if (rules == null)
                return;

            BorderData.BorderFlags remaining = BorderData.BorderFlags.Foreground | BorderData.BorderFlags.Background;
            for (int ruleCount = rules.Count(), i = 0; i < ruleCount; i++)
            {
                rules.Get(i).ApplyCellOverrides(ref remaining, ref first, ref firstSet, ref second, ref secondSet, ref pattern);
                if (remaining == 0)
                    break;
            }
        }

        /// <summary>
        /// Same gate bits as ApplyBorderStyle, but starts from the Outer flags and offers one
        /// format through ApplyPatternOverride.
        /// </summary>
        internal void ApplyEdgeStyle(int row, int column, ref global::CellFormat format, ref bool formatSet, ref SpreadsheetGear.Pattern pattern, ref bool hasFormat)
        {
            if ((this.state.secondFlags & (CellFlags.Flag1 | CellFlags.Flag128 | CellFlags.Flag256)) == 0)
                return;

            CellContext context = this.FindResult(row, column, ref hasFormat);
            if (context == null)
                return;

            ItemList<ConditionRuleContainer> rules = context.GetRules();
            if (rules == null)
                return;

            BorderData.BorderFlags remaining = BorderData.BorderFlags.Outer;
            for (int ruleCount = rules.Count(), i = 0; i < ruleCount; i++)
            {
                rules.Get(i).ApplyPatternOverride(ref remaining, ref format, ref formatSet, ref pattern);
                if (remaining == 0)
                    break;
            }
        }

        /// <summary>
        /// Counterpart of ApplyEdgeStyle for the Inner flags, offered through ApplyFillOffset.
        /// </summary>
        internal void ApplyInnerStyle(int row, int column, ref global::CellFormat format, ref bool formatSet, ref SpreadsheetGear.Pattern pattern, ref bool hasFormat)
        {
            if ((this.state.secondFlags & (CellFlags.Flag1 | CellFlags.Flag128 | CellFlags.Flag256)) == 0)
                return;

            CellContext context = this.FindResult(row, column, ref hasFormat);
            if (context == null)
                return;

            ItemList<ConditionRuleContainer> rules = context.GetRules();
            if (rules == null)
                return;

            BorderData.BorderFlags remaining = BorderData.BorderFlags.Inner;
            for (int ruleCount = rules.Count(), i = 0; i < ruleCount; i++)
            {
                rules.Get(i).ApplyFillOffset(ref remaining, ref format, ref formatSet, ref pattern);
                if (remaining == 0)
                    break;
            }
        }

        /// <summary>
        /// Keeps lastMatchIndex at the largest index seen; smaller values change nothing.
        /// </summary>
        internal void NoteIndex(int index)
        {
            if (index > this.lastMatchIndex)
                this.lastMatchIndex = index;
        }

        /// <summary>
        /// Returns one past the highest index so far and records it. Example: after NoteIndex 3, 7
        /// and 5, two calls return 8 and then 9.
        /// </summary>
        internal int NextIndex()
        {
            return ++this.lastMatchIndex;
        }

        /// <summary>
        /// Lets each entry rewrite its references through visitor, sharing one changes set across
        /// all entries, and removes entries left without cells.
        /// </summary>
        internal void ApplyVisitor(Calc.IShapeVisitor visitor)
        {
            RangeSet changes = null;
            for (int i = 0; i < this.count; i++)
            {
                ConditionRuleContainer.PivotItem item = this.entries[i];
                item.RewriteReferences(visitor, ref changes);
                if (!item.HasCells())
                {
                    this.RemoveAt(i);
                    i--;
                }
            }
        }
    }
}
