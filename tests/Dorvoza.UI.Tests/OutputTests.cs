/*
 * Tests how curves leave and enter the host through form.Output: stored to and loaded from ECX,
 * written as CSV and as an R script with its data file, and read from CSV and from a plain EXP
 * list of x,y lines. Each test starts the host, so the chart on the Sim sheet already holds the
 * simulated curve, and writes its files to temporary paths from Ui.Temp.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using SpreadsheetGear.Charts;
using Sysatro.Dorvoza;
using Xunit;

namespace Dorvoza.UI.Tests
{
    public class OutputTests
    {
        static List<ISeries> Curve(MainForm form)
        {
            ISeriesCollection all = form.View.ActiveWorkbook.Worksheets["Sim"].Shapes["Chart"].Chart.SeriesCollection;
            // Only the simulated curve of C01.C in mg/L is passed on.
            return Enumerable.Range(0, all.Count).Select(i => all[i]).Where(s => s.Name == "C01.C (mg/L)").ToList();
        }

        [Fact]
        public void CurvesAreStoredAndLoadedAsEcx()
        {
            string file = Ui.Temp("dorvoza_curves.ecx");
            using (MainForm form = Ui.Start())
            {
                // The first ten simulated concentrations are joined with commas, the form the
                // stored series values are compared with.
                string simulated = string.Join(",", ((object[,])form.View.ActiveWorkbook.Worksheets["Sim"].Range["output"].Offset(0, 1).Range[0, 0, 9, 0].Value).Cast<object>());
                // The suffix "_run1" is added to the name of each stored curve.
                form.Output.StoreECX(file, null, "", "_run1");
                // The loaded curve replaces what the chart held, so the chart is left with one
                // series.
                List<ISeries> loaded = form.Output.LoadECX(file, true);

                ISeries curve = Assert.Single(loaded);
                Assert.Equal("C01.C (mg/L)_run1", curve.Name);
                Assert.StartsWith("={" + simulated + ",", curve.Values.ToString());
                Assert.Equal(1, form.View.ActiveWorkbook.Worksheets["Sim"].Shapes["Chart"].Chart.SeriesCollection.Count);
            }
        }

        [Fact]
        public void CurvesAreExportedAsCsvAndRAndReadFromExp()
        {
            string csv = Ui.Temp("dorvoza_curves.csv"), r = Ui.Temp("dorvoza_curves.R"), exp = Ui.Temp("dorvoza_curve.exp");
            // Three points of x,y, with y halving at each step.
            File.WriteAllText(exp, "0,1\r\n1,0.5\r\n2,0.25\r\n");
            using (MainForm form = Ui.Start())
            {
                form.Output.StoreCSV(csv, Curve(form), "", "");
                string[] lines = File.ReadAllLines(csv);
                Assert.Equal("Sys.Tsim (h),C01.C (mg/L)", lines[0]);
                // The fourth line holds time 0 with 100/10 = 10 mg/L.
                Assert.Equal("0,10", lines[3]);

                form.Output.StoreR(r);
                Assert.Contains("source(\"dorvoza_curves.Data.R\")", File.ReadAllText(r));
                // The script sources a data file named after it with the extension .Data.R.
                Assert.Contains("XC01.C <- c(0,0,0,0.5", File.ReadAllText(Path.ChangeExtension(r, ".Data.R")));

                Assert.Equal("C01.C (mg/L)", Assert.Single(form.Output.LoadCSV(csv)).Name);
                ISeries loaded = Assert.Single(form.Output.LoadEXP(exp));
                // An EXP curve is named after its file without the extension.
                Assert.Equal("dorvoza_curve", loaded.Name);
                Assert.Equal("={1,0.5,0.25}", loaded.Values.ToString());
            }
        }
    }
}
