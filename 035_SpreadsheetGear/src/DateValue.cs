internal partial class Calc
{
	/// <summary>
	///	Date value that caches both its serial day and its year, month and day parts.
	/// </summary>
	internal partial struct DateValue
	{
		/// <summary>
		/// Bit flags that record which representation is current. HasSerial means serialDay is
		/// valid, HasFields means year, month and day are valid, and both bits together mean the
		/// two agree. Empty means neither, and the Update methods then treat the date as serial 0.
		/// </summary>
		private enum DateCacheState
		{
			Empty		= 0,
			HasSerial	= 1,
			HasFields	= 2,
		};
		/// <summary>
		/// The numeric values 0 to 4 matter because YearFracFunction casts the user's basis integer
		/// straight to this enum after checking that range.
		/// </summary>
		internal enum DayCountBasis
		{
			UsNasd30360		= 0,
			ActualActual	= 1,
			Actual360		= 2,
			Actual365		= 3,
			European30360	= 4
		};
		#region Local Vars
		/// <summary>
		/// Month lengths for a non-leap year, indexed by month number 1 to 12, with slot 0 as
		/// padding so no offset is needed.
		/// </summary>
		private static byte[] DaysInMonth =
				{
					0,	// 0 is ignored
					31,	// Jan
					28,	// Feb
					31,	// Mar
					30,	// Apr
					31,	// May
					30,	// Jun
					31,	// Jul
					31,	// Aug
					30,	// Sep
					31,	// Oct
					30,	// Nov
					31 // Dec
				};
		/// <summary>
		/// Days in a non-leap year before each month: entry m is the total of months 1 to m. Entry
		/// month-1 is the offset of a month's first day, and entry 12 is 365, which bounds the
		/// month search in UpdateFields.
		/// </summary>
		private static short[] cumulativeMonthDays =
				{
					0,
					31,
					59,
					90,
					120,
					151,
					181,
					212,
					243,
					273,
					304,
					334,
					365
				};
		#endregion
		#region Local Functions

		/// <summary>
		/// Computes the number of days in the coupon period that contains this date.
		/// </summary>
		internal double ComputeYearFraction(DateValue maturity, int frequency, DayCountBasis basis, bool is1904, bool exact)
		{
			double rc = 0d;

			switch (basis)
			{
				// The 30/360 and Actual/360 bases give a fixed share of a 360-day year, for
				// example 180 for frequency 2 or 90 for frequency 4.
				case DayCountBasis.UsNasd30360:
				case DayCountBasis.Actual360:
				case DayCountBasis.European30360:
					rc = 360d / frequency;
					break;
				case DayCountBasis.ActualActual:
				{
					// Actual/actual first looks up the coupon date on or before this date. The
					// previousSerial > 0 tests below decide whether one was found;
					// SetToPrevCouponDate passes 0 to SetSerial when the coupon year falls before
					// 1900.
					DateValue previous = default(DateValue);
					previous.SetToPrevCouponDate(this, maturity, frequency, is1904);
					int previousSerial = previous.GetSerial();
					if (exact && previousSerial > 0)
					{
						DateValue next = default(DateValue);
						next.SetToNextCouponDate(this, maturity, frequency, is1904);
						// Annual coupons: the period is 366 days when the year after the previous
						// coupon spans a 29 February, or in the listed end-of-February cases
						// involving maturity and this date. Otherwise it is 365.
						if (frequency == 1)
						{
							if ((previous.GetMonth() >= 3 && previous.GetYear() < 9999 && IsLeapYear(previous.GetYear() + 1)
									|| (previous.GetMonth() == 1 || previous.GetMonth() == 2 && previous.GetDay() < 29) && IsLeapYear(previous.GetYear()))
								&& (maturity.GetMonth() != 2 || maturity.GetDay() != 28 || maturity.GetYear() <= 1904 || !IsLeapYear(maturity.GetYear() - 1)
									|| (GetMonth() < 3 && (GetMonth() != 2 || GetDay() != 29) || GetYear() != maturity.GetYear() - 1) && GetYear() != maturity.GetYear())
								&& (maturity.GetMonth() != 2 || maturity.GetDay() != 28 || !IsLeapYear(maturity.GetYear())
									|| (!IsLeapYear(GetYear()) || GetMonth() < 3 && (GetMonth() != 2 || GetDay() != 29))
										&& (!IsLeapYear(GetYear() - 1) || GetMonth() != 1 && (GetMonth() != 2 || GetDay() > 27))))
							{
								rc = 366d;
							}
							else if (GetMonth() == 2 && GetDay() == 28 && IsLeapYear(GetYear()) && maturity.GetMonth() == 2 && maturity.GetDay() == maturity.GetDaysInCurrentMonth())
							{
								rc = 366d;
							}
							else if (maturity.GetMonth() == 2 && maturity.GetDay() == 29
								&& ((GetMonth() == 2 && GetDay() >= 28 || GetMonth() >= 3) && GetYear() == maturity.GetYear() - 1 || GetYear() == maturity.GetYear()))
							{
								rc = 366d;
							}
							else
							{
								rc = 365d;
							}
						}
						else
						{
							// Other frequencies start from the actual gap between the surrounding
							// coupon dates. When maturity is at a late month day where
							// end-of-month stepping can shift the day, the loop below replaces
							// this by walking back from maturity.
							rc = next.GetSerial() - previousSerial;
							int monthStep = frequency == 2 ? 6 : 3;
							// Enters for maturity days of 28 or later that are either day 30 or
							// later, or fall in February or August for semiannual coupons, or in
							// February, May, August or November for quarterly ones.
							if ((maturity.GetDay() < 1 || maturity.GetDay() > 27)
								&& (maturity.day >= 30 || (frequency != 2 || maturity.GetMonth() == 2 || maturity.GetMonth() == 8) && (frequency != 4 || (maturity.GetMonth() + 1) % 3 == 0)))
							{
								DateValue current = maturity;
								DateValue candidate = default(DateValue);
								bool clipped = false;
								int clipDay = 31;
								// Each pass steps back monthStep months from current to candidate,
								// adjusting the day to the target month. It stops once this date
								// lies on or after candidate and before current; otherwise current
								// becomes candidate and the walk continues from the earlier date.
								while (true)
								{
									int currentDay = current.GetDay();
									int targetMonth = current.GetMonth() - monthStep;
									int targetYear = current.GetYear();
									if (targetMonth < 1)
									{
										targetMonth += 12;
										targetYear--;
										// Stops before the epoch year of the active date system,
										// leaving rc as the next-minus-previous gap computed
										// above.
										if (targetYear < (is1904 ? 1904 : 1900))
										{
											break;
										}
									}
									bool inPeriod;
									// After a month-end step into a longer month, clipDay holds
									// the shorter day first reached. Later steps keep the day at
									// clipDay or at the target month's end instead of returning to
									// the longer day.
									if (clipped)
									{
										if (currentDay > clipDay)
										{
											candidate.TrySetDate(current.GetYear(), current.GetMonth(), clipDay, is1904);
											inPeriod = IsDateBetween(candidate, current);
											if (inPeriod)
											{
												candidate.TrySetDate(targetYear, targetMonth, Calc.MonthLengthByLeapRule(targetYear, targetMonth), is1904);
											}
										}
										else if (currentDay == current.GetDaysInCurrentMonth())
										{
											candidate.TrySetDate(targetYear, targetMonth, Calc.MonthLengthByLeapRule(targetYear, targetMonth), is1904);
											inPeriod = IsDateBetween(candidate, current);
										}
										else if (currentDay > Calc.MonthLengthByLeapRule(targetYear, targetMonth))
										{
											int monthLength = Calc.MonthLengthByLeapRule(targetYear, targetMonth);
											candidate.TrySetDate(targetYear, targetMonth, monthLength, is1904);
											if (monthLength < clipDay)
											{
												clipDay = monthLength;
											}
											inPeriod = IsDateBetween(candidate, current);
										}
										else
										{
											candidate.TrySetDate(targetYear, targetMonth, currentDay, is1904);
											inPeriod = IsDateBetween(candidate, current);
										}
									}
									else if (currentDay > Calc.MonthLengthByLeapRule(targetYear, targetMonth))
									{
										candidate.TrySetDate(targetYear, targetMonth, Calc.MonthLengthByLeapRule(targetYear, targetMonth), is1904);
										inPeriod = IsDateBetween(candidate, current);
									}
									else if (currentDay == current.GetDaysInCurrentMonth())
									{
										int monthLength = Calc.MonthLengthByLeapRule(targetYear, targetMonth);
										candidate.TrySetDate(targetYear, targetMonth, monthLength, is1904);
										// For example, stepping back three months from 28 February
										// (its month end) to November, whose length 30 exceeds 28,
										// sets the candidate to 30 November and starts clipping at
										// day 28.
										if (monthLength > currentDay)
										{
											clipped = true;
											clipDay = currentDay;
										}
										inPeriod = IsDateBetween(candidate, current);
									}
									else
									{
										candidate.TrySetDate(targetYear, targetMonth, currentDay, is1904);
										inPeriod = IsDateBetween(candidate, current);
									}
									if (inPeriod)
									{
										// The period length is the serial gap between the two
										// bounding dates found.
										rc = current.GetSerial() - candidate.GetSerial();
										break;
									}
									current = candidate;
								}
							}
						}
					}
					else if (previousSerial > 0)
					{
						// Without exact, the length is simply the next coupon date minus the
						// previous one; previous is reused to hold the next date.
						previous.SetToNextCouponDate(this, maturity, frequency, is1904);
						rc = previous.GetSerial() - previousSerial;
					}
					else if (frequency == 1)
					{
						// With no previous coupon date and annual coupons, the result is a flat
						// 365.
						rc = 365d;
					}
					else
					{
						int yearOffset;
						// With no previous coupon date and more than one coupon a year, maturities
						// up to 1902 are moved a year later. The shift is DaysInLeapYear when
						// maturity is on or before 28 February 1900, else 365; later maturities
						// get offset 0.
						if (maturity.GetYear() <= 1902)
						{
							yearOffset = maturity.year <= 1900 && maturity.month <= 2 && (maturity.month != 2 || maturity.GetDay() != 29) ? DaysInLeapYear : 365;
						}
						else
						{
							yearOffset = 0;
						}
						previous.SetSerial(maturity.GetSerial() + yearOffset, is1904);
						DateValue shiftedSettlement = default(DateValue);
						DateValue periodStart = default(DateValue);
						DateValue periodEnd = default(DateValue);
						// Settlement is always shifted a year: by DaysInLeapYear when it falls
						// before 29 February of its year, else 365. The coupon dates around the
						// shifted settlement then give the period length.
						yearOffset = GetMonth() < 2 || GetMonth() == 2 && GetDay() < 29 ? DaysInLeapYear : 365;
						shiftedSettlement.SetSerial(GetSerial() + yearOffset, is1904);
						periodStart.SetToPrevCouponDate(shiftedSettlement, previous, frequency, is1904);
						periodEnd.SetToNextCouponDate(shiftedSettlement, previous, frequency, is1904);
						rc = periodEnd.GetSerial() - periodStart.GetSerial();
					}
					break;
				}
				case DayCountBasis.Actual365:
					// Actual/365 divides 365 by frequency, so semiannual gives 182.5.
					rc = 365d / frequency;
					break;
			}
			return rc;
		}
		/// <summary>
		/// Days from the previous coupon date to the settlement date.
		/// </summary>
		internal static int CountDaysBetween(DateValue settlement, DateValue maturity, int frequency, DayCountBasis basis, bool is1904)
		{
			// The count comes from Difference under the chosen basis, measured from the previous
			// coupon date forward to settlement.
			DateValue previous = default(DateValue);
			previous.SetToPrevCouponDate(settlement, maturity, frequency, is1904);
			return previous.Difference(settlement, basis);
		}
		internal double AverageYearLength(DateValue other, DayCountBasis basis)
		{
			// Serves as the denominator in YearFracFunction. It reads serialDay, year, month and
			// day directly, so both representations must already be filled, as SetSerial ensures.
			switch (basis)
			{
				case DayCountBasis.ActualActual:
				{
					DateValue first = this;
					DateValue second = other;
					// For identical dates, the result is the length of that single year.
					if (first.serialDay == second.serialDay)
					{
						return IsLeapYear(first.year) ? DaysInLeapYear : 365;
					}
					// Orders the pair so that first is the earlier date.
					if (first.serialDay > second.serialDay)
					{
						second = this;
						first = other;
					}
					// For dates at most one year apart, the result is 366 when the span lies
					// inside one leap year or includes a leap day. That means first's leap year on
					// or before 29 February, or second's leap year from 29 February on; otherwise
					// it is 365.
					if (first.year == second.year || first.year + 1 == second.year && (first.month > second.month || first.month == second.month && first.day >= second.day))
					{
						if (first.year == second.year && IsLeapYear(first.year))
						{
							return 366d;
						}
						if (IsLeapYear(first.year) && (first.month < 2 || first.month == 2 && first.day <= 29)
							|| IsLeapYear(second.year) && (second.month > 2 || second.month == 2 && second.day == 29))
						{
							return 366d;
						}
						return 365d;
					}
					// Longer spans average over every calendar year touched. For example, 1 March
					// 2019 to 1 June 2021 spans 3 years of 365+366+365 = 1096 days, giving about
					// 365.33.
					int years = second.year + 1 - first.year;
					double days = DaysBeforeYear(second.year + 1) - DaysBeforeYear(first.year);
					// DaysBeforeYear gives 1900 DaysInLeapYear days (its count to 1901 is
					// DaysInLeapYear), so one day is removed here.
					if (first.year == 1900)
					{
						days--;
					}
					return days / years;
				}
				case DayCountBasis.Actual365:
					return 365d;
			}
			// US and European 30/360 and Actual/360 all fall through to a 360-day year.
			return 360d;
		}
		/// <summary>
		/// Days from the settlement date to the next coupon date.
		/// </summary>
		internal static double YearFractionByBasis(DateValue settlement, DateValue maturity, int frequency, DayCountBasis basis, bool is1904, bool exact)
		{
			// Despite the name, the result is a day count from settlement to the next coupon date.
			// US 30/360 gets its own month-end rules; the other bases use either the nominal
			// period minus elapsed days or a direct Difference.
			DateValue next = default(DateValue);
			if (basis == DayCountBasis.UsNasd30360)
			{
				DateValue previous = default(DateValue);
				previous.SetToPrevCouponDate(settlement, maturity, frequency, is1904);
				if (exact)
				{
					next.SetToNextCouponDate(settlement, maturity, frequency, is1904);
					int nextMonthLength = next.GetDaysInCurrentMonth();
					int settlementMonthLength = settlement.GetDaysInCurrentMonth();
					if (next.day == nextMonthLength)
					{
						if (settlement.day == settlementMonthLength)
						{
							// When both dates are at month end and the next coupon is in February,
							// the day parts are resolved case by case. The fallback counts the
							// next day as 30 and settlement as 30 or 31.
							if (next.GetMonth() == 2)
							{
								if (frequency == 1 && settlement.GetDay() == 31)
								{
									int annualDays = CountDaysBetween(settlement, maturity, frequency, basis, is1904);
									if (previous.GetYear() % 400 == 0 && maturity.GetMonth() == 2 && maturity.GetDay() == 28 && maturity.GetDay() != maturity.GetDaysInCurrentMonth())
									{
										return 362 - annualDays;
									}
									return 360 - annualDays;
								}
								if (previous.GetDay() == previous.GetDaysInCurrentMonth())
								{
									// When the previous coupon is also at month end, both day
									// parts are treated as equal, so only month and year
									// differences count. For example, 31 August to 28 February is
									// 2×30+360-8×30 = 180.
									return next.GetMonth() * 30 + next.GetYear() * 360 - (settlement.GetMonth() * 30 + settlement.year * 360);
								}
								if (settlement.GetDay() == 31 && frequency == 2 && maturity.GetMonth() == 8 && maturity.GetDay() == 30 && previous.GetDay() == 30)
								{
									int halfYearDays = CountDaysBetween(settlement, maturity, frequency, basis, is1904);
									return 180 - halfYearDays;
								}
								if (frequency == 1 && settlement.GetMonth() == 2 && settlement.GetDay() == 29 && maturity.GetMonth() == 2 && maturity.GetDay() == 28 && maturity.GetDay() != maturity.GetDaysInCurrentMonth())
								{
									return 361d;
								}
								return 30 + next.GetMonth() * 30 + next.GetYear() * 360 - ((settlement.GetDay() <= 30 ? 30 : 31) + settlement.GetMonth() * 30 + settlement.year * 360);
							}
							// For a next coupon at a non-February month end, the result is the
							// nominal period 360/frequency minus days since the previous coupon.
							int elapsedDays = CountDaysBetween(settlement, maturity, frequency, basis, is1904);
							return 360 / frequency - elapsedDays;
						}
						// When only the next coupon is at month end, it counts as day 30. For
						// example, 15 January to 30 April gives 30+120-(15+30) = 105.
						return 30 + next.GetMonth() * 30 + next.GetYear() * 360 - (settlement.GetDay() + settlement.GetMonth() * 30 + settlement.year * 360);
					}
					if (previous.GetSerial() > 0)
					{
						int nextDay = next.GetDay();
						// When the previous coupon is the end of February and the next falls on
						// day 28 or 29 (or 28 February of a leap year), a direct 30/360 count is
						// used. Settlement counts as day 30 when it coincides with the previous
						// coupon.
						if (previous.GetMonth() == 2 && previous.GetDay() == previous.GetDaysInCurrentMonth())
						{
							if (next.GetMonth() != 2 && (nextDay == 28 || nextDay == 29) || next.GetMonth() == 2 && IsLeapYear(next.GetYear()) && nextDay == 28)
							{
								if (previous.GetDay() == settlement.GetDay() && previous.GetMonth() == settlement.GetMonth() && previous.GetYear() == settlement.GetYear())
								{
									return next.GetDay() + next.GetMonth() * 30 + next.GetYear() * 360 - (30 + settlement.GetMonth() * 30 + settlement.year * 360);
								}
								return next.GetDay() + next.GetMonth() * 30 + next.GetYear() * 360 - (settlement.GetDay() + settlement.GetMonth() * 30 + settlement.year * 360);
							}
						}
						// Otherwise the result is the nominal period minus elapsed days; for
						// example, frequency 4 with 40 elapsed gives 90-40 = 50.
						int remainingDays = CountDaysBetween(settlement, maturity, frequency, basis, is1904);
						return 360 / frequency - remainingDays;
					}
					// With no previous coupon date, the count is a direct Difference to the next
					// coupon.
					return settlement.Difference(next, basis);
				}
				if (previous.GetSerial() > 0)
				{
					// Non-exact US 30/360 with a previous coupon uses the truncated period length
					// from ComputeYearFraction, which is 360/frequency here, minus the days since
					// that coupon.
					return (int)settlement.ComputeYearFraction(maturity, frequency, basis, is1904, false) - previous.Difference(settlement, basis);
				}
				next.SetToNextCouponDate(settlement, maturity, frequency, is1904);
				int endDay = next.GetDay();
				// Day 31, and day 28 or later in February, both count as 30, and each month counts
				// 30 days. For example, 15 January to 28 February gives 30 + (30-15) = 45.
				endDay = endDay == 31 ? 30 : next.GetMonth() == 2 && endDay >= 28 ? 30 : endDay;
				return 30 * (next.GetMonth() - settlement.GetMonth()) + (endDay - settlement.GetDay());
			}
			if (!exact)
			{
				// Non-exact Actual/360, Actual/365 and European 30/360 subtract elapsed days from
				// the nominal period. For example, Actual/365 semiannual with 40 elapsed gives
				// 182.5-40 = 142.5.
				if (basis == DayCountBasis.Actual360 || basis == DayCountBasis.Actual365 || basis == DayCountBasis.European30360)
				{
					int periodDays = CountDaysBetween(settlement, maturity, frequency, basis, is1904);
					return (basis == DayCountBasis.Actual365 ? 365d : 360d) / frequency - periodDays;
				}
			}
			// Actual/actual, and exact requests on the other non-US bases, count directly from
			// settlement to the next coupon.
			next.SetToNextCouponDate(settlement, maturity, frequency, is1904);
			return settlement.Difference(next, basis);
		}
		/// <summary>
		/// True when this date is on or after lower and before upper.
		/// </summary>
		private bool IsDateBetween(DateValue lower, DateValue upper)
		{
			// lower and upper are copies, so filling their fields does not change the caller's
			// dates; this date's own fields are filled in place.
			UpdateFields();
			upper.UpdateFields();
			lower.UpdateFields();
			return (GetYear() < upper.GetYear() || GetYear() == upper.GetYear() && (GetMonth() < upper.GetMonth() || GetMonth() == upper.GetMonth() && GetDay() < upper.GetDay()))
				&& (GetYear() > lower.GetYear() || GetYear() == lower.GetYear() && (GetMonth() > lower.GetMonth() || GetMonth() == lower.GetMonth() && GetDay() >= lower.GetDay()));
		}
		/// <summary>
		/// Sets this date to the first coupon date after the settlement date.
		/// </summary>
		internal void SetToNextCouponDate(DateValue settlement, DateValue maturity, int frequency, bool is1904)
		{
			// Places maturity's month and day in settlement's year, then moves in steps of
			// 12/frequency months until it reaches the first coupon date after settlement.
			int maturityDay = maturity.GetDay();
			int maturityMonth = maturity.GetMonth();
			int maturityYear = maturity.GetYear();
			int couponDay = maturityDay;
			int couponYear = settlement.GetYear();
			int couponMonth = maturityMonth;
			int settlementMonth = settlement.GetMonth();
			int settlementDay = settlement.GetDay();
			int settlementYear = settlement.year;
			// Every step applies the same day rule: clip to the month's length, keep an
			// end-of-February maturity at February's last day, and keep a month-end maturity at
			// month end.
			if (couponDay > DaysInMonthOf(couponMonth, couponYear))
			{
				couponDay = DaysInMonthOf(couponMonth, couponYear);
			}
			else if (maturityMonth == 2 && maturityDay == (IsLeapYear(maturityYear) ? 29 : 28) && couponMonth == 2)
			{
				couponDay = IsLeapYear(couponYear) ? 29 : 28;
			}
			else if (maturityDay == DaysInMonthOf(maturityMonth, maturityYear) && couponDay >= maturityDay)
			{
				couponDay = DaysInMonthOf(couponMonth, couponYear);
			}
			int monthStep = 12 / frequency;
			// If the anniversary is on or before settlement, it steps forward until past
			// settlement or into a later year. For example, maturity 15 March, semiannual,
			// settlement 1 October 2020 goes to 15 September, then 15 March 2021.
			if (couponMonth < settlementMonth || couponMonth == settlementMonth && couponDay <= settlementDay)
			{
				do
				{
					// Each step restarts from maturity's day, so an earlier clip such as 31 to 30
					// does not carry into longer months.
					couponDay = maturityDay;
					couponMonth += monthStep;
					if (couponMonth > 12)
					{
						couponMonth -= 12;
						couponYear++;
					}
					// Day adjustments are skipped past year 9999.
					if (couponYear <= 9999)
					{
						if (couponDay > DaysInMonthOf(couponMonth, couponYear))
						{
							couponDay = DaysInMonthOf(couponMonth, couponYear);
						}
						else if (maturityMonth == 2 && maturityDay == (IsLeapYear(maturityYear) ? 29 : 28) && couponMonth == 2)
						{
							couponDay = IsLeapYear(couponYear) ? 29 : 28;
						}
						else if (maturityDay == DaysInMonthOf(maturityMonth, maturityYear) && couponDay >= maturityDay)
						{
							couponDay = DaysInMonthOf(couponMonth, couponYear);
						}
					}
				}
				while (couponYear == settlementYear && (couponMonth < settlementMonth || couponMonth == settlementMonth && couponDay <= settlementDay));
			}
			else if (couponMonth > settlementMonth || couponMonth == settlementMonth && couponDay > settlementDay)
			{
				// If the anniversary is after settlement, it steps back while the earlier date is
				// still after settlement, so the result is the earliest coupon date after it.
				if (couponMonth - monthStep >= settlementMonth)
				{
					while (true)
					{
						int candidateDay = maturityDay;
						int candidateMonth = couponMonth - monthStep;
						int candidateYear = couponYear;
						if (candidateMonth < 1)
						{
							candidateMonth += 12;
							candidateYear--;
						}
						if (candidateYear >= 1900)
						{
							if (candidateDay > DaysInMonthOf(candidateMonth, candidateYear))
							{
								candidateDay = DaysInMonthOf(candidateMonth, candidateYear);
							}
							else if (maturityMonth == 2 && maturityDay == (IsLeapYear(maturityYear) ? 29 : 28) && candidateMonth == 2)
							{
								candidateDay = IsLeapYear(candidateYear) ? 29 : 28;
							}
							else if (maturityDay == DaysInMonthOf(maturityMonth, maturityYear) && candidateDay >= maturityDay)
							{
								candidateDay = DaysInMonthOf(candidateMonth, candidateYear);
							}
						}
						// Stops at a candidate in an earlier year or on or before settlement,
						// keeping the last date found after settlement.
						if (candidateYear < settlementYear || candidateMonth < settlementMonth || candidateMonth == settlementMonth && candidateDay <= settlementDay)
						{
							break;
						}
						couponYear = candidateYear;
						couponMonth = candidateMonth;
						couponDay = candidateDay;
					}
				}
			}
			// The fields are converted with DateSpan.ToSerialDay and stored through SetSerial,
			// which decodes them again.
			int serial = DateSpan.ToSerialDay(couponYear, couponMonth, couponDay, is1904);
			SetSerial(serial, is1904);
		}
		/// <summary>
		/// Moves the given date forward by one coupon period.
		/// </summary>
		internal bool TryStepNextPeriod(DateValue date, int frequency, bool is1904)
		{
			// Sets this date, not the argument, to date moved forward by 12/frequency months. For
			// example, 31 August semiannual gives the end of February, and 28 February of a
			// non-leap year gives 31 August because a month-end start stays at month end.
			int startDay = date.GetDay();
			int startMonth = date.GetMonth();
			int startYear = date.GetYear();
			int nextDay = startDay;
			int nextYear = startYear;
			int nextMonth = startMonth;
			int monthStep = 12 / frequency;
			nextMonth += monthStep;
			if (nextMonth > 12)
			{
				nextMonth -= 12;
				// Because of the post-increment, this returns false when the year was already 9999
				// before moving into the next year.
				if (nextYear++ >= 9999)
					return false;
			}
			if (nextDay > DaysInMonthOf(nextMonth, nextYear))
			{
				nextDay = DaysInMonthOf(nextMonth, nextYear);
			}
			else if (startMonth == 2 && startDay == (IsLeapYear(startYear) ? 29 : 28) && nextMonth == 2)
			{
				nextDay = IsLeapYear(nextYear) ? 29 : 28;
			}
			else if (startDay == DaysInMonthOf(startMonth, startYear))
			{
				nextDay = DaysInMonthOf(nextMonth, nextYear);
			}
			int result = DateSpan.ToSerialDay(nextYear, nextMonth, nextDay, is1904);
			// Leaves this date unchanged when ToSerialDay returns -1; otherwise the result reports
			// whether the stored serial is non-negative.
			if (result == -1)
				return false;
			SetSerial(result, is1904);
			return result >= 0;
		}
		/// <summary>
		/// Number of coupon periods between the settlement and maturity dates.
		/// </summary>
		internal static int CountCouponPeriods(DateValue settlement, DateValue maturity, int frequency, bool is1904)
		{
			DateValue date = default(DateValue);
			date.SetToPrevCouponDate(settlement, maturity, frequency, is1904);
			// Counts whole months from the previous coupon date to maturity, scaled by frequency
			// with integer division. For example, 15 June 2020 to 15 December 2022 semiannual
			// gives 30×2/12 = 5. The method returns -1 when no previous coupon date is found.
			if (date.GetSerial() > 0)
			{
				return (12 * (maturity.GetYear() - date.GetYear()) + (maturity.GetMonth() - date.GetMonth())) * frequency / 12;
			}
			return -1;
		}
		/// <summary>
		/// Sets this date to the last coupon date on or before the settlement date.
		/// </summary>
		internal void SetToPrevCouponDate(DateValue settlement, DateValue maturity, int frequency, bool is1904)
		{
			// Mirrors SetToNextCouponDate: places maturity's month and day in settlement's year
			// and moves by 12/frequency months to the last coupon date on or before settlement.
			int maturityDay = maturity.GetDay();
			int maturityMonth = maturity.GetMonth();
			int maturityYear = maturity.GetYear();
			int couponDay = maturityDay;
			int couponYear = settlement.GetYear();
			int couponMonth = maturityMonth;
			int settlementMonth = settlement.GetMonth();
			int settlementDay = settlement.GetDay();
			int settlementYear = settlement.year;
			if (couponDay > DaysInMonthOf(couponMonth, couponYear))
			{
				couponDay = DaysInMonthOf(couponMonth, couponYear);
			}
			else if (maturityMonth == 2 && maturityDay == (IsLeapYear(maturityYear) ? 29 : 28) && couponMonth == 2)
			{
				couponDay = IsLeapYear(couponYear) ? 29 : 28;
			}
			else if (maturityDay == DaysInMonthOf(maturityMonth, maturityYear) && couponDay >= maturityDay)
			{
				couponDay = DaysInMonthOf(couponMonth, couponYear);
			}
			int monthStep = 12 / frequency;
			// If the anniversary is after settlement, it steps back until on or before settlement
			// or into an earlier year.
			if (couponMonth > settlementMonth || couponMonth == settlementMonth && couponDay > settlementDay)
			{
				do
				{
					couponDay = maturityDay;
					couponMonth -= monthStep;
					if (couponMonth < 1)
					{
						couponMonth += 12;
						couponYear--;
					}
					if (couponYear >= 1900)
					{
						if (couponDay > DaysInMonthOf(couponMonth, couponYear))
						{
							couponDay = DaysInMonthOf(couponMonth, couponYear);
						}
						else if (maturityMonth == 2 && maturityDay == (IsLeapYear(maturityYear) ? 29 : 28) && couponMonth == 2)
						{
							couponDay = IsLeapYear(couponYear) ? 29 : 28;
						}
						else if (maturityDay == DaysInMonthOf(maturityMonth, maturityYear) && couponDay >= maturityDay)
						{
							couponDay = DaysInMonthOf(couponMonth, couponYear);
						}
					}
				}
				while (couponYear == settlementYear && (couponMonth > settlementMonth || couponMonth == settlementMonth && couponDay > settlementDay));
			}
			else if (couponMonth < settlementMonth || couponMonth == settlementMonth && couponDay <= settlementDay)
			{
				// If the anniversary is on or before settlement, it steps forward while the next
				// date is still on or before it. For example, maturity 15 March, quarterly,
				// settlement 20 November 2020 moves to 15 June, then 15 September, and stops
				// before 15 December.
				if (couponMonth + monthStep <= settlementMonth)
				{
					while (true)
					{
						int candidateDay = maturityDay;
						int candidateMonth = couponMonth + monthStep;
						int candidateYear = couponYear;
						if (candidateMonth > 12)
						{
							candidateMonth -= 12;
							candidateYear++;
						}
						if (candidateYear <= 9999)
						{
							if (candidateDay > DaysInMonthOf(candidateMonth, candidateYear))
							{
								candidateDay = DaysInMonthOf(candidateMonth, candidateYear);
							}
							else if (maturityMonth == 2 && maturityDay == (IsLeapYear(maturityYear) ? 29 : 28) && candidateMonth == 2)
							{
								candidateDay = IsLeapYear(candidateYear) ? 29 : 28;
							}
							else if (maturityDay == DaysInMonthOf(maturityMonth, maturityYear) && candidateDay >= maturityDay)
							{
								candidateDay = DaysInMonthOf(candidateMonth, candidateYear);
							}
						}
						if (candidateYear > settlementYear || candidateMonth > settlementMonth || candidateMonth == settlementMonth && candidateDay > settlementDay)
						{
							break;
						}
						couponYear = candidateYear;
						couponMonth = candidateMonth;
						couponDay = candidateDay;
					}
				}
			}
			// Coupon years before 1900 are not converted; 0 is passed to SetSerial instead.
			int serial = 0;
			if (couponYear >= 1900)
			{
				serial = DateSpan.ToSerialDay(couponYear, couponMonth, couponDay, is1904);
			}
			SetSerial(serial, is1904);
		}
		internal void SetSerial(double serial, bool is1904)
		{
			this.is1904 = is1904;
			// 1904-system serials are shifted by 1462 days, so serialDay and the field decoding
			// use one scale for both systems.
			if (is1904)
			{
				serial += 1462d;
			}
			// Any fractional part of the serial is truncated.
			serialDay = (int)serial;
			// Assigning instead of OR-ing clears HasFields, so stale year, month and day are
			// decoded again on the next line.
			cacheState = DateCacheState.HasSerial;
			UpdateFields();
		}
		internal bool TrySetDate(int year, int month, int day, bool is1904)
		{
			// On success only the fields are marked current, and serialDay is left for
			// UpdateSerial. On failure the state becomes Empty, and the old fields stay but are no
			// longer marked valid.
			if (IsValidDate(year, month, day, is1904))
			{
				this.year = year;
				this.month = month;
				this.day = day;
				this.is1904 = is1904;
				cacheState = DateCacheState.HasFields;
				return true;
			}
			cacheState = DateCacheState.Empty;
			return false;
		}
		private void UpdateSerial()
		{
			// Rebuilds serialDay from the fields only when it is not already current; with no
			// valid fields it becomes 0.
			if ((cacheState & DateCacheState.HasSerial) == 0)
			{
				serialDay = 0;
				if ((cacheState & DateCacheState.HasFields) != 0)
				{
					// For example, 1 March in a year that IsLeapYear1900 accepts adds
					// DaysBeforeYear, 59 and 1, then one more day below for 29 February.
					serialDay = DaysBeforeYear(year) + cumulativeMonthDays[month - 1] + day;
					if (IsLeapYear1900(year) && month > 2)
					{
						serialDay++;
					}
				}
				cacheState |= DateCacheState.HasSerial;
			}
		}
		private void UpdateFields()
		{
			if ((cacheState & DateCacheState.HasFields) == 0)
			{
				// With neither representation current, the date decodes as serial 0.
				if ((cacheState & DateCacheState.HasSerial) == 0)
				{
					serialDay = 0;
					cacheState |= DateCacheState.HasSerial;
				}
				int dayOfYear;
				// dayOfYear is zero-based, as the +1 below shows, so 59 is the 60th day: 29
				// February in a leap year.
				year = ExtractYear(serialDay, out dayOfYear);
				if (dayOfYear == 59 && IsLeapYear1900(year))
				{
					month = 2;
					day = 29;
				}
				else
				{
					// Later days in a leap year drop the leap day so the non-leap
					// cumulativeMonthDays table applies.
					if (dayOfYear > 59 && IsLeapYear1900(year))
					{
						dayOfYear--;
					}
					// dayOfYear/31+1 never passes the true month because no month exceeds 31 days;
					// the loop then moves forward. For example, dayOfYear 100 starts at April, 100
					// is below 120, and the day is 100-90+1 = 11, so 11 April.
					month = dayOfYear / 31 + 1;
					int monthStart = cumulativeMonthDays[month - 1];
					while (dayOfYear >= cumulativeMonthDays[month])
					{
						monthStart = cumulativeMonthDays[month];
						month++;
					}
					day = dayOfYear - monthStart + 1;
				}
				cacheState |= DateCacheState.HasFields;
			}
		}
		private static int DaysBeforeYear(int year)
		{
			// Counts days from the start of 1900 to the start of year, the base to which
			// UpdateSerial adds month offsets.
			year -= 1900;
			int days = 0;
			if (year > 400)
			{
				// Removes whole 400-year cycles using (year-1)/400, leaving 1 to 400 years. It
				// then removes 100-year blocks until at most 200 remain.
				int cycles = (year - 1) / 400;
				days = cycles * DaysPer400Years;
				year -= cycles * 400;
			}
			while (year > 200)
			{
				days += DaysPer100Years;
				year -= 100;
			}
			days += year / 4 * DaysPer4Years;
			// Handles the leftover years in the last four-year block; the first year of each block
			// counts DaysInLeapYear days.
			switch (year & 3)
			{
				case 1:
					days += DaysInLeapYear;
					break;
				case 2:
					days += 731;
					break;
				case 3:
					days += 1096;
					break;
				case 0:
					break;
			}
			return days;
		}
		#endregion
	}
}
