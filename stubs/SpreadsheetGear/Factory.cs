// Stand-in for the spreadsheet library's engine (absent from the commit): the factory, the workbook
// set and its workbook collection. Files are read, written and calculated by NPOI.
namespace SpreadsheetGear
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Globalization;
    using System.IO;
    using System.Threading;

    /// <summary>Creates workbook sets and opens workbooks.</summary>
    public static class Factory
    {
        public static IWorkbookSet GetWorkbookSet()
        {
            return new WorkbookSet(CultureInfo.CurrentCulture);
        }

        public static IWorkbookSet GetWorkbookSet(CultureInfo culture)
        {
            return new WorkbookSet(culture);
        }

        /// <summary>A new workbook with one worksheet, in a new workbook set.</summary>
        public static IWorkbook GetWorkbook()
        {
            return GetWorkbookSet().Workbooks.Add();
        }

        public static IWorkbook GetWorkbook(string filename)
        {
            return GetWorkbookSet().Workbooks.Open(filename);
        }

        public static IWorkbook GetWorkbook(string filename, CultureInfo culture)
        {
            return GetWorkbookSet(culture).Workbooks.Open(filename);
        }
    }

    internal sealed partial class WorkbookSet : IWorkbookSet
    {
        private readonly CultureInfo _culture;
        private readonly Workbooks _workbooks;
        private readonly object _lock = new object();
        private int _updateCount;

        internal WorkbookSet(CultureInfo culture)
        {
            _culture = culture ?? CultureInfo.CurrentCulture;
            _workbooks = new Workbooks(this);
            Calculation = Calculation.Automatic;
            ReferenceStyle = ReferenceStyle.A1;
            SheetsInNewWorkbook = 1;
        }

        public CultureInfo Culture { get { return _culture; } }

        public IWorkbooks Workbooks { get { return _workbooks; } }

        internal List<Workbook> WorkbookList { get { return _workbooks.List; } }

        public bool BackgroundCalculation { get; set; }

        public Calculation Calculation { get; set; }

        public ReferenceStyle ReferenceStyle { get; set; }

        public int SheetsInNewWorkbook { get; set; }

        /// <summary>The command manager of the set's views: the last one created for the set.</summary>
        internal Commands.CommandManager CommandManager { get; set; }

        /// <summary>The workbook that views show: the last one opened or added that is still open.</summary>
        internal Workbook ActiveBook
        {
            get { return _activeBook != null && !_activeBook.IsDisposed ? _activeBook : WorkbookList.Count > 0 ? WorkbookList[WorkbookList.Count - 1] : null; }
            set { _activeBook = value; OnChanged(); }
        }

        private Workbook _activeBook;

        /// <summary>Raised after a change of cells, sheets or workbooks, so that views redraw; held back during an update.</summary>
        internal event EventHandler Changed;

        internal void OnChanged()
        {
            if (_updateCount == 0)
                Changed?.Invoke(this, EventArgs.Empty);
        }

        public bool IsDisposed { get; private set; }

        public bool HasLock { get { return Monitor.IsEntered(_lock); } }

        public void GetLock()
        {
            Monitor.Enter(_lock);
        }

        public void ReleaseLock()
        {
            Monitor.Exit(_lock);
        }

        public void BeginUpdate()
        {
            _updateCount++;
        }

        public void EndUpdate()
        {
            if (_updateCount > 0)
                _updateCount--;
            OnChanged();
        }

        public void Calculate()
        {
            foreach (Workbook workbook in WorkbookList)
                workbook.Calculate();
        }

        /// <summary>
        /// Only repeats Calculate in this stub, whereas SpreadsheetGear's CalculateFull
        /// recalculates every formula in every workbook, whether or not it is marked as needing
        /// calculation.
        /// </summary>
        public void CalculateFull()
        {
            Calculate();
        }

        public string GetAddress(int row, int col)
        {
            return Reference.CellName(row, col, false, false, ReferenceStyle, 0, 0);
        }

        public void Dispose()
        {
            if (IsDisposed)
                return;
            _workbooks.Close();
            IsDisposed = true;
        }
    }

    internal sealed partial class Workbooks : IWorkbooks
    {
        private readonly WorkbookSet _workbookSet;
        internal readonly List<Workbook> List = new List<Workbook>();
        private int _bookCount;

        internal Workbooks(WorkbookSet workbookSet)
        {
            _workbookSet = workbookSet;
        }

        public IWorkbook this[int index] { get { return List[index]; } }

        public IWorkbook this[string name]
        {
            get { return List.Find(w => string.Equals(w.Name, name, StringComparison.OrdinalIgnoreCase)); }
        }

        public int Count { get { return List.Count; } }

        public IWorkbookSet WorkbookSet { get { return _workbookSet; } }

        public IWorkbook Add()
        {
            _bookCount++;
            var book = new NPOI.XSSF.UserModel.XSSFWorkbook();
            for (int i = 1; i <= Math.Max(1, _workbookSet.SheetsInNewWorkbook); i++)
                book.CreateSheet("Sheet" + i);
            return Adopt(new Workbook(_workbookSet, book, "Book" + _bookCount, FileFormat.OpenXMLWorkbook));
        }

        public IWorkbook Open(string filename)
        {
            string fullName = Path.GetFullPath(filename);
            if (!File.Exists(fullName))
                throw new FileNotFoundException("Could not find file '" + fullName + "'.", fullName);
            byte[] data = File.ReadAllBytes(fullName);
            return Adopt(Workbook.Read(_workbookSet, data, fullName));
        }

        public IWorkbook OpenFromMemory(byte[] buffer)
        {
            _bookCount++;
            return Adopt(Workbook.Read(_workbookSet, buffer, "Book" + _bookCount));
        }

        public IWorkbook OpenFromStream(Stream stream)
        {
            var memory = new MemoryStream();
            stream.CopyTo(memory);
            return OpenFromMemory(memory.ToArray());
        }

        public void Close()
        {
            foreach (Workbook workbook in List.ToArray())
                workbook.Close();
        }

        public bool Contains(IWorkbook workbook)
        {
            return List.Contains(workbook as Workbook);
        }

        public IEnumerator GetEnumerator()
        {
            return List.ToArray().GetEnumerator();
        }

        /// <summary>Adds a workbook that was made for another set, as WorkbookView.ActiveWorkbook does.</summary>
        internal Workbook Adopt(Workbook workbook)
        {
            List.Add(workbook);
            _workbookSet.ActiveBook = workbook;
            return workbook;
        }
    }
}
