/*
 * Works out where a set of drag handles and two guide bars sit around the active selection, paints
 * them, hit-tests pointer coordinates against them, and, when a guide is hit, asynchronously asks
 * the sheet layout for a resize outcome. Draw calls UpdateHandles, which rebuilds every rectangle
 * from scratch. HitTest, TryHitEdge and IsHit therefore answer against whatever the most recent
 * Draw produced. LoadAsync also reads the ActiveHandle and SelectionBounds captured during that
 * Draw. All layout, selection and mapping objects are fetched through the painter on each access
 * rather than stored here.
 */
using System;

internal class EdgeResizer
{
    /// <summary>
    /// Supplies every other object this class uses, through the private properties below.
    /// </summary>
    private CellPainter3 painter;

    /// <summary>
    /// Set by callers and read only in UpdateHandles. There it moves handle positions to the
    /// computed centre and gates the row guide.
    /// </summary>
    private bool resizingLeft;

    private bool resizingTop;

    /// <summary>
    /// Written by UpdateHandles and read later by LoadAsync as the source of the resize index.
    /// </summary>
    private CellRange2 activeHandle;

    /// <summary>
    /// Also captured in UpdateHandles. LoadAsync takes its extent and the progress start value from
    /// it.
    /// </summary>
    private CellRange selectionBounds;

    private CellRange endHandle;

    private CellRange startHandle;

    /// <summary>
    /// Both guides are hit-tested by TryHitEdge with the boolean selecting between them: true reads
    /// the row guide, false the column guide.
    /// </summary>
    private CellRange rowGuide;

    private CellRange columnGuide;

    internal bool ResizingLeft
    {
        get
        {
            return this.resizingLeft;
        }
        set
        {
            this.resizingLeft = value;
        }
    }

    internal bool ResizingTop
    {
        get
        {
            return this.resizingTop;
        }
        set
        {
            this.resizingTop = value;
        }
    }

    internal CellRange2 ActiveHandle
    {
        get
        {
            return this.activeHandle;
        }
        set
        {
            this.activeHandle = value;
        }
    }

    /// <summary>
    /// These four checks negate the range's own ᜈ() result, and Draw, HitTest and TryHitEdge skip
    /// any rectangle whose check fails.
    /// </summary>
    private bool HasRowGuide
    {
        get
        {
            return !this.RowGuide.ᜈ();
        }
    }

    private bool HasColumnGuide
    {
        get
        {
            return !this.ColumnGuide.ᜈ();
        }
    }

    private bool HasEndHandle
    {
        get
        {
            return !this.EndHandle.ᜈ();
        }
    }

    private bool HasStartHandle
    {
        get
        {
            return !this.StartHandle.ᜈ();
        }
    }

    private SheetHeaderPanel HeaderPanel
    {
        get
        {
            return this.Painter.ᜃ();
        }
    }

    private int HorizontalExtent
    {
        get
        {
            return this.Selection.HorizontalExtent;
        }
    }

    private int VerticalExtent
    {
        get
        {
            return this.Selection.VerticalExtent;
        }
    }

    private SelectionContext Selection
    {
        get
        {
            return this.Painter.ᜅ();
        }
    }

    private CellRange SelectionBounds
    {
        get
        {
            return this.selectionBounds;
        }
        set
        {
            this.selectionBounds = value;
        }
    }

    private CellRange EndHandle
    {
        get
        {
            return this.endHandle;
        }
        set
        {
            this.endHandle = value;
        }
    }

    private CellRange StartHandle
    {
        get
        {
            return this.startHandle;
        }
        set
        {
            this.startHandle = value;
        }
    }

    private CellRange RowGuide
    {
        get
        {
            return this.rowGuide;
        }
        set
        {
            this.rowGuide = value;
        }
    }

    private CellRange ColumnGuide
    {
        get
        {
            return this.columnGuide;
        }
        set
        {
            this.columnGuide = value;
        }
    }

    private SheetLayout Layout
    {
        get
        {
            return this.Painter.ᜆ();
        }
    }

    private CoordinateMapper Mapper
    {
        get
        {
            return this.Selection.CoordinateMap;
        }
    }

    private CellPainter3 Painter
    {
        get
        {
            return this.painter;
        }
    }

    private IWorkbookApplication Application
    {
        get
        {
            return this.Painter.ᜇ();
        }
    }

    private Geometry Geometry
    {
        get
        {
            return this.LayoutState.jyv();
        }
    }

    private RowLayoutState LayoutState
    {
        get
        {
            return this.Painter.ᜈ();
        }
    }

    internal EdgeResizer(CellPainter3 painter)
    {
        this.painter = painter;
    }

    /// <summary>
    /// Short-circuits in order: handles first, then the column guide (right = false), then the row
    /// guide (right = true).
    /// </summary>
    internal bool IsHit(int x, int y, ChartComponent component)
    {
        return this.HitTest(x, y) != HitResult.ᜀ || this.TryHitEdge(x, y, false, component) || this.TryHitEdge(x, y, true, component);
    }

    /// <summary>
    /// The end handle is tested before the start handle, so a point inside both returns
    /// HitResult.ᜇ.
    /// </summary>
    internal HitResult HitTest(int x, int y)
    {
        if (this.HasEndHandle)
        {
            CellRange handle = this.EndHandle;
            // Integer arithmetic takes three quarters of ᜂ(), truncated; for example 22 * 75 / 100
            // = 16.
            int inflate = handle.ᜂ() * 75 / 100;
            handle.ᜁ(inflate, inflate);
            if (handle.ᜀ(x, y))
            {
                return HitResult.ᜇ;
            }
        }
        if (this.HasStartHandle)
        {
            CellRange handle2 = this.StartHandle;
            int inflate2 = handle2.ᜂ() * 75 / 100;
            handle2.ᜁ(inflate2, inflate2);
            if (handle2.ᜀ(x, y))
            {
                return HitResult.ᜆ;
            }
        }
        return HitResult.ᜀ;
    }

    /// <summary>
    /// Reads only the rectangles left by the last Draw. A guide whose ᜈ() check is true can never
    /// be hit.
    /// </summary>
    internal bool TryHitEdge(int x, int y, bool right, ChartComponent component)
    {
        CellRange guide = right ? this.RowGuide : this.ColumnGuide;
        if (!guide.ᜈ())
        {
            int width = component.ᜁ(150);
            int height = component.ᜂ(75);
            // The two component-derived values trade places for the row guide, so its first and
            // second ᜁ arguments are the reverse of the column guide's.
            if (right)
            {
                int swap = width;
                width = height;
                height = swap;
            }
            guide.ᜁ(width, height);
            return guide.ᜀ(x, y);
        }
        return false;
    }

    /// <summary>
    /// Returns null when the guide is missed. It returns a zero outcome without locking when the
    /// extent is not positive. Otherwise it queries the layout under the selection lock.
    /// </summary>
    internal async ClipboardResult<ResizeOutcome> LoadAsync(Context source, int x, int y, bool right, RowResizeContext progress)
    {
        // Progress is reset first so that a missed hit still leaves -1 and false rather than
        // values from an earlier call.
        progress.ᜀ(-1);
        progress.ᜁ(false);
        ResizeOutcome outcome = null;
        if (!this.TryHitEdge(x, y, right, (ChartComponent)progress))
        {
            return outcome;
        }
        int index;
        int extent;
        if (right)
        {
            index = this.ActiveHandle.ᜌ();
            extent = this.SelectionBounds.ᜃ();
            progress.ᜀ(this.SelectionBounds.ᜇ());
            progress.ᜆ = 0;
            // Only the axis being dragged gets a correction: the difference between the mapped and
            // raw coordinate. If Mapper.ᜃ(50) returned 58, ᜇ would be 8 and ᜆ 0.
            progress.ᜇ = this.Mapper.ᜃ(y) - y;
        }
        else
        {
            index = this.ActiveHandle.ᜄ();
            extent = this.SelectionBounds.ᜂ();
            progress.ᜀ(this.SelectionBounds.ᜅ());
            progress.ᜆ = this.Mapper.ᜂ(x) - x;
            progress.ᜇ = 0;
        }
        // A zero or negative extent never reaches the layout; the outcome is built directly with
        // ᜀ(index, 0) and progress.ᜁ is set to true.
        if (extent <= 0)
        {
            outcome = new ResizeOutcome();
            outcome.ᜀ(index, 0);
            progress.ᜁ(true);
            return outcome;
        }
        await ActionHelper.ᜃ(source.ᜌ());
        this.Selection.AcquireLock();
        try
        {
            // The finally block releases the lock and runs the second awaited call even if the
            // layout query throws, so the lock is never left held.
            outcome = right ? this.Layout.osz().ᜅ(index) : this.Layout.osy().ᜅ(index);
        }
        finally
        {
            this.Selection.ReleaseLock();
            await ActionHelper.ᜃ(source.ᜍ());
        }
        return outcome;
    }

    internal void Draw(Cell cell)
    {
        // UpdateHandles must run first; painting and later hit tests both rely on the rectangles
        // it rebuilds.
        this.UpdateHandles(cell);
        if (this.HasEndHandle)
        {
            ElementCollection fill = cell.ᨕ((FillKind3)19);
            PathStroke stroke = cell.ᨡ(BorderKind.ᜅ);
            cell.ᨪ(fill, stroke, this.EndHandle);
        }
        if (this.HasStartHandle)
        {
            ElementCollection fill2 = cell.ᨕ((FillKind3)19);
            PathStroke stroke2 = cell.ᨡ(BorderKind.ᜅ);
            cell.ᨪ(fill2, stroke2, this.StartHandle);
        }
        // The guide is adjusted by 0 and the negated VerticalExtent, then drawn as two lines that
        // each keep one x value: (left, top to bottom) and (right, top to bottom).
        if (this.HasColumnGuide)
        {
            PathStroke stroke3 = cell.ᨡ(BorderKind.ᜊ);
            CellRange guide = this.ColumnGuide;
            guide.ᜂ(0, -this.VerticalExtent);
            int left = guide.ᜀ();
            int right = guide.ᜅ();
            int top = guide.ᜁ();
            int bottom = guide.ᜇ();
            cell.ᨮ(stroke3, left, top, left, bottom);
            cell.ᨮ(stroke3, right, top, right, bottom);
        }
        if (this.HasRowGuide)
        {
            PathStroke stroke4 = cell.ᨡ(BorderKind.ᜊ);
            CellRange guide2 = this.RowGuide;
            // Mirrors the column guide on the other axis. It is adjusted by the negated
            // HorizontalExtent and drawn as lines at the top and bottom edges.
            guide2.ᜂ(-this.HorizontalExtent, 0);
            int left2 = guide2.ᜀ();
            int right2 = guide2.ᜅ();
            int top2 = guide2.ᜁ();
            int bottom2 = guide2.ᜇ();
            cell.ᨮ(stroke4, left2, top2, right2, top2);
            cell.ᨮ(stroke4, left2, bottom2, right2, bottom2);
        }
    }

    /// <summary>
    /// Every rectangle becomes CellRange.nse, so any early exit in UpdateHandles leaves nothing to
    /// draw or hit.
    /// </summary>
    private void ResetHandles()
    {
        CellRange empty = CellRange.nse;
        this.ColumnGuide = empty;
        this.RowGuide = empty;
        this.StartHandle = empty;
        this.EndHandle = empty;
    }

    private void UpdateHandles(Cell cell)
    {
        this.ResetHandles();
        // Four nested conditions must all hold before anything is placed: Application.ᜯ() equals
        // ResizeState.ᜁ, brush.ᜅ() is 1, Geometry.ᜃ rejects the active handle, and the bounds fail
        // their ᜈ() check.
        if (this.Application.ᜯ() == ResizeState.ᜁ)
        {
            RowLayoutState state = this.LayoutState;
            ContentBrush brush = state.ᜇ().ᜆ();
            if (brush.ᜅ() == 1)
            {
                this.ActiveHandle = brush.ᜃ();
                if (!this.Geometry.ᜃ(this.ActiveHandle))
                {
                    this.SelectionBounds = this.Painter.ᜀ(this.ActiveHandle, true);
                    if (!this.SelectionBounds.ᜈ())
                    {
                        ChartTransform transform = cell.nqx();
                        SheetLayout layout = this.Layout;
                        SheetHeaderPanel header = this.HeaderPanel;
                        int offsetX = this.HorizontalExtent;
                        int offsetY = this.VerticalExtent;
                        int boundsRight = this.SelectionBounds.ᜅ();
                        int boundsBottom = this.SelectionBounds.ᜇ();
                        // Integer halving; if ᜊ(210) returned 21, halfSize is 10 and each handle
                        // spans 20 units on each axis.
                        int halfSize = transform.ᜊ(210) / 2;
                        // Both guides start from Geometry here; the header checks below replace
                        // them or clear them.
                        this.ColumnGuide = this.Geometry.ᜂ(this.ActiveHandle);
                        this.RowGuide = this.Geometry.ᜁ(this.ActiveHandle);
                        // The argument is a start value plus half a size; for example 40 + 60 / 2
                        // = 70 is passed to the mapper.
                        int centerX = this.Mapper.ᜄ(state.ᝄ() + state.ᝆ() / 2);
                        int centerY = this.Mapper.ᜅ(state.ᝅ() + state.ᝇ() / 2);
                        // Without a resizing flag the end handle sits on the bounds' right and
                        // bottom edges; with one it moves to the centre on that axis.
                        int handleX = this.ResizingLeft ? centerX : boundsRight;
                        int handleY = this.ResizingTop ? centerY : boundsBottom;
                        // Placement is tested at the handle position shifted by both extents,
                        // while the rectangle itself is built from the unshifted position.
                        if (layout.ᜀ(handleX + offsetX, handleY + offsetY))
                        {
                            int left = handleX - halfSize;
                            int top = handleY - halfSize;
                            int right = handleX + halfSize;
                            int bottom = handleY + halfSize;
                            this.EndHandle = CellRange.ᜀ(left, top, right, bottom);
                        }
                        handleX = (this.ResizingLeft ? centerX : this.SelectionBounds.ᜄ());
                        handleY = (this.ResizingTop ? centerY : this.SelectionBounds.ᜆ());
                        if (layout.ᜀ(handleX + offsetX, handleY + offsetY))
                        {
                            // The start handle is dropped only when neither flag is set, the
                            // header has area, and both ActiveHandle checks are within the layout
                            // limits.
                            if (!(!this.ResizingLeft && !this.ResizingTop && header.HasArea && this.ActiveHandle.ᜋ() <= layout.otd() && this.ActiveHandle.ᜃ() <= layout.ᜣ()))
                            {
                                int left = handleX - halfSize;
                                int top = handleY - halfSize;
                                int right = handleX + halfSize;
                                int bottom = handleY + halfSize;
                                this.StartHandle = CellRange.ᜀ(left, top, right, bottom);
                            }
                        }
                        // The column guide depends on ResizingTop and the row guide on
                        // ResizingLeft. Each also needs a header dimension and the bounds edge not
                        // past the layout limit.
                        bool showColumnGuide = this.ResizingTop && header.HasHeight && !(boundsRight > layout.ᜉ());
                        bool showRowGuide = this.ResizingLeft && header.HasWidth && !(boundsBottom > layout.ᜈ());
                        if (!showColumnGuide)
                        {
                            this.ColumnGuide = CellRange.nse;
                        }
                        if (!showRowGuide)
                        {
                            this.RowGuide = CellRange.nse;
                        }
                        if (showColumnGuide || showRowGuide)
                        {
                            int thickness = transform.ᜉ(45);
                            int length = transform.ᜊ(270);
                            int margin = transform.ᜊ(30);
                            if (showColumnGuide)
                            {
                                int headerTop = header.Top;
                                int headerBottom = header.EndY;
                                // The guide is centred on the header but never closer than margin
                                // to either end. With Height 100, length 27 and margin 3, (73) / 2
                                // = 36 is used; with Height 30, (3) / 2 = 1 loses to 3.
                                int inset = Math.Max((header.Height - length) / 2, margin);
                                // The column guide starts margin past the bounds' right edge and
                                // is thickness wide.
                                int left = boundsRight + margin;
                                int top = headerTop + inset;
                                int right = left + thickness;
                                int bottom = headerBottom - inset;
                                this.ColumnGuide = CellRange.ᜀ(left, top, right, bottom);
                            }
                            if (showRowGuide)
                            {
                                int headerLeft = header.Left;
                                int headerRight = header.EndX;
                                // Same centring rule across the header width. The row guide starts
                                // margin below the bounds' bottom edge and is thickness tall.
                                int inset = Math.Max((header.Width - length) / 2, margin);
                                int left = headerLeft + inset;
                                int top = boundsBottom + margin;
                                int right = headerRight - inset;
                                int bottom = top + thickness;
                                this.RowGuide = CellRange.ᜀ(left, top, right, bottom);
                            }
                        }
                    }
                }
            }
        }
    }
}
