using Sysatro.Dorvoza.ModLib;

namespace Sysatro.Dorvoza.ModObj
{
    /// <summary>
    /// PKPDsim model tool classes
    /// </summary>
    [Description("Tool class for monitoring an internal parameter.")]
    [MaxInOut(3, 0)]
    [Direction(EDirection.None)]
    public class TResult : TMonitor
    {

        /// <summary>
        /// Quantity to use
        /// </summary>
        [Description("Quantity.")] public TOptConstant Quantity = new TOptConstant();

        /// <summary>
        /// Pseudo parameter 1
        /// </summary>
        [Description("Modulation pseudo-parameter 1.")] public TParameter Pmod1 = new TParameter(TQuantity.None.DefUnit, 1);

        /// <summary>
        /// Pseudo parameter 2
        /// </summary>
        [Description("Modulation pseudo-parameter 2.")] public TParameter Pmod2 = new TParameter(TQuantity.None.DefUnit, 1);

        /// <summary>
        /// Create a new instance of the <see cref="TResult"/> class.
        /// </summary>
        public TResult()
        {

            //create options from quantity dictionary

            int i = 0; foreach (var q in TQuantity.Quantities.Values) { Quantity.AddOption(i++, q.Name); }
            // M is replaced by a unitless parameter with value 1, and Connect later gives it the
            // selected quantity.
            M = new TParameter(new TUnit (TQuantity.None.DefUnit), 1);
            FixedSubstance = false; //don't copy anything for result
            Pmod1.Unit.IsFixed = Pmod2.Unit.IsFixed = true;

        }

        /// <summary>
        /// Sets the selected quantity on the monitored parameter, then connects
        /// </summary>
        public override void Connect()
        {
            // Option is used as the dictionary key, and the quantity has to be set before
            // base.Connect runs.
            M.Quantity = TQuantity.Quantities[Quantity.Option];
            base.Connect();
        }

        /// <summary>
        /// Reset in pseudo parameters
        /// </summary>
        public override void Final()
        {
            // The factors go back to 1 at the end, so the next run starts with no scaling unless
            // they are set again.
            Pmod1.Value = Pmod2.Value = 1;
        }

        /// <summary>
        /// Calculate variable
        /// </summary>
        public override void CalcNorm()
        {

            // Example with M = 10, Pmod1 = 2, Pmod2 = 0.5, VarMin = 0 and VarMax = 8: the raw
            // value is 10, which is then clamped to 8.
            Var.Value = M.Value * Pmod1.Value * Pmod2.Value;
            if (Var.Value < VarMin.Value) { Var.Value = VarMin.Value; }
            else if (Var.Value > VarMax.Value) { Var.Value = VarMax.Value; }

        }

    }
}
