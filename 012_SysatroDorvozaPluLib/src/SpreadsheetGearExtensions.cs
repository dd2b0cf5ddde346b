using SpreadsheetGear;
using SpreadsheetGear.Windows.Forms;
using SpreadsheetGear.Commands.CommandRange;
using System.Windows.Forms;
using System;

namespace Sysatro.Dorvoza.PluLib
{
    public static class SpreadsheetGearExtensions
    {
        /// <summary>
        /// Used by undo to handle blank and merged range values
        /// </summary>
        /// <param name="range">range to restore</param>
        /// <param name="v">view whose command manager and culture are used</param>
        /// <param name="value">value to restore, null clears the range</param>
        public static void UndoValue(this IRange range, WorkbookView v, object value)
        {
            // Merged ranges take the value directly, since pasting into part of a merge is not
            // used.
            if (range.MergeCells)
            {
                range.Value = value;
                return;
            }
            // Null clears through a command so the change goes through the view's command manager.
            if (value == null)
            {
                ClearContents c = new ClearContents(range);
                v.ActiveCommandManager.Execute(c);
            }
            else
            {
                IConvertible cv = value as IConvertible;
                // The value is written as culture text so the paste parses it back in the
                // workbook's own culture; a value that is not IConvertible throws here.
                Clipboard.SetText(cv.ToString(v.ActiveWorkbookSet.Culture));
                Clipboard.SetText(cv.ToString(v.ActiveWorkbookSet.Culture));
                v.Paste();
            }
        }

        /// <summary>
        /// Gets local workbook range name or empty string
        /// </summary>
        /// <param name="range">range whose name is read</param>
        /// <returns></returns>
        public static string LocalName(this IRange range)
        {
            // Returns the part after "!" for sheet-scoped names, e.g. "Sheet1!Total" gives
            // "Total"; an unnamed range gives an empty string.
            string s = range.Name == null ? "" : range.Name.Name;

            if (s.Contains("!"))
                s = s.Split('!')[1];

            return s;
        }

    }
}
