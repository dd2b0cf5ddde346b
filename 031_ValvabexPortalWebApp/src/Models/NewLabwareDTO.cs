/*
 * Describes labware by ID and type, plus a sample list in which each entry carries its own labware
 * barcode, sample ID, catalog and lot numbers, expiration date and position.
 */
using System.Collections.Generic;

namespace Valvabex.Portal.WebApp.Models
{
    public class NewLabwareDto
    {
        public string ID { get; set; }
        public string LabwareType { get; set; }
        public List<LabwareSampleDto> Samples { get; set; }
    }

    public class LabwareSampleDto
    {
        public string LabwareBarcode { get; set; }
        public string SampleID { get; set; }
        public string CatalogNumber { get; set; }
        public string LotNumber { get; set; }
        public string ExpirationDate { get; set; }
        public string Position { get; set; }
    }
}
