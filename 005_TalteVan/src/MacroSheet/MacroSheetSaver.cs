using Microsoft.VisualBasic;

namespace TalteVan.MacroSheet
{
    internal sealed class MacroSheetSaver
    {
        private MacroSheetSaver()
        {
        }

        /// <summary>
        /// Determine which save PopUp Window (PopupFormMasterSheet/PopupFormVarTable) is shown later on, for the currently activated excelsheet (PopUpFormError not considered) 
        /// according to some data read from the DOC´s CustomProperties (shown PopUp window only if something was modified)
        /// </summary>
        internal static Enums.MacroSheetSaveInfo GetMacroSheetSaveInfo(SpreadsheetGear.Windows.Forms.WorkbookView adminWorkbook)
        {
            Enums.MacroSheetSaveInfo saveInfo;

            var workbookCompName = SwxCommon.SwxCustomProperties.GetMacroSheetProperty("DPSMS_COMPNAME");
            // No null check on the active model here, unlike GetSaveInfoForClosingMacroSheet.
            var rootComponent = MacroSheetMain.GetInstance().GetActiveModelDoc().ConfigurationManager.ActiveConfiguration.GetRootComponent3(true);
            if (workbookCompName.Length == 0)
            {
                saveInfo = Enums.MacroSheetSaveInfo.HasToSaveAsNewMasterSheet;
            }
            else
            {
                // Case-insensitive match here, while the closing check compares case-sensitively,
                // so names differing only in case give different results.
                if (string.Compare(workbookCompName, rootComponent.Name2, true) == 0)
                {
                    saveInfo = Enums.MacroSheetSaveInfo.SaveMacroSheetCentral;
                }
                else
                {
                    saveInfo = Enums.MacroSheetSaveInfo.HasToSaveAsNewMasterSheet;
                }
            }

            return saveInfo;
        }

        /// <summary>
        /// Determine which save PopUp Window (PopupFormMasterSheet/PopupFormVarTable) is shown later on, for the currently activated excelsheet (PopUpFormError not considered) 
        /// according to some data read from the DOC´s CustomProperties (shown PopUp window only if something was modified)
        /// </summary>
        internal static Enums.MacroSheetSaveInfo GetSaveInfoForClosingMacroSheet(SpreadsheetGear.Windows.Forms.WorkbookView adminWorkbook, bool userClosesApplicationOnStartUp = false)
        {
            // Stays DontSaveBeforeClosing when closing during startup, when no model is open, or
            // when the names match but nothing was modified.
            var result = Enums.MacroSheetSaveInfo.DontSaveBeforeClosing;

            if (!userClosesApplicationOnStartUp)
            {
                var workbookCompName = SwxCommon.SwxCustomProperties.GetMacroSheetProperty("DPSMS_COMPNAME");

                SolidWorks.Interop.sldworks.ModelDoc2 activeModelDoc = MacroSheetMain.GetInstance().GetActiveModelDoc();
                if (activeModelDoc == null)
                    return result;

                var rootComponent = activeModelDoc.ConfigurationManager.ActiveConfiguration.GetRootComponent3(true);

                //No Compname => SaveAs Prompt has to be opened
                if (workbookCompName.Length == 0)
                {
                    result = Enums.MacroSheetSaveInfo.HasToSaveAsNewMasterSheet;
                    return result;
                }
                else
                {
                    //Case-sensitive comparison
                    if (Strings.StrComp(workbookCompName, rootComponent.Name2, CompareMethod.Binary) == 0)
                    {
                        // IsModified is read under the workbook set lock and the lock released
                        // right after.
                        adminWorkbook.ActiveWorkbook.WorkbookSet.GetLock();
                        if (adminWorkbook.ActiveWorkbook.IsModified)
                        {
                            result = Enums.MacroSheetSaveInfo.MacroSheetWasModified;
                        }
                        adminWorkbook.ActiveWorkbook.WorkbookSet.ReleaseLock();
                    }
                }                
            }

            return result;
        }

        internal static void SaveAsNewMaster(SpreadsheetGear.Windows.Forms.WorkbookView adminWorkbook)
        {
            var userResponse = System.Windows.Forms.MessageBox.Show(My.Resources.Languages.Language.Warning_NotAnMacroSheetAssembly, My.Resources.Languages.Language.Warning_NotAnMacroSheetAssembly_Header, System.Windows.Forms.MessageBoxButtons.YesNo, System.Windows.Forms.MessageBoxIcon.Warning);
            if (userResponse == System.Windows.Forms.DialogResult.Yes)
            {
                // Yes saves through the normal path, which also writes the current component
                // names, making this assembly the sheet's master.
                Save(adminWorkbook);
            }
        }

        /// <summary>
        /// Normal Save for the currently opened MacroSheet, which has (already) Component Names with a Master-Reference (save locking)
        /// </summary>
        internal static void Save(SpreadsheetGear.Windows.Forms.WorkbookView adminWorkbook)
        {
            // Save runs under the workbook set lock; component names are written to the model
            // properties only after the lock is released.
            adminWorkbook.ActiveWorkbook.WorkbookSet.GetLock();
            try
            {
                adminWorkbook.ActiveWorkbook.Save();
            }
            finally
            {
                adminWorkbook.ActiveWorkbook.WorkbookSet.ReleaseLock();
            }
            SwxCommon.SwxCustomProperties.WriteComponentNamesInSwxProperties();
        }
    }
}
