/*
 * Hosts the icon-set picker in a drop-down, creating it in CreatePicker and forwarding worksheet
 * and selection calls to it. When the selection is Custom, which includes having nothing selected,
 * the drop-down shows the word "Custom" instead of the base painting.
 */
using System.Drawing;
using System.Windows.Forms;
using SpreadsheetGear;

#pragma warning disable 1591 // Disable XML comment warning.

#region IconSetPickerHost

internal class IconSetPickerHost : DropDownBase<IconSetItem>
{
    private IconSetPicker m_iconSetPicker;

    public IconSetPickerHost()
    {
    }

    internal override bool IsItemSelectable
    {
        get { return true; }
    }

    internal override ItemControlBase<IconSetItem> CreatePicker()
    {
        m_iconSetPicker = new IconSetPicker();
        return m_iconSetPicker;
    }

    internal IconSetPicker GetPicker()
    {
        return m_iconSetPicker;
    }

    internal SpreadsheetGear.IWorksheet GetWorksheet()
    {
        return m_iconSetPicker.GetWorksheet();
    }

    internal void SetWorksheet(SpreadsheetGear.IWorksheet value)
    {
        // Repaints only when the worksheet changes.
        if (this.GetWorksheet() != value) { m_iconSetPicker.SetWorksheet(value); Invalidate(); }
    }

    internal SpreadsheetGear.IconSet GetSelectedIconSet()
    {
        return this.GetPicker().GetIconSet();
    }

    internal void SetSelectedIconSet(SpreadsheetGear.IconSet value)
    {
        this.GetPicker().SetIconSet(value);
    }

    protected override void PaintContent(Graphics dc, Rectangle rect, bool selected)
    {
        // Custom is shown as plain text; any other set is painted by the base class.
        if (this.GetSelectedIconSet() == SpreadsheetGear.IconSet.Custom)
            ContextMenuHelper.Draw(dc, FontStyle.Regular, rect, "Custom", selected);
        else
            base.PaintContent(dc, rect, selected);
    }
}
#endregion
