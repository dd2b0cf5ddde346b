/*
 * Offers a grid built from a caller-chosen list of icons and lets the user pick one, drawing each
 * icon as a square cell icon. CustomIconPicker is the control. It creates a single CustomIconModel
 * lazily and passes icon-list, worksheet and selection calls on to it, while the model lays out
 * one CustomIconItem per icon. An item paints only while the model holds a worksheet, which
 * supplies its drawing cache. Replacing the icon list resizes the control to the model's new
 * picker size and repaints it, and the IIconOwner members route to the same methods.
 */
using System.Drawing;
using System.Collections.Generic;
using System.Windows.Forms;
using SpreadsheetGear;

#pragma warning disable 1591 // Disable XML comment warning.

#region CustomIconPicker

internal class CustomIconPicker : ItemControlBase<CustomIconItem>, IIconOwner
{
    /// <summary>
    /// Model created by the first CreateModel call and reused afterwards; every forwarding method
    /// below relies on it already existing.
    /// </summary>
    private CustomIconModel m_items;

    public CustomIconPicker()
    {
    }

    internal override IItemProvider<CustomIconItem> CreateModel()
    {
        // Lazy creation keeps a single model even when both CreateModel and DefaultSize ask for
        // it.
        if (m_items == null)
            m_items = new CustomIconModel();
        return m_items;
    }

    internal List<SpreadsheetGear.Icon> GetIcons()
    {
        return m_items.GetIcons();
    }

    internal void SetIcons(List<SpreadsheetGear.Icon> value)
    {
        m_items.SetIcons(value);
        // The model recomputes its picker size when the icons change, so the control takes that
        // new DefaultSize before repainting.
        Size = DefaultSize;
        Invalidate();
    }

    internal SpreadsheetGear.Icon GetSelectedIcon()
    {
        // With no item selected the result is NoCellIcon rather than null.
        CustomIconItem item = this.CurrentItem; return item == null ? SpreadsheetGear.Icon.NoCellIcon : item.GetIcon();
    }

    internal void SetSelectedIcon(SpreadsheetGear.Icon value)
    {
        // Selects the item whose icon equals value, using the predicate passed to SelectItem.
        SelectItem(delegate(CustomIconItem item) { return item.GetIcon() == value; });
    }

    internal SpreadsheetGear.IWorksheet GetWorksheet()
    {
        return m_items.GetWorksheet();
    }

    internal void SetWorksheet(SpreadsheetGear.IWorksheet value)
    {
        m_items.SetWorksheet(value);
    }

    protected override Size DefaultSize
    {
        get
        {
            // CreateModel is called here so m_items exists even if the size is requested before
            // the model has been created.
            this.CreateModel();
            return m_items.GetPickerSize();
        }
    }

    private CustomIconItem CurrentItem
    {
        get { return this.SelectedItem; }
    }

    #region IIconOwner Members

    List<SpreadsheetGear.Icon> IIconOwner.GetIconList()
    {
        return this.GetIcons();
    }

    void IIconOwner.SetIcons(List<SpreadsheetGear.Icon> value)
    {
        this.SetIcons(value);
    }

    string IIconOwner.Name
    {
        get { return this.Name; }
        set { this.Name = value; }
    }

    /// <summary>
    /// Returns the selected icon, not the list; IIconOwner.GetIconList gives the list.
    /// </summary>
    SpreadsheetGear.Icon IIconOwner.GetIcons()
    {
        return this.GetSelectedIcon();
    }

    void IIconOwner.SetSelectedIcon(SpreadsheetGear.Icon value)
    {
        this.SetSelectedIcon(value);
    }
    #endregion
}

#endregion

#region CustomIconItem

internal class CustomIconItem : BorderElement, CellPainter2.ICellLayout
{
    private CustomIconModel m_items;
    private SpreadsheetGear.Icon m_icon;
    private CellRange m_drawingBounds;

    internal CustomIconItem(CustomIconModel items, int index, SpreadsheetGear.Icon icon) : base(index)
    {
        m_items = items;
        m_icon = icon;
    }

    internal SpreadsheetGear.Icon GetIcon()
    {
        return m_icon;
    }

    internal SpreadsheetGear.IWorksheet GetWorksheet()
    {
        return m_items.GetWorksheet();
    }

    internal override string DisplayName
    {
        get { return string.Empty; }
    }

    internal override void DrawContent(Graphics dc, Rectangle rect, bool selected, bool showFocus)
    {
        if (m_items.GetWorksheet() != null)
        {
            SpreadsheetGear.Icon icon = this.GetIcon();
            // Items holding NoCellIcon leave their cell blank.
            if (icon != SpreadsheetGear.Icon.NoCellIcon)
                using (GraphicsContext cache = ContextMenuHelper.GetDrawingCache(dc, m_items.GetWorksheet()))
                {
                    CellPainter2 context = new CellPainter2(this);

                    // Set the cell width and height.
                    int left = rect.X;
                    int top = rect.Y;
                    int width = rect.Width;
                    int height = rect.Height;

                    // Icon size is three quarters of the cell height plus the font height at 24; a
                    // 20-pixel-high cell gives 15 plus that font term.
                    int imageSize = (int)(height * 75d / 100d) + (int)cache.Font.GetHeight(24);

                    // Bounds are stored before BeginCell because the painter was constructed with
                    // this item and reads them through ICellLayout.DrawingBounds.
                    this.DrawingBounds = new CellRange(left, top, width, height);
                    context.BeginCell();
                    context.DrawCellIcon(cache, this.GetIcon(), imageSize);
                    context.EndCell(cache);
                }
        }
    }

    private CellRange DrawingBounds
    {
        get { return m_drawingBounds; }
        set { m_drawingBounds = value; }
    }

    #region ICellLayout Members

    CellPainter2.LayoutKind CellPainter2.ICellLayout.Properties
    {
        get { return CellPainter2.LayoutKind.Icon; }
    }

    CellRange CellPainter2.ICellLayout.DrawingBounds
    {
        get { return this.DrawingBounds; }
    }

    SpreadsheetGear.HAlign CellPainter2.ICellLayout.HAlign
    {
        get { return SpreadsheetGear.HAlign.Center; }
    }

    SpreadsheetGear.VAlign CellPainter2.ICellLayout.VAlign
    {
        get { return SpreadsheetGear.VAlign.Center; }
    }
    #endregion
}

#endregion
