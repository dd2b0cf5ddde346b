/*
 * Starts the whole application through Ui.Start and checks the state it comes up in: the tabs
 * added by the plug-ins, no errors, a status line ending in "simulated.", and the Sim sheet and
 * chart filled from the model it first runs.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using SpreadsheetGear;
using SpreadsheetGear.Charts;
using Sysatro.Dorvoza;
using Xunit;

namespace Dorvoza.UI.Tests
{
    public class HostTests
    {
        [Fact]
        public void StartsWithThePlugInTabsAndShowsTheSimulatedCurveOnTheSimSheet()
        {
            using (MainForm form = Ui.Start())
            {
                // The tab titles are sorted, so the order in which the plug-ins load does not
                // matter.
                Assert.Equal(new[] { "MultiSim", "NonComp", "Output" }, form.Tabs.TabPages.Cast<TabPage>().Select(p => p.Text).OrderBy(t => t));
                Assert.Empty(Ui.Errors);
                Assert.EndsWith("simulated.", form.StatusText.Text);

                IWorksheet sim = form.View.ActiveWorkbook.Worksheets["Sim"];
                IRange output = sim.Range["output"];
                // The header of the output block sits two rows above it, one column to the right.
                Assert.Equal("C01.C", output.Offset(-2, 1).Text);
                // Column 0 of the output holds the time; the row for 2 h is searched in the first
                // 200 rows, and First throws if there is none.
                int row = Enumerable.Range(0, 200).First(r => Equals(output.Offset(r, 0).Value, 2.0));
                // one compartment, IV bolus: C = D/V·e^(−k·t) = 10·e^(−0.4) at 2 h
                Assert.Equal(10 * Math.Exp(-0.4), (double)output.Offset(row, 1).Value, 4);

                ISeriesCollection series = sim.Shapes["Chart"].Chart.SeriesCollection;
                Assert.Contains("C01.C (mg/L)", Enumerable.Range(0, series.Count).Select(i => series[i].Name));
                // The chart holds the curve under both names, one with the unit in parentheses and
                // one with the unit in square brackets.
                Assert.Contains("C01.C [mg/L]", Enumerable.Range(0, series.Count).Select(i => series[i].Name));
            }
        }
    }
}
