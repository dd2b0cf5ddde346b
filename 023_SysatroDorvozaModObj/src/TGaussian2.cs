/*
 * Combines two inverse Gaussian absorption routes into one input rate. The first route uses MAT
 * and CV and is weighted by FR, and the second uses MAT2 and CV2 and is weighted by 1 − FR. Reset
 * decides from Mode whether k2 or MAT2 is editable and derives the other as its reciprocal. Final
 * runs Reset before ConvertParameters so the read-only flags match the current Mode. Each step,
 * PreStep restarts Rinp from the initial amount D0, and EventRun then adds each dose's
 * contribution at its time since start.
 */
using System;
using Sysatro.Dorvoza.ModLib;

namespace Sysatro.Dorvoza.ModObj
{
  [DescriptionAttribute("Double inverse Gaussian distribution input class.")]
  public class TGaussian2 : TGaussian
  {
    #region Variables & Constants

    [DescriptionAttribute("Fractional absorption rate.")]
    public TParameter k2 = new TParameter(TQuantity.FRate.DefUnit, 1, false);

    [DescriptionAttribute("Coefficient of variation.")]
    public TParameter CV2 = new TParameter(TQuantity.None.DefUnit, 1, false);

    [DescriptionAttribute("Mean absorption time.")]
    public TParameter MAT2 = new TParameter(TQuantity.Time.DefUnit, 1, true);

    [DescriptionAttribute("Fraction of drug absorbed through the faster route.")]
    public TParameter FR = new TParameter(TQuantity.Fraction.DefUnit, 1, false);

    #endregion Variables & Constants
    #region Constructors
    public TGaussian2()
    {
      // No logaritmic distribution
      CV2.LogDist = false;
    }
    #endregion Constructors

    public override void Final()
    {
      base.Final();

      Reset(); // to update selection-dependant .ReadOnly attributes !

      ConvertParameters(k2, MAT2);
    }

    public override void Reset()
    {
      base.Reset();
      // With Mode 0 only k2 is editable and with Mode 1 only MAT2 is; any other Mode leaves both
      // read-only, and neither is recomputed below.
      k2.ReadOnly = (Mode.Value != 0.0);
      MAT2.ReadOnly = (Mode.Value != 1.0);

      // The editable one drives the other, e.g. k2 = 0.5 gives MAT2 = 2.
      if (!k2.ReadOnly)
        MAT2.Value = 1.0 / k2.Value;
      else if (!MAT2.ReadOnly)
        k2.Value = 1.0 / MAT2.Value;
    }

    public override void PreStep()
    {
      // Rinp is rebuilt from zero every step; without this reset each step's rates would pile onto
      // the last.
      Rinp = 0.0;

      if (D0.Value > 0.0)
      {
        Rinp += TGaussian.InvGaussian(D0.Value, MAT.Value, CV.Value*CV.Value, Sys.Tsim.Value) * FR.Value;
        // The variance argument is CV squared, and FR splits the amount, e.g. FR = 0.7 sends 70%
        // through MAT/CV and 30% through MAT2/CV2.
        Rinp += TGaussian.InvGaussian(D0.Value, MAT2.Value, CV2.Value*CV2.Value, Sys.Tsim.Value) * (1 - FR.Value);
      }
    }

    public override void EventRun()
    {
      // Time is measured from the dose's start Tnul, and the dose is first scaled by Fdos.
      Rinp += TGaussian.InvGaussian(Dose.Value*Fdos, MAT.Value, CV.Value*CV.Value, Sys.Tsim.Value - Tnul.Value) * FR.Value;
      Rinp += TGaussian.InvGaussian(Dose.Value*Fdos, MAT2.Value, CV2.Value*CV2.Value, Sys.Tsim.Value - Tnul.Value) * (1 - FR.Value);
    }
  } // class TGaussian2
} // namespace
