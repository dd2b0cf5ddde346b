/*
 * Small extension helpers: they turn a DataTable into a DataTableDto with its column names, read
 * one cell as an int, and make a string usable as a file name.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using Valvabex.Portal.WebApp.Models;

namespace Valvabex.Portal.WebApp.Utils
{
    public static class Extensions
    {
        public static DataTableDto ToDto(this DataTable table)
        {
            return new DataTableDto
            {
                ColumnNames = table.Columns.Cast<DataColumn>().Select(c => c.ColumnName).ToArray(),
                Rows = table
            };
        }

        public static int GetInt(this DataTable table, int row, int column)
        {
            // Convert.ToInt32 throws on DBNull and rounds a double to even, so 2.5 gives 2 and 3.5
            // gives 4.
            return Convert.ToInt32(table.Rows[row][column]);
        }

        /// <summary>
        /// Replaces each character that a file name can't hold, here or on Windows, with '_'.
        /// </summary>
        public static string ToSafeFilename(this string name)
        {
            // The Windows characters are added because GetInvalidFileNameChars on Linux lists only
            // '/' and '\0'; for example "a/b:c" becomes "a_b_c".
            var invalid = Path.GetInvalidFileNameChars().Concat("<>:\"/\\|?*").ToArray();
            return new string(name.Select(c => invalid.Contains(c) ? '_' : c).ToArray());
        }
    }
}
