/*
 * Lays out up to 96 conditional formatting icons in a grid of at most six columns and maps
 * keyboard navigation onto that grid. The icon list is built lazily with three default arrows.
 * Assigning a new list recomputes PickerSize from Columns and RowCount and then resets the base
 * item source. CreateIconItems places icons row by row, and NavigateIndex keeps moves inside the
 * possibly partial last row.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;
using SpreadsheetGear;
using Icon = SpreadsheetGear.Icon;

/// <summary>
/// Implements a picker for conditional formatting icons.
/// </summary>
internal class IconPicker : IItemSource<IconItem>
{
  internal IconPicker() : base()
  {
    // Reading Columns here forces the lazy default list, so a new picker starts three buttons wide
    // and one row high.
    this.UpdateSize();
  }

  //*************************************************************************
  // Internal Properties
  //*************************************************************************

  internal int Columns { get { return Math.Min(this.ItemCount, 6); } }
  /// <summary>
  /// Icons past the 96th are neither laid out nor reachable, and with six columns the grid never
  /// exceeds 16 rows.
  /// </summary>
  internal int ItemCount { get { return Math.Min(this.Icons.Count, 96); } }

  /// <summary>
  /// Gets and sets the list of icons displayed in the picker.
  /// </summary>
  /// 
  internal List<Icon> Icons
  {
    get 
    { 
      // A null list, including one assigned through the setter, is replaced by the three default
      // arrows on the next read.
      if (this.icons == null)
      {
        this.icons = new List<Icon>(3);
        this.icons.Add(Icon.GreenUpArrow);
        this.icons.Add(Icon.YellowSideArrow);
        this.icons.Add(Icon.RedDownArrow);
      }
      return this.icons;
    }

    set 
    { 
      this.icons = value;
      // Size is recomputed before base.Reset, so PickerSize already matches the new list when the
      // reset runs.
      this.UpdateSize();
      base.Reset();
    }
  }

  internal int RowCount
  {
    get
    {
      int totalItems = this.ItemCount;
      int columns = this.Columns;
      // Ceiling division: 7 items in 6 columns gives 1 plus a partial row, so 2 rows. An empty
      // list makes Columns zero and has no rows.
      if (columns == 0)
        return 0;
      int result = totalItems / columns;
      if (totalItems % columns > 0)
        ++result;
      return result;
    }
  }

  internal Size PickerSize { get { return this.pickerSize; } }
  internal IWorksheet Worksheet { get { return this.worksheet; } set { this.worksheet = value; } }

  //*************************************************************************
  // Internal Methods
  //*************************************************************************

  // Overridden so that we can orient the items into columns
  internal override List<IconItem> CreateIconItems()
  {
    List<IconItem> result = new List<IconItem>(this.ItemCount);
    int x = PickerLayout.DefaultPickerMargin, y = PickerLayout.DefaultPickerMargin;
    int col = 0, row = 0;

    int rows = this.RowCount;
    int columns = this.Columns; 

    for (int i = 0; i < this.ItemCount; ++i)
    {
      // Items fill each row left to right, and after the last column x returns to the margin and y
      // drops one button. With 7 icons, index 6 lands at the margin on the second row.
      IconItem item = new IconItem(this, i, this.Icons[i]);
      item.Bounds = new Rectangle(
        x, 
        y,
        PickerLayout.IconPickerButtonSize, 
        PickerLayout.IconPickerButtonSize);

      x += PickerLayout.IconPickerButtonSize;
      ++col;
      if (col >= columns)
      {
        col = 0;
        x = PickerLayout.DefaultPickerMargin;
        y += PickerLayout.IconPickerButtonSize;
        ++row;
      }

      result.Add(item);
    }

    return result; 
  }

  internal override int NavigateIndex(
    int currentIndex, 
    bool key_down, 
    bool looping)
  {
    currentIndex = PickerLayout.AdjustForKeyboardDirection(
      currentIndex, 
      this.RowCount, 
      this.Columns, 
      key_down, 
      looping);

    // The last row may be partial, so an adjusted index past the final item is clamped to it, or
    // wrapped to 0 when looping. With 7 icons, anything above 6 becomes 6, or 0 when looping.
    int count = this.ItemCount - 1;
    if (currentIndex > count)
      currentIndex = looping ? 0 : count;
    return currentIndex;
  }

  //*************************************************************************
  // Private Methods
  //*************************************************************************

  // Resize everything to fit the current set of visible items
  private void UpdateSize()
  {
    // Each dimension is a button count plus a margin on each side, so the default three icons give
    // three buttons by one.
    Size pickerSize = new Size(
      PickerLayout.IconPickerButtonSize * Columns
      + PickerLayout.DefaultPickerMargin * 2,
      PickerLayout.IconPickerButtonSize * RowCount
      + PickerLayout.DefaultPickerMargin * 2);

    this.pickerSize = pickerSize;
  }

  //*************************************************************************
  // Private Fields
  //*************************************************************************

  List<Icon> icons;
  Size pickerSize;
  IWorksheet worksheet;
}
