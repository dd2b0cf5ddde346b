using MathNet.Numerics;
using MathNet.Numerics.LinearAlgebra;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Sysatro.Dorvoza.PolExp
{
    /// <summary>
    /// Analytic mammillary model: central compartment 1 (V1, k10) with up to three peripheral
    /// compartments n = 2..4 (k1n, kn1, kn0). A dose is a bolus (IN), a zero-order infusion over Tinf
    /// (IF, IFS, Recorded) or a first-order absorption (EV: ka, lag t0, bioavailability F); MWR converts
    /// dose into amount. A regimen is a loading dose LDose (route LRoa) and then Dose (route Roa) every
    /// Tint, Ndos doses in all, from Tnul. Concentrations are above the baseline Cb, which the caller
    /// adds. The model has no binding, so the free and the total concentration are the same.
    /// </summary>
    public class PolyExp
    {
        public int Nc;                 // number of peripheral compartments
        public bool isValid;
        public double k10, k12, k21, k13, k31, k14, k41, k20, k30, k40, kelm, kelr;
        public double ka, t0, F = 1, Cb, V1, Vmax, Vb, MWR = 1;
        public double CL10, CL20, CL30, CL40;
        public double[] L;             // disposition rate constants, one per compartment

        public ERoa Roa = ERoa.IN, LRoa = ERoa.IN;
        public ELTarget LTarget;
        public EMTarget MTarget, STarget;
        public double CminT, CmaxT, CaveT, TintT;   // targets: trough, peak, average, fixed interval

        public double LDose, Dose, Tnul, Tinf, Tint;
        public int Ndos;
        public double pSS = 99;        // % of steady state that ends CalcNdos
        public int Nmax = 200;

        public Profile ProfileN = new Profile();   // interval after Ndos doses
        public Profile ProfileS = new Profile();   // steady state

        private List<int> comps;       // compartment numbers, central first
        private double[][] coef;       // amount in compartment c after a unit bolus: Σ coef[c][j]·exp(-L[j]·t)
        private double[] vol;
        private double[] a;            // concentration coefficients of the compartment in use

        private double K1(int n) { return n == 2 ? k12 : n == 3 ? k13 : k14; }
        private double Kn1(int n) { return n == 2 ? k21 : n == 3 ? k31 : k41; }
        private double Kn0(int n) { return n == 2 ? k20 : n == 3 ? k30 : k40; }

        /// <summary>Disposition constants, unit-bolus coefficients, clearances and Vb = CL/λz from the rates.</summary>
        public void UpdateModel()
        {
            if (!(V1 > 0))
                throw new InvalidOperationException("The central volume must be positive.");
            comps = new List<int> { 1 };
            for (int n = 2; n <= 4; n++)
                if (n <= 1 + Nc || K1(n) > 0 || Kn1(n) > 0) comps.Add(n);
            int m = comps.Count;
            var k = Matrix<double>.Build.Dense(m, m);
            k[0, 0] = -k10;
            vol = new double[m];
            vol[0] = V1;
            for (int i = 1; i < m; i++)
            {
                int n = comps[i];
                k[0, 0] -= K1(n); k[0, i] = Kn1(n); k[i, 0] = K1(n); k[i, i] = -(Kn1(n) + Kn0(n));
                vol[i] = Kn1(n) > 0 ? V1 * K1(n) / Kn1(n) : V1;
            }
            var evd = k.Evd();
            L = evd.EigenValues.Select(c => -c.Real).ToArray();
            var w = evd.EigenVectors.Solve(Vector<double>.Build.Dense(m, i => i == 0 ? 1 : 0));
            coef = Enumerable.Range(0, m).Select(c => Enumerable.Range(0, m).Select(j => evd.EigenVectors[c, j] * w[j]).ToArray()).ToArray();
            CL10 = k10 * V1;
            CL20 = CL30 = CL40 = 0;
            for (int i = 1; i < m; i++)
            {
                double cl = Kn0(comps[i]) * vol[i];
                if (comps[i] == 2) CL20 = cl; else if (comps[i] == 3) CL30 = cl; else CL40 = cl;
            }
            double lz = L.Where(l => l > 1e-12).DefaultIfEmpty(0).Min();
            Vb = lz > 0 ? (CL10 + CL20 + CL30 + CL40) / lz : 0;
        }

        private void Use(int idx)
        {
            if (coef == null) UpdateModel();
            int c = comps.IndexOf(idx);
            if (c < 0)
                throw new ArgumentException("Compartment " + idx + " is not part of the model.");
            a = coef[c].Select(v => v * MWR / vol[c]).ToArray();
        }

        private static bool IsInfusion(ERoa roa) { return roa == ERoa.IF || roa == ERoa.IFS || roa == ERoa.Recorded; }

        /// <summary>Time after a dose from which its curve is a plain sum of exponentials.</summary>
        private double Tend(ERoa roa) { return roa == ERoa.EV ? t0 : IsInfusion(roa) && Tinf > 0 ? Tinf : 0; }

        private static double Phi(double x, double t) { return x == 0 ? t : -Math.Exp(-x * t) / x + 1 / x; }

        private double Kab(int j) { return Math.Abs(ka - L[j]) < 1e-9 * ka ? ka * (1 + 1e-7) : ka; }

        /// <summary>Concentration t after a unit dose by route roa (sum over doses k·tau ahead when tau &gt; 0).</summary>
        private double Unit(ERoa roa, double t, double tau = 0)
        {
            if (t < 0) return 0;
            double c = 0;
            bool inf = IsInfusion(roa) && Tinf > 0;
            for (int j = 0; j < a.Length; j++)
            {
                if (a[j] == 0) continue;
                Func<double, double> g = x => tau > 0 ? 1 / (1 - Math.Exp(-x * tau)) : 1;
                if (roa == ERoa.EV)
                {
                    double s = t - t0, kj = Kab(j);
                    if (s >= 0) c += F * a[j] * kj / (kj - L[j]) * (Math.Exp(-L[j] * s) * g(L[j]) - Math.Exp(-kj * s) * g(kj));
                }
                else if (inf && t < Tinf)
                    c += a[j] * Phi(L[j], t) / Tinf;
                else if (inf)
                    c += a[j] * Phi(L[j], Tinf) / Tinf * Math.Exp(-L[j] * (t - Tinf)) * g(L[j]);
                else
                    c += a[j] * Math.Exp(-L[j] * t) * g(L[j]);
            }
            return c;
        }

        /// <summary>Steady state of unit doses every tau, at time s after a dose.</summary>
        private double Css(ERoa roa, double s, double tau)
        {
            double c = 0, te = Tend(roa);
            int k = 0;
            for (; s + k * tau < te; k++) c += Unit(roa, s + k * tau);
            return c + Unit(roa, s + k * tau, tau);
        }

        private double First { get { return LDose > 0 ? LDose : Dose; } }

        /// <summary>Concentration t after Tnul of the first n doses of the regimen (all doses when n is 0).</summary>
        private double RegConc(double t, int n)
        {
            double c = 0;
            for (int k = 0; (n <= 0 || k < n) && (k == 0 || Tint > 0) && k * Tint <= t; k++)
                c += k == 0 ? First * Unit(LRoa, t) : Dose * Unit(Roa, t - k * Tint);
            return c;
        }

        /// <summary>
        /// Concentration in compartment idx at time t of the regimen starting at tnul; with pred only
        /// its first dose counts.
        /// </summary>
        public double Conc(double t, double tnul, int idx, bool free = false, bool pred = false)
        {
            Use(idx);
            return pred ? First * Unit(LRoa, t - tnul) : RegConc(t - tnul, Ndos);
        }

        /// <summary>Maximum, minimum and their times of f on [0, tau]: grid, then golden section.</summary>
        private static void Extremes(Func<double, double> f, double tau, out double tmax, out double cmax, out double tmin, out double cmin)
        {
            const int N = 200;
            double[] y = Enumerable.Range(0, N + 1).Select(i => f(tau * i / N)).ToArray();
            Func<int, int, double> refine = (i, sign) =>
            {
                double lo = tau * Math.Max(i - 1, 0) / N, hi = tau * Math.Min(i + 1, N) / N, r = (Math.Sqrt(5) - 1) / 2;
                for (int it = 0; it < 40; it++)
                {
                    double x1 = hi - r * (hi - lo), x2 = lo + r * (hi - lo);
                    if (sign * f(x1) > sign * f(x2)) hi = x2; else lo = x1;
                }
                double x = (lo + hi) / 2, e = tau * i / N;
                return sign * f(x) > sign * y[i] ? x : e;
            };
            int imax = Array.IndexOf(y, y.Max()), imin = Array.IndexOf(y, y.Min());
            tmax = refine(imax, 1); cmax = f(tmax);
            tmin = refine(imin, -1); cmin = f(tmin);
        }

        private void Fill(Profile p, Func<double, double> f, double ttop, double tdal, double cdap, double te)
        {
            Extremes(f, Tint, out p.Tmax, out p.Cmax, out p.Tmin, out p.Cmin);
            p.Ttop = ttop + (IsInfusion(Roa) ? Tinf : 0);
            p.Tdal = tdal;
            p.Ctop = f(Math.Min(Math.Max(p.Ttop, 0), Tint));
            p.Cdal = f(Math.Min(Math.Max(Tint + tdal, 0), Tint));
            p.Cdap = cdap;
            double b = Math.Min(te, Tint);
            p.Auc = (b > 0 ? Integrate.OnClosedInterval(f, 0, b) : 0) + Integrate.OnClosedInterval(f, b, Tint);
            p.Cave = p.Auc / Tint;
        }

        /// <summary>
        /// ProfileN (the interval of dose Ndos) and ProfileS (steady state): peak, trough and their
        /// times, the levels at ttop after the dose (after the end of an infusion) and tdal before the
        /// next one, the AUC and average over the interval; ProfileN.pSS is its trough in % of the
        /// steady-state one.
        /// </summary>
        public void CalcProf(double ttop, double tdal, int idx, bool free)
        {
            Use(idx);
            if (!(Tint > 0))
                throw new InvalidOperationException("The dosing interval must be positive.");
            int n = Math.Max(Ndos, 1);
            double te = Tend(Roa);
            Fill(ProfileS, s => Dose * Css(Roa, s, Tint), ttop, tdal, 0, te);
            ProfileS.Cdap = ProfileS.Cdal;
            ProfileS.pSS = 100;
            Fill(ProfileN, s => RegConc((n - 1) * Tint + s, n), ttop, tdal,
                 n > 1 ? RegConc((n - 1) * Tint + tdal, n - 1) : 0, n == 1 ? Tend(LRoa) : te);
            ProfileN.pSS = ProfileS.Cmin > 0 ? ProfileN.Cmin / ProfileS.Cmin * 100 : 0;
        }

        /// <summary>
        /// Number of doses (at least 2) after which the trough is within (100 - pSS)% of the
        /// steady-state trough; false when Nmax doses don't get there.
        /// </summary>
        public bool CalcNdos(int idx)
        {
            Use(idx);
            double cs = Dose * Css(Roa, Tint, Tint);
            for (int n = 2; n <= Nmax; n++)
                if (Math.Abs(RegConc(n * Tint, n) - cs) / cs < (100 - pSS) / 100)
                {
                    Ndos = n;
                    return true;
                }
            return false;
        }

        /// <summary>
        /// Regimen for the targets: MIN_MAX sets interval and dose so that the steady-state trough and
        /// peak are CminT and CmaxT; AVE_MIN and AVE_MAX keep the average at CaveT with the trough at
        /// CminT or the peak at CmaxT; AVE_AUTO takes the shorter of those two intervals; the
        /// *_TINT targets keep the interval TintT and fit the trough, peak or average alone. The
        /// loading dose brings the first interval to the steady-state peak (MAX), trough (MIN), the
        /// smaller of both (AUTO, OPTIMAL) or is the maintenance dose (NONE). For the Recorded route
        /// there are no targets: the interval and infusion time become the terminal half-life, of a
        /// unit dose when no dose is set.
        /// </summary>
        public void CalcReg(int idx, bool free)
        {
            Use(idx);
            Tnul = 0;
            if (Roa == ERoa.Recorded)
            {
                Tinf = Tint = Math.Log(2) / L.Where(l => l > 1e-12).Min();
                if (!(Dose > 0)) Dose = 1;
                return;
            }
            STarget = MTarget;
            double fix = TintT > 0 ? TintT : Tint;
            switch (MTarget)
            {
                case EMTarget.MIN_MAX:
                    Tint = Solve(u => u.Cmax / u.Cmin, CmaxT / CminT); Dose = CminT / SS(Tint).Cmin; break;
                case EMTarget.AVE_MIN:
                    Tint = Solve(u => u.Cave / u.Cmin, CaveT / CminT); Dose = CaveT / SS(Tint).Cave; break;
                case EMTarget.AVE_MAX:
                    Tint = Solve(u => u.Cmax / u.Cave, CmaxT / CaveT); Dose = CaveT / SS(Tint).Cave; break;
                case EMTarget.AVE_AUTO:
                    double t1 = Solve(u => u.Cave / u.Cmin, CaveT / CminT), t2 = Solve(u => u.Cmax / u.Cave, CmaxT / CaveT);
                    Tint = Math.Min(t1, t2); STarget = t1 <= t2 ? EMTarget.AVE_MIN : EMTarget.AVE_MAX;
                    Dose = CaveT / SS(Tint).Cave; break;
                case EMTarget.MIN_TINT:
                    Tint = fix; Dose = CminT / SS(Tint).Cmin; break;
                case EMTarget.MAX_TINT:
                    Tint = fix; Dose = CmaxT / SS(Tint).Cmax; break;
                default:
                    Tint = fix; Dose = CaveT / SS(Tint).Cave; break;
            }
            if (!(Tint > 0) || !(Dose > 0) || double.IsInfinity(Dose))
                throw new InvalidOperationException("The targets can't be reached.");

            // loading dose: first interval against the steady state, per unit dose
            var ss = SS(Tint);
            double peak1, trough1, tx, tn;
            Extremes(s => Unit(LRoa, s), Tint, out tx, out peak1, out tn, out trough1);
            double lmax = Dose * ss.Cmax / peak1, lmin = Dose * ss.Cmin / Unit(LRoa, Tint);
            switch (LTarget)
            {
                case ELTarget.MAX: LDose = lmax; break;
                case ELTarget.MIN: LDose = lmin; break;
                case ELTarget.NONE: LDose = Dose; break;
                default: LDose = Math.Min(lmax, lmin); break;
            }
            if (!CalcNdos(idx)) Ndos = Nmax;
            CalcProf(0.5, 0.0, idx, free);
        }

        private Profile SS(double tau)
        {
            var p = new Profile();
            Extremes(s => Css(Roa, s, tau), tau, out p.Tmax, out p.Cmax, out p.Tmin, out p.Cmin);
            p.Cave = F1(Roa) * a.Select((v, j) => v / L[j]).Sum() / tau;
            return p;
        }

        private double F1(ERoa roa) { return roa == ERoa.EV ? F : 1; }

        /// <summary>Interval at which ratio(steady-state unit profile) equals target (bisection on ln tau; the ratio grows with tau).</summary>
        private double Solve(Func<Profile, double> ratio, double target)
        {
            double lo = Math.Log(Math.Max(IsInfusion(Roa) ? Tinf * 1.000001 : 0, 1e-6 / L.Max())), hi = Math.Log(1e3 / L.Where(l => l > 1e-12).Min());
            Func<double, double> g = x => ratio(SS(Math.Exp(x))) - target;
            if (!(target > 1) || double.IsNaN(target) || g(lo) > 0 || !(g(hi) > 0))
                throw new InvalidOperationException("The targets can't be reached.");
            for (int it = 0; it < 80; it++)
            {
                double mid = (lo + hi) / 2;
                if (g(mid) > 0) hi = mid; else lo = mid;
            }
            return Math.Exp((lo + hi) / 2);
        }
    }
}
