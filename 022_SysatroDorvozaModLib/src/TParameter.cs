using System;
using System.Collections.Generic;
using System.Linq;
using Sysatro.Dorvoza.MatLib;

namespace Sysatro.Dorvoza.ModLib
{
    /// <summary>
    /// Fittable model parameter whose value can be scaled by another symbol and multiplied by a
    /// covariate.
    /// </summary>
    public class TParameter : TSymbol
    {
        private TVariable covarSymbol;      // scalar of retarded variable D * covarSym.Value (show variability in phenotype)
        private TVariable scalerSymbol;     // scalar of this parameter BW/scalerSym.PopVal (show dependence on other variance)

        #region TParameter

        public double Pini { get; set; }		// initial parameter value estimate (std units)
        public double Sdev { get; set; }		// current parameter standard deviation
        public double SdevBak { get; set; }	// previous parameter standard deviation
        public double PopSdev { get; set; }	// Population parameter standard deviation

        public double ScalerFactor { get; set; }   // power used by scaler (i.e. default to 1 for linear scaler function)
        public int ScalerFormat { get; set; }      // used to generate scaler units during pharm parameter assignments/units
        /*
         * 0: scaled x CF = 75/1.0/CF, 1kg/1.0/kg/CF, 
         * 1: scaled x BW = 75/1.0/BW, 1kg/1.0/kg/BW
         * 2: scaled x BW = 75/1.0/k/BW, 1kg/1.0/k/BW
         * 3: scaled x BW = 75/kg/BW, 1.0/kg/BW
         */

        public bool Fitted { get; set; }		// is fitted by non-Bayesian Max Likelihood method
        public bool Bayes { get; set; }		// is fitted by Bayesian method ... always for population modifiers of a fitted parameter
        public bool Weight { get; set; }		// is weighted over simulation
        public bool PopFit { get; set; }		// is fitted pop parameter population (else fixed pop parameter) ... used for fixed population Bayesian style parameters
        public bool PopFitSD { get; set; }	// is population SD fitted (else fixed SD dev) ... used for fixed population Bayesian style parameters
        public bool PopCom { get; set; }		// is a common parameter populaton i.e. homolog class parameter e.g. KaBZDzp

        public override bool ReadOnly
        {
            get { return base.ReadOnly; }
            set
            {
                base.ReadOnly = value;
                // A read-only parameter cannot be fitted or linked, so both links are dropped.
                if (ReadOnly)
                {
                    Fitted = false;
                    ScalerSymbol = null;
                    CovarSymbol = null;
                }
            }
        }

        public override double Value
        {
            get
            {
                // Example: scaler value 70, population 35 and ScalerFactor 1 give 2; with
                // covariate 1.5 the stored value is multiplied by 3.
                double scaled_value = Scale(ScalerSymbol) * Covar(CovarSymbol);
                if (Quantity == TQuantity.Volume)
                {
                    // A volume is never returned as zero: a zero stored value is reset to 1 and a
                    // zero scaling treated as 1.
                    if (base.Value == 0) base.Value = 1;
                    if (scaled_value == 0) scaled_value = 1;
                }
                return base.Value * scaled_value;
            }
            set { base.Value = value; }
        }

        public override double UnitValue
        {
            // With a scaler or covariate the display value converts the unscaled stored value, not
            // Value.
            get { return ScalerSymbol == null && CovarSymbol == null ? base.UnitValue : TSymbol.UsrUnitValue(this, base.Value); }
            set { base.UnitValue = value; }
        }

        public override TUnit Unit
        {
            get
            {
                TUnit ret = ScalerSymbol == null ?
                    base.Unit : ScalerUnit(ScalerSymbol);
                if (CovarSymbol != null)
                {
                    // A trailing "*" marks a unit that includes a covariate; existing stars are
                    // removed first so it appears once.
                    ret = new TUnit(Quantity, ret.Name.Replace("*", "") + "*", ret.Factor, ret.IsMolar);
                }
                return ret;
            }
            set { base.Unit = value; }
        }

        public TVariable CovarSymbol
        {
            get { return covarSymbol; }
            set
            {
                if (value != null)
                {
                    // A covariate whose object leads back to this object is refused and the link
                    // cleared.
                    if (CircularReference(this.Object, value.Object)) covarSymbol = null;
                    else covarSymbol = value;
                }
                else covarSymbol = null;

            }
        }	// parameter is scaled by value of covariate

        public TVariable ScalerSymbol
        {
            get { return scalerSymbol; }
            set
            {
                // When the unit value differs from the population unit value, the stored value and
                // Sdev are rescaled so the scaled result is kept across the change of scaler.
                if (Unit != null && UnitValue != UnitPopValue)
                { // change value to preserve UnitValue
                    if (scalerSymbol != null)
                    {
                        // Undo the old scaler first, then divide by the new one, otherwise both
                        // would stay applied.
                        base.Value = base.Value * Scale(scalerSymbol);  // new value
                        Sdev = Sdev * Scale(scalerSymbol);    // scale standard dev for this new scaler
                    }
                    if (value != null)
                    {
                        base.Value = base.Value / Scale(value);
                        Sdev = Sdev / Scale(value);
                    }
                    else
                    {
                        // Removing the scaler resets the power and unit format to their defaults.
                        ScalerFactor = 1;
                        ScalerFormat = 3; // "/kg"
                    }
                }
                scalerSymbol = value;
            }
        }	// parameter is scaled by other populations mean value

        public TUnit BaseUnit { get { return base.Unit; } }	// for display of model default units

        public double UnitPini
        {
            get { return TSymbol.UsrUnitValue(this, Pini); }
            set { Pini = TSymbol.StdUnitValue(this, value); }
        }

        public double UnitSdev
        {
            get { return TSymbol.UsrUnitValue(this, Sdev); }
            set { Sdev = TSymbol.StdUnitValue(this, Math.Max(value, 0.0)); }
        }

        public double UnitSdevBak
        {
            get { return TSymbol.UsrUnitValue(this, SdevBak); }
            set { SdevBak = TSymbol.StdUnitValue(this, value); }
        }

        public double UnitPopSdev
        {
            get { return TSymbol.UsrUnitValue(this, PopSdev); }
            set { PopSdev = TSymbol.StdUnitValue(this, Math.Max(value, 0.0)); }
        }

        #region TSymbol

        public override string[] Props
        {
            get { return ExtName == "" ? MathExt.Concat(new string[] { "Fitted", "Bayes", "CovarSymbol", "ScalerSymbol", "ScalerFactor", "ScalerFormat", "LogDist", "UnitPopSdev", "UnitSdev", "PopFit", "PopFitSD", "PopCom" }, base.Props) : base.Props; }
        }

        #endregion

        #endregion

        #region ITParameter

        /// <summary>
        /// Symbols this parameter depends on: the scaler, then each covariate along the chain found
        /// by following parameters with covariates in the covariate's object.
        /// </summary>
        public List<TSymbol> Dep
        {
            get
            {
                List<TSymbol> ret = new List<TSymbol>();
                if (ScalerSymbol != null)
                {
                    ret.Add(ScalerSymbol);
                }
                TVariable cSymbol = CovarSymbol;
                while (cSymbol != null)
                {
                    // A covariate named CoFactor stands for its object's State symbol or, failing
                    // that, its external symbols.
                    if (cSymbol.Name == "CoFactor")
                    {
                        if (cSymbol.Object.Symbols.ContainsKey("State"))
                        {
                            ret.Add(cSymbol.Object.Symbols["State"]);
                        }
                        else if (cSymbol.Object.Externals.Count > 0)
                        {
                            ret.AddRange(cSymbol.Object.Externals.Values.Select(item => item.ExtSymbol).ToList<TSymbol>());
                        }
                        else
                        {
                            ret.Add(cSymbol);
                        }
                    }
                    else
                    {
                        ret.Add(cSymbol);
                    }


                    // An ExFactor parameter is followed in preference to any other
                    // covariate-linked parameter; a cycle of links would loop here without end.
                    TParameter exSymbol = (TParameter)(cSymbol.Object.Symbols.Values.FirstOrDefault<TSymbol>(s => s is TParameter && (s as TParameter).CovarSymbol != null && s.Name == "ExFactor"));
                    if (exSymbol == null)
                    {
                        exSymbol = (TParameter)(cSymbol.Object.Symbols.Values.FirstOrDefault<TSymbol>(s2 => s2 is TParameter && (s2 as TParameter).CovarSymbol != null));
                    }
                    if (exSymbol == null)
                    {
                        cSymbol = null;
                    }
                    else
                    {
                        cSymbol = exSymbol.CovarSymbol;
                    }
                }
                return ret;



            }
        }


        public string DepS
        {
            get
            {
                return String.Join(", ", Dep.Select<TSymbol, string>(item => item.Text));
            }

        }




        public TParameter() { Init(); }
        public TParameter(bool readOnly = false) : base(readOnly) { Init(); }
        public TParameter(TUnit unit, double value, bool readOnly = false) : base(unit, value, readOnly) { Init(); }
        public TParameter(String extname, ExtLocation extloc, bool extfix = true, bool? extint = null) : base(extname, extloc, extfix, extint) { Init(); }

        private void Init()
        {
            LogDist = true;
            ScalerSymbol = null;
            ScalerFactor = 1;
            ScalerFormat = 3; // "/kg"

            Fitted = false;
            Bayes = false;

            PopFit = true;    // default to fitted pop parameter
            PopFitSD = true;  // default to fitted pop std dev
        }

        /// <summary>
        /// Ratio of the scaler to its population value raised to ScalerFactor; a zero population
        /// value is first set to the current value, making the ratio 1.
        /// </summary>
        double Scale(TSymbol scaler)
        {
            if (scaler != null)
            {
                // adjust scale population
                if (scaler.PopValue == 0) scaler.PopValue = scaler.Value;

                // return scaled population
                return Math.Pow(scaler.Value / scaler.PopValue, ScalerFactor);
            }
            else return 1;
        }

        double Covar(TSymbol covar)
        {
            if (covar != null)
            {
                // Objects of type BTool have CalcNorm called before their covariate value is read.
                if (covar.Object is BTool)
                    covar.Object.CalcNorm();
                return covar.Value;
            }
            else return 1;
        }

        /// <summary>
        /// Builds the displayed unit; side effects include filling a zero population value and
        /// forcing ScalerFactor to 1 for formats 0 and 1.
        /// </summary>
        TUnit ScalerUnit(TSymbol scaler)
        {
            if (scaler.PopValue == 0) scaler.PopValue = scaler.Value;

            string unit_name = "";
            double factor = 1;

            // Same quantity as the scaler: the unit becomes "-" with the population value as
            // factor.
            if (base.Unit.Quantity.Name == scaler.Unit.Quantity.Name)
            {
                unit_name = "-";					// adjust population adjusted parameter unit name
                factor = scaler.PopValue;			// adjust population adjusted unit factor
            }
            else
            {
                unit_name = scaler.Unit.Name;
                factor = base.Unit.Factor;				// adjust population adjusted unit factor
                switch (ScalerFormat)
                {
                    case 0: // "CF = 75/1"
                        factor = factor * scaler.UnitPopValue;
                        ScalerFactor = 1; // linear
                        break;

                    case 1: // scaler name with covariate unit, "BW = 75/kg"
                        unit_name = unit_name + scaler.Name;
                        factor = factor * ScalerSymbol.UnitPopValue;
                        ScalerFactor = 1; // linear
                        break;

                    case 2: // covariate value with base name = covariate/kg
                        unit_name = scaler.UnitPopValue.ToString(scaler.UnitFormat) + unit_name;
                        break;

                    case 3: // covariate value with scaler new name = covariate/kg/BW
                        // Example: population 65, scaler unit kg, name BW gives "65kg" plus "BW",
                        // wrapped in brackets only if it holds a slash.
                        unit_name = scaler.UnitPopValue.ToString(scaler.UnitFormat) + unit_name + scaler.Name; // standard behaviour, IE: "65/kg/BW"
                        break;
                }
                // Nonlinear powers are shown as an exponent, as in "^0.75".
                if (ScalerFactor != 1) unit_name = unit_name + "^" + ScalerFactor;
                if (unit_name.Contains("/") || unit_name.Contains("\\")) unit_name = "(" + unit_name + ")";
                unit_name = base.Unit.Name + "/" + unit_name;
            }
            return new TUnit(unit_name, factor, base.Unit.IsMolar);
        }

        #region Other Members

        public override string ToString()
        {
            return string.Format(fmt, FullName, UnitValue, Unit.Name, Value, Quantity.StdUnit.Name, Quantity.Name, GetType().Name);
        }

        /// <summary>
        /// The Bayes argument is the run mode; a parameter counts as Bayesian only if it and the
        /// run are both Bayesian.
        /// </summary>
        public string FitType(bool Bayes, bool mwpStyle = false)
        {
            if (!Fitted) return "Fixed";
            if (this.Bayes && Bayes) return mwpStyle ? "Bayesian" : "Bayes";
            return mwpStyle ? "Non-Bayesian" : "Fitted";
        }

        public string PopType(bool Bayes, bool mwpStyle = false)
        {
            if (!Fitted) return mwpStyle ? "Fixed" : "Fixed";
            if (PopCom) return mwpStyle ? "Common Pop." : "N.D.";
            if (this.Bayes && Bayes && PopFit && PopFitSD) return mwpStyle ? "Bayesian" : "Bayes";
            if (this.Bayes && Bayes && PopFit && !PopFitSD) return mwpStyle ? "Dev. Fixed Bayes" : "N.D.";
            if (this.Bayes && Bayes && !PopFit) return mwpStyle ? "Pop. Fixed Bayes" : "N.D.";
            return mwpStyle ? "Non-Bayesian" : "Fitted";
        }

        /// <summary>
        /// True if obj is obj0 or reaches it through covariate links; objects are compared by name.
        /// Every parameter with a covariate in each object is followed.
        /// </summary>
        public static bool CircularReference(TObject obj0, TObject obj)
        {
            if (obj0.Name == obj.Name)
            {
                return true;
            }
            foreach (TSymbol symbol in obj.Symbols.Values.Where<TSymbol>(s => s is TParameter))
            {
                TParameter p = symbol as TParameter;
                if (p != null && p.CovarSymbol != null)
                {
                    if (obj0.Name == p.CovarSymbol.Object.Name)
                    {
                        return true;
                    }
                    else
                    {
                        if (CircularReference(obj0, p.CovarSymbol.Object)) return true;
                    }
                }
            }
            return false;
        }

        #endregion

        #endregion
    }
}
