using System;
using System.Drawing;
using System.Windows.Forms;
using TalteVan.Forms.DialogEnums;
using TalteVan.My.Resources.Languages;

namespace TalteVan.Forms
{
    /// <summary>
    /// Asks whether a selected feature folder's suppression is driven by the sheet or the folder
    /// marks the position of a library feature. SelectedOption stays None unless OK was clicked.
    /// </summary>
    public class FeatureFolderOptionsDialog : Form
    {
        internal readonly Label lblDifferentOptions = new Label { Location = new Point(16, 11), Size = new Size(400, 50) };
        internal readonly RadioButton rbControlFeatureFolder = new RadioButton { Name = "rbControlFeatureFolder", Checked = true, Location = new Point(16, 66), Size = new Size(400, 60) };
        internal readonly RadioButton rbUseAsLibFeatPos = new RadioButton { Name = "rbUseAsLibFeatPos", Location = new Point(16, 136), Size = new Size(400, 60) };
        internal readonly Button btnOK = new Button { Name = "btnOK", Text = "Ok", Location = new Point(16, 210), Size = new Size(115, 32) };
        internal readonly Button btnCancel = new Button { Name = "btnCancel", DialogResult = DialogResult.Cancel, Location = new Point(301, 210), Size = new Size(115, 32) };
        private FeatureFolderOptionsEnum _selectedOption = FeatureFolderOptionsEnum.None;

        public FeatureFolderOptionsEnum SelectedOption { get { return _selectedOption; } }

        public FeatureFolderOptionsDialog()
        {
            Name = "FeatureFolderOptionsDialog";
            Text = Language.Dlg_FeatureFolderOptions_Header;
            lblDifferentOptions.Text = Language.Dlg_FeatureFolderOptions_DifferentOptions;
            rbControlFeatureFolder.Text = Language.Dlg_FeatureFolderOptions_ControlFeatureFolder;
            rbUseAsLibFeatPos.Text = Language.Dlg_FeatureFolderOptions_UseAsLibFeatPos;
            btnCancel.Text = Language.Dlg_AssemblyOptions_btnCancel;
            ClientSize = new Size(432, 258);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            TopMost = true;
            AcceptButton = btnOK;
            CancelButton = btnCancel;
            Controls.AddRange(new Control[] { lblDifferentOptions, rbControlFeatureFolder, rbUseAsLibFeatPos, btnOK, btnCancel });
            btnOK.Click += btnOK_Click;
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            _selectedOption = rbUseAsLibFeatPos.Checked ? FeatureFolderOptionsEnum.SetAsLibraryFeaturePosition : FeatureFolderOptionsEnum.ControlFeatureFolderSuppression;
            DialogResult = DialogResult.OK;
        }
    }
}
