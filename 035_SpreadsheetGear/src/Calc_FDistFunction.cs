internal partial class Calc {
    internal sealed partial class FDistFunction : Calc.ValueWriter {
        /// <summary>
        /// Evaluates this call's operands and writes one result into result. When neither this.ᜑ()
        /// nor args.guy() is true, it skips straight to the __n22961783c688a3947d7f4bb9 call at the
        /// end. Otherwise it first captures args.gvv() and args.ᜪ(), so both can be passed back to
        /// args once every operand has been processed.
        /// </summary>
        internal override void __n425ca45b935a07a89990d32f(ref global::EvalContext.EvalArgs args, Calc.ReadOptions result) {
            if (this.ᜑ() || args.guy()) {
                bool previousState = args.gvv();
                // stackBase is args.ᜪ() before any operand is evaluated. Slot stackBase + 1 of
                // args.ᜧ() is read back after the loop, and args.ᜆ later receives how far args.ᜪ()
                // moved from this value.
                int stackBase = args.ᜪ();
                bool hasArrayArgument = false;
                // Runs once per operand, up to this.ᜎ(). Each pass calls args.gvu() and takes a
                // fresh ReadOptions from args.ᜍ(), used for that operand alone.
                for (int index = 0; index < this.ᜎ(); index++) {
                    args.gvu();
                    Calc.ReadOptions operand = args.ᜍ();
                    Calc.EvalResult argument = fqn[index];
                    // Operands whose fpn() is true are evaluated through this same method on the
                    // operand, recursively. All others use their __n22961783c688a3947d7f4bb9 path.
                    if (argument.fpn()) {
                        argument.__n425ca45b935a07a89990d32f(ref args, operand);
                    } else {
                        argument.__n22961783c688a3947d7f4bb9(ref args, operand);
                    }
                    // __n751bbac5556fdc1cdc5e32bb returns true for every index, so ᜄ runs for each
                    // operand. A single true answer is enough to choose the array branch after the
                    // loop, and the flag is never cleared once set.
                    if (__n751bbac5556fdc1cdc5e32bb(index) && this.ᜄ(ref args, argument, operand)) {
                        hasArrayArgument = true;
                    }
                }
                // When args.gvf() is false, neither the array nor the scalar computation runs;
                // result receives args.gux() instead.
                if (args.gvf()) {
                    if (hasArrayArgument) {
                        // With at least one flagged operand, this.ᜁ builds the result starting at
                        // stackBase + 1, and result copies it from that same slot. With none, the
                        // scalar method computes it directly.
                        this.ᜁ(ref args, stackBase + 1, false);
                        result.CopyFrom(ref args, args.ᜧ()[stackBase + 1], false);
                    } else {
                        __n22961783c688a3947d7f4bb9(ref args, result);
                    }
                } else {
                    result.ᜃ(args.gux());
                }
                // Both calls run on every path through the guarded branch, after result has been
                // written. ᜆ gets the distance args.ᜪ() travelled since stackBase, and ᜀ gets back
                // the gvv value captured before the loop.
                args.ᜆ(args.ᜪ() - stackBase);
                args.ᜀ(previousState);
                return;
            }
            __n22961783c688a3947d7f4bb9(ref args, result);
        }
        /// <summary>
        /// Returning true for every index means no operand of this function is skipped by the ᜄ
        /// check in the loop.
        /// </summary>
        internal override bool __n751bbac5556fdc1cdc5e32bb(int index) {
            return true;
        }
        /// <summary>
        /// Reads the four operands from consecutive slots of args.ᜧ(), index through index + 3, in
        /// this order: value, numerator degrees, denominator degrees, cumulative flag. The number
        /// goes to sink.ᜁ. The degree slots are read with EvaluateCount and the flag with
        /// EvaluateFlag.
        /// </summary>
        internal override void ខ(ref global::EvalContext.EvalArgs args, int index, Calc.IResultSink sink) {
            sink.ᜁ(this.ComputeFDist(ref args, Calc.EvaluateNumeric(ref args, args.ᜧ()[index]), Calc.EvaluateCount(ref args, args.ᜧ()[index + 1]), Calc.EvaluateCount(ref args, args.ᜧ()[index + 2]), Calc.EvaluateFlag(ref args, args.ᜧ()[index + 3])));
        }
        /// <summary>
        /// Evaluates the four argument nodes in fqn, in the same order as the stack-based variant,
        /// and stores the number in cell. Here the degrees are read with EvaluateInt and the flag
        /// with EvaluateBool.
        /// </summary>
        internal override void ៗ(ref global::EvalContext.EvalArgs args, ref Worksheet2.Cell cell) {
            cell.SetNumber(ref args, this.ComputeFDist(ref args, Calc.EvaluateDouble(ref args, fqn[0]), Calc.EvaluateInt(ref args, fqn[1]), Calc.EvaluateInt(ref args, fqn[2]), Calc.EvaluateBool(ref args, fqn[3])));
        }
        /// <summary>
        /// Uses the same argument order as the other entry points but returns the number directly,
        /// for callers that want a plain double.
        /// </summary>
        internal override double __neaa93b72becc065d0664707f(ref global::EvalContext.EvalArgs args) {
            return this.ComputeFDist(ref args, Calc.EvaluateDouble(ref args, fqn[0]), Calc.EvaluateInt(ref args, fqn[1]), Calc.EvaluateInt(ref args, fqn[2]), Calc.EvaluateBool(ref args, fqn[3]));
        }
        /// <summary>
        /// Valid input needs both degree counts above zero and x at or above zero. Any other
        /// combination, or a result that fails the range checks below, sets the Num error on args
        /// and returns 0.
        /// </summary>
        internal double ComputeFDist(ref global::EvalContext.EvalArgs args, double x, int numeratorDegrees, int denominatorDegrees, bool cumulative) {
            if (numeratorDegrees > 0 && denominatorDegrees > 0 && x >= 0d) {
                // x equal to zero returns 0 for both the cumulative and the density case, before
                // either BetaMath helper is called.
                if (x == 0d) {
                    return 0d;
                }
                if (cumulative) {
                    // For positive degrees and positive x, the ratio d1·x/(d2 + d1·x) lies
                    // strictly between 0 and 1, and it is paired with half of each degree count.
                    // Example: d1 = 2, d2 = 4, x = 3 gives 6/10 = 0.6 with half-degrees 1 and 2.
                    double value = BetaMath.ᜄ(numeratorDegrees * x / (denominatorDegrees + numeratorDegrees * x), numeratorDegrees * 0.5, denominatorDegrees * 0.5);
                    double magnitude = System.Math.Abs(value);
                    // Math.Abs of NaN is NaN and of infinity is infinity, and both fail this
                    // comparison. Such a result therefore falls through to the Num error instead
                    // of being returned.
                    if (magnitude <= double.MaxValue) {
                        // 2.2250738585072014E-308 is the smallest positive normal double. Any
                        // smaller magnitude, including subnormals, is returned as exactly 0.
                        if (magnitude >= 2.2250738585072014E-308) {
                            return value;
                        }
                        return 0d;
                    }
                } else {
                    // The density case passes x itself and both degree counts as doubles, without
                    // the ratio transformation used in the cumulative case.
                    double density = BetaMath.ᜀ(x, (double)numeratorDegrees, (double)denominatorDegrees);
                    double densityMagnitude = System.Math.Abs(density);
                    // Same filtering as the cumulative case: a non-finite density leads to the Num
                    // error, and a subnormal or zero density becomes 0.
                    if (densityMagnitude <= double.MaxValue) {
                        if (densityMagnitude >= 2.2250738585072014E-308) {
                            return density;
                        }
                        return 0d;
                    }
                }
            }
            // Reached both for invalid arguments and for non-finite results from either case.
            args.ᜀ(SpreadsheetGear.ValueError.Num);
            return 0d;
        }
    }
    /// <summary>
    /// Computes the inverse of the ratio form used by ComputeFDist. Its three operands arrive as
    /// doubles from ThreeArgScalarBase: probability, then numerator value, then denominator value.
    /// </summary>
    internal sealed class FInvFunction : Calc.ThreeArgScalarBase {
        internal FInvFunction(global::EvalContext context, Calc.FormulaEvaluator.NodeKind kind, Calc.EvalResult[] arguments, Calc.EvalResult parent) : base(context, kind, Calc.FunctionFlags.ReturnsNumber | Calc.FunctionFlags.AcceptsArrays, arguments, parent) {
        }
        internal override double __n58b48b90b9b9e1150c073b94(ref global::EvalContext.EvalArgs args, double probability, double numeratorValue, double denominatorValue) {
            // Both degree values go through args.ᜏ before validation, so the positivity checks
            // apply to the converted integers, not to the raw doubles.
            int numeratorDegrees = args.ᜏ(numeratorValue);
            int denominatorDegrees = args.ᜏ(denominatorValue);
            // probability must lie in the half-open range [0, 1); a probability of 1 is a Num
            // error, as is anything outside the range or any non-positive converted degree.
            if (numeratorDegrees > 0 && denominatorDegrees > 0 && probability >= 0d && probability < 1d) {
                // BetaMath.ᜂ receives half of each degree count, the same halves ComputeFDist
                // passes to BetaMath.ᜄ.
                double value = BetaMath.ᜂ(probability, numeratorDegrees * 0.5, denominatorDegrees * 0.5);
                // Solves u = d1·x/(d2 + d1·x) for x, giving x = d2·u/(d1·(1 − u)). With u = 0.6,
                // d1 = 2 and d2 = 4 this is 2.4/0.8 = 3, matching the forward example in
                // ComputeFDist. If the helper returns exactly 1, the denominator is zero, the
                // quotient is infinite, and the check below produces the Num error.
                value = denominatorDegrees * value / (numeratorDegrees - numeratorDegrees * value);
                double magnitude = System.Math.Abs(value);
                // Non-finite values fall through to the Num error; subnormal magnitudes are
                // returned as 0.
                if (magnitude <= double.MaxValue) {
                    if (magnitude >= 2.2250738585072014E-308) {
                        return value;
                    }
                    return 0d;
                }
            }
            // Shared exit for rejected arguments and for non-finite results.
            args.ᜀ(SpreadsheetGear.ValueError.Num);
            return 0d;
        }
    }
    /// <summary>
    /// Evaluates four operands, the last read as a flag, and passes them all to
    /// FDistMath.ComputeGamma. The operand loop and array handling follow the same sequence as
    /// FDistFunction.
    /// </summary>
    internal sealed class FDistRightFunction : Calc.ValueWriter {
        internal FDistRightFunction(global::EvalContext context, Calc.FormulaEvaluator.NodeKind kind, Calc.EvalResult[] arguments, Calc.EvalResult parent) : base(context, kind, Calc.FunctionFlags.ReturnsNumber | Calc.FunctionFlags.AcceptsArrays, arguments, parent) {
        }
        /// <summary>
        /// Scalar path: evaluates fqn[0] through fqn[3] in order and hands the number to result
        /// through its IResultSink interface.
        /// </summary>
        internal override void __n22961783c688a3947d7f4bb9(ref global::EvalContext.EvalArgs args, Calc.ReadOptions result) {
            ((Calc.IResultSink)result).ᜁ(FDistMath.ComputeGamma(ref args, Calc.EvaluateDouble(ref args, fqn[0]), Calc.EvaluateDouble(ref args, fqn[1]), Calc.EvaluateDouble(ref args, fqn[2]), Calc.EvaluateBool(ref args, fqn[3])));
        }
        /// <summary>
        /// Same guarded operand loop, stack bookkeeping and closing calls to args.ᜆ and args.ᜀ as
        /// in FDistFunction.
        /// </summary>
        internal override void __n425ca45b935a07a89990d32f(ref global::EvalContext.EvalArgs args, Calc.ReadOptions result) {
            if (this.ᜑ() || args.guy()) {
                bool previousState = args.gvv();
                int stackBase = args.ᜪ();
                bool hasArrayArgument = false;
                for (int index = 0; index < this.ᜎ(); index++) {
                    args.gvu();
                    Calc.ReadOptions operand = args.ᜍ();
                    Calc.EvalResult argument = fqn[index];
                    if (argument.fpn()) {
                        argument.__n425ca45b935a07a89990d32f(ref args, operand);
                    } else {
                        argument.__n22961783c688a3947d7f4bb9(ref args, operand);
                    }
                    if (__n751bbac5556fdc1cdc5e32bb(index) && this.ᜄ(ref args, argument, operand)) {
                        hasArrayArgument = true;
                    }
                }
                // If args.gvf() is false, result takes args.gux() and ComputeGamma is never
                // called.
                if (args.gvf()) {
                    if (hasArrayArgument) {
                        this.ᜁ(ref args, stackBase + 1, false);
                        result.CopyFrom(ref args, args.ᜧ()[stackBase + 1], false);
                    } else {
                        __n22961783c688a3947d7f4bb9(ref args, result);
                    }
                } else {
                    result.ᜃ(args.gux());
                }
                // Runs after either result branch, so the state captured at the top is passed back
                // before returning.
                args.ᜆ(args.ᜪ() - stackBase);
                args.ᜀ(previousState);
                return;
            }
            __n22961783c688a3947d7f4bb9(ref args, result);
        }
        /// <summary>
        /// All four operands take part in the ᜄ check.
        /// </summary>
        internal override bool __n751bbac5556fdc1cdc5e32bb(int index) {
            return true;
        }
        /// <summary>
        /// Unlike FDistFunction, both degree operands are read with EvaluateNumeric rather than
        /// EvaluateCount, so ComputeGamma receives them as doubles.
        /// </summary>
        internal override void ខ(ref global::EvalContext.EvalArgs args, int index, Calc.IResultSink sink) {
            sink.ᜁ(FDistMath.ComputeGamma(ref args, Calc.EvaluateNumeric(ref args, args.ᜧ()[index]), Calc.EvaluateNumeric(ref args, args.ᜧ()[index + 1]), Calc.EvaluateNumeric(ref args, args.ᜧ()[index + 2]), Calc.EvaluateFlag(ref args, args.ᜧ()[index + 3])));
        }
        internal override void ៗ(ref global::EvalContext.EvalArgs args, ref Worksheet2.Cell cell) {
            // Same order as the stack variant: value, two degree values as doubles, then the flag.
            cell.SetNumber(ref args, FDistMath.ComputeGamma(ref args, Calc.EvaluateDouble(ref args, fqn[0]), Calc.EvaluateDouble(ref args, fqn[1]), Calc.EvaluateDouble(ref args, fqn[2]), Calc.EvaluateBool(ref args, fqn[3])));
        }
        internal override double __neaa93b72becc065d0664707f(ref global::EvalContext.EvalArgs args) {
            // Plain-double entry point with the same argument order.
            return FDistMath.ComputeGamma(ref args, Calc.EvaluateDouble(ref args, fqn[0]), Calc.EvaluateDouble(ref args, fqn[1]), Calc.EvaluateDouble(ref args, fqn[2]), Calc.EvaluateBool(ref args, fqn[3]));
        }
    }
    /// <summary>
    /// Forwards its three double operands to ChiSquareInverseFunction.ComputeInverseChi, unchanged
    /// and in order. No validation happens in this class.
    /// </summary>
    internal sealed class FInvRightFunction : Calc.ThreeArgScalarBase {
        internal FInvRightFunction(global::EvalContext context, Calc.FormulaEvaluator.NodeKind kind, Calc.EvalResult[] arguments, Calc.EvalResult parent) : base(context, kind, Calc.FunctionFlags.ReturnsNumber | Calc.FunctionFlags.AcceptsArrays, arguments, parent) {
        }
        internal override double __n58b48b90b9b9e1150c073b94(ref global::EvalContext.EvalArgs args, double first, double second, double third) {
            // Any error or range handling is left to ComputeInverseChi, since the result is
            // returned as-is.
            return ChiSquareInverseFunction.ComputeInverseChi(ref args, first, second, third);
        }
    }
    /// <summary>
    /// Single-operand function; UnaryScalarBase supplies the evaluated double.
    /// </summary>
    internal sealed class GammaLnPreciseFunction : Calc.UnaryScalarBase {
        internal GammaLnPreciseFunction(global::EvalContext context, Calc.FormulaEvaluator.NodeKind kind, Calc.EvalResult[] arguments, Calc.EvalResult parent) : base(context, kind, Calc.FunctionFlags.ReturnsNumber | Calc.FunctionFlags.AcceptsArrays, arguments, parent) {
        }
        internal override double __na14ae493ffdb45742fa501f5(ref global::EvalContext.EvalArgs args, double value) {
            // The result is whatever args.gvb returns for the operand; no magnitude filter is
            // applied here.
            return args.gvb(value);
        }
    }
    /// <summary>
    /// Takes five operands: four integer counts followed by a cumulative flag. It uses the same
    /// operand loop as the other ValueWriters in this file.
    /// </summary>
    internal sealed class HypGeomDistFunction : Calc.ValueWriter {
        internal HypGeomDistFunction(global::EvalContext context, Calc.FormulaEvaluator.NodeKind kind, Calc.EvalResult[] arguments, Calc.EvalResult parent) : base(context, kind, Calc.FunctionFlags.ReturnsNumber | Calc.FunctionFlags.AcceptsArrays, arguments, parent) {
        }
        /// <summary>
        /// Scalar path, reading operands in this order: sample successes, sample size, population
        /// successes, population size, flag.
        /// </summary>
        internal override void __n22961783c688a3947d7f4bb9(ref global::EvalContext.EvalArgs args, Calc.ReadOptions result) {
            ((Calc.IResultSink)result).ᜁ(ComputeHypergeom(ref args, Calc.EvaluateInt(ref args, fqn[0]), Calc.EvaluateInt(ref args, fqn[1]), Calc.EvaluateInt(ref args, fqn[2]), Calc.EvaluateInt(ref args, fqn[3]), Calc.EvaluateBool(ref args, fqn[4])));
        }
        /// <summary>
        /// Same guarded operand loop and stack restoration as in FDistFunction, running over five
        /// operands.
        /// </summary>
        internal override void __n425ca45b935a07a89990d32f(ref global::EvalContext.EvalArgs args, Calc.ReadOptions result) {
            if (this.ᜑ() || args.guy()) {
                bool previousState = args.gvv();
                int stackBase = args.ᜪ();
                bool hasArrayArgument = false;
                for (int index = 0; index < this.ᜎ(); index++) {
                    args.gvu();
                    Calc.ReadOptions operand = args.ᜍ();
                    Calc.EvalResult argument = fqn[index];
                    if (argument.fpn()) {
                        argument.__n425ca45b935a07a89990d32f(ref args, operand);
                    } else {
                        argument.__n22961783c688a3947d7f4bb9(ref args, operand);
                    }
                    if (__n751bbac5556fdc1cdc5e32bb(index) && this.ᜄ(ref args, argument, operand)) {
                        hasArrayArgument = true;
                    }
                }
                // When args.gvf() is false, result gets args.gux() and ComputeHypergeom is
                // skipped.
                if (args.gvf()) {
                    if (hasArrayArgument) {
                        this.ᜁ(ref args, stackBase + 1, false);
                        result.CopyFrom(ref args, args.ᜧ()[stackBase + 1], false);
                    } else {
                        __n22961783c688a3947d7f4bb9(ref args, result);
                    }
                } else {
                    result.ᜃ(args.gux());
                }
                args.ᜆ(args.ᜪ() - stackBase);
                args.ᜀ(previousState);
                return;
            }
            __n22961783c688a3947d7f4bb9(ref args, result);
        }
        /// <summary>
        /// All five operands, including the flag, are checked by ᜄ.
        /// </summary>
        internal override bool __n751bbac5556fdc1cdc5e32bb(int index) {
            return true;
        }
        /// <summary>
        /// Reads five consecutive slots, index through index + 4. The four counts come from
        /// EvaluateCount and the flag from EvaluateFlag.
        /// </summary>
        internal override void ខ(ref global::EvalContext.EvalArgs args, int index, Calc.IResultSink sink) {
            sink.ᜁ(ComputeHypergeom(ref args, Calc.EvaluateCount(ref args, args.ᜧ()[index]), Calc.EvaluateCount(ref args, args.ᜧ()[index + 1]), Calc.EvaluateCount(ref args, args.ᜧ()[index + 2]), Calc.EvaluateCount(ref args, args.ᜧ()[index + 3]), Calc.EvaluateFlag(ref args, args.ᜧ()[index + 4])));
        }
        internal override void ៗ(ref global::EvalContext.EvalArgs args, ref Worksheet2.Cell cell) {
            // Same five operands from fqn, with the counts read by EvaluateInt.
            cell.SetNumber(ref args, ComputeHypergeom(ref args, Calc.EvaluateInt(ref args, fqn[0]), Calc.EvaluateInt(ref args, fqn[1]), Calc.EvaluateInt(ref args, fqn[2]), Calc.EvaluateInt(ref args, fqn[3]), Calc.EvaluateBool(ref args, fqn[4])));
        }
        internal override double __neaa93b72becc065d0664707f(ref global::EvalContext.EvalArgs args) {
            // Plain-double variant with the same order.
            return ComputeHypergeom(ref args, Calc.EvaluateInt(ref args, fqn[0]), Calc.EvaluateInt(ref args, fqn[1]), Calc.EvaluateInt(ref args, fqn[2]), Calc.EvaluateInt(ref args, fqn[3]), Calc.EvaluateBool(ref args, fqn[4]));
        }
        /// <summary>
        /// Every count constraint is checked in one condition before either HypergeometricMath
        /// helper runs. Failing any of them sets the Num error.
        /// </summary>
        private static double ComputeHypergeom(ref global::EvalContext.EvalArgs args, int sampleSuccesses, int sampleSize, int populationSuccesses, int populationSize, bool cumulative) {
            // The lower bound max(0, n − N + K) holds because a sample of n items drawn from N
            // must include at least n − (N − K) successes. For n = 4, K = 8, N = 10 the lower
            // bound is 2 and the upper bound min(4, 8) is 4, so sample successes must be 2, 3 or
            // 4. populationSize must be positive, so an empty population is a Num error.
            if (sampleSuccesses >= 0 && sampleSuccesses <= sampleSize && sampleSuccesses <= System.Math.Min(sampleSize, populationSuccesses) && sampleSuccesses >= System.Math.Max(0, sampleSize - populationSize + populationSuccesses) && sampleSize >= 0 && sampleSize <= populationSize && populationSuccesses >= 0 && populationSuccesses <= populationSize && populationSize > 0) {
                double value = 0d;
                // cumulative selects HypergeometricMath.ᜁ, otherwise ᜂ is used. Both receive the
                // four counts in the same order.
                if (cumulative) {
                    value = HypergeometricMath.ᜁ(sampleSuccesses, sampleSize, populationSuccesses, populationSize);
                } else {
                    value = HypergeometricMath.ᜂ(sampleSuccesses, sampleSize, populationSuccesses, populationSize);
                }
                // The same finite and normal-magnitude filter as the F functions: non-finite
                // values become the Num error, and tiny magnitudes become 0.
                double magnitude = System.Math.Abs(value);
                if (magnitude <= double.MaxValue) {
                    if (magnitude >= 2.2250738585072014E-308) {
                        return value;
                    }
                    return 0d;
                }
            }
            args.ᜀ(SpreadsheetGear.ValueError.Num);
            return 0d;
        }
    }
    /// <summary>
    /// Takes four operands: x, mean, standard deviation, then a cumulative flag.
    /// </summary>
    internal sealed class LogNormDistFunction : Calc.ValueWriter {
        internal LogNormDistFunction(global::EvalContext context, Calc.FormulaEvaluator.NodeKind kind, Calc.EvalResult[] arguments, Calc.EvalResult parent) : base(context, kind, Calc.FunctionFlags.ReturnsNumber | Calc.FunctionFlags.AcceptsArrays, arguments, parent) {
        }
        /// <summary>
        /// Scalar path: reads all three numbers as doubles and the flag as a bool, then hands the
        /// result to result.
        /// </summary>
        internal override void __n22961783c688a3947d7f4bb9(ref global::EvalContext.EvalArgs args, Calc.ReadOptions result) {
            ((Calc.IResultSink)result).ᜁ(ComputeLogNorm(ref args, Calc.EvaluateDouble(ref args, fqn[0]), Calc.EvaluateDouble(ref args, fqn[1]), Calc.EvaluateDouble(ref args, fqn[2]), Calc.EvaluateBool(ref args, fqn[3])));
        }
        /// <summary>
        /// Same guarded operand loop and closing calls as in FDistFunction.
        /// </summary>
        internal override void __n425ca45b935a07a89990d32f(ref global::EvalContext.EvalArgs args, Calc.ReadOptions result) {
            if (this.ᜑ() || args.guy()) {
                bool previousState = args.gvv();
                int stackBase = args.ᜪ();
                bool hasArrayArgument = false;
                for (int index = 0; index < this.ᜎ(); index++) {
                    args.gvu();
                    Calc.ReadOptions operand = args.ᜍ();
                    Calc.EvalResult argument = fqn[index];
                    if (argument.fpn()) {
                        argument.__n425ca45b935a07a89990d32f(ref args, operand);
                    } else {
                        argument.__n22961783c688a3947d7f4bb9(ref args, operand);
                    }
                    if (__n751bbac5556fdc1cdc5e32bb(index) && this.ᜄ(ref args, argument, operand)) {
                        hasArrayArgument = true;
                    }
                }
                // If args.gvf() is false, result gets args.gux() and ComputeLogNorm is not
                // reached.
                if (args.gvf()) {
                    if (hasArrayArgument) {
                        this.ᜁ(ref args, stackBase + 1, false);
                        result.CopyFrom(ref args, args.ᜧ()[stackBase + 1], false);
                    } else {
                        __n22961783c688a3947d7f4bb9(ref args, result);
                    }
                } else {
                    result.ᜃ(args.gux());
                }
                args.ᜆ(args.ᜪ() - stackBase);
                args.ᜀ(previousState);
                return;
            }
            __n22961783c688a3947d7f4bb9(ref args, result);
        }
        /// <summary>
        /// Every operand is checked by ᜄ.
        /// </summary>
        internal override bool __n751bbac5556fdc1cdc5e32bb(int index) {
            return true;
        }
        /// <summary>
        /// Reads consecutive slots index through index + 3 in the same order as fqn, with the flag
        /// last.
        /// </summary>
        internal override void ខ(ref global::EvalContext.EvalArgs args, int index, Calc.IResultSink sink) {
            sink.ᜁ(ComputeLogNorm(ref args, Calc.EvaluateNumeric(ref args, args.ᜧ()[index]), Calc.EvaluateNumeric(ref args, args.ᜧ()[index + 1]), Calc.EvaluateNumeric(ref args, args.ᜧ()[index + 2]), Calc.EvaluateFlag(ref args, args.ᜧ()[index + 3])));
        }
        internal override void ៗ(ref global::EvalContext.EvalArgs args, ref Worksheet2.Cell cell) {
            cell.SetNumber(ref args, ComputeLogNorm(ref args, Calc.EvaluateDouble(ref args, fqn[0]), Calc.EvaluateDouble(ref args, fqn[1]), Calc.EvaluateDouble(ref args, fqn[2]), Calc.EvaluateBool(ref args, fqn[3])));
        }
        internal override double __neaa93b72becc065d0664707f(ref global::EvalContext.EvalArgs args) {
            return ComputeLogNorm(ref args, Calc.EvaluateDouble(ref args, fqn[0]), Calc.EvaluateDouble(ref args, fqn[1]), Calc.EvaluateDouble(ref args, fqn[2]), Calc.EvaluateBool(ref args, fqn[3]));
        }
        /// <summary>
        /// Requires x &gt; 0 and standard deviation &gt; 0. The mean has no range check, but a NaN
        /// mean produces NaN, which ends in the Num error through the magnitude test.
        /// </summary>
        internal static double ComputeLogNorm(ref global::EvalContext.EvalArgs args, double x, double mean, double standardDeviation, bool cumulative) {
            if (x > 0d && standardDeviation > 0d) {
                // The cumulative case passes the standardized log value to NormalMath.ᜇ: x = e,
                // mean 0 and standard deviation 1 give z = (1 − 0)/1 = 1. Because x > 0 is
                // required, Math.Log never sees zero or a negative number here. The density case
                // calls Calc.LogNormalDensity with the raw arguments.
                double value = cumulative ? global::NormalMath.ᜇ((System.Math.Log(x) - mean) / standardDeviation) : Calc.LogNormalDensity(x, mean, standardDeviation);
                double magnitude = System.Math.Abs(value);
                // Non-finite values fall to the Num error; subnormal magnitudes are returned as 0.
                if (magnitude <= double.MaxValue) {
                    if (magnitude >= 2.2250738585072014E-308) {
                        return value;
                    }
                    return 0d;
                }
            }
            args.ᜀ(SpreadsheetGear.ValueError.Num);
            return 0d;
        }
    }
    /// <summary>
    /// Forwards its three double operands to FInvRightMath.ᜀ, unchanged and in order, with no local
    /// checks.
    /// </summary>
    internal sealed class BinaryLogNormFunction : Calc.ThreeArgScalarBase {
        internal BinaryLogNormFunction(global::EvalContext context, Calc.FormulaEvaluator.NodeKind kind, Calc.EvalResult[] arguments, Calc.EvalResult parent) : base(context, kind, Calc.FunctionFlags.ReturnsNumber | Calc.FunctionFlags.AcceptsArrays, arguments, parent) {
        }
        internal override double __n58b48b90b9b9e1150c073b94(ref global::EvalContext.EvalArgs args, double first, double second, double third) {
            return FInvRightMath.ᜀ(ref args, first, second, third);
        }
    }
    /// <summary>
    /// Takes four operands: two integers, a double probability, then a cumulative flag.
    /// </summary>
    internal sealed class BinomialInverseFunction : Calc.ValueWriter {
        internal BinomialInverseFunction(global::EvalContext context, Calc.FormulaEvaluator.NodeKind kind, Calc.EvalResult[] arguments, Calc.EvalResult parent) : base(context, kind, Calc.FunctionFlags.ReturnsNumber | Calc.FunctionFlags.AcceptsArrays, arguments, parent) {
        }
        /// <summary>
        /// Scalar path: count and size through EvaluateInt, probability through EvaluateDouble,
        /// flag through EvaluateBool.
        /// </summary>
        internal override void __n22961783c688a3947d7f4bb9(ref global::EvalContext.EvalArgs args, Calc.ReadOptions result) {
            ((Calc.IResultSink)result).ᜁ(ComputeBinomialInverse(ref args, Calc.EvaluateInt(ref args, fqn[0]), Calc.EvaluateInt(ref args, fqn[1]), Calc.EvaluateDouble(ref args, fqn[2]), Calc.EvaluateBool(ref args, fqn[3])));
        }
        /// <summary>
        /// Same guarded operand loop and closing calls as in FDistFunction.
        /// </summary>
        internal override void __n425ca45b935a07a89990d32f(ref global::EvalContext.EvalArgs args, Calc.ReadOptions result) {
            if (this.ᜑ() || args.guy()) {
                bool previousState = args.gvv();
                int stackBase = args.ᜪ();
                bool hasArrayArgument = false;
                for (int index = 0; index < this.ᜎ(); index++) {
                    args.gvu();
                    Calc.ReadOptions operand = args.ᜍ();
                    Calc.EvalResult argument = fqn[index];
                    if (argument.fpn()) {
                        argument.__n425ca45b935a07a89990d32f(ref args, operand);
                    } else {
                        argument.__n22961783c688a3947d7f4bb9(ref args, operand);
                    }
                    if (__n751bbac5556fdc1cdc5e32bb(index) && this.ᜄ(ref args, argument, operand)) {
                        hasArrayArgument = true;
                    }
                }
                // When args.gvf() is false, result receives args.gux() instead of a computed
                // value.
                if (args.gvf()) {
                    if (hasArrayArgument) {
                        this.ᜁ(ref args, stackBase + 1, false);
                        result.CopyFrom(ref args, args.ᜧ()[stackBase + 1], false);
                    } else {
                        __n22961783c688a3947d7f4bb9(ref args, result);
                    }
                } else {
                    result.ᜃ(args.gux());
                }
                args.ᜆ(args.ᜪ() - stackBase);
                args.ᜀ(previousState);
                return;
            }
            __n22961783c688a3947d7f4bb9(ref args, result);
        }
        /// <summary>
        /// Every operand is checked by ᜄ.
        /// </summary>
        internal override bool __n751bbac5556fdc1cdc5e32bb(int index) {
            return true;
        }
        /// <summary>
        /// Slots index and index + 1 are read as counts, index + 2 as a number, and index + 3 as
        /// the flag.
        /// </summary>
        internal override void ខ(ref global::EvalContext.EvalArgs args, int index, Calc.IResultSink sink) {
            sink.ᜁ(ComputeBinomialInverse(ref args, Calc.EvaluateCount(ref args, args.ᜧ()[index]), Calc.EvaluateCount(ref args, args.ᜧ()[index + 1]), Calc.EvaluateNumeric(ref args, args.ᜧ()[index + 2]), Calc.EvaluateFlag(ref args, args.ᜧ()[index + 3])));
        }
        internal override void ៗ(ref global::EvalContext.EvalArgs args, ref Worksheet2.Cell cell) {
            cell.SetNumber(ref args, ComputeBinomialInverse(ref args, Calc.EvaluateInt(ref args, fqn[0]), Calc.EvaluateInt(ref args, fqn[1]), Calc.EvaluateDouble(ref args, fqn[2]), Calc.EvaluateBool(ref args, fqn[3])));
        }
        internal override double __neaa93b72becc065d0664707f(ref global::EvalContext.EvalArgs args) {
            return ComputeBinomialInverse(ref args, Calc.EvaluateInt(ref args, fqn[0]), Calc.EvaluateInt(ref args, fqn[1]), Calc.EvaluateDouble(ref args, fqn[2]), Calc.EvaluateBool(ref args, fqn[3]));
        }
        /// <summary>
        /// Requires count ≥ 0, size &gt; 0 and probability in [0, 1). Any other input sets the Num
        /// error and returns 0.
        /// </summary>
        internal static double ComputeBinomialInverse(ref global::EvalContext.EvalArgs args, int count, int size, double probability, bool cumulative) {
            if (count >= 0 && size > 0 && probability >= 0d && probability < 1d) {
                // The non-cumulative value from BinomialMath.ᜀ is returned directly, without the
                // magnitude filter applied to the cumulative case; that helper also receives args.
                if (!cumulative) {
                    return BinomialMath.ᜀ(ref args, count, size, probability);
                }
                // Cumulative case: BetaMath.ᜄ gets probability, size and count + 1. For example,
                // count = 2, size = 3 and probability 0.4 call ᜄ(0.4, 3, 3).
                double value = BetaMath.ᜄ(probability, size, count + 1);
                double magnitude = System.Math.Abs(value);
                // Non-finite results become the Num error; subnormal magnitudes become 0.
                if (magnitude <= double.MaxValue) {
                    if (magnitude >= 2.2250738585072014E-308) {
                        return value;
                    }
                    return 0d;
                }
            }
            args.ᜀ(SpreadsheetGear.ValueError.Num);
            return 0d;
        }
    }
    /// <summary>
    /// Four-operand wrapper around ChiSquareMath.ᜀ, taking three doubles and a flag. No validation
    /// is done in this class, so any checks belong to that helper.
    /// </summary>
    internal sealed class ChiSquareFunction : Calc.ValueWriter {
        internal ChiSquareFunction(global::EvalContext context, Calc.FormulaEvaluator.NodeKind kind, Calc.EvalResult[] arguments, Calc.EvalResult parent) : base(context, kind, Calc.FunctionFlags.ReturnsNumber | Calc.FunctionFlags.AcceptsArrays, arguments, parent) {
        }
        internal override void __n22961783c688a3947d7f4bb9(ref global::EvalContext.EvalArgs args, Calc.ReadOptions result) {
            ((Calc.IResultSink)result).ᜁ(ChiSquareMath.ᜀ(ref args, Calc.EvaluateDouble(ref args, fqn[0]), Calc.EvaluateDouble(ref args, fqn[1]), Calc.EvaluateDouble(ref args, fqn[2]), Calc.EvaluateBool(ref args, fqn[3])));
        }
        /// <summary>
        /// Same guarded operand loop and closing calls as in FDistFunction.
        /// </summary>
        internal override void __n425ca45b935a07a89990d32f(ref global::EvalContext.EvalArgs args, Calc.ReadOptions result) {
            if (this.ᜑ() || args.guy()) {
                bool previousState = args.gvv();
                int stackBase = args.ᜪ();
                bool hasArrayArgument = false;
                for (int index = 0; index < this.ᜎ(); index++) {
                    args.gvu();
                    Calc.ReadOptions operand = args.ᜍ();
                    Calc.EvalResult argument = fqn[index];
                    if (argument.fpn()) {
                        argument.__n425ca45b935a07a89990d32f(ref args, operand);
                    } else {
                        argument.__n22961783c688a3947d7f4bb9(ref args, operand);
                    }
                    if (__n751bbac5556fdc1cdc5e32bb(index) && this.ᜄ(ref args, argument, operand)) {
                        hasArrayArgument = true;
                    }
                }
                // When args.gvf() is false, result receives args.gux() and ChiSquareMath.ᜀ is not
                // called.
                if (args.gvf()) {
                    if (hasArrayArgument) {
                        this.ᜁ(ref args, stackBase + 1, false);
                        result.CopyFrom(ref args, args.ᜧ()[stackBase + 1], false);
                    } else {
                        __n22961783c688a3947d7f4bb9(ref args, result);
                    }
                } else {
                    result.ᜃ(args.gux());
                }
                args.ᜆ(args.ᜪ() - stackBase);
                args.ᜀ(previousState);
                return;
            }
            __n22961783c688a3947d7f4bb9(ref args, result);
        }
        internal override bool __n751bbac5556fdc1cdc5e32bb(int index) {
            return true;
        }
        /// <summary>
        /// Reads three numbers from slots index through index + 2, and the flag from index + 3.
        /// </summary>
        internal override void ខ(ref global::EvalContext.EvalArgs args, int index, Calc.IResultSink sink) {
            sink.ᜁ(ChiSquareMath.ᜀ(ref args, Calc.EvaluateNumeric(ref args, args.ᜧ()[index]), Calc.EvaluateNumeric(ref args, args.ᜧ()[index + 1]), Calc.EvaluateNumeric(ref args, args.ᜧ()[index + 2]), Calc.EvaluateFlag(ref args, args.ᜧ()[index + 3])));
        }
        internal override void ៗ(ref global::EvalContext.EvalArgs args, ref Worksheet2.Cell cell) {
            cell.SetNumber(ref args, ChiSquareMath.ᜀ(ref args, Calc.EvaluateDouble(ref args, fqn[0]), Calc.EvaluateDouble(ref args, fqn[1]), Calc.EvaluateDouble(ref args, fqn[2]), Calc.EvaluateBool(ref args, fqn[3])));
        }
        internal override double __neaa93b72becc065d0664707f(ref global::EvalContext.EvalArgs args) {
            return ChiSquareMath.ᜀ(ref args, Calc.EvaluateDouble(ref args, fqn[0]), Calc.EvaluateDouble(ref args, fqn[1]), Calc.EvaluateDouble(ref args, fqn[2]), Calc.EvaluateBool(ref args, fqn[3]));
        }
    }
    /// <summary>
    /// Three-operand wrapper that returns BinaryMath.ᜀ of its doubles, unchanged and in order.
    /// </summary>
    internal sealed class BinaryScalarFunction : Calc.ThreeArgScalarBase {
        internal BinaryScalarFunction(global::EvalContext context, Calc.FormulaEvaluator.NodeKind kind, Calc.EvalResult[] arguments, Calc.EvalResult parent) : base(context, kind, Calc.FunctionFlags.ReturnsNumber | Calc.FunctionFlags.AcceptsArrays, arguments, parent) {
        }
        internal override double __n58b48b90b9b9e1150c073b94(ref global::EvalContext.EvalArgs args, double first, double second, double third) {
            return BinaryMath.ᜀ(ref args, first, second, third);
        }
    }
    /// <summary>
    /// Takes two operands: fqn[0] is the value, and fqn[1] chooses between StandardNormalCdf and
    /// StandardNormalDensity.
    /// </summary>
    internal sealed class BooleanSelectFunction : Calc.ValueWriter {
        internal BooleanSelectFunction(global::EvalContext context, Calc.FormulaEvaluator.NodeKind kind, Calc.EvalResult[] arguments, Calc.EvalResult parent) : base(context, kind, Calc.FunctionFlags.ReturnsNumber | Calc.FunctionFlags.AcceptsArrays, arguments, parent) {
        }
        internal override void __n22961783c688a3947d7f4bb9(ref global::EvalContext.EvalArgs args, Calc.ReadOptions result) {
            // The flag is evaluated before the value in every entry point of this class. The
            // result goes through ᜀ(ref args, ...), which takes args, unlike the ᜁ calls used by
            // the other ValueWriters here.
            bool cumulative = Calc.EvaluateBool(ref args, fqn[1]);
            ((Calc.IResultSink)result).ᜀ(ref args, cumulative ? Calc.StandardNormalCdf(Calc.EvaluateDouble(ref args, fqn[0])) : Calc.StandardNormalDensity(Calc.EvaluateDouble(ref args, fqn[0])));
        }
        /// <summary>
        /// Same guarded operand loop and closing calls as in FDistFunction, running over the two
        /// operands.
        /// </summary>
        internal override void __n425ca45b935a07a89990d32f(ref global::EvalContext.EvalArgs args, Calc.ReadOptions result) {
            if (this.ᜑ() || args.guy()) {
                bool previousState = args.gvv();
                int stackBase = args.ᜪ();
                bool hasArrayArgument = false;
                for (int index = 0; index < this.ᜎ(); index++) {
                    args.gvu();
                    Calc.ReadOptions operand = args.ᜍ();
                    Calc.EvalResult argument = fqn[index];
                    if (argument.fpn()) {
                        argument.__n425ca45b935a07a89990d32f(ref args, operand);
                    } else {
                        argument.__n22961783c688a3947d7f4bb9(ref args, operand);
                    }
                    if (__n751bbac5556fdc1cdc5e32bb(index) && this.ᜄ(ref args, argument, operand)) {
                        hasArrayArgument = true;
                    }
                }
                // When args.gvf() is false, result receives args.gux() and neither normal function
                // runs.
                if (args.gvf()) {
                    if (hasArrayArgument) {
                        this.ᜁ(ref args, stackBase + 1, false);
                        result.CopyFrom(ref args, args.ᜧ()[stackBase + 1], false);
                    } else {
                        __n22961783c688a3947d7f4bb9(ref args, result);
                    }
                } else {
                    result.ᜃ(args.gux());
                }
                args.ᜆ(args.ᜪ() - stackBase);
                args.ᜀ(previousState);
                return;
            }
            __n22961783c688a3947d7f4bb9(ref args, result);
        }
        /// <summary>
        /// Both operands are checked by ᜄ.
        /// </summary>
        internal override bool __n751bbac5556fdc1cdc5e32bb(int index) {
            return true;
        }
        internal override void ខ(ref global::EvalContext.EvalArgs args, int index, Calc.IResultSink sink) {
            // The flag sits in slot index + 1 and the value in slot index, but the flag is still
            // read first.
            bool cumulative = Calc.EvaluateFlag(ref args, args.ᜧ()[index + 1]);
            sink.ᜀ(ref args, cumulative ? Calc.StandardNormalCdf(Calc.EvaluateNumeric(ref args, args.ᜧ()[index])) : Calc.StandardNormalDensity(Calc.EvaluateNumeric(ref args, args.ᜧ()[index])));
        }
        internal override void ៗ(ref global::EvalContext.EvalArgs args, ref Worksheet2.Cell cell) {
            // This class writes through SetNumberValidated rather than the SetNumber used by the
            // other classes in this file, and has no magnitude filter of its own.
            bool cumulative = Calc.EvaluateBool(ref args, fqn[1]);
            cell.SetNumberValidated(ref args, cumulative ? Calc.StandardNormalCdf(Calc.EvaluateDouble(ref args, fqn[0])) : Calc.StandardNormalDensity(Calc.EvaluateDouble(ref args, fqn[0])));
        }
        internal override double __neaa93b72becc065d0664707f(ref global::EvalContext.EvalArgs args) {
            bool cumulative = Calc.EvaluateBool(ref args, fqn[1]);
            // The chosen normal value passes through args.ᜈ before being returned.
            return args.ᜈ(cumulative ? Calc.StandardNormalCdf(Calc.EvaluateDouble(ref args, fqn[0])) : Calc.StandardNormalDensity(Calc.EvaluateDouble(ref args, fqn[0])));
        }
    }
    /// <summary>
    /// Single-operand function that returns Calc.StandardNormalInverse of the evaluated double.
    /// </summary>
    internal sealed class NormSInvFunction : Calc.UnaryScalarBase {
        internal NormSInvFunction(global::EvalContext context, Calc.FormulaEvaluator.NodeKind kind, Calc.EvalResult[] arguments, Calc.EvalResult parent) : base(context, kind, Calc.FunctionFlags.ReturnsNumber | Calc.FunctionFlags.AcceptsArrays, arguments, parent) {
        }
        internal override double __na14ae493ffdb45742fa501f5(ref global::EvalContext.EvalArgs args, double value) {
            // No range check happens here; any handling of values outside the probability range is
            // up to StandardNormalInverse.
            return Calc.StandardNormalInverse(value);
        }
    }
    internal sealed partial class PoissonDistFunction : Calc.ValueWriter {
        /// <summary>
        /// Takes three operands: an integer, a double, then a cumulative flag. All three go to
        /// CombinatoricsMath.ᜀ together with args.
        /// </summary>
        internal PoissonDistFunction(global::EvalContext context, Calc.FormulaEvaluator.NodeKind kind, Calc.EvalResult[] arguments, Calc.EvalResult parent) : base(context, kind, Calc.FunctionFlags.ReturnsNumber | Calc.FunctionFlags.AcceptsArrays, arguments, parent) {
        }
        /// <summary>
        /// Scalar path: fqn[0] through EvaluateInt, fqn[1] through EvaluateDouble, fqn[2] through
        /// EvaluateBool.
        /// </summary>
        internal override void __n22961783c688a3947d7f4bb9(ref global::EvalContext.EvalArgs args, Calc.ReadOptions result) {
            ((Calc.IResultSink)result).ᜁ(CombinatoricsMath.ᜀ(ref args, Calc.EvaluateInt(ref args, fqn[0]), Calc.EvaluateDouble(ref args, fqn[1]), Calc.EvaluateBool(ref args, fqn[2])));
        }
        /// <summary>
        /// Same guarded operand loop and closing calls as in FDistFunction, running over three
        /// operands.
        /// </summary>
        internal override void __n425ca45b935a07a89990d32f(ref global::EvalContext.EvalArgs args, Calc.ReadOptions result) {
            if (this.ᜑ() || args.guy()) {
                bool previousState = args.gvv();
                int stackBase = args.ᜪ();
                bool hasArrayArgument = false;
                for (int index = 0; index < this.ᜎ(); index++) {
                    args.gvu();
                    Calc.ReadOptions operand = args.ᜍ();
                    Calc.EvalResult argument = fqn[index];
                    if (argument.fpn()) {
                        argument.__n425ca45b935a07a89990d32f(ref args, operand);
                    } else {
                        argument.__n22961783c688a3947d7f4bb9(ref args, operand);
                    }
                    if (__n751bbac5556fdc1cdc5e32bb(index) && this.ᜄ(ref args, argument, operand)) {
                        hasArrayArgument = true;
                    }
                }
                // When args.gvf() is false, result gets args.gux() and CombinatoricsMath.ᜀ is
                // skipped.
                if (args.gvf()) {
                    if (hasArrayArgument) {
                        this.ᜁ(ref args, stackBase + 1, false);
                        result.CopyFrom(ref args, args.ᜧ()[stackBase + 1], false);
                    } else {
                        __n22961783c688a3947d7f4bb9(ref args, result);
                    }
                } else {
                    result.ᜃ(args.gux());
                }
                args.ᜆ(args.ᜪ() - stackBase);
                args.ᜀ(previousState);
                return;
            }
            __n22961783c688a3947d7f4bb9(ref args, result);
        }
        /// <summary>
        /// All three operands are checked by ᜄ.
        /// </summary>
        internal override bool __n751bbac5556fdc1cdc5e32bb(int index) {
            return true;
        }
        /// <summary>
        /// Reads slots index through index + 2: a count, then a number, then the flag.
        /// </summary>
        internal override void ខ(ref global::EvalContext.EvalArgs args, int index, Calc.IResultSink sink) {
            sink.ᜁ(CombinatoricsMath.ᜀ(ref args, Calc.EvaluateCount(ref args, args.ᜧ()[index]), Calc.EvaluateNumeric(ref args, args.ᜧ()[index + 1]), Calc.EvaluateFlag(ref args, args.ᜧ()[index + 2])));
        }
    }
}
