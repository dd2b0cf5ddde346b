/*
 * Implements worksheet function nodes that evaluate their arguments through a shared calculation
 * context and write a number or an error. The two test functions walk an argument twice: the first
 * pass sums values and counts them, and the second pass sums squared deviations from the mean that
 * the first pass found. Most nodes have several entry points (PrepareChild, EmitError,
 * WriteResult, EvaluateNumber, WriteToCell) that read their arguments in different ways but pass
 * them to one static computation, so changes to the math belong there. Results that are not finite
 * set the Num error, and magnitudes below the smallest normal double become zero.
 */
using System;

internal partial class BondFunctions
{
    internal sealed partial class TTestFunction : aae
    {
        /// <summary>
        /// Two-sample test. Both samples are walked through the accumulator fields on context.hdw:
        /// frz holds the sum and later the mean, fsn the count, fsa the sum of squared deviations,
        /// and fsm selects the pass. Those fields are shared context state, so their previous
        /// values are saved here and restored before returning. That lets this evaluation run
        /// inside another one that is using the same fields.
        /// </summary>
        private void CalculateTTest(ref FormulaCompiler.CalcContext context, IOperand first, IOperand second, int tails, int type, CellValue2 result)
        {
            Argument savedArgument = context.hdw.fsl;
            ᝬ.EvaluationState savedState = context.hdw.fsv;
            double savedSum = context.hdw.frz;
            double savedSumSquares = context.hdw.fsa;
            int savedCount = context.hdw.fsn;
            int savedPass = context.hdw.fsm;
            // The evaluation state and fsl are set before the first walk, and the same fields are
            // reset before each sample, so sums from the first sample never reach the second.
            context.hdw.fsv = ᝬ.EvaluationState.ᜀ;
            context.hdw.fsl = this;
            context.hdw.frz = (context.hdw.fsa = 0.0);
            context.hdw.fsn = 0;
            context.hdw.fsm = 0;
            // Pass 0 only adds values to frz and counts them in fsn. This is the pattern that
            // ZTestFunction's Emit methods below follow.
            first.ᜇ(ref context);
            bool handled = false;
            int firstCount = context.hdw.fsn;
            // A sample needs at least two values. With fewer, handled stays false and the Div0
            // error is raised after the if-blocks.
            if (firstCount >= 2)
            {
                // Dividing turns the sum into the mean in place. The second pass (fsm = 1) then
                // measures each value's deviation against frz, so this must happen before the
                // re-walk.
                context.hdw.frz /= (double)firstCount;
                double firstMean = context.hdw.frz;
                context.hdw.fsm = 1;
                first.ᜇ(ref context);
                double firstSumSquares = context.hdw.fsa;
                // The first sample's squared-deviation sum is copied out before the accumulators
                // are cleared, because the second sample reuses the same fields.
                context.hdw.frz = (context.hdw.fsa = 0.0);
                context.hdw.fsn = 0;
                context.hdw.fsm = 0;
                second.ᜇ(ref context);
                int secondCount = context.hdw.fsn;
                if (secondCount >= 2)
                {
                    context.hdw.frz /= (double)secondCount;
                    double secondMean = context.hdw.frz;
                    context.hdw.fsm = 1;
                    second.ᜇ(ref context);
                    double secondSumSquares = context.hdw.fsa;
                    // If both samples have zero spread, the statistic is undefined and execution
                    // falls through to the Div0 error.
                    if (firstSumSquares > 0.0 || secondSumSquares > 0.0)
                    {
                        handled = true;
                        bool defined = true;
                        double statistic = 0.0;
                        double degrees = 0.0;
                        // Type 2 pools both samples. With {1,3} and {4,6}, each mean differs by 3
                        // and each sum of squares is 2, so degrees = 2 and statistic = 3 / sqrt(4)
                        // * sqrt(2*2*2/4) ≈ 2.121.
                        if (type == 2)
                        {
                            degrees = (double)(firstCount + secondCount - 2);
                            statistic = Math.Abs(firstMean - secondMean) / Math.Sqrt(firstSumSquares + secondSumSquares) * Math.Sqrt((double)firstCount * (double)secondCount * degrees / (double)(firstCount + secondCount));
                        }
                        else
                        {
                            double firstVariance = firstSumSquares / (double)(firstCount - 1) / (double)firstCount;
                            double secondVariance = secondSumSquares / (double)(secondCount - 1) / (double)secondCount;
                            if (firstVariance + secondVariance == 0.0)
                            {
                                // This path writes the error into result itself and clears
                                // defined. It does not set handled to false, so the general Div0
                                // branch below is not reached as well.
                                result.ᜁ(ref context, SpreadsheetGear.ValueError.Div0);
                                defined = false;
                            }
                            else
                            {
                                statistic = Math.Abs(firstMean - secondMean) / Math.Sqrt(firstVariance + secondVariance);
                                double weight = firstVariance / (firstVariance + secondVariance);
                                degrees = 1.0 / (weight * weight / (double)(firstCount - 1) + (1.0 - weight) * (1.0 - weight) / (double)(secondCount - 1));
                            }
                        }
                        if (defined)
                        {
                            // The number comes from the statistic, the degrees of freedom and the
                            // tails argument. Tails is passed on unchecked.
                            result.AssignNumber(ref context, Arithmetic.ᜀ(statistic, degrees, tails));
                        }
                    }
                }
            }
            if (!handled)
            {
                context.ᜀ(SpreadsheetGear.ValueError.Div0);
            }
            // The restore runs on every path through this method, including both error paths, so
            // an enclosing evaluation gets its accumulators back unchanged.
            context.hdw.frz = savedSum;
            context.hdw.fsa = savedSumSquares;
            context.hdw.fsn = savedCount;
            context.hdw.fsm = savedPass;
            context.hdw.fsv = savedState;
            context.hdw.fsl = savedArgument;
        }
    }

    /// <summary>
    /// Maps the kind of result its argument produces to a fixed numeric code, with 16 as the
    /// default.
    /// </summary>
    internal sealed class ByteCountFunction : aad
    {
        internal ByteCountFunction(CalcKind.NodeKind kind, Argument argument) : base(kind, FunctionFlags.ᜈ | FunctionFlags.ᜏ, argument)
        {
        }

        internal override int GetFunctionId()
        {
            return 86;
        }

        /// <summary>
        /// When context.hfn() holds, the argument gac is first evaluated into the operand, and then
        /// EmitBinding overwrites that same operand with the code. Otherwise the operand gets
        /// context.hff(). PushOperand below repeats this logic.
        /// </summary>
        internal override void PrepareChild(ref FormulaCompiler.CalcContext context, IOperand operand)
        {
            if (context.hfn())
            {
                gac.EvaluateInto(ref context, operand);
                this.EmitBinding(ref context, operand, operand);
                return;
            }
            operand.ᜃ(context.hff());
        }

        internal override void PushOperand(ref FormulaCompiler.CalcContext context, IOperand operand)
        {
            if (context.hfn())
            {
                gac.EvaluateInto(ref context, operand);
                this.EmitBinding(ref context, operand, operand);
                return;
            }
            operand.ᜃ(context.hff());
        }

        internal override void EmitBinding(ref FormulaCompiler.CalcContext context, IOperand operand, CellValue2 result)
        {
            // The code stays 16 when context.hfm() is true, and also for any result kind the
            // switch does not list.
            int typeCode = 16;
            if (!context.hfm())
            {
                switch (operand.gdh())
                {
                    // Kinds ᜀ and ᜁ share code 1, and kinds ᜊ through ᜎ all map to 64.
                    case ResultKind.ᜀ:
                    case ResultKind.ᜁ:
                        typeCode = 1;
                        break;
                    case ResultKind.ᜂ:
                        typeCode = 2;
                        break;
                    case ResultKind.ᜃ:
                        typeCode = 4;
                        break;
                    case ResultKind.ᜊ:
                        typeCode = 64;
                        break;
                    case ResultKind.ᜋ:
                        typeCode = 64;
                        break;
                    case ResultKind.ᜌ:
                        typeCode = 64;
                        break;
                    case ResultKind.ᜍ:
                        typeCode = 64;
                        break;
                    case ResultKind.ᜎ:
                        typeCode = 64;
                        break;
                }
            }
            // The code is written as a double into result, which may be the operand itself when
            // called from PrepareChild.
            result.ᜁ((double)typeCode);
            context.ᜮ();
        }

        internal override void WriteResult(ref FormulaCompiler.CalcContext context, ref Worksheet.IValueSource target)
        {
            // The value comes from EvaluateNumber, which this class inherits.
            target.ᜀ(ref context, this.EvaluateNumber(ref context));
        }

        /// <summary>
        /// Returning false marks no argument as taking a single value, so no array argument
        /// switches this function to element-wise evaluation.
        /// </summary>
        internal override bool TakesSingleValue(int index)
        {
            return false;
        }
    }

    /// <summary>
    /// Every evaluation path of this node produces the Name error, whatever its arguments are.
    /// </summary>
    internal class NameErrorFunction : ម
    {
        internal NameErrorFunction(CalcKind.NodeKind kind, Argument[] arguments, int functionId) : base(kind, GetFunctionFlags(functionId), arguments, functionId)
        {
        }

        /// <summary>
        /// The operand is cast to CellValue2 and set to the Name error. No child argument is
        /// evaluated. PushOperand delegates here.
        /// </summary>
        internal override void PrepareChild(ref FormulaCompiler.CalcContext context, IOperand operand)
        {
            ((CellValue2)operand).ᜁ(ref context, SpreadsheetGear.ValueError.Name);
        }

        internal override void PushOperand(ref FormulaCompiler.CalcContext context, IOperand operand)
        {
            this.PrepareChild(ref context, operand);
        }

        internal override void EmitError(ref FormulaCompiler.CalcContext context, int index, CellValue2 result)
        {
            result.ᜁ(ref context, SpreadsheetGear.ValueError.Name);
        }

        /// <summary>
        /// After context.hfx() and context.hgc(), the operand returned by context.ᜍ() receives the
        /// Name error.
        /// </summary>
        internal override void ឆ(ref FormulaCompiler.CalcContext context)
        {
            context.hfx();
            context.hgc();
            ((CellValue2)context.ᜍ()).ᜁ(ref context, SpreadsheetGear.ValueError.Name);
        }

        /// <summary>
        /// Only code 379 adds flag ᜄ. Every other code gets ᜇ | ᜋ. Visit reuses this method so the
        /// flags match the ones passed to the constructor.
        /// </summary>
        internal static FunctionFlags GetFunctionFlags(int code)
        {
            if (code == 379)
            {
                return FunctionFlags.ᜄ | FunctionFlags.ᜇ | FunctionFlags.ᜋ;
            }
            return FunctionFlags.ᜇ | FunctionFlags.ᜋ;
        }

        internal override void Visit(FormulaCompiler compiler)
        {
            this.ᜀ(compiler, GetFunctionFlags(this.GetFunctionId()), this.fzz);
        }

        internal override void fyx(ref FormulaCompiler.CalcContext context)
        {
            context.ᜀ((Argument)this);
        }

        /// <summary>
        /// Intentionally empty override.
        /// </summary>
        internal override void fyz()
        {
        }
    }

    /// <summary>
    /// Produces a reference taken from its single argument gac, with context.hfp() applied to the
    /// copied reference data each time.
    /// </summary>
    internal sealed class ReferenceFunction : aad
    {
        internal ReferenceFunction(CalcKind.NodeKind kind, Argument argument) : base(kind, FunctionFlags.ᜉ | FunctionFlags.ᜏ, argument)
        {
        }

        internal override int GetFunctionId()
        {
            return 113;
        }

        /// <summary>
        /// The reference is copied into the operand's Format, hfp() is applied, and then
        /// operand.fxs() runs. The order matters: hfp() must act on the copied data.
        /// </summary>
        internal override void PrepareChild(ref FormulaCompiler.CalcContext context, IOperand operand)
        {
            gac.CopyReference(ref context, ref operand.Format);
            operand.Format.ᜂ(context.hfp());
            operand.fxs();
        }

        internal override void EmitBinding(ref FormulaCompiler.CalcContext context, IOperand operand, CellValue2 result)
        {
            operand.gdn(ref context);
            operand.Format.ᜂ(context.hfp());
            // When result is the operand itself, its Format was already updated above, so copying
            // it again is skipped.
            if (result != operand)
            {
                result.ᜂ(ref operand.Format);
            }
        }

        internal override void WriteResult(ref FormulaCompiler.CalcContext context, ref Worksheet.IValueSource target)
        {
            // context.hgc() comes before ᜍ() obtains the working operand, and hfy() comes after
            // the target is written. This hgc/ᜍ/hfy sequence recurs throughout the file.
            context.hgc();
            IOperand operand = context.ᜍ();
            gac.CopyReference(ref context, ref operand.Format);
            operand.Format.ᜂ(context.hfp());
            context.ᜀ(ref target, ref operand.Format);
            context.hfy();
        }

        internal override void CopyReference(ref FormulaCompiler.CalcContext context, ref TagTable tags)
        {
            gac.CopyReference(ref context, ref tags);
            tags.ᜂ(context.hfp());
        }

        internal override void Visit(FormulaCompiler compiler)
        {
            this.ᜀ(compiler, FunctionFlags.ᜁ | FunctionFlags.ᜇ, gac);
        }
    }

    /// <summary>
    /// Converts its single argument into a number-like value according to the argument's result
    /// kind.
    /// </summary>
    internal sealed class SumFunction : aad
    {
        internal SumFunction(CalcKind.NodeKind kind, Argument argument) : base(kind, FunctionFlags.ᜈ | FunctionFlags.ᜏ, argument)
        {
        }

        internal override int GetFunctionId()
        {
            return 33;
        }

        internal override void PrepareChild(ref FormulaCompiler.CalcContext context, IOperand operand)
        {
            gac.PrepareChild(ref context, operand);
            // Each result kind gets its own treatment. ᜀ resets the operand, ᜁ keeps it unchanged,
            // ᜂ converts the operand's Format through context.ᜂ, and ᜃ becomes the Value error.
            // Any other kind is left as it is.
            operand.gde(ref context);
            switch (operand.gdh())
            {
                case ResultKind.ᜀ:
                    operand.Reset();
                    return;
                case ResultKind.ᜁ:
                    return;
                case ResultKind.ᜂ:
                    ((CellValue2)operand).ᜁ(context.ᜂ(ref operand.Format));
                    return;
                case ResultKind.ᜃ:
                    ((CellValue2)operand).ᜁ(ref context, SpreadsheetGear.ValueError.Value);
                    return;
                default:
                    return;
            }
        }

        internal override void EmitBinding(ref FormulaCompiler.CalcContext context, IOperand operand, CellValue2 result)
        {
            // Kinds not listed in the switch cause operand.gde to run, and the kind is then tested
            // again. The loop ends only when the operand reaches one of the five listed kinds.
            for (; ;)
            {
                switch (operand.gdh())
                {
                    case ResultKind.ᜀ:
                        result.Reset();
                        return;
                    case ResultKind.ᜁ:
                        result.ᜁ(operand.ᜱ());
                        return;
                    case ResultKind.ᜂ:
                        result.ᜁ(context.ᜂ(ref operand.Format));
                        return;
                    case ResultKind.ᜃ:
                        result.ᜁ(ref context, SpreadsheetGear.ValueError.Value);
                        return;
                    // Kind ᜄ passes the operand's ᜧ() value through as the result, which no branch
                    // of PrepareChild does.
                    case ResultKind.ᜄ:
                        result.ᜁ(ref context, operand.ᜧ());
                        return;
                }
                operand.gde(ref context);
            }
        }

        internal override void WriteResult(ref FormulaCompiler.CalcContext context, ref Worksheet.IValueSource target)
        {
            context.hgc();
            IOperand operand = context.ᜍ();
            // PrepareChild does the conversion, and NumberValue is read from the prepared operand.
            this.PrepareChild(ref context, operand);
            target.ᜀ(ref context, operand.NumberValue);
            context.hfy();
        }

        internal override double EvaluateNumber(ref FormulaCompiler.CalcContext context)
        {
            context.hgc();
            IOperand operand = context.ᜍ();
            // In this method hfy() runs before NumberValue is read, while WriteResult reads the
            // value first.
            this.PrepareChild(ref context, operand);
            context.hfy();
            return operand.NumberValue;
        }
    }

    /// <summary>
    /// Depreciation between two periods. Arguments, in order: cost, salvage, life, start period,
    /// end period, an optional factor (default 2) and an optional no-switch flag (default 0).
    /// </summary>
    internal sealed class DepreciationFunction : ម
    {
        internal DepreciationFunction(CalcKind.NodeKind kind, Argument[] arguments) : base(kind, FunctionFlags.ᜈ | FunctionFlags.ᜏ, arguments, 222)
        {
        }

        internal override void PrepareChild(ref FormulaCompiler.CalcContext context, IOperand operand)
        {
            ((CellValue2)operand).ᜁ(ComputeDepreciation(ref context, this.fzz[0].EvaluateNumber(ref context), this.fzz[1].EvaluateNumber(ref context), this.fzz[2].EvaluateNumber(ref context), this.fzz[3].EvaluateNumber(ref context), this.fzz[4].EvaluateNumber(ref context), (this.GetChildCount() > 5) ? this.fzz[5].EvaluateNumber(ref context) : 2.0, (this.GetChildCount() > 6) ? this.fzz[6].EvaluateNumber(ref context) : 0.0));
        }

        /// <summary>
        /// Operands are read from context.ᜧ() starting at index. A factor operand that fails its
        /// ᜩ() check after gde is dropped, and the default 2 is used instead.
        /// </summary>
        internal override void EmitError(ref FormulaCompiler.CalcContext context, int index, CellValue2 result)
        {
            IOperand factorOperand = null;
            if (this.GetChildCount() > 5)
            {
                factorOperand = context.ᜧ()[index + 5];
                factorOperand.gde(ref context);
                if (factorOperand.ᜩ())
                {
                    factorOperand = null;
                }
            }
            result.ᜁ(ComputeDepreciation(ref context, context.ᜧ()[index].ᜐ(ref context), context.ᜧ()[index + 1].ᜐ(ref context), context.ᜧ()[index + 2].ᜐ(ref context), context.ᜧ()[index + 3].ᜐ(ref context), context.ᜧ()[index + 4].ᜐ(ref context), (factorOperand != null) ? factorOperand.ᜐ(ref context) : 2.0, (this.GetChildCount() > 6) ? context.ᜧ()[index + 6].ᜐ(ref context) : 0.0));
        }

        internal override void WriteResult(ref FormulaCompiler.CalcContext context, ref Worksheet.IValueSource target)
        {
            target.ᜀ(ref context, ComputeDepreciation(ref context, this.fzz[0].EvaluateNumber(ref context), this.fzz[1].EvaluateNumber(ref context), this.fzz[2].EvaluateNumber(ref context), this.fzz[3].EvaluateNumber(ref context), this.fzz[4].EvaluateNumber(ref context), (this.GetChildCount() > 5) ? this.fzz[5].EvaluateNumber(ref context) : 2.0, (this.GetChildCount() > 6) ? this.fzz[6].EvaluateNumber(ref context) : 0.0));
        }

        internal override double EvaluateNumber(ref FormulaCompiler.CalcContext context)
        {
            return ComputeDepreciation(ref context, this.fzz[0].EvaluateNumber(ref context), this.fzz[1].EvaluateNumber(ref context), this.fzz[2].EvaluateNumber(ref context), this.fzz[3].EvaluateNumber(ref context), this.fzz[4].EvaluateNumber(ref context), (this.GetChildCount() > 5) ? this.fzz[5].EvaluateNumber(ref context) : 2.0, (this.GetChildCount() > 6) ? this.fzz[6].EvaluateNumber(ref context) : 0.0);
        }

        internal override void WriteToCell(ref FormulaCompiler.CalcContext context)
        {
            context.hcl.ᜀ(ComputeDepreciation(ref context, this.fzz[0].EvaluateNumber(ref context), this.fzz[1].EvaluateNumber(ref context), this.fzz[2].EvaluateNumber(ref context), this.fzz[3].EvaluateNumber(ref context), this.fzz[4].EvaluateNumber(ref context), (this.GetChildCount() > 5) ? this.fzz[5].EvaluateNumber(ref context) : 2.0, (this.GetChildCount() > 6) ? this.fzz[6].EvaluateNumber(ref context) : 0.0));
        }

        /// <summary>
        /// The result is the remaining value above salvage at the start period minus the same
        /// quantity at the end period, so it covers the periods from start to end. Invalid input,
        /// or a result that is infinite or NaN, sets the Num error and returns 0.
        /// </summary>
        private static double ComputeDepreciation(ref FormulaCompiler.CalcContext context, double cost, double salvage, double life, double startPeriod, double endPeriod, double factor, double noSwitch)
        {
            // Conditions: cost, salvage, start and factor are not negative; life is positive; and
            // start ≤ end ≤ life. A NaN in any argument fails these comparisons and leads to the
            // Num error.
            if (cost >= 0.0 && salvage >= 0.0 && life > 0.0 && startPeriod >= 0.0 && endPeriod >= startPeriod && endPeriod <= life && factor >= 0.0)
            {
                // The per-period rate is factor / life, capped at 1. For example, factor 2 with
                // life 5 gives 0.4, and factor 2 with life 1 gives 2, which the cap reduces to 1.
                double rate = factor / life;
                if (rate > 1.0)
                {
                    rate = 1.0;
                }
                double straightLineAmount = 0.0;
                double switchValue = 0.0;
                // A non-zero noSwitch makes the switch period infinite, so
                // ComputeDepreciationPeriod always takes its declining-balance branch.
                double switchPeriod = (noSwitch == 0.0) ? FindPeriodCount(cost, salvage, life, rate, ref straightLineAmount, ref switchValue) : double.PositiveInfinity;
                double startValue = ComputeDepreciationPeriod(cost, salvage, rate, startPeriod, straightLineAmount, switchPeriod, switchValue);
                double endValue = ComputeDepreciationPeriod(cost, salvage, rate, endPeriod, straightLineAmount, switchPeriod, switchValue);
                double difference = startValue - endValue;
                double magnitude = Math.Abs(difference);
                // Infinity and NaN fail this test and fall through to the Num error.
                if (magnitude <= double.MaxValue)
                {
                    // Magnitudes below the smallest normal double are returned as exactly 0.
                    if (magnitude >= 2.2250738585072014e-308)
                    {
                        return difference;
                    }
                    return 0.0;
                }
            }
            context.ᜀ(SpreadsheetGear.ValueError.Num);
            return 0.0;
        }

        /// <summary>
        /// Binary search over whole periods 0 to ceil(life) for the last period whose declining
        /// amount is larger than spreading the remaining value over the remaining life. The search
        /// depends on that condition holding for an initial run of periods and not after it. The
        /// method returns the period after that one as the switch period, and sets
        /// straightLineAmount and switchValue through the ref parameters.
        /// </summary>
        private static double FindPeriodCount(double cost, double salvage, double life, double rate, ref double straightLineAmount, ref double switchValue)
        {
            int low = 0;
            int high = (int)Math.Ceiling(life);
            int lastPeriod = -1;
            // If no period qualifies, lastPeriod stays -1, switchValue stays cost and the switch
            // period is 0. Straight-line then runs from the start as (cost - salvage) / life.
            switchValue = cost;
            while (low <= high)
            {
                int middle = (high + low) / 2;
                double bookValue = cost * BetaHelper.ᜁ(1.0 - rate, (double)middle);
                double decliningAmount = bookValue * rate;
                // The declining amount is capped so the book value never drops below salvage.
                if (bookValue - decliningAmount < salvage)
                {
                    decliningAmount = bookValue - salvage;
                }
                double straightAmount = (bookValue - salvage) / (life - (double)middle);
                if (decliningAmount > straightAmount)
                {
                    lastPeriod = middle;
                    // Records the value left after this period's declining step. Later qualifying
                    // periods overwrite it, so it ends as the value at the switch.
                    switchValue = bookValue - decliningAmount;
                    low = middle + 1;
                }
                else
                {
                    high = middle - 1;
                }
            }
            // Salvage is subtracted here so that both branches of ComputeDepreciationPeriod
            // measure value above salvage. For example, a remaining value of 300 with life 5 and
            // lastPeriod 2 gives 300 / (5 - 3) = 150 per period and a switch period of 3.
            switchValue -= salvage;
            straightLineAmount = switchValue / (life - (double)(lastPeriod + 1));
            // A negative straight-line amount, which arises when the value at the switch is
            // already below salvage, is clamped to zero.
            if (straightLineAmount < 0.0)
            {
                straightLineAmount = 0.0;
            }
            return (double)(lastPeriod + 1);
        }

        /// <summary>
        /// Before the switch period, the book value is taken at the whole periods, one period's
        /// declining step is applied in proportion to the fractional part, salvage is subtracted,
        /// and the result is floored at 0. From the switch onward, the value falls linearly from
        /// switchValue by straightLineAmount per period.
        /// </summary>
        private static double ComputeDepreciationPeriod(double cost, double salvage, double rate, double period, double straightLineAmount, double switchPeriod, double switchValue)
        {
            if (period < switchPeriod)
            {
                double wholePeriods = Math.Floor(period);
                double bookValue = cost * BetaHelper.ᜁ(1.0 - rate, wholePeriods);
                return Math.Max(bookValue - bookValue * rate * (period - wholePeriods) - salvage, 0.0);
            }
            return switchValue - straightLineAmount * (period - switchPeriod);
        }
    }

    /// <summary>
    /// Computes a day-of-week number from a date serial and an optional return-type argument, using
    /// the weekendFlag given at construction.
    /// </summary>
    internal sealed class WeekdayFunction : ម
    {
        private bool GetWeekendFlag()
        {
            return this.weekendFlag;
        }

        /// <summary>
        /// Nodes with different weekend flags are never equal. The cast to WeekdayFunction runs
        /// only after base.Equals has returned true.
        /// </summary>
        internal override bool Equals(Argument other)
        {
            return base.Equals(other) && this.GetWeekendFlag() == ((WeekdayFunction)other).GetWeekendFlag();
        }

        public override int GetHashCode()
        {
            // The flag is mixed in as 1 or 3, so nodes that are equal under Equals also hash the
            // same.
            return HashOps.ᜀ(base.GetHashCode(), this.GetWeekendFlag() ? 1 : 3);
        }

        internal WeekdayFunction(CalcKind.NodeKind kind, Argument[] arguments, bool weekendFlag) : base(kind, FunctionFlags.ᜈ | FunctionFlags.ᜏ, arguments, 70)
        {
            this.weekendFlag = weekendFlag;
        }

        internal override void PrepareChild(ref FormulaCompiler.CalcContext context, IOperand operand)
        {
            ((CellValue2)operand).ᜁ(this.ComputeWeekday(ref context, this.fzz[0].EvaluateNumber(ref context), (this.GetChildCount() == 1) ? 1 : this.fzz[1].fyt(ref context, 1, 17)));
        }

        internal override void EmitError(ref FormulaCompiler.CalcContext context, int index, CellValue2 result)
        {
            result.ᜁ(this.ComputeWeekday(ref context, context.ᜧ()[index].ᜐ(ref context), (this.GetChildCount() == 1) ? 1 : context.ᜧ()[index + 1].ᜃ(ref context, 1, 17)));
        }

        internal override void WriteResult(ref FormulaCompiler.CalcContext context, ref Worksheet.IValueSource target)
        {
            target.ᜀ(ref context, this.ComputeWeekday(ref context, this.fzz[0].EvaluateNumber(ref context), (this.GetChildCount() == 1) ? 1 : this.fzz[1].fyt(ref context, 1, 17)));
        }

        internal override double EvaluateNumber(ref FormulaCompiler.CalcContext context)
        {
            return this.ComputeWeekday(ref context, this.fzz[0].EvaluateNumber(ref context), (this.GetChildCount() == 1) ? 1 : this.fzz[1].fyt(ref context, 1, 17));
        }

        internal override void Visit(FormulaCompiler compiler)
        {
            this.ᜀ(compiler, FunctionFlags.ᜁ | FunctionFlags.ᜈ, this.fzz);
        }

        /// <summary>
        /// The result is (context.hdq.gxx() + dayOffsets[returnType]) % 7 + dayFactors[returnType].
        /// For return type 2, that is (d + 6) % 7 + 1, so d = 0 gives 7 and d = 1 gives 1. The Num
        /// error is raised if the serial fails DateUtils.ᜁ or the return type is unsupported.
        /// </summary>
        internal double ComputeWeekday(ref FormulaCompiler.CalcContext context, double serial, int returnType)
        {
            bool flag = this.GetWeekendFlag();
            // The bounds check comes before the lookup, so only indices 1 to 17 reach the tables.
            // An entry of -1 marks a return type as unsupported.
            if (DateUtils.ᜁ(serial, flag) && returnType >= 1 && returnType <= 17 && dayOffsets[returnType] != -1)
            {
                // context.hdq is loaded with the serial and flag before gxx() is read, so these
                // two calls must stay in this order.
                context.hdq.ᜄ(serial, flag);
                return (context.hdq.gxx() + dayOffsets[returnType]) % 7 + dayFactors[returnType];
            }
            context.ᜀ(SpreadsheetGear.ValueError.Num);
            return 0.0;
        }

        /// <summary>
        /// Set once in the constructor. It takes part in Equals, GetHashCode and the date check.
        /// </summary>
        private readonly bool weekendFlag;

        /// <summary>
        /// Indexed by return type, with entries 0 and 4 to 10 set to -1. Added to the base value
        /// before taking the remainder by 7.
        /// </summary>
        private static int[] dayOffsets = new int[]
        {
            -1,
            6,
            5,
            5,
            -1,
            -1,
            -1,
            -1,
            -1,
            -1,
            -1,
            5,
            4,
            3,
            2,
            1,
            0,
            6
        };

        /// <summary>
        /// Added after the remainder by 7, so it gives each return type its starting number. Its -1
        /// entries line up with those in dayOffsets.
        /// </summary>
        private static int[] dayFactors = new int[]
        {
            -1,
            1,
            1,
            0,
            -1,
            -1,
            -1,
            -1,
            -1,
            -1,
            -1,
            1,
            1,
            1,
            1,
            1,
            1,
            1
        };
    }

    /// <summary>
    /// Gamma distribution of x with shape alpha and scale beta, returning the cumulative or density
    /// value depending on the fourth argument.
    /// </summary>
    internal sealed class GammaFunction2 : aaf
    {
        internal GammaFunction2(CalcKind.NodeKind kind, Argument value, Argument alpha, Argument beta, Argument cumulative) : base(kind, FunctionFlags.ᜈ | FunctionFlags.ᜏ, value, alpha, beta, cumulative)
        {
        }

        internal override int GetFunctionId()
        {
            return 302;
        }

        internal override void PrepareChild(ref FormulaCompiler.CalcContext context, IOperand operand)
        {
            ((CellValue2)operand).ᜁ(ComputeGammaDistribution(ref context, this.gai.EvaluateNumber(ref context), this.ᜁ.EvaluateNumber(ref context), this.ᜂ.EvaluateNumber(ref context), this.ᜃ.ខ(ref context)));
        }

        internal override void EmitError(ref FormulaCompiler.CalcContext context, int index, CellValue2 result)
        {
            result.ᜁ(ComputeGammaDistribution(ref context, context.ᜧ()[index].ᜐ(ref context), context.ᜧ()[index + 1].ᜐ(ref context), context.ᜧ()[index + 2].ᜐ(ref context), context.ᜧ()[index + 3].ᜍ(ref context)));
        }

        internal override void WriteResult(ref FormulaCompiler.CalcContext context, ref Worksheet.IValueSource target)
        {
            target.ᜀ(ref context, ComputeGammaDistribution(ref context, this.gai.EvaluateNumber(ref context), this.ᜁ.EvaluateNumber(ref context), this.ᜂ.EvaluateNumber(ref context), this.ᜃ.ខ(ref context)));
        }

        internal override double EvaluateNumber(ref FormulaCompiler.CalcContext context)
        {
            return ComputeGammaDistribution(ref context, this.gai.EvaluateNumber(ref context), this.ᜁ.EvaluateNumber(ref context), this.ᜂ.EvaluateNumber(ref context), this.ᜃ.ខ(ref context));
        }

        internal override void WriteToCell(ref FormulaCompiler.CalcContext context)
        {
            context.hcl.ᜀ(ComputeGammaDistribution(ref context, this.gai.EvaluateNumber(ref context), this.ᜁ.EvaluateNumber(ref context), this.ᜂ.EvaluateNumber(ref context), this.ᜃ.ខ(ref context)));
        }

        /// <summary>
        /// alpha and beta must be positive and x not negative, otherwise the Num error is set. When
        /// x = 0, value stays 0 in both modes.
        /// </summary>
        internal static double ComputeGammaDistribution(ref FormulaCompiler.CalcContext context, double x, double alpha, double beta, bool cumulative)
        {
            if (alpha > 0.0 && beta > 0.0 && x >= 0.0)
            {
                double value = 0.0;
                if (x > 0.0)
                {
                    if (cumulative)
                    {
                        value = 1.0 - Math.Exp(-BetaHelper.ᜁ(x / beta, alpha));
                        // Very small cumulative values lose relative precision in 1 - exp(...).
                        // Below 1e-8, the code replaces that value with density * x / alpha.
                        if (value < 1E-08)
                        {
                            value = GammaDensity(x, alpha, beta) * x / alpha;
                        }
                    }
                    else
                    {
                        value = GammaDensity(x, alpha, beta);
                    }
                }
                // As in the depreciation check, a non-finite value sets the Num error and values
                // below the smallest normal double become 0.
                double magnitude = Math.Abs(value);
                if (magnitude <= double.MaxValue)
                {
                    if (magnitude >= 2.2250738585072014e-308)
                    {
                        return value;
                    }
                    return 0.0;
                }
            }
            context.ᜀ(SpreadsheetGear.ValueError.Num);
            return 0.0;
        }

        private static double GammaDensity(double x, double alpha, double beta)
        {
            return alpha / BetaHelper.ᜁ(beta, alpha) * BetaHelper.ᜁ(x, alpha - 1.0) * Math.Exp(-BetaHelper.ᜁ(x / beta, alpha));
        }
    }

    /// <summary>
    /// One-sample test: compares a value with the mean of an array argument, using either a sigma
    /// argument or the sample standard deviation. The Emit methods carry out the two accumulation
    /// passes that ComputeZTest starts.
    /// </summary>
    internal sealed class ZTestFunction : aae
    {
        internal ZTestFunction(CalcKind.NodeKind kind, Argument[] arguments) : base(kind, arguments, 324)
        {
        }

        /// <summary>
        /// When fsm is 0, the method adds the block's values to frz and count to fsn. Otherwise frz
        /// already holds the mean, so the local named sum is the mean and each squared deviation is
        /// added to fsa.
        /// </summary>
        internal override void EmitNumbers(ref FormulaCompiler.CalcContext context, double[] values, int offset, int count)
        {
            double sum = context.hdw.frz;
            int i;
            if (context.hdw.fsm == 0)
            {
                context.hdw.fsn += count;
                for (i = 0; i < count; i++)
                {
                    sum += values[offset + i];
                }
                context.hdw.frz = sum;
                return;
            }
            double sumSquares = context.hdw.fsa;
            for (i = 0; i < count; i++)
            {
                double deviation = values[offset + i] - sum;
                sumSquares += deviation * deviation;
            }
            context.hdw.fsa = sumSquares;
        }

        internal override void EmitNumber(ref FormulaCompiler.CalcContext context, double value)
        {
            if (context.hdw.fsm == 0)
            {
                context.hdw.fsn++;
                context.hdw.frz += value;
                return;
            }
            double deviation = value - context.hdw.frz;
            context.hdw.fsa += deviation * deviation;
        }

        /// <summary>
        /// A node without a value counts as one item in the first pass, and in the second pass adds
        /// the squared mean, which is the squared deviation of a zero. The node is therefore
        /// treated as the value 0.
        /// </summary>
        internal override void EmitNode(ref FormulaCompiler.CalcContext context)
        {
            if (context.hdw.fsm == 0)
            {
                context.hdw.fsn++;
                return;
            }
            context.hdw.fsa += context.hdw.frz * context.hdw.frz;
        }

        /// <summary>
        /// The array goes into the given operand. The value and the optional sigma are evaluated
        /// into extra operands obtained through hgc/ᜍ, and context.ᜆ is then called with the number
        /// of those extra operands.
        /// </summary>
        internal override void PrepareChild(ref FormulaCompiler.CalcContext context, IOperand operand)
        {
            this.fzz[0].PrepareChild(ref context, operand);
            context.hgc();
            IOperand valueOperand = context.ᜍ();
            this.fzz[1].PrepareChild(ref context, valueOperand);
            IOperand sigmaOperand = null;
            if (this.GetChildCount() == 3)
            {
                context.hgc();
                sigmaOperand = context.ᜍ();
                this.fzz[2].PrepareChild(ref context, sigmaOperand);
            }
            this.ComputeZTest(ref context, operand, valueOperand, sigmaOperand, operand);
            context.ᜆ(this.GetChildCount() - 1);
        }

        internal override void EmitError(ref FormulaCompiler.CalcContext context, int index, CellValue2 result)
        {
            this.ComputeZTest(ref context, context.ᜧ()[index], context.ᜧ()[index + 1], (this.GetChildCount() == 3) ? context.ᜧ()[index + 2] : null, result);
        }

        /// <summary>
        /// Only the first argument may be an array. The value and sigma arguments are single
        /// values, so arrays passed there trigger element-wise evaluation.
        /// </summary>
        internal override bool TakesSingleValue(int index)
        {
            return index != 0;
        }

        /// <summary>
        /// Like CalculateTTest, this saves the shared accumulators on context.hdw, runs two passes
        /// over the array and restores the fields before returning.
        /// </summary>
        private void ComputeZTest(ref FormulaCompiler.CalcContext context, IOperand array, IOperand valueOperand, IOperand sigmaOperand, CellValue2 result)
        {
            Argument savedArgument = context.hdw.fsl;
            ᝬ.EvaluationState savedState = context.hdw.fsv;
            double savedSum = context.hdw.frz;
            double savedSumSquares = context.hdw.fsa;
            int savedCount = context.hdw.fsn;
            int savedPass = context.hdw.fsm;
            context.hdw.fsv = ᝬ.EvaluationState.ᜀ;
            context.hdw.fsl = this;
            context.hdw.frz = (context.hdw.fsa = 0.0);
            context.hdw.fsn = 0;
            context.hdw.fsm = 0;
            array.ᜇ(ref context);
            bool handled = false;
            int count = context.hdw.fsn;
            // With no values the error is NA. With one value, or with no sigma and a deviation sum
            // that is zero or not finite, the error is Div0.
            if (count >= 2)
            {
                // The sum becomes the mean in place, because the second pass measures deviations
                // against frz.
                context.hdw.frz /= (double)count;
                double value = valueOperand.ᜐ(ref context);
                if (sigmaOperand == null)
                {
                    context.hdw.fsm = 1;
                    array.ᜇ(ref context);
                    // Without sigma, the sample standard deviation is sqrt(fsa / (n - 1)). For the
                    // array {1,3} and value 4: the mean is 2, fsa is 2, the deviation is sqrt(2)
                    // and the statistic is sqrt(2) * 2 / sqrt(2) = 2 before BondFunctions.ᜁ is
                    // applied.
                    if (context.hdw.fsa >= 2.2250738585072014e-308 && context.hdw.fsa <= double.MaxValue)
                    {
                        result.AssignNumber(ref context, BondFunctions.ᜁ(Math.Sqrt((double)count) * (value - context.hdw.frz) / Math.Sqrt(context.hdw.fsa / (double)(count - 1))));
                        handled = true;
                    }
                }
                else
                {
                    // With a sigma argument, no second pass runs, and sigma is used in place of
                    // the sample deviation without a range check.
                    result.AssignNumber(ref context, BondFunctions.ᜁ(Math.Sqrt((double)count) * (value - context.hdw.frz) / sigmaOperand.ᜐ(ref context)));
                    handled = true;
                }
            }
            if (!handled)
            {
                context.ᜀ((count == 0) ? SpreadsheetGear.ValueError.NA : SpreadsheetGear.ValueError.Div0);
            }
            context.hdw.frz = savedSum;
            context.hdw.fsa = savedSumSquares;
            context.hdw.fsn = savedCount;
            context.hdw.fsm = savedPass;
            context.hdw.fsv = savedState;
            context.hdw.fsl = savedArgument;
        }
    }

    /// <summary>
    /// Numeric literal node. doubleValue holds the int exactly, while intValue holds it cast to
    /// ushort. Identity, hashing, integer reads and serialization all use intValue.
    /// </summary>
    internal class NumberValue : Argument
    {
        private double doubleValue;

        private readonly ushort intValue;

        internal override bool Equals(Argument other)
        {
            // Two nodes compare equal when their ushort values match, regardless of doubleValue.
            // The other argument is cast without a type check.
            return this.intValue == ((NumberValue)other).intValue;
        }

        public override int GetHashCode()
        {
            return HashOps.ᜀ((int)this.GetNodeKind(), (int)this.intValue);
        }

        internal NumberValue(int value) : base(CalcKind.NodeKind.ᜎ, FunctionFlags.ᜉ | FunctionFlags.ᜈ, 0)
        {
            this.doubleValue = (double)value;
            this.intValue = (ushort)value;
        }

        internal override void PrepareChild(ref FormulaCompiler.CalcContext context, IOperand operand)
        {
            ((CellValue2)operand).ᜁ(this.doubleValue);
        }

        internal override void PushOperand(ref FormulaCompiler.CalcContext context, IOperand operand)
        {
            ((CellValue2)operand).ᜁ(this.doubleValue);
        }

        /// <summary>
        /// Returns 1 for any positive intValue and 0 otherwise, and ល behaves the same way.
        /// </summary>
        internal override int EvaluateToInt(ref FormulaCompiler.CalcContext context)
        {
            if (this.intValue > 0)
            {
                return 1;
            }
            return 0;
        }

        internal override int រ(ref FormulaCompiler.CalcContext context, ref double other)
        {
            return BetaHelper.ᜂ(ref this.doubleValue, ref other);
        }

        internal override int អ(ref FormulaCompiler.CalcContext context, Argument other)
        {
            // The comparison is made from the other side and negated, so the sign is still
            // reported from this value's point of view. ឣ does the same against an operand.
            return -other.រ(ref context, ref this.doubleValue);
        }

        internal override int ឣ(ref FormulaCompiler.CalcContext context, IOperand operand)
        {
            return -operand.ᜀ(ref context, ref this.doubleValue);
        }

        internal override int ល(ref FormulaCompiler.CalcContext context)
        {
            if (this.intValue > 0)
            {
                return 1;
            }
            return 0;
        }

        internal override void WriteResult(ref FormulaCompiler.CalcContext context, ref Worksheet.IValueSource target)
        {
            target.ᜃ(ref context, this.doubleValue);
        }

        internal override void fyr(ref FormulaCompiler.CalcContext context)
        {
            context.hfd(this.doubleValue);
        }

        internal override int fys(ref FormulaCompiler.CalcContext context)
        {
            return (int)this.intValue;
        }

        /// <summary>
        /// An in-range value is returned as it is. Otherwise the Value error is set and minimum is
        /// returned, so callers receive a number inside the range even on failure. fyu returns its
        /// own fallback instead.
        /// </summary>
        internal override int fyt(ref FormulaCompiler.CalcContext context, int minimum, int maximum)
        {
            if ((int)this.intValue >= minimum && (int)this.intValue <= maximum)
            {
                return (int)this.intValue;
            }
            context.ᜀ(SpreadsheetGear.ValueError.Value);
            return minimum;
        }

        internal override int fyu(ref FormulaCompiler.CalcContext context, int minimum, int maximum, int fallback)
        {
            if ((int)this.intValue >= minimum && (int)this.intValue <= maximum)
            {
                return (int)this.intValue;
            }
            context.ᜀ(SpreadsheetGear.ValueError.Value);
            return fallback;
        }

        internal override double EvaluateNumber(ref FormulaCompiler.CalcContext context)
        {
            return this.doubleValue;
        }

        internal override void ឆ(ref FormulaCompiler.CalcContext context)
        {
            context.hfx();
            context.hgc();
            ((CellValue2)context.ᜍ()).ᜁ(this.doubleValue);
        }

        internal override void WriteToCell(ref FormulaCompiler.CalcContext context)
        {
            context.hcl.ᜀ(this.doubleValue);
        }

        /// <summary>
        /// When record.ᜄ() is false, the node is shared rather than rebuilt. Otherwise a new node
        /// is built from intValue.
        /// </summary>
        internal override Argument CloneWith(RecordContext record)
        {
            if (!record.ᜄ())
            {
                return this;
            }
            return record.ᜁ(record.ᜂ().ᜁ((int)this.intValue));
        }

        /// <summary>
        /// The integer is written between the parent's ᜀ and ᜁ markers on the tag table.
        /// </summary>
        internal override void AppendTo(ref FormulaCompiler.CalcContext context, Argument parent, ref TagTable tags)
        {
            Argument.ᜀ(parent, ref tags);
            tags.ᜆ((int)this.intValue);
            Argument.ᜁ(parent, ref tags);
        }

        /// <summary>
        /// The key is the node kind followed by the 16-bit value, matching what Equals and
        /// GetHashCode use.
        /// </summary>
        internal override void WriteKey(ref FormulaCompiler.CalcContext context)
        {
            context.hep.ᜀ(this.GetNodeKind());
            context.hep.fxd(this.intValue);
        }

        internal override void Visit(FormulaCompiler compiler)
        {
            this.ᜁ(compiler, FunctionFlags.ᜈ | FunctionFlags.ᜉ);
        }

        internal int GetIntValue()
        {
            return this.intValue;
        }

        /// <summary>
        /// A NumberValue with value 0 that behaves as a blank: it resets operands and writes no
        /// number to a cell, but reads as 0 wherever a number or int is requested.
        /// </summary>
        internal sealed class EmptyValue : NumberValue
        {
            internal EmptyValue() : base(0)
            {
            }

            internal override void PrepareChild(ref FormulaCompiler.CalcContext context, IOperand operand)
            {
                operand.Reset();
            }

            internal override void PushOperand(ref FormulaCompiler.CalcContext context, IOperand operand)
            {
                operand.Reset();
            }

            internal override int EvaluateToInt(ref FormulaCompiler.CalcContext context)
            {
                return 0;
            }

            /// <summary>
            /// Compares 0 with other: returns -1 when other is positive, 1 when it is negative, and
            /// 0 when it equals 0 or is NaN, since NaN fails both comparisons.
            /// </summary>
            internal override int រ(ref FormulaCompiler.CalcContext context, ref double other)
            {
                if (!(0.0 < other))
                {
                    if (!(0.0 > other))
                    {
                        return 0;
                    }
                    return 1;
                }
                return -1;
            }

            internal override int ល(ref FormulaCompiler.CalcContext context)
            {
                return 0;
            }

            internal override void WriteResult(ref FormulaCompiler.CalcContext context, ref Worksheet.IValueSource target)
            {
                target.ᜏ(context.hdo);
            }

            internal override void fyr(ref FormulaCompiler.CalcContext context)
            {
                context.ᜰ();
            }

            internal override int fys(ref FormulaCompiler.CalcContext context)
            {
                return 0;
            }

            /// <summary>
            /// The range check is made against 0. If 0 lies outside the range, the result is the
            /// Value error together with minimum, the same contract as the base method.
            /// </summary>
            internal override int fyt(ref FormulaCompiler.CalcContext context, int minimum, int maximum)
            {
                if (0 >= minimum && 0 <= maximum)
                {
                    return 0;
                }
                context.ᜀ(SpreadsheetGear.ValueError.Value);
                return minimum;
            }

            internal override int fyu(ref FormulaCompiler.CalcContext context, int minimum, int maximum, int fallback)
            {
                if (0 >= minimum && 0 <= maximum)
                {
                    return 0;
                }
                context.ᜀ(SpreadsheetGear.ValueError.Value);
                return fallback;
            }

            internal override double EvaluateNumber(ref FormulaCompiler.CalcContext context)
            {
                return 0.0;
            }

            internal override void WriteToCell(ref FormulaCompiler.CalcContext context)
            {
                context.hcl.ᜁ();
            }
        }
    }

    internal abstract partial class BinaryNode : ᡉ
    {
        /// <summary>
        /// Holds a node kind for this node. Derived classes supply the name through GetName.
        /// </summary>
        private CalcKind.NodeKind kind;

        protected abstract string GetName(ref FormulaCompiler.CalcContext context);
    }
}
