/*
 * Defines the monitoring and dosing tools attached to model objects, plus an analytic
 * poly-exponential compartment model. TMonitor and TLink read a symbol of the attached object each
 * step and expose it as Var, clamped by TMonitor and copied as is by TLink. XInputController
 * scales an input's dose just before the input fires. TPolyExp records each dose as its own events
 * fire and, at every step, sums the analytic concentration curves of all recorded doses. Its run
 * order matters: Reset empties the dose list, PreSim builds the solver from the parameter values,
 * and only then can CalcNorm give a non-zero C.
 */
using System;
using System.Collections.Generic;
using Sysatro.Dorvoza.ModLib;
using Sysatro.Dorvoza.PolExp;

namespace Sysatro.Dorvoza.ModObj
{
  /// <summary>
  /// Monitor: Var follows the monitored symbol M, kept between VarMin and VarMax.
  /// </summary>
  [Description("Monitor base class. You cannot create TMonitor objects.")]
  [Target(typeof(IMonitor))]
  [NoInstance]
  public class TMonitor : BTool, IMonitor
  {
    /// <summary>
    /// Refers by name to the symbol "C" of the target object, so what is monitored depends on the
    /// object this tool is attached to.
    /// </summary>
    [Description("Monitored symbol in attached object.")]
    public TSymbol M = new TSymbol("C", ExtLocation.Target, false);

    [Description("Monitored value.")]
    public TVariable Var = new TVariable(TQuantity.None.DefUnit, 0, true);

    [Description("Lower limit.")]
    public TConstant VarMin = new TConstant(TQuantity.None.DefUnit, -1E20, false);

    [Description("Upper limit.")]
    public TConstant VarMax = new TConstant(TQuantity.None.DefUnit, 1E20, false);

    public TMonitor()
    {
      NoPop = true;
      // Sets the lowest accepted value of both limits to -1E20, the same value as the default
      // lower limit.
      VarMin.MinValue = VarMax.MinValue = -1E20;
      VarMin.LogDist = VarMax.LogDist = false;
    }

    public override void Connect()
    {
      // Var and both limits take M's unit, so the clamping compares values in one unit; each gets
      // its own TUnit built from M.Unit rather than sharing it.
      CopySubstance(M.Object, this);
      Var.Unit = new TUnit(M.Unit);
      VarMin.Unit = new TUnit(M.Unit);
      VarMax.Unit = new TUnit(M.Unit);
    }

    public override void CalcNorm()
    {
      // Clamps M into the limits; for example, M = 5, VarMin = 0 and VarMax = 3 gives 3. Because
      // the minimum with VarMax is taken last, VarMin above VarMax yields VarMax.
      Var.Value = Math.Min(Math.Max(M.Value, VarMin.Value), VarMax.Value);
    }
  }

  /// <summary>
  /// Link tool: Var repeats the monitored variable of the attached object.
  /// </summary>
  [Description("Tool class linking a monitored variable.")]
  public class TLink : TTool
  {
    [Description("Linked value.")]
    public TVariable Var = new TVariable(TQuantity.None.DefUnit, 0, true);

    public override void Connect()
    {
      // M is not declared in this class; its unit is read only after the base class has connected.
      base.Connect();
      Var.Unit = new TUnit(M.Unit);
    }

    public override void CalcNorm()
    {
      // Unlike TMonitor, no limits are applied, so Var always equals M.
      Var.Value = M.Value;
    }
  }

  /// <summary>
  /// Monitor of a compartment's concentration, used next to a poly-exponential model.
  /// </summary>
  [Description("Tool class monitoring a concentration for poly-exponential models.")]
  public class TPolyMon : TLink
  {
  }

  /// <summary>
  /// Input controller: each dose its input gives is multiplied by Factor.
  /// </summary>
  [Description("Tool class controlling the doses of an input.")]
  [Target(typeof(TInput))]
  public class XInputController : BTool
  {
    [Description("Dose of the controlled input.")]
    public TEvtConstant Dose = new TEvtConstant("Dose", ExtLocation.Target, true, null);

    [Description("Dose factor.")]
    public TParameter Factor = new TParameter(TQuantity.None.DefUnit, 1, false);

    public XInputController()
    {
      NoPop = true;
    }

    public override void Connect()
    {
      // Ties this tool's events to the object that owns Dose, which is the controlled input.
      EventObject = Dose.Object;
    }

    public override void Event(bool pre, TEvent evt)
    {
      // Acts only in the pre phase of On and RunOn events, so the dose is already scaled when the
      // input gives it; for example, Factor 2 turns a dose of 100 into 200.
      if (pre && (evt.Type == EventType.On || evt.Type == EventType.RunOn))
        Dose.Value *= Factor.Value;
    }
  }

  /// <summary>
  /// Poly-exponential (analytic) model of up to three compartments: its doses are given by its
  /// own events, and C is the sum of the analytic curves of the doses given so far.
  /// </summary>
  [
    Description("Poly-exponential compartment model (analytic solution)."),
    Target(typeof(IMonitor)),
    MaxInOut(0, 0),
  ]
  public class TPolyExp : BCompartment, IConcentration, IMonitor
  {
    [Description("Route of administration.")]
    public TOptConstant Roa = new TOptConstant();
    [Description("Dose.")]
    public TEvtConstant Dose = new TEvtConstant(TQuantity.Amount.DefUnit, 1.0, EvtConstantType.Eval);
    [Description("Start time.")]
    public TEvtConstant Tnul = new TEvtConstant(TQuantity.Time.DefUnit, 0.0, EvtConstantType.Tnul);
    [Description("Infusion duration.")]
    public TEvtConstant Tdur = new TEvtConstant(TQuantity.Time.DefUnit, 0.0, EvtConstantType.Tdur);
    [Description("Dosing interval.")]
    public TEvtConstant Tint = new TEvtConstant(TQuantity.Time.DefUnit, 24.0, EvtConstantType.Tint);
    [Description("Number of dosages.")]
    public TEvtConstant Ndos = new TEvtConstant(TQuantity.None.DefUnit, 1, EvtConstantType.Nevt);

    [Description("Volume of central compartment.")]
    public TParameter V1 = new TParameter(new TUnit(TQuantity.Volume.DefUnit), 1, false);
    [Description("Elimination rate constant.")]
    public TParameter k10 = new TParameter(TQuantity.FRate.DefUnit, 0.1, false);
    [Description("Rate constant central to compartment 2.")]
    public TParameter k12 = new TParameter(TQuantity.FRate.DefUnit, 0, false);
    [Description("Rate constant compartment 2 to central.")]
    public TParameter k21 = new TParameter(TQuantity.FRate.DefUnit, 0, false);
    [Description("Rate constant central to compartment 3.")]
    public TParameter k13 = new TParameter(TQuantity.FRate.DefUnit, 0, false);
    [Description("Rate constant compartment 3 to central.")]
    public TParameter k31 = new TParameter(TQuantity.FRate.DefUnit, 0, false);
    [Description("Absorption rate constant.")]
    public TParameter ka = new TParameter(TQuantity.FRate.DefUnit, 1, false);
    [Description("Bioavailability.")]
    public TParameter F = new TParameter(TQuantity.Fraction.DefUnit, 1, false);
    [Description("Lag-time.")]
    public TParameter t0 = new TParameter(TQuantity.Time.DefUnit, 0, false);

    [Description("Concentration.")]
    public TVariable C = new TVariable(TQuantity.Conc.DefUnit, 0, true);
    [Description("Concentration in compartment 1.")]
    public TVariable C1 = new TVariable(TQuantity.Conc.DefUnit, 0, true);

    private PolyExp polyExp;
    /// <summary>
    /// Each entry holds the values of Tnul, Dose and Tdur as they were when the dose event fired.
    /// </summary>
    private readonly List<double[]> doses = new List<double[]>();   // start, amount, duration

    public TPolyExp()
    {
      Roa.AddOption((int)ERoa.IN, "Bolus");
      Roa.AddOption((int)ERoa.IF, "Infusion");
      Roa.AddOption((int)ERoa.EV, "Extravascular");
      Roa.Value = (int)ERoa.IN;
      C.Observed = true;
      FixedSubstance = false;
    }

    public override void Reset()
    {
      // Emptying the list keeps doses from a previous run out of the sum in CalcNorm.
      doses.Clear();
    }

    public override void PreSim()
    {
      // Takes a snapshot of the parameter values at simulation start. Nc is 2 when k13 > 0,
      // otherwise 1 when k12 > 0, otherwise 0; for example, k12 = 0.2 with k13 = 0 gives 1.
      polyExp = new PolyExp
      {
        V1 = V1.Value, k10 = k10.Value, k12 = k12.Value, k21 = k21.Value, k13 = k13.Value, k31 = k31.Value,
        ka = ka.Value, F = F.Value, t0 = t0.Value, Roa = (ERoa)(int)Roa.Value, LRoa = (ERoa)(int)Roa.Value,
        Nc = k13.Value > 0 ? 2 : k12.Value > 0 ? 1 : 0,
      };
      // Called after every field is set, so the model is prepared from the complete parameter set.
      polyExp.UpdateModel();
    }

    public override void EventOn()
    {
      // Called once per dose event, so with Ndos = 3 the list grows to three entries over the run.
      doses.Add(new[] { Tnul.Value, Dose.Value, Tdur.Value });
    }

    public override void CalcNorm()
    {
      double c = 0;
      // Before PreSim has run, polyExp is null and C stays 0.
      if (polyExp != null)
      {
        foreach (double[] d in doses)
        {
          // Sums one curve per recorded dose, each shifted by its own start time; for two doses
          // whose curves give 1.2 and 0.5 at the current time, C is 1.7. The shared polyExp is
          // overwritten for every dose, so its Dose and Tinf keep the last dose's values.
          polyExp.LDose = polyExp.Dose = d[1];
          polyExp.Tinf = d[2];
          c += polyExp.Conc(Sys.Tsim.Value, d[0], 1, pred: true);
        }
      }
      C1.Value = c;
      C.Value = c;
    }
  }
}
