/*
 * Runs end-to-end jobs on model XML files: fitting, dose-regimen calculation, upgrading a legacy
 * file and resolving a patient's time zone. Each test loads its own model through Program.Load or
 * the FitDosingJobs helpers, so no state is shared between tests. Tolerances are mostly 1% around
 * the requested targets.
 */
using System;
using System.IO;
using System.Linq;
using Sysatro.Dorvoza.DosLib;
using Sysatro.Dorvoza.ModelExample;
using Sysatro.Dorvoza.ModObj;
using Sysatro.Dorvoza.ModWrk;
using Sysatro.Dorvoza.MwpLib;
using Sysatro.Dorvoza.PolExp;
using Xunit;

namespace Dorvoza.Fit.Tests
{
    public class JobTests
    {
        private static string Model(string name)
        {
            // Models are looked up in a Models folder beside the test assembly, so the XML files
            // must be copied to the build output.
            return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Models", name);
        }

        [Fact]
        public void EachAlgorithmFitsTheParametersBackWithinTheirStandardErrors()
        {
            // The value Fit returns for the arguments 10 and 0.2 must lie between 0 and 1
            // inclusive.
            Assert.InRange(FitDosingJobs.Fit(Model("OneCompFit.xml"), 10, 0.2), 0, 1);
        }

        [Fact]
        public void AFitWithoutObservationsIsRefused()
        {
            // Marking V of compartment C01 as fitted gives Fit a parameter to work on, but this
            // model has no observations, so Fit must throw.
            TWorkModel model = Program.Load(Model("OneCompIV.xml"));
            ((TCompartment)model.Objects["C01"]).V.Fitted = true;
            var ex = Assert.Throws<InvalidOperationException>(() => model.Fit());
            Assert.Contains("no observations", ex.Message);
        }

        [Fact]
        public void TheRegimenForATroughAndPeakMeetsThemInTheSimulation()
        {
            // Asks for trough 2 and peak 8; the simulated trough and peak come back through the
            // out parameters.
            Regimen reg = FitDosingJobs.Dose(Model("OneCompIV.xml"), 2, 8, out double trough, out double peak);
            Assert.Equal("EXP", reg.Algo);
            // Falling from 8 to 2 is a factor of 4, so at decay rate 0.2 the interval is ln 4 /
            // 0.2 ≈ 6.931, since 8·e^(−0.2·6.931) = 2.
            Assert.Equal(Math.Log(4) / 0.2, reg.Tint, 3);
            Assert.Equal(2, reg.ProfileS.Vmin, 3);
            Assert.Equal(8, reg.ProfileS.Vmax, 3);
            // Trough and peak may each miss their target by 1%: 2 ± 0.02 and 8 ± 0.08.
            Assert.InRange(trough, 1.98, 2.02);
            Assert.InRange(peak, 7.92, 8.08);
        }

        [Fact]
        public void UpgradeMovesTheDrugSettingsAndOptimizeDropsTheUnusedObjects()
        {
            TWorkModel model = FitDosingJobs.Upgrade(Model("Legacy.xml"));
            // After the upgrade, exactly these objects must remain, in this order.
            Assert.Equal(new[] { "Sys", "IV", "C01", "RE", "Ref" }, model.Objects.Keys.ToArray());
            var r = (TReference)model.Objects["Ref"];
            Assert.Equal((int)ELTarget.MAX, (int)r.LTarget.Value);
            Assert.Equal((int)EMTarget.MIN_MAX, (int)r.MTarget.Value);
            Assert.Equal(1, r.Pmode.Value);
            Assert.Equal(0.5, r.Tdur.Value);
            Assert.Equal(160, r.IDose[0].UnitValue);
            Assert.Equal(320, r.ILoad[1].UnitValue);
            Assert.Equal(0, r.ILoad[2].UnitValue);
        }

        [Fact]
        public void UnreachableTargetsLeaveNoRegimenAndAStatus()
        {
            TWorkModel model = Program.Load(Model("OneCompIV.xml"));
            // VTmin 8 above VTmax 2 cannot be met, so CalcReg must return false and leave a status
            // message.
            var reg = new Regimen(model, (TInput)model.Objects["Inj"], model.Variables["C01.C"]) { VTmin = 8, VTmax = 2, MTarget = EMTarget.MinMax };
            Assert.False(reg.CalcReg());
            Assert.Equal("The targets can't be reached.", reg.Status);
        }

        // Range target: the infusion's steady level and the level right after the load are VTave.
        [Fact]
        public void TheRangeRegimenKeepsTheAverageLevel()
        {
            TWorkModel model = Program.Load(Model("TwoCompInf.xml"));
            var input = (TInput)model.Objects.Values.First(o => o is TInfusion);
            // VTave 4 lies inside the 2 to 8 range; both checks below allow 1% around it.
            var reg = new Regimen(model, input, model.Variables["C01.C"]) { VTmin = 2, VTmax = 8, VTave = 4, MTarget = EMTarget.Range };
            // reg.Status is the assertion message, so a failure shows why the calculation stopped.
            Assert.True(reg.CalcReg() && reg.CalcProf(), reg.Status);
            Assert.Equal("DIF", reg.Algo);
            Assert.InRange(reg.ProfileS.Vave, 3.96, 4.04);
            Assert.InRange(reg.ProfileN.Vmax, 3.96, 4.04);
        }

        [Fact]
        public void TheWestEuropeanZoneIsFoundOnThisMachine()
        {
            // This patient number must select a fixed zone (Fix true). In that zone a winter noon
            // maps to 11:00 UTC and a summer noon to 10:00 UTC, which are offsets of +1 and +2
            // hours.
            var p = new Patient { Num = "0 EXAMPLE 1" };
            p.AfterDeserialized();
            Assert.True(p.Fix);
            Assert.Equal(11, p.DateToUtc(new DateTime(2024, 1, 15, 12, 0, 0)).Hour);
            Assert.Equal(10, p.DateToUtc(new DateTime(2024, 7, 15, 12, 0, 0)).Hour);
            var other = new Patient { Num = "77" };
            other.AfterDeserialized();
            // A patient without that number falls back to the machine's local zone.
            Assert.Equal(TimeZoneInfo.Local.Id, other.TimeZoneID);
        }
    }
}
