/*
 * Computes the complex sine, square root and difference of complex-number arguments and writes the
 * result as complex-number text. Each class follows the same pattern. Every evaluation path parses
 * its arguments into Complex values, either from Arguments or, in EvaluateAt, from consecutive
 * operand-stack entries. It then calls one private helper that does the arithmetic and formats the
 * result. EvaluateReference formats into a pushed temporary slot, stores that text into the cell,
 * and pops the slot.
 */
using System;
using SpreadsheetGear;

internal partial class Calc
{
    internal class ImSinFunction : ValueWriter
    {
        internal ImSinFunction(EvalContext context, FormulaEvaluator.NodeKind kind, EvalResult[] arguments, EvalResult owner)
            : base(context, kind, FunctionFlags.ReturnsText | FunctionFlags.AcceptsArrays, arguments, owner)
        { }

        internal override void ApplyToOperand(ref EvalContext.EvalArgs args, ReadOptions operand)
        {
            Complex value = default(Complex);
            value.EvaluateReference(ref args, Arguments[0]);
            operand.BeginText();
            AppendChecked(ref args, value, ref operand.Text);
        }

        internal override void EvaluateAt(ref EvalContext.EvalArgs args, int index, IResultSink sink)
        {
            // The operand comes from the stack entry at index instead of from Arguments[0].
            Complex value = default(Complex);
            value.EvaluateOperand(ref args, args.Operands()[index]);
            sink.BeginText();
            AppendChecked(ref args, value, ref sink.Text);
        }

        internal override void EvaluateReference(ref EvalContext.EvalArgs args, ref Worksheet2.Cell cell)
        {
            Complex value = default(Complex);
            value.EvaluateReference(ref args, Arguments[0]);
            // The slot is only a temporary text buffer; StoreText puts its text into the cell
            // before PopSlot releases it.
            args.PushSlot();
            ReadOptions slot = args.Top();
            slot.BeginText();
            AppendChecked(ref args, value, ref slot.Text);
            args.StoreText(ref cell, ref slot.Text);
            args.PopSlot();
        }

        internal override void EvaluateText(ref EvalContext.EvalArgs args, ref SparseMap result)
        {
            Complex value = default(Complex);
            value.EvaluateReference(ref args, Arguments[0]);
            AppendChecked(ref args, value, ref result);
        }

        private void AppendChecked(ref EvalContext.EvalArgs args, Complex value, ref SparseMap result)
        {
            // Real parts whose magnitude is 134217728 or more give #NUM and no text is written;
            // for example 3+2i is formatted while 1E9+2i gives #NUM.
            if (Math.Abs(value.GetReal()) < 134217728.0)
            {
                // Sin reads the source value and stores the result in value itself, so the same
                // local is then formatted.
                value.Sin(value);
                value.FormatTo(ref args, ref result);
                return;
            }
            args.SetError(ValueError.Num);
        }
    }

    internal class ImSqrtFunction : ValueWriter
    {
        internal ImSqrtFunction(EvalContext context, FormulaEvaluator.NodeKind kind, EvalResult[] arguments, EvalResult owner)
            : base(context, kind, FunctionFlags.ReturnsText | FunctionFlags.AcceptsArrays, arguments, owner)
        { }

        internal override void ApplyToOperand(ref EvalContext.EvalArgs args, ReadOptions operand)
        {
            Complex value = default(Complex);
            value.EvaluateReference(ref args, Arguments[0]);
            operand.BeginText();
            AppendPlain(ref args, value, ref operand.Text);
        }

        internal override void EvaluateAt(ref EvalContext.EvalArgs args, int index, IResultSink sink)
        {
            Complex value = default(Complex);
            value.EvaluateOperand(ref args, args.Operands()[index]);
            sink.BeginText();
            AppendPlain(ref args, value, ref sink.Text);
        }

        internal override void EvaluateReference(ref EvalContext.EvalArgs args, ref Worksheet2.Cell cell)
        {
            Complex value = default(Complex);
            value.EvaluateReference(ref args, Arguments[0]);
            args.PushSlot();
            ReadOptions slot = args.Top();
            AppendPlain(ref args, value, ref slot.Text);
            args.StoreText(ref cell, ref slot.Text);
            args.PopSlot();
        }

        internal override void EvaluateText(ref EvalContext.EvalArgs args, ref SparseMap result)
        {
            Complex value = default(Complex);
            value.EvaluateReference(ref args, Arguments[0]);
            AppendPlain(ref args, value, ref result);
        }

        private void AppendPlain(ref EvalContext.EvalArgs args, Complex value, ref SparseMap result)
        {
            // Square root of the parsed value, computed in place and formatted with no range
            // check.
            value.Sqrt(value);
            value.FormatTo(ref args, ref result);
        }
    }

    /// <summary>
    /// Subtracts the second complex argument from the first.
    /// </summary>
    internal class ImSubFunction : ValueWriter
    {
        internal ImSubFunction(EvalContext context, FormulaEvaluator.NodeKind kind, EvalResult[] arguments, EvalResult owner)
            : base(context, kind, FunctionFlags.ReturnsText | FunctionFlags.AcceptsArrays, arguments, owner)
        { }

        internal override void ApplyToOperand(ref EvalContext.EvalArgs args, ReadOptions operand)
        {
            Complex left = default(Complex);
            left.EvaluateReference(ref args, Arguments[0]);
            Complex right = default(Complex);
            right.EvaluateReference(ref args, Arguments[1]);
            operand.BeginText();
            AppendCombined(ref args, left, right, ref operand.Text);
        }

        internal override void EvaluateAt(ref EvalContext.EvalArgs args, int index, IResultSink sink)
        {
            Complex left = default(Complex);
            left.EvaluateOperand(ref args, args.Operands()[index]);
            Complex right = default(Complex);
            // The two operands for one element sit side by side on the stack: the value subtracted
            // from is at index and the value subtracted is at index + 1.
            right.EvaluateOperand(ref args, args.Operands()[index + 1]);
            sink.BeginText();
            AppendCombined(ref args, left, right, ref sink.Text);
        }

        internal override void EvaluateReference(ref EvalContext.EvalArgs args, ref Worksheet2.Cell cell)
        {
            Complex left = default(Complex);
            left.EvaluateReference(ref args, Arguments[0]);
            Complex right = default(Complex);
            right.EvaluateReference(ref args, Arguments[1]);
            args.PushSlot();
            ReadOptions slot = args.Top();
            AppendCombined(ref args, left, right, ref slot.Text);
            args.StoreText(ref cell, ref slot.Text);
            args.PopSlot();
        }

        internal override void EvaluateText(ref EvalContext.EvalArgs args, ref SparseMap result)
        {
            Complex left = default(Complex);
            left.EvaluateReference(ref args, Arguments[0]);
            Complex right = default(Complex);
            right.EvaluateReference(ref args, Arguments[1]);
            AppendCombined(ref args, left, right, ref result);
        }

        private void AppendCombined(ref EvalContext.EvalArgs args, Complex left, Complex right, ref SparseMap result)
        {
            left = Complex.Subtract(left, right);
            left.FormatTo(ref args, ref result);
        }
    }
}
