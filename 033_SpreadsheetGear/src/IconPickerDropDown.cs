/*
 * Hosts the single-icon picker in a drop-down and defines a second picker for whole icon sets,
 * where each set is shown as a row of its icons with a name. IconPickerHost creates an IconPicker
 * in CreatePicker and forwards worksheet and selection calls to it. IconSetPicker builds an
 * IconSetPicker2 model, and each IconSetItem draws its set's icons from the worksheet's workbook.
 * CustomIconModel supplies items for a picker of a caller-given icon list. It sizes the grid from
 * the list length, with at most 6 columns and 96 icons, and falls back to three arrows.
 */
using System;
using System.Drawing;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using SpreadsheetGear;

#pragma warning disable 1591 // Disable XML comment warning.

#region IconPickerHost

internal class IconPickerHost : DropDownBase<IconPickerItem>
{
    /// <summary>
    /// Set by CreatePicker; the forwarding methods below need that call to have run first.
    /// </summary>
    private IconPicker m_iconPicker;

    public IconPickerHost()
    {
    }

    internal override bool IsItemSelectable
    {
        get { return true; }
    }

    internal override ItemControlBase<IconPickerItem> CreatePicker()
    {
        m_iconPicker = new IconPicker();
        return m_iconPicker;
    }

    internal IconPicker GetPicker()
    {
        return m_iconPicker;
    }

    internal SpreadsheetGear.IWorksheet GetWorksheet()
    {
        return m_iconPicker.GetWorksheet();
    }

    internal void SetWorksheet(SpreadsheetGear.IWorksheet value)
    {
        // Forwarded and repainted only when the worksheet changes.
        if (this.GetWorksheet() != value) { m_iconPicker.SetWorksheet(value); Invalidate(); }
    }

    internal SpreadsheetGear.Icon GetSelectedIcon()
    {
        return this.GetPicker().GetSelectedIcon();
    }

    internal void SetSelectedIcon(SpreadsheetGear.Icon value)
    {
        this.GetPicker().SetSelectedIcon(value);
    }
}

#endregion

#region IconSetPicker

internal class IconSetPicker : ItemControlBase<IconSetItem>
{
    /// <summary>
    /// Model replaced on each CreateModel call.
    /// </summary>
    private IconSetPicker2 m_items;

    public IconSetPicker()
    {
    }

    internal override IItemProvider<IconSetItem> CreateModel()
    {
        m_items = new IconSetPicker2();
        return m_items;
    }

    internal SpreadsheetGear.IWorksheet GetWorksheet()
    {
        return m_items.GetWorksheet();
    }

    internal void SetWorksheet(SpreadsheetGear.IWorksheet value)
    {
        if (this.GetWorksheet() != value) { m_items.SetWorksheet(value); Invalidate(); }
    }

    internal SpreadsheetGear.IconSet GetIconSet()
    {
        // No selection reads as IconSet.Custom, which IconSetPickerHost shows as the text
        // "Custom".
        IconSetItem item = this.CurrentItem; return item == null ? SpreadsheetGear.IconSet.Custom : item.GetIconSet();
    }

    internal void SetIconSet(SpreadsheetGear.IconSet value)
    {
        SelectItem(delegate(IconSetItem item) { return item.GetIconSet() == value; });
    }

    protected override Size DefaultSize
    {
        get
        {
            return IconSetPicker2.PickerSize;
        }
    }

    private IconSetItem CurrentItem
    {
        get { return this.SelectedItem; }
    }
}

#endregion

#region IconSetItem

internal class IconSetItem : BorderElement, CellPainter2.ICellLayout
{
    private IconSetPicker2 m_items;
    private SpreadsheetGear.IconSet m_iconSet;
    private CellRange m_drawingBounds;

    internal IconSetItem(IconSetPicker2 items, int index, SpreadsheetGear.IconSet iconSet) : base(index)
    {
        m_items = items;
        m_iconSet = iconSet;
    }

    internal SpreadsheetGear.IconSet GetIconSet()
    {
        return m_iconSet;
    }

    internal override string DisplayName
    {
        get
        {
            // Adds a space before each capital after the first. FourCRV becomes "Four C R V" and
            // then "Four Ratings"; ThreeTrafficLights1 becomes "Three Traffic Lights1", since a
            // digit is not a capital and gets no space.
            string s = this.GetIconSet().ToString();
            StringBuilder sb = new StringBuilder(s.Length);
            for (int i = 0; i < s.Length; i++)
            {
                char c = s[i];
                if (i > 0 && Char.IsUpper(c))
                    sb.Append(" ");
                sb.Append(c);
            }
            switch (this.GetIconSet())
            {
                case SpreadsheetGear.IconSet.FourCRV:
                case SpreadsheetGear.IconSet.FiveCRV:
                    sb.Replace("C R V", "Ratings");
                    break;
                // Dropping the last character removes the trailing digit, so ThreeTrafficLights1
                // and ThreeTrafficLights2 both read "Three Traffic Lights".
                case SpreadsheetGear.IconSet.ThreeTrafficLights1:
                case SpreadsheetGear.IconSet.ThreeTrafficLights2:
                case SpreadsheetGear.IconSet.ThreeSymbols2:
                    sb.Remove(sb.Length - 1, 1);
                    break;
            }
            return sb.ToString();
        }
    }

    internal override void DrawContent(Graphics dc, Rectangle rect, bool selected, bool showFocus)
    {
        if (m_items.HasWorksheet)
            using (GraphicsContext cache = ContextMenuHelper.GetDrawingCache(dc, m_items.GetWorksheet()))
            {
                CellPainter2 context = new CellPainter2(this);
                // The set's icons come from the workbook's IconSets, indexed by this item's
                // IconSet value.
                IIconSet iconSet = m_items.GetIconSets()[this.GetIconSet()];

                // Set the cell width and height.
                int left = rect.X + 1;
                int top = rect.Y;
                // Each icon gets a fifth of the width, so sets of up to five icons fit. A
                // 100-pixel rect gives 20-pixel slots, and a three-icon set leaves the last two
                // slots empty.
                int width = (int)(rect.Width * 100d / 500d);
                int height = rect.Height;
                for (int i = 0; i < iconSet.Count; i++)
                {
                    SpreadsheetGear.Icon icon = (iconSet[i] as IconSetIcon).Icon;
                    int imageSize = (int)(height * 75d / 100d) + (int)cache.Font.GetHeight(24);
                    // Bounds are updated for each icon before BeginCell because the painter reads
                    // them through this item's ICellLayout.DrawingBounds.
                    this.DrawingBounds = new CellRange(left, top, width, height);
                    context.BeginCell();
                    context.DrawCellIcon(cache, icon, imageSize);
                    context.EndCell(cache);
                    // Moves the next icon one slot to the right.
                    left += width;
                }
            }
    }

    private CellRange DrawingBounds
    {
        get { return m_drawingBounds; }
        set { m_drawingBounds = value; }
    }

    #region ICellLayout Members

    CellPainter2.LayoutKind CellPainter2.ICellLayout.Properties
    {
        get { return CellPainter2.LayoutKind.Icon; }
    }

    CellRange CellPainter2.ICellLayout.DrawingBounds
    {
        get { return this.DrawingBounds; }
    }

    SpreadsheetGear.HAlign CellPainter2.ICellLayout.HAlign
    {
        get { return SpreadsheetGear.HAlign.Center; }
    }

    SpreadsheetGear.VAlign CellPainter2.ICellLayout.VAlign
    {
        get { return SpreadsheetGear.VAlign.Center; }
    }
    #endregion
}

#endregion

#region CustomIconModel

/// <summary>
/// Lays out a caller-given icon list in a grid whose size follows the list length.
/// </summary>
internal class CustomIconModel : IItemProvider<CustomIconItem>
{
    private List<SpreadsheetGear.Icon> m_icons;
    private Size m_size;
    private const int MaxColumns = 6;
    /// <summary>
    /// Only the first 96 icons are shown, with at most 6 per row.
    /// </summary>
    private const int MaxIcons = 96;
    private IWorksheet m_worksheet;

    internal CustomIconModel()
    {
        // Computes the picker size for the default three-icon list: three buttons wide and one row
        // tall, plus margins.
        ResetIconSets();
    }

    // Returns the number of icon columns.
    internal int GetColumnCount()
    {
        // For example, 10 icons give 6 columns and 3 icons give 3.
        return Math.Min(this.GetIconCount(), MaxColumns);
    }

    // Returns the number of icons shown.
    internal int GetIconCount()
    {
        return Math.Min(this.GetIcons().Count, MaxIcons);
    }

    internal List<SpreadsheetGear.Icon> GetIcons()
    {
        // Use GreenUpArrow, YellowSideArrow, RedDownArrow if user hasn't explicitly specified them.
        if (m_icons == null)
        {
            // A null list, including one passed to SetIcons, is replaced here by the three default
            // arrows.
            m_icons = new List<SpreadsheetGear.Icon>(3);
            m_icons.Add(SpreadsheetGear.Icon.GreenUpArrow);
            m_icons.Add(SpreadsheetGear.Icon.YellowSideArrow);
            m_icons.Add(SpreadsheetGear.Icon.RedDownArrow);
        }
        return m_icons;
    }

    internal void SetIcons(List<SpreadsheetGear.Icon> value)
    {
        m_icons = value;
        // Size and visible items both depend on the icon count, so both are recomputed after the
        // list is replaced.
        this.ResetIconSets();
        this.ResetVisibleItems();
    }

    internal int GetRowCount()
    {
        int numIcons = this.GetIconCount();
        int numIconsPerRow = this.GetColumnCount();
        // Rounds up: 10 icons over 6 columns make 1 full row plus 1 partial row, so 2 rows.
        int numRows = numIcons / numIconsPerRow;
        if (numIcons % numIconsPerRow > 0)
            numRows++;
        return numRows;
    }

    internal Size GetPickerSize()
    {
        return m_size;
    }

    internal SpreadsheetGear.IWorksheet GetWorksheet()
    {
        return m_worksheet;
    }

    internal void SetWorksheet(SpreadsheetGear.IWorksheet value)
    {
        m_worksheet = value;
    }

    internal override List<CustomIconItem> BuildItems()
    {
        List<CustomIconItem> items = new List<CustomIconItem>(this.GetIconCount());
        int x = ContextMenuHelper.DefaultPickerMargin;
        int y = ContextMenuHelper.DefaultPickerMargin;
        int column = 0;

        int numColumns = this.GetColumnCount();
        // Items run left to right, each one square button, and wrap after numColumns.
        for (int i = 0; i < this.GetIconCount(); i++)
        {
            CustomIconItem item = new CustomIconItem(this, i, this.GetIcons()[i]);
            item.SetBounds(new Rectangle(x, y, ContextMenuHelper.IconPickerButtonSize, ContextMenuHelper.IconPickerButtonSize));

            column++;
            if (column >= numColumns)
            {
                column = 0;
                x = ContextMenuHelper.DefaultPickerMargin;
                y += ContextMenuHelper.IconPickerButtonSize;
            }
            else
                x += ContextMenuHelper.IconPickerButtonSize;

            items.Add(item);
        }

        return items;
    }

    internal override int FindAdjacentIndex(int currentIndex, bool isShiftOrControlPressed, bool arrowKeys)
    {
        // The helper works on the current row and column counts. A result beyond the last icon,
        // such as an empty slot in a partial last row, becomes 0 for arrow keys and the last icon
        // otherwise.
        currentIndex = ContextMenuHelper.GetIndexFromKeys(currentIndex, this.GetRowCount(), this.GetColumnCount(), isShiftOrControlPressed, arrowKeys);

        int maxIndex = this.GetIconCount() - 1;
        if (currentIndex > maxIndex)
            currentIndex = arrowKeys ? 0 : maxIndex;

        return currentIndex;
    }

    private void ResetIconSets()
    {
        // Width counts columns and height counts rows, each in buttons plus a margin on both
        // sides; 10 icons give a grid 6 buttons by 2.
        m_size = new Size(ContextMenuHelper.IconPickerButtonSize * this.GetColumnCount() + ContextMenuHelper.DefaultPickerMargin * 2, ContextMenuHelper.IconPickerButtonSize * this.GetRowCount() + ContextMenuHelper.DefaultPickerMargin * 2);
    }
}
#endregion
