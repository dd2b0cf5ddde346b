/*
 * Charges running therapy costs to a target input: at each pre-event of type Dosing or Truncation
 * it counts the observations of variable C on the input's Ay object that fall before the input's
 * next dosing event, or before the simulation end when none follows. It then adds service, drug
 * and assay costs to Cost. Sample.Vbak carries the previous count between events, so each sample
 * is charged only once.
 */
using Sysatro.Dorvoza.ModLib;
using System;

namespace Sysatro.Dorvoza.ModObj
{
    // Tool to calculate running costs for the simulation
    [Description("Tool class for calculating therapy costs.")]
    [Target(typeof(TInput))]
    public class TCost : BTool
    {
        TVariable C;

        public TEvtConstant Dose = new TEvtConstant("Dose", ExtLocation.Forced, true, null);
        [Description("Drug costs.")]
        public TConstant Drug = new TConstant(TQuantity.Price.DefUnit, 1, false);
        [Description("Service costs.")]
        public TConstant Service = new TConstant(TQuantity.Cost.DefUnit, 0, false);
        [Description("assay costs.")]
        public TConstant Assay = new TConstant(TQuantity.Cost.DefUnit, 1, false);
        [Description("Total Costs.")]
        public TVariable Cost = new TVariable(TQuantity.Cost.DefUnit, 0, true);
        [Description("Sample count.")]
        public TVariable Sample = new TVariable(TQuantity.None.DefUnit, 0, true);

        // Constructor
        public TCost()
        {
            NoPop = true;
        }

        // override Connect method
        public override void Connect()
        {
            base.Connect();
            EventObject = Dose.Object;
            // Dose.Object must be a TInput whose Ay object has a variable named C, otherwise the
            // cast or the lookup fails here.
            C = (Dose.Object as TInput).Ay.Object.Variables["C"];
        }

        // Event override
        public override void Event(bool pre, TEvent evt)
        {
            // is it a pre-event (dosing)?
            if (!pre || ((evt.Type != EventType.Dosing) && (evt.Type != EventType.Truncation))) return;
            // The count restarts from zero and is cumulative up to Tend, not per dosing interval.
            Sample.Value = 0;
            long Tend = 0;                                                      // find time for next dosing
            for (int i = Model.EventIndex + 1; i < Model.Events.Count; i++)
                if ((Model.Events[i].Object.Name == Dose.Object.Name) && (Model.Events[i].Type == EventType.Dosing))
                {
                    Tend = Model.Events[i].Time;
                    break;
                }
            // A Tend of 0 means the forward scan found no later dosing event of this input.
            if (Tend == 0) Tend = TimeUtils.DiscreteTime(Model.Sys.Tend.Value); // no subsequent dose found => assume Tend
            foreach (TObservation obs in C.Observations)
            {
                // Stopping at the first observation at or after Tend relies on C.Observations
                // being in time order.
                if (obs.Time >= Tend) break;
                Sample.Value++;
            }
            // Example: Service 0, Drug 1, Dose 100, Assay 1, Sample 5 and Vbak 3 add 0 + 100 + 2 =
            // 102 to Cost.
            Cost.Value = Cost.Value + Service.Value + Drug.Value * Dose.Value + (Sample.Value - Sample.Vbak) * Assay.Value;
            Sample.Vbak = Sample.Value;
        }
    }
}
