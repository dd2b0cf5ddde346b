/*
 * Holds the data labels made for one series renderer. Reserve clears the collection at the start
 * of each RenderPlot. CreateLabel builds a label for a point from its label source, and only
 * labels passed to AddLabel or AddPositionedLabel are placed and kept. In the Labels pass,
 * ApplyFills gives each kept label either the point's own fill and line or the group's.
 */
using System.Collections.Generic;
using SpreadsheetGear;
using SpreadsheetGear.Charts;
using SpreadsheetGear.Shapes;

internal abstract partial class SeriesRenderer
{
	internal class DataLabel : ChartTextElement
	{
		private readonly DataLabelCollection collection;

		private SeriesData.PointLabelSource source;

		private int index;

		internal DataLabel(DataLabelCollection owner)
		{
			collection = owner;
		}

		[System.Runtime.CompilerServices.SpecialName]
		internal DataLabelPosition Position()
		{
			return Source().ᜂ(false);
		}

		[System.Runtime.CompilerServices.SpecialName]
		internal override ElementKind Kind()
		{
			return ElementKind.Label;
		}

		/// <summary>
		/// Applies the source's manual offset before placing, unless offset.iso() is true: offsetX
		/// 0.1 times a plot-area odt() of 300 adds 30 pixels, or subtracts 30 when flipX is set.
		/// </summary>
		internal void Place(int x, int y, bool flipX, bool flipY)
		{
			PlotAreaFormat plotArea = PlotArea();
			ChartLayout3 offset = Source().ᜏ();
			if (!offset.iso())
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
				x += (int)(offsetX * plotArea.odt());
				y += (int)(offsetY * plotArea.ᜎ());
			}
			ᜊ(x);
			ᜋ(y);
			// The plot area is called with the label only after its position has been set.
			plotArea.ᜀ((ChartTextElement)this);
		}

		internal void Bind(SeriesData.PointLabelSource labelSource, int pointIndex)
		{
			source = labelSource;
			index = pointIndex;
		}

		[System.Runtime.CompilerServices.SpecialName]
		protected override ShapeKind Shape()
		{
			return ShapeKind.DataLabel;
		}

		[System.Runtime.CompilerServices.SpecialName]
		private PlotAreaFormat PlotArea()
		{
			return collection.PlotArea();
		}

		[System.Runtime.CompilerServices.SpecialName]
		private SeriesData.PointLabelSource Source()
		{
			return source;
		}

		[System.Runtime.CompilerServices.SpecialName]
		private int Index()
		{
			return index;
		}

		internal class DataLabelCollection
		{
			private readonly SeriesRenderer owner;

			private readonly List<DataLabel> items;

			internal DataLabelCollection(SeriesRenderer renderer)
			{
				owner = renderer;
				items = new List<DataLabel>();
			}

			[System.Runtime.CompilerServices.SpecialName]
			internal PlotAreaFormat PlotArea()
			{
				return Owner().PlotArea();
			}

			[System.Runtime.CompilerServices.SpecialName]
			internal int Count()
			{
				return items.Count;
			}

			/// <summary>
			/// Clear runs first because List&lt;T&gt;.Capacity cannot be set below the current
			/// Count.
			/// </summary>
			internal void Reserve(int capacity)
			{
				Clear();
				items.Capacity = capacity;
			}

			/// <summary>
			/// Returns null when the point has no source, when the source's ᜁ is false, or when
			/// there is neither text nor a text frame. A returned label is not stored until one of
			/// the Add methods is called.
			/// </summary>
			internal DataLabel CreateLabel(RenderContext context, PointValue point)
			{
				int pointIndex = (int)point.ᜊ();
				DataLabel label = null;
				SeriesData.PointSet.PointSeries.PointLabels pointLabels = Owner().CategoryData();
				SeriesData.PointLabelSource labelSource = pointLabels.ᜎ(pointIndex);
				if (labelSource != null && labelSource.ᜁ())
				{
					labelSource.ᜏ().ᜩ();
					ChartPart part = labelSource.ᜑ();
					ITextFrame textFrame = null;
					string text = null;
					Color color = Colors.Empty;
					// Text comes from the category data when ᜋ is set, else a text frame when ᜌ is
					// set, else the source's own text; only the first path can also yield a
					// colour.
					if (labelSource.ᜋ())
					{
						text = pointLabels.ᜀ(part, pointIndex, out color);
					}
					else if (labelSource.ᜌ())
					{
						textFrame = labelSource.iox();
					}
					else
					{
						text = labelSource.ᜆ(false);
					}
					if (!string.IsNullOrEmpty(text) || textFrame != null)
					{
						label = new DataLabel(this);
						label.Bind(labelSource, pointIndex);
						Cell cell = context.ᜆ();
						FillOptions fill = context.ᜢ();
						int rotation = labelSource.ᜐ();
						int horizontal = context.ogf();
						int vertical = context.oge();
						if (textFrame != null)
						{
							label.ᜀ(cell, fill, textFrame, rotation, (float)horizontal, (float)vertical, PrintSections.Notes);
						}
						else
						{
							IFont font = part.ioh();
							label.ᜀ(cell, fill, font, text, rotation, (float)horizontal, (float)vertical, PrintSections.Notes);
							// An empty colour leaves the label's font colour as set by the call
							// above.
							if (!color.IsEmpty)
							{
								label.ᜀ(color);
							}
						}
					}
				}
				return label;
			}

			internal void AddLabel(DataLabel label, int x, int y)
			{
				AddPositionedLabel(label, x, y, false, false);
			}

			internal void AddPositionedLabel(DataLabel label, int x, int y, bool flipX, bool flipY)
			{
				label.Place(x, y, flipX, flipY);
				items.Add(label);
			}

			/// <summary>
			/// A per-point format (ᜍ at the label's index) overrides the group format; when both
			/// are null, the label gets a null fill and line.
			/// </summary>
			internal void ApplyFills(RenderContext context)
			{
				int count = Count();
				if (count <= 0)
				{
					return;
				}
				SeriesData.PointSet.PointSeries.PointLabels pointLabels = owner.CategoryData();
				IChartFormat groupFormat = pointLabels.ᜱ();
				IFillFormat groupFill = ((groupFormat != null) ? groupFormat.Fill : null);
				ILineFormat groupLine = ((groupFormat != null) ? groupFormat.Line : null);
				for (int i = 0; i < count; i++)
				{
					DataLabel label = items[i];
					IChartFormat pointFormat = pointLabels.ᜍ(label.Index());
					IFillFormat fill;
					ILineFormat line;
					if (pointFormat != null)
					{
						fill = pointFormat.Fill;
						line = pointFormat.Line;
					}
					else
					{
						fill = groupFill;
						line = groupLine;
					}
					label.ᜀ(context, fill, line);
				}
			}

			[System.Runtime.CompilerServices.SpecialName]
			private SeriesRenderer Owner()
			{
				return owner;
			}

			private void Clear()
			{
				items.Clear();
			}
		}
	}
}
