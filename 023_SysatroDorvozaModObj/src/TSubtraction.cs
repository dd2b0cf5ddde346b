/*
 * Computes SUB as the monitored M minus M2, giving SUB a fixed copy of M's unit. M2's unit is not
 * converted.
 */
using Sysatro.Dorvoza.ModLib;

namespace Sysatro.Dorvoza.ModObj
{
    [Description("Tool class for substracting 2 monitored variables.")]
    [MaxInOut(2, 0)] // needs 2 variables of same unit
    public class TSubtraction : TTool
    {
        [Description("Monitored variable to be substracted (in interactant object).")]
        public TVariable M2 = new TVariable("C", ExtLocation.None, false, true);

        [Description("The difference of the monitored variables.")]
        public TVariable SUB = new TVariable(TQuantity.None.DefUnit, 0, true);

        public TSubtraction()
        {
            M.ExtInt = false;
        }

        public override void Connect()
        {
            base.Connect();

            if (M != null && M.Unit != null)
            {
                SUB.Unit = new TUnit(M.Unit);
                // SUB's unit is fixed to M's, so M2 must already be in the same unit for the
                // difference to be valid.
                SUB.Unit.IsFixed = true;
            }
        }

        public override void CalcNorm()
        {
            SUB.Value = M.Value - M2.Value;
        }
    }
}
