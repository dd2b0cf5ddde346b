/*
 * A non-selectable label that draws its text and then a horizontal line from just after the text
 * to the right edge, with its height fixed.
 */
using System.Windows.Forms;
using System.Drawing;

internal class LineLabel : Control
{
  public LineLabel()
  {
    this.SetStyle(ControlStyles.Selectable, false);
  }

  #region Protected Properties

  protected override System.Drawing.Size DefaultSize
  {
    get
    {
      return new System.Drawing.Size(SpreadsheetUiHelpers.LineLabelDefaultWidth, SpreadsheetUiHelpers.LineLabelFixedHeight);
    }
  }
  #endregion

  #region Protected Methods

  protected override void SetBoundsCore(int x, int y, int width, int height, BoundsSpecified specified)
  {
    // The requested height is ignored, so layout and docking cannot change it.
    base.SetBoundsCore(x, y, width, SpreadsheetUiHelpers.LineLabelFixedHeight, specified);
  }

  protected override void OnEnabledChanged(System.EventArgs e)
  {
    base.OnEnabledChanged(e);
    this.Invalidate();
  }

  protected override void OnPaint(PaintEventArgs e)
  {
    var graphics = e.Graphics;
    var enabled = this.Enabled;
    Rectangle bounds = this.ClientRectangle;
    int lineStart = bounds.X - 3;
    Size textSize = SpreadsheetUiHelpers.ᜀ(graphics, FontStyle.Regular, bounds, this.Text, enabled, lineStart);
    // The line starts 4 pixels left of the text's right end: with X = 0 and text 40 wide, it runs
    // from 36 to the right edge at mid-height.
    lineStart = lineStart + textSize.Width - 1;
    int lineY = bounds.Y + bounds.Height / 2;
    int lineEnd = bounds.Right;
    e.Graphics.DrawLine(SystemPens.ControlDark, lineStart, lineY, lineEnd, lineY);
  }

  protected override void OnTextChanged(System.EventArgs e)
  {
    base.OnTextChanged(e);
    Invalidate();
  }

  #endregion
}
