// Stand-in for the spreadsheet engine's graphics provider, which is absent from the commit (the
// renderer is not rebuilt). It is compiled into the API assembly because SpreadsheetGear.Color asks
// it for the ARGB value of a known colour; the answer comes from GDI+ (System.Drawing).
namespace SpreadsheetGear
{
    using System;

    internal sealed class GraphicsProvider
    {
        private static readonly GraphicsProvider _current = new GraphicsProvider();

        internal static GraphicsProvider GetCurrent()
        {
            return _current;
        }

        internal ChartSource CreateChartSource()
        {
            return new ChartSource();
        }
    }

    internal sealed class ChartSource
    {
        internal int ArgbFromKnownColor(Color.KnownColor knownColor)
        {
            var known = (System.Drawing.KnownColor)Enum.Parse(typeof(System.Drawing.KnownColor), knownColor.ToString());
            return System.Drawing.Color.FromKnownColor(known).ToArgb();
        }
    }
}
