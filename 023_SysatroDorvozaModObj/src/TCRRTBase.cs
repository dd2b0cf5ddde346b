namespace Sysatro.Dorvoza.ModObj
{
	using Sysatro.Dorvoza.ModLib;
	/// <summary>
	/// CRRT base class.
	/// </summary>
	[Description("CRRT base class."), NoInstance]
	public class TCRRTBase:TDialysis
	{
		/// <summary>
		/// Hematocrit.
		/// </summary>
		[Description("Hematocrit.")] public TIntVariable Ht = new TIntVariable(TQuantity.Fraction.DefUnit, 0.3, false);
		/// <summary>
		/// Operational mode of connected compartment.
		/// </summary>
		[Description("Operational mode of connected compartment.")] public TOptConstant PKModex = new TOptConstant("PKMode", ExtLocation.Extern);
		/// <summary>
		/// Fraction unbound in connected compartment.
		/// </summary>
		[Description("Fraction unbound in connected compartment.")] public TParameter fux = new TParameter("fu", ExtLocation.Extern);
		/// <summary>
		/// Dialysis flow.
		/// </summary>
		[Description("Dialysis flow.")] public TEvtConstant Flow = new TEvtConstant(TQuantity.Flow.Units["mL/min"], 0, EvtConstantType.Fixed);
		/// <summary>
		/// Blood flow.
		/// </summary>
		[Description("Blood flow.")] public TVariable Qb = new TVariable(TQuantity.Flow.Units["mL/min"], 0, true);
		/// <summary>
		/// Plasma flow.
		/// </summary>
		[Description("Plasma flow.")] public TVariable Qp = new TVariable(TQuantity.Flow.Units["mL/min"], 0, true);
		/// <summary>
		/// Effluent flow.
		/// </summary>
		[Description("Effluent flow.")] public TIntVariable Qef = new TIntVariable(TQuantity.Flow.Units["mL/min"], 0, false);
		/// <summary>
		/// Volume of effluent.
		/// </summary>
		[Description("Volume of effluent.")] public TParameter V = new TParameter(new TUnit(TQuantity.Volume.DefUnit), 0.2, false);
		/// <summary>
		/// Volume of filter.
		/// </summary>
		[Description("Volume of filter.")] public TParameter Vf = new TParameter(new TUnit(TQuantity.Volume.DefUnit), 0.2, false);
		/// <summary>
		/// Unbound volume of connected compartment.
		/// </summary>
		[Description("Unbound volume of connected compartment.")] public TParameter Vux = new TParameter(new TUnit(TQuantity.Volume.DefUnit), 1, true);
		/// <summary>
		/// Amount in effluent.
		/// </summary>
		[Description("Amount in effluent.")] public TDifVariable A = new TDifVariable(TQuantity.Amount.DefUnit, 0, false);
		/// <summary>
		/// Amount in filter.
		/// </summary>
		[Description("Amount in filter.")] public TDifVariable Af = new TDifVariable(TQuantity.Amount.DefUnit, 0, false);
		/// <summary>
		/// Concentration in effluent.
		/// </summary>
		[Description("Concentration in effluent.")] public TVariable C = new TVariable(TQuantity.Conc.DefUnit, 0, "A", true);
		/// <summary>
		/// Concentration in filter.
		/// </summary>
		[Description("Concentration in filter.")] public TVariable Cf = new TVariable(TQuantity.Conc.DefUnit, 0, "Af", true);
		/// <summary>
		/// Fractional rate constant e → 0.
		/// </summary>
		[Description("Fractional rate constant e → 0.")] public TParameter k = new TParameter(TQuantity.FRate.DefUnit, 0.1, true);
		/// <summary>
		/// Fractional rate constant f → e.
		/// </summary>
		[Description("Fractional rate constant f → e.")] public TParameter kfe = new TParameter(TQuantity.FRate.DefUnit, 0.1, true);
		/// <summary>
		/// Fractional rate constant x → f.
		/// </summary>
		[Description("Fractional rate constant x → f.")] public TParameter kxf = new TParameter(TQuantity.FRate.DefUnit, 0.1, true);
		/// <summary>
		/// Clearance.
		/// </summary>
		[Description(" Clearance.")] public TVariable CL = new TVariable(TQuantity.Flow.DefUnit, 0, true);
		/// <summary>
		/// The constructor sets Qef.NoInt so the effluent flow is not integrated, even though it is
		/// declared as an integrated variable.
		/// </summary>
		public TCRRTBase()
		{
			Qef.NoInt = true;
		}
		// behavioural
		public override void SetEvent(TEvent evt, bool stdUnit = true)
		{
			// The event value is the dialysis flow. It is stored before the base class copies the
			// timing fields.
			Flow.SetValue(evt.Eval, stdUnit);
			base.SetEvent(evt, stdUnit);
		}
		public override void GetEvent(TEvent evt, bool stdUnit = true)
		{
			// The flow is written into evt.Eval first, then the base class fills in the timing
			// fields.
			evt.Eval = Flow.GetValue(stdUnit);
			base.GetEvent(evt, stdUnit);
		}
		public override void EventOn()
		{
			// While an event is on, blood flow equals the dialysis flow. Everything else is
			// derived from Qb in CalcNorm.
			Qb.Value = Flow.Value;
		}
		public override void EventOff()
		{
			// Setting blood flow to zero is what stops elimination, because CalcNorm sets k and R
			// to zero whenever Qb is 0.
			Qb.Value = 0;
		}
		public override void CalcNorm()
		{
			// PKMode 0 means the connected compartment works in unbound terms, so its volume is
			// scaled up by 1/fu. For example, Vx 10 with fu 0.5 gives Vux 20. A fu of zero is not
			// guarded here.
			if(PKModex.Value == 0)				// unbound
			{
				Vux.Value = Vx.Value / fux.Value;
			}
			else								// total
			{
				Vux.Value = Vx.Value;
			}
			// Plasma flow is the non-cellular part of blood flow. For example, Qb 100 mL/min with
			// Ht 0.3 gives Qp 70 mL/min.
			Qp.Value = Qb.Value * (1 - Ht.Value);
			if(Qb.Value == 0)
			{
				k.Value = 0;
				R.Value = 0;
			}
			else
			{
				// Plasma flow is raised so it is never below effluent flow. This clamp applies
				// only while blood flows.
				if(Qp.Value < Qef.Value)
				{
					Qp.Value = Qef.Value;
				}
				// The effluent leaves at rate k = Qef / V. For example, Qef 2 with V 0.2 gives k
				// 10, and R = k·A.
				k.Value = Qef.Value / V.Value;
				R.Value = k.Value * A.Value;
			}
			// V and Vf are divisors here. With a zero volume the concentrations become non-finite.
			C.Value = A.Value / V.Value;
			Cf.Value = Af.Value / Vf.Value;
		}
	}
}
