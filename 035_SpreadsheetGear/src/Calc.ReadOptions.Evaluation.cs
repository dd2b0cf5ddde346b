/*
 * Evaluates a value whose kind comes from ftn() and routes it to an IResultSink, which is either
 * this object or a supplied target. Most methods are switches on that kind. Array kinds
 * (ArrayValue, ColumnArray, RowVector, ColumnVector) are handed to args or read at a cell. Range
 * kinds become a range through GetRowRange, GetRefErrorRange, GetIntersection or GetOffsetRange
 * and are then forwarded. Kinds ᜈ, ᜉ and ᜊ usually turn into Ref or Value errors. Several methods
 * rewrite the kind through base.ᜁ(MatchKind) or change the bound fields, so each call acts on
 * whatever state earlier calls left behind.
 */
using System;
using SpreadsheetGear;

internal partial class Calc
{
	internal partial class ReadOptions : IResultSink
	{
		/// <summary>
		/// Resolves the current value in place, with this as the sink. Kinds ᜁ, ᜂ, ᜃ, ᜄ and ᜀ have
		/// no case and are left unchanged. The range kinds forward through ᜁ, ᜈ becomes a Ref
		/// error, and ᜉ and ᜊ become a Value error.
		/// </summary>
		internal void Visit(ref EvalContext.EvalArgs args)
		{
			switch (ftn())
			{
				case MatchKind.ᜅ:
					GetRowRange(ref args).ᜁ(ref args, this);
					break;
				case MatchKind.ᜆ:
					GetRefErrorRange(ref args).ᜁ(ref args, this);
					break;
				case MatchKind.ᜋ:
					args.ᜀ(ArrayValue, this);
					break;
				case MatchKind.ᜍ:
					base.ᜁ(args.ᜀ(RowVector));
					break;
				case MatchKind.ᜌ:
					args.ᜀ(ColumnArray, this);
					break;
				case MatchKind.ᜎ:
					base.ᜁ(args.ᜀ(ColumnVector));
					break;
				case MatchKind.ᜇ:
					GetIntersection(ref args).ᜁ(ref args, this);
					break;
				case MatchKind.ᜈ:
					base.ᜁ(ref args, SpreadsheetGear.ValueError.Ref);
					break;
				case MatchKind.ᜉ:
				case MatchKind.ᜊ:
					base.ᜁ(ref args, SpreadsheetGear.ValueError.Value);
					break;
			}
		}

		/// <summary>
		/// Same as Visit except that ᜇ is not resolved through GetIntersection; it joins ᜉ and ᜊ
		/// and becomes a Value error.
		/// </summary>
		internal void VisitReversed(ref EvalContext.EvalArgs args)
		{
			switch (ftn())
			{
				case MatchKind.ᜅ:
					GetRowRange(ref args).ᜁ(ref args, this);
					break;
				case MatchKind.ᜆ:
					GetRefErrorRange(ref args).ᜁ(ref args, this);
					break;
				case MatchKind.ᜋ:
					args.ᜀ(ArrayValue, this);
					break;
				case MatchKind.ᜍ:
					base.ᜁ(args.ᜀ(RowVector));
					break;
				case MatchKind.ᜌ:
					args.ᜀ(ColumnArray, this);
					break;
				case MatchKind.ᜎ:
					base.ᜁ(args.ᜀ(ColumnVector));
					break;
				case MatchKind.ᜈ:
					base.ᜁ(ref args, SpreadsheetGear.ValueError.Ref);
					break;
				case MatchKind.ᜇ:
				case MatchKind.ᜉ:
				case MatchKind.ᜊ:
					base.ᜁ(ref args, SpreadsheetGear.ValueError.Value);
					break;
			}
		}

		/// <summary>
		/// Same dispatch as Visit, but the range kinds ᜅ, ᜆ and ᜇ call ᜂ on the range instead of ᜁ.
		/// </summary>
		internal void VisitCounted(ref EvalContext.EvalArgs args)
		{
			switch (ftn())
			{
				case MatchKind.ᜅ:
					GetRowRange(ref args).ᜂ(ref args, this);
					break;
				case MatchKind.ᜆ:
					GetRefErrorRange(ref args).ᜂ(ref args, this);
					break;
				case MatchKind.ᜋ:
					args.ᜀ(ArrayValue, this);
					break;
				case MatchKind.ᜍ:
					base.ᜁ(args.ᜀ(RowVector));
					break;
				case MatchKind.ᜌ:
					args.ᜀ(ColumnArray, this);
					break;
				case MatchKind.ᜎ:
					base.ᜁ(args.ᜀ(ColumnVector));
					break;
				case MatchKind.ᜇ:
					GetIntersection(ref args).ᜂ(ref args, this);
					break;
				case MatchKind.ᜈ:
					base.ᜁ(ref args, SpreadsheetGear.ValueError.Ref);
					break;
				case MatchKind.ᜉ:
				case MatchKind.ᜊ:
					base.ᜁ(ref args, SpreadsheetGear.ValueError.Value);
					break;
			}
		}

		/// <summary>
		/// Unlike Visit, this also copies scalar kinds into target, and any kind without a case (ᜉ
		/// included) becomes a Value error on target.
		/// </summary>
		internal void Combine(ref EvalContext.EvalArgs args, ReadOptions target)
		{
			switch (ftn())
			{
				case MatchKind.ᜁ:
					target.ᜁ(foh);
					break;
				case MatchKind.ᜃ:
					target.ᜃ(this.ᜰ());
					break;
				case MatchKind.ᜂ:
					target.ᜂ(ref foi);
					break;
				case MatchKind.ᜄ:
					target.ᜁ(ref args, this.ᜧ());
					break;
				case MatchKind.ᜀ:
					target.fox();
					break;
				case MatchKind.ᜋ:
					args.ᜀ(ArrayValue, target);
					break;
				case MatchKind.ᜍ:
					target.ᜁ(args.ᜀ(RowVector));
					break;
				case MatchKind.ᜌ:
					args.ᜀ(ColumnArray, target);
					break;
				case MatchKind.ᜎ:
					target.ᜁ(args.ᜀ(ColumnVector));
					break;
				case MatchKind.ᜅ:
					GetRowRange(ref args).ᜁ(ref args, target);
					break;
				case MatchKind.ᜆ:
					GetRefErrorRange(ref args).ᜁ(ref args, target);
					break;
				case MatchKind.ᜇ:
					GetIntersection(ref args).ᜁ(ref args, target);
					break;
				case MatchKind.ᜈ:
					target.ᜁ(ref args, SpreadsheetGear.ValueError.Ref);
					break;
				case MatchKind.ᜊ:
				{
					// Gets an index from args using ᜍ() and ᜅ() of Items[ItemCount]. The
					// args.gvf() check then decides whether target receives that item with Sheet
					// or takes the state of args through ᜥ.
					int index = args.ᜁ(Items[ItemCount].ᜍ(), Items[ItemCount].ᜅ());
					if (args.gvf())
					{
						target.ᜀ(Sheet, ref Items[index]);
					}
					else
					{
						target.ᜥ(ref args);
					}
					break;
				}
				default:
					target.ᜁ(ref args, SpreadsheetGear.ValueError.Value);
					break;
			}
		}

		/// <summary>
		/// Identical to Combine except that ᜇ resolves through GetIntersectionOrValue instead of
		/// GetIntersection.
		/// </summary>
		internal void CombineReversed(ref EvalContext.EvalArgs args, ReadOptions target)
		{
			switch (ftn())
			{
				case MatchKind.ᜁ:
					target.ᜁ(foh);
					break;
				case MatchKind.ᜃ:
					target.ᜃ(this.ᜰ());
					break;
				case MatchKind.ᜂ:
					target.ᜂ(ref foi);
					break;
				case MatchKind.ᜄ:
					target.ᜁ(ref args, this.ᜧ());
					break;
				case MatchKind.ᜀ:
					target.fox();
					break;
				case MatchKind.ᜋ:
					args.ᜀ(ArrayValue, target);
					break;
				case MatchKind.ᜍ:
					target.ᜁ(args.ᜀ(RowVector));
					break;
				case MatchKind.ᜌ:
					args.ᜀ(ColumnArray, target);
					break;
				case MatchKind.ᜎ:
					target.ᜁ(args.ᜀ(ColumnVector));
					break;
				case MatchKind.ᜅ:
					GetRowRange(ref args).ᜁ(ref args, target);
					break;
				case MatchKind.ᜆ:
					GetRefErrorRange(ref args).ᜁ(ref args, target);
					break;
				case MatchKind.ᜇ:
					GetIntersectionOrValue(ref args).ᜁ(ref args, target);
					break;
				case MatchKind.ᜈ:
					target.ᜁ(ref args, SpreadsheetGear.ValueError.Ref);
					break;
				case MatchKind.ᜊ:
				{
					int index = args.ᜁ(Items[ItemCount].ᜍ(), Items[ItemCount].ᜅ());
					if (args.gvf())
					{
						target.ᜀ(Sheet, ref Items[index]);
					}
					else
					{
						target.ᜥ(ref args);
					}
					break;
				}
				default:
					target.ᜁ(ref args, SpreadsheetGear.ValueError.Value);
					break;
			}
		}

		/// <summary>
		/// Like Combine, but there is no ᜊ case, so ᜊ and ᜉ both fall to the default Value error.
		/// </summary>
		internal void Dispatch(ref EvalContext.EvalArgs args, IResultSink sink)
		{
			switch (ftn())
			{
				case MatchKind.ᜁ:
					sink.ᜁ(foh);
					break;
				case MatchKind.ᜃ:
					sink.ᜃ(this.ᜰ());
					break;
				case MatchKind.ᜂ:
					sink.ᜂ(ref foi);
					break;
				case MatchKind.ᜄ:
					sink.ᜁ(ref args, this.ᜧ());
					break;
				case MatchKind.ᜀ:
					sink.fox();
					break;
				case MatchKind.ᜋ:
					args.ᜀ(ArrayValue, sink);
					break;
				case MatchKind.ᜍ:
					sink.ᜁ(args.ᜀ(RowVector));
					break;
				case MatchKind.ᜌ:
					args.ᜀ(ColumnArray, sink);
					break;
				case MatchKind.ᜎ:
					sink.ᜁ(args.ᜀ(ColumnVector));
					break;
				case MatchKind.ᜅ:
					GetRowRange(ref args).ᜁ(ref args, sink);
					break;
				case MatchKind.ᜆ:
					GetRefErrorRange(ref args).ᜁ(ref args, sink);
					break;
				case MatchKind.ᜇ:
					GetIntersection(ref args).ᜁ(ref args, sink);
					break;
				case MatchKind.ᜈ:
					sink.ᜁ(ref args, SpreadsheetGear.ValueError.Ref);
					break;
				default:
					sink.ᜁ(ref args, SpreadsheetGear.ValueError.Value);
					break;
			}
		}

		/// <summary>
		/// Only kinds ᜇ and ᜅ can grow; any other kind returns false and is left untouched. For ᜅ,
		/// RestoreBounds first turns it into a single-cell ᜇ at SavedLeft and SavedTop.
		/// </summary>
		internal bool TryExtend(ref EvalContext.EvalArgs args, int columns, int rows)
		{
			MatchKind kind = ftn();
			if (kind == MatchKind.ᜅ)
			{
				RestoreBounds(ref args);
			}
			else if (kind != MatchKind.ᜇ)
			{
				return false;
			}
			// A false result here still leaves a former ᜅ converted to ᜇ by RestoreBounds.
			if (!ChangeTracker.ᜀ(FirstColumn, (int)FirstRow, FirstColumn + columns, FirstRow + rows))
			{
				return false;
			}
			// Bounds only grow and never shrink. With FirstColumn 3, LastColumn 4 and columns 2,
			// LastColumn becomes 5; had LastColumn been 7, it would stay 7.
			if (FirstColumn + columns > LastColumn)
			{
				LastColumn = FirstColumn + columns;
			}
			if (FirstRow + rows > Bottom)
			{
				// Bottom is stored as a short, so the sum is cast back.
				Bottom = (short)(FirstRow + rows);
			}
			return true;
		}

		/// <summary>
		/// Reads the single element at row and column for array kinds. Whole-range kinds are
		/// forwarded through ᜁ, and ᜇ goes through GetOffsetRange with the same row and column.
		/// </summary>
		internal void VisitCell(ref EvalContext.EvalArgs args, int row, int column, IResultSink sink)
		{
			switch (ftn())
			{
				case MatchKind.ᜁ:
					sink.ᜁ(foh);
					break;
				case MatchKind.ᜃ:
					sink.ᜃ(this.ᜰ());
					break;
				case MatchKind.ᜂ:
					// Skipped when sink is this object, since foi would otherwise be handed back
					// to its own holder.
					if (!ReferenceEquals(sink, this))
					{
						sink.ᜂ(ref foi);
					}
					break;
				case MatchKind.ᜄ:
					sink.ᜁ(ref args, this.ᜧ());
					break;
				case MatchKind.ᜀ:
					// Kind ᜀ calls foq() here, whereas Combine and Dispatch call fox().
					sink.foq();
					break;
				case MatchKind.ᜋ:
					ArrayValue.ᜁ(row, column).ᜂ(ref args, sink);
					break;
				case MatchKind.ᜍ:
					sink.ᜁ(RowVector.ᜀ(row, column));
					break;
				case MatchKind.ᜌ:
					ColumnArray.ᜁ(row, column).ᜂ(ref args, sink);
					break;
				case MatchKind.ᜎ:
					sink.ᜁ(ColumnVector.ᜀ(row, column));
					break;
				case MatchKind.ᜅ:
					GetRowRange(ref args).ᜁ(ref args, sink);
					break;
				case MatchKind.ᜆ:
					GetRefErrorRange(ref args).ᜁ(ref args, sink);
					break;
				case MatchKind.ᜇ:
					GetOffsetRange(ref args, row, column).ᜁ(ref args, sink);
					break;
				case MatchKind.ᜈ:
					sink.ᜁ(ref args, SpreadsheetGear.ValueError.Ref);
					break;
				case MatchKind.ᜉ:
				case MatchKind.ᜊ:
					sink.ᜁ(ref args, SpreadsheetGear.ValueError.Value);
					break;
			}
		}

		/// <summary>
		/// Same as VisitCell except that ᜅ, ᜆ and ᜇ forward through ᜂ instead of ᜁ.
		/// </summary>
		internal void DispatchCell(ref EvalContext.EvalArgs args, int row, int column, IResultSink sink)
		{
			switch (ftn())
			{
				case MatchKind.ᜁ:
					sink.ᜁ(foh);
					break;
				case MatchKind.ᜃ:
					sink.ᜃ(this.ᜰ());
					break;
				case MatchKind.ᜂ:
					if (!ReferenceEquals(sink, this))
					{
						sink.ᜂ(ref foi);
					}
					break;
				case MatchKind.ᜄ:
					sink.ᜁ(ref args, this.ᜧ());
					break;
				case MatchKind.ᜀ:
					sink.foq();
					break;
				case MatchKind.ᜋ:
					ArrayValue.ᜁ(row, column).ᜂ(ref args, sink);
					break;
				case MatchKind.ᜍ:
					sink.ᜁ(RowVector.ᜀ(row, column));
					break;
				case MatchKind.ᜌ:
					ColumnArray.ᜁ(row, column).ᜂ(ref args, sink);
					break;
				case MatchKind.ᜎ:
					sink.ᜁ(ColumnVector.ᜀ(row, column));
					break;
				case MatchKind.ᜅ:
					GetRowRange(ref args).ᜂ(ref args, sink);
					break;
				case MatchKind.ᜆ:
					GetRefErrorRange(ref args).ᜂ(ref args, sink);
					break;
				case MatchKind.ᜇ:
					GetOffsetRange(ref args, row, column).ᜂ(ref args, sink);
					break;
				case MatchKind.ᜈ:
					sink.ᜁ(ref args, SpreadsheetGear.ValueError.Ref);
					break;
				case MatchKind.ᜉ:
				case MatchKind.ᜊ:
					sink.ᜁ(ref args, SpreadsheetGear.ValueError.Value);
					break;
			}
		}

		/// <summary>
		/// Resolves like Visit but returns a flag. The result is false only when a range's ᜀ
		/// reports false; every other kind, including those without a case, returns true.
		/// </summary>
		internal bool GetKind(ref EvalContext.EvalArgs args)
		{
			switch (ftn())
			{
				case MatchKind.ᜋ:
					args.ᜀ(ArrayValue, this);
					return true;
				case MatchKind.ᜍ:
					base.ᜁ(args.ᜀ(RowVector));
					return true;
				case MatchKind.ᜌ:
					args.ᜀ(ColumnArray, this);
					return true;
				case MatchKind.ᜎ:
					base.ᜁ(args.ᜀ(ColumnVector));
					return true;
				case MatchKind.ᜅ:
					return GetRowRange(ref args).ᜀ(ref args, this);
				case MatchKind.ᜆ:
					return GetRefErrorRange(ref args).ᜀ(ref args, this);
				case MatchKind.ᜇ:
					return GetIntersection(ref args).ᜀ(ref args, this);
				case MatchKind.ᜈ:
					base.ᜁ(ref args, SpreadsheetGear.ValueError.Ref);
					return true;
				case MatchKind.ᜉ:
				case MatchKind.ᜊ:
					base.ᜁ(ref args, SpreadsheetGear.ValueError.Value);
					return true;
				default:
					return true;
			}
		}

		/// <summary>
		/// Writes the current value into text. Scalar kinds reset text with ᜅ and then add the
		/// value; array kinds delegate to their first element; range kinds delegate to the range.
		/// </summary>
		internal void WriteValue(ref EvalContext.EvalArgs args, ref SparseMap text)
		{
			switch (ftn())
			{
				case MatchKind.ᜂ:
					text.ᜅ(ref foi);
					return;
				case MatchKind.ᜁ:
					text.ᜅ(0);
					text.ᜀ(foh, 15, args.gvh());
					return;
				case MatchKind.ᜃ:
					text.ᜅ(args.gvh().ᜀ(this.ᜰ()));
					return;
				case MatchKind.ᜄ:
					text.ᜅ(0);
					args.ᜀ(this.ᜧ());
					return;
				case MatchKind.ᜀ:
					text.ᜅ(0);
					return;
				case MatchKind.ᜋ:
				{
					// An empty array gives null here; the code then leaves the switch and reaches
					// the Value error below.
					IResultSink first = args.ᜀ(ArrayValue);
					if (first != null)
					{
						first.ᜄ(ref args, ref text);
						return;
					}
					break;
				}
				case MatchKind.ᜍ:
					text.ᜅ(0);
					text.ᜀ(args.ᜀ(RowVector), 15, args.gvh());
					return;
				case MatchKind.ᜌ:
				{
					IResultSink first = args.ᜀ(ColumnArray);
					if (first != null)
					{
						first.ᜄ(ref args, ref text);
						return;
					}
					break;
				}
				case MatchKind.ᜎ:
					text.ᜅ(0);
					text.ᜀ(args.ᜀ(ColumnVector), 15, args.gvh());
					return;
				case MatchKind.ᜅ:
					GetRowRange(ref args).ᜂ(ref args, ref text);
					return;
				case MatchKind.ᜆ:
					GetRefErrorRange(ref args).ᜂ(ref args, ref text);
					return;
				case MatchKind.ᜇ:
					GetIntersection(ref args).ᜂ(ref args, ref text);
					return;
				// For ᜈ the Ref error is recorded on args, and text is still reset.
				case MatchKind.ᜈ:
					args.ᜀ(SpreadsheetGear.ValueError.Ref);
					text.ᜅ(0);
					return;
			}
			// Reached for ᜉ, ᜊ, any kind without a case, and empty arrays. It records a Value
			// error on args but does not touch text.
			args.ᜀ(SpreadsheetGear.ValueError.Value);
		}

		/// <summary>
		/// If args already fails gvf(), the error from args is returned with kind ᜄ and nothing
		/// else is evaluated.
		/// </summary>
		internal MatchKind Evaluate(ref EvalContext.EvalArgs args, out SpreadsheetGear.ValueError error, bool keepPending)
		{
			if (!args.gvf())
			{
				error = args.gux();
				return MatchKind.ᜄ;
			}
			// keepPending is honoured only for ᜇ and the four array kinds; those are returned
			// unevaluated. Every other kind is resolved through Visit.
			if (keepPending)
			{
				switch (ftn())
				{
					case MatchKind.ᜇ:
					case MatchKind.ᜋ:
					case MatchKind.ᜌ:
					case MatchKind.ᜍ:
					case MatchKind.ᜎ:
						break;
					default:
						keepPending = false;
						break;
				}
			}
			if (!keepPending)
			{
				Visit(ref args);
			}
			// error is ᜧ() when ᜪ() holds, and otherwise the default ValueError.
			error = this.ᜪ() ? this.ᜧ() : default(SpreadsheetGear.ValueError);
			return ftn();
		}

		/// <summary>
		/// Converts the value to an object, reading the kind through fom() rather than ftn(). Cases
		/// ᜋ and ᜌ copy their first element into this and loop again, so the next pass converts
		/// that element as a scalar.
		/// </summary>
		internal object ToObject(ref EvalContext.EvalArgs args)
		{
			while (true)
			{
				switch (fom())
				{
					case MatchKind.ᜁ:
						return ValueFactory.ᜀ(foh);
					case MatchKind.ᜂ:
						return foi.ToString();
					case MatchKind.ᜃ:
						return ValueFactory.ᜀ(this.ᜰ());
					case MatchKind.ᜄ:
						return ValueFactory.ᜀ(this.ᜧ());
					case MatchKind.ᜅ:
						return GetRowRange(ref args).ᜎ(args.grv.ghu);
					case MatchKind.ᜆ:
						return GetRefErrorRange(ref args).ᜎ(args.grv.ghu);
					case MatchKind.ᜇ:
						return GetIntersection(ref args).ᜎ(args.grv.ghu);
					case MatchKind.ᜈ:
						return ValueFactory.ᜀ(SpreadsheetGear.ValueError.Ref);
					case MatchKind.ᜉ:
					case MatchKind.ᜊ:
						return ValueFactory.ᜀ(SpreadsheetGear.ValueError.Value);
					case MatchKind.ᜋ:
						ArrayValue.ᜀ(0).ᜂ(ref args, this);
						break;
					case MatchKind.ᜌ:
						ColumnArray.ᜀ(0).ᜂ(ref args, this);
						break;
					case MatchKind.ᜍ:
						return ValueFactory.ᜀ(RowVector.ᜀ(0, 0));
					case MatchKind.ᜎ:
						// ColumnVector's kind reads its element through this.ᜄ() rather than
						// through the ColumnVector field.
						return ValueFactory.ᜀ(this.ᜄ().ᜀ(0, 0));
					default:
						return null;
				}
			}
		}

		/// <summary>
		/// NaN fails every comparison, so NaN or negative inputs give a Value error. Inputs at or
		/// above int.MaxValue give a Ref error. Numbers are truncated and shifted to zero-based
		/// indexes, so 3 becomes 2, 2.7 becomes 1, and 0 becomes -1, which later code reads as the
		/// whole span.
		/// </summary>
		internal void ResolveOffset(ref EvalContext.EvalArgs args, double firstNumber, double secondNumber, double areaNumber, int argumentCount)
		{
			if (!(firstNumber >= 0d && secondNumber >= 0d && areaNumber >= 0d))
			{
				base.ᜁ(ref args, SpreadsheetGear.ValueError.Value);
				return;
			}
			if (!(firstNumber < int.MaxValue && secondNumber < int.MaxValue && areaNumber < int.MaxValue))
			{
				base.ᜁ(ref args, SpreadsheetGear.ValueError.Ref);
				return;
			}
			int firstIndex = (int)firstNumber - 1;
			int secondIndex = (int)secondNumber - 1;
			int areaIndex = (int)areaNumber - 1;
			// With fewer than three arguments and a one-row value, a valid first index moves to
			// the second position. For example, rows 1, columns 5 and firstIndex 2 give
			// secondIndex 2 and firstIndex -1.
			if (argumentCount < 3)
			{
				int rows = 0;
				int columns = 0;
				this.ᜀ(ref rows, ref columns);
				if (rows == 1 && firstIndex >= 0 && firstIndex < columns)
				{
					secondIndex = firstIndex;
					firstIndex = -1;
				}
			}
			MatchKind kind = ftn();
			// For ᜉ, the area index picks one item and resets areaIndex to 0 before the kind is
			// re-read. An index of ItemCount or more is a Ref error. A negative index (area 0)
			// stops the loop with ᜉ still set, which leads to the Value error through the default
			// case.
			while (kind == MatchKind.ᜉ)
			{
				if (areaIndex >= ItemCount)
				{
					base.ᜁ(ref args, SpreadsheetGear.ValueError.Ref);
					return;
				}
				if (areaIndex < 0)
				{
					break;
				}
				this.ᜂ(areaIndex);
				areaIndex = 0;
				kind = ftn();
			}
			bool referenceError;
			switch (kind)
			{
				case MatchKind.ᜌ:
					if (areaIndex == 0)
					{
						ExtractArray(ref args, ColumnArray, firstIndex, secondIndex);
						return;
					}
					// Any area after the first is a Ref error; a negative area index leads to the
					// Value error below.
					referenceError = areaIndex > 0;
					break;
				case MatchKind.ᜎ:
					if (areaIndex == 0)
					{
						ExtractVector(ref args, ColumnVector, firstIndex, secondIndex);
						return;
					}
					referenceError = areaIndex > 0;
					break;
				case MatchKind.ᜋ:
					if (areaIndex == 0)
					{
						ExtractArray(ref args, ArrayValue, firstIndex, secondIndex);
						return;
					}
					referenceError = areaIndex > 0;
					break;
				case MatchKind.ᜍ:
					if (areaIndex == 0)
					{
						ExtractVector(ref args, RowVector, firstIndex, secondIndex);
						return;
					}
					referenceError = areaIndex > 0;
					break;
				case MatchKind.ᜇ:
				case MatchKind.ᜈ:
					// In this case firstIndex narrows columns and secondIndex narrows rows, and
					// the Saved fields are overwritten too. For example, columns 2 to 6 with
					// firstIndex 3 give column 5, while firstIndex 5 gives 7, which is past 6 and
					// so a Ref error.
					if (firstIndex >= 0)
					{
						if (FirstColumn + firstIndex > LastColumn)
						{
							referenceError = true;
							break;
						}
						SavedLeft = FirstColumn = LastColumn = FirstColumn + firstIndex;
					}
					if (secondIndex >= 0)
					{
						if (FirstRow + secondIndex > Bottom)
						{
							referenceError = true;
							break;
						}
						SavedTop = FirstRow = Bottom = (short)(FirstRow + secondIndex);
					}
					// The bounds above are already narrowed even when an area error follows.
					if (areaIndex != 0)
					{
						referenceError = areaIndex > 0;
						break;
					}
					// When the range has collapsed to one cell, ᜇ becomes ᜅ and ᜈ becomes ᜆ.
					if (FirstColumn == LastColumn && FirstRow == Bottom)
					{
						base.ᜁ(ftn() == MatchKind.ᜇ ? MatchKind.ᜅ : MatchKind.ᜆ);
					}
					return;
				case MatchKind.ᜅ:
					// A single cell accepts only index 0 or -1 in each position.
					if (firstIndex > 0 || secondIndex > 0)
					{
						referenceError = true;
						break;
					}
					if (areaIndex == 0)
					{
						return;
					}
					referenceError = areaIndex > 0;
					break;
				case MatchKind.ᜁ:
					if (areaIndex < 0)
					{
						referenceError = false;
						break;
					}
					if (firstIndex > 0 || secondIndex > 0 || areaIndex != 0)
					{
						referenceError = true;
						break;
					}
					return;
				default:
					referenceError = false;
					break;
			}
			if (referenceError)
			{
				base.ᜁ(ref args, SpreadsheetGear.ValueError.Ref);
				return;
			}
			// An existing error from ᜪ() is kept; otherwise Value is set. Either error is then
			// reported to args.
			if (!this.ᜪ())
			{
				this.ᜃ(SpreadsheetGear.ValueError.Value);
			}
			args.ᜀ(this.ᜧ());
		}

		/// <summary>
		/// An index of -1 selects the whole span. Only the upper bounds are checked, so -1 passes.
		/// For example, values of 3×4 with row -1 and column 2 take rows 0 to 2 of column 2, giving
		/// a 3×1 result.
		/// </summary>
		internal void ExtractVector(ref EvalContext.EvalArgs args, RawValues values, int row, int column)
		{
			if (row >= values.ᜉ() || column >= values.ᜁ())
			{
				base.ᜁ(ref args, SpreadsheetGear.ValueError.Ref);
				return;
			}
			if (row >= 0 && column >= 0)
			{
				base.ᜁ(values.ᜀ(row, column));
				return;
			}
			int firstRow = row;
			int lastRow = row;
			int firstColumn = column;
			int lastColumn = column;
			if (row == -1)
			{
				firstRow = 0;
				lastRow = values.ᜉ() - 1;
			}
			if (column == -1)
			{
				firstColumn = 0;
				lastColumn = values.ᜁ() - 1;
			}
			// When values is already RowVector it is narrowed in place through ᜂ. Otherwise
			// GetOrCreateRowVector is sized first and then filled, given last indexes rather than
			// counts.
			if (ReferenceEquals(values, RowVector))
			{
				values.ᜂ(firstRow, firstColumn, lastRow - firstRow + 1, lastColumn - firstColumn + 1);
				return;
			}
			GetOrCreateRowVector(lastRow - firstRow + 1, lastColumn - firstColumn + 1).ᜀ(values, firstRow, firstColumn, lastRow, lastColumn);
		}

		/// <summary>
		/// Mirrors ExtractVector for ArrayResult. A single element is forwarded into this through
		/// ᜂ, and a slice is copied with counts rather than last indexes.
		/// </summary>
		internal void ExtractArray(ref EvalContext.EvalArgs args, ArrayResult values, int row, int column)
		{
			if (row >= values.ᜄ() || column >= values.ᜁ())
			{
				base.ᜁ(ref args, SpreadsheetGear.ValueError.Ref);
				return;
			}
			if (row >= 0 && column >= 0)
			{
				values.ᜁ(row, column).ᜂ(ref args, this);
				return;
			}
			int firstRow = row;
			int lastRow = row;
			int firstColumn = column;
			int lastColumn = column;
			if (row == -1)
			{
				firstRow = 0;
				lastRow = values.ᜄ() - 1;
			}
			if (column == -1)
			{
				firstColumn = 0;
				lastColumn = values.ᜁ() - 1;
			}
			int rowCount = lastRow - firstRow + 1;
			int columnCount = lastColumn - firstColumn + 1;
			if (ReferenceEquals(values, ArrayValue))
			{
				values.ᜀ(firstRow, firstColumn, rowCount, columnCount);
				return;
			}
			GetOrCreateRowArray(rowCount, columnCount).ᜀ(values, firstRow, firstColumn, rowCount, columnCount);
		}

		/// <summary>
		/// Both operands are first resolved through fts. A failure recorded on args is then taken
		/// over through ᜥ. Operands on different sheets give a Value error.
		/// </summary>
		internal void Intersect(ref EvalContext.EvalArgs args, ReadOptions first, ReadOptions second)
		{
			first.fts(ref args);
			second.fts(ref args);
			if (args.gve())
			{
				this.ᜥ(ref args);
				return;
			}
			if (!ReferenceEquals(first.Sheet, second.Sheet))
			{
				base.ᜁ(ref args, SpreadsheetGear.ValueError.Value);
				return;
			}
			int firstCount = first.ftk();
			int secondCount = second.ftk();
			// With one area on each side, the overlap is computed into args.gsg and args.gsi for
			// columns and args.gsh and args.gsj for rows. For example, columns 2 to 5 and 4 to 8
			// overlap at 4 to 5, while rows 1 to 3 and 5 to 6 do not overlap, which gives a Null
			// error.
			if (firstCount == 1 && secondCount == 1)
			{
				args.gsg = Math.Max(first.FirstColumn, second.FirstColumn);
				args.gsi = Math.Min(first.LastColumn, second.LastColumn);
				args.gsh = Math.Max(first.FirstRow, second.FirstRow);
				args.gsj = Math.Min(first.Bottom, second.Bottom);
				if (args.gsg <= args.gsi && args.gsh <= args.gsj)
				{
					this.ᜀ(first.Sheet, ref args);
					return;
				}
				base.ᜁ(ref args, SpreadsheetGear.ValueError.Null);
				return;
			}
			int count = 0;
			AreaRef firstArea;
			AreaRef secondArea;
			AreaRef single = default(AreaRef);
			// Every pair is tested with ᜃ, and the firstArea of each passing pair is collected.
			// The first match is held in single; args.gtz is only used from the second match on.
			for (int i = 0; i < firstCount; i++)
			{
				for (int j = 0; j < secondCount; j++)
				{
					first.GetRegion(out firstArea, i);
					second.GetRegion(out secondArea, j);
					if (!firstArea.ᜃ(secondArea))
					{
						continue;
					}
					if (count++ == 0)
					{
						single = firstArea;
						continue;
					}
					// args.gtz is reused across calls and may be longer than count, so count is
					// passed along explicitly. When it is too short, it is regrown to exactly
					// count, copying the previous count - 1 entries. At count 2 the copy is
					// skipped and single is written into slot 0 instead.
					if (args.gtz == null || args.gtz.Length < count)
					{
						AreaRef[] grown = new AreaRef[count];
						if (count != 2)
						{
							ArrayCopy.ᜀ(args.gtz, grown, count - 1);
						}
						args.gtz = grown;
					}
					if (count == 2)
					{
						args.gtz[0] = single;
					}
					args.gtz[count - 1] = firstArea;
				}
			}
			if (count == 1)
			{
				this.ᜀ(first.Sheet, ref single);
				return;
			}
			if (count != 0)
			{
				this.ᜀ(first.Sheet, args.gtz, count);
				return;
			}
			base.ᜁ(ref args, SpreadsheetGear.ValueError.Null);
		}

		/// <summary>
		/// Kinds ᜆ and ᜈ depend on ArrayView.IsValidBook(); ᜅ, ᜇ, ᜉ and ᜊ always return true, and
		/// other kinds return false.
		/// </summary>
		internal bool HasResolvedValue()
		{
			switch (ftn())
			{
				case MatchKind.ᜆ:
				case MatchKind.ᜈ:
					return ArrayView.IsValidBook();
				case MatchKind.ᜅ:
				case MatchKind.ᜇ:
				case MatchKind.ᜉ:
				case MatchKind.ᜊ:
					return true;
				default:
					return false;
			}
		}

		/// <summary>
		/// True only when the first and last cell references are the same non-null object, compared
		/// by reference.
		/// </summary>
		internal bool IsFormulaReference()
		{
			ExternalLink.DefinedName firstCell = ArrayView.GetFirstCellRef();
			return firstCell != null && ReferenceEquals(firstCell, ArrayView.GetLastCellRef());
		}

		/// <summary>
		/// A true result is cached in IsDirty. A false result is stored as false, so the next call
		/// tries again.
		/// </summary>
		internal bool EnsureResolved(ref EvalContext.EvalArgs args)
		{
			if (IsDirty)
			{
				return true;
			}
			switch (ftn())
			{
				case MatchKind.ᜅ:
					return IsDirty = GetRowRange(ref args).ghs(ref args);
				case MatchKind.ᜇ:
					return IsDirty = Sheet.ᜂ(ref args, this);
				case MatchKind.ᜆ:
					return IsDirty = GetRefErrorRange(ref args).ghs(ref args);
				case MatchKind.ᜈ:
					return IsDirty = ArrayView.TryEnumerate(ref args, this);
				case MatchKind.ᜉ:
				case MatchKind.ᜊ:
					// Resolves each item in turn, starting from CurrentIndex, and loads the next
					// item's bounds into the fields. A failure returns false with CurrentIndex
					// left where it stopped, so a later call resumes there. After the last item
					// the bounds stay at that item's values.
					while (true)
					{
						if (!Sheet.ᜂ(ref args, this))
						{
							return false;
						}
						CurrentIndex++;
						if (CurrentIndex == ItemCount)
						{
							break;
						}
						SavedLeft = FirstColumn = Items[CurrentIndex].ᜋ();
						SavedTop = FirstRow = (short)Items[CurrentIndex].ᜃ();
						LastColumn = Items[CurrentIndex].ᜌ();
						Bottom = (short)Items[CurrentIndex].ᜄ();
					}
					break;
			}
			// Kinds without a case, and ᜉ or ᜊ once every item has resolved, are marked resolved.
			IsDirty = true;
			return true;
		}

		/// <summary>
		/// Reuses the existing ArrayValue by resizing it through ᜃ, or creates one. In both cases
		/// the kind switches to ᜋ before the caller fills the array.
		/// </summary>
		internal ArrayResult GetOrCreateRowArray(int rows, int columns)
		{
			if (ArrayValue != null)
			{
				ArrayValue.ᜃ(rows, columns);
			}
			else
			{
				ArrayValue = new ArrayResult(rows, columns);
			}
			base.ᜁ(MatchKind.ᜋ);
			return ArrayValue;
		}

		/// <summary>
		/// Same reuse as GetOrCreateRowArray, for RowVector, and the kind switches to ᜍ.
		/// </summary>
		internal RawValues GetOrCreateRowVector(int rows, int columns)
		{
			if (RowVector != null)
			{
				RowVector.ᜃ(rows, columns);
			}
			else
			{
				RowVector = new RawValues(rows, columns);
			}
			base.ᜁ(MatchKind.ᜍ);
			return RowVector;
		}

		/// <summary>
		/// ᜅ collapses to the saved single cell and becomes ᜇ. ᜇ is left as it is, ᜄ reports its
		/// error to args, and every other kind becomes a Value error.
		/// </summary>
		internal void RestoreBounds(ref EvalContext.EvalArgs args)
		{
			switch (ftn())
			{
				case MatchKind.ᜅ:
					LastColumn = FirstColumn = SavedLeft;
					Bottom = FirstRow = SavedTop;
					base.ᜁ(MatchKind.ᜇ);
					break;
				case MatchKind.ᜇ:
					break;
				case MatchKind.ᜄ:
					args.ᜀ(this.ᜧ());
					break;
				default:
					base.ᜁ(ref args, SpreadsheetGear.ValueError.Value);
					break;
			}
		}

		/// <summary>
		/// Nothing changes when ᜫ() holds. Otherwise the number from GetNumberValue is stored in
		/// foh and the kind becomes ᜁ.
		/// </summary>
		internal void CaptureValue(ref EvalContext.EvalArgs args)
		{
			if (this.ᜫ())
			{
				return;
			}
			foh = GetNumberValue(ref args);
			base.ᜁ(MatchKind.ᜁ);
		}
	}
}
