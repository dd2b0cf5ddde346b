using System;
using System.Drawing;
using System.Drawing.Printing;
using System.Globalization;
using System.IO;
using SpreadsheetGear;
using SpreadsheetGear.Windows.Forms;

namespace Ixdezo.Common;

/// <summary>
/// The program's model workbook. LoadSS opens it afresh from its file and has the program write the
/// case (and a run) into its sheets; cells are then read and written as text by sheet and address.
/// </summary>
public class Spreadsheet
{
    internal static Action<IniTree, string, bool> LoadSSHandler;
    internal static Func<IniTree, string, string> GetFooterHandler;

    readonly string _fileName;
    IniTree _case;
    string _run;

    internal Spreadsheet(string fileName)
    {
        _fileName = fileName;
        Workbook = Factory.GetWorkbook(fileName);
    }

    public static Spreadsheet Instance { get; internal set; }

    internal IWorkbook Workbook { get; private set; }

    /// <summary>Reopens the model and writes the case into it, with the run's inputs (and its options) when a run is named.</summary>
    public static void LoadSS(IniTree colMain, string run = null, bool options = true)
    {
        Instance.Workbook = Factory.GetWorkbook(Instance._fileName);
        Instance._case = colMain;
        Instance._run = run;
        LoadSSHandler(colMain, run, options);
    }

    /// <summary>A cell's value as text (numbers unformatted); a number or date given as text is stored as a number, as if typed.</summary>
    public string this[string sheet, string address]
    {
        get => ToText(Workbook.Worksheets[sheet].Cells[address].Value);
        set => Workbook.Worksheets[sheet].Cells[address].Value = FromText(value);
    }

    /// <summary>A cell by zero-based row and column.</summary>
    public string this[string sheet, int row, int column]
    {
        get => ToText(Workbook.Worksheets[sheet].Cells[row, column].Value);
        set => Workbook.Worksheets[sheet].Cells[row, column].Value = FromText(value);
    }

    static string ToText(object value) => Convert.ToString(value, CultureInfo.CurrentCulture) ?? "";

    static object FromText(string text)
    {
        if (string.IsNullOrEmpty(text))
            return null;
        if (double.TryParse(text, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.CurrentCulture, out double number))
            return number;
        if (DateTime.TryParse(text, CultureInfo.CurrentCulture, DateTimeStyles.None, out DateTime date))
            return date.ToOADate();
        return text;
    }

    public void Calculate()
    {
        Workbook.WorkbookSet.Calculate();
    }

    /// <summary>
    /// Prints printArea of sheet (its used range when empty) with the program's footer for the
    /// loaded case. With no printer installed (as under Mono here) the pages go to PNG files named
    /// after the sheet in the current folder.
    /// </summary>
    public void PrintOneSheet(string sheet, string printArea, PageOrientation orientation)
    {
        IWorksheet worksheet = Workbook.Worksheets[sheet];
        IRange range = string.IsNullOrEmpty(printArea) ? worksheet.UsedRange : worksheet.Cells[printArea];
        string footer = _case != null && GetFooterHandler != null ? GetFooterHandler(_case, _run) : "";
        var pages = new PagePrinter(range, footer, orientation == PageOrientation.Landscape);
        if (PrinterSettings.InstalledPrinters.Count > 0)
            pages.Print();
        else
            pages.SaveImages(Path.Combine(Environment.CurrentDirectory, sheet));
    }

    /// <summary>Cells of the view's input grid that hold TRUE or FALSE act as check boxes: selecting one ticks or clears it.</summary>
    public static void PlaceCheckBoxesInInputSs(WorkbookView view)
    {
        view.RangeSelectionChanged += (sender, e) =>
        {
            IRange cell = e.RangeSelection;
            if (cell.CellCount == 1 && !cell.Locked && cell.Value is bool ticked)
                cell.Value = !ticked;
        };
    }

    /// <summary>Lays out a range's cell texts as a table on letter-size pages, with the footer and page number.</summary>
    sealed class PagePrinter
    {
        const int Margin = 50, Dpi = 100;
        readonly string[,] _texts;
        readonly float[] _widths;
        readonly string _footer;
        readonly bool _landscape;
        readonly Font _font = new Font(FontFamily.GenericSansSerif, 9F);
        int _page;

        public PagePrinter(IRange range, string footer, bool landscape)
        {
            _footer = footer.Replace("&D", DateTime.Today.ToShortDateString());
            _landscape = landscape;
            _texts = new string[range.RowCount, range.ColumnCount];
            _widths = new float[range.ColumnCount];
            using (var bitmap = new Bitmap(1, 1))
            using (Graphics graphics = Graphics.FromImage(bitmap))
            {
                for (int row = 0; row < range.RowCount; row++)
                {
                    for (int column = 0; column < range.ColumnCount; column++)
                    {
                        _texts[row, column] = range[row, column].Text;
                        _widths[column] = Math.Max(_widths[column], graphics.MeasureString(_texts[row, column], _font).Width + 8);
                    }
                }
            }
        }

        Size PageSize => _landscape ? new Size(1100, 850) : new Size(850, 1100);

        int RowHeight => _font.Height + 4;

        int RowsPerPage => (PageSize.Height - 2 * Margin - 2 * RowHeight) / RowHeight;

        int PageCount => Math.Max(1, (_texts.GetLength(0) + RowsPerPage - 1) / RowsPerPage);

        /// <summary>Draws one page; the table shrinks to the page width when it is wider.</summary>
        void DrawPage(Graphics graphics, int page)
        {
            float tableWidth = 0;
            foreach (float width in _widths)
                tableWidth += width;
            float scale = Math.Min(1F, (PageSize.Width - 2 * Margin) / Math.Max(1F, tableWidth));
            var state = graphics.Save();
            graphics.TranslateTransform(Margin, Margin);
            graphics.ScaleTransform(scale, scale);
            int first = page * RowsPerPage;
            for (int row = first; row < Math.Min(first + RowsPerPage, _texts.GetLength(0)); row++)
            {
                float x = 0;
                for (int column = 0; column < _widths.Length; column++)
                {
                    graphics.DrawString(_texts[row, column], _font, Brushes.Black, x, (row - first) * RowHeight);
                    x += _widths[column];
                }
            }
            graphics.Restore(state);
            float bottom = PageSize.Height - Margin - RowHeight;
            graphics.DrawString(_footer, _font, Brushes.Black, Margin, bottom);
            string number = "Page " + (page + 1);
            graphics.DrawString(number, _font, Brushes.Black, PageSize.Width - Margin - graphics.MeasureString(number, _font).Width, bottom);
        }

        public void Print()
        {
            using (var document = new PrintDocument())
            {
                document.DefaultPageSettings.Landscape = _landscape;
                document.PrintPage += (sender, e) =>
                {
                    e.Graphics.PageUnit = GraphicsUnit.Display;
                    DrawPage(e.Graphics, _page++);
                    e.HasMorePages = _page < PageCount;
                };
                _page = 0;
                document.Print();
            }
        }

        /// <summary>Saves page 1 as baseName.png, page 2 as baseName-2.png, and so on.</summary>
        public void SaveImages(string baseName)
        {
            for (int page = 0; page < PageCount; page++)
            {
                using (var bitmap = new Bitmap(PageSize.Width, PageSize.Height))
                {
                    bitmap.SetResolution(Dpi, Dpi);
                    using (Graphics graphics = Graphics.FromImage(bitmap))
                    {
                        graphics.Clear(System.Drawing.Color.White);
                        DrawPage(graphics, page);
                    }
                    bitmap.Save(baseName + (page == 0 ? "" : "-" + (page + 1)) + ".png", System.Drawing.Imaging.ImageFormat.Png);
                }
            }
        }
    }
}
