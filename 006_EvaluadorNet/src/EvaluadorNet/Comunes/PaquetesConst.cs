/*
 * Names and extensions for proposal packages, plus a helper that returns a file's last two
 * extensions.
 */
using System.IO;

namespace EvaluadorNet.Comunes
{
    public class PaquetesConst {
        public const string NombreArchivoPropuestaInfo = "PropuestaInfo.xml";
        public const string PaqueteBasesExt = ".bco.zip";
        public const string PaquetePropuestaEx = ".pro.zip";

        public const string DocumentoRequisitosTag = "DocumentoRequisitos";
        public const string DocumentoPresupuestoTag = "DocumentoPresupuesto";

        /// <summary>
        /// "oferta.pro.zip" gives ".pro" + ".zip" = ".pro.zip"; a name with one extension, such as
        /// "a.zip", gives ".zip".
        /// </summary>
        public static string ObtenerDobleExtension(string nombreArchivo)
        {
            var ext = Path.GetExtension(nombreArchivo);
            ext = Path.GetExtension(Path.GetFileNameWithoutExtension(nombreArchivo)) + ext;
            return ext;
        }
    }
}
