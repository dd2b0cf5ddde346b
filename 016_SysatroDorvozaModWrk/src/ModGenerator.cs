/*
 * Builds a TWorkModel from an XML description by reading named sections of the parsed document in
 * a fixed order. The constructor only parses the text and creates an empty model. Nothing is read
 * until Generate runs, and only after that do Model and ClassName hold results. Objects are
 * created first so that later sections can find them, and their symbols, by name. Properties are
 * applied in two passes around the linking step, and simulator and fitter settings are applied
 * only after both have been built. A missing required attribute or an unknown name raises an
 * exception and leaves the model partly built.
 */
namespace Sysatro.Dorvoza.ModWrk
{
   using Sysatro.Dorvoza.ModFit;
   using Sysatro.Dorvoza.ModLib;
   using Sysatro.Dorvoza.ModObj;
   using Sysatro.Dorvoza.ModSim;
   using Sysatro.Dorvoza.NumLib.Fitting;
   using PolExp;
   using System;
   using System.Collections.Generic;
   using System.Linq;
   using System.Reflection;
   using System.Xml;
   using System.Xml.Linq;
   using System.Xml.XPath;

   ////////////////////////////////////////////////////////////////
   /// <summary>
   /// This class generates a workbench model from an XML description
   /// </summary>
   ////////////////////////////////////////////////////////////////

   public class ModGenerator
   {
      // Class members /////////////////////////////////////////////

      private TWorkModel model;
      /// <summary>
      /// Name of the XML root element; null until Generate has run.
      /// </summary>
      private string className;
      private XDocument doc;

      // Class properties //////////////////////////////////////////

      public TWorkModel Model
      {
         get { return this.model; }
      }

      public string ClassName
      {
         get { return this.className; }
      }

      // Public methods ////////////////////////////////////////////

      /// <summary>
      /// Creates a new ModGenerator object from an XML representation of a workbench model
      /// </summary>
      /// <param name="xml">Xml text to be parsed</param>

      public ModGenerator(string xml)
      {
         // Parsing happens here, so malformed XML fails in the constructor rather than in
         // Generate.
         this.doc = XDocument.Parse(xml);
         this.model = new TWorkModel();
      }

      /// <summary>
      /// Parses Xml text and generates a workbench model.
      /// </summary>

      public void Generate()
      {
         // The root element's name becomes the class name, so the root tag doubles as the model's
         // class identifier.
         this.className = doc.Root.Name.ToString();
         // Objects must exist before any later step, because properties, links, events and notes
         // all look objects up by the names given here.
         this.GenerateObjects();
         this.model.PreLinkBuild(true);
         // First property pass: sets every non-Double property, plus every property of
         // TOptConstant symbols, before links are made.
         this.GenerateProperties();
         this.GenerateLinks();
         this.model.PostLinkBuild();
         // Events, correlations and observations are added only after PostLinkBuild has run on the
         // linked model.
         this.GenerateEvents();
         this.GenerateCorrelations();
         this.GenerateObservations();
         // Second property pass: sets the remaining Double values, which are those not already set
         // in the first pass.
         this.GenerateProperties(values: true);
         this.GeneratePlotSettings();
         this.GenerateReportSettings();
         // The simulator and fitter are always replaced with new instances, and the fitter is
         // built against this simulator.
         this.model.Simulator = new Simulator();
         this.model.Fitter = new Fitter();
         this.model.Simulator.Build(this.model);
         this.model.Fitter.Build(this.model, this.model.Simulator);
         // Simulator and fitter settings are applied only here, after both Build calls.
         this.GenerateSimulatorProperties();
         this.GenerateFitterProperties();
         this.GenerateNotes();
         this.GenerateAppXML();
         // Runs last, so every symbol created by the earlier steps is checked.
         this.ValidateUnits();
      }

      // Private methods ///////////////////////////////////////////

      /// <summary>
      /// Generates objects from the XML description
      /// </summary>

      private void GenerateObjects()
      {
         // The system object is always registered under the name "Sys" before any object from the
         // XML, so the XML cannot add another object under that name first.
         var sys = new TSystem();
         this.model.AddObject("Sys", sys);
         // Descendants() walks all depths, so every element under Objects, however deeply nested,
         // is treated as an object whose tag is its name.
         foreach (var item in this.doc.Descendants("Objects").Descendants())
         {
            var name = item.Name.ToString();
            // The type attribute is required; if it is absent, .Value is read on null and the call
            // throws.
            var type = item.Attribute("type").Value;
            // The type name is resolved in the ModObj assembly's namespace; Type.GetType returns
            // null when it cannot find the type, and that case is turned into the exception below.
            var classType = Type.GetType("Sysatro.Dorvoza.ModObj." + type + ",ModObj");
            TObject obj = null;
            if (classType != null)
            {
               obj = (TObject)Activator.CreateInstance(classType);
            }
            else
            {
               throw new Exception(String.Format("Type {0} is not defined in the PKPD-Library.", type));
            }

            if (item.Attribute("id") != null)
            {
               // The id attribute is optional; without it, the object keeps the ID it was
               // constructed with.
               obj.ID = int.Parse(item.Attribute("id").Value);
            }

            this.model.AddObject(name, obj);
         }
      }

      /// <summary>
      /// Generates object links from the XML description
      /// </summary>

      private void GenerateLinks()
      {
         // Link elements are collected from anywhere in the document, and both endpoints must
         // already be registered objects, or the dictionary lookup throws.
         foreach (var link in this.doc.Descendants("Link"))
         {
            var source = link.Attribute("source").Value;
            var target = link.Attribute("target").Value;
            TObject src = this.model.Objects[source];
            TObject dst = this.model.Objects[target];
            this.model.Link(src, dst);
         }
      }

      /// <summary>
      /// Generates correlations from the XML description
      /// </summary>

      private void GenerateCorrelations()
      {
         // The path is resolved from the document node, so correlations are read only under a root
         // element named TWorkModel.
         XElement corrs = this.doc.XPathSelectElement("TWorkModel/Correlations");
         if (corrs != null)
         {
            foreach (var item in corrs.Descendants("Correlation"))
            {
               var parm1 = item.Attribute("parm1").Value;
               var parm2 = item.Attribute("parm2").Value;
               var value = double.Parse(item.Attribute("value").Value);
               // Entries in this section are stored with porrel false and are never marked as
               // fitted.
               this.model.SetCorrelation(parm1, parm2, value, porrel: false, fitted: false);
            }
         }

         corrs = this.doc.XPathSelectElement("TWorkModel/Porrelations");
         if (corrs != null)
         {
            foreach (var item in corrs.Descendants("Correlation"))
            {
               var parm1 = item.Attribute("parm1").Value;
               var parm2 = item.Attribute("parm2").Value;
               var value = double.Parse(item.Attribute("value").Value);
               // The fitted flag is optional and defaults to false.
               var fitted = false;
               if (item.Attribute("fitted") != null)
               {
                  fitted = bool.Parse(item.Attribute("fitted").Value);
               }

               this.model.SetCorrelation(parm1, parm2, value, porrel: true, fitted: fitted);
            }
         }
      }

      /// <summary>
      /// Generates observations from the XML description
      /// </summary>

      private void GenerateObservations()
      {
         foreach (var obs in this.doc.Descendants("Observation"))
         {
            var name = obs.Attribute("variable").Value;
            var time = double.Parse(obs.Attribute("time").Value);
            var value = double.Parse(obs.Attribute("value").Value);
            // A missing sdev attribute gives a standard deviation of 0.0.
            var sdev = obs.Attribute("sdev") != null ? double.Parse(obs.Attribute("sdev").Value) : 0.0;
            // The variable attribute must name an existing model variable, or the lookup throws.
            TObservation observation = this.model.Variables[name].AddObservation(time, value, true);
            observation.UnitSdev = sdev;
            if (obs.Attribute("exclude") != null)
            {
               observation.Exclude = bool.Parse(obs.Attribute("exclude").Value);
            }

            if (obs.Attribute("id") != null)
            {
               observation.ID = int.Parse(obs.Attribute("id").Value);
            }
         }
      }

      /// <summary>
      /// Generates events from the XML description
      /// </summary>

      private void GenerateEvents()
      {
         foreach (var evt in this.doc.Descendants("Event"))
         {
            // All seven timing and dose attributes are required; only exclude and id are optional.
            var obj = evt.Attribute("object").Value;
            var eval = double.Parse(evt.Attribute("eval").Value);
            var tnul = double.Parse(evt.Attribute("tnul").Value);
            var tdur = double.Parse(evt.Attribute("tdur").Value);
            var tint = double.Parse(evt.Attribute("tint").Value);
            var nevt = int.Parse(evt.Attribute("nevt").Value);
            var udat = double.Parse(evt.Attribute("udat").Value);
            // The named object must already exist; AddUnitEvent returns the event so its flags can
            // be set below.
            var e = this.model.Objects[obj].AddUnitEvent(eval, tnul, tdur, tint, nevt, udat);
            if (evt.Attribute("exclude") != null)
            {
               e.Exclude = bool.Parse(evt.Attribute("exclude").Value);
            }

            if (evt.Attribute("id") != null)
            {
               e.ID = int.Parse(evt.Attribute("id").Value);
            }
         }
      }

      /// <summary>
      /// Generates object properties from the XML description
      /// </summary>
      /// <param name="values">Specifies if only value properties should be set</param>

      private void GenerateProperties(bool values = false)
      {
         // Each descendant of Properties is one property, written as its tag name with
         // dot-separated parts and a value and type attribute.
         foreach (var prop in this.doc.Descendants("Properties").Descendants())
         {
            var name = prop.Name.ToString();
            var value = prop.Attribute("value").Value;
            var type = prop.Attribute("type").Value;

            // Strip off name space information
            var parms = name.Split(new[] { '.' });
            Object obj = null;
            string longname = "";
            string shortname = "";
            // Two parts, "Object.Property", address a property of a model object.
            if (parms.Length == 2)
            {
               longname = parms[0];
               shortname = parms[1];
               if (this.model.Objects.ContainsKey(longname))
               {
                  obj = this.model.Objects[longname];
               }
               else
               {
                  throw new UnknownObjectException(longname);
               }
            }
            else if (parms.Length == 3)
            {
               // Three parts, "Object.Symbol.Property", address a property of a symbol, looked up
               // in Symbols first and then in Externals.
               longname = parms[0] + "." + parms[1];
               shortname = parms[2];
               if (this.model.Symbols.ContainsKey(longname))
               {
                  obj = this.model.Symbols[longname];
               }
               else if (this.model.Externals.ContainsKey(longname))
               {
                  obj = this.model.Externals[longname];
               }
               else
               {
                  // An element of an array field that is not listed as a symbol is looked up
                  // on its object.
                  obj = this.GetArraySymbol(parms);
                  if (obj == null)
                  {
                     throw new UnknownSymbolException(longname);
                  }
               }
            }

            // Truth table for the two passes. With values false, the call runs when type is not
            // Double or obj is a TOptConstant. With values true, it runs when type is Double and
            // obj is not a TOptConstant. For example, a Double value on a TOptConstant is set in
            // the first pass, and a Double value on a parameter is set in the second. Each
            // property is therefore set in exactly one pass.
            if (!values || (type == "Double"))
            {
               if (!values || !(obj is TOptConstant))
               {
                  if (values || (type != "Double") || (obj is TOptConstant))
                  {
                     this.SetProperty(obj, shortname, value, type, prop);
                  }
               }
            }
         }
      }

      /// <summary>
      /// Returns an element of an array field of a model object
      /// </summary>
      /// <param name="names">Name parts of the symbol</param>
      /// <returns>Array element, or null if not found</returns>

      private Object GetArraySymbol(string[] names)
      {
         Object symbol = null;
         int index;
         // The symbol part carries a trailing element number after an underscore. For example,
         // "C_2" splits into ["C", "2"], which gives index 2 and field "C".
         string[] idxparts = names[1].Split(new[] { '_' });
         if (idxparts.Length != 0 && int.TryParse(idxparts[idxparts.Length - 1], out index))
         {
            string longname = names[0];
            // The remaining pieces are joined without separators. For example, "my_arr_3" looks up
            // a field named "myarr", not "my_arr".
            string fieldname = String.Join("", idxparts.Take(idxparts.Length - 1));
            if (this.model.Objects.Keys.Contains(longname))
            {
               Object obj = this.model.Objects[longname];
               // Public and non-public instance fields are both searched, so private array fields
               // can be addressed.
               FieldInfo inf = obj.GetType().GetField(fieldname, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance);
               if (inf != null && inf.FieldType.IsArray)
               {
                  obj = inf.GetValue(obj);
                  // The number in the name is 1-based: "C_2" returns element 1 of the array. An
                  // index out of range makes Array.GetValue throw.
                  symbol = ((Array)obj).GetValue(index - 1);
               }
            }
         }

         return symbol;
      }

      /// <summary>
      /// Generates plot settings from the XML description
      /// </summary>

      private void GeneratePlotSettings()
      {
         // Every descendant of Plot is applied to PlotSet, with its tag name as the member name.
         foreach (var item in this.doc.Descendants("Plot").Descendants())
         {
            var name = item.Name.ToString();
            var value = item.Attribute("value").Value;
            var type = item.Attribute("type").Value;
            this.SetProperty(this.model.PlotSet, name, value, type, item);
         }
      }

      /// <summary>
      /// Generates report settings from the XML description
      /// </summary>

      private void GenerateReportSettings()
      {
         // Existing sliders and outputs are cleared so that only the ones listed in the XML
         // remain.
         this.model.ReportSet.Sliders.Clear();
         this.model.ReportSet.Outputs.Clear();

         foreach (var item in this.doc.Descendants("Slider"))
         {
            var s = new TSlider();
            var name = item.Attribute("symbol").Value;
            // Slider and output symbols are looked up in Symbols only, not in Externals.
            s.Symbol = this.model.Symbols[name];
            // The XML event number is 1-based and is stored 0-based. For example, evt="1" gives
            // Evt 0.
            s.Evt = int.Parse(item.Attribute("evt").Value) - 1;
            s.Log = bool.Parse(item.Attribute("log").Value);
            s.Min = double.Parse(item.Attribute("min").Value);
            s.Max = double.Parse(item.Attribute("max").Value);
            this.model.ReportSet.Sliders.Add(s);
         }

         foreach (var item in this.doc.Descendants("Output"))
         {
            TOutval outval = new TOutval();
            var name = item.Attribute("symbol").Value;
            outval.Symbol = this.model.Symbols[name];
            this.model.ReportSet.Outputs.Add(outval);
         }
      }

      /// <summary>
      /// Generates simulator properties from the XML description
      /// </summary>

      private void GenerateSimulatorProperties()
      {
         foreach (var item in this.doc.Descendants("Simulator").Descendants())
         {
            var name = item.Name.ToString();
            var value = item.Attribute("value").Value;
            var type = item.Attribute("type").Value;
            var parms = name.Split(new[] { '.' });
            Object obj = null;
            string obj_name = "";
            // The name "Preset" alone sets the Preset member of Settings. "Preset.X" sets X on
            // Settings.Preset, and "Profile.X" sets X on Settings.Profile. Any other name is a
            // member of Settings itself.
            if (parms[0] == "Preset")
            {
               if (parms.Length == 1)
               {
                  obj = this.model.Simulator.Settings;
                  obj_name = parms[0];
               }
               else
               {
                  obj = this.model.Simulator.Settings.Preset;
                  obj_name = parms[1];
               }
            }
            else if (parms[0] == "Profile")
            {
               obj = this.model.Simulator.Settings.Profile;
               obj_name = parms[1];
            }
            else
            {
               obj = this.model.Simulator.Settings;
               obj_name = parms[0];
            }

            this.SetProperty(obj, obj_name, value, type, item);
         }

         // Any Xend read from the XML is overwritten with zero after all settings are applied.
         this.model.Simulator.Settings.Xend = 0.0;
      }

      /// <summary>
      /// Generates fitter properties from the XML description
      /// </summary>

      private void GenerateFitterProperties()
      {
         foreach (var item in this.doc.Descendants("Fitter").Descendants())
         {
            var name = item.Name.ToString();
            var value = item.Attribute("value").Value;
            var type = item.Attribute("type").Value;
            // Every descendant of Fitter sets a member of Fitter.Settings by tag name.
            this.SetProperty(this.model.Fitter.Settings, name, value, type, item);
         }
      }

      /// <summary>
      /// Generates notes from the XML description
      /// </summary>

      private void GenerateNotes()
      {
         foreach (var item in this.doc.Descendants("Notes").Descendants())
         {
            // Each note element needs a name attribute; reading .Value throws if it is missing.
            var name = item.Attribute("name").Value;
            // XML parsing normalizes line ends to "\n", so they are converted back to CRLF here.
            var value = item.Value.Replace("\n", "\r\n");
            // An empty name puts the note on the model; any other name must match an existing
            // object.
            if (name == null || name == "")
            {
               this.Model.Notes = value;
            }
            else
            {
               this.Model.Objects[name].Notes = value;
            }
         }
      }

      /// <summary>
      /// Generates XML-serialization settings
      /// </summary>

      private void GenerateAppXML()
      {
         // The dictionary is replaced, so entries from earlier runs are dropped.
         this.Model.AppXML = new Dictionary<string, string>();

         // Each direct child of Applications becomes one entry keyed by its local name. A repeated
         // name makes Dictionary.Add throw.
         foreach (XElement apps in doc.Descendants("Applications").Elements())
         {
            XmlReader xReader = apps.CreateReader();
            xReader.MoveToContent();
            // MoveToContent places the reader on the element, so ReadInnerXml returns its inner
            // markup without the element's own tags.
            this.Model.AppXML.Add(apps.Name.LocalName, xReader.ReadInnerXml());
         }
      }

      // Support methods ///////////////////////////////////////////

      /// <summary>
      /// Validates symbol units
      /// </summary>

      private void ValidateUnits()
      {
         // Registers each symbol's quantity and unit in the global TQuantity tables, so units
         // created while reading the XML become known to the unit system.
         foreach (TSymbol symbol in this.model.Symbols.Values)
         {
            TUnit symUnit = null;
            if (symbol is TParameter)
            {
               // Parameters are checked by their BaseUnit; all other symbols use Unit.
               symUnit = ((TParameter)symbol).BaseUnit;
            }
            else
            {
               symUnit = symbol.Unit;
            }
            TQuantity symQuantity = symbol.Quantity;

            // A quantity is added to the global table only under a name that is not yet present,
            // so the first symbol seen for a name decides which instance is kept.
            if (!TQuantity.Quantities.ContainsKey(symQuantity.Name))
            {
               TQuantity.Quantities.Add(symQuantity.Name, symQuantity);
            }

            if (!symQuantity.Units.ContainsKey(symUnit.Name))
            {
               // The quantity receives a copy of the unit, not the symbol's own instance.
               symQuantity.Add(new TUnit(symUnit));
            }

            // The first unit registered for a quantity without a default becomes its default unit.
            if (symQuantity.DefUnit == null)
            {
               symQuantity.DefUnit = symUnit;
            }
         }
      }

      // Low Level Methods /////////////////////////////////////////

      /// <summary>
      /// Assigns a value to an object property
      /// </summary>
      /// <param name="obj">Object</param>
      /// <param name="propname">Name of property</param>
      /// <param name="propvalue">Value of property as string</param>
      /// <param name="typename">Type name</param>
      /// <param name="item">Item containing additional attributes</param>

      private void SetProperty(Object obj, string propname, string propvalue, string typename, XElement item)
      {
         Object propval = null;
         // The type attribute picks how the string value is converted before it is assigned by
         // name.
         switch (typename)
         {
            // Any type name not listed below is treated as a reference to a model object or
            // symbol.
            default:
               propval = this.TModelObjectRef(typename, propvalue);
               break;
            case "String":
               propval = propvalue;
               break;
            case "Boolean":
               propval = bool.Parse(propvalue);
               break;
            case "Int32":
               propval = int.Parse(propvalue);
               break;
            case "Double":
               propval = double.Parse(propvalue);
               break;
            case "DateTime":
               propval = TimeUtils.ParseDate(propvalue);
               break;
            case "TUnit":
               var factor = double.Parse(item.Attribute("factor").Value);
               var ismolar = bool.Parse(item.Attribute("ismolar").Value);
               var quantity = item.Attribute("quantity").Value;
               var description = item.Attribute("description").Value;
               // An already registered quantity is reused. Otherwise a new TQuantity is built from
               // the quantity and description attributes.
               TQuantity q = TQuantity.Quantities.ContainsKey(quantity) ? TQuantity.Quantities[quantity] : new TQuantity(quantity, description);
               propval = new TUnit(q, propvalue, factor, ismolar);
               break;
            case "TSubstance":
               var molweight = double.Parse(item.Attribute("molweight").Value);
               propval = new TSubstance(propvalue, molweight);
               break;
            case "Preset":
               // A value other than Standard, Profiling or Fitting leaves propval null.
               switch (propvalue)
               {
                  case "Standard":
                     propval = Preset.Standard;
                     break;
                  case "Profiling":
                     propval = Preset.Profiling;
                     break;
                  case "Fitting":
                     propval = Preset.Fitting;
                     break;
               }

               break;
            case "LevelDetect":
               // Enum.Parse is case-sensitive here and throws on a name that is not defined in the
               // enum.
               propval = Enum.Parse(typeof(LevelDetect), propvalue);
               break;
            case "PeakDetect":
               propval = Enum.Parse(typeof(PeakDetect), propvalue);
               break;
            case "IntMethod":
               propval = Enum.Parse(typeof(IntMethod), propvalue);
               break;
            case "FitMethod":
               propval = Enum.Parse(typeof(FitMethod), propvalue);
               break;
            case "EWeighting":
               propval = Enum.Parse(typeof(EWeighting), propvalue);
               break;
            case "EGradient":
               propval = Enum.Parse(typeof(EGradient), propvalue);
               break;
         }

         // The converted value, which may be null, is passed to ReflectionHelper.SetMember with
         // the member name.
         ReflectionHelper.SetMember(obj, propname, propval);
      }

      /// <summary>
      /// Returns a reference for a model object
      /// </summary>
      /// <param name="typename">The type name of the model object</param>
      /// <param name="propvalue">The reference as a string</param>
      /// <returns>The model object defined by the parameters</returns>

      private Object TModelObjectRef(string typename, string propvalue)
      {
         // System object
         if (typeof(TSystem).Name == typename)
         {
            // A TSystem type name always resolves to the model's system object, whatever the value
            // string says.
            return this.model.Sys;
         }

         // Object
         var objtype = Type.GetType("Sysatro.Dorvoza.ModObj." + typename + ",ModObj");
         // Type.GetType returns null for a name not in ModObj, and IsAssignableFrom(null) is
         // false, so such names fall through to the symbol check.
         if (typeof(TObject).IsAssignableFrom(objtype))
         {
            if (this.model.Objects.ContainsKey(propvalue))
            {
               return this.model.Objects[propvalue];
            }
            else
            {
               throw new UnknownObjectException(propvalue);
            }
         }

         // Symbol
         objtype = Type.GetType("Sysatro.Dorvoza.ModLib." + typename + ",ModLib");
         // Symbols are searched in Symbols first and then in Externals, the same order
         // GenerateProperties uses.
         if (typeof(TSymbol).IsAssignableFrom(objtype))
         {
            if (this.model.Symbols.ContainsKey(propvalue))
            {
               return this.model.Symbols[propvalue];
            }
            else if (this.model.Externals.ContainsKey(propvalue))
            {
               return this.model.Externals[propvalue];
            }
            else
            {
               throw new UnknownSymbolException(propvalue);
            }
         }

         // A type name that is neither an object type nor a symbol type yields null.
         return null;
      }
   }
}
