/*
 * Lays out a picker of colour swatches as a grid of buttons at most four columns wide and reports
 * its pixel size. The colour list drives everything: ItemCount, ColumnCount and RowCount are
 * derived from it on each read. CalculateSize caches the size, so it runs at construction and
 * whenever Colors is replaced. CreateButtons places one button per item, and NextIndex keeps
 * keyboard moves inside the item range.
 */
using System;
using System.Collections.Generic;
using SpreadsheetGear;
using System.Drawing;

internal class FillColorPicker : IItemSource<PickerButton>
{
    #region Construction

    internal FillColorPicker()
    {
        this.CalculateSize();
    }

    #endregion

    #region Methods

    internal int ColumnCount
    {
        get
        {
            // With fewer than four items the grid is one row as wide as the item count.
            return Math.Min(this.ItemCount, 4);
        }
    }

    internal int ItemCount
    {
        get
        {
            // Colours beyond the 64th get no button and are not counted in the layout.
            return Math.Min(this.Colors.Count, 64);
        }
    }

    internal List<ColorSwatch> Colors
    {
        get
        {
            // Lazily supplies red, green and blue, so assigning null brings back these defaults on
            // the next read.
            if (_colors == null)
            {
                _colors = new List<ColorSwatch>(3);
                _colors.Add(new ColorSwatch(SpreadsheetGear.Colors.Red));
                _colors.Add(new ColorSwatch(SpreadsheetGear.Colors.Green));
                _colors.Add(new ColorSwatch(SpreadsheetGear.Colors.Blue));
            }
            return _colors;
        }
        set
        {
            _colors = value;
            // The cached size is recalculated before listeners hear that the selection area
            // changed, so they can read the new PickerSize.
            this.CalculateSize();
            OnSelectionRectDirty();
        }
    }

    internal int RowCount
    {
        get
        {
            int i = this.ItemCount;
            int cols = this.ColumnCount;
            // An empty list gives zero columns, and this return avoids dividing by zero.
            if (cols == 0)
                return 0;
            // Rounds up: 5 items in 4 columns gives 1 row plus 1 for the remainder, so 2 rows.
            int rows = i / cols;
            if (i % cols > 0)
                rows++;
            return rows;
        }
    }
    internal Size PickerSize
    {
        get
        {
            return _size;
        }
    }
    internal IWorksheet Worksheet
    {
        get
        {
            return _worksheet;
        }
        set
        {
            _worksheet = value;
        }
    }
    #endregion

    #region Overrides

    internal override List<PickerButton> CreateButtons()
    {
        List<PickerButton> options = new List<PickerButton>(this.ItemCount);
        int x = PickerLayout.DefaultPickerMargin;
        int y = PickerLayout.DefaultPickerMargin;
        int col = 0;
        int row = 0;
        int totalRows = this.RowCount;
        int totalCols = this.ColumnCount;
        for (int i = 0; i < this.ItemCount; i++)
        {
            PickerButton button = new PickerButton(this, i, this.Colors[i]);
            button.Bounds = new Rectangle(x, y, PickerLayout.FillPickerButtonWidth, PickerLayout.FillPickerButtonHeight);

            x += PickerLayout.FillPickerButtonWidth;
            col++;
            // After the last column, x returns to the left margin and y moves down one button
            // height, filling row by row.
            if (col >= totalCols)
            {
                col = 0;
                x = PickerLayout.DefaultPickerMargin;
                y += PickerLayout.FillPickerButtonHeight;
                row++;
            }
            options.Add(button);
        }
        return options;
    }

    internal override int NextIndex(int index, bool wrapAround, bool wrapDirectionRight)
    {
        index = PickerLayout.GridIndexToValidIndex(
            index, 
            this.RowCount,
            this.ColumnCount,
            wrapAround,
            wrapDirectionRight);

        int optionCount = this.ItemCount - 1;
        // The last row may be partly empty, so an index landing past the last item wraps to the
        // first item when moving right and otherwise clamps to the last.
        if (index > optionCount)
        {
            index = wrapDirectionRight ? 0 : optionCount;
        }
        return index;
    }

    #endregion

    #region Implementation

    private void CalculateSize()
    {
        // Default three colours give 3 button widths by 1 button height, plus a margin on each
        // side.
        _size = new Size(PickerLayout.FillPickerButtonWidth * this.ColumnCount + PickerLayout.DefaultPickerMargin * 2, PickerLayout.FillPickerButtonHeight * this.RowCount + PickerLayout.DefaultPickerMargin * 2);
    }

    #endregion

    #region Members

    Size _size;        
    List<ColorSwatch> _colors;
    IWorksheet _worksheet;

    #endregion
}
