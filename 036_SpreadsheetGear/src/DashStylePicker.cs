/*
 * Hosts the ten dash style items in a single column. CreateItems builds them in a fixed order, and
 * each item's index matches its position. Each item is placed at the left margin, one button
 * height below the previous one. GridSize is computed once, statically, for this layout and also
 * serves as DashStyleButton's default size. The picker color lives here and is read by every item
 * when it draws. It starts as SystemColors.WindowText.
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
internal class DashStylePicker : ItemHostBase<DashStyleItem>
{
    // Fields
    private const int ItemCount = 10;
    /// <summary>
    /// CreateItems, GetNextIndex and the static constructor use the literal values 10 and 1 rather
    /// than these constants, so a change must be made in those places too.
    /// </summary>
    private const int ColumnCount = 1;
    private const int RowCount = 10;
    /// <summary>
    /// This field is shared by every picker and by DashStyleButton.DefaultSize, and it is set once
    /// in the static constructor.
    /// </summary>
    internal static readonly global::System.Drawing.Size GridSize;
    private Color pickerColor;

    // Methods
    internal override global::System.Collections.Generic.List<DashStyleItem> CreateItems()
    {
        global::System.Collections.Generic.List<DashStyleItem> controls = new global::System.Collections.Generic.List<DashStyleItem>(10);
        int x = SpreadsheetUiHelpers.DefaultPickerMargin;
        int y = SpreadsheetUiHelpers.DefaultPickerMargin;
        int num3 = 0;
        // The order of the cases fixes each style's index and position from top to bottom.
        for (int i = 0; i < 10; i++)
        {
            LineDashStyle style;
            switch (i)
            {
                case 0:
                    style = LineDashStyle.Solid;
                    break;
                case 1:
                    style = LineDashStyle.SysDot;
                    break;
                case 2:
                    style = LineDashStyle.SysDash;
                    break;
                case 3:
                    style = LineDashStyle.SysDashDot;
                    break;
                case 4:
                    style = LineDashStyle.DashDotDot;
                    break;
                case 5:
                    style = LineDashStyle.Dash;
                    break;
                case 6:
                    style = LineDashStyle.DashDot;
                    break;
                case 7:
                    style = LineDashStyle.LongDash;
                    break;
                case 8:
                    style = LineDashStyle.LongDashDot;
                    break;
                case 9:
                    style = LineDashStyle.LongDashDotDot;
                    break;
                // The loop bound keeps i between 0 and 9, so this default case is never reached.
                default:
                    style = LineDashStyle.Solid;
                    break;
            }
            DashStyleItem item = new DashStyleItem(this, i, style);
            item.ᜀ(new Rectangle(x, y, SpreadsheetUiHelpers.DashStylePickerButtonWidth, SpreadsheetUiHelpers.DashStylePickerButtonHeight));
            x += SpreadsheetUiHelpers.DashStylePickerButtonWidth;
            num3++;
            // With one column this test is always true, so x returns to the margin and y grows
            // each time; item i sits at y = margin + i × button height.
            if (num3 >= 1)
            {
                num3 = 0;
                x = SpreadsheetUiHelpers.DefaultPickerMargin;
                y += SpreadsheetUiHelpers.DashStylePickerButtonHeight;
            }
            controls.Add(item);
        }
        return controls;
    }

    [System.Runtime.CompilerServices.SpecialName]
    internal System.Drawing.Color PickerColor()
    {
        return this.pickerColor;
    }

    [System.Runtime.CompilerServices.SpecialName]
    internal void SetPickerColor(System.Drawing.Color color)
    {
        this.pickerColor = color;
    }

    internal override int GetNextIndex(int index, bool forward, bool wrap)
    {
        // Passes the index to the shared helper ᜀ with 10 rows and 1 column, matching the layout
        // built in CreateItems.
        return SpreadsheetUiHelpers.ᜀ(index, 10, 1, forward, wrap);
    }

    // Properties
    protected override global::System.Drawing.Size DefaultSize
    {
        get
        {
            return DashStylePicker.GridSize;
        }
    }


    static DashStylePicker()
    {
        // The width is one button plus two margins, and the height is ten buttons plus two
        // margins; for example, with a margin of 2 and a button height of 20, the height is 200 +
        // 4 = 204.
        GridSize = new Size((SpreadsheetUiHelpers.DashStylePickerButtonWidth + (SpreadsheetUiHelpers.DefaultPickerMargin * 2)),
                            ((SpreadsheetUiHelpers.DashStylePickerButtonHeight * 10) + (SpreadsheetUiHelpers.DefaultPickerMargin * 2)));
    }
    public DashStylePicker()
    {
        this.pickerColor = global::System.Drawing.SystemColors.WindowText;
    }

}
