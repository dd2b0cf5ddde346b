/*
 * Walks the cells of a range, or the character runs inside a cell, so that a font or cell format
 * can be read, edited and stored back one stretch at a time. RangeCursor visits each area of a
 * CellRange, taking whole-sheet, column, row and cell formats in turn. Its FlushCell stores any
 * cached change over the longest span on which none of the queried format layers change, then
 * steps on. CharacterCursor walks one cell's runs, each keyed by its start offset, splitting or
 * merging them when ApplyStyle sets a style and writing the edited array back in Flush.
 * CellIterator drives a RangeCursor over the range that owns a FontProxy and, for a whole
 * CellBlock, then visits the cells of each area for runs of their own. A null current cell or
 * current style marks the end of each walk, and cached edits reach the sheet only when the walk
 * moves past them.
 */
using System;
using System.Collections;
using SpreadsheetGear;
using SpreadsheetGear.Advanced.Cells;

internal partial class Worksheet2 : IWorksheetBase, IWorksheet, ISheet, IPrintable, IValues, IWorksheetWindowInfos, ISheetContent, ITab, IComparableWorksheet<Worksheet2>
{
    internal partial class CellRange : IRange, IEnumerable, IPrintable, IHyperlinks
    {
        /// <summary>
        /// Pairs a RangeCursor pass over cell formats with a CharacterCursor over character runs.
        /// For a font on a whole CellBlock, the cursor pass comes first and a per-cell run scan
        /// follows. For a CharacterSpan, the cursor pass runs only when span.ᜃ() is 0, and the
        /// span's own runs are walked after it.
        /// </summary>
        private struct CellIterator
        {
            internal CellIterator(CellBlock.FontProxy font)
            {
                CellBlock block = font.fau as CellBlock;
                CellBlock.CharacterSpan span = font.fau as CellBlock.CharacterSpan;
                this.cellBlock = block;
                if (block != null)
                {
                    block.OwnerRange().ᜀ(false, false, false, true);
                }
                else
                {
                    span.ᜂ().ᜀ(false, false, false, true);
                }
                this.usingCursor = false;
                this.cursor = default(RangeCursor);
                this.characters = default(CellBlock.CharacterSpan.CharacterCursor);
                this.area = default(AreaRef);
                this.row = 0;
                this.column = 0;
                this.areaIndex = 0;
                // The cursor pass runs for a whole block, or for a span whose ᜃ() is 0; other
                // spans go straight to their character runs.
                if (block != null || span.ᜃ() == 0)
                {
                    this.usingCursor = true;
                    this.cursor = new RangeCursor((block != null) ? block.OwnerRange() : span.ᜂ(), false);
                }
                // Built for every span, including the cursor case, because Apply may insert a run
                // into it during the cursor pass and MoveNext2 advances it once that pass ends.
                if (span != null)
                {
                    this.characters = new CellBlock.CharacterSpan.CharacterCursor(span);
                }
            }

            /// <summary>
            /// Reads from whichever walk is active: the current cell's ᜃ() during the cursor pass,
            /// else the style of the character cursor's current run, which is null once its runs
            /// are used up.
            /// </summary>
            internal FontData Current2()
            {
                if (this.usingCursor)
                {
                    return this.cursor.CurrentCell().ᜃ();
                }
                return this.characters.CurrentValue();
            }

            /// <summary>
            /// True once the cursor pass has ended, or while the current cell's hws() is true.
            /// </summary>
            internal bool IsExhausted()
            {
                return !this.usingCursor || this.cursor.CurrentCell().hws();
            }

            /// <summary>
            /// Returns a font to edit and caches it where the next step will store it. In the
            /// cursor pass that is the cursor's style field, which FlushCell writes; otherwise it
            /// is the character cursor's pendingStyle, which ApplyStyle writes into the runs.
            /// </summary>
            internal FontData Peek()
            {
                if (!this.usingCursor)
                {
                    return this.characters.LoadPendingStyle();
                }
                return this.cursor.ResolveStyle();
            }

            /// <summary>
            /// Commits the edit made to the font from Peek. In the cursor pass a pending cell is
            /// passed ᜈ(true), as FlushCell does after storing a style. For a span with a cached
            /// cell style, the cell's present font is also pinned as a run starting at the span's
            /// end.
            /// </summary>
            internal void Apply()
            {
                if (this.usingCursor)
                {
                    if (this.cursor.PendingCell() != null)
                    {
                        this.cursor.PendingCell().ᜈ(true);
                    }
                    // CurrentStyle is non-null only until FlushCell stores it, so the font read
                    // from the current cell here is still the one the cell had before this edit.
                    if (this.cellBlock == null && this.cursor.CurrentStyle() != null)
                    {
                        this.characters.InsertRun(this.cursor.CurrentCell().ᜃ());
                        return;
                    }
                }
                else
                {
                    this.characters.ApplyStyle();
                }
            }

            /// <summary>
            /// Stores the current step and moves to the next. The cursor pass is flushed first.
            /// When that pass reports no further cell, the iterator drops to character runs. For a
            /// whole block it then scans the block's areas column by column and row by row, loading
            /// each cell's runs through TryLoadCharacters until one yields a style.
            /// </summary>
            internal void MoveNext2()
            {
                if (this.usingCursor)
                {
                    this.cursor.FlushCell();
                    if (this.cursor.CurrentCell() != null)
                    {
                        return;
                    }
                    // For a block, characters is still the default cursor here. Its Advance finds
                    // no runs and leaves CurrentValue null, so the scan loop below starts at once.
                    this.usingCursor = false;
                    if (this.cellBlock != null)
                    {
                        this.areaIndex = 0;
                        this.area = this.cellBlock.OwnerRange().area;
                        // row is kept one below the next row to test, because the loop
                        // pre-increments it.
                        this.row = this.area.ᜋ() - 1;
                        this.column = this.area.ᜃ();
                    }
                }
                if (this.cellBlock != null)
                {
                    this.characters.Advance();
                    if (this.characters.CurrentValue() != null)
                    {
                        return;
                    }
                    for (;;)
                    {
                        Worksheet2 worksheet = this.cellBlock.OwnerRange().worksheet;
                        // Columns at or beyond fgl.Length are not scanned: column is set to
                        // area.ᜄ(), so the increment below ends this area.
                        if (this.column < worksheet.fgl.Length)
                        {
                            // Rows stop at whichever comes first, area.ᜌ() or fgl[column].ᜈ() - 1.
                            // For example, with area rows 2..50 and a ᜈ() of 10, only rows 2..9
                            // are tried.
                            int lastRow = Math.Min(this.area.ᜌ(), worksheet.fgl[this.column].ᜈ() - 1);
                            while (++this.row <= lastRow)
                            {
                                if (this.TryLoadCharacters())
                                {
                                    return;
                                }
                            }
                        }
                        else
                        {
                            this.column = this.area.ᜄ();
                        }
                        // areaIndex 0 stands for the owner range's own area, so the first
                        // GetAreas() entry read after it is index 1.
                        if (++this.column > this.area.ᜄ())
                        {
                            this.areaIndex++;
                            AreaRef[] areas = this.cellBlock.OwnerRange().GetAreas();
                            // With no areas list, or none left, the method returns with
                            // CurrentValue still null, which ends the iteration.
                            if (areas == null || this.areaIndex == areas.Length)
                            {
                                return;
                            }
                            this.area = areas[this.areaIndex];
                            this.column = this.area.ᜃ();
                        }
                        this.row = this.area.ᜋ() - 1;
                    }
                }
                // For a span without a block, the span's own runs follow the cursor pass, if there
                // was one.
                this.characters.Advance();
            }

            /// <summary>
            /// Looks up the cell at row and column through the worksheet's ᜀ lookup. If it is found
            /// and its ᜂ() holds, a one-cell CellRange supplies characters from 0 up to the
            /// enumerator's CurrentOffset(), and their cursor replaces characters. Otherwise it
            /// returns false and leaves characters as it was.
            /// </summary>
            internal bool TryLoadCharacters()
            {
                global::CellBlock.RangeEnumerator enumerator = default(global::CellBlock.RangeEnumerator);
                Worksheet2 worksheet = this.cellBlock.OwnerRange().worksheet;
                if (!((IWorksheetBase)worksheet).ᜀ(this.row, this.column, ref enumerator) || !enumerator.CurrentCells()[enumerator.CurrentIndex()].ᜂ())
                {
                    return false;
                }
                CellRange rangeForCell = new CellRange(worksheet, this.row, this.column);
                CellBlock.CharacterSpan span = (CellBlock.CharacterSpan)rangeForCell.GetCharacters(0, enumerator.CurrentOffset());
                this.characters = new CellBlock.CharacterSpan.CharacterCursor(span);
                return true;
            }

            /// <summary>
            /// Non-null only when the iterator was built from a whole CellBlock; it selects the
            /// per-cell run scan after the cursor pass.
            /// </summary>
            private CellBlock cellBlock;

            /// <summary>
            /// True while the RangeCursor pass is active; MoveNext2 clears it once the cursor has
            /// no current cell left.
            /// </summary>
            private bool usingCursor;

            private RangeCursor cursor;

            private CellBlock.CharacterSpan.CharacterCursor characters;

            /// <summary>
            /// area, row, column and areaIndex hold the per-cell scan position used by MoveNext2
            /// after the cursor pass.
            /// </summary>
            private AreaRef area;

            private int row;

            private int column;

            private int areaIndex;
        }
        /// <summary>
        /// Visits the formats of each area of a CellRange and stores edits back. currentCell is the
        /// format at the present position, and ResolveStyle and ResolveCell cache an editable copy
        /// of it. FlushCell writes that copy over the whole span sharing the same stored entries
        /// before advancing.
        /// </summary>
        private struct RangeCursor
        {
            /// <summary>
            /// Pass order within an area is WholeSheet, then Columns, then Rows, then Cells.
            /// WholeSheet runs only for whole-range areas with spans, and Rows only for areas with
            /// spans; FlushCell moves from each pass to the next.
            /// </summary>
            internal enum RangeMode
            {
                WholeSheet,
                Columns,
                Rows,
                Cells
            }

            /// <summary>
            /// reverse changes how FlushCell cuts spans, so that an area's first and last row or
            /// column are handled alone. ehy() runs before formatTable is read from fgj.ecs(), and
            /// Reset3 loads the first area.
            /// </summary>
            internal RangeCursor(CellRange range, bool reverse)
            {
                this.areas = new AreaEnumerator(range);
                this.range = range;
                this.rangeFormat = range.__n3ca0fe71bcb2b7913c97637d();
                this.isReverse = reverse;
                this.column = (this.row = 0);
                this.hasSpans = (this.isWholeRange = false);
                this.columnModified = false;
                this.mode = RangeMode.Cells;
                this.area = default(AreaRef);
                this.style = null;
                this.pendingCell = null;
                this.currentCell = null;
                Worksheet2 worksheet = range.worksheet;
                worksheet.ehy();
                this.formatTable = worksheet.fgj.ecs();
                this.Reset3();
            }

            internal bool IsReverse()
            {
                return this.isReverse;
            }

            internal int Column2()
            {
                return this.column;
            }

            internal int Row2()
            {
                return this.row;
            }

            internal RangeMode CurrentMode()
            {
                return this.mode;
            }

            internal bool IsWholeRange()
            {
                return this.isWholeRange;
            }

            internal bool HasSpans()
            {
                return this.hasSpans;
            }

            internal CellEditor PendingCell()
            {
                return this.pendingCell;
            }

            internal FontData CurrentStyle()
            {
                return this.style;
            }

            internal Worksheet2 Worksheet()
            {
                return this.range.worksheet;
            }

            internal CellEditor CurrentCell()
            {
                return this.currentCell;
            }

            /// <summary>
            /// Applies only to areas with spans that are not whole ranges. If the column has no
            /// entry at this row (column beyond efp, or efp[column].ᜅ(row) null) and fgj.ebi has a
            /// row entry different from currentCell, ResolveCell creates a pending cell. FlushCell
            /// then has a pending cell to compare and store even when no style was edited.
            /// </summary>
            internal void EnsureCell()
            {
                if (this.HasSpans() && !this.IsWholeRange())
                {
                    if (this.Column2() >= this.Worksheet().efp.Length || this.Worksheet().efp[this.Column2()].ᜅ(this.Row2()) == null)
                    {
                        CellEditor rowFormat = this.Worksheet().fgj.ebi.ᜅ(this.Row2());
                        if (rowFormat != null && rowFormat != this.currentCell)
                        {
                            this.ResolveCell();
                        }
                    }
                }
            }

            /// <summary>
            /// Creates the editable font once per position from the current cell's ᜃ() and caches
            /// it in style; FlushCell stores it and clears the cache.
            /// </summary>
            internal FontData ResolveStyle()
            {
                if (this.style != null)
                {
                    return this.style;
                }
                return this.style = this.range.worksheet.fgj.ᜣ().ᜂ(this.currentCell.ᜃ());
            }

            /// <summary>
            /// Gets the pending cell from formatTable once per position, based on currentCell;
            /// later calls return the same object until FlushCell clears it.
            /// </summary>
            internal CellEditor ResolveCell()
            {
                if (this.pendingCell != null)
                {
                    return this.pendingCell;
                }
                return this.pendingCell = this.formatTable.ᜂ(this.currentCell);
            }

            /// <summary>
            /// Picks the row entry used in Rows mode. If egn has none at row, a non-whole area
            /// falls back to an efs entry. A whole area lets egn.ᜀ update row by reference and
            /// reads the entry there when that call returns true; otherwise currentCell stays null.
            /// </summary>
            internal void LoadNextSpan()
            {
                Worksheet2 worksheet = this.range.worksheet;
                this.currentCell = worksheet.egn.ᜅ(this.row);
                if (this.currentCell != null)
                {
                    return;
                }
                if (!this.isWholeRange)
                {
                    this.currentCell = worksheet.efs.ᜅ(16383);
                    return;
                }
                if (worksheet.egn.ᜀ(ref this.row))
                {
                    this.currentCell = worksheet.egn.ᜅ(this.row);
                }
            }

            /// <summary>
            /// Stores the cached edit for the present position and steps to the next one. A cached
            /// style is passed through fgj.ᜣ().ᜄ into the pending cell, which then passes through
            /// formatTable.ᜄ. The mode branch decides where the cell is written and how far the
            /// span reaches, then moves row, column or mode on.
            /// </summary>
            internal void FlushCell()
            {
                Worksheet2 worksheet = this.range.worksheet;
                if (this.style != null)
                {
                    this.ResolveCell().ᜀ(worksheet.fgj.ᜣ().ᜄ(this.style));
                    this.pendingCell.ᜈ(true);
                    this.style = null;
                }
                if (this.pendingCell != null)
                {
                    this.pendingCell = this.formatTable.ᜄ(this.pendingCell);
                }
                switch (this.mode)
                {
                    // In Cells mode the span covers the rows from row onward that share the same
                    // entries in egn, in efp[column] and, with spans, in fgj.ebi, capped by
                    // area.ᜌ().
                    case RangeMode.Cells:
                    {
                        int spanStart;
                        int limit;
                        CellEditor baseCell;
                        CellEditor columnCell = null;
                        worksheet.egn.ᜀ(this.row, out spanStart, out limit, out baseCell);
                        // Each layer can only shorten the span. For example, an egn limit of 40,
                        // an area.ᜌ() of 30 and an efp[column] limit of 25 give a spanEnd of 25.
                        int spanEnd = Math.Min(limit, this.area.ᜌ());
                        if (this.column < worksheet.efp.Length)
                        {
                            worksheet.efp[this.column].ᜀ(this.row, out spanStart, out limit, out columnCell);
                            if (limit < spanEnd)
                            {
                                spanEnd = limit;
                            }
                        }
                        if (this.hasSpans)
                        {
                            worksheet.fgj.ebi.ᜀ(this.row, out spanStart, out limit, out baseCell);
                            if (limit < spanEnd)
                            {
                                spanEnd = limit;
                            }
                        }
                        // With no row entry from egn or ebi, the column's efs entry becomes the
                        // base that the pending cell is compared against.
                        if (baseCell == null)
                        {
                            baseCell = worksheet.efs.ᜅ(this.column);
                        }
                        // Under reverse, the area's first row is handled alone, and a span
                        // reaching the last row stops one short of it. For example, with area rows
                        // 5..20, row 5 with spanEnd 12 becomes 5, and row 6 with spanEnd 20
                        // becomes 19, so row 20 is its own next span.
                        if (this.IsReverse() && spanEnd > this.row)
                        {
                            if (this.row <= this.area.ᜋ())
                            {
                                spanEnd = this.row;
                            }
                            else if (spanEnd >= this.area.ᜌ())
                            {
                                spanEnd = Math.Max(this.row, this.area.ᜌ() - 1);
                            }
                        }
                        // A pending cell that differs from the base is written into efp[column]
                        // over row..spanEnd, between the worksheet's ᜁ(column) and ᜀ calls. One
                        // equal to the base goes through ᜂ on an existing column entry instead.
                        // columnModified records that this column was written.
                        if (this.pendingCell != null)
                        {
                            if (this.pendingCell != baseCell)
                            {
                                worksheet.ᜁ(this.column);
                                worksheet.efp[this.column].ᜁ(this.row, spanEnd, this.pendingCell);
                                worksheet.ᜀ(ref worksheet.efp[this.column], this.column);
                                this.columnModified = true;
                            }
                            else if (columnCell != null)
                            {
                                worksheet.efp[this.column].ᜂ(this.row, spanEnd);
                                this.columnModified = true;
                            }
                            this.pendingCell = null;
                        }
                        else if (columnCell == baseCell)
                        {
                            worksheet.efp[this.column].ᜂ(this.row, spanEnd);
                            this.columnModified = true;
                        }
                        // Continue below the span in the same column, running EnsureCell again for
                        // the new row.
                        this.row = spanEnd + 1;
                        if (this.row <= this.area.ᜌ())
                        {
                            this.currentCell = worksheet.eht(this.row, this.column);
                            this.EnsureCell();
                            return;
                        }
                        // When the column is finished, move right. The shortcut below skips
                        // columns only when this one was not written, lies beyond efp, and shares
                        // its efs entry with the next column.
                        if (++this.column <= this.area.ᜄ())
                        {
                            if (!this.columnModified && this.column - 1 >= worksheet.efp.Length && worksheet.efs.ᜅ(this.column - 1) == worksheet.efs.ᜅ(this.column))
                            {
                                // efs.ᜇ(column) gives the column to jump to. Under reverse the
                                // jump is cut like row spans: no jump starts at or before the
                                // area's second column, and none passes its second-to-last column.
                                int nextColumn = worksheet.efs.ᜇ(this.column);
                                if (this.IsReverse())
                                {
                                    if (this.column <= this.area.ᜃ() + 1)
                                    {
                                        nextColumn = this.column;
                                    }
                                    else if (nextColumn >= this.area.ᜄ() - 1)
                                    {
                                        nextColumn = Math.Max(this.column, this.area.ᜄ() - 1);
                                    }
                                }
                                this.column = nextColumn;
                            }
                            if (this.column <= this.area.ᜄ())
                            {
                                this.columnModified = false;
                                this.row = this.area.ᜋ();
                                this.currentCell = worksheet.eht(this.row, this.column);
                                this.EnsureCell();
                                return;
                            }
                        }
                        // Once all columns are done in an area with spans, egn.ᜀ receives fgj.ebi
                        // by reference with the area's row bounds, and ebi.ᜈ() runs before the
                        // next area is loaded.
                        if (this.hasSpans)
                        {
                            worksheet.egn.ᜀ(ref worksheet.fgj.ebi, this.area.ᜋ(), this.area.ᜌ(), this.area.ᜋ(), this.area.ᜌ());
                            worksheet.fgj.ebi.ᜈ();
                        }
                        this.Reset3();
                        return;
                    }
                    // In Rows mode the span runs to egn.ᜇ(row) - 1 and is cut under reverse as in
                    // Cells mode. Without an edit, egn's own row entry becomes the pending cell,
                    // and it is written into fgj.ebi only when worksheet.ᜀ returns false for it.
                    case RangeMode.Rows:
                    {
                        int spanEnd = worksheet.egn.ᜇ(this.row) - 1;
                        if (this.IsReverse() && spanEnd > this.row)
                        {
                            if (this.row <= this.area.ᜋ())
                            {
                                spanEnd = this.row;
                            }
                            else if (spanEnd >= this.area.ᜌ())
                            {
                                spanEnd = Math.Max(this.row, this.area.ᜌ() - 1);
                            }
                        }
                        if (this.pendingCell == null)
                        {
                            this.pendingCell = worksheet.egn.ᜅ(this.row);
                        }
                        if (this.pendingCell != null)
                        {
                            if (!worksheet.ᜀ(this.pendingCell))
                            {
                                worksheet.fgj.ebi.ᜁ(this.row, spanEnd, this.pendingCell);
                            }
                            this.pendingCell = null;
                        }
                        this.row = spanEnd + 1;
                        if (this.row <= this.area.ᜌ())
                        {
                            this.LoadNextSpan();
                            if (this.currentCell != null)
                            {
                                return;
                            }
                        }
                        // When rows run out, or no further row entry is found, switch to Cells
                        // mode from the area's first row, in the column that Columns mode or
                        // Reset3 left at the area start.
                        this.mode = RangeMode.Cells;
                        this.row = this.area.ᜋ();
                        this.currentCell = worksheet.eht(this.row, this.column);
                        this.EnsureCell();
                        return;
                    }
                    // In Columns mode the span covers the columns sharing efs's entry from column
                    // onward, capped at area.ᜄ() and cut under reverse; a pending cell is written
                    // over it with efs.ᜁ.
                    case RangeMode.Columns:
                    {
                        int spanEnd = Math.Min(worksheet.efs.ᜇ(this.column) - 1, this.area.ᜄ());
                        if (this.IsReverse() && spanEnd > this.column)
                        {
                            if (this.column <= this.area.ᜃ())
                            {
                                spanEnd = this.column;
                            }
                            else if (spanEnd >= this.area.ᜄ())
                            {
                                spanEnd = Math.Max(this.column, this.area.ᜄ() - 1);
                            }
                        }
                        if (this.pendingCell != null)
                        {
                            worksheet.efs.ᜁ(this.column, spanEnd, this.pendingCell);
                            this.pendingCell = null;
                        }
                        this.column = spanEnd + 1;
                        if (this.column <= this.area.ᜄ())
                        {
                            this.currentCell = worksheet.efs.ᜅ(this.column);
                            return;
                        }
                        // When the columns are done, column returns to the area start. Rows mode
                        // follows if the area has spans and LoadNextSpan finds an entry; otherwise
                        // Cells mode does.
                        this.column = this.area.ᜃ();
                        if (this.hasSpans)
                        {
                            this.mode = RangeMode.Rows;
                            this.LoadNextSpan();
                            if (this.currentCell != null)
                            {
                                return;
                            }
                        }
                        this.mode = RangeMode.Cells;
                        this.currentCell = worksheet.eht(this.row, this.column);
                        return;
                    }
                    // In WholeSheet mode a pending cell goes to efs.ᜁ without a span, and the
                    // Columns pass then starts at the area's first column.
                    default:
                        if (this.pendingCell != null)
                        {
                            worksheet.efs.ᜁ(this.pendingCell);
                            this.pendingCell = null;
                        }
                        this.mode = RangeMode.Columns;
                        this.currentCell = this.range.worksheet.efs.ᜅ(this.column);
                        return;
                }
            }

            /// <summary>
            /// Loads the next area and picks its first mode. Whole areas start at WholeSheet (with
            /// spans) or Columns. Other areas start at Rows (with spans, if LoadNextSpan finds an
            /// entry) or at Cells. With no area left, currentCell becomes null, which
            /// CellIterator.MoveNext2 reads as the end of the cursor pass.
            /// </summary>
            private void Reset3()
            {
                if (this.areas.TryNextArea(out this.area))
                {
                    this.hasSpans = this.area.ᜊ();
                    this.isWholeRange = this.area.ᜉ();
                    this.row = this.area.ᜋ();
                    this.column = this.area.ᜃ();
                    if (this.isWholeRange)
                    {
                        if (this.hasSpans)
                        {
                            this.mode = RangeMode.WholeSheet;
                            this.currentCell = this.range.worksheet.efs.ᜅ();
                            return;
                        }
                        this.mode = RangeMode.Columns;
                        this.currentCell = this.range.worksheet.efs.ᜅ(this.column);
                        return;
                    }
                    if (this.hasSpans)
                    {
                        this.mode = RangeMode.Rows;
                        this.LoadNextSpan();
                        if (this.currentCell != null)
                        {
                            return;
                        }
                    }
                    this.mode = RangeMode.Cells;
                    this.currentCell = this.range.worksheet.eht(this.row, this.column);
                    this.EnsureCell();
                    return;
                }
                this.currentCell = null;
            }

            private AreaEnumerator areas;

            private readonly CellRange range;

            private readonly CellEditor rangeFormat;

            private readonly bool isReverse;

            private int column;

            private int row;

            private RangeMode mode;

            private bool hasSpans;

            private bool isWholeRange;

            /// <summary>
            /// Set when Cells mode writes into efp for the current column, and cleared on moving to
            /// a new column, so the column-skip shortcut applies only to columns left unwritten.
            /// </summary>
            private bool columnModified;

            private AreaRef area;

            /// <summary>
            /// Editable font from ResolveStyle; while non-null, an edit is waiting for FlushCell.
            /// </summary>
            private FontData style;

            /// <summary>
            /// Editable cell from ResolveCell or EnsureCell; FlushCell clears it after writing it
            /// or dropping it.
            /// </summary>
            private CellEditor pendingCell;

            /// <summary>
            /// Format at the present position; null once every area is done.
            /// </summary>
            private CellEditor currentCell;

            /// <summary>
            /// Supplies pending cells in ResolveCell and processes them in FlushCell through ᜄ.
            /// </summary>
            private readonly gb formatTable;
        }
        internal sealed partial class CellBlock
        {
            internal sealed partial class CharacterSpan : ICharacters
            {
                /// <summary>
                /// Walks the font runs over one CharacterSpan's characters. Runs are keyed by start
                /// offset and treated as ascending; each run's style holds until the next run's
                /// start. position and end bound the span, and runIndex points at the run holding
                /// position. Edits go to the array in editedRuns and reach the span only in Flush.
                /// </summary>
                internal struct CharacterCursor
                {
                    /// <summary>
                    /// When the span has a cell index other than -1, the map and runs are read from
                    /// that cell's CellStorage slot. currentStyle then starts as the cell's own
                    /// font, which applies before the first run.
                    /// </summary>
                    internal CharacterCursor(CharacterSpan span)
                    {
                        this.span = span;
                        this.range = span.faa;
                        this.position = span.fac;
                        this.end = span.fac + span.fad;
                        this.runCount = 0;
                        this.pendingStyle = (this.currentStyle = null);
                        this.editedRuns = (this.runs = null);
                        this.map = SparseMap.Empty2;
                        this.cellIndex = span.ᜁ();
                        if (this.cellIndex != -1)
                        {
                            CellStorage storage = this.range.worksheet.fgi;
                            CellStorage.CellStoreView view = storage.ᜄ(this.cellIndex);
                            int slot = CellStorage.ᜂ(this.cellIndex);
                            view.ᜂ()[slot].ᜁ(view, ref this.map);
                            this.runs = view.ᜂ()[slot].ᜀ(storage, this.cellIndex);
                            if (this.runs != null)
                            {
                                this.runCount = this.runs.Length;
                            }
                            this.currentStyle = this.range.worksheet.eht(this.range.Row, this.range.Column).ᜃ();
                        }
                        // end is clamped to map.ᜇ(), so a span reaching past it is cut short.
                        if (this.end > this.map.ᜇ())
                        {
                            this.end = this.map.ᜇ();
                        }
                        // Finds the run holding position, taking the style of each run that starts
                        // at or before it. Example with run starts 0, 5 and 10: position 7 leaves
                        // runIndex 1 with run 5's style, position 12 leaves runIndex 3 (equal to
                        // runCount) with run 10's style, and position 5 stops exactly on run 1. If
                        // even the first run starts after position, runIndex stays 0 with the
                        // cell's font.
                        this.runIndex = 0;
                        while (this.runIndex < this.runCount)
                        {
                            if (this.runs[this.runIndex].Key() <= this.position)
                            {
                                this.currentStyle = this.runs[this.runIndex].ᜀ();
                                if (this.runs[this.runIndex].Key() == this.position)
                                {
                                    return;
                                }
                            }
                            else
                            {
                                if (this.runIndex == 0)
                                {
                                    break;
                                }
                                this.runIndex--;
                                return;
                            }
                            this.runIndex++;
                        }
                    }

                    internal Worksheet2 Worksheet()
                    {
                        return this.range.worksheet;
                    }

                    internal FontData CurrentValue()
                    {
                        return this.currentStyle;
                    }

                    /// <summary>
                    /// Writes edited runs back to the span, first merging neighbours that hold the
                    /// same font object; fonts A, A, B become A, B with a count of 2. Each slot of
                    /// the edited array gets exactly one dei call: dropped duplicates at once, kept
                    /// slots after span.ᜀ has stored them.
                    /// </summary>
                    internal void Flush()
                    {
                        if (this.editedRuns != null)
                        {
                            int num = 0;
                            for (int i = 1; i < this.editedRuns.Length; i++)
                            {
                                FontData font = this.editedRuns[num].ᜀ();
                                if (this.editedRuns[i].ᜀ() != font)
                                {
                                    this.editedRuns[++num] = this.editedRuns[i];
                                }
                                else
                                {
                                    font.dei();
                                }
                            }
                            int num2 = num + 1;
                            this.span.ᜀ(ref this.map, this.editedRuns, num2);
                            for (int i = 0; i < num2; i++)
                            {
                                this.editedRuns[i].ᜀ().dei();
                            }
                            this.editedRuns = null;
                        }
                    }

                    /// <summary>
                    /// Adds a run starting at end that carries font, covering characters from end
                    /// up to the first existing run. Without runs this happens only when end is
                    /// below map.ᜇ(). With runs it happens only when the first run starts after
                    /// end, and the new run goes in front.
                    /// </summary>
                    internal void InsertRun(FontData font)
                    {
                        if (this.runCount == 0)
                        {
                            if (this.end < this.map.ᜇ())
                            {
                                this.runs = (this.editedRuns = new SparseMap.MapSlot[this.runCount = 1]);
                                this.runs[0].Assign(this.end, font);
                                font.deh();
                                return;
                            }
                        }
                        else if (this.runs[0].Key() > this.end)
                        {
                            this.editedRuns = new SparseMap.MapSlot[this.runCount + 1];
                            ArrayCopy.ᜀ(this.runs, 0, this.editedRuns, 1, this.runCount);
                            this.runs = this.editedRuns;
                            this.runs[0].Assign(this.end, font);
                            this.runCount++;
                            for (int i = 0; i < this.runCount; i++)
                            {
                                this.runs[i].ᜀ().deh();
                            }
                        }
                    }

                    /// <summary>
                    /// Sets pendingStyle over position up to num, where num starts at end. It also
                    /// restores currentStyle from num onward, so characters after the span keep
                    /// their font. It may move a run start, insert one or two runs, or replace a
                    /// run's style. The body runs once per call, since every path leaves through
                    /// break.
                    /// </summary>
                    internal void ApplyStyle()
                    {
                        // Example: with map.ᜇ() 20, runs (0,A) and (10,B), position 4, end 7 and
                        // pending P, the runs become (0,A), (4,P), (7,A), (10,B).
                        int num = this.end;
                        while (this.pendingStyle != null)
                        {
                            // pendingStyle is replaced by fgj.ᜣ().ᜄ applied to itself before it
                            // goes into any run.
                            this.pendingStyle = this.range.worksheet.fgj.ᜣ().ᜄ(this.pendingStyle);
                            if (this.runIndex < this.runCount)
                            {
                                // position lies inside the run at runIndex. If the next run
                                // already has this style and starts no later than num, its
                                // start is simply moved back to position.
                                if (this.runs[this.runIndex].Key() < this.position)
                                {
                                    this.runIndex++;
                                    if (this.runIndex < this.runCount && this.runs[this.runIndex].ᜀ() == this.pendingStyle && this.runs[this.runIndex].Key() <= num)
                                    {
                                        this.runs[this.runIndex].ᜀ(this.position);
                                        // num moves to the start of the run after the merged one,
                                        // or to map.ᜇ() if none follows, so the split check below
                                        // does not cut the merged run at the old end.
                                        num = ((this.runCount <= this.runIndex + 1) ? this.map.ᜇ() : this.runs[this.runIndex + 1].Key());
                                    }
                                    else
                                    {
                                        // Otherwise a slot for pendingStyle is inserted at
                                        // runIndex, shifting later runs up by one; runIndex now
                                        // names the new slot.
                                        this.editedRuns = new SparseMap.MapSlot[this.runCount + 1];
                                        ArrayCopy.ᜀ(this.runs, this.editedRuns, this.runIndex);
                                        this.editedRuns[this.runIndex].Assign(this.position, this.pendingStyle);
                                        this.pendingStyle.deh();
                                        if (this.runIndex < this.runCount)
                                        {
                                            ArrayCopy.ᜀ(this.runs, this.runIndex, this.editedRuns, this.runIndex + 1, this.runCount - this.runIndex);
                                        }
                                        this.runCount++;
                                        this.runs = this.editedRuns;
                                    }
                                }
                                else if (this.runs[this.runIndex].Key() > this.position)
                                {
                                    // The run at runIndex starts after position, which the
                                    // constructor leaves only at runIndex 0, so the span starts
                                    // before every run. num2 is 1 when the span also ends before
                                    // that run, leaving a gap that needs a currentStyle run at
                                    // num.
                                    int num2 = (num < this.runs[this.runIndex].Key()) ? 1 : 0;
                                    // If the first run already has pendingStyle and the span
                                    // reaches it, that run's start moves back to position and num
                                    // extends to the next run's start.
                                    if (this.runs[0].ᜀ() == this.pendingStyle && num2 == 0)
                                    {
                                        this.runs[0].ᜀ(this.position);
                                        num = ((this.runCount <= 1) ? this.map.ᜇ() : this.runs[1].Key());
                                    }
                                    else
                                    {
                                        // Else the new run goes first, then the optional restore
                                        // run at num, then all the old runs.
                                        this.editedRuns = new SparseMap.MapSlot[this.runCount + 1 + num2];
                                        this.editedRuns[0].Assign(this.position, this.pendingStyle);
                                        this.pendingStyle.deh();
                                        if (num2 != 0)
                                        {
                                            this.editedRuns[1].Assign(num, this.currentStyle);
                                            this.currentStyle.deh();
                                        }
                                        ArrayCopy.ᜀ(this.runs, 0, this.editedRuns, 1 + num2, this.runCount);
                                        this.runCount += 1 + num2;
                                        this.runs = this.editedRuns;
                                    }
                                }
                            }
                            // When position lies past every run start, or there are no runs, the
                            // new run is appended, followed by a restore run at num if num is
                            // below map.ᜇ(); runIndex then moves to the end.
                            if (this.runIndex == this.runCount)
                            {
                                int num3 = (num < this.map.ᜇ()) ? 1 : 0;
                                this.editedRuns = new SparseMap.MapSlot[this.runCount + 1 + num3];
                                if (this.runs != null)
                                {
                                    ArrayCopy.ᜀ(this.runs, this.editedRuns, this.runCount);
                                }
                                this.runs = this.editedRuns;
                                this.runs[this.runCount].Assign(this.position, this.pendingStyle);
                                this.pendingStyle.deh();
                                if (num3 != 0)
                                {
                                    this.runs[this.runCount + 1].Assign(num, this.currentStyle);
                                    this.currentStyle.deh();
                                }
                                this.runCount += 1 + num3;
                                this.runIndex = this.runCount;
                                break;
                            }
                            // Split when the run at runIndex would otherwise carry pendingStyle
                            // past num: a run with currentStyle starting at num is inserted after
                            // it.
                            if ((this.runIndex + 1 < this.runCount && this.runs[this.runIndex + 1].Key() > num) || (this.runIndex + 1 == this.runCount && num < this.map.ᜇ()))
                            {
                                this.editedRuns = new SparseMap.MapSlot[this.runCount + 1];
                                ArrayCopy.ᜀ(this.runs, this.editedRuns, this.runIndex + 1);
                                ArrayCopy.ᜀ(this.runs, this.runIndex + 1, this.editedRuns, this.runIndex + 2, this.runCount - this.runIndex - 1);
                                this.runs = this.editedRuns;
                                this.runs[this.runIndex + 1].ᜀ(num);
                                this.runs[this.runIndex + 1].ᜀ(this.currentStyle);
                                this.currentStyle.deh();
                                this.runCount++;
                            }
                            // The run at runIndex takes pendingStyle, with deh on the new style
                            // and dei on the one it replaces.
                            this.pendingStyle.deh();
                            this.runs[this.runIndex].ᜀ().dei();
                            this.runs[this.runIndex].ᜀ(this.pendingStyle);
                            break;
                        }
                        this.pendingStyle = null;
                    }

                    /// <summary>
                    /// Makes runs editable and returns a fresh editable font for the style at
                    /// position. The first call copies runs into editedRuns with deh on each font,
                    /// so ApplyStyle edits the copy and Flush knows to write. The returned font
                    /// comes from fgj.ᜣ().ᜂ of currentStyle and is kept as pendingStyle for
                    /// ApplyStyle.
                    /// </summary>
                    internal FontData LoadPendingStyle()
                    {
                        if (this.runCount != 0 && this.editedRuns == null)
                        {
                            this.editedRuns = new SparseMap.MapSlot[this.runCount];
                            for (int i = 0; i < this.runCount; i++)
                            {
                                this.editedRuns[i] = this.runs[i];
                                this.editedRuns[i].ᜀ().deh();
                            }
                            this.runs = this.editedRuns;
                        }
                        return this.pendingStyle = this.range.worksheet.fgj.ᜣ().ᜂ(this.currentStyle);
                    }

                    /// <summary>
                    /// Moves to the next run start before end and takes its style. From position 0
                    /// with a first run that starts later, that first start is visited before
                    /// runIndex moves. For example, with runs at 3 and 8 and a span 0..10, the
                    /// cell's font at 0 is followed by the runs at 3 and 8, then null.
                    /// </summary>
                    internal void Advance()
                    {
                        if (this.position == 0 && this.runCount != 0 && this.runs[0].Key() != 0)
                        {
                            this.position = this.runs[0].Key();
                            if (this.position < this.end)
                            {
                                this.currentStyle = this.runs[0].ᜀ();
                                return;
                            }
                        }
                        if (++this.runIndex < this.runCount)
                        {
                            this.position = this.runs[this.runIndex].Key();
                            if (this.position < this.end)
                            {
                                this.currentStyle = this.runs[this.runIndex].ᜀ();
                                return;
                            }
                        }
                        // At the end, Flush writes any edits, and the null currentStyle tells
                        // CellIterator that this cell's runs are done.
                        this.Flush();
                        this.currentStyle = null;
                    }

                    private CharacterSpan span;

                    private CellRange range;

                    /// <summary>
                    /// Start offset of the current run within the cell's characters, moved by
                    /// Advance.
                    /// </summary>
                    private int position;

                    /// <summary>
                    /// Exclusive end of the span, never above map.ᜇ().
                    /// </summary>
                    private int end;

                    private int runCount;

                    private FontData pendingStyle;

                    private FontData currentStyle;

                    /// <summary>
                    /// Copy of runs made by LoadPendingStyle, or a new array from an edit; while
                    /// non-null, Flush must write back.
                    /// </summary>
                    private SparseMap.MapSlot[] editedRuns;

                    /// <summary>
                    /// Runs in use, which is the same array as editedRuns once editing starts.
                    /// </summary>
                    private SparseMap.MapSlot[] runs;

                    private SparseMap map;

                    private int cellIndex;

                    /// <summary>
                    /// Index of the run holding position; equals runCount when the constructor
                    /// finds position inside or past the last run.
                    /// </summary>
                    private int runIndex;
                }
            }
        }
    }
}
