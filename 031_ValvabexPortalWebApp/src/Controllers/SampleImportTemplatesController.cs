/*
 * Serves HTTP endpoints over a TemplateRepository of sample import templates: list them, upload a
 * file, download a stored file, and delete. Every route needs ValvabexUsers, and the upload,
 * download and delete actions also carry a ValvabexAdministrators attribute, so they need both
 * roles. Upload and delete call the repository before auditing, so a throwing repository call
 * leaves no audit entry.
 */
using System.Collections.Generic;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using Valvabex.Portal.Labware;
using Valvabex.Portal.WebApp.Models;
using Valvabex.Portal.WebApp.Repositories;
using Valvabex.Portal.WebApp.Utils;

namespace Valvabex.Portal.WebApp.Controllers
{
    [Route("api/[controller]")]
    [ApiExplorerSettings(IgnoreApi = false, GroupName = nameof(SampleImportTemplatesController))]
    [Authorize(Roles = "ValvabexUsers")]
    public class SampleImportTemplatesController : Controller
    {
        private readonly ILogger<SampleImportTemplatesController> m_logger;

        public SampleImportTemplatesController(TemplateRepository<SampleImportTemplate> repo,
            ILogger<SampleImportTemplatesController> logger)
        {
            Repository = repo;
            m_logger = logger;
        }

        private TemplateRepository<SampleImportTemplate> Repository { get; }

        [HttpGet]
        public IEnumerable<TemplateInfo> GetAll()
        {
            return Repository.LoadAll();
        }

        [HttpPost("importer")]
        [Authorize(Roles = "ValvabexAdministrators")]
        public IActionResult Upload(IFormFile file)
        {
            Repository.Save(file);
            AuditUtils.Audit(m_logger, User, AuditEvent.TemplateAdded, file.FileName);

            string currentUrl = Request.Path.ToString();
            currentUrl = currentUrl.TrimEnd('/');
            // Drops the last path segment after trimming a trailing slash, e.g.
            // "/api/SampleImportTemplates/importer" becomes "/api/SampleImportTemplates".
            string baseUrl = currentUrl.Substring(0, currentUrl.LastIndexOf('/'));

            // The Location uses the form field name (IFormFile.Name), not the uploaded file's
            // name.
            return Created(baseUrl + "/" + file.Name, "Sample template imported");
        }

        // Exports the Sample Import Template.
        [HttpPost("{filename}/exporter")]
        [Authorize(Roles = "ValvabexAdministrators")]
        public IActionResult Download(string filename)
        {
            var fileStream = Repository.CreateFileStream(filename);
            // The stream is handed to the result, which writes it out with a text/plain type under
            // the route filename.
            FileStreamResult result = File(fileStream, @"text/plain", filename);
            return result;
        }

        [HttpDelete("{filename}")]
        [Authorize(Roles = "ValvabexAdministrators")]
        public NoContentResult Delete(string fileName)
        {
            // The audit line runs only if Delete returns normally.
            Repository.Delete(fileName);
            AuditUtils.Audit(m_logger, User, AuditEvent.TemplateDeleted, fileName);
            return NoContent();
        }
    }
}
