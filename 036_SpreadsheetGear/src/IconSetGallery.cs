/*
 * A fixed gallery of 20 icon sets laid out as 10 rows of 2 buttons. Items are built in index
 * order, each with its own rectangle, and the gallery size is a static value that matches this
 * grid. A worksheet set from outside supplies, through its workbook, the icon set definitions the
 * items draw from; without one, HasWorksheet is false.
 */
using System.Collections.Generic;
using SpreadsheetGear;

using System.Drawing;

internal class IconSetGallery : ItemHostBase<IconSetItem>
{
  #region Constants

  private const int GalleryRows = 10;
  private const int GalleryColumns = 2;
  private const int GalleryItemCount = 20;

  #endregion

  #region Static Fields

  internal static readonly System.Drawing.Size GallerySize;

  #endregion

  static IconSetGallery()
  {
    // The width is two button widths plus a margin on each side, and the height is ten button
    // heights plus the margins, matching the layout in CreateItems.
    GallerySize = new System.Drawing.Size(SpreadsheetUiHelpers.IconSetsPickerButtonWidth * 2 + SpreadsheetUiHelpers.DefaultPickerMargin * 2, SpreadsheetUiHelpers.IconSetsPickerButtonHeight * 10 + SpreadsheetUiHelpers.DefaultPickerMargin * 2);
  }

  #region Private Fields

  private SpreadsheetGear.IWorksheet worksheet;

  #endregion

  #region Overrides

  internal override List<IconSetItem> CreateItems()
  {
    List<IconSetItem> items = new List<IconSetItem>(20);
    int x = SpreadsheetUiHelpers.DefaultPickerMargin, y = SpreadsheetUiHelpers.DefaultPickerMargin, column = 0, row = 0;
    for (int i = 0; i < 20; ++i)
    {
      SpreadsheetGear.IconSet iconSet;
      switch (i)
      {
        // Index 0 falls to the default branch and gets ThreeArrows. Indices 1 to 19 take the
        // listed cases: the Three sets up to 9, then the Four sets at 10 to 14 and the Five sets
        // at 15 to 19.
        default:
          iconSet = SpreadsheetGear.IconSet.ThreeArrows;
          break;
        case 1:
          iconSet = SpreadsheetGear.IconSet.ThreeArrowsGray;
          break;
        case 2:
          iconSet = SpreadsheetGear.IconSet.ThreeTrafficLights1;
          break;
        case 3:
          iconSet = SpreadsheetGear.IconSet.ThreeTrafficLights2;
          break;
        case 4:
          iconSet = SpreadsheetGear.IconSet.ThreeSigns;
          break;
        case 5:
          iconSet = SpreadsheetGear.IconSet.ThreeTriangles;
          break;
        case 6:
          iconSet = SpreadsheetGear.IconSet.ThreeSymbols;
          break;
        case 7:
          iconSet = SpreadsheetGear.IconSet.ThreeSymbols2;
          break;
        case 8:
          iconSet = SpreadsheetGear.IconSet.ThreeFlags;
          break;
        case 9:
          iconSet = SpreadsheetGear.IconSet.ThreeStars;
          break;
        case 10:
          iconSet = SpreadsheetGear.IconSet.FourArrows;
          break;
        case 11:
          iconSet = SpreadsheetGear.IconSet.FourArrowsGray;
          break;
        case 12:
          iconSet = SpreadsheetGear.IconSet.FourTrafficLights;
          break;
        case 13:
          iconSet = SpreadsheetGear.IconSet.FourRedToBlack;
          break;
        case 14:
          iconSet = SpreadsheetGear.IconSet.FourCRV;
          break;
        case 15:
          iconSet = SpreadsheetGear.IconSet.FiveCRV;
          break;
        case 16:
          iconSet = SpreadsheetGear.IconSet.FiveArrows;
          break;
        case 17:
          iconSet = SpreadsheetGear.IconSet.FiveArrowsGray;
          break;
        case 18:
          iconSet = SpreadsheetGear.IconSet.FiveQuarters;
          break;
        case 19:
          iconSet = SpreadsheetGear.IconSet.FiveBoxes;
          break;
      }

      IconSetItem item = new IconSetItem(this, i, iconSet);
      item.ᜀ(new Rectangle(x, y, SpreadsheetUiHelpers.IconSetsPickerButtonWidth, SpreadsheetUiHelpers.IconSetsPickerButtonHeight));
      x += SpreadsheetUiHelpers.IconSetsPickerButtonWidth;
      ++column;
      // With two per row, item i lands at column i % 2 and row i / 2; item 5 sits at x = margin
      // plus one button width and y = margin plus two button heights.
      if (column >= 2)
      {
        column = 0;
        x = SpreadsheetUiHelpers.DefaultPickerMargin;
        y += SpreadsheetUiHelpers.IconSetsPickerButtonHeight;
        ++row;
      }
      items.Add(item);
    }
    return items;
  }

  internal bool HasWorksheet()
  {
    return this.IconSets() != null;
  }

  internal SpreadsheetGear.IIconSets IconSets()
  {
    // Without a worksheet there is no workbook to read icon set definitions from, so null is
    // returned and HasWorksheet reports false.
    if (this.Worksheet() == null)
      return null;
    else
      return this.Worksheet().Workbook.IconSets;
  }

  internal SpreadsheetGear.IWorksheet Worksheet()
  {
    return this.worksheet;
  }

  internal void SetWorksheet(SpreadsheetGear.IWorksheet value)
  {
    this.worksheet = value;
  }

  internal override int NavigateIndex(int index, bool vertical, bool wrap)
  {
    // All 20 items fill the 10 by 2 grid exactly, so unlike IconPicker no clamp past the last item
    // is applied.
    return SpreadsheetUiHelpers.ᜀ(index, 10, 2, vertical, wrap);
  }

  #endregion
}
