/*
 * Creates manually entered plate runs and parses uploaded sample spreadsheets against a stored
 * import template. Create turns the posted samples into SampleRecords on a new Plate run and marks
 * the run started and completed at once. It then saves the run through a RunRepository built from
 * the current connection settings, audits the creation and answers with 201. Upload stores the
 * posted file on disk, reads it into a table, deletes the file and runs RowSampleParser with the
 * chosen template. It returns the parsed samples without saving them.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using Valvabex.Portal.Labware;
using Valvabex.Portal.Labware.Parser;
using Valvabex.Portal.Model;
using Valvabex.Portal.Repository;
using Valvabex.Portal.WebApp.Models;
using Valvabex.Portal.WebApp.Repositories;
using Valvabex.Portal.WebApp.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Valvabex.Portal.WebApp.Controllers
{ 
    [Route("api/[controller]")]
    [ApiExplorerSettings(IgnoreApi = false, GroupName = "LabwareController")]
    [Authorize(Roles = "ValvabexUsers")]
    public class LabwareController : Controller 
    {
        public LabwareController(PortalSettingsRepository repo,
            TemplateRepository<SampleImportTemplate> templateRepository,
            ILogger<LabwareController> log)
        {
            Repository = repo;
            TemplateRepository = templateRepository;

            m_log = log;
        }
        private PortalSettingsRepository Repository { get; }
        private TemplateRepository<SampleImportTemplate> TemplateRepository { get; }
        private readonly ILogger<LabwareController> m_log;

        [HttpPost]
        public IActionResult Create([FromBody] NewLabwareDto dto)
        {
            // Load the connection settings
            var portalSettings = this.Repository.Load();
            var context = new DatabaseContext(portalSettings.BuildConnectionString());

            // The signed-in user's name is recorded as the run's user, while the method name and
            // serial number are both fixed to the manual-entry marker.
            var name = User.Identity.Name;

            // Create a new run to hold the labware
            var newRun = new Run(RunType.Plate)
            {
                ProcessingMethodName = "Manual Entry",
                InstrumentSerialNumber = "Manual Entry",
                UserName = name
            };

            // Each sample's Position must parse as an integer, because Int32.Parse throws on text
            // such as "A1" before anything is saved. Input and output positions receive the same
            // index, the sample ID as barcode and the same labware barcode. An empty sample list
            // still saves a run with no samples.
            foreach (var sample in dto.Samples)
            {
                // create a new sampleRecord for each
                var newSample = new SampleRecord
                {
                    SampleID = sample.SampleID,
                    KitLotNumber = sample.LotNumber,
                    KitCatalogNumber = sample.CatalogNumber,
                    KitExpirationDate = QueryParamHelper.ConvertLotBarcodeDate(sample.ExpirationDate),
                    OutputPosition =
                    {
                        SampleIndex = Int32.Parse(sample.Position),
                        SampleBarcode = sample.SampleID,
                        LabwareBarcode = sample.LabwareBarcode
                    },
                    InputPosition =
                    {
                        SampleIndex = Int32.Parse(sample.Position),
                        SampleBarcode = sample.SampleID,
                        LabwareBarcode = sample.LabwareBarcode
                    }
                };
                newRun.AddSampleRecord(newSample);
            }

            // Mark the run as started and complete
            newRun.Start(DateTime.Now);
            // Start and Complete are called back to back with the current local time, so the saved
            // run is already finished and its duration is close to zero.
            newRun.Complete(DateTime.Now);

            // Save to the database
            var dbRepo = new RunRepository(context);
            // The save comes before the audit, so an exception from Save leaves the creation
            // unaudited.
            dbRepo.Save(newRun);

            // Audit
            AuditUtils.Audit(m_log, this.User, AuditEvent.PlateCreated, dto.Samples.Any() ? dto.Samples.First().LabwareBarcode : "");

            // Send back the location
            var requestPath = Request.Path.ToString().TrimEnd('/');
            // The Location header points one segment up from the request path. For a request to
            // /api/labware/, the trailing slash is trimmed to give /api/labware, and cutting at
            // the last slash yields /api.
            var locationHeader = requestPath.Substring(0, requestPath.LastIndexOf('/'));
            return Created(locationHeader, "Labware created");
        }

        [HttpPost("importer")]
        public async Task<List<SampleImportInfo>> Upload()
        {
            var file = HttpContext.Request.Form.Files.First();
            // Only the first uploaded file and the first "template" form value are used; that
            // value is the key passed to TemplateRepository.Load.
            HttpContext.Request.Form.TryGetValue("template", out var ids);
            var fileId = ids.First();

            // Find the import template
            var template = TemplateRepository.Load(fileId);

            // Save the file to temporary disk
            var tempfile = await TempFile.Create(file);

            // Read the contents of the file
            var dt = FileReader.LoadExcelFile(tempfile.FilePath);
            // The temp file is deleted as soon as its contents are in the DataTable, because
            // parsing works only on dt.
            tempfile.Delete();

            // Parse the file
            var parser = new RowSampleParser(template);
            var samples = parser.Parse(dt);

            m_log.LogInformation($"Parsed samples: {samples.Count}");

            // Return the results
            return samples;
        }
    }
}
