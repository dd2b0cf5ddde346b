/*
 * Copies formatting between SpreadsheetGear objects and plain classes whose public fields
 * XmlSerializer can store, keeping every color as a hex string through Theme.HexColor and
 * Theme.ColorFromRGB. RangeStyle covers a cell style's font and fill. GraphStyle covers axis,
 * chart area, plot area and gridline colors and is shared by ChartStyle, which adds per-series
 * line formatting matched by series name, and DiagramStyle, which adds per-point fills matched by
 * position. Each GetStyle fills the fields from a live object and each SetStyle writes them back,
 * so a SetStyle needs fields filled by a GetStyle or by deserializing.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

using SpreadsheetGear;
using SpreadsheetGear.Charts;
using SpreadsheetGear.Shapes;
using SpreadsheetGear.Advanced.Cells;
using SpreadsheetGear.Drawing;

using Sysatro.Dorvoza.TheLib;

using System.Xml.Serialization;

namespace Sysatro.Dorvoza.TheLib
{
    /// <summary>
    /// Font and fill of one named cell style; Name is the workbook style name without its first
    /// three characters.
    /// </summary>
    public class RangeStyle
    {
        [XmlAttribute]
        public string Name;

        public string FontName;
        public double FontSize;
        public string FontColor;
        public bool FontBold;
        public bool FontItalic;
        public UnderlineStyle FontUnderline;
        public string InteriorColor;

        /// <summary>
        /// Reference to the live style read last; XmlIgnore keeps it out of the serialized form, so
        /// after loading it stays null.
        /// </summary>
        [XmlIgnore]
        public IStyle Style;
        public void GetStyle(IRange obj)
        {
            Style = obj.Style;
            // Remove(0, 3) throws when the style name is shorter than three characters; font and
            // fill are read from the range itself, not from its style.
            Name = obj.Style.Name.Remove(0, 3); // "mwp"
            FontName = obj.Font.Name;
            FontSize = obj.Font.Size;
            FontColor = Theme.HexColor(obj.Font.Color);
            FontBold = obj.Font.Bold;
            FontItalic = obj.Font.Italic;
            FontUnderline = obj.Font.Underline;
            InteriorColor = Theme.HexColor(obj.Interior.Color);
        }
        public void GetStyle(IStyle obj)
        {
            Style = obj;
            Name = obj.Name.Remove(0, 3); // "mwp"
            FontName = obj.Font.Name;
            FontSize = obj.Font.Size;
            FontColor = Theme.HexColor(obj.Font.Color);
            FontBold = obj.Font.Bold;
            FontItalic = obj.Font.Italic;
            FontUnderline = obj.Font.Underline;
            InteriorColor = Theme.HexColor(obj.Interior.Color);
        }
        /// <summary>
        /// FontColor and InteriorColor must hold hex strings, since ColorFromRGB parses them and
        /// fails on null or other text.
        /// </summary>
        public void SetStyle(IRange obj)
        {
            obj.Font.Name = FontName;
            obj.Font.Size = FontSize;
            obj.Font.Color = Theme.ColorFromRGB(FontColor);
            obj.Font.Bold = FontBold;
            obj.Font.Italic = FontItalic;
            obj.Font.Underline = FontUnderline;
            obj.Interior.Color = Theme.ColorFromRGB(InteriorColor);
        }
        public void SetStyle(IStyle obj)
        {
            obj.Font.Name = FontName;
            obj.Font.Size = FontSize;
            obj.Font.Color = Theme.ColorFromRGB(FontColor);
            obj.Font.Bold = FontBold;
            obj.Font.Italic = FontItalic;
            obj.Font.Underline = FontUnderline;
            obj.Interior.Color = Theme.ColorFromRGB(InteriorColor);
        }
    }

    public class GraphStyle
    {
        public string AxisColor;
        public string ChartAreaColor;
        public string PlotAreaColor;
        public string GridXColor;
        public string GridYColor;
        public void GetStyle(IChart chart)
        {
            // Turns the primary category and value axes on before reading, which changes the chart
            // if either was missing; the axis color is taken from the category axis alone.
            chart.HasAxis[AxisType.Category, AxisGroup.Primary] = true; // X1
            chart.HasAxis[AxisType.Value, AxisGroup.Primary] = true; // Y1
            AxisColor = Theme.HexColor(chart.Axes[AxisType.Category].Format.Line.ForeColor.RGB);
            ChartAreaColor = Theme.HexColor(chart.ChartArea.Format.Fill.ForeColor.RGB);
            PlotAreaColor = Theme.HexColor(chart.PlotArea.Format.Fill.ForeColor.RGB);
            // A null grid color records that the axis has no major gridlines, and SetStyle then
            // turns gridlines off for it.
            GridXColor = null;
            GridYColor = null;
            if (chart.Axes[AxisType.Category].HasMajorGridlines)
            {
                GridXColor = Theme.HexColor(chart.Axes[AxisType.Category].MajorGridlines.Format.Line.ForeColor.RGB);
            }
            if (chart.Axes[AxisType.Value].HasMajorGridlines)
            {
                GridYColor = Theme.HexColor(chart.Axes[AxisType.Value].MajorGridlines.Format.Line.ForeColor.RGB);
            }
        }
        public void SetStyle(IChart chart)
        {
            // One axis color is used for the axis lines and tick label text on the primary axes
            // and any secondary axes, and for the plot area border.
            SpreadsheetGear.Color c = Theme.ColorFromRGB(AxisColor);
            chart.Axes[AxisType.Category, AxisGroup.Primary].Format.Line.ForeColor.RGB = c; // X1
            chart.Axes[AxisType.Category, AxisGroup.Primary].TickLabels.Font.Color = c; // X1
            chart.Axes[AxisType.Value, AxisGroup.Primary].Format.Line.ForeColor.RGB = c; // Y1
            chart.Axes[AxisType.Value, AxisGroup.Primary].TickLabels.Font.Color = c; // Y1
            if (chart.HasAxis[AxisType.Category, AxisGroup.Secondary]) // X2
            {
                chart.Axes[AxisType.Category, AxisGroup.Secondary].Format.Line.ForeColor.RGB = c;
                chart.Axes[AxisType.Category, AxisGroup.Secondary].TickLabels.Font.Color = c;
            }
            if (chart.HasAxis[AxisType.Value, AxisGroup.Secondary]) // Y2
            {
                chart.Axes[AxisType.Value, AxisGroup.Secondary].Format.Line.ForeColor.RGB = c;
                chart.Axes[AxisType.Value, AxisGroup.Secondary].TickLabels.Font.Color = c;
            }
            if (chart.HasAxis[AxisType.Category, AxisGroup.Primary]) // X1
            {
                // Gridlines are set only on primary axes that exist; for example a null GridXColor
                // removes category gridlines, while a hex value turns them on in that color.
                chart.Axes[AxisType.Category, AxisGroup.Primary].HasMajorGridlines = GridXColor != null;
                if (GridXColor != null)
                {
                    chart.Axes[AxisType.Category, AxisGroup.Primary].MajorGridlines.Format.Line.ForeColor.RGB = Theme.ColorFromRGB(GridXColor);
                }
            }
            if (chart.HasAxis[AxisType.Value, AxisGroup.Primary]) // Y1
            {
                chart.Axes[AxisType.Value, AxisGroup.Primary].HasMajorGridlines = GridYColor != null;
                if (GridYColor != null)
                {
                    chart.Axes[AxisType.Value, AxisGroup.Primary].MajorGridlines.Format.Line.ForeColor.RGB = Theme.ColorFromRGB(GridYColor);
                }
            }
            chart.ChartArea.Format.Fill.ForeColor.RGB = Theme.ColorFromRGB(ChartAreaColor);
            // The chart area border is always hidden, whatever was captured.
            chart.ChartArea.Format.Line.Visible = false;
            chart.PlotArea.Format.Fill.ForeColor.RGB = Theme.ColorFromRGB(PlotAreaColor);
            chart.PlotArea.Format.Line.ForeColor.RGB = c;
        }
    }

    public class ChartStyle : GraphStyle
    {
        public List<SeriesStyle> Series;
        public SeriesStyle SeriesByName(string name)
        {
            // Returns the first series style with the given name, or null; later entries with the
            // same name are never used.
            return Series.FirstOrDefault(s => s.Name == name);
        }
        public ChartStyle()
        {
            Series = new List<SeriesStyle>();
        }
        public void GetStyle(IShape shape, bool series)
        {
            GetStyle(shape.Chart, series);
        }
        public void GetStyle(IChart chart, bool series)
        {
            GetStyle(chart);
            // The series list is rebuilt only when series is true; otherwise entries from an
            // earlier capture or load remain.
            if (series)
            {
                Series.Clear();
                for (int p = 0; p < chart.SeriesCollection.Count; p++)
                {
                    ISeries sr = chart.SeriesCollection[p];
                    // series name
                    // chart color
                    // chart line dash
                    // chart line weight
                    SeriesStyle s = new SeriesStyle()
                    {
                        Name = sr.Name,
                        Color = sr.Format.Line.ForeColor.RGB.ToArgb().ToString("X"),
                        Dash = sr.Format.Line.DashStyle.ToString(),
                        Weight = sr.Format.Line.Weight,
                        Transparancy = sr.Format.Line.Transparency
                    };
                    Series.Add(s);
                }
            }
        }
        public void SetStyle(IShape shape, bool series)
        {
            SetStyle(shape.Chart, series);
        }
        public void SetStyle(IChart chart, bool series)
        {
            SetStyle(chart);
            if (series)
            {
                for (int p = 0; p < chart.SeriesCollection.Count; p++)
                {
                    ISeries sr = chart.SeriesCollection[p];
                    // Series are matched by name, not position, so series without an entry keep
                    // their line formatting.
                    SeriesStyle s = SeriesByName(sr.Name);
                    if (s != null)
                    {
                        // chart color
                        // chart line dash
                        // chart line weight
                        sr.Format.Line.ForeColor.RGB = Theme.ColorFromRGB(s.Color);
                        // Dash holds a member name from LineDashStyle.ToString, and Enum.Parse
                        // throws if it names no member.
                        if (s.Dash != null)
                        {
                            sr.Format.Line.DashStyle = (LineDashStyle)System.Enum.Parse(typeof(LineDashStyle), s.Dash);
                        }
                        // Zero counts as not set for weight and transparency, so a captured
                        // transparency of 0 leaves the series' current transparency unchanged.
                        if (s.Weight != 0)
                        {
                            sr.Format.Line.Weight = s.Weight;
                        }
                        if (s.Transparancy != 0)
                        {
                            sr.Format.Line.Transparency = s.Transparancy;
                        }
                    }
                }
            }
        }
    }

    public class SeriesStyle
    {
        [XmlAttribute]
        public string Name;
        [XmlAttribute]
        public string Vname;
        public string Color;
        public string Dash;
        public double Weight;
        public double Transparancy;
    }

    public class DiagramStyle : GraphStyle
    {
        public List<PointStyle> Points;
        public DiagramStyle()
        {
            Points = new List<PointStyle>();
        }
        public void GetStyle(IShape shape, bool points)
        {
            GetStyle(shape.Chart, points);
        }
        public void GetStyle(IChart chart, bool points)
        {
            base.GetStyle(chart);
            if (points)
            {
                // Only the first series is walked, giving one PointStyle per point, and the values
                // come from named cells on the workbook's active worksheet rather than from the
                // points.
                ISeries sr = chart.SeriesCollection[0];
                IWorksheet ws = chart.Sheet.Workbook.ActiveWorksheet;
                Points.Clear();
                for (int p = 0; p < sr.Points.Count; p++)
                {
                    PointStyle s = new PointStyle();
                    // The txtTrans value must be numeric; it is clamped to 0..1 and written back,
                    // so 1.4 becomes 1 both in the cell and in every PointStyle.
                    s.Transparancy = (double)ws.Range["txtTrans"].Value;
                    s.Transparancy = System.Math.Min(1, System.Math.Max(0, s.Transparancy));
                    ws.Range["txtTrans"].Value = s.Transparancy;
                    // Points 0, 1 and 2 take the fill of diaPat, diaOpt and diaStd, and every
                    // later point shares the fill of diaPxx.
                    switch (p)
                    {
                        case 0:
                            s.Color = Theme.HexColor(ws.Range["diaPat"].Interior.Color);
                            break;
                        case 1:
                            s.Color = Theme.HexColor(ws.Range["diaOpt"].Interior.Color);
                            break;
                        case 2:
                            s.Color = Theme.HexColor(ws.Range["diaStd"].Interior.Color);
                            break;
                        default:
                            s.Color = Theme.HexColor(ws.Range["diaPxx"].Interior.Color);
                            break;
                    }
                    Points.Add(s);
                }
            }
        }
        public void SetStyle(IShape shape, bool points = true)
        {
            SetStyle(shape.Chart, points);
        }
        public void SetStyle(IChart chart, bool points)
        {
            base.SetStyle(chart);
            if (points)
            {
                // Writes to the last series, while GetStyle reads the first; for a single-series
                // chart both are the same series.
                ISeries sr = chart.SeriesCollection[chart.SeriesCollection.Count - 1];
                for (int p = 0; p < sr.Points.Count; p++)
                {
                    IPoint pt = sr.Points[p];
                    // Points are matched by position, and points past the end of the list are left
                    // as they are.
                    PointStyle s = (p < Points.Count) ? Points[p] : null;
                    if (s != null)
                    {
                        pt.Format.Fill.ForeColor.RGB = Theme.ColorFromRGB(s.Color);
                        // Each styled point gets a black, opaque outline regardless of the
                        // captured values.
                        pt.Format.Line.ForeColor.RGB = Colors.Black;
                        pt.Format.Fill.Transparency = s.Transparancy;
                        pt.Format.Line.Transparency = 0;
                    }
                }
            }
        }
    }

    public class PointStyle
    {
        public string Color;
        public double Transparancy;
    }
}
