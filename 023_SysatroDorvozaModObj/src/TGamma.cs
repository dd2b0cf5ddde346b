/*
 * Input classes whose rate Rinp is built from closed-form input curves. PreStep sets Rinp from the
 * initial dose D0 measured from time zero, and EventRun adds Dose·Fdos evaluated at Tsim−Tnul.
 * TGamma uses a gamma curve through the overridable Gamma method, TGamma2 mixes two such curves by
 * FR, and TGammaNL makes bioavailability depend on dose through Fcov. TGaussian uses an inverse
 * Gaussian curve instead. In each class, Mode chooses whether k or MAT is entered, and Reset
 * derives the other.
 */
using System;
using Sysatro.Dorvoza.ModLib;

namespace Sysatro.Dorvoza.ModObj
{
  [Description("Gamma distribution input class.")]
  public class TGamma : TInputDist
  {
    [Description("Operational mode.")]
    public TOptConstant Mode = new TOptConstant();

    [Description("Fractional absorption rate.")]
    public TParameter k = new TParameter(TQuantity.FRate.DefUnit, 1.0, false);

    [Description("Number of transit compartments.")]
    public TParameter N = new TParameter(TQuantity.None.DefUnit, 1.0, false);

    [Description("Mean absorption time.")]
    public TParameter MAT = new TParameter(TQuantity.Time.DefUnit, 1.0, true);

    /// <summary>
    /// Virtual, so a subclass can swap the curve formula; all gamma curves in TGamma, TGamma2 and
    /// TGammaNL are computed through this method.
    /// </summary>
    public virtual double Gamma(double d, double k, double n, double t) => SpecialFunc.Gamma(d, k, n, t);

    public TGamma()
    {
      Mode.AddOption(0, "Rate");
      Mode.AddOption(1, "Mean Absorption Time (MAT)");
      N.LogDist = false;
    }
    
    public override void Final()
    {
      // Reset first syncs k and MAT according to Mode, and only then is the pair handed to
      // ConvertParameters.
      Reset(); ConvertParameters(k, MAT);
    }

    public override void Reset()
    {
      k.ReadOnly = Mode.Value != 0; MAT.ReadOnly = Mode.Value != 1;
      // In Mode 0, MAT = (N+1)/k, so N 1 and k 2 give MAT 1; Mode 1 inverts this to get k.
      if(!k.ReadOnly) MAT.Value = ( N.Value + 1 ) / k.Value;
      else if(!MAT.ReadOnly) k.Value = ( N.Value + 1 ) / MAT.Value;
      base.Reset();
    }

    public override void PreStep()
    {
      Rinp = 0;
      if (D0.Value > 0) Rinp = Gamma(D0.Value, k.Value, N.Value, Sys.Tsim.Value);
    }

    public override void EventRun()
    {
      // Time is measured from Tnul, so each curve starts at its own dose time.
      Rinp += Gamma(Dose.Value * Fdos, k.Value, N.Value, Sys.Tsim.Value - Tnul.Value);
    }
  }

  [Description("Double gamma distribution input class.")]
  public class TGamma2 : TGamma
  {
    [Description("Fractional absorption rate.")]
    public TParameter k2 = new TParameter(TQuantity.FRate.DefUnit, 1.0, false);

    [Description("Number of transit compartments.")]
    public TParameter N2 = new TParameter(TQuantity.None.DefUnit, 1.0, false);

    [Description("Mean absorption time.")]
    public TParameter MAT2 = new TParameter(TQuantity.Time.DefUnit, 1.0, true);

    [Description("Fraction of drug absorbed through the faster route.")]
    public TParameter FR = new TParameter(TQuantity.Fraction.DefUnit, 1.0, false);

    public TGamma2()
    {
      N2.LogDist = false;
    }

    public override void Final()
    {
      // base.Final already handles k and MAT, so this call repeats the sync and conversion for k2
      // and MAT2.
      base.Final(); Reset(); ConvertParameters(k2, MAT2);
    }

    public override void Reset()
    {
      base.Reset(); k2.ReadOnly = Mode.Value != 0; MAT2.ReadOnly = Mode.Value != 1;
      if (!k2.ReadOnly) MAT2.Value = ( N2.Value + 1 ) / k2.Value;
      else if (!MAT2.ReadOnly) k2.Value = ( N2.Value + 1 ) / MAT2.Value;
    }

    public override void PreStep()
    {
      Rinp = 0;
      if (D0.Value > 0)
      {
        // FR weights the first curve and 1−FR the second; FR 0.7 sends 70% of D0 through k and N.
        Rinp += Gamma(D0.Value, k.Value, N.Value, Sys.Tsim.Value) * FR.Value;
        Rinp += Gamma(D0.Value, k2.Value, N2.Value, Sys.Tsim.Value) * (1 - FR.Value);
      }
    }

    public override void EventRun()
    {
      Rinp += Gamma(Dose.Value * Fdos, k.Value, N.Value, Sys.Tsim.Value - Tnul.Value) * FR.Value;
      Rinp += Gamma(Dose.Value * Fdos, k2.Value, N2.Value, Sys.Tsim.Value - Tnul.Value) * (1 - FR.Value);
    }
  }

  [Description("Gamma distribution input class (non-linear).")]
  public class TGammaNL : TGamma
  {
    [Description("Dosing mode.")]
    public TOptConstant Dmod = new TOptConstant();

    [Description("Exponential sign.")]
    public TOptConstant Esig = new TOptConstant();

    [Description("Scaling exponent (sigmoidal and power modes).")]
    public TParameter Expo = new TParameter(TQuantity.None.DefUnit, 1.0, false);

    [Description("Dose at which bioavailability F is 50% (sigmoidal model).")]
    public TParameter D50 = new TParameter(TQuantity.Amount.DefUnit, 1.0, false);

    [Description("Reference dose (power mode).")]
    public TParameter Dref = new TParameter(TQuantity.Amount.DefUnit, 1.0, false);

    [Description("Last given dose.")]
    public TVariable Dinp = new TVariable(TQuantity.Amount.DefUnit, 0.0, true);

    [Description("Bioavailabilty covariate.")]
    public TVariable Fcov = new TVariable(TQuantity.None.DefUnit, 1.0, true);

    [Description("Variable bioavailability.")]
    public TVariable Fvar = new TVariable(TQuantity.Fraction.DefUnit, 1.0, true);

    public TGammaNL()
    {
      Fcov.Covar = true;
      Dmod.AddOption(0, "Linear");
      Dmod.AddOption(1, "Sigmoidal");
      Dmod.AddOption(2, "Power");
      Esig.AddOption(0, "Positive");
      Esig.AddOption(1, "Negative");
      Expo.MinValue = -10;
      Expo.MaxValue = 10;
      Expo.LogDist = false;
    }

    public override void Final()
    {
      base.Final();
      // Fmod is forced to 0 and hidden, and Fcov becomes F's covariate symbol, which EventOn
      // recomputes for every dose.
      Fmod.Value = 0; Fmod.ReadOnly = Fmod.Hidden = true;
      Fcov.Object = new TObject(); F.CovarSymbol = Fcov;
      // Linear mode (Dmod 0) hides all dose-scaling fields; D50 is shown only for sigmoidal mode
      // and Dref only for power mode.
      Expo.ReadOnly = Expo.Hidden = Dmod.Value == 0;
      Esig.ReadOnly = Esig.Hidden = Dmod.Value == 0;
      D50.ReadOnly = D50.Hidden = Dmod.Value != 1;
      Dref.ReadOnly = Dref.Hidden = Dmod.Value != 2;
      Dinp.ReadOnly = Dinp.Hidden = Dmod.Value == 0;
      Fcov.ReadOnly = Fcov.Hidden = Dmod.Value == 0;
      Fvar.ReadOnly = Fvar.Hidden = Dmod.Value == 0;
    }

    public override void EventOn()
    {
      // Fcov restarts at 1 for each dose, and linear mode leaves it there.
      Dinp.Value = Dose.Value; Fcov.Value = 1.0;
      if (Dmod.Value == 1)
      { //sigmoidal
        // Sigmoidal: Fcov = D^e/(D50^e+D^e); with D50 10 and a positive Expo of 1, a dose of 10
        // gives 0.5 and a dose of 30 gives 0.75. The negative sign flips e, so Fcov falls as dose
        // rises. If the sum is not positive, Fcov stays 1.
        double expo = Esig.Value == 0 ? Expo.Value : -Expo.Value;
        double dexp = Math.Pow(Dose.Value, expo);
        double tot = Math.Pow(D50.Value, expo) + dexp;
        if (tot > 0) Fcov.Value = dexp / tot;
      }
      else if (Dmod.Value == 2)
      { //power
        double expo = Esig.Value == 0 ? Expo.Value : -Expo.Value;
        double dnex = Dose.Value, dref = Dref.Value;
        // Power: Fcov = (Dose/Dref)^e; Dose 20, Dref 10 and Expo 0.5 give about 1.41. A Dref of 0
        // or less leaves Fcov at 1.
        if(dref > 0) Fcov.Value = Math.Pow(dnex / dref, expo);
      }
      // This runs after the mode branches, so when F exceeds 1 it replaces the sigmoidal or power
      // result.
      if (F.Value > 1) Fcov.Value = 1.0 / (F.UnitValue * F.Unit.Factor);
      // Fvar records F as it stands after Fcov has been set.
      Fvar.Value = F.Value;
    }
  }


  [Description("Inverse Gaussian distribution input class.")]
  public class TGaussian : TInputDist
  {
    [Description("Operational mode.")]
    public TOptConstant Mode = new TOptConstant();

    [Description("Fractional absorption rate.")]
    public TParameter k = new TParameter(TQuantity.FRate.DefUnit, 1.0, false);

    [Description("Coefficient of variation.")]
    public TParameter CV = new TParameter(TQuantity.None.DefUnit, 1.0, false);

    [Description("Mean absorption time.")]
    public TParameter MAT = new TParameter(TQuantity.Time.DefUnit, 1.0, true);

    public TGaussian()
    {
      Mode.AddOption(0, "Rate");
      Mode.AddOption(1, "Mean Absorption Time (MAT)");
      CV.LogDist = false;
    }

    public override void Final()
    {
      Reset(); ConvertParameters(k, MAT);
    }

    public override void Reset()
    {
      k.ReadOnly = Mode.Value != 0; MAT.ReadOnly = Mode.Value != 1;
      // Unlike TGamma there is no N term: MAT = 1/k, so k 0.5 gives MAT 2.
      if (!k.ReadOnly) MAT.Value = 1 / k.Value;
      else if (!MAT.ReadOnly) k.Value = 1 / MAT.Value;
      base.Reset();
    }

    public override void PreStep()
    {
      Rinp = 0;
      // The curve receives the squared CV as nv2.
      if (D0.Value > 0) Rinp = InvGaussian(D0.Value, MAT.Value, CV.Value * CV.Value, Sys.Tsim.Value);
    }

    public override void EventRun()
    {
      Rinp += InvGaussian(Dose.Value * Fdos, MAT.Value, CV.Value * CV.Value, Sys.Tsim.Value - Tnul.Value);
    }

    /// <summary>
    /// Dose-scaled inverse Gaussian density:
    /// dose·sqrt(mat/(2π·nv2·t³))·exp(−(t−mat)²/(2·nv2·mat·t)). At t = mat = 1 with nv2 1, the
    /// exponent is 0 and the result is about dose·0.399. Times of 0 or less return 0, so a dose
    /// adds nothing before its Tnul.
    /// </summary>
    public static double InvGaussian(double dose, double mat, double nv2, double t)
    {
      if (t > 0)
      {
        double pre = mat / ( 2 * Math.PI * nv2 * t * t * t);
        double exp = -( t - mat ) * ( t - mat ) / ( 2 * nv2 * mat * t);
        return dose * Math.Sqrt(pre) * Math.Exp(exp);
      }
      return 0;
    }
  }

}
