/*
 * Reports three versions: the application's file version, the latest schema version from the
 * schema-change records, and the SQL Server version. Each report also logs these versions together
 * with the portal connection settings and host environment details. A second endpoint zips the
 * logs and streams the zip back, with creation serialized across requests.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;
using Valvabex.Portal.Repository;
using Valvabex.Portal.WebApp.Models;
using Valvabex.Portal.WebApp.Repositories;
using Valvabex.Portal.WebApp.Utils;

namespace Valvabex.Portal.WebApp.Controllers
{
    [Route("api/[controller]")]
    [ApiExplorerSettings(IgnoreApi = false, GroupName = nameof(VersionController))]
    [Authorize(Roles = "ValvabexUsers")]
    public class VersionController : Controller
    {
        /// <summary>
        /// Static so that all controller instances share it, letting only one log zip be created
        /// and opened at a time.
        /// </summary>
        private static readonly object ExportLock = new object();
        private readonly ILogger m_logger;
        private readonly IConfiguration m_configuration;

        public VersionController(PortalSettingsRepository repo, ILogger<VersionController> logger, IConfiguration config)
        {
            Repository = repo;
            m_logger = logger;
            m_configuration = config;
        }

        private PortalSettingsRepository Repository { get; }

        [HttpGet]
        public VersionModel Load()
        {
            VersionModel result = new VersionModel();

            result.SoftwareVersion = GetAppVersion();
            PortalConnectionSettingsDto connectionSettings = Repository.Load();
            var context = new DatabaseContext(connectionSettings.BuildConnectionString());
            var changeRepo = new SchemaChangeRepository(context);
            var table = changeRepo.GetSqlServerVersion();
            // Last throws if there are no schema-change records. Ordering is by PortalVersion
            // only, and OrderBy is stable, so among records with equal PortalVersion the last one
            // GetAll returned wins, whatever its PortalRevision.
            var change = changeRepo.GetAll().OrderBy(v => v.PortalVersion).Last();
            result.SchemaVersion = $"{change.PortalVersion}.{change.PortalRevision}";
            // Uses the first cell of the first row, so an empty result table throws here.
            result.DatabaseVersion = $"{table.Rows[0].ItemArray[0]}";
            // Runs on every Load call, so each version request writes the whole block to the log.
            LogSystemInfo(connectionSettings, result);

            return result;
        }

        private void LogSystemInfo(PortalConnectionSettingsDto portal, VersionModel versions)
        {
            m_logger.LogInformation(
                "########################### System Information - Begin");
            m_logger.LogInformation($"SoftwareVersion: {versions.SoftwareVersion}");
            m_logger.LogInformation($"SchemaVersion: {versions.SchemaVersion}");
            m_logger.LogInformation($"DatabaseVersion: {versions.DatabaseVersion}");
            m_logger.LogInformation($"PortalServerName: {portal.ServerName}");
            m_logger.LogInformation($"PortalDatabaseName: {portal.DatabaseName}");
            m_logger.LogInformation($"PortalLogin: {portal.Login}");
            m_logger.LogInformation($"PortalUseWindowsAuth: {portal.UseWindowsAuth}");
            m_logger.LogInformation($"Is64BitOperatingSystem: {Environment.Is64BitOperatingSystem}");
            m_logger.LogInformation($"Is64BitProcess: {Environment.Is64BitProcess}");
            m_logger.LogInformation($"MachineName: {Environment.MachineName}");
            m_logger.LogInformation($"OSVersion: {Environment.OSVersion}");
            m_logger.LogInformation($"UserDomainName: {Environment.UserDomainName}");
            m_logger.LogInformation($"UserName: {Environment.UserName}");
            m_logger.LogInformation($"Version: {Environment.Version}");
            m_logger.LogInformation(
                "########################### System Information - End");
        }

        private static string GetAppVersion()
        {
            var assembly = Assembly.GetExecutingAssembly();

            // Application Version
            var fileVersionInfo = FileVersionInfo.GetVersionInfo(assembly.Location);
            // FileVersion is null when the assembly has no version resource, and then
            // SoftwareVersion is null.
            var version = fileVersionInfo.FileVersion;
            return version;
        }


        [HttpPost("logexporter")]
        public IActionResult ExportLogs()
        {
            // The lock covers zip creation and opening the stream; sending the file happens after
            // the action returns, outside the lock.
            lock (ExportLock)
            {
                string filename = LogZipFile.Create(m_configuration);
                // The stream is given to the FileStreamResult, which disposes it after writing the
                // response.
                FileStream stream = new FileStream(filename, FileMode.OpenOrCreate);
                FileStreamResult result = File(stream, @"application/zip", Path.GetFileName(filename));
                return result;
            }
        }
    }
}
