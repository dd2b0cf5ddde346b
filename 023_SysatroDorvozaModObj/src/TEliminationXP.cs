namespace Sysatro.Dorvoza.ModObj
{
	using Sysatro.Dorvoza.ModLib;
	/// <summary>
	/// Physiologic elimination output class (1st-order).
	/// </summary>
	[Description("Physiologic elimination output class (1st-order)."), Source(typeof(IAmountVolume), typeof(TAbsorptionXP))]
	[Target(typeof(IMonitor)), Direction(EDirection.Output), MaxInOut(2,0)]
	public class TEliminationXP:TOutput
	{
		/// <summary>
		/// Clearance.
		/// </summary>
		[Description("Clearance.")] public TParameter CL = new TParameter(new TUnit(TQuantity.Flow.DefUnit), 0.1, false);
		/// <summary>
		/// Fractional elimination rate constant.
		/// </summary>
		[Description("Fractional elimination rate constant.")] public TParameter k = new TParameter(TQuantity.FRate.DefUnit, 0.1, true);
		/// <summary>
		/// Hepatic blood flow.
		/// </summary>
		[Description("Hepatic blood flow.")] public TParameter Qh = new TParameter(new TUnit(TQuantity.Flow.DefUnit), 80, false);
		/// <summary>
		/// Cumulative amount absorbed.
		/// </summary>
		[Description("Cumulative amount absorbed.")] public TDifVariable A = new TDifVariable(TQuantity.Amount.DefUnit, 0, false);
		/// <summary>
		/// Hepatic concentration.
		/// </summary>
		[Description("Hepatic concentration.")] public TVariable C = new TVariable(TQuantity.Conc.DefUnit, 0, true);
		/// <summary>
		/// Source concentration.
		/// </summary>
		[Description("Source concentration.")] public TVariable Cx = new TVariable("C", ExtLocation.Extern, true);
		/// <summary>
		/// Source input rate.
		/// </summary>
		[Description("Source input rate.")] public TVariable Rx  = new TVariable("R", ExtLocation.Extern, true);
		public override void Final()
		{
			// Derived values are computed once at finalisation so they exist before the first
			// step.
			CalcNorm();
		}
		public override void CalcNorm()
		{
			// This is the steady-state mass balance over the liver: C = (Rx + Qh·Cx) / (Qh + CL).
			// For example, Rx 0, Qh 80, Cx 1 and CL 20 give C 0.8. Qh + CL must be non-zero.
			C.Value = (Rx.Value + Qh.Value * Cx.Value)/(Qh.Value + CL.Value);
			R.Value = CL.Value * C.Value;
			if(Vx.Value != 0)
			{
				k.Value = CL.Value / Vx.Value;
			}
			else
			{
				k.Value = 0;
			}
		}
		public override void CalcDiff()
		{
			// The source gains the net hepatic outflow Qh·(C − Cx). This is negative when C < Cx.
			Ax.Delta += Qh.Value * (C.Value - Cx.Value);
			Ae.Delta += R.Value;
		}
	}
}
