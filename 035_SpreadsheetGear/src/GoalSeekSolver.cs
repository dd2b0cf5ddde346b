/// <summary>
/// Adjusts one input cell until a single formula cell on the same sheet evaluates to a target
/// value. The solver holds the two cells, the target, the tolerance and the iteration count. Each
/// Step reads both cell values, asks the nested BracketSearch for the next input and writes that
/// input back into the cell. Solve runs steps to the end with calculation switched to automatic,
/// then restores the calculation mode. ContinueSearch runs one step per call and stops once Cancel
/// was called, the worksheet was disposed or the engine's change version no longer matches the one
/// captured at construction.
/// </summary>
internal class GoalSeekSolver {
    protected Worksheet2.CellRange FormulaRange;
    private double targetValue;
    private double formulaResult;
    private double variableValue;
    protected Worksheet2.CellRange VariableRange;
    private GoalSeekSolver.BracketSearch search;
    /// <summary>
    /// Engine change version captured at construction; ContinueSearch stops once the current
    /// version differs from it.
    /// </summary>
    private long changeVersion;
    private Worksheet2 worksheet;
    private CellContext calcEngine;
    private int iteration;
    private int maxIterations;
    private double tolerance;
    private bool converged;
    private bool cancelled;
    internal double FormulaValue {
        get { return formulaResult; }
    }
    internal bool IsCancelled {
        get { return cancelled; }
    }
    internal int RemainingIterations {
        get { return maxIterations - iteration; }
    }
    internal bool IsConverged {
        get { return converged; }
    }
    internal double ChangingValue {
        get { return variableValue; }
    }
    internal double FormulaResult {
        get { return formulaResult; }
    }
    internal double TargetValue {
        get { return targetValue; }
    }
    internal Worksheet2 Worksheet {
        get { return worksheet; }
    }
    internal CellContext CalcEngine {
        get { return calcEngine; }
    }
    internal GoalSeekSolver(SpreadsheetGear.IRange formulaCell, double targetValue, SpreadsheetGear.IRange variableCell, GoalSeekSolver.BracketSearch search) {
        FormulaRange = (Worksheet2.CellRange)formulaCell;
        this.targetValue = targetValue;
        VariableRange = (Worksheet2.CellRange)variableCell;
        maxIterations = 200;
        // The absolute tolerance scales with the target but has a floor. Target 1000 gives 1e-5,
        // while target 1 gives max(1e-8, 1e-7) = 1e-7, and target 0 also gives 1e-7.
        tolerance = System.Math.Max(System.Math.Abs(targetValue) * 1e-08, 1e-07);
        this.search = search;
        worksheet = (Worksheet2)formulaCell.Worksheet;
        calcEngine = worksheet.GetCellContext();
        changeVersion = this.CalcEngine.GetChangeVersion();
        // The edit and single-cell checks run after the change-version snapshot is taken, so any
        // exception they throw leaves no solver to drive.
        VariableRange.ValidateEdit(true, false, true, true);
        VariableRange.RequireSingleCell();
        FormulaRange.RequireSingleCell();
        FormulaRange.RequireSameSheet(variableCell);
    }
    /// <summary>
    /// Recalculates the input cell unless the worksheet is disposed; Solve calls this after
    /// restoring the calculation mode.
    /// </summary>
    internal void ReleaseVariable() {
        if (!worksheet.IsDisposed) {
            VariableRange.Recalculate(CalcFlags.Recalc);
        }
    }
    internal bool Solve() {
        // Calculation is forced to automatic during the loop so that reading FormulaRange.Value
        // after SetVariable sees the new input; the saved mode is put back afterwards.
        SpreadsheetGear.Calculation previousMode = calcEngine.GetCalculationMode();
        ((SpreadsheetGear.IWorkbookSet)calcEngine).Calculation = SpreadsheetGear.Calculation.Automatic;
        do {
        } while (this.Step());
        ((SpreadsheetGear.IWorkbookSet)calcEngine).Calculation = previousMode;
        this.ReleaseVariable();
        // When the saved mode's numeric value is zero, a full Calculate runs after the mode is
        // restored.
        if ((short)previousMode == 0) {
            calcEngine.Calculate();
        }
        return converged;
    }
    private void SetVariable(double value) {
        int column = VariableRange.Column;
        ((IWorksheetBase)this.Worksheet).SetCellValue(VariableRange.Row, column, value, true);
        variableValue = value;
        this.Worksheet.InvalidateColumn(column, false);
    }
    /// <summary>
    /// Performs one iteration and returns true while the search should go on. False means
    /// convergence, the iteration limit, no usable input, an unchanged or rejected guess, or an
    /// exception, and any of these ends Solve's loop.
    /// </summary>
    internal virtual bool Step() {
        try {
            // iteration counts written guesses, so with maxIterations at 200 this stops after 200
            // writes; a limit of zero would never match here.
            if (iteration == maxIterations && maxIterations != 0) {
                return false;
            }
            object value = VariableRange.Value;
            if (value is double) {
                variableValue = (double)value;
            } else {
                // A non-numeric input cell is seeded with 0 on the first step only; if it is still
                // not a number on a later step, the search stops.
                if (iteration == 0) {
                    this.SetVariable(0d);
                    iteration++;
                    return true;
                }
                return false;
            }
            value = FormulaRange.Value;
            if (value is double) {
                formulaResult = (double)value;
                // Convergence is judged on the formula result alone, against the tolerance set in
                // the constructor.
                if (System.Math.Abs(formulaResult - targetValue) <= tolerance) {
                    converged = true;
                    return false;
                }
            } else {
                // A non-numeric formula result is passed on as NaN, which makes BracketSearch
                // restart from its best point.
                formulaResult = double.NaN;
            }
            double next = search.NextGuess(formulaResult, targetValue, variableValue, iteration);
            // A guess equal to the current input means no progress, and a guess that
            // Statistics.TryNormalize rejects is never written.
            if (next == variableValue || !Statistics.TryNormalize(ref next)) {
                return false;
            }
            this.SetVariable(next);
            iteration++;
            return true;
        } catch {
            return false;
        }
    }
    internal void Cancel() {
        lock (this) {
            cancelled = true;
        }
    }
    /// <summary>
    /// The cancel, disposal and change-version checks run under the same lock Cancel uses. When no
    /// step was taken, the solver clears itself as the engine's active goal seek, but only if it
    /// still holds that slot.
    /// </summary>
    internal bool ContinueSearch() {
        bool stepped = false;
        bool active = true;
        lock (this) {
            if (cancelled || worksheet.IsDisposed || changeVersion != this.CalcEngine.GetChangeVersion()) {
                active = false;
            }
        }
        if (active) {
            stepped = this.Step();
        }
        if (!stepped && this.CalcEngine.ActiveGoalSeek == this) {
            this.CalcEngine.ActiveGoalSeek = null;
        }
        return stepped;
    }
    /// <summary>
    /// Chooses the next input from the last evaluated point. It first probes around the start
    /// point, then keeps stepping in a direction that improved. Once one result lies below the
    /// target and another above, it interpolates between them, and it falls back to bisection when
    /// interpolation leaves the bracket or stops helping.
    /// </summary>
    internal class BracketSearch {
        private int shift;
        private double startResult;
        private bool hasLow;
        private bool hasHigh;
        private double lowInput;
        private double lowResult;
        private double highInput;
        private double highResult;
        private double step;
        private double baseStep;
        private double startInput;
        private double lastInput;
        private double lastResult;
        /// <summary>
        /// Phase at the end of the previous call; Bracketed and Finished use it to tell a fresh
        /// entry from a repeat.
        /// </summary>
        private GoalSeekSolver.BracketSearch.SearchPhase previousPhase;
        private GoalSeekSolver.BracketSearch.SearchPhase phase;
        private bool lowUpdated;
        private bool highUpdated;
        /// <summary>
        /// Counts consecutive Bracketed calls; reaching 27 switches to bisection.
        /// </summary>
        private int stallCount;
        private GoalSeekSolver.BracketSearch.StepDirection direction;
        /// <summary>
        /// Returns the input to try next. An exact hit returns the current input unchanged, which
        /// Step treats as no progress.
        /// </summary>
        internal double NextGuess(double result, double target, double input, int iteration) {
            double next = input;
            if (result == target) {
                return input;
            }
            bool restarted = false;
            int trend = 0;
            // trend is -1 when this result is closer to the target than the previous one, 1 when
            // it is farther, and 0 on a tie or NaN. The first call has no previous result.
            if (this.phase != SearchPhase.Initial) {
                trend = CompareDistance(result, this.lastResult, target);
            }
            if (this.phase != SearchPhase.Finished) {
                // Keeps the best point seen on each side of the target. Once both sides exist, the
                // opposite side's point becomes the previous point, so the first interpolation
                // spans the bracket.
                if (result < target) {
                    if (!this.hasLow || result > this.lowResult) {
                        this.hasLow = true;
                        this.lowInput = input;
                        this.lowResult = result;
                        if (this.phase != SearchPhase.Bracketed && this.hasHigh) {
                            this.lastInput = this.highInput;
                            this.lastResult = this.highResult;
                            this.phase = SearchPhase.Bracketed;
                        }
                    }
                } else if (result > target) {
                    if (!this.hasHigh || result < this.highResult) {
                        this.hasHigh = true;
                        this.highInput = input;
                        this.highResult = result;
                        if (this.phase != SearchPhase.Bracketed && this.hasLow) {
                            this.lastInput = this.lowInput;
                            this.lastResult = this.lowResult;
                            this.phase = SearchPhase.Bracketed;
                        }
                    }
                } else {
                    // A result that is neither below, above nor equal to the target is NaN, so the
                    // search restarts from its best point.
                    this.Restart(ref result, target, ref input, ref next);
                    restarted = true;
                }
            }
            bool again = !restarted;
            while (again) {
                again = false;
                switch (this.phase) {
                // The first step is 1% of the input, or 0.01 when the input is zero. For example,
                // input 50 gives a step of 0.5 and a first guess of 50.5.
                case SearchPhase.Initial:
                    this.startInput = input;
                    startResult = result;
                    if (input != 0d) {
                        this.baseStep = input / 100d;
                    } else {
                        this.baseStep = 0.01;
                    }
                    this.step = this.baseStep;
                    next += this.baseStep;
                    shift = 1;
                    this.phase = SearchPhase.Expanding;
                    direction = StepDirection.Up;
                    break;
                case SearchPhase.Expanding:
                    // A result closer than the start's switches to Overshoot within the same call.
                    // A step of exactly ±0.01, the zero-input case, is widened to ±0.05.
                    if (CompareDistance(result, startResult, target) < 0) {
                        if (this.step == 0.01) {
                            this.step = 0.05;
                        } else if (this.step == -0.01) {
                            this.step = -0.05;
                        }
                        this.phase = SearchPhase.Overshoot;
                        again = true;
                    } else {
                        double offset;
                        // Otherwise the search probes around the start. With start 50 and base
                        // step 0.5, the guesses after 50.5 are 49, then 49.875 (shift now 2),
                        // 50.125, 52 and 48, alternately widening outward and narrowing inward.
                        switch (direction) {
                        case StepDirection.UpHalved:
                            direction = StepDirection.Up;
                            offset = this.baseStep * (1 << shift);
                            break;
                        case StepDirection.Up:
                            direction = StepDirection.Down2;
                            offset = -this.baseStep * (1 << shift);
                            break;
                        case StepDirection.Down2:
                            shift++;
                            direction = StepDirection.DownHalved;
                            offset = -this.baseStep / (1 << shift);
                            break;
                        default:
                            direction = StepDirection.UpHalved;
                            offset = this.baseStep / (1 << shift);
                            break;
                        }
                        this.step = offset;
                        next = this.startInput + offset;
                    }
                    break;
                case SearchPhase.Overshoot:
                    // Landing farther from the target than the last point ends the overshoot and
                    // restarts from the best point.
                    if (trend > 0) {
                        this.Restart(ref result, target, ref input, ref next);
                        break;
                    }
                    // Steps that came from an outward probe double on each call, while steps from
                    // an inward probe stay fixed. The check below restarts the search once the
                    // step falls under 1e-8 relative to the current input, for example a step of
                    // 1e-7 at input 100.
                    if (direction == StepDirection.Up || direction == StepDirection.Down2) {
                        this.step *= 2d;
                    }
                    if (System.Math.Abs(this.step / next) < 1e-08) {
                        this.Restart(ref result, target, ref input, ref next);
                        break;
                    }
                    next += this.step;
                    break;
                case SearchPhase.Bracketed:
                    // After 27 consecutive interpolations, or once a result lands farther from the
                    // target than the previous one, control passes to bisection.
                    if (this.previousPhase == SearchPhase.Bracketed) {
                        this.stallCount++;
                        if (this.stallCount == 27 || trend > 0) {
                            this.phase = SearchPhase.Finished;
                            again = true;
                            break;
                        }
                    } else {
                        this.stallCount = 0;
                    }
                    // Interpolates between the previous and current point. A guess not strictly
                    // inside the low–high input range is retried against the opposite bound, and
                    // if it still falls outside, bisection takes over.
                    next = Statistics.Interpolate(this.lastInput, this.lastResult, input, result, target);
                    if (next <= System.Math.Min(this.lowInput, this.highInput) || next >= System.Math.Max(this.lowInput, this.highInput)) {
                        if (result < target) {
                            next = Statistics.Interpolate(this.highInput, this.highResult, input, result, target);
                        } else {
                            next = Statistics.Interpolate(this.lowInput, this.lowResult, input, result, target);
                        }
                        if (next <= System.Math.Min(this.lowInput, this.highInput) || next >= System.Math.Max(this.lowInput, this.highInput)) {
                            this.previousPhase = SearchPhase.Bracketed;
                            this.phase = SearchPhase.Finished;
                            again = true;
                        }
                    }
                    break;
                case SearchPhase.Finished:
                    // On repeat calls the current point replaces the bound on its side, without
                    // the closeness check used above. Once both sides have been replaced,
                    // interpolation resumes.
                    if (this.previousPhase == SearchPhase.Finished) {
                        if (result < target) {
                            this.lowInput = input;
                            this.lowResult = result;
                            this.lowUpdated = true;
                        } else if (result > target) {
                            this.highInput = input;
                            this.highResult = result;
                            this.highUpdated = true;
                        } else {
                            this.Restart(ref result, target, ref input, ref next);
                            break;
                        }
                        if (this.lowUpdated & this.highUpdated) {
                            this.phase = SearchPhase.Bracketed;
                            again = true;
                            break;
                        }
                    } else {
                        this.lowUpdated = this.highUpdated = false;
                    }
                    // Bisection of the bracket: for example, low input 2 and high input 6 give 4.
                    next = (this.lowInput + this.highInput) * 0.5;
                    break;
                default:
                    break;
                }
            }
            // The point used here, including one substituted by Restart, becomes the previous
            // point for the next call.
            this.lastInput = input;
            this.lastResult = result;
            this.previousPhase = this.phase;
            return next;
        }
        /// <summary>
        /// Returns -1 if value is closer to target than other, 1 if it is farther, and 0 on a tie
        /// or if value is NaN. Values on the same side are compared directly, while values on
        /// opposite sides are compared by absolute distance, so target 10 with 8 and 12 gives 0.
        /// </summary>
        private static int CompareDistance(double value, double other, double target) {
            if (double.IsNaN(value)) {
                return 0;
            }
            int comparison = 0;
            if (value < target && other < target) {
                if (value > other) {
                    comparison = -1;
                } else if (value < other) {
                    comparison = 1;
                }
            } else if (value > target && other > target) {
                if (value < other) {
                    comparison = -1;
                } else if (value > other) {
                    comparison = 1;
                }
            } else {
                comparison = System.Math.Sign(System.Math.Abs(value - target) - System.Math.Abs(other - target));
            }
            return comparison;
        }
        /// <summary>
        /// Restarts probing from the best known point, which is the last point unless the low or
        /// high bound is closer. When both bounds exist, the low bound is kept only if it was
        /// chosen; otherwise it is the high bound that is kept. Everything is then reset exactly as
        /// in the Initial phase.
        /// </summary>
        private void Restart(ref double result, double target, ref double input, ref double next) {
            input = this.lastInput;
            result = this.lastResult;
            if (this.hasLow && CompareDistance(this.lowResult, result, target) < 0) {
                input = this.lowInput;
                result = this.lowResult;
            }
            if (this.hasHigh && CompareDistance(this.highResult, result, target) < 0) {
                input = this.highInput;
                result = this.highResult;
            }
            if (this.hasLow & this.hasHigh) {
                if (input == this.lowInput) {
                    this.hasHigh = false;
                } else {
                    this.hasLow = false;
                }
            }
            next = input;
            this.startInput = input;
            startResult = result;
            if (input != 0d) {
                this.baseStep = input / 100d;
            } else {
                this.baseStep = 0.01;
            }
            this.step = this.baseStep;
            next = next + this.baseStep;
            shift = 1;
            this.phase = SearchPhase.Expanding;
            direction = StepDirection.Up;
        }
        private enum SearchPhase : byte {
            Initial = 0,
            Expanding = 1,
            Overshoot = 2,
            Bracketed = 3,
            Finished = 4,
        }
        /// <summary>
        /// Order of the probes around the start point during the expanding phase.
        /// </summary>
        private enum StepDirection : int {
            Up = 0,
            Down2 = 1,
            DownHalved = 2,
            UpHalved = 3,
        }
    }
}
