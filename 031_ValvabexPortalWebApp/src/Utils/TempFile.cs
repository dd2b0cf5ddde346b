/*
 * Saves an uploaded form file under a new GUID name in the temp folder and keeps its path until
 * the caller calls Delete.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Http;

namespace Valvabex.Portal.WebApp.Utils
{
    /// <summary>
    /// An uploaded file saved in the temp folder, keeping its extension.
    /// </summary>
    public class TempFile
    {
        TempFile(string filePath)
        {
            FilePath = filePath;
        }

        public string FilePath { get; }

        public static async Task<TempFile> Create(IFormFile file)
        {
            // Only the extension is taken from the client's name, so a name such as "../../x.xlsx"
            // still yields a path directly under the temp folder ending in ".xlsx".
            var path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + Path.GetExtension(file.FileName));
            // FileMode.CreateNew throws instead of overwriting if the path already exists.
            using (var stream = new FileStream(path, FileMode.CreateNew))
            {
                await file.CopyToAsync(stream);
            }
            return new TempFile(path);
        }

        public void Delete()
        {
            // File.Delete does not throw when the file is already gone.
            File.Delete(FilePath);
        }
    }
}
