/*
 * Draws one picker item as an icon scaled to its row, and it has no text label. DrawContent
 * records the item rectangle as the icon bounds, and IIconStyle reads it back through ISource
 * together with centered alignment and the default render kind. Nothing is drawn when the picker
 * has no worksheet or the item's icon is the value cast from -1.
 */
using System.Drawing;
using ms=System.Windows.Forms;
using Microsoft.Win32;

using sd=System.Drawing;
using sm=SpreadsheetGear;
using SpreadsheetGear.Drawing;
using System.Runtime.CompilerServices;
using SpreadsheetGear.Windows.Forms;

/// <summary>
/// A class that draws the icon of this item, or nothing when
/// no icon is set.
/// </summary>
class IconItem : ItemFrame, IIconStyle.ISource
{
  IconPicker picker;
  sm.Icon icon;
  ColorRect iconBounds;

  internal IconItem(IconPicker picker, int index, sm.Icon icon) : base(index)
  {
    this.picker = picker;
    this.icon = icon;
  }

  internal sm.Icon GetIcon()
  {
    return this.icon;
  }

  internal sm.IWorksheet GetWorksheet()
  {
    return (sm.IWorksheet)this.picker.Worksheet;
  }

  internal override string Label
  {
    get
    {
      // An empty label, so the item contributes no text.
      return string.Empty;
    }
  }

  internal override void DrawContent(sd.Graphics graphics, sd.Rectangle rect,
      bool selected, bool focused)
  {
    sm.IWorksheet worksheet = this.picker.Worksheet;
    if (worksheet == null)
      return;
    sm.Icon currentIcon = this.GetIcon();
    // This -1 value is the same one the list hosts return when no item is selected.
    if (currentIcon == unchecked((sm.Icon)(-1)))
      return;
    GraphicsScope scope = PickerLayout.CreateGraphicsScope(graphics, worksheet);
    try
    {
      IIconStyle style = new IIconStyle(this);
      int x = rect.X;
      int y = rect.Y;
      int width = rect.Width;
      int height = rect.Height;
      // The size is 75 percent of the row height, truncated, plus the scaled value of 24; with
      // Scale(24) returning 24, a 32-pixel row gives 24 + 24 = 48.
      int iconSize = (int)((double)height * 75 / 100) + ((GraphicsContext)scope).GetScaler().Scale(24);
      // The bounds are stored before Prepare, so GetBounds through ISource returns this rectangle
      // while the icon is drawn.
      this.SetIconBounds(new ColorRect(x, y, width, height));
      ((IFocusHost)style).Prepare();
      style.DrawIcon((GraphicsContext)scope, currentIcon, iconSize);
      ((IFocusHost)style).Finish((GraphicsContext)scope);
    }
    finally
    {
      // The graphics scope is disposed even if drawing throws.
      scope.Dispose();
    }
  }

  ColorRect GetIconBounds()
  {
    return this.iconBounds;
  }

  void SetIconBounds(ColorRect bounds)
  {
    this.iconBounds = bounds;
  }

  IIconStyle.RenderKind IIconStyle.ISource.GetRenderKind()
  {
    return IIconStyle.RenderKind.Default;
  }

  ColorRect IIconStyle.ISource.GetBounds()
  {
    return this.GetIconBounds();
  }

  /// <summary>
  /// Used for the editor icon rendering; always HAlignCenter.
  /// </summary>
  sm.HAlign IIconStyle.ISource.GetHAlign()
  {
    return sm.HAlign.Center;
  }

  /// <summary>
  /// Used for the editor icon rendering; always VAlignCenter.
  /// </summary>
  sm.VAlign IIconStyle.ISource.GetVAlign()
  {
    return sm.VAlign.Center;
  }
}
