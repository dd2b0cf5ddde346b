namespace Sysatro.Dorvoza.ModObj
{
	using Sysatro.Dorvoza.ModLib;
	/// <summary>
	/// Flow controlled dialysis elimination output class using extraction ratio Eec as constant.
	/// </summary>
	[Description("Flow controlled dialysis elimination output class using extraction ratio Eec as constant.")]
	public class THemoDialysis:TDialysis
	{
		/// <summary>
		/// Dialysis flow.
		/// </summary>
		[Description("Dialysis flow.")] public TEvtConstant Flow = new TEvtConstant(TQuantity.Flow.DefUnit, 1, EvtConstantType.Fixed);
		/// <summary>
		/// Extraction ratio.
		/// </summary>
		[Description("Extraction ratio.")] public TParameter Eec = new TParameter(TQuantity.None.DefUnit, 1, false);
		/// <summary>
		/// Fractional elimination rate constant.
		/// </summary>
		[Description("Fractional elimination rate constant.")] public TVariable k = new TVariable(TQuantity.FRate.DefUnit, 0, true);
		/// <summary>
		/// Clearance.
		/// </summary>
		[Description(" Clearance.")] public TVariable CL = new TVariable(TQuantity.Flow.DefUnit, 0, true);
		public THemoDialysis()
		{
			// The extraction ratio is capped at 1, so clearance never exceeds the dialysis flow.
			Eec.MaxValue = 1;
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
			evt.Eval = Flow.GetValue(stdUnit);
			base.GetEvent(evt, stdUnit);
		}
		public override void CalcNorm()
		{
			// When Vx is zero, k is forced to 0 instead of dividing by zero.
			if(Vx.Value != 0)
			{
				k.Value = CL.Value / Vx.Value;
			}
			else
			{
				k.Value = 0;
			}
			R.Value = k.Value * Axx.Value;
		}
		public override void EventOn()
		{
			// Clearance is increased, not assigned. This lets events that overlap add up their
			// contributions.
			CL.Value += Eec.Value * Flow.Value;
		}
		public override void EventOff()
		{
			// EventOff must subtract the same Eec·Flow that EventOn added. Changing Eec or Flow
			// while an event is on leaves a residual clearance.
			CL.Value -= Eec.Value * Flow.Value;
		}
	}
}
