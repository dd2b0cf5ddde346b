// Stand-in for the spreadsheet library's engine (absent from the commit): cell fonts, fills and
// comments, over NPOI cell styles (a changed cell gets a derived style, shared by equal changes).
namespace SpreadsheetGear
{
    using System;
    using System.Collections.Generic;
    using NPOI.HSSF.UserModel;
    using NPOI.HSSF.Util;
    using NPOI.SS.UserModel;
    using NPOI.XSSF.UserModel;

    internal sealed partial class Workbook
    {
        private readonly Dictionary<string, ICellStyle> _derivedStyles = new Dictionary<string, ICellStyle>();
        private readonly Dictionary<string, NPOI.SS.UserModel.IFont> _derivedFonts = new Dictionary<string, NPOI.SS.UserModel.IFont>();

        internal ICellStyle DerivedStyle(ICellStyle from, string change, Action<ICellStyle> apply)
        {
            string key = from.Index + "|" + change;
            ICellStyle style;
            if (!_derivedStyles.TryGetValue(key, out style))
            {
                style = Book.CreateCellStyle();
                style.CloneStyleFrom(from);
                // A copy within one .xlsx workbook shares the original's protection record: give it its own.
                var xf = style is XSSFCellStyle ? ((XSSFCellStyle)style).GetCoreXf() : null;
                if (xf != null && xf.protection != null)
                {
                    xf.protection = null;
                    style.IsLocked = from.IsLocked;
                    style.IsHidden = from.IsHidden;
                }
                apply(style);
                _derivedStyles[key] = style;
            }
            return style;
        }

        internal NPOI.SS.UserModel.IFont DerivedFont(NPOI.SS.UserModel.IFont from, string change, Action<NPOI.SS.UserModel.IFont> apply)
        {
            string key = from.Index + "|" + change;
            NPOI.SS.UserModel.IFont font;
            if (!_derivedFonts.TryGetValue(key, out font))
            {
                font = Book.CreateFont();
                font.FontName = from.FontName;
                font.FontHeightInPoints = from.FontHeightInPoints;
                font.IsBold = from.IsBold;
                font.IsItalic = from.IsItalic;
                font.IsStrikeout = from.IsStrikeout;
                font.Underline = from.Underline;
                font.TypeOffset = from.TypeOffset;
                font.Color = from.Color;
                var xssf = from as XSSFFont;
                if (xssf != null && xssf.GetXSSFColor() != null)
                    ((XSSFFont)font).SetColor(xssf.GetXSSFColor());
                apply(font);
                _derivedFonts[key] = font;
            }
            return font;
        }

        private HSSFPalette Palette { get { return ((HSSFWorkbook)Book).GetCustomPalette(); } }

        internal Color IndexedColor(short index, Color automatic)
        {
            if (index == HSSFColor.Automatic.Index || index == 0)
                return automatic;
            HSSFColor color = Palette.GetColor(index);
            if (color == null)
                return automatic;
            byte[] rgb = color.RGB;
            return Color.FromArgb(rgb[0], rgb[1], rgb[2]);
        }

        internal short ColorIndex(Color color)
        {
            HSSFColor found = Palette.FindColor(color.R, color.G, color.B) ?? Palette.FindSimilarColor(color.R, color.G, color.B);
            return found.Indexed;
        }

        internal static Color RgbColor(XSSFColor color, Color automatic)
        {
            byte[] rgb = color == null ? null : color.RGB;
            return rgb == null ? automatic : Color.FromArgb(rgb[rgb.Length - 3], rgb[rgb.Length - 2], rgb[rgb.Length - 1]);
        }

        internal static XSSFColor ToXssf(Color color)
        {
            return new XSSFColor(new byte[] { color.R, color.G, color.B });
        }
    }

    /// <summary>The font of a range's cells, or of a named style.</summary>
    internal sealed partial class RangeFont : IFont
    {
        private readonly Workbook _book;
        private readonly NPOI.SS.UserModel.IFont _font;
        private readonly Action<string, Action<NPOI.SS.UserModel.IFont>> _change;

        internal RangeFont(Range range, ICellStyle style)
        {
            _book = range.Sheet.Book;
            _font = _book.Book.GetFontAt(style.FontIndex);
            _change = (change, apply) => range.ChangeStyle("font." + change, s => s.SetFont(_book.DerivedFont(_book.Book.GetFontAt(s.FontIndex), change, apply)));
        }

        /// <summary>A font that is changed where it stands, as a named style's font is.</summary>
        internal RangeFont(Workbook book, NPOI.SS.UserModel.IFont font)
        {
            _book = book;
            _font = font;
            _change = (change, apply) => { apply(font); book.Changed(); };
        }

        private Workbook Book { get { return _book; } }

        private void Change(string change, Action<NPOI.SS.UserModel.IFont> apply)
        {
            _change(change, apply);
        }

        public bool Bold
        {
            get { return _font.IsBold; }
            set { Change("bold=" + value, f => f.IsBold = value); }
        }

        public bool Italic
        {
            get { return _font.IsItalic; }
            set { Change("italic=" + value, f => f.IsItalic = value); }
        }

        public bool Strikethrough
        {
            get { return _font.IsStrikeout; }
            set { Change("strike=" + value, f => f.IsStrikeout = value); }
        }

        public string Name
        {
            get { return _font.FontName; }
            set { Change("name=" + value, f => f.FontName = value); }
        }

        public double Size
        {
            get { return _font.FontHeightInPoints; }
            set { Change("size=" + value, f => f.FontHeightInPoints = value); }
        }

        public UnderlineStyle Underline
        {
            get
            {
                switch (_font.Underline)
                {
                    case FontUnderlineType.Single: return UnderlineStyle.Single;
                    case FontUnderlineType.Double: return UnderlineStyle.Double;
                    case FontUnderlineType.SingleAccounting: return UnderlineStyle.SingleAccounting;
                    case FontUnderlineType.DoubleAccounting: return UnderlineStyle.DoubleAccounting;
                    default: return UnderlineStyle.None;
                }
            }
            set
            {
                FontUnderlineType type;
                switch (value)
                {
                    case UnderlineStyle.Single: type = FontUnderlineType.Single; break;
                    case UnderlineStyle.Double: type = FontUnderlineType.Double; break;
                    case UnderlineStyle.SingleAccounting: type = FontUnderlineType.SingleAccounting; break;
                    case UnderlineStyle.DoubleAccounting: type = FontUnderlineType.DoubleAccounting; break;
                    default: type = FontUnderlineType.None; break;
                }
                Change("underline=" + value, f => f.Underline = type);
            }
        }

        public Color Color
        {
            get
            {
                var xssf = _font as XSSFFont;
                return xssf != null ? Workbook.RgbColor(xssf.GetXSSFColor(), Colors.Black) : Book.IndexedColor(_font.Color, Colors.Black);
            }
            set
            {
                if (Book.Book is XSSFWorkbook)
                    Change("color=" + value.ToArgb(), f => ((XSSFFont)f).SetColor(Workbook.ToXssf(value)));
                else
                {
                    short index = Book.ColorIndex(value);
                    Change("color=" + index, f => f.Color = index);
                }
            }
        }

        public IWorkbookSet WorkbookSet { get { return Book.Set; } }
    }

    /// <summary>The fill of a range's cells.</summary>
    internal sealed partial class Interior : IInterior
    {
        private readonly Range _range;
        private readonly ICellStyle _style;

        internal Interior(Range range, ICellStyle style)
        {
            _range = range;
            _style = style;
        }

        private Workbook Book { get { return _range.Sheet.Book; } }

        public Color Color
        {
            get
            {
                if (_style.FillPattern == FillPattern.NoFill)
                    return Colors.White;
                var xssf = _style as XSSFCellStyle;
                return xssf != null ? Workbook.RgbColor(xssf.FillForegroundXSSFColor, Colors.White) : Book.IndexedColor(_style.FillForegroundColor, Colors.White);
            }
            set
            {
                if (Book.Book is XSSFWorkbook)
                    _range.ChangeStyle("fill=" + value.ToArgb(), s =>
                    {
                        ((XSSFCellStyle)s).SetFillForegroundColor(Workbook.ToXssf(value));
                        s.FillPattern = FillPattern.SolidForeground;
                    });
                else
                {
                    short index = Book.ColorIndex(value);
                    _range.ChangeStyle("fill=" + index, s =>
                    {
                        s.FillForegroundColor = index;
                        s.FillPattern = FillPattern.SolidForeground;
                    });
                }
            }
        }

        public Pattern Pattern
        {
            // Any fill other than none reads as Solid in this stub, unlike SpreadsheetGear, whose
            // Pattern also reports shaded and hatched fills such as the gray patterns.
            get { return _style.FillPattern == FillPattern.NoFill ? Pattern.None : Pattern.Solid; }
            set
            {
                // Every value other than None is stored as a solid fill, so a gray or hatched
                // pattern set here is not kept as SpreadsheetGear would keep it.
                if (value == Pattern.None)
                    _range.ChangeStyle("fill=none", s => s.FillPattern = FillPattern.NoFill);
                else
                    _range.ChangeStyle("fill=solid", s => s.FillPattern = FillPattern.SolidForeground);
            }
        }
    }

    /// <summary>A cell comment; its text box is shown as a shape.</summary>
    internal sealed partial class CellComment : IComment
    {
        private readonly NPOI.SS.UserModel.IComment _comment;
        private readonly Shapes.CommentShape _shape;

        internal CellComment(Range cell, NPOI.SS.UserModel.IComment comment)
        {
            _comment = comment;
            _shape = new Shapes.CommentShape(cell, comment);
        }

        public string Author
        {
            get { return _comment.Author; }
            set { _comment.Author = value; }
        }

        public bool Visible
        {
            get { return _comment.Visible; }
            set { _comment.Visible = value; }
        }

        public Shapes.IShape Shape { get { return _shape; } }
    }
}
