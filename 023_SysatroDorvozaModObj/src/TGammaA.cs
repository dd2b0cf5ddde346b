/*
 * Behaves like TGamma, except that each dose's curve comes from SpecialFunc.GammaA.
 */
using Sysatro.Dorvoza.ModLib;

namespace Sysatro.Dorvoza.ModObj
{
  [Description("Gamma distribution input class (alternative implementation).")]
  [NoInstance]
  public class TGammaA : TGamma
  {
    public override double Gamma(double d, double k, double n, double t) => SpecialFunc.GammaA(d, k, n, t);
  }
}
