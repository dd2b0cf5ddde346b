using System;
using Sysatro.Dorvoza.ModLib;
using Sysatro.Dorvoza.ModSim;
using Sysatro.Dorvoza.PolExp;

namespace Sysatro.Dorvoza.DosLib
{
    /// <summary>
    /// Range target: a loading bolus that brings the level to VTave at once, then a constant
    /// infusion of Dose over Tdur whose steady state is VTave. The model is taken as linear, so the
    /// steady level scales with the rate.
    /// </summary>
    public class RegAve : Regimen
    {
        private double vend, peak, auc, tlast, vlast;

        public RegAve(Regimen reg) : base(reg)
        {
            MTarget = STarget = EMTarget.Range;
        }

        public override bool CalcReg()
        {
            InitRegimen(true);
            if (Tdur <= 0.0)
                Tdur = Tint;

            double rate = Dose / Tdur;
            Dose = rate * VTave / SteadyLevel(rate) * Tdur;
            Rate = Dose / Tdur;

            // the level a bolus reaches first
            Run(Load, 0.0, Tdur);
            Load *= VTave / peak;

            Tint = Tdur;
            Ndos = 1;
            ExitRegimen();
            return true;
        }

        /// <summary>ProfileN: the load and one infusion over Tdur; ProfileS: the infusion's steady level.</summary>
        public override bool CalcProf(double ttop = 0.5, double tdal = 0.0)
        {
            Run(Load, Dose, Tdur);
            ProfileN.Vmax = peak;
            ProfileN.Vmin = vend;
            ProfileN.Vave = auc / Tdur;
            ProfileN.Vdal = vend;

            double css = SteadyLevel(Dose / Tdur);
            ProfileS.Vmax = ProfileS.Vmin = ProfileS.Vave = ProfileS.Vdal = css;
            ProfileS.pSS = 100.0;
            ProfileN.pSS = css > 0 ? vend / css * 100.0 : 0.0;
            return true;
        }

        /// <summary>Level that a constant rate settles at: runs twice as long each time until the end level stays within Eps.</summary>
        private double SteadyLevel(double rate)
        {
            double prev = 0.0;
            for (double tend = Tdur; tend <= TintMax * Nmax; tend *= 2)
            {
                Run(0.0, rate * tend, tend);
                if (prev > 0 && Math.Abs(vend - prev) / vend < Eps)
                    break;
                prev = vend;
            }
            return vend;
        }

        /// <summary>Bolus load at 0 and an infusion of dose over tdur; leaves the end level, peak and AUC.</summary>
        private void Run(double load, double dose, double tdur)
        {
            PrepareModel(LevelOutput);
            if (load > 0.0)
                Input.AddEvent(false, load, 0.0, 0.0, 0.0, 1);
            if (dose > 0.0)
                Input.AddEvent(false, dose, 0.0, tdur, 0.0, 1);
            RunSim(tdur);
        }

        private void LevelOutput(long index, OutType outtype, ref bool abort)
        {
            if (index == 0)
            {
                IsAlive();
                peak = auc = tlast = 0.0;
                vlast = MyVar.Value;
            }
            double t = Model.Sys.Tsim.Value;
            auc += (t - tlast) * (MyVar.Value + vlast) / 2;
            tlast = t;
            vlast = vend = MyVar.Value;
            peak = Math.Max(peak, vend);
        }
    }

    /// <summary>
    /// Average target with the window chosen automatically: the average regimen limited by the
    /// trough (RegAveMin) unless its peak then passes VTmax, in which case the one limited by the
    /// peak (RegAveMax).
    /// </summary>
    public class RegAveAuto : Regimen
    {
        public RegAveAuto(Regimen reg) : base(reg)
        {
            MTarget = STarget = EMTarget.Auto;
        }

        public override bool CalcReg()
        {
            Regimen reg = new RegAveMin(this);
            if (!reg.CalcReg())
            {
                reg = new RegAveMax(this);
                reg.CalcReg();
            }

            Load = reg.Load; Dose = reg.Dose; Tnul = reg.Tnul; Tdur = reg.Tdur; Tint = reg.Tint;
            Ndos = reg.Ndos; Rate = reg.Rate; Tlag = reg.Tlag; STarget = reg.STarget; CPUtime = reg.CPUtime;
            ProfileN = reg.ProfileN; ProfileS = reg.ProfileS;
            return true;
        }
    }
}
