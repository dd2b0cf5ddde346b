/*
 * Provides a grid for choosing one cell icon: a full-width "No Icon" entry followed by 52 icons.
 * IconPicker is the control, and each CreateModel call builds a fresh IconPickerModel that holds
 * the worksheet. That model lays out 53 IconPickerItem cells in an 8 by 8 button grid. Items draw
 * only when the worksheet's workbook returns its IconSets, painting the icon through CellPainter2
 * or the text "No Icon". The model also maps keyboard moves from the current index to the next
 * one, treating the top row as a single cell.
 */
using System;
using System.Drawing;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using SpreadsheetGear;

#pragma warning disable 1591 // Disable XML comment warning.

#region IconPicker

internal class IconPicker : ItemControlBase<IconPickerItem>
{
    /// <summary>
    /// Replaced on each CreateModel call; worksheet and selection calls read the latest model.
    /// </summary>
    private IconPickerModel m_items;

    public IconPicker()
    {
    }

    internal override IItemProvider<IconPickerItem> CreateModel()
    {
        m_items = new IconPickerModel();
        return m_items;
    }

    internal SpreadsheetGear.IWorksheet GetWorksheet()
    {
        return m_items.GetWorksheet();
    }

    internal void SetWorksheet(SpreadsheetGear.IWorksheet value)
    {
        // Repaints only when the worksheet actually changes.
        if (this.GetWorksheet() != value) { m_items.SetWorksheet(value); Invalidate(); }
    }

    internal SpreadsheetGear.Icon GetSelectedIcon()
    {
        // No selection reads as NoCellIcon.
        IconPickerItem item = this.CurrentItem; return item == null ? SpreadsheetGear.Icon.NoCellIcon : item.GetIcon();
    }

    internal void SetSelectedIcon(SpreadsheetGear.Icon value)
    {
        SelectItem(delegate(IconPickerItem item) { return item.GetIcon() == value; });
    }

    protected override System.Drawing.Size DefaultSize
    {
        get
        {
            // Fixed size taken from the model: an 8 by 8 grid of buttons plus a margin on each
            // side.
            return IconPickerModel.PickerSize;
        }
    }

    private IconPickerItem CurrentItem
    {
        get { return this.SelectedItem; }
    }
}

#endregion

#region IconPickerItem

/// <summary>
/// One cell of the grid, holding its icon and index; it also serves as the CellPainter2 layout
/// while it draws itself.
/// </summary>
internal class IconPickerItem : BorderElement, CellPainter2.ICellLayout
{
    private IconPickerModel m_items;
    private SpreadsheetGear.Icon m_icon;
    private CellRange m_drawingBounds;

    internal IconPickerItem(IconPickerModel items, int index, SpreadsheetGear.Icon icon) : base(index)
    {
        m_items = items;
        m_icon = icon;
    }

    internal SpreadsheetGear.Icon GetIcon()
    {
        return m_icon;
    }

    internal override string DisplayName
    {
        get
        {
            // Turns the icon name into words by adding a space before each capital after the
            // first, so RedDownArrow becomes "Red Down Arrow".
            string s = this.GetIcon().ToString();
            StringBuilder sb = new StringBuilder(s.Length);
            for (int i = 0; i < s.Length; i++)
            {
                char c = s[i];
                if (i > 0 && Char.IsUpper(c))
                    sb.Append(" ");
                sb.Append(c);
            }
            // NoCellIcon would read "No Cell Icon"; removing "Cell " leaves "No Icon", which
            // matches the text drawn for it.
            if (this.GetIcon() == SpreadsheetGear.Icon.NoCellIcon)
                sb.Replace("Cell ", "");
            return sb.ToString();
        }
    }

    internal override void DrawContent(Graphics dc, Rectangle rect, bool selected, bool showFocus)
    {
        // Nothing is drawn until the model's worksheet gives access to the workbook's icon sets.
        if (m_items.HasWorksheet)
        {
            SpreadsheetGear.Icon icon = this.GetIcon();
            // The no-icon entry spans the whole top row and is drawn as text, not as an icon.
            if (icon == SpreadsheetGear.Icon.NoCellIcon)
                ContextMenuHelper.Draw(dc, FontStyle.Regular, rect, "No Icon", showFocus);
            else
                using (GraphicsContext cache = ContextMenuHelper.GetDrawingCache(dc, m_items.GetWorksheet()))
                {
                    CellPainter2 context = new CellPainter2(this);

                    // Set the cell width and height.
                    int left = rect.X;
                    int top = rect.Y;
                    int width = rect.Width;
                    int height = rect.Height;

                    // Three quarters of the cell height plus the font height at 24; a
                    // 24-pixel-high cell gives 18 plus that font term.
                    int imageSize = (int)(height * 75d / 100d) + (int)cache.Font.GetHeight(24);

                    // Set before BeginCell because the painter, built with this item, reads it
                    // through ICellLayout.DrawingBounds.
                    this.DrawingBounds = new CellRange(left, top, width, height);
                    context.BeginCell();
                    context.DrawCellIcon(cache, this.GetIcon(), imageSize);
                    context.EndCell(cache);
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

#region IconPickerModel

internal class IconPickerModel : IItemProvider<IconPickerItem>
{
    /// <summary>
    /// The grid is 8 buttons wide and 8 high: one row for the no-icon entry, then 52 icons in 6.5
    /// rows rounded up to 7. NumIcons counts the no-icon entry too, so the last index is 52.
    /// </summary>
    private const int IconColumns = 8;
    private const int IconRows = 8;
    private const int NumIcons = 53;
    /// <summary>
    /// Fixed picker size shared with IconPicker.DefaultSize; it matches the 8 by 8 layout that
    /// BuildItems produces.
    /// </summary>
    internal static readonly Size PickerSize = new Size(ContextMenuHelper.IconPickerButtonSize * IconColumns + ContextMenuHelper.DefaultPickerMargin * 2, ContextMenuHelper.IconPickerButtonSize * IconRows + ContextMenuHelper.DefaultPickerMargin * 2);
    private IWorksheet m_worksheet;

    public IconPickerModel()
    {
    }

    internal override List<IconPickerItem> BuildItems()
    {
        // Items are laid out left to right from the top-left margin and wrap after IconColumns
        // cells. numIndex becomes each item's index, so the order of the cases below fixes both
        // grid position and keyboard order.
        List<IconPickerItem> items = new List<IconPickerItem>(NumIcons);
        // Start at the picker margin.
        int x = ContextMenuHelper.DefaultPickerMargin;
        int y = ContextMenuHelper.DefaultPickerMargin;
        int column = 0;

        //numIndex will have index numbers assigned to the icon. This matches with the 
        //enumeration, int. 
        int width;
        int height;
        for (int numIndex = 0; numIndex < NumIcons; numIndex++)
        {
            SpreadsheetGear.Icon icon;
    
            //NoCellIcon is a special case and takes up the full row. 
            switch (numIndex)
            {
                #region case statements
                // Setting column to IconColumns makes the increment below pass the limit, so the
                // next icon starts a new row; this entry is eight buttons wide.
                case 0:
                    icon = SpreadsheetGear.Icon.NoCellIcon;
                    width = ContextMenuHelper.IconPickerButtonSize * IconColumns;
                    height = ContextMenuHelper.IconPickerButtonSize;
                    column = IconColumns;
                    break;
                // Every other icon takes one square button.
                case 1:
                    icon = SpreadsheetGear.Icon.RedDownArrow;
                    width = height = ContextMenuHelper.IconPickerButtonSize;
                    break;
                case 2:
                    icon = SpreadsheetGear.Icon.YellowDownInclineArrow;
                    width = height = ContextMenuHelper.IconPickerButtonSize;
                    break;
                case 3:
                    icon = SpreadsheetGear.Icon.YellowSideArrow;
                    width = height = ContextMenuHelper.IconPickerButtonSize;
                    break;
                case 4:
                    icon = SpreadsheetGear.Icon.YellowUpInclineArrow;
                    width = height = ContextMenuHelper.IconPickerButtonSize;
                    break;
                case 5:
                    icon = SpreadsheetGear.Icon.GreenUpArrow;
                    width = height = ContextMenuHelper.IconPickerButtonSize;
                    break;
                case 6:
                    icon = SpreadsheetGear.Icon.RedTrafficLight;
                    width = height = ContextMenuHelper.IconPickerButtonSize;
                    break;
                case 7:
                    icon = SpreadsheetGear.Icon.YellowTrafficLight;
                    width = height = ContextMenuHelper.IconPickerButtonSize;
                    break;
                case 8:
                    icon = SpreadsheetGear.Icon.GreenTrafficLight;
                    width = height = ContextMenuHelper.IconPickerButtonSize;
                    break;
                case 9:
                    icon = SpreadsheetGear.Icon.GrayDownArrow;
                    width = height = ContextMenuHelper.IconPickerButtonSize;
                    break;
                case 10:
                    icon = SpreadsheetGear.Icon.GrayDownInclineArrow;
                    width = height = ContextMenuHelper.IconPickerButtonSize;
                    break;
                case 11:
                    icon = SpreadsheetGear.Icon.GraySideArrow;
                    width = height = ContextMenuHelper.IconPickerButtonSize;
                    break;
                case 12:
                    icon = SpreadsheetGear.Icon.GrayUpInclineArrow;
                    width = height = ContextMenuHelper.IconPickerButtonSize;
                    break;
                case 13:
                    icon = SpreadsheetGear.Icon.GrayUpArrow;
                    width = height = ContextMenuHelper.IconPickerButtonSize;
                    break;
                case 14:
                    icon = SpreadsheetGear.Icon.RedDownTriangle;
                    width = height = ContextMenuHelper.IconPickerButtonSize;
                    break;
                case 15:
                    icon = SpreadsheetGear.Icon.YellowDash;
                    width = height = ContextMenuHelper.IconPickerButtonSize;
                    break;
                case 16:
                    icon = SpreadsheetGear.Icon.GreenUpTriangle;
                    width = height = ContextMenuHelper.IconPickerButtonSize;
                    break;
                case 17:
                    icon = SpreadsheetGear.Icon.RedDiamond;
                    width = height = ContextMenuHelper.IconPickerButtonSize;
                    break;
                case 18:
                    icon = SpreadsheetGear.Icon.YellowTriangle;
                    width = height = ContextMenuHelper.IconPickerButtonSize;
                    break;
                case 19:
                    icon = SpreadsheetGear.Icon.RedCrossSymbol;
                    width = height = ContextMenuHelper.IconPickerButtonSize;
                    break;
                case 20:
                    icon = SpreadsheetGear.Icon.YellowExclamationSymbol;
                    width = height = ContextMenuHelper.IconPickerButtonSize;
                    break;
                case 21:
                    icon = SpreadsheetGear.Icon.GreenCheckSymbol;
                    width = height = ContextMenuHelper.IconPickerButtonSize;
                    break;
                case 22:
                    icon = SpreadsheetGear.Icon.RedCross;
                    width = height = ContextMenuHelper.IconPickerButtonSize;
                    break;
                case 23:
                    icon = SpreadsheetGear.Icon.YellowExclamation;
                    width = height = ContextMenuHelper.IconPickerButtonSize;
                    break;
                case 24:
                    icon = SpreadsheetGear.Icon.GreenCheck;
                    width = height = ContextMenuHelper.IconPickerButtonSize;
                    break;
                case 25:
                    icon = SpreadsheetGear.Icon.BlackCircle;
                    width = height = ContextMenuHelper.IconPickerButtonSize;
                    break;
                case 26:
                    icon = SpreadsheetGear.Icon.GrayCircle;
                    width = height = ContextMenuHelper.IconPickerButtonSize;
                    break;
                case 27:
                    icon = SpreadsheetGear.Icon.PinkCircle;
                    width = height = ContextMenuHelper.IconPickerButtonSize;
                    break;
                case 28:
                    icon = SpreadsheetGear.Icon.RedCircle;
                    width = height = ContextMenuHelper.IconPickerButtonSize;
                    break;
                case 29:
                    icon = SpreadsheetGear.Icon.BlackCircleWithBorder;
                    width = height = ContextMenuHelper.IconPickerButtonSize;
                    break;
                case 30:
                    icon = SpreadsheetGear.Icon.RedCircleWithBorder;
                    width = height = ContextMenuHelper.IconPickerButtonSize;
                    break;
                case 31:
                    icon = SpreadsheetGear.Icon.YellowCircle;
                    width = height = ContextMenuHelper.IconPickerButtonSize;
                    break;
                case 32:
                    icon = SpreadsheetGear.Icon.GreenCircle;
                    width = height = ContextMenuHelper.IconPickerButtonSize;
                    break;
                case 33:
                    icon = SpreadsheetGear.Icon.ZeroBars;
                    width = height = ContextMenuHelper.IconPickerButtonSize;
                    break;
                case 34:
                    icon = SpreadsheetGear.Icon.OneBar;
                    width = height = ContextMenuHelper.IconPickerButtonSize;
                    break;
                case 35:
                    icon = SpreadsheetGear.Icon.TwoBars;
                    width = height = ContextMenuHelper.IconPickerButtonSize;
                    break;
                case 36:
                    icon = SpreadsheetGear.Icon.ThreeBars;
                    width = height = ContextMenuHelper.IconPickerButtonSize;
                    break;
                case 37:
                    icon = SpreadsheetGear.Icon.FourBars;
                    width = height = ContextMenuHelper.IconPickerButtonSize;
                    break;
                case 38:
                    icon = SpreadsheetGear.Icon.SilverStar;
                    width = height = ContextMenuHelper.IconPickerButtonSize;
                    break;
                case 39:
                    icon = SpreadsheetGear.Icon.HalfGoldStar;
                    width = height = ContextMenuHelper.IconPickerButtonSize;
                    break;
                case 40:
                    icon = SpreadsheetGear.Icon.GoldStar;
                    width = height = ContextMenuHelper.IconPickerButtonSize;
                    break;
                case 41:
                    icon = SpreadsheetGear.Icon.RedFlag;
                    width = height = ContextMenuHelper.IconPickerButtonSize;
                    break;
                case 42:
                    icon = SpreadsheetGear.Icon.YellowFlag;
                    width = height = ContextMenuHelper.IconPickerButtonSize;
                    break;
                case 43:
                    icon = SpreadsheetGear.Icon.GreenFlag;
                    width = height = ContextMenuHelper.IconPickerButtonSize;
                    break;
                case 44:
                    icon = SpreadsheetGear.Icon.ZeroFilledBoxes;
                    width = height = ContextMenuHelper.IconPickerButtonSize;
                    break;
                case 45:
                    icon = SpreadsheetGear.Icon.OneFilledBox;
                    width = height = ContextMenuHelper.IconPickerButtonSize;
                    break;
                case 46:
                    icon = SpreadsheetGear.Icon.TwoFilledBoxes;
                    width = height = ContextMenuHelper.IconPickerButtonSize;
                    break;
                case 47:
                    icon = SpreadsheetGear.Icon.ThreeFilledBoxes;
                    width = height = ContextMenuHelper.IconPickerButtonSize;
                    break;
                case 48:
                    icon = SpreadsheetGear.Icon.FourFilledBoxes;
                    width = height = ContextMenuHelper.IconPickerButtonSize;
                    break;
                case 49:
                    icon = SpreadsheetGear.Icon.WhiteCircleAllWhiteQuarters;
                    width = height = ContextMenuHelper.IconPickerButtonSize;
                    break;
                case 50:
                    icon = SpreadsheetGear.Icon.CircleWithThreeWhiteQuarters;
                    width = height = ContextMenuHelper.IconPickerButtonSize;
                    break;
                case 51:
                    icon = SpreadsheetGear.Icon.CircleWithTwoWhiteQuarters;
                    width = height = ContextMenuHelper.IconPickerButtonSize;
                    break;
                case 52:
                    icon = SpreadsheetGear.Icon.CircleWithOneWhiteQuarter;
                    width = height = ContextMenuHelper.IconPickerButtonSize;
                    break;
                default:
                    icon = (SpreadsheetGear.Icon)numIndex;
                    width = height = ContextMenuHelper.IconPickerButtonSize;
                    break;
                #endregion
            }

            // The item index equals numIndex, which FindAdjacentIndex treats as the grid position.
            IconPickerItem item = new IconPickerItem(this, numIndex, icon);
            item.SetBounds(new Rectangle(x, y, width, height));

            column++;
            // Worked through: the no-icon entry pushes column to 9 and wraps. Indices 1 to 8 then
            // fill the second row, and index 8 wraps again, so index 9 starts the third row.
            if (column >= IconColumns)
            {
                column = 0;
                //Jump to the next line.
                x = ContextMenuHelper.DefaultPickerMargin;
                y += ContextMenuHelper.IconPickerButtonSize;
            }
            else
                x += ContextMenuHelper.IconPickerButtonSize;

            items.Add(item);
        }

        return items;
    }

    internal bool HasWorksheet
    {
        // True only when a worksheet is set and its workbook returns icon sets.
        get { return GetIconSets() != null; }
    }

    internal IIconSets GetIconSets()
    {
        // Null when no worksheet is set.
        return GetWorksheet() == null ? null : GetWorksheet().Workbook.IconSets;
    }

    internal SpreadsheetGear.IWorksheet GetWorksheet()
    {
        return m_worksheet;
    }

    internal void SetWorksheet(SpreadsheetGear.IWorksheet value)
    {
        m_worksheet = value;
    }

    /// <summary>
    /// Maps a key move from currentIndex to the next index, keeping the result within 0 to 52.
    /// </summary>
    internal override int FindAdjacentIndex(int currentIndex, bool isShiftOrControlPressed, bool arrowKeys)
    {
        int maxIndex = NumIcons - 1;
        // Index 0 is the full-width top row. Arrow keys move from it to the first icon, index 1,
        // or to index 4 with Shift or Control; any other key goes to the last icon, 52.
        if (currentIndex == 0)
        {
            if (arrowKeys)
            {
                if (!isShiftOrControlPressed)
                    return 1;

                return 4;
            }

            return maxIndex;
        }
        else
        {
            // For any other index the helper works on the 8 by 8 grid, and a result past the last
            // icon wraps back to the no-icon entry at 0.
            int index = ContextMenuHelper.GetIndexFromKeys(currentIndex, IconRows, IconColumns, isShiftOrControlPressed, arrowKeys);
            if (index > maxIndex)
                index = 0;

            return index;
        }
    }
}
#endregion
