/*
 * Tests the round trip of a workbook file: build and save a model, reopen it, change its inputs,
 * recalculate, save and reopen again. The trip runs in both the .xlsx and .xls formats. Each test
 * instance gets its own temp directory, created in the constructor and removed with its contents
 * in Dispose, which xUnit calls after each test.
 */
using System;
using System.Globalization;
using System.IO;
using SpreadsheetGear;
using Xunit;

namespace SpreadsheetGear.Tests
{
    public class WorkbookJobTests : IDisposable
    {
        private readonly string _dir = Path.Combine(Path.GetTempPath(), "ssg-" + Guid.NewGuid().ToString("N"));

        public WorkbookJobTests()
        {
            Directory.CreateDirectory(_dir);
        }

        public void Dispose()
        {
            Directory.Delete(_dir, true);
        }

        /// <summary>Two sheets, a named input cell, a formula over the other sheet and a locked cell.</summary>
        internal static string MakeWorkbook(string dir, string fileName, FileFormat format)
        {
            IWorkbook book = Factory.GetWorkbook();
            IWorksheet inputs = book.Worksheets[0];
            inputs.Name = "Inputs";
            IWorksheet results = book.Worksheets.Add();
            results.Name = "Results";
            inputs.Cells["A1"].Value = "Rate";
            inputs.Cells["B1"].Value = 2.0;
            inputs.Cells["B2"].Value = 10.0;
            book.Names.Add("Rate", "=Inputs!$B$1");
            // Results!A1 depends on both Inputs!B2 and the workbook name Rate, so changing either
            // input changes the result.
            results.Cells["A1"].Formula = "=Inputs!B2*Rate+1";
            // B1 and B2 are unlocked before the sheet is protected, so the reopened file can be
            // checked for both lock states and for protection.
            inputs.Cells["B1:B2"].Locked = false;
            inputs.Protect("");
            string path = Path.Combine(dir, fileName);
            // Closing after the save means the test has to reopen the file fresh.
            book.SaveAs(path, format);
            book.Close();
            return path;
        }

        [Theory]
        [InlineData("model.xlsx", FileFormat.OpenXMLWorkbook)]
        [InlineData("model.xls", FileFormat.Excel8)]
        public void ReadmeExample_WritesInputs_RecalculatesAndSaves(string fileName, FileFormat format)
        {
            string path = MakeWorkbook(_dir, fileName, format);

            IWorkbook workbook = Factory.GetWorkbook(path, CultureInfo.InvariantCulture);
            IWorksheet inputs = workbook.Worksheets["Inputs"];
            // With B2 = 4 and Rate = 3, Calculate gives 4 times 3 plus 1, which is 13. Both that
            // value and the formula must survive Save and reopening.
            inputs.Cells["B2"].Value = 4;
            inputs.Range["Rate"].Value = 3;
            workbook.WorkbookSet.Calculate();
            Assert.Equal(13.0, workbook.Worksheets["Results"].Cells["A1"].Value);
            workbook.Save();
            workbook.Close();

            IWorkbook reopened = Factory.GetWorkbook(path, CultureInfo.InvariantCulture);
            Assert.Equal(13.0, reopened.Worksheets["Results"].Cells["A1"].Value);
            Assert.Equal("=Inputs!B2*Rate+1", reopened.Worksheets["Results"].Cells["A1"].Formula);
            Assert.True(reopened.Worksheets["Inputs"].Cells["A1"].Locked);
            Assert.False(reopened.Worksheets["Inputs"].Cells["B1"].Locked);
            Assert.True(reopened.Worksheets["Inputs"].ProtectContents);
        }

        [Fact]
        public void OpeningAMissingFile_FailsWithItsError()
        {
            string path = Path.Combine(_dir, "missing.xlsx");
            // The thrown exception carries the requested path in FileName.
            var error = Assert.Throws<FileNotFoundException>(() => Factory.GetWorkbook(path));
            Assert.Equal(path, error.FileName);
        }
    }
}
