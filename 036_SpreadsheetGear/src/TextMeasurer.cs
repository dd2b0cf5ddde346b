/*
 * Measures text, lays out cell and shape text, and builds shape geometry for a WPF-based renderer.
 * Plain measurements try a cached TextItem's own TryMeasure first and fall back to off-screen
 * TextBlocks hosted in a Grid. ApplyLayout combines margins, wrapping, stacking and rotation into
 * the sizes it writes back onto a CellFormat. Cached runs live on each TextStyle through
 * CachedRunLayout and are rebuilt when the zoom changes. PathGeometryWrapper keeps a WPF Path's
 * Data and its own geometry field in step. Cleanup drops the item list, cache and measuring
 * blocks, so all measuring must happen before it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Printing;
using System.Runtime.CompilerServices;
using System.Security;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;

/// <summary>
/// Holds one WPF brush and reports its colour by converting that same brush with
/// RenderHelpers.ToColor.
/// </summary>
internal class SolidBrushHolder : BrushResult
{
  private Brush brush;

  internal SolidBrushHolder(Brush brush)
  {
    this.brush = brush;
  }

  internal override Brush GetBrush() => this.brush;

  internal override SpreadsheetGear.Color GetColor() => RenderHelpers.ToColor(this.GetBrush());
}

/// <summary>
/// Per-style layout that caches one TextItem built at the zoom in effect when it was created. The
/// zoom is stored in base.Width, which GetRun compares against the current zoom to decide whether
/// the cached run can be reused.
/// </summary>
internal class CachedRunLayout : LayoutBase
{
  private TextItem textItem;

  internal CachedRunLayout(TextMeasurer measurer, TextStyle style)
  {
    base.Width = measurer.Zoom();
    string text = style.SampleText();
    FontInfo font = DefaultColors.GetFont(style);
    // The style's font size is scaled by the stored zoom, so a 10-point style at zoom 1.5 yields a
    // 15-unit run.
    float size = (float) (style.FontSize() * base.Width);
    this.textItem = TextItem.Create(measurer, text, font, size);
  }

  internal TextItem Run => this.textItem;

  /// <summary>
  /// Holds no resources of its own, so releasing it does nothing.
  /// </summary>
  internal override void Release()
  {
  }
}

internal class TextMeasurer : ChartSource
{
  /// <summary>
  /// Reused buffer that GetTextItems refills on every call, so a list returned earlier changes when
  /// the next layout runs.
  /// </summary>
  private TextItemList textItems;
  /// <summary>
  /// Shared block for plain-text measuring; richMeasureBlock is used for rich runs, so filling one
  /// kind of text does not overwrite the other block.
  /// </summary>
  private TextBlock measureBlock;
  private TextBlock richMeasureBlock;
  private TextHintingMode hintingMode;
  private TextFormattingMode formattingMode;
  private TextRenderingMode renderingMode;
  /// <summary>
  /// Single reusable row handed out by AcquireRow for MeasureTextBody.
  /// </summary>
  private BaseRow row;
  private Dictionary<TextKey, TextItem> cache;

  internal TextMeasurer()
  {
    this.textItems = new TextItemList();
    this.cache = new Dictionary<TextKey, TextItem>();
    this.measureBlock = new TextBlock();
    this.richMeasureBlock = new TextBlock();
    // Turning off layout rounding keeps DesiredSize fractional instead of snapping it to whole
    // pixels.
    this.measureBlock.UseLayoutRounding = false;
    this.richMeasureBlock.UseLayoutRounding = false;
    // The grid only parents the two blocks; it is not attached to any visual tree here.
    Grid host = new Grid();
    host.Children.Add(this.measureBlock);
    host.Children.Add(this.richMeasureBlock);
    // These defaults go straight into the fields without calling TextOptions, and each setter
    // returns early when its value is unchanged. Setting a mode to its current default therefore
    // never pushes it onto the blocks.
    this.formattingMode = TextFormattingMode.Ideal;
    this.renderingMode = TextRenderingMode.Auto;
    this.hintingMode = TextHintingMode.Auto;
  }

  internal Dictionary<TextKey, TextItem> Cache => this.cache;

  internal TextHintingMode HintingMode
  {
    get => this.hintingMode;
    set
    {
      // Skipping equal values avoids resetting the attached property on both blocks.
      if (this.hintingMode == value)
        return;
      this.hintingMode = value;
      TextOptions.SetTextHintingMode(this.measureBlock, value);
      TextOptions.SetTextHintingMode(this.richMeasureBlock, value);
    }
  }

  internal TextFormattingMode FormattingMode
  {
    get => this.formattingMode;
    set
    {
      if (this.formattingMode == value)
        return;
      this.formattingMode = value;
      TextOptions.SetTextFormattingMode(this.measureBlock, value);
      TextOptions.SetTextFormattingMode(this.richMeasureBlock, value);
    }
  }

  internal TextRenderingMode RenderingMode
  {
    get => this.renderingMode;
    set
    {
      if (this.renderingMode == value)
        return;
      this.renderingMode = value;
      TextOptions.SetTextRenderingMode(this.measureBlock, value);
      TextOptions.SetTextRenderingMode(this.richMeasureBlock, value);
    }
  }

  internal override TextBounds CreateFormatter() => new WpfTextBounds();

  /// <summary>
  /// Nulls the shared buffers and blocks after base cleanup, so every measuring method depends on
  /// being called before this.
  /// </summary>
  internal override void Cleanup()
  {
    base.Cleanup();
    this.textItems = null;
    this.cache = null;
    this.measureBlock = null;
    this.richMeasureBlock = null;
  }

  internal override int ToColorIndex(SpreadsheetGear.Color.KnownColor color) => RenderHelpers.ToColorIndex(RenderHelpers.ToMediaColor(color));

  /// <summary>
  /// Reuses the style's layout only when its stored zoom equals the current zoom and its exact type
  /// is CachedRunLayout. Any other layout is released and replaced, so going from zoom 1 to 2
  /// builds a new run at twice the font size and stores it on the style.
  /// </summary>
  internal TextItem GetRun(TextStyle style)
  {
    LayoutBase layout = style.Layout();
    if (layout != null)
    {
      if (layout.Width == this.Zoom() && layout.GetType() == typeof (CachedRunLayout))
        return ((CachedRunLayout) layout).Run;
      layout.Release();
    }
    CachedRunLayout runLayout = new CachedRunLayout(this, style);
    style.SetLayout(runLayout);
    return runLayout.Run;
  }

  /// <summary>
  /// Returns one line height plus the top and bottom margins, converted to pixels. The margin is
  /// always looked up for CellKind.Text whatever kind is passed, so with a line height of 15 and
  /// margins of 2 and 1 the result is ToPixels(18).
  /// </summary>
  internal override int MeasureWidth(CellKind kind, TextStyle style)
  {
    TextItem item = this.GetRun(style);
    CellMargin margin = DefaultColors.GetMargin(this, CellKind.Text, item.Metrics());
    double width = item.LineHeight() + (margin.Top() + margin.Bottom());
    return this.ToPixels(width);
  }

  /// <summary>
  /// Returns null when no bitmap can be obtained for the picture.
  /// </summary>
  internal override PictureSource CreatePicture(SpreadsheetGear.Shapes.IPictureFormat picture)
  {
    BitmapSource bitmap = RenderHelpers.GetBitmap(picture);
    if (bitmap == null)
      return null;
    return new BitmapPicture(bitmap);
  }

  internal override PathSource CreateShape() => this.WrapPath(new System.Windows.Shapes.Path());

  internal override PathSource CreateAutoShape(SpreadsheetGear.Shapes.AutoShapeType type) => this.WrapPath(RenderHelpers.CreateAutoShapePath(type));

  internal override PathSource CreateAutoShapeWithFlag(SpreadsheetGear.Shapes.AutoShapeType type, bool flag) => this.WrapPath(RenderHelpers.CreateAutoShapePath(type, flag));

  internal override PathSource CreateTypedShape(SpreadsheetGear.Shapes.ShapeType type) => this.WrapPath(RenderHelpers.CreateShapePath(type));

  internal override void GetPictureInfo(
    SpreadsheetGear.Shapes.IPictureFormat picture,
    out float width,
    out float height,
    out float dpiX,
    out float dpiY)
  {
    // The workbook is attached before the bitmap is fetched.
    this.AttachWorkbook(((ShapeImpl.PictureFormatImpl) picture).Shape().Workbook());
    BitmapSource bitmap = RenderHelpers.GetBitmap(picture);
    width = (float) bitmap.Width;
    height = (float) bitmap.Height;
    // Resolution is reported as a fixed 96 DPI, matching WPF's device-independent units in which
    // BitmapSource.Width and Height are expressed.
    dpiX = dpiY = 96f;
  }

  /// <summary>
  /// Decodes the bytes with WPF's bitmap decoders and re-encodes the first decoded frame as PNG.
  /// </summary>
  internal override byte[] ConvertToPng(byte[] data)
  {
    using (MemoryStream input = new MemoryStream(data))
    using (MemoryStream output = new MemoryStream())
    {
      BitmapFrame frame = BitmapFrame.Create(input);
      new PngBitmapEncoder() { Frames = { frame } }.Save(output);
      return output.ToArray();
    }
  }

  [SecuritySafeCritical]
  internal override void ApplyPrintSettings(SpreadsheetGear.IPageSetup pageSetup)
  {
    SheetObject.PageSetupImpl setup = pageSetup as SheetObject.PageSetupImpl;
    PrintQueue queue = LocalPrintServer.GetDefaultPrintQueue();
    // Only an explicit Landscape ticket gives landscape; a null orientation or any other value
    // becomes portrait.
    PageOrientation? orientation = queue.DefaultPrintTicket.PageOrientation;
    if (orientation == PageOrientation.Landscape)
      setup.SetOrientation(SpreadsheetGear.PageOrientation.Landscape);
    else
      setup.SetOrientation(SpreadsheetGear.PageOrientation.Portrait);
    // A missing media size name makes Value throw, and the catch then falls back to Letter. A name
    // that is present but absent from the map gives Default instead.
    try
    {
      PageMediaSizeName sizeName = queue.DefaultPrintTicket.PageMediaSize.PageMediaSizeName.Value;
      if (TextMeasurer.PaperSizes.Map.ContainsKey(sizeName))
        setup.Paper = TextMeasurer.PaperSizes.Map[sizeName];
      else
        setup.Paper = SpreadsheetGear.PaperSize.Default;
    }
    catch (Exception)
    {
      setup.Paper = SpreadsheetGear.PaperSize.Letter;
    }
    // VerticalResolution is set only when the ticket's X and Y resolutions differ; equal values
    // leave the page setup untouched.
    int? resolutionX = queue.DefaultPrintTicket.PageResolution.X;
    int? resolutionY = queue.DefaultPrintTicket.PageResolution.Y;
    if (resolutionX != resolutionY)
      setup.VerticalResolution = (ushort) queue.DefaultPrintTicket.PageResolution.Y.Value;
  }

  /// <summary>
  /// Draws with a fixed 96 DPI on both axes.
  /// </summary>
  internal override void DrawText(CalculationJob job, TextStyle style, bool flag, int index) => base.DrawText(job, style, flag, index, 96d, 96d);

  internal override void DrawChart(SpreadsheetGear.Charts.IChart chart) => new ChartRenderer(chart).Render(this);

  /// <summary>
  /// Single-line and unbounded: wrap and stacked are false, and zero limits mean no limit in
  /// MeasureCore.
  /// </summary>
  internal override void MeasureText(CellKind kind, string text, TextStyle style, out float width, out float height)
  {
    this.MeasureCore(kind, style, text, false, false, 0f, 0f, out width, out height);
  }

  /// <summary>
  /// Same as MeasureText but wrapped within maxWidth, with no height limit.
  /// </summary>
  internal override void MeasureTextWrapped(
    CellKind kind,
    string text,
    TextStyle style,
    float maxWidth,
    out float width,
    out float height)
  {
    this.MeasureCore(kind, style, text, false, true, maxWidth, 0f, out width, out height);
  }

  /// <summary>
  /// Loads the runs into the shared row, gives it the bounds width and orientation, and lays it out
  /// through LayoutShape. The size is read back from the row's available width and height, so it
  /// must be read before the row is reused.
  /// </summary>
  internal override void MeasureTextBody(
    CellKind kind,
    CharBuffer.CharRun[] runs,
    ref CharBuffer buffer,
    RichTextSource source,
    float maxWidth,
    out float width,
    out float height)
  {
    TextStyle style = source.Style();
    int orientation = source.Orientation();
    BaseRow layoutRow = this.AcquireRow();
    layoutRow.Load(ref buffer, runs, style);
    ((CellFormat) layoutRow).SetBoundsWidth(maxWidth);
    ((CellFormat) layoutRow).SetOrientation(orientation);
    this.LayoutShape(layoutRow);
    width = layoutRow.AvailableWidth();
    height = layoutRow.AvailableHeight();
  }

  /// <summary>
  /// For shape objects, rich text content gets a PlaceholderElement, and an element that is already
  /// present is kept. Anything else has its render element cleared, which sends Measure down the
  /// TextBlock path. Text items are then rebuilt and ApplyLayout writes the sizes.
  /// </summary>
  internal override void LayoutShape(CellContent content)
  {
    TextRunCollection runs = content.TextRuns();
    TextItemList items;
    CellKind kind = content.ObjectKind();
    if (kind == CellKind.Shape)
    {
      if (content.Kind() == CellKind.Text && runs.IsRich())
      {
        if (!content.HasRenderElement())
          content.SetRenderElement(new PlaceholderElement());
      }
      else
        content.SetRenderElement(null);
    }
    items = this.GetTextItems(runs);
    this.ApplyLayout(content, items);
  }

  /// <summary>
  /// Stacked and wrapped with no limits, so the width includes the 1.5 stacking factor applied in
  /// MeasureCore.
  /// </summary>
  internal override void MeasureTextBounds(CellKind kind, string text, TextStyle style, out float width, out float height)
  {
    this.MeasureCore(kind, style, text, true, true, 0f, 0f, out width, out height);
  }

  /// <summary>
  /// Computes cell, bounds, text and rotated-text sizes, the margin, pixel sizes and the line
  /// count, then stores them all on the format and clears its needs-layout flag.
  /// </summary>
  internal void ApplyLayout(CellFormat format, TextItemList items)
  {
    CellKind kind = format.Kind();
    TextRunCollection runs = format.TextRuns();
    // The primary item supplies both the font metrics used for the margin and the line height used
    // for line counting.
    TextItem first = RenderHelpers.GetPrimaryItem(items);
    CellMargin margin = DefaultColors.GetMargin(this, kind, first.Metrics());
    float horizontalMargin = margin.Left() + margin.Right();
    float verticalMargin = margin.Top() + margin.Bottom();
    double lineHeight = first.LineHeight();
    bool multiLine = format.IsMultiLine();
    bool autoSize = format.IsAutoSize();
    bool rotated = format.IsRotated();
    bool stacked = format.IsStacked();
    bool wraps = format.WrapsText();
    float angle = format.Angle();
    double textWidth = 0d;
    double textHeight = 0d;
    double outerWidth = 0d;
    double outerHeight = 0d;
    int lineCount = 1;
    double availableWidth;
    double availableHeight;
    // Auto-size formats measure with zero limits, which the later steps treat as unbounded.
    if (autoSize)
    {
      availableWidth = availableHeight = 0d;
    }
    else
    {
      availableWidth = format.AvailableWidth();
      availableHeight = format.AvailableHeight();
    }
    bool fits = true;
    // Margins are removed from any nonzero limit. An available width of 100 with side margins of 3
    // and 3 leaves 94; a width of 5 leaves -1, which marks the text as not fitting.
    if (availableWidth != 0d)
    {
      availableWidth -= horizontalMargin;
      if (availableWidth <= 0d)
        fits = false;
    }
    if (availableHeight != 0d)
    {
      availableHeight -= verticalMargin;
      if (availableHeight <= 0d)
        fits = false;
    }
    double width;
    double height;
    double boundsWidth;
    double boundsHeight;
    double measuredWidth;
    double measuredHeight;
    double rotatedTextWidth;
    double rotatedTextHeight;
    if (fits)
    {
      if (multiLine)
      {
        // Stacked text is measured with no width limit but keeps the height limit.
        if (stacked)
        {
          this.Measure(format, items, 0d, availableHeight, out textWidth, out textHeight);
        }
        else
        {
          // Unless the rotation is fixed, the available box is rotated by the text angle before
          // measuring.
          if (!autoSize && rotated && !format.IsRotationFixed())
            DefaultColors.RotateSize(angle, ref availableWidth, ref availableHeight);
          this.Measure(format, items, availableWidth, availableHeight, out textWidth, out textHeight);
        }
        // The line count is truncated and floored at 1; a text height of 47 with a line height of
        // 15 gives 3 lines. Plain text then snaps its height to 45, while rich text keeps its
        // measured height.
        lineCount = (int) (textHeight / lineHeight);
        lineCount = Math.Max(lineCount, 1);
        if (!runs.IsRich())
          textHeight = lineHeight * lineCount;
      }
      else
      {
        lineCount = 1;
        if (stacked)
        {
          this.Measure(format, items, 0d, 0d, out textWidth, out textHeight);
        }
        else
        {
          this.Measure(format, items, availableWidth, 0d, out textWidth, out textHeight);
          // Non-wrapping single-line text is given exactly one line height, whatever the block
          // reports.
          if (!wraps)
            textHeight = lineHeight * lineCount;
        }
      }
      // The outer size adds the margins back onto the measured text.
      outerWidth = textWidth + horizontalMargin;
      outerHeight = textHeight + verticalMargin;
    }
    else
    {
      // When the text does not fit, the placeholder is emptied and every size stays zero.
      PlaceholderElement placeholder = format.RenderElement() as PlaceholderElement;
      if (placeholder != null)
        placeholder.Clear();
    }
    if (outerWidth == 0d && outerHeight == 0d)
    {
      width = height = boundsWidth = boundsHeight = 0d;
      measuredWidth = measuredHeight = rotatedTextWidth = rotatedTextHeight = 0d;
    }
    else
    {
      measuredWidth = rotatedTextWidth = textWidth;
      measuredHeight = rotatedTextHeight = textHeight;
      width = boundsWidth = outerWidth;
      height = boundsHeight = outerHeight;
      // With rotation, bounds and rotated-text sizes are rotated, but the cell width and height
      // keep the unrotated outer size.
      if (rotated)
      {
        RotationMath.SetAngle((double) angle);
        RotationMath.Rotate(ref boundsWidth, ref boundsHeight);
        RotationMath.Rotate(ref rotatedTextWidth, ref rotatedTextHeight);
        // The summed margins are rotated, and each axis total is then split evenly between its two
        // sides; totals of 6 and 4 give 3 left and right and 2 top and bottom.
        if (!format.KeepsMargins())
        {
          float horizontal = margin.Left() + margin.Right();
          float vertical = margin.Top() + margin.Bottom();
          RotationMath.RotateMargins(ref horizontal, ref vertical);
          float half;
          margin.SetLeft(half = horizontal / 2f);
          margin.SetRight(half);
          margin.SetTop(half = vertical / 2f);
          margin.SetBottom(half);
        }
      }
    }
    format.SetCellWidth((float) width);
    format.SetCellHeight((float) height);
    format.SetBoundsWidth((float) boundsWidth);
    format.SetBoundsHeight((float) boundsHeight);
    format.SetTextWidth(measuredWidth);
    format.SetTextHeight(measuredHeight);
    format.SetRotatedTextWidth((float) rotatedTextWidth);
    format.SetRotatedTextHeight((float) rotatedTextHeight);
    format.SetMargin(margin);
    // Pixel sizes are set only for multi-line text and round up, so a bounds width of 94.2 becomes
    // 95.
    if (multiLine)
    {
      format.SetPixelWidth((int) Math.Ceiling(boundsWidth));
      format.SetPixelHeight((int) Math.Ceiling(boundsHeight));
    }
    // A line height of zero or less records zero lines instead of the computed count.
    if (lineHeight > 0d)
      format.SetLineCount(lineCount);
    else
      format.SetLineCount(0);
    format.SetNeedsLayout(false);
  }

  /// <summary>
  /// Fills a TextBlock for the runs. Rich runs go through FillRichText. For plain text, supplied
  /// brushes mean the first brush and the source's display text are used; without brushes, as
  /// during measuring, the run's own text is used with no brush.
  /// </summary>
  internal void RenderParagraph(
    TextRunCollection runs,
    TextItemList items,
    Brush2.BrushList brushes,
    bool stacked,
    TextBlock block)
  {
    if (runs.IsRich())
    {
      RenderHelpers.FillRichText(this, runs, items, brushes, stacked, block);
      return;
    }
    Brush2 brush;
    string text;
    if (brushes != null)
    {
      brush = brushes.FirstBrush();
      text = runs.Source().DisplayText();
    }
    else
    {
      brush = null;
      text = runs.Run().Text();
    }
    TextItem first = items.First();
    RenderHelpers.FillText(this, first, brush, text, stacked, block);
  }

  internal override bool SupportsText => true;

  internal override void DrawShapeBounds(
    PathSource source,
    CellRange range,
    float strokeWidth,
    bool horizontalFlip,
    bool verticalFlip)
  {
    System.Windows.Shapes.Path path = RenderHelpers.GetPath(source);
    Rect bounds = RenderHelpers.ToRect(range);
    RenderHelpers.FitPath(path, bounds, strokeWidth, horizontalFlip, verticalFlip);
  }

  /// <summary>
  /// Every shape factory above returns its Path through this wrapper.
  /// </summary>
  private PathSource WrapPath(System.Windows.Shapes.Path path) => new PathGeometryWrapper(path);

  /// <summary>
  /// Creates the row once with a PlaceholderElement and resets it on every call, so each caller
  /// gets the same instance.
  /// </summary>
  private BaseRow AcquireRow()
  {
    if (this.row == null)
    {
      this.row = new BaseRow();
      ((RenderElementNode) this.row).SetRenderElement(new PlaceholderElement());
    }
    this.row.Reset();
    return this.row;
  }

  private TextItemList GetTextItems(TextRunCollection runs)
  {
    int count = runs.Count();
    this.textItems.Prepare(count);
    for (int index = 0; index < count; index++)
    {
      TextRunSource run = runs.Get(index);
      string text = run.Text();
      FontInfo font = run.Font();
      // Font size is scaled by the percent scale, so 11 points at 150 percent gives 16.5.
      float size = (float) (run.FontSize() * this.ScalePercent() * 0.01);
      TextItem item = TextItem.Create(this, text, font, size);
      this.textItems.Add(item);
    }
    return this.textItems;
  }

  /// <summary>
  /// Measures text items within optional limits, where a limit of zero or less means unbounded.
  /// </summary>
  private void Measure(
    CellFormat format,
    TextItemList items,
    double maxWidth,
    double maxHeight,
    out double width,
    out double height)
  {
    TextRunCollection runs = format.TextRuns();
    bool rich = runs.IsRich();
    bool hasFields = runs.HasFields();
    bool stacked = format.IsStacked();
    bool widthLimited = maxWidth > 0d;
    bool heightLimited = maxHeight > 0d;
    PlaceholderElement placeholder = format.RenderElement() as PlaceholderElement;
    if (placeholder != null)
    {
      // A placeholder takes the fast TryMeasure path only for a single plain run without stacking
      // or fields, with an unbounded width passed as infinity.
      if (!rich && !stacked && !hasFields && placeholder.TryMeasure(runs.Run().Text(), items.First(), widthLimited ? maxWidth : double.PositiveInfinity))
      {
        width = placeholder.Width();
        height = placeholder.Height();
      }
      else
      {
        // The placeholder's full Measure expects 0 for an unbounded width and double.MaxValue for
        // an unbounded height, unlike the infinity used by the TextBlock path.
        if (!widthLimited)
          maxWidth = 0d;
        if (!heightLimited)
          maxHeight = double.MaxValue;
        placeholder.Measure(this, runs, items, maxWidth, maxHeight, stacked);
        width = placeholder.Width();
        height = placeholder.Height();
      }
    }
    else
    {
      bool wraps = format.WrapsText();
      TextBlock block = null;
      // A cell with its own renderer measures with that renderer's TextBlock; otherwise the shared
      // plain or rich block is used.
      if (!format.UsesSharedBlock())
      {
        CellRenderer renderer = format.RenderElement() as CellRenderer;
        if (renderer != null)
        {
          block = renderer.GetTextBlock();
          RenderHelpers.PrepareForMeasure(block);
        }
      }
      if (block == null)
        block = rich ? this.richMeasureBlock : this.measureBlock;
      this.RenderParagraph(runs, items, null, stacked, block);
      if (!widthLimited)
        maxWidth = double.PositiveInfinity;
      if (!heightLimited)
        maxHeight = double.PositiveInfinity;
      this.MeasureBlock(block, wraps, maxWidth, maxHeight, out width, out height);
    }
    // Stacked text is widened by half, so 20 becomes 30, and it is then clamped to any width
    // limit.
    if (stacked)
      width = width * 1.5;
    if (widthLimited)
      width = Math.Min(width, maxWidth);
    if (heightLimited)
      height = Math.Min(height, maxHeight);
  }

  /// <summary>
  /// Float form of MeasureCore, converting the limits to double and the results back to float.
  /// </summary>
  private void MeasureCore(
    CellKind kind,
    TextStyle style,
    string text,
    bool stacked,
    bool wrap,
    float maxWidth,
    float maxHeight,
    out float width,
    out float height)
  {
    double measuredWidth;
    double measuredHeight;
    this.MeasureCore(kind, style, text, stacked, wrap, (double) maxWidth, (double) maxHeight, out measuredWidth, out measuredHeight);
    width = (float) measuredWidth;
    height = (float) measuredHeight;
  }

  private void MeasureCore(
    CellKind kind,
    TextStyle style,
    string text,
    bool stacked,
    bool wrap,
    double maxWidth,
    double maxHeight,
    out double width,
    out double height)
  {
    // Zeroing first means an early return reports an empty size without margins.
    width = height = 0d;
    TextItem item = this.GetRun(style);
    CellMargin margin = DefaultColors.GetMargin(this, kind, item.Metrics());
    float horizontalMargin = margin.Left() + margin.Right();
    float verticalMargin = margin.Top() + margin.Bottom();
    bool widthLimited = maxWidth > 0d;
    bool heightLimited = maxHeight > 0d;
    // Limits lose the margins first. A maxWidth of 50 with margins totalling 4 leaves 46, and text
    // 60 wide is clamped to 46 and then reported as 50 once the margins are added back.
    if (widthLimited)
    {
      maxWidth -= horizontalMargin;
      if (maxWidth <= 0d)
        return;
    }
    else
      maxWidth = double.PositiveInfinity;
    if (heightLimited)
    {
      maxHeight -= verticalMargin;
      if (maxHeight <= 0d)
        return;
    }
    else
      maxHeight = double.PositiveInfinity;
    // Stacked text always uses the shared block; otherwise the cached run's TryMeasure is tried
    // before falling back to the block.
    if (stacked || !item.TryMeasure(text, out width, out height, maxWidth))
    {
      RenderHelpers.FillText(this, item, (Brush2) null, text, stacked, this.measureBlock);
      this.MeasureBlock(this.measureBlock, wrap, maxWidth, maxHeight, out width, out height);
    }
    if (stacked)
      width = width * 1.5;
    if (widthLimited)
      width = Math.Min(width, maxWidth);
    if (heightLimited)
      height = Math.Min(height, maxHeight);
    width = width + horizontalMargin;
    height = height + verticalMargin;
  }

  /// <summary>
  /// Applies the wrapping setting, measures the block against the constraint and returns its
  /// DesiredSize. Infinite constraints are accepted by WPF's Measure.
  /// </summary>
  private void MeasureBlock(
    TextBlock block,
    bool wrap,
    double maxWidth,
    double maxHeight,
    out double width,
    out double height)
  {
    RenderHelpers.SetWrapping(block, wrap);
    block.Measure(new Size(maxWidth, maxHeight));
    Size desired = block.DesiredSize;
    width = desired.Width;
    height = desired.Height;
  }

  /// <summary>
  /// Maps WPF media size names to workbook paper sizes for ApplyPrintSettings; names not listed are
  /// mapped to Default there.
  /// </summary>
  [SecuritySafeCritical]
  internal class PaperSizes
  {
    [SecuritySafeCritical]
    internal static Dictionary<PageMediaSizeName, SpreadsheetGear.PaperSize> Map = new Dictionary<PageMediaSizeName, SpreadsheetGear.PaperSize>()
    {
      { PageMediaSizeName.Unknown, SpreadsheetGear.PaperSize.Default },
      { PageMediaSizeName.NorthAmericaLetter, SpreadsheetGear.PaperSize.Letter },
      { PageMediaSizeName.NorthAmericaTabloid, SpreadsheetGear.PaperSize.Tabloid },
      { PageMediaSizeName.NorthAmericaLegal, SpreadsheetGear.PaperSize.Legal },
      { PageMediaSizeName.NorthAmericaStatement, SpreadsheetGear.PaperSize.Statement },
      { PageMediaSizeName.NorthAmericaExecutive, SpreadsheetGear.PaperSize.Executive },
      { PageMediaSizeName.ISOA3, SpreadsheetGear.PaperSize.A3 },
      { PageMediaSizeName.ISOA4, SpreadsheetGear.PaperSize.A4 },
      { PageMediaSizeName.ISOA5, SpreadsheetGear.PaperSize.A5 },
      { PageMediaSizeName.ISOB4, SpreadsheetGear.PaperSize.B4 },
      { PageMediaSizeName.OtherMetricFolio, SpreadsheetGear.PaperSize.Folio },
      { PageMediaSizeName.NorthAmericaQuarto, SpreadsheetGear.PaperSize.Quarto },
      { PageMediaSizeName.NorthAmericaNote, SpreadsheetGear.PaperSize.Note },
      { PageMediaSizeName.NorthAmericaNumber9Envelope, SpreadsheetGear.PaperSize.Envelope9 },
      { PageMediaSizeName.NorthAmericaNumber10Envelope, SpreadsheetGear.PaperSize.Envelope10 },
      { PageMediaSizeName.NorthAmericaNumber11Envelope, SpreadsheetGear.PaperSize.Envelope11 },
      { PageMediaSizeName.NorthAmericaNumber12Envelope, SpreadsheetGear.PaperSize.Envelope12 },
      { PageMediaSizeName.NorthAmericaNumber14Envelope, SpreadsheetGear.PaperSize.Envelope14 },
      { PageMediaSizeName.NorthAmericaCSheet, SpreadsheetGear.PaperSize.Csheet },
      { PageMediaSizeName.NorthAmericaDSheet, SpreadsheetGear.PaperSize.Dsheet },
      { PageMediaSizeName.NorthAmericaESheet, SpreadsheetGear.PaperSize.Esheet },
      { PageMediaSizeName.ISODLEnvelope, SpreadsheetGear.PaperSize.EnvelopeDL },
      { PageMediaSizeName.ISOC5Envelope, SpreadsheetGear.PaperSize.EnvelopeC5 },
      { PageMediaSizeName.ISOC3Envelope, SpreadsheetGear.PaperSize.EnvelopeC3 },
      { PageMediaSizeName.ISOC4Envelope, SpreadsheetGear.PaperSize.EnvelopeC4 },
      { PageMediaSizeName.ISOC6Envelope, SpreadsheetGear.PaperSize.EnvelopeC6 },
      { PageMediaSizeName.ISOC6C5Envelope, SpreadsheetGear.PaperSize.EnvelopeC65 },
      { PageMediaSizeName.ISOB4Envelope, SpreadsheetGear.PaperSize.EnvelopeB4 },
      { PageMediaSizeName.ISOB5Envelope, SpreadsheetGear.PaperSize.EnvelopeB5 },
      { PageMediaSizeName.OtherMetricItalianEnvelope, SpreadsheetGear.PaperSize.EnvelopeItaly },
      { PageMediaSizeName.NorthAmericaMonarchEnvelope, SpreadsheetGear.PaperSize.EnvelopeMonarch },
      { PageMediaSizeName.NorthAmericaPersonalEnvelope, SpreadsheetGear.PaperSize.EnvelopePersonal },
      { PageMediaSizeName.NorthAmericaGermanStandardFanfold, SpreadsheetGear.PaperSize.FanfoldStdGerman },
      { PageMediaSizeName.NorthAmericaGermanLegalFanfold, SpreadsheetGear.PaperSize.FanfoldLegalGerman }
    };
  }
}

/// <summary>
/// Wraps a WPF Path and keeps a geometry field that every setter writes together with the Path's
/// Data. The field starts from the path's existing data.
/// </summary>
internal class PathGeometryWrapper : PathSource
{
  private readonly System.Windows.Shapes.Path path;
  private Geometry geometry;

  internal PathGeometryWrapper(System.Windows.Shapes.Path path)
  {
    this.path = path;
    this.geometry = this.ReadPathData();
  }

  internal Geometry Geometry => this.geometry;

  internal bool HasGeometry => this.Geometry != null;

  internal bool HasPath => this.Path != null;

  /// <summary>
  /// Reads the Path's current Data rather than the cached field.
  /// </summary>
  internal bool HasComputedGeometry => this.ReadPathData() != null;

  internal System.Windows.Shapes.Path Path => this.path;

  internal Geometry ReadPathData()
  {
    if (!this.HasPath)
      return null;
    return this.Path.Data;
  }

  internal void WritePathData(Geometry data)
  {
    if (this.HasPath)
      this.Path.Data = data;
  }

  /// <summary>
  /// Builds a pie wedge in degrees, with y pointing down so that positive angles turn clockwise on
  /// screen. The radius comes from the width alone by integer division, so a width of 101 gives 50.
  /// A full 360 sweep becomes a circle; otherwise the figure runs from the centre to the start
  /// point, arcs clockwise to the end point and returns to the centre.
  /// </summary>
  internal override void SetArc(int x, int y, int width, int height, float startAngle, float sweepAngle)
  {
    double endAngle = startAngle + sweepAngle;
    double radius = width / 2;
    double centerX = x + radius;
    double centerY = y + radius;
    PathGeometry pathGeometry = new PathGeometry();
    PathFigure figure = new PathFigure();
    if (sweepAngle == 360f)
    {
      EllipseGeometry ellipse = new EllipseGeometry();
      ellipse.Center = new Point(centerX, centerY);
      ellipse.RadiusX = radius;
      ellipse.RadiusY = radius;
      this.geometry = ellipse;
      this.WritePathData(ellipse);
      return;
    }
    PathSegmentCollection segments = figure.Segments;
    Point center = new Point(centerX, centerY);
    figure.StartPoint = center;
    LineSegment line = new LineSegment();
    // With centre (50,50) and radius 50, a start angle of 0 gives (100,50) and an end angle of 90
    // gives (50,100).
    line.Point = this.PointOnCircle(centerX, centerY, (double) startAngle, radius);
    segments.Add(line);
    ArcSegment arc = new ArcSegment();
    // A sweep of 180 degrees or more needs the large arc, or WPF would draw the shorter way
    // between the two points.
    arc.IsLargeArc = sweepAngle >= 180d;
    arc.Point = this.PointOnCircle(centerX, centerY, endAngle, radius);
    arc.Size = new Size(radius, radius);
    arc.SweepDirection = SweepDirection.Clockwise;
    segments.Add(arc);
    line = new LineSegment();
    line.Point = center;
    segments.Add(line);
    pathGeometry.Figures.Add(figure);
    this.WritePathData(pathGeometry);
    this.geometry = pathGeometry;
  }

  private Point PointOnCircle(double centerX, double centerY, double angle, double radius)
  {
    return new Point(centerX + Math.Cos(angle * Math.PI / 180d) * radius, centerY + Math.Sin(angle * Math.PI / 180d) * radius);
  }

  /// <summary>
  /// Appends to an existing group; any other current geometry is replaced by a new group. With the
  /// Nonzero rule, overlapping rectangles fill as their union.
  /// </summary>
  internal override void AddRectangle(CellRange range)
  {
    GeometryGroup group = this.Geometry as GeometryGroup;
    if (group == null)
    {
      group = new GeometryGroup();
      group.FillRule = FillRule.Nonzero;
    }
    RectangleGeometry rectangle = new RectangleGeometry();
    rectangle.Rect = RenderHelpers.ToRect(range);
    group.Children.Add(rectangle);
    this.WritePathData(group);
    this.geometry = group;
  }

  /// <summary>
  /// Replaces whatever geometry was set before with a single rectangle.
  /// </summary>
  internal override void SetRectangle(ShapeRectangle bounds)
  {
    RectangleGeometry rectangle = new RectangleGeometry();
    rectangle.Rect = RenderHelpers.ToRect(bounds);
    this.WritePathData(rectangle);
    this.geometry = rectangle;
  }

  /// <summary>
  /// Does nothing; clearing is done by Clear.
  /// </summary>
  internal override void Reset()
  {
  }

  internal override ShapeRectangle GetBounds() => RenderHelpers.ToShapeRectangle(this.Geometry.Bounds);

  internal override bool HitTestFill(int x, int y)
  {
    Point point = new Point((double) x, (double) y);
    return this.Geometry.FillContains(point);
  }

  /// <summary>
  /// Only the pen's thickness matters for the stroke test; the black brush has no effect on the
  /// result.
  /// </summary>
  internal override bool HitTestStroke(int x, int y, int thickness)
  {
    Pen pen = new Pen(Brushes.Black, (double) thickness);
    Point point = new Point((double) x, (double) y);
    return this.Geometry.StrokeContains(pen, point);
  }

  /// <summary>
  /// Clears both the cached geometry and the Path's Data.
  /// </summary>
  internal override void Clear()
  {
    this.geometry = null;
    this.WritePathData(null);
  }
}
