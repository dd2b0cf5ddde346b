/*
 * Checks the PolyExp calculator against closed-form pharmacokinetic results: a one-compartment
 * bolus regimen sized to min/max targets, single-dose curves after oral absorption with lag and
 * after infusion, the hybrid rates of a two-compartment model, and the refusal of bad input. Each
 * test sets inputs as properties and calls UpdateModel before reading any derived value or calling
 * CalcReg or Conc.
 */
using System;
using Sysatro.Dorvoza.PolExp;
using Xunit;

namespace Dorvoza.Fit.Tests
{
    public class PolyExpTests
    {
        // One compartment, bolus: tau = ln(Cmax/Cmin)/k, D = V·(Cmax - Cmin), loading dose to the peak V·Cmax.
        [Fact]
        public void MinMaxRegimenOfOneCompartmentBolusMatchesTheClosedForm()
        {
            // With CminT 2 and CmaxT 8 the ratio is 4, so tau = ln 4 / 0.1 ≈ 13.863 h, D = 10·(8 −
            // 2) = 60 and the loading dose is 10·8 = 80.
            var p = new PolyExp { V1 = 10, k10 = 0.1, CminT = 2, CmaxT = 8, MTarget = EMTarget.MinMax, LTarget = ELTarget.Vmax };
            p.UpdateModel();
            p.CalcReg(1, false);
            Assert.Equal(Math.Log(4) / 0.1, p.Tint, 3);
            Assert.Equal(60, p.Dose, 2);
            Assert.Equal(80, p.LDose, 2);
            Assert.Equal(2, p.Ndos);
            Assert.Equal(2, p.ProfileS.Cmin, 3);
            Assert.Equal(8, p.ProfileS.Cmax, 3);
            // Average level is D/(V·k)/tau = 60/1/13.863 ≈ 4.328.
            Assert.Equal(60 / (10 * 0.1) / p.Tint, p.ProfileS.Cave, 3);
        }

        // Single doses: Bateman function for absorption with lag, and the infusion curve.
        [Fact]
        public void ConcentrationFollowsTheClosedFormOfEachRoute()
        {
            var p = new PolyExp { V1 = 20, k10 = 0.2, ka = 1.5, t0 = 0.5, F = 0.6, Roa = ERoa.EV, LRoa = ERoa.EV, Dose = 100, Ndos = 1 };
            p.UpdateModel();
            // Time since the lag ended: 3 h − 0.5 h = 2.5 h.
            double s = 3 - 0.5;
            Assert.Equal(0.6 * 100 / 20 * 1.5 / (1.5 - 0.2) * (Math.Exp(-0.2 * s) - Math.Exp(-1.5 * s)), p.Conc(3, 0, 1), 9);
            // At 0.4 h the lag of 0.5 h has not passed, so the level is exactly zero.
            Assert.Equal(0, p.Conc(0.4, 0, 1));

            p.Roa = p.LRoa = ERoa.IV_INF;
            p.Tinf = 2;
            // Plateau level of the infusion: rate 100/2 = 50 divided by clearance 20·0.2 = 4 gives
            // 12.5.
            double r = 100 / 2.0 / (20 * 0.2);
            Assert.Equal(r * (1 - Math.Exp(-0.2 * 1)), p.Conc(1, 0, 1), 9);
            // At 5 h the 2 h infusion is over, and the level reached at 2 h has decayed for a
            // further 3 h.
            Assert.Equal(r * (1 - Math.Exp(-0.2 * 2)) * Math.Exp(-0.2 * 3), p.Conc(5, 0, 1), 9);
        }

        // Two compartments: hybrid rate constants and Vb = CL/beta.
        [Fact]
        public void TwoCompartmentRatesAreTheRootsOfTheCharacteristicEquation()
        {
            var p = new PolyExp { V1 = 10, k10 = 0.1, k12 = 0.3, k21 = 0.15, Nc = 1 };
            p.UpdateModel();
            // Sum and product of the characteristic equation: b = 0.55, c = k10·k21 = 0.015.
            double b = 0.1 + 0.3 + 0.15, c = 0.1 * 0.15;
            double alpha = (b + Math.Sqrt(b * b - 4 * c)) / 2, beta = (b - Math.Sqrt(b * b - 4 * c)) / 2;
            // Sorting first means the test does not depend on the order in which L holds the two
            // rates.
            Array.Sort(p.L);
            Assert.Equal(beta, p.L[0], 9);
            Assert.Equal(alpha, p.L[1], 9);
            // CL10 = V1·k10 = 10·0.1 = 1.
            Assert.Equal(1.0, p.CL10, 9);
            Assert.Equal(1.0 / beta, p.Vb, 6);
        }

        [Fact]
        public void UnreachableTargetsAndAMissingCompartmentAreRefused()
        {
            // CminT above CmaxT cannot be met by any dosing interval.
            var p = new PolyExp { V1 = 10, k10 = 0.1, CminT = 8, CmaxT = 2, MTarget = EMTarget.MinMax };
            p.UpdateModel();
            Assert.Throws<InvalidOperationException>(() => p.CalcReg(1, false));
            Assert.Throws<ArgumentException>(() => p.Conc(1, 0, 2));
            // V1 is left unset here.
            Assert.Throws<InvalidOperationException>(() => new PolyExp { k10 = 0.1 }.UpdateModel());
        }
    }
}
