/*
 * Extends first-order elimination with a "Total" mass-balance mode. In that mode, Final collects
 * once the other non-output rate links from the same source, and CalcNorm subtracts each link's
 * Rate(null) from the R that the base class computed.
 */
using System;
using System.Linq;
using System.Collections.Generic;
namespace Sysatro.Dorvoza.ModObj
{
	using Sysatro.Dorvoza.ModLib;
	/// <summary>
	/// Extended elimination output class (1st-order).
	/// </summary>
	[Description("Extended elimination output class (1st-order).")] public class TEliminationEx:TElimination
	{
		/// <summary>
		/// Mass balance mode.
		/// </summary>
		[Description("Mass balance mode.")] public TOptConstant Mass = new TOptConstant();
		// private
		private List<IRate> rates;
		public TEliminationEx()
		{
			Mass.AddOption(0, "Normal");
			Mass.AddOption(1, "Total");
		}
		// methods
		public override void Final()
		{
			if(Mass.Value == 1)
			{
				// The rates list is built only when Mass is 1, and CalcNorm reads it only under
				// the same test.
				rates = Model.Links.Where(lnk => (lnk.source == Ax.Object) && (lnk.target != this) && (lnk.target is IRate) && (lnk.target.Direction != EDirection.Output)).Select(lnk => lnk.target as IRate).ToList();
			}
			base.Final();
		}
		public override void CalcNorm()
		{
			base.CalcNorm();
			if(Mass.Value == 1)
			{
				foreach(var rate in rates)
				{
					R.Value -= rate.Rate(null);
				}
			}
		}
	}
}
