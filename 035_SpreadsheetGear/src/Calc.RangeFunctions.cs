/*
 * Evaluates a group of numeric worksheet functions against a shared EvalContext.EvalArgs. The
 * functions are a settlement/maturity date calculation, GCD and LCM folds, a paired
 * amounts-and-dates routine, a discounted sum over dated amounts, a series sum and a date filter.
 * Functions that borrow the accumulator in args.gtn save its owner, state, running value and count
 * first and restore them before returning, so an outer evaluation sees its own values again.
 * Cell-by-cell reads use scratch ReadOptions slots taken with args.gvu() and args.ᜍ() and released
 * afterwards with args.gvn() or args.gvq(). Errors are recorded with args.ᜀ(ValueError...).
 */
using System;
using SpreadsheetGear;

internal partial class Calc
{
  internal partial class AccrualDaysFunction : FunctionBase
  {
    /// <summary>
    /// Accepts only this input: both serials pass DateSpan.ᜁ under the chosen date system,
    /// settlement is strictly before maturity, frequency is 1, 2 or 4, and basis is 0 to 4. For
    /// example, frequency 3 or 5 reports Num. On success the serial set by SetToPrevCouponDate is
    /// returned through args.ᜈ.
    /// </summary>
    internal static double Evaluate(ref EvalContext.EvalArgs args, int settlement, int maturity, int frequency, int basis, bool date1904)
    {
      // When args.gve() is already true, nothing is computed and 0.0 is returned.
      if (!args.gve()) {
        if (DateSpan.ᜁ((double) settlement, date1904) && DateSpan.ᜁ((double) maturity, date1904) && (settlement < maturity && frequency >= 1) && (frequency <= 4 && frequency != 3 && (basis >= 0 && basis <= 4))) {
          DateValue settlementDate = new DateValue();
          DateValue maturityDate = new DateValue();
          DateValue couponDate = new DateValue();
          settlementDate.SetSerial((double) settlement, date1904);
          maturityDate.SetSerial((double) maturity, date1904);
          // Settlement and maturity must both be set before this call, because the coupon date is
          // derived from the two of them plus frequency.
          couponDate.SetToPrevCouponDate(settlementDate, maturityDate, frequency, date1904);
          return args.ᜈ((double) couponDate.GetSerial());
        }
        // Any failed check ends here with Num, and control falls through to return 0.0.
        args.ᜀ(ValueError.Num);
      }
      return 0.0;
    }
  }

  /// <summary>
  /// StoreResult, PushResult and PushValue all compute one number through CalculateNumber and
  /// differ only in where it goes. Subclasses get the operand walk: EvaluateArguments fills slots,
  /// EvaluateSpan walks them, and ProcessItem dispatches each one by kind.
  /// </summary>
  internal abstract class RangeFunctionBase : ValueWriter
  {
    internal RangeFunctionBase(EvalContext context, FormulaEvaluator.NodeKind kind, FunctionFlags flags, EvalResult[] arguments, EvalResult parent) : base(context, kind, flags, arguments, parent) {}

    internal override void StoreResult(ref EvalContext.EvalArgs args, ReadOptions target) {
      ((IResultSink) target).ᜁ(CalculateNumber(ref args));
    }

    internal override void PushResult(ref EvalContext.EvalArgs args, ref Worksheet2.Cell cell) {
      cell.SetNumber(ref args, CalculateNumber(ref args));
    }

    internal override void PushValue(ref EvalContext.EvalArgs args) {
      args.gsc.ᜀ(CalculateNumber(ref args));
    }

    /// <summary>
    /// Returns false for every index, so this base never marks an operand as an array argument.
    /// </summary>
    internal override bool IsArrayArgument(int index) {
      return false;
    }

    protected virtual void PrepareArguments(ref EvalContext.EvalArgs args) {}

    /// <summary>
    /// Captures start as args.ᜪ() + 1 before any slot is taken, so EvaluateSpan later reads exactly
    /// the slots filled here. For example, if args.ᜪ() returns 4 and there are three operands,
    /// slots 5, 6 and 7 are processed.
    /// </summary>
    protected void EvaluateArguments(ref EvalContext.EvalArgs args, bool asReferences) {
      int start = args.ᜪ() + 1;
      // With asReferences true, each operand is written by EvaluateReference; otherwise it is
      // written by StoreResult. In both cases every operand gets its own fresh slot.
      if (asReferences) {
        for (int i = 0; i < this.ᜎ(); ++i) {
          args.gvu();
          ReadOptions operand = args.ᜍ();
          this.fqn[i].EvaluateReference(ref args, operand);
        }
      }
      else {
        for (int i = 0; i < this.ᜎ(); ++i) {
          args.gvu();
          ReadOptions operand = args.ᜍ();
          this.fqn[i].StoreResult(ref args, operand);
        }
      }
      // All operands are evaluated before any of them is processed, and args.ᜆ is then called with
      // the same count once the walk ends.
      this.EvaluateSpan(ref args, start, this.ᜎ());
      args.ᜆ(this.ᜎ());
    }

    /// <summary>
    /// Walks args.ᜧ() from start through start + count - 1. A count of 0 processes nothing.
    /// </summary>
    protected void EvaluateSpan(ref EvalContext.EvalArgs args, int start, int count)
    {
      for (int index = start; index < start + count; ++index)
        this.ProcessItem(ref args, args.ᜧ()[index]);
    }

    /// <summary>
    /// Dispatches on item.ftn(). Kinds ᜅ and ᜆ are visited and then re-dispatched, regions expand
    /// into one call per area, booleans go to the HandleBoolean override, and any kind not listed
    /// is ignored.
    /// </summary>
    protected void ProcessItem(ref EvalContext.EvalArgs args, ReadOptions item)
    {
      switch (item.ftn())
      {
        case MatchKind.ᜅ:
        case MatchKind.ᜆ:
          item.Visit(ref args);
          // The recursion stops once item.ᜩ() holds after the visit; otherwise the same item is
          // dispatched again under whatever kind the visit left it with.
          if (item.ᜩ())
            break;
          this.ProcessItem(ref args, item);
          break;
        case MatchKind.ᜇ:
          item.ExportRegion(ref args);
          item.ᜀ().ᜃ(ref args);
          break;
        case MatchKind.ᜈ:
          item.WriteTo(ref args);
          break;
        case MatchKind.ᜉ:
        case MatchKind.ᜊ:
          AreaRef area = new AreaRef();
          // Runs one pass per region of the item, and an ItemCount of 0 does nothing. The area
          // bounds are copied into args.gsg through args.gsj before each call, so every call reads
          // the current region.
          for (int i = 0; i < item.ItemCount; ++i) {
            item.GetRegion(out area, i);
            args.gsg = area.ᜋ();
            args.gsh = area.ᜃ();
            args.gsi = area.ᜌ();
            args.gsj = area.ᜄ();
            item.ᜀ().ᜃ(ref args);
          }
          break;
        case MatchKind.ᜁ:
          args.guv(item.ᜱ());
          break;
        case MatchKind.ᜋ:
          item.ᜐ().ᜀ(ref args);
          break;
        case MatchKind.ᜍ:
          args.ᜀ(item.ᜑ().ᜇ(), 0, item.ᜑ().ᜃ());
          break;
        case MatchKind.ᜌ:
          item.ᜃ().ᜀ(ref args);
          break;
        case MatchKind.ᜎ:
          args.ᜀ(item.ᜄ().ᜇ(), 0, item.ᜄ().ᜃ());
          break;
        case MatchKind.ᜃ:
          // Subclasses decide how a boolean is treated; GCD, LCM and NetWorkdays report Value.
          this.HandleBoolean(ref args, item.ᜰ());
          break;
        case MatchKind.ᜂ:
          args.guv(this.ᜄ(ref args, item));
          break;
        case MatchKind.ᜄ:
          args.ᜀ(item.ᜧ());
          // After args.ᜀ(item.ᜧ()), args.ᜰ() is called only when args.gtn.IsIdle() is true.
          // EvaluateArray in GCD and LCM sets the state to Idle, while EvaluateRange sets it to
          // Accumulating.
          if (!args.gtn.IsIdle())
            break;
          args.ᜰ();
          break;
        case MatchKind.ᜀ:
          args.ᜰ();
          break;
      }
    }
  }

  /// <summary>
  /// Adds one boolean, fixed at construction, that takes part in matching and hashing.
  /// NetWorkdaysFunction passes it to DateSpan as the second argument.
  /// </summary>
  internal abstract class FlaggedFunctionBase : RangeFunctionBase
  {
    private readonly bool flagValue;

    protected bool IsFlagged() {
      return this.flagValue;
    }

    /// <summary>
    /// The flag comparison, and the cast of other, happen only after base.MatchesFunction accepts
    /// other.
    /// </summary>
    internal override bool MatchesFunction(EvalResult other) {
      if (base.MatchesFunction(other))
        return this.IsFlagged() == ((FlaggedFunctionBase) other).IsFlagged();
      return false;
    }

    public override int GetHashCode() {
      // Mixes 1 for a flagged node and 3 for an unflagged one into the base hash. Nodes that match
      // have the same flag, so they also hash alike.
      return HashCombiner.ᜀ(base.GetHashCode(), this.IsFlagged() ? 1 : 3);
    }

    internal FlaggedFunctionBase(EvalContext context, FormulaEvaluator.NodeKind kind, FunctionFlags flags, EvalResult[] arguments, EvalResult parent, bool flag) : base(context, kind, flags, arguments, parent) {
      this.flagValue = flag;
    }
  }

  /// <summary>
  /// Reads amounts from fqn[0] and dates from fqn[1], with an optional third operand as the guess.
  /// The guess defaults to 0.1.
  /// </summary>
  internal class PairedRangeFunction : FunctionBase
  {
    internal PairedRangeFunction(EvalContext context, FormulaEvaluator.NodeKind kind, EvalResult[] arguments, EvalResult parent, bool flag) : base(context, kind, FunctionFlags.ReturnsNumber | FunctionFlags.AcceptsArrays, arguments, parent, flag) {}

    /// <summary>
    /// The amounts are evaluated into target itself and the dates into a new scratch slot. Target
    /// is then passed as both the amount range and the result sink.
    /// </summary>
    internal override void StoreResult(ref EvalContext.EvalArgs args, ReadOptions target) {
      if (this.fqn[0].ᜑ())
        this.fqn[0].EvaluateReference(ref args, target);
      else
        this.fqn[0].StoreResult(ref args, target);
      args.gvu();
      ReadOptions dates = args.ᜍ();
      if (this.fqn[1].ᜑ())
        this.fqn[1].EvaluateReference(ref args, dates);
      else
        this.fqn[1].StoreResult(ref args, dates);
      // When this.ᜎ() is 2, the guess is 0.1; otherwise fqn[2] is read through ᜂ.
      this.WriteResult(ref args, target, dates, this.ᜎ() == 2 ? 0.1 : this.ᜂ(ref args, this.fqn[2]), (IResultSink) target);
      args.gvq();
    }

    internal override void StoreAt(ref EvalContext.EvalArgs args, int index, IResultSink sink) {
      // Reads the operands from consecutive slots index, index + 1 and index + 2. The third slot
      // is read only when this.ᜎ() is not 2.
      this.WriteResult(ref args, args.ᜧ()[index], args.ᜧ()[index + 1], this.ᜎ() == 2 ? 0.1 : this.ᜄ(ref args, args.ᜧ()[index + 2]), sink);
    }

    /// <summary>
    /// Unlike CalculateNumber, this uses fpn() rather than ᜑ() to choose reference evaluation, and
    /// it writes the result into cell before calling args.gvn().
    /// </summary>
    internal override void PushResult(ref EvalContext.EvalArgs args, ref Worksheet2.Cell cell) {
      args.gvu();
      ReadOptions values = args.ᜍ();
      if (this.fqn[0].fpn())
        this.fqn[0].EvaluateReference(ref args, values);
      else
        this.fqn[0].StoreResult(ref args, values);
      args.gvu();
      ReadOptions dates = args.ᜍ();
      if (this.fqn[1].fpn())
        this.fqn[1].EvaluateReference(ref args, dates);
      else
        this.fqn[1].StoreResult(ref args, dates);
      // The 0.1 default is replaced only when this.ᜎ() is exactly 3.
      double guess = 0.1;
      if (this.ᜎ() == 3)
        guess = this.ᜂ(ref args, this.fqn[2]);
      cell.SetNumber(ref args, this.CalculateResult(ref args, values, dates, guess));
      args.gvn();
    }

    internal override double CalculateNumber(ref EvalContext.EvalArgs args) {
      args.gvu();
      ReadOptions values = args.ᜍ();
      if (this.fqn[0].ᜑ())
        this.fqn[0].EvaluateReference(ref args, values);
      else
        this.fqn[0].StoreResult(ref args, values);
      args.gvu();
      ReadOptions dates = args.ᜍ();
      if (this.fqn[1].ᜑ())
        this.fqn[1].EvaluateReference(ref args, dates);
      else
        this.fqn[1].StoreResult(ref args, dates);
      double num = this.CalculateResult(ref args, values, dates, this.ᜎ() == 3 ? this.ᜂ(ref args, this.fqn[2]) : 0.1);
      args.gvn();
      return num;
    }

    private void WriteResult(ref EvalContext.EvalArgs args, ReadOptions values, ReadOptions dates, double guess, IResultSink sink)
    {
      sink.ᜁ(this.CalculateResult(ref args, values, dates, guess));
    }

    /// <summary>
    /// Pairs the k-th amount with the k-th date and pushes each nonzero pair into args.gtn. It then
    /// hands those pairs, the guess and summary bounds to aap.RangeStatistics.ᜀ and returns
    /// args.gtw.
    /// </summary>
    private double CalculateResult(ref EvalContext.EvalArgs args, ReadOptions values, ReadOptions dates, double guess)
    {
      // A guess of -1 or below, such as -1.5, reports Num.
      if (guess <= -1.0)
        args.ᜀ(ValueError.Num);
      // When args.gve() is true, both args.gtw and the result are set to 0.0.
      if (args.gve()) {
        args.gtw = 0.0;
        return 0.0;
      }
      bool date1904 = this.GetFlag();
      int valueRows = 1;
      int valueColumns = 1;
      values.ᜀ(ref valueRows, ref valueColumns);
      int dateRows = 1;
      int dateColumns = 1;
      dates.ᜀ(ref dateRows, ref dateColumns);
      // Only the cell counts must agree, not the shapes. A 2x3 range of amounts with a 3x2 range
      // of dates (6 cells each) is accepted, while 6 amounts with 5 dates reports Num.
      int count = valueRows * valueColumns;
      if (count != dateRows * dateColumns) {
        args.ᜀ(ValueError.Num);
        return 0.0;
      }
      args.gvu();
      ReadOptions cell = args.ᜍ();
      args.gtn.ResetMode();
      // The accumulator's owner, state and value count are saved here and restored after the call.
      // Pairs pushed by this call are therefore dropped when the count is reset to savedCount.
      EvalResult savedOwner = args.gtn.currentOwner;
      Accumulator.EvaluationMode savedState = args.gtn.state;
      // savedCount also marks where this call's pushed pairs begin, and it is passed to
      // RangeStatistics for that reason.
      int savedCount = args.gtn.ValueCount();
      args.gtn.state = Accumulator.EvaluationMode.Accumulating;
      args.gtn.currentOwner = this;
      // Each range has its own row and column cursor and advances row-major within its own width,
      // which keeps the k-th amount matched to the k-th date when the shapes differ.
      int valueRow = 0;
      int dateRow = 0;
      int valueColumn = 0;
      int dateColumn = 0;
      bool hasPositive = false;
      bool hasNegative = false;
      int minDate = int.MaxValue;
      int maxDate = int.MinValue;
      double maxAmount = 0.0;
      for (int index = 0; index < count; ++index) {
        values.VisitCell(ref args, valueRow, valueColumn, (IResultSink) cell);
        // An amount cell for which ᜩ() is true counts as 0.0.
        double amount = cell.ᜩ() ? 0.0 : this.ᜉ(ref args, cell);
        dates.VisitCell(ref args, dateRow, dateColumn, (IResultSink) cell);
        // Here cell holds the date. A pair is skipped only when the date cell reports ᜩ() and the
        // amount is zero; a nonzero amount always has its date checked.
        if (!cell.ᜩ() || amount != 0.0) {
          int date = (int) this.ᜉ(ref args, cell);
          // An invalid date, or args.gve() being true, records Num and stops the loop.
          if (args.gve() || !DateSpan.ᜁ((double) date, date1904)) {
            args.ᜀ(ValueError.Num);
            break;
          }
          // Zero amounts have their dates validated but are neither pushed nor counted toward
          // minDate or maxDate.
          if (amount != 0.0) {
            // maxAmount keeps the largest absolute amount. For amounts 100, -250 and 40 it ends at
            // 250, and both hasPositive and hasNegative become true.
            if (amount > 0.0) {
              if (amount > maxAmount)
                maxAmount = amount;
              hasPositive = true;
            }
            else {
              if (-amount > maxAmount)
                maxAmount = -amount;
              hasNegative = true;
            }
            // Each pair is pushed amount first, then date, starting at index savedCount.
            args.gtn.PushValue(amount);
            args.gtn.PushValue((double) date);
            if (date < minDate)
              minDate = date;
            if (date > maxDate)
              maxDate = date;
          }
        }
        // The cursor wraps at the range width. With 3 columns, (0, 2) advances to (1, 0).
        if ((valueColumn = valueColumn + 1) >= valueColumns) {
          valueColumn = 0;
          ++valueRow;
        }
        if ((dateColumn = dateColumn + 1) >= dateColumns) {
          dateColumn = 0;
          ++dateRow;
        }
      }
      // At least one positive and one negative nonzero amount is required, so an all-positive
      // range reports Num.
      if (!hasPositive || !hasNegative)
        args.ᜀ(ValueError.Num);
      // Receives the guess, the index of the first pushed pair, the date span and the largest
      // absolute amount. The result is read back from args.gtw.
      aap.RangeStatistics.ᜀ(ref args, guess, savedCount, true, minDate, maxDate, maxAmount);
      args.gtn.ValueCount(savedCount);
      args.gtn.state = savedState;
      args.gtn.currentOwner = savedOwner;
      // Releases the scratch cell taken before the loop.
      args.gvq();
      return args.gtw;
    }

    private enum ArgumentSlot
    {
      First,
      Second,
      Third,
      Fourth,
    }
  }

  /// <summary>
  /// Folds each number into args.gtn.runningValue as a greatest common divisor, using floor-based
  /// remainders. args.gtn.count counts numbers and empty cells, and a count of 0 gives Value.
  /// </summary>
  internal class GcdFunction : RangeFunctionBase
  {
    internal GcdFunction(EvalContext context, FormulaEvaluator.NodeKind kind, EvalResult[] arguments, EvalResult parent) : base(context, kind, FunctionFlags.ReturnsNumber | FunctionFlags.AcceptsArrays, arguments, parent) {}

    internal override void Accumulate(ref EvalContext.EvalArgs args, double value)
    {
      // A negative value, or one at or above 9007199254740992, reports Num.
      if (value < 0.0 || value >= 9007199254740992.0)
        args.ᜀ(ValueError.Num);
      // The fractional part is dropped, so 12.9 is treated as 12.
      double current = Math.Floor(value);
      ++args.gtn.count;
      // Values that floor to 0 or less are counted but leave the running value alone, so GCD(0, 6)
      // stays 6.
      if (current <= 0.0)
        return;
      if (args.gtn.runningValue == 0.0) {
        args.gtn.runningValue = current;
      }
      else {
        double previous = args.gtn.runningValue;
        while (true) {
          // Trace for running value 12 and value 18: the remainder is 18 - 1*12 = 6, so current
          // becomes 6 while previous stays 12. Next, 12 - 2*6 = 0 ends the loop, and the smaller
          // of 6 and 12 gives a result of 6.
          double remainder = current > previous ? current - Math.Floor(current / previous) * previous : previous - Math.Floor(previous / current) * current;
          if (remainder != 0.0)
          {
            // Before current is replaced by the remainder, previous keeps the smaller of the two,
            // so the pair keeps shrinking toward the divisor.
            if (previous > current)
              previous = current;
            current = remainder;
          }
          else
            break;
        }
        args.gtn.runningValue = current > previous ? previous : current;
      }
    }

    /// <summary>
    /// An empty cell still counts as seen, which prevents the count-0 Value error without changing
    /// the running value.
    /// </summary>
    internal override void HandleEmpty(ref EvalContext.EvalArgs args) {
      ++args.gtn.count;
    }

    internal override void HandleBoolean(ref EvalContext.EvalArgs args, bool value)
    {
      args.ᜀ(ValueError.Value);
    }

    internal override void StoreResult(ref EvalContext.EvalArgs args, ReadOptions target)
    {
      ((IResultSink) target).ᜁ(CalculateNumber(ref args));
    }

    internal override void StoreAt(ref EvalContext.EvalArgs args, int index, IResultSink sink)
    {
      sink.ᜁ(this.EvaluateArray(ref args, index));
    }

    internal override void PushResult(ref EvalContext.EvalArgs args, ref Worksheet2.Cell cell)
    {
      cell.SetNumber(ref args, this.EvaluateRange(ref args, 0));
    }

    /// <summary>
    /// Both the number and cell outputs evaluate all operands through EvaluateRange.
    /// </summary>
    internal override double CalculateNumber(ref EvalContext.EvalArgs args) {
      return this.EvaluateRange(ref args, 0);
    }

    /// <summary>
    /// Saves the four accumulator fields, starts from a value of 0 and a count of 0 in the
    /// Accumulating state, and evaluates every operand as a reference. args.gtw is set only when
    /// something was counted; otherwise Value is recorded. The saved fields are then restored.
    /// </summary>
    private double EvaluateRange(ref EvalContext.EvalArgs args, int start)
    {
      EvalResult savedOwner = args.gtn.currentOwner;
      Accumulator.EvaluationMode savedState = args.gtn.state;
      double savedValue = args.gtn.runningValue;
      int savedCount = args.gtn.count;
      args.gtn.runningValue = 0.0;
      args.gtn.count = 0;
      args.gtn.state = Accumulator.EvaluationMode.Accumulating;
      args.gtn.currentOwner = this;
      this.EvaluateArguments(ref args, true);
      double result = args.gtn.runningValue;
      if (args.gtn.count > 0)
        args.gtw = args.ᜈ(result);
      else
        args.ᜀ(ValueError.Value);
      args.gtn.runningValue = savedValue;
      args.gtn.count = savedCount;
      args.gtn.state = savedState;
      args.gtn.currentOwner = savedOwner;
      return args.ᜈ(result);
    }

    /// <summary>
    /// Same fold as EvaluateRange, but in the Idle state, reading already-filled slots from index
    /// onward instead of evaluating the operands.
    /// </summary>
    private double EvaluateArray(ref EvalContext.EvalArgs args, int start)
    {
      EvalResult savedOwner = args.gtn.currentOwner;
      Accumulator.EvaluationMode savedState = args.gtn.state;
      double savedValue = args.gtn.runningValue;
      int savedCount = args.gtn.count;
      args.gtn.runningValue = 0.0;
      args.gtn.count = 0;
      args.gtn.state = Accumulator.EvaluationMode.Idle;
      args.gtn.currentOwner = this;
      this.EvaluateSpan(ref args, start, this.ᜎ());
      double result = args.gtn.runningValue;
      if (args.gtn.count > 0)
        args.gtw = args.ᜈ(result);
      else
        args.ᜀ(ValueError.Value);
      args.gtn.runningValue = savedValue;
      args.gtn.count = savedCount;
      args.gtn.state = savedState;
      args.gtn.currentOwner = savedOwner;
      return args.ᜈ(result);
    }
  }

  /// <summary>
  /// Folds numbers into a least common multiple by multiplying the running value by value / gcd.
  /// Trace from 1: the value 4 gives 1*4/1 = 4, then the value 6 finds gcd 2 and gives 4*6/2 = 12.
  /// </summary>
  internal class LcmFunction : RangeFunctionBase
  {
    internal LcmFunction(EvalContext context, FormulaEvaluator.NodeKind kind, EvalResult[] arguments, EvalResult parent) : base(context, kind, FunctionFlags.ReturnsNumber | FunctionFlags.AcceptsArrays, arguments, parent) {}

    internal override void Accumulate(ref EvalContext.EvalArgs args, double value)
    {
      if (value < 0.0)
        args.ᜀ(ValueError.Num);
      double current = Math.Floor(value);
      double original = current;
      ++args.gtn.count;
      // Any value that floors to 0 or less, such as 0 or 0.5, sets the running value to 0. Because
      // the next branch requires a nonzero running value, the result then stays 0, as in LCM(0, 5)
      // = 0.
      if (current <= 0.0)
        args.gtn.runningValue = 0.0;
      else if (args.gtn.runningValue != 0.0)
      {
        double previous = args.gtn.runningValue;
        while (true) {
          double remainder = current > previous ? current - Math.Floor(current / previous) * previous : previous - Math.Floor(previous / current) * current;
          if (remainder != 0.0)
          {
            if (previous > current)
              previous = current;
            current = remainder;
          }
          else
            break;
        }
        double divisor = current > previous ? previous : current;
        // original is the floored value kept before the Euclid loop overwrote current, so the
        // multiplier uses the real operand rather than the remainder.
        args.gtn.runningValue *= original / divisor;
      }
    }

    /// <summary>
    /// Unlike GCD, an empty cell forces the running value to 0.
    /// </summary>
    internal override void HandleEmpty(ref EvalContext.EvalArgs args) {
      ++args.gtn.count;
      args.gtn.runningValue = 0.0;
    }

    internal override void HandleBoolean(ref EvalContext.EvalArgs args, bool value)
    {
      args.ᜀ(ValueError.Value);
    }

    internal override void StoreResult(ref EvalContext.EvalArgs args, ReadOptions target)
    {
      ((IResultSink) target).ᜁ(CalculateNumber(ref args));
    }

    internal override void StoreAt(ref EvalContext.EvalArgs args, int index, IResultSink sink)
    {
      sink.ᜁ(this.EvaluateArray(ref args, index));
    }

    internal override void PushResult(ref EvalContext.EvalArgs args, ref Worksheet2.Cell cell)
    {
      cell.SetNumber(ref args, this.EvaluateRange(ref args, 0));
    }

    internal override double CalculateNumber(ref EvalContext.EvalArgs args) {
      return this.EvaluateRange(ref args, 0);
    }

    private double EvaluateRange(ref EvalContext.EvalArgs args, int start)
    {
      EvalResult savedOwner = args.gtn.currentOwner;
      Accumulator.EvaluationMode savedState = args.gtn.state;
      double savedValue = args.gtn.runningValue;
      int savedCount = args.gtn.count;
      // Starts at 1.0, the identity for the product. A result at or above 9007199254740992, or a
      // count of 0, reports Value.
      args.gtn.runningValue = 1.0;
      args.gtn.count = 0;
      args.gtn.state = Accumulator.EvaluationMode.Accumulating;
      args.gtn.currentOwner = this;
      this.EvaluateArguments(ref args, true);
      double result = args.gtn.runningValue;
      if (args.gtn.count > 0 && result < 9007199254740992.0)
        args.gtw = args.ᜈ(result);
      else
        args.ᜀ(ValueError.Value);
      args.gtn.runningValue = savedValue;
      args.gtn.count = savedCount;
      args.gtn.state = savedState;
      args.gtn.currentOwner = savedOwner;
      return args.ᜈ(result);
    }

    private double EvaluateArray(ref EvalContext.EvalArgs args, int start)
    {
      EvalResult savedOwner = args.gtn.currentOwner;
      Accumulator.EvaluationMode savedState = args.gtn.state;
      double savedValue = args.gtn.runningValue;
      int savedCount = args.gtn.count;
      args.gtn.runningValue = 1.0;
      args.gtn.count = 0;
      // The Idle state makes ProcessItem call args.ᜰ() for kind ᜄ items.
      args.gtn.state = Accumulator.EvaluationMode.Idle;
      args.gtn.currentOwner = this;
      this.EvaluateSpan(ref args, start, this.ᜎ());
      double result = args.gtn.runningValue;
      if (args.gtn.count > 0 && result < 9007199254740992.0)
        args.gtw = args.ᜈ(result);
      else
        args.ᜀ(ValueError.Value);
      args.gtn.runningValue = savedValue;
      args.gtn.count = savedCount;
      args.gtn.state = savedState;
      args.gtn.currentOwner = savedOwner;
      return args.ᜈ(result);
    }
  }

  /// <summary>
  /// Takes the rate from fqn[0], the amounts from fqn[1] and the dates from fqn[2], and discounts
  /// each amount by its day offset from the first date.
  /// </summary>
  internal class XnpvFunction : FunctionBase
  {
    internal XnpvFunction(EvalContext context, FormulaEvaluator.NodeKind kind, EvalResult[] arguments, EvalResult parent, bool flag) : base(context, kind, FunctionFlags.ReturnsNumber | FunctionFlags.AcceptsArrays, arguments, parent, flag) {}

    internal override void StoreResult(ref EvalContext.EvalArgs args, ReadOptions target)
    {
      ((IResultSink) target).ᜁ(CalculateNumber(ref args));
    }

    internal override void StoreAt(ref EvalContext.EvalArgs args, int index, IResultSink sink)
    {
      // The rate comes from slot index. If args.gve() is true afterwards, the sink is left
      // unwritten.
      double num = this.ᜄ(ref args, args.ᜧ()[index]);
      if (args.gve())
        return;
      sink.ᜁ(this.ComputeXnpv(ref args, num, args.ᜧ()[index + 1], args.ᜧ()[index + 2]));
    }

    internal override void PushResult(ref EvalContext.EvalArgs args, ref Worksheet2.Cell cell)
    {
      double rate = this.ᜂ(ref args, this.fqn[0]);
      args.gvu();
      ReadOptions values = args.ᜍ();
      if (this.fqn[1].ᜑ())
        this.fqn[1].EvaluateReference(ref args, values);
      else
        this.fqn[1].StoreResult(ref args, values);
      args.gvu();
      ReadOptions dates = args.ᜍ();
      if (this.fqn[2].ᜑ())
        this.fqn[2].EvaluateReference(ref args, dates);
      else
        this.fqn[2].StoreResult(ref args, dates);
      cell.SetNumber(ref args, this.ComputeXnpv(ref args, rate, values, dates));
      args.gvn();
    }

    internal override double CalculateNumber(ref EvalContext.EvalArgs args) {
      double num1 = this.ᜂ(ref args, this.fqn[0]);
      args.gvu();
      ReadOptions values = args.ᜍ();
      if (this.fqn[1].ᜑ())
        this.fqn[1].EvaluateReference(ref args, values);
      else
        this.fqn[1].StoreResult(ref args, values);
      args.gvu();
      ReadOptions dates = args.ᜍ();
      if (this.fqn[2].ᜑ())
        this.fqn[2].EvaluateReference(ref args, dates);
      else
        this.fqn[2].StoreResult(ref args, dates);
      double num2 = this.ComputeXnpv(ref args, num1, values, dates);
      args.gvn();
      return num2;
    }

    /// <summary>
    /// Walks the amounts and dates in lockstep with separate row-major cursors, as in
    /// PairedRangeFunction, and requires equal cell counts.
    /// </summary>
    private double ComputeXnpv(ref EvalContext.EvalArgs args, double rate, ReadOptions values, ReadOptions dates)
    {
      bool date1904 = this.GetFlag();
      if (args.gve())
        return 0.0;
      int valueRows = 1;
      int valueColumns = 1;
      values.ᜀ(ref valueRows, ref valueColumns);
      int dateRows = 1;
      int dateColumns = 1;
      dates.ᜀ(ref dateRows, ref dateColumns);
      int count = valueRows * valueColumns;
      if (count != dateRows * dateColumns) {
        args.ᜀ(ValueError.Num);
        return 0.0;
      }
      // After args.gvr(), value cells are read into the slot just below args.ᜪ() and date cells
      // into args.ᜍ(). Both are released by args.gvn() at the end.
      args.gvr();
      ReadOptions valueCell = args.ᜧ()[args.ᜪ() - 1];
      ReadOptions dateCell = args.ᜍ();
      int valueRow = 0;
      int dateRow = 0;
      int valueColumn = 0;
      int dateColumn = 0;
      // Turns the rate into the base 1 + rate, so a rate of 0.08 becomes 1.08.
      ++rate;
      int firstDate = 0;
      double total = 0.0;
      for (int index = 0; index < count; ++index) {
        values.VisitCell(ref args, valueRow, valueColumn, (IResultSink) valueCell);
        dates.VisitCell(ref args, dateRow, dateColumn, (IResultSink) dateCell);
        double amount = this.ᜉ(ref args, valueCell);
        int date = (int) this.ᜉ(ref args, dateCell);
        // An invalid date or args.gve() being true records Num and stops the walk.
        if (!DateSpan.ᜁ((double) date, date1904) || args.gve()) {
          args.ᜀ(ValueError.Num);
          break;
        }
        // The first cell sets the anchor date and adds its amount undiscounted. Any later date
        // before the anchor reports Num.
        if (index == 0) {
          firstDate = date;
          total = amount;
        }
        else {
          if (date < firstDate) {
            args.ᜀ(ValueError.Num);
            break;
          }
          // The exponent is the day offset over 365. A cash flow 73 days after the first date uses
          // 0.2.
          total += amount / Statistics.ᜁ(rate, (double) (date - firstDate) / 365.0);
        }
        if ((valueColumn = valueColumn + 1) >= valueColumns) {
          valueColumn = 0;
          ++valueRow;
        }
        if ((dateColumn = dateColumn + 1) >= dateColumns) {
          dateColumn = 0;
          ++dateRow;
        }
      }
      args.gvn();
      return args.ᜈ(total);
    }
  }

  /// <summary>
  /// Sums coefficient * Statistics.ᜁ(x, exponent) over the numeric coefficient cells in row-major
  /// order. The exponent starts at the power operand and grows by step after each numeric cell.
  /// </summary>
  internal class SeriesSumFunction : ValueWriter
  {
    internal SeriesSumFunction(EvalContext context, FormulaEvaluator.NodeKind kind, EvalResult[] arguments, EvalResult parent) : base(context, kind, FunctionFlags.ReturnsNumber | FunctionFlags.AcceptsArrays, arguments, parent) {}

    internal override void StoreResult(ref EvalContext.EvalArgs args, ReadOptions target)
    {
      ((IResultSink) target).ᜁ(CalculateNumber(ref args));
    }

    internal override void StoreAt(ref EvalContext.EvalArgs args, int index, IResultSink sink)
    {
      // x, power and step come from slots index through index + 2, and the coefficients from slot
      // index + 3.
      sink.ᜁ(this.ComputePolynomialSum(ref args, this.ᜄ(ref args, args.ᜧ()[index]), this.ᜄ(ref args, args.ᜧ()[index + 1]), this.ᜄ(ref args, args.ᜧ()[index + 2]), args.ᜧ()[index + 3]));
    }

    internal override void PushResult(ref EvalContext.EvalArgs args, ref Worksheet2.Cell cell)
    {
      args.gvu();
      ReadOptions coefficients = args.ᜍ();
      if (this.fqn[3].fpn())
        this.fqn[3].EvaluateReference(ref args, coefficients);
      else
        this.fqn[3].StoreResult(ref args, coefficients);
      cell.SetNumber(ref args, this.ComputePolynomialSum(ref args, this.ᜂ(ref args, this.fqn[0]), this.ᜂ(ref args, this.fqn[1]), this.ᜂ(ref args, this.fqn[2]), coefficients));
      args.gvq();
    }

    internal override double CalculateNumber(ref EvalContext.EvalArgs args) {
      args.gvu();
      ReadOptions coefficients = args.ᜍ();
      if (this.fqn[3].fpn())
        this.fqn[3].EvaluateReference(ref args, coefficients);
      else
        this.fqn[3].StoreResult(ref args, coefficients);
      double num = this.ComputePolynomialSum(ref args, this.ᜂ(ref args, this.fqn[0]), this.ᜂ(ref args, this.fqn[1]), this.ᜂ(ref args, this.fqn[2]), coefficients);
      args.gvq();
      return num;
    }

    private double ComputePolynomialSum(ref EvalContext.EvalArgs args, double x, double power, double step, ReadOptions coefficients)
    {
      // An x of 0 reports Num at once, before args.gve() is checked.
      if (x == 0.0) {
        args.ᜀ(ValueError.Num);
        return 0.0;
      }
      double num = 0.0;
      if (!args.gve()) {
        int rows = 1;
        int columns = 1;
        coefficients.ᜀ(ref rows, ref columns);
        args.gvu();
        ReadOptions cell = args.ᜍ();
        double exponent = power;
        // A break in the inner loop ends only the current row; the outer loop continues while
        // args.gve() is false.
        for (int index1 = 0; index1 < rows && !args.gve(); ++index1) {
          for (int index2 = 0; index2 < columns; ++index2) {
            coefficients.VisitCell(ref args, index1, index2, (IResultSink) cell);
            // A negative x with a non-integer exponent reports Num and resets the sum to 0. For
            // example, x = -2 with exponent 0.5 gives IEEERemainder 0.5, which is nonzero, so it
            // is rejected.
            if (x < 0.0 && Math.IEEERemainder(exponent, 1.0) != 0.0) {
              num = 0.0;
              args.ᜀ(ValueError.Num);
              break;
            }
            else if (cell.ftn() == MatchKind.ᜁ) {
              num += cell.ᜐ(ref args) * Statistics.ᜁ(x, exponent);
              exponent += step;
            }
            else if (!cell.ᜩ()) {
              args.ᜀ(ValueError.Value);
              break;
            }
          }
        }
        args.gvq();
      }
      return args.ᜈ(num);
    }
  }

  internal partial class NetWorkdaysFunction : FlaggedFunctionBase
  {
    /// <summary>
    /// Filters date serials against bounds kept in the accumulator and the result of DateSpan's
    /// gnp(). When no third operand is given, the holiday range is passed as an empty target or
    /// null.
    /// </summary>
    internal NetWorkdaysFunction(EvalContext context, FormulaEvaluator.NodeKind kind, EvalResult[] arguments, EvalResult parent, bool flag) : base(context, kind, FunctionFlags.ReturnsNumber | FunctionFlags.AcceptsArrays, arguments, parent, flag) {}

    internal override void Accumulate(ref EvalContext.EvalArgs args, double value)
    {
      // The cast truncates, so 45000.7 is tested as 45000, but the untruncated value is what gets
      // pushed.
      int date = (int) value;
      // The value is kept only when args.gve() is false and the date lies within args.gtn.count
      // through args.gtn.scanIndex inclusive.
      if (args.gve() || date < args.gtn.count || date > args.gtn.scanIndex)
        return;
      DateSpan day = new DateSpan();
      day.ᜃ((double) date, this.IsFlagged());
      int weekday = day.gnp();
      // Only gnp() results from 2 through 6 are pushed; 1, 7 and anything outside that range are
      // dropped.
      if (weekday < 2 || weekday > 6)
        return;
      args.gtn.PushValue(value);
    }

    /// <summary>
    /// Unlike GCD and LCM, an empty cell reports Value here.
    /// </summary>
    internal override void HandleEmpty(ref EvalContext.EvalArgs args)
    {
      args.ᜀ(ValueError.Value);
    }

    internal override void HandleBoolean(ref EvalContext.EvalArgs args, bool value)
    {
      args.ᜀ(ValueError.Value);
    }

    internal override void StoreResult(ref EvalContext.EvalArgs args, ReadOptions target)
    {
      // When this.ᜎ() is 2, target.fts() is called instead of evaluating a third operand. In
      // either case target then serves as both the holiday range and the result sink.
      if (this.ᜎ() == 2)
        target.fts();
      else if (this.fqn[2].fpn())
        this.fqn[2].EvaluateReference(ref args, target);
      else
        this.fqn[2].StoreResult(ref args, target);
      this.WriteResult(ref args, this.ᜂ(ref args, this.fqn[0]), this.ᜂ(ref args, this.fqn[1]), target, (IResultSink) target);
    }

    internal override void StoreAt(ref EvalContext.EvalArgs args, int index, IResultSink sink)
    {
      // The third slot is read only when this.ᜎ() is not 2; otherwise null is passed for the
      // holiday range.
      this.WriteResult(ref args, this.ᜄ(ref args, args.ᜧ()[index]), this.ᜄ(ref args, args.ᜧ()[index + 1]), this.ᜎ() == 2 ? (ReadOptions) null : args.ᜧ()[index + 2], sink);
    }

    /// <summary>
    /// Writes the number from ComputeNetWorkdays into sink, so StoreResult and StoreAt share one
    /// path.
    /// </summary>
    private void WriteResult(ref EvalContext.EvalArgs args, double startDate, double endDate, ReadOptions holidays, IResultSink sink)
    {
      sink.ᜁ(this.ComputeNetWorkdays(ref args, startDate, endDate, holidays));
    }
  }
}
