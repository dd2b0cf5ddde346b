/*
 * Runs whole models end to end: model files are read from the Models folder next to the test
 * binaries, parsed, built and given an end time, then simulated while a MemOutput records every
 * output row. The helpers must be used in that order, and the MemOutput has to be attached before
 * Run so that it receives the run. Curves are compared with analytic solutions, with stored
 * reference values, and with a copy saved by GetXML and loaded back. Model files holding an
 * unresolved symbol or a link to a wrong target must fail during loading.
 */
using System;
using System.IO;
using System.Linq;
using Sysatro.Dorvoza.ModLib;
using Sysatro.Dorvoza.ModObj;
using Sysatro.Dorvoza.ModWrk;
using Sysatro.Dorvoza.OutMem;
using Xunit;

namespace Dorvoza.Model.Tests
{
    /// <summary>The jobs: load a model file, simulate it, store and compare its curve, save and reload, refuse.</summary>
    public class ModelJobTests
    {
        /// <summary>
        /// Resolves a file name against the Models folder under the application base directory.
        /// </summary>
        internal static string File(string name)
        {
            return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Models", name);
        }

        internal static TWorkModel Load(string xml)
        {
            // Parse, then Build, then SmartXend: the end time is set only after the model has been
            // built.
            TWorkModel model = TWorkModel.CreateFromXMLString(xml);
            model.Build();
            model.Simulator.SmartXend();
            return model;
        }

        // Value of a variable at each regular output time.
        internal static double[] Curve(MemOutput output, string variable, out double[] times)
        {
            // If no observed variable has this full name, j is -1 and the Ydata read below throws.
            int j = output.ObsVars.FindIndex(v => v.FullName == variable);
            // Column 1 of Tdata holds the output type, and only Norm rows are kept, so rows of any
            // other type drop out of the curve; column 0 holds the time.
            int[] rows = Enumerable.Range(0, (int)output.Ndat).Where(i => (OutType)output.Tdata[i, 1] == OutType.Norm).ToArray();
            times = rows.Select(i => (double)output.Tdata[i, 0]).ToArray();
            return rows.Select(i => (double)output.Ydata[i, j]).ToArray();
        }

        [Fact]
        public void OneCompartmentInjectionFollowsTheAnalyticSolution()
        {
            TWorkModel model = Load(File("OneCompIV.xml").ReadAllText());
            // Created before Run so that it records this run.
            var output = new MemOutput(model);
            model.Run();

            double[] t;
            double[] c = Curve(output, "C01.C", out t);
            // The last regular output of this model falls at 24 h.
            Assert.Equal(24, t.Last(), 6);
            // From t > 0 on, every point must be within 1E-4 of 100/10·e^(−0.2t), the bolus of 100
            // into 10 L.
            for (int i = 0; i < t.Length; i++)
                if (t[i] > 0)
                    Assert.InRange(c[i] / (100 / 10.0 * Math.Exp(-0.2 * t[i])), 1 - 1E-4, 1 + 1E-4);
        }

        [Fact]
        public void TwoCompartmentInfusionMatchesReferenceValues()
        {
            TWorkModel model = Load(File("TwoCompInf.xml").ReadAllText());
            var output = new MemOutput(model);
            model.Run();

            double[] t;
            double[] c1 = Curve(output, "C01.C", out t);
            // Both calls fill t from the same rows, so c1 and c2 share one time grid.
            double[] c2 = Curve(output, "P02.C", out t);
            // Reference: the same equations integrated with a step of 1E-4 h.
            Assert.Equal(6.49473, c1[Array.IndexOf(t, 2.0)], 3);
            Assert.Equal(4.96780, c1[Array.IndexOf(t, 13.0)], 3);
            Assert.Equal(1.95336, c1.Last(), 3);
            Assert.Equal(2.90825, c2.Last(), 3);
        }

        [Fact]
        public void ModelSavedWithGetXmlLoadsBackToTheSameResult()
        {
            // The volume is then set to 12000 mL, which is 12 L in standard units, so the saved
            // model carries a changed value in a non-standard unit.
            TWorkModel model = Load(File("TwoCompInf.xml").ReadAllText());
            ((TParameter)model.Symbols["C01.V"]).Unit = new TUnit(TQuantity.Volume.Units["mL"]);
            ((TParameter)model.Symbols["C01.V"]).UnitValue = 12000;
            var first = new MemOutput(model);
            model.Run();

            // The copy is loaded from the XML text of the first model, through the same parse,
            // build and end-time steps.
            TWorkModel copy = Load(model.GetXML());
            var second = new MemOutput(copy);
            copy.Run();

            Assert.Equal("mL", copy.Symbols["C01.V"].Unit.Name);
            // The unit name survives the round trip, and the value is held in standard units:
            // 12000 mL is 12.
            Assert.Equal(12.0, copy.Symbols["C01.V"].Value, 9);
            Assert.Equal(first.Ndat, second.Ndat);
            // Every output row and every observed variable must agree to 12 digits.
            for (int i = 0; i < first.Ndat; i++)
                for (int j = 0; j < first.ObsVars.Count; j++)
                    Assert.Equal((double)first.Ydata[i, j], (double)second.Ydata[i, j], 12);
        }

        [Theory]
        [InlineData("Unresolved.xml", typeof(UnresolvedSymbolException))]
        [InlineData("BrokenLink.xml", typeof(LinkTargetException))]
        public void ModelWithUnresolvedSymbolOrBrokenLinkIsRefused(string file, Type exception)
        {
            // The exception type given by each case must be raised during loading.
            Assert.Throws(exception, () => Load(File(file).ReadAllText()));
        }
    }

    /// <summary>
    /// Lets a path string from File(...) be read with a call on the string itself.
    /// </summary>
    internal static class TestFile
    {
        public static string ReadAllText(this string file)
        {
            return System.IO.File.ReadAllText(file);
        }
    }
}
