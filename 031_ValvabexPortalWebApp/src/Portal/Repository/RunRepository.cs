/*
 * Persists runs with their sample records and answers the run and consumption queries. The query
 * results are DataTables whose column aliases come from the shared RunColumns and SampleColumns
 * fragments. Save hands the run row and every sample record to the context together as one list of
 * statements, and GetRunByID rebuilds a Run without its samples. The range queries filter on the
 * run's start time. GetKitConsumption serves both consumption reports by switching the comparison
 * against the cartridge run type.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Valvabex.Portal.Model;

namespace Valvabex.Portal.Repository
{
    /// <summary>
    /// Runs, their samples and the consumables they used. Date ranges apply to the start time of
    /// the run; a limit of 0 returns every row.
    /// </summary>
    public class RunRepository
    {
        public RunRepository(DatabaseContext context)
        {
            m_context = context;
        }

        readonly DatabaseContext m_context;

        /// <summary>
        /// Shared select-list fragment with display aliases. It refers to alias r, so any query
        /// using it must name Runs as r.
        /// </summary>
        const string RunColumns = """
            r.RunType AS "RunType", r.StartTime AS "StartTime", r.EndTime AS "EndTime",
            r.InstrumentSerialNumber AS "SerialNumber", r.ProcessingMethodName AS "MethodName",
            r.VariantName AS "VariantName", r.UserName AS "User"
            """;

        /// <summary>
        /// Like RunColumns but over alias s for SampleRecords; InputPosition and OutputPosition are
        /// the stored sample indices.
        /// </summary>
        const string SampleColumns = """
            s.SampleID AS "SampleID", s.KitCatalogNumber AS "CatalogNumber", s.KitLotNumber AS "LotNumber",
            s.KitExpirationDate AS "ExpirationDate", s.InputLabwareBarcode AS "InputLabwareBarcode",
            s.InputSampleBarcode AS "InputSampleBarcode", s.InputSampleIndex AS "InputPosition",
            s.OutputLabwareBarcode AS "OutputLabwareBarcode", s.OutputSampleBarcode AS "OutputSampleBarcode",
            s.OutputSampleIndex AS "OutputPosition"
            """;

        public void Save(Run run)
        {
            // The run insert comes first, ahead of the sample records that carry its ID. Enums are
            // stored as their integer values, and GetRunByID casts them back.
            var statements = new List<KeyValuePair<string, IDictionary<string, object>>>
            {
                Statement("""
                    INSERT INTO Runs (RunID, RunType, RunState, ProcessingMethodName, InstrumentSerialNumber, UserName, VariantName, StartTime, EndTime)
                    VALUES (@id, @type, @state, @method, @serial, @user, @variant, @start, @end)
                    """, new Dictionary<string, object>
                    {
                        ["id"] = run.ID, ["type"] = (int)run.RunType, ["state"] = (int)run.RunState,
                        ["method"] = run.ProcessingMethodName, ["serial"] = run.InstrumentSerialNumber, ["user"] = run.UserName,
                        ["variant"] = run.VariantName, ["start"] = run.StartTime, ["end"] = run.EndTime
                    })
            };
            // One insert per sample record, keyed to this run's ID. Each input and output position
            // is flattened into index, sample barcode and labware barcode columns.
            foreach (var sample in run.SampleRecords)
            {
                statements.Add(Statement("""
                    INSERT INTO SampleRecords (SampleRecordID, RunID, SampleID, KitCatalogNumber, KitLotNumber, KitExpirationDate,
                        InputSampleIndex, InputSampleBarcode, InputLabwareBarcode, OutputSampleIndex, OutputSampleBarcode, OutputLabwareBarcode)
                    VALUES (@id, @run, @sampleID, @catalog, @lot, @expiration, @inIndex, @inSample, @inLabware, @outIndex, @outSample, @outLabware)
                    """, new Dictionary<string, object>
                    {
                        ["id"] = sample.ID, ["run"] = run.ID, ["sampleID"] = sample.SampleID,
                        ["catalog"] = sample.KitCatalogNumber, ["lot"] = sample.KitLotNumber, ["expiration"] = sample.KitExpirationDate,
                        ["inIndex"] = sample.InputPosition.SampleIndex, ["inSample"] = sample.InputPosition.SampleBarcode,
                        ["inLabware"] = sample.InputPosition.LabwareBarcode, ["outIndex"] = sample.OutputPosition.SampleIndex,
                        ["outSample"] = sample.OutputPosition.SampleBarcode, ["outLabware"] = sample.OutputPosition.LabwareBarcode
                    }));
            }
            // All statements go to the context in one call, in list order.
            m_context.Execute(statements);
        }

        /// <summary>
        /// The run without its samples, or null.
        /// </summary>
        public Run GetRunByID(Guid id)
        {
            var table = m_context.Query("""
                SELECT RunType, RunState, ProcessingMethodName, InstrumentSerialNumber, UserName, VariantName, StartTime, EndTime
                FROM Runs WHERE RunID = @id
                """, ById(id));
            if (table.Rows.Count == 0)
            {
                return null;
            }
            var row = table.Rows[0];
            // Columns are read by position, so this mapping must follow the SELECT order. The
            // double cast unboxes the stored integer before converting it to the enum, and a
            // DBNull time becomes null through the as cast.
            return new Run((RunType)(int)row[0])
            {
                ID = id,
                RunState = (RunState)(int)row[1],
                ProcessingMethodName = row[2] as string,
                InstrumentSerialNumber = row[3] as string,
                UserName = row[4] as string,
                VariantName = row[5] as string,
                StartTime = row[6] as DateTime?,
                EndTime = row[7] as DateTime?
            };
        }

        public DataTable GetRuns(DateTime from, DateTime to)
        {
            // Newest runs come first; the Samples column counts each run's records and is 0 for a
            // run without any.
            return m_context.Query($"""
                SELECT r.RunID AS "RunID", r.RunState AS "RunState", {RunColumns},
                       (SELECT COUNT(*) FROM SampleRecords s WHERE s.RunID = r.RunID) AS "Samples"
                FROM Runs r WHERE r.StartTime BETWEEN @from AND @to ORDER BY r.StartTime DESC
                """, Range(from, to));
        }

        /// <summary>
        /// The samples of the runs in the range, with their run; optionally only the given sample
        /// IDs and run types.
        /// </summary>
        public DataTable GetRuns(string[] sampleIDs, DateTime from, DateTime to, IEnumerable<RunType> runTypes, int limit)
        {
            var parameters = Range(from, to);
            var where = "WHERE r.StartTime BETWEEN @from AND @to";
            // Null or empty sampleIDs applies no sample filter.
            if (sampleIDs != null && sampleIDs.Length > 0)
            {
                where += " AND s.SampleID = ANY(@sampleIDs)";
                parameters["sampleIDs"] = sampleIDs;
            }
            // Null run types means every type. A non-null but empty list matches no run, since ANY
            // over an empty array is never true.
            if (runTypes != null)
            {
                where += " AND r.RunType = ANY(@runTypes)";
                parameters["runTypes"] = runTypes.Select(t => (int)t).ToArray();
            }
            // Always passed; the query adds LIMIT only for a positive limit.
            parameters["limit"] = limit;
            // Rows are ordered newest run first and, within a run, by output position.
            return m_context.Query($"""
                SELECT {SampleColumns}, {RunColumns}
                FROM SampleRecords s JOIN Runs r ON r.RunID = s.RunID
                {where} ORDER BY r.StartTime DESC, s.OutputSampleIndex {(limit > 0 ? "LIMIT @limit" : "")}
                """, parameters);
        }

        public DataTable GetVariantVariables(Guid runID)
        {
            return m_context.Query("""
                SELECT RunID AS "RunID", Name AS "Name", Value AS "Value" FROM VariantVariables WHERE RunID = @id ORDER BY Name
                """, ById(runID));
        }

        public DataTable GetTipTypeCounts(Guid runID)
        {
            return m_context.Query("""
                SELECT RunID AS "RunID", TipType AS "TipType", Count AS "Count" FROM TipTypeCounts WHERE RunID = @id ORDER BY TipType
                """, ById(runID));
        }

        public DataTable GetSampleRecordsFlatten(Guid runID)
        {
            // Sample columns only, without the run's columns, ordered by output position.
            return m_context.Query($"""
                SELECT s.SampleRecordID AS "SampleRecordID", s.RunID AS "RunID", {SampleColumns}
                FROM SampleRecords s WHERE s.RunID = @id ORDER BY s.OutputSampleIndex
                """, ById(runID));
        }

        /// <summary>
        /// The samples of the run, each with the run's own columns.
        /// </summary>
        public DataTable GetSampleRecordsFlattenComplete(Guid runID)
        {
            return m_context.Query($"""
                SELECT {SampleColumns}, {RunColumns}
                FROM SampleRecords s JOIN Runs r ON r.RunID = s.RunID WHERE s.RunID = @id ORDER BY s.OutputSampleIndex
                """, ById(runID));
        }

        /// <summary>
        /// Samples run on cartridges, by kit catalog and lot number.
        /// </summary>
        public DataTable GetMaxwellCartridgeConsumption(DateTime from, DateTime to)
        {
            // "=" keeps only cartridge runs.
            return GetKitConsumption(from, to, "=");
        }

        /// <summary>
        /// Samples of all other run types, by kit catalog and lot number.
        /// </summary>
        public DataTable GetCatalogSampleConsumption(DateTime from, DateTime to)
        {
            // "<>" keeps every run type except Cartridge. With the two types defined, that means
            // plate runs: Cartridge is 0, so the condition reads RunType <> 0.
            return GetKitConsumption(from, to, "<>");
        }

        public DataTable GetTipConsumption(DateTime from, DateTime to)
        {
            // Tip counts are summed per tip type across all runs started in the range.
            return m_context.Query("""
                SELECT t.TipType AS "TipType", SUM(t.Count) AS "Count"
                FROM TipTypeCounts t JOIN Runs r ON r.RunID = t.RunID
                WHERE r.StartTime BETWEEN @from AND @to GROUP BY t.TipType ORDER BY t.TipType
                """, Range(from, to));
        }

        /// <summary>
        /// runTypeComparison becomes part of the SQL text, so it must be a comparison operator; the
        /// two callers pass only "=" or "&lt;&gt;".
        /// </summary>
        DataTable GetKitConsumption(DateTime from, DateTime to, string runTypeComparison)
        {
            var parameters = Range(from, to);
            parameters["cartridge"] = (int)RunType.Cartridge;
            // Counts samples per kit catalog and lot number; ORDER BY 1, 2 sorts by catalog, then
            // lot.
            return m_context.Query($"""
                SELECT s.KitCatalogNumber AS "CatalogNumber", s.KitLotNumber AS "LotNumber", COUNT(*) AS "Count"
                FROM SampleRecords s JOIN Runs r ON r.RunID = s.RunID
                WHERE r.RunType {runTypeComparison} @cartridge AND r.StartTime BETWEEN @from AND @to
                GROUP BY s.KitCatalogNumber, s.KitLotNumber ORDER BY 1, 2
                """, parameters);
        }

        /// <summary>
        /// Returns a new dictionary on each call, so callers can add parameters to it.
        /// </summary>
        static Dictionary<string, object> Range(DateTime from, DateTime to)
        {
            return new Dictionary<string, object> { ["from"] = from, ["to"] = to };
        }

        static Dictionary<string, object> ById(Guid id)
        {
            return new Dictionary<string, object> { ["id"] = id };
        }

        /// <summary>
        /// Pairs a statement with its parameters in the shape Execute takes for a batch.
        /// </summary>
        static KeyValuePair<string, IDictionary<string, object>> Statement(string sql, IDictionary<string, object> parameters)
        {
            return new KeyValuePair<string, IDictionary<string, object>>(sql, parameters);
        }
    }
}
