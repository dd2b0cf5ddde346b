using System;
using System.Drawing;
using System.Windows.Forms;
using TalteVan.Forms.DialogEnums;
using TalteVan.My.Resources.Languages;

namespace TalteVan.Forms
{
    /// <summary>
    /// Asks whether a selected dimension is driven by the sheet or only read into it. Read
    /// SelectedOption after the dialog closes; it stays None unless OK was clicked.
    /// </summary>
    public class DimensionOptionsDialog : Form
    {
        internal readonly RadioButton rbControlDimension = new RadioButton { Name = "rbControlDimension", Checked = true, Location = new Point(16, 16), Size = new Size(400, 60) };
        internal readonly RadioButton rbReadDimension = new RadioButton { Name = "rbReadDimension", Location = new Point(16, 86), Size = new Size(400, 60) };
        internal readonly Button btnOK = new Button { Name = "btnOK", Text = "Ok", Location = new Point(16, 160), Size = new Size(115, 32) };
        internal readonly Button btnCancel = new Button { Name = "btnCancel", DialogResult = DialogResult.Cancel, Location = new Point(301, 160), Size = new Size(115, 32) };
        private DimensionOptionsEnum _selectedOption = DimensionOptionsEnum.None;

        public DimensionOptionsEnum SelectedOption { get { return _selectedOption; } }

        public DimensionOptionsDialog()
        {
            Name = "DimensionOptionsDialog";
            Text = Language.Dlg_DimensionOptions_Header;
            rbControlDimension.Text = Language.Dlg_DimensionOptions_rbControlDimension;
            rbReadDimension.Text = Language.Dlg_DimensionOptions_rbReadDimension;
            btnCancel.Text = Language.Dlg_AssemblyOptions_btnCancel;
            ClientSize = new Size(432, 208);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            TopMost = true;
            AcceptButton = btnOK;
            CancelButton = btnCancel;
            Controls.AddRange(new Control[] { rbControlDimension, rbReadDimension, btnOK, btnCancel });
            btnOK.Click += btnOK_Click;
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            _selectedOption = rbReadDimension.Checked ? DimensionOptionsEnum.ReadDimension : DimensionOptionsEnum.ControlDimension;
            DialogResult = DialogResult.OK;
        }
    }
}
