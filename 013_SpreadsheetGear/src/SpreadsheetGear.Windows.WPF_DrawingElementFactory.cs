/*
 * Turns the renderer's abstract drawing calls into WPF content, working in one of two modes chosen
 * by the element that is current at the time. When the current element is a DrawingCanvas, shapes
 * are drawn straight into its DrawingContext. Otherwise each shape becomes a retained Shape
 * element added to the current Panel's Children. BeginItem creates an item's WPF element on first
 * use through OnCreate, sizes it and pushes it as the drawing target; EndItem pops back to the
 * previous target, so calls must nest like the item tree. Colors and pens pass through
 * GetActualColor and a BrushFactory cache, and while a WorkbookView is attached and the output is
 * not for printing, system colors, brushes and pens are taken from that view.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;

using SpreadsheetGear.Windows.Controls;

/// <summary>
/// Holds a stack of target elements plus cached fields derived from the top of that stack, and
/// overrides the base factory's item and primitive drawing calls.
/// </summary>
internal class DrawingElementFactory : DrawingElementFactoryBase
{
  /// <summary>
  /// Caches WPF brushes and pens by color or gradient key. It is created with this factory and
  /// cleared in Dispose.
  /// </summary>
  private BrushFactory _brushFactory;
  /// <summary>
  /// Paints and updates header, tab and overlay items, which are routed to it from DrawItem and
  /// UpdateObject.
  /// </summary>
  private ObjectPainter _objectPainter;
  /// <summary>
  /// Source of control-style colors and text options. While it is null, UseControlStyle is false
  /// and the base defaults apply.
  /// </summary>
  private WorkbookView _workbookView;
  /// <summary>
  /// The element that drawing currently targets. Band and Layer bounds are taken from its Width and
  /// Height.
  /// </summary>
  private FrameworkElement _currentElement;
  /// <summary>
  /// The current element seen as a Panel, or null. EndItem invalidates its measure.
  /// </summary>
  private Panel _currentPanel;
  /// <summary>
  /// Children of the current panel, where retained shapes are added. It is null when the current
  /// element is not a Panel, and in that case AddChild cannot be used.
  /// </summary>
  private UIElementCollection _children;
  /// <summary>
  /// Holds the targets that were current before each PushElement. The first push stores null,
  /// because nothing is current yet.
  /// </summary>
  private Stack<FrameworkElement> _elementStack;
  /// <summary>
  /// A single collection reused by every GetFonts call, so each call overwrites the previous
  /// result.
  /// </summary>
  private Font.FontCollection _fonts;
  /// <summary>
  /// A single collection reused by every GetBrushes call, so each call overwrites the previous
  /// result.
  /// </summary>
  private FillBrush.Collection _brushes;
  /// <summary>
  /// The current element seen as a DrawingCanvas, or null. A non-null value means drawing goes into
  /// _drawingContext.
  /// </summary>
  private DrawingCanvas _currentCanvas;
  /// <summary>
  /// Opened from _currentCanvas on push or pop. While it is set, primitives are drawn immediately
  /// instead of being created as elements.
  /// </summary>
  private System.Windows.Media.DrawingContext _drawingContext;
  internal const bool SnapToPixels = true;

  internal DrawingElementFactory()
  {
    _brushFactory = new BrushFactory(this);
    _objectPainter = new ObjectPainter(this);
    _elementStack = new Stack<FrameworkElement>();
    _fonts = new Font.FontCollection();
    _brushes = new FillBrush.Collection();
  }

  /// <summary>
  /// Releases references only. The brush cache is cleared before its reference is dropped, and the
  /// factory cannot be used after this call.
  /// </summary>
  public override void Dispose()
  {
    base.Dispose();
    _currentCanvas = null;
    _drawingContext = null; // Never dispose, owned by the canvas
    _brushFactory.Clear();
    _brushFactory = null;
    _workbookView = null;
    _objectPainter = null;
    _elementStack = null;
    _currentElement = null;
    _currentPanel = null;
    _children = null;
    _fonts = null;
    _brushes = null;
  }

  /// <summary>
  /// Casts the base renderer to WpfRenderer. This assumes the base was given a WPF renderer.
  /// </summary>
  internal WpfRenderer GetBaseRenderer()
  {
    return (WpfRenderer)base.GetRenderer();
  }

  internal System.Windows.Media.DrawingContext GetDrawingContext()
  {
    return _drawingContext;
  }

  internal bool HasDrawingContext()
  {
    return _drawingContext != null;
  }

  internal bool HasCurrentCanvas()
  {
    return _currentCanvas != null;
  }

  internal bool HasChildren()
  {
    return GetChildren() != null;
  }

  internal bool HasWorkbookView()
  {
    return GetWorkbookView() != null;
  }

  /// <summary>
  /// Returns null when printing or when no view is attached, so callers must handle a null style.
  /// </summary>
  internal ControlStyleInfo GetStyleInfo()
  {
    if (!UseControlStyle()) return null;
    return GetWorkbookView().StyleInfo;
  }

  internal UIElementCollection GetChildren()
  {
    return _children;
  }

  internal WorkbookView GetWorkbookView()
  {
    return _workbookView;
  }

  /// <summary>
  /// For display output, the view's text hinting, formatting and rendering modes are copied into
  /// the renderer so that measured text matches the control. Printing leaves the renderer's
  /// settings as they are.
  /// </summary>
  internal void SetWorkbookView(WorkbookView workbookView)
  {
    _workbookView = workbookView;
    if (base.IsDisplay())
    {
      GetBaseRenderer().SetTextHintingMode(TextOptions.GetTextHintingMode(_workbookView));
      GetBaseRenderer().SetTextFormattingMode(TextOptions.GetTextFormattingMode(_workbookView));
      GetBaseRenderer().SetTextRenderingMode(TextOptions.GetTextRenderingMode(_workbookView));
    }
  }

  /// <summary>
  /// Adds to the current panel's Children. This requires the current element to be a Panel,
  /// otherwise GetChildren returns null.
  /// </summary>
  internal void AddChild(UIElement child)
  {
    GetChildren().Add(child);
  }

  /// <summary>
  /// First resolves the color through the base class. Then, only under control style, the Window,
  /// WindowText and Control system colors are replaced by the colors of the view's brushes. Other
  /// system colors keep the base result.
  /// </summary>
  internal override SpreadsheetGear.Color GetActualColor(SpreadsheetGear.Color color, bool isFillColor)
  {
    color = base.GetActualColor(color, isFillColor);

    if (color.IsSystemColor && UseControlStyle())
    {
      switch (color.KnownColorValue)
      {
        case SpreadsheetGear.Color.KnownColor.Window:
          color = WpfConvert.ToColor(GetWorkbookView().WindowBrush);
          break;
        case SpreadsheetGear.Color.KnownColor.WindowText:
          color = WpfConvert.ToColor(GetWorkbookView().WindowTextBrush);
          break;
        case SpreadsheetGear.Color.KnownColor.Control:
          color = WpfConvert.ToColor(GetWorkbookView().ControlBrush);
          break;
      }
    }
    return color;
  }

  /// <summary>
  /// Builds the WPF element for an item the first time it is seen; after that IsCreated makes the
  /// call a no-op. The element type depends on GetElementKind, not on the raw kind.
  /// </summary>
  internal void OnCreate(IRenderItem item)
  {
    if (item.IsCreated()) return;
    ObjectKind kind = GetElementKind(item);
    switch (kind)
    {
      case ObjectKind.Arrow:
        item.SetElement(new Path());
        return;
      // A picture is drawn as a Rectangle. When picture data exists, the Rectangle is filled with
      // an ImageBrush stretched to the bounds; otherwise DrawItem later gives it the normal fill
      // brush.
      case ObjectKind.Picture:
      {
        Rectangle r = new Rectangle();
        IPictureFill picture = item as IPictureFill;
        if (picture.HasPicture())
        {
          ImageBrush fillBrush = new ImageBrush();
          fillBrush.ImageSource = WpfConvert.ToImage(picture.GetPicture()).GetImageSource();
          fillBrush.Stretch = System.Windows.Media.Stretch.Fill;
          r.Fill = fillBrush;
        }
        item.SetElement(r);
        return;
      }
      case ObjectKind.Line:
        item.SetElement(new Line());
        return;
      case ObjectKind.Polygon:
        item.SetElement(new Polygon());
        return;
      case ObjectKind.Button:
      case ObjectKind.Rectangle:
        item.SetElement(new Rectangle());
        return;
      // Header and tab kinds only arrive here under control style. Without it, GetElementKind has
      // already mapped them to Overlay.
      case ObjectKind.HeaderShape:
      {
        ColumnHeaderShape headerShape = new ColumnHeaderShape();
        headerShape.Initialize(GetWorkbookView());
        item.SetElement(headerShape);
        return;
      }
      case ObjectKind.ColumnHeader:
      case ObjectKind.CornerHeader:
      {
        ColumnHeader columnHeader = new ColumnHeader();
        columnHeader.Init(GetWorkbookView());
        item.SetElement(columnHeader);
        return;
      }
      case ObjectKind.RowHeader:
      {
        RowHeader rowHeader = new RowHeader();
        rowHeader.Init(GetWorkbookView());
        item.SetElement(rowHeader);
        return;
      }
      case ObjectKind.SheetTab:
      {
        SheetTab sheetTab = new SheetTab();
        sheetTab.Init(GetWorkbookView());
        item.SetElement(sheetTab);
        return;
      }
      case ObjectKind.TabScrollButton:
      {
        ITabBar.ScrollButton scrollButton = item as ITabBar.ScrollButton;
        SheetTabScrollButton sheetTabScrollButton = new SheetTabScrollButton();
        sheetTabScrollButton.Init(GetWorkbookView(), scrollButton.ScrollsLeft());
        item.SetElement(sheetTabScrollButton);
        return;
      }
      // Inside a DrawingCanvas these items cannot be child elements, so a CanvasPlaceholder is
      // stored. Otherwise a SheetOverlay is initialized with the kind it stands for.
      case ObjectKind.Overlay:
      case ObjectKind.Marker:
      case ObjectKind.Label:
      case ObjectKind.Comment:
      case ObjectKind.Indicator:
      case ObjectKind.Caption:
      {
        if (HasCurrentCanvas())
        {
          item.SetElement(new CanvasPlaceholder());
          return;
        }
        SheetOverlay overlay = new SheetOverlay();
        overlay.Initialize(GetWorkbookView(), kind);
        item.SetElement(overlay);
        return;
      }
      case ObjectKind.Sheet:
      {
        SheetCanvas sheetCanvas = new SheetCanvas();
        sheetCanvas.Initialize();
        sheetCanvas.SnapsToDevicePixels = true;
        item.SetElement(sheetCanvas);
        return;
      }
      // These container kinds become plain Canvas panels anchored top-left, so that the bounds set
      // later on them act as absolute positions.
      case ObjectKind.Group:
      case ObjectKind.Frame:
      case ObjectKind.Pane:
      case ObjectKind.TabBar:
      case ObjectKind.Layer:
      {
        Canvas canvas = new Canvas();
        canvas.HorizontalAlignment = HorizontalAlignment.Left;
        canvas.VerticalAlignment = VerticalAlignment.Top;
        canvas.SnapsToDevicePixels = true;
        item.SetElement(canvas);
        return;
      }
      // These kinds draw in immediate mode: PushElement opens a DrawingContext on the
      // DrawingCanvas created here.
      case ObjectKind.Chart:
      case ObjectKind.Shape:
      case ObjectKind.Band:
      case ObjectKind.Canvas:
      {
        DrawingCanvas drawingCanvas = new DrawingCanvas();
        drawingCanvas.HorizontalAlignment = HorizontalAlignment.Left;
        drawingCanvas.VerticalAlignment = VerticalAlignment.Top;
        item.SetElement(drawingCanvas);
        return;
      }
      default:
        return;
    }
  }

  /// <summary>
  /// Maps ColumnHeader, RowHeader, SheetTab, TabScrollButton and CornerHeader to Overlay when
  /// control style is off, which happens when printing or when no view is attached. Every other
  /// kind passes through unchanged.
  /// </summary>
  internal ObjectKind GetElementKind(IRenderItem item)
  {
    ObjectKind kind = item.GetKind();
    switch (kind)
    {
      case ObjectKind.ColumnHeader:
      case ObjectKind.RowHeader:
      case ObjectKind.SheetTab:
      case ObjectKind.TabScrollButton:
      case ObjectKind.CornerHeader:
        if (!UseControlStyle())
        {
          kind = ObjectKind.Overlay;
        }
        break;
    }
    return kind;
  }

  /// <summary>
  /// Converts the brush and assigns Fill only when Matches reports a difference, so an unchanged
  /// brush leaves the property alone on repeated draws. A brush that converts to null clears an
  /// existing Fill.
  /// </summary>
  internal void StoreBrush(FillBrush drawingBrush, Shape shape)
  {
    WpfBrush brush = WpfConvert.ToWpfBrush(drawingBrush);
    if (brush != null)
    {
      if (!brush.Matches(shape.Fill))
      {
        shape.Fill = brush.GetBrush();
      }
    }
    else if (shape.Fill != null)
    {
      shape.Fill = null;
    }
  }

  /// <summary>
  /// Copies stroke settings only when IsAppliedTo reports that the shape does not already carry
  /// this stroke. A pen that converts to null removes an existing Stroke.
  /// </summary>
  internal void StorePen(ILineStyle drawingPen, Shape shape)
  {
    WpfStroke stroke = WpfConvert.ToWpfStroke(drawingPen);
    if (stroke != null)
    {
      if (!stroke.IsAppliedTo(shape))
      {
        StrokeStyle sp = stroke.GetStyle();
        DoubleCollection darray = sp.GetDashArray();

        shape.Stroke = sp.GetBrush();
        // Dash settings are written only for a non-empty dash array. For a solid stroke, an old
        // dash array is cleared so a shape that was dashed before draws solid.
        if (   darray != null 
            && darray.Count > 0)
        {
          shape.StrokeDashArray = WpfConvert.ToDashArray(darray);
          shape.StrokeDashCap = sp.GetDashCap();
          shape.StrokeDashOffset = sp.GetDashOffset();
        }
        else
        {
          DoubleCollection shapeDArray = shape.StrokeDashArray;
          if (   shapeDArray != null 
              && shapeDArray.Count > 0)
          {
            shape.StrokeDashArray = null;
          }
        } 
        shape.StrokeEndLineCap = sp.GetEndLineCap();
        shape.StrokeLineJoin = sp.GetLineJoin();
        shape.StrokeMiterLimit = sp.GetMiterLimit();
        shape.StrokeStartLineCap = sp.GetStartLineCap();
        shape.StrokeThickness = sp.GetThickness();
      }
    }
    else if (shape.Stroke != null)
    {
      shape.Stroke = null;
    }
  }

  /// <summary>
  /// Builds one Font per run in order, into the shared _fonts collection. The returned collection
  /// is reset by the next call, so it must be used first.
  /// </summary>
  internal Font.FontCollection GetFonts(IRunFormat.Collection runs)
  {
    int count = runs.GetCount();
    _fonts.Reset(count);
    for (int i = 0; i < count; i++)
    {
      IRunFormat run = runs.GetItem(i);
      _fonts.Add(GetFont(run));
    }
    return _fonts;
  }

  /// <summary>
  /// The zoom is treated as a percentage. For example, an 11 point run at zoom 150 gives 11 × 150 ×
  /// 0.01 = 16.5, and at zoom 100 the size stays the same.
  /// </summary>
  internal Font GetFont(IRunFormat run)
  {
    string fontName = run.GetFontName();
    FontStyleFlags fontStyle = run.GetFontStyle();
    float size = (float)(run.GetSize() * base.GetZoom() * 0.01);
    return Font.Get(GetBaseRenderer(), fontName, fontStyle, size);
  }

  /// <summary>
  /// Resolves system colors first, so control-style colors are what get cached. The cache flag is
  /// passed straight to the brush factory.
  /// </summary>
  internal WpfBrush GetBrush(SpreadsheetGear.Color color, bool isFillColor, bool cache = true)
  {
    color = GetActualColor(color, isFillColor);
    return GetBrushFactory().GetBrush(color, cache);
  }

  /// <summary>
  /// Used for run text colors. The color is treated as a fill color for resolution and is looked up
  /// without caching.
  /// </summary>
  internal WpfBrush GetBrush(SpreadsheetGear.Color color)
  {
    return GetBrush(color, true, false);
  }

  /// <summary>
  /// Builds one brush per run in order, into the shared _brushes collection. Like GetFonts, the
  /// next call overwrites the result.
  /// </summary>
  internal FillBrush.Collection GetBrushes(IRunFormat.Collection runs)
  {
    int count = runs.GetCount();
    _brushes.Reset(count);
    for (int i = 0; i < count; i++)
    {
      IRunFormat run = runs.GetItem(i);
      _brushes.Add(GetBrush(run));
    }
    return _brushes;
  }

  internal WpfBrush GetBrush(IRunFormat run)
  {
    return GetBrush(run.GetColor());
  }

  /// <summary>
  /// Sets the resolution to 96 by 96 after the base begins, matching WPF device-independent units
  /// of 1/96 inch so that one device unit is one WPF unit.
  /// </summary>
  internal override void BeginRender(IRenderContext context, bool firstOption, bool secondOption)
  {
    base.BeginRender(context, firstOption, secondOption);
    base.SetResolution(96f, 96f);
  }

  internal void RemoveChild(UIElement child)
  {
    GetChildren().Remove(child);
  }

  /// <summary>
  /// Creates the element if needed and adds it to the current panel once; the IsAdded flag keeps a
  /// second call from adding it twice.
  /// </summary>
  internal override void AddItem(IRenderItem item)
  {
    OnCreate(item);
    if (!item.IsAdded())
    {
      AddChild(item.GetElement() as UIElement);
      item.SetAdded(true);
    }
  }

  /// <summary>
  /// Retained drawing for items that own an element. Most cases first make sure the element is
  /// attached, then update its geometry, fill and stroke in place.
  /// </summary>
  internal override void DrawItem(IRenderItem item, FillBrush brush, ILineStyle pen)
  {
    switch (item.GetKind())
    {
      case ObjectKind.Arrow:
      {
        // An arrow is only a stroke, so without a pen nothing is drawn and no element is added.
        if (pen == null) return;
        AddItem(item);
        IArrow arrow = item as IArrow;
        Path path = item.GetElement() as Path;

        // The arrowhead reaches lineWeight + 1 along the line and lineWeight − 1 to each side. For
        // weight 2 that is 3 along and 1 to the side.
        float lineWeight = arrow.GetLineWeight();
        float pathWeight1p = lineWeight + 1;
        float pathWeight1n = lineWeight - 1;
        int x1 = arrow.GetOffsetX();
        int y1 = arrow.GetOffsetY();
        int x2 = ((ILine)arrow).GetX2();
        int y2 = ((ILine)arrow).GetY2();
        int xCoord = ((ILine)arrow).GetX1();
        int yCoord = ((ILine)arrow).GetY1();

        // The line's own coordinates are relative to the arrow's offset, so both end points are
        // moved by it before the angle is taken.
        x2 = x2 + x1;
        y2 = y2 + y1;
        xCoord = xCoord + x1;
        yCoord = yCoord + y1;
        // The angle points from (X1, Y1) toward (X2, Y2). The head sits at (X1, Y1), and its base
        // lies toward the other end.
        double angle = Math.Atan2(y2 - yCoord, x2 - xCoord);

        double sinA = System.Math.Sin(angle);
        double cosA = System.Math.Cos(angle);

        System.Windows.Point p1 = new System.Windows.Point(x2, y2);
        System.Windows.Point p2 = new System.Windows.Point(xCoord, yCoord);

        // The offsets (+along, +side) and (+along, −side) are rotated by the angle. For (X1, Y1) =
        // (10, 20), (X2, Y2) = (50, 20) and weight 2, the angle is 0, so p3 = (13, 21) and p4 =
        // (13, 19).
        System.Windows.Point p3 = new System.Windows.Point(xCoord + (pathWeight1p * cosA - pathWeight1n * sinA),
                                                           yCoord + (pathWeight1p * sinA + pathWeight1n * cosA));
        System.Windows.Point p4 = new System.Windows.Point(xCoord + (pathWeight1p * cosA + pathWeight1n * sinA),
                                                           yCoord - (pathWeight1n * cosA - pathWeight1p * sinA));

        System.Windows.Media.PathGeometry myPathGeometry = new System.Windows.Media.PathGeometry();
        System.Windows.Media.PathFigureCollection myPathFigureCollection = myPathGeometry.Figures;
        System.Windows.Media.PathFigure myPathFigure = new System.Windows.Media.PathFigure();
        System.Windows.Media.PathSegmentCollection myPathSegmentCollection = myPathFigure.Segments;

        // The first figure is the shaft from p1 to p2. The second is a closed triangle p2 → p3 →
        // p4 → p2, which the fill brush set below fills.
        myPathFigure.StartPoint = p1;
        LineSegment connectLine = new LineSegment();
        connectLine.Point = p2;
        myPathSegmentCollection.Add(connectLine);
        myPathFigureCollection.Add(myPathFigure);

        myPathFigure = new System.Windows.Media.PathFigure();
        myPathSegmentCollection = myPathFigure.Segments;
        myPathFigure.StartPoint = p2;
        connectLine = new LineSegment();
        connectLine.Point = p3;
        myPathSegmentCollection.Add(connectLine);
        connectLine = new LineSegment();
        connectLine.Point = p4;
        myPathSegmentCollection.Add(connectLine);
        connectLine = new LineSegment();
        connectLine.Point = p2;
        myPathSegmentCollection.Add(connectLine);
        myPathFigureCollection.Add(myPathFigure);

        // Freezing makes the geometry unmodifiable, which lets WPF share it without change
        // tracking. It is fully built before this point.
        myPathGeometry.Freeze();
        path.Data = myPathGeometry;

        // The incoming brush is replaced by one of the pen's color, so the head fills in the same
        // color as the line.
        SpreadsheetGear.Color penColor = pen.GetColor();
        brush = CreateColorBrush(penColor);
        StoreBrush(brush, path);
        StorePen(pen, path);
        return;
      }
      case ObjectKind.Picture:
      {
        AddItem(item);
        IPictureFill picture = item as IPictureFill;
        Rectangle rectangle = item.GetElement() as Rectangle;
        WpfConvert.SetBounds(rectangle, ((IRectangleAdornment)picture).GetBounds());
        // A Rectangle holding a picture keeps the ImageBrush set in OnCreate. Only an empty
        // picture gets the normal fill.
        if (!picture.HasPicture())
        {
          StoreBrush(brush, rectangle);
        }
        StorePen(pen, rectangle);
        return;
      }
      case ObjectKind.Line:
      {
        if (pen == null) return;
        AddItem(item);
        ILine drawableLine = item as ILine;
        Line line = item.GetElement() as Line;
        WpfConvert.SetLine(line, drawableLine.GetX1(), drawableLine.GetY1(), drawableLine.GetX2(), drawableLine.GetY2());
        StorePen(pen, line);
        return;
      }
      case ObjectKind.Polygon:
      {
        if (brush == null && pen == null) return;
        AddItem(item);
        IPolygon polygon = item as IPolygon;
        Polygon element = item.GetElement() as Polygon;
        WpfConvert.SetPoints(element, polygon.GetPoints());
        StoreBrush(brush, element);
        StorePen(pen, element);
        return;
      }
      case ObjectKind.Button:
      case ObjectKind.Rectangle:
      {
        // Nothing is drawn when both brush and pen are null. Inside a DrawingCanvas the rectangle
        // goes through immediate drawing and no element is created.
        if (brush == null && pen == null) return;
        IRectangleAdornment bounds = item as IRectangleAdornment;
        int x = bounds.GetX();
        int y = bounds.GetY();
        int width = bounds.GetWidth();
        int height = bounds.GetHeight();
        if (HasDrawingContext())
        {
          DrawRectangle(brush, pen, x, y, width, height);
          return;
        }
        AddItem(item);
        Rectangle rectangle = item.GetElement() as Rectangle;
        // With a stroke, the element is one unit wider and taller. For example, width 20 becomes
        // 21, matching what the immediate DrawRectangle does with a pen.
        if (pen != null)
        {
          width++;
          height++;
        }
        WpfConvert.SetBounds(rectangle, x, y, width, height);
        StoreBrush(brush, rectangle);
        StorePen(pen, rectangle);
        return;
      }
      case ObjectKind.ColumnHeader:
      case ObjectKind.HeaderShape:
      case ObjectKind.RowHeader:
      case ObjectKind.SheetTab:
      case ObjectKind.Overlay:
      case ObjectKind.Marker:
      case ObjectKind.Label:
      case ObjectKind.Comment:
      case ObjectKind.Indicator:
      case ObjectKind.Caption:
      case ObjectKind.CornerHeader:
        // Header, tab and overlay items are drawn by ObjectPainter, which receives the item
        // together with the brush and pen.
        GetObjectPainter().Paint(item as IStyledObject, brush, pen);
        return;
      case ObjectKind.TabScrollButton:
      {
        AddItem(item);
        IRectangleAdornment bounds = item as IRectangleAdornment;
        SheetTabScrollButton element = item.GetElement() as SheetTabScrollButton;
        element.IsPressed = item.IsPressed();
        // The button's element is one unit wider and taller than its bounds, and it shows its
        // pressed state from the item.
        WpfConvert.SetBounds(element, bounds.GetX(), bounds.GetY(), bounds.GetWidth() + 1, bounds.GetHeight() + 1);
        return;
      }
      case ObjectKind.Band:
      {
        AddItem(item);
        IBand band = item as IBand;
        double left = 0d;
        double top = band.GetTop();
        // A band is placed at x = 0 and spans the full width of the current element. Only its top
        // and height come from the band.
        double width = _currentElement.Width;
        double height = band.GetHeight();
        WpfConvert.SetBounds(item.GetElement() as DrawingCanvas, left, top, width, height);
        return;
      }
      case ObjectKind.Sheet:
      {
        // Moves only the sheet's cells canvas by the sheet offset. The sheet canvas itself was
        // positioned in BeginSheet.
        ISheetView sheet = item as ISheetView;
        Canvas canvas = (item.GetElement() as SheetCanvas).GetCellsCanvas();
        int offsetX = sheet.GetOffsetX();
        int offsetY = sheet.GetOffsetY();
        WpfConvert.SetOffset(canvas, offsetX, offsetY);
        return;
      }
      default:
        return;
    }
  }

  /// <summary>
  /// Button, Group, Chart, Shape, Band and Canvas are reported as Cached; all other kinds are
  /// reported as Direct.
  /// </summary>
  internal override ItemRenderMode GetRenderMode(IRenderItem item)
  {
    switch (item.GetKind())
    {
      case ObjectKind.Button:
      case ObjectKind.Group:
      case ObjectKind.Chart:
      case ObjectKind.Shape:
      case ObjectKind.Band:
      case ObjectKind.Canvas:
        return ItemRenderMode.Cached;
      default:
        return ItemRenderMode.Direct;
    }
  }

  /// <summary>
  /// Returns 0 when the current element is not a Panel, rather than failing on null children.
  /// </summary>
  internal override int GetChildCount()
  {
    if (!HasChildren())
    {
      return 0;
    }
    return GetChildren().Count;
  }

  /// <summary>
  /// Detaches the element from the current panel only if it was added, and clears the flag so a
  /// later AddItem adds it again. The element itself is kept for reuse.
  /// </summary>
  internal override void RemoveItem(IRenderItem item)
  {
    if (item.IsAdded())
    {
      RemoveChild(item.GetElement() as UIElement);
      item.SetAdded(false);
    }
  }

  internal override void ClearChildren()
  {
    if (HasChildren())
    {
      GetChildren().Clear();
    }
  }

  internal override void SetSize(int width, int height)
  {
  }

  /// <summary>
  /// Restores the previous target and recomputes the derived fields. The current canvas's drawing
  /// context is closed first, which ends the content drawn into it. An empty stack makes this a
  /// no-op.
  /// </summary>
  internal override void PopElement()
  {
    if (_elementStack.Count > 0)
    {
      _currentElement = _elementStack.Pop();
      _currentPanel = _currentElement as Panel;
      _children = _currentPanel != null ? _currentPanel.Children : null;
      if (_currentCanvas != null && _drawingContext != null)
      {
        _currentCanvas.Close();
      }
      _currentCanvas = _currentElement as DrawingCanvas;
      // The restored canvas is reopened for appending, so later drawing goes into it again.
      _drawingContext = _currentCanvas != null ? _currentCanvas.Append() : null;
    }
  }

  /// <summary>
  /// For container kinds, the panel that is current at this point is asked to measure again before
  /// the target is popped. PopElement then runs for every kind.
  /// </summary>
  internal override void EndItem(IRenderItem item)
  {
    switch (item.GetKind())
    {
      case ObjectKind.Group:
      case ObjectKind.Chart:
      case ObjectKind.Shape:
      case ObjectKind.Frame:
      case ObjectKind.Band:
      case ObjectKind.Pane:
      case ObjectKind.TabBar:
      case ObjectKind.Layer:
      case ObjectKind.Canvas:
        if (_currentPanel != null)
        {
          _currentPanel.InvalidateMeasure();
        }
        break;
    }
    PopElement();
  }

  /// <summary>
  /// Clips the element to its parent's area, expressed in the element's own coordinates. For Left
  /// 30, Top 10 and a parent of 200 × 100, the clip is (−30, −10, 200, 100). The element must
  /// already have a FrameworkElement parent.
  /// </summary>
  private void ClipToParent(FrameworkElement element)
  {
    FrameworkElement parent = element.Parent as FrameworkElement;
    double left = Canvas.GetLeft(element);
    double top = Canvas.GetTop(element);
    WpfConvert.SetClip(element, -left, -top, parent.Width, parent.Height);
  }

  /// <summary>
  /// Makes sure the element exists, sizes it for this kind and makes it the current target. Chart,
  /// Shape, Band and Canvas push with the item's AppendsContent flag, so they can add to existing
  /// drawing instead of replacing it; the other containers always open fresh.
  /// </summary>
  internal override void BeginItem(IRenderItem item)
  {
    OnCreate(item);
    switch (item.GetKind())
    {
      case ObjectKind.Chart:
      {
        IRectangle bounds = (item as IChartArea).GetBounds();
        DrawingCanvas canvas = item.GetElement() as DrawingCanvas;
        WpfConvert.SetBounds(canvas, bounds);
        PushElement(canvas, item.AppendsContent());
        return;
      }
      case ObjectKind.Shape:
      {
        IRectangle bounds = (item as IShapeObject).GetBounds();
        DrawingCanvas canvas = item.GetElement() as DrawingCanvas;
        WpfConvert.SetBounds(canvas, bounds);
        PushElement(canvas, item.AppendsContent());
        return;
      }
      case ObjectKind.Frame:
      {
        IFrame frame = item as IFrame;
        Panel panel = item.GetElement() as Panel;
        IRectangle bounds = frame.GetBounds();
        WpfConvert.SetBounds(panel, bounds);
        // A frame is clipped to its own width and height, so children placed outside its bounds
        // are hidden.
        WpfConvert.SetClip(panel, bounds.GetWidth(), bounds.GetHeight());
        PushElement(panel);
        return;
      }
      case ObjectKind.Sheet:
        BeginSheet(item);
        return;
      case ObjectKind.Band:
      {
        DrawingCanvas canvas = item.GetElement() as DrawingCanvas;
        PushElement(canvas, item.AppendsContent());
        return;
      }
      case ObjectKind.Pane:
      {
        IPaneArea pane = item as IPaneArea;
        Panel panel = item.GetElement() as Panel;
        IRectangle bounds = pane.GetBounds();
        WpfConvert.SetBounds(panel, bounds);
        PushElement(panel);
        return;
      }
      case ObjectKind.TabBar:
      {
        ITabBar tabBar = item as ITabBar;
        Panel panel = item.GetElement() as Panel;
        WpfConvert.SetBounds(panel, tabBar.GetBounds());
        WpfConvert.SetClip(panel, tabBar.GetBounds());
        PushElement(panel);
        return;
      }
      case ObjectKind.Layer:
      {
        Panel panel = item.GetElement() as Panel;
        // A layer fills the whole current element. It is optionally clipped so that it does not
        // draw outside the parent.
        WpfConvert.SetBounds(panel, 0d, 0d, _currentElement.Width, _currentElement.Height);
        if (item.ClipsToParent())
        {
          ClipToParent(panel);
        }
        PushElement(panel);
        return;
      }
      case ObjectKind.Canvas:
      {
        DrawingCanvas canvas = item.GetElement() as DrawingCanvas;
        WpfConvert.SetBounds(canvas, 0d, 0d, _currentElement.Width, _currentElement.Height);
        if (item.ClipsToParent())
        {
          ClipToParent(canvas);
        }
        PushElement(canvas, item.AppendsContent());
        return;
      }
      default:
        return;
    }
  }

  /// <summary>
  /// One SheetCanvas has separate canvases for cells, each frozen pane, drawings and overlay. The
  /// sheet's layer decides which one receives the bounds and becomes current.
  /// </summary>
  private void BeginSheet(IRenderItem item)
  {
    ISheetView sheet = item as ISheetView;
    SheetCanvas sheetCanvas = item.GetElement() as SheetCanvas;
    IRectangle bounds = sheet.GetBounds();
    switch (sheet.GetLayer())
    {
      case SheetLayer.Cells:
      {
        ISheetView.PaneView paneView = item as ISheetView.PaneView;
        // A pane view with PaneIndex.None uses the plain cells canvas. Each of the four corners
        // uses its own pane canvas with the pane's bounds, and an unknown pane pushes nothing.
        if (paneView != null)
        {
          PaneIndex pane = paneView.GetPane();
          switch (pane)
          {
            case PaneIndex.None:
            {
              Canvas cellsCanvas = sheetCanvas.GetCellsCanvas();
              WpfConvert.SetBounds(cellsCanvas, bounds);
              PushElement(cellsCanvas);
              return;
            }
            case PaneIndex.TopLeft:
            case PaneIndex.TopRight:
            case PaneIndex.BottomLeft:
            case PaneIndex.BottomRight:
            {
              Canvas paneCanvas = sheetCanvas.GetPaneCanvas(pane);
              WpfConvert.SetBounds(paneCanvas, paneView.GetPaneBounds());
              PushElement(paneCanvas);
              return;
            }
            default:
              return;
          }
        }
        Canvas canvas = sheetCanvas.GetCellsCanvas();
        WpfConvert.SetBounds(canvas, bounds);
        PushElement(canvas);
        return;
      }
      case SheetLayer.Drawings:
      {
        Canvas canvas = sheetCanvas.GetDrawingsCanvas();
        WpfConvert.SetBounds(canvas, bounds);
        PushElement(canvas);
        return;
      }
      case SheetLayer.Overlay:
      {
        Canvas canvas = sheetCanvas.GetOverlayCanvas();
        WpfConvert.SetBounds(canvas, bounds);
        PushElement(canvas);
        return;
      }
      // The Frame layer positions and clips the SheetCanvas itself, which holds all the
      // sub-canvases.
      case SheetLayer.Frame:
        WpfConvert.SetBounds(sheetCanvas, bounds);
        WpfConvert.SetClip(sheetCanvas, bounds);
        PushElement(sheetCanvas);
        return;
      default:
        return;
    }
  }

  internal override void PushElement(object element)
  {
    PushElement(element, false);
  }

  /// <summary>
  /// Saves the current target, then derives the panel, children and canvas from the new element. A
  /// DrawingCanvas gets a context from Append, which adds to its existing drawing, or from Open,
  /// which starts over. Any other element clears the context, which switches drawing to retained
  /// elements.
  /// </summary>
  private void PushElement(object element, bool append)
  {
    _elementStack.Push(_currentElement);
    _currentElement = element as FrameworkElement;
    _currentPanel = _currentElement as Panel;
    _children = _currentPanel != null ? _currentPanel.Children : null;
    _currentCanvas = _currentElement as DrawingCanvas;
    if (_currentCanvas != null)
    {
      _drawingContext = append ? _currentCanvas.Append() : _currentCanvas.Open();
      return;
    }
    _drawingContext = null;
  }

  internal override void UpdateObject(IStyledObject obj)
  {
    GetObjectPainter().Update(obj);
  }

  internal override float GetLineHeight(IStyledObject obj)
  {
    // The object must be an ITextObject. The line height comes from the zoomed font of its run
    // format, measured through the font's metrics.
    return (float)WpfConvert.ToFontMetrics(GetFont(((ITextObject)obj).GetRunFormat())).GetLineHeight();
  }

  /// <summary>
  /// Under control style, selection-type brushes and header, tab, gridline, sheet-extra and window
  /// brushes come from the view. The kinds returning null get no brush rather than the base
  /// default. Kinds not listed, and any case without control style, fall back to the base.
  /// </summary>
  internal override FillBrush GetSystemBrush(SystemBrushKind kind)
  {
    if (UseControlStyle())
    {
      switch (kind)
      {
        case SystemBrushKind.SelectionBorder:
        case SystemBrushKind.ActiveCellBorder:
        case SystemBrushKind.MarqueeBorder:
        case SystemBrushKind.FillHandle:
        case SystemBrushKind.ResizeBorder:
          return CreateFixedBrush(GetRangeSelectionBorderBrush());
        case SystemBrushKind.HeaderBackground:
        case SystemBrushKind.TabBackground:
        case SystemBrushKind.ScrollBackground:
          return CreateFixedBrush(GetWorkbookView().ControlBrush);
        case SystemBrushKind.HeaderSelected:
        case SystemBrushKind.HeaderHot:
        case SystemBrushKind.PageBreak:
        case SystemBrushKind.ActiveTab:
        case SystemBrushKind.InactiveTab:
        case SystemBrushKind.CommentFill:
        case SystemBrushKind.CommentIndicator:
        case SystemBrushKind.FrozenLine:
          return null;
        case SystemBrushKind.Gridline:
          return CreateFixedBrush(GetWorkbookView().GridlineBrush);
        case SystemBrushKind.Selection:
          return CreateFixedBrush(GetRangeSelectionBrush());
        case SystemBrushKind.SheetExtra:
          return CreateFixedBrush(GetWorkbookView().SheetExtraBrush);
        case SystemBrushKind.Window:
          return CreateFixedBrush(GetWorkbookView().WindowBrush);
      }
    }
    return base.GetSystemBrush(kind);
  }

  internal override FillBrush CreateFillBrush(SpreadsheetGear.Shapes.IFillFormat fillFormat, IGeometry geometry)
  {
    // The area is built from the geometry with two fixed flags, which are the same two options the
    // bounds overload takes from its caller.
    return GetFillBrush(fillFormat, new IFillOptions.Area(geometry, true, false));
  }

  internal override FillBrush CreateFillBrush(SpreadsheetGear.Shapes.IFillFormat fillFormat, IFillOptions options)
  {
    return GetFillBrush(fillFormat, new IFillOptions.Area(options));
  }

  internal override FillBrush CreateFillBrush(SpreadsheetGear.Shapes.IFillFormat fillFormat, DevicePoint[] points, bool isClosed)
  {
    return GetFillBrush(fillFormat, new IFillOptions.Area(points, isClosed));
  }

  internal override FillBrush CreateFillBrush(SpreadsheetGear.Shapes.IFillFormat fillFormat, IRectangle bounds, bool scaleWithShape, bool rotateWithShape, bool useBackColor)
  {
    // Only this overload can fill with the background color. It wraps the integer bounds in
    // BoundsF for the gradient area.
    return GetFillBrush(fillFormat, useBackColor, new IFillOptions.Area(new BoundsF(bounds), scaleWithShape, rotateWithShape));
  }

  /// <summary>
  /// Only linear and rectangular gradients are supported here; any other kind returns null, meaning
  /// no brush.
  /// </summary>
  internal override FillBrush CreateGradientBrush(Gradient.Kind kind, ColorStop[] stops, GradientSettings settings, IFillOptions.Area area)
  {
    switch (kind)
    {
      case Gradient.Kind.Linear:
        return GetBrushFactory().GetBrush(new WpfLinearGradient.Key(stops, settings, area));
      case Gradient.Kind.Rectangular:
        return GetBrushFactory().GetBrush(new WpfRectangularGradient.Key(stops, settings, area));
      default:
        return null;
    }
  }

  /// <summary>
  /// The pattern and foreground color are not used. The result is a plain, non-fill-resolved brush
  /// of the background color.
  /// </summary>
  internal override FillBrush CreatePatternBrush(PatternKind pattern, SpreadsheetGear.Color foreColor, SpreadsheetGear.Color backColor)
  {
    return CreateColorBrush(backColor);
  }

  /// <summary>
  /// Same as CreatePatternBrush, except the background color is resolved as a fill color.
  /// </summary>
  internal override FillBrush CreatePatternFillBrush(PatternKind pattern, SpreadsheetGear.Color foreColor, SpreadsheetGear.Color backColor)
  {
    return CreateFillColorBrush(backColor);
  }

  /// <summary>
  /// Non-fill resolution affects only how GetActualColor treats system colors. Both color brush
  /// helpers use the cache.
  /// </summary>
  internal override FillBrush CreateColorBrush(SpreadsheetGear.Color color)
  {
    return GetBrush(color, false, true);
  }

  internal override FillBrush CreateFillColorBrush(SpreadsheetGear.Color color)
  {
    return GetBrush(color, true, true);
  }

  internal override ITransform CreateRotation(double angle, BoundsF bounds)
  {
    return base.GetRenderer().CreateRotation(angle, bounds);
  }

  /// <summary>
  /// Inside a DrawingCanvas, a fresh WpfGeometry is returned directly; otherwise the renderer
  /// supplies the geometry.
  /// </summary>
  internal override IGeometry CreateGeometry()
  {
    if (HasDrawingContext())
    {
      return new WpfGeometry(null);
    }
    return base.GetRenderer().CreateGeometry();
  }

  /// <summary>
  /// Under control style, header, tab, selection, resizer, window and text pens are built from view
  /// brushes with the thickness given here. Gridline, page break, frozen line and marquee return
  /// null, meaning no pen. Anything else falls back to the base.
  /// </summary>
  internal override ILineStyle GetSystemPen(SystemPenKind kind)
  {
    if (UseControlStyle())
    {
      switch (kind)
      {
        case SystemPenKind.HeaderBorder:
        case SystemPenKind.TabBorder:
          return CreateStroke(GetWorkbookView().ControlBorderBrush);
        case SystemPenKind.Gridline:
        case SystemPenKind.PageBreak:
        case SystemPenKind.FrozenLine:
        case SystemPenKind.Marquee:
          return null;
        case SystemPenKind.ActiveTabBorder:
          return CreateStroke(GetWorkbookView().ControlBorderBrush, 2d);
        case SystemPenKind.SelectionBorder:
          return CreateStroke(GetRangeSelectionBorderBrush(), 3d);
        case SystemPenKind.Resizer:
          return CreateStroke(GetRowColumnResizerBrush(), 2d);
        case SystemPenKind.WindowBorder:
          return CreateStroke(GetWorkbookView().WindowBrush);
        case SystemPenKind.Text:
          return CreateStroke(GetWorkbookView().WindowTextBrush);
      }
    }
    return base.GetSystemPen(kind);
  }

  internal override ILineStyle CreatePen(SpreadsheetGear.Color color)
  {
    return CreatePen(color, 1f);
  }

  internal override ILineStyle CreatePen(SpreadsheetGear.Color color, float width)
  {
    // The default pen is a solid stroke with flat caps and mitered joins.
    return GetPen(color, width, PenLineCap.Flat, PenLineJoin.Miter, SpreadsheetGear.Shapes.LineDashStyle.Solid);
  }

  internal override ILineStyle CreatePen(SpreadsheetGear.Color color, float width, LineCap lineCap, LineJoin lineJoin, SpreadsheetGear.Shapes.LineDashStyle dashStyle)
  {
    return GetPen(color, width, WpfConvert.ToPenLineCap(lineCap), WpfConvert.ToPenLineJoin(lineJoin), dashStyle);
  }

  internal override ILineStyle CreatePen(SpreadsheetGear.Shapes.ILineFormat lineFormat)
  {
    return GetPen(lineFormat);
  }

  internal override ILineStyle CreatePen(SpreadsheetGear.Shapes.ILineFormat lineFormat, float maxWeight, LineCap lineCap, LineJoin lineJoin)
  {
    return GetPen(lineFormat, maxWeight, WpfConvert.ToPenLineCap(lineCap), WpfConvert.ToPenLineJoin(lineJoin));
  }

  internal override void FillEllipse(FillBrush brush, IRectangle bounds)
  {
    FillEllipse(brush, bounds.GetX(), bounds.GetY(), bounds.GetWidth(), bounds.GetHeight());
  }

  /// <summary>
  /// Immediate mode draws into the context. Retained mode adds an Ellipse child and fills it. A
  /// null brush draws nothing.
  /// </summary>
  internal override void FillEllipse(FillBrush brush, int x, int y, int width, int height)
  {
    if (brush != null)
    {
      if (HasDrawingContext())
      {
        Brush wpfBrush = WpfConvert.ToBrush(brush);
        DrawEllipseBrush(wpfBrush, null, x, y, width, height);
        return;
      }
      Ellipse ellipse = CreateEllipseElement(x, y, width, height);
      StoreBrush(brush, ellipse);
    }
  }

  internal override void DrawEllipse(FillBrush brush, ILineStyle pen, IRectangle bounds)
  {
    DrawEllipse(brush, pen, bounds.GetX(), bounds.GetY(), bounds.GetWidth(), bounds.GetHeight());
  }

  /// <summary>
  /// Only when both brush and pen are given is a single ellipse drawn with both. Otherwise the fill
  /// and outline overloads each skip their own null, so two nulls draw nothing.
  /// </summary>
  internal override void DrawEllipse(FillBrush brush, ILineStyle pen, int x, int y, int width, int height)
  {
    if (brush != null && pen != null)
    {
      if (HasDrawingContext())
      {
        Brush wpfBrush = WpfConvert.ToBrush(brush);
        Pen wpfPen = WpfConvert.ToPen(pen);
        DrawEllipseBrush(wpfBrush, wpfPen, x, y, width, height);
        return;
      }
      Ellipse ellipse = CreateEllipseElement(x, y, width, height);
      StoreBrush(brush, ellipse);
      StorePen(pen, ellipse);
      return;
    }
    FillEllipse(brush, x, y, width, height);
    DrawEllipse(pen, x, y, width, height);
  }

  internal override void DrawEllipse(ILineStyle pen, IRectangle bounds)
  {
    DrawEllipse(pen, bounds.GetX(), bounds.GetY(), bounds.GetWidth(), bounds.GetHeight());
  }

  internal override void DrawEllipse(ILineStyle pen, int x, int y, int width, int height)
  {
    if (pen != null)
    {
      if (HasDrawingContext())
      {
        Pen wpfPen = WpfConvert.ToPen(pen);
        DrawEllipseBrush(null, wpfPen, x, y, width, height);
        return;
      }
      Ellipse ellipse = CreateEllipseElement(x, y, width, height);
      StorePen(pen, ellipse);
    }
  }

  internal override void DrawLine(ILineStyle pen, ISegment segment)
  {
    DrawLine(pen, segment.GetX1(), segment.GetY1(), segment.GetX2(), segment.GetY2());
  }

  /// <summary>
  /// Immediate mode uses DrawLinePen for pixel alignment. Retained mode builds a Line from the
  /// stroke style.
  /// </summary>
  internal override void DrawLine(ILineStyle pen, int x1, int y1, int x2, int y2)
  {
    if (pen != null)
    {
      if (HasDrawingContext())
      {
        Pen wpfPen = WpfConvert.ToPen(pen);
        DrawLinePen(wpfPen, x1, y1, x2, y2);
        return;
      }
      StrokeStyle sp = WpfConvert.ToWpfStroke(pen).GetStyle();
      Line line = new Line();
      DoubleCollection darray = sp.GetDashArray();
      line.X1 = x1;
      line.Y1 = y1;
      line.X2 = x2;
      line.Y2 = y2;
      line.Stroke = sp.GetBrush();
      if (darray != null && darray.Count > 0)
      {
        line.StrokeDashArray = WpfConvert.ToDashArray(darray);
        line.StrokeDashCap = sp.GetDashCap();
        line.StrokeDashOffset = sp.GetDashOffset();
      }
      // Caps, join, miter limit and thickness are written only when they differ from the Line
      // defaults of flat caps, miter join, limit 10 and thickness 1. The miter limit is set only
      // while the join stays Miter.
      if (sp.GetEndLineCap() != PenLineCap.Flat)
      {
        line.StrokeEndLineCap = sp.GetEndLineCap();
      }
      if (sp.GetStartLineCap() != PenLineCap.Flat)
      {
        line.StrokeStartLineCap = sp.GetStartLineCap();
      }
      if (sp.GetLineJoin() != PenLineJoin.Miter)
      {
        line.StrokeLineJoin = sp.GetLineJoin();
      }
      else if (sp.GetMiterLimit() != 10d)
      {
        line.StrokeMiterLimit = sp.GetMiterLimit();
      }
      if (sp.GetThickness() != 1d)
      {
        line.StrokeThickness = sp.GetThickness();
      }
      AddChild(line);
    }
  }

  /// <summary>
  /// Immediate mode builds an open path from the points, passing count − 1 to the geometry
  /// conversion. Retained mode adds a Polyline with the points.
  /// </summary>
  internal override void DrawPolyline(ILineStyle pen, DevicePoint[] points, int offset, int count)
  {
    if (pen != null)
    {
      if (HasDrawingContext())
      {
        Pen wpfPen = WpfConvert.ToPen(pen);
        PathGeometry geometry = WpfConvert.ToPathGeometry(points, offset, count - 1, false);
        DrawGeometryBrush(null, wpfPen, geometry);
        return;
      }
      Polyline polyline = CreatePolylineElement(points, offset, count);
      StorePen(pen, polyline);
    }
  }

  /// <summary>
  /// Immediate mode draws the geometry filled with no pen. Retained mode converts it to a Path,
  /// adds it and then sets the fill.
  /// </summary>
  internal override void FillGeometry(FillBrush brush, IGeometry geometry)
  {
    if (HasDrawingContext())
    {
      Brush wpfBrush = WpfConvert.ToBrush(brush);
      System.Windows.Media.Geometry wpfGeometry = WpfConvert.ToGeometry(geometry);
      DrawGeometryBrush(wpfBrush, null, wpfGeometry);
      return;
    }
    Path path = WpfConvert.ToPath(geometry);
    AddChild(path);
    StoreBrush(brush, path);
  }

  /// <summary>
  /// Unlike the primitive overloads, there is no null check here: the brush and pen go straight to
  /// conversion and StoreBrush/StorePen.
  /// </summary>
  internal override void DrawGeometry(FillBrush brush, ILineStyle pen, IGeometry geometry)
  {
    if (HasDrawingContext())
    {
      Brush wpfBrush = WpfConvert.ToBrush(brush);
      Pen wpfPen = WpfConvert.ToPen(pen);
      System.Windows.Media.Geometry wpfGeometry = WpfConvert.ToGeometry(geometry);
      DrawGeometryBrush(wpfBrush, wpfPen, wpfGeometry);
      return;
    }
    Path path = WpfConvert.ToPath(geometry);
    AddChild(path);
    StoreBrush(brush, path);
    StorePen(pen, path);
  }

  internal override void DrawGeometry(ILineStyle pen, IGeometry geometry)
  {
    if (HasDrawingContext())
    {
      Pen wpfPen = WpfConvert.ToPen(pen);
      System.Windows.Media.Geometry wpfGeometry = WpfConvert.ToGeometry(geometry);
      DrawGeometryBrush(null, wpfPen, wpfGeometry);
      return;
    }
    Path path = WpfConvert.ToPath(geometry);
    AddChild(path);
    StorePen(pen, path);
  }

  /// <summary>
  /// Same pattern as FillEllipse, but with a closed path from the points. A null brush draws
  /// nothing.
  /// </summary>
  internal override void FillPolygon(FillBrush brush, DevicePoint[] points, int offset, int count)
  {
    if (brush != null)
    {
      if (HasDrawingContext())
      {
        Brush wpfBrush = WpfConvert.ToBrush(brush);
        PathGeometry geometry = WpfConvert.ToPathGeometry(points, offset, count - 1, true);
        DrawGeometryBrush(wpfBrush, null, geometry);
        return;
      }
      Polygon polygon = CreatePolygonElement(points, offset, count);
      StoreBrush(brush, polygon);
    }
  }

  /// <summary>
  /// Only with both brush and pen is a single polygon drawn. Otherwise it splits into the fill and
  /// outline overloads, each of which ignores its null argument.
  /// </summary>
  internal override void DrawPolygon(FillBrush brush, ILineStyle pen, DevicePoint[] points, int offset, int count)
  {
    if (brush != null && pen != null)
    {
      if (HasDrawingContext())
      {
        Brush wpfBrush = WpfConvert.ToBrush(brush);
        Pen wpfPen = WpfConvert.ToPen(pen);
        PathGeometry geometry = WpfConvert.ToPathGeometry(points, offset, count - 1, true);
        DrawGeometryBrush(wpfBrush, wpfPen, geometry);
        return;
      }
      Polygon polygon = CreatePolygonElement(points, offset, count);
      StoreBrush(brush, polygon);
      StorePen(pen, polygon);
      return;
    }
    FillPolygon(brush, points, offset, count);
    DrawPolygon(pen, points, offset, count);
  }

  internal override void DrawPolygon(ILineStyle pen, DevicePoint[] points, int offset, int count)
  {
    if (pen != null)
    {
      if (HasDrawingContext())
      {
        Pen wpfPen = WpfConvert.ToPen(pen);
        PathGeometry geometry = WpfConvert.ToPathGeometry(points, offset, count - 1, true);
        DrawGeometryBrush(null, wpfPen, geometry);
        return;
      }
      Polygon polygon = CreatePolygonElement(points, offset, count);
      StorePen(pen, polygon);
    }
  }

  internal override void FillRectangle(FillBrush brush, IRectangle bounds)
  {
    FillRectangle(brush, bounds.GetX(), bounds.GetY(), bounds.GetWidth(), bounds.GetHeight());
  }

  /// <summary>
  /// A plain fill keeps the given width and height. Only the outlined overloads add one.
  /// </summary>
  internal override void FillRectangle(FillBrush brush, int x, int y, int width, int height)
  {
    if (brush != null)
    {
      if (HasDrawingContext())
      {
        Brush wpfBrush = WpfConvert.ToBrush(brush);
        DrawRectangleBrush(wpfBrush, null, x, y, width, height);
        return;
      }
      Rectangle rectangle = CreateRectangleElement(x, y, width, height);
      StoreBrush(brush, rectangle);
    }
  }

  internal override void DrawRectangle(FillBrush brush, ILineStyle pen, IRectangle bounds)
  {
    DrawRectangle(brush, pen, bounds.GetX(), bounds.GetY(), bounds.GetWidth(), bounds.GetHeight());
  }

  /// <summary>
  /// With both brush and pen, the rectangle grows by one unit in each direction: width 20 becomes
  /// 21. If either is null, the call splits; the fill keeps the original size and the outline
  /// overload adds the unit itself.
  /// </summary>
  internal override void DrawRectangle(FillBrush brush, ILineStyle pen, int x, int y, int width, int height)
  {
    if (brush != null && pen != null)
    {
      width++;
      height++;
      if (HasDrawingContext())
      {
        Brush wpfBrush = WpfConvert.ToBrush(brush);
        Pen wpfPen = WpfConvert.ToPen(pen);
        DrawRectangleBrush(wpfBrush, wpfPen, x, y, width, height);
        return;
      }
      Rectangle rectangle = CreateRectangleElement(x, y, width, height);
      StoreBrush(brush, rectangle);
      StorePen(pen, rectangle);
      return;
    }
    FillRectangle(brush, x, y, width, height);
    DrawRectangle(pen, x, y, width, height);
  }

  internal override void DrawRectangle(ILineStyle pen, IRectangle bounds)
  {
    DrawRectangle(pen, bounds.GetX(), bounds.GetY(), bounds.GetWidth(), bounds.GetHeight());
  }

  /// <summary>
  /// Grows the outline by one unit before drawing. Immediate mode then removes half the stroke at
  /// each edge in DrawRectangleBrush.
  /// </summary>
  internal override void DrawRectangle(ILineStyle pen, int x, int y, int width, int height)
  {
    if (pen != null)
    {
      width++;
      height++;
      if (HasDrawingContext())
      {
        Pen wpfPen = WpfConvert.ToPen(pen);
        DrawRectangleBrush(null, wpfPen, x, y, width, height);
        return;
      }
      Rectangle rectangle = CreateRectangleElement(x, y, width, height);
      StorePen(pen, rectangle);
    }
  }

  internal override bool IsVisible(IRectangle bounds)
  {
    return true;
  }

  /// <summary>
  /// Clipping is applied only in immediate mode. Each push here must be balanced by PopClip, which
  /// pops the context's last pushed state.
  /// </summary>
  internal override void PushClip(IRectangle bounds)
  {
    if (HasDrawingContext())
    {
      RectangleGeometry geometry = new RectangleGeometry();
      geometry.Rect = WpfConvert.ToRect(bounds);
      geometry.Freeze();
      GetDrawingContext().PushClip(geometry);
    }
  }

  internal override void PushClip(List<IRectangle> bounds)
  {
  }

  internal override void PopClip()
  {
    if (HasDrawingContext())
    {
      GetDrawingContext().Pop();
    }
  }

  /// <summary>
  /// In immediate mode this pushes a clip, which stays in effect until a matching PopClip. In
  /// retained mode it sets the Clip of the current element instead.
  /// </summary>
  internal override void SetClip(IRectangle bounds)
  {
    if (HasDrawingContext())
    {
      PushClip(bounds);
      return;
    }
    if (_currentElement != null)
    {
      WpfConvert.SetClip(_currentElement, bounds);
    }
  }

  internal override void Translate(float x, float y)
  {
  }

  internal override void ResetTransform()
  {
  }

  internal override void SetTransform(ITransform transform)
  {
  }

  private BrushFactory GetBrushFactory()
  {
    return _brushFactory;
  }

  /// <summary>
  /// Uses the view's selection brush. If it is still the plain highlight color at full opacity, a
  /// copy at opacity 0.375 is returned instead.
  /// </summary>
  private System.Windows.Media.Brush GetRangeSelectionBrush()
  {
    return GetBrush(GetWorkbookView().RangeSelectionBrush,
                    System.Windows.SystemColors.HighlightColor,
                    0.375);
  }

  /// <summary>
  /// Uses the view's border brush. If it is the plain window text color at full opacity, a copy at
  /// opacity 0.65 is returned.
  /// </summary>
  private System.Windows.Media.Brush GetRangeSelectionBorderBrush()
  {
    return GetBrush(GetWorkbookView().RangeSelectionBorderBrush,
                    System.Windows.SystemColors.WindowTextColor,
                    0.65);
  }

  private System.Windows.Media.Brush GetRowColumnResizerBrush()
  {
    return GetBrush(GetWorkbookView().RowColumnResizerBrush,
                    System.Windows.SystemColors.WindowTextColor,
                    0.65);
  }

  private ObjectPainter GetObjectPainter()
  {
    return _objectPainter;
  }

  /// <summary>
  /// Control style needs both display output and an attached view. Printing always uses the base
  /// factory's colors.
  /// </summary>
  private bool UseControlStyle()
  {
    return !base.IsPrinting() && HasWorkbookView();
  }

  /// <summary>
  /// Every retained helper adds the new element to the current panel before returning it, so the
  /// caller only sets fill and stroke.
  /// </summary>
  Ellipse CreateEllipseElement(int x, int y, int width, int height)
  {
    Ellipse ellipse = new Ellipse();
    WpfConvert.SetBounds(ellipse, x, y, width, height);
    AddChild(ellipse);
    return ellipse;
  }

  Polyline CreatePolylineElement(DevicePoint[] points, int offset, int count)
  {
    Polyline polyline = new Polyline();
    WpfConvert.SetPoints(polyline, points, offset, count);
    AddChild(polyline);
    return polyline;
  }

  Polygon CreatePolygonElement(DevicePoint[] points, int offset, int count)
  {
    Polygon polygon = new Polygon();
    WpfConvert.SetPoints(polygon, points, offset, count);
    AddChild(polygon);
    return polygon;
  }

  Rectangle CreateRectangleElement(int x, int y, int width, int height)
  {
    Rectangle rectangle = new Rectangle();
    WpfConvert.SetBounds(rectangle, x, y, width, height);
    AddChild(rectangle);
    return rectangle;
  }

  /// <summary>
  /// Converts the box to a center and radii using integer halves. For l = 10, t = 0, w = 7, h = 4:
  /// rw = 3, rh = 2, center (13, 2), so an odd width loses half a unit.
  /// </summary>
  void DrawEllipseBrush(System.Windows.Media.Brush brush, System.Windows.Media.Pen pen, int l, int t, int w, int h)
  {
    int rw = w / 2;
    int rh = h / 2;
    System.Windows.Point p = new System.Windows.Point(l + rw, t + rh);
    GetDrawingContext().DrawEllipse(brush, pen, p, (double)rw, (double)rh);
  }

  void DrawGeometryBrush(System.Windows.Media.Brush brush, System.Windows.Media.Pen pen, System.Windows.Media.Geometry path)
  {
    GetDrawingContext().DrawGeometry(brush, pen, path);
  }

  void DrawLinePen(System.Windows.Media.Pen pen, int x, int y, int x2, int y2)
  {
    System.Windows.Point p1 = new System.Windows.Point((double)x, (double)y);
    System.Windows.Point p2 = new System.Windows.Point((double)x2, (double)y2);

    // In pixel mode, an odd stroke thickness is shifted by half a unit on vertical or horizontal
    // lines. For thickness 1, np = 1 % 2 / 2 = 0.5, so a vertical line at x = 10 is drawn at 10.5
    // and covers one pixel column instead of blurring across two. Even thicknesses give np = 0 and
    // stay where they are.
    if (base.GetCoordinateMode() == CoordinateMode.Pixel)
    {
      double np = pen.Thickness % 2 / 2;
      if (np != 0)
      {
        if (x == x2)
        {
          p1.X += np;
          p2.X += np;
        }
        if (y == y2)
        {
          p1.Y += np;
          p2.Y += np;
        }
      }
    }

    GetDrawingContext().DrawLine(pen, p1, p2);
  }

  void DrawRectangleBrush(
    System.Windows.Media.Brush brush, 
    System.Windows.Media.Pen pen, 
    int x,
    int y,
    int width,
    int height)
  {
    System.Windows.Rect rectangle = WpfConvert.ToRect((double)x, (double)y, (double)width, (double)height);
    
    // For an odd pen in pixel mode, the rectangle is inset by half a unit on each side. With
    // thickness 1, x = 10 and width 21, it becomes x = 10.5 and width 20, so the stroke's outer
    // edge stays at 10 and 31.
    if (    pen != null
        && base.GetCoordinateMode() == CoordinateMode.Pixel)
    {
      double np = pen.Thickness % 2 / 2;
      if (np != 0)
      {
        rectangle.X += np;
        rectangle.Y += np;
        rectangle.Width -= np * 2;
        rectangle.Height -= np * 2;
      }
    }

    GetDrawingContext().DrawRectangle(brush, pen, rectangle);
  }

  private FillBrush GetFillBrush(SpreadsheetGear.Shapes.IFillFormat fillFormat, IFillOptions.Area area)
  {
    return GetFillBrush(fillFormat, false, area);
  }

  /// <summary>
  /// Returns null for an invisible fill or a fully transparent color. Gradients go through the
  /// cache under a key built from the format and area, and a solid color becomes a cached color
  /// brush.
  /// </summary>
  private FillBrush GetFillBrush(SpreadsheetGear.Shapes.IFillFormat fillFormat, bool useBackColor, IFillOptions.Area area)
  {
    if (fillFormat.Visible)
    {
      SpreadsheetGear.Shapes.FillType type = fillFormat.Type;
      if (type == SpreadsheetGear.Shapes.FillType.Gradient)
      {
        Gradient.Kind kind = (fillFormat as IGradientFormat).GetGradientKind();
        // A path gradient needs a geometry. Without one, the area is filled with a radial gradient
        // instead.
        if (kind == Gradient.Kind.Path && !area.HasGeometry())
        {
          kind = Gradient.Kind.Radial;
        }
        switch (kind)
        {
          case Gradient.Kind.Path:
            return GetBrushFactory().GetBrush(new WpfPathGradient.Key(fillFormat, useBackColor, area));
          case Gradient.Kind.Radial:
            return GetBrushFactory().GetBrush(new WpfRadialGradient.Key(fillFormat, useBackColor, area));
          case Gradient.Kind.Rectangular:
            return GetBrushFactory().GetBrush(new WpfRectangularGradient.Key(fillFormat, useBackColor, area));
          // Gradient kinds other than path, radial and rectangular are rendered as linear.
          default:
            return GetBrushFactory().GetBrush(new WpfLinearGradient.Key(fillFormat, useBackColor, area));
        }
      }

      SpreadsheetGear.Color c;
      if (useBackColor)
      {
        c = ColorResolver.GetBackColor(fillFormat);
      }
      else
      {
        c = ColorResolver.GetColor(fillFormat);
      }
      if (c.A > 0)
      {
        return CreateColorBrush(c);
      }
    }
    return null;
  }

  /// <summary>
  /// Wraps a view brush so that it can be returned as a FillBrush. A null view brush gives null,
  /// meaning nothing is drawn.
  /// </summary>
  private FillBrush CreateFixedBrush(System.Windows.Media.Brush brush)
  {
    if (brush != null)
    {
      FixedBrush fixedBrush = new FixedBrush(brush);
      fixedBrush.Initialize();
      return fixedBrush;
    }
    return null;
  }

  private ILineStyle CreateStroke(System.Windows.Media.Brush brush)
  {
    return CreateStroke(brush, 1d);
  }

  /// <summary>
  /// A stroke built from a view brush, initialized before use. A null brush gives no pen.
  /// </summary>
  private ILineStyle CreateStroke(System.Windows.Media.Brush brush, double thickness)
  {
    if (brush != null)
    {
      WpfStroke stroke = new WpfStroke(brush, thickness);
      stroke.Initialize();
      return stroke;
    }
    return null;
  }

  private ILineStyle GetPen(
    SpreadsheetGear.Color color, 
    double thickness,
    System.Windows.Media.PenLineCap penLineCap,
    System.Windows.Media.PenLineJoin penLineJoin,
    SpreadsheetGear.Shapes.LineDashStyle dashStyle)
  {
    // The color is resolved as a fill color before the cached pen is looked up, so system colors
    // follow the view under control style.
    color = GetActualColor(color, true);
    return GetBrushFactory().GetPen(
      color, 
      thickness,
      penLineCap,
      penLineJoin,
      dashStyle
      );
  }

  private ILineStyle GetPen(SpreadsheetGear.Shapes.ILineFormat lineFormat)
  {
    // The format's weight is capped at 1584 before scaling.
    return GetPen(lineFormat, 1584f, PenLineCap.Flat, PenLineJoin.Miter);
  }

  /// <summary>
  /// Returns null for an invisible line or a fully transparent color. Otherwise the weight is
  /// capped at maxWeight, scaled by the renderer and raised to at least 1, so a hairline weight
  /// still draws one unit wide.
  /// </summary>
  private ILineStyle GetPen(SpreadsheetGear.Shapes.ILineFormat lineFormat, float maxWeight, PenLineCap penLineCap, PenLineJoin penLineJoin)
  {
    if (lineFormat.Visible)
    {
      SpreadsheetGear.Color c = ColorResolver.GetColor(lineFormat, false);
      if (c.A > 0)
      {
        double weight = lineFormat.Weight;
        double actualWeight = System.Math.Min((double)maxWeight, weight);
        int borderThickness = base.GetRenderer().ScaleLineWeight(actualWeight);
        borderThickness = System.Math.Max(borderThickness, 1);
        SpreadsheetGear.Shapes.LineDashStyle dashStyle = lineFormat.DashStyle;
        return GetPen(c, borderThickness, penLineCap, penLineJoin, dashStyle);
      }
    }

    return null;
  }

  private System.Windows.Media.Brush GetBrush(System.Windows.Media.Brush brush, System.Windows.Media.Color color, double opacity)
  {
    // If brush is SolidColorBrush with specified color apply opacity
    // prevent modifications of shared (known) brushes.
    SolidColorBrush sBrush = brush as SolidColorBrush;
    if ((sBrush != null) &&
        (sBrush.Opacity == 1.0) &&
        sBrush.Color.Equals(color))
    {
      brush = new SolidColorBrush(color);
      brush.Opacity = opacity;
    }
    return brush;
  }
}
