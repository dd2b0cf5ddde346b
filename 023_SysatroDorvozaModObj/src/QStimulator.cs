/*
 * Sets up a TSigmoid as a stimulation model. Mode is locked to 0 and the baseline E0 is fixed at 1
 * and hidden. Emax defaults to 2 and is kept non-negative, and EC50 defaults to 10.
 */
using Sysatro.Dorvoza;
using Sysatro.Dorvoza.ModLib;

namespace Sysatro.Dorvoza.ModObj
{
  /// <summary>
  /// Emax model for parameter modulation (stimulation).
  /// </summary>
  [Description("Emax model for parameter modulation (stimulation).")]
  public class QStimulator : TSigmoid
  {
    /// <summary>
    /// Constructor
    /// </summary>
    public QStimulator()
    {
      Mode.Value = 0;
      Mode.Hidden = Mode.ReadOnly = true;

      E0.Value = E0.PopValue = 1;
      Emax.Value = Emax.PopValue = 2;
      EC50.Value = EC50.PopValue = 10;

      Emax.MinValue = 0;
      Emax.MaxValue = double.MaxValue;
      
      E0.Hidden = E0.ReadOnly = true;
    }
  }
}
