/*
 * Turns each series' points into drawable shapes and positioned data labels, one nested renderer
 * per chart type. In RenderPlot a renderer walks the series' points and decides for each one
 * whether to skip it, break the shape there, or plot it, based on the display-blanks setting. It
 * gets coordinates from the context's category and value axes, fills its own shape object, creates
 * labels through the shared label collection and, when the series has them, adds leader-line
 * points. RenderOverlay later draws the stored shape, gated on the context's command and text
 * alignment. The column renderer sets its bar-geometry fields in RenderPlot, and
 * AdjustCategoryPosition reads them, so it only centres on bars after a RenderPlot.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using SpreadsheetGear.Charts;

internal abstract partial class SeriesRenderer
{
	/// <summary>
	/// Common base for the chart-type renderers below; it only forwards the owning list to
	/// SeriesRenderer.
	/// </summary>
	internal abstract class ChartGroupRenderer : SeriesRenderer
	{
		internal ChartGroupRenderer(SeriesList owner)
			: base(owner)
		{
		}

		/// <summary>
		/// Builds one filled area between an upper edge at each point's value and a lower edge at
		/// its base, split into separate pieces wherever a point is skipped.
		/// </summary>
		internal class AreaRenderer : ChartGroupRenderer
		{
			/// <summary>
			/// Created once per renderer, refilled on every RenderPlot and drawn by RenderOverlay.
			/// </summary>
			private AreaShapes.AreaPathShape areaPath;
			internal AreaRenderer(SeriesList owner)
				: base(owner)
			{
				areaPath = new AreaShapes.AreaPathShape(this);
			}

			[SpecialName]
			internal AreaShapes.AreaPathShape AreaPath()
			{
				return areaPath;
			}

			internal override void RenderPlot(RenderContext context)
			{
				ChartGroup chartGroup = ChartGroup();
				AxisScale categoryAxis = context.ᜀ(AxisType.Category);
				AxisScale valueAxis = context.ᜀ(AxisType.Value);
				PointValue.PointValues points = DataPoints();
				bool blanksAsZero = BlanksAsZero();
				bool stacked = chartGroup.IsStackedOrPercent();
				bool hasLeaderLines = HasLeaderLines();
				// When the category axis reports ᜪ, any point whose ᜆ is nonzero is treated like a
				// blank and breaks the area.
				bool skipFlagged = categoryAxis.ᜪ();
				// Fallback base used for points that carry no base of their own (ᜄ false); it
				// depends on whether the group is stacked or percent.
				double zero = valueAxis.ᜀ(stacked);
				int count = points.ᜀ();
				// The point count is passed through the category axis's ᜇ, and that result bounds
				// the loop and every reservation below.
				count = categoryAxis.ᜇ(count);
				// Context list slots 0 and 1 hold the upper and lower edges of the current
				// unbroken run; they are reused for every run and cleared after each flush.
				List<CellValue2> upper = context.ᜁ(0, count);
				List<CellValue2> lower = context.ᜁ(1, count);
				areaPath.ᜁ(1);
				labels.Reserve(count);
				if (hasLeaderLines)
				{
					leaderLines.ResetAll(count);
				}
				// int.MinValue sentinels make sure the first plotted point never matches the
				// previous one and is always added.
				int lastX = int.MinValue;
				int lastTop = int.MinValue;
				int lastBottom = int.MinValue;
				for (int i = 0; i < count; i++)
				{
					PointValue point = points.ᜀ(i);
					// A break hands the run collected so far to the path and empties both lists,
					// so the next plotted point starts a new piece; for example points 0–2
					// plotted, 3 blank and 4–5 plotted give two pieces.
					if ((skipFlagged && point.ᜆ() != 0) || !(point.ᜃ() | blanksAsZero))
					{
						areaPath.ᜀ(upper, lower);
						upper.Clear();
						lower.Clear();
						continue;
					}
					double category = point.ᜈ();
					double value = point.ᜌ();
					// The point's own base (ᜎ) is used when it has one, otherwise the axis
					// fallback computed above.
					double baseValue = ((!point.ᜄ()) ? zero : point.ᜎ());
					int x = categoryAxis.ᜂ(category);
					int top = valueAxis.ᜂ(value);
					int bottom = valueAxis.ᜂ(baseValue);
					// Consecutive points that land on the same x, top and bottom collapse into one
					// vertex, and only the first of them gets a leader-line point and a label.
					if (lastX != x || lastTop != top || lastBottom != bottom)
					{
						upper.Add(new CellValue2(x, top));
						lower.Add(new CellValue2(x, bottom));
						lastX = x;
						lastTop = top;
						lastBottom = bottom;
						if (hasLeaderLines)
						{
							AddLeaderLinePoint(context, i, x, top);
						}
						// The label is centred on x and halfway between the two edges: with top
						// 40, bottom 100 and a 20-pixel-high label, centerY is 70 and labelY is
						// 60.
						if ((point.ᜃ() || point.ᜀ()) && labels.CreateLabel(context, point) is DataLabel label)
						{
							int width = label.ᝣ();
							int height = label.cne();
							int centerX = x;
							int centerY = (top + bottom) / 2;
							int labelX = centerX - width / 2;
							int labelY = centerY - height / 2;
							labels.AddLabel(label, labelX, labelY);
						}
					}
				}
				// Flushes the final run, which stays in the lists because inside the loop only a
				// break flushes.
				areaPath.ᜀ(upper, lower);
			}

			/// <summary>
			/// Draws nothing in the shadow pass or when the context's alignment is not Center.
			/// </summary>
			internal override void RenderOverlay(RenderContext context)
			{
				if (context.ᜡ() == RenderCommand.SeriesShadow)
				{
					return;
				}
				TextAlignment alignment = context.ogl();
				if (alignment != TextAlignment.Center)
				{
					return;
				}
				areaPath.ᜀ(context);
			}
		}

		/// <summary>
		/// Places each point's bar inside its category slot, side by side with the bars of the
		/// other series, using the group's gap width and overlap. All widths are in category units,
		/// where one slot is 1.0 wide.
		/// </summary>
		internal class ColumnRenderer : ChartGroupRenderer
		{
			private readonly ColumnShapes.ColumnSeriesShape columnShape;

			/// <summary>
			/// Holds SeriesCount(), the number of renderers in the owning list, which is also the
			/// number of bars that share one slot.
			/// </summary>
			private int categoryCount;

			/// <summary>
			/// Used in GetBarBounds as this bar's position among the bars in a slot.
			/// </summary>
			private int seriesIndex;

			private double gapRatio;

			private double overlapRatio;

			/// <summary>
			/// barWidth, gapOffset and overlapOffset are derived in RenderPlot and reused by
			/// GetBarBounds for every point and by AdjustCategoryPosition.
			/// </summary>
			private double barWidth;

			private double gapOffset;

			private double overlapOffset;

			internal ColumnRenderer(SeriesList owner)
				: base(owner)
			{
				columnShape = new ColumnShapes.ColumnSeriesShape(this);
			}

			[SpecialName]
			internal ColumnShapes.ColumnSeriesShape ColumnShape()
			{
				return columnShape;
			}

			/// <summary>
			/// With more than one bar per slot, returns the centre of this series' bar for the
			/// category; with one bar (or before any RenderPlot, when categoryCount is 0) the
			/// position is unchanged.
			/// </summary>
			internal override double AdjustCategoryPosition(double position)
			{
				if (categoryCount > 1)
				{
					GetBarBounds(position, out var start, out var end);
					position = (start + end) / 2.0;
				}
				return position;
			}

			internal override void RenderPlot(RenderContext context)
			{
				ChartGroup chartGroup = ChartGroup();
				AxisScale categoryAxis = context.ᜀ(AxisType.Category);
				AxisScale valueAxis = context.ᜀ(AxisType.Value);
				PointValue.PointValues points = DataPoints();
				bool blanksAsZero = BlanksAsZero();
				bool stacked = chartGroup.IsStackedOrPercent();
				bool isVertical = chartGroup.IsHorizontalBar();
				bool categoryReversed = categoryAxis.ᜮ();
				bool valueReversed = valueAxis.ᜮ();
				bool hasLeaderLines = HasLeaderLines();
				double zero = valueAxis.ᜀ(stacked);
				categoryCount = SeriesCount();
				seriesIndex = Model().jfd();
				// The sign is flipped so that a positive Overlap setting shrinks the total slot
				// width and widens the bars.
				gapRatio = chartGroup.GapWidth / 100.0;
				overlapRatio = -ChartGroup().Overlap / 100.0;
				double slots = categoryCount;
				double gap = gapRatio;
				double overlap = overlapRatio * (categoryCount - 1);
				// Example with 3 series, GapWidth 150 and Overlap 0: total = 3 + 1.5 + 0 = 4.5,
				// barWidth ≈ 0.222 and gapOffset ≈ 0.167. With Overlap 50 instead, the overlap
				// term is -0.5 × 2 = -1.0, total is 3.5 and barWidth ≈ 0.286.
				double total = slots + gap + overlap;
				barWidth = 1.0 / total;
				gapOffset = gapRatio * barWidth / 2.0;
				overlapOffset = overlapRatio * barWidth;
				int count = points.ᜀ();
				count = categoryAxis.ᜇ(count);
				columnShape.ᜁ(count);
				labels.Reserve(count);
				if (hasLeaderLines)
				{
					leaderLines.ResetAll(count);
				}
				int labelGap = context.ᜏ();
				for (int i = 0; i < count; i++)
				{
					PointValue point = points.ᜀ(i);
					// A point is skipped unless ᜃ is true, or ᜀ is true while blanks are shown as
					// zero; skipped points leave no bar and never split anything.
					if (!point.ᜃ() && (!point.ᜀ() || !blanksAsZero))
					{
						continue;
					}
					double category = point.ᜈ();
					double value = point.ᜌ();
					double baseValue = point.ᜄ() ? point.ᜎ() : zero;
					GetBarBounds(category, out var start, out var end);
					int categoryStart = categoryAxis.ᜂ(start);
					int categoryEnd = categoryAxis.ᜂ(end);
					int valuePixel = valueAxis.ᜂ(value);
					int basePixel = valueAxis.ᜂ(baseValue);
					// If the bar's two category edges land on the same pixel, the far edge moves
					// out by one so the bar keeps a nonzero extent.
					if (categoryStart == categoryEnd)
					{
						categoryEnd++;
					}
					int x1;
					int x2;
					int y1;
					int y2;
					// For horizontal bars the value runs along x and the category along y;
					// otherwise the other way round.
					if (isVertical)
					{
						x1 = valuePixel;
						x2 = basePixel;
						y1 = categoryStart;
						y2 = categoryEnd;
					}
					else
					{
						x1 = categoryStart;
						x2 = categoryEnd;
						y1 = valuePixel;
						y2 = basePixel;
					}
					// Taking the smaller coordinate as left and top gives the same rectangle
					// whether the value lies above or below its base.
					int left = Math.Min(x1, x2);
					int top = Math.Min(y1, y2);
					int width = ArrayHelper.ᜀ(x2 - x1);
					int height = ArrayHelper.ᜀ(y2 - y1);
					columnShape.ᜀ(left, top, width, height, i);
					if (hasLeaderLines)
					{
						// The leader-line point sits at the value end of the bar, in the middle of
						// its category extent.
						AddLeaderLinePoint(context, i, isVertical ? valuePixel : (categoryStart + categoryEnd) / 2, isVertical ? (categoryStart + categoryEnd) / 2 : valuePixel);
					}
					DataLabel label = labels.CreateLabel(context, point);
					if (label == null)
					{
						continue;
					}
					// The label starts centred on the bar; anchor starts at the value midpoint and
					// is the value later checked before the label is kept.
					DataLabelPosition position = label.Position();
					int labelWidth = label.ᝣ();
					int labelHeight = label.cne();
					int centerX = left + width / 2;
					int centerY = top + height / 2;
					int labelX = centerX - labelWidth / 2;
					int labelY = centerY - labelHeight / 2;
					double anchor = baseValue + (value - baseValue) / 2.0;
					if (position != DataLabelPosition.Center)
					{
						int edge = 0;
						// before selects the side of edge the label goes on: for column charts it
						// puts the label below edge (larger y), and for horizontal bars to the
						// left of it. It is true when the value lies below its base on a normal
						// axis and reverses on a reversed value axis; InsideEnd inverts it again
						// so the label sits inside the bar. Example: a column with value 5, base 0
						// and OutsideEnd gives before false, so labelY = edge - labelGap -
						// labelHeight, just above the bar end.
						bool before = (valueReversed ? (value >= baseValue) : (value < baseValue));
						switch (position)
						{
						case DataLabelPosition.InsideBase:
							edge = basePixel;
							anchor = Math.Min(value, baseValue);
							break;
						case DataLabelPosition.InsideEnd:
							edge = valuePixel;
							anchor = value;
							before = !before;
							break;
						case DataLabelPosition.OutsideEnd:
							edge = valuePixel;
							anchor = value;
							break;
						}
						if (isVertical)
						{
							if (before)
							{
								labelX = edge - labelGap - labelWidth;
							}
							else
							{
								labelX = edge + labelGap;
							}
						}
						else if (before)
						{
							labelY = edge + labelGap;
						}
						else
						{
							labelY = edge - labelGap - labelHeight;
						}
					}
					// The flips go to Place so that a manual label offset moves in the direction
					// of each reversed axis.
					bool flipX = isVertical ? valueReversed : categoryReversed;
					bool flipY = (isVertical ? categoryReversed : valueReversed);
					// The label is kept only when the value axis's ᜀ check on anchor passes;
					// otherwise the label that was created is dropped.
					if (valueAxis.ᜀ(anchor, true, true))
					{
						labels.AddPositionedLabel(label, labelX, labelY, flipX, flipY);
					}
				}
			}

			internal override void RenderOverlay(RenderContext context)
			{
				if (context.ᜡ() == RenderCommand.SeriesShadow)
				{
					return;
				}
				TextAlignment alignment = context.ogl();
				if (alignment != TextAlignment.Center)
				{
					return;
				}
				columnShape.ᜀ(context);
			}

			/// <summary>
			/// Example with 3 series, barWidth ≈ 0.222, gapOffset ≈ 0.167 and no overlap. For
			/// seriesIndex 1 at category 2: slotStart = 1.667, start = 1.889 and end = 2.111. With
			/// zero overlap the end snaps to the next bar's start so adjacent bars meet exactly.
			/// The last bar's end is capped at the slot end, or pinned to it when the gap is zero.
			/// </summary>
			private void GetBarBounds(double category, out double start, out double end)
			{
				double slotStart = category - 0.5 + gapOffset;
				double offset = (barWidth + overlapOffset) * (double)seriesIndex;
				start = slotStart + offset;
				end = start + barWidth;
				if (seriesIndex == categoryCount - 1)
				{
					double slotEnd = slotStart + 1.0;
					if (gapRatio == 0.0)
					{
						end = slotEnd;
					}
					else
					{
						end = Math.Min(slotEnd, end);
					}
				}
				else
				{
					double nextOffset = (barWidth + overlapOffset) * (double)(seriesIndex + 1);
					double nextStart = slotStart + nextOffset;
					if (overlapRatio == 0.0)
					{
						end = nextStart;
					}
					else if (overlapRatio < 0.0)
					{
						// A negative overlapRatio (positive Overlap) spreads bars wider than their
						// spacing, so the larger end is kept; a positive ratio keeps the smaller
						// one.
						end = Math.Max(nextStart, end);
					}
					else
					{
						end = Math.Min(nextStart, end);
					}
				}
			}
		}

		/// <summary>
		/// Makes no shapes of its own: RenderPlot only refreshes the series' label sources and
		/// RenderOverlay draws nothing.
		/// </summary>
		internal class LineRenderer : ChartGroupRenderer
		{
			internal LineRenderer(SeriesList owner)
				: base(owner)
			{
			}

			internal override void RenderPlot(RenderContext context)
			{
				RefreshLabels();
			}

			internal override void RenderOverlay(RenderContext context)
			{
			}
		}

		/// <summary>
		/// Like the line renderer, only refreshes label sources and draws nothing in the overlay
		/// pass.
		/// </summary>
		internal class ScatterRenderer : ChartGroupRenderer
		{
			internal ScatterRenderer(SeriesList owner)
				: base(owner)
			{
			}

			internal override void RenderPlot(RenderContext context)
			{
				RefreshLabels();
			}

			internal override void RenderOverlay(RenderContext context)
			{
			}
		}

		/// <summary>
		/// Serves both real bubble charts (IsBubbleChart), which draw circles sized from each
		/// point's ᜎ, and other series of the bubble shape kind, which draw markers sized from each
		/// point's label format.
		/// </summary>
		internal class BubbleRenderer : ChartGroupRenderer
		{
			private readonly BubbleShapes.BubbleSeriesShape bubbleShape;

			internal BubbleRenderer(SeriesList owner)
				: base(owner)
			{
				bubbleShape = new BubbleShapes.BubbleSeriesShape(this);
			}

			[SpecialName]
			internal BubbleShapes.BubbleSeriesShape BubbleShape()
			{
				return bubbleShape;
			}

			internal override void RenderPlot(RenderContext context)
			{
				ChartGroup chartGroup = ChartGroup();
				ChartTransform transform = context.ᜅ();
				ChartLayout2.SeriesDataSet dataSet = SeriesData();
				AxisScale categoryAxis = context.ᜀ(AxisType.Category);
				AxisScale valueAxis = context.ᜀ(AxisType.Value);
				SeriesData series = Dataset();
				PointValue.PointValues points = DataPoints();
				SeriesData.PointSet.PointSeries.PointLabels pointLabels = CategoryData();
				bool blanksAsZero = BlanksAsZero();
				bool isBubbleKind = chartGroup.IsBubbleKind();
				bool isBubble = chartGroup.IsBubbleChart();
				bool isSmooth = series.Smooth;
				bool hasLeaderLines = HasLeaderLines();
				int count = points.ᜀ();
				// Only non-bubble-kind series limit the point count through the category axis.
				if (!isBubbleKind)
				{
					count = categoryAxis.ᜇ(count);
				}
				bool sizeIsArea = chartGroup.SizeRepresents == SizeRepresents.Area;
				bool showNegativeBubbles = chartGroup.ShowNegativeBubbles;
				double bubbleScale = chartGroup.BubbleScale;
				// Bubble sizes are scaled against this maximum; when it is not positive no bubble
				// is drawn at all.
				double maxSize = (showNegativeBubbles ? dataSet.ᜅ() : dataSet.ᜄ());
				double baseSize = context.ogd();
				int lastX = int.MinValue;
				int lastY = int.MinValue;
				int labelGap = context.ᜏ();
				DataLabelSource lastSource = null;
				DataLabelSource.LabelFormat defaultFormat = pointLabels.ᜰ().ᜋ();
				// These are the flags passed with the next drawn point to record what came just
				// before it. After a skipped point they hold the gap or break flags, and after
				// every processed point they return to normFlags; bubble charts use None
				// throughout.
				ViewFlags normalFlags;
				ViewFlags gapFlags;
				ViewFlags breakFlags;
				if (isBubble)
				{
					normalFlags = ViewFlags.None;
					gapFlags = ViewFlags.None;
					breakFlags = ViewFlags.None;
				}
				else
				{
					normalFlags = ViewFlags.Grid;
					gapFlags = ((!BlanksNotPlotted()) ? ViewFlags.Grid : ViewFlags.None);
					breakFlags = ViewFlags.Grid;
				}
				ViewFlags flags = normalFlags;
				bubbleShape.ᜀ(count, isBubble, isSmooth);
				labels.Reserve(count);
				if (hasLeaderLines)
				{
					leaderLines.ResetAll(count);
				}
				for (int j = 0; j < count; j++)
				{
					PointValue point = points.ᜀ(j);
					// Break, gap and unplotted-blank points draw nothing but set the flags that go
					// with the next drawn point.
					if (point.ᜁ())
					{
						flags = breakFlags;
						continue;
					}
					if (point.ᜂ())
					{
						flags = gapFlags;
						continue;
					}
					if (point.ᜀ() && !blanksAsZero)
					{
						flags = gapFlags;
						continue;
					}
					bool draw = false;
					bool visible = false;
					double category = point.ᜈ();
					double value = point.ᜌ();
					int x = categoryAxis.ᜂ(category);
					int y = valueAxis.ᜂ(value);
					int size = 0;
					MarkerStyle markerStyle = MarkerStyle.None;
					if (isBubble)
					{
						markerStyle = MarkerStyle.Circle;
						if (maxSize > 0.0)
						{
							double bubbleSize = point.ᜎ();
							// With ShowNegativeBubbles, a negative size is drawn at its magnitude
							// and the Ruler flag is added for that point.
							if (bubbleSize < 0.0 && showNegativeBubbles)
							{
								bubbleSize = Math.Abs(bubbleSize);
								flags |= ViewFlags.Ruler;
							}
							if (bubbleSize > 0.0)
							{
								draw = (visible = true);
								// Example without area scaling: size 50 against a maximum of 200
								// gives percent 25, so a base size of 40 becomes 10; with
								// BubbleScale 100 the second ScaleByArea returns it unchanged and
								// size is 10.
								double percent = bubbleSize * 100.0 / maxSize;
								double diameter = baseSize;
								diameter = ((!sizeIsArea) ? (diameter * percent / 100.0) : ScaleByArea(diameter, percent));
								diameter = ScaleByArea(diameter, bubbleScale);
								size = (int)diameter;
							}
						}
					}
					else
					{
						DataLabelSource source = pointLabels.ᜀ(j, false, true, true);
						// For non-bubble series, a point is redrawn only when its position or its
						// label source differs from the last drawn one; a repeat draws nothing but
						// still gets a leader-line point.
						if (lastX != x || lastY != y || !ReferenceEquals(lastSource, source))
						{
							draw = true;
							DataLabelSource.LabelFormat format = ((source == null) ? defaultFormat : source.ᜋ());
							int markerSize = format.ᜑ();
							size = transform.ᜇ(markerSize);
							markerStyle = format.jbx();
							// A point outside either axis's ᜀ check is still passed to the shape,
							// with MarkerStyle.None, and gets no label.
							visible = categoryAxis.ᜀ(category, true, true) && valueAxis.ᜀ(value, true, true);
							lastX = x;
							lastY = y;
							lastSource = source;
						}
					}
					if (draw)
					{
						if (!visible)
						{
							markerStyle = MarkerStyle.None;
						}
						bubbleShape.ᜀ(x, y, size, markerStyle, j, flags);
						if (visible)
						{
							DataLabel label = labels.CreateLabel(context, point);
							if (label != null)
							{
								DataLabelPosition position = label.Position();
								int labelWidth = label.ᝣ();
								int labelHeight = label.cne();
								int labelX = x - labelWidth / 2;
								int labelY = y - labelHeight / 2;
								// Side labels keep a gap from the bubble edge: with size 30 and a
								// gap of 4 the distance is 19, so Right places the label at x +
								// 19.
								int distance = size / 2 + labelGap;
								switch (position)
								{
								case DataLabelPosition.Left:
									labelX = x - distance - labelWidth;
									break;
								case DataLabelPosition.Right:
									labelX = x + distance;
									break;
								case DataLabelPosition.Above:
									labelY = y - distance - labelHeight;
									break;
								case DataLabelPosition.Below:
									labelY = y + distance;
									break;
								}
								labels.AddLabel(label, labelX, labelY);
							}
						}
					}
					if (hasLeaderLines)
					{
						AddLeaderLinePoint(context, j, x, y);
					}
					flags = normalFlags;
				}
			}

			/// <summary>
			/// Unlike the other renderers here, this has no shadow-pass check; only the alignment
			/// gate applies.
			/// </summary>
			internal override void RenderOverlay(RenderContext context)
			{
				TextAlignment alignment = context.ogl();
				if (alignment != TextAlignment.Center)
				{
					return;
				}
				bubbleShape.ᜀ(context);
			}

			/// <summary>
			/// Returns the diameter unchanged at 100 percent. Otherwise it truncates the diameter
			/// to an integer, halves it, combines BetaHelper.ᜁ(radius, 2.0) with percent/100, and
			/// doubles the square root of that.
			/// </summary>
			private double ScaleByArea(double diameter, double percent)
			{
				if (percent != 100.0)
				{
					diameter = (int)diameter;
					double radius = diameter / 2.0;
					double area = Math.PI * BetaHelper.ᜁ(radius, 2.0) * percent / 100.0 / Math.PI;
					diameter = Math.Sqrt(area) * 2.0;
				}
				return diameter;
			}
		}

		/// <summary>
		/// Lays out pie slices around a centre taken from the options bounds, advancing the start
		/// angle by each plotted slice's sweep.
		/// </summary>
		internal class PieRenderer : ChartGroupRenderer
		{
			private readonly PieShapes.PieSliceShape sliceShape;

			internal PieRenderer(SeriesList owner)
				: base(owner)
			{
				sliceShape = new PieShapes.PieSliceShape(this);
			}

			[SpecialName]
			internal PieShapes.PieSliceShape SliceShape()
			{
				return sliceShape;
			}

			internal override void RenderPlot(RenderContext context)
			{
				ChartGroup chartGroup = ChartGroup();
				SeriesData series = Dataset();
				PointValue.PointValues points = DataPoints();
				SeriesData.PointSet.PointSeries.PointLabels pointLabels = CategoryData();
				bool blanksAsZero = BlanksAsZero();
				CellRange bounds = Options().ᜈ();
				int centerX = (bounds.ᜀ() + bounds.ᜅ()) / 2;
				int centerY = (bounds.ᜁ() + bounds.ᜇ()) / 2;
				// outerRadius is the horizontal distance from the centre to the bounds' ᜀ
				// coordinate.
				int outerRadius = ArrayHelper.ᜀ(centerX - bounds.ᜀ());
				double explosion = series.Explosion;
				double unit = 1.0;
				double explosionRatio = explosion * 0.01;
				double scale = unit + explosionRatio;
				double radiusRatio = 1.0 / scale;
				// The series explosion shrinks the drawn radius so exploded slices still fit:
				// explosion 25 gives radiusRatio 0.8, so an outerRadius of 100 becomes a radius of
				// 80.
				int radius = (int)((double)outerRadius * radiusRatio);
				int diameter = radius * 2;
				int count = points.ᜀ();
				double total = 0.0;
				if (count > 0)
				{
					total = Model().ᜏ().ᜎ();
					// A non-positive total sets count to 0, so no slice or label is made and the
					// sweep division below never runs with that total.
					if (total <= 0.0)
					{
						count = 0;
					}
				}
				// Slices start 90 degrees before FirstSliceAngle; each sweep is |value| / total ×
				// 360, so values 1 and 3 give sweeps of 90 and 270. Skipped points do not advance
				// the angle.
				float angle = (float)(chartGroup.FirstSliceAngle - 90.0);
				sliceShape.ᜁ(count);
				labels.Reserve(count);
				for (int i = 0; i < count; i++)
				{
					PointValue point = points.ᜀ(i);
					if (!point.ᜃ() && (!point.ᜀ() || !blanksAsZero))
					{
						continue;
					}
					float sweep = (float)(Math.Abs(point.ᜌ()) / total * 360.0);
					int x;
					int y;
					int pointExplosion = pointLabels.ᜋ(i).ᜌ().ᜀ();
					// A point's own explosion pushes its slice centre out along the slice
					// bisector: 20 percent with radiusRatio 0.8 and outerRadius 100 moves it by 16
					// pixels.
					if (pointExplosion > 0)
					{
						double distance = (double)pointExplosion / 100.0 * radiusRatio;
						GetRadialPoint(distance, outerRadius, angle, sweep, centerX, centerY, out x, out y);
					}
					else
					{
						x = centerX;
						y = centerY;
					}
					int left = x - radius;
					int top = y - radius;
					// A zero diameter adds no slice shape, but the label is still placed.
					if (diameter > 0)
					{
						sliceShape.ᜀ(left, top, diameter, diameter, angle, sweep, i);
					}
					if (labels.CreateLabel(context, point) is DataLabel label)
					{
						label.Position();
						int labelWidth = label.ᝣ();
						int labelHeight = label.cne();
						// The label centre sits along the bisector at half the drawn radius from
						// the slice centre.
						double labelDistance = 0.5 * radiusRatio;
						GetRadialPoint(labelDistance, outerRadius, angle, sweep, x, y, out var labelCenterX, out var labelCenterY);
						int labelX = labelCenterX - labelWidth / 2;
						int labelY = labelCenterY - labelHeight / 2;
						labels.AddLabel(label, labelX, labelY);
					}
					angle += sweep;
				}
			}

			internal override void RenderOverlay(RenderContext context)
			{
				if (context.ᜡ() == RenderCommand.SeriesShadow)
				{
					return;
				}
				TextAlignment alignment = context.ogl();
				if (alignment != TextAlignment.Center)
				{
					return;
				}
				sliceShape.ᜀ(context);
			}

			/// <summary>
			/// The angle is taken as 360 minus the bisector, and y is subtracted. Example: start
			/// angle -90 and sweep 90 give a bisector of -45 and an angle of 405 degrees, so a
			/// length of 40 yields x = centerX + 28 and y = centerY - 28.
			/// </summary>
			private void GetRadialPoint(double distance, double radius, double startAngle, double sweep, int centerX, int centerY, out int x, out int y)
			{
				double length = distance * radius;
				double angle = 360.0 - (startAngle + sweep / 2.0);
				double radians = Math.PI * angle / 180.0;
				double sin = Math.Sin(radians);
				double cos = Math.Cos(radians);
				x = centerX + (int)(length * cos);
				y = centerY - (int)(length * sin);
			}
		}

		/// <summary>
		/// Adds PlaceLabel, shared by the range and marker renderers, which centres any created
		/// label on a given point.
		/// </summary>
		internal abstract class LabeledRenderer : ChartGroupRenderer
		{
			internal LabeledRenderer(SeriesList owner)
				: base(owner)
			{
			}

			private void PlaceLabel(RenderContext context, PointValue point, int x, int y)
			{
				if (labels.CreateLabel(context, point) is DataLabel label)
				{
					label.Position();
					int width = label.ᝣ();
					int height = label.cne();
					int labelX = x - width / 2;
					int labelY = y - height / 2;
					labels.AddLabel(label, labelX, labelY);
				}
			}

			/// <summary>
			/// Collects one path from every kept point's scale position; points are dropped, not
			/// split, when ᜃ is false and blanks are not shown as zero.
			/// </summary>
			internal class RangeRenderer : LabeledRenderer
			{
				private AreaShapes.AreaPathShape rangePath;

				internal RangeRenderer(SeriesList owner)
					: base(owner)
				{
					rangePath = new AreaShapes.AreaPathShape(this);
				}

				[SpecialName]
				internal AreaShapes.AreaPathShape RangeShape()
				{
					return rangePath;
				}

				internal override void RenderPlot(RenderContext context)
				{
					ChartGroup();
					Cell cell = context.ᜆ();
					AxisScale.AxisScaleEx scale = context.ᜫ();
					PointValue.PointValues points = DataPoints();
					bool blanksAsZero = BlanksAsZero();
					int count = points.ᜀ();
					List<CellValue2> path = context.ᜁ(0, count);
					rangePath.ᜁ(1);
					labels.Reserve(count);
					for (int i = 0; i < count; i++)
					{
						PointValue point = points.ᜀ(i);
						if (!point.ᜃ() && !blanksAsZero)
						{
							continue;
						}
						// The scale returns both the path vertex and a separate label position for
						// the point.
						scale.ᜀ(cell, i, point.ᜌ(), out var x, out var y, out var labelX, out var labelY);
						path.Add(new CellValue2(x, y));
						PlaceLabel(context, point, labelX, labelY);
					}
					rangePath.ᜀ(path);
				}

				internal override void RenderOverlay(RenderContext context)
				{
					if (context.ᜡ() == RenderCommand.SeriesShadow)
					{
						return;
					}
					TextAlignment alignment = context.ogl();
					if (alignment != TextAlignment.Center)
					{
						return;
					}
					rangePath.ᜀ(context);
				}
			}

			/// <summary>
			/// Draws markers at scale positions, with the same break and gap flag handling as the
			/// bubble renderer's marker mode.
			/// </summary>
			internal class MarkerRenderer : LabeledRenderer
			{
				private readonly BubbleShapes.BubbleSeriesShape markerShape;

				internal MarkerRenderer(SeriesList owner)
					: base(owner)
				{
					markerShape = new BubbleShapes.BubbleSeriesShape(this);
				}

				[SpecialName]
				internal BubbleShapes.BubbleSeriesShape MarkerShape()
				{
					return markerShape;
				}

				internal override void RenderPlot(RenderContext context)
				{
					ChartGroup();
					Cell cell = context.ᜆ();
					ChartTransform transform = context.ᜅ();
					AxisScale.AxisScaleEx scale = context.ᜫ();
					SeriesData series = Dataset();
					PointValue.PointValues points = DataPoints();
					SeriesData.PointSet.PointSeries.PointLabels pointLabels = CategoryData();
					bool blanksAsZero = BlanksAsZero();
					bool isSmooth = series.Smooth;
					int count = points.ᜀ();
					// When the point count equals the scale's ᜊ, one extra pass revisits point 0
					// with no marker, size or label. For example, 5 points with ᜊ equal to 5 give
					// 6 passes, the last one using index 0.
					bool closed = count == scale.ᜊ();
					if (closed)
					{
						count++;
					}
					DataLabelSource.LabelFormat defaultFormat = pointLabels.ᜰ().ᜋ();
					ViewFlags normalFlags = ViewFlags.Grid;
					ViewFlags gapFlags = ((!BlanksNotPlotted()) ? ViewFlags.Grid : ViewFlags.None);
					ViewFlags breakFlags = ViewFlags.Grid;
					ViewFlags flags = normalFlags;
					markerShape.ᜀ(count, false, isSmooth);
					labels.Reserve(count);
					for (int i = 0; i < count; i++)
					{
						bool isClosingPoint = closed && i == count - 1;
						int index = (isClosingPoint ? 0 : i);
						PointValue point = points.ᜀ(index);
						if (point.ᜁ())
						{
							flags = breakFlags;
							continue;
						}
						if (point.ᜂ())
						{
							flags = gapFlags;
							continue;
						}
						if (point.ᜀ() && !blanksAsZero)
						{
							flags = gapFlags;
							continue;
						}
						double value = point.ᜌ();
						scale.ᜀ(cell, index, value, out var x, out var y, out var labelX, out var labelY);
						int size;
						MarkerStyle markerStyle;
						if (isClosingPoint)
						{
							size = 0;
							markerStyle = MarkerStyle.None;
						}
						else
						{
							DataLabelSource source = pointLabels.ᜀ(index, false, true, true);
							DataLabelSource.LabelFormat format = ((source == null) ? defaultFormat : source.ᜋ());
							int markerSize = format.ᜑ();
							size = transform.ᜇ(markerSize);
							markerStyle = format.jbx();
							// Points failing the scale's ᜀ check keep their place in the shape but
							// lose their marker and get no label.
							if (scale.ᜀ(value, false, true))
							{
								PlaceLabel(context, point, labelX, labelY);
							}
							else
							{
								markerStyle = MarkerStyle.None;
							}
						}
						markerShape.ᜀ(x, y, size, markerStyle, index, flags);
						flags = normalFlags;
					}
				}

				internal override void RenderOverlay(RenderContext context)
				{
					if (context.ᜡ() == RenderCommand.SeriesShadow)
					{
						return;
					}
					TextAlignment alignment = context.ogl();
					if (alignment != TextAlignment.Center)
					{
						return;
					}
					markerShape.ᜀ(context);
				}
			}
		}
	}

	/// <summary>
	/// Base for renderers that make no shapes: each one only refreshes label sources in RenderPlot
	/// and draws nothing in RenderOverlay.
	/// </summary>
	internal abstract class SimpleRendererBase : SeriesRenderer
	{
		internal SimpleRendererBase(SeriesList owner)
			: base(owner)
		{
		}

		internal class TitleRenderer : SimpleRendererBase
		{
			internal TitleRenderer(SeriesList owner)
				: base(owner)
			{
			}

			internal override void RenderPlot(RenderContext context)
			{
				RefreshLabels();
			}

			internal override void RenderOverlay(RenderContext context)
			{
			}
		}

		internal class LegendRenderer : SimpleRendererBase
		{
			internal LegendRenderer(SeriesList owner)
				: base(owner)
			{
			}

			internal override void RenderPlot(RenderContext context)
			{
				RefreshLabels();
			}

			internal override void RenderOverlay(RenderContext context)
			{
			}
		}

		internal class GridlineRenderer : SimpleRendererBase
		{
			internal GridlineRenderer(SeriesList owner)
				: base(owner)
			{
			}

			internal override void RenderPlot(RenderContext context)
			{
				RefreshLabels();
			}

			internal override void RenderOverlay(RenderContext context)
			{
			}
		}

		internal class HighLowRenderer : SimpleRendererBase
		{
			internal HighLowRenderer(SeriesList owner)
				: base(owner)
			{
			}

			internal override void RenderPlot(RenderContext context)
			{
				RefreshLabels();
			}

			internal override void RenderOverlay(RenderContext context)
			{
			}
		}

		internal class DropLineRenderer : SimpleRendererBase
		{
			internal DropLineRenderer(SeriesList owner)
				: base(owner)
			{
			}

			internal override void RenderPlot(RenderContext context)
			{
				RefreshLabels();
			}

			internal override void RenderOverlay(RenderContext context)
			{
			}
		}

		internal class ErrorBarRenderer : SimpleRendererBase
		{
			internal ErrorBarRenderer(SeriesList owner)
				: base(owner)
			{
			}

			internal override void RenderPlot(RenderContext context)
			{
				RefreshLabels();
			}

			internal override void RenderOverlay(RenderContext context)
			{
			}
		}
	}
}
