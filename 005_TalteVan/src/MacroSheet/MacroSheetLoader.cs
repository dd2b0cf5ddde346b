/*
 * Decides from the model's DPSMS_TYPE property and admin mode whether a macro sheet can be loaded,
 * and then loads it into a workbook view. GetMacroSheetLoadInfo fills the static path fields that
 * LoadSheet reads, so it must run first. LoadSheet also pushes the sheet's parameter table into
 * the model and reports whether a central master or a derived sheet was loaded.
 */
using System.IO;
using TalteVan.MacroSheet.Enums;

namespace TalteVan.MacroSheet
{
    internal sealed class MacroSheetLoader
    {
        /// <summary>
        /// These static fields are overwritten by every GetMacroSheetLoadInfo call and shared by
        /// all callers of LoadSheet.
        /// </summary>
        private static string _dpsmsPath; //Work Path
        private static string _dpsmsType;
        private static string _sheetPath;

        private MacroSheetLoader()
        {
        }

        internal static MacroSheetLoadInfo GetMacroSheetLoadInfo(SpreadsheetGear.Windows.Forms.WorkbookView activeWorkbookView)
        {
            var loadInfo = MacroSheetLoadInfo.NoMatchingMacroSheetFound;
            _dpsmsPath = MacroSheetMain.GetInstance().Settings.GlobalSettings.SolrotiaMsWorkPath; //Arbeitspfad
            _dpsmsType = SwxCommon.SwxCustomProperties.GetMacroSheetProperty("DPSMS_TYPE");
            // With DPSMS_TYPE "Pump" and extension ".xlsx", this gives "<work path>\Pump.xlsx".
            _sheetPath = Path.Combine(_dpsmsPath, _dpsmsType + MacroSheetMain.GetInstance().Settings.GlobalSettings.ExcelExtension);

            // A non-empty type always yields CanLoadMacroSheet, whatever the admin mode; whether
            // the file exists is checked only in LoadSheet.
            if (_dpsmsType.Length > 0)
            {
                loadInfo = MacroSheetLoadInfo.CanLoadMacroSheet;
            }
            else if (_dpsmsType.Length == 0 & MacroSheetMain.GetInstance().ClickedAdminMode)
            {
                // In admin mode without a type, a new sheet can only be created when a model
                // document is open.
                if (MacroSheetMain.GetInstance().GetActiveModelDoc() == null)
                    loadInfo = MacroSheetLoadInfo.NoSwxFileOpen;
                else
                    loadInfo = MacroSheetLoadInfo.HasToCreateNewMacroSheet;
            }
            else if (_dpsmsType.Length == 0 & !MacroSheetMain.GetInstance().ClickedAdminMode)
            {
                loadInfo = MacroSheetLoadInfo.NoMatchingMacroSheetFound;
            }
            return loadInfo;
        }

        /// <summary>
        /// This Function must be called after a call of GetMacroSheetLoadInfo retrieved CanLoadMacroSheet
        /// </summary>
        internal static MacroSheetLoadState LoadSheet(SpreadsheetGear.Windows.Forms.WorkbookView activeWorkbookView)
        {
            var result = MacroSheetLoadState.NotLoaded;
            
            // If the file is missing, the result stays NotLoaded and the currently open sheet is
            // not closed.
            if (File.Exists(_sheetPath))
            {
                MacroSheetBasics.CloseActiveSheet(activeWorkbookView);

                //This Function loads the sht MacroSheet into memory (and active win form control for SpreadsheetGear)
                activeWorkbookView.ActiveWorkbook = SpreadsheetGear.Factory.GetWorkbook(_sheetPath, System.Globalization.CultureInfo.CurrentCulture);
                // Values from the freshly loaded workbook's parameter table are written into the
                // model document right after loading.
                SwxCommon.SwxCustomProperties.WriteParameterTableValuesToModelDoc(activeWorkbookView.ActiveWorkbook);

                // The choice between central master and derived sheet rests entirely on
                // IsSolrotiaMsCompnameAndRootCompSame.
                if (SwxCommon.SwxCustomProperties.IsSolrotiaMsCompnameAndRootCompSame())
                {
                    result = MacroSheetLoadState.LoadedCentralMasterSheet;
                }
                else
                {
                    result = MacroSheetLoadState.LoadedDerivedSheet;
                }
            }
            return result;
        }
    }
}
