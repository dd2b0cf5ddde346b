using System;
using Sysatro.Dorvoza.ModLib;

namespace Sysatro.Dorvoza.ModObj
{
    /// <summary>
    /// PKPDsim model tool classes
    /// </summary>
    [Description("Tool class defining a residual error model.")]
    [Target(typeof(IMonitor))]
    public class TResidualError : BTool, IMonitor, IErrorModel
    {
        /// <summary>
        /// Reference to variable to which error polynomial is applied to
        /// </summary>
        [Description("Variable to which error polynomial is applied to.")] public TVariable M = new TVariable("C");

        /// <summary>
        /// Class constructor: sets the error modes and parameter constraints.
        /// </summary>
        public TResidualError()
        {
            // Mode 0 adds the two terms as standard deviations, and mode 1 adds them as variances
            // (see CalcSD). The option values are the switch cases used below.
            Mode.AddOption(0, "SD");
            Mode.AddOption(1, "VAR");
            // Both terms take part in weighting and have a lower bound of 0, so a fit cannot make
            // either one negative.
            Sd0.Weight = Sd1.Weight = true;
            Sd0.MinValue = Sd1.MinValue = 0;
        }

        /// <summary>
        /// Delete reference. Override to null target variables.
        /// </summary>
        /// <param name="obj"></param>
        public override void Disconnect(TObject obj)
        {
            base.Disconnect(obj);
            // The link is cleared only when the removed object is the variable this model covers;
            // removing any other object leaves M.ErrorModel in place.
            if (M.Object == obj) { M.ErrorModel = null; }
        }

        /// <summary>
        /// Connects error model to variable.
        /// </summary>
        public override void Connect()
        {
            //copy all substance to local
            CopySubstance(M.Object, this);
            
            //check for existing model
            if (M.ErrorModel != null && M.ErrorModel != this && Model.Name != "DEFAULT") { throw new Exception("Cannot connect more than 1 error model to variable!"); }

            // A variable owns only one error model; the check above allows this one to take over
            // only when the model is named "DEFAULT".
            M.ErrorModel = this;
            // Units are set after CopySubstance and the ownership check, so a failed connect
            // leaves the units unchanged.
            SetUnits();
        }

        public override void PreSim()
        {
            // Shrinkage is turned on as soon as either error term is fitted.
            Model.Shrink = Sd0.Fitted || Sd1.Fitted;
        }

        /// <summary>
        /// Additive error term
        /// </summary>
        [Description("Additive error.")] public TParameter Sd0 = new TParameter(new TUnit(TQuantity.None.DefUnit), 0);

        /// <summary>
        /// Proportional error term
        /// </summary>
        [Description("Proportional error.")] public TParameter Sd1 = new TParameter(new TUnit(TQuantity.None.DefUnit), 0);

        /// <summary>
        /// Error model mode (SD or variance)
        /// </summary>
        [Description("Error model.")] public TOptConstant Mode = new TOptConstant();

        /// <summary>
        /// Call at connect: takes the units of the referenced variable
        /// </summary>
        private void SetUnits()
        {
            //same units as symbol this object is connecting to
            if (M != null && M.Unit != null)
            {
                //define units for equation:
                Sd0.Unit = new TUnit(M.Unit);
                // Sd1 has no unit because it multiplies y, while Sd0 carries the unit of y.
                Sd1.Unit = new TUnit(TQuantity.None.DefUnit);

                //prevent change on unit:
                Sd0.Unit.IsFixed = Sd1.Unit.IsFixed = true;
            }
        }

        /// <summary>
        /// The model is usable only when at least one term is positive; with both at 0, the SD
        /// would be 0 everywhere.
        /// </summary>
        public bool IsValid {  get { return Sd0.Value + Sd1.Value > 0; } }
        /// <summary>
        /// A term whose value is 0 is taken out of the fit, and all = true takes out both. The
        /// single | evaluates both sides, which makes no difference for plain bool values.
        /// </summary>
        public void FixParm(bool all = false) { if (Sd0.Value == 0 | all) { Sd0.Fitted = false; } if (Sd1.Value == 0 | all) { Sd1.Fitted = false; } }

        /// <summary>
        /// Example with Sd0 = 1, Sd1 = 0.1 and y = 20: mode 0 gives 1 + 2 = 3, and mode 1 gives
        /// sqrt(1 + 4) ≈ 2.24. An unknown Mode value gives 0.
        /// </summary>
        public double CalcSD (double y) //calculates SD based on Y
        {
            double sd = 0;
            switch ((int)Mode.Value)
            {
                case 0: sd = Sd0.Value + Sd1.Value * y; break;
                case 1: sd = r2(p2(Sd0.Value) + p2(Sd1.Value * y)); break;
            }
            return sd;
        }
        /// <summary>
        /// Returns y multiplied by the derivative of the SD, taken with respect to y.
        /// </summary>
        public double CalcSDD (double y) //calculates the derivation after Y -> Y x S.D.(Y)
        {
            double dsd=0;
            switch ((int)Mode.Value)
            {
                case 0: //SD
                    // For a log distribution, only the additive term is differentiated, using
                    // -Sd0/y²; for a linear one, the derivative is simply Sd1.
                    if (M.LogDist) { dsd = -Sd0.Value / (y * y); } else { dsd = Sd1.Value; }
                    break;
                case 1: //VAR
                    // In mode 1, y = 0 gives a Y of 0 when Sd0 is 0, which makes both branches
                    // below divide by zero.
                    double Y = CalcSD(y);
                    if (M.LogDist)
                    {
                        // r is the SD relative to y, and the derivative is -Sd0²/(y³·r).
                        double r = Y / y; dsd = -2 * p2(Sd0.Value) / p3(y) / (2 * r);
                    }
                    else
                    {
                        // d/dy sqrt(Sd0² + (Sd1·y)²) = Sd1²·y / SD.
                        double q = Y; dsd = 2 * p2(Sd1.Value) * y / (2 * q);
                    }
                    break;
            }
            return y * dsd;
        }
        private double r2(double x) { return Math.Sqrt(x); }
        private double p2(double x) { return x * x; }
        private double p3 (double x) { return x * x * x; }
    }

    /// <summary>
    /// PKPDsim model tool classes
    /// </summary>
    [Description("Tool class defining a residual error model (2 variables).")]
    [Target(typeof(IMonitor))]
    public class TResidualError2 : TResidualError
    {

        /// <summary>
        /// Delete reference. Override to null target variables.
        /// </summary>
        /// <param name="obj"></param>
        public override void Disconnect(TObject obj)
        {
            base.Disconnect(obj);
            if (M2.Object == obj) { M2.ErrorModel = null; }
        }

        /// <summary>
        /// Connects error model to variable.
        /// </summary>
        public override void Connect()
        {

            // The checks on M2 run only after base.Connect has already attached this model to M,
            // so a throw here leaves M's link in place.
            base.Connect();
            //check for existing model
            if (M2.ErrorModel != null && M2.ErrorModel != this) { throw new Exception("Cannot connect more than 1 error model to variable!"); }
            // Quantities are compared by name, because Sd0 takes its unit from M and that unit
            // must also fit M2.
            if (M.Quantity.Name != M2.Quantity.Name) { throw new Exception("Referenced variables M and M2 must have the same quantity!"); }

            M2.ErrorModel = this;

        }

        /// <summary>
        /// Reference to second variable to which error polynomial is applied to
        /// </summary>
        [Description("Variable to which error polynomial is applied to.")] public TVariable M2 = new TVariable("Cu");

    }
}
