/*
 * Base class for concentration-driven effects. Connect takes the concentration C and its substance
 * from the linked object and gives EC50 a matching unit. Mlog decides whether Emax or its logit
 * pEmax is edited, and CalcNorm derives the other. Final sets these read-only flags and then syncs
 * the pair once.
 */
using System;
using Sysatro.Dorvoza;
using Sysatro.Dorvoza.ModLib;
using Sysatro.Dorvoza.NumLib;
using System.CodeDom;

namespace Sysatro.Dorvoza.ModObj
{
  /// <summary>
  /// Effect base class. You cannot create TEffect objects.
  /// </summary>
  [Description("Effect base class. You cannot create TEffect objects.")]
  [Source(typeof(IConcentration), typeof(ICovariate), typeof(IMonitor))]
  [Target(typeof(IMonitor), typeof(ICovariate))]
  [NoInstanceAttribute()]
  public class TEffect : BEffect, IMonitor, ICovariate
  {
    [Description("Concentration in attached compartment.")]
    public TVariable C = new TVariable("Cu");

    [Description("Effect in absence of drug.")]
    public TParameter E0 = new TParameter(TQuantity.None.DefUnit, 0, false);

    [Description("Maximum effect.")]
    public TParameter Emax = new TParameter(TQuantity.None.DefUnit, 100, false);

    [Description("Logit(Emax).")]
    public TParameter pEmax = new TParameter(TQuantity.None.DefUnit, 0, true);

    [Description("Concentration of half-maximal effect.")]
    public TParameter EC50 = new TParameter(TQuantity.Conc.DefUnit, 50, false);

    [Description("Hill-coefficient.")]
    public TParameter j = new TParameter(TQuantity.None.DefUnit, 1, false);

    [Description("Parametrization.")]
    public TOptConstant Mlog = new TOptConstant();
    
    /// <summary>
    /// Constructor.
    /// </summary>
    public TEffect()
    {
      Mlog.AddOption(0, "Emax");
      Mlog.AddOption(1, "logit(Emax)");

      E0.LogDist = false;
      // E0 gets a range symmetric about zero. Emax's lower bound is minus its initial value, so
      // the default 100 gives -100.
      E0.MinValue = -E0.MaxValue;
      Emax.LogDist = false;
      Emax.MinValue = -Emax.Value;
      pEmax.LogDist = false;
      pEmax.MinValue = double.MinValue;
    }

    /// <summary>
    /// Executes when a connection to another object is made.
    /// </summary>
    public override void Connect()
    {
      CopySubstance(C.Object, this);

      // When C comes from another effect, its external name is set to C.
      if (C.Object is TEffect)
        C.ExtName = "C";

      // EC50 copies C's unit only when the two quantities differ.
      if (C.Unit != null && C.Unit.Quantity.Name != EC50.Quantity.Name)
        EC50.Unit = new TUnit(C.Unit);
    }
    
    /// <summary>
    /// Executes before a simulation is started.
    /// </summary>
    public override void Final()
    {
      Emax.ReadOnly = Mlog.Value != 0;
      pEmax.ReadOnly = !Emax.ReadOnly;
      CalcNorm();
    }

    /// <summary>
    /// Executes when a state has been changed
    /// </summary>
    public override void CalcNorm()
    {
      if (Mlog.Value == 0)
      {
        // pEmax = ln(Emax/(1-Emax)), so Emax 0.5 gives 0. A ratio that is not positive, such as
        // the default 100/-99, gives pEmax 0.
        double ratio = Emax.Value / (1-Emax.Value);
        pEmax.Value = ratio > 0 ? Math.Log(ratio) : 0;
      }
      else
      {
        // This is the inverse logistic. pEmax 0 gives Emax 0.5, and every result lies between 0
        // and 1.
        double e = Math.Exp(pEmax.Value);
        Emax.Value = e / (1 + e);
      }
    }
  }
}
