using System;

internal partial class BondFunctions {
    internal sealed partial class PercentRankFunction2 : ArgumentListFunction {
        /// <summary>
        /// Deferred evaluation pushes operands instead of preparing them. Both paths go through
        /// ApplyFormula.
        /// </summary>
        internal override void EvaluateDeferred(ref FormulaCompiler.CalcContext A_0, IOperand A_1) {
            ApplyFormula(ref A_0, A_1, true);
        }

        /// <summary>
        /// Works on operands already on the stack. The last GetChildCount() entries are the
        /// arguments, and the first of them also receives the rank.
        /// </summary>
        internal override void ProcessArgs(ref FormulaCompiler.CalcContext A_0) {
            if (ᜂ(ref A_0, false)) {
                // Example: with a stack top of 9 and three arguments, index is 7, so the arguments
                // sit at 7, 8 and 9.
                int index = A_0.ᜪ() - GetChildCount() + 1;
                ApplyRankFormula(ref A_0, A_0.ᜧ()[index], A_0.ᜧ()[index + 1],
                  GetChildCount() == 3 ? A_0.ᜧ()[index + 2] : null);
                A_0.ᜆ(GetChildCount() - 1);
            }
        }

        /// <summary>
        /// A_2 selects PushOperand or PrepareChild for every argument. The first argument is built
        /// in A_1, which is later overwritten with the result. The second and optional third
        /// arguments get fresh operands from hgc and ᜍ.
        /// </summary>
        private void ApplyFormula(ref FormulaCompiler.CalcContext A_0, IOperand A_1, bool A_2) {
            if (A_2) arguments[0].PushOperand(ref A_0, A_1);
            else arguments[0].PrepareChild(ref A_0, A_1);

            A_0.hgc();
            IOperand m = A_0.ᜍ();

            if (A_2) arguments[1].PushOperand(ref A_0, m);
            else arguments[1].PrepareChild(ref A_0, m);

            // Stays null with two arguments, which makes ApplyRankFormula use its default digit
            // count.
            IOperand v = null;

            if (GetChildCount() == 3) {
                A_0.hgc();
                v = A_0.ᜍ();
                if (A_2) arguments[2].PushOperand(ref A_0, v);
                else arguments[2].PrepareChild(ref A_0, v);
            }

            ApplyRankFormula(ref A_0, A_1, m, v);
            A_0.ᜆ(GetChildCount() - 1);
        }

        private void ApplyRankFormula(ref FormulaCompiler.CalcContext A_0, IOperand A_1, IOperand A_2,
                              IOperand A_3) {
            // Exits before any state is saved, so nothing below needs restoring on this path.
            if (A_0.hfm()) {
                A_1.ᜃ(A_0.hff());
                return;
            }

            // Saves the tracking node, the evaluation state and the value-list position. Every
            // path below must reach the restore at the end, or an enclosing evaluation sees this
            // node's state and values.
            Argument nodeA = A_0.hdw.fsl;
            ValueTracking.EvaluationState s   = A_0.hdw.fsv;
            int pr = A_0.hdw.ᜐ();
            A_0.hdw.fsv   = ValueTracking.EvaluationState.ᜀ;
            A_0.hdw.fsl   = this;

            // A_1 appends its values after position pr. ct is how many were added, and only arr[pr
            // .. ᜐ()-1] belong to this call.
            A_1.ᜆ(ref A_0);
            int ct = A_0.hdw.ᜐ() - pr;
            double v = A_2.ᜐ(ref A_0);
            // Without a third argument the digit count defaults to 3.
            int wghtCt = A_3 != null ? A_3.ᜠ(ref A_0) : 3;

            // An empty value list or a digit count of zero or less yields NA.
            if (A_0.hfn() && ct != 0 && wghtCt > 0) {
                double[] arr = A_0.hdw.ᜏ();

                // Binary search over arr[pr..end], which must be in ascending order. It ends with
                // mid at the first element not less than v, or at end when v exceeds every
                // element.
                int end = A_0.hdw.ᜐ() - 1;
                int top = pr;
                int mid = (top + end) / 2;

                while (top != end) {
                    if (v > arr[mid]) {
                        top = mid + 1;
                    }
                    else {
                        if (mid == top || v > arr[mid - 1]) {
                            break;
                        }
                        end = mid - 1;
                    }
                    mid = (top + end) / 2;
                }

                // An exact match uses the first equal element. Example: values {1,2,3,4,5} and v =
                // 3 give mid - pr = 2, and 2 / 4 = 0.5. A match at the last element gives 1. That
                // also covers a single value, where ct - 1 would be zero.
                if (v == arr[mid]) {
                    if (mid + 1 == A_0.hdw.ᜐ()) {
                        v = 1;
                    }
                    else {
                        v = (double)(mid - pr) / (ct - 1);
                    }
                }
                else if (v < arr[mid] && mid > pr && v > arr[mid - 1]) {
                    v = (mid - pr - 1 +
                         (v - arr[mid - 1]) / (arr[mid] - arr[mid - 1])) /
                        (ct - 1);
                }
                else {
                    // Reached when v lies below the smallest or above the largest value.
                    A_0.ᜀ(SpreadsheetGear.ValueError.NA);
                }

                // Math.Floor between the paired calls with wghtCt and -wghtCt drops the remainder
                // instead of rounding. Counts above 20 skip this step.
                if (wghtCt <= 20) {
                    BetaHelper.ᜄ(ref v, wghtCt);
                    v = Math.Floor(v);
                    BetaHelper.ᜄ(ref v, -wghtCt);
                }

                ((CellValue2)A_1).ᜁ(v);
            }
            else {
                A_0.ᜀ(SpreadsheetGear.ValueError.NA);
            }

            // Resetting to pr discards the values this call appended.
            A_0.hdw.ᜉ(pr);
            A_0.hdw.fsv       = s;
            A_0.hdw.fsl       = nodeA;
        }
    }

    /// <summary>
    /// The five entry points must stay in step: each applies A_0.ᜈ to the left and right operands.
    /// </summary>
    internal sealed class PowerFunction : BinaryFunction2 {
        internal PowerFunction(CalcKind.NodeKind A_0, Argument A_1, Argument A_2)
            : base(A_0, FunctionFlags.Bit7 | FunctionFlags.Bit14, A_1, A_2) {
        }

        internal override int FunctionId() {
            return 299;
        }

        internal override void Evaluate(ref FormulaCompiler.CalcContext A_0, IOperand A_1) {
            ((CellValue2)A_1).
                ᜁ(A_0.ᜈ(leftOperand.fql(ref A_0), rightOperand.fql(ref A_0)));
        }
        internal override void EvaluateWithArgs(ref FormulaCompiler.CalcContext A_0, IOperand A_1, IOperand A_2,
                                CellValue2 A_3) {
            A_3.ᜁ(A_0.ᜈ(A_1.ᜐ(ref A_0), A_2.ᜐ(ref A_0)));
        }
        internal override void EvaluateInto(ref FormulaCompiler.CalcContext A_0, ref Worksheet.IValueSource A_1) {
            A_1.ᜀ(ref A_0, A_0.ᜈ(leftOperand.fql(ref A_0),
                                   rightOperand.fql(ref A_0)));
        }
        internal override double EvaluateNumber(ref FormulaCompiler.CalcContext A_0) {
            return A_0.ᜈ(leftOperand.fql(ref A_0), rightOperand.fql(ref A_0));
        }
        internal override void EvaluateToResult(ref FormulaCompiler.CalcContext A_0) {
            A_0.hcl.ᜀ(A_0.ᜈ(leftOperand.fql(ref A_0), rightOperand.fql(ref A_0)));
        }
    }

    internal sealed class PiFunction : NullaryFunction {
        internal PiFunction(CalcKind.NodeKind A_0)
            : base(A_0, FunctionFlags.Bit6 | FunctionFlags.Bit7) {
        }

        // Calculate Pi function
        internal override int FunctionId() {
            return 19;
        }

        internal override void Evaluate(ref FormulaCompiler.CalcContext A_0, IOperand A_1) {
            ((CellValue2)A_1).ᜁ(Math.PI);
        }
        internal override void EvaluateDeferred(ref FormulaCompiler.CalcContext A_0, IOperand A_1) {
            ((CellValue2)A_1).ᜁ(Math.PI);
        }
        internal override void EvaluateInto(ref FormulaCompiler.CalcContext A_0, ref Worksheet.IValueSource A_1) {
            A_1.ᜃ(ref A_0, Math.PI);
        }
        internal override void Accumulate(ref FormulaCompiler.CalcContext A_0) {
            A_0.hfd(Math.PI);
        }
        internal override double EvaluateNumber(ref FormulaCompiler.CalcContext A_0) {
            return Math.PI;
        }
        internal override void EvaluateToResult(ref FormulaCompiler.CalcContext A_0) {
            A_0.hcl.ᜀ(Math.PI);
        }
    }

    internal sealed class FiveArgumentRateFunction : ArgumentFunctionBase {
        internal FiveArgumentRateFunction(CalcKind.NodeKind A_0, Argument[] A_1)
            : base(A_0, FunctionFlags.Bit7 | FunctionFlags.Bit14, A_1, 59) {
        }

        /// <summary>
        /// A fourth or fifth argument that is absent counts as 0. The same rule holds in every
        /// entry point below.
        /// </summary>
        internal override void Evaluate(ref FormulaCompiler.CalcContext A_0, IOperand A_1) {
            ((CellValue2)A_1).ᜁ(ComputeRate(ref A_0,
                                    arguments[0].fql(ref A_0), arguments[1].fql(ref A_0),
                                    arguments[2].fql(ref A_0),
                                    GetChildCount() > 3 ? arguments[3].fql(ref A_0) : 0,
                                    GetChildCount() > 4 ? arguments[4].fql(ref A_0) : 0));
        }
        internal override void EvaluateAt(ref FormulaCompiler.CalcContext A_0, int A_1, CellValue2 A_2) {
            A_2.ᜁ(ComputeRate(ref A_0,
                         A_0.ᜧ()[A_1].ᜐ(ref A_0), A_0.ᜧ()[A_1 + 1].ᜐ(ref A_0),
                         A_0.ᜧ()[A_1 + 2].ᜐ(ref A_0),
                         GetChildCount() > 3 ? A_0.ᜧ()[A_1 + 3].ᜐ(ref A_0) : 0,
                         GetChildCount() > 4 ? A_0.ᜧ()[A_1 + 4].ᜐ(ref A_0) : 0));
        }
        internal override void EvaluateInto(ref FormulaCompiler.CalcContext A_0, ref Worksheet.IValueSource A_1) {
            A_1.ᜀ(ref A_0, ComputeRate(ref A_0,
                                 arguments[0].fql(ref A_0), arguments[1].fql(ref A_0),
                                 arguments[2].fql(ref A_0),
                                 GetChildCount() > 3 ? arguments[3].fql(ref A_0) : 0,
                                 GetChildCount() > 4 ? arguments[4].fql(ref A_0) : 0));
        }
        internal override double EvaluateNumber(ref FormulaCompiler.CalcContext A_0) {
            return ComputeRate(ref A_0,
                     arguments[0].fql(ref A_0), arguments[1].fql(ref A_0),
                     arguments[2].fql(ref A_0),
                     GetChildCount() > 3 ? arguments[3].fql(ref A_0) : 0,
                     GetChildCount() > 4 ? arguments[4].fql(ref A_0) : 0);
        }
        internal override void EvaluateToResult(ref FormulaCompiler.CalcContext A_0) {
            A_0.hcl.ᜀ(ComputeRate(ref A_0,
                               arguments[0].fql(ref A_0), arguments[1].fql(ref A_0),
                               arguments[2].fql(ref A_0),
                               GetChildCount() > 3 ? arguments[3].fql(ref A_0) : 0,
                               GetChildCount() > 4 ? arguments[4].fql(ref A_0) : 0));
        }

        /// <summary>
        /// Every failure reports Num through A_0 and returns 0, so a 0 result alone does not mean
        /// failure.
        /// </summary>
        internal static double ComputeRate(ref FormulaCompiler.CalcContext A_0,
                                 double A_1, double A_2, double A_3,
                                 double A_4, double A_5) {
            // 1 + A_1 is zero here. With A_5 nonzero the multiplied denominator below is zero too,
            // so that case fails at the denominator check.
            if (A_1 == -1 && A_5 == 0){
                A_0.ᜀ(SpreadsheetGear.ValueError.Num);
                return 0;
            }

            double num;
            double denom;
            // temp depends on 1 + A_1 and A_2 and feeds both numerator and denominator. A nonzero
            // A_5 multiplies the denominator by 1 + A_1.
            if (A_1 != 0) {
                double temp = BetaHelper.ᜁ(1 + A_1, A_2);
                denom =
                    A_5 == 0
                    ? 1 - temp
                    : (1 + A_1) * (1 - temp);
                num = A_1 * A_0.ᜃ(A_4, A_3 * temp);
            }
            else {
                // A zero first argument takes a separate formula with A_2 as the divisor, so A_2 =
                // 0 fails with Num.
                denom = A_2;
                num = -A_0.ᜃ(A_3, A_4);
            }

            if (denom == 0) {
                A_0.ᜀ(SpreadsheetGear.ValueError.Num);
                return 0;
            }

            // 2.2250738585072014e-308 is the smallest positive normal double. A numerator below it
            // returns 0 before dividing, so no subnormal quotient is produced.
            if (Math.Abs(num) < 2.2250738585072014e-308) {
                return 0;
            }

            double result = num / denom;
            double abs    = Math.Abs(result);
            // Written as a negated <= so that NaN, for which every comparison is false, is
            // rejected together with infinities.
            if (!(abs <= double.MaxValue)) {
                A_0.ᜀ(SpreadsheetGear.ValueError.Num);
                return 0;
            }
            // Quotients below the smallest normal double are flushed to 0.
            return abs < 2.2250738585072014e-308 ? 0 : result;
        }
    }

    internal sealed class DistributionFunction : TernaryFunction2 {
        internal DistributionFunction(CalcKind.NodeKind A_0,
            Argument A_1, Argument A_2, Argument A_3)
            : base(A_0, FunctionFlags.Bit7 | FunctionFlags.Bit14, A_1, A_2, A_3) {
        }

        internal override int FunctionId() {
            return 300;
        }

        internal override void Evaluate(ref FormulaCompiler.CalcContext A_0, IOperand A_1) {
            ((CellValue2)A_1).
                ᜁ(ComputeDistribution(ref A_0,
                LeftOperand.fys(ref A_0), RightOperand.fql(ref A_0),
                ThirdOperand.ខ(ref A_0)));
        }
        /// <summary>
        /// Stack operands are read as integer, number and boolean, in the same order as the fys,
        /// fql and ខ reads on the tree path.
        /// </summary>
        internal override void EvaluateAt(ref FormulaCompiler.CalcContext A_0, int A_1, CellValue2 A_2) {
            A_2.
                ᜁ(ComputeDistribution(ref A_0,
                A_0.ᜧ()[A_1].ᜠ(ref A_0),
                A_0.ᜧ()[A_1 + 1].ᜐ(ref A_0),
                A_0.ᜧ()[A_1 + 2].ᜍ(ref A_0)));
        }
        internal override void EvaluateInto(ref FormulaCompiler.CalcContext A_0, ref Worksheet.IValueSource A_1) {
            A_1.ᜀ(ref A_0, ComputeDistribution(ref A_0,
                          LeftOperand.fys(ref A_0), RightOperand.fql(ref A_0),
                          ThirdOperand.ខ(ref A_0)));
        }
        internal override double EvaluateNumber(ref FormulaCompiler.CalcContext A_0) {
            return ComputeDistribution(ref A_0, LeftOperand.fys(ref A_0), RightOperand.fql(ref A_0),
                     ThirdOperand.ខ(ref A_0));
        }
        internal override void EvaluateToResult(ref FormulaCompiler.CalcContext A_0) {
            A_0.hcl.
                ᜀ(ComputeDistribution(ref A_0,
                LeftOperand.fys(ref A_0), RightOperand.fql(ref A_0),
                ThirdOperand.ខ(ref A_0)));
        }

        /// <summary>
        /// A_1 must be zero or more and A_2 must be positive, or the result is Num. A_3 picks
        /// MathHelper.ᜁ over MathHelper.ᜀ.
        /// </summary>
        internal static double ComputeDistribution(ref FormulaCompiler.CalcContext A_0,
                                 int A_1, double A_2, bool A_3)
        {
            if (A_1 < 0 || A_2 <= 0) {
                A_0.ᜀ(SpreadsheetGear.ValueError.Num);
                return 0;
            }

            double result = A_3 ? MathHelper.ᜁ(A_1, A_2) : MathHelper.ᜀ(A_1, A_2);
            double abs    = Math.Abs(result);
            // The negated check rejects NaN and infinities alike.
            if (!(abs <= double.MaxValue)) {
                A_0.ᜀ(SpreadsheetGear.ValueError.Num);
                return 0;
            }
            return abs < 2.2250738585072014e-308 ? 0 : result;
        }
    }

    internal sealed class BinaryOperatorFunction : BinaryFunction2 {
        internal BinaryOperatorFunction(CalcKind.NodeKind A_0, Argument A_1, Argument A_2)
            : base(A_0, FunctionFlags.Bit7 | FunctionFlags.Bit14, A_1, A_2) {
        }

        internal override int FunctionId() {
            return 337;
        }

        internal override void Evaluate(ref FormulaCompiler.CalcContext A_0, IOperand A_1) {
            ((CellValue2)A_1).
                ᜁ(A_0.ᜉ(leftOperand.fql(ref A_0), rightOperand.fql(ref A_0)));
        }
        internal override void EvaluateWithArgs(ref FormulaCompiler.CalcContext A_0, IOperand A_1, IOperand A_2,
                                CellValue2 A_3) {
            A_3.ᜁ(A_0.ᜉ(A_1.ᜐ(ref A_0), A_2.ᜐ(ref A_0)));
        }
        internal override void EvaluateInto(ref FormulaCompiler.CalcContext A_0, ref Worksheet.IValueSource A_1) {
            A_1.ᜀ(ref A_0, A_0.ᜉ(
                          leftOperand.fql(ref A_0), rightOperand.fql(ref A_0)));
        }
        internal override double EvaluateNumber(ref FormulaCompiler.CalcContext A_0) {
            return A_0.ᜉ(leftOperand.fql(ref A_0), rightOperand.fql(ref A_0));
        }
        internal override void EvaluateToResult(ref FormulaCompiler.CalcContext A_0) {
            A_0.hcl.ᜀ(A_0.ᜉ(
                             leftOperand.fql(ref A_0), rightOperand.fql(ref A_0)));
        }
    }

    internal sealed class WeightedSumFunction : ArgumentFunctionBase {
        internal WeightedSumFunction(CalcKind.NodeKind A_0, Argument[] A_1)
            : base(A_0, FunctionFlags.Bit7 | FunctionFlags.Bit14, A_1, 317) {
        }

        /// <summary>
        /// Values are built in A_1, which later receives the result. Weights get a fresh operand.
        /// </summary>
        internal override void Evaluate(ref FormulaCompiler.CalcContext A_0, IOperand A_1) {
            arguments[0].PrepareChild(ref A_0, A_1);

            A_0.hgc();
            IOperand weights = A_0.ᜍ();
            arguments[1].PrepareChild(ref A_0, weights);

            // When the fourth argument is absent, the upper bound equals this lower bound, so only
            // values equal to it are counted.
            double stddev = arguments[2].fql(ref A_0);
            ((CellValue2)A_1).
                ᜁ(ComputeWeightedSum(ref A_0, A_1, weights, stddev,
                         GetChildCount() == 4 ? arguments[3].fql(ref A_0) : stddev));

            A_0.hfy();
        }
        internal override void EvaluateAt(ref FormulaCompiler.CalcContext A_0, int A_1, CellValue2 A_2) {
            double stddev = A_0.ᜧ()[A_1 + 2].ᜐ(ref A_0);
            A_2.
                ᜁ(ComputeWeightedSum(ref A_0,
                         A_0.ᜧ()[A_1], A_0.ᜧ()[A_1 + 1],
                         stddev,
                         GetChildCount() == 4
                         ? A_0.ᜧ()[A_1 + 3].ᜐ(ref A_0)
                         : stddev));
        }
        internal override bool TakesSingleValue(int index) {
            return index > 1;
        }

        /// <summary>
        /// Values and weights must have the same number of cells, but their shapes may differ.
        /// Otherwise A_1 becomes NA and 0 is returned.
        /// </summary>
        private double ComputeWeightedSum(ref FormulaCompiler.CalcContext A_0, IOperand       A_1,
                                     IOperand       A_2,
                                     double     A_3,
                                     double     A_4) {
            int ht = 1;
            int wd = 1;
            A_1.ᜀ(ref ht, ref wd);

            int wghtHt = 1;
            int wghtWd = 1;
            A_2.ᜀ(ref wghtHt, ref wghtWd);

            if (ht * wd == wghtHt * wghtWd) {
                A_0.hfz();
                IOperand val  = A_0.ᜧ()[A_0.ᜪ() - 1];
                IOperand wght = A_0.ᜍ();
                // With the same shape, cells pair by position. Otherwise they pair by row-major
                // index.
                bool hasEqualAxes = ht == wghtHt && wd == wghtWd;
                double total    = 0;
                double filtered = 0;

                for (int x = 0; x < wd; x++) {
                    for (int y = 0; y < ht; y++) {
                        A_1.ᜀ(ref A_0, y, x, (CellValue2)val);
                        if (hasEqualAxes) {
                            A_2.ᜀ(ref A_0, y, x, (CellValue2)wght);
                        }
                        // If arrays do not have equal axes, traverse w major.
                        else {
                            // Example: values have 2 rows by 3 columns and weights 3 rows by 2.
                            // Cell y = 1, x = 2 has idx 5 and takes weight row 2, column 1.
                            int idx = y * wd + x;
                            A_2.ᜀ(ref A_0, idx / wghtWd, idx % wghtWd,
                                        (CellValue2)wght);
                        }

                        // Every pair must be numeric. The first pair that is not sets Num, and
                        // setting x = wd before the break leaves both loops.
                        if (val.ᜫ() && wght.ᜫ()) {
                            double weightedValue = wght.ᜱ();
                            // total sums every weight. filtered sums only those whose value lies
                            // in [A_3, A_4], with both ends inclusive.
                            total += weightedValue;
                            if (val.ᜱ() >= A_3 && val.ᜱ() <= A_4) {
                                filtered += weightedValue;
                            }
                        }
                        else {
                            A_0.ᜀ(SpreadsheetGear.ValueError.Num);
                            x = wd;
                            break;
                        }
                    }
                }
                A_0.hfv();
                // The filtered sum is returned only when BetaHelper.ᜂ returns 0 for total and
                // BondFunctions.fpv. Any other outcome is Num.
                if (BetaHelper.ᜂ(ref total, ref BondFunctions.fpv) == 0) {
                    return filtered;
                }
                A_0.ᜀ(SpreadsheetGear.ValueError.Num);
                return 0;
            }
            ((CellValue2)A_1).ᜁ(ref A_0, SpreadsheetGear.ValueError.NA);
            return 0;
        }
    }

    /// <summary>
    /// Keeps a running product in hdw.frz. hdw.fsq tells whether the first factor has been taken.
    /// </summary>
    internal sealed class ProductFunction : ArgumentListFunction {
        internal ProductFunction(CalcKind.NodeKind A_0, Argument[] A_1)
            : base(A_0, A_1, 183) {
        }

        // Implement prod function
        internal override void AccumulateValues(ref FormulaCompiler.CalcContext A_0, double[] A_1,
                                   int      A_2,
                                   int      A_3) {
            // While no factor has been taken, the first value replaces the accumulator instead of
            // multiplying it, because the cleared accumulator is 0. A_2 and A_3 are advanced past
            // that value.
            double v = A_0.hdw.frz;
            if (!A_0.hdw.fsq) {
                A_0.hdw.fsq = true;
                v = A_1[A_2++];
                A_3--;
            }
            for (int h = 0; h < A_3; h++) {
                v *= A_1[A_2 + h];
                // Once the product falls below the smallest normal double, it is set to 0 and the
                // rest of the batch is not multiplied.
                if (Math.Abs(v) < 2.2250738585072014e-308) {
                    v = 0;
                    break;
                }
            }
            A_0.hdw.frz = v;
        }
        internal override void AccumulateCells(ref FormulaCompiler.CalcContext A_0, Worksheet.IValueSource[] A_1,
                                   int        A_2,
                                   int        A_3) {
            double v = A_0.hdw.frz;
            if (!A_0.hdw.fsq) {
                A_0.hdw.fsq = true;
                v = A_1[A_2++].evf();
                A_3--;
            }
            for (int h = 0; h < A_3; h++) {
                v *= A_1[A_2 + h].evf();
                if (Math.Abs(v) < 2.2250738585072014e-308) {
                    v = 0;
                    break;
                }
            }
            A_0.hdw.frz = v;
        }

        /// <summary>
        /// A scale factor that arrives before any value becomes the first factor.
        /// </summary>
        internal override void ScaleBy(ref FormulaCompiler.CalcContext A_0, double A_1) {
            if (A_0.hdw.fsq) {
                if (Math.Abs(A_0.hdw.frz *= A_1) <
                    2.2250738585072014e-308) {
                    A_0.hdw.frz = 0;
                }
            }
            else {
                A_0.hdw.fsq = true;
                A_0.hdw.frz = A_1;
            }
        }

        /// <summary>
        /// Marks a factor as taken with value 0, so later multiplications keep the product at 0.
        /// </summary>
        internal override void Reset(ref FormulaCompiler.CalcContext A_0) {
            A_0.hdw.frz = 0;
            A_0.hdw.fsq = true;
        }

        /// <summary>
        /// Nothing to finish, because frz already holds the product.
        /// </summary>
        internal override void Finish(ref FormulaCompiler.CalcContext A_0) {
        }
        internal override void Evaluate(ref FormulaCompiler.CalcContext A_0, IOperand A_1) {
            UpdateResult(ref A_0, false);
            ((CellValue2)A_1).ᜁ(A_0.hef);
        }
        internal override void EvaluateDeferred(ref FormulaCompiler.CalcContext A_0, IOperand A_1) {
            UpdateResult(ref A_0, true);
            ((CellValue2)A_1).ᜁ(A_0.hef);
        }
        internal override void EvaluateInto(ref FormulaCompiler.CalcContext A_0, ref Worksheet.IValueSource A_1) {
            UpdateResult(ref A_0, false);
            A_1.ᜏ(ref A_0);
        }
        internal override double EvaluateNumber(ref FormulaCompiler.CalcContext A_0) {
            UpdateResult(ref A_0, false);
            return A_0.hef;
        }
        /// <summary>
        /// Saves and restores frz, fsq, fsv and fsl around the evaluation. A product nested inside
        /// another accumulation therefore leaves the outer state untouched.
        /// </summary>
        internal override void ProcessArgs(ref FormulaCompiler.CalcContext A_0) {
            Argument nodeA = A_0.hdw.fsl;
            ValueTracking.EvaluationState s   = A_0.hdw.fsv;
            double p = A_0.hdw.frz;
            bool ina = A_0.hdw.fsq;

            if (ᜂ(ref A_0, true)) {
                A_0.hdw.frz   = 0;
                // Setting fsq to false makes the first incoming value seed the product. With no
                // values at all, frz stays 0 and the result is 0.
                A_0.hdw.fsq   = false;
                A_0.hdw.fsv   = ValueTracking.EvaluationState.ᜀ;
                A_0.hdw.fsl   = this;

                ᜁ(ref A_0, 1);
                double a = Math.Abs(A_0.hdw.frz);
                // Infinity or NaN becomes Num. A magnitude below the smallest normal double
                // becomes 0.
                if (a <= double.MaxValue) {
                    ((CellValue2)A_0.ᜍ()).ᜁ((a < 2.2250738585072014e-308)
                                          ? 0
                                          : A_0.hdw.frz);
                }
                else {
                    ((CellValue2)A_0.ᜍ()).
                        ᜁ(ref A_0, SpreadsheetGear.ValueError.Num);
                }

                A_0.hdw.frz   = p;
                A_0.hdw.fsq   = ina;
                A_0.hdw.fsv   = s;
                A_0.hdw.fsl   = nodeA;
            }
        }

        private void UpdateResult(ref FormulaCompiler.CalcContext A_0, bool A_1) {
            Argument nodeA = A_0.hdw.fsl;
            ValueTracking.EvaluationState s   = A_0.hdw.fsv;
            double p = A_0.hdw.frz;
            bool ina = A_0.hdw.fsq;
            A_0.hdw.frz   = 0;
            A_0.hdw.fsq   = false;
            A_0.hdw.fsv   = ValueTracking.EvaluationState.ᜀ;
            A_0.hdw.fsl   = this;

            // A_1 false evaluates each argument in turn through fyr. A_1 true uses the deferred
            // path.
            if (!A_1) {
                for (int x = 0; x < GetChildCount(); x++) {
                    arguments[x].fyr(ref A_0);
                }
            }
            else {
                ᜁ(ref A_0);
            }

            // The assignment inside Math.Abs stores the raw product in hef before it is checked.
            double a = Math.Abs(A_0.hef = A_0.hdw.frz);
            if (a <= double.MaxValue) {
                if (a < 2.2250738585072014e-308) {
                    A_0.hef = 0;
                }
            } else {
                A_0.ᜀ(SpreadsheetGear.ValueError.Num);
                A_0.hef = 0;
            }

            A_0.hdw.frz   = p;
            A_0.hdw.fsq   = ina;
            A_0.hdw.fsv   = s;
            A_0.hdw.fsl   = nodeA;
        }
    }

    internal sealed class RegisterFunction : UnaryFunction {
        internal RegisterFunction(CalcKind.NodeKind A_0, Argument A_1)
            : base(A_0, FunctionFlags.Bit8 | FunctionFlags.Bit14, A_1) {
        }

        internal override int FunctionId() {
            return 114;
        }
        internal override void Evaluate(ref FormulaCompiler.CalcContext A_0, IOperand A_1) {
            ValueSource2.ច(ref A_0, ref A_1.fxh);
            A_1.fxh.ᜁ(A_0.hfp());
            A_1.fxs();
        }
        internal override void EvaluateWithArgs(ref FormulaCompiler.CalcContext A_0,
                                IOperand A_1, CellValue2 A_2) {
            A_1.gdn(ref A_0);
            A_1.fxh.ᜁ(A_0.hfp());
            // Copies only when the target is a different object from A_1, which already holds the
            // value.
            if (!object.ReferenceEquals(A_2,A_1)) {
                A_2.ᜂ(ref A_1.fxh);
            }
        }
        internal override void EvaluateInto(ref FormulaCompiler.CalcContext A_0, ref Worksheet.IValueSource A_1) {
            A_0.hgc();
            IOperand other = A_0.ᜍ();
            ValueSource2.ច(ref A_0,
                        ref other.fxh);
            other.fxh.ᜁ(A_0.hfp());
            A_0.ᜀ(ref A_1, ref other.fxh);
            A_0.hfy();
        }
        internal override void EvaluateRef(ref FormulaCompiler.CalcContext    A_0,
                                        ref TagTable A_1) {
            ValueSource2.ច(ref A_0, ref A_1);
            A_1.ᜁ(A_0.hfp());
        }
        internal override void Register(FormulaCompiler A_0) {
            ᜀ(A_0, FunctionFlags.Bit8 |
                              FunctionFlags.Bit14,
                        ValueSource2);
        }
    }

    internal sealed class YieldFunction2 : ArgumentFunctionBase {
        internal YieldFunction2(CalcKind.NodeKind A_0, Argument[] A_1)
            : base(A_0, FunctionFlags.Bit7 | FunctionFlags.Bit14, A_1, 56) {
        }

        internal override void Evaluate(ref FormulaCompiler.CalcContext A_0, IOperand A_1) {
            ((CellValue2)A_1).ᜁ(ComputeYield(ref A_0,
                                    arguments[0].fql(ref A_0), arguments[1].fql(ref A_0),
                                    arguments[2].fql(ref A_0),
                                    GetChildCount() > 3 ? arguments[3].fql(ref A_0) : 0,
                                    GetChildCount() > 4 ? arguments[4].fql(ref A_0) : 0));
        }
        internal override void EvaluateAt(ref FormulaCompiler.CalcContext A_0, int A_1, CellValue2 A_2) {
            A_2.ᜁ(ComputeYield(ref A_0,
                         A_0.ᜧ()[A_1].ᜐ(ref A_0), A_0.ᜧ()[A_1 + 1].ᜐ(ref A_0),
                         A_0.ᜧ()[A_1 + 2].ᜐ(ref A_0),
                         GetChildCount() > 3 ? A_0.ᜧ()[A_1 + 3].ᜐ(ref A_0) : 0,
                         GetChildCount() > 4 ? A_0.ᜧ()[A_1 + 4].ᜐ(ref A_0) : 0));
        }
        internal override void EvaluateInto(ref FormulaCompiler.CalcContext A_0, ref Worksheet.IValueSource A_1) {
            A_1.ᜀ(ref A_0, ComputeYield(ref A_0,
                                 arguments[0].fql(ref A_0), arguments[1].fql(ref A_0),
                                 arguments[2].fql(ref A_0),
                                 GetChildCount() > 3 ? arguments[3].fql(ref A_0) : 0,
                                 GetChildCount() > 4 ? arguments[4].fql(ref A_0) : 0));
        }
        internal override double EvaluateNumber(ref FormulaCompiler.CalcContext A_0) {
            return ComputeYield(ref A_0,
                     arguments[0].fql(ref A_0), arguments[1].fql(ref A_0),
                     arguments[2].fql(ref A_0),
                     GetChildCount() > 3 ? arguments[3].fql(ref A_0) : 0,
                     GetChildCount() > 4 ? arguments[4].fql(ref A_0) : 0);
        }
        internal override void EvaluateToResult(ref FormulaCompiler.CalcContext A_0) {
            A_0.hcl.ᜀ(ComputeYield(ref A_0,
                               arguments[0].fql(ref A_0), arguments[1].fql(ref A_0),
                               arguments[2].fql(ref A_0),
                               GetChildCount() > 3 ? arguments[3].fql(ref A_0) : 0,
                               GetChildCount() > 4 ? arguments[4].fql(ref A_0) : 0));
        }

        /// <summary>
        /// Every failure reports through A_0 and returns 0.
        /// </summary>
        internal static double ComputeYield(ref FormulaCompiler.CalcContext A_0,
                                 double A_1, double A_2, double A_3,
                                 double A_4, double A_5) {
            double result;
            if (A_1 != 0){
                double temp1 = 1 + A_1;
                double temp2 = BetaHelper.ᜁ(temp1, A_2);
                // temp2 is the divisor's factor alongside A_1. When it is zero the call fails with
                // Div0 rather than Num.
                if (temp2 != 0)
                {
                    // A nonzero A_5 multiplies A_3 by 1 + A_1.
                    double num = (
                        A_5 == 0
                        ? A_3
                        : A_3 * temp1) *
                        (1 - temp2);
                    num = A_0.ᜌ(num, A_1 * A_4);
                    double denom = A_1 * temp2;
                    result = num / denom;
                }
                else{
                    A_0.ᜀ(SpreadsheetGear.ValueError.Div0);
                    return 0;
                }
            }
            else{
                // A zero first argument takes a formula with no division.
                result = -A_0.ᜃ(A_4, A_3 * A_2);
            }

            double abs    = Math.Abs(result);
            // The negated check rejects NaN and infinities alike.
            if (!(abs <= double.MaxValue)) {
                A_0.ᜀ(SpreadsheetGear.ValueError.Num);
                return 0;
            }
            return abs < 2.2250738585072014e-308 ? 0 : result;
        }
    }

    internal sealed class ConversionFunction : UnaryFunction {
        internal ConversionFunction(CalcKind.NodeKind A_0, Argument A_1)
            : base(A_0, FunctionFlags.Bit7 | FunctionFlags.Bit14, A_1) {
        }

        internal override int FunctionId() {
            return 342;
        }
        internal override void Evaluate(ref FormulaCompiler.CalcContext A_0, IOperand A_1) {
            ((CellValue2)A_1).ᜁ(A_0.
                               hfp(ValueSource2.
                                       fql(ref A_0)));
        }
        internal override void EvaluateWithArgs(ref FormulaCompiler.CalcContext A_0,
                                IOperand A_1, CellValue2 A_2) {
            A_2.ᜁ(A_0.hfp(A_1.ᜐ(ref A_0)));
        }
        internal override void EvaluateInto(ref FormulaCompiler.CalcContext A_0, ref Worksheet.IValueSource A_1) {
            A_1.ᜀ(ref A_0, A_0.hfp(ValueSource2.
                                fql(ref A_0)));
        }
        internal override double EvaluateNumber(ref FormulaCompiler.CalcContext A_0) {
            return A_0.hfp(ValueSource2.fql(ref A_0));
        }
        internal override void EvaluateToResult(ref FormulaCompiler.CalcContext A_0) {
            A_0.hcl.ᜀ(A_0.hfp(ValueSource2.fql(ref A_0)));
        }
    }

    internal sealed class RandomFunction : NullaryFunction {
        internal RandomFunction(CalcKind.NodeKind A_0)
            : base(A_0, FunctionFlags.Bit4 | FunctionFlags.Bit7 | FunctionFlags.Bit13 | FunctionFlags.Bit14) {
        }

        internal override int FunctionId() {
            return 63;
        }
        internal override void Evaluate(ref FormulaCompiler.CalcContext A_0, IOperand A_1) {
            ((CellValue2)A_1).ᜁ(A_0.ᝀ());
        }
        internal override void EvaluateDeferred(ref FormulaCompiler.CalcContext A_0, IOperand A_1) {
            ((CellValue2)A_1).ᜁ(A_0.ᝀ());
        }
        internal override void EvaluateInto(ref FormulaCompiler.CalcContext A_0, ref Worksheet.IValueSource A_1) {
            A_1.ᜃ(ref A_0, A_0.ᝀ());
        }
        internal override double EvaluateNumber(ref FormulaCompiler.CalcContext A_0) {
            return A_0.ᝀ();
        }
        internal override void EvaluateToResult(ref FormulaCompiler.CalcContext A_0) {
            A_0.hcl.ᜀ(A_0.ᝀ());
        }
        internal override void Initialize(FormulaCompiler A_0) {
            ᜁ(A_0, FunctionFlags.Bit4 |
                             FunctionFlags.Bit7 |
                             FunctionFlags.Bit13 |
                             FunctionFlags.Bit14);
        }
    }

    internal sealed partial class SequenceFunction : ArgumentListFunction {
        internal SequenceFunction(CalcKind.NodeKind A_0, Argument[] A_1)
            : base(A_0, A_1, 216) {
        }
        internal override void AccumulateCells(ref FormulaCompiler.CalcContext A_0,
                                 Worksheet.IValueSource[] A_1,
                                 int A_2,
                                 int A_3) {
            A_0.hdw.ᜀ(A_1, A_2, A_3);
        }
        internal override void AccumulateValues(ref FormulaCompiler.CalcContext A_0, double[] A_1, int A_2,
                             int A_3) {
            A_0.hdw.ᜀ(A_1, A_2, A_3);
        }
        internal override void ScaleBy(ref FormulaCompiler.CalcContext A_0, double A_1) {
            A_0.hdw.ᜂ(A_1);
        }
        internal override void Reset(ref FormulaCompiler.CalcContext A_0) {
            A_0.hdw.ᜇ();
        }
        internal override void Evaluate(ref FormulaCompiler.CalcContext A_0, IOperand A_1) {
            ApplyToArgs(ref A_0, A_1, false);
        }
        internal override void EvaluateDeferred(ref FormulaCompiler.CalcContext A_0, IOperand A_1) {
            ApplyToArgs(ref A_0, A_1, true);
        }

        /// <summary>
        /// Same stack layout as PercentRankFunction2.ProcessArgs: the arguments are the last
        /// GetChildCount() operands on the stack.
        /// </summary>
        internal override void ProcessArgs(ref FormulaCompiler.CalcContext A_0) {
            if (ᜂ(ref A_0, false)) {
                int index = A_0.ᜪ() - GetChildCount() + 1;
                ᜀ(ref A_0, A_0.ᜧ()[index], A_0.ᜧ()[index + 1],
                  GetChildCount() == 3 ? A_0.ᜧ()[index + 2] : null);
                A_0.ᜆ(GetChildCount() - 1);
            }
        }

        /// <summary>
        /// Mirrors PercentRankFunction2.ApplyFormula. The optional third operand stays null with
        /// two arguments.
        /// </summary>
        private void ApplyToArgs(ref FormulaCompiler.CalcContext A_0, IOperand A_1, bool A_2) {
            if (A_2) arguments[0].PushOperand(ref A_0, A_1);
            else arguments[0].PrepareChild(ref A_0, A_1);

            A_0.hgc();
            IOperand m = A_0.ᜍ();

            if (A_2) arguments[1].PushOperand(ref A_0, m);
            else arguments[1].PrepareChild(ref A_0, m);

            IOperand v = null;
            if (GetChildCount() == 3) {
                A_0.hgc();
                v = A_0.ᜍ();
                if (A_2) arguments[2].PushOperand(ref A_0, v);
                else arguments[2].PrepareChild(ref A_0, v);
            }

            ᜀ(ref A_0, A_1, m, v);
            A_0.ᜆ(GetChildCount() - 1);
        }
    }
}
