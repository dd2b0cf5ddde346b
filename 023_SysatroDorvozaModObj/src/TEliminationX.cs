/*
 * First-order elimination that also drains an auxiliary amount A at the same constant k. CalcNorm
 * adds k·A to the base rate. CalcDiff lowers A by k·A and the source by k·Axx, and adds R to Ae.
 * Interactant is set again after base.Final.
 */
namespace Sysatro.Dorvoza.ModObj
{
	using Sysatro.Dorvoza.ModLib;
	/// <summary>
	/// Elimination output class with auxilliary compartment (1st-order).
	/// </summary>
	[Description("Elimination output class with auxilliary compartment (1st-order)."),Source(typeof(IAmountVolume), typeof(IInput)),MaxInOut(2,0)]
	public class TEliminationX:TElimination, IAmount
	{
		/// <summary>
		/// Amount in auxilliary compartment.
		/// </summary>
		[Description("Amount in auxilliary compartment.")] public TDifVariable A = new TDifVariable(TQuantity.Amount.DefUnit, 0, false);
		public TEliminationX()
		{
			Interactant = true;
			Ax.ExtInt = Axx.ExtInt = false;
		}
		public override void Final()
		{
			base.Final();
			Interactant = true;
		}
		public override void CalcNorm()
		{
			base.CalcNorm();
			R.Value += k.Value * A.Value;
		}
		public override void CalcDiff()
		{
			A.Delta  += -k.Value * A.Value;
			Ax.Delta += -k.Value * Axx.Value;
			Ae.Delta += R.Value;
		}
		public override double Rate(TObject obj)
		{
			// Returns the source's loss as a negative rate, matching the Ax term in CalcDiff.
			return -k.Value * Axx.Value;
		}
	}
}
