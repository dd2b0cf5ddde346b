internal partial class Calc
{
    /// <summary>
    /// Returns the real part of a complex-number argument as a number.
    /// </summary>
    internal class ImRealFunction : ValueWriter
    {
        internal ImRealFunction(EvalContext context, FormulaEvaluator.NodeKind kind, EvalResult[] arguments, EvalResult owner)
            : base(context, kind, FunctionFlags.ReturnsNumber | FunctionFlags.AcceptsArrays, arguments, owner)
        { }

        internal override void ApplyToOperand(ref EvalContext.EvalArgs args, ReadOptions operand)
        {
            ((IResultSink)operand).WriteNumber(EvaluateToNumber(ref args));
        }

        internal override void EvaluateAt(ref EvalContext.EvalArgs args, int index, IResultSink sink)
        {
            // The number goes to sink only when parsing the operand at index raised no error, so a
            // failed element leaves the sink unwritten.
            Complex value = default(Complex);
            value.EvaluateOperand(ref args, args.Operands()[index]);
            if (!args.HasError())
            {
                sink.WriteNumber(ReadNumber(ref args, value));
            }
        }

        internal override void EvaluateReference(ref EvalContext.EvalArgs args, ref Worksheet2.Cell cell)
        {
            // Unlike EvaluateAt, the cell is set without first checking args.HasError().
            Complex value = default(Complex);
            value.EvaluateReference(ref args, Arguments[0]);
            cell.SetNumber(ref args, ReadNumber(ref args, value));
        }

        internal override double EvaluateToNumber(ref EvalContext.EvalArgs args)
        {
            Complex value = default(Complex);
            value.EvaluateReference(ref args, Arguments[0]);
            return ReadNumber(ref args, value);
        }

        private double ReadNumber(ref EvalContext.EvalArgs args, Complex value)
        {
            // Every path passes the real part through args.CheckNumber before returning it.
            return args.CheckNumber(value.GetReal());
        }
    }
}
