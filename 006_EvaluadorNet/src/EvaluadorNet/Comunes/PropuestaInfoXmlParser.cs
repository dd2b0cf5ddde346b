/*
 * Writes and reads PropuestaInfo.xml, a small file naming a proposal's id and its requirements and
 * budget documents; the writer creates the elements whose tags the reader later looks up by name.
 */
using System.IO;
using System.Text;
using System.Xml;

namespace EvaluadorNet.Comunes
{
    public class PropuestaInfoXmlParser {
        public void CrearCarpetaPropuestaInfo(string propuestaId, string directorioPropuestas, string rutaDocumentoRequisitos, string rutaDocPresupuesto) {
            // Placed in the requirements document's folder under directorioPropuestas: "C:\P" with
            // "abc\req.xlsx" gives "C:\P\abc\PropuestaInfo.xml".
            var xmlFilePath = directorioPropuestas + Path.DirectorySeparatorChar + Path.GetDirectoryName(rutaDocumentoRequisitos) + Path.DirectorySeparatorChar + PaquetesConst.NombreArchivoPropuestaInfo;
            var v = new XmlTextWriter(xmlFilePath, Encoding.UTF8) {
                Formatting = Formatting.Indented
            };
            v.WriteStartDocument(true);
            v.WriteStartElement("Propuesta");
            v.WriteStartElement("PropuestaId");
            v.WriteString(propuestaId);
            v.WriteEndElement();
            v.WriteStartElement(PaquetesConst.DocumentoRequisitosTag);
            // Only file names are stored, not the paths given.
            v.WriteString(Path.GetFileName(rutaDocumentoRequisitos));
            v.WriteEndElement();
            v.WriteStartElement(PaquetesConst.DocumentoPresupuestoTag);
            v.WriteString(Path.GetFileName(rutaDocPresupuesto));
            v.WriteEndElement();
            v.WriteEndElement();
            v.WriteEndDocument();
            v.Flush();
            v.Close();
        }

        public string ObtenerPropuestaDocumentoRequisitos(string directorioPropuesta, string docName)
        {
            var doc = new XmlDocument();
            // With a null resolver, external entities and DTDs referenced by the file are not
            // fetched.
            doc.XmlResolver = null;
            doc.Load(directorioPropuesta + Path.DirectorySeparatorChar + PaquetesConst.NombreArchivoPropuestaInfo);
            // docName must name a direct child of the root, such as DocumentoRequisitosTag or
            // DocumentoPresupuestoTag.
            return doc.DocumentElement != null ? doc.DocumentElement.SelectSingleNode(docName).InnerText : null;
        }
    }
}
