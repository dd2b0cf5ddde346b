/*
 * Builds small models in code from an input, a compartment and an elimination, runs the simulator,
 * and compares the results with closed-form or hand-worked numbers. Model wires the three objects
 * with V = 10 and a chosen k, so a dose of 100 starts at a concentration of 10. Run sets the end
 * time, can record each output's type and clock time, and returns the final C01.C. Tests that read
 * Events, or that change run settings before running, call Build first. Each test makes its own
 * models.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Sysatro.Dorvoza.ModLib;
using Sysatro.Dorvoza.ModObj;
using Sysatro.Dorvoza.ModSim;
using Sysatro.Dorvoza.ModWrk;
using Sysatro.Dorvoza.NumLib;
using Sysatro.Dorvoza.XmlLib;
using Xunit;

namespace Dorvoza.Model.Tests
{
    /// <summary>The rules the jobs rest on: units, event scheduling, link checks, integration step.</summary>
    public class RuleTests
    {
        // Input → C01 → E01, built in code.
        private static TWorkModel Model(TInput input, double k = 0.2)
        {
            // Objects are added before Link names them; the links run from In to C01 and from C01
            // to E01.
            var model = new TWorkModel();
            model.AddObject("In", input);
            model.AddObject("C01", new TCompartment());
            var elim = (TElimination)model.AddObject("E01", new TElimination());
            model.Link("In", "C01");
            model.Link("C01", "E01");
            ((TCompartment)model.Objects["C01"]).V.Value = 10;
            elim.k.Value = k;
            return model;
        }

        private static double Run(TWorkModel model, double xend, List<Tuple<OutType, double>> outputs = null)
        {
            model.Simulator.Settings.Xend = xend;
            // Each call with a list adds one more handler. A second Run on the same model with a
            // list would record each output twice.
            if (outputs != null)
                model.Simulator.OutputEvent += (long i, OutType t, ref bool abort) => outputs.Add(Tuple.Create(t, model.Sys.Tsim.Value));
            model.Run();
            return model.Symbols["C01.C"].Value;
        }

        [Fact]
        public void UnitsConvertValuesToStandardUnitsThroughFactorAndMolarWeight()
        {
            // A plain TModel is enough here because only symbols and units are used.
            var model = new TModel();
            var c = (TCompartment)model.AddObject("C01", new TCompartment());
            c.Substance = new TSubstance("Drug", 300);

            c.V.Unit = new TUnit(TQuantity.Volume.Units["mL"]);
            c.V.UnitValue = 500;
            // 500 mL is stored as 0.5, so the standard volume unit is the litre.
            Assert.Equal(0.5, c.V.Value, 12);

            // 0.3 mg/L of a drug of 300 g/mol is 1 µmol/L.
            c.C.Value = 0.3;
            // The returned factor multiplies the standard value into the new unit: 0.3 × (1 /
            // 0.001 / 300) = 1.0.
            double factor = TUnit.UpdateSymbolUnit(c.C, TQuantity.Conc.Units["µmol/L"]);
            Assert.Equal(1.0, c.C.UnitValue, 12);
            Assert.Equal(1 / 0.001 / 300, factor, 12);

            // Observation times follow the unit of the model clock.
            model.Sys.Tsim.Unit = new TUnit(TQuantity.Time.Units["min"]);
            // Time 90 is read in minutes and value 2 in µmol/L. They are stored as 1.5 h and 2 /
            // 3.333 = 0.6 mg/L.
            TObservation obs = c.C.AddObservation(90, 2, false);
            Assert.Equal(1.5, obs.Tobs, 12);
            Assert.Equal(TimeUtils.DiscreteTime(1.5), obs.Time);
            Assert.Equal(0.6, obs.Value, 12);
        }

        [Fact]
        public void EventsAreExpandedIntoTimedStartsAndEndsThatDeliverEachDose()
        {
            var inf = new TInfusion();
            TWorkModel model = Model(inf);
            // Three doses of 100, each lasting 2 h, are given 12 h apart from time 0. This gives
            // On/Off pairs at 0/2, 12/14 and 24/26.
            inf.AddEvent(100, 0, 2, 12, 3, 0);
            model.Build();

            Assert.Equal(new[] { 0.0, 2, 12, 14, 24, 26 }, model.Events.Select(e => TimeUtils.FloatTime(e.Time)).ToArray());
            Assert.Equal(new[] { EventType.On, EventType.Off, EventType.On, EventType.Off, EventType.On, EventType.Off }, model.Events.Select(e => e.Type).ToArray());
            Run(model, 48);
            var a = (TCompartment)model.Objects["C01"];
            // Mass balance: after 48 h, the amount left in C01 plus the amount eliminated equals
            // the 3 × 100 given.
            Assert.Equal(300, a.A.Value + ((TElimination)model.Objects["E01"]).Ae.Value, 6);

            // Doses given back to back: the end of one comes before the start of the next; an
            // infusion longer than Tmux is given as pieces of one hour that add up to the dose.
            inf.Events.Clear();
            inf.Tmux.Value = 2;
            // Two doses of 10 each last 2.5 h and are given 2.5 h apart, so the first ends exactly
            // when the second starts.
            inf.AddEvent(10, 0, 2.5, 2.5, 2, 0);
            Assert.Equal(EventType.Off, model.Events.First(e => e.Time == TimeUtils.DiscreteTime(2.5)).Type);
            // However the doses are split into pieces, the pieces' amounts still sum to 2 × 10.
            Assert.Equal(20, model.Events.Where(e => e.Type == EventType.On).Sum(e => e.Eval), 9);
            // Each 2.5 h dose becomes pieces of 1, 1 and 0.5 h, so there are 3 × 2 = 6 starts.
            Assert.Equal(6, model.Events.Count(e => e.Type == EventType.On));

            // A lag time moves the execution of an absorption dose.
            var abs = new TAbsorption();
            TWorkModel oral = Model(abs);
            abs.t0.Value = 0.5;
            abs.AddEvent(100, 1, 0, 24, 1, 0);
            oral.Build();
            // A dose at t = 1 with a lag of 0.5 runs at 1.5. A dose with no duration gives a
            // single event.
            Assert.Equal(1.5, oral.Events.Single().Texe, 12);
        }

        [Fact]
        public void LinksAreCheckedAgainstTheObjectTypesAndLimits()
        {
            var model = new TWorkModel();
            var inj = model.AddObject("Inj", new TInjection());
            var c = model.AddObject("C01", new TCompartment());
            model.AddObject("I01", new TAntagonism());
            // An injection cannot be a link target, and an antagonism cannot take a compartment as
            // its source. The refused links leave Links empty.
            Assert.Throws<LinkTargetException>(() => model.Link("C01", "Inj"));
            Assert.Throws<LinkSourceException>(() => model.Link("C01", "I01"));
            Assert.Empty(model.Links);

            // TEliminationX takes at most two sources, a model at most one TExtWeighting.
            var many = new TWorkModel();
            many.AddObject("EX", new TEliminationX());
            foreach (string name in new[] { "C01", "C02", "C03" })
            {
                many.AddObject(name, new TCompartment());
                // Each of these links is accepted. The limit of two sources is checked only at
                // Build.
                many.Link(name, "EX");
            }
            Assert.Throws<LinkInCountException>(() => many.Build());

            TWorkModel weighted = Model(new TInjection());
            weighted.AddObject("W1", new TExtWeighting());
            weighted.AddObject("W2", new TExtWeighting());
            Assert.Throws<OneInstanceAllowedException>(() => weighted.Build());

            // A covariate is refused when its object leads back through any of its parameters'
            // covariates, not only the first.
            var chain = new TModel();
            var c1 = (TCompartment)chain.AddObject("C01", new TCompartment());
            var c2 = (TCompartment)chain.AddObject("C02", new TCompartment());
            var c3 = (TCompartment)chain.AddObject("C03", new TCompartment());
            c2.V.CovarSymbol = c3.C;
            c2.fu.CovarSymbol = c1.C;
            // This would close a loop: c1.V depends on c2.C, and c2.fu (c2's second covariate)
            // depends on c1.C. The setting is refused and stays null.
            c1.V.CovarSymbol = c2.C;
            Assert.Null(c1.V.CovarSymbol);
        }

        [Fact]
        public void IntegrationStepFollowsTheMethodAndTolerance()
        {
            var errors = new Dictionary<string, double>();
            var steps = new Dictionary<string, long>();
            // The name, method and tolerance of each run. The error is measured against
            // 10·e^(−0.2·24) ≈ 0.0823.
            foreach (var setting in new[] { Tuple.Create("fixed", IntMethod.RK4Fixed, 1E-6), Tuple.Create("coarse", IntMethod.RK4Adaptive, 1E-3),
                Tuple.Create("fine", IntMethod.RK4Adaptive, 1E-9) })
            {
                var inj = new TInjection();
                TWorkModel model = Model(inj);
                inj.AddEvent(100, 0, 0, 24, 1, 0);
                model.Build();
                model.Simulator.Settings.IntMethod = setting.Item2;
                model.Simulator.Settings.dXint = 0.5;
                model.Simulator.Settings.Xres = 12;
                model.Simulator.Settings.Yerr = setting.Item3;
                double c = Run(model, 24);
                errors[setting.Item1] = Math.Abs(c / (10 * Math.Exp(-0.2 * 24)) - 1);
                steps[setting.Item1] = model.Simulator.Stats.dXnum;
                // A fixed step never goes past dXint = 0.5.
                if (setting.Item2 == IntMethod.RK4Fixed)
                    Assert.True(model.Simulator.Stats.dXmax <= 0.5 + 1E-12);
            }

            // 24 h at 0.5 h is at least 48 steps. The range allows up to 60.
            Assert.InRange(steps["fixed"], 48, 60);
            Assert.True(errors["fixed"] < 1E-5);
            Assert.True(steps["fine"] > steps["coarse"]);
            Assert.True(errors["fine"] < errors["coarse"]);
            Assert.True(errors["fine"] < 1E-7);
        }

        [Fact]
        public void PeakDetectionReportsTheMaximumAfterAnOralDose()
        {
            var abs = new TAbsorption();
            TWorkModel model = Model(abs);
            abs.k.Value = 1.0;
            abs.AddEvent(100, 0, 0, 24, 1, 0);
            model.Build();
            model.Simulator.Settings.Preset.DetectPeak = PeakDetect.Exact;
            var outputs = new List<Tuple<OutType, double>>();
            Run(model, 12, outputs);

            // tmax = ln(ka/k)/(ka - k) for first-order absorption and elimination.
            Tuple<OutType, double> peak = outputs.Single(o => o.Item1 == OutType.MaxDetect);
            // With ka = 1 and k = 0.2, tmax = ln 5 / 0.8 ≈ 2.012 h.
            Assert.Equal(Math.Log(1.0 / 0.2) / (1.0 - 0.2), peak.Item2, 3);
            // Concentration only falls after the peak within 12 h, so no minimum is reported.
            Assert.DoesNotContain(outputs, o => o.Item1 == OutType.MinDetect);

            // A gamma input without transit compartments is first-order absorption: same peak.
            var gamma = new TGamma();
            TWorkModel transit = Model(gamma);
            gamma.N.Value = 0;
            gamma.AddEvent(100, 0, 0, 24, 1, 0);
            transit.Build();
            transit.Simulator.Settings.Preset.DetectPeak = PeakDetect.Exact;
            outputs.Clear();
            Run(transit, 12, outputs);
            // N = 0 should give the same curve. The check is looser, to two decimals.
            Assert.Equal(Math.Log(1.0 / 0.2) / (1.0 - 0.2), outputs.Single(o => o.Item1 == OutType.MaxDetect).Item2, 2);
        }

        [Fact]
        public void ASensitivityRunThatFailsLeavesTheOutputHandlersAndSettingsInPlace()
        {
            var inf = new TInfusion();
            TWorkModel model = Model(inf);
            inf.AddEvent(100, 0, 2, 24, 1, 0);
            model.Build();
            model.Simulator.Settings.Xend = 12;
            model.Simulator.Settings.Preset.DetectPeak = PeakDetect.Exact;
            int points = 0;
            model.Simulator.OutputEvent += (long i, OutType t, ref bool abort) => points++;
            // Level detection without a level variable stops the counting run.
            model.Simulator.Settings.Preset.DetectLevel = LevelDetect.Down;
            // A Deviation run with downward level detection and no level variable throws.
            Assert.Throws<LevelDetectException>(() => model.Simulator.Run(SimMode.Deviation));

            // The failed run leaves the preset as it was. It also keeps the handler, which the
            // normal run then feeds.
            Assert.Equal(PeakDetect.Exact, model.Simulator.Settings.Preset.DetectPeak);
            model.Simulator.Settings.Preset.DetectLevel = LevelDetect.None;
            model.Run();
            Assert.True(points > 0);
        }

        [Fact]
        public void SampleTakesTheValueAtItsDelayAfterEachDoseInEveryRun()
        {
            var inj = new TInjection();
            TWorkModel model = Model(inj);
            var sample = (TSample)model.AddObject("S", new TSample());
            model.Link("C01", "S");
            sample.Tobs.Value = 2;
            // Two injections, at 0 and 12 h. The sample is taken 2 h after each dose.
            inj.AddEvent(100, 0, 0, 12, 2, 0);
            model.Build();

            // the last sample, 2 h after the second dose, is kept to the end of the run
            foreach (double k in new[] { 0.2, 0.1 })
            {
                ((TElimination)model.Objects["E01"]).k.Value = k;
                Run(model, 24);
                // At 14 h, the first dose has decayed for 14 h and the second for 2 h. With k =
                // 0.2: 0.608 + 6.703 = 7.311. Rerunning with k = 0.1 shows that the sample is
                // retaken in every run.
                Assert.Equal(10 * Math.Exp(-k * 14) + 10 * Math.Exp(-k * 2), sample.Vobs.Value, 4);
            }
        }

        public class Settings : IDeserializedCallback
        {
            public double Value;
            public bool Loaded;
            /// <summary>
            /// Sets Loaded when DeSerialize calls the callback. The serialized copy carries false,
            /// so true proves the call.
            /// </summary>
            public void AfterDeserialized() { Loaded = true; }
        }

        [Fact]
        public void LibrariesGiveCriticalValuesAndRoundTripSettings()
        {
            // The upper 2.5% point of Student's t with 10 degrees of freedom.
            Assert.Equal(2.228, Distributions.tCrit(0.025, 10), 3);
            // Zero degrees of freedom gives the normal quantile 1.960.
            Assert.Equal(1.960, Distributions.tCrit(0.025, 0), 3);

            Settings copy = XmlTools.DeSerialize<Settings>(XmlTools.Serialize(new Settings { Value = 1.5 }, false));
            Assert.Equal(1.5, copy.Value);
            Assert.True(copy.Loaded);
        }
    }
}
