/*
 * Implements NETWORKDAYS and WORKDAY-style date counting and the formatting, parsing and
 * elementary functions of a small complex-number value type. Both date functions save the
 * accumulator in args.gtn, store their date window in its count and scanIndex fields, collect
 * holiday dates into its value buffer, then sort those dates and restore every saved field before
 * returning. Days are numbered 1 to 7 by DateSpan.gnp(), with 1 and 7 treated as the weekend and 2
 * to 6 as workdays. ComplexFromTextFunction turns two numbers and an optional 'i' or 'j' suffix
 * into text through Complex.FormatTo, and Complex.ParseText reads such text back.
 */
using System;

internal partial class Calc
{
	internal partial class NetWorkdaysFunction : Calc.FlaggedFunctionBase
	{
		/// <summary>
		/// Counts workdays between two serial dates, inclusive of both ends, minus distinct holiday
		/// dates; a reversed range gives the same count negated. The fractional parts of both dates
		/// are dropped by the int casts.
		/// </summary>
		private double ComputeNetWorkdays(ref EvalContext.EvalArgs args, double startDate, double endDate, Calc.ReadOptions holidays)
		{
			bool flagged = this.IsFlagged();
			int start = (int)startDate;
			int end = (int)endDate;
			if (!DateSpan.ᜁ(startDate, flagged) || !DateSpan.ᜁ(endDate, flagged) || args.gve())
			{
				args.ᜀ(SpreadsheetGear.ValueError.Num);
				return 0d;
			}
			// Swapping keeps the weekly arithmetic below working on an ascending range, and negate
			// restores the sign at the end.
			bool negate = false;
			if (end < start)
			{
				int swap = end;
				end = start;
				start = swap;
				negate = true;
			}
			DateSpan span;
			span = default(DateSpan);
			span.ᜃ((double)start, flagged);
			int startDay = span.gnp();
			// A start on day 7 moves two days forward and a start on day 1 moves one day forward,
			// so counting always begins on day 2.
			if (startDay == 7)
			{
				start += 2;
				startDay = 2;
			}
			else if (startDay == 1)
			{
				start++;
				startDay++;
			}
			span.ᜃ((double)end, flagged);
			int endDay = span.gnp();
			// An end on day 7 moves back one day and an end on day 1 moves back two days, so
			// counting always stops on day 6; a range lying wholly inside one weekend then has end
			// < start and returns 0.
			if (endDay == 7)
			{
				end--;
				endDay--;
			}
			else if (endDay == 1)
			{
				end -= 2;
				endDay = 6;
			}
			if (end >= start)
			{
				// Whole weeks give five workdays each, and the leftover is looked up in
				// WeekdayRotations by start and end day number; e.g. a 16-day gap gives 16 / 7 = 2
				// weeks, so 10, plus the table entry.
				int result = (end - start) / 7 * 5 + Calc.WeekdayRotations[startDay - 1][endDay - 1];
				if (holidays != null && !holidays.ᜩ())
				{
					// The accumulator is shared with the caller, so every field changed below is
					// saved first and put back at the end of this block.
					args.gtn.ResetMode();
					Calc.EvalResult savedOwner = args.gtn.currentOwner;
					Calc.Accumulator.EvaluationMode savedState = args.gtn.state;
					int savedCount = args.gtn.ValueCount();
					int savedStart = args.gtn.count;
					int savedEnd = args.gtn.scanIndex;
					// The accumulator's count and scanIndex carry the date window while the
					// holiday operand is evaluated, with this function set as currentOwner.
					args.gtn.count = start;
					args.gtn.scanIndex = end;
					args.gtn.state = Calc.Accumulator.EvaluationMode.Idle;
					args.gtn.currentOwner = this;
					this.ᜁ(ref args, holidays);
					if (!args.gve() && args.gtn.ValueCount() > savedCount)
					{
						// Only the values pushed past savedCount belong to this call; after
						// sorting them, equal neighbours are counted once, so [5, 3, 5] is sorted
						// to [3, 5, 5] and gives 2 distinct dates.
						Sorter.ᜅ(args.gtn.ValueBuffer(), savedCount, args.gtn.ValueCount() - savedCount);
						int total = args.gtn.ValueCount();
						int distinct = 0;
						for (int index = savedCount; index < total; index++)
						{
							if (index == savedCount || args.gtn.ValueBuffer()[index] != args.gtn.ValueBuffer()[index - 1])
							{
								distinct++;
							}
						}
						result -= distinct;
					}
					args.gtn.count = savedStart;
					args.gtn.scanIndex = savedEnd;
					args.gtn.ValueCount(savedCount);
					args.gtn.state = savedState;
					args.gtn.currentOwner = savedOwner;
				}
				if (negate)
				{
					result = -result;
				}
				// The int result is passed through args.ᜈ before being returned, so the caller
				// gets that value rather than the raw count.
				return args.ᜈ((double)result);
			}
			return 0d;
		}
	}
	/// <summary>
	/// Returns the date that lies a given number of workdays before or after a start date, skipping
	/// the weekend and holiday dates.
	/// </summary>
	internal class WorkDayFunction : Calc.FlaggedFunctionBase
	{
		internal WorkDayFunction(EvalContext context, Calc.FormulaEvaluator.NodeKind kind, Calc.EvalResult[] arguments, Calc.EvalResult parent, bool flagged) : base(context, kind, Calc.FunctionFlags.ReturnsNumber | Calc.FunctionFlags.AcceptsArrays, arguments, parent, flagged)
		{
		}
		/// <summary>
		/// Filters one holiday value against the window that ComputeWorkday put in args.gtn: count
		/// holds the start date and the sign of scanIndex the direction. Only dates on or after the
		/// start (forward) or on or before it (backward) and falling on days 2 to 6 are pushed, so
		/// weekend holidays never shift the result.
		/// </summary>
		internal override void ApplyDate(ref EvalContext.EvalArgs args, double value)
		{
			double date = Math.Floor(value);
			bool flagged = this.IsFlagged();
			if (!DateSpan.ᜁ(date, flagged))
			{
				args.ᜀ(SpreadsheetGear.ValueError.Num);
				return;
			}
			if (!args.gve())
			{
				// With scanIndex equal to zero neither test passes and nothing is pushed;
				// ComputeWorkday returns before setting up the window when the day count is 0.
				if (args.gtn.scanIndex > 0 && date >= args.gtn.count || args.gtn.scanIndex < 0 && date <= args.gtn.count)
				{
					DateSpan span;
					span = default(DateSpan);
					span.ᜃ(date, flagged);
					int weekday = span.gnp();
					if (weekday >= 2 && weekday <= 6)
					{
						args.gtn.PushValue(date);
					}
				}
			}
		}
		internal override void ReturnValueError(ref EvalContext.EvalArgs args)
		{
			args.ᜀ(SpreadsheetGear.ValueError.Value);
		}
		internal override void ReturnBoolError(ref EvalContext.EvalArgs args, bool value)
		{
			args.ᜀ(SpreadsheetGear.ValueError.Value);
		}
		/// <summary>
		/// With this.ᜎ() equal to 2, result is reset with fts and passed on as the holidays value;
		/// otherwise fqn[2] is evaluated into result, on one of two paths chosen by fpn(). The same
		/// object is then also cast to IResultSink and receives the computed date.
		/// </summary>
		internal override void StoreResult(ref EvalContext.EvalArgs args, Calc.ReadOptions result)
		{
			if (this.ᜎ() == 2)
			{
				result.fts();
			}
			else if (fqn[2].fpn())
			{
				fqn[2].__n425ca45b935a07a89990d32f(ref args, result);
			}
			else
			{
				fqn[2].__n22961783c688a3947d7f4bb9(ref args, result);
			}
			this.StoreWorkdayResult(ref args, this.ᜂ(ref args, fqn[0]), this.ᜂ(ref args, fqn[1]), result, (Calc.IResultSink)result);
		}
		/// <summary>
		/// Array form: the start date, day count and optional holidays are read at index, index + 1
		/// and index + 2 of args.ᜧ(). The calls args.gvu() and args.gvq() bracket the use of the
		/// ReadOptions taken from args.ᜍ(), so gvq must stay after the last use of empty.
		/// </summary>
		internal override void EvaluateArrayElement(ref EvalContext.EvalArgs args, int index, Calc.IResultSink sink)
		{
			sink.foq();
			args.gvu();
			Calc.ReadOptions empty = args.ᜍ();
			empty.fts();
			this.StoreWorkdayResult(ref args, this.ᜄ(ref args, args.ᜧ()[index]), this.ᜄ(ref args, args.ᜧ()[index + 1]), (this.ᜎ() == 2) ? empty : args.ᜧ()[index + 2], sink);
			args.gvq();
		}
		private void StoreWorkdayResult(ref EvalContext.EvalArgs args, double startDate, double dayCount, Calc.ReadOptions holidays, Calc.IResultSink sink)
		{
			sink.ᜁ(this.ComputeWorkday(ref args, startDate, dayCount, holidays));
		}
		/// <summary>
		/// The start date is truncated by the int cast and the day count is floored, so 2.9 counts
		/// as 2 days and -0.5 as -1 day.
		/// </summary>
		private double ComputeWorkday(ref EvalContext.EvalArgs args, double startDate, double dayCount, Calc.ReadOptions holidays)
		{
			bool flagged = this.IsFlagged();
			int date = (int)startDate;
			int days = (int)Math.Floor(dayCount);
			if (!DateSpan.ᜁ(startDate, flagged) || args.gve())
			{
				args.ᜀ(SpreadsheetGear.ValueError.Num);
				return 0d;
			}
			// A zero count returns the truncated start unchanged, even on a weekend, and returns
			// before the accumulator is touched, so no restore is needed on this path.
			if (days == 0)
			{
				return (double)date;
			}
			args.gtn.ResetMode();
			Calc.EvalResult savedOwner = args.gtn.currentOwner;
			Calc.Accumulator.EvaluationMode savedState = args.gtn.state;
			int savedCount = args.gtn.ValueCount();
			int first = savedCount;
			int savedStart = args.gtn.count;
			int savedEnd = args.gtn.scanIndex;
			args.gtn.count = date;
			args.gtn.scanIndex = days;
			args.gtn.state = Calc.Accumulator.EvaluationMode.Idle;
			args.gtn.currentOwner = this;
			// Holidays are evaluated only when holidays.ᜩ() is false; ApplyDate filters what gets
			// pushed.
			if (!holidays.ᜩ())
			{
				this.ᜁ(ref args, holidays);
			}
			int last = args.gtn.ValueCount();
			// Sorts the pushed dates and compacts them in place so that each date appears once;
			// [5, 3, 5, 8] becomes [3, 5, 8] and last becomes first + 3. The loops below rely on
			// this ascending, duplicate-free order.
			if (last - first > 1)
			{
				Sorter.ᜅ(args.gtn.ValueBuffer(), first, args.gtn.ValueCount() - first);
				int write = first;
				for (int read = first + 1; read < last; read++)
				{
					if (args.gtn.ValueBuffer()[read] != args.gtn.ValueBuffer()[write])
					{
						args.gtn.ValueBuffer()[write = write + 1] = args.gtn.ValueBuffer()[read];
					}
				}
				last = write + 1;
			}
			DateSpan span;
			span = default(DateSpan);
			span.ᜃ((double)date, flagged);
			int weekday = span.gnp();
			if (days > 0)
			{
				// Going forward, a start that is itself the earliest kept holiday first steps back
				// one day. A weekend start then steps back to day 6, so the week arithmetic begins
				// from a workday.
				if (last > first && date == args.gtn.ValueBuffer()[first])
				{
					date--;
					weekday--;
					if (weekday == 0)
					{
						weekday = 7;
					}
				}
				if (weekday == 1)
				{
					date -= 2;
					weekday = 6;
				}
				else if (weekday == 7)
				{
					date--;
					weekday = 6;
				}
			}
			else
			{
				// Going backward mirrors this: a start equal to the latest kept holiday steps
				// forward one day, and a weekend start moves forward to day 2.
				if (last > first && date == args.gtn.ValueBuffer()[last - 1])
				{
					date++;
					weekday++;
					if (weekday == 8)
					{
						weekday = 1;
					}
				}
				if (weekday == 1)
				{
					date++;
					weekday++;
				}
				else if (weekday == 7)
				{
					date += 2;
					weekday = 2;
				}
			}
			// Division truncates toward zero, so negative counts take one more week off to keep
			// the remainder positive; days = -3 gives weeks = -1, remainder 2, and days = -5 gives
			// weeks = -2, remainder 5.
			int weeks = days / 5;
			if (days < 0)
			{
				weeks--;
			}
			// Whole weeks move by 7 calendar days each and keep the weekday, so only the remainder
			// can cross a weekend.
			int result = date + weeks * 7;
			// The intermediate date is range-checked before the remainder and holidays are
			// applied, and this early return restores the same accumulator fields as the normal
			// exit.
			if (!DateSpan.ᜁ((double)result, flagged))
			{
				args.ᜀ(SpreadsheetGear.ValueError.Num);
				args.gtn.count = savedStart;
				args.gtn.scanIndex = savedEnd;
				args.gtn.ValueCount(savedCount);
				args.gtn.state = savedState;
				args.gtn.currentOwner = savedOwner;
				return 0d;
			}
			span.ᜃ((double)result, flagged);
			int endDay = span.gnp();
			int remainder = days - weeks * 5;
			if (remainder != 0)
			{
				result += remainder;
				endDay += remainder;
				// Crossing past day 6 skips the two weekend days; e.g. a start on day 6 plus 1
				// gives day 7, which becomes result + 2 on day 2.
				if (remainder > 0)
				{
					if (endDay > 6)
					{
						result += 2;
						endDay -= 5;
					}
				}
				else if (endDay <= 1)
				{
					result -= 2;
					endDay += 5;
				}
			}
			if (!args.gve() && last > first)
			{
				// Each holiday at or before the current result pushes it one more workday forward,
				// again skipping the weekend. Ascending order lets a later holiday that the pushed
				// result has now reached also be counted.
				if (days >= 0)
				{
					for (int index = first; index < last; index++)
					{
						if ((int)args.gtn.ValueBuffer()[index] <= result)
						{
							result++;
							endDay++;
							if (endDay > 6)
							{
								result += 2;
								endDay = 2;
							}
						}
					}
				}
				else
				{
					// Backward counts walk the holidays from latest to earliest, pulling the
					// result back one workday for each holiday at or after it.
					for (int index = last - 1; index >= first; index--)
					{
						if ((int)args.gtn.ValueBuffer()[index] >= result)
						{
							result--;
							endDay--;
							if (endDay <= 1)
							{
								result -= 2;
								endDay = 6;
							}
						}
					}
				}
			}
			// The final date is checked again, but the accumulator is restored and the result
			// returned either way.
			if (!DateSpan.ᜁ((double)result, flagged))
			{
				args.ᜀ(SpreadsheetGear.ValueError.Num);
			}
			args.gtn.count = savedStart;
			args.gtn.scanIndex = savedEnd;
			args.gtn.ValueCount(savedCount);
			args.gtn.state = savedState;
			args.gtn.currentOwner = savedOwner;
			return args.ᜈ((double)result);
		}
	}
	/// <summary>
	/// Builds complex-number text from a real part, an imaginary part and an optional suffix
	/// operand.
	/// </summary>
	internal class ComplexFromTextFunction : Calc.ValueWriter
	{
		internal ComplexFromTextFunction(EvalContext context, Calc.FormulaEvaluator.NodeKind kind, Calc.EvalResult[] arguments, Calc.EvalResult parent) : base(context, kind, Calc.FunctionFlags.ᜉ | Calc.FunctionFlags.AcceptsArrays, arguments, parent)
		{
		}
		/// <summary>
		/// result.fos() is called first, and the text is then written into result.foi.
		/// </summary>
		internal override void Evaluate(ref EvalContext.EvalArgs args, Calc.ReadOptions result)
		{
			result.fos();
			this.EvaluateToText(ref args, ref result.foi);
		}
		internal override void EvaluateArrayElement(ref EvalContext.EvalArgs args, int index, Calc.IResultSink sink)
		{
			double real = this.ᜄ(ref args, args.ᜧ()[index]);
			double imaginary = this.ᜄ(ref args, args.ᜧ()[index + 1]);
			Calc.ReadOptions suffix = null;
			// A third operand, present when this.ᜎ() is 3, is read as the suffix and passed
			// through ftt before use.
			if (this.ᜎ() == 3)
			{
				suffix = args.ᜧ()[index + 2];
				suffix.ftt(ref args);
			}
			this.BuildComplexText(ref args, real, imaginary, suffix, ref sink.foi);
			sink.fou();
		}
		/// <summary>
		/// EvaluateToReference and EvaluateToText both bracket a scratch buffer from args.ᜍ() with
		/// gvu/gvq. The suffix text is written into that buffer's foi, which BuildComplexText then
		/// inspects as the suffix.
		/// </summary>
		internal override void EvaluateToReference(ref EvalContext.EvalArgs args, ref Worksheet2.Cell cell)
		{
			double real = this.ᜂ(ref args, fqn[0]);
			double imaginary = this.ᜂ(ref args, fqn[1]);
			args.gvu();
			Calc.ReadOptions buffer = args.ᜍ();
			buffer.fos();
			if (this.ᜎ() == 3)
			{
				fqn[2].ឆ(ref args, ref buffer.foi);
			}
			this.BuildComplexText(ref args, real, imaginary, buffer, ref buffer.foi);
			args.ᜀ(ref cell, ref buffer.foi);
			args.gvq();
		}
		internal override void EvaluateToText(ref EvalContext.EvalArgs args, ref SparseMap text)
		{
			double real = this.ᜂ(ref args, fqn[0]);
			double imaginary = this.ᜂ(ref args, fqn[1]);
			args.gvu();
			Calc.ReadOptions buffer = args.ᜍ();
			buffer.fos();
			if (this.ᜎ() == 3)
			{
				fqn[2].ឆ(ref args, ref buffer.foi);
			}
			this.BuildComplexText(ref args, real, imaginary, buffer, ref text);
			args.gvq();
		}
		/// <summary>
		/// Maps the suffix to the Complex flag: 0 when there is none or its text is empty, 1 for
		/// "i", 2 for "j". Text of any other length or character, or a non-text suffix for which
		/// ᜩ() is false, gives #VALUE and writes nothing.
		/// </summary>
		private void BuildComplexText(ref EvalContext.EvalArgs args, double real, double imaginary, Calc.ReadOptions suffix, ref SparseMap text)
		{
			int suffixKind = 0;
			if (suffix != null)
			{
				if (suffix.ᜯ())
				{
					if (suffix.fol().ᜇ() > 0)
					{
						if (suffix.fol().ᜇ() != 1)
						{
							args.ᜀ(SpreadsheetGear.ValueError.Value);
							return;
						}
						char c = suffix.fol().ᜄ(0);
						if (c != 'i')
						{
							if (c != 'j')
							{
								args.ᜀ(SpreadsheetGear.ValueError.Value);
								return;
							}
							suffixKind = 2;
						}
						else
						{
							suffixKind = 1;
						}
					}
				}
				else if (!suffix.ᜩ())
				{
					args.ᜀ(SpreadsheetGear.ValueError.Value);
					return;
				}
			}
			Calc.Complex complex = new Calc.Complex(real, imaginary, suffixKind);
			complex.FormatTo(ref args, ref text);
		}
	}
	internal partial struct Complex
	{
		/// <summary>
		/// Flags records the suffix: 0 none, 1 'i', 2 'j'. FormatTo rejects 3. Most operations copy
		/// the input's Flags to the result.
		/// </summary>
		public double Real;
		public double Imaginary;
		public int Flags;
		internal Complex(double real, double imaginary, int flags)
		{
			this.Real = real;
			this.Imaginary = imaginary;
			this.Flags = flags;
		}
		internal void SetParts(double real, double imaginary, int flags)
		{
			this.Real = real;
			this.Imaginary = imaginary;
			this.Flags = flags;
		}
		internal double GetReal()
		{
			return this.Real;
		}
		internal double GetImaginary()
		{
			return this.Imaginary;
		}
		/// <summary>
		/// Writes the value as text, e.g. (3, -1, 1) gives "3-i", (0, 2.5, 2) gives "2.5j" and (0,
		/// 0, 0) gives "0". Flags 0 and 1 both print 'i'. The struct's own Real and Imaginary
		/// fields are overwritten, including the sign flip of Imaginary, so the value should not be
		/// reused afterwards.
		/// </summary>
		internal void FormatTo(ref EvalContext.EvalArgs args, ref SparseMap text)
		{
			text.ᜅ(0);
			if (this.Flags == 3)
			{
				args.ᜀ(SpreadsheetGear.ValueError.Value);
				return;
			}
			this.Real = args.ᜈ(this.Real);
			this.Imaginary = args.ᜈ(this.Imaginary);
			char sign = '+';
			if (this.Imaginary < 0d)
			{
				this.Imaginary = -this.Imaginary;
				sign = '-';
			}
			args.gub.ᜅ(0);
			args.gub.ᜀ(this.Imaginary, 15, 21, 20, args.gvh());
			// When the formatted imaginary magnitude is exactly "1", the digits are cleared so
			// that a unit imaginary part prints as just the suffix, e.g. "i" or "3+j".
			if (args.gub.ᜇ("1"))
			{
				args.gub.ᜅ(0);
			}
			if (this.Real == 0d)
			{
				if (this.Imaginary == 0d)
				{
					text.ᜃ('0');
					return;
				}
				if (sign == '-')
				{
					text.ᜃ('-');
				}
				text.ᜁ(ref args.gub);
				text.ᜃ((this.Flags == 2) ? 'j' : 'i');
				return;
			}
			else
			{
				text.ᜀ(this.Real, 15, 21, 20, args.gvh());
				if (this.Imaginary != 0d)
				{
					text.ᜃ(sign);
					text.ᜁ(ref args.gub);
					text.ᜃ((this.Flags == 2) ? 'j' : 'i');
					return;
				}
				return;
			}
		}
		/// <summary>
		/// Evaluates the operand into a scratch ReadOptions, on one of two paths chosen by fpn(),
		/// then hands it to EvaluateOperand; gvu and gvq bracket that scratch value.
		/// </summary>
		internal void EvaluateReference(ref EvalContext.EvalArgs args, Calc.EvalResult operand)
		{
			args.gvu();
			Calc.ReadOptions value = args.ᜍ();
			if (operand.fpn())
			{
				operand.__n425ca45b935a07a89990d32f(ref args, value);
			}
			else
			{
				operand.__n22961783c688a3947d7f4bb9(ref args, value);
			}
			this.EvaluateOperand(ref args, value);
			args.gvq();
		}
		/// <summary>
		/// Kind ᜀ gives zero, kind ᜁ gives a real number from ᜱ(), non-empty text is parsed, and
		/// empty text gives #NUM. Any kind not listed calls VisitReversed and goes round the loop
		/// again with the new kind.
		/// </summary>
		internal void EvaluateOperand(ref EvalContext.EvalArgs args, Calc.ReadOptions operand)
		{
			while (true)
			{
				switch (operand.ftn())
				{
				case Calc.MatchKind.ᜀ:
					this.SetParts(0d, 0d, 0);
					return;
				case Calc.MatchKind.ᜁ:
					this.SetParts(operand.ᜱ(), 0d, 0);
					return;
				case Calc.MatchKind.ᜂ:
					if (operand.fol().ᜇ() > 0)
					{
						this.ParseText(ref args, operand.fol());
						return;
					}
					args.ᜀ(SpreadsheetGear.ValueError.Num);
					return;
				case Calc.MatchKind.ᜄ:
					args.ᜀ(operand.ᜧ());
					return;
				case Calc.MatchKind.ᜃ:
					((Calc.IResultSink)operand).ᜁ(ref args, SpreadsheetGear.ValueError.Value);
					return;
				}
				operand.VisitReversed(ref args);
			}
		}
		/// <summary>
		/// Accepts a plain number, a number followed by the suffix, or real±imag followed by the
		/// suffix. A trailing 'i' or 'j' sets the flag and text.ᜅ is called with the length minus
		/// one, so the text passed in is changed. Anything unmatched gives #NUM.
		/// </summary>
		internal void ParseText(ref EvalContext.EvalArgs args, SparseMap text)
		{
			char current = text.ᜄ(text.ᜇ() - 1);
			int kind;
			switch (current)
			{
			case 'j':
				kind = 2;
				break;
			case 'i':
				kind = 1;
				break;
			default:
				kind = 0;
				break;
			}
			int suffixKind = kind;
			if (suffixKind > 0)
			{
				text.ᜅ(text.ᜇ() - 1);
			}
			TextCursor cursor = new TextCursor(args.gvh(), text);
			cursor.hmv();
			double first = 0d;
			double second = 0d;
			if (cursor.ᜀ(ref first))
			{
				if (cursor.ᜇ())
				{
					if (suffixKind > 0)
					{
						this.SetParts(0d, first, suffixKind);
						return;
					}
					this.SetParts(first, 0d, 0);
					return;
				}
				else if (suffixKind > 0)
				{
					cursor.hmv();
					current = cursor.ᜈ();
					if (current == '+' || current == '-')
					{
						// A sign with cursor.ᜋ() equal to 1 makes the imaginary part exactly +1 or
						// -1, as in a text such as "3-i".
						if (cursor.ᜋ() == 1)
						{
							double real = first;
							double imaginary = (current == '+') ? 1d : -1d;
							this.SetParts(real, imaginary, suffixKind);
							return;
						}
						if (cursor.ᜀ(ref second) && cursor.ᜇ())
						{
							this.SetParts(first, second, suffixKind);
							return;
						}
					}
				}
			}
			else if (suffixKind != 0)
			{
				// When no leading number was read, a text that has only the suffix or a single
				// sign before it gives an imaginary part of ±1 and a real part of 0.
				current = (cursor.ᜇ() ? '\0' : cursor.ᜈ());
				if (current == '\0' || ((current == '+' || current == '-') && cursor.ᜋ() == 1))
				{
					double real = 0d;
					double imaginary = (current == '-') ? -1d : 1d;
					this.SetParts(real, imaginary, suffixKind);
					return;
				}
			}
			args.ᜀ(SpreadsheetGear.ValueError.Num);
		}
		/// <summary>
		/// Computes the modulus while keeping the squared sum within double range. Large parts are
		/// divided by 1e160 before squaring; e.g. (1e200, 1e200) becomes (1e40, 1e40), sqrt(2e80) ≈
		/// 1.414e40, times 1e160. A part that is tiny beside the other (ratio above 1e20, or other
		/// part ≤ 1e130) is ignored. The fields are rescaled in place.
		/// </summary>
		internal double Magnitude()
		{
			if (Math.Abs(this.Real) > 1e+150)
			{
				if (Math.Abs(this.Imaginary) > 1e+130)
				{
					this.Real /= 1e+160;
					this.Imaginary /= 1e+160;
					return Math.Sqrt(this.Real * this.Real + this.Imaginary * this.Imaginary) * 1e+160;
				}
				return Math.Abs(this.Real);
			}
			else
			{
				if (Math.Abs(this.Imaginary) > 1e+150)
				{
					if (Math.Abs(this.Real) > 1e+130)
					{
						this.Real /= 1e+160;
						this.Imaginary /= 1e+160;
						return Math.Sqrt(this.Real * this.Real + this.Imaginary * this.Imaginary) * 1e+160;
					}
					return Math.Abs(this.Imaginary);
				}
				else if (Math.Abs(this.Real) < 1e-150 && Math.Abs(this.Imaginary) < 1e-150)
				{
					if (this.Imaginary == 0d || Math.Abs(this.Real) / Math.Abs(this.Imaginary) > 1e+20)
					{
						return Math.Abs(this.Real);
					}
					if (this.Real == 0d || Math.Abs(this.Imaginary) / Math.Abs(this.Real) > 1e+20)
					{
						return Math.Abs(this.Imaginary);
					}
					this.Real *= 1e+160;
					this.Imaginary *= 1e+160;
					return Math.Sqrt(this.Real * this.Real + this.Imaginary * this.Imaginary) / 1e+160;
				}
				else
				{
					return Math.Sqrt(this.Real * this.Real + this.Imaginary * this.Imaginary);
				}
			}
		}
		/// <summary>
		/// The origin has no angle and gives NaN; otherwise the result is the atan2 angle in (-π,
		/// π].
		/// </summary>
		internal double Argument()
		{
			if (this.Real == 0d && this.Imaginary == 0d)
			{
				return double.NaN;
			}
			return Math.Atan2(this.Imaginary, this.Real);
		}
		internal void Conjugate(Calc.Complex value)
		{
			this.Real = value.Real;
			this.Imaginary = -value.Imaginary;
			this.Flags = value.Flags;
		}
		internal void Cos(Calc.Complex value)
		{
			double real = Math.Cos(value.GetReal()) * Math.Cosh(value.GetImaginary());
			this.Imaginary = -(Math.Sin(value.GetReal()) * Math.Sinh(value.GetImaginary()));
			this.Real = real;
			this.Flags = value.Flags;
		}
		internal void Cosh(Calc.Complex value)
		{
			double real = Math.Cosh(value.GetReal()) * Math.Cos(value.Imaginary);
			this.Imaginary = Math.Sinh(value.GetReal()) * Math.Sin(value.Imaginary);
			this.Real = real;
			this.Flags = value.Flags;
		}
		/// <summary>
		/// Uses Real = cos a · sin a / (sin²a + sinh²b) and Imaginary = -cosh b · sinh b over the
		/// same denominator, for a = Real and b = Imaginary of the input. When sinh²b overflows,
		/// the result is 0 ∓ 1i at once; a real part beyond 1.34217728E+08 gives NaN parts; and for
		/// |b| &gt; 100 the imaginary part is fixed at ∓1.
		/// </summary>
		internal void Tan(Calc.Complex value)
		{
			double sinh = Math.Sinh(value.Imaginary);
			double denominator = sinh * sinh;
			if (double.IsInfinity(denominator) || double.IsNaN(denominator))
			{
				this.SetParts(0d, (value.GetImaginary() > 0d) ? -1d : 1d, value.Flags);
				return;
			}
			if (Math.Abs(value.Real) > 1.34217728E+08)
			{
				this.SetParts(double.NaN, double.NaN, value.Flags);
				return;
			}
			double sin = Math.Sin(value.Real);
			denominator = sin * sin + denominator;
			this.Real = Math.Cos(value.Real) * sin / denominator;
			if (Math.Abs(value.Imaginary) > 100d)
			{
				this.Imaginary = ((value.GetImaginary() > 0d) ? -1d : 1d);
			}
			else
			{
				this.Imaginary = -(Math.Cosh(value.Imaginary) * sinh) / denominator;
			}
			this.Flags = value.Flags;
		}
		/// <summary>
		/// Stores 1 divided by the sine of value via Divide, and replaces an infinite part with 0 +
		/// 0i. Inverse, Asinh and Acos follow the same pattern with Sinh, Cos and Cosh, and also
		/// replace NaN parts.
		/// </summary>
		internal void Asin(Calc.Complex value)
		{
			Calc.Complex one = new Calc.Complex(1d, 0d, 0);
			Calc.Complex denominator = new Calc.Complex(0d, 0d, 0);
			denominator.Sin(value);
			this = Calc.Complex.Divide(one, denominator);
			if (double.IsInfinity(this.GetReal()) || double.IsInfinity(this.GetImaginary()))
			{
				this.SetParts(0d, 0d, 0);
			}
		}
		internal void Inverse(Calc.Complex value)
		{
			Calc.Complex one = new Calc.Complex(1d, 0d, 0);
			Calc.Complex denominator = new Calc.Complex(0d, 0d, 0);
			denominator.Sinh(value);
			this = Calc.Complex.Divide(one, denominator);
			if (double.IsInfinity(this.GetReal()) || double.IsInfinity(this.GetImaginary()) || double.IsNaN(this.GetReal()) || double.IsNaN(this.GetImaginary()))
			{
				this.SetParts(0d, 0d, 0);
			}
		}
		internal void Exp(Calc.Complex value)
		{
			double factor = Math.Exp(value.Real);
			this.Real = factor * Math.Cos(value.Imaginary);
			this.Imaginary = factor * Math.Sin(value.Imaginary);
			this.Flags = value.Flags;
		}
		/// <summary>
		/// The real part is ln|z| and the imaginary part is atan2; at the origin the real part is
		/// NaN. When the squared modulus overflows or underflows, both parts are multiplied by
		/// Statistics.ᜃ of ∓200 before squaring, and Math.Log(Statistics.ᜃ(scale)) is added back.
		/// </summary>
		internal void Ln(Calc.Complex value)
		{
			double squaredModulus = value.Real * value.Real + value.Imaginary * value.Imaginary;
			double logModulus;
			if (value.Real == 0d && value.Imaginary == 0d)
			{
				logModulus = double.NaN;
			}
			else if (double.IsInfinity(squaredModulus) || double.IsNaN(squaredModulus) || squaredModulus == 0d)
			{
				int scale = 0;
				if (Math.Abs(value.Real) > 1E+100 || Math.Abs(value.Imaginary) > 1E+100)
				{
					squaredModulus = Statistics.ᜁ(value.Real * Statistics.ᜃ(-200), 2d) + Statistics.ᜁ(value.Imaginary * Statistics.ᜃ(-200), 2d);
					scale = 200;
				}
				else
				{
					squaredModulus = Statistics.ᜁ(value.Real * Statistics.ᜃ(200), 2d) + Statistics.ᜁ(value.Imaginary * Statistics.ᜃ(200), 2d);
					scale = -200;
				}
				logModulus = Math.Log(Math.Sqrt(squaredModulus)) + Math.Log(Statistics.ᜃ(scale));
			}
			else
			{
				logModulus = Math.Log(Math.Sqrt(squaredModulus));
			}
			this.Imaginary = Math.Atan2(value.Imaginary, value.Real);
			this.Real = logModulus;
			this.Flags = value.Flags;
		}
		internal void Log10(Calc.Complex value)
		{
			this.Ln(value);
			// Scaling the natural log by log base 10 of e gives the base-10 log; Log2 does the
			// same with base 2.
			double factor = Math.Log(2.718281828459045, 10d);
			this.Real *= factor;
			this.Imaginary *= factor;
			this.Flags = value.Flags;
		}
		internal void Log2(Calc.Complex value)
		{
			this.Ln(value);
			double factor = Math.Log(2.718281828459045, 2d);
			this.Real *= factor;
			this.Imaginary *= factor;
			this.Flags = value.Flags;
		}
		/// <summary>
		/// Works in polar form: the modulus raised to the exponent and the angle multiplied by it.
		/// 0^0 gives NaN parts with flag 0 and 0^x gives 0. An out-of-range squared modulus is
		/// recomputed in one of four bands, and the band's Statistics.ᜃ(scale), raised to the
		/// exponent, is multiplied back in.
		/// </summary>
		internal void Power(Calc.Complex value, double exponent)
		{
			if (value.Real == 0d && value.Imaginary == 0d)
			{
				if (exponent == 0d)
				{
					this.SetParts(double.NaN, double.NaN, 0);
					return;
				}
				this.SetParts(0d, 0d, value.Flags);
				return;
			}
			else
			{
				double squaredModulus = value.Real * value.Real + value.Imaginary * value.Imaginary;
				double angle = Math.Atan2(value.Imaginary, value.Real);
				double modulus;
				if (double.IsInfinity(squaredModulus) || double.IsNaN(squaredModulus) || squaredModulus == 0d)
				{
					int scale = 0;
					if (Math.Abs(value.Real) > 1E+200 || Math.Abs(value.Imaginary) > 1E+200)
					{
						squaredModulus = Statistics.ᜁ(value.Real * Statistics.ᜃ(-190), 2d) + Statistics.ᜁ(value.Imaginary * Statistics.ᜃ(-190), 2d);
						scale = 190;
					}
					else if (Math.Abs(value.Real) > 1E+100 || Math.Abs(value.Imaginary) > 1E+100)
					{
						squaredModulus = Statistics.ᜁ(value.Real * Statistics.ᜃ(-99), 2d) + Statistics.ᜁ(value.Imaginary * Statistics.ᜃ(-99), 2d);
						scale = 99;
					}
					else if (Math.Abs(value.Real) < 1E-200 && Math.Abs(value.Imaginary) < 1E-200)
					{
						squaredModulus = Statistics.ᜁ(value.Real * Statistics.ᜃ(190), 2d) + Statistics.ᜁ(value.Imaginary * Statistics.ᜃ(190), 2d);
						scale = -190;
					}
					else
					{
						squaredModulus = Statistics.ᜁ(value.Real * Statistics.ᜃ(98), 2d) + Statistics.ᜁ(value.Imaginary * Statistics.ᜃ(98), 2d);
						scale = -98;
					}
					modulus = Statistics.ᜁ(Math.Sqrt(squaredModulus), exponent) * Statistics.ᜁ(Statistics.ᜃ(scale), exponent);
				}
				else
				{
					modulus = Statistics.ᜁ(Math.Sqrt(squaredModulus), exponent);
				}
				this.Real = modulus * Math.Cos(exponent * angle);
				this.Imaginary = modulus * Math.Sin(exponent * angle);
				this.Flags = value.Flags;
				return;
			}
		}
		internal void Asinh(Calc.Complex value)
		{
			Calc.Complex one = new Calc.Complex(1d, 0d, 0);
			Calc.Complex denominator = new Calc.Complex(0d, 0d, 0);
			denominator.Cos(value);
			this = Calc.Complex.Divide(one, denominator);
			if (double.IsInfinity(this.GetReal()) || double.IsInfinity(this.GetImaginary()) || double.IsNaN(this.GetReal()) || double.IsNaN(this.GetImaginary()))
			{
				this.SetParts(0d, 0d, 0);
			}
		}
		internal void Acos(Calc.Complex value)
		{
			Calc.Complex one = new Calc.Complex(1d, 0d, 0);
			Calc.Complex denominator = new Calc.Complex(0d, 0d, 0);
			denominator.Cosh(value);
			this = Calc.Complex.Divide(one, denominator);
			if (double.IsInfinity(this.GetReal()) || double.IsInfinity(this.GetImaginary()) || double.IsNaN(this.GetReal()) || double.IsNaN(this.GetImaginary()))
			{
				this.SetParts(0d, 0d, 0);
			}
		}
		internal void Sin(Calc.Complex value)
		{
			this.SetParts(Math.Sin(value.Real) * Math.Cosh(value.Imaginary), Math.Cos(value.Real) * Math.Sinh(value.Imaginary), value.Flags);
		}
		internal void Sinh(Calc.Complex value)
		{
			double real = Math.Sinh(value.GetReal()) * Math.Cos(value.Imaginary);
			this.Imaginary = Math.Cosh(value.GetReal()) * Math.Sin(value.Imaginary);
			this.Real = real;
			this.Flags = value.Flags;
		}
		/// <summary>
		/// Takes the square root of the modulus, as the fourth root of the squared sum times
		/// factor, and half the atan2 angle, then converts back to rectangular parts. An
		/// out-of-range squared sum is rescaled first, with factor set to 1e100 or 1e-100.
		/// </summary>
		internal void Sqrt(Calc.Complex value)
		{
			double squaredModulus = value.Real * value.Real + value.Imaginary * value.Imaginary;
			if (value.Real == 0d && value.Imaginary == 0d)
			{
				this.SetParts(double.NaN, double.NaN, value.Flags);
			}
			double factor = 1d;
			if (double.IsInfinity(squaredModulus) || double.IsNaN(squaredModulus) || squaredModulus == 0d)
			{
				if (Math.Abs(value.Real) > 1E+100 || Math.Abs(value.Imaginary) > 1E+100)
				{
					squaredModulus = Statistics.ᜁ(value.Real * Statistics.ᜃ(-200), 2d) + Statistics.ᜁ(value.Imaginary * Statistics.ᜃ(-200), 2d);
					factor = 1E+100;
				}
				else
				{
					squaredModulus = Statistics.ᜁ(value.Real * Statistics.ᜃ(200), 2d) + Statistics.ᜁ(value.Imaginary * Statistics.ᜃ(200), 2d);
					factor = 1E-100;
				}
			}
			double root = Math.Sqrt(Math.Sqrt(squaredModulus)) * factor;
			double halfAngle = Math.Atan2(value.Imaginary, value.Real) / 2d;
			this.SetParts(root * Math.Cos(halfAngle), root * Math.Sin(halfAngle), value.Flags);
		}
		/// <summary>
		/// Mirrors Tan with cos in place of sin: Real = sin a · cos a / (cos²a + sinh²b) and
		/// Imaginary = cosh b · sinh b over the same denominator, saturating to ±1 in the same
		/// cases.
		/// </summary>
		internal void Tanh(Calc.Complex value)
		{
			double sinh = Math.Sinh(value.Imaginary);
			double denominator = sinh * sinh;
			if (double.IsInfinity(denominator) || double.IsNaN(denominator))
			{
				this.SetParts(0d, (value.GetImaginary() > 0d) ? 1d : -1d, value.Flags);
				return;
			}
			if (Math.Abs(value.Real) > 1.34217728E+08)
			{
				this.SetParts(double.NaN, double.NaN, value.Flags);
				return;
			}
			double cos = Math.Cos(value.Real);
			denominator = cos * cos + denominator;
			this.Real = Math.Sin(value.Real) * cos / denominator;
			if (Math.Abs(value.Imaginary) > 100d)
			{
				this.Imaginary = ((value.GetImaginary() > 0d) ? 1d : -1d);
			}
			else
			{
				this.Imaginary = Math.Cosh(value.Imaginary) * sinh / denominator;
			}
			this.Flags = value.Flags;
		}
	}
}
