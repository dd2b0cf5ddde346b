/*
 * Evaluates worksheet financial functions over bond coupon schedules and loan payments. Most
 * classes here have three entry points that lead into one compute method per class. The first
 * casts a ReadOptions to IResultSink. The second reads arguments from args.ᜧ() starting at an
 * index and writes to a sink. The third writes a number to a worksheet cell. The date-based
 * compute methods follow one pattern: return 0.0 at once when args.gve() is true, check serials
 * with DateSpan.ᜁ along with frequency and basis ranges, set a Num error on failure, turn serials
 * into DateValue objects, and pass the result through args.ᜈ. CumPrincFunction reuses the
 * CumIPmtFunction computation, and CoupNumFunction calls AccrualDaysFunction.Evaluate.
 */
using System;

internal partial class Calc {
	internal partial class BondPriceFunction : FunctionBase {
		/// <summary>
		/// Adds up coupon periods from startDate to endDate as fractions of a period, with firstCouponDate as the first
		/// coupon date. It then scales that count by par * rate / frequency, the amount for one whole
		/// period.
		/// </summary>
		private double ComputeBondPrice( ref EvalContext.EvalArgs args, int startDate, int firstCouponDate, int endDate, double rate, double par, int frequency, int basisCode, bool accrueFromStart ) {
			// When args.gve() is already true on entry, the whole body is skipped and the method
			// falls through to return 0.0.
			if ( !args.gve() ) {
				// The same flag goes to every serial check and DateValue conversion below, so all
				// three dates are read under one setting.
				bool flag = this.GetFlag();
				// Serials must be valid and nonzero, startDate must be before endDate, rate and par must be
				// positive, frequency must be 1, 2 or 4, and basisCode must be in 0..4. Anything else
				// gives a Num error. firstCouponDate is not ordered against the other dates here.
				if ( (!DateSpan.ᜁ(startDate, flag) || !DateSpan.ᜁ(firstCouponDate, flag) || !DateSpan.ᜁ(endDate, flag)) || (startDate == 0 || firstCouponDate == 0 || endDate == 0) || (startDate >= endDate || rate <= 0.0 || par <= 0.0 || frequency < 1 || frequency > 4 || frequency == 3 || basisCode < 0 || basisCode > 4) )
				{
					args.ᜀ( SpreadsheetGear.ValueError.Num );
					return 0.0;
				}
				// basisCode has already been checked to lie in 0..4 before this cast.
				DateValue.DayCountBasis basis = (DateValue.DayCountBasis) basisCode;
				DateValue current = new DateValue();
				DateValue end = new DateValue();
				DateValue firstCoupon = new DateValue();
				current.SetSerial( startDate, flag );
				end.SetSerial( endDate, flag );
				firstCoupon.SetSerial( firstCouponDate, flag );
				double total = 0.0;
				// Unless accrueFromStart is set, the whole periods between startDate and firstCouponDate beyond the first are
				// subtracted up front.
				if ( !accrueFromStart )
				{
					// Counts calendar months from the start month to the first coupon month,
					// ignoring days. For example, a start in November 2020 and a first coupon in
					// May 2021 give months = 5 - 11 = -6 and years = 1, which the borrow below
					// turns into 6 months.
					int months = firstCoupon.GetMonth() - current.GetMonth();
					int years = firstCoupon.GetYear() - current.GetYear();
					if ( months < 0 )
					{
						months += 12;
						years--;
					}
					months += years * 12;
					// Semiannual end-of-month case: both dates fall in February or August on a day
					// after 28, and the month count is lowered by one under the day rules below.
					if ( frequency == 2 && (current.GetMonth() == 8 || current.GetMonth() == 2) && (firstCoupon.GetMonth() == 8 || firstCoupon.GetMonth() == 2) && current.GetDay() > 28 && firstCoupon.GetDay() > 28 )
					{
						int firstYear = current.GetYear() + 1;
						// firstYear..lastYear runs from the year after the start year up to the
						// first coupon's year, one year less when the first coupon is in February.
						// An empty range, where lastYear < firstYear, changes nothing.
						int lastYear = firstCoupon.GetYear() - ((firstCoupon.GetMonth() == 8) ? 0 : 1);
						bool singleLeapYear = firstYear == lastYear && DateValue.IsLeapYear(firstYear);
						if ( lastYear - firstYear >= 0 )
						{
							// When the range is exactly one leap year, only a start and a first
							// coupon both on the 30th lower the count. Otherwise the count is
							// lowered when the first coupon falls on a 29th outside February or on
							// a 30th, and the start falls on a 29th or 30th.
							if ( singleLeapYear )
							{
								if ( current.GetDay() == 30 && firstCoupon.GetDay() == 30 )
								{
									months--;
								}
							}
							else if ( firstCoupon.GetDay() == 29 && firstCoupon.GetMonth() != 2 && current.GetDay() == 29 || (firstCoupon.GetDay() == 29 && firstCoupon.GetMonth() != 2 || firstCoupon.GetDay() == 30) && (current.GetDay() == 29 || current.GetDay() == 30) )
							{
								months--;
							}
						}
					}
					// Quarterly version of the same adjustment: month % 3 == 2 picks February,
					// May, August and November, and a first coupon on November 30th is excluded
					// from the 30th rules.
					if ( frequency == 4 && current.GetDay() > 28 && firstCoupon.GetDay() > 28 && current.GetMonth() % 3 == 2 && firstCoupon.GetMonth() % 3 == 2 )
					{
						int firstYear2 = current.GetYear() + 1;
						// Here lastYear2 drops by one only when the first coupon is in February.
						int lastYear2 = firstCoupon.GetYear() - ((firstCoupon.GetMonth() == 2) ? 1 : 0);
						bool singleLeapYear2 = firstYear2 == lastYear2 && DateValue.IsLeapYear(firstYear2);
						if ( lastYear2 - firstYear2 >= 0 )
						{
							if ( singleLeapYear2 ) {
								if ( (current.GetDay() == 30 && firstCoupon.GetMonth() != 11 && firstCoupon.GetDay() == 30) ) {
									months--;
								}
							} else if ( firstCoupon.GetDay() == 29 && firstCoupon.GetMonth() != 2 && current.GetDay() == 29 || (firstCoupon.GetDay() == 29 && firstCoupon.GetMonth() != 2 || firstCoupon.GetDay() == 30 && firstCoupon.GetMonth() != 11) && (current.GetDay() == 29 || current.GetDay() == 30) ) {
								months--;
							}
						}
					}
					// A first coupon earlier in its month than the start day does not complete the
					// last month, unless the coupon sits on its month's last day. For example, a
					// start on the 15th and a first coupon on the 10th lower months from 6 to 5.
					if ( firstCoupon.GetDay() < current.GetDay() && firstCoupon.GetDay() != firstCoupon.GetDaysInCurrentMonth() )
					{
						months--;
					}
					// Integer division keeps only whole periods. 18 months at frequency 2 give 3
					// periods, so total starts at -2; 5 months at frequency 2 give 0, and nothing
					// is subtracted.
					int periods = months * frequency / 12;
					if ( periods > 1 )
					{
						total -= (double) (periods - 1);
					}
				}
				// next, accrued and periodLength are shared by both loops below, and the second
				// loop overwrites next before using it.
				DateValue next = default( DateValue );
				double accrued = 0.0;
				double periodLength = 0.0;
				// Settlement is before the first coupon, so walk the period(s) ending at firstCouponDate and
				// add the accrued share of each.
				if ( current.GetSerial() < firstCoupon.GetSerial() )
				{
					DateValue period = new DateValue();
					// period is set by SetToPrevCouponDate from the start and the first coupon.
					// Each pass then moves it to next until it is no longer before firstCoupon.
					period.SetToPrevCouponDate( current, firstCoupon, frequency, flag );
					while ( period.GetSerial() < firstCoupon.GetSerial() )
					{
						accrued = 0.0;
						// periodLength is measured from period to firstCoupon, and the accrued
						// amount below is divided by it, so each pass adds a fraction of one
						// period.
						periodLength = period.ComputeYearFraction( firstCoupon, frequency, basis, flag, false );
						next.SetToNextCouponDate( current, firstCoupon, frequency, flag );
						// Stepping coupon dates may leave an error on args; return 0.0 at once in
						// that case.
						if ( args.gve() ) {
							return 0.0;
						}
						// There are three cases. When period equals current, the share depends on
						// basis and on whether next lies past end. Otherwise the days run from
						// current to next, or to end when next lies past end.
						if ( period.GetSerial() == current.GetSerial() ) {
							if ( next.GetSerial() <= end.GetSerial() ) {
								// For ActualActual, Actual360 and Actual365 the accrued part comes
								// from YearFractionByBasis when the next coupon is maturity or accrueFromStart
								// is clear. Otherwise it is the full period length.
								if ( (basis == DateValue.DayCountBasis.ActualActual || basis == DateValue.DayCountBasis.Actual360 || basis == DateValue.DayCountBasis.Actual365) && ( next.GetSerial() == end.GetSerial() || !accrueFromStart ) ) {
									accrued = DateValue.YearFractionByBasis(current, firstCoupon, frequency, basis, flag, true);
								} else {
									accrued = periodLength;
								}
							} else {
								// next lies beyond end, so only the days from current to end
								// count.
								accrued = current.Difference(end, basis);
							}
						} else if ( next.GetSerial() <= end.GetSerial() ) {
							accrued = current.Difference(next, basis);
						} else {
							accrued = current.Difference(end, basis);
						}
						total += accrued / periodLength;
						// Both period and current move to next, so the following pass starts where
						// this one ended.
						period = next;
						current = next;
						// Once current reaches or passes endDate, this walk stops.
						if ( current.GetSerial() >= end.GetSerial() ) {
							break;
						}
					}
				}
				// frequency is limited to 1, 2 or 4, so the step is exactly 12, 6 or 3 months.
				int monthStep = 12 / frequency;
				// The regular schedule is stepped from firstCoupon itself, while current keeps
				// whatever date the first walk left it at.
				next = firstCoupon;
				// Steps coupon dates from firstCouponDate until past endDate. The last period is cut off at endDate.
				while ( current.GetSerial() <= end.GetSerial() ) {
					// Adds the step to the month and carries into the next year. For example,
					// November plus 3 gives month 14 and year + 1, and month is corrected to
					// February below.
					int month = next.GetMonth() + monthStep;
					int year = next.GetYear() + ((month > 12) ? 1 : 0);
					// A step past year 9999 sets a Num error and ends the computation with 0.0.
					if ( year > 9999 ) {
						args.ᜀ( SpreadsheetGear.ValueError.Num );
						return 0.0;
					}
					if ( month > 12 ) {
						month -= 12;
					}
					int day = next.GetDay();
					// A date on its month's last day stays on the last day, and other days are
					// clamped to the new month's length. For example, August 31 plus 6 months
					// gives February 28 in a common year, and from that last day the next step
					// gives August 31 again.
					if ( next.GetDay() == next.GetDaysInCurrentMonth() ) {
						day = DateValue.DaysInMonth1900( month, year );
					} else if ( day > DateValue.DaysInMonth1900( month, year ) ) {
						day = DateValue.DaysInMonth1900( month, year );
					}
					next.TrySetDate( year, month, day, flag );
					accrued = 0.0;
					// periodLength is the span from current to the new coupon date. A period
					// ending after endDate counts only its part up to endDate, as a fraction of
					// that length.
					periodLength = current.ComputeYearFraction( next, frequency, basis, flag, false );
					if ( next.GetSerial() <= end.GetSerial() ) {
						accrued = periodLength;
					} else {
						accrued = current.Difference( end, basis );
					}
					total += accrued / periodLength;
					// current takes the new coupon date, so the loop ends right after the first
					// period that ends past endDate.
					current = next;
				}
				// With rate = 0.06, par = 1000 and frequency = 2, one period is worth 30, so a total of
				// 2.5 gives 75.
				return args.ᜈ( par * (rate / ((double) frequency)) * total );
			}
			// Reached only when args.gve() was true on entry.
			return 0.0;
		}
	}
	/// <summary>
	/// Computes rate × par × year fraction between two dates, where par defaults to 1000 and basis
	/// to 0 when they are not supplied.
	/// </summary>
	internal class AccrintMFunction : FunctionBase {
		/// <summary>
		/// Declared as returning a number and accepting arrays, with flag handed on to the base
		/// constructor.
		/// </summary>
		internal AccrintMFunction( EvalContext context, FormulaEvaluator.NodeKind kind, EvalResult[] arguments, EvalResult parent, bool flag ) : base(context, kind, FunctionFlags.ReturnsNumber | FunctionFlags.AcceptsArrays, arguments, parent, flag) {
		}

		/// <summary>
		/// Result-sink path: gets the value from the double-returning entry point and hands it to
		/// the sink.
		/// </summary>
		internal override void __n22961783c688a3947d7f4bb9( ref EvalContext.EvalArgs args, ReadOptions result ) {
			((IResultSink) result).ᜁ(__neaa93b72becc065d0664707f(ref args));
		}

		internal override void ខ( ref EvalContext.EvalArgs args, int index, IResultSink sink ) {
			// The array path reads from args.ᜧ() at index through index + 4. par falls back to
			// 1000 when ᜩ() on the fourth argument is true, and basis is read only when this.ᜎ()
			// returns 5.
			double par = (args.ᜧ()[index + 3].ᜩ()) ? 1000.0 : this.ᜄ(ref args, args.ᜧ()[index + 3]);
			sink.ᜁ(this.ComputeDiscountValue(ref args, this.ᜂ(ref args, args.ᜧ()[index]), this.ᜂ(ref args, args.ᜧ()[index + 1]), this.ᜄ(ref args, args.ᜧ()[index + 2]), par, (this.ᜎ() == 5) ? this.ᜂ(ref args, args.ᜧ()[index + 4]) : 0));
		}

		internal override void ៗ( ref EvalContext.EvalArgs args, ref Worksheet2.Cell cell ) {
			// The cell path reads the fqn argument list instead. par is read with a 1000 default
			// when this.ᜎ() exceeds 3, and is otherwise fixed at 1000.
			cell.SetNumber(ref args, this.ComputeDiscountValue(ref args, this.ᜀ(ref args, fqn[0]), this.ᜀ(ref args, fqn[1]), this.ᜂ(ref args, fqn[2]), (this.ᜎ() > 3) ? this.ᜂ(ref args, fqn[3], 1000.0) : 1000.0, (this.ᜎ() == 5) ? this.ᜀ(ref args, fqn[4]) : 0));
		}

		internal override double __neaa93b72becc065d0664707f( ref EvalContext.EvalArgs args ) {
			return this.ComputeDiscountValue(ref args, this.ᜀ(ref args, fqn[0]), this.ᜀ(ref args, fqn[1]), this.ᜂ(ref args, fqn[2]), (this.ᜎ() > 3) ? this.ᜂ(ref args, fqn[3], 1000.0) : 1000.0, (this.ᜎ() == 5) ? this.ᜀ(ref args, fqn[4]) : 0);
		}

		/// <summary>
		/// For example, rate 0.08, par 1000 and a year fraction of 0.5 from
		/// YearFracFunction.CalculateYearFrac give 40.
		/// </summary>
		private double ComputeDiscountValue( ref EvalContext.EvalArgs args, int startDate, int endDate, double rate, double par, int basis ) {
			if ( !args.gve() ) {
				bool flag = this.GetFlag();
				int start = startDate;
				int end = endDate;
				// No frequency is checked here. Zero serials, a start not before the end, a
				// non-positive rate or par, or a basis outside 0..4 all fall through to the Num
				// error below.
				if ( DateSpan.ᜁ(startDate, flag) && DateSpan.ᜁ(endDate, flag) && start != 0 && end != 0 && start < end && rate > 0.0 && par > 0.0 && basis >= 0 && basis <= 4 )
				{
					return args.ᜈ( rate * par * YearFracFunction.CalculateYearFrac(ref args, start, end, basis, flag) );
				}
				args.ᜀ( SpreadsheetGear.ValueError.Num );
			}
			return 0.0;
		}
	}
	/// <summary>
	/// Cumulative interest over a range of loan periods, from six arguments in this order: rate,
	/// period count, present value, start period, end period and payment type.
	/// </summary>
	internal class CumIPmtFunction : ValueWriter {
		internal CumIPmtFunction(EvalContext context, FormulaEvaluator.NodeKind kind, EvalResult[] arguments, EvalResult parent) : base(context, kind, FunctionFlags.ReturnsNumber | FunctionFlags.AcceptsArrays, arguments, parent) {
		}

		internal override void __n22961783c688a3947d7f4bb9(ref EvalContext.EvalArgs args, ReadOptions result) {
			((IResultSink)result).ᜁ(__neaa93b72becc065d0664707f(ref args));
		}

		internal override void ខ(ref EvalContext.EvalArgs args, int index, IResultSink sink) {
			// The array path reads all six arguments through ᜄ from index onward, while the other
			// paths use ᜂ on fqn; each passes true.
			sink.ᜁ(ComputeCumulativeInterest(ref args, this.ᜄ(ref args, args.ᜧ()[index]), this.ᜄ(ref args, args.ᜧ()[index + 1]), this.ᜄ(ref args, args.ᜧ()[index + 2]), this.ᜄ(ref args, args.ᜧ()[index + 3]), this.ᜄ(ref args, args.ᜧ()[index + 4]), this.ᜄ(ref args, args.ᜧ()[index + 5]), true));
		}

		internal override void ៗ(ref EvalContext.EvalArgs args, ref Worksheet2.Cell cell) {
			cell.SetNumber(ref args, ComputeCumulativeInterest(ref args, this.ᜂ(ref args, fqn[0]), this.ᜂ(ref args, fqn[1]), this.ᜂ(ref args, fqn[2]), this.ᜂ(ref args, fqn[3]), this.ᜂ(ref args, fqn[4]), this.ᜂ(ref args, fqn[5]), true));
		}

		internal override double __neaa93b72becc065d0664707f(ref EvalContext.EvalArgs args) {
			return ComputeCumulativeInterest(ref args, this.ᜂ(ref args, fqn[0]), this.ᜂ(ref args, fqn[1]), this.ᜂ(ref args, fqn[2]), this.ᜂ(ref args, fqn[3]), this.ᜂ(ref args, fqn[4]), this.ᜂ(ref args, fqn[5]), true);
		}

		/// <summary>
		/// Gets interest as the total of payment over the covered periods minus the change in
		/// balance from the start to the end of the range. Both balances come from
		/// AnnuityFunction.ComputeAnnuity.
		/// </summary>
		internal static double ComputeCumulativeInterest( ref EvalContext.EvalArgs args, double rate, double periodCount, double presentValue, double startPeriod, double endPeriod, double paymentType, bool returnInterest ) {
			if ( !args.gve() ) {
				// Rate and present value must be positive, 1 <= start <= end <= periodCount, paymentType must
				// be 0 or 1, and end may be at most 2147483646.
				if ( rate <= 0.0 || periodCount < endPeriod || presentValue <= 0.0 || startPeriod < 1.0 || endPeriod < startPeriod || (paymentType != 0.0 && paymentType != 1.0 || endPeriod > 2147483646.0) ) {
					args.ᜀ( SpreadsheetGear.ValueError.Num );
					return 0.0;
				}
				double payment = Amortization.ᜀ(ref args, rate, periodCount, presentValue, 0.0, paymentType);
				// args.gve() is checked again after Amortization.ᜀ, and when it is true, 0.0 is
				// returned.
				if ( !args.gve() )
				{
					double ratePlusOne = 1.0 + rate;
					// Fractional bounds are narrowed to whole periods: start 1.5 and end 3.7
					// become periods 2 through 3.
					double firstPeriod = Math.Ceiling( startPeriod );
					double lastPeriod = Math.Floor( endPeriod );
					double startBalance = 0.0;
					// When the range starts at period 1, the opening balance is just
					// -presentValue. Later starts take the balance after firstPeriod - 1 periods,
					// divided by 1 + rate when paymentType is 1.
					if ( firstPeriod == 1.0 )
					{
						startBalance = 0.0 - presentValue;
					}
					else if ( paymentType == 0.0 )
					{
						startBalance = AnnuityFunction.ComputeAnnuity(ref args, rate, firstPeriod - 1.0, payment, presentValue, paymentType);
					}
					else
					{
						startBalance = AnnuityFunction.ComputeAnnuity(ref args, rate, firstPeriod - 1.0, payment, presentValue, paymentType) / ratePlusOne;
					}
					// The closing balance after lastPeriod periods gets the same division by 1 +
					// rate when paymentType is nonzero.
					double endBalance = AnnuityFunction.ComputeAnnuity(ref args, rate, lastPeriod, payment, presentValue, paymentType);
					if ( paymentType != 0.0 )
					{
						endBalance /= ratePlusOne;
					}
					double principal = startBalance - endBalance;
					// For example, periods 2 through 4 count three payments, and subtracting the
					// principal repaid from 3 × payment leaves the interest.
					double interest = (lastPeriod - firstPeriod + 1.0) * payment - principal;
					// returnInterest selects interest; CumPrincFunction calls this with false to get
					// principal.
					double result = (returnInterest ? interest : principal);
					return args.ᜈ(result);
				}
			}
			return 0.0;
		}
	}
	/// <summary>
	/// Has no computation of its own. Its entry points read the same six arguments as
	/// CumIPmtFunction and share its validation, so a change to the range checks there affects both
	/// classes.
	/// </summary>
	internal class CumPrincFunction : ValueWriter {
		internal CumPrincFunction(EvalContext context, FormulaEvaluator.NodeKind kind, EvalResult[] arguments, EvalResult parent) : base(context, kind, FunctionFlags.ReturnsNumber | FunctionFlags.AcceptsArrays, arguments, parent) {
		}

		internal override void __n22961783c688a3947d7f4bb9(ref EvalContext.EvalArgs args, ReadOptions result) {
			((IResultSink)result).ᜁ(__neaa93b72becc065d0664707f(ref args));
		}

		internal override void ខ(ref EvalContext.EvalArgs args, int index, IResultSink sink) {
			sink.ᜁ(CumIPmtFunction.ComputeCumulativeInterest(ref args, this.ᜄ(ref args, args.ᜧ()[index]), this.ᜄ(ref args, args.ᜧ()[index + 1]), this.ᜄ(ref args, args.ᜧ()[index + 2]), this.ᜄ(ref args, args.ᜧ()[index + 3]), this.ᜄ(ref args, args.ᜧ()[index + 4]), this.ᜄ(ref args, args.ᜧ()[index + 5]), false));
		}

		internal override void ៗ(ref EvalContext.EvalArgs args, ref Worksheet2.Cell cell) {
			cell.SetNumber(ref args, CumIPmtFunction.ComputeCumulativeInterest(ref args, this.ᜂ(ref args, fqn[0]), this.ᜂ(ref args, fqn[1]), this.ᜂ(ref args, fqn[2]), this.ᜂ(ref args, fqn[3]), this.ᜂ(ref args, fqn[4]), this.ᜂ(ref args, fqn[5]), false));
		}

		internal override double __neaa93b72becc065d0664707f(ref EvalContext.EvalArgs args) {
			return CumIPmtFunction.ComputeCumulativeInterest(ref args, this.ᜂ(ref args, fqn[0]), this.ᜂ(ref args, fqn[1]), this.ᜂ(ref args, fqn[2]), this.ᜂ(ref args, fqn[3]), this.ᜂ(ref args, fqn[4]), this.ᜂ(ref args, fqn[5]), false);
		}
	}
	/// <summary>
	/// Returns DateValue.CountDaysBetween for settlement, maturity, frequency and a basis that is 0
	/// unless this.ᜎ() returns 4.
	/// </summary>
	internal class CoupDaysBsFunction : FunctionBase {
		internal CoupDaysBsFunction(EvalContext context, FormulaEvaluator.NodeKind kind, EvalResult[] arguments, EvalResult parent, bool flag) : base(context, kind, FunctionFlags.ReturnsNumber | FunctionFlags.AcceptsArrays, arguments, parent, flag) {
		}

		internal override void __n22961783c688a3947d7f4bb9(ref EvalContext.EvalArgs args, ReadOptions result) {
			((IResultSink)result).ᜁ(__neaa93b72becc065d0664707f(ref args));
		}

		internal override void ខ(ref EvalContext.EvalArgs args, int index, IResultSink sink) {
			sink.ᜁ(ComputeDaysBetween(ref args, this.ᜂ(ref args, args.ᜧ()[index]), this.ᜂ(ref args, args.ᜧ()[index + 1]), this.ᜂ(ref args, args.ᜧ()[index + 2]), (this.ᜎ() == 4) ? this.ᜂ(ref args, args.ᜧ()[index + 3]) : 0, this.GetFlag()));
		}

		internal override void ៗ(ref EvalContext.EvalArgs args, ref Worksheet2.Cell cell) {
			cell.SetNumber(ref args, ComputeDaysBetween(ref args, this.ᜀ(ref args, fqn[0]), this.ᜀ(ref args, fqn[1]), this.ᜀ(ref args, fqn[2]), (this.ᜎ() == 4) ? this.ᜀ(ref args, fqn[3]) : 0, this.GetFlag()));
		}

		internal override double __neaa93b72becc065d0664707f(ref EvalContext.EvalArgs args) {
			return ComputeDaysBetween(ref args, this.ᜀ(ref args, fqn[0]), this.ᜀ(ref args, fqn[1]), this.ᜀ(ref args, fqn[2]), (this.ᜎ() == 4) ? this.ᜀ(ref args, fqn[3]) : 0, this.GetFlag());
		}

		/// <summary>
		/// Zero serials are not rejected here, unlike in ComputeBondPrice. Frequency must be 1, 2
		/// or 4 and basisCode 0..4, and anything else sets a Num error.
		/// </summary>
		internal static double ComputeDaysBetween( ref EvalContext.EvalArgs args, int settlement, int maturity, int frequency, int basisCode, bool flag ) {
			if ( !args.gve() ) {
				if ( !DateSpan.ᜁ(settlement, flag) || !DateSpan.ᜁ(maturity, flag) || settlement >= maturity || frequency < 1 || frequency > 4 || frequency == 3 || basisCode < 0 || basisCode > 4 ) {
					args.ᜀ( SpreadsheetGear.ValueError.Num );
					return 0.0;
				}
				DateValue start = default( DateValue );
				DateValue end = default( DateValue );
				start.SetSerial( settlement, flag );
				end.SetSerial( maturity, flag );
				DateValue.DayCountBasis basis = (DateValue.DayCountBasis) basisCode;
				int days = DateValue.CountDaysBetween(start, end, frequency, basis, flag);
				// A negative day count is turned into a Num error instead of being returned.
				if ( days < 0.0 ) {
					args.ᜀ( SpreadsheetGear.ValueError.Num );
					return 0.0;
				}
				return args.ᜈ( days );
			}
			return 0.0;
		}
	}
    /// <summary>
    /// Same arguments and checks as CoupDaysBsFunction, but returns DateValue.ComputeYearFraction
    /// from settlement to maturity.
    /// </summary>
    internal class CoupDaysFunction : FunctionBase {
		internal CoupDaysFunction( EvalContext context, FormulaEvaluator.NodeKind kind, EvalResult[] arguments, EvalResult parent, bool flag ) : base(context, kind, FunctionFlags.ReturnsNumber | FunctionFlags.AcceptsArrays, arguments, parent, flag) {
		}

		internal override void __n22961783c688a3947d7f4bb9( ref EvalContext.EvalArgs args, ReadOptions result ) {
			((IResultSink) result).ᜁ(__neaa93b72becc065d0664707f(ref args));
		}

		internal override void ខ( ref EvalContext.EvalArgs args, int index, IResultSink sink ) {
			sink.ᜁ(ComputeYearFraction(ref args, this.ᜂ(ref args, args.ᜧ()[index]), this.ᜂ(ref args, args.ᜧ()[index + 1]), this.ᜂ(ref args, args.ᜧ()[index + 2]), (this.ᜎ() == 4) ? this.ᜂ(ref args, args.ᜧ()[index + 3]) : 0, this.GetFlag()));
		}

		internal override void ៗ( ref EvalContext.EvalArgs args, ref Worksheet2.Cell cell ) {
			cell.SetNumber(ref args, ComputeYearFraction(ref args, this.ᜀ(ref args, fqn[0]), this.ᜀ(ref args, fqn[1]), this.ᜀ(ref args, fqn[2]), (this.ᜎ() == 4) ? this.ᜀ(ref args, fqn[3]) : 0, this.GetFlag()));
		}

		internal override double __neaa93b72becc065d0664707f( ref EvalContext.EvalArgs args ) {
			return ComputeYearFraction(ref args, this.ᜀ(ref args, fqn[0]), this.ᜀ(ref args, fqn[1]), this.ᜀ(ref args, fqn[2]), (this.ᜎ() == 4) ? this.ᜀ(ref args, fqn[3]) : 0, this.GetFlag());
		}

		internal static double ComputeYearFraction(ref EvalContext.EvalArgs args, int settlement, int maturity, int frequency, int basisCode, bool flag) {
			if ( !args.gve() ) {
				if ( !DateSpan.ᜁ(settlement, flag) || !DateSpan.ᜁ(maturity, flag) || settlement >= maturity || frequency < 1 || frequency > 4 || frequency == 3 || basisCode < 0 || basisCode > 4 ) {
					args.ᜀ( SpreadsheetGear.ValueError.Num );
					return 0.0;
				}
				DateValue start = default( DateValue );
				DateValue end = default( DateValue );
				start.SetSerial( settlement, flag );
				end.SetSerial( maturity, flag );
				DateValue.DayCountBasis basis = (DateValue.DayCountBasis) basisCode;
				// The final argument is true here, whereas ComputeBondPrice passes false, and a
				// negative result becomes a Num error.
				double fraction = start.ComputeYearFraction(end, frequency, basis, flag, true);
				if ( fraction < 0.0 ) {
					args.ᜀ( SpreadsheetGear.ValueError.Num );
					return 0.0;
				}
				return args.ᜈ( fraction );
			}
			return 0.0;
		}
	}
    /// <summary>
    /// Same arguments and checks again, returning DateValue.YearFractionByBasis from settlement to
    /// maturity, with negative results turned into a Num error.
    /// </summary>
    internal class CoupDaysNcFunction : FunctionBase {
		internal CoupDaysNcFunction( EvalContext context, FormulaEvaluator.NodeKind kind, EvalResult[] arguments, EvalResult parent, bool flag ) : base(context, kind, FunctionFlags.ReturnsNumber | FunctionFlags.AcceptsArrays, arguments, parent, flag) {
		}

		internal override void __n22961783c688a3947d7f4bb9( ref EvalContext.EvalArgs args, ReadOptions result ) {
			((IResultSink) result).ᜁ(__neaa93b72becc065d0664707f(ref args));
		}

		internal override void ខ( ref EvalContext.EvalArgs args, int index, IResultSink sink ) {
			sink.ᜁ(ComputeYearFractionByBasis(ref args, this.ᜂ(ref args, args.ᜧ()[index]), this.ᜂ(ref args, args.ᜧ()[index + 1]), this.ᜂ(ref args, args.ᜧ()[index + 2]), (this.ᜎ() == 4) ? this.ᜂ(ref args, args.ᜧ()[index + 3]) : 0, this.GetFlag()));
		}

		internal override void ៗ( ref EvalContext.EvalArgs args, ref Worksheet2.Cell cell ) {
			cell.SetNumber(ref args, ComputeYearFractionByBasis(ref args, this.ᜀ(ref args, fqn[0]), this.ᜀ(ref args, fqn[1]), this.ᜀ(ref args, fqn[2]), (this.ᜎ() == 4) ? this.ᜀ(ref args, fqn[3]) : 0, this.GetFlag()));
		}

		internal override double __neaa93b72becc065d0664707f( ref EvalContext.EvalArgs args ) {
			return ComputeYearFractionByBasis(ref args, this.ᜀ(ref args, fqn[0]), this.ᜀ(ref args, fqn[1]), this.ᜀ(ref args, fqn[2]), (this.ᜎ() == 4) ? this.ᜀ(ref args, fqn[3]) : 0, this.GetFlag());
		}

		internal static double ComputeYearFractionByBasis(ref EvalContext.EvalArgs args, int settlement, int maturity, int frequency, int basisCode, bool flag) {
			if ( !args.gve() ) {
				if ( !DateSpan.ᜁ(settlement, flag) || !DateSpan.ᜁ(maturity, flag) || settlement >= maturity || frequency < 1 || frequency > 4 || frequency == 3 || basisCode < 0 || basisCode > 4 ) {
					args.ᜀ( SpreadsheetGear.ValueError.Num );
					return 0.0;
				}
				DateValue start = default( DateValue );
				DateValue end = default( DateValue );
				start.SetSerial( settlement, flag );
				end.SetSerial( maturity, flag );
				DateValue.DayCountBasis basis = (DateValue.DayCountBasis) basisCode;
				double fraction = DateValue.YearFractionByBasis(start, end, frequency, basis, flag, true);
				if ( fraction < 0.0 ) {
					args.ᜀ( SpreadsheetGear.ValueError.Num );
					return 0.0;
				}
				return args.ᜈ( fraction );
			}
			return 0.0;
		}
	}
	/// <summary>
	/// Same arguments and checks. Basis is validated but takes no part in the result.
	/// </summary>
	internal class CoupNcdFunction : FunctionBase {
		internal CoupNcdFunction(EvalContext context, FormulaEvaluator.NodeKind kind, EvalResult[] arguments, EvalResult parent, bool flag) : base(context, kind, FunctionFlags.ReturnsNumber | FunctionFlags.AcceptsArrays, arguments, parent, flag) {
		}

		internal override void __n22961783c688a3947d7f4bb9(ref EvalContext.EvalArgs args, ReadOptions result) {
			((IResultSink)result).ᜁ(__neaa93b72becc065d0664707f(ref args));
		}

		internal override void ខ(ref EvalContext.EvalArgs args, int index, IResultSink sink) {
			sink.ᜁ(ComputeMonthsBetween(ref args, this.ᜂ(ref args, args.ᜧ()[index]), this.ᜂ(ref args, args.ᜧ()[index + 1]), this.ᜂ(ref args, args.ᜧ()[index + 2]), (this.ᜎ() == 4) ? this.ᜂ(ref args, args.ᜧ()[index + 3]) : 0, this.GetFlag()));
		}

		internal override void ៗ(ref EvalContext.EvalArgs args, ref Worksheet2.Cell cell) {
			cell.SetNumber(ref args, ComputeMonthsBetween(ref args, this.ᜀ(ref args, fqn[0]), this.ᜀ(ref args, fqn[1]), this.ᜀ(ref args, fqn[2]), (this.ᜎ() == 4) ? this.ᜀ(ref args, fqn[3]) : 0, this.GetFlag()));
		}

		internal override double __neaa93b72becc065d0664707f(ref EvalContext.EvalArgs args) {
			return ComputeMonthsBetween(ref args, this.ᜀ(ref args, fqn[0]), this.ᜀ(ref args, fqn[1]), this.ᜀ(ref args, fqn[2]), (this.ᜎ() == 4) ? this.ᜀ(ref args, fqn[3]) : 0, this.GetFlag());
		}

		/// <summary>
		/// Returns the serial number of the next coupon date after settlement on the schedule that ends at
		/// maturity.
		/// </summary>
		internal static double ComputeMonthsBetween(ref EvalContext.EvalArgs args, int settlement, int maturity, int frequency, int basisCode, bool flag) {
			if ( !args.gve() ) {
				if ( !DateSpan.ᜁ(settlement, flag) || !DateSpan.ᜁ(maturity, flag) || settlement >= maturity || frequency < 1 || frequency > 4 || frequency == 3 || basisCode < 0 || basisCode > 4 )
				{
					args.ᜀ( SpreadsheetGear.ValueError.Num );
					return 0.0;
				}
				DateValue start = default( DateValue );
				DateValue end = default( DateValue );
				DateValue next = default( DateValue );
				start.SetSerial(settlement, flag);
				end.SetSerial(maturity, flag);
				// No negative check follows; the serial left in next by SetToNextCouponDate is
				// returned as a double.
				next.SetToNextCouponDate(start, end, frequency, flag);
				return args.ᜈ((double) next.GetSerial());
			}
			return 0.0;
		}
	}
	/// <summary>
	/// Same arguments and checks, returning the count from DateValue.CountCouponPeriods.
	/// </summary>
	internal class CoupNumFunction : FunctionBase {
		internal CoupNumFunction(EvalContext context, FormulaEvaluator.NodeKind kind, EvalResult[] arguments, EvalResult parent, bool flag) : base(context, kind, FunctionFlags.ReturnsNumber | FunctionFlags.AcceptsArrays, arguments, parent, flag) {
		}

		internal override void __n22961783c688a3947d7f4bb9(ref EvalContext.EvalArgs args, ReadOptions result) {
			((IResultSink)result).ᜁ(__neaa93b72becc065d0664707f(ref args));
		}

		internal override void ខ(ref EvalContext.EvalArgs args, int index, IResultSink sink) {
			sink.ᜁ(ComputeMonthsDifference(ref args, this.ᜂ(ref args, args.ᜧ()[index]), this.ᜂ(ref args, args.ᜧ()[index + 1]), this.ᜂ(ref args, args.ᜧ()[index + 2]), (this.ᜎ() == 4) ? this.ᜂ(ref args, args.ᜧ()[index + 3]) : 0, this.GetFlag()));
		}

		internal override void ៗ(ref EvalContext.EvalArgs args, ref Worksheet2.Cell cell) {
			cell.SetNumber(ref args, ComputeMonthsDifference(ref args, this.ᜀ(ref args, fqn[0]), this.ᜀ(ref args, fqn[1]), this.ᜀ(ref args, fqn[2]), (this.ᜎ() == 4) ? this.ᜀ(ref args, fqn[3]) : 0, this.GetFlag()));
		}

		internal override double __neaa93b72becc065d0664707f(ref EvalContext.EvalArgs args) {
			return ComputeMonthsDifference(ref args, this.ᜀ(ref args, fqn[0]), this.ᜀ(ref args, fqn[1]), this.ᜀ(ref args, fqn[2]), (this.ᜎ() == 4) ? this.ᜀ(ref args, fqn[3]) : 0, this.GetFlag());
		}

		internal static double ComputeMonthsDifference(ref EvalContext.EvalArgs args, int settlement, int maturity, int frequency, int basisCode, bool flag) {
			if ( !args.gve() ) {
				if ( !DateSpan.ᜁ(settlement, flag) || !DateSpan.ᜁ(maturity, flag) || settlement >= maturity || frequency < 1 || frequency > 4 || frequency == 3 || basisCode < 0 || basisCode > 4 ) {
					args.ᜀ( SpreadsheetGear.ValueError.Num );
					return 0.0;
				}
				DateValue start = default( DateValue );
				DateValue end = default( DateValue );
				start.SetSerial(settlement, flag);
				end.SetSerial(maturity, flag);
				// A non-negative count is returned directly, and a negative one sets a Num error.
				int count = DateValue.CountCouponPeriods(start, end, frequency, flag);
				if ( count < 0 ) {
					args.ᜀ( SpreadsheetGear.ValueError.Num );
				} else {
					return args.ᜈ(count);
				}
				double accrualDays = AccrualDaysFunction.Evaluate(ref args, settlement, maturity, frequency, basisCode, flag);
				DateSpan span = default( DateSpan );
				span.ᜃ((double) maturity, flag);
				int endYear = span.gnq();
				int endMonth = span.ᜎ();
				span.ᜃ(accrualDays, flag);
				int startYear = span.gnq();
				int startMonth = span.ᜎ();
				return args.ᜈ((double) ((12 * (endYear - startYear) + (endMonth - startMonth)) * frequency / 12));
			}
			return 0.0;
		}
	}
	internal partial class AccrualDaysFunction : FunctionBase {
		/// <summary>
		/// The three entry points call the static Evaluate with settlement, maturity, frequency and
		/// a basis that is 0 unless this.ᜎ() returns 4. CoupNumFunction also calls Evaluate
		/// directly.
		/// </summary>
		internal AccrualDaysFunction(EvalContext context, FormulaEvaluator.NodeKind kind, EvalResult[] arguments, EvalResult parent, bool flag) : base(context, kind, FunctionFlags.ReturnsNumber | FunctionFlags.AcceptsArrays, arguments, parent, flag) {
		}

		internal override void __n22961783c688a3947d7f4bb9(ref EvalContext.EvalArgs args, ReadOptions result) {
			((IResultSink)result).ᜁ(__neaa93b72becc065d0664707f(ref args));
		}

		internal override void ខ(ref EvalContext.EvalArgs args, int index, IResultSink sink) {
			sink.ᜁ(Evaluate(ref args, this.ᜂ(ref args, args.ᜧ()[index]), this.ᜂ(ref args, args.ᜧ()[index + 1]), this.ᜂ(ref args, args.ᜧ()[index + 2]), (this.ᜎ() == 4) ? this.ᜂ(ref args, args.ᜧ()[index + 3]) : 0, this.GetFlag()));
		}

		internal override void ៗ(ref EvalContext.EvalArgs args, ref Worksheet2.Cell cell) {
			cell.SetNumber(ref args, Evaluate(ref args, this.ᜀ(ref args, fqn[0]), this.ᜀ(ref args, fqn[1]), this.ᜀ(ref args, fqn[2]), (this.ᜎ() == 4) ? this.ᜀ(ref args, fqn[3]) : 0, this.GetFlag()));
		}

		internal override double __neaa93b72becc065d0664707f(ref EvalContext.EvalArgs args) {
			return Evaluate(ref args, this.ᜀ(ref args, fqn[0]), this.ᜀ(ref args, fqn[1]), this.ᜀ(ref args, fqn[2]), (this.ᜎ() == 4) ? this.ᜀ(ref args, fqn[3]) : 0, this.GetFlag());
		}
	}
}
