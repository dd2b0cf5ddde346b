using System.IO;
using System.Runtime.Serialization;
using System.Xml;

namespace JalreRex.Commons.Services
{
    /// <summary>
    /// Writes an object as XML with the DataContractSerializer, so a DataContractSerializer of the
    /// same type reads it back.
    /// </summary>
    public static class XmlSerializationService
    {
        /// <summary>
        /// Creates the folder of the path when it is missing and overwrites the file.
        /// </summary>
        public static void Serialize<T>(string path, T obj)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            using (var writer = XmlWriter.Create(path, new XmlWriterSettings { Indent = true }))
                new DataContractSerializer(typeof(T)).WriteObject(writer, obj);
        }
    }
}
