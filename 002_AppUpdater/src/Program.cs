/*
 * Starts the WinForms updater; arguments are parsed first, so a missing required argument throws
 * before FrmUpdate is shown.
 */
using System;
using System.Windows.Forms;

namespace AppUpdater
{
    internal static class Program
    {
        [STAThread]
        static void Main(string[] args)
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);

            var request = CommandLineHelper.Parse(args);
            Application.Run(new FrmUpdate(request));
        }
    }
}
