// Stand-in for the spreadsheet library's engine (absent from the commit): the workbook, its sheet
// collections, defined names and window settings, over an NPOI workbook.
namespace SpreadsheetGear
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.IO;
    using NPOI.SS.Formula;
    using NPOI.SS.Formula.PTG;
    using NPOI.SS.UserModel;
    using NPOI.HSSF.UserModel;
    using NPOI.XSSF.UserModel;

    internal sealed partial class Workbook : IWorkbook
    {
        internal readonly WorkbookSet Set;
        internal NPOI.SS.UserModel.IWorkbook Book;
        internal IFormulaEvaluator Evaluator;
        internal readonly List<Worksheet> SheetList = new List<Worksheet>();
        private readonly SheetCollection _sheets;
        private readonly WorkbookWindowInfo _windowInfo;
        private string _fullName;
        private FileFormat _fileFormat;

        internal Workbook(WorkbookSet set, NPOI.SS.UserModel.IWorkbook book, string fullName, FileFormat fileFormat)
        {
            Set = set;
            _fullName = fullName;
            _fileFormat = fileFormat;
            _sheets = new SheetCollection(this);
            _windowInfo = new WorkbookWindowInfo(set);
            Attach(book);
        }

        private void Attach(NPOI.SS.UserModel.IWorkbook book)
        {
            Book = book;
            Evaluator = book.GetCreationHelper().CreateFormulaEvaluator();
            _derivedStyles.Clear();
            _derivedFonts.Clear();
            if (SheetList.Count == book.NumberOfSheets)
            {
                // The same workbook in another format: the sheet objects stay, over the new sheets.
                for (int i = 0; i < book.NumberOfSheets; i++)
                    SheetList[i].Sheet = book.GetSheetAt(i);
                return;
            }
            for (int i = 0; i < book.NumberOfSheets; i++)
                SheetList.Add(new Worksheet(this, book.GetSheetAt(i)));
        }

        internal static Workbook Read(WorkbookSet set, byte[] data, string fullName)
        {
            NPOI.SS.UserModel.IWorkbook book = WorkbookFactory.Create(new MemoryStream(data));
            // The set takes the reference style of a workbook saved in R1C1 mode.
            var xssf = book as XSSFWorkbook;
            if (xssf != null && xssf.GetCTWorkbook().calcPr != null && xssf.GetCTWorkbook().calcPr.refMode == NPOI.OpenXmlFormats.Spreadsheet.ST_RefMode.R1C1)
                set.ReferenceStyle = ReferenceStyle.R1C1;
            return new Workbook(set, book, fullName, book is HSSFWorkbook ? FileFormat.Excel8 : FileFormat.OpenXMLWorkbook);
        }

        internal int MaxRow { get { return Book.SpreadsheetVersion.LastRowIndex; } }

        internal int MaxColumn { get { return Book.SpreadsheetVersion.LastColumnIndex; } }

        public ISheet ActiveSheet { get { return SheetList.Count == 0 ? null : SheetList[Math.Min(Book.ActiveSheetIndex, SheetList.Count - 1)]; } }

        public IWorksheet ActiveWorksheet { get { return ActiveSheet as IWorksheet; } }

        internal void Activate(Worksheet sheet)
        {
            int index = SheetList.IndexOf(sheet);
            Book.SetActiveSheet(index);
            Book.SetSelectedTab(index);
            Set.OnChanged();
        }

        public FileFormat FileFormat { get { return _fileFormat; } }

        public string FullName
        {
            get { return _fullName; }
            set { _fullName = value; }
        }

        public string Name { get { return Path.GetFileName(_fullName); } }

        public bool IsDisposed { get; private set; }

        public bool IsModified { get; set; }

        public INames Names { get { return new Names(this, null); } }

        public ISheets Sheets { get { return _sheets; } }

        public IWorksheets Worksheets { get { return _sheets; } }

        public IWorkbookSet WorkbookSet { get { return Set; } }

        public IWorkbookWindowInfo WindowInfo { get { return _windowInfo; } }

        /// <summary>
        /// The library's Date1904 can also be set, but this stub has no setter; the flag here is
        /// only read from the loaded file.
        /// </summary>
        public bool Date1904 { get { return Book.IsDate1904(); } }

        /// <summary>Recalculates every formula and stores the results in the cells.</summary>
        internal void Calculate()
        {
            Evaluator.ClearAllCachedResultValues();
            foreach (Worksheet sheet in SheetList)
                foreach (IRow row in sheet.Sheet)
                    foreach (ICell cell in row)
                        if (cell.CellType == CellType.Formula)
                        {
                            try
                            {
                                Evaluator.EvaluateFormulaCell(cell);
                            }
                            catch (Exception)
                            {
                                cell.SetCellErrorValue(FormulaError.VALUE.Code);
                            }
                        }
        }

        /// <summary>Called after every change of a cell, so that automatic calculation sees it.</summary>
        internal void Changed()
        {
            IsModified = true;
            Evaluator.ClearAllCachedResultValues();
            Set.OnChanged();
        }

        public void Close()
        {
            if (IsDisposed)
                return;
            Set.WorkbookList.Remove(this);
            Book.Close();
            IsDisposed = true;
            Set.OnChanged();
        }

        public void Save()
        {
            SaveAs(_fullName, _fileFormat);
        }

        public void SaveAs(string filename, FileFormat fileFormat)
        {
            byte[] data = SaveToMemory(fileFormat);
            File.WriteAllBytes(filename, data);
            _fullName = Path.GetFullPath(filename);
            _fileFormat = fileFormat;
            IsModified = false;
        }

        public byte[] SaveToMemory(FileFormat fileFormat)
        {
            bool wantBinary = fileFormat == FileFormat.Excel8;
            // This stub throws for every format except the binary and Open XML workbook ones,
            // while the library can also save text formats such as CSV.
            if (fileFormat != FileFormat.Excel8 && fileFormat != FileFormat.OpenXMLWorkbook && fileFormat != FileFormat.OpenXMLWorkbookMacroEnabled)
                throw new NotSupportedException("Saving as " + fileFormat + " is not supported.");
            if (wantBinary != (Book is HSSFWorkbook))
                Attach(FormatConverter.Convert(Book, wantBinary));
            foreach (Worksheet sheet in SheetList)
                sheet.WriteRules();
            if (Set.Calculation != Calculation.Manual)
                Calculate();
            var memory = new MemoryStream();
            Book.Write(memory, true);
            return memory.ToArray();
        }

        public void SaveToStream(Stream stream, FileFormat fileFormat)
        {
            byte[] data = SaveToMemory(fileFormat);
            stream.Write(data, 0, data.Length);
        }

        /// <summary>A formula as it reads when copied by (rows, cols): relative references move, absolute ones stay.</summary>
        internal string ShiftFormula(string formula, int sheetIndex, int rows, int cols)
        {
            object parsing = Book is HSSFWorkbook ? (object)HSSFEvaluationWorkbook.Create(Book) : XSSFEvaluationWorkbook.Create(Book);
            Ptg[] ptgs = FormulaParser.Parse(formula, (IFormulaParsingWorkbook)parsing, FormulaType.Cell, sheetIndex);
            foreach (Ptg ptg in ptgs)
            {
                var cell = ptg as RefPtgBase;
                if (cell != null)
                {
                    if (cell.IsRowRelative) cell.Row += rows;
                    if (cell.IsColRelative) cell.Column += cols;
                }
                var area = ptg as AreaPtgBase;
                if (area != null)
                {
                    if (area.IsFirstRowRelative) area.FirstRow += rows;
                    if (area.IsLastRowRelative) area.LastRow += rows;
                    if (area.IsFirstColRelative) area.FirstColumn += cols;
                    if (area.IsLastColRelative) area.LastColumn += cols;
                }
            }
            return FormulaRenderer.ToFormulaString((IFormulaRenderingWorkbook)parsing, ptgs);
        }

        internal Worksheet FindSheet(string name)
        {
            return SheetList.Find(s => string.Equals(s.Name, name, StringComparison.OrdinalIgnoreCase));
        }

        internal Worksheet AddSheet(string name)
        {
            if (name == null)
                for (int i = SheetList.Count + 1; name == null; i++)
                    if (FindSheet("Sheet" + i) == null)
                        name = "Sheet" + i;
            var sheet = new Worksheet(this, Book.CreateSheet(name));
            SheetList.Add(sheet);
            Changed();
            return sheet;
        }

        internal void RemoveSheet(Worksheet sheet)
        {
            int index = SheetList.IndexOf(sheet);
            Book.RemoveSheetAt(index);
            SheetList.RemoveAt(index);
            Changed();
        }

        /// <summary>Resolves a defined name, scoped to a sheet first and then to the workbook.</summary>
        internal NPOI.SS.UserModel.IName FindName(string name, Worksheet scope)
        {
            NPOI.SS.UserModel.IName global = null;
            foreach (NPOI.SS.UserModel.IName n in Book.GetAllNames())
            {
                if (!string.Equals(n.NameName, name, StringComparison.OrdinalIgnoreCase))
                    continue;
                if (n.SheetIndex < 0)
                    global = n;
                else if (scope != null && n.SheetIndex == SheetList.IndexOf(scope))
                    return n;
            }
            return global;
        }

        /// <summary>
        /// Resolves a reference ("A1:B2", "Sheet2!A1", "'My sheet'!A:A", a defined name, or a list
        /// of these on one sheet) against a default sheet; null if it is no reference.
        /// </summary>
        internal Range Resolve(string text, Worksheet sheet, int baseRow, int baseCol)
        {
            if (text == null)
                return null;
            text = text.Trim();
            if (text.StartsWith("="))
                text = text.Substring(1).Trim();
            var areas = new List<Area>();
            Worksheet target = null;
            foreach (string item in Reference.SplitList(text))
            {
                string address;
                string sheetName = Reference.SplitSheet(item.Trim(), out address);
                Worksheet itemSheet = sheetName == null ? sheet : FindSheet(sheetName);
                if (itemSheet == null || (target != null && target != itemSheet))
                    return null;
                Area area;
                if (Reference.TryParseArea(address, MaxRow, MaxColumn, out area))
                {
                    if (sheetName == null)
                        area = new Area(area.Row1 + baseRow, area.Col1 + baseCol, area.Row2 + baseRow, area.Col2 + baseCol);
                    areas.Add(area);
                    target = itemSheet;
                    continue;
                }
                NPOI.SS.UserModel.IName name = FindName(address.Trim(), itemSheet);
                Range named = name == null || name.IsFunctionName ? null : Resolve(name.RefersToFormula, itemSheet, 0, 0);
                if (named == null || (target != null && target != named.Sheet))
                    return null;
                areas.AddRange(named.AreaList);
                target = named.Sheet;
            }
            return target == null ? null : new Range(target, areas);
        }
    }

    /// <summary>The sheets of a workbook, as ISheets and as IWorksheets (every sheet here is a worksheet).</summary>
    internal sealed partial class SheetCollection : ISheets, IWorksheets
    {
        private readonly Workbook _workbook;

        internal SheetCollection(Workbook workbook)
        {
            _workbook = workbook;
        }

        public int Count { get { return _workbook.SheetList.Count; } }

        public IWorkbookSet WorkbookSet { get { return _workbook.Set; } }

        IWorksheet IWorksheets.this[int index] { get { return _workbook.SheetList[index]; } }

        IWorksheet IWorksheets.this[string name] { get { return _workbook.FindSheet(name); } }

        ISheet ISheets.this[int index] { get { return _workbook.SheetList[index]; } }

        public IWorksheet Add()
        {
            return _workbook.AddSheet(null);
        }

        public bool Contains(IWorksheet worksheet)
        {
            return _workbook.SheetList.Contains(worksheet as Worksheet);
        }

        public bool Contains(ISheet sheet)
        {
            return _workbook.SheetList.Contains(sheet as Worksheet);
        }

        public IEnumerator GetEnumerator()
        {
            return _workbook.SheetList.ToArray().GetEnumerator();
        }
    }

    /// <summary>The defined names of a workbook (scope null) or of one worksheet.</summary>
    internal sealed partial class Names : INames
    {
        private readonly Workbook _workbook;
        private readonly Worksheet _scope;

        internal Names(Workbook workbook, Worksheet scope)
        {
            _workbook = workbook;
            _scope = scope;
        }

        private List<NPOI.SS.UserModel.IName> List
        {
            get
            {
                int index = _scope == null ? -1 : _workbook.SheetList.IndexOf(_scope);
                var list = new List<NPOI.SS.UserModel.IName>();
                foreach (NPOI.SS.UserModel.IName n in _workbook.Book.GetAllNames())
                    if (n.SheetIndex == index && !n.IsFunctionName)
                        list.Add(n);
                return list;
            }
        }

        public IName this[int index] { get { return new Name(_workbook, List[index]); } }

        public IName this[string name]
        {
            get
            {
                NPOI.SS.UserModel.IName n = List.Find(x => string.Equals(x.NameName, name, StringComparison.OrdinalIgnoreCase));
                return n == null ? null : new Name(_workbook, n);
            }
        }

        public int Count { get { return List.Count; } }

        public IName Add(string name, string formula)
        {
            return Add(name, formula, _workbook.Set.ReferenceStyle);
        }

        public IName Add(string name, string formula, ReferenceStyle referenceStyle)
        {
            NPOI.SS.UserModel.IName n = List.Find(x => string.Equals(x.NameName, name, StringComparison.OrdinalIgnoreCase));
            if (n == null)
            {
                n = _workbook.Book.CreateName();
                if (_scope != null)
                    n.SheetIndex = _workbook.SheetList.IndexOf(_scope);
                n.NameName = name;
            }
            var result = new Name(_workbook, n);
            result.SetRefersTo(formula, referenceStyle);
            return result;
        }

        public bool Contains(IName name)
        {
            var other = name as Name;
            return other != null && List.Contains(other.Inner);
        }

        public IEnumerator GetEnumerator()
        {
            var result = new List<IName>();
            foreach (NPOI.SS.UserModel.IName n in List)
                result.Add(new Name(_workbook, n));
            return result.GetEnumerator();
        }
    }

    internal sealed partial class Name : IName
    {
        private readonly Workbook _workbook;
        internal readonly NPOI.SS.UserModel.IName Inner;

        internal Name(Workbook workbook, NPOI.SS.UserModel.IName inner)
        {
            _workbook = workbook;
            Inner = inner;
        }

        string IName.Name
        {
            get { return Inner.NameName; }
            set { Inner.NameName = value; _workbook.Changed(); }
        }

        public string Comment
        {
            get { return Inner.Comment; }
            set { Inner.Comment = value; }
        }

        public string RefersTo
        {
            get { return "=" + Inner.RefersToFormula; }
            set { SetRefersTo(value, _workbook.Set.ReferenceStyle); }
        }

        internal void SetRefersTo(string formula, ReferenceStyle style)
        {
            string text = formula.StartsWith("=") ? formula.Substring(1) : formula;
            Inner.RefersToFormula = style == ReferenceStyle.R1C1 ? Reference.R1C1ToA1(text, 0, 0) : text;
            _workbook.Changed();
        }

        public IRange RefersToRange
        {
            get
            {
                Worksheet scope = Inner.SheetIndex >= 0 ? _workbook.SheetList[Inner.SheetIndex] : _workbook.ActiveSheet as Worksheet;
                return _workbook.Resolve(Inner.RefersToFormula, scope, 0, 0);
            }
        }

        public void Delete()
        {
            _workbook.Book.RemoveName(Inner);
            _workbook.Changed();
        }

        public override bool Equals(object obj)
        {
            var other = obj as Name;
            return other != null && other.Inner == Inner;
        }

        public override int GetHashCode()
        {
            return Inner.GetHashCode();
        }
    }

    /// <summary>Workbook window settings, kept with the workbook while it is open.</summary>
    internal sealed class WorkbookWindowInfo : IWorkbookWindowInfo
    {
        private readonly WorkbookSet _set;
        /// <summary>
        /// In this stub these flags start true on every workbook and are never read from or written
        /// to the file, whereas the library keeps them with the saved workbook.
        /// </summary>
        private bool _horizontal = true, _vertical = true, _tabs = true;

        internal WorkbookWindowInfo(WorkbookSet set)
        {
            _set = set;
        }

        public bool DisplayHorizontalScrollBar
        {
            get { return _horizontal; }
            set { _horizontal = value; _set.OnChanged(); }
        }

        public bool DisplayVerticalScrollBar
        {
            get { return _vertical; }
            set { _vertical = value; _set.OnChanged(); }
        }

        public bool DisplayWorkbookTabs
        {
            get { return _tabs; }
            set { _tabs = value; _set.OnChanged(); }
        }
    }
}
