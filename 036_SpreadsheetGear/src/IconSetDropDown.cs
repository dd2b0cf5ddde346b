/*
 * Drop-down list backed by an IconSetGallery and sized to the gallery's fixed grid; it maps the
 * selected item to an IconSet value and selects an item by IconSet.
 */
using SpreadsheetGear;

using System.Drawing;

internal class IconSetDropDown : BindableWrapper<IconSetItem>
{
  public IconSetDropDown()
  {
  }

  internal override ItemHostBase<IconSetItem> CreatePicker()
  {
    // gallery is assigned only here, and Worksheet and SetWorksheet dereference it, so they need
    // this to have run first.
    return gallery = new IconSetGallery();
  }

  #region Internal Properties

  internal SpreadsheetGear.IWorksheet Worksheet()
  {
    return gallery.Worksheet();
  }

  internal void SetWorksheet(SpreadsheetGear.IWorksheet value)
  {
    if (this.Worksheet() != value)
    {
      gallery.SetWorksheet(value);
      this.Invalidate();
    }
  }

  internal SpreadsheetGear.IconSet SelectedIconSet()
  {
    IconSetItem item = this.SelectedItem();
    // No selection reads as IconSet.Custom, a value that none of the gallery's 20 items carries.
    if (item == null)
      return SpreadsheetGear.IconSet.Custom;
    else
      return item.IconSet();
  }

  internal void SelectIconSet(SpreadsheetGear.IconSet iconSet)
  {
    base.ᜀ(delegate(IconSetItem item) { return item.IconSet() == iconSet; });
  }

  #endregion

  #region Utility Methods

  IconSetItem SelectedItem()
  {
    return this.ᜍ();
  }
  #endregion

  #region Protected Properties

  protected override System.Drawing.Size DefaultSize
  {
    get
    {
      return IconSetGallery.GallerySize;
    }
  }

  #endregion

  #region Private Fields

  private IconSetGallery gallery;

  #endregion
}
