/*
 * Loads the first sheet of a workbook file into a DataTable named after that sheet. The first row
 * of the used range gives the column names, and every cell below it becomes a string.
 */
using System.Data;
using System.Globalization;
using ClosedXML.Excel;

namespace Valvabex.Portal.WebApp.Utils
{
    public static class FileReader
    {
        /// <summary>
        /// The first sheet of a workbook: its first used row names the columns, the rows below
        /// are the data, each cell as text.
        /// </summary>
        public static DataTable LoadExcelFile(string path)
        {
            using (var workbook = new XLWorkbook(path))
            {
                var sheet = workbook.Worksheet(1);
                var table = new DataTable(sheet.Name);
                // A sheet with no used cells returns a table with a name but no columns or rows.
                var range = sheet.RangeUsed();
                if (range == null)
                {
                    return table;
                }
                for (int column = 1; column <= range.ColumnCount(); column++)
                {
                    // The header comes from the first row of the used range, which need not be
                    // sheet row 1. Names are trimmed, and a repeated name makes DataTable throw.
                    table.Columns.Add(range.Cell(1, column).GetString().Trim());
                }
                for (int row = 2; row <= range.RowCount(); row++)
                {
                    var values = new object[table.Columns.Count];
                    for (int column = 1; column <= values.Length; column++)
                    {
                        // Every cell is stored as its invariant-culture text, so a number 1.5
                        // becomes "1.5" whatever the server culture; the row width is always the
                        // header width.
                        values[column - 1] = range.Cell(row, column).Value.ToString(CultureInfo.InvariantCulture);
                    }
                    table.Rows.Add(values);
                }
                return table;
            }
        }
    }
}
