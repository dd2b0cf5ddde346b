/*
 * Models an effect E that is either set by linked QInput and QOutput objects (the ODE modes) or
 * made equal to E0 (MOD mode). Connect applies the chosen quantity and units, collects the linked
 * inputs and outputs from Model.Links, checks their counts against Mode and then calls PreSim.
 * PreSim balances E0, Kin or Kout so that E starts at a steady state. CalcNorm derives the
 * concentration C = E/V. QResponseN sends E through a chain of up to 20 transit compartments, and
 * the last one gives the delayed signal S.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Sysatro.Dorvoza;
using Sysatro.Dorvoza.ModLib;

namespace Sysatro.Dorvoza.ModObj
{
  /// <summary>
  /// Effect class defining a generic response. 
  /// </summary>
  [Description("Effect class defining a generic response.")]
  [Source(typeof(QInput))]
  [Target(typeof(QOutput), typeof(IMonitor), typeof(ICovariate))]
  [MaxInOut(0, 0)]
  public class QResponse : BEffect, IMonitor, IConcentration, ICovariate
  {
    /// <summary>
    /// qin and qout hold the linked object only when exactly one is linked, and are null otherwise.
    /// qins and qouts hold every linked object. Connect fills all four, and PreSim reads the lists.
    /// </summary>
    QInput qin = null;
    QOutput qout = null;
    List<QInput> qins = null;
    List<QOutput> qouts = null;

    [Description("Effect.")]
    public TDifVariable E = new TDifVariable(TQuantity.None.DefUnit, 0, false);

    [Description("Effect in absence of drug.")]
    public TParameter E0 = new TParameter(TQuantity.None.DefUnit, 0, false);

    [Description("Volume of distribution.")]
    public TParameter V = new TParameter(new TUnit(TQuantity.Volume.DefUnit), 1, true);

    [Description("Concentration.")]
    public TVariable C = new TVariable(TQuantity.Conc.DefUnit, 0, "E", true);

    [Description("Mode.")]
    public TOptConstant Mode = new TOptConstant();

    [Description("Monitor ODE error.")]
    public TOptConstant Merr = new TOptConstant();

    [Description("Assume steady state.")]
    public TOptConstant Mass = new TOptConstant();

    [Description("Quantity.")]
    public TOptConstant Quantity = new TOptConstant();
    
    /// <summary>
    /// Constructor.
    /// </summary>
    public QResponse()
    {
      // Option values do not follow list order. 0 derives E0 from the links, 2 sets the single
      // input's Kin, 3 sets the single output's Kout, and 1 holds E at E0.
      Mode.AddOption(0, "ODE-E0");
      Mode.AddOption(2, "ODE-KIN");
      Mode.AddOption(3, "ODE-KOUT");
      Mode.AddOption(1, "MOD");

      Merr.AddOption(0, "On");
      Merr.AddOption(1, "Off");

      Mass.AddOption(0, "Yes");
      Mass.AddOption(1, "No");

      // Quantity options are numbered from 0 in the enumeration order of
      // TQuantity.Quantities.Values.
      int n = 0;
      foreach (TQuantity q in TQuantity.Quantities.Values)
        Quantity.AddOption(n++, q.Name);

      E.Covar = true;
      FixedSubstance = false;
      // C and V stay hidden until Connect finds that E is an amount.
      C.ReadOnly = C.Hidden = true;
      V.ReadOnly = V.Hidden = true;    
    }

    /// <summary>
    /// Executes when a connection to another object is made.
    /// </summary>
    public override void Connect()
    {
      // A unit is reset to the default only when it belongs to another quantity, so a chosen unit
      // of the right quantity is kept.
      E.Quantity = TQuantity.Quantities[Quantity.Option];
      E0.Quantity = TQuantity.Quantities[Quantity.Option];

      if (E.Quantity.Name != E.Unit.Quantity.Name)
        E.Unit = new TUnit(E.Quantity.DefUnit);

      if (E0.Quantity.Name != E0.Unit.Quantity.Name)
        E0.Unit = new TUnit(E0.Quantity.DefUnit);

      // Only an amount divided by volume gives a concentration. For any other quantity, C becomes
      // dimensionless, hidden and unobserved.
      if (E.Quantity == TQuantity.Amount)
      {
        if (C.Quantity != TQuantity.Conc)
          C.Unit = new TUnit(TQuantity.Conc.DefUnit);

        C.Hidden = false;
        V.Hidden = V.ReadOnly = false;
      }
      else
      {
        C.Unit = new TUnit(TQuantity.None.DefUnit);
        C.Hidden = true;
        V.Hidden = V.ReadOnly = true;
        C.Observed = false;
      }

      qins = Model.Links
        .Where(lnk => lnk.target == this && lnk.source is QInput)
        .Select(lnk => lnk.source as QInput).ToList<QInput>();
        
      if (qins.Count == 1)
        qin = qins[0];
      else
        qin = null;
      
      qouts = Model.Links
        .Where(lnk => lnk.source == this && lnk.target is QOutput)
        .Select(lnk => lnk.target as QOutput).ToList<QOutput>();
        
      if (qouts.Count == 1)
        qout = qouts[0];
      else
        qout = null;

      // ODE-KIN allows at most one QInput, ODE-KOUT allows at most one QOutput, and MOD allows
      // neither. Breaking a rule throws.
      if (Mode.Value == 2 && qins.Count > 1)
        throw new Exception("Only one connected QInput object allowed in ODE-KIN mode.");

      if (Mode.Value == 3 && qouts.Count > 1)
        throw new Exception("Only one connected QOutput object allowed in ODE-KOUT mode.");

      if (Mode.Value == 1 && (qins.Count > 0 || qouts.Count > 0))
        throw new Exception("No connected QInput and QOutput objects allowed in MOD mode.");
        
      // In ODE-E0 mode PreSim computes E0, so it cannot be edited.
      E0.ReadOnly = Mode.Value == 0;
      PreSim();
    }

    /// <summary>
    /// Executes always before a simulation is performed.
    /// </summary>
    public override void PreSim()
    {
      // Merr option 1 ("Off") turns off error monitoring for E.
      E.NoErr = Merr.Value == 1;

      if (Mode.Value != 1)
      {
        // The outputs run their own CalcNorm before their Kout values are summed.
        qouts.ForEach(obj => obj.CalcNorm());
        // tme sums Kin*Kmod over the inputs, and rme sums Kout*Kmod over the outputs. Example: Kin
        // 2 and Kout 0.5, each with Kmod 1, give tme 2 and rme 0.5, so ODE-E0 sets E0 to 4.
        double tme = qins.Sum(obj => obj.Kin.Value * obj.Kmod.Value);
        double rme = qouts.Sum(obj => obj.Kout.Value * obj.Kmod.Value);

        if (Mode.Value == 0)
        {
          // When rme is 0, E0 keeps its previous value and no division is done.
          if (rme > 0)
            E0.Value = tme / rme;
        }
        else if (Mode.Value == 2)
        {
          // With no QInput linked, qin is null and there is no Kin to set.
          if (qin != null)
            qin.Kin.Value = E0.Value * rme;
        }
        else if (Mode.Value == 3)
        {
          // Example: tme 2 and E0 4 give Kout 0.5. This step is skipped when E0 is not positive or
          // when there isn't exactly one output.
          if (E0.Value > 0 && qout != null)
            qout.Kout.Value = tme / E0.Value;
        }
        
        // Mass option 0 ("Yes") starts E and its initial value at E0. Otherwise E starts at 0 and
        // Vini is left as it was.
        if (Mass.Value == 0)
          E.Value = E.Vini = E0.Value;
        else 
          E.Value = 0;
      }
    }

    /// <summary>
    /// Executes when a state has been changed
    /// </summary>
    public override void CalcNorm()
    {
      // In MOD mode E follows E0 at every evaluation.
      if (Mode.Value == 1)
        E.Value = E0.Value;

      // C is visible only when E is an amount. Example: E 10 and V 2 give C 5.
      if (!C.Hidden)
        C.Value = E.Value / V.Value;
    }
  }

  /// <summary>
  /// Effect class defining a delayed response. 
  /// </summary>
  [Description("Effect class defining a delayed response.")]
  public class QResponseN : QResponse
  {
    /// <summary>
    /// Nmax caps the number of transit compartments, and the ST and RT arrays are preallocated to
    /// this size.
    /// </summary>
    const int Nmax = 20;

    [Description("Signal (delayed effect).")]
    public TVariable S = new TVariable(TQuantity.None.DefUnit, 0, false);

    [Description("Parametrization.")]
    public TOptConstant Parm = new TOptConstant();

    [Description("Forward fractional transit rate constant.")]
    public TParameter k = new TParameter(TQuantity.FRate.DefUnit, 0.1, false);

    [Description("Mean transit time.")]
    public TParameter MTT = new TParameter(TQuantity.Time.DefUnit, 1, true);

    [Description("Number of transit compartments.")]
    public TConstant Ncomp = new TConstant(TQuantity.None.DefUnit, 1, false);

    [Description("Signal in extra transit compartment.")]
    protected TDifVariable[] ST = new TDifVariable[Nmax];

    [Description("Transit rate from extra transit compartment.")]
    protected TVariable[] RT = new TVariable[Nmax];

    protected int N = Nmax;

    /// <summary>
    /// Constructor.
    /// </summary>
    public QResponseN()
    {
      Parm.AddOption(0, "Transit rate constant");
      Parm.AddOption(1, "Mean Transit Time (MTT)");

      for (int i = 0; i < Nmax; i++)
      {
        ST[i] = new TDifVariable(TQuantity.None.DefUnit, 0, false);
        RT[i] = new TVariable(TQuantity.None.DefUnit, 0, true);
      }

      Ncomp.MinValue = 0;
      Ncomp.MaxValue = Nmax;
      S.Covar = true;
    }

    /// <summary>
    /// Executes when a connection to another object is made.
    /// </summary>
    public override void Connect()
    {
      base.Connect();
      // Ncomp is truncated and clamped to 0..Nmax. Example: 25 becomes 20, -1 becomes 0, and 3.7
      // becomes 3.
      N = Math.Min(Math.Max(0, (int)Ncomp.Value), Nmax);
      // The symbols for unused compartments N through Nmax-1 are removed from the model.
      Model.RemoveSymbol(ST, N, Nmax - 1);
      Model.RemoveSymbol(RT, N, Nmax - 1);
    }

    /// <summary>
    /// Executes before a simulation is started.
    /// </summary>
    public override void Final()
    {
      // Parm makes one of k and MTT editable, and CalcNorm derives the other.
      k.ReadOnly = Parm.Value != 0;
      MTT.ReadOnly = Parm.Value != 1;
      ConvertParameters(k, MTT);
    }

    /// <summary>
    /// Executes always before a simulation is performed.
    /// </summary>
    public override void PreSim()
    {
      base.PreSim();
      // S and every active compartment start at E's value, so with constant E each compartment's
      // inflow equals its outflow.
      S.Value = S.Vini = E.Value;

      for (int i = 0; i < N; i++)
        ST[i].Value = ST[i].Vini = E.Value;
    }

    /// <summary>
    /// Executes when a state has been changed
    /// </summary>
    public override void CalcNorm()
    {
      base.CalcNorm();

      // With no compartments S equals E without delay. Otherwise S is the content of the last
      // compartment.
      if (N == 0)
        S.Value = E.Value;
      else
        S.Value = ST[N - 1].Value;

      // k = (Ncomp+1)/MTT. Example: Ncomp 3 and MTT 2 give k 2, and the inverse gives MTT 2 back
      // from k 2.
      if (!MTT.ReadOnly)
        k.Value = (Ncomp.Value + 1) / MTT.Value;
      else
        MTT.Value = (Ncomp.Value + 1) / k.Value;

      for (int i = 0; i < N; i++)
        RT[i].Value = k.Value * ST[i].Value;
    }

    /// <summary>
    /// Executes when a state has been changed
    /// </summary>
    public override void CalcDiff()
    {
      if (N > 0)
      {
        // The first compartment gains k*E. Each compartment passes RT[i] on to the next, and the
        // last one's RT leaves the chain. Using += keeps other contributions to Delta.
        ST[0].Delta += k.Value * E.Value;

        for (int i = 0; i < N - 1; i++)
        {
          ST[i].Delta += -RT[i].Value;
          ST[i + 1].Delta += RT[i].Value;
        }

        ST[N - 1].Delta += -RT[N - 1].Value; 
      }
    }
  }
}
