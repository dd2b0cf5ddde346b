/*
 * Provides border editing, area walking and cached formatting for a worksheet cell range. A
 * BorderEdge reads its edge through the owning view's Refresh and writes by invalidating that view
 * and filling a BorderApplier. The applier visits every cell of the range and rewrites only the
 * edges and attributes it has marked. RangeViewEnumerator hands out one sub-range per row, per
 * column or per cell, area after area, while AreaEnumerator hands out areas, or runs of visible
 * rows when rows are hidden, forward or backward, with an optional wrap-around pass for searches.
 * CellBlock folds the formats of many cells into one cached view and keeps, for each value, a flag
 * telling whether every cell agreed.
 */
using SpreadsheetGear;
using SpreadsheetGear.Advanced.Cells;
using SpreadsheetGear.Themes;
using System;
using System.Collections;

internal partial class Worksheet2 : IWorksheetBase, IWorksheet, ISheet, IPrintable, IValues, IWorksheetWindowInfos, ISheetContent, ITab, IComparableWorksheet<Worksheet2>
{
	internal partial class CellRange : IRange, IEnumerable, IPrintable, IHyperlinks
	{
		internal sealed partial class BordersView : IBorders
		{
			private sealed partial class BorderEdge : BorderBase, IBorder
			{
				/// <summary>
				/// The getter refreshes the owner's cached edge state before reading the tint part
				/// of the cached color. The setter invalidates the owner first, so the next read
				/// reloads instead of returning the old tint. It then builds an applier that marks
				/// only this edge and sets only the tint, so line style and weight keep the values
				/// each cell already has.
				/// </summary>
				public double TintAndShade
				{
					get
					{
						RefreshFromOwner();
						return tintValue.GetTint();
					}

					set
					{
						PushToOwner();
						BorderApplier applier = default(BorderApplier);
						applier.MarkBorderSet(borderIndex);
						applier.SetTint(ColorValue.FromTint(value));
						applier.ApplyToRange(owner.range);
					}
				}

				/// <summary>
				/// Same read-through-refresh and invalidate-then-apply pattern as TintAndShade,
				/// with only the weight marked as set on the applier.
				/// </summary>
				public BorderWeight Weight
				{
					get
					{
						RefreshFromOwner();
						return weight;
					}

					set
					{
						PushToOwner();
						BorderApplier applier = default(BorderApplier);
						applier.MarkBorderSet(borderIndex);
						applier.SetWeight(value);
						applier.ApplyToRange(owner.range);
					}
				}

				/// <summary>
				/// Reads as true only when every cell format folded in by ApplyCellFormat had the
				/// same line style and weight. The first mismatch clears it.
				/// </summary>
				public bool WeightDefined
				{
					get
					{
						RefreshFromOwner();
						return weightDefined;
					}
				}

				/// <summary>
				/// Only the view and the edge index are stored here. The cached color, style and
				/// weight stay unset until ApplyCellFormat is first called.
				/// </summary>
				internal BorderEdge(BordersView view, BordersIndex index)
				{
					owner = view;
					this.borderIndex = index;
				}

				/// <summary>
				/// Folds one cell's border format into the cached edge. The first call copies
				/// color, line style and weight and sets their flags to true. Each later call only
				/// clears a flag where the new format differs from the cached value, so the cached
				/// value stays the first cell's. Example: formats with weights Thin, Thin, Medium
				/// leave weight at Thin and weightDefined false.
				/// </summary>
				internal void ApplyCellFormat(global::CellFormat format)
				{
					if (IsInitialized)
					{
						if (ColorValue.AreDifferent(this.tintValue, format.GetColor()))
						{
							tintDirty = false;
						}
						// Line style and weight share this test, so a mismatch in either one
						// clears both lineStyleDirty and weightDefined.
						if (lineStyle != format.GetLineStyle() || weight != format.GetWeight())
						{
							lineStyleDirty = (weightDefined = false);
						}
						return;
					}
					this.tintValue = format.GetColor();
					tintDirty = true;
					lineStyle = format.GetLineStyle();
					lineStyleDirty = true;
					weight = format.GetWeight();
					weightDefined = true;
					IsInitialized = true;
				}

				private void RefreshFromOwner()
				{
					owner.Refresh();
				}

				/// <summary>
				/// Must run before any write so that cached reads taken before the change are
				/// discarded.
				/// </summary>
				internal void PushToOwner()
				{
					owner.Invalidate();
				}

				/// <summary>
				/// Returns the whole cached color value, not just its tint component as
				/// TintAndShade does.
				/// </summary>
				public ColorValue ReadTint()
				{
					RefreshFromOwner();
					return tintValue;
				}

				/// <summary>
				/// Same path as the TintAndShade setter, but it takes a complete color value
				/// instead of building one from a tint number.
				/// </summary>
				public void WriteTint(ColorValue color)
				{
					PushToOwner();
					BorderApplier applier = default(BorderApplier);
					applier.MarkBorderSet(borderIndex);
					applier.SetTint(color);
					applier.ApplyToRange(owner.range);
				}
			}
		}

		/// <summary>
		/// Collects one pending border change: which edges to touch and which attributes to set.
		/// Each attribute has its own Set flag, so attributes left unmarked keep each cell's
		/// current value. Because this is a struct, default(BorderApplier) starts with every flag
		/// false, and the callers rely on that.
		/// </summary>
		private struct BorderApplier
		{
			global::CellFormat cellFormat;

			ColorValue tint;

			bool tintSet;

			bool diagonalDownSet;

			bool diagonalUpSet;

			bool bottomSet;

			bool leftSet;

			bool rightSet;

			bool topSet;

			bool insideHorizontalSet;

			bool insideVerticalSet;

			LineStyle lineStyle;

			bool lineStyleSet;

			ColorSchemeIndex colorScheme;

			bool colorSchemeSet;

			short colorIndex;

			bool colorIndexSet;

			BorderWeight weight;

			bool weightSet;

			/// <summary>
			/// Marks the four outer edges and both inside directions. The two diagonals are left
			/// untouched.
			/// </summary>
			internal void MarkAllEdgesSet()
			{
				bottomSet = (leftSet = (rightSet = (topSet = (insideHorizontalSet = (insideVerticalSet = true)))));
			}

			/// <summary>
			/// Indexes outside the listed cases fall to default and leave the applier unchanged.
			/// </summary>
			internal void MarkBorderSet(BordersIndex index)
			{
				switch (index)
				{
				default:
					return;
				case BordersIndex.DiagonalDown:
					diagonalDownSet = true;
					return;
				case BordersIndex.DiagonalUp:
					diagonalUpSet = true;
					return;
				case BordersIndex.EdgeBottom:
					bottomSet = true;
					return;
				case BordersIndex.EdgeLeft:
					leftSet = true;
					return;
				case BordersIndex.EdgeRight:
					rightSet = true;
					return;
				case BordersIndex.EdgeTop:
					topSet = true;
					return;
				case BordersIndex.InsideHorizontal:
					insideHorizontalSet = true;
					return;
				case BordersIndex.InsideVertical:
					insideVerticalSet = true;
					return;
				}
			}

			/// <summary>
			/// Rewrites borders on every cell the cursor visits and decides per cell which of that
			/// cell's own edges to write. Vertical edges are written only when the cell's row lies
			/// in Bounds, horizontal edges only when its column does, and diagonals only when the
			/// cell lies inside Bounds. Example with columns 2..4 and Left plus InsideVertical set:
			/// column 2 gets left (leftSet) and right (inside). Column 3 gets left and right from
			/// inside. Column 4 gets left from inside, and right only if rightSet is true.
			/// </summary>
			internal void ApplyToRange(CellRange range)
			{
				// PrepareEdit here and FinishEdit with CalcFlags.Formats at the end bracket the
				// whole edit, so both calls must stay around the loop.
				range.PrepareEdit(false, false, false, true);
				RangeCursor cursor = new RangeCursor(range, true);
				while (cursor.CurrentCell() != null)
				{
					int column = cursor.Column2();
					int row = cursor.Row2();
					if (cursor.Bounds.ContainsRow(row))
					{
						if (column <= cursor.Bounds.FirstColumn())
						{
							// When the cursor reports spans, the first column's left edge follows
							// the inside-vertical setting instead of the left-edge setting.
							if (((cursor.HasSpans() ? insideVerticalSet : leftSet)))
							{
								ApplyBorderAt(ref cursor, BordersIndex.EdgeLeft);
							}
						}
						else if (column <= cursor.Bounds.LastColumn() && insideVerticalSet)
						{
							ApplyBorderAt(ref cursor, BordersIndex.EdgeLeft);
						}
						if (column >= cursor.Bounds.LastColumn())
						{
							if (((cursor.HasSpans() ? insideVerticalSet : rightSet)))
							{
								ApplyBorderAt(ref cursor, BordersIndex.EdgeRight);
							}
						}
						else if (column >= cursor.Bounds.FirstColumn() && insideVerticalSet)
						{
							ApplyBorderAt(ref cursor, BordersIndex.EdgeRight);
						}
					}
					if (cursor.Bounds.ContainsColumn(column))
					{
						if (row <= cursor.Bounds.FirstRow())
						{
							// When IsWholeRange is true, the first row's top edge follows the
							// inside-horizontal setting instead of the top-edge setting. The
							// bottom edge below does the same.
							if (((cursor.IsWholeRange() ? insideHorizontalSet : topSet)))
							{
								ApplyBorderAt(ref cursor, BordersIndex.EdgeTop);
							}
						}
						else if (row <= cursor.Bounds.LastRow() && insideHorizontalSet)
						{
							ApplyBorderAt(ref cursor, BordersIndex.EdgeTop);
						}
						if (row >= cursor.Bounds.LastRow())
						{
							if (((cursor.IsWholeRange() ? insideHorizontalSet : bottomSet)))
							{
								ApplyBorderAt(ref cursor, BordersIndex.EdgeBottom);
							}
						}
						else if (row >= cursor.Bounds.FirstRow() && insideHorizontalSet)
						{
							ApplyBorderAt(ref cursor, BordersIndex.EdgeBottom);
						}
					}
					if (cursor.Bounds.Contains(row, column))
					{
						if (diagonalDownSet)
						{
							ApplyBorderAt(ref cursor, BordersIndex.DiagonalDown);
						}
						if (diagonalUpSet)
						{
							ApplyBorderAt(ref cursor, BordersIndex.DiagonalUp);
						}
					}
					// Nothing else in the loop moves the cursor, so this call must run for every
					// visited cell, including cells that got no edge. Otherwise the loop would
					// never reach a null cell.
					cursor.FlushCell();
				}
				range.FinishEdit(CalcFlags.Formats);
			}

			internal void SetTint(ColorValue value)
			{
				tint = value;
				tintSet = true;
			}

			internal void SetLineStyle(LineStyle value)
			{
				lineStyle = value;
				lineStyleSet = true;
			}

			/// <summary>
			/// Also sets tintSet, so the tint branch of ApplyPendingFormat builds the actual color
			/// from this scheme at apply time.
			/// </summary>
			internal void SetColorScheme(ColorSchemeIndex value)
			{
				colorScheme = value;
				tintSet = (colorSchemeSet = true);
			}

			/// <summary>
			/// Also sets tintSet, so the palette index is turned into a color at apply time, using
			/// the palette of each cell's existing color.
			/// </summary>
			internal void SetColorIndex(short value)
			{
				colorIndex = value;
				tintSet = (colorIndexSet = true);
			}

			internal void SetWeight(BorderWeight value)
			{
				weight = value;
				weightSet = true;
			}

			/// <summary>
			/// Changes cellFormat, which ApplyBorderAt loads, and reports whether it differs from
			/// the format on entry. In the tint branch an empty color removes the line style, and a
			/// color put on a border with no style gets Thin so that it shows. In the other branch
			/// the line style, or else the weight, is combined with the part already there. A
			/// resulting zero style clears the whole border, and a non-zero style with an empty
			/// color gets its color reset. Line style and weight are ignored whenever tintSet is
			/// true.
			/// </summary>
			private bool ApplyPendingFormat()
			{
				global::CellFormat previous = cellFormat;
				if (tintSet)
				{
					if (colorSchemeSet)
					{
						// The theme color keeps the shade of the cell's current border color. The
						// index branch below keeps its palette instead.
						tint = ColorValue.FromTheme(colorScheme, cellFormat.GetColor().GetShade());
					}
					else if (colorIndexSet)
					{
						tint = ColorValue.FromIndex(cellFormat.GetColor().GetPalette(), colorIndex);
					}
					cellFormat.SetColor(tint);
					if (tint.IsEmpty())
					{
						cellFormat.SetStyle(CellFlag.None);
					}
					else if (cellFormat.GetStyle() == 0)
					{
						cellFormat.SetStyle(CellFlag.Thin);
					}
				}
				else
				{
					if (lineStyleSet)
					{
						cellFormat.SetStyle(global::CellFormat.Combine(lineStyle, cellFormat.GetWeight()));
					}
					else
					{
						cellFormat.SetStyle(global::CellFormat.Combine(weight, cellFormat.GetLineStyle()));
					}
					if (cellFormat.GetStyle() != 0)
					{
						if (cellFormat.GetColor().IsEmpty())
						{
							cellFormat.ResetColor();
						}
					}
					else
					{
						cellFormat.Clear();
					}
				}
				return !previous.IsSameAs(ref cellFormat);
			}

			/// <summary>
			/// Loads the cell's current border at this index and asks for a writable cell editor
			/// only when ApplyPendingFormat reports a change. Cells whose border already matches
			/// are neither edited nor marked dirty.
			/// </summary>
			private void ApplyBorderAt(ref RangeCursor cursor, BordersIndex index)
			{
				cellFormat = cursor.CurrentCell().GetBorders().GetBorder(index);
				if (ApplyPendingFormat())
				{
					CellEditor editor = cursor.ResolveCell();
					editor.SetBorder(index, cellFormat);
					editor.SetDirty(true);
				}
			}
		}

		/// <summary>
		/// Non-generic enumerator over a multi-area range. Depending on the source's axis kind, it
		/// yields one range per row, one per column, or one per cell. Current builds its range
		/// lazily and caches it in owner. MoveNext drops that cache, so each position yields one
		/// object.
		/// </summary>
		private sealed class RangeViewEnumerator : IEnumerator
		{
			private int elementIndex;

			private CellRange owner;

			private int rangeIndex;

			private CellRange source;

			private AreaRef currentArea;

			private int columnCursor;

			private bool hasCurrent;

			public object Current
			{
				get
				{
					if (hasCurrent)
					{
						if (owner != null)
						{
							return owner;
						}
						// In Rows mode columnCursor holds the row, and the row range spans the
						// area's columns. In Columns mode elementIndex holds the column. Any other
						// kind yields a single cell at (columnCursor, elementIndex).
						AxisKind kind = source.GetAxisKind();
						switch (kind)
						{
						case AxisKind.Rows:
							return owner = new CellRange(source.worksheet, new AreaRef(columnCursor, currentArea.FirstColumn(), columnCursor, currentArea.LastColumn()), AxisKind.Rows);
						case AxisKind.Columns:
							return owner = new CellRange(source.worksheet, new AreaRef(currentArea.FirstRow(), elementIndex, currentArea.LastRow(), elementIndex), AxisKind.Columns);
						}
						return owner = new CellRange(source.worksheet, columnCursor, elementIndex);
					}
					// Reached before the first MoveNext, after MoveNext has returned false, and
					// after Reset.
					throw new System.InvalidOperationException();
				}
			}

			/// <summary>
			/// Steps within the current area and, once the area is used up, loads the next area at
			/// its first row and first column. In cell mode the walk is row by row: an area of rows
			/// 1..2 and columns 1..2 yields (1,1), (1,2), (2,1), (2,2). Returns false after the
			/// last area and leaves hasCurrent false.
			/// </summary>
			public bool MoveNext()
			{
				owner = null;
				AxisKind kind = source.GetAxisKind();
				switch (kind)
				{
				case AxisKind.Rows:
					if (columnCursor >= currentArea.LastRow())
					{
						break;
					}
					columnCursor++;
					return hasCurrent = true;
				case AxisKind.Columns:
					if (elementIndex >= currentArea.LastColumn())
					{
						break;
					}
					elementIndex++;
					return hasCurrent = true;
				default:
					if (elementIndex < currentArea.LastColumn())
					{
						elementIndex++;
						return hasCurrent = true;
					}
					if (columnCursor < currentArea.LastRow())
					{
						elementIndex = currentArea.FirstColumn();
						columnCursor++;
						return hasCurrent = true;
					}
					break;
				}
				if (rangeIndex + 1 < source.AreaCount())
				{
					AreaRef area = currentArea = source.GetArea(++rangeIndex);
					columnCursor = area.FirstRow();
					elementIndex = currentArea.FirstColumn();
					return hasCurrent = true;
				}
				return hasCurrent = false;
			}

			/// <summary>
			/// Puts both cursors on the current area's last row and last column and rangeIndex at
			/// -1. In every axis mode the next MoveNext then finds the area used up and loads area
			/// 0 fresh.
			/// </summary>
			public void Reset()
			{
				hasCurrent = false;
				rangeIndex = -1;
				columnCursor = currentArea.LastRow();
				elementIndex = currentArea.LastColumn();
			}

			internal RangeViewEnumerator(CellRange range)
			{
				source = range;
				rangeIndex = -1;
			}
		}

		/// <summary>
		/// Walks the areas of a range. When the worksheet has hidden rows and whole areas were not
		/// requested, each area is split into runs of visible rows. During a run, cursorRow and
		/// cursorColumn hold that run's first and last row, despite the second name. The forward
		/// walk starts at index -1, and Restart places the index past the last area for a backward
		/// walk.
		/// </summary>
		private struct AreaEnumerator
		{
			bool wrapsAround;

			bool afterOutOfRange;

			bool wrapPassCompleted;

			int currentIndex;

			AreaRef currentArea;

			int cursorRow;

			int cursorColumn;

			private readonly CellRange range;

			internal bool restartPending;

			bool started;

			bool hasCurrentArea;

			internal int CurrentIndex()
			{
				return currentIndex;
			}

			/// <summary>
			/// Marks the enumerator as started, so a later ResetState also returns to the end for
			/// the wrap pass.
			/// </summary>
			internal void Restart()
			{
				started = true;
				currentIndex = range.AreaCount();
			}

			internal AreaEnumerator(CellRange range)
				: this(range, false)
			{
			}

			internal AreaEnumerator(CellRange range, bool wholeAreas)
			{
				this.range = range;
				wrapsAround = range.worksheet.HasHiddenRows && !wholeAreas;
				currentIndex = -1;
				currentArea = default(AreaRef);
				cursorRow = (cursorColumn = 0);
				restartPending = (afterOutOfRange = (started = (hasCurrentArea = (wrapPassCompleted = false))));
			}

			/// <summary>
			/// Used for the wrap-around pass. It sends the index back to the start (-1), or to the
			/// end (AreaCount) when Restart has run, and clears the run cursors.
			/// </summary>
			private void ResetState()
			{
				currentIndex = (started ? range.AreaCount() : (-1));
				currentArea = default(AreaRef);
				cursorRow = (cursorColumn = 0);
			}

			/// <summary>
			/// Finds the next visible-row run between from and to. The run's first and last rows
			/// come back through first and last.
			/// </summary>
			private bool ScanForward(int from, int to, ref int first, ref int last)
			{
				return range.worksheet.NextVisibleRows(from, to, ref first, ref last, false);
			}

			/// <summary>
			/// Without hidden-row splitting, each call returns the next whole area. With splitting,
			/// the cursor starts one row above the area, so the first scan begins at FirstRow, and
			/// each call returns the next visible run. Example: rows 1..10 with rows 4..5 hidden
			/// yield 1..3, then 6..10, and then the next area.
			/// </summary>
			internal bool TryNextArea(out AreaRef result)
			{
				do
				{
					if (!wrapsAround || cursorColumn >= currentArea.LastRow())
					{
						if (currentIndex + 1 < range.AreaCount())
						{
							currentArea = range.GetArea(++currentIndex);
							if (!wrapsAround)
							{
								result = currentArea;
								return hasCurrentArea = true;
							}
							cursorRow = (cursorColumn = currentArea.FirstRow() - 1);
						}
						else
						{
							// If nothing has been returned yet, range.area is returned whole this
							// one time. A second call reaches the false branch.
							if (!hasCurrentArea)
							{
								currentArea = range.area;
								currentIndex = 0;
								cursorRow = currentArea.FirstRow();
								cursorColumn = currentArea.LastRow();
								hasCurrentArea = true;
								result = currentArea;
								return true;
							}
							result = default(AreaRef);
							return false;
						}
					}
				}
				while (!ScanForward(cursorColumn + 1, currentArea.LastRow(), ref cursorRow, ref cursorColumn));
				result = new AreaRef(cursorRow, currentArea.FirstColumn(), cursorColumn, currentArea.LastColumn());
				return hasCurrentArea = true;
			}

			private void ThrowIfOutOfRange()
			{
				if (afterOutOfRange)
				{
					throw new System.ArgumentException("Find: 'after' is not contained by the range being searched.");
				}
			}

			/// <summary>
			/// Positions a forward search. When 'after' is given, areas that do not contain it are
			/// skipped, and afterOutOfRange records that. If no area was ever returned, the
			/// ArgumentException is thrown. With row splitting it returns the run holding 'after',
			/// or the first run that steps past it. atStart is false when the returned run does not
			/// start where the search began. When restartPending is true, reaching the end starts
			/// one more pass from the first area.
			/// </summary>
			internal bool FindNext(ref AreaRef found, IRange after, ref int row, ref int column, ref bool atStart, SearchOrder order)
			{
				atStart = true;
				if (after != null)
				{
					row = after.Row;
					column = after.Column;
				}
				while (true)
				{
					if (!wrapsAround || cursorColumn >= currentArea.LastRow())
					{
						if (currentIndex + 1 < range.AreaCount())
						{
							currentArea = range.GetArea(++currentIndex);
							if (after == null)
							{
								row = currentArea.FirstRow();
								column = currentArea.FirstColumn();
							}
							else if (!currentArea.Contains(row, column))
							{
								afterOutOfRange = true;
								continue;
							}
							if (!wrapsAround)
							{
								found = currentArea;
								return hasCurrentArea = true;
							}
							cursorRow = (cursorColumn = currentArea.FirstRow() - 1);
						}
						else
						{
							if (!hasCurrentArea)
							{
								ThrowIfOutOfRange();
							}
							if (restartPending)
							{
								ResetState();
								restartPending = false;
								wrapPassCompleted = true;
								// The recursive pass runs with restartPending false, so it cannot
								// wrap again. The flag is restored afterwards so that later calls
								// can still wrap once.
								bool result = FindNext(ref found, after, ref row, ref column, ref atStart, order);
								restartPending = true;
								return result;
							}
							return false;
						}
					}
					while (true)
					{
						int previous = cursorColumn;
						if (!ScanForward(previous + 1, currentArea.LastRow(), ref cursorRow, ref cursorColumn))
						{
							break;
						}
						found = new AreaRef(cursorRow, currentArea.FirstColumn(), cursorColumn, currentArea.LastColumn());
						if (after == null)
						{
							row = cursorRow;
							column = found.FirstColumn();
							// Without 'after', atStart stays true only when the run begins at the
							// area's first row.
							if (cursorRow != currentArea.FirstRow())
							{
								atStart = false;
							}
							return hasCurrentArea = true;
						}
						if (found.Contains(row, column))
						{
							return hasCurrentArea = true;
						}
						// Accepts a run that jumps over 'after', for example when 'after' sits in
						// a hidden row. Example: the previous run ended at row 3, 'after' is at
						// row 5 and the next run starts at row 7. Since 3 < 5 and 7 > 5, the run
						// from row 7 is returned with row set to 7. During the wrap pass, any run
						// is accepted.
						if (wrapPassCompleted || (previous < row && cursorRow > row))
						{
							row = cursorRow;
							column = found.FirstColumn();
							atStart = false;
							return hasCurrentArea = true;
						}
					}
				}
			}

			/// <summary>
			/// Mirror of FindNext working backward. The run cursors start one row below the area,
			/// and the returned row is the run's last row (cursorColumn). atStart starts true only
			/// when 'after' is given. After Restart, the first area loaded is the last one.
			/// </summary>
			internal bool FindPrevious(ref AreaRef found, IRange after, ref int row, ref int column, ref bool atStart, SearchOrder order)
			{
				atStart = false;
				if (after != null)
				{
					row = after.Row;
					column = after.Column;
					atStart = true;
				}
				while (true)
				{
					if (!wrapsAround || cursorRow <= currentArea.FirstRow())
					{
						if (currentIndex != 0)
						{
							currentArea = range.GetArea(--currentIndex);
							if (after == null)
							{
								row = currentArea.LastRow();
								column = currentArea.LastColumn();
							}
							else if (!currentArea.Contains(row, column))
							{
								afterOutOfRange = true;
								continue;
							}
							if (!wrapsAround)
							{
								found = currentArea;
								return hasCurrentArea = true;
							}
							cursorRow = (cursorColumn = currentArea.LastRow() + 1);
						}
						else
						{
							if (!hasCurrentArea)
							{
								ThrowIfOutOfRange();
							}
							if (restartPending)
							{
								ResetState();
								restartPending = false;
								wrapPassCompleted = true;
								bool result = FindPrevious(ref found, after, ref row, ref column, ref atStart, order);
								restartPending = true;
								return result;
							}
							return false;
						}
					}
					while (true)
					{
						int previous = cursorRow;
						if (!ScanBackward(previous - 1, currentArea.FirstRow(), ref cursorRow, ref cursorColumn))
						{
							break;
						}
						found = new AreaRef(cursorRow, currentArea.FirstColumn(), cursorColumn, currentArea.LastColumn());
						if (after == null)
						{
							row = cursorColumn;
							column = found.LastColumn();
							return hasCurrentArea = true;
						}
						if (found.Contains(row, column))
						{
							return hasCurrentArea = true;
						}
						// Mirror of the forward skip test. Example: the previous run started at
						// row 9, 'after' is at row 6 and the found run ends at row 4. Since 9 > 6
						// and 4 < 6, the run is returned with row set to 4.
						if (wrapPassCompleted || (previous > row && cursorColumn < row))
						{
							row = cursorColumn;
							column = found.LastColumn();
							atStart = false;
							return hasCurrentArea = true;
						}
					}
				}
			}

			/// <summary>
			/// Backward counterpart of ScanForward. It searches from 'from' down to 'to' and
			/// returns the run's first and last rows through the refs.
			/// </summary>
			private bool ScanBackward(int from, int to, ref int first, ref int last)
			{
				return range.worksheet.PreviousVisibleRows(from, to, ref first, ref last, false);
			}

			/// <summary>
			/// Backward counterpart of TryNextArea. After Restart, the first call loads the last
			/// area. Unlike TryNextArea, it has no whole-range fallback, and a pending restart lets
			/// it wrap to the end once.
			/// </summary>
			internal bool TryPreviousArea(out AreaRef result)
			{
				do
				{
					if (!wrapsAround || cursorRow <= currentArea.FirstRow())
					{
						if (currentIndex != 0)
						{
							currentArea = range.GetArea(--currentIndex);
							if (!wrapsAround)
							{
								result = currentArea;
								return true;
							}
							cursorRow = (cursorColumn = currentArea.LastRow() + 1);
						}
						else
						{
							if (restartPending)
							{
								ResetState();
								restartPending = false;
								bool found = TryPreviousArea(out result);
								restartPending = true;
								return found;
							}
							result = default(AreaRef);
							return false;
						}
					}
				}
				while (!ScanBackward(cursorRow - 1, currentArea.FirstRow(), ref cursorRow, ref cursorColumn));
				result = new AreaRef(cursorRow, currentArea.FirstColumn(), cursorColumn, currentArea.LastColumn());
				return true;
			}
		}

		internal sealed partial class CellBlock
		{
			bool isBold;

			bool isBoldKnown;

			BordersView borders;

			FontProxy font;

			bool isItalic;

			bool isItalicKnown;

			bool isLoaded;

			bool isUnderlined;

			bool isStrikethrough;

			bool isShrink;

			bool isWrapText;

			HAlign horizontalAlign;

			bool horizontalAlignKnown;

			byte indentByte;

			bool indentKnown;

			Interior2 interior;

			bool isHidden;

			bool isHiddenKnown;

			long styleId;

			object styleObject;

			ColorInfo formatInfo;

			bool formatKnown;

			string numberFormatText;

			int indentLevel;

			bool indentLevelKnown;

			char prefixChar;

			bool prefixCharKnown;

			private readonly CellRange range;

			bool isMerged;

			bool isMergedKnown;

			InteriorInfo interiorInfo;

			bool interiorInfoKnown;

			VAlign verticalAlign;

			bool verticalAlignKnown;

			bool isWrapKnown;

			bool isWrapKnownFlag;

			/// <summary>
			/// Holds one cached, merged view of formatting across the range's cells. Each value
			/// comes with a flag that stays true only while every cell folded in agrees on that
			/// value.
			/// </summary>
			internal CellBlock(CellRange owner)
			{
				range = owner;
			}

			/// <summary>
			/// Each accessor in this group calls EnsureLoaded first, so the cache is checked
			/// against the worksheet's style stamp before any field is read.
			/// </summary>
			internal bool IsBold()
			{
				EnsureLoaded();
				return isBold;
			}

			internal bool IsItalic()
			{
				EnsureLoaded();
				return isBoldKnown;
			}

			internal IWorkbookSet WorkbookSet()
			{
				return range.GetEngine();
			}

			/// <summary>
			/// Created on first use and then reused, so every caller shares one borders view for
			/// this block.
			/// </summary>
			internal BordersView Borders2()
			{
				if (borders == null)
				{
					borders = new BordersView(range);
				}
				return borders;
			}

			internal IFont Font2()
			{
				if (font == null)
				{
					font = new FontProxy(range.worksheet.WorkbookImpl, this);
				}
				return font;
			}

			internal bool IsUnderlined()
			{
				EnsureLoaded();
				return isItalic;
			}

			internal bool IsStrikethrough()
			{
				EnsureLoaded();
				return isItalicKnown;
			}

			internal bool IsShrink()
			{
				EnsureLoaded();
				return isUnderlined;
			}

			internal bool IsWrapText()
			{
				EnsureLoaded();
				return isStrikethrough;
			}

			internal bool IsHidden()
			{
				EnsureLoaded();
				return isShrink;
			}

			internal bool IsLocked()
			{
				EnsureLoaded();
				return isWrapText;
			}

			internal HAlign HorizontalAlign()
			{
				EnsureLoaded();
				return horizontalAlign;
			}

			internal bool HasIndent()
			{
				EnsureLoaded();
				return horizontalAlignKnown;
			}

			internal int IndentLevelValue()
			{
				EnsureLoaded();
				return indentByte;
			}

			internal bool HasPrefix()
			{
				EnsureLoaded();
				return indentKnown;
			}

			internal IInterior Interior3()
			{
				if (interior == null)
				{
					interior = new Interior2(range.worksheet.WorkbookImpl, this);
				}
				return interior;
			}

			/// <summary>
			/// The cache counts as current only while the stored styleId equals the worksheet's
			/// StyleStamp.
			/// </summary>
			internal bool IsCurrentStyle()
			{
				return styleId == range.worksheet.StyleStamp();
			}

			internal bool IsFormatKnown()
			{
				EnsureLoaded();
				return isHidden;
			}

			internal bool IsNumberFormatKnown()
			{
				EnsureLoaded();
				return isHiddenKnown;
			}

			/// <summary>
			/// Builds the text only on first request after a load and caches it. LoadFrom sets it
			/// back to null when it takes a new format. The worksheet context's builder is cleared
			/// before writing because other code on the worksheet uses the same builder.
			/// </summary>
			internal string NumberFormat2()
			{
				EnsureLoaded();
				if (numberFormatText == null)
				{
					CellContext context = range.worksheet.Context;
					context.Builder.SetLength(0);
					formatInfo.WriteTo(ref context.Builder, false);
					numberFormatText = context.Builder.ToString();
				}
				return numberFormatText;
			}

			internal ColorInfo FormatInfoValue()
			{
				EnsureLoaded();
				return formatInfo;
			}

			internal bool IsFormatLoaded()
			{
				EnsureLoaded();
				return formatKnown;
			}

			internal int IndentLevelCount()
			{
				EnsureLoaded();
				return indentLevel;
			}

			internal bool HasIndentLevel()
			{
				EnsureLoaded();
				return indentLevelKnown;
			}

			internal char PrefixCharacter2()
			{
				EnsureLoaded();
				return prefixChar;
			}

			internal bool HasPrefixCharacter()
			{
				EnsureLoaded();
				return prefixCharKnown;
			}

			internal CellRange OwnerRange()
			{
				return range;
			}

			internal bool IsMerged()
			{
				EnsureLoaded();
				return isMerged;
			}

			internal bool IsMergedFlag()
			{
				EnsureLoaded();
				return isMergedKnown;
			}

			internal InteriorInfo InteriorInfoValue()
			{
				EnsureLoaded();
				return interiorInfo;
			}

			internal bool IsInteriorLoaded()
			{
				EnsureLoaded();
				return interiorInfoKnown;
			}

			internal VAlign VerticalAlign()
			{
				EnsureLoaded();
				return verticalAlign;
			}

			internal bool IsVerticalLoaded()
			{
				EnsureLoaded();
				return verticalAlignKnown;
			}

			internal bool IsWrapLoaded()
			{
				EnsureLoaded();
				return isWrapKnown;
			}

			internal bool IsWrapFlag()
			{
				EnsureLoaded();
				return isWrapKnownFlag;
			}

			/// <summary>
			/// Reloads the cache only when the style stamp has changed. Otherwise the cached values
			/// are used as they are.
			/// </summary>
			internal void EnsureLoaded()
			{
				if (!IsCurrentStyle())
				{
					Reload();
				}
			}

			/// <summary>
			/// Folds one cell editor into the cache. The editor's style key is set to styleObject,
			/// so each editor is folded in once per styleObject. The prefix is an apostrophe only
			/// for quote-prefixed cells of string kind. The first cell copies every value, sets
			/// every flag to true and creates the font and interior proxies if they are missing.
			/// Later cells only clear flags where they differ and pass their formats to the
			/// proxies.
			/// </summary>
			private void LoadFrom(CellEditor editor, global::CellBlock.CellKind kind)
			{
				if (editor.StyleKey() != styleObject)
				{
					editor.SetStyleKey(styleObject);
					Workbook2 workbook = range.worksheet.WorkbookImpl;
					char prefix = '\0';
					if (editor.HasQuotePrefix() && kind == global::CellBlock.CellKind.Strings)
					{
						prefix = '\'';
					}
					if (isLoaded)
					{
						if (isBold != editor.IsBold())
						{
							isBoldKnown = false;
						}
						if (isItalic != editor.IsItalic())
						{
							isItalicKnown = false;
						}
						if (horizontalAlign != editor.HorizontalAlignment())
						{
							horizontalAlignKnown = false;
						}
						if (indentByte != editor.Indent())
						{
							indentKnown = false;
						}
						if (isHidden != editor.IsHidden())
						{
							isHiddenKnown = false;
						}
						// Format info and interior info are compared by reference, so two distinct
						// objects with equal content still clear the flag.
						if (!object.ReferenceEquals(formatInfo, editor.GetFormatInfo()))
						{
							formatKnown = false;
						}
						if (indentLevel != editor.IndentLevel())
						{
							indentLevelKnown = false;
						}
						if (prefixChar != prefix)
						{
							prefixCharKnown = false;
						}
						if (isMerged != editor.IsMerged())
						{
							isMergedKnown = false;
						}
						if (!object.ReferenceEquals(interiorInfo, editor.GetInteriorInfo()))
						{
							interiorInfoKnown = false;
						}
						if (verticalAlign != editor.VerticalAlignment())
						{
							verticalAlignKnown = false;
						}
						if (isWrapKnown != editor.WrapText())
						{
							isWrapKnownFlag = false;
						}
						// This branch uses font and interior without null checks. It relies on
						// both having been created on the first pass, which set isLoaded.
						font.CacheFormat(editor.FontInfo());
						interior.CacheFormat(editor);
					}
					else
					{
						isBold = editor.IsBold();
						isBoldKnown = true;
						isItalic = editor.IsItalic();
						isItalicKnown = true;
						horizontalAlign = editor.HorizontalAlignment();
						horizontalAlignKnown = true;
						indentByte = (byte)editor.Indent();
						indentKnown = true;
						isHidden = editor.IsHidden();
						isHiddenKnown = true;
						formatInfo = editor.GetFormatInfo();
						numberFormatText = null;
						formatKnown = true;
						indentLevel = editor.IndentLevel();
						indentLevelKnown = true;
						prefixChar = prefix;
						prefixCharKnown = true;
						isMerged = editor.IsMerged();
						isMergedKnown = true;
						interiorInfo = editor.GetInteriorInfo();
						interiorInfoKnown = true;
						verticalAlign = editor.VerticalAlignment();
						verticalAlignKnown = true;
						isWrapKnown = editor.WrapText();
						isWrapKnownFlag = true;
						if (font == null)
						{
							font = new FontProxy(workbook, this);
						}
						font.LoadFormat(editor.FontInfo());
						if (interior == null)
						{
							interior = new Interior2(workbook, this);
						}
						interior.LoadFormat(editor);
						isLoaded = true;
					}
				}
			}
		}
	}
}
