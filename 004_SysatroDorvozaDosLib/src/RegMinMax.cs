/*
 * Searches for a regimen whose observed variable peaks at VTmax and troughs at VTmin, tuning dose
 * and interval by repeated simulation. CalcReg fixes the order: time the peak after one dose,
 * measure a lag, step through doses solving dose on the peak and interval on the trough, size a
 * loading dose, then count doses to near steady state. Each step installs its own output callback
 * through PrepareModel, and the callbacks report back through shared fields such as Vmin, Vmax,
 * Idos, Tmax and Tlag.
 */
namespace Sysatro.Dorvoza.DosLib
{
    using System;
    using Sysatro.Dorvoza.ModLib;
    using Sysatro.Dorvoza.ModWrk;
    using Sysatro.Dorvoza.ModObj;
    using Sysatro.Dorvoza.PolExp;
    using Sysatro.Dorvoza.ModSim;

    public class RegMinMax :
        Regimen
    {
        public RegMinMax(TWorkModel model, TInput input, TVariable myvar)
            : base(model, input, myvar)
        {
            Init();
        }
        public RegMinMax(Regimen reg)
            : base(reg)
        {
            Init();
        }
        protected
        void
        Init()
        {
            MTarget = EMTarget.MinMax;
            STarget = EMTarget.MinMax;

            Model.Simulator.Settings.Preset.DetectLevel = LevelDetect.Active;
            Model.Sys.LevelVariable = MyVar;
            // The level is set at VTmin so that crossing it produces output while CalcTint has
            // level detection on.
            MyVar.Level = VTmin; // Flags output
        }
        public
        override
        bool
        CalcReg()
        {

            InitRegimen(false);

            // Frequency at peak location
            // Finds Tmax (Double period if first search fails)

            CalcTmax();

            // A clock stopped at TintMax means the run reached its end without reporting a
            // maximum.
            if (Model.Sys.Tsim.Value == TintMax)
            {
                // No maximum located, use update method
                Model.Simulator.Settings.Preset.DetectPeak = PeakDetect.Update;
                CalcTmax();
                if (Model.Sys.Tsim.Value == TintMax)
                {
                    throw new Exception("Maximum detection failed!");
                }
            }

            if (Tmax > 0)
            {
                CalcTlag();
            }

            CalcDoseTint();

            StoreIrregular();

            // Initial load

            CalcLoad();

            // Initial number of doses and minimum, maximum and average values

            CalcNdos();

            // Update minimum and possibly maximum

            if (Verr > 0)
            {
                // A positive Verr, set by CalcNdos when LTarget is MAX, means the overall peak
                // overshot VTmax, so the load is redone and doses recounted.
                ReCalcLoadVmax();
                CalcNdos();
            }

            ExitRegimen();

            return true;
        }
        private
        double
        CalcTmax()
        {
            PrepareModel(new SimOutput(TmaxSimOutput));
            // A single dose at time zero with no repeat; TmaxSimOutput aborts at the first
            // maximum.
            Input.AddEvent(false, Dose, 0, Tdur, 0, 1);
            RunSim(TintMax, false);
            // A late peak widens the interval to twice the peak time, e.g. Tint 12 and Tmax 15
            // give 30, while Tmax 8 leaves 12.
            if (Tmax > Tint)
            {
                Tint = 2 * Tmax;
            }
            return Tmax;
        }
        private
        double
        CalcTlag()
        {
            PrepareModel(new SimOutput(TlagSimOutput));
            // Two doses one interval apart; TlagSimOutput aborts at the first trough and derives
            // Tlag from it.
            Input.AddEvent(false, Dose, 0, Tdur, Tint, 2);
            RunSim(2 * Tint, false);
            return Tlag;
        }
        protected
        virtual
        void
        CalcDoseTint()
        {

            // Nopt counts consecutive sign flips in the step-to-step interval change, catching an
            // interval that oscillates instead of settling.
            int Nopt = 0;
            double TintOld = 0;
            double TintOpt = 0;

            PrepareModel(new SimOutput(DoseSimOutput));

            for (Ndos = 1; Ndos <= Nmax; Ndos++)
            {

                //    Set time variables and state

                Model.StoreState(true);
                // Every trial simulation in CalcDose and CalcTint reruns from Tnul to Tnul + 2 *
                // Tint.
                Tnul = Model.Sys.Tsim.Value;

                pevt = cevt;
                cevt = Input.AddEvent(false, Dose, Tnul, Tdur, Tint, 2);

                //    Calculate interval and dose

                CalcDose();
                CalcTint();

                // Once tuned, the event keeps one dose so the advance below applies only it; the
                // next step adds a fresh event.
                cevt.Nevt = 1;

                //    Test stop criteria

                bool retr = false;

                if (pevt != null)
                {

                    // TintOpt holds this step's interval change and TintOld the previous one;
                    // opposite signs, e.g. +0.5 then -0.3, give a negative product. The first
                    // comparison has TintOld 0, which resets Nopt.
                    TintOld = TintOpt;
                    TintOpt = cevt.Tint - pevt.Tint;

                    double Eval = Math.Abs((pevt.Eval - cevt.Eval) / cevt.Eval);
                    double Tval = Math.Abs((pevt.Tint - cevt.Tint) / cevt.Tint);

                    if (Eval < Eps && Tval < Eps)
                    {
                        retr = true;
                    }
                    if (TintOpt * TintOld < 0)
                    {
                        Nopt++;
                    }
                    else
                    {
                        Nopt = 0;
                    }
                    if (Nopt >= Omax)
                    {
                        retr = true;
                    }
                }

                if (retr)
                {
                    break;
                }

                RunSim(Tnul + Tint, true);
            }

            Rate = Dose / Tint;

            Ndos = Math.Min(Ndos, Nmax);
        }
        protected
        virtual
        double
        CalcDose()
        {

            double DosOpt = 0;
            double VarOpt = 0;
            double DosOld = 0;
            double VarOld = 0;
            double DosNew = 0;

            for (int Itry = 0; Itry < ITmax; Itry++)
            {

                // Each trial writes the dose into the event and reruns two intervals from Tnul;
                // DoseSimOutput leaves the peak in Vmax.
                cevt.Eval = Dose;
                RunSim(Tnul + 2 * Tint, true);

                if (Itry == 0 || Math.Abs(VTmax - Vmax) / VTmax < Math.Abs(VTmax - VarOpt) / VTmax)
                {
                    DosOpt = Dose;
                    VarOpt = Vmax;
                }

                DosNew = 0;

                // With a previous (dose, peak) pair, the line through both points is solved for
                // the dose giving VTmax; the first try has VarOld 0 and skips this.
                if (VarOld != 0)
                {
                    DosNew = LinEqu.CalcParms(DosOld, VarOld, Dose, Vmax).X(VTmax);
                }

                // A missing or nonpositive result falls back to proportional scaling: Dose 100
                // with Vmax 8 toward VTmax 10 gives 125.
                if (DosNew <= 0)
                {
                    DosNew = VTmax * Dose / Vmax; ;
                }

                if (double.IsInfinity(DosNew))
                {
                    DosNew = Dose;
                }

                DosOld = Dose;
                VarOld = Vmax;

                Dose = DosNew;

                if (
                    Math.Abs(VTmax - Vmax) / VTmax < Eps ||
                    Math.Abs(cevt.Eval - Dose) / Dose < Eps
                    )
                {
                    break;
                }
            }
            // If the last trial was not the best, the best dose is rerun so Vmax, Vmin and the
            // model state match the returned dose.
            if (Dose != DosOpt)
            {
                Dose = DosOpt;
                cevt.Eval = Dose;
                RunSim(Tnul + 2 * Tint, true);
            }
            return Dose;
        }
        private
        double
        CalcTint()
        {
            //    Determines the interval value:

            Model.Simulator.Settings.Preset.DetectLevel = LevelDetect.MinAndMax;

            // T1 and V1 track the best interval and its trough, starting from the current interval
            // and the trough CalcDose left; T0 and V0 hold the previous trial for the fit.
            double T1 = Tint;
            double V1 = Vmin;
            double T0 = Tint;
            double V0 = Vmin;

            Tint = 1.1 * T0;

            for (int Itry = 0; Itry < ITmax; Itry++)
            {
                cevt.Tint = Tint;
                // A true result from RunSim ends the search, taking the time elapsed since the
                // event start as the interval.
                if (RunSim(Tnul + 2 * Tint, true))
                {
                    T1 = Model.Sys.Tsim.Value - cevt.Tnul;
                    break;
                }
                if (Math.Abs(VTmin - Vmin) / VTmin < Math.Abs(VTmin - V1) / VTmin)
                {
                    T1 = Tint;
                    V1 = Vmin;
                }

                // The trough is fitted as log-linear in time, as for exponential decline: T0 10
                // with V0 4 and Tint 11 with Vmin 3.6 toward VTmin 3 give about 12.7.
                double TintNew = LinEqu.CalcParms(T0, Math.Log(V0), Tint, Math.Log(Vmin)).X(Math.Log(VTmin));
                if (TintNew <= 0)
                {
                    // If the log fit gives no positive interval, a plain linear fit is tried, then
                    // proportional scaling.
                    TintNew = LinEqu.CalcParms(T0, V0, Tint, Vmin).X(VTmin);
                    if (TintNew <= 0)
                    {
                        TintNew = Tint * Vmin / VTmin;
                    }
                }
                if (double.IsInfinity(TintNew))
                {
                    TintNew = Tint;
                }

                // An infusion interval must exceed the infusion duration, so it is pushed to 1%
                // past Tdur.
                if (Input is TInfusion && TintNew < Tdur)
                {
                    TintNew = 1.01 * Tdur;
                }

                T0 = Tint;
                V0 = Vmin;

                Tint = TintNew;

                if (
                    Math.Abs(VTmin - Vmin) / VTmin < Eps ||
                    Math.Abs(cevt.Tint - Tint) / Tint < Eps
                    )
                {
                    break;
                }
            }
            Tint = T1;
            cevt.Tint = Tint;

            Model.Simulator.Settings.Preset.DetectLevel = LevelDetect.Active;

            return Tint;
        }
        private
        double
        CalcLoad()
        {
            double LoadD = Input.Events[0].Eval;
            double LoadO = LoadD;

            // Calculates the initial load:

            PrepareModel(new SimOutput(DoseSimOutput));

            // A load at time zero and one maintenance dose at Tint; only the load is varied,
            // aiming the trough at VTmin.
            cevt = Input.AddEvent(false, LoadO, 0, Tdur, Tint, 1);
            Input.AddEvent(false, Dose, Tint, Tdur, Tint, 1);

            double DosOpt = 0;
            double VarOpt = 0;
            double DosOld = 0;
            double VarOld = 0;
            double DosNew = 0;

            for (int Itry = 0; Itry < ITmax; Itry++)
            {
                cevt.Eval = LoadO;
                RunSim(2 * Tint, false);

                if (Itry == 0 || Math.Abs(VTmin - Vmin) / VTmin < Math.Abs(VTmin - VarOpt) / VTmin)
                {
                    DosOpt = LoadO;
                    VarOpt = Vmin;
                }

                DosNew = 0;

                if (VarOld != 0)
                {
                    DosNew = LinEqu.CalcParms(DosOld, VarOld, LoadO, Vmin).X(VTmin);
                }

                if (DosNew <= 0)
                {
                    // Proportional fallback: load 200 with trough 2.5 toward VTmin 3 gives 240.
                    DosNew = LoadO * VTmin / Vmin; ;
                }

                DosOld = LoadO;
                VarOld = Vmin;

                LoadO = DosNew;

                if (
                    Math.Abs(VTmin - Vmin) / VTmin < Eps ||
                    Math.Abs(cevt.Eval - LoadO) / LoadO < Eps
                    )
                {
                    break;
                }
            }

            LoadO = DosOpt;

            // LTarget picks the initial dose, the optimized load or the maintenance dose;
            // otherwise the smaller of optimized and initial, e.g. 300 and 250 give 250.
            switch (LTarget)
            {
                case ELTarget.IDOSE:
                    Load = LoadD;
                    break;

                case ELTarget.STORE:
                    Load = LoadO;
                    break;

                case ELTarget.DOSE:
                    Load = Dose;
                    break;

                default:
                    Load = Math.Min(LoadO, LoadD); // Be conservative
                    break;
            }
            return Load;
        }
        public
        override
        int
        CalcNdos()
        {

            //    Calculates the number of doses after initial dose

            PrepareModel(new SimOutput(NdosSimOutput));

            // A load at zero then Nmax - 1 maintenance doses, run up to Nmax intervals;
            // NdosSimOutput aborts near steady state and leaves the dose count in Idos.
            Input.AddEvent(false, Load, 0, Tdur, Tint, 1);
            Input.AddEvent(false, Dose, Tint, Tdur, Tint, Nmax - 1);

            RunSim(Nmax * Tint, false);

            Ndos = Idos;

            // Verr is the signed gap between the overall peak and VTmax, recorded when it exceeds
            // Eps relative.
            if (LTarget == ELTarget.MAX && Math.Abs(VTmax - Vtop) / VTmax > Eps)
            {
                Verr = Vtop - VTmax;
            }

            ProfileN.Vmin = Vmin;
            ProfileN.Vmax = Vmax;
            ProfileN.Vave = Vave;

            // The trough reached as a percent of target, e.g. Vmin 2.7 against VTmin 3 gives 90;
            // ProfileS holds the targets at 100.
            ProfileN.pSS = (Vmin / VTmin) * 100;

            ProfileS.Vmin = VTmin;
            ProfileS.Vmax = VTmax;
            ProfileS.Vave = 0;

            ProfileS.pSS = 100;

            return Ndos;
        }
        protected
        void
        DoseSimOutput(
            long index, OutType outtype, ref bool abort)
        {
            if (index == 0)
            {
                IsAlive();

                Vmin = Vmax = Idos = 0;
            }
            if (MyVar.Value > Vmax)
            {
                Vmax = MyVar.Value;
            }
            // Vmax is a running peak while Vmin is overwritten at every output, so after an abort
            // it holds the value at that point.
            Vmin = MyVar.Value;

            switch (outtype)
            {
                case OutType.MinimumOrMaximum:
                    // Without a lag, the first extremum after the first dose ends the run; the
                    // trough case ends it after two dose outputs.
                    if (Idos == 1 && Tlag == 0)
                    {
                        abort = true;
                    }
                    break;
                case OutType.Dose:
                    Idos++;
                    break;
                case OutType.Trough:
                    if (Idos == 2)
                    {
                        abort = true;
                    }
                    break;
                case OutType.Notify:
                    // With no lag, a Notify output ends the run and sets level.
                    if (Tlag == 0)
                    {
                        abort = true;
                        level = true;
                    }
                    break;

                default:
                    // ignore
                    break;
            }
        }
        private
        void
        TmaxSimOutput(
            long index, OutType outtype, ref bool abort)
        {
            if (index == 0)
            {
                IsAlive();

                Tmax = 0;
            }
            switch (outtype)
            {
                case OutType.Dose:
                    // A dose output while the variable is already above zero ends the run with
                    // Tmax still 0, which skips CalcTlag.
                    if (MyVar.Value > 0)
                    {
                        abort = true;
                    }
                    break;

                case OutType.MaximumLevel:
                case OutType.Updating:
                    Tmax = Model.Sys.Tsim.Value;
                    abort = true;
                    break;
                default:
                    // ignore
                    break;
            }
        }
        private
        void
        TlagSimOutput(
            long index, OutType outtype, ref bool abort)
        {
            if (index == 0)
            {
                IsAlive();

                Idos = 0;
                Tlag = 0;
            }
            switch (outtype)
            {
                case OutType.Dose:
                    Idos++;
                    break;

                case OutType.Trough:
                    // A trough after only one dose output means no lag; otherwise Tlag is the
                    // trough's time past Tint, e.g. trough at 14 with Tint 12 gives 2.
                    if (Idos == 1)
                    {
                        Tlag = 0;
                        abort = true;
                    }
                    else
                    {
                        Tlag = Model.Sys.Tsim.Value - Tint;
                        abort = true;
                    }
                    break;
                default:
                    // ignore
                    break;
            }
        }
        protected
        virtual
        void
        NdosSimOutput(
            long index, OutType outtype, ref bool abort)
        {
            if (index == 0)
            {
                IsAlive();

                Vmin = Vmax = Vtop = Vave = Idos = 0;
            }
            if (MyVar.Value > Vmax)
            {
                Vmax = MyVar.Value;
            }
            if (MyVar.Value > Vtop)
            {
                Vtop = MyVar.Value;
            }
            switch (outtype)
            {
                case OutType.MinimumOrMaximum:
                    Vmin = MyVar.Value;
                    Vave = MyAve.Value;

                    // After more than one dose output and with no lag, a trough within (100 - pSS)
                    // percent of VTmin ends the run as steady state.
                    if (Idos > 1 && Tlag == 0)
                    {
                        if (Math.Abs(Vmin - VTmin) / VTmin < (100 - pSS) / 100)
                        {
                            abort = true;
                        }
                    }
                    if (!abort)
                    {
                        // Unless stopping, Vmax is cleared so the next cycle's peak is measured
                        // fresh.
                        Vmax = 0;
                    }
                    break;

                case OutType.Dose:
                    Idos++;
                    break;

                case OutType.Trough:
                    Vmin = MyVar.Value;

                    if (Idos > 2)
                    {
                        if (Math.Abs(Vmin - VTmin) / VTmin < (100 - pSS) / 100)
                        {
                            abort = true;
                        }
                    }
                    break;

                default:
                    break;
            }

        }
    }
}
