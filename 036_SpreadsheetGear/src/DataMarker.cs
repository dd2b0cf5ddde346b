/*
 * Describes a single chart data marker and a per-series collection that records markers and draws
 * them. Configure fills a marker's centre, size, style, index and flags. Draw renders the marker's
 * shape with a given brush and pen. The collection is prepared by Reset, filled by Add and drawn
 * by Draw. Draw first strokes connecting lines between markers on line charts and then paints each
 * visible marker with a per-point format or the series default. Flags set by Reset and accumulated
 * by Add decide which of these steps run.
 */
using System;
using System.Collections.Generic;

/// <summary>Represents a data marker of a chart series.</summary>
internal struct DataMarker
{
  private int centerX;
  private int centerY;
  private int size;
  /// <summary>
  /// Passed in as the index argument to Configure and exposed through LineWidth; the collection
  /// uses it to look up per-point formats.
  /// </summary>
  private int pointIndex;
  private SpreadsheetGear.Charts.MarkerStyle style;
  private MarkerFlags flags;
  /// <summary>
  /// Default instance with every field zero; callers copy it and then call Configure.
  /// </summary>
  internal static readonly DataMarker Empty;

  internal int X
  {
    get { return centerX; }
  }

  internal int Y
  {
    get { return centerY; }
  }

  internal CellRange Bounds
  {
    get
    {
      // The rectangle is a square of side size centred on the marker; size 7 gives half 3, so it
      // spans centre minus 3 for 7 pixels.
      int mkrnsz_hlf = size / 2;
      return new CellRange(centerX - mkrnsz_hlf, centerY - mkrnsz_hlf, size, size);
    }
  }

  internal bool HasSize
  {
    get { return size > 0; }
  }

  internal bool HasStyle
  {
    get { return style != 0; }
  }

  internal bool HasFill
  {
    get { return (flags & MarkerFlags.Fill) != 0; }
  }

  internal bool HasLine
  {
    get { return (flags & MarkerFlags.Line) != 0; }
  }

  internal void SetHasLine(bool hasLine)
  {
    if (hasLine)
      flags |= MarkerFlags.Line;
    else
      flags &= ~MarkerFlags.Line;
  }

  internal bool IsVisible
  {
    // Visible only with a positive size and a non-zero style.
    get { return this.HasSize && this.HasStyle; }
  }

  internal CellPoint ToPoint
  {
    get { return new CellPoint(this.X, this.Y); }
  }

  internal int LineWidth
  {
    get { return pointIndex; }
  }

  internal void Draw(Canvas2 canvas, Brush2 fill, CellBorderInfo line)
  {
    // Half-size is truncated, so odd sizes lose a pixel on the right and bottom for shapes built
    // from it.
    int mkrnsz_hlf = size / 2;
    SpreadsheetGear.Charts.MarkerStyle mkrsty = style;

    switch (mkrsty)
    {
      default:
        return;

      #region MarkerStyle.Circle

      case SpreadsheetGear.Charts.MarkerStyle.Circle:
        {
          int l1 = centerX - mkrnsz_hlf;
          int t1 = centerY - mkrnsz_hlf;
          canvas.DrawEllipse(fill, line, l1, t1, size, size);
        }
        break;
      #endregion // MarkerStyle.Circle

      #region MarkerStyle.Diamond

      case SpreadsheetGear.Charts.MarkerStyle.Diamond:
        {
          int left = centerX - mkrnsz_hlf;
          int top = centerY - mkrnsz_hlf;
          int rght = centerX + mkrnsz_hlf;
          int btm = centerY + mkrnsz_hlf;

          CellPoint[] vs = new CellPoint[4];
          vs[0].X = left; vs[0].Y = centerY;
          vs[1].X = centerX; vs[1].Y = top;
          vs[2].X = rght; vs[2].Y = centerY;
          vs[3].X = centerX; vs[3].Y = btm;

          canvas.DrawPolygon(fill, line, vs, 0, vs.Length);
        }
        break;
      #endregion // MarkerStyle.Diamond

      #region MarkerStyle.Triangle

      case SpreadsheetGear.Charts.MarkerStyle.Triangle:
        {
          // Forces an odd half-size, so a half of 4 becomes 5 while a half of 3 stays 3.
          mkrnsz_hlf |= 0x01;

          int left = centerX - mkrnsz_hlf;
          int top = centerY - mkrnsz_hlf;
          int rght = centerX + mkrnsz_hlf;
          int btm = centerY + mkrnsz_hlf;

          CellPoint[] vs = new CellPoint[3];
          // Base runs along the bottom edge and the apex is at the top centre.
          vs[0].X = left; vs[0].Y = btm;
          vs[1].X = centerX; vs[1].Y = top;
          vs[2].X = rght; vs[2].Y = btm;

          canvas.DrawPolygon(fill, line, vs, 0, vs.Length);
        }
        break;
      #endregion // MarkerStyle.Triangle

      #region MarkerStyle.{X|Star|Plus}

      case SpreadsheetGear.Charts.MarkerStyle.X:
      case SpreadsheetGear.Charts.MarkerStyle.Star:
      case SpreadsheetGear.Charts.MarkerStyle.Plus:
        {
          int mkrnsz_lft = centerX - mkrnsz_hlf;
          int mkrnsz_top = centerY - mkrnsz_hlf;
          int mkrnsz_rght = centerX + mkrnsz_hlf;
          int mkrnsz_btm = centerY + mkrnsz_hlf;

          // Only these three styles check for a null brush or pen; the fill box is grown by 2
          // pixels on each side around the strokes.
          if (fill != null)
          {
            CellRange mkrdst_fll_drrct = CellRange.FromLTRB(mkrnsz_lft, mkrnsz_top, mkrnsz_rght, mkrnsz_btm);
            mkrdst_fll_drrct.Inflate(2, 2);
            canvas.FillRectangle(fill, mkrdst_fll_drrct);
          }

          if (line != null)
          {
            bool is_x = style == SpreadsheetGear.Charts.MarkerStyle.X;
            bool is_plus = style == SpreadsheetGear.Charts.MarkerStyle.Plus;

            bool is_star = style == SpreadsheetGear.Charts.MarkerStyle.Star;
            // X draws both diagonals, Plus the vertical and horizontal centre lines, and Star both
            // pairs.
            if (is_x || is_star)
            {
              canvas.DrawLine(line, mkrnsz_lft, mkrnsz_top, mkrnsz_rght, mkrnsz_btm);
              canvas.DrawLine(line, mkrnsz_lft, mkrnsz_btm, mkrnsz_rght, mkrnsz_top);
            }

            if (is_plus || is_star)
            {
              canvas.DrawLine(line, centerX, mkrnsz_top, centerX, mkrnsz_btm);
              canvas.DrawLine(line, mkrnsz_lft, centerY, mkrnsz_rght, centerY);
            }
          }
        }
        break;
      #endregion // MarkerStyle.{X|Star|Plus}

      #region MarkerStyle.Dash
      case SpreadsheetGear.Charts.MarkerStyle.Dash:
        {
          // A flat bar centred on the point; size 9 gives 10 by 2.
          int widt = size + 1;
          int hght = Math.Max(2, size / 4);
          int l = centerX - (widt / 2);
          int t = centerY - (hght / 2);
          canvas.FillAndDrawRectangle(fill, line, l, t, widt, hght);
        }
        break;
      #endregion // MarkerStyle.Dash

      #region MarkerStyle.Dot
      case SpreadsheetGear.Charts.MarkerStyle.Dot:
        {
          // Starts at the centre x and extends only to the right; size 9 gives 5 by 2.
          int widt = (size + 1) / 2;
          int hght = Math.Max(2, size / 5);
          int l = centerX;
          int t = centerY - (hght / 2);
          canvas.FillAndDrawRectangle(fill, line, l, t, widt, hght);
        }
        break;
      #endregion // MarkerStyle.Dot

      #region MarkerStyle.Square

      case SpreadsheetGear.Charts.MarkerStyle.Square:
        {
          int mkrnsz_lft = centerX - mkrnsz_hlf;
          int mkrnsz_top = centerY - mkrnsz_hlf;
          canvas.FillAndDrawRectangle(fill, line, mkrnsz_lft, mkrnsz_top, size, size);
        }
        break;
      #endregion // MarkerStyle.Square

      #region MarkerStyle.{Automatic|None}...

      case SpreadsheetGear.Charts.MarkerStyle.Automatic:
      case SpreadsheetGear.Charts.MarkerStyle.None:
        break;
      #endregion // MarkerStyle.{Automatic|None}...
    }
  }

  /// <summary>
  /// Overwrites every field, so a marker copied from Empty carries no leftover state.
  /// </summary>
  internal void Configure(int x, int y, int markerSize, SpreadsheetGear.Charts.MarkerStyle markerStyle, int index, MarkerFlags markerFlags)
  {
    centerX = x;
    centerY = y;
    size = markerSize;
    style = markerStyle;
    pointIndex = index;
    flags = markerFlags;
  }

  /// <summary>Holds and draws the data markers of a series.</summary>
  internal class DataMarkerCollection
  {
    private readonly SeriesRenderer.CategoryRenderer renderer;
    private readonly System.Collections.Generic.List<DataMarker> markers;
    /// <summary>
    /// Fill and LineFormat come only from Reset; Line and VisibleMarker accumulate from Add until
    /// the next Reset.
    /// </summary>
    private MarkerCollectionFlags flags;

    internal DataMarkerCollection(SeriesRenderer.CategoryRenderer renderer)
    {
      this.renderer = renderer;
      markers = new System.Collections.Generic.List<DataMarker>();
    }

    internal DataMarker this[int index]
    {
      get { return markers[index]; }
    }

    internal int Count
    {
      get { return markers.Count; }
    }

    internal bool HasFill
    {
      get { return (flags & MarkerCollectionFlags.Fill) != 0; }
    }

    internal bool HasLine
    {
      get { return (flags & MarkerCollectionFlags.Line) != 0; }
    }

    internal bool HasVisibleMarker
    {
      get { return (flags & MarkerCollectionFlags.VisibleMarker) != 0; }
    }

    internal bool HasLineFormat
    {
      get { return (flags & MarkerCollectionFlags.LineFormat) != 0; }
    }

    internal void Add(int x, int y, int markerSize, SpreadsheetGear.Charts.MarkerStyle markerStyle, int index, MarkerFlags markerFlags)
    {
      DataMarker drmkr = DataMarker.Empty;
      drmkr.Configure(x, y, markerSize, markerStyle, index, markerFlags);

      // The first marker never carries the Line flag, so in Draw it takes the branch that flushes
      // the still-empty point list and starts a polyline.
      if (this.Count == 0)
        drmkr.SetHasLine(false);

      if (drmkr.HasLine)
        flags |= MarkerCollectionFlags.Line;
      if (drmkr.IsVisible)
        flags |= MarkerCollectionFlags.VisibleMarker;

      markers.Add(drmkr);
    }

    internal void Clear()
    {
      markers.Clear();
    }

    /// <summary>
    /// Connecting lines are drawn before markers so markers paint over them. Lines need a line
    /// chart, at least two markers and at least one marker with the Line flag. Markers need at
    /// least one visible marker; hidden ones are skipped.
    /// </summary>
    internal void Draw(RenderContext context)
    {
      bool is_line_chart = context.ChartKind == ChartGroupKind.Line;
      Canvas2 drctx = context.Canvas;
      int num_mrkrs = this.Count;
      SeriesAccessor.GroupAccessor.SeriesEntry.PointAccessor lyt = renderer.CurrentSeries.Points;
      SeriesLayout mdl = lyt.Series;
      SpreadsheetGear.Charts.IChartFormat defaultChtft = lyt.DefaultFormat;
      SpreadsheetGear.Shapes.ILineFormat default_drln = defaultChtft.Line;
      CellBorderInfo df_mrk_brdr_dping = context.CreatePen(default_drln, 1584f, LineCapStyle.Round, LineJoinStyle.Round);
      // Express lines connecting the markers are drawn first, so they appear behind the markers.
      if ((this.HasLine & is_line_chart) && (num_mrkrs > 1))
      {
        System.Collections.Generic.List<CellPoint> ctrPnts = context.GetPointList(0, num_mrkrs);
        LinePaths.Builder mnr_pths = context.PathBuilder;

        // Passed to SetPen alongside each pen, depending on the LineFormat flag from Reset.
        float mnr_pths_szm = this.HasLineFormat ? 0.5f : 0f;

        // Each marker with the Line flag sets the pen (its own point format if there is one,
        // otherwise the series default) and extends the current run. A marker without it flushes
        // the run as a polyline and starts a new one. For markers A, B+, C+, D, E+ that gives the
        // polylines A-B-C and D-E.
        for (int i = 0; i < num_mrkrs; i++)
        {
          DataMarker pcm = this[i];

          if (pcm.HasLine)
          {
            CellBorderInfo expDping;
            SpreadsheetGear.Charts.IChartFormat mkr_cht_ft = lyt.GetPointFormat(pcm.LineWidth, false, true, false);
            if (mkr_cht_ft != null)
            {
              SpreadsheetGear.Shapes.ILineFormat mkr_line_drln = mkr_cht_ft.Line;
              expDping = context.CreatePen(mkr_line_drln, 1584f, LineCapStyle.Round, LineJoinStyle.Round);
            }
            else
              expDping = df_mrk_brdr_dping;

            mnr_pths.SetPen(expDping, mnr_pths_szm);
          }
          else
          {
            mnr_pths.AddPolyline(ctrPnts);

            ctrPnts.Clear();
          }

          // Add this one...
          ctrPnts.Add(pcm.ToPoint);
        }

        // Draw any remaining...
        mnr_pths.AddPolyline(ctrPnts);

        mnr_pths.Draw(drctx, context.Settings.AntiAlias);
      }

      if (this.HasVisibleMarker && (num_mrkrs > 0))
      {
        // With the Fill flag set, non-line charts draw no markers at all. Line charts look up each
        // point's fill and line by its index, falling back to the series default format.
        if (this.HasFill)
        {
          if (!is_line_chart)
            return;

          SpreadsheetGear.Shapes.IFillFormat drfll = defaultChtft.Fill;
          for (int i = 0; i < num_mrkrs; i++)
          {
            DataMarker pcm = this[i];
            if (pcm.IsVisible)
            {
              SpreadsheetGear.Shapes.IFillFormat mkr_fll_drfll;
              SpreadsheetGear.Shapes.ILineFormat mkr_line_drln;
              SpreadsheetGear.Charts.IChartFormat mkr_cht_ft = lyt.GetPointFormat(pcm.LineWidth, true, false, false);
              if (mkr_cht_ft != null)
              {
                mkr_fll_drfll = mkr_cht_ft.Fill;
                mkr_line_drln = mkr_cht_ft.Line;
              }
              else
              {
                mkr_fll_drfll = drfll;
                mkr_line_drln = default_drln;
              }

              Brush2 mkr_fll_dbsh = context.CreateBrush(mkr_fll_drfll, pcm.Bounds, false, false, pcm.HasFill);
              CellBorderInfo mkr_box_dping = context.CreatePen(mkr_line_drln);

              pcm.Draw(drctx, mkr_fll_dbsh, mkr_box_dping);
            }
          }
        }
        else
        {
          // Continues only for a line chart with a default pen, or for another chart kind whose
          // default pen is null.
          if (is_line_chart ? (df_mrk_brdr_dping == null) : (df_mrk_brdr_dping != null))
            return;

          // BeginMarkers and EndMarkers bracket the marker loop. Formats come from the series
          // marker, overridden by a per-point series found for the marker's index.
          context.BeginMarkers();

          FormatLayout lgndMdl = mdl.Marker.Format;
          SpreadsheetGear.Shapes.IFillFormat drfll = ((SpreadsheetGear.Charts.IChartFormat)lgndMdl).Fill;
          SpreadsheetGear.Shapes.ILineFormat drln = ((SpreadsheetGear.Charts.IChartFormat)lgndMdl).Line;

          for (int i = 0; i < num_mrkrs; i++)
          {
            DataMarker pcm = this[i];
            if (pcm.IsVisible)
            {
              SpreadsheetGear.Shapes.IFillFormat mkr_fll_drfll;
              SpreadsheetGear.Shapes.ILineFormat mkr_line_drln;

              SeriesLayout smk_mdl = lyt.GetPointSeries(pcm.LineWidth, false, true, true);
              if (smk_mdl != null)
              {
                FormatLayout lgnd_mdl = smk_mdl.Marker.Format;
                mkr_fll_drfll = ((SpreadsheetGear.Charts.IChartFormat)lgnd_mdl).Fill;
                mkr_line_drln = ((SpreadsheetGear.Charts.IChartFormat)lgnd_mdl).Line;
              }
              else
              {
                mkr_fll_drfll = drfll;
                mkr_line_drln = drln;
              }

              Brush2 mkr_fll_dbsh = context.CreateBrush(mkr_fll_drfll, pcm.Bounds, false, false, pcm.HasFill);
              CellBorderInfo mkr_box_dping = context.CreatePen(mkr_line_drln);

              pcm.Draw(drctx, mkr_fll_dbsh, mkr_box_dping);
            }
          }

          context.EndMarkers(0, 0);
        }
      }
    }

    internal void Reset(int capacity, bool hasFill, bool hasLineFormat)
    {
      // Markers are cleared before the capacity is set, because List<T> throws when Capacity is
      // set below Count. The flags restart from the two arguments only.
      this.Clear();

      markers.Capacity = capacity;
      flags = MarkerCollectionFlags.None;

      if (hasFill)
        flags |= MarkerCollectionFlags.Fill;
      if (hasLineFormat)
        flags |= MarkerCollectionFlags.LineFormat;
    }
  }
}
