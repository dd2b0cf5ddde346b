/*
 * Divides monitored variable M by M2, the interactant's variable C, into DIV, and gives DIV a
 * combined unit built from both units' names and factors at connect time.
 */
using Sysatro.Dorvoza.ModLib;

namespace Sysatro.Dorvoza.ModObj
{
    [Description("Tool class for substracting 2 monitored variables.")]
    [MaxInOut(2, 0)]
    public class TDivision : TTool
    {
        [Description("Monitored variable acting as denominator (in interactant object).")]
        public TVariable M2 = new TVariable("C", ExtLocation.Interactant, false, true);
        [Description("The ratio of the monitored variables.")]
        public TVariable DIV = new TVariable(TQuantity.None.DefUnit, 0, true);

        // Constructor
        public TDivision()
        {
            this.M.ExtInt = false;
        }

        public override void Connect()
        {
            base.Connect();
            if ((M != null) && (M.Unit != null))
            {
                double f1 = M.Unit.Factor;
                double f2 = M2.Unit.Factor;
                // A molar unit is moved to the mass domain by the molecular weight, e.g. a factor
                // of 0.001 with MolWeight 300 becomes 0.3.
                if ((M.Unit.IsMolar) && (M.Object.Substance != null)) f1 = f1 * M.Object.Substance.MolWeight;
                if ((M2.Unit.IsMolar) && (M2.Object.Substance != null)) f2 = f2 * M2.Object.Substance.MolWeight;
                // The unit factor is f1/f2, so e.g. 0.3 over 0.001 gives 300.
                DIV.Unit = new TUnit(TQuantity.Quantities["Any"], M.Unit.Name + "/(" + M2.Unit.Name + ")", f1 / f2, false);
                DIV.Unit.IsFixed = true;
            }
        }

        public override void CalcNorm()
        {
            // A zero denominator yields 0 instead of an infinite or NaN ratio.
            if (M2.Value != 0) DIV.Value = M.Value / M2.Value;
            else DIV.Value = 0;
        }
    }
}
