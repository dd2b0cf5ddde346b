using System;

namespace Valvabex.Portal.Model
{
    /// <summary>
    /// A sample processed in a run: the kit it used and where it came from and went to.
    /// </summary>
    public class SampleRecord
    {
        public Guid ID { get; set; } = Guid.NewGuid();
        public string SampleID { get; set; }
        public string KitLotNumber { get; set; }
        public string KitCatalogNumber { get; set; }
        public DateTime? KitExpirationDate { get; set; }
        public SamplePosition InputPosition { get; } = new SamplePosition();
        public SamplePosition OutputPosition { get; } = new SamplePosition();
    }

    public class SamplePosition
    {
        public int SampleIndex { get; set; }
        public string SampleBarcode { get; set; }
        public string LabwareBarcode { get; set; }
    }
}
