/*
 * Sets per-observation standard deviations for fitting on Reset, covering observed variables that
 * are not TIntVariable. Sdev is RSD at the observation time times the observed value, and FactorSD
 * scales it by GammaSD and by a decay towards the latest observation time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Sysatro.Dorvoza.ModLib;

namespace Sysatro.Dorvoza.ModObj
{
    [Description("Tool class defining extended weighting function used in fitting.")]
    [Source()]
    [OneInstance]
    public class TExtWeighting : BTool
    {
        [Description("Relative standard deviation (CV).")]
        public TIntVariable RSD = new TIntVariable(TQuantity.Fraction.Units["%"], 1, false);
        [Description("Time independent SD Scaling factor.")]
        public TParameter GammaSD = new TParameter(new TUnit(TQuantity.None.DefUnit), 1, false);
        [Description("Time dependent SD scaling factor.")]
        public TParameter WeightTH = new TParameter(new TUnit(TQuantity.Time.Units["day"]), 0, false);

        private double t, k;

        // Constructor
        public TExtWeighting()
        {
            GammaSD.Weight = WeightTH.Weight = true;
        }


        // Reset
        public override void Reset()
        {
            List<TObservation> Obs = Model.Observations.Where(obs => (obs.Variable.Observed && !(obs.Variable is TIntVariable))).ToList();
            if (RSD.Observations.Count > 0)
                Obs.ForEach(obs => { obs.Sdev = RSD.ValueEx(obs.Tobs) * obs.Value; });
            else Obs.ForEach(obs => { obs.Sdev = 0; });

            // if no scaling is needed, reset SD factors and return
            if ((GammaSD.Value == 1) && (WeightTH.Value == 0)) { Obs.ForEach(obs => { obs.FactorSD = 1; }); return; }

            k = t = 0;
            foreach (TObservation obs in Obs) t = Math.Max(t, obs.Tobs);     // Get maximal observation time

            // A WeightTH of 0 leaves k at 0, so FactorSD reduces to the GammaSD factor.
            if (WeightTH.Value != 0) k = Math.Log(2) / WeightTH.Value;
            foreach (TObservation obs in Obs)
            {
                obs.FactorSD = 1;
                // A GammaSD of zero or less is treated as 1.
                if (GammaSD.Value > 0) obs.FactorSD = GammaSD.Value;
                // Example: WeightTH 2 days and an observation 4 days before the last one give
                // exp(-0.3466*4) = 0.25, whose square root is 0.5, so FactorSD doubles.
                obs.FactorSD = obs.FactorSD / Math.Sqrt(Math.Exp(-k * (t - obs.Tobs)));
            }
        }
    }
}
