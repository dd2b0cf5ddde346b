/*
 * Implements cell functions for bond duration, modified duration, two depreciation schedules, a
 * ratio of factorials, and growth of a principal across a schedule of rates, plus the shared
 * Accumulator that aggregate functions write into. Each function class reaches one Compute or
 * Calculate either from its child nodes (PushResult and EvaluateToNumber, with StoreResult going
 * through EvaluateToNumber) or from a flat operand list at an offset (StoreAt). Compute skips work
 * when args already carries an error, sets ValueError.Num or Value on bad input, and passes its
 * number through args.CheckResult. MDurationFunction reuses Duration.ComputeDuration. Factorial
 * borrows the shared Accumulator fields for its sum and product, saving and restoring them around
 * its own pass.
 */
using System;
using SpreadsheetGear;

internal partial class Calc
{
	internal partial class DurationFunction : FunctionBase
	{
		/// <summary>
		/// Returns investment / (1 - discount * yearFraction), where yearFraction runs from
		/// settlement to maturity under basis. For example, 1000 at discount 0.05 over half a year
		/// gives 1000 / 0.975 ≈ 1025.64. Any invalid serial, settlement not before maturity,
		/// non-positive investment or discount, or basis outside 0..4 sets Num, and the method then
		/// returns 0.
		/// </summary>
		private double ComputeAmount(ref EvalContext.EvalArgs args, int settlement, int maturity, double investment, double discount, int basis)
		{
			if (!args.HasError())
			{
				// The same flag goes to every validation and year-fraction call in this method, so
				// both serials are read under one date setting.
				bool flag = GetFlag();
				if (!DateSpan.IsValidSerial((double)settlement, flag) || !DateSpan.IsValidSerial((double)maturity, flag) || settlement >= maturity || investment <= 0d || discount <= 0d || basis < 0 || basis > 4)
				{
					args.SetError(ValueError.Num);
				}
				else
				{
					double yearFraction = YearFracFunction.CalculateYearFrac(ref args, settlement, maturity, basis, flag);
					double amount = investment / (1d - discount * yearFraction);
					return args.CheckResult(amount);
				}
			}
			return 0d;
		}
	}

	internal class Duration : FunctionBase
	{
		internal Duration(EvalContext context, FormulaEvaluator.NodeKind kind, EvalResult[] arguments, EvalResult parent, bool isArray)
			: base(context, kind, FunctionFlags.ReturnsNumber | FunctionFlags.AcceptsArrays, arguments, parent, isArray)
		{
		}

		internal override void StoreResult(ref EvalContext.EvalArgs args, ReadOptions result)
		{
			((IResultSink)result).SetNumber(EvaluateToNumber(ref args));
		}

		internal override void StoreAt(ref EvalContext.EvalArgs args, int index, IResultSink sink)
		{
			// Reads six operands from the flat operand list starting at index. When only five were
			// given, basis defaults to 0.
			sink.SetNumber(Compute(ref args, EvaluateCount(ref args, args.Operands()[index]), EvaluateCount(ref args, args.Operands()[index + 1]), EvaluateDoubleOperand(ref args, args.Operands()[index + 2]), EvaluateDoubleOperand(ref args, args.Operands()[index + 3]), EvaluateCount(ref args, args.Operands()[index + 4]), ArgumentCount() == 6 ? EvaluateCount(ref args, args.Operands()[index + 5]) : 0));
		}

		internal override void PushResult(ref EvalContext.EvalArgs args, ref Worksheet2.Cell cell)
		{
			// Same argument order as StoreAt, but read from the child nodes. A missing sixth child
			// again means basis 0.
			cell.SetNumber(ref args, Compute(ref args, EvaluateBool(ref args, Children[0]), EvaluateBool(ref args, Children[1]), EvaluateInt(ref args, Children[2]), EvaluateInt(ref args, Children[3]), EvaluateBool(ref args, Children[4]), ArgumentCount() == 6 ? EvaluateBool(ref args, Children[5]) : 0));
		}

		internal override double EvaluateToNumber(ref EvalContext.EvalArgs args)
		{
			return Compute(ref args, EvaluateBool(ref args, Children[0]), EvaluateBool(ref args, Children[1]), EvaluateInt(ref args, Children[2]), EvaluateInt(ref args, Children[3]), EvaluateBool(ref args, Children[4]), ArgumentCount() == 6 ? EvaluateBool(ref args, Children[5]) : 0);
		}

		private double Compute(ref EvalContext.EvalArgs args, int settlement, int maturity, double coupon, double yield, int frequency, int basis)
		{
			// Wraps the static ComputeDuration with GetFlag and CheckResult. MDurationFunction
			// calls the static directly so that it can divide before checking.
			return args.CheckResult(ComputeDuration(ref args, settlement, maturity, coupon, yield, frequency, basis, GetFlag()));
		}

		/// <summary>
		/// Computes a cash-flow-weighted average time in years for a bond with a redemption of 100.
		/// Each flow is discounted at yield/frequency per period, and the sum of flow times time is
		/// divided by the sum of flows. For example, with 2 periods, fraction 1, coupon and yield
		/// 0.08 and frequency 2, the redemption is worth 92.456 at time 2 and the coupons 3.846 at
		/// time 1 and 3.698 at time 2. The weighted time is 196.15 over a total of 100.0, so the
		/// result is 0.981 years.
		/// </summary>
		internal static double ComputeDuration(ref EvalContext.EvalArgs args, int settlement, int maturity, double coupon, double yield, int frequency, int basis, bool flag)
		{
			if (!args.HasError())
			{
				// Frequency may only be 1, 2 or 4. Settlement must also be a positive serial
				// strictly before maturity, and coupon and yield may not be negative.
				if (!DateSpan.IsValidSerial((double)settlement, flag) || !DateSpan.IsValidSerial((double)maturity, flag) || settlement <= 0 || settlement >= maturity || coupon < 0d || yield < 0d || frequency < 1 || frequency > 4 || frequency == 3 || basis < 0 || basis > 4)
				{
					args.SetError(ValueError.Num);
				}
				else
				{
					DateValue settlementDate = default(DateValue);
					DateValue maturityDate = default(DateValue);
					settlementDate.SetSerial((double)settlement, flag);
					maturityDate.SetSerial((double)maturity, flag);
					DateValue.DayCountBasis dayCount = (DateValue.DayCountBasis)basis;
					// The number of coupon periods between the dates. It sets how many coupons the
					// loop adds and the time of the final redemption.
					int periods = DateValue.CountCouponPeriods(settlementDate, maturityDate, frequency, flag);
					// The ratio of two year fractions taken over the same dates and basis. It
					// offsets every cash-flow time, so flows fall at fraction, 1 + fraction, and
					// so on, in coupon periods.
					double fraction = DateValue.YearFractionByBasis(settlementDate, maturityDate, frequency, dayCount, flag, false) / settlementDate.ComputeYearFraction(maturityDate, frequency, dayCount, flag, false);
					// Seeds both sums with the redemption of 100, discounted to its time of
					// periods - 1 + fraction. This is the same time as the last coupon in the
					// loop.
					double weightSum = 100d / Statistics.Power(1d + yield / frequency, periods - 1 + fraction);
					double weightedTime = weightSum * (periods - 1 + fraction);
					for (int period = 0; period < periods; period++)
					{
						double time = period + fraction;
						// Each coupon pays 100 * coupon / frequency and is discounted to its own
						// time at the per-period rate.
						double cashflow = 100d * coupon / (frequency * Statistics.Power(1d + yield / frequency, time));
						weightSum += cashflow;
						weightedTime += cashflow * time;
					}
					// Dividing by frequency turns the weighted time from coupon periods into
					// years.
					return weightedTime / weightSum / frequency;
				}
			}
			return 0d;
		}
	}

	internal class MDurationFunction : FunctionBase
	{
		internal MDurationFunction(EvalContext context, FormulaEvaluator.NodeKind kind, EvalResult[] arguments, EvalResult parent, bool isArray)
			: base(context, kind, FunctionFlags.ReturnsNumber | FunctionFlags.AcceptsArrays, arguments, parent, isArray)
		{
		}

		internal override void StoreResult(ref EvalContext.EvalArgs args, ReadOptions result)
		{
			((IResultSink)result).SetNumber(EvaluateToNumber(ref args));
		}

		internal override void StoreAt(ref EvalContext.EvalArgs args, int index, IResultSink sink)
		{
			sink.SetNumber(Compute(ref args, EvaluateCount(ref args, args.Operands()[index]), EvaluateCount(ref args, args.Operands()[index + 1]), EvaluateDoubleOperand(ref args, args.Operands()[index + 2]), EvaluateDoubleOperand(ref args, args.Operands()[index + 3]), EvaluateCount(ref args, args.Operands()[index + 4]), ArgumentCount() == 6 ? EvaluateCount(ref args, args.Operands()[index + 5]) : 0));
		}

		internal override void PushResult(ref EvalContext.EvalArgs args, ref Worksheet2.Cell cell)
		{
			cell.SetNumber(ref args, Compute(ref args, EvaluateBool(ref args, Children[0]), EvaluateBool(ref args, Children[1]), EvaluateInt(ref args, Children[2]), EvaluateInt(ref args, Children[3]), EvaluateBool(ref args, Children[4]), ArgumentCount() == 6 ? EvaluateBool(ref args, Children[5]) : 0));
		}

		internal override double EvaluateToNumber(ref EvalContext.EvalArgs args)
		{
			return Compute(ref args, EvaluateBool(ref args, Children[0]), EvaluateBool(ref args, Children[1]), EvaluateInt(ref args, Children[2]), EvaluateInt(ref args, Children[3]), EvaluateBool(ref args, Children[4]), ArgumentCount() == 6 ? EvaluateBool(ref args, Children[5]) : 0);
		}

		/// <summary>
		/// Divides the duration by 1 + yield/frequency. The 0.981-year duration above with yield
		/// 0.08 and frequency 2 becomes 0.981 / 1.04 ≈ 0.943.
		/// </summary>
		private double Compute(ref EvalContext.EvalArgs args, int settlement, int maturity, double coupon, double yield, int frequency, int basis)
		{
			if (!args.HasError())
			{
				double duration = Duration.ComputeDuration(ref args, settlement, maturity, coupon, yield, frequency, basis, GetFlag());
				// ComputeDuration returns 0 when it sets an error, so the division is skipped
				// rather than reporting that 0 as a result.
				if (!args.HasError())
				{
					return args.CheckResult(duration / (1d + yield / frequency));
				}
			}
			return 0d;
		}
	}

	internal class AmorDegrcFunction : FunctionBase
	{
		internal AmorDegrcFunction(EvalContext context, FormulaEvaluator.NodeKind kind, EvalResult[] arguments, EvalResult parent, bool isArray)
			: base(context, kind, FunctionFlags.ReturnsNumber | FunctionFlags.AcceptsArrays, arguments, parent, isArray)
		{
		}

		internal override void StoreResult(ref EvalContext.EvalArgs args, ReadOptions result)
		{
			((IResultSink)result).SetNumber(EvaluateToNumber(ref args));
		}

		internal override void StoreAt(ref EvalContext.EvalArgs args, int index, IResultSink sink)
		{
			sink.SetNumber(Compute(ref args, EvaluateDoubleOperand(ref args, args.Operands()[index]), EvaluateCount(ref args, args.Operands()[index + 1]), EvaluateCount(ref args, args.Operands()[index + 2]), EvaluateDoubleOperand(ref args, args.Operands()[index + 3]), EvaluateCount(ref args, args.Operands()[index + 4]), EvaluateDoubleOperand(ref args, args.Operands()[index + 5]), ArgumentCount() == 7 ? EvaluateCount(ref args, args.Operands()[index + 6]) : 0));
		}

		internal override void PushResult(ref EvalContext.EvalArgs args, ref Worksheet2.Cell cell)
		{
			cell.SetNumber(ref args, Compute(ref args, EvaluateInt(ref args, Children[0]), EvaluateBool(ref args, Children[1]), EvaluateBool(ref args, Children[2]), EvaluateInt(ref args, Children[3]), EvaluateBool(ref args, Children[4]), EvaluateInt(ref args, Children[5]), ArgumentCount() == 7 ? EvaluateBool(ref args, Children[6]) : 0));
		}

		internal override double EvaluateToNumber(ref EvalContext.EvalArgs args)
		{
			return Compute(ref args, EvaluateInt(ref args, Children[0]), EvaluateBool(ref args, Children[1]), EvaluateBool(ref args, Children[2]), EvaluateInt(ref args, Children[3]), EvaluateBool(ref args, Children[4]), EvaluateInt(ref args, Children[5]), ArgumentCount() == 7 ? EvaluateBool(ref args, Children[6]) : 0);
		}

		/// <summary>
		/// Returns the depreciation for the period numbered period. Each period takes rate *
		/// coefficient of the remaining value, with period 0 scaled by the first partial-year
		/// fraction. The loop replays every period from 0, subtracting each amount from cost, so
		/// cost holds the remaining value as it goes. Basis 2 is rejected along with anything
		/// outside 0..4, and cost must be at least salvage.
		/// </summary>
		private double Compute(ref EvalContext.EvalArgs args, double cost, int purchased, int firstPeriod, double salvage, int period, double rate, int basis)
		{
			if (!args.HasError())
			{
				bool flag = GetFlag();
				if (!DateSpan.IsValidSerial((double)purchased, flag) || !DateSpan.IsValidSerial((double)firstPeriod, flag) || firstPeriod < purchased || rate <= 0d || cost < 0d || salvage < 0d || period < 0 || cost < salvage || basis < 0 || basis == 2 || basis > 4)
				{
					args.SetError(ValueError.Num);
				}
				else
				{
					double life = 1d / rate;
					// Rounding to 12 digits before Ceiling keeps a quotient that floating point
					// leaves a hair above a whole number from counting an extra period.
					Statistics.Round(ref life, 12);
					life = Math.Ceiling(life);
					// Lives of 2 or fewer periods are rejected with Num after the earlier checks
					// passed.
					if (life <= 2d)
					{
						args.SetError(ValueError.Num);
						return 0d;
					}
					DateSpan date = default(DateSpan);
					date.SetSerial((double)purchased, flag);
					// The multiplier steps with life. Lives of 3–4 get 1.5, 5–6 get 2, and longer
					// ones get 2.5; for example, rate 0.15 gives a life of 7 and a multiplier of
					// 2.5.
					double coefficient = life <= 4d ? 1.5 : life <= 6d ? 2d : 2.5;
					double depreciation = 0d;
					double firstFraction = YearFracFunction.CalculateYearFrac(ref args, purchased, firstPeriod, basis, flag);
					// For basis 1 the first fraction is replaced by actual days over 365, or 366
					// when the purchase year is a leap year.
					if (basis == 1)
					{
						firstFraction = (firstPeriod - purchased) / (DateSpan.IsLeapYear(date.GetYear()) ? 366d : 365d);
					}
					// The loop stops after the requested period, or after lifePeriods + 1,
					// whichever comes first. Depreciation therefore holds the last amount
					// computed.
					for (int lifePeriods = (int)life, index = 0; index <= period && index <= lifePeriods + 1; index++)
					{
						// Uses the current remaining value, not the original cost. For example,
						// 2400 * 0.15 * 0.5 * 2.5 = 450 when the first fraction is 0.5.
						depreciation = cost * rate * (index == 0 && firstFraction > 0d ? firstFraction : 1d) * coefficient;
						// Two periods before the end, half of the remaining value is taken, and
						// the next period takes all of it. With no first fraction, both points
						// come one period earlier; with life 7 and a nonzero fraction they are
						// periods 5 and 6.
						if (index == lifePeriods - (firstFraction == 0d ? 3 : 2))
						{
							depreciation = 0.5 * cost;
						}
						else if (index == lifePeriods - (firstFraction == 0d ? 2 : 1))
						{
							depreciation = cost;
						}
						// Rounded with 0 digits before the caps and the subtraction. The remaining
						// value therefore moves in rounded steps.
						Statistics.Round(ref depreciation, 0);
						// Only the first period is capped at cost - salvage.
						if (index == 0 && depreciation > cost - salvage)
						{
							depreciation = cost - salvage;
						}
						// Once nothing is left to take, the result is 0 for this and any later
						// period.
						if (cost < salvage || depreciation <= 0d)
						{
							depreciation = 0d;
							break;
						}
						cost -= depreciation;
					}
					return args.CheckResult(depreciation);
				}
			}
			return 0d;
		}
	}

	internal class AmorLincFunction : FunctionBase
	{
		internal AmorLincFunction(EvalContext context, FormulaEvaluator.NodeKind kind, EvalResult[] arguments, EvalResult parent, bool isArray)
			: base(context, kind, FunctionFlags.ReturnsNumber | FunctionFlags.AcceptsArrays, arguments, parent, isArray)
		{
		}

		internal override void StoreResult(ref EvalContext.EvalArgs args, ReadOptions result)
		{
			((IResultSink)result).SetNumber(EvaluateToNumber(ref args));
		}

		internal override void StoreAt(ref EvalContext.EvalArgs args, int index, IResultSink sink)
		{
			sink.SetNumber(Compute(ref args, EvaluateDoubleOperand(ref args, args.Operands()[index]), EvaluateCount(ref args, args.Operands()[index + 1]), EvaluateCount(ref args, args.Operands()[index + 2]), EvaluateDoubleOperand(ref args, args.Operands()[index + 3]), EvaluateCount(ref args, args.Operands()[index + 4]), EvaluateDoubleOperand(ref args, args.Operands()[index + 5]), ArgumentCount() == 7 ? EvaluateNumericWithDefault(ref args, args.Operands()[index + 6], 0d) : 0));
		}

		internal override void PushResult(ref EvalContext.EvalArgs args, ref Worksheet2.Cell cell)
		{
			cell.SetNumber(ref args, Compute(ref args, EvaluateInt(ref args, Children[0]), EvaluateBool(ref args, Children[1]), EvaluateBool(ref args, Children[2]), EvaluateInt(ref args, Children[3]), EvaluateBool(ref args, Children[4]), EvaluateInt(ref args, Children[5]), ArgumentCount() == 7 ? EvaluateDoubleWithDefault(ref args, Children[6], 0d) : 0));
		}

		internal override double EvaluateToNumber(ref EvalContext.EvalArgs args)
		{
			return Compute(ref args, EvaluateInt(ref args, Children[0]), EvaluateBool(ref args, Children[1]), EvaluateBool(ref args, Children[2]), EvaluateInt(ref args, Children[3]), EvaluateBool(ref args, Children[4]), EvaluateInt(ref args, Children[5]), ArgumentCount() == 7 ? EvaluateDoubleWithDefault(ref args, Children[6], 0d) : 0);
		}

		/// <summary>
		/// Returns the straight-line amount for the period numbered period. Every full period takes
		/// the original cost * rate, and period 0 is scaled by the first fraction. A running
		/// remaining value clips the amount so that the book value never drops below salvage.
		/// Validation matches the degressive version.
		/// </summary>
		private double Compute(ref EvalContext.EvalArgs args, double cost, int purchased, int firstPeriod, double salvage, int period, double rate, int basis)
		{
			if (!args.HasError())
			{
				bool flag = GetFlag();
				if (!DateSpan.IsValidSerial((double)purchased, flag) || !DateSpan.IsValidSerial((double)firstPeriod, flag) || firstPeriod < purchased || rate <= 0d || cost < 0d || salvage < 0d || period < 0 || cost < salvage || basis < 0 || basis == 2 || basis > 4)
				{
					args.SetError(ValueError.Num);
				}
				else
				{
					DateSpan date = default(DateSpan);
					date.SetSerial((double)purchased, flag);
					// For basis 1 or 3, a 29 February purchase is moved back one day before the
					// first fraction is taken.
					if (date.GetDay() == 29 && date.GetMonth() == 2)
					{
						if (basis == 1 || basis == 3)
						{
							date.SetSerial((double)(--purchased), flag);
						}
					}
					double depreciation = 0d;
					double remaining = cost;
					double firstFraction = YearFracFunction.CalculateYearFrac(ref args, purchased, firstPeriod, basis, flag);
					if (basis == 1)
					{
						firstFraction = (firstPeriod - purchased) / (DateSpan.IsLeapYear(date.GetYear()) ? 366d : 365d);
					}
					int index = 0;
					while (true)
					{
						// Uses the original cost every time; only remaining shrinks.
						depreciation = cost * rate * (index == 0 && firstFraction > 0d ? firstFraction : 1d);
						remaining -= depreciation;
						// The period that crosses salvage is cut by the shortfall. With cost 1000,
						// rate 0.3, salvage 100 and a first fraction of 0.5, the amounts are 150,
						// 300, 300, and then 300 - 150 = 150.
						if (remaining < salvage)
						{
							depreciation -= salvage - remaining;
						}
						// After the crossing, remaining is below salvage, so the cut makes the
						// amount negative and it becomes 0. In the example above, period 4 gives
						// 300 - 450, which becomes 0. Later periods return 0.
						if (depreciation <= 0d)
						{
							depreciation = 0d;
							break;
						}
						if (index == period)
						{
							break;
						}
						index++;
					}
					return args.CheckResult(depreciation);
				}
			}
			return 0d;
		}
	}

	/// <summary>
	/// Returns the factorial of the sum of the floored arguments divided by the product of their
	/// factorials. For example, 2 and 3 give 5! / (2! * 3!) = 120 / 12 = 10. The shared Accumulator
	/// holds the sum in runningValue, the product in sumOfSquares and the number of values in
	/// count.
	/// </summary>
	internal class Factorial : RangeFunctionBase
	{
		internal Factorial(EvalContext context, FormulaEvaluator.NodeKind kind, EvalResult[] arguments, EvalResult parent)
			: base(context, kind, FunctionFlags.ReturnsNumber | FunctionFlags.AcceptsArrays, arguments, parent)
		{
		}

		internal override void Accumulate(ref EvalContext.EvalArgs args, double value)
		{
			// A negative value sets Num, but the value is still counted below.
			if (value < 0d)
			{
				args.SetError(ValueError.Num);
			}
			double term = Math.Floor(value);
			// Values that floor to 0 are counted but change neither the sum nor the product, since
			// 0! is 1.
			args.Accumulator.count++;
			if (term > 0d)
			{
				args.Accumulator.runningValue += term;
				// The sum's factorial is taken at the end, so the sum is capped below 171. 171! is
				// past the largest double.
				if (args.Accumulator.runningValue >= 171d)
				{
					args.SetError(ValueError.Num);
					return;
				}
				args.Accumulator.sumOfSquares *= Statistics.Factorial((int)term);
			}
		}

		/// <summary>
		/// Blank cells are skipped and not counted.
		/// </summary>
		internal override void HandleEmpty(ref EvalContext.EvalArgs args)
		{
		}

		internal override void HandleBoolean(ref EvalContext.EvalArgs args, bool value)
		{
			// Booleans are rejected with Value.
			args.SetError(ValueError.Value);
		}

		internal override void StoreResult(ref EvalContext.EvalArgs args, ReadOptions result)
		{
			((IResultSink)result).SetNumber(EvaluateToNumber(ref args));
		}

		internal override void StoreAt(ref EvalContext.EvalArgs args, int index, IResultSink sink)
		{
			sink.SetNumber(Calculate(ref args, index));
		}

		internal override void PushResult(ref EvalContext.EvalArgs args, ref Worksheet2.Cell cell)
		{
			cell.SetNumber(ref args, Calculate(ref args));
		}

		internal override double EvaluateToNumber(ref EvalContext.EvalArgs args)
		{
			return Calculate(ref args);
		}

		/// <summary>
		/// Saves the five Accumulator fields, then resets the sum to 0, the product to 1 and the
		/// count to 0. It marks this node as owner, evaluates the children, and restores the saved
		/// fields before returning. The restore lets this run inside another aggregate without
		/// losing that aggregate's totals.
		/// </summary>
		private double Calculate(ref EvalContext.EvalArgs args)
		{
			EvalResult savedOwner = args.Accumulator.currentOwner;
			Accumulator.EvaluationMode savedState = args.Accumulator.state;
			double savedSum = args.Accumulator.runningValue;
			double savedProduct = args.Accumulator.sumOfSquares;
			int savedCount = args.Accumulator.count;
			args.Accumulator.runningValue = 0d;
			args.Accumulator.sumOfSquares = 1d;
			args.Accumulator.count = 0;
			args.Accumulator.state = Accumulator.EvaluationMode.Accumulating;
			args.Accumulator.currentOwner = this;
			double result = 0d;
			EvaluateArguments(ref args, true);
			// With no numeric value seen, for example only blanks, the result is a Value error.
			if (args.Accumulator.count == 0)
			{
				args.SetError(ValueError.Value);
			}
			if (!args.HasError())
			{
				// The sum is below 171 here, so the cast and the factorial stay in range.
				result = Statistics.Factorial((int)args.Accumulator.runningValue) / args.Accumulator.sumOfSquares;
			}
			args.Accumulator.runningValue = savedSum;
			args.Accumulator.sumOfSquares = savedProduct;
			args.Accumulator.count = savedCount;
			args.Accumulator.state = savedState;
			args.Accumulator.currentOwner = savedOwner;
			return args.CheckResult(result);
		}

		/// <summary>
		/// Same as the overload above, but it walks the flat operand list from index with the state
		/// set to Idle instead of Accumulating.
		/// </summary>
		private double Calculate(ref EvalContext.EvalArgs args, int index)
		{
			EvalResult savedOwner = args.Accumulator.currentOwner;
			Accumulator.EvaluationMode savedState = args.Accumulator.state;
			double savedSum = args.Accumulator.runningValue;
			double savedProduct = args.Accumulator.sumOfSquares;
			int savedCount = args.Accumulator.count;
			args.Accumulator.runningValue = 0d;
			args.Accumulator.sumOfSquares = 1d;
			args.Accumulator.count = 0;
			args.Accumulator.state = Accumulator.EvaluationMode.Idle;
			args.Accumulator.currentOwner = this;
			double result = 0d;
			EvaluateSpan(ref args, index, ArgumentCount());
			if (args.Accumulator.count == 0)
			{
				args.SetError(ValueError.Value);
			}
			if (!args.HasError())
			{
				result = Statistics.Factorial((int)args.Accumulator.runningValue) / args.Accumulator.sumOfSquares;
			}
			args.Accumulator.runningValue = savedSum;
			args.Accumulator.sumOfSquares = savedProduct;
			args.Accumulator.count = savedCount;
			args.Accumulator.state = savedState;
			args.Accumulator.currentOwner = savedOwner;
			return args.CheckResult(result);
		}
	}

	/// <summary>
	/// Multiplies a principal by 1 + r for every number r in a schedule of rates. For example, 1000
	/// with rates 0.1 and 0.05 gives 1000 * 1.1 * 1.05 = 1155.
	/// </summary>
	internal class CompoundedValue : ValueWriter
	{
		internal CompoundedValue(EvalContext context, FormulaEvaluator.NodeKind kind, EvalResult[] arguments, EvalResult parent)
			: base(context, kind, FunctionFlags.ReturnsNumber | FunctionFlags.AcceptsArrays, arguments, parent)
		{
		}

		internal override void StoreResult(ref EvalContext.EvalArgs args, ReadOptions result)
		{
			((IResultSink)result).SetNumber(EvaluateToNumber(ref args));
		}

		internal override void StoreAt(ref EvalContext.EvalArgs args, int index, IResultSink sink)
		{
			double principal = EvaluateDoubleOperand(ref args, args.Operands()[index]);
			sink.SetNumber(Compute(ref args, principal, args.Operands()[index + 1]));
		}

		internal override void PushResult(ref EvalContext.EvalArgs args, ref Worksheet2.Cell cell)
		{
			double principal = EvaluateInt(ref args, Children[0]);
			// The temporary holding the schedule lives in a pushed scope that is popped after
			// Compute. The temporary must not be used after PopScope.
			args.PushScope();
			ReadOptions schedule = args.NewTemp();
			Children[1].StoreResult(ref args, schedule);
			if (Children[1].ReturnsReference())
			{
				Children[1].EvaluateReference(ref args, schedule);
			}
			else
			{
				Children[1].StoreResult(ref args, schedule);
			}
			cell.SetNumber(ref args, Compute(ref args, principal, schedule));
			args.PopScope();
		}

		internal override double EvaluateToNumber(ref EvalContext.EvalArgs args)
		{
			double principal = EvaluateInt(ref args, Children[0]);
			args.PushScope();
			ReadOptions schedule = args.NewTemp();
			// Reference results are read through EvaluateReference, so a cell range reaches
			// Compute as a range rather than as a single value.
			if (Children[1].ReturnsReference())
			{
				Children[1].EvaluateReference(ref args, schedule);
			}
			else
			{
				Children[1].StoreResult(ref args, schedule);
			}
			double result = Compute(ref args, principal, schedule);
			args.PopScope();
			return result;
		}

		/// <summary>
		/// Visits every cell of the schedule row by row through one scoped temporary. Empty cells
		/// are skipped. A non-number sets Value, but the loop keeps going and still multiplies the
		/// remaining numbers.
		/// </summary>
		internal static double Compute(ref EvalContext.EvalArgs args, double principal, ReadOptions schedule)
		{
			if (!args.HasError())
			{
				// Start at 1 before GetSize fills them in.
				int rows = 1;
				int columns = 1;
				schedule.GetSize(ref rows, ref columns);
				args.PushScope();
				ReadOptions item = args.NewTemp();
				double factor = 1d;
				for (int row = 0; row < rows; row++)
				{
					for (int column = 0; column < columns; column++)
					{
						schedule.VisitCell(ref args, row, column, item);
						if (item.GetKind() != MatchKind.Empty)
						{
							if (item.GetKind() == MatchKind.Number)
							{
								factor *= 1d + item.GetNumber();
							}
							else
							{
								args.SetError(ValueError.Value);
							}
						}
					}
				}
				args.PopScope();
				return args.CheckResult(principal * factor);
			}
			return 0d;
		}
	}

	internal partial struct Accumulator
	{
		/// <summary>
		/// Holds what Begin recorded, which TryResume compares against to decide whether values
		/// already in the buffer can be reused.
		/// </summary>
		internal ArgumentInfo cacheState;
		internal double runningValue;
		internal double sumOfSquares;
		internal double lowerBound;
		internal double upperBound;
		internal double mean;
		internal double weight;
		/// <summary>
		/// The index buffer's used length is indexOffset and its capacity is indexCount; GrowInts
		/// sets indexCount to the array length.
		/// </summary>
		private int[] indexBuffer;
		private int indexOffset;
		private int indexCount;
		/// <summary>
		/// In the value buffer the roles are swapped: valueCount is the used length and valueOffset
		/// is the capacity, which GrowValues sets to the array length.
		/// </summary>
		private double[] valueBuffer;
		private int valueCount;
		private int valueOffset;
		internal EvalResult currentOwner;
		internal int dataKind;
		/// <summary>
		/// Number of values seen for counting aggregates. In Mode it is the number of distinct
		/// values at the top of the buffers.
		/// </summary>
		internal int count;
		internal int scanIndex;
		internal SparseMap errorInfo;
		internal bool isFirstPass;
		internal bool isDone;
		internal bool ignoreErrors;
		internal bool hasValue;
		internal bool ignoreBlanks;
		internal EvaluationMode state;
		internal AggregateKind aggregateKind;

		internal bool IsIdle
		{
			get { return state == EvaluationMode.Accumulating; }
		}

		/// <summary>
		/// Records the mode, sheet, calc flags, area, recalc stamp and the value-buffer length
		/// before and at this call. These are the fields TryResume later matches.
		/// </summary>
		internal void Begin(ref EvalContext.EvalArgs args, AccumulatorMode mode, IWorksheetBase sheet, ref AreaRef area, int startCount)
		{
			cacheState.Kind = mode;
			cacheState.Reference = sheet;
			cacheState.Sheet = args.GetWorkbook().GetCalcFlags();
			cacheState.Area = area;
			cacheState.StartCount = startCount;
			cacheState.EndCount = ValueCount;
			cacheState.Stamp = args.Recalc.Stamp();
		}

		internal bool IsCollecting
		{
			get { return state == EvaluationMode.Collecting; }
		}

		/// <summary>
		/// Ensures room for extra more ints past the used length, growing when it would pass
		/// capacity.
		/// </summary>
		internal void ReserveInts(int extra)
		{
			if (IndexOffset + extra > IndexCount)
			{
				GrowInts(IndexOffset + extra);
			}
		}

		internal void ReserveValues(int extra)
		{
			if (ValueCount + extra > ValueOffset)
			{
				GrowValues(ValueCount + extra);
			}
		}

		internal void PushInt(int value)
		{
			if (IndexOffset < IndexCount)
			{
				IndexBuffer[indexOffset++] = value;
				return;
			}
			PushIntGrow(value);
		}

		internal int PopInt()
		{
			return IndexBuffer[--indexOffset];
		}

		/// <summary>
		/// Searches only the last count values, which are the distinct values of the current group.
		/// A match bumps its counter; otherwise the value is pushed with a counter of 1 and count
		/// grows. The search is linear in count.
		/// </summary>
		internal void AddDistinct(double value)
		{
			double[] values = ValueBuffer;
			int end = ValueCount;
			int position = end - count;
			while (position < end)
			{
				if (value != values[position])
				{
					position++;
				}
				else
				{
					// Values and counters are pushed in step, so a value k places from the end of
					// the value buffer has its counter k places from the top of the index buffer.
					// For example, with values [3, 7], counters [1, 2] and count 2, adding 3 bumps
					// the counter at IndexOffset - 2 to 2.
					IndexBuffer[IndexOffset - (end - position)]++;
					return;
				}
			}
			PushValue(value);
			PushInt(1);
			count++;
		}

		/// <summary>
		/// Appends length doubles from source at start, growing once beforehand rather than per
		/// item.
		/// </summary>
		internal void AppendValues(double[] source, int start, int length)
		{
			if (ValueCount + length > ValueOffset)
			{
				GrowValues(ValueCount + length);
			}
			ArrayCopy.Copy(source, start, ValueBuffer, ValueCount, length);
			valueCount += length;
		}

		internal void AppendRanges(Worksheet2.Cell[] cells, int start, int length)
		{
			if (ValueCount + length > ValueOffset)
			{
				GrowValues(ValueCount + length);
			}
			Worksheet2.Cell.CopyValues(cells, start, ValueBuffer, valueCount, length);
			valueCount += length;
		}

		internal void PushValue(double value)
		{
			if (ValueCount < ValueOffset)
			{
				ValueBuffer[valueCount++] = value;
				return;
			}
			PushValueGrow(value);
		}

		internal void PushZero()
		{
			if (ValueCount < ValueOffset)
			{
				ValueBuffer[valueCount++] = 0d;
				return;
			}
			PushValueGrow(0d);
		}

		internal void ResetMode()
		{
			SetMode(AccumulatorMode.Unset);
		}

		internal void SetMode(AccumulatorMode mode)
		{
			cacheState.Kind = mode;
		}

		/// <summary>
		/// With the Conditional attribute, calls to these methods are removed from builds that do
		/// not define DEBUG.
		/// </summary>
		[System.Diagnostics.Conditional("DEBUG")]
		private void TraceState()
		{
		}

		[System.Diagnostics.Conditional("DEBUG")]
		internal void TraceMark()
		{
		}

		/// <summary>
		/// Resumes only when every recorded key matches and the buffer still ends where it did when
		/// Begin ran. The calc-flags check passes when the recorded flags are no larger than the
		/// current ones, both whole and in their low two bits. On success the buffer length jumps
		/// to the recorded end, reusing values already stored; otherwise the mode is cleared so the
		/// cached state is not used again.
		/// </summary>
		internal bool TryResume(ref EvalContext.EvalArgs args, AccumulatorMode mode, IWorksheetBase sheet, ref AreaRef area)
		{
			if (cacheState.Kind == mode && cacheState.Reference == sheet && (int)cacheState.Sheet <= (int)args.GetWorkbook().GetCalcFlags() && ((int)cacheState.Sheet & 3) <= ((int)args.GetWorkbook().GetCalcFlags() & 3) && cacheState.Area.SameAs(ref area) && cacheState.StartCount == ValueCount && cacheState.Stamp == args.Recalc.CurrentStamp())
			{
				valueCount = cacheState.EndCount;
				return true;
			}
			SetMode(AccumulatorMode.Unset);
			return false;
		}

		/// <summary>
		/// The new capacity is the largest of twice the old capacity, 16, and minimum. For example,
		/// 0 becomes 16 and 16 becomes 32. Only the used part is copied.
		/// </summary>
		private void GrowInts(int minimum)
		{
			int[] buffer = new int[Math.Max(Math.Max(IndexCount * 2, 16), minimum)];
			if (IndexOffset != 0)
			{
				ArrayCopy.Copy(IndexBuffer, buffer, IndexOffset);
			}
			indexBuffer = buffer;
			indexCount = buffer.Length;
		}

		private void GrowValues(int minimum)
		{
			double[] buffer = new double[Math.Max(Math.Max(ValueOffset * 2, 16), minimum)];
			if (ValueCount != 0)
			{
				ArrayCopy.Copy(ValueBuffer, buffer, ValueCount);
			}
			valueBuffer = buffer;
			valueOffset = buffer.Length;
		}

		/// <summary>
		/// Asking for capacity + 1 makes GrowInts double the capacity, or give 16 if it was 0.
		/// </summary>
		private void PushIntGrow(int value)
		{
			GrowInts(IndexCount + 1);
			IndexBuffer[indexOffset++] = value;
		}

		private void PushValueGrow(double value)
		{
			GrowValues(ValueOffset + 1);
			ValueBuffer[valueCount++] = value;
		}

		internal AggregateKind Kind
		{
			get { return aggregateKind; }
		}

		/// <summary>
		/// Folds one number into the running state according to the aggregate kind.
		/// </summary>
		internal void Accumulate(double value)
		{
			switch (Kind)
			{
				case AggregateKind.Sum:
					runningValue += value;
					return;
				// Sums and counts; the average itself is not computed here.
				case AggregateKind.Average:
					runningValue += value;
					count++;
					return;
				// The first value seeds the maximum through count, so negative-only data is
				// handled without a sentinel.
				case AggregateKind.Max:
					if (count != 0)
					{
						if (runningValue < value)
						{
							runningValue = value;
						}
						return;
					}
					runningValue = value;
					count = 1;
					return;
				case AggregateKind.Min:
					if (count != 0)
					{
						if (runningValue > value)
						{
							runningValue = value;
						}
						return;
					}
					runningValue = value;
					count = 1;
					return;
				// The first value seeds the product instead of multiplying into an initial 0.
				case AggregateKind.Product:
					if (count != 0)
					{
						runningValue *= value;
						// Magnitudes below the smallest positive normal double are flushed to
						// exactly 0.
						if (Math.Abs(runningValue) < 2.2250738585072014E-308)
						{
							runningValue = 0d;
						}
						return;
					}
					runningValue = value;
					count = 1;
					return;
				// Uses two passes selected by dataKind. Pass 0 counts and sums. A later pass adds
				// squared deviations from runningValue, so runningValue must hold the mean by then
				// for the result to be a sum of squared deviations.
				case AggregateKind.StDev:
				case AggregateKind.StDevP:
				case AggregateKind.Var:
				case AggregateKind.VarP:
					{
						if (dataKind == 0)
						{
							count++;
							runningValue += value;
							return;
						}
						double deviation = value - runningValue;
						sumOfSquares += deviation * deviation;
						return;
					}
				case AggregateKind.Count:
				case AggregateKind.CountA:
					count++;
					return;
				// Counts occurrences of each distinct value through AddDistinct.
				case AggregateKind.Mode:
					AddDistinct(value);
					return;
				// Any other kind buffers the raw value for later processing.
				default:
					PushValue(value);
					return;
			}
		}
	}
}
