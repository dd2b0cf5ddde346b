/*
 * Renders a workbook view by caching the cells layer in a bitmap and drawing the other layers
 * straight onto the target on each pass. RenderToTarget repaints the bitmap only when the
 * invalidation state asks for it and copies the bitmap at the view's offset. It then draws shapes,
 * comments, selection, headers and overlay, and clears each layer's invalidation flag whether or
 * not that layer was drawn. BuildRenderState builds the graphics scope, styled from the host
 * WorkbookView's theme. The bitmap belongs to this object and is disposed when it is replaced or
 * when resources are released.
 */
using System;
using System.Drawing;
using System.Threading.Tasks;
using SpreadsheetGear.Windows.Forms;

internal class ShapeImageOwner : IHostContext
{
    /// <summary>
    /// The cached cells image, disposed by SetThumbnail and ReleaseThumbnail.
    /// </summary>
    private Bitmap bitmapCache;

    internal ShapeImageOwner(ControlHost host) : base(host)
    {
    }

    internal Bitmap Thumbnail
    {
        get { return bitmapCache; }
    }

    internal void SetThumbnail(Bitmap bitmap)
    {
        // Ownership of the new bitmap passes to this object, and the previous bitmap is disposed.
        if (bitmapCache != null)
        {
            bitmapCache.Dispose();
        }
        bitmapCache = bitmap;
    }

    internal WorkbookView WorkbookViewHost
    {
        // The host must be a WorkbookView, because the cast throws otherwise.
        get { return (WorkbookView)base.GetHost(); }
    }

    internal override GraphicsContext CreateRenderContext()
    {
        // The scope owns the view's new Graphics (ownsGraphics is true), and layout is not forced.
        return this.BuildRenderState(this.WorkbookViewHost.CreateGraphics(), false, true);
    }

    internal GraphicsScope BuildRenderState(Graphics graphics, bool ensureLayout, bool ownsGraphics)
    {
        if (ensureLayout)
        {
            base.EnsureLayout();
        }
        WorkbookView view = this.WorkbookViewHost;
        WorkbookTheme theme = view.Theme;
        GraphicsScope scope = new GraphicsScope();
        // The scope uses the base Zoom, and the fourth flag gives it ownership of graphics only
        // when ownsGraphics is true.
        scope.Initialize(graphics, base.Zoom(), false, false, ownsGraphics);
        scope.SetHost(view);
        scope.SetHeaderBackBrush(theme.HeaderBackBrush());
        scope.SetHeaderTextBrush(theme.HeaderTextBrush());
        scope.SetHeaderBorderPen(theme.HeaderBorderPen());
        scope.SetSelectedHeaderBackBrush(theme.SelectedHeaderBackBrush());
        scope.SetSelectedHeaderTextBrush(theme.SelectedHeaderTextBrush());
        scope.SetGridlinePen(theme.GridlinePen());
        scope.SetSelectionBorderPen(theme.SelectionBorderPen());
        scope.SetSelectionFillBrush(theme.SelectionFillBrush());
        scope.SetActiveCellBorderPen(theme.ActiveCellBorderPen());
        scope.SetCutCopyBorderPen(theme.CutCopyBorderPen());
        scope.SetSheetExtraBrush(view.SheetExtraBrush);
        scope.SetShapeSelectionPen(theme.ShapeSelectionPen());
        scope.SetShapeHandleBrush(theme.ShapeHandleBrush());
        scope.SetShapeHandlePen(theme.ShapeHandlePen());
        scope.SetRotationHandleBrush(theme.RotationHandleBrush());
        scope.SetRotationHandlePen(theme.RotationHandlePen());
        // The scope is marked as themed after all theme brushes and pens have been assigned.
        scope.SetThemed(true);
        return scope;
    }

    internal override void OnDisposeResources()
    {
        base.OnDisposeResources();
        this.ReleaseThumbnail();
    }

    internal override Task RenderToTarget(GotoTarget target, GraphicsContext context)
    {
        GraphicsScope scope = (GraphicsScope)context;
        // The order matters: layout, then background, then the cells bitmap, then each layer over
        // it, then the foreground.
        base.EnsureLayout();
        TaskHelper.Wait(base.RenderBackground(target));
        this.RenderThumbnail(target, scope);
        // Visibility is computed once. Layers that are not visible are skipped but still clear
        // their invalidation flags.
        bool visible = context.IsVisible(base.ViewBounds());
        if (visible)
        {
            // The bitmap is drawn unscaled at the view's Left and Top, which undoes the
            // translation in RenderThumbnail so the cells land at their view positions.
            scope.Graphics.DrawImageUnscaled(Thumbnail, base.Left(), base.Top());
        }
        this.DrawShapesLayer(target, context, visible);
        this.DrawCommentsLayer(target, context, visible);
        DrawSelectionLayer(target, context, visible);
        this.DrawHeadersLayer(target, context, visible);
        this.DrawOverlayLayer(target, context, visible);
        // Pending invalidations are flushed before the foreground is rendered.
        base.GetHost().Invalidator().Flush();
        TaskHelper.Wait(base.RenderForeground(target));
        return TaskHelper.Completed;
    }

    internal void RenderAll(GotoTarget target)
    {
        base.ResetRender();
        // RenderDefault passes a null scope, so RenderThumbnail builds and disposes its own.
        RenderDefault(target);
    }

    internal void RenderDefault(GotoTarget target)
    {
        this.RenderThumbnail(target, null);
    }

    protected override SessionPart CreateFirstPart()
    {
        return new RootFactory(this);
    }

    protected override SessionPart CreateSecondPart()
    {
        return new AltNodeFactory(this);
    }

    protected override SessionPart CreateThirdPart()
    {
        return new WorkbookViewSession(this);
    }

    protected override void ReleaseResources()
    {
        base.ReleaseResources();
        this.ReleaseThumbnail();
    }

    private void ReleaseThumbnail()
    {
        if (bitmapCache != null)
        {
            bitmapCache.Dispose();
            bitmapCache = null;
        }
    }

    private void RenderThumbnail(GotoTarget target, GraphicsScope scope)
    {
        if (base.Invalidation().NeedsRepaint())
        {
            if (bitmapCache == null)
            {
                // Each dimension is clamped to at least 1 pixel, because a Bitmap cannot be
                // created with zero width or height.
                int width = Math.Max(base.PixelWidth(), 1);
                int height = Math.Max(base.PixelHeight(), 1);
                bitmapCache = new Bitmap(width, height);
            }
            using (Graphics graphics = Graphics.FromImage(bitmapCache))
            {
                // Shifting by -Left and -Top makes content at the view's origin start at the
                // bitmap's top-left corner.
                graphics.TranslateTransform(-base.Left(), -base.Top());
                // With no scope passed in, a scope is built that forces layout but does not own
                // the graphics, since the using block disposes them. With a scope passed in, its
                // Graphics is swapped for the bitmap's and restored in finally.
                bool ownsScope = scope == null;
                Graphics previous = ownsScope ? null : scope.Graphics;
                try
                {
                    if (ownsScope)
                    {
                        scope = this.BuildRenderState(graphics, true, false);
                    }
                    else
                    {
                        scope.Graphics = graphics;
                    }
                    TaskHelper.Wait(base.DrawLayer(target, scope, DrawingLayer.Cells, true));
                }
                finally
                {
                    if (ownsScope)
                    {
                        ((GraphicsContext)scope).Dispose();
                    }
                    else
                    {
                        scope.Graphics = previous;
                    }
                }
            }
            // The cells flag is cleared only after a repaint has actually been done.
            base.Invalidation().Clear(LayerFlags.Cells);
        }
    }

    private void DrawShapesLayer(GotoTarget target, GraphicsContext context, bool visible)
    {
        if (visible)
        {
            TaskHelper.Wait(base.DrawLayer(target, context, DrawingLayer.Shapes, true));
        }
        // The flag is cleared even when the layer was not drawn.
        base.Invalidation().Clear(LayerFlags.Shapes);
    }

    private void DrawOverlayLayer(GotoTarget target, GraphicsContext context, bool visible)
    {
        if (visible)
        {
            TaskHelper.Wait(base.DrawLayer(target, context, DrawingLayer.Overlay, true));
        }
        base.Invalidation().Clear(LayerFlags.Overlay);
    }

    private void DrawCommentsLayer(GotoTarget target, GraphicsContext context, bool visible)
    {
        if (visible)
        {
            TaskHelper.Wait(base.DrawLayer(target, context, DrawingLayer.Comments, true));
        }
        base.Invalidation().Clear(LayerFlags.Comments);
    }

    private void DrawSelectionLayer(GotoTarget target, GraphicsContext context, bool visible)
    {
        if (visible)
        {
            TaskHelper.Wait(base.DrawLayer(target, context, DrawingLayer.Selection, true));
        }
        base.Invalidation().Clear(LayerFlags.Selection);
    }

    private void DrawHeadersLayer(GotoTarget target, GraphicsContext context, bool visible)
    {
        if (visible)
        {
            TaskHelper.Wait(base.DrawLayer(target, context, DrawingLayer.Headers, true));
        }
        base.Invalidation().Clear(LayerFlags.Headers);
    }
}
