using System;
using System.Collections.Generic;
using System.Windows.Forms;
using SpreadsheetGear;
using SpreadsheetGear.Windows.Forms;


namespace Sysatro.Dorvoza.PluLib
{
    /// <summary>
    /// Specialized navigation routines
    /// </summary>
    public static class Navigation
    {
        /// <summary>
        /// Allows ctrl - / ctrl + to change sheet
        /// </summary>
        /// <param name="sender">the WorkbookView</param>
        /// <param name="e">key event</param>
        /// <param name="delta">-1 or +1</param>
        public static void NavigateSheet(object sender, KeyEventArgs e, int delta)
        {
            // if it's a special character, signal it is handled (need to suppress keypress to ensure keyup handled)
            WorkbookView view = sender as WorkbookView;
            // Steps delta from the current sheet and wraps at both ends, skipping hidden sheets;
            // the loop needs at least one visible sheet or it never ends.
            int index = view.ActiveSheet.Index;
            int count = view.ActiveWorkbook.Sheets.Count;

            do
            {
                index += delta;
                if (index < 0) index = count - 1;
                if (index >= count) index = 0;
            }
            while (view.ActiveWorkbook.Sheets[index].Visible != SheetVisibility.Visible);
            view.ActiveWorkbook.Sheets[index].Select();
            e.Handled = true;
            e.SuppressKeyPress = true;

        }

        /// <summary>
        /// Place editable cells in a list
        /// </summary>
        /// <param name="range">range to process</param>
        /// <param name="includeList">include special list cells</param>
        /// <returns>list of cells</returns>
        public static List<IRange> BuildFieldList(IRange range, bool includeList = true)
        {
            List<IRange> cells = new List<IRange>();

            for (int row = 0; row < range.RowCount; row++)
            {
                for (int col = 0; col < range.ColumnCount; col++)
                {
                    IRange cell = range.Cells[row, col];
                    // Only the top-left cell of a merged area is kept, so a merge appears once in
                    // the list.
                    if (cell.MergeCells && cell.MergeArea.Cells[0, 0].Address != cell.Address)
                        continue;
                    // The list is in row-major order, which ValidateRangeChange relies on to step
                    // forwards and backwards.
                    if (!cell.Locked || SpecialCells.IsSpecialCell(cell))
                    {
                        if (includeList) 
                            cells.Add(cell);
                        else if (!SpecialCells.IsListBox(cell))
                            cells.Add(cell);
                    }
                }
            }
            return cells;
        }

        /// <summary>
        /// Custom enter handler, ignores locked cells
        /// </summary>
        /// <param name="sender">the workbookview</param>
        /// <param name="e">the event args</param>
        /// <param name="cells">pre built cell list to speed up</param>
        public static void ValidateRangeChange(object sender, RangeSelectionChangingEventArgs e, List<IRange> cells = null)
        {
            WorkbookView view = sender as WorkbookView;
            IWorksheet ws = view.ActiveWorksheet;
            IRange range = e.RangeSelection;
            IRange active = view.ActiveCell;

            // Unlocked or special targets are allowed through as is; everything else is cancelled
            // and redirected to the next entry cell.
            if (!range.Locked || SpecialCells.IsSpecialCell(range))
                return;

            e.Cancel = true;

            if (cells == null)
                cells = BuildFieldList(ws.UsedRange);

            if (cells.Count == 0)
                return;

            // how we are moving to up or down the list
            int delta = 1;
            // Any move up or left counts as backwards through the list.
            if (range.Row < active.Row || range.Column < active.Column)
                delta = -1;

            int pos = cells.IndexOf(active);
            // The active cell may not be in the list, so the nearest entry cell in the moving
            // direction is used as the starting point.
            if (pos == -1)
            {
                // blank cell, find closest cell in list
                pos = FindNextCell(cells, active, delta);            
                pos = pos == -1 ? (delta > 0 ? cells.Count - 1 : 0) : pos - delta;
            }

            // Clamped to the list ends, so moving past the last or first entry cell stays on it
            // rather than wrapping.
            pos = Math.Min(cells.Count - 1, Math.Max(0, pos + delta));

            cells[pos].Select();
        }

        /// <summary>
        /// Returns the first list index after, or the last before, the active cell in row-major
        /// order, or -1 when there is none.
        /// </summary>
        private static int FindNextCell(List<IRange> cells, IRange active, int delta)
        {
            // finds nearest active cell based on current active cell
            if (delta > 0)
            {
                // forward
                for (int i = 0; i < cells.Count; i++)
                    if (cells[i].Row > active.Row || (cells[i].Row == active.Row && cells[i].Column > active.Column))
                        return i;
            }
            else
            {
                // backwards
                for (int i = cells.Count - 1; i > 0; i--)
                    if (cells[i].Row < active.Row || (cells[i].Row == active.Row && cells[i].Column < active.Column))
                        return i;
            }

            return -1;
        }

    }
}
