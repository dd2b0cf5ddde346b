// Stand-in for the spreadsheet library's engine (absent from the commit): the shapes of a worksheet
// (text boxes used as buttons and check boxes, charts, comment boxes), read from the NPOI drawing.
// Their names, text, anchor cells, size and visibility are kept; the WorkbookView shows them.
namespace SpreadsheetGear.Shapes
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;
    using NPOI.HSSF.UserModel;
    using NPOI.SS.UserModel;
    using NPOI.XSSF.UserModel;
    using IFont = SpreadsheetGear.IFont;

    internal sealed partial class ShapeCollection : IShapes
    {
        private readonly List<Shape> _shapes = new List<Shape>();

        internal ShapeCollection(Worksheet sheet)
        {
            var xssf = sheet.Sheet.DrawingPatriarch as XSSFDrawing;
            if (xssf != null)
            {
                // A chart belongs to the graphic frame of its name, or else to the frame in the same place in drawing order.
                List<XSSFChart> charts = xssf.GetCharts();
                int frame = 0;
                foreach (XSSFShape shape in xssf.GetShapes())
                {
                    var anchor = shape.GetAnchor() as XSSFClientAnchor;
                    var simple = shape as XSSFSimpleShape;
                    Charts.Chart chart = null;
                    if (shape is XSSFGraphicFrame)
                    {
                        XSSFChart found = charts.FirstOrDefault(c => c.GetGraphicFrame() != null && c.GetGraphicFrame().Name == shape.Name)
                            ?? (frame < charts.Count ? charts[frame] : null);
                        frame++;
                        if (found != null)
                            chart = new Charts.Chart(sheet, found);
                    }
                    _shapes.Add(new Shape(sheet, shape.Name, simple != null ? simple.Text : null, simple != null ? t => simple.SetText(t) : (Action<string>)null,
                        anchor == null ? 0 : anchor.Row1, anchor == null ? 0 : anchor.Col1, anchor == null ? 0 : anchor.Row2 - anchor.Row1, anchor == null ? 0 : anchor.Col2 - anchor.Col1, chart));
                }
            }
            var hssf = sheet.Sheet.DrawingPatriarch as HSSFPatriarch;
            if (hssf != null)
                foreach (HSSFShape shape in hssf.Children)
                {
                    var simple = shape as HSSFSimpleShape;
                    if (simple == null || shape is HSSFComment)
                        continue;
                    var anchor = shape.Anchor as HSSFClientAnchor;
                    _shapes.Add(new Shape(sheet, simple.ShapeName, simple.String == null ? null : simple.String.String,
                        t => simple.String = new HSSFRichTextString(t),
                        anchor == null ? 0 : anchor.Row1, anchor == null ? 0 : anchor.Col1, anchor == null ? 0 : anchor.Row2 - anchor.Row1, anchor == null ? 0 : anchor.Col2 - anchor.Col1, null));
                }
        }

        public IShape this[string name]
        {
            get
            {
                Shape shape = _shapes.FirstOrDefault(s => string.Equals(s.Name, name, StringComparison.OrdinalIgnoreCase));
                if (shape == null)
                    throw new ArgumentException("No shape named '" + name + "'.", "name");
                return shape;
            }
        }

        public int Count { get { return _shapes.Count; } }

        internal IEnumerable<Shape> All { get { return _shapes; } }

        public IEnumerator GetEnumerator()
        {
            return _shapes.ToArray().GetEnumerator();
        }
    }

    internal partial class Shape : IShape
    {
        private readonly Worksheet _sheet;
        private readonly TextFrame _textFrame;

        internal Shape(Worksheet sheet, string name, string text, Action<string> writeText, int row, int col, int rows, int cols, Charts.Chart chart)
        {
            _sheet = sheet;
            Name = name;
            Row = row;
            Column = col;
            RowSpan = Math.Max(1, rows);
            ColumnSpan = Math.Max(1, cols);
            // Width and height are estimated as 48 points per spanned column and 15 per spanned
            // row, ignoring actual column widths, row heights and anchor offsets, unlike
            // SpreadsheetGear, which reports the shape's real size in points.
            Width = Math.Max(1, cols) * 48;
            Height = Math.Max(1, rows) * 15;
            // Every shape starts visible here, whatever the file records, whereas SpreadsheetGear
            // reads a hidden shape as not visible.
            Visible = true;
            _textFrame = new TextFrame(sheet, text ?? "", writeText);
            ChartData = chart;
        }

        internal int Row { get; private set; }

        internal int Column { get; private set; }

        /// <summary>The rows and columns the shape's anchor spans.</summary>
        internal int RowSpan { get; private set; }

        internal int ColumnSpan { get; private set; }

        internal Charts.Chart ChartData { get; private set; }

        public string Name { get; set; }

        public Charts.IChart Chart { get { return ChartData; } }

        public bool HasChart { get { return ChartData != null; } }

        public ITextFrame TextFrame { get { return _textFrame; } }

        public IRange TopLeftCell { get { return new Range(_sheet, new Area(Row, Column, Row, Column)); } }

        public bool Visible { get; set; }

        public double Width { get; set; }

        public double Height { get; set; }
    }

    /// <summary>The text box of a cell comment.</summary>
    internal sealed class CommentShape : Shape
    {
        internal CommentShape(Range cell, NPOI.SS.UserModel.IComment comment)
            : base(cell.Sheet, "Comment " + cell.Address, comment.String == null ? "" : comment.String.String,
                t => comment.String = cell.Sheet.Book.Book.GetCreationHelper().CreateRichTextString(t), cell.Row, cell.Column + 1, 4, 2, null)
        {
        }
    }

    internal sealed class TextFrame : ITextFrame
    {
        private readonly Characters _characters;

        internal TextFrame(Worksheet sheet, string text, Action<string> writeText)
        {
            _characters = new Characters(sheet, text, writeText);
        }

        public ICharacters Characters { get { return _characters; } }
    }

    internal sealed partial class Characters : ICharacters
    {
        private readonly Worksheet _sheet;
        private readonly Action<string> _writeText;
        private readonly TextFont _font;
        private string _text;

        internal Characters(Worksheet sheet, string text, Action<string> writeText)
        {
            _sheet = sheet;
            _text = text;
            _writeText = writeText;
            _font = new TextFont(sheet.Book.Set);
        }

        public string Text
        {
            get { return _text; }
            set
            {
                _text = value ?? "";
                if (_writeText != null)
                    _writeText(_text);
                _sheet.Book.Changed();
            }
        }

        public int Count { get { return _text.Length; } }

        public IFont Font { get { return _font; } }

        public IWorkbookSet WorkbookSet { get { return _sheet.Book.Set; } }
    }

    /// <summary>The font of a shape's text or of a chart element, kept as set.</summary>
    internal sealed partial class TextFont : IFont
    {
        private readonly IWorkbookSet _set;

        internal TextFont(IWorkbookSet set)
        {
            _set = set;
            // The font always starts as Arial 10 in black, whatever the shape's text uses, and
            // later changes stay in this object without reaching the file; SpreadsheetGear reads
            // and writes the text's actual font.
            Name = "Arial";
            Size = 10;
            Color = Colors.Black;
        }

        public bool Bold { get; set; }

        public bool Italic { get; set; }

        public string Name { get; set; }

        public double Size { get; set; }

        public Color Color { get; set; }

        public UnderlineStyle Underline { get; set; }

        public IWorkbookSet WorkbookSet { get { return _set; } }
    }
}
