/*
 * Shows the WPF print dialog from a minimized, taskbar-less form held modal, and returns the
 * dialog only if the user confirmed it.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using PrintDialog = System.Windows.Controls.PrintDialog;

namespace RENNOTIA.Windows.Forms.Integration
{
    public class PrintDialogHost : Form
    {
        private PrintDialog _printDialog;
        private System.ComponentModel.IContainer components;

        public PrintDialogHost()
        {
            InitializeComponent();
            this.ShowInTaskbar = false;
            this.WindowState = FormWindowState.Minimized;
            this.Load += new EventHandler(OnFormLoad);
        }

        /// <summary>
        /// ShowDialog blocks until OnFormLoad has shown the print dialog and closed the form. The
        /// field is therefore set before it is read and before the host is disposed.
        /// </summary>
        public static PrintDialog GetPrintDialogInstance()
        {
            using (PrintDialogHost host = new PrintDialogHost())
            {
                host.ShowDialog();
                return host._printDialog;
            }
        }

        private void OnFormLoad(object sender, EventArgs e)
        {
            PrintDialog pd = new PrintDialog();
            // ShowDialog returns bool?, so both false and null give null.
            _printDialog = (true == pd.ShowDialog()) ? pd : null;
            this.Close();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Text = "PrintDialogHost";
        }
    }
}
