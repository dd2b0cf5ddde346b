/*
 * Reads the range styles of a workbook into a Theme and round-trips the Theme through XML. It then
 * checks that the deserialized theme writes the styles back into a second workbook and formats a
 * single cell in a third.
 */
using System.IO;
using System.Linq;
using SpreadsheetGear;
using Sysatro.Dorvoza.TheLib;
using Sysatro.Dorvoza.XmlLib;
using Xunit;

namespace Dorvoza.UI.Tests
{
    public class ThemeTests
    {
        [Fact]
        public void MwpStylesAreReadSavedAndAppliedToAWorkbookAndASheet()
        {
            // Theme.xls: styles mwpTitle (Arial 14 bold, red on yellow), mwpValue (Arial 10, blue) and Plain
            string file = Path.Combine(Ui.Bin, "Theme.xls");
            var theme = new Theme();
            theme.GetStyles(Factory.GetWorkbook(file).ActiveWorksheet, null, StyleType.Range, false);
            // Only Title and Value are expected: the mwp prefix is gone from the names, and Plain
            // is not among them.
            Assert.Equal(new[] { "Title", "Value" }, theme.Range.Select(s => s.Name).OrderBy(n => n));
            theme = XmlTools.DeSerialize<Theme>(XmlTools.Serialize(theme, false));
            RangeStyle title = theme.Range.Single(s => s.Name == "Title");

            IWorkbook target = Factory.GetWorkbook(file);
            IStyle style = target.Styles["mwpTitle"];
            // The font is changed first, so the asserts below show that SetStyles wrote the saved
            // values back.
            style.Font.Bold = false;
            style.Font.Size = 8;
            theme.SetStyles(target.ActiveWorksheet, null, StyleType.Range, false);
            Assert.True(style.Font.Bold);
            Assert.Equal(14, style.Font.Size);

            IRange cell = Factory.GetWorkbook().ActiveWorksheet.Cells["B2"];
            // The style comes from the deserialized theme and is applied to a cell of a new, empty
            // workbook.
            title.SetStyle(cell);
            Assert.True(cell.Font.Bold);
            Assert.Equal(Colors.Red.ToArgb(), cell.Font.Color.ToArgb());
            Assert.Equal(Colors.Yellow.ToArgb(), cell.Interior.Color.ToArgb());
        }
    }
}
