/*
 * Runs a parameter fit on a model; Build must supply the model and simulator and create default
 * settings before Run is called. Run selects the fitted parameters and observed data, makes sure
 * the simulation runs past the last observation, wraps everything in a FitModelEx and hands it to
 * the chosen algorithm. Whatever the outcome, spreads, weights, parameter SDs and pairwise
 * correlations are written back into the model and the simulator preset is restored. Progress
 * reports pass through Output, which thins them to every OutIter-th iteration.
 */
using Sysatro.Dorvoza.ModLib;
using Sysatro.Dorvoza.ModSim;
using Sysatro.Dorvoza.NumLib.Fitting;
using System.Linq;

namespace Sysatro.Dorvoza.ModFit
{
  public class Fitter
  {
    public TModel Model;
    public Simulator Simulator;
    public FitSet Settings;
    public TParameter[] Parameters;
    public TObservation[] Observations;
    public FitAlgorithm Algo;
    public event FitOutput OutputEvent;

    public void ClearEvents()
    {
      OutputEvent = null;
    }

    public void Run()
    {
      // The current preset is saved so the finally block can restore it after the fit.
      Preset preset = Simulator.Settings.Preset; Simulator.Settings.Preset = Preset.Fitting;

      // Each parameter's current value is recorded in UnitPini before fitting changes it.
      foreach (TParameter parm in Model.Parameters.Values) parm.UnitPini = parm.UnitValue;
            
      Parameters = Model.Parameters.Values
        .Where(parm => parm.Fitted && !parm.ReadOnly).OrderBy(parm => parm.FullName).ToArray();
      Observations = Model.Observations
        .Where(obs => obs.Variable.Observed && (!(obs.Variable is TIntVariable))).ToArray();

      ValidateSimulatorSettings();

      FitModelEx fitModel = new FitModelEx(Model, Settings, Simulator, Parameters, Observations);
      fitModel.Mode = Settings.Mode; fitModel.Mods = Settings.Mods;

      switch (Settings.Method)
      {
        case FitMethod.Marquardt: Algo = new Marquardt(fitModel); break;
        case FitMethod.Simplex: Algo = new Simplex(fitModel); break;
        case FitMethod.Nelder: Algo = new Nelder(fitModel); break;
        case FitMethod.Rosenbrock: Algo = new Rosenbrock(fitModel); break;
      }
      Algo.Parallel = Settings.Parallel;
      Algo.Epsilon = Settings.Stop;
      // MaxIter 0 means no iteration limit.
      Algo.Itmax   = Settings.MaxIter == 0? int.MaxValue : Settings.MaxIter;
      // The handler is attached only if someone is subscribed when Run starts.
      if (OutputEvent != null) Algo.OutputEvent += new FitOutput(Output);

      try
      {
        Algo.Run();
      }
      finally
      {
        // Runs even if the algorithm throws, so the model receives whatever the fit model holds at
        // that point.
        for (int i = 0; i < Observations.Length; i++)
        {
          Observations[i].Sfit = fitModel.Ystd[i];
          Observations[i].Weight = fitModel.Ywht[i];
        }
        for (int i = 0; i < Parameters.Length; i++) Parameters[i].UnitSdev = fitModel.Sest[i];

        for (int i = 0; i < Parameters.Length - 1; i++)
        {
          for (int j = i + 1; j < Parameters.Length; j++)
          {
            // Every pair with i before j gets its fitted correlation written back.
            Model.SetCorrelation(Parameters[i].FullName, Parameters[j].FullName, fitModel.Corr[i, j], false, false);
          }
        }

        Simulator.Settings.Preset = preset;
      }
    }

    public void Build(TModel model, Simulator simulator)
    {
      Model     = model;
      Settings  = new FitSet();
      Simulator = simulator;
    }

    public void Output(FitAlgorithm algo, ref bool abort)
    {
      // OutIter 0 turns reports off; with OutIter 5 only iterations 0, 5, 10 and so on are
      // reported.
      if (OutputEvent != null && Settings.OutIter !=0 && algo.Iterations % Settings.OutIter == 0)
        OutputEvent(algo, ref abort);
    }

    private void ValidateSimulatorSettings()
    {
      double time = 0;
      for (int i = 0; i < Observations.Length; i++)
        if (Observations[i].Tobs > time) time = Observations[i].Tobs;

      // Example: latest observation at 24 and Xend 20 gives Xend 26.4; an Xend already past 24 is
      // kept.
      if (Simulator.Settings.Xend <= time) Simulator.Settings.Xend = time * 1.1;


      Simulator.Reset();
    }
  }
  
}
