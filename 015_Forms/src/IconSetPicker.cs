/*
 * Provides a picker control for conditional formatting icon sets and the item source behind it.
 * The control creates an IconSetGallery through CreatePicker, keeps a reference to it and forwards
 * the worksheet to it, so Worksheet can only be used after CreatePicker has run. The gallery lays
 * out a fixed list of twenty icon sets in two columns and ten rows. The control's default size is
 * computed once to fit exactly that grid. Selection is read and written as IconSet values rather
 * than items.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Text;
using System.Drawing.Imaging;
using SpreadsheetGear;

/// <summary>
/// Implements a picker for conditional formatting icon sets.
/// </summary>
internal class IconSetPicker : ChangeNotifier<IconSetItem>
{
  //*************************************************************************
  // Internal Methods
  //*************************************************************************
  internal override IItemSource<IconSetItem> CreatePicker()
  {
    // The reference is kept because Worksheet reads and writes through it.
    return this.gallery = new IconSetGallery();
  }

  //*************************************************************************
  // Internal Properties
  //*************************************************************************
  internal IWorksheet Worksheet
  {
    get { return this.gallery.Worksheet; }
    set 
    { 
      // Invalidate runs only when the worksheet actually changes, so assigning the same one again
      // does nothing.
      if (this.Worksheet != value)
      {
        this.gallery.Worksheet = value;
        this.Invalidate();
      }
    }
  }

  internal IconSet SelectedIconSet
  {
    get
    {
      IconSetItem item = this.SelectedItem;
      // With no selection the getter returns the cast value -1 instead of an item's set.
      if (item == null)
        return (IconSet)(-1);
      return item.IconSet;
    }

    set
    {
      // Each of the twenty gallery items holds a different icon set, so at most one item matches
      // the predicate.
      base.SelectItem(
        delegate(IconSetItem item) { return item.IconSet == value; });
    }
  }

  //*************************************************************************
  // Protected Properties
  //*************************************************************************
  protected override Size DefaultSize
  {
    get 
    {
      return IconSetGallery.gallerySize;
    }
  }

  //*************************************************************************
  // Private Properties
  //*************************************************************************
  private IconSetItem SelectedItem
  {
    get
    {
      return this.GetSelectedItem();
    }
  }

  //*************************************************************************
  // Private Fields
  //*************************************************************************
  IconSetGallery gallery;
}

/// <summary>
/// Supplies the items of the conditional formatting icon set picker.
/// </summary>
internal class IconSetGallery : IItemSource<IconSetItem>
{
  //*************************************************************************
  // Static Constructor
  //*************************************************************************
  static IconSetGallery()
  {
    // Two button widths by ten button heights, plus a margin on each side, is exactly enough room
    // for the twenty items laid out two per row.
    gallerySize = new Size(
      PickerLayout.IconSetsPickerButtonWidth * 2 + PickerLayout.DefaultPickerMargin * 2,
      PickerLayout.IconSetsPickerButtonHeight * 10 + PickerLayout.DefaultPickerMargin * 2);
  }

  //*************************************************************************
  // Internal Methods
  //*************************************************************************
  // Returns our icon set items.
  internal override List<IconSetItem> CreateIconItems()
  {
    List<IconSetItem> result = new List<IconSetItem>(20);
    int x = PickerLayout.DefaultPickerMargin, y = PickerLayout.DefaultPickerMargin;
    int col = 0, row = 0;

    for (int i = 0; i < 20; ++i)
    {
      IconSet iconSet;

      // The default arm covers index 0, so each index from 0 to 19 maps to a distinct set: ten
      // three-icon, five four-icon and five five-icon sets.
      switch (i)
      {
        // 3 icons
        default: iconSet = IconSet.ThreeArrows; break;
        case 1: iconSet = IconSet.ThreeArrowsGray; break;
        case 2: iconSet = IconSet.ThreeTrafficLights1; break;
        case 3: iconSet = IconSet.ThreeTrafficLights2; break;
        case 4: iconSet = IconSet.ThreeSigns; break;
        case 5: iconSet = IconSet.ThreeTriangles; break;
        case 6: iconSet = IconSet.ThreeSymbols; break;
        case 7: iconSet = IconSet.ThreeSymbols2; break;
        case 8: iconSet = IconSet.ThreeFlags; break;
        case 9: iconSet = IconSet.ThreeStars; break;

        // 4 icons
        case 10: iconSet = IconSet.FourArrows; break;
        case 11: iconSet = IconSet.FourArrowsGray; break;
        case 12: iconSet = IconSet.FourTrafficLights; break;
        case 13: iconSet = IconSet.FourRedToBlack; break;
        case 14: iconSet = IconSet.FourCRV; break;

        // 5 icons
        case 15: iconSet = IconSet.FiveCRV; break;
        case 16: iconSet = IconSet.FiveArrows; break;
        case 17: iconSet = IconSet.FiveArrowsGray; break;
        case 18: iconSet = IconSet.FiveQuarters; break;
        case 19: iconSet = IconSet.FiveBoxes; break;
      }

      IconSetItem item = new IconSetItem(this, i, iconSet);
      // Item i sits at column i % 2 and row i / 2. Index 13, for example, is at x = margin + one
      // width and y = margin + six heights.
      item.Bounds = new Rectangle(
        x, 
        y,
        PickerLayout.IconSetsPickerButtonWidth, 
        PickerLayout.IconSetsPickerButtonHeight);

      x += PickerLayout.IconSetsPickerButtonWidth;
      ++col;
      if (col >= 2)
      {
        col = 0;
        x = PickerLayout.DefaultPickerMargin;
        y += PickerLayout.IconSetsPickerButtonHeight;
        ++row;
      }

      result.Add(item);
    }

    return result; 
  }

  internal bool HasIconSets
  {
    get
    {
      // This is true only when a worksheet is set and its workbook reports a non-null IconSets
      // collection.
      return this.IconSets != null;
    }
  }

  internal IIconSets IconSets
  {
    get
    {
      // Without a worksheet there is no workbook to ask, so null is returned instead.
      if (this.Worksheet == null)
        return null;
      return this.Worksheet.Workbook.IconSets;
    }
  }

  internal IWorksheet Worksheet
  {
    get
    {
      return this.worksheet;
    }

    set
    {
      this.worksheet = value;
    }
  }

  internal override int NavigateIndex(
    int currentIndex, 
    bool key_down, 
    bool looping)
  {
    // The grid is always full, 10 rows by 2 columns matching the 20 items, so unlike IconPicker no
    // clamping of the result is done here.
    return PickerLayout.AdjustForKeyboardDirection(
      currentIndex, 
      10, 
      2, 
      key_down, 
      looping);
  }

  //*************************************************************************
  // Fields
  //*************************************************************************
  internal static readonly Size gallerySize;
  IWorksheet worksheet;
}
