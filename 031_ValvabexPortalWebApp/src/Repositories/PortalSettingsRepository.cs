using System.IO;
using System.Text.Json;
using Microsoft.Extensions.Configuration;
using Valvabex.Portal.WebApp.Models;

namespace Valvabex.Portal.WebApp.Repositories
{
    /// <summary>
    /// The portal database's connection settings, kept as JSON in the file named by the setting
    /// PortalSettingsFile. Until settings are saved, the PortalConnectionSettings section of the
    /// configuration holds them.
    /// </summary>
    public class PortalSettingsRepository
    {
        public PortalSettingsRepository(IConfiguration config)
        {
            m_config = config;
        }

        readonly IConfiguration m_config;
        static readonly object FileLock = new object();

        string FilePath => m_config["PortalSettingsFile"];

        public PortalConnectionSettingsDto Load()
        {
            lock (FileLock)
            {
                if (File.Exists(FilePath))
                {
                    return JsonSerializer.Deserialize<PortalConnectionSettingsDto>(File.ReadAllText(FilePath));
                }
            }
            return m_config.GetSection("PortalConnectionSettings").Get<PortalConnectionSettingsDto>();
        }

        public void Save(PortalConnectionSettingsDto settings)
        {
            lock (FileLock)
            {
                File.WriteAllText(FilePath, JsonSerializer.Serialize(settings));
            }
        }
    }
}
