using MathNet.Numerics.Distributions;

namespace Sysatro.Dorvoza.NumLib
{
    /// <summary>
    /// Critical values of statistical distributions.
    /// </summary>
    public static class Distributions
    {
        /// <summary>
        /// Upper critical value of Student's t: the t for which P(T > t) = p with df degrees of
        /// freedom, e.g. p 0.025 and df 10 give 2.228. Without degrees of freedom (df 0) the
        /// normal distribution is the limit, giving 1.960 for p 0.025.
        /// </summary>
        public static double tCrit(double p, int df)
        {
            if (df <= 0)
                return Normal.InvCDF(0.0, 1.0, 1.0 - p);
            return StudentT.InvCDF(0.0, 1.0, df, 1.0 - p);
        }
    }
}
