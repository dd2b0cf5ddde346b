/*
 * Links a sample concentration ID to its sample ID with a deactivation flag.
 */
namespace Valvabex.Portal.WebApp.Models
{
    public class SampleDto
    {
        public string SampleConcentrationID { get; set; }
        public string SampleID { get; set; }
        public bool IsDeactivated { get; set; }
    }
}
