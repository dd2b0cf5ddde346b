/// <summary>
/// Wraps a ContextMenuStrip as the editor's right-click menu. InitializeComponent creates the strip
/// and hooks its Opening and Opened events, so it must run before SetItems or anything else that
/// calls GetResourceToUse. Items are built as checkable menu entries, and only entries flagged
/// Clickable route clicks through ActionHelper. Each time the menu opens, its items are refreshed
/// first, and then a show-context-menu operation decides whether the menu is cancelled.
/// </summary>
internal class EditContextMenu : EditorMenuBase
{
    System.Windows.Forms.ContextMenuStrip ContextMenu;

    internal EditContextMenu(IWorkbookApplication Control) : base(Control)
    {
    }

    internal System.Windows.Forms.ContextMenuStrip GetResourceToUse()
    {
        return ContextMenu;
    }

    internal void SetResourceToUse(System.Windows.Forms.ContextMenuStrip value)
    {
        ContextMenu = value;
    }

    internal void InitializeComponent(System.ComponentModel.IContainer components)
    {
        SetResourceToUse(new System.Windows.Forms.ContextMenuStrip(components));
        GetResourceToUse().Name = "contextMenuStrip";
        GetResourceToUse().Opened += new System.EventHandler(contextMenuStrip_Opened);
        GetResourceToUse().Opening += new System.ComponentModel.CancelEventHandler(contextMenuStrip_Opening);
    }

    protected override void SetItems(IToolItem[] items)
    {
        // Suspending layout lets the whole item range be added with one layout pass.
        GetResourceToUse().SuspendLayout();
        CollectionHelper.AddRange(GetResourceToUse().Items, items);
        GetResourceToUse().ResumeLayout();
    }

    protected override IToolItem CreateItem(ItemDesign ItemDesign, ItemFlags ItemTrigger, string ItemName, string ItemText)
    {
        CheckableMenuItem Menu = new CheckableMenuItem();
        Menu.Name = ItemName;
        Menu.Text = ItemText;
        switch (ItemName)
        {
            // Only the cut, copy and paste entries get an icon, and black is treated as
            // transparent in each image.
            case "cutMenuItem":
                Menu.Image = (System.Drawing.Image)SpreadsheetGear.Windows.Forms.Properties.Resources.editCut_Image;
                Menu.ImageTransparentColor = System.Drawing.Color.Black;
                break;
            case "copyMenuItem":
                Menu.Image = (System.Drawing.Image)SpreadsheetGear.Windows.Forms.Properties.Resources.editCopy_Image;
                Menu.ImageTransparentColor = System.Drawing.Color.Black;
                break;
            case "pasteMenuItem":
                Menu.Image = (System.Drawing.Image)SpreadsheetGear.Windows.Forms.Properties.Resources.editPaste_Image;
                Menu.ImageTransparentColor = System.Drawing.Color.Black;
                break;
        }
        // Items without the Clickable flag get no click handler, so clicking them does nothing
        // here.
        if ((ItemTrigger & ItemFlags.Clickable) != 0)
        {
            Menu.Click += new System.EventHandler(menuItem_Click);
        }
        return Menu;
    }

    protected override IToolItem CreateDropDown()
    {
        // The base class's drop-down slot is filled with a separator entry.
        return new SeparatorMenuItem();
    }

    private void menuItem_Click(object sender, System.EventArgs e)
    {
        // GetItem maps the clicked menu entry back to its item before it is invoked.
        ActionHelper.Invoke(base.GetItem(sender));
    }

    private void contextMenuStrip_Opened(object sender, System.EventArgs e)
    {
        OnOpened();
    }

    private void contextMenuStrip_Opening(object sender, System.ComponentModel.CancelEventArgs e)
    {
        // The menu is refreshed before the visibility check, so a menu that opens already shows
        // current items.
        UpdateMenu();
        // The menu is cancelled when the visibility callback for this context returns false.
        GetControlImplementation().Execute(Context.OperationKind.ShowContextMenu, context => e.Cancel = !ActionHelper.Invoke<bool>(GetVisibility(context)));
    }
}
