/*
 * Implements complex-number arithmetic on the Complex struct, plus a set of formula nodes that
 * load one or two complex operands, apply one operation and hand back the outcome. Each
 * single-operation node offers the same entry points (result operand, array element, value sink,
 * tag table) and routes them all through its private ComputeValue, so each operation's arithmetic
 * sits in one place. NumberResult nodes return a double filtered by context.CheckNumber, while
 * TextResult nodes write a Complex into a TagTable through Store. Sink paths push a scratch
 * operand, compute into it, write it out and pop it, so those pushes and pops must stay paired.
 * Divide is the involved routine: it tries the plain formula first and falls back to
 * exponent-guided rescaling when intermediate values overflow or underflow.
 */
using System;

internal partial class BondFunctions
{
	internal partial struct Complex
	{
		/// <summary>
		/// Divides left by right as (a+bi)/(c+di) = ((ac+bd) + (bc-ad)i) / (c²+d²). A zero divisor
		/// or any non-finite input yields (+∞, +∞). Otherwise the plain formula runs first, and
		/// only a non-finite or exactly zero component triggers the rescaling paths below. Every
		/// result carries the union of both operands' Flags.
		/// </summary>
		[System.Runtime.CompilerServices.SpecialName]
		public static global::BondFunctions.Complex Divide(global::BondFunctions.Complex left, global::BondFunctions.Complex right)
		{
			// The test reads Real and Imaginary directly for the zero check but uses
			// GetReal/GetImaginary for the NaN and infinity checks. Any of these cases skips all
			// arithmetic.
			if ((right.Real == 0.0 && right.Imaginary == 0.0) || double.IsNaN(left.GetReal()) || double.IsInfinity(left.GetReal()) || double.IsNaN(left.GetImaginary()) || double.IsInfinity(left.GetImaginary()) || double.IsNaN(right.GetReal()) || double.IsInfinity(right.GetReal()) || double.IsNaN(right.GetImaginary()) || double.IsInfinity(right.GetImaginary()))
			{
				// (+∞, +∞) is the single failure value this method returns, and it keeps the
				// combined flags of both inputs.
				return new global::BondFunctions.Complex(double.PositiveInfinity, double.PositiveInfinity, left.Flags | right.Flags);
			}
			// Computed before the quotients because every later branch tests this value for
			// overflow (∞), NaN or underflow (0).
			double divisor = right.Real * right.Real + right.Imaginary * right.Imaginary;
			// Real part of left times the conjugate of right; the quotient's real part is this
			// number over the divisor.
			double realNumerator = left.Real * right.Real + left.Imaginary * right.Imaginary;
			double real = realNumerator / divisor;
			// Imaginary part of left times the conjugate of right: bc − ad.
			double imaginaryNumerator = left.Imaginary * right.Real - left.Real * right.Imaginary;
			double imaginary = imaginaryNumerator / divisor;
			// An exact 0 is treated as suspect too, since it may come from underflow. For
			// (1,0)/(1,0) the imaginary part is 0, so the block is entered; but the divisor is
			// finite and nonzero, a numerator is nonzero and both quotients are finite, so the
			// original values fall through unchanged.
			if (double.IsInfinity(real) || double.IsNaN(real) || double.IsInfinity(imaginary) || double.IsNaN(imaginary) || real == 0.0 || imaginary == 0.0)
			{
				// Each operand component gets a rough decimal exponent: GetExponent scaled by
				// 0.301 (about log10 2) and truncated to int. A zero component gets −325, which is
				// below the decimal exponent of any nonzero double, so zeros never win the Max
				// comparisons below.
				int leftRealExponent = ((left.Real == 0.0) ? (-325) : ((int)(0.301 * BetaHelper.GetExponent(ref left.Real))));
				int rightRealExponent = ((right.Real == 0.0) ? (-325) : ((int)(0.301 * BetaHelper.GetExponent(ref right.Real))));
				int leftImaginaryExponent = ((left.Imaginary == 0.0) ? (-325) : ((int)(0.301 * BetaHelper.GetExponent(ref left.Imaginary))));
				int rightImaginaryExponent = ((right.Imaginary == 0.0) ? (-325) : ((int)(0.301 * BetaHelper.GetExponent(ref right.Imaginary))));
				// Squaring doubles the exponent. The divisor's exponent is estimated as the larger
				// of the two squared terms, because a sum is dominated by its largest term.
				int rightRealSquareExponent = 2 * rightRealExponent;
				int rightImaginarySquareExponent = 2 * rightImaginaryExponent;
				int divisorExponent = ((rightRealSquareExponent > rightImaginarySquareExponent) ? rightRealSquareExponent : rightImaginarySquareExponent);
				// Estimated exponents of the four products ac, bd, bc and ad. Each numerator then
				// takes the larger of its pair, in the same way as the divisor.
				int realProductExponent = leftRealExponent + rightRealExponent;
				int imaginaryProductExponent = leftImaginaryExponent + rightImaginaryExponent;
				int crossProductExponent = leftImaginaryExponent + rightRealExponent;
				int otherCrossProductExponent = leftRealExponent + rightImaginaryExponent;
				int realNumeratorExponent = ((realProductExponent > imaginaryProductExponent) ? realProductExponent : imaginaryProductExponent);
				int imaginaryNumeratorExponent = ((crossProductExponent > otherCrossProductExponent) ? crossProductExponent : otherCrossProductExponent);
				// A scale of 0 means "no rescale" in the overflow branch when the divisor's
				// estimated exponent is 200 or less.
				int scale = 0;
				// Working copies, so the rescaling below can change them and later reset them from
				// left and right.
				double leftReal = left.Real;
				double leftImaginary = left.Imaginary;
				double rightReal = right.Real;
				double rightImaginary = right.Imaginary;
				// The divisor itself overflowed. For right = (1e200, 0), c² = 1e400 becomes ∞, so
				// the divisor must be rebuilt from pre-shrunk components.
				if (double.IsInfinity(divisor) || double.IsNaN(divisor))
				{
					// A gap of more than 320 decimal exponents between numerator and divisor puts
					// the quotient beyond the double range (about 1.8e308), so the method returns
					// (+∞, +∞) without rescaling.
					if (realNumeratorExponent - divisorExponent > 320 || imaginaryNumeratorExponent - divisorExponent > 320)
					{
						return new global::BondFunctions.Complex(double.PositiveInfinity, double.PositiveInfinity, left.Flags | right.Flags);
					}
					// Each component is shrunk by 10^-200 before squaring, so the rebuilt divisor
					// equals the true divisor times 10^-400, matching scale = −400.
					if (divisorExponent > 420)
					{
						scale = -400;
						divisor = BetaHelper.Power(right.Real * BetaHelper.PowerOfTen(-200), 2.0) + BetaHelper.Power(right.Imaginary * BetaHelper.PowerOfTen(-200), 2.0);
					}
					else if (divisorExponent > 200)
					{
						// Shrinking by 10^-100 before squaring gives the divisor times 10^-200,
						// matching scale = −200. For right = (1e200, 0): (1e100)² = 1e200.
						scale = -200;
						divisor = BetaHelper.Power(right.Real * BetaHelper.PowerOfTen(-100), 2.0) + BetaHelper.Power(right.Imaginary * BetaHelper.PowerOfTen(-100), 2.0);
					}
					// When a numerator overflowed, the scale is applied to one factor of each
					// product before multiplying. The factor chosen is the left component if its
					// exponent estimate exceeds 100, otherwise the right one, so each product is
					// scaled exactly once.
					if (double.IsInfinity(realNumerator) || double.IsNaN(realNumerator))
					{
						if (leftRealExponent > 100)
						{
							// scale/2 is applied twice rather than PowerOfTen(scale) once, because
							// a factor like 10^-400 underflows to 0 as a double, while two steps
							// of 10^-200 stay representable.
							leftReal *= BetaHelper.PowerOfTen(scale / 2);
							leftReal *= BetaHelper.PowerOfTen(scale / 2);
						}
						else
						{
							rightReal *= BetaHelper.PowerOfTen(scale / 2);
							rightReal *= BetaHelper.PowerOfTen(scale / 2);
						}
						if (leftImaginaryExponent > 100)
						{
							leftImaginary *= BetaHelper.PowerOfTen(scale / 2);
							leftImaginary *= BetaHelper.PowerOfTen(scale / 2);
						}
						else
						{
							rightImaginary *= BetaHelper.PowerOfTen(scale / 2);
							rightImaginary *= BetaHelper.PowerOfTen(scale / 2);
						}
						// Example: left = (1e200, 0), right = (1e200, 0), scale −200. leftReal
						// becomes 1, so realNumerator = 1·1e200 + 0 = 1e200, and 1e200 / 1e200
						// gives real = 1.
						realNumerator = leftReal * rightReal + leftImaginary * rightImaginary;
						// The imaginary path below has to start from unscaled operands. Without
						// this reset, components already shrunk here would be shrunk a second
						// time.
						leftReal = left.Real;
						leftImaginary = left.Imaginary;
						rightReal = right.Real;
						rightImaginary = right.Imaginary;
					}
					else
					{
						// A finite numerator gets the same 10^scale factor as the divisor, so
						// their ratio is unchanged.
						realNumerator *= BetaHelper.PowerOfTen(scale / 2);
						realNumerator *= BetaHelper.PowerOfTen(scale / 2);
					}
					// For bc − ad, the first product is scaled through b (leftImaginary) or c
					// (rightReal), and the second through a (leftReal) or d (rightImaginary),
					// choosing the left operand when its exponent estimate exceeds 100.
					if (double.IsInfinity(imaginaryNumerator) || double.IsNaN(imaginaryNumerator))
					{
						if (leftImaginaryExponent > 100)
						{
							leftImaginary *= BetaHelper.PowerOfTen(scale / 2);
							leftImaginary *= BetaHelper.PowerOfTen(scale / 2);
						}
						else
						{
							rightReal *= BetaHelper.PowerOfTen(scale / 2);
							rightReal *= BetaHelper.PowerOfTen(scale / 2);
						}
						if (leftRealExponent > 100)
						{
							leftReal *= BetaHelper.PowerOfTen(scale / 2);
							leftReal *= BetaHelper.PowerOfTen(scale / 2);
						}
						else
						{
							rightImaginary *= BetaHelper.PowerOfTen(scale / 2);
							rightImaginary *= BetaHelper.PowerOfTen(scale / 2);
						}
						// Both products now carry the same 10^scale factor, so the difference
						// keeps the relation to the scaled divisor.
						imaginaryNumerator = leftImaginary * rightReal - leftReal * rightImaginary;
					}
					else
					{
						imaginaryNumerator *= BetaHelper.PowerOfTen(scale / 2);
						imaginaryNumerator *= BetaHelper.PowerOfTen(scale / 2);
					}
					// Numerators and divisor share the same scale factor, so these quotients are
					// the true quotients.
					real = realNumerator / divisor;
					imaginary = imaginaryNumerator / divisor;
				}
				else
				{
					// Underflow case: the divisor became 0 although right is nonzero, or both
					// numerators vanished.
					if (divisor == 0.0 || (realNumerator == 0.0 && imaginaryNumerator == 0.0))
					{
						// Same 320-exponent range guard as in the overflow branch.
						if (realNumeratorExponent - divisorExponent > 320 || imaginaryNumeratorExponent - divisorExponent > 320 || (rightReal == 0.0 && rightImaginary == 0.0))
						{
							return new global::BondFunctions.Complex(double.PositiveInfinity, double.PositiveInfinity, left.Flags | right.Flags);
						}
						// These recompute the numerator exponent estimates, which equal
						// realNumeratorExponent and imaginaryNumeratorExponent.
						int maxRealExponent = Math.Max(leftRealExponent + rightRealExponent, leftImaginaryExponent + rightImaginaryExponent);
						int maxImaginaryExponent = Math.Max(leftImaginaryExponent + rightRealExponent, leftRealExponent + rightImaginaryExponent);
						// Inputs are enlarged by 10^150 when the smaller of the numerator and
						// divisor estimates is below −400, and by 10^75 otherwise. Scaling all
						// four components by 10^s multiplies both numerators and the divisor by
						// 10^2s, so the quotients are unchanged.
						scale = ((Math.Min(Math.Max(maxRealExponent, maxImaginaryExponent), divisorExponent) < -400) ? 150 : 75);
						// Example: left = right = (1e-200, 0). Products of 1e-400 underflow to 0,
						// giving 0/0. If the estimates come out near −400 (not below it), s = 75,
						// the components become 1e-125, both products become 1e-250, and the
						// quotient is 1.
						double scaledLeftReal = leftReal * BetaHelper.PowerOfTen(scale);
						double scaledLeftImaginary = leftImaginary * BetaHelper.PowerOfTen(scale);
						double scaledRightReal = rightReal * BetaHelper.PowerOfTen(scale);
						double scaledRightImaginary = rightImaginary * BetaHelper.PowerOfTen(scale);
						divisor = scaledRightReal * scaledRightReal + scaledRightImaginary * scaledRightImaginary;
						realNumerator = scaledLeftReal * scaledRightReal + scaledLeftImaginary * scaledRightImaginary;
						imaginaryNumerator = scaledLeftImaginary * scaledRightReal - scaledLeftReal * scaledRightImaginary;
						real = realNumerator / divisor;
						imaginary = imaginaryNumerator / divisor;
						// Returns directly, so the scaled quotient skips the final construction,
						// though it carries the same combined flags.
						return new global::BondFunctions.Complex(real, imaginary, left.Flags | right.Flags);
					}
					// Divisor finite and nonzero, but a quotient overflowed or is NaN, typically
					// because a numerator overflowed.
					if (double.IsInfinity(real) || double.IsNaN(real) || double.IsInfinity(imaginary) || double.IsNaN(imaginary))
					{
						if (realNumeratorExponent - divisorExponent > 320 || imaginaryNumeratorExponent - divisorExponent > 320)
						{
							return new global::BondFunctions.Complex(double.PositiveInfinity, double.PositiveInfinity, left.Flags | right.Flags);
						}
						// The divisor is shrunk by 10^-400 in two 10^-200 steps, because 10^-400
						// itself underflows. This matches the two scale/2 steps applied to the
						// numerators.
						if (realNumeratorExponent > 420 || imaginaryNumeratorExponent > 420)
						{
							scale = -400;
							divisor *= BetaHelper.PowerOfTen(-200);
							divisor *= BetaHelper.PowerOfTen(-200);
						}
						else if (realNumeratorExponent > 200 || imaginaryNumeratorExponent > 200)
						{
							// 10^-200 applied once here corresponds to two 10^-100 steps on the
							// numerators.
							scale = -200;
							divisor *= BetaHelper.PowerOfTen(-200);
						}
						// Example: left = (1e300, 0), right = (1e10, 0). The numerator 1e310
						// overflows, and with a numerator estimate near 310 the scale is −200. The
						// divisor 1e20 becomes 1e-180 and leftReal shrinks to 1e100, giving 1e110
						// / 1e-180 = 1e290.
						if (double.IsInfinity(realNumerator) || double.IsNaN(realNumerator))
						{
							if (leftRealExponent > 100)
							{
								leftReal *= BetaHelper.PowerOfTen(scale / 2);
								leftReal *= BetaHelper.PowerOfTen(scale / 2);
							}
							else
							{
								rightReal *= BetaHelper.PowerOfTen(scale / 2);
								rightReal *= BetaHelper.PowerOfTen(scale / 2);
							}
							if (leftImaginaryExponent > 100)
							{
								leftImaginary *= BetaHelper.PowerOfTen(scale / 2);
								leftImaginary *= BetaHelper.PowerOfTen(scale / 2);
							}
							else
							{
								rightImaginary *= BetaHelper.PowerOfTen(scale / 2);
								rightImaginary *= BetaHelper.PowerOfTen(scale / 2);
							}
							realNumerator = leftReal * rightReal + leftImaginary * rightImaginary;
							// The reset serves the same purpose as in the overflow branch: the
							// imaginary numerator is rebuilt from original values.
							leftReal = left.Real;
							leftImaginary = left.Imaginary;
							rightReal = right.Real;
							rightImaginary = right.Imaginary;
						}
						else
						{
							realNumerator *= BetaHelper.PowerOfTen(scale / 2);
							realNumerator *= BetaHelper.PowerOfTen(scale / 2);
						}
						if (double.IsInfinity(imaginaryNumerator) || double.IsNaN(imaginaryNumerator))
						{
							if (leftImaginaryExponent > 100)
							{
								leftImaginary *= BetaHelper.PowerOfTen(scale / 2);
								leftImaginary *= BetaHelper.PowerOfTen(scale / 2);
							}
							else
							{
								rightReal *= BetaHelper.PowerOfTen(scale / 2);
								rightReal *= BetaHelper.PowerOfTen(scale / 2);
							}
							if (leftRealExponent > 100)
							{
								leftReal *= BetaHelper.PowerOfTen(scale / 2);
								leftReal *= BetaHelper.PowerOfTen(scale / 2);
							}
							else
							{
								rightImaginary *= BetaHelper.PowerOfTen(scale / 2);
								rightImaginary *= BetaHelper.PowerOfTen(scale / 2);
							}
							imaginaryNumerator = leftImaginary * rightReal - leftReal * rightImaginary;
						}
						else
						{
							imaginaryNumerator *= BetaHelper.PowerOfTen(scale / 2);
							imaginaryNumerator *= BetaHelper.PowerOfTen(scale / 2);
						}
						// If the rescaled quotient still overflows, it stays ∞ and is returned as
						// such below.
						real = realNumerator / divisor;
						imaginary = imaginaryNumerator / divisor;
					}
				}
			}
			// Normal exit, also reached when the zero-component check entered the fallback but no
			// rescaling was needed.
			return new global::BondFunctions.Complex(real, imaginary, left.Flags | right.Flags);
		}

		/// <summary>
		/// Textbook product (ac − bd) + (bc + ad)i with combined flags. It has no overflow or
		/// underflow handling.
		/// </summary>
		[System.Runtime.CompilerServices.SpecialName]
		public static global::BondFunctions.Complex Multiply(global::BondFunctions.Complex left, global::BondFunctions.Complex right)
		{
			return new global::BondFunctions.Complex(left.Real * right.Real - left.Imaginary * right.Imaginary, left.Imaginary * right.Real + left.Real * right.Imaginary, left.Flags | right.Flags);
		}

		/// <summary>
		/// Component-wise sum. Like the other operators here, it ORs both operands' Flags into the
		/// result.
		/// </summary>
		[System.Runtime.CompilerServices.SpecialName]
		public static global::BondFunctions.Complex Add(global::BondFunctions.Complex left, global::BondFunctions.Complex right)
		{
			return new global::BondFunctions.Complex(left.Real + right.Real, left.Imaginary + right.Imaginary, left.Flags | right.Flags);
		}

		/// <summary>
		/// Component-wise difference left − right; operand order matters.
		/// </summary>
		[System.Runtime.CompilerServices.SpecialName]
		public static global::BondFunctions.Complex Subtract(global::BondFunctions.Complex left, global::BondFunctions.Complex right)
		{
			return new global::BondFunctions.Complex(left.Real - right.Real, left.Imaginary - right.Imaginary, left.Flags | right.Flags);
		}
	}

	/// <summary>
	/// Number-result node that reduces its one complex operand to GetMagnitude. Every entry point
	/// funnels into ComputeValue.
	/// </summary>
	internal class ComplexRealFunction : global::BondFunctions.ComplexOperation
	{
		internal ComplexRealFunction(global::FormulaCompiler compiler, global::BondFunctions.CalcKind.NodeKind kind, global::BondFunctions.Argument[] arguments, global::BondFunctions.Argument owner)
			: base(compiler, kind, global::BondFunctions.FunctionFlags.NumberResult | global::BondFunctions.FunctionFlags.ComplexArgument, arguments, owner)
		{
		}

		/// <summary>
		/// The result must be a CellValue2, or the cast throws InvalidCastException. The value
		/// comes from EvaluateScalar, which loads Operands[0].
		/// </summary>
		internal override void ApplyToResult(ref global::FormulaCompiler.CalcContext context, global::BondFunctions.IOperand result)
		{
			((global::BondFunctions.CellValue2)result).SetDouble(EvaluateScalar(ref context));
		}

		/// <summary>
		/// Array form: the operand comes from the context's operand list at index, not from
		/// Operands[0].
		/// </summary>
		internal override void ApplyToElement(ref global::FormulaCompiler.CalcContext context, int index, global::BondFunctions.CellValue2 result)
		{
			global::BondFunctions.Complex value = default(global::BondFunctions.Complex);
			value.Load(ref context, context.GetOperands()[index]);
			result.SetDouble(ComputeValue(ref context, value));
		}

		/// <summary>
		/// Writes the number straight to the sink, so no scratch operand is needed, unlike the
		/// TextResult nodes.
		/// </summary>
		internal override void ApplyToSink(ref global::FormulaCompiler.CalcContext context, ref global::Worksheet.IValueSource sink)
		{
			global::BondFunctions.Complex value = default(global::BondFunctions.Complex);
			value.Load(ref context, Operands[0]);
			sink.WriteNumber(ref context, ComputeValue(ref context, value));
		}

		internal override double EvaluateScalar(ref global::FormulaCompiler.CalcContext context)
		{
			global::BondFunctions.Complex value = default(global::BondFunctions.Complex);
			value.Load(ref context, Operands[0]);
			return ComputeValue(ref context, value);
		}

		/// <summary>
		/// CheckNumber filters the magnitude through the context before it reaches any caller.
		/// </summary>
		private double ComputeValue(ref global::FormulaCompiler.CalcContext context, global::BondFunctions.Complex value)
		{
			return context.CheckNumber(value.GetMagnitude());
		}
	}

	/// <summary>
	/// Same layout as the node above, but the number returned is the operand's imaginary component.
	/// </summary>
	internal class ComplexImaginaryFunction : global::BondFunctions.ComplexOperation
	{
		internal ComplexImaginaryFunction(global::FormulaCompiler compiler, global::BondFunctions.CalcKind.NodeKind kind, global::BondFunctions.Argument[] arguments, global::BondFunctions.Argument owner)
			: base(compiler, kind, global::BondFunctions.FunctionFlags.NumberResult | global::BondFunctions.FunctionFlags.ComplexArgument, arguments, owner)
		{
		}

		internal override void ApplyToResult(ref global::FormulaCompiler.CalcContext context, global::BondFunctions.IOperand result)
		{
			((global::BondFunctions.CellValue2)result).SetDouble(EvaluateScalar(ref context));
		}

		internal override void ApplyToElement(ref global::FormulaCompiler.CalcContext context, int index, global::BondFunctions.CellValue2 result)
		{
			global::BondFunctions.Complex value = default(global::BondFunctions.Complex);
			value.Load(ref context, context.GetOperands()[index]);
			result.SetDouble(ComputeValue(ref context, value));
		}

		internal override void ApplyToSink(ref global::FormulaCompiler.CalcContext context, ref global::Worksheet.IValueSource sink)
		{
			global::BondFunctions.Complex value = default(global::BondFunctions.Complex);
			value.Load(ref context, Operands[0]);
			sink.WriteNumber(ref context, ComputeValue(ref context, value));
		}

		internal override double EvaluateScalar(ref global::FormulaCompiler.CalcContext context)
		{
			global::BondFunctions.Complex value = default(global::BondFunctions.Complex);
			value.Load(ref context, Operands[0]);
			return ComputeValue(ref context, value);
		}

		private double ComputeValue(ref global::FormulaCompiler.CalcContext context, global::BondFunctions.Complex value)
		{
			// No range check of its own here; CheckNumber alone vets the component.
			return context.CheckNumber(value.GetImaginary());
		}
	}

	/// <summary>
	/// Number-result node returning GetArgument of its operand through CheckNumber.
	/// </summary>
	internal class ComplexReciprocalFunction : global::BondFunctions.ComplexOperation
	{
		internal ComplexReciprocalFunction(global::FormulaCompiler compiler, global::BondFunctions.CalcKind.NodeKind kind, global::BondFunctions.Argument[] arguments, global::BondFunctions.Argument owner)
			: base(compiler, kind, global::BondFunctions.FunctionFlags.NumberResult | global::BondFunctions.FunctionFlags.ComplexArgument, arguments, owner)
		{
		}

		internal override void ApplyToResult(ref global::FormulaCompiler.CalcContext context, global::BondFunctions.IOperand result)
		{
			((global::BondFunctions.CellValue2)result).SetDouble(EvaluateScalar(ref context));
		}

		internal override void ApplyToElement(ref global::FormulaCompiler.CalcContext context, int index, global::BondFunctions.CellValue2 result)
		{
			global::BondFunctions.Complex value = default(global::BondFunctions.Complex);
			value.Load(ref context, context.GetOperands()[index]);
			result.SetDouble(ComputeValue(ref context, value));
		}

		internal override void ApplyToSink(ref global::FormulaCompiler.CalcContext context, ref global::Worksheet.IValueSource sink)
		{
			global::BondFunctions.Complex value = default(global::BondFunctions.Complex);
			value.Load(ref context, Operands[0]);
			sink.WriteNumber(ref context, ComputeValue(ref context, value));
		}

		internal override double EvaluateScalar(ref global::FormulaCompiler.CalcContext context)
		{
			global::BondFunctions.Complex value = default(global::BondFunctions.Complex);
			value.Load(ref context, Operands[0]);
			return ComputeValue(ref context, value);
		}

		private double ComputeValue(ref global::FormulaCompiler.CalcContext context, global::BondFunctions.Complex value)
		{
			// A zero operand records #DIV/0! on the context but does not return early, so
			// GetArgument still runs and its checked value is returned.
			if (value.GetReal() == 0.0 && value.GetImaginary() == 0.0)
			{
				context.SetError(SpreadsheetGear.ValueError.Div0);
			}
			return context.CheckNumber(value.GetArgument());
		}
	}

	/// <summary>
	/// TextResult node that squares its operand and stores the complex result into a TagTable.
	/// </summary>
	internal class ComplexSquareFunction : global::BondFunctions.ComplexOperation
	{
		internal ComplexSquareFunction(global::FormulaCompiler compiler, global::BondFunctions.CalcKind.NodeKind kind, global::BondFunctions.Argument[] arguments, global::BondFunctions.Argument owner)
			: base(compiler, kind, global::BondFunctions.FunctionFlags.TextResult | global::BondFunctions.FunctionFlags.ComplexArgument, arguments, owner)
		{
		}

		/// <summary>
		/// Clears the result before ComputeValue writes into its Format, so no earlier content
		/// survives.
		/// </summary>
		internal override void ApplyToResult(ref global::FormulaCompiler.CalcContext context, global::BondFunctions.IOperand result)
		{
			global::BondFunctions.Complex value = default(global::BondFunctions.Complex);
			value.Load(ref context, Operands[0]);
			result.Clear();
			ComputeValue(ref context, value, ref result.Format);
		}

		internal override void ApplyToElement(ref global::FormulaCompiler.CalcContext context, int index, global::BondFunctions.CellValue2 result)
		{
			global::BondFunctions.Complex value = default(global::BondFunctions.Complex);
			value.Load(ref context, context.GetOperands()[index]);
			result.Clear();
			ComputeValue(ref context, value, ref result.Format);
		}

		/// <summary>
		/// Scratch pattern: push a scratch operand, clear it, compute into its Format, write to the
		/// sink, then pop. The pop must follow WriteValue, because the operand belongs to the
		/// stack.
		/// </summary>
		internal override void ApplyToSink(ref global::FormulaCompiler.CalcContext context, ref global::Worksheet.IValueSource sink)
		{
			global::BondFunctions.Complex value = default(global::BondFunctions.Complex);
			value.Load(ref context, Operands[0]);
			context.PushScratch();
			global::BondFunctions.IOperand operand = context.TopOperand();
			operand.Clear();
			ComputeValue(ref context, value, ref operand.Format);
			context.WriteValue(ref sink, ref operand.Format);
			context.PopScratch();
		}

		/// <summary>
		/// Reference form: stores directly into the caller's TagTable without a scratch operand.
		/// </summary>
		internal override void ApplyToRef(ref global::FormulaCompiler.CalcContext context, ref TagTable result)
		{
			global::BondFunctions.Complex value = default(global::BondFunctions.Complex);
			value.Load(ref context, Operands[0]);
			ComputeValue(ref context, value, ref result);
		}

		/// <summary>
		/// value is a struct copy, so ApplySquare changes only this local before Store writes it
		/// out.
		/// </summary>
		private void ComputeValue(ref global::FormulaCompiler.CalcContext context, global::BondFunctions.Complex value, ref TagTable result)
		{
			value.ApplySquare(value);
			value.Store(ref context, ref result);
		}
	}

	/// <summary>
	/// TextResult node for the complex exponential, with a bound on the real part.
	/// </summary>
	internal class ComplexExpFunction : global::BondFunctions.ComplexOperation
	{
		internal ComplexExpFunction(global::FormulaCompiler compiler, global::BondFunctions.CalcKind.NodeKind kind, global::BondFunctions.Argument[] arguments, global::BondFunctions.Argument owner)
			: base(compiler, kind, global::BondFunctions.FunctionFlags.TextResult | global::BondFunctions.FunctionFlags.ComplexArgument, arguments, owner)
		{
		}

		internal override void ApplyToResult(ref global::FormulaCompiler.CalcContext context, global::BondFunctions.IOperand result)
		{
			global::BondFunctions.Complex value = default(global::BondFunctions.Complex);
			value.Load(ref context, Operands[0]);
			result.Clear();
			ComputeValue(ref context, value, ref result.Format);
		}

		internal override void ApplyToElement(ref global::FormulaCompiler.CalcContext context, int index, global::BondFunctions.CellValue2 result)
		{
			global::BondFunctions.Complex value = default(global::BondFunctions.Complex);
			value.Load(ref context, context.GetOperands()[index]);
			result.Clear();
			ComputeValue(ref context, value, ref result.Format);
		}

		internal override void ApplyToSink(ref global::FormulaCompiler.CalcContext context, ref global::Worksheet.IValueSource sink)
		{
			global::BondFunctions.Complex value = default(global::BondFunctions.Complex);
			value.Load(ref context, Operands[0]);
			context.PushScratch();
			global::BondFunctions.IOperand operand = context.TopOperand();
			operand.Clear();
			ComputeValue(ref context, value, ref operand.Format);
			context.WriteValue(ref sink, ref operand.Format);
			context.PopScratch();
		}

		internal override void ApplyToRef(ref global::FormulaCompiler.CalcContext context, ref TagTable result)
		{
			global::BondFunctions.Complex value = default(global::BondFunctions.Complex);
			value.Load(ref context, Operands[0]);
			ComputeValue(ref context, value, ref result);
		}

		private void ComputeValue(ref global::FormulaCompiler.CalcContext context, global::BondFunctions.Complex value, ref TagTable result)
		{
			// A real part whose magnitude is 1.34217728E+08 or more sets #NUM!, and nothing is
			// stored into result.
			if (Math.Abs(value.GetReal()) < 1.34217728E+08)
			{
				value.ApplyExp(value);
				value.Store(ref context, ref result);
			}
			else
			{
				context.SetError(SpreadsheetGear.ValueError.Num);
			}
		}
	}

	/// <summary>
	/// Two-operand node dividing Operands[0] by Operands[1] through Complex.Divide.
	/// </summary>
	internal class ComplexDivideFunction : global::BondFunctions.ComplexOperation
	{
		internal ComplexDivideFunction(global::FormulaCompiler compiler, global::BondFunctions.CalcKind.NodeKind kind, global::BondFunctions.Argument[] arguments, global::BondFunctions.Argument owner)
			: base(compiler, kind, global::BondFunctions.FunctionFlags.TextResult | global::BondFunctions.FunctionFlags.ComplexArgument, arguments, owner)
		{
		}

		internal override void ApplyToResult(ref global::FormulaCompiler.CalcContext context, global::BondFunctions.IOperand result)
		{
			global::BondFunctions.Complex value = default(global::BondFunctions.Complex);
			value.Load(ref context, Operands[0]);
			global::BondFunctions.Complex divisor = default(global::BondFunctions.Complex);
			divisor.Load(ref context, Operands[1]);
			result.Clear();
			ComputeValue(ref context, value, divisor, ref result.Format);
		}

		internal override void ApplyToElement(ref global::FormulaCompiler.CalcContext context, int index, global::BondFunctions.CellValue2 result)
		{
			global::BondFunctions.Complex value = default(global::BondFunctions.Complex);
			value.Load(ref context, context.GetOperands()[index]);
			global::BondFunctions.Complex divisor = default(global::BondFunctions.Complex);
			// In array form the divisor sits in the slot right after the dividend, at index + 1.
			divisor.Load(ref context, context.GetOperands()[index + 1]);
			result.Clear();
			ComputeValue(ref context, value, divisor, ref result.Format);
		}

		internal override void ApplyToSink(ref global::FormulaCompiler.CalcContext context, ref global::Worksheet.IValueSource sink)
		{
			global::BondFunctions.Complex value = default(global::BondFunctions.Complex);
			value.Load(ref context, Operands[0]);
			global::BondFunctions.Complex divisor = default(global::BondFunctions.Complex);
			divisor.Load(ref context, Operands[1]);
			context.PushScratch();
			global::BondFunctions.IOperand operand = context.TopOperand();
			// Unlike the one-operand nodes, the scratch operand is not cleared before ComputeValue
			// writes into it.
			ComputeValue(ref context, value, divisor, ref operand.Format);
			context.WriteValue(ref sink, ref operand.Format);
			context.PopScratch();
		}

		internal override void ApplyToRef(ref global::FormulaCompiler.CalcContext context, ref TagTable result)
		{
			global::BondFunctions.Complex value = default(global::BondFunctions.Complex);
			value.Load(ref context, Operands[0]);
			global::BondFunctions.Complex divisor = default(global::BondFunctions.Complex);
			divisor.Load(ref context, Operands[1]);
			ComputeValue(ref context, value, divisor, ref result);
		}

		/// <summary>
		/// A zero divisor comes back from Divide as (+∞, +∞) and is handed to Store as it is, so no
		/// error is set here.
		/// </summary>
		private void ComputeValue(ref global::FormulaCompiler.CalcContext context, global::BondFunctions.Complex value, global::BondFunctions.Complex divisor, ref TagTable result)
		{
			value = global::BondFunctions.Complex.Divide(value, divisor);
			value.Store(ref context, ref result);
		}
	}

	/// <summary>
	/// TextResult node for the complex square root. Note that here the bound is checked on the
	/// imaginary part.
	/// </summary>
	internal class ComplexSqrtFunction : global::BondFunctions.ComplexOperation
	{
		internal ComplexSqrtFunction(global::FormulaCompiler compiler, global::BondFunctions.CalcKind.NodeKind kind, global::BondFunctions.Argument[] arguments, global::BondFunctions.Argument owner)
			: base(compiler, kind, global::BondFunctions.FunctionFlags.TextResult | global::BondFunctions.FunctionFlags.ComplexArgument, arguments, owner)
		{
		}

		internal override void ApplyToResult(ref global::FormulaCompiler.CalcContext context, global::BondFunctions.IOperand result)
		{
			global::BondFunctions.Complex value = default(global::BondFunctions.Complex);
			value.Load(ref context, Operands[0]);
			result.Clear();
			ComputeValue(ref context, value, ref result.Format);
		}

		internal override void ApplyToElement(ref global::FormulaCompiler.CalcContext context, int index, global::BondFunctions.CellValue2 result)
		{
			global::BondFunctions.Complex value = default(global::BondFunctions.Complex);
			value.Load(ref context, context.GetOperands()[index]);
			result.Clear();
			ComputeValue(ref context, value, ref result.Format);
		}

		internal override void ApplyToSink(ref global::FormulaCompiler.CalcContext context, ref global::Worksheet.IValueSource sink)
		{
			global::BondFunctions.Complex value = default(global::BondFunctions.Complex);
			value.Load(ref context, Operands[0]);
			context.PushScratch();
			global::BondFunctions.IOperand operand = context.TopOperand();
			operand.Clear();
			ComputeValue(ref context, value, ref operand.Format);
			context.WriteValue(ref sink, ref operand.Format);
			context.PopScratch();
		}

		internal override void ApplyToRef(ref global::FormulaCompiler.CalcContext context, ref TagTable result)
		{
			global::BondFunctions.Complex value = default(global::BondFunctions.Complex);
			value.Load(ref context, Operands[0]);
			ComputeValue(ref context, value, ref result);
		}

		private void ComputeValue(ref global::FormulaCompiler.CalcContext context, global::BondFunctions.Complex value, ref TagTable result)
		{
			// An imaginary part of magnitude 1.34217728E+08 or more sets #NUM! and skips Store.
			if (Math.Abs(value.GetImaginary()) < 1.34217728E+08)
			{
				value.ApplySqrt(value);
				value.Store(ref context, ref result);
			}
			else
			{
				context.SetError(SpreadsheetGear.ValueError.Num);
			}
		}
	}

	/// <summary>
	/// TextResult node storing the negation of its operand, computed by ApplyNegate on a local
	/// copy.
	/// </summary>
	internal class ComplexNegateFunction : global::BondFunctions.ComplexOperation
	{
		internal ComplexNegateFunction(global::FormulaCompiler compiler, global::BondFunctions.CalcKind.NodeKind kind, global::BondFunctions.Argument[] arguments, global::BondFunctions.Argument owner)
			: base(compiler, kind, global::BondFunctions.FunctionFlags.TextResult | global::BondFunctions.FunctionFlags.ComplexArgument, arguments, owner)
		{
		}

		internal override void ApplyToResult(ref global::FormulaCompiler.CalcContext context, global::BondFunctions.IOperand result)
		{
			global::BondFunctions.Complex value = default(global::BondFunctions.Complex);
			value.Load(ref context, Operands[0]);
			result.Clear();
			ComputeValue(ref context, value, ref result.Format);
		}

		internal override void ApplyToElement(ref global::FormulaCompiler.CalcContext context, int index, global::BondFunctions.CellValue2 result)
		{
			global::BondFunctions.Complex value = default(global::BondFunctions.Complex);
			value.Load(ref context, context.GetOperands()[index]);
			result.Clear();
			ComputeValue(ref context, value, ref result.Format);
		}

		internal override void ApplyToSink(ref global::FormulaCompiler.CalcContext context, ref global::Worksheet.IValueSource sink)
		{
			global::BondFunctions.Complex value = default(global::BondFunctions.Complex);
			value.Load(ref context, Operands[0]);
			context.PushScratch();
			global::BondFunctions.IOperand operand = context.TopOperand();
			operand.Clear();
			ComputeValue(ref context, value, ref operand.Format);
			context.WriteValue(ref sink, ref operand.Format);
			context.PopScratch();
		}

		internal override void ApplyToRef(ref global::FormulaCompiler.CalcContext context, ref TagTable result)
		{
			global::BondFunctions.Complex value = default(global::BondFunctions.Complex);
			value.Load(ref context, Operands[0]);
			ComputeValue(ref context, value, ref result);
		}

		private void ComputeValue(ref global::FormulaCompiler.CalcContext context, global::BondFunctions.Complex value, ref TagTable result)
		{
			value.ApplyNegate(value);
			value.Store(ref context, ref result);
		}
	}

	/// <summary>
	/// TextResult node storing the conjugate computed by ApplyConjugate.
	/// </summary>
	internal class ComplexConjugateFunction : global::BondFunctions.ComplexOperation
	{
		internal ComplexConjugateFunction(global::FormulaCompiler compiler, global::BondFunctions.CalcKind.NodeKind kind, global::BondFunctions.Argument[] arguments, global::BondFunctions.Argument owner)
			: base(compiler, kind, global::BondFunctions.FunctionFlags.TextResult | global::BondFunctions.FunctionFlags.ComplexArgument, arguments, owner)
		{
		}

		internal override void ApplyToResult(ref global::FormulaCompiler.CalcContext context, global::BondFunctions.IOperand result)
		{
			global::BondFunctions.Complex value = default(global::BondFunctions.Complex);
			value.Load(ref context, Operands[0]);
			result.Clear();
			ComputeValue(ref context, value, ref result.Format);
		}

		internal override void ApplyToElement(ref global::FormulaCompiler.CalcContext context, int index, global::BondFunctions.CellValue2 result)
		{
			global::BondFunctions.Complex value = default(global::BondFunctions.Complex);
			value.Load(ref context, context.GetOperands()[index]);
			result.Clear();
			ComputeValue(ref context, value, ref result.Format);
		}

		internal override void ApplyToSink(ref global::FormulaCompiler.CalcContext context, ref global::Worksheet.IValueSource sink)
		{
			global::BondFunctions.Complex value = default(global::BondFunctions.Complex);
			value.Load(ref context, Operands[0]);
			context.PushScratch();
			global::BondFunctions.IOperand operand = context.TopOperand();
			operand.Clear();
			ComputeValue(ref context, value, ref operand.Format);
			context.WriteValue(ref sink, ref operand.Format);
			context.PopScratch();
		}

		internal override void ApplyToRef(ref global::FormulaCompiler.CalcContext context, ref TagTable result)
		{
			global::BondFunctions.Complex value = default(global::BondFunctions.Complex);
			value.Load(ref context, Operands[0]);
			ComputeValue(ref context, value, ref result);
		}

		private void ComputeValue(ref global::FormulaCompiler.CalcContext context, global::BondFunctions.Complex value, ref TagTable result)
		{
			value.ApplyConjugate(value);
			value.Store(ref context, ref result);
		}
	}

	/// <summary>
	/// TextResult node storing ApplyHalf of its operand. Its sink path, like Divide's, skips
	/// clearing the scratch operand.
	/// </summary>
	internal class ComplexHalfFunction : global::BondFunctions.ComplexOperation
	{
		internal ComplexHalfFunction(global::FormulaCompiler compiler, global::BondFunctions.CalcKind.NodeKind kind, global::BondFunctions.Argument[] arguments, global::BondFunctions.Argument owner)
			: base(compiler, kind, global::BondFunctions.FunctionFlags.TextResult | global::BondFunctions.FunctionFlags.ComplexArgument, arguments, owner)
		{
		}

		internal override void ApplyToResult(ref global::FormulaCompiler.CalcContext context, global::BondFunctions.IOperand result)
		{
			global::BondFunctions.Complex value = default(global::BondFunctions.Complex);
			value.Load(ref context, Operands[0]);
			result.Clear();
			ComputeValue(ref context, value, ref result.Format);
		}

		internal override void ApplyToElement(ref global::FormulaCompiler.CalcContext context, int index, global::BondFunctions.CellValue2 result)
		{
			global::BondFunctions.Complex value = default(global::BondFunctions.Complex);
			value.Load(ref context, context.GetOperands()[index]);
			result.Clear();
			ComputeValue(ref context, value, ref result.Format);
		}

		internal override void ApplyToSink(ref global::FormulaCompiler.CalcContext context, ref global::Worksheet.IValueSource sink)
		{
			global::BondFunctions.Complex value = default(global::BondFunctions.Complex);
			value.Load(ref context, Operands[0]);
			context.PushScratch();
			global::BondFunctions.IOperand operand = context.TopOperand();
			ComputeValue(ref context, value, ref operand.Format);
			context.WriteValue(ref sink, ref operand.Format);
			context.PopScratch();
		}

		internal override void ApplyToRef(ref global::FormulaCompiler.CalcContext context, ref TagTable result)
		{
			global::BondFunctions.Complex value = default(global::BondFunctions.Complex);
			value.Load(ref context, Operands[0]);
			ComputeValue(ref context, value, ref result);
		}

		private void ComputeValue(ref global::FormulaCompiler.CalcContext context, global::BondFunctions.Complex value, ref TagTable result)
		{
			value.ApplyHalf(value);
			value.Store(ref context, ref result);
		}
	}

	/// <summary>
	/// TextResult node raising a complex operand to a real exponent read as a double.
	/// </summary>
	internal class ComplexPowerFunction : global::BondFunctions.ComplexOperation
	{
		internal ComplexPowerFunction(global::FormulaCompiler compiler, global::BondFunctions.CalcKind.NodeKind kind, global::BondFunctions.Argument[] arguments, global::BondFunctions.Argument owner)
			: base(compiler, kind, global::BondFunctions.FunctionFlags.TextResult | global::BondFunctions.FunctionFlags.ComplexArgument, arguments, owner)
		{
		}

		internal override void ApplyToResult(ref global::FormulaCompiler.CalcContext context, global::BondFunctions.IOperand result)
		{
			global::BondFunctions.Complex value = default(global::BondFunctions.Complex);
			value.Load(ref context, Operands[0]);
			// The exponent is read as a plain number with ReadNumber, not loaded as a complex
			// value.
			double exponent = ReadNumber(ref context, Operands[1]);
			result.Clear();
			ComputeValue(ref context, value, exponent, ref result.Format);
		}

		internal override void ApplyToElement(ref global::FormulaCompiler.CalcContext context, int index, global::BondFunctions.CellValue2 result)
		{
			global::BondFunctions.Complex value = default(global::BondFunctions.Complex);
			value.Load(ref context, context.GetOperands()[index]);
			// The array form uses ReadNumberAt on the slot after the base, at index + 1.
			double exponent = ReadNumberAt(ref context, context.GetOperands()[index + 1]);
			result.Clear();
			ComputeValue(ref context, value, exponent, ref result.Format);
		}

		internal override void ApplyToSink(ref global::FormulaCompiler.CalcContext context, ref global::Worksheet.IValueSource sink)
		{
			global::BondFunctions.Complex value = default(global::BondFunctions.Complex);
			value.Load(ref context, Operands[0]);
			double exponent = ReadNumber(ref context, Operands[1]);
			context.PushScratch();
			global::BondFunctions.IOperand operand = context.TopOperand();
			ComputeValue(ref context, value, exponent, ref operand.Format);
			context.WriteValue(ref sink, ref operand.Format);
			context.PopScratch();
		}

		internal override void ApplyToRef(ref global::FormulaCompiler.CalcContext context, ref TagTable result)
		{
			global::BondFunctions.Complex value = default(global::BondFunctions.Complex);
			value.Load(ref context, Operands[0]);
			double exponent = ReadNumber(ref context, Operands[1]);
			ComputeValue(ref context, value, exponent, ref result);
		}

		/// <summary>
		/// ApplyPower receives the loaded value and the double exponent; the outcome goes through
		/// Store like the other TextResult nodes.
		/// </summary>
		private void ComputeValue(ref global::FormulaCompiler.CalcContext context, global::BondFunctions.Complex value, double exponent, ref TagTable result)
		{
			value.ApplyPower(value, exponent);
			value.Store(ref context, ref result);
		}
	}

	internal partial class ComplexSumFunction : global::BondFunctions.ArrayOperation
	{
		/// <summary>
		/// Array operation summing complex values. Every path delegates to a Sum overload, either
		/// into a TagTable or into a CellValue2 at a given operand position.
		/// </summary>
		internal ComplexSumFunction(global::FormulaCompiler compiler, global::BondFunctions.CalcKind.NodeKind kind, global::BondFunctions.Argument[] arguments, global::BondFunctions.Argument owner)
			: base(compiler, kind, global::BondFunctions.FunctionFlags.TextResult | global::BondFunctions.FunctionFlags.ComplexArgument, arguments, owner)
		{
		}

		/// <summary>
		/// The plain result path calls Sum with false; the flagged variant below differs only by
		/// passing true.
		/// </summary>
		internal override void ApplyToResult(ref global::FormulaCompiler.CalcContext context, global::BondFunctions.IOperand result)
		{
			result.Clear();
			Sum(ref context, ref result.Format, false);
		}

		internal override void ApplyToResultFlagged(ref global::FormulaCompiler.CalcContext context, global::BondFunctions.IOperand result)
		{
			result.Clear();
			Sum(ref context, ref result.Format, true);
		}

		/// <summary>
		/// Same push, compute, write, pop pairing as the other TextResult sink paths.
		/// </summary>
		internal override void ApplyToSink(ref global::FormulaCompiler.CalcContext context, ref global::Worksheet.IValueSource sink)
		{
			context.PushScratch();
			global::BondFunctions.IOperand operand = context.TopOperand();
			operand.Clear();
			Sum(ref context, ref operand.Format, false);
			context.WriteValue(ref sink, ref operand.Format);
			context.PopScratch();
		}

		/// <summary>
		/// Pushes one scratch operand per child, sums them, then pops exactly the operands added
		/// since entry.
		/// </summary>
		internal override void ApplyToRef(ref global::FormulaCompiler.CalcContext context, ref TagTable result)
		{
			// The operand count on entry, used later as the base position for Sum and for the pop
			// count.
			int depth = context.GetOperandCount();
			for (int i = 0; i < GetChildCount(); i++)
			{
				// Each child gets its own freshly pushed slot, so the summed values sit
				// contiguously above depth.
				context.PushScratch();
				global::BondFunctions.IOperand operand = context.TopOperand();
				// Number-returning children push their value directly; the rest are prepared
				// through PrepareChild.
				if (Operands[i].ReturnsNumber())
				{
					Operands[i].PushOperand(ref context, operand);
				}
				else
				{
					Operands[i].PrepareChild(ref context, operand);
				}
			}
			// The sum goes to the context's shared scratch operand, which is cleared first so no
			// earlier value leaks in.
			global::BondFunctions.IOperand scratch = context.Scratch;
			scratch.Clear();
			// depth + 1 is passed as the starting position of the operands pushed in the loop
			// above.
			Sum(ref context, depth + 1, (global::BondFunctions.CellValue2)scratch, false);
			// The tag is copied into result before the pops, while the scratch still holds the
			// sum.
			result.Assign(scratch.GetTag());
			// Restores the stack to its size on entry. With depth 3 and two children the count is
			// 5, so 2 operands are popped.
			context.PopOperands(context.GetOperandCount() - depth);
		}

		internal override void ApplyToStack(ref global::FormulaCompiler.CalcContext context)
		{
			// Only when CollectOperands(…, true) returns true is the sum computed; otherwise the
			// stack is left as CollectOperands set it.
			if (CollectOperands(ref context, true))
			{
				global::BondFunctions.IOperand scratch = context.Scratch;
				scratch.Clear();
				// The sum is built in scratch and then copied into the top operand, so the stack's
				// top slot ends up holding the result.
				Sum(ref context, context.GetOperandCount(), (global::BondFunctions.CellValue2)scratch, false);
				((global::BondFunctions.CellValue2)context.TopOperand()).CopyFrom(ref scratch.Format);
			}
		}

		/// <summary>
		/// Array form: Sum starts at the element's operand index and writes into the cleared result
		/// cell.
		/// </summary>
		internal override void ApplyToElement(ref global::FormulaCompiler.CalcContext context, int index, global::BondFunctions.CellValue2 result)
		{
			result.Clear();
			Sum(ref context, index, result, false);
		}
	}
}
