/*
 * Base for extravascular inputs with an absorption depot A. It carries the bioavailability mode
 * and value, lag time t0, initial depot D0 and absorption rate R, and also exposes itself as
 * IAmount and IRate. SetEvent drops the duration unless Udur applies it, GetEvent attaches t0 as
 * the event's delay symbol, and PreSim seeds A with D0. Fdos converts F according to Fmod for
 * derived classes.
 */
using System;
using Sysatro.Dorvoza.ModLib;
using Sysatro.Dorvoza.NumLib;

namespace Sysatro.Dorvoza.ModObj
{
  [
    Description("EV Input base class defining a common set of EV input event constants. You cannot create TInputEV objects."),
    Source(typeof(TCost), typeof(XInputController), typeof(TInpSync), typeof(IInput)),
    NoInstance()
  ]
  public class TInputEV : TInput, IAmount, IRate {
    #region Variables & Constants

    [Description("Bioavailability mode.")]
    public TOptConstant Fmod = new TOptConstant();

    [Description("Use input duration.")]
    public TOptConstant Udur = new TOptConstant();

    [Description("Bioavailability.")]
    public TParameter   F  = new TParameter(TQuantity.Fraction.DefUnit, 1.0, false);

    [Description("Initial amount at absorption site.")]
    public TParameter   D0 = new TParameter(TQuantity.Amount.DefUnit, 0.0, false);

    [Description("Lag-time.")]
    public TParameter   t0 = new TParameter(TQuantity.Time.DefUnit, 0.0, false);

    /// <summary>
    /// A starts at 0 and is seeded in PreSim only when D0 is positive.
    /// </summary>
    [Description("Amount at absorption site.")]
    public TDifVariable A  = new TDifVariable(TQuantity.Amount.DefUnit, 0, false);

    [Description("Absorption rate.")]
    public TVariable    R  = new TVariable(TQuantity.Rate.DefUnit, 0, true);

    #endregion Variables & Constants
    #region Constructors

    public TInputEV() {
      Fmod.AddOption(0, "F = Absorbed");
      Fmod.AddOption(1, "F = Unabsorbed");
      Fmod.AddOption(2, "F = Logit(Absorbed)");

      Udur.AddOption(0, "Ignore Tdur");
      Udur.AddOption(1, "Apply Tdur");
    }

    #endregion Constructors

    #region Properties

    protected double Fdos {
      get {
        // Fmod 1 takes 1 − F, and Fmod 2 takes the logistic of F, e.g. F = −1 gives about 0.27.
        // Every other value, including fractions that truncate to 0, uses F directly.
        switch ((int)Fmod.Value) {
          case 1:  return (1-F.Value);
          case 2:  return Math.Exp(F.Value)/(1+Math.Exp(F.Value));
          default: return F.Value;
        }
      }
    }

    #endregion Properties

    #region Operations

    public override void SetEvent(TEvent evt, bool stdUnit = true) {
      base.SetEvent(evt, stdUnit);
      // Because Tdur is zeroed after the base copy, GetEvent later also reports a zero duration
      // for this event.
      if (Udur.Value == 0) Tdur.SetValue(0, stdUnit);
    }

    public override void GetEvent(TEvent evt, bool stdUnit = true) {
      base.GetEvent(evt, stdUnit);

      // The parameter object t0 itself is attached, not its current value.
      evt.DelaySymbol = t0;
    }

    public override void PreSim() {
      if (D0.Value > 0)
        A.Value = D0.Value;
    }

    /// <summary>
    /// Reports R as last written.
    /// </summary>
    public virtual double Rate(TObject obj) { return R.Value; }

    #endregion Operations
  }
}
