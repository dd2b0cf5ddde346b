/*
 * Reads and writes the values of worksheet cells during calculation. Each Cell struct packs a kind
 * byte, flag bits, a Number double and a block index. Its methods either hand the stored value to
 * sinks, visitors, aggregates and number lists, or store a computed result back into the cell. For
 * Error2 cells, Number holds an index into the worksheet's text table, and the setters that move a
 * cell off Error2 release that slot first. Many readers call EnsureCurrent or Refresh before
 * reading, so a cell that is waiting for calculation is resolved or queued first. ColumnDimensions
 * keeps a list of areas and the largest span added, which lets FindMergeState start its scan just
 * early enough.
 */
using SpreadsheetGear;
using SpreadsheetGear.Advanced.Cells;
using System;
using System.Collections.Generic;
using System.Diagnostics;

internal partial class Worksheet2 : IWorksheetBase, IWorksheet, ISheet, IPrintable, IValues, IWorksheetWindowInfos, ISheetContent, ITab, IComparableWorksheet<Worksheet2>
{
	internal partial struct Cell
	{
		/// <summary>
		/// Bit values combined in the FlagBits byte; Active takes the value 1 from implicit enum
		/// numbering.
		/// </summary>
		[Flags]
		internal enum CellFlags
		{
			None,
			Active,
			Tracked = 2,
			Locked = 4,
			Dirty = 8,
			Reserved = 65504
		}

		/// <summary>
		/// Writes the stored value to sink without making the cell current: Text2 gives Number,
		/// Error2 gives the text at the slot index held in Number, Boolean gives empty text and
		/// Number2 gives a boolean. A kind not listed leaves the sink untouched.
		/// </summary>
		internal void Apply(ref EvalContext.EvalArgs args, Calc.IResultSink sink)
		{
			switch (CellKind())
			{
			case CellValueKind.Text2:
				sink.SetNumber(Number);
				break;
			case CellValueKind.Empty2:
				sink.SetEmpty();
				break;
			case CellValueKind.Error2:
				sink.SetText(ref GetTexts(args.Context)[IntValue()]);
				break;
			case CellValueKind.Boolean:
				sink.SetEmptyText();
				break;
			case CellValueKind.Number2:
				sink.SetBool(BoolValue2());
				break;
			case CellValueKind.ErrorCode:
				sink.SetError(ref args, Error());
				break;
			}
		}

		/// <summary>
		/// Its body matches Apply case for case, so a change to one mapping needs the same change
		/// here; callers that need a fresh value must make the cell current first.
		/// </summary>
		internal void ApplyCopy(ref EvalContext.EvalArgs args, Calc.IResultSink sink)
		{
			switch (CellKind())
			{
			case CellValueKind.Text2:
				sink.SetNumber(Number);
				break;
			case CellValueKind.Empty2:
				sink.SetEmpty();
				break;
			case CellValueKind.Error2:
				sink.SetText(ref GetTexts(args.Context)[IntValue()]);
				break;
			case CellValueKind.Boolean:
				sink.SetEmptyText();
				break;
			case CellValueKind.Number2:
				sink.SetBool(BoolValue2());
				break;
			case CellValueKind.ErrorCode:
				sink.SetError(ref args, Error());
				break;
			}
		}

		/// <summary>
		/// When IsCurrent reports that the block entry needs an update, the cell is resolved and
		/// the args version is compared before and after. A rise, such as 4 before and 5 after,
		/// returns false without writing anything, so the caller can retry. Otherwise it writes
		/// like Apply, and it returns true for every kind, unlisted ones included.
		/// </summary>
		internal bool TryApply(ref EvalContext.EvalArgs args, Calc.IResultSink sink)
		{
			if (IsCurrent(ref args))
			{
				int version = args.Version();
				Resolve(ref args);
				if (version < args.Version())
				{
					return false;
				}
			}
			switch (CellKind())
			{
			case CellValueKind.Text2:
				sink.SetNumber(Number);
				return true;
			case CellValueKind.Empty2:
				sink.SetEmpty();
				return true;
			case CellValueKind.Error2:
				sink.SetText(ref GetTexts(args.Context)[IntValue()]);
				return true;
			case CellValueKind.Boolean:
				sink.SetEmptyText();
				return true;
			case CellValueKind.Number2:
				sink.SetBool(BoolValue2());
				return true;
			case CellValueKind.ErrorCode:
				sink.SetError(ref args, Error());
				return true;
			default:
				return true;
			}
		}

		/// <summary>
		/// After EnsureCurrent, Empty2 and Text2 map to Number, Error2 and Boolean to Text, Number2
		/// to Boolean, and ErrorCode or any other kind to Error.
		/// </summary>
		internal Calc.MatchKind GetResultKind(ref EvalContext.EvalArgs args)
		{
			EnsureCurrent(ref args);
			switch (CellKind())
			{
			case CellValueKind.Empty2:
			case CellValueKind.Text2:
				return Calc.MatchKind.Number;
			case CellValueKind.Error2:
			case CellValueKind.Boolean:
				return Calc.MatchKind.Text;
			case CellValueKind.Number2:
				return Calc.MatchKind.Boolean;
			case CellValueKind.ErrorCode:
				return Calc.MatchKind.Error;
			default:
				return Calc.MatchKind.Error;
			}
		}

		/// <summary>
		/// Numeric coercion after EnsureCurrent: Empty2 reads as 0. Error2, Number2 and Boolean
		/// also yield 0 and record a Value error only when ReportErrors is set. ErrorCode always
		/// passes its stored error into args.
		/// </summary>
		internal double GetNumber(ref EvalContext.EvalArgs args)
		{
			EnsureCurrent(ref args);
			switch (CellKind())
			{
			case CellValueKind.Text2:
				return Number2();
			case CellValueKind.Empty2:
				return 0.0;
			case CellValueKind.Error2:
			case CellValueKind.Number2:
			case CellValueKind.Boolean:
				if (args.ReportErrors)
				{
					args.SetError(ValueError.Value);
				}
				return 0.0;
			case CellValueKind.ErrorCode:
				args.SetError(Error());
				return 0.0;
			default:
				return 0.0;
			}
		}

		/// <summary>
		/// Copies count numbers with no kind check. For example, start 3, offset 0 and count 2 copy
		/// cells 3 and 4 into values 0 and 1; an out-of-range index throws from array access.
		/// </summary>
		internal static void CopyValues(Worksheet2.Cell[] cells, int start, double[] values, int offset, int count)
		{
			for (int i = 0; i < count; i++)
			{
				values[offset + i] = cells[start + i].Number2();
			}
		}

		/// <summary>
		/// Same coercion as GetNumber but without EnsureCurrent, so it reads whatever is stored
		/// now.
		/// </summary>
		internal double GetNumberOrZero(ref EvalContext.EvalArgs args)
		{
			switch (CellKind())
			{
			case CellValueKind.Text2:
				return Number2();
			case CellValueKind.Empty2:
				return 0.0;
			case CellValueKind.Error2:
			case CellValueKind.Number2:
			case CellValueKind.Boolean:
				if (args.ReportErrors)
				{
					args.SetError(ValueError.Value);
				}
				return 0.0;
			case CellValueKind.ErrorCode:
				args.SetError(Error());
				return 0.0;
			default:
				return 0.0;
			}
		}

		/// <summary>
		/// True only when CurrentKind is Number2 and its stored boolean is set.
		/// </summary>
		internal bool IsTrueFormula()
		{
			if (CurrentKind() != CellValueKind.Number2)
			{
				return false;
			}
			return BoolValue2();
		}

		/// <summary>
		/// Gives Number for a Text2 cell and 0.0 for every other kind, reporting no error.
		/// </summary>
		internal double GetNumericValue()
		{
			if (CurrentKind() != CellValueKind.Text2)
			{
				return 0.0;
			}
			return Number;
		}

		/// <summary>
		/// Only text-like kinds can match: Error2 compares its stored text, Boolean compares the
		/// empty text, and every other kind returns false.
		/// </summary>
		internal bool EvaluateRange(ref EvalContext.EvalArgs args, ref SparseMap text, HeaderCodeMap.EvalOptions options)
		{
			switch (CellKind())
			{
			case CellValueKind.Error2:
				return args.TextComparer().Matches(ref text, ref GetTexts(args.Context)[IntValue()], options);
			case CellValueKind.Boolean:
				return args.TextComparer().Matches(ref text, ref SparseMap.Empty2, options);
			default:
				return false;
			}
		}

		/// <summary>
		/// Returns the stored text for an Error2 cell and SparseMap.Empty2 for anything else.
		/// </summary>
		internal SparseMap GetReferenceCell(CellContext context)
		{
			if (CellKind() == CellValueKind.Error2)
			{
				SparseMap[] texts = GetTexts(context);
				return texts[IntValue()];
			}
			return SparseMap.Empty2;
		}

		/// <summary>
		/// Reads the slot with no kind check, so the cell must be Error2; ToExpression calls it
		/// only in that case.
		/// </summary>
		internal void GetReferenceOut(CellContext context, out SparseMap text)
		{
			SparseMap[] texts = GetTexts(context);
			text = texts[IntValue()];
		}

		/// <summary>
		/// Shifts both ends of the cell's block entry by offset, rebinds it to block, then flushes
		/// pending work on the entry. For example, Start 10, End 12 and offset 5 become 15 and 17.
		/// </summary>
		internal void AddReference(CellBlock block, int offset)
		{
			CellContext context = block.GetContext();
			CellBlock.BlockEntry[] entries = context.Entries();
			entries[Position()].Start += offset;
			entries[Position()].End += offset;
			entries[Position()].Block = block;
			ResetState(context);
		}

		/// <summary>
		/// Collapses the cell's block entry to the single offset.
		/// </summary>
		internal void RemoveReference(CellBlock block, int offset)
		{
			CellContext context = block.GetContext();
			CellBlock.BlockEntry[] entries = context.Entries();
			entries[Position()].SetSingle(offset);
		}

		/// <summary>
		/// If the entry is already bound to block, nothing changes. Otherwise, when the entry's
		/// Start..End reaches outside first..last, the range is clipped to the entry and gets a new
		/// entry of its own; if it fits inside, the entry is simply rebound. The result is always
		/// End + 1, so the caller continues past the entry. For example, entry 5..20 with first 8
		/// and last 30 yields a new entry for 8..20 and returns 21.
		/// </summary>
		internal int ExpandRange(CellBlock block, int first, int last, Cell[] cells, int index)
		{
			int position = Position();
			CellContext context = block.GetContext();
			CellBlock.BlockEntry[] entries = context.Entries();
			int start = entries[position].Start;
			int end = entries[position].End;
			if ((object)entries[position].Block != block)
			{
				if (start < first || end > last)
				{
					if (first < start)
					{
						first = start;
					}
					if (last > end)
					{
						last = end;
					}
					int newIndex = context.EntryPool.Allocate();
					// Entries is fetched again after Allocate, and again after SplitAt, because
					// these calls work on the context's entry array.
					entries = context.Entries();
					entries[newIndex].Initialize(block, first, last, -1, entries[position].Style());
					// Each cell in the clipped range from index onward is pointed at the new
					// entry, and any content marks that entry done.
					for (int row = first; row <= last; row++)
					{
						cells[index].BlockIndex = newIndex;
						if (cells[index].HasContent())
						{
							entries[newIndex].MarkDone();
						}
						index++;
					}
					// The new entry shares the old entry's style, so the style's retain count is
					// raised.
					entries[newIndex].Style().Retain();
					entries[position].SplitAt(position, first, last);
					entries = context.Entries();
					NotifyChanged(entries, newIndex, position, false, true);
				}
				else
				{
					entries[Position()].Block = block;
				}
			}
			return end + 1;
		}

		/// <summary>
		/// Copies this cell into targetCell: the target is cleared first if it already has a
		/// position, and the source formula is translated to the target location when calc is
		/// given. A null translation, which happens for TABLE formulas, throws
		/// NotImplementedException. Returns the target's position.
		/// </summary>
		internal int CopyTo(CellBlock source, int sourceIndex, CellBlock target, int targetIndex, Calc.CalcContext calc, ref Cell targetCell, int depth, bool keepTables)
		{
			CellContext context = target.GetContext();
			if (targetCell.Position() != 0)
			{
				targetCell.SetValueAt(context, targetIndex);
			}
			Calc.EvalResult formula = GetFormula(source.GetContext());
			if (calc != null)
			{
				Worksheet2 worksheet = target.Worksheet;
				bool isArray;
				ParseFlags flags = GetKindOf(source.GetContext(), out isArray);
				Calc.EvalResult translated = calc.TranslateFormula(formula, sourceIndex, source.SheetIndex, targetIndex, target.SheetIndex, flags, worksheet, isArray);
				if (translated == null)
				{
					throw new NotImplementedException("Cannot copy cells with TABLE(...)");
				}
				formula = translated;
			}
			// Pending reference changes are flushed only after the formula has been stored and the
			// cell copied.
			targetCell.CopyFrom(target.Worksheet, target.StoreFormula(targetIndex, formula), source.Worksheet, ref this);
			if (calc != null)
			{
				calc.References().Flush();
			}
			// With keepTables, a target entry that has no table is queued in PendingTables;
			// without it, Branch is set to byte.MaxValue.
			if (keepTables)
			{
				int position = targetCell.Position();
				CellBlock.BlockEntry[] entries = context.Entries();
				if (entries[position].Table() == null)
				{
					target.PendingTables().Add(position);
				}
			}
			else
			{
				CellBlock.BlockEntry[] entries = context.Entries();
				entries[targetCell.Position()].Branch = byte.MaxValue;
			}
			return targetCell.Position();
		}

		/// <summary>
		/// Same copy as CopyTo but with no formula translation; the caller supplies the stored
		/// slot.
		/// </summary>
		internal void CopyToSimple(CellBlock source, int sourceIndex, CellBlock target, int targetIndex, ref Cell targetCell, int slot)
		{
			if (targetCell.Position() != 0)
			{
				targetCell.SetValueAt(target.GetContext(), targetIndex);
			}
			targetCell.CopyFrom(target.Worksheet, slot, source.Worksheet, ref this);
		}

		/// <summary>
		/// After Refresh, a Text2 number is added to sum and counted, and an Empty2 cell is counted
		/// without changing sum; other kinds are ignored. For example, 3, empty and 4 give sum 7
		/// and count 3.
		/// </summary>
		internal void AccumulateNumber(CellContext context, int row, ref double sum, ref int count)
		{
			Refresh(context, row);
			CellValueKind kind = CurrentKind();
			if (kind != CellValueKind.Empty2)
			{
				if (kind == CellValueKind.Text2)
				{
					sum += Number2();
					count = count + 1;
				}
			}
			else
			{
				count = count + 1;
			}
		}

		/// <summary>
		/// Empty2 adds 0.0 and Text2 adds its number, while other kinds add nothing; there is no
		/// Refresh here.
		/// </summary>
		internal void AddNumberTo(IDoubleSink sink)
		{
			CellValueKind kind = CurrentKind();
			if (kind != CellValueKind.Empty2)
			{
				if (kind == CellValueKind.Text2)
				{
					sink.Add(Number2());
				}
			}
			else
			{
				sink.Add(0.0);
			}
		}

		/// <summary>
		/// Passes Error2 text, a Number2 boolean or an ErrorCode error as byte codes to iterator;
		/// Text2 and Empty2 add nothing.
		/// </summary>
		internal void VisitReference(CellContext context, IRangeIterator iterator)
		{
			switch (CurrentKind())
			{
			case CellValueKind.Error2:
			{
				SparseMap[] texts = GetTexts(context);
				iterator.AddText(ref texts[IntValue()]);
				break;
			}
			case CellValueKind.Number2:
				iterator.AddCode(CellBlock.BoolToByte(BoolValue2()));
				break;
			case CellValueKind.ErrorCode:
				iterator.AddCode(CellBlock.ErrorToByte(Error()));
				break;
			}
		}

		internal CellValueKind GetKindAt(CellContext context, int row)
		{
			Refresh(context, row);
			return CurrentKind();
		}

		/// <summary>
		/// After Refresh, returns a boxed value. Error2 becomes a string of its text, Boolean
		/// becomes an empty string, and ErrorCode or any other kind becomes a boxed error.
		/// </summary>
		internal object GetValueObject(CellContext context, int row)
		{
			Refresh(context, row);
			switch (CellKind())
			{
			case CellValueKind.Text2:
				return ValueFactory.Box(Number);
			case CellValueKind.Empty2:
				return ValueFactory.Empty;
			case CellValueKind.Error2:
			{
				SparseMap[] texts = GetTexts(context);
				SparseMap text = texts[IntValue()];
				return text.ToString();
			}
			case CellValueKind.Boolean:
				return "";
			case CellValueKind.Number2:
				return ValueFactory.Box(BoolValue2());
			default:
			{
				return ValueFactory.Box(Error());
			}
			}
		}

		/// <summary>
		/// Writes this value into target at index, with Empty2 written as 0.0. Both text kinds are
		/// interned in the target's storage, attached at index, and recorded as a text index;
		/// Boolean interns the empty text.
		/// </summary>
		internal void Render(CellBlock source, CellBlock target, int index, bool notify)
		{
			CellValueKind kind = CellKind();
			switch (kind)
			{
			case CellValueKind.Text2:
				target.SetValue(index, Number, notify);
				break;
			case CellValueKind.Empty2:
				target.SetValue(index, 0.0, notify);
				break;
			case CellValueKind.Error2:
			case CellValueKind.Boolean:
			{
				CellStorage storage = target.Storage();
				// The slot index belongs to the source worksheet's text table, so the text is read
				// from source rather than target.
				SparseMap text = ((CellKind() != CellValueKind.Error2) ? SparseMap.Empty2 : GetTexts(source.Worksheet)[IntValue()]);
				int slot = storage.Intern(text);
				storage.Attach(slot, target, index);
				target.SetTextIndex(index, slot, notify);
				break;
			}
			case CellValueKind.Number2:
				target.SetValue(index, BoolValue2(), notify);
				break;
			default:
				target.SetValue(index, Error(), notify);
				break;
			}
		}

		/// <summary>
		/// Unlike Apply, Empty2 is written as the number 0. Error2 text is appended to the sink's
		/// buffer and must then be committed.
		/// </summary>
		internal void RenderTo(CellContext context, int row, Calc.IResultSink sink, bool refresh)
		{
			if (refresh)
			{
				Refresh(context, row);
			}
			switch (CellKind())
			{
			case CellValueKind.Text2:
				sink.SetNumber(Number);
				break;
			case CellValueKind.Empty2:
				sink.SetNumber(0.0);
				break;
			case CellValueKind.Error2:
				sink.TextBuffer.Append(ref GetTexts(context)[IntValue()]);
				sink.CommitText();
				break;
			case CellValueKind.Boolean:
				sink.SetEmptyText();
				break;
			case CellValueKind.Number2:
				sink.SetBool(BoolValue2());
				break;
			default:
				sink.SetError(Error());
				break;
			}
		}

		/// <summary>
		/// Returns true with the number for Text2, or with 0 for Empty2; a false result leaves
		/// value unchanged.
		/// </summary>
		internal bool TryGetNumber(CellContext context, int row, ref double value, bool refresh)
		{
			if (refresh)
			{
				Refresh(context, row);
			}
			if (CellKind() == CellValueKind.Text2)
			{
				value = Number;
				return true;
			}
			if (CellKind() == CellValueKind.Empty2)
			{
				value = 0.0;
				return true;
			}
			return false;
		}

		/// <summary>
		/// Returns true when IsCurrent is false. Otherwise it resolves the cell and returns true
		/// only if the args version did not move.
		/// </summary>
		internal bool HasChanged(ref EvalContext.EvalArgs args)
		{
			int version = args.Version();
			if (IsCurrent(ref args))
			{
				Resolve(ref args);
				return version == args.Version();
			}
			return true;
		}

		internal Calc.EvalResult ToExpression(CellContext context)
		{
			EvalContext evaluator = context.Evaluator;
			switch (CellKind())
			{
			case CellValueKind.Text2:
				return evaluator.CreateNumber(Number);
			case CellValueKind.Empty2:
				return evaluator.EmptyResult;
			case CellValueKind.Error2:
				SparseMap text;
				GetReferenceOut(context, out text);
				return evaluator.CreateText(ref text, GetBlock(context));
			case CellValueKind.Boolean:
				return evaluator.EmptyTextResult;
			case CellValueKind.Number2:
				return evaluator.CreateBool(BoolValue2());
			default:
				return evaluator.CreateError(Error());
			}
		}

		/// <summary>
		/// Resets the cell to Empty2 at row. A dirty cell is queued first, using the entry's block
		/// before anything changes, and any linked text is unlinked. The entry is then extended to
		/// cover row.
		/// </summary>
		internal void SetValueAt(CellContext context, int row)
		{
			int position = Position();
			CellBlock.BlockEntry[] entries = context.Entries();
			if (IsDirty2())
			{
				context.Evaluator.Enqueue(new CellBlock.CellCursor(entries[position].Block, row));
			}
			int linked = LinkedIndex();
			if (linked != 0)
			{
				entries[position].Storage().TextTable.Unlink(linked);
			}
			Kind = (byte)CellValueKind.Empty2;
			BlockIndex = 0;
			entries[position].Extend(position, row);
		}

		internal void ClearActive()
		{
			CellFlags flags = Flags();
			SetFlags(flags & ~CellFlags.Active);
		}

		internal void ResetState(CellContext context)
		{
			CellBlock.BlockEntry[] entries = context.Entries();
			entries[Position()].FlushPending();
		}

		/// <summary>
		/// Sets the Locked bit; ClearTracked clears the same bit.
		/// </summary>
		internal void MarkTracked()
		{
			CellFlags flags = Flags();
			SetFlags(flags | CellFlags.Locked);
		}

		internal void ClearTracked()
		{
			CellFlags flags = Flags();
			SetFlags(flags & ~CellFlags.Locked);
		}

		/// <summary>
		/// Gives the cell the Boolean kind, which the readers above treat as empty text.
		/// </summary>
		internal void SetFormulaKind(CellContext context)
		{
			SetKind(context, CellValueKind.Boolean);
		}

		internal void MarkActive()
		{
			CellFlags flags = Flags();
			SetFlags(flags | CellFlags.Active);
		}

		/// <summary>
		/// After EnsureCurrent, copies this value into target through target's setters, which
		/// release target's old text slot as needed; Error2 text is copied into target's own text
		/// table.
		/// </summary>
		internal void Evaluate(ref EvalContext.EvalArgs args, ref Cell target)
		{
			EnsureCurrent(ref args);
			switch (CellKind())
			{
			case CellValueKind.Text2:
				target.SetNumberDirect(ref args, Number);
				break;
			case CellValueKind.Empty2:
				target.ClearNumber(args.Context);
				break;
			case CellValueKind.Error2:
				target.SetReferenceOn(target.GetWorksheet(args.Context), ref GetTexts(args.Context)[IntValue()]);
				break;
			case CellValueKind.Boolean:
				target.SetFormulaKind(args.Context);
				break;
			case CellValueKind.Number2:
				target.SetBool(args.Context, BoolValue2());
				break;
			case CellValueKind.ErrorCode:
				target.SetError(args.Context, Error());
				break;
			}
		}

		/// <summary>
		/// Moves the entry's limit to row and clears the Active flag.
		/// </summary>
		internal void SetRowValue(CellContext context, int row)
		{
			CellBlock.BlockEntry[] entries = context.Entries();
			entries[Position()].SetLimitIndex(row);
			ClearActive();
		}

		internal void Recalculate(ref EvalContext.EvalArgs args)
		{
			SetNumber(ref args, args.Result);
		}

		/// <summary>
		/// On success, a nonzero value makes the cell Text2 and stores it; when the Tracked flag is
		/// set, Number is then reloaded through SetBlockIndex. Zero makes the cell Empty2 with
		/// Number 0. On failure the last error is stored as ErrorCode and cleared from args, so the
		/// next evaluation does not inherit it.
		/// </summary>
		internal void SetNumber(ref EvalContext.EvalArgs args, double value)
		{
			if (args.IsSuccess())
			{
				if (value != 0.0)
				{
					if (CellKind() != CellValueKind.Text2)
					{
						MarkVolatile(args.Context);
					}
					Number = value;
					if ((Flags() & CellFlags.Tracked) != 0)
					{
						SetBlockIndex(args.Context, args.CurrentIndex());
					}
				}
				else if (CellKind() != CellValueKind.Empty2)
				{
					MarkNonVolatile(args.Context);
					Number = 0.0;
				}
				return;
			}
			SetKind(args.Context, CellValueKind.ErrorCode);
			SetErrorValue(args.LastError());
			args.ClearError();
		}

		/// <summary>
		/// Same store as SetNumber but without checking whether args succeeded.
		/// </summary>
		internal void SetNumberChecked(ref EvalContext.EvalArgs args, double value)
		{
			if (value != 0.0)
			{
				if (CellKind() != CellValueKind.Text2)
				{
					MarkVolatile(args.Context);
				}
				Number = value;
				if ((Flags() & CellFlags.Tracked) != 0)
				{
					SetBlockIndex(args.Context, args.CurrentIndex());
				}
			}
			else if (CellKind() != CellValueKind.Empty2)
			{
				MarkNonVolatile(args.Context);
				Number = 0.0;
			}
		}

		/// <summary>
		/// Like SetNumber, but NaN and infinities fail the MaxValue test and store a Num error.
		/// Magnitudes below 2.2250738585072014E-308, zero among them, are stored as Empty2 with
		/// Number 0; for example, 1e-320 becomes empty.
		/// </summary>
		internal void SetNumberValidated(ref EvalContext.EvalArgs args, double value)
		{
			double magnitude = Math.Abs(value);
			if (args.IsSuccess())
			{
				if (magnitude <= double.MaxValue)
				{
					if (magnitude >= 2.2250738585072014E-308)
					{
						if (CellKind() != CellValueKind.Text2)
						{
							MarkVolatile(args.Context);
						}
						Number = value;
						if ((Flags() & CellFlags.Tracked) != 0)
						{
							SetBlockIndex(args.Context, args.CurrentIndex());
						}
					}
					else if (CellKind() != CellValueKind.Empty2)
					{
						MarkNonVolatile(args.Context);
						Number = 0.0;
					}
					return;
				}
				SetKind(args.Context, CellValueKind.ErrorCode);
				SetErrorValue(ValueError.Num);
				return;
			}
			SetKind(args.Context, CellValueKind.ErrorCode);
			SetErrorValue(args.LastError());
			args.ClearError();
		}

		/// <summary>
		/// Stores the value as Text2 with no zero check, so 0 stays Text2 here.
		/// </summary>
		internal void SetNumberDirect(ref EvalContext.EvalArgs args, double value)
		{
			if (CellKind() != CellValueKind.Text2)
			{
				MarkVolatile(args.Context);
			}
			Number = value;
			if ((Flags() & CellFlags.Tracked) != 0)
			{
				SetBlockIndex(args.Context, args.CurrentIndex());
			}
		}

		/// <summary>
		/// Reloads Number from the worksheet's value source at row. A reloaded 0 turns the kind to
		/// Empty2, which keeps zero stored as empty.
		/// </summary>
		internal void SetBlockIndex(CellContext context, int row)
		{
			GetWorksheet(context).GetValueSource(row, GetLength(context)).ReadNumber(ref Number);
			if (Number == 0.0)
			{
				Kind = (byte)CellValueKind.Empty2;
			}
		}

		/// <summary>
		/// Does nothing if the kind is unchanged. The text slot is released before Kind is
		/// overwritten, because the release reads the slot index from Number.
		/// </summary>
		internal void SetKind(CellContext context, CellValueKind kind)
		{
			if (CellKind() != kind)
			{
				CellBlock.BlockEntry[] entries = context.Entries();
				entries[Position()].MarkDone();
				if (CellKind() == CellValueKind.Error2)
				{
					ReleaseString(entries[Position()].Storage());
				}
				Kind = (byte)kind;
			}
		}

		private void ReleaseString(Worksheet2 worksheet)
		{
			worksheet.TextTable.Release(IntValue());
		}

		/// <summary>
		/// Both this method and MarkNonVolatile release an Error2 text slot before changing kind;
		/// Number is left for the caller to set.
		/// </summary>
		internal void MarkVolatile(CellContext context)
		{
			if (CellKind() == CellValueKind.Error2)
			{
				ReleaseString(GetWorksheet(context));
			}
			Kind = (byte)CellValueKind.Text2;
		}

		internal void MarkNonVolatile(CellContext context)
		{
			if (CellKind() == CellValueKind.Error2)
			{
				ReleaseString(GetWorksheet(context));
			}
			Kind = (byte)CellValueKind.Empty2;
		}

		/// <summary>
		/// An empty string sets the Boolean kind and uses no slot; otherwise a slot is reserved or
		/// reused, and the text is assigned into it.
		/// </summary>
		internal void SetText(CellContext context, string text)
		{
			int length = text.Length;
			if (length == 0)
			{
				SetKind(context, CellValueKind.Boolean);
				return;
			}
			Worksheet2 worksheet = GetWorksheet(context);
			int slot = ReserveSlot(worksheet, length);
			SparseMap[] texts = GetTexts(worksheet);
			texts[slot].Assign(text);
		}

		/// <summary>
		/// An Error2 cell reuses its slot, and the buffer grows only when capacity is too small:
		/// capacity 8 with length 12 gets a new buffer of 12. Because Get returns a copy of the
		/// struct, Set writes the new buffer back. Otherwise a new buffer is added, the cell
		/// becomes Error2, its index is stored in Number, and the entry is marked done.
		/// </summary>
		internal int ReserveSlot(Worksheet2 worksheet, int length)
		{
			ReferenceList<SparseMap> texts = GetTextList(worksheet);
			int result;
			if (CellKind() == CellValueKind.Error2)
			{
				result = IntValue();
				SparseMap text = texts.Get(result);
				if (text.Capacity() < length)
				{
					text.SetBuffer(SparseMap.Allocate(length));
					texts.Set(result, text);
				}
			}
			else
			{
				SparseMap text = default(SparseMap);
				text.SetBuffer(SparseMap.Allocate(length));
				result = texts.Add(text);
				Kind = (byte)CellValueKind.Error2;
				SetIntValue(result);
				CellBlock.BlockEntry[] entries = worksheet.Entries();
				entries[Position()].MarkDone();
			}
			return result;
		}

		internal void SetReference(CellContext context, ref SparseMap text)
		{
			SetReferenceOn(GetWorksheet(context), ref text);
		}

		/// <summary>
		/// Empty text sets the Boolean kind; otherwise the text is copied into a reserved slot on
		/// worksheet.
		/// </summary>
		internal void SetReferenceOn(Worksheet2 worksheet, ref SparseMap text)
		{
			int length = text.Length();
			if (length == 0)
			{
				SetKind(worksheet.GetCellContext(), CellValueKind.Boolean);
				return;
			}
			int slot = ReserveSlot(worksheet, length);
			SparseMap[] texts = GetTexts(worksheet);
			texts[slot].Assign(ref text);
		}

		/// <summary>
		/// Any non-empty cell becomes Empty2 with Number 0, releasing an Error2 slot.
		/// </summary>
		internal void ClearNumber(CellContext context)
		{
			if (CellKind() != CellValueKind.Empty2)
			{
				MarkNonVolatile(context);
				Number = 0.0;
			}
		}

		/// <summary>
		/// When TrackVolatile is set, the result depends only on whether the formula is volatile;
		/// otherwise it needs TrackIndirect and an indirect reference.
		/// </summary>
		internal bool NeedsRecalc(ref EvalContext.EvalArgs args)
		{
			if (args.Aggregate.TrackVolatile)
			{
				return GetFormula(args.Context).IsVolatile();
			}
			return args.Aggregate.TrackIndirect && GetFormula(args.Context).HasIndirect();
		}

		/// <summary>
		/// After EnsureCurrent, Text2 adds its number and Empty2 adds 0, Number2 adds a boolean,
		/// both text kinds add a count of 1, and ErrorCode or any other kind adds its error.
		/// </summary>
		internal void WriteResult(ref EvalContext.EvalArgs args)
		{
			EnsureCurrent(ref args);
			switch (CellKind())
			{
			case CellValueKind.Text2:
				args.Aggregate.AddNumber(Number);
				break;
			case CellValueKind.Empty2:
				args.Aggregate.AddNumber(0.0);
				break;
			case CellValueKind.Number2:
				args.Aggregate.AddBool();
				break;
			case CellValueKind.Error2:
			case CellValueKind.Boolean:
				args.Aggregate.AddCount(1);
				break;
			default:
				args.Aggregate.AddError(ref args, Error());
				break;
			}
		}

		/// <summary>
		/// After Refresh, calls action with the number for Text2 or with 0 for Empty2; other kinds
		/// skip it.
		/// </summary>
		internal void InvokeNumber(CellContext context, int row, Action<double> action)
		{
			Refresh(context, row);
			if (CellKind() == CellValueKind.Text2)
			{
				action(Number);
				return;
			}
			if (CellKind() == CellValueKind.Empty2)
			{
				action(0.0);
				return;
			}
		}

		/// <summary>
		/// After EnsureCurrent, passes the value to the visitor overload for its kind and returns
		/// the visitor's answer; Boolean is passed as empty text.
		/// </summary>
		internal bool Accept(ref EvalContext.EvalArgs args, ref EvalContext.ValueVisitor visitor)
		{
			EnsureCurrent(ref args);
			switch (CellKind())
			{
			case CellValueKind.Text2:
				return visitor.Visit(ref args, Number);
			case CellValueKind.Empty2:
				return visitor.Visit(ref args);
			case CellValueKind.Error2:
			{
				SparseMap[] texts = GetTexts(args.Context);
				return visitor.Visit(ref args, ref texts[IntValue()]);
			}
			case CellValueKind.Boolean:
			{
				SparseMap text = SparseMap.Empty2;
				return visitor.Visit(ref args, ref text);
			}
			case CellValueKind.Number2:
				return visitor.Visit(ref args, BoolValue2());
			default:
				return visitor.Visit(ref args, Error());
			}
		}

		/// <summary>
		/// Same as Accept but without EnsureCurrent, and Error2 text is read from the given
		/// worksheet.
		/// </summary>
		internal bool AcceptOn(ref EvalContext.EvalArgs args, Worksheet2 worksheet, ref EvalContext.ValueVisitor visitor)
		{
			switch (CellKind())
			{
			case CellValueKind.Text2:
				return visitor.Visit(ref args, Number);
			case CellValueKind.Empty2:
				return visitor.Visit(ref args);
			case CellValueKind.Error2:
			{
				SparseMap[] texts = GetTexts(worksheet);
				return visitor.Visit(ref args, ref texts[IntValue()]);
			}
			case CellValueKind.Boolean:
			{
				SparseMap text = SparseMap.Empty2;
				return visitor.Visit(ref args, ref text);
			}
			case CellValueKind.Number2:
				return visitor.Visit(ref args, BoolValue2());
			default:
				return visitor.Visit(ref args, Error());
			}
		}

		/// <summary>
		/// After EnsureCurrent, ErrorCode sets the error, Text2 adds its number and Empty2 adds an
		/// empty entry; other kinds are skipped.
		/// </summary>
		internal void WriteNumber(ref EvalContext.EvalArgs args)
		{
			EnsureCurrent(ref args);
			switch (CellKind())
			{
			case CellValueKind.ErrorCode:
				args.SetError(Error());
				break;
			case CellValueKind.Text2:
				args.Numbers.Add(Number);
				break;
			case CellValueKind.Empty2:
				args.Numbers.AddEmpty();
				break;
			}
		}

		/// <summary>
		/// Returns false for ErrorCode, after setting the error, and for every non-numeric kind.
		/// </summary>
		internal bool TryWriteNumber(ref EvalContext.EvalArgs args)
		{
			EnsureCurrent(ref args);
			switch (CellKind())
			{
			case CellValueKind.ErrorCode:
				args.SetError(Error());
				return false;
			case CellValueKind.Text2:
				args.Numbers.Add(Number);
				return true;
			case CellValueKind.Empty2:
				args.Numbers.AddEmpty();
				return true;
			default:
				return false;
			}
		}

		/// <summary>
		/// Same as WriteNumber but without EnsureCurrent.
		/// </summary>
		internal void WriteValue(ref EvalContext.EvalArgs args)
		{
			switch (CellKind())
			{
			case CellValueKind.ErrorCode:
				args.SetError(Error());
				break;
			case CellValueKind.Text2:
				args.Numbers.Add(Number);
				break;
			case CellValueKind.Empty2:
				args.Numbers.AddEmpty();
				break;
			}
		}

		/// <summary>
		/// Acts only when the calc mode is nonzero, NeverRecalc is off and no cursor is pending. It
		/// starts a recalc if none is running, then queues this cell when its entry starts before
		/// row or the cell is dirty.
		/// </summary>
		internal void Refresh(CellContext context, int row)
		{
			if (context.CalcMode() != 0 && !context.NeverRecalc)
			{
				EvalContext evaluator = context.Evaluator;
				if (evaluator.Settings().Current.PendingCursor.IsNull())
				{
					bool recalculating = evaluator.IsRecalculating();
					if (!recalculating)
					{
						evaluator.BeginRecalc();
					}
					CellBlock.BlockEntry[] entries = context.Entries();
					if (entries[Position()].StartsBefore(row) || IsDirty2())
					{
						evaluator.Enqueue(new CellBlock.CellCursor(entries[Position()].Block, row), recalculating);
					}
				}
			}
		}

		/// <summary>
		/// Equal only when all four stored fields match.
		/// </summary>
		internal bool SameContent(ref Cell other)
		{
			return BlockIndex == other.BlockIndex && FlagBits == other.FlagBits && Number == other.Number && Kind == other.Kind;
		}

		/// <summary>
		/// While args is suspended no commit happens, so a stale value can be read.
		/// </summary>
		internal void EnsureCurrent(ref EvalContext.EvalArgs args)
		{
			if (!args.IsSuspended() && args.Blocks()[Position()].NeedsUpdate(ref args))
			{
				Commit(ref args);
			}
		}

		/// <summary>
		/// Looks up the entry by BlockIndex, not by Position.
		/// </summary>
		internal CellBlock GetOwnerCell(CellContext context)
		{
			CellBlock.BlockEntry[] entries = context.Entries();
			return entries[BlockIndex].Block;
		}

		private void NotifyTarget(ref EvalContext.EvalArgs args)
		{
			args.Tracker.Notify(GetOwnerCell(args.Context), ref args.TrackState);
		}

		/// <summary>
		/// Calls to this method are dropped unless DEBUG is defined.
		/// </summary>
		[Conditional("DEBUG")]
		private void TraceNoop(ref EvalContext.EvalArgs args)
		{
		}

		/// <summary>
		/// Notifies the tracker about the owning block and then completes the cell; Resolve runs
		/// the same two steps.
		/// </summary>
		internal void Commit(ref EvalContext.EvalArgs args)
		{
			NotifyTarget(ref args);
			args.Complete(ref this);
		}

		internal void Resolve(ref EvalContext.EvalArgs args)
		{
			args.Tracker.Notify(GetOwnerCell(args.Context), ref args.TrackState);
			args.Complete(ref this);
		}

		/// <summary>
		/// Returns the NeedsUpdate result for the cell's entry.
		/// </summary>
		internal bool IsCurrent(ref EvalContext.EvalArgs args)
		{
			return args.Blocks()[Position()].NeedsUpdate(ref args);
		}

		internal CellValueKind CellKind()
		{
			return (CellValueKind)Kind;
		}

		private CellFlags Flags()
		{
			return (CellFlags)FlagBits;
		}

		private void SetFlags(CellFlags flags)
		{
			FlagBits = (byte)flags;
		}

		internal bool IsDirty2()
		{
			return (Flags() & CellFlags.Dirty) != 0;
		}

		internal void MarkDirty()
		{
			CellFlags flags = Flags();
			SetFlags(flags | CellFlags.Dirty);
		}

		internal void ClearDirty()
		{
			CellFlags flags = Flags();
			SetFlags(flags & ~CellFlags.Dirty);
		}

		internal Worksheet2 GetWorksheet(CellContext context)
		{
			CellBlock.BlockEntry[] entries = context.Entries();
			return entries[BlockIndex].Storage();
		}

		private Workbook2 GetBlock(CellContext context)
		{
			CellBlock.BlockEntry[] entries = context.Entries();
			return entries[BlockIndex].Workbook();
		}

		/// <summary>
		/// Number holds the error as an integer code.
		/// </summary>
		private ValueError ErrorValue()
		{
			return (ValueError)(int)Number;
		}

		private void SetErrorValue(ValueError error)
		{
			Number = (int)error;
		}

		private bool BoolValue()
		{
			return Number != 0.0;
		}

		private void SetBoolValue(bool value)
		{
			if (value)
			{
				Number = 1.0;
			}
			else
			{
				Number = 0.0;
			}
		}

		/// <summary>
		/// Text2 adds its number and counts 1, Empty2 counts 1 only, and ErrorCode sets the error;
		/// other kinds are ignored.
		/// </summary>
		internal void CountNumbers(ref EvalContext.EvalArgs args, ref EvalContext.CountAccumulator counter)
		{
			switch (CellKind())
			{
			case CellValueKind.Text2:
				args.Numbers.Add(Number);
				counter.Count += 1.0;
				break;
			case CellValueKind.Empty2:
				counter.Count += 1.0;
				break;
			case CellValueKind.ErrorCode:
				args.SetError(Error());
				break;
			}
		}

		/// <summary>
		/// Truncates Number to an int, which is the text slot index for Error2 cells.
		/// </summary>
		private int IntValue()
		{
			return (int)Number;
		}

		private void SetIntValue(int value)
		{
			Number = value;
		}

		/// <summary>
		/// Tests the Active flag.
		/// </summary>
		private bool IsVolatile()
		{
			return (Flags() & CellFlags.Active) != 0;
		}
	}

	internal partial class ColumnDimensions : IComparer<AreaRef>
	{
		private Worksheet2 Owner;

		private BlockList<AreaRef> Areas;

		/// <summary>
		/// The largest Span of any added area; only Add raises it, and RemoveAt leaves it
		/// unchanged.
		/// </summary>
		private int MaxSpan;

		/// <summary>
		/// Counts Add calls and is returned by Count5; RemoveAt does not lower it, while Size
		/// reports the list's own count.
		/// </summary>
		private int ItemCount;

		/// <summary>
		/// Returns the area at a raw list index.
		/// </summary>
		internal AreaRef this[int index]
		{
			get
			{
				return Areas.Get(index);
			}
		}

		/// <summary>
		/// Returns Exact for an area matching the rectangle, Overlaps if some area lies wholly
		/// inside it, and None otherwise. An area that crosses the rectangle's edge throws.
		/// </summary>
		internal CopyFlags FindMergeState(int top, int left, int bottom, int right)
		{
			CopyFlags result = CopyFlags.None;
			if (Size() != 0)
			{
				AreaRef[] items = Areas.Items;
				// The scan starts MaxSpan - 1 rows above top, so an earlier area tall enough to
				// reach top is not missed: with top 10 and MaxSpan 4 it starts at 7. It stops at
				// the first area whose top is below bottom.
				int index = LowerBoundRow(top - MaxSpan + 1);
				while (index < items.Length && items[index].Top() <= bottom)
				{
					if (!items[index].Intersects(top, left, bottom, right))
					{
						index = Areas.Next(index);
						continue;
					}
					if (!items[index].IsWithin(top, left, bottom, right))
					{
						throw new InvalidOperationException("Operation is not valid for a partial merged cell.");
					}
					if (items[index].Matches(top, left, bottom, right))
					{
						return CopyFlags.Exact;
					}
					result = CopyFlags.Overlaps;
					index = Areas.Next(index);
				}
			}
			return result;
		}

		internal ColumnDimensions(Worksheet2 owner)
		{
			Owner = owner;
			Areas.Init();
		}

		internal int Count5()
		{
			return ItemCount;
		}

		/// <summary>
		/// Equal only with the same count and each pair equal in list order, with both lists walked
		/// in step through Next.
		/// </summary>
		internal bool SameAs(ColumnDimensions other)
		{
			int remaining = Size();
			if (remaining != other.Size())
			{
				return false;
			}
			if (remaining != 0)
			{
				AreaRef[] items = Areas.Items;
				AreaRef[] otherItems = other.Areas.Items;
				int index = Areas.IndexAt(0);
				int otherIndex = other.Areas.IndexAt(0);
				while (true)
				{
					if (!items[index].SameAs(ref otherItems[otherIndex]))
					{
						return false;
					}
					remaining = remaining - 1;
					if (remaining == 0)
					{
						break;
					}
					index = Areas.Next(index);
					otherIndex = other.Areas.Next(otherIndex);
				}
			}
			return true;
		}

		internal int Size()
		{
			return Areas.Count();
		}

		internal void RemoveAt(int index)
		{
			Areas.RemoveAt(index);
		}

		/// <summary>
		/// Raises MaxSpan when the new area is wider, which FindMergeState's starting row relies
		/// on.
		/// </summary>
		internal void Add(AreaRef area)
		{
			ItemCount++;
			if (area.Span() > MaxSpan)
			{
				MaxSpan = area.Span();
			}
			Areas.Add(area);
		}
	}
}
