/*
 * Zero-order inhalation that works like TInfusion with each dose scaled by F. For example, Dose
 * 100, F 0.8 and Tdur 4 raise R by 20 while the event is on. A zero Tdur puts F·Dose·MWR straight
 * into Ay.
 */
using Sysatro.Dorvoza.ModLib;
using Sysatro.Dorvoza.NumLib;

namespace Sysatro.Dorvoza.ModObj
{
  [
    Description("Inhalation input class (0-order)."),
  ]
  public class TInhalation : TInfusion {

    #region Variables & Constants

    [Description("Bioavailability.")]
    public TParameter F = new TParameter(TQuantity.Fraction.DefUnit, 1.0, false);

    #endregion Variables & Constants
    #region Constructors

    public TInhalation() {
    }

    #endregion Constructors

    #region Operations

    public override void EventOn() {
      if (Tdur.Value > 0)
        R.Value += F.Value*Dose.Value/Tdur.Value;
      else
        Ay.Value += F.Value*Dose.Value * MWR;
    }

    public override void EventOff() {
      if (Tdur.Value > 0)
        R.Value -= F.Value*Dose.Value/Tdur.Value;
    }

    #endregion Operations
  }
}
