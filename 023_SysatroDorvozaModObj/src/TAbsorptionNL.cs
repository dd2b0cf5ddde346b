using System;

using Sysatro.Dorvoza.ModLib;

namespace Sysatro.Dorvoza.ModObj {
  /// <summary>
  /// EV absorption input class (dose (non-linear) and time (delay) dependent).
  /// </summary>
  [Description("EV absorption input class (dose (non-linear) and time (delay) dependent).")]
  public class TAbsorptionNL : TAbsorption {
    /// <summary>
    /// Dosing mode.
    /// </summary>
    [Description("Dosing mode.")]
    public TOptConstant Dmod = new TOptConstant();
    /// <summary>
    /// Delay mode.
    /// </summary>
    [Description("Delay mode.")]
    public TOptConstant Tmod = new TOptConstant();
    /// <summary>
    /// Exponential sign.
    /// </summary>
    [Description("Exponential sign.")]
    public TOptConstant Esig = new TOptConstant();
    /// <summary>
    /// Reference dose (power and dlevel modes).
    /// </summary>
    [Description("Reference dose (power and dlevel modes).")]
    public TParameter Dref = new TParameter(TQuantity.Amount.DefUnit,1.0,false);
    /// <summary>
    /// Reference interval time (tlevel mode).
    /// </summary>
    [Description("Reference interval time (tlevel mode).")]
    public TParameter Tref = new TParameter(TQuantity.Time.DefUnit,0.0,false);
    /// <summary>
    /// Dose at which bioavailability F is 50% Fmax.
    /// </summary>
    [Description("Dose at which bioavailability F is 50% Fmax.")]
    public TParameter D50 = new TParameter(TQuantity.Amount.DefUnit,0.0,false);
    /// <summary>
    /// Time at which absorption rate k is 50% kmax.
    /// </summary>
    [Description("Time at which absorption rate k is 50% kmax.")]
    public TParameter T50 = new TParameter(TQuantity.Time.DefUnit,0.0,false);
    /// <summary>
    /// Scaling exponent (sigmoidal and power modes).
    /// </summary>
    [Description("Scaling exponent (sigmoidal and power modes).")]
    public TParameter Expo = new TParameter(TQuantity.None.DefUnit,1.0,false);
    /// <summary>
    /// Scaling factor (level mode).
    /// </summary>
    [Description("Scaling factor (level mode).")]
    public TParameter Plev = new TParameter(TQuantity.None.DefUnit,0.0,false);
    /// <summary>
    /// Variable fractional absorption rate.
    /// </summary>
    [Description("Variable fractional absorption rate.")]
    public TVariable Kvar = new TVariable(TQuantity.FRate.DefUnit,1.0,true);
    /// <summary>
    /// Variable bioavailability.
    /// </summary>
    [Description("Variable bioavailability.")]
    public TVariable Fvar = new TVariable(TQuantity.Fraction.DefUnit,1.0,true);
    /// <summary>
    /// Absorption rate covariate.
    /// </summary>
    [Description("Absorption rate covariate.")]
    public TVariable Kcov = new TVariable(TQuantity.None.DefUnit,1.0,true);
    /// <summary>
    /// Bioavailabilty covariate.
    /// </summary>
    [Description("Bioavailabilty covariate.")]
    public TVariable Fcov = new TVariable(TQuantity.None.DefUnit,1.0,true);
    /// <summary>
    /// Last given dose.
    /// </summary>
    [Description("Last given dose.")]
    public TVariable Dinp = new TVariable(TQuantity.Amount.DefUnit,0.0,true);
    /// <summary>
    /// Last used interval.
    /// </summary>
    [Description("Last used interval.")]
    public TVariable Tinp = new TVariable(TQuantity.Time.DefUnit,0.0,true);

    public TAbsorptionNL() {
      Kcov.Covar = true;
      Fcov.Covar = true;
      Dmod.AddOption(0,"Linear");
      Dmod.AddOption(1,"Sigmoidal");
      Dmod.AddOption(2,"Power");
      Dmod.AddOption(3,"Dlevel");
      Dmod.AddOption(4,"Tlevel");
      Tmod.AddOption(0,"Off");
      Tmod.AddOption(1,"On");
      Esig.AddOption(0,"Positive");
      Esig.AddOption(1,"Negative");
      Expo.MinValue = -10.0;
      Expo.MaxValue = 10.0;
      Expo.LogDist =false;
      Plev.MinValue = -1.0;
      Plev.MaxValue = 9.0;
      Plev.LogDist = false;
    }

    public override void Final() {
      // Fmod is fixed to zero and hidden here, so the dose-dependent behaviour comes through Fcov.
      Fmod.Value = 0.0;
      Fmod.ReadOnly = Fmod.Hidden = true;
      // Fcov and Kcov get a shared object and act as covariates that scale F and k.
      Fcov.Object = Kcov.Object = new TObject();
      F.CovarSymbol = Fcov;
      k.CovarSymbol = Kcov;
      // Only the sigmoidal and power modes and the delay mode use Expo and Esig, so they are hidden otherwise.
      Expo.ReadOnly = Expo.Hidden = (Dmod.Value == 0 || Dmod.Value == 3 || Dmod.Value == 4) && Tmod.Value != 1;
      Esig.ReadOnly = Esig.Hidden = (Dmod.Value == 0 || Dmod.Value == 3 || Dmod.Value == 4) && Tmod.Value != 1;
      D50.ReadOnly = D50.Hidden = Dmod.Value != 1;
      Dref.ReadOnly = Dref.Hidden = Dmod.Value != 2 && Dmod.Value != 3;
      Tref.ReadOnly = Tref.Hidden = Dmod.Value != 4;
      T50.ReadOnly = T50.Hidden = Tmod.Value != 1;
      Plev.ReadOnly = Plev.Hidden = Dmod.Value != 3 && Dmod.Value != 4;
      Dinp.ReadOnly = Dinp.Hidden = Dmod.Value == 0;
      Tinp.ReadOnly = Tinp.Hidden = Dmod.Value == 0;
      Fcov.ReadOnly = Fcov.Hidden = Dmod.Value == 0;
      Kcov.ReadOnly = Kcov.Hidden = Dmod.Value == 0;
      Fvar.ReadOnly = Fvar.Hidden = Dmod.Value == 0;
      Kvar.ReadOnly = Kvar.Hidden = Tmod.Value == 0;
      // Clearing the previous dose time makes the first interval equal to the simulation time at
      // the first dose.
      Tinp.Vbak = 0.0;
      base.Final();
    }

    public override void EventOn() {
      Dinp.Value = Dose.Value;
      // The interval since the previous dose is measured before the stored dose time is updated.
      Tinp.Value = Sys.Tsim.Value - Tinp.Vbak;
      Tinp.Vbak = Sys.Tsim.Value;

      Fcov.Value = 1.0;
      if (Dmod.Value == 1) {
        // A negative sign turns the sigmoid so that F falls as the dose grows.
        double arg = Esig.Value == 0 ? Expo.Value : -Expo.Value;
        double d1 = Math.Pow(Dose.Value,arg);
        double d2 = Math.Pow(D50.Value,arg) + d1;
        // Hill form Dose^e/(D50^e + Dose^e); e.g. a dose equal to D50 gives 0.5. It stays at 1 if
        // the denominator is not positive.
        if (d2 > 0.0) Fcov.Value = d1/d2;
      } else  if (Dmod.Value == 2) {
        double arg = Esig.Value == 0 ? Expo.Value : -Expo.Value;
        double doz = Dose.Value;
        double doz0 = Dref.Value;
        // Power scaling relative to the reference dose; e.g. twice Dref with exponent 1 gives 2.
        // It stays at 1 when Dref is not positive.
        if (doz0 > 0) Fcov.Value = Math.Pow(doz/doz0,arg);
      } else  if (Dmod.Value == 3) {
        // Step change: doses above Dref scale F by 1+Plev. Plev runs from -1 to 9, so the factor
        // runs from 0 to 10.
        if (Dose.Value > Dref.Value) Fcov.Value = 1.0 + Plev.Value;
      } else  if (Dmod.Value == 4) {
        // A dose given sooner than Tref after the previous one is scaled; a zero interval, as for
        // simultaneous doses, is left unscaled.
        if (Tinp.Value < Tref.Value && Tinp.Value !=0) Fcov.Value = 1.0 + Plev.Value;
      }
      // When F exceeds 1, Fcov is set to the inverse of the raw F so the effective F comes back to
      // 1, working in raw units to avoid any conversion.
      if (F.Value > 1) Fcov.Value = 1.0/(F.UnitValue*F.Unit.Factor);    //avoid unit conversions.     
      Fvar.Value = F.Value;
      base.EventOn();
    }

    public override void EventRun() {
      Kcov.Value = 1.0;
      if (Tmod.Value == 1) {
        // Time since this dose's start drives the sigmoidal absorption-rate factor.
        double t = Sys.Tsim.Value - Tnul.Value - t0.Value;
        double arg = Esig.Value == 0 ? Expo.Value : -Expo.Value;
        double d1 = Math.Pow(t,arg);
        double d2 = Math.Pow(T50.Value,arg) + d1;
        // Kcov goes from 0 at t=0 towards 1 for a positive exponent, reaching 0.5 at T50. It stays
        // at 1 if the denominator is not positive.
        if (d2 > 0.0) Kcov.Value = d1/d2;
      }
      Kvar.Value = k.Value;
    }
  }
}
