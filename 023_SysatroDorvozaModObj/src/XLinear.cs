/*
 * Computes a linear covariate factor from a scaler symbol, by default the patient symbol Bw,
 * relative to a reference. Relative mode gives 1 ± Preg·(Scaler−Vcrit) and Absolute mode gives
 * ±Preg·(Scaler−Vcrit); the base chaining is applied afterwards. Connect also derives the unit of
 * Preg from the scaler's unit and from how this factor is combined further along its chain, so
 * that the result stays consistent with its target.
 */
using System;
using System.Linq;

using Sysatro.Dorvoza.ModLib;
using Sysatro.Dorvoza.MatLib;

namespace Sysatro.Dorvoza.ModObj
{
	[DescriptionAttribute("Tool class defining a scaler covariate.")]	
    public class XLinear : XCovariate
    {
        public XLinear()
        {
            Mode.AddOption(0, "Relative");
            Mode.AddOption(1, "Absolute");

            Mref.AddOption(0, "External");
            Mref.AddOption(1, "Internal");

            Ssig.AddOption(0, "Positive");
            Ssig.AddOption(1, "Negative");

            // Preg gets an unbounded, linear range, so negative slopes are allowed as well as the
            // sign option.
            Preg.MinValue   = double.MinValue;
            Preg.MaxValue   = double.MaxValue;
            Preg.LogDist    = false;
        }
        static XLinear()
        {
            TQuantity.Add(new TQuantity("Any", "Any"));
        }
		[DescriptionAttribute("Operational mode.")]	
        public TOptConstant     Mode    = new TOptConstant();

		[DescriptionAttribute("Reference mode.")]	
        public TOptConstant     Mref    = new TOptConstant();

		[DescriptionAttribute("Slope sign.")]	
        public TOptConstant     Ssig    = new TOptConstant();

		[DescriptionAttribute("Reference value (average/median).")]	
        public TConstant        Vref    = new TConstant(TQuantity.None.DefUnit, 70, false);

		[DescriptionAttribute("Regression parameter.")]	
        public TParameter       Preg    = new TParameter(TQuantity.None.DefUnit, 1, false);

		[DescriptionAttribute("Scaler variable (default Bw).")]	
        public TSymbol          Scaler  = new TSymbol("Bw", ExtLocation.Patient, false);

        public override void Connect()
        {
            // Recalculates from the stored initial value and stores the result back as the initial
            // value.
            CoFactor.Value  = CoFactor.Vini;
            CalcNorm();
            CoFactor.Vini = CoFactor.Value;

            if (Scaler != null && Scaler.Unit != null)
            {
                CopySubstance(Scaler.Object, this);
                Vref.Unit   = new TUnit(Scaler.Unit);

                // Finds the parameter driven by this CoFactor, if there is one; its owner's Chain
                // option tells whether this factor is multiplied or added in.
                TParameter chain_factor = Model.Symbols.Values.Where(s => s is TParameter && (s as TParameter).CovarSymbol == CoFactor).Select(s => s as TParameter).FirstOrDefault();

                double type     = 0.0;
                if (chain_factor != null && chain_factor.Object is XCovariate)
                {
                    type    = (chain_factor.Object as XCovariate).Chain.Value;
                }
                // When the factor is multiplied, or when no covariate owns that parameter, Preg is
                // one over the reference unit, which makes the factor dimensionless; with Vref in
                // kg, Preg is in 1/(kg).
                if (type == 0.0)
                {
                    Preg.Unit   = new TUnit
                    (
                        TQuantity.Quantities["Any"],
                        "1/(" + Vref.Unit.Name + ")",
                        1.0 / Vref.Unit.Factor,
                        Vref.Unit.IsMolar
                    );
                }
                else
                {
                    // When the factor is added, it must carry the unit of the final parameter.
                    // Each parameter outside the covariates that has a linked covariate is
                    // therefore checked by walking its chain backwards through each covariate's
                    // ExFactor link until this CoFactor is found.
                    foreach (TSymbol s in Model.Symbols.Values.Where(s => s is TParameter && (s as TParameter).CovarSymbol != null && !(s.Object is XCovariate )).ToList())
                    {
                        TVariable cov   = (s as TParameter).CovarSymbol;

                        while (cov != null)
                        {
                            if (cov == CoFactor)
                            {
                                // Example: a final parameter in L/h and Vref in kg give Preg in
                                // (L/h)/(kg), with the ratio of the two unit factors as the
                                // conversion factor.
                                Preg.Unit   = new TUnit
                                (
                                    TQuantity.Quantities["Any"],
                                    "(" + s.Unit.Name.Replace("*", "") + ")/(" + Vref.Unit.Name + ")",
                                    s.Unit.Factor / Vref.Unit.Factor,
                                    Vref.Unit.IsMolar
                                );
                             
                                break;
                            }
                            cov = (cov.Object as XCovariate).ExFactor.CovarSymbol;
                        }
                        // Stops the outer search at the first chain that reaches this covariate.
                        if (cov == CoFactor)
                        {
                            break;
                        }
                    }
                }
                Vref.Unit.IsFixed   = true;
                Preg.Unit.IsFixed   = true;
            }
        }
        
        public override void CalcNorm()
        {
            // Same reference choice as before: External uses the scaler's population value, and
            // Internal uses Vref.
            double  Vcrit    = (Mref.Value == 0.0) ? Scaler.PopValue : Vref.Value;

            // Example with Preg 0.01, Scaler 80 and Vcrit 70: Relative Positive gives 1.1,
            // Relative Negative gives 0.9, Absolute Positive gives 0.1 and Absolute Negative gives
            // -0.1.
            if (Mode.Value == 0.0)
            {
                if (Ssig.Value == 0.0)
                {
                    CoFactor.Value  = 1.0 + Preg.Value * (Scaler.Value - Vcrit);
                }
                else
                {
                    CoFactor.Value  = 1.0 - Preg.Value * (Scaler.Value - Vcrit);
                }
            }
            else
            {
                if (Ssig.Value == 0.0)
                {
                    CoFactor.Value  = Preg.Value * (Scaler.Value - Vcrit);
                }
                else
                {
                    CoFactor.Value  = -Preg.Value * (Scaler.Value - Vcrit);
                }
            }
            base.CalcNorm();
        }
    }
}
