/*
 * Stores one column's cells as runs (Block) of consecutive rows that share a kind, each run
 * pointing at CellOffset into the array for that kind: doubleValues for numbers, intValues for
 * string-storage ids and flag codes, and objectValues for formula cells. Block methods place a row
 * inside a run, clip row ranges to it, split or trim it when cells are cleared or rows deleted,
 * and read, format, sum or enumerate its values. CellValue2 is a detached copy of one cell filled
 * by ReadCell, which can then be converted or written into another CellBlock. BlockAllocator hands
 * out BlockEntry slots from a free list threaded through the entries' own nextIndex fields. The
 * split and trim paths take a ref handle and move it to a run that still exists after a run is
 * removed or inserted.
 */
using System;

using SpreadsheetGear;
using SpreadsheetGear.Advanced.Cells;

internal partial class CellBlock : ColumnBase
{
	internal partial struct BlockEntry
	{
		/// <summary>
		/// Any Mode below 3 counts as active, negative values included.
		/// </summary>
		internal bool IsActive()
		{
			return Mode < 3;
		}

		/// <summary>
		/// One past Last, but never less than Start: Start 5, Last 2 gives 5; Start 5, Last 9 gives
		/// 10.
		/// </summary>
		internal int ComputeEnd()
		{
			return Math.Max(Last + 1, Start);
		}

		/// <summary>
		/// Slot 0 is the null link of the free list, so index 0 is never returned by Allocate.
		/// </summary>
		internal struct BlockAllocator
		{
			internal CellBlock.BlockEntry[] blocks;
			internal readonly CellContext owner;

			internal BlockAllocator(CellContext context)
			{
				owner = context;
				// The shared start-up array has only slot 0, so the free list starts empty and the
				// first Allocate call grows it.
				blocks = EmptyBlocks;
				freeHead = 0;
			}

			internal int Allocate()
			{
				// After Grow, freeHead is the old length, which is at least 1, so the second pass
				// always returns a slot.
				while (true)
				{
					int head = freeHead;
					if (head != 0)
					{
						freeHead = blocks[head].nextIndex;
						return head;
					}
					Grow();
				}
			}

			/// <summary>
			/// Pushes the slot on the head of the free list, so the next Allocate hands this same
			/// index out again.
			/// </summary>
			internal void Free(int index)
			{
				blocks[index].SetNextIndex(freeHead);
				freeHead = index;
			}

			private void Grow()
			{
				int length = blocks.Length;
				// Grows by half, and by at least one slot: length 1 becomes 2, 2 becomes 3, 4
				// becomes 6.
				Array.Resize<BlockEntry>(ref blocks, Math.Max(length + 1, length + (length >> 1)));
				// Grow runs only when the free list is empty, so overwriting freeHead here drops
				// no free slots.
				freeHead = length;
				BlockEntry[] array = blocks;
				// Links the new slots in ascending order; the last one points to 0, which ends the
				// list.
				for (int i = length; i < array.Length; i++)
				{
					array[i].SetNextIndex(i + 1);
				}
				array[array.Length - 1].SetNextIndex(0);
			}

			private int freeHead;
			private static BlockEntry[] EmptyBlocks = new BlockEntry[1];
		}
	}

	/// <summary>
	/// Only the field that matches kind is filled by ReadCell; the other fields keep whatever they
	/// held before.
	/// </summary>
	internal struct CellValue2
	{
		internal int Index()
		{
			return index;
		}

		internal void SetIndex(int value)
		{
			index = value;
		}

		internal double number;
		internal Worksheet2.Cell formula;
		internal int index;
		internal CellKind kind;
		internal bool IsFormula()
		{
			return kind == CellKind.Object;
		}

		internal bool IsBlank()
		{
			return kind == CellKind.Empty2;
		}

		internal void SetBlank()
		{
			kind = CellKind.Empty2;
		}

		/// <summary>
		/// Copies this cell into target at targetRow. Strings are imported into the target's
		/// storage and reference-counted before being stored, and flag codes are stored as they
		/// are. Formula cells are copied from source at sourceRow as a one-cell range, and only
		/// this case can return true (the value of adjust).
		/// </summary>
		internal bool EvaluateInto(CellBlock source, int sourceRow, CellBlock target, int targetRow, bool adjust, Calc.CalcContext calcContext, bool notify, bool reserved)
		{
			switch (kind)
			{
			case CellKind.Number2:
				target.StoreNumber(targetRow, number, notify);
				break;
			case CellKind.Integer:
			{
				CellStorage storage = target.Storage();
				// The string id is local to the source store, so it is mapped into the target
				// store first; AddReference then records the target cell as a user before
				// StoreString writes the id.
				int stringIndex = storage.Import(target.StoreId(), source.StoreId(), index);
				storage.AddReference(stringIndex, target, targetRow);
				target.StoreString(targetRow, stringIndex, notify);
				break;
			}
			case CellKind.Object:
				target.CopyRangeFrom(source, sourceRow, targetRow, 1, 1, true, adjust, calcContext, notify, true, true);
				return adjust;
			default:
				target.StoreFlag(targetRow, Index(), notify);
				break;
			}
			return false;
		}

		/// <summary>
		/// Meaningful only for formula cells, since only they fill the formula field; it returns
		/// the Style of the entry the formula points at.
		/// </summary>
		internal Calc.EvalResult ResolveFormula(CellBlock.BlockEntry[] entries)
		{
			return entries[formula.EntryIndex()].Style();
		}

		/// <summary>
		/// Turns the snapshot into an evaluation result through the workbook's EvalContext. Strings
		/// are first appended into a context text buffer, and flag codes become a boolean when
		/// IsBooleanValue accepts them and an error otherwise. Blank cells give null.
		/// </summary>
		internal Calc.EvalResult ToValue(CellBlock block, Workbook2 workbook)
		{
			EvalContext evalContext = workbook.GetEvalContext();
			switch (kind)
			{
			case CellKind.Number2:
				return evalContext.FromNumber(number);
			case CellKind.Integer:
			{
				CellStorage storage = block.Storage();
				storage.AppendTo(index, ref workbook.context.text);
				return evalContext.FromText(ref block.Context().text, workbook);
			}
			case CellKind.Object:
				return formula.GetResult(workbook.context);
			case CellKind.Flag:
				if (!IsBooleanValue(Index()))
				{
					return evalContext.FromError(ToValueError(Index()));
				}
				return evalContext.FromBoolean(IsNonZero(Index()));
			default:
				return null;
			}
		}

		/// <summary>
		/// Formula cells report their formula's own kind. Every kind not listed, blanks included,
		/// goes through the flag-code test on index.
		/// </summary>
		internal Worksheet2.CellValueKind ValueKind()
		{
			switch (kind)
			{
			case CellKind.Number2:
				return Worksheet2.CellValueKind.Text2;
			case CellKind.Integer:
				return Worksheet2.CellValueKind.Error2;
			case CellKind.Object:
				return formula.ValueKind();
			default:
				if (!IsBooleanValue(Index()))
				{
					return Worksheet2.CellValueKind.Error;
				}
				return Worksheet2.CellValueKind.Number2;
			}
		}

		/// <summary>
		/// Reads nothing from this snapshot; it forwards to the run the cursor's BlockIndex selects
		/// in block.
		/// </summary>
		internal SparseMap EvaluateReference(CellBlock block, ref Cursor cursor, ref SparseMap text, bool flag)
		{
			return block.blocks.items[cursor.BlockIndex].GetReference(block, cursor.Position, ref text, flag);
		}

		/// <summary>
		/// Strings, flags and blanks read as 0.0; only numbers and formula results give a real
		/// value.
		/// </summary>
		internal double AsNumber()
		{
			switch (kind)
			{
			case CellKind.Number2:
				return number;
			case CellKind.Object:
				return formula.AsNumber();
			default:
				return 0.0;
			}
		}

		internal void SetNumber(double value)
		{
			kind = CellKind.Number2;
			number = value;
		}

		/// <summary>
		/// Errors are stored as flag cells whose index is the byte code from ErrorToByte.
		/// </summary>
		internal void SetError(SpreadsheetGear.ValueError error)
		{
			kind = CellKind.Flag;
			SetIndex((int)CellBlock.ErrorToByte(error));
		}
	}

	internal partial struct Block
	{
		/// <summary>
		/// The row of this run's first cell.
		/// </summary>
		internal int Start;
		internal int Count;
		/// <summary>
		/// Index of the first cell's value in the kind's array; the value for row r is at
		/// CellOffset + (r - Start).
		/// </summary>
		internal int CellOffset;
		/// <summary>
		/// Chooses the array: Number2 uses doubleValues, Object uses objectValues, and the other
		/// kinds use intValues.
		/// </summary>
		internal CellKind Kind;
		internal static readonly object[] Sentinels;
		internal static readonly object Marker1;
		internal static readonly object Marker2;
		internal static readonly object Marker3;
		internal static readonly object Marker4;
		internal static readonly object Marker5;
		internal static readonly object Marker6;
		internal static readonly object Marker7;
		internal static readonly object Marker8;
		internal static readonly object Marker9;

		/// <summary>
		/// Three-way compare of the cursor's row with the run: -1 before it, 1 after it, 0 inside,
		/// and only 0 fills the cursor. With Start 10 and Count 3, row 12 gives 0 with Offset
		/// CellOffset + 2, and row 13 gives 1.
		/// </summary>
		internal int LocateCell(ref Cursor cursor)
		{
			int offset = cursor.Position - Start;
			if (offset >= 0)
			{
				if (offset < Count)
				{
					cursor.Offset = CellOffset + offset;
					cursor.Kind = Kind;
					return 0;
				}
				return 1;
			}
			return -1;
		}

		internal int ClipFrame(ref EvalContext.EvalArgs args)
		{
			// Counts the rows of the run at or before args.last, kept between 0 and Count: with
			// Start 10 and Count 5, last 12 gives 3, last 8 gives 0 and last 20 gives 5.
			int count = Math.Max(Math.Min(args.last - Start + 1, Count), 0);
			args.cursor.Position = Start;
			args.cursor.Offset = CellOffset;
			args.cursor.Kind = Kind;
			return count;
		}

		internal int ClipToRow(ref Cursor cursor, int row)
		{
			int count = Math.Max(Math.Min(row - Start + 1, Count), 0);
			cursor.Position = Start;
			cursor.Offset = CellOffset;
			cursor.Kind = Kind;
			return count;
		}

		/// <summary>
		/// If the cursor is still before the run, returns the length of the empty gap up to the run
		/// start or to args.last, whichever comes first, and marks the cursor Empty2. Position 4,
		/// Start 10 and last 7 give min(8, 10) - 4 = 4 empty rows.
		/// </summary>
		internal int ClipFrameToRow(ref EvalContext.EvalArgs args, int blockIndex)
		{
			if (args.cursor.Position < Start)
			{
				int gap = Math.Min(args.last + 1, Start) - args.cursor.Position;
				args.cursor.Kind = CellKind.Empty2;
				return gap;
			}
			int count = Math.Min(args.last - Start + 1, Count);
			args.cursor.Offset = CellOffset;
			args.cursor.Kind = Kind;
			args.cursor.BlockIndex = blockIndex;
			return count;
		}

		/// <summary>
		/// Same gap-or-run split as ClipFrameToRow, bounded by row instead of args.last.
		/// </summary>
		internal int ClipRowRange(ref Cursor cursor, int row, int blockIndex)
		{
			if (cursor.Position < Start)
			{
				int gap = Math.Min(row + 1, Start) - cursor.Position;
				cursor.Kind = CellKind.Empty2;
				return gap;
			}
			int count = Math.Min(row - Start + 1, Count);
			cursor.Offset = CellOffset;
			cursor.Kind = Kind;
			cursor.BlockIndex = blockIndex;
			return count;
		}

		/// <summary>
		/// There is no lower-bound check, so the cursor's row must not be before Start; past the
		/// end the cursor is marked Empty2.
		/// </summary>
		internal CellKind Advance(ref Cursor cursor)
		{
			int offset = cursor.Position - Start;
			if (offset < Count)
			{
				cursor.Offset = CellOffset + offset;
				return cursor.Kind = Kind;
			}
			return cursor.Kind = CellKind.Empty2;
		}

		internal bool SameAs(ref Block other)
		{
			return Start == other.Start && Count == other.Count && CellOffset == other.CellOffset && Kind == other.Kind;
		}

		/// <summary>
		/// Builds display text for row. On a sheet with protected contents, cells whose style is
		/// hidden give the empty map. Numbers use the cell's number format; formulas format
		/// themselves; flag codes go through FormatValue with the sheet locale. Rows past the run
		/// also give the empty map.
		/// </summary>
		internal void GetValue(CellBlock block, int row, bool flag, out SparseMap text)
		{
			Worksheet2 worksheet = block.worksheet;
			int column = block.column;
			if (!worksheet.ProtectContents || !worksheet.GetCellStyle(row, column).IsHidden())
			{
				int offset = row - Start;
				if (offset < Count)
				{
					CellKind kind = Kind;
					switch (kind)
					{
					case CellKind.Number2:
						worksheet.FormatNumber(worksheet.GetCellStyle(row, column).NumberFormat(), block.doubleValues.data[CellOffset + offset], out text);
						return;
					case CellKind.Integer:
					{
						CellContext context = worksheet.context;
						if (!worksheet.GetCellStyle(row, column).HasQuotePrefix())
						{
							block.Storage().AppendTo(block.intValues.data[CellOffset + offset], ref context.text);
						}
						else
						{
							// A quote-prefixed string is shown with a leading apostrophe and its
							// raw text.
							context.text.Append('\'');
							block.Storage().AppendRawTo(block.intValues.data[CellOffset + offset], ref context.text);
						}
						text = context.text;
						return;
					}
					case CellKind.Object:
						block.objectValues.data[CellOffset + offset].Format(worksheet.context, row, flag, out text);
						return;
					}
					worksheet.context.text.Replace(CellBlock.FormatValue(block.intValues.data[CellOffset + offset], worksheet.Locale()));
					text = worksheet.context.text;
					return;
				}
			}
			text = SparseMap.Empty2;
		}

		/// <summary>
		/// Appends the cell's text to the caller's text: numbers in the context culture, strings
		/// raw with no apostrophe, flags through FormatValue. Rows past the run append nothing.
		/// </summary>
		internal void WriteReference(ref EvalContext.EvalArgs args, CellBlock block, int row, ref SparseMap text, ReferenceStyle style, bool flag)
		{
			Worksheet2 worksheet = block.worksheet;
			CellContext context = worksheet.GetContext();
			int offset = row - Start;
			if (offset < Count)
			{
				switch (Kind)
				{
				case CellKind.Number2:
					text.AppendNumber(block.doubleValues.data[CellOffset + offset], context.Culture());
					return;
				case CellKind.Integer:
					block.Storage().AppendRawTo(block.intValues.data[CellOffset + offset], ref text);
					return;
				case CellKind.Object:
					block.objectValues.data[CellOffset + offset].WriteReference(context, ref args, row, ref text, style, flag);
					return;
				default:
					text.Append(CellBlock.FormatValue(block.intValues.data[CellOffset + offset], worksheet.Locale()));
					return;
				}
			}
		}

		/// <summary>
		/// Inclusive last row; an empty run gives Start - 1.
		/// </summary>
		internal int End()
		{
			return Start + Count - 1;
		}

		internal Block(CellKind kind, int start)
		{
			Start = start;
			Kind = kind;
			Count = 0;
			CellOffset = 0;
		}

		internal Block(CellKind kind, int start, int cellOffset, int count)
		{
			Start = start;
			Kind = kind;
			CellOffset = cellOffset;
			Count = count;
		}

		internal bool Contains(int row)
		{
			return row >= Start && row < Start + Count;
		}

		internal int ToOffset(int row)
		{
			return CellOffset + (row - Start);
		}

		/// <summary>
		/// True only when row lies in the run, maps to exactly cellOffset, and the run holds
		/// formulas.
		/// </summary>
		internal bool HasFormulaAt(int row, int cellOffset)
		{
			int offset = row - Start;
			return offset >= 0 & offset < Count & CellOffset + offset == cellOffset & Kind == CellKind.Object;
		}

		internal bool HasReferenceAt(int row, int cellOffset)
		{
			int offset = row - Start;
			return offset >= 0 & offset < Count & CellOffset + offset == cellOffset & Kind == CellKind.Integer;
		}

		/// <summary>
		/// Moves the run by delta rows. For formulas, each entry is shifted once even when it spans
		/// several cells.
		/// </summary>
		internal void ShiftRows(CellBlock block, int delta)
		{
			Start += delta;
			if (Kind == CellKind.Object)
			{
				Worksheet2.Cell[] cells = block.objectValues.data;
				for (int i = 0; i < Count; i++)
				{
					int entryIndex = cells[CellOffset + i].EntryIndex();
					BlockEntry[] entries = block.Entries();
					// Skips the remaining cells of this entry: an entry over 3 rows adds 2 here,
					// and the loop's i++ lands on the next entry.
					i += entries[entryIndex].End - entries[entryIndex].Start;
					entries[entryIndex].ShiftForward(delta);
				}
			}
		}

		/// <summary>
		/// Adds this run's cells to column statistics. Flag codes 0 and 255 count as booleans,
		/// other codes as errors. For strings, a text shared by n cells adds 1/n per cell, so
		/// uniqueWeight and weightedLength count each distinct string about once.
		/// </summary>
		internal void CountCells(CellBlock block, ref long numberCount, ref long formulaCount, ref long formulaStartCount, ref long stringCount, ref long booleanCount, ref long errorCount, ref long stringLength, ref long byteCount, ref long sbyteCount, ref long ushortCount, ref long shortCount, ref double uniqueWeight, ref double weightedLength)
		{
			CellKind kind = Kind;
			switch (kind)
			{
			case CellKind.Number2:
			{
				numberCount += Count;
				bool notByte = false;
				bool notSByte = false;
				bool notUShort = false;
				bool notShort = false;
				for (int i = 0; i < Count; i++)
				{
					double value = block.doubleValues.data[CellOffset + i];
					// A value counts for a type only while every earlier value in this run fitted
					// it too. Fit means the cast round-trips exactly. For values 3, 300 and 4,
					// byteCount grows by 1 because 300 stops it, and ushortCount grows by 3.
					if (!notByte && (double)(byte)value == value)
					{
						byteCount += 1L;
					}
					else
					{
						notByte = true;
					}
					if (!notSByte && (double)(sbyte)value == value)
					{
						sbyteCount += 1L;
					}
					else
					{
						notSByte = true;
					}
					if (!notUShort && (double)(ushort)value == value)
					{
						ushortCount += 1L;
					}
					else
					{
						notUShort = true;
					}
					if (!notShort && (double)((short)value) == value)
					{
						shortCount += 1L;
					}
					else
					{
						notShort = true;
					}
				}
				return;
			}
			case CellKind.Object:
				formulaCount += Count;
				for (int j = 0; j < Count; j++)
				{
					// Counts only the cells sitting on their entry's first row, so an entry spread
					// over several rows is counted once.
					if (Start + j == block.Entries()[block.objectValues.data[CellOffset + j].EntryIndex()].Start)
					{
						formulaStartCount += 1L;
					}
				}
				return;
			case CellKind.Integer:
			{
				stringCount += Count;
				for (int k = 0; k < Count; k++)
				{
					int id = block.intValues.data[CellOffset + k];
					CellStorage.CellStoreView view = block.Storage().ViewFor(id);
					int slot = CellStorage.SlotOf(id);
					Worksheet2.CellFormat[] formats = view.Formats();
					int length = formats[slot].Length(view);
					uint refCount = formats[slot].RefCount(view);
					stringLength += (long)length;
					uniqueWeight += 1.0 / (double)refCount;
					weightedLength += 1.0 / (double)refCount * (double)length;
				}
				return;
			}
			default:
			{
				for (int l = 0; l < Count; l++)
				{
					int code = block.intValues.data[CellOffset + l];
					if (code == 0 || code == 255)
					{
						booleanCount += 1L;
					}
					else
					{
						errorCount += 1L;
					}
				}
				return;
			}
			}
		}

		/// <summary>
		/// Removes count cells starting at offset and releases their values, without closing the
		/// row gap. The cases are: front cut, whole run (the run is removed and handle moves to the
		/// previous one), tail cut, and middle cut. A middle cut keeps the head and inserts a new
		/// run for the tail. With Start 10, Count 6, CellOffset 100, offset 2 and count 2, the tail
		/// becomes Start 14, CellOffset 104, Count 2, and handle points at it.
		/// </summary>
		internal void SplitRun<T, TOp>(CellBlock block, ref ValueColumn<T, TOp> column, int offset, int count, ref int handle) where TOp : struct, IOperation
		{
			if (offset == 0)
			{
				column.Release(CellOffset, count);
				if (Count != count)
				{
					CellOffset += count;
					Start += count;
					Count -= count;
					return;
				}
				int index = block.blocks.IndexOf(handle);
				block.RemoveBlock(index);
				handle = block.blocks.HandleAt(index - 1);
				return;
			}
			else
			{
				column.Release(CellOffset + offset, count);
				if (offset + count == Count)
				{
					Count -= count;
					return;
				}
				int oldCount = Count;
				Count = offset;
				int nextIndex = block.blocks.IndexOf(handle) + 1;
				block.InsertBlock<T, TOp>(ref column, nextIndex, Kind, Start + offset + count, CellOffset + offset + count, oldCount - (offset + count));
				handle = block.blocks.HandleAt(nextIndex);
				return;
			}
		}

		/// <summary>
		/// Unlike SplitRun, RemoveRange compacts the values and returns the run's new CellOffset,
		/// so the following rows close up. A run left empty is removed, and handle moves to the run
		/// before it.
		/// </summary>
		internal void TrimRun<T, TOp>(CellBlock block, ref ValueColumn<T, TOp> column, int offset, int count, ref int handle) where TOp : struct, IOperation
		{
			CellOffset = column.RemoveRange(CellOffset, Count, offset, count);
			if ((Count -= count) == 0)
			{
				int index = block.blocks.IndexOf(handle);
				block.RemoveBlock(index);
				handle = block.blocks.HandleAt(index - 1);
			}
		}

		internal void RefreshFormulas(CellBlock block)
		{
			if (Kind == CellKind.Object)
			{
				int count = Count;
				Worksheet2.Cell[] cells = block.objectValues.data;
				for (int i = 0; i < count; i++)
				{
					cells[CellOffset + i].Invalidate(block.Context(), Start + i);
				}
			}
		}

		/// <summary>
		/// Row range is turned into run-relative indexes without clipping, so it must lie inside
		/// the run. Formula cells are invalidated and string references are dropped; numbers and
		/// flags need nothing.
		/// </summary>
		internal void NotifyRange(CellBlock block, int row, int count)
		{
			int i = row - Start;
			int last = i + count - 1;
			switch (Kind)
			{
			case CellKind.Object:
			{
				Worksheet2.Cell[] cells = block.objectValues.data;
				while (i <= last)
				{
					cells[CellOffset + i].Invalidate(block.Context(), Start + i);
					i++;
				}
				break;
			}
			case CellKind.Integer:
			{
				int[] ids = block.intValues.data;
				while (i <= last)
				{
					block.Storage().RemoveReference(ids[CellOffset + i], block, Start + i);
					i++;
				}
				break;
			}
			}
		}

		/// <summary>
		/// Null for runs that are not strings and for rows past the end. Rows before Start are not
		/// checked.
		/// </summary>
		internal SparseMap.MapSlot[] GetReferences(CellBlock block, int row)
		{
			if (Kind != CellKind.Integer || row > End())
			{
				return null;
			}
			int id = block.intValues.data[CellOffset + (row - Start)];
			return block.Storage().ViewFor(id).Formats()[CellStorage.SlotOf(id)].Runs(block.Storage(), id);
		}

		/// <summary>
		/// Walks every formula cell from Start to End and expands each cell's entry style into args
		/// between Begin and Finish. Other kinds skip even Begin and Finish.
		/// </summary>
		internal void Enumerate(ref EvalContext.EvalArgs args, CellBlock block)
		{
			if (Kind == CellKind.Object)
			{
				args.Begin(new CellCursor(block, Start, CellOffset));
				while (true)
				{
					args.current.Style().Expand(ref args);
					if (args.current.Position() == End())
					{
						break;
					}
					args.MoveNext();
				}
				args.Finish();
			}
		}

		/// <summary>
		/// Clears the rows of row..row+count-1 that overlap this run, without moving later rows. It
		/// returns false only when the whole range lies before the run. With Start 10, Count 5, row
		/// 12 and count 10, the clipped part is rows 12 to 14, which becomes a SplitRun tail cut.
		/// </summary>
		internal bool TryVisitRange(CellBlock block, int row, int count, ref int handle, bool notify)
		{
			int first = row - Start;
			int last = first + count - 1;
			if (first < 0)
			{
				first = 0;
			}
			if (last >= Count)
			{
				// A range that runs past an empty run leaves it as it is.
				if (Kind == CellKind.Empty2)
				{
					return true;
				}
				last = Count - 1;
			}
			count = last - first + 1;
			if (count > 0)
			{
				switch (Kind)
				{
				case CellKind.Number2:
					SplitRun<double, SegmentSize>(block, ref block.doubleValues, first, count, ref handle);
					break;
				case CellKind.Object:
					// When notify is set, formulas are invalidated and string references dropped
					// while the values are still in place, before SplitRun releases them.
					if (notify)
					{
						Worksheet2.Cell[] cells = block.objectValues.data;
						for (int i = 0; i < count; i++)
						{
							cells[CellOffset + first + i].Invalidate(block.Context(), Start + first + i);
						}
					}
					SplitRun<Worksheet2.Cell, SegmentSize>(block, ref block.objectValues, first, count, ref handle);
					break;
				case CellKind.Integer:
					if (notify)
					{
						int[] ids = block.intValues.data;
						for (int j = 0; j < count; j++)
						{
							block.Storage().RemoveReference(ids[CellOffset + first + j], block, Start + first + j);
						}
					}
					SplitRun<int, SegmentSize>(block, ref block.intValues, first, count, ref handle);
					break;
				default:
					SplitRun<int, SegmentSize>(block, ref block.intValues, first, count, ref handle);
					break;
				}
			}
			else if (last < 0)
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// Deletes rows row..row+count-1 and moves later rows up by count. Example: Start 10, Count
		/// 5, deleting rows 8 to 11 clips to indexes 0 and 1. Start becomes 8, and the remaining
		/// rows 12 to 14 become rows 8 to 10.
		/// </summary>
		internal void VisitRange(CellBlock block, int row, int count, ref int handle)
		{
			int first = row - Start;
			int last = first + count - 1;
			if (first <= 0)
			{
				first = 0;
			}
			if (last >= Count)
			{
				if (Kind == CellKind.Empty2)
				{
					return;
				}
				last = Count - 1;
			}
			int length = last - first + 1;
			if (length > 0)
			{
				// When the deletion begins before the run, the surviving cells start at the
				// deleted range's first row.
				if (row < Start)
				{
					Start = row;
				}
				switch (Kind)
				{
				case CellKind.Number2:
					TrimRun<double, SegmentSize>(block, ref block.doubleValues, first, length, ref handle);
					return;
				case CellKind.Object:
				{
					// Formula entries after the removed cells move back by the full count, each
					// entry once; this happens before TrimRun shifts the cells.
					for (int i = first + length; i < Count; i++)
					{
						int entryIndex = block.objectValues.data[CellOffset + i].EntryIndex();
						block.Entries()[entryIndex].ShiftBack(count);
						i += block.Entries()[entryIndex].End - block.Entries()[entryIndex].Start;
					}
					TrimRun<Worksheet2.Cell, SegmentSize>(block, ref block.objectValues, first, length, ref handle);
					return;
				}
				default:
					TrimRun<int, SegmentSize>(block, ref block.intValues, first, length, ref handle);
					return;
				}
			}
			else if (last < 0)
			{
				// The range lies wholly before the run, so the whole run and its formula entries
				// move up by count.
				Start -= count;
				if (Kind == CellKind.Object)
				{
					Worksheet2.Cell[] cells = block.objectValues.data;
					for (int j = 0; j < Count; j++)
					{
						int entryIndex = cells[CellOffset + j].EntryIndex();
						block.Entries()[entryIndex].ShiftBack(count);
						j += block.Entries()[entryIndex].End - block.Entries()[entryIndex].Start;
					}
				}
			}
		}

		/// <summary>
		/// Adds the run's part of firstRow..lastRow into sum and count. Numbers are added directly,
		/// formulas add through Sum, and strings and flags add nothing. Returns false only when
		/// lastRow is before the run.
		/// </summary>
		internal bool SumRange(CellBlock block, int firstRow, int lastRow, ref double sum, ref int count)
		{
			int last = lastRow - Start;
			if (last < 0)
			{
				return false;
			}
			int first = firstRow - Start;
			if (first < 0)
			{
				first = 0;
			}
			int length = Count;
			if (first < length)
			{
				if (last >= length)
				{
					last = length - 1;
				}
				// From here first and last are array indexes; Start + first - CellOffset turns one
				// back into a row.
				first += CellOffset;
				last += CellOffset;
				switch (Kind)
				{
				case CellKind.Number2:
				{
					double total = sum;
					double[] values = block.doubleValues.data;
					count += last - first + 1;
					while (first <= last)
					{
						total += values[first++];
					}
					sum = total;
					break;
				}
				case CellKind.Object:
				{
					Worksheet2.Cell[] cells = block.objectValues.data;
					while (first <= last)
					{
						cells[first].Sum(block.Context(), Start + first - CellOffset, ref sum, ref count);
						first++;
					}
					break;
				}
				}
			}
			return true;
		}

		private static void AppendValues(ItemList<double> list, Worksheet2.Cell[] cells, int offset, int count)
		{
			int start = list.Count();
			list.SetCount(start + count);
			double[] items = list.Items();
			for (int i = 0; i < count; i++)
			{
				items[start + i] = cells[offset + i].ToDouble();
			}
		}

		/// <summary>
		/// Numbers go to the sink in one AddRange call. Formulas go cell by cell when
		/// RequiresCellwise says so, and otherwise in one AddCells call; strings and flags are not
		/// sent.
		/// </summary>
		internal bool CopyRange(CellBlock block, int firstRow, int lastRow, IDoubleSink sink)
		{
			int last = lastRow - Start;
			if (last < 0)
			{
				return false;
			}
			int first = firstRow - Start;
			if (first < 0)
			{
				first = 0;
			}
			int length = Count;
			if (first < length)
			{
				if (last >= length)
				{
					last = length - 1;
				}
				length = last - first + 1;
				first += CellOffset;
				last += CellOffset;
				switch (Kind)
				{
				case CellKind.Number2:
					sink.AddRange(block.doubleValues.data, first, length);
					return true;
				case CellKind.Object:
				{
					Worksheet2.Cell[] cells = block.objectValues.data;
					if (RequiresCellwise(cells, block.Entries(), firstRow, first, length))
					{
						while (first <= last)
						{
							cells[first].WriteTo(sink);
							first++;
						}
					}
					else
					{
						sink.AddCells(cells, first, length);
					}
					return true;
				}
				}
			}
			return true;
		}

		/// <summary>
		/// Reports the run's part of the range to iterator. Formulas are visited only when
		/// RequiresCellwise is true. Strings are reported only if the iterator wants strings, and
		/// one enumerator is repositioned for each id. Flags are reported only if it wants flags,
		/// and numbers are not reported.
		/// </summary>
		internal bool EnumerateCells(CellBlock block, int firstRow, int lastRow, IRangeIterator iterator)
		{
			int last = lastRow - Start;
			if (last < 0)
			{
				return false;
			}
			int first = firstRow - Start;
			if (first < 0)
			{
				first = 0;
			}
			int length = Count;
			if (first < length)
			{
				if (last >= length)
				{
					last = length - 1;
				}
				length = last - first + 1;
				first += CellOffset;
				last += CellOffset;
				switch (Kind)
				{
				case CellKind.Object:
				{
					Worksheet2.Cell[] cells = block.objectValues.data;
					if (!RequiresCellwise(cells, block.Entries(), firstRow, first, length))
					{
						return true;
					}
					CellContext context = block.Context();
					while (first <= last)
					{
						cells[first].Visit(context, iterator);
						first++;
					}
					return true;
				}
				case CellKind.Integer:
				{
					if (!iterator.WantsStrings())
					{
						return true;
					}
					RangeEnumerator enumerator = new RangeEnumerator(block.Storage());
					int[] ids = block.intValues.data;
					while (first <= last)
					{
						enumerator.SetPosition(ids[first]);
						iterator.OnString(ref enumerator);
						first++;
					}
					return true;
				}
				case CellKind.Flag:
				{
					if (iterator.WantsFlags())
					{
						int[] codes = block.intValues.data;
						while (first <= last)
						{
							iterator.OnFlag(codes[first]);
							first++;
						}
					}
					return true;
				}
				}
			}
			return true;
		}

		/// <summary>
		/// Returns all the run's value slots to the matching array; the run's own fields are left
		/// as they were.
		/// </summary>
		internal void RemoveItems(CellBlock block)
		{
			switch (Kind)
			{
			case CellKind.Number2:
				block.doubleValues.Release(CellOffset, Count);
				return;
			case CellKind.Object:
				block.objectValues.Release(CellOffset, Count);
				return;
			default:
				block.intValues.Release(CellOffset, Count);
				return;
			}
		}

		/// <summary>
		/// Same clipping as SumRange, but it hands each number, and each value a formula cell
		/// yields, to action.
		/// </summary>
		internal bool ForEachNumber(CellBlock block, int firstRow, int lastRow, Action<double> action)
		{
			int last = lastRow - Start;
			if (last < 0)
			{
				return false;
			}
			int first = firstRow - Start;
			if (first < 0)
			{
				first = 0;
			}
			int length = Count;
			if (first < length)
			{
				if (last >= length)
				{
					last = length - 1;
				}
				first += CellOffset;
				last += CellOffset;
				switch (Kind)
				{
				case CellKind.Number2:
				{
					double[] values = block.doubleValues.data;
					while (first <= last)
					{
						action(values[first++]);
					}
					break;
				}
				case CellKind.Object:
				{
					Worksheet2.Cell[] cells = block.objectValues.data;
					while (first <= last)
					{
						cells[first].ForEachNumber(block.Context(), Start + first - CellOffset, action);
						first++;
					}
					break;
				}
				}
			}
			return true;
		}

		/// <summary>
		/// Calls action once per formula entry: after each cell it jumps by the entry's Count, so
		/// an entry spanning rows is seen only at its first cell in range. The jump can overshoot
		/// last, which ends the loop.
		/// </summary>
		internal bool ForEachCell(CellBlock block, int firstRow, int lastRow, CellAction action)
		{
			int last = lastRow - Start;
			if (last < 0)
			{
				return false;
			}
			if (Kind == CellKind.Object)
			{
				int first = firstRow - Start;
				if (first < 0)
				{
					first = 0;
				}
				int length = Count;
				if (first < length)
				{
					if (last >= length)
					{
						last = length - 1;
					}
					first += CellOffset;
					last += CellOffset;
					Worksheet2.Cell[] cells = block.objectValues.data;
					BlockEntry[] entries = block.Entries();
					do
					{
						action(block.Context(), ref cells[first]);
						first += entries[cells[first].EntryIndex()].Count();
					}
					while (first <= last);
				}
			}
			return true;
		}

		/// <summary>
		/// Unlike ForEachCell, calls action on every formula cell in range, including cells of
		/// shared entries.
		/// </summary>
		internal bool ForEachCellPlain(CellBlock block, int firstRow, int lastRow, CellAction action)
		{
			int last = lastRow - Start;
			if (last < 0)
			{
				return false;
			}
			if (Kind == CellKind.Object)
			{
				int first = firstRow - Start;
				if (first < 0)
				{
					first = 0;
				}
				int length = Count;
				if (first < length)
				{
					if (last >= length)
					{
						last = length - 1;
					}
					first += CellOffset;
					last += CellOffset;
					Worksheet2.Cell[] cells = block.objectValues.data;
					do
					{
						action(block.Context(), ref cells[first]);
						first++;
					}
					while (first <= last);
				}
			}
			return true;
		}

		internal bool ForEachCellCursor(CellBlock block, int firstRow, int lastRow, CellAction2 action)
		{
			int last = lastRow - Start;
			if (last < 0)
			{
				return false;
			}
			if (Kind == CellKind.Object)
			{
				int first = firstRow - Start;
				if (first < 0)
				{
					// The cursor needs a real row, so a range starting before the run begins at
					// Start.
					firstRow = Start;
					first = 0;
				}
				int length = Count;
				if (first < length)
				{
					if (last >= length)
					{
						last = length - 1;
					}
					first += CellOffset;
					last += CellOffset;
					CellCursor cursor = new CellCursor(block, firstRow, first);
					while (true)
					{
						// Stops after the cell whose slot is last, so at least one cell is
						// visited.
						action(ref cursor);
						if (cursor.Slot() == last)
						{
							break;
						}
						cursor.Advance();
					}
				}
			}
			return true;
		}

		/// <summary>
		/// Rows before Start are not checked. Past the end the value becomes Empty2 and the result
		/// is false.
		/// </summary>
		internal bool ReadCell(CellBlock block, int row, ref CellValue2 value)
		{
			int offset = row - Start;
			if (offset < Count)
			{
				value.kind = Kind;
				switch (Kind)
				{
				case CellKind.Number2:
					value.number = block.doubleValues.data[CellOffset + offset];
					return true;
				case CellKind.Object:
					value.formula = block.objectValues.data[CellOffset + offset];
					return true;
				case CellKind.Integer:
					value.index = block.intValues.data[CellOffset + offset];
					return true;
				default:
					value.SetIndex(block.intValues.data[CellOffset + offset]);
					return true;
				}
			}
			value.kind = CellKind.Empty2;
			return false;
		}

		/// <summary>
		/// Wraps the cell as an IValue. A formula cell gives a RangeValue that holds the block and
		/// row, not a computed value. Flag codes become boolean or error values, and rows past the
		/// run give null.
		/// </summary>
		internal IValue GetCellValue(CellBlock block, int row)
		{
			int offset = row - Start;
			if (offset < Count)
			{
				switch (Kind)
				{
				case CellKind.Number2:
					return new Worksheet2.NumberValue(block.doubleValues.data[CellOffset + offset]);
				case CellKind.Object:
					return new Worksheet2.RangeValue(block, row);
				case CellKind.Integer:
					return new Worksheet2.SharedStringValue(block.Storage(), block.intValues.data[CellOffset + offset]);
				default:
				{
					int code = block.intValues.data[CellOffset + offset];
					if (CellBlock.IsBooleanValue(code))
					{
						return Worksheet2.ErrorLiteral.Get(CellBlock.IsNonZero(code));
					}
					return Worksheet2.ErrorCodeValue.Get(CellBlock.ToValueError(code));
				}
				}
			}
			return null;
		}

		/// <summary>
		/// Only formula cells get a real cursor; everything else gets EmptyCursor.
		/// </summary>
		internal CellCursor GetCursor(CellBlock block, int row)
		{
			if (row - Start < Count)
			{
				CellKind kind = Kind;
				if (kind == CellKind.Object)
				{
					return new CellCursor(block, row);
				}
			}
			return CellCursor.EmptyCursor();
		}

		internal bool TryGetReference(CellBlock block, int row, ref RangeEnumerator enumerator)
		{
			int offset = row - Start;
			if (offset < Count)
			{
				CellKind kind = Kind;
				if (kind == CellKind.Integer)
				{
					// Points the caller's enumerator at this string id in the block's storage
					// instead of allocating a new one.
					enumerator.Reset(block.Storage(), block.intValues.data[CellOffset + offset]);
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Evaluates the formula at row; null for other kinds and for rows past the run.
		/// </summary>
		internal Calc.EvalResult GetFormula(CellBlock block, int row)
		{
			int offset = row - Start;
			if (offset < Count)
			{
				CellKind kind = Kind;
				if (kind == CellKind.Object)
				{
					return block.objectValues.data[CellOffset + offset].Evaluate(block.Context());
				}
			}
			return null;
		}
	}
}
