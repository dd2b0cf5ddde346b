using MathNet.Numerics.LinearAlgebra;
using MathNet.Numerics.Optimization;
using System;
using System.Diagnostics;
using System.Linq;

namespace Sysatro.Dorvoza.NumLib.Fitting
{
  /// <summary>
  /// Minimizes the objective of a FitModel. Run stops when an iteration improves the objective by
  /// less than Epsilon (relative), after Itmax iterations, or when an output handler aborts; the
  /// model is then left at the best point with its statistics.
  /// </summary>
  public abstract class FitAlgorithm
  {
    public FitModel Fmod;
    public double Epsilon = 1e-6;
    public int Itmax = int.MaxValue;
    public int Iterations;
    public bool Parallel;
    public double CPUtime;
    public event FitOutput OutputEvent;

    public int Simulations { get { return Fmod.Simulations; } }

    protected FitAlgorithm(FitModel fmod) { Fmod = fmod; }

    public void Run()
    {
      TimeSpan cpu = Process.GetCurrentProcess().TotalProcessorTime;
      Iterations = 0; Fmod.Simulations = 0;
      double[] q = Fmod.Start();
      q = Minimize(q);
      Fmod.Finish(q, Parallel);
      CPUtime = (Process.GetCurrentProcess().TotalProcessorTime - cpu).TotalSeconds;
    }

    /// <summary>Runs the search from q and returns the best point found.</summary>
    protected abstract double[] Minimize(double[] q);

    /// <summary>Counts an iteration and reports it; true when a handler asks to abort.</summary>
    protected bool Next()
    {
      Iterations++;
      bool abort = false;
      OutputEvent?.Invoke(this, ref abort);
      return abort || Iterations >= Itmax;
    }

    protected bool Converged(double fold, double fnew)
    {
      return Math.Abs(fold - fnew) <= Epsilon * (Math.Abs(fnew) + Epsilon);
    }
  }

  /// <summary>Levenberg–Marquardt on the scoring matrix (or Hessian) of the objective.</summary>
  public class Marquardt : FitAlgorithm
  {
    public Marquardt(FitModel fmod) : base(fmod) { }

    protected override double[] Minimize(double[] q)
    {
      double f = Fmod.Objective(q), lambda = 1e-3;
      while (true)
      {
        Fmod.Derivatives(q, Fmod.Mode, Parallel, out double[] g, out Matrix<double> a);
        double fnew = f; double[] qnew = q;
        while (lambda < 1e12)
        {
          var m = a.Clone();
          for (int i = 0; i < q.Length; i++) m[i, i] += lambda * Math.Max(Math.Abs(a[i, i]), 1e-12);
          var d = m.Solve(-Vector<double>.Build.DenseOfArray(g));
          qnew = q.Select((v, i) => v + d[i]).ToArray();
          fnew = Fmod.Objective(qnew);
          if (fnew <= f) { lambda = Math.Max(lambda / 10, 1e-12); break; }
          lambda *= 10;
        }
        bool done = fnew > f || Converged(f, fnew);
        if (fnew <= f) { q = qnew; f = fnew; }
        if (Next() || done) return q;
      }
    }
  }

  /// <summary>
  /// Fixed-shape simplex: the worst vertex is reflected through the centroid of the others; when that
  /// gains nothing the simplex shrinks halfway toward its best vertex.
  /// </summary>
  public class Simplex : FitAlgorithm
  {
    public Simplex(FitModel fmod) : base(fmod) { }

    protected override double[] Minimize(double[] q)
    {
      int n = q.Length;
      double[] steps = Fmod.Steps(q);
      double[][] x = new double[n + 1][];
      double[] f = new double[n + 1];
      for (int k = 0; k <= n; k++)
      {
        x[k] = (double[])q.Clone();
        if (k > 0) x[k][k - 1] += steps[k - 1];
        f[k] = Fmod.Objective(x[k]);
      }
      while (true)
      {
        int best = Array.IndexOf(f, f.Min()), worst = Array.IndexOf(f, f.Max());
        double[] c = new double[n];
        for (int k = 0; k <= n; k++) if (k != worst) for (int i = 0; i < n; i++) c[i] += x[k][i] / n;
        double[] xr = c.Select((v, i) => 2 * v - x[worst][i]).ToArray();
        double fr = Fmod.Objective(xr);
        if (fr < f[worst]) { x[worst] = xr; f[worst] = fr; }
        else
          for (int k = 0; k <= n; k++)
            if (k != best)
            {
              x[k] = x[k].Select((v, i) => x[best][i] + 0.5 * (v - x[best][i])).ToArray();
              f[k] = Fmod.Objective(x[k]);
            }
        bool done = Converged(f.Max(), f.Min());
        if (Next() || done) return x[Array.IndexOf(f, f.Min())];
      }
    }
  }

  /// <summary>Nelder–Mead simplex (reflection, expansion, contraction) of MathNet.Numerics.</summary>
  public class Nelder : FitAlgorithm
  {
    public Nelder(FitModel fmod) : base(fmod) { }

    protected override double[] Minimize(double[] q)
    {
      double fbest = Fmod.Objective(q);
      double[] qbest = q;
      var fun = ObjectiveFunction.Value(v =>
      {
        double[] x = v.ToArray();
        double fx = Fmod.Objective(x);
        if (fx < fbest)
        {
          qbest = x; fbest = fx;
          if (Next()) throw new OperationCanceledException();
        }
        return fx;
      });
      try
      {
        NelderMeadSimplex.Minimum(fun, Vector<double>.Build.DenseOfArray(q), Vector<double>.Build.DenseOfArray(Fmod.Steps(q)),
                                  Epsilon, int.MaxValue);
      }
      catch (OperationCanceledException) { }
      catch (MaximumIterationsException) { }
      return qbest;
    }
  }

  /// <summary>
  /// Rosenbrock's rotating coordinates: steps along n orthogonal directions grow (×3) on success and
  /// reverse and halve on failure; once every direction has both succeeded and failed, the directions
  /// are turned toward the progress made (Gram–Schmidt) and a new stage begins.
  /// </summary>
  public class Rosenbrock : FitAlgorithm
  {
    public Rosenbrock(FitModel fmod) : base(fmod) { }

    protected override double[] Minimize(double[] q)
    {
      int n = q.Length;
      double[] s0 = Fmod.Steps(q), s = (double[])s0.Clone();
      var d = Matrix<double>.Build.DenseIdentity(n);
      double f = Fmod.Objective(q);
      while (true)
      {
        double fstage = f;
        double[] moved = new double[n];
        bool[] succ = new bool[n], fail = new bool[n];
        for (int tries = 0; !(succ.All(b => b) && fail.All(b => b)) && tries < 1000; tries++)
          for (int i = 0; i < n; i++)
          {
            double[] x = q.Select((v, k) => v + s[i] * d[k, i]).ToArray();
            double fx = Fmod.Objective(x);
            if (fx < f) { q = x; f = fx; moved[i] += s[i]; s[i] *= 3; succ[i] = true; }
            else { s[i] *= -0.5; fail[i] = true; }
          }
        bool done = Converged(fstage, f) || s.Select((v, i) => Math.Abs(v) / s0[i]).Max() < 1e-9;
        if (Next() || done) return q;
        // new directions: a_i = Σ_{k≥i} moved_k d_k, orthonormalized in order
        var a = Matrix<double>.Build.Dense(n, n);
        for (int i = 0; i < n; i++)
          for (int k = i; k < n; k++) a.SetColumn(i, a.Column(i) + moved[k] * d.Column(k));
        for (int i = 0; i < n; i++)
        {
          var v = a.Column(i);
          for (int k = 0; k < i; k++) v -= (v * d.Column(k)) * d.Column(k);
          if (v.L2Norm() > 1e-12 * (1 + a.Column(i).L2Norm())) d.SetColumn(i, v / v.L2Norm());
          else
          {
            // no progress along this one: keep the old direction, made orthogonal to the new ones
            var w = d.Column(i);
            for (int k = 0; k < i; k++) w -= (w * d.Column(k)) * d.Column(k);
            d.SetColumn(i, w / w.L2Norm());
          }
        }
        for (int i = 0; i < n; i++) s[i] = Math.Abs(s[i]) > 0 ? Math.Abs(s[i]) : s0[i];
      }
    }
  }
}
