/*
 * Customises menu rendering so the check area can get its own background: the item background pass
 * records a square at the left of the item's content area, and the check pass paints that square
 * first when DrawingHelper asks for a custom check.
 */
using System.Drawing;
using System.Windows.Forms;

internal class ColorMenuRenderer : ToolStripProfessionalRenderer
{
    private System.Drawing.Rectangle checkRectangle;

    internal System.Drawing.Rectangle CheckRectangle()
    {
        return this.checkRectangle;
    }

    protected override void OnRenderMenuItemBackground(System.Windows.Forms.ToolStripItemRenderEventArgs e)
    {
        System.Drawing.Rectangle contentRectangle = e.Item.ContentRectangle;
        this.checkRectangle.X = contentRectangle.X + 1;
        this.checkRectangle.Y = contentRectangle.Y;
        // The side equals the content height minus one, so a 22-pixel content height gives a 21 by
        // 21 square.
        this.checkRectangle.Width = (this.checkRectangle.Height = contentRectangle.Height - 1);
        base.OnRenderMenuItemBackground(e);
    }

    protected override void OnRenderItemCheck(System.Windows.Forms.ToolStripItemImageRenderEventArgs e)
    {
        if (DrawingHelper.UseCustomCheck())
        {
            SpreadsheetUiHelpers.DrawCheckBackground(e.Graphics, this.checkRectangle);
        }
        base.OnRenderItemCheck(e);
    }
}
