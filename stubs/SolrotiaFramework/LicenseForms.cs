// Stand-in for the vendor framework's register screen and about box
// (SOLROTIA.FrameWork.Common.SplashScreen and About): one plain dialog that shows the product,
// this computer's key and the licence state, and takes a serial number.
using System;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;

namespace SOLROTIA.FrameWork.Common
{
    public static class SplashScreen
    {
        /// <summary>Shows the register screen; a serial number typed there goes to the licence.</summary>
        public static void Register(string applicationId, string hint, string version, string copyright, License license, CultureInfo culture, object owner)
        {
            LicenseForm.Show(applicationId, new[] { hint, "Version " + version, copyright }, license, owner as IWin32Window);
        }
    }

    public static class About
    {
        public static void Show(string title, string hint, string version, string copyright, string productName, string trademark, string info, License license, CultureInfo culture, IWin32Window owner)
        {
            LicenseForm.Show(title, new[] { productName, hint, "Version " + version, copyright, trademark, info }, license, owner);
        }
    }

    public class LicenseForm : Form
    {
        internal readonly TextBox SerialBox = new TextBox { Dock = DockStyle.Top };

        private LicenseForm(string title, string[] lines, License license)
        {
            Text = title;
            Name = "LicenseForm";
            Size = new Size(460, 300);
            StartPosition = FormStartPosition.CenterScreen;
            var registered = license != null && license.CheckLicenseKey();
            var text = string.Join(Environment.NewLine, lines) + Environment.NewLine + Environment.NewLine
                       + (registered ? "Registered" : "Unregistered: please register") + Environment.NewLine
                       + "Computer key: " + License.GetKey1ForComputer(true) + Environment.NewLine + "Serial number:";
            var ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Dock = DockStyle.Bottom };
            SerialBox.Text = license?.Sn ?? "";
            SerialBox.Enabled = license != null;
            Controls.Add(SerialBox);
            Controls.Add(new Label { Text = text, Dock = DockStyle.Top, Height = 180 });
            Controls.Add(ok);
            AcceptButton = ok;
        }

        internal static void Show(string title, string[] lines, License license, IWin32Window owner)
        {
            using (var form = new LicenseForm(title, lines, license))
            {
                if (form.ShowDialog(owner) == DialogResult.OK && license != null)
                    license.Sn = form.SerialBox.Text.Trim();
            }
        }
    }
}
