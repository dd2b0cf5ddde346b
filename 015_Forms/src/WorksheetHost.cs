/*
 * Hosts a list of icon picker items over an IconPickerList bound to a worksheet. Its size is a
 * fixed default, and a changed worksheet repaints the control. An icon is selected by value, and
 * the value cast from -1 means no selection.
 */
using System.Drawing;
using ms=System.Windows.Forms;
using Microsoft.Win32;

using sd=System.Drawing;
using sm=SpreadsheetGear;
using SpreadsheetGear.Drawing;
using System.Runtime.CompilerServices;

/// <summary>
/// Custom drop-down used for the IconEditor.
/// </summary>
class WorksheetHost : ChangeNotifier<IconPickerItem>
{
  IconPickerList iconList;

  public WorksheetHost()
  {
  }

  internal override IItemSource<IconPickerItem> CreateStore()
  {
    // Each call creates a new list and keeps it in iconList, which the worksheet and icon members
    // then use.
    return this.iconList = new IconPickerList();
  }

  internal sm.IWorksheet GetWorksheet()
  {
    return this.iconList.Worksheet;
  }

  internal void SetWorksheet(sm.IWorksheet worksheet)
  {
    // A call with the worksheet already set does nothing, so no repaint happens.
    if (this.GetWorksheet() == worksheet)
      return;
    this.iconList.SetWorksheet(worksheet);
    this.Invalidate();
  }

  internal sm.Icon GetIcon()
  {
    IconPickerItem item = this.GetSelectedPickerItem();
    if (item == null)
      return unchecked((sm.Icon)(-1));
    return item.GetIcon();
  }

  internal void SetIcon(sm.Icon icon)
  {
    this.SelectWhere((IconPickerItem item) => item.GetIcon() == icon);
  }

  protected override sd.Size DefaultSize
  {
    get
    {
      // The size comes from a static default, so no list needs to exist before it is read.
      return IconPickerList.DefaultPickerSize;
    }
  }

  IconPickerItem GetSelectedPickerItem()
  {
    return this.GetCurrentItem();
  }
}
