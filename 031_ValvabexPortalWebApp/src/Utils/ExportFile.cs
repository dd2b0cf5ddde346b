/*
 * Builds a downloadable file from DataTables for an MVC controller and deletes it when disposed.
 * CreateStandard picks a workbook, comma text or tab text from a type name, while CreateCustom
 * writes one table with a template's delimiter and header choice. Both write to a fresh temp path
 * first. Only then does the private constructor open that finished file for reading and wrap the
 * stream in a FileStreamResult. The caller must Dispose the ExportFile once the response is sent,
 * which closes the stream and then removes the file.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using ClosedXML.Excel;
using Microsoft.AspNetCore.Mvc;
using Valvabex.Portal.Runs;

namespace Valvabex.Portal.WebApp.Utils
{
    /// <summary>
    /// A download written to a temp file. The types are those of the spreadsheet file formats:
    /// OpenXMLWorkbook (a sheet for each table), CSV and UnicodeText (the tables one after the
    /// other, a blank line between). Dispose deletes the file.
    /// </summary>
    public sealed class ExportFile : IDisposable
    {
        ExportFile(Controller controller, string filePath, string contentType, string downloadName)
        {
            FilePath = filePath;
            // The file is opened only after WriteWorkbook or WriteText has closed it, so the
            // stream reads complete content; it is read-only and is owned by this object until
            // Dispose.
            FileStreamResult = controller.File(new FileStream(filePath, FileMode.Open, FileAccess.Read), contentType, downloadName);
        }

        public string FilePath { get; }
        public FileStreamResult FileStreamResult { get; }

        public static ExportFile CreateStandard(Controller controller, IEnumerable<DataTable> tables, string type, string baseName, string extension)
        {
            // A GUID file name keeps concurrent exports from writing to the same path; this call
            // only builds a string, so an unknown type throws before any file exists.
            var path = NewTempPath(extension);
            string contentType;
            switch (type)
            {
                case "OpenXMLWorkbook":
                    WriteWorkbook(path, tables);
                    contentType = "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet";
                    break;
                case "CSV":
                    // UTF8Encoding(false) writes no byte-order mark, while Encoding.Unicode is
                    // UTF-16 and StreamWriter writes its byte-order mark at the start.
                    WriteText(path, tables, ",", true, new UTF8Encoding(false));
                    contentType = "text/csv";
                    break;
                case "UnicodeText":
                    WriteText(path, tables, "\t", true, Encoding.Unicode);
                    contentType = "text/plain";
                    break;
                default:
                    throw new ArgumentException($"Unknown export type: {type}");
            }
            // The download name uses the extension given by the caller, which the type does not
            // check; for example baseName "Run 5" and "csv" give "Run 5.csv".
            return new ExportFile(controller, path, contentType, $"{baseName}.{extension}");
        }

        /// <summary>
        /// The table as text with the delimiter of the template's file format.
        /// </summary>
        public static ExportFile CreateCustom(Controller controller, DataTable table, RunExportTemplate template, string baseName)
        {
            var path = NewTempPath(template.FileExtension);
            // Unlike the standard types, which always write a header row, this one writes the
            // header only when the template's format asks for it.
            WriteText(path, new[] { table }, template.FileFormat.Delimiter, template.FileFormat.IncludeHeader, new UTF8Encoding(false));
            return new ExportFile(controller, path, "text/plain", $"{baseName}.{template.FileExtension}");
        }

        /// <summary>
        /// A one-row table of the requested date range, as given.
        /// </summary>
        public static DataTable CreateDateRangeTable(string fromDate, string toDate, string tableName)
        {
            var table = new DataTable(tableName);
            table.Columns.Add("From");
            table.Columns.Add("To");
            // A null date becomes an empty cell, not an exception.
            table.Rows.Add(fromDate ?? "", toDate ?? "");
            return table;
        }

        public void Dispose()
        {
            // The stream is closed before the delete so that no open handle of this object blocks
            // the removal of the file.
            FileStreamResult.FileStream.Dispose();
            File.Delete(FilePath);
        }

        static string NewTempPath(string extension)
        {
            return Path.Combine(Path.GetTempPath(), $"{Guid.NewGuid()}.{extension}");
        }

        static void WriteWorkbook(string path, IEnumerable<DataTable> tables)
        {
            using (var workbook = new XLWorkbook())
            {
                foreach (var table in tables)
                {
                    // An unnamed table gets a name from the sheet count, so an unnamed table added
                    // after two sheets becomes "Sheet3".
                    var name = string.IsNullOrEmpty(table.TableName) ? $"Sheet{workbook.Worksheets.Count + 1}" : table.TableName;
                    var sheet = workbook.Worksheets.Add(name);
                    for (int column = 0; column < table.Columns.Count; column++)
                    {
                        // The loop runs column by column; row 1 holds the column names and data
                        // starts at row 2, because both DataTable indices are 0-based and
                        // ClosedXML cells are 1-based.
                        sheet.Cell(1, column + 1).Value = table.Columns[column].ColumnName;
                        for (int row = 0; row < table.Rows.Count; row++)
                        {
                            var value = table.Rows[row][column];
                            // DBNull becomes a blank cell; every other value is converted with the
                            // invariant culture, so the server's locale does not change numbers or
                            // dates.
                            sheet.Cell(row + 2, column + 1).Value = value is DBNull ? Blank.Value : XLCellValue.FromObject(value, CultureInfo.InvariantCulture);
                        }
                    }
                }
                workbook.SaveAs(path);
            }
        }

        static void WriteText(string path, IEnumerable<DataTable> tables, string delimiter, bool includeHeader, Encoding encoding)
        {
            using (var writer = new StreamWriter(path, false, encoding))
            {
                var first = true;
                foreach (var table in tables)
                {
                    // A blank line separates tables but never comes before the first one.
                    if (!first)
                    {
                        writer.WriteLine();
                    }
                    first = false;
                    if (includeHeader)
                    {
                        writer.WriteLine(string.Join(delimiter, table.Columns.Cast<DataColumn>().Select(c => Quote(c.ColumnName, delimiter))));
                    }
                    foreach (DataRow row in table.Rows)
                    {
                        // Convert.ToString turns DBNull and null into empty strings and formats
                        // numbers with the invariant culture, so 1.5 is always written as "1.5".
                        writer.WriteLine(string.Join(delimiter, row.ItemArray.Select(v => Quote(Convert.ToString(v, CultureInfo.InvariantCulture), delimiter))));
                    }
                }
            }
        }

        /// <summary>
        /// A value holding the delimiter, a quote or a line break is quoted, its quotes doubled.
        /// </summary>
        static string Quote(string value, string delimiter)
        {
            // With delimiter "," the value a"b becomes "a""b" in quotes, and 1,2 becomes "1,2"; a
            // multi-character delimiter is matched as a whole string.
            return value.Contains(delimiter) || value.IndexOfAny(new[] { '"', '\r', '\n' }) >= 0
                ? "\"" + value.Replace("\"", "\"\"") + "\""
                : value;
        }
    }
}
