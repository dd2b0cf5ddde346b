/*
 * A drop-down button whose list is an IconSetDropDown; the worksheet and selected icon set are
 * read from and written to that drop-down, and the face shows "Custom" when the selection reads as
 * Custom.
 */
using System.Windows.Forms;
using SpreadsheetGear;

using System.Drawing;

internal class IconSetComboBox : ButtonWrapperBase<IconSetItem>
{
  public IconSetComboBox()
  {
  }

  internal override bool HasDropDown()
  {
    return true;
  }

  internal override BindableWrapper<IconSetItem> CreateDropDown()
  {
    // The field is set only here, so the worksheet and icon set accessors need this to have run
    // first.
    return dropDown = new IconSetDropDown();
  }

  #region Internal Properties

  internal IconSetDropDown DropDown()
  {
    return dropDown;
  }

  internal SpreadsheetGear.IWorksheet Worksheet()
  {
    return dropDown.Worksheet();
  }

  internal void SetWorksheet(SpreadsheetGear.IWorksheet value)
  {
    if (this.Worksheet() != value)
    {
      dropDown.SetWorksheet(value);
      this.Invalidate();
    }
  }

  internal SpreadsheetGear.IconSet IconSet()
  {
    return this.DropDown().SelectedIconSet();
  }

  internal void SetIconSet(SpreadsheetGear.IconSet value)
  {
    this.DropDown().SelectIconSet(value);
  }

  #endregion

  #region Overrides

  protected override void DrawContent(System.Drawing.Graphics graphics, System.Drawing.Rectangle bounds, bool enabled)
  {
    // SelectedIconSet reports Custom when no item is selected, so the face shows that text instead
    // of the base drawing.
    if (this.IconSet() == SpreadsheetGear.IconSet.Custom)
    {
      SpreadsheetUiHelpers.ᜀ(graphics, System.Drawing.FontStyle.Regular, bounds, "Custom", enabled);
      return;
    }
    base.DrawContent(graphics, bounds, enabled);
  }

  #endregion

  #region Private Fields

  private IconSetDropDown dropDown;

  #endregion
}
