/*
 * Reads macro sheet data rows, either one by ushort row number or all.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace TalteVan.MacroSheet.IO.Reader
{
    public interface IMacroSheetReader
    {
        MacroSheetDataRow ReadExcelDataRow(ushort rowNumber);
        List<MacroSheetDataRow> ReadExcelDataRows();
    }
}
