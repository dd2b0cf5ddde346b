/*
 * Chooses a covariate factor by age band and lets the XCovariate base process it. Neonates split
 * into preterm or full-term by gestational term.
 */
using Sysatro.Dorvoza.ModLib;

namespace Sysatro.Dorvoza.ModObj
{
    [Description("Tool class defining covariates for different age groups.")]
    public class XAgeGroup : XCovariate
    {
        /// <summary>
        /// Thresholds in years: 37 weeks as 37/52 and one month as 1/12.
        /// </summary>
        const double week37 = 37.0/52;
        const double month1 = 1.0/12;

        [Description("Patient (postnatal) age.")]
        public TVariable Age = new TVariable("Age", ExtLocation.None, true);
        [Description("Pregancy term (gestational age).")]
        public TConstant Term = new TConstant("Term", ExtLocation.None, true);

        [Description("Premature Neonate Factor.")]
        public TParameter FPreterm = new TParameter(TQuantity.None.DefUnit, 1, false);
        [Description("Full-Term Neonate Factor.")]
        public TParameter FNeonate = new TParameter(TQuantity.None.DefUnit, 1, false);
        [Description("Infant Factor.")]
        public TParameter FInfant = new TParameter(TQuantity.None.DefUnit, 1, false);
        [Description("Child Factor.")]
        public TParameter FChild = new TParameter(TQuantity.None.DefUnit, 1, false);
        [Description("Adult Factor.")]
        public TParameter FAdult = new TParameter(TQuantity.None.DefUnit, 1, false);

        public override void CalcNorm()
        {
            // Bands: age up to one month is a neonate (preterm if term is under 37 weeks), below 2
            // is an infant, below 20 a child, otherwise an adult. An age of 5 selects FChild.
            if (Age.Value <= month1)
            {
                if (Term.Value < week37)
                    CoFactor.Value = FPreterm.Value;
                else
                    CoFactor.Value = FNeonate.Value;
            }
            else if (Age.Value < 2)
                CoFactor.Value = FInfant.Value;
            else if (Age.Value < 20)
                CoFactor.Value = FChild.Value;
            else
                CoFactor.Value = FAdult.Value;

            // The base calculation runs after CoFactor is set, so it sees the factor for the
            // current age band.
            base.CalcNorm();
        }
    }
}
