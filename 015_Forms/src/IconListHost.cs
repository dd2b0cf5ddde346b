/*
 * Hosts a list of icon items backed by an IconPicker and exposes it through IIconList. The picker
 * holds the icon list, worksheet and preferred size, and this class maps selection to icon values.
 * Nothing is selected when the icon returned is the value cast from -1.
 */
using System.Drawing;
using System.Collections.Generic;
using ms=System.Windows.Forms;
using Microsoft.Win32;

using sd=System.Drawing;
using sm=SpreadsheetGear;
using SpreadsheetGear.Windows.Forms;
using SpreadsheetGear.Drawing;
using System.Runtime.CompilerServices;

/// <summary>
/// Custom drop-down used for the IconEditorPlus.
/// </summary>
class IconListHost : ChangeNotifier<IconItem>, IIconList
{
    IconPicker iconPicker;

    public IconListHost()
    {
    }

    internal override IItemSource<IconItem> CreateStore()
    {
        // The picker is created at most once, so DefaultSize and any later CreateStore call share
        // the same instance.
        if (this.iconPicker == null)
            this.iconPicker = new IconPicker();
        return this.iconPicker;
    }

    internal List<sm.Icon> GetIcons()
    {
        return this.iconPicker.Icons;
    }

    internal void SetIcons(List<sm.Icon> icons)
    {
        this.iconPicker.SetIcons(icons);
        // The size is reset to the picker's size after the icons change, and the list is
        // repainted.
        base.Size = this.DefaultSize;
        this.Invalidate();
    }

    internal sm.Icon GetSelectedIcon()
    {
        IconItem item = this.GetSelectedItem();
        // With no current item, the icon value cast from -1 is returned.
        if (item == null)
            return unchecked((sm.Icon)(-1));
        return item.GetIcon();
    }

    internal void SetSelectedIcon(sm.Icon icon)
    {
        // Selects the item whose icon equals the given value.
        this.SelectWhere((IconItem item) => item.GetIcon() == icon);
    }

    internal sm.IWorksheet GetWorksheetOfList()
    {
        return this.iconPicker.Worksheet;
    }

    internal void SetWorksheetOfList(sm.IWorksheet worksheet)
    {
        this.iconPicker.SetWorksheet(worksheet);
    }

    protected override sd.Size DefaultSize
    {
        get
        {
            // CreateStore is called first because WinForms can read DefaultSize during control
            // construction, before the picker would otherwise exist.
            this.CreateStore();
            return this.iconPicker.PickerSize;
        }
    }

    IconItem GetSelectedItem()
    {
        return this.GetCurrentItem();
    }

    List<sm.Icon> IIconList.GetIcons()
    {
        return this.GetIcons();
    }

    void IIconList.SetIcons(List<sm.Icon> icons)
    {
        this.SetIcons(icons);
    }

    string IIconList.Name
    {
        get
        {
            return base.Name;
        }
        set
        {
            base.Name = value;
        }
    }

    sm.Icon IIconList.GetSelectedIcon()
    {
        return this.GetSelectedIcon();
    }

    void IIconList.SetSelectedIcon(sm.Icon icon)
    {
        this.SetSelectedIcon(icon);
    }
}
