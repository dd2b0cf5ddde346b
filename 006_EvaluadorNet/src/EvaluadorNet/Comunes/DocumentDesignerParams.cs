/*
 * Settings Show serializes to XML before starting Excel: document type, connection string, panel
 * flag.
 */
using System.Runtime.Serialization;

namespace EvaluadorNet.Comunes {
	
	 [DataContract]
     public class DocumentDesignerParams {
	     [DataMember]
	     public string TipoDocumento { get; set; }
	     [DataMember]
	     public string ConnectionString { get; set; }
	     [DataMember]
	     public bool MostrarPanel { get; set; }
     }
}
