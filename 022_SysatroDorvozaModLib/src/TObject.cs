using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Sysatro.Dorvoza.ModLib
{
    /// <summary>
    /// Base of every model object. Its public symbol fields become the object's symbols (or, when
    /// they name another object's symbol, its externals); the model calls the virtual steps below
    /// only on objects that override them (see ReflectionHelper.IsOverride), so none of them may be
    /// overloaded.
    /// </summary>
    public class TObject
    {
        public const double ln2 = 0.69314718055994530942;
        public const double small = 1E-10;

        private static int lastID;

        public TModel Model;
        public TSystem Sys;
        public string Name = "";
        public int Order;
        public int ID;
        public string Notes;
        public int MaxIn;           // most links into the object, 0 for no limit
        public int MaxOut;          // most links out of the object, 0 for no limit
        public TObject LinkObject;  // object to resolve externals from when no link resolves them
        public TObject EventObject; // object whose events reach Event
        public bool Interactant;
        public bool EventMux;
        public bool ForceMolar;
        public bool FixedSubstance = true;
        public bool HideSchedule;
        public bool NoPop;
        public bool NoCI;
        public double MWR = 1;      // molar weight ratio of the target substance to this one
        public double MWRi = 1;     // same ratio for a second target
        public TSubstance Substance;
        public EDirection Direction;

        public List<TEvent> Events = new List<TEvent>();
        public Dictionary<string, TSymbol> Symbols = new Dictionary<string, TSymbol>();
        public Dictionary<string, TSymbol> Externals = new Dictionary<string, TSymbol>();
        public Dictionary<string, TVariable> Variables = new Dictionary<string, TVariable>();
        public Dictionary<string, TDifVariable> DifVariables = new Dictionary<string, TDifVariable>();
        public Dictionary<string, TIntVariable> IntVariables = new Dictionary<string, TIntVariable>();
        public Dictionary<string, TParameter> Parameters = new Dictionary<string, TParameter>();
        public Dictionary<string, TConstant> Constants = new Dictionary<string, TConstant>();
        public Dictionary<string, TEvtConstant> EvtConstants = new Dictionary<string, TEvtConstant>();
        public Dictionary<string, TOptConstant> OptConstants = new Dictionary<string, TOptConstant>();

        /// <summary>
        /// Raised before (pre true) and after each event of this object; the system object hears
        /// the events of all objects.
        /// </summary>
        public event EventProcHandler EventProc;

        public TObject()
        {
            ID = ++lastID;
            var inout = (MaxInOutAttribute)ReflectionHelper.GetAttribute(GetType(), typeof(MaxInOutAttribute), true);
            if (inout != null)
            {
                MaxIn = inout.MaxIn;
                MaxOut = inout.MaxOut;
            }
            var direction = (DirectionAttribute)ReflectionHelper.GetAttribute(GetType(), typeof(DirectionAttribute), true);
            if (direction != null)
                Direction = direction.Direction;
        }

        /// <summary>
        /// Value of a symbol of this object by its short name, in standard units.
        /// </summary>
        public double this[string name]
        {
            get
            {
                TSymbol symbol;
                if (Symbols.TryGetValue(name, out symbol)) return symbol.Value;
                if (Externals.TryGetValue(name, out symbol) && symbol.ExtSymbol != null) return symbol.ExtSymbol.Value;
                throw new UnknownSymbolException(Name + "." + name);
            }
        }

        #region Virtual steps

        public virtual void Init() { }
        public virtual void Connect() { }
        public virtual void Final() { }
        public virtual void Reset() { }
        public virtual void PreSim() { }
        public virtual void PreStep() { }
        public virtual void CalcNorm() { }
        public virtual void CalcDiff() { }
        public virtual void Output(OutType outtype) { }
        public virtual void Level(bool up) { }
        public virtual void Disconnect(TObject obj) { }

        /// <summary>Dose given at the start of an event.</summary>
        public virtual void EventOn() { }
        /// <summary>Undoes EventOn at the end of an event of some duration.</summary>
        public virtual void EventOff() { }
        /// <summary>Contribution of an active event, computed at every step.</summary>
        public virtual void EventRun() { }
        /// <summary>True when an active event no longer contributes.</summary>
        public virtual bool EventStop() { return false; }
        /// <summary>Notification of an event of the EventObject, before (pre) and after it.</summary>
        public virtual void Event(bool pre, TEvent evt) { }

        /// <summary>
        /// Copies the event into the event constants, by their type; stdUnit false reads the
        /// event's values in the constants' units.
        /// </summary>
        public virtual void SetEvent(TEvent evt, bool stdUnit = true)
        {
            foreach (TEvtConstant c in Symbols.Values.OfType<TEvtConstant>())
            {
                switch (c.ConType)
                {
                    case EvtConstantType.Eval: c.SetValue(evt.Eval, stdUnit); break;
                    case EvtConstantType.Tnul: c.SetValue(evt.Tnul, stdUnit); break;
                    case EvtConstantType.Tdur: c.SetValue(evt.Tdur, stdUnit); break;
                    case EvtConstantType.Tint: c.SetValue(evt.Tint, stdUnit); break;
                    case EvtConstantType.Nevt: c.SetValue(evt.Nevt, stdUnit); break;
                }
            }
        }

        /// <summary>
        /// Copies the event constants into the event, the mirror of SetEvent.
        /// </summary>
        public virtual void GetEvent(TEvent evt, bool stdUnit = true)
        {
            foreach (TEvtConstant c in Symbols.Values.OfType<TEvtConstant>())
            {
                switch (c.ConType)
                {
                    case EvtConstantType.Eval: evt.Eval = c.GetValue(stdUnit); break;
                    case EvtConstantType.Tnul: evt.Tnul = c.GetValue(stdUnit); break;
                    case EvtConstantType.Tdur: evt.Tdur = c.GetValue(stdUnit); break;
                    case EvtConstantType.Tint: evt.Tint = c.GetValue(stdUnit); break;
                    case EvtConstantType.Nevt: evt.Nevt = (int)c.GetValue(stdUnit); break;
                }
            }
        }

        /// <summary>
        /// Runs Final; the model wires this in place of Final.
        /// </summary>
        public void PreFinal()
        {
            Final();
        }

        #endregion

        #region Type and method checks

        /// <summary>True if the object is exactly of one of the types.</summary>
        public bool TypeOf(params Type[] types)
        {
            return TypeOf(false, types);
        }

        /// <summary>True if the object is of one of the types, or with inherit derives from one.</summary>
        public bool TypeOf(bool inherit, params Type[] types)
        {
            Type type = GetType();
            return types.Any(t => inherit ? t.IsAssignableFrom(type) : t == type);
        }

        /// <summary>True if the object's class overrides the named step of TObject.</summary>
        public bool hasMethod(string name)
        {
            return ReflectionHelper.IsOverride(this, name, "TObject");
        }

        #endregion

        #region Symbols

        /// <summary>
        /// Collects the symbol fields: named after their field (elements of an array field after
        /// the field and their 1-based index, as "ST_1"), owned by this object and listed with the
        /// model. A symbol with an external name goes to Externals; an external keeps its entry
        /// when its field already points at the symbol it was resolved to.
        /// </summary>
        public void Reflect()
        {
            Symbols.Clear();
            foreach (FieldInfo field in ReflectionHelper.GetNonHiddenFields(GetType(), null).Values)
            {
                if (typeof(TSymbol).IsAssignableFrom(field.FieldType))
                {
                    TSymbol external;
                    if (Externals.TryGetValue(field.Name, out external))
                        Register(field.Name, external, field);
                    else
                        Register(field.Name, (TSymbol)field.GetValue(this), field);
                }
                else if (field.FieldType.IsArray && typeof(TSymbol).IsAssignableFrom(field.FieldType.GetElementType()))
                {
                    var symbols = (TSymbol[])field.GetValue(this);
                    for (int i = 0; symbols != null && i < symbols.Length; i++)
                        Register(field.Name + "_" + (i + 1), symbols[i], field);
                }
            }
        }

        private void Register(string name, TSymbol symbol, FieldInfo field)
        {
            if (symbol == null || (symbol.Object != null && symbol.Object != this))
                return;
            symbol.Name = name;
            symbol.Object = this;
            symbol.Sys = Sys;
            symbol.Field = field;
            if (string.IsNullOrEmpty(symbol.Description))
            {
                var description = (DescriptionAttribute)Attribute.GetCustomAttribute(field, typeof(DescriptionAttribute));
                if (description != null) symbol.Description = description.Description;
            }
            if (symbol.ExtName != "")
            {
                Externals[name] = symbol;
                if (Model != null) Model.Externals[symbol.FullName] = symbol;
            }
            else
            {
                Symbols[name] = symbol;
                if (Model != null) Model.Symbols[symbol.FullName] = symbol;
            }
        }

        /// <summary>
        /// Sorts the symbols into the typed lists.
        /// </summary>
        public void BuildLists()
        {
            Variables.Clear(); DifVariables.Clear(); IntVariables.Clear(); Parameters.Clear();
            Constants.Clear(); EvtConstants.Clear(); OptConstants.Clear();
            foreach (TSymbol s in Symbols.Values)
            {
                if (s is TVariable) Variables.Add(s.Name, (TVariable)s);
                if (s is TDifVariable) DifVariables.Add(s.Name, (TDifVariable)s);
                if (s is TIntVariable) IntVariables.Add(s.Name, (TIntVariable)s);
                if (s is TParameter) Parameters.Add(s.Name, (TParameter)s);
                if (s is TConstant) Constants.Add(s.Name, (TConstant)s);
                if (s is TEvtConstant) EvtConstants.Add(s.Name, (TEvtConstant)s);
                if (s is TOptConstant) OptConstants.Add(s.Name, (TOptConstant)s);
            }
        }

        public void RemoveSymbol(TSymbol symbol)
        {
            Symbols.Remove(symbol.Name); Externals.Remove(symbol.Name);
            Variables.Remove(symbol.Name); DifVariables.Remove(symbol.Name); IntVariables.Remove(symbol.Name);
            Parameters.Remove(symbol.Name); Constants.Remove(symbol.Name);
            EvtConstants.Remove(symbol.Name); OptConstants.Remove(symbol.Name);
        }

        /// <summary>
        /// Makes the derived ones of a group of parameters (those read-only) agree with the
        /// editable ones: their population values from the editable population values, their
        /// values from the values.
        /// </summary>
        protected void ConvertParameters(params TParameter[] parms)
        {
            TParameter[] editable = parms.Where(p => !p.ReadOnly).ToArray();
            double[] values = editable.Select(p => p.Value).ToArray();
            foreach (TParameter p in editable) p.Value = p.PopValue;
            CalcNorm();
            foreach (TParameter p in parms.Where(p => p.ReadOnly)) p.PopValue = p.Value;
            for (int i = 0; i < editable.Length; i++) editable[i].Value = values[i];
            CalcNorm();
            foreach (TParameter p in parms.Where(p => p.ReadOnly)) p.Vini = p.Value;
        }

        #endregion

        #region Substance

        /// <summary>Gives dst the substance of src, unless src has none.</summary>
        protected static void CopySubstance(TObject src, TObject dst)
        {
            if (src != null && dst != null && src.Substance != null)
                dst.Substance = src.Substance;
        }

        /// <summary>
        /// Ratio of the molar weights of the target's substance to the source's: an amount of the
        /// source substance times this ratio is the amount of the target substance. 1 when either
        /// has no molar weight.
        /// </summary>
        protected static double MolRatio(TObject target, TObject source)
        {
            if (target == null || source == null || target.Substance == null || source.Substance == null)
                return 1;
            if (target.Substance.MolWeight <= 0 || source.Substance.MolWeight <= 0)
                return 1;
            return target.Substance.MolWeight / source.Substance.MolWeight;
        }

        #endregion

        #region Events

        /// <summary>
        /// Adds a dosing event in standard units; the object's event constants may adjust it (e.g.
        /// a default duration). clear removes the object's earlier events first.
        /// </summary>
        public TEvent AddEvent(bool clear, double eval, double tnul, double tdur, double tint, int nevt, double udat = 0)
        {
            if (clear) Events.Clear();
            return AddEvent(eval, tnul, tdur, tint, nevt, udat);
        }

        public TEvent AddEvent(double eval, double tnul, double tdur, double tint, int nevt, double udat)
        {
            return Add(new TEvent(this, eval, tnul, tdur, tint, nevt, udat), true);
        }

        /// <summary>
        /// Adds a dosing event given in the units of the object's event constants.
        /// </summary>
        public TEvent AddUnitEvent(double eval, double tnul, double tdur, double tint, int nevt, double udat)
        {
            return Add(new TEvent(this, eval, tnul, tdur, tint, nevt, udat), false);
        }

        private TEvent Add(TEvent evt, bool stdUnit)
        {
            SetEvent(evt, stdUnit);
            GetEvent(evt, true);
            evt.ID = Events.Count + 1;
            Events.Add(evt);
            if (Model != null) Model.ExpandEvents();
            return evt;
        }

        internal void RaiseEvent(bool pre, TEvent evt)
        {
            if (EventProc != null) EventProc(pre, evt);
        }

        public void ClearEventProc()
        {
            EventProc = null;
        }

        #endregion

        public override string ToString()
        {
            return Name + " (" + GetType().Name + ")";
        }
    }
}
