/*
 * Draws one cell of a color picker in one of three ways: a cell CellHelper marks as automatic, one
 * it marks as none, or a plain fill in the stored color. Position and display name come from
 * CellHelper rather than from this class. The fill color is only used in the third case, which is
 * also the only one that draws an outline.
 */
using System.Drawing;
using System.Windows.Forms;
internal class ColorSwatchCell : BorderElement
{
    /// <summary>
    /// Stays Color.Empty until SetFillColor is called.
    /// </summary>
    private Color fillColor = Color.Empty;

    internal Color GetFillColor()
    {
        return this.fillColor;
    }

    internal void SetFillColor(Color value)
    {
        this.fillColor = value;
    }

    internal int GetPosition()
    {
        return CellHelper.GetIndex(this);
    }

    internal ColorSwatchCell(int index) : base(index)
    {
    }

    internal override string DisplayName
    {
        get
        {
            return CellHelper.GetDisplayName(this);
        }
    }

    internal override bool IsInset
    {
        get
        {
            return false;
        }
    }

    internal override void DrawContent(Graphics graphics, Rectangle bounds, bool showLabel, bool highlighted)
    {
        if (CellHelper.IsAutomatic(this))
        {
            // With a label the cell shows the word Automatic; without one it shows a
            // window-colored box with a bold A.
            if (showLabel)
            {
                ContextMenuHelper.DrawText(graphics, FontStyle.Regular, bounds, "Automatic", highlighted);
                return;
            }
            graphics.FillRectangle(SystemBrushes.Window, bounds);
            ContextMenuHelper.DrawText(graphics, FontStyle.Bold, bounds, "A", highlighted);
            return;
        }
        else
        {
            if (CellHelper.IsNone(this))
            {
                // With a label the cell shows None; without one it shows a window-colored box
                // crossed by a red diagonal.
                if (showLabel)
                {
                    ContextMenuHelper.DrawText(graphics, FontStyle.Regular, bounds, "None", highlighted);
                    return;
                }
                graphics.FillRectangle(SystemBrushes.Window, bounds);
                Pen pen = new Pen(Color.Red, 2f);
                try
                {
                    // Bottom and Right lie one pixel outside the rectangle, so subtracting 1 keeps
                    // the ends inside; with X 0 and width 10 the line ends at x 9.
                    graphics.DrawLine(pen, bounds.X, bounds.Bottom - 1, bounds.Right - 1, bounds.Top);
                    return;
                }
                finally
                {
                    // Runs even after the early return in the try block, so the pen is released on
                    // every path.
                    pen.Dispose();
                }
            }
            Brush brush = new SolidBrush(this.GetFillColor());
            try
            {
                graphics.FillRectangle(brush, bounds);
            }
            finally
            {
                brush.Dispose();
            }
            // Drawn after the fill so the outline sits on top of the color.
            this.DrawOutline(graphics, bounds, showLabel, highlighted);
        }
    }
}
