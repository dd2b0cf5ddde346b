/*
 * Shows a modal DialogInput with a title, info text, starting text and an optional name blacklist.
 * It returns the user's text together with a flag saying whether the dialog was cancelled.
 */
using System.Collections.Generic;
using System.Windows.Forms;

namespace TalteVan
{
    public class SolrotiaInputBox
    {
        public SolrotiaInputBox()
        {
        }

        /// <summary>
        /// Displays an InputBox with a blacklist
        /// </summary>
        public static SolrotiaInputBoxResult Show(string title, string info, string input, List<string> blacklist = null)
        {
            var box = new DialogInput(title, info, input, blacklist);
            // Only DialogResult.Cancel sets the flag; any other result, such as OK, counts as
            // accepted.
            if (box.ShowDialog() == DialogResult.Cancel)
            {
                // The typed text is returned even on cancel.
                return new SolrotiaInputBoxResult(true, box.Input);
            }
            else
            {
                return new SolrotiaInputBoxResult(false, box.Input);
            }
        }

        public class SolrotiaInputBoxResult
        {
            public bool Cancel = false;
            public string Input = "";

            internal SolrotiaInputBoxResult(bool cancel, string input)
            {
                Cancel = cancel;
                Input = input;
            }
        }
    }
}
