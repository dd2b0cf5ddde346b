/*
 * Computes a regimen with the interval fixed at FTint and each dose tuned so the trough of the
 * observed variable reaches VTmin. CalcDoseTint steps forward one dose event at a time and stops
 * when successive doses agree within Eps, while CalcDose runs the base's secant-then-proportional
 * search on Vmin instead of Vmax.
 */
namespace Sysatro.Dorvoza.DosLib
{
    using System;
    using Sysatro.Dorvoza.ModLib;
    using Sysatro.Dorvoza.ModWrk;
    using Sysatro.Dorvoza.ModObj;
    using Sysatro.Dorvoza.ModSim;

    public class RegMinInt :
        RegMinMax
    {
        public RegMinInt(TWorkModel model, TInput input, TVariable myvar)
            : base(model, input, myvar)
        {
            Init();
        }
        public RegMinInt(Regimen reg)
            : base(reg)
        {
            Init();
        }
        protected
        override void
        CalcDoseTint()
        {

            PrepareModel(new SimOutput(DoseSimOutput));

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

                // The event is reduced to one dose before the simulation advances one interval.
                cevt.Nevt = 1;

                //    Test stop criteria

                bool retr = false;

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

            // Clamps Ndos, which ends at Nmax + 1 when no step converged.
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

                // Vmin is whatever value DoseSimOutput saw last before the run aborted.
                cevt.Eval = Dose;
                RunSim(Tnul + 2 * Tint, true);

                // The first try is always kept as the best.
                if (Itry == 0 || Math.Abs(VTmin - Vmin) / VTmin < Math.Abs(VTmin - VarOpt) / VTmin)
                {
                    DosOpt = Dose;
                    VarOpt = Vmin;
                }

                DosNew = 0;

                if (VarOld != 0)
                {
                    DosNew = LinEqu.CalcParms(DosOld, VarOld, Dose, Vmin).X(VTmin);
                }

                if (DosNew <= 0)
                {
                    // Proportional fallback, also used on the first try: Dose 100 with a trough of
                    // 2 toward VTmin 3 gives 150.
                    DosNew = VTmin * Dose / Vmin;
                }

                if (double.IsInfinity(DosNew))
                {
                    DosNew = Dose;
                }

                DosOld = Dose;
                VarOld = Vmin;

                Dose = DosNew;

                // cevt.Eval still holds the dose just simulated, so the second test measures how
                // far the dose moved.
                if (
                    Math.Abs(VTmin - Vmin) / VTmin < Eps ||
                    Math.Abs(cevt.Eval - Dose) / Dose < Eps
                    )
                {
                    break;
                }
            }
            // Reruns the best dose so the model state matches the returned value.
            if (Dose != DosOpt)
            {
                Dose = DosOpt;
                cevt.Eval = Dose;
                RunSim(Tnul + 2 * Tint, true);
            }
            return Dose;
        }
    }
}
