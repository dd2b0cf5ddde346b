/*
 * Property grid editor that edits a string path, such as LocalSettings.GlobalSettingsPath, through
 * a modal file-open dialog that only accepts existing files, and returns the chosen path.
 */
using System;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;
using TalteVan.My.Resources.Languages;

namespace TalteVan.Configuration.PropertyGridTypeEditors
{
	
	public class FileSelectionTypeEditor : UITypeEditor
	{
		public FileSelectionTypeEditor()
		{
		}
		
		public override UITypeEditorEditStyle GetEditStyle(System.ComponentModel.ITypeDescriptorContext context)
		{
			// Without an object being edited, the base style applies and no dialog button is
			// shown.
			if ((context == null) || (context.Instance == null))
				return base.GetEditStyle(context);
			return UITypeEditorEditStyle.Modal;
		}
		public override object EditValue(System.ComponentModel.ITypeDescriptorContext context, IServiceProvider provider, object value)
		{

			if ((context == null) || (context.Instance == null) || (provider == null))
				return value;

			try
			{
				var svc = (IWindowsFormsEditorService) provider.GetService(typeof(IWindowsFormsEditorService));

                var dialog = new OpenFileDialog() {
                    Title = Language.GlobalSettings,
                    Filter = Language.FileSelectionTypeEditor_EditValue_Filter ,
                    CheckFileExists = true
                };

                var valueStr = (string)value;
                // A current value that names no existing file is cleared so the dialog starts
                // empty; if the user then cancels, null is returned, which the GlobalSettingsPath
                // setter ignores because no such file exists.
                if (!System.IO.File.Exists(valueStr))
                {
                    valueStr = null;
                }
                dialog.FileName = valueStr;
			    using (dialog)
				{
					if (dialog.ShowDialog() == DialogResult.OK)
					{
						valueStr = dialog.FileName;
					}
				}
			    return valueStr;
			}
			finally
			{
			}
		}
	}
}
