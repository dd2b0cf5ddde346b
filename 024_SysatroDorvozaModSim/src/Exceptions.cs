/*
 * Defines the simulator's exception types: an abstract serializable base carrying a message, plus
 * two concrete errors that build their own message text in static helpers before calling the base
 * constructor.
 */
using System;
using System.Runtime.Serialization;

namespace Sysatro.Dorvoza.ModSim {
  [Serializable]
  public abstract class ModSimException : Exception {
    protected ModSimException(SerializationInfo info, StreamingContext ctxt) : base(info, ctxt) {
    }

    public ModSimException(string message)
      : base(message) {
    }
  }

  [Serializable]
  public class LevelDetectException : ModSimException {
    protected LevelDetectException(SerializationInfo info, StreamingContext ctxt) :
      base(info, ctxt) {
    }

    public LevelDetectException()
      : base(msg()) {
    }

    static string msg() {
      return "Level detection is enabled without setting a trigger variable.";
    }
  }

  [Serializable]
  public class SmallStepException : ModSimException {
    protected SmallStepException(SerializationInfo info, StreamingContext ctxt) : base(info, ctxt) {
    }

    /// <summary>
    /// Reports the rejected step size dX and the time X at which it occurred, both formatted with
    /// default number formatting.
    /// </summary>
    public SmallStepException(double dX, double X)
      : base(msg(dX, X)) {
    }

    static string msg(double dX, double X) {
      return string.Format("Step size of {0} too small at time {1}", dX, X);
    }
  }
}
