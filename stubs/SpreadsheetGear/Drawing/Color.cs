// Stand-in for the spreadsheet library's SpreadsheetGear.Drawing.Color (absent from the commit):
// conversion of System.Drawing colours to the library's colours.
namespace SpreadsheetGear.Drawing
{
    public static class Color
    {
        public static SpreadsheetGear.Color GetSpreadsheetGearColor(System.Drawing.Color color)
        {
            return SpreadsheetGear.Color.FromArgb(color.ToArgb());
        }
    }
}
