using System;
using System.Diagnostics;
using System.IO;

namespace Sysatro.Dorvoza.FileLib
{
    /// <summary>
    /// Simple file based Logger implimentation
    /// </summary>
    public class LogFile
    {
        //
        // Log file with the same name as the EXE file
        //
        private static readonly string LOG_FILENAME = Path.ChangeExtension(Process.GetCurrentProcess().MainModule.FileName, "log");

        public static void Write(string msg)
        {
            // The "G" format follows the current culture, so timestamps differ between machines.
            msg = String.Format("{0:G}: {1}{2}", DateTime.Now, msg, Environment.NewLine);
            // Appending reopens the file on each call; nothing here guards concurrent writers.
            File.AppendAllText(LOG_FILENAME, msg);
        }
    }
}
