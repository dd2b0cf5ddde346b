/*
 * Holds one renderer per series model of the chart and records whether any of them has leader
 * lines of each style or trendlines. Rebuild must run before rendering. RenderSeries runs each
 * renderer's layout pass, and RouteSeries then dispatches one render command to all of them in
 * list order.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;

internal abstract partial class SeriesRenderer
{
	internal class SeriesList
	{
		private readonly ChartModel2 chart;

		private readonly List<SeriesRenderer> renderers;

		private bool hasUpBars;

		private bool hasDownBars;

		private bool hasTrendlines;

		internal SeriesList(ChartModel2 owner)
		{
			chart = owner;
			renderers = new List<SeriesRenderer>();
		}

		internal SeriesRenderer this[int index]
		{
			get
			{
				return renderers[index];
			}
		}

		[SpecialName]
		internal ChartGroup ChartGroup()
		{
			return Chart().ᜁ();
		}

		[SpecialName]
		internal ChartModel2 Chart()
		{
			return chart;
		}

		[SpecialName]
		internal ChartKind2 ChartKind()
		{
			return Chart().ᜃ();
		}

		[SpecialName]
		internal ChartLayout2.SeriesDataSet SeriesDataSet()
		{
			return Chart().ᜄ();
		}

		[SpecialName]
		internal int Count()
		{
			return renderers.Count;
		}

		[SpecialName]
		internal bool HasSeries()
		{
			return Count() > 0;
		}

		[SpecialName]
		internal ChartOptions Options()
		{
			return Chart().ᜈ();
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

		[SpecialName]
		internal bool HasTrendlines()
		{
			return hasTrendlines;
		}

		/// <summary>
		/// Clears all state first, so a rebuild reflects only the current models.
		/// </summary>
		internal void Rebuild()
		{
			renderers.Clear();
			hasUpBars = (hasDownBars = false);
			hasTrendlines = false;
			ChartKind2 kind = ChartKind();
			bool singleSeries = false;
			switch (kind)
			{
			// Pie and doughnut charts keep only the first series model; the loop stops after
			// adding it.
			case ChartKind2.Pie:
			case ChartKind2.Doughnut:
				singleSeries = true;
				break;
			}
			ChartLayout2.SeriesModel.SeriesModelList seriesModels = SeriesDataSet().ᜍ();
			int count = seriesModels.ᜃ();
			for (int i = 0; i < count; i++)
			{
				ChartLayout2.SeriesModel seriesModel = seriesModels.ᜀ(i);
				// Each renderer comes from the chart and is initialised with its model before its
				// leader-line and trendline flags are read.
				SeriesRenderer renderer = Chart().ᧂ();
				renderer.Initialize(seriesModel);
				if (renderer.HasLeaderLines())
				{
					if (renderer.LeaderLineSet().HasUpBars())
					{
						hasUpBars = true;
					}
					if (renderer.LeaderLineSet().HasDownBars())
					{
						hasDownBars = true;
					}
				}
				if (renderer.HasTrendlines())
				{
					hasTrendlines = true;
				}
				renderers.Add(renderer);
				if (singleSeries)
				{
					break;
				}
			}
		}

		internal void RenderSeries(RenderContext context)
		{
			for (int count = renderers.Count, i = 0; i < count; i++)
			{
				renderers[i].Render(context);
			}
		}

		/// <summary>
		/// The command is handed to the context before any renderer runs, because each renderer's
		/// Route picks its work from context.ᜡ().
		/// </summary>
		internal void RouteSeries(RenderContext context, RenderCommand command)
		{
			context.ᜀ(command);
			for (int count = renderers.Count, i = 0; i < count; i++)
			{
				renderers[i].Route(context);
			}
		}
	}
}
