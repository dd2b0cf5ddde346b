/*
 * Models first-order elimination where the user enters one of rate constant, clearance or
 * half-life, chosen by Mode, and the other two are derived from it. Final marks the two unchosen
 * parameters read-only; CalcNorm then recomputes them from the editable one and the compartment
 * volume Vx, and sets the output rate R to k times Axx.
 */
using System;
namespace Sysatro.Dorvoza.ModObj
{
	using Sysatro.Dorvoza.ModLib;
	/// <summary>
	/// Generic elimination output class (1st-order).
	/// </summary>
	[Description("Generic elimination output class (1st-order).")] public class TElimination:TOutput
	{
		/// <summary>
		/// Operational mode.
		/// </summary>
		[Description("Operational mode.")] public TOptConstant Mode = new TOptConstant();
		/// <summary>
		/// Fractional elimination rate constant.
		/// </summary>
		[Description("Fractional elimination rate constant.")] public TParameter k = new TParameter(TQuantity.FRate.DefUnit, 0.1, false);
		/// <summary>
		/// Clearance.
		/// </summary>
		[Description("Clearance.")] public TParameter CL = new TParameter(new TUnit(TQuantity.Flow.DefUnit), 0.1, true);
		/// <summary>
		/// Half-Life.
		/// </summary>
		[Description("Half-Life.")] public TParameter th = new TParameter(TQuantity.Time.DefUnit, TObject.ln2 / 0.1, true);
		public TElimination()
		{
			Mode.AddOption(0, "Rate");
			Mode.AddOption(1, "Clearance");
			Mode.AddOption(2, "Half-Life");
		}
		public override void Final()
		{
			// For Mode 0, 1 or 2, exactly one parameter stays editable, and CalcNorm's branch
			// order picks that one as the input.
			k.ReadOnly   = (Mode.Value != 0);
			CL.ReadOnly  = (Mode.Value != 1);
			th.ReadOnly = (Mode.Value != 2);
			ConvertParameters(k, CL, th);
		}
		public override void CalcNorm()
		{
			if(!k.ReadOnly)
			{
				// For example, k = 0.1 and Vx = 10 give CL = 1 and th = ln2 / 0.1 ≈ 6.93.
				CL.Value = k.Value * Vx.Value;
				if(k.Value != 0)
				{
					th.Value = TObject.ln2 / k.Value;
				}
				else
				{
					// A zero k means no elimination, so th is stored as 0 rather than dividing by
					// zero.
					th.Value = 0;
				}
			}
			else
			if(!CL.ReadOnly)
			{
				if(Vx.Value != 0)
				{
					k.Value = CL.Value / Vx.Value;
				}
				else
				{
					k.Value = 0;
				}
				if(k.Value != 0)
				{
					th.Value = TObject.ln2 / k.Value;
				}
				else
				{
					th.Value = 0;
				}
			}
			else
			if(!th.ReadOnly)
			{
				if(th.Value != 0)
				{
					k.Value = TObject.ln2 / th.Value;
				}
				else
				{
					k.Value = 0;
				}
				CL.Value = k.Value * Vx.Value;
			}
			R.Value = k.Value * Axx.Value;
		}
	}
}
