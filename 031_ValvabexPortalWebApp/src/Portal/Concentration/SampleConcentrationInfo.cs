using System.Collections.Generic;

namespace Valvabex.Portal.Concentration
{
    /// <summary>
    /// A parsed sample as the client reviews it before storing: its concentrations by target, the
    /// active record it would replace, and whether it is to be stored active.
    /// </summary>
    public class SampleConcentrationInfo
    {
        public string SampleID { get; set; }
        public Dictionary<string, double?> Concentrations { get; set; } = new Dictionary<string, double?>();
        public string ExistingSampleConcentrationID { get; set; }
        public bool IsActive { get; set; } = true;
    }
}
