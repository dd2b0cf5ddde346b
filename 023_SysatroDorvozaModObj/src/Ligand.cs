/*
 * Computes free (unbound) fractions of a ligand binding to a protein, alone or competing with an
 * inhibitor for the same sites. Some overloads start from free amounts, others from totals. The
 * two-ligand total overload repeatedly calls the single-ligand total overload until both fractions
 * settle.
 */
using System;
using System.Linq;

namespace Sysatro.Dorvoza.ModObj
{
    /// <summary>
    /// Ligand binding functions derivation
    /// </summary>
    public static class Ligand
    {
        private const double tol = 1e-6;

        /// <summary>
        /// Fraction unbound from free Et, L, and Kd (unbinding problem)
        /// </summary>
        public static double FractionUnboundFromFree(double Et, double L, double Kd)
        {
            double n1 = 1.0;

            // Bound amount from the hyperbolic occupancy L/(Kd+L). Example: Et=1, L=1, Kd=1 gives
            // bound 0.5, total 1.5, fraction 0.667. A non-positive total leaves the fraction at 1.
            var n2 = L * Et / (Kd + L);
            var n3 = L + n2;

            if (n3 > 0.0)
                n1 = L / n3;

            return n1;
        }

        /// <summary>
        /// Fraction unbound by FPI or SD model (binding protein)
        /// </summary>
        public static double FractionUnbound(double Et, double Lt, double Kd)
        {
            var a = Et;
            var b = Et + Lt + Kd;
            var c = Lt;
            // Smaller root of Et·x² − b·x + Lt = 0, the occupied share of Et. L0 converts it back
            // to free ligand. Example: Et=Lt=Kd=1 gives L=0.382, L0=0.618, fraction 0.618.
            var L = (b - Math.Sqrt(b * b - 4 * a * c)) / (2 * a);
            var L0 = L * Kd / (1 - L);

            var n1 = 1.0;
            if (Lt > 0.0)
                n1 = L0 / Lt;

            return n1;
        }

        /// <summary>
        /// Fraction unbound in each equilibrium called by displacement function and numerical procedure
        /// </summary>
        public static Tuple<double, double> FractionUnboundFromFree(double Et, double L, double Kd, double I, double Ki)
        {
            double L0 = 1.0;
            double I0 = 1.0;

            // Each ligand's constant is raised by the other's presence, as in competitive binding.
            var _Kd = Kd * (1 + I / Ki);
            var _Ki = Ki * (1 + L / Kd);

            var L_t = Et * L / (_Kd + L);
            var I_t = Et * I / (_Ki + I);

            var Lt = L + L_t;
            var It = I + I_t;

            if (Lt > 0.0)
                L0 = L / Lt;

            if (It > 0.0)
                I0 = I / It;

            return new Tuple<double, double>(L0, I0);
        }

        public static Tuple<double, double> FractionUnbound(double Et, double Lt, double Kd, double It, double Ki)
        {
            var L0 = FractionUnbound(Et, Lt, Kd);
            var I0 = FractionUnbound(Et, It, Ki);
            // Each round rescales both constants from the other species' current free amount. It
            // stops after ten rounds or when both relative changes fall below tol.
            for (int i = 0; i < 10; i++)
            {
                var L_t = L0 * Lt;
                var I_t = I0 * It;

                var _Kd = Kd * (1 + I_t / Ki);
                var _Ki = Ki * (1 + L_t / Kd);

                var _L0 = L0;
                var _I0 = I0;

                L0 = FractionUnbound(Et, Lt, _Kd);
                I0 = FractionUnbound(Et, It, _Ki);
                if (IsAccurate(_L0, L0) && IsAccurate(_I0, I0))
                {
                    break;
                }
            }

            return new Tuple<double, double>(L0, I0);
        }

        private static bool IsAccurate(double v1, double v2)
        {
            // A zero new value counts as converged, which avoids dividing by zero.
            if (v2 == 0.0) return true;
            return Math.Abs((v1 - v2) / v2) < tol;
        }
    }
}
