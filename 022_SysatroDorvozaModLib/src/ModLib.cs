/*
 * Provides shared pieces for the modelling library: callback delegate shapes, enums whose many
 * alias names map onto a few values, and conversion between seconds and integer ticks. TUnit
 * converts a symbol's unit and returns the scale factor, switching between mass and molar units
 * through the substance's molecular weight. It also lists unit names, filtered by the symbol's
 * substance, and writes a unit as C# source or XML. ReflectionHelper gathers fields and properties
 * along the inheritance chain, finds instantiable subclasses in an assembly and reads or writes
 * members by name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Globalization;
using System.Reflection;
using System.Xml.Serialization;

using Sysatro.Dorvoza.NumLib;
using Sysatro.Dorvoza.MatLib;

namespace Sysatro.Dorvoza.ModLib {
    public delegate void ObjectProcHandler();
    public delegate void OutputProcHandler(OutType outtype);
    public delegate void LevelProcHandler(bool up);
    public delegate void EventProcHandler(bool pre, TEvent evt);
    public delegate void DebugProcHandler(int index, string msg);

    // Second names are those the callers use for the same members: the simulator's outputs, the
    // sampler's and the dosing searches' cases (the value before a dose, after it, at the end of
    // an infusion, at a maximum or minimum, at a level crossing).
    public enum OutType {Norm, PreOn, PostOn, PreOff, PostOff, Max, Min, Obs, Up, Down,
        /// <summary>
        /// Aliases share the value of the member they name, so OutType.Dose == OutType.PostOn is
        /// true, and a switch cannot list two aliases of one value as separate cases.
        /// </summary>
        Normal = Norm, EventOn = PreOn, PostEventOn = PostOn, EventOff = PreOff, PostEventOff = PostOff,
        MaxDetect = Max, MinDetect = Min, PhaseUp = Up, PhaseDown = Down,
        Normalize = PreOn, MinimumOrMaximum = PreOn, Step = PreOn, Average = PreOn, DATA = PreOn,
        PostEvent = PostOn, Dose = PostOn, Event = PostOn, INTV_STOP = PostOn,
        CalcNorm = PreOff, Updating = PreOff, Flat = PreOff, Tmax = PreOff, FINISH = PreOff,
        CalcDiff = Max, MaximumLevel = Max, Peak = Max, SS = Max,
        RK1 = Min, Trough = Min, Finish = Min, Average2 = Min, TVAR_MIN = Min,
        PreEvent = Obs, LevelMax = Down, Notify = Down, Level = Down};
    // Source: found in the object linked to this one; Target: found in the object this one links to.
    public enum ExtLocation {Source = 0, Target = 1, Any = 2,
        /// <summary>
        /// None has the same value as Source (0), so a None value cannot be told apart from Source;
        /// Any (2) has no alias.
        /// </summary>
        First = Source, Self = Source, Patient = Source, Extern = Source,
        OutPort = Target, None = Source, Interactant = Target, Forced = Target, Ext = Target, linear = Target};
    public enum EvtConstantType {Eval, Tnul, Tdur, Tint, Nevt,
        EvtValue = Eval, Value = Eval, Fixed = Eval, EvtTnul = Tnul, Start = Tnul, Phase = Tnul,
        EvtTdur = Tdur, Duration = Tdur, EvtTint = Tint, Interval = Tint, EvtNevt = Nevt, Number = Nevt, Event = Nevt};
    // On/Off: doses given at once (EventOn, EventOff); RunOn/RunOff: doses active over a time
    // (EventRun each step). The callers' pairs name the two kinds of start, or of end.
    public enum EventType {On = 0, Off = 1, RunOn = 2, RunOff = 3,
        /// <summary>
        /// Off has a single alias (IV_INJ_RATE), while On, RunOn and RunOff each carry several.
        /// </summary>
        BolusEvent = On, InfusionEvent = RunOn, InfusionStopEvent = RunOff,
        Dosing = On, Truncation = RunOn, PRE_DOS = On, IN_DOS = RunOn, Positive = On, Negative = RunOn,
        IV_INJ = On, MI_INJ = RunOn, IV_INJ_RATE = Off, MI_INJ_RATE = RunOff};
    public enum EDirection {None=0, Causal=1, Interactive=2, UniDirectional=3, BiDirectional=4, Source=5,
        Reverse = Causal, InOut = Interactive, Output = UniDirectional, Clearance = BiDirectional, In = Source};

    public static class TimeUtils {
        /// <summary>
        /// Ticks per second: 60 * 6000 = 360000. The field is mutable and static, so changing it
        /// rescales every later DiscreteTime and FloatTime call.
        /// </summary>
        public static int Tres = 60 * 6000;

        public static long DiscreteTime(double time) {
            // Adding 0.5 before the truncating cast rounds non-negative times to the nearest tick:
            // 1.5 s gives 540000.5, which becomes 540000.
            return (long)(time * Tres + 0.5); // in ticks
        }

        public static double FloatTime(long time) {
            // This is the inverse of DiscreteTime: 540000 ticks / 360000 = 1.5.
            return (double)time / Tres; // in sec
        }

        public static DateTime ParseDate(string date) {
            return ParseDate(date, "dd-MM-yyyy HH:mm");
        }

        public static DateTime ParseDate(string date, string format) {
            // A shorter input is parsed with only the matching prefix of the format, so a
            // 10-character date-only string uses dd-MM-yyyy and gets a midnight time. A string
            // longer than the format is not trimmed, so ParseExact throws FormatException.
            if (date.Length < format.Length)
                format = format.Substring(0, date.Length);
            return DateTime.ParseExact(date, format, CultureInfo.InvariantCulture);
        }
    }

    public class TUnit {

        public string Name { get; private set; }
        public double Factor { get; set; }
        public bool IsMolar { get; private set; }
        public bool IsFixed { get; set; }
        public TQuantity Quantity { get; private set; }

        public TUnit() {
            this.Name = "";
            this.Factor = 1;
            this.IsMolar = false;
            this.IsFixed = false;
            this.Quantity = TQuantity.None;
        }

        public TUnit(string name) : this() {
            this.Name = name;
        }

        public TUnit(string name, double factor, bool ismolar) : this(name) {
            this.Factor = factor;
            this.IsMolar = ismolar;
        }

        public TUnit(TQuantity quantity, string name) : this(name) {
            this.Quantity = quantity;
        }

        public TUnit(TQuantity quantity, string name, double factor) : this(name, factor, false) {
            this.Quantity = quantity;
        }

        public TUnit(TQuantity quantity, string name, double factor, bool ismolar) : this(name, factor, ismolar) {
            this.Quantity = quantity;
        }

        /// <summary>
        /// The copy takes Quantity, Name, Factor and IsMolar; IsFixed goes back to false through
        /// the constructor chain.
        /// </summary>
        public TUnit(TUnit unit) : this(unit.Quantity, unit.Name, unit.Factor, unit.IsMolar) {}

        /// <summary>
        /// Quantities are compared by name only, Factor by exact double equality, and IsFixed is
        /// ignored.
        /// </summary>
        public bool IsEquivalent(TUnit unit) {
            return (
                this.Name == unit.Name &&
                this.Factor == unit.Factor &&
                this.IsMolar == unit.IsMolar &&
                this.Quantity.Name == unit.Quantity.Name
            );
        }

        public string ToSource() {
            // quantity could be custom, 
            // unit should be registered in quantity dict or not

            string QTStr = "TQuantity." + this.Quantity.Name;
            // The "R" format with the invariant culture lets the factor round-trip exactly in the
            // generated source.
            string UTStr = ", \"" + this.Name + "\", " + this.Factor.ToString("R", CultureInfo.InvariantCulture) + ", " + (this.IsMolar ? "true" : "false");

            if(TQuantity.Quantities.ContainsKey(this.Quantity.Name)) { // dict contains apriori quant
                if(this.Quantity.Units.ContainsKey(this.Name)) {
                    // For a known quantity with a registered unit, the result is new
                    // TUnit(TQuantity.<quantity>.Units["<unit>"]), which goes through the copy
                    // constructor. Otherwise the name, factor and molar flag are spelled out.
                    UTStr = ".Units[\"" + this.Name + "\"]";
                }
            } else {
                if(this.Quantity.Description == this.Quantity.Name) { // no custom desc
                    // A quantity missing from TQuantity.Quantities is rebuilt inline, and its
                    // description is passed only when it differs from the name.
                    QTStr = "new TQuantity(\"" + this.Quantity.Name + "\")";
                } else {
                    QTStr = "new TQuantity(\"" + this.Quantity.Name + "\", \"" + this.Quantity.Description + "\")";
                }
            }
            return "new TUnit(" + QTStr + UTStr + ")";
        }

        public void ToXML(XmlElement e) {
            e.SetAttribute("value", this.Name);
            e.SetAttribute("type", this.GetType().Name);
            // Factor is written with the current culture's number format, unlike ToSource, which
            // uses the invariant culture.
            e.SetAttribute("factor", this.Factor.ToString());
            e.SetAttribute("quantity", this.Quantity.Name);
            e.SetAttribute("description", this.Quantity.Description);
            e.SetAttribute("ismolar", this.IsMolar.ToString());
        }

        public override string ToString() {
            return string.Format("Unit     = {0}\nQuantity = {1}\n", this.Name, this.Quantity.Name);
        }


        #region Static Methods

        // update symbol's unit and return the factor correction
        public static double UpdateSymbolUnit(TSymbol sym, TUnit unit) {
            // Null inputs return 1 and leave the symbol's unit unchanged.
            double factor = 1;

            if(sym == null || sym.Unit == null || unit == null) {
                return factor;
            }

            // The factor is old/new: an old factor of 1000 and a new factor of 1 give 1000.
            factor  = sym.Unit.Factor / unit.Factor;

            if(sym.Object != null && sym.Object.Substance != null) {
                // The molar adjustment happens only when the symbol has an object with a
                // substance. Going from mass to molar with MolWeight 250 turns a factor of 1 into
                // 0.004; molar to mass multiplies instead.
                if(!sym.Unit.IsMolar && unit.IsMolar) {
                    factor /= sym.Object.Substance.MolWeight;
                } else if(sym.Unit.IsMolar && !unit.IsMolar) {
                    factor *= sym.Object.Substance.MolWeight;
                }
            }
            sym.Unit = new TUnit(unit);
            return factor;
        }

        public static List<string> ListSymbolUnits(string name, TModel model, bool common = false) {
            // If no symbol is found, the null check in the overload below returns an empty list.
            return ListSymbolUnits(model.FindSymbol<TSymbol>(name, true), common);
        }

        public static List<string> ListSymbolUnits(TSymbol sym, bool common = false) {
            List<TUnit> units;
            List<string> unitStrings;

            if(sym == null) {
                return new List<string>();
            }

            // only for amount (!) when substance is not molar
            if(sym.Unit.Quantity.BaseQuantity != TQuantity.Amount) {
                units = sym.Quantity.Units.Values.ToList();
            } else {
                // molnotforced is true with no object, or when the object neither forces molar nor
                // has a substance named "Molar". molsubstance is true when the substance has
                // MolWeight > 1 or is named "Molar".
                bool molnotforced  = (sym.Object == null) || (! sym.Object.ForceMolar && ! (sym.Object.Substance != null && sym.Object.Substance.Name == "Molar"));
                bool molsubstance  = (sym.Object != null && sym.Object.Substance != null && (sym.Object.Substance.MolWeight > 1 || sym.Object.Substance.Name == "Molar"));
                // Both flags true gives all units; only molnotforced gives non-molar units; only
                // molsubstance gives molar units; neither gives an empty list. For example,
                // ForceMolar with MolWeight 1 gives no units, and a substance named "Molar" gives
                // molar units only.
                if(molnotforced && molsubstance) {
                    units = sym.Quantity.Units.Values.ToList();
                } else if(molnotforced &&  ! molsubstance) {
                    units = sym.Quantity.Units.Values.Where(unit => !unit.IsMolar).ToList();
                } else if( ! molnotforced && molsubstance) {
                    units = sym.Quantity.Units.Values.Where(unit =>  unit.IsMolar).ToList();
                } else {
                    units = new List<TUnit>();
                }
            }            

            // Sorting on false-before-true puts non-molar units first, then each group is ordered
            // by name.
            unitStrings = units.OrderBy(unit => unit.IsMolar).ThenBy(unit => unit.Name).Select(unit => unit.Name).ToList();

            if(common) {
                FilterUncommon(sym.Quantity, unitStrings);
            }

            return unitStrings;
        }

        public static List<string> ListSymbolUnits(TQuantity quant, bool common = false) {            
            List<string> unitStrings = quant.Units.Values.ToList().OrderBy(unit => unit.IsMolar).ThenBy(unit => unit.Name).Select(unit => unit.Name).ToList();

            if(common) {
                FilterUncommon(quant, unitStrings);
            }

            return unitStrings;
        }

        public static List<string> ListCreatUnits() {
            // A new list is built on each call, so callers may change it freely.
            return new List<string> {"µmol/L", "mmol/L", "mg/dL", "mg/L", "µg/mL"};
        }

        public static List<string> ListCystatinUnits() {
            return new List<string> {"mg/dL", "mg/L", "µg/mL"};
        }
                
        private static void FilterUncommon(TQuantity quant, List<string> units) {
            if(quant.Name == TQuantity.Conc.Name) {
                // The list is changed in place, and matching is by substring in the unit name:
                // "vg/" for concentration, "vg" for amount.
                units.RemoveAll(unit => unit.Contains("vg/"));
            }
            if(quant.Name == TQuantity.Amount.Name) {
                units.RemoveAll(unit => unit.Contains("vg"));
            }
        }

        #endregion
    }

    public static class ReflectionHelper {
        public static Dictionary<string, FieldInfo> GetNonHiddenFields(Type type, Dictionary<string, FieldInfo> list) {
            if(list == null)
                list = new Dictionary<string, FieldInfo>();

            // DeclaredOnly limits each pass to one class, and the recursion below then walks the
            // base types.
            FieldInfo[] fields = type.GetFields(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.DeclaredOnly);
            foreach(FieldInfo field in fields) {
                // IsFamily is true only for protected members, so private, internal and protected
                // internal fields are all skipped.
                if(!field.IsPublic && !field.IsFamily)
                    continue; // we skip fields that are private or internal.
                if(!list.ContainsKey(field.Name)) {
                    list.Add(field.Name, field);
                } else {
                    // Derived types are visited first, so a base field with the same name as a
                    // field already collected, that is a hidden field, throws here.
                    throw new HiddenFieldException(type, field);
                }
            }

            // The same dictionary is filled at every level; passing null starts a new one.
            if(type.BaseType != null)
                GetNonHiddenFields(type.BaseType, list);

            return list;
        }

        public static Dictionary<string, PropertyInfo> GetProperties(Type type) {
            Dictionary<string, PropertyInfo> dict = new Dictionary<string, PropertyInfo>();
            PropertyInfo[] properties = type.GetProperties(BindingFlags.Instance | BindingFlags.Public);
            foreach(PropertyInfo property in properties) {
                // Add throws ArgumentException if two public instance properties share a name.
                dict.Add(property.Name, property);
            }
            return dict;
        }

        public static bool IsOverride(TObject obj, string method, string basetype) {
            // Only simple type names are compared. GetMethod finds public methods only, throws
            // AmbiguousMatchException for overloaded names, and a missing method ends in
            // NullReferenceException.
            return obj.GetType().GetMethod(method).DeclaringType.Name != basetype;
        }

        public static bool HasAttribute(Type typ, Type att, bool inherit) {
            return (Attribute.GetCustomAttribute(typ, att, inherit) != null);
        }

        public static Attribute GetAttribute(Type typ, Type att, bool inherit) {
            return Attribute.GetCustomAttribute(typ, att, inherit);
        }

        public static List<Type> EnumClasses(string assembly, Type baseType) {
            return EnumClasses(Assembly.Load(assembly), baseType);
        }

        public static List<Type> EnumClasses(Assembly assembly, Type baseType) {
            List<Type> types = new List<Type>();
            foreach(Type t in assembly.GetTypes()) {
                // A non-abstract baseType itself is included, and interfaces are excluded because
                // they are abstract. NoInstanceAttribute is checked with inherit false, so it
                // excludes only the class that carries it.
                if(!t.IsAbstract && !HasAttribute(t, typeof(NoInstanceAttribute), false) && baseType.IsAssignableFrom(t)) {
                    types.Add(t);
                }
            }
            // The result is sorted by simple name with the culture-sensitive String.Compare, not
            // by full name.
            types.Sort(delegate(Type a, Type b) {
                return String.Compare(a.Name, b.Name);
            });
            return types;
        }

        public static object GetProperty(Object obj, string name) {
            return obj.GetType().InvokeMember(name, BindingFlags.GetProperty, null, obj, null);
        }

        public static void SetProperty(Object obj, string name, object value) {
            obj.GetType().InvokeMember(name, BindingFlags.SetProperty, null, obj, new object[] { value });
        }

        public static object GetField(Object obj, string name) {
            // GetField(name) sees public fields only; a missing name returns null, and the
            // following GetValue then throws NullReferenceException.
            return obj.GetType().GetField(name).GetValue(obj);
        }

        public static void SetField(Object obj, string name, object value) {
            obj.GetType().GetField(name).SetValue(obj, value);
        }

        public static object GetMember(Object obj, string name) {
            // A public field is checked before a property of the same name. A non-public field is
            // not found here, so the call falls through to the property lookup.
            if(IsField(obj, name))
                return GetField(obj, name);
            return GetProperty(obj, name);
        }

        public static void SetMember(Object obj, string name, object value) {
            if(IsField(obj, name))
                SetField(obj, name, value);
            else
                SetProperty(obj, name, value);
        }

        public static bool IsField(Object obj, string name) {
            return obj.GetType().GetField(name) != null;
        }
    }

    public interface IErrorModel {
        double CalcSD(double y);
        double CalcSDD(double y);
        bool IsValid { get; }
        /// <summary>
        /// Default values on interface methods come from the declared type at the call site, so
        /// calls made through IErrorModel pass false even if an implementation declares a different
        /// default.
        /// </summary>
        void FixParm(bool all = false);
    }
}
