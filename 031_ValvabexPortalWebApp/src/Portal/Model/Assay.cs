using System;
using System.Collections.Generic;

namespace Valvabex.Portal.Model
{
    /// <summary>
    /// An assay measures one analyte in the given units, with a concentration for each target.
    /// </summary>
    public class Assay
    {
        public Assay(string name, string analyte, string units, IEnumerable<string> targets)
        {
            ID = Guid.NewGuid();
            Name = name;
            Analyte = analyte;
            Units = units;
            Targets = new List<string>(targets);
        }

        public Guid ID { get; set; }
        public string Name { get; set; }
        public string Analyte { get; set; }
        public string Units { get; set; }
        public List<string> Targets { get; }
    }
}
