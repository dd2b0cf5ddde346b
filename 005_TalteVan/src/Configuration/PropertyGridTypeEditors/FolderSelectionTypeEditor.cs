/*
 * Folder counterpart of FileSelectionTypeEditor: edits a string property through a modal
 * FolderBrowserDialog and hands the chosen folder path back to the property grid.
 */
using System;
using System.Configuration;
using System.IO;
using System.Windows.Forms;

using System.Drawing.Design;
using System.Windows.Forms.Design;

using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;
using TalteVan.My.Resources.Languages;

namespace TalteVan.Configuration.PropertyGridTypeEditors {
    public class FolderSelectionTypeEditor : UITypeEditor {
        public FolderSelectionTypeEditor() {
        }
        public override System.Drawing.Design.UITypeEditorEditStyle GetEditStyle(System.ComponentModel.ITypeDescriptorContext context) {
            // The modal style, and with it the dialog button, applies only when the grid has an
            // object to edit; otherwise the base style is used.
            if (context == null || context.Instance == null)
                return base.GetEditStyle(context);
            return System.Drawing.Design.UITypeEditorEditStyle.Modal;
        }
        public override object EditValue(System.ComponentModel.ITypeDescriptorContext context, IServiceProvider provider, object value) {
            // Without a context, an instance or a service provider, the value comes back unchanged
            // and no dialog opens.
            if (context == null || context.Instance == null || provider == null)
                return value;

            try {
                var svc = (IWindowsFormsEditorService)provider.GetService(typeof(IWindowsFormsEditorService));
                var dialog = new FolderBrowserDialog();
                dialog.Description = Language.Dlg_SettingsEditor_FolderSelection_Description;
                var valueStr = (String)value;
                // A path to a missing folder is dropped before it would be preselected, so
                // cancelling then returns null rather than the old string; an existing folder
                // survives a cancel unchanged.
                if (!System.IO.Directory.Exists(valueStr)) {
                    valueStr = null;
                }
                dialog.SelectedPath = valueStr;
                using (dialog) {
                    if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK) {
                        valueStr = dialog.SelectedPath;
                    }
                }
                return valueStr;
            } finally {
            }
        }

    }
}
