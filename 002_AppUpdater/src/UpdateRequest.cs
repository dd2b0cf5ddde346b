/*
 * Carries the URL, paths, process names and version from the command line into UpdateService; only
 * AuthorizationHeader may be null.
 */
namespace AppUpdater
{
    public class UpdateRequest
    {
        public string DownloadUrl { get; set; }
        public string DownloadZipPath { get; set; }
        public string ExtractFolder { get; set; }
        public string TargetFolder { get; set; }
        public string MainExePath { get; set; }
        public string ProcessNames { get; set; }
        public string NewVersion { get; set; }
        public string AuthorizationHeader { get; set; }
    }
}
