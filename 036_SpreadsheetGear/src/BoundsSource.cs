/*
 * Lays out and paints a chart legend: the entries of the plot area's legend items are measured,
 * sized, positioned and drawn in turn. Initialize loads one entry per non-deleted item, and
 * Arrange is then called once per pass. The Measure pass computes the shared key, column and row
 * sizes, the Size pass turns them into the legend's bounds and picks a layout style, and the
 * Position pass places each entry by that style. Entries hold coordinates relative to the legend's
 * top-left corner, and Render translates to the legend's corner before drawing them.
 */
using System;
using System.Collections.Generic;

/// <summary>Represents the legend of a chart in the chart designer.</summary>
internal class BoundsSource : RenderElementNode.OverlayBase.Element, ILegendRenderable
{
  /// <summary>
  /// Source of the chart, plot area, legend and model that every property below reads from.
  /// </summary>
  private readonly ChartDrawer drawer;
  private readonly BoundsSource.LegendEntry.LegendEntries entries;
  /// <summary>
  /// Chosen by the Size pass and read by the Position pass, so Size has to run before Position for
  /// the choice to take effect.
  /// </summary>
  private LegendLayoutStyle layoutStyle;
  /// <summary>
  /// Legend rectangle in chart coordinates; the Size pass resets its origin to zero and fills in
  /// width and height, while SetBounds can replace it as a whole.
  /// </summary>
  private CellRange bounds;

  internal BoundsSource(ChartDrawer drawer)
    : base()
  {
    this.drawer = drawer;
    entries = new BoundsSource.LegendEntry.LegendEntries(this);
  }

  internal SpreadsheetGear.Charts.IChart Chart
  {
    get { return drawer.Chart; }
  }

  internal PlotArea2 Container
  {
    get { return drawer.PlotArea; }
  }

  internal ChartDrawer Parent
  {
    get { return drawer; }
  }

  internal BoundsSource.LegendEntry.LegendEntries EntryLayout
  {
    get { return entries; }
  }

  internal int Height
  {
    get { return bounds.Height; }
  }

  internal SpreadsheetGear.Charts.ILegend Legend
  {
    get { return drawer.Legend; }
  }

  internal ChartInfo ChartModel
  {
    get { return drawer.Model; }
  }

  internal CellRange Bounds
  {
    get { return bounds; }
  }

  internal override CellKind Kind
  {
    get { return CellKind.Legend; }
  }

  internal int Width
  {
    get { return bounds.Width; }
  }

  internal int Left
  {
    get { return bounds.Left; }
  }

  internal int Top
  {
    get { return bounds.Top; }
  }

  /// <summary>
  /// Rebuilds the entries from the plot area's legend items; the legend argument does not affect
  /// the result.
  /// </summary>
  internal void Initialize(SpreadsheetGear.Charts.ILegend legend)
  {
    entries.Load(this.Container.GetLegendItems(true));
  }

  /// <summary>
  /// BeginDraw and EndDraw bracket every pass. Size reads the entry count and the column, row and
  /// total widths that Layout stores in the Measure pass. Position reads the style and bounds
  /// chosen in the Size pass, so the passes depend on each other in that order.
  /// </summary>
  internal void Arrange(RenderContext context, ArrangePass pass)
  {
    Canvas2 drctx = context.Canvas;

    this.BeginDraw(drctx, false);

    switch (pass)
    {
      case ArrangePass.Measure:
        this.Container.GetLegendItems(true);
        entries.Layout(context);
        break;

      case ArrangePass.Position:
        // A floating legend always uses the cluster layout, whatever style the Size pass picked.
        if (!this.ChartModel.Legend.IsDocked)
          layoutStyle = LegendLayoutStyle.Cluster;
        entries.Arrange(layoutStyle);
        break;

      case ArrangePass.Size:
        // Starts from an empty rectangle with Horizontal as the default style, so unusable space
        // (zero or negative width or height) leaves a zero-sized legend that Render skips.
        bounds = CellRange.Empty;
        layoutStyle = LegendLayoutStyle.Horizontal;
        int x_progress_1 = entries.Count;
        int y_progress_1 = entries.ColumnWidth;
        int legend_height = entries.RowHeight;
        int ch_pixels_wide = context.AvailableWidth;
        int ch_pixels_high = context.AvailableHeight;
        if (ch_pixels_wide > 0 && ch_pixels_high > 0)
        {
          if (this.ChartModel.IsLegendVertical)
          {
            // Vertical legend: as many rows as fit the available height, but never more than there
            // are entries. Example: height 100, row height 20, 7 entries gives 5 rows, so the
            // legend is one column wide and 100 tall.
            int num_cols = ch_pixels_high / legend_height;
            int num_cols_to_show = Math.Min(x_progress_1, num_cols);
            bounds.Width = y_progress_1;
            bounds.Height = legend_height * num_cols_to_show;
            layoutStyle = LegendLayoutStyle.Vertical;
          }
          else
          {
            int legend_width = entries.TotalWidth;
            // The entries do not fit on one line, so they wrap into a grid of equal columns.
            // Example: 10 entries, column width 50, width 180, height 60, row height 20 gives 3
            // columns. That needs 4 rows (10/3 rounded up) but is capped at 3, so the bounds are
            // 150 by 60.
            if (legend_width > ch_pixels_wide)
            {
              int num_cols = ch_pixels_wide / y_progress_1;
              int num_cols_to_show = Math.Min(x_progress_1, num_cols);
              int num_rows;
              if (num_cols_to_show > 0)
              {
                int num_rows_for_all = x_progress_1 / num_cols_to_show;
                if (x_progress_1 % num_cols_to_show > 0)
                  num_rows_for_all++;
                num_rows = Math.Min(num_rows_for_all, ch_pixels_high / legend_height);
              }
              else
                num_rows = 0;

              bounds.Width = y_progress_1 * num_cols_to_show;
              bounds.Height = legend_height * num_rows;

              layoutStyle = LegendLayoutStyle.Wrapped;
            }
            else
            {
              // Everything fits, so the legend is a single row as wide as all the entries
              // together.
              bounds.Width = legend_width;
              bounds.Height = legend_height;
            }
          }
        }
        break;
    }

    this.EndDraw(drctx, false);
  }

  internal void Render(RenderContext context)
  {
    // An empty legend draws nothing, which also covers the zero-sized result of the Size pass.
    if (this.Width > 0 && this.Height > 0)
    {
      Canvas2 drctx = null;
      SpreadsheetGear.Charts.IChartFormat default_legend_format = null;
      // Background, clipping state and border are only handled in the paint pass; other passes
      // only walk the entries.
      bool clip = context.IsPainting;

      if (clip)
      {
        drctx = context.Canvas;
        default_legend_format = this.Legend.Format;
        Brush2 background_fill_drbsh = context.CreateFillBrush(default_legend_format, bounds);
        drctx.FillRectangle(background_fill_drbsh, bounds);
        // The background is filled before BeginDraw and the state is saved after it, so entry
        // drawing cannot change what the later RestoreState brings back.
        this.BeginDraw(drctx, true);
        drctx.Flush();
        context.SaveState();
      }

      // Entries are positioned relative to the legend's origin, so drawing is shifted to the
      // legend's corner and shifted back afterwards.
      context.Translate(this.Left, this.Top);
      entries.Render(context);
      context.Translate(-this.Left, -this.Top);

      if (clip)
      {
        context.RestoreState();
        this.EndDraw(drctx, true);

        // Draw the border on top of everything.
        CellBorderInfo border_dping = context.CreateBorderPen(default_legend_format);
        drctx.DrawRectangle(border_dping, bounds);
      }
    }
  }

  /// <summary>
  /// Replaces the whole rectangle, origin included; a later Size pass resets the origin to zero.
  /// </summary>
  internal void SetBounds(ShapeRectangle rectangle)
  {
    bounds = CellRange.FromShape(rectangle);
  }

  ElementCategory ILegendRenderable.Category
  {
    get { return ElementCategory.Legend; }
  }

  void ILegendRenderable.DrawSelection(Canvas2 canvas, SelectionPainter painter)
  {
    // Selection and hit testing both use the same bounds that Render paints.
    painter.Paint(canvas, bounds, StandardColors.Selection);
  }

  bool ILegendRenderable.HitTest(int x, int y)
  {
    return bounds.Contains(x, y);
  }

  /// <summary>Represents an entry of the chart legend.</summary>
  internal class LegendEntry
  {
    /// <summary>
    /// Back-reference to the collection that created this entry.
    /// </summary>
    private readonly BoundsSource.LegendEntry.LegendEntries owner;
    private readonly BoundsSource.LegendEntry.TextMeasure text;
    private readonly BoundsSource.LegendEntry.EntryPainter painter;
    /// <summary>
    /// Legend item this entry was bound to; it supplies the text, font and series format.
    /// </summary>
    private ChartLayout.LegendLayout.Item series;
    private LegendEntryKind entryKind;
    /// <summary>
    /// Item rectangle relative to the legend: Layout sets its size at the origin and Arrange moves
    /// it with Move.
    /// </summary>
    private CellRange bounds;

    internal LegendEntry(BoundsSource.LegendEntry.LegendEntries owner)
      : base()
    {
      this.owner = owner;
      text = new BoundsSource.LegendEntry.TextMeasure();
      painter = new BoundsSource.LegendEntry.EntryPainter(this);
    }

    internal ChartLayout.LegendLayout.Item Series
    {
      get { return series; }
    }

    internal LegendEntryKind EntryKind
    {
      get { return entryKind; }
    }

    internal int Height
    {
      get { return bounds.Height; }
    }

    internal CellRange Bounds
    {
      get { return bounds; }
    }

    internal int Width
    {
      get { return bounds.Width; }
    }

    internal int Left
    {
      get { return bounds.Left; }
    }

    internal int Top
    {
      get { return bounds.Top; }
    }

    /// <summary>
    /// Must be called before Layout or Draw, since both read the series and its entry kind.
    /// </summary>
    internal void Bind(ChartLayout.LegendLayout.Item item)
    {
      series = item;
      entryKind = series.SeriesLayout.EntryKind;
    }

    /// <summary>
    /// The text and key regions are stored relative to the item's origin. They are shifted to the
    /// item's position only while drawing and shifted back afterwards, so every shift here needs
    /// its matching inverse or the next layout would drift.
    /// </summary>
    internal void Draw(RenderContext context)
    {
      text.Offset(this.Left, this.Top);
      painter.Offset(this.Left, this.Top);

      switch (context.Pass)
      {
        case RenderPass.Paint:
          Canvas2 drctx = context.Canvas;
          RowOptions drm = context.RowOptions;

          text.Draw(drctx, drm);
          painter.Paint(context);
          break;

        // Nothing is drawn for hit testing; the shifts still apply symmetrically.
        case RenderPass.HitTest:
          break;
      }

      text.Offset(-this.Left, -this.Top);
      painter.Offset(-this.Left, -this.Top);
    }

    /// <summary>
    /// Changes only the position; the width and height from Layout are kept.
    /// </summary>
    internal void Move(int left, int top)
    {
      bounds.Left = left;
      bounds.Top = top;
    }

    internal void SetBounds(CellRange range)
    {
      bounds = range;
    }

    /// <summary>Paints the key of a legend entry.</summary>
    internal class EntryPainter
    {
      private readonly BoundsSource.LegendEntry entry;
      /// <summary>
      /// Receives the full key cell in SetRegions; only Offset touches it here.
      /// </summary>
      private CellRange itemRegion;
      /// <summary>
      /// Receives the smaller drawn key (the margin rectangle computed in Layout), which is the
      /// area actually painted.
      /// </summary>
      private CellRange keyRegion;

      internal EntryPainter(BoundsSource.LegendEntry entry)
      {
        this.entry = entry;
      }

      internal ChartLayout.LegendLayout.Item Series
      {
        get { return entry.Series; }
      }

      internal void Offset(int dx, int dy)
      {
        this.itemRegion.Offset(dx, dy);
        this.keyRegion.Offset(dx, dy);
      }

      /// <summary>
      /// Line kinds draw a 1.5-wide horizontal stroke through the vertical centre of the key
      /// region. LineWithMarker then adds a marker of the series' marker style at the stroke's
      /// midpoint. Every other kind fills and outlines the key rectangle with the series format.
      /// </summary>
      internal void Paint(RenderContext context)
      {
        RenderPass clipped_legend_item_mode_1 = context.Pass;

        if (clipped_legend_item_mode_1 != RenderPass.Paint)
          return;

        Canvas2 drctx = context.Canvas;
        SeriesLayout layout_model_0 = this.Series.SeriesLayout;
        SpreadsheetGear.Charts.IChartFormat default_chtft = layout_model_0.Format;
        LegendEntryKind legend_entry_type_1 = entry.EntryKind;

        if (legend_entry_type_1 == LegendEntryKind.LineWithMarker || legend_entry_type_1 == LegendEntryKind.Line)
        {
          CellBorderInfo line_dping = context.CreatePen(default_chtft.Line, 1.5f, LineCapStyle.Flat, LineJoinStyle.Miter);
          int line_left = this.keyRegion.Left;
          int line_right = this.keyRegion.Right;
          int center_y = (this.keyRegion.Top + this.keyRegion.Bottom) / 2;
          drctx.DrawLine(line_dping, line_left, center_y, line_right, center_y);

          if (legend_entry_type_1 == LegendEntryKind.LineWithMarker)
          {
            SeriesLayout.MarkerLayout msty_1 = layout_model_0.Marker;
            SpreadsheetGear.Charts.MarkerStyle marker_style = msty_1.Style;

            // A style value of zero means there is no marker, so only the line is drawn.
            if (marker_style != 0)
            {
              int mkx = (this.keyRegion.Left + this.keyRegion.Right) / 2;
              // The marker size is capped both by the key's height and by the context's maximum
              // marker size.
              int mky = Math.Min(this.keyRegion.Height, context.MaxMarkerSize);

              DataMarker drmkr = DataMarker.Empty;
              drmkr.Configure(mkx, center_y, mky, marker_style, 0, MarkerFlags.None);

              SpreadsheetGear.Charts.IChartFormat marker_format = msty_1.Format;
              Brush2 marker_fill_dping = context.CreateBrush(marker_format.Fill, drmkr.Bounds, false, false, false);
              CellBorderInfo marker_line_dping = context.CreatePen(marker_format.Line, 2f, LineCapStyle.Flat, LineJoinStyle.Miter);

              drmkr.Draw(drctx, marker_fill_dping, marker_line_dping);
              return;
            }
          }
        }
        else
        {
          // As a fall-back case we fill the entire legend key with the region color...
          Brush2 region_fill_dping = context.CreateFillBrush(default_chtft, this.keyRegion);
          CellBorderInfo border_dping = context.CreatePen(default_chtft.Line, 2f, LineCapStyle.Flat, LineJoinStyle.Miter);
          drctx.FillAndDrawRectangle(region_fill_dping, border_dping, this.keyRegion);
        }
      }

      /// <summary>
      /// Layout gives every entry the same two rectangles, relative to the entry's origin.
      /// </summary>
      internal void SetRegions(CellRange item, CellRange key)
      {
        this.itemRegion = item;
        this.keyRegion = key;
      }
    }

    /// <summary>Measures and draws the text of a legend entry.</summary>
    internal class TextMeasure
      : TextLayout
    {
      internal override CellKind Kind
      {
        get { return CellKind.LegendEntry; }
      }

      protected override ElementCategory Category
      {
        get { return ElementCategory.LegendEntry; }
      }
    }

    /// <summary>Lays out the entries of the chart legend.</summary>
    internal class LegendEntries
    {
      /// <summary>
      /// Owning legend; its width and height bound rendering and its model drives Layout.
      /// </summary>
      private readonly BoundsSource legend;
      private readonly System.Collections.Generic.List<BoundsSource.LegendEntry> entries;
      /// <summary>
      /// True when any line-type entry shows its line, which switches the key to a wide line-sample
      /// shape.
      /// </summary>
      private bool wrapText;
      private int columnWidth;
      private int rowHeight;
      private int totalWidth;

      internal LegendEntries(BoundsSource legend)
      {
        this.legend = legend;
        entries = new System.Collections.Generic.List<BoundsSource.LegendEntry>();
      }

      internal int Count
      {
        get { return entries.Count; }
      }

      internal int RowHeight
      {
        get { return this.rowHeight; }
      }

      internal int ColumnWidth
      {
        get { return this.columnWidth; }
      }

      internal int TotalWidth
      {
        get { return this.totalWidth; }
      }

      internal bool WrapText
      {
        get { return this.wrapText; }
      }

      /// <summary>
      /// Clears first, so repeated loads replace the entries rather than adding to them; items
      /// marked deleted get no entry.
      /// </summary>
      internal void Load(ChartLayout.LegendLayout.Item.ItemList items)
      {
        entries.Clear();

        System.Collections.Generic.List<ChartLayout.LegendLayout.Item> primitive_key_items = items.GetItems();
        for (int k = primitive_key_items.Count, i = 0; i < k; i++) {
          ChartLayout.LegendLayout.Item primitiveChartKeyItemModel = primitive_key_items[i];
          if (!primitiveChartKeyItemModel.IsDeleted) {
            BoundsSource.LegendEntry c = new BoundsSource.LegendEntry(this);
            c.Bind(primitiveChartKeyItemModel);
            entries.Add(c);
          }
        }
      }

      /// <summary>
      /// Runs in three loops. The first measures each label's width and decides whether line keys
      /// are needed. The second re-measures the labels with wrapping inside the space left for text
      /// and records the tallest text and line. The third gives every entry its item, key and text
      /// rectangles at the origin and sums the widths that the Size pass uses.
      /// </summary>
      internal void Layout(RenderContext context)
      {
        ChartInfo chtModel = legend.ChartModel;
        LegendInfo chtLgd = chtModel.Legend;
        ChartDrawer win = legend.Parent;
        Canvas2 drctx = context.Canvas;
        RowOptions drm = context.RowOptions;
        ChartSource ppix = context.Source;

        this.wrapText = false;
        int max_key_width = 0;
        int padding = context.Padding;
        int padding2 = padding * 2;
        int num_items = this.Count;
        for (int i = 0; i < num_items; i++) {
          BoundsSource.LegendEntry c = entries[i];
          ChartLayout.LegendLayout.Item itm = c.Series;
          SpreadsheetGear.IFont ft = itm.TextFormat.Font;
          string txt = itm.Text;
          BoundsSource.LegendEntry.TextMeasure d = c.text;
          // Measured unconstrained first, so the widest label width can size the key when there
          // are no line keys.
          d.SetText(ft, txt, 0, TextLayoutFlags.WordWrap | TextLayoutFlags.NoClip);
          d.SetAlignment(SpreadsheetGear.HAlign.Left);
          int wdth_unpadded = (int)drctx.MeasureText(d);
          max_key_width = Math.Max(max_key_width, wdth_unpadded);
          LegendEntryKind legend_entry_type_1 = c.EntryKind;
          if (legend_entry_type_1 == LegendEntryKind.LineWithMarker || legend_entry_type_1 == LegendEntryKind.Line) {
            this.wrapText |= !itm.SeriesLayout.Format.IsLineHidden;
          }
        }

        int key_width;
        // Line keys get a fixed 20-point width. Otherwise the key is 75% of the widest label, so a
        // widest label of 80 pixels gives a key 60 wide.
        if (this.wrapText)
          key_width = ppix.PointsToPixels(20.0);
        else
          key_width = max_key_width * 75 / 100;

        int avail_x;
        int avail_y;
        if (chtLgd.IsDocked)
        {
          int legend_area_width = context.AvailableWidth;
          int legend_area_height = context.AvailableHeight;
          // A docked vertical legend may take 36% of the area's width, and a docked horizontal one
          // half its height, minus the key and padding on both sides.
          if (chtModel.IsLegendVertical)
          {
            avail_x = (legend_area_width * 36 / 100) - key_width - padding2;
            avail_y = legend_area_height - padding2;
          }
          else
          {
            avail_x = legend_area_width - key_width - padding2;
            avail_y = (legend_area_height * 50 / 100) - padding2;
          }
        }
        else
        {
          // A floating legend uses its own rectangle, converted to pixels, as the space for text.
          ShapeRectangle inset_px = win.GetLegendRectangle(chtLgd);
          win.ToPixels(ref inset_px);
          avail_x = (int)inset_px.Width - key_width - padding2;
          avail_y = (int)inset_px.Height - padding2;
        }

        // Clamped to at least 1 so text measurement never gets a zero or negative limit.
        avail_x = Math.Max(avail_x, 1);
        avail_y = Math.Max(avail_y, 1);

        int max_txt_hght = 0;
        int max_line_hght = 0;
        for (int i = 0; i < num_items; i++) {
          BoundsSource.LegendEntry.TextMeasure entry_text = entries[i].text;
          entry_text.Measure(drctx, drm, avail_x, avail_y);
          int hght = entry_text.Height;
          int txt_line_cnt = entry_text.LineCount;
          int line_hght;
          // The per-line height is the text height divided by the line count; text with no lines
          // counts as 0.
          if (txt_line_cnt > 0)
            line_hght = hght / txt_line_cnt;
          else
            line_hght = 0;
          max_txt_hght = Math.Max(max_txt_hght, hght);
          max_line_hght = Math.Max(max_line_hght, line_hght);
        }

        // When no label produced any height, the widest label width is used for both heights.
        if (max_txt_hght == 0) {
          max_txt_hght = max_key_width;
          max_line_hght = max_key_width;
        }

        int key_x = 0;
        int key_y = 0;
        int row_hght = max_txt_hght + padding2;
        int row_btm = key_y + row_hght;
        int cell_hght = max_line_hght;
        // Example without line keys: padding 4 and widest label 80 give key width 60 and inset 8.
        // The key spans x 12 to 72, the drawn square is 36 wide at x 25, and the text starts at
        // 64.
        int key_inset = max_key_width * 10 / 100;
        int key_lft = key_x + padding + key_inset;
        int key_top = key_y + padding;
        int key_rght = key_lft + key_width;
        int key_btm = key_top + cell_hght;
        CellRange key_rct = CellRange.FromLTRB(key_lft, key_top, key_rght, key_btm);
        int key_mrgn_x, key_mrgn_y, key_mrgn_wdth, key_mrgn_hght;
        // Line keys become a bar spanning the key's width and 45% of one text line's height. Other
        // keys become a square 60% of the key width. Both are centred vertically in the first
        // line, shifted one pixel down (and right for the square).
        if (this.wrapText) {
          key_mrgn_hght = cell_hght * 45 / 100;
          key_mrgn_y = key_top + (cell_hght - key_mrgn_hght) / 2 + 1;
          key_mrgn_x = key_lft;
          key_mrgn_wdth = key_width;
        }
        else
        {
          key_mrgn_wdth = key_mrgn_hght = (key_width * 60) / 100;
          key_mrgn_x = key_lft + (key_width - key_mrgn_wdth) / 2 + 1;
          key_mrgn_y = key_top + (cell_hght - key_mrgn_hght) / 2 + 1;
        }
        CellRange key_mrgn_rct = new CellRange(key_mrgn_x, key_mrgn_y, key_mrgn_wdth, key_mrgn_hght);

        // Text starts one inset back from the key's right edge, not after it.
        int txt_x = key_rght - key_inset;

        this.columnWidth = 0;
        this.rowHeight = row_hght;
        this.totalWidth = 0;
        for (int i = 0; i < num_items; i++) {
          BoundsSource.LegendEntry c1 = entries[i];
          BoundsSource.LegendEntry.TextMeasure e = c1.text;
          BoundsSource.LegendEntry.EntryPainter f = c1.painter;
          int txt_wdth = e.Width;
          int txt_hght = e.Height;
          // Each item's width is the key, its label and padding on both sides. All items share
          // height and origin, and the column width is the widest item.
          int widt = key_width + txt_wdth + padding2;
          int itm_x_nxt = key_x + widt;
          CellRange itm_rct = CellRange.FromLTRB(key_x, key_y, itm_x_nxt, row_btm);

          c1.SetBounds(itm_rct);

          f.SetRegions(key_rct, key_mrgn_rct);

          // Vertically center the text...
          int txt_y = key_y + padding;
          // Text shorter than one line is centred in that line; otherwise it starts at the top
          // padding.
          if (txt_hght < cell_hght)
            txt_y = key_top + ((cell_hght - txt_hght) / 2);

          e.Left = txt_x;
          e.Top = txt_y;

          this.columnWidth = Math.Max(this.columnWidth, widt);
          this.totalWidth += widt;
        }
      }

      /// <summary>
      /// Draws only entries whose rectangle overlaps the legend's own size at the origin, so rows
      /// placed beyond the legend's height are skipped.
      /// </summary>
      internal void Render(RenderContext context)
      {
        CellRange tst_rct = CellRange.Empty;
        tst_rct.Width = legend.Width;
        tst_rct.Height = legend.Height;

        for (int k = this.Count, i = 0; i < k; i++) {
          BoundsSource.LegendEntry c = entries[i];
          if (tst_rct.IntersectsWith(c.Bounds))
            c.Draw(context);
        }
      }

      /// <summary>
      /// Places each entry relative to the legend's origin; an empty list leaves nothing to place.
      /// </summary>
      internal void Arrange(LegendLayoutStyle style)
      {
        int num_items = this.Count;
        if (num_items == 0)
          return;

        #region Compute First Item(x, y)

        int x0 = 0;
        int y0 = 0;

        int x = x0;
        int y = y0;

        #endregion // Compute First Item(x, y)

        switch (style)
        {
          case LegendLayoutStyle.Horizontal:
            {
              // Entries sit side by side, each advancing by its own width.
              for (int i = 0; i < num_items; i++)
              {
                BoundsSource.LegendEntry legend_item = entries[i];
                legend_item.Move(x, y);
                x += legend_item.Width;
              }
            }
            break;

          case LegendLayoutStyle.Vertical:
            {
              for (int i = 0; i < num_items; i++)
              {
                BoundsSource.LegendEntry legend_item = entries[i];
                legend_item.Move(x, y);
                y += legend_item.Height;
              }
            }
            break;

          case LegendLayoutStyle.Wrapped:
            {
              #region LayoutStyle.LinearWrapped...

              // Steps by the common column width and starts a new row when the next x reaches the
              // legend width. Example: width 150 and column 50 place entries at 0, 50 and 100,
              // then wrap to 0 one row lower.
              int min_x = x0;
              int max_x = min_x + legend.Width;

              for (int i = 0; i < num_items; i++)
              {
                entries[i].Move(x, y);

                x += this.columnWidth;

                if (x >= max_x)
                {
                  // This item goes on the next row...
                  x = min_x;
                  y += this.rowHeight;
                }
              }

              #endregion // LayoutStyle.LinearWrapped...
            }
            break;

          case LegendLayoutStyle.Cluster:
            {
              #region LayoutStyle.Cluster...

              // Splits the legend into an equal grid and centres each entry in its cell. Example:
              // 200 by 90, column 60, row 20 and 5 entries give 3 columns and 2 rows. The cells
              // are 66 by 45 with offsets 3 and 12, so the entries sit at x 3, 69 and 135 with y
              // 12 and 57.
              int dim_l = legend.Width;
              int dim_bb = legend.Height;

              #region Compute num_cols_per_row and dim_l_scltd

              // This next section computes the column width/row height used for the legend items.
              int num_cols_per_row = dim_l / this.columnWidth;     // Cols Per Row
              // At least one column, and no more columns than entries, so the row count below is
              // never zero.
              num_cols_per_row = Math.Max(num_cols_per_row, 1);
              num_cols_per_row = Math.Min(num_items, num_cols_per_row);

              int num_rows = num_items / num_cols_per_row;

              if ((num_items % num_cols_per_row) > 0)
                num_rows++;

              // Scale the row width and column height...

              int dim_l_scltd = dim_l / num_cols_per_row;
              int dim_bb_scltd = dim_bb / num_rows;

              #endregion // Compute num_cols_per_row and dim_l_scltd

              #region Compute the offsets (min_x, min_y) of the legend items

              int min_x = x0 + ((dim_l_scltd - this.columnWidth) / 2);
              int min_y = y0 + ((dim_bb_scltd - this.rowHeight) / 2);

              const int minimum_value = 0;
              // Each entry's y is clamped between 0 and the legend height minus one row, so a row
              // never starts above or runs below the legend.
              int maximum_value = dim_bb - this.rowHeight;

              #endregion // Compute the offsets (min_x, min_y) of the legend items

              int colCnt = 0;

              // Size 'em...
              for (int i = 0; i < num_items; i++)
              {
                BoundsSource.LegendEntry legend_item = entries[i];
                int item_y = y + min_y;
                item_y = Math.Min(item_y, maximum_value);
                item_y = Math.Max(item_y, minimum_value);
                legend_item.Move(x + min_x, item_y);
                x += dim_l_scltd;

                colCnt++;
                if (colCnt == num_cols_per_row)
                {
                  x = x0;
                  y += dim_bb_scltd;
                  colCnt = 0;
                }
              }

              #endregion // LayoutStyle.Cluster...
            }
            break;
        }
      }
    }
  }
}
