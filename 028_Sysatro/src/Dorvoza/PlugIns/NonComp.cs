/*
 * Runs a noncompartmental pharmacokinetic analysis of the host model's plasma concentration
 * observations inside a spreadsheet view. OnInit binds the plugin workbook's named sheets, charts
 * and ranges. OnEnter then runs WriteData, which clears the sheet, reads units, dose and
 * observations from the model, writes a time/concentration table with cumulative AUC and AUMC
 * formulas, auto-selects terminal points and fits them. The fitted elimination slope feeds the
 * extrapolated AUC and AUMC, clearance, MRT and Vd formulas and the two charts. Edits to the
 * checkbox column rerun AnalyzeData, and the save button writes a copy that keeps only the Main
 * sheet.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Diagnostics;
using System.Reflection;
using System.Windows.Forms;
using System.Collections.Generic;
using Enum = System.Enum;

using Sysatro.Dorvoza.ModLib;
using Sysatro.Dorvoza.MatLib;
using Sysatro.Dorvoza.NumLib;
using Sysatro.Dorvoza.PluLib;
using Sysatro.Dorvoza.ModObj;
using Sysatro.Dorvoza.NumLib.Statistics;

using Sysatro.Dialogs;

using SpreadsheetGear;
using SpreadsheetGear.Charts;
using SpreadsheetGear.Windows.Forms;

using PolExp = Sysatro.Dorvoza.PolExp;

namespace Sysatro.Dorvoza.PlugIns
{
    /// <summary>
    /// The fields below hold sheets, charts and named ranges resolved once in OnInit; every later
    /// method assumes they are already set.
    /// </summary>
    public class NonComp : PlugInGear
    {
        // workbook and worksheets
        private IWorkbook wbPlugin;
        private IWorksheet wsMain;
        private IWorksheet wsAbout;
        private IWorksheet wsTmp;

        // charts
        private IChart linChart;
        private IChart logChart;

        // ranges
        private IRange rngFields;
        private IRange txtConc;
        private IRange txtInput;
        private IRange txtDose;
        private IRange txtCL;
        private IRange txtMRT;
        private IRange txtVss;
        private IRange txtVd;
        private IRange txtVb;
        private IRange txtKel;
        private IRange txtR2;
        private IRange txtLambda;
        private IRange txtLambsd;
        /// <summary>
        /// One checkbox cell per observation row. Checked rows are the points used in the terminal
        /// elimination fit, and any change in this column reruns AnalyzeData.
        /// </summary>
        private IRange chkLambda;
        /// <summary>
        /// tabTime, tabConc, tabConcT, tabAUC and tabAUMC name the first data row of their columns.
        /// Observation i sits at Offset(i, 0), and row n holds the extrapolated ∞ values.
        /// </summary>
        private IRange tabTime;
        private IRange tabConc;
        private IRange tabConcT;
        private IRange tabAUC;
        private IRange tabAUMC;
        /// <summary>
        /// regTime and regConc hold two points of the fitted regression line, taken at the chart's
        /// time axis limits.
        /// </summary>
        private IRange regTime;
        private IRange regConc;
        private ShapeCheckBox chxExcel;

        // model symbols
        private TVariable plasma;
        /// <summary>
        /// Both are set by AnalyzeModel. input is null unless exactly one single-event input
        /// exists, and while plasma is null the auto-select button does nothing.
        /// </summary>
        private TInput input;

        // #region public override - plugin

        // name
        public override string Name
        {
            get { return "NonComp"; }
        }

        // version
        public override string Version
        {
            // Read from the file version of the assembly that contains this plugin.
            get { return FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location).FileVersion; }
        }

        // author
        public override string Author
        {
            get { return "R.S.V."; }
        }

        // date
        public override string Date
        {
            // The plugin assembly file's last write time, formatted as a short date.
            get { return new FileInfo(Assembly.GetExecutingAssembly().Location).LastWriteTime.ToShortDateString(); }
        }

        // copyright
        public override string Copyright
        {
            get { return "Sysatro a.s."; }
        }

        // event OnInit - editor button clicked
        public override void OnInit(PlugEventArgs e)
        {
            // Everything is resolved by name, so the active workbook must contain the Main, About
            // and Tmp sheets and every named range and shape below before later methods can work.
            WriteAbout();

            wbPlugin = view.ActiveWorkbook;
            wsMain = wbPlugin.Worksheets["Main"];
            wsAbout = wbPlugin.Worksheets["About"];
            wsTmp = wbPlugin.Worksheets["Tmp"];

            // initial charts for new simulation
            linChart = wsMain.Shapes["linChart"].Chart;
            logChart = wsMain.Shapes["logChart"].Chart;

            // cells
            rngFields = wsMain.Range["rngFields"];

            // cell for checkbox
            txtConc = wsMain.Range["txtConc"];

            txtInput = wsMain.Range["txtInput"];
            txtDose = wsMain.Range["txtDose"];
            txtCL = wsMain.Range["txtCL"];
            txtMRT = wsMain.Range["txtMRT"];
            txtVss = wsMain.Range["txtVss"];
            txtVd = wsMain.Range["txtVd"];
            txtVb = wsMain.Range["txtVb"];
            txtKel = wsMain.Range["txtKel"];
            txtR2 = wsMain.Range["txtR2"];
            txtLambda = wsMain.Range["txtLambda"];
            txtLambsd = wsMain.Range["txtLambsd"];
            chkLambda = wsMain.Range["chkLambda"];
            tabTime = wsMain.Range["tabTime"];
            tabConc = wsMain.Range["tabConc"];
            tabConcT = wsMain.Range["tabConcT"];
            tabAUC = wsMain.Range["tabAUC"];
            tabAUMC = wsMain.Range["tabAUMC"];
            regTime = wsMain.Range["regTime"];
            regConc = wsMain.Range["regConc"];
            chxExcel = new ShapeCheckBox(wsMain.Shapes["chxExcel"], null);

            // Protection is applied after all lookups. wsTmp is made very hidden, which keeps it
            // out of the sheet tabs and out of the user's unhide command.
            wsMain.Protect("");
            wsAbout.Protect("");
            wsTmp.Visible = SpreadsheetGear.SheetVisibility.VeryHidden;
            wsMain.Select();
        }

        // event OnEnter - when simulation is initialized or tab selected or simulated (dorvoza 4.7)
        public override void OnEnter(PlugEventArgs e)
        {
            // The whole analysis is rebuilt from the model on every entry, then the window look is
            // reapplied.
            WriteData();
            OnUpdate(e);
        }

        // event OnUpdate - for any simulation
        public override void OnUpdate(PlugEventArgs e)
        {
            // Only the active worksheet's window settings are changed.
            UpdateWindow(view.ActiveWorksheet);
        }

        // event OnShapeAction - button
        public override void OnShapeAction(object sender, ShapeActionEventArgs e)
        {
            switch (e.Shape.Name)
            {
                case "butSave": SaveWorkbook(); break;
                // Auto-selection overwrites the user's checkbox choices, so the fit is rerun
                // straight after it.
                case "butAuto": if (plasma != null) { AutoSelect(); AnalyzeData(); } break;
            }
        }

        // event OnRangeChanged
        public override void OnRangeChanged(object sender, RangeChangedEventArgs e)
        {
            // Only the column is compared, so an edit in any row of the checkbox column reruns the
            // fit, not just an edit in a data row.
            if (e.Range.Column == chkLambda.Column)
            {
                AnalyzeData();
            }
        }

        // event OnRangeSelectionChanging
        public override bool OnRangeSelectionChanging(object sender, RangeSelectionChangingEventArgs e)
        {
            return false; // do not cancel selection
        }

        // event OnMouseUp - for checkboxes
        public override void OnMouseUp(object sender, MouseEventArgs e)
        {
            // left mouse button clicked
            if (e.Button == MouseButtons.Left)
            {
                // clicked cell
                IRange range = view.LocationToRange(e.Location);

                // click check box directly or through label in a checkbox
                if (range != null && range.Value != null && SpecialCells.IsSpecialCell(range))
                    SpecialCells.Click(range);
            }
        }

        // event OnKeyDown - for checkboxes 
        public override void OnKeyDown(object sender, KeyEventArgs e)
        {
            // space targeting any part of a checkbox
            if (e.KeyCode == Keys.Space && SpecialCells.IsSpecialCell(view.ActiveCell))
            {
                // Setting Handled and SuppressKeyPress keeps the space from reaching the grid as
                // typed input, so it only toggles the checkbox.
                SpecialCells.Click(view.ActiveCell);
                e.Handled = true;
                e.SuppressKeyPress = true;
                return;
            }
        }
        // #endregion

        // #region plugin procedures

        // update window
        private void UpdateWindow(IWorksheet ws)
        {
            // Hides headings, gridlines and scroll bars and scrolls back to the top-left cell;
            // SaveWorkbook reverses these settings in the saved copy.
            ws.WindowInfo.DisplayHeadings = false;
            ws.WindowInfo.DisplayGridlines = false;
            ws.WindowInfo.ScrollRow = 0;
            ws.WindowInfo.ScrollColumn = 0;
            wbPlugin.WindowInfo.DisplayHorizontalScrollBar = false;
            wbPlugin.WindowInfo.DisplayVerticalScrollBar = false;
        }

        // write data
        private void WriteData()
        {
            // find and analyse model
            Clear();
            // Clear runs first, so a failed model check leaves an empty sheet instead of stale
            // results; AnalyzeModel reports the reason on the status line.
            if (!AnalyzeModel())
                return;

            // write data to worksheet
            WriteObservations();
            // The order matters here. The table formulas must exist before AutoSelect sets the
            // checkboxes, and AnalyzeData reads both.
            AutoSelect();

            // fit observations
            AnalyzeData();
        }

        // analyze model
        private bool AnalyzeModel()
        {
            // default values
            string u_T = "h";
            string u_mol = "mg";
            string u_vol = "L";
            string u_conc = "mg/L";
            string u_AUC = "mg.h/L";
            string u_AUMC = "mg.h²/L";
            string u_CL = "L/h";
            string u_Kel = "1/h";

            // Fallback dose in the default amount unit; it is replaced below once a plasma
            // variable is found.
            TVariable dose = new TVariable(new TUnit(TQuantity.Amount.Units[u_mol]), 0.0, false);

            // model not defined
            if (model == null)
            {
                pman.DoStatus("ERROR: No model defined!");
                return false;
            }

            // find plasma concentration variable
            plasma = GetPlasma();
            if (plasma != null)
            {
                // set units
                txtConc.Value = plasma.FullName;
                // The time unit comes from the model's simulation time and the concentration unit
                // from the plasma variable itself.
                u_T = plasma.Object.Model.Sys.Tsim.Unit.Name;
                u_conc = plasma.Unit.Name;

                // if unit is composit
                string[] unitval = u_conc.Split('/');
                // Example: the unit "mg/L" splits into amount "mg" and volume "L", so with hours
                // AUC is "mg.h/L", AUMC is "mg.h²/L" and clearance is "L/h".
                if (unitval.Length > 1)
                {
                    u_mol = unitval[0];
                    u_vol = unitval[1];
                }

                // if unit is M
                else if (unitval[0].Length == 2 && unitval[0].EndsWith("M"))
                {
                    // A two-letter molar unit such as "nM" becomes amount "nmol" per "L".
                    u_mol = unitval[0].Substring(0, 1) + "mol";
                    u_vol = "L";
                }

                // unknown
                else
                {
                    // Any other single-part unit gets the placeholder captions "?g" and "?L".
                    u_mol = "?g";
                    u_vol = "?L";
                }

                u_AUC = u_mol + "." + u_T + "/" + u_vol;
                u_AUMC = u_mol + "." + u_T + "²/" + u_vol;
                u_CL = u_vol + "/" + u_T;
                u_Kel = "1/" + u_T;

                // update column captions
                txtDose.Offset(0, 1).Value = u_mol;
                txtCL.Offset(0, 1).Value = u_CL;
                txtMRT.Offset(0, 1).Value = u_T;
                txtVss.Offset(0, 1).Value = u_vol;
                txtVd.Offset(0, 1).Value = u_vol;
                txtVb.Offset(0, 1).Value = u_vol;
                txtKel.Offset(0, 1).Value = u_Kel;
                txtLambda.Offset(0, 1).Value = (u_Kel + "     ±");

                tabTime.Offset(-1, 0).Value = ("[" + u_T + "]");
                tabConc.Offset(-1, 0).Value = ("[" + u_conc + "]");
                tabConcT.Offset(-1, 0).Value = ("[" + u_AUC + "]");
                tabAUC.Offset(-1, 0).Value = ("[" + u_AUC + "]");
                tabAUMC.Offset(-1, 0).Value = ("[" + u_AUMC + "]");

                // default dose
                dose = new TVariable();
                dose.Object = plasma.Object;
                dose.Unit = new TUnit(TQuantity.Amount.Units[u_mol]);
                dose.UnitValue = 0.0;

                // unusable plasma data
                if (plasma.Observations.Count == 0)
                {
                    // Units and captions are already written when this check fails, but no table
                    // is produced.
                    pman.DoStatus("ERROR: No plasma concentration measurements found!");
                    return false;
                }
            }

            // plasma not found
            else
            {
                pman.DoStatus("ERROR: Plasma compartment not found!");
                return false;
            }

            // find dose variable for model input (impulse at origin)
            input = GetInput();
            if (input != null)
            {
                txtInput.Value = input.Name;
                input.SetEvent(input.Events[0], true);
                dose.Value = input.Dose.Value;
            }

            // or find dose variable if polynomial exponential is used
            else if (plasma.Object is TPolyExp)
            {
                // The route name comes from casting the object's route value to the PolExp.ERoa
                // enum.
                txtInput.Value = Enum.GetName(typeof(PolExp.ERoa), (int)(plasma.Object as TPolyExp).Roa.Value);
                dose.Value = (plasma.Object as TPolyExp).Dose.Value;
            }

            // input does not have valid dose
            else
            {
                txtInput.Value = "?";
                dose.Value = 1.0;
                pman.DoStatus("WARNING: Enter a valid value for dose.");
            }

            // write dose
            txtDose.Value = dose.UnitValue;
            return true;
        }

        // write observations
        private void WriteObservations()
        {
            // Writes one row per observation in model order (n rows), then marks row n as the ∞
            // row that AnalyzeData fills with extrapolated totals.
            int n = plasma.Observations.Count;

            // plasma concentrations
            for (int i = 0; i < n; i++)
            {
                // time
                tabTime.Range[i, 1, i, 4].NumberFormat = "[=0]0;[<1]0.0000;0.00";

                // Each row gets an unchecked checkbox in chkLambda. The number format on the cells
                // one to four columns right of tabTime shows zero as 0, values below 1 with four
                // decimals and all others with two.
                SpecialCells.AddCheckBox(chkLambda.Offset(i, 0), false, true);
                tabTime.Offset(i, 0).Value = plasma.Observations[i].UnitTobs;
                tabConc.Offset(i, 0).Value = plasma.Observations[i].UnitValue;
                // tabConcT holds t·c, the integrand of AUMC.
                tabConcT.Offset(i, 0).Formula = "=" + AR(tabTime.Offset(i, 0)) + " * " + AR(tabConc.Offset(i, 0));

                // first time
                if (i == 0)
                {
                    // Both integrals start at the dose, time zero, with a linear trapezoid from a
                    // concentration of zero to the first observation.
                    tabAUC.Offset(i, 0).Formula = "=" + AR(tabConc.Offset(i, 0)) + "/2*" + AR(tabTime.Offset(i, 0));
                    // The same triangle applies to t·c. With c=8 at t=1, AUC is 8/2·1 = 4, and
                    // with t·c = 8, AUMC is also 4.
                    tabAUMC.Offset(i, 0).Formula = "=" + AR(tabConcT.Offset(i, 0)) + "/2*" + AR(tabTime.Offset(i, 0));
                }

                // other times
                else
                {
                    // Addresses of the previous and current row. Each row's totals extend the
                    // previous row's, so both columns are cumulative.
                    string t1 = AR(tabTime.Offset(i - 1, 0));
                    string t2 = AR(tabTime.Offset(i, 0));
                    string c1 = AR(tabConc.Offset(i - 1, 0));
                    string c2 = AR(tabConc.Offset(i, 0));
                    string C1 = AR(tabConcT.Offset(i - 1, 0));
                    string C2 = AR(tabConcT.Offset(i, 0));
                    string AUC1 = AR(tabAUC.Offset(i - 1, 0));
                    string AUMC1 = AR(tabAUMC.Offset(i - 1, 0));

                    // ln(c1/c2)
                    string LNRatio = "LN(" + c1 + "/" + c2 + ")";
                    // test selects the linear trapezoid when the concentration rises, stays level,
                    // or drops to zero or below.
                    string test = "OR(" + c2 + ">=" + c1 + "," + c2 + "<=0)";
                    string d = "(" + t2 + "-" + t1 + ")";

                    // linear trapezoid for rising, logarithmic trapezoid for falling concentrations
                    string f_AUClin = AUC1 + "+(" + c1 + "+" + c2 + ")/2*" + d;
                    // Log trapezoid for a falling segment: (c1-c2)/ln(c1/c2)*dt. Chosen only when
                    // 0 < c2 < c1, so the logarithm is positive and finite. A drop to zero uses
                    // the linear trapezoid instead.
                    string f_AUClog = AUC1 + "+(" + c1 + "-" + c2 + ")/" + LNRatio + "*" + d;
                    // Example for a falling segment from c1=10 to c2=5 over dt=2: the log
                    // trapezoid adds (10-5)/ln2·2 ≈ 14.43, where the linear one would add 15.
                    string f_AUMClin = AUMC1 + "+(" + C1 + "+" + C2 + ")/2*" + d;
                    // Log trapezoid for t·c: (C1-C2)/ln(c1/c2)·dt minus (c2-c1)/ln(c1/c2)²·dt².
                    // With c2<c1 the subtracted term is negative, so it adds a positive amount.
                    string f_AUMClog = AUMC1 + "+(" + C1 + "-" + C2 + ")/" + LNRatio + "*" + d
                        + "- (" + c2 + "-" + c1 + ")/(" + LNRatio + "*" + LNRatio + ")*" + d + "*" + d;

                    // The IF is placed inside the cell formula, so editing a time or concentration
                    // cell chooses the method again.
                    tabAUC.Offset(i, 0).Formula = "= IF(" + test + "," + f_AUClin + "," + f_AUClog + ")";
                    tabAUMC.Offset(i, 0).Formula = "= IF(" + test + "," + f_AUMClin + "," + f_AUMClog + ")";
                }
            }

            // last time
            tabTime.Range[n, 1, n, 4].NumberFormat = "[=0]0;[<1]0.0000;0.00";
            // Row n gets the same number format, blue shading on two of its cells, and the text ∞
            // in place of a time.
            tabTime.Range[n, 3, n, 4].Interior.Color = blue;
            tabTime.Offset(n, 0).Value = "∞";
            tabTime.Offset(n, 0).HorizontalAlignment = HAlign.Right;
        }

        // analyse data
        private void AnalyzeData()
        {
            // number of observations
            int n = plasma.Observations.Count;

            // fit selected observations
            LinearEquation line = FitSelected();

            // extrapolation from last observation
            tabAUC.Offset(n, 0).Formula = "=" + AR(tabAUC.Offset(n - 1, 0)) + "+" + AR(tabConc.Offset(n - 1, 0)) + "/" + AA(txtLambda);
            // Alongside AUC∞ = AUC_last + c_last/λ (for example, c_last=2 and λ=0.5 add 4), AUMC∞
            // adds t_last·c_last/λ + c_last/λ². λ is read from txtLambda, which FitSelected has
            // just written.
            tabAUMC.Offset(n, 0).Formula = "=" + AR(tabAUMC.Offset(n - 1, 0)) + "+" + AR(tabConcT.Offset(n - 1, 0)) + "/" + AA(txtLambda) +
                "+" + AR(tabConc.Offset(n - 1, 0)) + "/" + "(" + AA(txtLambda) + "*" + AA(txtLambda) + ")";

            // basic PK data
            txtCL.Formula = "=" + AA(txtDose) + "/" + AR(tabAUC.Offset(n, 0));
            // Together with CL = dose/AUC∞ above, MRT = AUMC∞/AUC∞; for example, AUMC∞ 60 and AUC∞
            // 12 give an MRT of 5.
            txtMRT.Formula = "=" + AR(tabAUMC.Offset(n, 0)) + "/" + AR(tabAUC.Offset(n, 0));
            // Vd uses the extrapolated total AUC (row n, the "∞" row),
            // together with the dose and txtKel.
            txtVd.Formula = "=" + AA(txtDose) + "/(" + AR(tabAUC.Offset(n, 0)) + "*" + AA(txtKel) + ")";

            // chart
            BuildChart(line);
        }

        // build chart
        private void BuildChart(LinearEquation line)
        {
            ISeries s;

            double x, y;
            int n;

            // Both charts plot only the n observation rows, not the ∞ row.
            n = plasma.Observations.Count;

            // linear chart series
            s = linChart.SeriesCollection[0];
            s.XValues = tabTime.Range[0, 0, n - 1, 0];
            s.Values = tabConc.Range[0, 0, n - 1, 0];

            // logarithmic chart series
            s = logChart.SeriesCollection[0];
            s.XValues = tabTime.Range[0, 0, n - 1, 0];
            s.Values = tabConc.Range[0, 0, n - 1, 0];

            // colorize regression points
            s.MarkerBackgroundColor = s.MarkerForegroundColor = SpreadsheetGear.Colors.Blue;
            // Markers of the log series start blue, and each checked row (a point in the terminal
            // fit) is recolored red.
            for (int i = 0; i < n; i++)
                if (SpecialCells.GetCheckBox(chkLambda.Offset(i, 0)))
                    s.Points[i].MarkerBackgroundColor = s.Points[i].MarkerForegroundColor = SpreadsheetGear.Colors.Red;

            // identical scales and crosses
            logChart.Axes[AxisType.Category].MinimumScale = linChart.Axes[AxisType.Category].MinimumScale;
            // The log chart's time axis copies the linear chart's limits and step, so both charts
            // share one time scale.
            logChart.Axes[AxisType.Category].MaximumScale = linChart.Axes[AxisType.Category].MaximumScale;
            logChart.Axes[AxisType.Category].MajorUnit = linChart.Axes[AxisType.Category].MajorUnit;

            // time range
            regTime.Offset(0, 0).Value = x = logChart.Axes[AxisType.Category].MinimumScale;
            // The regression line is sampled only at the two axis limits, so x and y are both
            // times here.
            regTime.Offset(1, 0).Value = y = logChart.Axes[AxisType.Category].MaximumScale;

            // regress concentrations
            regConc.Offset(0, 0).Value = Math.Exp(line.Y(x));
            // The fit is on ln(concentration), so Math.Exp maps the line's values back to
            // concentrations for the log chart.
            regConc.Offset(1, 0).Value = Math.Exp(line.Y(y));

            // set axis values
            logChart.Axes[AxisType.Value].CrossesAt = logChart.Axes[AxisType.Value].MinimumScale;
        }

        // fit selected
        private LinearEquation FitSelected()
        {
            // declarations
            LinReg reg = new LinReg();
            Correlation corr = new Correlation();
            LinearEquation line = null;
            List<double> T = new List<double>();
            List<double> C = new List<double>();

            // analyze plasma data
            int n = plasma.Observations.Count;
            // Only checked rows with a positive concentration enter the fit, because the logarithm
            // of zero or a negative value is undefined. T holds times and C holds ln
            // concentrations.
            for (int i = 0; i < n; i++)
            {
                double t = plasma.Observations[i].UnitTobs;
                double c = plasma.Observations[i].UnitValue;

                // if n checked and value > 0
                if (SpecialCells.GetCheckBox(chkLambda.Offset(i, 0)) && c > 0)
                {
                    T.Add(t);
                    C.Add(Math.Log(c));
                }
            }

            // more
            if (T.Count > 2)
            {
                // regression line
                reg.fit(T.ToArray(), C.ToArray(), null);

                // generate equation
                corr.pearsn(T.ToArray(), C.ToArray());
                // λ is the absolute slope of ln c against t. Its uncertainty is shown as a
                // percentage of λ: a slope of -0.2 with uncertainty 0.01 gives 5.
                txtLambda.Value = Math.Abs(reg.B);
                txtLambsd.Value = reg.UncertaintyOfB / Math.Abs(reg.B) * 100;
                txtR2.Value = corr.R2;
                line = new LinearEquation(reg.B, reg.A);
            }
            // two
            else if (T.Count == 2)
            {
                // trivial
                line = new LinearEquation(T[0], C[0], T[1], C[1]);

                // generate equation
                txtLambda.Value = Math.Abs(line.Slope);
                // Two points fit exactly, hence no uncertainty and an R² of 1. For example, ln c
                // falling from ln 10 at t=0 to ln 2.5 at t=2 gives λ = ln4/2 ≈ 0.693.
                txtLambsd.Value = 0.0;
                txtR2.Value = 1.0;
            }
            // one or none
            else
            {
                // generate empty equation
                line = new LinearEquation(0, 0);

                // specify empty values
                txtLambda.Value = 0.0;
                // With fewer than two usable points, every fit result is zeroed, an error is
                // reported, and the returned line has zero coefficients.
                txtLambsd.Value = 0.0;
                txtR2.Value = 0.0;

                pman.DoStatus("ERROR: Regression requires at least 2 observations.");
            }

            return line;
        }

        // autoselect
        private void AutoSelect()
        {
            LinReg reg = new LinReg();
            Correlation corr = new Correlation();

            List<double> X = new List<double>();
            List<double> Y = new List<double>();

            // sort observations by time descending
            List<TObservation> obss = plasma.Observations.OrderByDescending(item => item.Tobs).ToList();
            // Works backwards from the latest observation, since the terminal phase sits at the
            // end of the profile.
            int n = obss.Count;

            // reset all checkboxes
            for (int k = 0; k < n; k++)
                SpecialCells.SetCheckBox(false, chkLambda.Offset(k, 0));

            // default maximum of r2 
            double maxR2 = 0.0;

            // less than three observations
            if (obss.Count < 3) return;

            // iterate through corresponding X and Y, the first two items are always checked
            for (int i = 0; i < n; i++)
            {
                // Like FitSelected, non-positive concentrations are skipped, since their
                // logarithm is not finite.
                if (obss[i].UnitValue <= 0) continue;

                // add X and Y
                X.Add(obss[i].UnitTobs);
                Y.Add(Math.Log(obss[i].UnitValue));

                // calculate when three items in arrays
                if (X.Count >= 3)
                {
                    // perform regression
                    reg.fit(X.ToArray(), Y.ToArray(), null);
                    // Each earlier point enlarges the fit, and the loop stops at the first point
                    // that fails to raise R². Since maxR2 starts at 0, the third point is kept
                    // whenever R² is positive. For example, R² of 0.98, 0.99 and 0.97 for 3, 4 and
                    // 5 points leaves the latest 4 checked.
                    corr.pearsn(X.ToArray(), Y.ToArray());

                    // current maxR2 is not exceeded, break
                    if (!(maxR2 < corr.R2))
                        break;

                    // or check current item
                    maxR2 = corr.R2;
                    // Descending position i maps to row n-i-1, which is the worksheet row of that
                    // observation when rows run in ascending time.
                    SpecialCells.SetCheckBox(true, chkLambda.Offset(n - i - 1, 0));
                }
                // check only current item
                else
                    SpecialCells.SetCheckBox(true, chkLambda.Offset(n - i - 1, 0));
            }
        }

        // get plasma
        private TVariable GetPlasma()
        {
            List<TObject> items = new List<TObject>();
            TCompartment compa = null;
            TPolyExp polyn = null;

            // available compartments
            items = (model.Objects.Values.Where(item => item.GetType() == typeof(TCompartment))).ToList<TObject>();

            // available compartments
            if (items.Count > 0)
            {
                // compartment C01
                compa = items.Find(item => item.Name == "C01") as TCompartment;
                // Exact type matching excludes subclasses of TCompartment. A compartment named C01
                // is preferred, otherwise the first one found, and its C variable is returned.
                if (compa != null)
                    return compa.C;

                // or first compartment
                return (items[0] as TCompartment).C;
            }

            // poly-exp function
            polyn = model.Objects.Values.FirstOrDefault(item => item.GetType() == typeof(TPolyExp)) as TPolyExp;
            // Reached only when the model has no compartment. The polynomial-exponential object's
            // C is used when it has observations, otherwise C1.
            if (polyn != null)
            {
                // dispositional function
                if (polyn.C.Observations.Count > 0)
                    return polyn.C;

                // or compartment C1
                return polyn.C1;
            }

            // A null result makes AnalyzeModel report that no plasma compartment exists.
            return null;
        }

        // get input
        private TInput GetInput()
        {
            // Candidates are inputs with exactly one event. A result is returned only when exactly
            // one such input exists, so zero or several give null.
            List<TObject> items = (model.Objects.Values.Where(item => item is TInput && (item as TInput).Events.Count == 1)).ToList<TObject>();
            if (items.Count == 1) return items[0] as TInput;
            return null;
        }

        // save workbook
        private void SaveWorkbook()
        {
            string file;

            string filter = "Excel Workbook (*.xlsx)|*.xlsx";
            string path = Assembly.GetExecutingAssembly().Location;
            path = Path.GetDirectoryName(path);
            // The default folder is a Data subfolder beside the plugin assembly, with a default
            // file name.
            path += "\\Data";
            file = "mydata.xlsx";

            try
            {
                // The true argument asks before overwriting an existing file.
                if (FileBox.SaveFile(ref file, path, "xlsx", filter, true))
                {
                    // save the file
                    view.ActiveWorkbook.SaveAs(file, FileFormat.OpenXMLWorkbook);

                    // open new workbook
                    IWorkbook wbook = SpreadsheetGear.Factory.GetWorkbookSet().Workbooks.Open(file);

                    // delete other sheets
                    for (int i = wbook.Worksheets.Count - 1; i >= 0; i--)
                    {
                        // Sheets are walked backwards because deleting one shifts the indices of
                        // the sheets after it.
                        IWorksheet ws = wbook.Worksheets[i];
                        if (ws.Name != "Main")
                            ws.Delete();

                        else
                        {
                            // The copy drops the protection and stripped-down window look the
                            // plugin applies, so it opens as an ordinary workbook.
                            ws.Unprotect("");
                            ws.Visible = SpreadsheetGear.SheetVisibility.Visible;
                            ws.Select();

                            // restore screening window look
                            ws.WindowInfo.DisplayHeadings = true;
                            ws.WindowInfo.DisplayGridlines = true;
                            wbook.WindowInfo.DisplayHorizontalScrollBar = true;
                            wbook.WindowInfo.DisplayVerticalScrollBar = true;
                        }
                    }

                    // save new file and close it
                    wbook.SaveAs(file, FileFormat.OpenXMLWorkbook);
                    // By this point the file on disk holds only Main, because the trimmed copy was
                    // saved over the first save.
                    wbook.Close();

                    // open newly saved file
                    if (chxExcel.Checked)
                    {
                        // Process.Start hands the file to the shell's associated program on a
                        // separate thread, so the view is not held up while it launches.
                        new Thread((object f) =>
                        {
                            Process.Start(f.ToString());
                        }
                        ).Start(file);
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure in saving, reopening or launching ends up here as a status message;
                // a cancelled dialog does nothing.
                pman.DoStatus("ERROR: " + ex.Message);
            }
        }
        // #endregion 

        // #region helper procedures

        // clear all data
        private void Clear()
        {
            // Empties every cell of rngFields, then resets the used part of the checkbox column to
            // no fill, no comments and no values, and locks it.
            ClearRange(rngFields);

            // uncheck all
            IRange range = SpecialCells.UsedRange(chkLambda);
            range.Interior.Color = SpreadsheetGear.Colors.Transparent;
            range.ClearComments();
            range.Value = null;
            range.Locked = true;
        }

        // clear range
        private void ClearRange(IRange range)
        {
            foreach (IRange cell in range.Cells)
                cell.Value = null;
        }

        // references for ranges are easier using these special notations
        private string AA(IRange range)
        {
            // AA, AR and AC build R1C1 addresses for formula strings. The first two flags set row
            // and column absoluteness: AA makes both absolute, AR only the column, AC only the
            // row.
            return range.GetAddress(true, true, SpreadsheetGear.ReferenceStyle.R1C1, false, null);
        }
        private string AR(IRange range)
        {
            return range.GetAddress(false, true, SpreadsheetGear.ReferenceStyle.R1C1, false, null);
        }
        private string AC(IRange range)
        {
            return range.GetAddress(true, false, SpreadsheetGear.ReferenceStyle.R1C1, false, null);
        }

        // #endregion

        // colors
        private SpreadsheetGear.Color green = SpreadsheetGear.Color.FromArgb(144, 238, 144);
        /// <summary>
        /// Used to shade the ∞ row in WriteObservations.
        /// </summary>
        private SpreadsheetGear.Color blue = SpreadsheetGear.Color.FromArgb(220, 230, 241);
        private SpreadsheetGear.Color yellow = SpreadsheetGear.Color.FromArgb(255, 255, 0);
        private SpreadsheetGear.Color white = SpreadsheetGear.Color.FromArgb(255, 255, 255);
    }
}
