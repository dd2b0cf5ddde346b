using System;
using System.Collections.Generic;
using System.Reflection;

namespace Sysatro.Dorvoza.ModLib
{
    /// <summary>
    /// The system object every model holds: the simulation clock and its end.
    /// </summary>
    [Description("System object (simulation time).")]
    public class TSystem : TObject
    {
        [Description("Simulation time.")]
        public TVariable Tsim = new TVariable(TQuantity.Time.DefUnit, 0, true);
        [Description("End time of the simulation.")]
        public TConstant Tend = new TConstant(TQuantity.Time.DefUnit, 0, false);

        /// <summary>Variable whose level crossings the simulator detects.</summary>
        public TVariable LevelVariable { get; set; }

        /// <summary>Current simulation time in ticks.</summary>
        public long Time
        {
            get { return TimeUtils.DiscreteTime(Tsim.Value); }
        }

        public TSystem()
        {
            Order = int.MinValue;
            Tsim.LogDist = false;
        }
    }

    /// <summary>Link from a source object to a target object.</summary>
    public class Link
    {
        public TObject source;
        public TObject target;

        public Link(TObject source, TObject target)
        {
            this.source = source;
            this.target = target;
        }
    }

    /// <summary>
    /// Object whose Factor variable holds the profile time points of a model; their predictions
    /// are the profile.
    /// </summary>
    [Description("Profile time points.")]
    public class TProfile : TObject
    {
        [Description("Profile factor.")]
        public TVariable Factor = new TVariable(TQuantity.None.DefUnit, 1, true);
    }

    /// <summary>Chart settings of a model.</summary>
    public class TPlotSet
    {
        public TVariable Xvar { get; set; }
        public TVariable Yvar { get; set; }
        public double CIRange { get; set; }     // confidence interval in %
        public bool CIlog { get; set; }         // log-normal confidence limits
        public double CIBrightness { get; set; }
        public double CIWeight { get; set; }
        public bool Xlog { get; set; }
        public bool Ylog { get; set; }
        public bool Xgrid { get; set; }
        public bool Ygrid { get; set; }
        public double Xfont { get; set; }
        public double Yfont { get; set; }

        public TPlotSet()
        {
            CIRange = 95;
            CIBrightness = 0.5;
            CIWeight = 0.75;
            Xfont = Yfont = 8;
        }
    }

    /// <summary>Report settings of a model: its sliders and output values.</summary>
    public class TReportSet
    {
        public List<TSlider> Sliders = new List<TSlider>();
        public List<TOutval> Outputs = new List<TOutval>();
    }

    public class TSlider
    {
        public TSymbol Symbol;
        public int Evt;             // event index (0-based) the slider changes, -1 for none
        public bool Log;
        public double Min;
        public double Max;
    }

    public class TOutval
    {
        public TSymbol Symbol;
    }

    /// <summary>Correlation of two parameter estimates.</summary>
    public class TCorrelation
    {
        public TParameter Parm1;
        public TParameter Parm2;
        public double Value;
        public bool Fitted;

        public TCorrelation(TParameter parm1, TParameter parm2, double value, bool fitted)
        {
            Parm1 = parm1;
            Parm2 = parm2;
            Value = value;
            Fitted = fitted;
        }
    }

    /// <summary>Substance (drug) of an object and its molar weight (g/mol).</summary>
    public class TSubstance
    {
        public static readonly TSubstance None = new TSubstance("None", 0);

        public string Name;
        public double MolWeight;

        public TSubstance(string name, double molweight)
        {
            Name = name;
            MolWeight = molweight;
        }

        public override string ToString()
        {
            return Name;
        }
    }

    #region Attributes

    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Field | AttributeTargets.Property)]
    public class DescriptionAttribute : Attribute
    {
        public string Description { get; private set; }
        public DescriptionAttribute(string description) { Description = description; }
    }

    /// <summary>Base of the link attributes: the types an object may be linked with.</summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = true)]
    public abstract class LinkAttribute : Attribute
    {
        public Type[] Types { get; private set; }
        protected LinkAttribute(Type[] types) { Types = types; }
    }

    /// <summary>Types the object may link to.</summary>
    public class TargetAttribute : LinkAttribute
    {
        public TargetAttribute(params Type[] types) : base(types) { }
    }

    /// <summary>Types that may link to the object.</summary>
    public class SourceAttribute : LinkAttribute
    {
        public SourceAttribute(params Type[] types) : base(types) { }
    }

    /// <summary>Most links into and out of the object, 0 for no limit.</summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = true)]
    public class MaxInOutAttribute : Attribute
    {
        public int MaxIn { get; private set; }
        public int MaxOut { get; private set; }
        public MaxInOutAttribute(int maxIn, int maxOut) { MaxIn = maxIn; MaxOut = maxOut; }
    }

    /// <summary>Base class that a model may not hold.</summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = false)]
    public class NoInstanceAttribute : Attribute { }

    /// <summary>Class of which a model may hold one object only.</summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = false)]
    public class OneInstanceAttribute : Attribute { }

    /// <summary>Direction of the object's exchange with its source.</summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = true)]
    public class DirectionAttribute : Attribute
    {
        public EDirection Direction { get; private set; }
        public DirectionAttribute(EDirection direction) { Direction = direction; }
    }

    #endregion

    #region Base classes and interfaces

    /// <summary>Base of compartments.</summary>
    public class BCompartment : TObject { }
    /// <summary>Base of effects.</summary>
    public class BEffect : TObject { }
    /// <summary>Base of inputs (dosing).</summary>
    public class BInput : TObject { }
    /// <summary>Base of patients: symbols no link resolves are looked up in the first patient.</summary>
    public class BPatient : TObject { }
    /// <summary>Base of tools.</summary>
    [Source(typeof(IAmount), typeof(IConcentration), typeof(IMonitor), typeof(ICovariate), typeof(IOutput))]
    public class BTool : TObject { }
    /// <summary>Base of outputs (elimination).</summary>
    public class BOutput : TObject { }

    public interface IMonitor { }
    public interface ICovariate { }
    public interface IInput { }
    public interface IAmount { }
    public interface IAmountVolume { }
    public interface IConcentration { }
    public interface IOutput { }
    public interface IVirtualOutput { }

    /// <summary>Object that moves drug at a rate.</summary>
    public interface IRate
    {
        double Rate(TObject obj);
    }

    #endregion

    #region Exceptions

    public class ModLibException : Exception
    {
        public ModLibException(string message) : base(message) { }
    }

    public class LinkTargetException : ModLibException
    {
        public LinkTargetException(TObject source, TObject target, string types)
            : base(string.Format("{0} cannot link to {1}: it links to {2}.", source.Name, target.Name, types)) { }
    }

    public class LinkSourceException : ModLibException
    {
        public LinkSourceException(TObject source, TObject target, string types)
            : base(string.Format("{0} cannot be linked from {1}: it is linked from {2}.", target.Name, source.Name, types)) { }
    }

    public class LinkInCountException : ModLibException
    {
        public LinkInCountException(TObject obj)
            : base(string.Format("{0} has more than {1} links into it.", obj.Name, obj.MaxIn)) { }
    }

    public class LinkOutCountException : ModLibException
    {
        public LinkOutCountException(TObject obj)
            : base(string.Format("{0} has more than {1} links out of it.", obj.Name, obj.MaxOut)) { }
    }

    public class InstanceNotAllowedException : ModLibException
    {
        public InstanceNotAllowedException(TObject obj)
            : base(string.Format("{0}: objects of type {1} cannot be created.", obj.Name, obj.GetType().Name)) { }
    }

    public class OneInstanceAllowedException : ModLibException
    {
        public OneInstanceAllowedException(TObject obj)
            : base(string.Format("{0}: a model may hold one object of type {1} only.", obj.Name, obj.GetType().Name)) { }
    }

    public class UnresolvedSymbolException : ModLibException
    {
        public UnresolvedSymbolException(TObject obj, TSymbol symbol)
            : base(string.Format("Symbol {0}.{1} ({2}) is not connected to any object.", obj.Name, symbol.Name, symbol.ExtName)) { }
    }

    public class UnknownObjectException : ModLibException
    {
        public UnknownObjectException(string name)
            : base(string.Format("Object {0} is not defined in the model.", name)) { }
    }

    public class UnknownSymbolException : ModLibException
    {
        public UnknownSymbolException(string name)
            : base(string.Format("Symbol {0} is not defined in the model.", name)) { }
    }

    public class HiddenFieldException : ModLibException
    {
        public HiddenFieldException(Type type, FieldInfo field)
            : base(string.Format("Field {0} of {1} hides a field of its base class.", field.Name, type.Name)) { }
    }

    #endregion
}
