/*
 * Computes a regimen with a fixed interval, FTint, and a dose tuned so the peak of the observed
 * variable reaches VTmax. CalcDoseTint adds one dose event at a time, solves its dose with
 * CalcDose, then advances the simulation one interval, stopping when successive doses agree within
 * Eps. NdosSimOutput judges steady state on the cycle peak instead of the inherited trough test,
 * so CalcNdos counts doses toward VTmax.
 */
namespace Sysatro.Dorvoza.DosLib
{
    using System;
    using Sysatro.Dorvoza.ModLib;
    using Sysatro.Dorvoza.ModWrk;
    using Sysatro.Dorvoza.ModObj;
    using Sysatro.Dorvoza.ModSim;

    public class RegMaxInt :
        RegMinMax
    {
        public RegMaxInt(TWorkModel model, TInput input, TVariable myvar)
            : base(model, input, myvar)
        {
            Init();
        }
        public RegMaxInt(Regimen reg)
            : base(reg)
        {
            Init();
        }
        protected
        override void
        CalcDoseTint()
        {

            PrepareModel(new SimOutput(DoseSimOutput));

            // The interval stays at FTint; unlike the base, no interval search follows.
            this.Tint = FTint;

            for (Ndos = 1; Ndos <= Nmax; Ndos++)
            {

                //    Set time variables and state

                Model.StoreState(true);
                Tnul = Model.Sys.Tsim.Value;

                pevt = cevt;
                cevt = Input.AddEvent(false, Dose, Tnul, Tdur, Tint, 2);

                //    Calculate interval and dose

                CalcDose();

                // After tuning, the event is cut to one dose so the one-interval advance below
                // applies only it.
                cevt.Nevt = 1;

                //    Test stop criteria

                bool retr = false;

                // Stops when the dose moved less than Eps relative to the last step, e.g. 100 then
                // 100.4 gives about 0.004.
                if (pevt != null && Math.Abs((pevt.Eval - cevt.Eval) / cevt.Eval) < Eps)
                {
                    retr = true;
                }

                if (retr)
                {
                    break;
                }

                RunSim(Tnul + Tint, true);
            }

            Rate = Dose / Tint;

            // Ndos ends at Nmax + 1 when no step broke out, hence the clamp.
            Ndos = Math.Min(Ndos, Nmax);
        }
        protected
        override double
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

                // The first try always becomes the best so far.
                if (Itry == 0 || Math.Abs(VTmax - Vmax) / VTmax < Math.Abs(VTmax - VarOpt) / VTmax)
                {
                    DosOpt = Dose;
                    VarOpt = Vmax;
                }

                DosNew = 0;

                if (VarOld != 0)
                {
                    DosNew = LinEqu.CalcParms(DosOld, VarOld, Dose, Vmax).X(VTmax);
                }

                if (DosNew <= 0)
                {
                    // Proportional fallback, also used on the first try: Dose 100 with Vmax 8
                    // toward VTmax 10 gives 125.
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
            // Reruns the best dose so the model state and Vmax match the returned value.
            if (Dose != DosOpt)
            {
                Dose = DosOpt;
                cevt.Eval = Dose;
                RunSim(Tnul + 2 * Tint, true);
            }
            return Dose;
        }
        protected override
        void NdosSimOutput(
            long index, OutType outtype, ref bool abort)
        {
            if (index == 0)
            {
                IsAlive();

                // Vtop keeps the highest value of the whole run, while Vmax is cleared after each
                // extremum to hold one cycle's peak.
                Vmin = Vmax = Vtop  = Vave = Idos = 0;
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

                    if (Idos > 1)
                    {
                        // After more than one dose output, a cycle peak within (100 - pSS) percent
                        // of VTmax counts as steady state and ends the run.
                        if (Math.Abs(Vmax - VTmax) / VTmax < (100 - pSS) / 100)
                        {
                            abort = true;
                        }
                    }
                    if (!abort)
                    {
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
                        if (Math.Abs(Vmax - VTmax) / VTmax < (100 - pSS) / 100)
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
