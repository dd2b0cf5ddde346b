/*
 * Defines objects that move drug between compartments, and a patient that supplies covariates.
 * TPeripheral and TDistribution compute a net first-order exchange rate R in CalcNorm, then in
 * CalcDiff subtract it from the source amount and add it to the target amount, so drug is neither
 * created nor lost. XPeripheral derives the rate constants from a clearance Q, or derives Q from
 * the rate constants, depending on its mode. TBaselineComp and TProduction add a baseline
 * concentration or a constant input. TPatient updates age and body surface area from the simulated
 * time and the covariates.
 */
using System;
using System.Linq;
using Sysatro.Dorvoza.ModLib;
using Sysatro.Dorvoza.PatLib;

namespace Sysatro.Dorvoza.ModObj
{
  /// <summary>
  /// Peripheral compartment exchanging drug with the compartment linked to it: the net transport
  /// R = kxy·Ax - kyx·A moves from the source into this compartment.
  /// </summary>
  [
    Description("Peripheral compartment object (defines A, V, C, exchange rates kxy, kyx)."),
    Source(typeof(IAmountVolume), typeof(IInput)),
    Target(typeof(IOutput), typeof(IVirtualOutput), typeof(IMonitor)),
    Direction(EDirection.In),
    MaxInOut(0, 0),
  ]
  public class TPeripheral : TCompartment, IOutput, IRate {
    /// <summary>
    /// Refers to the amount "A" of the source object, so this compartment changes the source's
    /// derivative directly.
    /// </summary>
    [Description("Amount in source compartment.")]
    public TDifVariable Ax = new TDifVariable("A", ExtLocation.Source);

    [Description("Forward fractional rate constant.")]
    public TParameter kxy = new TParameter(TQuantity.FRate.DefUnit, 0.1, false);

    [Description("Backward fractional rate constant.")]
    public TParameter kyx = new TParameter(TQuantity.FRate.DefUnit, 0.1, false);

    [Description("Transport rate.")]
    public TVariable R = new TVariable(TQuantity.Rate.DefUnit, 0, true);

    public TPeripheral() {
      IsPeripheral = true;
    }

    public override void CalcNorm() {
      base.CalcNorm();
      // For example, kxy = 0.1, Ax = 100, kyx = 0.1 and A = 20 give R = 10 - 2 = 8 into this
      // compartment; a negative R means a net flow back to the source.
      R.Value = kxy.Value * Ax.Value - kyx.Value * A.Value;
    }

    public override void CalcDiff() {
      // Whatever leaves the source enters here, so total drug is conserved. R must already have
      // been set by CalcNorm in the same step.
      Ax.Delta -= R.Value;
      A.Delta += R.Value;
    }

    /// <summary>
    /// Returns the same R whichever object asks.
    /// </summary>
    public virtual double Rate(TObject obj) { return R.Value; }
  }

  /// <summary>
  /// Peripheral compartment given by its intercompartmental clearance Q instead of the rate
  /// constants: kxy = Q/Vx and kyx = Q/V.
  /// </summary>
  [Description("Peripheral compartment object (intercompartmental clearance).")]
  public class XPeripheral : TPeripheral {
    [Description("Operational mode.")]
    public TOptConstant Mode = new TOptConstant();

    [Description("Intercompartmental clearance.")]
    public TParameter Q = new TParameter(new TUnit(TQuantity.Flow.DefUnit), 1, true);

    [Description("Volume of source compartment.")]
    public TParameter Vx = new TParameter("V", ExtLocation.Source);

    public XPeripheral() {
      Mode.AddOption(0, "Rate");
      Mode.AddOption(1, "Clearance");
    }

    public override void Final() {
      base.Final();
      // Mode 0 (Rate) lets kxy and kyx be edited and makes Q read-only; mode 1 (Clearance) does
      // the reverse.
      kxy.ReadOnly = kyx.ReadOnly = Mode.Value != 0;
      Q.ReadOnly = Mode.Value != 1;
      ConvertParameters(kxy, kyx, Q);
    }

    public override void CalcNorm() {
      // In clearance mode, Q = 2, Vx = 10 and V = 20 give kxy = 0.2 and kyx = 0.1. A zero volume
      // gives a rate constant of 0 rather than a division by zero.
      if (!Q.ReadOnly) {
        kxy.Value = Vx.Value != 0 ? Q.Value / Vx.Value : 0;
        kyx.Value = V.Value != 0 ? Q.Value / V.Value : 0;
      }
      else Q.Value = kxy.Value * Vx.Value;
      // Runs after the rate constants are updated, so R uses this step's kxy and kyx.
      base.CalcNorm();
    }
  }

  /// <summary>
  /// Distribution between the source compartment and the target compartment:
  /// R = kxy·Ax - kyx·Ay moves from source to target.
  /// </summary>
  [
    Description("Distribution class linking a source to a peripheral compartment."),
    Source(typeof(IAmountVolume)),
    Target(typeof(IAmount)),
    Direction(EDirection.In),
  ]
  public class TDistribution : BOutput, IOutput, IRate {
    [Description("Amount in source compartment.")]
    public TDifVariable Ax = new TDifVariable("A", ExtLocation.Source);

    [Description("Amount in peripheral compartment.")]
    public TDifVariable Ay = new TDifVariable("A", ExtLocation.Target);

    [Description("Volume of peripheral compartment.")]
    public TParameter Vy = new TParameter(new TUnit(TQuantity.Volume.DefUnit), 1, false);

    [Description("Forward fractional rate constant.")]
    public TParameter kxy = new TParameter(TQuantity.FRate.DefUnit, 0.1, false);

    [Description("Backward fractional rate constant.")]
    public TParameter kyx = new TParameter(TQuantity.FRate.DefUnit, 0.1, false);

    [Description("Transport rate.")]
    public TVariable R = new TVariable(TQuantity.Rate.DefUnit, 0, true);

    public override void CalcNorm() {
      // Both amounts are read from the linked objects, not from this one; for example, kxy = 0.2,
      // Ax = 50, kyx = 0.1 and Ay = 30 give R = 7 from source to target.
      R.Value = kxy.Value * Ax.Value - kyx.Value * Ay.Value;
    }

    public override void CalcDiff() {
      // As in TPeripheral, the same R is taken from one side and added to the other.
      Ax.Delta -= R.Value;
      Ay.Delta += R.Value;
    }

    public virtual double Rate(TObject obj) { return R.Value; }
  }

  /// <summary>
  /// Compartment whose concentration lies the baseline Cb above the one of its amount.
  /// </summary>
  [Description("Compartment object with a baseline concentration (defines A, V, C, Cb).")]
  public class TBaselineComp : TCompartment {
    [Description("Baseline concentration.")]
    public TParameter Cb = new TParameter(TQuantity.Conc.DefUnit, 0, false);

    public override void CalcNorm() {
      base.CalcNorm();
      // Runs after the base class has computed C and Cu from the amount. For example, C = 2, Cb =
      // 1, fu = 0.5 and Cu = 1 give C = 3 and Cu = 1.5, because only the unbound fraction of the
      // baseline adds to Cu.
      C.Value += Cb.Value;
      Cu.Value += fu.Value * Cb.Value;
    }
  }

  /// <summary>
  /// Endogenous production into the target compartment at rate R0; in baseline mode the target
  /// starts at the baseline concentration Cb.
  /// </summary>
  [
    Description("Production input class (0-order)."),
    Target(typeof(IAmount)),
  ]
  public class TProduction : BInput, IInput, IRate {
    [Description("Operational mode.")]
    public TOptConstant Mode = new TOptConstant();

    [Description("Amount in target compartment.")]
    public TDifVariable Ay = new TDifVariable("A", ExtLocation.Target);

    [Description("Production rate.")]
    public TParameter R0 = new TParameter(TQuantity.Rate.DefUnit, 0, false);

    [Description("Baseline concentration.")]
    public TParameter Cb = new TParameter(TQuantity.Conc.DefUnit, 0, false);

    [Description("Input rate.")]
    public TVariable R = new TVariable(TQuantity.Rate.DefUnit, 0, true);

    public TProduction() {
      Mode.AddOption(0, "Rate");
      Mode.AddOption(1, "Baseline");
      FixedSubstance = false;
    }

    public override void Connect() {
      // MWR converts this input's rate into the substance of the target compartment.
      MWR = MolRatio(Ay.Object, this);
    }

    public override void CalcNorm() {
      R.Value = R0.Value;
    }

    public override void CalcDiff() {
      // For example, R = 5 with MWR = 2 adds 10 to the target amount's derivative.
      Ay.Delta += R.Value * MWR;
    }

    public virtual double Rate(TObject obj) { return R.Value; }
  }

  /// <summary>
  /// Patient: the covariates body weight, height, age, sex and race; age grows with the
  /// simulated time and the body surface area follows weight and height.
  /// </summary>
  [
    Description("Patient class."),
    Target(typeof(ICovariate), typeof(IMonitor), typeof(TLiver)),
    MaxInOut(0, 0),
  ]
  public class TPatient : BPatient, ICovariate {
    [Description("Body weight.")]
    public TTabVariable Bw = new TTabVariable(TQuantity.Weight.DefUnit, 70, false);

    [Description("Body height (m).")]
    public TConstant Bh = new TConstant(TQuantity.None.DefUnit, 1.75, false);

    [Description("Body surface area (m²).")]
    public TTabVariable Bsa = new TTabVariable(TQuantity.None.DefUnit, 1.85, true);

    [Description("Age.")]
    public TTabVariable Age = new TTabVariable(TQuantity.Age.DefUnit, 40, false);

    [Description("Sex.")]
    public TOptConstant Sex = new TOptConstant();

    [Description("Race.")]
    public TOptConstant Race = new TOptConstant();

    [Description("Hematocrit.")]
    public TIntVariable Ht = new TIntVariable(TQuantity.Fraction.DefUnit, 0.45, false);

    [Description("Drug fat distribution ratio.")]
    public TParameter Fd = new TParameter(TQuantity.None.DefUnit, 0, false);

    [Description("Scaling factor.")]
    public TVariable Factor = new TVariable(TQuantity.None.DefUnit, 1, false);

    public TPatient() {
      Sex.AddOption(0, "Male");
      Sex.AddOption(1, "Female");
      Race.AddOption(0, "Caucasian");
      Race.AddOption(1, "Asian");
      Race.AddOption(2, "Black");
      // Marks weight, age and the scaling factor as covariates.
      Bw.Covar = Age.Covar = Factor.Covar = true;
      NoPop = true;
    }

    public override void CalcNorm() {
      // Age grows by Tsim / 8760 from its initial value; since 8760 = 365 × 24, with Tsim in hours
      // Tsim = 4380 adds half a year.
      Age.Value = Age.Vini + Sys.Tsim.Value / 8760.0;
      // Recomputed every step, so Bsa follows any change of Bw.
      Bsa.Value = Patient.CalcBsa(Bw.Value, Bh.Value);
    }
  }

  public static class Utils {
    /// <summary>
    /// The compartment that links to comp, null if none does.
    /// </summary>
    public static TCompartment SourceComp(TCompartment comp) {
      // If several compartments link to comp, only the first in Links order is returned.
      return comp.Model.Links
        .Where(lnk => lnk.target == comp && lnk.source is TCompartment)
        .Select(lnk => lnk.source).FirstOrDefault() as TCompartment;
    }
  }
}
