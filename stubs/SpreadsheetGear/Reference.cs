// Stand-in for the spreadsheet library's engine (absent from the commit): A1 and R1C1 cell
// addresses, their parsing and their text.
namespace SpreadsheetGear
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Text;
    using System.Text.RegularExpressions;

    /// <summary>A rectangle of cells, zero-based and inclusive.</summary>
    internal struct Area
    {
        internal int Row1, Col1, Row2, Col2;

        internal Area(int row1, int col1, int row2, int col2)
        {
            Row1 = Math.Min(row1, row2);
            Row2 = Math.Max(row1, row2);
            Col1 = Math.Min(col1, col2);
            Col2 = Math.Max(col1, col2);
        }

        internal int RowCount { get { return Row2 - Row1 + 1; } }

        internal int ColCount { get { return Col2 - Col1 + 1; } }

        internal bool Contains(int row, int col)
        {
            return row >= Row1 && row <= Row2 && col >= Col1 && col <= Col2;
        }

        internal bool Intersect(Area other, out Area result)
        {
            result = new Area(Math.Max(Row1, other.Row1), Math.Max(Col1, other.Col1), Math.Min(Row2, other.Row2), Math.Min(Col2, other.Col2));
            return Math.Max(Row1, other.Row1) <= Math.Min(Row2, other.Row2) && Math.Max(Col1, other.Col1) <= Math.Min(Col2, other.Col2);
        }
    }

    internal static class Reference
    {
        private static readonly Regex CellPattern = new Regex(@"^(\$?)([A-Za-z]{1,3})(\$?)(\d{1,7})$");
        private static readonly Regex ColumnPattern = new Regex(@"^(\$?)([A-Za-z]{1,3})$");
        private static readonly Regex RowPattern = new Regex(@"^(\$?)(\d{1,7})$");
        private static readonly Regex R1C1Token = new Regex(@"(?<![A-Za-z0-9_.!$])R(\[-?\d+\]|\d+)?C(\[-?\d+\]|\d+)?(?![A-Za-z0-9_(])", RegexOptions.IgnoreCase);

        internal static string ColumnName(int col)
        {
            var sb = new StringBuilder();
            for (int c = col + 1; c > 0; c = (c - 1) / 26)
                sb.Insert(0, (char)('A' + (c - 1) % 26));
            return sb.ToString();
        }

        private static int ColumnIndex(string letters)
        {
            int col = 0;
            foreach (char ch in letters.ToUpperInvariant())
                col = col * 26 + (ch - 'A' + 1);
            return col - 1;
        }

        /// <summary>Parses "A1", "$A$1:B2", "A:C" or "3:5" (no sheet, no name); false if it is none of these.</summary>
        internal static bool TryParseArea(string text, int maxRow, int maxCol, out Area area)
        {
            area = default(Area);
            string[] parts = text.Trim().Split(':');
            if (parts.Length == 1)
            {
                int row, col;
                if (!TryParseCell(parts[0], out row, out col))
                    return false;
                area = new Area(row, col, row, col);
                return true;
            }
            if (parts.Length != 2)
                return false;
            int r1, c1, r2, c2;
            if (TryParseCell(parts[0], out r1, out c1) && TryParseCell(parts[1], out r2, out c2))
            {
                area = new Area(r1, c1, r2, c2);
                return true;
            }
            Match m1 = ColumnPattern.Match(parts[0].Trim()), m2 = ColumnPattern.Match(parts[1].Trim());
            if (m1.Success && m2.Success)
            {
                area = new Area(0, ColumnIndex(m1.Groups[2].Value), maxRow, ColumnIndex(m2.Groups[2].Value));
                return true;
            }
            m1 = RowPattern.Match(parts[0].Trim());
            m2 = RowPattern.Match(parts[1].Trim());
            if (m1.Success && m2.Success)
            {
                area = new Area(int.Parse(m1.Groups[2].Value) - 1, 0, int.Parse(m2.Groups[2].Value) - 1, maxCol);
                return m1.Groups[2].Value != "0" && m2.Groups[2].Value != "0";
            }
            return false;
        }

        private static bool TryParseCell(string text, out int row, out int col)
        {
            row = col = -1;
            Match m = CellPattern.Match(text.Trim());
            if (!m.Success)
                return false;
            row = int.Parse(m.Groups[4].Value, CultureInfo.InvariantCulture) - 1;
            col = ColumnIndex(m.Groups[2].Value);
            return row >= 0;
        }

        /// <summary>Splits "Sheet1!A1" or "'My sheet'!A1" into sheet name (or null) and address.</summary>
        internal static string SplitSheet(string text, out string address)
        {
            int bang = text.LastIndexOf('!');
            if (bang < 0)
            {
                address = text;
                return null;
            }
            address = text.Substring(bang + 1);
            string sheet = text.Substring(0, bang).Trim();
            if (sheet.StartsWith("'") && sheet.EndsWith("'") && sheet.Length >= 2)
                sheet = sheet.Substring(1, sheet.Length - 2).Replace("''", "'");
            return sheet;
        }

        /// <summary>Splits a list of areas at the commas that stand outside quotes.</summary>
        internal static List<string> SplitList(string text)
        {
            var result = new List<string>();
            bool quoted = false;
            int start = 0;
            for (int i = 0; i < text.Length; i++)
            {
                if (text[i] == '\'')
                    quoted = !quoted;
                else if (text[i] == ',' && !quoted)
                {
                    result.Add(text.Substring(start, i - start));
                    start = i + 1;
                }
            }
            result.Add(text.Substring(start));
            return result;
        }

        internal static string QuoteSheet(string name)
        {
            return Regex.IsMatch(name, @"^[A-Za-z_][A-Za-z0-9_.]*$") && !CellPattern.IsMatch(name) ? name : "'" + name.Replace("'", "''") + "'";
        }

        /// <summary>The address of one cell; in R1C1 a relative part is an offset from (baseRow, baseCol).</summary>
        internal static string CellName(int row, int col, bool rowAbs, bool colAbs, ReferenceStyle style, int baseRow, int baseCol)
        {
            if (style == ReferenceStyle.R1C1)
                return "R" + (rowAbs ? (row + 1).ToString(CultureInfo.InvariantCulture) : Offset(row - baseRow))
                    + "C" + (colAbs ? (col + 1).ToString(CultureInfo.InvariantCulture) : Offset(col - baseCol));
            return (colAbs ? "$" : "") + ColumnName(col) + (rowAbs ? "$" : "") + (row + 1).ToString(CultureInfo.InvariantCulture);
        }

        private static string Offset(int delta)
        {
            return delta == 0 ? "" : "[" + delta.ToString(CultureInfo.InvariantCulture) + "]";
        }

        internal static string AreaName(Area a, bool rowAbs, bool colAbs, ReferenceStyle style, int baseRow, int baseCol, int maxRow, int maxCol)
        {
            if (style == ReferenceStyle.A1 && a.Row1 == 0 && a.Row2 == maxRow && !(a.Col1 == 0 && a.Col2 == maxCol))
                return (colAbs ? "$" : "") + ColumnName(a.Col1) + ":" + (colAbs ? "$" : "") + ColumnName(a.Col2);
            if (style == ReferenceStyle.A1 && a.Col1 == 0 && a.Col2 == maxCol && !(a.Row1 == 0 && a.Row2 == maxRow))
                return (rowAbs ? "$" : "") + (a.Row1 + 1) + ":" + (rowAbs ? "$" : "") + (a.Row2 + 1);
            string first = CellName(a.Row1, a.Col1, rowAbs, colAbs, style, baseRow, baseCol);
            if (a.Row1 == a.Row2 && a.Col1 == a.Col2)
                return first;
            return first + ":" + CellName(a.Row2, a.Col2, rowAbs, colAbs, style, baseRow, baseCol);
        }

        /// <summary>Rewrites the R1C1 references of a formula entered in cell (row, col) as A1 references.</summary>
        internal static string R1C1ToA1(string formula, int row, int col)
        {
            var sb = new StringBuilder();
            bool quoted = false;
            int start = 0;
            for (int i = 0; i <= formula.Length; i++)
            {
                if (i == formula.Length || formula[i] == '"')
                {
                    string part = formula.Substring(start, i - start);
                    sb.Append(quoted ? part : R1C1Token.Replace(part, m => ConvertToken(m, row, col)));
                    if (i < formula.Length)
                        sb.Append('"');
                    quoted = !quoted;
                    start = i + 1;
                }
            }
            return sb.ToString();
        }

        private static string ConvertToken(Match m, int row, int col)
        {
            string r = m.Groups[1].Value, c = m.Groups[2].Value;
            int rowIndex = Part(r, row), colIndex = Part(c, col);
            return (c.StartsWith("[") || c.Length == 0 ? "" : "$") + ColumnName(colIndex)
                + (r.StartsWith("[") || r.Length == 0 ? "" : "$") + (rowIndex + 1).ToString(CultureInfo.InvariantCulture);
        }

        private static int Part(string text, int origin)
        {
            if (text.Length == 0)
                return origin;
            if (text.StartsWith("["))
                return origin + int.Parse(text.Substring(1, text.Length - 2), CultureInfo.InvariantCulture);
            return int.Parse(text, CultureInfo.InvariantCulture) - 1;
        }
    }
}
