/*
 * Stores XML templates of one type T as files in a folder named by configuration, with the config
 * key picked through FolderKeys by T. Uploads are checked by deserializing them before they are
 * written, objects are serialized with XmlSerializer, and loads turn file text back into T with
 * DTD processing prohibited. Reads, opens and deletes resolve names through GetFullPath, which
 * keeps them under the folder, while writes reject names containing invalid file-name characters.
 * The folder setting is looked up again on each access, not cached.
 */
using Valvabex.Portal.Concentration;
using Valvabex.Portal.Labware;
using Valvabex.Portal.Runs;
using Valvabex.Portal.Samples;
using Valvabex.Portal.Template;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Configuration;
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Xml.Serialization;

namespace Valvabex.Portal.WebApp.Repositories
{
    public class TemplateRepository<T> where T: class, ITemplate
    {
        public TemplateRepository(IConfiguration config)
        {
            m_config = config;
        }

        /// <summary>
        /// A T without an entry in FolderKeys throws KeyNotFoundException here.
        /// </summary>
        private string Folder => m_config[FolderKeys[typeof(T)]];

        public void Save(IFormFile requestFile)
        {
            using (var fileStream = requestFile.OpenReadStream())
            using (var streamReader = new StreamReader(fileStream))
            {
                var xml = streamReader.ReadToEnd();
                // Verification runs before writing, so content that fails to deserialize never
                // reaches disk; this Save relies only on the throw.
                VerifyXml(xml);
                Save(requestFile.FileName, xml);
            }
        }
        
        /// <summary>
        /// The file must already exist; the caller owns the returned stream and must dispose it.
        /// </summary>
        public FileStream CreateFileStream(string filename)
        {
            var fullpath = GetFullPath(filename);
            var fileStream = new FileStream(fullpath, FileMode.Open, FileAccess.Read, FileShare.Read);
            return fileStream;
        }

        public void Save(string filename, T obj)
        {
            var xml = ToXml(obj);
            Save(filename, xml);
        }

        private void Save(string filename, string xml)
        {
            // Path.GetInvalidFileNameChars includes '/', so a name such as "a/b.xml" is rejected
            // and the file lands directly in Folder; an existing file of that name is overwritten.
            var indexOfInvalidChar = filename.IndexOfAny(Path.GetInvalidFileNameChars());
            if (indexOfInvalidChar >= 0)
            {
                throw new ArgumentException("Invalid file name");
            }

            if (!Directory.Exists(Folder))
            {
                Directory.CreateDirectory(Folder);
            }

            var fullpath = Path.Combine(Folder, filename);
            File.WriteAllText(fullpath, xml);
        }

        public T Load(string filename)
        {
            // A missing folder yields null, the default for a class T, instead of an exception; a
            // missing file inside an existing folder still throws from File.ReadAllText.
            if (!Directory.Exists(Folder))
            {
                return default(T);
            }

            var fullpath = GetFullPath(filename);
            var text = File.ReadAllText(fullpath);
            var obj = FromXml(text);
            return obj;
        }

        public IEnumerable<TemplateInfo> LoadAll()
        {
            var items = new List<TemplateInfo>();
            if (!Directory.Exists(Folder))
            {
                return items;
            }

            // Each file in the folder is read; a read error escapes, because only deserialization
            // sits inside the try block.
            var filenames = Directory.GetFiles(Folder, "*.*");
            foreach (var filename in filenames)
            {
                var text = File.ReadAllText(filename);
                try
                {
                    var obj = FromXml(text);
                    var fname = Path.GetFileName(filename);
                    // Only the bare file name is kept, so the caller can pass it back to Load,
                    // Delete or CreateFileStream.
                    items.Add(new TemplateInfo { Filename = fname, Name = obj.Name });
                }
                catch (Exception ex)
                {
                    // A file that fails to deserialize is logged and skipped, so one bad file
                    // doesn't empty the whole list.
                    Console.WriteLine(string.Format("Could not load: {0} ({1})", filename, ex.Message));
                }
            }

            return items;
        }

        public void Delete(string filename)
        {
            var fullpath = GetFullPath(filename);
            if (!File.Exists(fullpath))
            {
                // The exception carries the name as given, not the resolved path.
                throw new FileNotFoundException(filename);
            }
            File.Delete(fullpath);
        }

        private string GetFullPath(string filename)
        {
            var folder = Folder;
            // An empty folder setting falls back to the current directory, and GetFullPath
            // resolves ".." segments.
            var baseFolder = Path.GetFullPath(string.IsNullOrEmpty(folder) ? "." : folder);
            var fullpath = Path.GetFullPath(Path.Combine(baseFolder, filename));
            // The trailing separator stops a sibling such as /data/tpl2 from passing a check
            // against /data/tpl; with base /data/tpl, the name "../x.xml" resolves to /data/x.xml,
            // lacks the prefix /data/tpl/, and throws.
            var prefix = baseFolder.EndsWith(Path.DirectorySeparatorChar.ToString())
                ? baseFolder
                : baseFolder + Path.DirectorySeparatorChar;
            if (!fullpath.StartsWith(prefix, StringComparison.Ordinal))
            {
                throw new ArgumentException("Invalid file name");
            }
            return fullpath;
        }

        private static string ToXml(T def)
        {
            var serializer = new XmlSerializer(typeof(T));
            using (var writer = new StringWriter())
            {
                serializer.Serialize(writer, def);
                return writer.ToString();
            }
        }

        private static T FromXml(string text)
        {
            var serializer = new XmlSerializer(typeof(T));
            // With DTDs prohibited and no resolver, any document containing a DOCTYPE throws
            // XmlException, and no external resource is fetched.
            var settings = new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null };
            using (var reader = new StringReader(text))
            using (var xmlReader = XmlReader.Create(reader, settings))
            {
                var obj = (T)serializer.Deserialize(xmlReader);
                return obj;
            }
        }

        /// <summary>
        /// Any parse or deserialize failure becomes an ArgumentException whose message carries the
        /// original error text.
        /// </summary>
        private static T VerifyXml(string xml)
        {
            try
            {
                return FromXml(xml);
            }
            catch (Exception ex)
            {
                throw new ArgumentException("Invalid file format: " + ex.Message);
            }
        }

        readonly IConfiguration m_config;

        /// <summary>
        /// Only these four template types have a folder key; each maps to the configuration key
        /// read by Folder.
        /// </summary>
        static readonly Dictionary<Type, string> FolderKeys = new Dictionary<Type, string>()
        {
           { typeof(ConcentrationImportTemplate), "ConcentrationImportTemplateFolder" },
           { typeof(RunExportTemplate), "RunExportTemplateFolder" },
           { typeof(SampleExportTemplate), "SampleExportTemplateFolder" },
           { typeof(Valvabex.Portal.Labware.SampleImportTemplate), "SampleImportTemplateFolder" },
        };
    }

    public class TemplateInfo
    {
        public string Filename { get; set; }
        public string Name { get; set; }
    }
}
