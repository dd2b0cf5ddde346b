/*
 * Turns cells into in-sheet controls by their font and content. A Wingdings cell holding one of
 * two characters is a checkbox, and one holding 'n' or 'o' is a color picker whose color is the
 * font color. A cell with list validation is a list box. Add methods format a cell, Set and Get
 * write and read its state, Is methods detect its kind, and Click toggles it or opens a color
 * dialog. Other helpers build numeric and list validation, cycle list entries, add comments and
 * copy cells to and from lists.
 */
using SpreadsheetGear;
using SpreadsheetGear.Windows.Forms;
using SpreadsheetGear.Drawing;
using System;
using System.Linq;
using System.Drawing;
using System.Collections.Generic;
using System.Windows.Forms;

namespace Sysatro.Dorvoza.PluLib {
    public static class SpecialCells {
        //CheckBox
        public static void ToggleCheckBox(IRange cell) {
            // Any value other than the true character reads as unchecked, so toggling such a cell
            // makes it checked.
            SetCheckBox(!GetCheckBox(cell), cell);
        }
        public static void SetCheckBox(bool value, IRange cell) {
            // 'þ' has code 254 and '¨' has code 168, the values that GetCheckBox and IsCheckBox
            // compare against.
            char ch=(value ? 'þ' : '¨');
            cell.Value = ch.ToString();
        }
        //ColorPicker
        public static void SetColorPicker(int color, IRange cell) {
            // Masking drops the alpha byte, so an ARGB value from ColorDialog still equals
            // 0xffffff for white. White is stored as 'o' with a black font; any other color is
            // stored as 'n' drawn in that color.
            color &= 0xffffff;
            char ch = (color == 0xffffff ? 'o' : 'n');
            cell.Value = ch.ToString();
            var clr = System.Drawing.Color.FromArgb(color);
            // After masking, FromArgb(int) gives alpha 0, so alpha is set to 255 before the color
            // is converted.
            clr = System.Drawing.Color.FromArgb(255, clr);
            SpreadsheetGear.Color xlr = SpreadsheetGear.Drawing.Color.GetSpreadsheetGearColor(clr);
            if (color == 0xffffff)
                cell.Font.Color = Colors.Black;
            else
                cell.Font.Color = xlr;
        }
        //Misc
        public static bool GetCheckBox(IRange cell) {
            if (cell.Value == null)
                return false;
            // Only the first character is compared, against 254, the code SetCheckBox writes for
            // true.
            return cell.Value.ToString()[0]==254;
        }
        public static int GetColorPicker(IRange cell) {
            // A picker not marked 'o' keeps its color in the font, where SetColorPicker put it.
            if (cell.Value == null || cell.Value.ToString()[0] == 'o')
                return 0xffffff;
            return cell.Font.Color.ToArgb();
        }
        public static bool IsCheckBox(IRange cell) {
            // Both the font name, compared case-insensitively, and the first character must match;
            // a null cell or value never counts.
            if (cell!=null && cell.Value!=null && cell.Font.Name.ToLower()=="wingdings")
                if (cell.Value.ToString()[0] == 168 || cell.Value.ToString()[0] == 254)
                    return true;
            return false;
        }
        public static bool IsColorPicker(IRange cell) {
            if (cell!=null && cell.Value!=null && cell.Font.Name.ToLower()=="wingdings")
                if (cell.Value.ToString()[0] == 'n' || cell.Value.ToString()[0] == 'o')
                    return true;
            return false;
        }
        public static bool IsSpecialCell(IRange cell) {
            return IsCheckBox(cell) || IsColorPicker(cell);
        }
        public static bool IsListBox(IRange cell) {
            return cell.HasValidation && cell.Validation.Type == ValidationType.List;
        }
        public static bool AutoListBox(WorkbookView view, IRange cell, string entry) {
            // Entries are split on the workbook culture's list separator, the same one AddListbox
            // joins with.
            char[] list = cell.WorkbookSet.Culture.TextInfo.ListSeparator.ToCharArray();
            string[] texts = cell.Validation.Formula1.Split(list);
            // Case-insensitive prefix matches win over substring matches. With entries
            // "Red,Green,Orange", the entry "re" picks Red by prefix, while "an" has no prefix
            // match and finds Orange by substring.
            string[] matches = texts.Where(it => it.ToLower().StartsWith(entry.ToLower())).ToArray();
            // An empty entry never matches, so the cell is left as it is and false is returned.
            if (matches.Length > 0 && entry!="") {
                cell.UndoValue(view, matches[0]);
                return true;
            }
            matches = texts.Where(it => it.ToLower().Contains(entry.ToLower())).ToArray();
            if (matches.Length > 0 && entry != "") {
                cell.UndoValue(view, matches[0]);
                return true;
            }
            return false;
        }
        //Specialization
        public static void AddCheckBox(IRange r, bool value, bool align=true) {
            // Row height is read before the font change and restored afterwards, so the row keeps
            // its former height.
            double rh = r.RowHeight;
            r.Font.Name = "Wingdings";
            r.Font.Size = 14;
            r.Font.Bold = true;
            r.RowHeight = rh;
            if (align) {
                r.HorizontalAlignment = HAlign.Center;
                r.VerticalAlignment = VAlign.Center;
            }
            SpecialCells.SetCheckBox(value, r);
        }
        public static void AddColorPicker(IRange r, int color, bool align=true) {
            double rh = r.RowHeight;
            r.Font.Name = "Wingdings";
            r.Font.Size = 14;
            r.RowHeight = rh;
            if (align) {
                r.HorizontalAlignment = HAlign.Center;
                r.VerticalAlignment = VAlign.Center;
            }
            SpecialCells.SetColorPicker(color, r);
        }
        //Manipulation
        public static void RemoveSpecialCells(IRange defRange) {
            // Every cell in the sheet's used range is visited, not just defRange; defRange only
            // supplies the replacement value and formatting.
            IRange range = defRange.Worksheet.UsedRange;
            for (int i = 0; i < range.AreaCount; i++) {
                IRange area = (IRange)range.Areas[i];
                for (int r = 0; r < area.RowCount; r++)
                    for (int c = 0; c < area.ColumnCount; c++) {
                        IRange cell = area.Cells[r, c];
                        RemoveSpecialCell(defRange, cell);
                    }
            }
        }
        public static void RemoveSpecialCell(IRange defRange, IRange cell) {
            // Any Wingdings cell is reset, whether or not it holds a checkbox or picker character.
            if (cell.Font.Name.ToLower()=="wingdings") {
                cell.Value = defRange.Value;
                cell.Font.Name = defRange.Font.Name;
                cell.Font.Size = defRange.Font.Size;
                cell.HorizontalAlignment = defRange.HorizontalAlignment;
                cell.VerticalAlignment = defRange.VerticalAlignment;
            }
        }
        public static void Click(IRange cell) {
            // Protection is lifted for the edit, and its earlier state is put back afterwards.
            bool prot = cell.Worksheet.ProtectContents;
        	cell.Worksheet.ProtectContents = false;
            if (IsColorPicker(cell)) {
                ColorDialog cd = new ColorDialog();
                if (cd.ShowDialog() == DialogResult.OK)
                    SetColorPicker(cd.Color.ToArgb(), cell);
            }
            else if (IsCheckBox(cell)) {
                ToggleCheckBox(cell);
            }
        	cell.Worksheet.ProtectContents = prot;
        }
        public static IRange UsedRange(IRange r) {
            // Shifts the used range down by r.Row rows; with the used range starting at row 0 and
            // r.Row equal to 3, the result starts at row 3.
            return r.Worksheet.UsedRange.Offset(r.Row, 0);
        }
        public static void AddComment(IRange range, string text, double fw=1, double fh=1) {
            // Existing comments are always cleared, so empty text leaves the range with no
            // comment. fw and fh scale the default size, so fw=2 doubles the width.
            range.ClearComments();
            if (text != "") {
                range.AddComment(text);
                range.Comment.Shape.TextFrame.Characters.Font.Bold = false;
                range.Comment.Shape.Width *= fw;
                range.Comment.Shape.Height *= fh;
            }
        }
        public static void AddNumeric(IRange range, bool logdist = false, double min = -1e100, double max = 1e100) {
            // logdist forces the lower bound to 0, and both bounds are clamped to ±1e9, so the
            // defaults become -1e9 to 1e9. Any earlier validation is replaced, and error alerts
            // are turned off.
            if (logdist) min = 0;
            if (range.HasValidation) range.Validation.Delete();
            min = min < -1e9 ? -1e9 : min;
            max = max > 1e9 ? 1e9 : max;
            range.Validation.Add(ValidationType.Decimal, ValidationAlertStyle.Stop, ValidationOperator.Between, min.ToString(), max.ToString());
            range.Validation.ShowError = false;
        }
        public static void AddListbox(IRange range, List<string> items, string addr="", bool? ignoreblank = null) {
            IWorkbook book=range.Worksheet.Workbook;
            string separator = book.WorkbookSet.Culture.TextInfo.ListSeparator;
            string texts = "";
            if (addr=="") {
                texts = string.Join(separator, items);
                // An inline list is cut at 255 characters, which can split the last entry.
                if (texts.Length>255) texts = texts.Substring(0, 255);
            }
            else {
                // With addr set, items are written down a column from addr on a sheet named Tmp,
                // and the validation refers to them by OFFSET. For example, addr "A1", three items
                // and separator ',' give "=OFFSET(Tmp!A1,0,0,3,1)".
                IWorksheet tmp = book.Worksheets["Tmp"];
                int index = 0; foreach (string item in items)
                    tmp.Range[addr].Offset(index++, 0).Value = item;
                texts = "=OFFSET(Tmp!" + addr + separator + "0" + separator + "0" + separator + items.Count.ToString() + separator + "1)";
            }
            bool sim = false;
            bool she = false;
            // A null ignoreblank keeps the existing IgnoreBlank setting. The input-message and
            // error flags carry over from the old validation, or stay false when there was none.
            bool igb = (ignoreblank != null) && (ignoreblank.Value);
            if (range.HasValidation) {
                sim = range.Validation.ShowInputMessage;
                she = range.Validation.ShowError;
                if (ignoreblank == null)
                    igb = range.Validation.IgnoreBlank;
                range.Validation.Delete();
            }
            range.Validation.Add(ValidationType.List, ValidationAlertStyle.Stop, ValidationOperator.Between, texts, "");
            range.Validation.ShowInputMessage = sim;
            range.Validation.ShowError = she;
            range.Validation.IgnoreBlank = igb;
        }

        public static string CycleListBox(IRange cell) {
            var addr = cell.Validation.Formula1;
            // Lists stored on the Tmp sheet through OFFSET are cycled by searching that range;
            // inline lists go through ListBoxEntries.
            if (addr.Contains("=OFFSET")) {
                int n = 0;
                // The OFFSET formula is split on the list separator, so part 0 is the start cell and part 3
                // the row count.
                var par = addr.Split('(')[1].Split(cell.WorkbookSet.Culture.TextInfo.ListSeparator.ToCharArray());
                var tmp = cell.Worksheet.EvaluateRange(par[0]);
                if (int.TryParse(par[3], out n)) {
                    // The search finds the row holding the current text as a partial match and
                    // returns the next row's text. It wraps to the first item once the match is at
                    // offset n-1 or beyond, so with n=3 a match at offset 2 returns the first
                    // item.
                    var row = tmp.Range[0, 0, n , 0].Find(cell.Text, null, FindLookIn.Values, LookAt.Part, SearchOrder.ByRows, SearchDirection.Next, false);
                    if (row!=null) 
                        return (row.Row - tmp.Row) < (n-1) ? row.Range[1,0].Text : tmp.Range[0,0].Text;
                }
                // If there is no match or the count can't be parsed, the text is returned
                // unchanged.
                return cell.Text;
            }
            else
                return CycleListBox(cell.Text, ListBoxEntries(cell));
        }
        public static string CycleListBox(string text, List<string> list) {
            // Text not in the list gives -1, which becomes 0, so the first entry is returned; the
            // last entry wraps to the first.
            int ind = list.IndexOf(text);
            ind++;if (ind >= list.Count) ind = 0;
            return list[ind];
        }
        public static List<string> ListBoxEntries(IRange cell) {
            var addr = cell.Validation.Formula1;
            var separ = cell.WorkbookSet.Culture.TextInfo.ListSeparator.ToCharArray();
            // Formula1 is split as it stands, so an inline list yields one entry per
            // separator-delimited part.
            return addr.Split(separ).ToList();
        }
        public static void ReadVector<T>(IRange area, List<T> data) {
            data.Clear();
            // Reads in column-major order, down each column before the next, and skips cells with
            // empty text. The boxed value is unboxed directly to T, so T must be the stored
            // value's exact type.
            for (int cs = 0; cs < area.ColumnCount; cs++)
                for (int r = 0; r < area.RowCount; r++)
                    if (!string.IsNullOrEmpty(area.Cells[r, cs].Text))
                        data.Add((T)area.Cells[r, cs].Value);
        }
        public static void WriteVector<T>(IRange area, List<T> data) {
            int i = 0;
            // Writes in the same column-major order. Each cell is cleared first, so cells beyond
            // the data end up empty, and data beyond the area's cell count is ignored.
            for (int c = 0; c < area.ColumnCount; c++)
                for (int r = 0; r < area.RowCount; r++) {
                    area.Cells[r, c].Value = null;
                    if (i < data.Count)
                        area.Cells[r, c].Value = data[i++];
                }
        }
    }
}
