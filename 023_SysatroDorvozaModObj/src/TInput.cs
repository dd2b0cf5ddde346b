/*
 * Holds the per-dose event constants Dose, Tnul, Tdur, Tint and Ndos, copies them to and from
 * TEvent records, and exposes Ay, the amount in the connected target that derived inputs change.
 * Connect derives MWR from the target object through MolRatio, and derived classes multiply every
 * amount they put into Ay by it. An EvtVis built in the constructor from OnOff, OnOff1 and OnOff2
 * is toggled on each SetEvent and reset on Reset.
 */
using System;
using Sysatro.Dorvoza.ModLib;

namespace Sysatro.Dorvoza.ModObj {
  [
    Description("Input base class defining a common set of input event constants. You cannot create TInput objects."),
    Source(typeof(TCost), typeof(XInputController), typeof(TInpSync)),
    Target(typeof(IAmount)),
    NoInstance(),
  ]
  public class TInput : BInput, IInput {
    #region Variables & Constants

    [Description("On event state toggle.")]
    public TVariable  OnOff   = new TVariable(TQuantity.None.DefUnit, 5E-2, true);

    [Description("On event state toggle value 1.")]
    public TConstant  OnOff1  = new TConstant(TQuantity.None.DefUnit, 5E-2, false);

    [Description("On event state toggle value 2.")]
    public TConstant  OnOff2 =  new TConstant(TQuantity.None.DefUnit, 95E-2, false);

    protected EvtVis  evtVis;

    [Description("Amount in target compartment.")]
    public TDifVariable  Ay = new TDifVariable("A", ExtLocation.OutPort);  // override (Input-Name) for convenience

    [Description("Dose.")]
    public TEvtConstant      Dose = new TEvtConstant(TQuantity.Amount.DefUnit, 1.0, EvtConstantType.Eval);

    [Description("Start time.")]
    public TEvtConstant      Tnul = new TEvtConstant(TQuantity.Time.DefUnit, 0.0, EvtConstantType.Tnul);

    [Description("Infusion/Absorption duration.")]
    public TEvtConstant      Tdur = new TEvtConstant(TQuantity.Time.DefUnit, 0.0, EvtConstantType.Tdur);

    [Description("Dosing interval.")]
    public TEvtConstant      Tint = new TEvtConstant(TQuantity.Time.DefUnit, 24.0, EvtConstantType.Tint);

    [Description("Number of dosages.")]
    public TEvtConstant      Ndos = new TEvtConstant(TQuantity.None.DefUnit, 1, EvtConstantType.Nevt);

    [Description("Default duration.")]
    public TConstant         Tdef = new TConstant(TQuantity.Time.DefUnit, 0.0, false);

    #endregion Variables & Constants

    public override void Connect() {
      // MWR must reflect the current target before any dose reaches Ay, since every subclass
      // scales by it.
      MWR = MolRatio(Ay.Object, this);
    }

    public override void Disconnect(TObject obj) {
      // Disconnecting only clears HideSchedule; MWR keeps its last value.
      HideSchedule = false;
    }

    public override void SetEvent(TEvent evt, bool stdUnit = true)     {
      // The visual state is toggled for every event passed in, before its values are copied,
      // whatever those values are.
      evtVis.ToggleState(evt);

      Dose.SetValue(evt.Eval, stdUnit);
      Tnul.SetValue(evt.Tnul, stdUnit);
      Tdur.SetValue(evt.Tdur, stdUnit);
      Tint.SetValue(evt.Tint, stdUnit);
      Ndos.SetValue(evt.Nevt, stdUnit);
    }

    public override void GetEvent(TEvent evt, bool stdUnit = true) {
      evt.Eval = Dose.GetValue(stdUnit);
      evt.Tnul = Tnul.GetValue(stdUnit);
      evt.Tdur = Tdur.GetValue(stdUnit);
      evt.Tint = Tint.GetValue(stdUnit);
      // Nevt is an int, so a fractional Ndos is truncated, e.g. 2.7 becomes 2.
      evt.Nevt = (int)Ndos.GetValue(stdUnit);
    }

    public override void Reset() {
      evtVis.Reset();
    }

    #region Constructors

    public TInput() {
      FixedSubstance = false;
      // Field initializers have already run here, so EvtVis receives the same OnOff instances that
      // the fields hold. OnOff starts at 0.05, equal to OnOff1.
      evtVis = new EvtVis(OnOff, OnOff1, OnOff2);
    }

    #endregion Constructors
  }
}
