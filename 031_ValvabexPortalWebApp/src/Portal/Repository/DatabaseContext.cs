using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using Npgsql;

namespace Valvabex.Portal.Repository
{
    /// <summary>
    /// The portal's database. It is kept in PostgreSQL: the server, database, login and password
    /// of the SQL Server connection string that the settings build are read back into an Npgsql
    /// connection string. A server written "host,port" keeps its port.
    /// </summary>
    public class DatabaseContext
    {
        public DatabaseContext(string connectionString)
        {
            var settings = new SqlConnectionStringBuilder(connectionString);
            var server = settings.DataSource.Split(',');
            var builder = new NpgsqlConnectionStringBuilder
            {
                Host = server[0],
                Database = settings.InitialCatalog,
                Username = settings.UserID,
                Password = settings.Password
            };
            if (server.Length > 1)
            {
                builder.Port = int.Parse(server[1]);
            }
            ConnectionString = builder.ConnectionString;
        }

        public string ConnectionString { get; }

        /// <summary>
        /// Runs a query; columns keep the names and types that the query gives them.
        /// </summary>
        public DataTable Query(string sql, IDictionary<string, object> parameters = null)
        {
            using (var connection = Open())
            using (var command = CreateCommand(connection, null, sql, parameters))
            using (var reader = command.ExecuteReader())
            {
                var table = new DataTable();
                for (int i = 0; i < reader.FieldCount; i++)
                {
                    table.Columns.Add(reader.GetName(i), reader.GetFieldType(i));
                }
                var values = new object[reader.FieldCount];
                while (reader.Read())
                {
                    reader.GetValues(values);
                    table.Rows.Add(values);
                }
                return table;
            }
        }

        public int Execute(string sql, IDictionary<string, object> parameters)
        {
            using (var connection = Open())
            using (var command = CreateCommand(connection, null, sql, parameters))
            {
                return command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Runs the statements in one transaction: all are stored or none.
        /// </summary>
        public void Execute(IEnumerable<KeyValuePair<string, IDictionary<string, object>>> statements)
        {
            using (var connection = Open())
            using (var transaction = connection.BeginTransaction())
            {
                foreach (var statement in statements)
                {
                    using (var command = CreateCommand(connection, transaction, statement.Key, statement.Value))
                    {
                        command.ExecuteNonQuery();
                    }
                }
                transaction.Commit();
            }
        }

        NpgsqlConnection Open()
        {
            var connection = new NpgsqlConnection(ConnectionString);
            connection.Open();
            return connection;
        }

        static NpgsqlCommand CreateCommand(NpgsqlConnection connection, NpgsqlTransaction transaction, string sql,
            IDictionary<string, object> parameters)
        {
            var command = new NpgsqlCommand(sql, connection, transaction);
            if (parameters != null)
            {
                foreach (var parameter in parameters)
                {
                    command.Parameters.AddWithValue(parameter.Key, parameter.Value ?? DBNull.Value);
                }
            }
            return command;
        }
    }
}
