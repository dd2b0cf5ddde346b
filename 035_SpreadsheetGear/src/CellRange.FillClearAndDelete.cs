/*
 * Implements fill, paste, autofilter, autofit, clear and delete on a worksheet cell range by
 * calling worksheet-level primitives for each area and then reporting the kind of change through
 * NotifyChanged. Most public entry points first call CheckAccess, and those that need one
 * rectangle also call RequireSingleArea. The four Fill methods build a one-row or one-column
 * source strip and pass source and destination to FillBlock, which copies inside the worksheet's
 * editScope. PasteRange checks every destination before it writes any of them. Deletion checks
 * editability for each block, removes an intersecting autofilter, and only then deletes.
 */
using System;
using System.Collections.Generic;
using SpreadsheetGear;

internal partial class Worksheet2
{
	internal partial class CellRange
	{
		/// <summary>
		/// Runs every check before PrepareEdit and PrepareFillArea over the area's bounds. The
		/// filler starts as a default value and is set up through Initialize, with its direction
		/// taken from fillDown. The area's columns are then refreshed and the change is reported as
		/// a value change.
		/// </summary>
		public void DataSeries(bool fillDown, DataSeriesType type, DataSeriesDate date, double step, double stop, bool trend)
		{
			CheckAccess();
			RequireSingleArea();
			ThrowIfAutoFiltered();
			PrepareEdit(true, false, false, true);
			worksheet.PrepareFillArea(area.FirstRow(), area.FirstColumn(), area.LastRow(), area.LastColumn());
			AutoFiller filler = default(AutoFiller);
			filler.Initialize(worksheet, area, fillDown ? AutoFiller.FillDirection.Down : AutoFiller.FillDirection.Right, type, date, step, stop, trend);
			worksheet.RefreshColumns(area.FirstColumn(), area.LastColumn(), false);
			NotifyChanged(CalcFlags.Values);
		}

		/// <summary>
		/// Copies the range's top row into the rows below it. For a one-row range, the row above
		/// becomes the source: rows 5..5 become 4..5, so row 4 is copied into row 5. A one-row
		/// range at row 0 stays 0..0 and nothing is copied.
		/// </summary>
		public void FillDown()
		{
			CheckAccess();
			RequireSingleArea();
			int firstRow = area.FirstRow();
			int lastRow = area.LastRow();
			if (firstRow == lastRow && firstRow > 0)
			{
				firstRow--;
			}
			if (firstRow < lastRow)
			{
				// The source is the first row across the area's columns, and the destination is
				// every row under it. Passing vertical as true keeps that same source strip for
				// every destination span in FillBlock.
				FillBlock(firstRow, area.FirstColumn(), firstRow, area.LastColumn(), firstRow + 1, area.FirstColumn(), lastRow, area.LastColumn(), true);
			}
		}

		/// <summary>
		/// Mirror of FillDown along columns, with the last column as the source. A one-column range
		/// borrows the column to its right unless it is already column 16383: column 3 alone
		/// becomes 3..4, and column 4 is copied into column 3.
		/// </summary>
		public void FillLeft()
		{
			CheckAccess();
			RequireSingleArea();
			int firstColumn = area.FirstColumn();
			int lastColumn = area.LastColumn();
			if (firstColumn == lastColumn && lastColumn < 16383)
			{
				lastColumn++;
			}
			if (firstColumn < lastColumn)
			{
				// Passing vertical as false makes FillBlock take source rows from each destination
				// row span when the sheet has merged cells.
				FillBlock(area.FirstRow(), lastColumn, area.LastRow(), lastColumn, area.FirstRow(), firstColumn, area.LastRow(), lastColumn - 1, false);
			}
		}

		/// <summary>
		/// A one-column range takes the column to its left as the source: column 7 alone becomes
		/// 6..7. At column 0 nothing is copied.
		/// </summary>
		public void FillRight()
		{
			CheckAccess();
			RequireSingleArea();
			int firstColumn = area.FirstColumn();
			int lastColumn = area.LastColumn();
			if (firstColumn == lastColumn && firstColumn > 0)
			{
				firstColumn--;
			}
			if (firstColumn < lastColumn)
			{
				FillBlock(area.FirstRow(), firstColumn, area.LastRow(), firstColumn, area.FirstRow(), firstColumn + 1, area.LastRow(), lastColumn, false);
			}
		}

		/// <summary>
		/// A one-row range borrows the row below unless it is already row 1048575. The last row is
		/// then copied up over the rows above it.
		/// </summary>
		public void FillUp()
		{
			CheckAccess();
			RequireSingleArea();
			int firstRow = area.FirstRow();
			int lastRow = area.LastRow();
			if (firstRow == lastRow && lastRow < 1048575)
			{
				lastRow++;
			}
			if (firstRow < lastRow)
			{
				FillBlock(lastRow, area.FirstColumn(), lastRow, area.LastColumn(), firstRow, area.FirstColumn(), lastRow - 1, area.LastColumn(), true);
			}
		}

		/// <summary>
		/// Acts as a toggle. If the sheet already has a filter object in changeTracker, that filter
		/// is removed and no new one is created. Otherwise a filter is created on the single area,
		/// and the method throws if the worksheet still has none afterwards.
		/// </summary>
		public void AutoFilter()
		{
			CheckAccess();
			if (worksheet.changeTracker != null)
			{
				worksheet.RemoveAutoFilter(true);
				return;
			}
			RequireSingleArea();
			worksheet.CreateAutoFilter(area);
			if (worksheet.changeTracker != null)
			{
				worksheet.changeTracker.Refresh();
				return;
			}
			throw new InvalidOperationException("Unable to apply an autofilter to the specified range.");
		}

		/// <summary>
		/// Applies criteria for one field over the area. It then refreshes the filter object so it
		/// reflects the new criteria.
		/// </summary>
		public void AutoFilter(int field, object criteria1, AutoFilterOperator op, object criteria2, bool visibleDropDown)
		{
			CheckAccess();
			RequireSingleArea();
			worksheet.ApplyAutoFilter(area, field, criteria1, op, criteria2, visibleDropDown);
			worksheet.changeTracker.Refresh();
		}

		/// <summary>
		/// Returns the row where AutoFit's fast path must stop for a column. When the filter header
		/// row lies inside firstRow..lastRow, the search is cut short just before it, or stops at
		/// once if the header is firstRow. Example: with rows 2..20 and header 10, FindNextMergeRow
		/// searches 2..9. With header 2, the result is 2.
		/// </summary>
		private int ClampRowToFilter(int firstRow, int lastRow, int column)
		{
			if (worksheet.changeTracker != null && worksheet.changeTracker.GetHeaderRow() >= firstRow && worksheet.changeTracker.GetHeaderRow() <= lastRow)
			{
				if (worksheet.changeTracker.GetHeaderRow() == firstRow)
				{
					return firstRow;
				}
				lastRow = worksheet.changeTracker.GetHeaderRow() - 1;
			}
			return worksheet.mergeAreas.FindNextMergeRow(firstRow, lastRow, column);
		}

		/// <summary>
		/// Fits column widths when IsRowRange is true and clears per-row flags when IsColumnRange
		/// is true, repeating this for each area. BeginMeasure is paired with EndMeasure after the
		/// area loop. Layout is updated once at the end rather than per area.
		/// </summary>
		public void AutoFit()
		{
			CheckAccess();
			worksheet.FlushPendingEdits();
			ValidateRange();
			CheckFormatEdit(IsColumnRange(), IsRowRange(), false);
			EvalContext.CalcState calcState = worksheet.workbook.workbookSet.AcquireCalcState();
			calcState.Engine.BeginMeasure();
			Calc.IResultSink resultSink = calcState.Engine.GetResultSink();
			ChangeLog measurer = GetChangeLog();
			measurer.Begin();
			AreaRef current = area;
			int areaIndex = 0;
			float width, height;
			// The padding is GetPadding divided by 36. For example, 72 gives 2.0. It is added to
			// every fitted width and subtracted from the cap on wrapped text.
			float padding = (float)(measurer.GetPadding() * 0.027777777777777776);
			bool rowsChanged = false;
			// The first pass uses the area field. Later passes read GetAreas()[areaIndex] and stop
			// after AreaCount passes.
			while (true)
			{
				bool hasMerges = worksheet.HasMergedAreas(current.FirstRow(), current.FirstColumn(), current.LastRow(), current.LastColumn());
				if (IsRowRange())
				{
					// Narrows the local copy of the area to the used area. If both paths run, the
					// row-flag path below also sees the trimmed bounds.
					worksheet.TrimToUsedArea(ref current, RuleComparer.CellFlags.Flag2 | RuleComparer.CellFlags.Flag4 | RuleComparer.CellFlags.Flag16 | RuleComparer.CellFlags.Flag64);
					// This mask and value are passed unchanged to SetFlags for each column whose
					// width is set.
					int flagMask = -105;
					int flagValue = 96;
					for (int column = current.FirstColumn(); column <= current.LastColumn(); column++)
					{
						float maxWidth = 0f;
						global::CellBlock block = worksheet.GetColumnBlock(column);
						// Rows past the column block's stored length are never scanned. Example:
						// with block length 50 and a range ending at 1048575, lastRow becomes 49.
						int lastRow = Math.Min(current.LastRow(), block.Length() - 1);
						global::CellBlock.Cursor cursor = default(global::CellBlock.Cursor);
						int row = current.FirstRow();
						// Rows before nextBoundary may take the cheaper measuring branch. At the
						// boundary, the conditional-display branch runs and computes the next
						// boundary.
						int nextBoundary = ClampRowToFilter(current.FirstRow(), lastRow, column);
						while (row <= lastRow)
						{
							CellEditor format;
							// FindNextRowSpan writes the start of the next span into row. The
							// continue then skips row++, so scanning resumes exactly there. If no
							// span is found, the column's scan ends.
							if (worksheet.IsRowHidden(row))
							{
								int spanEnd = 0;
								if (worksheet.FindNextRowSpan(row + 1, lastRow, ref row, ref spanEnd, true))
								{
									continue;
								}
								break;
							}
							format = worksheet.GetCellEditor(row, column);
							// Merged cells and CenterAcrossSelection cells add nothing to the
							// column's maximum.
							if (!hasMerges || !worksheet.IsMergedCell(row, column))
							{
								if (format.GetHorizontalAlignment() != HAlign.CenterAcrossSelection)
								{
									cursor.MoveTo(block, row);
									// Wrapped text is measured with the conditional font. At an
									// orientation of plus or minus 90, a text height from the
									// row's stored height is passed to the measurer.
									if (format.IsWrapText() && cursor.Kind != global::CellBlock.CellKind.Codes && block.GetValueKind(ref cursor) == CellValueKind.Error2)
									{
										int orientation = format.GetOrientation();
										bool vertical = Math.Abs(orientation) == 90;
										int textHeight = vertical ? measurer.GetTextHeight(worksheet.cellComments.GetHeight(row)) : 0;
										ColorInfo font = format.GetFontInfo();
										bool fontChanged = false;
										worksheet.ApplyConditionalFont(row, column, ref font, ref fontChanged);
										measurer.Measure(block, ref cursor, format, font, resultSink, textHeight, out width, out height, true);
										// Horizontal wrapped text can never widen the column.
										// Example: with a 100-pixel column, padding 2 and a
										// measured 150, width becomes 98.
										if (!vertical && orientation != 255)
										{
											width = Math.Min(measurer.ToPixels((float)worksheet.cellContents.GetWidth(column)) - padding, width);
										}
									}
									else if (row < nextBoundary)
									{
										// A Codes run is skipped in one step by jumping row to
										// GetRunEnd without incrementing it. If the jump goes past
										// nextBoundary, row is pulled back to the boundary so that
										// row still gets the full branch.
										if (cursor.Kind == global::CellBlock.CellKind.Codes)
										{
											row = block.GetRunEnd(ref cursor);
											if (row <= nextBoundary)
											{
												continue;
											}
											row = nextBoundary;
											continue;
										}
										measurer.Measure(block, ref cursor, format, format.GetFontInfo(), resultSink, 0, out width, out height, true);
									}
									else
									{
										BarGeometry bar = BarGeometry.Empty;
										CellIconInfo icon = CellIconInfo.Empty;
										bool visible = true;
										bool conditionFontChanged = false;
										worksheet.GetConditionalDisplay(row, column, ref bar, ref icon, ref visible, ref conditionFontChanged);
										width = 0f;
										if (visible)
										{
											ColorInfo conditionFont = format.GetFontInfo();
											worksheet.ApplyConditionalFont(row, column, ref conditionFont, ref conditionFontChanged);
											measurer.Measure(block, ref cursor, format, conditionFont, resultSink, 0, out width, out height, true);
											Worksheet2.AutoFilter filter = worksheet.changeTracker;
											if (filter != null && filter.HasButtonAt(row, column))
											{
												width += worksheet.GetFilterButtonWidth(measurer, row, column, true);
											}
											if (icon.HasIcon())
											{
												width += worksheet.GetIconWidth(measurer, format.GetFont().GetSize());
											}
										}
										// Recomputes the boundary from the next row so that
										// another stretch can use the fast branch.
										nextBoundary = ClampRowToFilter(row + 1, lastRow, column);
									}
									if (width > maxWidth)
									{
										maxWidth = width;
									}
								}
							}
							row++;
						}
						// A column where nothing was measured keeps its width and flags. Otherwise
						// the pixel maximum plus padding is converted to width units and capped at
						// 65280.
						if (maxWidth != 0f)
						{
							int newWidth = measurer.ToWidthUnits((double)(maxWidth + padding));
							worksheet.cellContents.SetWidth(column, Math.Min(newWidth, 65280));
							worksheet.cellFlags.SetFlags(column, column, flagMask, flagValue);
						}
					}
					worksheet.InvalidateLayout();
				}
				// Walks the row runs of cellFormats from the area's first row. For any run
				// carrying a bit of 296, it clears exactly those bits, since -297 is the
				// complement of 296.
				if (IsColumnRange())
				{
					int row = current.FirstRow();
					int clearMask = -297;
					do
					{
						int runStart, runEnd, runFlags;
						worksheet.cellFormats.GetRowRun(row, out runStart, out runEnd, out runFlags);
						if (((ushort)runFlags & 296) != 0)
						{
							// A run with bit 8 set marks rowsChanged, and UpdateRowLayout then
							// runs after the loop when IsRowRange is false.
							if (((ushort)runFlags & 8) != 0)
							{
								rowsChanged = true;
							}
							// Clips the run so rows past the range keep their flags. Example: with
							// run 10..40 and a range ending at 25, only 10..25 is rewritten, and
							// the loop ends at row 26.
							if (runEnd > current.LastRow())
							{
								runEnd = current.LastRow();
							}
							worksheet.cellFormats.SetRowRun(row, runEnd, runFlags & clearMask);
						}
						row = runEnd + 1;
					} while (row <= current.LastRow());
					// For an entire column, the default flags are cleared of the same bits as
					// well.
					if (current.IsEntireColumn())
					{
						worksheet.cellFormats.SetDefaultFlags(worksheet.cellFormats.GetDefaultFlags() & clearMask);
					}
					worksheet.cellComments.InvalidateRows(current.FirstRow(), current.LastRow());
					worksheet.rowHeightsDirty = true;
				}
				if (++areaIndex == AreaCount())
				{
					break;
				}
				current = GetAreas()[areaIndex];
			}
			calcState.Engine.EndMeasure();
			// When IsRowRange is true, only the column layout is updated, even if rowsChanged was
			// set.
			if (IsRowRange())
			{
				worksheet.UpdateColumnLayout();
			}
			else if (rowsChanged)
			{
				worksheet.UpdateRowLayout();
			}
			NotifyChanged(CalcFlags.Layout);
		}

		/// <summary>
		/// Refreshes each area once. The first comes from the area field and the rest from
		/// GetAreaAt. The body always runs for index 0 before the count is compared.
		/// </summary>
		internal void RefreshAreas()
		{
			int index = 0;
			AreaRef current = area;
			while (true)
			{
				worksheet.RefreshArea(current.FirstRow(), current.FirstColumn(), current.LastRow(), current.LastColumn());
				if (++index == AreaCount())
				{
					break;
				}
				current = GetAreaAt(index);
			}
		}

		/// <summary>
		/// For each area, clears values, cell formats, conditional formats, hyperlinks and
		/// comments. Whole-row and whole-column format handling is chosen from the range type or
		/// the area's own extent. After the change is reported, any autofilter is told about the
		/// cleared range.
		/// </summary>
		public void Clear()
		{
			CheckAccess();
			PrepareEdit(true, false, true, true);
			AreaEnumerator areas = new AreaEnumerator(this);
			AreaRef current;
			while (areas.TryNextArea(out current))
			{
				worksheet.ClearCellValues(current.FirstRow(), current.FirstColumn(), current.LastRow(), current.LastColumn(), true);
				worksheet.ClearCellFormats(current.FirstRow(), current.FirstColumn(), current.LastRow(), current.LastColumn(), IsColumnRange() || current.IsEntireRow(), IsRowRange() || current.IsEntireColumn(), true, false, true);
				worksheet.ClearConditionalFormats(current.FirstRow(), current.FirstColumn(), current.LastRow(), current.LastColumn());
				worksheet.ClearHyperlinks(current.FirstRow(), current.FirstColumn(), current.LastRow(), current.LastColumn());
				worksheet.ClearComments(current.FirstRow(), current.FirstColumn(), current.LastRow(), current.LastColumn());
			}
			NotifyChanged(CalcFlags.Values);
			RefreshAutoFilter();
		}

		/// <summary>
		/// Does nothing when the sheet has no filter. Otherwise it passes this range to the
		/// filter's OnRangeCleared.
		/// </summary>
		private void RefreshAutoFilter()
		{
			Worksheet2 sheet = worksheet;
			if (sheet.changeTracker != null)
			{
				sheet.changeTracker.OnRangeCleared(this);
			}
		}

		/// <summary>
		/// Removes only comments, area by area. No PrepareEdit or NotifyChanged call is made here.
		/// </summary>
		public void ClearComments()
		{
			CheckAccess();
			AreaEnumerator areas = new AreaEnumerator(this);
			AreaRef current;
			while (areas.TryNextArea(out current))
			{
				worksheet.ClearComments(current.FirstRow(), current.FirstColumn(), current.LastRow(), current.LastColumn());
			}
		}

		/// <summary>
		/// Outline bounds default to the whole sheet. Rows are narrowed to the range for
		/// IsColumnRange or IsEntireRows, and columns for IsRowRange or IsEntireColumns. If neither
		/// applies, row and column outline levels are both cleared across the entire sheet, for
		/// example for A1:C3.
		/// </summary>
		public void ClearOutline()
		{
			CheckAccess();
			RequireSingleArea();
			int firstRow = 0;
			int lastRow = 1048575;
			int firstColumn = 0;
			int lastColumn = 16383;
			bool rows = IsColumnRange() | IsEntireRows;
			if (rows)
			{
				firstRow = area.FirstRow();
				lastRow = area.LastRow();
			}
			bool columns = IsRowRange() | IsEntireColumns;
			if (columns)
			{
				firstColumn = area.FirstColumn();
				lastColumn = area.LastColumn();
			}
			if (rows || !columns)
			{
				// Row outline levels live in the cellFormats table and column levels in the
				// cellFlags table. Each is cleared with its own summary position, and its dirty
				// flag is then reset.
				worksheet.ClearOutlineLevels(ref worksheet.cellFormats, firstRow, lastRow, worksheet.displayOptions.SummaryRowBelow);
				worksheet.displayOptions.SetRowDirty(false);
			}
			if (columns || !rows)
			{
				worksheet.ClearOutlineLevels(ref worksheet.cellFlags, firstColumn, lastColumn, worksheet.displayOptions.SummaryColumnRight);
				worksheet.displayOptions.SetColumnDirty(false);
			}
			worksheet.NotifyComponent(ComponentAction.Outline);
		}

		/// <summary>
		/// Both outputs start false and stay false when the sheet has no drawing shapes. The
		/// do-while visits area 0 before checking AreaCount, and the visibility checks accumulate
		/// across every area.
		/// </summary>
		internal void GetShapeFlags(out bool hasVisible, out bool hasHidden)
		{
			hasVisible = hasHidden = false;
			DrawingShapes.ShapeImpl.ShapeList2 shapes = worksheet.drawingShapes;
			if (shapes != null)
			{
				int index = 0;
				do
				{
					AreaRef current = GetAreaAt(index);
					shapes.CheckCommentVisibility(current.FirstRow(), current.FirstColumn(), current.LastRow(), current.LastColumn(), ref hasVisible, ref hasHidden);
					index++;
				} while (index < AreaCount());
			}
		}

		/// <summary>
		/// Applies the same comment visibility to the shapes in every area, beginning with area 0.
		/// It does nothing when there are no drawing shapes.
		/// </summary>
		internal void ApplyShapeVisibility(bool visible)
		{
			DrawingShapes.ShapeImpl.ShapeList2 shapes = worksheet.drawingShapes;
			if (shapes != null)
			{
				int index = 0;
				do
				{
					AreaRef current = GetAreaAt(index);
					shapes.SetCommentVisibility(current.FirstRow(), current.FirstColumn(), current.LastRow(), current.LastColumn(), visible);
					index++;
				} while (index < AreaCount());
			}
		}

		/// <summary>
		/// Clears values only. The change notification and autofilter refresh are done here,
		/// because ClearValues does neither.
		/// </summary>
		public void ClearContents()
		{
			CheckAccess();
			ClearValues();
			NotifyChanged(CalcFlags.Values);
			RefreshAutoFilter();
		}

		/// <summary>
		/// Shared value-clearing step with no access check and no notification, so callers must do
		/// both.
		/// </summary>
		internal void ClearValues()
		{
			PrepareEdit(true, false, true, true);
			AreaEnumerator areas = new AreaEnumerator(this);
			AreaRef current;
			while (areas.TryNextArea(out current))
			{
				worksheet.ClearCellValues(current.FirstRow(), current.FirstColumn(), current.LastRow(), current.LastColumn(), true);
			}
		}

		/// <summary>
		/// Uses PrepareEdit flags different from Clear. For each area it removes conditional
		/// formats before cell formats, then reports a format change.
		/// </summary>
		public void ClearFormats()
		{
			CheckAccess();
			PrepareEdit(false, false, false, true);
			AreaEnumerator areas = new AreaEnumerator(this);
			AreaRef current;
			while (areas.TryNextArea(out current))
			{
				worksheet.ClearConditionalFormats(current.FirstRow(), current.FirstColumn(), current.LastRow(), current.LastColumn());
				worksheet.ClearCellFormats(current.FirstRow(), current.FirstColumn(), current.LastRow(), current.LastColumn(), IsColumnRange() || current.IsEntireRow(), IsRowRange() || current.IsEntireColumn(), true, false, true);
			}
			NotifyChanged(CalcFlags.Formats);
			RefreshAutoFilter();
		}

		/// <summary>
		/// The destination must be a CellRange, because the cast throws for any other IRange. When
		/// the source sheet has formulas, the source area is calculated first. editScope is exited
		/// in the finally block even if a copy throws, and the change flags gathered from every
		/// copy are reported on the target.
		/// </summary>
		public void Copy(IRange destination)
		{
			CheckAccess();
			RequireSingleArea();
			CellRange target = (CellRange)destination;
			CopyFlags flags = target.PrepareEdit(true, false, true, true);
			if (worksheet.hasFormulas)
			{
				ApplyRangeFlag(true);
			}
			CalcFlags calcFlags = CalcFlags.Values;
			worksheet.editScope.Enter();
			try
			{
				for (int count = target.AreaCount(), index = 0; index < count; index++)
				{
					AreaRef destArea = target.GetAreaAt(index);
					// For a single-cell source when MergedCells is set, two copies run. The first
					// targets only the destination's top-left cell, and the second covers the
					// whole destination area with different options.
					if ((flags & CopyFlags.MergedCells) != 0 && IsSingleCell())
					{
						target.worksheet.CopyRangeFrom(worksheet, area.FirstRow(), area.FirstColumn(), area.LastRow(), area.LastColumn(), destArea.FirstRow(), destArea.FirstColumn(), destArea.FirstRow(), destArea.FirstColumn(), false, false, false, true, true, false, false, PasteOperation.None, false, ref calcFlags, false, false, true, false, false);
						target.worksheet.CopyRangeFrom(worksheet, area.FirstRow(), area.FirstColumn(), area.LastRow(), area.LastColumn(), destArea.FirstRow(), destArea.FirstColumn(), destArea.LastRow(), destArea.LastColumn(), true, false, false, false, false, false, false, PasteOperation.None, false, ref calcFlags, false, false, false, true, false);
					}
					else
					{
						bool skip;
						// ResolveDestination may reshape destArea, ask for it to be skipped, or
						// ask for it to be merged after the copy.
						bool merge = ResolveDestination(ref destArea, false, out skip);
						if (!skip)
						{
							target.worksheet.CopyRangeFrom(worksheet, area.FirstRow(), area.FirstColumn(), area.LastRow(), area.LastColumn(), destArea.FirstRow(), destArea.FirstColumn(), destArea.LastRow(), destArea.LastColumn(), true, false, false, true, true, false, false, PasteOperation.None, false, ref calcFlags, false, true, true, false, false);
							if (merge)
							{
								target.worksheet.MergeArea(ref destArea, false);
							}
						}
					}
				}
			}
			finally
			{
				worksheet.editScope.Exit();
			}
			target.NotifyChanged(calcFlags);
		}

		/// <summary>
		/// Options overload that delegates to PasteRange with no formula source.
		/// </summary>
		public void Copy(IRange destination, PasteType pasteType, PasteOperation pasteOperation, bool skipBlanks, bool transpose)
		{
			CheckAccess();
			PasteRange(destination, pasteType, pasteOperation, skipBlanks, transpose, null);
		}

		/// <summary>
		/// Calculates this range's first area, passing the flag through to CalculateRange.
		/// </summary>
		private void ApplyRangeFlag(bool recalculate)
		{
			worksheet.CalculateRange(recalculate, area.FirstRow(), area.FirstColumn(), area.LastRow(), area.LastColumn());
		}

		/// <summary>
		/// Paste types that bring formulas calculate the source only when the sheet has formulas
		/// and calculation is Automatic. Value paste types calculate whenever the calculation
		/// setting is non-zero. The outer loop runs twice: the first pass checks every destination
		/// with CheckEditable, and the second copies. This way every target is checked before any
		/// is written.
		/// </summary>
		internal void PasteRange(IRange destination, PasteType pasteType, PasteOperation pasteOperation, bool skipBlanks, bool transpose, CellRange formulaSource)
		{
			RequireSingleArea();
			CellRange target = (CellRange)destination;
			PrepareEdit(false, false, true, false);
			bool hasSource = formulaSource != null;
			switch (pasteType)
			{
			case PasteType.All:
			case PasteType.AllExceptBorders:
			case PasteType.Formulas:
			case PasteType.FormulasAndNumberFormats:
				if (worksheet.hasFormulas && GetEngine().GetCalculation() == Calculation.Automatic)
				{
					ApplyRangeFlag(true);
				}
				break;
			case PasteType.Values:
			case PasteType.ValuesAndNumberFormats:
				if ((short)GetEngine().GetCalculation() != 0)
				{
					ApplyRangeFlag(false);
				}
				break;
			}
			CalcFlags calcFlags = CalcFlags.Values;
			worksheet.editScope.Enter();
			try
			{
				bool validating = true;
				while (true)
				{
					for (int count = target.AreaCount(), index = 0; index < count; index++)
					{
						AreaRef destArea = target.GetAreaAt(index);
						bool skip;
						bool merge = ResolveDestination(ref destArea, transpose, out skip);
						if (!skip)
						{
							if (validating)
							{
								target.GetWorksheet2().CheckEditable(true, (int)pasteOperation != 0, true, true, destArea.FirstRow(), destArea.FirstColumn(), destArea.LastRow(), destArea.LastColumn());
							}
							else
							{
								switch (pasteType)
								{
								case PasteType.All:
								case PasteType.AllExceptBorders:
									target.worksheet.CopyRangeFrom(worksheet, area.FirstRow(), area.FirstColumn(), area.LastRow(), area.LastColumn(), destArea.FirstRow(), destArea.FirstColumn(), destArea.LastRow(), destArea.LastColumn(), true, false, pasteType == PasteType.AllExceptBorders, true, true, skipBlanks, transpose, pasteOperation, false, ref calcFlags, hasSource, true, true, false, false);
									break;
								case PasteType.ColumnWidths:
									target.worksheet.CopyFormats(worksheet, area.FirstColumn(), area.LastColumn(), destArea.FirstColumn(), destArea.LastColumn());
									// Copies only column formats across the columns and replaces
									// the accumulated flags with Layout.
									calcFlags = CalcFlags.Layout;
									break;
								case PasteType.Comments:
									target.worksheet.CopyRangeFrom(worksheet, area.FirstRow(), area.FirstColumn(), area.LastRow(), area.LastColumn(), destArea.FirstRow(), destArea.FirstColumn(), destArea.LastRow(), destArea.LastColumn(), false, false, false, false, false, skipBlanks, transpose, pasteOperation, false, ref calcFlags, hasSource, false, true, false, false);
									break;
								case PasteType.Formats:
									target.worksheet.CopyRangeFrom(worksheet, area.FirstRow(), area.FirstColumn(), area.LastRow(), area.LastColumn(), destArea.FirstRow(), destArea.FirstColumn(), destArea.LastRow(), destArea.LastColumn(), true, false, false, false, false, skipBlanks, transpose, PasteOperation.None, false, ref calcFlags, hasSource, false, false, false, false);
									break;
								case PasteType.Formulas:
									target.worksheet.CopyRangeFrom(worksheet, area.FirstRow(), area.FirstColumn(), area.LastRow(), area.LastColumn(), destArea.FirstRow(), destArea.FirstColumn(), destArea.LastRow(), destArea.LastColumn(), false, false, false, true, true, skipBlanks, transpose, pasteOperation, false, ref calcFlags, hasSource, false, false, false, false);
									break;
								case PasteType.FormulasAndNumberFormats:
									target.worksheet.CopyRangeFrom(worksheet, area.FirstRow(), area.FirstColumn(), area.LastRow(), area.LastColumn(), destArea.FirstRow(), destArea.FirstColumn(), destArea.LastRow(), destArea.LastColumn(), false, true, false, true, true, skipBlanks, transpose, pasteOperation, false, ref calcFlags, hasSource, false, false, false, false);
									break;
								case PasteType.Validation:
									target.worksheet.CopyRangeFrom(worksheet, area.FirstRow(), area.FirstColumn(), area.LastRow(), area.LastColumn(), destArea.FirstRow(), destArea.FirstColumn(), destArea.LastRow(), destArea.LastColumn(), false, false, false, false, false, skipBlanks, transpose, pasteOperation, false, ref calcFlags, hasSource, true, false, false, false);
									break;
								case PasteType.Values:
									target.worksheet.CopyRangeFrom(worksheet, area.FirstRow(), area.FirstColumn(), area.LastRow(), area.LastColumn(), destArea.FirstRow(), destArea.FirstColumn(), destArea.LastRow(), destArea.LastColumn(), false, false, false, false, true, skipBlanks, transpose, pasteOperation, false, ref calcFlags, hasSource, false, false, false, false);
									break;
								case PasteType.ValuesAndNumberFormats:
									target.worksheet.CopyRangeFrom(worksheet, area.FirstRow(), area.FirstColumn(), area.LastRow(), area.LastColumn(), destArea.FirstRow(), destArea.FirstColumn(), destArea.LastRow(), destArea.LastColumn(), false, true, false, false, true, skipBlanks, transpose, pasteOperation, false, ref calcFlags, hasSource, false, false, false, false);
									break;
								}
								if (merge)
								{
									target.worksheet.MergeArea(ref destArea, false);
								}
							}
						}
					}
					if (!validating)
					{
						break;
					}
					validating = false;
				}
			}
			finally
			{
				worksheet.editScope.Exit();
			}
			// After the copy, formulas are taken from formulaSource only when it shares the
			// target's calculation engine, compared by reference.
			if (formulaSource != null && ReferenceEquals(target.GetEngine(), formulaSource.GetEngine()))
			{
				target.CopyFormulas(formulaSource);
			}
			target.NotifyChanged(calcFlags);
		}

		/// <summary>
		/// The source is checked first, then the destination with a different fourth option.
		/// Without merged cells, one CopyRangeFrom does the whole fill. Otherwise hasMergedCells is
		/// cleared for the duration and restored in the inner finally. The destination rows are
		/// then copied span by span.
		/// </summary>
		internal void FillBlock(int sourceFirstRow, int sourceFirstColumn, int sourceLastRow, int sourceLastColumn, int destFirstRow, int destFirstColumn, int destLastRow, int destLastColumn, bool vertical)
		{
			RequireSingleArea();
			worksheet.CheckEditable(true, false, true, false, sourceFirstRow, sourceFirstColumn, sourceLastRow, sourceLastColumn);
			worksheet.CheckEditable(true, false, true, true, destFirstRow, destFirstColumn, destLastRow, destLastColumn);
			CalcFlags calcFlags = CalcFlags.Values;
			worksheet.editScope.Enter();
			try
			{
				if (!worksheet.hasMergedCells)
				{
					worksheet.CopyRangeFrom(worksheet, sourceFirstRow, sourceFirstColumn, sourceLastRow, sourceLastColumn, destFirstRow, destFirstColumn, destLastRow, destLastColumn, true, false, false, true, true, false, false, PasteOperation.None, false, ref calcFlags, false, true, false, false, false);
				}
				else
				{
					worksheet.hasMergedCells = false;
					try
					{
						int spanStart = 0;
						// Starting one row above the destination makes the first FindNextRowSpan
						// search begin at destFirstRow.
						int spanEnd = destFirstRow - 1;
						while (spanEnd < destLastRow)
						{
							if (!worksheet.FindNextRowSpan(spanEnd + 1, destLastRow, ref spanStart, ref spanEnd, false))
							{
								break;
							}
							// Horizontal fills copy each span from its own rows. Example: if spans
							// 2..4 and 6..9 are found, the source rows become 2..4 and then 6..9.
							// Vertical fills reuse the single source strip.
							if (!vertical)
							{
								sourceFirstRow = spanStart;
								sourceLastRow = spanEnd;
							}
							worksheet.CopyRangeFrom(worksheet, sourceFirstRow, sourceFirstColumn, sourceLastRow, sourceLastColumn, spanStart, destFirstColumn, spanEnd, destLastColumn, true, false, false, true, true, false, false, PasteOperation.None, false, ref calcFlags, false, true, false, false, false);
						}
					}
					finally
					{
						worksheet.hasMergedCells = true;
					}
				}
			}
			finally
			{
				worksheet.editScope.Exit();
			}
			NotifyChanged(calcFlags);
		}

		/// <summary>
		/// Alias for FillDown.
		/// </summary>
		public void CopyDown()
		{
			FillDown();
		}

		/// <summary>
		/// Alias for FillRight.
		/// </summary>
		public void CopyRight()
		{
			FillRight();
		}

		/// <summary>
		/// An entire row is checked first, so a whole-sheet range shifts up. A range that is
		/// neither entire rows nor entire columns throws.
		/// </summary>
		public void Delete()
		{
			if (area.IsEntireRow())
			{
				Delete(DeleteShiftDirection.Up);
				return;
			}
			if (area.IsEntireColumn())
			{
				Delete(DeleteShiftDirection.Left);
				return;
			}
			throw new InvalidOperationException("IRange.Delete must be performed on entire rows, entire columns or an entire worksheet.");
		}

		/// <summary>
		/// Pending edits are flushed before the cells are deleted, and the result is reported as a
		/// structure change.
		/// </summary>
		public void Delete(DeleteShiftDirection shiftDirection)
		{
			CheckAccess();
			RequireSingleArea();
			worksheet.FlushPendingEdits();
			DeleteCells(shiftDirection);
			NotifyChanged(CalcFlags.Structure);
		}

		/// <summary>
		/// Entire-row and entire-column areas are trimmed to the used range, which is fetched once
		/// on first need. Example: entire column C with used rows 3..40 becomes C3:C40. A trimmed
		/// area that is valid is written back, into area for index 0 and into the area array when
		/// there is one. An invalid one stays as it was and makes the result false.
		/// </summary>
		internal bool ResolveMergedAreas()
		{
			bool allValid = true;
			CellRange usedRange = null;
			for (int index = 0; index < AreaCount(); index++)
			{
				AreaRef current = GetAreaAt(index);
				if (current.IsEntireColumn() | current.IsEntireRow())
				{
					if (usedRange == null)
					{
						usedRange = (CellRange)worksheet.GetUsedRange();
					}
					if (current.IsEntireColumn())
					{
						current.SetRows(usedRange.area.FirstRow(), usedRange.area.LastRow());
					}
					if (current.IsEntireRow())
					{
						current.SetColumns(usedRange.area.FirstColumn(), usedRange.area.LastColumn());
					}
					if (current.IsValid())
					{
						if (index == 0)
						{
							area = current;
						}
						if (GetAreas() != null)
						{
							GetAreas()[index] = current;
						}
					}
					else
					{
						allValid = false;
					}
				}
			}
			return allValid;
		}

		/// <summary>
		/// Collects the bottom-up row runs from the table and re-inserts cells for each run. When
		/// useDirection is true, the insert direction is derived from the delete direction's
		/// numeric value. Otherwise it is Down for entire rows and Right for everything else.
		/// </summary>
		private void DeleteAndShift(ref CellFlagTable table, bool useDirection, DeleteShiftDirection direction)
		{
			List<AreaRef> areas = GetAffectedAreas(ref table);
			InsertShiftDirection insertDirection;
			if (useDirection)
			{
				insertDirection = (InsertShiftDirection)((int)direction == 0 ? 0 : 1);
			}
			else if (area.IsEntireRow())
			{
				insertDirection = InsertShiftDirection.Down;
			}
			else
			{
				insertDirection = InsertShiftDirection.Right;
			}
			for (int index = 0; index < areas.Count; index++)
			{
				AreaRef current = areas[index];
				worksheet.InsertCells(current.FirstRow(), current.FirstColumn(), current.LastRow(), current.LastColumn(), insertDirection);
			}
		}

		/// <summary>
		/// True when the sheet has no row formats or the range spans entire columns. Deletion then
		/// treats the range as a single block.
		/// </summary>
		private bool IsEntireSpan()
		{
			return !worksheet.HasRowFormats() || area.IsEntireColumn();
		}

		/// <summary>
		/// The search stops when FindPreviousRowRun returns false, and each next search ends just
		/// above the last run found. If no run is found, the whole range becomes the only entry, so
		/// the list is never empty.
		/// </summary>
		private List<AreaRef> GetAffectedAreas(ref CellFlagTable table)
		{
			List<AreaRef> areas = new List<AreaRef>();
			// Row runs are collected from the last row of the range backwards, so the list runs
			// bottom-up. Each entry spans the range's own columns.
			for (int runStart = 0, runEnd = area.LastRow(); worksheet.FindPreviousRowRun(ref table, runEnd, area.FirstRow(), ref runStart, ref runEnd, false); runEnd = runStart - 1)
			{
				areas.Add(new AreaRef(runStart, area.FirstColumn(), runEnd, area.LastColumn()));
			}
			if (areas.Count == 0)
			{
				areas.Add(new AreaRef(area.FirstRow(), area.FirstColumn(), area.LastRow(), area.LastColumn()));
			}
			return areas;
		}

		/// <summary>
		/// Whether the filter intersects is decided before any change. Every block is checked
		/// first, the filter is removed second, and cells are deleted last. Runs are deleted in
		/// list order, bottom-up.
		/// </summary>
		private void DeleteCells(DeleteShiftDirection direction)
		{
			int firstRow = area.FirstRow();
			int firstColumn = area.FirstColumn();
			int lastRow = area.LastRow();
			int lastColumn = area.LastColumn();
			bool filterAffected = worksheet.changeTracker != null && worksheet.changeTracker.Intersects(this);
			if (IsEntireSpan())
			{
				DeleteCellBlock(firstRow, firstColumn, lastRow, lastColumn, direction);
				if (filterAffected)
				{
					worksheet.RemoveAutoFilter(true);
				}
				worksheet.DeleteRange(firstRow, firstColumn, lastRow, lastColumn, direction);
				return;
			}
			List<AreaRef> areas = GetAffectedAreas(ref worksheet.cellFormats);
			for (int index = 0; index < areas.Count; index++)
			{
				AreaRef current = areas[index];
				DeleteCellBlock(current.FirstRow(), current.FirstColumn(), current.LastRow(), current.LastColumn(), direction);
			}
			if (filterAffected)
			{
				worksheet.RemoveAutoFilter(true);
			}
			for (int index = 0; index < areas.Count; index++)
			{
				AreaRef current = areas[index];
				worksheet.DeleteRange(current.FirstRow(), current.FirstColumn(), current.LastRow(), current.LastColumn(), direction);
			}
		}

		/// <summary>
		/// Only checks editability and deletes nothing. For a left shift over a partial row span,
		/// the check reaches column 16383, because cells to the right move. For an up shift over a
		/// partial column span, it reaches row 1048575. Any other direction throws
		/// ArgumentOutOfRangeException.
		/// </summary>
		private void DeleteCellBlock(int firstRow, int firstColumn, int lastRow, int lastColumn, DeleteShiftDirection direction)
		{
			bool whole = true;
			switch (direction)
			{
			case DeleteShiftDirection.Left:
				if (!ChangeTracker.IsFullRowSpan(firstRow, lastRow))
				{
					whole = false;
					worksheet.CheckEditable(true, false, true, false, firstRow, firstColumn, lastRow, 16383);
				}
				break;
			case DeleteShiftDirection.Up:
				if (!ChangeTracker.IsFullColumnSpan(firstColumn, lastColumn))
				{
					whole = false;
					worksheet.CheckEditable(true, false, true, false, firstRow, firstColumn, 1048575, lastColumn);
				}
				break;
			default:
				throw new ArgumentOutOfRangeException("Invalid DeleteShiftDirection");
			}
			worksheet.CheckEditable(whole, false, whole, true, firstRow, firstColumn, lastRow, lastColumn);
		}

		/// <summary>
		/// Clips the candidate to bounds, or collapses it to its start when the two do not overlap.
		/// If the candidate cannot merge into merged, a pending layout invalidation is flushed once
		/// and merged restarts from the candidate.
		/// </summary>
		private void AdvanceArea(ref AreaRef bounds, ref AreaRef candidate, ref AreaRef merged, ref bool pendingLayout)
		{
			if (candidate.Overlaps(bounds))
			{
				candidate.Intersect(bounds);
			}
			else
			{
				candidate.end = candidate.start;
			}
			if (!merged.TryMerge(ref candidate))
			{
				if (pendingLayout)
				{
					worksheet.InvalidateLayout();
					pendingLayout = false;
				}
				merged = candidate;
			}
		}
	}
}
