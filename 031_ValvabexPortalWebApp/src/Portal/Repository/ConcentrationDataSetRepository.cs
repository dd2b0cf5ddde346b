/*
 * Stores concentration data sets and queries the sample concentrations under them. Queries filter
 * by assay, import-date range, optional sample IDs and an optional row limit. Filter builds the
 * shared WHERE clause and parameters, and each query adds its own ordering plus a LIMIT only when
 * the limit is positive. GetSampleConcentration pivots targets into columns with one subquery per
 * target, then renames those columns to the target names.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Valvabex.Portal.Model;

namespace Valvabex.Portal.Repository
{
    /// <summary>
    /// Data sets of an assay and the sample concentrations they hold. Date ranges apply to the
    /// import date of the data set; a limit of 0 returns every row.
    /// </summary>
    public class ConcentrationDataSetRepository
    {
        public ConcentrationDataSetRepository(DatabaseContext context)
        {
            m_context = context;
        }

        readonly DatabaseContext m_context;

        public void Add(ConcentrationDataSet dataSet)
        {
            m_context.Execute("INSERT INTO ConcentrationDataSets (ConcentrationDataSetID, AssayID, ImportDate) VALUES (@id, @assay, @date)",
                new Dictionary<string, object> { ["id"] = dataSet.ID, ["assay"] = dataSet.AssayID, ["date"] = dataSet.ImportDate });
        }

        /// <summary>
        /// One row: the number of samples of the assay, then how many of them are deactivated.
        /// </summary>
        public DataTable GetSampleMetadata(Guid assayID)
        {
            // An aggregate without GROUP BY always returns exactly one row, with both counts 0
            // when the assay has no samples. The inner join leaves out data sets that hold no
            // samples.
            return m_context.Query("""
                SELECT COUNT(sc.SampleConcentrationID) AS "NumSamples",
                       COUNT(sc.SampleConcentrationID) FILTER (WHERE sc.IsDeactivated) AS "NumDeactivated"
                FROM ConcentrationDataSets ds
                JOIN SampleConcentrations sc ON sc.ConcentrationDataSetID = ds.ConcentrationDataSetID
                WHERE ds.AssayID = @assay
                """, new Dictionary<string, object> { ["assay"] = assayID });
        }

        public void RemoveForAssay(Guid assayID)
        {
            m_context.Execute("DELETE FROM ConcentrationDataSets WHERE AssayID = @assay", new Dictionary<string, object> { ["assay"] = assayID });
        }

        public DataTable GetSamples(Guid dataSetID)
        {
            return m_context.Query("""
                SELECT SampleConcentrationID AS "SampleConcentrationID", SampleID AS "SampleID", IsDeactivated AS "IsDeactivated"
                FROM SampleConcentrations WHERE ConcentrationDataSetID = @dataSet ORDER BY SampleID
                """, new Dictionary<string, object> { ["dataSet"] = dataSetID });
        }

        public DataTable GetConcentrations(Guid sampleConcentrationID)
        {
            return m_context.Query("""
                SELECT Target AS "Target", Value AS "Value" FROM Concentrations
                WHERE SampleConcentrationID = @id ORDER BY Target
                """, new Dictionary<string, object> { ["id"] = sampleConcentrationID });
        }

        public DataTable GetDistinctSamples(Guid assayID, DateTime from, DateTime to, string[] sampleIDs, int limit)
        {
            var parameters = Filter(assayID, from, to, sampleIDs, limit, out var where);
            // ORDER BY 1 sorts by the first selected column, the sample ID.
            return m_context.Query($"""
                SELECT DISTINCT sc.SampleID AS "SampleID"
                FROM SampleConcentrations sc
                JOIN ConcentrationDataSets ds ON ds.ConcentrationDataSetID = sc.ConcentrationDataSetID
                {where} ORDER BY 1 {(limit > 0 ? "LIMIT @limit" : "")}
                """, parameters);
        }

        /// <summary>
        /// A row for each sample concentration, with a column of values for each target.
        /// </summary>
        public DataTable GetSampleConcentration(Guid assayID, IEnumerable<string> targets, DateTime from, DateTime to,
            string[] sampleIDs, int limit)
        {
            var parameters = Filter(assayID, from, to, sampleIDs, limit, out var where);
            var targetList = targets.ToList();
            var targetColumns = "";
            // Target names enter the SQL only as parameters, with positional aliases. Targets
            // ["A", "B"] become @target0 and @target1, read into columns target0 and target1.
            for (int i = 0; i < targetList.Count; i++)
            {
                parameters["target" + i] = targetList[i];
                // Each subquery yields the sample's value for that target, or NULL when it has
                // none.
                targetColumns += $", (SELECT c.Value FROM Concentrations c WHERE c.SampleConcentrationID = sc.SampleConcentrationID AND c.Target = @target{i}) AS \"target{i}\"";
            }
            var table = m_context.Query($"""
                SELECT sc.SampleConcentrationID AS "SampleConcentrationID", sc.SampleID AS "SampleID",
                       sc.IsDeactivated AS "IsDeactivated", ds.ConcentrationDataSetID AS "DataSetID",
                       ds.ImportDate AS "ImportDate"{targetColumns}
                FROM SampleConcentrations sc
                JOIN ConcentrationDataSets ds ON ds.ConcentrationDataSetID = sc.ConcentrationDataSetID
                {where} ORDER BY sc.SampleID, ds.ImportDate {(limit > 0 ? "LIMIT @limit" : "")}
                """, parameters);
            // Renaming after the query restores the real names, so target1 becomes "B". A target
            // repeated in the list, or one named like another result column, makes the rename
            // throw because DataTable column names must be unique.
            for (int i = 0; i < targetList.Count; i++)
            {
                table.Columns["target" + i].ColumnName = targetList[i];
            }
            return table;
        }

        /// <summary>
        /// BETWEEN includes both ends, so a data set imported exactly at from or at to is included.
        /// </summary>
        static Dictionary<string, object> Filter(Guid assayID, DateTime from, DateTime to, string[] sampleIDs, int limit, out string where)
        {
            where = "WHERE ds.AssayID = @assay AND ds.ImportDate BETWEEN @from AND @to";
            // The limit is always passed, even when the query leaves LIMIT out.
            var parameters = new Dictionary<string, object> { ["assay"] = assayID, ["from"] = from, ["to"] = to, ["limit"] = limit };
            if (sampleIDs != null && sampleIDs.Length > 0)
            {
                where += " AND sc.SampleID = ANY(@sampleIDs)";
                // Only a non-empty array adds this filter; null or empty sampleIDs means every
                // sample ID.
                parameters["sampleIDs"] = sampleIDs;
            }
            return parameters;
        }
    }
}
