/*
 * Queries runs from the portal database and returns them either as a table DTO or as an exported
 * file. The connection settings are loaded from PortalSettingsRepository on each query. An
 * optional export template, loaded by filename, narrows the query by run types and then trims the
 * result to the template's columns. GetAllAsTable passes the configured QueryRowLimit and reports
 * when that many rows came back. DownloadExcelFile passes 0 instead, rewrites run types, and can
 * keep only rows containing a text filter. The created export file is held in a field so that
 * controller disposal can release it.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Configuration;
using Valvabex.Portal.Repository;
using Valvabex.Portal.WebApp.Models;
using Valvabex.Portal.WebApp.Repositories;
using Valvabex.Portal.WebApp.Utils;

namespace Valvabex.Portal.WebApp.Controllers
{
    [Route("api/[controller]")]
    [ApiExplorerSettings(IgnoreApi = false, GroupName = nameof(SamplesController))]
    [Authorize(Roles = "ValvabexUsers")]
    public class SamplesController : Controller
    {
        /// <summary>
        /// Set by DownloadExcelFile and released in Dispose, after the action has returned its
        /// result.
        /// </summary>
        private ExportFile m_exportFile;
        private readonly int m_queryRowLimit;

        public SamplesController(PortalSettingsRepository repo, IConfiguration config,
            TemplateRepository<Samples.SampleExportTemplate> templateRepository)
        {
            Repository = repo;
            TemplateRepository = templateRepository;
            // Read once per controller instance; int.Parse throws if the key is missing or not an
            // integer, so the controller cannot be built without it.
            m_queryRowLimit = int.Parse(config["QueryRowLimit"]);
        }
        private PortalSettingsRepository Repository { get; }

        private TemplateRepository<Samples.SampleExportTemplate> TemplateRepository {
            get;
        }


        [HttpGet]
        public DataTableDto GetAllAsTable(string fromDate, string toDate, string[] sampleIDs, string templateFilename)
        {
            var dateRange = QueryParamHelper.ConvertStartDate(fromDate);
            var endRange = QueryParamHelper.ConvertEndDate(toDate);
            Samples.SampleExportTemplate template = null;

            if (!string.IsNullOrWhiteSpace(templateFilename))
            {
                template = TemplateRepository.Load(templateFilename);
            }
            DataTable result = GetDataTable(dateRange, endRange, sampleIDs, template?.ToRunTypes(), m_queryRowLimit);
            // Reaching exactly the limit counts as exceeded: with a limit of 500, 500 rows sets
            // the flag and 499 does not. A query that matches exactly 500 rows is flagged too.
            bool rowLimitExceeded = result.Rows.Count == m_queryRowLimit;
            if (template != null)
            {
                // Runs after the count, so removing columns never changes the row count or the
                // flag.
                result = ColumnsFilter(result, template.Columns.ToArray());
            }
            var table = result.ToDto();
            table.RowLimitExceeded = rowLimitExceeded;
            return table;
        }


        // Exports the samples to a spreadsheet file.
        [HttpPost("exporter")]
        public IActionResult DownloadExcelFile(string fromDate, string toDate, string[] sampleIDs,
            string templateFilename, string filter, string exporter, string fileExtension)
        {
            var dateRange = QueryParamHelper.ConvertStartDate(fromDate);
            var endRange = QueryParamHelper.ConvertEndDate(toDate);
            Samples.SampleExportTemplate template = null;

            if (!string.IsNullOrWhiteSpace(templateFilename))
            {
                template = TemplateRepository.Load(templateFilename);
            }

            // Passes 0 as the limit argument rather than the configured cap.
            var result = GetDataTable(dateRange, endRange, sampleIDs, template?.ToRunTypes(), 0);
            // Runs before the column filter, so it sees every column the query returned.
            DataTableTransformer.TransformRunType(result);
            if (template != null)
            {
                result = ColumnsFilter(result, template.Columns.ToArray());
            }

            if (!string.IsNullOrWhiteSpace(filter))
            {
                // Keeps a row if any cell's text contains the filter, ignoring case; for example,
                // filter "abc" matches a cell "xABCy".
                var filteredData = result.AsEnumerable().Where(r => r.ItemArray
                    .Any(c => c.ToString()
                    .IndexOf(filter, StringComparison.OrdinalIgnoreCase) >= 0));

                // CopyToDataTable throws on an empty sequence, so a filter that matches nothing
                // clears the rows instead, and the columns stay for the export.
                if (filteredData.Any())
                {
                    result = filteredData.CopyToDataTable();
                }
                else
                {
                    result.Rows.Clear();
                }
            }

            // With no exporter given, the defaults are OpenXMLWorkbook and "xlsx". A
            // caller-supplied exporter uses whatever fileExtension was passed, including none.
            if (string.IsNullOrWhiteSpace(exporter))
            {
                exporter = "OpenXMLWorkbook";
                fileExtension = "xlsx";
            }

            m_exportFile = ExportFile.CreateStandard(this, new[] { result }, exporter, "Samples", fileExtension);
            return m_exportFile.FileStreamResult;
        }

        /// <summary>
        /// Releases the export file, if this request created one, when the controller is disposed.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                m_exportFile?.Dispose();
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Iterates the original table while removing from the copy, since removing from a
        /// collection being enumerated would throw. Remaining columns keep the table's order, not
        /// the template's, and template names that are not in the table are ignored.
        /// </summary>
        private DataTable ColumnsFilter(DataTable table, string[] allowedColumns)
        {
            DataTable result = table.Copy();
            foreach (DataColumn column in table.Columns)
            {
                if (!allowedColumns.Contains(column.ColumnName))
                {
                    result.Columns.Remove(column.ColumnName);
                }
            }
            return result;
        }

        /// <summary>
        /// Builds a new context from freshly loaded settings on every call; the int is forwarded to
        /// GetRuns unchanged.
        /// </summary>
        private DataTable GetDataTable(DateTime fromDate, DateTime toDate, string[] sampleIDs,
            IEnumerable<Model.RunType> runTypes, int queryLowLimit)
        {
            PortalConnectionSettingsDto connectionSettings = Repository.Load();
            var context = new DatabaseContext(connectionSettings.BuildConnectionString());
            var repo = new RunRepository(context);
            DataTable result =
                repo.GetRuns(sampleIDs, fromDate, toDate, runTypes, queryLowLimit);
            return result;
        }
    }
}
