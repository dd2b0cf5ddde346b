/*
 * Gathers formatting for a chart, a diagram and a workbook's range styles into one object that
 * XmlSerializer can write and read. GetStyles reads the current formatting into the Chart, Diagram
 * or Range member chosen by StyleType, and SetStyles writes that same member back. A capture,
 * save, load and apply therefore restores the look. Colors travel as hex strings through the
 * static helpers, which the style classes also call.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Linq;

using SpreadsheetGear;
using SpreadsheetGear.Shapes;
using SpreadsheetGear.Advanced.Cells;
using SpreadsheetGear.Drawing;

using Sysatro.Dorvoza.TheLib;

using System.Xml.Serialization;

namespace Sysatro.Dorvoza.TheLib
{
    public class Theme
    {
        [XmlAttribute]
        public string Name;

        public ChartStyle Chart;
        public DiagramStyle Diagram;

        [XmlArray("Range")]
        [XmlArrayItem("Style")]
        public List<RangeStyle> Range;

        public Theme()
        {
            Chart = new ChartStyle();
            Diagram = new DiagramStyle();
            Range = new List<RangeStyle>();
        }

        // general purpose: get/set format of an object: range, chart, diagram
        // a single Theme object combines all of them and can be serialized

        public void GetStyles(IWorksheet ws, string name, StyleType type, bool data)
        {
            // For charts and diagrams, name picks the shape on ws and data says whether per-series
            // or per-point formatting is handled as well; for Range both arguments are ignored.
            if (type == StyleType.Chart)
            {
                Chart.GetStyle(ws.Shapes[name], data);
            }
            else if (type == StyleType.Diagram)
            {
                Diagram.GetStyle(ws.Shapes[name], data);
            }
            else if (type == StyleType.Range)
            {
                // get a list of styles in this workbook and return a list of RangeStyles for each one
                Range.Clear();
                for (int i = 0; i < ws.Workbook.Styles.Count; i++)
                {
                    IStyle style = ws.Workbook.Styles[i];
                    // Only styles whose names begin with mwp are captured, and RangeStyle.GetStyle
                    // drops those three letters, so a style named mwpHeader is stored as Header.
                    if (style.Name.StartsWith("mwp"))
                    {
                        RangeStyle items = new RangeStyle();
                        items.GetStyle(style);
                        Range.Add(items);
                    }
                } // for
            }
        }

        public void SetStyles(IWorksheet ws, string name, StyleType type, bool data)
        {
            if (type == StyleType.Chart)
            {
                Chart.SetStyle(ws.Shapes[name], data);
            }
            else if (type == StyleType.Diagram)
            {
                Diagram.SetStyle(ws.Shapes[name], data);
            }
            else if (type == StyleType.Range)
            {
                // for each style in this workbook, look for a matching name in the list and format the style
                for (int i = 0; i < ws.Workbook.Styles.Count; i++)
                {
                    IStyle style = ws.Workbook.Styles[i];
                    string prefix = "mwp";
                    // Stored names lack the mwp prefix, so it is added back for matching; workbook
                    // styles with no entry keep their formatting, and with duplicate names the
                    // first entry wins.
                    RangeStyle item = Range.FirstOrDefault((RangeStyle item1) => ((prefix + item1.Name) == style.Name));
                    if (item != null)
                    {
                        item.SetStyle(style);
                    }
                } // for
            }
        }

        // helper routines
        public static SpreadsheetGear.Color ColorFromRGB(int rgb)
        {
            return SpreadsheetGear.Drawing.Color.GetSpreadsheetGearColor(System.Drawing.Color.FromArgb(rgb)); // ARGB
        }
        public static SpreadsheetGear.Color ColorFromRGB(string rgb)
        {
            // HexNumber reads eight digits as the int's bit pattern, so FFFF0000 from HexColor
            // becomes -65536 and round-trips to opaque red; a null or non-hex string throws.
            return ColorFromRGB(int.Parse(rgb, System.Globalization.NumberStyles.HexNumber));
        }
        public static string HexColor(int color) // ARGB
        {
            // Output is uppercase and unpadded, so a color with zero alpha loses its leading
            // zeros, which parsing still reads back to the same value.
            return color.ToString("X");
        }
        public static string HexColor(SpreadsheetGear.Color color)
        {
            return HexColor(color.ToArgb());
        }
    }

    public enum StyleType
    {
        Range, Chart, Diagram
    }

}
