/*
 * Keeps SQL Server connection parts as separate properties and builds an ADO.NET connection string
 * from them on demand through SqlConnectionStringBuilder.
 */
using System.Data.SqlClient;

namespace Valvabex.Portal.WebApp.Models
{
    public class PortalConnectionSettingsDto
    {
        // Expose just parts of the connection string to discourage
        // arbitrary connection string api access.
        public string ServerName { get; set; }
        public string DatabaseName { get; set; }
        public string Login { get; set; }
        public string Password { get; set; }
        public bool UseWindowsAuth { get; set; }

        public string BuildConnectionString()
        {
            // A null login or password is passed as an empty string, and with UseWindowsAuth true
            // the builder sets Integrated Security so the Windows identity is used.
            var csBuilder = new SqlConnectionStringBuilder
            {
                DataSource = ServerName,
                InitialCatalog = DatabaseName,
                Password = Password ?? string.Empty,
                UserID = Login ?? string.Empty,
                IntegratedSecurity = UseWindowsAuth
            };
            return csBuilder.ConnectionString;
        }
    }
}
