/*
 * Serializes a workbench model into indented XML text whose root element is the class name, and
 * leaves the result in Code. Generate walks the model one section at a time: each helper appends
 * elements under a section element made by Add, and values go through AddValue, which picks their
 * text form and type attribute. Unless SerializeDefaults is set, values are compared with those of
 * a freshly created default instance, and only those that differ are written. Events are converted
 * by writing them through their objects, so Generate ends with model.Reset. The doc field is
 * rebuilt on every call.
 */
namespace Sysatro.Dorvoza.ModWrk
{
   using Sysatro.Dorvoza.ModFit;
   using Sysatro.Dorvoza.ModLib;
   using Sysatro.Dorvoza.ModSim;
   using System;
   using System.Collections.Generic;
   using System.Globalization;
   using System.IO;
   using System.Linq;
   using System.Reflection;
   using System.Xml;

   ////////////////////////////////////////////////////////////////
   /// <summary>
   /// Writes a workbench model as the XML description that ModGenerator reads: objects, their
   /// properties (each symbol's Props), links, events (in the units of the event constants),
   /// correlations, observations, plot and report settings, simulator and fitter settings,
   /// notes and application sections.
   /// </summary>
   ////////////////////////////////////////////////////////////////

   public class XmlGenerator
   {
      protected TWorkModel model;
      /// <summary>
      /// Used as the root element name, so it must be a valid XML name, or CreateElement throws.
      /// </summary>
      protected string className;
      /// <summary>
      /// Created only in Generate; every helper, through Add, needs it set first.
      /// </summary>
      private XmlDocument doc;

      /// <summary>With false, properties that still have the value of a new object are left out.</summary>
      public bool SerializeDefaults { get; set; }

      /// <summary>The generated text.</summary>
      public string Code { get; protected set; }

      public XmlGenerator(TWorkModel model, string className)
      {
         this.model = model;
         this.className = className;
      }

      public virtual void Generate()
      {
         this.doc = new XmlDocument();
         XmlElement root = this.doc.CreateElement(this.className);
         this.doc.AppendChild(root);

         XmlElement objects = Add(root, "Objects");
         XmlElement properties = Add(root, "Properties");
         foreach (TObject obj in this.model.Objects.Values)
         {
            // System objects get no entry under Objects, but their properties are still written.
            if (!(obj is TSystem))
            {
               // An object's name becomes an element name, so it must be a valid XML name.
               XmlElement e = Add(objects, obj.Name);
               e.SetAttribute("type", obj.GetType().Name);
               e.SetAttribute("id", obj.ID.ToString());
            }

            this.GenerateProperties(properties, obj);
         }

         XmlElement links = Add(root, "Links");
         foreach (Link link in this.model.Links)
         {
            XmlElement e = Add(links, "Link");
            e.SetAttribute("source", link.source.Name);
            e.SetAttribute("target", link.target.Name);
         }

         this.GenerateEvents(Add(root, "Events"));
         this.GenerateCorrelations(Add(root, "Correlations"), this.model.Corr, false);
         this.GenerateCorrelations(Add(root, "Porrelations"), this.model.Porr, true);
         this.GenerateObservations(Add(root, "Observations"));
         // Plot settings are compared member by member with a new TPlotSet.
         this.GenerateMembers(Add(root, "Plot"), "", this.model.PlotSet, new TPlotSet());
         this.GenerateReport(Add(root, "Report"));

         XmlElement simulator = Add(root, "Simulator");
         SimSet settings = this.model.Simulator.Settings;
         foreach (string name in new[] { "Xres", "Xerr", "Yerr", "dXfac", "dXint", "pSS", "IntMethod" })
         {
            // A fixed list of simulator settings; any that are null are skipped by AddValue.
            this.AddValue(simulator, name, ReflectionHelper.GetMember(settings, name));
         }

         // Tries each named static Preset in turn. If settings.Preset is equivalent to one, for
         // example Preset.Fitting, a single element is written with value "Fitting" and type
         // "Preset".
         string preset = new[] { "Standard", "Profiling", "Fitting" }
            .FirstOrDefault(p => ((Preset)typeof(Preset).GetProperty(p).GetValue(null, null)).IsEquivalent(settings.Preset));
         if (preset != null)
         {
            this.AddValue(simulator, "Preset", preset, "Preset");
         }
         else
         {
            // No named preset matches, so every preset member is written under the "Preset."
            // prefix; a null defaults object means no member is left out.
            this.GenerateMembers(simulator, "Preset.", settings.Preset, null);
         }

         this.GenerateMembers(simulator, "Profile.", settings.Profile, new Profile());
         this.GenerateMembers(Add(root, "Fitter"), "", this.model.Fitter.Settings, new FitSet());
         this.GenerateNotes(Add(root, "Notes"));

         XmlElement apps = Add(root, "Applications");
         if (this.model.AppXML != null)
         {
            foreach (var app in this.model.AppXML)
            {
               // InnerXml parses each application value as an XML fragment, so malformed text
               // throws here.
               Add(apps, app.Key).InnerXml = app.Value;
            }
         }

         // Writing the events through the objects left their event constants changed.
         this.model.Reset();

         // Omitting the declaration makes Code start directly with the root element.
         var settingsXml = new XmlWriterSettings { Indent = true, OmitXmlDeclaration = true };
         using (var text = new StringWriter())
         {
            using (XmlWriter writer = XmlWriter.Create(text, settingsXml))
            {
               this.doc.Save(writer);
            }

            this.Code = text.ToString();
         }
      }

      // Object and symbol properties ///////////////////////////////

      private void GenerateProperties(XmlElement parent, TObject obj)
      {
         // The defaults come from the object's own runtime type, so every object type needs a
         // parameterless constructor. Reflect is run on it before its Symbols and Externals are
         // read below.
         TObject defaults = obj is TSystem ? new TSystem() : (TObject)Activator.CreateInstance(obj.GetType());
         defaults.Reflect();

         // The substance is written whenever it is set, whatever SerializeDefaults says; its
         // molecular weight is written in round-trip form.
         if (obj.Substance != null)
         {
            XmlElement e = Add(parent, obj.Name + ".Substance");
            e.SetAttribute("value", obj.Substance.Name);
            e.SetAttribute("type", "TSubstance");
            e.SetAttribute("molweight", obj.Substance.MolWeight.ToString("R"));
         }

         foreach (string name in new[] { "Interactant", "EventObject" })
         {
            object value = ReflectionHelper.GetMember(obj, name);
            // Because Equal never matches symbols or objects, a non-null Interactant or
            // EventObject is always written.
            if (this.SerializeDefaults || !Equal(value, ReflectionHelper.GetMember(defaults, name)))
            {
               this.AddValue(parent, obj.Name + "." + name, value);
            }
         }

         foreach (TSymbol symbol in obj.Symbols.Values.Concat(obj.Externals.Values))
         {
            TSymbol def = null;
            // A symbol is looked up first among the default's Symbols, then its Externals. If it
            // is in neither, def stays null and all of its Props are written.
            if (!defaults.Symbols.TryGetValue(symbol.Name, out def))
            {
               defaults.Externals.TryGetValue(symbol.Name, out def);
            }

            foreach (string prop in symbol.Props)
            {
               object value = PropValue(symbol, prop);
               // Each element is named by the symbol's full name plus the property name.
               if (this.SerializeDefaults || def == null || !Equal(value, PropValue(def, prop)))
               {
                  this.AddValue(parent, symbol.FullName + "." + prop, value);
               }
            }
         }
      }

      // A parameter's unit is written as its own unit, without the one of its scaler.
      private static object PropValue(TSymbol symbol, string prop)
      {
         if (prop == "Unit" && symbol is TParameter)
         {
            return ((TParameter)symbol).BaseUnit;
         }

         return ReflectionHelper.GetMember(symbol, prop);
      }

      // Writes the public fields and properties of a settings object.
      private void GenerateMembers(XmlElement parent, string prefix, object settings, object defaults)
      {
         const BindingFlags flags = BindingFlags.Public | BindingFlags.Instance;
         // Public fields, plus public properties that are writable and have no index parameters;
         // read-only properties and indexers are skipped.
         IEnumerable<MemberInfo> members = settings.GetType().GetFields(flags).Cast<MemberInfo>()
            .Concat(settings.GetType().GetProperties(flags).Where(p => p.CanWrite && p.GetIndexParameters().Length == 0));
         foreach (MemberInfo member in members)
         {
            object value = ReflectionHelper.GetMember(settings, member.Name);
            // A null defaults object means every member is written.
            if (this.SerializeDefaults || defaults == null || !Equal(value, ReflectionHelper.GetMember(defaults, member.Name)))
            {
               this.AddValue(parent, prefix + member.Name, value);
            }
         }
      }

      // Model data ////////////////////////////////////////////////

      private void GenerateEvents(XmlElement parent)
      {
         foreach (TObject obj in this.model.Objects.Values)
         {
            foreach (TEvent evt in obj.Events)
            {
               // The event constants convert the standard values into their units.
               TEvent unit = evt.Clone();
               // The clone is pushed into the object and read back, so the model's own event is
               // untouched. eval, tnul, tdur, tint and nevt come from the converted clone, while
               // udat, exclude and id come from the original event.
               obj.SetEvent(unit, true);
               obj.GetEvent(unit, false);
               XmlElement e = Add(parent, "Event");
               e.SetAttribute("object", obj.Name);
               e.SetAttribute("eval", unit.Eval.ToString("R"));
               e.SetAttribute("tnul", unit.Tnul.ToString("R"));
               e.SetAttribute("tdur", unit.Tdur.ToString("R"));
               e.SetAttribute("tint", unit.Tint.ToString("R"));
               e.SetAttribute("nevt", unit.Nevt.ToString());
               e.SetAttribute("udat", evt.Udat.ToString("R"));
               // exclude is written only when true; a missing attribute means false.
               if (evt.Exclude)
               {
                  e.SetAttribute("exclude", evt.Exclude.ToString());
               }

               e.SetAttribute("id", evt.ID.ToString());
            }
         }
      }

      private void GenerateCorrelations(XmlElement parent, Dictionary<Tuple<string, string>, TCorrelation> corrs, bool porrel)
      {
         // Each key holds the two parameter names. Only the Porrelations section carries the
         // fitted flag.
         foreach (var corr in corrs)
         {
            XmlElement e = Add(parent, "Correlation");
            e.SetAttribute("parm1", corr.Key.Item1);
            e.SetAttribute("parm2", corr.Key.Item2);
            e.SetAttribute("value", corr.Value.Value.ToString("R"));
            if (porrel)
            {
               e.SetAttribute("fitted", corr.Value.Fitted.ToString());
            }
         }
      }

      private void GenerateObservations(XmlElement parent)
      {
         // Variables belonging to a TProfile are skipped. Observations are written in their unit
         // values.
         foreach (TVariable v in this.model.Variables.Values.Where(v => !(v.Object is TProfile)))
         {
            foreach (TObservation obs in v.Observations)
            {
               XmlElement e = Add(parent, "Observation");
               e.SetAttribute("variable", v.FullName);
               e.SetAttribute("time", obs.UnitTobs.ToString("R"));
               e.SetAttribute("value", obs.UnitValue.ToString("R"));
               e.SetAttribute("sdev", obs.UnitSdev.ToString("R"));
               if (obs.Exclude)
               {
                  e.SetAttribute("exclude", obs.Exclude.ToString());
               }

               e.SetAttribute("id", obs.ID.ToString());
            }
         }
      }

      private void GenerateReport(XmlElement parent)
      {
         foreach (TSlider s in this.model.ReportSet.Sliders)
         {
            XmlElement e = Add(parent, "Slider");
            e.SetAttribute("symbol", s.Symbol.FullName);
            // Evt is written one-based: an Evt of 0 becomes "1".
            e.SetAttribute("evt", (s.Evt + 1).ToString());
            e.SetAttribute("log", s.Log.ToString());
            e.SetAttribute("min", s.Min.ToString("R"));
            e.SetAttribute("max", s.Max.ToString("R"));
         }

         foreach (TOutval o in this.model.ReportSet.Outputs)
         {
            Add(parent, "Output").SetAttribute("symbol", o.Symbol.FullName);
         }
      }

      private void GenerateNotes(XmlElement parent)
      {
         // The model's own note comes first, with an empty name; object notes follow. Null or
         // empty notes produce no element.
         var notes = new List<KeyValuePair<string, string>> { new KeyValuePair<string, string>("", this.model.Notes) };
         notes.AddRange(this.model.Objects.Values.Select(o => new KeyValuePair<string, string>(o.Name, o.Notes)));
         foreach (var note in notes.Where(n => !string.IsNullOrEmpty(n.Value)))
         {
            XmlElement e = Add(parent, "Note");
            e.SetAttribute("name", note.Key);
            // ModGenerator turns each line end back into CRLF.
            e.InnerText = note.Value.Replace("\r\n", "\n");
         }
      }

      // Low level methods /////////////////////////////////////////

      private XmlElement Add(XmlElement parent, string name)
      {
         // Elements are created in doc, so this needs Generate to have created doc, and the name
         // must be a valid XML name.
         XmlElement e = this.doc.CreateElement(name);
         parent.AppendChild(e);
         return e;
      }

      /// <summary>
      /// Writes a value element with the type name ModGenerator converts it by; model objects
      /// and symbols are written as their names, units with their quantity.
      /// </summary>
      private void AddValue(XmlElement parent, string name, object value, string type = null)
      {
         // A null value writes no element at all, so it reads back the same as a skipped default.
         if (value == null)
         {
            return;
         }

         XmlElement e = Add(parent, name);
         // A unit writes its own content into the element; no value or type attribute is added
         // here.
         if (value is TUnit)
         {
            ((TUnit)value).ToXML(e);
            return;
         }

         string text;
         if (value is TSymbol)
         {
            text = ((TSymbol)value).FullName;
         }
         else if (value is TObject)
         {
            text = ((TObject)value).Name;
         }
         else if (value is double)
         {
            text = ((double)value).ToString("R");
         }
         else if (value is DateTime)
         {
            // Written as day-month-year hour:minute in the invariant culture, so seconds are
            // dropped. For example, 5 March 2021 14:07:33 becomes "05-03-2021 14:07".
            text = ((DateTime)value).ToString("dd-MM-yyyy HH:mm", CultureInfo.InvariantCulture);
         }
         else
         {
            text = value.ToString();
         }

         e.SetAttribute("value", text);
         // Without an explicit type, the runtime type's short name is used, for example "Double",
         // "Int32" or "Boolean".
         e.SetAttribute("type", type ?? value.GetType().Name);
      }

      private static bool Equal(object a, object b)
      {
         // Two nulls are equal; a null and a non-null value are not.
         if (a == null || b == null)
         {
            return a == b;
         }

         if (a is TUnit && b is TUnit)
         {
            return ((TUnit)a).IsEquivalent((TUnit)b);
         }

         // Symbols and objects never count as equal, so when not null they are always written.
         if (a is TSymbol || a is TObject)
         {
            return false;
         }

         // For types that do not override Equals, this is reference equality, so such values count
         // as different from the defaults and are written.
         return a.Equals(b);
      }
   }
}
