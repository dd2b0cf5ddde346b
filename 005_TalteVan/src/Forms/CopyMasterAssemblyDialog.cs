/*
 * Collects a target file path and an optional new master sheet name, then passes them to
 * MacroSheetMain.CopyMasterAssembly. The "..." button opens a save dialog preset from the active
 * model document and writes the chosen path into the read-only path box. Copy first saves the
 * admin workbook according to MacroSheetSaver's save info. It then copies only when a path is set
 * and either the checkbox is checked or a new name was typed; otherwise the dialog stays open. The
 * checkbox switches the name box on and off.
 */
using System;
using System.IO;
using System.Windows.Forms;
using TalteVan.MacroSheet;
using TalteVan.MacroSheet.Enums;
using TalteVan.MacroSheet.IO;
using TalteVan.My;
using TalteVan.My.Resources.Languages;
using SolidWorks.Interop.sldworks;
using SolidWorks.Interop.swconst;
using SpreadsheetGear.Windows.Forms;

namespace TalteVan.Forms
{
    public partial class CopyMasterAssemblyDialog
    {
        public CopyMasterAssemblyDialog()
        {
            this.InitializeComponent();
            this.Text                                   = Language.Dlg_ExcelAdmin_miCopyMasterAssembly;
            this.lblPathMasterAssembly.Text             = Language.Dlg_CopyMasterAssemblyDialog_lblPathMasterAssembly;
            this.lblNewMasterSheetName.Text             = Language.Dlg_CopyMasterAssemblyDialog_lblNewMasterSheetName;
            this.cbxMasterSheetNameStaysTheSame.Text    = Language.Dlg_CopyMasterAssemblyDialog_cbxMasterSheetNameStaysTheSame;
            this.btnCancel.Text                         = Language.Dlg_AssemblyOptions_btnCancel;
            this.btnCopy.Text                           = Language.Dlg_CopyMasterAssemblyDialog_Copy;
            lblMacroSheetWillBeSavedOnCopyInfo.Text     = Language.Dlg_CopyMasterAssemblyDialog_lblMacroSheetWillBeSavedOnCopyInfo;
        }

        private static SaveFileDialog CreateMasterAssemblyFileSaveDialog()
        {
            var saveFileDialog = new SaveFileDialog
                                     {
                AddExtension    = true, 
                OverwritePrompt = true, 
                Title           = Language.Info_CopyMasterAssembly, 
                Filter          = Language.FileFilter_Model
            };

            // GetType returns the document type as an int. Only parts and assemblies get a default
            // extension and filter index; any other type keeps the dialog's defaults.
            switch (((IModelDoc2)MacroSheetMain.GetInstance().GetActiveModelDoc()).GetType())
            {
                case (int)swDocumentTypes_e.swDocPART:
                    saveFileDialog.DefaultExt = "sldprt";
                    saveFileDialog.FilterIndex = 2;
                    break;
                case (int)swDocumentTypes_e.swDocASSEMBLY:
                    saveFileDialog.DefaultExt = "sldasm";
                    saveFileDialog.FilterIndex = 1;
                    break;
            }

            // The file name is preset to the active document's name without folder or extension,
            // e.g. C:\x\Frame.SLDASM gives Frame, and AddExtension appends DefaultExt when the
            // user keeps it.
            saveFileDialog.FileName = Path.GetFileNameWithoutExtension(MacroSheetMain.GetInstance().GetActiveModelDoc().GetPathName());

            return saveFileDialog;
        }

        private void btnSelectMasterAssemblyPath_Click(object sender, EventArgs e)
        {
            SaveFileDialog saveFileDialog = CreateMasterAssemblyFileSaveDialog();

            // The path only changes on OK, so cancelling the save dialog keeps the previously
            // chosen path.
            if (saveFileDialog.ShowDialog() == DialogResult.OK)
            {
                this.tbxPathOfMasterAssembly.Text = saveFileDialog.FileName;
            }
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        private void btnCopy_Click(object sender, EventArgs e)
        {
            WorkbookView adminWb = MacroSheetMain.GetInstance().AdminUi.AdminWb;
            // Saving runs before the input check below, so the workbook is saved even when the
            // copy is then skipped for a missing path or name.
            switch (MacroSheetSaver.GetMacroSheetSaveInfo(adminWb))
            {
                case MacroSheetSaveInfo.SaveMacroSheetCentral:
                    MacroSheetSaver.Save(adminWb);
                    break;
                case MacroSheetSaveInfo.HasToSaveAsNewMasterSheet:
                    MacroSheetSaver.SaveAsNewMaster(adminWb);
                    break;
                // Answering No skips the save, but the copy still goes ahead.
                case MacroSheetSaveInfo.MacroSheetWasModified:
                    if (
                        MessageBox.Show(
                            Language.Warning_SavingJustInMasterAssembly, 
                            Language.Warning_SavingJustInMasterAssembly_Header, 
                            MessageBoxButtons.YesNo, 
                            MessageBoxIcon.Warning) == DialogResult.Yes)
                    {
                        MacroSheetSaver.Save(MacroSheetMain.GetInstance().AdminUi.AdminWb);
                    }

                    break;
            }

            // Example: path set, checkbox unchecked, name empty makes the inner term true, its
            // negation false, and nothing further happens. The non-short-circuit & is harmless
            // here because both sides are plain bools.
            if (this.tbxPathOfMasterAssembly.Text.Length != 0 && 
                !(!this.cbxMasterSheetNameStaysTheSame.Checked & this.tbxNewMasterSheetName.Text.Length == 0))
            {
                // Enabled is kept equal to !Checked by the CheckedChanged handler and by the
                // designer's initial state (checked, disabled). An unchecked box passes the typed
                // name; a checked box passes an empty string.
                if (this.tbxNewMasterSheetName.Enabled)
                {
                    MacroSheetMain.GetInstance().CopyMasterAssembly(
                        this.tbxPathOfMasterAssembly.Text, this.tbxNewMasterSheetName.Text);
                }
                else
                {
                    MacroSheetMain.GetInstance().CopyMasterAssembly(this.tbxPathOfMasterAssembly.Text, string.Empty);
                }

                // OK lets a ShowDialog caller tell that a copy was started.
                this.DialogResult = DialogResult.OK;
                this.Close();
            }
        }

        private void cbxMasterSheetNameStaysTheSame_CheckedChanged(object sender, EventArgs e)
        {
            var checkBox = (CheckBox)sender;
            // The name box is editable only when the sheet name should differ from the model name.
            this.tbxNewMasterSheetName.Enabled = !checkBox.Checked;
        }
    }
}
