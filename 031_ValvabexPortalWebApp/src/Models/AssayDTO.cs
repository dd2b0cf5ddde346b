/*
 * Carries one assay's ID, name, units, analyte, two sample counts and its target names as plain
 * properties.
 */
namespace Valvabex.Portal.WebApp.Models
{
    public class AssayDto
    {
        public string ID { get; set; }
        public string Name { get; set; }
        public string Units { get; set; }
        public string Analyte { get; set; }       
        public int NumSamples {get;set;}
        public int NumActiveSamples { get; set; }
        public string[] Targets { get; set; }
    }
}
