using System;
using System.Data;
using Valvabex.Portal.Model;

namespace Valvabex.Portal.WebApp.Utils
{
    public static class DataTableTransformer
    {
        /// <summary>
        /// Replaces the stored numbers of the RunType column with the names of the run types.
        /// </summary>
        public static void TransformRunType(DataTable table)
        {
            var numbers = table.Columns["RunType"];
            var names = table.Columns.Add("RunTypeName", typeof(string));
            foreach (DataRow row in table.Rows)
            {
                row[names] = row[numbers] is DBNull ? (object)DBNull.Value : ((RunType)Convert.ToInt32(row[numbers])).ToString();
            }
            var ordinal = numbers.Ordinal;
            table.Columns.Remove(numbers);
            names.ColumnName = "RunType";
            names.SetOrdinal(ordinal);
        }
    }
}
