// Stand-in for the third-party on-screen keyboard control (KeyboardClassLibrary), which is not
// served: a plain grid of key buttons; each click raises UserKeyPressed with the key in the
// notation of SendKeys.Send.
using System;
using System.Drawing;
using System.Windows.Forms;

namespace KeyboardClassLibrary
{
    public enum BoW { icKeyboard }

    public delegate void KeyboardDelegate(object sender, KeyboardEventArgs e);

    public class KeyboardEventArgs : EventArgs
    {
        public KeyboardEventArgs(string keyboardKeyPressed) { KeyboardKeyPressed = keyboardKeyPressed; }

        /// <summary>The key as SendKeys.Send expects it, e.g. "a", "{+}" or "{ENTER}".</summary>
        public string KeyboardKeyPressed { get; private set; }
    }

    public class Keyboardcontrol : UserControl
    {
        static readonly string[] Rows = { "1234567890-=", "qwertyuiop()", "asdfghjkl;'", "zxcvbnm,./+" };

        public event KeyboardDelegate UserKeyPressed;

        public BoW KeyboardType { get; set; }

        public Keyboardcontrol()
        {
            var grid = new TableLayoutPanel { Dock = DockStyle.Fill, ColumnCount = 12, RowCount = Rows.Length + 1 };
            for (int c = 0; c < grid.ColumnCount; c++)
                grid.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100f / grid.ColumnCount));
            for (int r = 0; r < grid.RowCount; r++)
                grid.RowStyles.Add(new RowStyle(SizeType.Percent, 100f / grid.RowCount));
            for (int r = 0; r < Rows.Length; r++)
                for (int c = 0; c < Rows[r].Length; c++)
                    grid.Controls.Add(Key(Rows[r][c].ToString(), Escape(Rows[r][c])), c, r);
            grid.Controls.Add(Key("Tab", "{TAB}"), 0, Rows.Length);
            var space = Key("Space", " ");
            grid.Controls.Add(space, 1, Rows.Length);
            grid.SetColumnSpan(space, 7);
            grid.Controls.Add(Key("Back", "{BACKSPACE}"), 8, Rows.Length);
            var enter = Key("Enter", "{ENTER}");
            grid.Controls.Add(enter, 9, Rows.Length);
            grid.SetColumnSpan(enter, 3);
            Controls.Add(grid);
        }

        Button Key(string text, string keys)
        {
            var b = new Button { Text = text, Dock = DockStyle.Fill, TabStop = false, Margin = new Padding(1) };
            b.Click += (s, e) => UserKeyPressed?.Invoke(this, new KeyboardEventArgs(keys));
            return b;
        }

        /// <summary>Characters that SendKeys reads as commands are sent in braces.</summary>
        static string Escape(char ch)
        {
            return "+^%~(){}[]".IndexOf(ch) >= 0 ? "{" + ch + "}" : ch.ToString();
        }
    }
}
