/*
 * A variable that plays back a table of values spread evenly over the simulation span. It
 * interpolates linearly at the fraction Tsim/Tend of the model's system.
 */
using System;

namespace Sysatro.Dorvoza.ModLib
{
    public class TTabVariable : TIntVariable
    {
        public double[] Table;

        public override double Value
        {
            get
            {
                // Without a table, or with Tend zero, it falls back to the observation-based value
                // of TIntVariable.
                if (Table == null || Object.Model.Sys.Tend.Value == 0)
                    return base.Value;
                else
                {
                    // The position is scaled by Table.Length. With 5 entries, Tsim 3 and Tend 10,
                    // the index is 1.5, giving Table[1] + 0.5 × (Table[2] − Table[1]). Positions
                    // at or past Length − 1, including Tsim equal to Tend, return the last entry.
                    double DemoIndex = Object.Model.Sys.Tsim.Value / Object.Model.Sys.Tend.Value * Table.Length;
                    int Ilo = (int)DemoIndex;
                    double DemoFrac = DemoIndex - Ilo;
                    if (DemoIndex <= 0)
                        return Table[0];
                    else if (DemoIndex >= Table.Length - 1)
                        return Table[Table.Length - 1];
                    else
                        return Table[Ilo] + DemoFrac * (Table[Ilo + 1] - Table[Ilo]);
                }
            }
        }
        #region ITTabVariable

        public TTabVariable() { Init(); }
        public TTabVariable(bool readOnly = false) : base(readOnly) { Init(); }
        public TTabVariable(TUnit unit, double value, bool readOnly = false) : base(unit, value, readOnly) { Init(); }
        public TTabVariable(String extname, ExtLocation extloc, bool extfix = true, bool? extint = null) : base(extname, extloc, extfix, extint) { Init(); }
        #endregion
        #region TTabVariable

        private void Init()
        {
        }
        #endregion
    }
}
