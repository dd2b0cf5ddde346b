/*
 * Tests UpdateService.Execute end to end: a one-shot local HTTP server supplies the package, all
 * paths live in a per-test temporary folder, and the installed version is read from the registry.
 * It also tests CommandLineHelper.Parse. Dispose removes the folder and the per-user registry key
 * the service writes to.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using AppUpdater;
using Microsoft.Win32;
using Xunit;

namespace Foundation.Tests
{
    public class AppUpdaterTests : IDisposable
    {
        /// <summary>
        /// A unique folder for each test instance, created by the constructor.
        /// </summary>
        private readonly string root = Path.Combine(Path.GetTempPath(), "appupd_" + Guid.NewGuid().ToString("N"));

        public AppUpdaterTests() { Directory.CreateDirectory(root); }

        public void Dispose()
        {
            Directory.Delete(root, true);
            // false avoids an exception when a test never reached the point where the key is
            // written.
            Registry.CurrentUser.DeleteSubKeyTree(@"Software\SYVILIO", false);
        }

        private static int FreePort()
        {
            // Binding to port 0 lets the system pick a free port. The listener is stopped at once
            // so HttpListener can use that port.
            var l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            int port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return port;
        }

        // Serves one file once on 127.0.0.1 and returns its URL, or 404 when bytes is null.
        private static string ServeOnce(byte[] bytes)
        {
            string url = "http://127.0.0.1:" + FreePort() + "/update.zip";
            var listener = new HttpListener();
            listener.Prefixes.Add(url.Replace("update.zip", ""));
            listener.Start();
            // The thread answers exactly one request and then stops the listener. IsBackground
            // keeps a listener that is never called from holding the process open.
            new Thread(() =>
            {
                var ctx = listener.GetContext();
                if (bytes == null) ctx.Response.StatusCode = 404;
                else { ctx.Response.ContentLength64 = bytes.Length; ctx.Response.OutputStream.Write(bytes, 0, bytes.Length); }
                ctx.Response.Close();
                listener.Stop();
            }) { IsBackground = true }.Start();
            return url;
        }

        /// <summary>
        /// Each entry holds "new " plus its own name, so replaced files can be told apart from the
        /// "old" ones. leaveOpen keeps ms readable after the archive is disposed and writes its
        /// directory.
        /// </summary>
        private byte[] Zip(params string[] entries)
        {
            var ms = new MemoryStream();
            using (var zip = new ZipArchive(ms, ZipArchiveMode.Create, true))
                foreach (var e in entries)
                    using (var w = new StreamWriter(zip.CreateEntry(e).Open())) w.Write("new " + e);
            return ms.ToArray();
        }

        /// <summary>
        /// Every path lies under root. ProcessNames is a name that no running program has.
        /// </summary>
        private UpdateRequest Request(string url, string target) => new UpdateRequest
        {
            DownloadUrl = url,
            DownloadZipPath = Path.Combine(root, "dl", "update.zip"),
            ExtractFolder = Path.Combine(root, "extract"),
            TargetFolder = target,
            MainExePath = Path.Combine(target, "myapp.exe"),
            ProcessNames = "no_such_process_appupd",
            NewVersion = "2.0.0.1"
        };

        [Fact]
        public void Update_downloads_replaces_files_removes_obsolete_dlls_and_sets_version()
        {
            string target = Path.Combine(root, "target");
            // lib.dll is in the package, old.dll is not, and logs\kept.dll sits in a subfolder.
            // The asserts expect the first to be replaced, the second removed and the third kept.
            Directory.CreateDirectory(Path.Combine(target, "logs"));
            File.WriteAllText(Path.Combine(target, "old.dll"), "old");
            File.WriteAllText(Path.Combine(target, "logs", "kept.dll"), "old");
            File.WriteAllText(Path.Combine(target, "lib.dll"), "old");
            // The package's main exe is a managed program that exits at once when started without arguments.
            var zipBytes = Zip("lib.dll", "sub/data.txt");
            // The bytes are copied into a growable MemoryStream because Update mode must write the
            // added entry back into the stream.
            var ms = new MemoryStream();
            ms.Write(zipBytes, 0, zipBytes.Length);
            using (var zip = new ZipArchive(ms, ZipArchiveMode.Update, true))
                zip.CreateEntryFromFile(typeof(UpdateService).Assembly.Location, "myapp.exe");
            // Starting at -1 shows that the callback ran and ended at 100.
            int lastProgress = -1;

            new UpdateService(null, p => lastProgress = p, null).Execute(Request(ServeOnce(ms.ToArray()), target));

            Assert.Equal("new lib.dll", File.ReadAllText(Path.Combine(target, "lib.dll")));
            Assert.Equal("new sub/data.txt", File.ReadAllText(Path.Combine(target, "sub", "data.txt")));
            Assert.False(File.Exists(Path.Combine(target, "old.dll")));
            Assert.True(File.Exists(Path.Combine(target, "logs", "kept.dll")));
            Assert.Equal(100, lastProgress);
            using (var key = Registry.CurrentUser.OpenSubKey(@"Software\SYVILIO\PM360Pro"))
                Assert.Equal("2.0.0.1", key.GetValue("Version"));
        }

        [Fact]
        public void Update_fails_on_download_error_and_on_entries_outside_the_extract_folder()
        {
            string target = Path.Combine(root, "target");
            Directory.CreateDirectory(target);
            var service = new UpdateService(null, null, null);

            // A 404 response surfaces as a plain Exception with the download-failure message.
            var notFound = Assert.Throws<Exception>(() => service.Execute(Request(ServeOnce(null), target)));
            Assert.Equal("Không thể tải file cập nhật.", notFound.Message);

            // "../evil.txt" would resolve into root, outside the extract folder. Execute refuses
            // it, and the assert shows no file was written there.
            var escape = Assert.Throws<Exception>(() => service.Execute(Request(ServeOnce(Zip("../evil.txt")), target)));
            Assert.Equal("Không thể giải nén file cập nhật.", escape.Message);
            Assert.False(File.Exists(Path.Combine(root, "evil.txt")));

            // Port 1 is never contacted. Getting the NewVersion message rather than a download
            // error shows that a whitespace-only version is refused before any download.
            var request = Request("http://127.0.0.1:1/x.zip", target);
            request.NewVersion = " ";
            Assert.Equal("NewVersion không hợp lệ.", Assert.Throws<Exception>(() => service.Execute(request)).Message);
        }

        [Fact]
        public void Command_line_is_parsed_and_a_missing_required_argument_is_refused()
        {
            // Keys match in either case (--URL and --url), surrounding quotes are stripped, a
            // value may contain spaces, and an argument without "--" is skipped. --auth is
            // optional.
            var r = CommandLineHelper.Parse(new[] { "--URL=http://h/u.zip", "--zip=\"/t/u.zip\"", "--extract=/t/x", "--target=/app",
                "--mainExe=/app/a.exe", "--processNames=a,b", "--version=1.2", "ignored", "--auth=Bearer k" });
            Assert.Equal("http://h/u.zip", r.DownloadUrl);
            Assert.Equal("/t/u.zip", r.DownloadZipPath);
            Assert.Equal("Bearer k", r.AuthorizationHeader);
            Assert.Null(CommandLineHelper.Parse(new[] { "--url=u", "--zip=z", "--extract=e", "--target=t", "--mainExe=m", "--processNames=p", "--version=v" }).AuthorizationHeader);

            // Leaving out --processNames gives an ArgumentException that names the missing flag.
            var ex = Assert.Throws<ArgumentException>(() => CommandLineHelper.Parse(new[] { "--url=u", "--zip=z", "--extract=e", "--target=t", "--mainExe=m", "--version=v" }));
            Assert.Equal("Thiếu tham số --processNames", ex.Message);
            Assert.Throws<ArgumentException>(() => CommandLineHelper.Parse(new[] { "--url=  " }));
        }
    }
}
