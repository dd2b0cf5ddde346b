/*
 * Maps a scaler symbol to a step-wise covariate factor using up to 20 level thresholds L and
 * matching factors F, of which the first Nlev are active. CalcNorm picks the factor of the highest
 * active level the scaler reaches, uses it either directly or as its exponential, and then applies
 * the base chaining. Connect fixes the active count and passes the unused slots to the model for
 * removal. Final sets the factor bounds to suit the mode.
 */
using System;

using Sysatro.Dorvoza.ModLib;

namespace Sysatro.Dorvoza.ModObj
{
	[DescriptionAttribute("Tool class defining a level covariate.")]	
    public class XLevel : XCovariate
    {
        private const int Nmax = 20;

        public XLevel()
        {
            Mode.AddOption(0, "None");
            Mode.AddOption(1, "Exponential");

            for (int i = 0; i < Nmax; i++)
            {
                L[i] = new TVariable();
                F[i] = new TParameter(TQuantity.None.DefUnit, 1.0, false);
                L[i].Unit.IsFixed = true;
                F[i].Unit.IsFixed = true;
            }

            Nlev.MinValue   = 1;
            Nlev.MaxValue   = Nmax;
        }

		[DescriptionAttribute("Scaler variable (default Factor).")]	
        public TSymbol   Scaler = new TSymbol("Factor", ExtLocation.Patient, false);

		[DescriptionAttribute("Number of levels.")]	
        public TConstant Nlev   = new TConstant(TQuantity.None.DefUnit, Nmax, false);

		[DescriptionAttribute("Levels.")]	
        protected TVariable[] L = new TVariable[Nmax];

		[DescriptionAttribute("Factors.")]	
        protected TParameter[] F = new TParameter[Nmax];

        protected int N         = Nmax;

		[DescriptionAttribute("Transformation mode.")]	
        public TOptConstant Mode = new TOptConstant();

        public override void Connect()
        {
            base.Connect();
            // Nlev is clamped to the range 1 to 20; for example, 25 gives 20 and 0 gives 1.
            N = Math.Min(Math.Max(1, (int)Nlev.Value), Nmax);

            // The unused slots, from index N up to 19, are passed to Model.RemoveSymbol.
            Model.RemoveSymbol(L, N, (Nmax - 1));
            Model.RemoveSymbol(F, N, (Nmax - 1));

            CoFactor.Value  = CoFactor.Vini;
            CalcNorm();
            CoFactor.Vini = CoFactor.Value;

            if (Scaler != null && Scaler.Unit != null)
            {
                CopySubstance(Scaler.Object, this);

                // All 20 levels take the scaler's unit, including the unused slots.
                foreach (TVariable lev in L)
                {
                    lev.Unit = new TUnit(Scaler.Unit);
                }
            }
        }

        public override void Final()
        {
            base.Final();
            foreach (TParameter f in F)
            {
                // Direct factors are kept non-negative; in exponential mode any real value is
                // allowed, because exp makes the result positive.
                if (Mode.Value == 0.0)
                {
                    f.MinValue  = 0.0;
                }
                else
                {
                    f.MinValue   = double.MinValue;
                    f.LogDist    = false;
                }
            }
        }

        public override void CalcNorm()
        {
            CoFactor.Value = 1.0;

            // Scans from the highest active level down and stops at the first level the scaler
            // reaches. With levels 0, 50 and 100 and a scaler of 75, F[1] is used. If the scaler
            // is below every level, the factor stays 1.
            for (int i = (N - 1); i >= 0; i--)
            {
                if (Scaler.Value >= L[i].Value)
                {
                    if (Mode.Value == 0.0)
                    {
                        CoFactor.Value  = F[i].Value;
                    }
                    else
                    {
                        CoFactor.Value  = Math.Exp(F[i].Value);
                    }
                    break;
                }
            }
            base.CalcNorm();
        }
    }
}
