using System;
using Sysatro.Dorvoza.ModLib;
using Sysatro.Dorvoza.ModWrk;
using Sysatro.Dorvoza.ModObj;
using Sysatro.Dorvoza.ModSim;
using Sysatro.Dorvoza.MatLib;
using Sysatro.Dorvoza.PolExp;

namespace Sysatro.Dorvoza.DosLib
{
    /// <summary>
    /// Dosing Regimens for maintaining the average level above the therapeutic window with minimum fluctuation (pSS =base)
    /// </summary>
    public class RegAveMin : Regimen
    {
        /// <summary>
        /// Initializes a new instance of the RegAveMin class, given the simulation model, the input time-course, and the dependent variable to track. 
        /// </summary>
        /// <param name="model"> The simulation model. </param>
        /// <param name="input"> The input time-course. </param>
        /// <param name="myvar"> The dependent variable to track. </param>
        public RegAveMin(TWorkModel model, TInput input, TVariable myvar) : base(model, input, myvar)
            {
            Init();
            }

        /// <summary>
        /// Initializes a new instance of the RegAveMin class, given an existing Regimen object. 
        /// </summary>
        /// <param name="reg"> Existing Regimen object. </param>
        public RegAveMin(Regimen reg) : base(reg)
            {
            Init();
            }  
    
        private void Init()
            {
            MTarget = EMTarget.Ave;
            STarget = EMTarget.Ave;
            Model.Simulator.Settings.Preset.DetectLevel = LevelDetect.After;
            Model.Sys.LevelVariable = MyVar;
            MyVar.Level = VTmin;
            }

        /// <summary>
        /// Calculates the regimen satisfying all the input criteria. 
        /// </summary>
        /// <returns>  false if there is no feasible solution regardless of the dose,interval time; true otherwise</returns>
        public override bool CalcReg()
            {
            InitRegimen(false);
            CalcTmax();
            // The lag run is skipped when no peak was found, leaving Tlag unchanged.
            if (Tmax > 0)
                CalcTlag();     // can NOT be replaced by Tmax, because Tmax could show some flat
            CalcDoseTint();
            StoreIrregular();
            CalcLoad();
            CalcNdos();
            // A positive Verr means the average peaked above target, so the load and Vave are
            // refitted and the dose count recomputed.
            if (Verr > 0) {
                ReCalcLoadVave();
                CalcNdos();
            }
            ExitRegimen();
            return ProfileN.Vmax < VTmax;		// Use ProfileN.Vmax instead of Vmax not to confuse the Vmax for each piece of normal simulation
            }

        private double CalcTmax()
            {
            PrepareModel(new SimOutput(TmaxSimOutput));
            Input.AddEvent(false, Dose, 0, Tdur, 0, 1);
            RunSim(TintMax, false);
            // The interval is widened to twice the peak time so the peak falls inside the first
            // interval.
            if (Tmax > Tint)
                Tint = 2 * Tmax;
            return Tmax;
            }

        private double CalcTlag()
            {
            PrepareModel(new SimOutput(TlagSimOutput));
            Input.AddEvent(false, Dose, 0, Tdur, Tint, 2);
            RunSim(2 * Tint, false);    // Absolutely necessary to clear previous Vmin & Vmax
            return Tlag;
            }

        private void CalcDoseTint()
            {
            var oocount = 0;          // count for Out of Criterion
            var opldif = 0d;          // the step of the previous Tint
            var opvdif = 0d;          // the pre. out of criterion 
            PrepareModel(new SimOutput(DoseSimOutput));

            // Each pass fits dose then interval for one new dosing period, starting from the state
            // stored at Tnul, and stops once both barely change between periods or the interval
            // step keeps changing sign.
            for (Ndos = 1; Ndos <= Nmax; Ndos++) {
                Model.StoreState();
                Tnul = Model.Sys.Tsim.Value;
                pevt = cevt;
                cevt = Input.AddEvent(false, Dose, Tnul, Tdur, Tint, 2);
                CalcDose();
                CalcTint();
                cevt.Nevt = 1;
                var toExit = false;

                if (pevt != null) {
                    opvdif = opldif;
                    opldif = cevt.Tint - pevt.Tint;
                    // Both differences are relative to the current event, so a zero Eval or Tint
                    // makes them infinite or NaN and the convergence test then fails.
                    var vdif = Math.Abs((pevt.Eval - cevt.Eval) / cevt.Eval);
                    var ldif = Math.Abs((pevt.Tint - cevt.Tint) / cevt.Tint);
                    if (vdif < Eps && ldif < Eps)
                        toExit = true;
                    // A sign change between consecutive interval steps means the search is
                    // oscillating; Omax such flips in a row end the loop, and any non-flip resets
                    // the count.
                    if (opldif * opvdif < 0)
                        oocount++;
                    else
                        oocount = 0;
                    if (oocount >= Omax)
                        toExit = true;
                    }

                if (toExit)
                    break;

                RunSim(Tnul + Tint, true);
                }
            Rate = Dose / Tint;
            // Ndos ends at Nmax + 1 when the loop runs out without a break, so it is clamped back
            // to Nmax.
            Ndos = Math.Min(Ndos, Nmax);
            }

        private double CalcDose()
            {
            var tdose = 0d;
            var tvave = 0d;
            var x = 0d;                  // new dosage value
            var pdose = 0d;              // previous value for dose
            var pvave = 0d;              // previous value for Vave

            // Secant search on dose for the average level: the first pass has no previous point
            // and scales the dose by VTave / Vave, e.g. dose 100 giving Vave 8 against target 10
            // becomes 125.
            for (var i = 0; i < ITmax; i++)
                {
                cevt.Eval = Dose;
                RunSim(Tnul + 2 * Tint, true);
                // On the first pass tvave is zero, so its relative gap is exactly 1 and any run
                // with Vave closer than that is taken as best.
                if (Math.Abs(VTave - Vave) / VTave < Math.Abs(VTave - tvave) / VTave)      // found a better one
                    {
                    tdose = Dose;
                    tvave = Vave;
                    }

                x = 0d;
                if (pdose != 0d)
                    x = LinEqu.CalcParms(pdose, pvave, Dose, Vave).X(VTave);
                // A secant root at or below zero is not a usable dose, so proportional scaling is
                // used instead.
                if (x <= 0d)
                    x = Dose * VTave / Vave;
                if (double.IsInfinity(x))
                    x = Dose;

                pdose = Dose;
                pvave = Vave;
                Dose = x;

                if (Math.Abs(VTave - Vave) / VTave < Eps || Math.Abs(cevt.Eval - Dose) / Dose < Eps)
                    break;
                }

            // The last iterate may not be the closest; the best dose seen is restored and
            // re-simulated so Vave, Vmin and Vmax match it.
            if (Dose != tdose)      // turn back to the optimal one
                {
                Dose = tdose;
                cevt.Eval = Dose;
                RunSim(Tnul + 2 * Tint, true);
                }
            return Dose;
            }

        private double CalcTint()
            {
            // Normal level detection lets RunSim return true when the trough level is reached
            // inside the run, which ends the search with the time measured from the event start.
            Model.Simulator.Settings.Preset.DetectLevel = LevelDetect.Normal;
            var toVal = Tint;
            var tvVal = Vmin;
            var ptlag = Tint;
            var pvmin = Vmin;

            // The search starts 10 percent above the current interval so the first secant step has
            // two distinct points.
            Tint = 1.1 * ptlag;
            for (var i = 0; i < ITmax; i++)
                {
                cevt.Tint = Tint;
				if (RunSim(Tnul + 2 * Tint, true))      // calculate Avarage profile
                    {
                    toVal = Model.Sys.Tsim.Value - cevt.Tnul;       // different from Input.Events[1].Teval, because eventcf store 2x number...
                    break;
                    }
                if (Math.Abs(VTmin - Vmin) / VTmin < Math.Abs(VTmin - tvVal) / VTmin)   // found a better one
                    {
                    toVal = Tint;
                    tvVal = Vmin;
                    }

                // Trough decays roughly exponentially with the interval, so the secant is fitted
                // on log(Vmin) first; a linear fit is the fallback, then proportional scaling.
                double x = LinEqu.CalcParms(ptlag, Math.Log(pvmin), Tint, Math.Log(Vmin)).X(Math.Log(VTmin));
                if (x <= 0)
                    {
                    x = LinEqu.CalcParms(ptlag, pvmin, Tint, Vmin).X(VTmin);            // d(Vmin)/d(Tint) should be negative
                    if (x <= 0)                     // if there's no intersection in the four quadrant
                        x = Tint * Vmin / VTmin;
                    }
                if (double.IsInfinity(x))
                    x = Tint;
                // For infusions the interval is kept just above the infusion duration, e.g. Tdur 2
                // gives at least 2.02.
                if (Input is TInfusion && x < Tdur)
                    x = 1.01 * Tdur;
                ptlag = Tint;
                pvmin = Vmin;
                Tint = x;
                // cevt.Tint still holds the interval just simulated while Tint holds the new one,
                // so this compares the step size.
                if (Math.Abs(VTmin - Vmin) / VTmin < Eps || Math.Abs(cevt.Tint - Tint) / Tint < Eps)   // cevt.Tint can't be replaced by Tint
                    break;
                }

            Tint = toVal;
            cevt.Tint = Tint;
            // Level detection is put back to After, which the rest of the regimen expects.
            Model.Simulator.Settings.Preset.DetectLevel = LevelDetect.After;
            return Tint;
            }

        private double CalcLoad()
            {
            // The first event of the previous setup supplies the starting guess for the loading
            // dose.
            Load = Input.Events[0].Eval;

            PrepareModel(new SimOutput(DoseSimOutput));
            // Only the loading event and one maintenance dose are simulated, so the fit covers the
            // first two intervals.
            cevt = Input.AddEvent(false, Load, 0, Tdur, Tint, 1);
            Input.AddEvent(false, Dose, Tint, Tdur, Tint, 1);
            var dlmax = CalcDLmax(Load);
            var dlmin = CalcDLmin(Load);

            switch (LTarget)
            {
                case ELTarget.Max:
                    Load = dlmax;
                    break;
                case ELTarget.Min:
                    Load = dlmin;
                    break;
                case ELTarget.Eval:
                    Load = Dose;
                    break;
                default:
                    // With no explicit target, the smaller of the two loads is used so that
                    // neither the average nor the trough criterion overshoots.
                    Load = Math.Min(dlmin, dlmax);
                    break;
            }
            return Load;
        }


        private double CalcDLmax(double load)
        {
            var x = 0d;
            var tld = 0d;            // temporal best load
            var ld = load;
            var vtVal = 0d;          // temporal best value of Vave
            var ptmax = 0d;               // previous value for Avg.
            var pvmax = 0d;               // previous value for Dosage
            double pdif;
            double vdif;
            double tVmax;
            for (var i = 0; i < ITmax; i++)
            {
                cevt.Eval = ld;
                // This run starts at time zero, so only the loading dose and the first maintenance
                // dose contribute.
                RunSim(2 * Tint, false);   // Calculate Minimum profile
                vdif = Math.Abs(VTave - Vave) / VTave;
                tVmax = Math.Abs(VTave - vtVal) / VTave;
                if (vdif < tVmax)      // found a better one
                {
                    tld = ld;
                    vtVal = Vave;
                }
                x = 0d;
                // pvmax holds the previous load and ptmax the previous Vave, despite the names;
                // zero means no previous point yet.
                if (pvmax != 0d)
                {
                    x = LinEqu.CalcParms(pvmax, ptmax, ld, Vave).X(VTave);
                }
                if (x <= 0d)
                    x = ld * VTave / Vave;
                pvmax = ld;
                ptmax = Vave;
                ld = x;
                // Relative change between the load just simulated and the next guess; a zero next
                // guess would make this infinite.
                pdif = Math.Abs(cevt.Eval - ld) / ld;
                if (vdif < Eps || pdif < Eps)
                    break;
            }
            ld = tld;
            return ld;
        }


        private double CalcDLmin(double load)
        {
            double x = 0;
            var tld = 0d;            // temporal best load
            var ld = load;
            var vtVal = 0d;          // temporal best value of Vmin
            var pvmin = 0d;               // previous value for Dosage
            var pvval = 0d;               // previous value for Vmin
            double pdif;                  // eval difference with the previous step
            double vdif;                  // relative Vmin difference from the target
            for (var i = 0; i < ITmax; i++)
            {
                cevt.Eval = ld;
                RunSim(2 * Tint, false);   // Calculate Minimum profile
                vdif = Math.Abs(VTmin - Vmin) / VTmin;
                var tVmin = Math.Abs(VTmin - vtVal) / VTmin;
                if (vdif < tVmin)      // found a better one
                {
                    tld = ld;
                    vtVal = Vmin;
                }
                x = 0;
                if (pvmin != 0)
                    x = LinEqu.CalcParms(pvmin, pvval, ld, Vmin).X(VTmin);
                if (x <= 0)
                    x = ld * VTmin / Vmin;
                pvmin = ld;
                pvval = Vmin;
                ld = x;
                pdif = Math.Abs(cevt.Eval - ld) / ld;
                if (vdif < Eps || pdif < Eps)
                    break;
            }
            ld = tld;
            return ld;
        }


        /// <summary>
        /// Extracts and cumulates patient safety information (pPK, pSS).
        /// </summary>
        /// <returns>  The minimum number of doses for satisfying the criteria. -1 will be returned if the model is unresolved</returns>
        public override int CalcNdos()
            {
            PrepareModel(new SimOutput(NdosSimOutput));
            Input.AddEvent(false, Load, 0, Tdur, Tint, 1);
            Input.AddEvent(false, Dose, Tint, Tdur, Tint, Nmax - 1);
            RunSim(Nmax * Tint, false);
            Ndos = Idos;
            // Verr is set only when the peak running average misses VTave by more than Eps, which
            // triggers a load and dose recomputation in CalcReg.
            if (LTarget == ELTarget.Ave && Math.Abs(VTave - Vtop) / VTave > Eps)
			Verr = Vtop - VTave;	// It takes account of (1) Idos > Nmax (2) SOV violated
            ProfileN.Vmin = Vmin;
            ProfileN.Vmax = Vmax;
            ProfileN.Vave = Vave;		// Not just the ones between the begining and the stop, but all over the place
            // Percentage of the target trough reached at the last step, e.g. Vmin 9 against VTmin
            // 10 gives 90.
            ProfileN.pSS = Vmin / VTmin * 100	;   // % of steady state
            ProfileS.Vmin = VTmin;
            ProfileS.Vmax = 0;
            ProfileS.Vave = VTave;
            ProfileS.pSS = 100;
            return Ndos;
            }


        private void DoseSimOutput(long index, OutType outtype, ref bool abort)
            {
            // IsAlive runs once per simulation, on the first output.
            if (index == 0)
                IsAlive();
            if (index == 0)
                Vmin = Vmax = Idos = 0;            // just in case a unique way to be controlled...
            if (MyVar.Value > Vmax)
                Vmax = MyVar.Value;

            // Vmin is overwritten on every output, so it ends as the last value seen rather than a
            // true minimum.
            Vmin = MyVar.Value;

            switch (outtype)
                {
                case OutType.Step:
                    Vave = MyAve.Value;
                    // With no lag, one dose is enough to read the average profile, so the run
                    // stops after the first step.
                    if (Idos == 1 && Tlag == 0)
                        abort = true;       // to get avrg.prof
                    break;
                case OutType.Event:
                    Idos++;
                    break;
                case OutType.Finish:
                    // The second event marks the end of the trough simulation.
                    if (Idos == 2)      // See simulation of Trough
                        abort = true;
                    break;
                case OutType.Level:
                    if (Tlag == 0)
                        {
                        abort = true;       // to get first Tmax
                        level = true;           // to indicate the simulation was in level
                        }
                    break;
                }
            }


        // This procedure is necessary to figure out how much time will be taken to get the steady state in the dosage calculation process
        private void TmaxSimOutput(long index, OutType outtype, ref bool abort)
            {
            if (index == 0)
                IsAlive();
            if (index == 0)
                Tmax = 0;

            switch (outtype)
            {
                case OutType.Event:
                    // A positive level at the dose event means the variable already responds, so
                    // the peak search stops early.
                    if (MyVar.Value > 0)		// Event should be occured beforehand... and other properties can't be set at the moment...
                    {
                        abort = true;
                    }
                    break;
                case OutType.Max:
                // A flat top counts as the peak time, which is why Tmax alone cannot stand in for
                // Tlag.
                case OutType.Flat:
                    Tmax = Model.Sys.Tsim.Value;
                    abort = true;
                    break;
            }
        }


                // This procedure is necessary to figure out how much time will be taken to get the steady state in the dosage calculation process
        private void TlagSimOutput(long index, OutType outtype, ref bool abort)
            {
            if (index == 0)
                IsAlive();
            if (index == 0)
                {
                Idos = 0;
                Tlag = 0;
                }
            switch (outtype)
                {
                case OutType.Event:
                    Idos++;
                    break;
                case OutType.Finish:
                    // With only one dose given there is no second interval to measure a lag from.
                    if (Idos == 1)
                        {
                        Tlag = 0;
                        abort = true;
                        return;
                        }
                    // Lag is the time past the second dose start, Tint, when the run finishes.
                    Tlag = Model.Sys.Tsim.Value - Tint;
                    abort = true;
                    break;
                }
            }



        // Extracts the number of doses for the input profile by simulating 'Max_N' dosing points
        private void NdosSimOutput(long index, OutType outtype, ref bool abort)
            {
            if (index == 0)
                IsAlive();
            if (index == 0)
                Vmin = Vmax = Vtop = Vave = Idos = 0;   // 'wanted' steady state range
            if (MyVar.Value > Vmax)
                Vmax = MyVar.Value;
            switch (outtype)
                {
                case OutType.Step:
                    Vmin = MyVar.Value;
                    Vave = MyAve.Value;
                    if (Vave > Vtop)
                        Vtop = Vave;
                    // Stops once the trough lies within (100 - pSS) percent of VTmin, e.g. pSS 90
                    // needs Vmin within 10 percent; pSS of 100 makes the bound zero and it never
                    // stops here.
                    if (Idos > 1 && Tlag == 0 && Math.Abs(Vmin - VTmin) / VTmin < (100 - pSS) / 100)     // pSS have to be non zero
                        abort = true;
                    // Vmax is reset every step so that it reflects only the current step; the
                    // step that ends the run keeps its peak for ProfileN.Vmax.
                    if (!abort)
                        Vmax = 0;
                    break;
                case OutType.Event:
                    Idos++;
                    break;
                case OutType.Finish:
                    Vmin = MyVar.Value;
                    // At finish the check needs more than two doses, as the first includes the
                    // loading dose.
                    if (Idos > 2 && Math.Abs(Vmin - VTmin) / VTmin < (100 - pSS) / 100)     // pSS have to be non zero
                        abort = true;
                    break;
                }
            }
        }
    }
