/*
 * Turns a workbench model into C# source text in two steps: it first serializes the model through
 * XmlGenerator, then walks that XML. Each XML section becomes statements in one generated member,
 * and Properties splits the Properties section between Init and Final. Generate rebuilds the
 * shared StringBuilder on each call, and Properties, Optional and Line all append to it, so they
 * only work while Generate runs. Value, Str, Bool and Num turn XML attribute strings into C#
 * literals or expressions.
 */
namespace Sysatro.Dorvoza.ModWrk
{
   using Sysatro.Dorvoza.ModFit;
   using Sysatro.Dorvoza.ModLib;
   using Sysatro.Dorvoza.ModSim;
   using System;
   using System.Collections.Generic;
   using System.Globalization;
   using System.Linq;
   using System.Text;
   using System.Xml.Linq;

   ////////////////////////////////////////////////////////////////
   /// <summary>
   /// Writes a workbench model as C# source: a class derived from TWorkModel whose fields are
   /// the model objects, built the static way (TModel.Build reflects the fields). Init sets the
   /// properties, Connect makes the links, Final adds events, observations, correlations and the
   /// values, InitSim and InitFit set the simulator and fitter. It is generated from the model's
   /// XML description, so both hold the same.
   /// </summary>
   ////////////////////////////////////////////////////////////////

   public class CshGenerator
   {
      /// <summary>
      /// Read while walking the XML, and by Properties and Value to tell symbols, externals and
      /// objects apart.
      /// </summary>
      protected TWorkModel model;
      protected string className;
      private StringBuilder code;

      /// <summary>
      /// Passed on to XmlGenerator, so it decides whether default-valued properties reach the XML
      /// and thus the source.
      /// </summary>
      public bool SerializeDefaults { get; set; }

      /// <summary>
      /// Null until Generate has finished.
      /// </summary>
      public string Code { get; protected set; }

      public CshGenerator(TWorkModel model, string className)
      {
         this.model = model;
         this.className = className;
      }

      public virtual void Generate()
      {
         var xml = new XmlGenerator(this.model, "TWorkModel") { SerializeDefaults = this.SerializeDefaults };
         xml.Generate();
         // The XML text is parsed back so each section can be read by element name. Every section
         // read below must exist in it.
         XDocument doc = XDocument.Parse(xml.Code);
         this.code = new StringBuilder();

         Line(0, "// Model " + this.className + ", C# source of a Dorvoza workbench model.");
         foreach (string ns in new[] { "System", "System.Collections.Generic", "Sysatro.Dorvoza.ModLib", "Sysatro.Dorvoza.ModObj",
            "Sysatro.Dorvoza.ModSim", "Sysatro.Dorvoza.ModFit", "Sysatro.Dorvoza.ModWrk", "Sysatro.Dorvoza.NumLib.Fitting" })
         {
            Line(0, "using " + ns + ";");
         }

         Line(0, "");
         Line(0, "public class " + this.className + " : TWorkModel");
         Line(0, "{");
         foreach (XElement obj in doc.Root.Element("Objects").Elements())
         {
            // One field per object, named after the element and typed by its type attribute. For
            // example, element a with type T gives public T a = new T();.
            Line(1, "public " + obj.Attribute("type").Value + " " + obj.Name.LocalName + " = new " + obj.Attribute("type").Value + "();");
         }

         Line(0, "");
         Line(1, "public " + this.className + "()");
         Line(1, "{");
         Line(2, "AppXML = new Dictionary<string, string>();");
         foreach (XElement app in doc.Root.Element("Applications").Elements())
         {
            // The application's child nodes are joined back into raw XML text and stored as one
            // verbatim string.
            string inner = string.Concat(app.Nodes().Select(n => n.ToString()));
            Line(2, "AppXML.Add(" + Str(app.Name.LocalName) + ", " + Str(inner) + ");");
         }

         Line(1, "}");

         Line(0, "");
         Line(1, "public override void Init()");
         Line(1, "{");
         // Only objects with an id attribute get an ID line, and the id is written unquoted as a
         // numeric literal.
         foreach (XElement obj in doc.Root.Element("Objects").Elements().Where(o => o.Attribute("id") != null))
         {
            Line(2, "Objects[" + Str(obj.Name.LocalName) + "].ID = " + obj.Attribute("id").Value + ";");
         }

         // First pass: every property except the plain Double values of symbols, which follow in
         // Final.
         this.Properties(doc, false);
         Line(1, "}");

         Line(0, "");
         Line(1, "public override void Connect()");
         Line(1, "{");
         // Each link becomes Link(source, target), with both names as verbatim strings.
         foreach (XElement link in doc.Root.Element("Links").Elements())
         {
            Line(2, "Link(" + Str(link.Attribute("source").Value) + ", " + Str(link.Attribute("target").Value) + ");");
         }

         Line(1, "}");

         Line(0, "");
         Line(1, "public override void Final()");
         Line(1, "{");
         // These two locals are reused by each event and observation line and by Optional.
         Line(2, "TEvent e;");
         Line(2, "TObservation o;");
         foreach (XElement evt in doc.Root.Element("Events").Elements())
         {
            // Arguments keep this order. nevt goes in as written, while the other five pass
            // through Num, so a tnul of 5 becomes 5.0.
            Line(2, "e = Objects[" + Str(evt.Attribute("object").Value) + "].AddUnitEvent(" + string.Join(", ",
               new[] { "eval", "tnul", "tdur", "tint", "nevt", "udat" }.Select(a => a == "nevt" ? evt.Attribute(a).Value : Num(evt.Attribute(a).Value))) + ");");
            Optional(evt, "e");
         }

         foreach (XElement obs in doc.Root.Element("Observations").Elements())
         {
            Line(2, "o = Variables[" + Str(obs.Attribute("variable").Value) + "].AddObservation(" + Num(obs.Attribute("time").Value) + ", "
               + Num(obs.Attribute("value").Value) + ", true);");
            Line(2, "o.UnitSdev = " + Num(obs.Attribute("sdev").Value) + ";");
            Optional(obs, "o");
         }

         // Both sections share one loop, and the parent name tells them apart. Only Porrelations
         // entries read a fitted attribute; the others pass False.
         foreach (XElement corr in doc.Root.Element("Correlations").Elements().Concat(doc.Root.Element("Porrelations").Elements()))
         {
            bool porrel = corr.Parent.Name == "Porrelations";
            Line(2, "SetCorrelation(" + Str(corr.Attribute("parm1").Value) + ", " + Str(corr.Attribute("parm2").Value) + ", "
               + Num(corr.Attribute("value").Value) + ", " + Bool(porrel.ToString()) + ", "
               + Bool(porrel ? corr.Attribute("fitted").Value : "False") + ");");
         }

         // Second pass: only the Double values of symbols that are not option constants.
         this.Properties(doc, true);
         foreach (XElement item in doc.Root.Element("Plot").Elements())
         {
            // Each Plot child sets the PlotSet property of the same name.
            Line(2, "PlotSet." + item.Name.LocalName + " = " + Value(item) + ";");
         }

         foreach (XElement s in doc.Root.Element("Report").Elements("Slider"))
         {
            // evt is one-based in the XML and zero-based in the source, so evt 1 becomes Evt = 0.
            Line(2, "ReportSet.Sliders.Add(new TSlider { Symbol = Symbols[" + Str(s.Attribute("symbol").Value) + "], Evt = "
               + (int.Parse(s.Attribute("evt").Value) - 1) + ", Log = " + Bool(s.Attribute("log").Value) + ", Min = "
               + Num(s.Attribute("min").Value) + ", Max = " + Num(s.Attribute("max").Value) + " });");
         }

         foreach (XElement o in doc.Root.Element("Report").Elements("Output"))
         {
            Line(2, "ReportSet.Outputs.Add(new TOutval { Symbol = Symbols[" + Str(o.Attribute("symbol").Value) + "] });");
         }

         foreach (XElement note in doc.Root.Element("Notes").Elements())
         {
            string name = note.Attribute("name").Value;
            // An empty name means the model's own notes. Line breaks become CRLF inside the
            // verbatim string, so a\nb is written across two source lines.
            Line(2, (name == "" ? "Notes" : "Objects[" + Str(name) + "].Notes") + " = " + Str(note.Value.Replace("\n", "\r\n")) + ";");
         }

         Line(1, "}");

         Line(0, "");
         Line(1, "public override void InitSim(SimSet settings)");
         Line(1, "{");
         // Each Simulator child sets the same-named property of the settings argument, as the
         // Fitter children do below.
         foreach (XElement item in doc.Root.Element("Simulator").Elements())
         {
            string name = item.Name.LocalName;
            Line(2, "settings." + name + " = " + Value(item) + ";");
         }

         Line(1, "}");

         Line(0, "");
         Line(1, "public override void InitFit(FitSet settings)");
         Line(1, "{");
         foreach (XElement item in doc.Root.Element("Fitter").Elements())
         {
            Line(2, "settings." + item.Name.LocalName + " = " + Value(item) + ";");
         }

         Line(1, "}");
         Line(0, "}");
         this.Code = this.code.ToString();
      }

      // Property assignments: the values (Double) of symbols other than option constants after
      // the events, the others before the links, as ModGenerator sets them.
      private void Properties(XDocument doc, bool values)
      {
         foreach (XElement prop in doc.Root.Element("Properties").Elements())
         {
            string[] parts = prop.Name.LocalName.Split('.');
            string type = prop.Attribute("type").Value;
            string target;
            // Two parts, object.Property, belong to the first pass only. Three parts name a symbol
            // by its first two parts, and the value flag decides its pass.
            if (parts.Length == 2)
            {
               target = "Objects[" + Str(parts[0]) + "]";
               if (values)
               {
                  continue;
               }
            }
            else
            {
               string name = parts[0] + "." + parts[1];
               TSymbol symbol = this.model.Symbols.ContainsKey(name) ? this.model.Symbols[name] : this.model.Externals[name];
               // Option constants stay in the first pass even when their type is Double.
               bool value = type == "Double" && !(symbol is TOptConstant);
               if (value != values)
               {
                  continue;
               }

               // Cast to the symbol's runtime type so its own properties can be set. For name a.b
               // of type T this gives ((T)Symbols[@"a.b"]).
               target = "((" + symbol.GetType().Name + ")" + (this.model.Symbols.ContainsKey(name) ? "Symbols" : "Externals") + "[" + Str(name) + "])";
            }

            // The last part is the property name, giving for example Objects[@"a"].P = value;.
            Line(2, target + "." + parts[parts.Length - 1] + " = " + Value(prop) + ";");
         }
      }

      // C# expression of a value element of the XML description.
      private string Value(XElement item)
      {
         // Chooses by the type attribute. Primitive types become literals, units and substances
         // become construction code, and the listed enum types become Type.member. Anything else
         // becomes a reference to an object or symbol by name.
         string type = item.Attribute("type").Value;
         string value = item.Attribute("value").Value;
         switch (type)
         {
            case "String": return Str(value);
            case "Boolean": return Bool(value);
            case "Int32": return value;
            case "Double": return Num(value);
            case "DateTime": return "TimeUtils.ParseDate(" + Str(value) + ")";
            case "TUnit":
               // Parsed in the current culture, like the numbers Num reads.
               var factor = double.Parse(item.Attribute("factor").Value);
               var ismolar = bool.Parse(item.Attribute("ismolar").Value);
               string quantity = item.Attribute("quantity").Value;
               // An unknown quantity is built from the element's description instead of being
               // looked up.
               TQuantity q = TQuantity.Quantities.ContainsKey(quantity) ? TQuantity.Quantities[quantity] : new TQuantity(quantity, item.Attribute("description").Value);
               return new TUnit(q, value, factor, ismolar).ToSource();
            case "TSubstance": return "new TSubstance(" + Str(value) + ", " + Num(item.Attribute("molweight").Value) + ")";
            case "Preset": return "Preset." + value;
            case "TSystem": return "Sys";
         }

         if (type == "IntMethod" || type == "PeakDetect" || type == "LevelDetect" || type == "FitMethod" || type == "EWeighting" || type == "EGradient")
         {
            return type + "." + value;
         }

         // An object of that name and exact type is referenced as an object. Otherwise the value
         // names a symbol, cast to the type.
         if (this.model.Objects.ContainsKey(value) && this.model.Objects[value].GetType().Name == type)
         {
            return "Objects[" + Str(value) + "]";
         }

         return "(" + type + ")Symbols[" + Str(value) + "]";
      }

      private void Optional(XElement item, string local)
      {
         // Writes exclude and id only when present, assigning them on the local just set, e or o.
         if (item.Attribute("exclude") != null)
         {
            Line(2, local + ".Exclude = " + Bool(item.Attribute("exclude").Value) + ";");
         }

         if (item.Attribute("id") != null)
         {
            Line(2, local + ".ID = " + item.Attribute("id").Value + ";");
         }
      }

      private void Line(int indent, string text)
      {
         // Three spaces per indent level and CRLF line ends, so level 2 gives six leading spaces.
         this.code.Append(' ', indent * 3).Append(text).Append("\r\n");
      }

      private static string Str(string text)
      {
         // Verbatim literal: only quotes need escaping, by doubling, so a"b becomes @"a""b".
         // Backslashes and line breaks pass through unchanged.
         return "@\"" + text.Replace("\"", "\"\"") + "\"";
      }

      private static string Bool(string text)
      {
         // bool.Parse accepts True or False in any letter case and throws on anything else. The
         // output is C#'s lower-case keyword.
         return bool.Parse(text) ? "true" : "false";
      }

      // The XML holds numbers in the current culture; the source takes them invariant.
      private static string Num(string text)
      {
         double value = double.Parse(text);
         // NaN and the infinities have no literal, so they map to the double constants.
         if (double.IsNaN(value)) return "double.NaN";
         if (double.IsPositiveInfinity(value)) return "double.PositiveInfinity";
         if (double.IsNegativeInfinity(value)) return "double.NegativeInfinity";
         // R keeps enough digits to round-trip. A whole number gets .0 so the literal is a double,
         // so 5 becomes 5.0, while 1E+20 and 0.1 stay as they are.
         string s = value.ToString("R", CultureInfo.InvariantCulture);
         return s.Contains(".") || s.Contains("E") ? s : s + ".0";
      }
   }
}
