/*
 * Base for inputs whose rate comes from a closed-form expression rather than from a depot state.
 * Derived classes fill Rinp in PreStep and EventRun, and CalcDiff copies it into R and adds R·MWR
 * to Ay's derivative. Fdos maps F according to Fmod, Udur can force each event's duration to zero,
 * and Smod decides whether EventStop may end an event early.
 */
using System;
using Sysatro.Dorvoza.ModLib;

namespace Sysatro.Dorvoza.ModObj
{
  [
    Description("Distribution input base class. You cannot create TDistribution objects."),
    NoInstance()
  ]
  public class TInputDist : TInput, IRate {

    #region Variables & Constants

    /// <summary>
    /// Input rate summed for the current time: written by derived PreStep and EventRun, and read by
    /// CalcDiff and EventStop.
    /// </summary>
    protected double Rinp;

    [Description("Bioavailability mode.")]
    public TOptConstant Fmod = new TOptConstant();

    [Description("Smart events.")]
    public TOptConstant Smod = new TOptConstant();

    [Description("Use input duration.")]
    public TOptConstant Udur = new TOptConstant();

    [Description(" Bioavailability.")]
    public TParameter F = new TParameter(TQuantity.None.DefUnit, 1.0, false);

    [Description("Initial amount at absorption site.")]
    public TParameter D0 = new TParameter(TQuantity.Amount.DefUnit, 0.0, false);

    [Description("Input rate.")]
    public TVariable R  = new TVariable(TQuantity.Rate.DefUnit, 0, true);

    #endregion Variables & Constants

    #region Constructors

    public TInputDist()
    {
      Fmod.AddOption(0, "F = Absorbed");
      Fmod.AddOption(1, "F = Unabsorbed");
      Fmod.AddOption(2, "F = Logit(Absorbed)");

      Smod.AddOption(0, "Yes");
      Smod.AddOption(1, "No");

      Udur.AddOption(0, "Ignore Tdur");
      Udur.AddOption(1, "Apply Tdur");
    }

    #endregion Constructors

    #region Properties

    protected double Fdos {
      get {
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
      // With Udur 0, the Tdur copied by base.SetEvent is overwritten with zero.
      if (Udur.Value == 0) Tdur.SetValue(0, stdUnit);
    }

    public override bool EventStop() {
      if (Smod.Value == 0) {
        // EventStop rebuilds Rinp from PreStep's base plus this event's EventRun. It ends the
        // event once Rinp drops below 1e-10 of the dose, e.g. below 1e-8 for Dose 100. With Smod 1
        // it never stops an event.
        PreStep();
        EventRun();
        return (Rinp < 1E-10 * Dose.Value);
      }
      else {
        return false;
      }
    }

    public override void CalcDiff() {
      R.Value   = Rinp;
      Ay.Delta += R.Value * MWR;
    }

    public virtual double Rate(TObject obj) { return R.Value; }

    #endregion Operations
  }
}
