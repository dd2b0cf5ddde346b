using System.Collections.Generic;
using System.Xml.Serialization;
using Valvabex.Portal.Template;

namespace Valvabex.Portal.Concentration
{
    /// <summary>
    /// Says which sheet columns hold the sample ID and the concentration of each target, e.g.
    /// &lt;Target Name="DNA" Column="DNA (ng/uL)"/&gt;.
    /// </summary>
    public class ConcentrationImportTemplate : ITemplate
    {
        public string Name { get; set; }
        public string SampleIDColumn { get; set; }
        [XmlArrayItem("Target")]
        public List<TargetColumn> Targets { get; set; } = new List<TargetColumn>();
    }

    public class TargetColumn
    {
        [XmlAttribute]
        public string Name { get; set; }
        [XmlAttribute]
        public string Column { get; set; }
    }
}
