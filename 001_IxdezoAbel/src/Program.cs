using System;
using System.Windows.Forms;
using Ixdezo.Common;

namespace Ixdezo.Abel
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

            frmMain f = new frmMain(ssFilename, Globals.FILE_EXTENSION, typeof(frmModel));
            f.Icon = Properties.Resources.Icon;
            // The data request form is printed from the model's Form sheet for a chosen tax form and years.
            f.PrintDataRequestFormHandler1 = PrintDataRequestForm;

            Application.Run(f);
        }

        public static void PrintDataRequestForm(Form owner)
        {
            // The form prints the open case's firm, with its footer: the case goes into the model first.
            Spreadsheet.LoadSS(((frmMain)owner).Case);
            using (frmDataForm frm = new frmDataForm())
            {
                frm.ShowDialog(owner);
            }
        }
    }
}
