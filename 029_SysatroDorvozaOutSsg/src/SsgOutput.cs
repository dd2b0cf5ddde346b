/*
 * Runs a model's simulation or fit and writes the results into a SpreadsheetGear workbook, then
 * builds the chart from those cells. PreSim finds the chart, the fixed sheets and their named
 * ranges, and clears old content. During the run the simulator's OutputEvent calls Output once per
 * step, which writes one row and advances Ndat. PostSim then formats the axes, builds one chart
 * series per output column and adds the observation and symbol listings; Fit adds live redraws
 * through FitOutput and a statistics report through PostFit. The exchange functions export chart
 * series to R scripts, XML curve files or CSV, and load curves back as series that hold literal
 * arrays.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using SpreadsheetGear;
using SpreadsheetGear.Charts;
using SpreadsheetGear.Drawing;
using SpreadsheetGear.Windows.Forms;
using SpreadsheetGear.Shapes;
using Sysatro.Dorvoza.ModLib;
using Sysatro.Dorvoza.ModSim;
using Sysatro.Dorvoza.NumLib.Fitting;
using Sysatro.Dorvoza.ModFit;
using Sysatro.Dorvoza.ModWrk;
using Sysatro.Dorvoza.PluLib;
using System.Windows.Forms;
using DialogResult = System.Windows.Forms.DialogResult;
using Color = SpreadsheetGear.Color;
using System.Xml;
using Sysatro.Dorvoza.FileLib;

namespace Sysatro.Dorvoza.OutSsg
{
  /// <summary>
  /// All methods share the fields below. PreSim sets the chart, sheet and range fields, so every
  /// method that uses them needs a prior Clear, Run or Fit.
  /// </summary>
  public class SsgOutput
  {
    /// <summary>
    /// Optional dialog callback. When it is null, StoreECX and StoreCSV fall back to
    /// MessageBox.Show.
    /// </summary>
    public MsgBoxProc MsgBox = null;
    /// <summary>
    /// At default(DateTime), x values are written as plain numbers in the x variable's unit.
    /// Otherwise each x becomes DateOffset plus the x variable's Value taken as hours, formatted
    /// with dformat.
    /// </summary>
    public DateTime DateOffset = new DateTime();

    /// <summary>
    /// Number of rows written by Output in the latest run (last index + 1). BuildSeries and the
    /// error bar ranges use it as the series length, and PreSim does not reset it.
    /// </summary>
    private long Ndat;
    /// <summary>
    /// Either a sheet name or ID for a chart sheet, or "Sheet.Shape" for a chart embedded in a
    /// worksheet. PreSim splits it on '.'.
    /// </summary>
    private String chartName;
    private WorkbookView view;
    private TWorkModel model;
    private Simulator simulator;
    private Fitter fitter;
    /// <summary>
    /// Observed variables other than the plot's x variable, in the order of Variables.Values. Their
    /// columns follow the x column in the output range. Only the model constructors set it.
    /// </summary>
    private TVariable[] vars;
    private IWorksheet outSheet;
    private IWorksheet fitSheet;
    private IWorksheet obsSheet;
    private IWorksheet symSheet;
    private IWorksheet dbgSheet;
    private ISheet chtSheet;
    private IChart chart;
    /// <summary>
    /// Two columns on the Sim sheet (step index and output type) that sit two columns left of
    /// output, as the -2 and -1 headers in PostSim show.
    /// </summary>
    private IRange info;
    /// <summary>
    /// Column 0 holds x. Then each variable in vars has its value column followed by one column per
    /// auxiliary variable.
    /// </summary>
    private IRange output;
    private IRange obs;
    private IRange sym;
    private IRange dbg;
    private IRange fdata;
    private ISeriesCollection scol;
    /// <summary>
    /// Date-time number format used for x cells when DateOffset is set. The constructor builds it.
    /// </summary>
    private string dformat;

    #region Initialization

    public SsgOutput( WorkbookView view )
    {
      this.view = view;
      this.chartName = "Chart";

      // Automatic recalculation is off, so the many single-cell writes during a run do not each
      // trigger a workbook recalculation.
      view.BackgroundCalculation = false;

      String dsep = view.ActiveWorkbookSet.Culture.DateTimeFormat.DateSeparator;
      String ddef = view.ActiveWorkbookSet.Culture.DateTimeFormat.ShortDatePattern;
      String tdef = view.ActiveWorkbookSet.Culture.DateTimeFormat.ShortTimePattern;
      // Keeps only the first two parts of the culture's short date pattern and appends the short
      // time pattern. For example, "M/d/yyyy" with separator "/" and time "h:mm tt" gives "M/d
      // h:mm tt", so the year is dropped.
      String[] snip = ddef.Split( dsep.ToCharArray() );
      dformat = "";
      if ( snip.Length >= 1 ) { dformat += snip[0]; }
      if ( snip.Length >= 2 ) { dformat += dsep + snip[1]; }
      // The space is added only when some date part exists. This keeps a leading blank out of a
      // format that has only a time part.
      if ( dformat != "" ) { dformat += " "; }
      dformat += tdef;
    }

    public SsgOutput( WorkbookView view, string chartName ) : this( view )
    {
      this.chartName = chartName;
    }

    /// <summary>
    /// Only the constructors that take a model set model, simulator, fitter and vars. Run, Fit,
    /// PostSim and PostFit need one of them.
    /// </summary>
    public SsgOutput( TWorkModel model, WorkbookView view ) : this( view )
    {
      this.model = model;
      this.simulator = model.Simulator;
      this.fitter = model.Fitter;
      // Filters out unobserved variables and the x variable itself, since the x variable already
      // fills column 0 of output.
      this.vars = ((TModel) model).Variables.Values.Where(v => v.Observed && v != ((TModel) model).PlotSet.Xvar).ToList().ToArray();
    }

    public SsgOutput( TWorkModel model, WorkbookView view, string chartName ) : this( model, view )
    {
      this.chartName = chartName;
    }

    #endregion

    #region Methods

    /// <summary>
    /// Reacquires the chart and ranges and wipes previous results without running the model. The
    /// update batch suppresses repaints while cells are cleared.
    /// </summary>
    public void Clear()
    {
      view.BeginUpdate();
      try { PreSim(); }
      finally { view.EndUpdate(); }
    }

    public void Run( SimMode mode = SimMode.Simulate, bool beginUpdate = true )
    {
      // Removing the handler before adding it keeps exactly one subscription, however often Run or
      // Fit is called on the same instance.
      simulator.OutputEvent -= Output;
      simulator.OutputEvent += Output;
      model.DebugProc -= Debug;
      model.DebugProc += Debug;

      // Passing false lets a caller that already holds a BeginUpdate batch nest this run inside
      // its own.
      if ( beginUpdate ) { view.BeginUpdate(); }

      try
      {
        // PreSim must run before model.Run, because Output writes through the info and output
        // ranges that PreSim acquires.
        PreSim();
        model.Run( mode );
        PostSim();
      }
      finally
      {
        if ( beginUpdate ) { view.EndUpdate(); }
      }
    }

    /// <summary>
    /// Runs a first simulation, fits, simulates again with the fitted values, and finally writes
    /// the fit report. The view is redrawn after each step.
    /// </summary>
    public void Fit( bool beginUpdate = true )
    {
      simulator.OutputEvent -= Output;
      simulator.OutputEvent += Output;
      fitter.OutputEvent -= FitOutput;
      fitter.OutputEvent += FitOutput;

      if ( beginUpdate ) { view.BeginUpdate(); }

      try
      {
        PreSim();
        model.Run( SimMode.Simulate );
        PostSim();

        // While the fitter iterates, its OutputEvent calls FitOutput, which redraws the chart
        // between iterations.
        model.Fit();
        // This second run refreshes the Sim columns and the predicted values with the fitted
        // parameters before PostSim and PostFit read them.
        model.Run( SimMode.Simulate );
        PostSim();

        PostFit();
      }
      finally
      {
        if ( beginUpdate ) { view.EndUpdate(); }
      }
    }

    /// <summary>
    /// The simulator calls this once per output step. The step index is used directly as a row
    /// offset into info and output, so a run writes rows 0 through the last index.
    /// </summary>
    private void Output( long index, OutType outType, ref bool abort )
    {
      Ndat = index + 1; // Number of data points

      info.Offset( (int) index, 0 ).Value = index;
      info.Offset( (int) index, 1 ).Value = outType.ToString();

      // The same DateOffset test is repeated in DumpObservations and PostSim, so the x data, the
      // observation times and the axis limits all use one scale, either numeric or date.
      if ( DateOffset == default( DateTime ) )
      {
        output.Offset( (int) index, 0 ).Value = model.PlotSet.Xvar.UnitValue;
        output.Offset( (int) index, 0 ).NumberFormat = "General";
      }
      else
      {
        output.Offset( (int) index, 0 ).Value = DateOffset.AddHours( model.PlotSet.Xvar.Value );
        output.Offset( (int) index, 0 ).NumberFormat = dformat;
      }
      // Column order must match BuildSeries. For example, variable A with auxiliaries A_lo and
      // A_up followed by variable B fills columns 1, 2, 3 and 4.
      int ncol = 1;
      for ( int i = 0; i < vars.Length; i++ )
      {
        output.Offset( (int) index, ncol ).Value = vars[i].UnitValue;
        ncol++;
        for ( int j = 0; j < vars[i].AuxVars.Count; j++ )
        {
          output.Offset( (int) index, ncol ).Value = vars[i].AuxVars[j].UnitValue;
          ncol++;
        }
      }
    }

    /// <summary>
    /// Progress callback from the fitter. It rebuilds the simulated series and the observation
    /// markers from the current cells, then forces a repaint. It never sets abort.
    /// </summary>
    private void FitOutput( FitAlgorithm algo, ref bool abort )
    {
      BuildSeries();
      DumpObservations();
      Refresh();
    }

    /// <summary>
    /// Writes one debug line at the row index supplied by the model: wall-clock time as text, the
    /// current simulated time in its unit, and the message.
    /// </summary>
    private void Debug( int index, string msg )
    {
      dbg.Offset( index, 0 ).NumberFormat = "HH:mm:ss.000";
      dbg.Offset( index, 0 ).Value = DateTime.Now.ToString( "HH:mm:ss.fff" );
      dbg.Offset( index, 1 ).Value = model.Sys.Tsim.UnitValue;
      dbg.Offset( index, 2 ).Value = msg;
    }

    /// <summary>
    /// Closes the caller's update batch so the view can repaint, then reopens it. This leaves the
    /// view in the same batched state it was found in.
    /// </summary>
    private void Refresh()
    {
      view.EndUpdate();
      view.Refresh();
      view.BeginUpdate();
    }

    private void BuildSeries()
    {
      int i;
      ISeries sblank;
      int c;
      int acol;

      // Deleting from the last index down keeps the remaining indices valid. This also removes the
      // observation series that DumpObservations added earlier.
      for ( i = scol.Count - 1; i >= 0; i-- ) { scol[i].Delete(); }
      // The placeholder takes index 0, so the series for output column k sits at index k while the
      // loop runs. It is deleted at the end.
      sblank = scol.Add();

      c = 1;		// column index
      acol = 0;	// first axis index

      for ( int d = 0; d < vars.Length; d++ )
      {
        // The returned colour is the one the variable's series actually got, and its auxiliaries
        // reuse it unless they carry a Tag.
        int rgb = BuildSeries( c, vars[d], vars[d].Color );
        c++;

        ISeries svar = scol[scol.Count - 1];
        int c_error_min = -1;
        int c_error_max = -1;

        for ( int a = 0; a < vars[d].AuxVars.Count; a++ )
        {
          // Auxiliaries with a Tag are passed the 0xFFFFFF sentinel, which leaves the chart's
          // default colour in place.
          if ( vars[d].AuxVars[a].Tag != null ) { BuildSeries( c, vars[d].AuxVars[a], 0xFFFFFF ); }
          else { BuildSeries( c, vars[d].AuxVars[a], rgb ); }
          c++;

          ISeries saux = scol[scol.Count - 1];

          // Auxiliary names containing "_lo" or "_up" mark lower and upper bounds. Their lines are
          // made fully transparent, so the bounds appear only as the error bars built below.
          if ( vars[d].AuxVars[a].Name.Contains( "_lo" ) )
          {
            c_error_min = c - 1;
            saux.Format.Line.Transparency = 1.0;
          }
          if ( vars[d].AuxVars[a].Name.Contains( "_up" ) )
          {
            c_error_max = c - 1;
            saux.Format.Line.Transparency = 1.0;
          }
        }

        // Error bars?
        if ( c_error_min > -1 && c_error_max > -1 )
        {
          // Builds a sheet-qualified reference to rows 0 through Ndat-1 of the bound column. This
          // is the same length as the variable's own series.
          string errorRangeMin = "=" + output.Worksheet.Name + "!" + output.Range[0, c_error_min, (int) Ndat - 1, c_error_min].Address;
          string errorRangeMax = "=" + output.Worksheet.Name + "!" + output.Range[0, c_error_max, (int) Ndat - 1, c_error_max].Address;
          // The bound columns are given as custom error amounts, plus from _up and minus from _lo.
          // DataR treats them the same way, as distances from the variable's value.
          svar.ErrorBar( ErrorBarDirection.Y, ErrorBarInclude.Both, ErrorBarType.Custom, errorRangeMax, errorRangeMin );
          svar.ErrorBars.EndStyle = EndStyleCap.None;
          // The bar colour is the variable's line colour, shifted by PlotSet.CIBrightness through
          // ChangeColorBrightness.
          svar.ErrorBars.Format.Line.ForeColor.RGB = ChangeColorBrightness( Color.FromArgb( rgb ), model.PlotSet.CIBrightness );
          svar.ErrorBars.Format.Line.Weight = model.PlotSet.CIWeight;
        }

        // scol[c - 1] is the last series added for this variable, because the placeholder occupies
        // index 0.
        if ( scol[c - 1].AxisGroup == AxisGroup.Secondary ) { acol++; }
      }

      // If all series plotted on right axis, then shift them to the left axis
      if ( acol == scol.Count - 1 ) { scol[0].AxisGroup = AxisGroup.Primary; }

      sblank.Delete();
    }

    /// <summary>
    /// Adds one series for output column c and writes that column's header. The name "FullName
    /// (Unit)" is the key that DumpObservations and SeriesVariable search for, and that DataR and
    /// PlotR split apart.
    /// </summary>
    private int BuildSeries( int c, TSymbol v, int color = 0xFFFFFF )
    {
      ISeries s = scol.Add();
      DisplayHeader( c, v );

      s.Name = v.FullName + " (" + v.Unit.Name + ")";
      // With no rows written yet (Ndat 0), the series gets no data ranges, because a range ending
      // at row -1 cannot be formed.
      if ( Ndat > 0 )
      {
        s.XValues = output.Range[0, 0, (int) Ndat - 1, 0];
        s.Values = output.Range[0, c, (int) Ndat - 1, c];
      }
      if ( v.Axis != 0 ) { s.AxisGroup = AxisGroup.Secondary; }
      s.MarkerStyle = MarkerStyle.None;
      s.Format.Line.Weight = 1.5;

      if ( v.Line != 0 ) { s.Format.Line.DashStyle = LineDashStyle.Dash; }
      // 0xFFFFFF is a sentinel for "keep the chart's colour", so pure white can never be requested
      // through this parameter.
      if ( color != 0xFFFFFF ) { s.Format.Line.ForeColor.RGB = ColorFromRGB( color ); }

      // Reads the colour back after styling, so a series left on the default colour still reports
      // the colour the chart assigned.
      return s.Format.Line.ForeColor.RGB.ToArgb();
    }

    private void PreSim()
    {
      // Acquire chart
      String[] snipChart = chartName.Split( '.' );
      // A sheet matches by its visible name or by the ID that SheetEx returns for it. The first
      // match wins.
      foreach ( ISheet s in view.ActiveWorkbook.Sheets ) { if ( s.Name == snipChart[0] || SheetEx.ID( s ) == snipChart[0] ) { chtSheet = s; break; } }
      if ( chtSheet == null ) { throw new Exception( "Invalid chart name!" ); }

      // Acquire chart object
      if ( snipChart.Length == 1 )
      {
        // A single-part name must refer to a chart sheet. If the matched sheet is a worksheet, the
        // cast throws InvalidCastException.
        IChartSheet chartSheet = (IChartSheet) chtSheet;
        chart = chartSheet.Chart;
      }
      else
      {
        // For "Results.Chart 1", the shape "Chart 1" is looked up on sheet Results. Any parts
        // after the second are ignored.
        IShape shChart = ((IWorksheet) chtSheet).Shapes[snipChart[1]];
        chart = shChart.Chart;
      }
      scol = chart.SeriesCollection;

      // Acquire worksheets
      outSheet = view.ActiveWorkbook.Worksheets["Sim"];
      fitSheet = view.ActiveWorkbook.Worksheets["Fit"];
      obsSheet = view.ActiveWorkbook.Worksheets["Observations"];
      symSheet = view.ActiveWorkbook.Worksheets["Symbols"];
      dbgSheet = view.ActiveWorkbook.Worksheets["Debug"];

      // Acquire ranges
      info = outSheet.Range["info"];
      output = outSheet.Range["output"];
      obs = obsSheet.Range["obs"];
      sym = symSheet.Range["vars"];
      dbg = dbgSheet.Range["debug"];
      fdata = fitSheet.Range["fdata"];

      // Clear all previous simulation output and statistics
      ClearRange( info.Offset( -2, 0 ) );
      ClearRange( obs.Offset( -2, 0 ) );
      ClearRange( sym );
      ClearRange( fdata );
      fitSheet.Range["FitSet"].Clear();
      fitSheet.Range["FitSum"].Clear();

      // Freeze axis label column and top rows
      FreezePanes( output.Offset( 0, 1 ) );
      FreezePanes( obs );
      FreezePanes( sym );
      FreezePanes( dbg );
    }

    private void PostSim()
    {
      chart.ChartType = ChartType.XYScatterLinesNoMarkers;
      chart.PlotArea.Format.Line.Visible = true;
      chart.HasTitle = false;

      // Headers for the two info columns, which sit at output offsets -2 and -1. Each string is
      // "name,unit", which DisplayHeader splits.
      DisplayHeader( -1, "Type,-" );
      DisplayHeader( -2, "Index,-" );
      DisplayHeader( 0, model.PlotSet.Xvar );
      BuildSeries();

      // Each axis block first resets scale, crossing and gridlines to defaults, then applies the
      // PlotSet options, so settings from a previous run do not carry over.
      if ( chart.HasAxis[AxisType.Category, AxisGroup.Primary] )
      {
        IAxis axis = chart.Axes[AxisType.Category, AxisGroup.Primary];
        axis.HasTitle = true;
        axis.ScaleType = ScaleType.Linear;
        axis.MinimumScaleIsAuto = true;
        axis.MaximumScaleIsAuto = true;
        axis.Crosses = AxisCrosses.Automatic;
        axis.HasMinorGridlines = false;
        axis.HasMajorGridlines = model.PlotSet.Xgrid;
        axis.TickLabels.Font.Size = model.PlotSet.Xfont;
        // The cast applies to Xfont before the 1.2 factor, so the title is 20 percent larger than
        // the integer part of the tick font.
        axis.AxisTitle.Font.Size = (int) model.PlotSet.Xfont * 1.2;
        if ( model.PlotSet.Xlog ) { axis.Crosses = AxisCrosses.Minimum; axis.ScaleType = ScaleType.Logarithmic; }

        // When time is on the x axis, the axis ends at Tend. It starts at 0, or at DateOffset in
        // date mode, unless the scale is logarithmic, where a minimum of 0 is not allowed.
        if ( model.PlotSet.Xvar == model.Sys.Tsim )
        {
          if ( DateOffset == default( DateTime ) )
          {
            axis.AxisTitle.Text = "Time (" + model.PlotSet.Xvar.Unit.Name + ")";
            axis.MaximumScale = model.Sys.Tend.UnitValue;
            if ( !model.PlotSet.Xlog ) { axis.MinimumScale = 0.0; }
          }
          else
          {
            axis.AxisTitle.Text = "Date & Time";
            // Date cells hold OLE automation serial dates, so the axis limits must be given as
            // OADate values to match them.
            axis.MaximumScale = DateOffset.AddHours( model.Sys.Tend.Value ).ToOADate();
            if ( !model.PlotSet.Xlog ) { axis.MinimumScale = DateOffset.ToOADate(); }

          }
        }
        else { axis.AxisTitle.Text = model.PlotSet.Xvar.FullName + " (" + model.PlotSet.Xvar.Unit.Name + ")"; }
        if ( model.PlotSet.Xlog ) { axis.ScaleType = ScaleType.Logarithmic; }
      }

      if ( chart.HasAxis[AxisType.Value, AxisGroup.Primary] )
      {
        IAxis axis = chart.Axes[AxisType.Value, AxisGroup.Primary];
        axis.HasTitle = true;
        axis.ScaleType = ScaleType.Linear;
        axis.MinimumScaleIsAuto = true;
        axis.MaximumScaleIsAuto = true;
        axis.Crosses = AxisCrosses.Automatic;
        axis.HasMinorGridlines = false;
        axis.HasMajorGridlines = model.PlotSet.Ygrid;
        axis.TickLabels.Font.Size = model.PlotSet.Yfont;
        axis.AxisTitle.Font.Size = (int) model.PlotSet.Yfont * 1.2;
        if ( model.PlotSet.Ylog ) { axis.Crosses = AxisCrosses.Minimum; axis.ScaleType = ScaleType.Logarithmic; }

        // Without a Yvar, the title comes from the first series' name, or reads "Variable." when
        // the chart has no series.
        if ( model.PlotSet.Yvar == null ) { if ( chart.SeriesCollection.Count == 0 ) axis.AxisTitle.Text = "Variable."; else axis.AxisTitle.Text = chart.SeriesCollection[0].Name + "\n"; }
        else { axis.AxisTitle.Text = model.PlotSet.Yvar.FullName + " (" + model.PlotSet.Yvar.Unit.Name + ")\n"; }
      }

      // The secondary value axis gets no title or gridlines, but shares the y font size and log
      // setting with the primary axis.
      if ( chart.HasAxis[AxisType.Value, AxisGroup.Secondary] )
      {
        IAxis axis = chart.Axes[AxisType.Value, AxisGroup.Secondary];
        axis.HasTitle = false;
        axis.ScaleType = ScaleType.Linear;
        axis.MinimumScaleIsAuto = true;
        axis.MaximumScaleIsAuto = true;
        axis.Crosses = AxisCrosses.Automatic;
        axis.HasMinorGridlines = false;
        axis.HasMajorGridlines = false;
        axis.TickLabels.Font.Size = model.PlotSet.Yfont;
        if ( model.PlotSet.Ylog ) { axis.Crosses = AxisCrosses.Minimum; axis.ScaleType = ScaleType.Logarithmic; }
      }

      // This must follow BuildSeries, because DumpObservations finds each variable's simulated
      // series by name to copy its colour and axis group.
      DumpObservations();
      DumpSymbols();
      ShowDiagnostics();
      if ( chart.HasLegend )
      {
        ILegend legend = chart.Legend;

        legend.Position = LegendPosition.Right;
        legend.Format.Line.Visible = true;
      }

      //Select the chart
      chtSheet.Select();

      //Show the new plot
      Refresh();
    }

    /// <summary>
    /// Writes the fit report into named cells and the fdata area. A non-null sheet redirects the
    /// output and, since fitSheet and fdata are fields, also redirects every later call until
    /// PreSim rebinds them.
    /// </summary>
    public void PostFit( IWorksheet sheet = null )
    {
      // Set the sheet pointers
      if ( sheet != null )
      {
        fitSheet = sheet;
        fdata = fitSheet.Range["fdata"];

        // Clear all data of the worksheet
        ClearRange( fdata );
        fitSheet.Range["FitSet"].Clear();
        fitSheet.Range["FitSum"].Clear();
      }

      // Running row offset below fdata. The report has four sections (variables, parameters,
      // correlations, observations), each with a red title row, a bold header row, its data rows
      // and one blank row.
      int offset = 0;

      // Settings and statistics
      fitSheet.Range["Source"].Value = model.Name;
      fitSheet.Range["Bayes"].Value = model.Fitter.Settings.Bayes ? "Yes" : "No";
      fitSheet.Range["PorrBayes"].Value = model.Fitter.Settings.PorrBayes ? "Yes" : "No";
      fitSheet.Range["Algo"].Value = model.Fitter.Settings.Method.ToString();
      fitSheet.Range["Stop"].Value = model.Fitter.Settings.Stop;
      fitSheet.Range["Stop"].NumberFormat = "0.0E+00";
      fitSheet.Range["Nitr"].Value = model.Fitter.Algo.Iterations;
      fitSheet.Range["Nsim"].Value = model.Fitter.Algo.Simulations;
      fitSheet.Range["CPUtime"].Value = model.Fitter.Algo.CPUtime;
      fitSheet.Range["Nobs"].Value = model.Fitter.Algo.Fmod.Nobs;
      fitSheet.Range["Npar"].Value = model.Fitter.Algo.Fmod.Npar;
      fitSheet.Range["Df"].Value = model.Fitter.Algo.Fmod.Df;
      fitSheet.Range["RMS"].Value = model.Fitter.Algo.Fmod.RMS;
      fitSheet.Range["RR"].Value = model.Fitter.Algo.Fmod.RR;
      fitSheet.Range["Akaike"].Value = model.Fitter.Algo.Fmod.AIC;
      fitSheet.Range["Cnum"].Value = model.Fitter.Algo.Fmod.LCN;
      fitSheet.Range["WSS"].Value = model.Fitter.Algo.Fmod.WSS;
      fitSheet.Range["PSS"].Value = model.Fitter.Algo.Fmod.PSS;
      fitSheet.Range["TSS"].Value = model.Fitter.Algo.Fmod.TSS;
      fitSheet.Range["OSS"].Value = model.Fitter.Algo.Fmod.OSS;
      fitSheet.Range["LL"].Value = model.Fitter.Algo.Fmod.LL;
      fitSheet.Range["SW"].Value = model.Fitter.Algo.Fmod.SW;
      fitSheet.Range["SY"].Value = model.Fitter.Algo.Fmod.SY;
      fitSheet.Range["SYY"].Value = model.Fitter.Algo.Fmod.SYY;

      // Data
      SetText( fitSheet.Range["FData"].Offset( offset, 0 ), "VARIABLES", 0, true, Colors.Red ); offset++;
      SetText( fitSheet.Range["FData"].Offset( offset, 0 ), "Var", 0, true ); 
      SetText( fitSheet.Range["FData"].Offset( offset, 1 ), "Unit", 0, true ); 
      SetText( fitSheet.Range["FData"].Offset( offset, 2 ), "Weight", 0, true ); 
      SetText( fitSheet.Range["FData"].Offset( offset, 3 ), "LogDist", 0, true ); 
      offset++;
      // Only observed variables that have at least one observation are listed, excluded
      // observations included.
      foreach ( TVariable v in model.Variables.Values.Where( v => v.Observed && v.Observations.Count > 0 ) )
      {
        fitSheet.Range["FData"].Offset( offset, 0 ).Value = v.FullName;
        fitSheet.Range["FData"].Offset( offset, 1 ).Value = v.Unit.Name;
        fitSheet.Range["FData"].Offset( offset, 2 ).Value = v.Weighting.ToString();
        fitSheet.Range["FData"].Offset( offset, 3 ).Value = v.LogDist ? "Yes" : "No";
        offset++;
      }

      // Offset line
      offset++;

      // Parameters
      SetText( fitSheet.Range["FData"].Offset( offset, 0 ), "PARAMETERS", 0, true, Colors.Red ); offset++;
      SetText( fitSheet.Range["FData"].Offset( offset, 0 ), "Parm", 0, true ); 
      SetText( fitSheet.Range["FData"].Offset( offset, 1 ), "Unit", 0, true ); 
      SetText( fitSheet.Range["FData"].Offset( offset, 2 ), "Type", 0, true ); 
      SetText( fitSheet.Range["FData"].Offset( offset, 3 ), "LogDist", 0, true ); 
      SetText( fitSheet.Range["FData"].Offset( offset, 4 ), "Pop", 0, true ); 
      SetText( fitSheet.Range["FData"].Offset( offset, 5 ), "Ini", 0, true ); 
      SetText( fitSheet.Range["FData"].Offset( offset, 6 ), "Fit", 0, true ); 
      SetText( fitSheet.Range["FData"].Offset( offset, 7 ), "se", 0, true ); 
      SetText( fitSheet.Range["FData"].Offset( offset, 8 ), "cv(%)", 0, true ); 
      offset++;
      // Every writable parameter gets a row with its initial value. Fit, se and cv are filled only
      // for fitted parameters, and Pop only for fitted Bayesian ones.
      foreach ( TParameter p in model.Parameters.Values.Where( p => p.ReadOnly == false ) )
      {
        fitSheet.Range["FData"].Offset( offset, 0 ).Value = p.FullName;
        fitSheet.Range["FData"].Offset( offset, 1 ).Value = p.Unit.Name;
        fitSheet.Range["FData"].Offset( offset, 2 ).Value = p.FitType( model.Fitter.Settings.Bayes, false );
        fitSheet.Range["FData"].Offset( offset, 3 ).Value = p.LogDist ? "Yes" : "No";
        fitSheet.Range["FData"].Offset( offset, 5 ).Value = p.UnitPini;
        if ( p.Fitted )
        {
          fitSheet.Range["FData"].Offset( offset, 6 ).Value = p.UnitValue;
          fitSheet.Range["FData"].Offset( offset, 7 ).Value = p.UnitSdev;
          // With UnitSdev 0.1 and UnitValue 2.0 the cell receives 5.0. A fitted value of zero
          // gives an infinite or NaN result under double arithmetic.
          fitSheet.Range["FData"].Offset( offset, 8 ).Value = p.UnitSdev / p.UnitValue * 100.0;	// IMPORTANT: This only works as the column has already been set to Percentage
          if ( p.Bayes ) { fitSheet.Range["FData"].Offset( offset, 4 ).Value = p.UnitPopValue; }
        }
        offset++;
      }

      // Offset line
      offset++;

      // Correlations
      SetText( fitSheet.Range["FData"].Offset( offset, 0 ), "CORRELATIONS", 0, true, Colors.Red ); offset++;
      SetText( fitSheet.Range["FData"].Offset( offset, 0 ), "Parm1", 0, true ); 
      SetText( fitSheet.Range["FData"].Offset( offset, 1 ), "Parm2", 0, true ); 
      SetText( fitSheet.Range["FData"].Offset( offset, 2 ), "Corr", 0, true ); 
      SetText( fitSheet.Range["FData"].Offset( offset, 3 ), "Covar", 0, true ); 
      offset++;
      // Lists each unordered pair once, from the upper triangle of the correlation and covariance
      // matrices. Three fitted parameters give the pairs (0,1), (0,2) and (1,2), and fewer than
      // two give no rows.
      for ( int i = 0; i < model.Fitter.Parameters.Length - 1; i++ ) { for ( int j = i + 1; j < model.Fitter.Parameters.Length; j++ )
      {
        fitSheet.Range["FData"].Offset( offset, 0 ).Value = model.Fitter.Parameters[i].FullName;
        fitSheet.Range["FData"].Offset( offset, 1 ).Value = model.Fitter.Parameters[j].FullName;
        fitSheet.Range["FData"].Offset( offset, 2 ).Value = model.Fitter.Algo.Fmod.Corr[i, j];
        fitSheet.Range["FData"].Offset( offset, 3 ).Value = model.Fitter.Algo.Fmod.Covr[i, j];
        offset++;
      } }

      // Offset line
      offset++;

      // Observations
      SetText( fitSheet.Range["FData"].Offset( offset, 0 ), "OBSERVATIONS", 0, true, Colors.Red ); offset++;
      SetText( fitSheet.Range["FData"].Offset( offset, 0 ), "Var", 0, true ); 
      SetText( fitSheet.Range["FData"].Offset( offset, 1 ), "Unit", 0, true ); 
      SetText( fitSheet.Range["FData"].Offset( offset, 2 ), "Time (h)", 0, true ); 
      SetText( fitSheet.Range["FData"].Offset( offset, 3 ), "Obs", 0, true ); 
      SetText( fitSheet.Range["FData"].Offset( offset, 4 ), "Est", 0, true ); 
      SetText( fitSheet.Range["FData"].Offset( offset, 5 ), "Res", 0, true ); 
      SetText( fitSheet.Range["FData"].Offset( offset, 6 ), "Sdev", 0, true ); 
      SetText( fitSheet.Range["FData"].Offset( offset, 7 ), "Weight", 0, true ); 
      offset++;
      // One row per observation known to the fitter. The residual is the observed minus the
      // predicted value, both in display units.
      for ( int i = 0; i < model.Fitter.Observations.Length; i++ ) 
      {
        fitSheet.Range["FData"].Offset( offset, 0 ).Value = model.Fitter.Observations[i].Variable.FullName;
        fitSheet.Range["FData"].Offset( offset, 1 ).Value = model.Fitter.Observations[i].Variable.Unit.Name;
        fitSheet.Range["FData"].Offset( offset, 2 ).Value = model.Fitter.Observations[i].Tobs;
        fitSheet.Range["FData"].Offset( offset, 3 ).Value = model.Fitter.Observations[i].UnitValue;
        fitSheet.Range["FData"].Offset( offset, 4 ).Value = model.Fitter.Observations[i].UnitVpred;
        fitSheet.Range["FData"].Offset( offset, 5 ).Value = model.Fitter.Observations[i].UnitValue - model.Fitter.Observations[i].UnitVpred;
        fitSheet.Range["FData"].Offset( offset, 6 ).Value = model.Fitter.Observations[i].UnitSfit;
        fitSheet.Range["FData"].Offset( offset, 7 ).Value = model.Fitter.Observations[i].Weight;
        offset++;
      }
    }

    /// <summary>
    /// Writes the two header rows above output column col, the name at -2 and the unit in
    /// parentheses at -1. A TVariable supplies its own name and unit and hides its column when
    /// NoPlot is set.
    /// </summary>
    private void DisplayHeader( int col, object v )
    {
      String name;
      String unit;

      if ( v is TVariable )
      {
        TVariable variable = v as TVariable;

        name = variable.FullName;
        unit = variable.Unit.Name;
        output.Offset( 0, col ).EntireColumn.Hidden = variable.NoPlot;
      }
      else
      {
        // Any other object is formatted through ToString as "name,unit". For "Index,-" this gives
        // name "Index" and unit "-", and a text without a comma makes the [1] index throw.
        name = v.ToString().Split( ',' )[0];
        unit = v.ToString().Split( ',' )[1];
        output.Offset( 0, col ).EntireColumn.Hidden = false;
      }
      output.Offset( -2, col ).Value = name;
      output.Offset( -1, col ).Value = "(" + unit + ")";
      output.Offset( -2, col ).Font.Bold = true;
      output.Offset( -1, col ).Font.Bold = true;
    }

    /// <summary>
    /// Copies the simulator's run statistics into named cells on the Debug sheet.
    /// </summary>
    private void ShowDiagnostics()
    {
      SetText( dbgSheet.Range["CPUtime"], simulator.Stats.CPUtime );
      SetText( dbgSheet.Range["dXmin"], simulator.Stats.dXmin );
      SetText( dbgSheet.Range["dXmax"], simulator.Stats.dXmax );
      SetText( dbgSheet.Range["dXnum"], simulator.Stats.dXnum );
      SetText( dbgSheet.Range["dXdec"], simulator.Stats.dXdec );
    }

    private void DumpSymbols()
    {
      // Each group is written under its own named range on the Symbols sheet, with the group title
      // one row above it.
      DumpSymbols( "vars", "Variables", model.Variables.Values.ToList<TSymbol>(), 0 );
      DumpSymbols( "pars", "Parameters", model.Parameters.Values.ToList<TSymbol>(), 0 );
      DumpSymbols( "cons", "Constants", model.Constants.Values.ToList<TSymbol>(), 0 );
      DumpSymbols( "evts", "Events", model.EvtConstants.Values.ToList<TSymbol>(), 0 );
    }

    private void DumpSymbols( string tag, string header, List<TSymbol> symbols, int offset = 0 )
    {
      symSheet.Range[tag].Offset( -1 + offset, 0 ).Value = header;
      symSheet.Range[tag].Offset( -1 + offset, 0 ).Font.Bold = true;
      int c = 0;
      foreach ( TSymbol v in symbols )
      {
        // Highlighting applies only to writable parameters and to objects whose exact type is
        // TConstant, not subclasses. Yellow means the value differs from PopValue; light blue
        // means it equals PopValue but differs from the default Vdef.
        if ( ( v is TParameter && !v.ReadOnly ) || v.GetType() == typeof( TConstant ) )
        {
          if ( v.Value != v.PopValue ) { symSheet.Range[tag].Offset( c, 1 ).Interior.Color = Colors.Yellow; }
          else if ( v.Value != v.Vdef ) { symSheet.Range[tag].Offset( c, 1 ).Interior.Color = Colors.LightBlue; }
        }
        // The highlight above uses row c while these writes use c + offset. The two line up only
        // because every caller passes an offset of 0.
        symSheet.Range[tag].Offset( c + offset, 0 ).Value = v.FullName;
        symSheet.Range[tag].Offset( c + offset, 1 ).Value = v.UnitValue;
        symSheet.Range[tag].Offset( c + offset, 2 ).Value = v.Unit.Name;
        c++;
      }
    }

    /// <summary>
    /// Lays out one four-column block per variable that has non-excluded observations: time, value,
    /// prediction and a narrow spacer. For example, the second such variable occupies columns 4 to
    /// 7 from obs. It also adds a marker series for each block when x is time.
    /// </summary>
    private void DumpObservations()
    {
      int col = 0;

      // Display all variables that have observations
      foreach ( TVariable v in model.Variables.Values ) { if ( v.Observations.Where( obs => !obs.Exclude ).ToList().Count > 0 )
        {
          // Display ID
          SetText( obs.Offset( -2, 4 * col + 0 ), v.FullName, 0, true ); SetText( obs.Offset( -2, 4 * col + 1 ), v.Unit.Name );

          // Display header
          SetText( obs.Offset( -1, 4 * col + 0 ), "Time", 0, true ); SetText( obs.Offset( -1, 4 * col + 1 ), "Value", 0, true ); SetText( obs.Offset( -1, 4 * col + 2 ), "Vpred", 0, true );
          obs.Offset( 0, 4 * col + 3 ).ColumnWidth = 2;

          // Hide column?
          obs.Offset( -1, 4 * col + 0 ).EntireColumn.Hidden = v.NoPlot;
          obs.Offset( -1, 4 * col + 1 ).EntireColumn.Hidden = v.NoPlot;
          obs.Offset( -1, 4 * col + 2 ).EntireColumn.Hidden = v.NoPlot;
        }

        // The block index col only advances when rows > 0, so it stays in step with the header
        // test above, which checks for the same non-excluded observations.
        int rows = 0;
        foreach ( TObservation o in v.Observations.Where( obs => !obs.Exclude ) )
        {
          // Write time values either as date or as numerical value
          if ( DateOffset == default( DateTime ) )
          {
            obs.Offset( rows, 4 * col ).Value = o.UnitTobs;
            obs.Offset( rows, 4 * col ).NumberFormat = "General";
          }
          else
          {
            obs.Offset( rows, 4 * col ).Value = DateOffset.AddHours( o.Tobs );
            obs.Offset( rows, 4 * col ).NumberFormat = dformat;
          }
          // Write remaining values
          obs.Offset( rows, 4 * col + 1 ).Value = o.UnitValue;
          obs.Offset( rows, 4 * col + 2 ).Value = o.UnitVpred;
          rows++;
        }

        // Plot the observations?
        if ( rows > 0 ) { if ( model.PlotSet.Xvar == null || model.PlotSet.Xvar == model.Sys.Tsim )
          {
            // Find series for variable of interest
            ISeries vc = null;
            // The simulated series is looked up by its "FullName (Unit)" name. Variables not in
            // vars have no such series and get no markers.
            for ( int c = 0; c < scol.Count; c++ ) { ISeries s = scol[c]; if ( s.Name == v.FullName + " (" + v.Unit.Name + ")" ) { vc = s; break; } }

            if ( vc != null )
            {
              ISeries so = scol.Add();
              // Square brackets mark an observation series. DataR and PlotR turn this into an
              // "obs" suffix when they split the name.
              so.Name = v.FullName + " [" + v.Unit.Name + "]";
              so.XValues = obs.Range[0, 4 * col + 0, rows - 1, 4 * col + 0];
              so.Values = obs.Range[0, 4 * col + 1, rows - 1, 4 * col + 1];
              so.Format.Line.Visible = false;
              so.MarkerStyle = MarkerStyle.Circle;
              so.MarkerSize = 7.0;
              so.MarkerBackgroundColor = vc.Format.Line.ForeColor.RGB;
              so.AxisGroup = vc.AxisGroup;
            }
          }
          col++;
        }
      }
    }

    /// <summary>
    /// Writes a value left-aligned. Bold is always set from the argument, the colour defaults to
    /// black, and a size of 0 leaves the font size unchanged.
    /// </summary>
    private void SetText( IRange r, object value, int size = 0, bool bold = false, Nullable<Color> color = null )
    {
      if ( color == null ) { color = Colors.Black; }
      r.Value = value;
      r.Font.Bold = bold;
      r.Font.Color = color.Value;
      if ( size != 0 ) { r.Font.Size = size; }
      r.HorizontalAlignment = HAlign.Left;
    }

    public void ClearRange( IRange r )
    {
      // Shifts the sheet's used range down by r.Row rows and clears it. When the used range starts
      // at row 0, this clears every used column from row r.Row down to the end of the used area.
      r.Worksheet.UsedRange.Offset( r.Row, 0 ).Clear();
    }

    public void FreezePanes( IRange r )
    {
      // Hidden sheets are skipped. For visible ones, the sheet and cell are selected so the freeze
      // lands above and left of r; this changes the active sheet as a side effect.
      if ( r.Worksheet.Visible == SheetVisibility.Visible )
      {
        r.Worksheet.Select();
        r.Select();
        r.Worksheet.WindowInfo.FreezePanes = true;
      }
    }

    #endregion

    #region Exchange functions

    /// <summary>
    /// System.Drawing reads the int as ARGB, so a plain RGB value such as 0x0000FF carries an alpha
    /// byte of 0 into the conversion.
    /// </summary>
    private Color ColorFromRGB(int rgb)
    {
      System.Drawing.Color col = System.Drawing.Color.FromArgb(rgb);

      return SpreadsheetGear.Drawing.Color.GetSpreadsheetGearColor(col);
    }

    /// <summary>
    /// Writes two R scripts. The data script sits next to file with the extension replaced, so
    /// "plot.R" gives "plot.Data.R". The plot script sets the working directory, sources the data
    /// script, then draws every exported series.
    /// </summary>
    public void StoreR(string file)
    {
      StringBuilder sb = new StringBuilder();
      
      // Data file name
      string datafile;

      datafile = Path.ChangeExtension(file, ".Data.R");

      // Check for dates on axis
      string[] dpatterns = { "d", "m", "y", "h", "m" };
      // The x axis counts as time when the lowercased tick format contains d, m, y or h. "General"
      // does not match, while "m/d hh:mm" does.
      string pattern = chart.Axes[AxisType.Category, AxisGroup.Primary].TickLabels.NumberFormat.ToLower();
      bool xTime = dpatterns.Any(pattern.Contains);

      // Acquire all series
      List<ISeries> series = ChartSeries();

      sb.AppendLine("# DORVOZA++ R DATA SCRIPT\n");

      // Date conversion
      if (xTime)
      {
        sb.AppendLine("# Conversion of Excel dates (time serials) to R dates");
        // Excel serials count days from 1899-12-30, so multiplying by 86400 gives POSIXct seconds.
        // Serial 1.5 becomes 1899-12-31 12:00.
        sb.AppendLine("Excel2RDate <- function(date) { return(as.POSIXct(date *(60*60*24), origin=\"1899-12-30\")) }\n");
      }

      // Loop over all series
      foreach (ISeries s in series) {DataR(sb, s, xTime); }

      // Save to file
      datafile.WriteFile(sb.ToString());

      // Clear text buffer
      sb.Clear();

      sb.AppendLine("# DORVOZA++ R PLOT SCRIPT\n");
      sb.AppendLine("# Please adjust the following line if you moved the scripts to a different directory.");
      sb.AppendLine("setwd(\"" + Path.GetDirectoryName(file).Replace("\\", "/") + "\")\n");

      sb.AppendLine("# Load the data definitions");
      sb.AppendLine("source(\"" + Path.GetFileName(datafile) + "\")\n");

      // Plot series on left axis
      bool init = true;
      // The first series on each axis group draws the frame with plot(), and later ones overlay
      // with lines(). The flag is reset before the secondary group.
      foreach (ISeries s in series.Where(s => s.AxisGroup == AxisGroup.Primary)) { PlotR(sb, s, init, AxisGroup.Primary, xTime); init = false; }

      // Plot series on right axis
      init = true;
      foreach (ISeries s in series.Where(s => s.AxisGroup == AxisGroup.Secondary)) { PlotR(sb, s, init, AxisGroup.Secondary, xTime); init = false; }

      file.WriteFile(sb.ToString());
    }

    /// <summary>
    /// Emits X and Y vectors and a data frame for one series, named after it. "Conc (mg/L)" splits
    /// into ["Conc ", "mg/L", ""] and gives "Conc"; "Conc [mg/L]" gives "Concobs".
    /// </summary>
    private void DataR(StringBuilder sb, ISeries serie, bool xTime)
    {
      double[] x;
      double[] y;

      char[] trimChars = { '=', '{', '}' };
      char[] splitChars = { '(', ')', '[', ']' };

      string[] snip = serie.Name.Split(splitChars);
      string seriesName = snip[0].Trim();
      if (snip.Length == 3) { seriesName += snip[2].Trim(); }
      if (serie.Name.Contains("[")) { seriesName += "obs"; }

      if (serie.Values.ToString().StartsWith("={"))
      {
        x = serie.XValues.ToString().Trim(trimChars).Split(',').Select(r => Convert.ToDouble(r)).ToArray();
        y = serie.Values.ToString().Trim(trimChars).Split(',').Select(r => Convert.ToDouble(r)).ToArray();
      }
      else
      {
        String[] xsnip = serie.XValues.ToString().Trim(trimChars).Split('!');
        String[] ysnip = serie.Values.ToString().Trim(trimChars).Split('!');

        // The sheet named in the x reference is also used to resolve the y address. Empty cells
        // leave 0 in the arrays, since new double arrays start at zero.
        IWorksheet sheet = view.ActiveWorkbook.Worksheets[xsnip[0]];
        IRange rx = sheet.Range[xsnip[1]];
        IRange ry = sheet.Range[ysnip[1]];

        object[,] ax = (object[,])rx.Cells.Value;
        object[,] ay = (object[,])ry.Cells.Value;

        int rows = ax.GetLength(0);
        x = new double[rows];
        y = new double[rows];

        for (int i = 0; i < rows; i++)
        {
          if (ax[i, 0] != null) { x[i] = (double)ax[i, 0]; }
          if (ay[i, 0] != null) { y[i] = (double)ay[i, 0]; }
        }
      }

      // String.Join formats the doubles with the current culture.
      String l1 = "X" + seriesName + " <- c(" + String.Join(",", x) + ")\n";
      String l2 = "Y" + seriesName + " <- c(" + String.Join(",", y) + ")\n";
      sb.AppendLine(l1);
      sb.AppendLine(l2);

      if (xTime) { String xname = "X" + seriesName; sb.AppendLine(xname + " <- Excel2RDate(" + xname + ")"); }

      // Reconstruct the actual values if errors bars are given
      if (seriesName.EndsWith("_lo"))
      {
        String ytemp = "Y" + seriesName.Replace("_lo", "");
        String expr = ytemp + "_lo <- " + ytemp + " - " + ytemp + "_lo";
        sb.AppendLine(expr);
      }
      else if (seriesName.EndsWith("_up"))
      {
        String ytemp = "Y" + seriesName.Replace("_up", "");
        String expr = ytemp + "_up <- " + ytemp + " + " + ytemp + "_up";
        sb.AppendLine(expr);
      }

      // Create data frame
      String l3 = seriesName + " <- data.frame(x=X" + seriesName + ",y=Y" + seriesName + ")\n";
      sb.AppendLine(l3);
      
      // In case of observations, also create data frame for error bars
      if (seriesName.EndsWith("obs") && serie.HasErrorBars)
      {
        // Check if assay errors have been defined for this observation
        String varName = seriesName.Remove(seriesName.Length - 3, 3);
        TVariable v = model.FindSymbol<TVariable>(varName);
        if (v != null) { if (v.Sd0 != 0 || v.Sd1 != 0 || v.Sd2 != 0 || v.Sd3 != 0)
        {
          double[] Ldata = new double[y.Length];
          double[] Udata = new double[y.Length];
          // CalcErrorLimits fills Ldata[i] and Udata[i] through ref for each observed y, using the
          // standard deviation the variable's error model gives at that value.
          for (int i = 0; i < y.Length; i++) { Sensitivity.CalcErrorLimits(v.ErrorSD(y[i]), y[i], ref Ldata[i], ref Udata[i], v.LogDist, false); }
          String s2 = "Y" + seriesName + "_lo <- c(" + String.Join(",", Ldata) + ")\n";
          String s3 = "Y" + seriesName + "_up <- c(" + String.Join(",", Udata) + ")\n";
          l3 = varName + "dev <- data.frame(x=X" + seriesName + ",L=Y" + seriesName + "_lo, U=Y" + seriesName + "_up)\n";
          sb.AppendLine(s2);
          sb.AppendLine(s3);
          sb.AppendLine(l3);
        }}
      }
    }

    /// <summary>
    /// Appends the R drawing code for one series. Styles are translated from the chart series, and
    /// axes, scales and labels are taken from the chart's axes when this is the first series on its
    /// axis group.
    /// </summary>
    private void PlotR(StringBuilder sb, ISeries serie, bool first, AxisGroup group, bool xTime)
    {
      char[] splitChars = { '(', ')', '[', ']' };

      string[] snip = serie.Name.Split(splitChars);
      string seriesName = serie.Name.Split(splitChars)[0].Trim();
      if (snip.Length == 3) { seriesName += snip[2].Trim(); }
      if (serie.Name.Contains("[")) { seriesName += "obs"; }

      // Compile plot.default parameters
      string lineType = "type = \"l\"";
      // "l" draws lines only, "b" lines with markers, and "p" markers only. A visible line without
      // markers stays "l".
      if (serie.Format.Line.Visible) { if (serie.MarkerStyle != MarkerStyle.None) { lineType = "type = \"b\""; } }
      else { if (serie.MarkerStyle != MarkerStyle.None) { lineType = "type = \"p\""; } }

      Color plotColour = serie.Format.Line.Visible ? serie.Format.Line.ForeColor.RGB : serie.MarkerBackgroundColor;
      // Uses the low 24 bits of the colour. White maps to black so it stays visible on R's white
      // background, and 0x1F77B4 becomes "#1F77B4".
      int color = plotColour.ToArgb() & 0xFFFFFF; if (color == 0xFFFFFF) { color = 0; }
      string col = "col = \"#" + color.ToString("X6") + "\"";
      // The extra "30" is a hex alpha byte, which makes the confidence ribbon fill translucent.
      string fillCol = "col = \"#" + color.ToString("X6") + "30\"";

      string lineDash = "lty = 1";
      switch (serie.Format.Line.DashStyle)
      {
        case LineDashStyle.Dash:
        case LineDashStyle.SystemDash:
          lineDash = "lty = 2"; break;

        case LineDashStyle.RoundDot:
        case LineDashStyle.SquareDot:
        case LineDashStyle.SystemDot:
          lineDash = "lty = 3"; break;

        case LineDashStyle.DashDot:
        case LineDashStyle.SystemDashDot:
          lineDash = "lty = 4"; break;

        case LineDashStyle.LongDash:
          lineDash = "lty = 5"; break;

        case LineDashStyle.LongDashDot:
        case LineDashStyle.LongDashDotDot:
          lineDash = "lty = 6"; break;
      }

      // Marker styles that have no case below, including None, keep pch 0.
      string markerStyle = "pch = 0";
      switch (serie.MarkerStyle)
      {
        case MarkerStyle.Circle:
          markerStyle = "pch = 16"; break;

        case MarkerStyle.Dash:
          markerStyle = "pch = 20"; break;

        case MarkerStyle.Diamond:
          markerStyle = "pch = 18"; break;

        case MarkerStyle.Dot:
          markerStyle = "pch = 20"; break;

        case MarkerStyle.Plus:
          markerStyle = "pch = 3"; break;

        case MarkerStyle.Square:
          markerStyle = "pch = 15"; break;

        case MarkerStyle.Star:
          markerStyle = "pch = 8"; break;

        case MarkerStyle.Triangle:
          markerStyle = "pch = 17"; break;

        case MarkerStyle.X:
          markerStyle = "pch = 4"; break;
      }

      // Compile plot string
      string s = "";

      // Placeholders are type, colour, line type, marker and optional log argument. Axes are
      // suppressed here and drawn separately, and the "i" axis styles stop R padding the limits.
      String expr1 = "plot(x,y,{0},{1},{2},{3},xlab=NA, ylab=NA, axes=F, xaxs=\"i\", yaxs=\"i\", xlim=range(xmin, xmax), ylim=range(ymin, ymax){4})";
      String expr2 = "lines(x,y,{0},{1},{2},{3}, cex=1.5)";

      if (first)
      {
        string labelx = "text = \"" + chart.Axes[AxisType.Category, AxisGroup.Primary].AxisTitle.Text.Trim() + "\"";
        string namey = "text = \"" + serie.Name + "\""; if (chart.Axes[AxisType.Value, group].HasTitle) { namey = "text = \"" + chart.Axes[AxisType.Value, group].AxisTitle.Text.Trim() + "\""; }

        // Define axes ranges
        string xscale = "";
        if (xTime)
        {
          // The limits come from the chart axes' current minimum and maximum. In time mode they
          // are converted like the data, so both share one scale.
          xscale += "xmin <- Excel2RDate(" + chart.Axes[AxisType.Category, AxisGroup.Primary].MinimumScale.ToString() + ")\n";
          xscale += "xmax <- Excel2RDate(" + chart.Axes[AxisType.Category, AxisGroup.Primary].MaximumScale.ToString() + ")\n";
        }
        else
        {
          xscale += "xmin <- " + chart.Axes[AxisType.Category, AxisGroup.Primary].MinimumScale.ToString() + "\n";
          xscale += "xmax <- " + chart.Axes[AxisType.Category, AxisGroup.Primary].MaximumScale.ToString() + "\n";
        }

        xscale += "ymin <- " + chart.Axes[AxisType.Value, group].MinimumScale.ToString() + "\n";
        xscale += "ymax <- " + chart.Axes[AxisType.Value, group].MaximumScale.ToString() + "\n";

        // Define axes ticks
        double xunits = chart.Axes[AxisType.Category, AxisGroup.Primary].MajorUnit;
        double yunits = chart.Axes[AxisType.Value, group].MajorUnit;

        string gray = ", tck=1, lty=3, col=\"black\"";
        string xgrid = chart.Axes[AxisType.Category, AxisGroup.Primary].HasMajorGridlines ? gray : "";
        string ygrid = chart.Axes[AxisType.Value, group].HasMajorGridlines ? gray : "";

        // Define axes
        string xaxis;
        string yaxis;
        string logs = "";
        // Time axes get one tick per day, labelled day/month, and never use a log scale.
        if (xTime) { xaxis = string.Format("axis.POSIXct(side=1, at=seq(from = xmin, to = xmax, by = \"day\"), format = \"%d/%m\"{0})\n", xgrid); logs = ""; }
        else
        {
          xaxis = string.Format("axis(side=1, las=1, at=seq(from = xmin, to = xmax, by = {0}){1})\n", xunits, xgrid);
          if (chart.Axes[AxisType.Category, AxisGroup.Primary].ScaleType == ScaleType.Logarithmic)
          {
            xaxis = string.Format("axis(side=1, las=1, at=axTicks(1){0})\n", xgrid);
            logs = "x";
          }
        }

        if (group == AxisGroup.Primary)
        {
          yaxis = string.Format("axis(side=2, las=1, at=seq(from = ymin, to = ymax, by = {0}){1})\n", yunits, ygrid);
          if (chart.Axes[AxisType.Value, group].ScaleType == ScaleType.Logarithmic)
          {
            yaxis = string.Format("axis(side=2, las=1, at=axTicks(2){0})\n", ygrid);
            logs += "y";
          }
          if (logs != "") { logs = ",log=\"" + logs + "\"";}

          s += "# Primary plot: " + seriesName + "\n";
          // The right margin is widened only when the chart has a secondary value axis that needs
          // room for its labels.
          if (chart.HasAxis[AxisType.Value, AxisGroup.Secondary]) { s += "par(mar=c(5,5,2,5) + 0.3)\n"; }
          else { s += "par(mar=c(5,5,2,2) + 0.3)\n"; }
          s += xscale;
          s += "with(" + seriesName + "," + string.Format(expr1, lineType, col, lineDash, markerStyle, logs) + ")\n";
          s += xaxis;
          s += yaxis;
          s += "mtext(side=1, line = 3, " + labelx + ")\n";
          s += "mtext(side=2, line = 3, " + namey + ")\n";
          s += "box()\n";
        }
        else
        {
          yaxis = string.Format("axis(side=4, las=1, at=seq(from = ymin, to = ymax, by = {0}))\n", yunits);
          if (chart.Axes[AxisType.Value, group].ScaleType == ScaleType.Logarithmic)
          {
            yaxis = "axis(side=4, las=1, at=axTicks(4))\n";
            logs += "y";
          }
          if (logs != "") { logs = ",log=\"" + logs + "\""; }

          s += "# Secondary plot: " + seriesName + "\n";
          // par(new=T) overlays the secondary plot on the primary one with its own y scale, drawn
          // on side 4.
          s += "par(new=T)\n";
          s += xscale;
          s += "with(" + seriesName + "," + string.Format(expr1, lineType, col, lineDash, markerStyle, logs) + ")\n";
          s += yaxis;
          s += "#mtext(side=4, line = 3, " + namey + ")\n";
        }
      }
      else
      {
        // The bound series are written commented out, because their values are drawn as the ribbon
        // instead.
        bool redundant = seriesName.EndsWith("_lo") || seriesName.EndsWith("_up");
        string comment = "";
        if (redundant) { comment = "#"; } // Don't plot as the _lo and _up series are already plotted as ribbon

        s += "# Additional curve: " + seriesName + "\n";
        s += comment + "with(" + seriesName + "," + string.Format(expr2, lineType, col, lineDash, markerStyle) + ")\n";

        // Plot uncertainty ribbon
        if (seriesName.EndsWith("_up"))
        {
          string parent = seriesName.Replace("_up", "");
          s += "\n# Confidence interval: " + parent + "\n";
          s += string.Format("df <- data.frame(x={0}$x,y={1}$y, L={2}_lo$y, U={3}_up$y)\n", parent, parent, parent, parent);
          s += string.Format("polygon(c(df$x,rev(df$x)),c(df$L,rev(df$U)),{0}, border = FALSE)\n", fillCol);
        }

        // Plot asymmetric error bars if data frame is available
        if (seriesName.EndsWith("obs") && serie.HasErrorBars) {
          // Check if assay errors have been defined for this observation
          String varName = seriesName.Remove(seriesName.Length - 3, 3);
          TVariable v = model.FindSymbol<TVariable>(varName);
          if (v != null) { if (v.Sd0 != 0 || v.Sd1 != 0 || v.Sd2 != 0 || v.Sd3 != 0)
          {
            s += "\n# Assay error: " + seriesName + "\n";
            // Arrows with angle 90 and code 3 draw vertical bars with flat caps at both ends, from
            // L to U at each observation time.
            s += string.Format("with({0}dev,arrows(x, L, x, U, length=0.04, angle=90, code=3, {1}))\n",varName ,col);
          }}
        }
      }

      sb.AppendLine(s);
    }

    /// <summary>
    /// Writes series as a "Curves" XML document with one "Curve" element per series, each holding
    /// "Point" children. With no series given, the fitted ones are used and an existing file is
    /// appended unless append is explicitly false. With series given, the user is asked whenever
    /// the file exists and append is null.
    /// </summary>
    public void StoreECX( string file, List<ISeries> series, string prefix, string postfix, LineDashStyle? style = null, bool? append = null )
    {
      XmlDocument doc = new XmlDocument();
      // With no resolver, loading an existing file does not fetch external resources it refers to.
      doc.XmlResolver = null;
      XmlElement root = (XmlElement) doc.AppendChild( doc.CreateElement( "Curves" ) );

      //If series not set, use the fitted ones and check for append
      if ( series == null )
      {
        series = FittedSeries();

        //Check for append
        if ( File.Exists( file ) && append != false ) { doc.Load( file ); root = doc.DocumentElement; }
      }
      //If series set, check if append is set and otherwise ask
      else
      {
        if ( File.Exists( file ) )
        {
          //Ask if we have to append
          if ( append == null )
          {
            if ( MsgBox != null ) { append = MsgBox( "Append to this file?", "Append or overwrite?", MessageBoxButtons.YesNo ) == DialogResult.Yes; }
            else { append = MessageBox.Show( "Append to this file?", "Append or overwrite?", MessageBoxButtons.YesNo ) == DialogResult.Yes; }
          }
          //Append data
          if ( append == true ) { doc.Load( file ); root = doc.DocumentElement; }
        }
      }

      // Write all Series details
      foreach ( ISeries s in series )
      {
        //Change Series style for all series?
        if ( style != null ) { s.Format.Line.DashStyle = (LineDashStyle) style; }

        // Only the address after '!' is used and it is always resolved on the Sim sheet. This
        // suits the output-column series, but not observation series, whose ranges are on the
        // Observations sheet.
        object[,] x = (object[,]) outSheet.Range[s.XValues.ToString().Split( '!' )[1]].Cells.Value;
        object[,] y = (object[,]) outSheet.Range[s.Values.ToString().Split( '!' )[1]].Cells.Value;
        XmlElement se = (XmlElement) root.AppendChild( doc.CreateElement( "Curve" ) );
        se.SetAttribute( "name", prefix + s.Name + postfix );
        se.SetAttribute( "color", s.Format.Line.ForeColor.RGB.ToArgb().ToString() );
        se.SetAttribute( "line", ((int) s.Format.Line.DashStyle).ToString() );
        se.SetAttribute( "axis", ( s.AxisGroup == AxisGroup.Secondary ? "1" : "0" ) );
        // For the one-column value arrays here, Length equals the row count. Values are
        // left-aligned and padded to 16 characters, and LoadECX trims the padding.
        for ( int j = 0; j < x.Length; j++ ) { 
          XmlElement sp = (XmlElement) se.AppendChild( doc.CreateElement( "Point" ) );
          sp.SetAttribute( "x", string.Format("{0,-16}",x[j, 0]) );
          sp.SetAttribute( "y", string.Format( "{0,-16}", y[j, 0] ) );
        }
      }

      doc.Save( file );
    }

    public List<ISeries> LoadECX( string file, bool clear = false )
    {
      // With clear set, all existing series are removed first, including the simulated ones.
      if ( clear ) { for ( int i = scol.Count - 1; i >= 0; i-- ) { scol[i].Delete(); } }

      //Add series list
      List<ISeries> s = new List<ISeries>();

      //Check file
      if ( file == null ) { file = Application.StartupPath + @"\Dorvoza++.ecx"; }

      //Load xml file
      XmlDocument doc = new XmlDocument();
      doc.XmlResolver = null;
      doc.Load( file );

      //Acquire series properties
      foreach ( XmlElement se in doc.DocumentElement.SelectNodes( "/Curves/Curve" ) )
      {
        ISeries sloc = chart.SeriesCollection.Add();
        s.Add( sloc );

        // Set Series properties
        sloc.Name = se.Attributes["name"].Value;
        sloc.Format.Line.ForeColor.RGB = ColorFromRGB( int.Parse( se.Attributes["color"].Value ) );
        sloc.Format.Line.DashStyle = (LineDashStyle) int.Parse( se.Attributes["line"].Value );
        sloc.MarkerStyle = MarkerStyle.None;
        sloc.AxisGroup = se.Attributes["axis"].Value == "1" ? AxisGroup.Secondary : AxisGroup.Primary;
        sloc.Format.Line.Weight = 1.5;
        sloc.Explosion = 1.0; // Needed to make lines in area charts transparent let's hope it doesn't have other side effects.  It's not documented on MSDN.

        // Build data
        int c = 0;
        // Points are collected into literal array formulas such as "={0,1,2}". The x and y text is
        // used as written in the file, so it must be in a form the chart accepts.
        string x = "={";
        string y = "={";
        foreach ( XmlElement spoint in se.ChildNodes )
        {
          if ( !x.EndsWith( "{" ) ) { x += ","; y += ","; }
          x += spoint.Attributes["x"].Value.Trim();
          y += spoint.Attributes["y"].Value.Trim();
          // Post-increment means the check passes for points 1 to 3001 and breaks after point
          // 3002, so at most 3002 points are loaded per curve.
          if ( c++ > 3000 ) { break; }
        }
        x += "}";
        y += "}";
        sloc.XValues = x;
        sloc.Values = y;
      }

      return s;
    }

    /// <summary>
    /// Writes the series as comma-separated columns, with x in column 0 and one y column per
    /// series. It returns without writing if the user declines to overwrite an existing file.
    /// </summary>
    public void StoreCSV( string file, List<ISeries> series, string prefix, string postfix )
    {
      // Check if file exists
      if ( File.Exists( file ) )
      {
        bool overwrite = false;
        if ( MsgBox != null ) { overwrite = MsgBox( "Overwrite to this file?", "Overwrite?", MessageBoxButtons.YesNo ) == DialogResult.Yes; }
        else { overwrite = MessageBox.Show( "Overwrite to this file?", "Overwrite?", MessageBoxButtons.YesNo ) == DialogResult.Yes; }
        if ( !overwrite ) { return; }
      }

      // Array to store en-bloc output
      int rows = 1 + outSheet.Range[series[0].XValues.ToString().Split( '!' )[1]].Cells.RowCount;
      int cols = 1 + series.Count;
      string[,] data = new string[rows, cols];

      // Loop over all series
      int c = 1;
      foreach ( ISeries s in series )
      {
        // Each series rewrites column 0 with its own x values, so the last series' x values are
        // the ones written.
        data[0, 0] = model.PlotSet.Xvar.FullName + " (" + model.PlotSet.Xvar.Unit.Name + ")";	// Set header (x-axis)
        data[0, c] = prefix + s.Name + postfix;		// Set header (y-axis)

        int r = 1;

        object[,] x = (object[,]) outSheet.Range[s.XValues.ToString().Split( '!' )[1]].Cells.Value;
        object[,] y = (object[,]) outSheet.Range[s.Values.ToString().Split( '!' )[1]].Cells.Value;
        // Values are written with ToString and no quoting, so a null cell throws
        // NullReferenceException.
        for ( int j = 0; j < x.Length; j++ ) { data[r, 0] = x[j, 0].ToString(); data[r, c] = y[j, 0].ToString(); r++; }
        c++;
      }

      // Compile output
      String buffer = "";
      for ( int i = 0; i < rows; i++ )
      {
        for ( int j = 0; j < cols; j++ ) { if ( j > 0 ) { buffer += ","; } buffer += data[i, j]; }
        buffer += "\r\n";
      }

      // Save to file
      file.WriteFile(buffer);
    }

    /// <summary>
    /// Reads a table in the layout StoreCSV writes. Lines split on CRLF and fields on commas, the
    /// header row gives the series names, and column 0 is the shared x for every added series.
    /// </summary>
    public List<ISeries> LoadCSV( string file )
    {
      //Add series list
      List<ISeries> s = new List<ISeries>();

      // Load raw data
      string[] loc = ( file.ReadFile() ).Trim().Split( new string[] { "\r\n" }, StringSplitOptions.None );

      // Split into matrix
      String[][] d = new String[loc.Length][];
      for ( int i = 0; i < d.Length; i++ ) { d[i] = loc[i].Split( ',' ); }

      // Determine dimensions
      int rows = d.Length;
      // The first line sets the column count, so every later row needs at least as many fields.
      int cols = d[0].Length;

      // Put data into chart
      for ( int c = 1; c < cols; c++ )
      {
        ISeries sloc = chart.SeriesCollection.Add();
        s.Add( sloc );

        // Set Series properties
        sloc.Name = d[0][c];
        sloc.Format.Line.Weight = 1.5;
        sloc.Explosion = 1.0; // Needed to make lines in area charts transparent let's hope it doesn't have other side effects.  It's not documented on MSDN.

        // Build data
        string x = "={";
        string y = "={";
        for ( int r = 1; r < rows; r++ )
        {
          if ( r != 1 ) { x += ","; y += ","; }
          x += d[r][0];
          y += d[r][c];
        }
        x += "}";
        y += "}";
        sloc.XValues = x;
        sloc.Values = y;
      }

      return s;
    }

    //EXP File format: 
    // [Start data, x, y]
    // [...]
    // X1, Y1 10.000000   0.250000   X2, Y2 10.000000  10.500000
    //[End data, x, y]
    public List<ISeries> LoadEXP( string file )
    {
      //Add series list
      List<ISeries> s = new List<ISeries>();

      // Load raw data
      string[] loc = (file.ReadFile()).Trim().Split(new string[] { "\r\n" }, StringSplitOptions.None);

      // Split into matrix
      String[][] d = new String[loc.Length][];
      for (int i = 0; i < d.Length; i++) { d[i] = loc[i].Split(','); }

      // Determine dimensions
      int rows = d.Length;

      //Create new series
      ISeries sloc = chart.SeriesCollection.Add();
      s.Add(sloc);

      // Set Series properties
      sloc.Name = Path.GetFileNameWithoutExtension( file );
      sloc.Format.Line.Weight = 1.5;
      sloc.Explosion = 1.0; // Needed to make lines in area charts transparent let's hope it doesn't have other side effects.  It's not documented on MSDN.

      // Build data
      string x = "={";
      string y = "={";
      for (int r = 0; r < rows; r++)
      {
        // Reading stops at the first line whose second field is blank. A line without a comma
        // makes d[r][1] throw.
        if (d[r][1].Trim() == "") break;

        if (r != 0) { x += ","; y += ","; }
        x += d[r][0];
        y += d[r][1];
      }
      x += "}";
      y += "}";
      sloc.XValues = x;
      sloc.Values = y;
     
      return s;
    }

    /// <summary>
    /// Collects the series to export. Literal array series are always kept, while reference series
    /// are kept only when their y columns are visible and on the Sim or Observations sheet. Columns
    /// hidden for NoPlot variables are therefore left out.
    /// </summary>
    private List<ISeries> ChartSeries( )
    {
      char[] trimChars = { '=', '{', '}' };

      List<ISeries> list = new List<ISeries>();

      // Loop over all series
      for (int i = 0; i < chart.SeriesCollection.Count; i++)
      {
        ISeries s = chart.SeriesCollection[i];
        if (s.Values.ToString().StartsWith("={")) { list.Add(s); }
        else {
          String[] ysnip = s.Values.ToString().Trim(trimChars).Split('!');
          IWorksheet sheet = view.ActiveWorkbook.Worksheets[ysnip[0]];
          if (sheet.Range[ysnip[1]].Columns.Hidden) { continue; }

          // Only plots on Sim and Observation sheet
          if (((ISheet)sheet).Name == "Sim" || ((ISheet)sheet).Name == "Observations") { list.Add(s); continue; }
        }
      }

      return list;
    }

    /// <summary>
    /// Returns the simulated series of observed variables that have observations, skipping integer
    /// variables. If none qualify, it falls back to the first observed variable.
    /// </summary>
    private List<ISeries> FittedSeries()
    {
      // Find all the fitted series
      List<ISeries> list = new List<ISeries>();

      // Series all observed variables (in arbitrary order as given in the model)
      // Exclude all observations that are of type integer as they don't have standard deviations.
      foreach (TVariable v in model.Variables.Values.Where(s => s.Observed && s.Observations.Count > 0))
      {
        if (v is TIntVariable) { continue; }
        SeriesVariable(v, list);
      }

      // Series at least one variable if no observations have been found
      if (list.Count == 0)
      {
        TVariable v = ((TModel)model).Variables.Values.FirstOrDefault(s => s.Observed);
        SeriesVariable(v, list);
      }

      return list;
    }

    /// <summary>
    /// Adds the first series whose name is "FullName (Unit)" for v. Nothing is added when v is null
    /// or no series matches.
    /// </summary>
    private void SeriesVariable(TVariable v, List<ISeries> series)
    {
      if (v == null) { return; }

      // Find series for variable of interest
      for (int c = 0; c < chart.SeriesCollection.Count; c++)
      {
        ISeries s = chart.SeriesCollection[c];
        if (s.Name != v.FullName + " (" + v.Unit.Name + ")") { continue; }

        series.Add(s);
        return;
      }
    }

    /// <summary>
    /// Negative factors darken and positive factors lighten, with the fraction cut off by the int
    /// casts. A factor of -0.25 scales 200 to 150, and 0.5 moves 100 to (255 - 100) * 0.5 + 100 =
    /// 177.5, giving 177.
    /// </summary>
    public static Color ChangeColorBrightness( Color color, double correctionFactor )
    {
      double red = (double) color.R;
      double green = (double) color.G;
      double blue = (double) color.B;

      if ( correctionFactor < 0 )
      {
        correctionFactor = 1 + correctionFactor;
        red *= correctionFactor;
        green *= correctionFactor;
        blue *= correctionFactor;
      }
      else
      {
        red = ( 255 - red ) * correctionFactor + red;
        green = ( 255 - green ) * correctionFactor + green;
        blue = ( 255 - blue ) * correctionFactor + blue;
      }
      return Color.FromArgb( color.A, (int) red, (int) green, (int) blue );
    }

    #endregion
  }
}
