/*
 * Starts the desktop application. Util.Init takes the command-line arguments with the LoadSS and
 * GetFooter callbacks, and returns the spreadsheet filename that the main window is built with.
 */
using System; using System.Collections.Generic; using System.Linq; using System.Windows.Forms; using Ixdezo.Common;

namespace Ixdezo.Ben;

static class Program
{
    /// <summary>
    /// The main entry point for the application.
    /// </summary>

        [STAThread]
        private static void Main(string[] args)
        {
            var ssFilename =
                Util.Init(args,
                    Globals.LoadSS,
                    Globals.GetFooter,
                    true);
                    
            // The main window gets the filename, "ben" and frmModel's type, and Application.Run
            // keeps it open until it closes.
            Application.Run(new frmMain(ssFilename, "ben", typeof(frmModel))
            {
	            Icon = Properties.Resources.Icon
            });
        }
}
