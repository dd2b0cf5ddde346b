internal partial class Calc
{
    internal sealed partial class RegressionFunction : AggregateFunctionBase
    {
        internal override void EvaluateForward(ref EvalContext.EvalArgs args, ReadOptions target)
        {
            // Evaluates the two arguments in value order rather than by reference, so the results
            // are written as a single value, not as an array.
            ProcessPass(ref args, target, false);
        }
        /// <summary>
        /// Handles the case where both operands are already on the operand stack: the data sits one
        /// slot below the top and the bin values sit on top.
        /// </summary>
        internal override void EvaluateRange(ref EvalContext.EvalArgs args)
        {
            // TryPrepare is called with false here, unlike the F-test variant, which passes true.
            // Nothing is computed when it fails.
            if (TryPrepare(ref args, false))
            {
                ComputeRegression(ref args, args.Operands()[args.TopIndex() - 1], args.Operands()[args.TopIndex()], ReturnsArray());
                // One Pop undoes the stack entry that held the bin values, which leaves the data
                // slot holding the result.
                args.Pop();
            }
        }
        internal override void EvaluateSheet(EvalContext context)
        {
            // ReturnsArray is passed so the emitted call can produce a vertical vector of counts
            // rather than one number.
            EmitCall(context, FunctionFlags.ReturnsArray, Arguments);
        }
        /// <summary>
        /// Evaluates argument 0 into target and argument 1 into a freshly pushed slot, then
        /// computes with both. byReference picks backward evaluation for the arguments and is
        /// passed on as the array-output flag. The Pop at the end balances the Push, so the
        /// caller's stack depth does not change.
        /// </summary>
        private void ProcessPass(ref EvalContext.EvalArgs args, ReadOptions target, bool byReference)
        {
            if (byReference)
            {
                this.Arguments[0].EvaluateBackward(ref args, target);
            }
            else
            {
                this.Arguments[0].EvaluateForward(ref args, target);
            }
            // The pushed slot is where the bin values land, kept apart from target so that the
            // data can be read again after the bins are processed.
            args.Push();
            ReadOptions bins = args.Top();
            if (byReference)
            {
                this.Arguments[1].EvaluateBackward(ref args, bins);
            }
            else
            {
                this.Arguments[1].EvaluateForward(ref args, bins);
            }
            this.ComputeRegression(ref args, target, bins, byReference);
            args.Pop();
        }
        /// <summary>
        /// Gathers bin values into the shared accumulator, then feeds the data through it so that a
        /// count is kept for each bin. Every accumulator field it changes is saved first and
        /// restored at the end, so an enclosing aggregate using the same accumulator keeps its
        /// state.
        /// </summary>
        private void ComputeRegression(ref EvalContext.EvalArgs args, ReadOptions target, ReadOptions bins, bool asArray)
        {
            // An error raised while evaluating the arguments is copied into target. The method
            // returns before any accumulator field is changed, so there is nothing to restore.
            if (args.HasError())
            {
                target.SetError(args.GetError());
                return;
            }
            // The mode is reset before the fields are saved, so the values saved and later
            // restored are the ones left after the reset.
            args.Accumulator.ResetMode();
            EvalResult savedOwner = args.Accumulator.currentOwner;
            Accumulator.EvaluationMode savedState = args.Accumulator.state;
            int savedValueCount = args.Accumulator.ValueCount();
            int savedIndexOffset = args.Accumulator.IndexOffset();
            int savedCount = args.Accumulator.count;
            int savedScanIndex = args.Accumulator.scanIndex;
            // count starts at 1 because one entry, the positive infinity pushed just below, is
            // always present before any bin value is read.
            args.Accumulator.state = Accumulator.EvaluationMode.Idle;
            args.Accumulator.count = 1;
            args.Accumulator.scanIndex = 0;
            // Making this function the current owner marks it as the aggregate the accumulator is
            // working for while the bins and data are read.
            args.Accumulator.currentOwner = this;
            // Positive infinity acts as an upper bound that no finite value exceeds, and it is
            // paired with an int of 0.
            double upperBound = double.PositiveInfinity;
            args.Accumulator.PushValue(upperBound);
            args.Accumulator.PushInt(0);
            int rows = 0;
            int cols = 0;
            bins.GetSize(ref rows, ref cols);
            // A bins argument with more than one row and more than one column is read cell by
            // cell, row by row, through a temporary stack slot. A single row or a single column is
            // written to the accumulator in one call.
            if (rows > 1 && cols > 1)
            {
                args.Push();
                ReadOptions cell = args.Top();
                for (int row = 0; row < rows; row++)
                {
                    for (int col = 0; col < cols; col++)
                    {
                        // Each cell is first copied into the scratch slot and then added to the
                        // accumulator from there.
                        bins.VisitCell(ref args, row, col, cell);
                        cell.AccumulateInto(ref args);
                    }
                }
                // Pops the scratch slot that was pushed for the cell-by-cell walk.
                args.Pop();
            }
            else
            {
                bins.WriteTo(ref args);
            }
            // If reading the bins left count at its starting value of 1, no bin value was added,
            // and AccumulateEmpty is called to supply an entry for the empty bins argument.
            if (args.Accumulator.count == 1)
            {
                AccumulateEmpty(ref args);
            }
            // scanIndex and count are captured before the data pass changes them. binCount covers
            // the bin values plus the infinity entry.
            int scanIndex = args.Accumulator.scanIndex;
            int binCount = args.Accumulator.count;
            // A second block of binCount ints, each set to zero, is reserved after the first
            // block. In the output below, this block is read as the count for each bin.
            args.Accumulator.ReserveInts(binCount);
            for (int k = 0; k < binCount; k++)
            {
                args.Accumulator.PushInt(0);
            }
            // scanIndex is set to -1 just before the data in target is written into the
            // accumulator, which starts the data pass from this value.
            args.Accumulator.scanIndex = -1;
            target.WriteTo(ref args);
            int[] indices = args.Accumulator.IndexBuffer();
            // The last slot of the first block, the one belonging to the infinity entry, is given
            // the scanIndex captured before the data pass.
            indices[savedIndexOffset + binCount - 1] = scanIndex;
            // The first block, starting at savedIndexOffset, gives each bin's row in the output,
            // and the second block gives its count. For example, with binCount 3 and first-block
            // rows {1,0,2}, the count at second-block offset 0 goes to row 1.
            if (asArray)
            {
                // The result vector has scanIndex + 1 rows and one column. It is cleared so that
                // no row keeps a stale value before the counts are written.
                RawValues values = target.GetOrCreateRowVector(scanIndex + 1, 1);
                values.Clear();
                for (int l = 0; l < binCount; l++)
                {
                    values.SetNumber(indices[savedIndexOffset + l], 0, (double)indices[savedIndexOffset + binCount + l]);
                }
            }
            else
            {
                // For a single-value result, the count of the first entry whose row is 0 is
                // written. The loop then stops, so at most one number is stored.
                for (int m = 0; m < binCount; m++)
                {
                    if (indices[savedIndexOffset + m] == 0)
                    {
                        ((IResultSink)target).SetNumber((double)indices[savedIndexOffset + binCount + m]);
                        break;
                    }
                }
            }
            // Restores the fields saved at the start, so a caller that was partway through its own
            // accumulation can continue unaffected.
            args.Accumulator.ValueCount(savedValueCount);
            args.Accumulator.IndexOffset(savedIndexOffset);
            args.Accumulator.count = savedCount;
            args.Accumulator.scanIndex = savedScanIndex;
            args.Accumulator.state = savedState;
            args.Accumulator.currentOwner = savedOwner;
        }
    }
    /// <summary>
    /// Computes a two-tailed F-test p-value for two data sets. It uses two passes over each set
    /// through the shared accumulator, where dataKind 0 sums the values and dataKind 1 sums squared
    /// deviations from the mean.
    /// </summary>
    internal sealed class FTestFunction : AggregateFunctionBase
    {
        internal FTestFunction(FormulaEvaluator.NodeKind kind, EvalResult[] arguments) : base(kind, arguments, 310)
        {
        }
        /// <summary>
        /// In the summing pass, values[start] is read before the loop, so a call is expected to
        /// supply at least one value. In the deviation pass, runningValue already holds the mean.
        /// </summary>
        internal override void AccumulateValues(ref EvalContext.EvalArgs args, double[] values, int start, int length)
        {
            if (args.Accumulator.dataKind == 0)
            {
                // Only the first pass counts values. The second pass reuses that count as n when
                // the variance is computed.
                args.Accumulator.count += length;
                double sum = args.Accumulator.runningValue + values[start];
                for (int i = 1; i < length; i++)
                {
                    sum += values[start + i];
                }
                args.Accumulator.runningValue = sum;
            }
            else
            {
                double squares = args.Accumulator.sumOfSquares;
                for (int j = 0; j < length; j++)
                {
                    // Example: for 2, 4 and 6, the first pass gives count 3 and sum 12, which
                    // becomes the mean 4. This pass then adds 4 + 0 + 4 = 8, and the variance is 8
                    // / 2 = 4.
                    double deviation = values[start + j] - args.Accumulator.runningValue;
                    squares += deviation * deviation;
                }
                args.Accumulator.sumOfSquares = squares;
            }
        }
        /// <summary>
        /// Same two-pass logic as AccumulateValues, but it reads the numbers from worksheet cells
        /// through Number2.
        /// </summary>
        internal override void AccumulateReferences(ref EvalContext.EvalArgs args, Worksheet2.Cell[] cells, int start, int length)
        {
            if (args.Accumulator.dataKind == 0)
            {
                args.Accumulator.count += length;
                double sum = args.Accumulator.runningValue + cells[start].Number2();
                for (int i = 1; i < length; i++)
                {
                    sum += cells[start + i].Number2();
                }
                args.Accumulator.runningValue = sum;
            }
            else
            {
                double squares = args.Accumulator.sumOfSquares;
                for (int j = 0; j < length; j++)
                {
                    double deviation = cells[start + j].Number2() - args.Accumulator.runningValue;
                    squares += deviation * deviation;
                }
                args.Accumulator.sumOfSquares = squares;
            }
        }
        /// <summary>
        /// Adds a single value in the same way as the batch methods: summed and counted in pass 0,
        /// squared deviation from the mean in pass 1.
        /// </summary>
        internal override void AccumulateValue(ref EvalContext.EvalArgs args, double value)
        {
            if (args.Accumulator.dataKind == 0)
            {
                args.Accumulator.count++;
                args.Accumulator.runningValue += value;
            }
            else
            {
                double deviation = value - args.Accumulator.runningValue;
                args.Accumulator.sumOfSquares += deviation * deviation;
            }
        }
        /// <summary>
        /// An empty entry is counted but adds nothing to the sum, so it acts as zero. In the
        /// deviation pass it adds (0 - mean)², which is mean squared, and this keeps the two passes
        /// consistent.
        /// </summary>
        internal override void AccumulateEmpty(ref EvalContext.EvalArgs args)
        {
            if (args.Accumulator.dataKind == 0)
            {
                args.Accumulator.count++;
            }
            else
            {
                args.Accumulator.sumOfSquares += args.Accumulator.runningValue * args.Accumulator.runningValue;
            }
        }
        /// <summary>
        /// Evaluates the first array into target and the second into a pushed slot. The result is
        /// then written back into target, and the Pop removes the second array's slot.
        /// </summary>
        internal override void EvaluateForward(ref EvalContext.EvalArgs args, ReadOptions target)
        {
            this.Arguments[0].EvaluateForward(ref args, target);
            args.Push();
            ReadOptions second = args.Top();
            this.Arguments[1].EvaluateForward(ref args, second);
            ComputeFTest(ref args, target, second);
            args.Pop();
        }
        /// <summary>
        /// Same as EvaluateForward, except that both arguments are evaluated by reference.
        /// </summary>
        internal override void EvaluateBackward(ref EvalContext.EvalArgs args, ReadOptions target)
        {
            this.Arguments[0].EvaluateBackward(ref args, target);
            args.Push();
            ReadOptions second = args.Top();
            this.Arguments[1].EvaluateBackward(ref args, second);
            ComputeFTest(ref args, target, second);
            args.Pop();
        }
        /// <summary>
        /// After a successful TryPrepare, the first array is at the top of the operand stack and
        /// the second is one slot above it. Neither is popped here.
        /// </summary>
        internal override void EvaluateRange(ref EvalContext.EvalArgs args)
        {
            if (TryPrepare(ref args, true))
            {
                ComputeFTest(ref args, args.Top(), args.Operands()[args.TopIndex() + 1]);
            }
        }
        /// <summary>
        /// The result is written into first, so whatever slot held the first array ends up holding
        /// the p-value. The six accumulator fields it changes are saved first and restored at the
        /// end.
        /// </summary>
        private void ComputeFTest(ref EvalContext.EvalArgs args, ReadOptions first, ReadOptions second)
        {
            EvalResult savedOwner = args.Accumulator.currentOwner;
            Accumulator.EvaluationMode savedState = args.Accumulator.state;
            double savedRunningValue = args.Accumulator.runningValue;
            double savedSumOfSquares = args.Accumulator.sumOfSquares;
            int savedCount = args.Accumulator.count;
            int savedDataKind = args.Accumulator.dataKind;
            args.Accumulator.state = Accumulator.EvaluationMode.Idle;
            args.Accumulator.currentOwner = this;
            args.Accumulator.runningValue = (args.Accumulator.sumOfSquares = 0.0);
            args.Accumulator.count = 0;
            // Every pass starts from a zero sum, zero squares, zero count and dataKind 0, which
            // selects summing.
            args.Accumulator.dataKind = 0;
            first.WriteTo(ref args);
            int firstCount = args.Accumulator.count;
            bool computed = false;
            // A sample variance divides by n - 1, so fewer than two values in either set leaves
            // computed false and leads to the Div0 error.
            if (firstCount >= 2)
            {
                // Turning the sum into the mean before switching dataKind is what lets the second
                // WriteTo measure deviations from it.
                args.Accumulator.runningValue /= (double)firstCount;
                args.Accumulator.dataKind = 1;
                first.WriteTo(ref args);
                double firstVariance = args.Accumulator.sumOfSquares / (double)(firstCount - 1);
                // The accumulator is cleared again so the second set is summed from scratch,
                // independent of the first.
                args.Accumulator.runningValue = (args.Accumulator.sumOfSquares = 0.0);
                args.Accumulator.count = 0;
                args.Accumulator.dataKind = 0;
                second.WriteTo(ref args);
                int secondCount = args.Accumulator.count;
                if (secondCount >= 2)
                {
                    args.Accumulator.runningValue /= (double)secondCount;
                    args.Accumulator.dataKind = 1;
                    second.WriteTo(ref args);
                    double secondVariance = args.Accumulator.sumOfSquares / (double)(secondCount - 1);
                    // A zero variance in either set would make the ratio zero or infinite, so this
                    // case also falls through to Div0. The larger variance is always the
                    // numerator, its degrees of freedom come first, and the right tail is doubled
                    // for two tails. Example: variances 4 and 9 with sizes 5 and 8 give
                    // FDistRightTail(2.25, 7, 4) × 2.
                    if (firstVariance > 0.0 && secondVariance > 0.0)
                    {
                        ((IResultSink)first).SetNumber(ref args, (firstVariance <= secondVariance) ? (global::BetaMath.FDistRightTail(secondVariance / firstVariance, (double)(secondCount - 1), (double)(firstCount - 1)) * 2.0) : (global::BetaMath.FDistRightTail(firstVariance / secondVariance, (double)(firstCount - 1), (double)(secondCount - 1)) * 2.0));
                        computed = true;
                    }
                }
            }
            if (!computed)
            {
                // Div0 is raised when either set has fewer than two values or either variance is
                // not positive.
                args.SetError(SpreadsheetGear.ValueError.Div0);
            }
            args.Accumulator.runningValue = savedRunningValue;
            args.Accumulator.sumOfSquares = savedSumOfSquares;
            args.Accumulator.count = savedCount;
            args.Accumulator.dataKind = savedDataKind;
            args.Accumulator.state = savedState;
            args.Accumulator.currentOwner = savedOwner;
        }
    }
    /// <summary>
    /// Uses the arguments rate, periods, payment and optional present value and type, each omitted
    /// trailing argument counting as 0. Every entry point, whether a stored result, an indexed
    /// array element, a cell write, a plain number or a results-stack push, goes through
    /// ComputeAnnuity.
    /// </summary>
    internal sealed class AnnuityFunction : MultiArgumentFunctionBase
    {
        internal AnnuityFunction(FormulaEvaluator.NodeKind kind, EvalResult[] arguments) : base(kind, FunctionFlags.ReturnsNumber | FunctionFlags.AcceptsArrays, arguments, 57)
        {
        }
        internal override void StoreResult(ref EvalContext.EvalArgs args, ReadOptions target)
        {
            ((IResultSink)target).SetNumber(ComputeAnnuity(ref args, this.Arguments[0].EvaluateNumber(ref args), this.Arguments[1].EvaluateNumber(ref args), this.Arguments[2].EvaluateNumber(ref args), (this.ArgumentCount() > 3) ? this.Arguments[3].EvaluateNumber(ref args) : 0.0, (this.ArgumentCount() > 4) ? this.Arguments[4].EvaluateNumber(ref args) : 0.0));
        }
        /// <summary>
        /// Used for elementwise evaluation: the operands for this element sit in consecutive stack
        /// slots starting at index.
        /// </summary>
        internal override void StoreIndexed(ref EvalContext.EvalArgs args, int index, IResultSink sink)
        {
            sink.SetNumber(ComputeAnnuity(ref args, args.Operands()[index].GetNumberValue(ref args), args.Operands()[index + 1].GetNumberValue(ref args), args.Operands()[index + 2].GetNumberValue(ref args), (this.ArgumentCount() > 3) ? args.Operands()[index + 3].GetNumberValue(ref args) : 0.0, (this.ArgumentCount() > 4) ? args.Operands()[index + 4].GetNumberValue(ref args) : 0.0));
        }
        internal override void WriteResult(ref EvalContext.EvalArgs args, ref Worksheet2.Cell cell)
        {
            cell.SetNumber(ref args, ComputeAnnuity(ref args, this.Arguments[0].EvaluateNumber(ref args), this.Arguments[1].EvaluateNumber(ref args), this.Arguments[2].EvaluateNumber(ref args), (this.ArgumentCount() > 3) ? this.Arguments[3].EvaluateNumber(ref args) : 0.0, (this.ArgumentCount() > 4) ? this.Arguments[4].EvaluateNumber(ref args) : 0.0));
        }
        internal override double EvaluateNumber(ref EvalContext.EvalArgs args)
        {
            return ComputeAnnuity(ref args, this.Arguments[0].EvaluateNumber(ref args), this.Arguments[1].EvaluateNumber(ref args), this.Arguments[2].EvaluateNumber(ref args), (this.ArgumentCount() > 3) ? this.Arguments[3].EvaluateNumber(ref args) : 0.0, (this.ArgumentCount() > 4) ? this.Arguments[4].EvaluateNumber(ref args) : 0.0);
        }
        internal override void PushResult(ref EvalContext.EvalArgs args)
        {
            args.Results.Push(ComputeAnnuity(ref args, this.Arguments[0].EvaluateNumber(ref args), this.Arguments[1].EvaluateNumber(ref args), this.Arguments[2].EvaluateNumber(ref args), (this.ArgumentCount() > 3) ? this.Arguments[3].EvaluateNumber(ref args) : 0.0, (this.ArgumentCount() > 4) ? this.Arguments[4].EvaluateNumber(ref args) : 0.0));
        }
        /// <summary>
        /// With a non-zero rate, growth is (1 + rate)^periods. A non-zero type multiplies the
        /// payment by (1 + rate). The first term is payment × (1 - growth) / rate, and the second
        /// is presentValue × growth. Example: rate 0.1, periods 2, payment -100 and type 0 give
        /// growth 1.21, so the first term is (-100 × -0.21) / 0.1 = 210.
        /// </summary>
        internal static double ComputeAnnuity(ref EvalContext.EvalArgs args, double rate, double periods, double payment, double presentValue, double type)
        {
            double result;
            if (rate != 0.0)
            {
                double growthBase = rate + 1.0;
                double growth = global::Statistics.Power(growthBase, periods);
                result = args.Subtract(((type != 0.0) ? (payment * growthBase) : payment) * (1.0 - growth) / rate, presentValue * growth);
            }
            else
            {
                // With a zero rate there is no growth. The result is the negated combination of
                // presentValue and payment × periods; for example, present value 100 with 3
                // payments of 10 combines 100 and 30.
                result = -args.Add(presentValue, payment * periods);
            }
            double length = System.Math.Abs(result);
            // An infinite result fails this test and raises a Num error. A NaN result also fails
            // the comparison, so it gets the same error.
            if (length <= double.MaxValue)
            {
                // 2.2250738585072014E-308 is the smallest normal double. Smaller magnitudes, zero
                // included, return 0.0 without an error.
                if (length >= 2.2250738585072014E-308)
                {
                    return result;
                }
            }
            else
            {
                args.SetError(SpreadsheetGear.ValueError.Num);
            }
            return 0.0;
        }
    }
    /// <summary>
    /// Evaluates a gamma distribution from x, alpha, beta and a cumulative flag. All entry points
    /// compute the value through ComputeGamma.
    /// </summary>
    internal sealed class FDistMath : ArgumentFunctionBase
    {
        internal FDistMath(FormulaEvaluator.NodeKind kind, EvalResult first, EvalResult second, EvalResult third, EvalResult fourth) : base(kind, FunctionFlags.ReturnsNumber | FunctionFlags.AcceptsArrays, first, second, third, fourth)
        {
        }
        [System.Runtime.CompilerServices.SpecialName]
        internal override int FunctionId()
        {
            return 286;
        }
        internal override void StoreResult(ref EvalContext.EvalArgs args, ReadOptions target)
        {
            ((IResultSink)target).SetNumber(ComputeGamma(ref args, this.FirstArgument.EvaluateNumber(ref args), this.SecondArgument.EvaluateNumber(ref args), this.ThirdArgument.EvaluateNumber(ref args), this.FourthArgument.IsTruthy(ref args)));
        }
        internal override void StoreIndexed(ref EvalContext.EvalArgs args, int index, IResultSink sink)
        {
            sink.SetNumber(ComputeGamma(ref args, args.Operands()[index].GetNumberValue(ref args), args.Operands()[index + 1].GetNumberValue(ref args), args.Operands()[index + 2].GetNumberValue(ref args), args.Operands()[index + 3].IsTruthy(ref args)));
        }
        internal override void WriteResult(ref EvalContext.EvalArgs args, ref Worksheet2.Cell cell)
        {
            cell.SetNumber(ref args, ComputeGamma(ref args, this.FirstArgument.EvaluateNumber(ref args), this.SecondArgument.EvaluateNumber(ref args), this.ThirdArgument.EvaluateNumber(ref args), this.FourthArgument.IsTruthy(ref args)));
        }
        internal override double EvaluateNumber(ref EvalContext.EvalArgs args)
        {
            return ComputeGamma(ref args, this.FirstArgument.EvaluateNumber(ref args), this.SecondArgument.EvaluateNumber(ref args), this.ThirdArgument.EvaluateNumber(ref args), this.FourthArgument.IsTruthy(ref args));
        }
        internal override void PushResult(ref EvalContext.EvalArgs args)
        {
            args.Results.Push(ComputeGamma(ref args, this.FirstArgument.EvaluateNumber(ref args), this.SecondArgument.EvaluateNumber(ref args), this.ThirdArgument.EvaluateNumber(ref args), this.FourthArgument.IsTruthy(ref args)));
        }
        /// <summary>
        /// x must be non-negative and alpha and beta positive, otherwise a Num error is raised. The
        /// cumulative form scales x by beta before calling the regularized gamma function, while
        /// the density form receives beta directly.
        /// </summary>
        internal static double ComputeGamma(ref EvalContext.EvalArgs args, double x, double alpha, double beta, bool cumulative)
        {
            if (x >= 0.0 && alpha > 0.0 && beta > 0.0)
            {
                double result = cumulative ? global::GammaMath.RegularizedGamma(x / beta, alpha) : global::GammaMath.GammaDensity(x, alpha, beta);
                double length = System.Math.Abs(result);
                // A NaN or infinite result fails this test and falls through to the Num error. A
                // finite result smaller than the smallest normal double becomes 0.0.
                if (length <= double.MaxValue)
                {
                    if (length >= 2.2250738585072014E-308)
                    {
                        return result;
                    }
                    return 0.0;
                }
            }
            args.SetError(SpreadsheetGear.ValueError.Num);
            return 0.0;
        }
    }
    /// <summary>
    /// Inverts the regularized gamma function for a probability, alpha and beta. All entry points
    /// compute the value through ComputeInverseChi.
    /// </summary>
    internal sealed class ChiSquareInverseFunction : ThreeArgumentFunctionBase
    {
        internal ChiSquareInverseFunction(FormulaEvaluator.NodeKind kind, EvalResult first, EvalResult second, EvalResult third) : base(kind, FunctionFlags.ReturnsNumber | FunctionFlags.AcceptsArrays, first, second, third)
        {
        }
        [System.Runtime.CompilerServices.SpecialName]
        internal override int FunctionId()
        {
            return 287;
        }
        internal override void StoreResult(ref EvalContext.EvalArgs args, ReadOptions target)
        {
            ((IResultSink)target).SetNumber(ComputeInverseChi(ref args, this.FirstArgument.EvaluateNumber(ref args), this.SecondArgument.EvaluateNumber(ref args), this.ThirdArgument.EvaluateNumber(ref args)));
        }
        internal override void StoreIndexed(ref EvalContext.EvalArgs args, int index, IResultSink sink)
        {
            sink.SetNumber(ComputeInverseChi(ref args, args.Operands()[index].GetNumberValue(ref args), args.Operands()[index + 1].GetNumberValue(ref args), args.Operands()[index + 2].GetNumberValue(ref args)));
        }
        internal override void WriteResult(ref EvalContext.EvalArgs args, ref Worksheet2.Cell cell)
        {
            cell.SetNumber(ref args, ComputeInverseChi(ref args, this.FirstArgument.EvaluateNumber(ref args), this.SecondArgument.EvaluateNumber(ref args), this.ThirdArgument.EvaluateNumber(ref args)));
        }
        internal override double EvaluateNumber(ref EvalContext.EvalArgs args)
        {
            return ComputeInverseChi(ref args, this.FirstArgument.EvaluateNumber(ref args), this.SecondArgument.EvaluateNumber(ref args), this.ThirdArgument.EvaluateNumber(ref args));
        }
        internal override void PushResult(ref EvalContext.EvalArgs args)
        {
            args.Results.Push(ComputeInverseChi(ref args, this.FirstArgument.EvaluateNumber(ref args), this.SecondArgument.EvaluateNumber(ref args), this.ThirdArgument.EvaluateNumber(ref args)));
        }
        /// <summary>
        /// probability must lie in [0, 1] and alpha and beta must be positive. The inverse is
        /// computed for unit scale with shape alpha and is then multiplied by beta.
        /// </summary>
        internal static double ComputeInverseChi(ref EvalContext.EvalArgs args, double probability, double alpha, double beta)
        {
            if (probability >= 0.0 && probability <= 1.0 && alpha > 0.0 && beta > 0.0)
            {
                double result = global::GammaMath.InverseRegularizedGamma(probability, alpha) * beta;
                double length = System.Math.Abs(result);
                // As in the other distribution helpers, a NaN or infinite result raises a Num
                // error, and a tiny result below the smallest normal double is returned as 0.0.
                if (length <= double.MaxValue)
                {
                    if (length >= 2.2250738585072014E-308)
                    {
                        return result;
                    }
                    return 0.0;
                }
            }
            args.SetError(SpreadsheetGear.ValueError.Num);
            return 0.0;
        }
    }
    /// <summary>
    /// Applies args.GammaLn to its single numeric argument. Each entry point differs only in where
    /// the result is written.
    /// </summary>
    internal sealed class UnaryWorksheetFunction : SingleArgumentFunctionBase
    {
        internal UnaryWorksheetFunction(FormulaEvaluator.NodeKind kind, EvalResult argument) : base(kind, FunctionFlags.ReturnsNumber | FunctionFlags.AcceptsArrays, argument)
        {
        }
        [System.Runtime.CompilerServices.SpecialName]
        internal override int FunctionId()
        {
            return 271;
        }
        internal override void StoreResult(ref EvalContext.EvalArgs args, ReadOptions target)
        {
            ((IResultSink)target).SetNumber(args.GammaLn(this.Argument.EvaluateNumber(ref args)));
        }
        /// <summary>
        /// Used for elementwise evaluation, with operand holding the element to transform.
        /// </summary>
        internal override void StoreIndexed(ref EvalContext.EvalArgs args, ReadOptions operand, IResultSink sink)
        {
            sink.SetNumber(args.GammaLn(operand.GetNumberValue(ref args)));
        }
        internal override void WriteResult(ref EvalContext.EvalArgs args, ref Worksheet2.Cell cell)
        {
            cell.SetNumber(ref args, args.GammaLn(this.Argument.EvaluateNumber(ref args)));
        }
        internal override double EvaluateNumber(ref EvalContext.EvalArgs args)
        {
            return args.GammaLn(this.Argument.EvaluateNumber(ref args));
        }
        internal override void PushResult(ref EvalContext.EvalArgs args)
        {
            args.Results.Push(args.GammaLn(this.Argument.EvaluateNumber(ref args)));
        }
    }
    /// <summary>
    /// Computes the geometric mean as exp(mean of natural logs). Example: 2 and 8 give ln 2 + ln 8
    /// = ln 16, which divided by 2 and exponentiated is 4. A zero produces a log of -infinity, and
    /// a negative value produces NaN; both end in a Num error.
    /// </summary>
    internal sealed class GeometricMeanFunction : AggregateFunctionBase
    {
        internal GeometricMeanFunction(FormulaEvaluator.NodeKind kind, EvalResult[] arguments) : base(kind, arguments, 319)
        {
        }
        internal override void AccumulateValues(ref EvalContext.EvalArgs args, double[] values, int start, int length)
        {
            // The log of each value is added to runningValue, and count grows by the whole batch
            // length.
            double sum = args.Accumulator.runningValue;
            args.Accumulator.count += length;
            for (int i = 0; i < length; i++)
            {
                sum += System.Math.Log(values[start + i]);
            }
            args.Accumulator.runningValue = sum;
        }
        internal override void AccumulateReferences(ref EvalContext.EvalArgs args, Worksheet2.Cell[] cells, int start, int length)
        {
            double sum = args.Accumulator.runningValue;
            args.Accumulator.count += length;
            for (int i = 0; i < length; i++)
            {
                sum += System.Math.Log(cells[start + i].Number2());
            }
            args.Accumulator.runningValue = sum;
        }
        internal override void AccumulateValue(ref EvalContext.EvalArgs args, double value)
        {
            args.Accumulator.runningValue += System.Math.Log(value);
            args.Accumulator.count++;
        }
        /// <summary>
        /// An empty entry cannot be part of a geometric mean, so it raises a Num error instead of
        /// being counted.
        /// </summary>
        internal override void AccumulateEmpty(ref EvalContext.EvalArgs args)
        {
            args.SetError(SpreadsheetGear.ValueError.Num);
        }
        /// <summary>
        /// ComputeGeometricMean leaves its result in args.NumberResult, and that value is copied
        /// into target here.
        /// </summary>
        internal override void EvaluateForward(ref EvalContext.EvalArgs args, ReadOptions target)
        {
            ComputeGeometricMean(ref args, false);
            ((IResultSink)target).SetNumber(args.NumberResult);
        }
        internal override void EvaluateBackward(ref EvalContext.EvalArgs args, ReadOptions target)
        {
            ComputeGeometricMean(ref args, true);
            ((IResultSink)target).SetNumber(args.NumberResult);
        }
        internal override void WriteResult(ref EvalContext.EvalArgs args, ref Worksheet2.Cell cell)
        {
            ComputeGeometricMean(ref args, false);
            cell.Recalculate(ref args);
        }
        internal override double EvaluateNumber(ref EvalContext.EvalArgs args)
        {
            ComputeGeometricMean(ref args, false);
            return args.NumberResult;
        }
        /// <summary>
        /// The accumulator state is saved before TryPrepare, but it is reset and restored only when
        /// TryPrepare succeeds. The mean is written into the top operand slot.
        /// </summary>
        internal override void EvaluateRange(ref EvalContext.EvalArgs args)
        {
            EvalResult savedOwner = args.Accumulator.currentOwner;
            Accumulator.EvaluationMode savedState = args.Accumulator.state;
            double savedRunningValue = args.Accumulator.runningValue;
            int savedCount = args.Accumulator.count;
            if (this.TryPrepare(ref args, true))
            {
                args.Accumulator.runningValue = 0.0;
                args.Accumulator.count = 0;
                args.Accumulator.state = Accumulator.EvaluationMode.Idle;
                args.Accumulator.currentOwner = this;
                // Arguments are evaluated from index 1 onward into the zeroed accumulator.
                this.EvaluateArgumentsFrom(ref args, 1);
                if (double.IsInfinity(args.Accumulator.runningValue) || double.IsNaN(args.Accumulator.runningValue))
                {
                    ((IResultSink)args.Top()).SetError(ref args, SpreadsheetGear.ValueError.Num);
                }
                else
                {
                    ((IResultSink)args.Top()).SetNumber(ref args, System.Math.Exp(args.Accumulator.runningValue / (double)args.Accumulator.count));
                }
                args.Accumulator.runningValue = savedRunningValue;
                args.Accumulator.count = savedCount;
                args.Accumulator.state = savedState;
                args.Accumulator.currentOwner = savedOwner;
            }
        }
        /// <summary>
        /// Saves the accumulator fields, zeroes the running log-sum and count, and marks this
        /// function as owner. It then accumulates every argument, computes the mean, restores the
        /// fields and ends the evaluation, so an enclosing aggregate is unaffected.
        /// </summary>
        private void ComputeGeometricMean(ref EvalContext.EvalArgs args, bool byReference)
        {
            EvalResult savedOwner = args.Accumulator.currentOwner;
            Accumulator.EvaluationMode savedState = args.Accumulator.state;
            double savedRunningValue = args.Accumulator.runningValue;
            int savedCount = args.Accumulator.count;
            args.Accumulator.runningValue = 0.0;
            args.Accumulator.count = 0;
            args.Accumulator.state = Accumulator.EvaluationMode.Idle;
            args.Accumulator.currentOwner = this;
            // byReference evaluates every argument in one call, while the other path lets each
            // argument add itself to the accumulator.
            if (byReference)
            {
                this.EvaluateAllArguments(ref args);
            }
            else
            {
                for (int i = 0; i < this.ArgumentCount(); i++)
                {
                    this.Arguments[i].Accumulate(ref args);
                }
            }
            // An infinite or NaN log-sum means some input was zero or negative, so a Num error is
            // raised and NumberResult is not set.
            if (double.IsInfinity(args.Accumulator.runningValue) || double.IsNaN(args.Accumulator.runningValue))
            {
                args.SetError(SpreadsheetGear.ValueError.Num);
            }
            else
            {
                args.NumberResult = System.Math.Exp(args.Accumulator.runningValue / (double)args.Accumulator.count);
            }
            args.Accumulator.runningValue = savedRunningValue;
            args.Accumulator.count = savedCount;
            args.Accumulator.state = savedState;
            args.Accumulator.currentOwner = savedOwner;
            // EndEvaluation runs after the restore, so it sees the accumulator as it was before
            // this call.
            args.EndEvaluation();
        }
    }
    /// <summary>
    /// Computes the harmonic mean as count divided by the sum of reciprocals. Example: 1, 2 and 4
    /// give 1 + 0.5 + 0.25 = 1.75, and 3 / 1.75 ≈ 1.714. Any value that is not positive raises a
    /// Num error.
    /// </summary>
    internal sealed class HarmonicMeanFunction : AggregateFunctionBase
    {
        internal HarmonicMeanFunction(FormulaEvaluator.NodeKind kind, EvalResult[] arguments) : base(kind, arguments, 320)
        {
        }
        internal override void AccumulateValues(ref EvalContext.EvalArgs args, double[] values, int start, int length)
        {
            double sum = args.Accumulator.runningValue;
            // count is raised by the full batch length before any value is checked. On a
            // non-positive value, the method returns without storing the partial reciprocal sum.
            args.Accumulator.count += length;
            for (int i = 0; i < length; i++)
            {
                double value = values[start + i];
                if (value > 0.0)
                {
                    sum += 1.0 / value;
                    continue;
                }
                args.SetError(SpreadsheetGear.ValueError.Num);
                return;
            }
            args.Accumulator.runningValue = sum;
        }
        internal override void AccumulateReferences(ref EvalContext.EvalArgs args, Worksheet2.Cell[] cells, int start, int length)
        {
            double sum = args.Accumulator.runningValue;
            args.Accumulator.count += length;
            for (int i = 0; i < length; i++)
            {
                double value = cells[start + i].Number2();
                if (value > 0.0)
                {
                    sum += 1.0 / value;
                    continue;
                }
                args.SetError(SpreadsheetGear.ValueError.Num);
                return;
            }
            args.Accumulator.runningValue = sum;
        }
        /// <summary>
        /// A single value is counted only when it is positive; otherwise the Num error is raised
        /// and count is left unchanged.
        /// </summary>
        internal override void AccumulateValue(ref EvalContext.EvalArgs args, double value)
        {
            if (value > 0.0)
            {
                args.Accumulator.runningValue += 1.0 / value;
                args.Accumulator.count++;
                return;
            }
            args.SetError(SpreadsheetGear.ValueError.Num);
        }
        /// <summary>
        /// Empty entries cannot take part in a harmonic mean, so they raise a Num error.
        /// </summary>
        internal override void AccumulateEmpty(ref EvalContext.EvalArgs args)
        {
            args.SetError(SpreadsheetGear.ValueError.Num);
        }
        internal override void EvaluateForward(ref EvalContext.EvalArgs args, ReadOptions target)
        {
            ComputeHarmonicMean(ref args, false);
            ((IResultSink)target).SetNumber(args.NumberResult);
        }
        internal override void EvaluateBackward(ref EvalContext.EvalArgs args, ReadOptions target)
        {
            ComputeHarmonicMean(ref args, true);
            ((IResultSink)target).SetNumber(args.NumberResult);
        }
        internal override void WriteResult(ref EvalContext.EvalArgs args, ref Worksheet2.Cell cell)
        {
            ComputeHarmonicMean(ref args, false);
            cell.Recalculate(ref args);
        }
        internal override double EvaluateNumber(ref EvalContext.EvalArgs args)
        {
            ComputeHarmonicMean(ref args, false);
            return args.NumberResult;
        }
        /// <summary>
        /// This mirrors GeometricMeanFunction.EvaluateRange, but writes count / reciprocal-sum into
        /// the top operand slot, without checking for infinity or NaN.
        /// </summary>
        internal override void EvaluateRange(ref EvalContext.EvalArgs args)
        {
            EvalResult savedOwner = args.Accumulator.currentOwner;
            Accumulator.EvaluationMode savedState = args.Accumulator.state;
            double savedRunningValue = args.Accumulator.runningValue;
            int savedCount = args.Accumulator.count;
            if (this.TryPrepare(ref args, true))
            {
                args.Accumulator.runningValue = 0.0;
                args.Accumulator.count = 0;
                args.Accumulator.state = Accumulator.EvaluationMode.Idle;
                args.Accumulator.currentOwner = this;
                this.EvaluateArgumentsFrom(ref args, 1);
                ((IResultSink)args.Top()).SetNumber(ref args, (double)args.Accumulator.count / args.Accumulator.runningValue);
                args.Accumulator.runningValue = savedRunningValue;
                args.Accumulator.count = savedCount;
                args.Accumulator.state = savedState;
                args.Accumulator.currentOwner = savedOwner;
            }
        }
        /// <summary>
        /// Uses the same save, zero, accumulate and restore sequence as ComputeGeometricMean. The
        /// result is count divided by the sum of reciprocals, left in args.NumberResult.
        /// </summary>
        private void ComputeHarmonicMean(ref EvalContext.EvalArgs args, bool byReference)
        {
            EvalResult savedOwner = args.Accumulator.currentOwner;
            Accumulator.EvaluationMode savedState = args.Accumulator.state;
            double savedRunningValue = args.Accumulator.runningValue;
            int savedCount = args.Accumulator.count;
            args.Accumulator.runningValue = 0.0;
            args.Accumulator.count = 0;
            args.Accumulator.state = Accumulator.EvaluationMode.Idle;
            args.Accumulator.currentOwner = this;
            if (byReference)
            {
                this.EvaluateAllArguments(ref args);
            }
            else
            {
                for (int i = 0; i < this.ArgumentCount(); i++)
                {
                    this.Arguments[i].Accumulate(ref args);
                }
            }
            args.NumberResult = (double)args.Accumulator.count / args.Accumulator.runningValue;
            args.Accumulator.runningValue = savedRunningValue;
            args.Accumulator.count = savedCount;
            args.Accumulator.state = savedState;
            args.Accumulator.currentOwner = savedOwner;
            args.EndEvaluation();
        }
    }
    internal sealed partial class TTestFunction : MultiArgumentFunctionBase
    {
        /// <summary>
        /// The function flags come from GetFlags applied to the argument list, and the function id
        /// is supplied by the caller.
        /// </summary>
        internal TTestFunction(FormulaEvaluator.NodeKind kind, EvalResult[] arguments, int functionId) : base(kind, GetFlags(arguments), arguments, functionId)
        {
        }
        /// <summary>
        /// The first argument is evaluated into target and the next two into pushed slots. The
        /// option is true when only three arguments are given or when the fourth argument is
        /// truthy. PopTwo removes both pushed slots after the result is written to target.
        /// </summary>
        internal override void EvaluateForward(ref EvalContext.EvalArgs args, ReadOptions target)
        {
            this.Arguments[0].EvaluateForward(ref args, target);
            args.Push();
            ReadOptions second = args.Top();
            this.Arguments[1].EvaluateForward(ref args, second);
            args.Push();
            ReadOptions third = args.Top();
            this.Arguments[2].EvaluateForward(ref args, third);
            bool option = this.ArgumentCount() == 3 || this.Arguments[3].IsTruthy(ref args);
            this.ComputeTTest(ref args, target, second, third, option, (IResultSink)target, false);
            args.PopTwo();
        }
        internal override void EvaluateBackward(ref EvalContext.EvalArgs args, ReadOptions target)
        {
            // start is the stack index of target's slot, so the operands for the computation are
            // start, start + 1 and so on, one per argument.
            int start = args.TopIndex();
            EvalResult argument = this.Arguments[0];
            argument.EvaluateBackward(ref args, target);
            bool elementwise = this.NeedsElementwise(ref args, argument, target, 0);
            for (int i = 1; i < this.ArgumentCount(); i++)
            {
                args.Push();
                ReadOptions operand = args.Top();
                argument = this.Arguments[i];
                argument.EvaluateBackward(ref args, operand);
                // When the result is an array and implicit intersection is in effect, the third
                // argument is reduced to its top-left cell and marked as a non-array. Because of
                // this, it never makes the evaluation elementwise.
                if (i == 2 && target.IsArray && args.UsesImplicitIntersection())
                {
                    operand.VisitCell(ref args, 0, 0, (IResultSink)operand);
                    operand.IsArray = false;
                }
                else
                {
                    elementwise |= this.NeedsElementwise(ref args, argument, operand, i);
                }
            }
            // If any operand needs elementwise handling, EvaluateElementwise walks the operands
            // from start and calls StoreIndexed for each element. Otherwise ComputeTTest runs once
            // on the whole operands.
            if (elementwise)
            {
                this.EvaluateElementwise(ref args, start, true);
            }
            else
            {
                this.ComputeTTest(ref args, args.Operands()[start], args.Operands()[start + 1], args.Operands()[start + 2], this.ArgumentCount() == 3 || args.Operands()[start + 3].IsTruthy(ref args), (IResultSink)target, false);
            }
            // One slot was pushed for each argument after the first, so ArgumentCount() - 1 pops
            // restore the stack depth.
            args.PopMany(this.ArgumentCount() - 1);
        }
        /// <summary>
        /// For each element, the operands are read from consecutive slots starting at index. The
        /// last flag is true here, while the whole-operand paths pass false.
        /// </summary>
        internal override void StoreIndexed(ref EvalContext.EvalArgs args, int index, IResultSink sink)
        {
            this.ComputeTTest(ref args, args.Operands()[index], args.Operands()[index + 1], args.Operands()[index + 2], this.ArgumentCount() == 3 || args.Operands()[index + 3].IsTruthy(ref args), sink, true);
        }
    }
}
