/// <summary>
/// Holds the shape-selection state of a chart-bearing sheet view and turns pointer requests into
/// the chart component that should handle them. Most data comes from or goes to the host
/// (`IShapeOperations`). The cached `Formatting` selection is reloaded from the host's selected
/// range only when the render state is dirty and no drag is in progress. Selection edits go through
/// `ApplySelectionAsync`, which records a drag mode and update flags. `CheckLayoutAsync` later
/// compares the cached selection with the host's, asks for confirmation and pushes it back. The
/// explicit `IRangeOperations` members are thin entry points onto these same paths.
/// </summary>
internal abstract class LayoutInfo : IRangeOperations {
    /// <summary>
    /// Most queries and side effects are delegated to this host: shapes, the selected range,
    /// redraw, execute, hit lookup and moves.
    /// </summary>
    private IShapeOperations  host;

    private ChartContext  chartContext;

    private ChartPanelBase  panel;

    private ChartRenderer  renderer;

    private ChartComponent  primaryAction;

    private ChartComponent  selectionAction;

    private ChartComponent  headerAction;

    private ChartComponent  shapeAction;

    private ChartComponent  outlineAction;

    /// <summary>
    /// Set by `ResolveActionAsync` on every request, before any handler is tried, so it holds the
    /// latest location even when no component is found.
    /// </summary>
    private EditContext.ShapeLocation  currentArea;

    private Formatting  selection;

    /// <summary>
    /// Stays non-None after `ApplySelectionAsync` until `ResetDrag`, so `IsDragging` reports a
    /// pending selection change that `CheckLayoutAsync` has yet to commit.
    /// </summary>
    private DragMode  dragMode;

    /// <summary>
    /// Holds the update flags of the last `ApplySelectionAsync` call; `IsFrozen` and `IsSuspended`
    /// read it, and `ResetDrag` clears it.
    /// </summary>
    private UpdateFlags  updateFlags;

    /// <summary>
    /// Null until `SaveShapes` runs and again after `ClearSavedShapes`; `MoveSelection` passes it
    /// to the host as the starting positions of a move.
    /// </summary>
    private System.Collections.Generic.List<ShapeSnapshot>  savedShapes;

    internal abstract ChartPanelBase CreatePanel();

    internal abstract ChartRenderer CreateRenderer();

    internal abstract ChartComponent CreateAction(ActionKind2 kind);

    /// <summary>
    /// `chartContext` and `host` are assigned before the abstract factories run, so overrides can
    /// reach them through `Context()` and `Host()`. Derived constructor bodies have not run yet
    /// when those overrides are called.
    /// </summary>
    internal LayoutInfo(ChartContext chartContext, IShapeOperations host)
    {
        this.chartContext = chartContext;
        this.host = host;
        this.panel = this.CreatePanel();
        this.renderer = this.CreateRenderer();
        this.primaryAction = this.CreateAction(ActionKind2.Primary);
        this.selectionAction = this.CreateAction(ActionKind2.Selection);
        this.headerAction = this.CreateAction(ActionKind2.Header);
        this.shapeAction = this.CreateAction(ActionKind2.Shape);
        this.outlineAction = this.CreateAction(ActionKind2.Outline);
        this.selection = new Formatting();
        this.dragMode = DragMode.None;
        this.updateFlags = UpdateFlags.None;
    }

    /// <summary>
    /// Refreshes before returning, so callers see the host's current selection unless a drag is
    /// pending.
    /// </summary>
    internal Formatting Selection()
    {
        this.RefreshSelection();
        return this.selection;
    }

    internal SpreadsheetGear.Commands.CommandManager Commands()
    {
        return this.Workbook().CommandManager();
    }

    internal IActionDispatcher Document()
    {
        return this.Workbook().Dispatcher();
    }

    /// <summary>
    /// True when the last apply asked for `EnsureVisible`; `ApplySelectionAsync` then scrolls a
    /// changed, non-null shape into view.
    /// </summary>
    internal bool IsFrozen()
    {
        return (this.updateFlags & UpdateFlags.EnsureVisible) != 0;
    }

    /// <summary>
    /// True when the last apply was Deferred; `ApplySelectionAsync` then skips `ExecuteAsync`, and
    /// `CheckLayoutAsync` runs one redraw and notify instead.
    /// </summary>
    internal bool IsSuspended()
    {
        return (this.updateFlags & UpdateFlags.Deferred) != 0;
    }

    internal bool IsDragging()
    {
        return this.dragMode != DragMode.None;
    }

    internal PickerOwner Layout()
    {
        return this.ViewState().PickerOwner();
    }

    internal WorkbookViewBase Viewport()
    {
        return this.ViewState().View();
    }

    internal ChartComponent PrimaryAction()
    {
        return this.primaryAction;
    }

    /// <summary>
    /// Relies on `CreateAction(ActionKind2.Shape)` having returned a `ShapeHandlerBase`; otherwise
    /// this cast throws.
    /// </summary>
    internal ShapeHandlerBase SecondaryAction()
    {
        return (ShapeHandlerBase)(object)this.shapeAction;
    }

    internal EditContext.ShapeLocation CurrentArea()
    {
        return this.currentArea;
    }

    /// <summary>
    /// Returns an empty string while a chart is being edited, instead of the shape selection's
    /// name.
    /// </summary>
    internal string ShapeName()
    {
        if (this.panel.IsEditingChart())
            return "";
        return this.Selection().Name();
    }

    /// <summary>
    /// While editing a chart with a selected element, returns that element's text. If nothing is
    /// selected inside the chart, it falls back to the shape selection's text.
    /// </summary>
    internal string ShapeText()
    {
        if (this.panel.IsEditingChart())
        {
            ChartSelection chartSelection = this.panel.GetSelection(null);
            if (chartSelection != null)
                return ChartValidator.GetText(chartSelection.Element());
        }

        return this.Selection().Text();
    }

    internal IShapeOperations Host()
    {
        return this.host;
    }

    internal SpreadsheetGear.Shapes.IShapes Shapes()
    {
        return this.Host().Shapes();
    }

    internal SpreadsheetGear.Shapes.IShapeRange ShapeRange()
    {
        return this.Host().SelectedRange();
    }

    internal ChartContext Context()
    {
        return this.chartContext;
    }

    internal PanelContext Workbook()
    {
        return this.Context().Panel();
    }

    internal IWorkbookApplication ViewState()
    {
        return this.Context().Application();
    }

    /// <summary>
    /// Acts only when the render state is dirty. During a drag it keeps the in-progress cached
    /// selection rather than overwriting it from the host. Either way it clears the Shapes stage,
    /// so the next call does not reload. A null host range leaves the selection empty.
    /// </summary>
    internal void RefreshSelection()
    {
        if (this.Context().RenderState().IsDirty())
        {
            if (!this.IsDragging())
            {
                this.selection.Clear(false);
                SpreadsheetGear.Shapes.IShapeRange range = this.ShapeRange();
                if (range != null)
                    this.selection.Load(range);
            }

            this.Context().RenderState().Clear(RenderStage.Shapes);
        }
    }

    internal ClipboardResult<Pair<EditContext, SelectionContext>> TrySelectShape(Context context, SpreadsheetGear.Shapes.IShape shape)
    {
        return this.Host().FindAsync(context, shape);
    }

    /// <summary>
    /// Clears both the drag mode and the update flags, which ends the pending state that
    /// `CheckLayoutAsync` looks for.
    /// </summary>
    internal void ResetDrag()
    {
        this.dragMode = DragMode.None;
        this.updateFlags = UpdateFlags.None;
    }

    internal ChartTransform GetAreaBounds()
    {
        return this.Host().Transform();
    }

    internal void Redraw()
    {
        this.Host().Redraw();
    }

    /// <summary>
    /// Returns null with no selected shapes. For a single selected chart it returns the panel's
    /// renderer for that chart's id. For any other selection it returns the default renderer.
    /// </summary>
    internal async ClipboardResult<ChartRenderer> GetRangeCount(Context context)
    {
        if (!this.Selection().HasShapes())
            return null;

        ChartShape chart = await ActionHelper.Configure<ChartShape>(this.GetSelectedChartAsync(context));
        if (chart != null)
            return this.panel.GetRenderer(chart.ShapeId());

        return this.renderer;
    }

    /// <summary>
    /// Header areas try the header action, then the outline action, and never reach the selection
    /// or shape handlers. Elsewhere the selection action goes first, then a shape hit test, where a
    /// miss yields null. For a chart hit, the panel hit test gets the negated chart position as
    /// offsets, for example -100 and -50 for a chart at Left 100, Top 50. When that finds nothing,
    /// the generic shape action is used.
    /// </summary>
    internal async ClipboardResult<ChartComponent> ResolveActionAsync(Context context, EditContext.ShapeLocation location, OperationRequest request)
    {
        this.currentArea = location;
        if (request.IsHeaderArea())
        {
            if (await ActionHelper.Configure<bool>(this.headerAction.TryHandleAsync(context, request)))
                return this.headerAction;
            if (await ActionHelper.Configure<bool>(this.outlineAction.TryHandleAsync(context, request)))
                return this.outlineAction;
            return null;
        }

        if (await ActionHelper.Configure<bool>(this.selectionAction.TryHandleAsync(context, request)))
            return this.selectionAction;

        Pair<bool, EditContext> hit = await ActionHelper.Configure<Pair<bool, EditContext>>(this.SecondaryAction().HitTestAsync(context, request));
        if (!hit.First)
            return null;

        ChartShape chart = (object)hit.Second as ChartShape;
        if (chart != null)
        {
            ChartComponent component = await ActionHelper.Configure<ChartComponent>(this.panel.HitTestAsync(context, chart.ShapeId(), request, -chart.Left(), -chart.Top()));
            if (component != null)
                return component;
        }

        return this.shapeAction;
    }

    internal bool CanSelect(SpreadsheetGear.Shapes.IShape shape)
    {
        return this.Selection().CanSelect(shape);
    }

    /// <summary>
    /// A null range makes one apply call with a null shape and immediate redraw and notify.
    /// Otherwise a Replace mode replaces with the first shape and adds the rest. Only the last
    /// shape carries `EnsureVisible` and `Redraw | Notify`: for three shapes, the first two pass
    /// None and None. `CheckLayoutAsync` then commits the result.
    /// </summary>
    internal async ActionResult SelectRange(Context context, SpreadsheetGear.Shapes.IShapeRange shapes, DragMode mode)
    {
        if (shapes == null)
        {
            await ActionHelper.Configure<bool>(this.ApplySelectionAsync(context, (SpreadsheetGear.Shapes.IShape)null, mode, UpdateFlags.None, ExecuteFlags.Redraw | ExecuteFlags.Notify));
        }
        else
        {
            bool replace = mode == DragMode.Replace;
            int count = shapes.Count;
            for (int i = 0; i < count; i++)
            {
                SpreadsheetGear.Shapes.IShape shape = shapes[i];
                if (replace && i > 0)
                    mode = DragMode.Add;
                bool last = i == count - 1;
                UpdateFlags update = last ? UpdateFlags.EnsureVisible : UpdateFlags.None;
                ExecuteFlags execute = last ? ExecuteFlags.Redraw | ExecuteFlags.Notify : ExecuteFlags.None;
                await ActionHelper.Configure<bool>(this.ApplySelectionAsync(context, shape, mode, update, execute));
            }
        }

        await ActionHelper.Configure<bool>(this.CheckLayoutAsync(context));
    }

    /// <summary>
    /// Mode and flags are stored first so that `IsFrozen`, `IsSuspended` and `IsDragging` describe
    /// this call. Add always counts as a change. Replace and any unlisted mode, None included, take
    /// the default `Select` branch.
    /// </summary>
    internal async ClipboardResult<bool> ApplySelectionAsync(Context context, SpreadsheetGear.Shapes.IShape shape, DragMode mode, UpdateFlags update, ExecuteFlags execute)
    {
        this.dragMode = mode;
        this.updateFlags = update;
        bool changed;
        switch (mode)
        {
            case DragMode.Add:
                this.Selection().Add(shape);
                changed = true;
                break;
            case DragMode.Replace:
            default:
                changed = this.Selection().Select(shape, true);
                break;
            case DragMode.Toggle:
                changed = this.Selection().Toggle(shape, true);
                break;
            case DragMode.Clear:
                changed = this.Selection().Clear(true);
                break;
        }

        if (changed && shape != null && this.IsFrozen())
            await ActionHelper.Configure(this.Host().EnsureVisibleAsync(context, shape));

        if (changed && !this.IsSuspended())
            await ActionHelper.Configure(this.Host().ExecuteAsync(context, execute));

        return changed;
    }

    /// <summary>
    /// Returns false when no drag is pending. The Deferred state is read before `ResetDrag` clears
    /// it; reading it afterwards would always give false and skip the deferred redraw. The host is
    /// only updated when its range differs from the cached selection, and the view state approves.
    /// </summary>
    internal async ClipboardResult<bool> CheckLayoutAsync(Context context)
    {
        if (!this.IsDragging())
            return false;

        bool suspended = this.IsSuspended();
        this.ResetDrag();
        SpreadsheetGear.Shapes.IShapeRange current = this.ShapeRange();
        SpreadsheetGear.Shapes.IShapeRange selected = this.SelectedShapes();
        if (!ColorResolver.AreEqual(current, selected))
        {
            if (await ActionHelper.Configure<bool>(this.ViewState().ConfirmSelectionAsync(context, selected)))
            {
                // The host is updated under a lock state, so the change applied here is bracketed
                // from Locked to Unlocked.
                this.ViewState().SetLockState(ActionKind.Locked);
                this.Host().Apply(selected, true);
                this.ViewState().SetLockState(ActionKind.Unlocked);
                await ActionHelper.Configure(this.ViewState().NotifyAsync(context, KeyCode.SelectionChanged));
            }
            else
            {
                await ActionHelper.Configure(this.ViewState().NotifyAsync(context, KeyCode.SelectionCanceled));
            }
        }

        // Runs the execute that `ApplySelectionAsync` skipped while Deferred. It runs whether or
        // not the selection differed.
        if (suspended)
            await ActionHelper.Configure(this.Host().ExecuteAsync(context, ExecuteFlags.Redraw | ExecuteFlags.Notify));

        return true;
    }

    /// <summary>
    /// True only when a snapshot exists and its count equals the current selection count. For
    /// example, three saved shapes with two selected gives false.
    /// </summary>
    internal bool HasSavedShapes()
    {
        if (this.savedShapes != null)
            return this.savedShapes.Count == this.Selection().Count();
        return false;
    }

    internal bool IsShapeSelected()
    {
        return this.Selection().Matches(this.Host());
    }

    /// <summary>
    /// Runs only during a drag that the host can handle for a null request. It ends the drag and
    /// marks the Shapes stage dirty, so the next `Selection()` reloads from the host. The `finally`
    /// block pairs `EndAsync` with `BeginAsync` even if execute throws.
    /// </summary>
    internal async ActionResult SelectShapes(Context context)
    {
        if (this.IsDragging() && this.Host().CanHandle((OperationRequest)null))
        {
            await ActionHelper.Configure(context.BeginAsync());
            try
            {
                this.ResetDrag();
                this.Context().RenderState().Mark(RenderStage.Shapes);
                await ActionHelper.Configure(this.Host().ExecuteAsync(context, ExecuteFlags.Redraw | ExecuteFlags.Notify));
            }
            finally
            {
                await ActionHelper.Configure(context.EndAsync());
            }
        }
    }

    /// <summary>
    /// Snapshots the shapes built from the cached selection ids, not the host's selected range.
    /// </summary>
    internal void SaveShapes()
    {
        SpreadsheetGear.Shapes.IShapeRange range = this.SelectedShapes();
        this.savedShapes = this.Host().Capture(range);
    }

    /// <summary>
    /// Uses the snapshot from `SaveShapes`, which is null if none was taken. It invalidates the
    /// shapes view only when the host reports that it moved something.
    /// </summary>
    internal void MoveSelection(int left, int top, int right, int bottom, MoveKind kind)
    {
        SpreadsheetGear.Shapes.IShapeRange range = this.SelectedShapes();
        if (this.Host().Move(range, this.savedShapes, left, top, right, bottom, kind))
            this.ViewState().Invalidate(CellRange.Empty, ChangeKind.Shapes, ExecuteFlags.Notify);
    }

    internal void ClearSavedShapes()
    {
        this.savedShapes = (System.Collections.Generic.List<ShapeSnapshot>)null;
    }

    /// <summary>
    /// Yields a chart only for a single selected shape whose host lookup is of chart kind; every
    /// other case yields null.
    /// </summary>
    private async ClipboardResult<ChartShape> GetSelectedChartAsync(Context context)
    {
        Formatting current = this.Selection();
        if (!current.IsSingle())
            return null;

        SpreadsheetGear.Shapes.IShape shape = current.Single();
        Pair<EditContext, SelectionContext> found = await this.TrySelectShape(context, shape);
        EditContext edit = found.First;
        if (edit != null && edit.ShapeKind() == SpreadsheetGear.Shapes.ShapeType.Chart)
            return (ChartShape)(object)edit;

        return null;
    }

    /// <summary>
    /// Rebuilds a host range from the cached selection's ids, which is how the cached state is
    /// compared with and applied to the host.
    /// </summary>
    private SpreadsheetGear.Shapes.IShapeRange SelectedShapes()
    {
        return ColorResolver.ToRange(this.Shapes(), this.Selection().Ids());
    }

    /// <summary>
    /// Clears the selection as Deferred with no execute flags. This leaves the Clear mode pending,
    /// so a later `CheckLayout` commits it and runs the redraw.
    /// </summary>
    ClipboardResult<bool> IRangeOperations.TryGetRange(Context context)
    {
        return this.ApplySelectionAsync(context, (SpreadsheetGear.Shapes.IShape)null, DragMode.Clear, UpdateFlags.Deferred, ExecuteFlags.None);
    }

    ActionResult IRangeOperations.CheckLayout(Context context)
    {
        return ActionHelper.Configure<bool>(this.CheckLayoutAsync(context));
    }

    /// <summary>
    /// This interface member routes to `SelectShapes`, not to the class's `GetRangeCount`.
    /// </summary>
    ActionResult IRangeOperations.GetRangeCount(Context context)
    {
        return ActionHelper.Configure(this.SelectShapes(context));
    }

    /// <summary>
    /// On the primary path it fails when the shape action is disabled, Shift or Control is held, or
    /// the plot area is not selectable; otherwise it attaches the component to the primary action.
    /// Otherwise an embedded chart with a multi-shape selection goes to the shape action. So does
    /// any modifier with a multi-shape selection, which also turns selection tracking off.
    /// </summary>
    async ClipboardResult<Pair<bool, ChartComponent>> IRangeOperations.CheckPasteAsync(Context context, PlotAreaFormat plotArea, OperationRequest request, ChartComponent component, bool usePrimary)
    {
        bool enabled = this.shapeAction.IsEnabled();
        bool shift = request.IsShift();
        bool control = request.IsControl();
        if (usePrimary)
        {
            if (!enabled || shift || control || !plotArea.Options().IsSelectable())
                return new Pair<bool, ChartComponent>(false, (ChartComponent)null);
            this.PrimaryAction().Attach(component);
            return new Pair<bool, ChartComponent>(true, this.PrimaryAction());
        }

        ChartShape chart = (object)plotArea.Owner() as ChartShape;
        Formatting current = this.Selection();
        bool single = current.IsSingle();
        if (chart.IsEmbedded() && !single)
            return new Pair<bool, ChartComponent>(true, this.shapeAction);

        if ((shift | control) && !single)
        {
            current.SetTracking(false);
            return new Pair<bool, ChartComponent>(true, this.shapeAction);
        }

        // Past the multi-selection cases tracking is turned on. A hidden chart, or a declined
        // confirmation, reports handled with no component. An accepted confirmation reports not
        // handled.
        current.SetTracking(true);
        bool handled = chart.IsHidden();
        if (!handled)
            handled = !await ActionHelper.Configure<bool>(this.Document().ConfirmAsync(context));

        if (handled)
            return new Pair<bool, ChartComponent>(true, (ChartComponent)null);

        return new Pair<bool, ChartComponent>(false, (ChartComponent)null);
    }

    /// <summary>
    /// Returns the chart's painter only when the shape with that id is found and is a chart;
    /// otherwise it returns null.
    /// </summary>
    PlotAreaFormat IRangeOperations.FindPlotArea(Context context, int shapeId)
    {
        EditContext edit = this.Host().FindById(context, shapeId);
        if (edit != null && edit.ShapeKind() == SpreadsheetGear.Shapes.ShapeType.Chart)
            return ((object)edit as ChartShape).Painter();
        return (PlotAreaFormat)null;
    }

    OperationRequest IRangeOperations.TranslateRequest(OperationRequest request)
    {
        return this.Host().Translate(request);
    }

    /// <summary>
    /// Commits the host's pending work before replacing the selection with the chart's shape. No
    /// execute flags are passed, so the caller is left to redraw.
    /// </summary>
    async ClipboardResult<bool> IRangeOperations.SelectChartAsync(Context context, PlotAreaFormat plotArea)
    {
        await ActionHelper.Configure(this.Host().CommitAsync(context));
        return await ActionHelper.Configure<bool>(this.ApplySelectionAsync(context, (SpreadsheetGear.Shapes.IShape)plotArea.Chart().Shape(), DragMode.Replace, UpdateFlags.None, ExecuteFlags.None));
    }

    ActionResult IRangeOperations.Execute(Context context, ExecuteFlags flags)
    {
        return this.Host().ExecuteAsync(context, flags);
    }

    bool IRangeOperations.CanHandle(OperationRequest request)
    {
        return this.Host().CanHandle(request);
    }
}
