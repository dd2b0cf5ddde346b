/*
 * Abstract base for a renderer of one series. Initialize, called from SeriesList.Rebuild, stores
 * the series model and creates the leader-line and trendline collections only when the model
 * reports them; the label collection always exists. Render runs RenderPlot and then the trendline
 * layout. Route maps each render command to label fills, leader lines, the subclass overlay, or
 * trendline lines and labels. Most accessors pass straight through to the series list or the
 * model.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using SpreadsheetGear.Charts;

internal abstract partial class SeriesRenderer
{
	private readonly SeriesList seriesList;
	private readonly DataLabel.DataLabelCollection labels;
	/// <summary>
	/// Null when the series has no leader lines, so callers check HasLeaderLines before using it,
	/// as AddLeaderLinePoint does not.
	/// </summary>
	private LeaderLines.LeaderLineCollection leaderLines;
	private TrendlineRenderer.TrendlineCollection trendlines;
	private ChartLayout2.SeriesModel model;
	internal SeriesRenderer(SeriesList owner)
	{
		seriesList = owner;
		labels = new DataLabel.DataLabelCollection(this);
	}

	[SpecialName]
	internal ChartGroup ChartGroup()
	{
		return seriesList.ChartGroup();
	}

	[SpecialName]
	internal ChartModel2 Chart()
	{
		return seriesList.Chart();
	}

	[SpecialName]
	internal PlotAreaFormat PlotArea()
	{
		return Options().ᜄ();
	}

	[SpecialName]
	internal ChartLayout2.SeriesDataSet SeriesData()
	{
		return seriesList.SeriesDataSet();
	}

	[SpecialName]
	internal SeriesData.PointSet PointsSource()
	{
		return Dataset().ᜊ();
	}

	[SpecialName]
	internal DataLabel.DataLabelCollection Labels()
	{
		return labels;
	}

	[SpecialName]
	internal bool BlanksNotPlotted()
	{
		return ChartGroup().GetDisplayBlanks() == DisplayBlanksAs.NotPlotted;
	}

	[SpecialName]
	internal bool BlanksAsZero()
	{
		return ChartGroup().GetDisplayBlanks() == DisplayBlanksAs.Zero;
	}

	[SpecialName]
	internal LeaderLines.LeaderLineCollection LeaderLineSet()
	{
		return leaderLines;
	}

	[SpecialName]
	internal ChartOptions Options()
	{
		return seriesList.Options();
	}

	[SpecialName]
	internal PointValue.PointValues DataPoints()
	{
		return Model().ᜐ();
	}

	[SpecialName]
	internal SeriesData.PointSet.PointSeries.PointLabels CategoryData()
	{
		return PointsSource().ᜏ();
	}

	[SpecialName]
	internal int SeriesCount()
	{
		return seriesList.Count();
	}

	[SpecialName]
	internal SeriesData Dataset()
	{
		return Model().ᜑ();
	}

	[SpecialName]
	internal ChartLayout2.SeriesModel Model()
	{
		return model;
	}

	[SpecialName]
	internal TrendlineRenderer.TrendlineCollection TrendlineSet()
	{
		return trendlines;
	}

	[SpecialName]
	internal bool HasLeaderLines()
	{
		return leaderLines != null;
	}

	[SpecialName]
	internal bool HasTrendlines()
	{
		return trendlines != null;
	}

	internal abstract void RenderPlot(RenderContext context);
	/// <summary>
	/// Identity by default; the column renderer overrides it to return its bar centre, and
	/// trendlines use it for their categories.
	/// </summary>
	internal virtual double AdjustCategoryPosition(double position)
	{
		return position;
	}

	internal abstract void RenderOverlay(RenderContext context);
	private void Initialize(ChartLayout2.SeriesModel seriesModel)
	{
		model = seriesModel;
		if (seriesModel.jff())
		{
			leaderLines = new LeaderLines.LeaderLineCollection(this);
			leaderLines.Load();
		}
		if (seriesModel.jfg())
		{
			trendlines = new TrendlineRenderer.TrendlineCollection(this);
			trendlines.Load();
		}
	}

	/// <summary>
	/// Trendlines are laid out after RenderPlot because the column renderer's
	/// AdjustCategoryPosition depends on bar fields set there.
	/// </summary>
	private void Render(RenderContext context)
	{
		RenderPlot(context);
		if (HasTrendlines())
		{
			trendlines.LayoutAll(context);
		}
	}

	private void AddLeaderLinePoint(RenderContext context, int index, int x, int y)
	{
		leaderLines.DrawAllAt(context, index, x, y);
	}

	/// <summary>
	/// Commands not listed here are ignored by every series.
	/// </summary>
	private void Route(RenderContext context)
	{
		switch (context.ᜡ())
		{
		case RenderCommand.Labels:
			Labels().ApplyFills(context);
			break;
		case RenderCommand.LeaderLines:
		case RenderCommand.UpperLeaderLines:
			if (HasLeaderLines())
			{
				leaderLines.DrawAll(context);
			}
			break;
		case RenderCommand.Series:
		case RenderCommand.SeriesShadow:
			RenderOverlay(context);
			break;
		case RenderCommand.TrendlineLines:
			if (HasTrendlines())
			{
				trendlines.DrawLines(context);
			}
			break;
		case RenderCommand.TrendlineLabels:
			if (HasTrendlines())
			{
				trendlines.DrawLabels(context);
			}
			break;
		}
	}

	/// <summary>
	/// Skips null entries and sources whose ᜁ is false, and makes the same ᜏ().ᜩ() call that
	/// CreateLabel makes before building a label.
	/// </summary>
	private void RefreshLabels()
	{
		List<SeriesData.PointSet.PointSeries> seriesPoints = CategoryData().job();
		for (int count = seriesPoints.Count, i = 0; i < count; i++)
		{
			if (seriesPoints[i] == null)
			{
				continue;
			}
			SeriesData.PointLabelSource source = seriesPoints[i].jnc();
			if (source != null && source.ᜁ())
			{
				source.ᜏ().ᜩ();
			}
		}
	}
}
