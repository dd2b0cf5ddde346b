/*
 * Models one pane of a split or frozen worksheet window: it keeps the pane's rectangle and index,
 * works out which side of each split it sits on, and hands painting, hit testing and shape lookup
 * to its CoordinateMapper, CellPainter3 and CellSource helpers. Scroll offsets live in the
 * window's SpanInfo, keyed by right/bottom side, and the Extent properties turn them into pixel
 * shifts. Positive offsets are compressed on a log scale and negative ones are used as they are.
 * ScrollByAsync adds to those offsets and turns whole column or row sizes into scroll-position
 * steps while holding the window's transform lock. PaintAsync turns the same extents into copy
 * rectangles and clip strips. SetBounds must run before any painting, because painting is skipped
 * until it sets the ready flag.
 */
using System;
using System.Collections.Generic;

internal abstract class SelectionContext : Rendering.ElementBase, IPaneView
{
    /// <summary>
    /// Owning window state. Every split, geometry, origin, lock and notification query in this
    /// class goes through it, and it is set only in the constructor.
    /// </summary>
    private RowLayoutState window;
    private CoordinateMapper coordinateMap;
    private CellPainter3 cellPainter;
    /// <summary>
    /// Background rectangles that PaintFill rebuilds on each background pass to cover pane area
    /// beyond the sheet content.
    /// </summary>
    private GroupNode.UIElementList fillElements;
    /// <summary>
    /// Pane rectangle set by SetBounds; every Bounds* accessor and HitTest read it.
    /// </summary>
    private CellRange bounds;
    /// <summary>
    /// Index into the window's pane data. Together with the lock flags it decides whether this pane
    /// is a right and/or bottom pane.
    /// </summary>
    private int paneIndex;
    /// <summary>
    /// False until SetBounds runs. The paint passes in ScrollAsync and the whole of PaintAsync do
    /// nothing while it is false.
    /// </summary>
    private bool uiReady;
    /// <summary>
    /// Multipliers written by UpdateHorizontalScale/UpdateVerticalScale and read by ResizeAsync to
    /// scale back the stored offsets.
    /// </summary>
    private float horizontalScale;
    private float verticalScale;
    /// <summary>
    /// Zoom captured at the first zoom step in ScrollByAsync. 0 means none is captured yet, and
    /// ResetScale returns it to 0 so the next step captures again.
    /// </summary>
    private int baseZoom;
    /// <summary>
    /// Running product of the zoomDelta values applied to baseZoom since the capture.
    /// </summary>
    private float zoomFactor;

    /// <summary>
    /// Subclasses supply the shape views. The IPaneView CreateStartShapeView/CreateEndShapeView
    /// members forward here unchanged.
    /// </summary>
    internal abstract ShapeView CreateStartShape(EditContext.ShapeLocation location, SpreadsheetGear.Shapes.IShape shape);
    internal abstract ShapeView CreateEndShape(EditContext.ShapeLocation location, SpreadsheetGear.Shapes.IShape shape);

    /// <summary>
    /// A direct cast, so it throws InvalidCastException if the window info is not a SpanInfo.
    /// </summary>
    internal Worksheet.SpanInfo View
    {
        get
        {
            return (Worksheet.SpanInfo)WindowInfo;
        }
    }

    /// <summary>
    /// Keyed by IsRightPane, so all panes on the same side of a horizontal split read and write one
    /// shared offset in the view.
    /// </summary>
    private float HorizontalOffset
    {
        get
        {
            return View.GetHorizontalOffset(IsRightPane);
        }
        set
        {
            View.SetHorizontalOffset(IsRightPane, value);
        }
    }

    /// <summary>
    /// Keyed by IsBottomPane, so panes above or below a vertical split each share one stored
    /// offset.
    /// </summary>
    private float VerticalOffset
    {
        get
        {
            return View.GetVerticalOffset(IsBottomPane);
        }
        set
        {
            View.SetVerticalOffset(IsBottomPane, value);
        }
    }

    /// <summary>
    /// Compresses a positive offset: it is capped at size, then mapped through log base 512 of
    /// (offset/size + 1), times size. Example: size 512, offset 512 gives log512(2) = 1/9, times
    /// 512 ≈ 56.9, rounded to 57. The result never exceeds about size/9. A size of 0 or less yields
    /// 0.
    /// </summary>
    private static int ScaleOffset(double offset, int size)
    {
        int result = 0;
        if (size > 0)
        {
            if (offset > size)
            {
                offset = size;
            }
            result = (int)Math.Round(Math.Log(offset / size + 1d, 512d) * size);
        }
        return result;
    }

    /// <summary>
    /// Pixel shift for the pane. Offsets of zero or below are only rounded (offset -7.6 gives -8).
    /// Positive offsets go through ScaleOffset against the pane width. PaintAsync and ScrollByAsync
    /// depend on the sign.
    /// </summary>
    internal int HorizontalExtent
    {
        get
        {
            if (HorizontalOffset <= 0f)
            {
                return (int)Math.Round((double)HorizontalOffset);
            }
            return ScaleOffset((double)HorizontalOffset, BoundsWidth);
        }
    }

    /// <summary>
    /// Vertical counterpart of HorizontalExtent, scaled against the pane height.
    /// </summary>
    internal int VerticalExtent
    {
        get
        {
            if (VerticalOffset <= 0f)
            {
                return (int)Math.Round((double)VerticalOffset);
            }
            return ScaleOffset((double)VerticalOffset, BoundsHeight);
        }
    }

    /// <summary>
    /// The helpers receive this pane so they can query it. Bounds stay empty and uiReady stays
    /// false until SetBounds is called.
    /// </summary>
    internal SelectionContext(RowLayoutState window)
    {
        this.window = window;
        this.coordinateMap = new CoordinateMapper(this);
        this.cellPainter = new CellPainter3(this);
        this.fillElements = new GroupNode.UIElementList();
    }

    internal CellRange Bounds
    {
        get
        {
            return bounds;
        }
    }
    internal int BoundsX
    {
        get
        {
            return bounds.X;
        }
    }
    internal int BoundsY
    {
        get
        {
            return bounds.Y;
        }
    }
    internal int BoundsWidth
    {
        get
        {
            return bounds.Width;
        }
    }
    internal int BoundsHeight
    {
        get
        {
            return bounds.Height;
        }
    }
    internal int BoundsRight
    {
        get
        {
            return bounds.Right;
        }
    }
    internal int BoundsBottom
    {
        get
        {
            return bounds.Bottom;
        }
    }
    internal PaneLayout CurrentLayout
    {
        get
        {
            return CellPainter.Layout;
        }
    }
    /// <summary>
    /// Only the right pane of a horizontal split may scroll left; without a horizontal split any
    /// pane can.
    /// </summary>
    internal bool CanScrollLeft
    {
        get
        {
            return !HasHorizontalSplit || IsRightPane;
        }
    }
    internal bool CanScrollUp
    {
        get
        {
            return !HasVerticalSplit || IsBottomPane;
        }
    }
    internal bool IsSplitPane
    {
        get
        {
            return Window.IsSplit;
        }
    }
    internal bool HasHorizontalSplit
    {
        get
        {
            return Window.HasHorizontalSplit;
        }
    }
    internal bool HasVerticalSplit
    {
        get
        {
            return Window.HasVerticalSplit;
        }
    }
    internal SheetHeaderPanel GetRenderer
    {
        get
        {
            return CoordinateMap.HeaderPanel;
        }
    }
    /// <summary>
    /// Order always returns Descending here, so this is true unless a subclass overrides it.
    /// </summary>
    internal virtual bool IsNormalKind
    {
        get
        {
            return Order == SortOrder2.Descending;
        }
    }
    internal int HorizontalSplitLimit
    {
        get
        {
            return Window.HorizontalSplitLimit;
        }
    }
    internal int VerticalSplitLimit
    {
        get
        {
            return Window.VerticalSplitLimit;
        }
    }
    internal ScrollModel GetScrollModel
    {
        get
        {
            return CoordinateMap.ScrollModel;
        }
    }
    internal bool IsNotFrozenColumn
    {
        get
        {
            return !IsRightPane;
        }
    }
    internal bool IsNotFrozenRow
    {
        get
        {
            return !IsBottomPane;
        }
    }
    /// <summary>
    /// Last column this pane can scroll to: the geometry's last column, capped at the split limit
    /// for the left pane of a horizontal split.
    /// </summary>
    internal int HorizontalScrollOrigin
    {
        get
        {
            int column = GetGeometry.LastColumn;
            if (HasHorizontalSplit && IsNotFrozenColumn)
            {
                column = Math.Min(column, HorizontalSplitLimit);
            }
            return column;
        }
    }
    /// <summary>
    /// Window coordinate where HorizontalScrollOrigin ends, taken from Window.GetColumnEnd.
    /// </summary>
    internal int ColumnAt
    {
        get
        {
            return Window.GetColumnEnd(HorizontalScrollOrigin);
        }
    }
    internal int VerticalScrollOrigin
    {
        get
        {
            int row = GetGeometry.LastRow;
            if (HasVerticalSplit && IsNotFrozenRow)
            {
                row = Math.Min(row, VerticalSplitLimit);
            }
            return row;
        }
    }
    internal int RowAt
    {
        get
        {
            return Window.GetRowEnd(VerticalScrollOrigin);
        }
    }
    /// <summary>
    /// First column this pane may show. The right pane of a horizontal split starts just past the
    /// split limit (limit 4 gives 5). The left pane is raised to its pane data's ScrollColumn.
    /// </summary>
    internal int FirstScrollColumn
    {
        get
        {
            int column = GetGeometry.FirstColumn;
            if (HasHorizontalSplit)
            {
                if (IsRightPane)
                {
                    column = Math.Max(column, HorizontalSplitLimit + 1);
                }
                else
                {
                    column = Math.Max(column, ActiveColumnPane.ScrollColumn);
                }
            }
            return column;
        }
    }
    /// <summary>
    /// Window coordinate where FirstScrollColumn starts.
    /// </summary>
    internal int ColumnOffset
    {
        get
        {
            return Window.GetColumnStart(FirstScrollColumn);
        }
    }
    /// <summary>
    /// Same rule as FirstScrollColumn for rows: the bottom pane starts past the vertical split
    /// limit, and the top pane is raised to its pane data's ScrollRow.
    /// </summary>
    internal int FirstScrollRow
    {
        get
        {
            int row = GetGeometry.FirstRow;
            if (HasVerticalSplit)
            {
                if (IsBottomPane)
                {
                    row = Math.Max(row, VerticalSplitLimit + 1);
                }
                else
                {
                    row = Math.Max(row, ActiveColumnPane.ScrollRow);
                }
            }
            return row;
        }
    }
    internal int RowOffset
    {
        get
        {
            return Window.GetRowStart(FirstScrollRow);
        }
    }
    internal Overlay GetOverlay
    {
        get
        {
            return CoordinateMap.Overlay;
        }
    }
    internal bool IsUiReady
    {
        get
        {
            return uiReady;
        }
    }
    /// <summary>
    /// Lets SurfaceCollection.SetAllUiReady switch painting on or off for every pane; SetBounds
    /// also sets it to true.
    /// </summary>
    internal void SetUiReady(bool value)
    {
        uiReady = value;
    }
    /// <summary>
    /// Pane data at paneIndex. IsPaneActive compares it by reference with WindowInfo.ActivePane,
    /// and the ScrollColumn/ScrollRow members read and write it.
    /// </summary>
    internal Worksheet.SpanInfo.PaneData ActiveColumnPane
    {
        get
        {
            return View.GetPane(paneIndex);
        }
    }
    internal int PaneIndex
    {
        get
        {
            return paneIndex;
        }
    }
    internal CoordinateMapper CoordinateMap
    {
        get
        {
            return coordinateMap;
        }
    }
    internal SheetLayout Metrics
    {
        get
        {
            return CoordinateMap.Layout;
        }
    }
    internal CellPainter3 CellPainter
    {
        get
        {
            return cellPainter;
        }
    }
    internal EditContext.ShapeLocation CellSource
    {
        get
        {
            return CoordinateMap.Shapes;
        }
    }
    internal bool IsScrollLocked
    {
        get
        {
            return Window.IsHorizontallyLocked;
        }
    }
    /// <summary>
    /// True only when horizontal locking is on and the index is 1 or 3, which are the right-hand
    /// panes in the index layout IsBottomPane uses.
    /// </summary>
    internal bool IsRightPane
    {
        get
        {
            return IsScrollLocked && (PaneIndex == 1 || PaneIndex == 3);
        }
    }
    internal bool IsVerticallyLocked
    {
        get
        {
            return Window.IsVerticallyLocked;
        }
    }
    /// <summary>
    /// With only vertical locking, index 1 is the bottom pane. With both locks, indices 2 and 3 are
    /// bottom panes, so 0 is top-left, 1 top-right, 2 bottom-left and 3 bottom-right.
    /// </summary>
    internal bool IsBottomPane
    {
        get
        {
            if (IsVerticallyLocked)
            {
                if (!IsScrollLocked)
                {
                    return PaneIndex == 1;
                }
                return PaneIndex > 1;
            }
            return false;
        }
    }
    internal override ElementKind ElementKind
    {
        get
        {
            return ElementKind.Pane;
        }
    }
    internal IWorkbookApplication GetSession
    {
        get
        {
            return Window.Application;
        }
    }
    internal Geometry GetGeometry
    {
        get
        {
            return Window.Geometry;
        }
    }
    internal RowLayoutState Window
    {
        get
        {
            return window;
        }
    }
    internal SpreadsheetGear.IWorksheetWindowInfo WindowInfo
    {
        get
        {
            return Window.WindowInfo;
        }
    }

    /// <summary>
    /// Widens range when the point is over headers: a row-header or corner hit spans all geometry
    /// rows, a column-header or corner hit spans all geometry columns, and a corner hit does both.
    /// </summary>
    internal void ApplyBorders(ChartComponent component, ref CellRange2 range, int x, int y)
    {
        bool isColumnHeader, isRowHeader, isCorner;
        GetRenderFlags(component, x, y, out isColumnHeader, out isRowHeader, out isCorner);
        if (isCorner | isRowHeader)
        {
            range.SetFirstRow(GetGeometry.FirstRow);
            range.SetLastRow(GetGeometry.LastRow);
        }
        if (isCorner | isColumnHeader)
        {
            range.SetFirstColumn(GetGeometry.FirstColumn);
            range.SetLastColumn(GetGeometry.LastColumn);
        }
    }

    /// <summary>
    /// Recomputes column metrics only when the scroll model reports a horizontal change, holding
    /// the transform lock and releasing it in finally even if UpdateColumns throws. Metrics is
    /// returned either way.
    /// </summary>
    internal SheetLayout RefreshHorizontal()
    {
        if (GetScrollModel.HorizontalChanged)
        {
            ChartTransform transform = AcquireLock();
            try
            {
                Metrics.UpdateColumns(transform);
            }
            finally
            {
                ReleaseLock();
            }
        }
        return Metrics;
    }

    /// <summary>
    /// Row counterpart of RefreshHorizontal. LoadShapesAsync and the SurfaceCollection lookups call
    /// it before reading row positions.
    /// </summary>
    internal SheetLayout RefreshVertical()
    {
        if (GetScrollModel.VerticalChanged)
        {
            ChartTransform transform = AcquireLock();
            try
            {
                Metrics.UpdateRows(transform);
            }
            finally
            {
                ReleaseLock();
            }
        }
        return Metrics;
    }

    /// <summary>
    /// With scrollable set, it picks panes not on the frozen/right (or bottom) side. Otherwise it
    /// picks the right or bottom pane. CollectPanes and FindPaneByState filter with it.
    /// </summary>
    internal bool IsEdgeReached(bool scrollable, bool vertical)
    {
        if (scrollable)
        {
            if (!vertical)
            {
                return IsNotFrozenColumn;
            }
            return IsNotFrozenRow;
        }
        if (!vertical)
        {
            return IsRightPane;
        }
        return IsBottomPane;
    }

    internal virtual void OnAttach(object target)
    {
    }

    internal virtual void OnDetach(object target)
    {
    }

    /// <summary>
    /// Clears the pane's elements first, then invalidates the mapper, cell painter, shapes and
    /// shape layout inside one BeginUpdate/EndUpdate bracket on the same cell.
    /// </summary>
    internal void Invalidate(Cell cell)
    {
        ResetElements(cell);
        BeginUpdate(cell, false);
        CoordinateMap.Invalidate(cell);
        CellPainter.Invalidate(cell);
        CellSource.Invalidate(cell);
        CellSource.Layout.Invalidate(cell);
        EndUpdate(cell, false);
    }

    internal void ResetCache()
    {
        CoordinateMap.ResetCache();
    }

    internal virtual void RenderSurface(Cell cell)
    {
        CoordinateMap.Render(cell);
    }

    internal ChartTransform AcquireLock()
    {
        return Window.AcquireTransform();
    }

    internal void ReleaseLock()
    {
        Window.ReleaseTransform();
    }

    /// <summary>
    /// First tests the point, mapped to local coordinates, against the pane bounds. With clip it
    /// also requires the raw point to lie inside the content width and height. If that fails and
    /// includeHeaders is set, the header hit region decides.
    /// </summary>
    internal bool HitTest(int x, int y, bool clip, bool includeHeaders)
    {
        bool hit = bounds.Contains(CoordinateMap.ToLocalX(x), CoordinateMap.ToLocalY(y));
        if (hit & clip)
        {
            hit = x < Metrics.ContentWidth && y < Metrics.ContentHeight;
        }
        if (!hit & includeHeaders)
        {
            hit = CellPainter.HitRegion.HitTest(x, y, (ChartComponent)Window.Component);
        }
        return hit;
    }

    /// <summary>
    /// isCorner comes from the header panel's ContainsCell test rather than a header hit test.
    /// </summary>
    internal void GetRenderFlags(ChartComponent component, int x, int y, out bool isColumnHeader, out bool isRowHeader, out bool isCorner)
    {
        isColumnHeader = GetRenderer.IsHitColumnHeader(component, x, y, false);
        isRowHeader = GetRenderer.IsHitRowHeader(component, x, y, false);
        isCorner = GetRenderer.ContainsCell(x, y);
    }

    internal void GetCellEdges(int x, int y, out bool nearLeft, out bool nearRight, out bool nearTop, out bool nearBottom, out bool nearCorner)
    {
        nearLeft = GetOverlay.IsNearLeft(x, y);
        nearRight = GetOverlay.IsNearRight(x, y);
        nearTop = GetOverlay.IsNearTop(x, y);
        nearBottom = GetOverlay.IsNearBottom(x, y);
        nearCorner = GetOverlay.IsNearCorner(x, y);
    }

    /// <summary>
    /// Records index and bounds, passes the pixel edges to the mapper and enables painting. Until
    /// this runs, PaintAsync returns at once and the ScrollAsync paint calls are skipped.
    /// </summary>
    internal void SetBounds(int paneIndex, CellRange bounds, int left, int top, int right, int bottom)
    {
        this.paneIndex = paneIndex;
        this.bounds = bounds;
        CoordinateMap.SetBounds(bounds, left, top, right, bottom);
        uiReady = true;
    }

    /// <summary>
    /// A window with one pane state treats its only pane as active for any side. Hover and
    /// Selection compare pane indices stored on the window.
    /// </summary>
    internal bool IsPaneActive(PaneSide side)
    {
        if (Window.PaneStates.Count == 1)
        {
            return true;
        }
        switch (side)
        {
            case PaneSide.Hover:
                return Window.Hover.PaneIndex == PaneIndex;
            case PaneSide.Selection:
                return Window.Selection.PaneIndex == PaneIndex;
        }
        // Any other side compares the window's active pane with this pane's data by object
        // identity.
        return (object)WindowInfo.ActivePane == (object)ActiveColumnPane;
    }

    /// <summary>
    /// In a split window every pane counts as focused; otherwise only the pane holding the
    /// selection does.
    /// </summary>
    internal bool IsFocusedPane()
    {
        return IsPaneActive(PaneSide.Selection) || IsSplitPane;
    }

    /// <summary>
    /// Bottom panes show only rows past the vertical split limit, and others only rows up to it;
    /// columns follow the same rule. Example: limit 5, row 5 is hidden in the bottom pane and shown
    /// in the top pane.
    /// </summary>
    internal bool IsVisibleCell(int row, int column)
    {
        if (HasVerticalSplit)
        {
            if (IsBottomPane)
            {
                if (row <= VerticalSplitLimit)
                {
                    return false;
                }
            }
            else if (row > VerticalSplitLimit)
            {
                return false;
            }
        }
        if (HasHorizontalSplit)
        {
            if (IsRightPane)
            {
                if (column <= HorizontalSplitLimit)
                {
                    return false;
                }
            }
            else if (column > HorizontalSplitLimit)
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Renders this pane inside its own update bracket before the base refresh runs.
    /// </summary>
    internal override void OnRefresh(Cell cell, ViewState state)
    {
        BeginUpdate(cell, false);
        RenderSurface(cell);
        EndUpdate(cell, false);
        base.OnRefresh(cell, state);
    }

    /// <summary>
    /// Left panes start at the window origin, shifted by the first pane's extent when includeOffset
    /// is set. Right panes without offset start after the first pane's width plus, outside split
    /// mode, the splitter. Example: origin 20, width 300, splitter 4 gives 324.
    /// </summary>
    internal int GetScrollEndX(bool includeOffset)
    {
        SelectionContext first = Window.Panes[0];
        if (!IsRightPane)
        {
            if (!includeOffset)
            {
                return Window.OriginX;
            }
            return Window.OriginX + first.HorizontalExtent;
        }
        if (!includeOffset)
        {
            if (Order != SortOrder2.Custom)
            {
                int x = Window.OriginX + first.BoundsWidth;
                if (!IsSplitPane)
                {
                    x += Window.Splitter.Width;
                }
                return x;
            }
            // Custom order places the right pane after the first pane's full layout width.
            return first.Metrics.TotalWidth;
        }
        // With includeOffset, a right pane uses its own mapper origin and extent rather than the
        // first pane's.
        return CoordinateMap.OriginX + HorizontalExtent;
    }

    internal int GetScrollEndY(bool includeOffset)
    {
        SelectionContext first = Window.Panes[0];
        if (!IsBottomPane)
        {
            if (!includeOffset)
            {
                return Window.OriginY;
            }
            return Window.OriginY + first.VerticalExtent;
        }
        if (!includeOffset)
        {
            if (Order != SortOrder2.Custom)
            {
                int y = Window.OriginY + first.BoundsHeight;
                if (!IsSplitPane)
                {
                    y += Window.Splitter.Height;
                }
                return y;
            }
            return first.Metrics.TotalHeight;
        }
        return CoordinateMap.OriginY + VerticalExtent;
    }

    /// <summary>
    /// Shifts the surface to the pane's scroll end (with extent when isActive), invalidates, then
    /// runs the one painter that matches the pass inside a second update bracket. The translation
    /// is undone at the end so the next pane starts from the same origin.
    /// </summary>
    internal virtual async ActionResult ScrollAsync(Context context, SurfaceSource source, bool isActive)
    {
        Cell surface = source.Surface;
        int offsetX = GetScrollEndX(isActive);
        int offsetY = GetScrollEndY(isActive);
        surface.Translate(offsetX, offsetY);
        Invalidate(surface);
        BeginUpdate(surface, true);
        switch (source.Pass)
        {
            case RenderPass.Background:
                if (IsUiReady)
                {
                    await ActionHelper.Configure(CoordinateMap.PaintAsync(context, surface));
                }
                // Fill is rebuilt on every background pass, even before SetBounds has marked the
                // pane ready.
                PaintFill(surface);
                break;
            case RenderPass.Cells:
                if (IsUiReady)
                {
                    await ActionHelper.Configure(CellPainter.PaintAsync(context, surface));
                }
                break;
            case RenderPass.Shapes:
                if (IsUiReady)
                {
                    await ActionHelper.Configure(CellSource.PaintAsync(context, surface));
                }
                break;
            case RenderPass.ShapeLayout:
                if (IsUiReady)
                {
                    await ActionHelper.Configure(CellSource.Layout.PaintAsync(context, surface));
                }
                break;
            case RenderPass.Overlay:
                if (IsUiReady)
                {
                    CellPainter.PaintOverlay(surface);
                }
                break;
        }
        EndUpdate(surface, true);
        surface.Translate(-offsetX, -offsetY);
    }

    /// <summary>
    /// Pane size from origin 0,0. Only Custom order grows it to the layout's total size when that
    /// is larger.
    /// </summary>
    internal CellRange GetExtent
    {
        get
        {
            int width = BoundsWidth;
            int height = BoundsHeight;
            if (Order == SortOrder2.Custom)
            {
                SheetLayout layout = Metrics;
                if (layout.TotalWidth > width)
                {
                    width = layout.TotalWidth;
                }
                if (layout.TotalHeight > height)
                {
                    height = layout.TotalHeight;
                }
            }
            return new CellRange(0, 0, width, height);
        }
    }

    /// <summary>
    /// Drops rectangles with zero or negative width or height, so callers can pass empty frozen
    /// areas without checking.
    /// </summary>
    internal static void AddRectangle(ValueList<ElementRect> rects, int x, int y, int offsetX, int offsetY, int width, int height)
    {
        if (width > 0 && height > 0)
        {
            ElementRect rect = default(ElementRect);
            rect.location = new CellValue2(x, y);
            rect.offset = new CellValue2(offsetX, offsetY);
            rect.dimensions = new CellSize(width, height);
            rects.Add(rect);
        }
    }

    /// <summary>
    /// Builds the copy rectangles and clip strips for this pane. Positive extents leave a gap
    /// inside the pane that is clipped. Negative extents shift where the copy is taken from in the
    /// layout. Any area past the content is clipped too. The pane is then split into up to four
    /// quadrants around the frozen area.
    /// </summary>
    internal async ActionResult PaintAsync(Context context, Cell surface, ValueList<ElementRect> rects, ClipRegion clip)
    {
        if (!IsUiReady)
        {
            return;
        }
        await ActionHelper.Configure(CoordinateMap.PrepareAsync(context, surface));
        int x = GetScrollEndX(false);
        int y = GetScrollEndY(false);
        // Non-Custom order first adds one rectangle for the whole pane at its scroll end.
        if (Order != SortOrder2.Custom)
        {
            AddRectangle(rects, x, y, BoundsX, BoundsY, BoundsWidth, BoundsHeight);
        }
        SheetLayout layout = Metrics;
        CellRange area = new CellRange(x, y, layout.TotalWidth, layout.TotalHeight);
        int frozenWidth = layout.FrozenWidth;
        // A non-zero frozen size is widened by one unit, so clip strips and destination rectangles
        // start one past FrozenWidth; source positions still use FrozenWidth itself.
        if (frozenWidth != 0)
        {
            frozenWidth++;
        }
        int frozenHeight = layout.FrozenHeight;
        if (frozenHeight != 0)
        {
            frozenHeight++;
        }
        int extentX = HorizontalExtent;
        int extentY = VerticalExtent;
        int gapX = 0;
        int gapY = 0;
        int width = BoundsWidth;
        int height = BoundsHeight;
        // A positive extent opens a gap right after the frozen columns. That strip is clipped, its
        // width is kept in gapX, and extentX is zeroed so it no longer shifts the source.
        if (extentX > 0)
        {
            clip.Add(BoundsX + frozenWidth, BoundsY, BoundsX + frozenWidth + extentX - 1, BoundsY + height - 1);
            gapX = extentX;
            extentX = 0;
        }
        if (extentY > 0)
        {
            clip.Add(BoundsX, BoundsY + frozenHeight, BoundsX + width - 1, BoundsY + frozenHeight + extentY - 1);
            gapY = extentY;
            extentY = 0;
        }
        // After negation only a former negative extent stays non-zero, now as a positive source
        // shift. Example: -20 becomes 20, so copying starts 20 units into the scrolled columns.
        extentX = -extentX;
        extentY = -extentY;
        // Width covered by content: layout width plus any gap, minus any source shift. Example:
        // total 500, gap 30 gives 530. A pane of width 600 then leaves 70 that is clipped below.
        int usedWidth = area.Width + gapX - extentX;
        int usedHeight = area.Height + gapY - extentY;
        int restWidth = width - usedWidth;
        int restHeight = height - usedHeight;
        // The bottom remainder is clipped first and height is reduced, so the right-hand strip
        // clipped next does not overlap it.
        if (restHeight > 0)
        {
            clip.Add(BoundsX, BoundsY + usedHeight, BoundsX + width - 1, BoundsY + usedHeight + restHeight - 1);
            height -= restHeight;
        }
        if (restWidth > 0 && height > 0)
        {
            clip.Add(BoundsX + usedWidth, BoundsY, BoundsX + usedWidth + restWidth - 1, BoundsY + height - 1);
            width -= restWidth;
        }
        // Either value being non-zero means the pane scrolled horizontally, so the frozen columns
        // and the scrolled body become separate rectangles; the same check is made for rows.
        if ((extentX | gapX) != 0)
        {
            if ((extentY | gapY) != 0)
            {
                AddRectangle(rects, area.X, area.Y, BoundsX, BoundsY, frozenWidth, frozenHeight);
                // Each quadrant takes its source past FrozenWidth/FrozenHeight plus the extent
                // shift, and places its destination past the widened frozen size plus the gap.
                AddRectangle(rects, area.X, area.Y + layout.FrozenHeight + extentY, BoundsX, BoundsY + frozenHeight + gapY, frozenWidth, height - frozenHeight - gapY);
                AddRectangle(rects, area.X + layout.FrozenWidth + extentX, area.Y, BoundsX + frozenWidth + gapX, BoundsY, width - frozenWidth - gapX, frozenHeight);
                AddRectangle(rects, area.X + layout.FrozenWidth + extentX, area.Y + layout.FrozenHeight + extentY, BoundsX + frozenWidth + gapX, BoundsY + frozenHeight + gapY, width - frozenWidth - gapX, height - frozenHeight - gapY);
            }
            else
            {
                AddRectangle(rects, area.X, area.Y, BoundsX, BoundsY, frozenWidth, height);
                AddRectangle(rects, area.X + layout.FrozenWidth + extentX, area.Y, BoundsX + frozenWidth + gapX, BoundsY, width - frozenWidth - gapX, height);
            }
        }
        else if ((extentY | gapY) != 0)
        {
            AddRectangle(rects, area.X, area.Y, BoundsX, BoundsY, width, frozenHeight);
            AddRectangle(rects, area.X, area.Y + layout.FrozenHeight + extentY, BoundsX, BoundsY + frozenHeight + gapY, width, height - frozenHeight - gapY);
        }
        else
        {
            AddRectangle(rects, area.X, area.Y, BoundsX, BoundsY, width, height);
        }
    }

    /// <summary>
    /// Sets horizontalScale and returns whether the pane has a positive horizontal extent.
    /// </summary>
    internal bool UpdateHorizontalScale()
    {
        return ComputeScale(HorizontalExtent, Metrics.ColumnHeaders, out horizontalScale);
    }

    internal bool UpdateVerticalScale()
    {
        return ComputeScale(VerticalExtent, Metrics.RowHeaders, out verticalScale);
    }

    /// <summary>
    /// Gives -0.5 for a positive extent and 0 otherwise; headers is not read.
    /// </summary>
    private static bool ComputeScale(int extent, ResizeOutcome.HeaderSpanList headers, out float scale)
    {
        if (extent > 0)
        {
            scale = -0.5f;
            return true;
        }
        scale = 0f;
        return false;
    }

    /// <summary>
    /// Scrolls back by the stored offset times the scale. Example: offset 100 with scale -0.5
    /// scrolls by -50. Offsets whose extent then rounds to zero are cleared.
    /// </summary>
    internal async ActionResult ResizeAsync(Context context, ResizeInfo resize)
    {
        float scrollX = HorizontalOffset * horizontalScale;
        float scrollY = VerticalOffset * verticalScale;
        await ActionHelper.Configure(ScrollByAsync(context, scrollX, scrollY, 0f, resize));
        if (HorizontalExtent == 0)
        {
            HorizontalOffset = 0f;
        }
        if (VerticalExtent == 0)
        {
            VerticalOffset = 0f;
        }
    }

    /// <summary>
    /// Makes the next zoom step in ScrollByAsync capture the current zoom as a fresh base.
    /// </summary>
    internal void ResetScale()
    {
        baseZoom = 0;
    }

    /// <summary>
    /// Applies a scroll and optional zoom delta. Offsets grow by the requested amount, whole
    /// columns or rows are consumed into scroll-position changes, and the window scroller is told.
    /// It returns true when a forward scroll ran out of columns or rows.
    /// </summary>
    internal async ClipboardResult<bool> ScrollByAsync(Context context, float scrollX, float scrollY, float zoomDelta, ResizeInfo resize)
    {
        int oldExtentX = HorizontalExtent;
        int oldExtentY = VerticalExtent;
        bool extentChanged = false;
        bool atLimit = false;
        SheetLayout layout = Metrics;
        int zoom = 0;
        // Zoom steps multiply, so base 100 with deltas 1.1 and 1.1 gives factor 1.21 and zoom 121,
        // passed to Clamp with 50 and 400. A result equal to the current zoom is turned into 0,
        // meaning no zoom change.
        if (zoomDelta != 0f)
        {
            if (baseZoom == 0)
            {
                baseZoom = WindowInfo.Zoom;
                zoomFactor = 1f;
            }
            zoomFactor = zoomFactor * zoomDelta;
            zoom = (int)Math.Round((double)(baseZoom * zoomFactor));
            zoom = CollectionHelper.Clamp(50, zoom, 400);
            if (WindowInfo.Zoom == zoom)
            {
                zoom = 0;
            }
        }
        // The transform lock covers both axes, including the awaited scroller calls, and is
        // released in finally.
        ChartTransform transform = AcquireLock();
        try
        {
            if (layout.ColumnHeaders.Count != 0)
            {
                ChartDrawer.ScrollKind kind = ChartDrawer.ScrollKind.Unspecified;
                int target = 0;
                int column = layout.ScrollColumn;
                // The requested amount is added to the shared side offset first; the loops below
                // then take whole columns out of it.
                HorizontalOffset = HorizontalOffset + scrollX;
                // Negative slack means the visible columns are narrower than the client area.
                int slack = layout.VisibleWidth - CoordinateMap.ClientWidth;
                if (scrollX > 0f)
                {
                    bool blocked = false;
                    // Each positive extent steps to the next column and subtracts its width.
                    // Example: offset 50 and next width 64 steps one column and leaves -14. That
                    // gives a negative extent of -14, which ends the loop.
                    while (HorizontalExtent > 0)
                    {
                        ResizeOutcome next = layout.NextColumn(transform, column);
                        // No next column, or one before FirstScrollColumn, stops the scroll and
                        // flags the limit.
                        if (next == null || next.Index < FirstScrollColumn)
                        {
                            blocked = true;
                            break;
                        }
                        target = column = next.Index;
                        kind = ChartDrawer.ScrollKind.Thumb;
                        HorizontalOffset = HorizontalOffset - next.Size;
                    }
                    // If no column was stepped and the last column fits in the slack, the scroller
                    // is asked to go to the end instead.
                    if (blocked)
                    {
                        atLimit = true;
                    }
                    else if (kind == ChartDrawer.ScrollKind.Unspecified && layout.Sizes.GetColumnWidth(transform, layout.LastColumn) <= slack)
                    {
                        kind = ChartDrawer.ScrollKind.End;
                    }
                }
                else if (scrollX < 0f)
                {
                    // Scrolling back with spare room, while the last laid-out column is still
                    // before the scroll origin, requests a jump to the start.
                    if (slack < 0 && layout.LastColumn < HorizontalScrollOrigin)
                    {
                        kind = ChartDrawer.ScrollKind.Start;
                    }
                    int size = layout.Sizes.GetColumnWidth(transform, column);
                    // Steps back while the current column fits inside the negative extent, giving
                    // its width back to the offset. It stops when there is no previous column or
                    // the previous one lies past the scroll origin.
                    while (size <= -HorizontalExtent)
                    {
                        ResizeOutcome previous = layout.PreviousColumn(transform, column);
                        if (previous == null || previous.Index > HorizontalScrollOrigin)
                        {
                            break;
                        }
                        HorizontalOffset = HorizontalOffset + size;
                        kind = ChartDrawer.ScrollKind.Thumb;
                        target = column = previous.Index;
                        size = previous.Size;
                    }
                    // Reaching the origin column clears any leftover offset.
                    if (column == HorizontalScrollOrigin)
                    {
                        HorizontalOffset = 0f;
                    }
                }
                // A chosen scroll kind is sent to the window scroller; its last argument is true
                // only when no zoom change is pending. Otherwise only a changed extent is recorded
                // for the resize step.
                if (kind != ChartDrawer.ScrollKind.Unspecified)
                {
                    await ActionHelper.Configure(Window.Scroller.ScrollRangeAsync(context, IsNotFrozenColumn, false, kind, false, target, false, zoom == 0));
                }
                else if (oldExtentX != HorizontalExtent)
                {
                    extentChanged = true;
                }
            }
            // Rows follow the column logic exactly, using heights, FirstScrollRow and
            // VerticalScrollOrigin.
            if (layout.RowHeaders.Count != 0)
            {
                ChartDrawer.ScrollKind kind = ChartDrawer.ScrollKind.Unspecified;
                int target = 0;
                int row = layout.ScrollRow;
                VerticalOffset = VerticalOffset + scrollY;
                int slack = layout.VisibleHeight - CoordinateMap.ClientHeight;
                if (scrollY > 0f)
                {
                    bool blocked = false;
                    while (VerticalExtent > 0)
                    {
                        ResizeOutcome next = layout.NextRow(transform, row);
                        if (next == null || next.Index < FirstScrollRow)
                        {
                            blocked = true;
                            break;
                        }
                        target = row = next.Index;
                        kind = ChartDrawer.ScrollKind.Thumb;
                        VerticalOffset = VerticalOffset - next.Size;
                    }
                    if (blocked)
                    {
                        atLimit = true;
                    }
                    else if (kind == ChartDrawer.ScrollKind.Unspecified && layout.Sizes.GetRowHeight(transform, layout.LastRow) <= slack)
                    {
                        kind = ChartDrawer.ScrollKind.End;
                    }
                }
                else if (scrollY < 0f)
                {
                    if (slack < 0 && layout.LastRow < VerticalScrollOrigin)
                    {
                        kind = ChartDrawer.ScrollKind.Start;
                    }
                    int size = layout.Sizes.GetRowHeight(transform, row);
                    while (size <= -VerticalExtent)
                    {
                        ResizeOutcome previous = layout.PreviousRow(transform, row);
                        if (previous == null || previous.Index > VerticalScrollOrigin)
                        {
                            break;
                        }
                        VerticalOffset = VerticalOffset + size;
                        kind = ChartDrawer.ScrollKind.Thumb;
                        target = row = previous.Index;
                        size = previous.Size;
                    }
                    if (row == VerticalScrollOrigin)
                    {
                        VerticalOffset = 0f;
                    }
                }
                if (kind != ChartDrawer.ScrollKind.Unspecified)
                {
                    await ActionHelper.Configure(Window.Scroller.ScrollRangeAsync(context, IsNotFrozenRow, true, kind, false, target, false, zoom == 0));
                }
                else if (oldExtentY != VerticalExtent)
                {
                    extentChanged = true;
                }
            }
        }
        finally
        {
            ReleaseLock();
        }
        // After the lock is released, a pending zoom is written to the window info. Only when
        // there is no zoom change does a changed extent trigger the resize.
        if (zoom != 0)
        {
            WindowInfo.Zoom = zoom;
        }
        else if (extentChanged)
        {
            await ActionHelper.Configure(resize.ApplyAsync(context, this));
        }
        return atLimit;
    }

    /// <summary>
    /// In normal order, the pane area right of and below the content gets background rectangles.
    /// Example: bounds 600×400 with content 500×400 adds one 100×400 strip at x 500. The list is
    /// reset first, so earlier rectangles do not carry over.
    /// </summary>
    private void PaintFill(Cell surface)
    {
        fillElements.Reset(0);
        if (IsNormalKind)
        {
            int contentWidth = Metrics.ContentWidth;
            int contentHeight = Metrics.ContentHeight;
            int extraWidth = BoundsWidth - contentWidth;
            int extraHeight = BoundsHeight - contentHeight;
            if (extraWidth > 0 || extraHeight > 0)
            {
                ElementCollection fill = surface.GetCollection(FillKind3.Background);
                if (extraWidth > 0)
                {
                    fillElements.AddRectangle(surface, fill, contentWidth, 0, extraWidth, BoundsHeight);
                }
                if (extraHeight > 0)
                {
                    fillElements.AddRectangle(surface, fill, 0, contentHeight, BoundsWidth, extraHeight);
                }
            }
        }
        fillElements.RemoveUIElements(surface, ViewState.Minimized);
    }

    /// <summary>
    /// Reloads this pane's shapes onto the given surface and then searches them;
    /// EditContext.ShapeLocation.FindShape gives the result.
    /// </summary>
    private async ClipboardResult<EditContext> FindShapeAsync(Context context, Cell surface, SpreadsheetGear.Shapes.IShape shape)
    {
        EditContext.ShapeLocation shapes = await ActionHelper.Configure(LoadShapesAsync(context, surface));
        return shapes.FindShape(shape);
    }

    /// <summary>
    /// Shapes are processed after invalidation and a row refresh, so they are placed against
    /// current row metrics.
    /// </summary>
    private async ClipboardResult<EditContext.ShapeLocation> LoadShapesAsync(Context context, Cell surface)
    {
        Invalidate(surface);
        BeginUpdate(surface, false);
        RefreshVertical();
        await ActionHelper.Configure(CellSource.ProcessAsync(context, surface));
        EndUpdate(surface, false);
        return CellSource;
    }

    bool IPaneView.DisplayFormulas
    {
        get
        {
            return WindowInfo.DisplayFormulas;
        }
    }

    bool IPaneView.DisplayZeros
    {
        get
        {
            return WindowInfo.DisplayZeros;
        }
    }

    /// <summary>
    /// Falls back to FirstScrollColumn when the stored scroll column lies outside the geometry's
    /// column range.
    /// </summary>
    int IPaneView.ScrollColumn
    {
        get
        {
            int column = ActiveColumnPane.ScrollColumn;
            if (column < GetGeometry.FirstColumn || column > GetGeometry.LastColumn)
            {
                column = FirstScrollColumn;
            }
            return column;
        }
        // Ignored while the session is busy. Unsplit or right panes store the value in their pane
        // data only when it is at least FirstScrollColumn and differs. A changed value is
        // bracketed by Locked/Unlocked notices and then a Partial notice.
        set
        {
            if (!GetSession.IsBusy)
            {
                if (!IsSplitPane || IsRightPane)
                {
                    if (value >= FirstScrollColumn && ActiveColumnPane.ScrollColumn != value)
                    {
                        GetSession.Notify(ActionKind.Locked);
                        ActiveColumnPane.ScrollColumn = value;
                        GetSession.Notify(ActionKind.Unlocked);
                        GetSession.Notify(ActionKind.Partial);
                    }
                }
                else if (!IsScrollLocked && WindowInfo.ScrollColumn != value)
                {
                    GetSession.Notify(ActionKind.Locked);
                    WindowInfo.ScrollColumn = value;
                    GetSession.Notify(ActionKind.Unlocked);
                    GetSession.Notify(ActionKind.Partial);
                }
            }
        }
    }

    /// <summary>
    /// Row counterpart of ScrollColumn: an out-of-range row reads as FirstScrollRow, and a set goes
    /// to the pane data or to the window as the column setter does.
    /// </summary>
    int IPaneView.ScrollRow
    {
        get
        {
            int row = ActiveColumnPane.ScrollRow;
            if (row < GetGeometry.FirstRow || row > GetGeometry.LastRow)
            {
                row = FirstScrollRow;
            }
            return row;
        }
        set
        {
            if (!GetSession.IsBusy)
            {
                if (!IsSplitPane || IsBottomPane)
                {
                    if (value >= FirstScrollRow && ActiveColumnPane.ScrollRow != value)
                    {
                        GetSession.Notify(ActionKind.Locked);
                        ActiveColumnPane.ScrollRow = value;
                        GetSession.Notify(ActionKind.Unlocked);
                        GetSession.Notify(ActionKind.Partial);
                    }
                }
                else if (!IsVerticallyLocked && WindowInfo.ScrollRow != value)
                {
                    GetSession.Notify(ActionKind.Locked);
                    WindowInfo.ScrollRow = value;
                    GetSession.Notify(ActionKind.Unlocked);
                    GetSession.Notify(ActionKind.Partial);
                }
            }
        }
    }

    bool IPaneView.IsNotFrozenRow
    {
        get
        {
            return IsNotFrozenRow;
        }
    }

    int IPaneView.HorizontalScrollOrigin
    {
        get
        {
            return HorizontalScrollOrigin;
        }
    }

    int IPaneView.VerticalScrollOrigin
    {
        get
        {
            return VerticalScrollOrigin;
        }
    }

    int IPaneView.FirstScrollColumn
    {
        get
        {
            return FirstScrollColumn;
        }
    }

    int IPaneView.FirstScrollRow
    {
        get
        {
            return FirstScrollRow;
        }
    }

    /// <summary>
    /// Fixed at Descending, so every comparison with SortOrder2.Custom in this class takes the
    /// non-Custom branch.
    /// </summary>
    private SortOrder2 Order
    {
        get
        {
            return SortOrder2.Descending;
        }
    }

    SortOrder2 IPaneView.Order
    {
        get
        {
            return Order;
        }
    }

    Formatting IPaneView.Formatting
    {
        get
        {
            return Window.Formatting;
        }
    }

    SelectionView IPaneView.Selection
    {
        get
        {
            return Window.Selection;
        }
    }

    int IPaneView.GetScrollEndX(bool includeOffset)
    {
        return GetScrollEndX(includeOffset);
    }

    int IPaneView.GetScrollEndY(bool includeOffset)
    {
        return GetScrollEndY(includeOffset);
    }

    int IPaneView.HorizontalExtent
    {
        get
        {
            return HorizontalExtent;
        }
    }

    int IPaneView.VerticalExtent
    {
        get
        {
            return VerticalExtent;
        }
    }

    void IPaneView.ResetHorizontalOffset()
    {
        HorizontalOffset = 0f;
    }

    void IPaneView.ResetVerticalOffset()
    {
        VerticalOffset = 0f;
    }

    SpreadsheetGear.IWorksheet IPaneView.Worksheet2
    {
        get
        {
            return Window.Worksheet;
        }
    }

    SpreadsheetGear.IWorksheetWindowInfo IPaneView.WindowInfoHandle
    {
        get
        {
            return Window.WindowInfo;
        }
    }

    int IPaneView.ZoomLevel
    {
        get
        {
            return WindowInfo.Zoom;
        }
    }

    void IPaneView.NotifyAttach(object target)
    {
        OnAttach(target);
    }

    void IPaneView.NotifyDetach(object target)
    {
        OnDetach(target);
    }

    ShapeView IPaneView.CreateStartShapeView(EditContext.ShapeLocation location, SpreadsheetGear.Shapes.IShape shape)
    {
        return CreateStartShape(location, shape);
    }

    ShapeView IPaneView.CreateEndShapeView(EditContext.ShapeLocation location, SpreadsheetGear.Shapes.IShape shape)
    {
        return CreateEndShape(location, shape);
    }

    /// <summary>
    /// Form shapes are always visible, comment shapes only in the focused pane, and unsupported or
    /// other kinds never.
    /// </summary>
    bool IPaneView.IsShapeVisible(SpreadsheetGear.Shapes.IShape shape)
    {
        if (ColorResolver.IsSupported(shape))
        {
            switch (ColorResolver.GetKind(shape))
            {
                case ShapeInfo.ShapeKind.Form:
                    return true;
                case ShapeInfo.ShapeKind.Comment:
                    return IsFocusedPane();
            }
        }
        return false;
    }

    /// <summary>
    /// Gridlines are reported as displayed only when enabled and the zoom is at least 40.
    /// </summary>
    void IPaneView.GetGridlineSettings(out SpreadsheetGear.Color color, out int colorIndex, out bool display)
    {
        SpreadsheetGear.IWorksheetWindowInfo info = WindowInfo;
        color = info.GridlineColor;
        colorIndex = info.GridlineColorIndex;
        display = info.DisplayGridlines && info.Zoom >= 40;
    }

    /// <summary>
    /// Callers must pair this with UnlockPaint, since both map straight onto the window's transform
    /// acquire and release.
    /// </summary>
    ChartTransform IPaneView.LockPaint()
    {
        return AcquireLock();
    }

    void IPaneView.UnlockPaint()
    {
        ReleaseLock();
    }

    /// <summary>
    /// The window's list of panes. It runs pane lookups, hit tests, extents and drawing in index
    /// order, and most lookups return the first pane that matches.
    /// </summary>
    internal class SurfaceCollection : Rendering.UIList<SelectionContext>.SurfaceList
    {
        private RowLayoutState window;

        internal SurfaceCollection(RowLayoutState window)
        {
            this.window = window;
        }

        /// <summary>
        /// Uses a temporary surface attached to the list's surface with the same transform. The
        /// selection pane is searched first, then the others in order, stopping at the first match.
        /// The temporary surface is detached and then disposed by the using block.
        /// </summary>
        internal async ClipboardResult<ValuePair<EditContext, SelectionContext>> FindShapes(Context context, SpreadsheetGear.Shapes.IShape shape)
        {
            using (Cell surface = Charts.CreateSurface())
            {
                surface.Attach(Surface);
                surface.SetTransform(Surface.GetTransform());
                SelectionContext current = FindPane(PaneSide.Selection);
                EditContext found = await ActionHelper.Configure(current.FindShapeAsync(context, surface, shape));
                // The owner defaults to the selection pane, so a failed search returns a null
                // shape paired with that pane.
                SelectionContext owner = current;
                if (found == null)
                {
                    for (int index = 0; index < Count; index++)
                    {
                        SelectionContext candidate = this[index];
                        if (!ReferenceEquals(candidate, current))
                        {
                            found = await ActionHelper.Configure(candidate.FindShapeAsync(context, surface, shape));
                            if (found != null)
                            {
                                owner = candidate;
                                break;
                            }
                        }
                    }
                }
                surface.Detach(Surface);
                return new ValuePair<EditContext, SelectionContext>(found, owner);
            }
        }

        internal override Rendering CreateUIElement()
        {
            return window.CreateRendering();
        }

        internal void ResetAllCaches()
        {
            for (int index = 0; index < Count; index++)
            {
                this[index].ResetCache();
            }
        }

        internal void InvalidateAll()
        {
            for (int index = 0; index < Count; index++)
            {
                this[index].RenderSurface(null);
            }
        }

        /// <summary>
        /// Returns the first pane active for the side, or null when none is.
        /// </summary>
        internal SelectionContext FindPane(PaneSide side)
        {
            for (int index = 0; index < Count; index++)
            {
                SelectionContext pane = this[index];
                if (pane.IsPaneActive(side))
                {
                    return pane;
                }
            }
            return null;
        }

        /// <summary>
        /// Each pane converts the point into its own view coordinates before hit testing,
        /// optionally after refreshing its row metrics; the first hit wins and no hit gives null.
        /// </summary>
        internal SelectionContext FindPaneAt(int x, int y, bool clip, bool includeHeaders, bool refresh)
        {
            for (int index = 0; index < Count; index++)
            {
                SelectionContext pane = this[index];
                if (refresh)
                {
                    pane.RefreshVertical();
                }
                CoordinateMapper map = pane.CoordinateMap;
                if (pane.HitTest(map.ToViewX(x), map.ToViewY(y), clip, includeHeaders))
                {
                    return pane;
                }
            }
            return null;
        }

        /// <summary>
        /// Keeps the preferred pane if it shows the cell, otherwise takes the first other pane that
        /// does. If none does, the loop leaves pane set to the last one scanned.
        /// </summary>
        internal SelectionContext FindNearestPane(int row, int column, PaneSide side, bool refresh)
        {
            SelectionContext preferred = FindPane(side);
            SelectionContext pane = preferred;
            if (!pane.IsVisibleCell(row, column))
            {
                for (int index = 0; index < Count; index++)
                {
                    pane = this[index];
                    if (!ReferenceEquals(pane, preferred) && pane.IsVisibleCell(row, column))
                    {
                        break;
                    }
                }
            }
            if (refresh)
            {
                pane.RefreshVertical();
            }
            return pane;
        }

        /// <summary>
        /// Largest of each pane's smaller value of content bottom and bounds bottom; an empty list
        /// gives 0.
        /// </summary>
        internal int MaxColumnExtent()
        {
            int result = 0;
            for (int index = 0; index < Count; index++)
            {
                SelectionContext pane = this[index];
                int extent = Math.Min(pane.Metrics.ContentBottom, pane.BoundsBottom);
                result = Math.Max(result, extent);
            }
            return result;
        }

        /// <summary>
        /// Largest of each pane's smaller value of content right and bounds right; an empty list
        /// gives 0.
        /// </summary>
        internal int MaxRowExtent()
        {
            int result = 0;
            for (int index = 0; index < Count; index++)
            {
                SelectionContext pane = this[index];
                int extent = Math.Min(pane.Metrics.ContentRight, pane.BoundsRight);
                result = Math.Max(result, extent);
            }
            return result;
        }

        /// <summary>
        /// Searches each pane's shapes by id and returns the first match, or null.
        /// </summary>
        internal EditContext FindShapeAt(int id)
        {
            for (int index = 0; index < Count; index++)
            {
                EditContext shape = this[index].CellSource.FindShapeById(id);
                if (shape != null)
                {
                    return shape;
                }
            }
            return null;
        }

        /// <summary>
        /// The list is cleared first. A single pane is always added whatever the flags; otherwise
        /// only panes passing IsEdgeReached are added.
        /// </summary>
        internal void CollectPanes(List<SelectionContext> panes, bool scrollable, bool vertical)
        {
            panes.Clear();
            if (Count == 1)
            {
                panes.Add(First);
                return;
            }
            for (int index = 0; index < Count; index++)
            {
                SelectionContext pane = this[index];
                if (pane.IsEdgeReached(scrollable, vertical))
                {
                    panes.Add(pane);
                }
            }
        }

        /// <summary>
        /// With several panes, the active pane (split) or selection pane decides whether scrollable
        /// or frozen panes are collected on the given axis.
        /// </summary>
        internal void CollectVisiblePanes(List<SelectionContext> panes, bool vertical)
        {
            bool scrollable = true;
            if (Count > 1)
            {
                bool split = window.IsSplit;
                SelectionContext pane = FindPane(split ? PaneSide.Active : PaneSide.Selection);
                scrollable = vertical ? pane.IsNotFrozenRow : pane.IsNotFrozenColumn;
            }
            CollectPanes(panes, scrollable, vertical);
        }

        /// <summary>
        /// First pane passing IsEdgeReached, falling back to the first pane.
        /// </summary>
        internal SelectionContext FindPaneByState(bool scrollable, bool vertical)
        {
            for (int index = 0; index < Count; index++)
            {
                SelectionContext pane = this[index];
                if (pane.IsEdgeReached(scrollable, vertical))
                {
                    return pane;
                }
            }
            return First;
        }

        /// <summary>
        /// Every pane draws the same pass on the shared surface in index order; after the
        /// background pass, elements are also removed with the Maximized state before the surface
        /// is reset.
        /// </summary>
        internal async ActionResult DrawPanesAsync(Context context, SurfaceSource source, bool isActive)
        {
            Cell surface = source.Surface;
            SetUIElementSurface(surface, true);
            for (int index = 0; index < Count; index++)
            {
                await ActionHelper.Configure(this[index].ScrollAsync(context, source, isActive));
            }
            if (source.Pass == RenderPass.Background)
            {
                RemoveUIElements(surface, ViewState.Maximized);
            }
            ResetUIElementSurface(surface, true);
        }

        internal void SetAllUiReady(bool value)
        {
            for (int index = 0; index < Count; index++)
            {
                this[index].SetUiReady(value);
            }
        }

        private ChartContext Charts
        {
            get
            {
                return window.ChartContext;
            }
        }
    }

    /// <summary>
    /// Copy rectangle from PaintAsync: location is the first coordinate pair passed to AddRectangle
    /// (taken from the layout area), offset the second (relative to Bounds), and dimensions the
    /// width and height.
    /// </summary>
    internal struct ElementRect
    {
        internal CellValue2 location;
        internal CellValue2 offset;
        internal CellSize dimensions;
    }
}
