/*
 * Wraps the standard open and save file dialogs. Each method presets the starting folder, default
 * extension, filter and file name, then shows the dialog modally. Only when the user confirms with
 * OK does it write the chosen path back into the ref argument and return true; cancelling leaves
 * the argument unchanged and returns false.
 */
using System.Windows.Forms;

namespace Sysatro.Dialogs
{
    public static class FileBox
    {
        public static bool OpenFile(ref string file, string path, string ext, string filter)
        {
            OpenFileDialog fb = new OpenFileDialog();
            fb.InitialDirectory = path;
            fb.DefaultExt = ext;
            fb.Filter = filter;
            fb.CheckFileExists = true;
            fb.FileName = file;

            if (fb.ShowDialog() == DialogResult.OK)
            {
                file = fb.FileName;
                return true;
            }
            return false;
        }

        public static bool SaveFile(ref string file, string path, string ext, string filter, bool prompt = true)
        {
            SaveFileDialog fb = new SaveFileDialog();
            fb.InitialDirectory = path;
            fb.DefaultExt = ext;
            fb.Filter = filter;
            fb.CheckPathExists = true;
            fb.OverwritePrompt = prompt;
            fb.FileName = file;

            if (fb.ShowDialog() == DialogResult.OK)
            {
                file = fb.FileName;
                return true;
            }
            return false;
        }
    }
}
