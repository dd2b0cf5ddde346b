// Stand-in for the spreadsheet library's engine (absent from the commit): a range of cells on one
// worksheet (one or more rectangles), reading and writing NPOI cells; formulas are evaluated by
// NPOI's formula evaluator.
namespace SpreadsheetGear
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using NPOI.SS.UserModel;
    using NPOI.SS.Util;

    internal sealed partial class Range : IRange
    {
        /// <summary>What foreach walks: the cells, the rows or the columns of the range.</summary>
        internal enum Walk { Cells, Rows, Columns }

        internal readonly Worksheet Sheet;
        internal readonly List<Area> AreaList;
        private readonly Walk _walk;

        internal Range(Worksheet sheet, Area area) : this(sheet, new[] { area }, Walk.Cells)
        {
        }

        internal Range(Worksheet sheet, IEnumerable<Area> areas, Walk walk = Walk.Cells)
        {
            Sheet = sheet;
            AreaList = areas.ToList();
            _walk = walk;
        }

        internal Area Area { get { return AreaList[0]; } }

        private Workbook Book { get { return Sheet.Book; } }

        private CultureInfo Culture { get { return Book.Set.Culture; } }

        public IRange this[string address]
        {
            get
            {
                Range range = Book.Resolve(address, Sheet, Area.Row1, Area.Col1);
                if (range == null)
                    throw new ArgumentException("Invalid range address: '" + address + "'.", "address");
                return range;
            }
        }

        public IRange this[int row, int column]
        {
            get { return new Range(Sheet, new Area(Area.Row1 + row, Area.Col1 + column, Area.Row1 + row, Area.Col1 + column)); }
        }

        public IRange this[int row1, int column1, int row2, int column2]
        {
            get { return new Range(Sheet, new Area(Area.Row1 + row1, Area.Col1 + column1, Area.Row1 + row2, Area.Col1 + column2)); }
        }

        public IWorksheet Worksheet { get { return Sheet; } }

        public IWorkbookSet WorkbookSet { get { return Book.Set; } }

        public bool IsDisposed { get { return Sheet.IsDisposed; } }

        public int Row { get { return Area.Row1; } }

        public int Column { get { return Area.Col1; } }

        public int RowCount { get { return Area.RowCount; } }

        public int ColumnCount { get { return Area.ColCount; } }

        public long CellCount { get { return AreaList.Sum(a => (long)a.RowCount * a.ColCount); } }

        public int Count
        {
            get { return _walk == Walk.Rows ? RowCount : _walk == Walk.Columns ? ColumnCount : (int)Math.Min(int.MaxValue, CellCount); }
        }

        public int AreaCount { get { return AreaList.Count; } }

        public IAreas Areas { get { return new Areas(this); } }

        public IRange Cells { get { return new Range(Sheet, AreaList, Walk.Cells); } }

        public IRange Rows { get { return new Range(Sheet, AreaList, Walk.Rows); } }

        public IRange Columns { get { return new Range(Sheet, AreaList, Walk.Columns); } }

        IRange IRange.Range { get { return this; } }

        public IRange EntireRow
        {
            get { return new Range(Sheet, AreaList.Select(a => new Area(a.Row1, 0, a.Row2, Book.MaxColumn))); }
        }

        public IRange EntireColumn
        {
            get { return new Range(Sheet, AreaList.Select(a => new Area(0, a.Col1, Book.MaxRow, a.Col2))); }
        }

        public bool IsEntireRows { get { return AreaList.All(a => a.Col1 == 0 && a.Col2 == Book.MaxColumn); } }

        public bool IsEntireColumns { get { return AreaList.All(a => a.Row1 == 0 && a.Row2 == Book.MaxRow); } }

        public IRange Offset(int rowOffset, int columnOffset)
        {
            return new Range(Sheet, AreaList.Select(a => new Area(a.Row1 + rowOffset, a.Col1 + columnOffset, a.Row2 + rowOffset, a.Col2 + columnOffset)));
        }

        public IRange Intersect(IRange range2)
        {
            var other = (Range)range2;
            if (other.Sheet != Sheet)
                return null;
            var result = new List<Area>();
            foreach (Area a in AreaList)
                foreach (Area b in other.AreaList)
                {
                    Area common;
                    if (a.Intersect(b, out common))
                        result.Add(common);
                }
            return result.Count == 0 ? null : new Range(Sheet, result);
        }

        public IRange Union(IRange range2)
        {
            var other = (Range)range2;
            if (other.Sheet != Sheet)
                throw new ArgumentException("The ranges are on different worksheets.");
            return new Range(Sheet, AreaList.Concat(other.AreaList));
        }

        public string Address
        {
            get { return GetAddress(true, true, ReferenceStyle.A1, false, null); }
        }

        public string GetAddress(bool rowAbsolute, bool colAbsolute, ReferenceStyle referenceStyle, bool external, IRange relativeTo)
        {
            // Without a cell to be relative to, an R1C1 address names its rows and columns by number,
            // so a formula built from it means the same cells wherever it is entered.
            if (relativeTo == null && referenceStyle == ReferenceStyle.R1C1)
                rowAbsolute = colAbsolute = true;
            int baseRow = relativeTo == null ? 0 : relativeTo.Row, baseCol = relativeTo == null ? 0 : relativeTo.Column;
            string prefix = external ? Reference.QuoteSheet(Sheet.Name) + "!" : "";
            return string.Join(",", AreaList.Select(a => prefix + Reference.AreaName(a, rowAbsolute, colAbsolute, referenceStyle, baseRow, baseCol, Book.MaxRow, Book.MaxColumn)));
        }

        public override string ToString()
        {
            return Reference.QuoteSheet(Sheet.Name) + "!" + Address;
        }

        /// <summary>Every (row, column) of the range, area by area, row by row.</summary>
        internal IEnumerable<KeyValuePair<int, int>> Coordinates()
        {
            foreach (Area a in AreaList)
                for (int r = a.Row1; r <= a.Row2; r++)
                    for (int c = a.Col1; c <= a.Col2; c++)
                        yield return new KeyValuePair<int, int>(r, c);
        }

        /// <summary>The coordinates to format: whole rows and columns are cut down to the used part of the sheet.</summary>
        internal IEnumerable<KeyValuePair<int, int>> FormatCoordinates()
        {
            int lastRow = Math.Max(Sheet.Sheet.LastRowNum, 0), lastCol = 0;
            foreach (IRow row in Sheet.Sheet)
                lastCol = Math.Max(lastCol, row.LastCellNum - 1);
            foreach (Area a in AreaList)
                for (int r = a.Row1; r <= Math.Min(a.Row2, a.Row1 == 0 && a.Row2 == Book.MaxRow ? lastRow : a.Row2); r++)
                    for (int c = a.Col1; c <= Math.Min(a.Col2, a.Col1 == 0 && a.Col2 == Book.MaxColumn ? lastCol : a.Col2); c++)
                        yield return new KeyValuePair<int, int>(r, c);
        }

        /// <summary>The cells of the range that exist in the sheet.</summary>
        internal IEnumerable<ICell> ExistingCells()
        {
            foreach (Area a in AreaList)
                foreach (IRow row in Sheet.Sheet.Cast<IRow>().Where(r => r.RowNum >= a.Row1 && r.RowNum <= a.Row2).ToList())
                    foreach (ICell cell in row.Cells.Where(c => c.ColumnIndex >= a.Col1 && c.ColumnIndex <= a.Col2).ToList())
                        yield return cell;
        }

        private ICell TopLeftCell { get { return Sheet.GetCell(Area.Row1, Area.Col1); } }

        // ---- values and formulas ----

        public object Value
        {
            get
            {
                if (Area.RowCount == 1 && Area.ColCount == 1)
                    return CellValue(TopLeftCell);
                var values = new object[Area.RowCount, Area.ColCount];
                for (int r = 0; r < Area.RowCount; r++)
                    for (int c = 0; c < Area.ColCount; c++)
                        values[r, c] = CellValue(Sheet.GetCell(Area.Row1 + r, Area.Col1 + c));
                return values;
            }
            set
            {
                var array = value as object[,];
                if (array != null)
                {
                    for (int r = 0; r < Math.Min(array.GetLength(0), Area.RowCount); r++)
                        for (int c = 0; c < Math.Min(array.GetLength(1), Area.ColCount); c++)
                            SetCellValue(Area.Row1 + r, Area.Col1 + c, array[r + array.GetLowerBound(0), c + array.GetLowerBound(1)]);
                }
                else if (value == null)
                    foreach (ICell cell in ExistingCells())
                        cell.SetBlank();
                else
                    foreach (var rc in Coordinates())
                        SetCellValue(rc.Key, rc.Value, value);
                Book.Changed();
            }
        }

        internal object CellValue(ICell cell)
        {
            if (cell == null)
                return null;
            switch (cell.CellType)
            {
                case CellType.Numeric:
                    return cell.NumericCellValue;
                case CellType.String:
                    return cell.StringCellValue;
                case CellType.Boolean:
                    return cell.BooleanCellValue;
                case CellType.Error:
                    return ErrorValue(cell.ErrorCellValue);
                case CellType.Formula:
                    if (Book.Set.Calculation == Calculation.Manual)
                        return CachedValue(cell);
                    NPOI.SS.UserModel.CellValue result;
                    try
                    {
                        result = Book.Evaluator.Evaluate(cell);
                    }
                    catch (Exception)
                    {
                        return ValueError.Value;
                    }
                    switch (result.CellType)
                    {
                        case CellType.Numeric: return result.NumberValue;
                        case CellType.String: return result.StringValue;
                        case CellType.Boolean: return result.BooleanValue;
                        case CellType.Error: return ErrorValue((byte)result.ErrorValue);
                        default: return null;
                    }
                default:
                    return null;
            }
        }

        private static object CachedValue(ICell cell)
        {
            switch (cell.CachedFormulaResultType)
            {
                case CellType.Numeric: return cell.NumericCellValue;
                case CellType.String: return cell.StringCellValue;
                case CellType.Boolean: return cell.BooleanCellValue;
                case CellType.Error: return ErrorValue(cell.ErrorCellValue);
                default: return null;
            }
        }

        private static ValueError ErrorValue(byte code)
        {
            switch (code)
            {
                case 0: return ValueError.Null;
                case 7: return ValueError.Div0;
                case 15: return ValueError.Value;
                case 23: return ValueError.Ref;
                case 29: return ValueError.Name;
                case 36: return ValueError.Num;
                default: return ValueError.NA;
            }
        }

        private static byte ErrorCode(ValueError error)
        {
            switch (error)
            {
                case ValueError.Null: return 0;
                case ValueError.Div0: return 7;
                case ValueError.Value: return 15;
                case ValueError.Ref: return 23;
                case ValueError.Name: return 29;
                case ValueError.Num: return 36;
                default: return 42;
            }
        }

        private void SetCellValue(int row, int col, object value)
        {
            if (value == null)
            {
                ICell existing = Sheet.GetCell(row, col);
                if (existing != null)
                    existing.SetBlank();
                return;
            }
            ICell cell = Sheet.GetOrCreateCell(row, col);
            if (cell.CellType == CellType.Formula)
                cell.SetBlank();
            if (value is string)
                cell.SetCellValue((string)value);
            else if (value is bool)
                cell.SetCellValue((bool)value);
            else if (value is DateTime)
                cell.SetCellValue(((DateTime)value).ToOADate());
            else if (value is ValueError)
                cell.SetCellErrorValue(ErrorCode((ValueError)value));
            else if (value is IConvertible && !(value is char))
                cell.SetCellValue(Convert.ToDouble(value, CultureInfo.InvariantCulture));
            else
                cell.SetCellValue(value.ToString());
        }

        public string Formula
        {
            get { return CellFormula(TopLeftCell, ReferenceStyle.A1); }
            set { SetFormula(value, Book.Set.ReferenceStyle); }
        }

        public string FormulaR1C1
        {
            get { return CellFormula(TopLeftCell, ReferenceStyle.R1C1); }
            set { SetFormula(value, ReferenceStyle.R1C1); }
        }

        /// <summary>
        /// The style argument is never read in this stub, so FormulaR1C1 and Entry return formulas
        /// in A1 notation, unlike the library, which gives them in R1C1 notation for FormulaR1C1.
        /// </summary>
        private string CellFormula(ICell cell, ReferenceStyle style)
        {
            if (cell == null)
                return "";
            switch (cell.CellType)
            {
                case CellType.Formula:
                    return "=" + cell.CellFormula;
                case CellType.Numeric:
                    return cell.NumericCellValue.ToString(Culture);
                case CellType.Boolean:
                    return cell.BooleanCellValue ? "TRUE" : "FALSE";
                case CellType.String:
                    return cell.StringCellValue;
                case CellType.Error:
                    return FormulaError.ForInt(cell.ErrorCellValue).String;
                default:
                    return "";
            }
        }

        /// <summary>Enters text as the user types it: "=..." is a formula, numbers and TRUE/FALSE are values, anything else is text.</summary>
        private void SetFormula(string entry, ReferenceStyle style)
        {
            foreach (var rc in Coordinates())
            {
                if (string.IsNullOrEmpty(entry))
                {
                    SetCellValue(rc.Key, rc.Value, null);
                    continue;
                }
                if (entry.StartsWith("=") && entry.Length > 1)
                {
                    string formula = entry.Substring(1).Trim();
                    if (style == ReferenceStyle.R1C1)
                        formula = Reference.R1C1ToA1(formula, rc.Key, rc.Value);
                    ICell cell = Sheet.GetOrCreateCell(rc.Key, rc.Value);
                    cell.SetCellFormula(formula);
                    continue;
                }
                double number;
                if (entry.StartsWith("'"))
                    SetCellValue(rc.Key, rc.Value, entry.Substring(1));
                else if (double.TryParse(entry, NumberStyles.Float | NumberStyles.AllowThousands, Culture, out number))
                    SetCellValue(rc.Key, rc.Value, number);
                else if (string.Equals(entry, "TRUE", StringComparison.OrdinalIgnoreCase) || string.Equals(entry, "FALSE", StringComparison.OrdinalIgnoreCase))
                    SetCellValue(rc.Key, rc.Value, string.Equals(entry, "TRUE", StringComparison.OrdinalIgnoreCase));
                else
                    SetCellValue(rc.Key, rc.Value, entry);
            }
            Book.Changed();
        }

        public bool HasFormula
        {
            get { ICell cell = TopLeftCell; return cell != null && cell.CellType == CellType.Formula; }
        }

        public ValueType ValueType
        {
            get
            {
                object value = CellValue(TopLeftCell);
                if (value == null) return ValueType.Empty;
                if (value is double) return ValueType.Number;
                if (value is bool) return ValueType.Logical;
                if (value is ValueError) return ValueType.Error;
                return ValueType.Text;
            }
        }

        public string Text
        {
            get
            {
                ICell cell = TopLeftCell;
                if (cell == null)
                    return "";
                var formatter = new DataFormatter(Culture);
                if (cell.CellType == CellType.Formula && CellValue(cell) is ValueError)
                    return FormulaError.ForInt(ErrorCode((ValueError)CellValue(cell))).String;
                return formatter.FormatCellValue(cell, Book.Set.Calculation == Calculation.Manual ? null : Book.Evaluator);
            }
        }

        public string Entry { get { return CellFormula(TopLeftCell, Book.Set.ReferenceStyle); } }

        // ---- clearing and copying ----

        public void ClearContents()
        {
            foreach (ICell cell in ExistingCells())
                cell.SetBlank();
            Book.Changed();
        }

        public void Clear()
        {
            foreach (ICell cell in ExistingCells())
                cell.Row.RemoveCell(cell);
            Book.Changed();
        }

        public void ClearFormats()
        {
            ICellStyle normal = Book.Book.GetCellStyleAt(0);
            foreach (ICell cell in ExistingCells())
                cell.CellStyle = normal;
            Book.Changed();
        }

        public void Copy(IRange destination)
        {
            Copy(destination, PasteType.All, PasteOperation.None, false, false);
        }

        /// <summary>Copies this range's cells into the destination's top-left corner, as a paste does.</summary>
        public void Copy(IRange destination, PasteType pasteType, PasteOperation pasteOperation, bool skipBlanks, bool transpose)
        {
            // The pasteOperation argument is never read in this stub, so pasted values simply
            // replace the destination's. The library instead combines them with the destination
            // values by the chosen operation, such as add or multiply.
            var target = (Range)destination;
            bool values = pasteType == PasteType.Values || pasteType == PasteType.ValuesAndNumberFormats;
            bool formats = pasteType == PasteType.All || pasteType == PasteType.AllExceptBorders || pasteType == PasteType.Formats;
            var snapshot = new List<Tuple<int, int, object, string, ICellStyle>>();
            for (int r = 0; r < Area.RowCount; r++)
                for (int c = 0; c < Area.ColCount; c++)
                {
                    ICell cell = Sheet.GetCell(Area.Row1 + r, Area.Col1 + c);
                    string formula = cell != null && cell.CellType == CellType.Formula && !values ? cell.CellFormula : null;
                    snapshot.Add(Tuple.Create(transpose ? c : r, transpose ? r : c, CellValue(cell), formula, cell == null ? null : cell.CellStyle));
                }
            foreach (var item in snapshot)
            {
                if (skipBlanks && item.Item3 == null)
                    continue;
                int row = target.Area.Row1 + item.Item1, col = target.Area.Col1 + item.Item2;
                if (pasteType != PasteType.Formats)
                {
                    if (item.Item4 != null)
                    {
                        string shifted = Book.ShiftFormula(item.Item4, Sheet.Index, row - Area.Row1 - item.Item1, col - Area.Col1 - item.Item2);
                        target.Sheet.GetOrCreateCell(row, col).SetCellFormula(shifted);
                    }
                    else
                        target.SetCellValue(row, col, item.Item3);
                }
                // This stub carries cell styles over only within one workbook, so a paste into
                // another workbook gets values and formulas but no formats. The library copies
                // formats between workbooks too.
                if (formats && item.Item5 != null && target.Sheet.Book == Book)
                    target.Sheet.GetOrCreateCell(row, col).CellStyle = item.Item5;
            }
            target.Book.Changed();
        }

        // ---- find ----

        public IRange Find(string what, IRange after, FindLookIn lookIn, LookAt lookAt, SearchOrder searchOrder, SearchDirection searchDirection, bool matchCase)
        {
            var cells = ExistingCells().ToList();
            cells.Sort((x, y) => searchOrder == SearchOrder.ByColumns
                ? (x.ColumnIndex != y.ColumnIndex ? x.ColumnIndex.CompareTo(y.ColumnIndex) : x.RowIndex.CompareTo(y.RowIndex))
                : (x.RowIndex != y.RowIndex ? x.RowIndex.CompareTo(y.RowIndex) : x.ColumnIndex.CompareTo(y.ColumnIndex)));
            if (searchDirection == SearchDirection.Previous)
                cells.Reverse();
            int start = 0;
            if (after != null)
            {
                int index = cells.FindIndex(c => c.RowIndex == after.Row && c.ColumnIndex == after.Column);
                start = index + 1;
            }
            StringComparison comparison = matchCase ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase;
            for (int i = 0; i < cells.Count; i++)
            {
                ICell cell = cells[(start + i) % cells.Count];
                var single = new Range(Sheet, new Area(cell.RowIndex, cell.ColumnIndex, cell.RowIndex, cell.ColumnIndex));
                string text = lookIn == FindLookIn.Formulas ? single.Formula : single.Text;
                if (lookAt == LookAt.Whole ? string.Equals(text, what, comparison) : text.IndexOf(what, comparison) >= 0)
                    return single;
            }
            return null;
        }

        // ---- layout ----

        public bool Hidden
        {
            get
            {
                if (IsEntireColumns)
                    return Sheet.Sheet.IsColumnHidden(Area.Col1);
                IRow row = Sheet.Sheet.GetRow(Area.Row1);
                return row != null && row.ZeroHeight;
            }
            set
            {
                if (IsEntireColumns)
                    for (int c = Area.Col1; c <= Area.Col2; c++)
                        Sheet.Sheet.SetColumnHidden(c, value);
                else
                    for (int r = Area.Row1; r <= Area.Row2; r++)
                        (Sheet.Sheet.GetRow(r) ?? Sheet.Sheet.CreateRow(r)).ZeroHeight = value;
                Book.Changed();
            }
        }

        public double ColumnWidth
        {
            get { return Sheet.Sheet.GetColumnWidth(Area.Col1) / 256.0; }
            set
            {
                for (int c = Area.Col1; c <= Area.Col2; c++)
                    Sheet.Sheet.SetColumnWidth(c, (int)Math.Round(value * 256));
                Book.Changed();
            }
        }

        public double RowHeight
        {
            get
            {
                IRow row = Sheet.Sheet.GetRow(Area.Row1);
                return row == null ? Sheet.Sheet.DefaultRowHeightInPoints : row.HeightInPoints;
            }
            set
            {
                for (int r = Area.Row1; r <= Area.Row2; r++)
                    (Sheet.Sheet.GetRow(r) ?? Sheet.Sheet.CreateRow(r)).HeightInPoints = (float)value;
                Book.Changed();
            }
        }

        public bool MergeCells
        {
            get { return MergedRegion(Area.Row1, Area.Col1) != null; }
            set
            {
                if (value)
                    Merge();
                else
                    UnMerge();
            }
        }

        private CellRangeAddress MergedRegion(int row, int col)
        {
            for (int i = 0; i < Sheet.Sheet.NumMergedRegions; i++)
            {
                CellRangeAddress region = Sheet.Sheet.GetMergedRegion(i);
                if (region.IsInRange(row, col))
                    return region;
            }
            return null;
        }

        public IRange MergeArea
        {
            get
            {
                CellRangeAddress region = MergedRegion(Area.Row1, Area.Col1);
                if (region == null)
                    return new Range(Sheet, new Area(Area.Row1, Area.Col1, Area.Row1, Area.Col1));
                return new Range(Sheet, new Area(region.FirstRow, region.FirstColumn, region.LastRow, region.LastColumn));
            }
        }

        public void Merge()
        {
            foreach (Area a in AreaList)
                if (a.RowCount > 1 || a.ColCount > 1)
                    Sheet.Sheet.AddMergedRegion(new CellRangeAddress(a.Row1, a.Row2, a.Col1, a.Col2));
            Book.Changed();
        }

        public void UnMerge()
        {
            for (int i = Sheet.Sheet.NumMergedRegions - 1; i >= 0; i--)
            {
                CellRangeAddress region = Sheet.Sheet.GetMergedRegion(i);
                if (AreaList.Any(a => a.Contains(region.FirstRow, region.FirstColumn)))
                    Sheet.Sheet.RemoveMergedRegion(i);
            }
            Book.Changed();
        }

        // ---- cell formats ----

        private ICellStyle TopLeftStyle
        {
            get
            {
                ICell cell = TopLeftCell;
                if (cell != null)
                    return cell.CellStyle;
                IRow row = Sheet.Sheet.GetRow(Area.Row1);
                return (row != null ? row.RowStyle : null) ?? Sheet.Sheet.GetColumnStyle(Area.Col1) ?? Book.Book.GetCellStyleAt(0);
            }
        }

        /// <summary>Gives every cell of the range a style like its own with one change, sharing styles between equal results.</summary>
        internal void ChangeStyle(string change, Action<ICellStyle> apply)
        {
            foreach (var rc in FormatCoordinates())
            {
                ICell cell = Sheet.GetOrCreateCell(rc.Key, rc.Value);
                cell.CellStyle = Book.DerivedStyle(cell.CellStyle, change, apply);
            }
            Book.Changed();
        }

        public string NumberFormat
        {
            get { return TopLeftStyle.GetDataFormatString() ?? "General"; }
            set
            {
                short format = Book.Book.CreateDataFormat().GetFormat(value);
                ChangeStyle("format=" + value, s => s.DataFormat = format);
            }
        }

        public bool Locked
        {
            get { return TopLeftStyle.IsLocked; }
            set { ChangeStyle("locked=" + value, s => s.IsLocked = value); }
        }

        public bool WrapText
        {
            get { return TopLeftStyle.WrapText; }
            set { ChangeStyle("wrap=" + value, s => s.WrapText = value); }
        }

        public HAlign HorizontalAlignment
        {
            get
            {
                switch (TopLeftStyle.Alignment)
                {
                    case NPOI.SS.UserModel.HorizontalAlignment.Left: return HAlign.Left;
                    case NPOI.SS.UserModel.HorizontalAlignment.Center: return HAlign.Center;
                    case NPOI.SS.UserModel.HorizontalAlignment.Right: return HAlign.Right;
                    case NPOI.SS.UserModel.HorizontalAlignment.Fill: return HAlign.Fill;
                    case NPOI.SS.UserModel.HorizontalAlignment.Justify: return HAlign.Justify;
                    case NPOI.SS.UserModel.HorizontalAlignment.CenterSelection: return HAlign.CenterAcrossSelection;
                    case NPOI.SS.UserModel.HorizontalAlignment.Distributed: return HAlign.Distributed;
                    default: return HAlign.General;
                }
            }
            set
            {
                NPOI.SS.UserModel.HorizontalAlignment alignment;
                switch (value)
                {
                    case HAlign.Left: alignment = NPOI.SS.UserModel.HorizontalAlignment.Left; break;
                    case HAlign.Center: alignment = NPOI.SS.UserModel.HorizontalAlignment.Center; break;
                    case HAlign.Right: alignment = NPOI.SS.UserModel.HorizontalAlignment.Right; break;
                    case HAlign.Fill: alignment = NPOI.SS.UserModel.HorizontalAlignment.Fill; break;
                    case HAlign.Justify: alignment = NPOI.SS.UserModel.HorizontalAlignment.Justify; break;
                    case HAlign.CenterAcrossSelection: alignment = NPOI.SS.UserModel.HorizontalAlignment.CenterSelection; break;
                    case HAlign.Distributed: alignment = NPOI.SS.UserModel.HorizontalAlignment.Distributed; break;
                    default: alignment = NPOI.SS.UserModel.HorizontalAlignment.General; break;
                }
                ChangeStyle("halign=" + value, s => s.Alignment = alignment);
            }
        }

        public VAlign VerticalAlignment
        {
            get
            {
                switch (TopLeftStyle.VerticalAlignment)
                {
                    case NPOI.SS.UserModel.VerticalAlignment.Top: return VAlign.Top;
                    case NPOI.SS.UserModel.VerticalAlignment.Center: return VAlign.Center;
                    case NPOI.SS.UserModel.VerticalAlignment.Justify: return VAlign.Justify;
                    case NPOI.SS.UserModel.VerticalAlignment.Distributed: return VAlign.Distributed;
                    default: return VAlign.Bottom;
                }
            }
            set
            {
                NPOI.SS.UserModel.VerticalAlignment alignment;
                switch (value)
                {
                    case VAlign.Top: alignment = NPOI.SS.UserModel.VerticalAlignment.Top; break;
                    case VAlign.Center: alignment = NPOI.SS.UserModel.VerticalAlignment.Center; break;
                    case VAlign.Justify: alignment = NPOI.SS.UserModel.VerticalAlignment.Justify; break;
                    case VAlign.Distributed: alignment = NPOI.SS.UserModel.VerticalAlignment.Distributed; break;
                    default: alignment = NPOI.SS.UserModel.VerticalAlignment.Bottom; break;
                }
                ChangeStyle("valign=" + value, s => s.VerticalAlignment = alignment);
            }
        }

        public IFont Font { get { return new RangeFont(this, TopLeftStyle); } }

        public IInterior Interior { get { return new Interior(this, TopLeftStyle); } }

        // ---- names, comments, selection ----

        public IName Name
        {
            get
            {
                foreach (NPOI.SS.UserModel.IName n in Book.Book.GetAllNames())
                {
                    if (n.IsFunctionName)
                        continue;
                    Range target = Book.Resolve(n.RefersToFormula, Sheet, 0, 0);
                    if (target != null && target.Sheet == Sheet && target.Address == Address)
                        return new Name(Book, n);
                }
                return null;
            }
        }

        public IComment Comment
        {
            get
            {
                ICell cell = TopLeftCell;
                return cell == null || cell.CellComment == null ? null : new CellComment(this, cell.CellComment);
            }
        }

        public IComment AddComment(string text)
        {
            ICell cell = Sheet.GetOrCreateCell(Area.Row1, Area.Col1);
            IDrawing drawing = Sheet.Sheet.DrawingPatriarch ?? Sheet.Sheet.CreateDrawingPatriarch();
            ICreationHelper helper = Book.Book.GetCreationHelper();
            IClientAnchor anchor = helper.CreateClientAnchor();
            anchor.Col1 = Area.Col1 + 1;
            anchor.Col2 = Area.Col1 + 3;
            anchor.Row1 = Area.Row1;
            anchor.Row2 = Area.Row1 + 4;
            NPOI.SS.UserModel.IComment comment = drawing.CreateCellComment(anchor);
            comment.String = helper.CreateRichTextString(text);
            cell.CellComment = comment;
            Book.Changed();
            return new CellComment(this, comment);
        }

        public void ClearComments()
        {
            foreach (ICell cell in ExistingCells())
                if (cell.CellComment != null)
                    cell.RemoveCellComment();
            Book.Changed();
        }

        public void Select()
        {
            Sheet.WindowInfo.SetSelection(this, null, 0);
        }

        public void Activate()
        {
            Sheet.WindowInfo.SetSelection(Sheet.WindowInfo.RangeSelection, this, 0);
        }

        public IEnumerator GetEnumerator()
        {
            if (_walk == Walk.Rows)
                return AreaList.SelectMany(a => Enumerable.Range(a.Row1, a.RowCount).Select(r => (IRange)new Range(Sheet, new Area(r, a.Col1, r, a.Col2)))).GetEnumerator();
            if (_walk == Walk.Columns)
                return AreaList.SelectMany(a => Enumerable.Range(a.Col1, a.ColCount).Select(c => (IRange)new Range(Sheet, new Area(a.Row1, c, a.Row2, c)))).GetEnumerator();
            return Coordinates().Select(rc => (IRange)new Range(Sheet, new Area(rc.Key, rc.Value, rc.Key, rc.Value))).GetEnumerator();
        }

        public override bool Equals(object obj)
        {
            var other = obj as Range;
            return other != null && other.Sheet == Sheet && other.Address == Address;
        }

        public override int GetHashCode()
        {
            return Area.Row1 * 31 + Area.Col1;
        }
    }

    internal sealed class Areas : IAreas
    {
        private readonly Range _range;

        internal Areas(Range range)
        {
            _range = range;
        }

        public IRange this[int index] { get { return new Range(_range.Sheet, _range.AreaList[index]); } }

        public int Count { get { return _range.AreaList.Count; } }

        public IWorkbookSet WorkbookSet { get { return _range.WorkbookSet; } }

        public IEnumerator GetEnumerator()
        {
            return _range.AreaList.Select(a => (IRange)new Range(_range.Sheet, a)).GetEnumerator();
        }
    }
}
