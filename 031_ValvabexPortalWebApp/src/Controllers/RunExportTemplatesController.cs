/*
 * Manages the stored run export templates. Any portal user may list them, but upload, download and
 * delete also need the administrator role, because the class-level and method-level role
 * requirements must both be met. All storage goes through TemplateRepository<RunExportTemplate>,
 * and uploads and deletes are written to the audit log.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Primitives;
using Valvabex.Portal.Runs;
using Valvabex.Portal.WebApp.Models;
using Valvabex.Portal.WebApp.Repositories;
using System.Collections.Generic;
using System.IO;
using Valvabex.Portal.WebApp.Utils;

namespace Valvabex.Portal.WebApp.Controllers {

    [Route("api/[controller]")]
    [ApiExplorerSettings(IgnoreApi = false, GroupName = "RunExportTemplatesController")]
    [Authorize(Roles = "ValvabexUsers")]
    public class RunExportTemplatesController : Controller 
    {
        public RunExportTemplatesController(TemplateRepository<RunExportTemplate> repo,
            ILogger<RunExportTemplatesController> logger)
        {
            Repository = repo;
            m_logger = logger;
        }
        private TemplateRepository<RunExportTemplate> Repository { get; }
        private readonly ILogger<RunExportTemplatesController> m_logger;

        [HttpGet]
        public IEnumerable<Repositories.TemplateInfo> GetAll()
        {
            return Repository.LoadAll();
        }

        [HttpPost("importer")]
        [Authorize(Roles = "ValvabexAdministrators")]
        public IActionResult Upload(IFormFile file)
        {
            Repository.Save(file);
            AuditUtils.Audit(m_logger, User, AuditEvent.TemplateAdded, file.FileName);
            var requestPath = Request.Path.ToString().TrimEnd('/');
            // For a request to /api/RunExportTemplates/importer, the last segment is cut to give
            // /api/RunExportTemplates. The Location header then appends the form field name of the
            // upload.
            var locationHeader = requestPath.Substring(0, requestPath.LastIndexOf('/'));
            return Created(locationHeader + "/" + file.Name, "Run template imported");
        }

        [HttpPost("{filename}/exporter")]
        [Authorize(Roles = "ValvabexAdministrators")]
        public IActionResult Download(string filename)
        {
            FileStream fileStream = Repository.CreateFileStream(filename);
            // FileStreamResult disposes the stream once it has been written to the response; the
            // file is always sent as text/plain under its stored name.
            var fileStreamResult = File(fileStream, "text/plain", filename);
            return fileStreamResult;
        }

        [HttpDelete("{filename}")]
        [Authorize(Roles = "ValvabexAdministrators")]
        public NoContentResult Delete(string fileName)
        {
            // The fileName parameter is bound from the {filename} route segment, since route
            // values match parameter names case-insensitively.
            Repository.Delete(fileName);
            AuditUtils.Audit(m_logger, User, AuditEvent.TemplateDeleted, fileName);
            return NoContent();
        }
    }
}
