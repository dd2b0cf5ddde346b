using System;

internal partial class Calc {
	internal partial class BondPriceFunction : FunctionBase {
		/// <summary>
		/// Adds up coupon periods from A_1 to A_3 as fractions of a period, with A_2 as the first
		/// coupon date. It then scales that count by A_5 * A_4 / A_6, the amount for one whole
		/// period.
		/// </summary>
		private double ComputeBondPrice( ref EvalContext.EvalArgs A_0, int A_1, int A_2, int A_3, double A_4, double A_5, int A_6, int A_7, bool A_8 ) {
			if ( !A_0.gve() ) {
				bool flag = this.GetFlag();
				// Serials must be valid and nonzero, A_1 must be before A_3, A_4 and A_5 must be
				// positive, A_6 must be 1, 2 or 4, and basis A_7 must be in 0..4. Anything else
				// gives a Num error. A_2 is not ordered against the other dates here.
				if ( (!DateSpan.ᜁ(A_1, flag) || !DateSpan.ᜁ(A_2, flag) || !DateSpan.ᜁ(A_3, flag)) || (A_1 == 0 || A_2 == 0 || A_3 == 0) || (A_1 >= A_3 || A_4 <= 0.0 || A_5 <= 0.0 || A_6 < 1 || A_6 > 4 || A_6 == 3 || A_7 < 0 || A_7 > 4) )
				{
					A_0.ᜀ( SpreadsheetGear.ValueError.Num );
					return 0.0;
				}
				DateValue.DayCountBasis basis = (DateValue.DayCountBasis) A_7;
				DateValue current = new DateValue();
				DateValue end = new DateValue();
				DateValue firstCoupon = new DateValue();
				current.SetSerial( A_1, flag );
				end.SetSerial( A_3, flag );
				firstCoupon.SetSerial( A_2, flag );
				double total = 0.0;
				// Unless A_8 is set, the whole periods between A_1 and A_2 beyond the first are
				// subtracted up front.
				if ( !A_8 )
				{
					// Month count with a borrow: November 2020 to February 2021 gives -9 months
					// and 1 year, which becomes 3 months.
					int months = firstCoupon.GetMonth() - current.GetMonth();
					int years = firstCoupon.GetYear() - current.GetYear();
					if ( months < 0 )
					{
						months += 12;
						years--;
					}
					months += years * 12;
					// For semiannual dates that fall late in February or August, the month count
					// drops by one for the day pairs listed. firstYear..lastYear are the years
					// whose February lies strictly between the two dates. A span whose only such
					// February is a leap year is handled on its own.
					if ( A_6 == 2 && (current.GetMonth() == 8 || current.GetMonth() == 2) && (firstCoupon.GetMonth() == 8 || firstCoupon.GetMonth() == 2) && current.GetDay() > 28 && firstCoupon.GetDay() > 28 )
					{
						int firstYear = current.GetYear() + 1;
						int lastYear = firstCoupon.GetYear() - ((firstCoupon.GetMonth() == 8) ? 0 : 1);
						bool singleLeapYear = firstYear == lastYear && DateValue.IsLeapYear(firstYear);
						if ( lastYear - firstYear >= 0 )
						{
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
					// Same adjustment for quarterly dates in months with month % 3 == 2 (February,
					// May, August, November). A day-30 coupon in November is left out of the
					// day-30 cases.
					if ( A_6 == 4 && current.GetDay() > 28 && firstCoupon.GetDay() > 28 && current.GetMonth() % 3 == 2 && firstCoupon.GetMonth() % 3 == 2 )
					{
						int firstYear2 = current.GetYear() + 1;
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
					// A coupon day earlier than the settlement day leaves the last month
					// incomplete, unless the coupon is the last day of its month. Example: Jan 20
					// to Jul 15 counts 5 months, not 6.
					if ( firstCoupon.GetDay() < current.GetDay() && firstCoupon.GetDay() != firstCoupon.GetDaysInCurrentMonth() )
					{
						months--;
					}
					// Integer division: 18 months at frequency 2 gives 3 periods, so total starts
					// at -2.
					int periods = months * A_6 / 12;
					if ( periods > 1 )
					{
						total -= (double) (periods - 1);
					}
				}
				DateValue next = default( DateValue );
				double accrued = 0.0;
				double periodLength = 0.0;
				// Settlement is before the first coupon, so walk the period(s) ending at A_2 and
				// add the accrued share of each.
				if ( current.GetSerial() < firstCoupon.GetSerial() )
				{
					DateValue period = new DateValue();
					period.SetToPrevCouponDate( current, firstCoupon, A_6, flag );
					while ( period.GetSerial() < firstCoupon.GetSerial() )
					{
						accrued = 0.0;
						periodLength = period.ComputeYearFraction( firstCoupon, A_6, basis, flag, false );
						next.SetToNextCouponDate( current, firstCoupon, A_6, flag );
						// Stepping coupon dates may leave an error on A_0; return 0.0 at once in
						// that case.
						if ( A_0.gve() ) {
							return 0.0;
						}
						if ( period.GetSerial() == current.GetSerial() ) {
							if ( next.GetSerial() <= end.GetSerial() ) {
								// For ActualActual, Actual360 and Actual365 the accrued part comes
								// from YearFractionByBasis when the next coupon is maturity or A_8
								// is clear. Otherwise it is the full period length.
								if ( (basis == DateValue.DayCountBasis.ActualActual || basis == DateValue.DayCountBasis.Actual360 || basis == DateValue.DayCountBasis.Actual365) && ( next.GetSerial() == end.GetSerial() || !A_8 ) ) {
									accrued = DateValue.YearFractionByBasis(current, firstCoupon, A_6, basis, flag, true);
								} else {
									accrued = periodLength;
								}
							} else {
								accrued = current.Difference(end, basis);
							}
						} else if ( next.GetSerial() <= end.GetSerial() ) {
							accrued = current.Difference(next, basis);
						} else {
							accrued = current.Difference(end, basis);
						}
						// accrued and periodLength are in the same units, so the ratio is the
						// share of a period: 0.25 over 0.5 adds 0.5.
						total += accrued / periodLength;
						period = next;
						current = next;
						if ( current.GetSerial() >= end.GetSerial() ) {
							break;
						}
					}
				}
				// A_6 is limited to 1, 2 or 4, so the step is exactly 12, 6 or 3 months.
				int monthStep = 12 / A_6;
				next = firstCoupon;
				// Steps coupon dates from A_2 until past A_3. The last period is cut off at A_3.
				while ( current.GetSerial() <= end.GetSerial() ) {
					int month = next.GetMonth() + monthStep;
					int year = next.GetYear() + ((month > 12) ? 1 : 0);
					// Coupon dates stop at year 9999, so running past it gives a Num error.
					if ( year > 9999 ) {
						A_0.ᜀ( SpreadsheetGear.ValueError.Num );
						return 0.0;
					}
					if ( month > 12 ) {
						month -= 12;
					}
					int day = next.GetDay();
					// A coupon on the last day of its month stays on month end: Feb 28 2021 steps
					// to Aug 31 2021. Other days are clamped to the target month's length: Aug 31
					// 2021 steps to Feb 28 2022.
					if ( next.GetDay() == next.GetDaysInCurrentMonth() ) {
						day = DateValue.DaysInMonth1900( month, year );
					} else if ( day > DateValue.DaysInMonth1900( month, year ) ) {
						day = DateValue.DaysInMonth1900( month, year );
					}
					next.TrySetDate( year, month, day, flag );
					accrued = 0.0;
					periodLength = current.ComputeYearFraction( next, A_6, basis, flag, false );
					if ( next.GetSerial() <= end.GetSerial() ) {
						accrued = periodLength;
					} else {
						accrued = current.Difference( end, basis );
					}
					total += accrued / periodLength;
					current = next;
				}
				// With A_4 = 0.06, A_5 = 1000 and A_6 = 2, one period is worth 30, so a total of
				// 2.5 gives 75.
				return A_0.ᜈ( A_5 * (A_4 / ((double) A_6)) * total );
			}
			return 0.0;
		}
	}
	/// <summary>
	/// Interest accrued at maturity: rate times par times the year fraction between the two dates.
	/// Par falls back to 1000.0 and basis to 0.
	/// </summary>
	internal class AccrintMFunction : FunctionBase {
		internal AccrintMFunction( EvalContext A_0, FormulaEvaluator.NodeKind A_1, EvalResult[] A_2, EvalResult A_3, bool A_4 ) : base(A_0, A_1, FunctionFlags.ReturnsNumber | FunctionFlags.AcceptsArrays, A_2, A_3, A_4) {
		}

		internal override void __n22961783c688a3947d7f4bb9( ref EvalContext.EvalArgs A_0, ReadOptions A_1 ) {
			((IResultSink) A_1).ᜁ(__neaa93b72becc065d0664707f(ref A_0));
		}

		internal override void ខ( ref EvalContext.EvalArgs A_0, int A_1, IResultSink A_2 ) {
			// Par falls back to 1000.0 when that argument is left empty.
			double par = (A_0.ᜧ()[A_1 + 3].ᜩ()) ? 1000.0 : this.ᜄ(ref A_0, A_0.ᜧ()[A_1 + 3]);
			A_2.ᜁ(this.ComputeDiscountValue(ref A_0, this.ᜂ(ref A_0, A_0.ᜧ()[A_1]), this.ᜂ(ref A_0, A_0.ᜧ()[A_1 + 1]), this.ᜄ(ref A_0, A_0.ᜧ()[A_1 + 2]), par, (this.ᜎ() == 5) ? this.ᜂ(ref A_0, A_0.ᜧ()[A_1 + 4]) : 0));
		}

		internal override void ៗ( ref EvalContext.EvalArgs A_0, ref Worksheet2.Cell A_1 ) {
			A_1.SetNumber(ref A_0, this.ComputeDiscountValue(ref A_0, this.ᜀ(ref A_0, fqn[0]), this.ᜀ(ref A_0, fqn[1]), this.ᜂ(ref A_0, fqn[2]), (this.ᜎ() > 3) ? this.ᜂ(ref A_0, fqn[3], 1000.0) : 1000.0, (this.ᜎ() == 5) ? this.ᜀ(ref A_0, fqn[4]) : 0));
		}

		internal override double __neaa93b72becc065d0664707f( ref EvalContext.EvalArgs A_0 ) {
			return this.ComputeDiscountValue(ref A_0, this.ᜀ(ref A_0, fqn[0]), this.ᜀ(ref A_0, fqn[1]), this.ᜂ(ref A_0, fqn[2]), (this.ᜎ() > 3) ? this.ᜂ(ref A_0, fqn[3], 1000.0) : 1000.0, (this.ᜎ() == 5) ? this.ᜀ(ref A_0, fqn[4]) : 0);
		}

		/// <summary>
		/// Dates must be valid, nonzero and ordered, rate and par must be positive, and basis must
		/// be in 0..4. Example: 0.1 * 1000 * 0.5 = 50.
		/// </summary>
		private double ComputeDiscountValue( ref EvalContext.EvalArgs A_0, int A_1, int A_2, double A_3, double A_4, int A_5 ) {
			if ( !A_0.gve() ) {
				bool flag = this.GetFlag();
				int start = A_1;
				int end = A_2;
				if ( DateSpan.ᜁ(A_1, flag) && DateSpan.ᜁ(A_2, flag) && start != 0 && end != 0 && start < end && A_3 > 0.0 && A_4 > 0.0 && A_5 >= 0 && A_5 <= 4 )
				{
					return A_0.ᜈ( A_3 * A_4 * YearFracFunction.CalculateYearFrac(ref A_0, start, end, A_5, flag) );
				}
				A_0.ᜀ( SpreadsheetGear.ValueError.Num );
			}
			return 0.0;
		}
	}
	/// <summary>
	/// Cumulative interest paid over a range of payment periods, computed by
	/// ComputeCumulativeInterest with true.
	/// </summary>
	internal class CumIPmtFunction : ValueWriter {
		internal CumIPmtFunction(EvalContext A_0, FormulaEvaluator.NodeKind A_1, EvalResult[] A_2, EvalResult A_3) : base(A_0, A_1, FunctionFlags.ReturnsNumber | FunctionFlags.AcceptsArrays, A_2, A_3) {
		}

		internal override void __n22961783c688a3947d7f4bb9(ref EvalContext.EvalArgs A_0, ReadOptions A_1) {
			((IResultSink)A_1).ᜁ(__neaa93b72becc065d0664707f(ref A_0));
		}

		internal override void ខ(ref EvalContext.EvalArgs A_0, int A_1, IResultSink A_2) {
			A_2.ᜁ(ComputeCumulativeInterest(ref A_0, this.ᜄ(ref A_0, A_0.ᜧ()[A_1]), this.ᜄ(ref A_0, A_0.ᜧ()[A_1 + 1]), this.ᜄ(ref A_0, A_0.ᜧ()[A_1 + 2]), this.ᜄ(ref A_0, A_0.ᜧ()[A_1 + 3]), this.ᜄ(ref A_0, A_0.ᜧ()[A_1 + 4]), this.ᜄ(ref A_0, A_0.ᜧ()[A_1 + 5]), true));
		}

		internal override void ៗ(ref EvalContext.EvalArgs A_0, ref Worksheet2.Cell A_1) {
			A_1.SetNumber(ref A_0, ComputeCumulativeInterest(ref A_0, this.ᜂ(ref A_0, fqn[0]), this.ᜂ(ref A_0, fqn[1]), this.ᜂ(ref A_0, fqn[2]), this.ᜂ(ref A_0, fqn[3]), this.ᜂ(ref A_0, fqn[4]), this.ᜂ(ref A_0, fqn[5]), true));
		}

		internal override double __neaa93b72becc065d0664707f(ref EvalContext.EvalArgs A_0) {
			return ComputeCumulativeInterest(ref A_0, this.ᜂ(ref A_0, fqn[0]), this.ᜂ(ref A_0, fqn[1]), this.ᜂ(ref A_0, fqn[2]), this.ᜂ(ref A_0, fqn[3]), this.ᜂ(ref A_0, fqn[4]), this.ᜂ(ref A_0, fqn[5]), true);
		}

		internal static double ComputeCumulativeInterest( ref EvalContext.EvalArgs A_0, double A_1, double A_2, double A_3, double A_4, double A_5, double A_6, bool A_7 ) {
			if ( !A_0.gve() ) {
				// Rate and present value must be positive, 1 <= start <= end <= A_2, type A_6 must
				// be 0 or 1, and end may be at most 2147483646.
				if ( A_1 <= 0.0 || A_2 < A_5 || A_3 <= 0.0 || A_4 < 1.0 || A_5 < A_4 || (A_6 != 0.0 && A_6 != 1.0 || A_5 > 2147483646.0) ) {
					A_0.ᜀ( SpreadsheetGear.ValueError.Num );
					return 0.0;
				}
				// The payment is computed with a future value of 0 and checked for an error before
				// any balance is used.
				double payment = Amortization.ᜀ(ref A_0, A_1, A_2, A_3, 0.0, A_6);
				if ( !A_0.gve() )
				{
					double ratePlusOne = 1.0 + A_1;
					// Fractional periods are narrowed to whole ones: start 1.5 becomes 2 and end
					// 4.7 becomes 4. If both lie inside one period, as with 2.2 and 2.7, the count
					// used below is zero.
					double firstPeriod = Math.Ceiling( A_4 );
					double lastPeriod = Math.Floor( A_5 );
					double startBalance = 0.0;
					// Starting from period 1 means the start balance is the negated present value.
					// Otherwise it is the balance after firstPeriod - 1 periods.
					if ( firstPeriod == 1.0 )
					{
						startBalance = 0.0 - A_3;
					}
					else if ( A_6 == 0.0 )
					{
						startBalance = AnnuityFunction.ComputeAnnuity(ref A_0, A_1, firstPeriod - 1.0, payment, A_3, A_6);
					}
					else
					{
						// With payments at the start of each period (type 1), both balances are
						// divided by 1 + rate.
						startBalance = AnnuityFunction.ComputeAnnuity(ref A_0, A_1, firstPeriod - 1.0, payment, A_3, A_6) / ratePlusOne;
					}
					double endBalance = AnnuityFunction.ComputeAnnuity(ref A_0, A_1, lastPeriod, payment, A_3, A_6);
					if ( A_6 != 0.0 )
					{
						endBalance /= ratePlusOne;
					}
					// Principal is the drop in balance between the two periods. Interest is the
					// rest of the payments made: periods 2..4 count 3 payments.
					double principal = startBalance - endBalance;
					double interest = (lastPeriod - firstPeriod + 1.0) * payment - principal;
					// A_7 selects interest; CumPrincFunction calls this with false to get
					// principal.
					double result = (A_7 ? interest : principal);
					return A_0.ᜈ(result);
				}
			}
			return 0.0;
		}
	}
	/// <summary>
	/// Cumulative principal over a range of payment periods. It shares
	/// CumIPmtFunction.ComputeCumulativeInterest and passes false.
	/// </summary>
	internal class CumPrincFunction : ValueWriter {
		internal CumPrincFunction(EvalContext A_0, FormulaEvaluator.NodeKind A_1, EvalResult[] A_2, EvalResult A_3) : base(A_0, A_1, FunctionFlags.ReturnsNumber | FunctionFlags.AcceptsArrays, A_2, A_3) {
		}

		internal override void __n22961783c688a3947d7f4bb9(ref EvalContext.EvalArgs A_0, ReadOptions A_1) {
			((IResultSink)A_1).ᜁ(__neaa93b72becc065d0664707f(ref A_0));
		}

		internal override void ខ(ref EvalContext.EvalArgs A_0, int A_1, IResultSink A_2) {
			A_2.ᜁ(CumIPmtFunction.ComputeCumulativeInterest(ref A_0, this.ᜄ(ref A_0, A_0.ᜧ()[A_1]), this.ᜄ(ref A_0, A_0.ᜧ()[A_1 + 1]), this.ᜄ(ref A_0, A_0.ᜧ()[A_1 + 2]), this.ᜄ(ref A_0, A_0.ᜧ()[A_1 + 3]), this.ᜄ(ref A_0, A_0.ᜧ()[A_1 + 4]), this.ᜄ(ref A_0, A_0.ᜧ()[A_1 + 5]), false));
		}

		internal override void ៗ(ref EvalContext.EvalArgs A_0, ref Worksheet2.Cell A_1) {
			A_1.SetNumber(ref A_0, CumIPmtFunction.ComputeCumulativeInterest(ref A_0, this.ᜂ(ref A_0, fqn[0]), this.ᜂ(ref A_0, fqn[1]), this.ᜂ(ref A_0, fqn[2]), this.ᜂ(ref A_0, fqn[3]), this.ᜂ(ref A_0, fqn[4]), this.ᜂ(ref A_0, fqn[5]), false));
		}

		internal override double __neaa93b72becc065d0664707f(ref EvalContext.EvalArgs A_0) {
			return CumIPmtFunction.ComputeCumulativeInterest(ref A_0, this.ᜂ(ref A_0, fqn[0]), this.ᜂ(ref A_0, fqn[1]), this.ᜂ(ref A_0, fqn[2]), this.ᜂ(ref A_0, fqn[3]), this.ᜂ(ref A_0, fqn[4]), this.ᜂ(ref A_0, fqn[5]), false);
		}
	}
	internal class CoupDaysBsFunction : FunctionBase {
		internal CoupDaysBsFunction(EvalContext A_0, FormulaEvaluator.NodeKind A_1, EvalResult[] A_2, EvalResult A_3, bool A_4) : base(A_0, A_1, FunctionFlags.ReturnsNumber | FunctionFlags.AcceptsArrays, A_2, A_3, A_4) {
		}

		internal override void __n22961783c688a3947d7f4bb9(ref EvalContext.EvalArgs A_0, ReadOptions A_1) {
			((IResultSink)A_1).ᜁ(__neaa93b72becc065d0664707f(ref A_0));
		}

		internal override void ខ(ref EvalContext.EvalArgs A_0, int A_1, IResultSink A_2) {
			A_2.ᜁ(ComputeDaysBetween(ref A_0, this.ᜂ(ref A_0, A_0.ᜧ()[A_1]), this.ᜂ(ref A_0, A_0.ᜧ()[A_1 + 1]), this.ᜂ(ref A_0, A_0.ᜧ()[A_1 + 2]), (this.ᜎ() == 4) ? this.ᜂ(ref A_0, A_0.ᜧ()[A_1 + 3]) : 0, this.GetFlag()));
		}

		internal override void ៗ(ref EvalContext.EvalArgs A_0, ref Worksheet2.Cell A_1) {
			A_1.SetNumber(ref A_0, ComputeDaysBetween(ref A_0, this.ᜀ(ref A_0, fqn[0]), this.ᜀ(ref A_0, fqn[1]), this.ᜀ(ref A_0, fqn[2]), (this.ᜎ() == 4) ? this.ᜀ(ref A_0, fqn[3]) : 0, this.GetFlag()));
		}

		internal override double __neaa93b72becc065d0664707f(ref EvalContext.EvalArgs A_0) {
			return ComputeDaysBetween(ref A_0, this.ᜀ(ref A_0, fqn[0]), this.ᜀ(ref A_0, fqn[1]), this.ᜀ(ref A_0, fqn[2]), (this.ᜎ() == 4) ? this.ᜀ(ref A_0, fqn[3]) : 0, this.GetFlag());
		}

		internal static double ComputeDaysBetween( ref EvalContext.EvalArgs A_0, int A_1, int A_2, int A_3, int A_4, bool A_5 ) {
			if ( !A_0.gve() ) {
				// Same check as the other coupon functions: settlement before maturity, frequency
				// 1, 2 or 4, and basis 0..4.
				if ( !DateSpan.ᜁ(A_1, A_5) || !DateSpan.ᜁ(A_2, A_5) || A_1 >= A_2 || A_3 < 1 || A_3 > 4 || A_3 == 3 || A_4 < 0 || A_4 > 4 ) {
					A_0.ᜀ( SpreadsheetGear.ValueError.Num );
					return 0.0;
				}
				DateValue start = default( DateValue );
				DateValue end = default( DateValue );
				start.SetSerial( A_1, A_5 );
				end.SetSerial( A_2, A_5 );
				DateValue.DayCountBasis basis = (DateValue.DayCountBasis) A_4;
				int days = DateValue.CountDaysBetween(start, end, A_3, basis, A_5);
				// A negative day count from CountDaysBetween is also reported as a Num error.
				if ( days < 0.0 ) {
					A_0.ᜀ( SpreadsheetGear.ValueError.Num );
					return 0.0;
				}
				return A_0.ᜈ( days );
			}
			return 0.0;
		}
	}
    internal class CoupDaysFunction : FunctionBase {
		internal CoupDaysFunction( EvalContext A_0, FormulaEvaluator.NodeKind A_1, EvalResult[] A_2, EvalResult A_3, bool A_4 ) : base(A_0, A_1, FunctionFlags.ReturnsNumber | FunctionFlags.AcceptsArrays, A_2, A_3, A_4) {
		}

		internal override void __n22961783c688a3947d7f4bb9( ref EvalContext.EvalArgs A_0, ReadOptions A_1 ) {
			((IResultSink) A_1).ᜁ(__neaa93b72becc065d0664707f(ref A_0));
		}

		internal override void ខ( ref EvalContext.EvalArgs A_0, int A_1, IResultSink A_2 ) {
			A_2.ᜁ(ComputeYearFraction(ref A_0, this.ᜂ(ref A_0, A_0.ᜧ()[A_1]), this.ᜂ(ref A_0, A_0.ᜧ()[A_1 + 1]), this.ᜂ(ref A_0, A_0.ᜧ()[A_1 + 2]), (this.ᜎ() == 4) ? this.ᜂ(ref A_0, A_0.ᜧ()[A_1 + 3]) : 0, this.GetFlag()));
		}

		internal override void ៗ( ref EvalContext.EvalArgs A_0, ref Worksheet2.Cell A_1 ) {
			A_1.SetNumber(ref A_0, ComputeYearFraction(ref A_0, this.ᜀ(ref A_0, fqn[0]), this.ᜀ(ref A_0, fqn[1]), this.ᜀ(ref A_0, fqn[2]), (this.ᜎ() == 4) ? this.ᜀ(ref A_0, fqn[3]) : 0, this.GetFlag()));
		}

		internal override double __neaa93b72becc065d0664707f( ref EvalContext.EvalArgs A_0 ) {
			return ComputeYearFraction(ref A_0, this.ᜀ(ref A_0, fqn[0]), this.ᜀ(ref A_0, fqn[1]), this.ᜀ(ref A_0, fqn[2]), (this.ᜎ() == 4) ? this.ᜀ(ref A_0, fqn[3]) : 0, this.GetFlag());
		}

		internal static double ComputeYearFraction(ref EvalContext.EvalArgs A_0, int A_1, int A_2, int A_3, int A_4, bool A_5) {
			if ( !A_0.gve() ) {
				if ( !DateSpan.ᜁ(A_1, A_5) || !DateSpan.ᜁ(A_2, A_5) || A_1 >= A_2 || A_3 < 1 || A_3 > 4 || A_3 == 3 || A_4 < 0 || A_4 > 4 ) {
					A_0.ᜀ( SpreadsheetGear.ValueError.Num );
					return 0.0;
				}
				DateValue start = default( DateValue );
				DateValue end = default( DateValue );
				start.SetSerial( A_1, A_5 );
				end.SetSerial( A_2, A_5 );
				DateValue.DayCountBasis basis = (DateValue.DayCountBasis) A_4;
				double fraction = start.ComputeYearFraction(end, A_3, basis, A_5, true);
				// A negative year fraction is reported as a Num error rather than returned.
				if ( fraction < 0.0 ) {
					A_0.ᜀ( SpreadsheetGear.ValueError.Num );
					return 0.0;
				}
				return A_0.ᜈ( fraction );
			}
			return 0.0;
		}
	}
    internal class CoupDaysNcFunction : FunctionBase {
		internal CoupDaysNcFunction( EvalContext A_0, FormulaEvaluator.NodeKind A_1, EvalResult[] A_2, EvalResult A_3, bool A_4 ) : base(A_0, A_1, FunctionFlags.ReturnsNumber | FunctionFlags.AcceptsArrays, A_2, A_3, A_4) {
		}

		internal override void __n22961783c688a3947d7f4bb9( ref EvalContext.EvalArgs A_0, ReadOptions A_1 ) {
			((IResultSink) A_1).ᜁ(__neaa93b72becc065d0664707f(ref A_0));
		}

		internal override void ខ( ref EvalContext.EvalArgs A_0, int A_1, IResultSink A_2 ) {
			A_2.ᜁ(ComputeYearFractionByBasis(ref A_0, this.ᜂ(ref A_0, A_0.ᜧ()[A_1]), this.ᜂ(ref A_0, A_0.ᜧ()[A_1 + 1]), this.ᜂ(ref A_0, A_0.ᜧ()[A_1 + 2]), (this.ᜎ() == 4) ? this.ᜂ(ref A_0, A_0.ᜧ()[A_1 + 3]) : 0, this.GetFlag()));
		}

		internal override void ៗ( ref EvalContext.EvalArgs A_0, ref Worksheet2.Cell A_1 ) {
			A_1.SetNumber(ref A_0, ComputeYearFractionByBasis(ref A_0, this.ᜀ(ref A_0, fqn[0]), this.ᜀ(ref A_0, fqn[1]), this.ᜀ(ref A_0, fqn[2]), (this.ᜎ() == 4) ? this.ᜀ(ref A_0, fqn[3]) : 0, this.GetFlag()));
		}

		internal override double __neaa93b72becc065d0664707f( ref EvalContext.EvalArgs A_0 ) {
			return ComputeYearFractionByBasis(ref A_0, this.ᜀ(ref A_0, fqn[0]), this.ᜀ(ref A_0, fqn[1]), this.ᜀ(ref A_0, fqn[2]), (this.ᜎ() == 4) ? this.ᜀ(ref A_0, fqn[3]) : 0, this.GetFlag());
		}

		internal static double ComputeYearFractionByBasis(ref EvalContext.EvalArgs A_0, int A_1, int A_2, int A_3, int A_4, bool A_5) {
			if ( !A_0.gve() ) {
				if ( !DateSpan.ᜁ(A_1, A_5) || !DateSpan.ᜁ(A_2, A_5) || A_1 >= A_2 || A_3 < 1 || A_3 > 4 || A_3 == 3 || A_4 < 0 || A_4 > 4 ) {
					A_0.ᜀ( SpreadsheetGear.ValueError.Num );
					return 0.0;
				}
				DateValue start = default( DateValue );
				DateValue end = default( DateValue );
				start.SetSerial( A_1, A_5 );
				end.SetSerial( A_2, A_5 );
				DateValue.DayCountBasis basis = (DateValue.DayCountBasis) A_4;
				double fraction = DateValue.YearFractionByBasis(start, end, A_3, basis, A_5, true);
				// A negative fraction from YearFractionByBasis is reported as a Num error.
				if ( fraction < 0.0 ) {
					A_0.ᜀ( SpreadsheetGear.ValueError.Num );
					return 0.0;
				}
				return A_0.ᜈ( fraction );
			}
			return 0.0;
		}
	}
	internal class CoupNcdFunction : FunctionBase {
		internal CoupNcdFunction(EvalContext A_0, FormulaEvaluator.NodeKind A_1, EvalResult[] A_2, EvalResult A_3, bool A_4) : base(A_0, A_1, FunctionFlags.ReturnsNumber | FunctionFlags.AcceptsArrays, A_2, A_3, A_4) {
		}

		internal override void __n22961783c688a3947d7f4bb9(ref EvalContext.EvalArgs A_0, ReadOptions A_1) {
			((IResultSink)A_1).ᜁ(__neaa93b72becc065d0664707f(ref A_0));
		}

		internal override void ខ(ref EvalContext.EvalArgs A_0, int A_1, IResultSink A_2) {
			A_2.ᜁ(ComputeMonthsBetween(ref A_0, this.ᜂ(ref A_0, A_0.ᜧ()[A_1]), this.ᜂ(ref A_0, A_0.ᜧ()[A_1 + 1]), this.ᜂ(ref A_0, A_0.ᜧ()[A_1 + 2]), (this.ᜎ() == 4) ? this.ᜂ(ref A_0, A_0.ᜧ()[A_1 + 3]) : 0, this.GetFlag()));
		}

		internal override void ៗ(ref EvalContext.EvalArgs A_0, ref Worksheet2.Cell A_1) {
			A_1.SetNumber(ref A_0, ComputeMonthsBetween(ref A_0, this.ᜀ(ref A_0, fqn[0]), this.ᜀ(ref A_0, fqn[1]), this.ᜀ(ref A_0, fqn[2]), (this.ᜎ() == 4) ? this.ᜀ(ref A_0, fqn[3]) : 0, this.GetFlag()));
		}

		internal override double __neaa93b72becc065d0664707f(ref EvalContext.EvalArgs A_0) {
			return ComputeMonthsBetween(ref A_0, this.ᜀ(ref A_0, fqn[0]), this.ᜀ(ref A_0, fqn[1]), this.ᜀ(ref A_0, fqn[2]), (this.ᜎ() == 4) ? this.ᜀ(ref A_0, fqn[3]) : 0, this.GetFlag());
		}

		/// <summary>
		/// Returns the serial number of the next coupon date after A_1 on the schedule that ends at
		/// A_2.
		/// </summary>
		internal static double ComputeMonthsBetween(ref EvalContext.EvalArgs A_0, int A_1, int A_2, int A_3, int A_4, bool A_5) {
			if ( !A_0.gve() ) {
				if ( !DateSpan.ᜁ(A_1, A_5) || !DateSpan.ᜁ(A_2, A_5) || A_1 >= A_2 || A_3 < 1 || A_3 > 4 || A_3 == 3 || A_4 < 0 || A_4 > 4 )
				{
					A_0.ᜀ( SpreadsheetGear.ValueError.Num );
					return 0.0;
				}
				DateValue start = default( DateValue );
				DateValue end = default( DateValue );
				DateValue next = default( DateValue );
				start.SetSerial(A_1, A_5);
				end.SetSerial(A_2, A_5);
				next.SetToNextCouponDate(start, end, A_3, A_5);
				return A_0.ᜈ((double) next.GetSerial());
			}
			return 0.0;
		}
	}
	internal class CoupNumFunction : FunctionBase {
		internal CoupNumFunction(EvalContext A_0, FormulaEvaluator.NodeKind A_1, EvalResult[] A_2, EvalResult A_3, bool A_4) : base(A_0, A_1, FunctionFlags.ReturnsNumber | FunctionFlags.AcceptsArrays, A_2, A_3, A_4) {
		}

		internal override void __n22961783c688a3947d7f4bb9(ref EvalContext.EvalArgs A_0, ReadOptions A_1) {
			((IResultSink)A_1).ᜁ(__neaa93b72becc065d0664707f(ref A_0));
		}

		internal override void ខ(ref EvalContext.EvalArgs A_0, int A_1, IResultSink A_2) {
			A_2.ᜁ(ComputeMonthsDifference(ref A_0, this.ᜂ(ref A_0, A_0.ᜧ()[A_1]), this.ᜂ(ref A_0, A_0.ᜧ()[A_1 + 1]), this.ᜂ(ref A_0, A_0.ᜧ()[A_1 + 2]), (this.ᜎ() == 4) ? this.ᜂ(ref A_0, A_0.ᜧ()[A_1 + 3]) : 0, this.GetFlag()));
		}

		internal override void ៗ(ref EvalContext.EvalArgs A_0, ref Worksheet2.Cell A_1) {
			A_1.SetNumber(ref A_0, ComputeMonthsDifference(ref A_0, this.ᜀ(ref A_0, fqn[0]), this.ᜀ(ref A_0, fqn[1]), this.ᜀ(ref A_0, fqn[2]), (this.ᜎ() == 4) ? this.ᜀ(ref A_0, fqn[3]) : 0, this.GetFlag()));
		}

		internal override double __neaa93b72becc065d0664707f(ref EvalContext.EvalArgs A_0) {
			return ComputeMonthsDifference(ref A_0, this.ᜀ(ref A_0, fqn[0]), this.ᜀ(ref A_0, fqn[1]), this.ᜀ(ref A_0, fqn[2]), (this.ᜎ() == 4) ? this.ᜀ(ref A_0, fqn[3]) : 0, this.GetFlag());
		}

		internal static double ComputeMonthsDifference(ref EvalContext.EvalArgs A_0, int A_1, int A_2, int A_3, int A_4, bool A_5) {
			if ( !A_0.gve() ) {
				if ( !DateSpan.ᜁ(A_1, A_5) || !DateSpan.ᜁ(A_2, A_5) || A_1 >= A_2 || A_3 < 1 || A_3 > 4 || A_3 == 3 || A_4 < 0 || A_4 > 4 ) {
					A_0.ᜀ( SpreadsheetGear.ValueError.Num );
					return 0.0;
				}
				DateValue start = default( DateValue );
				DateValue end = default( DateValue );
				start.SetSerial(A_1, A_5);
				end.SetSerial(A_2, A_5);
				// A negative period count is reported as a Num error.
				int count = DateValue.CountCouponPeriods(start, end, A_3, A_5);
				if ( count < 0 ) {
					A_0.ᜀ( SpreadsheetGear.ValueError.Num );
				} else {
					return A_0.ᜈ(count);
				}
				double accrualDays = AccrualDaysFunction.Evaluate(ref A_0, A_1, A_2, A_3, A_4, A_5);
				DateSpan span = default( DateSpan );
				span.ᜃ((double) A_2, A_5);
				int endYear = span.gnq();
				int endMonth = span.ᜎ();
				span.ᜃ(accrualDays, A_5);
				int startYear = span.gnq();
				int startMonth = span.ᜎ();
				return A_0.ᜈ((double) ((12 * (endYear - startYear) + (endMonth - startMonth)) * A_3 / 12));
			}
			return 0.0;
		}
	}
	internal partial class AccrualDaysFunction : FunctionBase {
		internal AccrualDaysFunction(EvalContext A_0, FormulaEvaluator.NodeKind A_1, EvalResult[] A_2, EvalResult A_3, bool A_4) : base(A_0, A_1, FunctionFlags.ReturnsNumber | FunctionFlags.AcceptsArrays, A_2, A_3, A_4) {
		}

		internal override void __n22961783c688a3947d7f4bb9(ref EvalContext.EvalArgs A_0, ReadOptions A_1) {
			((IResultSink)A_1).ᜁ(__neaa93b72becc065d0664707f(ref A_0));
		}

		internal override void ខ(ref EvalContext.EvalArgs A_0, int A_1, IResultSink A_2) {
			A_2.ᜁ(Evaluate(ref A_0, this.ᜂ(ref A_0, A_0.ᜧ()[A_1]), this.ᜂ(ref A_0, A_0.ᜧ()[A_1 + 1]), this.ᜂ(ref A_0, A_0.ᜧ()[A_1 + 2]), (this.ᜎ() == 4) ? this.ᜂ(ref A_0, A_0.ᜧ()[A_1 + 3]) : 0, this.GetFlag()));
		}

		internal override void ៗ(ref EvalContext.EvalArgs A_0, ref Worksheet2.Cell A_1) {
			A_1.SetNumber(ref A_0, Evaluate(ref A_0, this.ᜀ(ref A_0, fqn[0]), this.ᜀ(ref A_0, fqn[1]), this.ᜀ(ref A_0, fqn[2]), (this.ᜎ() == 4) ? this.ᜀ(ref A_0, fqn[3]) : 0, this.GetFlag()));
		}

		internal override double __neaa93b72becc065d0664707f(ref EvalContext.EvalArgs A_0) {
			return Evaluate(ref A_0, this.ᜀ(ref A_0, fqn[0]), this.ᜀ(ref A_0, fqn[1]), this.ᜀ(ref A_0, fqn[2]), (this.ᜎ() == 4) ? this.ᜀ(ref A_0, fqn[3]) : 0, this.GetFlag());
		}
	}
}
