/*
 * Converts a decimal number argument, with an optional digit count, into binary text.
 * NumberToRadixBase handles the arguments on every evaluation path. The scalar paths reject array
 * arguments with #VALUE, evaluate the number and the optional places count, and pass both to the
 * abstract FormatValue. The element-wise path reads the same values from the operand stack
 * instead. Base2Function supplies FormatValue: it checks the ten-digit range and then leaves the
 * digit writing to Base16Function.WriteRadix.
 */
using SpreadsheetGear;

internal partial class Calc
{
    internal abstract class NumberToRadixBase : ValueWriter
    {
        /// <summary>
        /// Implementations write the converted text into result or set an error on args; places is
        /// 0 when only one argument was given.
        /// </summary>
        internal abstract void FormatValue(ref EvalContext.EvalArgs args, double value, int places, ref SparseMap result);

        internal NumberToRadixBase(EvalContext context, FormulaEvaluator.NodeKind kind, EvalResult[] arguments, EvalResult owner)
            : base(context, kind, FunctionFlags.ReturnsText | FunctionFlags.AcceptsArrays, arguments, owner)
        { }

        internal override void ApplyToOperand(ref EvalContext.EvalArgs args, ReadOptions operand)
        {
            // Either argument being an array gives #VALUE here; the second argument is checked
            // only when two arguments exist.
            if (!Arguments[0].IsArray() && (ArgumentCount() != 2 || !Arguments[1].IsArray()))
            {
                double value = EvaluateNumber(ref args, Arguments[0]);
                int places = 0;
                if (ArgumentCount() == 2)
                {
                    places = EvaluateInt32(ref args, Arguments[1]);
                }
                operand.BeginText();
                FormatValue(ref args, value, places, ref operand.Text);
                return;
            }
            args.SetError(ValueError.Value);
        }

        internal override void EvaluateAt(ref EvalContext.EvalArgs args, int index, IResultSink sink)
        {
            // The operands for one element sit next to each other on the stack: the number at
            // index and, with two arguments, the places count at index + 1.
            double value = ReadDouble(ref args, args.Operands()[index]);
            int places = 0;
            if (ArgumentCount() == 2)
            {
                places = ReadInt32(ref args, args.Operands()[index + 1]);
            }
            sink.BeginText();
            FormatValue(ref args, value, places, ref sink.Text);
        }

        internal override void EvaluateReference(ref EvalContext.EvalArgs args, ref Worksheet2.Cell cell)
        {
            if (!Arguments[0].IsArray() && (ArgumentCount() != 2 || !Arguments[1].IsArray()))
            {
                double value = EvaluateNumber(ref args, Arguments[0]);
                // The number is evaluated before the slot is pushed; the slot then serves as a
                // temporary text buffer that StoreText puts into the cell before it is popped.
                args.PushSlot();
                ReadOptions slot = args.Top();
                int places = 0;
                if (ArgumentCount() == 2)
                {
                    places = EvaluateInt32(ref args, Arguments[1]);
                }
                FormatValue(ref args, value, places, ref slot.Text);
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
                double value = EvaluateNumber(ref args, Arguments[0]);
                int places = 0;
                if (ArgumentCount() == 2)
                {
                    places = EvaluateInt32(ref args, Arguments[1]);
                }
                FormatValue(ref args, value, places, ref result);
                return;
            }
            args.SetError(ValueError.Value);
        }
    }

    internal class Base2Function : NumberToRadixBase
    {
        internal Base2Function(EvalContext context, FormulaEvaluator.NodeKind kind, EvalResult[] arguments, EvalResult owner)
            : base(context, kind, arguments, owner)
        { }

        internal override void FormatValue(ref EvalContext.EvalArgs args, double value, int places, ref SparseMap result)
        {
            // With two arguments places must be 1 to 10, so an explicit 0 or 11 gives #NUM; a
            // single argument leaves places at 0, meaning as many digits as needed.
            if ((places > 0 && places <= 10) || ArgumentCount() == 1)
            {
                // Accepts the ten-digit two's complement range -512 to 511: 511 gives 111111111,
                // -1 gives 1111111111 and 512 gives #NUM.
                if (value >= -512d && value < 512d)
                {
                    Base16Function.WriteRadix(ref args, value, 2, places, ref result);
                    return;
                }
            }
            args.SetError(ValueError.Num);
        }
    }

    internal partial class Dec2HexFunction : NumberToRadixBase
    {
        internal Dec2HexFunction(EvalContext context, FormulaEvaluator.NodeKind kind, EvalResult[] arguments, EvalResult owner)
            : base(context, kind, arguments, owner)
        { }
    }
}
