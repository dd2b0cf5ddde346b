#region Using directives

using System;
using System.Linq;
using Sysatro.Dorvoza.ModLib;

#endregion

/**************************************************************************//**
 * General compartment object classes.
 *****************************************************************************/
namespace Sysatro.Dorvoza.ModObj
{
/**************************************************************************//**
 * Standard compartment object class (defines A, V, C).
 *****************************************************************************/
[	Description("Standard compartment object (defines A, V, C).")
,	Source(typeof(IInput))
,	Target(typeof(IOutput), typeof(IVirtualOutput), typeof(IMonitor))
,	MaxInOut(0, 0)
]
public class TCompartment : BCompartment, IAmount, IAmountVolume, IConcentration
{
	// Public members.

	/// <summary>Peripheral compartment?</summary>
	public bool IsPeripheral { get; set; }

	/// <summary>Operational mode.</summary>
	[Description("Operational mode.")]
	public TOptConstant PKMode = new TOptConstant();
	/// <summary>Amount in compartment.</summary>
	[Description("Amount in compartment.")]
	public TDifVariable A = new TDifVariable(TQuantity.Amount.DefUnit, 0, false);
	/// <summary>Volume of distribution.</summary>
	[Description("Volume of distribution.")]
	public TParameter	V = new TParameter(new TUnit(TQuantity.Volume.DefUnit), 1, false);
	/// <summary>Fraction unbound.</summary>
	[Description("Fraction unbound.")]
	public TParameter fu = new TParameter(TQuantity.Fraction.DefUnit, 1, false);
	/// <summary>Initial concentration.</summary>
	[Description("Initial concentration.")]
	public TParameter C0 = new TParameter(TQuantity.Conc.DefUnit, 0, false);
	/// <summary>Concentration</summary>
	[Description("Concentration.")]
	public TVariable C = new TVariable(TQuantity.Conc.DefUnit, 0, "A", true);
	/// <summary>Unbound concentration.</summary>
	[Description("Unbound concentration.")]
	public TVariable Cu = new TVariable(TQuantity.Conc.DefUnit, 0, "A", true);

	// Protected members.

	/// <summary>Net source compartment.</summary>
	protected TCompartment Source;

/**************************************************************************//**
 * Standard compartment object constructor.
 *****************************************************************************/
public TCompartment()
{
	PKMode.AddOption(0, "Total");
	PKMode.AddOption(1, "Free");
	IsPeripheral = false;
	Source = null;
	C.Observed = true;
	A.DetectPeak = true;
	fu.MaxValue = 1;
	FixedSubstance = false;
}

/**************************************************************************//**
 * Initializes the compartment object.
 *****************************************************************************/
public override void Init()
{
	// Steady-state detection is enabled only for compartments whose name ends in "1", which this
	// code takes to mean the central compartment.
	bool central = Name.EndsWith("1");
	A.DetectSS = central;
}

/**************************************************************************//**
 * Connects the compartment object to the model.
 *****************************************************************************/
public override void Connect()
{
	// A zero volume is replaced by 1 so that the later divisions A / V and C0 * V stay finite.
	// Negative values are kept as they are.
	if (V.Value == 0)
		V.Value = 1;
	// A peripheral compartment takes its initial concentration from its net source, so both
	// compartments start at the same concentration. Final then marks C0 read-only for it.
	if (IsPeripheral)
	{
		Source = Utils.SourceComp(this);
		if (Source != null)
			C0.Value = Source.GetC0();
	}
}

/**************************************************************************//**
 * Finalizes the compartment object.
 *****************************************************************************/
public override void Final()
{
	C0.ReadOnly = IsPeripheral;
	// Cu gets its own copy of C's unit, fixed so it cannot be changed, so the two concentrations
	// are always shown in the same unit.
	Cu.Unit = new TUnit(C.Unit);
	Cu.Unit.IsFixed = true;
}

/**************************************************************************//**
 * Starts the compartment object.
 *****************************************************************************/
public override void PreSim()
{
	// A fitted initial concentration of zero is raised to 1, so the fit does not start from a zero
	// value. Negative C0 values fall through and leave A unchanged.
	if (C0.Fitted && C0.Value == 0) // Avoid propagation problems:
		C0.Value = 1;
	// The amount is set from C0 and V only when C0 is positive. CalcNorm then brings C and Cu in
	// line with the new amount before the first step.
	if (C0.Value > 0)
	{	A.Value = C0.Value * V.Value;
		CalcNorm();
	}
}

/**************************************************************************//**
 * Calculates the normalization of variables in the compartment object.
 *****************************************************************************/
public override void CalcNorm()
{
	// Mode 0 treats A as total drug, so the unbound concentration is derived from C. Mode 1 treats
	// A as unbound drug, so C is derived from Cu.
	if (PKMode.Value == 0)
	{	C.Value = A.Value / V.Value; // Total amount of drug.
		Cu.Value = fu.Value * C.Value;
	}
	else // Unbound amount of drug.
	{	Cu.Value = A.Value / V.Value;
		// With fu of zero, C keeps its previous value instead of dividing by zero.
		if (fu.Value > 0)
			C.Value = Cu.Value / fu.Value;
	}
}

/**************************************************************************//**
 * Gets the initial concentration of the compartment.
 *****************************************************************************/
public virtual double GetC0()
{
	// A positive C0 has priority. Otherwise, when a TProduction feeds this compartment in mode 1,
	// its Cb is used. Only the first such link counts, and the result falls back to 0.
	if (C0.Value > 0)
		return C0.Value;

	// Infusion to peripheral compartment?

	TProduction production = Model.Links
		.Where(lnk => lnk.target == this && lnk.source is TProduction)
		.Select(lnk => lnk.source).FirstOrDefault() as TProduction;
	if (production != null && production.Mode.Value == 1)
		return production.Cb.Value;

	return 0;
}
} // TCompartment

/**************************************************************************//**
 * Extracorporeal Membrane Oxygenation (ECMO) class.
 *****************************************************************************/
[	Description("Extracorporeal Membrane Oxygenation (ECMO) class.")
,	Direction(EDirection.Clearance)
]
public class TECMO : TPeripheral
{
	/// <summary>Accumulated flow.</summary>
	[Description("Accumulated flow.")]
	public TVariable AFlow = new TVariable(TQuantity.Flow.DefUnit, 0, true);
	/// <summary>On event state toggle.</summary>
	[Description("On event state toggle.")]
	public TVariable OnOff = new TVariable(TQuantity.None.DefUnit, 0.05, true);
	/// <summary>On event state toggle value 1.</summary>
	[Description("On event state toggle value 1.")]
	public TConstant OnOff1 = new TConstant(TQuantity.None.DefUnit, 0.05);
	/// <summary>On event state toggle value 2.</summary>
	[Description("On event state toggle value 2.")]
	public TConstant OnOff2 = new TConstant(TQuantity.None.DefUnit, 0.95);

	/// <summary>ECMO flow.</summary>
	[Description("ECMO flow.")]
	public TEvtConstant Flow = new TEvtConstant(TQuantity.Flow.DefUnit, 1, EvtConstantType.EvtValue);
	/// <summary>ECMO start time.</summary>
	[Description("ECMO start time.")]
	public TEvtConstant Tnul = new TEvtConstant(TQuantity.Time.DefUnit, 0, EvtConstantType.EvtTnul);
	/// <summary>ECMO duration.</summary>
	[Description("ECMO duration.")]
	public TEvtConstant Tdur = new TEvtConstant(TQuantity.Time.DefUnit, 1, EvtConstantType.EvtTdur);
	/// <summary>ECMO interval.</summary>
	[Description("ECMO interval.")]
	public TEvtConstant Tint = new TEvtConstant(TQuantity.Time.DefUnit, 24, EvtConstantType.EvtTint);
	/// <summary>Number of ECMOs.</summary>
	[Description("Number of ECMOs.")]
	public TEvtConstant Nevt = new TEvtConstant(TQuantity.None.DefUnit, 1, EvtConstantType.EvtNevt);
	/// <summary>Default duration.</summary>
	[Description("Default duration.")]
	public TConstant Tdef = new TConstant(TQuantity.Time.DefUnit, 24);

	private EvtVis evtVis;

/**************************************************************************//**
 * ECMO class constructor.
 *****************************************************************************/
public TECMO()
{
	AFlow.Hidden = AFlow.ReadOnly = true;
	C.Observed = false;
	evtVis = new EvtVis(OnOff, OnOff1, OnOff2);
}

/**************************************************************************//**
 * Sets ECMO event.
 *****************************************************************************/
public override void SetEvent(TEvent evt, bool stdUnit = true)
{
	// The visual toggle runs before any event values are stored, and Reset puts it back to its
	// start state.
	evtVis.ToggleState(evt);
	// A Tdur of zero means the event has no end time. The default duration is written back into
	// the event itself, so callers see the substituted value.
	if (evt.Tdur == 0) // No end time, use specified duration instead.
		evt.Tdur = Tdef.Value;

	Flow.SetValue(evt.Eval, stdUnit);
	Tnul.SetValue(evt.Tnul, stdUnit);
	Tdur.SetValue(evt.Tdur, stdUnit);
	Tint.SetValue(evt.Tint, stdUnit);
	Nevt.SetValue(evt.Nevt, stdUnit);
}

/**************************************************************************//**
 * Gets ECMO event.
 *****************************************************************************/
public override void GetEvent(TEvent evt, bool stdUnit = true)
{
	evt.Eval = Flow.GetValue(stdUnit);
	evt.Tnul = Tnul.GetValue(stdUnit);
	evt.Tdur = Tdur.GetValue(stdUnit);
	evt.Tint = Tint.GetValue(stdUnit);
	evt.Nevt = (int)Nevt.GetValue(stdUnit);
}

/**************************************************************************//**
 * ECMO event on.
 *****************************************************************************/
public override void EventOn()
{
	// EventOn adds the flow and EventOff subtracts it. When events overlap, their flows add up,
	// and AFlow returns to zero only after every active event has ended.
	AFlow.Value += Flow.Value;
}

/**************************************************************************//**
 * ECMO event off.
 *****************************************************************************/
public override void EventOff()
{
	AFlow.Value -= Flow.Value;
}

/**************************************************************************//**
 * Resets the compartment ECMO.
 *****************************************************************************/
public override void Reset()
{
	evtVis.Reset();
}

/**************************************************************************//**
 * Calculates the normalization of variables in the compartment ECMO.
 *****************************************************************************/
public override void CalcNorm()
{
	base.CalcNorm();

	// With no accumulated flow the circuit holds no drug, so amount, concentration and rate are
	// cleared every time after the base normalization.
	if (AFlow.Value == 0) // No ECMO.
	{	A.Value = 0;
		C.Value = 0;
		R.Value = 0;
	}
}
} // TECMO

/**************************************************************************//**
 * Extracorporeal Membrane Oxygenation (ECMO) covariate class.
 *****************************************************************************/
[	Description("Extracorporeal Membrane Oxygenation (ECMO) covariate class.")
]
public class TECMOCO : TECMO
{
	/// <summary>Clearance covariate factor.</summary>
	[Description("Clearance covariate factor.")]
	public TVariable FCL = new TVariable(TQuantity.None.DefUnit, 1, true);
	/// <summary>Volume covariate factor.</summary>
	[Description("Volume covariate factor.")]
	public TVariable FVOL = new TVariable(TQuantity.None.DefUnit, 1, true);
	/// <summary>Clearance factor.</summary>
	[Description("Clearance factor.")]
	public TParameter PCL = new TParameter(TQuantity.None.DefUnit, 1, false);
	/// <summary>Volume factor.</summary>
	[Description("Volume factor.")]
	public TParameter PVOL = new TParameter(TQuantity.None.DefUnit, 1, false);
	/// <summary>Clearance covariate chaining factor.</summary>
	[Description("Clearance covariate chaining factor.")]
	public TParameter PCLex = new TParameter(TQuantity.None.DefUnit, 1, false);
	/// <summary>Volume covariate chaining factor.</summary>
	[Description("Volume covariate chaining factor.")]
	public TParameter PVOLex = new TParameter(TQuantity.None.DefUnit, 1, false);

/**************************************************************************//**
 * ECMO covariate class constructor.
 *****************************************************************************/
public TECMOCO()
{
	// Both factors are marked as covariates so they can be used to scale other objects.
	FCL.Covar = true;
	FVOL.Covar = true;
}

/**************************************************************************//**
 * Calculates the normalization of variables in the ECMO covariate object.
 *****************************************************************************/
public override void CalcNorm()
{
	base.CalcNorm();

	// With the circuit off, both factors are neutral at 1. With it on, each is the product of its
	// own factor and its chaining factor, for example PCL 0.8 and PCLex 1.25 give FCL 1.0.
	if (AFlow.Value == 0) // No ECMO.
	{	FCL.Value = 1;
		FVOL.Value = 1;
	}
	else
	{	FCL.Value = PCL.Value * PCLex.Value;
		FVOL.Value = PVOL.Value * PVOLex.Value;
	}
}
} // TECMOCO

/**************************************************************************//**
 * Liver class.
 *****************************************************************************/
[	Description("Well-stirred liver model (central and first-pass metabolism).")
,	Source(typeof(IAmountVolume), typeof(IInput), typeof(BPatient))
,	Target(typeof(THepatic), typeof(IVirtualOutput), typeof(IMonitor))
,	Direction(EDirection.Clearance)
,	MaxInOut(0, 0)
]
public class TLiver : BCompartment, IAmount, IAmountVolume, IOutput, IRate
{
	// Public members.

	/// <summary>Operational mode.</summary>
	[Description("Operational mode.")]
	public TOptConstant	Mode = new TOptConstant();
	/// <summary>Amount in connected source compartment.</summary>
	[Description("Amount in connected source compartment.")]
	public TDifVariable	Ax  = new TDifVariable("A", ExtLocation.First, true, true);
	/// <summary>Volume of connected source compartment.</summary>
	[Description("Volume of connected source compartment.")]
	public TParameter	Vx  = new TParameter("V", ExtLocation.First, true, true);
	/// <summary>Fraction unbound.</summary>
	[Description("Fraction unbound.")]
	public TParameter	fux = new TParameter("fu", ExtLocation.First, true, true);
	/// <summary>Race.</summary>
	[Description("Race.")]
	public TOptConstant	Racex = new TOptConstant("Race", ExtLocation.First, true);
	/// <summary>Age.</summary>
	[Description("Age.")]
	public TTabVariable	Agex = new TTabVariable("Age", ExtLocation.First, true);
	/// <summary>Body surface area.</summary>
	[Description("Body surface area.")]
	public TTabVariable	Bsax = new TTabVariable("Bsa", ExtLocation.First, true);
	/// <summary>Hematocrit.</summary>
	[Description("Hematocrit.")]
	public TIntVariable	Hty = new TIntVariable("Ht", ExtLocation.Self, true);
	/// <summary>Amount in compartment.</summary>
	[Description("Amount in compartment.")]
	public TDifVariable	A = new TDifVariable(TQuantity.Amount.DefUnit, 0, false);
	/// <summary>Liver volume.</summary>
	[Description("Liver volume.")]
	public TParameter	V = new TParameter(new TUnit(TQuantity.Volume.DefUnit), 1, false);

	/// <summary>Concentration.</summary>
	[Description("Concentration.")]
	public TVariable C = new TVariable(TQuantity.Conc.DefUnit, 0, "A", true);
	/// <summary>Transport rate.</summary>
	[Description("Transport rate.")]
	public TVariable R = new TVariable(TQuantity.Rate.DefUnit, 0, true);

	/// <summary> Forward fractional rate constant.</summary>
	[Description(" Forward fractional rate constant.")]
	public TParameter kxy = new TParameter(TQuantity.FRate.DefUnit, 0.1, true);
	/// <summary>Backward fractional rate constant.</summary>
	[Description("Backward fractional rate constant.")]
	public TParameter kyx = new TParameter(TQuantity.FRate.DefUnit, 0.1, true);
	/// <summary>Hepatic blood flow.</summary>
	[Description("Hepatic blood flow.")]
	public TParameter Qh = new TParameter(new TUnit(TQuantity.Flow.DefUnit), 90, false);
	/// <summary>Hepatic plasma flow.</summary>
	[Description("Hepatic plasma flow.")]
	public TParameter Qhp = new TParameter(new TUnit(TQuantity.Flow.DefUnit), 60, true);
	/// <summary>Hepatic extraction ratio.</summary>
	[Description("Hepatic extraction ratio.")]
	public TParameter Eh = new TParameter(TQuantity.None.DefUnit, 0, false);

/**************************************************************************//**
 * Liver class constructor.
 *****************************************************************************/
public TLiver()
{
	Mode.AddOption(0, "Fixed Volume");
	Mode.AddOption(1, "Calc. Volume (Small-2017)");
}

/**************************************************************************//**
 * Connects the liver compartment object to the model.
 *****************************************************************************/
public override void Connect()
{
	// The substance is taken from the object that provides fu, the first connected source
	// compartment, so the liver uses the same substance as the compartment it exchanges with.
	CopySubstance(fux.Object, this);
}

/**************************************************************************//**
 * Finalizes the liver class.
 *****************************************************************************/
public override void Final()
{
	// V is editable only in Fixed Volume mode, because in calculated mode CalcNorm overwrites it.
	// CalcNorm runs here so that V, C, Qhp and both rate constants hold derived values before
	// simulation starts.
	V.ReadOnly = Mode.Value != 0;
	CalcNorm();
}

/**************************************************************************//**
 * Calculates the normalization of variables in the liver class.
 *****************************************************************************/
public override void CalcNorm()
{
	if (Mode.Value == 1) // Calculated volume.
	{	double P = Racex.Value == 2 ? Math.Exp(-0.255) : 1; // Race adjusted.
		double T = 1.108 * Math.Pow(Agex.Value, -0.022);
		V.Value = 0.822 * P * Math.Pow(Bsax.Value, T);
	}

	// Concentration.
	// NB: C = A / V always means compartments fully mixed.
	// Liver concentration is assumed to be equal to outflow concentration.

	C.Value = A.Value / V.Value;

	// Flow adjusted for hematocrit (Qh * (1 - Hty)).

	Qhp.Value = (1 - Hty.Value) * Qh.Value;

	// Distributional clearance approx.: kyx = Qhp * (1 - E) / V.

	if (V.Value > 0)
		 kyx.Value = Qhp.Value * (1 - Eh.Value) / V.Value;
	else kyx.Value = 0;

	// Eliminational clearance / volume ratio: kxy = Qhp / Vx.

	if (Vx.Value > 0)
		 kxy.Value = Qhp.Value / Vx.Value;
	else kxy.Value = 0;

	// Transport rate for source compartment and target compartment.

	R.Value = kxy.Value * Ax.Value - kyx.Value * A.Value;
}

/**************************************************************************//**
 * Calculates the differential of variables in the liver class.
 *****************************************************************************/
public override void CalcDiff()
{	Ax.Delta += -R.Value; // Transport rate out from connected compartment.
	// This must mirror the line above with the opposite sign, so that drug leaving the source
	// equals drug entering the liver and the total amount is conserved.
	A.Delta  +=  R.Value; // Transport rate into liver compartment.
}

/**************************************************************************//**
 * Calculates the rate of drug being removed from the liver compartment by the
 * target object.
 *****************************************************************************/
public virtual double Rate(TObject obj) { return R.Value; }
} // TLiver
} // Sysatro.Dorvoza.ModObj
