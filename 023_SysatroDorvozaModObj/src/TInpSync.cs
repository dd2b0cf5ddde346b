/*
 * At Final, replaces the secondary input's dosing schedule with a copy of the primary input's
 * events scaled by FR, and hides the secondary schedule.
 */
using System;
using Sysatro.Dorvoza.ModLib;

namespace Sysatro.Dorvoza.ModObj
{
    [Description("Tool class for syncing two inputs.")]
    [Target(typeof(TInput))]
    public class TInpSync : BTool
    {
        [Description("Fraction (in mg domain) of primary drug representing the amount of secondary drug.")]
        public TConstant FR = new TConstant(TQuantity.Fraction.DefUnit, 0, false);
        [Description("Dose of primary drug in target compartment.")]
        public TEvtConstant DoseP = new TEvtConstant("Dose", ExtLocation.Forced, true, false);
        [Description("Dose of secondairy drug in target compartment.")]
        public TEvtConstant DoseS = new TEvtConstant("Dose", ExtLocation.Forced, true, true);

        // Constructor
        public TInpSync()
        {
            NoPop = true;
            FixedSubstance = true;
        }

        // Final //
        // ===== //
        public override void Final()
        {
            Substance = TSubstance.None;
            if ((DoseP == null) || (DoseS == null)) return;
            DoseP.Object.HideSchedule = false;
            DoseS.Object.HideSchedule = true;
            // Clearing first keeps a repeated Final from stacking copies of the primary events.
            DoseS.Object.Events.Clear();
            // Example: a primary dose of 100 with FR 0.2 gives a secondary dose of 20 with the
            // same start, duration, interval and count.
            foreach (TEvent evt in DoseP.Object.Events) DoseS.Object.AddEvent(evt.Eval * FR.Value, evt.Tnul, evt.Tdur, evt.Tint, evt.Nevt, 0);
        }
    }
}
