using System.Collections.Generic;
using Sysatro.Dorvoza.ModWrk;
using Sysatro.Dorvoza.ModSim;
using Sysatro.Dorvoza.ModLib;
using System.Linq;

namespace Sysatro.Dorvoza.OutMem
{
  /// <summary>
  /// Output is stored in memory in 2D "tables": Xdata, Ydata, Tdata
  /// Storage is only created for observable variables
  /// </summary>
  public partial class MemOutput
  {
    protected TWorkModel model;
    protected Simulator simulator;

    public List<TVariable> ObsVars;

    protected int Nvar;
    protected int Ndif;
    protected int Nevt;
    protected int Nobs;
    protected int Nres;
    public long Ndat; // index on observation

    public object[,] Xdata; // abscissa
    public object[,] Ydata; // variables
    public object[,] Tdata; // [time,event]

    public MemOutput(TWorkModel model)
    {
      this.model = model;
      simulator = model.Simulator;
      // Subscribed before storage exists, so Output must not fire until MakeStorage finishes.
      simulator.OutputEvent += Output;
      MakeStorage();
    }

    private void MakeStorage()
    {
      ObsVars = ((TModel)model).Variables.Values.Where(v => v.Observed).ToList();
      Nvar = ObsVars.Count;
      // Local Nobs shadows the field, so the field keeps its old value; the three tables share
      // this row count.
      var Nobs = model.PredictOutputCount();
      Xdata = new object[Nobs, 1];
      // One column per observed variable, in ObsVars order.
      Ydata = new object[Nobs, Nvar];
      // Column 0 holds time, column 1 the event.
      Tdata = new object[Nobs, 2];
    }
  }
}
