internal partial class Calc
{
	internal partial class OddLYieldFunction : BondFunctionBase
	{
		/// <summary>
		/// Reads eight argument slots in order: settlement, maturity and last-interest date serials
		/// as integers, then rate, price and redemption as numbers, then frequency and basis. It
		/// stores the result in the cell. When only seven arguments were given, basis is 0.
		/// </summary>
		internal override void EvaluateInto(ref EvalContext.EvalArgs evaluator, ref Worksheet2.Cell cell)
		{
			cell.SetNumber(ref evaluator, ComputeCouponYield(ref evaluator, GetInt(ref evaluator, Arguments[0]), GetInt(ref evaluator, Arguments[1]), GetInt(ref evaluator, Arguments[2]), GetDouble(ref evaluator, Arguments[3]), GetDouble(ref evaluator, Arguments[4]), GetDouble(ref evaluator, Arguments[5]), GetInt(ref evaluator, Arguments[6]), ArgumentCount() == 8 ? GetInt(ref evaluator, Arguments[7]) : 0));
		}

		/// <summary>
		/// Uses the same argument reading as EvaluateInto but hands the number back to the caller.
		/// Any error travels on evaluator, not in the returned value.
		/// </summary>
		internal override double EvaluateNumber(ref EvalContext.EvalArgs evaluator)
		{
			return ComputeCouponYield(ref evaluator, GetInt(ref evaluator, Arguments[0]), GetInt(ref evaluator, Arguments[1]), GetInt(ref evaluator, Arguments[2]), GetDouble(ref evaluator, Arguments[3]), GetDouble(ref evaluator, Arguments[4]), GetDouble(ref evaluator, Arguments[5]), GetInt(ref evaluator, Arguments[6]), ArgumentCount() == 8 ? GetInt(ref evaluator, Arguments[7]) : 0);
		}

		/// <summary>
		/// Validates the inputs, lets TryComputePeriodCounts fill a CashflowParams from the dates,
		/// and passes that to the virtual CalculateValue. On any failure it sets #NUM on evaluator
		/// and returns 0.
		/// </summary>
		internal double ComputeCouponYield(ref EvalContext.EvalArgs evaluator, int settlement, int maturity, int lastInterest, double rate, double price, double redemption, int frequency, int basis)
		{
			// An error already raised while the arguments were fetched skips the whole
			// computation, so the first error stays the reported one.
			if (!evaluator.HasError())
			{
				// The flag selects the date system used by every serial check and conversion
				// below.
				bool date1904 = GetFlag();
				// Dates must run lastInterest < settlement < maturity. Rate may be zero, but price
				// and redemption must be positive. Frequency must be 1, 2 or 4, and basis 0
				// through 4, which keeps the later cast to DayCountBasis inside that range.
				if (!DateSpan.IsValidSerial((double)settlement, date1904) ||
					!DateSpan.IsValidSerial((double)maturity, date1904) ||
					!DateSpan.IsValidSerial((double)lastInterest, date1904) ||
					lastInterest >= settlement || settlement >= maturity ||
					rate < 0d || price <= 0d || redemption <= 0d ||
					frequency < 1 || frequency > 4 || frequency == 3 ||
					basis < 0 || basis > 4)
				{
					// Every validation failure above gets the same #NUM error; no input is
					// reported with a different code.
					evaluator.SetError(SpreadsheetGear.ValueError.Num);
				}
				else
				{
					// Starts from default field values. TryComputePeriodCounts fills the fields
					// that are later read through get_Frequency, get_Rate, get_Redemption and
					// get_Accrual.
					CashflowParams cashflow = default(CashflowParams);
					// A false return means the dates could not be turned into period counts. That
					// is reported as #NUM, the same as invalid arguments.
					if (TryComputePeriodCounts(ref evaluator, settlement, maturity, lastInterest, frequency, (DateValue.DayCountBasis)basis, ref cashflow))
					{
						// Dispatches through the override below, which reaches ComputeYieldRatio
						// with price in the third position.
						double value = CalculateValue(ref evaluator, rate, price, redemption, ref cashflow);
						return evaluator.ReturnNumber(value);
					}
					evaluator.SetError(SpreadsheetGear.ValueError.Num);
				}
			}
			// Reached only when an error is set. Callers must check evaluator rather than treat
			// this 0 as a computed result.
			return 0d;
		}

		/// <summary>
		/// Adds get_Rate() coupons to price, compares that total with the final payment (redemption
		/// plus get_Redemption() coupons), and annualises the relative gain. Example: rate 0.05 at
		/// frequency 2 gives coupon 2.5; get_Rate 0.5 and price 99 give 100.25; redemption 100 with
		/// get_Redemption 1 gives 102.5; (102.5 − 100.25) / 100.25 × 2 / 1 ≈ 0.04489.
		/// </summary>
		internal static double ComputeYieldRatio(ref EvalContext.EvalArgs evaluator, double rate, double price, double redemption, ref CashflowParams cashflow)
		{
			// Coupon per period on a face value of 100, so rate 0.05 at frequency 4 gives 1.25.
			double coupon = 100d * rate / cashflow.get_Frequency();
			double dirtyPrice = price + cashflow.get_Rate() * coupon;
			// The gain is measured over get_Accrual() periods. Multiplying by
			// get_Frequency()/get_Accrual() scales it to a yearly rate.
			return (redemption + cashflow.get_Redemption() * coupon - dirtyPrice) / dirtyPrice * (cashflow.get_Frequency() / cashflow.get_Accrual());
		}

		/// <summary>
		/// BondFunctionBase calls this from ComputeCouponYield. The price argument arrives here
		/// unchanged.
		/// </summary>
		internal override double CalculateValue(ref EvalContext.EvalArgs evaluator, double rate, double price, double redemption, ref CashflowParams cashflow)
		{
			return ComputeYieldRatio(ref evaluator, rate, price, redemption, ref cashflow);
		}
	}

	/// <summary>
	/// Computes a price-style value from the same bond inputs as the class above, with a yield in
	/// the fifth position instead of a price. It shares the same validation and period-count path.
	/// </summary>
	internal class OddLPriceFunction : BondFunctionBase
	{
		/// <summary>
		/// Passes fixed flags marking the function as number-returning and array-accepting. Every
		/// other constructor argument goes to BondFunctionBase unchanged.
		/// </summary>
		internal OddLPriceFunction(EvalContext context, FormulaEvaluator.NodeKind kind, EvalResult[] arguments, EvalResult result, bool flag) : base(context, kind, FunctionFlags.ReturnsNumber | FunctionFlags.AcceptsArrays, arguments, result, flag) {}

		/// <summary>
		/// options must also implement IResultSink, or the cast throws.
		/// </summary>
		internal override void WriteResult(ref EvalContext.EvalArgs evaluator, ReadOptions options)
		{
			((IResultSink)options).WriteNumber(EvaluateNumber(ref evaluator));
		}

		/// <summary>
		/// Reads the eight arguments from consecutive evaluator stack slots starting at index.
		/// Basis comes from index + 7 only when eight arguments were given; otherwise it is 0.
		/// </summary>
		internal override void EvaluateRange(ref EvalContext.EvalArgs evaluator, int index, IResultSink sink)
		{
			sink.WriteNumber(ComputePresentValueRatio(ref evaluator, GetStackInt(ref evaluator, evaluator.Stack()[index]), GetStackInt(ref evaluator, evaluator.Stack()[index + 1]), GetStackInt(ref evaluator, evaluator.Stack()[index + 2]), GetStackDouble(ref evaluator, evaluator.Stack()[index + 3]), GetStackDouble(ref evaluator, evaluator.Stack()[index + 4]), GetStackDouble(ref evaluator, evaluator.Stack()[index + 5]), GetStackInt(ref evaluator, evaluator.Stack()[index + 6]), ArgumentCount() == 8 ? GetStackInt(ref evaluator, evaluator.Stack()[index + 7]) : 0));
		}

		/// <summary>
		/// Writes the same value that EvaluateNumber returns straight into the target cell.
		/// </summary>
		internal override void EvaluateInto(ref EvalContext.EvalArgs evaluator, ref Worksheet2.Cell cell)
		{
			cell.SetNumber(ref evaluator, ComputePresentValueRatio(ref evaluator, GetInt(ref evaluator, Arguments[0]), GetInt(ref evaluator, Arguments[1]), GetInt(ref evaluator, Arguments[2]), GetDouble(ref evaluator, Arguments[3]), GetDouble(ref evaluator, Arguments[4]), GetDouble(ref evaluator, Arguments[5]), GetInt(ref evaluator, Arguments[6]), ArgumentCount() == 8 ? GetInt(ref evaluator, Arguments[7]) : 0));
		}

		internal override double EvaluateNumber(ref EvalContext.EvalArgs evaluator)
		{
			return ComputePresentValueRatio(ref evaluator, GetInt(ref evaluator, Arguments[0]), GetInt(ref evaluator, Arguments[1]), GetInt(ref evaluator, Arguments[2]), GetDouble(ref evaluator, Arguments[3]), GetDouble(ref evaluator, Arguments[4]), GetDouble(ref evaluator, Arguments[5]), GetInt(ref evaluator, Arguments[6]), ArgumentCount() == 8 ? GetInt(ref evaluator, Arguments[7]) : 0);
		}

		/// <summary>
		/// The checks match ComputeCouponYield except that yield is not range-checked. A zero or
		/// negative yield therefore reaches the formula.
		/// </summary>
		internal double ComputePresentValueRatio(ref EvalContext.EvalArgs evaluator, int settlement, int maturity, int lastInterest, double rate, double yield, double redemption, int frequency, int basis)
		{
			if (!evaluator.HasError())
			{
				bool date1904 = GetFlag();
				if (!DateSpan.IsValidSerial((double)settlement, date1904) ||
					!DateSpan.IsValidSerial((double)maturity, date1904) ||
					!DateSpan.IsValidSerial((double)lastInterest, date1904) ||
					lastInterest >= settlement || settlement >= maturity ||
					rate < 0d || redemption <= 0d ||
					frequency < 1 || frequency > 4 || frequency == 3 ||
					basis < 0 || basis > 4)
				{
					evaluator.SetError(SpreadsheetGear.ValueError.Num);
				}
				else
				{
					CashflowParams cashflow = default(CashflowParams);
					// Period counts come from the dates alone, so the numeric inputs cannot make
					// this call fail.
					if (TryComputePeriodCounts(ref evaluator, settlement, maturity, lastInterest, frequency, (DateValue.DayCountBasis)basis, ref cashflow))
					{
						// Dispatches to ComputeDuration through the override below.
						double value = CalculateValue(ref evaluator, rate, yield, redemption, ref cashflow);
						return evaluator.ReturnNumber(value);
					}
					// Same #NUM outcome as the validation branch, so callers cannot tell the two
					// failures apart.
					evaluator.SetError(SpreadsheetGear.ValueError.Num);
				}
			}
			return 0d;
		}

		/// <summary>
		/// Discounts the final payment (redemption plus get_Redemption() coupons) at simple
		/// interest over get_Accrual()/get_Frequency() of a year, then subtracts get_Rate()
		/// coupons. Example: rate 0.05 at frequency 2 gives coupon 2.5; redemption 100 with
		/// get_Redemption 1 gives 102.5; accrual 1 and yield 0.06 give factor 1.03; get_Rate 0.5
		/// gives 1.25; 102.5 / 1.03 − 1.25 ≈ 98.2646.
		/// </summary>
		internal static double ComputeDuration(ref EvalContext.EvalArgs evaluator, double rate, double yield, double redemption, ref CashflowParams cashflow)
		{
			double coupon = 100d * rate / cashflow.get_Frequency();
			double finalPayment = redemption + cashflow.get_Redemption() * coupon;
			// A yield of exactly −get_Frequency()/get_Accrual() makes this factor zero.
			double discountFactor = 1d + cashflow.get_Accrual() * yield / cashflow.get_Frequency();
			double accruedInterest = cashflow.get_Rate() * coupon;
			return finalPayment / discountFactor - accruedInterest;
		}

		internal override double CalculateValue(ref EvalContext.EvalArgs evaluator, double rate, double yield, double redemption, ref CashflowParams cashflow)
		{
			return ComputeDuration(ref evaluator, rate, yield, redemption, ref cashflow);
		}
	}

	/// <summary>
	/// Computes a value per 100 of face from settlement, maturity, issue, rate and yield. Each date
	/// is measured from issue as a year fraction under the chosen basis.
	/// </summary>
	internal class AccrualRateFunction : FunctionBase
	{
		internal AccrualRateFunction(EvalContext context, FormulaEvaluator.NodeKind kind, EvalResult[] arguments, EvalResult result, bool flag) : base(context, kind, FunctionFlags.ReturnsNumber | FunctionFlags.AcceptsArrays, arguments, result, flag) {}

		internal override void WriteResult(ref EvalContext.EvalArgs evaluator, ReadOptions options)
		{
			((IResultSink)options).WriteNumber(EvaluateNumber(ref evaluator));
		}

		/// <summary>
		/// Stack layout is settlement, maturity, issue, rate, yield and an optional basis, in
		/// consecutive slots from index.
		/// </summary>
		internal override void EvaluateRange(ref EvalContext.EvalArgs evaluator, int index, IResultSink sink)
		{
			sink.WriteNumber(ComputeAccrualRate(ref evaluator, GetStackInt(ref evaluator, evaluator.Stack()[index]), GetStackInt(ref evaluator, evaluator.Stack()[index + 1]), GetStackInt(ref evaluator, evaluator.Stack()[index + 2]), GetStackDouble(ref evaluator, evaluator.Stack()[index + 3]), GetStackDouble(ref evaluator, evaluator.Stack()[index + 4]), ArgumentCount() == 6 ? GetStackInt(ref evaluator, evaluator.Stack()[index + 5]) : 0));
		}

		internal override void EvaluateInto(ref EvalContext.EvalArgs evaluator, ref Worksheet2.Cell cell)
		{
			cell.SetNumber(ref evaluator, ComputeAccrualRate(ref evaluator, GetInt(ref evaluator, Arguments[0]), GetInt(ref evaluator, Arguments[1]), GetInt(ref evaluator, Arguments[2]), GetDouble(ref evaluator, Arguments[3]), GetDouble(ref evaluator, Arguments[4]), ArgumentCount() == 6 ? GetInt(ref evaluator, Arguments[5]) : 0));
		}

		internal override double EvaluateNumber(ref EvalContext.EvalArgs evaluator)
		{
			return ComputeAccrualRate(ref evaluator, GetInt(ref evaluator, Arguments[0]), GetInt(ref evaluator, Arguments[1]), GetInt(ref evaluator, Arguments[2]), GetDouble(ref evaluator, Arguments[3]), GetDouble(ref evaluator, Arguments[4]), ArgumentCount() == 6 ? GetInt(ref evaluator, Arguments[5]) : 0);
		}

		/// <summary>
		/// Validates the inputs, converts the three serials to DateValue, builds issue-based year
		/// fractions, and applies the price formula. Failures set #NUM and return 0.
		/// </summary>
		private double ComputeAccrualRate(ref EvalContext.EvalArgs evaluator, int settlement, int maturity, int issue, double rate, double yield, int basis)
		{
			if (!evaluator.HasError())
			{
				bool date1904 = GetFlag();
				// Dates must run issue < settlement < maturity. Rate and yield may be zero but not
				// negative.
				if (!DateSpan.IsValidSerial((double)settlement, date1904) ||
					!DateSpan.IsValidSerial((double)maturity, date1904) ||
					!DateSpan.IsValidSerial((double)issue, date1904) ||
					settlement >= maturity || issue >= settlement ||
					rate < 0d || yield < 0d ||
					basis < 0 || basis > 4)
				{
					evaluator.SetError(SpreadsheetGear.ValueError.Num);
				}
				else
				{
					// Each DateValue starts from its default and is then set from its serial under
					// the same date system that validated it.
					DateValue issueDate = default(DateValue);
					DateValue settlementDate = default(DateValue);
					DateValue maturityDate = default(DateValue);
					issueDate.SetSerial((double)issue, date1904);
					settlementDate.SetSerial((double)settlement, date1904);
					maturityDate.SetSerial((double)maturity, date1904);
					double issueToMaturity = 0d;
					double issueToSettlement = 0d;
					double settlementToMaturity, price;
					// Basis 1 divides both day counts by one shared year length. That length comes
					// from the calendar years of issue and settlement only, never from maturity.
					if (basis == 1)
					{
						// Starts at zero because the fall-through branch below accumulates into
						// it.
						double yearLength = 0d;
						// Counts the calendar years from issue to settlement inclusive. Issue in
						// 2019 and settlement in 2021 gives 3; two dates in the same year give 1.
						int yearCount = settlementDate.GetYear() + 1 - issueDate.GetYear();
						// Adjacent years with a leap settlement year. The result is 365, 365.5 or
						// 366, depending on whether settlement falls before 29 February and
						// whether its month and day are on or before those of issue.
						if (yearCount == 2 && DateValue.IsLeapYear(settlementDate.GetYear()))
						{
							// A settlement month and day on or before issue's month and day gives
							// 365; a later one gives 365.5.
							if (settlementDate.GetMonth() == 1 || (settlementDate.GetMonth() == 2 && settlementDate.GetDay() < 29))
								yearLength = settlementDate.GetMonth() < issueDate.GetMonth() || (settlementDate.GetMonth() == issueDate.GetMonth() && settlementDate.GetDay() <= issueDate.GetDay()) ? 365d : 365.5;
							else if (issueDate.GetMonth() <= 2)
								yearLength = 365.5;
							else
								yearLength = settlementDate.GetMonth() < issueDate.GetMonth() || (settlementDate.GetMonth() == issueDate.GetMonth() && settlementDate.GetDay() <= issueDate.GetDay()) ? 366d : 365.5;
						}
						else if (yearCount == 2 && DateValue.IsLeapYear(issueDate.GetYear()))
						{
							// Adjacent years with a leap issue year. A January or February issue
							// gives 366 when settlement's month and day are on or before issue's,
							// otherwise 365.5. A later issue gives 365 or 365.5 by the same
							// comparison.
							if (issueDate.GetMonth() == 1 || (issueDate.GetMonth() == 2 && issueDate.GetDay() <= 29))
							{
								if (settlementDate.GetMonth() < issueDate.GetMonth() || (settlementDate.GetMonth() == issueDate.GetMonth() && settlementDate.GetDay() <= issueDate.GetDay()))
									yearLength = 366d;
								else
									yearLength = 365.5;
							}
							else if (settlementDate.GetMonth() < issueDate.GetMonth() || (settlementDate.GetMonth() == issueDate.GetMonth() && settlementDate.GetDay() <= issueDate.GetDay()))
								yearLength = 365d;
							else
								yearLength = 365.5;
						}
						else
						{
							// Covers every other case by averaging the actual lengths of all years
							// from issue to settlement. For 2019–2021 that is (365 + 365 + 366) /
							// 3 ≈ 365.33; two adjacent non-leap years give 365; a single year
							// gives its own length.
							for (int year = issueDate.GetYear(); year <= settlementDate.GetYear(); year++)
								yearLength += DateValue.IsLeapYear(year) ? 366d : 365d;
							yearLength /= yearCount;
						}
						// Both fractions share yearLength, so their difference below stays
						// consistent on this basis.
						issueToMaturity = issueDate.Difference(maturityDate, (DateValue.DayCountBasis)basis) / yearLength;
						issueToSettlement = issueDate.Difference(settlementDate, (DateValue.DayCountBasis)basis) / yearLength;
					}
					else
					{
						// Other bases call AverageYearLength for each span separately. The two
						// fractions may therefore divide by different year lengths.
						issueToMaturity = issueDate.Difference(maturityDate, (DateValue.DayCountBasis)basis) / issueDate.AverageYearLength(maturityDate, (DateValue.DayCountBasis)basis);
						issueToSettlement = issueDate.Difference(settlementDate, (DateValue.DayCountBasis)basis) / issueDate.AverageYearLength(settlementDate, (DateValue.DayCountBasis)basis);
					}
					// Years from settlement to maturity, derived from the two issue-based
					// fractions rather than measured directly.
					settlementToMaturity = issueToMaturity - issueToSettlement;
					// Takes 100 plus interest from issue to maturity, discounts it at simple yield
					// over the remaining span, and subtracts interest accrued from issue to
					// settlement. Example: issueToMaturity 1, issueToSettlement 0.25, rate 0.05
					// and yield 0.06 give 105 / 1.045 − 1.25 ≈ 99.2285.
					price = (100d + issueToMaturity * rate * 100d) / (1d + settlementToMaturity * yield) - issueToSettlement * rate * 100d;
					return evaluator.ReturnNumber(price);
				}
			}
			return 0d;
		}
	}

	/// <summary>
	/// Solves the same relationship as AccrualRateFunction for yield, given a price, with an
	/// identical year-fraction computation.
	/// </summary>
	internal class RateReturnFunction : FunctionBase
	{
		internal RateReturnFunction(EvalContext context, FormulaEvaluator.NodeKind kind, EvalResult[] arguments, EvalResult result, bool flag) : base(context, kind, FunctionFlags.ReturnsNumber | FunctionFlags.AcceptsArrays, arguments, result, flag) {}

		internal override void WriteResult(ref EvalContext.EvalArgs evaluator, ReadOptions options)
		{
			((IResultSink)options).WriteNumber(EvaluateNumber(ref evaluator));
		}

		/// <summary>
		/// Stack layout matches AccrualRateFunction, except that the fifth slot holds a price.
		/// </summary>
		internal override void EvaluateRange(ref EvalContext.EvalArgs evaluator, int index, IResultSink sink)
		{
			sink.WriteNumber(ComputeReturnRate(ref evaluator, GetStackInt(ref evaluator, evaluator.Stack()[index]), GetStackInt(ref evaluator, evaluator.Stack()[index + 1]), GetStackInt(ref evaluator, evaluator.Stack()[index + 2]), GetStackDouble(ref evaluator, evaluator.Stack()[index + 3]), GetStackDouble(ref evaluator, evaluator.Stack()[index + 4]), ArgumentCount() == 6 ? GetStackInt(ref evaluator, evaluator.Stack()[index + 5]) : 0));
		}

		internal override void EvaluateInto(ref EvalContext.EvalArgs evaluator, ref Worksheet2.Cell cell)
		{
			cell.SetNumber(ref evaluator, ComputeReturnRate(ref evaluator, GetInt(ref evaluator, Arguments[0]), GetInt(ref evaluator, Arguments[1]), GetInt(ref evaluator, Arguments[2]), GetDouble(ref evaluator, Arguments[3]), GetDouble(ref evaluator, Arguments[4]), ArgumentCount() == 6 ? GetInt(ref evaluator, Arguments[5]) : 0));
		}

		internal override double EvaluateNumber(ref EvalContext.EvalArgs evaluator)
		{
			return ComputeReturnRate(ref evaluator, GetInt(ref evaluator, Arguments[0]), GetInt(ref evaluator, Arguments[1]), GetInt(ref evaluator, Arguments[2]), GetDouble(ref evaluator, Arguments[3]), GetDouble(ref evaluator, Arguments[4]), ArgumentCount() == 6 ? GetInt(ref evaluator, Arguments[5]) : 0);
		}

		/// <summary>
		/// Follows the same validation, date setup and year fractions as ComputeAccrualRate, then
		/// inverts its price formula to get a yield.
		/// </summary>
		private double ComputeReturnRate(ref EvalContext.EvalArgs evaluator, int settlement, int maturity, int issue, double rate, double price, int basis)
		{
			if (!evaluator.HasError())
			{
				bool date1904 = GetFlag();
				// Price must be positive. Rate may be zero but not negative.
				if (!DateSpan.IsValidSerial((double)settlement, date1904) ||
					!DateSpan.IsValidSerial((double)maturity, date1904) ||
					!DateSpan.IsValidSerial((double)issue, date1904) ||
					settlement >= maturity || issue >= settlement ||
					rate < 0d || price <= 0d ||
					basis < 0 || basis > 4)
				{
					evaluator.SetError(SpreadsheetGear.ValueError.Num);
				}
				else
				{
					DateValue issueDate = default(DateValue);
					DateValue settlementDate = default(DateValue);
					DateValue maturityDate = default(DateValue);
					issueDate.SetSerial((double)issue, date1904);
					settlementDate.SetSerial((double)settlement, date1904);
					maturityDate.SetSerial((double)maturity, date1904);
					double issueToMaturity = 0d;
					double issueToSettlement = 0d;
					double settlementToMaturity, yield;
					// Year-length rules here match ComputeAccrualRate case by case. Because of
					// that match, this function's yield reproduces that function's price and the
					// reverse.
					if (basis == 1)
					{
						double yearLength = 0d;
						int yearCount = settlementDate.GetYear() + 1 - issueDate.GetYear();
						if (yearCount == 2 && DateValue.IsLeapYear(settlementDate.GetYear()))
						{
							if (settlementDate.GetMonth() == 1 || (settlementDate.GetMonth() == 2 && settlementDate.GetDay() < 29))
								yearLength = settlementDate.GetMonth() < issueDate.GetMonth() || (settlementDate.GetMonth() == issueDate.GetMonth() && settlementDate.GetDay() <= issueDate.GetDay()) ? 365d : 365.5;
							else if (issueDate.GetMonth() <= 2)
								yearLength = 365.5;
							else
								yearLength = settlementDate.GetMonth() < issueDate.GetMonth() || (settlementDate.GetMonth() == issueDate.GetMonth() && settlementDate.GetDay() <= issueDate.GetDay()) ? 366d : 365.5;
						}
						else if (yearCount == 2 && DateValue.IsLeapYear(issueDate.GetYear()))
						{
							if (issueDate.GetMonth() == 1 || (issueDate.GetMonth() == 2 && issueDate.GetDay() <= 29))
							{
								if (settlementDate.GetMonth() < issueDate.GetMonth() || (settlementDate.GetMonth() == issueDate.GetMonth() && settlementDate.GetDay() <= issueDate.GetDay()))
									yearLength = 366d;
								else
									yearLength = 365.5;
							}
							else if (settlementDate.GetMonth() < issueDate.GetMonth() || (settlementDate.GetMonth() == issueDate.GetMonth() && settlementDate.GetDay() <= issueDate.GetDay()))
								yearLength = 365d;
							else
								yearLength = 365.5;
						}
						else
						{
							for (int year = issueDate.GetYear(); year <= settlementDate.GetYear(); year++)
								yearLength += DateValue.IsLeapYear(year) ? 366d : 365d;
							yearLength /= yearCount;
						}
						issueToMaturity = issueDate.Difference(maturityDate, (DateValue.DayCountBasis)basis) / yearLength;
						issueToSettlement = issueDate.Difference(settlementDate, (DateValue.DayCountBasis)basis) / yearLength;
					}
					else
					{
						issueToMaturity = issueDate.Difference(maturityDate, (DateValue.DayCountBasis)basis) / issueDate.AverageYearLength(maturityDate, (DateValue.DayCountBasis)basis);
						issueToSettlement = issueDate.Difference(settlementDate, (DateValue.DayCountBasis)basis) / issueDate.AverageYearLength(settlementDate, (DateValue.DayCountBasis)basis);
					}
					settlementToMaturity = issueToMaturity - issueToSettlement;
					// Inverse of the price formula. The price 99.2285, with fractions 1 and 0.25
					// and rate 0.05, gives 105 / 100.4785 − 1 = 0.045, and dividing by 0.75 gives
					// back 0.06.
					yield = 1d / settlementToMaturity * ((100d + issueToMaturity * rate * 100d) / (price + issueToSettlement * rate * 100d) - 1d);
					return evaluator.ReturnNumber(yield);
				}
			}
			return 0d;
		}
	}

	/// <summary>
	/// Turns a discount rate into a price: redemption minus discount × redemption × the year
	/// fraction from settlement to maturity.
	/// </summary>
	internal class DiscountRateFunction : FunctionBase
	{
		internal DiscountRateFunction(EvalContext context, FormulaEvaluator.NodeKind kind, EvalResult[] arguments, EvalResult result, bool flag) : base(context, kind, FunctionFlags.ReturnsNumber | FunctionFlags.AcceptsArrays, arguments, result, flag) {}

		internal override void WriteResult(ref EvalContext.EvalArgs evaluator, ReadOptions options)
		{
			((IResultSink)options).WriteNumber(EvaluateNumber(ref evaluator));
		}

		internal override void EvaluateRange(ref EvalContext.EvalArgs evaluator, int index, IResultSink sink)
		{
			// Stack layout is settlement, maturity, discount, redemption and an optional basis, in
			// slots index through index + 4.
			sink.WriteNumber(ComputeDiscountRate(ref evaluator, GetStackInt(ref evaluator, evaluator.Stack()[index]), GetStackInt(ref evaluator, evaluator.Stack()[index + 1]), GetStackDouble(ref evaluator, evaluator.Stack()[index + 2]), GetStackDouble(ref evaluator, evaluator.Stack()[index + 3]), ArgumentCount() == 5 ? GetStackInt(ref evaluator, evaluator.Stack()[index + 4]) : 0));
		}

		internal override void EvaluateInto(ref EvalContext.EvalArgs evaluator, ref Worksheet2.Cell cell)
		{
			cell.SetNumber(ref evaluator, ComputeDiscountRate(ref evaluator, GetInt(ref evaluator, Arguments[0]), GetInt(ref evaluator, Arguments[1]), GetDouble(ref evaluator, Arguments[2]), GetDouble(ref evaluator, Arguments[3]), ArgumentCount() == 5 ? GetInt(ref evaluator, Arguments[4]) : 0));
		}

		internal override double EvaluateNumber(ref EvalContext.EvalArgs evaluator)
		{
			return ComputeDiscountRate(ref evaluator, GetInt(ref evaluator, Arguments[0]), GetInt(ref evaluator, Arguments[1]), GetDouble(ref evaluator, Arguments[2]), GetDouble(ref evaluator, Arguments[3]), ArgumentCount() == 5 ? GetInt(ref evaluator, Arguments[4]) : 0);
		}

		private double ComputeDiscountRate(ref EvalContext.EvalArgs evaluator, int settlement, int maturity, double discount, double redemption, int basis)
		{
			if (!evaluator.HasError())
			{
				bool date1904 = GetFlag();
				// Discount and redemption must both be positive, and settlement must fall strictly
				// before maturity.
				if (!DateSpan.IsValidSerial((double)settlement, date1904) ||
					!DateSpan.IsValidSerial((double)maturity, date1904) ||
					settlement >= maturity || discount <= 0d || redemption <= 0d ||
					basis < 0 || basis > 4)
				{
					evaluator.SetError(SpreadsheetGear.ValueError.Num);
				}
				else
				{
					DateValue.DayCountBasis dayCount = (DateValue.DayCountBasis)basis;
					DateValue settlementDate = default(DateValue);
					DateValue maturityDate = default(DateValue);
					settlementDate.SetSerial((double)settlement, date1904);
					maturityDate.SetSerial((double)maturity, date1904);
					// The year fraction is the day count divided by AverageYearLength for the same
					// two dates and basis. A span of half the average year gives 0.5.
					double yearFraction = settlementDate.Difference(maturityDate, dayCount) / settlementDate.AverageYearLength(maturityDate, dayCount);
					// Example: redemption 100, discount 0.05 and fraction 0.5 give 100 − 2.5 =
					// 97.5. Nothing bounds the result, so a large discount or a long span drives
					// it negative.
					double price = redemption - discount * redemption * yearFraction;
					return evaluator.ReturnNumber(price);
				}
			}
			return 0d;
		}
	}

	/// <summary>
	/// Gives the simple annualised return of redemption over investment, with DateValue year
	/// fractions.
	/// </summary>
	internal class SimpleReturnFunction : FunctionBase
	{
		internal SimpleReturnFunction(EvalContext context, FormulaEvaluator.NodeKind kind, EvalResult[] arguments, EvalResult result, bool flag) : base(context, kind, FunctionFlags.ReturnsNumber | FunctionFlags.AcceptsArrays, arguments, result, flag) {}

		internal override void WriteResult(ref EvalContext.EvalArgs evaluator, ReadOptions options)
		{
			((IResultSink)options).WriteNumber(EvaluateNumber(ref evaluator));
		}

		internal override void EvaluateRange(ref EvalContext.EvalArgs evaluator, int index, IResultSink sink)
		{
			sink.WriteNumber(ComputeSimpleReturn(ref evaluator, GetStackInt(ref evaluator, evaluator.Stack()[index]), GetStackInt(ref evaluator, evaluator.Stack()[index + 1]), GetStackDouble(ref evaluator, evaluator.Stack()[index + 2]), GetStackDouble(ref evaluator, evaluator.Stack()[index + 3]), ArgumentCount() == 5 ? GetStackInt(ref evaluator, evaluator.Stack()[index + 4]) : 0));
		}

		internal override void EvaluateInto(ref EvalContext.EvalArgs evaluator, ref Worksheet2.Cell cell)
		{
			cell.SetNumber(ref evaluator, ComputeSimpleReturn(ref evaluator, GetInt(ref evaluator, Arguments[0]), GetInt(ref evaluator, Arguments[1]), GetDouble(ref evaluator, Arguments[2]), GetDouble(ref evaluator, Arguments[3]), ArgumentCount() == 5 ? GetInt(ref evaluator, Arguments[4]) : 0));
		}

		internal override double EvaluateNumber(ref EvalContext.EvalArgs evaluator)
		{
			return ComputeSimpleReturn(ref evaluator, GetInt(ref evaluator, Arguments[0]), GetInt(ref evaluator, Arguments[1]), GetDouble(ref evaluator, Arguments[2]), GetDouble(ref evaluator, Arguments[3]), ArgumentCount() == 5 ? GetInt(ref evaluator, Arguments[4]) : 0);
		}

		private double ComputeSimpleReturn(ref EvalContext.EvalArgs evaluator, int settlement, int maturity, double investment, double redemption, int basis)
		{
			if (!evaluator.HasError())
			{
				bool date1904 = GetFlag();
				// Investment must be positive because it is a divisor in the rate formula.
				if (!DateSpan.IsValidSerial((double)settlement, date1904) ||
					!DateSpan.IsValidSerial((double)maturity, date1904) ||
					settlement >= maturity || investment <= 0d || redemption <= 0d ||
					basis < 0 || basis > 4)
				{
					evaluator.SetError(SpreadsheetGear.ValueError.Num);
				}
				else
				{
					DateValue.DayCountBasis dayCount = (DateValue.DayCountBasis)basis;
					DateValue settlementDate = default(DateValue);
					DateValue maturityDate = default(DateValue);
					settlementDate.SetSerial((double)settlement, date1904);
					maturityDate.SetSerial((double)maturity, date1904);
					// Uses the same year-fraction rule as ComputeDiscountRate: day count over
					// AverageYearLength for these dates.
					double yearFraction = settlementDate.Difference(maturityDate, dayCount) / settlementDate.AverageYearLength(maturityDate, dayCount);
					// Example: investment 97.5, redemption 100 and fraction 0.5 give 2.5 / 97.5 /
					// 0.5 ≈ 0.05128. A redemption below the investment gives a negative rate.
					double rate = (redemption - investment) / investment / yearFraction;
					return evaluator.ReturnNumber(rate);
				}
			}
			return 0d;
		}
	}

	/// <summary>
	/// Uses the same return formula as SimpleReturnFunction, but the year fraction comes from
	/// YearFracFunction.CalculateYearFrac instead of DateValue directly.
	/// </summary>
	internal class IntRateFunction : FunctionBase
	{
		internal IntRateFunction(EvalContext context, FormulaEvaluator.NodeKind kind, EvalResult[] arguments, EvalResult result, bool flag) : base(context, kind, FunctionFlags.ReturnsNumber | FunctionFlags.AcceptsArrays, arguments, result, flag) {}

		internal override void WriteResult(ref EvalContext.EvalArgs evaluator, ReadOptions options)
		{
			((IResultSink)options).WriteNumber(EvaluateNumber(ref evaluator));
		}

		internal override void EvaluateRange(ref EvalContext.EvalArgs evaluator, int index, IResultSink sink)
		{
			sink.WriteNumber(ComputeSimpleYield(ref evaluator, GetStackInt(ref evaluator, evaluator.Stack()[index]), GetStackInt(ref evaluator, evaluator.Stack()[index + 1]), GetStackDouble(ref evaluator, evaluator.Stack()[index + 2]), GetStackDouble(ref evaluator, evaluator.Stack()[index + 3]), ArgumentCount() == 5 ? GetStackInt(ref evaluator, evaluator.Stack()[index + 4]) : 0));
		}

		internal override void EvaluateInto(ref EvalContext.EvalArgs evaluator, ref Worksheet2.Cell cell)
		{
			cell.SetNumber(ref evaluator, ComputeSimpleYield(ref evaluator, GetInt(ref evaluator, Arguments[0]), GetInt(ref evaluator, Arguments[1]), GetDouble(ref evaluator, Arguments[2]), GetDouble(ref evaluator, Arguments[3]), ArgumentCount() == 5 ? GetInt(ref evaluator, Arguments[4]) : 0));
		}

		internal override double EvaluateNumber(ref EvalContext.EvalArgs evaluator)
		{
			return ComputeSimpleYield(ref evaluator, GetInt(ref evaluator, Arguments[0]), GetInt(ref evaluator, Arguments[1]), GetDouble(ref evaluator, Arguments[2]), GetDouble(ref evaluator, Arguments[3]), ArgumentCount() == 5 ? GetInt(ref evaluator, Arguments[4]) : 0);
		}

		private double ComputeSimpleYield(ref EvalContext.EvalArgs evaluator, int settlement, int maturity, double price, double redemption, int basis)
		{
			if (!evaluator.HasError())
			{
				bool date1904 = GetFlag();
				if (!DateSpan.IsValidSerial((double)settlement, date1904) ||
					!DateSpan.IsValidSerial((double)maturity, date1904) ||
					settlement >= maturity || price <= 0d || redemption <= 0d ||
					basis < 0 || basis > 4)
				{
					evaluator.SetError(SpreadsheetGear.ValueError.Num);
				}
				else
				{
					// Passes the raw serials, basis and date-system flag through, so the fraction
					// follows that function's basis rules.
					double yearFraction = YearFracFunction.CalculateYearFrac(ref evaluator, settlement, maturity, basis, date1904);
					// Example: price 98, redemption 100 and fraction 0.25 give 2 / 98 / 0.25 ≈
					// 0.0816.
					double yield = (redemption - price) / price / yearFraction;
					return evaluator.ReturnNumber(yield);
				}
			}
			return 0d;
		}
	}

	/// <summary>
	/// Gives the annualised discount rate from price and redemption over a CalculateYearFrac year
	/// fraction.
	/// </summary>
	internal class DiscFunction : FunctionBase
	{
		internal DiscFunction(EvalContext context, FormulaEvaluator.NodeKind kind, EvalResult[] arguments, EvalResult result, bool flag) : base(context, kind, FunctionFlags.ReturnsNumber | FunctionFlags.AcceptsArrays, arguments, result, flag) {}

		internal override void WriteResult(ref EvalContext.EvalArgs evaluator, ReadOptions options)
		{
			((IResultSink)options).WriteNumber(EvaluateNumber(ref evaluator));
		}

		internal override void EvaluateRange(ref EvalContext.EvalArgs evaluator, int index, IResultSink sink)
		{
			sink.WriteNumber(ComputeSimpleDiscount(ref evaluator, GetStackInt(ref evaluator, evaluator.Stack()[index]), GetStackInt(ref evaluator, evaluator.Stack()[index + 1]), GetStackDouble(ref evaluator, evaluator.Stack()[index + 2]), GetStackDouble(ref evaluator, evaluator.Stack()[index + 3]), ArgumentCount() == 5 ? GetStackInt(ref evaluator, evaluator.Stack()[index + 4]) : 0));
		}

		internal override void EvaluateInto(ref EvalContext.EvalArgs evaluator, ref Worksheet2.Cell cell)
		{
			cell.SetNumber(ref evaluator, ComputeSimpleDiscount(ref evaluator, GetInt(ref evaluator, Arguments[0]), GetInt(ref evaluator, Arguments[1]), GetDouble(ref evaluator, Arguments[2]), GetDouble(ref evaluator, Arguments[3]), ArgumentCount() == 5 ? GetInt(ref evaluator, Arguments[4]) : 0));
		}

		internal override double EvaluateNumber(ref EvalContext.EvalArgs evaluator)
		{
			return ComputeSimpleDiscount(ref evaluator, GetInt(ref evaluator, Arguments[0]), GetInt(ref evaluator, Arguments[1]), GetDouble(ref evaluator, Arguments[2]), GetDouble(ref evaluator, Arguments[3]), ArgumentCount() == 5 ? GetInt(ref evaluator, Arguments[4]) : 0);
		}

		private double ComputeSimpleDiscount(ref EvalContext.EvalArgs evaluator, int settlement, int maturity, double price, double redemption, int basis)
		{
			if (!evaluator.HasError())
			{
				bool date1904 = GetFlag();
				if (!DateSpan.IsValidSerial((double)settlement, date1904) ||
					!DateSpan.IsValidSerial((double)maturity, date1904) ||
					settlement >= maturity || price <= 0d || redemption <= 0d ||
					basis < 0 || basis > 4)
				{
					evaluator.SetError(SpreadsheetGear.ValueError.Num);
				}
				else
				{
					// This is the same year-fraction source as ComputeSimpleYield, so the two
					// results differ only in their divisor.
					double yearFraction = YearFracFunction.CalculateYearFrac(ref evaluator, settlement, maturity, basis, date1904);
					// Divides the gain by redemption rather than price. Price 98, redemption 100
					// and fraction 0.25 give 2 / 100 / 0.25 = 0.08, below the 0.0816 that the
					// price-based formula gives.
					double discount = (redemption - price) / redemption / yearFraction;
					return evaluator.ReturnNumber(discount);
				}
			}
			return 0d;
		}
	}

	internal partial class DurationFunction : FunctionBase
	{
		/// <summary>
		/// Number-returning and array-accepting. All three evaluation paths below pass five values
		/// to ComputeDuration: two integer serials, two numbers and a basis that defaults to 0.
		/// </summary>
		internal DurationFunction(EvalContext context, FormulaEvaluator.NodeKind kind, EvalResult[] arguments, EvalResult result, bool flag) : base(context, kind, FunctionFlags.ReturnsNumber | FunctionFlags.AcceptsArrays, arguments, result, flag) {}

		internal override void WriteResult(ref EvalContext.EvalArgs evaluator, ReadOptions options)
		{
			((IResultSink)options).WriteNumber(EvaluateNumber(ref evaluator));
		}

		internal override void EvaluateRange(ref EvalContext.EvalArgs evaluator, int index, IResultSink sink)
		{
			// Reads slots index through index + 4. The basis slot is read only when five arguments
			// were given.
			sink.WriteNumber(ComputeDuration(ref evaluator, GetStackInt(ref evaluator, evaluator.Stack()[index]), GetStackInt(ref evaluator, evaluator.Stack()[index + 1]), GetStackDouble(ref evaluator, evaluator.Stack()[index + 2]), GetStackDouble(ref evaluator, evaluator.Stack()[index + 3]), ArgumentCount() == 5 ? GetStackInt(ref evaluator, evaluator.Stack()[index + 4]) : 0));
		}

		internal override void EvaluateInto(ref EvalContext.EvalArgs evaluator, ref Worksheet2.Cell cell)
		{
			cell.SetNumber(ref evaluator, ComputeDuration(ref evaluator, GetInt(ref evaluator, Arguments[0]), GetInt(ref evaluator, Arguments[1]), GetDouble(ref evaluator, Arguments[2]), GetDouble(ref evaluator, Arguments[3]), ArgumentCount() == 5 ? GetInt(ref evaluator, Arguments[4]) : 0));
		}

		internal override double EvaluateNumber(ref EvalContext.EvalArgs evaluator)
		{
			// Returns the value directly. Errors travel on evaluator, as in the other functions
			// here.
			return ComputeDuration(ref evaluator, GetInt(ref evaluator, Arguments[0]), GetInt(ref evaluator, Arguments[1]), GetDouble(ref evaluator, Arguments[2]), GetDouble(ref evaluator, Arguments[3]), ArgumentCount() == 5 ? GetInt(ref evaluator, Arguments[4]) : 0);
		}
	}
}
