/*
 * Renders the trendlines of a series; each TrendlineRenderer handles one trendline model. Layout
 * runs after the series' RenderPlot. It samples the model into results, maps them to a
 * deduplicated polyline, and may build a label placed just before the line's end. DrawLine and
 * DrawLabel paint these in the trendline passes. The axes and results are held in fields only
 * during Layout and cleared in its finally block, so TryGetPoint only works inside Layout.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using SpreadsheetGear;
using SpreadsheetGear.Charts;

internal abstract partial class SeriesRenderer
{
	internal class TrendlineRenderer
	{
		private readonly TrendlineCollection collection;

		private ChartLayout2.SeriesModel.TrendlineModel model;

		private TrendlineLabel label;

		private AxisScale categoryAxis;

		private AxisScale valueAxis;

		private IResultRange results;

		/// <summary>
		/// Null when the line has fewer than two distinct points, which makes DrawLine do nothing.
		/// </summary>
		private CellValue2[] points;

		/// <summary>
		/// Category of the last point TryGetPoint accepted, used to retry the label's end point.
		/// </summary>
		private double lastCategory;

		private bool swapAxes;

		/// <summary>
		/// When set, sampled categories go through the owner's AdjustCategoryPosition, so a
		/// trendline on clustered columns follows its own bar centres.
		/// </summary>
		private bool adjustCategories;

		internal TrendlineRenderer(TrendlineCollection owner)
		{
			collection = owner;
		}

		[SpecialName]
		internal PlotAreaFormat PlotArea()
		{
			return collection.PlotArea();
		}

		[SpecialName]
		private bool HasLabel()
		{
			return label != null;
		}

		[SpecialName]
		private bool HasPoints()
		{
			if (points != null)
			{
				return points.Length != 0;
			}
			return false;
		}

		[SpecialName]
		private SeriesRenderer Owner()
		{
			return collection.Owner();
		}

		[SpecialName]
		private SeriesData.SeriesFormat Series()
		{
			return Model().ᜌ();
		}

		[SpecialName]
		private ChartLayout2.SeriesModel.TrendlineModel Model()
		{
			return model;
		}

		/// <summary>
		/// Reads column 0 as the category and column 1 as the value. It fails, with x and y set to
		/// 0, on a NaN in either column or when either axis's ᜃ check fails. Horizontal-bar charts
		/// swap the mapped coordinates.
		/// </summary>
		private bool TryGetPoint(int index, out int x, out int y)
		{
			double category = results.ᜀ(index, 0);
			double value = results.ᜀ(index, 1);
			if (!double.IsNaN(category) && !double.IsNaN(value))
			{
				if (adjustCategories)
				{
					category = Owner().AdjustCategoryPosition(category);
				}
				if (categoryAxis.ᜃ(category) && valueAxis.ᜃ(value))
				{
					x = categoryAxis.ᜂ(lastCategory = category);
					y = valueAxis.ᜂ(value);
					if (swapAxes)
					{
						int swap = x;
						x = y;
						y = swap;
					}
					return true;
				}
			}
			y = 0;
			x = 0;
			return false;
		}

		private void Initialize(ChartLayout2.SeriesModel.TrendlineModel trendlineModel)
		{
			model = trendlineModel;
		}

		private void Layout(RenderContext context)
		{
			// The ᜁ and ᜀ calls on context.ogk() are paired by try/finally, even when Layout
			// returns early or throws.
			context.ogk().ᜁ();
			try
			{
				SeriesData.SeriesFormat format = Series();
				PlotAreaFormat plotArea = PlotArea();
				ChartOptions options = plotArea.odn();
				SeriesRenderer owner = Owner();
				Cell cell = context.ᜆ();
				ChartTransform transform = context.ᜅ();
				FillOptions fill = context.ᜢ();
				categoryAxis = context.ᜀ(AxisType.Category);
				valueAxis = context.ᜀ(AxisType.Value);
				adjustCategories = model.ᜊ();
				swapAxes = Owner().ChartGroup().IsHorizontalBar();
				// Two samples are the default; when the model's ᜏ is set, the count follows the
				// pixel span of the range, passed through transform.ᜍ when the cell's nqy()
				// exceeds 144, and never below 2. A 300-pixel span at 144 or less gives 300
				// samples.
				int segments = 2;
				double start = Model().ᜂ();
				double end = Model().ᜁ();
				double rangeStart = start;
				double rangeEnd = end;
				if (Model().ᜏ())
				{
					double from = Model().ᜄ();
					double to = Model().ᜃ();
					// When the category axis's ᜫ is set, the axis replaces both ends of the
					// sampled range.
					if (categoryAxis.ᜫ())
					{
						categoryAxis.ᜀ(ref rangeStart, ref rangeEnd);
						from = rangeStart;
						to = rangeEnd;
					}
					int fromPixel = categoryAxis.ᜂ(from);
					int distance = Math.Abs(categoryAxis.ᜂ(to) - fromPixel);
					int width = Math.Max(0, distance);
					segments = ((!(cell.nqy() <= 144f)) ? ((int)transform.ᜍ(width)) : width);
					segments = Math.Max(segments, 2);
				}
				results = Model().ᜀ(context.ogk(), segments, rangeStart, rangeEnd);
				int count = results.ᜉ();
				List<CellValue2> list = context.ᜁ(0, count);
				int lastX = int.MinValue;
				int lastY = int.MinValue;
				for (int i = 0; i < count; i++)
				{
					if (!TryGetPoint(i, out var x, out var y))
					{
						continue;
					}
					// Points are kept only when they differ from the previous accepted one; the
					// previous point is updated either way.
					if (lastX != x || lastY != y)
					{
						list.Add(new CellValue2(x, y));
					}
					lastX = x;
					lastY = y;
				}
				if (list.Count <= 1)
				{
					points = null;
					return;
				}
				points = list.ToArray();
				bool hasLabel = false;
				if (Model().ᜉ())
				{
					SeriesData.PointLabelSource source = format.jpl();
					if (source != null && source.ᜁ())
					{
						source.ᜏ().ᜩ();
						Color color;
						ChartPart part = source.ᜑ();
						string text;
						if (part.ᜏ())
						{
							text = Model().ᜀ(part, out color);
						}
						else
						{
							text = source.ᜆ(false);
							color = Colors.Empty;
						}
						if (!string.IsNullOrEmpty(text))
						{
							hasLabel = true;
							// The label object is reused across layouts and rebound to the current
							// source.
							if (label == null)
							{
								label = new TrendlineLabel(this);
							}
							label.Bind(source);
							IFont font = part.ioh();
							CellRange bounds = options.ᜈ();
							bounds.ᜀ();
							int top = bounds.ᜁ();
							int horizontal = bounds.ᜂ();
							int vertical = bounds.ᜃ();
							bounds.ᜅ();
							int bottom = bounds.ᜇ();
							int rotation = source.ᜐ();
							label.ᜀ(cell, fill, font, text, rotation, (float)horizontal, (float)vertical, PrintSections.Notes);
							if (!color.IsEmpty)
							{
								label.ᜀ(color);
							}
							// The end point is found by resampling two points from start to the
							// adjusted end. If index 1 fails, the sampling is retried up to the
							// last category accepted by the line.
							double labelStart = start;
							double labelEnd = owner.AdjustCategoryPosition(end);
							results = Model().ᜀ(context.ogk(), 2, labelStart, labelEnd);
							if (!TryGetPoint(1, out var endX, out var endY))
							{
								labelEnd = owner.AdjustCategoryPosition(lastCategory);
								results = Model().ᜀ(context.ogk(), 2, labelStart, labelEnd);
								TryGetPoint(1, out endX, out endY);
							}
							int labelGap = context.ᜐ();
							int labelWidth = label.ᝣ();
							int labelHeight = label.cne();
							int labelX = endX - labelGap - labelWidth;
							int labelY = endY - labelHeight / 2;
							// The label sits left of the end point and is centred on it, then
							// clamped between top + gap and bottom. With endY 100 and height 20,
							// labelY is 90; if bottom were 95 it would become 75.
							labelY = Math.Max(labelY, top + labelGap);
							if (labelY + labelHeight > bottom)
							{
								labelY = bottom - labelHeight;
							}
							label.ᜊ(labelX);
							label.ᜋ(labelY);
							plotArea.ᜀ((ChartTextElement)label);
							// The manual offset is applied after normal placement, and the plot
							// area is called again with the moved label.
							ChartLayout3 offset = source.ᜏ();
							if (!offset.iso())
							{
								double offsetX = offset.ᜠ();
								double offsetY = offset.ᜡ();
								TrendlineLabel movedX = label;
								movedX.ᜊ(movedX.ᝤ() + (int)(offsetX * plotArea.odt()));
								TrendlineLabel movedY = label;
								movedY.ᜋ(movedY.ᝥ() + (int)(offsetY * plotArea.ᜎ()));
								plotArea.ᜀ((ChartTextElement)label);
							}
						}
					}
				}
				// A layout that produces no label text drops any label left from an earlier
				// layout.
				if (!hasLabel)
				{
					label = null;
				}
			}
			finally
			{
				categoryAxis = null;
				valueAxis = null;
				results = null;
				context.ogk().ᜀ();
			}
		}

		private void DrawLine(RenderContext context)
		{
			if (!HasPoints())
			{
				return;
			}
			Cell cell = context.ᜆ();
			PathStroke stroke = context.ᜀ(Series().Format.Line, 1584f, LineOptions.ᜀ, PathOptions.ᜂ);
			cell.ᨰ(stroke, points, 0, points.Length);
		}

		private void DrawLabel(RenderContext context)
		{
			if (HasLabel())
			{
				IChartFormat format = Series().jpl().ᜆ();
				label.ᜀ(context, format.Fill, format.Line);
			}
		}

		/// <summary>
		/// Created only when the series model reports trendlines. Load adds an item only for each
		/// model whose ᜈ is true.
		/// </summary>
		internal class TrendlineCollection
		{
			private readonly SeriesRenderer owner;

			private readonly List<TrendlineRenderer> items;

			internal TrendlineCollection(SeriesRenderer renderer)
			{
				owner = renderer;
				items = new List<TrendlineRenderer>();
			}

			[SpecialName]
			internal PlotAreaFormat PlotArea()
			{
				return Owner().PlotArea();
			}

			[SpecialName]
			internal int Count()
			{
				return items.Count;
			}

			[SpecialName]
			internal ChartLayout2.SeriesModel Model()
			{
				return owner.Model();
			}

			[SpecialName]
			internal SeriesRenderer Owner()
			{
				return owner;
			}

			internal void Load()
			{
				ChartLayout2.SeriesModel.TrendlineModel.TrendlineModelList models = Model().jfe();
				int count = models.ᜀ();
				for (int i = 0; i < count; i++)
				{
					ChartLayout2.SeriesModel.TrendlineModel trendlineModel = models.ᜀ(i);
					if (trendlineModel.ᜈ())
					{
						TrendlineRenderer item = new TrendlineRenderer(this);
						item.Initialize(trendlineModel);
						items.Add(item);
					}
				}
			}

			internal void LayoutAll(RenderContext context)
			{
				int count = Count();
				for (int i = 0; i < count; i++)
				{
					items[i].Layout(context);
				}
			}

			internal void DrawLines(RenderContext context)
			{
				int count = Count();
				for (int i = 0; i < count; i++)
				{
					items[i].DrawLine(context);
				}
			}

			internal void DrawLabels(RenderContext context)
			{
				int count = Count();
				for (int i = 0; i < count; i++)
				{
					items[i].DrawLabel(context);
				}
			}
		}

		private class TrendlineLabel : ChartTextElement
		{
			private readonly TrendlineRenderer owner;

			private SeriesData.PointLabelSource source;

			internal TrendlineLabel(TrendlineRenderer renderer)
			{
				owner = renderer;
			}

			[SpecialName]
			internal override ElementKind Kind()
			{
				return ElementKind.Label;
			}

			internal void Bind(SeriesData.PointLabelSource labelSource)
			{
				source = labelSource;
			}

			[SpecialName]
			protected override ShapeKind Shape()
			{
				return ShapeKind.TrendlineLabel;
			}

			[SpecialName]
			private PlotAreaFormat PlotArea()
			{
				return owner.PlotArea();
			}

			[SpecialName]
			private SeriesData.PointLabelSource Source()
			{
				return source;
			}
		}
	}
}
