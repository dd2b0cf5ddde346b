/*
 * Collects leader-line segments for a series, one LeaderLines per leader-line model. The
 * collection is built once when the series is initialised. Each RenderPlot calls ResetAll and then
 * DrawAllAt for every plotted point, so each item turns the point into a start and end segment. In
 * the matching render pass, DrawAll strokes only the items whose LineStyle equals the context's
 * current command.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using SpreadsheetGear.Charts;

internal abstract partial class SeriesRenderer
{
	internal class LeaderLines
	{
		private readonly LeaderLineCollection collection;

		private readonly LineBuffers.LineStyleBuffer buffer;

		private ChartLayout2.SeriesModel.LeaderLineModel model;

		private RenderCommand lineStyle;

		private bool isVertical;

		private bool isHorizontalBar;

		/// <summary>
		/// The last segment, with int.MinValue sentinels after a Reset, used to skip repeats.
		/// </summary>
		private int lastX1;

		private int lastY1;

		private int lastX2;

		private int lastY2;

		internal LeaderLines(LeaderLineCollection owner)
		{
			collection = owner;
			buffer = new LineBuffers.LineStyleBuffer();
		}

		[SpecialName]
		internal int PointCount()
		{
			return buffer.ᜀ();
		}

		[SpecialName]
		internal RenderCommand LineStyle()
		{
			return lineStyle;
		}

		[SpecialName]
		private SeriesData.LeaderLineSeries Series()
		{
			return model.ᜀ();
		}

		[SpecialName]
		private SeriesRenderer Owner()
		{
			return collection.Owner();
		}

		/// <summary>
		/// Left and Right end styles give horizontal segments and Up and Down give vertical ones;
		/// any other style leaves isVertical at its default false. Only vertical lines on a
		/// non-horizontal-bar chart use the UpperLeaderLines command.
		/// </summary>
		private void Initialize(ChartLayout2.SeriesModel.LeaderLineModel leaderLineModel)
		{
			model = leaderLineModel;
			EndStyleKind style = model.ᜀ().ᜆ();
			switch (style)
			{
			case EndStyleKind.Left:
			case EndStyleKind.Right:
				isVertical = false;
				break;
			case EndStyleKind.Up:
			case EndStyleKind.Down:
				isVertical = true;
				break;
			}
			isHorizontalBar = Owner().ChartGroup().IsHorizontalBar();
			if (isVertical && !isHorizontalBar)
			{
				lineStyle = RenderCommand.UpperLeaderLines;
			}
			else
			{
				lineStyle = RenderCommand.LeaderLines;
			}
		}

		/// <summary>
		/// Only model entries whose kind is the default AxisPosition produce a segment. The model's
		/// start and end values replace the point's y (vertical) or x, and horizontal bars swap the
		/// axes. For example, a vertical line at x 50 gives a segment from (50, start) to (50,
		/// end).
		/// </summary>
		private void AddPoint(RenderContext context, int index, int x, int y)
		{
			model.ᜀ(index, out var startValue, out var endValue, out var kind);
			if (kind == default(AxisPosition))
			{
				int endX = x;
				int endY = y;
				if (isVertical)
				{
					y = context.ᜁ(startValue);
					endY = context.ᜁ(endValue);
				}
				else
				{
					x = context.ᜀ(startValue);
					endX = context.ᜀ(endValue);
				}
				if (isHorizontalBar)
				{
					int swap = x;
					x = y;
					y = swap;
					int swapEnd = endX;
					endX = endY;
					endY = swapEnd;
				}
				// Repeats are compared against the last computed segment whether or not it was
				// added.
				if (lastX1 != x || lastY1 != y || lastX2 != endX || lastY2 != endY)
				{
					buffer.ᜀ(x, y, endX, endY);
				}
				lastX1 = x;
				lastY1 = y;
				lastX2 = endX;
				lastY2 = endY;
			}
		}

		/// <summary>
		/// Caps are drawn only when the series end style is Cap, using an extra value from the
		/// context.
		/// </summary>
		internal void Draw(RenderContext context)
		{
			if (context.ᜡ() == LineStyle())
			{
				Cell cell = context.ᜆ();
				SeriesData.LeaderLineSeries series = Series();
				PathStroke stroke = context.ᜀ((IChartFormat)series.ᜀ());
				if (series.ᜅ() == EndStyleCap.Cap)
				{
					buffer.ᜀ(cell, stroke, context.ᜎ());
				}
				else
				{
					buffer.ᜀ(cell, stroke);
				}
			}
		}

		private void Reset(int capacity)
		{
			buffer.ᜁ(capacity);
			lastX1 = int.MinValue;
			lastY1 = int.MinValue;
			lastX2 = int.MinValue;
			lastY2 = int.MinValue;
		}

		internal class LeaderLineCollection
		{
			private readonly SeriesRenderer owner;

			private readonly List<LeaderLines> items;

			private bool hasUpBars;

			private bool hasDownBars;

			internal LeaderLineCollection(SeriesRenderer renderer)
			{
				owner = renderer;
				items = new List<LeaderLines>();
			}

			[SpecialName]
			internal int Count()
			{
				return items.Count;
			}

			[SpecialName]
			internal List<LeaderLines> Items()
			{
				return items;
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

			[SpecialName]
			internal bool HasUpBars()
			{
				return hasUpBars;
			}

			[SpecialName]
			internal bool HasDownBars()
			{
				return hasDownBars;
			}

			/// <summary>
			/// A LeaderLines style sets hasUpBars and an UpperLeaderLines style sets hasDownBars;
			/// SeriesList.Rebuild merges these flags across all series.
			/// </summary>
			internal void Load()
			{
				hasUpBars = (hasDownBars = false);
				ChartLayout2.SeriesModel.LeaderLineModel.LeaderLineModelList models = Model().ᜊ();
				int count = models.ᜀ();
				for (int i = 0; i < count; i++)
				{
					ChartLayout2.SeriesModel.LeaderLineModel leaderLineModel = models.ᜀ(i);
					LeaderLines item = new LeaderLines(this);
					item.Initialize(leaderLineModel);
					switch (item.LineStyle())
					{
					case RenderCommand.LeaderLines:
						hasUpBars = true;
						break;
					case RenderCommand.UpperLeaderLines:
						hasDownBars = true;
						break;
					}
					items.Add(item);
				}
			}

			internal void DrawAllAt(RenderContext context, int index, int x, int y)
			{
				for (int count = Count(), i = 0; i < count; i++)
				{
					items[i].AddPoint(context, index, x, y);
				}
			}

			internal void DrawAll(RenderContext context)
			{
				for (int count = Count(), i = 0; i < count; i++)
				{
					items[i].Draw(context);
				}
			}

			internal void ResetAll(int capacity)
			{
				for (int count = Count(), i = 0; i < count; i++)
				{
					items[i].Reset(capacity);
				}
			}
		}
	}
}
