/*
 * Implements the search, replace, addressing, structural-edit and set operations of a worksheet
 * cell range. A range keeps its first area in the area field and, when it has several areas, an
 * array from GetAreas() whose element 0 the code treats as that same area (ContainsCell and
 * EqualsRange start the array at index 1). Find and Replace both go through SearchCells, which
 * walks cells area by area and wraps around until it gets back to the first cell it visited. Edits
 * follow the same order: ThrowIfInvalid, ThrowIfLocked, validation, the worksheet call, then
 * NotifyChanged. Intersect, Union and Subtract build a RangeSet and turn it back into a range with
 * FromRangeSet.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;
using System.Text;
using SpreadsheetGear;
using SpreadsheetGear.Advanced.Cells;

internal partial class Worksheet2 : IWorksheetBase, IWorksheet, ISheet, IPrintable, IValues, IWorksheetWindowInfos, ISheetContent, ITab, IComparableWorksheet<Worksheet2>
{
	internal partial class CellRange : IRange, IEnumerable, IPrintable, IHyperlinks
	{
		/// <summary>
		/// Returns 0 when nothing matches. In find mode (replacement null) it returns 1 at the
		/// first match and sets foundRow and foundColumn to that cell. In replace mode it returns
		/// how many replacements it made across all visited cells and writes each changed cell back
		/// as a formula.
		/// </summary>
		internal int SearchCells(string what, string replacement, IRange after, SpreadsheetGear.FindLookIn lookIn, LookAt lookAt, SearchOrder searchOrder, SpreadsheetGear.SearchDirection searchDirection, bool caseSensitive, ref int foundRow, ref int foundColumn)
		{
			AreaRef arrayArea;
			arrayArea = default(AreaRef);
			CellContext context = worksheet.Context;
			EvalContext.CalcState state = context.Evaluator.GetState();
			// Two Enter/Rent pairs are taken here, so every exit must call Leave twice: the early
			// returns below do it by hand, and the finally block covers everything inside the try.
			state.Pool.Enter();
			Calc.ReadOptions searchOptions = state.Pool.Rent();
			state.Pool.Enter();
			Calc.ReadOptions replaceOptions = state.Pool.Rent();
			AreaEnumerator areas = new AreaEnumerator(this);
			areas.restartPending = true;
			int result;
			// A null or empty search string ends the search at once with 0, before any area is
			// searched.
			if (what == null || what.Length == 0)
			{
				state.Pool.Leave();
				state.Pool.Leave();
				result = 0;
			}
			else
			{
				AreaRef searchArea = default(AreaRef);
				int row = 0;
				int column = 0;
				bool formatting = false;
				bool advance = true;
				if (searchDirection == SpreadsheetGear.SearchDirection.Previous)
				{
					areas.Restart();
					// Places searchArea, row and column at the start relative to after; false
					// means there is no cell to search, so the result is 0.
					if (!areas.FindPrevious(ref searchArea, after, ref row, ref column, ref advance, searchOrder))
					{
						state.Pool.Leave();
						state.Pool.Leave();
						result = 0;
						return result;
					}
				}
				else if (!areas.FindNext(ref searchArea, after, ref row, ref column, ref advance, searchOrder))
				{
					state.Pool.Leave();
					state.Pool.Leave();
					result = 0;
					return result;
				}
				try
				{
					int count = 0;
					// The used area is refreshed before it is read, because AdvanceArea takes it
					// together with the current search area.
					worksheet.UpdateUsedArea();
					AreaRef previousArea = searchArea;
					AreaRef usedArea = worksheet.usedArea;
					this.AdvanceArea(ref usedArea, ref searchArea, ref previousArea, ref formatting);
					// Clamps the start cell into searchArea. If the start lies before the area in
					// the search direction, advance is cleared so that the clamped cell is tested,
					// not skipped. Example: direction Next, row 2, area starting at row 10 gives
					// row 10 with advance false, so row 10 is tested first. If it lies past the
					// area, advance stays set and the first step moves on from the edge.
					if (row < searchArea.FirstRow())
					{
						if (searchDirection == SpreadsheetGear.SearchDirection.Next)
						{
							advance = false;
						}
						row = searchArea.FirstRow();
					}
					else if (row > searchArea.LastRow())
					{
						if (searchDirection == SpreadsheetGear.SearchDirection.Previous)
						{
							advance = false;
						}
						row = searchArea.LastRow();
					}
					if (column < searchArea.FirstColumn())
					{
						if (searchDirection == SpreadsheetGear.SearchDirection.Next)
						{
							advance = false;
						}
						column = searchArea.FirstColumn();
					}
					else if (column > searchArea.LastColumn())
					{
						if (searchDirection == SpreadsheetGear.SearchDirection.Previous)
						{
							advance = false;
						}
						column = searchArea.LastColumn();
					}
					// The search pattern is loaded once and reused for every cell and every pass.
					searchOptions.Load(what);
					int startAreaIndex = 0;
					int startRow = 0;
					int startColumn = 0;
					bool started = false;
					for (;;)
					{
						// ByRows moves along the columns first, then down the rows, then on to the
						// next area, where it resets to that area's first (or last) cell.
						// ByColumns does the same with rows and columns swapped. Example: in area
						// A1:B2, going Next ByRows from row 0, column 1, the column becomes 2,
						// which is past the last column, so the search moves to row 1, column 0.
						if (advance)
						{
							if (searchOrder == SearchOrder.ByRows)
							{
								if (searchDirection == SpreadsheetGear.SearchDirection.Next)
								{
									if (++column > searchArea.LastColumn())
									{
										if (++row > searchArea.LastRow())
										{
											areas.FindNext(ref searchArea, null, ref row, ref column, ref advance, searchOrder);
											this.AdvanceArea(ref usedArea, ref searchArea, ref previousArea, ref formatting);
											row = searchArea.FirstRow();
										}
										column = searchArea.FirstColumn();
									}
								}
								else if (--column < searchArea.FirstColumn())
								{
									if (--row < searchArea.FirstRow())
									{
										areas.FindPrevious(ref searchArea, null, ref row, ref column, ref advance, searchOrder);
										this.AdvanceArea(ref usedArea, ref searchArea, ref previousArea, ref formatting);
										row = searchArea.LastRow();
									}
									column = searchArea.LastColumn();
								}
							}
							else if (searchDirection == SpreadsheetGear.SearchDirection.Next)
							{
								if (++row > searchArea.LastRow())
								{
									if (++column > searchArea.LastColumn())
									{
										areas.FindNext(ref searchArea, null, ref row, ref column, ref advance, searchOrder);
										this.AdvanceArea(ref usedArea, ref searchArea, ref previousArea, ref formatting);
										column = searchArea.FirstColumn();
									}
									row = searchArea.FirstRow();
								}
							}
							else if (--row < searchArea.FirstRow())
							{
								if (--column < searchArea.FirstColumn())
								{
									areas.FindPrevious(ref searchArea, null, ref row, ref column, ref advance, searchOrder);
									this.AdvanceArea(ref usedArea, ref searchArea, ref previousArea, ref formatting);
									column = searchArea.LastColumn();
								}
								row = searchArea.LastRow();
							}
						}
						// The first cell tested is stored with its area index. Reaching it again
						// ends the scan, so each cell is tested at most once per call, even when
						// the search wraps through all areas.
						if (started)
						{
							if (row == startRow && column == startColumn && areas.CurrentIndex() == startAreaIndex)
							{
								break;
							}
						}
						else
						{
							startAreaIndex = areas.CurrentIndex();
							startRow = row;
							startColumn = column;
							started = true;
						}
						// textStart is where the next search inside this cell begins. It moves
						// forward after each replacement. previousCount shows whether this cell
						// was changed.
						int textStart = 0;
						int previousCount = count;
						global::CellBlock block = worksheet.GetColumnBlock(column);
						int blockIndex = block.GetBlockIndex(row);
						// Cells of kind Empty2 are not read or searched.
						global::CellBlock.CellKind kind = worksheet.GetColumnBlock(column).GetKind(row, blockIndex);
						if (kind != global::CellBlock.CellKind.Empty2)
						{
							SparseMap text = SparseMap.Empty2;
							bool firstPass = true;
							bool isArrayFormula = false;
							bool matched = false;
							// The first pass reads the cell's text. Later passes, which only
							// happen while replacing, search the rebuilt text for further matches
							// in the same cell.
							for (;;)
							{
								if (firstPass)
								{
									if (lookIn == SpreadsheetGear.FindLookIn.Formulas)
									{
										worksheet.GetFormulaText(row, column, false, out text);
									}
									else
									{
										// Display text needs format evaluation, which is begun
										// once for the search area. The formatting flag makes the
										// finally block call EndFormatEvaluation.
										if (!formatting)
										{
											worksheet.BeginFormatEvaluation(ref searchArea, Worksheet2.RuleComparer.CellFlags.Flag16);
											formatting = true;
										}
										worksheet.GetDisplayText(row, column, SheetHost.Display, out text);
									}
								}
								int matchStart = 0;
								int matchEnd = 0;
								matchStart = worksheet.GetResolver().Find(ref text, textStart, out matchEnd, ref searchOptions.Text, 0, caseSensitive);
								// With LookAt.Part any match counts. Otherwise the match must
								// cover the whole text, from 0 up to its length.
								if (!((lookAt == SpreadsheetGear.LookAt.Part) ? (matchStart >= 0) : (matchStart == 0 && matchEnd == text.Length())))
								{
									break;
								}
								if (replacement == null)
								{
									matched = true;
									break;
								}
								// These checks run only on the first pass. An array formula is
								// replaced only through its top-left cell, so the other cells of
								// the array are skipped. On a protected sheet a locked cell, or a
								// locked array range, is left unchanged.
								if (firstPass)
								{
									if (kind == global::CellBlock.CellKind.Object)
									{
										Calc.EvalResult formula = block.blocks.items[blockIndex].GetFormula(block, row);
										if (isArrayFormula = formula.IsArrayFormula())
										{
											arrayArea = formula.ArrayArea();
											if (row != arrayArea.FirstRow() || column != arrayArea.FirstColumn())
											{
												break;
											}
										}
									}
									if (worksheet.ProtectContents && (isArrayFormula ? worksheet.IsRangeLocked(arrayArea.FirstRow(), arrayArea.FirstColumn(), arrayArea.LastRow(), arrayArea.LastColumn()) : worksheet.GetFormat(row, column).IsLocked()))
									{
										break;
									}
								}
								// Skips a replacement that would make the text longer than 65535
								// characters. Example: 65530 characters with a 2-character match
								// replaced by 10 characters gives 65530 - 2 + 10 = 65538, so the
								// replacement is skipped.
								if (text.Length() - (matchEnd - matchStart) + replacement.Length > 65535)
								{
									break;
								}
								// The new text is the part before the match, then the replacement,
								// then the rest after the match end.
								replaceOptions.Text.CopyFrom(ref text, 0, matchStart);
								replaceOptions.Text.Append(replacement);
								replaceOptions.Text.Append(ref text, matchEnd, text.Length() - matchEnd);
								count++;
								if (matchEnd >= text.Length())
								{
									break;
								}
								// Moves the next search start to just past the inserted
								// replacement in the new text, so the replacement itself is never
								// searched again. Example: text "aXa", what "a", replacement "bb":
								// the match 0..1 gives "bbXa", and textStart = 1 + (2 - 1) = 2,
								// which is the "X".
								textStart = matchEnd + (replacement.Length - (matchEnd - matchStart));
								// The rebuilt text goes into the context's shared TextBuffer,
								// which text then points at for the next pass.
								context.TextBuffer.Assign(ref replaceOptions.Text);
								text = context.TextBuffer;
								firstPass = false;
							}
							if (matched)
							{
								foundRow = row;
								foundColumn = column;
								result = 1;
								return result;
							}
							// Any replacement in this cell means the whole new text is parsed back
							// in as a formula. Text that does not parse throws ArgumentException
							// and stops the replace run midway. An array formula is set again over
							// its full array area.
							if (count != previousCount)
							{
								context.SetCurrentCell(worksheet, row, column);
								if (!isArrayFormula)
								{
									bool isArray;
									if (!worksheet.TrySetFormula(row, column, replaceOptions.Text.ToString(), context.GetParseOptions(), out isArray, false))
									{
										throw new ArgumentException(string.Concat("Invalid formula at ", GetEngine().GetAddress(row, column), "."));
									}
									worksheet.UpdateCell(row, column, true);
								}
								else
								{
									if (!worksheet.TrySetArrayFormula(arrayArea.FirstRow(), arrayArea.FirstColumn(), arrayArea.LastRow(), arrayArea.LastColumn(), replaceOptions.Text.ToString()))
									{
										throw new ArgumentException(string.Concat("Invalid array formula at ", GetEngine().GetAddress(row, column), "."));
									}
									worksheet.UpdateArea(arrayArea.FirstRow(), arrayArea.FirstColumn(), arrayArea.LastRow(), arrayArea.LastColumn(), true);
								}
							}
						}
						// From here on every iteration steps to a new cell before testing it.
						advance = true;
					}
					result = count;
				}
				finally
				{
					if (formatting)
					{
						worksheet.EndFormatEvaluation();
					}
					state.Pool.Leave();
					state.Pool.Leave();
				}
			}
			return result;
		}

		/// <summary>
		/// Runs SearchCells in find mode and returns the single matching cell as a new range, or
		/// null when nothing matches.
		/// </summary>
		public IRange Find(string what, IRange after, SpreadsheetGear.FindLookIn lookIn, LookAt lookAt, SearchOrder searchOrder, SpreadsheetGear.SearchDirection searchDirection, bool caseSensitive)
		{
			this.ThrowIfInvalid();
			int row = 0;
			int column = 0;
			IRange result;
			if (this.SearchCells(what, null, after, lookIn, lookAt, searchOrder, searchDirection, caseSensitive, ref row, ref column) != 0)
			{
				result = new CellRange(this.worksheet, row, column);
			}
			else
			{
				result = null;
			}
			return result;
		}

		/// <summary>
		/// A null replacement is turned into an empty string, so SearchCells stays in replace mode
		/// and deletes the matches instead of only finding them. Replace always searches formula
		/// text, forward, from the default start position.
		/// </summary>
		public int Replace(string what, string replacement, LookAt lookAt, SearchOrder searchOrder, bool caseSensitive)
		{
			this.ThrowIfInvalid();
			int row = 0;
			int column = 0;
			if (replacement == null)
			{
				replacement = "";
			}
			return this.SearchCells(what, replacement, null, SpreadsheetGear.FindLookIn.Formulas, lookAt, searchOrder, SpreadsheetGear.SearchDirection.Next, caseSensitive, ref row, ref column);
		}

		internal double GetNumericValue()
		{
			double result = 0.0;
			// Reads only the top-left cell of the first area. result starts at 0.0 and is passed
			// in by ref.
			this.worksheet.GetColumnBlock(this.area.FirstColumn()).GetNumber(this.area.FirstRow(), ref result, false);
			return result;
		}

		internal bool IsFormulaCell()
		{
			return this.worksheet.GetColumnBlock(this.area.FirstColumn()).IsFormula(this.area.FirstRow());
		}

		/// <summary>
		/// Joins the addresses of all areas with the culture's list separator. A worksheet with no
		/// context gives the text "#InvalidIRange!" instead of an address.
		/// </summary>
		public string GetAddress(bool rowAbsolute, bool colAbsolute, ReferenceStyle referenceStyle, bool external, IRange relativeTo)
		{
			this.ThrowIfInvalid();
			CellContext context = this.worksheet.Context;
			string result;
			if (context == null)
			{
				result = "#InvalidIRange!";
			}
			else
			{
				// Builds the text in the context's shared TextBuffer. The buffer is cleared first,
				// so the text left in it by an earlier call is lost.
				SparseMap buffer = context.TextBuffer;
				buffer.SetLength(0);
				int baseRow = 0;
				int baseColumn = 0;
				// References are written relative to the top-left cell of relativeTo, but only
				// when relativeTo is a CellRange. Otherwise they are relative to row 0, column 0.
				CellRange relative = relativeTo as CellRange;
				if (relative != null)
				{
					baseRow = relative.area.FirstRow();
					baseColumn = relative.area.FirstColumn();
				}
				int index = 0;
				StringBuilder stringBuilder = null;
				AreaRef[] areas = this.GetAreas();
				if (areas != null)
				{
					buffer.EnsureCapacity(Math.Min(areas.Length * 3, 65535), false);
				}
				// reserve is the room kept free for one more reference. When the sheet name is
				// added, it becomes the sheet name length plus 31. Example: a 6-character prefix
				// gives a reserve of 37, so the buffer is flushed once it holds 65535 - 37 = 65498
				// characters.
				int reserve = 31;
				for (;;)
				{
					if (external)
					{
						int lengthBefore = buffer.Length();
						context.AppendSheetName(worksheet, true, ref buffer);
						reserve = buffer.Length() - lengthBefore + 30 + 1;
					}
					// Index 0 uses the area field. Later indexes read the area array.
					context.AppendReference((index != 0) ? areas[index] : area, baseRow, baseColumn, rowAbsolute, colAbsolute, rowAbsolute, colAbsolute, false, referenceStyle, ref buffer);
					if (areas == null)
					{
						break;
					}
					if (index++ == areas.Length - 1)
					{
						break;
					}
					buffer.Append(context.GetCulture().ListSeparator());
					// Near the 65535 limit the buffer is moved into a StringBuilder and cleared,
					// so a long list of areas still produces its full text.
					if (buffer.Length() >= 65535 - reserve)
					{
						if (stringBuilder == null)
						{
							stringBuilder = new StringBuilder();
						}
						buffer.CopyTo(stringBuilder);
						buffer.SetLength(0);
					}
					else
					{
						buffer.EnsureCapacity(reserve, false);
					}
				}
				// The working buffer is stored back as the context's TextBuffer before the string
				// is built from it.
				context.TextBuffer = buffer;
				if (stringBuilder != null)
				{
					buffer.CopyTo(stringBuilder);
					result = stringBuilder.ToString();
				}
				else
				{
					result = buffer.ToString();
				}
			}
			return result;
		}

		/// <summary>
		/// Throws for an index outside 0..AreaCount()-1. A single area without an axis kind returns
		/// this range itself. Any other case returns a new range built from that area alone,
		/// without the axis kind.
		/// </summary>
		public IRange GetArea(int index)
		{
			int count = this.AreaCount();
			IRange result;
			if (index < 0 || index >= count)
			{
				throw new IndexOutOfRangeException();
			}
			if (count == 1 && this.GetAxisKind() == AxisKind.None)
			{
				result = this;
			}
			else
			{
				result = new CellRange(this.worksheet, this.GetAreaAt(index));
			}
			return result;
		}

		public ICharacters GetCharacters(int start, int length)
		{
			// Requires start >= 0, length > 0 and start + length <= 32767, and the range must be
			// one cell.
			if (start < 0 || length <= 0 || start + length > 32767)
			{
				throw new ArgumentException("Invalid character range");
			}
			if (!this.IsSingleCell())
			{
				throw new InvalidOperationException();
			}
			return new CellBlock.CharacterSpan(this, start, length);
		}

		public IEnumerator GetEnumerator()
		{
			return new RangeViewEnumerator(this);
		}

		/// <summary>
		/// Runs the goal-seek solver with a bracket search on this range and changingCell, and
		/// returns its result.
		/// </summary>
		public bool GoalSeek(double goal, IRange changingCell)
		{
			return new GoalSeekSolver(this, goal, changingCell, new GoalSeekSolver.BracketSearch()).Solve();
		}

		public void Group()
		{
			this.ThrowIfInvalid();
			// Group and Ungroup both go through SetOutlineLevel, with +1 and -1.
			this.SetOutlineLevel(1);
		}

		/// <summary>
		/// Full columns that are not also full rows insert shifted right. Full rows that are not
		/// also full columns insert shifted down. Anything else, including the whole sheet, throws.
		/// </summary>
		public void Insert()
		{
			if (this.area.IsEntireColumns())
			{
				if (!this.area.IsEntireRows())
				{
					this.Insert(SpreadsheetGear.InsertShiftDirection.Right);
					return;
				}
			}
			else if (this.area.IsEntireRows())
			{
				this.Insert(SpreadsheetGear.InsertShiftDirection.Down);
				return;
			}
			throw new InvalidOperationException("IRange.Insert must be performed on entire rows or entire columns.");
		}

		/// <summary>
		/// Always throws. Callers use it as a guard.
		/// </summary>
		private void ThrowIfFiltered()
		{
			throw new InvalidOperationException("Unable to perform operation on filtered rows.");
		}

		/// <summary>
		/// The switch changes this.area for a while, and the finally block always puts back the
		/// saved area, even when validation throws.
		/// </summary>
		public void Insert(SpreadsheetGear.InsertShiftDirection shiftDirection)
		{
			this.ThrowIfInvalid();
			this.ThrowIfLocked();
			this.worksheet.PrepareEdit();
			AreaRef savedArea = this.area;
			bool fits;
			try
			{
				switch (shiftDirection)
				{
				case SpreadsheetGear.InsertShiftDirection.Right:
					if (this.worksheet.hasMergedCells && !this.area.IsEntireColumns())
					{
						this.ThrowIfFiltered();
					}
					// Validation runs on the area stretched to the last column (16383), so every
					// cell that would be shifted is checked. The area is then put back.
					this.area.SetLastColumn(16383);
					this.ValidateEdit(true, false, true, false);
					this.area.SetLastColumn(savedArea.LastColumn());
					// Checks that the columns pushed off the right edge can be dropped. Example:
					// inserting 3 columns checks columns 16381 to 16383 on the same rows.
					fits = this.worksheet.CanShiftCells(this.area.FirstRow(), 16384 - this.area.ColumnCount(), this.area.LastRow(), 16383);
					break;
				case SpreadsheetGear.InsertShiftDirection.Down:
				{
					if (this.worksheet.hasMergedCells)
					{
						if (!this.area.IsEntireRows())
						{
							this.ThrowIfFiltered();
						}
						// On a sheet with merged cells, the inserted rows are cut down to the
						// filtered row span when that span is positive.
						int filteredRows = this.worksheet.GetFilterRowSpan(this.area.FirstRow(), this.area.LastRow());
						if (filteredRows > 0)
						{
							this.area.SetLastRow(this.area.FirstRow() + filteredRows - 1);
						}
					}
					int lastRow = this.area.LastRow();
					this.area.SetLastRow(1048575);
					this.ValidateEdit(true, false, true, false);
					this.area.SetLastRow(lastRow);
					// The same edge check as above for rows: the bottom RowCount rows, up to row
					// 1048575, must be free to drop.
					fits = this.worksheet.CanShiftCells(1048576 - this.area.RowCount(), this.area.FirstColumn(), 1048575, this.area.LastColumn());
					break;
				}
				default:
					throw new ArgumentOutOfRangeException("Invalid InsertShiftDirection");
				}
				if (!fits)
				{
					throw new InvalidOperationException("Insert would force values beyond worksheet bounds.");
				}
				this.worksheet.InsertCells(this.area.FirstRow(), this.area.FirstColumn(), this.area.LastRow(), this.area.LastColumn(), shiftDirection);
				this.NotifyChanged(CalcFlags.Structure);
			}
			finally
			{
				this.area = savedArea;
			}
		}

		/// <summary>
		/// range2 must be a CellRange, otherwise the cast throws. Ranges on different sheets, or
		/// ranges that do not overlap, give null.
		/// </summary>
		public IRange Intersect(IRange range2)
		{
			CellRange other = (CellRange)range2;
			IRange result = null;
			if (this.worksheet == other.worksheet)
			{
				// Two single areas take the direct AreaRef intersection. Any multi-area case goes
				// through RangeSet.
				if (this.AreaCount() + other.AreaCount() == 2)
				{
					AreaRef intersection = this.area;
					if (intersection.Intersect(other.area))
					{
						intersection.Normalize();
						result = new CellRange(this.worksheet, intersection);
					}
				}
				else
				{
					RangeSet first = new RangeSet(1048575, 16383);
					first.Add(this);
					RangeSet second = new RangeSet(1048575, 16383);
					second.Add(other);
					first.IntersectWith(second);
					if (first.Count() != 0)
					{
						result = CellRange.FromRangeSet(this.worksheet, first);
					}
				}
			}
			return result;
		}

		public void Merge()
		{
			this.ThrowIfInvalid();
			this.SetMerged(true);
		}

		/// <summary>
		/// Moves every area by the same row and column amounts. If any moved area is invalid, for
		/// example past a sheet edge, the method throws instead of returning a partial range.
		/// </summary>
		public IRange Offset(int row, int col)
		{
			AreaRef[] areas = this.GetAreas();
			if (areas == null)
			{
				AreaRef moved = this.area;
				moved.Offset(row, col);
				if (moved.IsValid())
				{
					return new CellRange(this.worksheet, moved, this.GetAxisKind());
				}
			}
			else
			{
				AreaRef[] movedAreas = new AreaRef[areas.Length - 1 + 1];
				bool valid = true;
				int i = 0;
				while (i < areas.Length)
				{
					AreaRef moved = areas[i];
					moved.Offset(row, col);
					valid &= moved.IsValid();
					movedAreas[i] = moved;
					i++;
				}
				if (valid)
				{
					return new CellRange.MultiAreaRange(this.worksheet, movedAreas, this.GetAxisKind());
				}
			}
			throw new InvalidOperationException("Invalid range.");
		}

		/// <summary>
		/// SaveAs, SaveToMemory and SaveToStream all hand this range to the workbook's SaveRange
		/// with the chosen target.
		/// </summary>
		public void SaveAs(string filename, SpreadsheetGear.FileFormat fileFormat)
		{
			this.worksheet.workbook.SaveRange(this.worksheet, this, filename, fileFormat);
		}

		public byte[] SaveToMemory(SpreadsheetGear.FileFormat fileFormat)
		{
			return this.worksheet.workbook.SaveRange(this.worksheet, this, fileFormat);
		}

		public void SaveToStream(Stream stream, SpreadsheetGear.FileFormat fileFormat)
		{
			this.worksheet.workbook.SaveRange(this.worksheet, this, stream, fileFormat);
		}

		public void Select()
		{
			this.worksheet.sheetData.RangeSelection = this;
		}

		public void Sort(SpreadsheetGear.SortOrientation orientation, bool caseSensitive, params SpreadsheetGear.SortKey[] keys)
		{
			this.ThrowIfInvalid();
			this.ThrowIfLocked();
			this.ValidateEdit(false, true, false, true);
			this.worksheet.PrepareSort(this.area.FirstRow(), this.area.FirstColumn(), this.area.LastRow(), this.area.LastColumn());
			// Sort keys are offsets inside the range: for Rows orientation they are columns,
			// otherwise rows. Example: a range 4 columns wide sorted by rows accepts keys 0 to 3.
			int maxKey = ((orientation == SpreadsheetGear.SortOrientation.Rows) ? this.ColumnCount : this.RowCount) - 1;
			foreach (SortKey sortKey in keys)
			{
				if (sortKey.Key < 0 || sortKey.Key > maxKey)
				{
					throw new ArgumentOutOfRangeException("Invalid sort key index.");
				}
			}
			// The sort runs inside an engine batch. EndBatch is in the finally block, so the batch
			// is closed even when the sort throws.
			this.GetEngine().BeginBatch();
			try
			{
				this.ApplyRangeFlag(false);
				bool objectsMoved = false;
				bool changed = new SortHelper.SortComparer(this.worksheet, this.area, orientation, caseSensitive, keys).ApplySort(ref objectsMoved);
				this.worksheet.InvalidateColumns(this.area.FirstColumn(), this.area.LastColumn(), changed);
				this.NotifyChanged(CalcFlags.Values);
				// If the sort moved objects, the worksheet raises ObjectsMoved.
				if (objectsMoved)
				{
					this.GetWorksheet2().Raise(ComponentAction.ObjectsMoved);
				}
			}
			finally
			{
				this.GetEngine().EndBatch();
			}
		}

		/// <summary>
		/// A range on another sheet is returned unchanged. If nothing is left after the
		/// subtraction, the result is null.
		/// </summary>
		public IRange Subtract(IRange range2)
		{
			if (this.worksheet == range2.Worksheet)
			{
				RangeSet set = new RangeSet(1048575, 16383);
				set.Add(this);
				set.Subtract((CellRange)range2);
				if (!set.IsEmpty())
				{
					return CellRange.FromRangeSet(this.worksheet, set);
				}
				return null;
			}
			return this;
		}

		public void Table(IRange rowInput, IRange columnInput)
		{
			this.ThrowIfInvalid();
			this.ThrowIfLocked();
			// A data table needs at least 2x2 cells. The first row and first column hold the
			// inputs, so only the cells below and to the right of them are cleared and filled.
			// Example: B2:E6 fills C3:E6.
			if (this.area.RowCount() < 2 || this.area.ColumnCount() < 2)
			{
				throw new ArgumentException("Data table requires at least two rows and two columns.");
			}
			int firstRow = this.area.FirstRow() + 1;
			int firstColumn = this.area.FirstColumn() + 1;
			this.worksheet.ValidateRegion(true, false, true, true, firstRow, firstColumn, this.area.LastRow(), this.area.LastColumn());
			CellAddress firstInput = default(CellAddress);
			CellAddress secondInput = default(CellAddress);
			bool hasRowInput = false;
			bool hasColumnInput = false;
			CellRange rowCell = (CellRange)rowInput;
			CellRange columnCell = (CellRange)columnInput;
			// The row input, when there is one, is the first input and the column input is the
			// second. With only a column input, that input becomes the first. Giving neither
			// throws.
			if (rowCell != null)
			{
				hasRowInput = true;
				firstInput = new CellAddress(rowCell.area.FirstRow(), rowCell.area.FirstColumn());
				rowCell.ValidateInputCell();
				if (columnCell != null)
				{
					hasColumnInput = true;
					secondInput = new CellAddress(columnCell.area.FirstRow(), columnCell.area.FirstColumn());
					columnCell.ValidateInputCell();
				}
			}
			else
			{
				if (columnCell == null)
				{
					throw new ArgumentException("At least one input cell must be specified.");
				}
				hasColumnInput = true;
				firstInput = new CellAddress(columnCell.area.FirstRow(), columnCell.area.FirstColumn());
				columnCell.ValidateInputCell();
			}
			int lastRow = this.area.LastRow();
			int lastColumn = this.area.LastColumn();
			this.worksheet.ClearContents(firstRow, firstColumn, lastRow, lastColumn);
			this.worksheet.InvalidateColumns(firstColumn, lastColumn, true);
			Calc.EvalResult formula = this.worksheet.GetTableBuilder().CreateTable(this.worksheet, firstRow, firstColumn, firstRow, firstColumn, lastRow, lastColumn, firstInput, secondInput, hasRowInput, hasColumnInput, false, false);
			this.worksheet.SetTableFormula(formula, firstRow, firstColumn, firstRow, firstColumn, lastRow, lastColumn, true);
			this.NotifyChanged(CalcFlags.Values);
		}

		public void Ungroup()
		{
			this.ThrowIfInvalid();
			this.SetOutlineLevel(-1);
		}

		/// <summary>
		/// Both ranges must be on this sheet. The union is merged by RangeSet, so the number and
		/// shape of areas can differ from the inputs.
		/// </summary>
		public IRange Union(IRange range2)
		{
			this.RequireSameSheet(range2);
			RangeSet set = new RangeSet(1048575, 16383);
			set.Add(this);
			set.Add((CellRange)range2);
			return CellRange.FromRangeSet(this.worksheet, set);
		}

		public void UnMerge()
		{
			this.ThrowIfInvalid();
			this.SetMerged(false);
		}

		internal CellRange(Worksheet2 sheet, CellAddress cell)
		{
			this.worksheet = sheet;
			this.area.TopLeft = cell;
			this.area.BottomRight = cell;
		}

		/// <summary>
		/// Gives a new range with the same areas and axis kind. A multi-area range gets a cloned
		/// array, so the copy does not share the original array.
		/// </summary>
		internal CellRange CopyRange()
		{
			CellRange result;
			if (this.GetAreas() == null)
			{
				result = new CellRange(this.worksheet, this.area, this.GetAxisKind());
			}
			else
			{
				result = new CellRange.MultiAreaRange(this.worksheet, (AreaRef[])this.GetAreas().Clone(), this.GetAxisKind());
			}
			return result;
		}

		internal CellRange(Worksheet2 sheet, int row, int column)
		{
			this.area.TopLeft.SetRow(row);
			this.area.BottomRight.SetRow(row);
			this.area.TopLeft.SetColumn(column);
			this.area.BottomRight.SetColumn(column);
			this.worksheet = sheet;
		}

		internal CellRange(Worksheet2 sheet, AreaRef range)
		{
			this.area = range;
			this.worksheet = sheet;
		}

		internal CellRange(Worksheet2 sheet, AreaRef range, AxisKind axisKind)
		{
			this.worksheet = sheet;
			this.area = range;
			this.SetAxisKind(axisKind);
		}

		/// <summary>
		/// Puts the same areas on another sheet. With more than one area, this range must be a
		/// MultiAreaRange for the cast to work.
		/// </summary>
		internal CellRange RebindToSheet(Worksheet2 sheet)
		{
			CellRange result;
			if (this.AreaCount() == 1)
			{
				result = new CellRange(sheet, this);
			}
			else
			{
				result = new CellRange.MultiAreaRange(sheet, ((MultiAreaRange)this).GetAreas(), this.GetAxisKind());
			}
			return result;
		}

		private CellRange(Worksheet2 sheet, CellRange source)
		{
			this.worksheet = sheet;
			this.area = source.area;
		}

		internal static CellRange FromAreas(Worksheet2 sheet, List<AreaRef> areas)
		{
			return new CellRange.MultiAreaRange(sheet, areas.ToArray());
		}

		/// <summary>
		/// The set must not be empty, because the first area is read without checking MoveNext. One
		/// area gives a plain CellRange. More give a MultiAreaRange in enumeration order.
		/// </summary>
		internal static CellRange FromRangeSet(Worksheet2 sheet, RangeSet set)
		{
			RangeSet.RangeSetEnumerator enumerator = new RangeSet.RangeSetEnumerator(set);
			int count = set.Count();
			enumerator.MoveNext();
			AreaRef first;
			enumerator.GetCurrent(out first);
			CellRange result;
			if (count == 1)
			{
				result = new CellRange(sheet, first);
			}
			else
			{
				AreaRef[] areas = new AreaRef[count - 1 + 1];
				areas[0] = first;
				int index = 1;
				while (enumerator.MoveNext())
				{
					int current = index;
					index++;
					enumerator.GetCurrent(out areas[current]);
				}
				result = new CellRange.MultiAreaRange(sheet, areas);
			}
			return result;
		}

		/// <summary>
		/// Splits the address at spaces and parses each token as an R1C1 area. A token that does
		/// not parse is reported through ReportParseError and left out. Example: "R1C1 R2C2:R3C3"
		/// gives two areas. The list is only created at the second area, with the first area added
		/// to it first.
		/// </summary>
		internal static CellRange ParseAddress(Worksheet2 sheet, HeaderCodeMap resolver, string address)
		{
			AreaRef first = default(AreaRef);
			List<AreaRef> list = null;
			int i = 0;
			int count = 0;
			CellContext context = sheet.Context;
			while (i < address.Length)
			{
				context.ParseBuffer.SetLength(0);
				AreaRef parsed;
				TextCursor cursor;
				do
				{
					char c = address[i++];
					if (c == ' ')
					{
						break;
					}
					context.ParseBuffer.Append(c);
				}
				while (i != address.Length);
				cursor = new TextCursor(resolver, context.ParseBuffer);
				if (cursor.TryParseArea(0, 0, out parsed, ReferenceStyle.R1C1, false, false))
				{
					if (count == 0)
					{
						first = parsed;
					}
					else
					{
						if (list == null)
						{
							list = new List<AreaRef>();
							list.Add(first);
						}
						list.Add(parsed);
					}
					count++;
				}
				else
				{
					context.ReportParseError();
				}
			}
			CellRange result;
			if (count == 1)
			{
				result = new CellRange(sheet, first);
			}
			else
			{
				result = CellRange.FromAreas(sheet, list);
			}
			return result;
		}

		[SpecialName]
		internal bool IsRowRange()
		{
			// True when the axis kind has the Primary flag.
			return (this.GetAxisKind() & AxisKind.Primary) != AxisKind.None;
		}

		[SpecialName]
		internal bool HasCharacterRun()
		{
			return this.rangeFormat != null && this.rangeFormat.IsCurrentStyle();
		}

		[SpecialName]
		internal bool IsColumnRange()
		{
			return (this.GetAxisKind() & AxisKind.Secondary) != AxisKind.None;
		}

		[SpecialName]
		internal bool IsSingleCell()
		{
			// True only for one cell with no extra area array.
			return this.area.IsSingleCell() && this.GetAreas() == null;
		}

		[SpecialName]
		internal HeaderCodeMap GetAddressResolver()
		{
			return this.worksheet.GetResolver();
		}

		[SpecialName]
		internal virtual int AreaCount()
		{
			return 1;
		}

		[SpecialName]
		internal Worksheet2 GetWorksheet2()
		{
			return this.worksheet;
		}

		internal void RequireSingleCell()
		{
			if (!this.IsSingleCell())
			{
				throw new InvalidOperationException("Active cell range must be a single cell.");
			}
		}

		internal void RequireSameSheet(IRange other)
		{
			if (this.worksheet != other.Worksheet)
			{
				throw new InvalidOperationException("Unable to perform operation on separate sheets.");
			}
		}

		/// <summary>
		/// Selects the rows covered by each area in turn, starting with the area field.
		/// </summary>
		internal void SelectCells()
		{
			this.worksheet.SelectRows(this.area.FirstRow(), this.area.LastRow());
			int index = 1;
			while (index < this.AreaCount())
			{
				AreaRef current = this.GetAreaAt(index);
				this.worksheet.SelectRows(current.FirstRow(), current.LastRow());
				index++;
			}
		}

		/// <summary>
		/// The area array starts at index 1, because its element 0 is the area field that was
		/// already checked.
		/// </summary>
		internal bool ContainsCell(int row, int column)
		{
			if (this.area.Contains(row, column))
			{
				return true;
			}
			AreaRef[] areas = this.GetAreas();
			if (areas != null)
			{
				int index = 0;
				while (++index < areas.Length)
				{
					if (areas[index].Contains(row, column))
					{
						return true;
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Searches the areas in a circle from areaIndex and wraps to 0. Example: with 3 areas and
		/// areaIndex 2, it checks 2, 0, 1. On a hit it updates areaIndex. On a miss it leaves
		/// areaIndex unchanged and returns false.
		/// </summary>
		internal bool FindNextCell(int row, int column, ref int areaIndex)
		{
			int index = areaIndex;
			int count = this.AreaCount();
			do
			{
				AreaRef current = this.GetAreaAt(index);
				if (current.Contains(row, column))
				{
					areaIndex = index;
					return true;
				}
				index++;
				if (index == count)
				{
					index = 0;
				}
			}
			while (index != areaIndex);
			return false;
		}

		/// <summary>
		/// Areas are compared in order, so the same areas in a different order are not equal. Sheet
		/// and axis kind must also match.
		/// </summary>
		internal bool EqualsRange(CellRange other)
		{
			if (this.area.SameAs(ref other.area))
			{
				if (this.GetAxisKind() == other.GetAxisKind())
				{
					if (this.worksheet == other.worksheet)
					{
						AreaRef[] areas = this.GetAreas();
						AreaRef[] otherAreas = other.GetAreas();
						if (areas == null)
						{
							return otherAreas == null;
						}
						if (otherAreas != null && areas.Length == otherAreas.Length)
						{
							int index = 1;
							while (index < areas.Length)
							{
								if (!areas[index].SameAs(ref otherAreas[index]))
								{
									return false;
								}
								index++;
							}
							return true;
						}
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Like CopyRange, but every area copy is canonicalized before it goes into the new range.
		/// </summary>
		internal CellRange Clone3()
		{
			CellRange result;
			if (this.GetAreas() == null)
			{
				AreaRef copy = this.area;
				copy.Canonicalize();
				result = new CellRange(this.worksheet, copy, this.GetAxisKind());
			}
			else
			{
				AreaRef[] areas = new AreaRef[this.GetAreas().Length - 1 + 1];
				int index = 0;
				do
				{
					AreaRef copy = this.GetAreas()[index];
					copy.Canonicalize();
					areas[index] = copy;
					index++;
				}
				while (index < this.GetAreas().Length);
				result = new CellRange.MultiAreaRange(this.worksheet, areas, this.GetAxisKind());
			}
			return result;
		}

		internal void CopyFormulas(CellRange source)
		{
			CellContext context = this.worksheet.Context;
			// Moves formulas only when the source uses this context's engine, its workbook is
			// owned by the context, and the workbook still contains the source sheet. Otherwise it
			// quietly does nothing.
			if (source.GetEngine() == context && context.Owns((IWorkbook)source.worksheet.workbook))
			{
				if (source.worksheet.workbook.Contains(source.worksheet))
				{
					new Calc.RangeMover(source.worksheet, source.area.FirstRow(), source.area.FirstColumn(), source.area.LastRow(), source.area.LastColumn(), this.worksheet, this.area.FirstRow(), this.area.FirstColumn(), this.area.LastRow(), this.area.LastColumn()).Move();
				}
			}
		}

		/// <summary>
		/// Clears the locked flag on each locked cell, but only while the sheet protects its
		/// contents. The loop ends when CurrentCell returns null after FlushCell.
		/// </summary>
		internal void UnlockProtectedCells()
		{
			if (this.worksheet.ProtectContents)
			{
				CellRange.RangeCursor cursor = new CellRange.RangeCursor(this, false);
				while (cursor.CurrentCell() != null)
				{
					if (cursor.CurrentCell().IsLocked())
					{
						CellEditor editor = cursor.ResolveCell();
						editor.SetLocked(false);
						editor.SetModified(true);
					}
					cursor.FlushCell();
				}
			}
		}

		internal string GetRangeText()
		{
			AreaRef bounds = this.area;
			// Full columns or rows are cut at the last row or column of the worksheet's
			// selectionRange, which is read after UpdateUsedArea, instead of running to the sheet
			// edge.
			if (bounds.IsEntireColumns() || bounds.IsEntireRows())
			{
				this.worksheet.UpdateUsedArea();
				if (bounds.IsEntireColumns())
				{
					bounds.SetLastRow(this.worksheet.selectionRange.LastRow());
				}
				if (bounds.IsEntireRows())
				{
					bounds.SetLastColumn(this.worksheet.selectionRange.LastColumn());
				}
			}
			return this.worksheet.GetRangeText(bounds.FirstRow(), bounds.FirstColumn(), bounds.LastRow(), bounds.LastColumn());
		}

		internal ChangeLog GetChangeLog()
		{
			return this.worksheet.GetChangeLog();
		}

		/// <summary>
		/// Index 0 is the area field. Any other index needs the area array, so it only works on
		/// multi-area ranges.
		/// </summary>
		internal AreaRef GetAreaAt(int index)
		{
			AreaRef result;
			if (index == 0)
			{
				result = this.area;
			}
			else
			{
				result = this.GetAreas()[index];
			}
			return result;
		}

		internal void SetOutlineLevel(int delta)
		{
			this.ThrowIfLocked();
			this.ValidateOutline();
			this.worksheet.PrepareEdit();
			bool changed = false;
			// The Primary flag changes the outline over the range's columns in cellFlags. The
			// Secondary flag changes it over its rows in cellFormats. Both can apply to one range.
			if ((this.GetAxisKind() & AxisKind.Primary) != AxisKind.None)
			{
				changed = this.worksheet.ChangeOutlineLevel(ref this.worksheet.cellFlags, this.area.FirstColumn(), this.area.LastColumn(), delta);
				this.worksheet.displayOptions.SetColumnDirty(true);
			}
			if ((this.GetAxisKind() & AxisKind.Secondary) != AxisKind.None)
			{
				changed |= this.worksheet.ChangeOutlineLevel(ref this.worksheet.cellFormats, this.area.FirstRow(), this.area.LastRow(), delta);
				this.worksheet.displayOptions.SetRowDirty(true);
			}
			// When neither outline level changed, for example when ungrouping at the lowest level,
			// the method throws and NotifyChanged is not called.
			if (!changed)
			{
				throw new InvalidOperationException("Outline level cannot be set " + ((delta > 0) ? "higher." : "lower."));
			}
			this.NotifyChanged(CalcFlags.Outline);
		}
	}
}
