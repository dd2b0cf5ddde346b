/*
 * Numeric helpers for gamma-shaped curves and gamma functions: a gamma-distribution density, the
 * regularized incomplete gamma integrals, and the log of the gamma function. incompletegamma and
 * incompletegammac call each other on complementary ranges of x and a, and both use lngamma for
 * the x^a·e^−x/Γ(a) prefactor.
 */
using System;
namespace Sysatro.Dorvoza.ModObj
{
    public static class SpecialFunc
    {
        /// <summary>
        /// Returns d·k·(kt)^n·e^(−kt)/n!, with n! taken from Stirling's formula plus a 1/(12n)
        /// term, and n=0 giving 1. Example: d=k=n=t=1 gives about 0.368. Above n=20 it folds e^n
        /// and n^n into (k·t·e/n)^n so the powers stay finite.
        /// </summary>
        public static double Gamma(double d, double k, double n, double t)
        {
            if (t <= 0)
                return 0;
            double n1, n2, n3;
            if (n <= 20)
            {
                n1 = d * k * Math.Pow(k * t, n);
                n2 = Math.Exp(-k * t);
                n3 = n == 0 ? 1 : Math.Sqrt(2 * Math.PI) * Math.Pow(n, n + 0.5) * Math.Exp(-n) * (1+ 1/(12*n));
            }
            else
            {
                n1 = d * k * Math.Pow(k * t* Math.Exp(1) / n, n);
                n2 = Math.Exp(-k * t);
                n3 = Math.Sqrt(2 * Math.PI) * Math.Pow(n, 0.5);
            }
            return n1 * n2 / n3;
        }

        /// <summary>
        /// Same as Gamma, except that for n above 20 there is no guard for t≤0.
        /// </summary>
        public static double GammaA(double d, double k, double n, double t)
        {
            if (n <= 20)
            {
                return Gamma(d, k, n, t);
            }
            else
            {
                var n1 = d * k * Math.Pow(k * t * Math.Exp(1) / n, n);
                var n2 = Math.Exp(-k * t);
                var n3 = Math.Sqrt(2 * Math.PI) * Math.Pow(n, 0.5);
                return n1 * n2 / n3;
            }
        }
        
        /// <summary>
        /// Lower regularized incomplete gamma P(a,x), summed as the series Σ x^k/((a+1)…(a+k)). It
        /// returns 0 for non-positive inputs.
        /// </summary>
        public static double incompletegamma(double a, double x)
        {
            double ans = 0;
            double ax = 0;
            double c = 0;
            double r = 0;

            ans = 0;
            if (x <= 0 | a <= 0)
            {
                 return ans;
            }
            // For x>1 and x>a, incompletegamma delegates to 1−Q. incompletegammac delegates back
            // only when x<1 or x<a, so the two functions never call each other in a loop.
            if (x > 1.0 & x > a)
            {
                 return 1 - incompletegammac(a, x);
            }

            //    
            // Compute  x**a * exp(-x) / gamma(a)  
            //
            ax = a * Math.Log(x) - x - lngamma(a, ref r);
            // A very negative log prefactor returns 0 instead of calling Exp.
            if (ax < -709.782712893384)
            {
                 return ans;
            }
            ax = System.Math.Exp(ax);

            //
            // power series
            //
            r = a;
            c = 1;
            ans = 1;
            do
            {
                r = r + 1;
                c = c * x / r;
                ans = ans + c;
            } while (c / ans > 1.0E-15);
            return ans * ax / a;
        }

        /// <summary>
        /// Upper regularized incomplete gamma Q(a,x), found by a continued fraction. It returns 1
        /// for non-positive inputs.
        /// </summary>
        public static double incompletegammac(double a, double x)
        {
            double EQZ = 0.0;
            double EPS = 0.0;
            double big = 0.0;
            double ans;
            double ax;
            double c;
            double yc;
            double r;
            double t;
            double y;
            double z;
            double pk;
            double qk;
            double kQm1;
            double kQm2;
            double A;
            double B;
            double sgngam = 0;

            EPS = 1.0E-15;
            big = 4.503599627370496E15;      // 0.5 * 2^53
            EQZ = 2.220446049250313E-16;     // 2^-52 

            if ((x <= 0 | a <= 0))
            {
                return 1.0;
            }
            if (x < 1 || x < a)
            {
                return 1 - incompletegamma(a, x);
            }
            // Compute  x**a * exp(-x) / gamma(a)  
            ax = a * Math.Log(x) - x - lngamma(a, ref sgngam);
            if (ax < -709.782712893384)
            {
                return 0.0;
            }
            ax = System.Math.Exp(ax);

            //
            // continued fraction
            //

            kQm1 = 1 - a;
            kQm2 = x + kQm1 + 1;
            yc = 1.0;
            B = x;
            y = x + 1;
            c = 0;
            z = kQm2 * x;
            ans = y / z;

            do
            {

                c = c + 1;
                kQm1 = kQm1 + 1;
                kQm2 = kQm2 + 2;
                pk = kQm1 * c;
                qk = kQm2 * y - yc * pk;
                A = z * kQm2 - B * pk;

                if (A != 0)
                {
                    r = qk / A;
                    t = Math.Abs((ans - r) / r);
                    ans = r;
                }
                else
                {
                    t = 1.0;
                }
                yc = y;
                y = qk;
                B = z;
                z = A;

                // When the numerator grows past big, all four recurrence terms are scaled down
                // together. Their ratio ans stays the same, and the terms do not overflow.
                if (Math.Abs(qk) > big)
                {
                    yc = yc * EQZ;
                    y = y * EQZ;
                    B = B * EQZ;
                    z = z * EQZ;
                }

            } while (t > EPS);
            return ans * ax;
        }

        /// <summary>
        /// Returns ln|Γ(x)| and writes the sign of Γ(x) to sgngam.
        /// </summary>
        public static double lngamma(double x, ref double sgngam)
        {
            double q;
            double z;
            double w;
            sgngam = 0;

            sgngam = 1;
            double lsp = Math.Log(2 * Math.PI);
            double llt = Math.Log(Math.PI);

            double p = 0;
            double numa;
            //
            if (x < -34.0)
            {
                // For x below −34 the reflection formula is used: the result comes from
                // lngamma(−x) and sin(π·z), where z is the distance of −x from the nearest
                // integer. The parity of floor(−x) sets the sign.
                q = (-x);
                w = lngamma(q, ref p);
                // Reduce to (0,1)       
                double p_int;
                p_int = (int)Math.Floor(q);
                if ((((int)Math.Round(p_int) % 2) == 0))
                {
                    sgngam = -1;
                }
                else
                {
                    sgngam = 1;
                }

                z = q - p_int;
                if (z > 0.5)
                {
                    p_int = p_int + 1;
                    z = p_int - q;
                }

                z = q * Math.Sin(Math.PI * z);


                return llt - Math.Log(z) - w;
            }

            if (x < 13.0)
            {

                z = 1;
                p = 0;
                double u = x;
                // u is shifted into [2,3), and the factors removed are kept in z. Example: x=5.5
                // gives z=4.5·3.5·2.5=39.375 with u=2.5. x=0.5 gives z=2/1.5 with u=2.5.
                while (u >= 3.0)
                {
                    p = p - 1;
                    u = x + p;
                    z = z * u;
                }
                while (u < 2.0)
                {
                    z = z / u;
                    p = p + 1;
                    u = x + p;
                }
                if (z < 0.0)
                {
                    sgngam = -1;
                    z = -z;
                }
                else
                {
                    sgngam = 1;
                }

                // Exactly 2 needs no rational term because ln Γ(2) is 0.
                if (u == 2.0)
                {
                    return Math.Log(z);
                }
                // x becomes the fractional offset u−2, which is what the rational approximation in
                // the next lines is evaluated at.
                p = p - 2;
                x = x + p;
                p = -853555.6642457654 + x * (-1.7217370082083966E6 + x * (-1.162370974927623E6 + x * (-331612.9927388712 + x * (-38801.631513463784 + x * (-1378.2515256912086)))));
                numa = -2.0188914143353277E6 + x * (-2.5325230717758294E6 + x * (-1.1393344436798252E6 + x * (-220528.59055385445 + x * (-17064.210665188115 + x * (-351.81570143652345 + x * 1.0)))));
                p = x * p / numa;
                return Math.Log(z) + p;

            }
            else
            {
                // For x≥13, Stirling's series is used. Above 1e8 the correction terms are left
                // out, and from 1000 upward a shorter three-term correction is used.
                q = (x - 0.5) * System.Math.Log(x) - x + 0.5 * lsp;
                if (x > 1.0E+8)
                {
                    return q;
                }

                p = 1 / (x * x);
                if (x >= 1000.0)
                {
                    q = q + (((60.0 / 75600.0) * p - 1.0 / 360.0) * p + 1.0 / 12.0) / x;
                }
                else
                {
                    double a = 8.116141674705084E-4;
                    a = -5.950619042843014E-4 + p * a;
                    a = 7.936503404577169E-4 + p * a;
                    a = -2.777777777300997E-3 + p * a;
                    a = 8.33333333333332E-2 + p * a;
                    q = q + a / x;
                }
                return q;
            }
        }
    }
}
