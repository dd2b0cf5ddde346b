/*
 * Runs the rename pass over a macro sheet workbook. It fetches the old-to-new component names and,
 * only when there are any, locks the workbook set and reads the rows. It then writes each row's
 * refreshed object name, produced by the derived class, into column A of that row on the Variables
 * sheet.
 */
using System;
using System.Collections.Generic;
using SpreadsheetGear;
using TalteVan.MacroSheet.IO.Reader;
using TalteVan.SwxCommon;
using System.Windows.Forms;
using TalteVan.MacroSheet.Enums;
using TalteVan.MacroSheet.IO;
using TalteVan.My.Resources.Languages;

namespace TalteVan.Selection.Refresher
{
 abstract class SelectionStringRefresherBase
 {
  protected abstract string RefreshComponentString(string oldSelectionString, Dictionary<string, string> changedNamesDictionary);
  protected abstract string RefreshDimensionString(string oldSelectionString,  Dictionary<string, string> changedNamesDictionary);
  
  protected abstract string RefreshSelectionString(MacroSheetDataRow oldMacroSheetDataRow, Dictionary<string,string> changedNamesDictionary);

  public bool Refresh(IWorkbook excelWorkbook)
  {
   Dictionary<string, string> changedNamesDictionary = ChangedComponentsGetter.GetChangedComponentNames();
   // With no renamed components, the workbook is not touched and the pass still reports success.
   if (changedNamesDictionary.Count != 0)
   {
    // The lock is released on both exits below: the missing-sheet return and the normal end.
    excelWorkbook.WorkbookSet.GetLock();

    if (excelWorkbook.Worksheets[(int)MacroSheetTables.Variables] == null)
    {
     MessageBox.Show(string.Format(Language.Warning_NoSheetWithThatNameFound, MacroSheetTables.Variables.ToString()), string.Format(Language.Warning_NoSheetWithThatNameFound_Header, MacroSheetTables.Variables.ToString()), MessageBoxButtons.OK, MessageBoxIcon.Warning);
     excelWorkbook.WorkbookSet.ReleaseLock();
     return false; //stop new macro sheet creation
    }
    MacroSheetReader reader = new MacroSheetReader(excelWorkbook);
    List<MacroSheetDataRow> macroSheetDataRows = reader.ReadExcelDataRows();

    foreach (MacroSheetDataRow dataRow in macroSheetDataRows)
    {
     IRange cell = excelWorkbook.Worksheets[(int)MacroSheetTables.Variables].Range["A" + dataRow.RowNumber];
     cell.Value = RefreshSelectionString(dataRow, changedNamesDictionary);

    }
    excelWorkbook.WorkbookSet.ReleaseLock();
   }
   return true; //carry on with new macro sheet creation
  }

 }
}
