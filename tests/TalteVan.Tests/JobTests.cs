/*
 * Runs whole jobs of the add-in through a Host, which exposes the CAD application, an open
 * assembly and the add-in's main object. Forms are answered through Responders keyed by form name.
 * Commands start by name through RunCommand, and each responder fills in or clicks the form it is
 * registered for. The tests then check dimension values, component files, logs, shown forms and
 * saved settings.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using DevComponents.AdvTree;
using SolidWorks.Interop.sldworks;
using SolidWorks.Interop.swconst;
using TalteVan.Configuration;
using TalteVan.EPDM;
using TalteVan.Forms;
using Xunit;

namespace TalteVan.Tests
{
    public class JobTests
    {
        /// <summary>
        /// One row in the user-sheet layout: object name, the selection type SWSELDIMENSIONS, the
        /// value 150, an empty column and the unit Millimeter.
        /// </summary>
        private static readonly string[] DimensionRow = { "D1@Sketch1@Plate.Part", "SWSELDIMENSIONS", "150", "", "Millimeter" };

        /// <summary>
        /// Finds the named button anywhere in the form's control tree and clicks it. A name that is
        /// not found fails on the [0] index.
        /// </summary>
        private static void Click(Control form, string button) { ((Button)form.Controls.Find(button, true)[0]).PerformClick(); }

        [Fact]
        public void AdminSheetDesigner_AddsSelectedDimension_DefinesCell_TestChangesModel_SavesAndReloads()
        {
            using (var host = new Host())
            {
                // The name dialog is answered with Demo, so the new sheet is saved as Demo.msf in
                // the work path.
                host.Responders["DialogInput"] = f => { ((DialogInput)f).tbxInput.Text = "Demo"; f.DialogResult = DialogResult.OK; };
                host.Responders["DimensionOptionsDialog"] = f => ((DimensionOptionsDialog)f).btnOK.PerformClick();
                host.Sw.RunCommand("MacroSheet Admin");
                host.Pump();
                var admin = host.Main.AdminUi;
                var book = admin.AdminWb.ActiveWorkbook;
                Assert.True(File.Exists(Path.Combine(host.Main.Settings.GlobalSettings.SolrotiaMsWorkPath, "Demo.msf")));
                // The new sheet has no rows yet, so a test run changes nothing.
                admin.tsbTest.PerformClick();

                // Selecting the dimension in the assembly and pressing Select writes a row to the
                // second sheet. The row holds the object name, the type, the current value 100 and
                // the unit in columns A, B, C and E.
                host.Asm.Extension.SelectByID2("D1@Sketch1@Plate-1@Demo", "DIMENSION", 0, 0, 0, false, 0, null, 0);
                admin.tsbSelect.PerformClick();
                Assert.Equal(new object[] { "D1@Sketch1@Plate.Part", "SWSELDIMENSIONS", "100", "Millimeter" },
                    new[] { "A2", "B2", "C2", "E2" }.Select(a => book.Worksheets[1].Cells[a].Value));

                // With B2 active, the writable-cells dialog adds B2 to the list on the fifth
                // sheet.
                book.Worksheets[0].Cells["B2"].Select();
                var cells = new WritableCellsDialog(admin.AdminWb);
                cells.Show();
                Click(cells, "btnAddCell");
                Click(cells, "btnOK");
                Assert.Equal("B2", book.Worksheets[4].Cells["A2"].Value);

                // Setting the value to 120 and running the test changes the model. The dimension's
                // SystemValue, in metres, becomes 0.12.
                book.Worksheets[1].Cells["C2"].Value = "120";
                admin.tsbTest.PerformClick();
                Assert.Equal(0.12, host.Dim("Plate-1", "D1@Sketch1").SystemValue, 6);

                // After the sheet is saved and the admin window is reopened, the edited value is
                // read back from the file.
                admin.tsbSave.PerformClick();
                admin.Close();
                host.Sw.RunCommand("MacroSheet Admin");
                host.Pump();
                Assert.Equal("120", host.Main.AdminUi.AdminWb.ActiveWorkbook.Worksheets[1].Cells["C2"].Value);
            }
        }

        [Fact]
        public void AdminSheetDesigner_MissingSheet_SelectAndTestDoNothing()
        {
            using (var host = new Host())
            {
                // The assembly's DPSMS_TYPE property names a sheet, Missing, that was never
                // written. Select and Test must therefore leave the dimension at 0.1.
                host.Asm.Extension.CustomPropertyManager[""].Add2("DPSMS_TYPE", (int)swCustomInfoType_e.swCustomInfoText, "Missing");
                host.Sw.RunCommand("MacroSheet Admin");
                host.Pump();
                host.Main.AdminUi.tsbSelect.PerformClick();
                host.Main.AdminUi.tsbTest.PerformClick();
                Assert.Equal(0.1, host.Dim("Plate-1", "D1@Sketch1").SystemValue, 6);
            }
        }

        /// <summary>Opens the user sheet, presses refresh and returns its log.</summary>
        private static string RefreshUserSheet(Host host)
        {
            // The responder clicks refresh on the user form, copies the log text and closes the
            // form. The captured log is returned once RunCommand comes back.
            var log = "";
            host.Responders["ExcelUser"] = f =>
            {
                Click(f, "btnRefresh");
                host.Pump();
                log = f.Controls.Find("rtbLog", true)[0].Text;
                f.Close();
            };
            host.Sw.RunCommand("MacroSheet");
            return log;
        }

        [Fact]
        public void UserSheet_RefreshAppliesRowsToModel()
        {
            using (var host = new Host())
            {
                // DimensionRow sets D1@Sketch1 to 150 mm, which reads back as 0.15 m.
                host.WriteSheet("User", DimensionRow);
                RefreshUserSheet(host);
                Assert.Equal(0.15, host.Dim("Plate-1", "D1@Sketch1").SystemValue, 6);
            }
        }

        [Fact]
        public void Unregistered_AppliesTenRowsAndShowsRegisterScreenAndLimit()
        {
            using (var host = new Host())
            {
                // Twelve rebuild commands are written, but only ten run. The licence form, a
                // message box and the restriction text in the log report the limit.
                host.WriteSheet("Limit", Enumerable.Repeat(new[] { "rebuild", "SWCOMMAND" }, 12).ToArray());
                var log = RefreshUserSheet(host);
                Assert.Equal(10, host.Asm.RebuildCount);
                Assert.Contains(host.Shown, s => s.StartsWith("LicenseForm"));
                Assert.Contains(host.Shown, s => s.StartsWith("MessageBoxForm"));
                Assert.Contains(My.Resources.Languages.Language.License_TestVersionRestrictionInformation, log);
            }
        }

        [Fact]
        public void UnknownObjectName_IsReportedInLog()
        {
            using (var host = new Host())
            {
                // The row names D9@Sketch1, and the log must report it as a dimension that could
                // not be written.
                host.WriteSheet("Unknown", new[] { "D9@Sketch1@Plate.Part", "SWSELDIMENSIONS", "150", "", "Millimeter" });
                var log = RefreshUserSheet(host);
                Assert.Contains(My.Resources.Languages.Language.Error_DrivenDimensionCouldNotBeWritten, log);
            }
        }

        [Fact]
        public void PartExchange_ExchangesByUiidAndSavesAsGeneratedNumber()
        {
            using (var host = new Host())
            {
                // The bolt's part gets the UIID BOLT-M10. The responder then selects the plate
                // node, chooses save-as-generated-number and executes.
                var bolt = ((object[])host.Asm.GetComponents(true)).Cast<Component2>().First(c => c.Name2 == "Bolt-1");
                ((ModelDoc2)bolt.GetModelDoc2()).Extension.CustomPropertyManager[""].Set("UIID", "BOLT-M10");
                host.Responders["PartExchangeDialog"] = f =>
                {
                    var tree = (AdvTree)f.Controls.Find("atPartExchanger", true)[0];
                    tree.SelectedNode = tree.Nodes.Cast<Node>().First(n => ((EpdmExchangeData)n.DataKey).ComponentName == "Plate.sldprt");
                    tree.ContextMenuStrip.Items["tsmSaveAsGenerateNumber"].PerformClick();
                    ((PartExchangeDialog)f).cmdExecute.PerformClick();
                };
                host.Sw.RunCommand("Part Exchange");
                var components = ((object[])host.Asm.GetComponents(true)).Cast<Component2>().ToList();
                // Afterwards the plate is replaced by 000001.sldprt, saved in the Demo vault
                // folder, and the bolt by Bolt10.sldprt. The instance names follow the file names.
                Assert.Equal(new[] { "000001.sldprt", "Bolt10.sldprt" }, components.Select(c => Path.GetFileName(c.GetPathName())));
                Assert.Equal(new[] { "000001-1", "Bolt10-1" }, components.Select(c => c.Name2));
                Assert.True(File.Exists(Path.Combine(host.Workspace, "Vaults", "Demo", "000001.sldprt")));
            }
        }

        [Fact]
        public void OptionsEditor_SavesChangedSetting_AndKeepsTheFileItDidNotChange()
        {
            using (var host = new Host())
            {
                var settings = host.Main.Settings;
                // Both settings files are snapshotted byte for byte, or noted as absent, so the
                // finally block can restore or delete them.
                var paths = new[] { settings.LocalSettings.GlobalSettingsPath, Path.Combine(AppConfig.ProgramDataPath, "TalteVan.local.config") };
                var before = paths.Select(p => File.Exists(p) ? File.ReadAllBytes(p) : null).ToArray();
                // The UI culture is captured as well, because the language setting is changed and
                // saved here.
                var culture = Thread.CurrentThread.CurrentUICulture;
                try
                {
                    // The responder calls change before pressing save, so reassigning change
                    // before each RunCommand decides what that run edits. The runs set the
                    // language to en, then IgnoreDirectorys, then the language to pl.
                    Action change = () => settings.LocalSettings.Language = "en";
                    host.Responders["SettingsEditor"] = f => { change(); ((SettingsEditor)f).btnSaveSettings.PerformClick(); };
                    host.Sw.RunCommand("Options");
                    // Each save below changes one file only; both are read back afresh, as after a restart.
                    change = () => settings.GlobalSettings.IgnoreDirectorys = "Library";
                    host.Sw.RunCommand("Options");
                    Assert.Equal("Library", new GlobalSettings(paths[0]).IgnoreDirectorys);
                    Assert.Equal("en", new LocalSettings(paths[1]).Language);
                    change = () => settings.LocalSettings.Language = "pl";
                    host.Sw.RunCommand("Options");
                    Assert.Equal("pl", new LocalSettings(paths[1]).Language);
                    Assert.Equal("Library", new GlobalSettings(paths[0]).IgnoreDirectorys);
                }
                finally
                {
                    Thread.CurrentThread.CurrentUICulture = culture;
                    // Files that did not exist before are deleted, and the others get their old
                    // bytes back.
                    for (var i = 0; i < paths.Length; i++) if (before[i] == null) File.Delete(paths[i]); else File.WriteAllBytes(paths[i], before[i]);
                }
            }
        }
    }
}
