/*
 * Copies cell formats and values from one worksheet area to another and tiles a smaller source
 * across a larger target. It also applies arithmetic paste operations, deletes a rectangle while
 * shifting the remaining cells left or up, and merges the four outer edge formats of a range.
 * CopyWithOptions is the main entry point. It runs the area-level copies chosen by PasteFlags,
 * then takes one of two paths: a fast path that hands formats to CopyCellValues run by run, or a
 * per-cell loop for transposing, skipping empty cells, merging formats and combining values. Every
 * CellEditor that becomes the held format gets deh() when taken and dei() when replaced or when
 * the copy ends. DeleteRange moves cell data first, then offsets every dependent collection over
 * the area that was widened to the sheet edge.
 */
using System;

internal partial class Worksheet2 : IWorksheetBase, SpreadsheetGear.IWorksheet, SpreadsheetGear.ISheet, SpreadsheetGear.IPrintable, SpreadsheetGear.Advanced.Cells.IValues, SpreadsheetGear.IWorksheetWindowInfos, ISheetContent, SpreadsheetGear.ITab, IComparableWorksheet<Worksheet2>
{
    /// <summary>
    /// Copies only formats from the source rectangle into the target rectangle, tiling the source
    /// when the target is larger. It works column by column and writes whole runs of rows with a
    /// single this.ᜀ(row, column, lastRow, format) call. A run ends at the nearest boundary
    /// reported for the target column, for the source column, or at the end of the source tile.
    /// When a full tile has already been written into one target run, later repeats go through
    /// efp[column].ᜀ and skip the source lookup.
    /// </summary>
    internal void CopyCellValues(Worksheet2 source, int sourceTop, int sourceLeft, int sourceBottom, int sourceRight, int targetTop, int targetLeft, int targetBottom, int targetRight)
    {
        // lastSource caches the last source editor seen, so consecutive cells that share an editor
        // are mapped only once; current holds the mapped editor until a different one replaces it.
        CellEditor lastSource = null;
        CellEditor current = null;
        CellEditor format = null;
        // The factory from fgj.ecs() maps source editors into this sheet; when it is null the
        // source editors are written unchanged.
        CellEditor.CellFactory factory = fgj.ecs();
        int columnCount = targetRight - targetLeft + 1;
        int rowCount = targetBottom - targetTop + 1;
        int sourceRows = sourceBottom - sourceTop + 1;
        int sourceColumns = sourceRight - sourceLeft + 1;
        // span is the number of target rows that the current step writes. It is declared outside
        // the loops so the column-skip check after the row loop can see whether one step covered
        // the whole column.
        int span = 0;
        for (int columnIndex = 0; columnIndex < columnCount; columnIndex++)
        {
            int column = targetLeft + columnIndex;
            // Source columns wrap around: with sourceColumns = 2 and five target columns,
            // columnIndex 0..4 reads sourceLeft + 0, 1, 0, 1, 0.
            int sourceColumn = sourceLeft + columnIndex % sourceColumns;
            // Starts one row above the tile because the pre-increment below makes the first row
            // read sourceTop.
            int sourceRow = sourceTop - 1;
            int runStart = 0;
            // Setting runEnd to targetTop forces a run lookup on the first row.
            int runEnd = targetTop;
            for (int rowIndex = 0; rowIndex < rowCount; rowIndex++)
            {
                int row = targetTop + rowIndex;
                // Once row reaches the end of the previous run, a new run starts here. this.ᜀ(ref
                // runEnd, column) moves runEnd forward, and the result is used as the exclusive
                // end of the run, clamped to targetBottom + 1 so no span reaches past the target.
                if (runEnd == row)
                {
                    runStart = runEnd;
                    this.ᜀ(ref runEnd, column);
                    if (runEnd > targetBottom + 1)
                    {
                        runEnd = targetBottom + 1;
                    }
                }
                // Example: rowCount 10, rowIndex 3 and runEnd - row = 4 give span = min(7, 4) = 4.
                span = System.Math.Min(rowCount - rowIndex, runEnd - row);
                // The source row wrapped past sourceBottom. If the current target run began at
                // least one tile height earlier, the previous sourceRows target rows already hold
                // one full copy of the tile within the same run.
                if (++sourceRow > sourceBottom)
                {
                    sourceRow = sourceTop;
                    if (runStart <= row - sourceRows)
                    {
                        if (column < efp.Length)
                        {
                            // Passes efp[column].ᜀ the previous tile rows (row - sourceRows .. row
                            // - 1) and the next span rows, so the loop does not need to read those
                            // rows from the source.
                            efp[column].ᜀ(ref efp[column], row - sourceRows, row - 1, row, row + span - 1);
                        }
                        // Skips the span rows just handled; the loop increment adds the final 1.
                        rowIndex += span - 1;
                        // Puts sourceRow where the tile cycle would stand after span rows.
                        // Example: sourceRows 3 and span 7 give sourceTop + 6 % 3 = sourceTop, and
                        // the next increment reads offset 1, which matches 7 % 3.
                        sourceRow = sourceTop + (span - 1) % sourceRows;
                        // If this step covered every row after the first tile, span becomes
                        // rowCount so the column-skip check treats the column as done in one step.
                        if (rowCount - sourceRows == span)
                        {
                            span = rowCount;
                        }
                        continue;
                    }
                }
                CellEditor sourceFormat = source.eht(sourceRow, sourceColumn);
                // Maps a new editor only when the source editor changes by reference.
                if (!object.ReferenceEquals(lastSource, sourceFormat))
                {
                    lastSource = sourceFormat;
                    CellEditor mapped;
                    // Editors from a sheet with an overlay whose ᜈ() is true are rebuilt through
                    // fgj.ecs().ᜀ; all others go through the factory, or are used as they are when
                    // there is no factory.
                    if (!hasOverlay || !sourceFormat.ᜈ())
                    {
                        if (factory == null)
                        {
                            mapped = sourceFormat;
                        }
                        else
                        {
                            mapped = factory.ᜅ(sourceFormat);
                        }
                    }
                    else
                    {
                        mapped = fgj.ecs().ᜀ(sourceFormat);
                    }
                    // The new editor gets deh() before the old one gets dei(), so exactly one
                    // mapped editor is held at any time.
                    mapped.deh();
                    if (current != null)
                    {
                        current.dei();
                    }
                    current = mapped;
                }
                format = current;
                // The default format is the row entry from egn.ᜅ(row) when there is one, otherwise
                // the column entry from efs.ᜅ(column). A cell format equal by reference to that
                // default is written as null, so no explicit format is stored.
                CellEditor defaultFormat = egn.ᜅ(row);
                if (defaultFormat == null)
                {
                    defaultFormat = efs.ᜅ(column);
                }
                if (object.ReferenceEquals(format, defaultFormat))
                {
                    format = null;
                }
                // For multi-row sources, span is cut to the rows left in the source tile and then
                // to the source column's own run. Example: sourceTop 5, sourceBottom 9 and
                // sourceRow 7 allow at most 3 rows.
                if (sourceRows != 1)
                {
                    if (sourceBottom - sourceRow + 1 < span)
                    {
                        span = sourceBottom - sourceRow + 1;
                    }
                    if (span != 1)
                    {
                        int sourceRunEnd = sourceRow;
                        source.ᜀ(ref sourceRunEnd, sourceColumn);
                        if (sourceRunEnd - sourceRow < span)
                        {
                            span = sourceRunEnd - sourceRow;
                        }
                        // span equals sourceRows only when sourceRow is sourceTop and one source
                        // run covers the whole tile. The tile is then a single format, so span
                        // widens back to the full target run.
                        if (span == sourceRows)
                        {
                            span = System.Math.Min(rowCount - rowIndex, runEnd - row);
                        }
                    }
                }
                this.ᜀ(row, column, row + span - 1, format);
                // Moves past the rows just written; the loop adds the last 1.
                rowIndex += span - 1;
                sourceRow += span - 1;
            }
            // When one step filled the whole column and both columns lie beyond their efp arrays,
            // the loop skips ahead to the nearer next boundary that efs.ᜇ reports in the two
            // sheets, capped at the end of the current source tile. Example: offset 1 in a 4-wide
            // tile with skip 10 gives min(10, 3) - 1 = 2 extra, so three columns are covered.
            if (span == rowCount && sourceColumn >= source.efp.Length && column >= efp.Length)
            {
                int sourceNext = source.efs.ᜇ(sourceColumn);
                int targetNext = efs.ᜇ(column);
                int skip = System.Math.Min(sourceNext - sourceColumn, targetNext - column);
                columnIndex += System.Math.Min(skip, sourceColumns - (sourceColumn - sourceLeft)) - 1;
            }
        }
        // Releases the last held editor; every deh() above is matched by a dei().
        if (current != null)
        {
            current.dei();
        }
    }

    /// <summary>
    /// Pastes the source rectangle into the target rectangle under PasteFlags and an optional
    /// arithmetic operation. The order of the steps matters: area-level collections (merge areas,
    /// dimensions, chart objects, hyperlinks, shapes) come first, then full-row and full-column
    /// data, then cells. When no per-cell option is set, cells use the bulk path; otherwise the
    /// per-cell loop below runs. calcFlags is set to ᜉ only when whole rows or columns are copied
    /// with ᜀ.
    /// </summary>
    internal void CopyWithOptions(Worksheet2 source, int sourceTop, int sourceLeft, int sourceBottom, int sourceRight, int targetTop, int targetLeft, int targetBottom, int targetRight, PasteFlags flags, SpreadsheetGear.PasteOperation operation, ref CalcFlags calcFlags)
    {
        int sourceRows = sourceBottom - sourceTop + 1;
        // If the source has merged cells and ᜇ is clear, a row count from source.ᜀ(ref
        // source.cellFormats, ...) that is neither 0 nor the source height sends the whole paste
        // to the other ᜀ overload, which receives the same arguments.
        if (source.hasMergedCells && (flags & PasteFlags.ᜇ) == 0)
        {
            int formatRows = source.ᜀ(ref source.cellFormats, sourceTop, sourceBottom);
            if (formatRows != 0 && formatRows != sourceRows)
            {
                this.ᜀ(source, sourceTop, sourceLeft, sourceBottom, sourceRight, targetTop, targetLeft, targetBottom, targetRight, flags, operation, ref calcFlags);
                return;
            }
        }
        Calc.CalcContext context = null;
        // A CalcContext is built only when ᜃ is set; it receives the transpose flag ᜆ and both
        // rectangles. Everywhere else it stays null.
        if ((flags & PasteFlags.ᜃ) != 0)
        {
            context = new Calc.CalcContext(source, this, (flags & PasteFlags.ᜆ) != 0, new AreaRef(sourceTop, sourceLeft, sourceBottom, sourceRight), new AreaRef(targetTop, targetLeft, targetBottom, targetRight), (flags & PasteFlags.ᜇ) != 0, (flags & PasteFlags.ᜈ) != 0);
        }
        if ((flags & PasteFlags.ᜇ) != 0)
        {
            // Runs before any area or cell work, with the context that may be null.
            fgj.ᜠ().ᜀ(source, this, context);
        }
        int sourceColumns = sourceRight - sourceLeft + 1;
        int targetColumns = targetRight - targetLeft + 1;
        int targetRows = targetBottom - targetTop + 1;
        int sourceRow = 0;
        int sourceColumn = 0;
        // These cursors and value holders are reused for every cell so the loop does not allocate
        // them again.
        CellBlock.Cursor sourceCursor = default(CellBlock.Cursor);
        CellBlock.CellValue2 sourceValue = default(CellBlock.CellValue2);
        CellBlock.Cursor targetCursor = default(CellBlock.Cursor);
        CellBlock.CellValue2 targetValue = default(CellBlock.CellValue2);
        CellBlock.CellValue2 resultValue = default(CellBlock.CellValue2);
        bool hasSource = false;
        CellEditor lastSourceFormat = null;
        CellEditor currentFormat = null;
        CellEditor cellFormat = null;
        CellEditor.CellFactory foreignFactory = null;
        // combine is true when value copying (ᜄ) is requested with a non-default operation. ᜄ is
        // then cleared so the object-resize step and the plain value-copy branches are skipped and
        // the arithmetic branch handles the values; the final step checks ᜄ | combine.
        bool combine = (flags & PasteFlags.ᜄ) != 0 && operation != default(SpreadsheetGear.PasteOperation);
        if (combine)
        {
            flags &= ~PasteFlags.ᜄ;
        }
        // With ᜀ, each collection is prepared by a call on the target area before the source
        // entries are copied in: merge areas unless ᜌ is set, dimensions unless ᜋ is set.
        if ((flags & PasteFlags.ᜀ) != 0)
        {
            if ((flags & PasteFlags.ᜌ) == 0)
            {
                this.ᜄ(targetTop, targetLeft, targetBottom, targetRight);
                this.ApplyShapeChanges(context, source, sourceTop, sourceLeft, sourceBottom, sourceRight, targetTop, targetLeft, targetBottom, targetRight);
            }
            if ((flags & PasteFlags.ᜋ) == 0)
            {
                this.ᜆ(targetTop, targetLeft, targetBottom, targetRight);
                dimensions.CopyAreas(source.dimensions, sourceTop, sourceLeft, sourceBottom, sourceRight, targetTop, targetLeft, targetBottom, targetRight);
            }
        }
        if ((flags & PasteFlags.ᜄ) != 0)
        {
            this.ᜇ(targetTop, targetLeft, targetBottom, targetRight);
            this.ResizeObjects(source, sourceTop, sourceLeft, sourceBottom, sourceRight, targetTop, targetLeft, targetBottom, targetRight);
        }
        if ((flags & PasteFlags.ᜉ) != 0)
        {
            this.ᜅ(targetTop, targetLeft, targetBottom, targetRight);
            this.ApplyDrawingChanges(context, source, sourceTop, sourceLeft, sourceBottom, sourceRight, targetTop, targetLeft, targetBottom, targetRight);
        }
        if ((flags & PasteFlags.ᜊ) != 0)
        {
            this.ᜃ(targetTop, targetLeft, targetBottom, targetRight);
            this.CopyShapes(source, sourceTop, sourceLeft, sourceBottom, sourceRight, targetTop, targetLeft, targetBottom, targetRight, (flags & PasteFlags.ᜆ) != 0);
        }
        // These test the source size against the same bounds that DeleteRange uses as the last
        // column (16383) and last row (1048575).
        bool entireRows = sourceRight - sourceLeft == 16383;
        bool entireColumns = sourceBottom - sourceTop == 1048575;
        // A full-width source also copies row-indexed data (comments, row formats, the row-level
        // display flag) by row range.
        if (entireRows)
        {
            if ((flags & PasteFlags.ᜀ) != 0)
            {
                cellComments.ᜀ(ref source.cellComments, sourceTop, sourceBottom, targetTop, targetBottom);
                cellFormats.ᜀ(ref source.cellFormats, sourceTop, sourceBottom, targetTop, targetBottom);
                displayOptions.SetRowDirty(source.displayOptions.RowLevelFlag);
                calcFlags = CalcFlags.ᜉ;
            }
            if ((flags & (PasteFlags.ᜀ | PasteFlags.ᜁ)) != 0)
            {
                // When the source is both full width and full height, the source column default is
                // mapped through fgj.ecs() and installed with efs.ᜁ. Otherwise, after the egn rows
                // are copied, target rows for which egn.ᜆ is true get the mapped default.
                if (entireColumns)
                {
                    CellEditor columnDefault = fgj.ecs().ᜅ(source.efs.ᜅ());
                    efs.ᜁ(columnDefault);
                }
                egn.ᜀ(ref source.egn, sourceTop, sourceBottom, targetTop, targetBottom);
                if (!entireColumns && egn.ᜆ(targetTop, targetBottom))
                {
                    CellEditor rowDefault = fgj.ecs().ᜅ(source.efs.ᜅ());
                    egn.ᜀ(targetTop, targetBottom, rowDefault);
                }
            }
        }
        // A full-height source copies column-indexed data (contents, flags, the column display
        // flag and efs) by column range.
        if (entireColumns)
        {
            if ((flags & PasteFlags.ᜀ) != 0)
            {
                cellContents.ᜀ(ref source.cellContents, sourceLeft, sourceRight, targetLeft, targetRight);
                cellFlags.ᜀ(ref source.cellFlags, sourceLeft, sourceRight, targetLeft, targetRight);
                displayOptions.SetColumnDirty(source.displayOptions.ColumnLevelFlag);
                calcFlags = CalcFlags.ᜉ;
            }
            if ((flags & (PasteFlags.ᜀ | PasteFlags.ᜁ)) != 0)
            {
                efs.ᜀ(ref source.efs, sourceLeft, sourceRight, targetLeft, targetRight);
            }
        }
        // directFormats records whether the caller set ᜀ itself. ᜁ is folded into ᜀ afterwards, so
        // format-only requests still enter the format code, but they merge with each target cell's
        // editor instead of writing source editors directly.
        bool directFormats = false;
        if ((flags & PasteFlags.ᜀ) != 0)
        {
            directFormats = true;
            this.ᜋ(targetTop, targetBottom);
        }
        if ((flags & PasteFlags.ᜁ) != 0)
        {
            flags |= PasteFlags.ᜀ;
        }
        // foreignFactory is set only when the source belongs to a different fgj, so its editors
        // must be mapped into this sheet's fgj.
        if ((flags & PasteFlags.ᜀ) != 0 && !object.ReferenceEquals(source.fgj, fgj))
        {
            foreignFactory = fgj.ecs();
        }
        bool valuesChanged = false;
        // Fast path: without ᜁ, ᜂ, ᜅ, ᜆ or combine, values go through the bulk ᜀ overload and
        // formats through CopyCellValues. Otherwise every target cell is visited below.
        if ((flags & (PasteFlags.ᜁ | PasteFlags.ᜂ | PasteFlags.ᜅ | PasteFlags.ᜆ)) == 0 && !combine)
        {
            if ((flags & PasteFlags.ᜄ) != 0)
            {
                valuesChanged = this.ᜀ(source, sourceTop, sourceLeft, sourceBottom, sourceRight, targetTop, targetLeft, targetBottom, targetRight, (flags & PasteFlags.ᜃ) != 0, context);
            }
            if ((flags & PasteFlags.ᜀ) != 0)
            {
                this.CopyCellValues(source, sourceTop, sourceLeft, sourceBottom, sourceRight, targetTop, targetLeft, targetBottom, targetRight);
            }
        }
        else
        {
            // Under ᜆ (transpose), the target column picks the source row and the target row picks
            // the source column, each wrapping modulo the source size. Example: with 3 source
            // rows, target column index 4 reads sourceTop + 1.
            for (int columnIndex = 0; columnIndex < targetColumns; columnIndex++)
            {
                int column = targetLeft + columnIndex;
                if ((flags & PasteFlags.ᜆ) == 0)
                {
                    sourceColumn = sourceLeft + columnIndex % sourceColumns;
                }
                else
                {
                    sourceRow = sourceTop + columnIndex % sourceRows;
                }
                for (int rowIndex = 0; rowIndex < targetRows; rowIndex++)
                {
                    int row = targetTop + rowIndex;
                    bool skipCell = false;
                    if ((flags & PasteFlags.ᜆ) == 0)
                    {
                        sourceRow = sourceTop + rowIndex % sourceRows;
                    }
                    else
                    {
                        sourceColumn = sourceLeft + rowIndex % sourceColumns;
                    }
                    CellBlock sourceBlock = source.ᜟ(sourceColumn);
                    // With ᜅ, a target cell whose source cell holds no value is skipped entirely:
                    // no format and no value are written for it.
                    hasSource = sourceBlock.TryLocate(sourceRow, ref sourceCursor, ref sourceValue);
                    if (!hasSource && (flags & PasteFlags.ᜅ) != 0)
                    {
                        skipCell = true;
                    }
                    else
                    {
                        if ((flags & PasteFlags.ᜀ) != 0)
                        {
                            CellEditor sourceFormat = source.eht(sourceRow, sourceColumn);
                            if (!object.ReferenceEquals(lastSourceFormat, sourceFormat))
                            {
                                lastSourceFormat = sourceFormat;
                                CellEditor mapped;
                                // The mapping depends on the case. Overlay editors with
                                // directFormats are rebuilt. A same-sheet direct copy uses the
                                // source editor as it is. Non-direct copies combine the target
                                // cell's current editor with sourceFormat.ᜄ(). A foreign direct
                                // copy maps through foreignFactory.ᜅ.
                                if (!hasOverlay || !sourceFormat.ᜈ() || !directFormats)
                                {
                                    if (foreignFactory == null)
                                    {
                                        if (directFormats)
                                        {
                                            mapped = sourceFormat;
                                        }
                                        else
                                        {
                                            // The result depends on the target cell, so clearing
                                            // the cache forces a fresh mapping for the next cell
                                            // even when it shares the source editor.
                                            lastSourceFormat = null;
                                            mapped = fgj.ecs().ᜀ(eht(row, column), sourceFormat.ᜄ());
                                        }
                                    }
                                    else if (directFormats)
                                    {
                                        mapped = foreignFactory.ᜅ(sourceFormat);
                                    }
                                    else
                                    {
                                        lastSourceFormat = null;
                                        mapped = foreignFactory.ᜀ(eht(row, column), fgj.ᜤ().ᜀ(sourceFormat.ᜄ()));
                                    }
                                }
                                else
                                {
                                    mapped = fgj.ecs().ᜀ(sourceFormat);
                                }
                                mapped.deh();
                                if (currentFormat != null)
                                {
                                    currentFormat.dei();
                                }
                                currentFormat = mapped;
                                // With ᜂ, an existing target editor that fails the ᜁ check is
                                // merged: ᜂ(current) is built, ᜂ(existing) is applied to it, and ᜄ
                                // produces the final editor. The new editor is taken before the
                                // previous one is released, and the cache is cleared because the
                                // result depends on the target.
                                if ((flags & PasteFlags.ᜂ) != 0)
                                {
                                    lastSourceFormat = null;
                                    CellEditor existing = eht(row, column);
                                    if (!existing.ᜁ(currentFormat))
                                    {
                                        CellEditor merged = fgj.ecs().ᜂ(currentFormat);
                                        merged.ᜂ(existing);
                                        mapped = fgj.ecs().ᜄ(merged);
                                        mapped.deh();
                                        currentFormat.dei();
                                        currentFormat = mapped;
                                    }
                                }
                            }
                            // Same rule as in CopyCellValues: a format equal to the row default,
                            // or failing that the column default, is stored as null.
                            cellFormat = currentFormat;
                            CellEditor defaultFormat = egn.ᜅ(row);
                            if (defaultFormat == null)
                            {
                                defaultFormat = efs.ᜅ(column);
                            }
                            if (object.ReferenceEquals(cellFormat, defaultFormat))
                            {
                                cellFormat = null;
                            }
                        }
                        if ((flags & PasteFlags.ᜄ) != 0)
                        {
                            // A present source value is evaluated into the target block, and each
                            // result is OR-ed into valuesChanged. A missing source calls base.ᜀ on
                            // the single target cell.
                            if (hasSource)
                            {
                                CellBlock targetBlock = this.ᜠ(column)[column];
                                valuesChanged |= sourceValue.EvaluateInto(sourceBlock, sourceRow, targetBlock, row, (flags & PasteFlags.ᜃ) != 0, context, true, directFormats);
                            }
                            else
                            {
                                base.ᜀ(row, column, 1, true);
                            }
                        }
                        else if (combine)
                        {
                            CellBlock targetBlock = this.ᜟ(column);
                            bool hasTarget = targetBlock.TryLocate(row, ref targetCursor, ref targetValue);
                            Calc.EvalResult sourceFormula = null;
                            Calc.EvalResult targetFormula = null;
                            // Formulas are resolved only under ᜃ; without it, formula cells go
                            // down the numeric path below by their value kind.
                            if ((flags & PasteFlags.ᜃ) != 0)
                            {
                                if (hasSource && sourceValue.IsFormula())
                                {
                                    sourceFormula = sourceValue.ResolveFormula(source.fgu()).ᜬ();
                                }
                                if (hasTarget && targetValue.IsFormula())
                                {
                                    targetFormula = targetValue.ResolveFormula(fgu()).ᜬ();
                                }
                            }
                            // Numeric path: a source of kind Text2 is read with AsNumber, Empty2
                            // counts as 0, and any other kind stops the operation. A missing
                            // source counts as 0 only if the target has a value. The target
                            // follows the same rules. When neither side qualifies, nothing is
                            // written.
                            if (sourceFormula == null && targetFormula == null)
                            {
                                bool numeric;
                                double sourceNumber = 0d;
                                if (hasSource)
                                {
                                    CellValueKind sourceKind = sourceValue.ᜄ();
                                    if (sourceKind == CellValueKind.Text2)
                                    {
                                        sourceNumber = sourceValue.AsNumber();
                                        numeric = true;
                                    }
                                    else
                                    {
                                        numeric = sourceKind == CellValueKind.Empty2;
                                    }
                                }
                                else
                                {
                                    numeric = hasTarget;
                                }
                                double targetNumber = 0d;
                                if (numeric && hasTarget)
                                {
                                    CellValueKind targetKind = targetValue.ᜄ();
                                    if (targetKind == CellValueKind.Text2)
                                    {
                                        targetNumber = targetValue.AsNumber();
                                    }
                                    else if (targetKind != CellValueKind.Empty2)
                                    {
                                        numeric = false;
                                    }
                                }
                                if (numeric)
                                {
                                    bool divideByZero = false;
                                    switch (operation)
                                    {
                                        case SpreadsheetGear.PasteOperation.Add:
                                            targetNumber += sourceNumber;
                                            break;
                                        case SpreadsheetGear.PasteOperation.Multiply:
                                            targetNumber *= sourceNumber;
                                            break;
                                        case SpreadsheetGear.PasteOperation.Subtract:
                                            targetNumber -= sourceNumber;
                                            break;
                                        // Every operation other than Add, Multiply and Subtract
                                        // divides. A zero divisor stores ValueError.Div0 instead,
                                        // e.g. target 6 with source 0.
                                        default:
                                            if (sourceNumber != 0d)
                                            {
                                                targetNumber /= sourceNumber;
                                            }
                                            else
                                            {
                                                resultValue.SetError(SpreadsheetGear.ValueError.Div0);
                                                divideByZero = true;
                                            }
                                            break;
                                    }
                                    if (!divideByZero)
                                    {
                                        // Infinity, and NaN (whose comparisons are false), become
                                        // ValueError.Num. Non-zero results smaller in magnitude
                                        // than the smallest normal double, and zero itself, are
                                        // stored as 0.
                                        double magnitude = System.Math.Abs(targetNumber);
                                        if (magnitude <= double.MaxValue)
                                        {
                                            if (magnitude >= 2.2250738585072014e-308)
                                            {
                                                resultValue.SetNumber(targetNumber);
                                            }
                                            else
                                            {
                                                resultValue.SetNumber(0d);
                                            }
                                        }
                                        else
                                        {
                                            resultValue.SetError(SpreadsheetGear.ValueError.Num);
                                        }
                                    }
                                    // Source row -1 is passed because the value written is the
                                    // computed result, not a cell taken from the source.
                                    resultValue.EvaluateInto(sourceBlock, -1, this.ᜠ(column)[column], row, true, context, true, directFormats);
                                }
                            }
                            else
                            {
                                // sourceFormula is non-null only under ᜃ, which is also the only
                                // case that builds context, so context is set here. The formula is
                                // rebased from the source cell to the target cell using the stored
                                // formula's parse flags.
                                if (sourceFormula != null)
                                {
                                    bool isShared;
                                    ParseFlags parseFlags = sourceBlock.objectValues.cnn[sourceCursor.Offset].ᜀ(this.ᜦ(), out isShared);
                                    sourceFormula = new Calc.OperandRef(context.ᜀ(sourceFormula, sourceRow, sourceColumn, row, column, parseFlags, this, isShared));
                                }
                                else if (hasSource)
                                {
                                    sourceFormula = sourceValue.ToValue(sourceBlock, fgj);
                                }
                                else
                                {
                                    // A side with no value uses fgv().goz in its place, and both
                                    // operands pass through fgv().ᜂ before the operation.
                                    sourceFormula = fgv().goz;
                                }
                                sourceFormula = fgv().ᜂ(sourceFormula);
                                if (targetFormula != null)
                                {
                                    targetFormula = new Calc.OperandRef(targetFormula);
                                }
                                else if (hasTarget)
                                {
                                    targetFormula = targetValue.ToValue(targetBlock, fgj);
                                }
                                else
                                {
                                    targetFormula = fgv().goz;
                                }
                                targetFormula = fgv().ᜂ(targetFormula);
                                // The two operands are stored in the shared gou array while the
                                // operation runs and set back to null afterwards, so the array
                                // does not keep references to them.
                                Calc.EvalResult[] operands = fgv().gou;
                                operands[0] = targetFormula;
                                operands[1] = sourceFormula;
                                switch (operation)
                                {
                                    case SpreadsheetGear.PasteOperation.Add:
                                        targetFormula = fgv().ᜀ(targetFormula, sourceFormula, 0);
                                        break;
                                    case SpreadsheetGear.PasteOperation.Multiply:
                                        targetFormula = fgv().ᜂ(targetFormula, sourceFormula, 0);
                                        break;
                                    case SpreadsheetGear.PasteOperation.Subtract:
                                        targetFormula = fgv().ᜄ(targetFormula, sourceFormula, 0);
                                        break;
                                    default:
                                        targetFormula = fgv().ᜁ(targetFormula, sourceFormula, 0);
                                        break;
                                }
                                targetFormula = fgv().ᜂ(targetFormula);
                                operands[0] = operands[1] = null;
                                // The combined result is built into a formula with ParseFlags.ᜀ
                                // and stored in the target cell, so valuesChanged is set.
                                targetFormula = fgv().ᜀ(targetFormula, ParseFlags.ᜀ, true);
                                this.ᜀ(row, column, targetFormula);
                                valuesChanged = true;
                            }
                        }
                    }
                    // Only inside the first source tile and only when not transposing: an empty
                    // source cell starts a run of the remaining tile rows, which is then written
                    // in one step.
                    if (!hasSource && (flags & PasteFlags.ᜆ) == 0 && sourceRows - rowIndex > 1)
                    {
                        int run = sourceRows - rowIndex;
                        // With formats, the run is cut to the shorter of the source and target
                        // format runs. Example: 8 rows left in the tile but a target run of 3
                        // gives 3.
                        if ((flags & PasteFlags.ᜀ) != 0 && !skipCell)
                        {
                            int sourceRunEnd = sourceRow;
                            source.ᜀ(ref sourceRunEnd, sourceColumn);
                            int targetRunEnd = row;
                            this.ᜀ(ref targetRunEnd, column);
                            int formatRun = System.Math.Min(sourceRunEnd - sourceRow, targetRunEnd - row);
                            if (formatRun < run)
                            {
                                run = formatRun;
                            }
                        }
                        // When values are involved, or the cell is skipped, the run also stops at
                        // the next populated cell that GetNextStart reports in either column, so
                        // no value is passed over.
                        if ((flags & PasteFlags.ᜄ) != 0 | combine | skipCell)
                        {
                            int emptyRun = System.Math.Min(this.ᜟ(column).GetNextStart(row) - row, source.ᜟ(sourceColumn).GetNextStart(sourceRow) - sourceRow);
                            if (emptyRun < run)
                            {
                                run = emptyRun;
                            }
                        }
                        if ((flags & PasteFlags.ᜀ) != 0 && !skipCell)
                        {
                            this.ᜀ(row, column, row + run - 1, cellFormat);
                        }
                        rowIndex += run - 1;
                        // A run covering every target row with no explicit format, in columns
                        // beyond fgl and efp in both sheets, lets the loop skip columns as in
                        // CopyCellValues, capped at the end of the source tile.
                        if (run == targetRows && cellFormat == null && sourceColumn >= source.fgl.Length && sourceColumn >= source.efp.Length && column >= fgl.Length && column >= efp.Length)
                        {
                            int sourceNext = source.efs.ᜇ(sourceColumn);
                            int targetNext = efs.ᜇ(column);
                            int skip = System.Math.Min(sourceNext - sourceColumn, targetNext - column);
                            columnIndex += System.Math.Min(skip, sourceColumns - (sourceColumn - sourceLeft)) - 1;
                        }
                    }
                    else if ((flags & PasteFlags.ᜀ) != 0 && !skipCell)
                    {
                        this.ᜀ(row, column, cellFormat);
                    }
                }
            }
            // Releases the last held editor from the per-cell loop.
            if (currentFormat != null)
            {
                currentFormat.dei();
            }
        }
        // Runs only after a value copy or an arithmetic paste, and receives whether any value
        // changed.
        if ((flags & PasteFlags.ᜄ) != 0 | combine)
        {
            this.ᜅ(targetLeft, targetRight, valuesChanged);
        }
    }

    /// <summary>
    /// Copies column-indexed content and flag entries over the given index ranges; the flag copy
    /// also receives the constant 104.
    /// </summary>
    internal void CopyFormats(Worksheet2 source, int first, int last, int targetFirst, int targetLast)
    {
        cellContents.ᜀ(ref source.cellContents, first, last, targetFirst, targetLast);
        cellFlags.ᜀ(ref source.cellFlags, first, last, targetFirst, targetLast, 104);
    }

    /// <summary>
    /// Does nothing when the source has no drawingShapes; otherwise passes the list, both
    /// rectangles and the transpose flag to this.ᝌ().ᜀ.
    /// </summary>
    internal void CopyShapes(Worksheet2 source, int sourceTop, int sourceLeft, int sourceBottom, int sourceRight, int targetTop, int targetLeft, int targetBottom, int targetRight, bool transpose)
    {
        DrawingShapes.ShapeImpl.ShapeList2 shapes = source.drawingShapes;
        if (shapes != null)
        {
            this.ᝌ().ᜀ(shapes, sourceTop, sourceLeft, sourceBottom, sourceRight, targetTop, targetLeft, targetBottom, targetRight, transpose);
        }
    }

    /// <summary>
    /// Copies merge-area entries from the source rectangle to the target through
    /// mergeAreas.CopyEntries; context may be null.
    /// </summary>
    internal void ApplyShapeChanges(Calc.CalcContext context, Worksheet2 source, int sourceTop, int sourceLeft, int sourceBottom, int sourceRight, int targetTop, int targetLeft, int targetBottom, int targetRight)
    {
        mergeAreas.CopyEntries(context, source.mergeAreas, sourceTop, sourceLeft, sourceBottom, sourceRight, targetTop, targetLeft, targetBottom, targetRight);
    }

    /// <summary>
    /// Copies hyperlink entries for the rectangle pair through hyperlinks.ᜀ, with the context that
    /// may be null.
    /// </summary>
    internal void ApplyDrawingChanges(Calc.CalcContext context, Worksheet2 source, int sourceTop, int sourceLeft, int sourceBottom, int sourceRight, int targetTop, int targetLeft, int targetBottom, int targetRight)
    {
        hyperlinks.ᜀ(context, source.hyperlinks, sourceTop, sourceLeft, sourceBottom, sourceRight, targetTop, targetLeft, targetBottom, targetRight);
    }

    /// <summary>
    /// For each source chart object whose area passes ᜆ against the source rectangle, adds one copy
    /// per target tile. The area is clipped to the source rectangle and shifted by the tile offset.
    /// Example: source rows 2..3 and target rows 10..15 give tiles at rows 10, 12 and 14. The area
    /// is read again from the item for every tile so clipping starts fresh.
    /// </summary>
    internal void ResizeObjects(Worksheet2 source, int sourceTop, int sourceLeft, int sourceBottom, int sourceRight, int targetTop, int targetLeft, int targetBottom, int targetRight)
    {
        for (int index = 0; index < source.chartObjects.ᜄ(); index++)
        {
            NamedRange item = source.chartObjects.ᜁ(index);
            if (item.ᜂ().ᜆ(sourceTop, sourceLeft, sourceBottom, sourceRight))
            {
                for (int row = targetTop; row <= targetBottom; row += sourceBottom - sourceTop + 1)
                {
                    for (int column = targetLeft; column <= targetRight; column += sourceRight - sourceLeft + 1)
                    {
                        AreaRef area = item.ᜂ();
                        if (area.ᜋ() < sourceTop)
                        {
                            area.ᜂ(sourceTop);
                        }
                        if (area.ᜃ() < sourceLeft)
                        {
                            area.ᜀ(sourceLeft);
                        }
                        if (area.ᜌ() > sourceBottom)
                        {
                            area.ᜃ(sourceBottom);
                        }
                        if (area.ᜄ() > sourceRight)
                        {
                            area.ᜁ(sourceRight);
                        }
                        area.ᜂ(row - sourceTop, column - sourceLeft);
                        chartObjects.ᜀ(item, area);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Folds next into the edge value gathered so far. Equal values change nothing. When next has
    /// ᜂ() set it never replaces the value and marks the edge mixed. When the gathered value has
    /// ᜂ() set, or this is the first position, it takes next. Any other difference marks the edge
    /// mixed.
    /// </summary>
    private void MergeCellValue(ref global::CellFormat merged, global::CellFormat next, ref bool mixed, bool first)
    {
        if (!merged.ᜀ(ref next))
        {
            if (next.ᜂ())
            {
                mixed = true;
            }
            else if (merged.ᜂ() | first)
            {
                merged = next;
            }
            else
            {
                mixed = true;
            }
        }
    }

    /// <summary>
    /// Gathers one shared value for each outer edge of the range, at indexes 0..3 (left, right,
    /// top, bottom), starting from the top-left cell. Then every cell gets the top-left editor
    /// rebuilt with those outer edges and ggi on its inner sides. A mixed edge, or one whose value
    /// has ᜂ() set, becomes ggi. Cells are handled in row runs so identical stretches are written
    /// once.
    /// </summary>
    internal void RecalculateRange(int top, int left, int bottom, int right)
    {
        global::CellFormat[] edges = null;
        CellEditor anchor = eht(top, left);
        global::CellFormat leftEdge = anchor.ᜋ().ᜀ(0);
        global::CellFormat rightEdge = anchor.ᜋ().ᜀ(1);
        global::CellFormat topEdge = anchor.ᜋ().ᜀ(2);
        global::CellFormat bottomEdge = anchor.ᜋ().ᜀ(3);
        bool leftMixed = leftEdge.ᜂ();
        bool topMixed = topEdge.ᜂ();
        bool rightMixed = false;
        bool bottomMixed = false;
        global::CellFormat edgeFormat = default(global::CellFormat);
        for (int column = left; column <= right; column++)
        {
            // For each column, side 2 is taken from the top cell and side 3 from the bottom cell;
            // with a single row both come from the same cell.
            CellEditor cell = eht(top, column);
            this.MergeCellValue(ref topEdge, cell.ᜋ().ᜀ(2), ref topMixed, column == left);
            if (top != bottom)
            {
                cell = eht(bottom, column);
            }
            this.MergeCellValue(ref bottomEdge, cell.ᜋ().ᜀ(3), ref bottomMixed, column == left);
        }
        int row = top;
        while (row <= bottom)
        {
            int runEnd;
            // this.ᜀ(row, bottom, column, out runEnd) returns the editor at row and the last row
            // of its run. The right column's run can shorten the shared runEnd.
            CellEditor cell = this.ᜀ(row, bottom, left, out runEnd);
            this.MergeCellValue(ref leftEdge, cell.ᜋ().ᜀ(0), ref leftMixed, row == top);
            if (left != right)
            {
                int rightRunEnd = runEnd;
                cell = this.ᜀ(row, bottom, right, out rightRunEnd);
                if (rightRunEnd < runEnd)
                {
                    runEnd = rightRunEnd;
                }
            }
            this.MergeCellValue(ref rightEdge, cell.ᜋ().ᜀ(1), ref rightMixed, row == top);
            // The top row is visited alone, and a run reaching bottom is walked one row at a time,
            // so the first and last rows are checked separately from the rows between them.
            if (row == top || runEnd == bottom && row < bottom)
            {
                row++;
            }
            else
            {
                row = runEnd + 1;
            }
        }
        if (leftMixed)
        {
            leftEdge = global::CellFormat.ggi;
        }
        else if (leftEdge.ᜂ())
        {
            leftMixed = true;
        }
        if (rightMixed)
        {
            rightEdge = global::CellFormat.ggi;
        }
        else if (rightEdge.ᜂ())
        {
            rightMixed = true;
        }
        if (topMixed)
        {
            topEdge = global::CellFormat.ggi;
        }
        else if (topEdge.ᜂ())
        {
            topMixed = true;
        }
        if (bottomMixed)
        {
            bottomEdge = global::CellFormat.ggi;
        }
        else if (bottomEdge.ᜂ())
        {
            bottomMixed = true;
        }
        // When all four edges are mixed, cells whose editor has ᜋ().ᜉ() equal to 0 simply take the
        // top-left editor; the others are still rebuilt.
        bool allMixed = leftMixed & rightMixed & topMixed & bottomMixed;
        for (int column = left; column <= right; column++)
        {
            int currentRow = top;
            do
            {
                // The top-left editor is read again on every pass, after writes made earlier in
                // the same loop.
                anchor = eht(top, left);
                anchor.ᜋ().ᜉ();
                int runEnd;
                CellEditor existing = this.ᜀ(currentRow, bottom, column, out runEnd);
                // The top row is written alone. A run that reaches bottom stops one row short, so
                // the bottom row gets its own pass in which currentRow == bottom applies the
                // bottom edge. Example: rows 1..5 in one run give passes for row 1, rows 2..4 and
                // row 5.
                if (currentRow == top)
                {
                    runEnd = top;
                }
                else if (runEnd == bottom && currentRow < bottom)
                {
                    runEnd--;
                }
                CellEditor replacement = anchor;
                if (!allMixed || existing.ᜋ().ᜉ() != 0)
                {
                    // The edges array is created once and reused for every run.
                    if (edges == null)
                    {
                        edges = new global::CellFormat[4];
                    }
                    for (int side = 0; side < 4; side++)
                    {
                        bool clear = true;
                        switch (side)
                        {
                            case 0:
                                if (column == left)
                                {
                                    clear = leftMixed;
                                    edgeFormat = leftEdge;
                                }
                                break;
                            case 1:
                                if (column == right)
                                {
                                    clear = rightMixed;
                                    edgeFormat = rightEdge;
                                }
                                break;
                            case 2:
                                if (currentRow == top)
                                {
                                    clear = topMixed;
                                    edgeFormat = topEdge;
                                }
                                break;
                            case 3:
                                if (currentRow == bottom)
                                {
                                    clear = bottomMixed;
                                    edgeFormat = bottomEdge;
                                }
                                break;
                        }
                        // Sides that are inner sides for this cell keep clear = true and get ggi;
                        // outer sides get the gathered value or ggi when mixed.
                        edges[side] = clear ? global::CellFormat.ggi : edgeFormat;
                    }
                    replacement = anchor.ᜀ(edges);
                }
                // Writes only when the editor actually changes, over the rows currentRow..runEnd
                // of this column.
                if (!object.ReferenceEquals(existing, replacement))
                {
                    this.ᜀ(currentRow, column, runEnd, column, replacement);
                }
                currentRow = runEnd + 1;
            } while (currentRow <= bottom);
        }
    }

    /// <summary>
    /// Deletes the rectangle and shifts cells left (Left) or up (any other direction). Before
    /// shifting, it runs on the deleted area the same target-area calls that CopyWithOptions makes
    /// before copying merge areas, hyperlinks and shapes. After the move, right or bottom is
    /// widened to the sheet edge so every later offset covers all the cells that moved.
    /// </summary>
    internal void DeleteRange(int top, int left, int bottom, int right, SpreadsheetGear.DeleteShiftDirection direction)
    {
        int columnCount = right - left + 1;
        int rowCount = bottom - top + 1;
        int rowOffset = 0;
        int columnOffset = 0;
        this.ᜀ(top, left, bottom, right, false);
        this.ᜄ(top, left, bottom, right);
        this.ᜅ(top, left, bottom, right);
        this.ᜃ(top, left, bottom, right);
        if (direction == SpreadsheetGear.DeleteShiftDirection.Left)
        {
            // Processes everything from left to column 16383, the whole band that moves;
            // columnOffset is negative by the deleted width.
            this.ᜀ(top, left, bottom, 16383, false, true, true);
            columnOffset = -columnCount;
            // Full-height deletes remove whole columns from the column collections and notify each
            // observer.
            if (rowCount == 1048576)
            {
                cellContents.ᜄ(left, columnCount);
                cellFlags.ᜄ(left, columnCount);
                displayOptions.SetColumnDirty(false);
                efs.ᜃ(left, columnCount);
                for (int index = 0; index < observers.ᜀ(); index++)
                {
                    observers.ᜁ(index).OnColumnsDeleted(left, columnCount);
                }
                paneView.UnshiftRowBreaks(left, columnCount);
                // Blocks right of the deletion move down by columnCount and take their new index
                // in ghj, and the freed slots at the end get new blocks. Example: length 10,
                // columns 2..3 → blocks 4..9 move to 2..7, and 8 and 9 are new.
                int column;
                int remaining = fgl.Length - 1 - right;
                if (remaining > 0)
                {
                    column = left;
                    for (; column < left + remaining; column++)
                    {
                        CellBlock block = fgl[column + columnCount];
                        block.ghj = column;
                        fgl[column] = block;
                    }
                    for (; column < fgl.Length; column++)
                    {
                        fgl[column] = new CellBlock(this, column);
                    }
                }
                // efp entries for the deleted columns get ᜈ() before the array shifts; the vacated
                // slots at the end are then reset and set up again with ᜀ(fgj.ecs(), null,
                // 1048575).
                column = left;
                for (; column <= right && column < efp.Length; column++)
                {
                    efp[column].ᜈ();
                }
                int moveCount = efp.Length - (right + 1);
                if (moveCount > 0)
                {
                    ArrayCopy.ᜀ(efp, right + 1, efp, left, moveCount);
                }
                column = System.Math.Max(efp.Length - columnCount, left);
                for (; column <= right && column < efp.Length; column++)
                {
                    efp[column].ᜈ();
                }
                for (; column < efp.Length; column++)
                {
                    efp[column] = default(CellChangeSet);
                    efp[column].ᜀ(fgj.ecs(), null, 1048575);
                }
            }
            else
            {
                // Partial-height deletes move only rows top..bottom. Each column takes the cells
                // from the column columnCount to its right when ᜂ reports content there, and rows
                // not filled that way are cleared with FillRange.
                for (int column = left; column < fgl.Length; column++)
                {
                    int moved = 0;
                    if (column + columnCount < fgl.Length)
                    {
                        CellBlock sourceBlock = fgl[column + columnCount];
                        int lastRow = System.Math.Min(bottom, sourceBlock.Length() - 1);
                        if (lastRow >= top && sourceBlock.ᜂ(top, lastRow))
                        {
                            moved = lastRow - top + 1;
                            CellBlock targetBlock = fgl[column];
                            targetBlock.CopyRangeFrom(sourceBlock, top, top, moved, moved, false, true, null, false, false, true);
                            targetBlock.EnumerateRange(top, lastRow);
                        }
                    }
                    if (moved < rowCount)
                    {
                        fgl[column].FillRange(top + moved, rowCount - moved, false);
                    }
                }
                int lastColumn = System.Math.Max(efp.Length - 1, efs.ᜆ());
                for (int column = left; column <= lastColumn; column++)
                {
                    if (column < efp.Length)
                    {
                        efp[column].ᜂ(top, bottom);
                    }
                    for (int row = top; row <= bottom; row++)
                    {
                        // Each cell takes the editor of the cell columnCount to its right; a
                        // source beyond column 16383 falls back to this.ᜩ(). Only changed cells
                        // are written.
                        CellEditor replacement = column + columnCount <= 16383 ? eht(row, column + columnCount) : this.ᜩ();
                        if (!object.ReferenceEquals(eht(row, column), replacement))
                        {
                            this.ᜁ(column);
                            efp[column].ᜀ(row, replacement);
                        }
                    }
                }
            }
            // Widens the affected area to column 16383 for the offset calls below.
            right = 16383;
        }
        else
        {
            // Processes from top to row 1048575, the whole band that moves; rowOffset is negative
            // by the deleted height.
            this.ᜀ(top, left, 1048575, right, true, false, true);
            rowOffset = -rowCount;
            // Row-indexed collections shift when the delete is full width, or when the sheet has
            // merged cells and changeTracker.ᜀ accepts the area.
            if (columnCount == 16384 || hasMergedCells && changeTracker.ᜀ(top, left, bottom, right))
            {
                cellComments.ᜄ(top, rowCount);
                cellFormats.ᜄ(top, rowCount);
                displayOptions.SetRowDirty(false);
                egn.ᜃ(top, rowCount);
            }
            if (columnCount == 16384)
            {
                for (int index = 0; index < observers.ᜀ(); index++)
                {
                    observers.ᜁ(index).OnRowsDeleted(top, rowCount);
                }
                rangeShifter.UnshiftColumnBreaks(top, rowCount);
            }
            // Columns are visited up to the widest of fgl, efp and efs.ᜆ(), but never past right.
            int lastColumn = System.Math.Max(fgl.Length, efp.Length) - 1;
            lastColumn = System.Math.Max(lastColumn, efs.ᜆ());
            if (lastColumn > right)
            {
                lastColumn = right;
            }
            for (int column = left; column <= lastColumn; column++)
            {
                // When the delete is full width, or egn.ᜈ holds from top down, whole column
                // formats shift with efp[column].ᜃ. Otherwise formats are rewritten run by run.
                if (columnCount == 16384 || egn.ᜈ(top, 1048575))
                {
                    if (column < efp.Length)
                    {
                        efp[column].ᜃ(top, rowCount);
                    }
                }
                else
                {
                    this.ᜁ(column);
                    int row = top;
                    while (true)
                    {
                        // Each run takes the editor from rowCount rows below, or the column
                        // default past row 1048575. The run is cut to the shorter of the target
                        // run and the run at the shifted source, and a replacement equal to the
                        // row default is stored as null.
                        CellEditor replacement = row + rowCount <= 1048575 ? eht(row + rowCount, column) : efs.ᜅ(column);
                        CellEditor rowDefault = egn.ᜅ(row);
                        if (rowDefault == null)
                        {
                            rowDefault = efs.ᜅ(column);
                        }
                        int runEnd = row;
                        this.ᜀ(ref runEnd, column);
                        int runLength = runEnd - row;
                        int sourceRunEnd = row + rowCount;
                        if (sourceRunEnd < 1048576)
                        {
                            this.ᜀ(ref sourceRunEnd, column);
                            if (runLength > sourceRunEnd - (row + rowCount))
                            {
                                runLength = sourceRunEnd - (row + rowCount);
                            }
                        }
                        efp[column].ᜁ(row, row + runLength - 1, object.ReferenceEquals(rowDefault, replacement) ? null : replacement);
                        // Stops when the run reaches the end of the sheet (exclusive end 1048576).
                        if (runEnd == 1048576)
                        {
                            break;
                        }
                        row += runLength;
                    }
                }
                if (column < fgl.Length)
                {
                    // Applies only to the rows this block actually holds between top and bottom.
                    int count = System.Math.Min(bottom + 1, fgl[column].Length()) - top;
                    if (count > 0)
                    {
                        fgl[column].ApplyToRange(top, count);
                    }
                }
            }
            // Widens the affected area to row 1048575 for the offset calls below.
            bottom = 1048575;
        }
        dimensions.MoveAreas(top, left, bottom, right, rowOffset, columnOffset);
        chartObjects.ᜀ(top, left, bottom, right, rowOffset, columnOffset);
        mergeAreas.OffsetEntries(top, left, bottom, right, rowOffset, columnOffset);
        hyperlinks.ᜀ(top, left, bottom, right, rowOffset, columnOffset);
        // The tracker is given the original deleted rectangle, rebuilt from rowCount and
        // columnCount, because bottom or right has already been widened.
        if (changeTracker != null)
        {
            changeTracker.ᜀ(top, left, top + rowCount - 1, left + columnCount - 1, rowOffset, columnOffset);
        }
        new Calc.ShiftOperation(this, top, left, bottom, right, rowOffset, columnOffset).ᜀ();
        this.ᜋ(top, bottom);
        this.ᜅ(left, right, true);
    }

    /// <summary>
    /// Forwards lastFormula and value by reference to fgh.hvl().ᜅ and returns its result.
    /// </summary>
    internal bool UpdateLastFormula(ref SparseMap value)
    {
        return fgh.hvl().ᜅ(ref lastFormula, ref value);
    }

    /// <summary>
    /// Same call with value passed in by value, so any reassignment the callee makes stays in this
    /// local copy.
    /// </summary>
    internal bool UpdateLastFormula(SparseMap value)
    {
        return fgh.hvl().ᜅ(ref lastFormula, ref value);
    }

    /// <summary>
    /// Both conditions must hold; ᜇ() is not called when ᜁ returns false.
    /// </summary>
    internal bool IsFormulaVolatile(TextCursor cursor)
    {
        return cursor.ᜁ(ref lastFormula) && cursor.ᜇ();
    }

    /// <summary>
    /// Maps seven ByteCode members to their ValueError counterparts; any other code returns NA.
    /// </summary>
    internal static SpreadsheetGear.ValueError ToValueError(ByteCode code)
    {
        switch (code)
        {
            case ByteCode.ᜁ:
                return SpreadsheetGear.ValueError.Div0;
            case ByteCode.ᜆ:
                return SpreadsheetGear.ValueError.NA;
            case ByteCode.ᜄ:
                return SpreadsheetGear.ValueError.Name;
            case ByteCode.ᜀ:
                return SpreadsheetGear.ValueError.Null;
            case ByteCode.ᜅ:
                return SpreadsheetGear.ValueError.Num;
            case ByteCode.ᜃ:
                return SpreadsheetGear.ValueError.Ref;
            case ByteCode.ᜂ:
                return SpreadsheetGear.ValueError.Value;
            default:
                return SpreadsheetGear.ValueError.NA;
        }
    }

    /// <summary>
    /// Passes the visitor to drawing shapes (only when present), then merge areas, then hyperlinks,
    /// in that order.
    /// </summary>
    internal void ClearContent(Calc.IShapeVisitor visitor)
    {
        if (drawingShapes != null)
        {
            drawingShapes.ᜀ(visitor);
        }
        mergeAreas.ApplyVisitor(visitor);
        hyperlinks.ᜀ(visitor);
    }

    internal void GetSelection(out int row, out int column)
    {
        sheetData.ᜎ().ᜀ(out row, out column);
    }

    /// <summary>
    /// Forwards the rectangle and flag to dimensions.FindExtent and returns its result.
    /// </summary>
    internal int GetValueCount(int top, int left, int bottom, int right, bool flag)
    {
        return dimensions.FindExtent(top, left, bottom, right, flag);
    }

    internal SpreadsheetGear.IRange GetValues(SpreadsheetGear.IRange range)
    {
        return dimensions.GetMergedRange(range);
    }

    /// <summary>
    /// dimensions.GetTopLeftAt may change row and column in place.
    /// </summary>
    internal void NormalizeCellPosition(ref int row, ref int column)
    {
        dimensions.GetTopLeftAt(ref row, ref column);
    }

    internal bool HasValueAt(int row, int column)
    {
        return dimensions.Contains(row, column);
    }
}
