/*
 * Lays out fill color swatches in a grid of at most four columns and 64 items. The color list
 * defaults lazily to red, green and blue. The grid size is cached in a field and recomputed only
 * in the constructor and in SetColors, after which ᜍ is called. CreateItems and GetNextIndex
 * derive their layout and navigation from the same column and row counts. The worksheet is stored
 * here for the items to use when they paint.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Drawing;
using System.Drawing.Design;
using System.Windows.Forms.Design;
using System.Windows.Forms.Design.Behavior;
using System.Windows.Forms;

using SpreadsheetGear;

// For internal use only.
internal class FillPicker : ItemHostBase<FillItem>
{
    // Fields
    private List<FillColor> colors;
    /// <summary>
    /// This cached size is refreshed only by UpdateGridSize, so changing the list returned by
    /// Colors() without calling SetColors leaves it out of date.
    /// </summary>
    private Size gridSize;
    private const int MaxColumnCount = 4;
    private const int MaxItemCount = 64;
    private global::SpreadsheetGear.IWorksheet worksheet;

    // Methods
    internal FillPicker()
    {
        this.UpdateGridSize();
    }

    // Properties
    [System.Runtime.CompilerServices.SpecialName]
    internal int ColumnCount()
    {
        // For example, 3 colors give 3 columns and 10 colors give 4.
        return System.Math.Min(this.ItemCount(), 4);
    }

    [System.Runtime.CompilerServices.SpecialName]
    internal int ItemCount()
    {
        // Colors past the 64th are never laid out or shown.
        return System.Math.Min(this.Colors().Count, 64);
    }

    [System.Runtime.CompilerServices.SpecialName]
    internal System.Collections.Generic.List<FillColor> Colors()
    {
        if (this.colors == null)
        {
            // The defaults are created on first read, including after SetColors(null).
            this.colors = new System.Collections.Generic.List<FillColor>(3);
            this.colors.Add(new FillColor(global::SpreadsheetGear.Colors.Red));
            this.colors.Add(new FillColor(global::SpreadsheetGear.Colors.Green));
            this.colors.Add(new FillColor(global::SpreadsheetGear.Colors.Blue));
        }
        return this.colors;
    }

    [System.Runtime.CompilerServices.SpecialName]
    internal void SetColors(System.Collections.Generic.List<FillColor> colors)
    {
        // The list is stored as passed; the grid size is recomputed before ᜍ is called.
        this.colors = colors;
        this.UpdateGridSize();
        this.ᜍ();
    }

    [System.Runtime.CompilerServices.SpecialName]
    internal int RowCount()
    {
        int num = this.ItemCount();
        int num2 = this.ColumnCount();
        // Zero columns happens only when there are no colors, and returning 0 avoids dividing by
        // zero.
        if (num2 == 0)
        {
            return 0;
        }
        // This is a ceiling division: 10 items in 4 columns give 10 / 4 = 2 with remainder 2, so 3
        // rows.
        int val = num / num2;
        if ((num % num2) > 0)
        {
            val++;
        }
        return val;
    }

    [System.Runtime.CompilerServices.SpecialName]
    internal System.Drawing.Size GridSize()
    {
        return this.gridSize;
    }

    [System.Runtime.CompilerServices.SpecialName]
    internal global::SpreadsheetGear.IWorksheet Worksheet()
    {
        return this.worksheet;
    }

    [System.Runtime.CompilerServices.SpecialName]
    internal void SetWorksheet(global::SpreadsheetGear.IWorksheet worksheet)
    {
        this.worksheet = worksheet;
    }

    internal override System.Collections.Generic.List<FillItem> CreateItems()
    {
        List<FillItem> list = new List<FillItem>(this.ItemCount());
        int num = SpreadsheetUiHelpers.DefaultPickerMargin;
        int num2 = SpreadsheetUiHelpers.DefaultPickerMargin;
        int num3 = 0;
        this.RowCount();
        int num5 = this.ColumnCount();

        for (int i = 0; i < this.ItemCount(); i++)
        {
            FillItem item = new FillItem(this, i, this.Colors()[i]);

            item.ᜀ(new Rectangle(num, num2, SpreadsheetUiHelpers.FillPickerButtonWidth, SpreadsheetUiHelpers.FillPickerButtonHeight));
            num += SpreadsheetUiHelpers.FillPickerButtonWidth;
            num3++;
            // A row ends after num5 items; with 4 columns, items 0 to 3 form the first row and
            // item 4 starts again at the left margin one button lower.
            if (num3 >= num5)
            {
                num3 = 0;
                num = SpreadsheetUiHelpers.DefaultPickerMargin;
                num2 += SpreadsheetUiHelpers.FillPickerButtonHeight;
            }
            list.Add(item);
        }
        return list;
    }

    internal override int GetNextIndex(int index, bool forward, bool wrap)
    {
        index = SpreadsheetUiHelpers.ᜀ(index, this.RowCount(), this.ColumnCount(), forward, wrap);
        int num = this.ItemCount() - 1;
        // The last row may be only partly filled, so the helper can return a cell with no item;
        // for example, 10 items in 4 columns give 12 cells, and index 11 becomes 9, or 0 when
        // wrapping.
        if (index > num)
        {
            index = wrap ? 0 : num;
        }
        return index;
    }

    private void UpdateGridSize()
    {
        // For example, 10 colors give 4 columns and 3 rows, so the size is 4 button widths and 3
        // button heights, each plus two margins.
        this.gridSize = new Size(SpreadsheetUiHelpers.FillPickerButtonWidth * this.ColumnCount() + SpreadsheetUiHelpers.DefaultPickerMargin * 2,
                                 SpreadsheetUiHelpers.FillPickerButtonHeight * this.RowCount() + SpreadsheetUiHelpers.DefaultPickerMargin * 2);
    }
}
