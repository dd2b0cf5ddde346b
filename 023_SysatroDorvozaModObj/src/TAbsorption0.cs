/*
 * Models zero-order absorption: A is drained at a constant rate R into Ay, scaled by MWR, while A
 * is positive. Mode chooses whether the rate v is given and the duration Tabs is derived at each
 * dose, or the reverse.
 */
using Sysatro.Dorvoza.ModLib;

namespace Sysatro.Dorvoza.ModObj {
  /// <summary>
  /// EV absorption input class (0-order).
  /// </summary>
  [Description("EV absorption input class (0-order).")]
  public class TAbsorption0 : TInputEV {
    /// <summary>
    /// Zero order elimination rate.
    /// </summary>
    [Description("Zero order elimination rate.")]
    public TParameter v = new TParameter(TQuantity.Rate.DefUnit,10.0,false);
    /// <summary>
    /// Absorption duration.
    /// </summary>
    [Description("Absorption duration.")]
    public TParameter Tabs = new TParameter(TQuantity.Time.DefUnit,10.0,true);
    /// <summary>
    /// Operational mode.
    /// </summary>
    [Description("Operational mode.")]
    public TOptConstant Mode = new TOptConstant();

    public TAbsorption0() {
      Mode.AddOption(0,"Rate (v)");
      Mode.AddOption(1,"Duration (Dose/Tabs)");
    }

    public override void Final() {
      v.ReadOnly = Mode.Value != 0;
      Tabs.ReadOnly = !v.ReadOnly ;
    }

    public override void CalcNorm() {
      // Any nonzero A below small, negative values included, is set to zero, and Ay is lowered by
      // small minus the old A, so R then falls to zero.
      if (A.Value != 0 && A.Value < small) {
        Ay.Value -= small - A.Value;
        A.Value = 0.0;
      }
      if (A.Value > 0) R.Value = v.Value;
      else R.Value = 0.0;
      if (A.Value == 0) R.Value = 0.0;
    }

    public override void CalcDiff() {
      A.Delta -= R.Value;
      Ay.Delta += R.Value * MWR ;
    }

    public override void EventOn() {
      A.Value += Fdos*Dose.Value;
      if (Mode.Value == 0) {
        R.Value = v.Value;
        // For example, Fdos = 1, Dose = 100 and v = 10 give Tabs = 10.
        Tabs.Value = Fdos*Dose.Value/R.Value;
      } else if (Tabs.Value > 0) { 
        R.Value =Fdos*Dose.Value/Tabs.Value;
        v.Value = R.Value;
      } else R.Value = 0.0;
      CalcNorm();
    }
    public override void EventOff() {
      // Takes off the part of the dose not yet released at R over Tdur. For example, 100 − 10 × 4
      // = 60.
      if (R.Value > 0) A.Value -= Fdos*Dose.Value - R.Value * Tdur.Value;
      CalcNorm();
    }
  }
}
