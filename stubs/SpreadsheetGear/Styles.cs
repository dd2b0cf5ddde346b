// Stand-in for the spreadsheet library's engine (absent from the commit): the named cell styles of
// a workbook (user-defined style records of .xls, cellStyles of .xlsx) with their font and fill.
namespace SpreadsheetGear
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;
    using NPOI.HSSF.UserModel;
    using NPOI.OpenXmlFormats.Spreadsheet;
    using NPOI.SS.UserModel;
    using NPOI.XSSF.Model;
    using NPOI.XSSF.UserModel;
    using NPOI.XSSF.UserModel.Extensions;
    using System.IO;
    using System.Text;
    using System.Xml.Linq;

    internal sealed partial class Workbook
    {
        public IStyles Styles { get { return new Styles(this); } }
    }

    internal sealed partial class Range
    {
        public IStyle Style
        {
            get
            {
                ICell cell = Sheet.GetCell(Area.Row1, Area.Col1);
                ICellStyle style = cell == null ? Sheet.Book.Book.GetCellStyleAt(0) : cell.CellStyle;
                var xssf = style as XSSFCellStyle;
                if (xssf != null)
                    return ((Styles)Sheet.Book.Styles).List.FirstOrDefault(s => s.XfId == (int)xssf.GetCoreXf().xfId);
                var parent = ((HSSFCellStyle)style).ParentStyle as HSSFCellStyle ?? (HSSFCellStyle)style;
                return ((Styles)Sheet.Book.Styles).List.FirstOrDefault(s => s.Hssf != null && s.Hssf.Index == parent.Index);
            }
            // Assigning a style always throws NotSupportedException in this stub, while
            // SpreadsheetGear's IRange.Style setter applies the named style to the range.
            set { throw new NotSupportedException(); }
        }
    }

    internal sealed partial class Styles : IStyles
    {
        private readonly Workbook _book;

        internal Styles(Workbook book)
        {
            _book = book;
        }

        internal List<NamedStyle> List
        {
            get
            {
                var list = new List<NamedStyle>();
                var xssf = _book.Book as XSSFWorkbook;
                if (xssf != null)
                {
                    // The style sheet is read back from its XML, where cellStyles name the style records (cellStyleXfs).
                    var xml = new MemoryStream();
                    xssf.GetStylesSource().WriteTo(xml);
                    XDocument doc = XDocument.Parse(Encoding.UTF8.GetString(xml.ToArray()));
                    XNamespace ns = doc.Root.Name.Namespace;
                    List<XElement> records = doc.Root.Elements(ns + "cellStyleXfs").Elements(ns + "xf").ToList();
                    foreach (XElement style in doc.Root.Elements(ns + "cellStyles").Elements(ns + "cellStyle"))
                    {
                        int xfId = (int)style.Attribute("xfId");
                        XElement record = records[xfId];
                        list.Add(new NamedStyle(_book, (string)style.Attribute("name"), xfId, null)
                        {
                            FontId = (int?)record.Attribute("fontId") ?? 0,
                            FillId = (int?)record.Attribute("fillId") ?? 0
                        });
                    }
                    return list;
                }
                for (int i = 0; i < _book.Book.NumCellStyles; i++)
                {
                    var style = (HSSFCellStyle)_book.Book.GetCellStyleAt(i);
                    if (style.UserStyleName != null)
                        list.Add(new NamedStyle(_book, style.UserStyleName, -1, style));
                }
                return list;
            }
        }

        public IStyle this[int index] { get { return List[index]; } }

        public IStyle this[string name] { get { return List.FirstOrDefault(s => string.Equals(s.Name, name, StringComparison.OrdinalIgnoreCase)); } }

        public int Count { get { return List.Count; } }

        public IEnumerator GetEnumerator()
        {
            return List.GetEnumerator();
        }
    }

    internal sealed partial class NamedStyle : IStyle, IInterior
    {
        private readonly Workbook _book;
        internal readonly int XfId;
        internal readonly HSSFCellStyle Hssf;

        internal NamedStyle(Workbook book, string name, int xfId, HSSFCellStyle hssf)
        {
            _book = book;
            Name = name;
            XfId = xfId;
            Hssf = hssf;
        }

        public string Name { get; private set; }

        internal int FontId, FillId;

        public IFont Font
        {
            get
            {
                NPOI.SS.UserModel.IFont font = Hssf != null ? _book.Book.GetFontAt(Hssf.FontIndex) : ((XSSFWorkbook)_book.Book).GetStylesSource().GetFontAt(FontId);
                return new RangeFont(_book, font);
            }
        }

        public IInterior Interior { get { return this; } }

        Color IInterior.Color
        {
            get
            {
                if (Hssf != null)
                    return Hssf.FillPattern == FillPattern.NoFill ? Colors.White : _book.IndexedColor(Hssf.FillForegroundColor, Colors.White);
                var fill = ((XSSFWorkbook)_book.Book).GetStylesSource().GetFillAt(FillId);
                return fill.GetPatternType() == ST_PatternType.none ? Colors.White : Workbook.RgbColor(fill.GetFillForegroundColor(), Colors.White);
            }
            set
            {
                if (Hssf != null)
                {
                    Hssf.FillForegroundColor = _book.ColorIndex(value);
                    Hssf.FillPattern = FillPattern.SolidForeground;
                }
                else
                {
                    XSSFCellFill fill = ((XSSFWorkbook)_book.Book).GetStylesSource().GetFillAt(FillId);
                    fill.SetFillForegroundColor(Workbook.ToXssf(value));
                    fill.SetPatternType(ST_PatternType.solid);
                }
                _book.Changed();
            }
        }
    }
}
