/*
 * Runs a model through simulated time by integrating its differential variables with one of three
 * steppers and stopping at scheduled events and observations. Run calls Reset, which rebuilds
 * State and Stats and picks the stepper, then takes a few short warm-up steps in RunIn, then
 * drives SimStep. SimStep asks State.CalcStep for the next stop point and calls the stepper until
 * that point is reached. At each stop it raises OutputEvent, recomputes the model, and optionally
 * searches for peaks or level crossings. State holds the arrays every method reads and writes, and
 * Stats counts steps. A timer may set the shared Abort flag from another thread.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Timers;
using Sysatro.Dorvoza.MatLib;
using Sysatro.Dorvoza.ModLib;
using OutType = Sysatro.Dorvoza.ModLib.OutType;

namespace Sysatro.Dorvoza.ModSim {
    /// <summary>
    /// Handlers get the running output index and the kind of point; Simulator passes its own Abort
    /// field by ref, so a handler that sets it true stops the run.
    /// </summary>
    public delegate void SimOutput(long index, OutType outtype, ref bool abort);
    /// <summary>
    /// Raised from the timer thread with the current simulated time; setting abort stops the run at
    /// its next check.
    /// </summary>
    public delegate void Monitor(double Tsim, ref bool abort);
    /// <summary>
    /// Advances the integration variable toward X; the RK4 steppers may stop short of X, so SimStep
    /// calls them in a loop.
    /// </summary>
    public delegate void Stepper(double X);

    // Second names are those callers use: a plain simulation, the fixed-step method, detection
    // off, and the crossings the dosing searches wait for.
    public enum SimMode {Standard, Deviation, Derivative, Confidence,
        Default = Standard, Normal = Standard, Synchronous = Standard, Simulate = Standard}
    public enum IntMethod {NONInt, RK4Fixed, RK4Adaptive, M4 = RK4Fixed}
    /// <summary>
    /// Approx reports at the last accepted point before a derivative sign change; Exact searches
    /// for the turning point down to Settings.Xerr.
    /// </summary>
    public enum PeakDetect {None, Approx, Exact, Off = None, Update = Exact }
    /// <summary>
    /// Down, Up and Both choose which crossing directions ExecDetectTrig reports; Off, Active and
    /// After all equal None and disable the check.
    /// </summary>
    public enum LevelDetect {None, Down, Up, Both,
        Off = None, Active = None, After = None, Normal = Down, First = Down, MinAndMax = Both}
    /// <summary>
    /// Result of State.CalcStep: Not means the requested target was reached, Pro an observation on
    /// Sys.Tsim, Obs any other observation, On a bolus or infusion event, Off another event, and
    /// Abort a steady-state stop.
    /// </summary>
    public enum SimStop {Not, Obs, Pro, On, Off, Abort}

    public class Simulator {
        public TModel Model;
        public SimSet Settings;
        public Stats Stats;
        public State State;
        public SimMode Mode;
        /// <summary>
        /// Shared by output handlers, the monitor thread and the stepping loops, which return as
        /// soon as they see it set.
        /// </summary>
        public bool Abort;


        public event SimOutput OutputEvent;
        /// <summary>
        /// Backup lists filled by ClearEvents and read back by RestoreEvents.
        /// </summary>
        private event SimOutput _OutputEvent;
        public event Monitor MonitorEvent;
        private event Monitor _MonitorEvent;

        /// <summary>
        /// Fires every 100 ms on a thread-pool thread, so Monitor runs at the same time as the
        /// simulation.
        /// </summary>
        private Timer timer;
        private Stepper stepper;
        /// <summary>
        /// RK4 stage offsets as fractions of the step: 0, 1/2, 1/2 and 1.
        /// </summary>
        private readonly double[] rkf = new[] {0, 0.5, 0.5, 1.0};
        /// <summary>
        /// Fits a line through two points so ExecDetectTrig can estimate the time of a level
        /// crossing.
        /// </summary>
        private LinearEquation LinEqu;
        /// <summary>
        /// Non-null only during a non-standard run; the finally block in Run clears it.
        /// </summary>
        private Sensitivity Sensi;

        public Simulator() {
            Stats = new Stats();
            LinEqu = new LinearEquation();
            timer = new Timer(100);
            timer.Elapsed += Monitor;
        }

        /// <summary>
        /// Moves every handler of OutputEvent (output true) or MonitorEvent (false) into the backup
        /// and empties the public event. A second call before RestoreEvents replaces the backup
        /// with the event that is now empty.
        /// </summary>
        public void ClearEvents(bool output = true) {
            if (output) {
                _OutputEvent = null;
                if (OutputEvent != null) {
                    foreach (var d in OutputEvent.GetInvocationList()) _OutputEvent += (SimOutput) d;
                }
                OutputEvent = null;
            }
            else {
                _MonitorEvent = null;
                if (MonitorEvent != null) {
                    foreach (var d in MonitorEvent.GetInvocationList()) _MonitorEvent += (Monitor) d;
                }
                MonitorEvent = null;
            }
        }

        /// <summary>
        /// Replaces the public event with the backup rather than adding to it, so handlers attached
        /// after ClearEvents are dropped; the backup is then emptied.
        /// </summary>
        public void RestoreEvents(bool output = true) {
            if (output) {
                OutputEvent = null;
                if (_OutputEvent != null) {
                    foreach (var d in _OutputEvent.GetInvocationList()) OutputEvent += (SimOutput) d;
                }
                _OutputEvent = null;
            }
            else {
                MonitorEvent = null;
                if (_MonitorEvent != null) {
                    foreach (var d in _MonitorEvent.GetInvocationList()) MonitorEvent += (Monitor) d;
                }
                _MonitorEvent = null;
            }
        }

        /// <summary>
        /// Must be called before Reset or Run, since both read Settings and State created here.
        /// </summary>
        public void Build(TModel model) {
            Model = model;
            Settings = new SimSet(model);
            State = new State(model, Settings);
        }

        public void SmartXend() {
            Model.SmartXend();
        }

        /// <summary>
        /// An Xend of 0.0 becomes 24.0 before it is copied into Tend. State.Initialize runs before
        /// the stepper is chosen because it switches IntMethod to NONInt when the model has no
        /// differential variables.
        /// </summary>
        public void Reset() {
            if (Settings.Xend == 0.0) Settings.Xend = 24.0;
            Model.Sys.Tend.Value = Settings.Xend;
            Model.Reset();
            Model.PreSim();
            Stats.Initialize(Settings);
            State.Initialize();
            // The initial point becomes X1/Y1, the last accepted point that steppers and RunIn
            // measure from.
            State.Copy(ref State.X1, ref State.Y1);
            switch (Settings.IntMethod) {
                case IntMethod.NONInt:
                    stepper = NONInt;
                    break;
                case IntMethod.RK4Fixed:
                    stepper = RK4Fixed;
                    break;
                case IntMethod.RK4Adaptive:
                    stepper = RK4Adaptive;
                    break;
            }
            Model.IntVariables.Values.ToList().ForEach(v => v.ObservationIndex = 0);

            // Check profiling
            if (Settings.Preset.UseProfile && Settings.Profile.ProfileVar != null) {
                var o = Settings.Profile.EventObject;
                TVariable v = Settings.Profile.ProfileVar;
                double ttop = Settings.Profile.Ttop;
                double tdal = Settings.Profile.Tdal;
                if (v.GetType() == typeof (TVariable)) v = Settings.Profile.ProfileVar.DependVar;
                if (v != null) {
                    Model.ProfileObservations(o, (TDifVariable) v, ttop, tdal);
                    Settings.Profile.ProfileVar = v;
                }
                else {
                    Settings.Preset.UseProfile = false;
                }
            }
        }

        /// <summary>
        /// The DetectPeak setting is saved because non-standard modes switch peak detection off;
        /// the finally block puts it back even when an exception is thrown.
        /// </summary>
        public void Run(SimMode mode = SimMode.Standard, bool restore = false, double Toff = 0) {
            Mode = mode;
            var DetectPeak = Settings.Preset.DetectPeak;
            Abort = false;
            if (MonitorEvent != null) timer.Start();
            else timer.Stop();
            var time = Stopwatch.StartNew();
            try {
                if (mode != SimMode.Standard) {
                    Settings.Preset.DetectPeak = PeakDetect.None;
                    Sensi = new Sensitivity(this);
                    Sensi.Analyze();
                }
                else {
                    if(Sensi==null) Sensitivity.ResetModel(Model);
                }

                Reset();
                // Output spacing, e.g. Xend 24 and Xres 240 give 0.1.
                var Xstep = Settings.Xend / Settings.Xres;
                // Grid output runs from Toff to Xend, e.g. Toff 4, Xend 24 and Xres 100 give Xstep
                // 0.2 and points 4.2, 4.4 up to 24. Warm-up runs only when Xstep is larger than
                // 1/60.0. The start point is reported when Toff is 0. Otherwise RunOff advances
                // silently to Toff and the point there is reported.
                if (Settings.Preset.NormOutput) {
                    Xstep = (Settings.Xend-Toff) / Settings.Xres;
                    if (Xstep > 1 / 60.0) {
                        if (Toff == 0) SimOutput(OutType.Normal);
                        RunIn(Xstep,Toff);
                    }
                    if (Toff > 0) {
                        RunOff(Toff);
                        SimOutput(OutType.Normal);
                    }
                    // SimStep reports each grid point itself because NormOutput is set; returning
                    // on abort still runs the finally block.
                    for (int i = 1; i <= Settings.Xres; i++) {
                        SimStep(Toff + i * Xstep);
                        if (Abort) return;
                    }

                }
                else {
                    // After the model state is restored, X1/Y1 are resynced and infusion start and
                    // stop events before the current event index are run again; other event types
                    // are not replayed.
                    if (restore) {
                        Model.RestoreState();
                        State.Copy(ref State.X1, ref State.Y1);
                        Model.CalcNorm();
                        for (int i = 0; i < Model.EventIndex; i++) {
                            TEvent e = Model.Events[i];
                            if (e.Type == EventType.InfusionEvent || e.Type == EventType.InfusionStopEvent) e.Execute();
                        }
                    }
                    // Without grid output, one SimStep to Xend runs after warm-up; output then
                    // comes only from observations, events, peaks and level crossings.
                    RunIn();

                    SimStep(Settings.Xend);
                }
            }
            finally {
                // On abort, Tend is cut back to the time reached. CPUtime is Stopwatch elapsed
                // milliseconds for the whole run.
                if (Abort) Model.Sys.Tend.Value = Model.Sys.Tsim.Value;
                if (mode != SimMode.Standard) Sensi = null;
                Settings.Preset.DetectPeak = DetectPeak;
                if (Settings.Preset.UseProfile) Model.RestoreObservations();
                Stats.CPUtime = time.ElapsedMilliseconds;
                timer.Stop();
            }
        }

        /// <summary>
        /// Takes four steps of dXin, each measured from X1. dXin is the smallest of 1/60.0, Xstep/5
        /// and Toff/5, so the warm-up ends before the first grid point or Toff; e.g. Xstep 0.05
        /// gives dXin 0.01 and an end at 0.04. Level detection is off during warm-up. With Toff
        /// &gt; 0, output handlers are detached; otherwise NormOutput is cleared. All settings are
        /// restored afterwards.
        /// </summary>
        private void RunIn(double Xstep=0,double Toff=0) {
            var save = OutputEvent;
            var norm = Settings.Preset.NormOutput;
            var trig = Settings.Preset.DetectLevel;
            if (Toff > 0)
                OutputEvent = null;
            else
                Settings.Preset.NormOutput = false;
            Settings.Preset.DetectLevel = LevelDetect.None;
            double dXin = 1/60.0;
            if (Xstep > 0) dXin = Math.Min(dXin, Xstep / 5);
            if (Toff > 0) dXin = Math.Min(dXin, Toff / 5);
            for(int i = 1; i <= 4; i++) SimStep(State.X1 + dXin);
            OutputEvent = save;
            Settings.Preset.NormOutput = norm;
            Settings.Preset.DetectLevel = trig;
        }

        /// <summary>
        /// Handlers are detached, so any SimOutput during this advance reaches only Model.Output.
        /// </summary>
        private void RunOff(double toff) {
            var save = OutputEvent;
            OutputEvent = null;
            SimStep(toff);
            OutputEvent = save;
        }

        /// <summary>
        /// OutIndex grows only when a handler is attached. Sensitivity values are refreshed before
        /// handlers see them, and Model.Output is called even with no handlers. Returns false once
        /// Abort is set, which callers use to stop at once.
        /// </summary>
        public bool SimOutput(OutType outType) {
            if (OutputEvent != null) {
                if (Mode != SimMode.Standard && Sensi != null) Sensi.UpdateModel();
                OutputEvent(State.OutIndex++, outType, ref Abort);
            }
            Model.Output(outType);
            return !Abort;
        }

        /// <summary>
        /// Runs on the timer thread; an abort set here is seen by the simulation thread at its next
        /// check.
        /// </summary>
        private void Monitor(object source, ElapsedEventArgs e) {
            if (MonitorEvent != null) MonitorEvent(Model.Sys.Tsim.Value, ref Abort);
            if (Abort) timer.Stop();
        }

        /// <summary>
        /// Each pass lets CalcStep shorten the target to the next event or observation and steps
        /// until it is reached. E.g. X=10 with an event at 3 and an observation at 5 makes three
        /// passes, stopping at 3 (On), 5 (Obs) and 10 (Not).
        /// </summary>
        private void SimStep(double X) {
            do {
                var Xstop = X;
                SimStop calcstep = State.CalcStep(ref Xstop);
                if (calcstep == SimStop.Abort) {
                    Abort = true;
                    return;
                }
                if (State.Xvar.Value < Xstop) do {
                    stepper(Xstop);
                    if (Abort) return;
                } while (State.Xvar.Value < Xstop);

                // While profiling, only the Pro stop on Sys.Tsim is reported; plain observation
                // stops still run CalcObs.
                if (calcstep == SimStop.Obs || calcstep == SimStop.Pro) {
                    if (Settings.Preset.ObsOutput) {
                        if (calcstep == SimStop.Pro | !Settings.Preset.UseProfile)
                            if (!SimOutput(OutType.Obs)) return;
                    }
                    Model.CalcObs();
                }
                else if (calcstep == SimStop.On || calcstep == SimStop.Off) {
                    if (Settings.Preset.EventOutput) {
                        if (calcstep == SimStop.On) { if (!SimOutput(OutType.EventOn)) return; }
                        else { if (!SimOutput(OutType.EventOff)) return; }
                    }
                    Model.CalcNorm();
                    Model.CalcObs();
                    Model.CalcEvts();
                    if (Settings.Preset.EventOutput) {
                        if (calcstep == SimStop.On) { if (!SimOutput(OutType.PostEventOn)) return; }
                        else { if (!SimOutput(OutType.PostEventOff)) return; }
                    }
                    // The point after event handling becomes the new start point. WasEvent makes
                    // the next peak check ignore the derivative jump caused by the event.
                    State.Copy(ref State.X1, ref State.Y1);
                    State.WasEvent = true;
                }
            } while (State.Xvar.Value < X);
            // Skipped when an earlier SimOutput returned false.
            if (Settings.Preset.NormOutput) SimOutput(OutType.Normal);
        }

        /// <summary>
        /// No integration: sets the time and recomputes the model; X1/Y1 are not updated.
        /// </summary>
        private void NONInt(double X) {
            State.Xvar.Value = X;
            Model.CalcNorm();
        }

        /// <summary>
        /// One step of dXint, clipped to the target; e.g. dXint 0.1, Xvar 0.95 and X 1.0 give a
        /// step of 0.05. Detection state is captured before the step and checked after it, and only
        /// then does the result become X1/Y1.
        /// </summary>
        private void RK4Fixed(double X) {
            State.dX = Settings.dXint;
            if (State.Xvar.Value + State.dX > X) State.dX = X - State.Xvar.Value;
            if (Settings.Preset.DetectPeak != PeakDetect.None) InitDetectPeak();
            if (Settings.Preset.DetectLevel != LevelDetect.None) InitDetectTrig();

            RK4Step(State.dX);

            if (Settings.Preset.DetectPeak != PeakDetect.None) ExecDetectPeak();
            if (Settings.Preset.DetectLevel != LevelDetect.None) ExecDetectTrig();

            Stats.dXnum++;
            Stats.dXmax = Math.Max(Stats.dXmax, State.dX);
            Stats.dXmin = Math.Min(Stats.dXmin, State.dX);

            State.Copy(ref State.X1, ref State.Y1);
        }

        /// <summary>
        /// Step doubling. The first call tries the whole remaining interval, and later calls clip
        /// the step grown by the last acceptance. Ys, the error scale per variable, is refreshed
        /// only where the derivative is nonzero; a scale still 0 removes that variable from the
        /// error check.
        /// </summary>
        private void RK4Adaptive(double X) {
            if (State.dX == 0) State.dX = X - State.Xvar.Value;
            if (State.dX > X - State.Xvar.Value) State.dX = X - State.Xvar.Value;
            Model.CalcNorm();
            Model.CalcDiff();
            if (Settings.Preset.DetectLevel != LevelDetect.None) InitDetectTrig();
            double eru, temp;
            for (int i = 0; i < State.Nvar; i++) {
                if (State.Yvar[i].Delta != 0) State.Ys[i] = Math.Abs(State.Yvar[i].Value) + Math.Abs(State.dX * State.Yvar[i].Delta) +1E-30;
                if (Settings.Preset.DetectPeak != PeakDetect.None) {
                    if (State.WasEvent) State.dY1[i] = 0; else State.dY1[i] = State.dY0[i];
                }
            }
            State.WasEvent = false;
            do {
                if (Abort) return;

                // One step forward with half the step size
                RK4Step(State.dX/2);
                RK4Step(State.dX/2);
                State.Copy(ref State.Xe, ref State.Ye);
                State.Init(ref State.X1, ref State.Y1);

                // One step forward with full step size
                RK4Step(State.dX);
                // Error is the largest scaled difference between the half-step and full-step
                // results over variables not marked NoErr, divided by Yerr; above 1 the step is
                // rejected.
                temp = 0;
                for (int i = 0; i < State.Nvar; i++) {
                    State.Ye[i] = State.Ye[i] - State.Yvar[i].Value;
                    if (State.Ys[i] != 0 && !State.Yvar[i].NoErr) eru = Math.Abs((State.Ye[i] / State.Ys[i]));
                    else eru = 0;
                    temp = Math.Max(eru, temp);
                }
                temp /= Settings.Yerr;
                if (temp > 1) {
                    Stats.dXdec++;
                    // Shrinks the step, e.g. temp 16 gives a factor of 0.9*0.5 = 0.45, and retries
                    // from X1/Y1. dXdec counts rejections over the whole run.
                    State.dX *= 0.9 * Math.Pow(temp, -0.25);
                    State.Init(ref State.X1, ref State.Y1);

                    // Check for too small step size
                    if (State.Xvar.Value + State.dX / 2 == State.Xvar.Value && Stats.dXdec > 1) 
                        throw new SmallStepException(State.dX, State.Xvar.Value);
                }
                else {
                    Stats.dXnum++;
                    Stats.dXmax = Math.Max(Stats.dXmax, State.dX);
                    Stats.dXmin = Math.Min(Stats.dXmin, State.dX);
                    // Grows the step, e.g. temp 0.03125 gives 0.9*2 = 1.8; at or below 0.0006 the
                    // step is multiplied by 4. The full-step values in Yvar are the ones kept.
                    if (temp > 0.0006) State.dX *= 0.9 * Math.Pow(temp, -0.2);
                    else State.dX *= 4;
                    for (int i = 0; i < State.Nvar; i++) State.Yvar[i].Value = State.Yvar[i].Value + State.Ye[i]*0;
                    if (Settings.Preset.DetectPeak != PeakDetect.None) ExecDetectPeak();
                    if (Settings.Preset.DetectLevel != LevelDetect.None) ExecDetectTrig();
                    State.Copy(ref State.X1, ref State.Y1);
                }

            } while (temp > 1);
        }

        /// <summary>
        /// Classic four-stage Runge-Kutta from X0/Y0. Each stage evaluates the model at an offset
        /// from rkf, using the previous stage's slopes. dY0 receives the increment, which is the
        /// step times the 1-2-2-1 weighted slope divided by 6, so its sign follows the slope only
        /// when the step is positive. A final CalcNorm brings the algebraic variables in line with
        /// the new state.
        /// </summary>
        private void RK4Step(double dXX1) {
            State.Copy(ref State.X0, ref State.Y0);
            double oos = dXX1 / 6.0;
            double Xe;
            for (int i = 0; i <= 3; i++) {
                if (i>0) {
                    Xe = rkf[i] * dXX1;
                    State.Xvar.Value = State.X0 + Xe;
                    for (int j = 0; j < State.Nvar; j++) State.Yvar[j].Value = State.Y0[j] + State.dY[i-1,j] * Xe;
                }
                Model.CalcNorm();
                Model.CalcDiff();
                for (int j = 0; j < State.Nvar; j++) State.dY[i,j] = State.Yvar[j].Delta;
            }
            State.Xvar.Value = State.X0 + dXX1;
            for (int i = 0; i < State.Nvar; i++) {
                State.dY0[i] = (State.dY[0,i] + 2 * (State.dY[1,i] + State.dY[2,i]) + State.dY[3,i]) * oos;
                State.Yvar[i].Value = State.Y0[i] + State.dY0[i];
            }
            Model.CalcNorm();
        }

        /// <summary>
        /// The previous increment becomes dY1 for the sign comparison; after an event it is zeroed
        /// so no sign change is seen across the event.
        /// </summary>
        private void InitDetectPeak() {
            if (State.WasEvent) {
                for (int i = 0; i < State.Nvar; i++) State.dY1[i] = 0;
            }
            else {
                for (int i = 0; i < State.Nvar; i++) State.dY1[i] = State.dY0[i];
            }
            State.WasEvent = false;
        }

        /// <summary>
        /// Approx reports only the first flagged variable (or, when profiling, the profile
        /// variable) whose increment changes sign. The report is made at X1, then the current point
        /// is put back from X2/Y2.
        /// </summary>
        private void ExecDetectPeak() {
            if (Settings.Preset.DetectPeak == PeakDetect.Approx) {
                for (int i = 0; i < State.Nvar; i++) {
                    bool peak = State.Yvar[i].DetectPeak && !Settings.Preset.UseProfile;
                    bool prof = Settings.Preset.UseProfile && Settings.Profile.ProfileVar == State.Yvar[i];
                    if (peak || prof) {
                        OutType peaktype = OutType.Normal;
                        if (State.dY1[i] > 0 && State.dY0[i] < 0) peaktype = OutType.MaxDetect;
                        if (State.dY1[i] < 0 && State.dY0[i] > 0) peaktype = OutType.MinDetect;
                        if (peaktype == OutType.MaxDetect || peaktype == OutType.MinDetect) {
                            State.Copy(ref State.X2, ref State.Y2);
                            State.Init(ref State.X1, ref State.Y1);
                            SimOutput(peaktype);
                            State.Init(ref State.X2, ref State.Y2);
                            break;
                        }
                    }
                }
            }
            else {
                // Exact: for each flagged variable whose increment changes sign, the end point is
                // saved in X2/Y2/dY2. The search then halves the step each round, alternating
                // direction, until the step is below Xerr. It reports the point found and restores
                // the end point.
                for (int i = 0; i < State.Nvar; i++) {
                    if (State.Yvar[i].DetectPeak && Math.Sign(State.dY1[i]) * Math.Sign(State.dY0[i]) < 0) {
                        OutType peaktype = OutType.Normal;
                        if (State.dY1[i] > 0 && State.dY0[i] < 0) peaktype = OutType.MaxDetect;
                        if (State.dY1[i] < 0 && State.dY0[i] > 0) peaktype = OutType.MinDetect;
                        State.CopyD(ref State.X2, ref State.Y2, ref State.dY2);
                        double dXOl;
                        dXOl = State.dX;
                        do {
                            dXOl *= 0.5;
                            RK4Step(dXOl);
                            dXOl = -dXOl;
                            RK4Step(dXOl);
                            int count = 0;

                            do {
                                count++;
                                InitDetectPeak();
                                RK4Step(dXOl);
                                // If five steps in a row show no sign change, the search reports
                                // at the saved end point and leaves detection for this step.
                                if (count > 4) {
                                    State.InitD(ref State.X2, ref State.Y2, ref State.dY2);
                                    State.ResetD(ref State.dY1);
                                    SimOutput(peaktype);
                                    return;
                                }
                                if (double.IsInfinity(State.dY1[i])) throw new OverflowException("Overflow in simulator peak detection loop.");
                            } while (State.dY1[i] * State.dY0[i] >= 0);
                        } while (Math.Abs(dXOl) >= Settings.Xerr);
                        RK4Step(-dXOl);
                        State.ResetD(ref State.dY1);
                        SimOutput(peaktype);
                        State.InitD(ref State.X2, ref State.Y2, ref State.dY2);
                    }
                }
            }
        }

        /// <summary>
        /// Records the time and trigger value before a step so ExecDetectTrig can test for a
        /// crossing.
        /// </summary>
        private void InitDetectTrig() {
            State.Xt = State.Xvar.Value;
            State.Yt = State.Ytrg.Value;
        }

        /// <summary>
        /// A crossing needs the trigger value strictly on opposite sides of Level before and after
        /// the step, in a direction enabled by DetectLevel. Each secant pass solves the line
        /// through (Xt,Yt) and the current point for Level, e.g. (2,1) and (3,3) with Level 2 give
        /// 2.5, a step of -0.5. The loop ends when the correction is below Xerr. On abort it
        /// returns at the crossing without restoring the end point.
        /// </summary>
        private void ExecDetectTrig() {
            Model.CalcNorm();
            double dXOl;
            bool TrigUp = State.Yt < State.Ytrg.Level && State.Ytrg.Value > State.Ytrg.Level;
            bool TrigDown = State.Yt > State.Ytrg.Level && State.Ytrg.Value < State.Ytrg.Level;
            TrigUp = TrigUp && (Settings.Preset.DetectLevel == LevelDetect.Up || Settings.Preset.DetectLevel == LevelDetect.Both);
            TrigDown = TrigDown && (Settings.Preset.DetectLevel == LevelDetect.Down || Settings.Preset.DetectLevel == LevelDetect.Both);
            if (TrigUp || TrigDown) {
                State.CopyD(ref State.X2, ref State.Y2, ref State.dY2);
                do {
                    dXOl = LinEqu.CalcParms(State.Xt, State.Yt, State.Xvar.Value, State.Ytrg.Value).X(State.Ytrg.Level) - State.Xvar.Value;
                    InitDetectTrig();
                    RK4Step(dXOl);
                } while (Math.Abs(dXOl) >= Settings.Xerr);
                State.ResetD(ref State.dY1);
                if (TrigUp) {
                    if (!SimOutput(OutType.PhaseUp)) return;
                    State.Ytrg.Trigger(true);
                }
                else {
                    if (!SimOutput(OutType.PhaseDown)) return;
                    State.Ytrg.Trigger(false);
                }
                State.InitD(ref State.X2, ref State.Y2, ref State.dY2);
            }
        }
    }

    /// <summary>
    /// Working store shared by all stepping code: Xvar is the model's Tsim, Yvar its differential
    /// variables and Ytrg its level variable.
    /// </summary>
    public sealed class State {
        public TVariable Xvar;
        public TDifVariable[] Yvar;
        public TVariable[] Avar;
        public TVariable Ytrg;
        readonly TModel model;
        readonly SimSet settings;
        public double Xt;
        public double Yt;
        public long OutIndex;
        public bool WasEvent;
        public int Nvar;
        /// <summary>
        /// X0/Y0 hold the start of the current RK4 step, X1/Y1 the last accepted point, X2/Y2 the
        /// point saved during a detection search, and Xe/Ye the adaptive reference result.
        /// </summary>
        public double X0, X1, X2, Xe;
        public double dX;
        public double[] Y0, Y1, Y2, Ye, Ys;
        /// <summary>
        /// Slopes per RK4 stage, indexed [stage, variable].
        /// </summary>
        public double[,] dY;
        /// <summary>
        /// dY0 holds the latest step increment, dY1 the one before it, and dY2 the increment saved
        /// with X2/Y2.
        /// </summary>
        public double[] dY0, dY1, dY2, dY3;

        public State(TModel model, SimSet settings) {
            this.model = model;
            this.settings = settings;
        }

        /// <summary>
        /// Rebinds to the model's current collections on every Reset and sizes all arrays to Nvar.
        /// An empty model sets IntMethod to NONInt in the settings, where it stays. Requesting
        /// level detection without a level variable throws.
        /// </summary>
        public void Initialize() {
            Xvar = model.Sys.Tsim;
            Yvar = model.DifVariables.Values.ToArray();
            Ytrg = model.Sys.LevelVariable;
            Avar = model.Variables.Values.ToArray();
            Nvar = Yvar.Length;
            WasEvent = false;
            OutIndex = 0;
            if (Yvar.Length == 0) settings.IntMethod = IntMethod.NONInt;
            X0 = 0; X1 = 0; X2 = 0; Xe = 0; dX = 0; Xt = 0; Yt = 0;
            dX = 0;
            Y0 = new double[Nvar]; Y1 = new double[Nvar]; Y2 = new double[Nvar];
            Ye = new double[Nvar]; Ys = new double[Nvar];
            dY = new double[4, Nvar]; dY0 = new double[Nvar]; dY1 = new double[Nvar];
            dY2 = new double[Nvar]; dY3 = new double[Nvar];
            if (settings.Preset.DetectLevel != LevelDetect.None && Ytrg == null) throw new LevelDetectException();
        }

        /// <summary>
        /// Puts a saved point back into the model and recomputes it; Copy does the reverse.
        /// </summary>
        public void Init(ref double X, ref double[] Y) {
            model.Sys.Tsim.Value = X;
            for (int i = 0; i < Nvar; i++) Yvar[i].Value = Y[i];
            model.CalcNorm();
        }

        /// <summary>
        /// Like Init, but also puts the saved increments back into dY0.
        /// </summary>
        public void InitD(ref double X, ref double[] Y, ref double[] dY) {
            model.Sys.Tsim.Value = X;
            for (int i = 0; i < Nvar; i++) {
                Yvar[i].Value = Y[i];
                dY0[i] = dY[i];
            }
            model.CalcNorm();
        }

        public void Copy(ref double X, ref double[] Y) {
            X = model.Sys.Tsim.Value;
            for (int i = 0; i < Nvar; i++) Y[i] = Yvar[i].Value;
        }

        public void CopyD(ref double X, ref double[] Y, ref double[] dY) {
            X = model.Sys.Tsim.Value;
            for (int i = 0; i < Nvar; i++) {
                Y[i] = Yvar[i].Value;
                dY[i] = dY0[i];
            }
        }

        public void ResetD(ref double[] dY) {
            for (int i = 0; i < Nvar; i++) dY[i] = 0;
        }

        /// <summary>
        /// Target is the requested time discretized, cut back to the pending event if that is at or
        /// before it, then to the pending observation if that is strictly earlier. When an event
        /// and an observation fall at the same time, the event wins.
        /// </summary>
        public SimStop CalcStep(ref double X) {
            var retVal = SimStop.Not;
            var Xstop = TimeUtils.DiscreteTime(X);
            if (model.EventIndex < model.Events.Count) {
                var ev = model.Events[model.EventIndex];
                if (Xstop >= ev.Time) {
                    Xstop = ev.Time;
                    if ((ev.Type == EventType.BolusEvent) || (ev.Type == EventType.InfusionEvent)) retVal = SimStop.On;
                    else retVal = SimStop.Off;
                }
            }
            if (model.ObservationIndex < model.Observations.Count) {
                var obs = model.Observations[model.ObservationIndex];
                if (Xstop > obs.Time) {
                    Xstop = obs.Time;
                    if (obs.Variable.FullName == "Sys.Tsim") retVal = SimStop.Pro;
                    else retVal = SimStop.Obs;
                }
            }
            // Abort when every DetectSS variable has pSS at least settings.pSS; with no such
            // variables the test passes at once. Tend is cut back to the current time.
            if (settings.Preset.AbortOnSS) {
                var ss = true;
                for (int i = 0; i < Nvar; i++)
                    if (Yvar[i].DetectSS && Yvar[i].pSS < settings.pSS) {
                        ss = false;
                        break;
                    }
                if (ss) {
                    model.Sys.Tend.Value = model.Sys.Tsim.Value;
                    return SimStop.Abort;
                }
            }
            // X is rewritten only when a stop was found; otherwise the caller's target is left as
            // given.
            if (retVal != SimStop.Not) X = TimeUtils.FloatTime(Xstop);
            return retVal;
        }
    }

    /// <summary>
    /// dXnum counts accepted steps, dXdec rejected adaptive steps, and CPUtime holds milliseconds.
    /// </summary>
    public sealed class Stats {
        public double dXmin;
        public double dXmax;
        public long dXnum;
        public long dXdec;
        public long CPUtime;

        public void Initialize(SimSet settings) {
            dXnum = 0;
            dXdec = 0;
            dXmin = 0;
            dXmax = 0;
            // For integrating methods, min and max start at the opposite extremes so the first
            // step sets both; NONInt leaves them at 0.
            if (settings.IntMethod != IntMethod.NONInt) {
                dXmin = double.MaxValue;
                dXmax = double.MinValue;
            }
        }
    }
}
