/*
 * Base tool classes. TTool monitors a variable named "C" in the attached object and copies that
 * object's substance on Connect. TToolEvents adds the gate event constants (value, start,
 * duration, interval, count) that subclasses such as TSampleFast use for their own event schedule.
 */
using System;
using Sysatro.Dorvoza.ModLib;

namespace Sysatro.Dorvoza.ModObj
{
    [Description("Tool base class defining concentration C as the default variable to be monitored.")]
    [Target(typeof(IMonitor))]
    [NoInstance]
    public class TTool : BTool, IMonitor
    {
        [Description("Monitored variable in attached object.")]
        public TVariable M = new TVariable("C", ExtLocation.None, false);

        public TTool()
        {
            NoPop = true;
        }

        public override void Connect()
        {
            // Derived tools call base.Connect so they pick up the substance before setting their
            // own units.
            CopySubstance(M.Object, this);
        }
    }

    [Description("Tool base class with event support.")]
    [Target(typeof(IMonitor))]
    [NoInstance]
    public class TToolEvents : TTool
    {
        [Description("Gate state (0 = off, 1 = on (default).")]
        public TEvtConstant Eval = new TEvtConstant(TQuantity.None.DefUnit, 1, EvtConstantType.Value);
        [Description("Start time.")]
        public TEvtConstant Tnul = new TEvtConstant(TQuantity.Time.DefUnit, 0, EvtConstantType.Start);
        [Description("Gate state duration.")]
        public TEvtConstant Tdur = new TEvtConstant(TQuantity.Time.DefUnit, 1, EvtConstantType.Duration);
        [Description("Gate state interval.")]
        public TEvtConstant Tint = new TEvtConstant(TQuantity.Time.DefUnit, 24, EvtConstantType.Interval);
        [Description("Number of gate state changes.")]
        public TEvtConstant Nevt = new TEvtConstant(TQuantity.None.DefUnit, 1, EvtConstantType.Number);

        /// <summary>
        /// Overridden with an empty body, so gate switching itself changes nothing here; subclasses
        /// react through their own event handling.
        /// </summary>
        public override void EventOn()
        {
            
        }
    }
}
