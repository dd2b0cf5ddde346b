/*
 * Reads and writes assays, mapping between the Assay object and its table row, with the targets
 * stored in an array column. Lookups return the first matching row as an Assay, or null. Add and
 * Update share one parameter set, so both statements must keep the same parameter names.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Valvabex.Portal.Model;

namespace Valvabex.Portal.Repository
{
    public class AssayRepository
    {
        public AssayRepository(DatabaseContext context)
        {
            m_context = context;
        }

        readonly DatabaseContext m_context;
        /// <summary>
        /// Shared select list. It ends with a space so a WHERE clause can be appended directly, and
        /// its column names are the ones ToAssay reads.
        /// </summary>
        const string AssayColumns = "SELECT AssayID, Name, Analyte, Units, Targets FROM Assays ";

        public Assay GetAssayByName(string name)
        {
            return ToAssay(m_context.Query(AssayColumns + "WHERE Name = @name", new Dictionary<string, object> { ["name"] = name }));
        }

        public Assay GetAssayByID(Guid id)
        {
            return ToAssay(m_context.Query(AssayColumns + "WHERE AssayID = @id", new Dictionary<string, object> { ["id"] = id }));
        }

        public DataTable GetAssaysAsTable()
        {
            // The targets array is joined into a comma-separated string so the table can show it
            // as plain text; quoted aliases keep the column names' case.
            return m_context.Query("""
                SELECT AssayID AS "ID", Name AS "Name", Analyte AS "Analyte", Units AS "Units",
                       array_to_string(Targets, ',') AS "Targets"
                FROM Assays ORDER BY Name
                """);
        }

        public void Add(Assay assay)
        {
            m_context.Execute("INSERT INTO Assays (AssayID, Name, Analyte, Units, Targets) VALUES (@id, @name, @analyte, @units, @targets)",
                Parameters(assay));
        }

        public void Update(Assay assay)
        {
            m_context.Execute("UPDATE Assays SET Name = @name, Analyte = @analyte, Units = @units, Targets = @targets WHERE AssayID = @id",
                Parameters(assay));
        }

        public void Remove(Guid id)
        {
            m_context.Execute("DELETE FROM Assays WHERE AssayID = @id", new Dictionary<string, object> { ["id"] = id });
        }

        static Dictionary<string, object> Parameters(Assay assay)
        {
            // Targets goes in as an array to match the array column; ToAssay casts it back to
            // string[].
            return new Dictionary<string, object>
            {
                ["id"] = assay.ID,
                ["name"] = assay.Name,
                ["analyte"] = assay.Analyte,
                ["units"] = assay.Units,
                ["targets"] = assay.Targets.ToArray()
            };
        }

        static Assay ToAssay(DataTable table)
        {
            // No match yields null, not an exception.
            if (table.Rows.Count == 0)
            {
                return null;
            }
            var row = table.Rows[0];
            // Only the first row is used; if names repeat, which assay comes back depends on the
            // database's row order.
            return new Assay(row["Name"] as string, row["Analyte"] as string, row["Units"] as string, (string[])row["Targets"])
            {
                ID = (Guid)row["AssayID"]
            };
        }
    }
}
