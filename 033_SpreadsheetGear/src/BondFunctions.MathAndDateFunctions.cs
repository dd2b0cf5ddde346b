/*
 * Implements formula nodes for worksheet math and date functions: a truncating quotient, a bounded
 * random integer, the square root of n times pi, a double factorial, rounding to a multiple, even
 * and odd tests, month shifting, end of month and week number. It also holds DateValue helpers for
 * date serials. FunctionExpression carries one operand beside its argument array and passes it
 * through ref counting, cloning, reference resolution, detaching, encoding and formatting.
 * SimpleFunctionBase adds a stored bool, which the date classes fill with their 1904 date-system
 * setting. Each function class sends PrepareChild, EmitError, EvaluateToValue and EvaluateNumber
 * or EvaluateBool into one private Compute method, which reports failures by calling SetError on
 * the shared CalcContext and returning 0 or false.
 */
using System;
using System.Diagnostics;

internal partial class BondFunctions
{
    internal partial class ComplexOperation : FunctionExpression
    {
        /// <summary>
        /// Registers the arguments with the compiler under Bit7 and Bit14. RandBetweenFunction
        /// overrides this and registers a wider flag set.
        /// </summary>
        internal override void Visit(FormulaCompiler compiler)
        {
            RegisterArguments(compiler, FunctionFlags.Bit7 | FunctionFlags.Bit14, arguments);
        }
    }

    /// <summary>
    /// Function node that owns one extra operand beside the argument array it inherits from
    /// ArgumentFunctionBase. That operand is counted, cloned, resolved, detached and encoded
    /// alongside the arguments.
    /// </summary>
    internal class FunctionExpression : ArgumentFunctionBase
    {
        /// <summary>
        /// Emit writes this operand ahead of the arguments and counts it in the argument total.
        /// ToText starts from it when looking for reference text.
        /// </summary>
        protected Argument operand;

        /// <summary>
        /// The operand is compared by instance, not by value. The cast runs only after base.Equals
        /// returns true, and it throws if other is not a FunctionExpression.
        /// </summary>
        internal override bool Equals(Argument other)
        {
            return base.Equals(other) && ReferenceEquals(operand, ((FunctionExpression)other).operand);
        }

        /// <summary>
        /// Mixes the operand's base hash into the inherited hash. Nodes that Equals treats as equal
        /// share an operand instance, so they also get the same hash.
        /// </summary>
        public override int GetHashCode()
        {
            return HashOps.Combine(base.GetHashCode(), operand.GetBaseHashCode());
        }

        /// <summary>
        /// The base constructor records kind, flags and arguments. This constructor only stores the
        /// operand and does not use compiler.
        /// </summary>
        internal FunctionExpression(FormulaCompiler compiler, CalcKind.NodeKind kind, FunctionFlags flags, Argument[] arguments, Argument operand)
            : base(kind, flags, arguments, 255)
        {
            this.operand = operand;
        }

        /// <summary>
        /// The operand is incremented only when GetVisitCount() is zero. The check runs before
        /// base.IncrementRefCount, so it sees the count as it was on entry.
        /// </summary>
        internal override void IncrementRefCount()
        {
            if (GetVisitCount() == 0u)
            {
                operand.IncrementRefCount();
            }
            base.IncrementRefCount();
        }

        /// <summary>
        /// Clones the operand and the argument array through the record context. If both come back
        /// as the same instances, this node is reused. Otherwise a DynamicFunctionExpression with
        /// the same node kind is built and passed through records.Intern.
        /// </summary>
        internal override Argument CloneWith(RecordContext records)
        {
            Argument newOperand = operand.CloneWith(records);
            Argument[] newArguments = records.CloneAll(arguments);
            // The array is compared by reference, so this returns this only when CloneAll hands
            // back the very array it was given.
            if (ReferenceEquals(newOperand, operand) && newArguments == arguments)
            {
                return this;
            }
            return records.Intern(new DynamicFunctionExpression(records.GetCompiler(), GetNodeKind(), newArguments, newOperand));
        }

        internal string ToText(bool qualified)
        {
            return ToText(operand, qualified);
        }

        /// <summary>
        /// Follows first operands through GetOperand(0) until it reaches a cell reference or a
        /// named range, then returns that node's text in qualified or unqualified form. For
        /// example, a wrapper node whose first operand is a cell reference yields that cell's text.
        /// </summary>
        internal string ToText(Argument node, bool qualified)
        {
            while (true)
            {
                CellReferenceExpression cellReference = node as CellReferenceExpression;
                if (cellReference != null)
                {
                    return cellReference.ToText(qualified);
                }
                NamedRangeExpression namedRange = node as NamedRangeExpression;
                if (namedRange != null)
                {
                    return namedRange.ToText(qualified);
                }
                node = node.GetOperand(0);
            }
        }

        /// <summary>
        /// ResolveRefs can return a different node, so the result is stored back into operand
        /// before the base call's result is returned.
        /// </summary>
        internal override Argument ResolveRefs(FormulaCompiler compiler)
        {
            operand = operand.ResolveRefs(compiler);
            return base.ResolveRefs(compiler);
        }

        /// <summary>
        /// Reverses the order used by IncrementRefCount. The base detaches first, and the operand
        /// is detached only if GetVisitCount is zero after that call.
        /// </summary>
        internal override void Detach(FormulaCompiler compiler)
        {
            base.Detach(compiler);
            if (GetVisitCount() == 0u)
            {
                operand.Detach(compiler);
            }
        }

        /// <summary>
        /// Encodes in postfix order: the operand, each argument, optional spacing, then node kind,
        /// argument count and function id. The count is GetChildCount()+1 because the operand is
        /// written as an extra leading argument, so two arguments give a count of 3.
        /// </summary>
        internal override void Emit(ref FormulaCompiler.CalcContext context, SpreadNode spacing)
        {
            operand.Encode(ref context);
            for (int count = GetChildCount(), i = 0; i < count; i++)
            {
                GetOperand(i).Encode(ref context);
            }
            if (spacing != null)
            {
                spacing.EncodeSpacing(ref context);
            }
            context.Writer.WriteKind(GetNodeKind());
            context.Writer.WriteArgumentCount(GetChildCount() + 1);
            context.Writer.WriteFunctionId(FunctionId());
        }

        /// <summary>
        /// CurrentFunction points at this node only while the operand formats itself. It is reset
        /// to null afterwards so that formatting after this call does not see it.
        /// </summary>
        protected override void Compile(ref FormulaCompiler.CalcContext context, ref TagTable text)
        {
            context.CurrentFunction = this;
            operand.Format(ref context, null, ref text);
            context.CurrentFunction = null;
        }
    }

    /// <summary>
    /// Adds one bool, fixed at construction, to ComplexOperation. EDate, EOMonth and WeekNum pass
    /// their date1904 setting through it.
    /// </summary>
    internal class SimpleFunctionBase : ComplexOperation
    {
        private readonly bool flag;

        protected bool Flag
        {
            get { return flag; }
        }

        /// <summary>
        /// Equality also requires the same flag. The cast is reached only after the base comparison
        /// succeeds.
        /// </summary>
        internal override bool Equals(Argument other)
        {
            return base.Equals(other) && Flag == ((SimpleFunctionBase)other).Flag;
        }

        /// <summary>
        /// Folds in 1 for true and 3 for false, so the flag takes part in the hash as it does in
        /// Equals.
        /// </summary>
        public override int GetHashCode()
        {
            return HashOps.Combine(base.GetHashCode(), Flag ? 1 : 3);
        }

        internal SimpleFunctionBase(FormulaCompiler compiler, CalcKind.NodeKind kind, FunctionFlags flags, Argument[] arguments, Argument operand, bool flag)
            : base(compiler, kind, flags, arguments, operand)
        {
            this.flag = flag;
        }
    }

    /// <summary>
    /// Integer part of a division, truncated toward zero.
    /// </summary>
    internal class QuotientFunction : ComplexOperation
    {
        internal QuotientFunction(FormulaCompiler compiler, CalcKind.NodeKind kind, Argument[] arguments, Argument operand)
            : base(compiler, kind, FunctionFlags.Bit7 | FunctionFlags.Bit14, arguments, operand)
        {
        }

        /// <summary>
        /// Evaluates to a number and stores it in result. The cast requires result to be a
        /// CellValue2.
        /// </summary>
        internal override void PrepareChild(ref FormulaCompiler.CalcContext context, IOperand result)
        {
            ((CellValue2)result).SetValue(EvaluateNumber(ref context));
        }

        /// <summary>
        /// Reads the numerator and denominator from two consecutive slots of the context's operand
        /// array, starting at index.
        /// </summary>
        internal override void EmitError(ref FormulaCompiler.CalcContext context, int index, CellValue2 result)
        {
            double numerator = ReadNumber(ref context, context.GetOperands()[index]);
            double denominator = ReadNumber(ref context, context.GetOperands()[index + 1]);
            result.SetValue(ComputeQuotient(ref context, numerator, denominator));
        }

        internal override void EvaluateToValue(ref FormulaCompiler.CalcContext context, ref Worksheet.IValueSource target)
        {
            target.StoreNumber(ref context, ComputeQuotient(ref context, EvaluateToDouble(ref context, arguments[0]), EvaluateToDouble(ref context, arguments[1])));
        }

        internal override double EvaluateNumber(ref FormulaCompiler.CalcContext context)
        {
            return context.CheckNumber(ComputeQuotient(ref context, EvaluateToDouble(ref context, arguments[0]), EvaluateToDouble(ref context, arguments[1])));
        }

        /// <summary>
        /// Divides, then drops the fraction toward zero. For example, 7/2 = 3.5 gives 3 and -7/2 =
        /// -3.5 gives -3. A zero denominator sets Div0 and returns 0; any other result passes
        /// through CheckNumber.
        /// </summary>
        private double ComputeQuotient(ref FormulaCompiler.CalcContext context, double numerator, double denominator)
        {
            if (denominator != 0d)
            {
                double quotient = numerator / denominator;
                return context.CheckNumber(quotient >= 0d ? Math.Floor(quotient) : Math.Ceiling(quotient));
            }
            context.SetError(SpreadsheetGear.ValueError.Div0);
            return 0d;
        }
    }

    /// <summary>
    /// Random whole number between two bounds. The constructor adds Bit4 and Bit13 on top of the
    /// Bit7 and Bit14 used by the other functions here.
    /// </summary>
    internal class RandBetweenFunction : ComplexOperation
    {
        internal RandBetweenFunction(FormulaCompiler compiler, CalcKind.NodeKind kind, Argument[] arguments, Argument operand)
            : base(compiler, kind, FunctionFlags.Bit4 | FunctionFlags.Bit7 | FunctionFlags.Bit13 | FunctionFlags.Bit14, arguments, operand)
        {
        }

        internal override void PrepareChild(ref FormulaCompiler.CalcContext context, IOperand result)
        {
            ((CellValue2)result).SetValue(EvaluateNumber(ref context));
        }

        internal override void EmitError(ref FormulaCompiler.CalcContext context, int index, CellValue2 result)
        {
            double bottom = ReadNumber(ref context, context.GetOperands()[index]);
            double top = ReadNumber(ref context, context.GetOperands()[index + 1]);
            result.SetValue(ComputeRandBetween(ref context, bottom, top));
        }

        internal override void EvaluateToValue(ref FormulaCompiler.CalcContext context, ref Worksheet.IValueSource target)
        {
            double bottom = EvaluateToDouble(ref context, arguments[0]);
            double top = EvaluateToDouble(ref context, arguments[1]);
            target.SetNumber(ref context, ComputeRandBetween(ref context, bottom, top));
        }

        internal override double EvaluateNumber(ref FormulaCompiler.CalcContext context)
        {
            return ComputeRandBetween(ref context, EvaluateToDouble(ref context, arguments[0]), EvaluateToDouble(ref context, arguments[1]));
        }

        /// <summary>
        /// Unlike the inherited Visit, which registers arguments, this registers only flags, using
        /// the same set passed to the constructor.
        /// </summary>
        internal override void Visit(FormulaCompiler compiler)
        {
            RegisterFlags(compiler, FunctionFlags.Bit4 | FunctionFlags.Bit7 | FunctionFlags.Bit13 | FunctionFlags.Bit14);
        }

        /// <summary>
        /// If the bottom is above the top, sets Num. Otherwise the bottom is rounded away from zero
        /// and the top toward zero, and the top is raised to the bottom if the bottom now exceeds
        /// it. (1.2, 1.5) becomes bottom 2 and top 2, giving 2. (1.2, 4.9) becomes 2 and 4, giving
        /// Math.Round(2 + 2*r), where r is from NextRandom. Math.Round with no mode argument rounds
        /// halves to even.
        /// </summary>
        private double ComputeRandBetween(ref FormulaCompiler.CalcContext context, double bottom, double top)
        {
            if (bottom <= top)
            {
                bottom = bottom >= 0d ? Math.Ceiling(bottom) : Math.Floor(bottom);
                top = bottom > top ? bottom : top >= 0d ? Math.Floor(top) : Math.Ceiling(top);
                return context.CheckNumber(Math.Round(bottom + (top - bottom) * context.NextRandom()));
            }
            context.SetError(SpreadsheetGear.ValueError.Num);
            return 0d;
        }
    }

    /// <summary>
    /// Square root of a number multiplied by pi.
    /// </summary>
    internal class SqrtPiFunction : ComplexOperation
    {
        internal SqrtPiFunction(FormulaCompiler compiler, CalcKind.NodeKind kind, Argument[] arguments, Argument operand)
            : base(compiler, kind, FunctionFlags.Bit7 | FunctionFlags.Bit14, arguments, operand)
        {
        }

        internal override void PrepareChild(ref FormulaCompiler.CalcContext context, IOperand result)
        {
            ((CellValue2)result).SetValue(EvaluateNumber(ref context));
        }

        internal override void EmitError(ref FormulaCompiler.CalcContext context, int index, CellValue2 result)
        {
            double number = ReadNumber(ref context, context.GetOperands()[index]);
            result.SetValue(ComputeSqrtPi(ref context, number));
        }

        internal override void EvaluateToValue(ref FormulaCompiler.CalcContext context, ref Worksheet.IValueSource target)
        {
            double number = EvaluateToDouble(ref context, arguments[0]);
            target.SetNumber(ref context, ComputeSqrtPi(ref context, number));
        }

        internal override double EvaluateNumber(ref FormulaCompiler.CalcContext context)
        {
            return ComputeSqrtPi(ref context, EvaluateToDouble(ref context, arguments[0]));
        }

        /// <summary>
        /// Accepts 0 through 5.722234971514056e+307. For larger inputs, number times pi would pass
        /// the largest finite double, about 1.797e308. Negative inputs and NaN fail the test and
        /// set Num. For example, 1 gives sqrt(pi), about 1.7725.
        /// </summary>
        private double ComputeSqrtPi(ref FormulaCompiler.CalcContext context, double number)
        {
            if (number >= 0d && number <= 5.722234971514056e+307)
            {
                return context.CheckNumber(Math.Sqrt(number * 3.141592653589793));
            }
            context.SetError(SpreadsheetGear.ValueError.Num);
            return 0d;
        }
    }

    /// <summary>
    /// Double factorial: the product of every second integer downward.
    /// </summary>
    internal class FactDoubleFunction : ComplexOperation
    {
        internal FactDoubleFunction(FormulaCompiler compiler, CalcKind.NodeKind kind, Argument[] arguments, Argument operand)
            : base(compiler, kind, FunctionFlags.Bit7 | FunctionFlags.Bit14, arguments, operand)
        {
        }

        internal override void PrepareChild(ref FormulaCompiler.CalcContext context, IOperand result)
        {
            ((CellValue2)result).SetValue(EvaluateNumber(ref context));
        }

        internal override void EmitError(ref FormulaCompiler.CalcContext context, int index, CellValue2 result)
        {
            double number = ReadNumber(ref context, context.GetOperands()[index]);
            result.SetValue(ComputeFactorial(ref context, number));
        }

        internal override void EvaluateToValue(ref FormulaCompiler.CalcContext context, ref Worksheet.IValueSource target)
        {
            double number = EvaluateToDouble(ref context, arguments[0]);
            target.SetNumber(ref context, ComputeFactorial(ref context, number));
        }

        internal override double EvaluateNumber(ref FormulaCompiler.CalcContext context)
        {
            return ComputeFactorial(ref context, EvaluateToDouble(ref context, arguments[0]));
        }

        /// <summary>
        /// Truncates the input, then multiplies it by every second smaller integer above 1. 7 gives
        /// 7*5*3 = 105, 6 gives 6*4*2 = 48, and 0, 1 or 1.9 give 1. Inputs below 0 or above the
        /// upper bound set Num.
        /// </summary>
        private double ComputeFactorial(ref FormulaCompiler.CalcContext context, double number)
        {
            if (number >= 0d && number <= 300.999999999999)
            {
                double product = 1d;
                for (int factor = (int)number; factor > 1; factor -= 2)
                {
                    product *= factor;
                }
                return context.CheckNumber(product);
            }
            context.SetError(SpreadsheetGear.ValueError.Num);
            return 0d;
        }
    }

    /// <summary>
    /// Rounds a number to the nearest multiple of a second number.
    /// </summary>
    internal class MRoundFunction : ComplexOperation
    {
        internal MRoundFunction(FormulaCompiler compiler, CalcKind.NodeKind kind, Argument[] arguments, Argument operand)
            : base(compiler, kind, FunctionFlags.Bit7 | FunctionFlags.Bit14, arguments, operand)
        {
        }

        internal override void PrepareChild(ref FormulaCompiler.CalcContext context, IOperand result)
        {
            ((CellValue2)result).SetValue(EvaluateNumber(ref context));
        }

        internal override void EmitError(ref FormulaCompiler.CalcContext context, int index, CellValue2 result)
        {
            double number = ReadNumber(ref context, context.GetOperands()[index]);
            double multiple = ReadNumber(ref context, context.GetOperands()[index + 1]);
            result.SetValue(ComputeDivision(ref context, number, multiple));
        }

        internal override void EvaluateToValue(ref FormulaCompiler.CalcContext context, ref Worksheet.IValueSource target)
        {
            double number = EvaluateToDouble(ref context, arguments[0]);
            double multiple = EvaluateToDouble(ref context, arguments[1]);
            target.SetNumber(ref context, ComputeDivision(ref context, number, multiple));
        }

        internal override double EvaluateNumber(ref FormulaCompiler.CalcContext context)
        {
            return ComputeDivision(ref context, EvaluateToDouble(ref context, arguments[0]), EvaluateToDouble(ref context, arguments[1]));
        }

        /// <summary>
        /// A multiple of 0 returns 0 without an error. Otherwise the ratio is rounded half away
        /// from zero and multiplied back. (10, 3) has ratio 3.33, which rounds to 3, giving 9.
        /// (-10, -3) gives 3 times -3 = -9. (-10, 3) has a negative ratio and sets Num, as does an
        /// error already present in the context.
        /// </summary>
        private double ComputeDivision(ref FormulaCompiler.CalcContext context, double number, double multiple)
        {
            if (multiple == 0d)
            {
                return 0d;
            }
            double ratio = number / multiple;
            // Enlarges the ratio by one double epsilon (2^-52) of itself, which lifts a quotient
            // that lands a rounding error below .5 onto or past the midpoint.
            ratio += 2.220446049250313e-16 * ratio;
            context.CheckNumber(ratio);
            if (!context.HasError() && ratio >= 0d)
            {
                // Rounds half away from zero, so a ratio of 2.5 becomes 3.
                ratio = context.Round(ratio, 0d, BetaHelper.RoundingMode.HalfAwayFromZero);
                return context.CheckNumber(ratio * multiple);
            }
            context.SetError(SpreadsheetGear.ValueError.Num);
            return 0d;
        }
    }

    /// <summary>
    /// Tests whether the integer part of a number is even. It uses Bit9 in place of Bit7 and
    /// produces a boolean.
    /// </summary>
    internal class IsEvenFunction : ComplexOperation
    {
        internal IsEvenFunction(FormulaCompiler compiler, CalcKind.NodeKind kind, Argument[] arguments, Argument operand)
            : base(compiler, kind, FunctionFlags.Bit9 | FunctionFlags.Bit14, arguments, operand)
        {
        }

        internal override void PrepareChild(ref FormulaCompiler.CalcContext context, IOperand result)
        {
            result.SetBoolean(EvaluateBool(ref context));
        }

        internal override void EmitError(ref FormulaCompiler.CalcContext context, int index, CellValue2 result)
        {
            double number = ReadNumber(ref context, context.GetOperands()[index]);
            result.SetBoolean(IsEvenValue(ref context, number));
        }

        internal override void EvaluateToValue(ref FormulaCompiler.CalcContext context, ref Worksheet.IValueSource target)
        {
            double number = EvaluateToDouble(ref context, arguments[0]);
            context.SetBoolean(ref target, IsEvenValue(ref context, number));
        }

        internal override bool EvaluateBool(ref FormulaCompiler.CalcContext context)
        {
            return IsEvenValue(ref context, EvaluateToDouble(ref context, arguments[0]));
        }

        /// <summary>
        /// Drops the sign, then tests the low bit of the floor. 4 and -4 give true, 3.7 floors to 3
        /// and gives false, and 2.9 floors to 2 and gives true. Every double above 2^53 is an even
        /// integer, so magnitudes above 1e16 return true without the test. CheckNumber is called
        /// only for its effect on the context.
        /// </summary>
        private bool IsEvenValue(ref FormulaCompiler.CalcContext context, double number)
        {
            number = Math.Abs(number);
            context.CheckNumber(number);
            if (number <= 1e+16)
            {
                if (((long)Math.Floor(number) & 1L) != 0L)
                {
                    return false;
                }
                return true;
            }
            return true;
        }
    }

    internal class IsOddFunction : ComplexOperation
    {
        internal IsOddFunction(FormulaCompiler compiler, CalcKind.NodeKind kind, Argument[] arguments, Argument operand)
            : base(compiler, kind, FunctionFlags.Bit9 | FunctionFlags.Bit14, arguments, operand)
        {
        }

        internal override void PrepareChild(ref FormulaCompiler.CalcContext context, IOperand result)
        {
            result.SetBoolean(EvaluateBool(ref context));
        }

        internal override void EmitError(ref FormulaCompiler.CalcContext context, int index, CellValue2 result)
        {
            double number = ReadNumber(ref context, context.GetOperands()[index]);
            result.SetBoolean(IsOddValue(ref context, number));
        }

        internal override void EvaluateToValue(ref FormulaCompiler.CalcContext context, ref Worksheet.IValueSource target)
        {
            double number = EvaluateToDouble(ref context, arguments[0]);
            context.SetBoolean(ref target, IsOddValue(ref context, number));
        }

        internal override bool EvaluateBool(ref FormulaCompiler.CalcContext context)
        {
            return IsOddValue(ref context, EvaluateToDouble(ref context, arguments[0]));
        }

        /// <summary>
        /// Mirror of IsEvenValue: the low bit is set for odd values, and magnitudes above 1e16,
        /// which are all even, return false.
        /// </summary>
        private bool IsOddValue(ref FormulaCompiler.CalcContext context, double number)
        {
            number = Math.Abs(number);
            context.CheckNumber(number);
            if (number <= 1e+16)
            {
                if (((long)Math.Floor(number) & 1L) != 0L)
                {
                    return true;
                }
                return false;
            }
            return false;
        }
    }

    /// <summary>
    /// Moves a date serial by a whole number of months and clamps the day to the target month's
    /// length.
    /// </summary>
    internal class EDateFunction : SimpleFunctionBase
    {
        internal EDateFunction(FormulaCompiler compiler, CalcKind.NodeKind kind, Argument[] arguments, Argument operand, bool date1904)
            : base(compiler, kind, FunctionFlags.Bit7 | FunctionFlags.Bit14, arguments, operand, date1904)
        {
        }

        internal override void PrepareChild(ref FormulaCompiler.CalcContext context, IOperand result)
        {
            ((CellValue2)result).SetValue(EvaluateNumber(ref context));
        }

        internal override void EmitError(ref FormulaCompiler.CalcContext context, int index, CellValue2 result)
        {
            double startDate = ReadNumber(ref context, context.GetOperands()[index]);
            double months = ReadNumber(ref context, context.GetOperands()[index + 1]);
            result.SetValue(ComputeEDate(ref context, startDate, months));
        }

        internal override void EvaluateToValue(ref FormulaCompiler.CalcContext context, ref Worksheet.IValueSource target)
        {
            double startDate = EvaluateToDouble(ref context, arguments[0]);
            double months = EvaluateToDouble(ref context, arguments[1]);
            target.SetNumber(ref context, ComputeEDate(ref context, startDate, months));
        }

        internal override double EvaluateNumber(ref FormulaCompiler.CalcContext context)
        {
            return ComputeEDate(ref context, EvaluateToDouble(ref context, arguments[0]), EvaluateToDouble(ref context, arguments[1]));
        }

        /// <summary>
        /// An invalid start serial sets Num. The calculation below runs only while the context has
        /// no error; otherwise the input serial is returned through CheckNumber.
        /// </summary>
        private double ComputeEDate(ref FormulaCompiler.CalcContext context, double startDate, double months)
        {
            bool date1904 = Flag;
            if (!DateUtils.IsValidSerial(startDate, date1904))
            {
                context.SetError(SpreadsheetGear.ValueError.Num);
            }
            if (!context.HasError())
            {
                DateUtils date = default(DateUtils);
                date.SetSerial(startDate, date1904);
                // Makes the month zero-based (0 to 11) so the year carry below can use division by
                // 12.
                int month = date.GetMonth() - 1;
                int day = date.GetDay();
                int year = date.GetYear();
                bool fromDayZero = false;
                // The decoded date January 0, 1900 is replaced by December 31, 1899, so month
                // shifts start from a real day. With months = 1, the month becomes 11+1 = 12,
                // which carries to January 1900 with day 31, the serial of 31 Jan 1900.
                if (month == 0 && day == 0 && year == 1900)
                {
                    month = 11;
                    day = 31;
                    year = 1899;
                    fromDayZero = true;
                }
                // The cast truncates fractional months toward zero, so 1.9 adds 1 and -1.9
                // subtracts 1.
                month += (int)months;
                // Floor division that also works for negatives. -1 gives (-12)/12 = -1, leaving
                // month 11 of the previous year. -13 gives -24/12 = -2, leaving month 11 two years
                // back. 13 gives 1, leaving month 1 of the next year.
                int yearOffset = (month >= 0 ? month : month - 11) / 12;
                month -= yearOffset * 12;
                year += yearOffset;
                month++;
                int lastDay;
                if (fromDayZero)
                {
                    // Reached when a day-zero start moves by 0 months. It returns serial 0 instead
                    // of a date in 1899.
                    if (month == 12 && day == 31 && year == 1899)
                    {
                        return 0d;
                    }
                    lastDay = BondFunctions.ExcelDaysInMonth(year, month);
                }
                else
                {
                    lastDay = BondFunctions.DaysInMonthOf(year, month);
                }
                // Clamps the day, so January 31 plus one month becomes the last day of February as
                // given by lastDay.
                if (day > lastDay)
                {
                    day = lastDay;
                }
                startDate = DateUtils.ToSerial(year, month, day, date1904);
                // Results before 1900, or with a negative serial, set Num.
                if (year < 1900 || startDate < 0d)
                {
                    context.SetError(SpreadsheetGear.ValueError.Num);
                    return 0d;
                }
            }
            return context.CheckNumber(startDate);
        }
    }

    /// <summary>
    /// Returns the serial of the last day of the month a given number of months away.
    /// </summary>
    internal class EOMonthFunction : SimpleFunctionBase
    {
        internal EOMonthFunction(FormulaCompiler compiler, CalcKind.NodeKind kind, Argument[] arguments, Argument operand, bool date1904)
            : base(compiler, kind, FunctionFlags.Bit7 | FunctionFlags.Bit14, arguments, operand, date1904)
        {
        }

        internal override void PrepareChild(ref FormulaCompiler.CalcContext context, IOperand result)
        {
            ((CellValue2)result).SetValue(EvaluateNumber(ref context));
        }

        internal override void EmitError(ref FormulaCompiler.CalcContext context, int index, CellValue2 result)
        {
            double startDate = ReadNumber(ref context, context.GetOperands()[index]);
            double months = ReadNumber(ref context, context.GetOperands()[index + 1]);
            result.SetValue(ComputeEOMonth(ref context, startDate, months));
        }

        internal override void EvaluateToValue(ref FormulaCompiler.CalcContext context, ref Worksheet.IValueSource target)
        {
            double startDate = EvaluateToDouble(ref context, arguments[0]);
            double months = EvaluateToDouble(ref context, arguments[1]);
            target.SetNumber(ref context, ComputeEOMonth(ref context, startDate, months));
        }

        internal override double EvaluateNumber(ref FormulaCompiler.CalcContext context)
        {
            return ComputeEOMonth(ref context, EvaluateToDouble(ref context, arguments[0]), EvaluateToDouble(ref context, arguments[1]));
        }

        /// <summary>
        /// Uses the same zero-based month and floor-division carry as ComputeEDate, but always
        /// takes the month's last day and has no day-zero case. For 15 Jan 2024 with months 1, the
        /// month is 0+1 = 1, the offset is 0, and the result is February 2024, whose last day comes
        /// from LeapMonthDays[2].
        /// </summary>
        private double ComputeEOMonth(ref FormulaCompiler.CalcContext context, double startDate, double months)
        {
            bool date1904 = Flag;
            if (!DateUtils.IsValidSerial(startDate, date1904))
            {
                context.SetError(SpreadsheetGear.ValueError.Num);
            }
            if (!context.HasError())
            {
                DateUtils date = default(DateUtils);
                date.SetSerial(startDate, date1904);
                int month = date.GetMonth() - 1 + (int)months;
                int yearOffset = (month >= 0 ? month : month - 11) / 12;
                month -= yearOffset * 12;
                int year = date.GetYear() + yearOffset;
                month++;
                // Year 1900 always takes its length from MonthDays, whatever DateUtils.IsLeapYear
                // returns for it.
                int lastDay = DateUtils.IsLeapYear(year) && year != 1900 ? BondFunctions.LeapMonthDays[month] : BondFunctions.MonthDays[month];
                startDate = DateUtils.ToSerial(year, month, lastDay, date1904);
                if (startDate < 0d || year < 1900)
                {
                    context.SetError(SpreadsheetGear.ValueError.Num);
                    return 0d;
                }
            }
            return context.CheckNumber(startDate);
        }
    }

    /// <summary>
    /// Week number of a date, with an optional return type choosing the week system and the
    /// starting weekday.
    /// </summary>
    internal class WeekNumFunction : SimpleFunctionBase
    {
        internal WeekNumFunction(FormulaCompiler compiler, CalcKind.NodeKind kind, Argument[] arguments, Argument operand, bool date1904)
            : base(compiler, kind, FunctionFlags.Bit7 | FunctionFlags.Bit14, arguments, operand, date1904)
        {
        }

        internal override void PrepareChild(ref FormulaCompiler.CalcContext context, IOperand result)
        {
            ((CellValue2)result).SetValue(EvaluateNumber(ref context));
        }

        internal override void EmitError(ref FormulaCompiler.CalcContext context, int index, CellValue2 result)
        {
            double serial = ReadNumber(ref context, context.GetOperands()[index]);
            // With only one argument the return type is 1. Otherwise the next operand is read as
            // an integer, falling back to 1.
            int returnType = GetChildCount() == 2 ? EvaluateNodeToIntWithDefault(ref context, context.GetOperands()[index + 1], 1d) : 1;
            result.SetValue(ComputeWeekNum(ref context, serial, returnType));
        }

        internal override void EvaluateToValue(ref FormulaCompiler.CalcContext context, ref Worksheet.IValueSource target)
        {
            double serial = EvaluateToDouble(ref context, arguments[0]);
            int returnType = GetChildCount() == 2 ? EvaluateToIntWithDefault(ref context, arguments[1], 1d) : 1;
            target.SetNumber(ref context, ComputeWeekNum(ref context, serial, returnType));
        }

        internal override double EvaluateNumber(ref FormulaCompiler.CalcContext context)
        {
            return ComputeWeekNum(ref context, EvaluateToDouble(ref context, arguments[0]), GetChildCount() == 2 ? EvaluateToIntWithDefault(ref context, arguments[1], 1d) : 1);
        }

        /// <summary>
        /// Validates the serial and return type, then numbers the week using either a simple count
        /// or, for type 21 only, a scheme that decides year boundaries from the weekday of January
        /// 1.
        /// </summary>
        private double ComputeWeekNum(ref FormulaCompiler.CalcContext context, double serial, int returnType)
        {
            bool date1904 = Flag;
            int firstWeekday = 0;
            bool validType = false;
            // Return types 1 to 21 pass only where weekTable holds something other than -1, which
            // means 1, 2, 11 to 17, and 21. The table value is the weekday on which a week starts.
            if (DateUtils.IsValidSerial(serial, date1904) && returnType >= 1 && returnType <= 21)
            {
                sbyte entry = weekTable[returnType];
                firstWeekday = entry;
                validType = entry != -1;
            }
            if (!validType)
            {
                context.SetError(SpreadsheetGear.ValueError.Num);
            }
            if (!context.HasError())
            {
                int week = 0;
                int serialDay = (int)serial;
                // Return type 21 uses the second scheme below; every other accepted type uses the
                // first.
                bool firstSystem = !(returnType == 21);
                DateUtils date = default(DateUtils);
                date.SetSerial(serial, date1904);
                int year = date.GetYear();
                int weekday = date.GetWeekday();
                // yearStart is the serial of January 1 of the date's year, and dayOfYear counts
                // from 0 at that day.
                int yearStart = DateUtils.ToSerial(year, 1, 1, date1904);
                int dayOfYear = (int)serial - yearStart;
                // Reuses date to read January 1's weekday. The input date's weekday was captured
                // just above.
                date.SetSerial((double)yearStart, date1904);
                int startWeekday = date.GetWeekday();
                if (firstSystem)
                {
                    week = dayOfYear / 7 + 1;
                    if (serialDay < 1)
                    {
                        // Serial 0 gets week 0 when weeks start on weekday value 1, and week 1
                        // otherwise.
                        week = firstWeekday == 1 ? 0 : 1;
                    }
                    else
                    {
                        // Lifts both weekdays onto a scale starting at January 1's weekday, so the
                        // comparison ignores wrap-around. For example, with startWeekday 4 and
                        // firstWeekday 1 (now 8), dayOfYear 5 on weekday 2 (now 9) passes both
                        // tests, giving week 5/7+1+1 = 2.
                        if (firstWeekday < startWeekday)
                        {
                            firstWeekday += 7;
                        }
                        if (weekday < startWeekday)
                        {
                            weekday += 7;
                        }
                        if (firstWeekday > startWeekday && weekday >= firstWeekday)
                        {
                            week++;
                        }
                    }
                }
                else if (serialDay < 2)
                {
                    // In the second scheme, serials below 2 get a fixed last week, 53 in the 1904
                    // system and 52 otherwise.
                    week = date1904 ? 53 : 52;
                }
                else
                {
                    // Start of week 1 relative to January 1. startWeekday 1 gives +1, 5 gives -3,
                    // 6 gives +3 and 7 gives +2.
                    int firstWeekStart = yearStart + (startWeekday > 5 ? 12 - startWeekday : 5 - startWeekday) - 3;
                    week = (serialDay - firstWeekStart) / 7 + 1;
                    // Dates before week 1 belong to the previous year's last week. Serials below
                    // 10 get 52. Otherwise the week is 53 when January 1 falls on weekday 6, or on
                    // weekday 7 after a leap year, because && binds tighter than ||. All other
                    // cases get 52.
                    if (serialDay < firstWeekStart)
                    {
                        if (serialDay < 10)
                        {
                            week = 52;
                        }
                        else if (startWeekday == 6 || startWeekday == 7 && DateUtils.IsLeapYear(year - 1))
                        {
                            week = 53;
                        }
                        else
                        {
                            week = 52;
                        }
                    }
                    else if (dayOfYear >= 362)
                    {
                        switch (dayOfYear)
                        {
                            case 362:
                                if (!DateUtils.IsLeapYear(year) && weekday == 2)
                                {
                                    week = 1;
                                }
                                break;
                            case 363:
                                if (weekday == 2)
                                {
                                    week = 1;
                                }
                                else if (weekday == 3 && !DateUtils.IsLeapYear(year))
                                {
                                    week = 1;
                                }
                                break;
                            case 364:
                                if (DateUtils.IsLeapYear(year))
                                {
                                    if (weekday >= 2 && weekday <= 3)
                                    {
                                        week = 1;
                                    }
                                }
                                else if (weekday >= 2 && weekday <= 4)
                                {
                                    week = 1;
                                }
                                break;
                            case 365:
                                if (weekday >= 2 && weekday <= 4)
                                {
                                    week = 1;
                                }
                                break;
                        }
                    }
                }
                return context.CheckNumber((double)week);
            }
            return 0d;
        }

        /// <summary>
        /// Indexed by return type; -1 rejects that type and any other value is the first weekday.
        /// Index 0 is never read because of the range check above.
        /// </summary>
        private static sbyte[] weekTable = new sbyte[] { -1, 1, 2, -1, -1, -1, -1, -1, -1, -1, -1, 2, 3, 4, 5, 6, 7, 1, -1, -1, -1, 2 };
    }

    internal partial struct DateValue
    {
        /// <summary>
        /// Largest serial accepted by the validity checks, counted in the 1900 system.
        /// </summary>
        internal const int MaxSerial = 2958465;
        internal const int Epoch1904Days = 1462;
        /// <summary>
        /// Stored in 1900-system terms; SerialNumber subtracts Epoch1904Days when date1904 is set.
        /// </summary>
        private int serial;
        private DateState flags;
        private int day;
        private int month;
        private int year;
        private bool date1904;
        /// <summary>
        /// Day counts used by DecomposeSerial: a century with 24 leap years, one with 25, a
        /// four-year block, a 400-year cycle and a leap year.
        /// </summary>
        private const int DaysIn100Years = 36524;
        private const int DaysPerCenturyLeap = 36525;
        private const int DaysIn4Years = 1461;
        private const int DaysIn400Years = 146097;
        private const int DaysPerLeapYear = 366;

        /// <summary>
        /// Converts the stored serial to the workbook's date system by subtracting Epoch1904Days in
        /// 1904 mode.
        /// </summary>
        internal int SerialNumber
        {
            get
            {
                EnsureSerial();
                if (!date1904)
                {
                    return serial;
                }
                return serial - Epoch1904Days;
            }
        }

        internal int DayOfMonth
        {
            get
            {
                EnsureDate();
                return day;
            }
        }

        /// <summary>
        /// Length of the current month under the spreadsheet leap rule, so February 1900 counts 29
        /// days.
        /// </summary>
        internal int MonthLength
        {
            get
            {
                EnsureDate();
                return DaysInMonth2(month, year);
            }
        }

        /// <summary>
        /// Returns the table length except for February in a year IsExcelLeapYear accepts, which
        /// gets 29.
        /// </summary>
        internal static int DaysInMonth2(int month, int year)
        {
            if (month != 2 || !IsExcelLeapYear(year))
            {
                return DaysInMonth[month];
            }
            return 29;
        }

        /// <summary>
        /// Same as DaysInMonth2 but with the Gregorian rule, so February 1900 gets the table value.
        /// </summary>
        internal static int DaysInMonthStrict(int month, int year)
        {
            if (month != 2 || !IsLeapYear(year))
            {
                return DaysInMonth[month];
            }
            return 29;
        }

        internal int Month
        {
            get
            {
                EnsureDate();
                return month;
            }
        }

        internal int Year
        {
            get
            {
                EnsureDate();
                return year;
            }
        }

        /// <summary>
        /// Gregorian rule: divisible by 4, and not a century unless divisible by 400. So 2000 is
        /// leap and 1900 is not.
        /// </summary>
        internal static bool IsLeapYear(int year)
        {
            return (year & 3) == 0 && (year % 100 != 0 || year % 400 == 0);
        }

        /// <summary>
        /// Every fourth year up to 2096 is leap, 1900 included. From 2100 on the Gregorian rule
        /// applies, so 2100 is not leap and 2400 is.
        /// </summary>
        internal static bool IsExcelLeapYear(int year)
        {
            return (year & 3) == 0 && (year <= 2096 || year % 100 != 0 || year % 400 == 0);
        }

        /// <summary>
        /// Two-digit years map to 2000 to 2029 below 30 and to 1930 to 1999 otherwise, so 29
        /// becomes 2029 and 30 becomes 1930. The earliest year allowed is 1900, or 1904 in the 1904
        /// system. February 29 passes only in years IsExcelLeapYear accepts.
        /// </summary>
        internal static bool IsValidDate(int year, int month, int day, bool date1904)
        {
            if (year < 100 && year >= 0)
            {
                year += year < 30 ? 2000 : 1900;
            }
            if (year < (date1904 ? 1904 : 1900) || year > 9999 || month < 1 || month > 12 || day < 1)
            {
                return false;
            }
            return day <= DaysInMonth[month] || month == 2 && day == 29 && IsExcelLeapYear(year);
        }

        /// <summary>
        /// Subtracts Epoch1904Days in 1904 mode, then requires 1 to MaxSerial inclusive.
        /// </summary>
        internal static bool IsValidSerial(int serialNumber, bool date1904)
        {
            if (date1904)
            {
                serialNumber -= Epoch1904Days;
            }
            return serialNumber >= 1 && !(serialNumber > MaxSerial);
        }

        /// <summary>
        /// Adds Epoch1904Days in 1904 mode, then requires 1 to MaxSerial inclusive.
        /// </summary>
        internal static bool IsValidSerialRange(double serialNumber, bool date1904)
        {
            if (date1904)
            {
                serialNumber += Epoch1904Days;
            }
            return serialNumber >= 1d && serialNumber <= MaxSerial;
        }

        /// <summary>
        /// Adds Epoch1904Days in 1904 mode. The range is 0 up to but not including MaxSerial+1, so
        /// serial 0 and fractions of the last day pass.
        /// </summary>
        internal static bool IsValidSerialDouble(double serialNumber, bool date1904)
        {
            if (date1904)
            {
                serialNumber += Epoch1904Days;
            }
            return serialNumber >= 0d && serialNumber < MaxSerial + 1;
        }

        /// <summary>
        /// Conditional("DEBUG") removes calls to this method from builds that do not define DEBUG.
        /// </summary>
        [Conditional("DEBUG")]
        private void CheckInvariants()
        {
        }

        /// <summary>
        /// Orders the two dates by stored serial so the later one is the end. The default basis
        /// returns the plain serial difference.
        /// </summary>
        internal int DaysBetween(DateValue other, DayCountBasis basis)
        {
            DateValue start = this;
            DateValue end = other;
            if (serial > other.serial)
            {
                end = this;
                start = other;
            }
            switch (basis)
            {
                // US 30/360. Both days on the 31st become 30. A start on the 31st becomes 30. A
                // start on the 30th and an end on the 31st makes the end 30. A start on February's
                // last day becomes 30, and so does the end when it is also February's last day.
                // Leap years here follow the Gregorian IsLeapYear.
                case DayCountBasis.Thirty360Us:
                    int startDay = start.day;
                    int endDay = end.day;
                    if (startDay == 31 && endDay == 31)
                    {
                        startDay = 30;
                        endDay = 30;
                    }
                    else if (startDay == 31)
                    {
                        startDay = 30;
                    }
                    else if (startDay == 30 && endDay == 31)
                    {
                        endDay = 30;
                    }
                    else
                    {
                        bool startAtFebruaryEnd = start.month == 2 && startDay == (IsLeapYear(start.year) ? 29 : 28);
                        if (startAtFebruaryEnd && end.month == 2 && endDay == (IsLeapYear(end.year) ? 29 : 28))
                        {
                            startDay = 30;
                            endDay = 30;
                        }
                        else if (startAtFebruaryEnd)
                        {
                            startDay = 30;
                        }
                    }
                    // Each month counts 30 days and each year 360. For example, Feb 28 2023 to Mar
                    // 31 2023 moves the start to 30 and leaves the end at 31, giving 31+90 minus
                    // (30+60) = 31.
                    return endDay + end.month * 30 + end.year * 360 - (startDay + start.month * 30 + start.year * 360);
                default:
                    return end.serial - start.serial;
                // European 30/360. Each date's 31st becomes 30 on its own, with no February
                // adjustment.
                case DayCountBasis.Thirty360Eu:
                    int firstDay = start.day == 31 ? 30 : start.day;
                    return (end.day == 31 ? 30 : end.day) + end.month * 30 + end.year * 360 - (firstDay + start.month * 30 + start.year * 360);
            }
        }

        /// <summary>
        /// Splits a 1900-system serial into a year and a zero-based day of year. Serials 1 to 366
        /// are 1900, treated as 366 days long. The rest count from 1901: 400-year cycles, then a
        /// 25-leap century (1901 to 2000), then 24-leap centuries, then four-year blocks whose last
        /// year is leap, then up to three 365-day years. For example, 367 gives 1901 day 0, and
        /// 1462 gives 1904 day 0.
        /// </summary>
        private static int DecomposeSerial(int serialNumber, out int dayOfYear)
        {
            int years = 0;
            int count;
            int days = serialNumber - 1;
            if (days >= DaysPerLeapYear)
            {
                years++;
                days -= DaysPerLeapYear;
                if (days >= DaysIn400Years)
                {
                    count = days / DaysIn400Years;
                    years += count * 400;
                    days -= count * DaysIn400Years;
                }
                if (days >= DaysPerCenturyLeap)
                {
                    years += 100;
                    days -= DaysPerCenturyLeap;
                    // After the remainder of a 400-year cycle is taken, at most two of these
                    // 24-leap centuries remain, since the cycle is 25+24+24+24 leap years.
                    for (; days >= DaysIn100Years; days -= DaysIn100Years)
                    {
                        years += 100;
                    }
                }
                count = days / DaysIn4Years;
                years += count * 4;
                days -= count * DaysIn4Years;
                // Peels off at most three common years, so the remaining day count can run to 365
                // only in the leap year that closes the block.
                if (days >= 365)
                {
                    years++;
                    days -= 365;
                    if (days >= 365)
                    {
                        years++;
                        days -= 365;
                        if (days >= 365)
                        {
                            years++;
                            days -= 365;
                        }
                    }
                }
            }
            dayOfYear = days;
            return years + 1900;
        }
    }
}
