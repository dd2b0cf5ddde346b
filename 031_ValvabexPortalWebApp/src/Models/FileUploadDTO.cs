/*
 * Binds one uploaded form file to the assay ID sent with it.
 */
using Microsoft.AspNetCore.Http;

namespace Valvabex.Portal.WebApp.Models
{
    public class FileUploadDto
    {
        public IFormFile File { get; set; }
        public string AssayID { get; set; }
    }
}
