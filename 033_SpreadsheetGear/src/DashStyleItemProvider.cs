/// <summary>
/// Builds the ten line-dash choices shown by a picker, pairing each position with a fixed dash
/// style and laying them out top to bottom in one column inside a margin. PickerSize is computed
/// once from the same button size, margin and row count, so the control's default size matches the
/// grid that CreateItems lays out. ItemColor holds the color shared by every item. Keyboard moves
/// are resolved by ContextMenuHelper using this provider's item and column counts.
/// </summary>
internal class DashStyleItemProvider : IItemProvider<DashStyleItem>
{
    const int ItemCount = 10;
    const int ColumnCount = 1;
    const int RowCount = 10;

    /// <summary>
    /// Width is one button plus a margin on each side. Height is ten buttons plus the two margins,
    /// for example 10*20+2*4 = 208 when the button is 20 high and the margin is 4.
    /// </summary>
    internal static readonly System.Drawing.Size PickerSize;

    static DashStyleItemProvider()
    {
        PickerSize = new System.Drawing.Size(
            ContextMenuHelper.DashStylePickerButtonWidth + ContextMenuHelper.DefaultPickerMargin * 2,
            ContextMenuHelper.DashStylePickerButtonHeight * RowCount + ContextMenuHelper.DefaultPickerMargin * 2);
    }

    /// <summary>
    /// The list order is also the index order passed to each item, so index N maps to the Nth style
    /// in the switch.
    /// </summary>
    internal override System.Collections.Generic.List<DashStyleItem> CreateItems()
    {
        System.Collections.Generic.List<DashStyleItem> items = new System.Collections.Generic.List<DashStyleItem>(ItemCount);
        int x = ContextMenuHelper.DefaultPickerMargin;
        int y = ContextMenuHelper.DefaultPickerMargin;
        int column = 0;
        // Because ColumnCount is 1, the wrap below runs after every item. Item 3, for instance,
        // gets x = margin and y = margin + 3*button height.
        for (int index = 0; index < ItemCount; index++) {
            SpreadsheetGear.Shapes.LineDashStyle style;
            switch (index) {
                case 0: style = SpreadsheetGear.Shapes.LineDashStyle.Solid; break;
                case 1: style = SpreadsheetGear.Shapes.LineDashStyle.SysDot; break;
                case 2: style = SpreadsheetGear.Shapes.LineDashStyle.SysDash; break;
                case 3: style = SpreadsheetGear.Shapes.LineDashStyle.SysDashDot; break;
                case 4: style = SpreadsheetGear.Shapes.LineDashStyle.DashDotDot; break;
                case 5: style = SpreadsheetGear.Shapes.LineDashStyle.Dash; break;
                case 6: style = SpreadsheetGear.Shapes.LineDashStyle.DashDot; break;
                case 7: style = SpreadsheetGear.Shapes.LineDashStyle.LongDash; break;
                case 8: style = SpreadsheetGear.Shapes.LineDashStyle.LongDashDot; break;
                case 9: style = SpreadsheetGear.Shapes.LineDashStyle.LongDashDotDot; break;
                default: style = SpreadsheetGear.Shapes.LineDashStyle.Solid; break;
            }
            DashStyleItem item = new DashStyleItem(this, index, style);
            item.SetRectangle(new System.Drawing.Rectangle(x, y, ContextMenuHelper.DashStylePickerButtonWidth, ContextMenuHelper.DashStylePickerButtonHeight));
            x += ContextMenuHelper.DashStylePickerButtonWidth;
            column++;
            // Moves to the next row once a row is full, so items never run past ColumnCount
            // across.
            if (column >= ColumnCount) {
                column = 0;
                x = ContextMenuHelper.DefaultPickerMargin;
                y += ContextMenuHelper.DashStylePickerButtonHeight;
            }
            items.Add(item);
        }
        return items;
    }

    internal System.Drawing.Color ItemColor
    {
        get
        {
            return itemColor;
        }
        set
        {
            itemColor = value;
        }
    }

    /// <summary>
    /// Defaults to the system window-text color until a caller assigns another.
    /// </summary>
    private System.Drawing.Color itemColor = System.Drawing.SystemColors.WindowText;

    /// <summary>
    /// The vertical and forward flags are passed on unchanged, with this provider's ten items in
    /// one column.
    /// </summary>
    internal override int FindItemIndex(int index, bool vertical, bool forward)
    {
        return ContextMenuHelper.FindItemIndex(index, ItemCount, ColumnCount, vertical, forward);
    }
}
