/*
 * Extravascular infusion that reuses TInfusion's rate toggling but scales each dose by Fdos.
 * GetEvent also hands the lag time t0 to the event as its delay symbol. Fdos turns F into an
 * absorbed fraction according to the Fmod option.
 */
using System;
using Sysatro.Dorvoza.ModLib;
using Sysatro.Dorvoza.NumLib;

namespace Sysatro.Dorvoza.ModObj
{
  [
    Description("EV infusion input class."),
  ]
  public class TInfusionEV : TInfusion {

    #region Variables & Constants

    [Description("Bioavailability mode.")]
    public TOptConstant Fmod = new TOptConstant();

    [Description("Bioavailability.")]
    public TParameter F = new TParameter(TQuantity.Fraction.DefUnit, 1, false);

    [Description("Lag-time.")]
    public TParameter t0 = new TParameter(TQuantity.Time.DefUnit, 0, false);

    #endregion Variables & Constants
    #region Constructors

    public TInfusionEV() {
      Fmod.AddOption(0, "F = Absorbed");
      Fmod.AddOption(1, "F = Unabsorbed");
      Fmod.AddOption(2, "F = Logit(Absorbed)");
    }

    #endregion Constructors

    public override void GetEvent(TEvent evt, bool stdUnit = true) {
      base.GetEvent(evt, stdUnit);

      evt.DelaySymbol = t0;
    }

    public override void EventOn() {
      if (Tdur.Value > 0)
        R.Value += Fdos * Dose.Value/Tdur.Value;
      else
        Ay.Value += Fdos * Dose.Value * MWR;
    }

    public override void EventOff() {
      // This removes exactly what EventOn added only while F and Fmod stay unchanged between the
      // two calls.
      if (Tdur.Value > 0)
        R.Value -= Fdos * Dose.Value/Tdur.Value;
    }

    protected double Fdos {
      get {
        // Fmod 1 treats F as the unabsorbed part, and Fmod 2 treats F as a logit, e.g. F = 0 gives
        // 0.5 and F = 2 gives about 0.88. Any other value uses F as is, and the int cast truncates
        // fractions, e.g. 1.5 acts as 1.
        switch ((int)Fmod.Value) {
          case 1:  return (1-F.Value);
          case 2:  return Math.Exp(F.Value)/(1+Math.Exp(F.Value));
          default: return F.Value;
        }
      }
    }
  }
}
