// Stand-in for the spreadsheet library's Windows Forms WorkbookView (absent from the commit): a
// plain grid of the active worksheet with sheet tabs. The user selects and edits cells; the view
// raises the events that callers hook. Shapes that carry text show as buttons; chart shapes are
// drawn plainly over their cells (ChartView).
// A cell with list validation offers its items in a drop-down over the cell.
namespace SpreadsheetGear.Windows.Forms
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Drawing;
    using System.Linq;
    using System.Windows.Forms;

    public class WorkbookView : UserControl, IWorkbookApplication
    {
        private readonly Context _uiJob = new Context();
        private readonly DataGridView _grid = new DataGridView();
        private readonly ToolStrip _tabs = new ToolStrip();
        private readonly List<Control> _shapeControls = new List<Control>();
        private readonly ComboBox _dropDown = new ComboBox { Name = "ValidationList", DropDownStyle = ComboBoxStyle.DropDownList, Visible = false };
        private bool _placingDropDown;
        private WorkbookSet _set;
        private Workbook _shownBook;
        private Worksheet _shownSheet;
        private bool _syncing;
        private bool _editing;
        private bool _deciding, _editWhenDecided;
        private bool _pushed;
        private bool _refusalReported;
        private string _workbookSetState;
        private FormulaBar _formulaBar;

        public WorkbookView() : this(Factory.GetWorkbookSet())
        {
            ((WorkbookSet)ActiveWorkbookSet).Workbooks.Add();
        }

        public WorkbookView(IWorkbookSet workbookSet)
        {
            _grid.Dock = DockStyle.Fill;
            _grid.VirtualMode = true;
            _grid.AllowUserToAddRows = false;
            _grid.AllowUserToDeleteRows = false;
            _grid.AllowUserToResizeRows = false;
            _grid.SelectionMode = DataGridViewSelectionMode.CellSelect;
            _grid.RowHeadersWidth = 50;
            _grid.BackgroundColor = System.Drawing.SystemColors.Window;
            _grid.CellValueNeeded += OnGridValueNeeded;
            _grid.CellValuePushed += OnGridValuePushed;
            _grid.CellBeginEdit += OnGridBeginEdit;
            _grid.CellEndEdit += OnGridEndEdit;
            _grid.SelectionChanged += OnGridSelectionChanged;
            _grid.Scroll += OnGridScroll;
            _grid.RowPostPaint += OnGridRowPostPaint;
            _grid.MouseDown += (s, e) =>
            {
                // A press is a new edit; the second press of a double click asks the grid again for the same one.
                if (e.Clicks == 1)
                    _refusalReported = false;
                OnMouseDown(e);
            };
            _grid.MouseUp += (s, e) => OnMouseUp(e);
            _grid.MouseMove += (s, e) => OnMouseMove(e);
            _grid.MouseClick += (s, e) => OnMouseClick(e);
            _grid.MouseDoubleClick += (s, e) => OnMouseDoubleClick(e);
            _grid.Click += (s, e) => OnClick(e);
            _grid.DoubleClick += (s, e) => OnDoubleClick(e);
            _grid.KeyDown += (s, e) => OnKeyDown(e);
            _grid.KeyUp += (s, e) => OnKeyUp(e);
            _grid.KeyPress += (s, e) => OnKeyPress(e);
            _dropDown.SelectedIndexChanged += OnDropDownPicked;
            _grid.Controls.Add(_dropDown);
            _tabs.Dock = DockStyle.Bottom;
            _tabs.GripStyle = ToolStripGripStyle.Hidden;
            Controls.Add(_grid);
            Controls.Add(_tabs);
            Attach((WorkbookSet)workbookSet);
        }

        private void Attach(WorkbookSet set)
        {
            if (_set == set)
                return;
            if (_set != null)
                _set.Changed -= OnSetChanged;
            _set = set;
            _set.Changed += OnSetChanged;
            RefreshView();
        }

        private void OnSetChanged(object sender, EventArgs e)
        {
            if (InvokeRequired)
                BeginInvoke(new Action(RefreshView));
            else
                RefreshView();
        }

        // ---- what the view shows ----

        public IWorkbookSet ActiveWorkbookSet { get { return _set; } }

        public IWorkbook ActiveWorkbook
        {
            get { return _set.ActiveBook; }
            set
            {
                var book = (Workbook)value;
                Attach(book.Set);
                _set.ActiveBook = book;
            }
        }

        public ISheet ActiveSheet
        {
            get { return ActiveWorkbook == null ? null : ActiveWorkbook.ActiveSheet; }
            set { value.Select(); }
        }

        public IWorksheet ActiveWorksheet
        {
            get { return ActiveSheet as IWorksheet; }
            set { value.Select(); }
        }

        public IWorksheetWindowInfo ActiveWorksheetWindowInfo { get { return ActiveWorksheet == null ? null : ActiveWorksheet.WindowInfo; } }

        public IWorkbookWindowInfo ActiveWorkbookWindowInfo { get { return ActiveWorkbook == null ? null : ActiveWorkbook.WindowInfo; } }

        public IRange ActiveCell { get { return ActiveWorksheetWindowInfo == null ? null : ActiveWorksheetWindowInfo.ActiveCell; } }

        public IRange RangeSelection
        {
            get { return ActiveWorksheetWindowInfo == null ? null : ActiveWorksheetWindowInfo.RangeSelection; }
            set { value.Select(); }
        }

        public Commands.CommandManager ActiveCommandManager
        {
            get { return _set.CommandManager ?? new Commands.CommandManager(_set); }
        }

        /// <summary>A reference such as "A1:H40" that limits the grid to that part of the sheet; empty shows the used part.</summary>
        [DefaultValue(null)]
        public string DisplayReference { get; set; }

        /// <summary>The workbooks of the view as the forms designer stores them; kept as given.</summary>
        [Browsable(false)]
        public string WorkbookSetState
        {
            get { return _workbookSetState; }
            // Setting the state here only stores the string and leaves the workbook set as it is,
            // unlike SpreadsheetGear, whose WorkbookView rebuilds its workbooks from this state so
            // that a workbook saved in the forms designer appears at run time.
            set { _workbookSetState = value; }
        }

        public FormulaBar FormulaBar
        {
            get { return _formulaBar; }
            set
            {
                _formulaBar = value;
                if (value != null)
                    value.WorkbookView = this;
            }
        }

        /// <summary>
        /// The five Allow flags are plain stored values that nothing in this stub reads, and the
        /// stub has no context menu or explorer dialogs, unlike SpreadsheetGear, where these flags
        /// decide whether the view offers its chart, range, shape and workbook explorers and its
        /// workbook designer.
        /// </summary>
        public bool AllowChartExplorer { get; set; }

        public bool AllowRangeExplorer { get; set; }

        public bool AllowShapeExplorer { get; set; }

        public bool AllowWorkbookDesigner { get; set; }

        public bool AllowWorkbookExplorer { get; set; }

        public bool BackgroundCalculation
        {
            get { return _set.BackgroundCalculation; }
            set { _set.BackgroundCalculation = value; }
        }

        public void GetLock()
        {
            _set.GetLock();
        }

        public void ReleaseLock()
        {
            _set.ReleaseLock();
        }

        public void BeginUpdate()
        {
            _set.BeginUpdate();
        }

        public void EndUpdate()
        {
            _set.EndUpdate();
        }

        // ---- events ----

        public event ActiveTabChangedEventHandler ActiveTabChanged;

        public event ActiveTabChangingEventHandler ActiveTabChanging;

        public event CalculateEventHandler Calculate;

        public event CellBeginEditEventHandler CellBeginEdit;

        public event CellCancelEditEventHandler CellCancelEdit;

        public event CellEndEditEventHandler CellEndEdit;

        public event RangeChangedEventHandler RangeChanged;

        public event RangeSelectionChangedEventHandler RangeSelectionChanged;

        public event RangeSelectionChangingEventHandler RangeSelectionChanging;

        public event ScrollPositionChangedEventHandler ScrollPositionChanged;

        public event ShapeActionEventHandler ShapeAction;

        public event ShowErrorEventHandler ShowError;

        /// <summary>Shows an error through the ShowError event, or in a message box when no handler takes it.</summary>
        private void ReportError(string message)
        {
            using (var e = new ShowErrorEventArgs(_uiJob, this) { Message = message, Caption = "Spreadsheet" })
            {
                ShowError?.Invoke(this, e);
                if (!e.Handled)
                    MessageBox.Show(this, e.Message, e.Caption);
            }
        }

        // ---- the grid ----

        /// <summary>Brings grid, tabs and shapes in line with the active workbook and sheet.</summary>
        private void RefreshView()
        {
            if (IsDisposed)
                return;
            _syncing = true;
            try
            {
                var book = (Workbook)ActiveWorkbook;
                var sheet = ActiveSheet as Worksheet;
                if (book != _shownBook || sheet != _shownSheet || _tabs.Items.Count != (book == null ? 0 : book.SheetList.Count)
                    || (book != null && book.SheetList.Where((s, i) => _tabs.Items[i].Text != s.Name).Any()))
                    RebuildTabs(book, sheet);
                _shownBook = book;
                _shownSheet = sheet;
                if (sheet == null)
                {
                    _grid.RowCount = 0;
                    _grid.ColumnCount = 0;
                    return;
                }
                Area shown = ShownArea(sheet);
                int rows = shown.RowCount, cols = shown.ColCount;
                if (_grid.ColumnCount != cols)
                {
                    _grid.RowCount = 0;
                    _grid.ColumnCount = cols;
                }
                for (int c = 0; c < cols; c++)
                {
                    _grid.Columns[c].HeaderText = Reference.ColumnName(shown.Col1 + c);
                    _grid.Columns[c].SortMode = DataGridViewColumnSortMode.NotSortable;
                    _grid.Columns[c].Width = Math.Max(20, (int)(sheet.Sheet.GetColumnWidth(shown.Col1 + c) / 256.0 * 7 + 5));
                }
                if (_grid.RowCount != rows)
                    _grid.RowCount = rows;
                var info = (WorksheetWindowInfo)sheet.WindowInfo;
                _grid.ColumnHeadersVisible = _grid.RowHeadersVisible = info.DisplayHeadings;
                _grid.CellBorderStyle = info.DisplayGridlines ? DataGridViewCellBorderStyle.Single : DataGridViewCellBorderStyle.None;
                for (int c = 0; c < cols; c++)
                    _grid.Columns[c].Frozen = info.FreezePanes && shown.Col1 + c < info.SplitColumns;
                for (int r = 0; r < Math.Min(rows, info.FreezePanes ? info.SplitRows : 0); r++)
                    _grid.Rows[r].Frozen = true;
                var workbookInfo = (WorkbookWindowInfo)book.WindowInfo;
                _tabs.Visible = workbookInfo.DisplayWorkbookTabs;
                _grid.ScrollBars = workbookInfo.DisplayHorizontalScrollBar
                    ? (workbookInfo.DisplayVerticalScrollBar ? ScrollBars.Both : ScrollBars.Horizontal)
                    : (workbookInfo.DisplayVerticalScrollBar ? ScrollBars.Vertical : ScrollBars.None);
                SelectInGrid(info.RangeSelection, info.ActiveCell);
                _grid.Invalidate();
                PlaceShapes();
                PlaceDropDown();
                if (_formulaBar != null)
                    _formulaBar.ShowActiveCell();
            }
            finally
            {
                _syncing = false;
            }
        }

        private Area ShownArea(Worksheet sheet)
        {
            if (!string.IsNullOrEmpty(DisplayReference))
                return ((Range)sheet.Cells[DisplayReference]).Area;
            var used = (Range)sheet.UsedRange;
            return new Area(0, 0, Math.Max(used.Area.Row2 + 20, 50), Math.Max(used.Area.Col2 + 5, 15));
        }

        private Area Shown { get { return ShownArea(_shownSheet); } }

        private Range CellAt(int gridRow, int gridCol)
        {
            Area shown = Shown;
            return new Range(_shownSheet, new Area(shown.Row1 + gridRow, shown.Col1 + gridCol, shown.Row1 + gridRow, shown.Col1 + gridCol));
        }

        private void RebuildTabs(Workbook book, Worksheet active)
        {
            _tabs.Items.Clear();
            if (book == null)
                return;
            foreach (Worksheet sheet in book.SheetList)
            {
                var button = new ToolStripButton(sheet.Name) { Checked = sheet == active, Tag = sheet, Visible = sheet.Visible == SheetVisibility.Visible };
                button.Click += OnTabClick;
                _tabs.Items.Add(button);
            }
        }

        private void OnTabClick(object sender, EventArgs e)
        {
            var sheet = (Worksheet)((ToolStripItem)sender).Tag;
            if (sheet == _shownSheet)
                return;
            using (var changing = new ActiveTabChangingEventArgs(_uiJob, this, sheet, sheet.Index))
            {
                ActiveTabChanging?.Invoke(this, changing);
                if (changing.Cancel)
                    return;
            }
            sheet.Select();
            using (var changed = new ActiveTabChangedEventArgs(_uiJob, this, sheet, sheet.Index))
                ActiveTabChanged?.Invoke(this, changed);
        }

        private void OnGridValueNeeded(object sender, DataGridViewCellValueEventArgs e)
        {
            if (_shownSheet == null)
                return;
            Range cell = CellAt(e.RowIndex, e.ColumnIndex);
            e.Value = _editing && _grid.CurrentCell != null && _grid.CurrentCell.RowIndex == e.RowIndex && _grid.CurrentCell.ColumnIndex == e.ColumnIndex
                ? cell.Entry : cell.Text;
        }

        private void OnGridRowPostPaint(object sender, DataGridViewRowPostPaintEventArgs e)
        {
            if (!_grid.RowHeadersVisible || _shownSheet == null)
                return;
            string number = (Shown.Row1 + e.RowIndex + 1).ToString();
            TextRenderer.DrawText(e.Graphics, number, _grid.Font, new Rectangle(e.RowBounds.Left, e.RowBounds.Top, _grid.RowHeadersWidth, e.RowBounds.Height), _grid.ForeColor);
        }

        private void OnGridBeginEdit(object sender, DataGridViewCellCancelEventArgs e)
        {
            Range cell = CellAt(e.RowIndex, e.ColumnIndex);
            if (_shownSheet.ProtectContents && cell.Locked)
            {
                e.Cancel = true;
                if (!_refusalReported)
                {
                    _refusalReported = true;
                    ReportError("The cell or chart you are trying to change is protected and therefore read-only.");
                }
                return;
            }
            using (var args = new CellBeginEditEventArgs(_uiJob, this, _beginReason))
            {
                CellBeginEdit?.Invoke(this, args);
                if (args.Cancel)
                {
                    e.Cancel = true;
                    return;
                }
            }
            _editing = true;
            _pushed = false;
            _grid.InvalidateCell(e.ColumnIndex, e.RowIndex);
        }

        private CellBeginEditReason _beginReason = CellBeginEditReason.KeyEvent;

        /// <summary>A key press is a new edit. The grid asks to edit on each message of a keystroke, its release too, so an edit refused on the press is not reported again.</summary>
        protected override bool ProcessKeyPreview(ref Message m)
        {
            const int WM_KEYDOWN = 0x100;
            if (m.Msg == WM_KEYDOWN)
                _refusalReported = false;
            return base.ProcessKeyPreview(ref m);
        }

        private void OnGridValuePushed(object sender, DataGridViewCellValueEventArgs e)
        {
            _pushed = true;
            CommitEntry(CellAt(e.RowIndex, e.ColumnIndex), e.Value == null ? "" : e.Value.ToString());
        }

        /// <summary>Writes what the user typed into a cell, after CellEndEdit handlers have seen it.</summary>
        internal void CommitEntry(Range cell, string entry)
        {
            using (var args = new CellEndEditEventArgs(_uiJob, this, RangeSelection, cell) { Entry = entry })
            {
                CellEndEdit?.Invoke(this, args);
                if (args.Cancel)
                    return;
                entry = args.Entry;
            }
            WriteEntry(cell, entry);
        }

        /// <summary>Enters a text into a cell as typing does and raises RangeChanged (and Calculate).</summary>
        private void WriteEntry(Range cell, string entry)
        {
            try
            {
                cell.Formula = entry;
            }
            catch (Exception ex)
            {
                ReportError(ex.Message);
                return;
            }
            using (var changed = new RangeChangedEventArgs(_uiJob, this, cell))
                RangeChanged?.Invoke(this, changed);
            if (_set.Calculation != SpreadsheetGear.Calculation.Manual)
                using (var calculated = new CalculateEventArgs(_uiJob, this))
                    Calculate?.Invoke(this, calculated);
        }

        private void OnGridEndEdit(object sender, DataGridViewCellEventArgs e)
        {
            _editing = false;
            if (!_pushed)
                using (var args = new CellCancelEditEventArgs(_uiJob, this, RangeSelection, CellAt(e.RowIndex, e.ColumnIndex)))
                    CellCancelEdit?.Invoke(this, args);
            _grid.Invalidate();
        }

        /// <summary>Starts editing the active cell, as if the user pressed F2; asked for while a selection change is decided, once it is.</summary>
        public void BeginEdit()
        {
            if (_deciding)
            {
                _editWhenDecided = true;
                return;
            }
            if (_grid.CurrentCell == null)
                return;
            _beginReason = CellBeginEditReason.API;
            _refusalReported = false;
            try
            {
                _grid.BeginEdit(false);
            }
            finally
            {
                _beginReason = CellBeginEditReason.KeyEvent;
            }
        }

        /// <summary>Pastes the clipboard into the selection through the active command manager.</summary>
        public void Paste()
        {
            try
            {
                Commands.CommandManager manager = ActiveCommandManager;
                manager.Execute(manager.CreateCommandPaste(RangeSelection));
            }
            catch (InvalidOperationException ex)
            {
                ReportError(ex.Message);
            }
        }

        private void OnGridSelectionChanged(object sender, EventArgs e)
        {
            if (_syncing || _shownSheet == null || _grid.CurrentCell == null)
                return;
            var info = (WorksheetWindowInfo)_shownSheet.WindowInfo;
            Range previous = (Range)info.RangeSelection, previousActive = (Range)info.ActiveCell;
            Area shown = Shown;
            var cells = _grid.SelectedCells.Cast<DataGridViewCell>().ToList();
            if (cells.Count == 0)
                return;
            var selection = new Range(_shownSheet, new Area(shown.Row1 + cells.Min(c => c.RowIndex), shown.Col1 + cells.Min(c => c.ColumnIndex),
                shown.Row1 + cells.Max(c => c.RowIndex), shown.Col1 + cells.Max(c => c.ColumnIndex)));
            Range active = CellAt(_grid.CurrentCell.RowIndex, _grid.CurrentCell.ColumnIndex);
            if (selection.Equals(previous) && active.Equals(previousActive))
                return;
            using (var changing = new RangeSelectionChangingEventArgs(_uiJob, this, selection))
            {
                _deciding = true;
                _editWhenDecided = false;
                try { RangeSelectionChanging?.Invoke(this, changing); }
                finally { _deciding = false; }
                if (changing.Cancel)
                {
                    _syncing = true;
                    try { SelectInGrid(previous, previousActive); }
                    finally { _syncing = false; }
                    if (_editWhenDecided)
                        BeginEdit();
                    return;
                }
            }
            _set.Changed -= OnSetChanged;
            try { info.SetSelection(selection, active, 0); }
            finally { _set.Changed += OnSetChanged; }
            if (_formulaBar != null)
                _formulaBar.ShowActiveCell();
            using (var changed = new RangeSelectionChangedEventArgs(_uiJob, this, selection))
                RangeSelectionChanged?.Invoke(this, changed);
            PlaceDropDown();
            if (_editWhenDecided)
                BeginEdit();
        }

        private void SelectInGrid(IRange selection, IRange active)
        {
            Area shown = Shown;
            int row = active.Row - shown.Row1, col = active.Column - shown.Col1;
            if (row < 0 || col < 0 || row >= _grid.RowCount || col >= _grid.ColumnCount)
                return;
            // The cell being edited keeps the grid's focus until its entry ends.
            if (_grid.CurrentCell != _grid[col, row] && !_grid.IsCurrentCellInEditMode)
                _grid.CurrentCell = _grid[col, row];
            _grid.ClearSelection();
            Area area = ((Range)selection).Area;
            for (int r = Math.Max(area.Row1, shown.Row1); r <= Math.Min(area.Row2, shown.Row2); r++)
                for (int c = Math.Max(area.Col1, shown.Col1); c <= Math.Min(area.Col2, shown.Col2); c++)
                    _grid[c - shown.Col1, r - shown.Row1].Selected = true;
        }

        private void OnGridScroll(object sender, ScrollEventArgs e)
        {
            if (_shownSheet == null)
                return;
            var info = (WorksheetWindowInfo)_shownSheet.WindowInfo;
            _set.Changed -= OnSetChanged;
            try
            {
                info.ScrollRow = Shown.Row1 + Math.Max(0, _grid.FirstDisplayedScrollingRowIndex);
                info.ScrollColumn = Shown.Col1 + Math.Max(0, _grid.FirstDisplayedScrollingColumnIndex);
            }
            finally
            {
                _set.Changed += OnSetChanged;
            }
            PlaceShapes();
            PlaceDropDown();
            ScrollPositionChanged?.Invoke(this, new ScrollPositionChangedEventArgs());
        }

        /// <summary>Shows the items of the active cell's list validation in a drop-down over the cell, or hides it.</summary>
        private void PlaceDropDown()
        {
            var cell = _shownSheet == null ? null : (Range)ActiveCell;
            ValidationRule rule = cell == null ? null : cell.ValidationRule;
            Area shown = _shownSheet == null ? new Area(0, 0, 0, 0) : Shown;
            int row = cell == null ? -1 : cell.Row - shown.Row1, col = cell == null ? -1 : cell.Column - shown.Col1;
            if (rule == null || rule.Type != ValidationType.List || !rule.InCellDropdown || (_shownSheet.ProtectContents && cell.Locked)
                || row < 0 || col < 0 || row >= _grid.RowCount || col >= _grid.ColumnCount)
            {
                _dropDown.Visible = false;
                return;
            }
            _placingDropDown = true;
            try
            {
                string[] items = new Validation(cell).ListEntries(rule).ToArray();
                if (!items.SequenceEqual(_dropDown.Items.Cast<string>()))
                {
                    _dropDown.Items.Clear();
                    _dropDown.Items.AddRange(items);
                }
                _dropDown.SelectedIndex = Array.IndexOf(items, cell.Text);
                Rectangle bounds = _grid.GetCellDisplayRectangle(col, row, false);
                _dropDown.Bounds = new Rectangle(bounds.Left, bounds.Top, Math.Max(bounds.Width, 80), bounds.Height);
                _dropDown.Visible = bounds.Width > 0;
            }
            finally
            {
                _placingDropDown = false;
            }
        }

        /// <summary>A picked item is written into the active cell as if typed, without an edit of the cell.</summary>
        private void OnDropDownPicked(object sender, EventArgs e)
        {
            if (_placingDropDown || _dropDown.SelectedIndex < 0 || _shownSheet == null)
                return;
            WriteEntry((Range)ActiveCell, (string)_dropDown.SelectedItem);
        }

        // ---- positions ----

        /// <summary>The cell under a point of the view, or null outside the cells.</summary>
        public IRange LocationToRange(Point location)
        {
            DataGridView.HitTestInfo hit = _grid.HitTest(location.X, location.Y);
            if (hit.Type != DataGridViewHitTestType.Cell)
                return null;
            return CellAt(hit.RowIndex, hit.ColumnIndex);
        }

        /// <summary>The top-left corner of a cell in view coordinates; cells scrolled out of sight give positions outside the view.</summary>
        public void RangeToLocation(int row, int column, out double x, out double y)
        {
            Area shown = Shown;
            int gridRow = row - shown.Row1, gridCol = column - shown.Col1;
            int firstRow = Math.Max(0, _grid.FirstDisplayedScrollingRowIndex), firstCol = Math.Max(0, _grid.FirstDisplayedScrollingColumnIndex);
            x = _grid.RowHeadersVisible ? _grid.RowHeadersWidth : 0;
            y = _grid.ColumnHeadersVisible ? _grid.ColumnHeadersHeight : 0;
            for (int c = Math.Min(firstCol, gridCol); c < Math.Max(firstCol, gridCol); c++)
                x += (gridCol < firstCol ? -1 : 1) * (c < _grid.ColumnCount ? _grid.Columns[c].Width : 64);
            for (int r = Math.Min(firstRow, gridRow); r < Math.Max(firstRow, gridRow); r++)
                y += (gridRow < firstRow ? -1 : 1) * (r < _grid.RowCount ? _grid.Rows[r].Height : 20);
        }

        // ---- shapes ----

        /// <summary>Puts a button over the anchor cell of each visible shape that carries text, and a drawing over the cells of each chart.</summary>
        private void PlaceShapes()
        {
            foreach (Control control in _shapeControls)
            {
                _grid.Controls.Remove(control);
                control.Dispose();
            }
            _shapeControls.Clear();
            if (_shownSheet == null)
                return;
            foreach (Shapes.Shape shape in ((Shapes.ShapeCollection)_shownSheet.Shapes).All)
            {
                if (!shape.Visible)
                    continue;
                double x, y;
                RangeToLocation(shape.Row, shape.Column, out x, out y);
                if (shape.HasChart)
                {
                    double right, bottom;
                    RangeToLocation(shape.Row + shape.RowSpan, shape.Column + shape.ColumnSpan, out right, out bottom);
                    var chart = new ChartView(shape.ChartData) { Location = new Point((int)x, (int)y), Size = new Size((int)(right - x), (int)(bottom - y)) };
                    _shapeControls.Add(chart);
                    _grid.Controls.Add(chart);
                    continue;
                }
                var button = new Button { Text = shape.TextFrame.Characters.Text, Tag = shape, Location = new Point((int)x, (int)y), Size = new Size((int)shape.Width, (int)Math.Min(shape.Height, 40)) };
                button.Font = new System.Drawing.Font(shape.TextFrame.Characters.Font.Name, (float)shape.TextFrame.Characters.Font.Size);
                button.Click += OnShapeClick;
                _shapeControls.Add(button);
                _grid.Controls.Add(button);
            }
        }

        private void OnShapeClick(object sender, EventArgs e)
        {
            var control = (Control)sender;
            using (var args = new ShapeActionEventArgs(_uiJob, this, (Shapes.IShape)control.Tag, ShapeActionType.Click, control))
                ShapeAction?.Invoke(this, args);
            PlaceShapes();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && _set != null)
                _set.Changed -= OnSetChanged;
            base.Dispose(disposing);
        }
    }
}
