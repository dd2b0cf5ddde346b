/*
 * Writes a data row to a sheet, or edits one given old and new rows.
 */
using System.Runtime.CompilerServices;

namespace TalteVan.MacroSheet.IO.Writer
{
    public interface IMacroSheetWriter
    {
        void WriteDataRowToExcelSheet(MacroSheetDataRow dataRow);
        void EditExcelDataRow(MacroSheetDataRow existingDataRow, MacroSheetDataRow newDataRow);
    }
}
