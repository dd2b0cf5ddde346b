/*
 * Serves HTTP endpoints over a TemplateRepository of sample export templates: list them, load one
 * by filename, upload a file, delete, download a stored file, and save a template posted as JSON.
 * Upload and delete call the repository first and audit afterwards, so if the repository call
 * throws, no audit entry is written. Only Save builds the stored name itself, from the template
 * name plus ".xml".
 */
using System.Collections.Generic;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using Valvabex.Portal.Samples;
using Valvabex.Portal.WebApp.Models;
using Valvabex.Portal.WebApp.Repositories;
using Valvabex.Portal.WebApp.Utils;

namespace Valvabex.Portal.WebApp.Controllers
{
    /// <summary>
    /// Admin actions add their own Authorize attribute, and ASP.NET Core requires every attribute
    /// to pass, so those actions need both ValvabexUsers and ValvabexAdministrators.
    /// </summary>
    [Route("api/[controller]")]
    [ApiExplorerSettings(IgnoreApi = false, GroupName = nameof(SampleExportTemplatesController))]
    [Authorize(Roles = "ValvabexUsers")]
    public class SampleExportTemplatesController : Controller
    {
        private readonly ILogger<SampleExportTemplatesController> m_logger;
        /// <summary>
        /// Appended only by Save; uploaded files keep whatever name the repository gives them.
        /// </summary>
        private const string Extension = ".xml";

        public SampleExportTemplatesController(TemplateRepository<SampleExportTemplate> repo,
            ILogger<SampleExportTemplatesController> logger)
        {
            Repository = repo;
            m_logger = logger;
        }

        private TemplateRepository<SampleExportTemplate> Repository { get; }

        [HttpGet]
        public IEnumerable<TemplateInfo> GetAll()
        {
            return Repository.LoadAll();
        }

        [HttpGet("{filename}")]
        public SampleExportTemplate Get(string filename)
        {
            return Repository.Load(filename);
        }

        [HttpPost("importer")]
        [Authorize(Roles = "ValvabexAdministrators")]
        public IActionResult Upload(IFormFile file)
        {
            Repository.Save(file);
            AuditUtils.Audit(m_logger, User, AuditEvent.TemplateAdded, file.FileName);

            string currentUrl = Request.Path.ToString();
            currentUrl = currentUrl.TrimEnd('/');
            // Strips the last path segment to get the controller base, e.g.
            // "/api/SampleExportTemplates/importer/" is trimmed to ".../importer", then cut to
            // "/api/SampleExportTemplates". The TrimEnd matters: without it, a trailing slash
            // would make LastIndexOf find that slash and cut nothing.
            string baseUrl = currentUrl.Substring(0, currentUrl.LastIndexOf('/'));

            // Returns 201 with a Location made of the base path and IFormFile.Name, the form field
            // name, while the audit entry above records FileName.
            return Created(baseUrl + "/" + file.Name, "Sample template imported");
        }

        [HttpDelete("{filename}")]
        [Authorize(Roles = "ValvabexAdministrators")]
        public NoContentResult Delete(string fileName)
        {
            Repository.Delete(fileName);
            AuditUtils.Audit(m_logger, User, AuditEvent.TemplateDeleted, fileName);
            return NoContent();
        }

        // Exports the Sample Export Template.
        [HttpPost("{filename}/exporter")]
        [Authorize(Roles = "ValvabexAdministrators")]
        public IActionResult Download(string filename)
        {
            var fileStream = Repository.CreateFileStream(filename);
            // The content type is always text/plain, whatever the file holds, and the route
            // filename becomes the download name.
            FileStreamResult result = File(fileStream, @"text/plain", filename);
            return result;
        }

        [HttpPost]
        public void Save([FromBody] SampleExportTemplate dto)
        {
            // A template named "Daily" is stored as "Daily.xml" if ToSafeFilename leaves it
            // unchanged; a null body or a null Name fails here before anything is saved.
            string filename = $"{dto.Name.ToSafeFilename()}{Extension}";
            Repository.Save(filename, dto);
        }
    }
}
