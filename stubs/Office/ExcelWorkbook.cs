// Stand-in for one workbook open in the office suite (Excel's Workbook): reads the file's Subject
// document property through NPOI; changes stay in memory and are never written to the file.
using System.IO;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using NPOI.XSSF.UserModel;

namespace Office
{
    public class ExcelWorkbook
    {
        public ExcelWorkbook(string path)
        {
            using (var stream = File.OpenRead(path))
            using (var libro = WorkbookFactory.Create(stream))
            {
                var xlsx = libro as XSSFWorkbook;
                var xls = libro as HSSFWorkbook;
                Subject = xlsx != null ? xlsx.GetProperties().CoreProperties.Subject
                    : xls != null && xls.SummaryInformation != null ? xls.SummaryInformation.Subject : null;
            }
        }

        public string Subject { get; set; }

        /// <summary>
        /// Nothing was written to the file, so closing drops the changes whatever SaveChanges says.
        /// </summary>
        public void Close(object SaveChanges, object Filename, object RouteWorkbook)
        {
        }
    }
}
