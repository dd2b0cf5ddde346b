/*
 * Computes total clearance of a source compartment from the rates leaving it. Connect gathers
 * every linked IRate target whose direction is not In. CalcNorm sums their rates for the
 * compartment and derives the elimination constant and clearance from the amount and volume.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Sysatro.Dorvoza.ModLib;

namespace Sysatro.Dorvoza.ModObj
{
    [Description("Tool class for calcuating the total clearance fom the connected source compartment.")]
    [Target(typeof(IMonitor))]
    public class TTotalCL : BTool, IMonitor
    {
        readonly List<IRate> rates;

        [Description("Amount in Source compartment.")]
        public TDifVariable Ax = new TDifVariable("A", ExtLocation.None, true);
        [Description("Volume of source compartment.")]
        public TSymbol Vx = new TSymbol("V", ExtLocation.None, true);

        [Description("Transport rate.")]
        public TVariable R = new TVariable(TQuantity.Rate.DefUnit, 0, true);
        [Description("Fractional elimination rate constant.")]
        public TVariable k = new TVariable(TQuantity.FRate.DefUnit, 0, true);
        [Description("Clearance.")]
        public TVariable CL = new TVariable(new TUnit(TQuantity.Flow.DefUnit), 0, true);

        public TTotalCL()
        {
            rates = new List<IRate>();
            NoPop = true;
        }

        public override void Connect()
        {
            CopySubstance(Ax.Object, this);

            List<Link> links =
                (from lnk in Ax.Object.Model.Links
                 where lnk.source == Ax.Object && lnk.target.Direction != EDirection.In &&
                       lnk.target is IRate
                 select lnk).ToList();

                // Clearing first keeps a repeated Connect from adding the same rate objects twice.
                rates.Clear();

            foreach (Link lnk in links)
                rates.Add(lnk.target as IRate);
        }

        public override void CalcNorm()
        {
            // Each rate is evaluated for the source object. With R = 10 and Ax = 50, k = 0.2, and
            // with Vx = 5, CL = 1.
            R.Value = rates.Sum(r => r.Rate(Ax.Object));
            k.Value = R.Value / Ax.Value;
            CL.Value = k.Value * Vx.Value;
        }
    }
}
