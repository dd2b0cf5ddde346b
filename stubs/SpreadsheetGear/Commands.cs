// Stand-in for the spreadsheet library's engine (absent from the commit): commands and the command
// manager that runs them (copy, paste, paste special, clear contents). Commands honour sheet
// protection: they refuse to change locked cells of a protected worksheet.
namespace SpreadsheetGear.Commands
{
    using System;
    using System.Linq;

    /// <summary>An undoable user action, run by a CommandManager.</summary>
    public abstract class Command
    {
        protected abstract bool Execute();

        internal bool Run()
        {
            return Execute();
        }

        /// <summary>Throws when the range holds a locked cell of a protected worksheet.</summary>
        internal static void CheckUnlocked(IRange range)
        {
            var target = (Range)range;
            if (!target.Sheet.ProtectContents)
                return;
            foreach (IRange cell in target.Cells)
                if (cell.Locked)
                    throw new InvalidOperationException("The cell or chart you are trying to change is protected and therefore read-only.");
        }
    }

    /// <summary>Runs commands for the views of a workbook set; creating one makes it the set's command manager.</summary>
    public class CommandManager
    {
        private readonly IWorkbookSet _workbookSet;

        public CommandManager(IWorkbookSet workbookSet)
        {
            _workbookSet = workbookSet;
            ((WorkbookSet)workbookSet).CommandManager = this;
        }

        public IWorkbookSet WorkbookSet { get { return _workbookSet; } }

        /// <summary>The command that a view's Paste runs: the clipboard, with its formats.</summary>
        public virtual Command CreateCommandPaste(IRange range)
        {
            return new CommandRange.PasteSpecial(range, PasteType.All, PasteOperation.None, false, false);
        }

        public bool Execute(Command command)
        {
            _workbookSet.GetLock();
            try
            {
                return command.Run();
            }
            finally
            {
                _workbookSet.ReleaseLock();
            }
        }
    }
}

namespace SpreadsheetGear.Commands.CommandRange
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text;

    /// <summary>What the last Copy put on the clipboard, so that a paste can take cells rather than text.</summary>
    internal static class ClipboardState
    {
        internal static IRange Source;
        internal static string Text;

        internal static void SetText(string text)
        {
            Text = text;
            try
            {
                System.Windows.Forms.Clipboard.SetText(text.Length == 0 ? " " : text);
            }
            catch (Exception)
            {
                // No clipboard (no display, or another thread owns it): the copy stays in process.
            }
        }

        internal static string GetText()
        {
            try
            {
                if (System.Windows.Forms.Clipboard.ContainsText())
                    return System.Windows.Forms.Clipboard.GetText();
            }
            catch (Exception)
            {
            }
            return Text;
        }
    }

    public class Copy : Command
    {
        private readonly IRange _range;

        public Copy(IRange range)
        {
            _range = range;
        }

        protected override bool Execute()
        {
            var text = new StringBuilder();
            for (int r = 0; r < _range.RowCount; r++)
            {
                if (r > 0)
                    text.Append("\r\n");
                for (int c = 0; c < _range.ColumnCount; c++)
                {
                    if (c > 0)
                        text.Append('\t');
                    text.Append(_range[r, c].Text);
                }
            }
            ClipboardState.Source = _range;
            ClipboardState.SetText(text.ToString());
            return true;
        }
    }

    public class PasteSpecial : Command
    {
        private readonly IRange _range;
        private readonly PasteType _pasteType;
        private readonly PasteOperation _pasteOperation;
        private readonly bool _skipBlanks;
        private readonly bool _transpose;

        public PasteSpecial(IRange range, PasteType pasteType, PasteOperation pasteOperation, bool skipBlanks, bool transpose)
        {
            _range = range;
            _pasteType = pasteType;
            _pasteOperation = pasteOperation;
            _skipBlanks = skipBlanks;
            _transpose = transpose;
        }

        /// <summary>
        /// Pastes the cells of the last Copy while the clipboard still holds what it copied;
        /// otherwise the clipboard text, tab-separated columns on lines, entered as typed.
        /// </summary>
        protected override bool Execute()
        {
            string text = ClipboardState.GetText();
            if (text == null)
                return false;
            if (ClipboardState.Source != null && text == ClipboardState.Text && !ClipboardState.Source.IsDisposed)
            {
                IRange source = ClipboardState.Source;
                CheckUnlocked(_range[0, 0, (_transpose ? source.ColumnCount : source.RowCount) - 1, (_transpose ? source.RowCount : source.ColumnCount) - 1]);
                source.Copy(_range, _pasteType, _pasteOperation, _skipBlanks, _transpose);
                return true;
            }
            string[] lines = text.Replace("\r\n", "\n").TrimEnd('\n').Split('\n');
            var rows = lines.Select(l => l.Split('\t')).ToList();
            int width = rows.Max(r => r.Length);
            CheckUnlocked(_range[0, 0, (_transpose ? width : rows.Count) - 1, (_transpose ? rows.Count : width) - 1]);
            for (int r = 0; r < rows.Count; r++)
                for (int c = 0; c < rows[r].Length; c++)
                {
                    if (_skipBlanks && rows[r][c].Length == 0)
                        continue;
                    IRange cell = _transpose ? _range[c, r] : _range[r, c];
                    string entry = rows[r][c];
                    cell.Formula = _pasteType == PasteType.Values && entry.StartsWith("=") ? "'" + entry : entry;
                }
            return true;
        }
    }

    public class ClearContents : Command
    {
        private readonly IRange _range;

        public ClearContents(IRange range)
        {
            _range = range;
        }

        protected override bool Execute()
        {
            CheckUnlocked(_range);
            _range.ClearContents();
            return true;
        }
    }
}
