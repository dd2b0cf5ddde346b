/*
 * Drains A at the first-order rate k·A and splits what leaves between Ay and Aiy by the extraction
 * ratio Eh. Eh is either entered directly (Mlog 0) or derived in CalcNorm from pEh and Qmod (Mlog
 * 1). Final sets which of Eh, pEh, qEh and Qmod are editable or shown for the chosen Mlog, then
 * recomputes Fbio.
 */
using System;
using Sysatro.Dorvoza.ModLib;

namespace Sysatro.Dorvoza.ModObj
{
  [Description("EV absorption input class (1st-order, first pass).")]
  [MaxInOut(0, 2)]
  public class TAbsorptionX : TAbsorption
  {
    [Description("Amount in liver compartment.")]
    public TDifVariable Aiy = new TDifVariable("A", ExtLocation.linear, true, true);

    [Description("Hepatic extraction ratio.")]
    public TParameter Eh = new TParameter(TQuantity.None.DefUnit, 0.0, false);

    [Description("Bioavailability.")]
    public TParameter Fbio = new TParameter(TQuantity.Fraction.DefUnit, 1.0, true);

    [Description("Parametrization.")]
    public TOptConstant Mlog = new TOptConstant();

    [Description("Transformed.")]
    public TParameter qEh = new TParameter(TQuantity.None.DefUnit, 0.0, true);

    [Description("Logit(Eh).")]
    public TParameter pEh = new TParameter(TQuantity.None.DefUnit, 0.0, true);

    [Description("External qEh-modulator.")]
    public TParameter Qmod = new TParameter(TQuantity.None.DefUnit, 1.0, false);

    public TAbsorptionX()
    {
      Mlog.AddOption(0, "Eh");
      Mlog.AddOption(1, "logit(Eh)");
      Ay.ExtInt = false;
      Interactant = true;
    }

    public override void Connect()
    {
      base.Connect();
      // MWRi scales the Aiy share in CalcDiff the way MWR scales the Ay share, and it is taken
      // after base.Connect has run.
      MWRi = MolRatio(Aiy.Object, A.Object);
    }

    public override void Final()
    {
      base.Final();
      Interactant = true;
      F.Description = "Fraction absorbed from gut.";
      Qmod.Value = 1.0;
      CalcNorm();
      Eh.ReadOnly = Mlog.Value == 1;
      pEh.ReadOnly = pEh.Hidden = Mlog.Value == 0;
      qEh.Hidden = Mlog.Value == 0;
      Qmod.ReadOnly = Qmod.Hidden = Mlog.Value == 0;
      pEh.LogDist = false;
      pEh.MinValue = double.MinValue;
    }

    public override void CalcNorm()
    {
      if (Mlog.Value == 1)
      {
        // Logistic back-transform: with Qmod 1 and pEh 0, qEh is 1 and Eh is 0.5; with pEh ln 3,
        // qEh is 3 and Eh is 0.75, so Eh lies between 0 and 1 for positive Qmod.
        qEh.Value = Qmod.Value * Math.Exp(pEh.Value); Eh.Value = qEh.Value / (1 + qEh.Value);
      }
      // Example: Fdos 0.8 and Eh 0.5 give Fbio 0.4.
      Fbio.Value = Fdos * (1 - Eh.Value);
    }

    public override void CalcDiff()
    {
      R.Value = k.Value * A.Value; A.Delta -= R.Value;
      // The fractions 1−Eh and Eh add up to 1, so all of R is passed on before the molar scaling.
      Ay.Delta += R.Value * MWR * (1 - Eh.Value);
      Aiy.Delta += R.Value * MWRi * Eh.Value;
    }
  }

}
