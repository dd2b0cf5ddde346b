/*
 * Groups software, schema and database version strings in one object.
 */
namespace Valvabex.Portal.WebApp.Models
{
    public class VersionModel
    {
        public string SoftwareVersion { get; set; }
        public string SchemaVersion { get; set; }
        public string DatabaseVersion { get; set; }
    }
}
