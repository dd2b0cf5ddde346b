namespace Valvabex.Portal.Model
{
    /// <summary>
    /// A schema script applied to the portal database.
    /// </summary>
    public class SchemaChange
    {
        public int PortalVersion { get; set; }
        public int PortalRevision { get; set; }
        public string ScriptName { get; set; }
    }
}
