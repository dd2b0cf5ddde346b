/*
 * Models outputs that take drug out of a source compartment: each subclass's CalcNorm sets the
 * rate R, mostly from the source amount Axx and volume Vx, and TOutput.CalcDiff subtracts the last
 * R from the source amount Ax and adds it to the removed amount Ae. The transport and metabolism
 * subclasses also add R, scaled by the MWR that Connect gets from MolRatio, to a target amount Ay.
 * TSink uses Mode to choose whether kxy or CL is given and derives the other one. The peritoneal
 * dialysis class counts open events to switch its clearance on and off, and TVirtualLinked only
 * mirrors the source concentration.
 */
using System;
using Sysatro.Dorvoza.ModLib;

namespace Sysatro.Dorvoza.ModObj
{
  /// <summary>
  /// Output base class: removes drug from the source compartment at rate R (set by CalcNorm of
  /// the subclass) and collects it in Ae.
  /// </summary>
  [
    Description("Output base class. You cannot create TOutput objects."),
    Source(typeof(IAmountVolume)),
    Target(typeof(IMonitor)),
    Direction(EDirection.Output),
    NoInstance(),
  ]
  public class TOutput : BOutput, IOutput, IRate {
    [Description("Amount in source compartment.")]
    public TDifVariable Ax = new TDifVariable("A", ExtLocation.Source);

    [Description("Amount in source compartment available for output.")]
    public TVariable Axx = new TVariable("A", ExtLocation.Source);

    [Description("Volume of source compartment.")]
    public TParameter Vx = new TParameter("V", ExtLocation.Source);

    [Description("Amount removed.")]
    public TDifVariable Ae = new TDifVariable(TQuantity.Amount.DefUnit, 0, false);

    [Description("Output rate.")]
    public TVariable R = new TVariable(TQuantity.Rate.DefUnit, 0, true);

    public override void Connect() {
      CopySubstance(Ax.Object, this);
    }

    /// <summary>
    /// Whatever leaves Ax enters Ae at the same rate, so this output leaves the sum Ax + Ae
    /// unchanged. Subclasses that override this call the base first and then feed their target.
    /// </summary>
    public override void CalcDiff() {
      Ax.Delta -= R.Value;
      Ae.Delta += R.Value;
    }

    public virtual double Rate(TObject obj) { return R.Value; }
  }

  /// <summary>
  /// First-order elimination from a liver compartment (metabolism).
  /// </summary>
  [Description("Hepatic elimination output class (1st-order).")]
  public class THepatic : TElimination {
  }

  /// <summary>
  /// First-order output to nowhere, given as rate constant kxy or clearance CL.
  /// </summary>
  [Description("Sink output class (1st-order).")]
  public class TSink : TOutput {
    [Description("Operational mode.")]
    public TOptConstant Mode = new TOptConstant();

    [Description("Fractional transport rate constant.")]
    public TParameter kxy = new TParameter(TQuantity.FRate.DefUnit, 0.1, false);

    [Description("Clearance.")]
    public TParameter CL = new TParameter(new TUnit(TQuantity.Flow.DefUnit), 0.1, true);

    public TSink() {
      Mode.AddOption(0, "Rate");
      Mode.AddOption(1, "Clearance");
    }

    /// <summary>
    /// Mode 0 leaves kxy editable and makes CL derived, and mode 1 does the reverse. CalcNorm reads
    /// these ReadOnly flags to pick its direction, so a changed Mode takes effect only after Final
    /// has run.
    /// </summary>
    public override void Final() {
      kxy.ReadOnly = Mode.Value != 0;
      CL.ReadOnly = Mode.Value != 1;
      ConvertParameters(kxy, CL);
    }

    /// <summary>
    /// Example in mode 0: kxy = 0.1 1/h and V = 10 L give CL = 1 L/h, and with 50 mg available R =
    /// 5 mg/h. In mode 1 a zero volume gives kxy = 0 and so R = 0, with no division by zero.
    /// </summary>
    public override void CalcNorm() {
      if (!kxy.ReadOnly) CL.Value = kxy.Value * Vx.Value;
      else kxy.Value = Vx.Value != 0 ? CL.Value / Vx.Value : 0;
      R.Value = kxy.Value * Axx.Value;
    }
  }

  /// <summary>
  /// First-order transport from the source compartment into the target compartment.
  /// </summary>
  [Description("Transport output class (1st-order)."), Target(typeof(IAmount), typeof(IMonitor))]
  public class TTransport : TSink {
    [Description("Amount in target compartment.")]
    public TDifVariable Ay = new TDifVariable("A", ExtLocation.Target);

    /// <summary>
    /// MWR is set here from the target object, so Connect has to run before CalcDiff adds R·MWR to
    /// Ay.
    /// </summary>
    public override void Connect() {
      base.Connect();
      MWR = MolRatio(Ay.Object, this);
    }

    public override void CalcDiff() {
      base.CalcDiff();
      Ay.Delta += R.Value * MWR;
    }
  }

  /// <summary>
  /// Michaelis-Menten elimination: R = Vmax·C/(Km + C) with C the source concentration.
  /// </summary>
  [Description("Saturable elimination output class (Michaelis-Menten).")]
  public class TTransformation : TOutput {
    [Description("Maximum elimination rate.")]
    public TParameter Vmax = new TParameter(TQuantity.Rate.DefUnit, 1, false);

    [Description("Concentration of half-maximal rate.")]
    public TParameter Km = new TParameter(TQuantity.Conc.DefUnit, 1, false);

    /// <summary>
    /// Example: Vmax = 1 mg/h, Km = 1 mg/L and c = 1 mg/L give R = 0.5 mg/h. A zero volume or a
    /// non-positive c gives R = 0.
    /// </summary>
    public override void CalcNorm() {
      double c = Vx.Value != 0 ? Axx.Value / Vx.Value : 0;
      R.Value = c > 0 ? Vmax.Value * c / (Km.Value + c) : 0;
    }
  }

  /// <summary>
  /// First-order elimination of which the fraction fm forms a metabolite in the target
  /// compartment.
  /// </summary>
  [Description("Metabolism output class (1st-order)."), Target(typeof(IAmount), typeof(IMonitor))]
  public class TMetabolism : TOutput, IInput {
    [Description("Fractional elimination rate constant.")]
    public TParameter k = new TParameter(TQuantity.FRate.DefUnit, 0.1, false);

    [Description("Fraction metabolized.")]
    public TParameter fm = new TParameter(TQuantity.Fraction.DefUnit, 1, false);

    [Description("Amount in metabolite compartment.")]
    public TDifVariable Ay = new TDifVariable("A", ExtLocation.Target);

    public TMetabolism() {
      fm.MaxValue = 1;
    }

    public override void Connect() {
      base.Connect();
      MWR = MolRatio(Ay.Object, this);
    }

    public override void CalcNorm() {
      R.Value = k.Value * Axx.Value;
    }

    /// <summary>
    /// base.CalcDiff moves all of R from Ax to Ae, but only the share fm of it, scaled by MWR,
    /// reaches the metabolite. For example, fm = 0.4 and R = 5 mg/h add 2 mg/h·MWR to Ay.
    /// </summary>
    public override void CalcDiff() {
      base.CalcDiff();
      Ay.Delta += fm.Value * R.Value * MWR;
    }
  }

  /// <summary>
  /// Intermittent peritoneal dialysis: clearance CL while a dialysis event is on.
  /// </summary>
  [Description("Peritoneal dialysis elimination output class.")]
  public class TIPeriDialysis : TDialysis {
    [Description("Dialysis clearance.")]
    public TParameter CL = new TParameter(new TUnit(TQuantity.Flow.DefUnit), 1, false);

    [Description("Fractional elimination rate constant.")]
    public TVariable k = new TVariable(TQuantity.FRate.DefUnit, 0, true);

    /// <summary>
    /// This is a count of open dialysis events, not a flag, so overlapping events keep the
    /// clearance active until the last one ends. Reset sets it back to zero.
    /// </summary>
    private int on;

    public override void Reset() {
      base.Reset();
      on = 0;
    }

    public override void EventOn() { on++; }
    public override void EventOff() { on--; }

    public override void CalcNorm() {
      k.Value = on > 0 && Vx.Value != 0 ? CL.Value / Vx.Value : 0;
      R.Value = k.Value * Axx.Value;
    }
  }

  /// <summary>
  /// Output that removes nothing: it shows the concentration of its source compartment.
  /// </summary>
  [
    Description("Virtual output showing the concentration of its source compartment."),
    Source(typeof(IAmountVolume)),
    Target(typeof(IMonitor)),
  ]
  public class TVirtualLinked : BOutput, IVirtualOutput, IMonitor {
    [Description("Concentration in source compartment.")]
    public TVariable Cx = new TVariable("C", ExtLocation.Source);

    [Description("Concentration.")]
    public TVariable C = new TVariable(TQuantity.Conc.DefUnit, 0, true);

    public override void Connect() {
      CopySubstance(Cx.Object, this);
      C.Unit = new TUnit(Cx.Unit);
    }

    /// <summary>
    /// Copies the source concentration each time CalcNorm runs, in the unit that Connect built from
    /// Cx's unit.
    /// </summary>
    public override void CalcNorm() {
      C.Value = Cx.Value;
    }
  }
}
