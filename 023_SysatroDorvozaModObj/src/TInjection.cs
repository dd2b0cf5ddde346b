/*
 * IV bolus: each EventOn adds the whole dose, converted by MWR, to the target amount Ay at once,
 * with no rate or duration involved.
 */
using Sysatro.Dorvoza.ModLib;
using Sysatro.Dorvoza.NumLib;

namespace Sysatro.Dorvoza.ModObj
{
  [
    Description("IV bolus injection input class."),
  ]
  public class TInjection : TInput {

    #region Variables & Constants

    #endregion Variables & Constants
    #region Constructors

    public TInjection() {
    }

    #endregion Constructors

    public override void EventOn() {
      Ay.Value = Ay.Value + Dose.Value * MWR;
    }
  }
}
