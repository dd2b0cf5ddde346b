/*
 * Holds a worksheet cell's stored value and points it at a shared block entry. Each cell carries a
 * kind, a double in Number, flag bits and a BlockIndex into the context's block-entry array, and
 * that entry holds the formula, width and link table. The read methods switch on the kind to hand
 * the value to the evaluator as a number, boolean, text, comparison code or sink write. The
 * formula setters and splitters allocate new entries, narrow or extend the old one, and link the
 * new entry into the old entry's LinkTable. After each Allocate, Extend or SplitAt they fetch
 * GetBlocks() again, so later writes go to the array the context holds then.
 */
using System;
using System.Text;

using SpreadsheetGear;

internal partial class Worksheet2 : IWorksheetBase, SpreadsheetGear.IWorksheet, SpreadsheetGear.ISheet, SpreadsheetGear.IPrintable, SpreadsheetGear.Advanced.Cells.IValues, SpreadsheetGear.IWorksheetWindowInfos, ISheetContent, SpreadsheetGear.ITab, IComparableWorksheet<Worksheet2>
{
	internal partial struct Cell
	{
		/// <summary>
		/// Refresh runs before the kind is read. Empty2 and Text2 give Number, Error2 and Boolean
		/// give Text, Number2 gives Logical, and every other kind gives Error. GetValueType below
		/// uses the same table for the other enum, so the two must change together.
		/// </summary>
		internal SpreadsheetGear.Advanced.Cells.ValueType GetCellValueType(CellContext context, int index)
		{
			Refresh(context, index);
			switch (CellKind())
			{
				case CellValueKind.Empty2:
				case CellValueKind.Text2:
					return SpreadsheetGear.Advanced.Cells.ValueType.Number;
				case CellValueKind.Error2:
				case CellValueKind.Boolean:
					return SpreadsheetGear.Advanced.Cells.ValueType.Text;
				case CellValueKind.Number2:
					return SpreadsheetGear.Advanced.Cells.ValueType.Logical;
				default:
					return SpreadsheetGear.Advanced.Cells.ValueType.Error;
			}
		}

		/// <summary>
		/// Same kind-to-type table as GetCellValueType, but it returns the
		/// SpreadsheetGear.ValueType enum.
		/// </summary>
		internal SpreadsheetGear.ValueType GetValueType(CellContext context, int index)
		{
			Refresh(context, index);
			switch (CellKind())
			{
				case CellValueKind.Empty2:
				case CellValueKind.Text2:
					return SpreadsheetGear.ValueType.Number;
				case CellValueKind.Error2:
				case CellValueKind.Boolean:
					return SpreadsheetGear.ValueType.Text;
				case CellValueKind.Number2:
					return SpreadsheetGear.ValueType.Logical;
				default:
					return SpreadsheetGear.ValueType.Error;
			}
		}

		/// <summary>
		/// Clears and reuses the context's shared TextBuffer, so the text is only good until the
		/// next call that fills that buffer. It passes false for markArray, which means an array
		/// formula comes out without braces.
		/// </summary>
		internal void FormatTo(ref CellBlock.CellCursor cursor, StringBuilder stringBuilder)
		{
			CellContext context = cursor.Worksheet().Context;
			context.TextBuffer.Assign(0);
			FormulaToText(cursor.Sheet(), ref context.Calculator.GetEvalState().Args, cursor.Position(), ref context.TextBuffer, context.GetReferenceStyle(), false);
			context.TextBuffer.AppendTo(stringBuilder);
		}

		/// <summary>
		/// The builder is always emptied. Text is added only for the Error2 kind, whose IntValue
		/// indexes the worksheet's string table. Every other kind leaves the builder empty.
		/// </summary>
		internal void ReadText(ref CellBlock.CellCursor cursor, StringBuilder stringBuilder, int index)
		{
			Refresh(cursor.Sheet(), index);
			stringBuilder.Length = 0;
			if (CellKind() == CellValueKind.Error2)
			{
				GetStrings(cursor.Worksheet())[IntValue()].AppendTo(stringBuilder);
			}
		}

		/// <summary>
		/// Resets the cell to Empty2 with Number 0. Every flag bit is cleared except Tracked, which
		/// is set only when the sheet has tracking enabled.
		/// </summary>
		internal void Assign(Worksheet2 sheet, int blockIndex)
		{
			BlockIndex = blockIndex;
			Number = 0d;
			FlagBits = (byte)(sheet.IsTrackingEnabled() ? CellFlags.Tracked : CellFlags.None);
			Kind = (byte)CellValueKind.Empty2;
		}

		/// <summary>
		/// The value is copied from a cell on source into this cell on sheet. Flags are not copied;
		/// they are rebuilt from the target sheet's tracking setting. Error2 text is looked up in
		/// the source sheet's string table and handed to SetReferenceOn with the target sheet.
		/// Boolean only calls SetFormulaKind, and kinds not listed fall to SetError.
		/// </summary>
		internal void CopyFrom(Worksheet2 sheet, int blockIndex, Worksheet2 source, ref Cell cell)
		{
			BlockIndex = blockIndex;
			FlagBits = (byte)(sheet.IsTrackingEnabled() ? CellFlags.Tracked : CellFlags.None);
			switch (cell.CellKind())
			{
				case CellValueKind.Empty2:
					Kind = (byte)CellValueKind.Empty2;
					Number = 0d;
					return;
				case CellValueKind.Text2:
					Kind = (byte)CellValueKind.Text2;
					Number = cell.Number;
					return;
				case CellValueKind.Error2:
					SetReferenceOn(sheet, ref cell.GetStrings(source)[cell.IntValue()]);
					return;
				case CellValueKind.Boolean:
					SetFormulaKind(sheet.GetContext());
					return;
				case CellValueKind.Number2:
					SetBool(sheet.GetContext(), cell.BoolValue2());
					return;
				default:
					SetError(sheet.GetContext(), cell.Error());
					return;
			}
		}

		/// <summary>
		/// Allocates a fresh entry that covers only index..index, with no link (-1) and this
		/// formula. The cell then starts out as Empty2 and points at that entry.
		/// </summary>
		internal void InitFromFormula(CellBlock block, int index, Calc.EvalResult formula)
		{
			CellContext context = block.GetContext();
			BlockIndex = context.BlockAllocator.Allocate();
			context.GetBlocks()[BlockIndex].Initialize(block, index, index, -1, formula);
			Number = 0d;
			FlagBits = (byte)(block.Owner.IsTrackingEnabled() ? CellFlags.Tracked : CellFlags.None);
			Kind = (byte)CellValueKind.Empty2;
		}

		internal ValueError Error()
		{
			return ErrorValue();
		}

		/// <summary>
		/// SetKind runs before SetErrorValue, so the error value is written after the kind has been
		/// set.
		/// </summary>
		internal void SetError(CellContext context, ValueError error)
		{
			SetKind(context, CellValueKind.Error);
			SetErrorValue(error);
		}

		internal bool IsValid()
		{
			return IsVolatile();
		}

		/// <summary>
		/// Passes the entry's own position to ResolveIndex.
		/// </summary>
		internal void Detach(CellContext context)
		{
			context.GetBlocks()[Position()].ResolveIndex(Position());
		}

		/// <summary>
		/// MarkActive and ClearActive bracket the evaluation. The formula writes its result
		/// straight into this cell through the ref.
		/// </summary>
		internal void Evaluate(ref EvalContext.EvalArgs args, Calc.EvalResult formula)
		{
			MarkActive();
			formula.EvaluateInto(ref args, ref this);
			ClearActive();
		}

		internal CellFlags Flags2()
		{
			return (CellFlags)FlagBits;
		}

		internal int Position()
		{
			return BlockIndex;
		}

		/// <summary>
		/// Repoints the cell. When the cell holds content, its new entry is marked done.
		/// </summary>
		internal void AssignSlot(CellBlock.BlockEntry[] blocks, int blockIndex)
		{
			BlockIndex = blockIndex;
			if (HasContent())
			{
				blocks[blockIndex].MarkDone();
			}
		}

		/// <summary>
		/// Depends on the enum order: any kind declared after Text2 counts as content. IsLiteral
		/// below is the exact complement.
		/// </summary>
		internal bool HasContent()
		{
			return CellKind() > CellValueKind.Text2;
		}

		internal bool IsLiteral()
		{
			return CellKind() <= CellValueKind.Text2;
		}

		/// <summary>
		/// Returns the width of the entry this cell points to, not a text length.
		/// </summary>
		internal int GetLength(CellContext context)
		{
			return context.GetBlocks()[BlockIndex].Width();
		}

		/// <summary>
		/// Evaluates the entry's Style formula into this cell. This is the same formula that
		/// GetFormula returns.
		/// </summary>
		internal void Write(ref EvalContext.EvalArgs args)
		{
			args.Worksheet().GetBlocks()[BlockIndex].Style().EvaluateInto(ref args, ref this);
		}

		internal Calc.EvalResult GetFormula(CellContext context)
		{
			return context.GetBlocks()[Position()].Style();
		}

		/// <summary>
		/// When the entry covers one cell, the formula is swapped in place and no extra reference
		/// is added. Otherwise a new one-cell entry at index is allocated in the same block. It is
		/// marked done if this cell has content. The cell moves to it, the formula's reference
		/// count goes up, the old entry is extended through index, and the new entry is linked
		/// beside the old one.
		/// </summary>
		internal void SetFormula(CellContext context, int index, Calc.EvalResult formula)
		{
			int position = Position();
			CellBlock.BlockEntry[] blocks = context.GetBlocks();
			if (blocks[position].IsSingleCell())
			{
				blocks[position].SetStyle(formula);
				blocks[position].ResolveIndex(position);
				return;
			}
			int added = context.BlockAllocator.Allocate();
			blocks = context.GetBlocks();
			blocks[added].Initialize(blocks[position].Block, index, index, -1, formula);
			if (HasContent())
			{
				blocks[added].MarkDone();
			}
			BlockIndex = added;
			formula.AddReference();
			blocks[position].Extend(position, index);
			blocks = context.GetBlocks();
			NotifyChanged(blocks, added, position, true, true);
		}

		/// <summary>
		/// When the entry covers exactly start..start+count-1, the formula is replaced in place.
		/// Otherwise count is clamped to the cells from start to the entry's End. For example, End
		/// 10, start 7 and count 6 give 4 available, so count becomes 4. The clamped count is
		/// returned so the caller can go on with the rest.
		/// </summary>
		internal int SetFormulaRange(CellContext context, Cell[] cells, int offset, int start, int count, Calc.EvalResult formula)
		{
			int position = Position();
			CellBlock.BlockEntry[] blocks = context.GetBlocks();
			if (blocks[position].Start == start && blocks[position].Count() == count)
			{
				blocks[position].SetStyle(formula);
				blocks[position].ResolveIndex(position);
			}
			else
			{
				int available = blocks[position].End - start + 1;
				if (count > available)
				{
					count = available;
				}
				int added = context.BlockAllocator.Allocate();
				blocks = context.GetBlocks();
				// The new entry takes the clamped span. Then, after SplitAt, each of the count
				// cells from offset is repointed to it, and it is marked done if any of them holds
				// content.
				blocks[added].Initialize(blocks[position].Block, start, start + count - 1, -1, formula);
				formula.AddReference();
				blocks[position].SplitAt(position, start, start + count - 1);
				blocks = context.GetBlocks();
				for (int i = 0; i < count; i++)
				{
					cells[offset + i].BlockIndex = added;
					if (cells[offset + i].HasContent())
					{
						blocks[added].MarkDone();
					}
				}
				NotifyChanged(blocks, added, position, true, true);
			}
			return count;
		}

		/// <summary>
		/// Unlike SetFormulaRange, count is not clamped and is returned unchanged. The done state
		/// is taken from the old entry, not from cell content, and only this cell's BlockIndex is
		/// moved. When the span already matches, nothing changes and the formula is not replaced.
		/// </summary>
		internal int SetFormulaSpan(CellContext context, int start, int count, Calc.EvalResult formula)
		{
			int position = Position();
			CellBlock.BlockEntry[] blocks = context.GetBlocks();
			if (blocks[position].Start != start || blocks[position].Count() != count)
			{
				blocks[position].SplitTail(position, start, start + count - 1);
				int added = context.BlockAllocator.Allocate();
				blocks = context.GetBlocks();
				blocks[added].Initialize(blocks[position].Block, start, start + count - 1, -1, formula);
				if (blocks[position].IsDone())
				{
					blocks[added].MarkDone();
				}
				BlockIndex = added;
				formula.AddReference();
				blocks[position].SplitAt(position, start, start + count - 1);
				blocks = context.GetBlocks();
				NotifyChanged(blocks, added, position, true, true);
			}
			return count;
		}

		/// <summary>
		/// Does nothing when the old entry has no link table. Otherwise the new entry is placed
		/// before the old one if it ends before the old one starts, and after it in every other
		/// case. The two flags are passed through unchanged.
		/// </summary>
		private void NotifyChanged(CellBlock.BlockEntry[] blocks, int added, int existing, bool first, bool second)
		{
			LinkTable table = blocks[existing].Table();
			if (table != null)
			{
				if (blocks[added].End < blocks[existing].Start)
				{
					table.InsertBefore(added, existing, first, second);
					return;
				}
				table.InsertAfter(added, existing, first, second);
			}
		}

		/// <summary>
		/// Only array results report Array. For those, isPartial is true when the cell is not the
		/// array's anchor. The cast assumes every array result is a Calc.FormulaCell.
		/// </summary>
		internal static ParseFlags GetKind(Calc.EvalResult formula, out bool isPartial)
		{
			if (formula.IsArray())
			{
				isPartial = !((Calc.FormulaCell)formula).IsAnchor();
				return ParseFlags.Array;
			}
			isPartial = false;
			return ParseFlags.None;
		}

		internal ParseFlags GetKindOf(CellContext context, out bool isPartial)
		{
			return GetKind(GetFormula(context), out isPartial);
		}

		internal CellValueKind Kind2()
		{
			return CellKind();
		}

		internal bool HasFormulaValue(CellContext context)
		{
			return Calc.EvalResult.HasValue(GetFormula(context).GetValueKind());
		}

		/// <summary>
		/// Splits only when the current entry does not cover index. The entry index that SplitAt
		/// returns is dropped here.
		/// </summary>
		internal void EnsureSpan(CellContext context, int index)
		{
			if (!context.GetBlocks()[Position()].CoversIndex(index))
			{
				SplitAt(context, index);
			}
		}

		/// <summary>
		/// When the entry spans more than one cell, a copy covering only index is allocated and the
		/// old entry is extended through index. BlockIndex is not changed, so the original position
		/// is returned either way.
		/// </summary>
		internal int ResizeEnd(CellContext context, int index)
		{
			int position = Position();
			if (!context.GetBlocks()[position].IsSingleCell())
			{
				int added = context.BlockAllocator.Allocate();
				CellBlock.BlockEntry[] blocks = context.GetBlocks();
				blocks[added].InitFrom(ref blocks[position], added, index, index);
				blocks[position].Extend(position, index);
				blocks = context.GetBlocks();
				NotifyChanged(blocks, added, position, false, false);
			}
			return Position();
		}

		/// <summary>
		/// Splits the entry so that one piece starts at index, and returns that piece. The new slot
		/// takes whichever side the comparison picks. Start 0, End 9, index 7: 7 &gt;= 2, so the
		/// new entry is 7..9 and is returned. Index 2: 2 &gt;= 7 is false, so the new entry is
		/// 0..1, the old one becomes 2..9, and position is returned. The cell's own BlockIndex is
		/// not changed.
		/// </summary>
		internal int SplitAt(CellContext context, int index)
		{
			int position = Position();
			CellBlock.BlockEntry[] blocks = context.GetBlocks();
			if (blocks[position].Start != index)
			{
				int added = context.BlockAllocator.Allocate();
				blocks = context.GetBlocks();
				if (index - blocks[position].Start >= blocks[position].End - index)
				{
					blocks[added].InitFrom(ref blocks[position], added, index, blocks[position].End);
					blocks[position].SetEnd(index - 1);
					if (blocks[position].Table() != null)
					{
						blocks[position].Table().InsertAfter(added, position, false, false);
					}
					return added;
				}
				blocks[added].InitFrom(ref blocks[position], added, blocks[position].Start, index - 1);
				blocks[position].Start = index;
				if (blocks[position].Table() != null)
				{
					blocks[position].Table().InsertBefore(added, position, false, false);
				}
				return position;
			}
			return Position();
		}

		/// <summary>
		/// Splits so that one piece ends at index, and returns that piece. Start 0, End 9, index 5:
		/// 6 &gt;= 3, so the new entry is 6..9, the old one becomes 0..5, and position is returned.
		/// Index 1: 2 &gt;= 7 is false, so the new entry is 0..1, the old one becomes 2..9, and
		/// added is returned.
		/// </summary>
		internal int SplitAfter(CellContext context, int index)
		{
			int position = Position();
			CellBlock.BlockEntry[] blocks = context.GetBlocks();
			if (blocks[position].End != index)
			{
				int added;
				if (index + 1 - blocks[position].Start >= blocks[position].End - (index + 1))
				{
					added = context.BlockAllocator.Allocate();
					blocks = context.GetBlocks();
					blocks[added].InitFrom(ref blocks[position], added, index + 1, blocks[position].End);
					blocks[position].SetEnd(index);
					if (blocks[position].Table() != null)
					{
						blocks[position].Table().InsertAfter(added, position, false, false);
					}
					return position;
				}
				added = context.BlockAllocator.Allocate();
				blocks = context.GetBlocks();
				blocks[added].InitFrom(ref blocks[position], added, blocks[position].Start, index);
				blocks[position].Start = index + 1;
				if (blocks[position].Table() != null)
				{
					blocks[position].Table().InsertBefore(added, position, false, false);
				}
				return added;
			}
			return Position();
		}

		internal bool IsEmpty()
		{
			return CellKind() == CellValueKind.Empty2;
		}

		/// <summary>
		/// True for Text2, the kind whose value is kept in Number.
		/// </summary>
		internal bool IsNumber()
		{
			return CellKind() == CellValueKind.Text2;
		}

		internal bool IsStandalone(CellContext context)
		{
			return context.GetBlocks()[Position()].IsSingleCell();
		}

		internal bool IsProtected()
		{
			return (Flags() & CellFlags.Locked) != 0;
		}

		/// <summary>
		/// Reads the link table without a null check. It is true when the links are dirty or
		/// pending, or when the formula is volatile.
		/// </summary>
		internal bool NeedsRecalc(CellContext context)
		{
			LinkTable links = GetLinks(context);
			return links.IsDirty() || links.IsPending() || GetFormula(context).IsVolatile();
		}

		internal bool BoolValue2()
		{
			return BoolValue();
		}

		internal void SetBool(CellContext context, bool value)
		{
			SetKind(context, CellValueKind.Number2);
			SetBoolValue(value);
		}

		/// <summary>
		/// The cast truncates toward zero, so 2.9 gives 2 and -2.9 gives -2.
		/// </summary>
		internal int IntegerValue()
		{
			return (int)Number;
		}

		internal bool ContainsRow(CellContext context, int index)
		{
			return context.GetBlocks()[Position()].StartsBefore(index);
		}

		/// <summary>
		/// Also true when IsDirty2 reports so, even if the entry does not start before index.
		/// </summary>
		internal bool ContainsOrVolatile(CellContext context, int index)
		{
			return context.GetBlocks()[Position()].StartsBefore(index) || IsDirty2();
		}

		/// <summary>
		/// The value is loaded only when ContainsRow is true, but the reader is released in both
		/// cases. A zero number leaves the cell as it was. The link table is marked modified for
		/// every loaded kind, including that zero case.
		/// </summary>
		internal void LoadFromReader(CellContext context, Calc.IResultSink reader, int index)
		{
			if (ContainsRow(context, index))
			{
				LinkTable links;
				Calc.MatchKind kind = reader.GetMatchKind();
				switch (kind)
				{
					case Calc.MatchKind.Number:
						double number = reader.NumberValue;
						if (number != 0d)
						{
							Kind = (byte)CellValueKind.Text2;
							Number = number;
						}
						break;
					case Calc.MatchKind.Boolean:
						SetBool(context, reader.BoolResult());
						break;
					case Calc.MatchKind.Text:
						SetReferenceOn(GetWorksheet(context), ref reader.TextValue);
						break;
					case Calc.MatchKind.Error:
						SetError(context, reader.ErrorResult());
						break;
				}
				links = GetLinks(context);
				if (!links.IsModified())
				{
					links.SetModified(true);
				}
			}
			reader.Release();
		}

		internal double Number2()
		{
			return Number;
		}

		internal bool IsDirty()
		{
			return (Flags() & CellFlags.Tracked) != 0;
		}

		/// <summary>
		/// Only the Tracked bit changes; all other flag bits are kept. This is the same bit that
		/// IsDirty reads and that Assign sets from the sheet's tracking setting.
		/// </summary>
		internal void SetDirty(bool dirty)
		{
			if (dirty)
			{
				SetFlags(Flags() | CellFlags.Tracked);
				return;
			}
			SetFlags(Flags() & ~CellFlags.Tracked);
		}

		internal LinkTable GetLinks(CellContext context)
		{
			return context.GetBlocks()[BlockIndex].Table();
		}

		internal CellValueKind CurrentKind()
		{
			return CellKind();
		}

		/// <summary>
		/// The text is cleared first. When markArray is set but the formula is not an array,
		/// markArray is turned off so no closing brace is written. An array gives {=...} and
		/// anything else gives =....
		/// </summary>
		internal void FormulaToText(CellContext context, ref EvalContext.EvalArgs args, int index, ref SparseMap text, ReferenceStyle referenceStyle, bool markArray)
		{
			text.Assign(0);
			if (markArray)
			{
				if (GetFormula(context).IsArray())
				{
					text.Set('{');
				}
				else
				{
					markArray = false;
				}
			}
			text.Append('=');
			context.Calculator.FormatFormula(ref args, new CellBlock.CellCursor(GetOwnerCell(context), index), GetFormula(context), referenceStyle, ref text);
			if (markArray)
			{
				text.Append('}');
			}
		}

		/// <summary>
		/// EnsureCurrent runs first. Text2, Error2 and Number2 return the ReadOptions code for
		/// their number, string or bool. Error sets the args error and returns the error's code.
		/// Empty2, Boolean and unknown kinds return 0.
		/// </summary>
		internal int ToInt(ref EvalContext.EvalArgs args)
		{
			EnsureCurrent(ref args);
			switch (CellKind())
			{
				case CellValueKind.Text2:
					return Calc.ReadOptions.GetCode(ref Number);
				case CellValueKind.Empty2:
					return 0;
				case CellValueKind.Error2:
					return Calc.ReadOptions.GetCode(ref GetStrings(args.Context)[IntValue()]);
				case CellValueKind.Boolean:
					return 0;
				case CellValueKind.Number2:
					return Calc.ReadOptions.GetCode(BoolValue2());
				case CellValueKind.Error:
					args.SetError(Error());
					return Calc.ReadOptions.GetCode(Error());
				default:
					return 0;
			}
		}

		/// <summary>
		/// Returns -2 for Empty2 and Text2, -1 for Error2 and Boolean, and 1 for Error after
		/// setting the args error. Number2 returns IntegerValue, minus 1 when offset is true.
		/// </summary>
		internal int ToInt32Lenient(ref EvalContext.EvalArgs args, bool offset)
		{
			EnsureCurrent(ref args);
			switch (CellKind())
			{
				case CellValueKind.Empty2:
				case CellValueKind.Text2:
					return -2;
				case CellValueKind.Error2:
				case CellValueKind.Boolean:
					return -1;
				case CellValueKind.Number2:
					return IntegerValue() - (offset ? 1 : 0);
				case CellValueKind.Error:
					args.SetError(Error());
					return 1;
				default:
					return 0;
			}
		}

		/// <summary>
		/// Only Text2 is compared numerically. Empty2 acts as 0, so value 5 gives -1 and value -5
		/// gives 1. Other kinds return fixed codes whatever the value: 1 for Error2 and Boolean, 2
		/// for Number2, and 3 for Error after the args error is set.
		/// </summary>
		internal int CompareDouble(ref EvalContext.EvalArgs args, ref double value)
		{
			EnsureCurrent(ref args);
			switch (CellKind())
			{
				case CellValueKind.Text2:
					return global::Statistics.Compare(ref Number, ref value);
				case CellValueKind.Empty2:
					if (0d < value)
					{
						return -1;
					}
					if (0d > value)
					{
						return 1;
					}
					return 0;
				case CellValueKind.Error2:
				case CellValueKind.Boolean:
					return 1;
				case CellValueKind.Number2:
					return 2;
				case CellValueKind.Error:
					args.SetError(Error());
					return 3;
				default:
					return 0;
			}
		}

		/// <summary>
		/// Same result codes as CompareDouble, but it uses CompareExact and skips EnsureCurrent, so
		/// it reads the kind as stored.
		/// </summary>
		internal int CompareNumber(ref EvalContext.EvalArgs args, ref double value)
		{
			switch (CellKind())
			{
				case CellValueKind.Text2:
					return global::Statistics.CompareExact(ref Number, ref value);
				case CellValueKind.Empty2:
					if (0d < value)
					{
						return -1;
					}
					if (0d > value)
					{
						return 1;
					}
					return 0;
				case CellValueKind.Error2:
				case CellValueKind.Boolean:
					return 1;
				case CellValueKind.Number2:
					return 2;
				case CellValueKind.Error:
					args.SetError(Error());
					return 3;
				default:
					return 0;
			}
		}

		/// <summary>
		/// Error2 compares its stored string through the formatter, and Boolean compares the empty
		/// string. Empty2 and Text2 give -1, Number2 gives 1, and Error gives 2 after setting the
		/// args error.
		/// </summary>
		internal int CompareText(ref EvalContext.EvalArgs args, ref SparseMap text)
		{
			EnsureCurrent(ref args);
			switch (CellKind())
			{
				case CellValueKind.Empty2:
				case CellValueKind.Text2:
					return -1;
				case CellValueKind.Error2:
					return args.Formatter().Compare(ref GetStrings(args.Context)[IntValue()], ref text);
				case CellValueKind.Boolean:
					return SparseMap.Empty2.CompareTo(ref text);
				case CellValueKind.Number2:
					return 1;
				case CellValueKind.Error:
					args.SetError(Error());
					return 2;
				default:
					return 0;
			}
		}

		/// <summary>
		/// The formula compares itself against this cell's value, and the sign is flipped so the
		/// result is from the cell's side. Error sets the args error and returns -1.
		/// </summary>
		internal int SubtractFormula(ref EvalContext.EvalArgs args, Calc.EvalResult formula)
		{
			EnsureCurrent(ref args);
			switch (CellKind())
			{
				case CellValueKind.Text2:
					return -formula.CompareNumber(ref args, ref Number);
				case CellValueKind.Empty2:
					return -formula.CompareEmpty(ref args);
				case CellValueKind.Error2:
					return -formula.CompareText(ref args, ref GetStrings(args.Context)[IntValue()]);
				case CellValueKind.Boolean:
					return -formula.CompareString(ref args, SparseMap.Empty2);
				case CellValueKind.Number2:
					return -formula.CompareBool(ref args, BoolValue2());
				case CellValueKind.Error:
					args.SetError(Error());
					return -1;
				default:
					return 0;
			}
		}

		/// <summary>
		/// Same as SubtractFormula but it compares through options. The Error case also asks
		/// options for CompareError.
		/// </summary>
		internal int SubtractValue(ref EvalContext.EvalArgs args, Calc.ReadOptions options)
		{
			EnsureCurrent(ref args);
			switch (CellKind())
			{
				case CellValueKind.Text2:
					return -options.CompareNumber(ref args, ref Number);
				case CellValueKind.Empty2:
					return -options.CompareEmpty(ref args);
				case CellValueKind.Error2:
					return -options.CompareText(ref args, ref GetStrings(args.Context)[IntValue()]);
				case CellValueKind.Boolean:
					return -options.CompareString(ref args, SparseMap.Empty2);
				case CellValueKind.Number2:
					return -options.CompareBool(ref args, BoolValue2());
				case CellValueKind.Error:
					args.SetError(Error());
					return -options.CompareError(ref args, Error());
				default:
					return 0;
			}
		}

		/// <summary>
		/// Differs from SubtractValue only in using CompareNumberExact for the Text2 number.
		/// </summary>
		internal int SubtractValueRev(ref EvalContext.EvalArgs args, Calc.ReadOptions options)
		{
			EnsureCurrent(ref args);
			switch (CellKind())
			{
				case CellValueKind.Text2:
					return -options.CompareNumberExact(ref args, ref Number);
				case CellValueKind.Empty2:
					return -options.CompareEmpty(ref args);
				case CellValueKind.Error2:
					return -options.CompareText(ref args, ref GetStrings(args.Context)[IntValue()]);
				case CellValueKind.Boolean:
					return -options.CompareString(ref args, SparseMap.Empty2);
				case CellValueKind.Number2:
					return -options.CompareBool(ref args, BoolValue2());
				case CellValueKind.Error:
					args.SetError(Error());
					return -options.CompareError(ref args, Error());
				default:
					return 0;
			}
		}

		/// <summary>
		/// Same as SubtractValue but without EnsureCurrent.
		/// </summary>
		internal int SubtractOther(ref EvalContext.EvalArgs args, Calc.ReadOptions options)
		{
			switch (CellKind())
			{
				case CellValueKind.Text2:
					return -options.CompareNumber(ref args, ref Number);
				case CellValueKind.Empty2:
					return -options.CompareEmpty(ref args);
				case CellValueKind.Error2:
					return -options.CompareText(ref args, ref GetStrings(args.Context)[IntValue()]);
				case CellValueKind.Boolean:
					return -options.CompareString(ref args, SparseMap.Empty2);
				case CellValueKind.Number2:
					return -options.CompareBool(ref args, BoolValue2());
				case CellValueKind.Error:
					args.SetError(Error());
					return -options.CompareError(ref args, Error());
				default:
					return 0;
			}
		}

		/// <summary>
		/// Same as SubtractValueRev but without EnsureCurrent.
		/// </summary>
		internal int SubtractAlt(ref EvalContext.EvalArgs args, Calc.ReadOptions options)
		{
			switch (CellKind())
			{
				case CellValueKind.Text2:
					return -options.CompareNumberExact(ref args, ref Number);
				case CellValueKind.Empty2:
					return -options.CompareEmpty(ref args);
				case CellValueKind.Error2:
					return -options.CompareText(ref args, ref GetStrings(args.Context)[IntValue()]);
				case CellValueKind.Boolean:
					return -options.CompareString(ref args, SparseMap.Empty2);
				case CellValueKind.Number2:
					return -options.CompareBool(ref args, BoolValue2());
				case CellValueKind.Error:
					args.SetError(Error());
					return -options.CompareError(ref args, Error());
				default:
					return 0;
			}
		}

		/// <summary>
		/// Text2 gives the sign of Number and Empty2 gives 0. Other kinds give codes 1, 2 or 3, and
		/// Error also sets the args error.
		/// </summary>
		internal int CompareToZero(ref EvalContext.EvalArgs args)
		{
			EnsureCurrent(ref args);
			switch (CellKind())
			{
				case CellValueKind.Text2:
					if (Number > 0d)
					{
						return 1;
					}
					if (Number < 0d)
					{
						return -1;
					}
					return 0;
				case CellValueKind.Empty2:
					return 0;
				case CellValueKind.Error2:
				case CellValueKind.Boolean:
					return 1;
				case CellValueKind.Number2:
					return 2;
				case CellValueKind.Error:
					args.SetError(Error());
					return 3;
				default:
					return 0;
			}
		}

		/// <summary>
		/// Returns 1 only for the Boolean kind, after EnsureCurrent. IsEmptyCell below runs the
		/// same test without EnsureCurrent.
		/// </summary>
		internal int IsFormulaOne(ref EvalContext.EvalArgs args)
		{
			EnsureCurrent(ref args);
			if (CellKind() == CellValueKind.Boolean)
			{
				return 1;
			}
			return 0;
		}

		internal int IsEmptyCell()
		{
			if (CellKind() == CellValueKind.Boolean)
			{
				return 1;
			}
			return 0;
		}

		/// <summary>
		/// When Options.CountsAll() is set, Error2, Boolean and false Number2 values become empty,
		/// and true becomes 1. Error also becomes empty after its error has been set. Without
		/// CountsAll, Error2 and Boolean leave args untouched, and Number2 is stored as a bool.
		/// </summary>
		internal void Store(ref EvalContext.EvalArgs args)
		{
			EnsureCurrent(ref args);
			switch (CellKind())
			{
				case CellValueKind.Text2:
					args.SetNumber(Number);
					return;
				case CellValueKind.Empty2:
					args.SetEmpty();
					return;
				case CellValueKind.Error:
					args.SetError(Error());
					if (args.Options.CountsAll())
					{
						args.SetEmpty();
					}
					return;
				case CellValueKind.Error2:
				case CellValueKind.Boolean:
					if (args.Options.CountsAll())
					{
						args.SetEmpty();
					}
					return;
				case CellValueKind.Number2:
					if (args.Options.CountsAll())
					{
						if (BoolValue2())
						{
							args.SetNumber(1d);
							return;
						}
						args.SetEmpty();
						return;
					}
					args.SetBool(BoolValue2());
					return;
				default:
					return;
			}
		}

		/// <summary>
		/// Empty2 is written as 0. For Error, the error set comes from options.ErrorResult(), not
		/// from this cell. Error2 and Boolean first copy into options through ApplyCopy, then write
		/// the number the writer reads back from options.
		/// </summary>
		internal void StoreTo(ref EvalContext.EvalArgs args, Calc.ReadOptions options, Calc.ValueWriter writer)
		{
			switch (CellKind())
			{
				case CellValueKind.Text2:
					writer.Write(ref args, Number);
					return;
				case CellValueKind.Empty2:
					writer.Write(ref args, 0d);
					return;
				case CellValueKind.Error:
					args.SetError(options.ErrorResult());
					if (args.Options.CountsAll())
					{
						args.SetEmpty();
					}
					return;
				case CellValueKind.Error2:
				case CellValueKind.Boolean:
					ApplyCopy(ref args, (Calc.IResultSink)options);
					writer.Write(ref args, writer.ReadNumber(ref args, options));
					return;
				case CellValueKind.Number2:
					writer.WriteBool(ref args, BoolValue2());
					return;
				default:
					return;
			}
		}

		/// <summary>
		/// Empty2 adds 0 and Number2 adds the Value error. Error takes its error from options, then
		/// adds the args' current error. Error2 and Boolean add the text from options after
		/// ApplyCopy.
		/// </summary>
		internal void StoreInto(ref EvalContext.EvalArgs args, Calc.ReadOptions options, ref Calc.ValueSink sink)
		{
			switch (CellKind())
			{
				case CellValueKind.Text2:
					sink.Add(Number);
					return;
				case CellValueKind.Empty2:
					sink.Add(0d);
					return;
				case CellValueKind.Error:
					args.SetError(options.ErrorResult());
					sink.Add(args.CurrentError());
					return;
				case CellValueKind.Error2:
				case CellValueKind.Boolean:
					ApplyCopy(ref args, (Calc.IResultSink)options);
					sink.Add(ref args, options.GetText());
					return;
				case CellValueKind.Number2:
					sink.Add(ValueError.Value);
					return;
				default:
					return;
			}
		}

		/// <summary>
		/// Same mapping as Store but without EnsureCurrent.
		/// </summary>
		internal void StoreValue(ref EvalContext.EvalArgs args)
		{
			switch (CellKind())
			{
				case CellValueKind.Text2:
					args.SetNumber(Number);
					return;
				case CellValueKind.Empty2:
					args.SetEmpty();
					return;
				case CellValueKind.Error:
					args.SetError(Error());
					if (args.Options.CountsAll())
					{
						args.SetEmpty();
					}
					return;
				case CellValueKind.Error2:
				case CellValueKind.Boolean:
					if (args.Options.CountsAll())
					{
						args.SetEmpty();
					}
					return;
				case CellValueKind.Number2:
					if (args.Options.CountsAll())
					{
						if (BoolValue2())
						{
							args.SetNumber(1d);
							return;
						}
						args.SetEmpty();
						return;
					}
					args.SetBool(BoolValue2());
					return;
				default:
					return;
			}
		}

		/// <summary>
		/// Only Text2 and Empty2 reach the options; all other kinds are skipped.
		/// </summary>
		internal void StoreNumber(ref EvalContext.EvalArgs args)
		{
			if (CellKind() == CellValueKind.Text2)
			{
				args.Options.AddNumber(Number);
				return;
			}
			if (CellKind() == CellValueKind.Empty2)
			{
				args.Options.AddEmpty();
			}
		}

		internal ValueError GetError()
		{
			if (CellKind() != CellValueKind.Error)
			{
				return ValueError.None;
			}
			return Error();
		}

		/// <summary>
		/// text receives the shared TextBuffer after it is filled. FormatTo clears and refills the
		/// same buffer, so its contents change on the next such call.
		/// </summary>
		internal void GetText(CellContext context, int index, bool markArray, out SparseMap text)
		{
			context.TextBuffer.Assign(0);
			FormulaToText(context, ref context.Calculator.GetEvalState().Args, index, ref context.TextBuffer, context.GetReferenceStyle(), markArray);
			text = context.TextBuffer;
		}

		/// <summary>
		/// Refresh runs first. Each kind is passed to the matching visitor method with the index
		/// and the entry's width. Unknown kinds return false.
		/// </summary>
		internal bool Visit(CellContext context, int index, AutoFilter.Filter.CellVisitor visitor)
		{
			Refresh(context, index);
			int length = GetLength(context);
			switch (CellKind())
			{
				case CellValueKind.Text2:
					return visitor.MatchesValue(index, length, Number);
				case CellValueKind.Empty2:
					return visitor.MatchesValue(index, length, 0d);
				case CellValueKind.Error2:
					return visitor.MatchesRecord(index, length, GetStrings(context)[IntValue()]);
				case CellValueKind.Boolean:
					return visitor.MatchesRecord(index, length, SparseMap.Empty2);
				case CellValueKind.Number2:
					return visitor.MatchesBool(index, length, BoolValue2());
				case CellValueKind.Error:
					return visitor.MatchesError(index, length, Error());
				default:
					return false;
			}
		}

		/// <summary>
		/// Text2 is true when nonzero, Error2 is parsed from its string, and Boolean sets the Value
		/// error and returns false.
		/// </summary>
		internal bool ToBool(ref EvalContext.EvalArgs args)
		{
			EnsureCurrent(ref args);
			switch (CellKind())
			{
				case CellValueKind.Number2:
					return BoolValue2();
				case CellValueKind.Text2:
					return Number != 0d;
				case CellValueKind.Empty2:
					return false;
				case CellValueKind.Error2:
					return args.ParseBool(ref GetStrings(args.Context)[IntValue()]);
				case CellValueKind.Boolean:
					args.SetError(ValueError.Value);
					return false;
				case CellValueKind.Error:
					args.SetError(Error());
					return false;
				default:
					return false;
			}
		}

		/// <summary>
		/// Number2 gives 1 for true and 0 for false, and Error2 is parsed from its string. Boolean
		/// sets the Value error, Error sets its own error, and both return 0.
		/// </summary>
		internal double ToDouble(ref EvalContext.EvalArgs args)
		{
			EnsureCurrent(ref args);
			switch (CellKind())
			{
				case CellValueKind.Text2:
					return Number;
				case CellValueKind.Empty2:
					return 0d;
				case CellValueKind.Error2:
					return args.ParseNumber(ref GetStrings(args.Context)[IntValue()]);
				case CellValueKind.Boolean:
					args.SetError(ValueError.Value);
					return 0d;
				case CellValueKind.Number2:
					return BoolValue2() ? 1d : 0d;
				case CellValueKind.Error:
					args.SetError(Error());
					return 0d;
				default:
					return 0d;
			}
		}

		/// <summary>
		/// Empty2 writes "0", Boolean writes empty text, and Error writes empty text and then sets
		/// the args error. Unknown kinds leave text unchanged.
		/// </summary>
		internal void WriteText(ref EvalContext.EvalArgs args, ref SparseMap text)
		{
			EnsureCurrent(ref args);
			switch (CellKind())
			{
				case CellValueKind.Text2:
					text.Assign(0);
					text.AppendNumber(Number, 15, args.Formatter());
					return;
				case CellValueKind.Empty2:
					text.Set('0');
					return;
				case CellValueKind.Number2:
					text.Assign(args.Formatter().FormatBool(BoolValue2()));
					return;
				case CellValueKind.Error2:
					text.Assign(ref GetStrings(args.Context)[IntValue()]);
					return;
				case CellValueKind.Boolean:
					text.Assign(0);
					return;
				case CellValueKind.Error:
					text.Assign(0);
					args.SetError(Error());
					return;
				default:
					return;
			}
		}

		/// <summary>
		/// Each kind goes to the matching sink setter. Boolean becomes empty text and Error is
		/// passed together with args.
		/// </summary>
		internal void WriteTo(ref EvalContext.EvalArgs args, Calc.IResultSink sink)
		{
			EnsureCurrent(ref args);
			switch (CellKind())
			{
				case CellValueKind.Text2:
					sink.SetNumber(Number);
					return;
				case CellValueKind.Empty2:
					sink.SetEmpty();
					return;
				case CellValueKind.Error2:
					sink.SetText(ref GetStrings(args.Context)[IntValue()]);
					return;
				case CellValueKind.Boolean:
					sink.SetEmptyText();
					return;
				case CellValueKind.Number2:
					sink.SetBool(BoolValue2());
					return;
				case CellValueKind.Error:
					sink.SetError(ref args, Error());
					return;
				default:
					return;
			}
		}
	}
}
