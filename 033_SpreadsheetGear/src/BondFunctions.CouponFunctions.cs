/*
 * Implements spreadsheet bond and loan functions that take date serials, a rate, a coupon
 * frequency and a day-count basis, and return an accrued interest amount, a cumulative interest or
 * principal figure, a coupon day count or fraction, a coupon date serial or a coupon count. Each
 * public function class exposes EvaluateInto, EvaluateElement, EvaluateToValue and EvaluateScalar,
 * and all four feed the same compute method. EvaluateElement reads its inputs from the context's
 * operand array starting at a given index, while the other two evaluate the argument nodes
 * directly. Every compute method returns 0 at once if the context already holds an error. It then
 * validates its inputs, setting #NUM and returning 0 on any failure, and passes its result through
 * context.ValidateNumber. Date serials become DateValue structs with Flag() as the 1904
 * date-system switch, and CumPrincFunction reuses CumIpmtFunction's static cumulative helper.
 */
using System;
using SpreadsheetGear;

internal partial class BondFunctions {
  internal partial class AccrIntFunction : SimpleFunctionBase {
    /// <summary>
    /// Accumulates period fractions into total and returns par * (rate / frequency) * total. When
    /// calcMethod is false, total first gets a negative offset from the month span between issue
    /// and first interest. A first loop then walks quasi-periods from issue toward first interest,
    /// and a second loop walks regular periods from first interest until it passes settlement; both
    /// loops advance issueDate, so their order matters.
    /// </summary>
    private double ComputeOddPeriodAmount(ref FormulaCompiler.CalcContext context, int issue, int firstInterest,
      int settlement, double rate, double par, int frequency, int basis, bool calcMethod) {

      // An error left by an earlier argument evaluation is kept; this returns 0 without validating
      // anything.
      if (context.HasError())
        return 0;

      bool use1904;
      // The same flag drives every SetSerial, StepBackward, StepForward, YearFraction and
      // TrySetDate call below.
      use1904 = this.Flag();

      // Frequency must be 1, 2 or 4, basis 0 to 4, issue strictly before settlement, and rate and
      // par strictly positive; zero serials are rejected explicitly alongside the IsValidSerial
      // checks.
      if (!DateUtils.IsValidSerial(issue, use1904) || !DateUtils.IsValidSerial(firstInterest, use1904)
        || !DateUtils.IsValidSerial(settlement, use1904)
        || issue == 0 || firstInterest == 0 || settlement == 0 || issue >= settlement
        || rate <= 0 || par <= 0 || frequency < 1 || frequency > 4 || frequency == 3
        || basis < 0 || basis > 4) {
        context.SetError(ValueError.Num);
        return 0;
      }

      // The integer basis is cast straight onto the enum, which is why the 0 to 4 range is checked
      // first.
      DateValue.DayCountBasis dayBasis = (DateValue.DayCountBasis)basis;
      DateValue issueDate = default(DateValue);
      DateValue settlementDate = default(DateValue);
      DateValue firstInterestDate = default(DateValue);
      issueDate.SetSerial(issue, use1904);
      settlementDate.SetSerial(settlement, use1904);
      firstInterestDate.SetSerial(firstInterest, use1904);

      double total = 0;
      DateValue nextDate;
      double accrued, periodLength;
      int monthStep;

      // Only when calcMethod is false: count whole months from issue to first interest, then seed
      // total with minus (periods - 1).
      if (!calcMethod) {
        int months = firstInterestDate.Month() - issueDate.Month();
        int years = firstInterestDate.Year() - issueDate.Year();
        // A first-interest month earlier in the year borrows a year; e.g. issue 2020-11-15 and
        // first interest 2021-05-15 give months -6 and years 1, then 6 and 0, so 6 months in
        // total.
        if (months < 0) {
          months += 12;
          years--;
        }
        months += years * 12;

        // For semiannual dates where both fall on day 29 to 31 of February or August, the month
        // count may drop by one. startYear to endYear covers the years of Februaries lying
        // strictly after issue and strictly before first interest; e.g. issue 2019-08-30 and first
        // interest 2020-08-30 give 2020 to 2020.
        if (frequency == 2 && (issueDate.Month() == 8 || issueDate.Month() == 2)
          && (firstInterestDate.Month() == 8 || firstInterestDate.Month() == 2)
          && issueDate.DayOfMonth() > 28 && firstInterestDate.DayOfMonth() > 28) {
          int startYear = issueDate.Year() + 1;
          int endYear = firstInterestDate.Year() - (firstInterestDate.Month() == 8 ? 0 : 1);
          bool singleLeapYear = startYear == endYear && DateValue.IsLeapYear(startYear);
          if (endYear - startYear >= 0) {
            // With exactly one such February in a leap year, only a 30th-to-30th pair loses a
            // month; the example above goes from 12 to 11 months.
            if (singleLeapYear) {
              if (issueDate.DayOfMonth() == 30 && firstInterestDate.DayOfMonth() == 30)
                months--;
            } else if (firstInterestDate.DayOfMonth() == 29 && firstInterestDate.Month() != 2 && issueDate.DayOfMonth() == 29
              || (firstInterestDate.DayOfMonth() == 29 && firstInterestDate.Month() != 2 || firstInterestDate.DayOfMonth() == 30)
              && (issueDate.DayOfMonth() == 29 || issueDate.DayOfMonth() == 30)) {
              // Otherwise a month is dropped when issue is the 29th or 30th and first interest is
              // a non-February 29th or any 30th; a 31st on either side never triggers it.
              months--;
            }
          }
        }

        // The same adjustment for quarterly dates on day 29 to 31 in February, May, August or
        // November (month % 3 == 2); here endYear excludes the first-interest year only when first
        // interest is in February.
        if (frequency == 4 && issueDate.DayOfMonth() > 28 && firstInterestDate.DayOfMonth() > 28
          && issueDate.Month() % 3 == 2 && firstInterestDate.Month() % 3 == 2) {
          int startYear = issueDate.Year() + 1;
          int endYear = firstInterestDate.Year() - (firstInterestDate.Month() == 2 ? 1 : 0);
          bool singleLeapYear = startYear == endYear && DateValue.IsLeapYear(startYear);
          if (endYear - startYear >= 0) {
            if (singleLeapYear) {
              // A lone leap-year February drops a month only for a 30th-to-30th pair whose
              // first-interest month is not November.
              if (issueDate.DayOfMonth() == 30 && firstInterestDate.Month() != 11 && firstInterestDate.DayOfMonth() == 30)
                months--;
            } else if (firstInterestDate.DayOfMonth() == 29 && firstInterestDate.Month() != 2 && issueDate.DayOfMonth() == 29
              || (firstInterestDate.DayOfMonth() == 29 && firstInterestDate.Month() != 2
              || firstInterestDate.DayOfMonth() == 30 && firstInterestDate.Month() != 11)
              && (issueDate.DayOfMonth() == 29 || issueDate.DayOfMonth() == 30)) {
              // Otherwise the month is dropped when issue is the 29th or 30th and first interest
              // is a non-February 29th or a non-November 30th.
              months--;
            }
          }
        }

        // A smaller first-interest day drops one more month unless first interest is its month's
        // last day; issue Jan 20 to Jul 15 counts 6 then 5, while issue Jan 31 to Jun 30 keeps 5.
        if (firstInterestDate.DayOfMonth() < issueDate.DayOfMonth()
          && firstInterestDate.DayOfMonth() != firstInterestDate.MonthLength())
          months--;

        // Integer division truncates: 18 months at frequency 2 gives 3 periods and total starts at
        // -2, while 5 months at frequency 4 gives 20 / 12 = 1 and leaves total at 0.
        int periods = months * frequency / 12;
        if (periods > 1)
          total -= periods - 1;
      }

      // These three are shared by both loops and reset here because the first loop may not run at
      // all.
      nextDate = default(DateValue);
      accrued = 0;
      periodLength = 0;
      // Runs only while issue precedes first interest; periodStart begins at the date StepBackward
      // produces from issue, first interest and frequency.
      if (issueDate.SerialNumber() < firstInterestDate.SerialNumber()) {
        DateValue periodStart = default(DateValue);
        periodStart.StepBackward(issueDate, firstInterestDate, frequency, use1904);
        while (periodStart.SerialNumber() < firstInterestDate.SerialNumber()) {
          accrued = 0;
          // Each pass measures its denominator from periodStart to first interest, with the final
          // flag false.
          periodLength = periodStart.YearFraction(firstInterestDate, frequency, dayBasis, use1904, false);
          // nextDate is derived from the current issueDate every pass, so moving issueDate at the
          // bottom of the loop is what advances the walk.
          nextDate.StepForward(issueDate, firstInterestDate, frequency, use1904);
          if (context.HasError())
            return 0;

          // On the pass starting at issue, if nextDate is on or before settlement the whole span
          // counts. For the three actual-day bases, when nextDate equals settlement or calcMethod
          // is false, it uses the flag-true year fraction from issue to first interest; otherwise
          // it uses periodLength, adding exactly 1. When nextDate is past settlement, only
          // issue-to-settlement days count.
          if (periodStart.SerialNumber() == issueDate.SerialNumber()) {
            if (nextDate.SerialNumber() <= settlementDate.SerialNumber()) {
              if ((dayBasis == DateValue.DayCountBasis.ActualActual || dayBasis == DateValue.DayCountBasis.Actual360
                || dayBasis == DateValue.DayCountBasis.Actual365)
                && (nextDate.SerialNumber() == settlementDate.SerialNumber() || !calcMethod))
                accrued = DateValue.YearFraction(issueDate, firstInterestDate, frequency, dayBasis, use1904, true);
              else
                accrued = periodLength;
            } else
              accrued = issueDate.DaysBetween(settlementDate, dayBasis);
          } else if (nextDate.SerialNumber() <= settlementDate.SerialNumber())
            accrued = issueDate.DaysBetween(nextDate, dayBasis);
          else
            accrued = issueDate.DaysBetween(settlementDate, dayBasis);

          // Each pass adds the ratio; e.g. 45 accrued against a periodLength of 180 adds 0.25.
          total += accrued / periodLength;
          periodStart = nextDate;
          issueDate = nextDate;
          // Once issueDate reaches settlement the walk stops; if it has passed settlement, the
          // regular-period loop below does not run.
          if (issueDate.SerialNumber() >= settlementDate.SerialNumber())
            break;
        }
      }

      // monthStep is 12, 6 or 3 for frequency 1, 2 or 4. Stepping starts from first interest while
      // issueDate keeps its value from the first loop, so the first regular period runs from that
      // issueDate to first interest plus one step.
      monthStep = 12 / frequency;
      nextDate = firstInterestDate;
      for (; issueDate.SerialNumber() <= settlementDate.SerialNumber(); issueDate = nextDate) {
        int nextMonth = nextDate.Month() + monthStep;
        // nextMonth is at most 24, so a single year carry is enough; a year past 9999 is #NUM.
        int nextYear = nextDate.Year() + (nextMonth > 12 ? 1 : 0);
        if (nextYear > 9999) {
          context.SetError(ValueError.Num);
          return 0;
        }
        if (nextMonth > 12)
          nextMonth -= 12;

        // A month-end date stays at month end, while any other day is clamped to the new month's
        // length. Because each step starts from the previous result, a clamp onto a month end
        // sticks: Aug 30 becomes Feb 28 in a non-leap year, then Aug 31.
        int nextDay = nextDate.DayOfMonth();
        if (nextDate.DayOfMonth() == nextDate.MonthLength())
          nextDay = DateValue.DaysInMonth2(nextMonth, nextYear);
        else if (nextDay > DateValue.DaysInMonth2(nextMonth, nextYear))
          nextDay = DateValue.DaysInMonth2(nextMonth, nextYear);

        nextDate.TrySetDate(nextYear, nextMonth, nextDay, use1904);
        accrued = 0;
        // A period ending on or before settlement adds exactly 1. The period containing settlement
        // adds issue-to-settlement days over periodLength, after which issueDate passes settlement
        // and the loop ends.
        periodLength = issueDate.YearFraction(nextDate, frequency, dayBasis, use1904, false);
        if (nextDate.SerialNumber() <= settlementDate.SerialNumber())
          accrued = periodLength;
        else
          accrued = issueDate.DaysBetween(settlementDate, dayBasis);
        total += accrued / periodLength;
      }

      // e.g. par 1000, rate 0.08, frequency 2 and total 1.5 give 1000 * 0.04 * 1.5 = 60.
      return context.ValidateNumber(par * (rate / frequency) * total);
    }
  }

  /// <summary>
  /// Computes rate * par * year fraction from issue to settlement, with par defaulting to 1000 and
  /// basis to 0; there is no frequency or first-interest date.
  /// </summary>
  internal class AccrIntMFunction : SimpleFunctionBase {
    internal AccrIntMFunction(FormulaCompiler compiler, CalcKind.NodeKind kind, Argument[] arguments, Argument owner,
      bool flag)
      : base(compiler, kind, FunctionFlags.Bit7 | FunctionFlags.Bit14, arguments, owner, flag) { }

    /// <summary>
    /// Shares ComputeInterestAmount with the other entry points; result is cast to CellValue2, so
    /// it must be one.
    /// </summary>
    internal override void EvaluateInto(ref FormulaCompiler.CalcContext context, IOperand result) {
      ((CellValue2)result).StoreNumber(EvaluateScalar(ref context));
    }

    internal override void EvaluateElement(ref FormulaCompiler.CalcContext context, int index, CellValue2 result) {
      double par;
      // Operands from index are issue, settlement, rate, par and basis. A missing par operand
      // becomes 1000, and basis is read only when the node has five children.
      par = (context.GetOperands()[index + 3].IsMissing())
        ? 1000 : this.ReadNumber(ref context, context.GetOperands()[index + 3]);
      result.StoreNumber(this.ComputeInterestAmount(ref context, this.EvaluateNodeToInt(ref context, context.GetOperands()[index]),
        this.EvaluateNodeToInt(ref context, context.GetOperands()[index + 1]),
        this.ReadNumber(ref context, context.GetOperands()[index + 2]), par,
        (this.GetChildCount() == 5)
        ? this.EvaluateNodeToInt(ref context, context.GetOperands()[index + 4]) : 0));
    }

    internal override void EvaluateToValue(ref FormulaCompiler.CalcContext context, ref Worksheet.IValueSource target) {
      // Par comes from the fourth argument, with EvaluateToDoubleWithDefault supplying 1000 for
      // it, or is 1000 outright when there are only three children.
      target.SetNumber(ref context, this.ComputeInterestAmount(ref context, this.EvaluateToInt(ref context, arguments[0]), this.EvaluateToInt(ref context, arguments[1]),
        this.EvaluateToDouble(ref context, arguments[2]), (this.GetChildCount() > 3)
        ? this.EvaluateToDoubleWithDefault(ref context, arguments[3], 1000) : 1000,
        (this.GetChildCount() == 5)
        ? this.EvaluateToInt(ref context, arguments[4]) : 0));
    }

    internal override double EvaluateScalar(ref FormulaCompiler.CalcContext context) {
      return this.ComputeInterestAmount(ref context, this.EvaluateToInt(ref context, arguments[0]), this.EvaluateToInt(ref context, arguments[1]),
        this.EvaluateToDouble(ref context, arguments[2]), (this.GetChildCount() > 3)
        ? this.EvaluateToDoubleWithDefault(ref context, arguments[3], 1000) : 1000,
        (this.GetChildCount() == 5)
        ? this.EvaluateToInt(ref context, arguments[4]) : 0);
    }

    /// <summary>
    /// e.g. rate 0.05, par 1000 and a year fraction of 0.5 give 25.
    /// </summary>
    private double ComputeInterestAmount(ref FormulaCompiler.CalcContext context, int issue, int settlement, double rate,
      double par, int basis) {

      if (context.HasError())
        return 0;

      bool use1904;
      use1904 = this.Flag();

      int issueDate, settlementDate;

      issueDate = issue;
      settlementDate = settlement;

      // Serials must be valid, nonzero and strictly ordered, rate and par positive, and basis 0 to
      // 4.
      if (!DateUtils.IsValidSerial(issue, use1904) || !DateUtils.IsValidSerial(settlement, use1904)
        || issueDate == 0 || settlementDate == 0 || issueDate >= settlementDate || rate <= 0 || par <= 0
        || basis < 0 || basis > 4) {
        context.SetError(ValueError.Num);
        return 0;
      }

      // The year fraction comes from DayCountContext.ComputeYearFrac using the raw int serials and
      // basis, not DateValue structs.
      return context.ValidateNumber(rate * par * DayCountContext.ComputeYearFrac(ref context, issueDate, settlementDate, basis, use1904));
    }
  }

  /// <summary>
  /// Cumulative interest over a range of periods; every entry point passes true to the shared
  /// helper, and CumPrincFunction passes false to get principal instead.
  /// </summary>
  internal class CumIpmtFunction : ComplexOperation {
    internal CumIpmtFunction(FormulaCompiler compiler, CalcKind.NodeKind kind, Argument[] arguments, Argument owner)
      : base(compiler, kind, FunctionFlags.Bit7 | FunctionFlags.Bit14, arguments, owner) { }

    internal override void EvaluateInto(ref FormulaCompiler.CalcContext context, IOperand result) {
      ((CellValue2)result).StoreNumber(EvaluateScalar(ref context));
    }

    internal override void EvaluateElement(ref FormulaCompiler.CalcContext context, int index, CellValue2 result) {
      // Six operands from index, in order: rate, periods, present value, start period, end period
      // and type.
      result.StoreNumber(ComputeCumulativePayment(ref context, this.ReadNumber(ref context, context.GetOperands()[index]),
        this.ReadNumber(ref context, context.GetOperands()[index + 1]),
        this.ReadNumber(ref context, context.GetOperands()[index + 2]),
        this.ReadNumber(ref context, context.GetOperands()[index + 3]),
        this.ReadNumber(ref context, context.GetOperands()[index + 4]),
        this.ReadNumber(ref context, context.GetOperands()[index + 5]), true));
    }

    internal override void EvaluateToValue(ref FormulaCompiler.CalcContext context, ref Worksheet.IValueSource target) {
      target.SetNumber(ref context, ComputeCumulativePayment(ref context, this.EvaluateToDouble(ref context, arguments[0]),
        this.EvaluateToDouble(ref context, arguments[1]),
        this.EvaluateToDouble(ref context, arguments[2]),
        this.EvaluateToDouble(ref context, arguments[3]),
        this.EvaluateToDouble(ref context, arguments[4]),
        this.EvaluateToDouble(ref context, arguments[5]), true));
    }

    internal override double EvaluateScalar(ref FormulaCompiler.CalcContext context) {
      return ComputeCumulativePayment(ref context, this.EvaluateToDouble(ref context, arguments[0]),
        this.EvaluateToDouble(ref context, arguments[1]),
        this.EvaluateToDouble(ref context, arguments[2]),
        this.EvaluateToDouble(ref context, arguments[3]),
        this.EvaluateToDouble(ref context, arguments[4]),
        this.EvaluateToDouble(ref context, arguments[5]), true);
    }

    /// <summary>
    /// Uses the periodic payment from PaymentFunction.ComputePayment with zero future value.
    /// Principal is the drop between the ComputeDistribution values before the range and at its
    /// last period, and interest is payment times the period count minus that principal.
    /// </summary>
    internal static double ComputeCumulativePayment(ref FormulaCompiler.CalcContext context, double rate, double periods,
      double presentValue, double startPeriod, double endPeriod, double type, bool interest) {

      if (context.HasError())
        return 0;

      // Requires positive rate and present value, 1 <= startPeriod <= endPeriod <= periods, type
      // exactly 0 or 1, and endPeriod no greater than 2147483646, one less than Int32.MaxValue.
      if (rate <= 0 || periods < endPeriod || presentValue <= 0 || startPeriod < 1 || endPeriod < startPeriod
        || (type != 0 && type != 1) || endPeriod > 2147483646d) {
        context.SetError(ValueError.Num);
        return 0;
      }

      // An error from the payment computation stops here before it reaches the balance calls.
      double payment = PaymentFunction.ComputePayment(ref context, rate, periods, presentValue, 0, type);
      if (context.HasError())
        return 0;

      double growth = 1 + rate;
      // Fractional bounds shrink inward: 1.5 and 3.7 cover periods 2 and 3, while 2.2 and 2.8 give
      // first 3 and last 2, so the period count below is zero.
      double first = Math.Ceiling(startPeriod);
      double last = Math.Floor(endPeriod);

      double startBalance = 0;
      // Starting at period 1 uses -presentValue directly. Otherwise it takes the value after first
      // - 1 periods, divided by 1 + rate when type is 1.
      if (first == 1)
        startBalance = -presentValue;
      else {
        if (type == 0)
          startBalance = ParameterizedDistribution.ComputeDistribution(ref context, rate, first - 1, payment, presentValue, type);
        else
          startBalance = ParameterizedDistribution.ComputeDistribution(ref context, rate, first - 1, payment, presentValue, type)/growth;
      }

      double endBalance = ParameterizedDistribution.ComputeDistribution(ref context, rate, last, payment, presentValue, type);
      // The same division by growth for type 1 keeps the ending value consistent with the starting
      // one.
      if (type != 0)
        endBalance = endBalance / growth;

      double principal = startBalance - endBalance;
      // e.g. 3 periods at payment -100 with principal -250 give -300 - (-250) = -50.
      double interestPaid = (last - first + 1) * payment - principal;

      double amount = interest ? interestPaid : principal;
      return context.ValidateNumber(amount);
    }
  }

  internal class CumPrincFunction : ComplexOperation {
    internal CumPrincFunction(FormulaCompiler compiler, CalcKind.NodeKind kind, Argument[] arguments, Argument owner)
      : base(compiler, kind, FunctionFlags.Bit7 | FunctionFlags.Bit14, arguments, owner) { }

    internal override void EvaluateInto(ref FormulaCompiler.CalcContext context, IOperand result) {
      ((CellValue2)result).StoreNumber(EvaluateScalar(ref context));
    }

    internal override void EvaluateElement(ref FormulaCompiler.CalcContext context, int index, CellValue2 result) {
      result.StoreNumber(CumIpmtFunction.ComputeCumulativePayment(ref context, this.ReadNumber(ref context, context.GetOperands()[index]),
        this.ReadNumber(ref context, context.GetOperands()[index + 1]),
        this.ReadNumber(ref context, context.GetOperands()[index + 2]),
        this.ReadNumber(ref context, context.GetOperands()[index + 3]),
        this.ReadNumber(ref context, context.GetOperands()[index + 4]),
        this.ReadNumber(ref context, context.GetOperands()[index + 5]), false));
    }

    internal override void EvaluateToValue(ref FormulaCompiler.CalcContext context, ref Worksheet.IValueSource target) {
      target.SetNumber(ref context, CumIpmtFunction.ComputeCumulativePayment(ref context, this.EvaluateToDouble(ref context, arguments[0]), this.EvaluateToDouble(ref context, arguments[1]),
        this.EvaluateToDouble(ref context, arguments[2]), this.EvaluateToDouble(ref context, arguments[3]),
        this.EvaluateToDouble(ref context, arguments[4]), this.EvaluateToDouble(ref context, arguments[5]), false));
    }

    internal override double EvaluateScalar(ref FormulaCompiler.CalcContext context) {
      return CumIpmtFunction.ComputeCumulativePayment(ref context, this.EvaluateToDouble(ref context, arguments[0]), this.EvaluateToDouble(ref context, arguments[1]),
        this.EvaluateToDouble(ref context, arguments[2]), this.EvaluateToDouble(ref context, arguments[3]),
        this.EvaluateToDouble(ref context, arguments[4]), this.EvaluateToDouble(ref context, arguments[5]), false);
    }
  }

  /// <summary>
  /// Returns the integer day count DateValue.DaysBetween gives for settlement, maturity, frequency
  /// and basis; basis defaults to 0 with only three arguments.
  /// </summary>
  internal class CoupDaysBsFunction : SimpleFunctionBase {
    internal CoupDaysBsFunction(FormulaCompiler compiler, CalcKind.NodeKind kind, Argument[] arguments, Argument owner,
      bool flag)
      : base(compiler, kind, FunctionFlags.Bit7 | FunctionFlags.Bit14, arguments, owner, flag) { }

    internal override void EvaluateInto(ref FormulaCompiler.CalcContext context, IOperand result) {
      ((CellValue2)result).StoreNumber(EvaluateScalar(ref context));
    }

    internal override void EvaluateElement(ref FormulaCompiler.CalcContext context, int index, CellValue2 result) {
      // Operands from index are settlement, maturity and frequency, then basis only when there are
      // four children; Flag() goes in as the 1904 switch.
      result.StoreNumber(ComputeDaysBetween(ref context, this.EvaluateNodeToInt(ref context, context.GetOperands()[index]),
        this.EvaluateNodeToInt(ref context, context.GetOperands()[index + 1]),
        this.EvaluateNodeToInt(ref context, context.GetOperands()[index + 2]),
        (this.GetChildCount() == 4)
        ? this.EvaluateNodeToInt(ref context, context.GetOperands()[index + 3]) : 0,
        this.Flag()));
    }

    internal override void EvaluateToValue(ref FormulaCompiler.CalcContext context, ref Worksheet.IValueSource target) {
      target.SetNumber(ref context, ComputeDaysBetween(ref context, this.EvaluateToInt(ref context, arguments[0]), this.EvaluateToInt(ref context, arguments[1]),
        this.EvaluateToInt(ref context, arguments[2]),
        (this.GetChildCount() == 4)
        ? this.EvaluateToInt(ref context, arguments[3]) : 0, this.Flag()));
    }

    internal override double EvaluateScalar(ref FormulaCompiler.CalcContext context) {
      return ComputeDaysBetween(ref context, this.EvaluateToInt(ref context, arguments[0]), this.EvaluateToInt(ref context, arguments[1]),
        this.EvaluateToInt(ref context, arguments[2]),
        (this.GetChildCount() == 4)
        ? this.EvaluateToInt(ref context, arguments[3]) : 0, this.Flag());
    }

    /// <summary>
    /// These are the same checks the other coupon helpers below use: valid serials, settlement
    /// strictly before maturity, frequency 1, 2 or 4, and basis 0 to 4.
    /// </summary>
    internal static double ComputeDaysBetween(ref FormulaCompiler.CalcContext context, int settlement,
      int maturity, int frequency, int basis, bool use1904) {
      if (context.HasError())
        return 0;

      if (!DateUtils.IsValidSerial(settlement, use1904) || !DateUtils.IsValidSerial(maturity, use1904)
        || settlement >= maturity || frequency < 1 || frequency > 4 || frequency == 3
        || basis < 0 || basis > 4) {
        context.SetError(ValueError.Num);
        return 0;
      }

      DateValue settlementDate = default(DateValue);
      DateValue maturityDate = default(DateValue);

      settlementDate.SetSerial(settlement, use1904);
      maturityDate.SetSerial(maturity, use1904);

      DateValue.DayCountBasis dayBasis;
      dayBasis = (DateValue.DayCountBasis)basis;
      int days = DateValue.DaysBetween(settlementDate, maturityDate, frequency, dayBasis, use1904);
      // A negative count is reported as #NUM rather than returned.
      if (days < 0) {
        context.SetError(ValueError.Num);
        return 0;
      }

      return context.ValidateNumber(days);
    }
  }

  /// <summary>
  /// Returns the value of the instance YearFraction from settlement to maturity with the final flag
  /// true, under the same inputs and checks as CoupDaysBsFunction.
  /// </summary>
  internal class CoupDaysFunction : SimpleFunctionBase {
    internal CoupDaysFunction(FormulaCompiler compiler, CalcKind.NodeKind kind, Argument[] arguments, Argument owner,
      bool flag)
      : base(compiler, kind, FunctionFlags.Bit7 | FunctionFlags.Bit14, arguments, owner, flag) { }

    internal override void EvaluateInto(ref FormulaCompiler.CalcContext context, IOperand result) {
      ((CellValue2)result).StoreNumber(EvaluateScalar(ref context));
    }

    internal override void EvaluateElement(ref FormulaCompiler.CalcContext context, int index, CellValue2 result) {
      result.StoreNumber(ComputeYearFraction(ref context, this.EvaluateNodeToInt(ref context, context.GetOperands()[index]),
        this.EvaluateNodeToInt(ref context, context.GetOperands()[index + 1]),
        this.EvaluateNodeToInt(ref context, context.GetOperands()[index + 2]),
        (this.GetChildCount() == 4)
        ? this.EvaluateNodeToInt(ref context, context.GetOperands()[index + 3]) : 0,
        this.Flag()));
    }

    internal override void EvaluateToValue(ref FormulaCompiler.CalcContext context, ref Worksheet.IValueSource target) {
      target.SetNumber(ref context, ComputeYearFraction(ref context, this.EvaluateToInt(ref context, arguments[0]), this.EvaluateToInt(ref context, arguments[1]),
        this.EvaluateToInt(ref context, arguments[2]),
        (this.GetChildCount() == 4)
        ? this.EvaluateToInt(ref context, arguments[3]) : 0, this.Flag()));
    }

    internal override double EvaluateScalar(ref FormulaCompiler.CalcContext context) {
      return ComputeYearFraction(ref context, this.EvaluateToInt(ref context, arguments[0]), this.EvaluateToInt(ref context, arguments[1]),
        this.EvaluateToInt(ref context, arguments[2]),
        (this.GetChildCount() == 4)
        ? this.EvaluateToInt(ref context, arguments[3]) : 0, this.Flag());
    }

    internal static double ComputeYearFraction(ref FormulaCompiler.CalcContext context, int settlement, int maturity,
      int frequency, int basis, bool use1904) {
      if (context.HasError())
        return 0;

      if (!DateUtils.IsValidSerial(settlement, use1904) || !DateUtils.IsValidSerial(maturity, use1904)
        || settlement >= maturity || frequency < 1 || frequency > 4 || frequency == 3
        || basis < 0 || basis > 4) {
        context.SetError(ValueError.Num);
        return 0;
      }

      DateValue settlementDate = default(DateValue);
      DateValue maturityDate = default(DateValue);

      settlementDate.SetSerial(settlement, use1904);
      maturityDate.SetSerial(maturity, use1904);

      DateValue.DayCountBasis dayBasis;
      dayBasis = (DateValue.DayCountBasis)basis;
      // Called on settlementDate with the flag true; a negative result becomes #NUM.
      double days = settlementDate.YearFraction(maturityDate, frequency, dayBasis, use1904, true);
      if (days < 0) {
        context.SetError(ValueError.Num);
        return 0;
      }
      return context.ValidateNumber(days);
    }
  }

  /// <summary>
  /// Same inputs and checks as CoupDaysFunction, but it calls the static DateValue.YearFraction
  /// with both dates passed explicitly.
  /// </summary>
  internal class CoupDaysNcFunction : SimpleFunctionBase {
    internal CoupDaysNcFunction(FormulaCompiler compiler, CalcKind.NodeKind kind, Argument[] arguments, Argument owner,
      bool flag)
      : base(compiler, kind, FunctionFlags.Bit7 | FunctionFlags.Bit14, arguments, owner, flag) { }

    internal override void EvaluateInto(ref FormulaCompiler.CalcContext context, IOperand result) {
      ((CellValue2)result).StoreNumber(EvaluateScalar(ref context));
    }

    internal override void EvaluateElement(ref FormulaCompiler.CalcContext context, int index, CellValue2 result) {
      result.StoreNumber(ComputeCouponDays(ref context, this.EvaluateNodeToInt(ref context, context.GetOperands()[index]),
        this.EvaluateNodeToInt(ref context, context.GetOperands()[index + 1]),
        this.EvaluateNodeToInt(ref context, context.GetOperands()[index + 2]),
        (this.GetChildCount() == 4)
        ? this.EvaluateNodeToInt(ref context, context.GetOperands()[index + 3]) : 0,
        this.Flag()));
    }

    internal override void EvaluateToValue(ref FormulaCompiler.CalcContext context, ref Worksheet.IValueSource target) {
      target.SetNumber(ref context, ComputeCouponDays(ref context, this.EvaluateToInt(ref context, arguments[0]), this.EvaluateToInt(ref context, arguments[1]),
        this.EvaluateToInt(ref context, arguments[2]),
        (this.GetChildCount() == 4)
        ? this.EvaluateToInt(ref context, arguments[3]) : 0, this.Flag()));
    }

    internal override double EvaluateScalar(ref FormulaCompiler.CalcContext context) {
      return ComputeCouponDays(ref context, this.EvaluateToInt(ref context, arguments[0]), this.EvaluateToInt(ref context, arguments[1]),
        this.EvaluateToInt(ref context, arguments[2]),
        (this.GetChildCount() == 4)
        ? this.EvaluateToInt(ref context, arguments[3]) : 0, this.Flag());
    }

    internal static double ComputeCouponDays(ref FormulaCompiler.CalcContext context, int settlement, int maturity,
      int frequency, int basis, bool use1904) {
      if (context.HasError())
        return 0;

      if (!DateUtils.IsValidSerial(settlement, use1904) || !DateUtils.IsValidSerial(maturity, use1904)
        || settlement >= maturity || frequency < 1 || frequency > 4 || frequency == 3
        || basis < 0 || basis > 4) {
        context.SetError(ValueError.Num);
        return 0;
      }

      DateValue settlementDate = default(DateValue);
      DateValue maturityDate = default(DateValue);

      settlementDate.SetSerial(settlement, use1904);
      maturityDate.SetSerial(maturity, use1904);

      DateValue.DayCountBasis dayBasis;
      dayBasis = (DateValue.DayCountBasis)basis;
      double days = DateValue.YearFraction(settlementDate, maturityDate, frequency, dayBasis, use1904, true);
      if (days < 0) {
        context.SetError(ValueError.Num);
        return 0;
      }

      return context.ValidateNumber(days);
    }
  }

  /// <summary>
  /// Returns a date serial, the date StepForward derives from settlement, maturity and frequency;
  /// the basis is still range-checked with the other inputs.
  /// </summary>
  internal class CoupNcdFunction : SimpleFunctionBase {
    internal CoupNcdFunction(FormulaCompiler compiler, CalcKind.NodeKind kind, Argument[] arguments, Argument owner,
      bool flag)
      : base(compiler, kind, FunctionFlags.Bit7 | FunctionFlags.Bit14, arguments, owner, flag) { }

    internal override void EvaluateInto(ref FormulaCompiler.CalcContext context, IOperand result) {
      ((CellValue2)result).StoreNumber(EvaluateScalar(ref context));
    }

    internal override void EvaluateElement(ref FormulaCompiler.CalcContext context, int index, CellValue2 result) {
      result.StoreNumber(ComputeMonthCount(ref context, this.EvaluateNodeToInt(ref context, context.GetOperands()[index]),
        this.EvaluateNodeToInt(ref context, context.GetOperands()[index + 1]),
        this.EvaluateNodeToInt(ref context, context.GetOperands()[index + 2]),
        (this.GetChildCount() == 4)
        ? this.EvaluateNodeToInt(ref context, context.GetOperands()[index + 3]) : 0,
        this.Flag()));
    }

    internal override void EvaluateToValue(ref FormulaCompiler.CalcContext context, ref Worksheet.IValueSource target) {
      target.SetNumber(ref context, ComputeMonthCount(ref context, this.EvaluateToInt(ref context, arguments[0]), this.EvaluateToInt(ref context, arguments[1]),
        this.EvaluateToInt(ref context, arguments[2]),
        (this.GetChildCount() == 4)
        ? this.EvaluateToInt(ref context, arguments[3]) : 0, this.Flag()));
    }

    internal override double EvaluateScalar(ref FormulaCompiler.CalcContext context) {
      return ComputeMonthCount(ref context, this.EvaluateToInt(ref context, arguments[0]), this.EvaluateToInt(ref context, arguments[1]),
        this.EvaluateToInt(ref context, arguments[2]),
        (this.GetChildCount() == 4)
        ? this.EvaluateToInt(ref context, arguments[3]) : 0, this.Flag());
    }

    internal static double ComputeMonthCount(ref FormulaCompiler.CalcContext context, int settlement, int maturity,
      int frequency, int basis, bool use1904) {
      if (context.HasError())
        return 0;

      if (!DateUtils.IsValidSerial(settlement, use1904) || !DateUtils.IsValidSerial(maturity, use1904)
        || settlement >= maturity || frequency < 1 || frequency > 4 || frequency == 3
        || basis < 0 || basis > 4) {
        context.SetError(ValueError.Num);
        return 0;
      }

      DateValue settlementDate = default(DateValue);
      DateValue maturityDate = default(DateValue);
      DateValue couponDate = default(DateValue);

      settlementDate.SetSerial(settlement, use1904);
      maturityDate.SetSerial(maturity, use1904);
      // couponDate is filled by StepForward, and its serial number is returned as the numeric
      // result.
      couponDate.StepForward(settlementDate, maturityDate, frequency, use1904);

      return context.ValidateNumber(couponDate.SerialNumber());
    }
  }

  /// <summary>
  /// Returns the count DateValue.CountMonths gives for settlement, maturity and frequency, after
  /// the same checks as the other coupon functions.
  /// </summary>
  internal class CoupNumFunction : SimpleFunctionBase {
    internal CoupNumFunction(FormulaCompiler compiler, CalcKind.NodeKind kind, Argument[] arguments, Argument owner,
      bool flag)
      : base(compiler, kind, FunctionFlags.Bit7 | FunctionFlags.Bit14, arguments, owner, flag) { }

    internal override void EvaluateInto(ref FormulaCompiler.CalcContext context, IOperand result) {
      ((CellValue2)result).StoreNumber(EvaluateScalar(ref context));
    }

    internal override void EvaluateElement(ref FormulaCompiler.CalcContext context, int index, CellValue2 result) {
      result.StoreNumber(ComputeDateDifference(ref context, this.EvaluateNodeToInt(ref context, context.GetOperands()[index]),
        this.EvaluateNodeToInt(ref context, context.GetOperands()[index + 1]),
        this.EvaluateNodeToInt(ref context, context.GetOperands()[index + 2]),
        (this.GetChildCount() == 4)
        ? this.EvaluateNodeToInt(ref context, context.GetOperands()[index + 3]) : 0,
        this.Flag()));
    }

    internal override void EvaluateToValue(ref FormulaCompiler.CalcContext context, ref Worksheet.IValueSource target) {
      target.SetNumber(ref context, ComputeDateDifference(ref context, this.EvaluateToInt(ref context, arguments[0]), this.EvaluateToInt(ref context, arguments[1]),
        this.EvaluateToInt(ref context, arguments[2]),
        (this.GetChildCount() == 4)
        ? this.EvaluateToInt(ref context, arguments[3]) : 0, this.Flag()));
    }

    internal override double EvaluateScalar(ref FormulaCompiler.CalcContext context) {
      return ComputeDateDifference(ref context, this.EvaluateToInt(ref context, arguments[0]), this.EvaluateToInt(ref context, arguments[1]),
        this.EvaluateToInt(ref context, arguments[2]),
        (this.GetChildCount() == 4)
        ? this.EvaluateToInt(ref context, arguments[3]) : 0, this.Flag());
    }

    internal static double ComputeDateDifference(ref FormulaCompiler.CalcContext context, int settlement, int maturity,
      int frequency, int basis, bool use1904) {
      if (context.HasError())
        return 0;

      if (!DateUtils.IsValidSerial(settlement, use1904) || !DateUtils.IsValidSerial(maturity, use1904)
        || settlement >= maturity || frequency < 1 || frequency > 4 || frequency == 3
        || basis < 0 || basis > 4) {
        context.SetError(ValueError.Num);
        return 0;
      }

      DateValue settlementDate = default(DateValue);
      DateValue maturityDate = default(DateValue);

      settlementDate.SetSerial(settlement, use1904);
      maturityDate.SetSerial(maturity, use1904);

      // A non-negative count is returned at once; a negative one sets #NUM.
      int coupons = DateValue.CountMonths(settlementDate, maturityDate, frequency, use1904);
      if (coupons < 0)
        context.SetError(ValueError.Num);
      else
        return context.ValidateNumber(coupons);

      double previousCoupon = CoupPcdFunction.ComputePreviousCouponDate(ref context, settlement, maturity, frequency, basis, use1904);
      DateUtils parts = default(DateUtils);
      parts.SetSerial(maturity, use1904);
      int maturityYear = parts.Year();
      int maturityMonth = parts.Month();
      parts.SetSerial(previousCoupon, use1904);
      int couponYear = parts.Year();
      int couponMonth = parts.Month();
      return context.ValidateNumber((12 * (maturityYear - couponYear) + (maturityMonth - couponMonth)) * frequency / 12);
    }
  }

  internal partial class CoupPcdFunction : SimpleFunctionBase {
    /// <summary>
    /// Constructor and evaluators route settlement, maturity, frequency, optional basis (default 0)
    /// and Flag() into ComputePreviousCouponDate, the static helper CoupNumFunction also calls.
    /// </summary>
    internal CoupPcdFunction(FormulaCompiler compiler, CalcKind.NodeKind kind, Argument[] arguments, Argument owner,
      bool flag)
      : base(compiler, kind, FunctionFlags.Bit7 | FunctionFlags.Bit14, arguments, owner, flag) { }

    internal override void EvaluateInto(ref FormulaCompiler.CalcContext context, IOperand result) {
      ((CellValue2)result).StoreNumber(EvaluateScalar(ref context));
    }

    internal override void EvaluateElement(ref FormulaCompiler.CalcContext context, int index, CellValue2 result) {
      result.StoreNumber(ComputePreviousCouponDate(ref context, this.EvaluateNodeToInt(ref context, context.GetOperands()[index]),
        this.EvaluateNodeToInt(ref context, context.GetOperands()[index + 1]),
        this.EvaluateNodeToInt(ref context, context.GetOperands()[index + 2]),
        (this.GetChildCount() == 4)
        ? this.EvaluateNodeToInt(ref context, context.GetOperands()[index + 3]) : 0,
        this.Flag()));
    }

    internal override void EvaluateToValue(ref FormulaCompiler.CalcContext context, ref Worksheet.IValueSource target) {
      target.SetNumber(ref context, ComputePreviousCouponDate(ref context, this.EvaluateToInt(ref context, arguments[0]), this.EvaluateToInt(ref context, arguments[1]),
        this.EvaluateToInt(ref context, arguments[2]),
        (this.GetChildCount() == 4)
        ? this.EvaluateToInt(ref context, arguments[3]) : 0, this.Flag()));
    }

    internal override double EvaluateScalar(ref FormulaCompiler.CalcContext context) {
      return ComputePreviousCouponDate(ref context, this.EvaluateToInt(ref context, arguments[0]), this.EvaluateToInt(ref context, arguments[1]),
        this.EvaluateToInt(ref context, arguments[2]),
        (this.GetChildCount() == 4)
        ? this.EvaluateToInt(ref context, arguments[3]) : 0, this.Flag());
    }
  }
}
