/*
 * Adapts a WinForms ToolStripSeparator to IToolItem, so separators can sit in the same item lists
 * as other tool items. Only visibility can be changed. Checked always reads false and text reads
 * null, while the name, tag, enabled, checked, data and child setters ignore their input.
 */
#pragma warning disable 644
using System;
using System.Windows.Forms;

/// <summary>Separator menu item</summary>
internal class SeparatorMenuItem : System.Windows.Forms.ToolStripSeparator, IToolItem
{
    #region IToolItem
    object IToolItem.GetData()
    {
        return null;
    }

    void IToolItem.SetData(Object o)
    {
    }

    Boolean IToolItem.GetChecked()
    {
        return false;
    }

    void IToolItem.SetChecked(Boolean @checked)
    {
    }

    Boolean IToolItem.GetEnabled()
    {
        return this.Enabled;
    }

    void IToolItem.SetEnabled(Boolean @enabled)
    {
    }

    Boolean IToolItem.GetVisible()
    {
        return this.Visible;
    }

    void IToolItem.SetVisible(Boolean @visible)
    {
        this.Visible = @visible;
    }

    string IToolItem.Name
    {
        get { return this.Name; }
        // The setter returns at once, so the separator keeps whatever Name it already had.
        set { return; }
    }

    Object IToolItem.Tag
    {
        get { return this.Tag; }
        set { return; }
    }

    String IToolItem.Text
    {
        get { return null; }
        set { return; }
    }

    void IToolItem.SetItems(IToolItem[] items)
    {
    }

    void IToolItem.Dispose()
    {
    }
    #endregion
}
