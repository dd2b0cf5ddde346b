/*
 * Starts the desktop application: Util.Init processes the command-line arguments and returns a
 * file name, then the main form opens with that file and runs the message loop.
 */
using System;
using System.Windows.Forms;
using Ixdezo.Common;

namespace Ixdezo.Munipay
{
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            string ssFilename = Util.Init(args, Globals.LoadSS, Globals.GetFooter, true);

            Application.Run(new frmMain(ssFilename, "mun", typeof(frmModel))
            {
                Icon = Properties.Resources.Icon
            });
        }
    }
}
