using MathNet.Numerics.LinearAlgebra;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace Sysatro.Dorvoza.NumLib.Fitting
{
  /// <summary>
  /// Derivatives: Symb takes symmetric differences of the predictions and builds the scoring matrix
  /// from them; Hess differentiates the objective itself twice.
  /// </summary>
  public enum EGradient { Symb, Hess }

  /// <summary>
  /// Weighting of an observed variable: None takes the SD from Calc_SD at the observed value;
  /// Classical weights by 1/y and Proportional by 1/y² of the observation, so a zero observation
  /// can't be used. The SD of a log-distributed observation is taken relative to its value.
  /// </summary>
  public enum EWeighting { None, Classical, Proportional }

  public delegate void FitOutput(FitAlgorithm algo, ref bool abort);

  /// <summary>
  /// A fit problem: observations, parameters with optional priors, and the objective
  /// Σ((y-ŷ)/sd)² (+ Σ ln sd² when Shrink) + the prior penalty. Positive and log-distributed
  /// parameters are searched on a log scale, log-distributed observations on a log scale too.
  /// </summary>
  public abstract class FitModel
  {
    public int Npar, Nobs;
    public double[] Pest, Ppop, Spop, Sest;
    public double[] Xobs, Yobs, Yest, Ystd, Ywht;
    public bool[] Ylog, Plog, Ppos, Pwss, Pbay;
    public string[] Pstr, Yvar;
    public EWeighting[] Ywme;
    public double[,] Porr, Corr, Covr;
    public bool Bayes, PorrBayes, Shrink, KinPop;
    public EGradient Mode = EGradient.Symb, Mods = EGradient.Symb;

    /// <summary>Statistics of the last Finish: sums of squares, fit quality and information criteria.</summary>
    public double AIC, LL, RMS, WSS, OSS, PSS, TSS, RR, SW, SY, SYY, LCN;
    public int Df;
    public int Simulations;

    private bool[] qlog;
    private FitModel[] clones;

    /// <summary>
    /// Allocates the result arrays once the inputs are filled; with calc the statistics at the
    /// current estimates are computed as well.
    /// </summary>
    public void Initialize(bool calc)
    {
      Yest = new double[Nobs]; Ystd = new double[Nobs]; Ywht = new double[Nobs];
      Sest = new double[Npar]; Corr = new double[Npar, Npar]; Covr = new double[Npar, Npar];
      Ywme = Ywme ?? new EWeighting[Nobs];
      if (calc) Finish(Start());
    }

    public virtual FitModel Clone()
    {
      var m = (FitModel)MemberwiseClone();
      m.Pest = (double[])Pest.Clone(); m.Yest = new double[Nobs]; m.Ystd = new double[Nobs]; m.Ywht = new double[Nobs];
      m.clones = null;
      return m;
    }

    public virtual void Update_Model() { }
    public virtual void Set_Parm(int i, double value) { Pest[i] = value; }
    public abstract double Calc_Yest(double? t = null);
    public virtual double Calc_SD(int i, double Y) { return 1; }
    public virtual double Calc_SDD(int i, double Y) { return 0; }
    public virtual double Get_FactorSD(int i) { return 1; }

    /// <summary>Search vector of the current estimates; fixes which parameters go on a log scale.</summary>
    public double[] Start()
    {
      if (Nobs == 0) throw new InvalidOperationException("There are no observations to fit.");
      if (Npar == 0) throw new InvalidOperationException("There are no parameters to fit.");
      qlog = Enumerable.Range(0, Npar).Select(i => (Plog[i] || Ppos[i]) && Pest[i] > 0).ToArray();
      return Enumerable.Range(0, Npar).Select(i => qlog[i] ? Math.Log(Pest[i]) : Pest[i]).ToArray();
    }

    /// <summary>Default first step of a search along each coordinate.</summary>
    public double[] Steps(double[] q)
    {
      return q.Select((v, i) => qlog[i] ? 0.1 : (v == 0 ? 0.1 : 0.1 * Math.Abs(v))).ToArray();
    }

    private double Parm(double[] q, int i)
    {
      return qlog[i] ? Math.Exp(q[i]) : (Ppos[i] ? Math.Max(q[i], 0) : q[i]);
    }

    /// <summary>Transformed observation, prediction and SD of each observation at q.</summary>
    private void Eval(double[] q, double[] yt, double[] mu, double[] sd)
    {
      for (int i = 0; i < Npar; i++) Set_Parm(i, Parm(q, i));
      Calc_Yest();
      Simulations++;
      for (int i = 0; i < Nobs; i++)
      {
        double y = Yobs[i], yhat = Yest[i];
        double s = Ywme[i] == EWeighting.Classical ? Math.Sqrt(Math.Abs(y))
                 : Ywme[i] == EWeighting.Proportional ? Math.Abs(y) : Calc_SD(i, y);
        if (!(s > 0)) s = 1; // an observation without an SD gets unit weight
        Ystd[i] = s;
        yt[i] = Ylog[i] ? Math.Log(y) : y;
        mu[i] = Ylog[i] ? Math.Log(yhat) : yhat;
        sd[i] = Ylog[i] ? s / Math.Abs(y) : s;
      }
    }

    /// <summary>Prior deviations z (in SDs) and dz/dq; zero where a parameter has no prior.</summary>
    private void Prior(double[] q, double[] z, double[] dz)
    {
      for (int i = 0; i < Npar; i++)
      {
        z[i] = dz[i] = 0;
        if (!Bayes || !Pbay[i] || !(Spop[i] > 0)) continue;
        double p = Parm(q, i);
        if (Plog[i] && p > 0 && Ppop[i] > 0)
        {
          double w = Math.Sqrt(Math.Log(1 + Spop[i] * Spop[i] / (Ppop[i] * Ppop[i])));
          z[i] = (Math.Log(p) - Math.Log(Ppop[i])) / w; dz[i] = (qlog[i] ? 1 : 1 / p) / w;
        }
        else { z[i] = (p - Ppop[i]) / Spop[i]; dz[i] = (qlog[i] ? p : 1) / Spop[i]; }
      }
    }

    private Matrix<double> PorrInverse()
    {
      var r = Matrix<double>.Build.DenseIdentity(Npar);
      if (PorrBayes) for (int i = 0; i < Npar; i++) for (int j = 0; j < Npar; j++) if (i != j) r[i, j] = Porr[i, j];
      return r.Inverse();
    }

    /// <summary>The objective at q (infinity where it can't be computed); this is what the algorithms minimize.</summary>
    public double Objective(double[] q)
    {
      double[] yt = new double[Nobs], mu = new double[Nobs], sd = new double[Nobs];
      Eval(q, yt, mu, sd);
      double f = Sums(q, yt, mu, sd, false);
      return double.IsNaN(f) ? double.PositiveInfinity : f;
    }

    private double Sums(double[] q, double[] yt, double[] mu, double[] sd, bool stats)
    {
      double wss = 0, lsd = 0, oss = 0, sw = 0, sy = 0, syy = 0;
      for (int i = 0; i < Nobs; i++)
      {
        double r = (yt[i] - mu[i]) / sd[i], w = 1 / (sd[i] * sd[i]);
        wss += r * r; lsd += 2 * Math.Log(sd[i]); oss += (Yobs[i] - Yest[i]) * (Yobs[i] - Yest[i]);
        sw += w; sy += w * yt[i]; syy += w * yt[i] * yt[i];
        if (stats) Ywht[i] = w;
      }
      double[] z = new double[Npar], dz = new double[Npar];
      Prior(q, z, dz);
      var zv = Vector<double>.Build.DenseOfArray(z);
      double pss = z.Any(v => v != 0) ? zv * (PorrInverse() * zv) : 0;
      double obj = wss + pss + (Shrink ? lsd : 0);
      if (stats)
      {
        WSS = wss; PSS = pss; OSS = obj; SW = sw; SY = sy; SYY = syy;
        TSS = syy - sy * sy / sw; RR = TSS > 0 ? 1 - wss / TSS : 0;
        Df = Nobs - Npar; RMS = Df > 0 ? Math.Sqrt(wss / Df) : 0;
        LL = -0.5 * (Nobs * Math.Log(2 * Math.PI) + lsd + wss);
        AIC = 2 * Npar - 2 * LL;
      }
      return obj;
    }

    /// <summary>
    /// Gradient g of the objective and the matrix a that approximates its second derivatives: with
    /// Symb the scoring matrix 2·J'J + 4·Js'Js (+ prior), with Hess the differenced Hessian.
    /// </summary>
    public void Derivatives(double[] q, EGradient mode, bool parallel, out double[] g, out Matrix<double> a)
    {
      int n = Npar;
      double[] h = q.Select((v, i) => 1e-4 * Math.Max(Math.Abs(v), qlog[i] ? 1 : 1e-2)).ToArray();
      g = new double[n];
      a = Matrix<double>.Build.Dense(n, n);
      if (mode == EGradient.Hess)
      {
        double f0 = Objective(q);
        Func<int, int, double, double, double> fx = (i, j, si, sj) =>
        { var x = (double[])q.Clone(); x[i] += si * h[i]; x[j] += sj * h[j]; return Objective(x); };
        for (int i = 0; i < n; i++)
        {
          double fp = fx(i, i, 1, 0), fm = fx(i, i, -1, 0);
          g[i] = (fp - fm) / (2 * h[i]);
          a[i, i] = (fp - 2 * f0 + fm) / (h[i] * h[i]);
          for (int j = 0; j < i; j++)
            a[i, j] = a[j, i] = (fx(i, j, 1, 1) - fx(i, j, 1, -1) - fx(i, j, -1, 1) + fx(i, j, -1, -1)) / (4 * h[i] * h[j]);
        }
        Objective(q);
        return;
      }
      double[] yt = new double[Nobs], mu = new double[Nobs], sd = new double[Nobs];
      var dmu = new double[n][]; var dls = new double[n][];
      Action<int, FitModel> column = (j, m) =>
      {
        double[] yp = new double[Nobs], mp = new double[Nobs], sp = new double[Nobs], mm = new double[Nobs], sm = new double[Nobs];
        var x = (double[])q.Clone(); x[j] += h[j]; m.Eval(x, yp, mp, sp);
        x[j] = q[j] - h[j]; m.Eval(x, yp, mm, sm);
        dmu[j] = new double[Nobs]; dls[j] = new double[Nobs];
        for (int i = 0; i < Nobs; i++)
        {
          dmu[j][i] = (mp[i] - mm[i]) / (2 * h[j]);
          dls[j][i] = (Math.Log(sp[i]) - Math.Log(sm[i])) / (2 * h[j]);
        }
      };
      if (parallel)
      {
        if (clones == null) clones = Enumerable.Range(0, n).Select(j => { var c = Clone(); c.qlog = qlog; return c; }).ToArray();
        Parallel.For(0, n, j => column(j, clones[j]));
        Simulations += 2 * n;
      }
      else for (int j = 0; j < n; j++) column(j, this);
      Eval(q, yt, mu, sd);
      for (int i = 0; i < Nobs; i++)
      {
        double r = (yt[i] - mu[i]) / sd[i];
        for (int j = 0; j < n; j++)
        {
          double jm = dmu[j][i] / sd[i], js = dls[j][i];
          g[j] += -2 * r * (jm + r * js) + (Shrink ? 2 * js : 0);
          for (int k = 0; k <= j; k++)
            a[j, k] += 2 * jm * dmu[k][i] / sd[i] + (Shrink ? 4 * js * dls[k][i] : 0);
        }
      }
      double[] z = new double[n], dz = new double[n];
      Prior(q, z, dz);
      var ri = PorrInverse();
      for (int j = 0; j < n; j++)
        for (int k = 0; k < n; k++)
        {
          g[j] += 2 * dz[j] * ri[j, k] * z[k];
          if (k <= j) a[j, k] += 2 * dz[j] * ri[j, k] * dz[k];
        }
      for (int j = 0; j < n; j++) for (int k = 0; k < j; k++) a[k, j] = a[j, k];
    }

    /// <summary>
    /// Leaves the model at q and computes Yest, the statistics, the covariance of the estimates (from
    /// the Mods derivatives; scaled by RMS² where relative weights leave the error level to the
    /// residuals, unless priors or shrinkage fix it),
    /// their SDs and correlations, then writes them back through Update_Model.
    /// </summary>
    public void Finish(double[] q, bool parallel = false)
    {
      Derivatives(q, Mods, parallel, out double[] g, out Matrix<double> a);
      double[] yt = new double[Nobs], mu = new double[Nobs], sd = new double[Nobs];
      Eval(q, yt, mu, sd);
      Sums(q, yt, mu, sd, true);
      for (int i = 0; i < Npar; i++) Pest[i] = Parm(q, i);
      var cq = (a / 2).PseudoInverse();
      bool priors = Bayes && Enumerable.Range(0, Npar).Any(i => Pbay[i] && Spop[i] > 0);
      if (!priors && !Shrink && Df > 0 && Ywme.Any(w => w != EWeighting.None)) cq *= RMS * RMS;
      for (int i = 0; i < Npar; i++)
        for (int j = 0; j < Npar; j++)
          Covr[i, j] = cq[i, j] * (qlog[i] ? Pest[i] : 1) * (qlog[j] ? Pest[j] : 1);
      for (int i = 0; i < Npar; i++) Sest[i] = Math.Sqrt(Math.Max(Covr[i, i], 0));
      for (int i = 0; i < Npar; i++)
        for (int j = 0; j < Npar; j++)
          Corr[i, j] = Sest[i] > 0 && Sest[j] > 0 ? Covr[i, j] / (Sest[i] * Sest[j]) : (i == j ? 1 : 0);
      var ev = Matrix<double>.Build.DenseOfArray(Corr).Evd().EigenValues.Select(c => Math.Abs(c.Real)).ToArray();
      LCN = ev.Min() > 0 ? Math.Log10(ev.Max() / ev.Min()) : double.PositiveInfinity;
      Update_Model();
    }
  }
}
