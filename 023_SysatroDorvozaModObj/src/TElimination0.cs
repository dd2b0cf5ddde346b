namespace Sysatro.Dorvoza.ModObj
{
	using Sysatro.Dorvoza.ModLib;
	/// <summary>
	/// Generic elimination output class (0-order).
	/// </summary>
	[Description("Generic elimination output class (0-order).")] public class TElimination0:TOutput
	{
		/// <summary>
		/// Zero order elimination rate.
		/// </summary>
		[Description("Zero order elimination rate.")] public TParameter v = new TParameter(TQuantity.Rate.DefUnit, 1, false);
		public override void CalcNorm()
		{
			// Amounts below the threshold, including negative drift, are clamped to zero. This
			// stops elimination from continuing on an empty compartment.
			if(Ax.Value < small)
			{
				Ax.Value = 0;
			}
			if(Ax.Value == 0)
			{
				R.Value = 0;
			}
			else
			{
				// The output is constant v regardless of the amount, as long as any drug remains.
				R.Value = v.Value;
			}
		}
		public override double Rate(TObject obj)
		{
			return 0;
		}
	}
}
