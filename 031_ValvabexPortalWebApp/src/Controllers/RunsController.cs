/*
 * Exposes runs stored in the portal database: a date-filtered list, one run's details, per-run
 * exports shaped by an export template, a fixed-layout run report and a workbook of all runs in a
 * date range. Each database action loads the current connection settings and builds its own
 * DatabaseContext and RunRepository. Every file-producing action leaves its ExportFile in
 * m_exportFile and returns that file's FileStreamResult, and Dispose releases it with the
 * controller. Index reads API explorer metadata instead of the database.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.ApiExplorer;
using Valvabex.Portal.Repository;
using Valvabex.Portal.Runs;
using Valvabex.Portal.WebApp.Models;
using Valvabex.Portal.WebApp.Repositories;
using Valvabex.Portal.WebApp.Utils;

namespace Valvabex.Portal.WebApp.Controllers {

    [Route("api/[controller]")]
    [ApiExplorerSettings(IgnoreApi = false, GroupName = "RunsController")]
    [Authorize(Roles = "ValvabexUsers")]
    public class RunsController : Controller 
    {
        public RunsController(PortalSettingsRepository repo, TemplateRepository<RunExportTemplate> runExportTemplateRepo, IApiDescriptionGroupCollectionProvider apiExplorer)
        {
            Repository = repo;
            RunExportTemplateRepository = runExportTemplateRepo;
            m_apiExplorer = apiExplorer;
        }
        private PortalSettingsRepository Repository { get; }
        private TemplateRepository<RunExportTemplate> RunExportTemplateRepository { get; }

        private ExportFile m_exportFile;
        private readonly IApiDescriptionGroupCollectionProvider m_apiExplorer;

        [HttpGet("index")]
        public IEnumerable<string> Index()
        {
            var apiDescriptionGroups = m_apiExplorer.ApiDescriptionGroups;
            // Only the first API description group is inspected, and each HTTP method used by its
            // actions is listed once, for example GET, POST and PUT.
            var httpMethods = apiDescriptionGroups.Items.First().Items
                .Select(el => el.HttpMethod).Distinct();
            return httpMethods;
        }

        [HttpGet]
        public DataTableDto GetAllAsTable(string fromDate, string toDate)
        {
            PortalConnectionSettingsDto dto = this.Repository.Load();
            var context = new DatabaseContext(dto.BuildConnectionString());
            var repo = new RunRepository(context);
            var from = QueryParamHelper.ConvertStartDate(fromDate);
            var to = QueryParamHelper.ConvertEndDate(toDate);
            var responseDto = repo.GetRuns(from, to);
            // Column names travel beside the rows so the client can build the table header even
            // when no runs fall in the range.
            var colNames = responseDto.Columns.Cast<DataColumn>().Select(d => d.ColumnName).ToArray();

            return new DataTableDto { ColumnNames = colNames, Rows = responseDto };
        }

        [HttpGet("{id}")]
        public ActionResult<RunDto> Get(string id)
        {
            // Load the connection settings
            PortalConnectionSettingsDto dto = this.Repository.Load();
            var context = new DatabaseContext(dto.BuildConnectionString());

            // Guid.Parse throws FormatException for an id that is not a GUID, so only a
            // well-formed but unknown id reaches the NotFound branch.
            Guid runID = Guid.Parse(id);
            RunRepository repo = new RunRepository(context);
            Valvabex.Portal.Model.Run oRun = repo.GetRunByID(runID);

            if (oRun == null)
            {
                return NotFound();
            }

            // The three detail tables are fetched only once the run is known to exist.
            var variableTable = repo.GetVariantVariables(runID);
            var tipCountTable = repo.GetTipTypeCounts(runID);
            var sampleTable = repo.GetSampleRecordsFlatten(runID);

            // Start and end times are turned into strings with the server's current culture, the
            // run type is given as its enum name, and the three tables are returned as loaded.
            var runDTO = new RunDto
            {
                ID = oRun.ID.ToString(),
                User = oRun.UserName,
                SerialNumber = oRun.InstrumentSerialNumber,
                StartDateTime = oRun.StartTime.ToString(),
                EndDateTime = oRun.EndTime.ToString(),
                MethodName = oRun.ProcessingMethodName,
                RunType = oRun.RunType.ToString(),
                VariantName = oRun.VariantName,
                VariableTable = variableTable,
                TipCountTable = tipCountTable,
                SampleTable = sampleTable
            };

            return runDTO;
        }
        
        [HttpPost("{id}/exporter")]
        public IActionResult DownloadRun([FromRoute] string id, [FromQuery] string template)
        {
            PortalConnectionSettingsDto dto = Repository.Load();
            var context = new DatabaseContext(dto.BuildConnectionString());

            Guid runID = Guid.Parse(id);
            RunRepository repo = new RunRepository(context);
            var run = repo.GetRunByID(runID);
            // The export uses the complete flattened sample records, while Get and DownloadReport
            // use GetSampleRecordsFlatten.
            var trueSampleDataTable = repo.GetSampleRecordsFlattenComplete(runID);
            var templateObj = RunExportTemplateRepository.Load(template);

            var parser = new RunExportTemplateProcessor();
            // ProcessSourceData fills the parser's Filename, HeaderTable and SampleTable, which
            // every following step reads, so it must run first.
            parser.ProcessSourceData(trueSampleDataTable, templateObj);
            
            // Without a template file name, the default is "Run_", the serial number, "_" and the
            // start time in the sortable "s" pattern (yyyy-MM-ddTHH:mm:ss). A template-supplied
            // name is passed through ToSafeFilename.
            string fileName = string.IsNullOrWhiteSpace(parser.Filename)
                ? $"Run_{run.InstrumentSerialNumber}_{run.StartTime:s}"
                : parser.Filename.ToSafeFilename();
            
            var tables = new List<DataTable>();
            // The header table is optional and goes before the sample table when present.
            if (parser.HeaderTable != null)
            {
                tables.Add(parser.HeaderTable);
            }
            tables.Add(parser.SampleTable);
            // The format check ignores case, so "Custom" and "CUSTOM" both take the custom path,
            // which receives only the sample table and the whole template. Other formats get the
            // header and sample tables along with the template's format and extension.
            if (templateObj.FileFormat.Value.ToLower() == "custom")
            {
                m_exportFile = ExportFile.CreateCustom(this, parser.SampleTable, templateObj, fileName);
            }
            
            else
            {
                m_exportFile = ExportFile.CreateStandard(this, tables, templateObj.FileFormat.Value, fileName, templateObj.FileExtension);
            }

            return m_exportFile.FileStreamResult;
        }

        [HttpPost("{id}/reporter")]
        public IActionResult DownloadReport([FromRoute] string id)
        {
            // Load the connection settings
            var dto = Repository.Load();
            var context = new DatabaseContext(dto.BuildConnectionString());

            Guid runID = Guid.Parse(id);
            var repo = new RunRepository(context);
            var run = repo.GetRunByID(runID);
            var variableTable = repo.GetVariantVariables(runID);
            var tipCountTable = repo.GetTipTypeCounts(runID);
            var sampleTable = repo.GetSampleRecordsFlatten(runID);
            
            // Modify the returned data to remove some invalid data and setup table names
            variableTable.Columns.Remove("RunID");
            tipCountTable.Columns.Remove("RunID");
            sampleTable.Columns.Remove("SampleRecordID");
            sampleTable.Columns.Remove("RunID");
            variableTable.TableName = "Variant Variables";
            tipCountTable.TableName = "Consumables";
            sampleTable.TableName = "Samples";

            // The General table lists run properties as Name/Value rows, with each time already
            // converted to a string.
            var tableDt = new DataTable("General");
            tableDt.Columns.Add("Name");
            tableDt.Columns.Add("Value");
            tableDt.Rows.Add("Method", run.ProcessingMethodName);
            tableDt.Rows.Add("User", run.UserName);
            tableDt.Rows.Add("Serial Number", run.InstrumentSerialNumber);
            tableDt.Rows.Add("Variant", run.VariantName);
            tableDt.Rows.Add("Run Type", run.RunType);
            tableDt.Rows.Add("Start Time", run.StartTime.ToString());
            tableDt.Rows.Add("End Time", run.EndTime.ToString());
            string fileBaseName = $"Run_{run.InstrumentSerialNumber}_{run.StartTime:s}";

            // Tables go into the workbook in this order: General, Variant Variables, Samples,
            // Consumables. The OpenXMLWorkbook format and xlsx extension are fixed for the report.
            m_exportFile = ExportFile.CreateStandard(this, new DataTable[] { tableDt, variableTable, sampleTable, tipCountTable }, "OpenXMLWorkbook", fileBaseName, "xlsx");
            return m_exportFile.FileStreamResult;
        }

        [HttpPost("exporter")]
        public IActionResult DownloadRuns(string fromDate, string toDate)
        {
            var from = QueryParamHelper.ConvertStartDate(fromDate);
            var to = QueryParamHelper.ConvertEndDate(toDate);
            PortalConnectionSettingsDto dto = this.Repository.Load();
            var context = new DatabaseContext(dto.BuildConnectionString());
            var repo = new RunRepository(context);
            var dt = repo.GetRuns(from, to);
            // RunID and RunState are dropped and the run type column is transformed in place
            // before writing. The file name carries the current local time in the sortable
            // pattern.
            dt.Columns.Remove("RunID");
            dt.Columns.Remove("RunState");
            DataTableTransformer.TransformRunType(dt);
            
            string fileBaseName = $"Runs_{DateTime.Now:s}";
            m_exportFile = ExportFile.CreateStandard(this, new DataTable[] { dt }, "OpenXMLWorkbook", fileBaseName, "xlsx");
            return m_exportFile.FileStreamResult;
        }

        /// <summary>
        /// Disposing the export file here rather than inside the actions keeps it open while the
        /// returned FileStreamResult is written.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                m_exportFile?.Dispose();
            }

            base.Dispose(disposing);
        }
    }
}
