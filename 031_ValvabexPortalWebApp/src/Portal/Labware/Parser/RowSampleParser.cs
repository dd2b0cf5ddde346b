/*
 * Turns each row of a sheet into a sample info by reading the columns the template names, trimming
 * every cell. Rows with an empty sample ID are dropped. The template is fixed at construction, so
 * one parser can read many sheets.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace Valvabex.Portal.Labware.Parser
{
    /// <summary>
    /// Reads one sample a row from a sheet whose first row holds the column names; rows without a
    /// sample ID are skipped.
    /// </summary>
    public class RowSampleParser
    {
        public RowSampleParser(SampleImportTemplate template)
        {
            m_template = template;
        }

        readonly SampleImportTemplate m_template;

        public List<SampleImportInfo> Parse(DataTable sheet)
        {
            var result = new List<SampleImportInfo>();
            foreach (DataRow row in sheet.Rows)
            {
                var sample = new SampleImportInfo
                {
                    LabwareBarcode = Cell(row, m_template.LabwareBarcodeColumn),
                    SampleID = Cell(row, m_template.SampleIDColumn),
                    CatalogNumber = Cell(row, m_template.CatalogNumberColumn),
                    LotNumber = Cell(row, m_template.LotNumberColumn),
                    ExpirationDate = Cell(row, m_template.ExpirationDateColumn),
                    Position = Cell(row, m_template.PositionColumn)
                };
                // A template with no sample ID column makes every ID empty, so Parse then returns
                // an empty list.
                if (sample.SampleID.Length > 0)
                {
                    result.Add(sample);
                }
            }
            return result;
        }

        static string Cell(DataRow row, string column)
        {
            if (string.IsNullOrEmpty(column))
            {
                return "";
            }
            // The check runs for each cell, so a missing column throws on the first row; a sheet
            // with no rows never throws and yields an empty list.
            if (!row.Table.Columns.Contains(column))
            {
                throw new ArgumentException($"Column '{column}' is missing from the sheet");
            }
            // Convert.ToString turns a DBNull cell into an empty string, so blank cells come back
            // as "" and not null.
            return Convert.ToString(row[column]).Trim();
        }
    }
}
