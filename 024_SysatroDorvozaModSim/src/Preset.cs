/*
 * Bundles the simulation output and detection switches into one options object, with three named
 * factory properties for standard, profiling and fitting runs. Each factory getter builds a new
 * instance, so a caller may change the result without affecting later calls. IsEquivalent compares
 * option values field by field rather than object identity.
 */
namespace Sysatro.Dorvoza.ModSim {
  /// <summary>
  /// Preset encapsulates a set of simulation options.
  /// </summary>
  public sealed class Preset {
    /// <summary>
    /// Standard and Fitting differ only in NormOutput and DetectPeak, so both keep UseProfile and
    /// AbortOnSS off.
    /// </summary>
    public static Preset Standard {
      get {
        return new Preset() {
          UseProfile = false,
          NormOutput = true,
          ObsOutput = true,
          EventOutput = true,
          DetectPeak = PeakDetect.Approx,
          DetectLevel = LevelDetect.None,
          AbortOnSS = false
        };
      }
    }

    /// <summary>
    /// Profiling turns on the profile, exact peak detection and AbortOnSS, while disabling normal
    /// output.
    /// </summary>
    public static Preset Profiling {
      get {
        return new Preset() {
          UseProfile = true,
          NormOutput = false,
          ObsOutput = true,
          EventOutput = true,
          DetectPeak = PeakDetect.Exact,
          DetectLevel = LevelDetect.None,
          AbortOnSS = true
        };
      }
    }

    public static Preset Fitting {
      get {
        return new Preset() {
          UseProfile = false,
          NormOutput = false,
          ObsOutput = true,
          EventOutput = true,
          DetectPeak = PeakDetect.None,
          DetectLevel = LevelDetect.None,
          AbortOnSS = false
        };
      }
    }


    /// <summary>
    /// Initializers give true output flags and approximate peak detection; AbortOnSS, UseProfile
    /// and DetectLevel start at their type defaults.
    /// </summary>
    public bool NormOutput = true;
    public bool ObsOutput = true;
    public bool EventOutput = true;
    public PeakDetect DetectPeak = PeakDetect.Approx;
    public bool AbortOnSS;
    public bool UseProfile;
    public LevelDetect DetectLevel;

    /// <summary>
    /// Returns true only when all seven option fields match; preset is dereferenced directly, so a
    /// null argument throws NullReferenceException.
    /// </summary>
    public bool IsEquivalent(Preset preset) {
      if (AbortOnSS != preset.AbortOnSS) {
        return false;
      }
      if (DetectLevel != preset.DetectLevel) {
        return false;
      }
      if (DetectPeak != preset.DetectPeak) {
        return false;
      }
      if (EventOutput != preset.EventOutput) {
        return false;
      }
      if (NormOutput != preset.NormOutput) {
        return false;
      }
      if (ObsOutput != preset.ObsOutput) {
        return false;
      }
      if (UseProfile != preset.UseProfile) {
        return false;
      }
      return true;
    }
  }
}
