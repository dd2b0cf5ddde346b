internal partial class BondFunctions {

  internal partial class ConvertFunction : BondFunctions.ComplexOperation {
    /// <summary>
    /// BasisKind names the integers 0 through 4, which is the same range the basis arguments of the
    /// functions below are checked against before they are cast to DayCountBasis.
    /// </summary>
    private enum BasisKind {
      Zero = 0,
      One = 1,
      Two = 2,
      Three = 3,
      Four = 4,
    }
  }

  /// <summary>
  /// PeriodData is the mutable value that carries a bond's period figures from the TryCalculate
  /// helpers into the pricing formulas. It is always passed by ref, so a helper fills the caller's
  /// own copy. A fresh instance starts with every field at zero, and any field a helper does not
  /// set stays zero.
  /// </summary>
  internal struct PeriodData {
    /// <summary>
    /// Coupons per year. All callers shown here only reach the helpers after checking that it is 1,
    /// 2 or 4. The pricing formulas divide rate and yield by it.
    /// </summary>
    private int frequency;
    /// <summary>
    /// Accrued fraction of a coupon period. Both pricing formulas multiply it by the per-period
    /// coupon and subtract the result from the price.
    /// </summary>
    private double coupon;
    /// <summary>
    /// Fractional period offset. The pricing formulas add it to every exponent passed to
    /// BetaHelper.ᜁ, and the one-period formula multiplies the yield by it.
    /// </summary>
    private double balance;
    /// <summary>
    /// Whole coupon periods counted by DateValue.CountMonths. SumDiscountedCoupons uses it to
    /// choose between its loop and its one-period formula.
    /// </summary>
    private int periods;
    /// <summary>
    /// Despite its name, this field only ever receives a count of periods: quasiPeriods in
    /// TryCalculateMultiPeriod and the loop count in TryCalculateAccrual.
    /// </summary>
    private int basis;
    /// <summary>
    /// Sum of the full-period fractions. SumLongFirstCoupons scales the odd first coupon by it.
    /// </summary>
    private double premium;
    /// <summary>
    /// Whole periods added to every exponent in SumLongFirstCoupons. It is zero unless
    /// TryCalculateMultiPeriod sets it.
    /// </summary>
    private int delay;

    /// <summary>
    /// Each field is exposed through a pair of overloads: the parameterless form reads the field
    /// and the one-argument form writes it.
    /// </summary>
    internal int Frequency() {
      return this.frequency;
    }

    internal void Frequency(int value) {
      this.frequency = value;
    }

    internal double Coupon() {
      return this.coupon;
    }

    internal void Coupon(double value) {
      this.coupon = value;
    }

    internal double Balance() {
      return this.balance;
    }

    internal void Balance(double value) {
      this.balance = value;
    }

    internal int Periods() {
      return this.periods;
    }

    internal void Periods(int value) {
      this.periods = value;
    }

    internal double Premium() {
      return this.premium;
    }

    internal void Premium(double value) {
      this.premium = value;
    }

    internal int Basis() {
      return this.basis;
    }

    /// <summary>
    /// The setter stores any int unchanged. Callers use it for a period count, not a day-count
    /// basis.
    /// </summary>
    internal void Basis(int value) {
      this.basis = value;
    }

    internal int Delay() {
      return this.delay;
    }

    internal void Delay(int value) {
      this.delay = value;
    }
  }

  /// <summary>
  /// FunctionBase turns settlement, maturity and coupon dates into a PeriodData and solves for
  /// yield. Each subclass supplies ComputeYield, which maps a yield to a price, and SolveYield
  /// inverts that mapping numerically.
  /// </summary>
  internal abstract class FunctionBase : BondFunctions.SimpleFunctionBase {
    internal FunctionBase(
      global::FormulaCompiler compiler,
      BondFunctions.CalcKind.NodeKind kind,
      BondFunctions.FunctionFlags flags,
      BondFunctions.Argument[] args,
      BondFunctions.Argument target,
      bool option)
      : base(compiler, kind, flags, args, target, option) {
      
    }

    /// <summary>
    /// Despite its name, every override shown returns a price for the given yield. SolveYield calls
    /// it repeatedly with trial yields.
    /// </summary>
    internal abstract double ComputeYield(
      ref global::FormulaCompiler.CalcContext context,
      double rate,
      double yield,
      double redemption,
      ref BondFunctions.PeriodData data);

    /// <summary>
    /// TryCalculateSinglePeriod fills Frequency, Periods, Coupon and Balance for a bond that runs
    /// from settlement straight to maturity. It returns false only when context.hfm() reports true
    /// after the date check. In that case only Frequency has been written.
    /// </summary>
    internal bool TryCalculateSinglePeriod(
      ref global::FormulaCompiler.CalcContext context,
      ref BondFunctions.DateValue settlement,
      ref BondFunctions.DateValue maturity,
      int frequency,
      BondFunctions.DateValue.DayCountBasis basis,
      ref BondFunctions.PeriodData data) {
      // Frequency is written first because both pricing formulas divide by it.
      data.Frequency(frequency);
      // The same Flag() value is passed to every DateValue call, so all date arithmetic in this
      // method uses one setting.
      bool flag = this.Flag();
      BondFunctions.DateValue previousCoupon = new BondFunctions.DateValue();
      // The step back from maturity toward settlement must land on a positive serial number. A
      // result of zero or less sends ValueError.Num to context.ᜀ.
      previousCoupon.StepBackward(settlement, maturity, frequency, flag);
      if (previousCoupon.SerialNumber() <= 0)
        context.ᜀ(SpreadsheetGear.ValueError.Num);
      // The early return depends only on context.hfm(), which is why it is tested after the
      // possible error call rather than inside the if above.
      if (context.hfm())
        return false;
      // Periods counts coupon periods between settlement and maturity at this frequency.
      data.Periods(BondFunctions.DateValue.CountMonths(settlement, maturity, frequency, flag));
      // The instance YearFraction result is the divisor for both Coupon and Balance.
      double periodLength = settlement.YearFraction(maturity, frequency, basis, flag, false);
      int days = BondFunctions.DateValue.DaysBetween(settlement, maturity, frequency, basis, flag);
      // Coupon is days divided by periodLength. For example, 60 days over a periodLength of 180
      // gives 0.3333.
      data.Coupon((double)days / periodLength);
      // The static YearFraction overload, called with the same arguments, gives the numerator for
      // Balance. For example, 120 over 180 gives 0.6667.
      double fraction = BondFunctions.DateValue.YearFraction(settlement, maturity, frequency, basis, flag, false);
      data.Balance(fraction / periodLength);
      return true;
    }

    /// <summary>
    /// TryCalculateMultiPeriod prepares PeriodData for a bond with an issue date and a separate
    /// first coupon date. Periods counts from the first coupon to maturity, and Balance covers
    /// settlement to the first coupon. Coupon, Premium and Delay describe the odd first period, and
    /// Basis receives the number of quasi-periods. It returns false only when context.hfm() reports
    /// true after the date check.
    /// </summary>
    internal bool TryCalculateMultiPeriod(
      ref global::FormulaCompiler.CalcContext context,
      int settlement,
      int maturity,
      int issue,
      int firstCoupon,
      int frequency,
      BondFunctions.DateValue.DayCountBasis basis,
      ref BondFunctions.PeriodData data) {
      data.Frequency(frequency);
      bool flag = this.Flag();
      BondFunctions.DateValue settlementDate = new BondFunctions.DateValue();
      BondFunctions.DateValue maturityDate = new BondFunctions.DateValue();
      BondFunctions.DateValue issueDate = new BondFunctions.DateValue();
      BondFunctions.DateValue firstCouponDate = new BondFunctions.DateValue();
      // The int serials are wrapped in DateValue objects, but the raw ints are still used later:
      // settlement minus issue for actual/actual, and firstCoupon minus 1 as the starting loop
      // bound.
      settlementDate.SetSerial((double)settlement, flag);
      maturityDate.SetSerial((double)maturity, flag);
      issueDate.SetSerial((double)issue, flag);
      firstCouponDate.SetSerial((double)firstCoupon, flag);
      BondFunctions.DateValue previousCoupon = new BondFunctions.DateValue();
      // This is the same backward-step validity check as in TryCalculateSinglePeriod.
      previousCoupon.StepBackward(settlementDate, maturityDate, frequency, flag);
      if (previousCoupon.SerialNumber() <= 0)
        context.ᜀ(SpreadsheetGear.ValueError.Num);
      if (context.hfm())
        return false;
      // Periods is counted from the first coupon rather than from settlement, so the odd first
      // period is not among the regular periods priced by the loop.
      data.Periods(BondFunctions.DateValue.CountMonths(firstCouponDate, maturityDate, frequency, flag));
      BondFunctions.DateValue issuePeriodStart = new BondFunctions.DateValue();
      // issuePeriodStart is found by stepping back from issue toward the first coupon.
      // quasiPeriods counts the regular periods from there to the first coupon. A value of 1 takes
      // the short branch, and larger values take the long branch.
      issuePeriodStart.StepBackward(issueDate, firstCouponDate, frequency, flag);
      int quasiPeriods = BondFunctions.DateValue.CountMonths(issuePeriodStart, firstCouponDate, frequency, flag);
      double remaining = BondFunctions.DateValue.YearFraction(settlementDate, firstCouponDate, frequency, basis, flag, false);
      double periodLength = settlementDate.YearFraction(firstCouponDate, frequency, basis, flag, false);
      // Balance is the settlement-to-first-coupon fraction over the period length.
      // SumLongFirstCoupons adds it to every exponent.
      data.Balance(remaining / periodLength);
      if (quasiPeriods == 1) {
        double accruedDays = 0.0;
        if (basis == BondFunctions.DateValue.DayCountBasis.ActualActual)
          accruedDays = (double)(settlement - issue);
        else
          accruedDays = issueDate.DaysBetween(settlementDate, basis);
        BetaHelper.ᜃ(ref accruedDays, 0);
        // Example: with accruedDays 30, remaining 150 and periodLength 180, Coupon becomes 0.1667
        // and Premium becomes 1.0.
        double totalDays = accruedDays + remaining;
        data.Coupon(accruedDays / periodLength);
        data.Premium(totalDays / periodLength);
        // Delay is 0 because no whole quasi-period lies between settlement and the first coupon in
        // this branch.
        data.Delay(0);
      } else {
        BondFunctions.DateValue periodEnd = new BondFunctions.DateValue();
        BondFunctions.DateValue periodStart = new BondFunctions.DateValue();
        double accruedPart = 0.0;
        double fullPart = 0.0;
        // length measures the issue's own quasi-period. The parts below are divided by it so that
        // each contributes a fraction of a period.
        double length = issueDate.YearFraction(firstCouponDate, frequency, basis, flag, false);
        // periodEnd becomes the end of the quasi-period that contains the issue date. The next
        // test compares settlement against it.
        periodEnd.StepForward(issueDate, firstCouponDate, frequency, flag);
        // fullPart is the portion of the issue's quasi-period that the bond actually covers, that
        // is, length less the DaysBetween result for issue to first coupon.
        fullPart = length - BondFunctions.DateValue.DaysBetween(issueDate, firstCouponDate, frequency, basis, flag);
        // If settlement is on or after the end of the issue's quasi-period, all of that covered
        // portion has accrued.
        if (settlementDate.SerialNumber() >= periodEnd.SerialNumber()) {
          accruedPart = fullPart;
        } else {
          // Otherwise the accrued part is the difference of two DaysBetween results. The Delay set
          // here is always replaced by the Delay call that follows the loop.
          accruedPart = BondFunctions.DateValue.DaysBetween(settlementDate, firstCouponDate, frequency, basis, flag) - BondFunctions.DateValue.DaysBetween(issueDate, firstCouponDate, frequency, basis, flag);
          data.Delay(quasiPeriods - 1);
        }
        double accruedSum = accruedPart / length;
        double fullSum = fullPart / length;
        // The walk backward starts the day before the first coupon. Each pass covers one more
        // quasi-period, so quasiPeriods 3 gives two passes plus the issue period already counted.
        periodEnd.SetSerial((double)(firstCoupon - 1), flag);
        for (int index = 1; index < quasiPeriods; ++index) {
          periodStart.StepBackward(periodEnd, firstCouponDate, frequency, flag);
          length = periodEnd.YearFraction(firstCouponDate, frequency, basis, flag, false);
          // A period that starts on or after settlement adds a full share to fullSum and nothing
          // to accruedSum.
          if (periodStart.SerialNumber() >= settlementDate.SerialNumber()) {
            accruedPart = 0.0;
            fullPart = length;
          } else if (periodEnd.SerialNumber() + 1 <= settlementDate.SerialNumber()) {
            fullPart = length;
            accruedPart = length;
          } else {
            fullPart = length;
            // Settlement falls inside this period, so only the DaysBetween result from settlement
            // to the first coupon counts as accrued.
            accruedPart = BondFunctions.DateValue.DaysBetween(settlementDate, firstCouponDate, frequency, basis, flag);
          }
          accruedSum += accruedPart / length;
          fullSum += fullPart / length;
          // The next period ends the day before this one starts, which keeps the periods from
          // overlapping.
          periodEnd.SetSerial((double)(periodStart.SerialNumber() - 1), flag);
        }
        data.Premium(fullSum);
        data.Coupon(accruedSum);
        // Delay is one less than the count from settlement to the first coupon. For example, a
        // count of 3 gives Delay 2.
        data.Delay(BondFunctions.DateValue.CountMonths(settlementDate, firstCouponDate, frequency, flag) - 1);
      }
      // Both branches store quasiPeriods in the Basis slot.
      data.Basis(quasiPeriods);
      return true;
    }

    /// <summary>
    /// TryCalculateAccrual walks forward from start in steps made by TryAddMonths until it reaches
    /// maturity. For each period it sums three fractions of the period length: the part accrued
    /// before settlement, the full covered part, and the part remaining after settlement. Basis
    /// receives the number of periods walked, while Periods and Delay are left untouched.
    /// </summary>
    internal bool TryCalculateAccrual(
      ref global::FormulaCompiler.CalcContext context,
      int settlement,
      int maturity,
      int start,
      int frequency,
      BondFunctions.DateValue.DayCountBasis basis,
      ref BondFunctions.PeriodData data) {
      data.Frequency(frequency);
      bool flag = this.Flag();
      BondFunctions.DateValue settlementDate = new BondFunctions.DateValue();
      BondFunctions.DateValue maturityDate = new BondFunctions.DateValue();
      BondFunctions.DateValue periodStart = new BondFunctions.DateValue();
      BondFunctions.DateValue periodEnd = new BondFunctions.DateValue();
      settlementDate.SetSerial((double)settlement, flag);
      maturityDate.SetSerial((double)maturity, flag);
      periodStart.SetSerial((double)start, flag);
      double accruedSum = 0.0;
      double fullSum = 0.0;
      double remainingSum = 0.0;
      int count = 0;
      // Each pass moves periodStart to periodEnd, so the loop ends on the first period whose end
      // reaches or passes maturity. If start is not before maturity, the loop never runs and every
      // sum stays 0.
      while (periodStart.SerialNumber() < maturityDate.SerialNumber()) {
        // A failed step sends ValueError.Num to context.ᜀ. The context.hfm() test that follows
        // then decides whether to stop.
        if (!periodEnd.TryAddMonths(periodStart, frequency, flag))
          context.ᜀ(SpreadsheetGear.ValueError.Num);
        if (context.hfm())
          return false;
        double length;
        // Actual/actual uses the real days in the period. Actual/365 uses 365 over frequency, for
        // example 182.5 at frequency 2. Every other basis uses 360 over frequency, for example 90
        // at frequency 4.
        switch (basis) {
          case BondFunctions.DateValue.DayCountBasis.ActualActual:
            length = (double)(periodEnd.SerialNumber() - periodStart.SerialNumber());
            break;
          case BondFunctions.DateValue.DayCountBasis.Actual365:
            length = 365.0 / (double)frequency;
            break;
          default:
            length = 360.0 / (double)frequency;
            break;
        }
        double accrued = 0.0;
        double full = 0.0;
        double remaining = 0.0;
        // A period that ends before settlement is wholly accrued and has nothing remaining.
        if (periodEnd.SerialNumber() < settlementDate.SerialNumber()) {
          accrued = length;
          full = length;
        } else if (periodStart.SerialNumber() <= settlementDate.SerialNumber()) {
          // When maturity also falls inside the settlement period, full runs only to maturity, and
          // remaining is the days from settlement to maturity.
          if (maturityDate.SerialNumber() < periodEnd.SerialNumber()) {
            remaining = periodStart.DaysBetween(maturityDate, basis) - periodStart.DaysBetween(settlementDate, basis);
            full = periodStart.DaysBetween(maturityDate, basis);
            accrued = periodStart.DaysBetween(settlementDate, basis);
          } else if (settlementDate.SerialNumber() == periodEnd.SerialNumber()) {
            remaining = 0.0;
            full = length;
            accrued = length;
          } else {
            remaining = length - periodStart.DaysBetween(settlementDate, basis);
            full = length;
            accrued = periodStart.DaysBetween(settlementDate, basis);
          }
        } else if (periodEnd.SerialNumber() <= maturityDate.SerialNumber()) {
          full = length;
          remaining = length;
        } else {
          remaining = periodStart.DaysBetween(maturityDate, basis);
          full = remaining;
        }
        // Dividing by length makes a fully counted period add 1. For example, 30 accrued days in a
        // 90-day period adds 0.3333.
        accruedSum += accrued / length;
        fullSum += full / length;
        remainingSum += remaining / length;
        periodStart = periodEnd;
        ++count;
      }
      data.Basis(count);
      data.Premium(fullSum);
      data.Coupon(accruedSum);
      data.Balance(remainingSum);
      return true;
    }

    /// <summary>
    /// SolveYield finds the yield at which ComputeYield returns price. It interpolates between two
    /// (yield, price) points and replaces one of them after each guess, for at most 100 passes. The
    /// anchor is the price at yield 0, and the first trial is +0.1 or -0.1. If no stopping test is
    /// met, the last guess is returned without an error.
    /// </summary>
    internal double SolveYield(
      ref global::FormulaCompiler.CalcContext context,
      double rate,
      double price,
      double redemption,
      ref BondFunctions.PeriodData data) {
      double priceAtZero = this.ComputeYield(ref context, rate, 0.0, redemption, ref data);
      // A target above the zero-yield price puts the answer below zero, so the search runs toward
      // negative yields.
      bool negativeYield = price > priceAtZero;
      double lowYield = 0.0;
      double lowPrice = priceAtZero;
      // Example: priceAtZero 110 and price 105 give negativeYield false, so the search starts at
      // highYield 0.1.
      double highYield = negativeYield ? -0.1 : 0.1;
      double highPrice = this.ComputeYield(ref context, rate, highYield, redemption, ref data);
      double guess = 0.0;
      int iterations = 100;
      while (iterations-- > 0) {
        // Linear interpolation. With low (0, 110), high (0.1, 95) and price 105, guess = (105 -
        // 110) / (95 - 110) * 0.1 = 0.0333.
        guess = lowYield + (price - lowPrice) / (highPrice - lowPrice) * (highYield - lowYield);
        if (negativeYield) {
          // The guess lies beyond highYield, so the bracket is extended: the old high end becomes
          // the low end.
          if (guess < highYield) {
            lowPrice = highPrice;
            lowYield = highYield;
            highYield = guess;
            highPrice = this.ComputeYield(ref context, rate, highYield, redemption, ref data);
            // If the new price is above 20 times the target or not finite, highYield is halved
            // back toward lowYield up to 10 times, until the price is within 5 times the target. A
            // price that is still not finite ends the search with NaN.
            if (highPrice > 20.0 * price || double.IsInfinity(highPrice) || double.IsNaN(highPrice)) {
              for (int index = 0; index < 10 && (highPrice > 5.0 * price || double.IsInfinity(highPrice) || double.IsNaN(highPrice)); ++index) {
                guess = highYield + 0.5 * (lowYield - highYield);
                highYield = guess;
                highPrice = this.ComputeYield(ref context, rate, highYield, redemption, ref data);
              }
              if (double.IsInfinity(highPrice) || double.IsNaN(highPrice)) {
                guess = double.NaN;
                break;
              }
            }
          } else if (guess < lowYield + 0.8 * (highYield - lowYield)) {
            lowYield = guess;
            lowPrice = this.ComputeYield(ref context, rate, lowYield, redemption, ref data);
          } else if (guess < lowYield) {
            highYield = guess;
            highPrice = this.ComputeYield(ref context, rate, highYield, redemption, ref data);
          } else {
            highPrice = lowPrice;
            highYield = lowYield;
            if (guess >= 0.0) {
              guess = 0.0;
              lowYield = 0.0;
              lowPrice = priceAtZero;
            } else {
              lowYield = guess;
              lowPrice = this.ComputeYield(ref context, rate, lowYield, redemption, ref data);
            }
          }
        } else if (guess > highYield) {
          lowPrice = highPrice;
          lowYield = highYield;
          highYield = guess;
          highPrice = this.ComputeYield(ref context, rate, highYield, redemption, ref data);
        } else if (guess > lowYield + 0.8 * (highYield - lowYield)) {
          lowYield = guess;
          lowPrice = this.ComputeYield(ref context, rate, lowYield, redemption, ref data);
        } else if (guess > lowYield) {
          highYield = guess;
          highPrice = this.ComputeYield(ref context, rate, highYield, redemption, ref data);
        } else {
          highPrice = lowPrice;
          highYield = lowYield;
          if (guess <= 0.0) {
            guess = 0.0;
            lowYield = 0.0;
            lowPrice = priceAtZero;
          } else {
            lowYield = guess;
            lowPrice = this.ComputeYield(ref context, rate, lowYield, redemption, ref data);
          }
        }
        // The search stops when the two bracketing prices agree to a relative 1E-14, when lowPrice
        // is below 1E-14 in magnitude, or when highPrice is exactly zero.
        if (System.Math.Abs(lowPrice - highPrice) <= System.Math.Abs(1E-14 * lowPrice) || System.Math.Abs(lowPrice) < 1E-14 || highPrice == 0.0)
          break;
      }
      return guess;
    }
  }

  /// <summary>
  /// PriceFunction prices a bond from settlement, maturity, rate, yield, redemption, frequency and
  /// an optional basis that defaults to 0. It prepares PeriodData with TryCalculateSinglePeriod and
  /// then applies SumDiscountedCoupons.
  /// </summary>
  internal class PriceFunction : BondFunctions.FunctionBase {
    internal PriceFunction(
      global::FormulaCompiler compiler,
      BondFunctions.CalcKind.NodeKind kind,
      BondFunctions.Argument[] args,
      BondFunctions.Argument target,
      bool option)
      : base(compiler, kind, BondFunctions.FunctionFlags.Bit7 | BondFunctions.FunctionFlags.Bit14, args, target, option) {
      
    }

    /// <summary>
    /// The result is cast to CellValue2, so an operand of any other type throws
    /// InvalidCastException.
    /// </summary>
    internal override void StoreValue(ref global::FormulaCompiler.CalcContext context, BondFunctions.IOperand result) {
      ((BondFunctions.CellValue2) result).ᜁ(this.ComputeValue(ref context));
    }

    /// <summary>
    /// StoreValueAt reads the arguments from consecutive entries of context.ᜧ() starting at index.
    /// The seventh entry is read only when GetChildCount() is 7, and basis is 0 otherwise.
    /// </summary>
    internal override void StoreValueAt(
      ref global::FormulaCompiler.CalcContext context,
      int index,
      BondFunctions.CellValue2 result) {
      result.ᜁ(this.CalculateOddFirstPrice(
        ref context,
        this.EvaluateNodeToInt(ref context, context.ᜧ()[index]),
        this.EvaluateNodeToInt(ref context, context.ᜧ()[index + 1]),
        this.ReadNumber(ref context, context.ᜧ()[index + 2]),
        this.ReadNumber(ref context, context.ᜧ()[index + 3]),
        this.ReadNumber(ref context, context.ᜧ()[index + 4]),
        this.EvaluateNodeToInt(ref context, context.ᜧ()[index + 5]),
        this.GetChildCount() == 7 ? this.EvaluateNodeToInt(ref context, context.ᜧ()[index + 6]) : 0));
    }

    /// <summary>
    /// StoreFields, StoreValueAt and ComputeValue all pass the arguments in the same order, so a
    /// change to the argument layout must be made in all three.
    /// </summary>
    internal override void StoreFields(ref global::FormulaCompiler.CalcContext context, ref Worksheet.IValueSource target) {
      target.ᜀ(ref context, this.CalculateOddFirstPrice(
        ref context,
        this.EvaluateToInt(ref context, this.arguments[0]),
        this.EvaluateToInt(ref context, this.arguments[1]),
        this.EvaluateToDouble(ref context, this.arguments[2]),
        this.EvaluateToDouble(ref context, this.arguments[3]),
        this.EvaluateToDouble(ref context, this.arguments[4]),
        this.EvaluateToInt(ref context, this.arguments[5]),
        this.GetChildCount() == 7 ? this.EvaluateToInt(ref context, this.arguments[6]) : 0));
    }

    internal override double ComputeValue(ref global::FormulaCompiler.CalcContext context) {
      return this.CalculateOddFirstPrice(
        ref context,
        this.EvaluateToInt(ref context, this.arguments[0]),
        this.EvaluateToInt(ref context, this.arguments[1]),
        this.EvaluateToDouble(ref context, this.arguments[2]),
        this.EvaluateToDouble(ref context, this.arguments[3]),
        this.EvaluateToDouble(ref context, this.arguments[4]),
        this.EvaluateToInt(ref context, this.arguments[5]),
        this.GetChildCount() == 7 ? this.EvaluateToInt(ref context, this.arguments[6]) : 0);
    }

    /// <summary>
    /// CalculateOddFirstPrice returns 0.0 on every failure path. When context.hfm() is already true
    /// on entry, it returns 0.0 without posting any error.
    /// </summary>
    internal double CalculateOddFirstPrice(
      ref global::FormulaCompiler.CalcContext context,
      int settlement,
      int maturity,
      double rate,
      double yield,
      double redemption,
      int frequency,
      int basis) {
      if (!context.hfm()) {
        bool flag = this.Flag();
        // The accepted inputs are: valid serials for both dates, settlement strictly before
        // maturity, rate of at least 0, redemption above 0, frequency of 1, 2 or 4, and basis from
        // 0 to 4. Yield is not checked here.
        if (!BondFunctions.DateValue.IsValidSerialDouble((double)settlement, flag) || !BondFunctions.DateValue.IsValidSerialDouble((double)maturity, flag) || (settlement >= maturity || rate < 0.0) || (redemption <= 0.0 || frequency < 1 || (frequency > 4 || frequency == 3)) || (basis < 0 || basis > 4))
          context.ᜀ(SpreadsheetGear.ValueError.Num);
        else {
          BondFunctions.PeriodData data = new BondFunctions.PeriodData();
          // The cast to DayCountBasis is reached only after basis has passed the 0-to-4 check.
          BondFunctions.DateValue.DayCountBasis dayCount = (BondFunctions.DateValue.DayCountBasis)basis;
          BondFunctions.DateValue settlementDate = new BondFunctions.DateValue();
          BondFunctions.DateValue maturityDate = new BondFunctions.DateValue();
          settlementDate.SetSerial((double)settlement, flag);
          maturityDate.SetSerial((double)maturity, flag);
          if (this.TryCalculateSinglePeriod(ref context, ref settlementDate, ref maturityDate, frequency, dayCount, ref data)) {
            double price = this.ComputeYield(ref context, rate, yield, redemption, ref data);
            // The price is returned through context.ᜈ rather than directly.
            return context.ᜈ(price);
          }
          // This is reached only when TryCalculateSinglePeriod returned false.
          context.ᜀ(SpreadsheetGear.ValueError.Num);
        }
      }
      return 0.0;
    }

    /// <summary>
    /// SumDiscountedCoupons handles two cases. With more than one period, each of the Periods
    /// coupons of 100 times rate over frequency is divided by BetaHelper.ᜁ at an exponent from
    /// Balance up to Periods - 1 + Balance. Redemption is divided at the last exponent, and the
    /// accrued coupon is subtracted. With one period or none, a one-step formula is used instead.
    /// </summary>
    internal static double SumDiscountedCoupons(
      ref global::FormulaCompiler.CalcContext context,
      double rate,
      double yield,
      double redemption,
      ref BondFunctions.PeriodData data) {
      double price = 0.0;
      int index;
      double couponPerPeriod = rate / data.Frequency();
      double yieldPerPeriod = yield / data.Frequency();
      if (data.Periods() > 1) {
        for (index = 0; index < data.Periods(); ++index)
          price += 100.0 * couponPerPeriod / BetaHelper.ᜁ(1.0 + yieldPerPeriod, index + data.Balance());
        price += redemption / BetaHelper.ᜁ(1.0 + yieldPerPeriod, data.Periods() - 1 + data.Balance()) - 100.0 * couponPerPeriod * data.Coupon();
      } else
        price = (redemption + 100.0 * rate / data.Frequency()) / (1.0 + data.Balance() * yield / data.Frequency()) - data.Coupon() * 100.0 * rate / data.Frequency();
      return price;
    }

    /// <summary>
    /// The price computed from yield is what SolveYield inverts for YieldFunction.
    /// </summary>
    internal override double ComputeYield(ref global::FormulaCompiler.CalcContext context, double rate, double yield, double redemption, ref BondFunctions.PeriodData data) {
      return SumDiscountedCoupons(ref context, rate, yield, redemption, ref data);
    }
  }

  /// <summary>
  /// YieldFunction takes the same arguments as PriceFunction, with a price in place of the yield,
  /// and returns the yield that reproduces that price under SumDiscountedCoupons.
  /// </summary>
  internal class YieldFunction : BondFunctions.FunctionBase {
    internal YieldFunction(
      global::FormulaCompiler compiler,
      BondFunctions.CalcKind.NodeKind kind,
      BondFunctions.Argument[] args,
      BondFunctions.Argument target,
      bool option)
      : base(compiler, kind, BondFunctions.FunctionFlags.Bit7 | BondFunctions.FunctionFlags.Bit14, args, target, option) {
      
    }

    internal override void StoreValue(ref global::FormulaCompiler.CalcContext context, BondFunctions.IOperand result) {
      ((BondFunctions.CellValue2) result).ᜁ(this.ComputeValue(ref context));
    }

    internal override void StoreValueAt(
      ref global::FormulaCompiler.CalcContext context,
      int index,
      BondFunctions.CellValue2 result) {
      result.ᜁ(this.CalculateOddLastYield(
        ref context,
        this.EvaluateNodeToInt(ref context, context.ᜧ()[index]),
        this.EvaluateNodeToInt(ref context, context.ᜧ()[index + 1]),
        this.ReadNumber(ref context, context.ᜧ()[index + 2]),
        this.ReadNumber(ref context, context.ᜧ()[index + 3]),
        this.ReadNumber(ref context, context.ᜧ()[index + 4]),
        this.EvaluateNodeToInt(ref context, context.ᜧ()[index + 5]),
        this.GetChildCount() == 7 ? this.EvaluateNodeToInt(ref context, context.ᜧ()[index + 6]) : 0));
    }

    internal override void StoreFields(ref global::FormulaCompiler.CalcContext context, ref Worksheet.IValueSource target) {
      target.ᜀ(ref context, this.CalculateOddLastYield(
        ref context,
        this.EvaluateToInt(ref context, this.arguments[0]),
        this.EvaluateToInt(ref context, this.arguments[1]),
        this.EvaluateToDouble(ref context, this.arguments[2]),
        this.EvaluateToDouble(ref context, this.arguments[3]),
        this.EvaluateToDouble(ref context, this.arguments[4]),
        this.EvaluateToInt(ref context, this.arguments[5]),
        this.GetChildCount() == 7 ? this.EvaluateToInt(ref context, this.arguments[6]) : 0));
    }

    internal override double ComputeValue(ref global::FormulaCompiler.CalcContext context) {
      return this.CalculateOddLastYield(
        ref context,
        this.EvaluateToInt(ref context, this.arguments[0]),
        this.EvaluateToInt(ref context, this.arguments[1]),
        this.EvaluateToDouble(ref context, this.arguments[2]),
        this.EvaluateToDouble(ref context, this.arguments[3]),
        this.EvaluateToDouble(ref context, this.arguments[4]),
        this.EvaluateToInt(ref context, this.arguments[5]),
        this.GetChildCount() == 7 ? this.EvaluateToInt(ref context, this.arguments[6]) : 0);
    }

    internal double CalculateOddLastYield(
      ref global::FormulaCompiler.CalcContext context,
      int settlement,
      int maturity,
      double rate,
      double price,
      double redemption,
      int frequency,
      int basis) {
      if (!context.hfm()) {
        bool flag = this.Flag();
        // These are the same checks as the price version, plus price above 0.
        if (!BondFunctions.DateValue.IsValidSerialDouble((double)settlement, flag) || !BondFunctions.DateValue.IsValidSerialDouble((double)maturity, flag) || (settlement >= maturity || rate < 0.0) || (redemption <= 0.0 || price <= 0.0 || frequency < 1) || (frequency > 4 || frequency == 3 || (basis < 0 || basis > 4)))
          context.ᜀ(SpreadsheetGear.ValueError.Num);
        else {
          BondFunctions.PeriodData data = new BondFunctions.PeriodData();
          BondFunctions.DateValue.DayCountBasis dayCount = (BondFunctions.DateValue.DayCountBasis)basis;
          BondFunctions.DateValue settlementDate = new BondFunctions.DateValue();
          BondFunctions.DateValue maturityDate = new BondFunctions.DateValue();
          settlementDate.SetSerial((double)settlement, flag);
          maturityDate.SetSerial((double)maturity, flag);
          if (this.TryCalculateSinglePeriod(ref context, ref settlementDate, ref maturityDate, frequency, dayCount, ref data)) {
            double result = 0.0;
            // With one period or none, the yield has a closed form. A Balance of zero returns 0
            // instead of dividing by it.
            if (data.Periods() <= 1) {
              if (data.Balance() == 0.0)
                result = 0.0;
              else {
                double couponPerPeriod = rate / data.Frequency();
                double redemptionValue = redemption / 100.0 + couponPerPeriod;
                // Example: rate 0.08 and frequency 2 give 0.04 per period. Redemption 100 makes
                // redemptionValue 1.04, and price 100 with Coupon 0.5 makes the base 1.02. With
                // Balance 0.5 the result is (1.04 - 1.02) * 4 / 1.02 = 0.0784.
                result = (redemptionValue - (price / 100.0 + data.Coupon() * couponPerPeriod)) * ((double)frequency / data.Balance()) / (price / 100.0 + data.Coupon() * couponPerPeriod);
              }
            } else
              result = this.SolveYield(ref context, rate, price, redemption, ref data);
            return context.ᜈ(result);
          }
          context.ᜀ(SpreadsheetGear.ValueError.Num);
        }
      }
      return 0.0;
    }

    internal override double ComputeYield(ref global::FormulaCompiler.CalcContext context, double rate, double yield, double redemption, ref BondFunctions.PeriodData data) {
      return BondFunctions.PriceFunction.SumDiscountedCoupons(ref context, rate, yield, redemption, ref data);
    }
  }

  /// <summary>
  /// OddFPriceFunction prices a bond with an irregular first period. It takes settlement, maturity,
  /// issue, first coupon, rate, yield, redemption, frequency and an optional ninth basis argument,
  /// and combines TryCalculateMultiPeriod with SumLongFirstCoupons.
  /// </summary>
  internal class OddFPriceFunction : BondFunctions.FunctionBase {
    internal OddFPriceFunction(
      global::FormulaCompiler compiler,
      BondFunctions.CalcKind.NodeKind kind,
      BondFunctions.Argument[] args,
      BondFunctions.Argument target,
      bool option)
      : base(compiler, kind, BondFunctions.FunctionFlags.Bit7 | BondFunctions.FunctionFlags.Bit14, args, target, option) {
      
    }

    internal override void StoreValue(ref global::FormulaCompiler.CalcContext context, BondFunctions.IOperand result) {
      ((BondFunctions.CellValue2) result).ᜁ(this.ComputeValue(ref context));
    }

    internal override void StoreValueAt(
      ref global::FormulaCompiler.CalcContext context,
      int index,
      BondFunctions.CellValue2 result) {
      result.ᜁ(this.CalculateLongFirstPrice(
        ref context,
        this.EvaluateNodeToInt(ref context, context.ᜧ()[index]),
        this.EvaluateNodeToInt(ref context, context.ᜧ()[index + 1]),
        this.EvaluateNodeToInt(ref context, context.ᜧ()[index + 2]),
        this.EvaluateNodeToInt(ref context, context.ᜧ()[index + 3]),
        this.ReadNumber(ref context, context.ᜧ()[index + 4]),
        this.ReadNumber(ref context, context.ᜧ()[index + 5]),
        this.ReadNumber(ref context, context.ᜧ()[index + 6]),
        this.EvaluateNodeToInt(ref context, context.ᜧ()[index + 7]),
        this.GetChildCount() == 9 ? this.EvaluateNodeToInt(ref context, context.ᜧ()[index + 8]) : 0));
    }

    internal override void StoreFields(ref global::FormulaCompiler.CalcContext context, ref Worksheet.IValueSource target) {
      target.ᜀ(ref context, this.CalculateLongFirstPrice(
        ref context,
        this.EvaluateToInt(ref context, this.arguments[0]),
        this.EvaluateToInt(ref context, this.arguments[1]),
        this.EvaluateToInt(ref context, this.arguments[2]),
        this.EvaluateToInt(ref context, this.arguments[3]),
        this.EvaluateToDouble(ref context, this.arguments[4]),
        this.EvaluateToDouble(ref context, this.arguments[5]),
        this.EvaluateToDouble(ref context, this.arguments[6]),
        this.EvaluateToInt(ref context, this.arguments[7]),
        this.GetChildCount() == 9 ? this.EvaluateToInt(ref context, this.arguments[8]) : 0));
    }

    internal override double ComputeValue(ref global::FormulaCompiler.CalcContext context) {
      return this.CalculateLongFirstPrice(
        ref context,
        this.EvaluateToInt(ref context, this.arguments[0]),
        this.EvaluateToInt(ref context, this.arguments[1]),
        this.EvaluateToInt(ref context, this.arguments[2]),
        this.EvaluateToInt(ref context, this.arguments[3]),
        this.EvaluateToDouble(ref context, this.arguments[4]),
        this.EvaluateToDouble(ref context, this.arguments[5]),
        this.EvaluateToDouble(ref context, this.arguments[6]),
        this.EvaluateToInt(ref context, this.arguments[7]),
        this.GetChildCount() == 9 ? this.EvaluateToInt(ref context, this.arguments[8]) : 0);
    }

    internal double CalculateLongFirstPrice(
      ref global::FormulaCompiler.CalcContext context,
      int settlement,
      int maturity,
      int issue,
      int firstCoupon,
      double rate,
      double yield,
      double redemption,
      int frequency,
      int basis) {
      if (!context.hfm()) {
        bool flag = this.Flag();
        // The dates must be valid serials with issue above 0 and issue < settlement < firstCoupon
        // < maturity. Rate and yield must be at least 0, redemption above 0, frequency 1, 2 or 4,
        // and basis from 0 to 4.
        if (!BondFunctions.DateValue.IsValidSerialDouble((double)settlement, flag) || !BondFunctions.DateValue.IsValidSerialDouble((double)maturity, flag) || !BondFunctions.DateValue.IsValidSerialDouble((double)issue, flag) || (!BondFunctions.DateValue.IsValidSerialDouble((double)firstCoupon, flag) || issue <= 0) || (issue >= settlement || settlement >= firstCoupon || (firstCoupon >= maturity || rate < 0.0)) || (yield < 0.0 || redemption <= 0.0 || (frequency < 1 || frequency > 4)) || (frequency == 3 || basis < 0 || basis > 4))
          context.ᜀ(SpreadsheetGear.ValueError.Num);
        else {
          BondFunctions.PeriodData data = new BondFunctions.PeriodData();
          if (this.TryCalculateMultiPeriod(ref context, settlement, maturity, issue, firstCoupon, frequency, (BondFunctions.DateValue.DayCountBasis)basis, ref data)) {
            double price = this.ComputeYield(ref context, rate, yield, redemption, ref data);
            return context.ᜈ(price);
          }
          context.ᜀ(SpreadsheetGear.ValueError.Num);
        }
      }
      return 0.0;
    }

    /// <summary>
    /// SumLongFirstCoupons discounts the regular coupons 1 through Periods at exponent period +
    /// Delay + Balance, and the redemption at Periods + Delay + Balance. The odd first coupon is
    /// scaled by Premium and discounted at Delay + Balance, and the accrued Coupon share is
    /// subtracted. Example: Delay 0 and Balance 0.5 put the odd coupon at 0.5 and the first regular
    /// coupon at 1.5.
    /// </summary>
    internal static double SumLongFirstCoupons(
      ref global::FormulaCompiler.CalcContext context,
      double rate,
      double yield,
      double redemption,
      ref BondFunctions.PeriodData data) {
      double price = 0.0;
      double couponPerPeriod = rate / data.Frequency();
      double yieldPerPeriod = yield / data.Frequency();
      int period;
      for (period = 1; period <= data.Periods(); ++period)
        price += 100.0 * couponPerPeriod / BetaHelper.ᜁ(1.0 + yieldPerPeriod, period + data.Delay() + data.Balance());
      double total = price + redemption / BetaHelper.ᜁ(1.0 + yieldPerPeriod, data.Periods() + data.Delay() + data.Balance()) + 100.0 * couponPerPeriod * data.Premium() / BetaHelper.ᜁ(1.0 + yieldPerPeriod, data.Delay() + data.Balance()) - 100.0 * couponPerPeriod * data.Coupon();
      return total;
    }

    internal override double ComputeYield(
      ref global::FormulaCompiler.CalcContext context,
      double rate,
      double yield,
      double redemption,
      ref BondFunctions.PeriodData data) {
      return SumLongFirstCoupons(ref context, rate, yield, redemption, ref data);
    }
  }

  /// <summary>
  /// OddFYieldFunction takes the same arguments as OddFPriceFunction, with a price in place of the
  /// yield. CalculateLongLastPrice returns the yield that SolveYield finds for that price.
  /// </summary>
  internal class OddFYieldFunction : BondFunctions.FunctionBase {
    internal OddFYieldFunction(
      global::FormulaCompiler compiler,
      BondFunctions.CalcKind.NodeKind kind,
      BondFunctions.Argument[] args,
      BondFunctions.Argument target,
      bool option)
      : base(compiler, kind, BondFunctions.FunctionFlags.Bit7 | BondFunctions.FunctionFlags.Bit14, args, target, option) {
      
    }

    internal override void StoreValue(ref global::FormulaCompiler.CalcContext context, BondFunctions.IOperand result) {
      ((BondFunctions.CellValue2) result).ᜁ(this.ComputeValue(ref context));
    }

    internal override void StoreValueAt(
      ref global::FormulaCompiler.CalcContext context,
      int index,
      BondFunctions.CellValue2 result) {
      result.ᜁ(this.CalculateLongLastPrice(
        ref context,
        this.EvaluateNodeToInt(ref context, context.ᜧ()[index]),
        this.EvaluateNodeToInt(ref context, context.ᜧ()[index + 1]),
        this.EvaluateNodeToInt(ref context, context.ᜧ()[index + 2]),
        this.EvaluateNodeToInt(ref context, context.ᜧ()[index + 3]),
        this.ReadNumber(ref context, context.ᜧ()[index + 4]),
        this.ReadNumber(ref context, context.ᜧ()[index + 5]),
        this.ReadNumber(ref context, context.ᜧ()[index + 6]),
        this.EvaluateNodeToInt(ref context, context.ᜧ()[index + 7]),
        this.GetChildCount() == 9 ? this.EvaluateNodeToInt(ref context, context.ᜧ()[index + 8]) : 0));
    }

    internal override void StoreFields(ref global::FormulaCompiler.CalcContext context, ref Worksheet.IValueSource target) {
      target.ᜀ(ref context, this.CalculateLongLastPrice(
        ref context,
        this.EvaluateToInt(ref context, this.arguments[0]),
        this.EvaluateToInt(ref context, this.arguments[1]),
        this.EvaluateToInt(ref context, this.arguments[2]),
        this.EvaluateToInt(ref context, this.arguments[3]),
        this.EvaluateToDouble(ref context, this.arguments[4]),
        this.EvaluateToDouble(ref context, this.arguments[5]),
        this.EvaluateToDouble(ref context, this.arguments[6]),
        this.EvaluateToInt(ref context, this.arguments[7]),
        this.GetChildCount() == 9 ? this.EvaluateToInt(ref context, this.arguments[8]) : 0));
    }

    internal override double ComputeValue(ref global::FormulaCompiler.CalcContext context) {
      return this.CalculateLongLastPrice(
        ref context,
        this.EvaluateToInt(ref context, this.arguments[0]),
        this.EvaluateToInt(ref context, this.arguments[1]),
        this.EvaluateToInt(ref context, this.arguments[2]),
        this.EvaluateToInt(ref context, this.arguments[3]),
        this.EvaluateToDouble(ref context, this.arguments[4]),
        this.EvaluateToDouble(ref context, this.arguments[5]),
        this.EvaluateToDouble(ref context, this.arguments[6]),
        this.EvaluateToInt(ref context, this.arguments[7]),
        this.GetChildCount() == 9 ? this.EvaluateToInt(ref context, this.arguments[8]) : 0);
    }

    internal double CalculateLongLastPrice(
      ref global::FormulaCompiler.CalcContext context,
      int settlement,
      int maturity,
      int issue,
      int firstCoupon,
      double rate,
      double price,
      double redemption,
      int frequency,
      int basis) {
      if (!context.hfm()) {
        bool flag = this.Flag();
        // These checks differ from the odd-first price checks: there is no issue above 0 test and
        // no yield test, but price must be above 0.
        if (!BondFunctions.DateValue.IsValidSerialDouble((double)settlement, flag) || !BondFunctions.DateValue.IsValidSerialDouble((double)maturity, flag) || !BondFunctions.DateValue.IsValidSerialDouble((double)issue, flag) || (!BondFunctions.DateValue.IsValidSerialDouble((double)firstCoupon, flag) || issue >= settlement || (settlement >= firstCoupon || firstCoupon >= maturity)) || (rate < 0.0 || redemption <= 0.0 || (price <= 0.0 || frequency < 1) || (frequency > 4 || frequency == 3)) || (basis < 0 || basis > 4))
          context.ᜀ(SpreadsheetGear.ValueError.Num);
        else {
          BondFunctions.PeriodData data = new BondFunctions.PeriodData();
          if (this.TryCalculateMultiPeriod(ref context, settlement, maturity, issue, firstCoupon, frequency, (BondFunctions.DateValue.DayCountBasis)basis, ref data)) {
            // SolveYield calls ComputeYield, which here is SumLongFirstCoupons, so the solved
            // yield reproduces the given price under that formula.
            double result = this.SolveYield(ref context, rate, price, redemption, ref data);
            return context.ᜈ(result);
          }
          context.ᜀ(SpreadsheetGear.ValueError.Num);
        }
      }
      return 0.0;
    }

    internal override double ComputeYield(
      ref global::FormulaCompiler.CalcContext context,
      double rate,
      double yield,
      double redemption,
      ref BondFunctions.PeriodData data) {
      return BondFunctions.OddFPriceFunction.SumLongFirstCoupons(ref context, rate, yield, redemption, ref data);
    }
  }

  internal partial class OddFirstPeriodFunction : BondFunctions.FunctionBase {
    /// <summary>
    /// OddFirstPeriodFunction passes the same two flags to FunctionBase as the other functions in
    /// this file.
    /// </summary>
    internal OddFirstPeriodFunction(
      global::FormulaCompiler compiler,
      BondFunctions.CalcKind.NodeKind kind,
      BondFunctions.Argument[] args,
      BondFunctions.Argument target,
      bool option)
      : base(compiler, kind, BondFunctions.FunctionFlags.Bit7 | BondFunctions.FunctionFlags.Bit14, args, target, option) {
      
    }

    /// <summary>
    /// Unlike the other StoreValue overrides here, this one writes the result of Evaluate rather
    /// than ComputeValue, and it applies the same CellValue2 cast.
    /// </summary>
    internal override void StoreValue(ref global::FormulaCompiler.CalcContext context, BondFunctions.IOperand result) {
      ((BondFunctions.CellValue2) result).ᜁ(this.Evaluate(ref context));
    }
  }
}
