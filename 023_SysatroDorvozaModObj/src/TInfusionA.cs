/*
 * Rebuilds the infusion rate every step instead of toggling it. PreStep zeroes R, each EventRun
 * call adds Dose/Tdur, and CalcDiff adds R·MWR to Ay's derivative. Without the PreStep reset, R
 * would keep growing across steps. A zero-duration dose goes straight into Ay in EventOn.
 */
using Sysatro.Dorvoza.ModLib;
using Sysatro.Dorvoza.NumLib;

namespace Sysatro.Dorvoza.ModObj
{
  [
    Description("IV infusion input class (alternative implementation)."),
    NoInstance()
  ]
  public class TInfusionA : TInput, IRate {

    #region Variables & Constants

    [Description("Infusion rate.")]
    public TVariable R = new TVariable(TQuantity.Rate.DefUnit, 0, true);

    #endregion Variables & Constants

    #region Constructors

    public TInfusionA() {
    }

    #endregion Constructors

    #region Operations

    public override void PreStep() {
      R.Value = 0;
    }

    public override void CalcDiff() {
      Ay.Delta += R.Value*MWR;
    }

    public override void EventRun() {
      if (Tdur.Value > 0)
        R.Value += Dose.Value/Tdur.Value;
    }

    public override void EventOn() {
      if (Tdur.Value == 0)
        Ay.Value += Dose.Value*MWR;
    }

    #endregion Operations

    #region Interface-IRate_Implementation

    public virtual double Rate(TObject obj) { return R.Value; }

    #endregion
  }
}
