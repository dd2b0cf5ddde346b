/*
 * Holds the name, analyte, units and target names given for a new assay.
 */
namespace Valvabex.Portal.WebApp.Models
{
    public class NewAssayDto
    {
        public string Name { get; set; }
        public string Analyte { get; set; }
        public string Units { get; set; }
        public string[] Targets { get; set; }
    }
}
