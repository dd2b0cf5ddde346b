// Stand-in for the spreadsheet library's engine (absent from the commit): charts as data. A chart
// read from a workbook keeps its series (name, X and Y references or literal values), axes, legend
// and formats; changes are kept in memory. The WorkbookView draws them plainly (ChartView).
namespace SpreadsheetGear.Charts
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using NPOI.OpenXmlFormats.Dml.Chart;
    using NPOI.XSSF.UserModel;
    using SpreadsheetGear.Shapes;

    internal sealed class Chart : IChart, IAxes, IHasAxis, IChartFormatHolder
    {
        private readonly Worksheet _sheet;
        private readonly Dictionary<KeyValuePair<AxisType, AxisGroup>, Axis> _axes = new Dictionary<KeyValuePair<AxisType, AxisGroup>, Axis>();
        private readonly SeriesCollection _series;
        private readonly ChartFormat _format = new ChartFormat();
        private readonly Element _plotArea = new Element();
        private readonly Legend _legend = new Legend();

        internal Chart(Worksheet sheet, XSSFChart source)
        {
            _sheet = sheet;
            _series = new SeriesCollection(this);
            ChartType = ChartType.XYScatter;
            HasLegend = true;
            foreach (AxisGroup group in new[] { AxisGroup.Primary, AxisGroup.Secondary })
                foreach (AxisType type in new[] { AxisType.Category, AxisType.Value })
                    _axes[new KeyValuePair<AxisType, AxisGroup>(type, group)] = new Axis(sheet.Book.Set, this, type, group) { Exists = group == AxisGroup.Primary };
            if (source != null)
                Read(source.GetCTChart());
        }

        /// <summary>Takes the series of the scatter and line groups of the chart part, and the scales of its value axes.</summary>
        private void Read(CT_Chart chart)
        {
            CT_PlotArea plot = chart.plotArea;
            if (plot == null)
                return;
            // Only the legend's presence, the series and the scales of the value axes are taken
            // from the chart part. Titles, fonts, colours, line formats, gridlines and the
            // category axes keep the defaults set in the constructor, whereas SpreadsheetGear
            // loads these from the file.
            HasLegend = chart.legend != null;
            // Only scatter and line groups are read, so the series of a bar, column, area or pie
            // chart are dropped and such a chart comes back with no series. SpreadsheetGear reads
            // those chart types too.
            foreach (CT_ScatterChart group in plot.scatterChart ?? new List<CT_ScatterChart>())
                foreach (CT_ScatterSer ser in group.ser ?? new List<CT_ScatterSer>())
                {
                    Series series = _series.AddSeries();
                    series.Name = SeriesName(ser.tx);
                    series.XValues = Source(ser.xVal == null ? null : ser.xVal.numRef, ser.xVal == null ? null : ser.xVal.numLit);
                    series.Values = Source(ser.yVal == null ? null : ser.yVal.numRef, ser.yVal == null ? null : ser.yVal.numLit);
                }
            var seen = new HashSet<AxisType>();
            foreach (CT_ValAx ax in plot.valAx ?? new List<CT_ValAx>())
            {
                AxisType type = ax.axPos != null && (ax.axPos.val == ST_AxPos.b || ax.axPos.val == ST_AxPos.t) ? AxisType.Category : AxisType.Value;
                if (!seen.Add(type) || ax.scaling == null)
                    continue;
                Axis axis = AxisOf(type, AxisGroup.Primary);
                if (ax.scaling.logBase != null)
                    axis.ScaleType = ScaleType.Logarithmic;
                if (ax.scaling.min != null)
                    axis.MinimumScale = ax.scaling.min.val;
                if (ax.scaling.max != null)
                    axis.MaximumScale = ax.scaling.max.val;
            }
            foreach (CT_LineChart group in plot.lineChart ?? new List<CT_LineChart>())
            {
                ChartType = ChartType.Line;
                foreach (CT_LineSer ser in group.ser ?? new List<CT_LineSer>())
                {
                    Series series = _series.AddSeries();
                    series.Name = SeriesName(ser.tx);
                    series.XValues = ser.cat == null ? null : Source(ser.cat.numRef, ser.cat.numLit);
                    series.Values = Source(ser.val == null ? null : ser.val.numRef, ser.val == null ? null : ser.val.numLit);
                }
            }
        }

        private static string SeriesName(CT_SerTx tx)
        {
            if (tx == null)
                return "";
            if (tx.strRef != null && tx.strRef.strCache != null && tx.strRef.strCache.pt != null && tx.strRef.strCache.pt.Count > 0)
                return tx.strRef.strCache.pt[0].v;
            return tx.v ?? "";
        }

        private static object Source(CT_NumRef reference, CT_NumData literal)
        {
            if (reference != null)
                return "=" + reference.f;
            if (literal != null && literal.pt != null)
                return "={" + string.Join(",", literal.pt.Select(p => p.v)) + "}";
            return null;
        }

        internal Worksheet Worksheet { get { return _sheet; } }

        internal List<Series> SeriesList { get { return _series.List; } }

        internal Axis AxisOf(AxisType type, AxisGroup group)
        {
            return _axes[new KeyValuePair<AxisType, AxisGroup>(type, group)];
        }

        /// <summary>The values an axis shows: every series' X values (1..n without them), or the Y values of the series on a value axis's group.</summary>
        internal IEnumerable<double> AxisValues(AxisType type, AxisGroup group)
        {
            foreach (Series s in _series.List)
            {
                double[] y = Numbers(s.Values);
                if (type == AxisType.Value)
                {
                    if (s.AxisGroup == group)
                        foreach (double v in y)
                            yield return v;
                    continue;
                }
                double[] x = Numbers(s.XValues);
                foreach (double v in x.Length == 0 ? Enumerable.Range(1, y.Length).Select(n => (double)n) : x)
                    yield return v;
            }
        }

        public IAxes Axes { get { return this; } }

        public IHasAxis HasAxis { get { return this; } }

        public IChartFormatHolder ChartArea { get { return this; } }

        public IChartFormatHolder PlotArea { get { return _plotArea; } }

        IChartFormat IChartFormatHolder.Format { get { return _format; } }

        public ChartType ChartType { get; set; }

        public bool HasTitle { get; set; }

        public bool HasLegend { get; set; }

        public ILegend Legend { get { return _legend; } }

        public ISeriesCollection SeriesCollection { get { return _series; } }

        public ISheet Sheet { get { return _sheet; } }

        IAxis IAxes.this[AxisType axisType] { get { return Axes[axisType, AxisGroup.Primary]; } }

        IAxis IAxes.this[AxisType axisType, AxisGroup axisGroup]
        {
            get
            {
                Axis axis = _axes[new KeyValuePair<AxisType, AxisGroup>(axisType, axisGroup)];
                if (!axis.Exists)
                    throw new InvalidOperationException("The chart has no " + axisGroup + " " + axisType + " axis.");
                return axis;
            }
        }

        bool IHasAxis.this[AxisType axisType, AxisGroup axisGroup]
        {
            get { return _axes[new KeyValuePair<AxisType, AxisGroup>(axisType, axisGroup)].Exists; }
            set { _axes[new KeyValuePair<AxisType, AxisGroup>(axisType, axisGroup)].Exists = value; }
        }

        /// <summary>A series on the secondary group brings the secondary value axis with it.</summary>
        internal void GroupChanged()
        {
            bool secondary = _series.List.Any(s => s.AxisGroup == AxisGroup.Secondary);
            _axes[new KeyValuePair<AxisType, AxisGroup>(AxisType.Value, AxisGroup.Secondary)].Exists = secondary;
        }

        /// <summary>The numbers a series source stands for: a reference on this workbook or a literal list.</summary>
        internal double[] Numbers(object source)
        {
            if (source == null)
                return new double[0];
            var range = source as IRange;
            if (range == null)
            {
                string text = source.ToString().Trim();
                if (text.StartsWith("={"))
                    return text.Trim('=', '{', '}').Split(',').Select(v => double.Parse(v, CultureInfo.InvariantCulture)).ToArray();
                range = _sheet.Book.Resolve(text, _sheet, 0, 0);
                if (range == null)
                    return new double[0];
            }
            var result = new List<double>();
            foreach (IRange cell in range.Cells)
            {
                object value = cell.Value;
                result.Add(value is double ? (double)value : double.NaN);
            }
            return result.ToArray();
        }
    }

    /// <summary>A chart part with a line and fill format.</summary>
    internal class Element : IChartFormatHolder
    {
        private readonly ChartFormat _format = new ChartFormat();

        public IChartFormat Format { get { return _format; } }
    }

    internal sealed class ChartFormat : IChartFormat
    {
        private readonly FillFormat _fill = new FillFormat();
        private readonly LineFormat _line = new LineFormat();

        public IFillFormat Fill { get { return _fill; } }

        public ILineFormat Line { get { return _line; } }
    }

    internal sealed class ColorFormat : IColorFormat
    {
        public Color RGB { get; set; }
    }

    internal sealed class FillFormat : IFillFormat
    {
        private readonly ColorFormat _color = new ColorFormat { RGB = Colors.White };

        public IColorFormat ForeColor { get { return _color; } }

        public double Transparency { get; set; }
    }

    internal sealed class LineFormat : ILineFormat
    {
        private readonly ColorFormat _color = new ColorFormat { RGB = Colors.Black };

        internal LineFormat()
        {
            DashStyle = LineDashStyle.Solid;
            Weight = 0.75;
            Visible = true;
        }

        public IColorFormat ForeColor { get { return _color; } }

        public LineDashStyle DashStyle { get; set; }

        public double Weight { get; set; }

        public double Transparency { get; set; }

        public bool Visible { get; set; }
    }

    internal sealed class Axis : IAxis, IAxisTitle, ITickLabels
    {
        private readonly ChartFormat _format = new ChartFormat();
        private readonly Element _majorGridlines = new Element();
        private readonly TextFont _titleFont;
        private readonly TextFont _tickFont;
        private readonly Chart _chart;
        private readonly AxisType _type;
        private readonly AxisGroup _group;
        private string _title = "";
        private double _min, _max, _majorUnit;
        private bool _majorUnitSet;

        internal Axis(IWorkbookSet set, Chart chart, AxisType type, AxisGroup group)
        {
            _titleFont = new TextFont(set);
            _tickFont = new TextFont(set);
            _chart = chart;
            _type = type;
            _group = group;
            MinimumScaleIsAuto = MaximumScaleIsAuto = true;
            NumberFormat = "General";
        }

        /// <summary>
        /// The scale the axis is drawn with: the bounds and unit set on it, the rest worked out from the
        /// chart's values (a linear axis from 0 for values that are not negative, in round steps; a log
        /// axis in whole powers of ten).
        /// </summary>
        internal void Bounds(out double min, out double max, out double step)
        {
            bool log = ScaleType == ScaleType.Logarithmic;
            double[] v = _chart.AxisValues(_type, _group).Where(x => !double.IsNaN(x) && !double.IsInfinity(x) && (!log || x > 0)).ToArray();
            double low = v.Length == 0 ? (log ? 1 : 0) : v.Min(), high = v.Length == 0 ? (log ? 10 : 1) : v.Max();
            bool autoMin = MinimumScaleIsAuto || (log && _min <= 0), autoMax = MaximumScaleIsAuto || (log && _max <= 0);
            if (!autoMin)
                low = _min;
            if (!autoMax)
                high = _max;
            if (log)
            {
                min = autoMin ? Math.Pow(10, Math.Floor(Math.Log10(low))) : low;
                max = autoMax ? Math.Pow(10, Math.Ceiling(Math.Log10(high))) : high;
                step = _majorUnitSet && _majorUnit > 1 ? _majorUnit : 10;
            }
            else
            {
                if (autoMin && low >= 0)
                    low = 0;
                double span = high > low ? high - low : Math.Max(Math.Abs(high), 1), unit = Math.Pow(10, Math.Floor(Math.Log10(span / 5)));
                step = _majorUnitSet && _majorUnit > 0 ? _majorUnit : span / unit > 25 ? unit * 5 : span / unit > 10 ? unit * 2 : unit;
                min = autoMin ? Math.Floor(low / step) * step : low;
                max = autoMax ? Math.Ceiling(high / step) * step : high;
            }
            if (max <= min)
                max = log ? min * 10 : min + step;
        }

        internal bool Exists { get; set; }

        public IAxisTitle AxisTitle { get { return this; } }

        string IAxisTitle.Text
        {
            get { return _title; }
            set { _title = value ?? ""; }
        }

        IFont IAxisTitle.Font { get { return _titleFont; } }

        IFont ITickLabels.Font { get { return _tickFont; } }

        public string NumberFormat { get; set; }

        public AxisCrosses Crosses { get; set; }

        public double CrossesAt { get; set; }

        public IChartFormat Format { get { return _format; } }

        public bool HasMajorGridlines { get; set; }

        public bool HasMinorGridlines { get; set; }

        public bool HasTitle { get; set; }

        public IChartFormatHolder MajorGridlines { get { return _majorGridlines; } }

        /// <summary>The unit set, or while none is set the one the axis is drawn with.</summary>
        public double MajorUnit
        {
            get
            {
                double min, max, step;
                Bounds(out min, out max, out step);
                return step;
            }
            set
            {
                _majorUnit = value;
                _majorUnitSet = true;
            }
        }

        /// <summary>The bound set (which ends the automatic scale), or while automatic the one the axis is drawn with.</summary>
        public double MaximumScale
        {
            get
            {
                double min, max, step;
                Bounds(out min, out max, out step);
                return max;
            }
            set
            {
                _max = value;
                MaximumScaleIsAuto = false;
            }
        }

        public bool MaximumScaleIsAuto { get; set; }

        public double MinimumScale
        {
            get
            {
                double min, max, step;
                Bounds(out min, out max, out step);
                return min;
            }
            set
            {
                _min = value;
                MinimumScaleIsAuto = false;
            }
        }

        public bool MinimumScaleIsAuto { get; set; }

        public ScaleType ScaleType { get; set; }

        public ITickLabels TickLabels { get { return this; } }
    }

    internal sealed class Legend : Element, ILegend
    {
        internal Legend()
        {
            Position = LegendPosition.Right;
        }

        public LegendPosition Position { get; set; }
    }

    internal sealed class SeriesCollection : ISeriesCollection
    {
        private readonly Chart _chart;
        internal readonly List<Series> List = new List<Series>();

        internal SeriesCollection(Chart chart)
        {
            _chart = chart;
        }

        public int Count { get { return List.Count; } }

        public ISeries this[int index] { get { return List[index]; } }

        public ISeries Add()
        {
            return AddSeries();
        }

        internal Series AddSeries()
        {
            var series = new Series(_chart, this) { Name = "Series" + (List.Count + 1) };
            List.Add(series);
            return series;
        }

        public IEnumerator GetEnumerator()
        {
            return List.ToArray().GetEnumerator();
        }
    }

    internal sealed class Series : ISeries
    {
        private readonly Chart _chart;
        private readonly SeriesCollection _owner;
        private readonly ChartFormat _format = new ChartFormat();
        private readonly ErrorBars _errorBars = new ErrorBars();
        private readonly Points _points;
        private AxisGroup _group = AxisGroup.Primary;
        private object _values, _xValues;

        internal Series(Chart chart, SeriesCollection owner)
        {
            _chart = chart;
            _owner = owner;
            _points = new Points(this);
            MarkerStyle = MarkerStyle.Automatic;
            MarkerSize = 5;
        }

        internal Chart Chart { get { return _chart; } }

        public string Name { get; set; }

        /// <summary>An IRange is kept as its external reference, so it reads back as "=Sheet!$A$1:$A$9".</summary>
        public object Values
        {
            get { return _values; }
            set { _values = Normalize(value); }
        }

        public object XValues
        {
            get { return _xValues; }
            set { _xValues = Normalize(value); }
        }

        private static object Normalize(object value)
        {
            var range = value as IRange;
            if (range != null)
                return "=" + range.GetAddress(true, true, ReferenceStyle.A1, true, null);
            var numbers = value as double[];
            if (numbers != null)
                return "={" + string.Join(",", numbers.Select(n => n.ToString("R", CultureInfo.InvariantCulture))) + "}";
            var items = value as object[];
            if (items != null)
                return "={" + string.Join(",", items.Select(n => Convert.ToString(n, CultureInfo.InvariantCulture))) + "}";
            return value;
        }

        public AxisGroup AxisGroup
        {
            get { return _group; }
            set { _group = value; _chart.GroupChanged(); }
        }

        public double Explosion { get; set; }

        public IChartFormat Format { get { return _format; } }

        public bool HasErrorBars { get; set; }

        public IErrorBars ErrorBars
        {
            get
            {
                if (!HasErrorBars)
                    throw new InvalidOperationException("The series has no error bars.");
                return _errorBars;
            }
        }

        public MarkerStyle MarkerStyle { get; set; }

        public double MarkerSize { get; set; }

        public Color MarkerBackgroundColor { get; set; }

        public Color MarkerForegroundColor { get; set; }

        public IPoints Points { get { return _points; } }

        internal int PointCount { get { return _chart.Numbers(_values).Length; } }

        public void Delete()
        {
            _owner.List.Remove(this);
            _chart.GroupChanged();
        }

        public void ErrorBar(ErrorBarDirection direction, ErrorBarInclude include, ErrorBarType type, object amount, object minusValues)
        {
            HasErrorBars = include != ErrorBarInclude.None;
            _errorBars.Direction = direction;
            _errorBars.Include = include;
            _errorBars.Type = type;
            _errorBars.Amount = amount;
            _errorBars.MinusValues = minusValues;
        }
    }

    internal sealed class ErrorBars : Element, IErrorBars
    {
        public EndStyleCap EndStyle { get; set; }

        internal ErrorBarDirection Direction { get; set; }

        internal ErrorBarInclude Include { get; set; }

        internal ErrorBarType Type { get; set; }

        internal object Amount { get; set; }

        internal object MinusValues { get; set; }
    }

    internal sealed class Points : IPoints
    {
        private readonly Series _series;
        private readonly Dictionary<int, Point> _points = new Dictionary<int, Point>();

        internal Points(Series series)
        {
            _series = series;
        }

        public int Count { get { return _series.PointCount; } }

        /// <summary>The point at index when its format was asked for (and so may differ from the series), else null.</summary>
        internal Point Formatted(int index)
        {
            Point point;
            return _points.TryGetValue(index, out point) ? point : null;
        }

        public IPoint this[int index]
        {
            get
            {
                if (index < 0 || index >= Count)
                    throw new ArgumentOutOfRangeException("index");
                Point point;
                if (!_points.TryGetValue(index, out point))
                    _points[index] = point = new Point { MarkerBackgroundColor = _series.MarkerBackgroundColor, MarkerForegroundColor = _series.MarkerForegroundColor };
                return point;
            }
        }
    }

    internal sealed class Point : Element, IPoint
    {
        public Color MarkerBackgroundColor { get; set; }

        public Color MarkerForegroundColor { get; set; }
    }
}
