/*
 * Holds the options for one fit, read by Fitter.Run and FitModelEx: algorithm, Mode and Mods
 * gradient settings, Bayesian flags, stopping tolerance, iteration limits and PFactor. Defaults
 * are Marquardt, Symb gradients, no Bayes, tolerance 1E-6, MaxIter 0 (no limit) and output every
 * iteration.
 */
using Sysatro.Dorvoza.NumLib.Fitting;

namespace Sysatro.Dorvoza.ModFit
{
  public enum FitMethod { Marquardt, Simplex, Nelder, Rosenbrock }

  public class FitSet
  {
    public FitMethod Method
    { get; set; }

    public EGradient Mode
    { get; set; }

    public EGradient Mods
    { get; set; }

    public bool Bayes
    { get; set; }

    public bool PorrBayes
    { get; set; }

    public double Stop
    { get; set; }

    public int MaxIter
    { get; set; }

    public int OutIter
    { get; set; }

    public double PFactor
    { get; set; }

    public bool Parallel
    { get; set; }

    public FitSet()
    {
      Method     = FitMethod.Marquardt;
      Mode       = EGradient.Symb;
      Mods       = EGradient.Symb;
      Bayes      = false;
      PorrBayes  = false;
      Parallel   = false;
      Stop       = 1E-6;
      MaxIter    = 0;
      OutIter    = 1;
      PFactor    = 1.25;
    }
  }

}
