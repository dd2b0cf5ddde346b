/*
 * Builds and maintains a spreadsheet editor's context menu, leaving concrete item and separator
 * creation to subclasses through three abstract hooks. BuildMenu creates every item once and hands
 * an ordered array to AddMenuItems. UpdateMenu queues an asynchronous refresh that reads the
 * active CommandValidator and the host's Allow flags, then enables, hides or renames items for
 * either a shape selection or a cell selection. CreateMenuHandler returns one shared click handler
 * that dispatches on the clicked item's Name and reports any exception through the panel context.
 * The item fields are null until BuildMenu has run, so UpdateMenu must follow it.
 */
using System;
using SpreadsheetGear;
using SpreadsheetGear.Commands;

/// <summary>
/// Subclasses supply the concrete menu objects, while this class owns their names, order, state and
/// click dispatch.
/// </summary>
internal abstract class EditorMenuBase
{
    /// <summary>
    /// The host is set once in the constructor, and every helper property below reads through it on
    /// each access.
    /// </summary>
    private IWorkbookApplication host;

    private IToolItem undoItem;

    private IToolItem redoItem;

    private IToolItem cutItem;

    private IToolItem copyItem;

    private IToolItem pasteItem;

    private IToolItem pasteSpecialItem;

    private IToolItem insertCellsItem;

    private IToolItem deleteCellsItem;

    private IToolItem clearItem;

    private IToolItem shapeOrderItem;

    private IToolItem insertCommentItem;

    private IToolItem editCommentItem;

    private IToolItem deleteCommentsItem;

    private IToolItem showCommentsItem;

    private IToolItem hideCommentsItem;

    /// <summary>
    /// Kept as a field, unlike the other separators, so UpdateMenuAsync can hide it together with
    /// the comment items.
    /// </summary>
    private IToolItem commentsSeparator;

    private IToolItem gotoItem;

    private IToolItem findReplaceItem;

    private IToolItem workbookDesignerItem;

    private IToolItem workbookExplorerItem;

    private IToolItem rangeExplorerItem;

    private IToolItem chartExplorerItem;

    private IToolItem shapeExplorerItem;

    private IToolItem hyperlinkItem;

    private IToolItem buyNowItem;

    private IToolItem aboutItem;

    /// <summary>
    /// Set only at the end of BuildMenu, so a second call adds no duplicate items.
    /// </summary>
    private bool menuBuilt;

    /// <summary>
    /// Receives the top-level items in display order, separators included; the Order submenu
    /// children are attached to their parent beforehand rather than passed here.
    /// </summary>
    protected abstract void AddMenuItems(IToolItem[] items);

    /// <summary>
    /// The name argument becomes the item's Name, which CreateMenuHandler's switch matches exactly,
    /// so a renamed item falls into the default case and is reported as not implemented.
    /// </summary>
    protected abstract IToolItem CreateMenuItem(ItemDesign design, ItemFlags flags, string name, string text);

    protected abstract IToolItem CreateSeparator();

    internal EditorMenuBase(IWorkbookApplication host)
    {
        this.host = host;
    }

    /// <summary>
    /// Resolves the host's active view and reports whether that view is currently active.
    /// </summary>
    internal async ClipboardResult<bool> ExecuteCommandAsync(Context context)
    {
        WorkbookViewBase view = await ActionHelper.Configure<WorkbookViewBase>(Host.GetActiveViewAsync(context));
        return view.IsActive();
    }

    /// <summary>
    /// Runs the refresh as a queued context-menu operation and does not wait for it, so item states
    /// change only once the host processes the queue.
    /// </summary>
    protected void UpdateMenu()
    {
        ActionHelper.Forget(Host.Enqueue(Context.OperationKind.ContextMenu, UpdateMenuAsync));
    }

    private bool IsBuilt
    {
        get { return menuBuilt; }
        set { menuBuilt = value; }
    }

    internal void BuildMenu()
    {
        // Guards against rebuilding: without it, every call would create fresh items and pass them
        // to AddMenuItems again.
        if (!IsBuilt)
        {
            undoItem = CreateMenuItem(ItemDesign.Standard, ItemFlags.Clickable, "undoMenuItem", "&Undo");
            redoItem = CreateMenuItem(ItemDesign.Standard, ItemFlags.Clickable, "redoMenuItem", "&Redo");
            cutItem = CreateMenuItem(ItemDesign.Standard, ItemFlags.Clickable, "cutMenuItem", "Cu&t");
            copyItem = CreateMenuItem(ItemDesign.Standard, ItemFlags.Clickable, "copyMenuItem", "&Copy");
            pasteSpecialItem = CreateMenuItem(ItemDesign.Standard, ItemFlags.Clickable, "pasteSpecialMenuItem", "Paste &Special...");
            insertCellsItem = CreateMenuItem(ItemDesign.Standard, ItemFlags.Clickable, "insertCellsMenuItem", "&Insert...");
            deleteCellsItem = CreateMenuItem(ItemDesign.Standard, ItemFlags.Clickable, "deleteCellsMenuItem", "&Delete...");
            pasteItem = CreateMenuItem(ItemDesign.Standard, ItemFlags.Clickable, "pasteMenuItem", "&Paste");
            clearItem = CreateMenuItem(ItemDesign.Standard, ItemFlags.Clickable, "clearMenuItem", "Clear Co&ntents");
            // Created with ItemFlags.None because it only opens its four children and is never
            // clicked itself.
            shapeOrderItem = CreateMenuItem(ItemDesign.Parent, ItemFlags.None, "shapeOrderMenuItem", "O&rder");
            IToolItem bringToFront = CreateMenuItem(ItemDesign.Child, ItemFlags.Clickable, "shapeOrderBringToFrontMenuItem", "Bring to Fron&t");
            IToolItem sendToBack = CreateMenuItem(ItemDesign.Child, ItemFlags.Clickable, "shapeOrderSendToBackMenuItem", "Send to Bac&k");
            IToolItem bringForward = CreateMenuItem(ItemDesign.Child, ItemFlags.Clickable, "shapeOrderBringForwardMenuItem", "Bring &Forward");
            IToolItem sendBackward = CreateMenuItem(ItemDesign.Child, ItemFlags.Clickable, "shapeOrderSendBackwardMenuItem", "Send &Backward");
            // Children must be attached here, before AddMenuItems, since only the parent appears
            // in the top-level array.
            AddSubItems(shapeOrderItem, new IToolItem[] { bringToFront, sendToBack, bringForward, sendBackward });
            insertCommentItem = CreateMenuItem(ItemDesign.Standard, ItemFlags.Clickable, "insertCommentMenuItem", "Insert Co&mment");
            editCommentItem = CreateMenuItem(ItemDesign.Standard, ItemFlags.Clickable, "editCommentMenuItem", "&Edit Comment");
            deleteCommentsItem = CreateMenuItem(ItemDesign.Standard, ItemFlags.Clickable, "deleteCommentsMenuItem", "Delete Co&mments");
            showCommentsItem = CreateMenuItem(ItemDesign.Standard, ItemFlags.Clickable, "showCommentsMenuItem", "S&how Comments");
            hideCommentsItem = CreateMenuItem(ItemDesign.Standard, ItemFlags.Clickable, "hideCommentsMenuItem", "&Hide Comments");
            commentsSeparator = CreateSeparator();
            gotoItem = CreateMenuItem(ItemDesign.Standard, ItemFlags.Clickable, "gotoMenuItem", "&Go To...");
            findReplaceItem = CreateMenuItem(ItemDesign.Standard, ItemFlags.Clickable, "findReplaceMenuItem", "&Find and Replace...");
            workbookDesignerItem = CreateMenuItem(ItemDesign.Standard, ItemFlags.Clickable, "workbookDesignerMenuItem", "Workbook Designer...");
            workbookExplorerItem = CreateMenuItem(ItemDesign.Standard, ItemFlags.Clickable, "workbookExplorerMenuItem", "Workbook Explorer...");
            rangeExplorerItem = CreateMenuItem(ItemDesign.Standard, ItemFlags.Clickable, "rangeExplorerMenuItem", "Range Explorer...");
            chartExplorerItem = CreateMenuItem(ItemDesign.Standard, ItemFlags.Clickable, "chartExplorerMenuItem", "Chart Explorer...");
            shapeExplorerItem = CreateMenuItem(ItemDesign.Standard, ItemFlags.Clickable, "shapeExplorerMenuItem", "Shape Explorer...");
            hyperlinkItem = CreateMenuItem(ItemDesign.Standard, ItemFlags.Clickable, "hyperlinkMenuItem", "Hyperlink...");
            buyNowItem = CreateMenuItem(ItemDesign.Standard, ItemFlags.Clickable, "buyNowMenuItem", "Buy Now...");
            aboutItem = CreateMenuItem(ItemDesign.Standard, ItemFlags.Clickable, "aboutMenuItem", "SpreadsheetGear...");
            // Display order differs from creation order, for example Paste follows Copy although
            // it is created later. Three separators are created inline because their visibility is
            // never changed.
            AddMenuItems(new IToolItem[] { cutItem, copyItem, pasteItem, pasteSpecialItem, CreateSeparator(), insertCellsItem, deleteCellsItem, clearItem, shapeOrderItem, commentsSeparator, insertCommentItem, editCommentItem, deleteCommentsItem, showCommentsItem, hideCommentsItem, CreateSeparator(), gotoItem, findReplaceItem, rangeExplorerItem, chartExplorerItem, shapeExplorerItem, workbookExplorerItem, workbookDesignerItem, CreateSeparator(), hyperlinkItem, buyNowItem, aboutItem });
            // Set last, so if any creation call throws, the menu counts as unbuilt and the next
            // call starts over.
            IsBuilt = true;
        }
    }

    /// <summary>
    /// A null parent is skipped silently rather than throwing, leaving the children unattached.
    /// </summary>
    private void AddSubItems(IToolItem parent, IToolItem[] items)
    {
        if (parent != null)
        {
            parent.AddItems(items);
        }
    }

    /// <summary>
    /// Every click goes through the host's context-menu operation path with a fresh context. The
    /// try block surrounds the whole dispatch, so a wrong sender type, an unknown name, a failed
    /// cast or a failing command all end in ReportErrorAsync rather than escaping the handler.
    /// </summary>
    protected ActionResult CreateMenuHandler(object sender)
    {
        return PanelContext.CreateHandler(Host, Context.OperationKind.ContextMenu, async context =>
        {
            try
            {
                // Any sender that is not an IToolItem, null included, is turned into a reported
                // error here rather than a null dereference later.
                if (!(sender is IToolItem))
                {
                    throw new Exception("ContextMenu: Command Not Implemented!");
                }
                IToolItem item = sender as IToolItem;
                switch (item.Name)
                {
                    case "undoMenuItem":
                        await ActionHelper.Configure(CommandManager.UndoAsync(context));
                        break;
                    case "redoMenuItem":
                        await ActionHelper.Configure(CommandManager.RedoAsync(context));
                        break;
                    case "cutMenuItem":
                        await ActionHelper.ConfigureVoid(Host.CutAsync(context));
                        break;
                    case "copyMenuItem":
                        await ActionHelper.ConfigureVoid(Host.CopyAsync(context));
                        break;
                    case "pasteMenuItem":
                        await ActionHelper.ConfigureVoid(Host.PasteAsync(context));
                        break;
                    case "pasteSubMenuItem":
                        // Assumes item.Tag holds a PasteType; any other value throws
                        // InvalidCastException, which the catch below reports.
                        await ActionHelper.ConfigureVoid(Host.PasteSpecialAsync(context, (PasteType)item.Tag, PasteOperation.None, false, false));
                        break;
                    case "pasteSpecialMenuItem":
                        ShowWindow("PasteSpecialDialog");
                        break;
                    case "insertCellsMenuItem":
                        await ActionHelper.ConfigureVoid(Commands.InsertCellsAsync(context, Owner));
                        break;
                    case "insertCellsShiftRightMenuItem":
                        // The active range is awaited first and passed to CreateCommandInsert; the
                        // resulting command then runs through the host, which returns whether it
                        // executed.
                        await ActionHelper.Configure(RunCommandAsync(context, CommandManager.CreateCommandInsert(await GetActiveRangeAsync(context), InsertShiftDirection.Right)));
                        break;
                    case "insertCellsShiftDownMenuItem":
                        await ActionHelper.Configure(RunCommandAsync(context, CommandManager.CreateCommandInsert(await GetActiveRangeAsync(context), InsertShiftDirection.Down)));
                        break;
                    case "insertCellsEntireRowsMenuItem":
                        await ActionHelper.ConfigureVoid(Commands.InsertEntireRowsAsync(context, await GetActiveRangeAsync(context)));
                        break;
                    case "insertCellsEntireColsMenuItem":
                        await ActionHelper.ConfigureVoid(Commands.InsertEntireColumnsAsync(context, await GetActiveRangeAsync(context)));
                        break;
                    case "insertWorksheetMenuItem":
                        {
                            CommandValidator validator = await GetValidatorAsync(context);
                            await ActionHelper.Configure(RunCommandAsync(context, new InsertWorksheetCommand(validator.GetWorkbook(), validator.GetSheet())));
                            break;
                        }
                    case "deleteWorksheetMenuItem":
                        {
                            CommandValidator validator = await GetValidatorAsync(context);
                            await ActionHelper.Configure(RunCommandAsync(context, new DeleteWorksheetCommand(validator.GetSheet())));
                            break;
                        }
                    case "deleteCellsMenuItem":
                        await ActionHelper.ConfigureVoid(Commands.DeleteCellsAsync(context, Owner));
                        break;
                    case "deleteCellsShiftLeftMenuItem":
                        await ActionHelper.Configure(RunCommandAsync(context, CommandManager.CreateCommandDelete(await GetActiveRangeAsync(context), DeleteShiftDirection.Left)));
                        break;
                    case "deleteCellsShiftUpMenuItem":
                        await ActionHelper.Configure(RunCommandAsync(context, CommandManager.CreateCommandDelete(await GetActiveRangeAsync(context), DeleteShiftDirection.Up)));
                        break;
                    case "deleteCellsEntireRowsMenuItem":
                        await ActionHelper.ConfigureVoid(Commands.DeleteEntireRowsAsync(context, await GetActiveRangeAsync(context)));
                        break;
                    case "deleteCellsEntireColsMenuItem":
                        await ActionHelper.ConfigureVoid(Commands.DeleteEntireColumnsAsync(context, await GetActiveRangeAsync(context)));
                        break;
                    // Runs the same clear-contents command as clearContentsMenuItem below; the two
                    // names reach identical code.
                    case "clearMenuItem":
                        await ActionHelper.Configure(RunCommandAsync(context, CommandManager.CreateCommandClearContents(await GetActiveRangeAsync(context))));
                        break;
                    case "clearAllMenuItem":
                        await ActionHelper.Configure(RunCommandAsync(context, CommandManager.CreateCommandClear(await GetActiveRangeAsync(context))));
                        break;
                    case "clearContentsMenuItem":
                        await ActionHelper.Configure(RunCommandAsync(context, CommandManager.CreateCommandClearContents(await GetActiveRangeAsync(context))));
                        break;
                    case "clearFormatsMenuItem":
                        await ActionHelper.Configure(RunCommandAsync(context, CommandManager.CreateCommandClearFormats(await GetActiveRangeAsync(context))));
                        break;
                    case "shapeOrderBringToFrontMenuItem":
                        // Shape ordering acts directly on the validator's shapes rather than
                        // through Host.ExecuteAsync.
                        BringToFront(await GetValidatorAsync(context));
                        break;
                    case "shapeOrderSendToBackMenuItem":
                        SendToBack(await GetValidatorAsync(context));
                        break;
                    case "shapeOrderBringForwardMenuItem":
                        BringForward(await GetValidatorAsync(context));
                        break;
                    case "shapeOrderSendBackwardMenuItem":
                        SendBackward(await GetValidatorAsync(context));
                        break;
                    case "insertCommentMenuItem":
                        await ActionHelper.ConfigureVoid(Commands.InsertCommentAsync(context));
                        break;
                    case "editCommentMenuItem":
                        await ActionHelper.ConfigureVoid(Commands.EditCommentAsync(context));
                        break;
                    case "deleteCommentsMenuItem":
                        await ActionHelper.ConfigureVoid(Commands.DeleteCommentsAsync(context));
                        break;
                    case "showCommentsMenuItem":
                        await ActionHelper.ConfigureVoid(Commands.ShowCommentsAsync(context, true));
                        break;
                    case "hideCommentsMenuItem":
                        await ActionHelper.ConfigureVoid(Commands.ShowCommentsAsync(context, false));
                        break;
                    case "gotoMenuItem":
                        ShowWindow("GotoDialog");
                        break;
                    case "findReplaceMenuItem":
                        ShowWindow("FindReplaceDialog");
                        break;
                    case "workbookDesignerMenuItem":
                        // The cell edit is ended before the designer opens, and this await has no
                        // catch of its own, so a failure here skips the designer and is reported
                        // by the outer catch.
                        await Host.EndEditAsync(context);
                        CellOperations.ShowDesigner(context, Host.GetDesignerTarget());
                        break;
                    case "workbookExplorerMenuItem":
                        ShowWindow("WorkbookExplorer");
                        break;
                    case "rangeExplorerMenuItem":
                        ShowWindow("RangeExplorer");
                        break;
                    case "chartExplorerMenuItem":
                        ShowWindow("ChartExplorer");
                        break;
                    case "shapeExplorerMenuItem":
                        ShowWindow("ShapeExplorer");
                        break;
                    case "hyperlinkMenuItem":
                        Commands.OpenHyperlink(Owner);
                        break;
                    case "buyNowMenuItem":
                        CollectionHelper.BuyNow();
                        break;
                    case "aboutMenuItem":
                        CellOperations.Flush();
                        break;
                    default:
                        // Any name not listed above ends up in the same error report as a failed
                        // command.
                        throw new Exception("Not Implemented Menu: " + item.Name);
                }
            }
            catch (Exception ex)
            {
                await ActionHelper.ConfigureVoid(PanelContext.ReportErrorAsync(context, ex));
            }
        });
    }

    /// <summary>
    /// Each of these properties fetches a fresh object from the host or panel context on every
    /// access rather than caching it.
    /// </summary>
    private CommandManager CommandManager
    {
        get { return PanelContext.GetCommandManager(); }
    }

    private ICellOperations CellOperations
    {
        get { return Host.GetCellOperations(); }
    }

    private object Owner
    {
        get { return Host.GetOwner(); }
    }

    private WorkbookCommands Commands
    {
        get { return PanelContext.GetCommands(); }
    }

    private ChartContext ChartContext
    {
        get { return Host.GetChartContext(); }
    }

    private PanelContext PanelContext
    {
        get { return Host.GetPanelContext(); }
    }

    protected IWorkbookApplication Host
    {
        get { return host; }
    }

    private void BringToFront(CommandValidator validator)
    {
        validator.GetShapes().BringToFront();
    }

    private void SendToBack(CommandValidator validator)
    {
        validator.GetShapes().SendToBack();
    }

    private void BringForward(CommandValidator validator)
    {
        validator.GetShapes().BringForward();
    }

    private void SendBackward(CommandValidator validator)
    {
        validator.GetShapes().SendBackward();
    }

    /// <summary>
    /// Asks the host whether the given command can run, without executing it.
    /// </summary>
    private bool CanRunCommand(Command command)
    {
        return Host.CanExecute(command);
    }

    /// <summary>
    /// Executes the command through the host and yields the host's boolean result unchanged.
    /// </summary>
    private ClipboardResult<bool> RunCommandAsync(Context context, Command command)
    {
        return ActionHelper.Configure<bool>(Host.ExecuteAsync(context, command));
    }

    /// <summary>
    /// The validator describes the current selection and is the basis for every enable or
    /// visibility decision and for range and shape lookups.
    /// </summary>
    internal ClipboardResult<CommandValidator> GetValidatorAsync(Context context)
    {
        return CommandManager.GetActiveValidatorAsync(context);
    }

    /// <summary>
    /// Yields the range reported by the active validator, so range-based commands act on the
    /// current selection.
    /// </summary>
    internal async ClipboardResult<IRange> GetActiveRangeAsync(Context context)
    {
        CommandValidator validator = await GetValidatorAsync(context);
        return validator.GetRange();
    }

    internal bool HasDetail
    {
        get { return Host.HasDetail(); }
    }

    /// <summary>
    /// Opens a named window for the host's owner; the names used in the handler are passed through
    /// unchanged.
    /// </summary>
    private IWindowLayout ShowWindow(string name)
    {
        return PanelContext.ShowWindow(Owner, name);
    }

    /// <summary>
    /// The edit is ended before the validator is fetched, so the state checks below see the
    /// committed cell rather than an edit still in progress. Undo through Paste are set first for
    /// every selection; the branch then decides the rest.
    /// </summary>
    private async ActionResult UpdateMenuAsync(Context context)
    {
        await ActionHelper.ConfigureVoid(Host.EndEditAsync(context));
        PanelContext panel = PanelContext;
        CommandManager commandManager = CommandManager;
        CommandValidator validator = await commandManager.GetActiveValidatorAsync(context);
        WorkbookCommands commands = Commands;
        bool allowChartExplorer = Host.AllowChartExplorer;
        bool allowShapeExplorer = Host.AllowShapeExplorer;
        bool allowRangeExplorer = Host.AllowRangeExplorer;
        bool allowWorkbookExplorer = Host.AllowWorkbookExplorer;
        bool allowWorkbookDesigner = Host.AllowWorkbookDesigner;
        bool allowEdit = Host.AllowEditCommands;
        // With allowEdit false, && short-circuits, so no item in this group is enabled whatever
        // the command manager or validator reports.
        undoItem.SetEnabled(allowEdit && commandManager.UndoEnabled);
        redoItem.SetEnabled(allowEdit && commandManager.RedoEnabled);
        cutItem.SetEnabled(allowEdit && validator.CanCut());
        copyItem.SetEnabled(allowEdit && validator.CanCopy());
        // The asynchronous paste check is awaited only when allowEdit is true, again because of
        // short-circuit evaluation.
        pasteItem.SetEnabled(allowEdit && await ActionHelper.Configure(validator.CanPasteAsync()));
        // Shape selection hides every cell-oriented item and shows the Order submenu, while the
        // cell branch below does the reverse. Neither branch changes the enabled state of the
        // items it hides.
        if (validator.IsShapeSelection())
        {
            pasteSpecialItem.SetVisible(false);
            insertCellsItem.SetVisible(false);
            deleteCellsItem.SetVisible(false);
            clearItem.SetVisible(false);
            insertCommentItem.SetVisible(false);
            editCommentItem.SetVisible(false);
            deleteCommentsItem.SetVisible(false);
            showCommentsItem.SetVisible(false);
            hideCommentsItem.SetVisible(false);
            commentsSeparator.SetVisible(false);
            shapeOrderItem.SetVisible(true);
            findReplaceItem.SetVisible(false);
            rangeExplorerItem.SetVisible(false);
            hyperlinkItem.SetVisible(false);
            // Exactly one of the chart and shape explorers is shown. For example, with a chart
            // selected and AllowChartExplorer false, Chart Explorer is visible but disabled and
            // Shape Explorer is hidden.
            if (validator.IsChartSelection())
            {
                chartExplorerItem.SetEnabled(allowChartExplorer);
                chartExplorerItem.SetVisible(true);
                shapeExplorerItem.SetVisible(false);
            }
            else
            {
                shapeExplorerItem.SetEnabled(allowShapeExplorer);
                shapeExplorerItem.SetVisible(true);
                chartExplorerItem.SetVisible(false);
            }
        }
        else
        {
            pasteSpecialItem.SetEnabled(allowEdit && await ActionHelper.Configure(validator.CanPasteSpecialAsync()));
            pasteSpecialItem.SetVisible(true);
            bool canInsert = allowEdit && commands.CanInsert(validator);
            bool canDelete = allowEdit && commands.CanDelete(validator);
            insertCellsItem.SetEnabled(canInsert);
            // The Insert and Delete captions are replaced on each refresh from the current
            // selection, so the text given in BuildMenu applies only until the first update.
            insertCellsItem.Text = commands.GetInsertCaption(validator);
            deleteCellsItem.SetEnabled(canDelete);
            deleteCellsItem.Text = commands.GetDeleteCaption(validator);
            insertCellsItem.SetVisible(true);
            deleteCellsItem.SetVisible(true);
            clearItem.SetEnabled(allowEdit && validator.CanClearContents());
            clearItem.SetVisible(true);
            // Each of the five comment items gets its visibility from a separate WorkbookCommands
            // check on the validator, and these items are never disabled, only hidden.
            insertCommentItem.SetVisible(commands.CanInsertCellsRange(validator));
            editCommentItem.SetVisible(commands.CanEditFont(validator));
            deleteCommentsItem.SetVisible(commands.CanFormat(validator));
            showCommentsItem.SetVisible(commands.CanUngroupSelection(validator));
            hideCommentsItem.SetVisible(commands.CanEditRangeNotReadOnly(validator));
            // The separator repeats the five checks above with ||. For example, if only CanFormat
            // is true, Delete Comments and the separator show; if all five are false, the
            // separator hides as well.
            commentsSeparator.SetVisible(commands.CanInsertCellsRange(validator) || commands.CanEditFont(validator) || commands.CanFormat(validator) || commands.CanUngroupSelection(validator) || commands.CanEditRangeNotReadOnly(validator));
            findReplaceItem.SetEnabled(allowEdit && validator.CanFind());
            findReplaceItem.SetVisible(true);
            rangeExplorerItem.SetEnabled(allowRangeExplorer);
            rangeExplorerItem.SetVisible(true);
            chartExplorerItem.SetVisible(false);
            shapeExplorerItem.SetVisible(false);
            // Order is hidden for cell selections, mirroring its display in the shape branch.
            shapeOrderItem.SetVisible(false);
            hyperlinkItem.SetEnabled(allowRangeExplorer && commands.CanEditRange(validator));
            hyperlinkItem.SetVisible(true);
        }
        // These settings apply after either branch. Go To and About are always enabled, the Buy
        // Now item appears only when the panel reports an evaluation, and the designer and
        // workbook explorer follow the host's Allow flags.
        gotoItem.SetEnabled(true);
        workbookDesignerItem.SetVisible(allowWorkbookDesigner);
        workbookExplorerItem.SetEnabled(allowWorkbookExplorer);
        buyNowItem.SetVisible(panel.IsEvaluation());
        buyNowItem.SetEnabled(true);
        aboutItem.SetEnabled(true);
    }
}
