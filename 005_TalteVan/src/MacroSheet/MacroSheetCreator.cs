/*
 * Creates a new macro sheet workbook for the active model by copying the master template into the
 * work path under a name the user enters. CreateNewSheet asks for confirmation when the model
 * already has a DPSMS_TYPE property, then hands off to CreateNewSheetHelper. The helper keeps
 * prompting until the user cancels, a copy succeeds, or the template turns out to be missing. On
 * success it loads the copy into the workbook view and stores the entered name as DPSMS_TYPE, the
 * property MacroSheetLoader later uses to find the file.
 */
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Microsoft.VisualBasic;

namespace TalteVan.MacroSheet
{
    internal sealed class MacroSheetCreator
    {
        private MacroSheetCreator()
        {
        }

        internal static bool CreateNewSheet(SpreadsheetGear.Windows.Forms.WorkbookView theWorkbookView)
        {
            var success = false;

            // Templates live in a "Templates" folder under the application's directory, and the
            // master file name comes from the global settings.
            var templatePath = Path.Combine(My.MyProject.Application.Info.DirectoryPath, "Templates");
            var workPath = MacroSheetMain.GetInstance().Settings.GlobalSettings.SolrotiaMsWorkPath;

            // An empty DPSMS_TYPE means no sheet is assigned to the model yet, so creation
            // proceeds without a prompt.
            if (SwxCommon.SwxCustomProperties.GetMacroSheetProperty("DPSMS_TYPE").Length == 0)
            {
                success = CreateNewSheetHelper(workPath, templatePath, theWorkbookView);
            }
            else
            {
                //Assembilkt have already been driven by a master macrosheet(due to having driven component names)
                //if the user still cancels after this message or if the template file doesn't exist => false gets returned
                var userResponse = MessageBox.Show(My.Resources.Languages.Language.Info_CurrentAssyAlreadyDriven,
                    My.Resources.Languages.Language.Info_CurrentAssyAlreadyDriven_Header,
                    MessageBoxButtons.YesNo, MessageBoxIcon.Warning);

                // On No, success stays false and nothing is created.
                if (userResponse == DialogResult.Yes)
                {
                    success = CreateNewSheetHelper(workPath, templatePath, theWorkbookView);
                }
            }
            return success;
        }

        private static bool CreateNewSheetHelper(string workPath, string templatePath,
            SpreadsheetGear.Windows.Forms.WorkbookView theWorkbookView)
        {
            string messageBoxInput = "";
            // The loop only ends through a return: on cancel, on a successful copy, or when the
            // template is missing. An empty name or an existing file shows a message and prompts
            // again.
            while (true)
            {
                //get existing excel files (filenames without extension)
                var blacklist = Directory.GetFiles(workPath, "*" + MacroSheetMain.GetInstance().Settings.GlobalSettings.ExcelExtension, SearchOption.TopDirectoryOnly).Select(f => Path.GetFileNameWithoutExtension(f)).ToList();

                // Existing sheet names, without extension, go to the dialog as a blacklist.
                // messageBoxInput pre-fills the box with the last rejected entry so the user can
                // edit it rather than retype it.
                var res = SolrotiaInputBox.Show("TalteVan", My.Resources.Languages.Language.TextnputExcelFileName, messageBoxInput, blacklist);
                if (res.Cancel == true)
                    return false;

                messageBoxInput = res.Input;

                if (string.IsNullOrEmpty(res.Input) == true)
                {
                    Interaction.MsgBox("Bitte geben Sie einen Namen ein");
                }
                else
                {
                    var masterSheetName = MacroSheetMain.GetInstance().Settings.GlobalSettings.MasterSheetFileName;
                    var sourceFile = new FileInfo(Path.Combine(templatePath, masterSheetName));
                    var destFile = Path.Combine(workPath, res.Input + MacroSheetMain.GetInstance().Settings.GlobalSettings.ExcelExtension);

                    // The warning lists every existing name joined with ", ", for example "A, B"
                    // for files A and B. The loop then prompts again.
                    if (File.Exists(destFile))
                    {
                        var existingFiles = Directory.GetFiles(workPath, "*" + MacroSheetMain.GetInstance().Settings.GlobalSettings.ExcelExtension, SearchOption.TopDirectoryOnly);
                        var blackListStr = "";
                        if (existingFiles.Length > 0)
                        {
                            blackListStr = Strings.Join(existingFiles.Select(f => Path.GetFileNameWithoutExtension(f)).ToArray(), ", ");
                        }
                        MessageBox.Show(string.Format(My.Resources.Languages.Language.TextFileAlreadyExists, blackListStr), My.Resources.Languages.Language.TextFileAlreadyExists_Header, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    }
                    else if (sourceFile.Exists == true)
                    {
                        // CopyTo does not overwrite, and the File.Exists check above ensures the
                        // destination is new here.
                        sourceFile.CopyTo(destFile);
                        //set access for testing
                        if (destFile.StartsWith("35", System.StringComparison.OrdinalIgnoreCase))
                        {
                            TalteVan.Configuration.AppConfig.SetFileAccess(destFile);
                        }
                        // The current sheet is closed before the view's ActiveWorkbook is replaced
                        // with the new copy.
                        MacroSheetBasics.CloseActiveSheet(theWorkbookView);

                        theWorkbookView.ActiveWorkbook = SpreadsheetGear.Factory.GetWorkbook(destFile, System.Globalization.CultureInfo.CurrentCulture);
                        // Saving the entered name as DPSMS_TYPE lets GetMacroSheetLoadInfo rebuild
                        // the path as work path + name + extension the next time.
                        SwxCommon.SwxCustomProperties.WriteProperty(MacroSheetMain.GetInstance().GetActiveModelDoc(), "DPSMS_TYPE",
                            res.Input);
                        return true;
                    }
                    else
                    {
                        // A missing template ends the loop with false, and no file has been
                        // copied.
                        MessageBox.Show(My.Resources.Languages.Language.TextMacroSheetNotExisting,
                            My.Resources.Languages.Language.TextMacroSheetNotExisting_Header, MessageBoxButtons.OK,
                            MessageBoxIcon.Error);
                        return false;
                    }
                }
            }
        }
    }
}
