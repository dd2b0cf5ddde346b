/*
 * Adapts a model and its simulator to the generic FitModel used by the fitting algorithms. The
 * constructor copies the chosen parameters and observations into the base class's flat arrays,
 * indexed in the order of the arrays passed in, and then calls Initialize. During a fit the
 * algorithm writes trial values through Set_Parm, gets predictions from Calc_Yest, which runs the
 * simulator, and asks for observation spreads through Calc_SD. Update_Model copies estimates and
 * spreads back onto the parameters, and Clone builds an independent copy on a cloned model and a
 * new simulator.
 */
using Sysatro.Dorvoza.ModLib;
using Sysatro.Dorvoza.ModSim;
using Sysatro.Dorvoza.NumLib.Fitting;
using System.Linq;

namespace Sysatro.Dorvoza.ModFit
{
  public class FitModelEx : FitModel
  {
    public TModel       Model;
    public FitSet       Settings;
    public Simulator    Simulator;
    public TParameter[] Parameters;
    public TObservation[] Observations;
    /// <summary>
    /// True only when every observation has a nonzero UnitSdev; a single zero switches all
    /// observations to the assay error model in Calc_SD and Calc_SDD.
    /// </summary>
    public bool         UserSD;

    public FitModelEx(TModel model, FitSet settings, Simulator simulator,
                      TParameter[] parameters, TObservation[] observations, 
                      bool kinpop = false) : base()
    {
      KinPop       = kinpop;
      Model        = model;
      Settings     = settings;
      Simulator    = simulator;
      Parameters   = parameters;
      Observations = observations;
      Npar         = parameters.Length;
      Nobs         = observations.Length;
      Bayes        = settings.Bayes;
      PorrBayes    = settings.PorrBayes;
      Shrink       = model.Shrink;
      Ylog         = new bool[Nobs];
      Plog         = new bool[Npar];
      Ppos         = new bool[Npar];
      Pwss         = new bool[Npar];
      Pbay         = new bool[Npar];
      Pstr         = new string[Npar];
      Pest         = new double[Npar];
      Ppop         = new double[Npar];
      Spop         = new double[Npar];
      Xobs         = new double[Nobs];
      Yobs         = new double[Nobs];
      Yvar         = new string[Nobs];
      Ywme         = new EWeighting[Nobs];
      Porr         = new double[Npar, Npar];
      UserSD       = true;
         
      for (int i = 0; i < Nobs; i++)
      {
        Xobs[i] = observations[i].Tobs;
        Yobs[i] = observations[i].Value;
        Ylog[i] = ((TSymbol)observations[i].Variable).LogDist;
        Ywme[i] = observations[i].Variable.Weighting;
        Yvar[i] = ((TSymbol)observations[i].Variable).FullName;
        if (observations[i].UnitSdev == 0) UserSD = false;
      }

      for (int i = 0; i < Npar; i++)
      {
        Pstr[i]    = ((TSymbol)parameters[i]).FullName;
        Pest[i]    = ((TSymbol)parameters[i]).UnitValue;
        Ppop[i]    = ((TSymbol)parameters[i]).UnitPopValue;
        Spop[i]    = parameters[i].UnitPopSdev;
        Pbay[i]    = parameters[i].Bayes;
        Plog[i]    = ((TSymbol)parameters[i]).LogDist;
        // A parameter counts as positive when its minimum value is zero or more.
        Ppos[i]    = ((TSymbol)parameters[i]).MinValue >= 0; 
        Pwss[i]    = parameters[i].Weight;
        // The diagonal of the parameter correlation matrix is 1; off-diagonal entries stay 0
        // unless filled below.
        Porr[i, i] = 1;
      }

      // Prior correlations are read only when both Bayes and PorrBayes are set, and only for pairs
      // where both parameters are Bayes-flagged; each pair is looked up once over the upper
      // triangle and mirrored, and a pair with no stored correlation gets 0.
      if (Bayes && PorrBayes)
      {
        for (int i = 0; i < Npar - 1; i++)
        {
          if (Pbay[i])
          {
            for (int j = i + 1; j < Npar; j++)
            {
              if (Pbay[j])
              {
                TCorrelation corr = model.GetCorrelation(parameters[i].FullName, parameters[j].FullName, true);
                if (corr != null) Porr[i, j] = corr.Value; else Porr[i, j] = 0;
                Porr[j, i] = Porr[i, j];
              }
            }
          }
        }
      }

      Initialize(false);
    }

    public override FitModel Clone()
    {
      // The clone gets its own model and simulator so it does not share simulation state with the
      // original; the new simulator takes the same settings object and is reset after building.
      TModel    model     = Model.Clone(); model.Build(true);
      Simulator simulator = new Simulator();  simulator.Build(model);
                simulator.Settings = Simulator.Settings; simulator.Reset();
      FitSet    settings  = Settings;
      // Same filter and FullName ordering as Fitter.Run, so parameter index i refers to the same
      // parameter in the clone.
      TParameter[] parameters =
        model.Parameters.Values.Where(parm => parm.Fitted && !parm.ReadOnly).OrderBy(parm => parm.FullName).ToArray();
      TObservation[] observations =
       model.Observations.Where(obs => obs.Variable.Observed && (!(obs.Variable is TIntVariable))).ToArray();

      return new FitModelEx(model, settings, simulator, parameters, observations, false) { Mode = settings.Mode, Mods = settings.Mods };
    }

    public override void Update_Model()
    {
      for (int i = 0; i < Npar; i++) 
       {
        ((TSymbol)Parameters[i]).UnitValue = Pest[i];
        Parameters[i].UnitSdev             = Sest[i];
        ((TSymbol)Parameters[i]).UnitPopValue = Ppop[i];
        Parameters[i].UnitPopSdev             = Spop[i];
       }
    }

    public override void Set_Parm(int i, double value)
    {
      Pest[i] = value;
      ((TSymbol)Parameters[i]).UnitValue = value;
      // Parameters flagged in Pwss, and every parameter when Mode is Hess, trigger Model.Reset
      // after the new value is written.
      if (Pwss[i] || Mode == EGradient.Hess) Model.Reset();
    }

    public override double Calc_Yest(double? t = null)
    {
      // Runs the simulation synchronously and copies each observation's predicted value into Yest
      // in observation order; the return value is always 0.
      Simulator.Run(SimMode.Synchronous, false);
      for (int i = 0; i < Nobs; i++) Yest[i] = Observations[i].Vpred;

      return 0;
    }

    public override double Calc_SD(int i, double Y)
    {
      // With user SDs the stored Sdev is used and Y is ignored; otherwise the spread comes from
      // the assay model evaluated at Y.
      if (UserSD) 
        return Observations[i].Sdev; 
      else
        return Observations[i].AssaySD(Y);
    }

    public override double Calc_SDD(int i, double Y)
    {
      // Returns 0 when user SDs are in use, matching Calc_SD, where the spread then does not
      // depend on Y.
      if (UserSD)
        return 0;
      else
        return Observations[i].AssaySDD(Y);
    }

    public override double Get_FactorSD(int i)
    {
      return Observations[i].FactorSD;
    }
  }
}
