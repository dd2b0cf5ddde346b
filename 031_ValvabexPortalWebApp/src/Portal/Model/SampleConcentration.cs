using System;
using System.Collections.Generic;

namespace Valvabex.Portal.Model
{
    /// <summary>
    /// The concentrations of one sample in a data set, by target. A deactivated record stays
    /// stored but no longer counts as the sample's active result.
    /// </summary>
    public class SampleConcentration
    {
        public Guid ID { get; set; } = Guid.NewGuid();
        public Guid DataSetID { get; set; }
        public string SampleID { get; set; }
        public bool IsDeactivated { get; set; }
        public Dictionary<string, double?> Concentrations { get; set; } = new Dictionary<string, double?>();
    }
}
