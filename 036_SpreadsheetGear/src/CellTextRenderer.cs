/*
 * Measures and draws cell text through a shared RenderContext2, which supplies the graphics
 * surface, fonts, brushes, clipping and transforms. RenderCell paints one cell in layers:
 * background, then text (clipped to the cell interior when the cell asks for it), then borders.
 * MeasureCell works out text size, rotated size, line and character counts, truncation, alignment
 * and ellipsis settings, and stores them on the CellContent before clearing its measure-pending
 * flag. DrawCellText reads those stored results (LayoutWidth, VisibleCharCount, ShowEllipsis,
 * AllowsOverflow) to position the string and shorten it.
 */
using System;
using System.Drawing;

internal class CellTextRenderer
{
    /// <summary>
    /// Set once by the constructor. Every font, brush, clip and draw call in this class goes
    /// through this context.
    /// </summary>
    private RenderContext2 _context;

    internal CellTextRenderer(RenderContext2 context)
    {
        _context = context;
    }

    private RenderContext2 Context
    {
        get { return _context; }
    }

    private TextLayout Layout
    {
        get { return Context.TextLayout; }
    }

    private Graphics Graphics
    {
        get { return Context.Graphics; }
    }

    internal void RenderCell(CellContent cell, Brush2 background, CellBorderInfo borders)
    {
        int left = cell.Left;
        int top = cell.Top;
        int width = cell.Width;
        int height = cell.Height;
        // The background is painted first so that the text lands on top of it. Borders are drawn
        // last, at the end of the method, so they cover any text that reaches the cell edge.
        Context.FillCell(background, left, top, width, height);
        if (cell.HasText)
        {
            bool clip = cell.NeedsClip;
            if (clip)
            {
                // The clip starts one pixel inside the cell's left and top edges and is one pixel
                // smaller. For example, a cell at (10,20) sized 64×20 clips to (11,21) sized
                // 63×19.
                CellRange clipRange = CellRange.Empty;
                clipRange.Left = left + 1;
                clipRange.Top = top + 1;
                clipRange.Width = width - 1;
                clipRange.Height = height - 1;
                Context.SetClip(clipRange);
            }
            DrawCellText(cell);
            if (clip)
            {
                // The clip is reset only when it was set, so it never applies to the border
                // drawing that follows.
                Context.ResetClip();
            }
        }
        Context.DrawBorders(borders, left, top, width, height);
    }

    /// <summary>
    /// Fills in the cell's measured text fields. The path depends on the flags: wrapped with
    /// stacked, wrapped with ordinary measuring, stacked only, or single line. The single-line
    /// WrapText case returns early and sets only the text width and height.
    /// </summary>
    internal void MeasureCell(CellContent cell)
    {
        CellKind kind = cell.Kind;
        TextLayout layout = Layout;
        FontMetrics metrics = Context.GetFontMetrics((CellFormat)cell);
        Font font = metrics.Font;
        float lineHeight = metrics.LineHeight;
        string text = cell.Text;
        bool wrapped = cell.IsWrapped;
        bool unbounded = cell.IsUnbounded;
        bool rotated = cell.IsRotated;
        bool stacked = cell.IsStacked;
        bool wrapText = cell.WrapText;
        float rotation = cell.Rotation;
        int charCount, lineCount;
        float textWidth = 0f;
        float textHeight = 0f;
        float availableWidth, availableHeight;
        // Unbounded cells measure with zero available size. In the stacked branch, zero height
        // lets every character get its own line.
        if (unbounded)
        {
            availableWidth = availableHeight = 0f;
        }
        else
        {
            availableWidth = cell.AvailableWidth;
            availableHeight = cell.AvailableHeight;
        }
        float width, height, rotatedWidth, rotatedHeight;
        if (wrapped)
        {
            if (stacked)
            {
                int length = text.Length;
                int minimumLines = 1;
                int fittingLines;
                if (availableHeight > 0f)
                {
                    // For example, an available height of 50 with a line height of 15 gives 3
                    // fitting lines. For the text "ABCDE" that yields lineCount 3 and charCount 3,
                    // one character per line.
                    fittingLines = (int)(availableHeight / lineHeight);
                }
                else
                {
                    fittingLines = length;
                }
                lineCount = Math.Min(fittingLines, length);
                // There is always at least one line, even for empty text. With empty text,
                // Min(length, 0) gives 0 and Max raises it to 1.
                lineCount = Math.Max(lineCount, minimumLines);
                charCount = lineCount;
                textWidth = layout.MeasureStackedWidth(text, lineCount, font);
                textHeight = lineHeight * lineCount;
            }
            else
            {
                if (!unbounded)
                {
                    if (rotated && !cell.IsRotationIgnored)
                    {
                        // The available box is turned to the text's rotation before measuring,
                        // unless the cell ignores its rotation.
                        DefaultColors.RotateSize(rotation, ref availableWidth, ref availableHeight);
                    }
                    // The height is never less than 1.5 lines. With a line height of 14, at least
                    // 21 is passed to the measurer, even for a shorter cell.
                    availableHeight = Math.Max(lineHeight * 1.5f, availableHeight);
                }
                StringFormat format = TextLayout.WrappingFormat;
                layout.Measure(text, font, availableWidth, availableHeight, format, out charCount, out lineCount, out textWidth, out textHeight);
                // A measurement with no lines, no characters, or a width or height under one pixel
                // is treated as empty. Clearing the text as well means the truncation check below
                // sees length 0.
                if (lineCount == 0 || charCount == 0 || textWidth < 1f || textHeight < 1f)
                {
                    text = "";
                    lineCount = charCount = 0;
                    textWidth = textHeight = 0f;
                }
            }
            // Truncation alters layout only for non-stacked cells that allow overflow. One line
            // keeps overflow but is forced left-aligned. Several lines turn overflow off. The
            // ellipsis is then shown exactly when overflow ended up off.
            if (charCount < text.Length)
            {
                cell.SetTruncated(true);
                if (!stacked && cell.AllowsOverflow)
                {
                    if (lineCount == 1)
                    {
                        cell.SetHorizontalAlignment(SpreadsheetGear.HAlign.Left);
                    }
                    else
                    {
                        cell.SetAllowsOverflow(false);
                    }
                    cell.SetShowEllipsis(!cell.AllowsOverflow);
                }
            }
        }
        else if (stacked)
        {
            // Stacked, unwrapped text puts one character on each line, so the line count equals
            // the text length.
            lineCount = charCount = text.Length;
            textWidth = layout.MeasureStackedWidth(text, lineCount, font);
            textHeight = lineHeight * lineCount;
        }
        else
        {
            lineCount = 1;
            charCount = text.Length;
            if (wrapText)
            {
                // This path copies the available size straight to the text size. It skips the
                // rotated sizes, the counts and the margin, and clears the pending flag itself.
                cell.SetTextWidth(cell.AvailableWidth);
                cell.SetTextHeight(cell.AvailableHeight);
                cell.SetMeasurePending(false);
                return;
            }
            // The available width is cut to a whole number for the call. The measured height is
            // then replaced by the font's line height.
            layout.Measure(text, font, (int)availableWidth, TextLayout.NoWrapFormat, out textWidth, out textHeight);
            textHeight = lineHeight;
        }
        // An empty measurement sets all four sizes to zero, and rotation is skipped.
        if (textWidth == 0f && textHeight == 0f)
        {
            float zero = 0f;
            rotatedHeight = zero;
            rotatedWidth = zero;
            height = zero;
            width = zero;
        }
        else
        {
            width = rotatedWidth = textWidth;
            height = rotatedHeight = textHeight;
            if (rotated)
            {
                // Only the rotated pair is transformed. The plain width and height keep the
                // unrotated text size.
                layout.RotateBounds(rotation, ref rotatedWidth, ref rotatedHeight);
            }
        }
        cell.SetTextWidth(width);
        cell.SetTextHeight(height);
        ((CellFormat)cell).SetRotatedWidth(rotatedWidth);
        cell.SetRotatedHeight(rotatedHeight);
        if (wrapped)
        {
            // Pixel sizes are set only for wrapped text and are rounded up, so a width of 40.2
            // becomes 41.
            cell.SetPixelWidth((int)Math.Ceiling((double)rotatedWidth));
            cell.SetPixelHeight((int)Math.Ceiling((double)rotatedHeight));
        }
        // A font with no line height reports zero lines and zero characters, whatever was counted
        // above.
        if (lineHeight > 0f)
        {
            cell.SetCharCount(charCount);
            cell.SetLineCount(lineCount);
        }
        else
        {
            cell.SetLineCount(0);
            cell.SetCharCount(0);
        }
        if (kind == CellKind.DropDown)
        {
            // Drop-down cells get a margin of -10 in the third CellMargin position.
            cell.SetMargin(new CellMargin(0f, 0f, -10f, 0f));
        }
        cell.SetMeasurePending(false);
    }

    /// <summary>
    /// Works in one of two modes. A cell that fills its area draws into the content rectangle, with
    /// alignment handled by the string format. Otherwise the text rectangle is placed here from the
    /// measured layout size and the cell's alignment.
    /// </summary>
    internal void DrawCellText(CellContent cell)
    {
        TextLayout layout = Layout;
        CellKind kind = cell.Kind;
        float contentLeft = cell.ContentLeft;
        float contentTop = cell.ContentTop;
        float contentWidth = cell.ContentWidth;
        float contentHeight = cell.ContentHeight;
        float contentRight = cell.ContentRight;
        float contentBottom = cell.ContentBottom;
        bool rotated = cell.IsRotated;
        bool stacked = cell.IsStacked;
        bool overflowing = cell.HasOverflow;
        float rotation = cell.Rotation;
        StringFormat format;
        ShapeRectangle bounds = ShapeRectangle.Empty;
        bool useRectangle;
        FontMetrics metrics;
        Font font;
        Brush2 brush;
        string text;
        if (cell.FillsCell)
        {
            // Like the clip in RenderCell, the drawing rectangle starts one pixel right of and
            // below the content origin.
            bounds.X = contentLeft + 1f;
            bounds.Y = contentTop + 1f;
            bounds.Width = contentWidth;
            bounds.Height = contentHeight;
            StringAlignment alignment = GetHorizontalAlignment((CellFormat)cell);
            StringAlignment lineAlignment = GetVerticalAlignment((CellFormat)cell);
            StringFormatFlags flags;
            StringTrimming trimming;
            if (stacked)
            {
                alignment = StringAlignment.Center;
            }
            else if (rotated && cell.RotatesAlignment)
            {
                // At ±90° the horizontal and vertical settings trade roles, and Near/Far are
                // inverted on the axis that flips. At 90° with horizontal Near and vertical Far,
                // the result is alignment Far and line alignment Far. Any other angle centers
                // both.
                StringAlignment newAlignment = lineAlignment;
                StringAlignment newLineAlignment = alignment;
                if (rotation == 90f)
                {
                    if (alignment == StringAlignment.Near)
                    {
                        newLineAlignment = StringAlignment.Far;
                    }
                    else if (alignment == StringAlignment.Far)
                    {
                        newLineAlignment = StringAlignment.Near;
                    }
                }
                else if (rotation == -90f)
                {
                    if (lineAlignment == StringAlignment.Near)
                    {
                        newAlignment = StringAlignment.Far;
                    }
                    else if (lineAlignment == StringAlignment.Far)
                    {
                        newAlignment = StringAlignment.Near;
                    }
                }
                else
                {
                    newLineAlignment = StringAlignment.Center;
                    newAlignment = StringAlignment.Center;
                }
                alignment = newAlignment;
                lineAlignment = newLineAlignment;
            }
            flags = GetFormatFlags((CellFormat)cell);
            // No trimming is requested from the format, because the ellipsis is added by hand
            // further down.
            trimming = StringTrimming.None;
            format = Context.CreateStringFormat(alignment, lineAlignment, flags, trimming);
            useRectangle = true;
        }
        else
        {
            // Positioning below reads LayoutWidth and LayoutHeight, so the cell must be measured
            // first.
            cell.EnsureMeasured(Context, null);
            float textWidth = cell.LayoutWidth;
            float textHeight = cell.LayoutHeight;
            float left;
            switch (cell.HorizontalAlignment)
            {
                case SpreadsheetGear.HAlign.Center:
                case SpreadsheetGear.HAlign.CenterAcrossSelection:
                case SpreadsheetGear.HAlign.Distributed:
                    if (cell.HasSpanCenter)
                    {
                        // The text is centered on SpanCenter. A span center of 200 with a text
                        // width of 60 gives left = 200 - 30 + 1 = 171.
                        left = cell.SpanCenter - textWidth / 2f + 1f;
                    }
                    else
                    {
                        // For example, contentLeft 10, contentWidth 100 and textWidth 40 give 10 +
                        // 1 + 30 = 41.
                        left = contentLeft + 1f + (contentWidth - textWidth) / 2f;
                    }
                    break;
                case SpreadsheetGear.HAlign.Right:
                    // Right-aligned text ends exactly at the content's right edge, with no
                    // one-pixel offset.
                    left = contentRight - textWidth;
                    break;
                default:
                    left = contentLeft + 1f;
                    break;
            }
            float top;
            switch (cell.VerticalAlignment)
            {
                case SpreadsheetGear.VAlign.Top:
                case SpreadsheetGear.VAlign.Justify:
                    top = contentTop;
                    break;
                case SpreadsheetGear.VAlign.Center:
                case SpreadsheetGear.VAlign.Distributed:
                    top = contentTop + 1f + (contentHeight - textHeight) / 2f;
                    break;
                default:
                    // Any other vertical alignment is bottom-aligned: the text ends at
                    // contentBottom.
                    top = contentBottom - textHeight;
                    break;
            }
            bounds.X = left;
            bounds.Y = top;
            bounds.Width = textWidth;
            bounds.Height = textHeight;
            if (stacked)
            {
                StringAlignment alignment = StringAlignment.Center;
                StringAlignment lineAlignment = GetVerticalAlignment((CellFormat)cell);
                StringFormatFlags flags = StringFormatFlags.NoClip;
                StringTrimming trimming = StringTrimming.None;
                format = Context.CreateStringFormat(alignment, lineAlignment, flags, trimming);
                useRectangle = true;
            }
            else
            {
                StringAlignment alignment = GetHorizontalAlignment((CellFormat)cell);
                // Left-aligned or overflowing text uses the no-wrap format and is drawn at a
                // point, unless it is rotated. Centered or right-aligned text gets a rectangle
                // whose format also measures trailing spaces.
                if (alignment == StringAlignment.Near || overflowing)
                {
                    format = TextLayout.NoWrapFormat;
                    useRectangle = rotated;
                }
                else
                {
                    StringAlignment lineAlignment = StringAlignment.Near;
                    StringFormatFlags flags = GetFormatFlags((CellFormat)cell) | StringFormatFlags.MeasureTrailingSpaces;
                    StringTrimming trimming = StringTrimming.None;
                    format = Context.CreateStringFormat(alignment, lineAlignment, flags, trimming);
                    useRectangle = true;
                }
            }
        }
        if (rotated)
        {
            cell.EnsureMeasured(Context, null);
            // The transform is built from the bounds before they are reshaped, and is popped after
            // drawing at the end of the method.
            TextBounds rotationBounds = Context.GetRotation(rotation, bounds);
            Context.PushTransform(rotationBounds);
            float x = bounds.X;
            float y = bounds.Y;
            float boundsWidth = bounds.Width;
            float boundsHeight = bounds.Height;
            float layoutWidth = cell.LayoutWidth;
            float layoutHeight = cell.LayoutHeight;
            // The layout size is centered inside the old bounds. Bounds of 100×20 at (0,0) with a
            // 60×16 layout become (20,2) sized 60×16.
            bounds.X = x + (boundsWidth - layoutWidth) / 2f;
            bounds.Y = y + (boundsHeight - layoutHeight) / 2f;
            bounds.Width = layoutWidth;
            bounds.Height = layoutHeight;
        }
        metrics = Context.GetFontMetrics((CellFormat)cell);
        font = metrics.Font;
        brush = Context.GetBrush(cell.ForeColor);
        // Highlighting replaces the brush only for column headers, row headers and drop-downs.
        // Other kinds keep ForeColor.
        if (cell.IsHighlighted)
        {
            switch (kind)
            {
                case CellKind.ColumnHeader:
                case CellKind.RowHeader:
                    brush = Context.GetStockBrush(BrushKind.HeaderHighlightText);
                    break;
                case CellKind.DropDown:
                    brush = Context.GetStockBrush(BrushKind.DropDownHighlightText);
                    break;
            }
        }
        text = cell.DisplayText;
        if (stacked)
        {
            // When an ellipsis is shown, only the visible characters are stacked.
            int stackedCount = cell.ShowEllipsis ? cell.VisibleCharCount : text.Length;
            text = layout.StackText(text, stackedCount, false);
        }
        // Characters kept before the three dots: stacked text drops its last character,
        // overflowing text keeps VisibleCharCount, and other text keeps four fewer. For example,
        // VisibleCharCount 10 keeps 6 characters plus "...". The count is clamped at zero.
        if (cell.ShowEllipsis)
        {
            int keptChars;
            if (stacked)
            {
                keptChars = text.Length - 1;
            }
            else if (cell.AllowsOverflow)
            {
                keptChars = cell.VisibleCharCount;
                // The overflowing case widens the rectangle by one character width of the cell's
                // font.
                bounds.Width = bounds.Width + metrics.GetCharWidth(Context);
            }
            else
            {
                keptChars = cell.VisibleCharCount - 4;
            }
            keptChars = Math.Max(0, keptChars);
            int dotCount = 3;
            int capacity = keptChars + dotCount;
            CharBuffer buffer = new CharBuffer(capacity);
            buffer.Append(text, 0, keptChars);
            buffer.TrimEnd();
            buffer.Append('.', dotCount);
            text = buffer.ToString();
        }
        if (useRectangle)
        {
            Context.DrawString(text, font, brush, DrawingHelper.ToRectangleF(bounds), format);
        }
        else
        {
            Context.DrawString(text, font, brush, bounds.X, bounds.Y, format);
        }
        // This pop matches the PushTransform above, so later drawing is not rotated.
        if (rotated)
        {
            Context.PopTransform();
        }
    }

    /// <summary>
    /// Center, CenterAcrossSelection and Distributed map to Center, Right maps to Far, and any
    /// other value maps to Near.
    /// </summary>
    private static StringAlignment GetHorizontalAlignment(CellFormat format)
    {
        StringAlignment alignment;
        switch (format.HorizontalAlignment)
        {
            case SpreadsheetGear.HAlign.Center:
            case SpreadsheetGear.HAlign.CenterAcrossSelection:
            case SpreadsheetGear.HAlign.Distributed:
                alignment = StringAlignment.Center;
                break;
            case SpreadsheetGear.HAlign.Right:
                alignment = StringAlignment.Far;
                break;
            default:
                alignment = StringAlignment.Near;
                break;
        }
        return alignment;
    }

    /// <summary>
    /// Top and Justify map to Near, Center and Distributed map to Center, and any other value maps
    /// to Far.
    /// </summary>
    private static StringAlignment GetVerticalAlignment(CellFormat format)
    {
        StringAlignment alignment;
        switch (format.VerticalAlignment)
        {
            case SpreadsheetGear.VAlign.Top:
            case SpreadsheetGear.VAlign.Justify:
                alignment = StringAlignment.Near;
                break;
            case SpreadsheetGear.VAlign.Center:
            case SpreadsheetGear.VAlign.Distributed:
                alignment = StringAlignment.Center;
                break;
            default:
                alignment = StringAlignment.Far;
                break;
        }
        return alignment;
    }

    /// <summary>
    /// Wrapping cells get NoClip only. Non-wrapping cells get NoWrap only, because it replaces
    /// NoClip rather than being combined with it.
    /// </summary>
    private static StringFormatFlags GetFormatFlags(CellFormat format)
    {
        StringFormatFlags flags = StringFormatFlags.NoClip;
        if (!format.WrapText)
        {
            flags = StringFormatFlags.NoWrap;
        }
        return flags;
    }
}
