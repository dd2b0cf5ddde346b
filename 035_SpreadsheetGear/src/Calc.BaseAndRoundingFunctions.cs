/*
 * Implements a group of worksheet functions: writing a number as digits in a radix, reading radix
 * digits back into a number, reading Roman numerals, rounding to a multiple, week numbers, day
 * differences between dates, the first code point of a text, the character for a code, and a
 * ranged sum over Calc.ឫ.ᜀ. Each class exposes the same entry points: EvaluateScalar,
 * EvaluateElement for one array element, EvaluateToResult for a cell, and the double-returning
 * __neaa93b72becc065d0664707f override. Each entry point fetches its arguments and then hands them
 * to a single static or private core method. For an element, the arguments sit in consecutive
 * args.ᜧ() slots starting at index. Core methods report failures by passing a ValueError to
 * args.ᜀ.
 */
using System;
using SpreadsheetGear;

internal partial class Calc
{
    internal sealed partial class BaseFunction : Calc.ValueWriter
    {
        /// <summary>
        /// Takes a slot with args.gvu()/args.ᜍ(), builds the digit text in value.foi, hands it to
        /// the cell through args.ᜀ, and ends with args.gvq(). The third argument is optional, so
        /// with two arguments minLength is 0 and no padding happens.
        /// </summary>
        internal override void EvaluateResult(ref global::EvalContext.EvalArgs args, ref Worksheet2.Cell cell)
        {
            args.gvu();
            ReadOptions value = args.ᜍ();
            value.fos();
            Calc.BaseFunction.WriteRadixDigits(ref args, Calc.EvaluateDouble(ref args, fqn[0]), Calc.EvaluateInt(ref args, fqn[1]), base.ᜎ() > 2 ? Calc.EvaluateInt(ref args, fqn[2]) : 0, ref value.foi);
            args.ᜀ(ref cell, ref value.foi);
            args.gvq();
        }

        internal override void EvaluateText(ref global::EvalContext.EvalArgs args, ref SparseMap text)
        {
            // text.ᜈ() runs before any digit is written. Only after that does WriteRadixDigits
            // write into text, so the digits of this call are not mixed with earlier content.
            text.ᜈ();
            Calc.BaseFunction.WriteRadixDigits(ref args, Calc.EvaluateDouble(ref args, fqn[0]), Calc.EvaluateInt(ref args, fqn[1]), base.ᜎ() > 2 ? Calc.EvaluateInt(ref args, fqn[2]) : 0, ref text);
        }

        /// <summary>
        /// Shared by EvaluateResult and EvaluateText. The number is truncated to a long, then
        /// written most-significant digit first, using 0-9 and A-Z. Example: 255 in radix 16 gives
        /// remainders 15 and 15, so the text is "FF". With minLength 4, the result is "00FF".
        /// </summary>
        internal static void WriteRadixDigits(ref global::EvalContext.EvalArgs args, double number, int radix, int minLength, ref SparseMap text)
        {
            // Does nothing when args.gvf() is false. In that case no error is added and the text
            // is left as it is.
            if (args.gvf())
            {
                // The cast truncates toward zero, so 5.9 becomes 5, and -0.5 becomes 0 and passes
                // the range test.
                long remaining = (long)number;
                // The upper bound is 2^53, the first integer above which doubles no longer hold
                // every integer, so the truncated value matches the input's integer part. Radix
                // must be 2..36 because the digits run from 0 to Z. minLength must be 0..255.
                // Anything else gives #NUM.
                if (remaining >= 0L && remaining < 9007199254740992L && radix >= 2 && radix <= 36 && minLength >= 0 && minLength <= 255)
                {
                    // Input 0 never enters the loop, so no digit is written. With minLength 0 the
                    // output is then empty; otherwise it is minLength zeros.
                    while (remaining > 0L)
                    {
                        // Each pass takes the lowest remaining digit. Every digit is written at
                        // position 0, ahead of the earlier ones, so the final order runs from most
                        // to least significant.
                        long digit = remaining % (long)radix;
                        remaining /= (long)radix;
                        // Digit values 10..35 map to 'A'..'Z' (65 is 'A'). For example, digit 15
                        // gives 65 + 15 - 10 = 70, which is 'F'.
                        if (digit > 9L)
                        {
                            text.ᜁ(0, (char)(65L + digit - 10L));
                        }
                        else
                        {
                            text.ᜁ(0, (char)(48L + digit));
                        }
                    }
                    // Shorter results are filled with '0' characters at the front, up to
                    // minLength. A result that is already long enough is never cut down.
                    if (text.ᜇ() < minLength)
                    {
                        text.ᜀ(0, '0', minLength - text.ᜇ());
                        return;
                    }
                }
                else
                {
                    args.ᜀ(ValueError.Num);
                }
            }
        }
    }

    /// <summary>
    /// Reads a text of digits in a given radix (argument 2) and returns its value as a number.
    /// Array arguments are spread through EvaluateArray/EvaluateElement.
    /// </summary>
    internal sealed class BaseToDecimal : Calc.ValueWriter
    {
        internal BaseToDecimal(EvalContext context, FormulaEvaluator.NodeKind nodeKind, EvalResult[] arguments, EvalResult owner) : base(context, nodeKind, FunctionFlags.ReturnsNumber | FunctionFlags.AcceptsArrays, arguments, owner)
        {
        }

        /// <summary>
        /// The first argument is loaded into operand through base.ᜁ. The result of ParseBaseDigits
        /// is then written back into the same operand, replacing the input.
        /// </summary>
        internal override void EvaluateScalar(ref global::EvalContext.EvalArgs args, ReadOptions operand)
        {
            base.ᜁ(ref args, fqn[0], operand);
            ((Calc.IResultSink)operand).ᜀ(ref args, Calc.BaseToDecimal.ParseBaseDigits(ref args, operand, Calc.EvaluateInt(ref args, fqn[1])));
        }

        /// <summary>
        /// When array handling applies (base.ᜑ() or args.guy()), every argument is evaluated into
        /// its own slot first. If any of them is an array, the element-wise path runs. Otherwise
        /// the call falls back to the scalar path. ArabicFunction.EvaluateArray has the same
        /// structure.
        /// </summary>
        internal override void EvaluateArray(ref global::EvalContext.EvalArgs args, ReadOptions operand)
        {
            if (base.ᜑ() || args.guy())
            {
                bool savedState = args.gvv();
                // stackStart is recorded before the loop pushes slots. args.ᜪ() - stackStart is
                // then the number of slots added here, and that count is handed to args.ᜆ at the
                // end.
                int stackStart = args.ᜪ();
                bool hasArray = false;
                // Each argument gets a fresh slot from gvu/ᜍ, so the slots follow stackStart in
                // argument order.
                for (int i = 0; i < base.ᜎ(); i++)
                {
                    args.gvu();
                    ReadOptions value = args.ᜍ();
                    EvalResult argument = fqn[i];
                    // fpn() picks which of the two evaluation overrides fills the slot.
                    if (argument.fpn())
                    {
                        argument.__n425ca45b935a07a89990d32f(ref args, value);
                    }
                    else
                    {
                        argument.__n22961783c688a3947d7f4bb9(ref args, value);
                    }
                    // __n751bbac5556fdc1cdc5e32bb returns true for every index, so whether
                    // hasArray is set depends only on base.ᜄ.
                    if (__n751bbac5556fdc1cdc5e32bb(i) && base.ᜄ(ref args, argument, value))
                    {
                        hasArray = true;
                    }
                }
                // When args.gvf() is false, the value from args.gux() is stored in operand instead
                // of a result.
                if (args.gvf())
                {
                    if (hasArray)
                    {
                        // The element-wise pass is driven from slot stackStart + 1. The operand
                        // then copies its outcome from that same slot.
                        base.ᜁ(ref args, stackStart + 1, false);
                        operand.CopyFrom(ref args, args.ᜧ()[stackStart + 1], false);
                    }
                    else
                    {
                        EvaluateScalar(ref args, operand);
                    }
                }
                else
                {
                    operand.ᜃ(args.gux());
                }
                // Runs on every branch, so the slots pushed by the loop are released and
                // savedState is passed back to args.ᜀ before returning.
                args.ᜆ(args.ᜪ() - stackStart);
                args.ᜀ(savedState);
                return;
            }
            // Reached only when neither base.ᜑ() nor args.guy() holds, so no slots were pushed.
            EvaluateScalar(ref args, operand);
        }

        /// <summary>
        /// Every argument index counts for the array check in EvaluateArray.
        /// </summary>
        internal override bool __n751bbac5556fdc1cdc5e32bb(int index)
        {
            return true;
        }

        /// <summary>
        /// Slot index holds the digit text and slot index + 1 holds the radix. The radix is read
        /// with EvaluateCount here, while the scalar paths use EvaluateInt.
        /// </summary>
        internal override void EvaluateElement(ref global::EvalContext.EvalArgs args, int index, Calc.IResultSink sink)
        {
            base.ᜈ(ref args, args.ᜧ()[index]);
            sink.ᜀ(ref args, Calc.BaseToDecimal.ParseBaseDigits(ref args, args.ᜧ()[index], Calc.EvaluateCount(ref args, args.ᜧ()[index + 1])));
        }

        /// <summary>
        /// Fills a slot with the first argument, parses it with the radix from the second, and
        /// stores the number with SetNumberValidated. The gvq call balances the earlier gvu.
        /// </summary>
        internal override void EvaluateToResult(ref global::EvalContext.EvalArgs args, ref Worksheet2.Cell cell)
        {
            args.gvu();
            ReadOptions value = args.ᜍ();
            base.ᜁ(ref args, fqn[0], value);
            cell.SetNumberValidated(ref args, Calc.BaseToDecimal.ParseBaseDigits(ref args, value, Calc.EvaluateInt(ref args, fqn[1])));
            args.gvq();
        }

        /// <summary>
        /// Same steps as EvaluateToResult, but the number passes through args.ᜈ and is returned
        /// instead of being stored.
        /// </summary>
        internal override double __neaa93b72becc065d0664707f(ref global::EvalContext.EvalArgs args)
        {
            args.gvu();
            ReadOptions value = args.ᜍ();
            base.ᜁ(ref args, fqn[0], value);
            double result = Calc.BaseToDecimal.ParseBaseDigits(ref args, value, Calc.EvaluateInt(ref args, fqn[1]));
            args.gvq();
            return args.ᜈ(result);
        }

        /// <summary>
        /// Reads the digits from right to left, multiplying placeValue by radix at each step.
        /// Letters count 10..35 regardless of case. Example: "1f" in radix 16 reads 'F' as 15 × 1,
        /// then '1' as 1 × 16, giving 31. Whenever an error is reported, the method returns 0.
        /// </summary>
        internal static double ParseBaseDigits(ref global::EvalContext.EvalArgs args, ReadOptions operand, int radix)
        {
            if (args.gvf())
            {
                SparseMap text;
                // A numeric operand is first turned into its whole-number text, so 101.6 becomes
                // "102" under the "F0" format. That text is then parsed like any typed digit
                // string.
                if (operand.ᜫ())
                {
                    double number = operand.ᜱ();
                    // Negative numbers and numbers of 1E+20 or more give #NUM before any text is
                    // made.
                    if (number < 0.0 || number >= 1E+20)
                    {
                        args.ᜀ(ValueError.Num);
                        return 0.0;
                    }
                    // The "F0" text replaces the operand's value, so the text read from
                    // operand.foi below is this string.
                    operand.ᜁ(number.ToString("F0"));
                }
                else if (operand.ᜬ())
                {
                    // An operand that passes the ᜬ() test is rejected with #NUM without any text
                    // being read.
                    args.ᜀ(ValueError.Num);
                    return 0.0;
                }
                text = operand.foi;
                // Digit texts longer than 255 give #VALUE, and this check comes before the radix
                // is checked.
                if (text.ᜇ() > 255)
                {
                    args.ᜀ(ValueError.Value);
                    return 0.0;
                }
                // A radix outside 2..36 skips the loop and reaches the #NUM at the end.
                if (radix >= 2 && radix <= 36)
                {
                    double result = 0.0;
                    // placeValue is radix raised to the count of digits already read. Because it
                    // is a double, long inputs lose precision instead of overflowing.
                    double placeValue = 1.0;
                    int position = text.ᜇ();
                    int digit = 0;
                    // The post-decrement means position is already lowered when the body runs.
                    // After a complete scan it is -1; after a break it is 0 or more. An empty text
                    // also ends at -1 and returns 0.
                    while (position-- > 0)
                    {
                        // char.ToUpper lets 'a'..'z' share the 'A'..'Z' branch.
                        char c = char.ToUpper(text.ᜄ(position));
                        if (c >= '0' && c <= '9')
                        {
                            digit = (int)(c - '0');
                            if (digit < 0 || digit >= radix)
                            {
                                args.ᜀ(ValueError.Num);
                                break;
                            }
                        }
                        else if (c >= 'A' && c <= 'Z')
                        {
                            // This is c - 65 + 10, so 'A' is 10 and 'Z' is 35. A letter whose
                            // value is at or above the radix, such as 'G' in radix 16, gives #NUM.
                            digit = (int)(c - 'A' + '\n');
                            if (digit < 10 || digit >= radix)
                            {
                                args.ᜀ(ValueError.Num);
                                break;
                            }
                        }
                        else
                        {
                            args.ᜀ(ValueError.Value);
                            break;
                        }
                        // Zero digits add nothing, but placeValue still advances for them.
                        if (digit > 0)
                        {
                            result += (double)digit * placeValue;
                        }
                        placeValue *= (double)radix;
                    }
                    // Only a loop that ran to the end returns the sum. Any break leaves position
                    // at 0 or more and falls through to the #NUM below.
                    if (position < 0)
                    {
                        return result;
                    }
                }
                // This line is reached for a bad radix and after any break in the digit loop.
                args.ᜀ(ValueError.Num);
            }
            return 0.0;
        }
    }

    /// <summary>
    /// Turns Roman numeral text into a number. It uses the same scalar, array, element, cell and
    /// double entry points as BaseToDecimal, all built around ParseRomanNumeral.
    /// </summary>
    internal sealed class ArabicFunction : Calc.ValueWriter
    {
        internal ArabicFunction(EvalContext context, FormulaEvaluator.NodeKind nodeKind, EvalResult[] arguments, EvalResult owner) : base(context, nodeKind, FunctionFlags.ReturnsNumber | FunctionFlags.AcceptsArrays, arguments, owner)
        {
        }

        /// <summary>
        /// The argument is loaded into operand with base.ᜂ, and the parsed total is written back
        /// into the same operand.
        /// </summary>
        internal override void EvaluateScalar(ref global::EvalContext.EvalArgs args, ReadOptions operand)
        {
            base.ᜂ(ref args, fqn[0], operand);
            ((Calc.IResultSink)operand).ᜀ(ref args, Calc.ArabicFunction.ParseRomanNumeral(ref args, operand));
        }

        /// <summary>
        /// Has the same slot handling as BaseToDecimal.EvaluateArray: stackStart marks the first
        /// pushed slot, and the pushed count plus savedState are handed back on every branch.
        /// </summary>
        internal override void EvaluateArray(ref global::EvalContext.EvalArgs args, ReadOptions operand)
        {
            if (base.ᜑ() || args.guy())
            {
                bool savedState = args.gvv();
                int stackStart = args.ᜪ();
                bool hasArray = false;
                for (int i = 0; i < base.ᜎ(); i++)
                {
                    args.gvu();
                    ReadOptions value = args.ᜍ();
                    EvalResult argument = fqn[i];
                    if (argument.fpn())
                    {
                        argument.__n425ca45b935a07a89990d32f(ref args, value);
                    }
                    else
                    {
                        argument.__n22961783c688a3947d7f4bb9(ref args, value);
                    }
                    if (__n751bbac5556fdc1cdc5e32bb(i) && base.ᜄ(ref args, argument, value))
                    {
                        hasArray = true;
                    }
                }
                if (args.gvf())
                {
                    if (hasArray)
                    {
                        base.ᜁ(ref args, stackStart + 1, false);
                        operand.CopyFrom(ref args, args.ᜧ()[stackStart + 1], false);
                    }
                    else
                    {
                        EvaluateScalar(ref args, operand);
                    }
                }
                else
                {
                    operand.ᜃ(args.gux());
                }
                args.ᜆ(args.ᜪ() - stackStart);
                args.ᜀ(savedState);
                return;
            }
            EvaluateScalar(ref args, operand);
        }

        /// <summary>
        /// Every argument index takes part in the array check.
        /// </summary>
        internal override bool __n751bbac5556fdc1cdc5e32bb(int index)
        {
            return true;
        }

        /// <summary>
        /// The element comes from slot index. VisitReversed is called on it before parsing.
        /// </summary>
        internal override void EvaluateElement(ref global::EvalContext.EvalArgs args, int index, Calc.IResultSink sink)
        {
            ReadOptions value = args.ᜧ()[index];
            value.VisitReversed(ref args);
            sink.ᜀ(ref args, Calc.ArabicFunction.ParseRomanNumeral(ref args, value));
        }

        /// <summary>
        /// Writes the parsed numeral into the cell through SetNumberValidated, between a matching
        /// gvu and gvq.
        /// </summary>
        internal override void EvaluateToResult(ref global::EvalContext.EvalArgs args, ref Worksheet2.Cell cell)
        {
            args.gvu();
            ReadOptions value = args.ᜍ();
            base.ᜂ(ref args, fqn[0], value);
            cell.SetNumberValidated(ref args, Calc.ArabicFunction.ParseRomanNumeral(ref args, value));
            args.gvq();
        }

        internal override double __neaa93b72becc065d0664707f(ref global::EvalContext.EvalArgs args)
        {
            double result = 0.0;
            args.gvu();
            ReadOptions value = args.ᜍ();
            base.ᜂ(ref args, fqn[0], value);
            result = Calc.ArabicFunction.ParseRomanNumeral(ref args, value);
            args.gvq();
            return args.ᜈ(result);
        }

        /// <summary>
        /// Reads the text right to left. A letter at least as large as the largest value seen so
        /// far is added; a smaller letter is subtracted. Example: "XIV" reads V (+5), then I (1
        /// &lt; 5, so -1), then X (+10), giving 14. A leading '-' negates the total, so "-X" gives
        /// -10.
        /// </summary>
        internal static double ParseRomanNumeral(ref global::EvalContext.EvalArgs args, ReadOptions operand)
        {
            int total = 0;
            // The ᜄ kind passes operand.ᜧ() to args.ᜀ. The ᜀ kind returns 0 without an error. Any
            // kind other than ᜀ, ᜂ and ᜄ gives #VALUE.
            MatchKind kind = operand.ftn();
            switch (kind)
            {
                case MatchKind.ᜄ:
                    args.ᜀ(operand.ᜧ());
                    break;
                case MatchKind.ᜀ:
                    break;
                case MatchKind.ᜂ:
                    {
                        SparseMap text = operand.fol();
                        // position starts at the character count and is decremented before each
                        // read, so the first character read is the last one in the text.
                        int position = text.ᜇ();
                        bool seenDigit = false;
                        bool finished = false;
                        int lastValue = 0;
                        // Texts over 255 characters give #VALUE. An empty text returns 0 without
                        // an error.
                        if (position > 255)
                        {
                            args.ᜀ(ValueError.Value);
                            return 0.0;
                        }
                        if (position == 0)
                        {
                            return 0.0;
                        }
                        // seenDigit records that a numeral letter has been read. finished records
                        // that whitespace or '-' followed it, after which nothing but whitespace
                        // may appear further left.
                        while ((position = position - 1) >= 0)
                        {
                            char c = char.ToUpper(text.ᜄ(position));
                            // Whitespace at the right end, before any letter, is skipped.
                            // Whitespace after letters, such as the space in "X V", sets finished,
                            // so the X that follows breaks the loop and gives #VALUE.
                            if (char.IsWhiteSpace(c))
                            {
                                if (seenDigit)
                                {
                                    finished = true;
                                }
                            }
                            else if (c == '-')
                            {
                                // A '-' with no letter to its right, as in "-" or "X-", gives #NUM
                                // and then leaves the loop early.
                                if (!seenDigit)
                                {
                                    args.ᜀ(ValueError.Num);
                                    break;
                                }
                                if (finished)
                                {
                                    break;
                                }
                                // The total is negated at most once. A second '-' finds finished
                                // set and breaks, so "--X" ends in #VALUE.
                                total = -total;
                                finished = true;
                            }
                            else
                            {
                                if (finished)
                                {
                                    break;
                                }
                                // A result of -1 means c is not one of the seven letters in
                                // RomanDigits. That stops the scan, and the result is #VALUE.
                                int digitIndex = Calc.ArabicFunction.RomanDigits.ᜁ(c, 0);
                                if (digitIndex == -1)
                                {
                                    break;
                                }
                                int digitValue = Calc.ArabicFunction.RomanValues[digitIndex];
                                // lastValue holds the largest value added so far. Subtracted
                                // letters never raise it, so "IIX" reads X (+10), then I (-1),
                                // then I (-1), giving 8.
                                if (digitValue >= lastValue)
                                {
                                    total += digitValue;
                                    lastValue = digitValue;
                                }
                                else
                                {
                                    total -= digitValue;
                                }
                                seenDigit = true;
                            }
                        }
                        // A scan that finished without a break returns the total. Every break
                        // falls through to #VALUE, and that error is added after any #NUM reported
                        // above.
                        if (position < 0)
                        {
                            break;
                        }
                        // When this error is reported the method still returns the partial total
                        // gathered before the break, not 0.
                        args.ᜀ(ValueError.Value);
                        break;
                    }
                default:
                    args.ᜀ(ValueError.Value);
                    break;
            }
            return (double)total;
        }

        /// <summary>
        /// The letters sit at the same positions as their values in RomanValues. The index found in
        /// RomanDigits is used directly to read RomanValues.
        /// </summary>
        private static SparseMap RomanDigits = new SparseMap("IVXLCDM");

        /// <summary>
        /// The values go in the order of the letters in RomanDigits: I=1, V=5, X=10, L=50, C=100,
        /// D=500, M=1000.
        /// </summary>
        private static int[] RomanValues = new int[]
        {
            1,
            5,
            10,
            50,
            100,
            500,
            1000
        };
    }

    /// <summary>
    /// Rounds a number to a multiple of significance, with an optional mode argument. Every entry
    /// point calls RoundUpToMultiple, with significance defaulting to 1.0 and mode to 0.0 when
    /// those arguments are absent.
    /// </summary>
    internal class CeilingMathFunction : Calc.ValueWriter
    {
        internal CeilingMathFunction(EvalContext context, FormulaEvaluator.NodeKind nodeKind, EvalResult[] arguments, EvalResult owner) : base(context, nodeKind, FunctionFlags.ReturnsNumber | FunctionFlags.AcceptsArrays, arguments, owner)
        {
        }

        internal override void EvaluateScalar(ref global::EvalContext.EvalArgs args, ReadOptions operand)
        {
            ((Calc.IResultSink)operand).ᜁ(__neaa93b72becc065d0664707f(ref args));
        }

        internal override void EvaluateElement(ref global::EvalContext.EvalArgs args, int index, Calc.IResultSink sink)
        {
            // Slots index, index + 1 and index + 2 hold number, significance and mode. The
            // base.ᜎ() checks keep slots that were never supplied from being read.
            sink.ᜁ(this.RoundUpToMultiple(ref args, Calc.EvaluateNumeric(ref args, args.ᜧ()[index]), (base.ᜎ() >= 2) ? Calc.EvaluateNumericWithDefault(ref args, args.ᜧ()[index + 1], 1.0) : 1.0, (base.ᜎ() >= 3) ? Calc.EvaluateNumericWithDefault(ref args, args.ᜧ()[index + 2], 0.0) : 0.0));
        }

        internal override void EvaluateToResult(ref global::EvalContext.EvalArgs args, ref Worksheet2.Cell cell)
        {
            cell.SetNumber(ref args, this.RoundUpToMultiple(ref args, Calc.EvaluateDouble(ref args, fqn[0]), (base.ᜎ() >= 2) ? Calc.EvaluateDoubleWithDefault(ref args, fqn[1], 1.0) : 1.0, (base.ᜎ() >= 3) ? Calc.EvaluateDoubleWithDefault(ref args, fqn[2], 0.0) : 0.0));
        }

        internal override double __neaa93b72becc065d0664707f(ref global::EvalContext.EvalArgs args)
        {
            return this.RoundUpToMultiple(ref args, Calc.EvaluateDouble(ref args, fqn[0]), (base.ᜎ() >= 2) ? Calc.EvaluateDoubleWithDefault(ref args, fqn[1], 1.0) : 1.0, (base.ᜎ() >= 3) ? Calc.EvaluateDoubleWithDefault(ref args, fqn[2], 0.0) : 0.0);
        }

        /// <summary>
        /// Scales the number to units of |significance|, rounds the quotient with NumberMath, and
        /// scales back. Example: number 7, significance -3 gives quotient 2.333; the chosen
        /// rounding yields an integer n, and the result is 3n.
        /// FloorMathFunction.RoundDownToMultiple has the same steps with the two NumberMath calls
        /// swapped.
        /// </summary>
        private double RoundUpToMultiple(ref global::EvalContext.EvalArgs args, double number, double significance, double mode)
        {
            double result;
            // When args.gve() is true, no arithmetic is done and 0 is returned.
            if (args.gve())
            {
                result = 0.0;
            }
            else
            {
                // The sign of significance is dropped, so -3 and 3 give the same result.
                significance = Math.Abs(significance);
                double quotient = number / significance;
                double rounded;
                // Positive quotients, and any quotient when mode is 0, go through NumberMath.ᜁ.
                // Only a non-positive quotient with a nonzero mode uses NumberMath.ᜀ, so mode
                // changes the result only for negative numbers.
                if (quotient > 0.0 || mode == 0.0)
                {
                    rounded = Statistics.NumberMath.ᜁ(quotient);
                }
                else
                {
                    rounded = Statistics.NumberMath.ᜀ(quotient);
                }
                // A quotient that rounds to 0 returns 0 directly, without the scale-back step.
                if (rounded == 0.0)
                {
                    result = 0.0;
                }
                else
                {
                    rounded *= significance;
                    double magnitude = Math.Abs(rounded);
                    // The negated test is also true for NaN, so infinite and NaN products both
                    // become 0.
                    if (!(magnitude <= double.MaxValue))
                    {
                        // A nonzero magnitude below 2.2250738585072014E-308, the smallest normal
                        // double, also becomes 0, so subnormal results are never returned.
                        result = 0.0;
                    }
                    else if (magnitude < 2.2250738585072014E-308)
                    {
                        result = 0.0;
                    }
                    else
                    {
                        result = rounded;
                    }
                }
            }
            return result;
        }
    }

    /// <summary>
    /// Does the same as CeilingMathFunction, but calls RoundDownToMultiple, which uses the opposite
    /// NumberMath call for each sign case.
    /// </summary>
    internal class FloorMathFunction : Calc.ValueWriter
    {
        internal FloorMathFunction(EvalContext context, FormulaEvaluator.NodeKind nodeKind, EvalResult[] arguments, EvalResult owner) : base(context, nodeKind, FunctionFlags.ReturnsNumber | FunctionFlags.AcceptsArrays, arguments, owner)
        {
        }

        internal override void EvaluateScalar(ref global::EvalContext.EvalArgs args, ReadOptions operand)
        {
            ((Calc.IResultSink)operand).ᜁ(__neaa93b72becc065d0664707f(ref args));
        }

        internal override void EvaluateElement(ref global::EvalContext.EvalArgs args, int index, Calc.IResultSink sink)
        {
            sink.ᜁ(this.RoundDownToMultiple(ref args, Calc.EvaluateNumeric(ref args, args.ᜧ()[index]), (base.ᜎ() >= 2) ? Calc.EvaluateNumericWithDefault(ref args, args.ᜧ()[index + 1], 1.0) : 1.0, (base.ᜎ() >= 3) ? Calc.EvaluateNumericWithDefault(ref args, args.ᜧ()[index + 2], 0.0) : 0.0));
        }

        internal override void EvaluateToResult(ref global::EvalContext.EvalArgs args, ref Worksheet2.Cell cell)
        {
            cell.SetNumber(ref args, this.RoundDownToMultiple(ref args, Calc.EvaluateDouble(ref args, fqn[0]), (base.ᜎ() >= 2) ? Calc.EvaluateDoubleWithDefault(ref args, fqn[1], 1.0) : 1.0, (base.ᜎ() >= 3) ? Calc.EvaluateDoubleWithDefault(ref args, fqn[2], 0.0) : 0.0));
        }

        internal override double __neaa93b72becc065d0664707f(ref global::EvalContext.EvalArgs args)
        {
            return this.RoundDownToMultiple(ref args, Calc.EvaluateDouble(ref args, fqn[0]), (base.ᜎ() >= 2) ? Calc.EvaluateDoubleWithDefault(ref args, fqn[1], 1.0) : 1.0, (base.ᜎ() >= 3) ? Calc.EvaluateDoubleWithDefault(ref args, fqn[2], 0.0) : 0.0);
        }

        /// <summary>
        /// Identical to RoundUpToMultiple except for the pairing of the two NumberMath calls. The
        /// 0, non-finite and subnormal handling is the same.
        /// </summary>
        private double RoundDownToMultiple(ref global::EvalContext.EvalArgs args, double number, double significance, double mode)
        {
            double result;
            if (args.gve())
            {
                result = 0.0;
            }
            else
            {
                significance = Math.Abs(significance);
                double quotient = number / significance;
                double rounded;
                // Here positive quotients, and any quotient when mode is 0, use NumberMath.ᜀ; a
                // non-positive quotient with a nonzero mode uses NumberMath.ᜁ.
                if (quotient > 0.0 || mode == 0.0)
                {
                    rounded = Statistics.NumberMath.ᜀ(quotient);
                }
                else
                {
                    rounded = Statistics.NumberMath.ᜁ(quotient);
                }
                if (rounded == 0.0)
                {
                    result = 0.0;
                }
                else
                {
                    rounded *= significance;
                    double magnitude = Math.Abs(rounded);
                    if (!(magnitude <= double.MaxValue))
                    {
                        result = 0.0;
                    }
                    else if (magnitude < 2.2250738585072014E-308)
                    {
                        result = 0.0;
                    }
                    else
                    {
                        result = rounded;
                    }
                }
            }
            return result;
        }
    }

    /// <summary>
    /// Computes a week number for a date serial. The GetFlag() value picks the date system used by
    /// DateSpan. All three entry points read the first argument and call ComputeWeekNumber.
    /// </summary>
    internal class IsoWeekNumFunction : Calc.FunctionBase
    {
        internal IsoWeekNumFunction(EvalContext context, FormulaEvaluator.NodeKind nodeKind, EvalResult[] arguments, EvalResult owner, bool flag) : base(context, nodeKind, FunctionFlags.ReturnsNumber | FunctionFlags.AcceptsArrays, arguments, owner, flag)
        {
        }

        internal override void EvaluateScalar(ref global::EvalContext.EvalArgs args, ReadOptions operand)
        {
            ((Calc.IResultSink)operand).ᜁ(__neaa93b72becc065d0664707f(ref args));
        }

        /// <summary>
        /// The serial for the element is read from slot index through this.ᜅ, and the scalar paths
        /// use this.ᜃ.
        /// </summary>
        internal override void EvaluateElement(ref global::EvalContext.EvalArgs args, int index, Calc.IResultSink sink)
        {
            double serial = this.ᜅ(ref args, args.ᜧ()[index]);
            sink.ᜁ(this.ComputeWeekNumber(ref args, serial));
        }

        internal override void EvaluateToResult(ref global::EvalContext.EvalArgs args, ref Worksheet2.Cell cell)
        {
            double serial = this.ᜃ(ref args, fqn[0]);
            cell.SetNumber(ref args, this.ComputeWeekNumber(ref args, serial));
        }

        internal override double __neaa93b72becc065d0664707f(ref global::EvalContext.EvalArgs args)
        {
            return this.ComputeWeekNumber(ref args, this.ᜃ(ref args, fqn[0]));
        }

        /// <summary>
        /// Weeks are counted from firstWeekStart, a day near 1 January chosen by that day's weekday
        /// number. Days before it belong to the last week of the previous year, and the last four
        /// days of the year may be counted as week 1.
        /// </summary>
        private double ComputeWeekNumber(ref global::EvalContext.EvalArgs args, double serial)
        {
            bool calendarSystem = this.GetFlag();
            // A serial rejected by DateSpan.ᜁ for this date system gives #NUM. That error is then
            // seen through args.gve() below, which returns 0.
            if (!global::DateSpan.ᜁ(serial, calendarSystem))
            {
                args.ᜀ(ValueError.Num);
            }
            double result;
            if (args.gve())
            {
                result = 0.0;
            }
            else
            {
                int weekNumber = 0;
                // day is the serial truncated to a whole day. The same truncation gives dayOfYear,
                // the 0-based distance from 1 January, so 1 January is 0.
                int day = (int)serial;
                global::DateSpan date = default(global::DateSpan);
                date.ᜃ(serial, calendarSystem);
                int year = date.gnq();
                int weekday = date.gnp();
                int yearStart = global::DateSpan.ᜁ(year, 1, 1, calendarSystem);
                int dayOfYear = (int)serial - yearStart;
                date.ᜃ((double)yearStart, calendarSystem);
                int yearStartWeekday = date.gnp();
                // Serials 0 and 1 skip the calculation and get a fixed week: 53 when the flag is
                // set, otherwise 52.
                if (day < 2)
                {
                    weekNumber = (calendarSystem ? 53 : 52);
                }
                else
                {
                    // The offset from yearStart follows yearStartWeekday: 1 → +1, 2 → 0, 3 → -1, 4
                    // → -2, 5 → -3, 6 → +3, 7 → +2. For example, weekday 5 makes week 1 start
                    // three days before 1 January, and weekday 6 makes it start three days after.
                    int firstWeekStart = yearStart + ((yearStartWeekday > 5) ? (12 - yearStartWeekday) : (5 - yearStartWeekday)) - 3;
                    // Integer division truncates toward zero, so days 1 to 6 before firstWeekStart
                    // would also give week 1. The check below handles those days.
                    weekNumber = (day - firstWeekStart) / 7 + 1;
                    // Days before firstWeekStart belong to the previous year's last week. It is 53
                    // only when yearStartWeekday is 6, or is 7 and DateSpan.ᜂ(year - 1) holds;
                    // otherwise it is 52.
                    if (day < firstWeekStart)
                    {
                        // Serials below 10 always get 52 here, without the weekday test.
                        if (day < 10)
                        {
                            weekNumber = 52;
                        }
                        else if (yearStartWeekday == 6 || (yearStartWeekday == 7 && global::DateSpan.ᜂ(year - 1)))
                        {
                            weekNumber = 53;
                        }
                        else
                        {
                            weekNumber = 52;
                        }
                    }
                    else if (dayOfYear >= 362)
                    {
                        // Days 362 to 365 of the year, the last few, become week 1 when their
                        // weekday falls on the listed values. The accepted weekdays also depend on
                        // DateSpan.ᜂ(year). Other days keep the count from the division.
                        switch (dayOfYear)
                        {
                            // Day 362 becomes week 1 only with weekday 2 when DateSpan.ᜂ(year) is
                            // false.
                            case 362:
                                if (!global::DateSpan.ᜂ(year) && weekday == 2)
                                {
                                    weekNumber = 1;
                                    break;
                                }
                                break;
                            // Day 363 becomes week 1 with weekday 2, or with weekday 3 when
                            // DateSpan.ᜂ(year) is false.
                            case 363:
                                if (weekday != 2)
                                {
                                    if (weekday == 3 && !global::DateSpan.ᜂ(year))
                                    {
                                        weekNumber = 1;
                                    }
                                }
                                else
                                {
                                    weekNumber = 1;
                                }
                                break;
                            // Day 364 becomes week 1 with weekdays 2–3 when DateSpan.ᜂ(year)
                            // holds, or with weekdays 2–4 otherwise.
                            case 364:
                                if (global::DateSpan.ᜂ(year))
                                {
                                    if (weekday >= 2 && weekday <= 3)
                                    {
                                        weekNumber = 1;
                                    }
                                }
                                else if (weekday >= 2 && weekday <= 4)
                                {
                                    weekNumber = 1;
                                }
                                break;
                            // Day 365 becomes week 1 with weekdays 2–4.
                            case 365:
                                if (weekday >= 2 && weekday <= 4)
                                {
                                    weekNumber = 1;
                                }
                                break;
                        }
                    }
                }
                result = args.ᜈ((double)weekNumber);
            }
            return result;
        }
    }

    /// <summary>
    /// Returns the first date's whole-day value minus the second's, after each argument is coerced
    /// to a number. The GetFlag() value picks the date system used for the range checks.
    /// </summary>
    internal class DateDifference : Calc.FunctionBase
    {
        internal DateDifference(EvalContext context, FormulaEvaluator.NodeKind nodeKind, EvalResult[] arguments, EvalResult owner, bool flag) : base(context, nodeKind, FunctionFlags.ReturnsNumber | FunctionFlags.AcceptsArrays, arguments, owner, flag)
        {
        }

        /// <summary>
        /// operand holds the first argument and later receives the result. The second argument goes
        /// into a separate slot, released by args.gvq().
        /// </summary>
        internal override void EvaluateScalar(ref global::EvalContext.EvalArgs args, ReadOptions operand)
        {
            args.gvu();
            ReadOptions second = args.ᜍ();
            base.ᜂ(ref args, fqn[0], operand);
            base.ᜂ(ref args, fqn[1], second);
            ((Calc.IResultSink)operand).ᜀ(ref args, this.ComputeDifference(ref args, operand, second));
            args.gvq();
        }

        internal override void EvaluateElement(ref global::EvalContext.EvalArgs args, int index, Calc.IResultSink sink)
        {
            ReadOptions first = args.ᜧ()[index];
            first.VisitReversed(ref args);
            ReadOptions second = args.ᜧ()[index + 1];
            second.VisitReversed(ref args);
            sink.ᜀ(ref args, this.ComputeDifference(ref args, first, second));
        }

        /// <summary>
        /// Both slots are taken before either argument is evaluated. The method ends with
        /// args.gvn(), as __neaa93b72becc065d0664707f does, rather than the gvq used by the
        /// single-slot paths.
        /// </summary>
        internal override void EvaluateToResult(ref global::EvalContext.EvalArgs args, ref Worksheet2.Cell cell)
        {
            args.gvu();
            ReadOptions first = args.ᜍ();
            args.gvu();
            ReadOptions second = args.ᜍ();
            base.ᜂ(ref args, fqn[0], first);
            base.ᜂ(ref args, fqn[1], second);
            cell.SetNumberValidated(ref args, this.ComputeDifference(ref args, first, second));
            args.gvn();
        }

        internal override double __neaa93b72becc065d0664707f(ref global::EvalContext.EvalArgs args)
        {
            double result = 0.0;
            args.gvu();
            ReadOptions first = args.ᜍ();
            args.gvu();
            ReadOptions second = args.ᜍ();
            base.ᜂ(ref args, fqn[0], first);
            base.ᜂ(ref args, fqn[1], second);
            result = this.ComputeDifference(ref args, first, second);
            args.gvn();
            return args.ᜈ(result);
        }

        /// <summary>
        /// Goes through the loop once for first and once for second, rewriting each operand in
        /// place as a number. Only then does it check both values as dates and subtract them.
        /// Example: whole-day values 45000 and 44990 give 10.
        /// </summary>
        internal double ComputeDifference(ref global::EvalContext.EvalArgs args, ReadOptions first, ReadOptions second)
        {
            bool calendarSystem = this.GetFlag();
            double result = 0.0;
            double number = 0.0;
            ReadOptions current = first;
            // If first and second are the same object, the identity check at the bottom stops
            // after one pass, so a shared operand is coerced only once.
            while (args.gvf())
            {
                MatchKind kind = current.ftn();
                switch (kind)
                {
                    // This kind is stored as 0.
                    case MatchKind.ᜀ:
                        ((Calc.IResultSink)current).ᜁ(0.0);
                        break;
                    // For this kind, the DateSpan.ᜁ result is not used here. The range test after
                    // the loop calls it again on the stored value.
                    case MatchKind.ᜁ:
                        global::DateSpan.ᜁ(current.ᜱ(), calendarSystem);
                        break;
                    // A text starting with an apostrophe is passed to text.ᜋ with one less than
                    // its count. Then either args.ᜀ accepts the text, followed by fot(), or the
                    // text is parsed with args.ᜂ and the number is stored.
                    case MatchKind.ᜂ:
                        {
                            SparseMap text = current.fol();
                            if (text.ᜇ() >= 1 && text.ᜄ(0) == '\'')
                            {
                                text.ᜋ(text.ᜇ() - 1);
                            }
                            if (args.ᜀ(ref current.foi, ref current.foh))
                            {
                                current.fot();
                            }
                            else
                            {
                                number = args.ᜂ(ref text);
                                ((Calc.IResultSink)current).ᜁ(number);
                            }
                            break;
                        }
                    // The two outcomes of ᜰ() are stored as 1 and 0.
                    case MatchKind.ᜃ:
                        ((Calc.IResultSink)current).ᜁ((double)(current.ᜰ() ? 1 : 0));
                        break;
                    // For the ᜄ kind, operand.ᜧ() is passed to args.ᜀ, and that argument does not
                    // get a number.
                    case MatchKind.ᜄ:
                        args.ᜀ(current.ᜧ());
                        break;
                    // Any other kind gives #VALUE. The loop still moves on to the second operand
                    // while args.gvf() holds.
                    default:
                        args.ᜀ(ValueError.Value);
                        break;
                }
                // Reference equality here means the loop runs at most twice.
                if ((object)current == (object)second)
                {
                    break;
                }
                current = second;
            }
            // If args.gvf() is false by now, the result stays 0.
            if (args.gvf())
            {
                // Both values must pass DateSpan.ᜁ for this date system, or the result is #NUM.
                // The subtraction uses the NumberMath.ᜀ value of each, not the raw doubles.
                if (global::DateSpan.ᜁ(first.ᜱ(), calendarSystem) && global::DateSpan.ᜁ(second.ᜱ(), calendarSystem))
                {
                    result = Statistics.NumberMath.ᜀ(first.ᜱ()) - Statistics.NumberMath.ᜀ(second.ᜱ());
                }
                else
                {
                    args.ᜀ(ValueError.Num);
                }
            }
            return result;
        }
    }

    /// <summary>
    /// Returns the code of the first character of its text argument. A surrogate pair is read as
    /// one code. Every entry point ends in ReadCodePoint.
    /// </summary>
    internal class CodePoint : Calc.ValueWriter
    {
        internal CodePoint(EvalContext context, FormulaEvaluator.NodeKind nodeKind, EvalResult[] arguments, EvalResult owner) : base(context, nodeKind, FunctionFlags.ReturnsNumber | FunctionFlags.AcceptsArrays, arguments, owner)
        {
        }

        internal override void EvaluateScalar(ref global::EvalContext.EvalArgs args, ReadOptions operand)
        {
            fqn[0].ឆ(ref args, ref operand.foi);
            ((Calc.IResultSink)operand).ᜁ((double)Calc.CodePoint.ReadCodePoint(ref args, ref operand.foi));
        }

        internal override void EvaluateElement(ref global::EvalContext.EvalArgs args, int index, Calc.IResultSink sink)
        {
            ReadOptions value = args.ᜧ()[index];
            value.ftt(ref args);
            sink.ᜁ((double)Calc.CodePoint.ReadCodePoint(ref args, ref value.foi));
        }

        internal override void EvaluateToResult(ref global::EvalContext.EvalArgs args, ref Worksheet2.Cell cell)
        {
            args.gvu();
            ReadOptions value = args.ᜍ();
            fqn[0].ឆ(ref args, ref value.foi);
            cell.SetNumber(ref args, (double)Calc.CodePoint.ReadCodePoint(ref args, ref value.foi));
            args.gvq();
        }

        internal override double __neaa93b72becc065d0664707f(ref global::EvalContext.EvalArgs args)
        {
            args.gvu();
            ReadOptions value = args.ᜍ();
            fqn[0].ឆ(ref args, ref value.foi);
            int code = Calc.CodePoint.ReadCodePoint(ref args, ref value.foi);
            args.gvq();
            return (double)code;
        }

        /// <summary>
        /// Only the first one or two characters are read, and the rest of the text is ignored.
        /// </summary>
        private static int ReadCodePoint(ref global::EvalContext.EvalArgs args, ref SparseMap text)
        {
            int code = 0;
            // When text.ᜅ() is true, the result is #VALUE and 0 is returned.
            if (text.ᜅ())
            {
                args.ᜀ(ValueError.Value);
            }
            else
            {
                // A first char outside the surrogate range is returned as its UTF-16 value
                // unchanged, so "A" gives 65.
                code = (int)text.ᜄ(0);
                // 55296..57343 is the UTF-16 surrogate block, U+D800..U+DFFF. A char in this range
                // cannot stand for a character alone.
                if (code >= 55296 && code <= 57343)
                {
                    // A lone surrogate, or a first char that does not form a pair with the second,
                    // gives #VALUE. The unpaired surrogate value is then still returned.
                    if (text.ᜇ() < 2 || !char.IsSurrogatePair(text.ᜄ(0), text.ᜄ(1)))
                    {
                        args.ᜀ(ValueError.Value);
                    }
                    else
                    {
                        // The pair is combined by HeaderCodeMap.ᜀ and checked by HeaderCodeMap.ᜁ,
                        // the same check that CharacterFromCode.WriteCharacter applies to its
                        // input.
                        code = HeaderCodeMap.ᜀ(text.ᜄ(0), text.ᜄ(1));
                        ValueError valueError = HeaderCodeMap.ᜁ(code);
                        if (valueError != default(ValueError))
                        {
                            args.ᜀ(valueError);
                        }
                    }
                }
            }
            return code;
        }
    }

    /// <summary>
    /// Writes the character for a numeric code as text. It uses the same HeaderCodeMap check and
    /// conversion as CodePoint, in the other direction.
    /// </summary>
    internal class CharacterFromCode : Calc.ValueWriter
    {
        /// <summary>
        /// Unlike every other constructor in this file, this one passes FunctionFlags.ᜉ instead of
        /// FunctionFlags.ReturnsNumber, because the output is written as text.
        /// </summary>
        internal CharacterFromCode(EvalContext context, FormulaEvaluator.NodeKind nodeKind, EvalResult[] arguments, EvalResult owner) : base(context, nodeKind, FunctionFlags.ᜉ | FunctionFlags.AcceptsArrays, arguments, owner)
        {
        }

        internal override void EvaluateScalar(ref global::EvalContext.EvalArgs args, ReadOptions operand)
        {
            Calc.CharacterFromCode.WriteCharacter(ref args, ref operand.foi, this.ᜁ(ref args, fqn[0]));
        }

        internal override void EvaluateElement(ref global::EvalContext.EvalArgs args, int index, Calc.IResultSink sink)
        {
            ReadOptions value = args.ᜧ()[index];
            Calc.CharacterFromCode.WriteCharacter(ref args, ref value.foi, this.ᜃ(ref args, value));
        }

        internal override void EvaluateToResult(ref global::EvalContext.EvalArgs args, ref Worksheet2.Cell cell)
        {
            // The character is built in args.gub and then handed to the cell through args.ᜀ.
            Calc.CharacterFromCode.WriteCharacter(ref args, ref args.gub, this.ᜁ(ref args, fqn[0]));
            args.ᜀ(ref cell, ref args.gub);
        }

        internal override void EvaluateText(ref global::EvalContext.EvalArgs args, ref SparseMap text)
        {
            Calc.CharacterFromCode.WriteCharacter(ref args, ref text, this.ᜁ(ref args, fqn[0]));
        }

        /// <summary>
        /// A code that HeaderCodeMap.ᜁ rejects leaves text as it was and reports that error. An
        /// accepted code first calls text.ᜅ(0), then has HeaderCodeMap.ᜀ write the character.
        /// </summary>
        private static void WriteCharacter(ref global::EvalContext.EvalArgs args, ref SparseMap text, int code)
        {
            // default(ValueError) marks an accepted code. Any other value is passed to args.ᜀ
            // unchanged.
            ValueError valueError = HeaderCodeMap.ᜁ(code);
            if (valueError == default(ValueError))
            {
                text.ᜅ(0);
                HeaderCodeMap.ᜀ(ref text, code);
                return;
            }
            args.ᜀ(valueError);
        }
    }

    /// <summary>
    /// Takes a trial count, a probability and a lower bound, plus an optional upper bound. It
    /// returns a value built from Calc.ឫ.ᜀ: a single term with three arguments, or a sum over
    /// lower..upper with four.
    /// </summary>
    internal class BinomDistRangeFunction : Calc.ValueWriter
    {
        internal BinomDistRangeFunction(EvalContext context, FormulaEvaluator.NodeKind nodeKind, EvalResult[] arguments, EvalResult owner) : base(context, nodeKind, FunctionFlags.ReturnsNumber | FunctionFlags.AcceptsArrays, arguments, owner)
        {
        }

        internal override void EvaluateScalar(ref global::EvalContext.EvalArgs args, ReadOptions operand)
        {
            ((Calc.IResultSink)operand).ᜁ(this.ComputeCriticalTrials(ref args, this.ᜁ(ref args, fqn[0]), this.ᜃ(ref args, fqn[1]), this.ᜁ(ref args, fqn[2]), (base.ᜎ() == 4) ? this.ᜁ(ref args, fqn[3]) : 0));
        }

        internal override void EvaluateElement(ref global::EvalContext.EvalArgs args, int index, Calc.IResultSink sink)
        {
            sink.ᜁ(this.ComputeCriticalTrials(ref args, this.ᜃ(ref args, args.ᜧ()[index]), this.ᜅ(ref args, args.ᜧ()[index + 1]), this.ᜃ(ref args, args.ᜧ()[index + 2]), (base.ᜎ() == 4) ? this.ᜃ(ref args, args.ᜧ()[index + 3]) : 0));
        }

        internal override void EvaluateToResult(ref global::EvalContext.EvalArgs args, ref Worksheet2.Cell cell)
        {
            // The optional fourth argument uses the this.ᜁ overload with a 0.0 default. With three
            // arguments, upper is 0 and is never checked.
            cell.SetNumberValidated(ref args, this.ComputeCriticalTrials(ref args, this.ᜁ(ref args, fqn[0]), this.ᜃ(ref args, fqn[1]), this.ᜁ(ref args, fqn[2]), (base.ᜎ() == 4) ? this.ᜁ(ref args, fqn[3], 0.0) : 0));
        }

        internal override double __neaa93b72becc065d0664707f(ref global::EvalContext.EvalArgs args)
        {
            return args.ᜈ(this.ComputeCriticalTrials(ref args, this.ᜁ(ref args, fqn[0]), this.ᜃ(ref args, fqn[1]), this.ᜁ(ref args, fqn[2]), (base.ᜎ() == 4) ? this.ᜁ(ref args, fqn[3], 0.0) : 0));
        }

        /// <summary>
        /// With four arguments it takes the difference of two calls with flag true, at upper and at
        /// lower - 1. When that difference loses precision, it adds up flag-false terms instead.
        /// Example: trials 10, lower 3, upper 6 subtracts the value at 2 from the value at 6.
        /// </summary>
        internal double ComputeCriticalTrials(ref global::EvalContext.EvalArgs args, int trials, double probability, int lower, int upper)
        {
            // Needs 0 ≤ trials < int.MaxValue, probability in [0, 1] and 0 ≤ lower ≤ trials. Any
            // violation gives #NUM and 0.
            if (trials < 0 || trials >= 2147483647 || probability < 0.0 || probability > 1.0 || lower < 0 || lower > trials)
            {
                args.ᜀ(ValueError.Num);
                return 0.0;
            }
            // With four arguments, upper must lie in lower..trials, so upper == lower is allowed.
            if (base.ᜎ() == 4 && (upper < lower || upper > trials))
            {
                args.ᜀ(ValueError.Num);
                return 0.0;
            }
            // With three arguments, lower is passed with the flag false and upper is not used.
            if (base.ᜎ() == 3)
            {
                return Calc.ឫ.ᜀ(ref args, lower, trials, probability, false);
            }
            // When lower is 0 there is nothing to subtract, and the flag-true value at upper is
            // returned directly.
            if (lower == 0)
            {
                return Calc.ឫ.ᜀ(ref args, upper, trials, probability, true);
            }
            // Subtracting two nearly equal values cancels their leading digits. That is why the
            // check below replaces this result when it is under 1% of the larger of the two.
            double upperCdf = Calc.ឫ.ᜀ(ref args, upper, trials, probability, true);
            double lowerCdf = Calc.ឫ.ᜀ(ref args, lower - 1, trials, probability, true);
            double result = upperCdf - lowerCdf;
            // In the fallback, the sum starts from whichever endpoint term is larger and walks
            // toward the other endpoint. Example: lower 3, upper 6 with a larger term at 6 starts
            // at term(6) and adds 5, 4, 3. Otherwise it starts at term(3) and adds 4, 5, 6.
            if (result < 0.01 * Math.Max(upperCdf, lowerCdf))
            {
                double upperMass = Calc.ឫ.ᜀ(ref args, upper, trials, probability, false);
                double lowerMass = Calc.ឫ.ᜀ(ref args, lower, trials, probability, false);
                int position = lower + 1;
                int end = upper;
                int step = 1;
                result = lowerMass;
                // A strictly larger upper term reverses the direction. On a tie, the walk starts
                // from lower.
                if (upperMass > lowerMass)
                {
                    position = upper - 1;
                    end = lower;
                    step = -1;
                    result = upperMass;
                }
                // Each step adds term(position) while it exceeds 1E-16 times the running sum. A
                // smaller or NaN term ends the walk before the far endpoint is reached.
                while ((step == 1) ? (position <= end) : (position >= end))
                {
                    double term = Calc.ឫ.ᜀ(ref args, position, trials, probability, false);
                    if (!(term > 1.0000000000000001E-16 * result))
                    {
                        break;
                    }
                    result += term;
                    position += step;
                }
            }
            return result;
        }
    }

    internal sealed partial class FirstArgumentValue : Calc.ValueWriter
    {
        /// <summary>
        /// The result comes from args.gvc applied to the first argument's numeric value.
        /// </summary>
        internal FirstArgumentValue(EvalContext context, FormulaEvaluator.NodeKind nodeKind, EvalResult[] arguments, EvalResult owner) : base(context, nodeKind, FunctionFlags.ReturnsNumber | FunctionFlags.AcceptsArrays, arguments, owner)
        {
        }

        /// <summary>
        /// Reads the first argument as a double through EvaluateDouble and writes args.gvc of it
        /// into operand.
        /// </summary>
        internal override void EvaluateScalar(ref global::EvalContext.EvalArgs args, ReadOptions operand)
        {
            ((Calc.IResultSink)operand).ᜁ(args.gvc(Calc.EvaluateDouble(ref args, fqn[0])));
        }

        /// <summary>
        /// Reads slot index with EvaluateNumeric, so each array element passes through args.gvc on
        /// its own.
        /// </summary>
        internal override void EvaluateElement(ref global::EvalContext.EvalArgs args, int index, Calc.IResultSink sink)
        {
            sink.ᜁ(args.gvc(Calc.EvaluateNumeric(ref args, args.ᜧ()[index])));
        }
    }
}
