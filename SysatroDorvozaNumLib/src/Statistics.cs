using System;

namespace Sysatro.Dorvoza.NumLib.Statistics
{
    /// <summary>
    /// Straight-line least-squares fit y = A + B·x, weighted by 1/sig² when standard deviations
    /// are given.
    /// </summary>
    public class LinReg
    {
        public double A;                // intercept
        public double B;                // slope
        public double UncertaintyOfA;   // standard error of A
        public double UncertaintyOfB;   // standard error of B
        public double ChiSquare;        // (weighted) residual sum of squares

        public void fit(double[] x, double[] y, double[] sig)
        {
            int n = x.Length;
            double s = 0, sx = 0, sy = 0;
            for (int i = 0; i < n; i++)
            {
                double w = sig == null ? 1.0 : 1.0 / (sig[i] * sig[i]);
                s += w; sx += x[i] * w; sy += y[i] * w;
            }
            double sxoss = sx / s, st2 = 0;
            B = 0;
            for (int i = 0; i < n; i++)
            {
                double t = (x[i] - sxoss) / (sig == null ? 1.0 : sig[i]);
                st2 += t * t;
                B += t * y[i] / (sig == null ? 1.0 : sig[i]);
            }
            B /= st2;
            A = (sy - sx * B) / s;
            UncertaintyOfA = Math.Sqrt((1.0 + sx * sx / (s * st2)) / s);
            UncertaintyOfB = Math.Sqrt(1.0 / st2);
            ChiSquare = 0;
            for (int i = 0; i < n; i++)
            {
                double r = (y[i] - A - B * x[i]) / (sig == null ? 1.0 : sig[i]);
                ChiSquare += r * r;
            }
            // Without given deviations the errors are scaled by the residual scatter (n - 2 df).
            if (sig == null && n > 2)
            {
                double sigdat = Math.Sqrt(ChiSquare / (n - 2));
                UncertaintyOfA *= sigdat;
                UncertaintyOfB *= sigdat;
            }
        }
    }

    /// <summary>
    /// Pearson's correlation coefficient R of two samples and its square R2.
    /// </summary>
    public class Correlation
    {
        public double R;
        public double R2;

        public void pearsn(double[] x, double[] y)
        {
            int n = x.Length;
            double ax = 0, ay = 0;
            for (int i = 0; i < n; i++) { ax += x[i]; ay += y[i]; }
            ax /= n; ay /= n;
            double sxx = 0, syy = 0, sxy = 0;
            for (int i = 0; i < n; i++)
            {
                double xt = x[i] - ax, yt = y[i] - ay;
                sxx += xt * xt; syy += yt * yt; sxy += xt * yt;
            }
            R = sxy / (Math.Sqrt(sxx * syy) + 1e-20);
            R2 = R * R;
        }
    }
}
