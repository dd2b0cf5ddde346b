/*
 * Drives a spreadsheet front end that runs the model once for each value in a list given for one
 * model symbol and gathers the runs into one results file. OnInit binds the named cells of the
 * plug-in workbook; OnEnter loads the stored MultiSimData and writes it to the sheet; OnExit reads
 * the sheet back and stores it again. The Simulate button syncs the sheet with that data. It then
 * sets the symbol to each value in turn, runs "Simulate" and "Store", and loads the file. Finally
 * it restores the symbol's first value and, if coloring was used, the colors of observed
 * variables.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using Sysatro.Dorvoza.MatLib;
using Sysatro.Dorvoza.ModLib;
using Sysatro.Dorvoza.PluLib;
using SpreadsheetGear;
using SpreadsheetGear.Shapes;
using SpreadsheetGear.Windows.Forms;

namespace Sysatro.Dorvoza.PlugIns
{
    public class MultiSimGear : PlugInGear
    {
        /// <summary>
        /// Shared state between the sheet and the plug-in manager, replaced on each OnEnter under
        /// the key "MultiSim" and written back on OnExit.
        /// </summary>
        private MultiSimData data;
        private IWorkbook wbPlugin;
        private IWorksheet wsMain;
        private IWorksheet wsAbout;
        private IWorksheet wsTmp;
        private IRange rngFields;
        private IRange rngValues;
        private IRange rngUnits;
        private IRange txtSymbol;
        private IRange txtEvent;
        private IRange txtValue;
        private IRange txtUnit;
        /// <summary>
        /// Top of a column of 20 color picker cells, each paired by row offset with a value cell
        /// under txtValue.
        /// </summary>
        private IRange boxColor;
        private IRange txtStatus;
        private ShapeCheckBox chxColor;

        /// <summary>
        /// Green marks input cells left unlocked for editing, blue marks locked ones.
        /// </summary>
        private Color green = Color.FromArgb(144, 238, 144);
        private Color blue = Color.FromArgb(220, 230, 241);

        public override string Name
        {
            get { return "MultiSim"; }
        }

        public override string Version
        {
            // Taken from the file version of the assembly file on disk.
            get { return FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location).FileVersion; }
        }

        public override string Author
        {
            get { return "A.B.C."; }
        }

        public override string Date
        {
            // Last write time of the assembly file, in short date form.
            get { return new FileInfo(Assembly.GetExecutingAssembly().Location).LastWriteTime.ToShortDateString(); }
        }

        public override string Copyright
        {
            get { return "Sysatro a.s."; }
        }

        public override void OnInit(PlugEventArgs e)
        {
            WriteAbout();
            wbPlugin = view.ActiveWorkbook;
            // Each sheet and named range must exist in the workbook, or these lookups fail before
            // any later handler can use them.
            wsMain = wbPlugin.Worksheets["Main"];
            wsAbout = wbPlugin.Worksheets["About"];
            wsTmp = wbPlugin.Worksheets["Tmp"];
            rngFields = wsMain.Range["rngFields"];
            rngValues = wsMain.Range["rngValues"];
            rngUnits = wsMain.Range["rngUnits"];
            txtSymbol = wsMain.Range["txtSymbol"];
            txtEvent = wsMain.Range["txtEvent"];
            txtValue = wsMain.Range["txtValue"];
            txtUnit = wsMain.Range["txtUnit"];
            boxColor = wsMain.Range["boxColor"];
            txtStatus = wsMain.Range["txtStatus"];
            chxColor = new ShapeCheckBox(wsMain.Shapes["chxColor"], null);
            // Saves the default picker colors into each cell's validation input message before any
            // data is written, so SetColor(true) can bring them back later.
            SetColor(false);
            PatchCheckbox(wsMain);
            // Protection leaves only cells whose Locked flag is cleared editable, which WriteData
            // uses to enable or disable inputs.
            wsMain.Protect("");
            wsAbout.Protect("");
            wsTmp.Visible = SheetVisibility.VeryHidden;
            wsMain.Select();
        }

        public override void OnEnter(PlugEventArgs e)
        {
            data = pman.GetData<MultiSimData>("MultiSim");
            WriteData();
            OnUpdate(e);
        }

        public override void OnExit(PlugEventArgs e)
        {
            ReadData();
            pman.SetData<MultiSimData>("MultiSim", data);
        }

        public override void OnUpdate(PlugEventArgs e)
        {
            UpdateWindow(view.ActiveWorksheet);
        }

        public override void OnShapeAction(object sender, ShapeActionEventArgs e)
        {
            switch (e.Shape.Name)
            {
                case "butClear":
                    Clear();
                    break;
                case "butSimulate":
                    Simulate();
                    break;
            }
        }

        public override void OnRangeChanged(object sender, RangeChangedEventArgs e)
        {
            // Unnamed ranges have no Name, so an empty string stands in to avoid a null
            // dereference.
            string name = e.Range.Name == null ? "" : e.Range.Name.Name;
            if (name == "txtSymbol")
                SymbolChanged();
            // Only the top-left cell of the changed range is passed on, so a multi-row paste fills
            // the unit for its first row only.
            if (e.Range.Intersect(rngValues) != null)
                ValueChanged(e.Range.Cells[0, 0]);
        }

        public override void OnCellBeginEdit(object sender, CellBeginEditEventArgs e)
        {
            // Cells with list validation cannot be typed into; OnMouseUp forwards clicks on such
            // special cells to SpecialCells instead.
            if (view.ActiveCell.HasValidation && view.ActiveCell.Validation.Type == ValidationType.List)
                e.Cancel = true;
        }

        public override void OnMouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            base.OnMouseUp(sender, e);
            if (e.Button == System.Windows.Forms.MouseButtons.Left)
            {
                IRange cell = view.LocationToRange(e.Location);
                // Only a left click on a non-empty special cell is forwarded.
                if (cell != null && cell.Value != null && SpecialCells.IsSpecialCell(cell))
                    SpecialCells.Click(cell);
            }
        }

        private void PatchCheckbox(IWorksheet ws)
        {
            foreach (IShape shape in ws.Shapes)
            {
                if (shape.Name.StartsWith("chx"))
                    shape.TextFrame.Characters.Font.Bold = true;
            }
        }

        private void UpdateWindow(IWorksheet ws)
        {
            // Runs on every update for the active sheet, keeping it fixed at the top-left with no
            // headings, gridlines or scroll bars.
            ws.WindowInfo.DisplayHeadings = false;
            ws.WindowInfo.DisplayGridlines = false;
            ws.WindowInfo.ScrollRow = 0;
            ws.WindowInfo.ScrollColumn = 0;
            wbPlugin.WindowInfo.DisplayHorizontalScrollBar = false;
            wbPlugin.WindowInfo.DisplayVerticalScrollBar = false;
        }

        private void SymbolChanged()
        {
            // A new symbol resets the event to the first one and drops old values; Colors are
            // kept.
            data.Symbol = txtSymbol.Text;
            data.Evt = 0;
            data.Values.Clear();
            WriteData();
        }

        private void ValueChanged(IRange range)
        {
            // The unit goes in the same row, in the txtUnit column, and stays empty unless the row
            // has a value and the symbol is known.
            IRange unitCell = wsMain.Cells[range.Row, txtUnit.Column];
            unitCell.Value = null;
            TModel mdl = (TModel)model;
            if (range.Value != null && mdl.Symbols.ContainsKey(txtSymbol.Text))
                unitCell.Value = mdl.Symbols[txtSymbol.Text].Unit.Name;
        }

        private void WriteData()
        {
            TModel mdl = (TModel)model;

            // Rebuilds the whole input area from data, so anything typed but not yet read by
            // ReadData is lost.
            ClearRange(rngFields);
            ClearRange(rngValues);
            ClearRange(rngUnits);
            txtSymbol.Validation.Delete();
            txtEvent.Validation.Delete();

            // Only writable symbols whose object is not a TSystem are offered, sorted by full
            // name.
            List<string> symbols = mdl.Symbols.Values
                .Where(sym => !sym.ReadOnly && !(sym.Object is TSystem))
                .OrderBy(sym => sym.FullName)
                .Select(sym => sym.FullName)
                .ToList();
            SpecialCells.AddListbox(txtSymbol, symbols, "$A$1", null);

            // Starts from the locked state; the branches below unlock the event and value cells
            // only for a valid symbol.
            txtEvent.Value = 1;
            txtEvent.Interior.Color = blue;
            txtEvent.Locked = true;
            rngValues.Interior.Color = blue;
            rngValues.Locked = true;
            chxColor.Checked = data.UseColors;
            SetColor(true);

            if (mdl.Symbols.ContainsKey(data.Symbol))
            {
                txtSymbol.Value = data.Symbol;
                TSymbol symbol = mdl.Symbols[data.Symbol];

                if (symbol is TEvtConstant)
                {
                    // An event constant whose object has no events leaves the values locked, so
                    // nothing can be entered for it.
                    if (symbol.Object.Events.Count > 0)
                    {
                        txtEvent.Locked = false;
                        txtEvent.Interior.Color = green;
                        // Evt is zero-based while the sheet shows it one-based, so Evt 0 is shown
                        // as 1; with 3 events the list is "1", "2", "3".
                        txtEvent.Value = data.Evt + 1;
                        List<string> events = Enumerable.Range(1, Math.Max(1, symbol.Object.Events.Count))
                            .Select(i => i.ToString())
                            .ToList();
                        SpecialCells.AddListbox(txtEvent, events, "$B$1", null);
                        rngValues.Locked = false;
                    }
                }
                else
                {
                    rngValues.Locked = false;
                }

                if (!rngValues.Locked)
                {
                    rngValues.Interior.Color = green;
                    // Value cells are limited to the symbol's minimum and maximum, using its
                    // LogDist setting.
                    SpecialCells.AddNumeric(rngValues, symbol.LogDist, symbol.MinValue, symbol.MaxValue);
                }

                string unit = symbol.Unit.Name;
                int row = 0;
                // Values fill rows downward from txtValue, each with the symbol's unit beside it.
                foreach (double value in data.Values)
                {
                    txtValue.Offset(row, 0).Value = value;
                    txtUnit.Offset(row, 0).Value = unit;
                    row++;
                }

                row = 0;
                foreach (int color in data.Colors)
                {
                    SpecialCells.SetColorPicker(color, boxColor.Offset(row, 0));
                    row++;
                }
            }
            else
            {
                // An unknown symbol is blanked so a stale name is not stored again.
                data.Symbol = "";
            }
        }

        private void ReadData()
        {
            data.Symbol = txtSymbol.Text;
            // An empty event cell converts to the default 1, giving Evt 0; a shown 3 gives Evt 2.
            data.Evt = (int)MathExt.Convert<double>(txtEvent.Value, null, 1d) - 1;
            data.UseColors = chxColor.Checked;
            // With no symbol the stored lists are kept. Otherwise blank rows are skipped and each
            // kept value adds one color, so Values and Colors stay the same length; rows 0 and 2
            // filled give two entries.
            if (data.Symbol != "")
            {
                data.Values.Clear();
                data.Colors.Clear();
                for (int row = 0; row < rngValues.RowCount; row++)
                {
                    if (txtValue.Offset(row, 0).Value != null)
                    {
                        double value = MathExt.Convert<double>(txtValue.Offset(row, 0).Value, null, 0d);
                        int color = SpecialCells.GetColorPicker(boxColor.Offset(row, 0));
                        data.Values.Add(value);
                        data.Colors.Add(color);
                    }
                }
            }
        }

        private void Clear()
        {
            // Restores the default colors and then reads the sheet, so data matches the cleared
            // inputs.
            ClearRange(rngValues);
            ClearRange(rngUnits);
            SetColor(true);
            ReadData();
        }

        private void Simulate()
        {
            // Reading then rewriting normalizes the sheet, and an unknown symbol ends up blank, so
            // the check below stops the run.
            ReadData();
            WriteData();
            TModel mdl = (TModel)model;
            if (!mdl.Symbols.ContainsKey(data.Symbol))
                return;

            TSymbol symbol = mdl.Symbols[data.Symbol];
            // The start value is read for the selected event so the finally block can put it back
            // even when a run throws.
            double original = GetSymbolValue(symbol);
            try
            {
                Simulations();
                txtStatus.Value = "Ready.";
            }
            catch (Exception ex)
            {
                // On failure the exception text goes to the status cell, and the restore below
                // still runs.
                txtStatus.Value = ex.Message;
                page.Select();
            }
            finally
            {
                SetSymbolValue(symbol, original);
                pman.DoComm("Update");
            }
        }

        private void Simulations()
        {
            // The results file sits beside the assembly and is deleted first, so the final Load
            // shows only this run's stores.
            string file = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + "\\MultiSim.ecx";
            if (File.Exists(file))
                File.Delete(file);

            TSymbol symbol = ((TModel)model).Symbols[data.Symbol];
            // Copies each observed variable's color into its Tag, so the call after the loop can
            // restore it.
            SetVarColor(null, true);
            List<double> values = data.Values.ToList();
            List<int> colors = data.Colors.ToList();
            for (int i = 0; i < values.Count; i++)
            {
                double value = values[i];
                int color = colors[i];
                if (data.UseColors)
                    SetVarColor(color, false);
                SetSymbolValue(symbol, value);
                pman.DoComm("Simulate");
                // Each stored run is labeled with the symbol, value and unit; symbol X, value 2.5
                // and unit m give "_X = 2.5 (m)", with the number formatted by the current
                // culture.
                pman.DoComm("Store," + file + ",_" + data.Symbol + " = " + value.ToString() + " (" + symbol.Unit.Name + ")");
            }
            SetVarColor(null, false);
            // Loads every stored run from the file, with the "clear" option.
            pman.DoComm("Load," + file + ",clear");
        }

        private double GetSymbolValue(TSymbol symbol)
        {
            // For an event constant, the chosen event is applied first so UnitValue is read for
            // that event; an out-of-range index reads the current value.
            if (symbol is TEvtConstant && data.Evt < symbol.Object.Events.Count)
            {
                TEvent evt = symbol.Object.Events[data.Evt];
                symbol.Object.SetEvent(evt, true);
            }
            return symbol.UnitValue;
        }

        private void SetSymbolValue(TSymbol symbol, double value)
        {
            if (symbol is TEvtConstant)
            {
                // The value is written while the event is active, then the event is read back and
                // applied again; an out-of-range index leaves the symbol unchanged.
                if (data.Evt < symbol.Object.Events.Count)
                {
                    TEvent evt = symbol.Object.Events[data.Evt];
                    symbol.Object.SetEvent(evt, true);
                    symbol.UnitValue = value;
                    symbol.Object.GetEvent(evt, true);
                    symbol.Object.SetEvent(evt, true);
                }
            }
            else
            {
                symbol.UnitValue = value;
            }
        }

        /// <summary>
        /// Touches only observed variables; a null color restores each color from Tag, and
        /// variables with a null Tag are left as they are.
        /// </summary>
        private void SetVarColor(int? color, bool backup = false)
        {
            foreach (TVariable variable in ((TModel)model).Variables.Values)
            {
                if (!variable.Observed)
                    continue;
                if (backup)
                    variable.Tag = variable.Color;
                if (color.HasValue)
                    variable.Color = color.Value;
                else if (variable.Tag != null)
                    variable.Color = (int)variable.Tag;
            }
        }

        /// <summary>
        /// Handles the 20 picker cells: false saves each current color as text in the cell's
        /// validation input message, and true parses it back into the picker.
        /// </summary>
        private void SetColor(bool restore = false)
        {
            if (restore)
            {
                for (int i = 0; i < 20; i++)
                    SpecialCells.SetColorPicker(int.Parse(boxColor.Offset(i, 0).Validation.InputMessage), boxColor.Offset(i, 0));
                return;
            }
            for (int i = 0; i < 20; i++)
                boxColor.Offset(i, 0).Validation.InputMessage = SpecialCells.GetColorPicker(boxColor.Offset(i, 0)).ToString();
        }

        private void ClearRange(IRange range)
        {
            foreach (IRange cell in range.Cells)
                cell.Value = null;
        }
    }
}
