internal partial class BondFunctions
{
	internal partial struct DateValue
	{
		/// <summary>
		/// Bit flags recording which representation is current: HasSerial means serial is up to
		/// date and HasDate means year, month and day are. Both can be set at once, and Invalid (0)
		/// means neither is.
		/// </summary>
		private enum DateState
		{
			Invalid = 0,
			HasSerial = 1,
			HasDate = 2
		}

		/// <summary>
		/// The numeric values are the basis argument itself: ComputeYearFrac casts the caller's
		/// integer straight to this enum after rejecting anything outside 0..4.
		/// </summary>
		internal enum DayCountBasis
		{
			Thirty360Us = 0,
			ActualActual = 1,
			Actual360 = 2,
			Actual365 = 3,
			Thirty360Eu = 4
		}

		/// <summary>
		/// Indexed directly by month number 1..12, so index 0 is a placeholder; February is listed
		/// with 28 days.
		/// </summary>
		private static byte[] DaysInMonth = new byte[]
		{
			0,
			31,
			28,
			31,
			30,
			31,
			30,
			31,
			31,
			30,
			31,
			30,
			31
		};

		/// <summary>
		/// Entry m is the number of days in a non-leap year before month m+1, so
		/// CumulativeDays[month - 1] is the offset of a month's first day (March gives 59). The
		/// final 365 lets EnsureDate's search loop stop at December.
		/// </summary>
		private static short[] CumulativeDays = new short[]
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

		/// <summary>
		/// Returns the length in days of the coupon period that contains this settlement date,
		/// given maturity and coupon frequency. The 30/360 and Actual/360 bases use a nominal
		/// 360/frequency and Actual/365 uses 365/frequency. Only ActualActual measures real
		/// calendar spans, using StepBackward and StepForward.
		/// </summary>
		internal double YearFraction(DateValue maturity, int frequency, DayCountBasis basis, bool use1904, bool adjust)
		{
			double days = 0.0;
			switch (basis)
			{
			case DayCountBasis.Thirty360Us:
			case DayCountBasis.Actual360:
			case DayCountBasis.Thirty360Eu:
				// Nominal period length, for example frequency 2 gives 180 and frequency 4 gives
				// 90.
				days = 360.0 / frequency;
				break;
			case DayCountBasis.ActualActual:
			{
				DateValue previous = default(DateValue);
				// Finds the last coupon on or before settlement. StepBackward stores serial 0 when
				// that coupon falls before 1900, and the previousSerial > 0 tests below treat a
				// non-positive serial as having no usable previous coupon.
				previous.StepBackward(this, maturity, frequency, use1904);
				int previousSerial = previous.SerialNumber();
				if (adjust && previousSerial > 0)
				{
					DateValue next = default(DateValue);
					next.StepForward(this, maturity, frequency, use1904);
					// Annual coupons: the period is 365 or 366 days, depending on whether a 29
					// February lies inside the year that starts at the previous coupon. Several
					// end-of-February maturity and settlement positions are special-cased.
					if (frequency == 1)
					{
						// The first clause detects a leap day ahead of the previous coupon: it is
						// in March or later and the next year is leap, or it is in January or
						// early February of a leap year. The second and third clauses only matter
						// when maturity is on 28 February, and they withhold 366 for certain
						// settlement positions next to a leap year.
						if (((previous.Month() >= 3 && previous.Year() < 9999 && IsLeapYear(previous.Year() + 1)) || ((previous.Month() == 1 || (previous.Month() == 2 && previous.DayOfMonth() < 29)) && IsLeapYear(previous.Year())))
							&& (maturity.Month() != 2 || maturity.DayOfMonth() != 28 || maturity.Year() <= 1904 || !IsLeapYear(maturity.Year() - 1) || (((this.Month() < 3 && (this.Month() != 2 || this.DayOfMonth() != 29)) || this.Year() != maturity.Year() - 1) && this.Year() != maturity.Year()))
							&& (maturity.Month() != 2 || maturity.DayOfMonth() != 28 || !IsLeapYear(maturity.Year()) || ((!IsLeapYear(this.Year()) || (this.Month() < 3 && (this.Month() != 2 || this.DayOfMonth() != 29))) && (!IsLeapYear(this.Year() - 1) || (this.Month() != 1 && (this.Month() != 2 || this.DayOfMonth() > 27))))))
						{
							days = 366.0;
						}
						else if (this.Month() == 2 && this.DayOfMonth() == 28 && IsLeapYear(this.Year()) && maturity.Month() == 2 && maturity.DayOfMonth() == maturity.MonthLength())
						{
							days = 366.0;
						}
						else if (maturity.Month() == 2 && maturity.DayOfMonth() == 29 && ((((this.Month() == 2 && this.DayOfMonth() >= 28) || this.Month() >= 3) && this.Year() == maturity.Year() - 1) || this.Year() == maturity.Year()))
						{
							days = 366.0;
						}
						else
						{
							days = 365.0;
						}
					}
					else
					{
						// Semiannual and quarterly periods start as the actual distance between
						// the surrounding coupons. The walk below may replace this value.
						days = next.SerialNumber() - previousSerial;
						// Only frequencies 2 and 4 reach this branch, because frequency 1 was
						// handled above. monthStep is the coupon spacing in months.
						int monthStep = (frequency == 2) ? 6 : 3;
						// The walk is taken only when maturity is on day 28 or later and either
						// falls on day 30 or 31 or has a coupon cycle that passes through
						// February. For semiannual that means maturity months 2 or 8, and for
						// quarterly months 2, 5, 8 or 11. In those cases month-end clamping can
						// shift the coupon dates.
						if ((maturity.DayOfMonth() < 1 || maturity.DayOfMonth() > 27) && (maturity.day >= 30 || ((frequency != 2 || maturity.Month() == 2 || maturity.Month() == 8) && (frequency != 4 || (maturity.Month() + 1) % 3 == 0))))
						{
							DateValue current = maturity;
							DateValue candidate = default(DateValue);
							bool clamped = false;
							// clamped turns on once a month-end coupon has been stepped back into
							// a longer month. minDay then remembers the shortest month-end day
							// seen, so later steps can return to it.
							int minDay = 31;
							while (true)
							{
								int currentDay = current.DayOfMonth();
								int candidateMonth = current.Month() - monthStep;
								int candidateYear = current.Year();
								if (candidateMonth < 1)
								{
									candidateMonth += 12;
									// Stepping back past the first year of the date system ends
									// the walk, and days keeps the value from the surrounding
									// coupons.
									if (--candidateYear < (use1904 ? 1904 : 1900))
									{
										break;
									}
								}
								bool within;
								if (clamped)
								{
									if (currentDay > minDay)
									{
										candidate.TrySetDate(current.Year(), current.Month(), minDay, use1904);
										// Tests whether settlement lies in the half-open span from
										// the candidate to the current coupon; if it does, the
										// span's length becomes the result.
										within = this.IsBetween(candidate, current);
										if (within)
										{
											candidate.TrySetDate(candidateYear, candidateMonth, DaysInMonth2(candidateYear, candidateMonth), use1904);
										}
									}
									else if (currentDay == current.MonthLength())
									{
										candidate.TrySetDate(candidateYear, candidateMonth, DaysInMonth2(candidateYear, candidateMonth), use1904);
										within = this.IsBetween(candidate, current);
									}
									else if (currentDay > DaysInMonth2(candidateYear, candidateMonth))
									{
										int lastDay = DaysInMonth2(candidateYear, candidateMonth);
										candidate.TrySetDate(candidateYear, candidateMonth, lastDay, use1904);
										if (lastDay < minDay)
										{
											minDay = lastDay;
										}
										within = this.IsBetween(candidate, current);
									}
									else
									{
										candidate.TrySetDate(candidateYear, candidateMonth, currentDay, use1904);
										within = this.IsBetween(candidate, current);
									}
								}
								else if (currentDay > DaysInMonth2(candidateYear, candidateMonth))
								{
									candidate.TrySetDate(candidateYear, candidateMonth, DaysInMonth2(candidateYear, candidateMonth), use1904);
									within = this.IsBetween(candidate, current);
								}
								else if (currentDay == current.MonthLength())
								{
									int lastDay = DaysInMonth2(candidateYear, candidateMonth);
									candidate.TrySetDate(candidateYear, candidateMonth, lastDay, use1904);
									if (lastDay > currentDay)
									{
										clamped = true;
										minDay = currentDay;
									}
									within = this.IsBetween(candidate, current);
								}
								else
								{
									candidate.TrySetDate(candidateYear, candidateMonth, currentDay, use1904);
									within = this.IsBetween(candidate, current);
								}
								if (within)
								{
									// Actual day count of the coupon period found to contain
									// settlement.
									days = current.SerialNumber() - candidate.SerialNumber();
									break;
								}
								// Moves the window back one period and repeats from the earlier
								// coupon.
								current = candidate;
							}
						}
					}
				}
				else if (previousSerial > 0)
				{
					// Without adjustment the period simply runs from the previous coupon to the
					// next one. StepForward reuses the variable after its serial was saved in
					// previousSerial.
					previous.StepForward(this, maturity, frequency, use1904);
					days = previous.SerialNumber() - previousSerial;
				}
				else if (frequency == 1)
				{
					days = 365.0;
				}
				else
				{
					// No usable previous coupon and more than one payment a year. Maturity and
					// settlement are shifted forward by roughly a year so that stepping stays
					// inside the date range, and the period around the shifted settlement is
					// measured instead.
					int offset;
					if (maturity.Year() <= 1902)
					{
						// Maturities in 1900 up to 28 February are shifted by a leap-year length,
						// and other maturities up to 1902 by 365 days.
						if (maturity.year <= 1900 && maturity.month <= 2 && (maturity.month != 2 || maturity.DayOfMonth() != 29))
						{
							offset = DaysPerLeapYear;
						}
						else
						{
							offset = 365;
						}
					}
					else
					{
						offset = 0;
					}
					previous.SetSerial(maturity.SerialNumber() + offset, use1904);
					DateValue shiftedSettlement = default(DateValue);
					DateValue periodStart = default(DateValue);
					DateValue periodEnd = default(DateValue);
					// The settlement shift is a leap-year length when settlement is before 29
					// February, otherwise 365 days.
					offset = (this.Month() < 2 || (this.Month() == 2 && this.DayOfMonth() < 29)) ? DaysPerLeapYear : 365;
					shiftedSettlement.SetSerial(this.SerialNumber() + offset, use1904);
					periodStart.StepBackward(shiftedSettlement, previous, frequency, use1904);
					periodEnd.StepForward(shiftedSettlement, previous, frequency, use1904);
					days = periodEnd.SerialNumber() - periodStart.SerialNumber();
				}
				break;
			}
			case DayCountBasis.Actual365:
				days = 365.0 / frequency;
				break;
			}
			return days;
		}

		/// <summary>
		/// Days accrued from the last coupon on or before settlement up to settlement, counted
		/// under the given basis by the instance DaysBetween.
		/// </summary>
		internal static int DaysBetween(DateValue settlement, DateValue maturity, int frequency, DayCountBasis basis, bool use1904)
		{
			DateValue previous = default(DateValue);
			previous.StepBackward(settlement, maturity, frequency, use1904);
			return previous.DaysBetween(settlement, basis);
		}

		/// <summary>
		/// Gives the number of days per year used as the denominator in ComputeYearFrac. Actual/365
		/// is fixed at 365 and the 30/360 and Actual/360 bases at 360. ActualActual depends on the
		/// leap years the two dates cover.
		/// </summary>
		internal double YearLength(DateValue other, DayCountBasis basis)
		{
			switch (basis)
			{
			case DayCountBasis.ActualActual:
			{
				DateValue first = this;
				DateValue second = other;
				// Identical dates use the length of their own year.
				if (first.serial == second.serial)
				{
					return IsLeapYear(first.year) ? DaysPerLeapYear : 365;
				}
				if (first.serial > second.serial)
				{
					second = this;
					first = other;
				}
				// Spans of at most one year count as 366 when they lie inside one leap year or
				// when they reach a 29 February in either end year.
				if (first.year == second.year || (first.year + 1 == second.year && (first.month > second.month || (first.month == second.month && first.day >= second.day))))
				{
					if (first.year == second.year && IsLeapYear(first.year))
					{
						return 366.0;
					}
					if ((IsLeapYear(first.year) && (first.month < 2 || (first.month == 2 && first.day <= 29))) || (IsLeapYear(second.year) && (second.month > 2 || (second.month == 2 && second.day == 29))))
					{
						return 366.0;
					}
					return 365.0;
				}
				// Longer spans average the year lengths over every calendar year they touch. For
				// example, 2019-06-01 to 2021-03-01 covers 3 years, DaysBeforeYear(2022) -
				// DaysBeforeYear(2019) = 1096, and the result is about 365.33.
				int yearCount = second.year + 1 - first.year;
				double totalDays = DaysBeforeYear(second.year + 1) - DaysBeforeYear(first.year);
				// DaysBeforeYear(1901) - DaysBeforeYear(1900) is DaysPerLeapYear, so one day is
				// removed when the span starts in 1900.
				if (first.year == 1900)
				{
					totalDays -= 1.0;
				}
				return totalDays / yearCount;
			}
			case DayCountBasis.Actual365:
				return 365.0;
			}
			return 360.0;
		}

		/// <summary>
		/// Returns the days from settlement to the next coupon. For the US 30/360 basis, month-end
		/// and February positions of settlement, the previous coupon and the next coupon each
		/// select their own rule. The other bases either subtract the accrued days from the nominal
		/// period length or count directly to the next coupon.
		/// </summary>
		internal static double YearFraction(DateValue settlement, DateValue maturity, int frequency, DayCountBasis basis, bool use1904, bool adjust)
		{
			DateValue next = default(DateValue);
			if (basis == DayCountBasis.Thirty360Us)
			{
				DateValue previous = default(DateValue);
				previous.StepBackward(settlement, maturity, frequency, use1904);
				if (adjust)
				{
					next.StepForward(settlement, maturity, frequency, use1904);
					int nextMonthLength = next.MonthLength();
					int settlementMonthLength = settlement.MonthLength();
					// The next coupon falls on the last day of its month.
					if (next.day == nextMonthLength)
					{
						if (settlement.day == settlementMonthLength)
						{
							// Both dates are at month end and the next coupon is in February, so
							// each February month-end case gets its own formula.
							if (next.Month() == 2)
							{
								if (frequency == 1 && settlement.DayOfMonth() == 31)
								{
									int accrued = DaysBetween(settlement, maturity, frequency, basis, use1904);
									// Annual coupons with settlement on the 31st: if the previous
									// coupon's year is divisible by 400 and maturity is on 28
									// February of a leap year, 362 is used in place of 360.
									if (previous.Year() % 400 == 0 && maturity.Month() == 2 && maturity.DayOfMonth() == 28 && maturity.DayOfMonth() != maturity.MonthLength())
									{
										return 362 - accrued;
									}
									return 360 - accrued;
								}
								if (previous.DayOfMonth() == previous.MonthLength())
								{
									// Counts whole 30-day months and ignores days, because both
									// ends are month ends. For example, settlement 2023-08-31 and
									// next coupon 2024-02-29 give 60 + 360 - 240 = 180.
									return next.Month() * 30 + next.Year() * 360 - (settlement.Month() * 30 + settlement.year * 360);
								}
								if (settlement.DayOfMonth() == 31 && frequency == 2 && maturity.Month() == 8 && maturity.DayOfMonth() == 30 && previous.DayOfMonth() == 30)
								{
									int accrued = DaysBetween(settlement, maturity, frequency, basis, use1904);
									return 180 - accrued;
								}
								if (frequency == 1 && settlement.Month() == 2 && settlement.DayOfMonth() == 29 && maturity.Month() == 2 && maturity.DayOfMonth() == 28 && maturity.DayOfMonth() != maturity.MonthLength())
								{
									return 361.0;
								}
								// The February month-end coupon counts as day 30, and settlement
								// counts as day 30 or 31.
								return 30 + next.Month() * 30 + next.Year() * 360 - (((settlement.DayOfMonth() <= 30) ? 30 : 31) + settlement.Month() * 30 + settlement.year * 360);
							}
							int elapsed = DaysBetween(settlement, maturity, frequency, basis, use1904);
							// Integer division gives the nominal period length, for example 360 /
							// 4 = 90.
							return 360 / frequency - elapsed;
						}
						// A month-end next coupon counts as day 30 when settlement is not at month
						// end. For example, 2023-03-15 to 2023-06-30 gives 30 + 180 - (15 + 90) =
						// 105.
						return 30 + next.Month() * 30 + next.Year() * 360 - (settlement.DayOfMonth() + settlement.Month() * 30 + settlement.year * 360);
					}
					if (previous.SerialNumber() > 0)
					{
						int nextDay = next.DayOfMonth();
						// The previous coupon is the last day of February, and the next coupon
						// lands on day 28 or 29. That can only happen if February's short length
						// clamped the schedule, so the real day is used instead of 30.
						if (previous.Month() == 2 && previous.DayOfMonth() == previous.MonthLength())
						{
							if ((next.Month() != 2 && (nextDay == 28 || nextDay == 29)) || (next.Month() == 2 && IsLeapYear(next.Year()) && nextDay == 28))
							{
								// When settlement sits exactly on the previous coupon, it is
								// counted from day 30 rather than its own day.
								if (previous.DayOfMonth() == settlement.DayOfMonth() && previous.Month() == settlement.Month() && previous.Year() == settlement.Year())
								{
									return next.DayOfMonth() + next.Month() * 30 + next.Year() * 360 - (30 + settlement.Month() * 30 + settlement.year * 360);
								}
								return next.DayOfMonth() + next.Month() * 30 + next.Year() * 360 - (settlement.DayOfMonth() + settlement.Month() * 30 + settlement.year * 360);
							}
						}
						int accrued = DaysBetween(settlement, maturity, frequency, basis, use1904);
						return 360 / frequency - accrued;
					}
					// No previous coupon in range, so the days are counted straight to the next
					// coupon.
					return settlement.DaysBetween(next, basis);
				}
				if (previous.SerialNumber() > 0)
				{
					// For this basis the instance YearFraction returns 360/frequency, which is a
					// whole number for frequencies 1, 2 and 4, so the int cast loses nothing.
					int periodDays = (int)settlement.YearFraction(maturity, frequency, basis, use1904, false);
					return periodDays - previous.DaysBetween(settlement, basis);
				}
				next.StepForward(settlement, maturity, frequency, use1904);
				int dayOfMonth = next.DayOfMonth();
				// 30/360 day adjustment for the next coupon: the 31st and the 28th or 29th of
				// February both count as day 30. For example, settlement 2023-01-10 and next
				// coupon 2023-02-28 give 30 + 20 = 50.
				dayOfMonth = (dayOfMonth == 31) ? 30 : ((next.Month() == 2 && dayOfMonth >= 28) ? 30 : dayOfMonth);
				return 30 * (next.Month() - settlement.Month()) + (dayOfMonth - settlement.DayOfMonth());
			}
			// For these bases without adjustment, the result is the nominal period minus the
			// accrued days. For example, Actual/365 with frequency 2 gives 182.5 minus the accrued
			// days.
			if (!adjust && (basis == DayCountBasis.Actual360 || basis == DayCountBasis.Actual365 || basis == DayCountBasis.Thirty360Eu))
			{
				int accrued = DaysBetween(settlement, maturity, frequency, basis, use1904);
				double yearDays = (basis == DayCountBasis.Actual365) ? 365.0 : 360.0;
				return yearDays / frequency - accrued;
			}
			next.StepForward(settlement, maturity, frequency, use1904);
			return settlement.DaysBetween(next, basis);
		}

		/// <summary>
		/// True when this date is on or after start and strictly before end, compared field by
		/// field. start and end are copies, so decoding them here does not change the caller's
		/// values.
		/// </summary>
		private bool IsBetween(DateValue start, DateValue end)
		{
			this.EnsureDate();
			end.EnsureDate();
			start.EnsureDate();
			return (this.Year() < end.Year() || (this.Year() == end.Year() && (this.Month() < end.Month() || (this.Month() == end.Month() && this.DayOfMonth() < end.DayOfMonth())))) && (this.Year() > start.Year() || (this.Year() == start.Year() && (this.Month() > start.Month() || (this.Month() == start.Month() && this.DayOfMonth() >= start.DayOfMonth()))));
		}

		/// <summary>
		/// Sets this to the first coupon date strictly after settlement, on a schedule that keeps
		/// maturity's month and day. It starts from maturity's month in settlement's year and moves
		/// by 12/frequency months.
		/// </summary>
		internal void StepForward(DateValue settlement, DateValue maturity, int frequency, bool use1904)
		{
			int maturityDay = maturity.DayOfMonth();
			int maturityMonth = maturity.Month();
			int maturityYear = maturity.Year();
			int couponDay = maturityDay;
			int couponYear = settlement.Year();
			int couponMonth = maturityMonth;
			int settlementMonth = settlement.Month();
			int settlementDay = settlement.DayOfMonth();
			int settlementYear = settlement.year;
			// These three rules keep the day on the schedule. A maturity day too long for the
			// month is clamped (31 becomes 30 in a 30-day month). A maturity at the end of
			// February follows each year's February. A maturity at month end stays at month end.
			if (couponDay > DaysInMonthStrict(couponMonth, couponYear))
			{
				couponDay = DaysInMonthStrict(couponMonth, couponYear);
			}
			else if (maturityMonth == 2 && maturityDay == (IsLeapYear(maturityYear) ? 29 : 28) && couponMonth == 2)
			{
				couponDay = (IsLeapYear(couponYear) ? 29 : 28);
			}
			else if (maturityDay == DaysInMonthStrict(maturityMonth, maturityYear) && couponDay >= maturityDay)
			{
				couponDay = DaysInMonthStrict(couponMonth, couponYear);
			}
			int monthStep = 12 / frequency;
			// The first candidate is on or before settlement, so it steps forward until it passes
			// settlement. Once the candidate moves into a later year than settlement, the loop
			// stops, since any such date is already after settlement.
			if (couponMonth < settlementMonth || (couponMonth == settlementMonth && couponDay <= settlementDay))
			{
				do
				{
					// The day is reset to maturity's day before each step. Without this, one short
					// month would permanently lower the day for all later coupons.
					couponDay = maturityDay;
					couponMonth += monthStep;
					if (couponMonth > 12)
					{
						couponMonth -= 12;
						couponYear++;
					}
					if (couponYear <= 9999)
					{
						if (couponDay > DaysInMonthStrict(couponMonth, couponYear))
						{
							couponDay = DaysInMonthStrict(couponMonth, couponYear);
						}
						else if (maturityMonth == 2 && maturityDay == (IsLeapYear(maturityYear) ? 29 : 28) && couponMonth == 2)
						{
							couponDay = (IsLeapYear(couponYear) ? 29 : 28);
						}
						else if (maturityDay == DaysInMonthStrict(maturityMonth, maturityYear) && couponDay >= maturityDay)
						{
							couponDay = DaysInMonthStrict(couponMonth, couponYear);
						}
					}
				}
				while (couponYear == settlementYear && (couponMonth < settlementMonth || (couponMonth == settlementMonth && couponDay <= settlementDay)));
			}
			else if (couponMonth > settlementMonth || (couponMonth == settlementMonth && couponDay > settlementDay))
			{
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
							if (candidateDay > DaysInMonthStrict(candidateMonth, candidateYear))
							{
								candidateDay = DaysInMonthStrict(candidateMonth, candidateYear);
							}
							else if (maturityMonth == 2 && maturityDay == (IsLeapYear(maturityYear) ? 29 : 28) && candidateMonth == 2)
							{
								candidateDay = (IsLeapYear(candidateYear) ? 29 : 28);
							}
							else if (maturityDay == DaysInMonthStrict(maturityMonth, maturityYear) && candidateDay >= maturityDay)
							{
								candidateDay = DaysInMonthStrict(candidateMonth, candidateYear);
							}
						}
						// Stops as soon as the earlier candidate would be on or before settlement.
						if (candidateYear < settlementYear || candidateMonth < settlementMonth || (candidateMonth == settlementMonth && candidateDay <= settlementDay))
						{
							break;
						}
						couponYear = candidateYear;
						couponMonth = candidateMonth;
						couponDay = candidateDay;
					}
				}
			}
			int serialValue = DateUtils.DateToSerial(couponYear, couponMonth, couponDay, use1904);
			this.SetSerial(serialValue, use1904);
		}

		/// <summary>
		/// Moves start forward by one coupon period (12/frequency months) using the same
		/// day-of-month rules as the stepping methods. For example, 2023-04-30 with frequency 2
		/// gives 2023-10-31. It returns false when the year would pass 9999 or DateToSerial reports
		/// -1.
		/// </summary>
		internal bool TryAddMonths(DateValue start, int frequency, bool use1904)
		{
			int startDay = start.DayOfMonth();
			int startMonth = start.Month();
			int startYear = start.Year();
			int resultDay = startDay;
			int resultYear = startYear;
			int resultMonth = startMonth;
			int monthStep = 12 / frequency;
			resultMonth += monthStep;
			if (resultMonth > 12)
			{
				resultMonth -= 12;
				// The post-increment compares the old year, so only a start in year 9999 fails
				// here.
				if (resultYear++ >= 9999)
				{
					return false;
				}
			}
			if (resultDay > DaysInMonthStrict(resultMonth, resultYear))
			{
				resultDay = DaysInMonthStrict(resultMonth, resultYear);
			}
			else if (startMonth == 2 && startDay == (IsLeapYear(startYear) ? 29 : 28) && resultMonth == 2)
			{
				resultDay = (IsLeapYear(resultYear) ? 29 : 28);
			}
			else if (startDay == DaysInMonthStrict(startMonth, startYear))
			{
				resultDay = DaysInMonthStrict(resultMonth, resultYear);
			}
			int serialValue = DateUtils.DateToSerial(resultYear, resultMonth, resultDay, use1904);
			if (serialValue == -1)
			{
				return false;
			}
			this.SetSerial(serialValue, use1904);
			return serialValue >= 0;
		}

		/// <summary>
		/// Counts the coupon periods from the last coupon on or before settlement up to maturity,
		/// using whole months. For example, previous 2023-03-15, maturity 2025-09-15 and frequency
		/// 2 give 30 * 2 / 12 = 5. It returns -1 when there is no usable previous coupon.
		/// </summary>
		internal static int CountMonths(DateValue settlement, DateValue maturity, int frequency, bool use1904)
		{
			DateValue previous = default(DateValue);
			previous.StepBackward(settlement, maturity, frequency, use1904);
			if (previous.SerialNumber() > 0)
			{
				return (12 * (maturity.Year() - previous.Year()) + (maturity.Month() - previous.Month())) * frequency / 12;
			}
			return -1;
		}

		/// <summary>
		/// Mirror of StepForward. It sets this to the last coupon on or before settlement on
		/// maturity's schedule, or to serial 0 when that coupon would fall before 1900.
		/// </summary>
		internal void StepBackward(DateValue settlement, DateValue maturity, int frequency, bool use1904)
		{
			int maturityDay = maturity.DayOfMonth();
			int maturityMonth = maturity.Month();
			int maturityYear = maturity.Year();
			int couponDay = maturityDay;
			int couponYear = settlement.Year();
			int couponMonth = maturityMonth;
			int settlementMonth = settlement.Month();
			int settlementDay = settlement.DayOfMonth();
			int settlementYear = settlement.year;
			if (couponDay > DaysInMonthStrict(couponMonth, couponYear))
			{
				couponDay = DaysInMonthStrict(couponMonth, couponYear);
			}
			else if (maturityMonth == 2 && maturityDay == (IsLeapYear(maturityYear) ? 29 : 28) && couponMonth == 2)
			{
				couponDay = (IsLeapYear(couponYear) ? 29 : 28);
			}
			else if (maturityDay == DaysInMonthStrict(maturityMonth, maturityYear) && couponDay >= maturityDay)
			{
				couponDay = DaysInMonthStrict(couponMonth, couponYear);
			}
			int monthStep = 12 / frequency;
			if (couponMonth > settlementMonth || (couponMonth == settlementMonth && couponDay > settlementDay))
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
						if (couponDay > DaysInMonthStrict(couponMonth, couponYear))
						{
							couponDay = DaysInMonthStrict(couponMonth, couponYear);
						}
						else if (maturityMonth == 2 && maturityDay == (IsLeapYear(maturityYear) ? 29 : 28) && couponMonth == 2)
						{
							couponDay = (IsLeapYear(couponYear) ? 29 : 28);
						}
						else if (maturityDay == DaysInMonthStrict(maturityMonth, maturityYear) && couponDay >= maturityDay)
						{
							couponDay = DaysInMonthStrict(couponMonth, couponYear);
						}
					}
				}
				while (couponYear == settlementYear && (couponMonth > settlementMonth || (couponMonth == settlementMonth && couponDay > settlementDay)));
			}
			else if (couponMonth < settlementMonth || (couponMonth == settlementMonth && couponDay <= settlementDay))
			{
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
							if (candidateDay > DaysInMonthStrict(candidateMonth, candidateYear))
							{
								candidateDay = DaysInMonthStrict(candidateMonth, candidateYear);
							}
							else if (maturityMonth == 2 && maturityDay == (IsLeapYear(maturityYear) ? 29 : 28) && candidateMonth == 2)
							{
								candidateDay = (IsLeapYear(candidateYear) ? 29 : 28);
							}
							else if (maturityDay == DaysInMonthStrict(maturityMonth, maturityYear) && candidateDay >= maturityDay)
							{
								candidateDay = DaysInMonthStrict(candidateMonth, candidateYear);
							}
						}
						if (candidateYear > settlementYear || candidateMonth > settlementMonth || (candidateMonth == settlementMonth && candidateDay > settlementDay))
						{
							break;
						}
						couponYear = candidateYear;
						couponMonth = candidateMonth;
						couponDay = candidateDay;
					}
				}
			}
			// Coupons before 1900 are stored as serial 0 instead of being converted.
			int serialValue = 0;
			if (couponYear >= 1900)
			{
				serialValue = DateUtils.DateToSerial(couponYear, couponMonth, couponDay, use1904);
			}
			this.SetSerial(serialValue, use1904);
		}

		/// <summary>
		/// The assignment inside the condition records the date system and also tests it. Serials
		/// of the 1904 system are moved onto the 1900-system scale before storing. The value is
		/// truncated to an int, and the date fields are decoded at once so both representations are
		/// current.
		/// </summary>
		internal void SetSerial(double value, bool use1904)
		{
			if (this.date1904 = use1904)
			{
				value += 1462.0;
			}
			this.serial = (int)value;
			this.flags = DateState.HasSerial;
			this.EnsureDate();
		}

		/// <summary>
		/// Sets only the date fields and marks HasDate, so EnsureSerial computes the serial later.
		/// An invalid date clears the flags and leaves the old fields in place.
		/// </summary>
		internal bool TrySetDate(int newYear, int newMonth, int newDay, bool use1904)
		{
			if (IsValidDate(newYear, newMonth, newDay, use1904))
			{
				this.year = newYear;
				this.month = newMonth;
				this.day = newDay;
				this.date1904 = use1904;
				this.flags = DateState.HasDate;
				return true;
			}
			this.flags = DateState.Invalid;
			return false;
		}

		private void EnsureSerial()
		{
			// Recomputes the serial only when it is stale. In the Invalid state, where neither
			// flag is set, the serial becomes 0.
			if ((this.flags & DateState.HasSerial) == 0)
			{
				this.serial = 0;
				if ((this.flags & DateState.HasDate) != 0)
				{
					// For example, 1900-01-01 gives DaysBeforeYear(1900) = 0, plus 0, plus 1,
					// which is serial 1. CumulativeDays assumes a non-leap year.
					this.serial = DaysBeforeYear(this.year) + CumulativeDays[this.month - 1] + this.day;
					// Years for which IsExcelLeapYear holds get one extra day after February.
					if (IsExcelLeapYear(this.year) && this.month > 2)
					{
						this.serial++;
					}
				}
				this.flags |= DateState.HasSerial;
			}
		}

		/// <summary>
		/// Decodes serial into year, month and day when the fields are stale. A value with neither
		/// flag set is treated as serial 0.
		/// </summary>
		private void EnsureDate()
		{
			if ((this.flags & DateState.HasDate) == 0)
			{
				if ((this.flags & DateState.HasSerial) == 0)
				{
					this.serial = 0;
					this.flags |= DateState.HasSerial;
				}
				int dayOfYear;
				// DecomposeSerial returns the year and a zero-based day of the year, so 59 is 29
				// February in a leap year.
				this.year = (short)DecomposeSerial(this.serial, out dayOfYear);
				if (dayOfYear == 59 && IsExcelLeapYear(this.year))
				{
					this.month = 2;
					this.day = 29;
				}
				else
				{
					// Days after the leap day are shifted back by one so the non-leap
					// CumulativeDays table applies.
					if (dayOfYear > 59 && IsExcelLeapYear(this.year))
					{
						dayOfYear--;
					}
					// The first guess dayOfYear / 31 + 1 can never be past the true month, because
					// no month is longer than 31 days, and the loop then advances. For example,
					// day 59 of a non-leap year guesses February, moves to March and yields March
					// 1.
					this.month = (short)(dayOfYear / 31 + 1);
					int monthStart = CumulativeDays[this.month - 1];
					while (dayOfYear >= CumulativeDays[this.month])
					{
						monthStart = CumulativeDays[this.month];
						this.month++;
					}
					this.day = (short)(dayOfYear - monthStart + 1);
				}
				this.flags |= DateState.HasDate;
			}
		}

		/// <summary>
		/// Counts the days from 1 January 1900 up to 1 January of the given year. The year is split
		/// into 400-year and 100-year blocks and then 4-year blocks whose first year has leap
		/// length. For example, 2019 gives 29 blocks of four years plus 1096 days for the last
		/// three years.
		/// </summary>
		private static int DaysBeforeYear(int yearValue)
		{
			yearValue -= 1900;
			int days = 0;
			if (yearValue > 400)
			{
				// Uses (yearValue - 1) / 400, so an exact multiple of 400 leaves a remainder of
				// 400 rather than 0.
				int cycles = (yearValue - 1) / 400;
				days = cycles * DaysIn400Years;
				yearValue -= cycles * 400;
			}
			while (yearValue > 200)
			{
				days += DaysIn100Years;
				yearValue -= 100;
			}
			days += yearValue / 4 * DaysIn4Years;
			switch (yearValue & 3)
			{
			case 1:
				days += DaysPerLeapYear;
				break;
			case 2:
				days += 731;
				break;
			case 3:
				days += 1096;
				break;
			}
			return days;
		}
	}

	/// <summary>
	/// Computes the fraction of a year between two serial dates under basis 0–4. It takes start,
	/// end and an optional basis that defaults to 0, and Flag() selects the 1904 date system. Every
	/// evaluation path ends in ComputeYearFrac, which divides the basis day count by YearLength.
	/// For basis 3, for example, 73 counted days give 73 / 365 = 0.2.
	/// </summary>
	internal class DayCountContext : SimpleFunctionBase
	{
		internal DayCountContext(FormulaCompiler compiler, CalcKind.NodeKind kind, Argument[] args, Argument parent, bool flag) : base(compiler, kind, FunctionFlags.Bit7 | FunctionFlags.Bit14, args, parent, flag)
		{
		}

		internal override void StoreResult(ref FormulaCompiler.CalcContext context, IOperand target)
		{
			((CellValue2)target).SetResult(this.EvaluateScalar(ref context));
		}

		internal override void ReadArguments(ref FormulaCompiler.CalcContext context, int index, CellValue2 result)
		{
			// Reads arguments from the shared argument list starting at index instead of from this
			// node's own children.
			result.SetResult(ComputeYearFrac(ref context, this.EvaluateNodeToInt(ref context, context.GetArguments()[index]), this.EvaluateNodeToInt(ref context, context.GetArguments()[index + 1]), (this.GetChildCount() == 3) ? this.EvaluateNodeToInt(ref context, context.GetArguments()[index + 2]) : 0, this.Flag()));
		}

		internal override void EvaluateArray(ref FormulaCompiler.CalcContext context, ref Worksheet.IValueSource sink)
		{
			sink.SetNumber(ref context, ComputeYearFrac(ref context, this.EvaluateToInt(ref context, this.arguments[0]), this.EvaluateToInt(ref context, this.arguments[1]), (this.GetChildCount() == 3) ? this.EvaluateToInt(ref context, this.arguments[2]) : 0, this.Flag()));
		}

		internal override double EvaluateScalar(ref FormulaCompiler.CalcContext context)
		{
			return ComputeYearFrac(ref context, this.EvaluateToInt(ref context, this.arguments[0]), this.EvaluateToInt(ref context, this.arguments[1]), (this.GetChildCount() == 3) ? this.EvaluateToInt(ref context, this.arguments[2]) : 0, this.Flag());
		}

		internal static double ComputeYearFrac(ref FormulaCompiler.CalcContext context, int startSerial, int endSerial, int basis, bool use1904)
		{
			// If an error is already pending, no further checks run and 0 is returned.
			if (!context.HasError())
			{
				// An out-of-range serial or a basis outside 0..4 sets the Num error and returns 0.
				if (!DateValue.IsValidSerialDouble(startSerial, use1904) || !DateValue.IsValidSerialDouble(endSerial, use1904) || basis < 0 || basis > 4)
				{
					context.SetError(SpreadsheetGear.ValueError.Num);
				}
				else
				{
					DateValue.DayCountBasis dayCount = (DateValue.DayCountBasis)basis;
					DateValue start = default(DateValue);
					DateValue end = default(DateValue);
					start.SetSerial(startSerial, use1904);
					end.SetSerial(endSerial, use1904);
					double fraction = start.DaysBetween(end, dayCount) / start.YearLength(end, dayCount);
					return context.CheckNumber(fraction);
				}
			}
			return 0.0;
		}
	}

	internal partial class AccrIntFunction : SimpleFunctionBase
	{
		/// <summary>
		/// All evaluation paths pass eight values to ComputeOddPeriodAmount. Positions 0–2 and 5
		/// are integers and position 3 is a number. Position 4 is a number that defaults to 1000
		/// when missing. Position 6 is an optional integer that defaults to 0, and position 7 is an
		/// optional boolean that defaults to true.
		/// </summary>
		internal AccrIntFunction(FormulaCompiler compiler, CalcKind.NodeKind kind, Argument[] args, Argument parent, bool flag) : base(compiler, kind, FunctionFlags.Bit7 | FunctionFlags.Bit14, args, parent, flag)
		{
		}

		internal override void StoreResult(ref FormulaCompiler.CalcContext context, IOperand target)
		{
			((CellValue2)target).SetResult(this.EvaluateScalar(ref context));
		}

		internal override void ReadArguments(ref FormulaCompiler.CalcContext context, int index, CellValue2 result)
		{
			// A missing fifth argument uses 1000, the same default the scalar path gets from
			// EvaluateToDoubleWithDefault.
			double par = context.GetArguments()[index + 4].IsMissing() ? 1000.0 : this.ReadNumber(ref context, context.GetArguments()[index + 4]);
			result.SetResult(this.ComputeOddPeriodAmount(ref context, this.EvaluateNodeToInt(ref context, context.GetArguments()[index]), this.EvaluateNodeToInt(ref context, context.GetArguments()[index + 1]), this.EvaluateNodeToInt(ref context, context.GetArguments()[index + 2]), this.ReadNumber(ref context, context.GetArguments()[index + 3]), par, this.EvaluateNodeToInt(ref context, context.GetArguments()[index + 5]), (this.GetChildCount() > 6) ? this.EvaluateNodeToInt(ref context, context.GetArguments()[index + 6]) : 0, (this.GetChildCount() > 7) ? this.ReadBool(ref context, context.GetArguments()[index + 7]) : true));
		}

		internal override void EvaluateArray(ref FormulaCompiler.CalcContext context, ref Worksheet.IValueSource sink)
		{
			sink.SetNumber(ref context, this.ComputeOddPeriodAmount(ref context, this.EvaluateToInt(ref context, this.arguments[0]), this.EvaluateToInt(ref context, this.arguments[1]), this.EvaluateToInt(ref context, this.arguments[2]), this.EvaluateToDouble(ref context, this.arguments[3]), this.EvaluateToDoubleWithDefault(ref context, this.arguments[4], 1000.0), this.EvaluateToInt(ref context, this.arguments[5]), (this.GetChildCount() > 6) ? this.EvaluateToInt(ref context, this.arguments[6]) : 0, (this.GetChildCount() > 7) ? this.EvaluateToBool(ref context, this.arguments[7]) : true));
		}

		internal override double EvaluateScalar(ref FormulaCompiler.CalcContext context)
		{
			return this.ComputeOddPeriodAmount(ref context, this.EvaluateToInt(ref context, this.arguments[0]), this.EvaluateToInt(ref context, this.arguments[1]), this.EvaluateToInt(ref context, this.arguments[2]), this.EvaluateToDouble(ref context, this.arguments[3]), this.EvaluateToDoubleWithDefault(ref context, this.arguments[4], 1000.0), this.EvaluateToInt(ref context, this.arguments[5]), (this.GetChildCount() > 6) ? this.EvaluateToInt(ref context, this.arguments[6]) : 0, (this.GetChildCount() > 7) ? this.EvaluateToBool(ref context, this.arguments[7]) : true);
		}
	}
}
