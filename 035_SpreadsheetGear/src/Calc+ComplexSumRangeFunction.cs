/*
 * Adds or multiplies complex numbers gathered from all arguments and writes the total as
 * complex-number text. Each function evaluates its arguments into slots pushed on the evaluation
 * stack. AggregateBase then walks those slots, expanding references, names, areas and arrays, and
 * feeds each value to a ValueSink. The sink keeps the running total as real part, imaginary part
 * and flags, stops adding once an error is recorded, and formats the total at the end.
 * ImSumFunction adds, while ComplexSumRangeFunction passes false to the sink and so multiplies.
 */
using SpreadsheetGear;

internal partial class Calc
{
    internal partial class ComplexSumRangeFunction : AggregateBase
    {
        /// <summary>
        /// Reads ArgumentCount operands starting at index and writes their product, since false
        /// makes the sink multiply.
        /// </summary>
        internal override void EvaluateAt(ref EvalContext.EvalArgs args, int index, IResultSink sink)
        {
            sink.BeginText();
            AccumulateRange(ref args, index, sink, false);
        }

        private void FoldRowValues(ref EvalContext.EvalArgs args, ref SparseMap result, bool accumulate)
        {
            // start is depth + 1 because the first slot pushed below lands just above the current
            // top; the slots are popped only after AccumulateCount has read them.
            ValueSink sinkState = new ValueSink(false);
            int start = args.Depth() + 1;
            // The flag only chooses which argument method fills each slot; both branches push
            // exactly one slot per argument, which the final Pop relies on.
            if (accumulate)
            {
                for (int i = 0; i < ArgumentCount(); i++)
                {
                    args.PushSlot();
                    ReadOptions slot = args.Top();
                    Arguments[i].ApplyAccumulating(ref args, slot);
                }
            }
            else
            {
                for (int i = 0; i < ArgumentCount(); i++)
                {
                    args.PushSlot();
                    ReadOptions slot = args.Top();
                    Arguments[i].ApplyToOperand(ref args, slot);
                }
            }
            AccumulateCount(ref args, start, ref sinkState, ref result, ArgumentCount());
            args.Pop(ArgumentCount());
        }
    }

    internal abstract class AggregateBase : ValueWriter
    {
        internal AggregateBase(EvalContext context, FormulaEvaluator.NodeKind kind, FunctionFlags flags, EvalResult[] arguments, EvalResult owner)
            : base(context, kind, flags, arguments, owner)
        { }

        internal override bool CanForceScalar(int argumentIndex) { return false; }

        protected void AccumulateNode(ref EvalContext.EvalArgs args, ReadOptions operand, ref ValueSink sink)
        {
            MatchKind kind = operand.GetKind();
            // Kinds not listed fall to default and add nothing to the sink.
            switch (kind)
            {
                default:
                    return;
                // An expression is evaluated in place by Visit, and the operand is then dispatched
                // again on its new kind.
                case MatchKind.Expression:
                case MatchKind.ArrayExpression:
                    operand.Visit(ref args);
                    AccumulateNode(ref args, operand, ref sink);
                    return;
                case MatchKind.Name:
                    operand.ExportRegion(ref args);
                    operand.GetAreaSource().Accumulate(ref args, ref sink);
                    return;
                case MatchKind.InvalidReference:
                    sink.SetError(ValueError.Ref);
                    return;
                // An area operand may hold several regions. For each one, the row and column
                // bounds on args are overwritten before the area source reads them, so afterwards
                // those bounds hold the last region.
                case MatchKind.Area:
                case MatchKind.Area3D:
                    {
                        AreaRef region = default(AreaRef);
                        for (int i = 0; i < operand.ItemCount; i++)
                        {
                            operand.GetRegion(out region, i);
                            args.FirstRow = region.GetFirstRow();
                            args.FirstColumn = region.GetFirstColumn();
                            args.LastRow = region.GetLastRow();
                            args.LastColumn = region.GetLastColumn();
                            operand.GetAreaSource().Accumulate(ref args, ref sink);
                        }
                        return;
                    }
                case MatchKind.Number:
                    sink.AddValue(operand.GetNumber());
                    return;
                case MatchKind.Array:
                    operand.GetArray().Accumulate(ref args, ref sink);
                    return;
                case MatchKind.Cell:
                    args.AccumulateCell(operand.GetCellRef().GetSheet(), operand.GetCellRef().GetCell(), ref sink);
                    return;
                case MatchKind.NameReference:
                    operand.GetNameSource().Accumulate(ref args, ref sink);
                    return;
                case MatchKind.Cell3D:
                    args.AccumulateCell(operand.GetCellRef3D().GetSheet(), operand.GetCellRef3D().GetCell(), ref sink);
                    return;
                // A boolean makes the whole total #VALUE rather than being skipped.
                case MatchKind.Boolean:
                    sink.SetError(ValueError.Value);
                    return;
                // Text is parsed as a complex number, and a parse failure becomes the sink's
                // error.
                case MatchKind.Text:
                    sink.AddCell(ref args, operand.GetText());
                    return;
                // The error value is recorded both on args and in the sink.
                case MatchKind.Error:
                    args.SetError(operand.GetErrorValue());
                    sink.SetError(operand.GetErrorValue());
                    return;
                // An empty value counts as a real 0, so it raises the value count, and in a
                // product it turns the total into 0.
                case MatchKind.Empty:
                    sink.AddValue(0d);
                    return;
            }
        }

        /// <summary>
        /// Builds a fresh sink that adds when isSum is true and multiplies otherwise, runs it over
        /// ArgumentCount stack operands starting at start, and writes the text into sink.Text.
        /// </summary>
        protected void AccumulateRange(ref EvalContext.EvalArgs args, int start, IResultSink sink, bool isSum)
        {
            ValueSink sinkState = new ValueSink(isSum);
            AccumulateCount(ref args, start, ref sinkState, ref sink.Text, ArgumentCount());
        }

        /// <summary>
        /// Operands are read from args.Operands() at start through start + count - 1; the result is
        /// written once after all of them, even if an error was met on the way.
        /// </summary>
        protected void AccumulateCount(ref EvalContext.EvalArgs args, int start, ref ValueSink sink, ref SparseMap result, int count)
        {
            for (int i = 0; i < count; i++)
            {
                AccumulateNode(ref args, args.Operands()[start + i], ref sink);
            }
            sink.WriteResult(ref args, ref result);
        }
    }

    // Running complex sum or product of the values visited.
    internal struct ValueSink
    {
        /// <summary>
        /// Real part of the running total.
        /// </summary>
        private double runningValue;
        /// <summary>
        /// Holds the Imaginary part of the running total.
        /// </summary>
        private double correction;
        /// <summary>
        /// Holds the total's Flags value, carried from one Complex instance to the next.
        /// </summary>
        private int correctionExponent;
        /// <summary>
        /// Counts successfully added values; zero makes WriteResult write "0".
        /// </summary>
        private int valueCount;
        private bool isSum;
        private ValueError error;

        internal ValueSink(bool isSum)
        {
            this.isSum = isSum;
            this.valueCount = 0;
            this.error = ValueError.None;
            // Starts at the identity of the operation: 0 for a sum, 1 for a product.
            runningValue = isSum ? 0d : 1d;
            correction = 0d;
            correctionExponent = 0;
        }

        internal void AddValue(double value)
        {
            // Once an error is recorded further values are ignored, so the error lasts until
            // WriteResult.
            if (error == ValueError.None)
            {
                Complex total = new Complex(runningValue, correction, correctionExponent);
                Complex operand = new Complex(value, 0d, 0);
                valueCount++;
                if (isSum)
                {
                    total = Complex.Add(total, operand);
                }
                else
                {
                    total = Complex.Multiply(total, operand);
                }
                runningValue = total.Real;
                correction = total.Imaginary;
                correctionExponent = total.Flags;
            }
        }

        internal void AddCell(ref EvalContext.EvalArgs args, SparseMap text)
        {
            if (error == ValueError.None)
            {
                Complex total = new Complex(runningValue, correction, correctionExponent);
                Complex operand = new Complex(0d, 0d, 0);
                operand.ParseText(ref args, text);
                // On a parse error the error is kept and the count is not raised; the unchanged
                // total is still stored back below.
                if (args.HasError())
                {
                    this.error = args.CurrentError();
                }
                else
                {
                    valueCount++;
                    if (isSum)
                    {
                        total = Complex.Add(total, operand);
                    }
                    else
                    {
                        total = Complex.Multiply(total, operand);
                    }
                }
                runningValue = total.Real;
                correction = total.Imaginary;
                correctionExponent = total.Flags;
            }
        }

        internal void WriteResult(ref EvalContext.EvalArgs args, ref SparseMap result)
        {
            // Nothing is written when args.CanContinue() is false. Otherwise a recorded error
            // wins, then a count of zero gives the text 0 for sums and products alike, and only
            // then is the total formatted.
            if (args.CanContinue())
            {
                if (error != ValueError.None)
                {
                    args.SetError(error);
                    return;
                }
                if (valueCount == 0)
                {
                    result.Set("0");
                    return;
                }
                Complex total = new Complex(runningValue, correction, correctionExponent);
                total.FormatTo(ref args, ref result);
            }
        }

        internal void SetError(ValueError error)
        {
            // A None value is ignored, so this can record or replace an error but never clear one.
            if (error != ValueError.None)
            {
                this.error = error;
            }
        }
    }

    /// <summary>
    /// Complex sum over all arguments; its evaluation paths differ only in where the argument slots
    /// and the output text live.
    /// </summary>
    internal class ImSumFunction : AggregateBase
    {
        internal ImSumFunction(EvalContext context, FormulaEvaluator.NodeKind kind, EvalResult[] arguments, EvalResult owner)
            : base(context, kind, FunctionFlags.ReturnsText | FunctionFlags.AcceptsArrays, arguments, owner)
        { }

        internal override void ApplyToOperand(ref EvalContext.EvalArgs args, ReadOptions operand)
        {
            operand.BeginText();
            FoldRowValues(ref args, ref operand.Text, false);
        }

        internal override void ApplyAccumulating(ref EvalContext.EvalArgs args, ReadOptions operand)
        {
            operand.BeginText();
            FoldRowValues(ref args, ref operand.Text, true);
        }

        internal override void EvaluateReference(ref EvalContext.EvalArgs args, ref Worksheet2.Cell cell)
        {
            // The output slot is pushed first, so FoldRowValues computes its start one slot above
            // it and pops only its own argument slots, leaving this slot for StoreText and
            // PopSlot.
            args.PushSlot();
            ReadOptions slot = args.Top();
            slot.BeginText();
            FoldRowValues(ref args, ref slot.Text, false);
            args.StoreText(ref cell, ref slot.Text);
            args.PopSlot();
        }

        internal override void EvaluateText(ref EvalContext.EvalArgs args, ref SparseMap result)
        {
            // Array arguments are evaluated with ApplyAccumulating and the others with
            // ApplyToOperand, one slot each. The total goes through args.Scratch and is appended
            // to result, then everything pushed since depth is popped.
            int depth = args.Depth();
            ReadOptions scratch;
            for (int i = 0; i < ArgumentCount(); i++)
            {
                args.PushSlot();
                ReadOptions slot = args.Top();
                if (Arguments[i].IsArray())
                {
                    Arguments[i].ApplyAccumulating(ref args, slot);
                }
                else
                {
                    Arguments[i].ApplyToOperand(ref args, slot);
                }
            }
            scratch = args.Scratch;
            scratch.BeginText();
            AccumulateRange(ref args, depth + 1, (IResultSink)scratch, true);
            result.Append(scratch.GetText());
            args.Pop(args.Depth() - depth);
        }

        internal override void EvaluateArray(ref EvalContext.EvalArgs args)
        {
            // Runs only when TryPrepareArray succeeds; operands are read starting at the current
            // depth, and the text is written to the top slot through WriteText.
            if (TryPrepareArray(ref args, true))
            {
                ReadOptions scratch = args.Scratch;
                scratch.BeginText();
                AccumulateRange(ref args, args.Depth(), (IResultSink)scratch, true);
                ((IResultSink)args.Top()).WriteText(ref scratch.Text);
            }
        }

        internal override void EvaluateAt(ref EvalContext.EvalArgs args, int index, IResultSink sink)
        {
            sink.BeginText();
            AccumulateRange(ref args, index, sink, true);
        }

        private void FoldRowValues(ref EvalContext.EvalArgs args, ref SparseMap result, bool accumulate)
        {
            ValueSink sinkState = new ValueSink(true);
            int start = args.Depth() + 1;
            if (accumulate)
            {
                for (int i = 0; i < ArgumentCount(); i++)
                {
                    args.PushSlot();
                    ReadOptions slot = args.Top();
                    Arguments[i].ApplyAccumulating(ref args, slot);
                }
            }
            else
            {
                for (int i = 0; i < ArgumentCount(); i++)
                {
                    args.PushSlot();
                    ReadOptions slot = args.Top();
                    Arguments[i].ApplyToOperand(ref args, slot);
                }
            }
            AccumulateCount(ref args, start, ref sinkState, ref result, ArgumentCount());
            args.Pop(ArgumentCount());
        }
    }
}
