/*
 * A drop-down arrow button on a form-control shape that opens a menu of filter commands, with the
 * menu's content supplied by a SelectionState. The host builds the SelectionState around the
 * source shape and implements its IOwner callbacks by passing item, tree-node and picker creation
 * to the nested DropDownMenu. When the menu opens, the menu refreshes the state, builds its items
 * from it and renders through it, and closing the menu notifies the state. Opening is refused for
 * a read-only shape, a sheet with protected contents, or a sheet without an auto filter. When a
 * filter is active, the arrow shrinks and a funnel glyph is drawn beside it.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Threading.Tasks;
using System.Windows.Forms;

internal class DropDownHost : DropDownBase, SelectionState.IOwner
{
    private SelectionState selectionState;
    private DropDownMenu dropDown;

    internal DropDownHost(FormControlShape shape, SpreadsheetGear.Shapes.IShape source) : base(shape, source.Sheet)
    {
        // The state gets this host as its owner, so its callbacks reach the explicit IOwner
        // members below.
        selectionState = new SelectionState(this);
        selectionState.SetShape(source);
    }

    internal SelectionState DropDownHost2
    {
        get { return selectionState; }
    }

    protected DropDownMenu DropDownInstance
    {
        get { return dropDown; }
    }

    protected override bool CanOpen
    {
        get { return !OwnerShape().IsReadOnly() && !Sheet().ProtectContents; }
    }

    protected override ToolStripDropDown CreateDropDown()
    {
        // The created menu is kept in dropDown because the IOwner callbacks reach it through
        // DropDownInstance, so they depend on this having run.
        return dropDown = new DropDownMenu(this);
    }

    protected override void OpenDropDown()
    {
        // Items are prepared before the menu is shown. Showing at (Width, Height) with BelowLeft
        // opens the menu below the button, aligned to the button's right edge.
        this.DropDownInstance.PrepareItems();
        this.ActiveDropDown().Show(this, new Point(Width, Height), ToolStripDropDownDirection.BelowLeft);
    }

    protected override void DrawArrow(Graphics graphics, Rectangle bounds)
    {
        // The frame is one pixel smaller in each dimension because DrawRectangle draws its outline
        // one pixel past the given width and height.
        Rectangle frame = new Rectangle(bounds.X, bounds.Y, bounds.Width - 1, bounds.Height - 1);
        if (this.IsHot())
        {
            PickerLayout.DrawHighlight(graphics, frame);
        }
        else
        {
            graphics.FillRectangle(SystemBrushes.ButtonFace, frame);
            graphics.DrawRectangle(SystemPens.ControlDark, frame);
        }
        Rectangle arrowBounds = bounds;
        Rectangle filterBounds = Rectangle.Empty;
        GraphicsPath filterPath = null;
        Brush brush;
        PointF[] arrowPoints;
        GraphicsPath arrowPath;
        // With an active filter, the arrow is scaled to 80% and moved toward the bottom-right, and
        // the funnel takes the top-left. For 20x20 bounds at (0,0): the scaled size is 16x16 and
        // the inset is 2, so the arrow sits at (5,6) and the filter at (-2,-2), both 16x16.
        if (this.HasActiveFilter())
        {
            int left = bounds.X;
            int top = bounds.Y;
            int width = bounds.Width;
            int height = bounds.Height;
            int right = bounds.Right;
            int bottom = bounds.Bottom;
            int scaledWidth = width * 80 / 100;
            int scaledHeight = height * 80 / 100;
            int insetX = width * 10 / 100;
            int insetY = height * 10 / 100;
            arrowBounds = new Rectangle(right - scaledWidth + insetX - 1, bottom - scaledHeight + insetX, scaledWidth, scaledHeight);
            filterBounds = new Rectangle(left - insetX, top - insetY, scaledWidth, scaledHeight);
            // The funnel outline is in unit coordinates centred on the origin: a full-width top
            // edge narrowing to a thin stem.
            PointF[] filterPoints = new PointF[]
            {
                new PointF(-0.5f, -0.5f),
                new PointF(0.5f, -0.5f),
                new PointF(0.1f, -0.1f),
                new PointF(0.1f, 0.4f),
                new PointF(-0.1f, 0.4f),
                new PointF(-0.1f, -0.1f)
            };
            filterPath = new GraphicsPath();
            filterPath.AddPolygon(filterPoints);
        }
        brush = new SolidBrush(SystemColors.ControlText);
        // A downward triangle in unit coordinates, centred on the origin, half as tall as it is
        // wide.
        arrowPoints = new PointF[]
        {
            new PointF(-0.5f, -0.25f),
            new PointF(0.5f, -0.25f),
            new PointF(0f, 0.25f)
        };
        arrowPath = new GraphicsPath();
        arrowPath.AddPolygon(arrowPoints);
        // The finally block disposes the brush and both paths even if fitting or filling throws.
        try
        {
            // Each unit-coordinate path is fitted to its rectangle before it is filled.
            RegionHelper.FitPath(arrowPath, arrowBounds, 0f, false, false);
            graphics.FillPath(brush, arrowPath);
            if (filterPath != null)
            {
                RegionHelper.FitPath(filterPath, filterBounds, 0f, false, false);
                graphics.FillPath(brush, filterPath);
            }
        }
        finally
        {
            brush.Dispose();
            arrowPath.Dispose();
            if (filterPath != null)
            {
                filterPath.Dispose();
            }
        }
    }

    protected override bool ValidateOpen()
    {
        // A successful ValidateOpen is paired with a later ReleaseAccess, as HasActiveFilter
        // shows. When the base check passes but there is no auto filter, access is released here
        // before false is returned, so the caller has nothing to release.
        bool valid = base.ValidateOpen();
        if (valid && !DropDownHost2.HasAutoFilter())
        {
            ReleaseAccess();
            valid = false;
        }
        return valid;
    }

    private bool HasActiveFilter()
    {
        bool filtered;
        // ValidateOpen is reused so that a read-only shape, a protected sheet or a sheet without
        // an auto filter all report no filter. The finally block releases access even if
        // IsFiltered throws.
        if (this.ValidateOpen())
        {
            try
            {
                filtered = DropDownHost2.IsFiltered();
            }
            finally
            {
                ReleaseAccess();
            }
        }
        else
        {
            return false;
        }
        return filtered;
    }

    void SelectionState.IOwner.SetMenuItems(IMenuItem[] items)
    {
        // Replaces the menu's items with the state's items, then refreshes the menu.
        ItemCollectionHelper.Replace(this.DropDownInstance.Items, items);
        this.DropDownInstance.RefreshItems();
    }

    void SelectionState.IOwner.SetTreeNodes(ITreeNode[] nodes)
    {
        // Replaces the nodes of the menu's filter tree with the state's nodes.
        ItemCollectionHelper.Replace(this.DropDownInstance.FilterTree().Nodes, nodes);
    }

    void SelectionState.IOwner.BuildDropDownItem(IMenuItem item, int count, out int threshold, out IFilterPicker picker)
    {
        this.DropDownInstance.BuildDropDownItem(item, count, out threshold, out picker);
    }

    void SelectionState.IOwner.BuildDropDownItemAlt(IMenuItem item, int count, out int threshold, out IIconList list)
    {
        this.DropDownInstance.BuildDropDownItemAlt(item, count, out threshold, out list);
    }

    IMenuItem SelectionState.IOwner.CreateMenuItem(MenuCommand command, MenuItemState state, string name, string text)
    {
        return this.DropDownInstance.CreateMenuItem(command, state, name, text);
    }

    IMenuItem SelectionState.IOwner.CreateSeparator()
    {
        return this.DropDownInstance.CreateSeparator();
    }

    ITreeNode SelectionState.IOwner.CreateTreeNode(object value, string text, bool isChecked)
    {
        return this.DropDownInstance.CreateTreeNode(value, text, isChecked);
    }

    DialogRequest SelectionState.IOwner.CreateDialogRequest(string title)
    {
        // Dialog requests come from the owning shape, with this host passed as the requester.
        return OwnerShape().CreateDialogRequest(this, title);
    }

    DialogRequest SelectionState.IOwner.CreateDialogRequest(string title, NodeActivator activator)
    {
        return OwnerShape().CreateDialogRequest(this, title, activator);
    }

    internal class DropDownMenu : DropDownBase.DropDownMenuBase, IIconStyle.ISettings
    {
        /// <summary>
        /// Set while an icon item is drawn and read back by the icon painter through
        /// ISettings.Bounds.
        /// </summary>
        private ColorRect iconBounds;

        internal DropDownMenu(DropDownBase owner) : base(owner)
        {
        }

        internal void BuildDropDownItem(IMenuItem item, int count, out int threshold, out IFilterPicker picker)
        {
            // A picker submenu is built only when count is greater than 5. With count 5, picker
            // stays null. With count 6, a color picker is attached. The threshold is also returned
            // to the caller.
            threshold = 5;
            picker = null;
            if (count > threshold)
            {
                // item must be a ToolStripMenuItem, because the DropDown assignment below goes
                // through this cast.
                ToolStripMenuItem menuItem = item as ToolStripMenuItem;
                ColorFilterPicker colorPicker = new ColorFilterPicker();
                colorPicker.SetActiveSheet(this.Sheet());
                colorPicker.SetShowBorder(false);
                // Clicks on the picker go to OnPickerClicked, which closes the whole menu.
                colorPicker.AddItemClicked(new EventHandler(this.OnPickerClicked));
                // The picker is wrapped in a ToolStripControlHost inside its own ToolStripDropDown
                // so that it opens as the item's submenu.
                ToolStripControlHost host = new ToolStripControlHost(colorPicker);
                ToolStripDropDown pickerDropDown = new ToolStripDropDown();
                pickerDropDown.Items.Add(host);
                menuItem.DropDown = pickerDropDown;
                picker = colorPicker;
            }
        }

        internal void BuildDropDownItemAlt(IMenuItem item, int count, out int threshold, out IIconList list)
        {
            // Uses the same threshold rule as BuildDropDownItem, but builds an icon list instead
            // of a color picker.
            threshold = 5;
            list = null;
            if (count > threshold)
            {
                ToolStripMenuItem menuItem = item as ToolStripMenuItem;
                IconListHost iconList = new IconListHost();
                iconList.SetWorksheetOfList(this.Sheet());
                iconList.SetShowBorder(false);
                iconList.AddItemClicked(new EventHandler(this.OnPickerClicked));
                ToolStripControlHost host = new ToolStripControlHost(iconList);
                ToolStripDropDown listDropDown = new ToolStripDropDown();
                listDropDown.Items.Add(host);
                menuItem.DropDown = listDropDown;
                list = iconList;
            }
        }

        protected override void OnPrepareDropDown()
        {
            // The state is refreshed before items are built from it, and the base preparation runs
            // only after the new items are set.
            this.State.Refresh();
            base.SetItems(this.State.BuildItems());
            base.OnPrepareDropDown();
        }

        protected override Task RenderDropDownAsync(GotoTarget target, object state)
        {
            return this.State.RenderAsync(target, state);
        }

        protected override void OnClosed(ToolStripDropDownClosedEventArgs e)
        {
            base.OnClosed(e);
            // Base close handling runs first, and then the state is told that the menu has closed.
            this.State.OnMenuClosed();
        }

        protected override void DrawMenuItem(Graphics graphics, ToolStripMenuItem item)
        {
            Rectangle content = item.ContentRectangle;
            int x = content.X;
            int y = content.Y;
            int width = content.Width;
            int height = content.Height;
            string name = item.Name;
            // Items are matched by Name: the header, the cell and font color entries, and the icon
            // entry get custom drawing, and every other item uses the base drawing.
            switch (name)
            {
                case "filterHeaderLabelMenuItem":
                    string text = item.Text;
                    // The highlight starts one pixel higher and is one pixel taller, so it covers
                    // the item's top edge.
                    Rectangle header = new Rectangle(x, y - 1, width, height + 1);
                    PickerLayout.DrawHighlight(graphics, header);
                    PickerLayout.DrawText(graphics, FontStyle.Bold, content, text, true);
                    return;
                case "filterCellColorMenuItem":
                case "filterFontColorMenuItem":
                    // The swatch is inset from the content area. With margin 2, width 100 and
                    // height 22, it gets left 5, width 94, height 17 and top y+2.
                    int margin = this.DisplayRectangle.X;
                    int swatchLeft = margin + 3;
                    int swatchWidth = width - margin * 2 - 2;
                    int swatchHeight = height - 5;
                    int swatchTop = y + (height - swatchHeight) / 2;
                    ColorRect swatch = new ColorRect(swatchLeft, swatchTop, swatchWidth, swatchHeight);
                    // These items must carry a ColorTag, because the cast throws for any other
                    // tag.
                    ColorTag tag = (ColorTag)item.Tag;
                    using (GraphicsScope swatchScope = PickerLayout.CreateScope(graphics, this.Sheet()))
                    {
                        SwatchPainter painter = new SwatchPainter();
                        painter.SetColor(tag.Swatch, ref swatch);
                        ((IFocusHost)painter).Render(swatchScope);
                    }
                    // The border is drawn with the plain Graphics after the swatch scope has been
                    // disposed.
                    graphics.DrawRectangle(SystemPens.ControlDark, RegionHelper.ToRectangle(swatch));
                    return;
                case "filterCellIconMenuItem":
                    {
                        int iconMargin = this.DisplayRectangle.X;
                        int iconLeft = iconMargin + 3;
                        int iconWidth = width - iconMargin * 2 - 2;
                        int iconHeight = height - 5;
                        int iconTop = y + (height - iconHeight) / 2;
                        SpreadsheetGear.Icon icon = ((IconTag)item.Tag).GetIcon();
                        using (GraphicsScope iconScope = PickerLayout.CreateScope(graphics, this.Sheet()))
                        {
                            IIconStyle iconPainter = new IIconStyle(this);
                            // The icon size is the icon height plus 24 units converted by the
                            // scope's scaler.
                            int iconSize = iconHeight + iconScope.Scaler().ToDevice(24);
                            // IconBounds must be set before Prepare and Render, because the
                            // painter was constructed with this menu as its settings and reads
                            // Bounds through ISettings.
                            this.IconBounds = new ColorRect(iconLeft, iconTop, iconWidth, iconHeight);
                            ((IFocusHost)iconPainter).Reset();
                            iconPainter.Prepare(iconScope, icon, iconSize);
                            ((IFocusHost)iconPainter).Render(iconScope);
                        }
                        break;
                    }
                default:
                    base.DrawMenuItem(graphics, item);
                    break;
            }
        }

        private ColorRect IconBounds
        {
            get { return iconBounds; }
            set { iconBounds = value; }
        }

        /// <summary>
        /// Icons are drawn in default mode and centred in IconBounds.
        /// </summary>
        IIconStyle.IconMode IIconStyle.ISettings.Mode
        {
            get { return IIconStyle.IconMode.Default; }
        }

        ColorRect IIconStyle.ISettings.Bounds
        {
            get { return this.IconBounds; }
        }

        SpreadsheetGear.HAlign IIconStyle.ISettings.HorizontalAlignment
        {
            get { return SpreadsheetGear.HAlign.Center; }
        }

        SpreadsheetGear.VAlign IIconStyle.ISettings.VerticalAlignment
        {
            get { return SpreadsheetGear.VAlign.Center; }
        }

        private DropDownHost Host
        {
            // The owner control must be a DropDownHost, because the cast throws otherwise.
            get { return (DropDownHost)OwnerControl(); }
        }

        private SelectionState State
        {
            get { return Host.DropDownHost2; }
        }

        private void OnPickerClicked(object sender, EventArgs e)
        {
            // Clicks are ignored while IsUpdating is true. Otherwise the menu closes before the
            // pick is reported.
            if (IsUpdating())
            {
                return;
            }
            CloseMenu();
            base.OnItemPicked(sender);
        }
    }
}
