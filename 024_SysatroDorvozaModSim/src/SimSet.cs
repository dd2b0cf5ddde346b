/*
 * Holds the integration and output settings for a run, defaulting to the RK4Adaptive method and
 * the Standard preset; construction also creates a Profile and sets Xerr to the reciprocal of
 * TimeUtils.Tres.
 */
using Sysatro.Dorvoza.ModLib;

namespace Sysatro.Dorvoza.ModSim {
  public sealed class SimSet {
    public double Xend;
    public int Xres = 1000;
    public double Xerr;
    public double Yerr = 1E-06;
    public double dXfac = 0.15;
    public double dXint = 0.1;
    public double pSS = 99.0;
    public IntMethod IntMethod = IntMethod.RK4Adaptive;
    public Preset Preset = Preset.Standard;
    public Profile Profile;
    TModel model;

    public SimSet() {
      Profile = new Profile();
      Xerr = 1.0 / TimeUtils.Tres;
    }

    /// <summary>
    /// Runs the parameterless constructor first, so all defaults still apply before the model is
    /// stored.
    /// </summary>
    public SimSet(TModel model) : this() {
      this.model = model;
    }
  }
}
