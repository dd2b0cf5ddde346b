/*
 * Computes an age and sex covariate factor. CalcNorm derives CoFactor from patient Age, measured
 * against the threshold AgeTH with slope AgeR, using one of two rules chosen by Mode. It then
 * multiplies the result by SexF and lets the base class apply the chaining factor. Connect
 * recalculates from the stored initial value and writes the result back as the new initial value.
 */
using Sysatro.Dorvoza.ModLib;
using Sysatro.Dorvoza.PatLib;

namespace Sysatro.Dorvoza.ModObj
{
	[DescriptionAttribute("Tool class defining age as a covariate")]	
    public class XAgeSex : XCovariate
    {
		[DescriptionAttribute("Patient age.")]	
        public TVariable    Age     = new TVariable("Age", ExtLocation.Patient, true);

		[DescriptionAttribute("Gender.")]	
        public TOptConstant Sex     = new TOptConstant("Sex", ExtLocation.Patient, true);

		[DescriptionAttribute("Aging threshold.")]	
        public TParameter   AgeTH   = new TParameter(TQuantity.Age.DefUnit, Patient.Standard.Age, false);

		[DescriptionAttribute("Aging rate.")]	
        public TParameter   AgeR    = new TParameter(TQuantity.AgeRate.DefUnit, 0.0, false);

		[DescriptionAttribute("Female factor.")]	
        public TParameter   SexF    = new TParameter(TQuantity.None.DefUnit, 1.0, false);

		[DescriptionAttribute("Operational mode.")]	
        public TOptConstant Mode = new TOptConstant();

        public XAgeSex()
        {
            Mode.AddOption(0, "Standard");
            Mode.AddOption(1, "MwPharm");

            // AgeR gets a linear distribution and a range symmetric around zero, so the factor may
            // also fall with age.
            AgeR.LogDist    = false;
            AgeR.MinValue   = -AgeR.MaxValue;
        }

        public override void Connect()
        {
            CoFactor.Value  = CoFactor.Vini;
            CalcNorm();
            CoFactor.Vini   = CoFactor.Value;
        }
        public override void CalcNorm()
        {
            // MwPharm rule: an age below AgeTH is treated as AgeTH, and the distance is measured
            // from the larger of AgeTH and the population age. Example with PopValue 40, AgeTH 30
            // and AgeR 0.01: age 20 gives 0.9 and age 50 gives 1.1. With AgeTH 60 instead, age 50
            // gives 1 and age 70 gives 1.1.
            if (Mode.Option == "MwPharm")
            {
                if (Age.Value == Age.PopValue)
                {
                    CoFactor.Value  = 1.0;
                    
                }
                else if (Age.Value < AgeTH.Value && AgeTH.Value < Age.PopValue)
                {
                    CoFactor.Value  = 1.0 + AgeR.Value * (AgeTH.Value - Age.PopValue);
                }
                else if (Age.Value < AgeTH.Value && AgeTH.Value >= Age.PopValue)
                {
                    CoFactor.Value  = 1.0;
                }
                else if (Age.Value >= AgeTH.Value && AgeTH.Value < Age.PopValue)
                {
                    CoFactor.Value  = 1.0 + AgeR.Value * (Age.Value - Age.PopValue);
                }
                else if (Age.Value >= AgeTH.Value && AgeTH.Value >= Age.PopValue)
                {
                    CoFactor.Value  = 1.0 + AgeR.Value * (Age.Value - AgeTH.Value);
                }
            }
            else
            {
                // Standard rule: the factor stays 1 up to AgeTH, then grows linearly; Age 70,
                // AgeTH 60 and AgeR 0.01 give 1.1.
                if (Age.Value <= AgeTH.Value)
                {
                    CoFactor.Value = 1.0;
                }
                else
                {
                    CoFactor.Value = 1.0 + (Age.Value - AgeTH.Value) * AgeR.Value;
                }
            }
            // SexF is applied only for a nonzero Sex, and a SexF of zero is skipped rather than
            // zeroing the factor.
            if (Sex.Value != 0.0 && SexF.Value != 0.0)
            {
                CoFactor.Value *= SexF.Value;
            }
            base.CalcNorm();
        }
    }
}
