/*
 * Models first-order absorption. Each dose event adds Fdos times Dose to the amount A, and
 * CalcDiff drains A at k times A into Ay, scaled by MWR. Mode picks whether k or th is editable,
 * and Reset derives the other one; Final runs Reset before the base finalisation.
 */
using System;

using Sysatro.Dorvoza.ModLib;

namespace Sysatro.Dorvoza.ModObj {
  /// <summary>
  /// EV absorption input class (1st-order).
  /// </summary>
  [Description("EV absorption input class (1st-order).")]
  public class TAbsorption : TInputEV {
    /// <summary>
    /// Operational mode.
    /// </summary>
    [Description("Operational mode.")]
    public TOptConstant Mode = new TOptConstant();
    /// <summary>
    /// Fractional absorption rate.
    /// </summary>
    [Description("Fractional absorption rate.")]
    public TParameter k = new TParameter(TQuantity.FRate.DefUnit,1.0,false);
    /// <summary>
    /// Half-Life
    /// </summary>
    [Description("Half-Life")]
    public TParameter th = new TParameter(TQuantity.Time.DefUnit,ln2/0.1,true);

    public TAbsorption() {
      Mode.AddOption(0,"Rate");
      Mode.AddOption(1,"Half-Life");
    }
    public override void Final() {
      Reset();
      base.Final();
      ConvertParameters(new TParameter[]{k,th});
    }
    /// <summary>
    /// Reset parameters.
    /// </summary>
    public override void Reset() {
      k.ReadOnly = Mode.Value != 0;
      th.ReadOnly = Mode.Value != 1;
      // Only the editable parameter feeds the other one. For example, k = 1 gives th = ln2/1 ≈
      // 0.693.
      if (k.ReadOnly == false) th.Value = ln2/k.Value;
      else if (th.ReadOnly == false) k.Value = ln2/th.Value;
      base.Reset();
    }
    public override void CalcDiff() {
      R.Value = k.Value*A.Value;
      A.Delta -= R.Value;
      Ay.Delta += R.Value * MWR;
    }

    public override void EventOn() {
      A.Value += Fdos*Dose.Value;
    }
    public override void EventOff() {
      // Removes what first-order decay at k leaves of this dose after Tdur. For example, k = 1 and
      // Tdur = 1 take off about 0.368 of Fdos*Dose.
      A.Value -= Fdos*Dose.Value*Math.Exp(-k.Value*Tdur.Value);
    }
  }
}
