/*
 * Describes one run through string fields for user, serial number, times, method, variant and run
 * type, plus three DataTables.
 */
using System.Data;

namespace Valvabex.Portal.WebApp.Models
{
    public class RunDto
    {
        public string ID { get; set; }
        public string User { get; set; }
        public string SerialNumber { get; set; }
        public string StartDateTime { get; set; }
        public string EndDateTime { get; set; }
        public string MethodName { get; set; }
        public string VariantName { get; set; }
        public string RunType { get; set; }

        /// <summary>
        /// These tables hold variables, tip counts and samples; their columns come from whatever
        /// code fills them.
        /// </summary>
        public DataTable VariableTable { get; set; }
        public DataTable TipCountTable { get; set; }
        public DataTable SampleTable { get; set; }
    }
}
