/*
 * Divides a monitored variable by a patient variable (Bw by default) and exposes the quotient as
 * A. Connect also gives A a composite unit built from the two source units.
 */
using System;
using Sysatro.Dorvoza.ModLib;
using Sysatro.Dorvoza.PolExp;
using Sysatro.Dorvoza.NumLib;
using Sysatro.Dorvoza.ModSim;
using Sysatro.Dorvoza.MatLib;

namespace Sysatro.Dorvoza.ModObj
{
    [Description("Tool class for scaling variables.")]
    [Target(typeof(IMonitor))]
    [MaxInOut(2, 0)]
    public class TScaler : BTool, ICovariate, IMonitor
    {
        [Description("Monitored variable in attached object.")]
        public TVariable M = new TVariable("C", ExtLocation.None, false, false);
        [Description("Patient variable (default Bw).")]
        public TVariable PV = new TVariable("Bw", ExtLocation.None, false, true);

        [Description("Scaled variable (usually amount).")]
        public TVariable A = new TVariable(true);

        public TScaler()
        {
            // The monitored variable is looked up under external name "A" instead of the declared
            // "C".
            M.ExtName = "A";
            
            NoPop = true;
        }

        public override void Connect()
        {
            CopySubstance(M.Object, this);

            if (M != null && PV != null && M.Unit != null && PV.Unit != null)
            {
                // Example: a unit mg with Bw in kg gives mg/kg, with the factors divided.
                string name = M.Unit.Name + "/" + PV.Unit.Name;
                double factor = M.Unit.Factor / PV.Unit.Factor;
                bool isMolar = M.Unit.IsMolar;
                A.Unit = new TUnit(name, factor, isMolar);
                // The composite unit is fixed so A keeps the derived scaling.
                A.Unit.IsFixed = true;
            }
        }
    
        public override void CalcNorm()
        {
            A.Value = M.Value / PV.Value;
        }
    }
}
