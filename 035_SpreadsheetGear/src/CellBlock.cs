/*
 * Stores one column's cells as an ordered list of blocks, each covering consecutive cells of one
 * kind whose values sit in one of three typed arrays (doubleValues, intValues, objectValues)
 * starting at the block's CellOffset. Cells between blocks count as empty, and 1048576 is used as
 * the row count and the "no more cells" result. Navigation starts from FindBlock and steps with
 * blocks.NextIndex; loops over positions start at 1, and a FindBlock result equal to IndexAt(0) is
 * advanced, so position 0 is never read as a data block. Copying runs through CopyRangeFrom, which
 * walks the source blocks, clears target cells facing empty source cells with FillRange, and sends
 * each run by kind to a helper. Every helper first calls PrepareRange to get the target's array
 * offset and only then resolves the source offset and copies. Cursor and RangeEnumerator are small
 * position holders that the rest of the code re-locates with Locate or GetView.
 */
using System;
using System.Diagnostics;

internal partial class CellBlock : ColumnBase
{
	/// <summary>
	/// Copies count contiguous values with no repetition. A negative sourceOffset, passed when
	/// source and target are the same column, is resolved only after PrepareRange has run, so the
	/// offset reflects any layout change PrepareRange made.
	/// </summary>
	private void CopyRangeGeneric<T, TSize>(ref ValueColumn<T, TSize> target, int firstCell, int count, CellKind kind, bool store, CellBlock source, ref ValueColumn<T, TSize> sourceValues, int sourceCell, int sourceOffset) where TSize : struct, IOperation
	{
		// The store flag is passed both as store and as notify, so existing target cells are
		// notified only when storing.
		int targetOffset = PrepareRange<T, TSize>(ref target, firstCell, count, kind, store, store);
		if (sourceOffset < 0)
			sourceOffset = source.GetValueOffset(sourceCell);
		target.CopyValues(sourceValues.Items, sourceOffset, target.Items, targetOffset, count);
	}

	/// <summary>
	/// Fills count target cells by cycling through the first stride source values, so target cell j
	/// reads source value (j mod stride). For example, stride 2 and count 5 read source indexes 0,
	/// 1, 0, 1, 0.
	/// </summary>
	private void CopyIntRunsWithStride(ref ValueColumn<int, SegmentSize> target, int firstCell, int count, CellKind kind, bool store, CellBlock source, ref ValueColumn<int, SegmentSize> sourceValues, int sourceCell, int sourceOffset, int stride, bool copyObjects, Calc.CalcContext context)
	{
		int targetOffset = PrepareRange<int, SegmentSize>(ref target, firstCell, count, kind, store, store);
		if (sourceOffset < 0)
			sourceOffset = source.GetValueOffset(sourceCell);
		int repeatIndex = 0;
		int[] targetItems = target.Items;
		int[] sourceItems = sourceValues.Items;
		for (int j = 0; j < count; j++)
		{
			// Each integer code goes through the storage's Import with both sheets, and the result
			// is registered against the target cell before it is written, so the stored code and
			// its registration refer to the same entry.
			int entryIndex = GetStorage().Import(GetSheet(), source.GetSheet(), sourceItems[sourceOffset + repeatIndex]);
			GetStorage().Register(entryIndex, this, firstCell + j);
			targetItems[targetOffset + j] = entryIndex;
			// Wraps back to the first source value of the pattern after stride cells.
			if (++repeatIndex == stride)
				repeatIndex = 0;
		}
	}

	/// <summary>
	/// Copies formula cells while keeping runs that share one entry. After a fresh CopyCell, up to
	/// pending following source cells whose EntryIndex equals that cell's are copied with
	/// CopyLinked against the returned linkedEntry. Before the next fresh copy, the linked entry's
	/// End is raised to cover the linked cells. The loop exits only from the fresh branch, and
	/// pending is capped at count-done-1, so the last target cell always gets a fresh CopyCell. For
	/// example, with three cells sharing one entry, cell 0 is fresh, cell 1 is linked, and cell 2
	/// is fresh after End is raised to firstCell+1.
	/// </summary>
	private void CopyObjectRuns(ref ValueColumn<Worksheet2.Cell, SegmentSize> target, int firstCell, int count, bool store, CellBlock source, ref ValueColumn<Worksheet2.Cell, SegmentSize> sourceValues, int sourceCell, int sourceOffset, int stride, Calc.CalcContext context, bool copyNotes)
	{
		// Unlike the other helpers, existing target cells are never notified here.
		int targetOffset = PrepareRange<Worksheet2.Cell, SegmentSize>(ref target, firstCell, count, CellKind.Formulas, store, false);
		if (sourceOffset < 0)
			sourceOffset = source.GetValueOffset(sourceCell);
		int repeatIndex = 0;
		Worksheet2.Cell[] sourceItems = sourceValues.Items;
		Worksheet2.Cell[] targetItems = target.Items;
		int sharedEntry = 0;
		int linkedEntry = 0;
		int pending = 0;
		int done = 0;
		while (true)
		{
			// A linked copy is allowed only while pending is positive and the source cell still
			// has the same entry as the last fresh copy.
			if (pending != 0 && sourceValues.ItemAt(sourceOffset + repeatIndex).EntryIndex() == sharedEntry)
			{
				sourceItems[sourceOffset + repeatIndex].CopyLinked(source, sourceCell + repeatIndex, this, firstCell + done, ref targetItems[targetOffset + done], linkedEntry);
				pending--;
				done++;
			}
			else
			{
				// Raises End only when it is smaller, so an entry already reaching further is left
				// alone.
				if (linkedEntry != 0 && Entries()[linkedEntry].End < firstCell + done - 1)
					Entries()[linkedEntry].End = firstCell + done - 1;
				linkedEntry = sourceItems[sourceOffset + repeatIndex].CopyCell(source, sourceCell + repeatIndex, this, firstCell + done, context, ref targetItems[targetOffset + done], targetOffset + done, copyNotes);
				if (++done == count)
					break;
				// Caps the linked run at one less than the context's RowLimit (1048576 without a
				// context) and leaves at least one cell for the closing fresh copy.
				pending = Math.Min((context != null ? context.RowLimit : 1048576) - 1, count - done - 1);
				if (pending > 0)
				{
					sharedEntry = sourceValues.ItemAt(sourceOffset + repeatIndex).EntryIndex();
				}
				else
				{
					// With no room for linking, the link state is dropped so the next cell starts
					// a new CopyCell.
					pending = 0;
					linkedEntry = 0;
				}
			}
			if (++repeatIndex == stride)
				repeatIndex = 0;
		}
	}

	/// <summary>
	/// Same as CopyIntRunsWithStride without repetition: target cell j reads source value j.
	/// </summary>
	private void CopyIntRuns(ref ValueColumn<int, SegmentSize> target, int firstCell, int count, CellKind kind, bool store, CellBlock source, ref ValueColumn<int, SegmentSize> sourceValues, int sourceCell, int sourceOffset, bool copyObjects, Calc.CalcContext context)
	{
		int targetOffset = PrepareRange<int, SegmentSize>(ref target, firstCell, count, kind, store, store);
		if (sourceOffset < 0)
			sourceOffset = source.GetValueOffset(sourceCell);
		int[] sourceItems = sourceValues.Items;
		int[] targetItems = target.Items;
		for (int j = 0; j < count; j++)
		{
			int entryIndex = GetStorage().Import(GetSheet(), source.GetSheet(), sourceItems[sourceOffset + j]);
			GetStorage().Register(entryIndex, this, firstCell + j);
			targetItems[targetOffset + j] = entryIndex;
		}
	}

	/// <summary>
	/// Makes target cells firstCell..firstCell+count-1 belong to a block of the given kind and
	/// returns the array offset for firstCell. Case one: the block holding firstCell, or ending
	/// just before it, has that kind, so it is reused and extended if needed. Case two: firstCell
	/// lies in a gap and the range ends inside a following block of that kind, so that block is
	/// trimmed to start at firstCell. Case three: the range overlaps other cells, so it is emptied
	/// and the call repeated. Otherwise a new block is created after the found one.
	/// </summary>
	private int PrepareRange<T, TSize>(ref ValueColumn<T, TSize> values, int firstCell, int count, CellKind kind, bool store, bool notify) where TSize : struct, IOperation
	{
		// The last target cell must fall within the 1048576-row range.
		ChangeTracker.CheckRange(firstCell + count - 1, 1048576);
		int blockIndex = FindBlock(firstCell);
		Block block = blocks.Items[blockIndex];
		int blockOffset = firstCell - block.Start;
		int nextIndex = 0;
		// Allowing blockOffset equal to Count lets a range that starts right after the block's
		// last cell append to it.
		if (block.Kind == kind && blockOffset <= block.Count)
		{
			if (notify)
			{
				// Only cells already in the block are notified. For example, Count 10, blockOffset
				// 8 and count 5 give an overlap of 2, and extra below is 3.
				int overlap = Math.Min(blockOffset + count, block.Count) - blockOffset;
				if (overlap != 0)
					block.NotifyRange(this, firstCell, overlap);
			}
			int extra = blockOffset + count - block.Count;
			// The whole range already lies inside the block, so its offset is returned directly.
			if (extra <= 0)
				return block.CellOffset + blockOffset;
			// Cells past the block end are emptied first. FillRange can change the block list, so
			// the block is looked up again before Extend grows it to Count+extra.
			FillRange(block.End() + 1, extra, store);
			blockIndex = FindBlock(firstCell);
			return blocks.Items[blockIndex].Extend<T, TSize>(this, ref values, block.Count + extra) + blockOffset;
		}
		if (blockOffset >= block.Count)
		{
			int following = blocks.NextIndex(blockIndex);
			nextIndex = following;
			// The following block must have the same kind, start no later than firstCell+count,
			// and contain the range's last cell, so trimming it back to firstCell covers the whole
			// range.
			if (following < blocks.Items.Length && firstCell + count >= blocks.Items[nextIndex].Start && firstCell + count - 1 <= blocks.Items[nextIndex].End() && blocks.Items[nextIndex].Kind == kind)
			{
				if (notify)
				{
					// Number of range cells already held by the following block, which are the
					// only ones notified.
					int overlap = firstCell + count - blocks.Items[nextIndex].Start;
					if (overlap != 0)
						blocks.Items[nextIndex].NotifyRange(this, blocks.Items[nextIndex].Start, overlap);
				}
				return blocks.Items[nextIndex].Trim<T, TSize>(this, ref values, blocks.Items[nextIndex].Start - firstCell);
			}
		}
		// The range overlaps cells of the found block or of the next block, so it cannot simply
		// become a new block.
		if (blockOffset < block.Count || nextIndex < blocks.Items.Length && firstCell + count - 1 >= blocks.Items[nextIndex].Start)
		{
			FillRange(firstCell, count, store);
			// After FillRange has emptied the range, the call is repeated with store and notify
			// off, because there is nothing left to store or notify.
			return PrepareRange<T, TSize>(ref values, firstCell, count, kind, false, false);
		}
		// The new block goes at the position right after the found block, which keeps blocks
		// ordered by Start.
		return CreateBlock<T, TSize>(ref values, blocks.PositionOf(blockIndex) + 1, kind, firstCell, count);
	}

	/// <summary>
	/// Returns true and sets limit to cell when cell holds a string whose storage slot reports
	/// IsCurrent. A non-current string before the block's last cell returns false with limit set to
	/// cell. In every other case limit is lowered to just before the next block's start, when it
	/// reaches that far, and false is returned.
	/// </summary>
	internal bool TryFindFromCursor(ref Cursor cursor, int cell, ref int limit)
	{
		cursor.Position = cell;
		CellKind kind = Locate(ref cursor);
		int blockEnd = blocks.Items[cursor.BlockIndex].End();
		if (kind == CellKind.Strings && cell <= blockEnd)
		{
			CellStorage storage = GetStorage();
			// For Strings blocks the int array holds a storage code; GetView picks its view and
			// SlotIndex picks the slot in it.
			int code = intValues.Items[cursor.Offset];
			if (storage.GetView(code).Cells()[CellStorage.SlotIndex(code)].IsCurrent())
			{
				limit = cell;
				return true;
			}
			if (cell < blockEnd)
			{
				limit = cell;
				return false;
			}
		}
		int nextIndex = blocks.NextIndex(cursor.BlockIndex);
		if (nextIndex < blocks.Items.Length)
		{
			int nextStart = blocks.Items[nextIndex].Start;
			if (limit >= nextStart)
				limit = nextStart - 1;
		}
		return false;
	}

	internal SparseMap.MapSlot[] GetCells(int cell)
	{
		// The block found for cell supplies the references itself.
		return blocks.Items[FindBlock(cell)].GetReferences(this, cell);
	}

	internal int Length
	{
		// One past the last cell of the last block, so cells of an empty trailing gap are not
		// counted.
		get { return blocks.Items[blocks.LastIndex()].End() + 1; }
	}

	/// <summary>
	/// Returns the last cell of the run holding cell. Inside a block that is the block end. In a
	/// gap it is the cell before the next block. After the last block it is 1048575, the last row.
	/// </summary>
	internal int GetBlockEnd(int cell)
	{
		int blockIndex = FindBlock(cell);
		int blockEnd = blocks.Items[blockIndex].End();
		if (cell <= blockEnd)
			return blockEnd;
		if ((blockIndex = blocks.NextIndex(blockIndex)) < blocks.Items.Length)
			return blocks.Items[blockIndex].Start - 1;
		return 1048575;
	}

	/// <summary>
	/// Returns the first cell after cell that lies in a block, or 1048576 when no block follows.
	/// </summary>
	internal int GetNextStart(int cell)
	{
		cell++;
		int blockIndex = FindBlock(cell);
		if (cell <= blocks.Items[blockIndex].End())
			return cell;
		if ((blockIndex = blocks.NextIndex(blockIndex)) < blocks.Items.Length)
			return blocks.Items[blockIndex].Start;
		return 1048576;
	}

	/// <summary>
	/// Start of the block after the cursor's block, or 1048576 if it is the last one.
	/// </summary>
	internal int GetRunEnd(ref Cursor cursor)
	{
		int nextIndex = blocks.NextIndex(cursor.BlockIndex);
		if (nextIndex >= blocks.Items.Length)
			return 1048576;
		return blocks.Items[nextIndex].Start;
	}

	/// <summary>
	/// Returns the block's Start when cell is inside it, and blockEnd+1, the first cell of the gap,
	/// when cell lies after it.
	/// </summary>
	internal int GetRunLimit(int cell)
	{
		int blockIndex = FindBlock(cell);
		int blockEnd = blocks.Items[blockIndex].End();
		if (cell <= blockEnd)
			return blocks.Items[blockIndex].Start;
		return blockEnd + 1;
	}

	internal int FirstIndex()
	{
		// Position 1 is the first data block, so this is the column's first stored cell.
		return blocks.Items[blocks.IndexAt(1)].Start;
	}

	internal bool HasMoreData(ref EvalContext.EvalArgs args)
	{
		// Non-formula cells always report more data. Formula cells answer through their own
		// HasMore.
		return Locate(ref args.Cursor) != CellKind.Formulas || objectValues.Items[args.Cursor.Offset].HasMore(ref args);
	}

	/// <summary>
	/// Walks runs from FirstRun/NextRun. Formula runs are checked cell by cell and the walk stops
	/// with false and StopPosition set at the first cell whose HasMore fails. Other kinds just
	/// advance the position by the run length. Returns true once past EndPosition or out of runs.
	/// </summary>
	internal bool ReadInto(ref EvalContext.EvalArgs args, Calc.ReadOptions options)
	{
		for (int run = FirstRun(ref args); run != 0; run = NextRun(ref args))
		{
			CellKind kind = args.Cursor.Kind;
			if (kind == CellKind.Formulas)
			{
				Worksheet2.Cell[] cells = objectValues.Items;
				int consumed = 0;
				while (consumed < run)
				{
					if (!cells[args.Cursor.Offset].HasMore(ref args))
					{
						options.StopPosition = args.Cursor.Position;
						return false;
					}
					// Skips to the last cell of the formula's entry, with at least one step. For
					// example, an entry with Last 12 at position 10 steps 3.
					int step = Math.Max(Entries()[cells[args.Cursor.Offset].EntryIndex()].Last - args.Cursor.Position + 1, 1);
					args.Cursor.AdvanceBy(step);
					consumed += step;
				}
			}
			else
			{
				args.Cursor.Position += run;
			}
			if (args.Cursor.Position > args.EndPosition)
				break;
		}
		return true;
	}

	/// <summary>
	/// Copies source cells only into the empty gaps of this column, leaving cells that already hold
	/// data untouched. Each gap is copied with period equal to its length, so nothing repeats. The
	/// store flag is passed on as copyObjects, while store itself is passed as false.
	/// </summary>
	internal void CopyTo(CellBlock source, int sourceCell, int targetCell, int count, bool store)
	{
		while (count > 0)
		{
			int blockIndex = FindBlock(targetCell);
			// Cells from targetCell to the end of its block already hold data and are skipped.
			// When targetCell lies in a gap, this is zero or negative and nothing is skipped.
			int covered = blocks.Items[blockIndex].End() - targetCell + 1;
			if (covered > 0)
			{
				targetCell += covered;
				sourceCell += covered;
				count -= covered;
			}
			int nextIndex = blocks.NextIndex(blockIndex);
			// The gap reaches the next block's start, or the row limit, and is capped at the
			// remaining count.
			int gap = Math.Min(count, (nextIndex < blocks.Items.Length ? blocks.Items[nextIndex].Start : 1048576) - targetCell);
			if (gap > 0)
			{
				CopyRangeFrom(source, sourceCell, targetCell, gap, gap, true, store, null, false, false, true);
				targetCell += gap;
				sourceCell += gap;
				count -= gap;
			}
		}
	}

	/// <summary>
	/// Copies the value of fromCell onto toCell and returns true only when a formula cell was
	/// copied and attached. An empty fromCell empties toCell. When both cells lie in the same
	/// block, the value is written straight into the array; otherwise the kind's setter or
	/// PrepareCell places it.
	/// </summary>
	internal bool AssignCell(int fromCell, int toCell)
	{
		int blockIndex = FindBlock(fromCell);
		Block block = blocks.Items[blockIndex];
		if (fromCell <= block.End())
		{
			if (block.Contains(toCell))
			{
				switch (block.Kind)
				{
					case CellKind.Numbers:
						doubleValues.Items[block.CellOffset + (toCell - block.Start)] = doubleValues.Items[block.CellOffset + (fromCell - block.Start)];
						return false;
					case CellKind.Strings:
					case CellKind.Flags:
						intValues.Items[block.CellOffset + (toCell - block.Start)] = intValues.Items[block.CellOffset + (fromCell - block.Start)];
						return false;
					default:
						objectValues.Items[block.CellOffset + (toCell - block.Start)] = objectValues.Items[block.CellOffset + (fromCell - block.Start)];
						// The copied formula cell is attached to its new cell so it is not left
						// tied to fromCell.
						objectValues.Items[block.CellOffset + (toCell - block.Start)].Attach(this, toCell);
						return true;
				}
			}
			switch (block.Kind)
			{
				case CellKind.Numbers:
					SetNumber(toCell, doubleValues.Items[block.CellOffset + (fromCell - block.Start)], false);
					return false;
				case CellKind.Strings:
					SetStringIndex(toCell, intValues.Items[block.CellOffset + (fromCell - block.Start)], false);
					return false;
				case CellKind.Flags:
					SetFlag(toCell, intValues.Items[block.CellOffset + (fromCell - block.Start)], false);
					return false;
				default:
					int targetOffset = PrepareCell<Worksheet2.Cell, SegmentSize>(ref objectValues, toCell, CellKind.Formulas, false);
					// The source offset is looked up after PrepareCell, so it reflects any layout
					// change PrepareCell made.
					objectValues.Items[targetOffset] = objectValues.Items[GetValueOffset(fromCell)];
					objectValues.Items[targetOffset].Attach(this, toCell);
					return true;
			}
		}
		FillRange(toCell, 1, false);
		return false;
	}

	/// <summary>
	/// Fills count target cells from a source pattern of period cells starting at sourceFirst,
	/// repeating it as needed. remaining counts the cells left in the current pass over the
	/// pattern. Source gaps clear the matching target cells when clearGaps is set. Returns true if
	/// formula cells were copied with copyObjects.
	/// </summary>
	internal bool CopyRangeFrom(CellBlock source, int sourceFirst, int targetCell, int count, int period, bool adjust, bool copyObjects, Calc.CalcContext context, bool store, bool copyNotes, bool clearGaps = true)
	{
		bool copiedObjects = false;
		int remaining = 0;
		int sourceCell = 0;
		int blockIndex = 0;
		Block block = default(Block);
		bool sameSource = object.ReferenceEquals(this, source);
		bool relocate = false;
		while (true)
		{
			if (remaining <= 0)
			{
				do
				{
					// Adds whole periods until remaining is positive. From the start, remaining 0
					// and period 4 give 4, so the source cell below is sourceFirst + 0.
					remaining += period;
				} while (remaining <= 0);
				sourceCell = sourceFirst + (period - remaining);
				// The pass never runs past the cells still to be copied.
				if (remaining > count)
					remaining = count;
				relocate = true;
			}
			if (relocate)
			{
				blockIndex = source.FindBlock(sourceCell);
				// Position 0 is not a data block, so the search moves on to the first real one.
				if (blockIndex == source.blocks.IndexAt(0))
					blockIndex = source.blocks.NextIndex(blockIndex);
			}
			// The first source cell with data at or after sourceCell in this block or the next
			// one, or 1048576 if none.
			int nextStart = 1048576;
			if (blockIndex < source.blocks.Items.Length)
			{
				block = source.blocks.Items[blockIndex];
				if (sourceCell <= block.End())
				{
					nextStart = Math.Max(block.Start, sourceCell);
				}
				else
				{
					int following = source.blocks.NextIndex(blockIndex);
					if (following < source.blocks.Items.Length)
						nextStart = source.blocks.Items[following].Start;
				}
			}
			int gap = Math.Min(nextStart - sourceCell, remaining);
			if (gap > 0)
			{
				// A whole period with no data means every remaining target cell would be empty, so
				// they are all cleared and no objects are reported.
				if (gap == period)
				{
					if (clearGaps)
						FillRange(targetCell, count, store);
					return false;
				}
				if (clearGaps)
					FillRange(targetCell, gap, store);
				count -= gap;
				if (count == 0)
					break;
				sourceCell += gap;
				targetCell += gap;
				remaining -= gap;
				// Writing into the same column can change its block list, so the source block is
				// found again. It is also found again once sourceCell has passed the current
				// block.
				relocate = sameSource || sourceCell > block.End();
			}
			else
			{
				int lastCell = block.End();
				if (lastCell >= sourceCell + remaining)
					lastCell = sourceCell + remaining - 1;
				int sourceOffset = block.CellOffset + (sourceCell - block.Start);
				int run = lastCell - sourceCell + 1;
				// The whole period sits in one block, so a single call covers every repetition.
				// For example, period 3 and count 9 give run 9, copied with stride 3.
				if (run == period)
					run = count;
				if (sameSource)
				{
					// With source and target in one column, the helpers must resolve the source
					// offset themselves after preparing the target.
					sourceOffset = -1;
					if (sourceCell + remaining - 1 >= targetCell)
					{
						int distance = Math.Abs(targetCell - sourceCell);
						if (distance < run)
						{
							if (block.Kind != CellKind.Formulas || copyObjects)
							{
								// Source and target are the same cells, so the kind seen by the
								// switch becomes Codes, which has no case there. Nothing is
								// copied, and only the counters advance past up to remaining
								// cells.
								if (distance == 0)
								{
									block.Kind = CellKind.Codes;
									if (run > remaining)
										run = remaining;
								}
								else
								{
									// Overlapping ranges are copied in steps of their distance, so
									// each step reads cells before they are overwritten.
									run = distance;
								}
							}
							else if (targetCell > sourceCell)
							{
								run = distance;
							}
						}
					}
				}
				switch (block.Kind)
				{
					case CellKind.Numbers:
						if (run >= period)
							CopyRangeRepeated<double, SegmentSize>(ref doubleValues, targetCell, run, CellKind.Numbers, store, source, ref source.doubleValues, sourceCell, sourceOffset, period);
						else
							CopyRangeGeneric<double, SegmentSize>(ref doubleValues, targetCell, run, CellKind.Numbers, store, source, ref source.doubleValues, sourceCell, sourceOffset);
						break;

					case CellKind.Formulas:
						if (copyObjects)
						{
							if (run >= period)
							{
								if (adjust)
									CopyObjectRuns(ref objectValues, targetCell, run, store, source, ref source.objectValues, sourceCell, sourceOffset, period, context, copyNotes);
								else
									CopyRangeRepeated<Worksheet2.Cell, SegmentSize>(ref objectValues, targetCell, run, CellKind.Formulas, store, source, ref source.objectValues, sourceCell, sourceOffset, period);
							}
							else if (adjust)
							{
								CopyObjectRuns(ref objectValues, targetCell, run, store, source, ref source.objectValues, sourceCell, sourceOffset, run, context, copyNotes);
							}
							else
							{
								CopyRangeGeneric<Worksheet2.Cell, SegmentSize>(ref objectValues, targetCell, run, CellKind.Formulas, store, source, ref source.objectValues, sourceCell, sourceOffset);
							}
							copiedObjects = true;
						}
						else
						{
							int copied = 0;
							int cell = sourceCell;
							// Copies formula cells one at a time through CopyInto, wrapping back
							// to sourceFirst when the pattern's end is reached.
							while (copied < run)
							{
								if (cell == sourceFirst + period)
									cell = sourceFirst;
								sourceOffset = source.GetValueOffset(cell);
								source.objectValues.Items[sourceOffset].CopyInto(source, this, targetCell + copied, store);
								copied++;
								cell++;
							}
						}
						break;

					case CellKind.Strings:
						if (run >= period)
						{
							if (adjust)
								CopyIntRunsWithStride(ref intValues, targetCell, run, CellKind.Strings, store, source, ref source.intValues, sourceCell, sourceOffset, period, copyObjects, context);
							else
								CopyRangeRepeated<int, SegmentSize>(ref intValues, targetCell, run, CellKind.Strings, store, source, ref source.intValues, sourceCell, sourceOffset, period);
						}
						else if (adjust)
						{
							CopyIntRuns(ref intValues, targetCell, run, CellKind.Strings, store, source, ref source.intValues, sourceCell, sourceOffset, copyObjects, context);
						}
						else
						{
							CopyRangeGeneric<int, SegmentSize>(ref intValues, targetCell, run, CellKind.Strings, store, source, ref source.intValues, sourceCell, sourceOffset);
						}
						break;

					case CellKind.Flags:
						if (run >= period)
							CopyRangeRepeated<int, SegmentSize>(ref intValues, targetCell, run, CellKind.Flags, store, source, ref source.intValues, sourceCell, sourceOffset, period);
						else
							CopyRangeGeneric<int, SegmentSize>(ref intValues, targetCell, run, CellKind.Flags, store, source, ref source.intValues, sourceCell, sourceOffset);
						break;
				}
				count -= run;
				if (count == 0)
					break;
				sourceCell += run;
				remaining -= run;
				targetCell += run;
				// After the run, the next source block is the following one, unless the column is
				// its own source and must be searched again.
				relocate = sameSource;
				if (!relocate)
					blockIndex = source.blocks.NextIndex(blockIndex);
			}
		}
		return copiedObjects;
	}

	internal void CompactBlocks()
	{
		// Runs RefreshFormulas over every data block, from position 1 on.
		for (int count = BlockCount(), i = 1; i < count; i++)
			blocks.Items[blocks.IndexAt(i)].RefreshFormulas(this);
	}

	internal void FillRange(int firstCell, int count, bool store)
	{
		int blockIndex = FindBlock(firstCell);
		// Empties count cells from firstCell block by block. Each block may move blockIndex and
		// stops the walk by returning false.
		while (blockIndex < blocks.Items.Length && blocks.Items[blockIndex].TryVisitRange(this, firstCell, count, ref blockIndex, store))
			blockIndex = blocks.NextIndex(blockIndex);
	}

	/// <summary>
	/// Visits formula cells between firstCell and lastCell. Each formula cell's Enumerate returns
	/// the next cell to look at, and the loop stays in the block while that cell is inside it.
	/// Other kinds are skipped.
	/// </summary>
	internal void EnumerateRange(int firstCell, int lastCell)
	{
		int cell = firstCell;
		int blockIndex = FindBlock(cell);
		while (blockIndex < blocks.Items.Length)
		{
			int blockStart = blocks.Items[blockIndex].Start;
			int blockEnd = blocks.Items[blockIndex].End();
			CellKind kind = blocks.Items[blockIndex].Kind;
			if (cell < blockStart)
				cell = blockStart;
			if (cell > lastCell)
				break;
			if (cell <= blockEnd && kind == CellKind.Formulas)
			{
				int valueOffset = blocks.Items[blockIndex].CellOffset + (cell - blockStart);
				cell = objectValues.Items[valueOffset].Enumerate(this, firstCell, lastCell, objectValues.Items, valueOffset);
				if (cell <= blockEnd)
					continue;
			}
			blockIndex = blocks.NextIndex(blockIndex);
		}
	}

	internal void ReadAllRuns(ref EvalContext.EvalArgs args)
	{
		for (int count = BlockCount(), i = 1; i < count; i++)
			blocks.Items[blocks.IndexAt(i)].Enumerate(ref args, this);
	}

	/// <summary>
	/// Hands every non-empty data block of the given kind to values.Fill, threading firstCell
	/// through the return value. Strings also accepts Flags blocks, since both keep their values in
	/// intValues.
	/// </summary>
	private void CopyFromArrayOfKind<T, TSize>(ref ValueColumn<T, TSize> values, CellKind kind, T[] source, int firstCell, int count, ref int next, int valuesOffset, int valuesOffsetMax) where TSize : struct, IOperation
	{
		int blockCount = BlockCount();
		Block[] items = blocks.Items;
		for (int i = 1; i < blockCount; i++)
		{
			int blockIndex = blocks.IndexAt(i);
			if (items[blockIndex].Kind == kind || kind == CellKind.Strings && items[blockIndex].Kind == CellKind.Flags)
			{
				if (items[blockIndex].Count != 0)
					firstCell = values.Fill(ref items[blockIndex].CellOffset, ref items[blockIndex].Count, source, firstCell, count, ref next, valuesOffset, valuesOffsetMax);
			}
		}
	}

	internal void ReadDoubles(double[] values, int firstCell, int count, ref int next, int valuesOffset, int valuesOffsetMax)
	{
		CopyFromArrayOfKind<double, SegmentSize>(ref doubleValues, CellKind.Numbers, values, firstCell, count, ref next, valuesOffset, valuesOffsetMax);
	}

	internal void ReadObjects(Worksheet2.Cell[] values, int firstCell, int count, ref int next, int valuesOffset, int valuesOffsetMax)
	{
		CopyFromArrayOfKind<Worksheet2.Cell, SegmentSize>(ref objectValues, CellKind.Formulas, values, firstCell, count, ref next, valuesOffset, valuesOffsetMax);
	}

	internal void ReadIntegers(int[] values, int firstCell, int count, ref int next, int valuesOffset, int valuesOffsetMax)
	{
		CopyFromArrayOfKind<int, SegmentSize>(ref intValues, CellKind.Strings, values, firstCell, count, ref next, valuesOffset, valuesOffsetMax);
	}

	internal static bool IsNonZero(int code)
	{
		return code != 0;
	}

	internal static SpreadsheetGear.ValueError ToValueError(int code)
	{
		// Casts the code straight to ValueError, with no range check.
		return (SpreadsheetGear.ValueError)code;
	}

	/// <summary>
	/// The codes follow the same scheme as BoolToByte: 0 is false, 255 is true, and any other code
	/// is a ValueError.
	/// </summary>
	private static void ApplyCellValue(CellContext context, ref Worksheet2.Cell cell, int code)
	{
		switch (code)
		{
			case 0:
				cell.Set(context, false);
				break;
			case 255:
				cell.Set(context, true);
				break;
			default:
				cell.Set(context, (SpreadsheetGear.ValueError)code);
				break;
		}
	}

	private static string FormatValue(int code, HeaderCodeMap map)
	{
		// Boolean codes are formatted as true or false; every other code is formatted as an error.
		return IsBooleanValue(code) ? map.Format(IsNonZero(code)) : map.Format(ToValueError(code));
	}

	///
	/// <summary>
	/// Returns true if code is 0 or 255.
	/// </summary>
	///
	internal static bool IsBooleanValue(int code)
	{
		return code == 255 || code == 0;
	}

	///
	/// <summary>
	/// Returns 255 or 0 if this is true or false respectively.
	/// </summary>
	///
	internal static byte BoolToByte(bool value)
	{
		return (byte)(value ? 255 : 0);
	}

	internal static byte ErrorToByte(SpreadsheetGear.ValueError value)
	{
		// Reverse of ToValueError for codes that fit in a byte.
		return (byte)value;
	}

	internal void Reset()
	{
		// Storage is released before the remaining blocks are validated.
		ReleaseStorage();
		for (int count = BlockCount(), i = 1; i < count; i++)
			blocks.Items[blocks.IndexAt(i)].Validate(this);
	}

	[Conditional("DEBUG")]
	internal void Validate()
	{
	}

	private void RemoveBlock(int position)
	{
		blocks.RemoveAt(position, 1);
	}

	internal void ApplyToRange(int firstCell, int count)
	{
		// The do-while visits the block found for firstCell even when it is the last one, then
		// continues through every following block. VisitRange may move blockIndex.
		int blockIndex = FindBlock(firstCell);
		int nextIndex;
		do
		{
			blocks.Items[blockIndex].VisitRange(this, firstCell, count, ref blockIndex);
			nextIndex = blocks.NextIndex(blockIndex);
			blockIndex = nextIndex;
		} while (nextIndex < blocks.Items.Length);
	}

	internal void ReleaseStorage()
	{
		// The block list is cleared only when it holds blocks, while all three value arrays are
		// always cleared.
		if (blocks.Count != 0)
			blocks.Clear();
		doubleValues.Clear();
		objectValues.Clear();
		intValues.Clear();
	}

	/// <summary>
	/// Moves every block starting at or after firstCell by shift. A block spanning firstCell is
	/// split there into a head and a tail, and the tail is inserted after the head before it moves.
	/// For example, Start 10 and Count 8 split at 14 give a tail at 14 with Count 4, CellOffset+4,
	/// and a head of Count 4.
	/// </summary>
	internal void SplitBlockAt(int firstCell, int shift)
	{
		int blockIndex = FindBlock(firstCell);
		if (blockIndex == blocks.IndexAt(0))
			blockIndex = blocks.NextIndex(blockIndex);
		while (blockIndex != blocks.Items.Length)
		{
			Block block = blocks.Items[blockIndex];
			int blockStart = block.Start;
			if (firstCell <= blockStart)
			{
				blocks.Items[blockIndex].ShiftRows(this, shift);
			}
			else
			{
				int blockCount = block.Count;
				int blockLast = blockStart + blockCount - 1;
				if (firstCell <= blockLast)
				{
					int splitOffset = firstCell - blockStart;
					Block tail = new Block(block.Kind, firstCell);
					tail.CellOffset = block.CellOffset + splitOffset;
					tail.Count = blockLast - firstCell + 1;
					block.Count -= tail.Count;
					if (block.Kind == CellKind.Formulas)
					{
						int entryIndex = objectValues.Items[tail.CellOffset].EntryIndex();
						// A formula entry that began before the split now spans both parts. It is
						// linked from the side of the larger part: LinkBefore when the tail is no
						// longer than the head, LinkAfter otherwise.
						if (Entries()[entryIndex].Start < tail.Start)
						{
							if (tail.Count <= block.Count)
								Entries()[entryIndex].LinkBefore(entryIndex, tail.Start, tail.Start - 1, blockIndex);
							else
								Entries()[entryIndex].LinkAfter(entryIndex, tail.Start - 1, tail.Start, blockIndex);
						}
					}
					int position = blocks.PositionOf(blockIndex);
					InsertBlock(position + 1, tail);
					// The head's index is read again from its position after InsertBlock, and the
					// stored head is shortened there.
					blockIndex = blocks.IndexAt(position);
					int tailIndex = blocks.NextIndex(blockIndex);
					blocks.Items[blockIndex].Count -= tail.Count;
					blocks.Items[tailIndex].ShiftRows(this, shift);
					// The loop continues after the tail, so the newly shifted tail is not shifted
					// twice.
					blockIndex = tailIndex;
				}
			}
			blockIndex = blocks.NextIndex(blockIndex);
		}
	}

	internal void CollectStatistics(ref long count0, ref long count1, ref long count2, ref long count3, ref long count4, ref long count5, ref long count6, ref long count7, ref long count8, ref long count9, ref long count10, ref double total0, ref double total1)
	{
		// Each data block adds its own tallies into the shared counters.
		for (int count = BlockCount(), i = 1; i < count; i++)
			blocks.Items[blocks.IndexAt(i)].CountCells(this, ref count0, ref count1, ref count2, ref count3, ref count4, ref count5, ref count6, ref count7, ref count8, ref count9, ref count10, ref total0, ref total1);
	}

	internal void ReserveCapacity(int capacity)
	{
	}

	void ColumnBase.CopyFromArray<T>(T[] values, int firstCell, int count, ref int next, int valuesOffset, int valuesOffsetMax)
	{
		// Dispatches on the array's runtime type. Anything that is neither double[] nor Cell[] is
		// cast to int[], which throws InvalidCastException for other types.
		if ((object)values is double[])
		{
			CopyFromArrayOfKind<double, SegmentSize>(ref doubleValues, CellKind.Numbers, (double[])(object)values, firstCell, count, ref next, valuesOffset, valuesOffsetMax);
			return;
		}
		if ((object)values is Worksheet2.Cell[])
		{
			CopyFromArrayOfKind<Worksheet2.Cell, SegmentSize>(ref objectValues, CellKind.Formulas, (Worksheet2.Cell[])(object)values, firstCell, count, ref next, valuesOffset, valuesOffsetMax);
			return;
		}
		CopyFromArrayOfKind<int, SegmentSize>(ref intValues, CellKind.Strings, (int[])(object)values, firstCell, count, ref next, valuesOffset, valuesOffsetMax);
	}

	internal bool TryLocate(int cell, ref Cursor cursor, ref CellValue2 value)
	{
		cursor.Position = cell;
		// Locate fills in the block index, which then reads the value.
		Locate(ref cursor);
		return blocks.Items[cursor.BlockIndex].ReadCell(this, cell, ref value);
	}

	/// <summary>
	/// Type argument for ValueColumn that supplies its fixed capacity values.
	/// </summary>
	internal struct SegmentSize : IOperation
	{
		public int BlockCapacity
		{
			get { return 1048576; }
		}

		public int WideBlockCapacity
		{
			get { return 2097152; }
		}
	}

	/// <summary>
	/// Position is the cell index and Offset is its index in the block's value array. AdvanceBy,
	/// RetreatBy and Increment move both together, which keeps them matched only within one block.
	/// IsValidFor checks that they still agree.
	/// </summary>
	internal struct Cursor
	{
		internal int Position;
		internal int Offset;
		internal int BlockIndex;
		internal CellKind Kind;

		/// <summary>
		/// This constructor locates the cursor at once. The other one leaves Offset at 0 until
		/// Locate is called.
		/// </summary>
		internal Cursor(CellBlock owner, int position)
		{
			Position = position;
			BlockIndex = 0;
			Offset = 0;
			Kind = CellKind.Codes;
			owner.Locate(ref this);
		}

		internal Cursor(int position, int blockIndex)
		{
			Position = position;
			BlockIndex = blockIndex;
			Offset = 0;
			Kind = CellKind.Codes;
		}

		internal void CopyFrom(ref Cursor other)
		{
			Position = other.Position;
			BlockIndex = other.BlockIndex;
			Offset = other.Offset;
			Kind = other.Kind;
		}

		/// <summary>
		/// Sets only Position, so BlockIndex, Offset and Kind stay as they were until the next
		/// Locate.
		/// </summary>
		internal CellBlock WithPosition(CellBlock owner, int position)
		{
			Position = position;
			return owner;
		}

		internal void AdvanceBy(int count)
		{
			Offset += count;
			Position += count;
		}

		internal void RetreatBy(int count)
		{
			Offset -= count;
			Position -= count;
		}

		internal void Increment()
		{
			Offset++;
			Position++;
		}

		internal CellBlock MoveTo(CellBlock owner, int position)
		{
			Position = position;
			owner.Locate(ref this);
			return owner;
		}

		internal void LocateIn(CellBlock owner, ref int blockIndex, int position)
		{
			Position = position;
			BlockIndex = blockIndex;
			owner.Locate(ref this);
			blockIndex = BlockIndex;
		}

		internal CellBlock SetFromCursor(CellBlock owner, ref Cursor other, int position)
		{
			Position = position;
			BlockIndex = other.BlockIndex;
			owner.Locate(ref this);
			return owner;
		}

		internal CellBlock SeekRange(IWorksheetBase worksheet, int position, int column)
		{
			return WithPosition(worksheet.GetColumn(column), position);
		}

		internal CellBlock Relocate(CellBlock owner, int position)
		{
			return WithPosition(owner, position);
		}

		internal bool IsValidFor(CellBlock owner)
		{
			Block[] items = owner.blocks.Items;
			int blockIndex = BlockIndex;
			// Valid only if the block index is live, the block contains Position, and Offset
			// matches Position's offset in that block.
			return owner.blocks.IsValid(blockIndex) && items[blockIndex].Contains(Position) && items[blockIndex].ToOffset(Position) == Offset;
		}

		[Conditional("DEBUG")]
		internal void Verify(CellBlock owner)
		{
		}

		internal bool IsObjectRun
		{
			get { return Kind == CellKind.Formulas; }
		}

		internal void Release(CellBlock owner)
		{
			// Releases the formula cell at Offset and is meant only for formula runs.
			owner.objectValues.Items[Offset].Release(owner.GetContext(), Position);
		}
	}

	/// <summary>
	/// Pairs a CellStorage with a position. GetView(position) gives the view and
	/// SlotIndex(position) gives the slot within it.
	/// </summary>
	internal struct RangeEnumerator
	{
		private CellStorage owner;
		private int position;

		public override string ToString()
		{
			CellStorage.CellStoreView view = CurrentBlock;
			return view.Cells()[CurrentIndex].Describe(view);
		}

		internal RangeEnumerator(CellStorage owner)
		{
			this.owner = owner;
			position = 0;
		}

		internal bool TryReadCell(ref SparseMap map)
		{
			CellStorage.CellStoreView view = CurrentBlock;
			return view.Cells()[CurrentIndex].TryRead(view, CurrentPosition, ref map);
		}

		internal RangeEnumerator(CellStorage owner, int position)
		{
			this.owner = owner;
			this.position = position;
		}

		internal void CopyFrom(ref RangeEnumerator other)
		{
			owner = other.owner;
			position = other.position;
		}

		internal void Reset(CellStorage owner, int position)
		{
			this.owner = owner;
			this.position = position;
		}

		internal void SetPosition(int position)
		{
			this.position = position;
		}

		internal CellStorage Owner
		{
			get { return owner; }
		}

		internal CellStorage.CellStoreView CurrentBlock
		{
			get { return owner.GetView(position); }
		}

		internal Worksheet2.CellFormat[] CurrentCells
		{
			get { return owner.GetView(position).Cells(); }
		}

		internal int CurrentIndex
		{
			get { return CellStorage.SlotIndex(position); }
		}

		internal int CurrentPosition
		{
			get { return position; }
		}

		internal SparseMap.MapSlot[] Current
		{
			get { return CurrentBlock.Cells()[CurrentIndex].GetSlots(owner, CurrentPosition); }
		}

		internal int CurrentOffset
		{
			get
			{
				CellStorage.CellStoreView view = CurrentBlock;
				return view.Cells()[CurrentIndex].GetOffset(view);
			}
		}

		internal bool HasCurrent
		{
			// Needs an owner and a slot index within the current view's cell array.
			get { return owner != null && CurrentIndex < CurrentCells.Length; }
		}

		[Conditional("DEBUG")]
		internal void Check()
		{
		}
	}

	internal partial struct CellCursor
	{
		private CellBlock store;
		private int start;
		private int index;
		private static readonly CellCursor Empty;

		internal byte CurrentFlags
		{
			get { return Spans()[Depth()].State; }
		}
	}
}
