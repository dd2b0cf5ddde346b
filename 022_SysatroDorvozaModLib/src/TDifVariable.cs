/*
 * Extends a variable with a step size (Delta, also readable in molar form), peak and steady-state
 * detection flags, and a steady-state score pSS. TrackSteadyState updates pSS by comparing the
 * current Value with the one seen on its previous call.
 */
using System;
using Sysatro.Dorvoza.MatLib;

namespace Sysatro.Dorvoza.ModLib
{
    public class TDifVariable : TVariable
    {
        /// <summary>
        /// Value recorded by the last TrackSteadyState call; it starts at 0, so the first call
        /// measures change from zero.
        /// </summary>
        private double Vold;

        public override string[] Props
        {
            get
            {
                // DetectPeak and DetectSS are offered for editing only on variables without an
                // external name.
                return ExtName == "" ? MathExt.Concat(base.Props, new string[] { "DetectPeak", "DetectSS" }) : base.Props;
            }
        }

        public double MolDelta
        {
            get { return TSymbol.MolarValue(this, Delta, true); }
            set { Delta = TSymbol.MolarValue(this, value, false); }
        }
        public double Delta { get; set; }
        public bool DetectPeak { get; set; }
        public bool DetectSS { get; set; }
        public bool NoErr { get; set; }
        public double pSS { get; set; }

        public TDifVariable() { Init(); }
        public TDifVariable(bool readOnly = false) : base(readOnly) { Init(); }
        public TDifVariable(TUnit unit, double value, bool readOnly = false) : base(unit, value, readOnly) { Init(); }
        public TDifVariable(String extname, ExtLocation extloc, bool extfix = true, bool? extint = null) : base(extname, extloc, extfix, extint) { Init(); }
        #region TDifVariable

        private void Init()
        {
            DetectPeak = false;
            DetectSS = false;
            NoErr = false;
        }

        /// <summary>
        /// Sets pSS to 100 minus the relative change in percent, so Vold 95 and Value 100 give 100
        /// - 5 = 95. A zero Value gives 0 and avoids dividing by zero.
        /// </summary>
        public void TrackSteadyState()
        {
            if (Value != 0)
                pSS = 100 - (Math.Abs(Value - Vold) / Value * 100);
            else
                pSS = 0;
            Vold = Value;
        }

        #endregion
    }
}
