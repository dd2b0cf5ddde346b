/*
 * Worksheet functions for discount bills (bond-equivalent yield, price, yield), the error function
 * and its complement, effective and nominal interest rates, equality and step tests,
 * fractional-price conversion, and a five-way linear value conversion. Each class has several
 * entry points: Calculate writes into a cell, CalculateNumber returns a double, EvaluateAt reads
 * array slots, and WriteResult or EvaluateReference writes to a sink. All of them collect numeric
 * arguments and pass them to one compute method. Errors travel through args.SetError rather than
 * exceptions, and compute methods return 0.0 once an error is flagged.
 */
using System;
using SpreadsheetGear;

internal partial class Calc {
	internal abstract partial class TripleArgumentFunction : Calc.FunctionBase {
		/// <summary>
		/// Evaluates the three arguments in order (settlement, maturity, third value) and hands
		/// them to the subclass Evaluate, which runs ValidateArguments before any arithmetic.
		/// </summary>
		internal override void Calculate(ref EvalContext.EvalArgs args, ref Worksheet2.Cell cell) {
			var settlement = base.EvaluateNumberArgument(ref args, this.Arguments[0]);
			var maturity = base.EvaluateNumberArgument(ref args, this.Arguments[1]);
			var discount = base.EvaluateNumberArgument(ref args, this.Arguments[2]);
			cell.SetNumber(ref args, this.Evaluate(ref args, settlement, maturity, discount));
		}
		internal override double CalculateNumber(ref EvalContext.EvalArgs args) {
			return this.Evaluate(ref args, base.EvaluateNumberArgument(ref args, this.Arguments[0]), base.EvaluateNumberArgument(ref args, this.Arguments[1]), base.EvaluateNumberArgument(ref args, this.Arguments[2]));
		}
		/// <summary>
		/// Floors both dates to whole serial days, writing the result back through ref so callers
		/// use the truncated values. It flags #NUM when a date is outside the range DateSpan
		/// accepts, the third value is zero or negative, settlement falls after maturity, or the
		/// actual/actual year fraction (basis 1) between the dates exceeds one year. Returns false
		/// in those cases so Evaluate skips its formula and returns 0.0.
		/// </summary>
		internal bool ValidateArguments(ref EvalContext.EvalArgs args, ref double settlement, ref double maturity, double discount) {
			settlement = Math.Floor(settlement);
			maturity = Math.Floor(maturity);
			// The same flag goes to every date helper here and in BondYieldFunction, so serial
			// numbers are read the same way by each check.
			bool flag = this.GetFlag();
			if (!DateSpan.IsValidStart(settlement, flag) || !DateSpan.IsValidEnd(maturity, flag) || discount <= 0.0 || settlement > maturity || Calc.YearFracFunction.CalculateYearFrac(ref args, (int)settlement, (int)maturity, 1, flag) > 1.0) {
				args.SetError(ValueError.Num);
				return false;
			}
			return true;
		}
	}

	internal class BondYieldFunction : Calc.TripleArgumentFunction {
		internal BondYieldFunction(EvalContext context, Calc.FormulaEvaluator.NodeKind kind, Calc.EvalResult[] arguments, Calc.EvalResult owner, bool flag) : base(context, kind, arguments, owner, flag) {}
		internal override double Evaluate(ref EvalContext.EvalArgs args, double settlement, double maturity, double discount) {
			if (this.ValidateArguments(ref args, ref settlement, ref maturity, discount)) {
				// Whole days between the floored dates. A period of 182 days or less uses the
				// closed-form short formula; anything longer solves a quadratic.
				double days = maturity - settlement;
				if (days <= 182.0) {
					// Short-period yield is 365·d / (360 − d·days). Example: discount 0.05 over 90
					// days gives 18.25 / (360 − 4.5) = 18.25 / 355.5 ≈ 0.05134.
					double shortYield = args.CheckNumber(365.0 * discount / (360.0 - discount * (maturity - settlement)));
					// Equal dates pass ValidateArguments, so this branch flags them with #NUM.
					if (maturity <= settlement) {
						args.SetError(ValueError.Num);
					}
					if (shortYield < 0.0) {
						args.SetError(ValueError.Num);
					} else {
						return args.CheckNumber(shortYield);
					}
				} else {
					// The year length stays 365 unless the span is exactly 366 days and the two
					// dates share day and month. That happens when a one-year span contains a leap
					// day, and the divisor then becomes 366.
					double yearLength = 365.0;
					if (days == 366.0) {
						Calc.DateValue start = default(DateValue);
						Calc.DateValue end = default(DateValue);
						start.SetSerial(settlement, this.GetFlag());
						end.SetSerial(maturity, this.GetFlag());
						if (start.GetDay() == end.GetDay() && start.GetMonth() == end.GetMonth()) {
							yearLength = 366.0;
						}
					}
					double yearFraction = days / yearLength;
					double discountDays = discount * days;
					// This is the root of the quadratic in yield. Example: 365 days at discount
					// 0.05 gives yearFraction 1 and discountDays 18.25, so the ratio is 18.25 /
					// (18.25 − 360) ≈ −0.0534 and root = √(1 + 0.0534) ≈ 1.02635.
					double root = Math.Sqrt(yearFraction * yearFraction - (2.0 * yearFraction - 1.0) * (discountDays / (discountDays - 360.0)));
					// Continuing the example, (−1 + 1.02635) / (1 − 0.5) ≈ 0.0527. A negative
					// result is rejected just below with #NUM.
					double longYield = (0.0 - yearFraction + root) / (yearFraction - 0.5);
					if (longYield < 0.0) {
						args.SetError(ValueError.Num);
					} else {
						return args.CheckNumber(longYield);
					}
				}
			}
			return 0.0;
		}
	}

	internal class BillPriceFunction : Calc.TripleArgumentFunction {
		internal BillPriceFunction(EvalContext context, Calc.FormulaEvaluator.NodeKind kind, Calc.EvalResult[] arguments, Calc.EvalResult owner, bool flag) : base(context, kind, arguments, owner, flag) {}
		internal override double Evaluate(ref EvalContext.EvalArgs args, double settlement, double maturity, double discount) {
			if (this.ValidateArguments(ref args, ref settlement, ref maturity, discount)) {
				// Price per 100 face is 100·(1 − d·days/360). Example: discount 0.05 over 90 days
				// gives 100·(1 − 0.0125) = 98.75. A price of zero or less flags #NUM, but the
				// value still passes through CheckNumber.
				double price = 100.0 * (1.0 - discount * (maturity - settlement) / 360.0);
				if (price <= 0.0) {
					args.SetError(ValueError.Num);
				}
				return args.CheckNumber(price);
			}
			return 0.0;
		}
	}

	internal class BillYieldFunction : Calc.TripleArgumentFunction {
		internal BillYieldFunction(EvalContext context, Calc.FormulaEvaluator.NodeKind kind, Calc.EvalResult[] arguments, Calc.EvalResult owner, bool flag) : base(context, kind, arguments, owner, flag) {}
		/// <summary>
		/// The third argument is a price here, yet it goes through the same ValidateArguments, so a
		/// price of zero or less is rejected as #NUM like a non-positive discount.
		/// </summary>
		internal override double Evaluate(ref EvalContext.EvalArgs args, double settlement, double maturity, double price) {
			if (this.ValidateArguments(ref args, ref settlement, ref maturity, price)) {
				// Yield is (100 − p)/p · 360/days. Example: price 98.75 over 90 days gives
				// 1.25/98.75 · 4 ≈ 0.05063, which is close to the BillPrice example run in
				// reverse.
				return args.CheckNumber((100.0 - price) / price * (360.0 / (maturity - settlement)));
			}
			return 0.0;
		}
	}

	/// <summary>
	/// With one argument it returns erf(lower); with two it returns erf(upper) − erf(lower), the
	/// integral between the bounds.
	/// </summary>
	internal class ErfFunction : Calc.ValueWriter {
		/// <summary>
		/// Set from the constructor's index argument.
		/// </summary>
		private int firstIndex;
		internal ErfFunction(EvalContext context, Calc.FormulaEvaluator.NodeKind kind, Calc.EvalResult[] arguments, Calc.EvalResult owner, int index) : base(context, kind, Calc.FunctionFlags.ReturnsNumber | Calc.FunctionFlags.AcceptsArrays, arguments, owner) {
			this.firstIndex = index;
		}
		internal override void WriteResult(ref EvalContext.EvalArgs args, Calc.ReadOptions target) {
			((Calc.IResultSink)target).WriteNumber(this.CalculateNumber(ref args));
		}
		/// <summary>
		/// Array evaluation. The lower bound is at slot index and the optional upper bound at index
		/// + 1. The second slot is only read when the call has two arguments.
		/// </summary>
		internal override void EvaluateAt(ref EvalContext.EvalArgs args, int index, Calc.IResultSink sink) {
			double lower = base.ToNumber(ref args, args.Slots()[index]);
			double upper = 0.0;
			if (base.ArgumentCount() == 2) {
				upper = base.ToNumber(ref args, args.Slots()[index + 1]);
			}
			sink.WriteNumber(this.ComputeDistribution(ref args, lower, upper));
		}
		/// <summary>
		/// The fast path evaluates the arguments into temporary stack slots instead of going
		/// through CalculateNumber. It records the stack position and error state first and
		/// restores both after writing the result, so every slot pushed here, one or two, is
		/// discarded together.
		/// </summary>
		internal override void EvaluateReference(ref EvalContext.EvalArgs args, ReadOptions target) {
			if (base.UsesFastPath()) {
				bool errorState = args.SaveErrorState();
				int position = args.StackPosition();
				double upper = 0.0;
				args.PushSlot();
				ReadOptions lowerSlot = args.TopSlot();
				var node = this.Arguments[0];
				// Reference-returning nodes fill the slot by reference and value nodes by
				// WriteResult; GetNumberValue then reads a number from either form.
				if (node.ReturnsReference()) {
					node.EvaluateReference(ref args, lowerSlot);
				} else {
					node.WriteResult(ref args, lowerSlot);
				}
				double lower = lowerSlot.GetNumberValue(ref args);
				if (this.ArgumentCount() == 2) {
					args.PushSlot();
					ReadOptions upperSlot = args.TopSlot();
					var upperNode = this.Arguments[1];
					if (upperNode.ReturnsReference()) {
						upperNode.EvaluateReference(ref args, upperSlot);
					} else {
						upperNode.WriteResult(ref args, upperSlot);
					}
					upper = upperSlot.GetNumberValue(ref args);
				}
				((Calc.IResultSink)target).WriteNumber(this.ComputeDistribution(ref args, lower, upper));
				args.SetStackPosition(position);
				args.RestoreErrorState(errorState);
			} else {
				this.WriteResult(ref args, target);
			}
		}
		internal override void Calculate(ref EvalContext.EvalArgs args, ref Worksheet2.Cell cell) {
			double lower = base.EvaluateNumberArgument(ref args, this.Arguments[0]);
			double upper = 0.0;
			if (base.ArgumentCount() == 2) {
				upper = base.EvaluateNumberArgument(ref args, this.Arguments[1]);
			}
			cell.SetNumber(ref args, this.ComputeDistribution(ref args, lower, upper));
		}
		/// <summary>
		/// Evaluates the upper bound before the lower one, which is the reverse of Calculate. This
		/// order decides which argument's error is raised first when both fail.
		/// </summary>
		internal override double CalculateNumber(ref EvalContext.EvalArgs args) {
			double upper = 0.0;
			if (base.ArgumentCount() == 2) {
				upper = base.EvaluateNumberArgument(ref args, this.Arguments[1]);
			}
			return this.ComputeDistribution(ref args, base.EvaluateNumberArgument(ref args, this.Arguments[0]), upper);
		}
		/// <summary>
		/// Skips the computation if argument evaluation already flagged an error. Example: ERF(0,
		/// 1) = Erf(1) − Erf(0) = Erf(1) − 0.
		/// </summary>
		private double ComputeDistribution(ref EvalContext.EvalArgs args, double lower, double upper) {
			if (!args.HasError()) {
				double result = 0.0;
				if (base.ArgumentCount() == 1) {
					result = Calc.ErfFunction.Erf(lower);
				} else {
					result = Calc.ErfFunction.Erf(upper) - Calc.ErfFunction.Erf(lower);
				}
				return args.CheckNumber(result);
			}
			return 0.0;
		}
		/// <summary>
		/// For |x| ≤ 1 it uses a rational approximation, x·P(x²)/Q(x²), which is odd in x, so
		/// Erf(−x) = −Erf(x). Larger magnitudes go through 1 − Erfc(x). The two methods cannot call
		/// each other in a loop: Erf defers only when |x| &gt; 1, and Erfc defers only when |x|
		/// &lt; 1. At exactly |x| = 1 each uses its own formula.
		/// </summary>
		internal static double Erf(double x) {
			if (Math.Abs(x) > 1.0) {
				return 1.0 - Calc.ErfFunction.Erfc(x);
			}
			double square = x * x;
			double numerator = (((9.604973739870516 * square + 90.02601972038427) * square + 2232.005345946843) * square + 7003.325141128051) * square + 55592.30130103949;
			double denominator = ((((square + 33.56171416475031) * square + 521.3579497801527) * square + 4594.323829709801) * square + 22629.000061389095) * square + 49267.39426086359;
			return x * numerator / denominator;
		}
		/// <summary>
		/// For |x| ≥ 1 it uses exp(−x²)·P(|x|)/Q(|x|), with one coefficient set below 8 and another
		/// from 8 upward. Negative inputs use the identity erfc(−x) = 2 − erfc(x).
		/// </summary>
		internal static double Erfc(double x) {
			double abs = Math.Abs(x);
			if (abs < 1.0) {
				return 1.0 - Calc.ErfFunction.Erf(x);
			}
			double exponent = -x * x;
			// When x² exceeds the limit, the exponential is taken as zero without calling
			// Math.Exp, giving 2 for negative x and 0 for positive x.
			if (exponent < -Calc.ErfFunction.expOverflowLimit) {
				return (x < 0.0) ? 2.0 : 0.0;
			}
			exponent = Math.Exp(exponent);
			double numerator;
			double denominator;
			if (abs < 8.0) {
				numerator = (((((((2.461969814735305E-10 * abs + 0.5641895648310689) * abs + 7.463210564422699) * abs + 48.63719709856814) * abs + 196.5208329560771) * abs + 526.4451949954773) * abs + 934.5285271719576) * abs + 1027.5518868951572) * abs + 557.5353353693994;
				denominator = (((((((abs + 13.228195115474499) * abs + 86.70721408859897) * abs + 354.9377788878199) * abs + 975.7085017432055) * abs + 1823.9091668790973) * abs + 2246.3376081871097) * abs + 1656.6630919416134) * abs + 557.5353408177277;
			} else {
				numerator = ((((0.5641895835477551 * abs + 1.275366707599781) * abs + 5.019050422511805) * abs + 6.160210979930536) * abs + 7.4097426995044895) * abs + 2.9788666537210022;
				denominator = (((((abs + 2.2605286322011726) * abs + 9.396035249380015) * abs + 12.048953980809666) * abs + 17.08144507475659) * abs + 9.608968090632859) * abs + 3.369076451000815;
			}
			double result = exponent * numerator / denominator;
			if (x < 0.0) {
				result = 2.0 - result;
			}
			// If the product underflows to exactly zero, the result falls back to the same 2-or-0
			// pair used for very large |x|.
			if (result != 0.0) {
				return result;
			}
			return (x < 0.0) ? 2.0 : 0.0;
		}
		/// <summary>
		/// Compared against −x² before Math.Exp.
		/// </summary>
		private static double expOverflowLimit = 709.782712893384;
	}

	/// <summary>
	/// Single-argument complement of ErfFunction, built on the shared static Erfc.
	/// </summary>
	internal class ErfcFunction : Calc.ValueWriter {
		internal ErfcFunction(EvalContext context, Calc.FormulaEvaluator.NodeKind kind, Calc.EvalResult[] arguments, Calc.EvalResult owner) : base(context, kind, Calc.FunctionFlags.ReturnsNumber | Calc.FunctionFlags.AcceptsArrays, arguments, owner) {}
		internal override void WriteResult(ref EvalContext.EvalArgs args, Calc.ReadOptions target) {
			((Calc.IResultSink)target).WriteNumber(this.CalculateNumber(ref args));
		}
		internal override void EvaluateAt(ref EvalContext.EvalArgs args, int index, Calc.IResultSink sink) {
			double value = base.ToNumber(ref args, args.Slots()[index]);
			sink.WriteNumber(this.ComputeStandardNormal(ref args, value));
		}
		/// <summary>
		/// Pushes only one slot, so PopSlot alone unwinds the stack here, unlike the two-slot
		/// ErfFunction path, which resets to a saved position.
		/// </summary>
		internal override void EvaluateReference(ref EvalContext.EvalArgs args, ReadOptions target) {
			if (base.UsesFastPath()) {
				bool errorState = args.SaveErrorState();
				args.PushSlot();
				ReadOptions slot = args.TopSlot();
				var node = this.Arguments[0];
				if (node.ReturnsReference()) {
					node.EvaluateReference(ref args, slot);
				} else {
					node.WriteResult(ref args, slot);
				}
				double value = slot.GetNumberValue(ref args);
				((Calc.IResultSink)target).WriteNumber(this.ComputeStandardNormal(ref args, value));
				args.PopSlot();
				args.RestoreErrorState(errorState);
			} else {
				this.WriteResult(ref args, target);
			}
		}
		internal override void Calculate(ref EvalContext.EvalArgs args, ref Worksheet2.Cell cell) {
			double value = base.EvaluateNumberArgument(ref args, this.Arguments[0]);
			cell.SetNumber(ref args, this.ComputeStandardNormal(ref args, value));
		}
		internal override double CalculateNumber(ref EvalContext.EvalArgs args) {
			return this.ComputeStandardNormal(ref args, base.EvaluateNumberArgument(ref args, this.Arguments[0]));
		}
		/// <summary>
		/// Returns 0.0 without computing when an earlier argument already flagged an error.
		/// </summary>
		private double ComputeStandardNormal(ref EvalContext.EvalArgs args, double value) {
			if (!args.HasError()) {
				return args.CheckNumber(Calc.ErfFunction.Erfc(value));
			}
			return 0.0;
		}
	}

	internal class EffectFunction : Calc.ValueWriter {
		internal EffectFunction(EvalContext context, Calc.FormulaEvaluator.NodeKind kind, Calc.EvalResult[] arguments, Calc.EvalResult owner) : base(context, kind, Calc.FunctionFlags.ReturnsNumber | Calc.FunctionFlags.AcceptsArrays, arguments, owner) {}
		internal override void WriteResult(ref EvalContext.EvalArgs args, Calc.ReadOptions target) {
			((Calc.IResultSink)target).WriteNumber(this.CalculateNumber(ref args));
		}
		/// <summary>
		/// Rate is at slot index and the period count at index + 1.
		/// </summary>
		internal override void EvaluateAt(ref EvalContext.EvalArgs args, int index, Calc.IResultSink sink) {
			double rate = base.ToNumber(ref args, args.Slots()[index]);
			double periods = base.ToNumber(ref args, args.Slots()[index + 1]);
			sink.WriteNumber(this.ComputeEffectiveRate(ref args, rate, periods));
		}
		internal override void Calculate(ref EvalContext.EvalArgs args, ref Worksheet2.Cell cell) {
			double rate = base.EvaluateNumberArgument(ref args, this.Arguments[0]);
			double periods = base.EvaluateNumberArgument(ref args, this.Arguments[1]);
			cell.SetNumber(ref args, this.ComputeEffectiveRate(ref args, rate, periods));
		}
		internal override double CalculateNumber(ref EvalContext.EvalArgs args) {
			return this.ComputeEffectiveRate(ref args, base.EvaluateNumberArgument(ref args, this.Arguments[0]), base.EvaluateNumberArgument(ref args, this.Arguments[1]));
		}
		/// <summary>
		/// The period count is floored before use. Example: 12.9 becomes 12. A rate of zero or
		/// less, or fewer than one period after flooring, flags #NUM. The result is (1 + r/n)^n −
		/// 1; for r = 0.12 and n = 12 that is 1.01^12 − 1 ≈ 0.126825.
		/// </summary>
		private double ComputeEffectiveRate(ref EvalContext.EvalArgs args, double rate, double periods) {
			if (!args.HasError()) {
				periods = Math.Floor(periods);
				if (rate > 0.0 && periods >= 1.0) {
					return args.CheckNumber(Statistics.Pow(1.0 + rate / periods, periods) - 1.0);
				}
				args.SetError(ValueError.Num);
			}
			return 0.0;
		}
	}

	internal class NominalFunction : Calc.ValueWriter {
		internal NominalFunction(EvalContext context, Calc.FormulaEvaluator.NodeKind kind, Calc.EvalResult[] arguments, Calc.EvalResult owner) : base(context, kind, Calc.FunctionFlags.ReturnsNumber | Calc.FunctionFlags.AcceptsArrays, arguments, owner) {}
		internal override void WriteResult(ref EvalContext.EvalArgs args, Calc.ReadOptions target) {
			((Calc.IResultSink)target).WriteNumber(this.CalculateNumber(ref args));
		}
		internal override void EvaluateAt(ref EvalContext.EvalArgs args, int index, Calc.IResultSink sink) {
			double rate = base.ToNumber(ref args, args.Slots()[index]);
			double periods = base.ToNumber(ref args, args.Slots()[index + 1]);
			sink.WriteNumber(this.ComputeNominalRate(ref args, rate, periods));
		}
		internal override void Calculate(ref EvalContext.EvalArgs args, ref Worksheet2.Cell cell) {
			double rate = base.EvaluateNumberArgument(ref args, this.Arguments[0]);
			double periods = base.EvaluateNumberArgument(ref args, this.Arguments[1]);
			cell.SetNumber(ref args, this.ComputeNominalRate(ref args, rate, periods));
		}
		internal override double CalculateNumber(ref EvalContext.EvalArgs args) {
			return this.ComputeNominalRate(ref args, base.EvaluateNumberArgument(ref args, this.Arguments[0]), base.EvaluateNumberArgument(ref args, this.Arguments[1]));
		}
		/// <summary>
		/// This reverses ComputeEffectiveRate with n·((1 + r)^(1/n) − 1), using the same flooring
		/// and the same #NUM limits. For r = 0.126825 and n = 12, it returns about 0.12.
		/// </summary>
		private double ComputeNominalRate(ref EvalContext.EvalArgs args, double rate, double periods) {
			if (!args.HasError()) {
				periods = Math.Floor(periods);
				if (rate > 0.0 && periods >= 1.0) {
					return args.CheckNumber(periods * (Statistics.Pow(rate + 1.0, 1.0 / periods) - 1.0));
				}
				args.SetError(ValueError.Num);
			}
			return 0.0;
		}
	}

	/// <summary>
	/// Returns 1 when both numbers are equal and 0 otherwise. When the second argument is missing
	/// it is taken as 0.
	/// </summary>
	internal class DeltaFunction : Calc.ValueWriter {
		internal DeltaFunction(EvalContext context, Calc.FormulaEvaluator.NodeKind kind, Calc.EvalResult[] arguments, Calc.EvalResult owner) : base(context, kind, Calc.FunctionFlags.ReturnsNumber | Calc.FunctionFlags.AcceptsArrays, arguments, owner) {}
		internal override void WriteResult(ref EvalContext.EvalArgs args, Calc.ReadOptions target) {
			((Calc.IResultSink)target).WriteNumber(this.CalculateNumber(ref args));
		}
		internal override void EvaluateAt(ref EvalContext.EvalArgs args, int index, Calc.IResultSink sink) {
			double first = base.ToNumber(ref args, args.Slots()[index]);
			double second = 0.0;
			if (base.ArgumentCount() == 2) {
				second = base.ToNumber(ref args, args.Slots()[index + 1]);
			}
			sink.WriteNumber(this.ComputeDelta(ref args, first, second));
		}
		internal override void Calculate(ref EvalContext.EvalArgs args, ref Worksheet2.Cell cell) {
			double first = base.EvaluateNumberArgument(ref args, this.Arguments[0]);
			double second = 0.0;
			if (base.ArgumentCount() == 2) {
				second = base.EvaluateNumberArgument(ref args, this.Arguments[1]);
			}
			cell.SetNumber(ref args, this.ComputeDelta(ref args, first, second));
		}
		internal override double CalculateNumber(ref EvalContext.EvalArgs args) {
			return this.ComputeDelta(ref args, base.EvaluateNumberArgument(ref args, this.Arguments[0]), (base.ArgumentCount() == 2) ? base.EvaluateNumberArgument(ref args, this.Arguments[1]) : 0.0);
		}
		/// <summary>
		/// This method does not consult args.HasError, so an argument error still leaves the 0 or 1
		/// result in place. Any error state stays on args.
		/// </summary>
		private double ComputeDelta(ref EvalContext.EvalArgs args, double first, double second) {
			if (first != second) {
				return 0.0;
			}
			return 1.0;
		}
	}

	/// <summary>
	/// Returns 1 when the value is at least the step and 0 otherwise. The step is 0 when omitted.
	/// </summary>
	internal class GeStepFunction : Calc.ValueWriter {
		internal GeStepFunction(EvalContext context, Calc.FormulaEvaluator.NodeKind kind, Calc.EvalResult[] arguments, Calc.EvalResult owner) : base(context, kind, Calc.FunctionFlags.ReturnsNumber | Calc.FunctionFlags.AcceptsArrays, arguments, owner) {}
		internal override void WriteResult(ref EvalContext.EvalArgs args, Calc.ReadOptions target) {
			((Calc.IResultSink)target).WriteNumber(this.CalculateNumber(ref args));
		}
		internal override void EvaluateAt(ref EvalContext.EvalArgs args, int index, Calc.IResultSink sink) {
			double value = base.ToNumber(ref args, args.Slots()[index]);
			double step = 0.0;
			if (base.ArgumentCount() == 2) {
				step = base.ToNumber(ref args, args.Slots()[index + 1]);
			}
			sink.WriteNumber(this.ComputeGeStep(ref args, value, step));
		}
		internal override void Calculate(ref EvalContext.EvalArgs args, ref Worksheet2.Cell cell) {
			double value = base.EvaluateNumberArgument(ref args, this.Arguments[0]);
			double step = 0.0;
			if (base.ArgumentCount() == 2) {
				step = base.EvaluateNumberArgument(ref args, this.Arguments[1]);
			}
			cell.SetNumber(ref args, this.ComputeGeStep(ref args, value, step));
		}
		internal override double CalculateNumber(ref EvalContext.EvalArgs args) {
			return this.ComputeGeStep(ref args, base.EvaluateNumberArgument(ref args, this.Arguments[0]), (base.ArgumentCount() == 2) ? base.EvaluateNumberArgument(ref args, this.Arguments[1]) : 0.0);
		}
		private double ComputeGeStep(ref EvalContext.EvalArgs args, double value, double step) {
			// Written as a negated comparison, so a NaN on either side yields 0.
			if (!(value >= step)) {
				return 0.0;
			}
			return 1.0;
		}
	}

	/// <summary>
	/// Turns a price written as integer.numerator into a decimal using the given denominator.
	/// DollarFrFunction does the reverse.
	/// </summary>
	internal class CeilingDigitsFunction : Calc.ValueWriter {
		internal CeilingDigitsFunction(EvalContext context, Calc.FormulaEvaluator.NodeKind kind, Calc.EvalResult[] arguments, Calc.EvalResult owner) : base(context, kind, Calc.FunctionFlags.ReturnsNumber | Calc.FunctionFlags.AcceptsArrays, arguments, owner) {}
		internal override void WriteResult(ref EvalContext.EvalArgs args, Calc.ReadOptions target) {
			((Calc.IResultSink)target).WriteNumber(this.CalculateNumber(ref args));
		}
		internal override void EvaluateAt(ref EvalContext.EvalArgs args, int index, Calc.IResultSink sink) {
			double value = base.ToNumber(ref args, args.Slots()[index]);
			double fraction = base.ToNumber(ref args, args.Slots()[index + 1]);
			sink.WriteNumber(this.ComputeCeilingDigits(ref args, value, fraction));
		}
		internal override void Calculate(ref EvalContext.EvalArgs args, ref Worksheet2.Cell cell) {
			double value = base.EvaluateNumberArgument(ref args, this.Arguments[0]);
			double fraction = base.EvaluateNumberArgument(ref args, this.Arguments[1]);
			cell.SetNumber(ref args, this.ComputeCeilingDigits(ref args, value, fraction));
		}
		internal override double CalculateNumber(ref EvalContext.EvalArgs args) {
			return this.ComputeCeilingDigits(ref args, base.EvaluateNumberArgument(ref args, this.Arguments[0]), base.EvaluateNumberArgument(ref args, this.Arguments[1]));
		}
		/// <summary>
		/// Splits the value into the part Statistics.Truncate returns and the rest, then floors the
		/// denominator. A floored denominator of 0 (any input from 0 up to just below 1) flags
		/// #DIV/0!, and a negative one flags #NUM.
		/// </summary>
		private double ComputeCeilingDigits(ref EvalContext.EvalArgs args, double value, double fraction) {
			if (!args.HasError()) {
				double remainder = value;
				value = Statistics.Truncate(value);
				remainder -= value;
				fraction = Math.Floor(fraction);
				if (fraction == 0.0) {
					args.SetError(ValueError.Div0);
				} else if (fraction < 0.0) {
					args.SetError(ValueError.Num);
				}
				if (!args.HasError()) {
					// The fractional digits are read as a numerator scaled by 10^ceil(log10 f).
					// Example: 1.02 with f = 16 gives ceil(1.204) = 2, so 100·0.02/16 = 0.125 and
					// the result is 1.125. With f = 1 the scale is 10^0 = 1 and the value comes
					// back unchanged.
					remainder = Statistics.PowerOfTen((int)Math.Ceiling(Math.Log10(fraction))) * remainder / fraction;
					return args.CheckNumber(value + remainder);
				}
			}
			return 0.0;
		}
	}

	internal class DollarFrFunction : Calc.ValueWriter {
		internal DollarFrFunction(EvalContext context, Calc.FormulaEvaluator.NodeKind kind, Calc.EvalResult[] arguments, Calc.EvalResult owner) : base(context, kind, Calc.FunctionFlags.ReturnsNumber | Calc.FunctionFlags.AcceptsArrays, arguments, owner) {}
		internal override void WriteResult(ref EvalContext.EvalArgs args, Calc.ReadOptions target) {
			((Calc.IResultSink)target).WriteNumber(this.CalculateNumber(ref args));
		}
		internal override void EvaluateAt(ref EvalContext.EvalArgs args, int index, Calc.IResultSink sink) {
			double value = base.ToNumber(ref args, args.Slots()[index]);
			double fraction = base.ToNumber(ref args, args.Slots()[index + 1]);
			sink.WriteNumber(this.ComputeFloorDigits(ref args, value, fraction));
		}
		internal override void Calculate(ref EvalContext.EvalArgs args, ref Worksheet2.Cell cell) {
			double value = base.EvaluateNumberArgument(ref args, this.Arguments[0]);
			double fraction = base.EvaluateNumberArgument(ref args, this.Arguments[1]);
			cell.SetNumber(ref args, this.ComputeFloorDigits(ref args, value, fraction));
		}
		internal override double CalculateNumber(ref EvalContext.EvalArgs args) {
			return this.ComputeFloorDigits(ref args, base.EvaluateNumberArgument(ref args, this.Arguments[0]), base.EvaluateNumberArgument(ref args, this.Arguments[1]));
		}
		/// <summary>
		/// Uses the same truncation, flooring and error rules as ComputeCeilingDigits, but
		/// multiplies instead of divides.
		/// </summary>
		private double ComputeFloorDigits(ref EvalContext.EvalArgs args, double value, double fraction) {
			if (!args.HasError()) {
				double remainder = value;
				value = Statistics.Truncate(value);
				remainder -= value;
				fraction = Math.Floor(fraction);
				if (fraction == 0.0) {
					args.SetError(ValueError.Div0);
				} else if (fraction < 0.0) {
					args.SetError(ValueError.Num);
				}
				if (!args.HasError()) {
					// Example: 1.125 with f = 16 gives digits 2, so 0.125·16/100 = 0.02 and the
					// result is 1.02, which reverses the CeilingDigits example.
					int digits = (int)Math.Ceiling(Math.Log10(fraction));
					remainder = remainder * fraction / Statistics.PowerOfTen(digits);
					return args.CheckNumber(value + remainder);
				}
			}
			return 0.0;
		}
	}

	internal partial class ConvertFunction : Calc.ValueWriter {
		private const int DefaultBlockSize = 5;
		internal ConvertFunction(EvalContext context, Calc.FormulaEvaluator.NodeKind kind, Calc.EvalResult[] arguments, Calc.EvalResult owner) : base(context, kind, Calc.FunctionFlags.ReturnsNumber | Calc.FunctionFlags.AcceptsArrays, arguments, owner) {}
		/// <summary>
		/// A nested switch applies one linear map for each ordered pair of the five enum values.
		/// Any pair not listed, including identical from and to values, returns the input
		/// unchanged. Example: Thirty360US to ActualActual turns 100 into 100·1.8 + 32 = 212, and
		/// ActualActual to Thirty360US turns 212 back into (212 − 32)/1.8 = 100.
		/// </summary>
		private static double ConvertTemperature(double value, Calc.ConvertFunction.DayCountBasis fromUnit, Calc.ConvertFunction.DayCountBasis toUnit) {
			switch (fromUnit) {
			case Calc.ConvertFunction.DayCountBasis.Thirty360US:
				switch (toUnit) {
				case Calc.ConvertFunction.DayCountBasis.ActualActual:
					value = value * 1.8 + 32.0;
					break;
				case Calc.ConvertFunction.DayCountBasis.Actual360:
					value += 273.15;
					break;
				case Calc.ConvertFunction.DayCountBasis.Actual365:
					value = (value + 273.15) * 1.8;
					break;
				case Calc.ConvertFunction.DayCountBasis.Thirty360European:
					value *= 0.8;
					break;
				}
				break;
			case Calc.ConvertFunction.DayCountBasis.ActualActual:
				switch (toUnit) {
				case Calc.ConvertFunction.DayCountBasis.Thirty360US:
					value = (value - 32.0) / 1.8;
					break;
				case Calc.ConvertFunction.DayCountBasis.Actual360:
					value = (value - 32.0) / 1.8 + 273.15;
					break;
				case Calc.ConvertFunction.DayCountBasis.Actual365:
					value += 459.67;
					break;
				case Calc.ConvertFunction.DayCountBasis.Thirty360European:
					value = (value - 32.0) * 4.0 / 9.0;
					break;
				}
				break;
			case Calc.ConvertFunction.DayCountBasis.Actual360:
				switch (toUnit) {
				case Calc.ConvertFunction.DayCountBasis.Thirty360US:
					value -= 273.15;
					break;
				case Calc.ConvertFunction.DayCountBasis.ActualActual:
					value = (value - 273.15) * 1.8 + 32.0;
					break;
				case Calc.ConvertFunction.DayCountBasis.Actual365:
					value *= 1.8;
					break;
				case Calc.ConvertFunction.DayCountBasis.Thirty360European:
					value = (value - 273.15) * 0.8;
					break;
				}
				break;
			case Calc.ConvertFunction.DayCountBasis.Actual365:
				switch (toUnit) {
				case Calc.ConvertFunction.DayCountBasis.Thirty360US:
					value = value / 1.8 - 273.15;
					break;
				case Calc.ConvertFunction.DayCountBasis.ActualActual:
					value -= 459.67;
					break;
				case Calc.ConvertFunction.DayCountBasis.Actual360:
					value /= 1.8;
					break;
				case Calc.ConvertFunction.DayCountBasis.Thirty360European:
					value = (value / 1.8 - 273.15) * 0.8;
					break;
				}
				break;
			case Calc.ConvertFunction.DayCountBasis.Thirty360European:
				switch (toUnit) {
				case Calc.ConvertFunction.DayCountBasis.Thirty360US:
					value /= 0.8;
					break;
				case Calc.ConvertFunction.DayCountBasis.ActualActual:
					value = value * 9.0 / 4.0 + 32.0;
					break;
				case Calc.ConvertFunction.DayCountBasis.Actual360:
					value = value / 0.8 + 273.15;
					break;
				case Calc.ConvertFunction.DayCountBasis.Actual365:
					value = (value / 0.8 + 273.15) * 1.8;
					break;
				}
				break;
			}
			return value;
		}
		internal override void WriteResult(ref EvalContext.EvalArgs args, Calc.ReadOptions target) {
			((Calc.IResultSink)target).WriteNumber(this.CalculateNumber(ref args));
		}
		/// <summary>
		/// The unit slots at index + 1 and index + 2 are converted to text in place, so Evaluate
		/// can read their TextValue strings.
		/// </summary>
		internal override void EvaluateAt(ref EvalContext.EvalArgs args, int index, Calc.IResultSink sink) {
			double value = base.ToNumber(ref args, args.Slots()[index]);
			ReadOptions fromUnit = args.Slots()[index + 1];
			ReadOptions toUnit = args.Slots()[index + 2];
			this.ConvertToText(ref args, fromUnit);
			this.ConvertToText(ref args, toUnit);
			sink.WriteNumber(this.Evaluate(ref args, value, fromUnit.TextValue, toUnit.TextValue));
		}
		/// <summary>
		/// Evaluates the number first, then fills two pushed slots with the from and to arguments.
		/// ReleaseSlots runs only after Evaluate has read both text values.
		/// </summary>
		internal override void Calculate(ref EvalContext.EvalArgs args, ref Worksheet2.Cell cell) {
			double value = base.EvaluateNumberArgument(ref args, this.Arguments[0]);
			args.PushSlot();
			ReadOptions fromUnit = args.TopSlot();
			args.PushSlot();
			ReadOptions toUnit = args.TopSlot();
			this.EvaluateInto(ref args, this.Arguments[1], fromUnit);
			this.EvaluateInto(ref args, this.Arguments[2], toUnit);
			cell.SetNumber(ref args, this.Evaluate(ref args, value, fromUnit.TextValue, toUnit.TextValue));
			args.ReleaseSlots();
		}
		/// <summary>
		/// Follows the same slot sequence as Calculate, but keeps the result in a local so the
		/// slots can be released before returning it.
		/// </summary>
		internal override double CalculateNumber(ref EvalContext.EvalArgs args) {
			double value = base.EvaluateNumberArgument(ref args, this.Arguments[0]);
			args.PushSlot();
			ReadOptions fromUnit = args.TopSlot();
			args.PushSlot();
			ReadOptions toUnit = args.TopSlot();
			this.EvaluateInto(ref args, this.Arguments[1], fromUnit);
			this.EvaluateInto(ref args, this.Arguments[2], toUnit);
			double result = this.Evaluate(ref args, value, fromUnit.TextValue, toUnit.TextValue);
			args.ReleaseSlots();
			return result;
		}
	}
}
