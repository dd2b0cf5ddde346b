/*
 * Implements worksheet-function nodes for the formula engine. Each class exposes several entry
 * points that differ only in two things: where operands come from (argument nodes read through
 * fql, fys or ខ, or operands taken from context.ᜧ() at an index) and where the result goes (a
 * CellValue2, an IValueSource, a returned double or context.hcl). The scalar helpers
 * ComputePayment, ComputePresentValue and ComputeDistribution report errors through context.ᜀ and
 * return 0, and they turn NaN or infinite results into Num and tiny results into 0.
 * PercentRankFunction2 and ProductFunction keep working state in shared context.hdw fields, saving
 * and restoring those fields around their work so an enclosing evaluation gets its own values
 * back.
 */
using System;

internal partial class BondFunctions {
    internal sealed partial class PercentRankFunction2 : ArgumentListFunction {
        /// <summary>
        /// Same argument setup as the non-deferred path, but with deferred true, so each argument
        /// is pushed with PushOperand instead of prepared with PrepareChild.
        /// </summary>
        internal override void EvaluateDeferred(ref FormulaCompiler.CalcContext context, IOperand result) {
            ApplyFormula(ref context, result, true);
        }

        /// <summary>
        /// Runs only when ᜂ(ref context, false) returns true. The arguments are then the last
        /// GetChildCount() entries of context.ᜧ(), ending at index ᜪ().
        /// </summary>
        internal override void ProcessArgs(ref FormulaCompiler.CalcContext context) {
            if (ᜂ(ref context, false)) {
                // With three children and ᜪ() at 10, index is 10 - 3 + 1 = 8, so the values, x and
                // the optional third operand sit at 8, 9 and 10.
                int index = context.ᜪ() - GetChildCount() + 1;
                ApplyRankFormula(ref context, context.ᜧ()[index], context.ᜧ()[index + 1],
                  GetChildCount() == 3 ? context.ᜧ()[index + 2] : null);
                // Receives the child count minus one (2 for three arguments), the same count
                // ApplyFormula passes after its own work.
                context.ᜆ(GetChildCount() - 1);
            }
        }

        /// <summary>
        /// deferred selects PushOperand or PrepareChild for every argument. The first argument is
        /// built in target, which is later overwritten with the result. The second and optional
        /// third arguments get fresh operands from hgc and ᜍ.
        /// </summary>
        private void ApplyFormula(ref FormulaCompiler.CalcContext context, IOperand target, bool deferred) {
            if (deferred) arguments[0].PushOperand(ref context, target);
            else arguments[0].PrepareChild(ref context, target);

            context.hgc();
            IOperand m = context.ᜍ();

            if (deferred) arguments[1].PushOperand(ref context, m);
            else arguments[1].PrepareChild(ref context, m);

            IOperand v = null;

            // Without a third argument, v stays null and ApplyRankFormula falls back to a count of
            // 3.
            if (GetChildCount() == 3) {
                context.hgc();
                v = context.ᜍ();
                if (deferred) arguments[2].PushOperand(ref context, v);
                else arguments[2].PrepareChild(ref context, v);
            }

            // target is passed as array, so the rank written by ApplyRankFormula lands in the
            // operand that first held the values.
            ApplyRankFormula(ref context, target, m, v);
            // Must follow ApplyRankFormula, because m and v are still read inside that call.
            context.ᜆ(GetChildCount() - 1);
        }

        private void ApplyRankFormula(ref FormulaCompiler.CalcContext context, IOperand array, IOperand x,
                              IOperand significance) {
            // When hfm() is true, array receives hff() through ᜃ and the method returns before any
            // context.hdw field is saved or changed.
            if (context.hfm()) {
                array.ᜃ(context.hff());
                return;
            }

            // fsl, fsv and the current ᜐ() position are saved so the end of the method can hand
            // them back unchanged. In between, fsv is set to ᜀ and fsl to this node.
            Argument nodeA = context.hdw.fsl;
            ValueTracking.EvaluationState s   = context.hdw.fsv;
            int pr = context.hdw.ᜐ();
            context.hdw.fsv   = ValueTracking.EvaluationState.ᜀ;
            context.hdw.fsl   = this;

            // array appends its values after position pr. ct is how many were added, and only arr[pr
            // .. ᜐ()-1] belong to this call.
            array.ᜆ(ref context);
            // If ᜐ() was 10 before and 14 after array.ᜆ, ct is 4 and the values sit in
            // arr[10..13].
            int ct = context.hdw.ᜐ() - pr;
            double v = x.ᜐ(ref context);
            // A missing third argument gives 3. Any count of 0 or less sends the call to NA below.
            int wghtCt = significance != null ? significance.ᜠ(ref context) : 3;

            // A result is computed only when hfn() is true, at least one value was added and the
            // count is positive. Otherwise the result is NA.
            if (context.hfn() && ct != 0 && wghtCt > 0) {
                double[] arr = context.hdw.ᜏ();

                // Binary search over arr[pr..ᜐ()-1], which assumes those values are in ascending
                // order. For values {1,2,4,5} at pr 0 and v = 3: top 0, end 3, mid 1; 3 > 2 gives
                // top 2, mid 2; 3 is not above 4 and mid equals top, so the search stops at mid 2.
                int end = context.hdw.ᜐ() - 1;
                int top = pr;
                int mid = (top + end) / 2;

                while (top != end) {
                    if (v > arr[mid]) {
                        top = mid + 1;
                    }
                    else {
                        // Stops once v is above the previous value or mid is the first candidate,
                        // so arr[mid] is then the smallest value not below v.
                        if (mid == top || v > arr[mid - 1]) {
                            break;
                        }
                        end = mid - 1;
                    }
                    mid = (top + end) / 2;
                }

                // An exact match on the last value added gives 1. Any other match gives its offset
                // over ct - 1; for {1,2,4,5}, v = 4 stops at mid 2 and gives 2/3. When ct is 1,
                // the single value is also the last one, so the division by zero is never reached.
                if (v == arr[mid]) {
                    if (mid + 1 == context.hdw.ᜐ()) {
                        v = 1;
                    }
                    else {
                        v = (double)(mid - pr) / (ct - 1);
                    }
                }
                else if (v < arr[mid] && mid > pr && v > arr[mid - 1]) {
                    // Linear interpolation between neighbours. For {1,2,4,5} and v = 3: (2 - 0 - 1
                    // + (3 - 2)/(4 - 2)) / 3 = 1.5 / 3 = 0.5.
                    v = (mid - pr - 1 +
                         (v - arr[mid - 1]) / (arr[mid] - arr[mid - 1])) /
                        (ct - 1);
                }
                else {
                    // Reached when v lies below the first value or above the last. For {1,2,4,5},
                    // both 0.5 and 6 end here.
                    context.ᜀ(SpreadsheetGear.ValueError.NA);
                }

                // For counts up to 20, v goes through BetaHelper.ᜄ with wghtCt, then Math.Floor,
                // then ᜄ with -wghtCt. Larger counts skip this step and keep v unchanged.
                if (wghtCt <= 20) {
                    BetaHelper.ᜄ(ref v, wghtCt);
                    v = Math.Floor(v);
                    BetaHelper.ᜄ(ref v, -wghtCt);
                }

                ((CellValue2)array).ᜁ(v);
            }
            else {
                // Reached when hfn() is false, when no values were added or when the count is not
                // positive.
                context.ᜀ(SpreadsheetGear.ValueError.NA);
            }

            // The position saved as pr is handed to hdw.ᜉ before fsv and fsl are restored, so the
            // caller sees the state it had before array.ᜆ ran.
            context.hdw.ᜉ(pr);
            context.hdw.fsv       = s;
            context.hdw.fsl       = nodeA;
        }
    }

    /// <summary>
    /// The five entry points must stay in step: each applies context.ᜈ to the left and right
    /// operands.
    /// </summary>
    internal sealed class PowerFunction : BinaryFunction2 {
        internal PowerFunction(CalcKind.NodeKind kind, Argument left, Argument right)
            : base(kind, FunctionFlags.Bit7 | FunctionFlags.Bit14, left, right) {
        }

        internal override int FunctionId() {
            return 299;
        }

        /// <summary>
        /// Both operands come from the argument nodes through fql and are combined by context.ᜈ,
        /// with left first.
        /// </summary>
        internal override void Evaluate(ref FormulaCompiler.CalcContext context, IOperand result) {
            ((CellValue2)result).
                ᜁ(context.ᜈ(leftOperand.fql(ref context), rightOperand.fql(ref context)));
        }
        /// <summary>
        /// The operands are supplied by the caller and read with ᜐ instead of being evaluated from
        /// the argument nodes.
        /// </summary>
        internal override void EvaluateWithArgs(ref FormulaCompiler.CalcContext context, IOperand left, IOperand right,
                                CellValue2 result) {
            result.ᜁ(context.ᜈ(left.ᜐ(ref context), right.ᜐ(ref context)));
        }
        internal override void EvaluateInto(ref FormulaCompiler.CalcContext context, ref Worksheet.IValueSource result) {
            result.ᜀ(ref context, context.ᜈ(leftOperand.fql(ref context),
                                   rightOperand.fql(ref context)));
        }
        internal override double EvaluateNumber(ref FormulaCompiler.CalcContext context) {
            return context.ᜈ(leftOperand.fql(ref context), rightOperand.fql(ref context));
        }
        /// <summary>
        /// Writes into context.hcl instead of returning a value or filling a target.
        /// </summary>
        internal override void EvaluateToResult(ref FormulaCompiler.CalcContext context) {
            context.hcl.ᜀ(context.ᜈ(leftOperand.fql(ref context), rightOperand.fql(ref context)));
        }
    }

    /// <summary>
    /// Every entry point produces Math.PI, and none of them reads any operand.
    /// </summary>
    internal sealed class PiFunction : NullaryFunction {
        internal PiFunction(CalcKind.NodeKind kind)
            : base(kind, FunctionFlags.Bit6 | FunctionFlags.Bit7) {
        }

        // Calculate Pi function
        internal override int FunctionId() {
            return 19;
        }

        internal override void Evaluate(ref FormulaCompiler.CalcContext context, IOperand result) {
            ((CellValue2)result).ᜁ(Math.PI);
        }
        internal override void EvaluateDeferred(ref FormulaCompiler.CalcContext context, IOperand result) {
            ((CellValue2)result).ᜁ(Math.PI);
        }
        internal override void EvaluateInto(ref FormulaCompiler.CalcContext context, ref Worksheet.IValueSource result) {
            result.ᜃ(ref context, Math.PI);
        }
        /// <summary>
        /// Feeds the constant to context.hfd instead of writing it to a target.
        /// </summary>
        internal override void Accumulate(ref FormulaCompiler.CalcContext context) {
            context.hfd(Math.PI);
        }
        internal override double EvaluateNumber(ref FormulaCompiler.CalcContext context) {
            return Math.PI;
        }
        internal override void EvaluateToResult(ref FormulaCompiler.CalcContext context) {
            context.hcl.ᜀ(Math.PI);
        }
    }

    /// <summary>
    /// Takes three to five arguments. The fourth and fifth are passed to ComputePayment as 0 when
    /// they are absent.
    /// </summary>
    internal sealed class PaymentFunction : ArgumentFunctionBase {
        internal PaymentFunction(CalcKind.NodeKind kind, Argument[] arguments)
            : base(kind, FunctionFlags.Bit7 | FunctionFlags.Bit14, arguments, 59) {
        }

        internal override void Evaluate(ref FormulaCompiler.CalcContext context, IOperand result) {
            ((CellValue2)result).ᜁ(ComputePayment(ref context,
                                    arguments[0].fql(ref context), arguments[1].fql(ref context),
                                    arguments[2].fql(ref context),
                                    GetChildCount() > 3 ? arguments[3].fql(ref context) : 0,
                                    GetChildCount() > 4 ? arguments[4].fql(ref context) : 0));
        }
        /// <summary>
        /// Reads the arguments as consecutive operands of context.ᜧ(), starting at index, in the
        /// same order as arguments[0..4].
        /// </summary>
        internal override void EvaluateAt(ref FormulaCompiler.CalcContext context, int index, CellValue2 result) {
            result.ᜁ(ComputePayment(ref context,
                         context.ᜧ()[index].ᜐ(ref context), context.ᜧ()[index + 1].ᜐ(ref context),
                         context.ᜧ()[index + 2].ᜐ(ref context),
                         GetChildCount() > 3 ? context.ᜧ()[index + 3].ᜐ(ref context) : 0,
                         GetChildCount() > 4 ? context.ᜧ()[index + 4].ᜐ(ref context) : 0));
        }
        internal override void EvaluateInto(ref FormulaCompiler.CalcContext context, ref Worksheet.IValueSource result) {
            result.ᜀ(ref context, ComputePayment(ref context,
                                 arguments[0].fql(ref context), arguments[1].fql(ref context),
                                 arguments[2].fql(ref context),
                                 GetChildCount() > 3 ? arguments[3].fql(ref context) : 0,
                                 GetChildCount() > 4 ? arguments[4].fql(ref context) : 0));
        }
        internal override double EvaluateNumber(ref FormulaCompiler.CalcContext context) {
            return ComputePayment(ref context,
                     arguments[0].fql(ref context), arguments[1].fql(ref context),
                     arguments[2].fql(ref context),
                     GetChildCount() > 3 ? arguments[3].fql(ref context) : 0,
                     GetChildCount() > 4 ? arguments[4].fql(ref context) : 0);
        }
        internal override void EvaluateToResult(ref FormulaCompiler.CalcContext context) {
            context.hcl.ᜀ(ComputePayment(ref context,
                               arguments[0].fql(ref context), arguments[1].fql(ref context),
                               arguments[2].fql(ref context),
                               GetChildCount() > 3 ? arguments[3].fql(ref context) : 0,
                               GetChildCount() > 4 ? arguments[4].fql(ref context) : 0));
        }

        /// <summary>
        /// Every failure reports Num through context and returns 0, so a 0 result alone does not mean
        /// failure.
        /// </summary>
        internal static double ComputePayment(ref FormulaCompiler.CalcContext context,
                                 double rate, double periodCount, double presentValue,
                                 double futureValue, double paymentType) {
            // 1 + rate is zero here. With paymentType nonzero the multiplied denominator below is
            // zero too, so that case fails at the denominator check.
            if (rate == -1 && paymentType == 0){
                context.ᜀ(SpreadsheetGear.ValueError.Num);
                return 0;
            }

            double num;
            double denom;
            // temp depends on 1 + rate and periodCount and feeds both numerator and denominator. A
            // nonzero paymentType multiplies the denominator by 1 + rate.
            if (rate != 0) {
                // temp is computed once and used both in the denominator and in the numerator term
                // presentValue * temp.
                double temp = BetaHelper.ᜁ(1 + rate, periodCount);
                denom =
                    paymentType == 0
                    ? 1 - temp
                    : (1 + rate) * (1 - temp);
                // The numerator is rate times context.ᜃ applied to futureValue and presentValue *
                // temp.
                num = rate * context.ᜃ(futureValue, presentValue * temp);
            }
            else {
                // A zero first argument takes a separate formula with periodCount as the divisor, so
                // periodCount = 0 fails with Num.
                denom = periodCount;
                // With rate 0 the numerator comes from presentValue and futureValue through
                // context.ᜃ, negated, and the divisor is the period count.
                num = -context.ᜃ(presentValue, futureValue);
            }

            // Catches, among other cases, rate 0 with periodCount 0, and rate -1 with a nonzero
            // paymentType, where (1 + rate) is 0.
            if (denom == 0) {
                context.ᜀ(SpreadsheetGear.ValueError.Num);
                return 0;
            }

            // A numerator smaller in magnitude than the smallest normal double returns 0 before
            // any division, so a zero denominator is the only way this path fails.
            if (Math.Abs(num) < 2.2250738585072014e-308) {
                return 0;
            }

            double result = num / denom;
            double abs    = Math.Abs(result);
            // The negated comparison is also true for NaN, so NaN results report Num along with
            // infinite ones.
            if (!(abs <= double.MaxValue)) {
                context.ᜀ(SpreadsheetGear.ValueError.Num);
                return 0;
            }
            // A quotient below the smallest normal double comes back as 0 rather than as a
            // subnormal value.
            return abs < 2.2250738585072014e-308 ? 0 : result;
        }
    }

    /// <summary>
    /// The first operand is read as an int (fys or ᜠ), the second as a double and the third as a
    /// bool (ខ or ᜍ), matching ComputeDistribution's parameters.
    /// </summary>
    internal sealed class DistributionFunction : TernaryFunction2 {
        internal DistributionFunction(CalcKind.NodeKind kind,
            Argument first, Argument second, Argument third)
            : base(kind, FunctionFlags.Bit7 | FunctionFlags.Bit14, first, second, third) {
        }

        internal override int FunctionId() {
            return 300;
        }

        internal override void Evaluate(ref FormulaCompiler.CalcContext context, IOperand result) {
            ((CellValue2)result).
                ᜁ(ComputeDistribution(ref context,
                LeftOperand.fys(ref context), RightOperand.fql(ref context),
                ThirdOperand.ខ(ref context)));
        }
        /// <summary>
        /// Operands come from context.ᜧ() at index, index + 1 and index + 2, read with ᜠ, ᜐ and ᜍ
        /// respectively.
        /// </summary>
        internal override void EvaluateAt(ref FormulaCompiler.CalcContext context, int index, CellValue2 result) {
            result.
                ᜁ(ComputeDistribution(ref context,
                context.ᜧ()[index].ᜠ(ref context),
                context.ᜧ()[index + 1].ᜐ(ref context),
                context.ᜧ()[index + 2].ᜍ(ref context)));
        }
        internal override void EvaluateInto(ref FormulaCompiler.CalcContext context, ref Worksheet.IValueSource result) {
            result.ᜀ(ref context, ComputeDistribution(ref context,
                          LeftOperand.fys(ref context), RightOperand.fql(ref context),
                          ThirdOperand.ខ(ref context)));
        }
        internal override double EvaluateNumber(ref FormulaCompiler.CalcContext context) {
            return ComputeDistribution(ref context, LeftOperand.fys(ref context), RightOperand.fql(ref context),
                     ThirdOperand.ខ(ref context));
        }
        internal override void EvaluateToResult(ref FormulaCompiler.CalcContext context) {
            context.hcl.
                ᜀ(ComputeDistribution(ref context,
                LeftOperand.fys(ref context), RightOperand.fql(ref context),
                ThirdOperand.ខ(ref context)));
        }

        /// <summary>
        /// x must be zero or more and mean must be positive, or the result is Num. cumulative picks
        /// MathHelper.ᜁ over MathHelper.ᜀ.
        /// </summary>
        internal static double ComputeDistribution(ref FormulaCompiler.CalcContext context,
                                 int x, double mean, bool cumulative)
        {
            // x = -1 or mean = 0 both report Num and return 0 without calling MathHelper.
            if (x < 0 || mean <= 0) {
                context.ᜀ(SpreadsheetGear.ValueError.Num);
                return 0;
            }

            // A true cumulative flag calls MathHelper.ᜁ and a false one calls MathHelper.ᜀ, both
            // with the same x and mean.
            double result = cumulative ? MathHelper.ᜁ(x, mean) : MathHelper.ᜀ(x, mean);
            double abs    = Math.Abs(result);
            // NaN and infinite results from either helper report Num.
            if (!(abs <= double.MaxValue)) {
                context.ᜀ(SpreadsheetGear.ValueError.Num);
                return 0;
            }
            return abs < 2.2250738585072014e-308 ? 0 : result;
        }
    }

    /// <summary>
    /// Same shape as PowerFunction, but each entry point combines the two operands with context.ᜉ.
    /// </summary>
    internal sealed class BinaryOperatorFunction : BinaryFunction2 {
        internal BinaryOperatorFunction(CalcKind.NodeKind kind, Argument left, Argument right)
            : base(kind, FunctionFlags.Bit7 | FunctionFlags.Bit14, left, right) {
        }

        internal override int FunctionId() {
            return 337;
        }

        internal override void Evaluate(ref FormulaCompiler.CalcContext context, IOperand result) {
            ((CellValue2)result).
                ᜁ(context.ᜉ(leftOperand.fql(ref context), rightOperand.fql(ref context)));
        }
        internal override void EvaluateWithArgs(ref FormulaCompiler.CalcContext context, IOperand left, IOperand right,
                                CellValue2 result) {
            result.ᜁ(context.ᜉ(left.ᜐ(ref context), right.ᜐ(ref context)));
        }
        internal override void EvaluateInto(ref FormulaCompiler.CalcContext context, ref Worksheet.IValueSource result) {
            result.ᜀ(ref context, context.ᜉ(
                          leftOperand.fql(ref context), rightOperand.fql(ref context)));
        }
        internal override double EvaluateNumber(ref FormulaCompiler.CalcContext context) {
            return context.ᜉ(leftOperand.fql(ref context), rightOperand.fql(ref context));
        }
        internal override void EvaluateToResult(ref FormulaCompiler.CalcContext context) {
            context.hcl.ᜀ(context.ᜉ(
                             leftOperand.fql(ref context), rightOperand.fql(ref context)));
        }
    }

    /// <summary>
    /// Takes three or four arguments: two multi-cell operands followed by one or two single
    /// numbers.
    /// </summary>
    internal sealed class WeightedSumFunction : ArgumentFunctionBase {
        internal WeightedSumFunction(CalcKind.NodeKind kind, Argument[] arguments)
            : base(kind, FunctionFlags.Bit7 | FunctionFlags.Bit14, arguments, 317) {
        }

        /// <summary>
        /// Values are built in target, which later receives the result. Weights get a fresh operand.
        /// </summary>
        internal override void Evaluate(ref FormulaCompiler.CalcContext context, IOperand target) {
            // The values are prepared in target first, and the weights get a separate operand from
            // context.ᜍ() after hgc. Both must be ready before ComputeWeightedSum walks them.
            arguments[0].PrepareChild(ref context, target);

            context.hgc();
            IOperand weights = context.ᜍ();
            arguments[1].PrepareChild(ref context, weights);

            // With three arguments the upper limit equals the lower one. A lower limit of 5 then
            // counts only values exactly equal to 5.
            double lowerLimit = arguments[2].fql(ref context);
            ((CellValue2)target).
                ᜁ(ComputeWeightedSum(ref context, target, weights, lowerLimit,
                         GetChildCount() == 4 ? arguments[3].fql(ref context) : lowerLimit));

            // Runs after the result has been written, once the weights operand is no longer read.
            context.hfy();
        }
        internal override void EvaluateAt(ref FormulaCompiler.CalcContext context, int index, CellValue2 result) {
            double lowerLimit = context.ᜧ()[index + 2].ᜐ(ref context);
            result.
                ᜁ(ComputeWeightedSum(ref context,
                         context.ᜧ()[index], context.ᜧ()[index + 1],
                         lowerLimit,
                         GetChildCount() == 4
                         ? context.ᜧ()[index + 3].ᜐ(ref context)
                         : lowerLimit));
        }
        /// <summary>
        /// Indexes 2 and 3 (the limits) take single values. Indexes 0 and 1 (values and weights) do
        /// not.
        /// </summary>
        internal override bool TakesSingleValue(int index) {
            return index > 1;
        }

        /// <summary>
        /// Values and weights must have the same number of cells, but their shapes may differ.
        /// Otherwise values becomes NA and 0 is returned.
        /// </summary>
        private double ComputeWeightedSum(ref FormulaCompiler.CalcContext context, IOperand       values,
                                     IOperand       weights,
                                     double     lowerLimit,
                                     double     upperLimit) {
            // Both sizes start at 1 × 1 before ᜀ fills in height and width.
            int ht = 1;
            int wd = 1;
            values.ᜀ(ref ht, ref wd);

            int wghtHt = 1;
            int wghtWd = 1;
            weights.ᜀ(ref wghtHt, ref wghtWd);

            // Only the cell counts must match. A 2 × 3 values block and a 3 × 2 weights block both
            // hold 6 cells and are accepted.
            if (ht * wd == wghtHt * wghtWd) {
                context.hfz();
                IOperand val  = context.ᜧ()[context.ᜪ() - 1];
                IOperand wght = context.ᜍ();
                // When height and width both match, cells are paired by the same row and column.
                // Otherwise weights are read in row-major order.
                bool hasEqualAxes = ht == wghtHt && wd == wghtWd;
                double total    = 0;
                double filtered = 0;

                // The outer loop runs over columns and the inner loop over rows. Each cell is read
                // into val and wght, which are reused for every cell.
                for (int x = 0; x < wd; x++) {
                    for (int y = 0; y < ht; y++) {
                        values.ᜀ(ref context, y, x, (CellValue2)val);
                        if (hasEqualAxes) {
                            weights.ᜀ(ref context, y, x, (CellValue2)wght);
                        }
                        // If arrays do not have equal axes, traverse w major.
                        else {
                            // With values 2 × 3 and weights 3 × 2, the value at row 1, column 2
                            // gives idx 1 * 3 + 2 = 5, which reads the weight at row 5 / 2 = 2,
                            // column 5 % 2 = 1.
                            int idx = y * wd + x;
                            weights.ᜀ(ref context, idx / wghtWd, idx % wghtWd,
                                        (CellValue2)wght);
                        }

                        // Both cells must pass ᜫ(). The first pair that fails reports Num and
                        // stops both loops.
                        if (val.ᜫ() && wght.ᜫ()) {
                            double weightedValue = wght.ᜱ();
                            // total sums every weight. filtered sums only those whose value lies
                            // in [lowerLimit, upperLimit], with both ends inclusive.
                            total += weightedValue;
                            if (val.ᜱ() >= lowerLimit && val.ᜱ() <= upperLimit) {
                                filtered += weightedValue;
                            }
                        }
                        else {
                            context.ᜀ(SpreadsheetGear.ValueError.Num);
                            // Setting x to wd ends the outer loop as well, once break leaves the
                            // inner one.
                            x = wd;
                            break;
                        }
                    }
                }
                // hfv runs whether or not the loops stopped early.
                context.hfv();
                // filtered is returned only when BetaHelper.ᜂ applied to total and
                // BondFunctions.fpv gives 0. Any other outcome reports Num and returns 0.
                if (BetaHelper.ᜂ(ref total, ref BondFunctions.fpv) == 0) {
                    return filtered;
                }
                context.ᜀ(SpreadsheetGear.ValueError.Num);
                return 0;
            }
            ((CellValue2)values).ᜁ(ref context, SpreadsheetGear.ValueError.NA);
            // On a size mismatch, NA is written into values and 0 is returned without reading any
            // cell.
            return 0;
        }
    }

    /// <summary>
    /// Keeps the running product in context.hdw.frz. context.hdw.fsq records whether a first factor
    /// has been taken.
    /// </summary>
    internal sealed class ProductFunction : ArgumentListFunction {
        internal ProductFunction(CalcKind.NodeKind kind, Argument[] arguments)
            : base(kind, arguments, 183) {
        }

        // Implement prod function
        internal override void AccumulateValues(ref FormulaCompiler.CalcContext context, double[] values,
                                   int      start,
                                   int      count) {
            // While no factor has been taken, the first value replaces the accumulator instead of
            // multiplying it, because the cleared accumulator is 0. start and count are advanced past
            // that value.
            double v = context.hdw.frz;
            if (!context.hdw.fsq) {
                context.hdw.fsq = true;
                v = values[start++];
                count--;
            }
            // With fsq false and values {2,3,4}, v starts at 2 with count 2, then becomes 6 and
            // then 24, which is stored in frz.
            for (int h = 0; h < count; h++) {
                v *= values[start + h];
                // Once the product drops below the smallest normal double, it becomes 0 and any
                // remaining values are skipped, since further factors cannot change it.
                if (Math.Abs(v) < 2.2250738585072014e-308) {
                    v = 0;
                    break;
                }
            }
            context.hdw.frz = v;
        }
        /// <summary>
        /// Same logic as AccumulateValues, with each factor read from a cell through evf().
        /// </summary>
        internal override void AccumulateCells(ref FormulaCompiler.CalcContext context, Worksheet.IValueSource[] cells,
                                   int        start,
                                   int        count) {
            double v = context.hdw.frz;
            if (!context.hdw.fsq) {
                context.hdw.fsq = true;
                v = cells[start++].evf();
                count--;
            }
            for (int h = 0; h < count; h++) {
                v *= cells[start + h].evf();
                if (Math.Abs(v) < 2.2250738585072014e-308) {
                    v = 0;
                    break;
                }
            }
            context.hdw.frz = v;
        }

        /// <summary>
        /// A factor arriving before any value becomes the first factor. After that it multiplies
        /// frz, with the same underflow-to-zero rule.
        /// </summary>
        internal override void ScaleBy(ref FormulaCompiler.CalcContext context, double factor) {
            if (context.hdw.fsq) {
                if (Math.Abs(context.hdw.frz *= factor) <
                    2.2250738585072014e-308) {
                    context.hdw.frz = 0;
                }
            }
            else {
                context.hdw.fsq = true;
                context.hdw.frz = factor;
            }
        }

        /// <summary>
        /// Leaves frz at 0 with fsq set, so later factors multiply 0 instead of replacing it, and
        /// the product stays 0 for finite factors.
        /// </summary>
        internal override void Reset(ref FormulaCompiler.CalcContext context) {
            context.hdw.frz = 0;
            context.hdw.fsq = true;
        }

        /// <summary>
        /// Nothing is left to combine, because each factor is multiplied into frz as soon as it
        /// arrives.
        /// </summary>
        internal override void Finish(ref FormulaCompiler.CalcContext context) {
        }
        /// <summary>
        /// Evaluates the arguments in turn through fyr, then copies context.hef into the result.
        /// </summary>
        internal override void Evaluate(ref FormulaCompiler.CalcContext context, IOperand result) {
            UpdateResult(ref context, false);
            ((CellValue2)result).ᜁ(context.hef);
        }
        /// <summary>
        /// Uses the deferred path before copying context.hef.
        /// </summary>
        internal override void EvaluateDeferred(ref FormulaCompiler.CalcContext context, IOperand result) {
            UpdateResult(ref context, true);
            ((CellValue2)result).ᜁ(context.hef);
        }
        internal override void EvaluateInto(ref FormulaCompiler.CalcContext context, ref Worksheet.IValueSource result) {
            UpdateResult(ref context, false);
            result.ᜏ(ref context);
        }
        internal override double EvaluateNumber(ref FormulaCompiler.CalcContext context) {
            UpdateResult(ref context, false);
            return context.hef;
        }
        /// <summary>
        /// Works on the shared frz, fsq, fsv and fsl fields, so it saves them first and restores
        /// them afterwards. An enclosing evaluation that uses the same fields keeps its own running
        /// values.
        /// </summary>
        internal override void ProcessArgs(ref FormulaCompiler.CalcContext context) {
            Argument nodeA = context.hdw.fsl;
            ValueTracking.EvaluationState s   = context.hdw.fsv;
            double p = context.hdw.frz;
            bool ina = context.hdw.fsq;

            // Runs only when ᜂ(ref context, true) returns true. The accumulator is then cleared,
            // with fsq false, so the first factor replaces it.
            if (ᜂ(ref context, true)) {
                context.hdw.frz   = 0;
                context.hdw.fsq   = false;
                context.hdw.fsv   = ValueTracking.EvaluationState.ᜀ;
                context.hdw.fsl   = this;

                // ᜁ is called with 1, and the product it leaves in frz is written to the operand
                // from context.ᜍ().
                ᜁ(ref context, 1);
                double a = Math.Abs(context.hdw.frz);
                // NaN and infinite products become a Num error value in that operand, rather than
                // being reported through context.ᜀ.
                if (a <= double.MaxValue) {
                    ((CellValue2)context.ᜍ()).ᜁ((a < 2.2250738585072014e-308)
                                          ? 0
                                          : context.hdw.frz);
                }
                else {
                    ((CellValue2)context.ᜍ()).
                        ᜁ(ref context, SpreadsheetGear.ValueError.Num);
                }

                // The state saved on entry is restored whether the product succeeded or not.
                context.hdw.frz   = p;
                context.hdw.fsq   = ina;
                context.hdw.fsv   = s;
                context.hdw.fsl   = nodeA;
            }
        }

        /// <summary>
        /// Evaluates all arguments into frz, copies the product to context.hef, and restores the
        /// four saved hdw fields.
        /// </summary>
        private void UpdateResult(ref FormulaCompiler.CalcContext context, bool deferred) {
            Argument nodeA = context.hdw.fsl;
            ValueTracking.EvaluationState s   = context.hdw.fsv;
            double p = context.hdw.frz;
            bool ina = context.hdw.fsq;
            // With no arguments, frz stays 0 and fsq stays false, so hef ends up 0.
            context.hdw.frz   = 0;
            context.hdw.fsq   = false;
            context.hdw.fsv   = ValueTracking.EvaluationState.ᜀ;
            context.hdw.fsl   = this;

            // deferred false evaluates each argument in turn through fyr. deferred true uses the
            // deferred path.
            if (!deferred) {
                for (int x = 0; x < GetChildCount(); x++) {
                    arguments[x].fyr(ref context);
                }
            }
            else {
                ᜁ(ref context);
            }

            // Copies frz into hef and checks its magnitude in the same step. NaN or infinite
            // values report Num and set hef to 0, and values below the smallest normal double are
            // also set to 0.
            double a = Math.Abs(context.hef = context.hdw.frz);
            if (a <= double.MaxValue) {
                if (a < 2.2250738585072014e-308) {
                    context.hef = 0;
                }
            } else {
                context.ᜀ(SpreadsheetGear.ValueError.Num);
                context.hef = 0;
            }

            // Restores the caller's state after hef is set, so the result does not depend on the
            // restored values.
            context.hdw.frz   = p;
            context.hdw.fsq   = ina;
            context.hdw.fsv   = s;
            context.hdw.fsl   = nodeA;
        }
    }

    /// <summary>
    /// Builds its value in an operand's fxh: ValueSource2.ច prepares it, and context.hfp() is then
    /// passed to its ᜁ.
    /// </summary>
    internal sealed class RegisterFunction : UnaryFunction {
        internal RegisterFunction(CalcKind.NodeKind kind, Argument operand)
            : base(kind, FunctionFlags.Bit8 | FunctionFlags.Bit14, operand) {
        }

        internal override int FunctionId() {
            return 114;
        }
        /// <summary>
        /// Fills result.fxh directly, then calls fxs() on result.
        /// </summary>
        internal override void Evaluate(ref FormulaCompiler.CalcContext context, IOperand result) {
            ValueSource2.ច(ref context, ref result.fxh);
            result.fxh.ᜁ(context.hfp());
            result.fxs();
        }
        internal override void EvaluateWithArgs(ref FormulaCompiler.CalcContext context,
                                IOperand operand, CellValue2 result) {
            // Uses the supplied operand as the working storage, then copies to result only when
            // the two are different objects.
            operand.gdn(ref context);
            operand.fxh.ᜁ(context.hfp());
            // Copies only when the target is a different object from operand, which already holds the
            // value.
            if (!object.ReferenceEquals(result,operand)) {
                result.ᜂ(ref operand.fxh);
            }
        }
        internal override void EvaluateInto(ref FormulaCompiler.CalcContext context, ref Worksheet.IValueSource result) {
            // Works in a scratch operand from context.ᜍ() after hgc, hands its fxh to context.ᜀ,
            // and then calls hfy.
            context.hgc();
            IOperand other = context.ᜍ();
            ValueSource2.ច(ref context,
                        ref other.fxh);
            other.fxh.ᜁ(context.hfp());
            context.ᜀ(ref result, ref other.fxh);
            context.hfy();
        }
        /// <summary>
        /// Fills the TagTable passed by reference without using a scratch operand.
        /// </summary>
        internal override void EvaluateRef(ref FormulaCompiler.CalcContext    context,
                                        ref TagTable result) {
            ValueSource2.ច(ref context, ref result);
            result.ᜁ(context.hfp());
        }
        /// <summary>
        /// Registers with the same Bit8 | Bit14 flags that the constructor passes to the base
        /// class, together with ValueSource2.
        /// </summary>
        internal override void Register(FormulaCompiler compiler) {
            ᜀ(compiler, FunctionFlags.Bit8 |
                              FunctionFlags.Bit14,
                        ValueSource2);
        }
    }

    /// <summary>
    /// Takes three to five arguments. The fourth and fifth are passed to ComputePresentValue as 0
    /// when they are absent.
    /// </summary>
    internal sealed class PresentValueFunction : ArgumentFunctionBase {
        internal PresentValueFunction(CalcKind.NodeKind kind, Argument[] arguments)
            : base(kind, FunctionFlags.Bit7 | FunctionFlags.Bit14, arguments, 56) {
        }

        internal override void Evaluate(ref FormulaCompiler.CalcContext context, IOperand result) {
            ((CellValue2)result).ᜁ(ComputePresentValue(ref context,
                                    arguments[0].fql(ref context), arguments[1].fql(ref context),
                                    arguments[2].fql(ref context),
                                    GetChildCount() > 3 ? arguments[3].fql(ref context) : 0,
                                    GetChildCount() > 4 ? arguments[4].fql(ref context) : 0));
        }
        internal override void EvaluateAt(ref FormulaCompiler.CalcContext context, int index, CellValue2 result) {
            result.ᜁ(ComputePresentValue(ref context,
                         context.ᜧ()[index].ᜐ(ref context), context.ᜧ()[index + 1].ᜐ(ref context),
                         context.ᜧ()[index + 2].ᜐ(ref context),
                         GetChildCount() > 3 ? context.ᜧ()[index + 3].ᜐ(ref context) : 0,
                         GetChildCount() > 4 ? context.ᜧ()[index + 4].ᜐ(ref context) : 0));
        }
        internal override void EvaluateInto(ref FormulaCompiler.CalcContext context, ref Worksheet.IValueSource result) {
            result.ᜀ(ref context, ComputePresentValue(ref context,
                                 arguments[0].fql(ref context), arguments[1].fql(ref context),
                                 arguments[2].fql(ref context),
                                 GetChildCount() > 3 ? arguments[3].fql(ref context) : 0,
                                 GetChildCount() > 4 ? arguments[4].fql(ref context) : 0));
        }
        internal override double EvaluateNumber(ref FormulaCompiler.CalcContext context) {
            return ComputePresentValue(ref context,
                     arguments[0].fql(ref context), arguments[1].fql(ref context),
                     arguments[2].fql(ref context),
                     GetChildCount() > 3 ? arguments[3].fql(ref context) : 0,
                     GetChildCount() > 4 ? arguments[4].fql(ref context) : 0);
        }
        internal override void EvaluateToResult(ref FormulaCompiler.CalcContext context) {
            context.hcl.ᜀ(ComputePresentValue(ref context,
                               arguments[0].fql(ref context), arguments[1].fql(ref context),
                               arguments[2].fql(ref context),
                               GetChildCount() > 3 ? arguments[3].fql(ref context) : 0,
                               GetChildCount() > 4 ? arguments[4].fql(ref context) : 0));
        }

        /// <summary>
        /// Every failure reports through context and returns 0.
        /// </summary>
        internal static double ComputePresentValue(ref FormulaCompiler.CalcContext context,
                                 double rate, double periodCount, double payment,
                                 double futureValue, double paymentType) {
            double result;
            // A rate of exactly 0 takes the simpler formula below, which has no divisor.
            if (rate != 0){
                double temp1 = 1 + rate;
                double temp2 = BetaHelper.ᜁ(temp1, periodCount);
                // temp2 is the divisor's factor alongside rate. When it is zero the call fails with
                // Div0 rather than Num.
                if (temp2 != 0)
                {
                    // A nonzero paymentType multiplies payment by 1 + rate.
                    double num = (
                        paymentType == 0
                        ? payment
                        : payment * temp1) *
                        (1 - temp2);
                    // context.ᜌ combines the scaled payment term with rate * futureValue before
                    // the division by rate * temp2.
                    num = context.ᜌ(num, rate * futureValue);
                    double denom = rate * temp2;
                    result = num / denom;
                }
                else{
                    context.ᜀ(SpreadsheetGear.ValueError.Div0);
                    return 0;
                }
            }
            else{
                // With payment 100 and periodCount 12, context.ᜃ receives futureValue and 1200,
                // and the result is the negated outcome.
                result = -context.ᜃ(futureValue, payment * periodCount);
            }

            // Both branches meet here. NaN or infinite results report Num, and magnitudes below
            // the smallest normal double return 0.
            double abs    = Math.Abs(result);
            if (!(abs <= double.MaxValue)) {
                context.ᜀ(SpreadsheetGear.ValueError.Num);
                return 0;
            }
            return abs < 2.2250738585072014e-308 ? 0 : result;
        }
    }

    /// <summary>
    /// Every entry point passes the single operand's number through context.hfp(double).
    /// </summary>
    internal sealed class ConversionFunction : UnaryFunction {
        internal ConversionFunction(CalcKind.NodeKind kind, Argument operand)
            : base(kind, FunctionFlags.Bit7 | FunctionFlags.Bit14, operand) {
        }

        internal override int FunctionId() {
            return 342;
        }
        internal override void Evaluate(ref FormulaCompiler.CalcContext context, IOperand result) {
            ((CellValue2)result).ᜁ(context.
                               hfp(ValueSource2.
                                       fql(ref context)));
        }
        /// <summary>
        /// Reads the caller-supplied operand with ᜐ instead of evaluating ValueSource2.
        /// </summary>
        internal override void EvaluateWithArgs(ref FormulaCompiler.CalcContext context,
                                IOperand operand, CellValue2 result) {
            result.ᜁ(context.hfp(operand.ᜐ(ref context)));
        }
        internal override void EvaluateInto(ref FormulaCompiler.CalcContext context, ref Worksheet.IValueSource result) {
            result.ᜀ(ref context, context.hfp(ValueSource2.
                                fql(ref context)));
        }
        internal override double EvaluateNumber(ref FormulaCompiler.CalcContext context) {
            return context.hfp(ValueSource2.fql(ref context));
        }
        internal override void EvaluateToResult(ref FormulaCompiler.CalcContext context) {
            context.hcl.ᜀ(context.hfp(ValueSource2.fql(ref context)));
        }
    }

    /// <summary>
    /// Each entry point calls context.ᝀ() again, so every evaluation draws its own value.
    /// </summary>
    internal sealed class RandomFunction : NullaryFunction {
        internal RandomFunction(CalcKind.NodeKind kind)
            : base(kind, FunctionFlags.Bit4 | FunctionFlags.Bit7 | FunctionFlags.Bit13 | FunctionFlags.Bit14) {
        }

        internal override int FunctionId() {
            return 63;
        }
        internal override void Evaluate(ref FormulaCompiler.CalcContext context, IOperand result) {
            ((CellValue2)result).ᜁ(context.ᝀ());
        }
        internal override void EvaluateDeferred(ref FormulaCompiler.CalcContext context, IOperand result) {
            ((CellValue2)result).ᜁ(context.ᝀ());
        }
        internal override void EvaluateInto(ref FormulaCompiler.CalcContext context, ref Worksheet.IValueSource result) {
            result.ᜃ(ref context, context.ᝀ());
        }
        internal override double EvaluateNumber(ref FormulaCompiler.CalcContext context) {
            return context.ᝀ();
        }
        internal override void EvaluateToResult(ref FormulaCompiler.CalcContext context) {
            context.hcl.ᜀ(context.ᝀ());
        }
        /// <summary>
        /// Passes the same four flags the constructor gives the base class, so the two sets must be
        /// changed together.
        /// </summary>
        internal override void Initialize(FormulaCompiler compiler) {
            ᜁ(compiler, FunctionFlags.Bit4 |
                             FunctionFlags.Bit7 |
                             FunctionFlags.Bit13 |
                             FunctionFlags.Bit14);
        }
    }

    internal sealed partial class SequenceFunction : ArgumentListFunction {
        /// <summary>
        /// Accumulation is handed to context.hdw. Values and cells go to hdw.ᜀ, scaling goes to
        /// hdw.ᜂ and resetting goes to hdw.ᜇ.
        /// </summary>
        internal SequenceFunction(CalcKind.NodeKind kind, Argument[] arguments)
            : base(kind, arguments, 216) {
        }
        internal override void AccumulateCells(ref FormulaCompiler.CalcContext context,
                                 Worksheet.IValueSource[] cells,
                                 int start,
                                 int count) {
            context.hdw.ᜀ(cells, start, count);
        }
        internal override void AccumulateValues(ref FormulaCompiler.CalcContext context, double[] values, int start,
                             int count) {
            context.hdw.ᜀ(values, start, count);
        }
        internal override void ScaleBy(ref FormulaCompiler.CalcContext context, double factor) {
            context.hdw.ᜂ(factor);
        }
        internal override void Reset(ref FormulaCompiler.CalcContext context) {
            context.hdw.ᜇ();
        }
        internal override void Evaluate(ref FormulaCompiler.CalcContext context, IOperand result) {
            ApplyToArgs(ref context, result, false);
        }
        internal override void EvaluateDeferred(ref FormulaCompiler.CalcContext context, IOperand result) {
            ApplyToArgs(ref context, result, true);
        }

        /// <summary>
        /// Same operand indexing as PercentRankFunction2.ProcessArgs. With three children and ᜪ()
        /// at 10, the operands are at 8, 9 and 10.
        /// </summary>
        internal override void ProcessArgs(ref FormulaCompiler.CalcContext context) {
            if (ᜂ(ref context, false)) {
                int index = context.ᜪ() - GetChildCount() + 1;
                ᜀ(ref context, context.ᜧ()[index], context.ᜧ()[index + 1],
                  GetChildCount() == 3 ? context.ᜧ()[index + 2] : null);
                context.ᜆ(GetChildCount() - 1);
            }
        }

        /// <summary>
        /// Mirrors PercentRankFunction2.ApplyFormula: the first argument is built in target, the
        /// second and optional third get their own operands, and the member ᜀ takes the place of
        /// ApplyRankFormula.
        /// </summary>
        private void ApplyToArgs(ref FormulaCompiler.CalcContext context, IOperand target, bool deferred) {
            if (deferred) arguments[0].PushOperand(ref context, target);
            else arguments[0].PrepareChild(ref context, target);

            context.hgc();
            IOperand m = context.ᜍ();

            if (deferred) arguments[1].PushOperand(ref context, m);
            else arguments[1].PrepareChild(ref context, m);

            IOperand v = null;
            if (GetChildCount() == 3) {
                context.hgc();
                v = context.ᜍ();
                if (deferred) arguments[2].PushOperand(ref context, v);
                else arguments[2].PrepareChild(ref context, v);
            }

            // v is null when only two arguments were given.
            ᜀ(ref context, target, m, v);
            context.ᜆ(GetChildCount() - 1);
        }
    }
}
