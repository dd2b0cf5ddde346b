/*
 * Builds an .xlsx file with NPOI that holds a text box and a scatter chart. The file is then
 * opened with SpreadsheetGear to check that the shape and chart parts can be read, changed and
 * saved back. MakeWorkbook writes to a uniquely named temp file, and the test deletes it in its
 * finally block, so runs neither collide nor leave files behind.
 */
using System;
using System.IO;
using NPOI.SS.UserModel.Charts;
using NPOI.SS.Util;
using NPOI.XSSF.UserModel;
using SpreadsheetGear.Charts;
using SpreadsheetGear.Shapes;
using Xunit;

namespace SpreadsheetGear.Tests
{
    public class ShapesAndChartsTests
    {
        /// <summary>A sheet with a text box named like a check box and an XY chart over A1:B5, made with NPOI.</summary>
        private static string MakeWorkbook()
        {
            var book = new XSSFWorkbook();
            var sheet = (XSSFSheet)book.CreateSheet("Main");
            // Rows 1 to 5 hold x from 0 to 4 in column A and x squared, 0 to 16, in column B.
            for (int i = 0; i < 5; i++)
            {
                var row = sheet.CreateRow(i);
                row.CreateCell(0).SetCellValue(i);
                row.CreateCell(1).SetCellValue(i * i);
            }
            var drawing = (XSSFDrawing)sheet.CreateDrawingPatriarch();
            // The anchor's last four arguments are zero-based first column, first row, last column
            // and last row. The box therefore starts at column 3, row 1, which SpreadsheetGear
            // reports as D2.
            XSSFTextBox box = drawing.CreateTextbox(new XSSFClientAnchor(0, 0, 0, 0, 3, 1, 5, 3));
            box.SetText("x");
            box.Name = "chxColor";
            var chart = drawing.CreateChart(drawing.CreateAnchor(0, 0, 0, 0, 6, 1, 12, 15));
            // One scatter series takes A1:A5 as x values and B1:B5 as y values, plotted against
            // two value axes.
            var data = chart.ChartDataFactory.CreateScatterChartData<double, double>();
            data.AddSeries(DataSources.FromNumericCellRange(sheet, new CellRangeAddress(0, 4, 0, 0)),
                DataSources.FromNumericCellRange(sheet, new CellRangeAddress(0, 4, 1, 1))).SetTitle("squares");
            chart.Plot(data, chart.ChartAxisFactory.CreateValueAxis(AxisPosition.Bottom), chart.ChartAxisFactory.CreateValueAxis(AxisPosition.Left));
            // A GUID in the file name keeps concurrent runs from sharing a file.
            string path = Path.Combine(Path.GetTempPath(), "ssg-chart-" + Guid.NewGuid().ToString("N") + ".xlsx");
            using (var file = File.Create(path))
                book.Write(file, false);
            return path;
        }

        [Fact]
        public void ShapesAndCharts_AreReadAsData()
        {
            string path = MakeWorkbook();
            try
            {
                IWorksheet sheet = Factory.GetWorkbook(path).Worksheets["Main"];
                IShape box = sheet.Shapes["chxColor"];
                Assert.Equal("x", box.TextFrame.Characters.Text);
                Assert.Equal("$D$2", box.TopLeftCell.Address);
                Assert.Throws<ArgumentException>(() => sheet.Shapes["none"]);

                IChart chart = null;
                // Keeps the first shape whose Chart is not null.
                foreach (IShape shape in sheet.Shapes)
                    chart = chart ?? shape.Chart;
                ISeries series = chart.SeriesCollection[0];
                Assert.Equal("squares", series.Name);
                Assert.Equal("=Main!$B$1:$B$5", series.Values.ToString());
                Assert.Equal(5, series.Points.Count);

                // Shrinking Values to B1:B3 cuts the series to three points.
                series.Values = sheet.Cells["B1:B3"];
                Assert.Equal("=Main!$B$1:$B$3", series.Values.ToString());
                Assert.Equal(3, series.Points.Count);
                // The x axis scale follows the data, 0 to 4, until MaximumScale is set explicitly.
                IAxis x = chart.Axes[AxisType.Category];
                Assert.Equal(new[] { 0.0, 4.0 }, new[] { x.MinimumScale, x.MaximumScale });
                x.MaximumScale = 10;
                Assert.Equal(new[] { 0.0, 10.0 }, new[] { x.MinimumScale, x.MaximumScale });
                // A secondary value axis appears when the series moves to the secondary group. It
                // disappears again once the only series is deleted.
                Assert.False(chart.HasAxis[AxisType.Value, AxisGroup.Secondary]);
                series.AxisGroup = AxisGroup.Secondary;
                Assert.True(chart.HasAxis[AxisType.Value, AxisGroup.Secondary]);
                series.Delete();
                Assert.Equal(0, chart.SeriesCollection.Count);
                Assert.False(chart.HasAxis[AxisType.Value, AxisGroup.Secondary]);

                // The cleared text is saved to the same file and then read back through a newly
                // opened workbook.
                box.TextFrame.Characters.Text = "";
                sheet.Workbook.Save();
                Assert.Equal("", Factory.GetWorkbook(path).Worksheets["Main"].Shapes["chxColor"].TextFrame.Characters.Text);
            }
            finally
            {
                File.Delete(path);
            }
        }
    }
}
