/*
 * Checks the database connection, reports the server's version string and lists the applied schema
 * changes in the order they were recorded.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Valvabex.Portal.Model;

namespace Valvabex.Portal.Repository
{
    public class SchemaChangeRepository
    {
        public SchemaChangeRepository(DatabaseContext context)
        {
            m_context = context;
        }

        readonly DatabaseContext m_context;

        /// <summary>
        /// Throws when the server can't be reached or refuses the login.
        /// </summary>
        public void TestConnection()
        {
            // The result is discarded; only whether the query succeeds matters.
            m_context.Query("SELECT 1");
        }

        public DataTable GetSqlServerVersion()
        {
            return m_context.Query("SELECT version()");
        }

        public IEnumerable<SchemaChange> GetAll()
        {
            var table = m_context.Query("SELECT PortalVersion, PortalRevision, ScriptName FROM SchemaChanges ORDER BY SchemaChangeID");
            // Convert.ToInt32 accepts whatever numeric type the version columns use.
            return table.Rows.Cast<DataRow>().Select(row => new SchemaChange
            {
                PortalVersion = Convert.ToInt32(row[0]),
                PortalRevision = Convert.ToInt32(row[1]),
                ScriptName = (string)row[2]
            }).ToList();
        }
    }
}
