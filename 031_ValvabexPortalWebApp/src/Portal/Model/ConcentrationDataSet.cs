using System;

namespace Valvabex.Portal.Model
{
    /// <summary>
    /// One import of sample concentrations into an assay.
    /// </summary>
    public class ConcentrationDataSet
    {
        public ConcentrationDataSet(Guid assayID, DateTime importDate)
        {
            ID = Guid.NewGuid();
            AssayID = assayID;
            ImportDate = importDate;
        }

        public Guid ID { get; }
        public Guid AssayID { get; }
        public DateTime ImportDate { get; }
    }
}
