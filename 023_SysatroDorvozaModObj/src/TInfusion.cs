/*
 * Feeds the target amount Ay at a zero-order rate. EventOn raises R by Dose/Tdur, EventOff lowers
 * it by the same amount, and CalcDiff adds R·MWR to Ay's derivative, so overlapping doses stack in
 * R.
 */
using Sysatro.Dorvoza.ModLib;
using Sysatro.Dorvoza.NumLib;

namespace Sysatro.Dorvoza.ModObj
{
  [
    Description("IV infusion input class."),
  ]
  public class TInfusion : TInput, IRate {

    #region Variables & Constants

    [Description("Infusion rate.")]
    public TVariable R = new TVariable(TQuantity.Rate.DefUnit, 0, true);

    [Description("Duration threshold for muxing.")]
    public TConstant Tmux = new TConstant(TQuantity.Time.DefUnit, 24, false);

    #endregion Variables & Constants

    #region Constructors

    public TInfusion() {
      EventMux = true;
    }

    #endregion Constructors

    #region Operations

    public override void CalcDiff() {
      Ay.Delta += R.Value * MWR;
    }

    public override void EventOn() {
      // A zero duration becomes an instant bolus instead, which is why EventOff only subtracts for
      // positive Tdur.
      if (Tdur.Value > 0)
        R.Value += Dose.Value/Tdur.Value;
      else
        Ay.Value += Dose.Value * MWR; 
    }

    public override void EventOff() {
      if (Tdur.Value > 0)
        R.Value -= Dose.Value/Tdur.Value;
    }

    #endregion Operations

    #region Interface-IRate_Implementation

    public virtual double Rate(TObject obj) { return R.Value; }

    #endregion
  }
}
