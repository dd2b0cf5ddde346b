#pragma warning disable 644
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

using SpreadsheetGear;

/// <summary>
/// Supplies the twenty icon-set options laid out in a fixed grid of 10 rows by 2 columns and maps
/// grid navigation onto item indexes.
/// </summary>
internal class IconSetPicker2 : IItemProvider<IconSetItem>
{

    // Private Constants (Make Sure To Keep GridRows And GridColumns Synchronized With Grid Below ...)
    private const int GridRows = 10;
    private const int GridColumns = 2;
    /// <summary>
    /// Must equal GridRows * GridColumns, 10 * 2 = 20; the loop and list capacity in GetItems also
    /// use 20.
    /// </summary>
    private const int OptionCount = 20;

    /// <summary>Default size constant: IconSetsPickerButtonWidth * GridColumns + DefaultPickerMargin * 2 by IconSetsPickerButtonHeight * GridRows + DefaultPickerMargin * 2</summary>
    internal static readonly Size PickerSize = new Size(ContextMenuHelper.IconSetsPickerButtonWidth * GridColumns + ContextMenuHelper.DefaultPickerMargin * 2, ContextMenuHelper.IconSetsPickerButtonHeight * GridRows + ContextMenuHelper.DefaultPickerMargin * 2);

    private IWorksheet worksheet;

    // Internal Methods

    /// <summary>Build list of icon set items for the specified grid rows and grid columns</summary>
    /// <returns>Returns list of built options</returns>
    internal override List<IconSetItem> GetItems()
    {
        List<IconSetItem> Options = new List<IconSetItem>(20);
        int X = ContextMenuHelper.DefaultPickerMargin, Y = ContextMenuHelper.DefaultPickerMargin;
        int ColumnIndex = 0;
        int RowIndex = 0;
        // Items are placed row-major: index 0 and 1 share the first row, index 2 starts the second
        // row, so index i sits at row i / 2, column i % 2.
        for (int i=0; i<20; i++)
        {
            IconSet IconSet;
            switch (i)
            {
                // The default branch only catches index 0 within this loop, giving ThreeArrows as
                // the first option.
                default: IconSet = IconSet.ThreeArrows; break;
                case 1: IconSet = IconSet.ThreeArrowsGray; break;
                case 2: IconSet = IconSet.ThreeTrafficLights1; break;
                case 3: IconSet = IconSet.ThreeTrafficLights2; break;
                case 4: IconSet = IconSet.ThreeSigns; break;
                case 5: IconSet = IconSet.ThreeTriangles; break;
                case 6: IconSet = IconSet.ThreeSymbols; break;
                case 7: IconSet = IconSet.ThreeSymbols2; break;
                case 8: IconSet = IconSet.ThreeFlags; break;
                case 9: IconSet = IconSet.ThreeStars; break;
                case 10: IconSet = IconSet.FourArrows; break;
                case 11: IconSet = IconSet.FourArrowsGray; break;
                case 12: IconSet = IconSet.FourTrafficLights; break;
                case 13: IconSet = IconSet.FourRedToBlack; break;
                case 14: IconSet = IconSet.FourCRV; break;
                case 15: IconSet = IconSet.FiveCRV; break;
                case 16: IconSet = IconSet.FiveArrows; break;
                case 17: IconSet = IconSet.FiveArrowsGray; break;
                case 18: IconSet = IconSet.FiveQuarters; break;
                case 19: IconSet = IconSet.FiveBoxes; break;
            }
            IconSetItem option = new IconSetItem(this, i, IconSet);
            option.SetBounds(new Rectangle(X, Y, ContextMenuHelper.IconSetsPickerButtonWidth, ContextMenuHelper.IconSetsPickerButtonHeight));
            X += ContextMenuHelper.IconSetsPickerButtonWidth;
            ColumnIndex++;
            // Wrapping after the last column resets X to the left margin and advances Y one button
            // height; RowIndex is counted but the layout does not read it.
            if (ColumnIndex >= GridColumns)
            {
                ColumnIndex = 0;
                X = ContextMenuHelper.DefaultPickerMargin;
                Y += ContextMenuHelper.IconSetsPickerButtonHeight;
                RowIndex++;
            }
            Options.Add(option);
        }
        return Options;
    }

    // Worksheet Access

    /// <summary>Returns true if IconSets is valid, otherwise false</summary>
    internal bool HasWorksheet()
    {
        // A worksheet with no workbook icon sets counts as having no worksheet for the picker.
        return GetIconSets() != null;
    }

    /// <summary>Returns the icon sets of the worksheet's workbook, or null when there is no worksheet</summary>
    internal IIconSets GetIconSets()
    {
        return GetWorksheet() == null ? null : GetWorksheet().Workbook.IconSets;
    }

    /// <summary>Returns the worksheet the picker works with</summary>
    internal IWorksheet GetWorksheet()
    {
        return this.worksheet;
    }

    /// <summary>Sets the worksheet the picker works with</summary>
    internal void SetWorksheet(IWorksheet worksheet)
    {
        this.worksheet = worksheet;
    }

    // Navigation

    /// <summary>Computes the item index reached when moving from the specified index within the grid</summary>
    /// <param name="index">Index of the current item</param>
    /// <param name="horizontalIncrement">True to move horizontally</param>
    /// <param name="verticalIncrement">True to move vertically</param>
    /// <returns>Returns the adjusted item index</returns>
    internal override int ComputeItemIndex(int index, bool horizontalIncrement, bool verticalIncrement)
    {
        // Navigation relies on the same 10 by 2 grid as the layout, so changing the layout without
        // these constants breaks arrow-key movement.
        return ContextMenuHelper.GetAdjustedIndex(index, GridRows, GridColumns, horizontalIncrement, verticalIncrement);
    }
}
