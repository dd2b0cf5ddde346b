/*
 * Implements spreadsheet functions that find a number in a sorted list, move a date forward or
 * back by a number of workdays, count workdays between two dates, and round a number to a
 * multiple. The lookup and both date calculations share one accumulator, args.gtn. Each saves the
 * accumulator's owner, state, value count and filter fields, then points it at itself. It then
 * evaluates a range so the range's numbers land in the accumulator's buffer, reads or sorts that
 * slice, truncates the buffer back and restores what it saved. During holiday collection,
 * ValidateDate reads the weekend mask and optional day window placed in the accumulator to decide
 * which values are pushed. The workday, network-days and rounding functions each offer several
 * entry points (a result slot, indexed operands, a cell, a returned double); these gather
 * arguments the same way and meet in one private calculation.
 */
using System;

internal partial class Calc
{
        // Nested Types
        internal sealed partial class MatchFunction : Calc.AggregateFunction2
        {
                /// <summary>
                /// Runs only when this.ᜂ(ref args, true) returns true. The same operand from
                /// args.ᜍ() is passed as both sink and lookup value, so the position overwrites the
                /// looked-up value only after ComputeMatch has read it. The range is the operand
                /// one past args.ᜪ(); a third operand, two past, is passed only when ᜎ() returns 3.
                /// </summary>
                internal override void Evaluate(ref EvalContext.EvalArgs args)
                {
                        if (this.ᜂ(ref args, true))
                        {
                                this.ComputeMatch(ref args, (Calc.IResultSink) args.ᜍ(), args.ᜍ(), args.ᜧ()[args.ᜪ() + 1], this.ᜎ() == 3 ? args.ᜧ()[args.ᜪ() + 2] : (Calc.ReadOptions)null);
                        }
                }
                /// <summary>
                /// The EvaluateArrayArgument loops in this document ask this predicate, per
                /// argument index, whether that argument may set the shortcut flag; here every
                /// index above 0 qualifies.
                /// </summary>
                internal override bool __n751bbac5556fdc1cdc5e32bb(int index)
                {
                        return index > 0;
                }
                /// <summary>
                /// Evaluates the first argument into result. It opens a fresh operand with
                /// args.gvu() for the range and, when ᜎ() is 3, another for the match type, then
                /// calls ComputeMatch with result as both sink and lookup value. The later
                /// args.ᜆ(ᜎ() - 1) receives the number of args.gvu() calls made here: one when ᜎ()
                /// is 2, two when it is 3.
                /// </summary>
                private void EvaluateOperand(ref EvalContext.EvalArgs args, Calc.ReadOptions result)
                {
                        fqn[0].__n22961783c688a3947d7f4bb9(ref args, result);
                        args.gvu();
                        Calc.ReadOptions current = args.ᜍ();
                        fqn[1].__n22961783c688a3947d7f4bb9(ref args, current);
                        Calc.ReadOptions matchType = (Calc.ReadOptions)null;
                        if (this.ᜎ() == 3)
                        {
                                args.gvu();
                                matchType = args.ᜍ();
                                fqn[2].__n22961783c688a3947d7f4bb9(ref args, matchType);
                        }
                        this.ComputeMatch(ref args, (Calc.IResultSink) result, result, current, matchType);
                        args.ᜆ(this.ᜎ() - 1);
                }
                /// <summary>
                /// Binary search for the looked-up number among the numbers the range pushes into
                /// the accumulator; the slice from start to ValueCount() is treated as ascending.
                /// With findFirst, a hit slides left to the earliest equal value and the result is
                /// its 1-based position from the front. Without it, a hit slides right to the last
                /// equal value and the result counts from the back of the slice. A miss, including
                /// an empty slice, writes ValueError.NA.
                /// </summary>
                private void ComputeMatch(ref EvalContext.EvalArgs args, Calc.IResultSink sink, Calc.ReadOptions lookupValue, Calc.ReadOptions lookupRange, Calc.ReadOptions matchType)
                {
                        if (args.gve())
                        {
                                sink.ᜃ(args.gux());
                        }
                        else
                        {
                                // Saved here and put back at the end, so whatever was collecting
                                // into the accumulator before this call carries on unchanged once
                                // the range's values are dropped.
                                Calc.EvalResult owner = args.gtn.currentOwner;
                                Calc.Accumulator.EvaluationMode mode = args.gtn.state;
                                // start marks where this call's values begin in the shared buffer;
                                // values below it belong to an outer caller and are never searched
                                // or removed here.
                                int start = args.gtn.ValueCount();
                                // The lookup value is read before the accumulator is switched to
                                // Idle with this as owner; that switch is in force only while the
                                // range is evaluated.
                                double target = lookupValue.GetNumberValue(ref args);
                                args.gtn.state = Calc.Accumulator.EvaluationMode.Idle;
                                args.gtn.currentOwner = this;
                                lookupRange.RecalculateAndRestore(ref args);
                                // Evaluating the range appends its numbers to the buffer, so the
                                // difference from start is how many it appended.
                                int count = args.gtn.ValueCount() - start;
                                // A missing match type, or one equal to 0, leaves findFirst false,
                                // which makes the result count from the back.
                                bool findFirst = matchType != null && matchType.GetNumberValue(ref args) != 0.0;
                                // When args.gvf() returns false the search is skipped and nothing
                                // is written to sink, but the accumulator is still restored below.
                                if (args.gvf())
                                {
                                        double[] values = args.gtn.ValueBuffer();
                                        int low = start;
                                        // high is start + count - 1, the last slot of this call's
                                        // slice; an empty slice makes low > high on the first pass
                                        // and gives NA.
                                        int high = args.gtn.ValueCount() - 1;
                                        // The update expression also runs after continue, so mid
                                        // is recomputed after every narrowing step.
                                        for (int mid = (low + high) / 2; ; mid = (low + high) / 2)
                                        {
                                                if (low > high)
                                                {
                                                        sink.ᜁ(ref args, SpreadsheetGear.ValueError.NA);
                                                        break;
                                                }
                                                // Only exact equality ends the narrowing and
                                                // produces a position.
                                                if (target > values[mid])
                                                        low = mid + 1;
                                                else if (target < values[mid])
                                                {
                                                        high = mid - 1;
                                                }
                                                else
                                                {
                                                        // Example with start = 10 and slice [1, 2, 2, 2, 5],
                                                        // target 2, findFirst set. mid = 12 hits, and the
                                                        // equal value at 11 moves high to 11. Then mid = 10
                                                        // holds 1, so low becomes 11. mid = 11 hits with no
                                                        // equal neighbour above low, and the plain result is
                                                        // 11 - 10 + 1 = 2.
                                                        if (findFirst)
                                                        {
                                                                if (mid > low && target == values[mid - 1])
                                                                {
                                                                        high = mid - 1;
                                                                        continue;
                                                                }
                                                                else if (this.matchMode == 190)
                                                                {
                                                                        // When matchMode is 190 the result is the average of
                                                                        // the first and last 1-based positions of the equal
                                                                        // run. For the slice above, first 11 and last 13
                                                                        // give (11 + 13) / 2 - 10 + 1 = 3; an even-length
                                                                        // run gives a fractional result.
                                                                        int last;
                                                                        // The forward scan stops at start + count - 1 so it
                                                                        // never reads past this call's slice.
                                                                        for (last = mid; last < start + count - 1 && values[last + 1] == values[mid]; ++last)
                                                                                ;
                                                                        sink.ᜁ((double)(mid + last) / 2.0 - (double)start + 1.0);
                                                                        break;
                                                                }
                                                                else
                                                                {
                                                                        sink.ᜁ((double)(mid - start + 1));
                                                                        break;
                                                                }
                                                        }
                                                        else if (mid < high && target == values[mid + 1])
                                                        {
                                                                low = mid + 1;
                                                        }
                                                        else
                                                        {
                                                                // Same slice counted from the back with matchMode
                                                                // 190: the last equal is 13, the backward scan stops
                                                                // at 11 because values[10] differs, and ValueCount()
                                                                // = 15 gives 15 - (13 + 11) / 2 = 3.
                                                                if (this.matchMode == 190)
                                                                {
                                                                        int first;
                                                                        for (first = mid; first > start && values[first - 1] == values[mid]; --first)
                                                                                ;
                                                                        sink.ᜁ((double)args.gtn.ValueCount() - (double)(mid + first) / 2.0);
                                                                        break;
                                                                }
                                                                // Without matchMode 190, the last equal at 13 gives
                                                                // 15 - 13 = 2, its position counted from the end of
                                                                // the slice.
                                                                sink.ᜁ((double)(args.gtn.ValueCount() - mid));
                                                                break;
                                                        }
                                                }
                                        }
                                }
                                // Truncating to start drops the range's numbers so the buffer
                                // holds exactly what it held on entry, then state and owner are
                                // put back.
                                args.gtn.ValueCount(start);
                                args.gtn.state = mode;
                                args.gtn.currentOwner = owner;
                        }
                }
        }

        /// <summary>
        /// Base for the weekend-aware date functions. It turns the weekend argument into a
        /// seven-character mask of '0' and '1' plus the count of its '0' characters, and it screens
        /// each holiday value before it is pushed into the accumulator.
        /// </summary>
        internal class WorkdayFunctionBase : Calc.FlaggedFunctionBase
        {
                // Fields
                internal static byte[] WorkdaysPerWeek = new byte[18] { 0, 5, 5, 5, 5, 5, 5, 5, 0, 0, 0, 6, 6, 6, 6, 6, 6, 6 };
                /// <summary>
                /// Maps the weekday number from DateSpan.gnp(), which the stepping code in
                /// ComputeWorkday keeps within 1..7, to a character position in the weekend mask:
                /// number 2 reads position 0 and number 1 reads position 6. In WorkdaysPerWeek
                /// above, each code's entry equals the number of '0' characters in the
                /// WeekendPatterns string at the same index: five for codes 1–7 and six for 11–17.
                /// </summary>
                internal static byte[] DayOffsetTable = new byte[8] { 0, 6, 0, 1, 2, 3, 4, 5 };
                /// <summary>
                /// Mask used when no weekend argument is given; it equals WeekendPatterns[1], and
                /// every caller pairs it with a default of 5 workdays.
                /// </summary>
                internal static SparseMap DefaultWeekendMask = new SparseMap("0000011");
                /// <summary>
                /// One seven-character mask per weekend code, with '1' marking a day off. The empty
                /// entries at 0 and 8–10 make ParseWeekendMask reject those codes.
                /// </summary>
                private static string[] WeekendPatterns = new string[18] { "", "0000011", "1000001", "1100000", "0110000", "0011000", "0001100", "0000110", "", "", "", "0000001", "1000000", "0100000", "0010000", "0001000", "0000100", "0000010" };
                // Constructors
                internal WorkdayFunctionBase(EvalContext context, Calc.FormulaEvaluator.NodeKind kind, Calc.EvalResult[] arguments, Calc.EvalResult parent, bool flag)
                    : base(context, kind, Calc.FunctionFlags.ReturnsNumber | Calc.FunctionFlags.AcceptsArrays, arguments, parent, flag)
                {
                }
                // Methods
                internal override void ValidateDate(ref EvalContext.EvalArgs args, double value)
                {
                        // Decides whether one holiday value enters the accumulator. Values outside
                        // 0..2958465 raise ValueError.Num. While isFirstPass is set, values
                        // outside count..scanIndex are dropped. Days whose mask character in
                        // errorInfo is anything but '0' are dropped too, so weekend holidays never
                        // reduce a workday count. The serial is truncated for these checks, but
                        // the untruncated value is what PushValue receives.
                        int day = (int)value;
                        if (args.gve())
                                return;
                        if (day < 0 || day > 2958465)
                        {
                                args.ᜀ(SpreadsheetGear.ValueError.Num);
                        }
                        else
                        {
                                // CountNetworkdays sets isFirstPass with count and scanIndex as
                                // its first and last day. ComputeWorkday clears isFirstPass, so
                                // for it only the range and weekend tests apply.
                                if (args.gtn.isFirstPass && (day < args.gtn.count || day > args.gtn.scanIndex))
                                        return;
                                DateSpan date = new DateSpan();
                                date.ᜃ((double)day, this.IsFlagged());
                                // During holiday collection errorInfo holds the caller's weekend
                                // mask, set by ComputeWorkday or CountNetworkdays.
                                if (args.gtn.errorInfo.ᜄ(Calc.WorkdayFunctionBase.DayOffsetTable[date.gnp()]) != '0')
                                        return;
                                args.gtn.PushValue(value);
                        }
                }
                /// <summary>
                /// Both overrides report ValueError.Value whatever the flag.
                /// </summary>
                internal override void ReturnValueError(ref EvalContext.EvalArgs args)
                {
                        args.ᜀ(SpreadsheetGear.ValueError.Value);
                }
                internal override void ReturnValueErrorFlagged(ref EvalContext.EvalArgs args, bool value)
                {
                        args.ᜀ(SpreadsheetGear.ValueError.Value);
                }
                /// <summary>
                /// Normalises the weekend argument and returns its workdays per week, or 0 after
                /// writing an error into the weekend operand itself. An accepted code overwrites
                /// the operand with its pattern string, so callers read the mask back through
                /// weekend.fol() once args.gvf() confirms success. Example: code 2 stores "1000001"
                /// and returns 5, while code 9 finds an empty pattern and gets ValueError.Num.
                /// </summary>
                internal int ParseWeekendMask(ref EvalContext.EvalArgs args, Calc.ReadOptions weekend)
                {
                        weekend.Visit(ref args);
                        switch (weekend.ftn())
                        {
                                case MatchKind.ᜁ:
                                        // Codes outside 1..17, or codes whose pattern is empty,
                                        // fall through to ValueError.Num.
                                        int code = args.ᜏ(weekend.ᜱ());
                                        if (code > 0 && code < 18 && Calc.WorkdayFunctionBase.WeekendPatterns[code].Length > 0)
                                        {
                                                weekend.ᜁ(Calc.WorkdayFunctionBase.WeekendPatterns[code]);
                                                return Calc.WorkdayFunctionBase.WorkdaysPerWeek[code];
                                        }
                                        ((Calc.IResultSink) weekend).ᜁ(ref args, SpreadsheetGear.ValueError.Num);
                                        break;
                                case MatchKind.ᜂ:
                                        // A string mask must have ᜇ() equal to 7; any other result
                                        // gives ValueError.Value.
                                        SparseMap mask = weekend.fol();
                                        if (mask.ᜇ() == 7)
                                        {
                                                // Counts '0' characters: "1010000" gives 5, and
                                                // "1111111" gives 0, which ComputeWorkday later
                                                // rejects with ValueError.Value. Any character other
                                                // than '0' or '1' stops the scan with
                                                // ValueError.Value and a return of 0.
                                                int count = 0;
                                                for (int index = 0; index < 7; ++index)
                                                {
                                                        if (mask.ᜄ(index) == '0')
                                                                ++count;
                                                        else if (mask.ᜄ(index) != '1')
                                                        {
                                                                ((Calc.IResultSink)weekend).ᜁ(ref args, SpreadsheetGear.ValueError.Value);
                                                                return 0;
                                                        }
                                                }
                                                return count;
                                        }
                                        ((Calc.IResultSink)weekend).ᜁ(ref args, SpreadsheetGear.ValueError.Value);
                                        break;
                                case MatchKind.ᜄ:
                                        ((Calc.IResultSink)weekend).ᜁ(ref args, SpreadsheetGear.ValueError.Num);
                                        break;
                                case MatchKind.ᜃ:
                                        // In the ᜃ case the default pattern and 5 apply only when
                                        // weekend.ᜰ() is true; otherwise ValueError.Num.
                                        if (weekend.ᜰ())
                                        {
                                                weekend.ᜁ(Calc.WorkdayFunctionBase.WeekendPatterns[1]);
                                                return Calc.WorkdayFunctionBase.WorkdaysPerWeek[1];
                                        }
                                        ((Calc.IResultSink)weekend).ᜁ(ref args, SpreadsheetGear.ValueError.Num);
                                        break;
                                default:
                                        ((Calc.IResultSink)weekend).ᜁ(ref args, SpreadsheetGear.ValueError.Num);
                                        break;
                        }
                        return 0;
                }
        }

        /// <summary>
        /// Moves a start serial by a signed number of workdays under a weekend mask and an optional
        /// holiday list. Each entry point gathers start, day count, weekend and holidays, then
        /// calls ComputeWorkday.
        /// </summary>
        internal class WorkDayIntlFunction : Calc.WorkdayFunctionBase
        {
                // Constructors
                internal WorkDayIntlFunction(EvalContext context, Calc.FormulaEvaluator.NodeKind kind, Calc.EvalResult[] arguments, Calc.EvalResult parent, bool flag)
                    : base(context, kind, arguments, parent, flag)
                {
                }
                // Methods
                internal override void StoreResult(ref EvalContext.EvalArgs args, Calc.ReadOptions result)
                {
                        // Defaults kept when ᜎ() is 2 or less: five workdays and the mask
                        // "0000011".
                        int workdays = 5;
                        SparseMap mask = Calc.WorkdayFunctionBase.DefaultWeekendMask;
                        if (this.ᜎ() > 2)
                        {
                                // The weekend argument gets its own operand slot, and fpn() on the
                                // argument picks which of its two evaluation methods fills the
                                // slot.
                                args.gvu();
                                Calc.ReadOptions weekend = args.ᜍ();
                                if (fqn[2].fpn())
                                        fqn[2].__n425ca45b935a07a89990d32f(ref args, weekend);
                                else
                                        fqn[2].__n22961783c688a3947d7f4bb9(ref args, weekend);
                                workdays = this.ParseWeekendMask(ref args, weekend);
                                // If parsing failed, mask stays the default, but ParseWeekendMask
                                // returned 0, so ComputeWorkday stops at its first check with
                                // ValueError.Value.
                                if (args.gvf())
                                        mask = weekend.fol();
                                // The holidays argument is evaluated into result itself;
                                // ComputeWorkday reads it in full before WriteWorkdayResult writes
                                // the answer into that same operand.
                                if (this.ᜎ() == 4)
                                {
                                        if (fqn[3].fpn())
                                                fqn[3].__n425ca45b935a07a89990d32f(ref args, result);
                                        else
                                                fqn[3].__n22961783c688a3947d7f4bb9(ref args, result);
                                }
                        }
                        this.WriteWorkdayResult(ref args, this.ᜂ(ref args, fqn[0]), this.ᜂ(ref args, fqn[1]), mask, workdays, this.ᜎ() == 4 ? result : (Calc.ReadOptions)null, (Calc.IResultSink)result);
                        // args.gvq() runs only when the weekend slot was opened above.
                        if (this.ᜎ() <= 2)
                                return;
                        args.gvq();
                }
                /// <summary>
                /// When this.ᜑ() or args.guy() holds, each argument is evaluated into its own slot.
                /// If ᜄ reports true for the weekend argument (index 2, the only one the predicate
                /// accepts), this.ᜁ runs over the slots from depth + 1 and the operand there is
                /// copied into result. Otherwise StoreResult computes a single value. In every
                /// other case StoreResult runs directly.
                /// </summary>
                internal override void EvaluateArrayArgument(ref EvalContext.EvalArgs args, Calc.ReadOptions result)
                {
                        if (this.ᜑ() || args.guy())
                        {
                                bool flag = args.gvv();
                                // depth records the slot position before the loop. args.ᜆ later
                                // receives how far args.ᜪ() has moved since then, and args.ᜀ(flag)
                                // puts back the value taken from args.gvv().
                                int depth = args.ᜪ();
                                bool shortcut = false;
                                for (int i = 0; i < this.ᜎ(); ++i)
                                {
                                        args.gvu();
                                        Calc.ReadOptions operand = args.ᜍ();
                                        Calc.EvalResult argument = fqn[i];
                                        if (argument.fpn())
                                                argument.__n425ca45b935a07a89990d32f(ref args, operand);
                                        else
                                                argument.__n22961783c688a3947d7f4bb9(ref args, operand);
                                        if (this.__n751bbac5556fdc1cdc5e32bb(i) && this.ᜄ(ref args, argument, operand))
                                                shortcut = true;
                                }
                                if (args.gvf())
                                {
                                        if (shortcut)
                                        {
                                                this.ᜁ(ref args, depth + 1, false);
                                                result.CopyFrom(ref args, args.ᜧ()[depth + 1], false);
                                        }
                                        else
                                                this.StoreResult(ref args, result);
                                }
                                else
                                        result.ᜃ(args.gux());
                                args.ᜆ(args.ᜪ() - depth);
                                args.ᜀ(flag);
                        }
                        else
                                this.StoreResult(ref args, result);
                }
                /// <summary>
                /// Limits the shortcut path in EvaluateArrayArgument to the weekend argument.
                /// </summary>
                internal override bool __n751bbac5556fdc1cdc5e32bb(int index)
                {
                        return index == 2;
                }
                /// <summary>
                /// Operands sit at offset (start), offset + 1 (day count), offset + 2 (weekend) and
                /// offset + 3 (holidays). The weekend operand is parsed in place without opening a
                /// new slot.
                /// </summary>
                internal override void EvaluateIndexedArguments(ref EvalContext.EvalArgs args, int offset, Calc.IResultSink sink)
                {
                        int workdays = 5;
                        SparseMap mask = Calc.WorkdayFunctionBase.DefaultWeekendMask;
                        if (this.ᜎ() >= 3)
                        {
                                Calc.ReadOptions weekend = args.ᜧ()[offset + 2];
                                workdays = this.ParseWeekendMask(ref args, weekend);
                                if (args.gvf())
                                        mask = weekend.fol();
                        }
                        this.WriteWorkdayResult(ref args, this.ᜄ(ref args, args.ᜧ()[offset]), this.ᜄ(ref args, args.ᜧ()[offset + 1]), mask, workdays, this.ᜎ() == 4 ? args.ᜧ()[offset + 3] : (Calc.ReadOptions)null, sink);
                }
                /// <summary>
                /// Unlike StoreResult, the holidays argument gets its own slot instead of sharing
                /// an operand with the result, and the number goes straight into cell.
                /// </summary>
                internal override void PushResult(ref EvalContext.EvalArgs args, ref Worksheet2.Cell cell)
                {
                        Calc.ReadOptions holidays = (Calc.ReadOptions)null;
                        int workdays = 5;
                        SparseMap mask = Calc.WorkdayFunctionBase.DefaultWeekendMask;
                        if (this.ᜎ() > 2)
                        {
                                args.gvu();
                                Calc.ReadOptions weekend = args.ᜍ();
                                if (fqn[2].fpn())
                                        fqn[2].__n425ca45b935a07a89990d32f(ref args, weekend);
                                else
                                        fqn[2].__n22961783c688a3947d7f4bb9(ref args, weekend);
                                workdays = this.ParseWeekendMask(ref args, weekend);
                                if (args.gvf())
                                        mask = weekend.fol();
                                if (this.ᜎ() == 4)
                                {
                                        args.gvu();
                                        holidays = args.ᜍ();
                                        if (fqn[3].fpn())
                                                fqn[3].__n425ca45b935a07a89990d32f(ref args, holidays);
                                        else
                                                fqn[3].__n22961783c688a3947d7f4bb9(ref args, holidays);
                                }
                        }
                        cell.SetNumber(ref args, this.ComputeWorkday(ref args, this.ᜂ(ref args, fqn[0]), this.ᜂ(ref args, fqn[1]), mask, workdays, holidays));
                        // ᜎ() - 2 equals the number of args.gvu() calls above: none when ᜎ() is 2,
                        // one when 3, two when 4.
                        args.ᜆ(this.ᜎ() - 2);
                }
                /// <summary>
                /// Gathers arguments exactly as PushResult does but returns the number instead of
                /// storing it.
                /// </summary>
                internal override double __neaa93b72becc065d0664707f(ref EvalContext.EvalArgs args)
                {
                        Calc.ReadOptions holidays = (Calc.ReadOptions)null;
                        int workdays = 5;
                        SparseMap mask = Calc.WorkdayFunctionBase.DefaultWeekendMask;
                        if (this.ᜎ() > 2)
                        {
                                args.gvu();
                                Calc.ReadOptions weekend = args.ᜍ();
                                if (fqn[2].fpn())
                                        fqn[2].__n425ca45b935a07a89990d32f(ref args, weekend);
                                else
                                        fqn[2].__n22961783c688a3947d7f4bb9(ref args, weekend);
                                workdays = this.ParseWeekendMask(ref args, weekend);
                                if (args.gvf())
                                        mask = weekend.fol();
                                if (this.ᜎ() == 4)
                                {
                                        args.gvu();
                                        holidays = args.ᜍ();
                                        if (fqn[3].fpn())
                                                fqn[3].__n425ca45b935a07a89990d32f(ref args, holidays);
                                        else
                                                fqn[3].__n22961783c688a3947d7f4bb9(ref args, holidays);
                                }
                        }
                        double value = this.ComputeWorkday(ref args, this.ᜂ(ref args, fqn[0]), this.ᜂ(ref args, fqn[1]), mask, workdays, holidays);
                        args.ᜆ(this.ᜎ() - 2);
                        return value;
                }
                /// <summary>
                /// sink receives ComputeWorkday's number, which is 0.0 whenever it reported an
                /// error.
                /// </summary>
                private void WriteWorkdayResult(ref EvalContext.EvalArgs args, double start, double days, SparseMap weekendMask, int workdaysPerWeek, Calc.ReadOptions holidays, Calc.IResultSink sink)
                {
                        sink.ᜁ(this.ComputeWorkday(ref args, start, days, weekendMask, workdaysPerWeek, holidays));
                }
                /// <summary>
                /// Truncates start and days to whole numbers and steps away from the start. Whole
                /// weeks are skipped arithmetically, since any seven consecutive days hold exactly
                /// workdaysPerWeek days marked '0'; only the last partial week is walked day by
                /// day. Holidays are collected into the shared buffer, sorted ascending, and
                /// tracked by holidayIndex in the walking direction, each one passed adding one day
                /// to the walk. The accumulator is restored before DateSpan.ᜀ decides between the
                /// day and ValueError.Num.
                /// </summary>
                private double ComputeWorkday(ref EvalContext.EvalArgs args, double start, double days, SparseMap weekendMask, int workdaysPerWeek, Calc.ReadOptions holidays)
                {
                        bool flagged = this.IsFlagged();
                        int startDay = (int)start;
                        int dayCount = (int)days;
                        // A mask of all '1' or a failed ParseWeekendMask arrives here as 0 and
                        // gives ValueError.Value; this also keeps the divisions below from
                        // dividing by zero.
                        if (workdaysPerWeek < 1)
                        {
                                args.ᜀ(SpreadsheetGear.ValueError.Value);
                                return 0.0;
                        }
                        if (!DateSpan.ᜁ(start, flagged) || days > 2958465.0 || (days < -2958465.0 || args.gve()))
                        {
                                args.ᜀ(SpreadsheetGear.ValueError.Num);
                                return 0.0;
                        }
                        // A zero day count returns the truncated start as it is, even on a weekend
                        // or holiday, and collects no holidays.
                        if (dayCount == 0)
                                return (double)startDay;
                        // holidayEnd stays -1 when there are no usable holidays, which makes every
                        // holidayIndex < holidayEnd test in the forward walk false.
                        int holidayEnd = -1;
                        int holidayIndex = -1;
                        // ResetMode runs before the save, so the state put back at the end is the
                        // state after the reset.
                        args.gtn.ResetMode();
                        Calc.EvalResult owner = args.gtn.currentOwner;
                        Calc.Accumulator.EvaluationMode mode = args.gtn.state;
                        int firstValue = args.gtn.ValueCount();
                        SparseMap savedMask = args.gtn.errorInfo;
                        bool savedFilter = args.gtn.isFirstPass;
                        if (holidays != null && !holidays.ᜩ())
                        {
                                // Setting errorInfo to the weekend mask makes ValidateDate drop
                                // weekend holidays. Clearing isFirstPass switches off its
                                // count..scanIndex window, so holidays on both sides of the start
                                // are kept.
                                args.gtn.errorInfo = weekendMask;
                                args.gtn.state = Calc.Accumulator.EvaluationMode.Idle;
                                args.gtn.currentOwner = this;
                                args.gtn.isFirstPass = false;
                                this.ᜁ(ref args, holidays);
                                if (!args.gve() && args.gtn.ValueCount() > firstValue)
                                {
                                        // Only the slice from firstValue is sorted, leaving values
                                        // owned by outer callers untouched.
                                        Sorter.ᜅ(args.gtn.ValueBuffer(), firstValue, args.gtn.ValueCount() - firstValue);
                                        holidayEnd = args.gtn.ValueCount();
                                        for (int index = firstValue; index < holidayEnd; ++index)
                                        {
                                                // For a positive count, holidayIndex stops at the
                                                // first holiday on or after the start, one further
                                                // if it equals the start, since the start day is
                                                // never counted. For a negative count it ends one
                                                // below the first holiday at or after the start.
                                                if ((int)args.gtn.ValueBuffer()[index] >= startDay)
                                                {
                                                        if (dayCount < 0)
                                                        {
                                                                holidayIndex = index - 1;
                                                                break;
                                                        }
                                                        holidayIndex = index;
                                                        if ((int)args.gtn.ValueBuffer()[index] != startDay)
                                                                break;
                                                        ++holidayIndex;
                                                        break;
                                                }
                                                if (dayCount < 0)
                                                        ++holidayIndex;
                                        }
                                        // If no holiday qualified, holidayEnd = -1 switches the
                                        // forward walk's holiday checks off.
                                        if (holidayIndex == -1)
                                                holidayEnd = -1;
                                }
                        }
                        DateSpan date = new DateSpan();
                        date.ᜃ((double)startDay, flagged);
                        // weekday is kept in 1..7 and wrapped by hand as day moves, so gnp() is
                        // needed only once.
                        int weekday = date.gnp();
                        int day;
                        if (dayCount > 0)
                        {
                                // Example with workdaysPerWeek 5: a count of 12 gives weeks 2 and
                                // remaining 2. A count of 10 gives weeks 2 and remaining 0, which
                                // becomes weeks 1 and remaining 5. With remaining 0 the walk would
                                // not run and day could land on a day off.
                                int weeks = dayCount / workdaysPerWeek;
                                int remaining = dayCount - weeks * workdaysPerWeek;
                                if (remaining == 0)
                                {
                                        --weeks;
                                        remaining += workdaysPerWeek;
                                }
                                // The first candidate is the day after the start, and weekday
                                // advances with it. Skipping weeks * 7 days below leaves the
                                // weekday unchanged.
                                ++startDay;
                                if (++weekday >= 8)
                                        weekday = 1;
                                day = startDay + weeks * 7;
                                // Each holiday up to and including day lies in the skipped weeks
                                // and adds one workday still to find.
                                while (holidayIndex < holidayEnd && (int)args.gtn.ValueBuffer()[holidayIndex] <= day)
                                {
                                        ++holidayIndex;
                                        ++remaining;
                                }
                                // Beyond 2958465 the walk is skipped and DateSpan.ᜀ at the end
                                // decides the outcome.
                                if (day <= 2958465)
                                {
                                        while (remaining > 0)
                                        {
                                                // Only '0' days count. A workday reached by the next
                                                // holiday is consumed as that holiday instead of
                                                // lowering remaining. When remaining reaches 0 the
                                                // loop breaks before day advances, so day is the
                                                // answer.
                                                if (weekendMask.ᜄ(Calc.WorkdayFunctionBase.DayOffsetTable[weekday]) == '0')
                                                {
                                                        if (holidayIndex < holidayEnd && (int)args.gtn.ValueBuffer()[holidayIndex] <= day)
                                                                ++holidayIndex;
                                                        else if (--remaining <= 0)
                                                                break;
                                                }
                                                if (++weekday >= 8)
                                                        weekday = 1;
                                                ++day;
                                        }
                                }
                        }
                        else
                        {
                                // Mirror of the forward case: the count is made positive, the
                                // first candidate is the day before the start, whole weeks are
                                // skipped downward, and holidays are consumed from holidayIndex
                                // down toward firstValue.
                                dayCount = -dayCount;
                                int weeks = dayCount / workdaysPerWeek;
                                int remaining = dayCount - weeks * workdaysPerWeek;
                                if (remaining == 0)
                                {
                                        --weeks;
                                        remaining += workdaysPerWeek;
                                }
                                --startDay;
                                if (--weekday <= 0)
                                        weekday = 7;
                                day = startDay - weeks * 7;
                                if (holidayIndex > -1)
                                {
                                        // Holidays after day lie in the skipped weeks, so each one
                                        // adds a workday to find.
                                        while (holidayIndex >= firstValue && (int)args.gtn.ValueBuffer()[holidayIndex] > day)
                                        {
                                                --holidayIndex;
                                                ++remaining;
                                        }
                                }
                                // A negative day skips the walk, and DateSpan.ᜀ then decides.
                                if (day >= 0)
                                {
                                        while (remaining > 0)
                                        {
                                                if (weekendMask.ᜄ(Calc.WorkdayFunctionBase.DayOffsetTable[weekday]) == '0')
                                                {
                                                        if (holidayIndex >= firstValue && (int)args.gtn.ValueBuffer()[holidayIndex] >= day)
                                                                --holidayIndex;
                                                        else if (--remaining <= 0)
                                                                break;
                                                }
                                                if (--weekday <= 0)
                                                        weekday = 7;
                                                --day;
                                        }
                                }
                        }
                        // All five saved fields are restored whether or not holidays were
                        // collected, and ValueCount(firstValue) discards any collected holidays.
                        args.gtn.isFirstPass = savedFilter;
                        args.gtn.errorInfo = savedMask;
                        args.gtn.ValueCount(firstValue);
                        args.gtn.state = mode;
                        args.gtn.currentOwner = owner;
                        if (DateSpan.ᜀ(day, flagged))
                                return (double)day;
                        args.ᜀ(SpreadsheetGear.ValueError.Num);
                        return 0.0;
                }
        }

        /// <summary>
        /// Counts the workdays between two serials, both ends included, under a weekend mask, minus
        /// the distinct workday holidays inside that span. The count is negative when the end comes
        /// before the start. Its entry points gather arguments as WorkDayIntlFunction does but end
        /// in CountNetworkdays.
        /// </summary>
        internal class NetworkDaysIntlFunction : Calc.WorkdayFunctionBase
        {
                // Constructors
                internal NetworkDaysIntlFunction(EvalContext context, Calc.FormulaEvaluator.NodeKind kind, Calc.EvalResult[] arguments, Calc.EvalResult parent, bool flag)
                    : base(context, kind, arguments, parent, flag)
                {
                }
                // Methods
                internal override void StoreResult(ref EvalContext.EvalArgs args, Calc.ReadOptions result)
                {
                        int workdays = 5;
                        SparseMap mask = Calc.WorkdayFunctionBase.DefaultWeekendMask;
                        if (this.ᜎ() > 2)
                        {
                                args.gvu();
                                Calc.ReadOptions weekend = args.ᜍ();
                                if (fqn[2].fpn())
                                        fqn[2].__n425ca45b935a07a89990d32f(ref args, weekend);
                                else
                                        fqn[2].__n22961783c688a3947d7f4bb9(ref args, weekend);
                                workdays = this.ParseWeekendMask(ref args, weekend);
                                if (args.gvf())
                                        mask = weekend.fol();
                                // As in WorkDayIntlFunction, result serves as the holidays operand
                                // and is read in full before the count is written into it.
                                if (this.ᜎ() == 4)
                                {
                                        if (fqn[3].fpn())
                                                fqn[3].__n425ca45b935a07a89990d32f(ref args, result);
                                        else
                                                fqn[3].__n22961783c688a3947d7f4bb9(ref args, result);
                                }
                        }
                        this.WriteNetworkdaysResult(ref args, this.ᜂ(ref args, fqn[0]), this.ᜂ(ref args, fqn[1]), mask, workdays, this.ᜎ() == 4 ? result : (Calc.ReadOptions)null, (Calc.IResultSink)result);
                        if (this.ᜎ() <= 2)
                                return;
                        args.gvq();
                }
                /// <summary>
                /// Same slot-per-argument loop as WorkDayIntlFunction, with only the weekend
                /// argument able to trigger the shortcut path.
                /// </summary>
                internal override void EvaluateArrayArgument(ref EvalContext.EvalArgs args, Calc.ReadOptions result)
                {
                        if (this.ᜑ() || args.guy())
                        {
                                bool flag = args.gvv();
                                int depth = args.ᜪ();
                                bool shortcut = false;
                                for (int i = 0; i < this.ᜎ(); ++i)
                                {
                                        args.gvu();
                                        Calc.ReadOptions operand = args.ᜍ();
                                        Calc.EvalResult argument = fqn[i];
                                        if (argument.fpn())
                                                argument.__n425ca45b935a07a89990d32f(ref args, operand);
                                        else
                                                argument.__n22961783c688a3947d7f4bb9(ref args, operand);
                                        if (this.__n751bbac5556fdc1cdc5e32bb(i) && this.ᜄ(ref args, argument, operand))
                                                shortcut = true;
                                }
                                if (args.gvf())
                                {
                                        if (shortcut)
                                        {
                                                this.ᜁ(ref args, depth + 1, false);
                                                result.CopyFrom(ref args, args.ᜧ()[depth + 1], false);
                                        }
                                        else
                                                this.StoreResult(ref args, result);
                                }
                                else
                                        result.ᜃ(args.gux());
                                args.ᜆ(args.ᜪ() - depth);
                                args.ᜀ(flag);
                        }
                        else
                                this.StoreResult(ref args, result);
                }
                internal override bool __n751bbac5556fdc1cdc5e32bb(int index)
                {
                        return index == 2;
                }
                /// <summary>
                /// Operands sit at offset (start), offset + 1 (end), offset + 2 (weekend) and
                /// offset + 3 (holidays).
                /// </summary>
                internal override void EvaluateIndexedArguments(ref EvalContext.EvalArgs args, int offset, Calc.IResultSink sink)
                {
                        int workdays = 5;
                        SparseMap mask = Calc.WorkdayFunctionBase.DefaultWeekendMask;
                        if (this.ᜎ() >= 3)
                        {
                                Calc.ReadOptions weekend = args.ᜧ()[offset + 2];
                                workdays = this.ParseWeekendMask(ref args, weekend);
                                if (args.gvf())
                                        mask = weekend.fol();
                        }
                        this.WriteNetworkdaysResult(ref args, this.ᜄ(ref args, args.ᜧ()[offset]), this.ᜄ(ref args, args.ᜧ()[offset + 1]), mask, workdays, this.ᜎ() == 4 ? args.ᜧ()[offset + 3] : (Calc.ReadOptions)null, sink);
                }
                internal override void PushResult(ref EvalContext.EvalArgs args, ref Worksheet2.Cell cell)
                {
                        Calc.ReadOptions holidays = (Calc.ReadOptions)null;
                        int workdays = 5;
                        SparseMap mask = Calc.WorkdayFunctionBase.DefaultWeekendMask;
                        if (this.ᜎ() > 2)
                        {
                                args.gvu();
                                Calc.ReadOptions weekend = args.ᜍ();
                                if (fqn[2].fpn())
                                        fqn[2].__n425ca45b935a07a89990d32f(ref args, weekend);
                                else
                                        fqn[2].__n22961783c688a3947d7f4bb9(ref args, weekend);
                                workdays = this.ParseWeekendMask(ref args, weekend);
                                if (args.gvf())
                                        mask = weekend.fol();
                                if (this.ᜎ() == 4)
                                {
                                        args.gvu();
                                        holidays = args.ᜍ();
                                        if (fqn[3].fpn())
                                                fqn[3].__n425ca45b935a07a89990d32f(ref args, holidays);
                                        else
                                                fqn[3].__n22961783c688a3947d7f4bb9(ref args, holidays);
                                }
                        }
                        cell.SetNumber(ref args, this.CountNetworkdays(ref args, this.ᜂ(ref args, fqn[0]), this.ᜂ(ref args, fqn[1]), mask, workdays, holidays));
                        // Releases the one or two slots opened above, matching ᜎ() - 2.
                        args.ᜆ(this.ᜎ() - 2);
                }
                internal override double __neaa93b72becc065d0664707f(ref EvalContext.EvalArgs args)
                {
                        Calc.ReadOptions holidays = (Calc.ReadOptions)null;
                        int workdays = 5;
                        SparseMap mask = Calc.WorkdayFunctionBase.DefaultWeekendMask;
                        if (this.ᜎ() > 2)
                        {
                                args.gvu();
                                Calc.ReadOptions weekend = args.ᜍ();
                                if (fqn[2].fpn())
                                        fqn[2].__n425ca45b935a07a89990d32f(ref args, weekend);
                                else
                                        fqn[2].__n22961783c688a3947d7f4bb9(ref args, weekend);
                                workdays = this.ParseWeekendMask(ref args, weekend);
                                if (args.gvf())
                                        mask = weekend.fol();
                                if (this.ᜎ() == 4)
                                {
                                        args.gvu();
                                        holidays = args.ᜍ();
                                        if (fqn[3].fpn())
                                                fqn[3].__n425ca45b935a07a89990d32f(ref args, holidays);
                                        else
                                                fqn[3].__n22961783c688a3947d7f4bb9(ref args, holidays);
                                }
                        }
                        double value = this.CountNetworkdays(ref args, this.ᜂ(ref args, fqn[0]), this.ᜂ(ref args, fqn[1]), mask, workdays, holidays);
                        args.ᜆ(this.ᜎ() - 2);
                        return value;
                }
                private void WriteNetworkdaysResult(ref EvalContext.EvalArgs args, double start, double end, SparseMap weekendMask, int workdaysPerWeek, Calc.ReadOptions holidays, Calc.IResultSink sink)
                {
                        sink.ᜁ(this.CountNetworkdays(ref args, start, end, weekendMask, workdaysPerWeek, holidays));
                }
                /// <summary>
                /// Validates both serials, orders them, counts workdays by whole weeks plus a short
                /// tail, then subtracts holidays. Example: when the start equals the end, weeks is
                /// 0 and the count is 1 if that day's mask character is '0', else 0.
                /// </summary>
                private double CountNetworkdays(ref EvalContext.EvalArgs args, double start, double end, SparseMap weekendMask, int workdaysPerWeek, Calc.ReadOptions holidays)
                {
                        bool flagged = this.IsFlagged();
                        int firstDay = (int)start;
                        int lastDay = (int)end;
                        if (!DateSpan.ᜁ(start, flagged) || !DateSpan.ᜁ(end, flagged) || args.gve())
                        {
                                args.ᜀ(SpreadsheetGear.ValueError.Num);
                                return 0.0;
                        }
                        bool reversed = false;
                        if (lastDay < firstDay)
                        {
                                int swap = lastDay;
                                lastDay = firstDay;
                                firstDay = swap;
                                reversed = true;
                        }
                        DateSpan date = new DateSpan();
                        date.ᜃ((double)firstDay, flagged);
                        // Whole weeks contribute workdaysPerWeek each. The day first + weeks * 7
                        // shares first's weekday, so the test on firstDay's weekday counts it, and
                        // the loop then tests the days after it up to lastDay. Example: last -
                        // first = 10 means weeks 1 covers first..first+6, the weekday test covers
                        // first+7, and the loop tests first+8 to first+10.
                        int weeks = (lastDay - firstDay) / 7;
                        int count = weeks * workdaysPerWeek;
                        if (weekendMask.ᜄ(Calc.WorkdayFunctionBase.DayOffsetTable[date.gnp()]) == '0')
                                ++count;
                        int day = firstDay + weeks * 7;
                        while (lastDay > day)
                        {
                                ++day;
                                date.ᜃ((double)day, flagged);
                                if (weekendMask.ᜄ(Calc.WorkdayFunctionBase.DayOffsetTable[date.gnp()]) == '0')
                                        ++count;
                        }
                        if (holidays != null && !holidays.ᜩ())
                        {
                                args.gtn.ResetMode();
                                Calc.EvalResult owner = args.gtn.currentOwner;
                                Calc.Accumulator.EvaluationMode mode = args.gtn.state;
                                int firstValue = args.gtn.ValueCount();
                                int savedStart = args.gtn.count;
                                int savedEnd = args.gtn.scanIndex;
                                SparseMap savedMask = args.gtn.errorInfo;
                                bool savedFilter = args.gtn.isFirstPass;
                                // With firstDay and lastDay in count and scanIndex and isFirstPass
                                // set, ValidateDate keeps only holidays inside the ordered span.
                                // errorInfo then drops those on days off, so each pushed value is
                                // a workday already counted above.
                                args.gtn.count = firstDay;
                                args.gtn.scanIndex = lastDay;
                                args.gtn.isFirstPass = true;
                                args.gtn.errorInfo = weekendMask;
                                args.gtn.state = Calc.Accumulator.EvaluationMode.Idle;
                                args.gtn.currentOwner = this;
                                this.ᜁ(ref args, holidays);
                                if (!args.gve() && args.gtn.ValueCount() > firstValue)
                                {
                                        // Sorting puts equal values side by side so repeats are
                                        // subtracted once: holidays {h, h, k} lower the count by
                                        // 2.
                                        Sorter.ᜅ(args.gtn.ValueBuffer(), firstValue, args.gtn.ValueCount() - firstValue);
                                        int valueEnd = args.gtn.ValueCount();
                                        int distinctHolidays = 0;
                                        for (int index = firstValue; index < valueEnd; ++index)
                                        {
                                                if (index == firstValue || args.gtn.ValueBuffer()[index] != args.gtn.ValueBuffer()[index - 1])
                                                        ++distinctHolidays;
                                        }
                                        count -= distinctHolidays;
                                }
                                // Every field changed for the holiday pass is restored, and
                                // truncating to firstValue drops the collected holidays.
                                args.gtn.count = savedStart;
                                args.gtn.scanIndex = savedEnd;
                                args.gtn.isFirstPass = savedFilter;
                                args.gtn.errorInfo = savedMask;
                                args.gtn.ValueCount(firstValue);
                                args.gtn.state = mode;
                                args.gtn.currentOwner = owner;
                        }
                        // Negation comes after holidays are subtracted, so a reversed span holding
                        // 8 workdays gives -8.
                        if (reversed)
                                count = -count;
                        return args.ᜈ((double)count);
                }
        }

        /// <summary>
        /// The value divided by the absolute significance goes through Statistics.NumberMath.ᜁ and
        /// is scaled back up. Each entry point ends in RoundToMultiple, passing a significance of
        /// 1.0 when ᜎ() is not 2.
        /// </summary>
        internal class CeilingFunction : Calc.ValueWriter
        {
                internal CeilingFunction(EvalContext context, Calc.FormulaEvaluator.NodeKind kind, Calc.EvalResult[] arguments, Calc.EvalResult parent)
                    : base(context, kind, Calc.FunctionFlags.ReturnsNumber | Calc.FunctionFlags.AcceptsArrays, arguments, parent)
                {
                }
                /// <summary>
                /// Writes the number from __neaa93b72becc065d0664707f into result.
                /// </summary>
                internal override void EvaluateArgument(ref EvalContext.EvalArgs args, Calc.ReadOptions result)
                {
                        ((Calc.IResultSink)result).ᜁ(this.__neaa93b72becc065d0664707f(ref args));
                }
                internal override void EvaluateIndexedArguments(ref EvalContext.EvalArgs args, int offset, Calc.IResultSink sink)
                {
                        // Value at offset, and significance at offset + 1 when ᜎ() is 2.
                        sink.ᜁ(this.RoundToMultiple(ref args, Calc.EvaluateNumeric(ref args, args.ᜧ()[offset]), this.ᜎ() == 2 ? Calc.EvaluateNumericWithDefault(ref args, args.ᜧ()[offset + 1], 0.0) : 1.0));
                }
                /// <summary>
                /// Same slot-per-argument loop as the workday functions, but the predicate accepts
                /// every index, so any argument can trigger the shortcut path.
                /// </summary>
                internal override void EvaluateArrayArgument(ref EvalContext.EvalArgs args, Calc.ReadOptions result)
                {
                        if (this.ᜑ() || args.guy())
                        {
                                bool flag = args.gvv();
                                int depth = args.ᜪ();
                                bool shortcut = false;
                                for (int i = 0; i < this.ᜎ(); ++i)
                                {
                                        args.gvu();
                                        Calc.ReadOptions operand = args.ᜍ();
                                        Calc.EvalResult argument = fqn[i];
                                        if (argument.fpn())
                                                argument.__n425ca45b935a07a89990d32f(ref args, operand);
                                        else
                                                argument.__n22961783c688a3947d7f4bb9(ref args, operand);
                                        if (this.__n751bbac5556fdc1cdc5e32bb(i) && this.ᜄ(ref args, argument, operand))
                                                shortcut = true;
                                }
                                if (args.gvf())
                                {
                                        if (shortcut)
                                        {
                                                this.ᜁ(ref args, depth + 1, false);
                                                result.CopyFrom(ref args, args.ᜧ()[depth + 1], false);
                                        }
                                        else
                                                this.EvaluateArgument(ref args, result);
                                }
                                else
                                        result.ᜃ(args.gux());
                                args.ᜆ(args.ᜪ() - depth);
                                args.ᜀ(flag);
                        }
                        else
                                this.EvaluateArgument(ref args, result);
                }
                internal override bool __n751bbac5556fdc1cdc5e32bb(int index)
                {
                        return true;
                }
                internal override void EvaluateToSlot(ref EvalContext.EvalArgs args, ref Worksheet2.Cell cell)
                {
                        cell.SetNumber(ref args, this.RoundToMultiple(ref args, Calc.EvaluateDouble(ref args, fqn[0]), this.ᜎ() == 2 ? Calc.EvaluateDoubleWithDefault(ref args, fqn[1], 1.0) : 1.0));
                }
                internal override double __neaa93b72becc065d0664707f(ref EvalContext.EvalArgs args)
                {
                        return this.RoundToMultiple(ref args, Calc.EvaluateDouble(ref args, fqn[0]), this.ᜎ() == 2 ? Calc.EvaluateDoubleWithDefault(ref args, fqn[1], 1.0) : 1.0);
                }
                /// <summary>
                /// Returns 0.0 at once when args.gve() holds; otherwise the rounded product is
                /// checked for magnitude before it is returned.
                /// </summary>
                private double RoundToMultiple(ref EvalContext.EvalArgs args, double value, double significance)
                {
                        if (args.gve())
                                return 0.0;
                        // The sign of significance is discarded, so -2 and 2 give the same result.
                        double step = Math.Abs(significance);
                        double quotient = Statistics.NumberMath.ᜁ(value / step);
                        // A zero quotient, including -0.0, returns +0.0 rather than a signed zero
                        // product.
                        if (quotient == 0.0)
                                return 0.0;
                        double rounded = quotient * step;
                        double magnitude = Math.Abs(rounded);
                        // 1.7976931348623157E+308 is double.MaxValue, so this test is true only
                        // for an infinite magnitude.
                        if (magnitude > 1.7976931348623157E+308)
                                return 0.0;
                        // 2.2250738585072014E-308 is the smallest positive normal double, so
                        // subnormal results become 0.0. A NaN fails both comparisons and also
                        // yields 0.0.
                        return magnitude >= 2.2250738585072014E-308 ? rounded : 0.0;
                }
        }

        internal partial class DivisionFunction : Calc.ValueWriter
        {
                internal DivisionFunction(EvalContext context, Calc.FormulaEvaluator.NodeKind kind, Calc.EvalResult[] arguments, Calc.EvalResult parent)
                    : base(context, kind, Calc.FunctionFlags.ReturnsNumber | Calc.FunctionFlags.AcceptsArrays, arguments, parent)
                {
                }
                internal override void EvaluateArgument(ref EvalContext.EvalArgs args, Calc.ReadOptions result)
                {
                        ((Calc.IResultSink)result).ᜁ(this.__neaa93b72becc065d0664707f(ref args));
                }
                /// <summary>
                /// Returns without writing to sink when args.gve() holds; otherwise the value at
                /// offset and, when ᜎ() is 2, the operand at offset + 1 go to this.ᜀ.
                /// </summary>
                internal override void EvaluateIndexedArguments(ref EvalContext.EvalArgs args, int offset, Calc.IResultSink sink)
                {
                        if (args.gve())
                                return;
                        sink.ᜁ(this.ᜀ(ref args, Calc.EvaluateNumeric(ref args, args.ᜧ()[offset]), this.ᜎ() == 2 ? Calc.EvaluateNumericWithDefault(ref args, args.ᜧ()[offset + 1], 0.0) : 1.0));
                }
                /// <summary>
                /// The first argument and, when ᜎ() is 2, the second (else 1.0) go to this.ᜀ, and
                /// the number is stored in cell.
                /// </summary>
                internal override void EvaluateToSlot(ref EvalContext.EvalArgs args, ref Worksheet2.Cell cell)
                {
                        cell.SetNumber(ref args, this.ᜀ(ref args, Calc.EvaluateDouble(ref args, fqn[0]), this.ᜎ() == 2 ? Calc.EvaluateDoubleWithDefault(ref args, fqn[1], 1.0) : 1.0));
                }
                internal override double __neaa93b72becc065d0664707f(ref EvalContext.EvalArgs args)
                {
                        return this.ᜀ(ref args, Calc.EvaluateDouble(ref args, fqn[0]), this.ᜎ() == 2 ? Calc.EvaluateDoubleWithDefault(ref args, fqn[1], 1.0) : 1.0);
                }
        }
}
