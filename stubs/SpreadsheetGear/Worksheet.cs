// Stand-in for the spreadsheet library's engine (absent from the commit): the worksheet and its
// window settings, over an NPOI sheet.
namespace SpreadsheetGear
{
    using System;
    using NPOI.SS.UserModel;

    internal sealed partial class Worksheet : IWorksheet
    {
        internal readonly Workbook Book;
        internal NPOI.SS.UserModel.ISheet Sheet;
        private readonly WorksheetWindowInfo _windowInfo;
        private Shapes.ShapeCollection _shapes;

        internal Worksheet(Workbook book, NPOI.SS.UserModel.ISheet sheet)
        {
            Book = book;
            Sheet = sheet;
            _windowInfo = new WorksheetWindowInfo(this);
        }

        public string Name
        {
            get { return Sheet.SheetName; }
            set { Book.Book.SetSheetName(Index, value); Book.Changed(); }
        }

        public int Index { get { return Book.SheetList.IndexOf(this); } }

        public bool IsDisposed { get { return Index < 0; } }

        public SheetType Type { get { return SheetType.Worksheet; } }

        public SheetVisibility Visible
        {
            get
            {
                if (Book.Book.IsSheetVeryHidden(Index))
                    return SheetVisibility.VeryHidden;
                return Book.Book.IsSheetHidden(Index) ? SheetVisibility.Hidden : SheetVisibility.Visible;
            }
            set
            {
                Book.Book.SetSheetHidden(Index, value == SheetVisibility.VeryHidden ? SheetState.VeryHidden : value == SheetVisibility.Hidden ? SheetState.Hidden : SheetState.Visible);
                Book.Changed();
            }
        }

        public IWorkbook Workbook { get { return Book; } }

        public IWorkbookSet WorkbookSet { get { return Book.Set; } }

        public IRange Cells { get { return new Range(this, new Area(0, 0, Book.MaxRow, Book.MaxColumn)); } }

        public IRange Range { get { return Cells; } }

        public INames Names { get { return new Names(Book, this); } }

        public IRange UsedRange
        {
            get
            {
                int row1 = -1, row2 = -1, col1 = int.MaxValue, col2 = -1;
                foreach (IRow row in Sheet)
                    foreach (ICell cell in row)
                    {
                        if (cell.CellType == CellType.Blank && cell.CellStyle.Index == 0)
                            continue;
                        if (row1 < 0)
                            row1 = row.RowNum;
                        row2 = row.RowNum;
                        col1 = Math.Min(col1, cell.ColumnIndex);
                        col2 = Math.Max(col2, cell.ColumnIndex);
                    }
                return row1 < 0 ? new Range(this, new Area(0, 0, 0, 0)) : new Range(this, new Area(row1, col1, row2, col2));
            }
        }

        public IWorksheetWindowInfo WindowInfo { get { return _windowInfo; } }

        public Shapes.IShapes Shapes
        {
            get
            {
                if (_shapes == null)
                    _shapes = new Shapes.ShapeCollection(this);
                return _shapes;
            }
        }

        public bool ProtectContents
        {
            get { return Sheet.Protect; }
            set
            {
                if (value != Sheet.Protect)
                    Sheet.ProtectSheet(value ? "" : null);
                Book.Changed();
            }
        }

        public void Protect(string password)
        {
            Sheet.ProtectSheet(password ?? "");
            Book.Changed();
        }

        /// <summary>
        /// The password argument is ignored in this stub, so any password removes protection,
        /// unlike SpreadsheetGear, which checks it against the password given to Protect.
        /// </summary>
        public void Unprotect(string password)
        {
            Sheet.ProtectSheet(null);
            Book.Changed();
        }

        public void Select()
        {
            Book.Activate(this);
        }

        public void Delete()
        {
            Book.RemoveSheet(this);
        }

        public IRange EvaluateRange(string formula)
        {
            return Book.Resolve(formula, this, 0, 0);
        }

        /// <summary>The NPOI cell at (row, col), or null when it was never written.</summary>
        internal ICell GetCell(int row, int col)
        {
            IRow r = Sheet.GetRow(row);
            return r == null ? null : r.GetCell(col);
        }

        internal ICell GetOrCreateCell(int row, int col)
        {
            IRow r = Sheet.GetRow(row) ?? Sheet.CreateRow(row);
            return r.GetCell(col) ?? r.CreateCell(col);
        }

        public override string ToString()
        {
            return Name;
        }
    }

    internal sealed partial class WorksheetWindowInfo : IWorksheetWindowInfo
    {
        private readonly Worksheet _sheet;
        private Range _selection;
        private Range _activeCell;
        private int _zoom = 100;
        private int _splitRows, _splitColumns;
        private int _scrollRow, _scrollColumn;
        private bool _freeze;
        private readonly Pane _pane;

        internal WorksheetWindowInfo(Worksheet sheet)
        {
            _sheet = sheet;
            _pane = new Pane(this);
            _scrollRow = sheet.Sheet.TopRow;
            _scrollColumn = sheet.Sheet.LeftCol;
            var pane = sheet.Sheet.PaneInformation;
            if (pane != null)
            {
                _freeze = pane.IsFreezePane();
                if (_freeze)
                {
                    _splitRows = pane.HorizontalSplitPosition;
                    _splitColumns = pane.VerticalSplitPosition;
                }
            }
        }

        private void OnChanged()
        {
            _sheet.Book.Set.OnChanged();
        }

        public IWorksheet Worksheet { get { return _sheet; } }

        public IRange ActiveCell
        {
            get { return _activeCell ?? new Range(_sheet, new Area(0, 0, 0, 0)); }
        }

        public IRange RangeSelection
        {
            get { return _selection ?? (Range)ActiveCell; }
            set { SetSelection(value, null, 0); }
        }

        /// <summary>
        /// The activeCellAreaIndex argument is ignored in this stub; SpreadsheetGear uses it to
        /// choose which area of a multi-area selection holds the active cell.
        /// </summary>
        public void SetSelection(IRange selection, IRange activeCell, int activeCellAreaIndex)
        {
            var range = (Range)selection;
            _selection = range;
            _activeCell = activeCell != null ? (Range)activeCell : new Range(_sheet, new Area(range.Area.Row1, range.Area.Col1, range.Area.Row1, range.Area.Col1));
            OnChanged();
        }

        public IPane ActivePane { get { return _pane; } }

        // The scroll position is kept here: NPOI does not set the left column of an .xlsx sheet.
        public int ScrollRow
        {
            get { return _scrollRow; }
            set { _scrollRow = value; OnChanged(); }
        }

        public int ScrollColumn
        {
            get { return _scrollColumn; }
            set { _scrollColumn = value; OnChanged(); }
        }

        public bool DisplayGridlines
        {
            get { return _sheet.Sheet.DisplayGridlines; }
            set { _sheet.Sheet.DisplayGridlines = value; OnChanged(); }
        }

        public bool DisplayHeadings
        {
            get { return _sheet.Sheet.DisplayRowColHeadings; }
            set { _sheet.Sheet.DisplayRowColHeadings = value; OnChanged(); }
        }

        public bool DisplayZeros
        {
            get { return _sheet.Sheet.DisplayZeros; }
            set { _sheet.Sheet.DisplayZeros = value; OnChanged(); }
        }

        public bool DisplayFormulas
        {
            get { return _sheet.Sheet.DisplayFormulas; }
            set { _sheet.Sheet.DisplayFormulas = value; OnChanged(); }
        }

        public int Zoom
        {
            get { return _zoom; }
            set { _zoom = value; _sheet.Sheet.SetZoom(value); OnChanged(); }
        }

        /// <summary>Freezing without a split freezes at the active cell: the rows above it and the columns left of it.</summary>
        public bool FreezePanes
        {
            get { return _freeze; }
            set
            {
                if (value && !_freeze && _splitRows == 0 && _splitColumns == 0)
                {
                    _splitRows = ActiveCell.Row;
                    _splitColumns = ActiveCell.Column;
                }
                _freeze = value;
                ApplySplit();
            }
        }

        public int SplitRows
        {
            get { return _splitRows; }
            set { _splitRows = value; ApplySplit(); }
        }

        public int SplitColumns
        {
            get { return _splitColumns; }
            set { _splitColumns = value; ApplySplit(); }
        }

        private void ApplySplit()
        {
            if (_freeze)
                _sheet.Sheet.CreateFreezePane(_splitColumns, _splitRows);
            OnChanged();
        }

        internal sealed class Pane : IPane
        {
            private readonly WorksheetWindowInfo _info;

            internal Pane(WorksheetWindowInfo info)
            {
                _info = info;
            }

            public int Index { get { return 0; } }

            public int ScrollRow
            {
                get { return _info.ScrollRow; }
                set { _info.ScrollRow = value; }
            }

            public int ScrollColumn
            {
                get { return _info.ScrollColumn; }
                set { _info.ScrollColumn = value; }
            }

            /// <summary>
            /// The body is empty in this stub, so the call changes nothing, while SpreadsheetGear
            /// makes this pane the active one.
            /// </summary>
            public void Activate()
            {
            }
        }
    }
}
