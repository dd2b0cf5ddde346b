using System;
using System.IO;
using System.IO.Compression;
using Microsoft.Extensions.Configuration;

namespace Valvabex.Portal.WebApp.Utils
{
    public static class LogZipFile
    {
        /// <summary>
        /// Zips the files of the log folder (setting LogFolder) into the temp folder and returns
        /// the zip's path. Files still being written are read as they stand.
        /// </summary>
        public static string Create(IConfiguration config)
        {
            var folder = config["LogFolder"];
            var path = Path.Combine(Path.GetTempPath(), $"ValvabexPortalLogs_{DateTime.Now:yyyyMMdd_HHmmss}.zip");
            using (var zip = new ZipArchive(new FileStream(path, FileMode.Create), ZipArchiveMode.Create))
            {
                foreach (var file in Directory.GetFiles(folder))
                {
                    using (var source = new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                    using (var entry = zip.CreateEntry(Path.GetFileName(file)).Open())
                    {
                        source.CopyTo(entry);
                    }
                }
            }
            return path;
        }
    }
}
