#pragma warning disable 644
using System;
using System.Drawing;
using System.Windows.Forms;

/// <summary>⁝ Do not use in external development code</summary>
internal class LineLabel : Control
{
    #region Public Methods
    /// <summary>Constructor</summary>
    public LineLabel()
    {
        // A label with a divider should never take keyboard focus.
        this.SetStyle(ControlStyles.Selectable, false);
    }
    #endregion

    #region Overrides
    protected override Size DefaultSize { get { return new Size(ContextMenuHelper.LineLabelDefaultWidth, ContextMenuHelper.LineLabelFixedHeight); } }

    /// <summary>Force our bounds height to be fixed and use the passed in width</summary>
    protected override void SetBoundsCore(int x, int y, int width, int height, BoundsSpecified specified)
    {
        // Height is always forced to the fixed line-label height whatever the caller asks for;
        // width and position pass through.
        base.SetBoundsCore(x, y, width, ContextMenuHelper.LineLabelFixedHeight, specified);
    }

    /// <summary>Simple invalidate on enabled changed to getnerate a paint</summary>
    /// <param name="e">Event Information</param>
    protected override void OnEnabledChanged(EventArgs e)
    {
        base.OnEnabledChanged(e);
        // Repaint so the text switches between enabled and disabled drawing.
        this.Invalidate();
    }

    /// <summary>Called to paint the control</summary>
    /// <param name="e">Event Information</param>
    protected override void OnPaint(PaintEventArgs e)
    {
        Boolean Enabled = this.Enabled;
        Graphics g = e.Graphics;
        Rectangle r = this.ClientRectangle;
        // Text starts 3 pixels left of the client area to line up with neighboring controls.
        int x = r.X - 3;
        Size size = ContextMenuHelper.DrawText(g, FontStyle.Regular, r, this.Text, Enabled, x);
        // The divider starts one pixel before the end of the drawn text, so it joins the text
        // without a gap.
        x += (size.Width - 1);
        // Line is drawn across the vertical middle, from the text end to the right edge.
        int y = r.Y + r.Height / 2;
        int right = r.Right;
        g.DrawLine(SystemPens.ControlDark, x, y, right, y);
    }

    protected override void OnTextChanged(EventArgs e)
    {
        base.OnTextChanged(e);
        this.Invalidate();
    }
    #endregion
}
