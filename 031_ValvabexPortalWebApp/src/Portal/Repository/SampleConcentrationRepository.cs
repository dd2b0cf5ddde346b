/*
 * Reads and writes sample concentration records: a sample ID in a data set with a deactivation
 * flag and a set of target values. Reads map rows by position through ToSampleConcentrations and
 * don't load the values. Add writes the record and its values together. ActivateOnly keeps one
 * active record per sample and assay.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Valvabex.Portal.Model;

namespace Valvabex.Portal.Repository
{
    public class SampleConcentrationRepository
    {
        public SampleConcentrationRepository(DatabaseContext context)
        {
            m_context = context;
        }

        readonly DatabaseContext m_context;

        /// <summary>
        /// Shared head of the reads. It ends at the alias sc, so appended clauses start with a
        /// space and may add a join before WHERE.
        /// </summary>
        const string Columns = """
            SELECT sc.SampleConcentrationID, sc.ConcentrationDataSetID, sc.SampleID, sc.IsDeactivated
            FROM SampleConcentrations sc
            """;

        /// <summary>
        /// The record without its concentrations, or null.
        /// </summary>
        public SampleConcentration GetByID(Guid id)
        {
            var table = m_context.Query(Columns + " WHERE sc.SampleConcentrationID = @id", new Dictionary<string, object> { ["id"] = id });
            // FirstOrDefault gives null when no row matches.
            return ToSampleConcentrations(table).FirstOrDefault();
        }

        /// <summary>
        /// The active records of an assay, without their concentrations.
        /// </summary>
        public List<SampleConcentration> GetActiveForAssay(Guid assayID)
        {
            // The join reaches the data set to filter by assay; deactivated records are left out.
            var table = m_context.Query(Columns + """
                 JOIN ConcentrationDataSets ds ON ds.ConcentrationDataSetID = sc.ConcentrationDataSetID
                WHERE ds.AssayID = @assay AND NOT sc.IsDeactivated
                """, new Dictionary<string, object> { ["assay"] = assayID });
            return ToSampleConcentrations(table);
        }

        /// <summary>
        /// Stores a new record with its concentrations.
        /// </summary>
        public void Add(SampleConcentration sample)
        {
            var statements = new List<KeyValuePair<string, IDictionary<string, object>>>
            {
                new KeyValuePair<string, IDictionary<string, object>>(
                    "INSERT INTO SampleConcentrations (SampleConcentrationID, ConcentrationDataSetID, SampleID, IsDeactivated) VALUES (@id, @dataSet, @sampleID, @deactivated)",
                    new Dictionary<string, object> { ["id"] = sample.ID, ["dataSet"] = sample.DataSetID, ["sampleID"] = sample.SampleID, ["deactivated"] = sample.IsDeactivated })
            };
            // One insert per target value, each keyed to the record's ID, so the record insert has
            // to stay first in the list.
            foreach (var concentration in sample.Concentrations)
            {
                statements.Add(new KeyValuePair<string, IDictionary<string, object>>(
                    "INSERT INTO Concentrations (SampleConcentrationID, Target, Value) VALUES (@id, @target, @value)",
                    new Dictionary<string, object> { ["id"] = sample.ID, ["target"] = concentration.Key, ["value"] = concentration.Value }));
            }
            m_context.Execute(statements);
        }

        /// <summary>
        /// Stores the deactivation flag of an existing record.
        /// </summary>
        public void Save(SampleConcentration sample)
        {
            // Only the flag is written; the sample ID, data set and values stay as stored.
            m_context.Execute("UPDATE SampleConcentrations SET IsDeactivated = @deactivated WHERE SampleConcentrationID = @id",
                new Dictionary<string, object> { ["id"] = sample.ID, ["deactivated"] = sample.IsDeactivated });
        }

        /// <summary>
        /// Makes the given record the only active one among the assay's records of the sample.
        /// </summary>
        public void ActivateOnly(Guid assayID, Guid sampleConcentrationID, string sampleID)
        {
            // Every record of the sample in the assay is updated: the given ID gets false and all
            // others true. With records X, Y and Z and id Y, only Y stays active; an id outside
            // that set deactivates all of them.
            m_context.Execute("""
                UPDATE SampleConcentrations sc SET IsDeactivated = (sc.SampleConcentrationID <> @id)
                FROM ConcentrationDataSets ds
                WHERE ds.ConcentrationDataSetID = sc.ConcentrationDataSetID AND ds.AssayID = @assay AND sc.SampleID = @sampleID
                """, new Dictionary<string, object> { ["id"] = sampleConcentrationID, ["assay"] = assayID, ["sampleID"] = sampleID });
        }

        static List<SampleConcentration> ToSampleConcentrations(DataTable table)
        {
            // Reads by position in the order of Columns, so a change to that select list needs a
            // matching change here.
            return table.Rows.Cast<DataRow>().Select(row => new SampleConcentration
            {
                ID = (Guid)row[0],
                DataSetID = (Guid)row[1],
                SampleID = (string)row[2],
                IsDeactivated = (bool)row[3]
            }).ToList();
        }
    }
}
