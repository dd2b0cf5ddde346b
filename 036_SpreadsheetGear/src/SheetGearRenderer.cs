/*
 * Turns the layout engine's render nodes and drawing calls into WPF output in one of two modes.
 * Container nodes are arranged and pushed onto an element stack, which tracks the current element,
 * its Panel, that panel's Children and, for a StyledCanvas, an open DrawingContext. While a
 * drawing context is open, the draw methods paint straight into it; otherwise they create Shape
 * elements and add them to the current panel's Children. Styling comes from the attached
 * WorkbookView only when not printing; otherwise the base class defaults apply. Brushes, pens and
 * gradient brushes are obtained through a ResourceCache, and cell-like nodes are delegated to a
 * CellElementCache.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;

using SpreadsheetGear.Windows.Controls;

/// <summary>
/// The class is both the render target the layout engine calls into and the owner of the resource
/// and cell caches, which receive it in the constructor.
/// </summary>
internal class SheetGearRenderer : Canvas2
{
    /// <summary>
    /// Supplies the brushes and text options used for styling; set by ApplyWorkbookView. When it is
    /// null, HasStyleInfo is false and the base defaults are used.
    /// </summary>
    private WorkbookView _workbookView;
    private ResourceCache _resourceCache;
    private CellElementCache _cellCache;
    /// <summary>
    /// Top of the element stack. Band and Overlay nodes read its Width and Height to size
    /// themselves to the container they are arranged in.
    /// </summary>
    private FrameworkElement _currentElement;
    /// <summary>
    /// The current element cast to Panel, or null when the current element is not a Panel.
    /// </summary>
    private Panel _currentPanel;
    /// <summary>
    /// Children of the current panel, or null. AddElement dereferences it, so any path that creates
    /// Shape elements needs a Panel on top of the stack.
    /// </summary>
    private UIElementCollection _children;
    /// <summary>
    /// Holds the elements that were current before each PushElement. PopElement restores them in
    /// reverse order.
    /// </summary>
    private Stack<FrameworkElement> _elementStack;
    /// <summary>
    /// Reused by BuildTextRunList. Each call resets it, so a list returned earlier is overwritten
    /// by the next call.
    /// </summary>
    private TextItem.TextItemList _textItems;
    /// <summary>
    /// Reused by BuildBrushList in the same way as the text item list, so callers must not keep it
    /// across calls.
    /// </summary>
    private Brush2.BrushList _brushes;
    /// <summary>
    /// Non-null only while the current element is a StyledCanvas. It owns the drawing context
    /// below.
    /// </summary>
    private StyledCanvas _styledCanvas;
    /// <summary>
    /// Context opened on the current StyledCanvas. Its presence switches every draw method from
    /// creating elements to painting directly.
    /// </summary>
    private DrawingContext _drawingContext;
    internal const bool UseWpfTextRendering = true;

    #region Constructor

    /// <summary>
    /// Both caches are handed this renderer, so they call back into it to build and update
    /// elements.
    /// </summary>
    internal SheetGearRenderer()
    {
        _resourceCache = new ResourceCache(this);
        _cellCache = new CellElementCache(this);
        _elementStack = new Stack<FrameworkElement>();
        _textItems = new TextItem.TextItemList();
        _brushes = new Brush2.BrushList();
    }

    #endregion

    /// <summary>
    /// Base cleanup runs first, then the resource cache is disposed and every reference is dropped.
    /// Methods that dereference these fields cannot be used afterwards.
    /// </summary>
    public override void Dispose()
    {
        base.Dispose();
        _styledCanvas = null;
        _drawingContext = null;
        _resourceCache.Dispose();
        _resourceCache = null;
        _workbookView = null;
        _cellCache = null;
        _elementStack = null;
        _currentElement = null;
        _currentPanel = null;
        _children = null;
        _textItems = null;
        _brushes = null;
    }

    #region Rendering Platform

    /// <summary>
    /// Casts the base text engine to TextMeasurer; the cast throws if the engine is of another
    /// type.
    /// </summary>
    internal TextMeasurer Renderer()
    { return (TextMeasurer)GetTextEngine(); }

    internal DrawingContext ActiveDrawingContext()
    { return _drawingContext; }

    internal bool HasDrawingContext()
    { return _drawingContext != null; }

    internal bool HasStyledCanvas()
    { return _styledCanvas != null; }

    internal bool HasChildren()
    { return Children() != null; }

    internal bool HasWorkbookView()
    { return WorkbookView() != null; }

    /// <summary>
    /// Returns null while printing or when no view is attached, because HasStyleInfo checks both.
    /// </summary>
    internal StyleInformation StyleInfo()
    { return HasStyleInfo() ? WorkbookView().StyleInfo : null; }

    internal UIElementCollection Children()
    { return _children; }

    internal WorkbookView WorkbookView()
    { return _workbookView; }

    /// <summary>
    /// Stores the view first. When the base UseTextOptions is true, it copies the WPF TextOptions
    /// attached properties of the view (hinting, formatting and rendering mode) into the text
    /// measurer, so measured text matches how the view renders text.
    /// </summary>
    internal void ApplyWorkbookView(WorkbookView workbookView)
    {
        _workbookView = workbookView;
        if (UseTextOptions())
        {
            Renderer().SetHintingMode(TextOptions.GetTextHintingMode(_workbookView));
            Renderer().SetFormattingMode(TextOptions.GetTextFormattingMode(_workbookView));
            Renderer().SetRenderingMode(TextOptions.GetTextRenderingMode(_workbookView));
        }
    }

    internal void AddElement(UIElement element)
    { Children().Add(element); }

    /// <summary>
    /// Lets the base resolve the color first. Then, if styling is available and the color is still
    /// a system color, Window, WindowText and Control are taken from the view's brushes. Any other
    /// system color keeps the base result.
    /// </summary>
    internal override SpreadsheetGear.Color ResolveSystemColor(SpreadsheetGear.Color theColor, bool isForeground)
    {
        theColor = base.ResolveSystemColor(theColor, isForeground);
        if (theColor.IsSystemColor && HasStyleInfo())
        {
            switch (theColor.KnownColorValue)
            {
                case SpreadsheetGear.Color.KnownColor.Window:
                    theColor = RenderHelpers.ToColor(WorkbookView().WindowBrush);
                    break;
                case SpreadsheetGear.Color.KnownColor.WindowText:
                    theColor = RenderHelpers.ToColor(WorkbookView().WindowTextBrush);
                    break;
                case SpreadsheetGear.Color.KnownColor.Control:
                    theColor = RenderHelpers.ToColor(WorkbookView().ControlBrush);
                    break;
            }
        }
        return theColor;
    }

    /// <summary>
    /// Creates the WPF element for a node only once; a node that already has one is left untouched.
    /// The kind comes from GetElementKind, so header and tab kinds become plain cells when no
    /// styling is available. A kind not listed gets no element, and GetElement later returns
    /// whatever the node holds.
    /// </summary>
    internal void RenderElement(RenderElementNode node)
    {
        if (node.HasElement())
            return;
        CellKind kind = GetElementKind(node);
        switch (kind)
        {
            case CellKind.Arrow:
                node.SetElement(new System.Windows.Shapes.Path());
                return;
            // Picture nodes are cast to ImageFillNode. When an image exists it is set as a
            // stretched ImageBrush fill here, which is why UpdateElement does not overwrite the
            // fill of such pictures.
            case CellKind.Picture:
                System.Windows.Shapes.Rectangle shape = new System.Windows.Shapes.Rectangle();
                ImageFillNode picture = node as ImageFillNode;
                if (picture.HasImage())
                {
                    ImageBrush imageFill = new ImageBrush();
                    imageFill.ImageSource = RenderHelpers.ToBitmapSource(picture.GetImage()).GetImageSource();
                    imageFill.Stretch = Stretch.Fill;
                    shape.Fill = imageFill;
                }
                node.SetElement(shape);
                return;
            case CellKind.Line:
                node.SetElement(new System.Windows.Shapes.Line());
                return;
            case CellKind.Polygon:
                node.SetElement(new System.Windows.Shapes.Polygon());
                return;
            case CellKind.Rectangle:
            case CellKind.OleObject:
                node.SetElement(new System.Windows.Shapes.Rectangle());
                return;
            case CellKind.HeaderCorner:
                ColumnHeaderRenderer headerCorner = new ColumnHeaderRenderer();
                headerCorner.Init(WorkbookView());
                node.SetElement(headerCorner);
                return;
            case CellKind.ColumnHeader:
            case CellKind.ColumnGroupHeader:
                SpreadsheetGear.Windows.Controls.ColumnHeader colHeader = new SpreadsheetGear.Windows.Controls.ColumnHeader();
                colHeader.Init(WorkbookView());
                node.SetElement(colHeader);
                return;
            case CellKind.RowHeader:
                SpreadsheetGear.Windows.Controls.RowHeader rowHeader = new SpreadsheetGear.Windows.Controls.RowHeader();
                rowHeader.Init(WorkbookView());
                node.SetElement(rowHeader);
                return;
            case CellKind.SheetTab:
                SpreadsheetGear.Windows.Controls.SheetTab sheetTab = new SpreadsheetGear.Windows.Controls.SheetTab();
                sheetTab.Init(WorkbookView());
                node.SetElement(sheetTab);
                return;
            case CellKind.SheetTabScrollButton:
                SheetTabNode.SheetTabScrollNode scrollNode = node as SheetTabNode.SheetTabScrollNode;
                SpreadsheetGear.Windows.Controls.SheetTabScrollButton button = new SpreadsheetGear.Windows.Controls.SheetTabScrollButton();
                button.Init(WorkbookView(), scrollNode.ScrollDirection());
                node.SetElement(button);
                return;
            // Cell-like nodes created while a StyledCanvas is current get a PlaceholderElement
            // instead of a CellRenderer. The choice is fixed when the element is created, because
            // later calls return early once the node has an element.
            case CellKind.Cell:
            case CellKind.TopLeft:
            case CellKind.TopRight:
            case CellKind.BottomLeft:
            case CellKind.BottomRight:
            case CellKind.Spacer:
                if (HasStyledCanvas())
                {
                    node.SetElement(new PlaceholderElement());
                    return;
                }
                CellRenderer cellRenderer = new CellRenderer();
                cellRenderer.Init(WorkbookView(), kind);
                node.SetElement(cellRenderer);
                return;
            // Shape nodes get a ChartCanvasNode whose sub-canvases (outline, fill, shadow, caps)
            // are pushed separately by ArrangeElement.
            case CellKind.Shape:
                ChartCanvasNode shapeCanvas = new ChartCanvasNode();
                shapeCanvas.Initialize();
                shapeCanvas.SnapsToDevicePixels = true;
                node.SetElement(shapeCanvas);
                return;
            // Pure container kinds get a plain Canvas anchored top-left; anything drawn inside
            // them becomes child elements.
            case CellKind.Group:
            case CellKind.Aligned:
            case CellKind.Pane:
            case CellKind.SheetTabs:
            case CellKind.Overlay:
                Canvas canvas = new Canvas();
                canvas.HorizontalAlignment = HorizontalAlignment.Left;
                canvas.VerticalAlignment = VerticalAlignment.Top;
                canvas.SnapsToDevicePixels = true;
                node.SetElement(canvas);
                return;
            // These kinds get a StyledCanvas, so pushing them opens a drawing context and their
            // content is painted immediately instead of added as elements.
            case CellKind.Chart:
            case CellKind.Form:
            case CellKind.Band:
            case CellKind.StyledOverlay:
                StyledCanvas styledCanvas = new StyledCanvas();
                styledCanvas.HorizontalAlignment = HorizontalAlignment.Left;
                styledCanvas.VerticalAlignment = VerticalAlignment.Top;
                node.SetElement(styledCanvas);
                return;
            default:
                return;
        }
    }

    /// <summary>
    /// Header, tab and tab-scroll kinds need WorkbookView styling. Without it, for example a
    /// RowHeader while printing, they are treated as Cell, so they are created as CellRenderer or
    /// placeholder and updated through the cell cache.
    /// </summary>
    internal CellKind GetElementKind(RenderElementNode node)
    {
        CellKind kind = node.GetKind();
        switch (kind)
        {
            case CellKind.ColumnHeader:
            case CellKind.RowHeader:
            case CellKind.SheetTab:
            case CellKind.SheetTabScrollButton:
            case CellKind.ColumnGroupHeader:
                if (!HasStyleInfo())
                    kind = CellKind.Cell;
                break;
        }
        return kind;
    }

    /// <summary>
    /// Converts the fill through RenderHelpers and assigns it only when the shape does not already
    /// carry an equal brush, so repeated updates with the same fill leave the property untouched. A
    /// fill that yields no brush clears an existing fill.
    /// </summary>
    internal void ApplyFill(Brush2 fill, Shape shape)
    {
        BrushResult brush = RenderHelpers.GetBrushResult(fill);
        if (brush != null)
        {
            if (!brush.IsSameAs(shape.Fill))
                shape.Fill = brush.GetBrush();
        }
        else if (shape.Fill != null)
            shape.Fill = null;
    }

    /// <summary>
    /// Reapplies the pen only when it is not already applied to the shape. A null pen clears only
    /// Stroke and leaves the other stroke properties as they were.
    /// </summary>
    internal void ApplyStroke(CellBorderInfo stroke, Shape shape)
    {
        PenResult pen = RenderHelpers.GetPenResult(stroke);
        if (pen != null)
        {
            if (!pen.IsAppliedTo(shape))
            {
                StrokeStyle strokeStyle = pen.Style();
                DoubleCollection newDashArray = strokeStyle.DashArray();
                shape.Stroke = strokeStyle.Brush();
                // A dashed pen copies its dash array into a new collection together with cap and
                // offset. A solid pen clears any dash array left from earlier, so a shape that was
                // dashed becomes solid.
                if (newDashArray != null && newDashArray.Count > 0)
                {
                    shape.StrokeDashArray = RenderHelpers.ToDoubleCollection(newDashArray);
                    shape.StrokeDashCap = strokeStyle.DashCap();
                    shape.StrokeDashOffset = strokeStyle.DashOffset();
                }
                else
                {
                    newDashArray = shape.StrokeDashArray;
                    if (newDashArray != null && newDashArray.Count > 0)
                        shape.StrokeDashArray = null;
                }
                shape.StrokeEndLineCap = strokeStyle.EndLineCap();
                shape.StrokeLineJoin = strokeStyle.LineJoin();
                shape.StrokeMiterLimit = strokeStyle.MiterLimit();
                shape.StrokeStartLineCap = strokeStyle.StartLineCap();
                shape.StrokeThickness = strokeStyle.Thickness();
            }
        }
        else if (shape.Stroke != null)
            shape.Stroke = null;
    }

    #endregion

    #region Text and brushes

    /// <summary>
    /// Produces one TextItem per run, in run order, in the shared _textItems list. An empty
    /// collection yields an empty list.
    /// </summary>
    internal TextItem.TextItemList BuildTextRunList(TextRunSource.TextRunCollection runs)
    {
        int count = runs.GetCount();
        _textItems.Reset(count);
        for (int i = 0; i < count; i++)
        {
            TextRunSource run = runs.GetItem(i);
            _textItems.Add(CreateTextRun(run));
        }
        return _textItems;
    }

    /// <summary>
    /// Font size is scaled by the zoom percentage. For example, size 11 at Zoom 150 gives 11 × 150
    /// × 0.01 = 16.5.
    /// </summary>
    internal TextItem CreateTextRun(TextRunSource run)
    {
        string text = run.GetText();
        FontInfo font = run.GetFont();
        float size = (float)(run.GetSize() * Zoom() * 0.01);
        return TextItem.Create(Renderer(), text, font, size);
    }

    /// <summary>
    /// System colors are resolved before the cache lookup, so the cache only ever sees concrete
    /// colors. The cached flag is passed through to the resource cache.
    /// </summary>
    internal BrushResult GetBrush(SpreadsheetGear.Color color, bool isForeground, bool cached = true)
    {
        color = ResolveSystemColor(color, isForeground);
        return Resources().GetBrush(color, cached);
    }

    /// <summary>
    /// Used for text run colors: it resolves as a foreground color and asks the cache for an
    /// uncached brush.
    /// </summary>
    internal BrushResult GetBrush(SpreadsheetGear.Color color)
    {
        return GetBrush(color, true, false);
    }

    /// <summary>
    /// Same reuse pattern as BuildTextRunList: one brush per run in the shared _brushes list, reset
    /// on each call.
    /// </summary>
    internal Brush2.BrushList BuildBrushList(TextRunSource.TextRunCollection runs)
    {
        int count = runs.GetCount();
        _brushes.Reset(count);
        for (int i = 0; i < count; i++)
        {
            TextRunSource run = runs.GetItem(i);
            _brushes.Add(GetBrushFromItem(run));
        }
        return _brushes;
    }

    internal BrushResult GetBrushFromItem(TextRunSource run)
    {
        return GetBrush(run.GetColor());
    }

    #endregion

    #region Elements

    /// <summary>
    /// After base initialization, the DPI is forced to 96 by 96, overriding whatever the base set.
    /// </summary>
    internal override void Initialize(ChartSource source, bool firstOption, bool secondOption)
    {
        base.Initialize(source, firstOption, secondOption);
        SetDpi(96f, 96f);
    }

    internal void RemoveElement(UIElement element)
    {
        Children().Remove(element);
    }

    /// <summary>
    /// Ensures the node has an element, then adds it to the current panel's Children only once. The
    /// node's attached flag guards against adding the same element twice; DetachElement clears it.
    /// </summary>
    internal override void PrepareElement(RenderElementNode node)
    {
        RenderElement(node);
        if (!node.IsAttached())
        {
            AddElement(node.GetElement() as UIElement);
            node.SetAttached(true);
        }
    }

    /// <summary>
    /// Updates position and appearance of a node's element by kind. Most branches call
    /// PrepareElement first, so the element is created and attached lazily. Branches that return
    /// early on null fill or stroke never create an element.
    /// </summary>
    internal override void UpdateElement(RenderElementNode node, Brush2 fill, CellBorderInfo stroke)
    {
        CellKind kind = GetElementKind(node);
        switch (kind)
        {
            case CellKind.Arrow:
            {
                // An arrow without a stroke draws nothing and gets no element.
                if (stroke == null)
                    return;
                PrepareElement(node);
                CellBoundsNode arrow = node as CellBoundsNode;
                System.Windows.Shapes.Path path = node.GetElement() as System.Windows.Shapes.Path;
                float w = arrow.LineWidth();
                // The arrowhead half-sizes come from the line width. For width 3 these are 4 along
                // the line and 2 across; width 1 gives 2 and 0, so the head collapses to a line.
                float halfArrowSize1 = w + 1f;
                float halfArrowSize2 = w - 1f;
                int offsetX = arrow.OffsetX();
                int offsetY = arrow.OffsetY();
                int left = arrow.StartX();
                int top = arrow.StartY();
                int right = arrow.EndX();
                int bottom = arrow.EndY();
                left += offsetX;
                top += offsetY;
                right += offsetX;
                bottom += offsetY;
                // The angle points from the end point back toward the start. The vectors (h1, h2)
                // and (h1, -h2), rotated by it and added to the end point, give the two barbs. For
                // start (0,0), end (10,0) and width 3, the angle is π, so p2 = (6, -2) and p3 =
                // (6, 2).
                double angle = Math.Atan2(top - bottom, left - right);
                double sin = Math.Sin(angle);
                double cos = Math.Cos(angle);
                Point p0 = new Point(left, top);
                Point p1 = new Point(right, bottom);
                Point p2 = new Point(right + (halfArrowSize1 * cos - halfArrowSize2 * sin), bottom + (halfArrowSize1 * sin + halfArrowSize2 * cos));
                Point p3 = new Point(right + (halfArrowSize1 * cos + halfArrowSize2 * sin), bottom - (halfArrowSize2 * cos - halfArrowSize1 * sin));
                PathGeometry geometry = new PathGeometry();
                PathFigureCollection figures = geometry.Figures;
                // The first figure is the shaft from start to end. The second is the head, a
                // closed triangle from the tip through both barbs and back to the tip.
                PathFigure pathFigure = new PathFigure();
                PathSegmentCollection segments = pathFigure.Segments;
                pathFigure.StartPoint = p0;
                LineSegment lineSegment = new LineSegment();
                lineSegment.Point = p1;
                segments.Add(lineSegment);
                figures.Add(pathFigure);
                pathFigure = new PathFigure();
                segments = pathFigure.Segments;
                pathFigure.StartPoint = p1;
                lineSegment = new LineSegment();
                lineSegment.Point = p2;
                segments.Add(lineSegment);
                lineSegment = new LineSegment();
                lineSegment.Point = p3;
                segments.Add(lineSegment);
                lineSegment = new LineSegment();
                lineSegment.Point = p1;
                segments.Add(lineSegment);
                figures.Add(pathFigure);
                // Freezing makes the geometry immutable before it is assigned to the Path.
                geometry.Freeze();

                path.Data = geometry;
                // The head is filled with a solid brush in the stroke color, so the triangle
                // appears solid rather than outlined.
                SpreadsheetGear.Color color = stroke.GetColor();
                fill = CreateSolidBrush(color);
                ApplyFill(fill, path);
                ApplyStroke(stroke, path);
                return;
            }
            case CellKind.Picture:
            {
                PrepareElement(node);
                ImageFillNode picture = node as ImageFillNode;
                System.Windows.Shapes.Rectangle rectangle = node.GetElement() as System.Windows.Shapes.Rectangle;
                RenderHelpers.SetBounds(rectangle, picture.Bounds());
                // Pictures with an image already carry their ImageBrush from RenderElement, so
                // only image-less pictures take the supplied fill.
                if (!picture.HasImage())
                    ApplyFill(fill, rectangle);
                ApplyStroke(stroke, rectangle);
                return;
            }
            case CellKind.Line:
            {
                // Lines need a stroke; without one no element is created.
                if (stroke == null)
                    return;
                PrepareElement(node);
                LineNode lineNode = node as LineNode;
                Line line = node.GetElement() as Line;
                RenderHelpers.SetLine(line, lineNode.StartX(), lineNode.StartY(), lineNode.EndX(), lineNode.EndY());
                ApplyStroke(stroke, line);
                return;
            }
            case CellKind.Polygon:
            {
                if (fill == null && stroke == null)
                    return;
                PrepareElement(node);
                PolygonSource polygonSource = node as PolygonSource;
                Polygon polygon = node.GetElement() as Polygon;
                RenderHelpers.SetPoints(polygon, polygonSource.Points());
                ApplyFill(fill, polygon);
                ApplyStroke(stroke, polygon);
                return;
            }
            case CellKind.Rectangle:
            case CellKind.OleObject:
            {
                // With neither fill nor stroke, the node is skipped entirely.
                if (fill == null && stroke == null)
                    return;
                EllipseBounds bounds = node as EllipseBounds;
                int left = bounds.Left();
                int top = bounds.Top();
                int width = bounds.Width();
                int height = bounds.Height();
                // While a drawing context is open, the rectangle is painted directly and the node
                // gets no element.
                if (HasDrawingContext())
                {
                    DrawOutlinedRectangleBounds(fill, stroke, left, top, width, height);
                    return;
                }
                PrepareElement(node);
                System.Windows.Shapes.Rectangle rectangle = node.GetElement() as System.Windows.Shapes.Rectangle;
                // A stroked rectangle grows by one pixel in each direction. For example, a 10 × 5
                // bound becomes 11 × 6.
                if (stroke != null)
                {
                    width++;
                    height++;
                }
                RenderHelpers.SetBounds(rectangle, left, top, width, height);
                ApplyFill(fill, rectangle);
                ApplyStroke(stroke, rectangle);
                return;
            }
            // All cell-like kinds are handed to the cell cache together with fill and stroke. No
            // element is prepared here.
            case CellKind.ColumnHeader:
            case CellKind.HeaderCorner:
            case CellKind.RowHeader:
            case CellKind.SheetTab:
            case CellKind.Cell:
            case CellKind.TopLeft:
            case CellKind.TopRight:
            case CellKind.BottomLeft:
            case CellKind.BottomRight:
            case CellKind.Spacer:
            case CellKind.ColumnGroupHeader:
                CellCache().Update(node as CellContent, fill, stroke);
                return;
            case CellKind.SheetTabScrollButton:
            {
                PrepareElement(node);
                SheetTabNode.SheetTabScrollNode scrollNode = node as SheetTabNode.SheetTabScrollNode;
                SpreadsheetGear.Windows.Controls.SheetTabScrollButton button = scrollNode.GetElement() as SpreadsheetGear.Windows.Controls.SheetTabScrollButton;
                button.IsPressed = scrollNode.IsPressed();
                // The button's bounds are one pixel wider and taller than the node's size.
                RenderHelpers.SetBounds(button, scrollNode.Left(), scrollNode.Top(), scrollNode.Width() + 1, scrollNode.Height() + 1);
                return;
            }
            case CellKind.Band:
            {
                // A band spans from x = 0 across the full width of the current element, the
                // container it was arranged in, with the node's own top and height.
                PrepareElement(node);
                ColumnNode band = node as ColumnNode;
                double left = 0d;
                double top = band.Top();
                double width = _currentElement.Width;
                double height = band.Height();
                RenderHelpers.SetBounds(node.GetElement() as StyledCanvas, left, top, width, height);
                return;
            }
            // No PrepareElement here: the node must already hold a ChartCanvasNode, as created by
            // RenderElement during ArrangeElement. Only the outline canvas is moved to the node's
            // offset.
            case CellKind.Shape:
            {
                ShapeNode shapeNode = node as ShapeNode;
                Canvas canvas = (node.GetElement() as ChartCanvasNode).OutlineCanvas();
                RenderHelpers.SetOffset(canvas, shapeNode.OffsetX(), shapeNode.OffsetY());
                return;
            }
            default:
                return;
        }
    }

    /// <summary>
    /// Uses the raw node kind, not GetElementKind. The listed kinds go to the Canvas layer; every
    /// other kind goes to the Element layer.
    /// </summary>
    internal override LayerKind GetElementLayer(RenderElementNode node)
    {
        switch (node.GetKind())
        {
            case CellKind.Rectangle:
            case CellKind.Group:
            case CellKind.Chart:
            case CellKind.Form:
            case CellKind.Band:
            case CellKind.StyledOverlay:
                return LayerKind.Canvas;
            default:
                return LayerKind.Element;
        }
    }

    /// <summary>
    /// Zero when the current element is not a Panel.
    /// </summary>
    internal override int GetChildCount()
    {
        if (!HasChildren())
            return 0;
        return Children().Count;
    }

    /// <summary>
    /// Reverses PrepareElement: removes the element from the current panel's Children and clears
    /// the attached flag. Nodes that were never attached are ignored.
    /// </summary>
    internal override void DetachElement(RenderElementNode node)
    {
        if (node.IsAttached())
        {
            RemoveElement(node.GetElement() as UIElement);
            node.SetAttached(false);
        }
    }

    internal override void ClearChildren()
    {
        if (HasChildren())
            Children().Clear();
    }

    internal override void OnSizeChanged(int width, int height)
    {
    }

    /// <summary>
    /// Does nothing on an empty stack. Otherwise it restores the previous element, panel and
    /// children. The context of the StyledCanvas being left is closed before a new context is
    /// opened with OpenContext on the restored element, if that element is a StyledCanvas. The
    /// first push stores a null element, so popping back to it leaves no current element and no
    /// children.
    /// </summary>
    internal override void PopElement()
    {
        if (_elementStack.Count > 0)
        {
            _currentElement = _elementStack.Pop();
            _currentPanel = _currentElement as Panel;
            _children = _currentPanel != null ? _currentPanel.Children : null;
            if (_styledCanvas != null && _drawingContext != null)
                _styledCanvas.CloseContext();
            _styledCanvas = _currentElement as StyledCanvas;
            _drawingContext = _styledCanvas != null ? _styledCanvas.OpenContext() : null;
        }
    }

    /// <summary>
    /// Ends a container arranged by ArrangeElement. For container kinds it invalidates the measure
    /// of the panel still on top, the one being finished, and then pops exactly one level in all
    /// cases.
    /// </summary>
    internal override void InvalidateElement(RenderElementNode node)
    {
        switch (node.GetKind())
        {
            case CellKind.Group:
            case CellKind.Chart:
            case CellKind.Form:
            case CellKind.Aligned:
            case CellKind.Band:
            case CellKind.Pane:
            case CellKind.SheetTabs:
            case CellKind.Overlay:
            case CellKind.StyledOverlay:
                if (_currentPanel != null)
                    _currentPanel.InvalidateMeasure();
                break;
        }
        PopElement();
    }

    /// <summary>
    /// Clips the element with a rectangle offset by its negative Canvas position and sized to its
    /// parent. An element at Left 20, Top 30 inside a 200 × 100 parent gets -20, -30, 200, 100. The
    /// element's Parent must be a FrameworkElement, or the parent dereference fails.
    /// </summary>
    private void ApplyInverseOffset(FrameworkElement element)
    {
        FrameworkElement parent = element.Parent as FrameworkElement;
        double left = Canvas.GetLeft(element);
        double top = Canvas.GetTop(element);
        RenderHelpers.SetClip(element, -left, -top, parent.Width, parent.Height);
    }

    /// <summary>
    /// Ensures the element exists, sets its bounds and pushes it, so the drawing calls that follow
    /// land inside it until InvalidateElement pops it. Kinds without a case here, such as Group or
    /// Rectangle, are not pushed.
    /// </summary>
    internal override void ArrangeElement(RenderElementNode node)
    {
        RenderElement(node);
        switch (node.GetKind())
        {
            case CellKind.Chart:
            {
                CellRange bounds = (node as ChartDrawer).Bounds();
                StyledCanvas chartCanvas = node.GetElement() as StyledCanvas;
                RenderHelpers.SetBounds(chartCanvas, bounds);
                // Chart, Form, Band and StyledOverlay pass AppendsDrawing, which selects
                // AppendContext over OpenContext when the StyledCanvas is pushed.
                PushElement(chartCanvas, node.AppendsDrawing());
                return;
            }
            case CellKind.Form:
            {
                CellRange bounds = (node as BoundsSource).Bounds();
                StyledCanvas formCanvas = node.GetElement() as StyledCanvas;
                RenderHelpers.SetBounds(formCanvas, bounds);
                PushElement(formCanvas, node.AppendsDrawing());
                return;
            }
            case CellKind.Aligned:
            {
                AlignedNode aligned = node as AlignedNode;
                Panel panel = node.GetElement() as Panel;
                CellRange bounds = aligned.Bounds();
                RenderHelpers.SetBounds(panel, bounds);
                RenderHelpers.SetClip(panel, bounds.Width(), bounds.Height());
                PushElement(panel);
                return;
            }
            case CellKind.Shape:
            {
                ShapeNode shapeNode = node as ShapeNode;
                ChartCanvasNode shapeCanvas = node.GetElement() as ChartCanvasNode;
                CellRange bounds = shapeNode.Bounds();
                // A shape node pushes one of the ChartCanvasNode sub-canvases according to its
                // kind. Only Group sizes and clips the ChartCanvasNode itself.
                switch (shapeNode.Kind())
                {
                    case ShapeKind.Outline:
                        // A styled outline pushes its outline canvas when there is no cap, or the
                        // canvas for its cap kind, sized by CapBounds. For any other cap kind
                        // nothing is pushed. An outline without style information falls through to
                        // the plain outline canvas.
                        ShapeNode.ShapeStyle style = node as ShapeNode.ShapeStyle;
                        if (style != null)
                        {
                            StrokeCapKind capKind = style.CapKind();
                            switch (capKind)
                            {
                                case StrokeCapKind.None:
                                    Canvas styledOutline = shapeCanvas.OutlineCanvas();
                                    RenderHelpers.SetBounds(styledOutline, bounds);
                                    PushElement(styledOutline);
                                    return;
                                case StrokeCapKind.Arrow:
                                case StrokeCapKind.Stealth:
                                case StrokeCapKind.Diamond:
                                case StrokeCapKind.Oval:
                                    Canvas capCanvas = shapeCanvas.CapCanvas(capKind);
                                    RenderHelpers.SetBounds(capCanvas, style.CapBounds());
                                    PushElement(capCanvas);
                                    return;
                                default:
                                    return;
                            }
                        }
                        Canvas outline = shapeCanvas.OutlineCanvas();
                        RenderHelpers.SetBounds(outline, bounds);
                        PushElement(outline);
                        return;
                    case ShapeKind.Fill:
                        Canvas fillCanvas = shapeCanvas.FillCanvas();
                        RenderHelpers.SetBounds(fillCanvas, bounds);
                        PushElement(fillCanvas);
                        return;
                    case ShapeKind.Shadow:
                        Canvas shadowCanvas = shapeCanvas.ShadowCanvas();
                        RenderHelpers.SetBounds(shadowCanvas, bounds);
                        PushElement(shadowCanvas);
                        return;
                    case ShapeKind.Group:
                        RenderHelpers.SetBounds(shapeCanvas, bounds);
                        RenderHelpers.SetClip(shapeCanvas, bounds);
                        PushElement(shapeCanvas);
                        return;
                    default:
                        return;
                }
            }
            case CellKind.Band:
            {
                StyledCanvas bandCanvas = node.GetElement() as StyledCanvas;
                PushElement(bandCanvas, node.AppendsDrawing());
                return;
            }
            case CellKind.Pane:
            {
                PanelNode paneNode = node as PanelNode;
                Panel panel = node.GetElement() as Panel;
                CellRange bounds = paneNode.Bounds();
                RenderHelpers.SetBounds(panel, bounds);
                PushElement(panel);
                return;
            }
            case CellKind.SheetTabs:
            {
                SheetTabNode tabsNode = node as SheetTabNode;
                Panel panel = node.GetElement() as Panel;
                RenderHelpers.SetBounds(panel, tabsNode.TabBounds());
                RenderHelpers.SetClip(panel, tabsNode.TabBounds());
                PushElement(panel);
                return;
            }
            case CellKind.Overlay:
            {
                Panel overlay = node.GetElement() as Panel;
                // The overlay is sized to the current element before the push, so it covers its
                // container from the origin. With CompensatesOffset, it is also clipped back by
                // its own Canvas position.
                RenderHelpers.SetBounds(overlay, 0d, 0d, _currentElement.Width, _currentElement.Height);
                if (node.CompensatesOffset())
                    ApplyInverseOffset(overlay);
                PushElement(overlay);
                return;
            }
            case CellKind.StyledOverlay:
            {
                StyledCanvas overlayCanvas = node.GetElement() as StyledCanvas;
                RenderHelpers.SetBounds(overlayCanvas, 0d, 0d, _currentElement.Width, _currentElement.Height);
                if (node.CompensatesOffset())
                    ApplyInverseOffset(overlayCanvas);
                PushElement(overlayCanvas, node.AppendsDrawing());
                return;
            }
        }
    }

    /// <summary>
    /// Public entry point: it never uses an append context.
    /// </summary>
    internal override void PushElement(object element)
    {
        PushElement(element, false);
    }

    /// <summary>
    /// Saves the previous element and makes the new one current. If the new one is a StyledCanvas,
    /// a context is opened, appending when requested; otherwise the context is cleared. Unlike
    /// PopElement, it does not close the context of a StyledCanvas being left.
    /// </summary>
    private void PushElement(object element, bool append)
    {
        _elementStack.Push(_currentElement);
        _currentElement = element as FrameworkElement;
        _currentPanel = _currentElement as Panel;
        _children = _currentPanel != null ? _currentPanel.Children : null;
        _styledCanvas = _currentElement as StyledCanvas;
        if (_styledCanvas != null)
        {
            _drawingContext = append ? _styledCanvas.AppendContext() : _styledCanvas.OpenContext();
            return;
        }
        _drawingContext = null;
    }

    /// <summary>
    /// Cell content is not drawn here; it is handed to the cell cache.
    /// </summary>
    internal override void AddItem(CellContent item)
    {
        CellCache().Add(item);
    }

    /// <summary>
    /// Measures the item's text through the same zoom-scaled TextItem used for rendering, and
    /// returns only the width.
    /// </summary>
    internal override float MeasureItem(CellContent item)
    {
        return (float)RenderHelpers.MeasureText(CreateTextRun(item.TextSource())).Width();
    }

    #endregion

    #region Fills and lines

    /// <summary>
    /// With styling, the brushes come from the view. Selection-related kinds use the translucent
    /// selection border brush, and one group of kinds returns null, meaning no fill. When printing,
    /// without a view, or for unlisted kinds, the base default is used.
    /// </summary>
    internal override Brush2 GetDefaultFill(BrushKind kind)
    {
        if (HasStyleInfo())
        {
            switch (kind)
            {
                case BrushKind.SelectionBorder:
                case BrushKind.ActiveCellBorder:
                case BrushKind.FillHandle:
                case BrushKind.CopyBorder:
                case BrushKind.DragBorder:
                    return WrapBrush(RangeSelectionBorderBrush());
                case BrushKind.HeaderBackground:
                case BrushKind.CornerBackground:
                case BrushKind.TabBackground:
                    return WrapBrush(WorkbookView().ControlBrush);
                case BrushKind.HeaderText:
                case BrushKind.HeaderHighlight:
                case BrushKind.TabText:
                case BrushKind.ActiveTabBackground:
                case BrushKind.ActiveTabText:
                case BrushKind.TabBorder:
                case BrushKind.SplitterFill:
                case BrushKind.ResizerFill:
                    return null;
                case BrushKind.Gridline:
                    return WrapBrush(WorkbookView().GridlineBrush);
                case BrushKind.SelectionFill:
                    return WrapBrush(RangeSelectionBrush());
                case BrushKind.SheetExtra:
                    return WrapBrush(WorkbookView().SheetExtraBrush);
                case BrushKind.Window:
                    return WrapBrush(WorkbookView().WindowBrush);
            }
        }
        return base.GetDefaultFill(kind);
    }

    internal override Brush2 CreateFillFromImage(SpreadsheetGear.Shapes.IFillFormat fillFormat, PathSource path)
    {
        return CreateFill(fillFormat, new FillSettings.FillOptions(path, true, false));
    }

    internal override Brush2 CreateFill(SpreadsheetGear.Shapes.IFillFormat fillFormat, FillSettings settings)
    {
        return CreateFill(fillFormat, new FillSettings.FillOptions(settings));
    }

    internal override Brush2 CreateGradientFill(SpreadsheetGear.Shapes.IFillFormat fillFormat, CellPoint[] points, bool closed)
    {
        return CreateFill(fillFormat, new FillSettings.FillOptions(points, closed));
    }

    internal override Brush2 CreateTiledFill(SpreadsheetGear.Shapes.IFillFormat fillFormat, CellRange range, bool firstOption, bool secondOption, bool useBackColor)
    {
        // The cell range is wrapped in a ShapeRectangle for the fill options. useBackColor is
        // passed through to select the back color for solid-like fills.
        return CreateFill(fillFormat, useBackColor, new FillSettings.FillOptions(new ShapeRectangle(range), firstOption, secondOption));
    }

    /// <summary>
    /// Only Linear and Radial kinds produce a brush here; every other kind returns null.
    /// </summary>
    internal override Brush2 CreateGradientBrush(GradientKinds.GradientKind kind, ColorStop[] stops, GradientSettings settings, FillSettings.FillOptions options)
    {
        switch (kind)
        {
            case GradientKinds.GradientKind.Linear:
                return Resources().GetGradientBrush(new LinearGradientSource.Descriptor(stops, settings, options));
            case GradientKinds.GradientKind.Radial:
                return Resources().GetGradientBrush(new RadialGradientSource.Descriptor(stops, settings, options));
            default:
                return null;
        }
    }

    /// <summary>
    /// Only the back color is used; mode and fore color are ignored.
    /// </summary>
    internal override Brush2 CreateSolidFill(FillMode mode, SpreadsheetGear.Color foreColor, SpreadsheetGear.Color backColor)
    {
        return CreateSolidBrush(backColor);
    }

    internal override Brush2 CreateSolidFillAlt(FillMode mode, SpreadsheetGear.Color foreColor, SpreadsheetGear.Color backColor)
    {
        return CreateSolidBrushAlt(backColor);
    }

    /// <summary>
    /// The isForeground flag passed to GetBrush is the only difference from the Alt variant, and it
    /// only affects system color resolution.
    /// </summary>
    internal override Brush2 CreateSolidBrush(SpreadsheetGear.Color color)
    {
        return GetBrush(color, false, true);
    }

    internal override Brush2 CreateSolidBrushAlt(SpreadsheetGear.Color color)
    {
        return GetBrush(color, true, true);
    }

    internal override TextBounds CreateTextBrush(double size, ShapeRectangle rectangle)
    {
        return GetTextEngine().CreateTextBounds(size, rectangle);
    }

    /// <summary>
    /// In drawing-context mode, an empty PathGeometryWrapper is returned instead of asking the text
    /// engine for a shape.
    /// </summary>
    internal override PathSource CreateTextFormat()
    {
        if (HasDrawingContext())
            return new PathGeometryWrapper(null);
        return GetTextEngine().CreateShape();
    }

    /// <summary>
    /// Pens come from the view's brushes with fixed thicknesses: 1 by default, 2 for the active tab
    /// and resizer, 3 for the selection border. Kinds that return null draw no line. Without
    /// styling, or for unlisted kinds, the base decides.
    /// </summary>
    internal override CellBorderInfo GetDefaultLine(DefaultLineKind kind)
    {
        if (HasStyleInfo())
        {
            switch (kind)
            {
                case DefaultLineKind.HeaderBorder:
                case DefaultLineKind.TabBorder:
                    return CreatePen(WorkbookView().ControlBorderBrush);
                case DefaultLineKind.Gridline:
                case DefaultLineKind.PageBreak:
                case DefaultLineKind.CopyBorder:
                case DefaultLineKind.FillHandleBorder:
                    return null;
                case DefaultLineKind.ActiveTabBorder:
                    return CreatePen(WorkbookView().ControlBorderBrush, 2d);
                case DefaultLineKind.SelectionBorder:
                    return CreatePen(RangeSelectionBorderBrush(), 3d);
                case DefaultLineKind.Resizer:
                    return CreatePen(RowColumnResizerBrush(), 2d);
                case DefaultLineKind.Window:
                    return CreatePen(WorkbookView().WindowBrush);
                case DefaultLineKind.WindowText:
                    return CreatePen(WorkbookView().WindowTextBrush);
            }
        }
        return base.GetDefaultLine(kind);
    }

    /// <summary>
    /// A plain line is 1 pixel, flat-capped, miter-joined and solid.
    /// </summary>
    internal override CellBorderInfo CreateLine(SpreadsheetGear.Color color)
    {
        return CreateLineWithWidth(color, 1f);
    }

    internal override CellBorderInfo CreateLineWithWidth(SpreadsheetGear.Color color, float width)
    {
        return CreatePen(color, width, PenLineCap.Flat, PenLineJoin.Miter, SpreadsheetGear.Shapes.LineDashStyle.Solid);
    }

    internal override CellBorderInfo CreateStyledLine(SpreadsheetGear.Color color, float width, LineCapStyle capStyle, LineJoinStyle joinStyle, SpreadsheetGear.Shapes.LineDashStyle dashStyle)
    {
        return CreatePen(color, width, RenderHelpers.ToPenLineCap(capStyle), RenderHelpers.ToPenLineJoin(joinStyle), dashStyle);
    }

    internal override CellBorderInfo CreateLineFromFormat(SpreadsheetGear.Shapes.ILineFormat lineFormat)
    {
        // A line format is capped at a width of 1584 before conversion to pixels.
        return CreatePen(lineFormat);
    }

    internal override CellBorderInfo CreateLineFromFormatStyled(SpreadsheetGear.Shapes.ILineFormat lineFormat, float maxWidth, LineCapStyle capStyle, LineJoinStyle joinStyle)
    {
        return CreatePen(lineFormat, maxWidth, RenderHelpers.ToPenLineCap(capStyle), RenderHelpers.ToPenLineJoin(joinStyle));
    }

    #endregion

    #region Drawing

    internal override void DrawEllipse2(Brush2 fill, CellRange range)
    {
        DrawEllipseBounds(fill, range.Left(), range.Top(), range.Width(), range.Height());
    }

    /// <summary>
    /// A null fill draws nothing. Otherwise the ellipse is painted into the context, or a new
    /// Ellipse element is added to the current panel.
    /// </summary>
    internal override void DrawEllipseBounds(Brush2 fill, int left, int top, int width, int height)
    {
        if (fill != null)
        {
            if (HasDrawingContext())
            {
                Brush brush = RenderHelpers.ToBrush(fill);
                DrawEllipse(brush, null, left, top, width, height);
                return;
            }
            Ellipse ellipse = DrawVisualEllipse(left, top, width, height);
            ApplyFill(fill, ellipse);
        }
    }

    internal override void DrawOutlinedEllipse(Brush2 fill, CellBorderInfo stroke, CellRange range)
    {
        DrawOutlinedEllipseBounds(fill, stroke, range.Left(), range.Top(), range.Width(), range.Height());
    }

    /// <summary>
    /// When both parts exist, a single ellipse carries fill and stroke. Otherwise the fill-only and
    /// outline-only methods run in turn, and each skips its own null argument.
    /// </summary>
    internal override void DrawOutlinedEllipseBounds(Brush2 fill, CellBorderInfo stroke, int left, int top, int width, int height)
    {
        if (fill != null && stroke != null)
        {
            if (HasDrawingContext())
            {
                Brush brush = RenderHelpers.ToBrush(fill);
                Pen pen = RenderHelpers.ToPen(stroke);
                DrawEllipse(brush, pen, left, top, width, height);
                return;
            }
            Ellipse ellipse = DrawVisualEllipse(left, top, width, height);
            ApplyFill(fill, ellipse);
            ApplyStroke(stroke, ellipse);
            return;
        }
        DrawEllipseBounds(fill, left, top, width, height);
        DrawEllipseOutlineBounds(stroke, left, top, width, height);
    }

    internal override void DrawEllipseOutline(CellBorderInfo stroke, CellRange range)
    {
        DrawEllipseOutlineBounds(stroke, range.Left(), range.Top(), range.Width(), range.Height());
    }

    internal override void DrawEllipseOutlineBounds(CellBorderInfo stroke, int left, int top, int width, int height)
    {
        if (stroke != null)
        {
            if (HasDrawingContext())
            {
                Pen pen = RenderHelpers.ToPen(stroke);
                DrawEllipse(null, pen, left, top, width, height);
                return;
            }
            Ellipse ellipse = DrawVisualEllipse(left, top, width, height);
            ApplyStroke(stroke, ellipse);
        }
    }

    internal override void DrawLine2(CellBorderInfo stroke, LineSegmentBounds segment)
    {
        DrawLineBounds(stroke, segment.X1(), segment.Y1(), segment.X2(), segment.Y2());
    }

    /// <summary>
    /// In element mode a new Line is created on every call. Cap, join, miter limit and thickness
    /// are set only when they differ from WPF's Shape defaults (Flat caps, Miter join, limit 10,
    /// thickness 1). The miter limit is considered only when the join stays Miter.
    /// </summary>
    internal override void DrawLineBounds(CellBorderInfo stroke, int x1, int y1, int x2, int y2)
    {
        if (stroke != null)
        {
            if (HasDrawingContext())
            {
                Pen pen = RenderHelpers.ToPen(stroke);
                DrawLine(pen, x1, y1, x2, y2);
                return;
            }
            StrokeStyle strokeStyle = RenderHelpers.GetPenResult(stroke).Style();
            Line line = new Line();
            DoubleCollection dashArray = strokeStyle.DashArray();
            line.X1 = x1;
            line.Y1 = y1;
            line.X2 = x2;
            line.Y2 = y2;
            line.Stroke = strokeStyle.Brush();
            if (dashArray != null && dashArray.Count > 0)
            {
                line.StrokeDashArray = RenderHelpers.ToDoubleCollection(dashArray);
                line.StrokeDashCap = strokeStyle.DashCap();
                line.StrokeDashOffset = strokeStyle.DashOffset();
            }
            if (strokeStyle.EndLineCap() != PenLineCap.Flat)
                line.StrokeEndLineCap = strokeStyle.EndLineCap();
            if (strokeStyle.StartLineCap() != PenLineCap.Flat)
                line.StrokeStartLineCap = strokeStyle.StartLineCap();
            if (strokeStyle.LineJoin() != PenLineJoin.Miter)
                line.StrokeLineJoin = strokeStyle.LineJoin();
            else if (strokeStyle.MiterLimit() != 10d)
                line.StrokeMiterLimit = strokeStyle.MiterLimit();
            if (strokeStyle.Thickness() != 1d)
                line.StrokeThickness = strokeStyle.Thickness();
            AddElement(line);
        }
    }

    /// <summary>
    /// A null stroke draws nothing. In context mode the points become an open path geometry;
    /// otherwise a Polyline element is added.
    /// </summary>
    internal override void DrawPolyline(CellBorderInfo stroke, CellPoint[] points, int offset, int count)
    {
        if (stroke != null)
        {
            if (HasDrawingContext())
            {
                Pen pen = RenderHelpers.ToPen(stroke);
                PathGeometry geometry = RenderHelpers.CreatePathGeometry(points, offset, count - 1, false);
                DrawGeometry(null, pen, geometry);
                return;
            }
            Polyline polyline = DrawVisualPolyline(points, offset, count);
            ApplyStroke(stroke, polyline);
        }
    }

    /// <summary>
    /// Paths have no null guard here; fill is converted directly in context mode, or applied to a
    /// new Path element.
    /// </summary>
    internal override void FillPath(Brush2 fill, PathSource path)
    {
        if (HasDrawingContext())
        {
            Brush brush = RenderHelpers.ToBrush(fill);
            Geometry geometry = RenderHelpers.ToGeometry(path);
            DrawGeometry(brush, null, geometry);
            return;
        }
        System.Windows.Shapes.Path shapePath = RenderHelpers.CreatePath(path);
        AddElement(shapePath);
        ApplyFill(fill, shapePath);
    }

    internal override void DrawOutlinedPath(Brush2 fill, CellBorderInfo stroke, PathSource path)
    {
        if (HasDrawingContext())
        {
            Brush brush = RenderHelpers.ToBrush(fill);
            Pen pen = RenderHelpers.ToPen(stroke);
            Geometry geometry = RenderHelpers.ToGeometry(path);
            DrawGeometry(brush, pen, geometry);
            return;
        }
        System.Windows.Shapes.Path shapePath = RenderHelpers.CreatePath(path);
        AddElement(shapePath);
        ApplyFill(fill, shapePath);
        ApplyStroke(stroke, shapePath);
    }

    internal override void DrawPathOutline(CellBorderInfo stroke, PathSource path)
    {
        if (HasDrawingContext())
        {
            Pen pen = RenderHelpers.ToPen(stroke);
            Geometry geometry = RenderHelpers.ToGeometry(path);
            DrawGeometry(null, pen, geometry);
            return;
        }
        System.Windows.Shapes.Path shapePath = RenderHelpers.CreatePath(path);
        AddElement(shapePath);
        ApplyStroke(stroke, shapePath);
    }

    /// <summary>
    /// Polygons follow the ellipse pattern: fill-only, outline-only, and a combined form that falls
    /// back to both single methods when either part is null. The geometry in context mode is
    /// closed.
    /// </summary>
    internal override void DrawPolygon(Brush2 fill, CellPoint[] points, int offset, int count)
    {
        if (fill != null)
        {
            if (HasDrawingContext())
            {
                Brush brush = RenderHelpers.ToBrush(fill);
                PathGeometry geometry = RenderHelpers.CreatePathGeometry(points, offset, count - 1, true);
                DrawGeometry(brush, null, geometry);
                return;
            }
            Polygon polygon = DrawVisualPolygon(points, offset, count);
            ApplyFill(fill, polygon);
        }
    }

    internal override void DrawOutlinedPolygon(Brush2 fill, CellBorderInfo stroke, CellPoint[] points, int offset, int count)
    {
        if (fill != null && stroke != null)
        {
            if (HasDrawingContext())
            {
                Brush brush = RenderHelpers.ToBrush(fill);
                Pen pen = RenderHelpers.ToPen(stroke);
                PathGeometry geometry = RenderHelpers.CreatePathGeometry(points, offset, count - 1, true);
                DrawGeometry(brush, pen, geometry);
                return;
            }
            Polygon polygon = DrawVisualPolygon(points, offset, count);
            ApplyFill(fill, polygon);
            ApplyStroke(stroke, polygon);
            return;
        }
        DrawPolygon(fill, points, offset, count);
        DrawPolygonOutline(stroke, points, offset, count);
    }

    internal override void DrawPolygonOutline(CellBorderInfo stroke, CellPoint[] points, int offset, int count)
    {
        if (stroke != null)
        {
            if (HasDrawingContext())
            {
                Pen pen = RenderHelpers.ToPen(stroke);
                PathGeometry geometry = RenderHelpers.CreatePathGeometry(points, offset, count - 1, true);
                DrawGeometry(null, pen, geometry);
                return;
            }
            Polygon polygon = DrawVisualPolygon(points, offset, count);
            ApplyStroke(stroke, polygon);
        }
    }

    internal override void FillRectangle(Brush2 fill, CellRange range)
    {
        FillRectangleBounds(fill, range.Left(), range.Top(), range.Width(), range.Height());
    }

    /// <summary>
    /// Fill-only rectangles keep their exact size, unlike the stroked variants, which grow by one
    /// pixel.
    /// </summary>
    internal override void FillRectangleBounds(Brush2 fill, int left, int top, int width, int height)
    {
        if (fill != null)
        {
            if (HasDrawingContext())
            {
                Brush brush = RenderHelpers.ToBrush(fill);
                DrawRectangle(brush, null, left, top, width, height);
                return;
            }
            System.Windows.Shapes.Rectangle rectangle = DrawVisualRectangle(left, top, width, height);
            ApplyFill(fill, rectangle);
        }
    }

    internal override void DrawOutlinedRectangle(Brush2 fill, CellBorderInfo stroke, CellRange range)
    {
        DrawOutlinedRectangleBounds(fill, stroke, range.Left(), range.Top(), range.Width(), range.Height());
    }

    /// <summary>
    /// With fill and stroke, both dimensions grow by one before drawing. Otherwise the fill uses
    /// the original size and the outline grows in DrawRectangleOutlineBounds. A 10 × 5 bound
    /// therefore fills 10 × 5 and outlines 11 × 6.
    /// </summary>
    internal override void DrawOutlinedRectangleBounds(Brush2 fill, CellBorderInfo stroke, int left, int top, int width, int height)
    {
        if (fill != null && stroke != null)
        {
            width++;
            height++;
            if (HasDrawingContext())
            {
                Brush brush = RenderHelpers.ToBrush(fill);
                Pen pen = RenderHelpers.ToPen(stroke);
                DrawRectangle(brush, pen, left, top, width, height);
                return;
            }
            System.Windows.Shapes.Rectangle rectangle = DrawVisualRectangle(left, top, width, height);
            ApplyFill(fill, rectangle);
            ApplyStroke(stroke, rectangle);
            return;
        }
        FillRectangleBounds(fill, left, top, width, height);
        DrawRectangleOutlineBounds(stroke, left, top, width, height);
    }

    internal override void DrawRectangleOutline(CellBorderInfo stroke, CellRange range)
    {
        DrawRectangleOutlineBounds(stroke, range.Left(), range.Top(), range.Width(), range.Height());
    }

    internal override void DrawRectangleOutlineBounds(CellBorderInfo stroke, int left, int top, int width, int height)
    {
        if (stroke != null)
        {
            width++;
            height++;
            if (HasDrawingContext())
            {
                Pen pen = RenderHelpers.ToPen(stroke);
                DrawRectangle(null, pen, left, top, width, height);
                return;
            }
            System.Windows.Shapes.Rectangle rectangle = DrawVisualRectangle(left, top, width, height);
            ApplyStroke(stroke, rectangle);
        }
    }

    internal override bool CanClip(CellRange range)
    {
        return true;
    }

    /// <summary>
    /// Only has an effect in context mode. The frozen rectangle clip must be balanced by PopClip,
    /// because DrawingContext.Pop removes the most recent push.
    /// </summary>
    internal override void PushClip2(CellRange range)
    {
        if (HasDrawingContext())
        {
            RectangleGeometry clip = new RectangleGeometry();
            clip.Rect = RenderHelpers.ToRect(range);
            clip.Freeze();
            ActiveDrawingContext().PushClip(clip);
        }
    }

    internal override void SetClipRegions(List<CellRange> ranges)
    {
    }

    /// <summary>
    /// Pops the most recent push on the active context. In element mode it does nothing, matching
    /// PushClip2.
    /// </summary>
    internal override void PopClip()
    {
        if (HasDrawingContext())
            ActiveDrawingContext().Pop();
    }

    /// <summary>
    /// In context mode, this pushes a clip that needs a later PopClip. Otherwise it sets the clip
    /// on the current element, if there is one.
    /// </summary>
    internal override void SetClipBounds(CellRange range)
    {
        if (HasDrawingContext())
        {
            PushClip2(range);
            return;
        }
        if (_currentElement != null)
            RenderHelpers.SetClip(_currentElement, range);
    }

    /// <summary>
    /// Translate, Save and ApplyTransform do nothing in this renderer.
    /// </summary>
    internal override void Translate(float x, float y)
    {
    }

    internal override void Save()
    {
    }

    internal override void ApplyTransform(TextBounds transform)
    {
    }

    #endregion

    #region Support Methods

    private ResourceCache Resources()
    { return _resourceCache; }

    /// <summary>
    /// The selection fill becomes 37.5% opaque when it is still the default system highlight color.
    /// The border and resizer brushes below use 65% for the default window-text color.
    /// </summary>
    private Brush RangeSelectionBrush()
    { return GetTranslucentBrush(WorkbookView().RangeSelectionBrush, SystemColors.HighlightColor, 0.375); }

    private Brush RangeSelectionBorderBrush()
    { return GetTranslucentBrush(WorkbookView().RangeSelectionBorderBrush, SystemColors.WindowTextColor, 0.65); }

    private Brush RowColumnResizerBrush()
    { return GetTranslucentBrush(WorkbookView().RowColumnResizerBrush, SystemColors.WindowTextColor, 0.65); }

    private CellElementCache CellCache()
    { return _cellCache; }

    /// <summary>
    /// Styling requires both: not printing and an attached WorkbookView.
    /// </summary>
    private bool HasStyleInfo()
    { return !IsPrinting() && HasWorkbookView(); }

    /// <summary>
    /// The DrawVisual helpers create a new Shape, position it and add it to the current panel's
    /// Children. They need a Panel on top of the stack.
    /// </summary>
    private Ellipse DrawVisualEllipse(int left, int top, int width, int height)
    {
        Ellipse ellipse = new Ellipse();
        RenderHelpers.SetBounds(ellipse, left, top, width, height);
        AddElement(ellipse);
        return ellipse;
    }

    private Polyline DrawVisualPolyline(CellPoint[] points, int offset, int count)
    {
        Polyline polyline = new Polyline();
        RenderHelpers.SetPoints(polyline, points, offset, count);
        AddElement(polyline);
        return polyline;
    }

    private Polygon DrawVisualPolygon(CellPoint[] points, int offset, int count)
    {
        Polygon polygon = new Polygon();
        RenderHelpers.SetPoints(polygon, points, offset, count);
        AddElement(polygon);
        return polygon;
    }

    private System.Windows.Shapes.Rectangle DrawVisualRectangle(int left, int top, int width, int height)
    {
        System.Windows.Shapes.Rectangle rectangle = new System.Windows.Shapes.Rectangle();
        RenderHelpers.SetBounds(rectangle, left, top, width, height);
        AddElement(rectangle);
        return rectangle;
    }

    /// <summary>
    /// Integer halving sets both radii and the center. For left 0 and width 7, the center x is 3
    /// and the radius is 3, so the ellipse spans 0 to 6.
    /// </summary>
    private void DrawEllipse(Brush brush, Pen pen, int left, int top, int width, int height)
    {
        int halfWidth = width / 2;
        int halfHeight = height / 2;
        Point center = new Point(left + halfWidth, top + halfHeight);
        ActiveDrawingContext().DrawEllipse(brush, pen, center, halfWidth, halfHeight);
    }

    private void DrawGeometry(Brush brush, Pen pen, Geometry geometry)
    { ActiveDrawingContext().DrawGeometry(brush, pen, geometry); }

    private void DrawLine(Pen pen, int x1, int y1, int x2, int y2)
    {
        Point pt1 = new Point(x1, y1);
        Point pt2 = new Point(x2, y2);
        // In Snap mode, odd-width axis-aligned lines are shifted by half the thickness modulo 2.
        // For thickness 1 that is 0.5, so a vertical line at x = 4 is drawn at 4.5 and covers one
        // pixel column rather than two half-covered ones. For thickness 2 the shift is 0, and for
        // 3 it is 0.5.
        if (StrokeAlignment() == StrokeAlignmentMode.Snap)
        {
            double halfThickness = pen.Thickness % 2.0 / 2;
            if (halfThickness != 0.0)
            {
                if (x1 == x2)
                    pt1.X = pt2.X = pt1.X + halfThickness;
                if (y1 == y2)
                    pt1.Y = pt2.Y = pt1.Y + halfThickness;
            }
        }
        ActiveDrawingContext().DrawLine(pen, pt1, pt2);
    }

    private void DrawRectangle(Brush brush, Pen pen, int left, int top, int width, int height)
    {
        Rect rect = RenderHelpers.CreateRect(left, top, width, height);
        // In Snap mode the rectangle is inset by half the thickness modulo 2 on every side. With
        // thickness 1, the rect (0, 0, 10, 5) becomes (0.5, 0.5, 9, 4).
        if (pen != null && StrokeAlignment() == StrokeAlignmentMode.Snap)
        {
            double halfThickness = pen.Thickness % 2.0 / 2;
            if (halfThickness != 0.0)
            {
                rect.X += halfThickness;
                rect.Y += halfThickness;
                rect.Width -= halfThickness * 2.0;
                rect.Height -= halfThickness * 2.0;
            }
        }
        ActiveDrawingContext().DrawRectangle(brush, pen, rect);
    }

    private Brush2 CreateFill(SpreadsheetGear.Shapes.IFillFormat fillFormat, FillSettings.FillOptions options)
    {
        return CreateFill(fillFormat, false, options);
    }

    /// <summary>
    /// An invisible format yields null. A Path gradient without a path in the options falls back to
    /// Rectangle; unlisted gradient kinds become linear. Solid-like fill types use the back or fore
    /// color, and a fully transparent color yields null.
    /// </summary>
    private Brush2 CreateFill(SpreadsheetGear.Shapes.IFillFormat fillFormat, bool useBackColor, FillSettings.FillOptions options)
    {
        if (fillFormat.Visible)
        {
            switch (fillFormat.Type)
            {
                case SpreadsheetGear.Shapes.FillType.Gradient:
                    GradientKinds.GradientKind kind = (fillFormat as GradientFillFormat).GradientKind();
                    if (kind == GradientKinds.GradientKind.Path && !options.HasPath())
                        kind = GradientKinds.GradientKind.Rectangle;
                    switch (kind)
                    {
                        case GradientKinds.GradientKind.Path:
                            return Resources().GetGradientBrush(new TextureFillSource.Descriptor(fillFormat, useBackColor, options));
                        case GradientKinds.GradientKind.Rectangle:
                            return Resources().GetGradientBrush(new PictureFillSource.Descriptor(fillFormat, useBackColor, options));
                        case GradientKinds.GradientKind.Radial:
                            return Resources().GetGradientBrush(new RadialGradientSource.Descriptor(fillFormat, useBackColor, options));
                        default:
                            return Resources().GetGradientBrush(new LinearGradientSource.Descriptor(fillFormat, useBackColor, options));
                    }
                case SpreadsheetGear.Shapes.FillType.Mixed:
                case SpreadsheetGear.Shapes.FillType.Patterned:
                case SpreadsheetGear.Shapes.FillType.Picture:
                case SpreadsheetGear.Shapes.FillType.Solid:
                case SpreadsheetGear.Shapes.FillType.Textured:
                    SpreadsheetGear.Color color;
                    if (useBackColor)
                        color = ColorResolver.GetBackColor(fillFormat);
                    else
                        color = ColorResolver.GetForeColor(fillFormat);
                    if (color.A > 0)
                        return CreateSolidBrush(color);
                    break;
            }
        }
        return null;
    }

    /// <summary>
    /// Wraps a WPF brush in an initialized SolidBrushHolder; a null brush stays null, meaning no
    /// fill.
    /// </summary>
    private Brush2 WrapBrush(Brush brush)
    {
        if (brush != null)
        {
            SolidBrushHolder holder = new SolidBrushHolder(brush);
            holder.Initialize();
            return holder;
        }
        return null;
    }

    private CellBorderInfo CreatePen(Brush brush)
    {
        return CreatePen(brush, 1d);
    }

    /// <summary>
    /// A null brush yields no pen, so a missing view brush means no line.
    /// </summary>
    private CellBorderInfo CreatePen(Brush brush, double thickness)
    {
        if (brush != null)
        {
            PenResult pen = new PenResult(brush, thickness);
            pen.Initialize();
            return pen;
        }
        return null;
    }

    /// <summary>
    /// System colors are resolved as foreground before the pen cache lookup.
    /// </summary>
    private CellBorderInfo CreatePen(SpreadsheetGear.Color color, double width, PenLineCap lineCap, PenLineJoin lineJoin, SpreadsheetGear.Shapes.LineDashStyle dashStyle)
    {
        color = ResolveSystemColor(color, true);
        return Resources().GetPen(color, width, lineCap, lineJoin, dashStyle);
    }

    private CellBorderInfo CreatePen(SpreadsheetGear.Shapes.ILineFormat lineFormat)
    {
        return CreatePen(lineFormat, 1584f, PenLineCap.Flat, PenLineJoin.Miter);
    }

    /// <summary>
    /// Invisible or fully transparent lines yield null. The weight is capped at maxWidth, converted
    /// to pixels and raised to at least 1, so a hairline that converts to 0 pixels still draws 1
    /// pixel wide.
    /// </summary>
    private CellBorderInfo CreatePen(SpreadsheetGear.Shapes.ILineFormat lineFormat, float maxWidth, PenLineCap lineCap, PenLineJoin lineJoin)
    {
        if (lineFormat.Visible)
        {
            SpreadsheetGear.Color color = ColorResolver.GetColor(lineFormat, false);
            if (color.A > 0)
            {
                double weight = lineFormat.Weight;
                double width = Math.Min(maxWidth, weight);
                int pixels = GetTextEngine().ToPixels(width);
                pixels = Math.Max(pixels, 1);
                SpreadsheetGear.Shapes.LineDashStyle dashStyle = lineFormat.DashStyle;
                return CreatePen(color, pixels, lineCap, lineJoin, dashStyle);
            }
        }
        return null;
    }

    /// <summary>
    /// Only an opaque SolidColorBrush equal to the given default color is replaced, by a new brush
    /// of that color with the given opacity. Custom colors, brushes that are already translucent,
    /// other brush types and null are returned unchanged.
    /// </summary>
    private Brush GetTranslucentBrush(Brush brush, Color defaultColor, double opacity)
    {
        SolidColorBrush solidBrush = brush as SolidColorBrush;
        if (solidBrush != null && solidBrush.Opacity == 1d)
        {
            if (solidBrush.Color.Equals(defaultColor))
            {
                brush = new SolidColorBrush(defaultColor);
                brush.Opacity = opacity;
            }
        }
        return brush;
    }

    #endregion
}
