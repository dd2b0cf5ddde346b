/*
 * Gives a first-order input in which PreStep zeroes R and each EventRun call adds the rate
 * k·Fdos·Dose·exp(−k·t), where t is Tsim less Tnul and t0. CalcDiff then moves R from A into Ay.
 */
using System;

using Sysatro.Dorvoza.ModLib;

namespace Sysatro.Dorvoza.ModObj {
  /// <summary>
  /// EV absorption input class (1-st-order alternative implementation).
  /// </summary>
  [Description("EV absorption input class (1-st-order alternative implementation).")]
  [NoInstance]
  public class TAbsorptionA : TAbsorption {
    public override void PreStep() {
      R.Value = 0.0;
    }

    public override void CalcNorm() {
      if (A.Value < 0) A.Value = 0.0;
    }
    public override void CalcDiff() {
      A.Delta -= R.Value;
      Ay.Delta += R.Value * MWR ;
    }

    public override void EventRun() {
      R.Value += k.Value*Fdos*Dose.Value*Math.Exp(-k.Value*(Sys.Tsim.Value - Tnul.Value - t0.Value));
    }
  }
}
