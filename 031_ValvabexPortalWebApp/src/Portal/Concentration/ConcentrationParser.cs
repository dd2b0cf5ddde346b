/*
 * Turns a sheet of samples into one ImportData per row, with concentrations keyed by the
 * template's target names. Every required column is checked before any row is read. Rows with a
 * blank sample ID are dropped, blank cells become null, and text that is not a number stops the
 * whole parse.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;

namespace Valvabex.Portal.Concentration
{
    /// <summary>
    /// Reads one sample a row from a sheet whose first row holds the column names. Rows without a
    /// sample ID are skipped; an empty concentration cell gives no value.
    /// </summary>
    public class ConcentrationParser
    {
        /// <summary>
        /// The template is ignored here; every call returns a new parser.
        /// </summary>
        public static ConcentrationParser Create(ConcentrationImportTemplate template)
        {
            return new ConcentrationParser();
        }

        public List<ImportData> Parse(DataTable sheet, ConcentrationImportTemplate template)
        {
            // Checking all columns first means a missing column throws ArgumentException before
            // any row is read.
            RequireColumn(sheet, template.SampleIDColumn);
            foreach (var target in template.Targets)
            {
                RequireColumn(sheet, target.Column);
            }

            var result = new List<ImportData>();
            foreach (DataRow row in sheet.Rows)
            {
                // Convert.ToString turns DBNull into an empty string, so rows with a null sample
                // ID are skipped as well.
                var sampleID = Convert.ToString(row[template.SampleIDColumn]).Trim();
                if (sampleID.Length == 0)
                {
                    continue;
                }
                var data = new ImportData { SampleID = sampleID };
                foreach (var target in template.Targets)
                {
                    var text = Convert.ToString(row[target.Column]).Trim();
                    // Parsing with the invariant culture makes the result independent of the
                    // machine's locale. Text that is not a number throws FormatException and ends
                    // the parse. If two targets share a name, the later one overwrites the
                    // earlier.
                    data.Concentrations[target.Name] = text.Length == 0 ? (double?)null : double.Parse(text, CultureInfo.InvariantCulture);
                }
                result.Add(data);
            }
            return result;
        }

        static void RequireColumn(DataTable sheet, string column)
        {
            if (!sheet.Columns.Contains(column))
            {
                throw new ArgumentException($"Column '{column}' is missing from the sheet");
            }
        }
    }

    public class ImportData
    {
        public string SampleID { get; set; }
        /// <summary>
        /// A null value means the cell was empty.
        /// </summary>
        public Dictionary<string, double?> Concentrations { get; } = new Dictionary<string, double?>();
    }
}
