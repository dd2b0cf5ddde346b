/*
 * Serves the assay API: it creates, edits, lists and deletes assays, reads their sample metadata
 * and concentration rows, imports samples, activates and deactivates them, parses uploaded
 * spreadsheets and exports a report workbook. Each action loads the portal settings and builds a
 * fresh DatabaseContext from their connection string, then wraps it in the repositories it needs,
 * so no database state is kept between requests. Upload parses a workbook through a named template
 * and returns a list of SampleConcentrationInfo, and ImportSamples takes a list of that type and
 * passes it to ConcentrationImportService. DownloadReport keeps its ExportFile in a field so that
 * Dispose can release it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.AspNetCore.Mvc;
using Valvabex.Portal.Repository;
using Valvabex.Portal.WebApp.Repositories;
using Valvabex.Portal.WebApp.Models;
using Valvabex.Portal.WebApp.Utils;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Configuration;
using Valvabex.Portal.Services;
using Microsoft.AspNetCore.Http;
using System.Threading.Tasks;
using Valvabex.Portal.Concentration;
using System.Data;
using Valvabex.Portal.Model;
using Microsoft.AspNetCore.Authorization;

namespace Valvabex.Portal.WebApp.Controllers
{
    /// <summary>
    /// All actions require the ValvabexUsers role; deleting a non-empty assay additionally checks
    /// ValvabexServiceTechnicians inside Delete.
    /// </summary>
    [Route("api/[controller]")]
    [ApiExplorerSettings(IgnoreApi = false, GroupName = "AssaysController")]
    [Authorize(Roles = "ValvabexUsers")]
    public class AssaysController : Controller
    {
        /// <summary>
        /// QueryRowLimit is read once per controller instance, and int.Parse throws if the setting
        /// is missing or not a number, so construction fails and every action fails with it.
        /// </summary>
        public AssaysController(PortalSettingsRepository repo, TemplateRepository<ConcentrationImportTemplate> concDefRepo, ILogger<AssaysController> log,
            IConfiguration config)
        {
            SettingsRepository = repo;
            TemplateRepository = concDefRepo;
            m_log = log;
            m_queryRowLimit = int.Parse(config["QueryRowLimit"]);
        }
        PortalSettingsRepository SettingsRepository { get;  }
        TemplateRepository<ConcentrationImportTemplate> TemplateRepository { get; }

        readonly ILogger<AssaysController> m_log;
        /// <summary>
        /// This field is set only by DownloadReport and released in Dispose, so a controller
        /// instance holds at most one export.
        /// </summary>
        ExportFile m_exportFile;
        /// <summary>
        /// This value is passed as the row cap to the distinct-samples and concentration queries,
        /// and a result whose row count equals it is reported as RowLimitExceeded.
        /// </summary>
        readonly int m_queryRowLimit;

        [HttpPost]
        public IActionResult NewAssay([FromBody] NewAssayDto dto)
        {
            var settings = SettingsRepository.Load();
            var repo = new DatabaseContext(settings.BuildConnectionString());
            var assayRepo = new AssayRepository(repo);

            // Names are checked before the insert, so a duplicate returns 400 and nothing is
            // added.
            var existingAssay = assayRepo.GetAssayByName(dto.Name);
            if ( existingAssay != null )
            {
                return BadRequest("Assay names must be unique");
            }

            var assay = new Assay(dto.Name, dto.Analyte, dto.Units, dto.Targets);
            assayRepo.Add(assay);

            AuditUtils.Audit(m_log, User, AuditEvent.AssayCreated, dto.Name);

            // The Location is built by dropping the last path segment: a POST to "/api/Assays/"
            // trims to "/api/Assays", which gives the root "/api" and the location "/api/MyAssay"
            // for an assay named MyAssay.
            var path = Request.Path.ToString().TrimEnd('/');
            var rootPath = path.Substring(0, path.LastIndexOf('/'));
            return Created(rootPath + "/" + dto.Name, "New assay created");
        }

        [HttpDelete("{assayID}")]
        public IActionResult Delete(String assayID)
        {
            var settings = SettingsRepository.Load();
            var repo = new DatabaseContext(settings.BuildConnectionString());
            // Guid.Parse throws FormatException on a malformed id before any repository is used.
            var assayGuid = Guid.Parse(assayID);

            var assayRepo = new AssayRepository(repo);
            var conDataSetRepo = new ConcentrationDataSetRepository(repo);

            var sampleInfo = conDataSetRepo.GetSampleMetadata(assayGuid);
            // The first value of the metadata table is taken as the sample count, and GetAssay
            // reads the second value as the deactivated count.
            var numSamples = sampleInfo.GetInt(0, 0);
            var assayIsEmpty = numSamples == 0;

            // Any user with the class role can remove an assay that has no samples.
            if ( assayIsEmpty )
            {
                assayRepo.Remove(assayGuid);
                AuditUtils.Audit(m_log, User, AuditEvent.AssayDeleted, assayGuid);
                return NoContent();
            }

            // Removing an assay that has samples also needs the technician role, and without it
            // the action returns 409 and removes nothing.
            if ( !User.IsInRole("ValvabexServiceTechnicians") )
            {
                return Conflict("You're not allowed to delete non empty assay");
            }

            // The assay's concentration data sets are removed before the assay row, so the assay
            // does not outlive its data.
            conDataSetRepo.RemoveForAssay(assayGuid);
            assayRepo.Remove(assayGuid);

            AuditUtils.Audit(m_log, User, AuditEvent.AssayDeleted, assayGuid);

            return NoContent();
        }

        [HttpPut("{assayID}")]
        public IActionResult EditAssay(string assayID, [FromBody] NewAssayDto dto)
        {
            var settings = SettingsRepository.Load();
            var repo = new DatabaseContext(settings.BuildConnectionString());
            var assayRepo = new AssayRepository(repo);

            var assayGuid = Guid.Parse(assayID);
            var assay = assayRepo.GetAssayByID(assayGuid);
            // Uniqueness is checked only when the name changes, so saving "A" back as "A" does not
            // collide with itself, while renaming it to an existing "B" returns 400.
            if ( assay.Name != dto.Name && assayRepo.GetAssayByName(dto.Name) != null )
            {
                return BadRequest("Assay names must be unique");
            }
            // Only Units, Name and Analyte are copied from the body, and dto.Targets is not
            // applied here.
            assay.Units = dto.Units;
            assay.Name = dto.Name;
            assay.Analyte = dto.Analyte;
            assayRepo.Update(assay);

            AuditUtils.Audit(m_log, User, AuditEvent.AssayUpdated, dto.Name);

            return NoContent();
        }

        [HttpGet]
        public DataTableDto GetAll()
        {
            var settings = SettingsRepository.Load();
            var repo = new DatabaseContext(settings.BuildConnectionString());
            var assayRepo = new AssayRepository(repo);

            var resultTable = assayRepo.GetAssaysAsTable();

            return resultTable.ToDto();
        }

        [HttpGet("{assayID}")]
        public ActionResult<AssayDto> GetAssay(string assayID)
        {
            var settings = SettingsRepository.Load();
            var repo = new DatabaseContext(settings.BuildConnectionString());
            var assayGuid = Guid.Parse(assayID);

            var assayRepo = new AssayRepository(repo);

            var assay = assayRepo.GetAssayByID(assayGuid);
            // An unknown id gives 404 here.
            if ( assay == null)
            {
                return NotFound();
            }

            var dataRepo = new ConcentrationDataSetRepository(repo);
            var sampleInfo = dataRepo.GetSampleMetadata(assayGuid);
            var numSamples = sampleInfo.GetInt(0, 0);
            // The active count is derived: 10 samples with 3 deactivated gives NumActiveSamples =
            // 7.
            var numDeactivated = sampleInfo.GetInt(0, 1);

            return new AssayDto
            {
                ID = assayID,
                Name = assay.Name,
                Units = assay.Units,
                Analyte = assay.Analyte,
                NumSamples = numSamples,
                NumActiveSamples = numSamples - numDeactivated ,
                Targets = assay.Targets.ToArray()
            };
        }

        [HttpGet("{assayID}/samplemetadata")]
        public DataTableDto GetSampleMetaData(String assayID)
        {
            var settings = SettingsRepository.Load();
            var repo = new DatabaseContext(settings.BuildConnectionString());
            var assayGuid = Guid.Parse(assayID);
            var dataSetRepo = new ConcentrationDataSetRepository(repo );
            // This returns the same metadata table whose values Delete and GetAssay read as
            // counts.
            var rawTable = dataSetRepo.GetSampleMetadata(assayGuid);

            var resultTable = rawTable.ToDto();
            return resultTable;
        }

        [HttpGet("concentrations/dataset/{dataSetID}")]
        public DataTableDto GetConcentrationDataSet(string dataSetID)
        {
            var settings = SettingsRepository.Load();
            var repo = new DatabaseContext(settings.BuildConnectionString());
            var dataSetGuid = Guid.Parse(dataSetID);
            var dataSetRepo = new ConcentrationDataSetRepository(repo);

            // The id here names a concentration data set, not an assay.
            var rawTable = dataSetRepo.GetSamples(dataSetGuid);

            var resultTable = rawTable.ToDto();
            return resultTable;
        }

        [HttpGet("{assayID}/concentrations/distinctsamples")]
        public DataTableDto GetDistinctSamples(String assayID, string fromDate, string toDate, String[] sampleIDs)
        {
            var assayGuid = Guid.Parse(assayID);
            // The query-string dates are turned into the range bounds by QueryParamHelper, and the
            // same pattern is used by GetSampleConcentration and DownloadReport.
            DateTime from = QueryParamHelper.ConvertStartDate(fromDate);
            DateTime to = QueryParamHelper.ConvertEndDate(toDate);

            PortalConnectionSettingsDto settings = SettingsRepository.Load();
            var repo = new DatabaseContext(settings.BuildConnectionString());
            var dataSetRepo = new ConcentrationDataSetRepository(repo);

            var rawTable = dataSetRepo.GetDistinctSamples(assayGuid, from, to, sampleIDs, m_queryRowLimit);

            var resultTable = rawTable.ToDto();
            // A result exactly at the cap is treated as truncated: with a limit of 1000, a result
            // of 1000 rows sets the flag and a result of 999 does not.
            resultTable.RowLimitExceeded = (rawTable.Rows.Count == m_queryRowLimit);
            return resultTable;
        }

        [HttpGet("{assayID}/concentrations")]
        public DataTableDto GetSampleConcentration(String assayID, string fromDate, string toDate, String[] sampleIDs)
        {
            var assayGuid = Guid.Parse(assayID);
            DateTime from = QueryParamHelper.ConvertStartDate(fromDate);
            DateTime to = QueryParamHelper.ConvertEndDate(toDate);

            PortalConnectionSettingsDto settings = SettingsRepository.Load();
            var repo = new DatabaseContext(settings.BuildConnectionString());
            var assayRepo = new AssayRepository(repo);

            var assay = assayRepo.GetAssayByID(assayGuid);
            var dataSetRepo = new ConcentrationDataSetRepository(repo);

            // The assay's Targets are passed along with the date range, the sample filter and the
            // row cap.
            var rawTable = dataSetRepo.GetSampleConcentration(assayGuid, assay.Targets, from, to, sampleIDs, m_queryRowLimit);

            var resultTable = rawTable.ToDto();
            resultTable.RowLimitExceeded = (rawTable.Rows.Count == m_queryRowLimit);
            return resultTable;
        }

        [HttpGet("concentrations/{sampleConcetrationID}")]
        public DataTableDto GetConcentrations(string sampleConcetrationID)
        {
            var settings = SettingsRepository.Load();
            var repo = new DatabaseContext(settings.BuildConnectionString());
            var dataSetGuid = Guid.Parse(sampleConcetrationID);
            var dataSetRepo = new ConcentrationDataSetRepository(repo);

            // The route value is parsed as the Guid of a sample concentration record.
            var rawTable = dataSetRepo.GetConcentrations(dataSetGuid);

            var resultTable = rawTable.ToDto();
            return resultTable;
        }

        [HttpPost("{assayID}/concentrations/importer")]
        public void ImportSamples(string assayID, [FromBody]List<SampleConcentrationInfo> samples)
        {
            PortalConnectionSettingsDto settings = SettingsRepository.Load();
            var repo = new DatabaseContext(settings.BuildConnectionString());

            var assayRepo = new AssayRepository(repo);
            var concentrationDataSetRepo = new ConcentrationDataSetRepository(repo);
            var sampleConcentrationRepo = new SampleConcentrationRepository(repo);

            // All three repositories share one DatabaseContext, and LogDelegate forwards the
            // service's messages to this controller's logger at Information level.
            var service = new ConcentrationImportService(assayRepo, concentrationDataSetRepo, sampleConcentrationRepo)
            {
                LogDelegate = (m) => m_log.LogInformation(m)
            };
            m_log.LogInformation("Importing samples");
            service.ImportSampleInfos(Guid.Parse(assayID), samples);

            AuditUtils.Audit(m_log, User, AuditEvent.SamplesImported, assayID);
        }

        [HttpPut("{assayID}/concentrations/activator")]
        public IActionResult ActivateSample(string assayID, [FromBody] SampleDto sample)
        {
            PortalConnectionSettingsDto settings = SettingsRepository.Load();
            var repo = new DatabaseContext(settings.BuildConnectionString());

            var assayRepo = new AssayRepository(repo);
            var conDataSetRepo = new ConcentrationDataSetRepository(repo);
            var sampleConRepo = new SampleConcentrationRepository(repo);

            m_log.LogInformation($"Activating: assayGuid={assayID} sampleGuid={sample.SampleConcentrationID} sampleID={sample.SampleID}");

            var service = new ConcentrationImportService(assayRepo, conDataSetRepo, sampleConRepo)
            {
                LogDelegate = (m) => m_log.LogInformation(m)
            };

            // Activation goes through the service with the assay, record and sample ids, while
            // deactivation below sets the flag on the record directly.
            service.Activate(Guid.Parse(assayID), Guid.Parse(sample.SampleConcentrationID), sample.SampleID);

            AuditUtils.Audit(m_log, User, AuditEvent.SampleActivated, $"{assayID} {sample.SampleConcentrationID} {sample.SampleID}");
            return NoContent();
        }

        //Mark as Deactivated  (soft deleted)
        [HttpPut("{assayID}/concentrations/deactivator")]
        public IActionResult DeactivateSample(string assayID, [FromBody] SampleDto sample)
        {
            PortalConnectionSettingsDto settings = SettingsRepository.Load();
            var repo = new DatabaseContext(settings.BuildConnectionString());
            var sampleConRepo = new SampleConcentrationRepository(repo);
            
            m_log.LogInformation($"Deactivating: assayGuid={assayID} sampleGuid={sample.SampleConcentrationID} sampleID={sample.SampleID}");

            // This is a soft delete: the record is loaded, flagged as IsDeactivated and saved
            // back, not removed.
            var guid = Guid.Parse(sample.SampleConcentrationID);
            SampleConcentration sc = sampleConRepo.GetByID(guid);
            sc.IsDeactivated = true;
            sampleConRepo.Save(sc);

            AuditUtils.Audit(m_log, User, AuditEvent.SampleDeactivated, $"{assayID} {sc.ID} {sc.SampleID}");
            return NoContent();
        }

        //https://devblogs.microsoft.com/aspnet/file-uploads-in-asp-net-core-with-react-and-redux/
        [HttpPost("importer")]
        public async Task<List<SampleConcentrationInfo>> Upload()
        {
            // Only the first uploaded file is used, and First() throws InvalidOperationException
            // when the form has no files.
            var file = Request.Form.Files.First();

            // The TryGetValue result is not checked, so a missing assayID leaves an empty value
            // and First() throws.
            Request.Form.TryGetValue("assayID", out var assayIDStrings);
            var assayID = Guid.Parse(assayIDStrings.First());

            Request.Form.TryGetValue("template", out var concentrationTemplateNames);
            String concentrationTemplateName = concentrationTemplateNames.First();
            // The template is loaded by name from the same repository type that
            // ConcentrationImportTemplatesController manages.
            var template = TemplateRepository.Load(concentrationTemplateName);

            // The upload is copied to a temporary file because LoadExcelFile reads from a path,
            // and the copy is deleted right after the sheet is read.
            TempFile tempFile = await TempFile.Create(file);

            DataTable sheetData = FileReader.LoadExcelFile(tempFile.FilePath);
            tempFile.Delete();

            // The parser type is chosen from the template, and the same template is then passed to
            // Parse.
            ConcentrationParser parser = ConcentrationParser.Create(template);
            List<ImportData> importData = parser.Parse(sheetData, template);

            // An empty parse returns an empty list before any database context is created.
            if ( !importData.Any() )
            {
                m_log.LogInformation("No samples found to upload for parsing");
                return new List<SampleConcentrationInfo>();
            }

            PortalConnectionSettingsDto settings = SettingsRepository.Load();
            var repo = new DatabaseContext(settings.BuildConnectionString());

            var assayRepo = new AssayRepository(repo);
            var concentrationDataSetRepo = new ConcentrationDataSetRepository(repo);
            var sampleConcentrationRepo = new SampleConcentrationRepository(repo);

            m_log.LogInformation("Generating sample infos");
            var service = new ConcentrationImportService(assayRepo, concentrationDataSetRepo, sampleConcentrationRepo)
            {
                LogDelegate = (m) => m_log.LogInformation(m)
            };

            // The generated infos are returned to the caller and this action makes no import call.
            IEnumerable<SampleConcentrationInfo> infos = 
                service .GenerateSampleInfos(assayID, importData);

            return infos.ToList();
        }

        [HttpPost("{id}/reporter")]
        public IActionResult DownloadReport([FromRoute] string id, string fromDate, string toDate, String[] sampleIDs)
        {
            var assayGuid = Guid.Parse(id);

            DateTime from = QueryParamHelper.ConvertStartDate(fromDate);
            DateTime to = QueryParamHelper.ConvertEndDate(toDate);

            PortalConnectionSettingsDto settings = SettingsRepository.Load();
            var repo = new DatabaseContext(settings.BuildConnectionString());
            var assayRepo = new AssayRepository(repo);
            
            var assay = assayRepo.GetAssayByID(assayGuid);
            var dataSetRepo = new ConcentrationDataSetRepository(repo);

            // This query passes 0 as the row limit, not m_queryRowLimit.
            var resultTable = dataSetRepo.GetSampleConcentration(assayGuid, assay.Targets, from, to, sampleIDs, 0);

            // "Active" is the inverse of IsDeactivated: true gives false, and a non-bool value
            // such as DBNull leaves Active empty.
            resultTable.Columns.Add("Active");
            foreach ( DataRow row in resultTable.Rows )
            {
                var deac = row["IsDeactivated"] as bool?;
                if ( deac != null )
                {
                    row["Active"] = !(bool)deac;
                }
            }
            // The internal id and flag columns are dropped, then SampleID and Active are moved to
            // the first two positions, in that order.
            resultTable.Columns.Remove("SampleConcentrationID");
            resultTable.Columns.Remove("IsDeactivated");
            resultTable.Columns["SampleID"].SetOrdinal(0);
            resultTable.Columns["Active"].SetOrdinal(1);

            var assayName = $"Assay_{assay.Name}";
            resultTable.TableName = "Samples";

            // The metadata table's header pair is "Name" and the assay name, followed by rows for
            // Analyte, Units and Targets, where Targets ["A","B"] become "A,B".
            var metaDataTable = new DataTable("Assay");
            metaDataTable.Columns.Add("Name");
            metaDataTable.Columns.Add(assay.Name);
            metaDataTable.Rows.Add("Analyte", assay.Analyte);
            metaDataTable.Rows.Add("Units", assay.Units);
            metaDataTable.Rows.Add("Targets", string.Join(",", assay.Targets));

            var dateRangeTable = ExportFile.CreateDateRangeTable(fromDate, toDate, "Date Range");

            // The sheets are written in the order assay, date range and samples, to a file named
            // Assay_<name>.xlsx, and the export is kept in the field so that Dispose releases it.
            m_exportFile = ExportFile.CreateStandard(this, new[] { metaDataTable, dateRangeTable, resultTable }, "OpenXMLWorkbook", assayName, "xlsx");

            return m_exportFile.FileStreamResult;
        }

        /// <summary>
        /// This releases the report export, if one was created, before base disposal.
        /// </summary>
        protected override void Dispose(Boolean disposing)
        {
            if (disposing)
            {
                m_exportFile?.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
