using Valvabex.Portal.Template;
using Valvabex.Portal.WebApp.Models;

namespace Valvabex.Portal.Labware
{
    /// <summary>
    /// Names the sheet column of each field of a sample placed on labware; a field whose column
    /// is not named stays empty.
    /// </summary>
    public class SampleImportTemplate : ITemplate
    {
        public string Name { get; set; }
        public string LabwareBarcodeColumn { get; set; }
        public string SampleIDColumn { get; set; }
        public string CatalogNumberColumn { get; set; }
        public string LotNumberColumn { get; set; }
        public string ExpirationDateColumn { get; set; }
        public string PositionColumn { get; set; }
    }

    /// <summary>
    /// A sample read from a sheet: the fields that a new plate takes.
    /// </summary>
    public class SampleImportInfo : LabwareSampleDto
    {
    }
}
