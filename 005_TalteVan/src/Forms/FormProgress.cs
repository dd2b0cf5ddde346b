/*
 * Small topmost window that shows a single line of text through InfoText. On load its caption
 * becomes the application's assembly name, and on every resize it is centred horizontally.
 */
using System;
using System.Windows.Forms;
using TalteVan.My;

namespace TalteVan.Forms
{
    public partial class FormProgress : Form
    {
        public FormProgress()
        {
            this.Load += this.FormProgress_Load;
            this.Resize += this.FormProgress_Resize;
            this.InitializeComponent();
        }

        public string InfoText
        {
            get
            {
                return this.lblText.Text;
            }

            set
            {
                this.lblText.Text = value;
            }
        }

        private void FormProgress_Load(object sender, EventArgs e)
        {
            this.Text = MyProject.Application.Info.AssemblyName;
        }

        private void FormProgress_Resize(object sender, EventArgs e)
        {
            // Example: a working area 1920 wide and a form 400 wide give 960 − 200 = 760. The
            // checked cast throws if the result overflows an int.
            this.Left = checked((int)Math.Round(MyProject.Computer.Screen.WorkingArea.Width / 2d - this.Width / 2d));
        }
    }
}
