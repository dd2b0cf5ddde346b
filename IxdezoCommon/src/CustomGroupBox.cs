/*
 * Draws the whole group box itself. The bold title uses TitleFontSize when it is above zero, and
 * the control's own font size otherwise. The frame starts halfway down the title, so the title
 * sits across its top edge.
 */
using System.Drawing;
using System.Windows.Forms;

namespace Ixdezo.Common;

/// <summary>A group box whose title is drawn bold in its own size, while the controls inside keep the form's font.</summary>
public class CustomGroupBox : GroupBox
{
    public CustomGroupBox()
    {
        SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
    }

    public float TitleFontSize { get; set; }

    protected override void OnPaint(PaintEventArgs e)
    {
        using (var font = new Font(Font.FontFamily, TitleFontSize > 0 ? TitleFontSize : Font.Size, FontStyle.Bold))
        {
            Size title = TextRenderer.MeasureText(Text, font);
            int middle = title.Height / 2;
            e.Graphics.Clear(BackColor);
            e.Graphics.DrawRectangle(SystemPens.ControlDark, 0, middle, Width - 1, Height - middle - 1);
            using (var back = new SolidBrush(BackColor))
                e.Graphics.FillRectangle(back, 6, 0, title.Width, title.Height);
            TextRenderer.DrawText(e.Graphics, Text, font, new Point(6, 0), Enabled ? ForeColor : SystemColors.GrayText);
        }
    }
}
