using Sysatro.Dorvoza.ModLib;

namespace Sysatro.Dorvoza.ModSim {
  /// <summary>
  /// Profile encapsulates parameters related to a profile simulation run.
  /// </summary>
  public sealed class Profile {
    /// <summary>
    /// Ttop and Tdal default to 0.5 and -0.5.
    /// </summary>
    public TObject EventObject;
    public TVariable ProfileVar;
    public double Ttop = 0.5;
    public double Tdal = -0.5;
  }
}
