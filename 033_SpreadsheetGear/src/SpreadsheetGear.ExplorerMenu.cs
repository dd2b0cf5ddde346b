/*
 * Adapts a WinForms ToolStripMenuItem to the IToolItem interface through explicit members, so code
 * holding an IToolItem can read and set its checked, enabled and visible state, name, tag and
 * text, and can replace its drop-down children. The data and dispose members do nothing, and
 * GetData returns null.
 */
#pragma warning disable 644
using System;

using System.Windows.Forms;

/// <summary>⁝ Do not use in external development code</summary>
internal class CheckableMenuItem : System.Windows.Forms.ToolStripMenuItem, IToolItem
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
        return Checked;
    }

    void IToolItem.SetChecked(Boolean @checked)
    {
        if (Checked != @checked)
            Checked = @checked;
    }

    Boolean IToolItem.GetEnabled()
    {
        return this.Enabled;
    }

    void IToolItem.SetEnabled(Boolean @enabled)
    {
        if (this.Enabled != @enabled)
            this.Enabled = @enabled;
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
        set { this.Name = value; }
    }

    Object IToolItem.Tag
    {
        get { return this.Tag; }
        set { this.Tag = value; }
    }

    String IToolItem.Text
    {
        get { return null; }
        set
        {
            // Every ampersand is stripped before the text is stored, so "&Open" is shown as
            // "Open". The getter returns null, not the stored text.
            String text = value.Replace("&", "");
            this.Text = text;
        }
    }

    void IToolItem.SetItems(IToolItem[] items)
    {
        ToolStripItemCollection col = this.DropDownItems;
        // The old drop-down items are cleared first, so repeated calls replace the children rather
        // than append to them.
        col.Clear();
        CollectionHelper.AddItems(col, items);
        // The item's own check mark follows CollectionHelper.AnyChecked over the new children
        // array.
        Checked = CollectionHelper.AnyChecked(items);
    }

    void IToolItem.Dispose()
    {
    }
    #endregion
}
