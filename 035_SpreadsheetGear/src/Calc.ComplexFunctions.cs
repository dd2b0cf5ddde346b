/*
 * Performs complex division, multiplication, addition and subtraction on the Calc.Complex struct,
 * and defines spreadsheet function nodes that apply one Complex operation to their operands and
 * return a number or formatted text. Most nodes read a Complex either from Arguments through
 * EvaluateReference or from args.Operands() at an index through EvaluateOperand, pass it to a
 * private Compute or Write helper, and hand the result to a sink, a worksheet cell or a SparseMap.
 * Text results bound for a cell are built in a scratch slot taken with PushSlot and PeekSlot,
 * stored with StoreText, and released with PopSlot, in that order. Divide carries most of the
 * numeric care: it tries the textbook quotient first and falls back to power-of-ten rescaling when
 * an intermediate overflows or underflows. Every arithmetic result ORs the operands' Flags
 * together.
 */
using System;

internal partial class Calc
{
    internal partial struct Complex
    {
        /// <summary>
        /// Returns dividend/divisor as ((ac+bd) + (bc-ad)i)/(c²+d²), where a+bi is the dividend and
        /// c+di the divisor. For example (1+2i)/(3+4i) gives denominator 25, numerators 11 and 2,
        /// and so 0.44+0.08i. A zero divisor or any non-finite part gives (+∞, +∞). When the direct
        /// quotient is non-finite or has a zero part, the method estimates decimal exponents and
        /// retries with scaled operands, so that values near the double limits still divide
        /// correctly.
        /// </summary>
        public static Complex Divide(Complex dividend, Complex divisor)
        {
            // ORing keeps any flag that is set on either operand in every result returned below,
            // including the infinite ones.
            int flags = dividend.Flags | divisor.Flags;
            if (divisor.Real == 0d && divisor.Imaginary == 0d
                || IsNotFinite(dividend.GetReal()) || IsNotFinite(dividend.GetImaginary())
                || IsNotFinite(divisor.GetReal()) || IsNotFinite(divisor.GetImaginary()))
            {
                // The (+∞, +∞) result acts as the failure value here and in every out-of-range
                // branch further down.
                return new Complex(double.PositiveInfinity, double.PositiveInfinity, flags);
            }

            double denominator = divisor.Real * divisor.Real + divisor.Imaginary * divisor.Imaginary;
            double realNumerator = dividend.Real * divisor.Real + dividend.Imaginary * divisor.Imaginary;
            double real = realNumerator / denominator;
            double imaginaryNumerator = dividend.Imaginary * divisor.Real - dividend.Real * divisor.Imaginary;
            double imaginary = imaginaryNumerator / denominator;

            // Fast path: both parts are finite and non-zero. A zero part may be exact, as in
            // (2+0i)/(1+0i), or may have underflowed, so it still goes through the checks below.
            // The exact case reaches the final return unchanged as (2, 0).
            if (!(IsNotFinite(real) || IsNotFinite(imaginary) || real == 0d || imaginary == 0d))
            {
                return new Complex(real, imaginary, flags);
            }

            // The four estimates are used only to pick scale factors. A zero component maps to
            // -325, which keeps it out of every "greater than" test.
            int dividendRealExponent = DecimalExponent(ref dividend.Real);
            int divisorRealExponent = DecimalExponent(ref divisor.Real);
            int dividendImaginaryExponent = DecimalExponent(ref dividend.Imaginary);
            int divisorImaginaryExponent = DecimalExponent(ref divisor.Imaginary);
            // Estimated exponents of c²+d² and of the two numerators ac+bd and bc-ad. Each is the
            // larger of the exponents of its terms, since the bigger term dominates a sum.
            int denominatorExponent = Math.Max(2 * divisorRealExponent, 2 * divisorImaginaryExponent);
            int realExponent = Math.Max(dividendRealExponent + divisorRealExponent, dividendImaginaryExponent + divisorImaginaryExponent);
            int imaginaryExponent = Math.Max(dividendImaginaryExponent + divisorRealExponent, dividendRealExponent + divisorImaginaryExponent);
            // A quotient whose estimated exponent is above 320 lies past the roughly 10^308 limit
            // of a double, so no rescaling can produce a finite result.
            bool outOfRange = realExponent - denominatorExponent > 320 || imaginaryExponent - denominatorExponent > 320;
            int scale = 0;

            // c²+d² overflowed. The denominator is recomputed from parts scaled down by 10^-200 or
            // 10^-100, which shrinks the squares by 10^-400 or 10^-200. The numerators are then
            // scaled by the same 10^scale, so the ratio is unchanged.
            if (IsNotFinite(denominator))
            {
                if (outOfRange)
                {
                    return new Complex(double.PositiveInfinity, double.PositiveInfinity, flags);
                }
                // Example: a divisor of 1e250 has an exponent near 250, so denominatorExponent is
                // near 500 and the scale is -400. The denominator becomes (1e250·1e-200)² = 1e100.
                // A dividend of 1e260 gives a numerator rebuilt as 1e-140·1e250 = 1e110, and the
                // quotient is 1e10.
                if (denominatorExponent > 420)
                {
                    scale = -400;
                    denominator = ScaledSumOfSquares(divisor, -200);
                }
                else if (denominatorExponent > 200)
                {
                    scale = -200;
                    denominator = ScaledSumOfSquares(divisor, -100);
                }
                RescaleNumerators(dividend, divisor, dividendRealExponent, dividendImaginaryExponent, scale, ref realNumerator, ref imaginaryNumerator);
                return new Complex(realNumerator / denominator, imaginaryNumerator / denominator, flags);
            }

            // The denominator underflowed to zero, or both numerators vanished, although the parts
            // were finite and the divisor was not zero.
            if (denominator == 0d || realNumerator == 0d && imaginaryNumerator == 0d)
            {
                if (outOfRange || divisor.Real == 0d && divisor.Imaginary == 0d)
                {
                    return new Complex(double.PositiveInfinity, double.PositiveInfinity, flags);
                }
                // All four parts are multiplied by the same power of ten, 10^150 for very small
                // magnitudes and 10^75 otherwise. Numerator and denominator then both grow by its
                // square, so the quotient is unchanged. For example, with 10^75 a denominator near
                // 10^-400, which underflows, becomes about 10^-250.
                scale = Math.Min(Math.Max(realExponent, imaginaryExponent), denominatorExponent) < -400 ? 150 : 75;
                double dividendReal = dividend.Real * Statistics.PowerOfTen(scale);
                double dividendImaginary = dividend.Imaginary * Statistics.PowerOfTen(scale);
                double divisorReal = divisor.Real * Statistics.PowerOfTen(scale);
                double divisorImaginary = divisor.Imaginary * Statistics.PowerOfTen(scale);
                double scaledDenominator = divisorReal * divisorReal + divisorImaginary * divisorImaginary;
                double scaledReal = dividendReal * divisorReal + dividendImaginary * divisorImaginary;
                double scaledImaginary = dividendImaginary * divisorReal - dividendReal * divisorImaginary;
                return new Complex(scaledReal / scaledDenominator, scaledImaginary / scaledDenominator, flags);
            }

            // The denominator is finite and non-zero but the quotient overflowed. Multiplying
            // numerators and denominator alike by 10^scale keeps the ratio while each value stays
            // representable. The denominator is multiplied twice by 10^-200 because 10^-400 itself
            // would underflow to zero.
            if (IsNotFinite(real) || IsNotFinite(imaginary))
            {
                if (outOfRange)
                {
                    return new Complex(double.PositiveInfinity, double.PositiveInfinity, flags);
                }
                if (realExponent > 420 || imaginaryExponent > 420)
                {
                    scale = -400;
                    denominator *= Statistics.PowerOfTen(-200);
                    denominator *= Statistics.PowerOfTen(-200);
                }
                else if (realExponent > 200 || imaginaryExponent > 200)
                {
                    scale = -200;
                    denominator *= Statistics.PowerOfTen(-200);
                }
                RescaleNumerators(dividend, divisor, dividendRealExponent, dividendImaginaryExponent, scale, ref realNumerator, ref imaginaryNumerator);
                real = realNumerator / denominator;
                imaginary = imaginaryNumerator / denominator;
            }
            // This is reached with the fast-path values when the quotient was finite and merely
            // had a zero part, or with the rescaled values from the branch above.
            return new Complex(real, imaginary, flags);
        }

        /// <summary>
        /// Standard complex product (ac-bd) + (bc+ad)i. For example (1+2i)(3+4i) = -5+10i. It has
        /// no overflow handling.
        /// </summary>
        public static Complex Multiply(Complex left, Complex right)
        {
            return new Complex(left.Real * right.Real - left.Imaginary * right.Imaginary, left.Imaginary * right.Real + left.Real * right.Imaginary, left.Flags | right.Flags);
        }

        /// <summary>
        /// Component-wise sum, with flags merged the same way as in Divide.
        /// </summary>
        public static Complex Add(Complex left, Complex right)
        {
            return new Complex(left.Real + right.Real, left.Imaginary + right.Imaginary, left.Flags | right.Flags);
        }

        /// <summary>
        /// Component-wise difference, left minus right.
        /// </summary>
        public static Complex Subtract(Complex left, Complex right)
        {
            return new Complex(left.Real - right.Real, left.Imaginary - right.Imaginary, left.Flags | right.Flags);
        }

        /// <summary>
        /// True for ±∞ and NaN. Divide uses it to tell whether a part or an intermediate is
        /// unusable.
        /// </summary>
        private static bool IsNotFinite(double value)
        {
            return double.IsInfinity(value) || double.IsNaN(value);
        }

        /// <summary>
        /// Multiplies the result of Statistics.BinaryExponent by 0.301, about log10 2, and
        /// truncates toward zero to get a rough base-10 exponent. Zero is given -325 directly,
        /// which is below the exponent of any non-zero double.
        /// </summary>
        private static int DecimalExponent(ref double value)
        {
            return value == 0d ? -325 : (int)(0.301 * Statistics.BinaryExponent(ref value));
        }

        /// <summary>
        /// Returns (re·10^exponent)² + (im·10^exponent)². Scaling each part before squaring keeps
        /// the square from overflowing, as happens with the overflowed denominator in Divide.
        /// </summary>
        private static double ScaledSumOfSquares(Complex value, int exponent)
        {
            return Statistics.Power(value.Real * Statistics.PowerOfTen(exponent), 2d) + Statistics.Power(value.Imaginary * Statistics.PowerOfTen(exponent), 2d);
        }

        /// <summary>
        /// Multiplies by 10^(scale/2) twice, for a total of 10^scale. Splitting it matters because
        /// 10^-400 is not representable as a double, while 10^-200 is. Integer division means an
        /// odd scale would lose one power; Divide passes only 0, -200 or -400.
        /// </summary>
        private static double ScaleTwice(double value, int scale)
        {
            value *= Statistics.PowerOfTen(scale / 2);
            value *= Statistics.PowerOfTen(scale / 2);
            return value;
        }

        /// <summary>
        /// Brings both numerators to the same 10^scale factor that Divide applied to the
        /// denominator. A finite numerator is simply rescaled. An infinite one is rebuilt from the
        /// components, scaling one factor of each product: the dividend part if its exponent is
        /// above 100, otherwise the divisor part. That way each product is scaled exactly once and
        /// the intermediate products no longer overflow.
        /// </summary>
        private static void RescaleNumerators(Complex dividend, Complex divisor, int dividendRealExponent, int dividendImaginaryExponent, int scale, ref double realNumerator, ref double imaginaryNumerator)
        {
            if (IsNotFinite(realNumerator))
            {
                double dividendReal = dividend.Real;
                double dividendImaginary = dividend.Imaginary;
                double divisorReal = divisor.Real;
                double divisorImaginary = divisor.Imaginary;
                if (dividendRealExponent > 100)
                {
                    dividendReal = ScaleTwice(dividendReal, scale);
                }
                else
                {
                    divisorReal = ScaleTwice(divisorReal, scale);
                }
                if (dividendImaginaryExponent > 100)
                {
                    dividendImaginary = ScaleTwice(dividendImaginary, scale);
                }
                else
                {
                    divisorImaginary = ScaleTwice(divisorImaginary, scale);
                }
                // This is ac+bd rebuilt, with each of its two products carrying the 10^scale
                // factor once.
                realNumerator = dividendReal * divisorReal + dividendImaginary * divisorImaginary;
            }
            else
            {
                realNumerator = ScaleTwice(realNumerator, scale);
            }

            // bc-ad pairs the dividend imaginary part with divisor.Real and the dividend real part
            // with divisor.Imaginary, so the fallback choices are swapped relative to the real
            // numerator.
            if (IsNotFinite(imaginaryNumerator))
            {
                double dividendReal = dividend.Real;
                double dividendImaginary = dividend.Imaginary;
                double divisorReal = divisor.Real;
                double divisorImaginary = divisor.Imaginary;
                if (dividendImaginaryExponent > 100)
                {
                    dividendImaginary = ScaleTwice(dividendImaginary, scale);
                }
                else
                {
                    divisorReal = ScaleTwice(divisorReal, scale);
                }
                if (dividendRealExponent > 100)
                {
                    dividendReal = ScaleTwice(dividendReal, scale);
                }
                else
                {
                    divisorImaginary = ScaleTwice(divisorImaginary, scale);
                }
                imaginaryNumerator = dividendImaginary * divisorReal - dividendReal * divisorImaginary;
            }
            else
            {
                imaginaryNumerator = ScaleTwice(imaginaryNumerator, scale);
            }
        }
    }

    /// <summary>
    /// A number-returning node that reports the Magnitude of its single complex argument. Its entry
    /// points differ only in how the operand is read and where the number is written.
    /// </summary>
    internal class ComplexModulusFunction : ValueWriter
    {
        internal ComplexModulusFunction(EvalContext context, FormulaEvaluator.NodeKind kind, EvalResult[] arguments, EvalResult parent)
            : base(context, kind, FunctionFlags.ReturnsNumber | FunctionFlags.AcceptsArrays, arguments, parent)
        {
        }

        /// <summary>
        /// Reuses EvaluateNumber and writes the value through the sink's IResultSink interface.
        /// </summary>
        internal override void EvaluateModulus(ref EvalContext.EvalArgs args, ReadOptions sink)
        {
            ((IResultSink)sink).SetNumber(EvaluateNumber(ref args));
        }

        /// <summary>
        /// For array evaluation, index selects which prepared operand supplies the complex value.
        /// </summary>
        internal override void EvaluateElement(ref EvalContext.EvalArgs args, int index, IResultSink sink)
        {
            Complex value = default(Complex);
            value.EvaluateOperand(ref args, args.Operands()[index]);
            sink.SetNumber(this.ComputeModulus(ref args, value));
        }

        internal override void EvaluateInto(ref EvalContext.EvalArgs args, ref Worksheet2.Cell cell)
        {
            Complex value = default(Complex);
            value.EvaluateReference(ref args, Arguments[0]);
            cell.SetNumber(ref args, this.ComputeModulus(ref args, value));
        }

        internal override double EvaluateNumber(ref EvalContext.EvalArgs args)
        {
            Complex value = default(Complex);
            value.EvaluateReference(ref args, Arguments[0]);
            return this.ComputeModulus(ref args, value);
        }

        /// <summary>
        /// CheckNumber screens the magnitude before it is returned to any of the three callers.
        /// </summary>
        private double ComputeModulus(ref EvalContext.EvalArgs args, Complex value)
        {
            return args.CheckNumber(value.Magnitude());
        }
    }

    /// <summary>
    /// A number-returning node that reports the GetImaginary part of its single complex argument,
    /// following the same entry-point pattern as ComplexModulusFunction.
    /// </summary>
    internal class ComplexImaginaryFunction : ValueWriter
    {
        internal ComplexImaginaryFunction(EvalContext context, FormulaEvaluator.NodeKind kind, EvalResult[] arguments, EvalResult parent)
            : base(context, kind, FunctionFlags.ReturnsNumber | FunctionFlags.AcceptsArrays, arguments, parent)
        {
        }

        internal override void EvaluateImaginary(ref EvalContext.EvalArgs args, ReadOptions sink)
        {
            ((IResultSink)sink).SetNumber(EvaluateNumber(ref args));
        }

        internal override void EvaluateElement(ref EvalContext.EvalArgs args, int index, IResultSink sink)
        {
            Complex value = default(Complex);
            value.EvaluateOperand(ref args, args.Operands()[index]);
            sink.SetNumber(this.ComputeImaginary(ref args, value));
        }

        internal override void EvaluateInto(ref EvalContext.EvalArgs args, ref Worksheet2.Cell cell)
        {
            Complex value = default(Complex);
            value.EvaluateReference(ref args, Arguments[0]);
            cell.SetNumber(ref args, this.ComputeImaginary(ref args, value));
        }

        internal override double EvaluateNumber(ref EvalContext.EvalArgs args)
        {
            Complex value = default(Complex);
            value.EvaluateReference(ref args, Arguments[0]);
            return this.ComputeImaginary(ref args, value);
        }

        private double ComputeImaginary(ref EvalContext.EvalArgs args, Complex value)
        {
            return args.CheckNumber(value.GetImaginary());
        }
    }

    /// <summary>
    /// A number-returning node that reports value.Argument() for its single complex argument.
    /// </summary>
    internal class ComplexInverseFunction : ValueWriter
    {
        internal ComplexInverseFunction(EvalContext context, FormulaEvaluator.NodeKind kind, EvalResult[] arguments, EvalResult parent)
            : base(context, kind, FunctionFlags.ReturnsNumber | FunctionFlags.AcceptsArrays, arguments, parent)
        {
        }

        internal override void EvaluateInverse(ref EvalContext.EvalArgs args, ReadOptions sink)
        {
            ((IResultSink)sink).SetNumber(EvaluateNumber(ref args));
        }

        internal override void EvaluateElement(ref EvalContext.EvalArgs args, int index, IResultSink sink)
        {
            Complex value = default(Complex);
            value.EvaluateOperand(ref args, args.Operands()[index]);
            sink.SetNumber(this.ComputeInverse(ref args, value));
        }

        internal override void EvaluateInto(ref EvalContext.EvalArgs args, ref Worksheet2.Cell cell)
        {
            Complex value = default(Complex);
            value.EvaluateReference(ref args, Arguments[0]);
            cell.SetNumber(ref args, this.ComputeInverse(ref args, value));
        }

        internal override double EvaluateNumber(ref EvalContext.EvalArgs args)
        {
            Complex value = default(Complex);
            value.EvaluateReference(ref args, Arguments[0]);
            return this.ComputeInverse(ref args, value);
        }

        private double ComputeInverse(ref EvalContext.EvalArgs args, Complex value)
        {
            // For 0+0i a Div0 error is set on args. Execution still continues to CheckNumber,
            // which returns whatever the context yields for that value.
            if (value.GetReal() == 0d && value.GetImaginary() == 0d)
            {
                args.SetError(SpreadsheetGear.ValueError.Div0);
            }
            return args.CheckNumber(value.Argument());
        }
    }

    /// <summary>
    /// A text-returning node that applies Conjugate to its argument and writes the formatted
    /// complex text.
    /// </summary>
    internal class ComplexConjugateFunction : ValueWriter
    {
        internal ComplexConjugateFunction(EvalContext context, FormulaEvaluator.NodeKind kind, EvalResult[] arguments, EvalResult parent)
            : base(context, kind, FunctionFlags.ReturnsText | FunctionFlags.AcceptsArrays, arguments, parent)
        {
        }

        internal override void EvaluateConjugate(ref EvalContext.EvalArgs args, ReadOptions sink)
        {
            Complex value = default(Complex);
            value.EvaluateReference(ref args, Arguments[0]);
            // Reset clears the sink before formatting, so any text left from an earlier evaluation
            // does not mix into the result.
            sink.Reset();
            this.WriteConjugate(ref args, value, ref sink.Text);
        }

        internal override void EvaluateElement(ref EvalContext.EvalArgs args, int index, IResultSink sink)
        {
            Complex value = default(Complex);
            value.EvaluateOperand(ref args, args.Operands()[index]);
            sink.Reset();
            this.WriteConjugate(ref args, value, ref sink.Text);
        }

        internal override void EvaluateInto(ref EvalContext.EvalArgs args, ref Worksheet2.Cell cell)
        {
            Complex value = default(Complex);
            value.EvaluateReference(ref args, Arguments[0]);
            // A scratch slot is pushed to hold the formatted text. It is stored into the cell and
            // then popped, so the slot stack returns to its prior depth.
            args.PushSlot();
            ReadOptions slot = args.PeekSlot();
            slot.Reset();
            this.WriteConjugate(ref args, value, ref slot.Text);
            args.StoreText(ref cell, ref slot.Text);
            args.PopSlot();
        }

        internal override void EvaluateArray(ref EvalContext.EvalArgs args, ref SparseMap text)
        {
            Complex value = default(Complex);
            value.EvaluateReference(ref args, Arguments[0]);
            this.WriteConjugate(ref args, value, ref text);
        }

        /// <summary>
        /// value is a by-value copy, so calling Conjugate on it leaves the caller's Complex
        /// untouched.
        /// </summary>
        private void WriteConjugate(ref EvalContext.EvalArgs args, Complex value, ref SparseMap text)
        {
            value.Conjugate(value);
            value.FormatTo(ref args, ref text);
        }
    }

    /// <summary>
    /// A text-returning node that runs Cos on its argument, guarded by a bound on the real part.
    /// </summary>
    internal class ComplexExponentialFunction : ValueWriter
    {
        internal ComplexExponentialFunction(EvalContext context, FormulaEvaluator.NodeKind kind, EvalResult[] arguments, EvalResult parent)
            : base(context, kind, FunctionFlags.ReturnsText | FunctionFlags.AcceptsArrays, arguments, parent)
        {
        }

        internal override void EvaluateExponential(ref EvalContext.EvalArgs args, ReadOptions sink)
        {
            Complex value = default(Complex);
            value.EvaluateReference(ref args, Arguments[0]);
            sink.Reset();
            this.WriteExponential(ref args, value, ref sink.Text);
        }

        internal override void EvaluateElement(ref EvalContext.EvalArgs args, int index, IResultSink sink)
        {
            Complex value = default(Complex);
            value.EvaluateOperand(ref args, args.Operands()[index]);
            sink.Reset();
            this.WriteExponential(ref args, value, ref sink.Text);
        }

        internal override void EvaluateInto(ref EvalContext.EvalArgs args, ref Worksheet2.Cell cell)
        {
            Complex value = default(Complex);
            value.EvaluateReference(ref args, Arguments[0]);
            args.PushSlot();
            ReadOptions slot = args.PeekSlot();
            slot.Reset();
            this.WriteExponential(ref args, value, ref slot.Text);
            args.StoreText(ref cell, ref slot.Text);
            args.PopSlot();
        }

        internal override void EvaluateArray(ref EvalContext.EvalArgs args, ref SparseMap text)
        {
            Complex value = default(Complex);
            value.EvaluateReference(ref args, Arguments[0]);
            this.WriteExponential(ref args, value, ref text);
        }

        private void WriteExponential(ref EvalContext.EvalArgs args, Complex value, ref SparseMap text)
        {
            // Only real parts below 134217728 in absolute value reach Cos and the formatter.
            // Larger ones set a Num error, and nothing is written to the text.
            if (Math.Abs(value.GetReal()) < 134217728d)
            {
                value.Cos(value);
                value.FormatTo(ref args, ref text);
                return;
            }
            args.SetError(SpreadsheetGear.ValueError.Num);
        }
    }

    /// <summary>
    /// A two-argument text node. It divides the first complex operand by the second through
    /// Complex.Divide and formats the quotient.
    /// </summary>
    internal class ComplexSumFunction : ValueWriter
    {
        internal ComplexSumFunction(EvalContext context, FormulaEvaluator.NodeKind kind, EvalResult[] arguments, EvalResult parent)
            : base(context, kind, FunctionFlags.ReturnsText | FunctionFlags.AcceptsArrays, arguments, parent)
        {
        }

        internal override void EvaluateSum(ref EvalContext.EvalArgs args, ReadOptions sink)
        {
            Complex dividend = default(Complex);
            dividend.EvaluateReference(ref args, Arguments[0]);
            Complex divisor = default(Complex);
            divisor.EvaluateReference(ref args, Arguments[1]);
            sink.Reset();
            this.WriteSum(ref args, dividend, divisor, ref sink.Text);
        }

        internal override void EvaluateElement(ref EvalContext.EvalArgs args, int index, IResultSink sink)
        {
            Complex dividend = default(Complex);
            dividend.EvaluateOperand(ref args, args.Operands()[index]);
            Complex divisor = default(Complex);
            // Array elements are read in pairs: the operand at index is the dividend and the one
            // at index + 1 is the divisor.
            divisor.EvaluateOperand(ref args, args.Operands()[index + 1]);
            sink.Reset();
            this.WriteSum(ref args, dividend, divisor, ref sink.Text);
        }

        internal override void EvaluateInto(ref EvalContext.EvalArgs args, ref Worksheet2.Cell cell)
        {
            Complex dividend = default(Complex);
            dividend.EvaluateReference(ref args, Arguments[0]);
            Complex divisor = default(Complex);
            divisor.EvaluateReference(ref args, Arguments[1]);
            args.PushSlot();
            ReadOptions slot = args.PeekSlot();
            this.WriteSum(ref args, dividend, divisor, ref slot.Text);
            args.StoreText(ref cell, ref slot.Text);
            args.PopSlot();
        }

        internal override void EvaluateArray(ref EvalContext.EvalArgs args, ref SparseMap text)
        {
            Complex dividend = default(Complex);
            dividend.EvaluateReference(ref args, Arguments[0]);
            Complex divisor = default(Complex);
            divisor.EvaluateReference(ref args, Arguments[1]);
            this.WriteSum(ref args, dividend, divisor, ref text);
        }

        private void WriteSum(ref EvalContext.EvalArgs args, Complex dividend, Complex divisor, ref SparseMap text)
        {
            // An infinite result from Divide, for a zero divisor for example, goes to FormatTo
            // like any other value; no error is set here.
            dividend = Complex.Divide(dividend, divisor);
            dividend.FormatTo(ref args, ref text);
        }
    }

    /// <summary>
    /// A text-returning node that runs Exp on its argument. Arguments whose imaginary part has an
    /// absolute value of 134217728 or more get a Num error instead.
    /// </summary>
    internal class ComplexLogarithmFunction : ValueWriter
    {
        internal ComplexLogarithmFunction(EvalContext context, FormulaEvaluator.NodeKind kind, EvalResult[] arguments, EvalResult parent)
            : base(context, kind, FunctionFlags.ReturnsText | FunctionFlags.AcceptsArrays, arguments, parent)
        {
        }

        internal override void EvaluateLogarithm(ref EvalContext.EvalArgs args, ReadOptions sink)
        {
            Complex value = default(Complex);
            value.EvaluateReference(ref args, Arguments[0]);
            sink.Reset();
            this.WriteLogarithm(ref args, value, ref sink.Text);
        }

        internal override void EvaluateElement(ref EvalContext.EvalArgs args, int index, IResultSink sink)
        {
            Complex value = default(Complex);
            value.EvaluateOperand(ref args, args.Operands()[index]);
            sink.Reset();
            this.WriteLogarithm(ref args, value, ref sink.Text);
        }

        internal override void EvaluateInto(ref EvalContext.EvalArgs args, ref Worksheet2.Cell cell)
        {
            Complex value = default(Complex);
            value.EvaluateReference(ref args, Arguments[0]);
            args.PushSlot();
            ReadOptions slot = args.PeekSlot();
            slot.Reset();
            this.WriteLogarithm(ref args, value, ref slot.Text);
            args.StoreText(ref cell, ref slot.Text);
            args.PopSlot();
        }

        internal override void EvaluateArray(ref EvalContext.EvalArgs args, ref SparseMap text)
        {
            Complex value = default(Complex);
            value.EvaluateReference(ref args, Arguments[0]);
            this.WriteLogarithm(ref args, value, ref text);
        }

        private void WriteLogarithm(ref EvalContext.EvalArgs args, Complex value, ref SparseMap text)
        {
            if (Math.Abs(value.GetImaginary()) < 134217728d)
            {
                value.Exp(value);
                value.FormatTo(ref args, ref text);
                return;
            }
            args.SetError(SpreadsheetGear.ValueError.Num);
        }
    }

    /// <summary>
    /// A text-returning node that applies Ln to its single argument and formats the result.
    /// </summary>
    internal class ComplexSquareRootFunction : ValueWriter
    {
        internal ComplexSquareRootFunction(EvalContext context, FormulaEvaluator.NodeKind kind, EvalResult[] arguments, EvalResult parent)
            : base(context, kind, FunctionFlags.ReturnsText | FunctionFlags.AcceptsArrays, arguments, parent)
        {
        }

        internal override void EvaluateSquareRoot(ref EvalContext.EvalArgs args, ReadOptions sink)
        {
            Complex value = default(Complex);
            value.EvaluateReference(ref args, Arguments[0]);
            sink.Reset();
            this.WriteSquareRoot(ref args, value, ref sink.Text);
        }

        internal override void EvaluateElement(ref EvalContext.EvalArgs args, int index, IResultSink sink)
        {
            Complex value = default(Complex);
            value.EvaluateOperand(ref args, args.Operands()[index]);
            sink.Reset();
            this.WriteSquareRoot(ref args, value, ref sink.Text);
        }

        internal override void EvaluateInto(ref EvalContext.EvalArgs args, ref Worksheet2.Cell cell)
        {
            Complex value = default(Complex);
            value.EvaluateReference(ref args, Arguments[0]);
            args.PushSlot();
            ReadOptions slot = args.PeekSlot();
            slot.Reset();
            this.WriteSquareRoot(ref args, value, ref slot.Text);
            args.StoreText(ref cell, ref slot.Text);
            args.PopSlot();
        }

        internal override void EvaluateArray(ref EvalContext.EvalArgs args, ref SparseMap text)
        {
            Complex value = default(Complex);
            value.EvaluateReference(ref args, Arguments[0]);
            this.WriteSquareRoot(ref args, value, ref text);
        }

        private void WriteSquareRoot(ref EvalContext.EvalArgs args, Complex value, ref SparseMap text)
        {
            value.Ln(value);
            value.FormatTo(ref args, ref text);
        }
    }

    /// <summary>
    /// A text-returning node that applies Log10 to its single argument and formats the result.
    /// </summary>
    internal class ComplexSquareFunction : ValueWriter
    {
        internal ComplexSquareFunction(EvalContext context, FormulaEvaluator.NodeKind kind, EvalResult[] arguments, EvalResult parent)
            : base(context, kind, FunctionFlags.ReturnsText | FunctionFlags.AcceptsArrays, arguments, parent)
        {
        }

        internal override void EvaluateSquare(ref EvalContext.EvalArgs args, ReadOptions sink)
        {
            Complex value = default(Complex);
            value.EvaluateReference(ref args, Arguments[0]);
            sink.Reset();
            this.WriteSquare(ref args, value, ref sink.Text);
        }

        internal override void EvaluateElement(ref EvalContext.EvalArgs args, int index, IResultSink sink)
        {
            Complex value = default(Complex);
            value.EvaluateOperand(ref args, args.Operands()[index]);
            sink.Reset();
            this.WriteSquare(ref args, value, ref sink.Text);
        }

        internal override void EvaluateInto(ref EvalContext.EvalArgs args, ref Worksheet2.Cell cell)
        {
            Complex value = default(Complex);
            value.EvaluateReference(ref args, Arguments[0]);
            args.PushSlot();
            ReadOptions slot = args.PeekSlot();
            slot.Reset();
            this.WriteSquare(ref args, value, ref slot.Text);
            args.StoreText(ref cell, ref slot.Text);
            args.PopSlot();
        }

        internal override void EvaluateArray(ref EvalContext.EvalArgs args, ref SparseMap text)
        {
            Complex value = default(Complex);
            value.EvaluateReference(ref args, Arguments[0]);
            this.WriteSquare(ref args, value, ref text);
        }

        private void WriteSquare(ref EvalContext.EvalArgs args, Complex value, ref SparseMap text)
        {
            value.Log10(value);
            value.FormatTo(ref args, ref text);
        }
    }

    /// <summary>
    /// A text-returning node that applies Log2 to its single argument and formats the result.
    /// </summary>
    internal class ComplexSineFunction : ValueWriter
    {
        internal ComplexSineFunction(EvalContext context, FormulaEvaluator.NodeKind kind, EvalResult[] arguments, EvalResult parent)
            : base(context, kind, FunctionFlags.ReturnsText | FunctionFlags.AcceptsArrays, arguments, parent)
        {
        }

        internal override void EvaluateSine(ref EvalContext.EvalArgs args, ReadOptions sink)
        {
            Complex value = default(Complex);
            value.EvaluateReference(ref args, Arguments[0]);
            sink.Reset();
            this.WriteSine(ref args, value, ref sink.Text);
        }

        internal override void EvaluateElement(ref EvalContext.EvalArgs args, int index, IResultSink sink)
        {
            Complex value = default(Complex);
            value.EvaluateOperand(ref args, args.Operands()[index]);
            sink.Reset();
            this.WriteSine(ref args, value, ref sink.Text);
        }

        internal override void EvaluateInto(ref EvalContext.EvalArgs args, ref Worksheet2.Cell cell)
        {
            Complex value = default(Complex);
            value.EvaluateReference(ref args, Arguments[0]);
            args.PushSlot();
            ReadOptions slot = args.PeekSlot();
            this.WriteSine(ref args, value, ref slot.Text);
            args.StoreText(ref cell, ref slot.Text);
            args.PopSlot();
        }

        internal override void EvaluateArray(ref EvalContext.EvalArgs args, ref SparseMap text)
        {
            Complex value = default(Complex);
            value.EvaluateReference(ref args, Arguments[0]);
            this.WriteSine(ref args, value, ref text);
        }

        private void WriteSine(ref EvalContext.EvalArgs args, Complex value, ref SparseMap text)
        {
            value.Log2(value);
            value.FormatTo(ref args, ref text);
        }
    }

    /// <summary>
    /// A text-returning node whose first argument is complex and whose second is a plain real
    /// exponent. It formats value.Power(value, exponent).
    /// </summary>
    internal class ComplexPowerFunction : ValueWriter
    {
        internal ComplexPowerFunction(EvalContext context, FormulaEvaluator.NodeKind kind, EvalResult[] arguments, EvalResult parent)
            : base(context, kind, FunctionFlags.ReturnsText | FunctionFlags.AcceptsArrays, arguments, parent)
        {
        }

        internal override void EvaluatePower(ref EvalContext.EvalArgs args, ReadOptions sink)
        {
            Complex value = default(Complex);
            value.EvaluateReference(ref args, Arguments[0]);
            double exponent = this.ReadNumber(ref args, Arguments[1]);
            sink.Reset();
            this.WritePower(ref args, value, exponent, ref sink.Text);
        }

        internal override void EvaluateElement(ref EvalContext.EvalArgs args, int index, IResultSink sink)
        {
            Complex value = default(Complex);
            value.EvaluateOperand(ref args, args.Operands()[index]);
            // In array mode the exponent comes from the operand right after the complex one, read
            // with ReadOperandNumber instead of ReadNumber.
            double exponent = this.ReadOperandNumber(ref args, args.Operands()[index + 1]);
            sink.Reset();
            this.WritePower(ref args, value, exponent, ref sink.Text);
        }

        internal override void EvaluateInto(ref EvalContext.EvalArgs args, ref Worksheet2.Cell cell)
        {
            Complex value = default(Complex);
            value.EvaluateReference(ref args, Arguments[0]);
            double exponent = this.ReadNumber(ref args, Arguments[1]);
            args.PushSlot();
            ReadOptions slot = args.PeekSlot();
            this.WritePower(ref args, value, exponent, ref slot.Text);
            args.StoreText(ref cell, ref slot.Text);
            args.PopSlot();
        }

        internal override void EvaluateArray(ref EvalContext.EvalArgs args, ref SparseMap text)
        {
            Complex value = default(Complex);
            value.EvaluateReference(ref args, Arguments[0]);
            double exponent = this.ReadNumber(ref args, Arguments[1]);
            this.WritePower(ref args, value, exponent, ref text);
        }

        /// <summary>
        /// The exponent is a double, so only real powers of the complex base are handled here.
        /// </summary>
        private void WritePower(ref EvalContext.EvalArgs args, Complex value, double exponent, ref SparseMap text)
        {
            value.Power(value, exponent);
            value.FormatTo(ref args, ref text);
        }
    }

    internal partial class ComplexSumRangeFunction : AggregateBase
    {
        internal ComplexSumRangeFunction(EvalContext context, FormulaEvaluator.NodeKind kind, EvalResult[] arguments, EvalResult parent)
            : base(context, kind, FunctionFlags.ReturnsText | FunctionFlags.AcceptsArrays, arguments, parent)
        {
        }

        internal override void EvaluateDefault(ref EvalContext.EvalArgs args, ReadOptions sink)
        {
            // Passing false here and true in EvaluateAlternate is the only difference between the
            // two sink entry points.
            sink.Reset();
            this.FoldRowValues(ref args, ref sink.Text, false);
        }

        internal override void EvaluateAlternate(ref EvalContext.EvalArgs args, ReadOptions sink)
        {
            sink.Reset();
            this.FoldRowValues(ref args, ref sink.Text, true);
        }

        internal override void EvaluateInto(ref EvalContext.EvalArgs args, ref Worksheet2.Cell cell)
        {
            args.PushSlot();
            ReadOptions slot = args.PeekSlot();
            slot.Reset();
            this.FoldRowValues(ref args, ref slot.Text, false);
            args.StoreText(ref cell, ref slot.Text);
            args.PopSlot();
        }

        internal override void EvaluateArray(ref EvalContext.EvalArgs args, ref SparseMap text)
        {
            // Records the slot-stack depth so that the loop's pushes can be undone exactly at the
            // end.
            int baseCount = args.SlotCount();
            ReadOptions result;
            // Each argument gets its own slot, pushed in argument order. References are read with
            // EvaluateReference and other arguments with EvaluateValue.
            for (int i = 0; i < this.ArgumentCount(); i++)
            {
                args.PushSlot();
                ReadOptions slot = args.PeekSlot();
                if (Arguments[i].IsReference())
                {
                    Arguments[i].EvaluateReference(ref args, slot);
                }
                else
                {
                    Arguments[i].EvaluateValue(ref args, slot);
                }
            }
            result = args.ResultSlot;
            result.Reset();
            // baseCount + 1 is the position right after the slots that existed before the loop, so
            // accumulation starts at the first argument's slot.
            this.AccumulateRange(ref args, baseCount + 1, result, false);
            text.Assign(result.GetText());
            // Pops exactly as many slots as the loop pushed; with zero arguments it pops none.
            args.PopSlots(args.SlotCount() - baseCount);
        }

        /// <summary>
        /// Runs only when TryEvaluateArguments succeeds. It accumulates from the current slot count
        /// and writes the resulting text into the top slot, so the value is ready before normal
        /// evaluation.
        /// </summary>
        internal override void PreEvaluate(ref EvalContext.EvalArgs args)
        {
            if (this.TryEvaluateArguments(ref args, true))
            {
                ReadOptions result = args.ResultSlot;
                result.Reset();
                this.AccumulateRange(ref args, args.SlotCount(), result, false);
                ((IResultSink)args.PeekSlot()).SetText(ref result.Text);
            }
        }
    }
}
