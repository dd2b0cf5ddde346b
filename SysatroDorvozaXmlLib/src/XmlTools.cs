using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Serialization;

namespace Sysatro.Dorvoza.XmlLib
{
    /// <summary>
    /// Implemented by serialized classes that must finish their state once the XmlSerializer has
    /// filled their fields.
    /// </summary>
    public interface IDeserializedCallback
    {
        void AfterDeserialized();
    }

    /// <summary>
    /// XmlSerializer round trip of plain data objects to and from XML text.
    /// </summary>
    public static class XmlTools
    {
        /// <summary>
        /// Writes data as indented XML; declaration false leaves out the XML declaration, so the
        /// text can be embedded in another document.
        /// </summary>
        public static string Serialize(object data, bool declaration)
        {
            var serializer = new XmlSerializer(data.GetType());
            var settings = new XmlWriterSettings { Indent = true, OmitXmlDeclaration = !declaration, Encoding = new UTF8Encoding(false) };
            using (var text = new StringWriter())
            {
                using (var writer = XmlWriter.Create(text, settings))
                    serializer.Serialize(writer, data);
                return text.ToString();
            }
        }

        public static T DeSerialize<T>(string xml)
        {
            var serializer = new XmlSerializer(typeof(T));
            using (var reader = new StringReader(xml))
            {
                T data = (T)serializer.Deserialize(reader);
                var callback = data as IDeserializedCallback;
                if (callback != null)
                    callback.AfterDeserialized();
                return data;
            }
        }
    }
}
