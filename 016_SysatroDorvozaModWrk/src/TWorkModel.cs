/*
 * Extends TModel with a simulator, a fitter and per-application XML fragments, and joins them to
 * XML and C# serialization. Models are read through ModGenerator and written through XmlGenerator
 * or CshGenerator, so Clone is a round trip through XML text. SmartXend works out a simulation end
 * time from the system end time, the events, the observations and a polyexponential decay
 * estimate. Build and CreateSimfit create a simulator and fitter only when they are missing and
 * then call the virtual InitSim and InitFit hooks. CopyObjectState copies events, symbol values,
 * display settings and observations between two objects by matching symbol names.
 */
namespace Sysatro.Dorvoza.ModWrk
{
   using Sysatro.Dorvoza.FileLib;
   using Sysatro.Dorvoza.ModFit;
   using Sysatro.Dorvoza.ModLib;
   using Sysatro.Dorvoza.ModObj;
   using Sysatro.Dorvoza.ModSim;
   using Sysatro.Dorvoza.NumLib.Fitting;
   using Sysatro.Dorvoza.PolExp;
   using System;
   using System.Collections.Generic;
   using System.Linq;

   /// <summary>
   /// Encapsulates a PKPD model and all its necessary components
   /// </summary>

   public class TWorkModel : TModel
   {
      public Simulator Simulator;
      public Fitter Fitter;

      /// <summary>
      /// Inner XML of each child of the Applications section, keyed by element name, as filled by
      /// ModGenerator.GenerateAppXML.
      /// </summary>
      public Dictionary<String, String> AppXML;

      /// <summary>
      /// Empty hook called by CreateSimfit on every build, so derived models can adjust simulator
      /// settings.
      /// </summary>
      public virtual void InitSim(SimSet settings)
      {
      }

      public virtual void InitFit(FitSet settings)
      {
      }

      public override TModel Clone()
      {
         // ModGenerator sets Xend to zero on the new model, so the current value is saved first
         // and written back to both models.
         var xend = Simulator.Settings.Xend;
         TWorkModel model = TWorkModel.CreateFromXMLString(this.GetXML());
         Simulator.Settings.Xend = xend;
         model.Simulator.Settings.Xend = xend;
         Simulator.Reset();
         model.Simulator.Reset();
         return model;
      }

      public override double SmartXend()
      {
         if (Sys == null)
         {
            return 0;
         }

         if (Simulator == null)
         {
            return 0;
         }

         if (Simulator.Settings == null)
         {
            return 0;
         }

         double tint = 0;
         double xobend = 0;
         double xend;

         // Check for simulation duration
         xend = Simulator.Settings.Xend = Sys.Tend.Value;
         // A positive system end time is used directly and has already been stored in Xend.
         if (xend > 0)
         {
            return xend;
         }

         TEvent evt = this.Events.LastOrDefault();
         if (evt != null)
         {
            xend = evt.Texe;
         }

         // If any event has an interval longer than its duration, the interval of the last event
         // is taken as tint.
         if (this.Events.LastOrDefault(e => e.Tint > e.Tdur) != null)
         {
            tint = evt.Tint;
         }

         var obs = this.Observations.LastOrDefault();
         if (obs != null)
         {
            xobend = obs.Tobs;
         }

         var model = PolCnv.MakePolyExp(this, null, null);
         // The decay estimate is used only when a valid polyexponential model exists and the sum
         // of its clearances is positive.
         if (model != null && model.isValid && (model.CL10 + model.CL20 + model.CL30 + model.CL40 > 0))
         {
            model.Roa = ERoa.Recorded;
            model.CalcReg(1, true);
            // Rounds the infusion time up to the next whole unit. It is then capped so that Tinf
            // times each rate stays at or below 500.
            model.Tinf = model.Tint = Math.Floor(model.Tinf + 1);
            for (int i = 0; i <= model.Nc; i++)
            {
               if ((model.Tinf * model.L[i]) > 500)
               {
                  model.Tinf = model.Tint = 500 / model.L[i];
               }
            }

            // The cutoff is 1% of the predicted concentration at Tinf. The loop finds the first
            // whole step i, up to 10000, at which the concentration falls below it.
            var cf = model.Conc(model.Tinf, 0, 1, pred: true) / 100.0;
            for (int i = 0; i < 10000; i++)
            {
               if (model.Conc(model.Tinf + i, 0, 1, pred: true) < cf)
               {
                  // The step count is added to the last event time, not to Tinf. For example, with
                  // xend 48, i 30 and a last observation at 72, Xend is 78.
                  Simulator.Settings.Xend = Math.Max(xend + i, xobend);
                  return Simulator.Settings.Xend;
               }
            }
         }

         if (tint > 0)
         {
            // Without a decay estimate, three dosing intervals follow the last event. For example,
            // with xend 48 and tint 12, Xend is 84, unless an observation lies later.
            Simulator.Settings.Xend = Math.Max(xend + 3 * tint, xobend);
            return Simulator.Settings.Xend;
         }

         // The last fallback adds 24 time units after the last event, and still never ends before
         // the last observation.
         Simulator.Settings.Xend = Math.Max(xend + 24, xobend);
         return Simulator.Settings.Xend;
      }

      public void Run(SimMode mode = SimMode.Default)
      {
         // Bayes is copied from the fitter settings before both running and fitting, so the two
         // always use the current setting.
         this.Bayes = Fitter.Settings.Bayes;
         Simulator.Run(mode, false, 0.0);
      }

      public void Fit()
      {
         this.Bayes = Fitter.Settings.Bayes;
         Fitter.Run();
      }

      public override void Build(bool initObjects = true)
      {
         // AppXML is copied before base.Build and restored afterwards, so the entries in place
         // before the call are kept.
         var parms = AppXML == null ? new Dictionary<String, String>() : new Dictionary<String, String>(this.AppXML);
         base.Build(initObjects);
         CreateSimfit();
         AppXML = new Dictionary<String, String>(parms);

         // A PFactor of exactly 1 is replaced with 1.25; every other value is kept.
         if (Fitter.Settings.PFactor == 1)
         {
             Fitter.Settings.PFactor = 1.25;
         }
      }

      public void Rebuild(Boolean initObjects = true)
      {
         List<TObject> objects = new List<TObject>();
         objects.AddRange(this.Objects.Values);
         // All three lookup tables are cleared and then filled again only through AddObject, in
         // the objects' former order.
         this.Objects.Clear();
         this.Symbols.Clear();
         this.Externals.Clear();
         foreach (TObject obj in objects)
         {
            AddObject(obj.Name, obj);
         }

         Build(initObjects);
      }

      public void CreateSimfit()
      {
         if (Simulator == null)
         {
            Simulator = new Simulator();
            Simulator.Build(this);
         }

         if (Fitter == null)
         {
            Fitter = new Fitter();
            Fitter.Build(this, this.Simulator);
         }

         InitSim(Simulator.Settings);
         InitFit(Fitter.Settings);
      }

      public long PredictOutputCount()
      {
         int nevt = this.Events.Count();
         int nobs = this.Observations.Count();
         int nvar = this.DifVariables.Count();
         // For example, with Xres 100, 2 events, 3 differential variables and 5 observations, the
         // count is 100+1+8+6+5+10 = 130.
         return Simulator.Settings.Xres + 1 + 4 * nevt + nvar * nevt + nobs + 10;
      }

      public String GetXML(bool serializeDefaults = false)
      {
         return GetXML(this.GetType().Name, serializeDefaults);
      }

      public String GetXML(String className, bool serializeDefaults = false)
      {
         // Reset runs before every serialization, in GetCSH as well.
         this.Reset();
         var g = new XmlGenerator(this, className);
         g.SerializeDefaults = serializeDefaults;
         g.Generate();
         return g.Code;
      }

      public string GetCSH(bool serializeDefaults = false)
      {
         return GetCSH(this.GetType().Name, serializeDefaults);
      }

      public string GetCSH(string className, bool serializeDefaults = false)
      {
         this.Reset();
         var g = new CshGenerator(this, className);
         g.SerializeDefaults = serializeDefaults;
         g.Generate();
         return g.Code;
      }

      public static TWorkModel CreateFromXML(String file)
      {
         var txt = file.ReadFile();
         // A null from ReadFile gives a null model instead of an exception.
         return txt == null ? null : CreateFromXMLString(txt);
      }

      public static TWorkModel CreateFromXMLString(String xml)
      {
         var g = new ModGenerator(xml);
         g.Generate();
         return g.Model;
      }

      public static TWorkModel CreateFromDLL(String file)
      {
         var dll = new DllLoader(file);
         dll.Load();
         return dll.Model;
      }

      public static Boolean CompileCSH(string file, out string errors)
      {
        var dll = new DllGenerator(file);
        dll.Generate();
        errors = dll.Errors;
        return dll.Success;
      }

      public static void CopyObjectState(TObject src, TObject dst)
      {
         // An object with no symbols and no externals is reflected first, so that the name-matched
         // copies below have entries to work on.
         if ((src.Symbols.Count == 0) && (src.Externals.Count == 0))
         {
            src.Reflect();
         }

         if ((dst.Symbols.Count == 0) && (dst.Externals.Count == 0))
         {
            dst.Reflect();
         }

         dst.Interactant = src.Interactant;
         if (src.Substance != null)
         {
            dst.Substance = new TSubstance(src.Substance.Name, src.Substance.MolWeight);
         }

         dst.Events.Clear();
         foreach (TEvent evt in src.Events)
         {
            // Events are rebuilt from their timing and dose values, with the last argument set to
            // 0 rather than copied.
            dst.AddUnitEvent(evt.Eval, evt.Tnul, evt.Tdur, evt.Tint, evt.Nevt, 0);
         }

         foreach (TSymbol s in dst.Externals.Values)
         {
            // Every external and symbol name in dst must also exist in src, or the dictionary
            // lookup throws.
            TSymbol e = src.Externals[s.Name];
            s.ExtName = e.ExtName;
         }

         foreach (TSymbol s in dst.Symbols.Values)
         {
            TSymbol a = src.Symbols[s.Name];
            s.Axis = a.Axis;
            s.Color = a.Color;
            s.Line = a.Line;
            // The unit is copied into a new TUnit instead of sharing the source instance.
            s.Unit = new TUnit(a.Unit);
            s.Value = a.Value;
            s.PopValue = a.PopValue;
            s.Vini = a.Vini;
            s.Vbak = a.Vbak;
            s.Vdef = a.Vdef;
            if (s is TParameter){
               var d = (TParameter)s;
               var p = (TParameter)a;
               d.Sdev = p.Sdev;
               d.PopSdev = p.PopSdev;
               d.Fitted = p.Fitted;
               d.ReadOnly = p.ReadOnly;
               d.LogDist = p.LogDist;
               d.ScalerFactor = p.ScalerFactor;
               d.ScalerFormat = p.ScalerFormat;
               d.ScalerSymbol = p.ScalerSymbol;
            }
            else if (s is TVariable)
            {
               var v = (TVariable)s;
               var t = (TVariable)a;
               v.Observed = t.Observed;
               v.PopValue = t.PopValue;
               v.Observations.Clear();
               foreach (TObservation o in t.Observations)
               {
                  // Observations are re-added by time and value with sample set to false, so their
                  // sdev, exclude and id are not copied.
                  v.AddObservation(o.Tobs, o.Value, sample: false);
               }
            }
         }
      }
   }
}
