/*
 * Appends timestamped, level-tagged entries to one log file per run, kept in a "Logs" folder.
 * Write holds a lock so entries from different threads never interleave. It also initializes
 * lazily with the application folder if nothing has set the file path yet, so logging works even
 * if Initialize is never called.
 */
using System;
using System.IO;
using System.Text;

namespace AppUpdater
{
    public static class Logger
    {
        public static string LogFolder { get; private set; }
        public static string LogFilePath { get; private set; }

        private static readonly object SyncRoot = new object();

        /// <summary>
        /// A blank base folder falls back to the application directory. Each call picks a file name
        /// stamped to the second, so calls within the same second share one file.
        /// </summary>
        public static void Initialize(string baseFolder)
        {
            if (string.IsNullOrWhiteSpace(baseFolder))
                baseFolder = AppDomain.CurrentDomain.BaseDirectory;

            LogFolder = Path.Combine(baseFolder, "Logs");

            if (!Directory.Exists(LogFolder))
                Directory.CreateDirectory(LogFolder);

            LogFilePath = Path.Combine(
                LogFolder,
                "update_" + DateTime.Now.ToString("yyyyMMdd_HHmmss") + ".log");
        }

        public static void Info(string message)
        {
            Write("INFO", message, null);
        }

        public static void Warn(string message)
        {
            Write("WARN", message, null);
        }

        public static void Error(string message, Exception ex = null)
        {
            Write("ERROR", message, ex);
        }

        /// <summary>
        /// Each entry is a separator line, then the time with milliseconds, the level, the message
        /// (null written as empty) and, when present, the exception's full ToString with its stack
        /// trace. File.AppendAllText creates the file on the first write.
        /// </summary>
        private static void Write(string level, string message, Exception ex)
        {
            lock (SyncRoot)
            {
                if (string.IsNullOrWhiteSpace(LogFilePath))
                    Initialize(AppDomain.CurrentDomain.BaseDirectory);

                var sb = new StringBuilder();
                sb.AppendLine("==================================================");
                sb.AppendLine("Time   : " + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff"));
                sb.AppendLine("Level  : " + level);
                sb.AppendLine("Message: " + (message ?? ""));
                if (ex != null)
                {
                    sb.AppendLine("Exception:");
                    sb.AppendLine(ex.ToString());
                }

                File.AppendAllText(LogFilePath, sb.ToString(), Encoding.UTF8);
            }
        }
    }
}
