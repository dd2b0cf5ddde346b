/*
 * Writes MacroSheetDataRow values into columns A to E of the variables sheet, either appending at
 * the first free row or overwriting an existing row; both paths hold the workbook set lock while
 * touching cells.
 */
namespace TalteVan.MacroSheet.IO.Writer
{
    public class MacroSheetWriter : IMacroSheetWriter
    {
        private readonly SpreadsheetGear.IWorkbook _activeWorkbook;

        public MacroSheetWriter(SpreadsheetGear.IWorkbook adminWorkbook)
        {
            _activeWorkbook = adminWorkbook;
        }

        public void WriteDataRowToExcelSheet(MacroSheetDataRow dataRow)
        {
            _activeWorkbook.WorkbookSet.GetLock();

            var variablesSheet = _activeWorkbook.Worksheets[1];
            // The end scan stops at the first of three consecutive empty rows, so a new row lands
            // just after the last used row even when single blank rows exist above it.
            var emptyRow = MacroSheetHandlingBasics.GetEmptyRowFromVariablesSheet(variablesSheet);
            
            variablesSheet.Range["A" + emptyRow].Value = dataRow.ObjectName;
            variablesSheet.Range["B" + emptyRow].Value = dataRow.ObjectType;
            variablesSheet.Range["C" + emptyRow].Value = dataRow.ObjectValue;
            variablesSheet.Range["D" + emptyRow].Value = dataRow.ObjectReadOnlyValue;
            variablesSheet.Range["E" + emptyRow].Value = dataRow.ObjectValueType;
            
            _activeWorkbook.WorkbookSet.ReleaseLock();
        }

        public void EditExcelDataRow(MacroSheetDataRow existingDataRow, MacroSheetDataRow newDataRow)
        {
            _activeWorkbook.WorkbookSet.GetLock();
            
            var variablesSheet = _activeWorkbook.Worksheets[1];
            // Only the row number of existingDataRow is used; all five cell values come from
            // newDataRow, and neither the row type nor the selection string is written.
            variablesSheet.Range["A" + existingDataRow.RowNumber].Value = newDataRow.ObjectName;
            variablesSheet.Range["B" + existingDataRow.RowNumber].Value = newDataRow.ObjectType;
            variablesSheet.Range["C" + existingDataRow.RowNumber].Value = newDataRow.ObjectValue;
            variablesSheet.Range["D" + existingDataRow.RowNumber].Value = newDataRow.ObjectReadOnlyValue;
            variablesSheet.Range["E" + existingDataRow.RowNumber].Value = newDataRow.ObjectValueType;
            
            _activeWorkbook.WorkbookSet.ReleaseLock();
        }
    }
}
