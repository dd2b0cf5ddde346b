/*
 * Exercises the macro-sheet rules against the example's CAD host. Each test builds its own Host,
 * which loads the add-in and answers modal windows, and disposes it at the end. Sheets are written
 * from the template into the workspace, then read back through the reader, the selection-string
 * refresher and the selector helpers. The file-naming test logs into the Demo vault and injects it
 * into the exchanger before naming files.
 */
using System.IO;
using System.Linq;
using EPDM.Interop.epdm;
using SolidWorks.Interop.sldworks;
using SolidWorks.Interop.swconst;
using SpreadsheetGear;
using TalteVan.Configuration;
using TalteVan.EPDM;
using TalteVan.MacroSheet.IO;
using TalteVan.MacroSheet.IO.Reader;
using TalteVan.Selection;
using TalteVan.Selection.Refresher;
using Xunit;

namespace TalteVan.Tests
{
    public class RuleTests
    {
        /// <summary>
        /// Writes the rows through Host.WriteSheet under the name Rules, which also links the sheet
        /// to the assembly, and opens the saved file again so the test reads what was stored on
        /// disk.
        /// </summary>
        private static IWorkbook Sheet(Host host, params string[][] rows)
        {
            host.WriteSheet("Rules", rows);
            return Factory.GetWorkbook(Path.Combine(host.Main.Settings.GlobalSettings.SolrotiaMsWorkPath, "Rules.msf"));
        }

        [Fact]
        public void RowParsing_KeepsCompleteRowsUntilThreeBlankRows()
        {
            using (var host = new Host())
            {
                host.Main.GetActiveModelDoc();
                // WriteSheet puts array r at zero-based sheet row r + 1, so these arrays land on
                // rows 2 to 9: a dimension, a header, a blank, a component, three blanks and a
                // command.
                var book = Sheet(host, new[] { "D1@Sketch1@Plate.Part", "SWSELDIMENSIONS" }, new[] { "Header only" },
                    new string[0], new[] { "Bolt-1@Demo", "SWSELCOMPONENTS" }, new string[0], new string[0], new string[0], new[] { "rebuild", "SWCOMMAND" });
                var rows = new MacroSheetReader(book).ReadExcelDataRows();
                // Only rows 2 and 5 come back. The header at row 3 is not a data row, the single
                // blank at row 4 does not end reading, and the three blanks at rows 6 to 8 stop it
                // before the command on row 9.
                Assert.Equal(new ushort[] { 2, 5 }, rows.Select(r => r.RowNumber));
                // The dimension row gets a component selection naming the plate's instance in the
                // assembly, the same form the component row carries.
                Assert.Equal(new[] { "Plate-1@Demo", "Bolt-1@Demo" }, rows.Select(r => r.ComponentSelectionString));
                Assert.Equal(MacroSheetDataRow.ExcelDataRowType.Header, new MacroSheetReader(book).ReadExcelDataRow(3).DataRowType);
            }
        }

        [Fact]
        public void SelectionStrings_FollowRenamedComponents()
        {
            using (var host = new Host())
            {
                host.Asm.Extension.CustomPropertyManager[""].Add2("DPSMS_COMPNAME", (int)swCustomInfoType_e.swCustomInfoText, "Demo");
                // Each bolt part is tagged OldBolt while its actual component name is Bolt, so the
                // sheet below refers to a stale name that the refresher must replace.
                foreach (Component2 c in (object[])host.Asm.GetComponents(true))
                    ((ModelDoc2)c.GetModelDoc2()).Extension.CustomPropertyManager[""].Add2("DPSMS_COMPNAME", (int)swCustomInfoType_e.swCustomInfoText, c.Name2.StartsWith("Bolt") ? "OldBolt" : "Plate");
                host.Main.GetActiveModelDoc();
                var book = Sheet(host, new[] { "D1@Sketch1@OldBolt.Part", "SWSELDIMENSIONS" }, new[] { "OldBolt-1@Demo", "SWSELCOMPONENTS" },
                    new[] { "UIID@OldBolt-1@Demo", "SWSELPROPERTY" });
                Assert.True(new AssemblySelectionStringRefresher().Refresh(book));
                // All three selection kinds are rewritten in place: the dimension, component and
                // property strings.
                Assert.Equal(new object[] { "D1@Sketch1@Bolt.Part", "Bolt-1@Demo", "UIID@Bolt-1@Demo" }, new[] { "A2", "A3", "A4" }.Select(a => book.Worksheets[1].Cells[a].Value));

                string element = "", feature = "", component = "";
                // The part-qualified string splits into element, feature and component, with the
                // .Part suffix dropped from the component.
                SwxElemementSelector.GetInstanceToHighlight(ref element, ref feature, ref component, "D1@Sketch1@Bolt.Part");
                Assert.Equal(new[] { "D1", "Sketch1", "Bolt" }, new[] { element, feature, component });
                Assert.Equal("Bolt-1@Demo", SwxElemementSelector.GetMatchingComponentNameWithInstanceNumberFromPositionSelString(host.Asm, "*2@Demo", null));
            }
        }

        [Fact]
        public void ComponentNames_AComponentWithoutDocumentSkipsOnlyItself()
        {
            using (var host = new Host())
            {
                // The subassembly holds one component pointing at a file that is never created and
                // one at the existing Bolt10 part.
                var vault = Path.GetDirectoryName(host.Asm.GetPathName());
                var sub = host.Sw.CreateAssembly(Path.Combine(vault, "Sub.sldasm"));
                sub.AddComponent(Path.Combine(vault, "Missing.sldprt"));
                sub.AddComponent(Path.Combine(vault, "Bolt10.sldprt"));
                host.Asm.AddComponent(sub.GetPathName());
                host.Main.GetActiveModelDoc();
                SwxCommon.SwxCustomProperties.WriteComponentNamesInSwxProperties();
                // Bolt10 still gets its name written, its file name without extension, even though
                // its neighbour has no document.
                Assert.Equal("Bolt10", SwxCommon.SwxCustomProperties.GetPropertyValueFromModel(host.Sw.OpenDoc(Path.Combine(vault, "Bolt10.sldprt")), "DPSMS_COMPNAME"));
            }
        }

        [Fact]
        public void FileNaming_NumbersTakenNamesAndUsesTheGenerator()
        {
            using (var host = new Host())
            {
                var vault = new EdmVault5();
                vault.LoginAuto("Demo", 0);
                // The exchanger keeps the vault in a private static field; setting it by
                // reflection lets the naming code work against this logged-in vault.
                typeof(EpdmPartExchanger).GetField("_epdmVault", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, vault);
                var dir = vault.RootFolderPath;
                var names = new EpdmFilenames();
                Assert.Equal("Free.sldprt", names.GetNewFileInstanceName(dir, "Free.sldprt"));
                File.WriteAllText(Path.Combine(dir, "Plate (0).sldprt"), "");
                // With Plate (0) taken, the next free number is used.
                Assert.Equal("Plate (1).sldprt", names.GetNewFileInstanceName(dir, "Plate.sldprt"));
                File.WriteAllText(Path.Combine(dir, "A (3).sldprt"), "");
                // A name that already ends in a number in parentheses has that number raised, not
                // a second suffix appended.
                Assert.Equal("A (4).sldprt", names.GetNewFileInstanceName(dir, "A (3).sldprt"));
                File.WriteAllText(Path.Combine(dir, "B (left).sldprt"), "");
                // Parentheses holding text are not a number, so (0) is appended.
                Assert.Equal("B (left) (0).sldprt", names.GetNewFileInstanceName(dir, "B (left).sldprt"));

                var data = new EpdmExchangeData();
                // With a serial generator configured and no base name, the generator wins and the
                // subfolder is joined to the directory.
                names.SetNewNameByPriority(data, new FileInfo(Path.Combine(dir, "Plate.sldprt")), "", "Parts");
                Assert.Equal(new[] { "Generator<PartNo>", Path.Combine(dir, "Parts") }, new[] { data.ExchangeComponentName, data.ExchangeComponentDirectory });
                host.Main.Settings.GlobalSettings.EpdmSerialGenerator = "";
                // The generator is cleared here and stays cleared for the calls below. A base name
                // then takes the file's extension, and an empty subfolder leaves the directory
                // unchanged.
                names.SetNewNameByPriority(data, new FileInfo(Path.Combine(dir, "Plate.sldprt")), "Base", "");
                Assert.Equal(new[] { "Base.sldprt", dir }, new[] { data.ExchangeComponentName, data.ExchangeComponentDirectory });
                names.SetNewNameByPriority(data, new FileInfo(Path.Combine(dir, "Plate.sldprt")), "", "Parts");
                // With neither a generator nor a base name, the file keeps its own name.
                Assert.Equal("Plate.sldprt", data.ExchangeComponentName);
            }
        }

        [Fact]
        public void Licence_RefusesAnyKey()
        {
            using (var host = new Host())
            {
                var local = host.Main.Settings.LocalSettings;
                // The existing key is kept here and written back after the check.
                var key = local.LicenseKey;
                local.LicenseKey = "0000-1111-2222";
                Assert.Equal(LocalSettings.LicenseModeEnum.Unregistered, local.LicenseMode);
                local.LicenseKey = key;
            }
        }
    }
}
