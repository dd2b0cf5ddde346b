using System;
using System.Collections.Generic;
using Sysatro.Dorvoza.MatLib;
using Sysatro.Dorvoza.NumLib.Fitting;

namespace Sysatro.Dorvoza.ModLib
{
    /// <summary>
    /// Model variable: a value computed during the simulation, with the observations made of it.
    /// </summary>
    public class TVariable : TSymbol
    {
        private string dependName;  // symbol of the same object this variable follows, e.g. C follows A

        public List<TObservation> Observations = new List<TObservation>();
        public List<TVariable> AuxVars = new List<TVariable>();   // derived curves (SD, confidence band, sensitivities)
        public bool Observed { get; set; }      // shown in the output and used in fits
        public bool NoPlot { get; set; }
        public bool Covar { get; set; }         // may scale parameters as their covariate
        public TDifVariable DependVar { get; set; }
        public IErrorModel ErrorModel { get; set; }
        public EWeighting Weighting { get; set; }
        public double Level { get; set; }       // level whose crossing the simulator reports
        // Assay error polynomial: SD = Sd0 + Sd1·y + Sd2·y² + Sd3·y³ (standard units).
        public double Sd0 { get; set; }
        public double Sd1 { get; set; }
        public double Sd2 { get; set; }
        public double Sd3 { get; set; }

        /// <summary>Raised when the variable crosses its Level, up or down.</summary>
        public event LevelProcHandler LevelProc;

        protected LinearEquation LinEqu = new LinearEquation();

        public override string[] Props
        {
            get { return ExtName == "" ? MathExt.Concat(base.Props, new string[] { "Observed", "LogDist", "Weighting", "Sd0", "Sd1", "Sd2", "Sd3" }) : base.Props; }
        }

        public TVariable() { }
        public TVariable(bool readOnly = false) : base(readOnly) { }
        public TVariable(TUnit unit, double value, bool readOnly = false) : base(unit, value, readOnly) { }
        public TVariable(TUnit unit, double value, string dependName, bool readOnly) : base(unit, value, readOnly)
        {
            this.dependName = dependName;
        }
        public TVariable(string extname, ExtLocation extloc = ExtLocation.Target, bool extfix = true, bool? extint = null)
            : base(extname, extloc, extfix, extint) { }

        /// <summary>
        /// Adds an observation given in the variable's units (time in hours); sample true also
        /// puts it into the model's list of observations.
        /// </summary>
        public TObservation AddObservation(double t, double v, bool sample)
        {
            var obs = new TObservation(this);
            obs.UnitTobs = t;
            obs.UnitValue = v;
            obs.ID = Observations.Count + 1;
            Observations.Add(obs);
            Observations.Sort();
            if (sample && Object != null && Object.Model != null)
                Object.Model.ExpandObservations();
            return obs;
        }

        /// <summary>
        /// Finds the differential variable this one follows: the named symbol of the same object,
        /// or the one that symbol follows.
        /// </summary>
        public void ResolveDependency()
        {
            if (dependName == null || Object == null)
                return;
            TSymbol symbol;
            if (!Object.Symbols.TryGetValue(dependName, out symbol) && Object.Externals.TryGetValue(dependName, out symbol))
                symbol = symbol.ExtSymbol;
            if (symbol is TDifVariable)
                DependVar = (TDifVariable)symbol;
            else if (symbol is TVariable)
                DependVar = ((TVariable)symbol).DependVar;
        }

        /// <summary>
        /// Standard deviation of a measurement y of this variable: from its error model, else
        /// from the assay error polynomial, 1 when neither is given.
        /// </summary>
        public double ErrorSD(double y)
        {
            if (ErrorModel != null && ErrorModel.IsValid)
                return ErrorModel.CalcSD(y);
            if (Sd0 == 0 && Sd1 == 0 && Sd2 == 0 && Sd3 == 0)
                return 1.0;
            return Sd0 + y * (Sd1 + y * (Sd2 + y * Sd3));
        }

        public void Trigger(bool up)
        {
            if (LevelProc != null) LevelProc(up);
        }

        public void ClearLevelProc()
        {
            LevelProc = null;
        }
    }

    /// <summary>
    /// Model constant: a value set before the simulation and not fitted.
    /// </summary>
    public class TConstant : TSymbol
    {
        public TConstant() { }
        public TConstant(bool readOnly = false) : base(readOnly) { }
        public TConstant(TUnit unit, double value, bool readOnly = false) : base(unit, value, readOnly) { }
        public TConstant(string extname, ExtLocation extloc = ExtLocation.Target, bool extfix = true, bool? extint = null)
            : base(extname, extloc, extfix, extint) { }
    }
}
