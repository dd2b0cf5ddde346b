// Stand-in for the spreadsheet library's engine (absent from the commit): saving a workbook in the
// other file format (.xls to .xlsx or back) by copying it into a new NPOI workbook of that format:
// cells, formulas, number formats, fonts, fills, alignment, locking, column widths, row heights,
// merged cells, hidden sheets, protection and defined names.
namespace SpreadsheetGear
{
    using System.Collections.Generic;
    using NPOI.HSSF.UserModel;
    using NPOI.SS.UserModel;
    using NPOI.XSSF.UserModel;

    internal static class FormatConverter
    {
        /// <summary>
        /// Cell comments are not carried into the new workbook, whereas SpreadsheetGear keeps them
        /// when a workbook is saved in the other file format.
        /// </summary>
        internal static NPOI.SS.UserModel.IWorkbook Convert(NPOI.SS.UserModel.IWorkbook from, bool toBinary)
        {
            NPOI.SS.UserModel.IWorkbook to = toBinary ? (NPOI.SS.UserModel.IWorkbook)new HSSFWorkbook() : new XSSFWorkbook();
            var styles = new Dictionary<short, ICellStyle>();
            for (int i = 0; i < from.NumberOfSheets; i++)
                to.CreateSheet(from.GetSheetName(i));
            foreach (NPOI.SS.UserModel.IName name in from.GetAllNames())
            {
                if (name.IsFunctionName)
                    continue;
                NPOI.SS.UserModel.IName copy = to.CreateName();
                copy.NameName = name.NameName;
                if (name.SheetIndex >= 0)
                    copy.SheetIndex = name.SheetIndex;
                copy.RefersToFormula = name.RefersToFormula;
            }
            for (int i = 0; i < from.NumberOfSheets; i++)
            {
                NPOI.SS.UserModel.ISheet source = from.GetSheetAt(i), target = to.GetSheetAt(i);
                int lastCol = 0;
                foreach (IRow row in source)
                {
                    IRow newRow = target.CreateRow(row.RowNum);
                    if (row.IsFormatted || row.Height != source.DefaultRowHeight)
                        newRow.Height = row.Height;
                    newRow.ZeroHeight = row.ZeroHeight;
                    foreach (ICell cell in row)
                    {
                        ICell newCell = newRow.CreateCell(cell.ColumnIndex);
                        newCell.CellStyle = Style(from, to, cell.CellStyle, styles);
                        CopyContent(cell, newCell);
                        lastCol = System.Math.Max(lastCol, cell.ColumnIndex);
                    }
                }
                for (int c = 0; c <= lastCol; c++)
                {
                    target.SetColumnWidth(c, source.GetColumnWidth(c));
                    target.SetColumnHidden(c, source.IsColumnHidden(c));
                }
                for (int m = 0; m < source.NumMergedRegions; m++)
                    target.AddMergedRegion(source.GetMergedRegion(m));
                if (source.Protect)
                    target.ProtectSheet("");
                if (from.IsSheetVeryHidden(i))
                    to.SetSheetHidden(i, SheetState.VeryHidden);
                else if (from.IsSheetHidden(i))
                    to.SetSheetHidden(i, SheetState.Hidden);
            }
            to.SetActiveSheet(from.ActiveSheetIndex);
            return to;
        }

        private static void CopyContent(ICell cell, ICell newCell)
        {
            switch (cell.CellType)
            {
                case CellType.Numeric: newCell.SetCellValue(cell.NumericCellValue); break;
                case CellType.String: newCell.SetCellValue(cell.StringCellValue); break;
                case CellType.Boolean: newCell.SetCellValue(cell.BooleanCellValue); break;
                case CellType.Error: newCell.SetCellErrorValue(cell.ErrorCellValue); break;
                case CellType.Formula: newCell.SetCellFormula(cell.CellFormula); break;
            }
        }

        private static ICellStyle Style(NPOI.SS.UserModel.IWorkbook from, NPOI.SS.UserModel.IWorkbook to, ICellStyle style, Dictionary<short, ICellStyle> done)
        {
            ICellStyle copy;
            if (done.TryGetValue(style.Index, out copy))
                return copy;
            // Borders and font superscript or subscript are not copied into the new style, and
            // every fill becomes solid, whereas SpreadsheetGear keeps all of these when saving in
            // the other format.
            copy = to.CreateCellStyle();
            copy.DataFormat = to.CreateDataFormat().GetFormat(style.GetDataFormatString() ?? "General");
            copy.Alignment = style.Alignment;
            copy.VerticalAlignment = style.VerticalAlignment;
            copy.WrapText = style.WrapText;
            copy.IsLocked = style.IsLocked;
            copy.IsHidden = style.IsHidden;
            NPOI.SS.UserModel.IFont font = from.GetFontAt(style.FontIndex), newFont = to.CreateFont();
            newFont.FontName = font.FontName;
            newFont.FontHeightInPoints = font.FontHeightInPoints;
            newFont.IsBold = font.IsBold;
            newFont.IsItalic = font.IsItalic;
            newFont.Underline = font.Underline;
            newFont.IsStrikeout = font.IsStrikeout;
            copy.SetFont(newFont);
            Color fontColor = Rgb(from, font), fill = Fill(from, style);
            SetFontColor(to, newFont, fontColor);
            if (style.FillPattern != FillPattern.NoFill)
            {
                copy.FillPattern = FillPattern.SolidForeground;
                if (to is XSSFWorkbook)
                    ((XSSFCellStyle)copy).SetFillForegroundColor(Workbook.ToXssf(fill));
                else
                    copy.FillForegroundColor = Index((HSSFWorkbook)to, fill);
            }
            done[style.Index] = copy;
            return copy;
        }

        private static Color Rgb(NPOI.SS.UserModel.IWorkbook book, NPOI.SS.UserModel.IFont font)
        {
            var xssf = font as XSSFFont;
            if (xssf != null)
                return Workbook.RgbColor(xssf.GetXSSFColor(), Colors.Black);
            var color = ((HSSFWorkbook)book).GetCustomPalette().GetColor(font.Color);
            return color == null || font.Color == NPOI.HSSF.Util.HSSFColor.Automatic.Index ? Colors.Black : Color.FromArgb(color.RGB[0], color.RGB[1], color.RGB[2]);
        }

        private static Color Fill(NPOI.SS.UserModel.IWorkbook book, ICellStyle style)
        {
            var xssf = style as XSSFCellStyle;
            if (xssf != null)
                return Workbook.RgbColor(xssf.FillForegroundXSSFColor, Colors.White);
            var color = ((HSSFWorkbook)book).GetCustomPalette().GetColor(style.FillForegroundColor);
            return color == null ? Colors.White : Color.FromArgb(color.RGB[0], color.RGB[1], color.RGB[2]);
        }

        private static void SetFontColor(NPOI.SS.UserModel.IWorkbook to, NPOI.SS.UserModel.IFont font, Color color)
        {
            if (to is XSSFWorkbook)
                ((XSSFFont)font).SetColor(Workbook.ToXssf(color));
            else
                font.Color = Index((HSSFWorkbook)to, color);
        }

        private static short Index(HSSFWorkbook book, Color color)
        {
            var palette = book.GetCustomPalette();
            return (palette.FindColor(color.R, color.G, color.B) ?? palette.FindSimilarColor(color.R, color.G, color.B)).Indexed;
        }
    }
}
