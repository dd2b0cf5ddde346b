/*
 * Manages the concentration import templates held by TemplateRepository: any ValvabexUsers member
 * can list them, while uploading, downloading and deleting also need ValvabexAdministrators.
 * Uploads and deletes are audited, and downloads stream the stored file back as text/plain under
 * the requested name. AssaysController.Upload loads templates by name from the same repository
 * type.
 */
using System;
using System.Collections.Generic;
using Microsoft.AspNetCore.Mvc;
using Valvabex.Portal.Concentration;
using Valvabex.Portal.WebApp.Repositories;
using Valvabex.Portal.WebApp.Utils;
using Microsoft.Extensions.Logging;
using Valvabex.Portal.WebApp.Models;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Authorization;

namespace Valvabex.Portal.WebApp.Controllers
{
    [Route("api/[controller]")]
    [ApiExplorerSettings(IgnoreApi = false, GroupName = "ConcentrationImportTemplatesController")]
    [Authorize(Roles = "ValvabexUsers")]
    public class ConcentrationImportTemplatesController : Controller
    {
        readonly ILogger<ConcentrationImportTemplatesController> m_logger;

        public ConcentrationImportTemplatesController(TemplateRepository<ConcentrationImportTemplate> repo, ILogger<ConcentrationImportTemplatesController> logger)
        {
            Repository = repo;
            m_logger = logger;
        }
        TemplateRepository<ConcentrationImportTemplate> Repository { get;  }
        
        [HttpGet]
        public IEnumerable<TemplateInfo> GetAll()
        {
            return Repository.LoadAll();
        }

        /// <summary>
        /// Template management requires ValvabexAdministrators in addition to the class-level
        /// ValvabexUsers role.
        /// </summary>
        [HttpPost("importer")]
        [Authorize(Roles = "ValvabexAdministrators")]
        public IActionResult Upload(IFormFile file)
        {
            Repository.Save(file);

            AuditUtils.Audit(m_logger, User, AuditEvent.TemplateAdded, file.FileName );

            var path = Request.Path.ToString().TrimEnd('/');
            var rootPath = path.Substring(0, path.LastIndexOf('/'));

            // The Location uses file.Name, the form field name, while the audit records
            // file.FileName, so a POST to ".../ConcentrationImportTemplates/importer" yields
            // ".../ConcentrationImportTemplates/<field name>".
            return Created(rootPath + "/" + file.Name, "Concentration template imported");
        }

        [HttpPost("{filename}/exporter")]
        [Authorize(Roles = "ValvabexAdministrators")]
        public IActionResult Download(string filename)
        {
            // The stream is handed to File(), and the resulting FileStreamResult disposes it after
            // writing the response.
            var fileStream = Repository.CreateFileStream(filename);
            var result = File(fileStream, "text/plain", filename);

            return result;
        }

        [HttpDelete("{filename}")]
        [Authorize(Roles = "ValvabexAdministrators")]
        public NoContentResult Delete( String fileName )
        {
            // The route value "filename" binds to fileName because model binding ignores case.
            Repository.Delete(fileName);

            AuditUtils.Audit(m_logger, User, AuditEvent.TemplateDeleted, fileName);

            return NoContent();
        } 
    }
}
