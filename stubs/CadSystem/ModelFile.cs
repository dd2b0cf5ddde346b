// Part of the CAD system stand-in: reads and writes its documents as plain text files, one item
// a line (type, custom properties, features, dimensions, components, stored streams).
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using SolidWorks.Interop.swconst;

namespace SolidWorks.Interop.sldworks
{
    /// <summary>
    /// Writes a document as tab-separated text lines (its type, custom properties, features with
    /// their dimensions, assembly components and Base64-encoded stored streams) and rebuilds a part
    /// or assembly from those lines; ReadProperties reads only the property lines, and where keys
    /// repeat regardless of case the last one is kept.
    /// </summary>
    public static class ModelFile
    {
        public static void Write(ModelDoc2 doc, string path)
        {
            var sb = new StringBuilder();
            sb.AppendLine("TYPE\t" + (doc is AssemblyDoc ? "ASSEMBLY" : "PART"));
            foreach (var p in doc.Properties) sb.AppendLine("PROP\t" + p.Key + "\t" + p.Value);
            foreach (var f in doc.Features)
            {
                sb.AppendLine("FEAT\t" + f.Name + "\t" + f.TypeName + "\t" + (f.Suppressed ? 1 : 0));
                foreach (var d in f.Dimensions)
                    sb.AppendLine("DIM\t" + f.Name + "\t" + d.Name + "\t" + d.ParamType + "\t" + d.SystemValue.ToString("R", CultureInfo.InvariantCulture));
            }
            if (doc is AssemblyDoc asm)
                foreach (var c in asm.Components) sb.AppendLine("COMP\t" + c.GetPathName() + "\t" + (c.IsSuppressed() ? 1 : 0) + "\t" + (c.Hidden ? 1 : 0));
            foreach (var s in doc.Storages) sb.AppendLine("STORE\t" + s.Key + "\t" + Convert.ToBase64String(s.Value));
            File.WriteAllText(path, sb.ToString());
        }

        internal static ModelDoc2 Read(SldWorks app, string path)
        {
            var lines = File.ReadAllLines(path).Select(l => l.Split('\t')).ToList();
            ModelDoc2 doc = lines.Any(l => l[0] == "TYPE" && l[1] == "ASSEMBLY") ? (ModelDoc2)new AssemblyDoc(app, path) : new PartDoc(app, path);
            foreach (var l in lines)
            {
                switch (l[0])
                {
                    case "PROP": doc.Properties[l[1]] = l[2]; break;
                    case "FEAT": doc.AddFeature(l[1], l[2]).Suppressed = l[3] == "1"; break;
                    case "DIM": doc.AddDimension(l[2], l[1], double.Parse(l[4], CultureInfo.InvariantCulture), (swDimensionParamType_e)int.Parse(l[3])); break;
                    case "COMP":
                        var c = ((AssemblyDoc)doc).AddComponent(l[1]);
                        c.Suppressed = l[2] == "1";
                        c.Hidden = l[3] == "1";
                        break;
                    case "STORE": doc.Storages[l[1]] = Convert.FromBase64String(l[2]); break;
                }
            }
            return doc;
        }

        /// <summary>The custom properties of a document file, read without opening it.</summary>
        public static System.Collections.Generic.Dictionary<string, string> ReadProperties(string path)
        {
            return File.ReadAllLines(path).Select(l => l.Split('\t')).Where(l => l[0] == "PROP")
                .GroupBy(l => l[1], StringComparer.OrdinalIgnoreCase).ToDictionary(g => g.Key, g => g.Last()[2], StringComparer.OrdinalIgnoreCase);
        }
    }
}
