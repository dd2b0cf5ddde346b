/*
 * Pairs a DataTable of rows with column names and a row-limit-exceeded flag.
 */
using System.Data;

namespace Valvabex.Portal.WebApp.Models
{
    public class DataTableDto
    {
        public string[] ColumnNames { get; set; }
        public DataTable Rows { get; set; }
        public bool RowLimitExceeded { get; set; }
    }
}
