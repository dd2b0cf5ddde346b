/*
 * Builds a dialog whose two property grids edit the local and global settings objects of the
 * MacroSheetMain singleton directly, so each edit reaches those objects at once. The save button
 * and the FormClosed handler share the _saved flag. The click sets it before calling Close, so the
 * handler that runs on closing knows whether to call Cancel on both objects.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using TalteVan.MacroSheet;
using TalteVan.My.Resources.Languages;

namespace TalteVan.Forms
{
    /// <summary>
    /// Edits the local and the global settings in two property grids. Save writes both config
    /// files; closing without saving reloads them, so unsaved changes are dropped.
    /// </summary>
    public class SettingsEditor : Form
    {
        internal readonly PropertyGrid pgLocalSettings = new PropertyGrid { Dock = DockStyle.Fill, Name = "pgLocalSettings" };
        internal readonly PropertyGrid pgGlobalSettings = new PropertyGrid { Dock = DockStyle.Fill, Name = "pgGlobalSettings" };
        internal readonly Button btnSaveSettings = new Button { Dock = DockStyle.Bottom, Height = 30, Name = "btnSaveSettings" };
        /// <summary>
        /// Set only by the save button, just before it closes the form. Read by the FormClosed
        /// handler, which cancels the edits while it is false.
        /// </summary>
        private bool _saved;

        public SettingsEditor()
        {
            var settings = MacroSheetMain.GetInstance().Settings;
            Name = "SettingsEditor";
            Text = Language.Dlg_SettingsEditor_Header;
            ClientSize = new Size(600, 560);
            StartPosition = FormStartPosition.CenterParent;

            var lblInfo = new Label { Dock = DockStyle.Top, Height = 40, Text = Language.Dlg_SettingsEditor_lblInfo };
            var split = new SplitContainer { Dock = DockStyle.Fill, Orientation = Orientation.Horizontal };
            pgLocalSettings.SelectedObject = settings.LocalSettings;
            pgGlobalSettings.SelectedObject = settings.GlobalSettings;
            split.Panel1.Controls.Add(pgLocalSettings);
            split.Panel2.Controls.Add(pgGlobalSettings);
            btnSaveSettings.Text = Language.Dlg_SettingsEditor_btnSaveSettings;
            btnSaveSettings.Click += btnSaveSettings_Click;

            // The Fill control is added first because docking lays out controls from the last
            // added back. The button and label therefore claim the bottom and top strips before
            // the split takes the space that is left.
            Controls.Add(split);
            Controls.Add(lblInfo);
            Controls.Add(btnSaveSettings);
            FormClosed += SettingsEditor_FormClosed;
        }

        private void btnSaveSettings_Click(object sender, EventArgs e)
        {
            var settings = MacroSheetMain.GetInstance().Settings;
            settings.LocalSettings.Save();
            settings.GlobalSettings.Save();
            // Set before Close, because Close raises FormClosed and the handler checks this flag.
            _saved = true;
            Close();
        }

        private void SettingsEditor_FormClosed(object sender, FormClosedEventArgs e)
        {
            // Any close other than the save button, such as from the title bar, leaves the flag
            // false.
            if (!_saved)
            {
                var settings = MacroSheetMain.GetInstance().Settings;
                settings.LocalSettings.Cancel();
                settings.GlobalSettings.Cancel();
            }
        }
    }
}
