/*
 * Computes extra output series for observed, non-integer variables: assay standard deviations,
 * finite-difference sensitivities to fitted parameters, or confidence bands. The constructor
 * selects the variables, parameters and observations, builds a parameter covariance matrix, and
 * derives the degrees of freedom and a t critical value. Analyze hooks Output into the simulator's
 * output event, runs once to count output points, allocates arrays, then reruns with nominal and
 * perturbed parameters; the Ipar field tells Output which array each run fills. UpdateModel later
 * copies the stored values at the simulator's current output index into each variable's AuxVars.
 */
using System;
using System.Linq;
using Sysatro.Dorvoza.ModLib;

namespace Sysatro.Dorvoza.ModSim {
  public class Sensitivity {
    readonly SimMode mode;
    /// <summary>
    /// Selects what Output records: -2 counts points into Ndat, -1 stores nominal values in Y, and
    /// 0 or more stores perturbed values for that parameter in dY.
    /// </summary>
    int Ipar;
    public int Df;
    int Nvar;
    int Npar;
    int Nbay;
    int Nobs;
    /// <summary>
    /// Number of output points seen during the counting run; it sets the last dimension of every
    /// result array.
    /// </summary>
    long Ndat;
    /// <summary>
    /// Indexed [variable, parameter, output point]; holds perturbed values until PartialDerivatives
    /// turns them into derivatives in place.
    /// </summary>
    double[,,] dY;
    double[,] Y;
    double[,] Ylo;
    double[,] Yup;
    /// <summary>
    /// Symmetric Npar by Npar parameter covariance filled by CalcCovar.
    /// </summary>
    double[,] covar;
    public double Tval;
    public TVariable[] Variables;
    public TParameter[] Parameters;
    public TObservation[] Observations;
    TModel model;

    Simulator simulator;

    //
    //  CONSTRUCTOR
    //
    public Sensitivity(Simulator simulator) {
      this.simulator = simulator;
      model = simulator.Model;
      mode = simulator.Mode;

      // order variables alphabetically
      Variables = (
        from v in model.Variables.Values
        where v.Observed && !v.Object.NoCI && !(v is TIntVariable)
        orderby v.FullName
        select v).ToArray();

      // order parameters alphabetically
      Parameters = (
        from p in model.Parameters.Values
        where p.Fitted
        orderby p.FullName
        select p).ToArray();

      // the observations to use
      Observations = (
        from obs in model.Observations
        where obs.Variable.Observed && !(obs.Variable is TIntVariable)
        select obs).ToArray();

      Nobs = Observations.Count();
      Nvar = Variables.Length;
      Npar = Parameters.Length;
      Nbay = Parameters.Where(p => p.Bayes).Count();
      covar = new double[Npar, Npar];

      // If no fitted parameter has a positive standard deviation, population values are used
      // instead and Nobs is set to 0, which forces Df to 0 below.
      if (!CalcCovar(covar, false)) {
        Nobs = 0;
        CalcCovar(covar, true);
      }
      if (model.Bayes) {
        // Parameters marked Bayes do not consume degrees of freedom; e.g. 20 observations, 5
        // parameters and 2 Bayes give Df = 17. Df is at least 1 unless every parameter is Bayes,
        // which gives 0.
        Df = Math.Max(Nobs - Npar + Nbay, 1);
        if (Npar == Nbay) {
          Df = 0;
        }
      }
      else {
        Df = Math.Max(Nobs - Npar, 1);
      }

      if (Nobs == 0) {
        Df = 0;
      }

      // Two-sided tail probability: CIRange 95 gives (1 - 0.95) / 2 = 0.025, passed to tCrit with
      // Df.
      double prob = (1.0 - model.PlotSet.CIRange / 100.0) / 2.0;
      Tval = NumLib.Distributions.tCrit(prob, Df);
    }

    //
    //  INSTANCE METHODS
    //
    public void Analyze() {
      // Internal runs use standard mode; the finally block removes the handler, restores the
      // original mode and restores events even if a run throws.
      simulator.Mode = SimMode.Standard;
      simulator.ClearEvents(true);
      simulator.OutputEvent += Output;

      try {
        // first run simulation to count the output points
        Ipar = -2;
        // Counting run: Output only increments Ndat here, so the arrays below can be sized before
        // any values are stored.
        simulator.Run(SimMode.Standard, false, 0.0);

        // storage for sensitivity or confidence interval calculations
        Y = new double[Nvar, Ndat];
        dY = new double[Nvar, Npar, Ndat];
        Ylo = new double[Nvar, Ndat];
        Yup = new double[Nvar, Ndat];

        // Standard mode only allocates; Deviation only creates aux variables, since its values are
        // computed from the current value in UpdateModel.
        switch (mode) {
          case SimMode.Standard:
            break;
          case SimMode.Deviation:
            CalcSdev();
            break;
          case SimMode.Derivative:
            CalcSens();
            break;
          case SimMode.Confidence:
            CalcConf();
            break;
        }
      }
      finally {
        simulator.OutputEvent -= Output;
        simulator.Mode = mode;
        simulator.RestoreEvents(true);
      }
    }

    /// <summary>
    /// Clears the auxiliary series of every variable in the model, including variables this class
    /// did not select.
    /// </summary>
    public static void ResetModel(TModel model) {
      foreach (var v in model.Variables.Values) {
        v.AuxVars.Clear();
      }
    }

    /// <summary>
    /// OutIndex picks which stored column to copy, so it must be an index from the runs made by
    /// Analyze. AuxVars must already hold the entries Analyze created for the same mode, because
    /// indices 0, 1 and ipar are read directly.
    /// </summary>
    public void UpdateModel() {
      long i = simulator.State.OutIndex;

      for (int ivar = 0; ivar < Nvar; ivar++) {
        switch (mode) {
          case SimMode.Deviation:
            Variables[ivar].AuxVars[0].Value = AssaySD(Variables[ivar]);
            break;

          case SimMode.Derivative:
            for (int ipar = 0; ipar < Npar; ipar++) {
              Variables[ivar].AuxVars[ipar].Value = dY[ivar, ipar, i];
            }
            break;

          case SimMode.Confidence:
            Variables[ivar].AuxVars[0].Value = Ylo[ivar, i];
            Variables[ivar].AuxVars[1].Value = Yup[ivar, i];
            break;
        }
      }
    }

    /// <summary>
    /// Adds a single "_sd" companion per variable, copying the object, observed and plot flags, and
    /// a new unit built from the variable's unit.
    /// </summary>
    void CalcSdev() {
      for (int ivar = 0; ivar < Nvar; ivar++) {
        Variables[ivar].AuxVars.Clear();    // remove previous aux variables
        var v = new TVariable();
        v.Name = Variables[ivar].Name + "_sd";
        v.Object = Variables[ivar].Object;
        v.Observed = Variables[ivar].Observed;
        v.NoPlot = Variables[ivar].NoPlot;
        v.Unit = new TUnit(Variables[ivar].Unit);
        v.Line = 1;
        v.Tag = null;
        Variables[ivar].AuxVars.Add(v);
      }
    }

    /// <summary>
    /// Creates "_lo" and "_up" companions at AuxVars indices 0 and 1, which UpdateModel relies on,
    /// then fills Y, dY and the Ylo/Yup limits.
    /// </summary>
    void CalcConf() {
      for (int ivar = 0; ivar < Nvar; ivar++) {
        Variables[ivar].AuxVars.Clear();  // remove previous aux variables
        var v1 = new TVariable();
        v1.Name = Variables[ivar].Name + "_lo";
        v1.Object = Variables[ivar].Object;
        v1.Observed = Variables[ivar].Observed;
        v1.NoPlot = Variables[ivar].NoPlot;
        v1.Unit = new TUnit(Variables[ivar].Unit);
        v1.Line = 1;
        v1.Tag = null;

        var v2 = new TVariable();
        v2.Name = Variables[ivar].Name + "_up";
        v2.Object = Variables[ivar].Object;
        v2.Observed = Variables[ivar].Observed;
        v2.NoPlot = Variables[ivar].NoPlot;
        v2.Unit = new TUnit(Variables[ivar].Unit);
        v2.Line = 1;
        v2.Tag = null;

        Variables[ivar].AuxVars.Add(v1);
        Variables[ivar].AuxVars.Add(v2);
      }
      PartialDerivatives();
      ConfidenceInterval();
    }

    /// <summary>
    /// Adds one aux variable per fitted parameter, in Parameters order so AuxVars index matches the
    /// dY parameter index.
    /// </summary>
    void CalcSens() {
      for (int ivar = 0; ivar < Nvar; ivar++) {
        Variables[ivar].AuxVars.Clear();  // remove previous aux variables
        for (int ipar = 0; ipar < Npar; ipar++) {
          var obj = new TObject();
          string name = "∆(" + Variables[ivar].FullName + ")/∆(" + Parameters[ipar].FullName + ")";
          string abbrev = Variables[ivar].Unit.Name + "/(" + Parameters[ipar].Unit.Name + ")";
          // Unit factor is the variable factor over the parameter factor, adjusted by molecular
          // weight for molar units; e.g. factors 1000 and 10 give 100.
          double factor = Variables[ivar].Unit.Factor / Parameters[ipar].Unit.Factor;

          if (Variables[ivar].Unit.IsMolar) {
            factor *= Variables[ivar].Object.Substance.MolWeight;
          }
          if (Parameters[ipar].Unit.IsMolar) {
            factor /= Parameters[ipar].Object.Substance.MolWeight;
          }
          var unit = new TUnit(TQuantity.None, abbrev, factor);

          var v = new TVariable();
          v.Name = name;
          v.Object = obj;
          v.Observed = Variables[ivar].Observed;
          v.NoPlot = Variables[ivar].NoPlot;
          v.Unit = unit;
          v.Line = 1;
          v.Tag = true;

          Variables[ivar].AuxVars.Add(v);
        }
      }
      PartialDerivatives();
    }

    /// <summary>
    /// One nominal run fills Y, then each parameter in turn is scaled by 1 + 1e-4, rerun into its
    /// dY slice, and restored.
    /// </summary>
    void PartialDerivatives() {
      Ipar = -1;
      simulator.Run(SimMode.Standard, false, 0.0);

      for (int ipar = 0; ipar < Npar; ipar++) {
        Ipar = ipar;
        double p = Parameters[ipar].UnitValue;
        Parameters[ipar].UnitValue = (1 + 1E-4) * p;

        simulator.Run(SimMode.Standard, false, 0.0);

        // Restoring before the next iteration keeps each derivative to a single-parameter change.
        Parameters[ipar].UnitValue = p;
      }

      // Forward difference (Yperturbed - Ynominal) / (1e-4 * p); e.g. p = 2, nominal 5 and
      // perturbed 5.001 give 0.001 / 0.0002 = 5. When p is 0 the division is skipped and the entry
      // keeps the value recorded by the run.
      for (int i = 0; i < Ndat; i++) {
        for (int l = 0; l < Nvar; l++) {
          for (int j = 0; j < Npar; j++) {
            double a = dY[l, j, i] - Y[l, i];
            double p = 1E-4 * Parameters[j].UnitValue;
            if (p != 0.0) {
              dY[l, j, i] = a / p;
            }
          }
        }
      }
    }

    /// <summary>
    /// For each point and variable the variance is a = g'Cg, with g the derivative vector over
    /// parameters; the half-width is Tval times its square root, or 0 when a is not positive.
    /// Limits are stored as distances below and above Y.
    /// </summary>
    void ConfidenceInterval() {
      for (int i = 0; i < Ndat; i++) {
        for (int l = 0; l < Nvar; l++) {
          double a = 0.0;

          for (int j = 0; j < Npar; j++) {
            for (int k = 0; k < Npar; k++) {
              a += covar[j, k] * dY[l, j, i] * dY[l, k, i];
            }
          }

          double range = 0.0;

          if (a > 0.0)
            range = Tval * Math.Sqrt(a);

          CalcErrorLimits(range, Y[l, i], ref Ylo[l, i], ref Yup[l, i], model.PlotSet.CIlog, true);
        }
      }
    }

    /// <summary>
    /// Linear mode gives y ± range. Log mode uses range / y, capped at 10, as a spread on the log
    /// scale, so y = 4 and range = 2 give exp(ln 4 ∓ 0.5), about 2.43 and 6.59. With delta the
    /// limits become distances from y; a zero range gives 0 distances, or both limits equal to y
    /// without delta.
    /// </summary>
    public static void CalcErrorLimits(double range, double y, ref double ylo,
      ref double yhi, bool log, bool delta) {
      if (!log) {
        ylo = y - range;
        yhi = y + range;
      }
      else if (y != 0) {
        if (range / y > 10) // such cases should not occur
        {
          range = 10 * y;
        }

        ylo = Math.Exp(Math.Log(y) - range / y);
        yhi = Math.Exp(Math.Log(y) + range / y);
      }
      else {
        ylo = yhi = y;
      }
      if (delta) {
        if (range == 0.0) {
          ylo = 0;
          yhi = 0;
        }
        else {
          ylo = y - ylo;
          yhi = yhi - y;
        }
      }
      else if (range == 0.0) {
        ylo = y;
        yhi = y;
      }
    }

    /// <summary>
    /// Fills covr with rho[i,j] * sd[i] * sd[j], using population or ordinary standard deviations
    /// as pop selects; e.g. sd 2 and 3 with rho 0.5 give 3. Missing correlations count as 0 and the
    /// diagonal as 1. Returns whether any standard deviation is positive.
    /// </summary>
    public bool CalcCovar(double[,] covr, bool pop) {
      var sdev = new double[Npar];
      var rho = new double[Npar, Npar];
      bool nonzero = false;

      for (int i = 0; i < Npar; i++) {
        sdev[i] = pop ? Parameters[i].UnitPopSdev : Parameters[i].UnitSdev;
        if (sdev[i] > 0.0) {
          nonzero = true;
        }
        rho[i, i] = 1.0;
        for (int j = 0; j < i; j++) {
          string name1 = Parameters[i].FullName;
          string name2 = Parameters[j].FullName;
          // Queried with the earlier parameter's name first; the value is mirrored so rho stays
          // symmetric.
          var c = model.GetCorrelation(name2, name1, pop);
          if (c != null) {
            rho[i, j] = c.Value;
          }
          else {
            rho[i, j] = 0.0;
          }
          rho[j, i] = rho[i, j];
        }
      }

      for (int i = 0; i < Npar; i++) {
        for (int j = 0; j < i + 1; j++) {
          covr[i, j] = rho[i, j] * sdev[i] * sdev[j];
          covr[j, i] = covr[i, j];
        }
      }

      return nonzero;
    }

    double AssaySD(TVariable v) {
      return v.ErrorSD(v.Value);
    }

    /// <summary>
    /// Called for each simulator output point; index is used directly as the array column, so it
    /// must stay below the Ndat counted in the first run.
    /// </summary>
    void Output(long index, OutType outType, ref bool abort) {
      if (Ipar == -2) {
        ++Ndat;
        return;
      }

      if (Ipar == -1) {
        // run with nominal parameter values
        for (int i = 0; i < Nvar; i++) {
          Y[i, index] = Variables[i].Value;
        }
        return;
      }

      // partial derivative
      for (int i = 0; i < Nvar; i++) {
        dY[i, Ipar, index] = Variables[i].Value;
      }
    }
  }
}
