/*
 * Builds an export from run rows in three parts. The first is a sample table with the template's
 * columns in order. The second is an optional name-value header table filled from the first row.
 * The third is a file name whose placeholders are filled from that same row. Each call overwrites
 * all three properties.
 */
using System;
using System.Data;
using System.Linq;
using System.Text.RegularExpressions;

namespace Valvabex.Portal.Runs
{
    /// <summary>
    /// Builds the tables and the file name of a run export from the run's sample rows.
    /// </summary>
    public class RunExportTemplateProcessor
    {
        public string Filename { get; private set; }
        /// <summary>
        /// Null when the template has no header fields.
        /// </summary>
        public DataTable HeaderTable { get; private set; }
        public DataTable SampleTable { get; private set; }

        public void ProcessSourceData(DataTable source, RunExportTemplate template)
        {
            var first = source.Rows.Cast<DataRow>().FirstOrDefault();

            SampleTable = new DataTable("Samples");
            foreach (var column in template.Columns)
            {
                // Each column keeps its source column's type; a missing source column throws
                // before any row is copied.
                SampleTable.Columns.Add(column.Name, SourceColumn(source, column.Source).DataType);
            }
            foreach (DataRow row in source.Rows)
            {
                SampleTable.Rows.Add(template.Columns.Select(c => row[c.Source]).ToArray());
            }

            HeaderTable = null;
            if (template.HeaderFields.Count > 0)
            {
                HeaderTable = new DataTable("Header");
                HeaderTable.Columns.Add("Name");
                HeaderTable.Columns.Add("Value");
                foreach (var field in template.HeaderFields)
                {
                    // Called only to check that the column exists, so a bad header field throws
                    // even when there are no rows.
                    SourceColumn(source, field.Source);
                    // With no rows, every header value is empty.
                    HeaderTable.Rows.Add(field.Name, first == null ? "" : Convert.ToString(first[field.Source]));
                }
            }

            // Each {Name} is replaced by the first row's value in that column, so
            // "Run_{SerialNumber}" becomes "Run_" followed by the serial number. With no rows,
            // placeholders become empty and are not checked. A null template file name gives "".
            Filename = Regex.Replace(template.Filename ?? "", @"\{(\w+)\}",
                m => first == null ? "" : Convert.ToString(first[SourceColumn(source, m.Groups[1].Value)]));
        }

        static DataColumn SourceColumn(DataTable source, string name)
        {
            return source.Columns[name] ?? throw new ArgumentException($"The run has no column '{name}'");
        }
    }
}
