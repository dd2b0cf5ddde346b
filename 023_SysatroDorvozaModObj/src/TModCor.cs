/*
 * Defines model objects driven by the simulation clock Sys.Tsim, each refreshing its outputs in
 * CalcNorm. TSpecies ages with simulated hours, and the pulse tools turn periodic curves into a
 * covariate factor, CoFactor. TAddition sums two monitored variables, and TBlood derives red-cell
 * and whole-blood concentrations from the attached concentration Cx. TBodyWeight maps body weight,
 * height and sex to a transformed weight. In Final, the tools hide or lock parameters that the
 * selected option does not use, and TBlood and TBodyWeight also compute their outputs there.
 */
namespace Sysatro.Dorvoza.ModObj
{
using System;
using Sysatro.Dorvoza.ModLib;
using Sysatro.Dorvoza.PatLib;

////////////////////////////////////////////////////////////////////////////////
// SPECIES class.
////////////////////////////////////////////////////////////////////////////////
[Description("Species class."), Target(typeof (ICovariate)), MaxInOut(0,0)]
#pragma warning disable
public class TSpecies : BPatient, ICovariate
{
/// <summary>
/// Simulated time counts hours, so dividing by 8760 gives years; for example, Tsim = 17520 makes
/// Age equal Vini + 2.
/// </summary>
public override void CalcNorm() {Age.Value = Age.Vini +Sys.Tsim.Value/8760.0;}

// Data
[Description("Age.")]
public TVariable Age = new TVariable(
	TQuantity.Age.DefUnit , 1, false);
[Description("Weight.")]
public TIntVariable Bw = new TIntVariable(
	TQuantity.Weight.DefUnit , 10, false);
}

////////////////////////////////////////////////////////////////////////////////
// PULSE class.
////////////////////////////////////////////////////////////////////////////////
[Description("Tool class for generating pulses."), Target(typeof (IMonitor))]
#pragma warning disable
public class QPulse:BTool
{
public QPulse()
{
// The base options are registered first, so QPulse2, whose constructor runs after this one, only
// has to add its second set.
Options(Mode, Shape);
Modm.AddOption(0, "Relative");
Modm.AddOption(1, "Absolute");
Modm.AddOption(2, "Truncate");
CoFactor.Covar = true;
}

protected void Options(TOptConstant mode, TOptConstant shape)
{
mode.AddOption(0, "Angle");
mode.AddOption(1, "Surge");
mode.AddOption(2, "Gauss");
mode.AddOption(3, "Block");
// Registers the 25 even exponents 2, 4, …, 50 as Surge shapes; with an even exponent the Surge
// curve is symmetric around the acrophase.
for (int i = 2; i < 51; i += 2)
shape.AddOption(i, "n = " + i);
shape.Value = 2;
}

// Alg
public override void Final()
{
// Angle mode (0) never reads Width, and only Surge (1) reads Shape, so the unused inputs are
// hidden and locked.
Width.Hidden = Width.ReadOnly = Mode.Value == 0;
Shape.Hidden = Shape.ReadOnly = !(Mode.Value == 1);
}

public override void CalcNorm()
{
double cof = CalcPulse(Sys.Tsim.Value, Amp.Value, Period.Value, Phase.Value,
	Width.Value, Shape.Value, Mode.Value);
// Relative mode adds 1, so the factor swings around 1 + cof; Absolute and Truncate use cof alone.
double dis = Modm.Value == 0 ? 1 : 0;

// Example: in Angle mode with Amp 1 at t equal to Phase, cof is 1, so Relative gives 2 × ExFactor
// and Absolute gives 1 × ExFactor.
CoFactor.Value = (dis + cof) * ExFactor.Value;
// Truncate keeps the factor non-negative; for example, a value of −0.4 becomes 0.
if (Modm.Value == 2 && CoFactor.Value < 0)
	CoFactor.Value = 0;
}

public double CalcPulse(double t, double amp, double period, double phase,
	double width, double shape, double mode)
{
	// Time and period are scaled up before the modulo and scaled back down afterwards.
	const int scale = 360 * 1000;
// For periods of a day or shorter, the clock is offset by the time of day, so the phase is read
// against clock hours.
if (period <= 24) t += Tday.Value;
	// x is t wrapped into one period; for example, t = 30 with period 24 and Tday 0 gives x = 6.
	double x = (t * scale) % (period * scale) / scale;

	// The cosine is periodic, so it uses t directly; its maximum, amp, falls where t − phase is a
	// whole number of periods.
	if (mode == 0)
	return amp * Math.Cos(2 * Math.PI/period * (t - phase));

	// Equals amp at x = phase and amp/2 when x − phase equals width; a larger shape gives steeper
	// flanks.
	if (mode == 1)
	return amp / (Math.Pow((x - phase)/ width, shape) + 1);

	// The norm flag fixes the divisor at 1, so the peak height at x = phase is amp rather than a
	// unit-area density.
	if (mode == 2)
	return amp * Gaussian(x, phase, width, true);

// Any mode other than 0, 1 or 2 falls through to the rectangular Block pulse.
return amp * Block(x, phase, width);
}

public static double Gaussian(double x, double mean, double sd,
	bool norm = false)
{
	double y = (x - mean)/sd;
	// Without norm, dividing by sd·√(2π) gives unit area; with norm, the divisor is 1 and the peak
	// is 1.
	double z = norm ? 1 : sd * Math.Sqrt(2 * Math.PI);
	return x > 0 ? 1 / z * Math.Exp(-y * y / 2) : 0; 

}

public static double Block(double x, double mean, double width)
{
	// Returns 1 inside the closed window [mean − width, mean + width]; for example, mean 12 and
	// width 1 cover x from 11 to 13.
	return (x >= mean - width) && (x <= mean + width) ? 1 : 0;
}

// Data
[Description("Amplitude.")]
public TParameter Amp = new TParameter(TQuantity.None.DefUnit, 1, false);
[Description("Period.")]
public TParameter Period = new TParameter(TQuantity.Time.DefUnit, 24, false);
[Description("Acrophase.")]
public TParameter Phase = new TParameter(TQuantity.Time.DefUnit, 12, false);
[Description("Width.")]
public TParameter Width = new TParameter(TQuantity.Time.DefUnit, 1, false);
[Description("Surge shape.")]
public TOptConstant Shape = new TOptConstant();
[Description("Time of day (number of hours since midnight).")]
public TConstant Tday = new TConstant(TQuantity.Time.DefUnit, 0, false);
[Description("Operational mode.")]
public TOptConstant Mode = new TOptConstant();
[Description("Modulation mode.")]
public TOptConstant Modm = new TOptConstant();
[Description("Covariate factor.")]
public TVariable CoFactor = new TVariable(TQuantity.None.DefUnit , 1, true);
[Description("Covariate chaining factor.")]
public TParameter ExFactor = new TParameter(TQuantity.None.DefUnit, 1, false);
}

////////////////////////////////////////////////////////////////////////////////
// PULSE2 class.
////////////////////////////////////////////////////////////////////////////////
[Description("Tool class for generating biphasic pulses."), Target(typeof (IMonitor))]
#pragma warning disable
public class QPulse2:QPulse
{
public QPulse2()
{
Options(Mode2, Shape2);
Mult.AddOption(0, "Add");
Mult.AddOption(1, "Multiply");
// The two pulses start at acrophases 9 and 15 instead of the shared default of 12.
Phase.Value = Phase.PopValue = 9;
Phase2.Value = Phase2.PopValue = 15;
}

public override void Final()
{
base.Final();
Width2.Hidden = Width2.ReadOnly = Mode2.Value == 0;
Shape2.Hidden = Shape2.ReadOnly = !(Mode2.Value == 1);
}

public override void CalcNorm()
{
double cof = CalcPulse(Sys.Tsim.Value, Amp.Value, Period.Value,
	Phase.Value, Width.Value, Shape.Value, Mode.Value);
double cof2 = CalcPulse(Sys.Tsim.Value, Amp2.Value, Period2.Value,
	Phase2.Value, Width2.Value, Shape2.Value, Mode2.Value);
double dis = Modm.Value == 0 ? 1 : 0;

// Example in Relative mode with cof 0.5 and cof2 0.2: Add gives 1 + 0.5 + 0.2 = 1.7, while
// Multiply gives 1.5 × 1.2 = 1.8. Add counts the baseline only once.
if (Mult.Value == 0)
	CoFactor.Value = (dis + cof + cof2) * ExFactor.Value;
else
	CoFactor.Value = (dis + cof) * (dis + cof2) * ExFactor.Value;

if (Modm.Value == 2 && CoFactor.Value < 0)
	CoFactor.Value = 0;
}

// Data
[Description("Amplitude 2.")]
public TParameter Amp2 = new TParameter(TQuantity.None.DefUnit , 1, false);
[Description("Period 2.")]
public TParameter Period2 = new TParameter(TQuantity.Time.DefUnit , 24, false);
[Description("Acrophase 2.")]
public TParameter Phase2 = new TParameter(TQuantity.Time.DefUnit , 12, false);
[Description("Width 2.")]
public TParameter Width2 = new TParameter(TQuantity.Time.DefUnit , 1, false);
[Description("Surge shape 2.")]
public TOptConstant Shape2 = new TOptConstant();
[Description("Operational mode 2.")]
public TOptConstant Mode2 = new TOptConstant();
[Description("Multi mode.")]
public TOptConstant Mult = new TOptConstant();
}

////////////////////////////////////////////////////////////////////////////////
// ADDITION class.
////////////////////////////////////////////////////////////////////////////////
[Description("Tool class for adding 2 monitored variables."), MaxInOut(2,0)]
#pragma warning disable
public class TAddition:TTool
{
public TAddition()
{
M.ExtInt = false;
ProfVar.AddOption(0, "Default (M)");
ProfVar.AddOption(1, "Interactant (M2)");
}

public override void Connect()
{
base.Connect();

// SUM takes a copy of M's unit and fixes it.
if (M != null && M.Unit != null)
{
	SUM.Unit = new TUnit(M.Unit);
	SUM.Unit.IsFixed = true;
}

// The profile dependency follows the chosen input: a TDifVariable is used as it is, and any other
// variable passes on its own DependVar.
if (ProfVar.Value == 0 && M != null)
{
	if (M is TDifVariable)
	SUM.DependVar = M as TDifVariable;
	else
	SUM.DependVar = M.DependVar;
}
else if (ProfVar.Value == 1  && M2 != null)
{
	if (M2 is TDifVariable)
	SUM.DependVar = M2 as TDifVariable;
	else
	SUM.DependVar = M2.DependVar;
}
}

/// <summary>
/// The raw Values are added, while SUM carries the unit copied from M in Connect.
/// </summary>
public override void CalcNorm() {SUM.Value = M.Value + M2.Value;}

[Description("Monitored variable to be added.")]
public TVariable M2 = new TVariable("C", ExtLocation.Ext, false, true);
[Description("The sum of the monitored variables.")]
public TVariable SUM = new TVariable(TQuantity.None.DefUnit , 0, true);
[Description("Profile variable.")]
public TOptConstant ProfVar = new TOptConstant();
}

////////////////////////////////////////////////////////////////////////////////
// BLOOD class.
////////////////////////////////////////////////////////////////////////////////
[Description("Tool class for modeling RBC-binding."), Target(typeof (IMonitor)),
 MaxInOut(2,0), Direction(EDirection.Reverse)]
#pragma warning disable
public class TBlood:BTool, IMonitor
{
public TBlood()
{
Mode.AddOption(0, "Linear");
Mode.AddOption(1, "Non-Linear");
}

public override void Connect() {CopySubstance(Cx.Object, this);}

public override void Final()
{
// Ratio is editable only in Linear mode; in Non-Linear mode it becomes an output written by
// CalcNorm.
Ratio.ReadOnly = !(Mode.Value == 0);
Bmax.ReadOnly = Bmax.Hidden = !(Mode.Value == 1);
Kd.ReadOnly = Kd.Hidden = !(Mode.Value == 1);
Kns.ReadOnly = Kns.Hidden = !(Mode.Value == 1);

// The outputs share Cx's profile dependency.
Cwb.DependVar = Crb.DependVar = Cx.DependVar;
// Computes Crb and Cwb immediately, so they reflect the current settings as soon as Final has run.
CalcNorm();
}

public override void CalcNorm()
{
if (Mode.Value == 0)
	Crb.Value = Ratio.Value*Cx.Value;
else
{
	// Saturable plus non-specific binding; for example, Bmax 1, Kd 1, Kns 1 and Cx 2 give 2/3 + 2
	// ≈ 2.667.
	Crb.Value = Bmax.Value * Cx.Value / (Cx.Value + Kd.Value) + Kns.Value*Cx.Value;
	// The guard avoids dividing by zero; in the example above, Ratio becomes 1.333.
	if (Cx.Value > 0) Ratio.Value = Crb.Value/Cx.Value;
}
// Mixes red-cell and plasma concentrations by hematocrit; with Ht 0.35, the example gives 0.35 ×
// 2.667 + 0.65 × 2 ≈ 2.233.
Cwb.Value = Ht.Value*Crb.Value + (1 - Ht.Value)*Cx.Value;
}

// Data
[Description("Operational mode.")]
public TOptConstant Mode = new TOptConstant();
[Description("Hematocrit.")]
public TIntVariable Ht = new TIntVariable(TQuantity.Fraction.DefUnit, 0.35, false);
[Description("Concentration in attached compartment.")]
public TVariable Cx = new TVariable("C", ExtLocation.Ext, true, true);
[Description("Whole blood concentration.")]
public TVariable Cwb = new TVariable(TQuantity.Conc.DefUnit, 0.0, false);
[Description("Concentration in red blood cells.")]
public TVariable Crb = new TVariable(TQuantity.Conc.DefUnit, 0.0, false);
[Description("Ratio red blood cell (Crb) and plasma concentration (C).")]
public TParameter Ratio = new TParameter(TQuantity.None.DefUnit , 1, false);
[Description("Maximum erythrocyte binding capacity.")]
public TParameter Bmax = new TParameter(TQuantity.Conc.DefUnit , 1, false);
[Description("Erythrocyte equilibrium dissociation constant.")]
public TParameter Kd = new TParameter(TQuantity.Conc.DefUnit , 1, false);
[Description("Non-specfic erythrocyte binding constant.")]
public TParameter Kns = new TParameter(TQuantity.None.DefUnit, 1, false);
}

////////////////////////////////////////////////////////////////////////////////
// BODYWEIGHT class.
////////////////////////////////////////////////////////////////////////////////
[Description("Tool class defining body weight transformations."), Source(typeof(TPatient)),
 Target(typeof (ICovariate), typeof(IMonitor)), MaxInOut(1,0)]
#pragma warning disable
public class TBodyWeight:BTool, ICovariate
{
public TBodyWeight()
{
Form.AddOption(0, "LBM: MwPharm");
Form.AddOption(1, "LBM: Hume");
Form.AddOption(2, "LBM: James");
Form.AddOption(3, "LBM: Boer");
Form.AddOption(4, "LBM: Peters (child)");
Form.AddOption(5, "IBW: Hamwi");
Form.AddOption(6, "IBW: Devine");
Form.AddOption(7, "IBW: Robinson");
Form.AddOption(8, "IBW: Miller");
Form.AddOption(9, "IBW: Chennavasin");
Form.AddOption(10, "FFM: Janmahasatian");

W.Covar = true;
NoPop = true; // Inhibits writing to POP files.
}

public override void Final()
{
CalcNorm();
// Makes the initial value match the weight just computed, so the variable's starting point
// reflects the chosen formula.
W.Vini = W.Value; // -> for proper initialization !
}

/// <summary>
/// Recomputes before each simulation, so changes to Bw, Bh, Sex or Fd take effect.
/// </summary>
public override void PreSim() {CalcNorm();}

// Alg
public override void CalcNorm()
{
// A Form value that matches no case leaves W as it was before the clamping below.
switch((int)Form.Value)
{
// Lean body weight:
////////////////////
case 0:
	// Delegates to Patient.CalcLbm, casting Sex to Patient.ESex.
	W.Value = Patient.CalcLbm(Bw.Value, Bh.Value, (Patient.ESex)(int)Sex.Value);
	break;
case 1:
	// The height terms use Bh × 100, and a Sex value of 0 selects the first formula in each pair.
	W.Value = Sex.Value == 0 ? // Hume et al (1968) BMJ 1:763-67
	0.3281*Bw.Value + 0.33929*Bh.Value*100 - 29.5336
	:
	0.29569*Bw.Value + 0.41813*Bh.Value*100 - 43.2933;
	break;
case 2:
	W.Value = Sex.Value == 0 ? // James (1976+1988) BMJ 1:1167
	1.1*Bw.Value - 128*Math.Pow(Bw.Value/(Bh.Value*100), 2)
	:
	1.07*Bw.Value - 148*Math.Pow(Bw.Value/(Bh.Value*100), 2);
	break;
case 3:
	W.Value = Sex.Value == 0 ? // Boer (1984)
	0.407 * Bw.Value + 0.267 * Bh.Value*100 - 19.2
	:
	0.252 * Bw.Value + 0.473 * Bh.Value*100 - 48.3;
	break;
case 4:
	// Body surface area is computed from weight and scaled height, and the weight is then 3.8 ×
	// BSA.
	double BSA = 0.0215*Math.Pow(Bw.Value, 0.6469)*Math.Pow(Bh.Value*100, 0.7236);
	W.Value = 3.8 * BSA; // Peters et al (1999)
	break;

// Ideal body weight:
///////////////////////////
case 5:
	W.Value = Sex.Value == 0 ? // Hamwi
	48 + 2.7/2.54*(Bh.Value*100 - 152.4) : 45.5 + 2.2/2.54*(Bh.Value*100 - 152.4);
	break;
case 6:
	// Example with Sex 0 and Bh 1.8: 50 + 2.3/2.54 × (180 − 152.4) ≈ 75.0.
	W.Value = Sex.Value == 0 ? // Devine
	50 + 2.3/2.54*(Bh.Value*100 - 152.4) : 45.5 + 2.3/2.54*(Bh.Value*100 - 152.4);
	break;
case 7:
	W.Value = Sex.Value == 0 ? // Robinson
	52 + 1.9/2.54*(Bh.Value*100 - 152.4) : 49 + 1.7/2.54*(Bh.Value*100 - 152.4);
	break;
case 8:
	W.Value = Sex.Value == 0 ? // Miller
	56.2 + 1.41/2.54*(Bh.Value*100 - 152.4) : 53.1 + 1.36/2.54*(Bh.Value*100 - 152.4);
	break;
case 9:
	W.Value = Sex.Value == 0 ? // Chennavasin
	Bh.Value*100*2.3/2.54 - 88 : Bh.Value*100*2.3/2.54 - 92.5;
	break;
case 10:
	// Uses unscaled Bh; for example, Bw 70 and Bh 1.75 give fiw ≈ 22.86, and with Sex 0, W =
	// 648900 / (6680 + 4938) ≈ 55.9.
	double fiw = Bw.Value / Math.Pow(Bh.Value, 2);
	W.Value = Sex.Value == 0 ? // Janmahasatian et al (2005) Clin Pharm 44: 1051-65
	9270 * Bw.Value / (6680 + 216 * fiw) :
	9270 * Bw.Value / (8780 + 244 * fiw);
	break;
}

// Safe initialization (should not be needed, just as a precautionary measure):
W.Value = Math.Max(W.Value, FBw.Value*Bw.Value);
// Together with the line above, W is held between FBw × Bw and Bw; for example, if FBw.Value is
// 0.5 and Bw is 80, W stays between 40 and 80.
W.Value = Math.Min(W.Value, Bw.Value);

// Fraction of weight devoted to drug distribution
Wc.Value = (Bw.Value - W.Value)*Fd.Value + W.Value;
}

// Data
[Description("Formula.")]
public TOptConstant Form = new TOptConstant();
[Description("Lower limit as fraction of Bw.")]
public TConstant FBw = new TConstant(TQuantity.Fraction.Units["%"], 50, false);
[Description("Transformed weight.")]
public TVariable W = new TVariable(TQuantity.Weight.DefUnit, Patient.Standard.Lbm, true);
[Description("Transformed weight (typically IBW) corrected for drug fat distribution.")]
public TVariable Wc = new TVariable(TQuantity.Weight.DefUnit, Patient.Standard.Lbmc, true);
[Description("Body weight.")]
public TSymbol Bw = new TSymbol("Bw", ExtLocation.Ext, true);
[Description("Body height.")]
public TSymbol Bh = new TSymbol("Bh", ExtLocation.Ext, true);
[Description("Sex.")]
public TSymbol Sex = new TSymbol("Sex", ExtLocation.Ext, true);
[Description("Drug fat distribution ratio.")]
public TParameter Fd = new TParameter("Fd", ExtLocation.Ext, true);
}
}
