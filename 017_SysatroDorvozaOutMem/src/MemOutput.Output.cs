using System;
using Sysatro.Dorvoza.ModLib;

namespace Sysatro.Dorvoza.OutMem
{
  public partial class MemOutput
  {
    /// <summary>
    /// Simulator output: row index gets the abscissa (the plot's X variable), the observed
    /// variables and the time with the kind of output, all in the units shown to the user.
    /// Ndat counts the rows written; a run longer than predicted enlarges the tables.
    /// </summary>
    public void Output(long index, OutType outtype, ref bool abort)
    {
      if (index >= Xdata.GetLength(0))
      {
        long rows = Math.Max(2 * Xdata.GetLength(0), index + 1);
        Xdata = Grow(Xdata, rows);
        Ydata = Grow(Ydata, rows);
        Tdata = Grow(Tdata, rows);
      }

      TVariable xvar = model.PlotSet.Xvar ?? model.Sys.Tsim;
      Xdata[index, 0] = xvar.UnitValue;
      for (int j = 0; j < Nvar; j++)
        Ydata[index, j] = ObsVars[j].UnitValue;
      Tdata[index, 0] = model.Sys.Tsim.UnitValue;
      Tdata[index, 1] = outtype;
      Ndat = index + 1;
    }

    private static object[,] Grow(object[,] table, long rows)
    {
      var grown = new object[rows, table.GetLength(1)];
      for (int i = 0; i < table.GetLength(0); i++)
        for (int j = 0; j < table.GetLength(1); j++)
          grown[i, j] = table[i, j];
      return grown;
    }
  }
}
