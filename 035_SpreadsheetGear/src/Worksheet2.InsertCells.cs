/*
 * Finds the next used column or row, inserts blank cells by shifting existing content right or
 * down, answers emptiness and visibility queries, and passes change notifications on to fgj.
 * NextUsedColumn and NextUsedRow start several stores from the same position, keep the smallest
 * position any of them reports, and then scan the cell blocks in fgl for anything earlier.
 * InsertCells takes a fast path for whole-column or whole-row inserts that shifts the per-column
 * and per-row stores as a whole. Otherwise it moves values and formats band by band, then shifts
 * merge areas, hyperlinks, formulas, dimensions, charts and any change tracker. Several
 * notification methods reset revision to zero and set isDirty before forwarding.
 */
using System;
using SpreadsheetGear;
using SpreadsheetGear.Advanced.Cells;
using SpreadsheetGear.Charts;

internal partial class Worksheet2 : IWorksheetBase, IWorksheet, ISheet, IPrintable, IValues, IWorksheetWindowInfos, ISheetContent, ITab, IComparableWorksheet<Worksheet2>
{
	#region Used Cell Search
	internal int NextUsedColumn(int column, int lastColumn)
	{
		// next starts one past lastColumn, so lastColumn + 1 comes back when nothing earlier is
		// found; for example, column 3 with lastColumn 10 gives 11.
		int next = lastColumn + 1;
		// The ref call can change candidate, so it is reset to the start column before each store
		// is asked.
		int candidate = column;
		if (cellFlags.ᜀ(ref candidate) && candidate < next)
			next = candidate;
		candidate = column;
		if (efs.ᜀ(ref candidate) && candidate < next)
			next = candidate;
		candidate = column;
		if (cellContents.ᜀ(ref candidate) && candidate < next)
			next = candidate;
		// The block scan runs only when a gap is left; for column 3 and next 7 it checks columns
		// 4, 5 and 6 and returns the first non-empty block.
		if (next > column + 1)
		{
			CellBlock[] blocks = fgl;
			// The pre-increment means the start column itself is never returned, and columns past
			// the end of fgl are not read.
			while (++column < blocks.Length && column < next)
			{
				if (blocks[column].Length() != 0)
					return column;
			}
		}
		return next;
	}

	internal int NextUsedRow(int column, int row, int lastRow)
	{
		// Rows use the same pattern as columns, with lastRow + 1 meaning that no used row was
		// found.
		int next = lastRow + 1;
		int candidate = row;
		// efp holds one entry per column, so columns past its end are skipped rather than indexed.
		if (column < efp.Length && efp[column].ᜀ(ref candidate) && candidate < next)
			next = candidate;
		candidate = row;
		if (cellFormats.ᜀ(ref candidate) && candidate < next)
			next = candidate;
		candidate = row;
		if (egn.ᜀ(ref candidate) && candidate < next)
			next = candidate;
		candidate = row;
		if (cellComments.ᜀ(ref candidate) && candidate < next)
			next = candidate;
		// The column's block is asked for a position after row only if the block reaches past row
		// and a gap is still left.
		if (next > row + 1)
		{
			CellBlock block = this.ᜟ(column);
			if (block.Length() > row)
			{
				candidate = block.ᜇ(row + 1);
				if (candidate < next)
					next = candidate;
			}
		}
		return next;
	}
	#endregion

	#region InsertCells
	/// <summary>
	/// Any shift value other than Right takes the downward branch.
	/// </summary>
	internal void InsertCells(int firstRow, int firstColumn, int lastRow, int lastColumn, InsertShiftDirection shift)
	{
		// Both counts are inclusive, so a single cell gives 1 and 1.
		int columnCount = lastColumn - firstColumn + 1;
		int rowCount = lastRow - firstRow + 1;
		int rowShift = 0;
		int columnShift = 0;
		if (shift == InsertShiftDirection.Right)
		{
			this.ᜀ(firstRow, firstColumn, lastRow, 32767, false, true, true);
			columnShift = columnCount;
			// A row count of 1048576 means the range spans every row, so whole columns are
			// inserted and the column-indexed stores are shifted wholesale.
			if (rowCount == 1048576)
			{
				cellContents.ᜇ(firstColumn, columnCount);
				cellFlags.ᜇ(firstColumn, columnCount);
				cellFlags.ᜀ(firstColumn, lastColumn, 8, false);
				displayOptions.ᜀ(false);
				efs.ᜀ(firstColumn, columnCount, fgj.ecs(), efs.ᜅ(firstColumn));
				for (int i = 0; i < observers.ᜀ(); i++)
				{
					observers.ᜁ(i).ᜂ(firstColumn, columnCount);
				}
				paneView.ᜁ(firstColumn, columnCount);

				// Move the cell blocks of all columns at or right of the insertion point.
				for (int column = fgl.Length - 1; column >= firstColumn; column--)
				{
					// The loop finds the rightmost non-empty block; from there the do-while moves
					// that block and every block to its left down to firstColumn, and then the
					// loop breaks.
					if (fgl[column].Length() != 0)
					{
						// fgl is grown first so the destination index exists.
						if (column + columnCount >= fgl.Length)
							this.ᜡ(column + columnCount);
						do
						{
							CellBlock block = fgl[column];
							// The block's recorded column is updated to its new slot, and an empty
							// block is left behind.
							block.ghj = column + columnCount;
							fgl[column + columnCount] = block;
							fgl[column] = new CellBlock(this, column);
							column--;
						} while (column >= firstColumn);
						break;
					}
				}

				bool copyPrevious = false;
				// The inserted columns copy the column to their left only when that column's efp
				// entry reports content.
				if (firstColumn != 0 && firstColumn <= efp.Length && !efp[firstColumn - 1].ᜍ())
				{
					this.ᜁ(lastColumn);
					copyPrevious = true;
				}
				int lastMoved = efp.Length - 1;
				// Entries pushed past 16383 are dropped; with 16384 entries and columnCount 2,
				// lastMoved becomes 16381 and entries 16382 and 16383 get ᜈ.
				if (lastMoved + columnCount > 16383)
					lastMoved = 16383 - columnCount;
				int index = lastMoved;
				while (++index < efp.Length)
				{
					efp[index].ᜈ();
				}
				if (lastMoved >= firstColumn)
				{
					// Capacity is ensured up to the last destination index before the copy moves
					// firstColumn through lastMoved to start at lastColumn + 1.
					this.ᜁ(lastColumn + 1 + (lastMoved - firstColumn));
					ArrayCopy.ᜀ(efp, firstColumn, efp, lastColumn + 1, lastMoved - firstColumn + 1);
				}

				int lastCleared = Math.Min(efp.Length - 1, lastColumn);
				for (int column = firstColumn; column <= lastCleared; column++)
				{
					efp[column] = default(at);
					if (copyPrevious)
					{
						efp[column].ᜀ(ref efp[column - 1]);
						if (column == firstColumn)
						{
							// Rows are walked in runs, each ending at the earlier run end of the
							// two columns. The left format is combined with the moved column's
							// format and written only when the result differs from left. The walk
							// stops past row 1048575.
							int row = 0;
							while (row <= 1048575)
							{
								int runEnd;
								CellEditor left = this.ᜀ(row, 1048575, column, out runEnd);
								int rightRunEnd;
								CellEditor right = this.ᜀ(row, 1048575, lastColumn + 1, out rightRunEnd);
								runEnd = Math.Min(runEnd, rightRunEnd);
								CellEditor combined = left.ᜃ(right);
								if (!ReferenceEquals(combined, left))
									efp[column].ᜁ(row, runEnd, combined);
								row = runEnd + 1;
							}
						}
					}
					else
					{
						// Without a left neighbour to copy, the column is filled over all rows
						// with no specific editor.
						efp[column].ᜀ(fgj.ecs(), (CellEditor)null, 1048575);
					}
				}
			}
			else
			{
				// Move cell values to the right, column by column from the far end.
				for (int column = Math.Min(fgl.Length + columnCount - 1, 16383); column > lastColumn; column--)
				{
					// copied counts rows taken from the source column; the remaining band rows go
					// to FillRange. For firstRow 5, lastRow 20 and a source of length 12,
					// sourceEnd is 11, copied is 7, and 9 rows from row 12 are filled.
					int copied = 0;
					CellBlock source = fgl[column - columnCount];
					int sourceEnd = Math.Min(lastRow, source.Length() - 1);
					if (sourceEnd >= firstRow && source.ᜂ(firstRow, sourceEnd))
					{
						copied = sourceEnd - firstRow + 1;
						CellBlock target = this.ᜠ(column)[column];
						target.CopyRangeFrom(source, firstRow, firstRow, copied, copied, false, true, null, false, false, true);
						target.EnumerateRange(firstRow, sourceEnd);
					}
					if (copied < rowCount && column < fgl.Length)
						fgl[column].FillRange(firstRow + copied, rowCount - copied, false);
				}

				// Move cell formats to the right.
				for (int column = Math.Min(Math.Max(efp.Length - 1, efs.ᜆ()) + columnCount, 16383); column > lastColumn; column--)
				{
					// The target band is cleared before formats are copied into it.
					if (column < efp.Length)
						efp[column].ᜂ(firstRow, lastRow);
					int row = firstRow;
					while (row <= lastRow)
					{
						// Each step ends at the earlier of the target and source run ends, and the
						// source format is written only where it differs.
						int targetEnd = row;
						this.ᜀ(ref targetEnd, column);
						int sourceEnd = row;
						this.ᜀ(ref sourceEnd, column - columnCount);
						int next = Math.Min(targetEnd, sourceEnd);
						CellEditor format = eht(row, column - columnCount);
						if (!ReferenceEquals(eht(row, column), format))
						{
							this.ᜁ(column);
							efp[column].ᜁ(row, Math.Min(next - 1, lastRow), format);
						}
						row = next;
					}
				}

				// Clear the inserted cells and give them the neighbouring format.
				for (int column = firstColumn; column <= lastColumn; column++)
				{
					if (column < fgl.Length)
						fgl[column].FillRange(firstRow, rowCount, false);
					if (column < efp.Length)
						efp[column].ᜂ(firstRow, lastRow);
					for (int row = firstRow; row <= lastRow; row++)
					{
						CellEditor format;
						// An inserted cell takes the format on its left. The first inserted column
						// also combines it with the cell right of the band, which now holds the
						// shifted original. At column 0 the row format is used instead, or else
						// efs.ᜅ().
						if (firstColumn != 0)
						{
							format = eht(row, column - 1);
							if (column == firstColumn)
								format = format.ᜃ(eht(row, lastColumn + 1));
						}
						else
						{
							format = egn.ᜅ(row);
							if (format == null)
								format = efs.ᜅ();
						}
						if (!ReferenceEquals(eht(row, column), format))
						{
							this.ᜁ(column);
							efp[column].ᜀ(row, format);
						}
					}
				}
			}
			// After contents move, merge areas, hyperlinks and formulas are shifted across the
			// band out to column 16383.
			mergeAreas.ᜁ(firstRow, firstColumn, lastRow, 16383, rowShift, columnShift);
			hyperlinks.ᜁ(firstRow, firstColumn, lastRow, 16383, rowShift, columnShift);
			new Calc.ShiftOperation(this, firstRow, firstColumn, lastRow, 16383, rowShift, columnShift).ᜀ();
			// When a column exists to the left, the inserted area is handled first, and then that
			// left column over the same rows is paired with the inserted area.
			if (firstColumn > 0)
			{
				mergeAreas.ᜀ(firstRow, firstColumn, lastRow, lastColumn);
				mergeAreas.ᜀ((Calc.CalcContext)null, mergeAreas, firstRow, firstColumn - 1, lastRow, firstColumn - 1, firstRow, firstColumn, lastRow, lastColumn);
				hyperlinks.ShiftRowsColumns(firstRow, firstColumn, lastRow, lastColumn);
				hyperlinks.ᜀ((Calc.CalcContext)null, hyperlinks, firstRow, firstColumn - 1, lastRow, firstColumn - 1, firstRow, firstColumn, lastRow, lastColumn);
			}
			// lastColumn is widened so that the closing dimension, chart and span calls cover
			// everything that moved.
			lastColumn = 16383;
		}
		else
		{
			this.ᜀ(firstRow, firstColumn, 1048575, lastColumn, true, false, true);
			rowShift = rowCount;
			// A column count of 16384 means whole rows are inserted.
			if (columnCount == 16384)
			{
				cellComments.ᜇ(firstRow, rowCount);
				cellFormats.ᜇ(firstRow, rowCount);
				cellFormats.ᜀ(firstRow, lastRow, 8, false);
				displayOptions.ᜁ(false);
				CellEditor rowFormat = egn.ᜅ(firstRow);
				// New rows take the row format at firstRow, or ᜩ() when that is null.
				if (rowFormat == null)
					rowFormat = this.ᜩ();
				egn.ᜀ(firstRow, rowCount, fgj.ecs(), rowFormat);
				for (int i = 0; i < observers.ᜀ(); i++)
				{
					observers.ᜁ(i).ᜀ(firstRow, rowCount);
				}
				rangeShifter.ᜀ(firstRow, rowCount);
			}
			int lastFormattedRow = egn.ᜆ();
			// Formats are inserted in one call when the rows are whole, when egn reports no
			// formatted row (ᜆ() below 0), or when its last formatted row is above firstRow - 1.
			// Otherwise they are moved down row by row.
			bool insertFormats = columnCount == 16384 || lastFormattedRow < 0 || lastFormattedRow < firstRow - 1;
			for (int column = firstColumn; column <= lastColumn; column++)
			{
				if (insertFormats)
				{
					if (column < efp.Length)
						efp[column].ᜀ(firstRow, rowCount, fgj.ecs(), eht(firstRow, column));
				}
				else
				{
					// The walk starts at the highest row that still fits after shifting, lowered
					// to the last used row. For rowCount 3 that is 1048572, or 40 if row 40 is the
					// last used row. Walking upward reads each source before it is overwritten.
					int row = 1048575 - rowCount;
					int lastUsedRow = Math.Max(column < efp.Length ? efp[column].ᜆ() : -1, lastFormattedRow);
					if (lastUsedRow < row)
						row = lastUsedRow;
					if (row >= firstRow)
					{
						this.ᜁ(column);
						do
						{
							CellEditor format = eht(row, column);
							efp[column].ᜀ(row + rowCount, (CellEditor)null);
							if (!ReferenceEquals(eht(row + rowCount, column), format))
								efp[column].ᜀ(row + rowCount, format);
							row--;
						} while (row >= firstRow);
					}
					// The fill combines the format above the band (or efs.ᜅ(column) at row 0) with
					// the format below it, which is the shifted original first row.
					CellEditor fill = firstRow != 0 ? eht(firstRow - 1, column) : efs.ᜅ(column);
					fill = fill.ᜃ(eht(lastRow + 1, column));
					if (column < efp.Length)
						efp[column].ᜂ(firstRow, lastRow);
					for (row = firstRow; row <= lastRow; row++)
					{
						if (!ReferenceEquals(eht(row, column), fill))
						{
							this.ᜁ(column);
							efp[column].ᜀ(row, fill);
						}
					}
				}
				// Values in the column's block are split at firstRow and moved down by rowShift.
				if (column < fgl.Length && firstRow < fgl[column].Length())
					fgl[column].SplitBlockAt(firstRow, rowShift);
			}
			mergeAreas.ᜁ(firstRow, firstColumn, 1048575, lastColumn, rowShift, columnShift);
			hyperlinks.ᜁ(firstRow, firstColumn, 1048575, lastColumn, rowShift, columnShift);
			new Calc.ShiftOperation(this, firstRow, firstColumn, 1048575, lastColumn, rowShift, columnShift).ᜀ();
			if (firstRow > 0)
			{
				mergeAreas.ᜀ(firstRow, firstColumn, lastRow, lastColumn);
				mergeAreas.ᜀ((Calc.CalcContext)null, mergeAreas, firstRow - 1, firstColumn, firstRow - 1, lastColumn, firstRow, firstColumn, lastRow, lastColumn);
				hyperlinks.ShiftRowsColumns(firstRow, firstColumn, lastRow, lastColumn);
				hyperlinks.ᜀ((Calc.CalcContext)null, hyperlinks, firstRow - 1, firstColumn, firstRow - 1, lastColumn, firstRow, firstColumn, lastRow, lastColumn);
			}
			lastRow = 1048575;
		}
		dimensions.ᜁ(firstRow, firstColumn, lastRow, lastColumn, rowShift, columnShift);
		chartObjects.ᜁ(firstRow, firstColumn, lastRow, lastColumn, rowShift, columnShift);
		// The change tracker receives only the inserted area, not the widened span.
		if (changeTracker != null)
			changeTracker.ᜁ(firstRow, firstColumn, firstRow + rowCount - 1, firstColumn + columnCount - 1, rowShift, columnShift);
		this.ᜋ(firstRow, lastRow);
		this.ᜅ(firstColumn, lastColumn, true);
	}
	#endregion

	#region Queries
	internal bool IsRangeEmpty(int firstRow, int firstColumn, int lastRow, int lastColumn)
	{
		// Columns past the end of fgl have no block, so they are not scanned.
		int last = Math.Min(lastColumn, fgl.Length - 1);
		for (int column = firstColumn; column <= last; column++)
		{
			if (fgl[column].ᜂ(firstRow, lastRow))
				return false;
		}
		if (dimensions.ᜂ(firstRow, firstColumn, lastRow, lastColumn))
			return false;
		return true;
	}

	internal bool IsCellVisible(int row, int column)
	{
		return IsRowShown(row) && IsColumnVisible(column);
	}

	internal bool IsColumnHidden(int column)
	{
		// Bit 8 of the column's cellFlags value marks the column as hidden.
		return (cellFlags.ᜆ(column) & 8) != 0;
	}

	internal bool IsColumnVisible(int column)
	{
		// A column is visible only if bit 8 is clear and cellContents.ᜆ is non-zero, so a column
		// can be neither hidden nor visible.
		return (cellFlags.ᜆ(column) & 8) == 0 && cellContents.ᜆ(column) != 0;
	}

	internal bool HasDimensionAt(int row, int column)
	{
		return dimensions.ᜀ(row, column);
	}

	internal bool IsDimensionCell(int row, int column)
	{
		return dimensions.ᜁ(row, column);
	}

	internal bool DimensionsIntersect(int firstRow, int firstColumn, int lastRow, int lastColumn)
	{
		return dimensions.ᜁ(firstRow, firstColumn, lastRow, lastColumn);
	}

	internal bool TryGetDimensionAt(int row, int column, out bool flag)
	{
		return dimensions.ᜀ(row, column, out flag);
	}

	internal bool IsDimensionEdge(int row, int column)
	{
		return dimensions.ᜂ(row, column);
	}

	internal bool IsRowHidden(int row)
	{
		return (cellFormats.ᜆ(row) & 8) != 0;
	}

	internal bool IsRowShown(int row)
	{
		// For rows, shown is the exact negation of hidden.
		return (cellFormats.ᜆ(row) & 8) == 0;
	}
	#endregion

	#region Change Notifications
	internal void OnChartChanged(IChart chart, ChartChange change)
	{
		// Chart changes reset revision but leave isDirty as it is.
		revision = 0L;
		fgj.ᜀ(chart, change);
	}

	internal void OnShapeChanged(IDrawingShape shape, ShapeChange change)
	{
		// revision and isDirty change only when the shape check returns false, and fgj is notified
		// either way.
		if (!shape.__n31947bfb9e0da96472aaac41())
		{
			revision = 0L;
			isDirty = true;
		}
		fgj.ᜀ(shape, change);
	}

	internal void ResetRevision(bool refresh)
	{
		revision = 0L;
		// The refresh runs only when the caller asks for it and autoRefresh is set.
		if (refresh && autoRefresh)
			this.ᝏ();
	}

	internal void OnShapeCollectionChanged(IDrawingShape shape, bool added, DrawingObject.ShapeKind kind)
	{
		// Only two shape kinds get extra handling, and every observer is told about the change in
		// all cases.
		switch (kind)
		{
			case DrawingObject.ShapeKind.ᜂ:
				this.ᜀ((DrawingShapes.ShapeImpl)shape);
				break;
			case DrawingObject.ShapeKind.ᜄ:
				hyperlinks.ReleaseShape((DrawingShapes.ShapeImpl)shape);
				break;
		}
		for (int i = 0; i < observers.ᜀ(); i++)
		{
			observers.ᜁ(i).ᜀ(shape, added);
		}
	}

	internal void OnRangeChanged(IRange range, CalcFlags flags)
	{
		revision = 0L;
		isDirty = true;
		fgj.ᜀ(range, flags);
	}

	internal void InvalidateRange(IRange range)
	{
		this.ᜆ();
		OnRangeChanged(range, (CalcFlags)7);
	}

	internal void OnComponentAction(ComponentAction action)
	{
		revision = 0L;
		isDirty = true;
		fgj.ᜀ(this, action);
	}

	internal void OnCellsChanged(int first, int last, bool flag)
	{
		revision = 0L;
		isDirty = true;
		fgj.ᜀ(this, first, last, flag);
	}

	internal void OnCellsChanged(int firstRow, int firstColumn, int lastRow, int lastColumn, bool flag)
	{
		revision = 0L;
		isDirty = true;
		fgj.ᜀ(this, firstRow, firstColumn, lastRow, lastColumn, flag);
	}

	internal void OnCellsChanged(ref AreaRef area, bool flag)
	{
		revision = 0L;
		isDirty = true;
		// The area's four values are passed in the same positions that the five-argument overload
		// uses.
		fgj.ᜀ(this, area.ᜋ(), area.ᜃ(), area.ᜌ(), area.ᜄ(), flag);
	}

	internal void OnListenerChanged(ChartListener listener, DirtyFlag flag)
	{
		revision = 0L;
		isDirty = true;
		fgj.ᜀ(listener, flag);
	}
	#endregion
}
