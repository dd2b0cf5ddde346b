/*
 * Defines effect models driven by a concentration. TSigmoid turns the concentration of its base
 * effect into a sigmoid Emax effect that raises or lowers E0 depending on Mode. TInteraction
 * gathers the concentration and effect parameters of two linked effect objects, with the second
 * marked as the interactant. QInput and QOutput add a zero-order input and a first-order output to
 * a response's derivative, which together give a turnover model.
 */
using System;
using Sysatro.Dorvoza.ModLib;

namespace Sysatro.Dorvoza.ModObj
{
  /// <summary>
  /// Sigmoid Emax model: E = E0 ± Emax·C^j/(EC50^j + C^j), raising (stimulation) or lowering
  /// (inhibition) the effect.
  /// </summary>
  [Description("Sigmoid Emax effect model.")]
  public class TSigmoid : TEffect
  {
    [Description("Operational mode.")]
    public TOptConstant Mode = new TOptConstant();

    [Description("Effect.")]
    public TVariable E = new TVariable(TQuantity.None.DefUnit, 0, true);

    public TSigmoid()
    {
      Mode.AddOption(0, "Stimulation");
      Mode.AddOption(1, "Inhibition");
      E.Covar = true;
      E.Observed = true;
    }

    public override void CalcNorm()
    {
      // C, j, EC50, E0 and Emax are inherited and are read only after the base class has updated
      // them.
      base.CalcNorm();
      // Negative concentrations are treated as 0, because Math.Pow of a negative base with a
      // non-integer j returns NaN.
      double c = Math.Max(C.Value, 0);
      double cj = Math.Pow(c, j.Value);
      // When cj is 0, f is set to 0 directly, which avoids 0/0 if EC50 is also 0. For example, C =
      // EC50 gives f = 0.5, so with E0 = 10 and Emax = 4 the result is 12 for stimulation and 8
      // for inhibition.
      double f = cj > 0 ? cj / (Math.Pow(EC50.Value, j.Value) + cj) : 0;
      E.Value = Mode.Value == 0 ? E0.Value + Emax.Value * f : E0.Value - Emax.Value * f;
    }
  }

  /// <summary>
  /// Interaction of two drugs: the concentrations, baselines, maximum effects, EC50s and Hill
  /// exponents of the two effects linked to it (the second one marked interactant).
  /// </summary>
  [
    Description("Interaction model base class. You cannot create TInteraction objects."),
    Source(typeof(TEffect)),
    Target(typeof(IMonitor), typeof(ICovariate)),
    MaxInOut(2, 0),
    NoInstance(),
  ]
  public class TInteraction : BEffect, IMonitor, ICovariate
  {
    /// <summary>
    /// Both concentrations read the symbol "C" from a source; the last argument tells drug b (the
    /// interactant) apart from drug a.
    /// </summary>
    [Description("Concentration of drug a.")]
    public TVariable Ca = new TVariable("C", ExtLocation.Source, true, false);
    [Description("Concentration of drug b.")]
    public TVariable Cb = new TVariable("C", ExtLocation.Source, true, true);
    [Description("Effect in absence of drugs.")]
    public TParameter E0a = new TParameter("E0", ExtLocation.Source, true, false);
    [Description("Maximum effect of drug a.")]
    public TParameter Emaxa = new TParameter("Emax", ExtLocation.Source, true, false);
    [Description("Maximum effect of drug b.")]
    public TParameter Emaxb = new TParameter("Emax", ExtLocation.Source, true, true);
    [Description("Concentration of half-maximal effect of drug a.")]
    public TParameter EC50a = new TParameter("EC50", ExtLocation.Source, true, false);
    [Description("Concentration of half-maximal effect of drug b.")]
    public TParameter EC50b = new TParameter("EC50", ExtLocation.Source, true, true);
    [Description("Hill-coefficient of drug a.")]
    public TParameter ja = new TParameter("j", ExtLocation.Source, true, false);
    [Description("Hill-coefficient of drug b.")]
    public TParameter jb = new TParameter("j", ExtLocation.Source, true, true);

    [Description("Maximum effect mode.")]
    public TOptConstant Modea = new TOptConstant();

    [Description("Combined effect.")]
    public TVariable E = new TVariable(TQuantity.None.DefUnit, 0, true);

    public TInteraction()
    {
      Modea.AddOption(0, "Increment");
      Modea.AddOption(1, "Level");
      E.Covar = true;
      E.Observed = true;
    }

    public override void Connect()
    {
      // The interaction takes its substance from the source object of drug a.
      CopySubstance(Ca.Object, this);
    }
  }

  /// <summary>
  /// Input of a response: adds Kin·Kmod to the response E.
  /// </summary>
  [
    Description("Response input class (0-order)."),
    Source(typeof(ICovariate), typeof(IMonitor)),
    Target(typeof(QResponse)),
  ]
  public class QInput : BEffect
  {
    [Description("Response.")]
    public TDifVariable E = new TDifVariable("E", ExtLocation.Target);
    [Description("Input rate of the response.")]
    public TParameter Kin = new TParameter(TQuantity.None.DefUnit, 1, false);
    [Description("Modulation factor.")]
    public TParameter Kmod = new TParameter(TQuantity.None.DefUnit, 1, false);
    [Description("Input rate.")]
    public TVariable R = new TVariable(TQuantity.None.DefUnit, 0, true);

    /// <summary>
    /// For example, Kin = 2 and Kmod = 0.5 give an input of 1 per time unit.
    /// </summary>
    public override void CalcNorm() { R.Value = Kin.Value * Kmod.Value; }
    public override void CalcDiff() { E.Delta += R.Value; }
  }

  /// <summary>
  /// Output of a response: removes Kout·Kmod·E from the response E.
  /// </summary>
  [
    Description("Response output class (1st-order)."),
    Source(typeof(QResponse)),
    Target(typeof(IMonitor)),
  ]
  public class QOutput : BEffect
  {
    [Description("Response.")]
    public TDifVariable E = new TDifVariable("E", ExtLocation.Source);
    [Description("Fractional output rate of the response.")]
    public TParameter Kout = new TParameter(TQuantity.FRate.DefUnit, 0.1, false);
    [Description("Modulation factor.")]
    public TParameter Kmod = new TParameter(TQuantity.None.DefUnit, 1, false);
    [Description("Output rate.")]
    public TVariable R = new TVariable(TQuantity.None.DefUnit, 0, true);

    /// <summary>
    /// First-order: Kout = 0.1, Kmod = 1 and E = 50 remove 5 per time unit. Paired with a QInput on
    /// the same response, E settles where Kin·Kmod(in) = Kout·Kmod(out)·E; for example, Kin = 1 and
    /// Kout = 0.1 settle at E = 10.
    /// </summary>
    public override void CalcNorm() { R.Value = Kout.Value * Kmod.Value * E.Value; }
    public override void CalcDiff() { E.Delta -= R.Value; }
  }
}
