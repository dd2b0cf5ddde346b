/*
 * A gallery button for one IconSet value. Its label is derived from the enum name, and its face
 * draws each icon of the set's definition, taken from the gallery worksheet's workbook, through
 * the cell renderer. The item also acts as the renderer's cell item, reporting its current slot
 * and centered alignment.
 */
using System;
using SpreadsheetGear;

using System.Drawing;

internal class IconSetItem : ItemButtonBase, CellRenderer2.ICellItem
{
  internal IconSetItem(IconSetGallery gallery, int index, SpreadsheetGear.IconSet iconSet) : base(index)
  {
    this.gallery = gallery;
    this.iconSet = iconSet;
  }

  internal SpreadsheetGear.IconSet IconSet()
  {
    return iconSet;
  }

  internal override string DisplayName()
  {
    var current = this.IconSet();
    var text = current.ToString();
    System.Text.StringBuilder builder = new System.Text.StringBuilder(text.Length);
    // Inserts a space before each uppercase letter after the first; digits get none, so
    // ThreeTrafficLights1 becomes "Three Traffic Lights1" before the trailing digit is removed
    // below.
    for (int i = 0; i < text.Length; ++i)
    {
      char character = text[i];
      if (i > 0 && char.IsUpper(character))
        builder.Append(" ");
      builder.Append(character);
    }
    current = this.IconSet();
    switch (current)
    {
      case SpreadsheetGear.IconSet.ThreeTrafficLights1:
      case SpreadsheetGear.IconSet.ThreeTrafficLights2:
      case SpreadsheetGear.IconSet.ThreeSymbols2:
        // Drops the trailing digit, so ThreeTrafficLights1 and ThreeTrafficLights2 both read
        // "Three Traffic Lights".
        builder.Remove(builder.Length - 1, 1);
        break;
      case SpreadsheetGear.IconSet.FourCRV:
      case SpreadsheetGear.IconSet.FiveCRV:
        // FourCRV first becomes "Four C R V", which this turns into "Four Ratings".
        builder.Replace("C R V", "Ratings");
        break;
      default:
        break;
    }

    return builder.ToString();
  }

  internal override void Draw(System.Drawing.Graphics graphics, System.Drawing.Rectangle bounds, bool selected, bool highlighted)
  {
    if (gallery.HasWorksheet())
    {
      using (RenderContext2 context = SpreadsheetUiHelpers.ᜀ(graphics, gallery.Worksheet()))
      {
        CellRenderer2 renderer = new CellRenderer2(this);
        SpreadsheetGear.IIconSet iconSetDefinition = gallery.IconSets()[this.IconSet()];
        int x = bounds.X + 1, y = bounds.Y;
        // Each slot is one fifth of the width, for example 20 pixels of a 100-pixel button, so a
        // five-icon set fills the button and a three-icon set uses the left three fifths.
        int width = (int)((bounds.Width) * 100 / 500.0);
        int height = bounds.Height;
        for (int i = 0; i < iconSetDefinition.Count; ++i)
        {
          var icon = (iconSetDefinition[i] as IconHolder).ᜁ();
          int size = (int)(height * 75 / 100.0) + context.njc().ᜈ(24);
          // The slot is set before the render calls for each icon, so the bounds this item reports
          // through ICellItem match the current slot.
          this.SetCellBounds(new CellRange(x, y, width, height));
          x += width;
          renderer.__n2867d8891449678317a1adea();
          renderer.ᜀ((Canvas2)context, icon, size);
          renderer.ᜅ(context);
        }
      }
    }
  }

  #region Utility Methods

  CellRange CellBounds()
  {
    return cellBounds;
  }
  void SetCellBounds(CellRange value)
  {
    cellBounds = value;
  }
  #endregion
  #region CellRenderer2.ICellItem Members

  CellRenderer2.CellKind CellRenderer2.ICellItem.ᜀ()
  {
    return CellRenderer2.CellKind.ᜀ;
  }

  CellRange CellRenderer2.ICellItem.ᜁ()
  {
    return this.CellBounds();
  }

  SpreadsheetGear.HAlign CellRenderer2.ICellItem.ᜂ()
  {
    return SpreadsheetGear.HAlign.Center;
  }

  SpreadsheetGear.VAlign CellRenderer2.ICellItem.ᜃ()
  {
    return SpreadsheetGear.VAlign.Center;
  }

  #endregion

  #region Private Fields

  private IconSetGallery gallery;
  private SpreadsheetGear.IconSet iconSet;
  private CellRange cellBounds;

  #endregion
}
