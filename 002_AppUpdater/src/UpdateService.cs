/*
 * Runs a full application update in a fixed order. It validates the request, prepares folders,
 * downloads the zip, stops the running processes and extracts the package. It then deletes target
 * DLLs the package no longer ships, copies the package over the target, writes the version and
 * relaunches the main exe. Each step reports status, detail text and an overall percent through
 * three callbacks, in bands of 0–30 for download, 35–60 extract, 60–72 DLL cleanup and 72–95 copy.
 * A failing step logs the real exception and throws a short-message Exception, which skips every
 * later step.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Threading;

namespace AppUpdater
{
    public class UpdateService
    {
        /// <summary>
        /// The callbacks are invoked directly on whatever thread runs Execute; any thread switching
        /// is left to the supplied delegates.
        /// </summary>
        private readonly Action<string> _reportStatus;
        private readonly Action<int> _reportProgress;
        private readonly Action<string> _reportFileName;

        public UpdateService(
            Action<string> reportStatus,
            Action<int> reportProgress,
            Action<string> reportFileName)
        {
            // Null callbacks become no-op lambdas, so the rest of the class calls them without
            // null checks.
            _reportStatus = reportStatus ?? (_ => { });
            _reportProgress = reportProgress ?? (_ => { });
            _reportFileName = reportFileName ?? (_ => { });
        }

        /// <summary>
        /// Order matters. Processes are stopped only after the download succeeded, so a failed
        /// download leaves the running app untouched. The registry version is written only after
        /// every file has been copied.
        /// </summary>
        public void Execute(UpdateRequest request)
        {
            Validate(request);

            ReportStep("Đang chuẩn bị thư mục tải...", "Tạo thư mục chứa file zip.", 0);
            PrepareDownloadFolder(request.DownloadZipPath);

            ReportStep("Đang chuẩn bị thư mục giải nén...", "Dọn thư mục giải nén cũ.", 1);
            PrepareExtractFolder(request.ExtractFolder);

            // Before the download starts, the detail line shows only the file name taken from the
            // URL.
            ReportStep("Đang tải file cập nhật từ server...", GetDisplayFileNameFromUrl(request.DownloadUrl), 2);
            DownloadFileWithProgress(request.DownloadUrl, request.DownloadZipPath, request.AuthorizationHeader);

            ReportStep("Đang kiểm tra và đóng ứng dụng đang chạy...", request.ProcessNames, 32);
            KillProcesses(request.ProcessNames);

            ReportStep("Đang giải nén gói cập nhật...", Path.GetFileName(request.DownloadZipPath), 35);
            ExtractZipWithProgress(request.DownloadZipPath, request.ExtractFolder);

            ReportStep("Đang xóa DLL cũ không còn dùng...", "So sánh bộ mới với bộ cũ.", 68);
            DeleteObsoleteDllFilesRecursive(request.ExtractFolder, request.TargetFolder);

            ReportStep("Đang sao chép file cập nhật...", request.TargetFolder, 72);
            CopyDirectoryWithProgress(request.ExtractFolder, request.TargetFolder, true);

            ReportStep("Đang cập nhật version...", request.NewVersion, 96);
            UpdateRegistryVersion(request.NewVersion);

            ReportStep("Đang mở lại phần mềm...", Path.GetFileName(request.MainExePath), 98);
            StartMainApp(request.MainExePath);

            // The detail text is cleared before progress is set to 100, so the display ends
            // showing only the completion status.
            _reportFileName("");
            _reportProgress(100);
            _reportStatus("Hoàn tất cập nhật.");
            Logger.Info("Hoàn tất toàn bộ quá trình cập nhật.");
        }

        /// <summary>
        /// Sets status, detail and progress in that order, then logs the status and the detail
        /// joined by " | ", leaving out the separator when the detail is blank.
        /// </summary>
        private void ReportStep(string status, string detail, int progress)
        {
            _reportStatus(status);
            _reportFileName(detail ?? "");
            _reportProgress(progress);
            Logger.Info(status + (string.IsNullOrWhiteSpace(detail) ? "" : " | " + detail));
        }

        /// <summary>
        /// Repeats the required-value check for requests not built by CommandLineHelper;
        /// AuthorizationHeader is the only field allowed to be blank.
        /// </summary>
        private void Validate(UpdateRequest request)
        {
            if (request == null)
                throw new Exception("Request cập nhật không hợp lệ.");
            if (string.IsNullOrWhiteSpace(request.DownloadUrl))
                throw new Exception("DownloadUrl không hợp lệ.");
            if (string.IsNullOrWhiteSpace(request.DownloadZipPath))
                throw new Exception("DownloadZipPath không hợp lệ.");
            if (string.IsNullOrWhiteSpace(request.ExtractFolder))
                throw new Exception("ExtractFolder không hợp lệ.");
            if (string.IsNullOrWhiteSpace(request.TargetFolder))
                throw new Exception("TargetFolder không hợp lệ.");
            if (string.IsNullOrWhiteSpace(request.MainExePath))
                throw new Exception("MainExePath không hợp lệ.");
            if (string.IsNullOrWhiteSpace(request.ProcessNames))
                throw new Exception("ProcessNames không hợp lệ.");
            if (string.IsNullOrWhiteSpace(request.NewVersion))
                throw new Exception("NewVersion không hợp lệ.");
        }

        private void PrepareDownloadFolder(string zipPath)
        {
            try
            {
                // A bare file name such as "update.zip" yields an empty directory, so nothing is
                // created and the path resolves against the current directory.
                string dir = Path.GetDirectoryName(zipPath);
                if (!string.IsNullOrWhiteSpace(dir) && !Directory.Exists(dir))
                    Directory.CreateDirectory(dir);
            }
            catch (Exception ex)
            {
                Logger.Error("Lỗi khi chuẩn bị thư mục tải.", ex);
                // The caller sees only this short message; the cause and stack trace go to the
                // log, and the same pattern is used by every step below.
                throw new Exception("Không thể chuẩn bị thư mục tải.");
            }
        }

        private void PrepareExtractFolder(string extractFolder)
        {
            try
            {
                // The old extract folder is removed whole so that files from an earlier package
                // can neither be copied into the target nor keep an obsolete DLL alive in the
                // cleanup comparison.
                if (Directory.Exists(extractFolder))
                {
                    TryDeleteDirectory(extractFolder);
                }

                Directory.CreateDirectory(extractFolder);
            }
            catch (Exception ex)
            {
                Logger.Error("Lỗi khi chuẩn bị thư mục giải nén.", ex);
                throw new Exception("Không thể chuẩn bị thư mục giải nén.");
            }
        }

        private void DownloadFileWithProgress(string url, string destinationFile, string authorizationHeader)
        {
            try
            {
                // Failing to delete the old zip only logs a warning; FileMode.Create below still
                // truncates the file if it can be opened.
                if (File.Exists(destinationFile))
                {
                    try
                    {
                        File.SetAttributes(destinationFile, FileAttributes.Normal);
                        File.Delete(destinationFile);
                    }
                    catch (Exception ex)
                    {
                        Logger.Warn("Không thể xóa file zip cũ: " + ex.Message);
                    }
                }

                var request = (HttpWebRequest)WebRequest.Create(url);
                request.Method = "GET";
                // Both timeouts are 600000 ms, ten minutes: one for getting the response and one
                // for each read on the stream.
                request.Timeout = 600000;
                request.ReadWriteTimeout = 600000;
                // A null Proxy makes the request connect directly, ignoring any system proxy
                // setting.
                request.Proxy = null;

                if (!string.IsNullOrWhiteSpace(authorizationHeader))
                {
                    // The value is sent unchanged as the Authorization header, so it must already
                    // contain the scheme as well as the credentials.
                    request.Headers[HttpRequestHeader.Authorization] = authorizationHeader;
                }

                using (var response = (HttpWebResponse)request.GetResponse())
                using (var responseStream = response.GetResponseStream())
                using (var fileStream = new FileStream(destinationFile, FileMode.Create, FileAccess.Write, FileShare.None))
                {
                    if (responseStream == null)
                        throw new Exception("Không lấy được stream tải file.");

                    // ContentLength is -1 when the server sends no length; then both percentages
                    // stay 0 and only the bytes read so far are shown.
                    long totalBytes = response.ContentLength;
                    long totalRead = 0;
                    byte[] buffer = new byte[81920];
                    int bytesRead;
                    string fileName = GetDisplayFileNameFromUrl(url);

                    _reportFileName("Tệp tải: " + fileName);

                    while ((bytesRead = responseStream.Read(buffer, 0, buffer.Length)) > 0)
                    {
                        fileStream.Write(buffer, 0, bytesRead);
                        totalRead += bytesRead;

                        // Example: after 5 MB of a 20 MB file, percent is 25 and the overall value
                        // is round(7.5) = 8.
                        int percent = totalBytes > 0
                            ? (int)Math.Round((double)totalRead * 100 / totalBytes)
                            : 0;

                        // Download progress is scaled to 0–30 of the overall bar; the clamp below
                        // keeps it there even if more bytes arrive than ContentLength announced.
                        int mappedProgress2To34 =
                            totalBytes > 0
                            ? (int)Math.Round((double)totalRead * 30 / totalBytes)
                            : 0;

                        if (mappedProgress2To34 < 0) mappedProgress2To34 = 0;
                        if (mappedProgress2To34 > 30) mappedProgress2To34 = 30;

                        _reportProgress(mappedProgress2To34);
                        _reportStatus("Đang tải file cập nhật từ server... " + percent + "%");
                        // Detail example: "Tệp tải: update.zip (1.5 MB / 20 MB)"; the total part
                        // is omitted when the length is unknown.
                        _reportFileName("Tệp tải: " + fileName + " (" +
                            FormatBytes(totalRead) +
                            (totalBytes > 0 ? " / " + FormatBytes(totalBytes) : "") +
                            ")");
                    }
                }

                Logger.Info("Tải file hoàn tất: " + destinationFile);
            }
            catch (Exception ex)
            {
                Logger.Error("Lỗi khi tải file cập nhật.", ex);
                throw new Exception("Không thể tải file cập nhật.");
            }
        }

        /// <summary>
        /// Each matching process is first asked to close its main window and given 3 s. If that
        /// fails or times out, it is killed and given up to 10 s. After a 1 s pause every name is
        /// looked up again, and any name with a live process makes the whole step fail.
        /// </summary>
        private void KillProcesses(string processNames)
        {
            try
            {
                // Example: "myapp, MyApp,,svc" becomes the two names myapp and svc, trimmed and
                // de-duplicated ignoring case.
                var names = processNames
                    .Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries)
                    .Select(x => x.Trim())
                    .Where(x => !string.IsNullOrWhiteSpace(x))
                    .Distinct(StringComparer.OrdinalIgnoreCase)
                    .ToList();

                foreach (var procName in names)
                {
                    _reportStatus("Đang đóng ứng dụng: " + procName);
                    _reportFileName("Process: " + procName);
                    Logger.Info("Đang kiểm tra process: " + procName);

                    // GetProcessesByName returns an empty array when nothing runs under that name,
                    // so absent apps are simply passed over.
                    var processes = Process.GetProcessesByName(procName);
                    foreach (var proc in processes)
                    {
                        try
                        {
                            // A process that ended between the lookup and this check is skipped,
                            // but its handle is still disposed in finally.
                            if (proc.HasExited) continue;

                            try
                            {
                                // CloseMainWindow returns false for a process with no main window,
                                // which goes straight on to Kill.
                                if (proc.CloseMainWindow())
                                {
                                    if (proc.WaitForExit(3000))
                                    {
                                        Logger.Info("Đã đóng mềm process: " + procName + " PID=" + proc.Id);
                                        continue;
                                    }
                                }
                            }
                            catch
                            {
                                // fallback qua Kill()
                            }

                            // An exception from Kill or from the wait has no catch here; it
                            // reaches the outer handler, and the remaining processes are not
                            // tried.
                            proc.Kill();
                            proc.WaitForExit(10000);
                            Logger.Info("Đã kill process: " + procName + " PID=" + proc.Id);
                        }
                        finally
                        {
                            try { proc.Dispose(); } catch { }
                        }
                    }
                }

                // The pause gives killed processes time to leave the process list before the
                // recheck.
                Thread.Sleep(1000);

                var stillRunning = new List<string>();
                foreach (var procName in names)
                {
                    var procs = Process.GetProcessesByName(procName);
                    bool running = false;

                    foreach (var proc in procs)
                    {
                        try
                        {
                            if (!proc.HasExited)
                            {
                                running = true;
                                break;
                            }
                        }
                        finally
                        {
                            try { proc.Dispose(); } catch { }
                        }
                    }

                    if (running)
                        stillRunning.Add(procName);
                }

                if (stillRunning.Count > 0)
                {
                    // The message lists every name that still has a live process, for example
                    // "myapp, svc".
                    throw new Exception("Không thể đóng hết ứng dụng đang chạy: " + string.Join(", ", stillRunning));
                }
            }
            catch (Exception ex)
            {
                Logger.Error("Lỗi khi đóng ứng dụng đang chạy.", ex);
                throw new Exception("Không thể đóng hết ứng dụng đang chạy.");
            }
        }

        private void ExtractZipWithProgress(string zipFilePath, string extractFolder)
        {
            try
            {
                // The root is made a full path ending in a separator, so the prefix test below
                // cannot accept a sibling such as "D:\tmp\extract2" for the root "D:\tmp\extract".
                string extractRoot = Path.GetFullPath(extractFolder);
                if (!extractRoot.EndsWith(Path.DirectorySeparatorChar.ToString()))
                    extractRoot += Path.DirectorySeparatorChar;

                using (ZipArchive archive = ZipFile.OpenRead(zipFilePath))
                {
                    // Only file entries count toward progress; directory entries have an empty
                    // Name because their FullName ends in '/'.
                    int totalEntries = archive.Entries.Count(x => !string.IsNullOrEmpty(x.Name));
                    int completed = 0;

                    foreach (var entry in archive.Entries)
                    {
                        // An entry whose path resolves outside the extract root, for example
                        // through "..", aborts the whole extraction; the comparison ignores case.
                        string destinationPath = Path.GetFullPath(Path.Combine(extractRoot, entry.FullName));
                        if (!destinationPath.StartsWith(extractRoot, StringComparison.OrdinalIgnoreCase))
                            throw new IOException("Mục trong gói nằm ngoài thư mục giải nén: " + entry.FullName);

                        if (string.IsNullOrEmpty(entry.Name))
                        {
                            if (!Directory.Exists(destinationPath))
                                Directory.CreateDirectory(destinationPath);
                            continue;
                        }

                        string destinationDir = Path.GetDirectoryName(destinationPath);
                        if (!string.IsNullOrWhiteSpace(destinationDir) && !Directory.Exists(destinationDir))
                            Directory.CreateDirectory(destinationDir);

                        _reportFileName("Giải nén: " + entry.FullName);
                        // Existing files at the destination are overwritten.
                        entry.ExtractToFile(destinationPath, true);

                        completed++;
                        // Example: after entry 3 of 10, the overall value is 35 + round(7.5) = 43
                        // and percent is 30.
                        int rawProgress = totalEntries == 0
                            ? 60
                            : 35 + (int)Math.Round((double)completed * 25 / totalEntries);

                        int percent = totalEntries == 0
                            ? 100
                            : (int)Math.Round((double)completed * 100 / totalEntries);

                        if (rawProgress < 35) rawProgress = 35;
                        if (rawProgress > 60) rawProgress = 60;

                        _reportProgress(rawProgress);
                        _reportStatus("Đang giải nén gói cập nhật... " + percent + "%");
                    }
                }

                Logger.Info("Giải nén hoàn tất.");
            }
            catch (Exception ex)
            {
                Logger.Error("Lỗi khi giải nén file cập nhật.", ex);
                throw new Exception("Không thể giải nén file cập nhật.");
            }
        }

        /// <summary>
        /// Compares DLLs by their path relative to each root, ignoring case. A DLL under the target
        /// whose relative path is missing from the new package is deleted, unless it lies under a
        /// protected top-level folder. If either folder is missing, the method returns without
        /// deleting anything.
        /// </summary>
        private void DeleteObsoleteDllFilesRecursive(string newFolder, string targetFolder)
        {
            try
            {
                if (!Directory.Exists(newFolder) || !Directory.Exists(targetFolder))
                    return;

                var newDllRelativePaths = new HashSet<string>(
                    Directory.GetFiles(newFolder, "*.dll", SearchOption.AllDirectories)
                             .Select(x => GetRelativePath(newFolder, x)),
                    StringComparer.OrdinalIgnoreCase);

                var oldDlls = Directory.GetFiles(targetFolder, "*.dll", SearchOption.AllDirectories);
                int total = oldDlls.Length;
                int done = 0;

                foreach (var oldFile in oldDlls)
                {
                    // The counter advances before the skip check, so protected DLLs still count
                    // toward later progress reports even though they report nothing themselves.
                    done++;
                    string relativePath = GetRelativePath(targetFolder, oldFile);

                    if (ShouldSkipDllDelete(relativePath))
                    {
                        continue;
                    }

                    _reportFileName("Kiểm tra DLL: " + relativePath);

                    if (!newDllRelativePaths.Contains(relativePath))
                    {
                        // Resetting the attributes clears read-only, which would otherwise make
                        // File.Delete fail.
                        File.SetAttributes(oldFile, FileAttributes.Normal);
                        File.Delete(oldFile);
                        Logger.Info("Đã xóa DLL cũ: " + oldFile);
                    }

                    // Example: after 5 of 10 DLLs the overall value is 60 + round(6) = 66.
                    int rawProgress = total == 0
                        ? 72
                        : 60 + (int)Math.Round((double)done * 12 / total);

                    if (rawProgress < 60) rawProgress = 60;
                    if (rawProgress > 72) rawProgress = 72;

                    _reportProgress(rawProgress);
                    _reportStatus("Đang xóa DLL cũ không còn dùng...");
                }
            }
            catch (Exception ex)
            {
                Logger.Error("Lỗi khi xóa DLL cũ.", ex);
                throw new Exception("Không thể xóa thư viện cũ.");
            }
        }

        /// <summary>
        /// Recreates the source folder tree under the target, then copies every file with retries,
        /// skipping the updater's own executable. Target files that are absent from the source are
        /// left in place.
        /// </summary>
        private void CopyDirectoryWithProgress(string sourceDir, string targetDir, bool overwrite)
        {
            try
            {
                if (!Directory.Exists(sourceDir))
                    throw new DirectoryNotFoundException("Source folder không tồn tại: " + sourceDir);

                if (!Directory.Exists(targetDir))
                    Directory.CreateDirectory(targetDir);

                // Creating all directories first also reproduces empty folders, which the file
                // loop alone would not create.
                foreach (var dir in Directory.GetDirectories(sourceDir, "*", SearchOption.AllDirectories))
                {
                    string relativePath = GetRelativePath(sourceDir, dir);
                    string targetSubDir = Path.Combine(targetDir, relativePath);

                    if (!Directory.Exists(targetSubDir))
                        Directory.CreateDirectory(targetSubDir);
                }

                var allFiles = Directory.GetFiles(sourceDir, "*", SearchOption.AllDirectories).ToList();
                int total = allFiles.Count;
                int done = 0;

                foreach (var sourceFile in allFiles)
                {
                    string relativePath = GetRelativePath(sourceDir, sourceFile);
                    string targetFile = Path.Combine(targetDir, relativePath);
                    if (ShouldSkipCopyFile(sourceFile, targetFile))
                    {
                        Logger.Info("Bỏ qua file updater đang chạy: " + targetFile);
                        continue;
                    }

                    string targetFileDir = Path.GetDirectoryName(targetFile);
                    if (!string.IsNullOrWhiteSpace(targetFileDir) && !Directory.Exists(targetFileDir))
                        Directory.CreateDirectory(targetFileDir);

                    _reportFileName("Sao chép: " + relativePath);
                    CopyFileWithRetry(sourceFile, targetFile, overwrite, 5, 400);

                    done++;
                    // Example: after 1 of 4 files, the overall value is 72 + round(5.75) = 78 and
                    // percent is 25.
                    int rawProgress = total == 0
                        ? 95
                        : 72 + (int)Math.Round((double)done * 23 / total);

                    int percent = total == 0
                        ? 100
                        : (int)Math.Round((double)done * 100 / total);

                    if (rawProgress < 72) rawProgress = 72;
                    if (rawProgress > 95) rawProgress = 95;

                    _reportProgress(rawProgress);
                    _reportStatus("Đang sao chép file cập nhật... " + percent + "%");
                }

                Logger.Info("Sao chép file hoàn tất.");
            }
            catch (Exception ex)
            {
                Logger.Error("Lỗi khi sao chép file cập nhật.", ex);
                throw new Exception("Không thể sao chép file cập nhật.");
            }
        }

        /// <summary>
        /// Tries the copy up to retryCount times and sleeps delayMs after every failure, the last
        /// one included. With 5 tries and 400 ms, a file that stays locked costs about 2 s before
        /// the step fails. Only the last exception is logged.
        /// </summary>
        private void CopyFileWithRetry(
            string sourceFile,
            string targetFile,
            bool overwrite,
            int retryCount,
            int delayMs)
        {
            Exception lastEx = null;

            for (int i = 0; i < retryCount; i++)
            {
                try
                {
                    // Clearing the target's attributes lets a read-only file be overwritten.
                    if (File.Exists(targetFile))
                        File.SetAttributes(targetFile, FileAttributes.Normal);

                    File.Copy(sourceFile, targetFile, overwrite);
                    return;
                }
                catch (Exception ex)
                {
                    lastEx = ex;
                    Thread.Sleep(delayMs);
                }
            }

            Logger.Error("Copy file thất bại: " + sourceFile + " -> " + targetFile, lastEx);
            throw new Exception("Không thể copy file: " + Path.GetFileName(sourceFile));
        }

        private void UpdateRegistryVersion(string newVersion)
        {
            // Turns RegistryHelper's false result into an exception, so a failed version write
            // stops the update before the relaunch.
            if (!RegistryHelper.UpdateVersion(newVersion))
                throw new Exception("Không thể cập nhật phiên bản.");
        }

        private void StartMainApp(string mainExePath)
        {
            try
            {
                // The exe is checked first, so a missing file is reported as FileNotFoundException
                // rather than a shell error.
                if (!File.Exists(mainExePath))
                    throw new FileNotFoundException("Không tìm thấy file exe chính.", mainExePath);

                // The shell launches the exe with its own folder as the working directory, so
                // relative paths in the relaunched app resolve there.
                Process.Start(new ProcessStartInfo
                {
                    FileName = mainExePath,
                    WorkingDirectory = Path.GetDirectoryName(mainExePath),
                    UseShellExecute = true
                });

                Logger.Info("Đã mở lại app chính: " + mainExePath);
            }
            catch (Exception ex)
            {
                Logger.Error("Lỗi khi mở lại app chính.", ex);
                throw new Exception("Không thể mở lại phần mềm.");
            }
        }

        /// <summary>
        /// Attributes are reset first so that read-only files don't block the recursive delete.
        /// Failures while resetting are ignored, but a failure of Directory.Delete reaches
        /// PrepareExtractFolder.
        /// </summary>
        private void TryDeleteDirectory(string path)
        {
            if (!Directory.Exists(path)) return;

            foreach (var file in Directory.GetFiles(path, "*", SearchOption.AllDirectories))
            {
                try { File.SetAttributes(file, FileAttributes.Normal); } catch { }
            }

            Directory.Delete(path, true);
        }

        /// <summary>
        /// Returns true for DLLs that must be kept: blank paths and anything under the listed
        /// top-level folders of the target. The path is lowercased and '/' becomes '\', so
        /// "Logs/x.dll" is checked as "logs\x.dll". Only prefixes at the start of the path match,
        /// so a folder with the same name deeper in the tree is not protected.
        /// </summary>
        private bool ShouldSkipDllDelete(string relativePath)
        {
            if (string.IsNullOrWhiteSpace(relativePath))
                return true;

            string p = relativePath.Replace('/', '\\').Trim().ToLowerInvariant();

            // giữ nguyên cấu hình database
            if (p.StartsWith("csdl\\")) return true;

            // không xóa thư mục runtime của app
            if (p.StartsWith("updates\\")) return true;
            if (p.StartsWith("logs\\")) return true;
            if (p.StartsWith("temp\\")) return true;
            if (p.StartsWith("tmp\\")) return true;
            if (p.StartsWith("nguoidung\\")) return true;
            if (p.StartsWith("template\\")) return true;

            return false;
        }
        /// <summary>
        /// Uses URI arithmetic. With root "C:\app" and file "C:\app\bin\a.dll", the root gains a
        /// trailing separator, MakeRelativeUri yields "bin/a.dll", and the slashes become
        /// backslashes. UnescapeDataString restores characters such as spaces, which the URI holds
        /// as %20.
        /// </summary>
        private string GetRelativePath(string root, string fullPath)
        {
            // Without the trailing separator, Uri treats the last folder as a file name, and
            // results would begin with that folder's name.
            if (!root.EndsWith(Path.DirectorySeparatorChar.ToString()))
                root += Path.DirectorySeparatorChar;

            Uri rootUri = new Uri(root);
            Uri fileUri = new Uri(fullPath);
            return Uri.UnescapeDataString(
                rootUri.MakeRelativeUri(fileUri).ToString().Replace('/', Path.DirectorySeparatorChar));
        }

        private string GetDisplayFileNameFromUrl(string url)
        {
            try
            {
                var uri = new Uri(url);
                return Path.GetFileName(uri.LocalPath);
            }
            catch
            {
                return url;
            }
        }

        /// <summary>
        /// Divides by 1024 until the value is below 1024 or the unit is GB. For example, 1536 gives
        /// "1.5 KB", 500 gives "500 B", and 5 TB stays in GB as "5120 GB". The decimal separator
        /// follows the current culture.
        /// </summary>
        private string FormatBytes(long bytes)
        {
            string[] sizes = { "B", "KB", "MB", "GB" };
            double len = bytes;
            int order = 0;

            while (len >= 1024 && order < sizes.Length - 1)
            {
                order++;
                len = len / 1024;
            }

            return len.ToString(order == 0 ? "0" : "0.##") + " " + sizes[order];
        }

        /// <summary>
        /// Compares only file names, not folders, with the running updater's executable name, so a
        /// file of that name anywhere in the package is skipped. If reading the current module
        /// fails, the method returns false and the file is copied.
        /// </summary>
        private bool ShouldSkipCopyFile(string sourceFile, string targetFile)
        {
            try
            {
                string currentExeName = Path.GetFileName(
                    System.Diagnostics.Process.GetCurrentProcess().MainModule.FileName);
                // bỏ qua file app hiện tại để tránh cố ghi đè chính nó
                string sourceName = Path.GetFileName(sourceFile);
                string targetName = Path.GetFileName(targetFile);

                if (string.Equals(sourceName, currentExeName, StringComparison.OrdinalIgnoreCase))
                    return true;
                if (string.Equals(targetName, currentExeName, StringComparison.OrdinalIgnoreCase))
                    return true;

                return false;
            }
            catch
            {
                return false;
            }
        }
    }
}
