using System;
using Sysatro.Dorvoza;
using Sysatro.Dorvoza.ModLib;

namespace Sysatro.Dorvoza.ModObj
{
  /// <summary>
  /// Bacterial growth model used as base class for antibiotic models. You cannot create <see cref="TBacteria"/> objects.
  /// </summary>
  [Description("Bacterial growth model used as base class for antibiotic models. You cannot create TBacteria objects.")]
  [NoInstance()]
  public class TBacteria : TEffect
  {
    [Description("Number of bacteria.")]
    public TDifVariable N = new TDifVariable(TQuantity.None.DefUnit, 0, false);

    [Description("Logarithm of the number of bacteria.")]
    public TVariable pN = new TVariable(TQuantity.None.DefUnit, 0, "N", true);

    [Description("Generic effect (equals pN)")]
    public new TVariable E = new TVariable(TQuantity.None.DefUnit, 0, true);

    [Description("Bacterial growth rate.")]
    public TVariable BGR = new TVariable(TQuantity.FRate.DefUnit, 1, true);

    [Description("Bacterial killing rate.")]
    public TVariable BKR = new TVariable(TQuantity.FRate.DefUnit, 1, true);

    [Description("Initial number of bacteria.")]
    public TParameter pN0 = new TParameter(TQuantity.None.DefUnit, 0, false);

    [Description("Infectious number of bacteria.")]
    public TConstant pNI = new TConstant(TQuantity.None.DefUnit, -12, false);

    /// <summary>
    /// Constructor.
    /// </summary>
    public TBacteria()
    {
      pNI.MinValue = -100;
      pNI.MaxValue = 10;
      pNI.LogDist = false;
    }

    /// <summary>
    /// Executes before a simulation is started.
    /// </summary>
    public override void Final()
    {
      base.Final();
      // pN0 is a log10 count, so 6 gives 1e6 bacteria at the start.
      N.Vini = Math.Pow(10, pN0.Value);
    }

    /// <summary>
    /// Executes when a state has been changed.
    /// </summary>
    public override void CalcNorm()
    {
      base.CalcNorm();
      // Counts below 1 (and a zero count, whose log is -infinity) are shown as pN 0.
      pN.Value = Math.Max(Math.Log10(N.Value), 0);
      E.Value = pN.Value;
    }

    /// <summary>
    /// Executes when a state is changed.
    /// </summary>
    public override void CalcDiff()
    {
      // The count grows or shrinks by first-order kinetics at the net rate BGR - BKR.
      N.Delta = (BGR.Value - BKR.Value) * N.Value;

      // Growth stops while pN is at or below pNI, but killing still goes on. Because pN is clamped
      // at 0 or above, this applies only when pNI is 0 or more.
      if (pN.Value <= pNI.Value && N.Delta > 0)
        N.Delta = 0;
    }
  }
}
