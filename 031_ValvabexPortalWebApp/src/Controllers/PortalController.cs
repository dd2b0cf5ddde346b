/*
 * Lets administrators test and change the database connection settings and lets any portal user
 * read them. TestConnection works only on the posted values, so a candidate setting can be checked
 * before Save writes it through PortalSettingsRepository and audits the change. Load hides the
 * credentials from users who are not administrators.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using Valvabex.Portal.Repository;
using Valvabex.Portal.WebApp.Models;
using Valvabex.Portal.WebApp.Repositories;
using Valvabex.Portal.WebApp.Utils;
using System.Data.SqlClient;

namespace Valvabex.Portal.WebApp.Controllers {

    [Route("api/[controller]")]
    [ApiExplorerSettings(IgnoreApi = false, GroupName = "PortalController")]
    [Authorize(Roles = "ValvabexUsers")]
    public class PortalController : Controller 
    {
        public PortalController(PortalSettingsRepository repo, ILogger<PortalController> logger)
        {
            Repository = repo;
            m_logger = logger;
        }
        private PortalSettingsRepository Repository { get; }
        private readonly ILogger<PortalController> m_logger;

        
        [HttpPost("connectiontester")]
        [Authorize(Roles = "ValvabexAdministrators")]
        public void TestConnection([FromBody] PortalConnectionSettingsDto settingsDto)
        {
            // A null login or password becomes an empty string because
            // SqlConnectionStringBuilder's string properties do not accept null; with
            // UseWindowsAuth set, the integrated login is used instead of them.
            var builder = new SqlConnectionStringBuilder
            {
                DataSource = settingsDto.ServerName,
                InitialCatalog = settingsDto.DatabaseName,
                Password = settingsDto.Password ?? string.Empty,
                UserID = settingsDto.Login ?? string.Empty,
                IntegratedSecurity = settingsDto.UseWindowsAuth
            };
            
            var context = new DatabaseContext(builder.ConnectionString);
            var repo = new SchemaChangeRepository(context);
            // The action returns nothing, so the outcome the client sees depends only on whether
            // TestConnection throws.
            repo.TestConnection();
        }

        [HttpGet("connectionsettings")]
        public PortalConnectionSettingsDto Load()
        {
            var settings = Repository.Load();
            // Login and Password are cleared on the loaded object before it is returned, so only
            // administrators receive credentials; a null result is returned unchanged.
            if (settings != null && !User.IsInRole("ValvabexAdministrators"))
            {
                settings.Login = null;
                settings.Password = null;
            }
            return settings;
        }

        [HttpPut("connectionsettings")]
        [Authorize(Roles = "ValvabexAdministrators")]
        public IActionResult Save([FromBody] PortalConnectionSettingsDto settingsDto)
        {
            Repository.Save(settingsDto);
            // Only the server name goes into the audit entry, never the credentials.
            AuditUtils.Audit(m_logger, User, AuditEvent.PortalSettingsChanged, settingsDto.ServerName);
            return NoContent();
        }
    }
}
