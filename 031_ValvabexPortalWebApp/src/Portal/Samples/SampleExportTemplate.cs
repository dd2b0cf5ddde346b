using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using Valvabex.Portal.Model;
using Valvabex.Portal.Template;

namespace Valvabex.Portal.Samples
{
    /// <summary>
    /// The sample columns to show or export, and the run types whose samples are taken (all when
    /// none is named).
    /// </summary>
    public class SampleExportTemplate : ITemplate
    {
        public string Name { get; set; }
        [XmlArrayItem("Column")]
        public List<string> Columns { get; set; } = new List<string>();
        [XmlArrayItem("RunType")]
        public List<string> RunTypes { get; set; } = new List<string>();

        public IEnumerable<RunType> ToRunTypes()
        {
            return RunTypes.Count == 0
                ? Enum.GetValues<RunType>()
                : RunTypes.Select(t => Enum.Parse<RunType>(t, true)).ToArray();
        }
    }
}
