/*
 * Lays out a grid of icon buttons, at most 6 across and 96 in total, from an icon list that
 * defaults to three arrow icons. The item count gives the columns and rows, and those give the
 * picker size. CreateItems places each item left to right, starting a new row at the column count.
 * Setting a new list recomputes the size before calling ᜍ.
 */
using System;
using System.Collections.Generic;
using SpreadsheetGear;

using System.Drawing;

internal class IconPicker : ItemHostBase<IconPickerItem>
{
  internal IconPicker()
  {
    this.UpdatePickerSize();
  }

  #region Internal Properties

  internal int Columns()
  {
    return Math.Min(this.ItemCount(), MaxColumns);
  }

  internal int ItemCount()
  {
    return Math.Min(this.Icons().Count, 96);
  }

  internal List<SpreadsheetGear.Icon> Icons()
  {
    // Built on first use, so passing null to SetIcons brings back the three-arrow default on the
    // next call.
    if (icons == null)
    {
      icons = new List<SpreadsheetGear.Icon>(3);
      icons.Add(SpreadsheetGear.Icon.GreenUpArrow);
      icons.Add(SpreadsheetGear.Icon.YellowSideArrow);
      icons.Add(SpreadsheetGear.Icon.RedDownArrow);
    }
    return icons;
  }

  internal void SetIcons(List<SpreadsheetGear.Icon> value)
  {
    icons = value;
    this.UpdatePickerSize();
    this.ᜍ();
  }

  internal int Rows()
  {
    int itemCount = this.ItemCount();
    int columns = this.Columns();
    // An empty list gives 0 columns; returning 0 here avoids dividing by zero, and the picker size
    // then reduces to the two margins.
    if (columns == 0)
      return 0;
    // Ceiling division: 14 icons over 6 columns give 2 full rows plus a partial one, so 3 rows.
    int rows = itemCount / columns;
    if (itemCount % columns > 0)
      rows++;
    return rows;
  }

  internal System.Drawing.Size PickerSize()
  {
    return pickerSize;
  }

  internal SpreadsheetGear.IWorksheet Worksheet()
  {
    return worksheet;
  }

  internal void SetWorksheet(SpreadsheetGear.IWorksheet value)
  {
    worksheet = value;
  }

  #endregion

  #region Private Methods

  private void UpdatePickerSize()
  {
    pickerSize = new System.Drawing.Size(SpreadsheetUiHelpers.IconPickerButtonSize * this.Columns() + SpreadsheetUiHelpers.DefaultPickerMargin * 2, SpreadsheetUiHelpers.IconPickerButtonSize * this.Rows() + SpreadsheetUiHelpers.DefaultPickerMargin * 2);
  }

  #endregion

  #region Private Fields

  private const int MaxColumns = 6;
  private const int MaxItems = 96;
  private List<SpreadsheetGear.Icon> icons;
  private System.Drawing.Size pickerSize;
  private SpreadsheetGear.IWorksheet worksheet;

  #endregion

  #region Overrides

  internal override List<IconPickerItem> CreateItems()
  {
    List<IconPickerItem> items = new List<IconPickerItem>(this.ItemCount());
    int x = SpreadsheetUiHelpers.DefaultPickerMargin, y = SpreadsheetUiHelpers.DefaultPickerMargin, column = 0, row = 0;
    this.Rows();
    int columns = this.Columns();
    for (int i = 0; i < this.ItemCount(); ++i)
    {
      IconPickerItem item = new IconPickerItem(this, i, this.Icons()[i]);
      item.ᜀ(new Rectangle(x, y, SpreadsheetUiHelpers.IconPickerButtonSize, SpreadsheetUiHelpers.IconPickerButtonSize));
      x += SpreadsheetUiHelpers.IconPickerButtonSize;
      ++column;
      if (column >= columns)
      {
        column = 0;
        x = SpreadsheetUiHelpers.DefaultPickerMargin;
        y += SpreadsheetUiHelpers.IconPickerButtonSize;
        ++row;
      }
      items.Add(item);
    }
    return items;
  }

  internal override int NavigateIndex(int index, bool vertical, bool wrap)
  {
    index = SpreadsheetUiHelpers.ᜀ(index, this.Rows(), this.Columns(), vertical, wrap);
    int lastIndex = this.ItemCount() - 1;
    // The grid can have empty cells after the last item; 14 items fill 14 of 18 cells, so an index
    // past 13 goes to 0 when wrapping or stays at 13.
    if (index > lastIndex)
      index = wrap ? 0 : lastIndex;
    return index;
  }

  #endregion
}
