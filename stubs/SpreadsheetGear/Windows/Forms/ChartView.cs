// Stand-in for the spreadsheet library's chart rendering (absent from the commit): a plain drawing
// of an XY scatter chart shape on the WorkbookView's grid: plot frame, linear or logarithmic axes
// with tick labels and major gridlines, each series' line and markers, and the series names.
namespace SpreadsheetGear.Windows.Forms
{
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Drawing.Drawing2D;
    using System.Linq;
    using System.Windows.Forms;
    using SpreadsheetGear.Charts;

    internal sealed class ChartView : Control
    {
        private readonly Chart _chart;

        internal ChartView(Chart chart)
        {
            _chart = chart;
            DoubleBuffered = true;
            BackColor = System.Drawing.Color.White;
        }

        /// <summary>The bounds of one axis, mapped onto pixels.</summary>
        private sealed class AxisScale
        {
            internal double Min, Max, Step;
            internal bool Log;

            internal AxisScale(Axis axis)
            {
                Log = axis.ScaleType == ScaleType.Logarithmic;
                axis.Bounds(out Min, out Max, out Step);
            }

            /// <summary>Where a value lies between Min (0) and Max (1).</summary>
            internal double Fraction(double value)
            {
                return Log ? Math.Log10(value / Min) / Math.Log10(Max / Min) : (value - Min) / (Max - Min);
            }

            internal IEnumerable<double> Ticks()
            {
                double first = Log ? Math.Pow(10, Math.Ceiling(Math.Log10(Min) - 1e-9)) : Math.Ceiling(Min / Step - 1e-9) * Step;
                for (int n = 0; n <= 100; n++)
                {
                    double t = Log ? first * Math.Pow(Step, n) : first + n * Step;
                    if (t > Max * (1 + 1e-9) + (Log ? 0 : Step * 1e-9))
                        yield break;
                    yield return Math.Abs(t) < Step * 1e-9 ? 0 : t;
                }
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            Graphics g = e.Graphics;
            g.Clear(BackColor);
            g.DrawRectangle(Pens.Gray, 0, 0, Width - 1, Height - 1);
            List<Series> series = _chart.SeriesList;
            var xs = series.Select(s => _chart.Numbers(s.XValues)).ToList();
            var ys = series.Select(s => _chart.Numbers(s.Values)).ToList();
            for (int i = 0; i < series.Count; i++)
                if (xs[i].Length == 0)
                    xs[i] = Enumerable.Range(1, ys[i].Length).Select(n => (double)n).ToArray();
            bool secondary = series.Any(s => s.AxisGroup == AxisGroup.Secondary);
            var x = new AxisScale(_chart.AxisOf(AxisType.Category, AxisGroup.Primary));
            var y = new AxisScale(_chart.AxisOf(AxisType.Value, AxisGroup.Primary));
            var y2 = new AxisScale(_chart.AxisOf(AxisType.Value, AxisGroup.Secondary));
            int legend = _chart.HasLegend && series.Count > 0 ? Math.Min(Width / 3, 10 + (int)series.Max(s => g.MeasureString(s.Name ?? "", Font).Width) + 24) : 0;
            var plot = new Rectangle(55, 10, Math.Max(10, Width - 70 - legend - (secondary ? 45 : 0)), Math.Max(10, Height - 35));
            g.FillRectangle(Brushes.White, plot);

            using (var grid = new Pen(System.Drawing.Color.Gainsboro))
            {
                foreach (double t in x.Ticks())
                {
                    float px = plot.Left + (float)(x.Fraction(t) * plot.Width);
                    if (_chart.AxisOf(AxisType.Category, AxisGroup.Primary).HasMajorGridlines)
                        g.DrawLine(grid, px, plot.Top, px, plot.Bottom);
                    string label = t.ToString("G4");
                    g.DrawString(label, Font, Brushes.Black, px - g.MeasureString(label, Font).Width / 2, plot.Bottom + 3);
                }
                foreach (double t in y.Ticks())
                {
                    float py = plot.Bottom - (float)(y.Fraction(t) * plot.Height);
                    if (_chart.AxisOf(AxisType.Value, AxisGroup.Primary).HasMajorGridlines)
                        g.DrawLine(grid, plot.Left, py, plot.Right, py);
                    string label = t.ToString("G4");
                    g.DrawString(label, Font, Brushes.Black, plot.Left - 3 - g.MeasureString(label, Font).Width, py - Font.Height / 2);
                }
                if (secondary)
                    foreach (double t in y2.Ticks())
                        g.DrawString(t.ToString("G4"), Font, Brushes.Black, plot.Right + 3, plot.Bottom - (float)(y2.Fraction(t) * plot.Height) - Font.Height / 2);
            }
            g.DrawRectangle(Pens.Black, plot);

            g.SetClip(plot);
            g.SmoothingMode = SmoothingMode.AntiAlias;
            for (int i = 0; i < series.Count; i++)
            {
                Series s = series[i];
                AxisScale sy = s.AxisGroup == AxisGroup.Secondary ? y2 : y;
                var points = new List<KeyValuePair<int, PointF>>();
                for (int n = 0; n < Math.Min(xs[i].Length, ys[i].Length); n++)
                {
                    double vx = xs[i][n], vy = ys[i][n];
                    if (double.IsNaN(vx) || double.IsNaN(vy) || (x.Log && vx <= 0) || (sy.Log && vy <= 0))
                        continue;
                    points.Add(new KeyValuePair<int, PointF>(n, new PointF(plot.Left + (float)(x.Fraction(vx) * plot.Width), plot.Bottom - (float)(sy.Fraction(vy) * plot.Height))));
                }
                var line = (LineFormat)s.Format.Line;
                if (line.Visible && line.Transparency < 1 && points.Count > 1)
                    using (var pen = new Pen(Drawing(line.ForeColor.RGB), (float)Math.Max(1, line.Weight * 96 / 72)))
                    {
                        // Every dash style other than solid is drawn with the same plain dash
                        // here, whereas the library draws each dash style with its own pattern.
                        if (line.DashStyle != Shapes.LineDashStyle.Solid)
                            pen.DashStyle = DashStyle.Dash;
                        g.DrawLines(pen, points.Select(p => p.Value).ToArray());
                    }
                if (s.MarkerStyle == MarkerStyle.None)
                    continue;
                float size = (float)Math.Max(3, s.MarkerSize);
                foreach (KeyValuePair<int, PointF> p in points)
                {
                    Charts.Point format = ((Points)s.Points).Formatted(p.Key);
                    using (var fill = new SolidBrush(Drawing(format != null ? format.MarkerBackgroundColor : s.MarkerBackgroundColor, line.ForeColor.RGB)))
                    using (var edge = new Pen(Drawing(format != null ? format.MarkerForegroundColor : s.MarkerForegroundColor, line.ForeColor.RGB)))
                    {
                        var box = new RectangleF(p.Value.X - size / 2, p.Value.Y - size / 2, size, size);
                        // Only Circle gives a round marker; every other style, such as triangle or
                        // diamond, is drawn as a square here, unlike the library, which draws each
                        // marker shape.
                        if (s.MarkerStyle == MarkerStyle.Circle)
                        {
                            g.FillEllipse(fill, box);
                            g.DrawEllipse(edge, box);
                        }
                        else
                        {
                            g.FillRectangle(fill, box);
                            g.DrawRectangle(edge, box.X, box.Y, box.Width, box.Height);
                        }
                    }
                }
            }
            g.ResetClip();

            for (int i = 0; legend > 0 && i < series.Count; i++)
            {
                int top = 10 + i * (Font.Height + 4), left = Width - legend;
                using (var pen = new Pen(Drawing(series[i].Format.Line.ForeColor.RGB), 2))
                    g.DrawLine(pen, left, top + Font.Height / 2, left + 16, top + Font.Height / 2);
                g.DrawString(series[i].Name ?? "", Font, Brushes.Black, left + 20, top);
            }
        }

        /// <summary>A colour of the spreadsheet model as drawn; an unset (empty) colour falls back.</summary>
        private static System.Drawing.Color Drawing(SpreadsheetGear.Color color, SpreadsheetGear.Color fallback = default(SpreadsheetGear.Color))
        {
            if (color.ToArgb() == 0)
                color = fallback;
            return System.Drawing.Color.FromArgb(255, System.Drawing.Color.FromArgb(color.ToArgb()));
        }
    }
}
