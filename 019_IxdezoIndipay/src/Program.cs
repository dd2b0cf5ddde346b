/*
 * Starts the application's main form and supplies it with two handlers that open PDF data request
 * forms. The PDFs are expected to sit beside the executable. OpenDocument chooses how to launch
 * them according to the platform.
 */
using Ixdezo.Common;
using Ixdezo.Indipay.Properties;
using System;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;

namespace Ixdezo.Indipay
{
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            // The file name returned here is what frmMain receives as its first argument.
            string ssFilename = Util.Init(args, Globals.LoadSS, Globals.GetFooter, true);

            frmMain f = new frmMain(ssFilename, "ind", typeof(frmModel));
            f.Icon = Resources.Icon;

            // Both handlers ignore the owner form.
            f.PrintDataRequestFormHandler1 = PrintDataRequestForm1;
			f.PrintDataRequestFormHandler2 = PrintDataRequestForm2;
			
            Application.Run(f);
        }

        public static void PrintDataRequestForm1(Form owner)
        {
            var exe = Application.ExecutablePath;
            // For example, an executable at C:\App\app.exe resolves to C:\App\INDIPAY_FDRF.pdf.
            var fileName = Path.Combine(Path.GetDirectoryName(exe), "INDIPAY_FDRF.pdf");
            OpenDocument(fileName);
        }

        public static void PrintDataRequestForm2(Form owner)
        {
            var exe = Application.ExecutablePath;
            var fileName = Path.Combine(Path.GetDirectoryName(exe), "INDIPAY_FDRF_Spanish.pdf");
            OpenDocument(fileName);
        }

        /// <summary>
        /// The quotes keep a path with spaces as one xdg-open argument. Elsewhere, shell execute
        /// lets the operating system open the file with the program associated with PDFs.
        /// </summary>
        static void OpenDocument(string fileName)
        {
            // Mono's shell execute on Linux fails for a document, so there the file goes to the
            // desktop's opener, xdg-open.
            if (Environment.OSVersion.Platform == PlatformID.Unix)
                Process.Start(new ProcessStartInfo("xdg-open", "\"" + fileName + "\"") { UseShellExecute = false });
            else
                Process.Start(new ProcessStartInfo(fileName) { UseShellExecute = true });
        }

    }
}
