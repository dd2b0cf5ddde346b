/*
 * Computes CoFactor as an exponential of the distance between a scaler symbol and a reference,
 * exp(k·(Scaler−Vcrit)) or the form with a negated exponent, then applies the base chaining.
 * Connect also gives Vref the scaler's unit and gives k the reciprocal unit, so the exponent is
 * dimensionless.
 */
using System;

using Sysatro.Dorvoza.ModLib;

namespace Sysatro.Dorvoza.ModObj
{
	[DescriptionAttribute("Tool class defining an exponentially decreasing covariate (fraction).")]	
    public class XExponential : XCovariate
    {
		public XExponential()
		{
			Mref.AddOption(0, "External");
			Mref.AddOption(1, "Internal");

			Esig.AddOption(0, "Positive");
			Esig.AddOption(1, "Negative");

			k.MinValue  = double.MinValue;
			k.MaxValue  = double.MaxValue;
			k.LogDist   = false;
		}
		/// <summary>
		/// Registers the "Any" quantity that Connect uses for the unit of k.
		/// </summary>
		static XExponential()
		{
			TQuantity.Add(new TQuantity("Any", "Any"));
		}

		[DescriptionAttribute("Scaler variable (default Factor).")]	
		public TSymbol Scaler   = new TSymbol("Factor", ExtLocation.Patient, false);

		[DescriptionAttribute("Exponent factor.")]	
		public TParameter k     = new TParameter(TQuantity.None.DefUnit, 1, false);
                                
		[DescriptionAttribute("Reference value (average/median).")]	
		public TConstant   Vref	= new TConstant(TQuantity.None.DefUnit, 0, false);

		[DescriptionAttribute("Reference mode.")]	
		public TOptConstant Mref  = new TOptConstant();

		[DescriptionAttribute("Exponential sign.")]	
		public TOptConstant Esig  = new TOptConstant();
	                                
		public override void Connect()
		{
			CoFactor.Value  = CoFactor.Vini;
			CalcNorm();
			CoFactor.Vini = CoFactor.Value;

			if (Scaler != null && Scaler.Unit != null)	
			{
				CopySubstance(Scaler.Object, this);

				Vref.Unit   = new TUnit(Scaler.Unit);
				// The conversion factor is the inverse of the scaler's, matching a unit that is
				// one over the scaler unit.
				k.Unit      = new TUnit
				(
					TQuantity.Quantities["Any"],
					"1\\(" + Scaler.Unit.Name + ")",
					1.0 / Scaler.Unit.Factor,
					Scaler.Unit.IsMolar
				);
				k.Unit.IsFixed = true;
			}
		}
		public override void CalcNorm()
		{
			// External takes the scaler's population value as the reference, and Internal takes
			// Vref.
			double Vcrit    = (Mref.Value == 0.0) ? Scaler.PopValue : Vref.Value;

			if (Esig.Value == 0.0)
			{
				// Example: k 0.1, Scaler 12 and Vcrit 10 give exp(0.2), about 1.22; the Negative
				// option gives about 0.82.
				CoFactor.Value  = Math.Exp(k.Value * (Scaler.Value - Vcrit));
			}
			else
			{
				CoFactor.Value  = Math.Exp(-k.Value * (Scaler.Value - Vcrit));
			}
			base.CalcNorm();
		}
	}
}
