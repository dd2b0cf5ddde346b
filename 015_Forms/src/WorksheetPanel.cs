/*
 * Wraps a WorksheetHost as a drop-down that allows selection, forwarding worksheet and icon access
 * to it. Setting a different worksheet updates the host and repaints both the host and this panel.
 */
using System.Drawing;
using ms=System.Windows.Forms;
using Microsoft.Win32;
using SpreadsheetGear.Windows.Forms;

/// <summary>
/// Subclass of ButtonDropDown specifically for use in the
/// IconEditor
/// </summary>
class WorksheetPanel : ChangeNotifier2<IconPickerItem>
{
  WorksheetHost worksheetHost;

  public WorksheetPanel() : base()
  {
  }

  internal override bool AllowsSelection()
  {
    return true;
  }

  internal override ChangeNotifier<IconPickerItem> CreateWorksheetHost()
  {

    // The created host is kept so the worksheet and icon members can reach it.
    return this.worksheetHost = new WorksheetHost();

  }

  internal WorksheetHost GetWorksheetHost()
  {
    return this.worksheetHost;
  }

  internal SpreadsheetGear.IWorksheet GetWorksheet()
  {
    return this.GetWorksheetHost().GetWorksheet();
  }

  internal void SetWorksheet(SpreadsheetGear.IWorksheet worksheet)
  {
      if (this.GetWorksheet() == worksheet)
          return;
      this.GetWorksheetHost().SetWorksheet(worksheet);
      // The host repaints itself in its own SetWorksheet; this call repaints the panel.
      this.Invalidate();
  }

  internal SpreadsheetGear.Icon GetIcon()
  {
    return this.GetWorksheetHost().GetIcon();
  }

  internal void SetIcon(SpreadsheetGear.Icon icon)
  {
    this.GetWorksheetHost().SetIcon(icon);
  }
}
