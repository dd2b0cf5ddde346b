/*
 * Input whose outflow from A combines a linear rate k with a saturable Michaelis–Menten part.
 * CalcNorm computes R, CalcDiff moves R from A to Ay, and EventOff empties A.
 */
using Sysatro.Dorvoza.ModLib;

namespace Sysatro.Dorvoza.ModObj
{
  [Description("EV carrier input class (non-linear).")]
  public class TCarrier : TInputEV
  {
    [Description("Volume of distribution.")]
    public TParameter V = new TParameter(new TUnit(TQuantity.Volume.DefUnit), 1.0, false);

    [Description("Fractional absorption rate.")]
    public TParameter k = new TParameter(TQuantity.FRate.DefUnit, 0.0, false);

    [Description("Maximal carrier rate constant.")]
    public TParameter Vmax = new TParameter(TQuantity.Rate.DefUnit, 1.0, false);

    [Description("Michaelis-Menten constant.")]
    public TParameter Km = new TParameter(TQuantity.Conc.DefUnit, 1.0, false);

    public override void CalcNorm()
    {
      // Vmax·A/(A+Km·V) equals Vmax·C/(C+Km) with C = A/V; for example, Vmax, Km, V and A all
      // equal to 1 give MM 0.5.
      double MM = Vmax.Value / (A.Value + Km.Value * V.Value);
      R.Value = (k.Value + MM) * A.Value;
    }

    public override void CalcDiff()
    {
      A.Delta -= R.Value;
      Ay.Delta += R.Value * MWR;
    }

    public override void EventOn()
    {
      A.Value += Fdos * Dose.Value;
    }

    public override void EventOff()
    {
      A.Value = 0;
    }

  }

}
