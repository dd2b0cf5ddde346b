// Public API of namespace SpreadsheetGear.Charts, absent from the commit: only the members that
// the API layer and the app parts use.
namespace SpreadsheetGear.Charts
{
    using System.Collections;
    using SpreadsheetGear.Shapes;

    /// <summary>
    /// Every member is read through interfaces, so a chart is reached from its Sheet and its parts
    /// are obtained from the properties below rather than constructed.
    /// </summary>
    public interface IChart
    {
        IAxes Axes { get; }

        IHasAxis HasAxis { get; }

        IChartFormatHolder ChartArea { get; }

        IChartFormatHolder PlotArea { get; }

        ChartType ChartType { get; set; }

        bool HasTitle { get; set; }

        bool HasLegend { get; set; }

        ILegend Legend { get; }

        ISeriesCollection SeriesCollection { get; }

        ISheet Sheet { get; }
    }

    /// <summary>The axes of a chart, by type and group.</summary>
    public interface IAxes
    {
        /// <summary>
        /// The one-argument indexer takes only a type; the two-argument one also selects the
        /// primary or secondary group.
        /// </summary>
        IAxis this[AxisType axisType] { get; }

        IAxis this[AxisType axisType, AxisGroup axisGroup] { get; }
    }

    /// <summary>Whether a chart shows an axis, by type and group.</summary>
    public interface IHasAxis
    {
        /// <summary>
        /// Unlike IAxes, this indexer is settable and always needs both the type and the group.
        /// </summary>
        bool this[AxisType axisType, AxisGroup axisGroup] { get; set; }
    }

    /// <summary>A chart part with a line and fill format (chart area, plot area, gridlines).</summary>
    public interface IChartFormatHolder
    {
        IChartFormat Format { get; }
    }

    public interface IChartFormat
    {
        IFillFormat Fill { get; }

        ILineFormat Line { get; }
    }

    public interface IAxis
    {
        IAxisTitle AxisTitle { get; }

        /// <summary>
        /// CrossesAt is a separate number next to the Crosses mode, which has a Custom member.
        /// </summary>
        AxisCrosses Crosses { get; set; }

        double CrossesAt { get; set; }

        IChartFormat Format { get; }

        bool HasMajorGridlines { get; set; }

        bool HasMinorGridlines { get; set; }

        bool HasTitle { get; set; }

        IChartFormatHolder MajorGridlines { get; }

        double MajorUnit { get; set; }

        double MaximumScale { get; set; }

        /// <summary>
        /// Each scale bound has a paired IsAuto flag that can be set on its own.
        /// </summary>
        bool MaximumScaleIsAuto { get; set; }

        double MinimumScale { get; set; }

        bool MinimumScaleIsAuto { get; set; }

        ScaleType ScaleType { get; set; }

        ITickLabels TickLabels { get; }
    }

    public interface IAxisTitle
    {
        string Text { get; set; }

        IFont Font { get; }
    }

    public interface ITickLabels
    {
        IFont Font { get; }

        string NumberFormat { get; set; }
    }

    public interface ILegend
    {
        LegendPosition Position { get; set; }

        IChartFormat Format { get; }
    }

    /// <summary>
    /// It extends the non-generic IEnumerable, so foreach yields object and each item must be cast
    /// to ISeries; the int indexer returns ISeries directly.
    /// </summary>
    public interface ISeriesCollection : IEnumerable
    {
        int Count { get; }

        ISeries this[int index] { get; }

        /// <summary>
        /// Add takes no arguments and returns the new series, whose Values, XValues and Name are
        /// then set through its properties.
        /// </summary>
        ISeries Add();
    }

    public interface ISeries
    {
        string Name { get; set; }

        /// <summary>An IRange, a reference string or an array; reads back as "=Sheet!$A$1:$A$9" or "={1,2,3}".</summary>
        object Values { get; set; }

        /// <summary>
        /// Typed as object like Values, so it accepts the same kinds of input.
        /// </summary>
        object XValues { get; set; }

        AxisGroup AxisGroup { get; set; }

        double Explosion { get; set; }

        IChartFormat Format { get; }

        bool HasErrorBars { get; set; }

        IErrorBars ErrorBars { get; }

        MarkerStyle MarkerStyle { get; set; }

        double MarkerSize { get; set; }

        Color MarkerBackgroundColor { get; set; }

        Color MarkerForegroundColor { get; set; }

        IPoints Points { get; }

        void Delete();

        /// <summary>
        /// amount and minusValues are untyped, so numbers, ranges or arrays can be passed in the
        /// same way as Values.
        /// </summary>
        void ErrorBar(ErrorBarDirection direction, ErrorBarInclude include, ErrorBarType type, object amount, object minusValues);
    }

    public interface IErrorBars
    {
        EndStyleCap EndStyle { get; set; }

        IChartFormat Format { get; }
    }

    public interface IPoints
    {
        int Count { get; }

        IPoint this[int index] { get; }
    }

    public interface IPoint
    {
        IChartFormat Format { get; }

        Color MarkerBackgroundColor { get; set; }

        Color MarkerForegroundColor { get; set; }
    }

    /// <summary>
    /// The numbering starts at 1, so default(AxisType) is 0 and matches no named member; the same
    /// holds for AxisGroup.
    /// </summary>
    public enum AxisType
    {
        Category = 1,
        Value = 2,
        SeriesAxis = 3
    }

    public enum AxisGroup
    {
        Primary = 1,
        Secondary = 2
    }

    public enum ScaleType
    {
        Linear = 0,
        Logarithmic = 1
    }

    public enum AxisCrosses
    {
        Automatic = 0,
        Custom = 1,
        Maximum = 2,
        Minimum = 3
    }

    /// <summary>
    /// Only five chart types are declared, with fixed values from 0 to 4.
    /// </summary>
    public enum ChartType
    {
        XYScatter = 0,
        XYScatterLines = 1,
        XYScatterLinesNoMarkers = 2,
        Line = 3,
        ColumnClustered = 4
    }

    /// <summary>
    /// None and Automatic are the first two members, so default(MarkerStyle) is None.
    /// </summary>
    public enum MarkerStyle
    {
        None = 0,
        Automatic = 1,
        Circle = 2,
        Dash = 3,
        Diamond = 4,
        Dot = 5,
        Plus = 6,
        Square = 7,
        Star = 8,
        Triangle = 9,
        X = 10
    }

    public enum LegendPosition
    {
        Bottom = 0,
        Corner = 1,
        Left = 2,
        Right = 3,
        Top = 4
    }

    public enum ErrorBarDirection
    {
        X = 0,
        Y = 1
    }

    public enum ErrorBarInclude
    {
        Both = 0,
        MinusValues = 1,
        None = 2,
        PlusValues = 3
    }

    public enum ErrorBarType
    {
        Custom = 0,
        FixedValue = 1,
        Percent = 2,
        StandardDeviation = 3,
        StandardError = 4
    }

    public enum EndStyleCap
    {
        Cap = 0,
        None = 1
    }
}
