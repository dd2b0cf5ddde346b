/*
 * Implements spreadsheet statistics that share one set of accumulator fields on context.hdw: a
 * running sum or mean in frz, a count in fsn, a sum of squared deviations in fsa and a phase flag
 * in fsm. The variance-based functions walk each sample twice. With fsm at 0 the Accumulate
 * overrides add values into frz and count them in fsn. After frz is divided into a mean, fsm is
 * set to 1 and a second walk adds squared deviations from that mean into fsa. The methods that run
 * these walks save the shared fields, set fsl to the running instance, reset the totals and put
 * the saved values back afterwards, so an enclosing evaluation keeps its own totals. The mode
 * functions instead feed every value to context.hdw.ᜁ and choose a result from the int array
 * returned by context.hdw.ᜌ().
 */
#pragma warning disable CS0169, CS0649
using System;
using SpreadsheetGear;

internal partial class BondFunctions {
    internal sealed partial class StDevPFunction : BondFunctions.StatisticBase {
        /// <summary>
        /// Phase 0 (fsm == 0) adds the value to the sum in frz and counts it in fsn. Any other
        /// phase treats frz as the finished mean and adds the squared deviation to fsa. For 2, 4
        /// and 6, the first pass leaves frz at 12 and fsn at 3. Once frz becomes 4, the second pass
        /// leaves fsa at 4 + 0 + 4 = 8.
        /// </summary>
        internal override void Accumulate(ref global::FormulaCompiler.CalcContext context, double value) {
            if (context.hdw.fsm == 0) {
                context.hdw.frz += value;
                context.hdw.fsn++;
            } else {
                double deviation = value - context.hdw.frz;
                context.hdw.fsa += deviation * deviation;
            }
        }
        /// <summary>
        /// Counts an entry as the number zero. Phase 0 only increments fsn and leaves the sum
        /// unchanged. The deviation pass adds (0 - mean)², which is frz squared.
        /// </summary>
        internal override void AccumulateCount(ref global::FormulaCompiler.CalcContext context) {
            if (context.hdw.fsm == 0) {
                context.hdw.fsn++;
            } else {
                context.hdw.fsa += context.hdw.frz * context.hdw.frz;
            }
        }
        /// <summary>
        /// ComputeWithFlag leaves the answer in context.hef, which is then written into the result
        /// operand.
        /// </summary>
        internal override void EvaluateInto(ref global::FormulaCompiler.CalcContext context, BondFunctions.IOperand result) {
            ComputeWithFlag(ref context, false);
            ((BondFunctions.CellValue2)result).ᜁ(context.hef);
        }
        /// <summary>
        /// Differs from EvaluateInto only in passing true, which ComputeWithFlag forwards to the
        /// base ᜀ call.
        /// </summary>
        internal override void EvaluateArrayInto(ref global::FormulaCompiler.CalcContext context, BondFunctions.IOperand result) {
            ComputeWithFlag(ref context, true);
            ((BondFunctions.CellValue2)result).ᜁ(context.hef);
        }
        /// <summary>
        /// Runs the same computation, then calls target.ᜏ once context.hef holds the result.
        /// </summary>
        internal override void EvaluateToRef(ref global::FormulaCompiler.CalcContext context, ref Worksheet.IValueSource target) {
            ComputeWithFlag(ref context, false);
            target.ᜏ(ref context);
        }
        /// <summary>
        /// Scalar form: returns context.hef directly after the shared computation.
        /// </summary>
        internal override double Evaluate(ref global::FormulaCompiler.CalcContext context) {
            ComputeWithFlag(ref context, false);
            return context.hef;
        }
        /// <summary>
        /// Works only when ᜂ(ref context, true) returns true. The five fields saved here are put
        /// back after the answer is stored, so the caller finds its accumulators as it left them.
        /// </summary>
        internal override void EvaluateOuter(ref global::FormulaCompiler.CalcContext context) {
            if (ᜂ(ref context, true)) {
                var savedOwner = context.hdw.fsl;
                var savedState = context.hdw.fsv;
                var savedMean = context.hdw.frz;
                var savedSquares = context.hdw.fsa;
                var savedCount = context.hdw.fsn;

                // The totals must start at zero because the Accumulate overrides only ever add
                // into them.
                context.hdw.frz = context.hdw.fsa = 0;
                context.hdw.fsn = 0;
                context.hdw.fsv = BondFunctions.ValueTracking.EvaluationState.ᜀ;
                context.hdw.fsl = this;

                ᜁ(ref context, 2);

                // ComputeResult leaves the value in context.hef, and that value is then copied
                // into the operand returned by context.ᜍ().
                ComputeResult(ref context);
                ((BondFunctions.CellValue2)context.ᜍ()).ᜁ(context.hef);

                context.hdw.frz = savedMean;
                context.hdw.fsa = savedSquares;
                context.hdw.fsn = savedCount;
                context.hdw.fsv = savedState;
                context.hdw.fsl = savedOwner;
            }
        }
        /// <summary>
        /// Order matters. The five fields are saved before the reset and the owner change, and they
        /// are restored only after ComputeResult has read fsa and fsn. Restoring earlier would make
        /// ComputeResult work from the caller's totals.
        /// </summary>
        void ComputeWithFlag(ref global::FormulaCompiler.CalcContext context, bool asArray) {
            var savedOwner = context.hdw.fsl;
            var savedState = context.hdw.fsv;
            var savedMean = context.hdw.frz;
            var savedSquares = context.hdw.fsa;
            var savedCount = context.hdw.fsn;

            context.hdw.fsv = BondFunctions.ValueTracking.EvaluationState.ᜀ;
            context.hdw.fsl = this;
            context.hdw.frz = context.hdw.fsa = 0;
            context.hdw.fsn = 0;

            // asArray and the constant 2 are passed to the base ᜀ. When it returns, fsn and fsa
            // hold this instance's totals.
            ᜀ(ref context, asArray, 2, false);
            ComputeResult(ref context);

            context.hdw.frz = savedMean;
            context.hdw.fsa = savedSquares;
            context.hdw.fsn = savedCount;
            context.hdw.fsv = savedState;
            context.hdw.fsl = savedOwner;
        }
        /// <summary>
        /// Divides the running sum in frz by the count in fsn, and only when fsm is 1. From then
        /// on, frz holds a mean rather than a sum.
        /// </summary>
        protected override void FinalizeMean(ref global::FormulaCompiler.CalcContext context) {
            if (context.hdw.fsm == 1) context.hdw.frz /= context.hdw.fsn;
        }
        /// <summary>
        /// Chooses the statistic by functionCode, using fsa and fsn. Codes 204 and 220 divide by n
        /// - 1 and need at least two values. Codes 203 and 219 divide by n and need at least one.
        /// Codes 204 and 203 also take the square root. With fsa 8 and fsn 3, codes 204, 203, 220
        /// and 219 give 2, about 1.633, 4 and about 2.667. Too few values set a Div0 error instead.
        /// </summary>
        void ComputeResult(ref global::FormulaCompiler.CalcContext context) {
            switch (functionCode) {
                case 204:
                    if (context.hdw.fsn >= 2L) {
                        context.hef = Math.Sqrt(context.hdw.fsa / (context.hdw.fsn - 1));
                        context.ᜬ();
                    } else context.ᜀ(ValueError.Div0);
                    break;
                case 203:
                    if (context.hdw.fsn != 0) {
                        context.hef = Math.Sqrt(context.hdw.fsa / (double)context.hdw.fsn);
                        context.ᜬ();
                    } else context.ᜀ(ValueError.Div0);
                    break;
                case 220:
                    if (context.hdw.fsn >= 2L) {
                        context.hef = context.hdw.fsa / (context.hdw.fsn - 1);
                        context.ᜬ();
                    } else context.ᜀ(ValueError.Div0);
                    break;
                case 219:
                    if (context.hdw.fsn != 0) {
                        context.hef = context.hdw.fsa / (double)context.hdw.fsn;
                        context.ᜬ();
                    } else context.ᜀ(ValueError.Div0);
                    break;
            }
        }
    }
    /// <summary>
    /// Two-sample variance comparison. Each sample gets its own two-pass mean and squared-deviation
    /// sum. The larger sample variance is divided by the smaller, and the ratio goes to
    /// Arithmetic.ᜁ, whose value is doubled.
    /// </summary>
    internal sealed class FTestFunction : BondFunctions.StatisticBase {
        internal FTestFunction(global::FormulaCompiler compiler, BondFunctions.CalcKind.NodeKind kind, BondFunctions.Argument[] args, BondFunctions.Argument parent) : base(compiler, kind, BondFunctions.FunctionFlags.Bit7 | BondFunctions.FunctionFlags.Bit14, args, parent) {
        }

        /// <summary>
        /// Bulk form of Accumulate over values[start] to values[start + count - 1]. Phase 0 seeds
        /// the sum with values[start] before looping from 1, so count must be at least one. Phase 1
        /// sums in a local and writes fsa back once at the end.
        /// </summary>
        internal override void AccumulateArray(ref global::FormulaCompiler.CalcContext context, double[] values, int start, int count) {
            if (context.hdw.fsm == 0) {
                context.hdw.fsn += count;
                double sum = context.hdw.frz+values[start];
                for (int i = 1; i < count; i++) sum += values[start+i];
                context.hdw.frz = sum;
            } else {
                double squares = context.hdw.fsa;
                for (int i = 0; i < count; i++) {
                    double deviation = values[start+i]-context.hdw.frz;
                    squares += deviation*deviation;
                }

                context.hdw.fsa = squares;
            }
        }
        /// <summary>
        /// Same as AccumulateArray, but each number is read through evf() on the value sources. The
        /// order is the same in both phases, so phase 1 visits exactly the elements phase 0
        /// counted.
        /// </summary>
        internal override void AccumulateRefArray(ref global::FormulaCompiler.CalcContext context, Worksheet.IValueSource[] values, int start, int count) {
            if (context.hdw.fsm == 0) {
                context.hdw.fsn += count;
                double sum = context.hdw.frz+values[start].evf();
                for (int i = 1; i < count; i++) sum += values[start+i].evf();
                context.hdw.frz = sum;
            } else {
                double squares = context.hdw.fsa;
                for (int i = 0; i < count; i++) {
                    double deviation = values[start+i].evf()-context.hdw.frz;
                    squares += deviation*deviation;
                }

                context.hdw.fsa = squares;
            }
        }
        /// <summary>
        /// Single-value path with the same two phases as the array forms.
        /// </summary>
        internal override void Accumulate(ref global::FormulaCompiler.CalcContext context, double value) {
            if (context.hdw.fsm == 0) {
                context.hdw.fsn++;
                context.hdw.frz += value;
            } else {
                double deviation = value - context.hdw.frz;
                context.hdw.fsa += deviation * deviation;
            }
        }
        /// <summary>
        /// A counted entry adds nothing to the sum in phase 0. In phase 1 it adds frz², the squared
        /// deviation of zero from the mean.
        /// </summary>
        internal override void AccumulateCount(ref global::FormulaCompiler.CalcContext context) {
            if (context.hdw.fsm == 0) context.hdw.fsn++;
            else context.hdw.fsa += context.hdw.frz * context.hdw.frz;
        }
        /// <summary>
        /// The result operand also holds the first sample. arguments[0] is prepared into it, and a
        /// slot obtained through context.hgc() and context.ᜍ() takes the second sample.
        /// ComputeFTest writes its answer back into the first operand, and context.hfy() runs after
        /// the computation.
        /// </summary>
        internal override void EvaluateInto(ref global::FormulaCompiler.CalcContext context, BondFunctions.IOperand result) {
            arguments[0].PrepareChild(ref context, result);
            context.hgc();
            BondFunctions.IOperand second = context.ᜍ();
            arguments[1].PrepareChild(ref context, second);
            ComputeFTest(ref context, result, second);
            context.hfy();
        }
        /// <summary>
        /// Same sequence as EvaluateInto, with PushOperand in place of PrepareChild.
        /// </summary>
        internal override void EvaluateArrayInto(ref global::FormulaCompiler.CalcContext context, BondFunctions.IOperand result) {
            arguments[0].PushOperand(ref context, result);
            context.hgc();
            BondFunctions.IOperand second = context.ᜍ();
            arguments[1].PushOperand(ref context, second);
            ComputeFTest(ref context, result, second);
            context.hfy();
        }
        /// <summary>
        /// Takes the two samples from context.ᜍ() and from the ᜧ() entry one above context.ᜪ().
        /// </summary>
        internal override void EvaluateOuter(ref global::FormulaCompiler.CalcContext context) {
            if (ᜂ(ref context, true)) {
                ComputeFTest(ref context, context.ᜍ(),  context.ᜧ()[context.ᜪ()+1]);
            }
        }

        /// <summary>
        /// Saves all six shared fields, phase included, because both samples are walked twice and
        /// fsm is switched in between. For each sample, pass 0 counts and sums, the sum becomes a
        /// mean, and pass 1 collects squared deviations. The variance is that sum divided by count
        /// - 1.
        /// </summary>
        void ComputeFTest(ref global::FormulaCompiler.CalcContext context, BondFunctions.IOperand first, BondFunctions.IOperand second) {
            var savedOwner = context.hdw.fsl;
            var savedState = context.hdw.fsv;
            var savedMean = context.hdw.frz;
            var savedSquares = context.hdw.fsa;
            var savedCount = context.hdw.fsn;
            var savedPhase = context.hdw.fsm;

            context.hdw.fsv = BondFunctions.ValueTracking.EvaluationState.ᜀ;
            context.hdw.fsl = this;
            context.hdw.frz = context.hdw.fsa = 0;
            context.hdw.fsn = 0;
            context.hdw.fsm = 0;

            bool computed = false;
            first.ᜇ(ref context);

            int firstCount = context.hdw.fsn;
            // A sample with fewer than two values, or a zero variance in either sample, leaves
            // computed false. That ends in Div0.
            if (firstCount >= 2) {
                context.hdw.frz /= firstCount;
                context.hdw.fsm = 1;

                first.ᜇ(ref context);

                double firstVariance = context.hdw.fsa / (firstCount-1);
                // Clearing the totals and the phase before the second sample keeps the first
                // sample's sum and squares out of it.
                context.hdw.frz = context.hdw.fsa = 0;
                context.hdw.fsn = 0;
                context.hdw.fsm = 0;

                second.ᜇ(ref context);
                int secondCount = context.hdw.fsn;
                if (secondCount >= 2) {
                    context.hdw.frz /= secondCount;
                    context.hdw.fsm = 1;

                    second.ᜇ(ref context);

                    double secondVariance = context.hdw.fsa / (secondCount-1);
                    // The larger variance is always the numerator, so the ratio is at least 1, and
                    // the two degree counts follow the same order. For example, variances 8 (5
                    // values) and 2 (4 values) give a ratio of 4 with degrees 4 and 3, so the
                    // result is 2 × Arithmetic.ᜁ(4, 4, 3).
                    if (firstVariance > 0 && secondVariance > 0) {
                        ((BondFunctions.CellValue2)first).AssignNumber(ref context, firstVariance > secondVariance
                            ? Arithmetic.ᜁ(firstVariance/secondVariance, firstCount-1, secondCount-1) * 2
                            : Arithmetic.ᜁ(secondVariance/firstVariance, secondCount-1, firstCount-1) * 2);
                        computed = true;
                    }
                }
            }

            if (!computed) context.ᜀ(ValueError.Div0);

            // Restores only after the result or the error is set, so a nested statistic's caller
            // sees its own totals again.
            context.hdw.frz = savedMean;
            context.hdw.fsa = savedSquares;
            context.hdw.fsn = savedCount;
            context.hdw.fsm = savedPhase;
            context.hdw.fsv = savedState;
            context.hdw.fsl = savedOwner;
        }
    }
    /// <summary>
    /// Two-sample t test taking two samples, tails and type. Type 1 pairs the values cell by cell.
    /// Types 2 and 3 give each sample its own two-pass mean and squared-deviation sum.
    /// </summary>
    internal sealed class TTestFunction2 : BondFunctions.StatisticBase {
        internal TTestFunction2(global::FormulaCompiler compiler, BondFunctions.CalcKind.NodeKind kind, BondFunctions.Argument[] args, BondFunctions.Argument parent) : base(compiler, kind, BondFunctions.FunctionFlags.Bit7 | BondFunctions.FunctionFlags.Bit14, args, parent) {
        }

        /// <summary>
        /// Reads frz once into mean. In phase 0 that is the running sum to add to; in phase 1 it is
        /// the finished mean to subtract. A count of 0 reads no element.
        /// </summary>
        internal override void AccumulateArray(ref global::FormulaCompiler.CalcContext context, double[] values, int start, int count) {
            double mean = context.hdw.frz;
            if (context.hdw.fsm == 0) {
                context.hdw.fsn += count;
                for (int i = 0; i < count; i++) mean += values[start+i];
                context.hdw.frz = mean;
            } else {
                double squares = context.hdw.fsa;
                for (int i = 0; i < count; i++) {
                    double deviation = values[start+i]-mean;
                    squares += deviation*deviation;
                }

                context.hdw.fsa = squares;
            }
        }
        internal override void AccumulateRefArray(ref global::FormulaCompiler.CalcContext context, Worksheet.IValueSource[] values, int start, int count) {
            double mean = context.hdw.frz;
            if (context.hdw.fsm == 0) {
                context.hdw.fsn += count;
                for (int i = 0; i < count; i++) mean += values[start+i].evf();
                context.hdw.frz = mean;
            } else {
                double squares = context.hdw.fsa;
                for (int i = 0; i < count; i++) {
                    double deviation = values[start+i].evf()-mean;
                    squares += deviation*deviation;
                }

                context.hdw.fsa = squares;
            }
        }
        /// <summary>
        /// Single-value path following the same phase rule as the array forms.
        /// </summary>
        internal override void Accumulate(ref global::FormulaCompiler.CalcContext context, double value) {
            if (context.hdw.fsm == 0) {
                context.hdw.fsn++;
                context.hdw.frz += value;
            } else {
                double deviation = value - context.hdw.frz;
                context.hdw.fsa += deviation * deviation;
            }
        }
        /// <summary>
        /// A counted entry acts as the number zero, as in the other statistic classes here.
        /// </summary>
        internal override void AccumulateCount(ref global::FormulaCompiler.CalcContext context) {
            if (context.hdw.fsm == 0) context.hdw.fsn++;
            else context.hdw.fsa += context.hdw.frz * context.hdw.frz;
        }
        /// <summary>
        /// Tails and type are read as integers through fys on arguments 2 and 3, then checked in
        /// ComputeTTestDispatch. The samples go into result and into a fresh slot, and the answer
        /// is written into result.
        /// </summary>
        internal override void EvaluateInto(ref global::FormulaCompiler.CalcContext context, BondFunctions.IOperand result) {
            arguments[0].PrepareChild(ref context, result);
            context.hgc();
            BondFunctions.IOperand second = context.ᜍ();
            arguments[1].PrepareChild(ref context, second);
            BondFunctions.Argument tails = arguments[2], type = arguments[3];
            ComputeTTestDispatch(ref context, result, second, tails.fys(ref context), type.fys(ref context), (BondFunctions.CellValue2)result);
            context.hfy();
        }
        /// <summary>
        /// Stack form. The four operands sit at index through index + 3 in context.ᜧ(), and the
        /// last two are read as integers through ᜠ.
        /// </summary>
        internal override void EvaluateIndexed(ref global::FormulaCompiler.CalcContext context, int index, BondFunctions.CellValue2 result) {
            ComputeTTestDispatch(ref context, context.ᜧ()[index], context.ᜧ()[index+1], context.ᜧ()[index+2].ᜠ(ref context), context.ᜧ()[index+3].ᜠ(ref context), result);
        }
        /// <summary>
        /// When IsImplicitlyWrapped() or context.hfg() holds, every argument is first placed in its
        /// own slot. Number-returning arguments use PushOperand and the rest use PrepareChild. Any
        /// single-value argument (tails or type) for which ᜄ returns true sets needsRange.
        /// </summary>
        internal override void EvaluateArrayInto(ref global::FormulaCompiler.CalcContext context, BondFunctions.IOperand result) {
            if (IsImplicitlyWrapped()||context.hfg()) {
                bool savedFlag = context.hgd();
                int depth = context.ᜪ();
                bool needsRange = false;

                for (int i = 0; i < GetChildCount(); i++) {
                    context.hgc();
                    BondFunctions.IOperand operand = context.ᜍ();
                    BondFunctions.Argument argument = arguments[i];
                    if (argument.ReturnsNumber()) argument.PushOperand(ref context, operand);
                    else argument.PrepareChild(ref context, operand);
                    if (TakesSingleValue(i) && ᜄ(ref context, argument, operand)) needsRange = true;
                }

                // If context.hfn() is true and needsRange is set, EvaluateRange starts from the
                // first pushed slot and that slot is copied into result. If hfn() is true without
                // needsRange, EvaluateInto runs. If hfn() is false, result takes context.hff().
                if (context.hfn()) {
                    if (needsRange) {
                        EvaluateRange(ref context, depth+1, false);
                        result.ᜀ(ref context, context.ᜧ()[depth+1], false);
                    } else EvaluateInto(ref context, result);
                } else result.ᜃ(context.hff());

                // Pops back to the depth recorded before the loop and restores the hgd() flag
                // before returning from this branch.
                context.ᜆ(context.ᜪ()-depth);
                context.ᜀ(savedFlag);
                return;
            }

            EvaluateInto(ref context, result);
        }
        internal override bool TakesSingleValue(int index) {
            // Only tails and type (index 2 and 3) take single values. The two samples are always
            // taken whole.
            return index > 1;
        }
        /// <summary>
        /// Tails must be 1 or 2, and type must be 1, 2 or 3. Anything else, such as tails 3 or type
        /// 0, sets a Num error before either sample is read.
        /// </summary>
        void ComputeTTestDispatch(ref global::FormulaCompiler.CalcContext context, BondFunctions.IOperand first, BondFunctions.IOperand second, int tails, int type, BondFunctions.CellValue2 result) {
            if (tails >= 1 && tails <= 2 && type >= 1 && type <= 3) {
                if (type == 1) ComputeCorrelation(ref context, first, second, tails, result);
                else ComputeTTest(ref context, first, second, tails, type, result);
            } else context.ᜀ(ValueError.Num);
        }
        /// <summary>
        /// Paired comparison. A first sample of one cell falls straight through to Div0, and a
        /// cell-count mismatch gives NA. The statistic is sqrt(n - 1)·|Σx - Σy| / sqrt(n·Σd² - (Σx
        /// - Σy)²), with n - 1 degrees of freedom. For the pairs (5,3), (7,4) and (6,5), d is 2, 3
        /// and 1, Σd is 6 and Σd² is 14, giving sqrt(2)·6 / sqrt(42 - 36) ≈ 3.464.
        /// </summary>
        static void ComputeCorrelation(ref global::FormulaCompiler.CalcContext context, BondFunctions.IOperand first, BondFunctions.IOperand second, int tails, BondFunctions.CellValue2 result) {
            int firstRows = 1, firstColumns = 1;
            first.ᜀ(ref firstRows, ref firstColumns);
            int secondRows = 1, secondColumns = 1;
            second.ᜀ(ref secondRows, ref secondColumns);

            if (firstRows > 1 || firstColumns > 1) {
                if (firstRows*firstColumns != secondRows*secondColumns) {
                    result.ᜁ(ref context, ValueError.NA);
                    return;
                }

                // context.hfz() runs before the two scratch operands are taken. The entry below
                // the top of ᜧ() receives each first value, ᜍ() receives each second value, and
                // context.hfv() follows the loop.
                context.hfz();

                BondFunctions.IOperand firstValue = context.ᜧ()[context.ᜪ()-1];
                BondFunctions.IOperand secondValue = context.ᜍ();
                bool sameShape = (firstRows==secondRows)&&(firstColumns==secondColumns);

                int pairCount = 0;
                double firstSum = 0, secondSum = 0, squaredDifferences = 0;

                // Walks the first sample column by column. When the shapes match, cells pair by
                // position. Otherwise the first cell's row-major index is remapped onto the second
                // sample's shape. For example, with a 2×3 first sample and a 3×2 second sample,
                // row 1, column 2 gives position 5, which is read from the second sample at row 2,
                // column 1.
                for (int column = 0; column < firstColumns; column++) {
                    for (int row = 0; row < firstRows; row++) {
                        first.ᜀ(ref context, row, column, (BondFunctions.CellValue2)firstValue);

                        if (sameShape) second.ᜀ(ref context, row, column, (BondFunctions.CellValue2)secondValue);
                        else {
                            int position = row*firstColumns + column;
                            second.ᜀ(ref context, position/secondColumns, position%secondColumns, (BondFunctions.CellValue2)secondValue);
                        }

                        // A pair counts only when both values pass ᜫ(). Other cells are left out
                        // of both sums, so the two sums always cover the same pairs.
                        if (firstValue.ᜫ() && secondValue.ᜫ()) {
                            double x = firstValue.ᜱ(), y = secondValue.ᜱ();
                            firstSum += x; secondSum += y;
                            // x is reused to hold the difference x - y once both sums have been
                            // updated.
                            x -= y;
                            squaredDifferences += x*x;
                            pairCount++;
                        }
                    }
                }

                context.hfv();

                // A pairCount of 0 falls through to the Div0 below, the same outcome as a
                // single-cell first argument.
                if (pairCount != 0) {
                    result.AssignNumber(ref context, Arithmetic.ᜀ(Math.Sqrt(pairCount-1)*Math.Abs(firstSum-secondSum)/Math.Sqrt(pairCount*squaredDifferences-(firstSum-secondSum)*(firstSum-secondSum)), pairCount-1, tails));
                    return;
                }
            }

            result.ᜁ(ref context, ValueError.Div0);
        }
        /// <summary>
        /// Unpaired t test. Type 2 pools the two squared-deviation sums: t = |m1 - m2| / sqrt(ss1 +
        /// ss2) · sqrt(n1·n2·df / (n1 + n2)), with df = n1 + n2 - 2. Type 3 uses per-sample squared
        /// standard errors, ss / (n - 1) / n, and Welch–Satterthwaite degrees of freedom.
        /// </summary>
        void ComputeTTest(ref global::FormulaCompiler.CalcContext context, BondFunctions.IOperand first, BondFunctions.IOperand second, int tails, int type, BondFunctions.CellValue2 result) {
            var savedOwner = context.hdw.fsl;
            var savedState = context.hdw.fsv;
            var savedMean = context.hdw.frz;
            var savedSquares = context.hdw.fsa;
            var savedCount = context.hdw.fsn;
            var savedPhase = context.hdw.fsm;

            context.hdw.fsv = BondFunctions.ValueTracking.EvaluationState.ᜀ;
            context.hdw.fsl = this;
            context.hdw.frz = context.hdw.fsa = 0;
            context.hdw.fsn = 0;
            context.hdw.fsm = 0;

            bool handled = false;
            first.ᜇ(ref context);

            int firstCount = context.hdw.fsn;
            if (firstCount >= 2) {
                context.hdw.frz /= firstCount;
                // The mean is copied out here because frz is cleared before the second sample is
                // walked.
                double firstMean = context.hdw.frz;
                context.hdw.fsm = 1;

                first.ᜇ(ref context);

                double firstSquares = context.hdw.fsa;
                context.hdw.frz = context.hdw.fsa = 0;
                context.hdw.fsn = 0;
                context.hdw.fsm = 0;

                second.ᜇ(ref context);

                int secondCount = context.hdw.fsn;
                if (secondCount >= 2) {
                    context.hdw.frz /= secondCount;
                    double secondMean = context.hdw.frz;
                    context.hdw.fsm = 1;

                    second.ᜇ(ref context);

                    double secondSquares = context.hdw.fsa;
                    // Spread in either sample is enough. If both samples are constant, handled
                    // stays false and the result is Div0.
                    if (firstSquares > 0 || secondSquares > 0) {
                        if (type == 2) {
                            // Example: {1,2,3} and {4,5,6} have means 2 and 5, ss 2 each and df 4,
                            // so t = 3/2 · sqrt(36/6) ≈ 3.674.
                            double freedom = firstCount+secondCount-2;
                            double statistic = Math.Abs(firstMean-secondMean)/Math.Sqrt(firstSquares+secondSquares)*Math.Sqrt(firstCount*(double)secondCount*freedom/(firstCount+secondCount));
                            result.AssignNumber(ref context, Arithmetic.ᜀ(statistic, freedom, tails));
                        } else {
                            // With the same samples, each error term is 2/2/3 = 1/3, so t =
                            // 3/sqrt(2/3) ≈ 3.674. The weight is 0.5 and df = 1/(0.125 + 0.125) =
                            // 4. If both error terms are zero, Div0 is written into result
                            // directly.
                            double firstError = firstSquares/(firstCount-1)/firstCount, secondError = secondSquares/(secondCount-1)/secondCount;
                            if (firstError+secondError == 0) {
                                result.ᜁ(ref context, ValueError.Div0);
                            } else {
                                double statistic = Math.Abs(firstMean-secondMean)/Math.Sqrt(firstError+secondError);
                                double weight = firstError/(firstError+secondError);
                                double freedom = 1/(weight*weight/(firstCount-1)+(1-weight)*(1-weight)/(secondCount-1));
                                result.AssignNumber(ref context, Arithmetic.ᜀ(statistic, freedom, tails));
                            }
                        }

                        handled = true;
                    }
                }
            }

            if (!handled) context.ᜀ(ValueError.Div0);

            context.hdw.frz = savedMean;
            context.hdw.fsa = savedSquares;
            context.hdw.fsn = savedCount;
            context.hdw.fsm = savedPhase;
            context.hdw.fsv = savedState;
            context.hdw.fsl = savedOwner;
        }
    }
    /// <summary>
    /// Single-sample z test. The array in argument 0 is walked for its mean, and also for its
    /// squared-deviation sum when there is no third argument. Argument 1 supplies the target value,
    /// and optional argument 2 supplies sigma.
    /// </summary>
    internal sealed class ZTestFunction2 : BondFunctions.StatisticBase {
        internal ZTestFunction2(global::FormulaCompiler compiler, BondFunctions.CalcKind.NodeKind kind, BondFunctions.Argument[] args, BondFunctions.Argument parent) : base(compiler, kind, BondFunctions.FunctionFlags.Bit7 | BondFunctions.FunctionFlags.Bit14, args, parent) {
        }

        /// <summary>
        /// Same two-phase bulk accumulation as TTestFunction2's array form.
        /// </summary>
        internal override void AccumulateArray(ref global::FormulaCompiler.CalcContext context, double[] values, int start, int count) {
            double mean = context.hdw.frz;
            if (context.hdw.fsm == 0) {
                context.hdw.fsn += count;
                for (int i = 0; i < count; i++) mean += values[start+i];
                context.hdw.frz = mean;
            } else {
                double squares = context.hdw.fsa;
                for (int i = 0; i < count; i++) {
                    double deviation = values[start+i]-mean;
                    squares += deviation*deviation;
                }

                context.hdw.fsa = squares;
            }
        }
        /// <summary>
        /// Single-value path with the shared two-phase rule.
        /// </summary>
        internal override void Accumulate(ref global::FormulaCompiler.CalcContext context, double value) {
            if (context.hdw.fsm == 0) {
                context.hdw.fsn++;
                context.hdw.frz += value;
            } else {
                double deviation = value - context.hdw.frz;
                context.hdw.fsa += deviation * deviation;
            }
        }
        /// <summary>
        /// A counted entry acts as zero: it only increments fsn in phase 0, and adds frz² in phase
        /// 1.
        /// </summary>
        internal override void AccumulateCount(ref global::FormulaCompiler.CalcContext context) {
            if (context.hdw.fsm == 0) {
                context.hdw.fsn++;
            } else {
                context.hdw.fsa += context.hdw.frz * context.hdw.frz;
            }
        }
        /// <summary>
        /// Argument 0 goes into result and argument 1 into a new slot. Argument 2 goes into a third
        /// slot only when there are three children. ᜆ(GetChildCount() - 1) then drops the one or
        /// two extra slots.
        /// </summary>
        internal override void EvaluateInto(ref global::FormulaCompiler.CalcContext context, BondFunctions.IOperand result) {
            arguments[0].PrepareChild(ref context, result);
            context.hgc();
            BondFunctions.IOperand sample = context.ᜍ();
            arguments[1].PrepareChild(ref context, sample);
            BondFunctions.IOperand sigma = null;
            if (GetChildCount() == 3) {
                context.hgc();
                sigma = context.ᜍ();
                arguments[2].PrepareChild(ref context, sigma);
            }
            ComputeZTest(ref context, result, sample, sigma, (BondFunctions.CellValue2)result);
            context.ᜆ(GetChildCount()-1);
        }
        /// <summary>
        /// sigma is null for a two-argument call, which makes ComputeZTest estimate the spread from
        /// the data.
        /// </summary>
        internal override void EvaluateIndexed(ref global::FormulaCompiler.CalcContext context, int index, BondFunctions.CellValue2 result) {
            ComputeZTest(ref context, context.ᜧ()[index], context.ᜧ()[index+1], GetChildCount() == 3 ? context.ᜧ()[index+2] : null, result);
        }
        /// <summary>
        /// Argument 0 is prepared first. If context.hfm() then reports true, the slot is released,
        /// result takes context.hff() and the flag is restored, all before any other argument is
        /// touched.
        /// </summary>
        internal override void EvaluateArrayInto(ref global::FormulaCompiler.CalcContext context, BondFunctions.IOperand result) {
            if (IsImplicitlyWrapped()||context.hfg()) {
                bool savedFlag = context.hgd();
                int depth = context.ᜪ();
                context.hgc();
                BondFunctions.IOperand first = context.ᜍ();
                arguments[0].PrepareChild(ref context, first);
                if (context.hfm()) {
                    context.hfy();
                    result.ᜃ(context.hff());
                    context.ᜀ(savedFlag);
                    return;
                }
                // The sample, and sigma when present, are placed in slots in the same way as
                // TTestFunction2's single-value arguments. Each can set needsRange through ᜄ.
                context.hgc();
                BondFunctions.IOperand sample = context.ᜍ();
                BondFunctions.Argument argument = arguments[1];
                if (argument.ReturnsNumber()) argument.PushOperand(ref context, sample);
                else argument.PrepareChild(ref context, sample);
                bool needsRange = ᜄ(ref context, arguments[1], sample);

                if (GetChildCount() == 3) {
                    context.hgc();
                    BondFunctions.IOperand sigma = context.ᜍ();
                    argument = arguments[2];
                    if (argument.ReturnsNumber()) argument.PushOperand(ref context, sigma);
                    else argument.PrepareChild(ref context, sigma);
                    if (ᜄ(ref context, arguments[1], sigma)) needsRange = true;
                }

                // Same range-or-direct dispatch, and the same fallback to context.hff(), as in
                // TTestFunction2.
                if (context.hfn()) {
                    if (needsRange) {
                        EvaluateRange(ref context, depth+1, false);
                        result.ᜀ(ref context, context.ᜧ()[depth+1], false);
                    } else EvaluateInto(ref context, result);
                } else result.ᜃ(context.hff());

                context.ᜆ(context.ᜪ()-depth);
                context.ᜀ(savedFlag);
                return;
            }

            EvaluateInto(ref context, result);
        }
        /// <summary>
        /// Both the sample and sigma take single values; only the value array at index 0 is taken
        /// whole.
        /// </summary>
        internal override bool TakesSingleValue(int index) {
            return index != 0;
        }
        /// <summary>
        /// One pass counts and sums the values. Fewer than two values gives Div0, or NA if nothing
        /// was counted. Without sigma, BondFunctions.ᜁ receives sqrt(n)·(target - mean) / sqrt(ss /
        /// (n - 1)); with sigma it receives sqrt(n)·(target - mean) / sigma. Values {2,4,6} with
        /// target 5 give mean 4, ss 8 and sqrt(3)·1/2 ≈ 0.866, or about 1.732 with sigma 1.
        /// </summary>
        void ComputeZTest(ref global::FormulaCompiler.CalcContext context, BondFunctions.IOperand values, BondFunctions.IOperand sample, BondFunctions.IOperand sigma, BondFunctions.CellValue2 result) {
            var savedOwner = context.hdw.fsl;
            var savedState = context.hdw.fsv;
            var savedMean = context.hdw.frz;
            var savedSquares = context.hdw.fsa;
            var savedCount = context.hdw.fsn;
            var savedPhase = context.hdw.fsm;

            context.hdw.fsv = BondFunctions.ValueTracking.EvaluationState.ᜀ;
            context.hdw.fsl = this;
            context.hdw.frz = context.hdw.fsa = 0;
            context.hdw.fsn = 0;
            context.hdw.fsm = 0;

            bool computed = false;
            values.ᜇ(ref context);

            int count = context.hdw.fsn;
            if (count >= 2) {
                context.hdw.frz /= count;
                // The target is read once frz already holds the mean and before any second pass.
                double target = sample.ᜐ(ref context);

                if (sigma == null) {
                    context.hdw.fsm = 1;
                    values.ᜇ(ref context);

                    // The bounds accept only a positive, normal, finite sum of squares.
                    // 2.2250738585072014e-308 is the smallest normal double, so a zero, subnormal,
                    // infinite or NaN sum leaves computed false and gives Div0.
                    if (context.hdw.fsa >= 2.2250738585072014e-308 && context.hdw.fsa <= double.MaxValue) {
                        result.AssignNumber(ref context, BondFunctions.ᜁ(Math.Sqrt(count)*(target-context.hdw.frz)/Math.Sqrt(context.hdw.fsa/(count-1))));
                        computed = true;
                    }
                } else {
                    // No second pass is made when sigma is supplied, so fsa stays at zero on this
                    // path.
                    result.AssignNumber(ref context, BondFunctions.ᜁ(Math.Sqrt((double)count)*(target-context.hdw.frz)/sigma.ᜐ(ref context)));
                    computed = true;
                }
            }

            // count is 0 only when the first pass counted nothing.
            if (!computed) context.ᜀ(count == 0 ? ValueError.NA : ValueError.Div0);

            context.hdw.frz = savedMean;
            context.hdw.fsa = savedSquares;
            context.hdw.fsn = savedCount;
            context.hdw.fsm = savedPhase;
            context.hdw.fsv = savedState;
            context.hdw.fsl = savedOwner;
        }
    }
    /// <summary>
    /// Most-frequent-value function. Every value goes to context.hdw.ᜁ. SelectMode then scans the
    /// int entries from context.hdw.ᜌ() for the largest count above 1 and returns the matching
    /// entry of context.hdw.ᜏ().
    /// </summary>
    internal sealed class ModeSnglFunction : BondFunctions.StatisticBase {
        internal ModeSnglFunction(global::FormulaCompiler compiler, BondFunctions.CalcKind.NodeKind kind, BondFunctions.Argument[] args, BondFunctions.Argument parent) : base(compiler, kind, BondFunctions.FunctionFlags.Bit7 | BondFunctions.FunctionFlags.Bit14, args, parent) {
        }

        /// <summary>
        /// There are no phases here: every value, including the zero from AccumulateDefault, goes
        /// straight to context.hdw.ᜁ.
        /// </summary>
        internal override void AccumulateValue(ref global::FormulaCompiler.CalcContext context, double value) {
            context.hdw.ᜁ(value);
        }
        /// <summary>
        /// A default entry is fed in as the number 0.
        /// </summary>
        internal override void AccumulateDefault(ref global::FormulaCompiler.CalcContext context) {
            AccumulateValue(ref context, 0);
        }
        /// <summary>
        /// The result comes back in context.hef, as it does for StDevPFunction.
        /// </summary>
        internal override void EvaluateInto(ref global::FormulaCompiler.CalcContext context, BondFunctions.IOperand result) {
            ComputeWithFlag(ref context, false);
            ((BondFunctions.CellValue2)result).ᜁ(context.hef);
        }
        internal override void EvaluateArrayInto(ref global::FormulaCompiler.CalcContext context, BondFunctions.IOperand result) {
            ComputeWithFlag(ref context, true);
            ((BondFunctions.CellValue2)result).ᜁ(context.hef);
        }
        internal override void EvaluateToRef(ref global::FormulaCompiler.CalcContext context, ref Worksheet.IValueSource target) {
            ComputeWithFlag(ref context, false);
            target.ᜏ(ref context);
        }
        internal override double Evaluate(ref global::FormulaCompiler.CalcContext context) {
            ComputeWithFlag(ref context, false);
            return context.hef;
        }
        /// <summary>
        /// Same save, reset and restore sequence as ComputeWithFlag, but driven by ᜁ(ref context,
        /// 1). The chosen value is written into the operand from context.ᜍ().
        /// </summary>
        internal override void EvaluateOuter(ref global::FormulaCompiler.CalcContext context) {
            if (ᜂ(ref context, true)) {
                context.hdw.ᜈ();

                var savedOwner = context.hdw.fsl;
                var savedState = context.hdw.fsv;
                var savedFrequencyEnd = context.hdw.ᜍ();
                var savedValueEnd = context.hdw.ᜐ();
                var savedCount = context.hdw.fsn;

                context.hdw.fsv = BondFunctions.ValueTracking.EvaluationState.ᜀ;
                context.hdw.fsl = this;
                context.hdw.fsn = 0;

                ᜁ(ref context, 1);
                ((BondFunctions.CellValue2)context.ᜍ()).ᜁ(SelectMode(ref context, savedValueEnd));

                context.hdw.fsn = savedCount;
                context.hdw.ᜈ(savedFrequencyEnd);
                context.hdw.ᜉ(savedValueEnd);

                context.hdw.fsv = savedState;
                context.hdw.fsl = savedOwner;
            }
        }

        /// <summary>
        /// context.hdw.ᜈ() is called before anything is saved. The positions from ᜍ() and ᜐ() and
        /// the count in fsn are saved here. Afterwards they are put back through fsn,
        /// ᜈ(savedFrequencyEnd) and ᜉ(savedValueEnd), so an enclosing call finds them as it left
        /// them.
        /// </summary>
        void ComputeWithFlag(ref global::FormulaCompiler.CalcContext context, bool asArray) {
            context.hdw.ᜈ();

            var savedOwner = context.hdw.fsl;
            var savedState = context.hdw.fsv;
            var savedFrequencyEnd = context.hdw.ᜍ();
            var savedValueEnd = context.hdw.ᜐ();
            var savedCount = context.hdw.fsn;

            context.hdw.fsv = BondFunctions.ValueTracking.EvaluationState.ᜀ;
            context.hdw.fsl = this;
            context.hdw.fsn = 0;

            // The array form goes through the base ᜀ with the constant 1. Otherwise each
            // argument's fyr is called in order.
            if (asArray) ᜀ(ref context, true, 1, false);
            else for (int i = 0; i < GetChildCount(); i++) arguments[i].fyr(ref context);

            context.hef = SelectMode(ref context, savedValueEnd);

            context.hdw.fsn = savedCount;
            context.hdw.ᜈ(savedFrequencyEnd);
            context.hdw.ᜉ(savedValueEnd);

            context.hdw.fsv = savedState;
            context.hdw.fsl = savedOwner;
        }

        /// <summary>
        /// Looks at the last fsn entries ending at context.hdw.ᜍ() in the int array, and the
        /// matching range ending at ᜐ() in the value array. Only a count strictly greater than the
        /// best so far wins, starting from 1, so a value must reach 2 and ties keep the earliest
        /// entry. For example, counts 1, 3, 3, 2 pick index 1. If every count is 1, or fsn is 0, NA
        /// is set and 0 is returned.
        /// </summary>
        double SelectMode(ref global::FormulaCompiler.CalcContext context, int valueEnd) {
            int count = context.hdw.fsn, modeIndex = -1, bestFrequency = 1;
            int[] frequencies = context.hdw.ᜌ();

            int offset = context.hdw.ᜍ()-count;

            for (int i = 0; i < count; i++) {
                int frequency = frequencies[offset+i];
                if (frequency > bestFrequency) {
                    bestFrequency = frequency;
                    modeIndex = i;
                }
            }

            if (modeIndex >= 0) return context.hdw.ᜏ()[context.hdw.ᜐ()-count+modeIndex];
            else {
                context.ᜀ(ValueError.NA);
                return 0;
            }
        }
    }
    internal sealed partial class ModeMultFunction : BondFunctions.StatisticBase {
        /// <summary>
        /// Accumulates exactly like ModeSnglFunction but passes only Bit14 to the base.
        /// EvaluateInto and EvaluateArrayInto hand the work to ᜀ with false or true and the result
        /// operand.
        /// </summary>
        internal ModeMultFunction(global::FormulaCompiler compiler, BondFunctions.CalcKind.NodeKind kind, BondFunctions.Argument[] args, BondFunctions.Argument parent) : base(compiler, kind, BondFunctions.FunctionFlags.Bit14, args, parent) {
        }

        internal override void AccumulateValue(ref global::FormulaCompiler.CalcContext context, double value) {
            context.hdw.ᜁ(value);
        }
        internal override void AccumulateDefault(ref global::FormulaCompiler.CalcContext context) {
            AccumulateValue(ref context, 0);
        }
        internal override void EvaluateInto(ref global::FormulaCompiler.CalcContext context, BondFunctions.IOperand result) {
            ᜀ(ref context, false, result);
        }
        internal override void EvaluateArrayInto(ref global::FormulaCompiler.CalcContext context, BondFunctions.IOperand result) {
            ᜀ(ref context, true, result);
        }
        /// <summary>
        /// Saves the same fields as ModeSnglFunction.EvaluateOuter. It then passes the saved ᜐ()
        /// position and the operand from context.ᜍ() to ᜀ instead of SelectMode, and restores
        /// everything afterwards.
        /// </summary>
        internal override void EvaluateOuter(ref global::FormulaCompiler.CalcContext context) {
            if (ᜂ(ref context, true)) {
                context.hdw.ᜈ();

                var savedOwner = context.hdw.fsl;
                var savedState = context.hdw.fsv;
                var savedFrequencyEnd = context.hdw.ᜍ();
                var savedValueEnd = context.hdw.ᜐ();
                var savedCount = context.hdw.fsn;

                context.hdw.fsv = BondFunctions.ValueTracking.EvaluationState.ᜀ;
                context.hdw.fsl = this;
                context.hdw.fsn = 0;

                ᜁ(ref context, 1);
                BondFunctions.IOperand result = context.ᜍ();

                ᜀ(ref context, savedValueEnd, result);

                context.hdw.fsn = savedCount;
                context.hdw.ᜈ(savedFrequencyEnd);
                context.hdw.ᜉ(savedValueEnd);

                context.hdw.fsv = savedState;
                context.hdw.fsl = savedOwner;
            }
        }
    }
}
