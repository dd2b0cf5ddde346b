/*
 * A constant tagged with an event constant type, whose value can be read or written either in
 * standard units or in its display unit, chosen by one flag.
 */
using System;

namespace Sysatro.Dorvoza.ModLib
{
    public class TEvtConstant : TConstant
    {
        public EvtConstantType ConType { get; set; }
        public override string[] Props
        {
            // Constants without an external name expose only Unit for editing; external ones use
            // the base list.
            get { return ExtName == "" ? new string[] { "Unit" } : base.Props; }
        }

        public TEvtConstant() { }
        public TEvtConstant(TUnit unit, double value) : base(unit, value) { }
        public TEvtConstant(String extname, ExtLocation extloc, bool extfix = true, bool? extint = null) : base(extname, extloc, extfix, extint) { }
        public TEvtConstant(TUnit unit, double value, EvtConstantType conType) : base(unit, value)
        {
            ConType = conType;
            // LogDist is cleared only in this overload; the other constructors keep the inherited
            // setting.
            LogDist = false;
        }

        public void SetValue(double value, bool stdUnit) { if (stdUnit) Value = value; else UnitValue = value; }
        public double GetValue(bool stdUnit) { return stdUnit ? Value : UnitValue; }
    }
}
