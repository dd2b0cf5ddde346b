/*
 * Checks the fitting library on one small model: a two-parameter exponential decay fitted to
 * twelve noisy points. Each test builds a fresh Decay and runs one algorithm on it (Marquardt,
 * Nelder, Rosenbrock or Simplex). It then asserts on the estimates, standard errors and sums of
 * squares that the model holds afterwards. The seeded random generator yields the same data on
 * every run, so the tolerances hold reproducibly.
 */
using System;
using System.Linq;
using Sysatro.Dorvoza.NumLib.Fitting;
using Xunit;

namespace Dorvoza.Fit.Tests
{
    public class FittingTests
    {
        // y = A·exp(-k·t), SD 0.05·y + 0.1, data from A = 10, k = 0.2 with seeded noise
        private class Decay : FitModel
        {
            public Decay(bool bayes = false)
            {
                var rnd = new Random(3);
                // The observation times are 0.5, 1.5, …, 11.5.
                Xobs = Enumerable.Range(0, 12).Select(i => 0.5 + i).ToArray();
                // The noise is scaled by the same SD rule that Calc_SD returns, so the weighting
                // used in the fit matches the scatter in the data.
                Yobs = Xobs.Select(t => 10 * Math.Exp(-0.2 * t)).Select(y => y + (0.05 * y + 0.1) * Gauss(rnd)).ToArray();
                Npar = 2; Nobs = Xobs.Length;
                // Pest holds the starting guesses 5 and 0.5, away from the 10 and 0.2 that
                // generated the data; the prior test below expects Ppop[0] = 12 to act as the
                // population value of A.
                Pest = new[] { 5.0, 0.5 }; Ppop = new[] { 12.0, 0.2 }; Spop = new[] { 0.1, 0.02 };
                Ylog = new bool[Nobs]; Plog = new bool[2]; Ppos = new[] { true, true }; Pwss = new bool[2];
                Pbay = new[] { true, false }; Porr = new double[,] { { 1, 0 }, { 0, 1 } }; Bayes = bayes;
                // Initialize runs inside the constructor, so properties that tests set in an
                // object initializer, such as Mode or Ywme, are assigned only after it has
                // returned.
                Initialize(false);
            }
            /// <summary>
            /// Box–Muller transform: two uniform draws give one standard normal value; 1 -
            /// NextDouble lies in (0, 1], so the logarithm stays finite.
            /// </summary>
            private static double Gauss(Random r) { return Math.Sqrt(-2 * Math.Log(1 - r.NextDouble())) * Math.Cos(2 * Math.PI * r.NextDouble()); }
            public override double Calc_Yest(double? t = null)
            {
                // Fills every Yest entry from the current Pest; this model ignores the t argument
                // and the returned 0.
                for (int i = 0; i < Nobs; i++) Yest[i] = Pest[0] * Math.Exp(-Pest[1] * Xobs[i]);
                return 0;
            }
            public override double Calc_SD(int i, double Y) { return 0.05 * Y + 0.1; }
        }

        [Fact]
        public void HessianAndScoringGiveTheSameStandardErrors()
        {
            var symb = new Decay();
            new Marquardt(symb).Run();
            // Same seeded data as symb, with both gradient settings switched to EGradient.Hess, so
            // the two runs differ only there.
            var hess = new Decay { Mode = EGradient.Hess, Mods = EGradient.Hess };
            new Marquardt(hess).Run();
            for (int i = 0; i < 2; i++)
            {
                // Estimates must agree to 3 decimals, and standard errors must agree within a
                // factor of 1.25 in either direction.
                Assert.Equal(symb.Pest[i], hess.Pest[i], 3);
                Assert.InRange(hess.Sest[i] / symb.Sest[i], 0.8, 1.25);
            }
            Assert.InRange(symb.Corr[0, 1], -1, 1);
            // Degrees of freedom: 12 observations minus 2 parameters gives 10.
            Assert.Equal(symb.Nobs - symb.Npar, symb.Df);
        }

        [Fact]
        public void APriorPullsTheEstimateTowardsThePopulationValue()
        {
            var free = new Decay();
            new Nelder(free).Run();
            var bayes = new Decay(bayes: true);
            new Nelder(bayes).Run();
            // The Bayesian run must land A closer to 12. PSS must be positive there and exactly 0
            // without the prior. The prior must also shrink A's standard error.
            Assert.True(Math.Abs(bayes.Pest[0] - 12) < Math.Abs(free.Pest[0] - 12));
            Assert.True(bayes.PSS > 0);
            Assert.Equal(0, free.PSS);
            Assert.True(bayes.Sest[0] < free.Sest[0]);
        }

        [Fact]
        public void AnOutputHandlerCanAbortTheRun()
        {
            var m = new Decay();
            var algo = new Rosenbrock(m);
            // The handler asks to abort at the first output event, so the run must stop after one
            // iteration, though the model has already been simulated more than once by then.
            algo.OutputEvent += (FitAlgorithm a, ref bool abort) => abort = true;
            algo.Run();
            Assert.Equal(1, algo.Iterations);
            Assert.True(m.WSS > 0 && algo.Simulations > 1);
        }

        [Fact]
        public void ProportionalWeightingUsesTheObservationAsSD()
        {
            // All 12 observations get proportional weighting.
            var m = new Decay { Ywme = Enumerable.Repeat(EWeighting.Proportional, 12).ToArray() };
            new Simplex(m).Run();
            // Each SD must equal |Yobs| to 12 decimals.
            for (int i = 0; i < m.Nobs; i++)
                Assert.Equal(Math.Abs(m.Yobs[i]), m.Ystd[i], 12);
            // WSS must be the sum of squared relative residuals; for example, y = 5 and Yest = 4.5
            // contribute ((5 − 4.5)/5)² = 0.01.
            Assert.Equal(m.Yobs.Select((y, i) => Math.Pow((y - m.Yest[i]) / y, 2)).Sum(), m.WSS, 9);
        }
    }
}
