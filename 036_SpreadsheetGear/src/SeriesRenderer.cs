/*
 * Turns each series of a chart group into pixel geometry and draws it in layers.
 * SeriesCollection2.Build asks its owner for one SeriesRenderer per series, or for the first
 * series only with two chart type groups, and calls Initialize on it, which sets the series and
 * may build error-bar and series-line collections. SeriesCollection2.Render then runs each
 * renderer's RenderPlot, which resets the per-pass collections and fills them with shapes,
 * markers, slices, label placements and error-bar segments, and then lays out series lines.
 * SeriesCollection2.RenderLayer sets a layer on the context and has every renderer draw only the
 * part that belongs to that layer. RenderPlot must therefore run before the layer passes, and the
 * collections keep their contents between the two.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// Base class for per-series renderers. It holds the series being drawn and its label, error-bar
/// and series-line collections, and it answers chart, plot-area and format lookups by delegating to
/// the owning SeriesCollection2.
/// </summary>
internal abstract class SeriesRenderer
{
	#region Private Instance Fields

	/// <summary>
	/// Owning collection. Every chart, owner, axis-format and series-data lookup goes through it,
	/// so a renderer cannot be used apart from its collection.
	/// </summary>
	private readonly SeriesRenderer.SeriesCollection2 _collection;

	/// <summary>
	/// Created in the constructor, so unlike the two collections below it is never null.
	/// </summary>
	private readonly SeriesRenderer.DataLabel.DataLabelCollection _dataLabels;

	/// <summary>
	/// Stays null unless series.jce() is true when Initialize runs. Callers test it with
	/// HasErrorBars before touching it.
	/// </summary>
	private SeriesRenderer.ErrorBar.ErrorBarCollection _errorBars;

	/// <summary>
	/// Stays null unless series.jcf() is true when Initialize runs. Callers test it with
	/// HasSeriesLines.
	/// </summary>
	private SeriesRenderer.SeriesLine.SeriesLineCollection _seriesLines;

	/// <summary>
	/// Assigned only by Initialize. GetPoints, GetSeriesAccessor, GetSeriesGroup and
	/// GetPointFormats all dereference it, so they need Initialize to have run first.
	/// </summary>
	private ᠱ.ᜃ _series;

	#endregion

	#region Internal Abstract Methods

	/// <summary>
	/// Computes this series' geometry for the current pass and fills the renderer's collections.
	/// Render calls it before series lines are laid out.
	/// </summary>
	internal abstract void RenderPlot(bvg context);

	/// <summary>
	/// RenderLayer calls this for both layer ᩔ.ᜃ and layer ᩔ.ᜄ. The drawing subclasses return on ᜄ
	/// and unless the context style is ᩐ.ᜁ.
	/// </summary>
	internal abstract void RenderOverlay(bvg context);

	#endregion

	#region Internal Constructors

	internal SeriesRenderer(SeriesRenderer.SeriesCollection2 collection)
	{
		this._collection = collection;
		// The collection receives this renderer so it can reach point formats and the drawer
		// through it.
		this._dataLabels = new SeriesRenderer.DataLabel.DataLabelCollection(this);
	}

	#endregion

	#region Internal Methods

	internal aqn GetChart()
	{
		return this._collection.GetChart();
	}

	internal bvn GetPlotArea()
	{
		return this._collection.GetOwner();
	}

	/// <summary>
	/// The ChartDrawer comes from the series data's ᜄ(). The label collection and series-line
	/// collection both use it as their drawer.
	/// </summary>
	internal ChartDrawer GetSeriesFormat()
	{
		return this.GetSeriesData().ᜄ();
	}

	internal ᠱ.atc GetAxisFormat()
	{
		return this._collection.GetAxisFormat();
	}

	internal SeriesAccessor.aui GetSeriesGroup()
	{
		return this.GetSeriesAccessor().ᜊ();
	}

	internal SeriesRenderer.DataLabel.DataLabelCollection GetDataLabels()
	{
		return this._dataLabels;
	}

	/// <summary>
	/// True only when the chart's blank mode is exactly NotPlotted. IsZeroBlanks below tests for
	/// Zero the same way, so both are false for any other mode.
	/// </summary>
	internal bool IsNotPlotted()
	{
		return this.GetChart().ᜐ() == SpreadsheetGear.Charts.DisplayBlanksAs.NotPlotted;
	}

	internal bool IsZeroBlanks()
	{
		return this.GetChart().ᜐ() == SpreadsheetGear.Charts.DisplayBlanksAs.Zero;
	}

	internal SeriesRenderer.ErrorBar.ErrorBarCollection GetErrorBars()
	{
		return this._errorBars;
	}

	internal bvj GetSeriesData()
	{
		return this._collection.GetSeriesData();
	}

	internal ᠹ.aug GetPoints()
	{
		return this.GetSeries().ᜐ();
	}

	internal SeriesAccessor.aui.auj.auk GetPointFormats()
	{
		return this.GetSeriesGroup().ᜏ();
	}

	internal int GetSeriesCount()
	{
		return this._collection.GetCount();
	}

	internal SeriesAccessor GetSeriesAccessor()
	{
		return this.GetSeries().ᜑ();
	}

	internal ᠱ.ᜃ GetSeries()
	{
		return this._series;
	}

	internal SeriesRenderer.SeriesLine.SeriesLineCollection GetSeriesLines()
	{
		return this._seriesLines;
	}

	internal bool HasErrorBars()
	{
		return this._errorBars != null;
	}

	internal bool HasSeriesLines()
	{
		return this._seriesLines != null;
	}

	/// <summary>
	/// Identity in the base class. BarRenderer overrides it to return the centre of this series'
	/// bar, and SeriesLine calls it to shift categories and to place its label.
	/// </summary>
	internal virtual double AdjustValue(double value)
	{
		return value;
	}

	#endregion

	#region Private Methods

	/// <summary>
	/// Called by SeriesCollection2.Build immediately after the renderer is obtained. _series is
	/// assigned first because both collection Build methods read the series back through
	/// GetSeries().
	/// </summary>
	private void Initialize(ᠱ.ᜃ series)
	{
		this._series = series;
		if (series.jce())
		{
			this._errorBars = new SeriesRenderer.ErrorBar.ErrorBarCollection(this);
			this._errorBars.Build();
		}
		if (series.jcf())
		{
			this._seriesLines = new SeriesRenderer.SeriesLine.SeriesLineCollection(this);
			this._seriesLines.Build();
		}
	}

	/// <summary>
	/// Series lines are laid out only after RenderPlot. Their layout can call AdjustValue, and for
	/// bars that depends on the widths and indices RenderPlot has just stored.
	/// </summary>
	private void Render(bvg context)
	{
		this.RenderPlot(context);
		if (this.HasSeriesLines())
		{
			this._seriesLines.Layout(context);
		}
	}

	/// <summary>
	/// Callers must check HasErrorBars first, because _errorBars is null for series without error
	/// bars.
	/// </summary>
	private void AddErrorBarPoint(bvg context, int pointIndex, int x, int y)
	{
		this._errorBars.AddPoint(context, pointIndex, x, y);
	}

	/// <summary>
	/// Draws the part of this series that belongs to the layer the context reports through ᜡ(),
	/// which SeriesCollection2.RenderLayer has just set. Layers ᩔ.ᜁ and ᩔ.ᜂ both reach every error
	/// bar, and each bar then filters on its own layer. Layers not listed draw nothing.
	/// </summary>
	private void RenderLayer(bvg context)
	{
		switch (context.ᜡ())
		{
			default:
				break;
			case ᩔ.ᜀ:
				this.GetDataLabels().Render(context);
				break;
			case ᩔ.ᜁ:
			case ᩔ.ᜂ:
				if (this.HasErrorBars())
				{
					this._errorBars.Render(context);
				}
				break;
			case ᩔ.ᜃ:
			case ᩔ.ᜄ:
				this.RenderOverlay(context);
				break;
			case ᩔ.ᜅ:
				if (this.HasSeriesLines())
				{
					this._seriesLines.RenderLines(context);
				}
				break;
			case ᩔ.ᜆ:
				if (this.HasSeriesLines())
				{
					this._seriesLines.RenderLabels(context);
				}
				break;
		}
	}

	/// <summary>
	/// Used by renderers that build no geometry. For every point format that has an enabled label
	/// (ᜁ() true), it makes the same ᜏ().ᜩ() call that CreateLabel makes before building a label.
	/// Null entries are skipped.
	/// </summary>
	private void UpdateLabelFormats()
	{
		System.Collections.Generic.List<SeriesAccessor.aui.auj> list = this.GetPointFormats().jla();
		for (int count = list.Count, i = 0; i < count; i++)
		{
			if (list[i] != null)
			{
				SeriesAccessor.aum label = list[i].jkb();
				if (label != null && label.ᜁ())
				{
					label.ᜏ().ᜩ();
				}
			}
		}
	}

	#endregion

	#region Internal Nested Types

	/// <summary>
	/// Abstract grouping base with no members of its own beyond the constructor.
	/// </summary>
	internal abstract class CategoryRenderer : SeriesRenderer
	{
		internal CategoryRenderer(SeriesRenderer.SeriesCollection2 collection) : base(collection)
		{
		}

		#region Internal Nested Types

		/// <summary>
		/// Draws columns as runs of top and base points. A point that is not taken ends the current
		/// run, so a gap splits the shape.
		/// </summary>
		internal class ColumnRenderer : SeriesRenderer.CategoryRenderer
		{
			/// <summary>
			/// Receives the finished runs. RenderOverlay draws it.
			/// </summary>
			private ᩀ.btx _shapes;

			internal ColumnRenderer(SeriesRenderer.SeriesCollection2 collection) : base(collection)
			{
				this._shapes = new ᩀ.btx(this);
			}

			internal ᩀ.btx GetShapes()
			{
				return this._shapes;
			}

			internal override void RenderPlot(bvg context)
			{
				aqn chart = this.GetChart();
				ᩂ categoryAxis = context.ᜀ(SpreadsheetGear.Charts.AxisType.Category);
				ᩂ valueAxis = context.ᜀ(SpreadsheetGear.Charts.AxisType.Value);
				ᠹ.aug points = this.GetPoints();
				bool zeroBlanks = this.IsZeroBlanks();
				bool baseOption = chart.ᜠ();
				bool hasErrorBars = this.HasErrorBars();
				bool wholeUnits = categoryAxis.ᜪ();
				double baseValue = valueAxis.ᜀ(baseOption);
				int count = points.ᜀ();
				// The loop bound and all capacities come from categoryAxis.ᜇ applied to the raw
				// point count, not from the raw count itself.
				count = categoryAxis.ᜇ(count);
				// Two point lists are taken from the context, slot 0 for tops and slot 1 for
				// bases. They are cleared after every flush, so each run starts empty.
				System.Collections.Generic.List<CellPoint> tops = context.ᜁ(0, count);
				System.Collections.Generic.List<CellPoint> bases = context.ᜁ(1, count);
				this._shapes.ᜁ(1);
				this._dataLabels.Reset(count);
				if (hasErrorBars)
				{
					this._errorBars.Reset(count);
				}
				// The int.MinValue sentinels ensure the first taken point can never count as a
				// duplicate of the one before it.
				int lastX = int.MinValue;
				int lastY = int.MinValue;
				int lastBaseY = int.MinValue;
				for (int i = 0; i < count; i++)
				{
					ᠹ point = points.ᜀ(i);
					// When wholeUnits is true, any point whose ᜆ() is nonzero when cast to int
					// falls through to the flush below and breaks the run.
					if (!wholeUnits || (int)point.ᜆ() == 0)
					{
						// Uses the non-short-circuit |, so a point is taken when ᜃ() is true or
						// the chart shows blanks as zero.
						if (point.ᜃ() | zeroBlanks)
						{
							double category = point.ᜈ();
							double value = point.ᜌ();
							// The column base is the point's own ᜎ() when ᜄ() is true. Otherwise
							// it is the axis base value computed above.
							double valueBase = point.ᜄ() ? point.ᜎ() : baseValue;
							int x = categoryAxis.ᜂ(category);
							int y = valueAxis.ᜂ(value);
							int baseY = valueAxis.ᜂ(valueBase);
							// A point that lands on exactly the same three pixels as the previous
							// taken point is skipped entirely, together with its error bar and
							// label. Close categories at coarse zoom can map to one x this way.
							if (lastX == x && lastY == y && lastBaseY == baseY)
							{
								continue;
							}
							tops.Add(new CellPoint(x, y));
							bases.Add(new CellPoint(x, baseY));
							lastX = x;
							lastY = y;
							lastBaseY = baseY;
							if (hasErrorBars)
							{
								this.AddErrorBarPoint(context, i, x, y);
							}
							// A point that is kept in the shape only gets a label when ᜃ() or ᜀ()
							// is true.
							if (!point.ᜃ() && !point.ᜀ())
							{
								continue;
							}
							SeriesRenderer.DataLabel label = this._dataLabels.CreateLabel(context, point);
							if (label == null)
							{
								continue;
							}
							int width = label.ᝣ();
							int height = label.cpi();
							int centerX = x;
							// The label is centred midway between top and base. Example: y 40 and
							// baseY 100 give centerY 70. A label 30 wide and 12 tall then starts
							// at x - 15 and at y 64.
							int centerY = (y + baseY) / 2;
							int labelX = centerX - width / 2;
							int labelY = centerY - height / 2;
							this._dataLabels.Add(label, labelX, labelY);
							continue;
						}
					}
					// Reached only when the point was not taken. The current run goes to _shapes
					// and a new run begins.
					this._shapes.ᜀ(tops, bases);
					tops.Clear();
					bases.Clear();
				}
				// Flushes the last run, which no gap has closed.
				this._shapes.ᜀ(tops, bases);
			}

			/// <summary>
			/// Draws the shapes only on layer ᩔ.ᜃ and only when the context style is ᩐ.ᜁ.
			/// </summary>
			internal override void RenderOverlay(bvg context)
			{
				if (context.ᜡ() == ᩔ.ᜄ)
				{
					return;
				}
				ᩐ style = context.nyj();
				if (style != ᩐ.ᜁ)
				{
					return;
				}
				this._shapes.ᜀ(context);
			}
		}

		/// <summary>
		/// Draws one rectangle per point. Each bar sits in a slice of its category slot, chosen by
		/// this series' index among the renderers.
		/// </summary>
		internal class BarRenderer : SeriesRenderer.CategoryRenderer
		{
			private readonly ᩃ.buu _bars;

			/// <summary>
			/// This field and the five below are set on every RenderPlot. GetBarBounds and
			/// AdjustValue read them, so both give stale or default results before the first
			/// RenderPlot.
			/// </summary>
			private int _seriesCount;

			private int _seriesIndex;

			private double _gapWidth;

			private double _overlap;

			private double _barWidth;

			private double _halfGap;

			private double _overlapWidth;

			internal BarRenderer(SeriesRenderer.SeriesCollection2 collection) : base(collection)
			{
				this._bars = new ᩃ.buu(this);
			}

			internal ᩃ.buu GetBars()
			{
				return this._bars;
			}

			/// <summary>
			/// For one series the bar is already centred on the category: its start plus half its
			/// width works out to the category value. The bounds are therefore only computed when
			/// there are several series.
			/// </summary>
			internal override double AdjustValue(double value)
			{
				if (this._seriesCount > 1)
				{
					double start;
					double end;
					this.GetBarBounds(value, out start, out end);
					value = (start + end) / 2.0;
				}
				return value;
			}

			internal override void RenderPlot(bvg context)
			{
				aqn chart = this.GetChart();
				ᩂ categoryAxis = context.ᜀ(SpreadsheetGear.Charts.AxisType.Category);
				ᩂ valueAxis = context.ᜀ(SpreadsheetGear.Charts.AxisType.Value);
				ᠹ.aug points = this.GetPoints();
				bool zeroBlanks = this.IsZeroBlanks();
				bool baseOption = chart.ᜠ();
				bool horizontal = chart.ᜣ();
				bool categoryReversed = categoryAxis.ᜮ();
				bool valueReversed = valueAxis.ᜮ();
				bool hasErrorBars = this.HasErrorBars();
				double baseValue = valueAxis.ᜀ(baseOption);
				this._seriesCount = this.GetSeriesCount();
				this._seriesIndex = this.GetSeries().jcc();
				// Percentages become fractions. Overlap is negated, so a positive Overlap shrinks
				// the total width the bars need.
				this._gapWidth = chart.GapWidth / 100.0;
				this._overlap = -this.GetChart().Overlap / 100.0;
				double seriesCount = this._seriesCount;
				double gapWidth = this._gapWidth;
				// Example with 3 series, GapWidth 150 and Overlap 0: totalWidth is 4.5, barWidth
				// is about 0.222 and halfGap about 0.167, so three bars plus two half gaps fill
				// one category unit. With Overlap 50 instead, totalWidth is 3.5 and barWidth about
				// 0.286, and each next bar starts about 0.143 later.
				double totalOverlap = this._overlap * (this._seriesCount - 1);
				double totalWidth = seriesCount + gapWidth + totalOverlap;
				this._barWidth = 1.0 / totalWidth;
				this._halfGap = this._gapWidth * this._barWidth / 2.0;
				this._overlapWidth = this._overlap * this._barWidth;
				int count = points.ᜀ();
				count = categoryAxis.ᜇ(count);
				this._bars.ᜁ(count);
				this._dataLabels.Reset(count);
				if (hasErrorBars)
				{
					this._errorBars.Reset(count);
				}
				int labelOffset = context.ᜏ();
				for (int i = 0; i < count; i++)
				{
					ᠹ point = points.ᜀ(i);
					// & binds tighter than ||. A point is taken when ᜃ() is true, or when ᜀ() is
					// true and blanks show as zero.
					if (point.ᜃ() || point.ᜀ() & zeroBlanks)
					{
						double category = point.ᜈ();
						double value = point.ᜌ();
						double valueBase = point.ᜄ() ? point.ᜎ() : baseValue;
						double start;
						double end;
						this.GetBarBounds(category, out start, out end);
						int startPixel = categoryAxis.ᜂ(start);
						int endPixel = categoryAxis.ᜂ(end);
						int valuePixel = valueAxis.ᜂ(value);
						int basePixel = valueAxis.ᜂ(valueBase);
						// Keeps a bar at least one pixel across when its start and end round to
						// the same pixel.
						if (startPixel == endPixel)
						{
							endPixel++;
						}
						int x1;
						int x2;
						int y1;
						int y2;
						// In horizontal charts the value runs along x and the category along y, so
						// the coordinates swap.
						if (horizontal)
						{
							x1 = valuePixel;
							x2 = basePixel;
							y1 = startPixel;
							y2 = endPixel;
						}
						else
						{
							x1 = startPixel;
							x2 = endPixel;
							y1 = valuePixel;
							y2 = basePixel;
						}
						int left = Math.Min(x1, x2);
						int top = Math.Min(y1, y2);
						int width = cr.ᜀ(x2 - x1);
						int height = cr.ᜀ(y2 - y1);
						this._bars.ᜀ(left, top, width, height, i);
						if (hasErrorBars)
						{
							// The error bar is anchored at the bar's category centre and at its
							// value end.
							this.AddErrorBarPoint(context, i, (startPixel + endPixel) / 2, valuePixel);
						}
						SeriesRenderer.DataLabel label = this._dataLabels.CreateLabel(context, point);
						if (label == null)
						{
							continue;
						}
						SpreadsheetGear.Charts.DataLabelPosition position = label.GetPosition();
						int labelWidth = label.ᝣ();
						int labelHeight = label.cpi();
						int centerX = left + width / 2;
						int centerY = top + height / 2;
						int labelX = centerX - labelWidth / 2;
						int labelY = centerY - labelHeight / 2;
						// Defaults to the value halfway along the bar. It is only used for the
						// visibility test before the label is added.
						double anchorValue = valueBase + (value - valueBase) / 2.0;
						bool flipX;
						bool flipY;
						if (position != SpreadsheetGear.Charts.DataLabelPosition.Center)
						{
							int edge = 0;
							// before is true when the bar runs toward lower values on an
							// unreversed axis, or toward higher values on a reversed one. It
							// decides which side of the edge the label goes.
							bool before = valueReversed ? (value >= valueBase) : (value < valueBase);
							switch (position)
							{
								case SpreadsheetGear.Charts.DataLabelPosition.InsideBase:
									edge = basePixel;
									anchorValue = Math.Min(value, valueBase);
									break;
								// InsideEnd flips before so the label sits on the inner side of
								// the bar's end rather than beyond it.
								case SpreadsheetGear.Charts.DataLabelPosition.InsideEnd:
									edge = valuePixel;
									anchorValue = value;
									before = !before;
									break;
								case SpreadsheetGear.Charts.DataLabelPosition.OutsideEnd:
									edge = valuePixel;
									anchorValue = value;
									break;
							}
							// Example for a vertical bar with its end at y 40, offset 3 and label
							// height 12. OutsideEnd with before false gives labelY = 40 - 3 - 12 =
							// 25, just above the end. With before true it gives 43, just below.
							if (horizontal)
							{
								if (before)
								{
									labelX = edge - labelOffset - labelWidth;
								}
								else
								{
									labelX = edge + labelOffset;
								}
							}
							else if (before)
							{
								labelY = edge + labelOffset;
							}
							else
							{
								labelY = edge - labelOffset - labelHeight;
							}
						}
						// Manual label offsets are mirrored along whichever screen axis is
						// reversed. Which screen axis that is depends on whether the chart is
						// horizontal.
						flipX = (horizontal ? valueReversed : categoryReversed);
						flipY = (horizontal ? categoryReversed : valueReversed);
						// The label is kept only when the value axis accepts anchorValue through
						// ᜀ(anchorValue, true, true). Otherwise the created label is dropped.
						if (valueAxis.ᜀ(anchorValue, true, true))
						{
							this._dataLabels.Add(label, labelX, labelY, flipX, flipY);
						}
					}
				}
			}

			internal override void RenderOverlay(bvg context)
			{
				if (context.ᜡ() == ᩔ.ᜄ)
				{
					return;
				}
				ᩐ style = context.nyj();
				if (style != ᩐ.ᜁ)
				{
					return;
				}
				this._bars.ᜀ(context);
			}

			/// <summary>
			/// Maps a category to this series' bar span in axis units. The slot starts half a unit
			/// before the category plus half a gap, and each earlier series takes barWidth +
			/// overlapWidth.
			/// </summary>
			private void GetBarBounds(double category, out double start, out double end)
			{
				double left = category - 0.5 + this._halfGap;
				double offset = (this._barWidth + this._overlapWidth) * (double)this._seriesIndex;
				start = left + offset;
				end = start + this._barWidth;
				// The last series is capped at the slot end, left + 1. With no gap its end is set
				// exactly to that limit, which removes floating-point slack.
				if (this._seriesIndex == this._seriesCount - 1)
				{
					double limit = left + 1.0;
					if (this._gapWidth == 0.0)
					{
						end = limit;
					}
					else
					{
						end = Math.Min(limit, end);
					}
					return;
				}
				double nextOffset = (this._barWidth + this._overlapWidth) * (double)(this._seriesIndex + 1);
				double next = left + nextOffset;
				// With zero overlap, end is set exactly to the next series' start so neighbouring
				// bars share a boundary. Otherwise it is compared with that start using Max or Min
				// according to the sign of _overlap.
				if (this._overlap == 0.0)
				{
					end = next;
				}
				else if (this._overlap < 0.0)
				{
					end = Math.Max(next, end);
				}
				else
				{
					end = Math.Min(next, end);
				}
			}
		}

		/// <summary>
		/// Builds no geometry, labels or error-bar points. RenderPlot only refreshes label formats,
		/// and RenderOverlay draws nothing. LineRenderer below is identical.
		/// </summary>
		internal class AreaRenderer : SeriesRenderer.CategoryRenderer
		{
			internal AreaRenderer(SeriesRenderer.SeriesCollection2 collection) : base(collection)
			{
			}

			internal override void RenderPlot(bvg context)
			{
				this.UpdateLabelFormats();
			}

			internal override void RenderOverlay(bvg context)
			{
			}
		}

		internal class LineRenderer : SeriesRenderer.CategoryRenderer
		{
			internal LineRenderer(SeriesRenderer.SeriesCollection2 collection) : base(collection)
			{
			}

			internal override void RenderPlot(bvg context)
			{
				this.UpdateLabelFormats();
			}

			internal override void RenderOverlay(bvg context)
			{
			}
		}

		/// <summary>
		/// Draws one marker per point. When chart.ita() is true the markers are bubbles sized from
		/// each point's ᜎ(). Otherwise they are ordinary markers taken from the point formats.
		/// </summary>
		internal class BubbleRenderer : SeriesRenderer.CategoryRenderer
		{
			private readonly bve.bvf _markers;

			internal BubbleRenderer(SeriesRenderer.SeriesCollection2 collection) : base(collection)
			{
				this._markers = new bve.bvf(this);
			}

			internal bve.bvf GetMarkers()
			{
				return this._markers;
			}

			internal override void RenderPlot(bvg context)
			{
				aqn chart = this.GetChart();
				ChartSource source = context.ᜅ();
				ᠱ.atc axisFormat = this.GetAxisFormat();
				ᩂ categoryAxis = context.ᜀ(SpreadsheetGear.Charts.AxisType.Category);
				ᩂ valueAxis = context.ᜀ(SpreadsheetGear.Charts.AxisType.Value);
				SeriesAccessor accessor = this.GetSeriesAccessor();
				ᠹ.aug points = this.GetPoints();
				SeriesAccessor.aui.auj.auk formats = this.GetPointFormats();
				bool zeroBlanks = this.IsZeroBlanks();
				// When chart.itg() is true, the raw point count is used rather than the count from
				// categoryAxis.ᜇ.
				bool keepCount = chart.itg();
				bool bubbles = chart.ita();
				bool smooth = accessor.Smooth;
				bool hasErrorBars = this.HasErrorBars();
				int count = points.ᜀ();
				if (!keepCount)
				{
					count = categoryAxis.ᜇ(count);
				}
				bool sizeByArea = chart.SizeRepresents == SpreadsheetGear.Charts.SizeRepresents.Area;
				bool showNegative = chart.ShowNegativeBubbles;
				double bubbleScale = chart.BubbleScale;
				// The point's bubble value is compared against this size. The field used depends
				// on whether negative bubbles are shown.
				double maxSize = showNegative ? axisFormat.ᜅ() : axisFormat.ᜄ();
				double baseDiameter = context.nyb();
				int lastX = int.MinValue;
				int lastY = int.MinValue;
				int labelOffset = context.ᜏ();
				ᠰ lastFormat = null;
				ᠰ.asw defaultMarker = formats.ᜰ().ᜋ();
				// The flags given to the next marker are set by any empty or break points just
				// before it, and reset to normalFlags after every plotted point. In bubble mode
				// all three are ᩎ.ᜀ. Otherwise only breakFlags varies, being ᩎ.ᜀ when blanks are
				// not plotted.
				ᩎ normalFlags;
				ᩎ breakFlags;
				ᩎ emptyFlags;
				if (bubbles)
				{
					normalFlags = ᩎ.ᜀ;
					breakFlags = ᩎ.ᜀ;
					emptyFlags = ᩎ.ᜀ;
				}
				else
				{
					normalFlags = ᩎ.ᜁ;
					breakFlags = this.IsNotPlotted() ? ᩎ.ᜀ : ᩎ.ᜁ;
					emptyFlags = ᩎ.ᜁ;
				}
				ᩎ flags = normalFlags;
				this._markers.ᜀ(count, bubbles, smooth);
				this._dataLabels.Reset(count);
				if (hasErrorBars)
				{
					this._errorBars.Reset(count);
				}
				for (int i = 0; i < count; i++)
				{
					ᠹ point = points.ᜀ(i);
					if (point.ᜁ())
					{
						flags = emptyFlags;
					}
					else if (point.ᜂ())
					{
						flags = breakFlags;
					}
					else if (point.ᜀ() && !zeroBlanks)
					{
						flags = breakFlags;
					}
					else
					{
						bool draw = false;
						bool visible = false;
						double category = point.ᜈ();
						double value = point.ᜌ();
						int x = categoryAxis.ᜂ(category);
						int y = valueAxis.ᜂ(value);
						int size = 0;
						SpreadsheetGear.Charts.MarkerStyle style = SpreadsheetGear.Charts.MarkerStyle.None;
						if (bubbles)
						{
							style = SpreadsheetGear.Charts.MarkerStyle.Circle;
							// A maxSize of zero or less leaves draw false, so no bubble is drawn
							// and no label is created. An error-bar point is still added.
							if (maxSize > 0.0)
							{
								double bubbleValue = point.ᜎ();
								// With ShowNegativeBubbles, a negative value is drawn at its
								// absolute size with ᩎ.ᜂ added to the flags. Without it, values of
								// zero or below are not drawn.
								if (bubbleValue < 0.0 & showNegative)
								{
									bubbleValue = Math.Abs(bubbleValue);
									flags |= ᩎ.ᜂ;
								}
								if (bubbleValue > 0.0)
								{
									draw = visible = true;
									// Example: value 25, maxSize 50 and base diameter 40 give
									// percent 50. Sizing by width gives diameter 20. Sizing by
									// area gives about 28.28, and BubbleScale 100 then leaves it
									// unchanged, so size is 28.
									double percent = bubbleValue * 100.0 / maxSize;
									double diameter = baseDiameter;
									if (sizeByArea)
									{
										diameter = this.ScaleBubbleSize(diameter, percent);
									}
									else
									{
										diameter = diameter * percent / 100.0;
									}
									diameter = this.ScaleBubbleSize(diameter, bubbleScale);
									size = (int)diameter;
								}
							}
						}
						else
						{
							ᠰ pointFormat = formats.ᜀ(i, false, true, true);
							// A plain marker is skipped when it falls on the same pixel as the
							// previous drawn marker and uses the same format instance, compared by
							// reference.
							if (lastX != x || lastY != y || !object.ReferenceEquals(lastFormat, pointFormat))
							{
								draw = true;
								ᠰ.asw marker;
								if (pointFormat != null)
								{
									marker = pointFormat.ᜋ();
								}
								else
								{
									marker = defaultMarker;
								}
								int markerSize = marker.ᜑ();
								size = source.ᜇ(markerSize);
								style = marker.iyw();
								// Visible only when both axes accept the point's category and
								// value.
								visible = categoryAxis.ᜀ(category, true, true) && valueAxis.ᜀ(value, true, true);
								lastX = x;
								lastY = y;
								lastFormat = pointFormat;
							}
						}
						if (draw)
						{
							// An out-of-range point is still passed to _markers at its position,
							// but with style None, so no symbol shows and no label is created.
							if (!visible)
							{
								style = SpreadsheetGear.Charts.MarkerStyle.None;
							}
							this._markers.ᜀ(x, y, size, style, i, flags);
							if (visible)
							{
								SeriesRenderer.DataLabel label = this._dataLabels.CreateLabel(context, point);
								if (label != null)
								{
									SpreadsheetGear.Charts.DataLabelPosition position = label.GetPosition();
									int labelWidth = label.ᝣ();
									int labelHeight = label.cpi();
									int labelX = x - labelWidth / 2;
									int labelY = y - labelHeight / 2;
									// Side positions put the label one half-marker plus the offset
									// away from the centre. Example: size 10 and offset 4 give
									// distance 9, so Right puts labelX at x + 9. Any other
									// position stays centred.
									int distance = size / 2 + labelOffset;
									switch (position)
									{
										case SpreadsheetGear.Charts.DataLabelPosition.Left:
											labelX = x - distance - labelWidth;
											break;
										case SpreadsheetGear.Charts.DataLabelPosition.Right:
											labelX = x + distance;
											break;
										case SpreadsheetGear.Charts.DataLabelPosition.Above:
											labelY = y - distance - labelHeight;
											break;
										case SpreadsheetGear.Charts.DataLabelPosition.Below:
											labelY = y + distance;
											break;
									}
									this._dataLabels.Add(label, labelX, labelY);
								}
							}
						}
						if (hasErrorBars)
						{
							this.AddErrorBarPoint(context, i, x, y);
						}
						flags = normalFlags;
					}
				}
			}

			internal override void RenderOverlay(bvg context)
			{
				if (context.ᜡ() == ᩔ.ᜄ)
				{
					return;
				}
				ᩐ style = context.nyj();
				if (style != ᩐ.ᜁ)
				{
					return;
				}
				this._markers.ᜀ(context);
			}

			/// <summary>
			/// Scales a diameter so the circle's area becomes scale percent of the original, with
			/// the π factors cancelling to 2r·√(scale/100). Example: 40 at 50 becomes about 28.28.
			/// The size is truncated to int first. A scale of exactly 100 returns it unchanged.
			/// </summary>
			private double ScaleBubbleSize(double size, double scale)
			{
				if (scale != 100.0)
				{
					size = (int)size;
					double radius = size / 2.0;
					size = Math.Sqrt(Math.PI * SortMath.ᜁ(radius, 2.0) * scale / 100.0 / Math.PI) * 2.0;
				}
				return size;
			}
		}

		internal class PieRenderer : SeriesRenderer.CategoryRenderer
		{
			private readonly bvh.bvi _slices;

			internal PieRenderer(SeriesRenderer.SeriesCollection2 collection) : base(collection)
			{
				this._slices = new bvh.bvi(this);
			}

			internal bvh.bvi GetSlices()
			{
				return this._slices;
			}

			/// <summary>
			/// Lays slices around the centre of the series data bounds. Per-point explosion moves a
			/// slice outward along its bisector, and labels sit halfway out from each slice's own
			/// centre.
			/// </summary>
			internal override void RenderPlot(bvg context)
			{
				aqn chart = this.GetChart();
				SeriesAccessor accessor = this.GetSeriesAccessor();
				ᠹ.aug points = this.GetPoints();
				SeriesAccessor.aui.auj.auk formats = this.GetPointFormats();
				bool zeroBlanks = this.IsZeroBlanks();
				CellRange bounds = this.GetSeriesData().ᜈ();
				int centerX = (bounds.ᜀ() + bounds.ᜅ()) / 2;
				int centerY = (bounds.ᜁ() + bounds.ᜇ()) / 2;
				int radius = cr.ᜀ(centerX - bounds.ᜀ());
				double explosion = accessor.Explosion;
				// Example: Explosion 25 gives shrink 0.8, so radius 100 gives pieRadius 80 and
				// diameter 160. This leaves room for exploded slices within the bounds.
				double shrink = 1.0 / (1.0 + explosion * 0.01);
				int pieRadius = (int)(radius * shrink);
				int diameter = pieRadius * 2;
				int count = points.ᜀ();
				double total = 0.0;
				if (count > 0)
				{
					total = this.GetSeries().ᜏ().ᜎ();
					// A total of zero or below sets count to 0, so no slices or labels are
					// produced.
					if (total <= 0.0)
					{
						count = 0;
					}
				}
				// FirstSliceAngle 0 therefore starts at −90 degrees, which GetSlicePoint maps to
				// straight up from the centre.
				float angle = (float)(chart.FirstSliceAngle - 90.0);
				this._slices.ᜁ(count);
				this._dataLabels.Reset(count);
				for (int i = 0; i < count; i++)
				{
					ᠹ point = points.ᜀ(i);
					if (point.ᜃ() || point.ᜀ() & zeroBlanks)
					{
						// Example: value 30 of a total of 120 sweeps 90 degrees. Negative values
						// count by their absolute size.
						float sweep = (float)(Math.Abs(point.ᜌ()) / total * 360.0);
						int sliceX;
						int sliceY;
						int pointExplosion = formats.ᜋ(i).ᜌ().ᜀ();
						if (pointExplosion > 0)
						{
							// Example: point explosion 20 with shrink 0.8 and radius 100 moves the
							// slice 16 pixels from the centre.
							double distance = pointExplosion / 100.0 * shrink;
							this.GetSlicePoint(distance, radius, angle, sweep, centerX, centerY, out sliceX, out sliceY);
						}
						else
						{
							sliceX = centerX;
							sliceY = centerY;
						}
						int left = sliceX - pieRadius;
						int top = sliceY - pieRadius;
						if (diameter > 0)
						{
							this._slices.ᜀ(left, top, diameter, diameter, angle, sweep, i);
						}
						SeriesRenderer.DataLabel label = this._dataLabels.CreateLabel(context, point);
						if (label != null)
						{
							label.GetPosition();
							int labelWidth = label.ᝣ();
							int labelHeight = label.cpi();
							double labelDistance = 0.5 * shrink;
							int labelCenterX;
							int labelCenterY;
							this.GetSlicePoint(labelDistance, radius, angle, sweep, sliceX, sliceY, out labelCenterX, out labelCenterY);
							int labelX = labelCenterX - labelWidth / 2;
							int labelY = labelCenterY - labelHeight / 2;
							this._dataLabels.Add(label, labelX, labelY);
						}
						// The angle only advances for points that were taken, so skipped points
						// use no part of the circle.
						angle += sweep;
					}
				}
			}

			internal override void RenderOverlay(bvg context)
			{
				if (context.ᜡ() == ᩔ.ᜄ)
				{
					return;
				}
				ᩐ style = context.nyj();
				if (style != ᩐ.ᜁ)
				{
					return;
				}
				this._slices.ᜀ(context);
			}

			/// <summary>
			/// Returns the point at distance × radius along the bisector of a slice. Angles are
			/// negated and y is subtracted, so slices advance clockwise on screen. Example: start
			/// −90 and sweep 90 give a bisector of −45, so length 40 lands about 28 pixels right of
			/// and 28 pixels above the centre.
			/// </summary>
			private void GetSlicePoint(double distance, double radius, double startAngle, double sweep, int centerX, int centerY, out int x, out int y)
			{
				double length = distance * radius;
				double degrees = 360.0 - (startAngle + sweep / 2.0);
				double radians = Math.PI * degrees / 180.0;
				double sin = Math.Sin(radians);
				double cos = Math.Cos(radians);
				x = centerX + (int)(length * cos);
				y = centerY - (int)(length * sin);
			}
		}

		/// <summary>
		/// Abstract base that adds AddCenteredLabel. The two nested subclasses can call it because
		/// it is private to their containing type.
		/// </summary>
		internal abstract class LabeledRenderer : SeriesRenderer.CategoryRenderer
		{
			internal LabeledRenderer(SeriesRenderer.SeriesCollection2 collection) : base(collection)
			{
			}

			/// <summary>
			/// Creates the point's label, and if there is one, centres it on (x, y) with no flips.
			/// A null label is ignored.
			/// </summary>
			private void AddCenteredLabel(bvg context, ᠹ point, int x, int y)
			{
				SeriesRenderer.DataLabel label = this._dataLabels.CreateLabel(context, point);
				if (label != null)
				{
					label.GetPosition();
					int width = label.ᝣ();
					int height = label.cpi();
					int labelX = x - width / 2;
					int labelY = y - height / 2;
					this._dataLabels.Add(label, labelX, labelY);
				}
			}

			internal class ScatterRenderer : SeriesRenderer.CategoryRenderer.LabeledRenderer
			{
				private ᩀ.btx _lines;

				internal ScatterRenderer(SeriesRenderer.SeriesCollection2 collection) : base(collection)
				{
					this._lines = new ᩀ.btx(this);
				}

				internal ᩀ.btx GetLines()
				{
					return this._lines;
				}

				/// <summary>
				/// Collects every taken point into one vertex list drawn as a single line. Unlike
				/// ColumnRenderer, skipped points are just left out and do not split the line. Each
				/// taken point gets a centred label at the position axes.ᜀ returns.
				/// </summary>
				internal override void RenderPlot(bvg context)
				{
					this.GetChart();
					Canvas2 canvas = context.ᜆ();
					ᩂ.bub axes = context.ᜫ();
					ᠹ.aug points = this.GetPoints();
					bool zeroBlanks = this.IsZeroBlanks();
					int count = points.ᜀ();
					System.Collections.Generic.List<CellPoint> vertices = context.ᜁ(0, count);
					this._lines.ᜁ(1);
					this._dataLabels.Reset(count);
					for (int i = 0; i < count; i++)
					{
						ᠹ point = points.ᜀ(i);
						if (point.ᜃ() | zeroBlanks)
						{
							int x;
							int y;
							int labelX;
							int labelY;
							double value = point.ᜌ();
							axes.ᜀ(canvas, i, value, out x, out y, out labelX, out labelY);
							vertices.Add(new CellPoint(x, y));
							this.AddCenteredLabel(context, point, labelX, labelY);
						}
					}
					this._lines.ᜀ(vertices);
				}

				internal override void RenderOverlay(bvg context)
				{
					if (context.ᜡ() == ᩔ.ᜄ)
					{
						return;
					}
					ᩐ style = context.nyj();
					if (style != ᩐ.ᜁ)
					{
						return;
					}
					this._lines.ᜀ(context);
				}
			}

			internal class LineMarkerRenderer : SeriesRenderer.CategoryRenderer.LabeledRenderer
			{
				private readonly bve.bvf _markers;

				internal LineMarkerRenderer(SeriesRenderer.SeriesCollection2 collection) : base(collection)
				{
					this._markers = new bve.bvf(this);
				}

				internal bve.bvf GetMarkers()
				{
					return this._markers;
				}

				/// <summary>
				/// Plots markers through the axes set axes.ᜫ(). It uses the same empty, break and
				/// normal flag scheme as BubbleRenderer's plain-marker mode, but adds no error
				/// bars.
				/// </summary>
				internal override void RenderPlot(bvg context)
				{
					this.GetChart();
					Canvas2 canvas = context.ᜆ();
					ChartSource source = context.ᜅ();
					ᩂ.bub axes = context.ᜫ();
					SeriesAccessor accessor = this.GetSeriesAccessor();
					ᠹ.aug points = this.GetPoints();
					SeriesAccessor.aui.auj.auk formats = this.GetPointFormats();
					bool zeroBlanks = this.IsZeroBlanks();
					bool smooth = accessor.Smooth;
					int count = points.ᜀ();
					// When the point count equals axes.ᜊ(), one extra iteration repeats point 0 at
					// the end. Example: with 5 points it runs 6 times, and i = 5 uses index 0.
					bool closeLoop = count == axes.ᜊ();
					if (closeLoop)
					{
						count++;
					}
					ᠰ.asw defaultMarker = formats.ᜰ().ᜋ();
					ᩎ normalFlags = ᩎ.ᜁ;
					ᩎ breakFlags = this.IsNotPlotted() ? ᩎ.ᜀ : ᩎ.ᜁ;
					ᩎ emptyFlags = ᩎ.ᜁ;
					ᩎ flags = normalFlags;
					this._markers.ᜀ(count, false, smooth);
					this._dataLabels.Reset(count);
					for (int i = 0; i < count; i++)
					{
						bool isClosingPoint = closeLoop && i == count - 1;
						int index = isClosingPoint ? 0 : i;
						ᠹ point = points.ᜀ(index);
						if (point.ᜁ())
						{
							flags = emptyFlags;
						}
						else if (point.ᜂ())
						{
							flags = breakFlags;
						}
						else if (point.ᜀ() && !zeroBlanks)
						{
							flags = breakFlags;
						}
						else
						{
							int x;
							int y;
							int labelX;
							int labelY;
							double value = point.ᜌ();
							axes.ᜀ(canvas, index, value, out x, out y, out labelX, out labelY);
							int size;
							SpreadsheetGear.Charts.MarkerStyle style;
							// The repeated closing point gets size 0, no marker style and no
							// label. It only takes a position in the marker list.
							if (isClosingPoint)
							{
								size = 0;
								style = SpreadsheetGear.Charts.MarkerStyle.None;
							}
							else
							{
								ᠰ pointFormat = formats.ᜀ(index, false, true, true);
								ᠰ.asw marker;
								if (pointFormat != null)
								{
									marker = pointFormat.ᜋ();
								}
								else
								{
									marker = defaultMarker;
								}
								int markerSize = marker.ᜑ();
								size = source.ᜇ(markerSize);
								style = marker.iyw();
								// The label is added only when axes.ᜀ(value, false, true) accepts
								// the value. Otherwise the marker is hidden but keeps its
								// position.
								if (axes.ᜀ(value, false, true))
								{
									this.AddCenteredLabel(context, point, labelX, labelY);
								}
								else
								{
									style = SpreadsheetGear.Charts.MarkerStyle.None;
								}
							}
							this._markers.ᜀ(x, y, size, style, index, flags);
							flags = normalFlags;
						}
					}
				}

				internal override void RenderOverlay(bvg context)
				{
					if (context.ᜡ() == ᩔ.ᜄ)
					{
						return;
					}
					ᩐ style = context.nyj();
					if (style != ᩐ.ᜁ)
					{
						return;
					}
					this._markers.ᜀ(context);
				}
			}
		}

		#endregion
	}

	/// <summary>
	/// Abstract base for six subclasses that are all identical. Each one only refreshes label
	/// formats in RenderPlot and draws nothing in RenderOverlay.
	/// </summary>
	internal abstract class OverlayRenderer : SeriesRenderer
	{
		internal OverlayRenderer(SeriesRenderer.SeriesCollection2 collection) : base(collection)
		{
		}

		#region Internal Nested Types

		internal class OverlayRendererA : SeriesRenderer.OverlayRenderer
		{
			internal OverlayRendererA(SeriesRenderer.SeriesCollection2 collection) : base(collection)
			{
			}

			internal override void RenderPlot(bvg context)
			{
				this.UpdateLabelFormats();
			}

			internal override void RenderOverlay(bvg context)
			{
			}
		}

		internal class OverlayRendererB : SeriesRenderer.OverlayRenderer
		{
			internal OverlayRendererB(SeriesRenderer.SeriesCollection2 collection) : base(collection)
			{
			}

			internal override void RenderPlot(bvg context)
			{
				this.UpdateLabelFormats();
			}

			internal override void RenderOverlay(bvg context)
			{
			}
		}

		internal class OverlayRendererC : SeriesRenderer.OverlayRenderer
		{
			internal OverlayRendererC(SeriesRenderer.SeriesCollection2 collection) : base(collection)
			{
			}

			internal override void RenderPlot(bvg context)
			{
				this.UpdateLabelFormats();
			}

			internal override void RenderOverlay(bvg context)
			{
			}
		}

		internal class OverlayRendererD : SeriesRenderer.OverlayRenderer
		{
			internal OverlayRendererD(SeriesRenderer.SeriesCollection2 collection) : base(collection)
			{
			}

			internal override void RenderPlot(bvg context)
			{
				this.UpdateLabelFormats();
			}

			internal override void RenderOverlay(bvg context)
			{
			}
		}

		internal class OverlayRendererE : SeriesRenderer.OverlayRenderer
		{
			internal OverlayRendererE(SeriesRenderer.SeriesCollection2 collection) : base(collection)
			{
			}

			internal override void RenderPlot(bvg context)
			{
				this.UpdateLabelFormats();
			}

			internal override void RenderOverlay(bvg context)
			{
			}
		}

		internal class OverlayRendererF : SeriesRenderer.OverlayRenderer
		{
			internal OverlayRendererF(SeriesRenderer.SeriesCollection2 collection) : base(collection)
			{
			}

			internal override void RenderPlot(bvg context)
			{
				this.UpdateLabelFormats();
			}

			internal override void RenderOverlay(bvg context)
			{
			}
		}

		#endregion
	}

	/// <summary>
	/// Owns the renderers for one plot-area owner. It also records whether any of them has primary
	/// error bars, secondary error bars or series lines.
	/// </summary>
	internal class SeriesCollection2
	{
		private readonly bvn _owner;

		private readonly System.Collections.Generic.List<SeriesRenderer> _renderers;

		/// <summary>
		/// These three flags are recomputed by Build and read false until Build first runs.
		/// </summary>
		private bool _hasPrimaryErrorBars;

		private bool _hasSecondaryErrorBars;

		private bool _hasSeriesLines;

		internal SeriesCollection2(bvn owner)
		{
			this._owner = owner;
			this._renderers = new System.Collections.Generic.List<SeriesRenderer>();
		}

		internal SeriesRenderer GetRenderer(int index)
		{
			// List indexing, so an index outside 0 to GetCount() − 1 throws
			// ArgumentOutOfRangeException.
			return this._renderers[index];
		}

		internal aqn GetChart()
		{
			return this.GetOwner().ᜁ();
		}

		internal bvn GetOwner()
		{
			return this._owner;
		}

		internal ChartTypeGroup GetChartType()
		{
			return this.GetOwner().ᜃ();
		}

		internal ᠱ.atc GetAxisFormat()
		{
			return this.GetOwner().ᜄ();
		}

		internal int GetCount()
		{
			return this._renderers.Count;
		}

		internal bool HasRenderers()
		{
			return this.GetCount() > 0;
		}

		internal bvj GetSeriesData()
		{
			return this.GetOwner().ᜈ();
		}

		internal bool HasPrimaryErrorBars()
		{
			return this._hasPrimaryErrorBars;
		}

		internal bool HasSecondaryErrorBars()
		{
			return this._hasSecondaryErrorBars;
		}

		internal bool HasSeriesLines()
		{
			return this._hasSeriesLines;
		}

		/// <summary>
		/// Rebuilds everything from scratch: the list and the flags are cleared first, so calling
		/// Build again does not duplicate renderers.
		/// </summary>
		internal void Build()
		{
			this._renderers.Clear();
			this._hasPrimaryErrorBars = this._hasSecondaryErrorBars = false;
			this._hasSeriesLines = false;
			bool firstOnly = false;
			ChartTypeGroup chartType = this.GetChartType();
			// For chart type groups ᜉ and ᜊ, only the first series gets a renderer.
			if (chartType == ChartTypeGroup.ᜉ || chartType == ChartTypeGroup.ᜊ)
			{
				firstOnly = true;
			}
			ᠱ.ᜃ.atg seriesList = this.GetAxisFormat().ᜍ();
			int count = seriesList.ᜃ();
			for (int i = 0; i < count; i++)
			{
				ᠱ.ᜃ series = seriesList.ᜀ(i);
				// The owner supplies the renderer instance. Initialize is called before anything
				// else because the flag checks below read its collections.
				SeriesRenderer renderer = this.GetOwner().__n4c8d834c1a3b4ecee666b2b7();
				renderer.Initialize(series);
				if (renderer.HasErrorBars())
				{
					if (renderer.GetErrorBars().HasPrimary())
					{
						this._hasPrimaryErrorBars = true;
					}
					if (renderer.GetErrorBars().HasSecondary())
					{
						this._hasSecondaryErrorBars = true;
					}
				}
				if (renderer.HasSeriesLines())
				{
					this._hasSeriesLines = true;
				}
				this._renderers.Add(renderer);
				// The break comes after Add, so with firstOnly the first series is still kept.
				if (firstOnly)
				{
					break;
				}
			}
		}

		internal void Render(bvg context)
		{
			for (int count = this._renderers.Count, i = 0; i < count; i++)
			{
				this._renderers[i].Render(context);
			}
		}

		internal void RenderLayer(bvg context, ᩔ layer)
		{
			// The layer is set on the context before dispatch because each renderer reads it back
			// through ᜡ().
			context.ᜀ(layer);
			for (int count = this._renderers.Count, i = 0; i < count; i++)
			{
				this._renderers[i].RenderLayer(context);
			}
		}
	}

	/// <summary>
	/// A measured text cell for one point's data label. It remembers the label info and the point
	/// index so the collection can look up that point's fill and line when drawing.
	/// </summary>
	internal class DataLabel : bud
	{
		private readonly SeriesRenderer.DataLabel.DataLabelCollection _owner;

		private SeriesAccessor.aum _label;

		private int _pointIndex;

		internal DataLabel(SeriesRenderer.DataLabel.DataLabelCollection owner)
		{
			this._owner = owner;
		}

		internal SpreadsheetGear.Charts.DataLabelPosition GetPosition()
		{
			return this.GetLabel().ᜂ(false);
		}

		internal override CellKind ᜄ()
		{
			return CellKind.DataLabel;
		}

		/// <summary>
		/// Applies any manual offset from the label info, then sets the position and hands the
		/// label to the drawer. Example: offsetX 0.1 with drawer.nvr() 500 adds 50 pixels, or
		/// subtracts 50 when flipX is true.
		/// </summary>
		internal void Place(int x, int y, bool flipX, bool flipY)
		{
			ChartDrawer drawer = this.GetDrawer();
			ᠵ offset = this.GetLabel().ᜏ();
			// When ipm() reports the offset as true, no offset is applied and the given x and y
			// are used as they are.
			if (!offset.ipm())
			{
				double offsetX = offset.ᜠ();
				double offsetY = offset.ᜡ();
				if (flipX)
				{
					offsetX = -offsetX;
				}
				if (flipY)
				{
					offsetY = -offsetY;
				}
				x += (int)(offsetX * drawer.nvr());
				y += (int)(offsetY * drawer.ᜎ());
			}
			this.ᜊ(x);
			this.ᜋ(y);
			drawer.ᜀ((bud)this);
		}

		internal void Initialize(SeriesAccessor.aum label, int pointIndex)
		{
			this._label = label;
			this._pointIndex = pointIndex;
		}

		protected override ᠥ __n95b288c7633f4e7d31ece51d()
		{
			return ᠥ.ᜅ;
		}

		private ChartDrawer GetDrawer()
		{
			return this._owner.GetDrawer();
		}

		private SeriesAccessor.aum GetLabel()
		{
			return this._label;
		}

		private int GetPointIndex()
		{
			return this._pointIndex;
		}

		/// <summary>
		/// Per-renderer list of placed labels. RenderPlot rebuilds it on each pass, and RenderLayer
		/// draws it.
		/// </summary>
		internal class DataLabelCollection
		{
			#region Private Instance Fields

			private readonly SeriesRenderer _renderer;

			private readonly System.Collections.Generic.List<SeriesRenderer.DataLabel> _labels;

			#endregion

			#region Internal Constructors

			internal DataLabelCollection(SeriesRenderer renderer)
			{
				this._renderer = renderer;
				this._labels = new System.Collections.Generic.List<SeriesRenderer.DataLabel>();
			}

			#endregion

			#region Internal Methods

			internal ChartDrawer GetDrawer()
			{
				return this.GetRenderer().GetSeriesFormat();
			}

			internal int LabelCount()
			{
				return this._labels.Count;
			}

			/// <summary>
			/// The list is cleared before Capacity is set because List&lt;T&gt; throws when
			/// Capacity drops below Count. A negative capacity also throws.
			/// </summary>
			internal void Reset(int capacity)
			{
				this.Clear();
				this._labels.Capacity = capacity;
			}

			/// <summary>
			/// Builds and measures a label for a point but does not place or keep it; the caller
			/// must pass it to Add. It returns null when the point has no label info, the label is
			/// not enabled, or both the text and the text frame are empty.
			/// </summary>
			internal SeriesRenderer.DataLabel CreateLabel(bvg context, ᠹ point)
			{
				int index = (int)point.ᜊ();
				SeriesRenderer.DataLabel label = null;
				SeriesAccessor.aui.auj.auk formats = this.GetRenderer().GetPointFormats();
				SeriesAccessor.aum labelInfo = formats.ᜎ(index);
				if (labelInfo != null && labelInfo.ᜁ())
				{
					labelInfo.ᜏ().ᜩ();
					ᠾ labelFormat = labelInfo.ᜑ();
					SpreadsheetGear.Shapes.ITextFrame textFrame = null;
					string text = null;
					SpreadsheetGear.Color pointColor = SpreadsheetGear.Colors.Empty;
					// Text comes from one of three places, in this order: the point formats with a
					// point colour when ᜋ() is true, a text frame when ᜌ() is true, or the label
					// info's own ᜆ(false) text.
					if (labelInfo.ᜋ())
					{
						text = formats.ᜀ(labelFormat, index, out pointColor);
					}
					else if (labelInfo.ᜌ())
					{
						textFrame = labelInfo.ilu();
					}
					else
					{
						text = labelInfo.ᜆ(false);
					}
					if (!string.IsNullOrEmpty(text) || textFrame != null)
					{
						label = new SeriesRenderer.DataLabel(this);
						label.Initialize(labelInfo, index);
						Canvas2 canvas = context.ᜆ();
						RowOptions options = context.ᜢ();
						int orientation = labelInfo.ᜐ();
						int maxWidth = context.nyd();
						int maxHeight = context.nyc();
						if (textFrame != null)
						{
							label.ᜀ(canvas, options, textFrame, orientation, (float)maxWidth, (float)maxHeight, ᩋ.ᜆ);
						}
						else
						{
							SpreadsheetGear.IFont font = labelFormat.ile();
							label.ᜀ(canvas, options, font, text, orientation, (float)maxWidth, (float)maxHeight, ᩋ.ᜆ);
							// The point colour is applied only when one was returned. Otherwise
							// the font's own colour stays.
							if (!pointColor.IsEmpty)
							{
								label.ᜀ(pointColor);
							}
						}
					}
				}
				return label;
			}

			internal void Add(SeriesRenderer.DataLabel label, int x, int y)
			{
				this.Add(label, x, y, false, false);
			}

			/// <summary>
			/// The label is placed before it is stored, so everything in the list already has its
			/// final position.
			/// </summary>
			internal void Add(SeriesRenderer.DataLabel label, int x, int y, bool flipX, bool flipY)
			{
				label.Place(x, y, flipX, flipY);
				this._labels.Add(label);
			}

			/// <summary>
			/// Draws each stored label with its own point's chart format when ᜍ returns one,
			/// falling back to the series format. The ?. operators make both fallbacks null when
			/// ᜱ() returns null.
			/// </summary>
			internal void Render(bvg context)
			{
				int count = this.LabelCount();
				if (count > 0)
				{
					SeriesAccessor.aui.auj.auk formats = this._renderer.GetPointFormats();
					SpreadsheetGear.Charts.IChartFormat seriesFormat = formats.ᜱ();
					SpreadsheetGear.Shapes.IFillFormat fillFormat = seriesFormat?.Fill;
					SpreadsheetGear.Shapes.ILineFormat lineFormat = seriesFormat?.Line;
					for (int i = 0; i < count; i++)
					{
						SeriesRenderer.DataLabel label = this._labels[i];
						SpreadsheetGear.Shapes.IFillFormat fill;
						SpreadsheetGear.Shapes.ILineFormat line;
						SpreadsheetGear.Charts.IChartFormat chartFormat = formats.ᜍ(label.GetPointIndex());
						if (chartFormat != null)
						{
							fill = chartFormat.Fill;
							line = chartFormat.Line;
						}
						else
						{
							fill = fillFormat;
							line = lineFormat;
						}
						label.ᜀ(context, fill, line);
					}
				}
			}

			#endregion

			#region Private Methods

			private SeriesRenderer GetRenderer()
			{
				return this._renderer;
			}

			private void Clear()
			{
				this._labels.Clear();
			}

			#endregion
		}
	}

	/// <summary>
	/// One error-bar definition on a series. It collects a line segment per point during RenderPlot
	/// and draws them only on its own layer.
	/// </summary>
	internal class ErrorBar
	{
		private readonly SeriesRenderer.ErrorBar.ErrorBarCollection _owner;

		private readonly LineSegmentBounds.btm _segments;

		private ᠱ.ᜃ.ath _errorBar;

		private ᩔ _layer;

		private bool _alongValueAxis;

		private bool _swapAxes;

		/// <summary>
		/// The last segment added. AddPoint uses it to skip consecutive identical segments, and
		/// Reset sets it back to int.MinValue.
		/// </summary>
		private int _lastX1;

		private int _lastY1;

		private int _lastX2;

		private int _lastY2;

		internal ErrorBar(SeriesRenderer.ErrorBar.ErrorBarCollection owner)
		{
			this._owner = owner;
			this._segments = new LineSegmentBounds.btm();
		}

		internal int GetSegmentCount()
		{
			return this._segments.ᜀ();
		}

		internal ᩔ GetLayer()
		{
			return this._layer;
		}

		private SeriesAccessor.aus GetFormat()
		{
			return this._errorBar.ᜀ();
		}

		private SeriesRenderer GetRenderer()
		{
			return this._owner.GetRenderer();
		}

		/// <summary>
		/// Format kinds ᜂ and ᜃ measure along the value axis, and ᜀ and ᜁ along the category axis.
		/// Any other kind leaves _alongValueAxis as it was, which is false on a new instance.
		/// </summary>
		private void Initialize(ᠱ.ᜃ.ath errorBar)
		{
			this._errorBar = errorBar;
			switch (this._errorBar.ᜀ().ᜆ())
			{
				case asf.ᜂ:
				case asf.ᜃ:
					this._alongValueAxis = true;
					break;
				case asf.ᜀ:
				case asf.ᜁ:
					this._alongValueAxis = false;
					break;
			}
			this._swapAxes = this.GetRenderer().GetChart().ᜣ();
			// Value-axis bars on charts whose axes are not swapped go on layer ᩔ.ᜂ. All others go
			// on ᩔ.ᜁ, and ErrorBarCollection.Build sets HasPrimary or HasSecondary from this
			// choice.
			if (this._alongValueAxis && !this._swapAxes)
			{
				this._layer = ᩔ.ᜂ;
			}
			else
			{
				this._layer = ᩔ.ᜁ;
			}
		}

		private void AddPoint(bvg context, int pointIndex, int x, int y)
		{
			double from;
			double to;
			ᠡ direction;
			this._errorBar.ᜀ(pointIndex, out from, out to, out direction);
			// A point is skipped when the returned direction casts to a nonzero int.
			if ((int)direction != 0)
			{
				return;
			}
			int x2 = x;
			int y2 = y;
			// Only the measured coordinate is replaced by the pixels for from and to. Example: a
			// point at (50, 80) whose from and to map to 70 and 90 gives the segment (50, 70) to
			// (50, 90).
			if (this._alongValueAxis)
			{
				y = context.ᜁ(from);
				y2 = context.ᜁ(to);
			}
			else
			{
				x = context.ᜀ(from);
				x2 = context.ᜀ(to);
			}
			// On swapped-axis charts both endpoints trade x and y, matching the bar renderer's
			// swap.
			if (this._swapAxes)
			{
				int swap = x;
				x = y;
				y = swap;
				int swap2 = x2;
				x2 = y2;
				y2 = swap2;
			}
			if (this._lastX1 != x || this._lastY1 != y || this._lastX2 != x2 || this._lastY2 != y2)
			{
				this._segments.ᜀ(x, y, x2, y2);
			}
			// The last segment is updated even when this one was a duplicate.
			this._lastX1 = x;
			this._lastY1 = y;
			this._lastX2 = x2;
			this._lastY2 = y2;
		}

		/// <summary>
		/// Both error-bar layers reach every bar, so this check ensures each bar draws only once.
		/// The Cap end style passes context.ᜎ() as an extra argument.
		/// </summary>
		internal void Render(bvg context)
		{
			if (context.ᜡ() == this.GetLayer())
			{
				Canvas2 canvas = context.ᜆ();
				SeriesAccessor.aus format = this.GetFormat();
				CellBorderInfo pen = context.ᜀ((SpreadsheetGear.Charts.IChartFormat)format.ᜀ());
				if (format.ᜅ() == SpreadsheetGear.Charts.EndStyleCap.Cap)
				{
					this._segments.ᜀ(canvas, pen, context.ᜎ());
				}
				else
				{
					this._segments.ᜀ(canvas, pen);
				}
			}
		}

		private void Reset(int capacity)
		{
			this._segments.ᜁ(capacity);
			this._lastX1 = int.MinValue;
			this._lastY1 = int.MinValue;
			this._lastX2 = int.MinValue;
			this._lastY2 = int.MinValue;
		}

		internal class ErrorBarCollection
		{
			private readonly SeriesRenderer _renderer;

			private readonly System.Collections.Generic.List<SeriesRenderer.ErrorBar> _errorBars;

			private bool _hasPrimary;

			private bool _hasSecondary;

			internal ErrorBarCollection(SeriesRenderer renderer)
			{
				this._renderer = renderer;
				this._errorBars = new System.Collections.Generic.List<SeriesRenderer.ErrorBar>();
			}

			internal int GetCount()
			{
				return this._errorBars.Count;
			}

			internal System.Collections.Generic.List<SeriesRenderer.ErrorBar> GetItems()
			{
				return this._errorBars;
			}

			internal ᠱ.ᜃ GetSeries()
			{
				return this._renderer.GetSeries();
			}

			internal SeriesRenderer GetRenderer()
			{
				return this._renderer;
			}

			internal bool HasPrimary()
			{
				return this._hasPrimary;
			}

			internal bool HasSecondary()
			{
				return this._hasSecondary;
			}

			/// <summary>
			/// Adds one ErrorBar per item without clearing the list first.
			/// SeriesRenderer.Initialize builds each collection right after creating it.
			/// </summary>
			internal void Build()
			{
				this._hasPrimary = this._hasSecondary = false;
				ᠱ.ᜃ.ath.ati items = this.GetSeries().ᜊ();
				int count = items.ᜀ();
				for (int i = 0; i < count; i++)
				{
					ᠱ.ᜃ.ath item = items.ᜀ(i);
					SeriesRenderer.ErrorBar errorBar = new SeriesRenderer.ErrorBar(this);
					errorBar.Initialize(item);
					switch (errorBar.GetLayer())
					{
						case ᩔ.ᜁ:
							this._hasPrimary = true;
							break;
						case ᩔ.ᜂ:
							this._hasSecondary = true;
							break;
					}
					this._errorBars.Add(errorBar);
				}
			}

			internal void AddPoint(bvg context, int pointIndex, int x, int y)
			{
				for (int count = this.GetCount(), i = 0; i < count; i++)
				{
					this._errorBars[i].AddPoint(context, pointIndex, x, y);
				}
			}

			internal void Render(bvg context)
			{
				for (int count = this.GetCount(), i = 0; i < count; i++)
				{
					this._errorBars[i].Render(context);
				}
			}

			internal void Reset(int capacity)
			{
				for (int count = this.GetCount(), i = 0; i < count; i++)
				{
					this._errorBars[i].Reset(capacity);
				}
			}
		}
	}

	/// <summary>
	/// One series line of a series. Layout samples the line into a pixel polyline and may place a
	/// label at its start. RenderLine and RenderLabel draw the results on their layers.
	/// </summary>
	internal class SeriesLine
	{
		#region Private Instance Fields

		private readonly SeriesRenderer.SeriesLine.SeriesLineCollection _owner;

		private ᠱ.ᜃ.atj _line;

		private SeriesRenderer.SeriesLine.SeriesLineLabel _label;

		/// <summary>
		/// The two axes and _points below are only set while Layout runs. Its finally block clears
		/// them, so TryGetPoint works only inside Layout.
		/// </summary>
		private ᩂ _categoryAxis;

		private ᩂ _valueAxis;

		private ajo _points;

		private CellPoint[] _polyline;

		/// <summary>
		/// The category most recently accepted by TryGetPoint, after any adjustment. Layout uses it
		/// as a fallback when placing the label.
		/// </summary>
		private double _lastCategory;

		private bool _swapAxes;

		private bool _adjustCategory;

		#endregion

		#region Internal Constructors

		internal SeriesLine(SeriesRenderer.SeriesLine.SeriesLineCollection owner)
		{
			this._owner = owner;
		}

		#endregion

		#region Internal Methods

		internal ChartDrawer GetDrawer()
		{
			return this._owner.GetDrawer();
		}

		#endregion

		#region Private Methods

		private bool HasLabel()
		{
			return this._label != null;
		}

		private bool HasPolyline()
		{
			return this._polyline != null && this._polyline.Length != 0;
		}

		private SeriesRenderer GetRenderer()
		{
			return this._owner.GetRenderer();
		}

		private SeriesAccessor.auv GetFormat()
		{
			return this.GetLine().ᜌ();
		}

		private ᠱ.ᜃ.atj GetLine()
		{
			return this._line;
		}

		/// <summary>
		/// Maps sample index to pixels. Column 0 of _points is the category and column 1 the value.
		/// NaN values, or values either axis's ᜃ rejects, return false with x and y set to 0.
		/// </summary>
		private bool TryGetPoint(int index, out int x, out int y)
		{
			double category = this._points.ᜀ(index, 0);
			double value = this._points.ᜀ(index, 1);
			if (!double.IsNaN(category) && !double.IsNaN(value))
			{
				if (this._adjustCategory)
				{
					category = this.GetRenderer().AdjustValue(category);
				}
				if (this._categoryAxis.ᜃ(category) && this._valueAxis.ᜃ(value))
				{
					x = this._categoryAxis.ᜂ(this._lastCategory = category);
					y = this._valueAxis.ᜂ(value);
					if (this._swapAxes)
					{
						int swap = x;
						x = y;
						y = swap;
					}
					return true;
				}
			}
			y = (x = 0);
			return false;
		}

		private void Initialize(ᠱ.ᜃ.atj line)
		{
			this._line = line;
		}

		/// <summary>
		/// The context.nyi() calls ᜁ() here and ᜀ() in finally form a pair, so the second runs even
		/// if layout throws.
		/// </summary>
		private void Layout(bvg context)
		{
			context.nyi().ᜁ();
			try
			{
				SeriesAccessor.auv format = this.GetFormat();
				ChartDrawer drawer = this.GetDrawer();
				bvj seriesData = drawer.nvl();
				SeriesRenderer renderer = this.GetRenderer();
				Canvas2 canvas = context.ᜆ();
				ChartSource source = context.ᜅ();
				RowOptions options = context.ᜢ();
				this._categoryAxis = context.ᜀ(SpreadsheetGear.Charts.AxisType.Category);
				this._valueAxis = context.ᜀ(SpreadsheetGear.Charts.AxisType.Value);
				this._adjustCategory = this._line.ᜊ();
				this._swapAxes = this.GetRenderer().GetChart().ᜣ();
				// A plain line needs only its two end samples. When the line's ᜏ() is true, the
				// sample count instead follows the pixel span between low and high on the category
				// axis.
				int pointCount = 2;
				double startX = this.GetLine().ᜂ();
				double startY = this.GetLine().ᜁ();
				double fromX = startX;
				double fromY = startY;
				if (this.GetLine().ᜏ())
				{
					double low = this.GetLine().ᜄ();
					double high = this.GetLine().ᜃ();
					if (this._categoryAxis.ᜫ())
					{
						this._categoryAxis.ᜀ(ref fromX, ref fromY);
						low = fromX;
						high = fromY;
					}
					int lowPixel = this._categoryAxis.ᜂ(low);
					// Example: low at pixel 100 and high at pixel 400 give a span of 300 samples
					// when canvas.njd() is 144 or less. Larger values scale the span through
					// source.ᜍ. Either way the count is at least 2.
					int span = Math.Abs(this._categoryAxis.ᜂ(high) - lowPixel);
					int steps = Math.Max(0, span);
					if (canvas.njd() <= 144f)
					{
						pointCount = steps;
					}
					else
					{
						pointCount = (int)source.ᜍ(steps);
					}
					pointCount = Math.Max(pointCount, 2);
				}
				this._points = this.GetLine().ᜀ(context.nyi(), pointCount, fromX, fromY);
				int count = this._points.ᜉ();
				System.Collections.Generic.List<CellPoint> vertices = context.ᜁ(0, count);
				int lastX = int.MinValue;
				int lastY = int.MinValue;
				for (int i = 0; i < count; i++)
				{
					int pointX;
					int pointY;
					if (this.TryGetPoint(i, out pointX, out pointY))
					{
						// Consecutive samples on the same pixel collapse into one vertex. Rejected
						// samples are skipped without breaking the polyline.
						if (lastX != pointX || lastY != pointY)
						{
							vertices.Add(new CellPoint(pointX, pointY));
						}
						lastX = pointX;
						lastY = pointY;
					}
				}
				// At least two distinct vertices are needed for a drawable line. Otherwise
				// _polyline is set to null.
				if (vertices.Count > 1)
				{
					this._polyline = vertices.ToArray();
					bool hasLabel = false;
					if (this.GetLine().ᜉ())
					{
						SeriesAccessor.aum labelInfo = format.jmk();
						if (labelInfo != null && labelInfo.ᜁ())
						{
							labelInfo.ᜏ().ᜩ();
							SpreadsheetGear.Color color;
							ᠾ labelFormat = labelInfo.ᜑ();
							string text;
							// Text comes with a colour from the line when labelFormat.ᜏ() is true.
							// Otherwise it comes from the label info, with an empty colour.
							if (labelFormat.ᜏ())
							{
								text = this.GetLine().ᜀ(labelFormat, out color);
							}
							else
							{
								text = labelInfo.ᜆ(false);
								color = SpreadsheetGear.Colors.Empty;
							}
							if (!string.IsNullOrEmpty(text))
							{
								hasLabel = true;
								// An existing label object is reused across layouts and
								// re-initialised with the current label info.
								if (this._label == null)
								{
									this._label = new SeriesRenderer.SeriesLine.SeriesLineLabel(this);
								}
								this._label.Initialize(labelInfo);
								SpreadsheetGear.IFont font = labelFormat.ile();
								CellRange area = seriesData.ᜈ();
								area.ᜀ();
								int top = area.ᜁ();
								int width = area.ᜂ();
								int height = area.ᜃ();
								area.ᜅ();
								int bottom = area.ᜇ();
								int orientation = labelInfo.ᜐ();
								int maxWidth = width;
								int maxHeight = height;
								this._label.ᜀ(canvas, options, font, text, orientation, (float)maxWidth, (float)maxHeight, ᩋ.ᜆ);
								if (!color.IsEmpty)
								{
									this._label.ᜀ(color);
								}
								// The anchor is the second sample of a two-point evaluation
								// started at (startX, AdjustValue(startY)). If TryGetPoint rejects
								// it, the evaluation is repeated with AdjustValue(_lastCategory)
								// as the second argument.
								double labelCategory = startX;
								double labelValue = renderer.AdjustValue(startY);
								this._points = this.GetLine().ᜀ(context.nyi(), 2, labelCategory, labelValue);
								int x;
								int y;
								if (!this.TryGetPoint(1, out x, out y))
								{
									labelValue = renderer.AdjustValue(this._lastCategory);
									this._points = this.GetLine().ᜀ(context.nyi(), 2, labelCategory, labelValue);
									this.TryGetPoint(1, out x, out y);
								}
								int offset = context.ᜐ();
								int labelWidth = this._label.ᝣ();
								int labelHeight = this._label.cpi();
								// The label sits left of the anchor and is centred on it
								// vertically, then clamped. Example: y 20, height 16, top 10 and
								// offset 4 give 12, raised to 14. The bottom clamp runs last, so
								// it wins when the two conflict.
								int labelX = x - offset - labelWidth;
								int labelY = y - labelHeight / 2;
								labelY = Math.Max(labelY, top + offset);
								if (labelY + labelHeight > bottom)
								{
									labelY = bottom - labelHeight;
								}
								this._label.ᜊ(labelX);
								this._label.ᜋ(labelY);
								drawer.ᜀ((bud)this._label);
								ᠵ position = labelInfo.ᜏ();
								// A manual offset is applied after the first hand-off to the
								// drawer, scaled like DataLabel.Place but never flipped. The label
								// is then handed to the drawer again.
								if (!position.ipm())
								{
									double offsetX = position.ᜠ();
									double offsetY = position.ᜡ();
									SeriesRenderer.SeriesLine.SeriesLineLabel movedX = this._label;
									movedX.ᜊ(movedX.ᝤ() + (int)(offsetX * drawer.nvr()));
									SeriesRenderer.SeriesLine.SeriesLineLabel movedY = this._label;
									movedY.ᜋ(movedY.ᝥ() + (int)(offsetY * drawer.ᜎ()));
									drawer.ᜀ((bud)this._label);
								}
							}
						}
					}
					// Dropping the label object makes HasLabel false, so RenderLabel skips this
					// line.
					if (!hasLabel)
					{
						this._label = null;
					}
				}
				else
				{
					this._polyline = null;
				}
			}
			finally
			{
				this._categoryAxis = null;
				this._valueAxis = null;
				this._points = null;
				context.nyi().ᜀ();
			}
		}

		private void RenderLine(bvg context)
		{
			if (this.HasPolyline())
			{
				Canvas2 canvas = context.ᜆ();
				CellBorderInfo pen = context.ᜀ(this.GetFormat().Format.Line, 1584f, LineCapStyle.ᜀ, LineJoinStyle.ᜂ);
				canvas.__n0bfc9a9724407b77d658955c(pen, this._polyline, 0, this._polyline.Length);
			}
		}

		/// <summary>
		/// The label is drawn with the fill and line of the label info's own ᜆ() format, not per
		/// point.
		/// </summary>
		private void RenderLabel(bvg context)
		{
			if (this.HasLabel())
			{
				SpreadsheetGear.Charts.IChartFormat labelFormat = this.GetFormat().jmk().ᜆ();
				this._label.ᜀ(context, labelFormat.Fill, labelFormat.Line);
			}
		}

		#endregion

		#region Internal Nested Types

		internal class SeriesLineCollection
		{
			private readonly SeriesRenderer _renderer;

			private readonly System.Collections.Generic.List<SeriesRenderer.SeriesLine> _lines;

			internal SeriesLineCollection(SeriesRenderer renderer)
			{
				this._renderer = renderer;
				this._lines = new System.Collections.Generic.List<SeriesRenderer.SeriesLine>();
			}

			internal ChartDrawer GetDrawer()
			{
				return this.GetRenderer().GetSeriesFormat();
			}

			internal int GetCount()
			{
				return this._lines.Count;
			}

			internal ᠱ.ᜃ GetSeries()
			{
				return this._renderer.GetSeries();
			}

			internal SeriesRenderer GetRenderer()
			{
				return this._renderer;
			}

			/// <summary>
			/// Only lines whose ᜈ() is true get a SeriesLine, so GetCount can be smaller than the
			/// series' line count.
			/// </summary>
			internal void Build()
			{
				ᠱ.ᜃ.atj.atk lines = this.GetSeries().jcd();
				for (int count = lines.ᜀ(), i = 0; i < count; i++)
				{
					ᠱ.ᜃ.atj line = lines.ᜀ(i);
					if (line.ᜈ())
					{
						SeriesRenderer.SeriesLine seriesLine = new SeriesRenderer.SeriesLine(this);
						seriesLine.Initialize(line);
						this._lines.Add(seriesLine);
					}
				}
			}

			internal void Layout(bvg context)
			{
				for (int count = this.GetCount(), i = 0; i < count; i++)
				{
					this._lines[i].Layout(context);
				}
			}

			/// <summary>
			/// RenderLines and RenderLabels below are called from RenderLayer on layers ᩔ.ᜅ and
			/// ᩔ.ᜆ, after Layout has run during Render.
			/// </summary>
			internal void RenderLines(bvg context)
			{
				for (int count = this.GetCount(), i = 0; i < count; i++)
				{
					this._lines[i].RenderLine(context);
				}
			}

			internal void RenderLabels(bvg context)
			{
				for (int count = this.GetCount(), i = 0; i < count; i++)
				{
					this._lines[i].RenderLabel(context);
				}
			}
		}

		/// <summary>
		/// Text cell for a series line's label. It reports the same cell kind as a data label but
		/// returns ᠥ.SeriesLineLabel from its protected override.
		/// </summary>
		private class SeriesLineLabel : bud
		{
			#region Private Instance Fields

			private readonly SeriesRenderer.SeriesLine _owner;

			private SeriesAccessor.aum _label;

			#endregion

			#region Internal Constructors

			internal SeriesLineLabel(SeriesRenderer.SeriesLine owner)
			{
				this._owner = owner;
			}

			#endregion

			#region Internal Methods

			internal override CellKind ᜄ()
			{
				return CellKind.DataLabel;
			}

			internal void Initialize(SeriesAccessor.aum label)
			{
				this._label = label;
			}

			#endregion

			#region Protected Methods

			protected override ᠥ __n95b288c7633f4e7d31ece51d()
			{
				return ᠥ.SeriesLineLabel;
			}

			#endregion

			#region Private Methods

			private ChartDrawer GetDrawer()
			{
				return this._owner.GetDrawer();
			}

			private SeriesAccessor.aum GetLabel()
			{
				return this._label;
			}

			#endregion
		}

		#endregion
	}

	#endregion
}
