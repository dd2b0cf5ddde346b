namespace Sysatro.Dorvoza.ModLib
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Reflection;
    using Sysatro.Dorvoza.MatLib;
    using Sysatro.Dorvoza.NumLib;
    using Sysatro.Dorvoza.NumLib.Fitting;

    /// <summary>
    /// Class to construct, initialize, reset and simulated a mathematical model.
    /// </summary>
    public class TModel : MarshalByRefObject
    {
        /// <summary>
        /// 
        /// </summary>
        public event ObjectProcHandler InitProc;

        /// <summary>
        /// 
        /// </summary>
        public event ObjectProcHandler ConnectProc;

        /// <summary>
        /// 
        /// </summary>
        public event ObjectProcHandler FinalProc;

        /// <summary>
        /// 
        /// </summary>
        public event ObjectProcHandler ResetProc;

        /// <summary>
        /// 
        /// </summary>
        public event ObjectProcHandler PreSimProc;

        /// <summary>
        /// 
        /// </summary>
        public event ObjectProcHandler PreStepProc;

        /// <summary>
        /// 
        /// </summary>
        public event ObjectProcHandler CalcNormProc;

        /// <summary>
        /// 
        /// </summary>
        public event ObjectProcHandler CalcDiffProc;

        /// <summary>
        ///
        /// </summary>
        public event OutputProcHandler OutputProc;

        /// <summary>
        /// 
        /// </summary>
        public event DebugProcHandler DebugProc;

        /// <summary>
        /// The name given to the model
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        ///
        /// </summary>
        public TSystem Sys = new TSystem();

        /// <summary>
        /// Indicates whether events will be compared (Equal) with fractional time (Tsim = false) or
        /// with integer time (Tsim = true).
        /// </summary>
        public bool Shrink { get; set; }

        /// <summary>
        /// The index of the next event waiting to be processed
        /// </summary>
        public int EventIndex { get; set; }

        /// <summary>
        /// The index of the next observation waiting to be processed
        /// </summary>
        public int ObservationIndex { get; set; }

        /// <summary>
        ///  List of active dosing events in model
        /// </summary>
        public List<TEvent> Events { get; private set; }

        /// <summary>
        /// List of dosing events that are currently active
        /// </summary>
        public List<TEvent> ActiveEvents { get; private set; }

        /// <summary>
        /// List of observations (measurements) made in model
        /// </summary>
        public List<TObservation> Observations { get; private set; }

        /// <summary>
        /// Links between the objects in the model
        /// </summary>
        public List<Link> Links { get; private set; }

        /// <summary>
        /// Objects in the model
        /// </summary>
        public Dictionary<string, TObject> Objects { get; private set; }

        /// <summary>
        /// Variables in the model
        /// </summary>
        public Dictionary<string, TVariable> Variables { get; private set; }

        /// <summary>
        /// Differential variables in the model
        /// </summary>
        public Dictionary<string, TDifVariable> DifVariables { get; private set; }

        /// <summary>
        /// Integers in the model
        /// </summary>
        public Dictionary<string, TIntVariable> IntVariables { get; private set; }

        /// <summary>
        /// Parameters in the model
        /// </summary>
        public Dictionary<string, TParameter> Parameters { get; private set; }

        /// <summary>
        /// Constants in the model
        /// </summary>
        public Dictionary<string, TConstant> Constants { get; private set; }

        /// <summary>
        /// System constants in the model
        /// </summary>
        public Dictionary<string, TOptConstant> OptConstants { get; private set; }

        /// <summary>
        /// System constants in the model
        /// </summary>
        public Dictionary<string, TEvtConstant> EvtConstants { get; private set; }

        /// <summary>
        /// Externals in the model
        /// </summary>
        public Dictionary<string, TSymbol> Externals { get; private set; }

        /// <summary>
        /// All symbols in the model (during simulation counts missing)
        /// </summary>
        public Dictionary<string, TSymbol> Symbols { get; private set; }

        /// <summary>
        /// Plot settings of the model
        /// </summary>
        public TPlotSet PlotSet { get; private set; }

        /// <summary>
        /// Report settings of the model
        /// </summary>
        public TReportSet ReportSet { get; private set; }
        
        /// <summary>
        /// Notes entered about the model
        /// </summary>
        public string Notes { get; set; }
        
        /// <summary>
        /// Correlations in the model  Tuple contains the names to be correlated.
        /// </summary>
        public Dictionary<Tuple<string, string>, TCorrelation> Corr { get; private set; }
        
        /// <summary>
        /// Correlations in the model Tuple contains the names to be correlated.
        /// </summary>
        public Dictionary<Tuple<string, string>, TCorrelation> Porr { get; private set; }
    
        /// <summary>
        ///
        /// </summary>
        public bool Bayes { get; set; }
        
        /// <summary>
        /// Indicates whether the model is setup dynamically with classes and the Link method or statically using Dorvoza variables.
        /// </summary>
        public bool DynamicMode 
        {
            get { return this.dynamicMode; }
        }

        /// <summary>
        /// Indicates that the model is being simulated as a population model
        /// </summary>
        public bool IsPopulation
        {
            get
            {
                // The model counts as a population model only when every non-read-only parameter
                // equals its population value. The check stops at the first difference.
                foreach (TParameter parm in this.Parameters.Values.Where(p => !p.ReadOnly))
                {
                    if (parm.UnitValue != parm.UnitPopValue)
                    {
                        return false;
                    }
                }

                return true;
            }
        }

        /// <summary>
        /// Allows referencing a variable, parameter or constant in the current model by fullname
        /// </summary>
        /// <param name="name">The full name of the symbol e.g. Dose.Cess.D0 is the D0 parameter of the (first) Cess object in the model.</param>
        /// <returns>The value of the symbol</returns>
        public double this[string name]
        {
            // The indexer throws KeyNotFoundException for an unknown name. Use GetValue or
            // SetValue for a tolerant lookup.
            get { return this.Symbols[name].Value; }
            set { this.Symbols[name].Value = value; }
        }

        private int EventIndexBak;
        private int ObservationIndexBak;

        /// <summary>
        /// 
        /// </summary>
        public TDifVariable[] DifVariablesArray;

        private bool HasDelays;
        private int debugIndex;

        private bool dynamicMode;

        /// <summary>
        /// Creates a new empty model
        /// </summary>
        public TModel()
            : base()
        {
            this.Objects = new Dictionary<string, TObject>(StringComparer.InvariantCultureIgnoreCase);
            this.Externals = new Dictionary<string, TSymbol>(StringComparer.InvariantCultureIgnoreCase);
            this.Symbols = new Dictionary<string, TSymbol>(StringComparer.InvariantCultureIgnoreCase);
            this.Variables = new Dictionary<string, TVariable>(StringComparer.InvariantCultureIgnoreCase);
            this.DifVariables = new Dictionary<string, TDifVariable>(StringComparer.InvariantCultureIgnoreCase);
            this.IntVariables = new Dictionary<string, TIntVariable>(StringComparer.InvariantCultureIgnoreCase);
            this.Parameters = new Dictionary<string, TParameter>(StringComparer.InvariantCultureIgnoreCase);
            this.Constants = new Dictionary<string, TConstant>(StringComparer.InvariantCultureIgnoreCase);
            this.EvtConstants = new Dictionary<string, TEvtConstant>(StringComparer.InvariantCultureIgnoreCase);
            this.OptConstants = new Dictionary<string, TOptConstant>(StringComparer.InvariantCultureIgnoreCase);
            this.Events = new List<TEvent>();
            this.ActiveEvents = new List<TEvent>();
            this.Observations = new List<TObservation>();
            this.Links = new List<Link>();
            this.Corr = new Dictionary<Tuple<string, string>, TCorrelation>();
            this.Porr = new Dictionary<Tuple<string, string>, TCorrelation>();
            this.PlotSet = new TPlotSet();
            this.ReportSet = new TReportSet();
        }

        ///<summary>
        /// Called for dynamic models before Model objects are instantiated
        ///</summary>
        public virtual void Init() { }

        ///<summary>
        /// Called for dynamic models after Reset
        ///</summary>
        public virtual void Final() { }

        /// <summary>
        /// Called for dynamic models after Init
        /// </summary>
        public virtual void Connect() { }

        /// <summary>
        /// Copy of the model. This base copy is shallow (objects and symbols are shared); a
        /// TWorkModel builds an independent copy from its XML.
        /// </summary>
        public virtual TModel Clone()
        {
            return (TModel)MemberwiseClone();
        }

        /// <summary>
        /// Suggested end time of a simulation: here the system end time; a TWorkModel derives it
        /// from its events, observations and kinetics.
        /// </summary>
        public virtual double SmartXend()
        {
            return this.Sys.Tend.Value;
        }

        ///<summary>
        /// Build the model. For Dorvoza this happens when the Equations are parsed. For dynamic classes this has to be called explicitly.
        ///</summary>
        public virtual void Build(bool initObjects = true)
        {
            // The model counts as dynamic when objects were added before Build. Otherwise objects
            // are collected from this class's fields by Reflect.
            this.dynamicMode = this.Objects.Count != 0;

            if (!this.DynamicMode)
            {
                Reflect();
            }

            // Objects are re-ordered by Order before any build step, so every later iteration, and
            // therefore handler invocation order, follows Order.
            ReOrder();
            PreLinkBuild(initObjects);

            if (!this.DynamicMode)
            {
                // The model-level Connect hook runs only in static mode, after objects are
                // initialized and lists are built, and before externals are validated.
                Connect(); // not for Dorvoza
            }

            // Validate resolves externals and enforces instance and link-count limits. It throws
            // if any external remains unresolved.
            Validate();
            PostLinkBuild();
        }

        /// <summary>
        /// Build the model. For Dorvoza this happens when the Equations are parsed. For dynamic classes this has to be called explicitly.
        /// </summary>
        public void PreLinkBuild(bool initObjects = true)
        {
            // Externals are first reset to point at themselves, so resolution starts fresh on
            // every build.
            RestoreExternals();
            // The fixed handlers are rewired from scratch, so objects removed since the last build
            // no longer receive calls.
            HotwireFixedProcs();

            if (initObjects)
            {
                InitObjects();
            }

            if (!this.DynamicMode)
            {
                Init();
            }

            BuildLists();
        }

        /// <summary>
        /// Build the model. For Dorvoza this happens when the Equations are parsed. For dynamic classes this has to be called explicitly.
        /// </summary>
        public void PostLinkBuild()
        {
            ConnectedObjects();
            FinalObjects();

            if (!this.DynamicMode)
            {
                Final();
            }

            // Events and observations are expanded only after Final, so values set during Final,
            // such as durations or intervals, are used.
            ExpandEvents();
            ExpandObservations();
            HotwireDynamicProcs();
            Patches();
            // Lists are built a second time because objects may have created symbols during
            // Connect, Final or the expansions.
            BuildLists(); //  to pickup destinationsCnc and Cnc02
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="name"></param>
        /// <param name="obj"></param>
        /// <returns></returns>
        public TObject AddObject(string name, TObject obj)
        {
            // Adding a TSystem replaces the model's Sys. Adding any other object first ensures a
            // "Sys" object exists, so every object gets a system reference.
            if (obj is TSystem)
            {
                this.Sys = (TSystem)obj;
            }
            else if (!this.Objects.Values.Any(sys => sys is TSystem))
            {
                AddObject("Sys", new TSystem());
            }

            obj.Model = this;
            obj.Sys = this.Sys;
            obj.Name = name;

            // An existing name is not replaced. The new object still gets model, Sys and Name set,
            // but it is not registered.
            if (!this.Objects.ContainsKey(name))
            {
                this.Objects.Add(name, obj); // indirectly adds symbols and links through expansion of equations
            }

            // Re-ordering after each add keeps Objects sorted by Order and sorts each variable's
            // observations.
            ReOrder();
            obj.Reflect();
            return obj;
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="name1"></param>
        /// <param name="name2"></param>
        public void ReplaceObject(string name1, string name2)
        {
            if (this.Objects.ContainsKey(name1) && this.Objects.ContainsKey(name2))
            {
                ReplaceObject(this.Objects[name1], this.Objects[name2]);
            }
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="obj1"></param>
        /// <param name="obj2"></param>
        public void ReplaceObject(TObject obj1, TObject obj2)
        {
            foreach (Link link in this.Links)
            {
                // Links are matched by object name, so any link touching obj1 is redirected to
                // obj2 before obj1 and its links are removed.
                if (link.source.Name == obj1.Name)
                {
                    link.source = obj2;
                }

                if (link.target.Name == obj1.Name)
                {
                    link.target = obj2;
                }
            }

            RemoveObject(obj1);
        }

        /// <summary>
        /// Removes all objects of the given types from the model.
        /// </summary>
        /// <param name="inherit">inherited classes are also taken into account</param>
        /// <param name="types">the types of the objects to remove</param>
        public void RemoveObject(bool inherit = false, params Type[] types) // only used by Prielim.RemovePreliminary
        {
            List<TObject> removeobjs = new List<TObject>();

            foreach (TObject obj in this.Objects.Values)
            {
                if (obj.TypeOf(inherit, types))
                {
                    removeobjs.Add(obj);
                }
            }

            foreach (TObject obj in removeobjs)
            {
                RemoveObject(obj);
            }
        }

        /// <summary>
        /// Removes an object identified by name from the model including objects that are linked to from the object.
        /// </summary>
        /// <param name="names">The name (case independent) of the object on which to operate.</param>
        public void RemoveObject(params string[] names)
        {
            foreach (string name in names)
            {
                if (this.Objects.ContainsKey(name))
                {
                    RemoveObject(this.Objects[name]);
                }
            }
        }

        /// <summary>
        /// Removes an object identified by name from the model including objects that are linked to from the object.
        /// </summary>
        /// <param name="objs">The name (case independent) of the object on which to operate.</param>
        public void RemoveObject(params TObject[] objs)
        {
            foreach (TObject obj in objs)
            {
                RemoveObject(obj);
            }
        }

        // only in Model Designer RemoveVariable
        public void RemoveObject(TObject obj)
        {
            if (this.Objects.ContainsKey(obj.Name))
            {
                this.Objects.Remove(obj.Name);
            }

            foreach (TSymbol symbol in obj.Symbols.Values)
            {
                if (this.Symbols.ContainsKey(symbol.FullName))
                {
                    this.Symbols.Remove(symbol.FullName);
                }
            }

            foreach (TSymbol e in obj.Externals.Values)
            {
                if (this.Externals.ContainsKey(e.FullName))
                {
                    this.Externals.Remove(e.FullName);
                }
            }

            // The links are copied first because removing from Links while iterating it would
            // throw.
            var removeLinks = new List<Link>();

            foreach (Link link in this.Links)
            {
                removeLinks.Add(link);
            }

            foreach (Link link in removeLinks)
            {
                // Links are matched by name on either end. Objects linked to this one are not
                // removed, only the links.
                if (link.source.Name == obj.Name || link.target.Name == obj.Name)
                {
                    this.Links.Remove(link);
                }
            }
        }

        /// <summary>
        /// Removes a symbol identified by name from the model
        /// </summary>
        /// <param name="symbols">An array holding symbols from which to remove the symbol to from</param>
        /// <param name="from">The from part of the range of symbol in the array that has to be removed</param>
        /// <param name="to">The to part of the range of symbol in the array that has to be removed</param>
        public void RemoveSymbol(TSymbol[] symbols, int from, int to)
        {
            for (int i = from; i <= to; i++)
            {
                RemoveSymbol(symbols[i]);
            }
        }

        /// <summary>
        /// Removes a symbol identified by name from the model
        /// </summary>
        /// <param name="symbol"></param>
        public void RemoveSymbol(TSymbol symbol)
        {
            if (this.Symbols.ContainsKey(symbol.FullName))
            {
                this.Symbols.Remove(symbol.FullName);
            }

            if (this.Variables.ContainsKey(symbol.FullName))
            {
                this.Variables.Remove(symbol.FullName);
            }

            if (this.DifVariables.ContainsKey(symbol.FullName))
            {
                this.DifVariables.Remove(symbol.FullName);
            }

            if (this.IntVariables.ContainsKey(symbol.FullName))
            {
                this.IntVariables.Remove(symbol.FullName);
            }

            if (this.Parameters.ContainsKey(symbol.FullName))
            {
                this.Parameters.Remove(symbol.FullName);
            }

            if (this.Constants.ContainsKey(symbol.FullName))
            {
                this.Constants.Remove(symbol.FullName);
            }

            if (this.EvtConstants.ContainsKey(symbol.FullName))
            {
                this.EvtConstants.Remove(symbol.FullName);
            }

            if (this.OptConstants.ContainsKey(symbol.FullName))
            {
                this.OptConstants.Remove(symbol.FullName);
            }

            // The owning object also drops the symbol from its own collections.
            symbol.Object.RemoveSymbol(symbol); // also removes from locals, params, consts or externals
        }

        /// <summary>
        /// Removes all objects in the source or target of a link to a certain object from the model excluding the Sys object and the specified object.
        /// </summary>
        /// <param name="name">The (case independent) name of the object of which to remove source or targets.</param>
        /// <param name="source">If true remove root objects (objects without inlinks) else remove leaf objects (objects create outflow data)</param>
        public void RemoveObjectLinkedTo(string name, bool source, bool inherit = false, params Type[] types) // never used
        {
            if (this.Objects.ContainsKey(name))
            {
                RemoveObjectLinkedTo(this.Objects[name], source, inherit, types);
            }
        }

        /// <summary>
        /// Removes all objects in the source or target of a link to a certain object from the model excluding the Sys object and the specified object.
        /// </summary>
        /// <param name="lobj">The object of which to remove source or targets</param>
        /// <param name="source">true: remove preceding objects; false: remove subsequent objects</param>
        /// <param name="inherit">inherited classes are also taken into account</param>
        /// <param name="types">only objects of these types are selected</param>
        public void RemoveObjectLinkedTo(TObject lobj, bool source, bool inherit = false, params Type[] types) // never used
        {
            var removeObjects = new List<TObject>();

            foreach (Link link in this.Links)
            {
                if (source)
                {
                    if (link.target.Name == lobj.Name && link.source.TypeOf(inherit, types))
                    {
                        removeObjects.Add(link.source);
                    }
                }
                else
                {
                    if (link.source.Name == lobj.Name && link.target.TypeOf(inherit, types))
                    {
                        removeObjects.Add(link.target);
                    }
                }
            }

            foreach (TObject removeobj in removeObjects)
            {
                RemoveObject(removeobj);
            }
        }

        /// <summary>
        /// Defines a correlation between two parameter estimates
        /// </summary>
        /// <param name="parm1">The name (case independent) of the first parameter</param>
        /// <param name="parm2">The name (case independent) of the second parameter</param>
        /// <param name="corr">A value between -1 and 1 representing the correlation</param>
        public void SetCorrelation(string parm1, string parm2, double corr, bool porrel = false, bool fitted = false)
        {
            // The two names are ordered so that (a,b) and (b,a) map to the same key. The
            // comparison is culture-sensitive and case-sensitive, while the symbol lookups below
            // ignore case.
            if (string.Compare(parm1, parm2) > 0)
            {
                MathExt.Swap(ref parm1, ref parm2);
            }

            var key = new Tuple<string, string>(parm1, parm2);

            // The call is silently ignored unless both names exist as symbols.
            if (!this.Symbols.ContainsKey(parm1))
            {
                return;
            }

            if (!this.Symbols.ContainsKey(parm2))
            {
                return;
            }

            // Symbols that are not parameters become null in the correlation.
            var tCorr = new TCorrelation(this.Symbols[parm1] as TParameter, this.Symbols[parm2] as TParameter, corr, fitted);

            if (porrel)
            {
                if (!this.Porr.ContainsKey(key))
                {
                    this.Porr.Add(key, tCorr);
                }
                else
                {
                    this.Porr[key].Value = corr;
                    this.Porr[key].Fitted = fitted;
                }
            }
            else
            {
                if (!this.Corr.ContainsKey(key))
                {
                    this.Corr.Add(key, tCorr);
                }
                else
                {
                    this.Corr[key].Value = corr;
                    // Updating an existing individual correlation stores the given Fitted flag,
                    // like the population branch.
                    this.Corr[key].Fitted = fitted;
                }
            }
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="parm1"></param>
        /// <param name="parm2"></param>
        /// <param name="pop"></param>
        /// <returns></returns>
        public TCorrelation GetCorrelation(string parm1, string parm2, bool pop = false)
        {
            // The key is ordered the same way as in SetCorrelation, so lookups find pairs
            // regardless of argument order.
            if (string.Compare(parm1, parm2) > 0)
            {
                MathExt.Swap(ref parm1, ref parm2);
            }

            var key = new Tuple<string, string>(parm1, parm2);

            if (pop)
            {
                if (this.Porr.ContainsKey(key))
                {
                    return this.Porr[key];
                }
            }
            else if (this.Corr.ContainsKey(key))
            {
                return this.Corr[key];
            }

            return null;
        }

        /// <summary>
        /// Information stored in Object is brought into the model registries
        /// </summary>
        public void BuildLists()
        {
            // The registries are rebuilt from scratch. Add throws if two objects share a symbol
            // FullName.
            this.Variables.Clear();
            this.DifVariables.Clear();
            this.IntVariables.Clear();
            this.Parameters.Clear();
            this.OptConstants.Clear();
            this.EvtConstants.Clear();
            this.Constants.Clear();

            foreach (TObject obj in this.Objects.Values)
            {
                obj.BuildLists();
            }

            foreach (TObject obj in this.Objects.Values)
            {
                foreach (TVariable v in obj.Variables.Values)
                {
                    this.Variables.Add(v.FullName, v);
                    // Dependencies are resolved as each variable is registered, so they can only
                    // see what the object itself has already collected.
                    v.ResolveDependency();
                }

                foreach (TDifVariable v in obj.DifVariables.Values)
                {
                    this.DifVariables.Add(v.FullName, v);
                }

                foreach (TIntVariable v in obj.IntVariables.Values)
                {
                    this.IntVariables.Add(v.FullName, v);
                }

                foreach (TParameter v in obj.Parameters.Values)
                {
                    this.Parameters.Add(v.FullName, v);
                }

                foreach (TConstant v in obj.Constants.Values)
                {
                    this.Constants.Add(v.FullName, v);
                }

                foreach (TEvtConstant v in obj.EvtConstants.Values)
                {
                    this.EvtConstants.Add(v.FullName, v);
                }

                foreach (TOptConstant v in obj.OptConstants.Values)
                {
                    this.OptConstants.Add(v.FullName, v);
                }
            }
        }

        /// <summary>
        /// 
        /// </summary>
        public void RestoreExternals()
        {
            foreach (TSymbol external in this.Externals.Values)
            {
                external.ExtSymbol = null;
                // Writing the external symbol back into the object's field undoes any earlier
                // binding to a linked symbol.
                ReflectionHelper.SetField(external.Object, external.Name, external);
            }
        }

        /// <summary>
        /// 
        /// </summary>
        public void InitObjects()
        {
            if (InitProc != null)
            {
                InitProc();
            }
        }

        /// <summary>
        /// 
        /// </summary>
        public void ConnectedObjects()
        {
            if (ConnectProc != null)
            {
                ConnectProc();
            }
        }

        /// <summary>
        /// 
        /// </summary>
        public void FinalObjects()
        {
            if (FinalProc != null)
            {
                FinalProc();
            }
        }

        /// <summary>
        /// Reset all objects in the model.
        /// </summary>
        public void Reset() // note this usage of later added (after CalcNorm) objects
        {
            this.debugIndex = 0;
            ResetObjects();
            ResetEvents();
            ResetObservations();

            // The snapshot array is rebuilt after reset so CalcDiff iterates the current set of
            // differential variables. This includes objects added after an earlier build.
            this.DifVariablesArray = this.DifVariables.Values.ToArray();
        }

        ///<summary>
        ///</summary>
        public void PreSim()
        {
            if (PreSimProc != null)
            {
                PreSimProc();
            }
        }

        /// <summary>
        /// Calculate normal variables of the model (performed by core classes, e.g. Integrator)
        /// </summary>
        public void CalcNorm()
        {
            if (PreStepProc != null)
            {
                PreStepProc();
            }

            if (CalcNormProc != null)
            {
                CalcNormProc();
            }
        }

        /// <summary>
        /// Calculate differential variables of the model (performed by core classes, e.g. Integrator)
        /// </summary>
        public void CalcDiff()
        {
            // Derivatives are cleared before events and CalcDiff handlers add into them. Without
            // this step, contributions would accumulate across steps.
            for (int i = 0; i < this.DifVariablesArray.Length; i++)
            {
                this.DifVariablesArray[i].Delta = 0.0;
            }

            foreach (TEvent evt in this.ActiveEvents)
            {
                // Active events are applied before the object CalcDiff handlers, so the dose input
                // is in place when the derivatives are computed.
                evt.Object.SetEvent(evt, true); // sets `Tdos`

                if (evt.Proc != null)
                {
                    evt.Proc();
                }
            }

            if (CalcDiffProc != null)
            {
                CalcDiffProc();
            }
        }

        ///<summary>
        ///</summary>
        ///<param name="outType"></param>
        public void Output(OutType outType)
        {
            if (OutputProc != null)
            {
                OutputProc(outType);
            }
        }

        /// <summary>
        /// 
        /// </summary>
        public void CalcEvts()
        {
            // All events at exactly the current time are executed, and the index then moves past
            // them. This relies on Events being sorted by time and on Time matching Sys.Time
            // exactly.
            while (this.EventIndex < this.Events.Count && this.Events[this.EventIndex].Time == this.Sys.Time)
            {
                this.Events[this.EventIndex].Execute();
                this.EventIndex++;
            }
        }

        /// <summary>
        /// 
        /// </summary>
        public void CalcObs()
        {
            // The same rule as CalcEvts applies here. Observations must be sorted, and only exact
            // time matches are consumed.
            while (this.ObservationIndex < this.Observations.Count && this.Observations[this.ObservationIndex].Time == this.Sys.Time)
            {
                this.Observations[this.ObservationIndex].Execute();
                this.ObservationIndex++;
            }
        }

        ///<summary>
        ///</summary>
        ///<param name="msg"></param>
        public void Debug(string msg)
        {
            if (DebugProc != null)
            {
                DebugProc(this.debugIndex++, msg);
            }
        }

        /// <summary>
        /// Create a link between two TObjects linked by their LinkObjects
        /// </summary>
        public void Link(TObject source, TObject target)
        {
            string types;

            // Both directions are checked. The source's Target attribute must accept the target
            // type, and the target's Source attribute must accept the source type.
            if (!isCompatible(source, target, typeof(TargetAttribute), out types))
            {
                throw new LinkTargetException(source, target, types);
            }

            if (!isCompatible(target, source, typeof(SourceAttribute), out types))
            {
                throw new LinkSourceException(source, target, types);
            }

            // Externals are resolved in both directions before the link is stored. Unresolved ones
            // are retried later in Validate.
            Resolve(source, target, ExtLocation.Target);
            Resolve(target, source, ExtLocation.Source);
            this.Links.Add(new Link(source, target));
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="source"></param>
        /// <param name="target"></param>
        public void Link(string source, string target)
        {
            this.Link(this.Objects[source], this.Objects[target]);
        }

        ///<summary>
        ///</summary>
        ///<param name="obj1"></param>
        ///<param name="obj2"></param>
        public void AutoResolve(TObject obj1, TObject obj2)
        {
            if (obj1 != null && obj2 != null)
            {
                // Resolution is tried in each direction that the link attributes allow, so two
                // objects compatible either way are wired up.
                if (isCompatible(obj1, obj2))
                {
                    Resolve(obj1, obj2, ExtLocation.Target);
                    Resolve(obj2, obj1, ExtLocation.Source);
                }

                if (isCompatible(obj2, obj1))
                {
                    Resolve(obj2, obj1, ExtLocation.Target);
                    Resolve(obj1, obj2, ExtLocation.Source);
                }
            }
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="roundTime"></param>
        public void StoreState(bool roundTime = false)
        {
            // The event and observation indexes are saved together with the variable values, so
            // RestoreState can rewind a tentative step completely.
            this.EventIndexBak = this.EventIndex;
            this.ObservationIndexBak = this.ObservationIndex;

            if (roundTime)
            {
                // When requested, Tsim is snapped to the float form of the current time before the
                // values are saved.
                this.Sys.Tsim.Value = TimeUtils.FloatTime(this.Sys.Time);
            }

            // Only plain variables are backed up through Vbak. Parameters and constants are not
            // restored by RestoreState.
            this.Variables.Values.ToList().ForEach(v => v.Vbak = v.Value);
        }

        /// <summary>
        /// Restores the model state after a CalcNrom or CalcDiff step
        /// </summary>
        public void RestoreState()
        {
            this.EventIndex = this.EventIndexBak;
            this.ObservationIndex = this.ObservationIndexBak;
            this.Variables.Values.ToList().ForEach(v => v.Value = v.Vbak);
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="objType"></param>
        /// <returns></returns>
        public TObject FindFirst(Type objType)
        {
            // This returns the first object in Order sequence whose type is objType or derives
            // from it, or null if there is none.
            return this.Objects.Values.FirstOrDefault(obj => objType.IsAssignableFrom(obj.GetType()));
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="objType"></param>
        /// <param name="name"></param>
        /// <returns></returns>
        public TSymbol FindFirst(Type objType, string name)
        {
            TSymbol symbol = null;
            TObject obj = FindFirst(objType);

            if (obj != null)
            {
                symbol = obj.Symbols.Values.FirstOrDefault(s => s.Name == name);
            }

            return symbol;
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public TSymbol FindFirst(string name)
        {
            // The match is on the short name, case-sensitive, so the first of several objects
            // sharing that name wins.
            return this.Symbols.Values.FirstOrDefault(symbol => symbol.Name == name);
        }

        /// <summary>
        /// 
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="name"></param>
        /// <param name="alt"></param>
        /// <returns></returns>
        public T FindObject<T>(string name, bool alt = false) where T : TObject
        {
            // When alt is set and no object has the name, this falls back to the first object of
            // type T.
            T obj = this.Objects.Where(o => o.Value is T && o.Value.Name == name).Select(o => o.Value).FirstOrDefault() as T;

            if (obj == null && alt)
            {
                obj = this.Objects.Where(o => o.Value is T).Select(o => o.Value).FirstOrDefault() as T;
            }

            return obj;
        }

        /// <summary>
        /// 
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="name"></param>
        /// <returns></returns>
        public T FindSymbol<T>(string name, bool alt = true) where T : TSymbol
        {
            // The default alt=true falls back to any symbol of type T when the full name does not
            // match. Pass false for a strict lookup.
            T symbol = this.Symbols.Where(sym => sym.Value is T && sym.Value.FullName == name).Select(sym => sym.Value).FirstOrDefault() as T;

            if (symbol == null && alt)
            {
                symbol = this.Symbols.Where(sym => sym.Value is T).Select(sym => sym.Value).FirstOrDefault() as T;
            }

            return symbol;
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="fullName"></param>
        /// <param name="defval"></param>
        /// <returns></returns>
        public double GetValue(string fullName, double defval = 0.0)
        {
            // Unknown names return defval instead of throwing, unlike the indexer.
            double value = defval;

            if (this.Symbols.ContainsKey(fullName))
            {
                value = this.Symbols[fullName].Value;
            }

            return value;
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="fullName"></param>
        /// <param name="value"></param>
        public void SetValue(string fullName, double value)
        {
            if (this.Symbols.ContainsKey(fullName))
            {
                this.Symbols[fullName].Value = value;
            }
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="name"></param>
        /// <returns></returns>
        public object GetProp(object obj, string name)
        {
            return ReflectionHelper.GetProperty(obj, name);
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="name"></param>
        /// <param name="value"></param>
        public void SetProp(object obj, string name, object value)
        {
            ReflectionHelper.SetProperty(obj, name, value);
        }
        
        /// <summary>
        /// 
        /// </summary>
        /// <param name="source"></param>
        /// <param name="target"></param>
        /// <returns></returns>
        public static bool isCompatible(TObject source, TObject target)
        {
            string types;

            if (!isCompatible(source, target, typeof(TargetAttribute), out types))
            {
                return false;
            }

            if (!isCompatible(target, source, typeof(SourceAttribute), out types))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="source"></param>
        /// <param name="target"></param>
        /// <param name="linkType"></param>
        /// <param name="types"></param>
        /// <returns></returns>
        public static bool isCompatible(TObject source, TObject target, Type linkType, out string types)
        {
            bool compatible = false;
            types = "";

            LinkAttribute srcAttr = (LinkAttribute)ReflectionHelper.GetAttribute(source.GetType(), linkType, true);

            // A missing attribute or a null Types list means no link is allowed.
            if (srcAttr == null || srcAttr.Types == null)
                return false;

            foreach (Type type in srcAttr.Types)
            {
                types += "," + type.Name;

                if (type.IsAssignableFrom(target.GetType()))
                {
                    compatible = true;
                }
            }

            // This strips the leading comma from the accumulated list of type names. It assumes
            // Types has at least one entry, because Substring(1) on an empty string throws.
            types = types.Substring(1);
            return compatible;
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public bool Merge(TModel model)
        {
            // Merged objects get a fresh "Mnn_" prefix so their names do not collide with existing
            // ones. For example, with M01_ in use, the prefix becomes M02_.
            string prefix = this.NextModelPrefix();
            foreach (TObject obj in model.Objects.Values)
            {
                // The objects themselves are added, not copies, so they now belong to this model.
                this.AddObject(prefix + obj.Name, obj); // no need to expand objects it happens automatically
            }

            foreach (Link link in model.Links)
            {
                this.Links.Add(link);
            }

            return true;
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="tpeak"></param>
        /// <param name="ttrough"></param>
        /// <param name="varname"></param>
        /// <returns></returns>
        public TProfile AddProfile(double tpeak, double ttrough, string varname = "C01.C")
        {
            return this.AddProfile(new double[] { tpeak, ttrough }, varname);
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="times"></param>
        /// <param name="varname"></param>
        /// <returns></returns>
        public TProfile AddProfile(double[] times, string varname = "C01.C")
        {
            TVariable variable = this.FindSymbol<TVariable>(varname, false);
            if (variable == null)
            {
                return null;
            }

            TProfile profile = this.AddObject("Profile", new TProfile()) as TProfile;
            // Events are expanded first so that observation times are placed after each expanded
            // dose.
            ExpandEvents();

            foreach (TEvent evt in this.Events)  // after expansion!
            {
                if (evt.Type == EventType.On || evt.Type == EventType.RunOn)
                {
                    // Profile points are added only for doses whose duration differs from the
                    // interval.
                    if (evt.Tdur != evt.Tint)
                    {
                        foreach (double time in times)
                        {
                            // Positive offsets are measured from the end of the dose. Zero or
                            // negative offsets are measured from its start, and only when the dose
                            // starts after time zero.
                            if (time > 0)
                            {
                                profile.Factor.AddObservation(evt.Tnul + evt.Tdur + time, 0.0, true).Variable = variable;
                            }
                            else if (evt.Tnul > 0)
                            {
                                profile.Factor.AddObservation(evt.Tnul + time, 0.0, true).Variable = variable;
                            }
                        }
                    }
                }
            }

            return profile;
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="times"></param>
        /// <param name="values"></param>
        /// <param name="delete"></param>
        /// <returns></returns>
        public bool GetProfile(ref double[] times, ref double[] values, bool delete = false)
        {
            TProfile profile = this.FindObject<TProfile>("Profile", false); // returns the TProfile object or null

            if (profile == null)
            {
                return false;
            }

            times = profile.Factor.Observations.Select(obs => obs.Tobs).ToArray();
            values = profile.Factor.Observations.Select(obs => obs.UnitVpred).ToArray();

            if (delete && profile != null)
            {
                this.RemoveObject(profile);
            }

            return true;
        }

        #region Private methods

        private void Resolve(TObject source, TObject target, ExtLocation extloc)
        {
            // Only externals at the given side are considered, and only those with no interactant
            // or with the same interactant as the target. ToList guards against changes during
            // iteration.
            foreach (TSymbol ext in source.Externals.Values.Where(symbol => symbol.ExtLoc == extloc && (symbol.ExtInt == null || symbol.ExtInt == target.Interactant)).ToList())
            {
                if (ext.ExtSymbol == null)
                {
                    TSymbol tgt;

                    if (target.Symbols.TryGetValue(ext.ExtName, out tgt) || target.Externals.TryGetValue(ext.ExtName, out tgt))
                    {
                        // When the matched symbol is itself an external, its resolved symbol is
                        // used. If that is still unresolved, it is skipped so a later pass can
                        // chain through it.
                        if (tgt.ExtName != "")
                        {
                            if (tgt.ExtSymbol != null)
                            {
                                tgt = tgt.ExtSymbol;
                            }
                            else
                            {
                                continue;
                            }
                        }

                        // The binding happens only when the found symbol's type fits the
                        // external's type. The object's field is then pointed at the real symbol.
                        if (ext.GetType().IsAssignableFrom(tgt.GetType()))
                        {
                            ext.ExtSymbol = tgt;
                            ext.Field.SetValue(source, tgt);
                        }
                    }
                }
            }
        }

        private int ReLink()
        {
            foreach (Link link in this.Links)
            {
                Resolve(link.source, link.target, ExtLocation.Target);
                Resolve(link.target, link.source, ExtLocation.Source);
            }

            // This returns how many externals are still unresolved after one pass over all links.
            return this.Externals.Values.Count(symbol => symbol.ExtSymbol == null);
        }

        private int AutoReLink() // circular references will not be resolved
        {
            int LinksToFormFull = this.Externals.Values.Count(symbol => symbol.ExtSymbol == null);

            if (LinksToFormFull > 0)
            {
                // Passes repeat while each pass resolves more externals, so chains of externals
                // resolve over several passes. The loop stops when no progress is made.
                int formedLinksNb = LinksToFormFull;
                do
                {
                    LinksToFormFull = formedLinksNb;
                    formedLinksNb = ReLink();
                }
                while (formedLinksNb < LinksToFormFull);
            }

            return LinksToFormFull;
        }

        // Works off the main class variables to build a model Registry
        private void Reflect()
        {
            this.Objects.Clear();
            BindingFlags flags = BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public;
            FieldInfo[] fields = this.GetType().GetFields(flags);
            this.AddObject("Sys", this.Sys);

            foreach (FieldInfo finfo in fields)
            {
                // Static models register their TObject fields by field name. Array fields get
                // numbered suffixes, for example Cmp_01 and Cmp_02.
                object value = finfo.GetValue(this);

                if (value is TObject && value.GetType() != typeof(TSystem))
                {
                    AddObject(finfo.Name, (TObject)value);
                }
                else if (value is TObject[]) // this wil not work for Dorvoza executables (no Array keyword)
                {
                    for (int i = 0; i < ((TObject[])value).Length; i++)
                    {
                        AddObject(finfo.Name + "_" + (i + 1).ToString("00"), ((TObject[])value)[i]);
                    }
                }
            }
        }

        /// <summary>
        /// 
        /// </summary>
        private void ReOrder()
        {
            var work = new Dictionary<string, TObject>(StringComparer.InvariantCultureIgnoreCase);

            // A new dictionary is built in Order sequence, because iteration order follows
            // insertion order and that order drives handler wiring and lists.
            foreach (TObject obj in this.Objects.Values.OrderBy(ob => ob.Order))
            {
                work.Add(obj.Name, obj);

                foreach (TSymbol s in obj.Symbols.Values.Where(s => s is TVariable))
                {
                    TVariable v = s as TVariable;
                    if (v != null)
                    {
                        v.Observations.Sort();
                    }
                }
            }

            this.Objects = work;
        }

        /// <summary>
        /// 
        /// </summary>
        public void Validate()
        {
            if (AutoReLink() > 0)
            {
                // Externals left unresolved after linking fall back to the object's LinkObject and
                // then to the first BPatient.
                BPatient bpatient = FindObject<BPatient>(null, true); // find the first BPatient type of TObject


                foreach (TObject obj in this.Objects.Values)
                {
                    // A NoInstance type makes any model containing it invalid, but this is checked
                    // only when linking left externals unresolved.
                    if (ReflectionHelper.HasAttribute(obj.GetType(), typeof(NoInstanceAttribute), false))
                    {
                        throw new InstanceNotAllowedException(obj);
                    }

                    foreach (TSymbol ext in obj.Externals.Values)
                    {
                        if (ext.ExtSymbol == null)
                        {
                            AutoResolve(obj.LinkObject, obj);

                            if (ext.ExtSymbol == null)
                            {
                                AutoResolve(bpatient, obj);
                            }
                        }
                    }
                }
            }

            if (AutoReLink() > 0)
            {
                foreach (TObject obj in this.Objects.Values)
                {
                    foreach (TSymbol ext in obj.Externals.Values)
                    {
                        if (ext.ExtSymbol == null)
                        {
                            throw new UnresolvedSymbolException(obj, ext);
                        }
                    }
                }
            }

            List<TObject> oneInstanceObjs = this.Objects.Values.Where(obj => ReflectionHelper.HasAttribute(obj.GetType(), typeof(OneInstanceAttribute), false)).ToList();
            // OneInstance is enforced across all such attributed types together, not per type.
            if (oneInstanceObjs.Count > 1)
            {
                throw new OneInstanceAllowedException(oneInstanceObjs[0]);
            }

            foreach (TObject obj in this.Objects.Values)
            {
                // A MaxOut or MaxIn of 0 means no limit on that link count.
                if (obj.MaxOut != 0 && this.Links.Where(link => link.source == obj).Count() > obj.MaxOut)
                {
                    throw new LinkOutCountException(obj);
                }

                if (obj.MaxIn != 0 && this.Links.Where(link => link.target == obj).Count() > obj.MaxIn)
                {
                    throw new LinkInCountException(obj);
                }
            }
        }

        /// <summary>
        /// 
        /// </summary>
        private void HotwireFixedProcs()
        {
            // All fixed handlers are cleared here, so repeated builds do not add their
            // handlers again.
            this.InitProc = null;
            this.ConnectProc = null;
            this.PreSimProc = null;
            this.FinalProc = null;
            this.ResetProc = null;
            this.PreStepProc = null;
            this.CalcNormProc = null;
            this.CalcDiffProc = null;
            this.OutputProc = null;

            foreach (TObject obj in this.Objects.Values)
            {
                // Only objects that override a step method are wired, which keeps objects that do
                // nothing out of the call chains.
                if (ReflectionHelper.IsOverride(obj, "Init", "TObject"))
                {
                    this.InitProc += obj.Init;
                }

                if (ReflectionHelper.IsOverride(obj, "Connect", "TObject"))
                {
                    this.ConnectProc += obj.Connect;
                }

                if (ReflectionHelper.IsOverride(obj, "Final", "TObject"))
                {
                    // The Final override is wired through PreFinal, not through Final directly.
                    this.FinalProc += obj.PreFinal;
                }

                if (ReflectionHelper.IsOverride(obj, "Reset", "TObject"))
                {
                    this.ResetProc += obj.Reset;
                }

                if (ReflectionHelper.IsOverride(obj, "PreSim", "TObject"))
                {
                    this.PreSimProc += obj.PreSim;
                }

                if (ReflectionHelper.IsOverride(obj, "PreStep", "TObject"))
                {
                    this.PreStepProc += obj.PreStep;
                }

                if (ReflectionHelper.IsOverride(obj, "CalcNorm", "TObject"))
                {
                    this.CalcNormProc += obj.CalcNorm;
                }

                if (ReflectionHelper.IsOverride(obj, "CalcDiff", "TObject"))
                {
                    this.CalcDiffProc += obj.CalcDiff;
                }

                if (ReflectionHelper.IsOverride(obj, "Output", "TObject"))
                {
                    this.OutputProc += obj.Output;
                }
            }
        }

        /// <summary>
        /// 
        /// </summary>
        private void HotwireDynamicProcs()
        {
            if (Sys.LevelVariable != null)
            {
                Sys.LevelVariable.ClearLevelProc();
            }

            // Event and level handlers are cleared first, so rebuilding the model does not attach
            // duplicate handlers.
            foreach (TObject obj in this.Objects.Values)
            {
                obj.ClearEventProc();
            }

            foreach (TObject obj in this.Objects.Values)
            {
                if (ReflectionHelper.IsOverride(obj, "Event", "TObject") && obj.EventObject != null)
                {
                    obj.EventObject.EventProc += obj.Event;
                }

                if (ReflectionHelper.IsOverride(obj, "Level", "TObject") && Sys.LevelVariable != null)
                {
                    Sys.LevelVariable.LevelProc += obj.Level;
                }
            }
        }

        /// <summary>
        /// 
        /// </summary>
        private void Patches()
        {
            if (PlotSet.Xvar == null)
            {
                PlotSet.Xvar = Sys.Tsim;
            }

            if (PlotSet.Yvar != null)
            {
                // When a Y variable is set for plotting, only that variable stays marked as
                // observed.
                this.Variables.Values.ToList().ForEach(v => v.Observed = false);
                PlotSet.Yvar.Observed = true;
            }
        }

        #region Expantion methods

        public void ExpandEvents()
        {
            this.Events.Clear();
            this.HasDelays = false;

            foreach (TObject obj in this.Objects.Values)
            {
                TSymbol tmux = null;

                if (obj.Symbols.ContainsKey("Tmux"))
                {
                    tmux = obj.Symbols["Tmux"];
                }

                foreach (TEvent evt in obj.Events.Where(e => !e.Exclude))
                {
                    var emux = obj.EventMux;

                    // Event multiplexing applies only when the object enables EventMux, has a
                    // "Tmux" symbol, and the dose duration reaches Tmux. Otherwise the event is
                    // expanded as it stands.
                    if (emux == true && tmux != null && evt.Tdur >= tmux.Value)
                    {
                        for (int i = 0; i < evt.Nevt; i++)
                        {
                            TEvent newEvt = evt.Clone();
                            newEvt.Tnul = evt.Tnul + i * evt.Tint;
                            // Each unit-length piece gets Eval/Tdur, so the pieces together
                            // deliver the full amount. For example, Eval 10 over Tdur 2.5 gives
                            // pieces of 4 each.
                            newEvt.Eval *= 1.0 / evt.Tdur;
                            // The cast truncates, so Nevt counts only the whole time units of the
                            // duration. For example, Tdur 2.5 gives 2 pieces of length 1.
                            newEvt.Nevt = (int)evt.Tdur;
                            newEvt.Tdur = 1.0;
                            newEvt.Tint = 1.0;
                            ExpandEvents(newEvt);
                            // This is the fractional remainder of the duration, 0.5 for Tdur 2.5.
                            // It is handled below as one extra shorter piece.
                            double part = evt.Tdur % 1.0;

                            if (part > 0)
                            {
                                TEvent newEvt2 = evt.Clone();
                                // The remainder event gets whatever the whole pieces did not
                                // deliver. With Eval 10, 2 pieces of 4 leave 2.
                                newEvt2.Eval = evt.Eval - (newEvt.Eval * newEvt.Nevt);
                                newEvt2.Nevt = 1;
                                newEvt2.Tdur = part;
                                // The remainder starts right after the last whole piece. For
                                // example, Tnul 0 with 2 pieces starts it at time 2.
                                newEvt2.Tnul = newEvt.Tnul + newEvt.Nevt;
                                newEvt2.Tint = 0;
                                ExpandEvents(newEvt2);
                            }
                        }
                    }
                    else
                    {
                        ExpandEvents(evt);
                    }
                }
            }

            // CalcEvts walks Events by index and stops at the first time mismatch, so the list
            // must be sorted by time after expansion.
            this.Events.Sort();
        }

        private void ExpandEvents(TEvent evt)
        {
            // Each repetition yields an on event at its start and, when Tdur > 0, an off event
            // Tdur later. A zero-duration dose produces only the on event.
            for (int i = 0; i < evt.Nevt; i++)
            {
                if (evt.DelaySymbol != null)
                {
                    this.HasDelays = true;
                }

                // Expansion depends on which handlers the object provides. EventOn/EventOff and
                // EventRun each add their own on/off pair, so an object with both gets both pairs.
                if(evt.Object.hasMethod("EventOn")) 
                {
                    TEvent evton = evt.Expand(i, 0.0, null, evt.Object.EventOn, EventType.On);
                    this.Events.Add(evton);

                    if (evt.Object.hasMethod("EventOff"))
                    {
                        if (evt.Tdur > 0.0)
                        {
                            // The off event is given its matching on event, which pairs the two
                            // for the same repetition.
                            TEvent evtoff = evt.Expand(i, evt.Tdur, evton, evt.Object.EventOff, EventType.Off);
                            this.Events.Add(evtoff);
                        }
                    }
                }

                if (evt.Object.hasMethod("EventRun"))
                {
                    TEvent evton = evt.Expand(i, 0.0, null, evt.Object.EventRun, EventType.RunOn);
                    this.Events.Add(evton);

                    if (evt.Tdur > 0.0)
                    {
                        TEvent evtoff = evt.Expand(i, evt.Tdur, evton, null, EventType.RunOff);
                        this.Events.Add(evtoff);
                    }
                }
            }
        }

        public void ExpandObservations()
        {
            this.Observations.Clear();

            foreach (TVariable v in this.Variables.Values)
            {
                if (v.Object.Name != "Sys")
                {
                    if (!(v is TIntVariable))
                    {
                        // Zero observations are excluded for log-distributed or
                        // Classical/Proportional weighted variables. Excluded observations never
                        // enter the model list.
                        if (v.LogDist || v.Weighting == EWeighting.Classical || v.Weighting == EWeighting.Proportional)
                        {
                            foreach (TObservation obs in v.Observations)
                            {
                                if (obs.Value == 0)
                                {
                                    // The Exclude flag is stored on the observation itself, so it
                                    // stays set across later expansions.
                                    obs.Exclude = true;
                                }
                            }
                        }
                    }

                    foreach (TObservation obs in v.Observations.Where(obs => !obs.Exclude))
                    {
                        this.Observations.Add(obs);
                    }
                }
            }

            // CalcObs consumes observations in index order and stops at the first one whose time
            // differs, so the list has to be sorted.
            this.Observations.Sort();
        }

        public void RestoreObservations()
        {
            ExpandObservations();
        }

        public void ProfileObservations(TObject obj, TDifVariable var, double Tpeak, double Ttrough)
        {
            this.Observations.Clear();
            double nextEventTime;

            for (int i = 0; i < obj.Events.Count; i++)
            {
                TEvent evt = obj.Events[i];

                // Only non-final events have a next start time. The value 0.0 marks that there is
                // no following event.
                if (i < obj.Events.Count - 1)
                {
                    nextEventTime = obj.Events[i + 1].Tnul;
                }
                else
                {
                    nextEventTime = 0.0;
                }

                for (int j = 0; j < evt.Nevt; j++)
                {
                    TObservation observationPeak = new TObservation(this.Sys.Tsim);
                    TObservation observationTrough = new TObservation(this.Sys.Tsim);

                    observationPeak.Tobs = evt.Tnul + (j * evt.Tint) + Tpeak;
                    // The trough falls one dosing interval after the peak's dose, offset by
                    // Ttrough. With Tnul 0, Tint 12 and j 0, it lands at 12 + Ttrough.
                    observationTrough.Tobs = evt.Tnul + ((j + 1) * evt.Tint) + Ttrough;

                    // The last repetition's trough moves to the start of the next event, so it
                    // sits right before the next regimen begins.
                    if (j == (evt.Nevt - 1) && nextEventTime > 0.0)
                    {
                        observationTrough.Tobs = nextEventTime + Ttrough;
                    }

                    // Negative times, for example from a negative offset on the first dose, are
                    // dropped.
                    if (observationPeak.Tobs >= 0)
                    {
                        this.Observations.Add(observationPeak);
                    }

                    if (observationTrough.Tobs >= 0)
                    {
                        this.Observations.Add(observationTrough);
                    }
                }
            }

            this.Observations.Sort();
        }
        #endregion Expansion methods

        #region Reset methods

        private void ResetObjects()
        {
            foreach (TVariable symbol in this.Variables.Values)
            {
                // Every variable returns to its initial value before the object Reset handlers
                // run, so those handlers see fresh starting values.
                symbol.Value = symbol.Vini;

                if (symbol is TDifVariable)
                {
                    (symbol as TDifVariable).pSS = 0.0;
                }
            }

            if (ResetProc != null)
            {
                ResetProc();
            }

            // CalcNorm runs once after reset so that normal variables are consistent with the
            // reset state before the first step.
            if (CalcNormProc != null)
            {
                CalcNormProc();
            }
        }

        private void ResetEvents()
        {
            this.EventIndex = 0;
            this.ActiveEvents.Clear();
            this.Events.ForEach(evt => { evt.Exclude = false; });

            // Without delays, Texe is not recomputed, and the list stays in the order ExpandEvents
            // sorted it.
            if (!this.HasDelays)
            {
                return;
            }

            bool isOrdered = true;
            // Time is compared as a long here. The list is treated as ordered when event times
            // never decrease.
            long previousTime = 0;

            foreach (TEvent evt in this.Events)
            {
                if (evt.DelaySymbol != null)
                {
                    // A delayed event executes at its nominal start plus the current delay value.
                    // Because the delay may change between runs, this is recomputed on every
                    // reset.
                    evt.Texe = evt.Tnul + evt.DelaySymbol.Value;
                }
                else
                {
                    evt.Texe = evt.Tnul;
                }

                // The list is re-sorted only when the new execution times break the ordering,
                // which saves a sort on most resets.
                if (evt.Time < previousTime)
                {
                    isOrdered = false;
                }

                previousTime = evt.Time;
            }

            if (!isOrdered)
            {
                this.Events.Sort();
            }
        }

        /// <summary>
        /// 
        /// </summary>
        public void ResetObservations()
        {
            this.ObservationIndex = 0;

            foreach (TIntVariable v in this.IntVariables.Values)
            {
                // Integer variables reset their own observation state. The global index restarts
                // at the first observation.
                v.ResetObservations(false);
            }
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="restore"></param>
        public void SwapPopParm(bool restore)
        {
            foreach (TParameter parm in this.Parameters.Values.Where(p => !p.ReadOnly))
            {
                if (restore)
                {
                    parm.UnitValue = parm.UnitPini;
                }
                else
                {
                    // The current value is saved in UnitPini before switching to the population
                    // value, so SwapPopParm(true) can restore it.
                    parm.UnitPini = parm.UnitValue;
                    parm.UnitValue = parm.UnitPopValue;
                }
            }
        }

        /// <summary>
        /// 
        /// </summary>
        public void SetPopParm()
        {
            foreach (TParameter parm in this.Parameters.Values.Where(p => !p.ReadOnly))
            {
                parm.UnitValue = parm.UnitPopValue;
                parm.UnitSdev = 0.0;
            }

            // Individual correlations are discarded because population values carry no individual
            // spread. Population correlations in Porr are kept.
            this.Corr.Clear();
        }

        #endregion Reset methods

        #region Private helpers

        private string NextModelPrefix()
        {
            string prefix = "";

            // An empty model gets no prefix. Otherwise the first "Mnn_" not used by any object
            // name is taken.
            if (this.Objects.Count > 0)
            {
                int i = 0;
                TObject obj;
                do
                {
                    i++;
                    prefix = "M" + i.ToString("00") + "_";
                    obj = this.Objects.Values.FirstOrDefault(ob => ob.Name.StartsWith(prefix));
                }
                while (obj != null);
            }

            return prefix;
        }
        #endregion Private helpers
        #endregion private methods
    }
}
