using System;
using System.IO;
using System.Linq;
using Sysatro.Dorvoza.DosLib;
using Sysatro.Dorvoza.ModelExample;
using Sysatro.Dorvoza.ModObj;
using Sysatro.Dorvoza.ModWrk;
using Sysatro.Dorvoza.OutMem;
using Sysatro.Dorvoza.PolExp;
using Xunit;

namespace Dorvoza.Fit.Tests
{
    // Regimens found by simulation (ForceDifferential) for trough 2, peak 8 and average 4 mg/L,
    // or a fixed interval of 12 h; the regimen is stored in the model, simulated, and its last
    // dosing interval is compared with the targets.
    public class IterativeRegimenTests
    {
        private static (double trough, double peak, double average) Simulated(string file, EMTarget target, out Regimen reg)
        {
            TWorkModel model = Program.Load(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Models", file));
            var input = (TInput)model.Objects.Values.First(o => o is TInput);
            var r = reg = new Regimen(model, input, model.Variables["C01.C"])
                { VTmin = 2, VTmax = 8, VTave = 4, FTint = 12, Tdur = input is TInfusion ? 1 : 0, MTarget = target, ForceDifferential = true };
            Assert.True(reg.CalcReg(), reg.Status);
            Assert.Equal("DIF", reg.Algo);

            reg.UpdateModel();
            int n = Math.Max(reg.Ndos, 2);
            model.Simulator.Settings.Xend = n * reg.Tint;
            model.Simulator.Settings.Xres = 100 * n;
            MemOutput output = Program.Simulate(model);
            int c = output.ObsVars.FindIndex(v => v.FullName == "C01.C");
            var t = Enumerable.Range(0, (int)output.Ndat).Where(i => (double)output.Tdata[i, 0] >= (n - 1) * r.Tint - 1e-9).ToArray();
            double[] x = t.Select(i => (double)output.Tdata[i, 0]).ToArray(), y = t.Select(i => (double)output.Ydata[i, c]).ToArray();
            double auc = Enumerable.Range(1, x.Length - 1).Sum(i => (x[i] - x[i - 1]) * (y[i] + y[i - 1]) / 2);
            return (y.Min(), y.Max(), auc / reg.Tint);
        }

        // AveMin: the dose keeps the interval's average at 4 and the interval is as long as the
        // level stays above the trough 2; before, the level search stopped the dose search at 2.
        [Fact]
        public void TheAverageAboveTheTroughRegimenKeepsBoth()
        {
            var p = Simulated("OneCompIV.xml", EMTarget.AveMin, out Regimen reg);
            Assert.InRange(p.trough, 1.98, 2.02);
            Assert.InRange(p.average, 3.96, 4.04);
            Assert.True(p.peak < 8);
        }

        // MaxInt: every 12 h, the dose brings the peak to 8; before, the run stopped where the
        // level fell below the trough target, so the doses came too early for a 12 h interval.
        [Fact]
        public void ThePeakRegimenAtAFixedIntervalReachesThePeak()
        {
            var p = Simulated("OneCompIV.xml", EMTarget.MaxInt, out Regimen reg);
            Assert.Equal(12, reg.Tint);
            Assert.InRange(p.peak, 7.96, 8.04);
        }

        // AveMax with 1 h infusions: the interval ends where the interval's average falls to 4;
        // before, the rise of the average during the first infusion was taken as that point.
        [Fact]
        public void TheAverageBelowThePeakRegimenKeepsBothWithInfusions()
        {
            var p = Simulated("TwoCompInf.xml", EMTarget.AveMax, out Regimen reg);
            Assert.InRange(p.peak, 7.84, 8.04);
            Assert.InRange(p.average, 3.92, 4.08);
        }

        // AveMin with 1 h infusions peaks above 8, so no regimen is given; before, the failure was
        // dropped and the regimen reported as found.
        [Fact]
        public void TheAverageAboveTheTroughRegimenIsRefusedWhenItsPeakPassesTheMaximum()
        {
            TWorkModel model = Program.Load(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Models", "TwoCompInf.xml"));
            var input = (TInput)model.Objects.Values.First(o => o is TInput);
            var reg = new Regimen(model, input, model.Variables["C01.C"])
                { VTmin = 2, VTmax = 8, VTave = 4, Tdur = 1, MTarget = EMTarget.AveMin, ForceDifferential = true };
            Assert.False(reg.CalcReg());
        }

        // Auto: with 1 h infusions the AveMin regimen peaks at 11.5, above 8, so the AveMax one
        // is taken; before, AveMin's peak was read after it had been cleared, as 0.
        [Fact]
        public void TheAutomaticAverageRegimenStaysBelowThePeak()
        {
            var p = Simulated("TwoCompInf.xml", EMTarget.Auto, out Regimen reg);
            Assert.InRange(p.peak, 7.84, 8.04);
            Assert.InRange(p.average, 3.92, 4.08);
        }
    }
}
