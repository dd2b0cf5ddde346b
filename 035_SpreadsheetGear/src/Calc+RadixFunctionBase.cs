/*
 * Converts between binary digit strings and other number bases. Base16Function holds the two
 * static helpers the other conversions share. ParseRadix reads a number or text as up to ten two's
 * complement digits of a given radix, and WriteRadix writes a value back as digits of another
 * radix. UnaryNumericFunction and RadixFunctionBase supply the evaluation paths (scalar,
 * element-wise from the operand stack, into a cell, or into text) and call an abstract
 * ComputeValue or FormatRadix. Bin2DecFunction returns the binary value as a number, and
 * Base16Function writes it in hexadecimal.
 */
using SpreadsheetGear;

internal partial class Calc
{
    internal abstract class UnaryNumericFunction : ValueWriter
    {
        /// <summary>
        /// Turns an already evaluated operand into the numeric result; callers evaluate the
        /// argument into the operand first.
        /// </summary>
        internal abstract double ComputeValue(ref EvalContext.EvalArgs args, ReadOptions operand);

        internal UnaryNumericFunction(EvalContext context, FormulaEvaluator.NodeKind kind, EvalResult[] arguments, EvalResult owner)
            : base(context, kind, FunctionFlags.ReturnsNumber | FunctionFlags.AcceptsArrays, arguments, owner)
        { }

        internal override void ApplyToOperand(ref EvalContext.EvalArgs args, ReadOptions operand)
        {
            ((IResultSink)operand).WriteNumber(EvaluateToNumber(ref args));
        }

        internal override void EvaluateAt(ref EvalContext.EvalArgs args, int index, IResultSink sink)
        {
            ReadOptions operand = args.Operands()[index];
            operand.VisitReversed(ref args);
            sink.WriteNumber(ComputeValue(ref args, operand));
        }

        internal override void EvaluateReference(ref EvalContext.EvalArgs args, ref Worksheet2.Cell cell)
        {
            // The argument is evaluated into a pushed slot and ComputeValue reads it; the slot is
            // popped after the cell is set, so the stack depth is left unchanged.
            if (!Arguments[0].IsArray())
            {
                args.PushSlot();
                ReadOptions slot = args.Top();
                Arguments[0].ApplyToOperand(ref args, slot);
                cell.SetNumber(ref args, ComputeValue(ref args, slot));
                args.PopSlot();
                return;
            }
            args.StoreError(ref cell, ValueError.Value);
        }

        /// <summary>
        /// Returns 0 with #VALUE set when the argument is an array; otherwise it evaluates into a
        /// temporary slot, which is popped once the value is computed.
        /// </summary>
        internal override double EvaluateToNumber(ref EvalContext.EvalArgs args)
        {
            if (!Arguments[0].IsArray())
            {
                args.PushSlot();
                ReadOptions slot = args.Top();
                Arguments[0].ApplyToOperand(ref args, slot);
                double value = ComputeValue(ref args, slot);
                args.PopSlot();
                return value;
            }
            args.SetError(ValueError.Value);
            return 0d;
        }
    }

    internal class Bin2DecFunction : UnaryNumericFunction
    {
        internal Bin2DecFunction(EvalContext context, FormulaEvaluator.NodeKind kind, EvalResult[] arguments, EvalResult owner)
            : base(context, kind, arguments, owner)
        { }

        internal override double ComputeValue(ref EvalContext.EvalArgs args, ReadOptions operand)
        {
            // Binary input is limited to -512..511, so 1111111111 returns -1 and 111111111 returns
            // 511.
            return args.CheckNumber(Base16Function.ParseRadix(ref args, operand, 2, -512L, 511L));
        }
    }

    internal abstract class RadixFunctionBase : ValueWriter
    {
        /// <summary>
        /// Implementations parse operand and write digits into result; places is 0 when only one
        /// argument was given.
        /// </summary>
        internal abstract void FormatRadix(ref EvalContext.EvalArgs args, ReadOptions operand, int places, ref SparseMap result);

        internal RadixFunctionBase(EvalContext context, FormulaEvaluator.NodeKind kind, EvalResult[] arguments, EvalResult owner)
            : base(context, kind, FunctionFlags.ReturnsText | FunctionFlags.AcceptsArrays, arguments, owner)
        { }

        internal override void ApplyToOperand(ref EvalContext.EvalArgs args, ReadOptions operand)
        {
            if (!Arguments[0].IsArray() && (ArgumentCount() != 2 || !Arguments[1].IsArray()))
            {
                // The first argument is evaluated into the same operand that later receives the
                // text. The shown FormatRadix overrides finish ParseRadix on the operand before
                // WriteRadix writes into operand.Text.
                Arguments[0].ApplyToOperand(ref args, operand);
                operand.VisitReversed(ref args);
                int places = 0;
                if (ArgumentCount() == 2)
                {
                    places = EvaluateInt32(ref args, Arguments[1]);
                }
                FormatRadix(ref args, operand, places, ref operand.Text);
                operand.EndText();
                return;
            }
            args.SetError(ValueError.Value);
        }

        internal override void EvaluateAt(ref EvalContext.EvalArgs args, int index, IResultSink sink)
        {
            ReadOptions operand = args.Operands()[index];
            operand.VisitReversed(ref args);
            int places = 0;
            if (ArgumentCount() == 2)
            {
                // Here places comes from ReadValue and is truncated by the int cast, so 4.9
                // becomes 4.
                places = (int)ReadValue(ref args, args.Operands()[index + 1]);
            }
            sink.BeginText();
            FormatRadix(ref args, operand, places, ref sink.Text);
        }

        internal override void EvaluateReference(ref EvalContext.EvalArgs args, ref Worksheet2.Cell cell)
        {
            if (!Arguments[0].IsArray() && (ArgumentCount() != 2 || !Arguments[1].IsArray()))
            {
                args.PushSlot();
                ReadOptions slot = args.Top();
                int places = 0;
                if (ArgumentCount() == 2)
                {
                    // Places is evaluated before the first argument is placed in the slot;
                    // EvaluateText does these two steps in the opposite order.
                    places = EvaluateInt32(ref args, Arguments[1]);
                }
                Arguments[0].ApplyToOperand(ref args, slot);
                FormatRadix(ref args, slot, places, ref slot.Text);
                args.StoreText(ref cell, ref slot.Text);
                args.PopSlot();
                return;
            }
            args.StoreError(ref cell, ValueError.Value);
        }

        internal override void EvaluateText(ref EvalContext.EvalArgs args, ref SparseMap result)
        {
            if (!Arguments[0].IsArray() && (ArgumentCount() != 2 || !Arguments[1].IsArray()))
            {
                args.PushSlot();
                ReadOptions slot = args.Top();
                int places = 0;
                Arguments[0].ApplyToOperand(ref args, slot);
                if (ArgumentCount() == 2)
                {
                    places = EvaluateInt32(ref args, Arguments[1]);
                }
                FormatRadix(ref args, slot, places, ref result);
                args.PopSlot();
                return;
            }
            args.SetError(ValueError.Value);
        }
    }

    internal class Base16Function : RadixFunctionBase
    {
        internal Base16Function(EvalContext context, FormulaEvaluator.NodeKind kind, EvalResult[] arguments, EvalResult owner)
            : base(context, kind, arguments, owner)
        { }

        internal override void FormatRadix(ref EvalContext.EvalArgs args, ReadOptions operand, int places, ref SparseMap result)
        {
            // A single argument allows places 0, meaning as many digits as needed; with two
            // arguments, places outside 1..10 gives #NUM before any parsing.
            if ((places > 0 && places <= 10) || ArgumentCount() == 1)
            {
                // The input is always read as binary, limited to ten bits in two's complement.
                double value = ParseRadix(ref args, operand, 2, -512L, 511L);
                WriteRadix(ref args, value, 16, places, ref result);
                return;
            }
            args.SetError(ValueError.Num);
        }

        /// <summary>
        /// Returns the decoded value, or 0 with an error set on args; min and max bound the decoded
        /// value, not the digit string.
        /// </summary>
        internal static double ParseRadix(ref EvalContext.EvalArgs args, ReadOptions operand, int radix, long min, long max)
        {
            // Kinds the switch does not handle go through VisitReversed and are dispatched again
            // until one of the listed kinds appears.
            while (true)
            {
                MatchKind kind = operand.GetKind();
                switch (kind)
                {
                    case MatchKind.Empty:
                        return 0d;
                    // A number is read by its decimal digits, each taken as one radix digit, so
                    // 1010 with radix 2 means ten; negatives and fractions give #NUM.
                    case MatchKind.Number:
                        {
                            int n = 0;
                            double weight = 1d;
                            double number = operand.GetNumber();
                            if (number < 0d)
                            {
                                args.SetError(ValueError.Num);
                                return 0d;
                            }
                            long digits = (long)number;
                            if (digits != number)
                            {
                                args.SetError(ValueError.Num);
                                return 0d;
                            }
                            number = 0d;
                            // A value at or above radix / 2 * 10^9 has a sign digit in the tenth
                            // place and is two's complement negative; for radix 2 that is any
                            // ten-digit number.
                            bool halfway = digits >= radix / 2 * 1000000000L;
                            // Digits are taken from the least significant end, at most ten; any
                            // left over keep digits above 0 and fail the check below with #NUM.
                            for (; n < 10 && digits > 0L; digits /= 10L, n++)
                            {
                                long radixDigit = digits % 10L;
                                if (radixDigit >= radix)
                                {
                                    args.SetError(ValueError.Num);
                                    return 0d;
                                }
                                // For a negative value every digit is complemented (radix - 1 -
                                // digit, with the sign digit taken within its lower half), and the
                                // sum s becomes -(s + 1). For example, 1111111111 gives s = 0 and
                                // returns -1, and 1000000000 gives s = 511 and returns -512.
                                if (n == 9 && radixDigit >= radix / 2)
                                {
                                    radixDigit -= radix / 2;
                                    radixDigit = radix / 2 - 1 - radixDigit;
                                    number += radixDigit * weight;
                                    number = -(number + 1d);
                                }
                                else if (halfway)
                                {
                                    radixDigit = radix - 1 - radixDigit;
                                    number += radixDigit * weight;
                                }
                                else
                                {
                                    number += radixDigit * weight;
                                }
                                weight *= radix;
                            }
                            if (digits > 0L || number < min || number > max)
                            {
                                args.SetError(ValueError.Num);
                                return 0d;
                            }
                            return args.CheckNumber(number);
                        }
                    case MatchKind.Text:
                        {
                            double weight = 1d;
                            SparseMap text = operand.GetText();
                            int numLeft = text.Length();
                            // Text longer than ten characters gives #NUM, and empty text decodes
                            // to 0.
                            if (numLeft > 10)
                            {
                                args.SetError(ValueError.Num);
                                return 0d;
                            }
                            double value = 0d;
                            if (numLeft != 0)
                            {
                                // Digits are looked up in the upper-case table, then the
                                // lower-case one, so A-F and a-f are both accepted; -1 means the
                                // character is not a digit.
                                char c = text.CharAt(0);
                                int digit = upperDigits.IndexOf(c, 0);
                                if (digit == -1)
                                {
                                    digit = lowerDigits.IndexOf(c, 0);
                                }
                                // Only a full ten-character string whose first digit is in the
                                // upper half of the radix is negative; an invalid first character
                                // yields -1 here and is rejected inside the loop.
                                bool halfway = numLeft == 10 && !(digit < radix / 2);
                                while (numLeft-- > 0)
                                {
                                    // Characters are read right to left, so weight grows from 1 by
                                    // a factor of radix and the sign character at index 0 comes
                                    // last. For example, 1000000001 in radix 2 sums its
                                    // complemented digits to 510 and returns -511.
                                    c = text.CharAt(numLeft);
                                    digit = upperDigits.IndexOf(c, 0);
                                    if (digit == -1)
                                    {
                                        digit = lowerDigits.IndexOf(c, 0);
                                    }
                                    if (digit == -1 || digit >= radix)
                                    {
                                        args.SetError(ValueError.Num);
                                        return 0d;
                                    }
                                    if (numLeft == 0 && halfway)
                                    {
                                        digit -= radix / 2;
                                        digit = radix / 2 - 1 - digit;
                                        value += digit * weight;
                                        value = -(value + 1d);
                                    }
                                    else if (halfway)
                                    {
                                        digit = radix - 1 - digit;
                                        value += digit * weight;
                                    }
                                    else
                                    {
                                        value += digit * weight;
                                    }
                                    weight *= radix;
                                }
                            }
                            // Unlike the number case, the text result is returned without
                            // args.CheckNumber.
                            if (value < min || value > max)
                            {
                                args.SetError(ValueError.Num);
                                return 0d;
                            }
                            return value;
                        }
                    // Booleans give #VALUE, and an error operand passes its own error on.
                    case MatchKind.Boolean:
                        args.SetError(ValueError.Value);
                        return 0d;
                    case MatchKind.Error:
                        args.SetError(operand.GetError());
                        return 0d;
                }
                operand.VisitReversed(ref args);
            }
        }

        /// <summary>
        /// Writes value into builder as upper-case digits: with places &gt; 0 exactly places
        /// digits, padded with zeros on the left; with places 0 only as many as needed, at least
        /// one and at most ten.
        /// </summary>
        internal static void WriteRadix(ref EvalContext.EvalArgs args, double value, int radix, int places, ref SparseMap builder)
        {
            args.CheckNumber(value);
            // The cast truncates toward zero, so 5.9 is written as 5.
            long remaining = (long)value;
            bool negative = false;
            if (remaining < 0L)
            {
                negative = true;
                places = 10; // negatives are always written at full width
                // -(remaining + 1) is the complement magnitude; writing each digit as radix - 1 -
                // digit then gives two's complement, so -1 in radix 16 becomes FFFFFFFFFF.
                remaining = -(remaining + 1L);
            }
            int n = places > 0 ? places : 10;
            builder.SetLength(n);
            // Digits fill the buffer from the right. With places 0, the n == 10 test forces one
            // pass so that 0 is written as 0; for example, 5 in radix 2 writes 101 in the last
            // three positions.
            for (; n > 0 && (places > 0 || (remaining > 0L || n == 10)); remaining /= radix)
            {
                n--;
                int radixDigit = (int)(remaining % radix);
                if (negative)
                {
                    radixDigit = radix - 1 - radixDigit;
                }
                builder.SetCharAt(n, upperDigits.CharAt(radixDigit));
            }
            // A remainder after the loop means the value needs more digits than allowed; for
            // example, 5 in radix 2 with places 2 leaves 1 and gives #NUM.
            if (remaining > 0L)
            {
                args.SetError(ValueError.Num);
            }
            // With places 0 the unused leading positions are dropped by keeping the last 10 - n
            // characters.
            if (places == 0 && n > 0)
            {
                builder.KeepLast(10 - n);
            }
        }

        /// <summary>
        /// Digit lookup tables in which a character's index is its digit value; WriteRadix takes
        /// its output characters from the upper-case table.
        /// </summary>
        private static SparseMap upperDigits = new SparseMap("0123456789ABCDEF");
        private static SparseMap lowerDigits = new SparseMap("0123456789abcdef");
    }
}
