using System.Collections.Generic;
using System.Xml.Serialization;
using Valvabex.Portal.Template;

namespace Valvabex.Portal.Runs
{
    /// <summary>
    /// How a run's samples are exported: the file format and extension, the file name (run
    /// columns in braces are filled in, e.g. "Run_{SerialNumber}"), header fields taken from the
    /// first sample row, and the sample columns with their headings.
    /// </summary>
    public class RunExportTemplate : ITemplate
    {
        public string Name { get; set; }
        public FileFormat FileFormat { get; set; } = new FileFormat();
        public string FileExtension { get; set; }
        public string Filename { get; set; }
        [XmlArrayItem("Field")]
        public List<ExportColumn> HeaderFields { get; set; } = new List<ExportColumn>();
        [XmlArrayItem("Column")]
        public List<ExportColumn> Columns { get; set; } = new List<ExportColumn>();
    }

    /// <summary>
    /// An export type (OpenXMLWorkbook, CSV, UnicodeText) or "custom": text with the given
    /// delimiter, with or without a heading line.
    /// </summary>
    public class FileFormat
    {
        [XmlText]
        public string Value { get; set; } = "OpenXMLWorkbook";
        [XmlAttribute]
        public string Delimiter { get; set; } = ",";
        [XmlAttribute]
        public bool IncludeHeader { get; set; } = true;
    }

    public class ExportColumn
    {
        [XmlAttribute]
        public string Source { get; set; }
        [XmlAttribute]
        public string Name { get; set; }
    }
}
