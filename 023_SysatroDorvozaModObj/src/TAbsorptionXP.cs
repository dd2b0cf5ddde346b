/*
 * First-order input: EventOn adds Fdos·Dose to A, CalcDiff moves k·A from A into Ay, and EventOff
 * removes whatever part of that dose would still remain after Tdur.
 */
using System;
using Sysatro.Dorvoza.ModLib;

namespace Sysatro.Dorvoza.ModObj
{
  [Description("EV absorption input class (1st-order, first pass).")]
  [Target(typeof(TEliminationXP))]
  public class TAbsorptionXP : TInputEV
  {
    [Description("Fractional absorption rate.")]
    public TParameter k = new TParameter(TQuantity.FRate.DefUnit, 1.0, false);

    public override void CalcDiff()
    {
      R.Value = k.Value * A.Value; A.Delta -= R.Value;
      Ay.Delta += R.Value * MWR;
    }

    public override void EventOn()
    {
      A.Value += Fdos * Dose.Value;
    }

    public override void EventOff()
    {
      // Example: with k 1 and Tdur ln 2, half of Fdos·Dose is removed.
      A.Value -= Fdos * Dose.Value * Math.Exp(-k.Value * Tdur.Value);
    }

  }
}
