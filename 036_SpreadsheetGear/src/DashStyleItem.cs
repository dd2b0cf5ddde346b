/*
 * Represents one entry in the dash style picker, holding its index, passed to the base, and its
 * LineDashStyle. It supplies a readable label for that style and draws a sample line in the owning
 * picker's current color. It then passes the same drawing arguments to the base method ᜀ.
 */
using global::System;
using global::System.Collections.Generic;

using global::System.Drawing;
using global::System.Drawing.Design;
using global::System.Drawing.Drawing2D;
using global::System.ComponentModel;
using global::System.Runtime.InteropServices;
using global::System.Windows.Forms.Design;
using global::System.Windows.Forms;
using global::System.Windows.Forms.Design.Behavior;

using global::SpreadsheetGear.Shapes;

// For internal use only
internal class DashStyleItem : ItemButtonBase
{
    // Methods
    internal DashStyleItem(DashStylePicker picker, int index, global::SpreadsheetGear.Shapes.LineDashStyle dashStyle)
        : base(index)
    {
        // The picker is kept rather than its color, so each draw uses whatever color the picker
        // holds at that moment.
        this.picker = picker;
        this.dashStyle = dashStyle;
    }

    // Properties
    [System.Runtime.CompilerServices.SpecialName]
    internal global::SpreadsheetGear.Shapes.LineDashStyle DashStyle()
    {
        return this.dashStyle;
    }

    [System.Runtime.CompilerServices.SpecialName]
    internal override string GetLabel()
    {
        string text;
        LineDashStyle style = this.DashStyle();
        // SysDash is labelled "Dash" while Dash is labelled "Medium Dash", so labels do not follow
        // the enum names.
        switch (style)
        {
        case LineDashStyle.Solid:
            text = "Solid";
            break;
        case LineDashStyle.SysDot:
            text = "Dot";
            break;
        case LineDashStyle.SysDash:
            text = "Dash";
            break;
        case LineDashStyle.SysDashDot:
            text = "Dash Dot";
            break;
        case LineDashStyle.DashDotDot:
            text = "Dash Dot Dot";
            break;
        case LineDashStyle.Dash:
            text = "Medium Dash";
            break;
        case LineDashStyle.DashDot:
            text = "Medium Dash Dot";
            break;
        case LineDashStyle.LongDash:
            text = "Long Dash";
            break;
        case LineDashStyle.LongDashDot:
            text = "Long Dash Dot";
            break;
        case LineDashStyle.LongDashDotDot:
            text = "Long Dash Dot Dot";
            break;
        default:
            // Any style without a case here falls back to its enum name.
            style = this.DashStyle();
            text = style.ToString();
            break;
        }
        return text;
    }

    // Methods
    internal override void DrawItem(global::System.Drawing.Graphics graphics, global::System.Drawing.Rectangle bounds, bool isSelected, bool isHighlighted)
    {
        Color color = this.picker.PickerColor();
        // The sample line is inset 7 pixels from each side and centred vertically; for bounds X=0,
        // width 100, Y=0, height 20 it runs from x=7 to x=93 at y=10.
        int num = ((bounds.X + 7));
        int num2 = ((bounds.Right - 7));
        int num3 = (bounds.Y + (bounds.Height / 2));
        // The pen is 3 pixels wide with flat caps and uses this item's dash style; the using block
        // disposes it after the single DrawLine.
        Pen pen = DrawingHelper.ᜀ(color, 3f, LineCap.Flat, LineJoin.Miter, this.DashStyle());
        using (pen)
        {
            graphics.DrawLine(pen, num, num3, num2, num3);
        }
        this.ᜀ(graphics, bounds, isSelected, isHighlighted);
    }


    // Fields
    private DashStylePicker picker;
    private global::SpreadsheetGear.Shapes.LineDashStyle dashStyle;
}
