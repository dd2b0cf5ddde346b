/*
 * Computes spreadsheet bond and discount-security results: odd first and last period prices,
 * yields and rates, discount price and yield, and two simple-interest rates, all from serial date
 * numbers and numeric arguments. The function classes read arguments either from consecutive slots
 * of context.ᜧ() starting at index (EvaluateRange) or from the fzz children (WriteValue,
 * Evaluate), and pass them in one fixed order to a single evaluator per class. Each evaluator
 * defined here returns 0.0 with no error when context.hfm() is true. Otherwise it validates its
 * inputs, passes ValueError.Num to context.ᜀ and returns 0.0 on any failed check, and routes a
 * computed result through context.ᜈ. When the trailing basis argument is absent it becomes 0.
 */
using SpreadsheetGear;

internal partial class BondFunctions
{
	internal partial class OddFirstPeriodFunction : FunctionBase
	{
		/// <summary>
		/// Slots index..index+6 hold settlement, maturity, issue, rate, price, redemption and
		/// frequency in that order; slot index+7 is read only when there are exactly 8 children,
		/// otherwise basis is 0.
		/// </summary>
		internal override void EvaluateRange(ref FormulaCompiler.CalcContext context, int index, CellValue2 result)
		{
			result.ᜁ(EvaluateOddFirstPeriod(ref context, ᜂ(ref context, context.ᜧ()[index]), ᜂ(ref context, context.ᜧ()[index + 1]), ᜂ(ref context, context.ᜧ()[index + 2]), ᜄ(ref context, context.ᜧ()[index + 3]), ᜄ(ref context, context.ᜧ()[index + 4]), ᜄ(ref context, context.ᜧ()[index + 5]), ᜂ(ref context, context.ᜧ()[index + 6]), (GetChildCount() == 8) ? ᜂ(ref context, context.ᜧ()[index + 7]) : 0));
		}

		/// <summary>
		/// Same argument order as EvaluateRange, but each value comes from the fzz child at that
		/// position and the result is handed to sink.
		/// </summary>
		internal override void WriteValue(ref FormulaCompiler.CalcContext context, ref Worksheet.IValueSource sink)
		{
			sink.ᜀ(ref context, EvaluateOddFirstPeriod(ref context, ᜀ(ref context, fzz[0]), ᜀ(ref context, fzz[1]), ᜀ(ref context, fzz[2]), ᜂ(ref context, fzz[3]), ᜂ(ref context, fzz[4]), ᜂ(ref context, fzz[5]), ᜀ(ref context, fzz[6]), (GetChildCount() == 8) ? ᜀ(ref context, fzz[7]) : 0));
		}

		internal override double Evaluate(ref FormulaCompiler.CalcContext context)
		{
			return EvaluateOddFirstPeriod(ref context, ᜀ(ref context, fzz[0]), ᜀ(ref context, fzz[1]), ᜀ(ref context, fzz[2]), ᜂ(ref context, fzz[3]), ᜂ(ref context, fzz[4]), ᜂ(ref context, fzz[5]), ᜀ(ref context, fzz[6]), (GetChildCount() == 8) ? ᜀ(ref context, fzz[7]) : 0);
		}

		/// <summary>
		/// Validation order matters only for speed; any single failed rule yields the Num error.
		/// Dates must satisfy issue &lt; settlement &lt; maturity, price and redemption must be
		/// positive, rate may be zero, frequency must be 1, 2 or 4, and basis must be 0 to 4.
		/// </summary>
		internal double EvaluateOddFirstPeriod(ref FormulaCompiler.CalcContext context, int settlement, int maturity, int issue, double rate, double price, double redemption, int frequency, int basis)
		{
			if (!context.hfm())
			{
				bool date1904 = ᜀ();
				if (!global::DateUtils.ᜁ((double)settlement, date1904) || !global::DateUtils.ᜁ((double)maturity, date1904) || !global::DateUtils.ᜁ((double)issue, date1904) || issue >= settlement || settlement >= maturity || rate < 0.0 || price <= 0.0 || redemption <= 0.0 || frequency < 1 || frequency > 4 || frequency == 3 || basis < 0 || basis > 4)
				{
					context.ᜀ(ValueError.Num);
					return 0.0;
				}
				// period starts as the default value and is filled by the following call; a false
				// return from that call also ends in the Num error.
				PeriodData period = default(PeriodData);
				if (ᜀ(ref context, settlement, maturity, issue, frequency, (DateValue.DayCountBasis)basis, ref period))
				{
					// ComputeYield is virtual, so this dispatches to the override below, which
					// forwards to the static ComputeYieldAdjustment.
					double result = ComputeYield(ref context, rate, price, redemption, ref period);
					return context.ᜈ(result);
				}
				context.ᜀ(ValueError.Num);
			}
			return 0.0;
		}

		/// <summary>
		/// Returns the simple return from a dirty price to the final payment, scaled by
		/// period.ᜀ()/period.ᜂ(). Example: rate 0.06 and period.ᜀ() 2 give coupon 3; price 100 with
		/// period.ᜁ() 0.25 gives 100.75; redemption 100 with period.ᜄ() 1 gives 103; (103 − 100.75)
		/// / 100.75 ≈ 0.022333, times 2/0.5 = 4, gives ≈ 0.0893.
		/// </summary>
		internal static double ComputeYieldAdjustment(ref FormulaCompiler.CalcContext context, double rate, double price, double redemption, ref PeriodData period)
		{
			double coupon = 100.0 * rate / period.ᜀ();
			// The price argument is raised by period.ᜁ() coupons before it is used as the base of
			// the return.
			double dirtyPrice = price + period.ᜁ() * coupon;
			return (redemption + period.ᜄ() * coupon - dirtyPrice) / dirtyPrice * (period.ᜀ() / period.ᜂ());
		}

		internal override double ComputeYield(ref FormulaCompiler.CalcContext context, double rate, double price, double redemption, ref PeriodData period)
		{
			return ComputeYieldAdjustment(ref context, rate, price, redemption, ref period);
		}
	}

	/// <summary>
	/// Uses the same validation and period filling as OddFirstPeriodFunction, but takes a yield as
	/// its fifth argument and turns it into a price through ComputeRateBalance.
	/// </summary>
	internal class EvenFirstPeriodFunction : FunctionBase
	{
		internal EvenFirstPeriodFunction(FormulaCompiler compiler, CalcKind.NodeKind kind, Argument[] arguments, Argument parent, bool flag)
			: base(compiler, kind, FunctionFlags.ᜈ | FunctionFlags.ᜏ, arguments, parent, flag)
		{
		}

		internal override void WriteOutput(ref FormulaCompiler.CalcContext context, IOperand operand)
		{
			((CellValue2)operand).ᜁ(Evaluate(ref context));
		}

		/// <summary>
		/// Argument layout matches OddFirstPeriodFunction: seven fixed slots, and basis from slot
		/// index+7 only when there are exactly 8 children.
		/// </summary>
		internal override void EvaluateRange(ref FormulaCompiler.CalcContext context, int index, CellValue2 result)
		{
			result.ᜁ(EvaluateFirstPeriodRate(ref context, ᜂ(ref context, context.ᜧ()[index]), ᜂ(ref context, context.ᜧ()[index + 1]), ᜂ(ref context, context.ᜧ()[index + 2]), ᜄ(ref context, context.ᜧ()[index + 3]), ᜄ(ref context, context.ᜧ()[index + 4]), ᜄ(ref context, context.ᜧ()[index + 5]), ᜂ(ref context, context.ᜧ()[index + 6]), (GetChildCount() == 8) ? ᜂ(ref context, context.ᜧ()[index + 7]) : 0));
		}

		internal override void WriteValue(ref FormulaCompiler.CalcContext context, ref Worksheet.IValueSource sink)
		{
			sink.ᜀ(ref context, EvaluateFirstPeriodRate(ref context, ᜀ(ref context, fzz[0]), ᜀ(ref context, fzz[1]), ᜀ(ref context, fzz[2]), ᜂ(ref context, fzz[3]), ᜂ(ref context, fzz[4]), ᜂ(ref context, fzz[5]), ᜀ(ref context, fzz[6]), (GetChildCount() == 8) ? ᜀ(ref context, fzz[7]) : 0));
		}

		internal override double Evaluate(ref FormulaCompiler.CalcContext context)
		{
			return EvaluateFirstPeriodRate(ref context, ᜀ(ref context, fzz[0]), ᜀ(ref context, fzz[1]), ᜀ(ref context, fzz[2]), ᜂ(ref context, fzz[3]), ᜂ(ref context, fzz[4]), ᜂ(ref context, fzz[5]), ᜀ(ref context, fzz[6]), (GetChildCount() == 8) ? ᜀ(ref context, fzz[7]) : 0);
		}

		/// <summary>
		/// Unlike the price-based variant, the fifth argument is not range-checked here; only rate
		/// ≥ 0, redemption &gt; 0, frequency in {1, 2, 4}, basis 0..4 and issue &lt; settlement
		/// &lt; maturity are enforced.
		/// </summary>
		internal double EvaluateFirstPeriodRate(ref FormulaCompiler.CalcContext context, int settlement, int maturity, int issue, double rate, double yieldRate, double redemption, int frequency, int basis)
		{
			if (!context.hfm())
			{
				bool date1904 = ᜀ();
				if (!global::DateUtils.ᜁ((double)settlement, date1904) || !global::DateUtils.ᜁ((double)maturity, date1904) || !global::DateUtils.ᜁ((double)issue, date1904) || issue >= settlement || settlement >= maturity || rate < 0.0 || redemption <= 0.0 || frequency < 1 || frequency > 4 || frequency == 3 || basis < 0 || basis > 4)
				{
					context.ᜀ(ValueError.Num);
					return 0.0;
				}
				PeriodData period = default(PeriodData);
				if (ᜀ(ref context, settlement, maturity, issue, frequency, (DateValue.DayCountBasis)basis, ref period))
				{
					double result = ComputeRate(ref context, rate, yieldRate, redemption, ref period);
					return context.ᜈ(result);
				}
				context.ᜀ(ValueError.Num);
			}
			return 0.0;
		}

		/// <summary>
		/// Discounts the final payment over period.ᜂ() fractions of a coupon period at yieldRate,
		/// then subtracts period.ᜁ() coupons. Example: rate 0.06, period.ᜀ() 2 → coupon 3;
		/// redemption 100, period.ᜄ() 1 → 103; yieldRate 0.08, period.ᜂ() 0.5 → factor 1.02;
		/// period.ᜁ() 0.25 → 0.75; result 103/1.02 − 0.75 ≈ 100.2304.
		/// </summary>
		internal static double ComputeRateBalance(ref FormulaCompiler.CalcContext context, double rate, double yieldRate, double redemption, ref PeriodData period)
		{
			double coupon = 100.0 * rate / period.ᜀ();
			double finalPayment = redemption + period.ᜄ() * coupon;
			// A zero from this factor would divide by zero; it can only happen for a negative
			// yieldRate, which the caller does not reject.
			double discountFactor = 1.0 + period.ᜂ() * yieldRate / period.ᜀ();
			double accrued = period.ᜁ() * coupon;
			return finalPayment / discountFactor - accrued;
		}

		internal override double ComputeRate(ref FormulaCompiler.CalcContext context, double rate, double yieldRate, double redemption, ref PeriodData period)
		{
			return ComputeRateBalance(ref context, rate, yieldRate, redemption, ref period);
		}
	}

	/// <summary>
	/// Prices a security from issue, settlement and maturity dates with simple interest, without
	/// any period data; the two year fractions it needs are built inline.
	/// </summary>
	internal class OddLastPeriodFunction : SimpleFunctionBase
	{
		internal OddLastPeriodFunction(FormulaCompiler compiler, CalcKind.NodeKind kind, Argument[] arguments, Argument parent, bool flag)
			: base(compiler, kind, FunctionFlags.ᜈ | FunctionFlags.ᜏ, arguments, parent, flag)
		{
		}

		internal override void WriteOutput(ref FormulaCompiler.CalcContext context, IOperand operand)
		{
			((CellValue2)operand).ᜁ(Evaluate(ref context));
		}

		/// <summary>
		/// Slots index..index+4 hold settlement, maturity, issue, rate and yieldRate; basis comes
		/// from slot index+5 only when there are exactly 6 children.
		/// </summary>
		internal override void EvaluateRange(ref FormulaCompiler.CalcContext context, int index, CellValue2 result)
		{
			result.ᜁ(EvaluateLastPeriod(ref context, ᜂ(ref context, context.ᜧ()[index]), ᜂ(ref context, context.ᜧ()[index + 1]), ᜂ(ref context, context.ᜧ()[index + 2]), ᜄ(ref context, context.ᜧ()[index + 3]), ᜄ(ref context, context.ᜧ()[index + 4]), (GetChildCount() == 6) ? ᜂ(ref context, context.ᜧ()[index + 5]) : 0));
		}

		internal override void WriteValue(ref FormulaCompiler.CalcContext context, ref Worksheet.IValueSource sink)
		{
			sink.ᜀ(ref context, EvaluateLastPeriod(ref context, ᜀ(ref context, fzz[0]), ᜀ(ref context, fzz[1]), ᜀ(ref context, fzz[2]), ᜂ(ref context, fzz[3]), ᜂ(ref context, fzz[4]), (GetChildCount() == 6) ? ᜀ(ref context, fzz[5]) : 0));
		}

		internal override double Evaluate(ref FormulaCompiler.CalcContext context)
		{
			return EvaluateLastPeriod(ref context, ᜀ(ref context, fzz[0]), ᜀ(ref context, fzz[1]), ᜀ(ref context, fzz[2]), ᜂ(ref context, fzz[3]), ᜂ(ref context, fzz[4]), (GetChildCount() == 6) ? ᜀ(ref context, fzz[5]) : 0);
		}

		/// <summary>
		/// Both rate and yieldRate must be non-negative, and the dates must satisfy issue &lt;
		/// settlement &lt; maturity, otherwise the Num error is set.
		/// </summary>
		private double EvaluateLastPeriod(ref FormulaCompiler.CalcContext context, int settlement, int maturity, int issue, double rate, double yieldRate, int basis)
		{
			if (!context.hfm())
			{
				bool date1904 = ᜀ();
				if (!global::DateUtils.ᜁ((double)settlement, date1904) || !global::DateUtils.ᜁ((double)maturity, date1904) || !global::DateUtils.ᜁ((double)issue, date1904) || settlement >= maturity || issue >= settlement || rate < 0.0 || yieldRate < 0.0 || basis < 0 || basis > 4)
				{
					context.ᜀ(ValueError.Num);
					return 0.0;
				}
				// The three DateValue locals start as defaults and are filled from the serial
				// numbers using the same date1904 flag that the validation used.
				DateValue issueDate = default(DateValue);
				DateValue settlementDate = default(DateValue);
				DateValue maturityDate = default(DateValue);
				issueDate.ᜂ((double)issue, date1904);
				settlementDate.ᜂ((double)settlement, date1904);
				maturityDate.ᜂ((double)maturity, date1904);
				double issueToMaturity = 0.0;
				double issueToSettlement = 0.0;
				// With basis 1 both year fractions share one average year length over the calendar
				// years from issue to settlement; other bases divide each day count by the
				// matching year value from DateValue.
				if (basis == 1)
				{
					double yearLength = 0.0;
					// Counts calendar years inclusively: issue in 2019 and settlement in 2021 give
					// 3, and the same year gives 1.
					int yearCount = settlementDate.ᜇ() + 1 - issueDate.ᜇ();
					// The two-year cases take exact lengths of 365, 365.5 or 366 depending on
					// where the settlement and issue dates fall relative to each other, instead of
					// averaging.
					if (yearCount == 2 && DateValue.ᜂ(settlementDate.ᜇ()))
					{
						// Here settlement's ᜆ() is 1, or 2 with ᜄ() below 29; when settlement's
						// (ᜆ, ᜄ) pair is at or before issue's the length is 365, otherwise 365.5.
						if (settlementDate.ᜆ() == 1 || (settlementDate.ᜆ() == 2 && settlementDate.ᜄ() < 29))
						{
							yearLength = ((settlementDate.ᜆ() < issueDate.ᜆ() || (settlementDate.ᜆ() == issueDate.ᜆ() && settlementDate.ᜄ() <= issueDate.ᜄ())) ? 365.0 : 365.5);
						}
						else if (issueDate.ᜆ() <= 2)
						{
							yearLength = 365.5;
						}
						else
						{
							yearLength = ((settlementDate.ᜆ() < issueDate.ᜆ() || (settlementDate.ᜆ() == issueDate.ᜆ() && settlementDate.ᜄ() <= issueDate.ᜄ())) ? 366.0 : 365.5);
						}
					}
					else if (yearCount == 2 && DateValue.ᜂ(issueDate.ᜇ()))
					{
						// Issue's ᜆ() is 1, or 2 with ᜄ() up to 29: the length is 365.5 when
						// settlement's (ᜆ, ᜄ) pair is strictly later than issue's, otherwise 366.
						if (issueDate.ᜆ() == 1 || (issueDate.ᜆ() == 2 && issueDate.ᜄ() <= 29))
						{
							yearLength = ((settlementDate.ᜆ() >= issueDate.ᜆ() && (settlementDate.ᜆ() != issueDate.ᜆ() || settlementDate.ᜄ() > issueDate.ᜄ())) ? 365.5 : 366.0);
						}
						else
						{
							yearLength = ((settlementDate.ᜆ() >= issueDate.ᜆ() && (settlementDate.ᜆ() != issueDate.ᜆ() || settlementDate.ᜄ() > issueDate.ᜄ())) ? 365.5 : 365.0);
						}
					}
					else
					{
						// Sums 365 or 366 per year according to DateValue.ᜂ, then averages: three
						// years with one counted as 366 total 1096, giving about 365.333.
						for (int year = issueDate.ᜇ(); year <= settlementDate.ᜇ(); year++)
						{
							yearLength += ((!DateValue.ᜂ(year)) ? 365.0 : 366.0);
						}
						yearLength /= (double)yearCount;
					}
					// Both fractions use the same divisor, so their difference below is the
					// settlement-to-maturity fraction on that year length.
					issueToMaturity = issueDate.ᜀ(maturityDate, (DateValue.DayCountBasis)basis) / yearLength;
					issueToSettlement = issueDate.ᜀ(settlementDate, (DateValue.DayCountBasis)basis) / yearLength;
				}
				else
				{
					issueToMaturity = issueDate.ᜀ(maturityDate, (DateValue.DayCountBasis)basis) / issueDate.ᜁ(maturityDate, (DateValue.DayCountBasis)basis);
					issueToSettlement = issueDate.ᜀ(settlementDate, (DateValue.DayCountBasis)basis) / issueDate.ᜁ(settlementDate, (DateValue.DayCountBasis)basis);
				}
				double settlementToMaturity = issueToMaturity - issueToSettlement;
				// With A = issueToMaturity and B = issueToSettlement, this gives (100 +
				// 100·A·rate) / (1 + (A − B)·yieldRate) − 100·B·rate. Example: A 1, B 0.5, rate
				// 0.1, yield 0.1 gives 110/1.05 − 5 ≈ 99.7619.
				double result = (100.0 + issueToMaturity * rate * 100.0) / (1.0 + settlementToMaturity * yieldRate) - issueToSettlement * rate * 100.0;
				return context.ᜈ(result);
			}
			return 0.0;
		}
	}

	/// <summary>
	/// Inverts OddLastPeriodFunction: it takes a price in place of a yield and uses the same date
	/// handling to return the simple yield.
	/// </summary>
	internal class OddLastPeriodRateFunction : SimpleFunctionBase
	{
		internal OddLastPeriodRateFunction(FormulaCompiler compiler, CalcKind.NodeKind kind, Argument[] arguments, Argument parent, bool flag)
			: base(compiler, kind, FunctionFlags.ᜈ | FunctionFlags.ᜏ, arguments, parent, flag)
		{
		}

		internal override void WriteOutput(ref FormulaCompiler.CalcContext context, IOperand operand)
		{
			((CellValue2)operand).ᜁ(Evaluate(ref context));
		}

		internal override void EvaluateRange(ref FormulaCompiler.CalcContext context, int index, CellValue2 result)
		{
			result.ᜁ(EvaluateLastPeriodRate(ref context, ᜂ(ref context, context.ᜧ()[index]), ᜂ(ref context, context.ᜧ()[index + 1]), ᜂ(ref context, context.ᜧ()[index + 2]), ᜄ(ref context, context.ᜧ()[index + 3]), ᜄ(ref context, context.ᜧ()[index + 4]), (GetChildCount() == 6) ? ᜂ(ref context, context.ᜧ()[index + 5]) : 0));
		}

		internal override void WriteValue(ref FormulaCompiler.CalcContext context, ref Worksheet.IValueSource sink)
		{
			sink.ᜀ(ref context, EvaluateLastPeriodRate(ref context, ᜀ(ref context, fzz[0]), ᜀ(ref context, fzz[1]), ᜀ(ref context, fzz[2]), ᜂ(ref context, fzz[3]), ᜂ(ref context, fzz[4]), (GetChildCount() == 6) ? ᜀ(ref context, fzz[5]) : 0));
		}

		internal override double Evaluate(ref FormulaCompiler.CalcContext context)
		{
			return EvaluateLastPeriodRate(ref context, ᜀ(ref context, fzz[0]), ᜀ(ref context, fzz[1]), ᜀ(ref context, fzz[2]), ᜂ(ref context, fzz[3]), ᜂ(ref context, fzz[4]), (GetChildCount() == 6) ? ᜀ(ref context, fzz[5]) : 0);
		}

		/// <summary>
		/// Requires price &gt; 0 rather than a non-negative yield; the other checks match the price
		/// variant.
		/// </summary>
		private double EvaluateLastPeriodRate(ref FormulaCompiler.CalcContext context, int settlement, int maturity, int issue, double rate, double price, int basis)
		{
			if (!context.hfm())
			{
				bool date1904 = ᜀ();
				if (!global::DateUtils.ᜁ((double)settlement, date1904) || !global::DateUtils.ᜁ((double)maturity, date1904) || !global::DateUtils.ᜁ((double)issue, date1904) || settlement >= maturity || issue >= settlement || rate < 0.0 || price <= 0.0 || basis < 0 || basis > 4)
				{
					context.ᜀ(ValueError.Num);
					return 0.0;
				}
				DateValue issueDate = default(DateValue);
				DateValue settlementDate = default(DateValue);
				DateValue maturityDate = default(DateValue);
				issueDate.ᜂ((double)issue, date1904);
				settlementDate.ᜂ((double)settlement, date1904);
				maturityDate.ᜂ((double)maturity, date1904);
				double issueToMaturity = 0.0;
				double issueToSettlement = 0.0;
				// This year-length block is identical to the one in EvaluateLastPeriod, so the two
				// functions stay consistent only while both copies are kept in step.
				if (basis == 1)
				{
					double yearLength = 0.0;
					int yearCount = settlementDate.ᜇ() + 1 - issueDate.ᜇ();
					if (yearCount == 2 && DateValue.ᜂ(settlementDate.ᜇ()))
					{
						if (settlementDate.ᜆ() == 1 || (settlementDate.ᜆ() == 2 && settlementDate.ᜄ() < 29))
						{
							yearLength = ((settlementDate.ᜆ() < issueDate.ᜆ() || (settlementDate.ᜆ() == issueDate.ᜆ() && settlementDate.ᜄ() <= issueDate.ᜄ())) ? 365.0 : 365.5);
						}
						else if (issueDate.ᜆ() <= 2)
						{
							yearLength = 365.5;
						}
						else
						{
							yearLength = ((settlementDate.ᜆ() < issueDate.ᜆ() || (settlementDate.ᜆ() == issueDate.ᜆ() && settlementDate.ᜄ() <= issueDate.ᜄ())) ? 366.0 : 365.5);
						}
					}
					else if (yearCount == 2 && DateValue.ᜂ(issueDate.ᜇ()))
					{
						if (issueDate.ᜆ() == 1 || (issueDate.ᜆ() == 2 && issueDate.ᜄ() <= 29))
						{
							yearLength = ((settlementDate.ᜆ() >= issueDate.ᜆ() && (settlementDate.ᜆ() != issueDate.ᜆ() || settlementDate.ᜄ() > issueDate.ᜄ())) ? 365.5 : 366.0);
						}
						else
						{
							yearLength = ((settlementDate.ᜆ() >= issueDate.ᜆ() && (settlementDate.ᜆ() != issueDate.ᜆ() || settlementDate.ᜄ() > issueDate.ᜄ())) ? 365.5 : 365.0);
						}
					}
					else
					{
						for (int year = issueDate.ᜇ(); year <= settlementDate.ᜇ(); year++)
						{
							yearLength += ((!DateValue.ᜂ(year)) ? 365.0 : 366.0);
						}
						yearLength /= (double)yearCount;
					}
					issueToMaturity = issueDate.ᜀ(maturityDate, (DateValue.DayCountBasis)basis) / yearLength;
					issueToSettlement = issueDate.ᜀ(settlementDate, (DateValue.DayCountBasis)basis) / yearLength;
				}
				else
				{
					issueToMaturity = issueDate.ᜀ(maturityDate, (DateValue.DayCountBasis)basis) / issueDate.ᜁ(maturityDate, (DateValue.DayCountBasis)basis);
					issueToSettlement = issueDate.ᜀ(settlementDate, (DateValue.DayCountBasis)basis) / issueDate.ᜁ(settlementDate, (DateValue.DayCountBasis)basis);
				}
				double settlementToMaturity = issueToMaturity - issueToSettlement;
				// Computes (1/(A − B))·((100 + 100·A·rate)/(price + 100·B·rate) − 1). Example: A
				// 1, B 0.5, rate 0.1, price 99.7619 gives 110/104.7619 = 1.05, minus 1 is 0.05,
				// divided by 0.5 gives 0.1, recovering the yield used in the price example.
				double result = 1.0 / settlementToMaturity * ((100.0 + issueToMaturity * rate * 100.0) / (price + issueToSettlement * rate * 100.0) - 1.0);
				return context.ᜈ(result);
			}
			return 0.0;
		}
	}

	/// <summary>
	/// Computes a discounted price from settlement, maturity, a discount rate and a redemption
	/// value.
	/// </summary>
	internal class DiscountPriceFunction : SimpleFunctionBase
	{
		internal DiscountPriceFunction(FormulaCompiler compiler, CalcKind.NodeKind kind, Argument[] arguments, Argument parent, bool flag)
			: base(compiler, kind, FunctionFlags.ᜈ | FunctionFlags.ᜏ, arguments, parent, flag)
		{
		}

		internal override void WriteOutput(ref FormulaCompiler.CalcContext context, IOperand operand)
		{
			((CellValue2)operand).ᜁ(Evaluate(ref context));
		}

		internal override void EvaluateRange(ref FormulaCompiler.CalcContext context, int index, CellValue2 result)
		{
			result.ᜁ(EvaluateDiscountPrice(ref context, ᜂ(ref context, context.ᜧ()[index]), ᜂ(ref context, context.ᜧ()[index + 1]), ᜄ(ref context, context.ᜧ()[index + 2]), ᜄ(ref context, context.ᜧ()[index + 3]), (GetChildCount() == 5) ? ᜂ(ref context, context.ᜧ()[index + 4]) : 0));
		}

		internal override void WriteValue(ref FormulaCompiler.CalcContext context, ref Worksheet.IValueSource sink)
		{
			sink.ᜀ(ref context, EvaluateDiscountPrice(ref context, ᜀ(ref context, fzz[0]), ᜀ(ref context, fzz[1]), ᜂ(ref context, fzz[2]), ᜂ(ref context, fzz[3]), (GetChildCount() == 5) ? ᜀ(ref context, fzz[4]) : 0));
		}

		internal override double Evaluate(ref FormulaCompiler.CalcContext context)
		{
			return EvaluateDiscountPrice(ref context, ᜀ(ref context, fzz[0]), ᜀ(ref context, fzz[1]), ᜂ(ref context, fzz[2]), ᜂ(ref context, fzz[3]), (GetChildCount() == 5) ? ᜀ(ref context, fzz[4]) : 0);
		}

		/// <summary>
		/// A zero discount is rejected like a negative one, because the check requires discount
		/// &gt; 0.
		/// </summary>
		private double EvaluateDiscountPrice(ref FormulaCompiler.CalcContext context, int settlement, int maturity, double discount, double redemption, int basis)
		{
			if (!context.hfm())
			{
				bool date1904 = ᜀ();
				if (!global::DateUtils.ᜁ((double)settlement, date1904) || !global::DateUtils.ᜁ((double)maturity, date1904) || settlement >= maturity || discount <= 0.0 || redemption <= 0.0 || basis < 0 || basis > 4)
				{
					context.ᜀ(ValueError.Num);
					return 0.0;
				}
				DateValue.DayCountBasis dayCountBasis = (DateValue.DayCountBasis)basis;
				DateValue settlementDate = default(DateValue);
				DateValue maturityDate = default(DateValue);
				settlementDate.ᜂ((double)settlement, date1904);
				maturityDate.ᜂ((double)maturity, date1904);
				// The year fraction is the DateValue day count for the basis divided by the
				// matching year value, both measured from settlement to maturity.
				double yearFraction = settlementDate.ᜀ(maturityDate, dayCountBasis) / settlementDate.ᜁ(maturityDate, dayCountBasis);
				// Example: redemption 100, discount 0.05 and a year fraction of 0.5 give 100 − 2.5
				// = 97.5.
				double result = redemption - discount * redemption * yearFraction;
				return context.ᜈ(result);
			}
			return 0.0;
		}
	}

	/// <summary>
	/// Returns the simple yield earned from buying at price and receiving redemption at maturity.
	/// </summary>
	internal class DiscountYieldFunction : SimpleFunctionBase
	{
		internal DiscountYieldFunction(FormulaCompiler compiler, CalcKind.NodeKind kind, Argument[] arguments, Argument parent, bool flag)
			: base(compiler, kind, FunctionFlags.ᜈ | FunctionFlags.ᜏ, arguments, parent, flag)
		{
		}

		internal override void WriteOutput(ref FormulaCompiler.CalcContext context, IOperand operand)
		{
			((CellValue2)operand).ᜁ(Evaluate(ref context));
		}

		internal override void EvaluateRange(ref FormulaCompiler.CalcContext context, int index, CellValue2 result)
		{
			result.ᜁ(EvaluateDiscountYield(ref context, ᜂ(ref context, context.ᜧ()[index]), ᜂ(ref context, context.ᜧ()[index + 1]), ᜄ(ref context, context.ᜧ()[index + 2]), ᜄ(ref context, context.ᜧ()[index + 3]), (GetChildCount() == 5) ? ᜂ(ref context, context.ᜧ()[index + 4]) : 0));
		}

		internal override void WriteValue(ref FormulaCompiler.CalcContext context, ref Worksheet.IValueSource sink)
		{
			sink.ᜀ(ref context, EvaluateDiscountYield(ref context, ᜀ(ref context, fzz[0]), ᜀ(ref context, fzz[1]), ᜂ(ref context, fzz[2]), ᜂ(ref context, fzz[3]), (GetChildCount() == 5) ? ᜀ(ref context, fzz[4]) : 0));
		}

		internal override double Evaluate(ref FormulaCompiler.CalcContext context)
		{
			return EvaluateDiscountYield(ref context, ᜀ(ref context, fzz[0]), ᜀ(ref context, fzz[1]), ᜂ(ref context, fzz[2]), ᜂ(ref context, fzz[3]), (GetChildCount() == 5) ? ᜀ(ref context, fzz[4]) : 0);
		}

		private double EvaluateDiscountYield(ref FormulaCompiler.CalcContext context, int settlement, int maturity, double price, double redemption, int basis)
		{
			if (!context.hfm())
			{
				bool date1904 = ᜀ();
				if (!global::DateUtils.ᜁ((double)settlement, date1904) || !global::DateUtils.ᜁ((double)maturity, date1904) || settlement >= maturity || price <= 0.0 || redemption <= 0.0 || basis < 0 || basis > 4)
				{
					context.ᜀ(ValueError.Num);
					return 0.0;
				}
				DateValue.DayCountBasis dayCountBasis = (DateValue.DayCountBasis)basis;
				DateValue settlementDate = default(DateValue);
				DateValue maturityDate = default(DateValue);
				settlementDate.ᜂ((double)settlement, date1904);
				maturityDate.ᜂ((double)maturity, date1904);
				double yearFraction = settlementDate.ᜀ(maturityDate, dayCountBasis) / settlementDate.ᜁ(maturityDate, dayCountBasis);
				// The gain is divided by price, then by the year fraction: price 97.5, redemption
				// 100 and fraction 0.5 give 2.5/97.5/0.5 ≈ 0.05128.
				double result = (redemption - price) / price / yearFraction;
				return context.ᜈ(result);
			}
			return 0.0;
		}
	}

	/// <summary>
	/// Returns the simple rate earned on an investment that grows to redemption between settlement
	/// and maturity.
	/// </summary>
	internal class IntRateFunction : SimpleFunctionBase
	{
		internal IntRateFunction(FormulaCompiler compiler, CalcKind.NodeKind kind, Argument[] arguments, Argument parent, bool flag)
			: base(compiler, kind, FunctionFlags.ᜈ | FunctionFlags.ᜏ, arguments, parent, flag)
		{
		}

		internal override void WriteOutput(ref FormulaCompiler.CalcContext context, IOperand operand)
		{
			((CellValue2)operand).ᜁ(Evaluate(ref context));
		}

		internal override void EvaluateRange(ref FormulaCompiler.CalcContext context, int index, CellValue2 result)
		{
			result.ᜁ(EvaluateTreasuryYield(ref context, ᜂ(ref context, context.ᜧ()[index]), ᜂ(ref context, context.ᜧ()[index + 1]), ᜄ(ref context, context.ᜧ()[index + 2]), ᜄ(ref context, context.ᜧ()[index + 3]), (GetChildCount() == 5) ? ᜂ(ref context, context.ᜧ()[index + 4]) : 0));
		}

		internal override void WriteValue(ref FormulaCompiler.CalcContext context, ref Worksheet.IValueSource sink)
		{
			sink.ᜀ(ref context, EvaluateTreasuryYield(ref context, ᜀ(ref context, fzz[0]), ᜀ(ref context, fzz[1]), ᜂ(ref context, fzz[2]), ᜂ(ref context, fzz[3]), (GetChildCount() == 5) ? ᜀ(ref context, fzz[4]) : 0));
		}

		internal override double Evaluate(ref FormulaCompiler.CalcContext context)
		{
			return EvaluateTreasuryYield(ref context, ᜀ(ref context, fzz[0]), ᜀ(ref context, fzz[1]), ᜂ(ref context, fzz[2]), ᜂ(ref context, fzz[3]), (GetChildCount() == 5) ? ᜀ(ref context, fzz[4]) : 0);
		}

		private double EvaluateTreasuryYield(ref FormulaCompiler.CalcContext context, int settlement, int maturity, double investment, double redemption, int basis)
		{
			if (!context.hfm())
			{
				bool date1904 = ᜀ();
				if (!global::DateUtils.ᜁ((double)settlement, date1904) || !global::DateUtils.ᜁ((double)maturity, date1904) || settlement >= maturity || investment <= 0.0 || redemption <= 0.0 || basis < 0 || basis > 4)
				{
					context.ᜀ(ValueError.Num);
					return 0.0;
				}
				// The year fraction comes from DayCountContext.ᜀ with the raw serial numbers, not
				// from DateValue locals as in the discount classes.
				double yearFraction = DayCountContext.ᜀ(ref context, settlement, maturity, basis, date1904);
				// Example: investment 97.5, redemption 100 and a fraction of 0.5 give ≈ 0.05128,
				// the same shape as the discount yield.
				double result = (redemption - investment) / investment / yearFraction;
				return context.ᜈ(result);
			}
			return 0.0;
		}
	}

	/// <summary>
	/// Returns a discount rate from price and redemption; it differs from IntRateFunction only in
	/// dividing the gain by redemption instead of by the amount paid.
	/// </summary>
	internal class DiscFunction : SimpleFunctionBase
	{
		internal DiscFunction(FormulaCompiler compiler, CalcKind.NodeKind kind, Argument[] arguments, Argument parent, bool flag)
			: base(compiler, kind, FunctionFlags.ᜈ | FunctionFlags.ᜏ, arguments, parent, flag)
		{
		}

		internal override void WriteOutput(ref FormulaCompiler.CalcContext context, IOperand operand)
		{
			((CellValue2)operand).ᜁ(Evaluate(ref context));
		}

		internal override void EvaluateRange(ref FormulaCompiler.CalcContext context, int index, CellValue2 result)
		{
			result.ᜁ(EvaluateTreasuryDiscount(ref context, ᜂ(ref context, context.ᜧ()[index]), ᜂ(ref context, context.ᜧ()[index + 1]), ᜄ(ref context, context.ᜧ()[index + 2]), ᜄ(ref context, context.ᜧ()[index + 3]), (GetChildCount() == 5) ? ᜂ(ref context, context.ᜧ()[index + 4]) : 0));
		}

		internal override void WriteValue(ref FormulaCompiler.CalcContext context, ref Worksheet.IValueSource sink)
		{
			sink.ᜀ(ref context, EvaluateTreasuryDiscount(ref context, ᜀ(ref context, fzz[0]), ᜀ(ref context, fzz[1]), ᜂ(ref context, fzz[2]), ᜂ(ref context, fzz[3]), (GetChildCount() == 5) ? ᜀ(ref context, fzz[4]) : 0));
		}

		internal override double Evaluate(ref FormulaCompiler.CalcContext context)
		{
			return EvaluateTreasuryDiscount(ref context, ᜀ(ref context, fzz[0]), ᜀ(ref context, fzz[1]), ᜂ(ref context, fzz[2]), ᜂ(ref context, fzz[3]), (GetChildCount() == 5) ? ᜀ(ref context, fzz[4]) : 0);
		}

		private double EvaluateTreasuryDiscount(ref FormulaCompiler.CalcContext context, int settlement, int maturity, double price, double redemption, int basis)
		{
			if (!context.hfm())
			{
				bool date1904 = ᜀ();
				if (!global::DateUtils.ᜁ((double)settlement, date1904) || !global::DateUtils.ᜁ((double)maturity, date1904) || settlement >= maturity || price <= 0.0 || redemption <= 0.0 || basis < 0 || basis > 4)
				{
					context.ᜀ(ValueError.Num);
					return 0.0;
				}
				double yearFraction = DayCountContext.ᜀ(ref context, settlement, maturity, basis, date1904);
				// Example: price 97.5, redemption 100 and a year fraction of 0.5 give 2.5/100/0.5
				// = 0.05, which recovers the discount used in the DiscountPriceFunction example.
				double result = (redemption - price) / redemption / yearFraction;
				return context.ᜈ(result);
			}
			return 0.0;
		}
	}

	internal partial class ReceivedFunction : SimpleFunctionBase
	{
		internal ReceivedFunction(FormulaCompiler compiler, CalcKind.NodeKind kind, Argument[] arguments, Argument parent, bool flag)
			: base(compiler, kind, FunctionFlags.ᜈ | FunctionFlags.ᜏ, arguments, parent, flag)
		{
		}

		internal override void WriteOutput(ref FormulaCompiler.CalcContext context, IOperand operand)
		{
			((CellValue2)operand).ᜁ(Evaluate(ref context));
		}

		/// <summary>
		/// Slots index..index+3 hold settlement, maturity and two numeric values; basis comes from
		/// slot index+4 only when there are exactly 5 children, otherwise it is 0.
		/// </summary>
		internal override void EvaluateRange(ref FormulaCompiler.CalcContext context, int index, CellValue2 result)
		{
			result.ᜁ(EvaluateReceived(ref context, ᜂ(ref context, context.ᜧ()[index]), ᜂ(ref context, context.ᜧ()[index + 1]), ᜄ(ref context, context.ᜧ()[index + 2]), ᜄ(ref context, context.ᜧ()[index + 3]), (GetChildCount() == 5) ? ᜂ(ref context, context.ᜧ()[index + 4]) : 0));
		}
	}
}
