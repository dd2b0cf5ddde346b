/*
 * Tests how PlugMan finds and runs plug-ins, how the host answers text commands, and how special
 * cells validate entries. Plug-in discovery is tested on a copy of this test assembly, so the
 * plug-in types declared in this file are what the manager finds: only types whose direct base is
 * a plug-in class become plug-ins, interfaces and indirect subclasses are passed over, and a type
 * whose constructor throws is reported through the Status event.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using SpreadsheetGear;
using Sysatro.Dorvoza;
using Sysatro.Dorvoza.PluLib;
using Xunit;

namespace Dorvoza.UI.Tests
{
    public class DirectUser : PlugInUser
    {
        /// <summary>
        /// The type name, which also gives the tab the name "tabDirectUser".
        /// </summary>
        public override string Name { get { return GetType().Name; } }
        public override string Version { get { return "1"; } }
        public override string Author { get { return ""; } }
        public override string Date { get { return ""; } }
        public override string Copyright { get { return ""; } }
        protected override UserControl CreateControl() { return new UserControl(); }
    }

    /// <summary>Derives from a plug-in through another class, so the manager skips it.</summary>
    public class IndirectUser : DirectUser { }

    /// <summary>An exported interface has no base type; the manager passes over it too.</summary>
    public interface IProbe { }

    public class FailingUser : PlugInUser
    {
        /// <summary>
        /// Throws when the manager creates it, so this class is reported through Status and not
        /// added to Plugins.
        /// </summary>
        public FailingUser() { throw new InvalidOperationException("refused"); }
        public override string Name { get { return ""; } }
        public override string Version { get { return ""; } }
        public override string Author { get { return ""; } }
        public override string Date { get { return ""; } }
        public override string Copyright { get { return ""; } }
        protected override UserControl CreateControl() { return null; }
    }

    public class RuleTests
    {
        [Fact]
        public void PlugInsAreTypesWhoseDirectBaseIsAPlugInClassAndAFailingOneIsReported()
        {
            string dir = Ui.Temp("plugins");
            Directory.CreateDirectory(Path.Combine(dir, "sub"));
            // The copy sits one folder down and ends in .dlx, and the manager still loads it from
            // there.
            File.Copy(typeof(RuleTests).Assembly.Location, Path.Combine(dir, "sub", "Probe.dlx"), true);
            var tabs = new TabControl();
            var pman = new PlugMan(tabs);
            var status = new List<string>();
            // Collects every status message; returning null is enough for the event.
            pman.Status += e => { status.Add((string)e.Data); return null; };

            pman.LoadPlugIns(dir);

            // Only DirectUser is added: IndirectUser and IProbe are passed over, and FailingUser
            // fails in its constructor.
            Assert.Equal(new[] { "DirectUser" }, pman.Plugins.Select(p => p.GetType().Name));
            Assert.Equal("tabDirectUser", Assert.Single(tabs.TabPages.Cast<TabPage>()).Name);
            // The one status line is the error for FailingUser and names the file it came from.
            Assert.StartsWith("ERROR: Plugin " + Path.Combine(dir, "sub", "Probe.dlx") + " could not be loaded", Assert.Single(status));
        }

        [Fact]
        public void CommCommandsStoreWithTheRestAsLabelLoadWithOrWithoutClearAndRefuseOthers()
        {
            string file = Ui.Temp("comm.ecx");
            using (MainForm form = Ui.Start())
            {
                var chart = form.View.ActiveWorkbook.Worksheets["Sim"].Shapes["Chart"].Chart;
                int simulated = chart.SeriesCollection.Count;
                // Everything after the file name, including its comma, becomes the label added to
                // the stored curve names.
                form.PlugMan.DoComm("Store," + file + ",_k = 0,5 (1/h)");
                form.PlugMan.DoComm("Load," + file);
                // Loading without "clear" adds the stored curve beside the simulated one.
                Assert.Equal(simulated + 1, chart.SeriesCollection.Count);
                Assert.Equal("C01.C (mg/L)_k = 0,5 (1/h)", chart.SeriesCollection[simulated].Name);

                // With "clear" the chart is emptied first and holds only the loaded curve.
                form.PlugMan.DoComm("Load," + file + ",clear");
                Assert.Equal(1, chart.SeriesCollection.Count);
                // A command that is not known throws.
                Assert.Throws<ArgumentException>(() => form.PlugMan.DoComm("Print"));
            }
        }

        [Fact]
        public void NumericCellsTakeNumbersInRangeAndListCellsOnlyTheirItems()
        {
            IWorksheet ws = Factory.GetWorkbook().ActiveWorksheet;
            IRange number = ws.Cells["A1"], list = ws.Cells["B1"];
            SpecialCells.AddNumeric(number, logdist: true);
            SpecialCells.AddListbox(list, new List<string> { "C01.C", "E01.k" });
            Assert.True(SpecialCells.IsListBox(list));
            Assert.False(SpecialCells.IsListBox(number));

            var entries = new object[] { 2.5, -1.0, "abc" };
            // With logdist set, 2.5 passes, while -1.0 and text are refused.
            Assert.Equal(new[] { true, false, false }, entries.Select(v => { number.Value = v; return number.Validation.Value; }));
            entries = new object[] { "E01.k", "E01" };
            // Only an item of the list passes; "E01", only part of "E01.k", is refused.
            Assert.Equal(new[] { true, false }, entries.Select(v => { list.Value = v; return list.Validation.Value; }));
        }
    }
}
