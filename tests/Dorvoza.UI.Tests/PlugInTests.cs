/*
 * Starts the host on its default model, opens a plug-in tab, and fills and clicks its sheet with
 * the Ui helpers. It then checks the status text, the saved files and the result cells. The
 * MultiSim tests read the curves stored in PlugIns/MultiSim.ecx after simulating. The NonComp
 * tests read λ, AUC and the derived parameters from the Main sheet. Each test starts and disposes
 * its own MainForm, and Start empties Ui.Errors.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using SpreadsheetGear;
using SpreadsheetGear.Windows.Forms;
using Sysatro.Dorvoza;
using Sysatro.Dorvoza.ModLib;
using Sysatro.Dorvoza.PluLib;
using Xunit;

namespace Dorvoza.UI.Tests
{
    public class PlugInTests
    {
        [Fact]
        public void MultiSimStoresOneCurvePerValueInMultiSimEcx()
        {
            using (MainForm form = Ui.Start())
            {
                WorkbookView view = Ui.Enter(form, "MultiSim");
                // C3 picks the symbol to vary, and C7 downward take one value per curve.
                Ui.Pick(view, "C3", "E01.k");
                Ui.Type(view, "C7", "0.1");
                Ui.Type(view, "C8", "0.2");
                Ui.Type(view, "C9", "0.4");
                Ui.Click(view, "butSimulate");

                Assert.Empty(Ui.Errors);
                Assert.Equal("Ready.", view.ActiveWorksheet.Range["txtStatus"].Text);
                XElement[] curves = XDocument.Load(Path.Combine(Ui.Bin, "PlugIns", "MultiSim.ecx")).Root.Elements("Curve").ToArray();
                Assert.Equal(3, curves.Length);
                double[] k = { 0.1, 0.2, 0.4 };
                for (int i = 0; i < 3; i++)
                {
                    Assert.StartsWith("C01.C (mg/L)_E01.k = " + k[i] + " (", (string)curves[i].Attribute("name"));
                    // Points are found by the text of x, trimmed, at x = 2.
                    XElement at2h = curves[i].Elements("Point").First(p => ((string)p.Attribute("x")).Trim() == "2");
                    // The default model starts at 10 mg/L and falls as e^(−kt). With k = 0.1, the
                    // value at 2 h is 10·e^(−0.2) ≈ 8.187.
                    Assert.Equal(10 * Math.Exp(-2 * k[i]), double.Parse(((string)at2h.Attribute("y")).Trim()), 4);
                }
                // the value is restored and the three stored curves are shown
                Assert.Equal(0.2, ((TModel)form.Model).Symbols["E01.k"].UnitValue, 6);
                Assert.Equal(3, form.View.ActiveWorkbook.Worksheets["Sim"].Shapes["Chart"].Chart.SeriesCollection.Count);
            }
        }

        [Fact]
        public void MultiSimOverADoseSimulatesEachDoseAndPutsTheModelsDoseBack()
        {
            using (MainForm form = Ui.Start())
            {
                WorkbookView view = Ui.Enter(form, "MultiSim");
                Ui.Pick(view, "C3", "Inj.Dose");
                Ui.Type(view, "C7", "50");
                Ui.Type(view, "C8", "300");
                Ui.Click(view, "butSimulate");

                Assert.Equal("Ready.", view.ActiveWorksheet.Range["txtStatus"].Text);
                XElement[] curves = XDocument.Load(Path.Combine(Ui.Bin, "PlugIns", "MultiSim.ecx")).Root.Elements("Curve").ToArray();
                double[] dose = { 50, 300 };
                for (int i = 0; i < 2; i++)
                {
                    XElement at2h = curves[i].Elements("Point").First(p => ((string)p.Attribute("x")).Trim() == "2");
                    // k = 0.2 and V = 10, so a dose of 50 gives 5·e^(−0.4) ≈ 3.352 at 2 h.
                    Assert.Equal(dose[i] / 10 * Math.Exp(-0.4), double.Parse(((string)at2h.Attribute("y")).Trim()), 4);
                }
                // the model's 100 mg dose is back: the host's next run gives its curve again
                form.PlugMan.DoComm("Simulate");
                IRange output = form.View.ActiveWorkbook.Worksheets["Sim"].Range["output"];
                // Searches the first 200 rows of the output range for time 2.0.
                int row = Enumerable.Range(0, 200).First(r => Equals(output.Offset(r, 0).Value, 2.0));
                // 10·e^(−0.4) ≈ 6.703 matches only the dose of 100.
                Assert.Equal(10 * Math.Exp(-0.4), (double)output.Offset(row, 1).Value, 4);
            }
        }

        [Fact]
        public void NonCompAutoPicksTheTerminalPointsAndReportsTheParameters()
        {
            using (MainForm form = Ui.Start())
            {
                WorkbookView view = Ui.Enter(form, "NonComp");
                Ui.Click(view, "butAuto");

                Assert.Empty(Ui.Errors);
                IWorksheet ws = view.ActiveWorkbook.Worksheets["Main"];
                // by hand (README): the last three points (8, 12, 24 h) give the largest R²;
                // λ from ln C on t, a linear trapezoid from (0, 0) to 0.5 h, log trapezoids from there on,
                // extrapolated with Clast/λ
                Assert.Equal(new[] { false, false, false, false, false, true, true, true },
                    Enumerable.Range(0, 8).Select(i => SpecialCells.GetCheckBox(ws.Range["chkLambda"].Offset(i, 0))));
                Assert.Equal(0.199876, (double)ws.Range["txtLambda"].Value, 5);
                Assert.Equal(47.5523, (double)ws.Range["tabAUC"].Offset(8, 0).Value, 3);
                // CL = 100 / 47.5523 = 2.10294.
                Assert.Equal(2.10294, (double)ws.Range["txtCL"].Value, 4);
                Assert.Equal(5.25880, (double)ws.Range["txtMRT"].Value, 4);
                // Vd = CL / λ = 2.10294 / 0.199876 ≈ 10.521.
                Assert.Equal(10.5213, (double)ws.Range["txtVd"].Value, 3);

                // a last concentration of zero is left out of λ, and its area is a linear trapezoid
                string file = Ui.Temp("noncomp_zero.xml");
                XDocument model = XDocument.Load(Path.Combine(Ui.Bin, "Dorvoza++.xml"));
                model.Root.Element("Observations").Add(new XElement("Observation", new XAttribute("variable", "C01.C"),
                    new XAttribute("time", "36"), new XAttribute("value", "0")));
                model.Save(file);
                form.Tabs.SelectedIndex = 0;
                form.Open(file);
                view = Ui.Enter(form, "NonComp");
                Ui.Click(view, "butAuto");

                Assert.Empty(Ui.Errors);
                ws = view.ActiveWorkbook.Worksheets["Main"];
                Assert.Equal(0.199876, (double)ws.Range["txtLambda"].Value, 5);
                // The 36 h row replaces the extrapolated tail Clast/λ = 0.081 / 0.199876 ≈ 0.405
                // with a linear trapezoid from 24 to 36 h: (0.081 + 0) / 2 × 12 = 0.486.
                Assert.Equal(47.5523 - 0.081 / 0.199876 + 0.081 / 2 * 12, (double)ws.Range["tabAUC"].Offset(9, 0).Value, 3);
            }
        }

        [Fact]
        public void NonCompSaveExportsTheMainSheet()
        {
            string file = Ui.Temp("noncomp_export.xlsx");
            using (MainForm form = Ui.Start())
            {
                WorkbookView view = Ui.Enter(form, "NonComp");
                // The save dialog is answered with the temp path while the button's handler waits
                // on it.
                Ui.AnswerFileDialog(file, () => Ui.Click(view, "butSave"));

                Assert.Empty(Ui.Errors);
                IWorkbook saved = Factory.GetWorkbook(file);
                IWorksheet main = saved.Worksheets["Main"];
                Assert.Equal(1, saved.Worksheets.Count);
                Assert.False(main.ProtectContents);
                // The exported sheet holds λ in C6.
                Assert.Equal(0.199876, (double)main.Cells["C6"].Value, 5);
            }
        }

        [Fact]
        public void AnInvalidEntryIsReportedAndKeepsTheTab()
        {
            using (MainForm form = Ui.Start())
            {
                WorkbookView view = Ui.Enter(form, "MultiSim");
                Ui.Pick(view, "C3", "E01.k");
                Ui.Type(view, "C7", "abc");

                // A non-number in a value cell is named, by cell address, in the status text.
                Assert.Equal("Invalid value in Main!$C$7: abc", form.StatusText.Text);
                form.Tabs.SelectedIndex = 0;
                // Selecting another tab is refused, and the plug-in tab stays selected.
                Assert.Equal("tabMultiSim", form.Tabs.SelectedTab.Name);
            }
        }
    }
}
