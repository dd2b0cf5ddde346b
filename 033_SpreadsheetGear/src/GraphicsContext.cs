/*
 * Renders workbook and chart drawing nodes onto a System.Drawing Graphics surface, turning the
 * base class's abstract fills, strokes, clips and transforms into GDI+ calls. BeginRender must run
 * first: it attaches the Graphics that nearly every drawing, clipping and transform method reads
 * through Graphics(). When a clip owner is set and the context is not printing, Window and
 * WindowText system colors and many fill and border kinds come from brushes stored through the
 * setter pairs instead of the base class. Clipping and transforms are saved on two stacks, and
 * each push must be matched by the matching restore. Dispose releases the format factory and, only
 * when BeginRender was told so, the Graphics.
 */
using System;
internal class GraphicsContext : Cell {
    private IWorkbookApplication clipOwner;
    private System.Drawing.Graphics graphics;
    /// <summary>
    /// Holds the Region saved by PushClip before each clip change; RestoreClip pops one entry per
    /// call.
    /// </summary>
    private System.Collections.Stack clipStack;
    /// <summary>
    /// Holds the Matrix in effect before each PushTransform, so RestoreTransform can reinstate it.
    /// </summary>
    private System.Collections.Stack transformStack;
    private ShapeRenderer shapeRenderer;
    private FormatFactory formatFactory;
    /// <summary>
    /// Integer copy of the Graphics clip bounds, refreshed by UpdateClipBounds only while
    /// IsClipActive is true; IntersectClipRect and RestoreClipRect read it.
    /// </summary>
    private System.Drawing.Rectangle clipBounds;
    private bool clippingEnabled;
    /// <summary>
    /// True when the Graphics passed to BeginRender should be disposed along with this context.
    /// </summary>
    private bool ownsGraphics;
    private System.Drawing.Brush primaryBrush;
    private System.Drawing.Brush secondaryBrush;
    private System.Drawing.Brush tertiaryBrush;
    private System.Drawing.Brush quaternaryBrush;
    private System.Drawing.SolidBrush solidFillBrush;
    private System.Drawing.Brush hatchBrush;
    private System.Drawing.Brush textureBrush;
    private System.Drawing.Brush gradientBrush;
    private System.Drawing.Brush patternBrush;
    private System.Drawing.Brush shadowBrush;
    private System.Drawing.Brush outlineBrush;
    private System.Drawing.Brush highlightBrush;
    private System.Drawing.Brush shadeBrush;
    private System.Drawing.Brush windowTextBrush;
    private System.Drawing.SolidBrush windowBrush;
    private System.Drawing.SolidBrush windowTextSolidBrush;
    /// <summary>
    /// Minus one means no region clip is active; otherwise it is the clip stack count right after
    /// ClipToRegion pushed, so RestoreClip can tell when that entry comes off.
    /// </summary>
    private int regionClipDepth = -1;
    /// <summary>
    /// Clipping starts disabled, so IsClipActive is false until SetClipping(true) runs, and both
    /// stacks start empty.
    /// </summary>
    internal GraphicsContext() {
        this.clippingEnabled = false;
        this.formatFactory = new FormatFactory(this);
        this.shapeRenderer = new ShapeRenderer(this);
        this.clipStack = new System.Collections.Stack();
        this.transformStack = new System.Collections.Stack();
    }
    /// <summary>
    /// The base class is disposed first, then the format factory; the Graphics reference is cleared
    /// in every case but disposed only when ownsGraphics is true, so a caller-owned surface stays
    /// usable.
    /// </summary>
    public override void Dispose() {
        base.Dispose();
        this.formatFactory.Dispose();
        if (graphics != null) {
            if (ownsGraphics)
                this.graphics.Dispose();
            this.graphics = null;
        }
        this.clipOwner = null;
    }
    /// <summary>
    /// Base adjustment runs first; only after it are Window and WindowText system colors swapped
    /// for the stored brush colors, and only when UsesOwnerColors holds. If the matching brush is
    /// unset, WindowColor or WindowTextColor returns Empty, so the color becomes Empty.
    /// </summary>
    internal override SpreadsheetGear.Color AdjustColor(SpreadsheetGear.Color color, bool alternate) {
        color = base.AdjustColor(color, alternate);
        if (color.IsSystemColor && this.UsesOwnerColors())
            switch (color.KnownColorValue) {
                case SpreadsheetGear.Color.KnownColor.Window:
                    color = this.WindowColor();
                    break;
                case SpreadsheetGear.Color.KnownColor.WindowText:
                    color = this.WindowTextColor();
                    break;
            }
        return color;
    }
    /// <summary>
    /// Order matters: the base begins the render, then SetGraphics attaches the surface, sets its
    /// DPI and refreshes the cached clip bounds, and ownership is recorded last.
    /// </summary>
    internal void BeginRender(System.Drawing.Graphics graphics, ChartTransform transform, bool firstFlag, bool secondFlag, bool ownsGraphics) {
        base.BeginRender(transform, firstFlag, secondFlag);
        this.SetGraphics(graphics);
        this.ownsGraphics = ownsGraphics;
    }
    protected override void SetSmoothingMode(SmoothingKind smoothing) {
        this.Graphics().SmoothingMode = GdiConverter.ToGdi(smoothing);
    }
    /// <summary>
    /// These overrides do nothing or return fixed values (Line, depth 0); this context keeps no
    /// per-node state, origin offset, group or tag of its own.
    /// </summary>
    internal override void ResetNode(Rendering node) {
    }
    /// <summary>
    /// Picks drawing primitives by the node's kind; each cast uses as, so a node whose kind and
    /// class disagree arrives as null.
    /// </summary>
    internal override void DrawNode(Rendering node, ElementCollection fill, PathStroke stroke) {
        ElementKind kind = node.GetKind();
        switch (kind) {
            case ElementKind.ChartText:
                ChartNode chartNode = node as ChartNode;
                this.DrawTextBlock(stroke, chartNode.GetTextBlock(), chartNode.GetWidth());
                break;
            case ElementKind.Picture:
                PictureNode pictureNode = node as PictureNode;
                CellRange pictureBounds = pictureNode.GetBounds();
                // The picture's background is filled before the image and the border is stroked
                // after it, so the border stays on top.
                this.FillRegion(fill, pictureBounds);
                // The image is drawn only when one exists and the bounds are at least one pixel in
                // each direction; a zero-width or zero-height picture still gets its fill and
                // border.
                if ((pictureNode.HasImage() && (pictureBounds.GetWidth() > 0)) && (pictureBounds.GetHeight() > 0))
                    this.Graphics().DrawImage(GdiConverter.ToGdi(pictureNode.GetImage()).GetBitmap(), GdiConverter.ToGdi(pictureBounds));
                this.StrokeRegion(stroke, pictureBounds);
                break;
            case ElementKind.Text:
                TextNode textNode = node as TextNode;
                this.DrawTextBlock(stroke, textNode.GetInset());
                break;
            case ElementKind.Image:
                ImageNode imageNode = node as ImageNode;
                this.FillAndStrokeShape(fill, stroke, imageNode.GetShape());
                break;
            case ElementKind.Group:
            case ElementKind.Frame:
                GroupNode groupNode = node as GroupNode;
                this.FillAndStrokeRegion(fill, stroke, groupNode.GetBounds());
                break;
            case ElementKind.Shape:
            case ElementKind.Line:
            case ElementKind.Rectangle:
            case ElementKind.Ellipse:
            case ElementKind.Polygon:
            case ElementKind.Arc:
            case ElementKind.Arrow:
            case ElementKind.Freeform:
            case ElementKind.TextBox:
                ShapeElement shapeElement = node as ShapeElement;
                this.GetShapeRenderer().Render(shapeElement, fill, stroke);
                break;
            case ElementKind.HitTarget:
                CellPainter.HitTarget hitTarget = node as CellPainter.HitTarget;
                CellValue2[] corners = hitTarget.GetCorners();
                // Needs at least four corners: all of them fill the polygon, then outline segments
                // run from corner 0 to 1, 1 to 2 and 2 to 3, and the shape renderer is called last
                // with no fill or stroke.
                this.FillPolygon(fill, corners, 0, corners.Length);
                int x1 = corners[0].GetX();
                int y1 = corners[0].GetY();
                int x2 = corners[1].GetX();
                int y2 = corners[1].GetY();
                int x3 = corners[2].GetX();
                int y3 = corners[2].GetY();
                int x4 = corners[3].GetX();
                int y4 = corners[3].GetY();
                this.DrawRectangleOutline(stroke, x1, y1, x2, y2);
                this.DrawRectangleOutline(stroke, x2, y2, x3, y3);
                this.DrawRectangleOutline(stroke, x3, y3, x4, y4);
                this.GetShapeRenderer().Render(hitTarget, null, null);
                break;
            case ElementKind.ResizeHandle:
                CellPainter.ResizeHandle handle = node as CellPainter.ResizeHandle;
                CellRange handleBounds = handle.GetBounds();
                // A handle counts as highlighted while hot or pressed; only left or top handles
                // get the outline drawn at the end.
                bool highlighted = handle.IsHot() || handle.IsPressed();
                bool drawOutline = handle.IsLeftOrTop();
                ElementCollection handleFill;
                ElementCollection cornerFill;
                PathStroke outlineStroke;
                if (highlighted) {
                    // In the highlighted case the fills go through CreateFill, so they use the
                    // stored Shade and WindowText brushes when owner colors apply; the plain case
                    // builds them from the system WindowText color.
                    handleFill = this.CreateFill(FillKind3.Shade);
                    cornerFill = this.CreateFill(FillKind3.WindowText);
                    outlineStroke = this.WrapStroke(this.WindowTextBrush2());
                } else {
                    handleFill = this.CreateFill(FillKind3.Highlight);
                    cornerFill = this.CreateSolidFill(SpreadsheetGear.SystemColors.WindowText);
                    outlineStroke = this.CreateStroke(SpreadsheetGear.SystemColors.WindowText);
                }
                this.FillRegion(handleFill, handleBounds);
                if (highlighted) {
                    PathStroke frameStroke = this.CreateBorder(BorderKind.Frame);
                    // Width and height are reduced by one, so a 10 by 8 handle is framed as 9 by 7
                    // starting at its own corner.
                    this.StrokeRegionXY(frameStroke, handleBounds.GetX(), handleBounds.GetY(), handleBounds.GetWidth() - 1, handleBounds.GetHeight() - 1);
                }
                this.FillPolygon(cornerFill, handle.GetCorners(), 0, handle.GetCorners().Length);
                if (drawOutline)
                    this.DrawTextBlock(outlineStroke, handle.GetOutline());
                break;
        }
    }
    internal override ChartType2 GetNodeState(Rendering node) {
        return ChartType2.Line;
    }
    internal override int GetDepth() {
        return 0;
    }
    internal override void EnterNode(Rendering node) {
    }
    internal override void LeaveNode() {
    }
    internal override void OffsetOrigin(int x, int y) {
    }
    internal override void ResetClipState() {
    }
    internal override void BeginGroup(Rendering node) {
    }
    internal override void EndGroup(Rendering node) {
    }
    internal override void SetTag(object tag) {
    }
    /// <summary>
    /// Drawing is handed to the shared ShapeRenderer created in the constructor.
    /// </summary>
    internal override void DrawElement(ShapeElement element) {
        this.GetShapeRenderer().Render(element);
    }
    /// <summary>
    /// The element must be a TextStyle, or the cast throws; the height comes from the zoom-scaled
    /// font layout that CreateTextStyle builds.
    /// </summary>
    internal override float MeasureElement(ShapeElement element) {
        return this.CreateTextStyle((TextStyle)element).GetHeight();
    }
    /// <summary>
    /// With owner colors, each listed kind returns at once from a stored brush, or null when that
    /// brush was never set, and never reaches the base class; unlisted kinds, and every kind when
    /// owner colors are off, go to the base. The two gradient pairs instead build a diagonal hatch
    /// from WindowText over Window.
    /// </summary>
    internal override ElementCollection CreateFill(FillKind3 kind) {
        if (this.UsesOwnerColors())
            switch (kind) {
                case FillKind3.Background:
                    return this.WrapBrush(this.GradientBrush2());
                case FillKind3.GradientA:
                case FillKind3.GradientAAlt:
                    return this.CreateGradientFill(ColorRole.LightDownwardDiagonal, this.WindowTextColor(), this.WindowColor());
                case FillKind3.GradientB:
                case FillKind3.GradientBAlt:
                    return this.CreateGradientFill(ColorRole.LightUpwardDiagonal, this.WindowTextColor(), this.WindowColor());
                case FillKind3.Primary:
                    return this.WrapBrush(this.PrimaryBrush2());
                case FillKind3.Secondary:
                    return this.WrapBrush(this.SecondaryBrush2());
                case FillKind3.Tertiary:
                case FillKind3.TertiaryAlt:
                case FillKind3.TertiaryAlt2:
                    return this.WrapBrush(this.TertiaryBrush2());
                case FillKind3.Hatch:
                    return this.WrapBrush(this.HatchBrush2());
                case FillKind3.SolidFill:
                    return this.WrapBrush(this.SolidFillBrush2());
                case FillKind3.Texture:
                    return this.WrapBrush(this.TextureBrush2());
                case FillKind3.Pattern:
                    return this.WrapBrush(this.PatternBrush2());
                case FillKind3.Shadow:
                    return this.WrapBrush(this.ShadowBrush2());
                case FillKind3.Outline:
                    return this.WrapBrush(this.OutlineBrush2());
                case FillKind3.Highlight:
                    return this.WrapBrush(this.HighlightBrush2());
                case FillKind3.Shade:
                    return this.WrapBrush(this.ShadeBrush2());
                case FillKind3.WindowText:
                    return this.WrapBrush(this.WindowTextBrush2());
                case FillKind3.Window:
                    return this.WrapBrush(this.WindowBrush2());
            }
        return base.CreateFill(kind);
    }
    /// <summary>
    /// Each of these format-fill entry points only packs its arguments into FillOptions and defers
    /// to CreateFormatFill; the path form passes true and false as the two flags.
    /// </summary>
    internal override ElementCollection CreatePathFill(SpreadsheetGear.Shapes.IFillFormat fillFormat, HitTester path) {
        return this.CreateFormatFill(fillFormat, new FillOptions2.FillOptions(path, true, false));
    }
    internal override ElementCollection CreateFillWithOptions(SpreadsheetGear.Shapes.IFillFormat fillFormat, FillOptions2 options) {
        return this.CreateFormatFill(fillFormat, new FillOptions2.FillOptions(options));
    }
    internal override ElementCollection CreatePolygonFill(SpreadsheetGear.Shapes.IFillFormat fillFormat, CellValue2[] points, bool closed) {
        return this.CreateFormatFill(fillFormat, new FillOptions2.FillOptions(points, closed));
    }
    /// <summary>
    /// Only the rectangle form passes the alternate flag through, which selects the alternate color
    /// resolution inside CreateFormatFill.
    /// </summary>
    internal override ElementCollection CreateRectFill(SpreadsheetGear.Shapes.IFillFormat fillFormat, CellRange bounds, bool firstFlag, bool secondFlag, bool alternate) {
        return this.CreateFormatFill(fillFormat, alternate, new FillOptions2.FillOptions(new GradientStops(bounds), firstFlag, secondFlag));
    }
    /// <summary>
    /// Only Solid and Pattern shapes are built here; any other shape returns null, which the fill
    /// methods treat as nothing to draw.
    /// </summary>
    internal override ElementCollection CreateModeFill(FillModeTypes.GradientShape shape, GradientStop2[] stops, GradientFill gradient, FillOptions2.FillOptions options) {
        switch (shape) {
            case FillModeTypes.GradientShape.Solid:
                return this.GetFormatFactory().Create((FillSource)(new SolidFillSource.Source(stops, gradient, options)));
            case FillModeTypes.GradientShape.Pattern:
                return this.GetFormatFactory().Create((FillSource)(new PatternFillSource.Source(stops, gradient, options)));
            default:
                return null;
        }
    }
    /// <summary>
    /// Both colors are adjusted first; null comes back only when both end up empty or transparent,
    /// so a single usable color still yields a two-color fill.
    /// </summary>
    internal override ElementCollection CreateGradientFill(ColorRole role, SpreadsheetGear.Color foreColor, SpreadsheetGear.Color backColor) {
        foreColor = this.AdjustColor(foreColor, false);
        backColor = this.AdjustColor(backColor, false);
        if (foreColor.IsEmptyOrTransparent && backColor.IsEmptyOrTransparent)
            return null;
        return this.GetFormatFactory().Create(GdiConverter.ToGdi(role), SpreadsheetGear.Drawing.Color.GetDrawingColor(foreColor), SpreadsheetGear.Drawing.Color.GetDrawingColor(backColor));
    }
    /// <summary>
    /// Differs from CreateGradientFill only in adjusting the back color with the alternate flag
    /// set.
    /// </summary>
    internal override ElementCollection CreateGradientFillAlt(ColorRole role, SpreadsheetGear.Color foreColor, SpreadsheetGear.Color backColor) {
        foreColor = this.AdjustColor(foreColor, false);
        backColor = this.AdjustColor(backColor, true);
        if (foreColor.IsEmptyOrTransparent && backColor.IsEmptyOrTransparent)
            return null;
        return this.GetFormatFactory().Create(GdiConverter.ToGdi(role), SpreadsheetGear.Drawing.Color.GetDrawingColor(foreColor), SpreadsheetGear.Drawing.Color.GetDrawingColor(backColor));
    }
    /// <summary>
    /// The empty or transparent test runs on the color as passed in, before AdjustColor.
    /// </summary>
    internal override ElementCollection CreateSolidFill(SpreadsheetGear.Color color) {
        if (color.IsEmptyOrTransparent)
            return null;
        return this.GetFormatFactory().Create(SpreadsheetGear.Drawing.Color.GetDrawingColor(this.AdjustColor(color, false)));
    }
    internal override ElementCollection CreateSolidFillAlt(SpreadsheetGear.Color color) {
        if (color.IsEmptyOrTransparent)
            return null;
        return this.GetFormatFactory().Create(SpreadsheetGear.Drawing.Color.GetDrawingColor(this.AdjustColor(color, true)));
    }
    internal override Transform CreateTransform(double angle, GradientStops stops) {
        return this.GetRenderer().CreateTransform(angle, stops);
    }
    internal override HitTester GetPathData() {
        return this.GetRenderer().CreatePath();
    }
    /// <summary>
    /// With owner colors, the listed border kinds wrap stored brushes: Medium is 2 wide, Thick uses
    /// the gradient brush at 3 wide, the rest are 1 wide. An unset brush gives a null stroke, and
    /// unlisted kinds go to the base.
    /// </summary>
    internal override PathStroke CreateBorder(BorderKind kind) {
        if (this.UsesOwnerColors())
            switch (kind) {
                case BorderKind.Default:
                case BorderKind.Light:
                case BorderKind.Dotted:
                case BorderKind.Dashed:
                case BorderKind.Hairline:
                case BorderKind.Frame:
                    return this.WrapStroke(this.QuaternaryBrush2());
                case BorderKind.Medium:
                    return this.WrapStroke(this.QuaternaryBrush2(), 2f);
                case BorderKind.Thick:
                    return this.WrapStroke(this.GradientBrush2(), 3f);
                case BorderKind.Text:
                    return this.WrapStroke(this.WindowTextSolidBrush2());
                case BorderKind.Window:
                    return this.WrapStroke(this.WindowBrush2());
                case BorderKind.TextAlt:
                    return this.WrapStroke(this.WindowTextSolidBrush2());
            }
        return base.CreateBorder(kind);
    }
    /// <summary>
    /// These stroke factories build a pen through the CreatePen overloads and wrap it; a null pen
    /// gives a null stroke.
    /// </summary>
    internal override PathStroke CreateStroke(SpreadsheetGear.Color color) {
        return this.WrapStroke(this.CreatePen(color));
    }
    internal override PathStroke CreateStrokeWidth(SpreadsheetGear.Color color, float width) {
        return this.WrapStroke(this.CreatePen(color, width));
    }
    internal override PathStroke CreateDashedStroke(SpreadsheetGear.Color color, float width, LineOptions lineOptions, PathOptions pathOptions, SpreadsheetGear.Shapes.LineDashStyle dashStyle) {
        return this.WrapStroke(this.CreatePen(color, width, lineOptions, pathOptions, dashStyle));
    }
    internal override PathStroke CreateLineStroke(SpreadsheetGear.Shapes.ILineFormat lineFormat) {
        return this.WrapStroke(this.CreatePen(lineFormat));
    }
    internal override PathStroke CreateLineStrokeStyled(SpreadsheetGear.Shapes.ILineFormat lineFormat, float maxWeight, LineOptions lineOptions, PathOptions pathOptions) {
        return this.WrapStroke(this.CreatePen(lineFormat, maxWeight, GdiConverter.ToGdi(lineOptions), GdiConverter.ToGdi(pathOptions)));
    }
    /// <summary>
    /// Converts segments + 1 points starting at offset, so 3 segments read 4 points, then draws the
    /// curve through all of them from index 0.
    /// </summary>
    internal override void DrawCurve2(PathStroke stroke, CellValue2[] points, int offset, int segments, float tension, CellRange bounds) {
        if (stroke != null) {
            System.Drawing.Pen pen = GdiConverter.ToPen(stroke);
            System.Drawing.Point[] curvePoints = GdiConverter.ToGdi(points, offset, segments + 1);
            this.Graphics().DrawCurve(pen, curvePoints, 0, segments, tension);
        }
    }
    /// <summary>
    /// All fill and stroke helpers below skip drawing when given a null fill or stroke, which is
    /// how empty, transparent or unset colors come out as nothing drawn.
    /// </summary>
    internal override void FillRect(ElementCollection fill, CellRange bounds) {
        if (fill != null) {
            System.Drawing.Rectangle rectangle = GdiConverter.ToGdi(bounds);
            GdiConverter.ToGdi(fill).FillShape(this, rectangle);
        }
    }
    internal override void FillRectXY(ElementCollection fill, int x, int y, int width, int height) {
        if (fill != null)
            GdiConverter.ToGdi(fill).FillShapeXY(this, x, y, width, height);
    }
    /// <summary>
    /// Fills first and strokes second, so the outline is drawn on top.
    /// </summary>
    internal override void FillAndStrokeRect(ElementCollection fill, PathStroke stroke, CellRange bounds) {
        this.FillRect(fill, bounds);
        this.StrokeEllipse(stroke, bounds);
    }
    internal override void FillAndStrokeRectXY(ElementCollection fill, PathStroke stroke, int x, int y, int width, int height) {
        this.FillRectXY(fill, x, y, width, height);
        this.StrokeEllipseXY(stroke, x, y, width, height);
    }
    internal override void StrokeEllipse(PathStroke stroke, CellRange bounds) {
        if (stroke != null) {
            System.Drawing.Pen pen = GdiConverter.ToPen(stroke);
            System.Drawing.Rectangle rectangle = GdiConverter.ToGdi(bounds);
            this.Graphics().DrawEllipse(pen, rectangle);
        }
    }
    internal override void StrokeEllipseXY(PathStroke stroke, int x, int y, int width, int height) {
        if (stroke != null) {
            System.Drawing.Pen pen = GdiConverter.ToPen(stroke);
            this.Graphics().DrawEllipse(pen, x, y, width, height);
        }
    }
    internal override void DrawRectangleOutline(PathStroke stroke, int x1, int y1, int x2, int y2) {
        if (stroke != null)
            GdiConverter.ToGdi(stroke).Draw(this, x1, y1, x2, y2);
    }
    internal override void DrawTextBlock(PathStroke stroke, EdgeInset inset) {
        if (stroke != null)
            GdiConverter.ToGdi(stroke).Draw(this, inset);
    }
    internal override void StrokeLines(PathStroke stroke, CellValue2[] points, int offset, int count) {
        if (stroke != null) {
            System.Drawing.Pen pen = GdiConverter.ToPen(stroke);
            System.Drawing.Point[] linePoints = GdiConverter.ToGdi(points, offset, count);
            this.Graphics().DrawLines(pen, linePoints);
        }
    }
    /// <summary>
    /// Path geometry is converted to a GDI GraphicsPath and handed to the fill's own FillPath.
    /// </summary>
    internal override void FillPath(ElementCollection fill, HitTester path) {
        if (fill != null) {
            System.Drawing.Drawing2D.GraphicsPath graphicsPath = GdiConverter.ToGdi(path);
            GdiConverter.ToGdi(fill).FillPath(this, graphicsPath);
        }
    }
    internal override void FillAndStrokePath(ElementCollection fill, PathStroke stroke, HitTester path) {
        this.FillPath(fill, path);
        this.StrokePath(stroke, path);
    }
    internal override void StrokePath(PathStroke stroke, HitTester path) {
        if (stroke != null) {
            System.Drawing.Drawing2D.GraphicsPath graphicsPath = GdiConverter.ToGdi(path);
            GdiConverter.ToGdi(stroke).Draw(this, graphicsPath);
        }
    }
    internal override void FillPolygon(ElementCollection fill, CellValue2[] points, int offset, int count) {
        if (fill != null) {
            System.Drawing.Point[] polygonPoints = GdiConverter.ToGdi(points, offset, count);
            GdiConverter.ToGdi(fill).FillPolygon(this, polygonPoints);
        }
    }
    /// <summary>
    /// Points are converted once and shared by fill and stroke; when both are null no conversion
    /// happens.
    /// </summary>
    internal override void FillAndStrokePolygon(ElementCollection fill, PathStroke stroke, CellValue2[] points, int offset, int count) {
        if ((fill != null) || (stroke != null)) {
            System.Drawing.Point[] polygonPoints = GdiConverter.ToGdi(points, offset, count);
            if (fill != null)
                GdiConverter.ToGdi(fill).FillPolygon(this, polygonPoints);
            if (stroke != null) {
                System.Drawing.Pen pen = GdiConverter.ToPen(stroke);
                this.Graphics().DrawPolygon(pen, polygonPoints);
            }
        }
    }
    internal override void StrokePolygon(PathStroke stroke, CellValue2[] points, int offset, int count) {
        if (stroke != null) {
            System.Drawing.Point[] polygonPoints = GdiConverter.ToGdi(points, offset, count);
            System.Drawing.Pen pen = GdiConverter.ToPen(stroke);
            this.Graphics().DrawPolygon(pen, polygonPoints);
        }
    }
    internal override void FillRegion(ElementCollection fill, CellRange bounds) {
        if (fill != null) {
            System.Drawing.Rectangle rectangle = GdiConverter.ToGdi(bounds);
            GdiConverter.ToGdi(fill).FillRectangle(this, rectangle);
        }
    }
    internal override void FillRegionXY(ElementCollection fill, int x, int y, int width, int height) {
        if (fill != null)
            GdiConverter.ToGdi(fill).FillRectangleXY(this, x, y, width, height);
    }
    internal override void FillAndStrokeRegion(ElementCollection fill, PathStroke stroke, CellRange bounds) {
        this.FillRegion(fill, bounds);
        this.StrokeRegion(stroke, bounds);
    }
    internal override void FillAndStrokeRegionXY(ElementCollection fill, PathStroke stroke, int x, int y, int width, int height) {
        this.FillRegionXY(fill, x, y, width, height);
        this.StrokeRegionXY(stroke, x, y, width, height);
    }
    internal override void StrokeRegion(PathStroke stroke, CellRange bounds) {
        if (stroke != null) {
            System.Drawing.Rectangle rectangle = GdiConverter.ToGdi(bounds);
            GdiConverter.ToGdi(stroke).Draw(this, rectangle);
        }
    }
    internal override void StrokeRegionXY(PathStroke stroke, int x, int y, int width, int height) {
        if (stroke != null)
            GdiConverter.ToGdi(stroke).DrawRectangle(this, x, y, width, height);
    }
    /// <summary>
    /// Tests the bounds against the current clip through Graphics.IsVisible.
    /// </summary>
    internal override bool IsRegionVisible(CellRange bounds) {
        return this.Graphics().IsVisible(GdiConverter.ToGdi(bounds));
    }
    /// <summary>
    /// Pushes the current clip before intersecting, so each call must be matched by one
    /// RestoreClip; the cached bounds are then refreshed.
    /// </summary>
    internal override void ClipToRect(CellRange bounds) {
        this.PushClip();
        this.Graphics().IntersectClip(GdiConverter.ToGdi(bounds));
        this.UpdateClipBounds();
    }
    /// <summary>
    /// Two or more ranges are unioned into one region; MakeEmpty is needed because a new Region
    /// covers everything, and union from that would clip nothing. One range takes the rectangle
    /// path instead.
    /// </summary>
    internal override void ClipToRects(global::System.Collections.Generic.List<CellRange> ranges) {
        int count = ranges.Count;
        if (count > 1) {
            using (System.Drawing.Region region = new System.Drawing.Region()) {
                region.MakeEmpty();
                for (int index = 0; index < count; index++) {
                    region.Union(GdiConverter.ToGdi(ranges[index]));
                }
                this.ClipToRegion(region);
            }
        } else
            this.ClipToRect(ranges[0]);
    }
    /// <summary>
    /// Must match an earlier push, or Pop throws on an empty stack. The depth check runs before the
    /// pop: when the entry about to leave is the one ClipToRegion pushed, region clipping ends and
    /// IsClipActive can become true again.
    /// </summary>
    internal override void RestoreClip() {
        if (this.regionClipDepth == this.clipStack.Count)
            this.regionClipDepth = -1;
        System.Drawing.Region region = (System.Drawing.Region)(this.clipStack.Pop());
        this.Graphics().Clip = region;
        this.UpdateClipBounds();
    }
    /// <summary>
    /// Goes through ClipToRect, so it also pushes and needs a matching RestoreClip.
    /// </summary>
    internal override void SetClipRect(CellRange bounds) {
        this.ClipToRect(bounds);
    }
    /// <summary>
    /// Clip bounds are refreshed because GDI+ reports ClipBounds in world coordinates, which move
    /// with the transform.
    /// </summary>
    internal override void TranslateOrigin(float dx, float dy) {
        this.Graphics().TranslateTransform(dx, dy);
        this.UpdateClipBounds();
    }
    /// <summary>
    /// Does nothing when no transform was pushed.
    /// </summary>
    internal override void RestoreTransform() {
        if (this.transformStack.Count > 0) {
            System.Drawing.Drawing2D.Matrix matrix = (System.Drawing.Drawing2D.Matrix)(this.transformStack.Pop());
            this.Graphics().Transform = matrix;
        }
    }
    /// <summary>
    /// Saves the current matrix, replaces it with the new one, then appends the old translation. If
    /// the current offset is (50, 20), the new transform applies first and everything then shifts
    /// by (50, 20); any old rotation or scale is dropped.
    /// </summary>
    internal override void PushTransform(Transform transform) {
        System.Drawing.Drawing2D.Matrix newMatrix = GdiConverter.ToGdi(transform).GetMatrix();
        System.Drawing.Drawing2D.Matrix currentMatrix = this.Graphics().Transform;
        float offsetX = currentMatrix.OffsetX;
        float offsetY = currentMatrix.OffsetY;
        this.transformStack.Push(currentMatrix);
        this.Graphics().Transform = newMatrix;
        this.Graphics().TranslateTransform(offsetX, offsetY, System.Drawing.Drawing2D.MatrixOrder.Append);
    }
    /// <summary>
    /// Getter and setter pairs for the brushes that CreateFill and CreateBorder wrap when owner
    /// colors apply; they only store references, and a brush left null makes the matching fill or
    /// stroke null.
    /// </summary>
    internal System.Drawing.Brush PrimaryBrush2() {
        return this.primaryBrush;
    }
    internal void SetPrimaryBrush2(System.Drawing.Brush brush) {
        this.primaryBrush = brush;
    }
    internal System.Drawing.Brush SecondaryBrush2() {
        return this.secondaryBrush;
    }
    internal void SetSecondaryBrush2(System.Drawing.Brush brush) {
        this.secondaryBrush = brush;
    }
    internal System.Drawing.Brush TertiaryBrush2() {
        return this.tertiaryBrush;
    }
    internal void SetTertiaryBrush2(System.Drawing.Brush brush) {
        this.tertiaryBrush = brush;
    }
    internal System.Drawing.Brush QuaternaryBrush2() {
        return this.quaternaryBrush;
    }
    internal void SetQuaternaryBrush2(System.Drawing.Brush brush) {
        this.quaternaryBrush = brush;
    }
    internal System.Drawing.SolidBrush SolidFillBrush2() {
        return this.solidFillBrush;
    }
    internal void SetSolidFillBrush2(System.Drawing.SolidBrush brush) {
        this.solidFillBrush = brush;
    }
    internal System.Drawing.Brush HatchBrush2() {
        return this.hatchBrush;
    }
    internal void SetHatchBrush2(System.Drawing.Brush brush) {
        this.hatchBrush = brush;
    }
    internal System.Drawing.Brush TextureBrush2() {
        return this.textureBrush;
    }
    internal void SetTextureBrush2(System.Drawing.Brush brush) {
        this.textureBrush = brush;
    }
    internal System.Drawing.Brush GradientBrush2() {
        return this.gradientBrush;
    }
    internal void SetGradientBrush2(System.Drawing.Brush brush) {
        this.gradientBrush = brush;
    }
    internal System.Drawing.Brush PatternBrush2() {
        return this.patternBrush;
    }
    internal void SetPatternBrush2(System.Drawing.Brush brush) {
        this.patternBrush = brush;
    }
    internal System.Drawing.Brush ShadowBrush2() {
        return this.shadowBrush;
    }
    internal void SetShadowBrush2(System.Drawing.Brush brush) {
        this.shadowBrush = brush;
    }
    internal System.Drawing.Brush OutlineBrush2() {
        return this.outlineBrush;
    }
    internal void SetOutlineBrush2(System.Drawing.Brush brush) {
        this.outlineBrush = brush;
    }
    internal System.Drawing.Brush HighlightBrush2() {
        return this.highlightBrush;
    }
    internal void SetHighlightBrush2(System.Drawing.Brush brush) {
        this.highlightBrush = brush;
    }
    internal System.Drawing.Brush ShadeBrush2() {
        return this.shadeBrush;
    }
    internal void SetShadeBrush2(System.Drawing.Brush brush) {
        this.shadeBrush = brush;
    }
    internal System.Drawing.Brush WindowTextBrush2() {
        return this.windowTextBrush;
    }
    internal void SetWindowTextBrush2(System.Drawing.Brush brush) {
        this.windowTextBrush = brush;
    }
    internal System.Drawing.SolidBrush WindowBrush2() {
        return this.windowBrush;
    }
    internal void SetWindowBrush2(System.Drawing.SolidBrush brush) {
        this.windowBrush = brush;
    }
    /// <summary>
    /// Reads the color from the stored Window brush, or Empty when none is set; AdjustColor and the
    /// owner gradients use it.
    /// </summary>
    internal SpreadsheetGear.Color WindowColor() {
        if (this.WindowBrush2() != null)
            return SpreadsheetGear.Drawing.Color.GetSpreadsheetGearColor(this.WindowBrush2().Color);
        return SpreadsheetGear.Colors.Empty;
    }
    internal System.Drawing.SolidBrush WindowTextSolidBrush2() {
        return this.windowTextSolidBrush;
    }
    internal void SetWindowTextSolidBrush2(System.Drawing.SolidBrush brush) {
        this.windowTextSolidBrush = brush;
    }
    /// <summary>
    /// Same as WindowColor, but reads the solid WindowText brush.
    /// </summary>
    internal SpreadsheetGear.Color WindowTextColor() {
        if (this.WindowTextSolidBrush2() != null)
            return SpreadsheetGear.Drawing.Color.GetSpreadsheetGearColor(this.WindowTextSolidBrush2().Color);
        return SpreadsheetGear.Colors.Empty;
    }
    /// <summary>
    /// The cast throws when the renderer is not a FontProvider.
    /// </summary>
    internal FontProvider GetGdiRenderer() {
        return (FontProvider)(this.GetRenderer());
    }
    /// <summary>
    /// A context with a clip owner counts as owned; together with not printing, this turns on the
    /// owner colors.
    /// </summary>
    internal bool HasOwner() {
        return this.ClipOwner() != null;
    }
    /// <summary>
    /// Fast clipping is active only while enabled and no region clip from ClipToRects is in effect.
    /// </summary>
    internal bool IsClipActive() {
        return this.clippingEnabled && (this.regionClipDepth == -1);
    }
    /// <summary>
    /// Bounds are refreshed right away so the cache is current when clipping turns on.
    /// </summary>
    internal void SetClipping(bool enabled) {
        this.clippingEnabled = enabled;
        this.UpdateClipBounds();
    }
    internal System.Drawing.Graphics Graphics() {
        return this.graphics;
    }
    /// <summary>
    /// Needs a non-null Graphics; anti-aliased text is set, the base resolution takes the surface
    /// DPI, and cached clip bounds are refreshed.
    /// </summary>
    internal void SetGraphics(System.Drawing.Graphics graphics) {
        this.graphics = graphics;
        this.graphics.TextRenderingHint = System.Drawing.Text.TextRenderingHint.AntiAlias;
        base.SetResolution(graphics.DpiX, graphics.DpiY);
        this.UpdateClipBounds();
    }
    internal IWorkbookApplication ClipOwner() {
        return this.clipOwner;
    }
    internal void SetClipOwner(IWorkbookApplication owner) {
        this.clipOwner = owner;
    }
    /// <summary>
    /// When clip is active, the range is intersected with the cached bounds and the clip is
    /// replaced, with no push; otherwise it pushes through ClipToRect. RestoreClipRect must follow
    /// while IsClipActive has the same value, or the stack gets out of step.
    /// </summary>
    internal void IntersectClipRect(CellRange bounds) {
        if (this.IsClipActive()) {
            System.Drawing.Rectangle rectangle = new System.Drawing.Rectangle(bounds.GetX(), bounds.GetY(), bounds.GetWidth(), bounds.GetHeight());
            rectangle.Intersect(this.clipBounds);
            this.Graphics().SetClip(rectangle);
        } else
            this.ClipToRect(bounds);
    }
    /// <summary>
    /// Mirrors IntersectClipRect: it resets to the cached bounds when active, or pops the stack
    /// otherwise.
    /// </summary>
    internal void RestoreClipRect() {
        if (this.IsClipActive()) {
            this.Graphics().SetClip(this.clipBounds);
        } else
            this.RestoreClip();
    }
    /// <summary>
    /// Same result as CreateSolidFillAlt: the color is adjusted with the alternate flag set, and
    /// empty or transparent input gives null.
    /// </summary>
    internal ElementCollection CreateColorFill(SpreadsheetGear.Color color) {
        if (color.IsEmptyOrTransparent)
            return null;
        return this.GetFormatFactory().Create(SpreadsheetGear.Drawing.Color.GetDrawingColor(this.AdjustColor(color, true)));
    }
    internal System.Drawing.StringFormat CreateStringFormat(System.Drawing.StringAlignment alignment, System.Drawing.StringAlignment lineAlignment, System.Drawing.StringFormatFlags flags, System.Drawing.StringTrimming trimming) {
        return this.GetFormatFactory().Create(alignment, lineAlignment, flags, trimming);
    }
    internal TextLayout CreateFont(SpreadsheetGear.IFont font) {
        CellBorderFlags style = FontConverter.ToStyle(font);
        return this.CreateFontWithStyle(font.Name, style, (float)font.Size);
    }
    /// <summary>
    /// The size is scaled by GetZoom() times 0.01, so a 10-point font with GetZoom() returning 150
    /// is created at 15.
    /// </summary>
    internal TextLayout CreateFontWithStyle(string fontName, CellBorderFlags style, float size) {
        size = (float)(size * this.GetZoom() * 0.01);
        return this.GetFormatFactory().Create(fontName, style, size);
    }
    internal TextLayout CreateTextStyle(TextStyle textStyle) {
        return this.CreateFontWithStyle(textStyle.GetFontName(), textStyle.GetStyle(), textStyle.GetSize());
    }
    private FormatFactory GetFormatFactory() {
        return this.formatFactory;
    }
    private ShapeRenderer GetShapeRenderer() {
        return this.shapeRenderer;
    }
    /// <summary>
    /// Owner colors apply only on screen, not while printing, and only when a clip owner is set.
    /// </summary>
    private bool UsesOwnerColors() {
        return (!this.IsPrinting() && this.HasOwner());
    }
    /// <summary>
    /// The cache is left unchanged while clipping is inactive. The float bounds are cast to int, so
    /// an X of 10.7 becomes 10 and a width of 99.9 becomes 99.
    /// </summary>
    private void UpdateClipBounds() {
        if (this.IsClipActive()) {
            System.Drawing.RectangleF bounds = Graphics().ClipBounds;
            this.clipBounds.X = (int)bounds.X;
            this.clipBounds.Y = (int)bounds.Y;
            this.clipBounds.Width = (int)bounds.Width;
            this.clipBounds.Height = (int)bounds.Height;
        }
    }
    private ElementCollection CreateFormatFill(SpreadsheetGear.Shapes.IFillFormat fillFormat, FillOptions2.FillOptions options) {
        return this.CreateFormatFill(fillFormat, false, options);
    }
    /// <summary>
    /// Hidden formats give null. For type 0, the format's shape mode picks the source; a Texture
    /// without bounds falls back to a gradient source. A Texture with bounds always releases the
    /// options, even when creation throws. A type 0 whose mode matches none of the four falls
    /// through to the color path, as do types 1 to 5. Any other type returns null.
    /// </summary>
    private ElementCollection CreateFormatFill(SpreadsheetGear.Shapes.IFillFormat fillFormat, bool alternate, FillOptions2.FillOptions options) {
        if (fillFormat.Visible) {
            int fillType = (int)fillFormat.Type;
            if (fillType == 0) {
                switch (((FillFormatAccess)(fillFormat)).GetShapeMode()) {
                    case FillModeTypes.GradientShape.Solid:
                        return this.GetFormatFactory().Create((FillSource)(new SolidFillSource.Source(fillFormat, alternate, options)));
                    case FillModeTypes.GradientShape.Pattern:
                        return this.GetFormatFactory().Create((FillSource)(new PatternFillSource.Source(fillFormat, alternate, options)));
                    case FillModeTypes.GradientShape.Gradient:
                        return this.GetFormatFactory().Create((FillSource)(new GradientFillSource.Source(fillFormat, alternate, options)));
                    case FillModeTypes.GradientShape.Texture:
                        if (!options.HasBounds())
                            return this.GetFormatFactory().Create((FillSource)(new GradientFillSource.Source(fillFormat, alternate, options)));
                        try {
                            return this.GetFormatFactory().Create((FillSource)(new TextureFillSource.Source(this.GetRenderer(), fillFormat, alternate, options)));
                        } finally {
                            options.Release();
                        }
                }
            } else if (fillType < 1 || fillType > 5) {
                return null;
            }

            // The resolved color makes a solid fill only when its alpha is above zero; fully
            // transparent gives null.
            SpreadsheetGear.Color color;
            if (alternate)
                color = ColorResolver.ResolveAlt(fillFormat);
            else
                color = ColorResolver.Resolve(fillFormat);
            if (color.A > 0)
                return this.CreateSolidFill(color);
        }
        return null;
    }
    /// <summary>
    /// A null brush, such as one never set, gives a null fill instead of a handle.
    /// </summary>
    private ElementCollection WrapBrush(System.Drawing.Brush brush) {
        if (brush != null)
            return new BrushHandle(brush);
        return null;
    }
    private PathStroke WrapStroke(System.Drawing.Brush brush) {
        return this.WrapStroke(brush, 1f);
    }
    private PathStroke WrapStroke(System.Drawing.Brush brush, float width) {
        if (brush != null)
            return new PenHandle(brush, width);
        return null;
    }
    private PathStroke WrapStroke(System.Drawing.Pen pen) {
        if (pen != null)
            return new PenHandle(pen);
        return null;
    }
    /// <summary>
    /// Defaults are width 1, flat cap, miter join and solid dash.
    /// </summary>
    private System.Drawing.Pen CreatePen(SpreadsheetGear.Color color) {
        return this.CreatePen(color, 1f);
    }
    private System.Drawing.Pen CreatePen(SpreadsheetGear.Color color, float width) {
        return this.CreatePen(color, width, System.Drawing.Drawing2D.LineCap.Flat, System.Drawing.Drawing2D.LineJoin.Miter, SpreadsheetGear.Shapes.LineDashStyle.Solid);
    }
    private System.Drawing.Pen CreatePen(SpreadsheetGear.Color color, float width, LineOptions lineOptions, PathOptions pathOptions, SpreadsheetGear.Shapes.LineDashStyle dashStyle) {
        return this.CreatePen(color, width, GdiConverter.ToGdi(lineOptions), GdiConverter.ToGdi(pathOptions), dashStyle);
    }
    /// <summary>
    /// Empty or transparent colors give no pen; otherwise the color is adjusted with the alternate
    /// flag set before the factory builds the pen.
    /// </summary>
    private System.Drawing.Pen CreatePen(SpreadsheetGear.Color color, float width, System.Drawing.Drawing2D.LineCap lineCap, System.Drawing.Drawing2D.LineJoin lineJoin, SpreadsheetGear.Shapes.LineDashStyle dashStyle) {
        if (color.IsEmptyOrTransparent)
            return null;
        return this.GetFormatFactory().Create(SpreadsheetGear.Drawing.Color.GetDrawingColor(this.AdjustColor(color, true)), width, lineCap, lineJoin, dashStyle);
    }
    /// <summary>
    /// Uses 1584 as the weight cap, a flat cap and a miter join.
    /// </summary>
    private System.Drawing.Pen CreatePen(SpreadsheetGear.Shapes.ILineFormat lineFormat) {
        return this.CreatePen(lineFormat, 1584f, System.Drawing.Drawing2D.LineCap.Flat, System.Drawing.Drawing2D.LineJoin.Miter);
    }
    /// <summary>
    /// Hidden lines, or lines whose resolved color has zero alpha, give no pen. The weight is
    /// capped at maxWeight before the renderer turns it into pixels, so a weight above the cap is
    /// drawn at the cap.
    /// </summary>
    private System.Drawing.Pen CreatePen(SpreadsheetGear.Shapes.ILineFormat lineFormat, float maxWeight, System.Drawing.Drawing2D.LineCap lineCap, System.Drawing.Drawing2D.LineJoin lineJoin) {
        if (lineFormat.Visible) {
            SpreadsheetGear.Color color = ColorResolver.Resolve(lineFormat, false);
            if (color.A > 0) {
                double weight = Math.Min(maxWeight, lineFormat.Weight);
                float width = this.GetRenderer().ToPixels(weight);
                SpreadsheetGear.Shapes.LineDashStyle dashStyle = lineFormat.DashStyle;
                return this.CreatePen(color, width, lineCap, lineJoin, dashStyle);
            }
        }
        return null;
    }
    /// <summary>
    /// Records the stack count after the push. This turns IsClipActive off, so IntersectClipRect
    /// and RestoreClipRect use the stack until RestoreClip pops this entry.
    /// </summary>
    private void ClipToRegion(System.Drawing.Region region) {
        this.PushClip();
        this.Graphics().IntersectClip(region);
        this.regionClipDepth = this.clipStack.Count;
        this.UpdateClipBounds();
    }
    /// <summary>
    /// Saves the current clip region so RestoreClip can put it back.
    /// </summary>
    private void PushClip() {
        this.clipStack.Push(this.Graphics().Clip);
    }
    /// <summary>
    /// Chart text passes the node width as well, so the stroke handler can lay the block out within
    /// that width.
    /// </summary>
    private void DrawTextBlock(PathStroke stroke, EdgeInset inset, float width) {
        if (stroke != null)
            GdiConverter.ToGdi(stroke).Draw(this, inset, width);
    }
    /// <summary>
    /// Text is drawn with the fill's own brush handling; a null fill draws nothing.
    /// </summary>
    internal void DrawStringInRect(string text, System.Drawing.Font font, ElementCollection fill, System.Drawing.RectangleF layoutRectangle, System.Drawing.StringFormat format) {
        if (fill != null) {
            GdiConverter.ToGdi(fill).DrawStringInRect(text, font, this, layoutRectangle, format);
        }
    }
    /// <summary>
    /// Same as DrawStringInRect, but places the text at a point instead of inside a rectangle.
    /// </summary>
    internal void DrawStringAt(string text, System.Drawing.Font font, ElementCollection fill, float x, float y, System.Drawing.StringFormat format) {
        if (fill != null) {
            GdiConverter.ToGdi(fill).DrawStringAt(text, font, this, x, y, format);
        }
    }
}
