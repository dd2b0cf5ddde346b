/*
 * Checks data-validation rules against cell values, builds and caches the values of list rules,
 * reads rules from XML and writes them as BIFF records; it also keeps outline level counts and
 * page-break lists for a worksheet. IsValidCell reads the cell into the shared ValidationValue
 * sink, picks a path from the rule type, and then compares the resulting number with Formula1 and
 * Formula2 through EvaluateFormula. List rules instead go through IsInList, which depends on
 * GetListValues to rebuild ListValues, ListCells and ContainsBlankValue first. DisplayOptions
 * recomputes level counts with ComputeLevels only when a stale flag is set. RowShifter keeps its
 * breaks sorted by position, and AddBreak, ShiftBreaks, Read and Write all rely on that order.
 */
using System;

internal partial class Worksheet2 : IWorksheetBase, SpreadsheetGear.IWorksheet, SpreadsheetGear.ISheet, SpreadsheetGear.IPrintable, SpreadsheetGear.Advanced.Cells.IValues, SpreadsheetGear.IWorksheetWindowInfos, ISheetContent, SpreadsheetGear.ITab, IComparableWorksheet<Worksheet2>
{
    internal partial class DataValidationSet
    {
        internal partial class TableItem
        {
            /// <summary>
            /// Returns whether the value at the given row of the block meets this rule. The number
            /// reached by the type switch is checked against the operator and the bounds from
            /// Formula1 and Formula2.
            /// </summary>
            internal bool IsValidCell(CellBlock block, int row)
            {
                // When blanks are allowed, an empty cell passes at once, without reading its value
                // or evaluating any formula.
                if (this.AllowBlank() && !block.HasValue(row))
                {
                    return true;
                }
                // ValidationValue is one sink that is created lazily and reused across calls.
                // Custom and InputOnly never use the cell value, so they skip reading it. Every
                // other type fills it here, and List later reads it inside IsInList.
                SpreadsheetGear.ValidationType type = this.Type();
                Calc.IResultSink value = ValidationValue;
                if (type != SpreadsheetGear.ValidationType.Custom && type != SpreadsheetGear.ValidationType.InputOnly)
                {
                    if (value == null)
                    {
                        ValidationValue = value = new Calc.IResultSink(false);
                    }
                    block.GetValue(row, value, true);
                }
                // Only the cases that break out of the switch set number. Every other case returns
                // a result directly.
                double number;
                EvalContext context = Owner.GetEvalContext();
                EvalContext.CalcState state = context.GetCalcState();
                int column = block.Column;
                switch (this.Type())
                {
                    case SpreadsheetGear.ValidationType.Custom:
                    {
                        // Custom evaluates Formula1 at this cell's row and column. A missing
                        // Formula1 always fails the cell.
                        if (Formula1.GetFormula() != null)
                        {
                            value = context.Evaluate(Owner, Formula1.GetFormula(), row, column, true);
                            bool result = value.ToBoolean(ref state.Evaluator, false);
                            // The non-short-circuit & leaves the result true only when the value
                            // is not an error and also converts to true.
                            return !value.IsError() & result;
                        }
                        return false;
                    }
                    case SpreadsheetGear.ValidationType.WholeNumber:
                    {
                        if (!value.IsNumber())
                        {
                            return false;
                        }
                        number = value.Number;
                        // Fractional values fail here. For example, 2.5 floors to 2, which differs
                        // from 2.5, so it returns false, while 3.0 goes on to the bound
                        // comparison.
                        if (Math.Floor(number) != number)
                        {
                            return false;
                        }
                        break;
                    }
                    case SpreadsheetGear.ValidationType.Decimal:
                    {
                        if (!value.IsNumber())
                        {
                            return false;
                        }
                        number = value.Number;
                        break;
                    }
                    case SpreadsheetGear.ValidationType.Date:
                    case SpreadsheetGear.ValidationType.Time:
                    {
                        if (!value.IsNumber())
                        {
                            return false;
                        }
                        number = value.Number;
                        // Date and Time values must also be valid serials under the workbook's
                        // Date1904 setting before they are compared.
                        if (!DateSpan.IsValidSerial(number, Owner.ownerWorkbook.Date1904))
                        {
                            return false;
                        }
                        break;
                    }
                    case SpreadsheetGear.ValidationType.InputOnly:
                    {
                        return true;
                    }
                    case SpreadsheetGear.ValidationType.TextLength:
                    {
                        // The evaluator is reset so that an earlier error is not taken as a
                        // failure of this conversion. The text goes into the owner's shared
                        // TextBuffer, and its length becomes the number that is compared. For
                        // example, "abc" is compared as 3.
                        state.Evaluator.Reset();
                        value.ToText(ref state.Evaluator, ref Owner.cellContext.TextBuffer);
                        if (state.Evaluator.HasError())
                        {
                            return false;
                        }
                        number = Owner.cellContext.TextBuffer.Length();
                        break;
                    }
                    case SpreadsheetGear.ValidationType.List:
                    {
                        // IsInList compares the ValidationValue filled above against the list
                        // entries. Its bound comparison below is never reached.
                        return this.IsInList(row, column);
                    }
                    // Types not handled above pass without any comparison.
                    default:
                    {
                        return true;
                    }
                }
                // A missing Formula1 yields double.MaxValue. A missing Formula2 yields
                // double.MinValue. Only a failed evaluation sets hasError, and that fails the
                // cell.
                bool hasError = false;
                double first = this.EvaluateFormula(Formula1.GetFormula(), row, column, double.MaxValue, ref hasError);
                if (hasError)
                {
                    return false;
                }
                // The sign of the comparison is read as the number relative to the lower bound: a
                // non-negative result means number >= first.
                int firstComparison = Statistics.Compare(ref number, ref first);
                switch (this.Operator())
                {
                    // Default is handled like Between, inclusive at both ends. With bounds 1 and
                    // 10, the value 10 gives firstComparison >= 0 and secondComparison <= 0, so it
                    // passes. Under NotBetween it fails, because only values strictly outside the
                    // bounds pass.
                    case SpreadsheetGear.ValidationOperator.Default:
                    case SpreadsheetGear.ValidationOperator.NotBetween:
                    {
                        double second = this.EvaluateFormula(Formula2.GetFormula(), row, column, double.MinValue, ref hasError);
                        if (hasError)
                        {
                            return false;
                        }
                        int secondComparison = Statistics.Compare(ref number, ref second);
                        if (this.Operator() == SpreadsheetGear.ValidationOperator.Default)
                        {
                            return firstComparison >= 0 && secondComparison <= 0;
                        }
                        return firstComparison < 0 || secondComparison > 0;
                    }
                    case SpreadsheetGear.ValidationOperator.Equal:
                        return firstComparison == 0;
                    case SpreadsheetGear.ValidationOperator.Greater:
                        return firstComparison > 0;
                    case SpreadsheetGear.ValidationOperator.GreaterEqual:
                        return firstComparison >= 0;
                    case SpreadsheetGear.ValidationOperator.Less:
                        return firstComparison < 0;
                    case SpreadsheetGear.ValidationOperator.LessEqual:
                        return firstComparison <= 0;
                    case SpreadsheetGear.ValidationOperator.NotEqual:
                        return firstComparison != 0;
                    // Operators not listed here pass the cell.
                    default:
                        return true;
                }
            }

            /// <summary>
            /// Builds the string list for a List rule along one of three paths. A missing formula
            /// gives an empty list. A constant formula is split once and kept. Any other formula is
            /// evaluated and cached against the calc version, row and column. The method also
            /// refreshes ContainsBlankValue and ListCells, and IsInList reads both of them.
            /// </summary>
            internal string[] GetListValues(int row, int column, out bool isConstant)
            {
                EvalContext context = Owner.GetEvalContext();
                EvalContext.CalcState state = context.GetCalcState();
                isConstant = false;
                Calc.EvalResult formula = Formula1.GetFormula();
                if (formula == null)
                {
                    ContainsBlankValue = false;
                    ListCells = null;
                    // An array that is already empty is reused rather than allocated again.
                    if (ListValues == null || ListValues.Length != 0)
                    {
                        ListValues = new string[0];
                    }
                }
                else if ((object)formula is Calc.ConstantNode)
                {
                    // isConstant tells IsInList to compare case-insensitively. The split runs only
                    // while ListValues is null, so a constant list is built once and reused for
                    // every row and column.
                    ContainsBlankValue = false;
                    ListCells = null;
                    isConstant = true;
                    if (ListValues == null)
                    {
                        CellContext cellContext = Owner.cellContext;
                        SparseMap text = ((Calc.ConstantNode)(object)formula).GetText();
                        // There is one item more than there are NUL separators. For example,
                        // "a\0b\0c" gives 3 items, and an empty text gives one empty item.
                        int count = 1;
                        int length = text.Length();
                        for (int i = 0; i < length; i++)
                        {
                            if (text.CharAt(i) == '\0')
                            {
                                count++;
                            }
                        }
                        ListValues = new string[count];
                        int position = 0;
                        for (int index = 0; index < count; index++)
                        {
                            // The shared TextBuffer is cleared for each item. Later characters are
                            // read from position, which carries over past the previous separator.
                            cellContext.TextBuffer.SetLength(0);
                            while (position < length)
                            {
                                char c = text.CharAt(position++);
                                if (c == '\0')
                                {
                                    break;
                                }
                                // Leading spaces are dropped, but spaces after the first other
                                // character are kept. For example, "  a b " becomes "a b ".
                                if (c != ' ' || cellContext.TextBuffer.Length() != 0)
                                {
                                    cellContext.TextBuffer.Append(c);
                                }
                            }
                            ListValues[index] = cellContext.TextBuffer.ToString();
                        }
                    }
                }
                else if (CachedVersion != context.GetVersion() || CachedRow != row || CachedColumn != column)
                {
                    // This runs only when the cache key differs. Otherwise the ListValues from the
                    // last evaluation is returned unchanged.
                    Calc.ReadOptions result = context.Evaluate(Owner, formula, row, column, false);
                    // The scope is closed in the finally block, so evaluator state is restored
                    // even if building the list throws.
                    state.Evaluator.BeginScope();
                    try
                    {
                        // The cache key is recorded before the list is built, so an exception part
                        // way through still marks this row and column as cached.
                        CachedVersion = context.CurrentVersion();
                        CachedRow = row;
                        CachedColumn = column;
                        ContainsBlankValue = false;
                        ListCells = null;
                        // These stay zero when evaluation reports an error or the result is
                        // neither a reference nor an area. Both zero counts then fall into the
                        // empty-list branch below.
                        int rowCount = 0;
                        int columnCount = 0;
                        int firstRow = 0;
                        int firstColumn = 0;
                        IWorksheetBase sheet = null;
                        Worksheet2 worksheet = null;
                        if (!state.Evaluator.HasError())
                        {
                            switch (result.GetMatchKind())
                            {
                                case Calc.MatchKind.Reference:
                                case Calc.MatchKind.ExternalReference:
                                {
                                    // A single-cell reference is treated as a 1 by 1 area.
                                    rowCount = columnCount = 1;
                                    firstRow = result.Row;
                                    firstColumn = result.Column;
                                    sheet = result.GetSheet();
                                    break;
                                }
                                case Calc.MatchKind.Area:
                                case Calc.MatchKind.ExternalArea:
                                {
                                    rowCount = result.RowCount();
                                    columnCount = result.ColumnCount();
                                    firstRow = result.FirstRow;
                                    firstColumn = result.FirstColumn;
                                    sheet = result.GetSheet();
                                    break;
                                }
                            }
                        }
                        // Only a single row or a single column produces values. A 3 by 2 area, or
                        // a result with no area, gives an empty list.
                        if (rowCount != 1 && columnCount != 1)
                        {
                            if (ListValues == null || ListValues.Length != 0)
                            {
                                ListValues = new string[0];
                            }
                        }
                        else
                        {
                            if (sheet != null)
                            {
                                // The list is trimmed to the used part of the source sheet. A
                                // vertical list is limited to the length of the column block minus
                                // firstRow, with a minimum of 1. For example, A1:A100 with a block
                                // of length 10 keeps 10 rows. If the column is past the used
                                // columns, only 1 row is kept. A horizontal list is limited to
                                // UsedColumnCount minus firstColumn, with a minimum of 1.
                                worksheet = sheet.OwnerWorksheet;
                                if (rowCount > columnCount)
                                {
                                    rowCount = result.FirstColumn < sheet.UsedColumnCount()
                                        ? Math.Max(1, Math.Min(rowCount, sheet.GetColumnBlock(firstColumn).Length() - firstRow))
                                        : 1;
                                }
                                else
                                {
                                    columnCount = Math.Max(1, Math.Min(columnCount, sheet.UsedColumnCount() - firstColumn));
                                }
                            }
                            // The array is sized for the longer side and shrunk at the end if
                            // fewer entries are written.
                            ListValues = new string[Math.Max(rowCount, columnCount)];
                            // The evaluator's own result sink is reused for every cell, so each
                            // cell's value must be copied out before the next GetItem call.
                            Calc.IResultSink item = state.Evaluator.Result;
                            // count is the number of entries written, and position is the number
                            // of cells visited. A missing cell only advances position. The next
                            // present cell then fills the gap with "" entries. For example, with
                            // A1 and A3 present and A2 missing, A1 goes to index 0, A2 is skipped,
                            // and A3 writes "" at index 1 and its own value at index 2.
                            int count = 0;
                            int position = 0;
                            for (int rowOffset = 0; rowOffset < rowCount; rowOffset++)
                            {
                                for (int columnOffset = 0; columnOffset < columnCount; columnOffset++)
                                {
                                    // With no sheet behind the result, every position is read.
                                    if (sheet == null || sheet.HasCellAt(rowOffset + firstRow, columnOffset + firstColumn))
                                    {
                                        state.Evaluator.Reset();
                                        result.GetItem(ref state.Evaluator, rowOffset, columnOffset, item);
                                        // For a worksheet-backed list, a copy of each cell's value
                                        // is kept in ListCells, which lets IsInList compare
                                        // numbers without parsing text. Non-text cells take the
                                        // sheet's formatted text as their string.
                                        if (worksheet != null)
                                        {
                                            while (count < position)
                                            {
                                                ContainsBlankValue = true;
                                                ListValues[count++] = "";
                                            }
                                            if (ListCells == null)
                                            {
                                                // ListCells is allocated on the first kept cell and
                                                // has the same length as ListValues. Gap entries
                                                // stay null, and IsInList skips null entries.
                                                ListCells = new Calc.IResultSink[ListValues.Length];
                                            }
                                            Calc.IResultSink cell = ListCells[count] = new Calc.IResultSink(false);
                                            // The value is copied because item is overwritten by
                                            // the next GetItem call.
                                            item.CopyTo(ref state.Evaluator, cell);
                                            if (cell.IsText())
                                            {
                                                if (cell.Text.IsEmpty())
                                                {
                                                    ContainsBlankValue = true;
                                                }
                                                ListValues[count] = cell.Text.ToString();
                                            }
                                            else
                                            {
                                                ListValues[count] = worksheet.GetFormattedText(rowOffset + firstRow, columnOffset + firstColumn);
                                            }
                                            count++;
                                        }
                                        else if (!state.Evaluator.HasError())
                                        {
                                            // Without a worksheet, an item whose read sets an
                                            // error writes nothing and only advances position. It
                                            // becomes a "" gap entry only if a later good item
                                            // follows it.
                                            while (count < position)
                                            {
                                                ContainsBlankValue = true;
                                                ListValues[count++] = "";
                                            }
                                            // A non-text item is converted to text in its own Text
                                            // field before it is stored.
                                            if (!item.IsText())
                                            {
                                                item.ToText(ref state.Evaluator, ref item.Text);
                                            }
                                            if (item.Text.Length() == 0)
                                            {
                                                ContainsBlankValue = true;
                                            }
                                            ListValues[count++] = item.Text.ToString();
                                        }
                                    }
                                    position++;
                                }
                            }
                            // Missing or failed cells at the end leave unused slots, so the array
                            // is cut to count. ListCells keeps its original length.
                            if (count != ListValues.Length)
                            {
                                string[] values = new string[count];
                                ArrayCopy.Copy(ListValues, values, count);
                                ListValues = values;
                            }
                        }
                    }
                    finally
                    {
                        state.Evaluator.EndScope();
                    }
                }
                // Later calls with the same version, row and column return this same array
                // instance.
                return ListValues;
            }

            /// <summary>
            /// Decides whether the ValidationValue that IsValidCell read is among the list entries.
            /// Only boolean, text and number values can match.
            /// </summary>
            internal bool IsInList(int row, int column)
            {
                EvalContext context = Owner.GetEvalContext();
                EvalContext.CalcState state = context.GetCalcState();
                bool isConstant;
                // This call must come first, because ContainsBlankValue and ListCells are
                // refreshed by GetListValues.
                string[] values = this.GetListValues(row, column, out isConstant);
                // When blanks are allowed and the list itself holds a blank entry, every value
                // passes.
                if (this.AllowBlank() & ContainsBlankValue)
                {
                    return true;
                }
                Calc.MatchKind kind = ValidationValue.GetValueKind();
                switch (kind)
                {
                    case Calc.MatchKind.Boolean:
                    case Calc.MatchKind.Text:
                    {
                        // A boolean is replaced by its display text from the settings' texts and
                        // then matched as text. This overwrites ValidationValue.Text.
                        if (kind == Calc.MatchKind.Boolean)
                        {
                            ValidationValue.Text.SetText(context.Settings.GetTexts().FormatBoolean(ValidationValue.GetBoolean()));
                        }
                        for (int i = 0; i < values.Length; i++)
                        {
                            string text = values[i];
                            // Constant lists match without regard to case. Formula lists match
                            // with the owner's collation.
                            if (isConstant)
                            {
                                if (ValidationValue.Text.EqualsIgnoreCase(text))
                                {
                                    return true;
                                }
                            }
                            else if (Owner.GetCollation().AreEqual(ref ValidationValue.Text, text))
                            {
                                return true;
                            }
                        }
                        return false;
                    }
                    case Calc.MatchKind.Number:
                    {
                        // The evaluator's result serves as a number parser while the owner
                        // worksheet is set on the evaluator. The worksheet is cleared again in the
                        // finally block.
                        Calc.ReadOptions parser = state.Evaluator.Result;
                        state.Evaluator.SetWorksheet(Owner);
                        try
                        {
                            // A worksheet-backed list compares only the cells that hold numbers,
                            // so a cell containing the text "5" does not match 5. Otherwise each
                            // string is parsed, and strings that fail to parse are skipped. For
                            // example, the constant item "2" parses to 2 and matches the value 2.
                            Calc.IResultSink[] cells = ListCells;
                            if (cells != null)
                            {
                                for (int i = 0; i < cells.Length; i++)
                                {
                                    Calc.IResultSink cell = cells[i];
                                    if (cell != null && cell.IsNumber() && Statistics.Compare(ref cell.Number, ref ValidationValue.Number) == 0)
                                    {
                                        return true;
                                    }
                                }
                            }
                            else
                            {
                                for (int i = 0; i < values.Length; i++)
                                {
                                    state.Evaluator.Reset();
                                    string text = values[i];
                                    parser.SetText(text);
                                    double number = parser.ToNumber(ref state.Evaluator);
                                    if (!state.Evaluator.HasError() && Statistics.Compare(ref number, ref ValidationValue.Number) == 0)
                                    {
                                        return true;
                                    }
                                }
                            }
                        }
                        finally
                        {
                            state.Evaluator.SetWorksheet(null);
                        }
                        break;
                    }
                }
                return false;
            }

            /// <summary>
            /// Returns defaultValue for a missing formula without touching hasError. Otherwise it
            /// evaluates the formula at row and column and converts the result to a number.
            /// hasError is only ever set to true, never cleared, so the caller starts it at false.
            /// </summary>
            internal double EvaluateFormula(Calc.EvalResult formula, int row, int column, double defaultValue, ref bool hasError)
            {
                if (formula == null)
                {
                    return defaultValue;
                }
                EvalContext context = Owner.GetEvalContext();
                EvalContext.CalcState state = context.GetCalcState();
                double value = context.Evaluate(Owner, formula, row, column, true).ToNumber(ref state.Evaluator);
                if (state.Evaluator.HasError())
                {
                    hasError = true;
                }
                return value;
            }

            /// <summary>
            /// Non-empty text is written as a BIFF string through the writer's TextBuffer. Empty
            /// text is written as WriteFill(1) instead of a string.
            /// </summary>
            internal void WriteOptionalString(BiffWriter writer, string text)
            {
                if (text.Length != 0)
                {
                    writer.TextBuffer.SetText(text);
                    writer.WriteString(ref writer.TextBuffer);
                    return;
                }
                writer.WriteFill(1);
            }

            internal void Reset()
            {
                ResetFormulas();
            }

            internal void ResetFormulas()
            {
                // RefreshOwner runs before Owner is read for its evaluation context. Both formula
                // holders are then cleared with that context.
                this.RefreshOwner();
                EvalContext context = Owner.GetEvalContext();
                Formula1.SetFormula(context, null);
                Formula2.SetFormula(context, null);
            }

            internal int CountRanges()
            {
                return Ranges.GetCount(true);
            }

            /// <summary>
            /// Advances to the next area that passes IsInBiffRange and skips any area that does
            /// not. Returns false once the enumerator is exhausted.
            /// </summary>
            internal bool MoveNextRange(ref RangeSet.RangeSetEnumerator enumerator, ref AreaRef area)
            {
                while (enumerator.MoveNext())
                {
                    enumerator.GetCurrent(out area);
                    if (area.IsInBiffRange())
                    {
                        return true;
                    }
                }
                return false;
            }

            /// <summary>
            /// Makes two passes over Ranges. The first counts the areas that fit, and the second
            /// writes them. Each record carries the rule header and at most 512 areas, so 1300
            /// areas give records of 512, 512 and 276. No record is written when no area fits.
            /// </summary>
            internal void Write(BiffWriter writer)
            {
                int remaining = 0;
                RangeSet.RangeSetEnumerator enumerator = new RangeSet.RangeSetEnumerator(Ranges);
                AreaRef area = default(AreaRef);
                while (this.MoveNextRange(ref enumerator, ref area))
                {
                    remaining++;
                }
                enumerator.Reset();
                while (remaining != 0)
                {
                    // This fetches the first area of the batch. Its top-left cell is the anchor
                    // address, and the formulas are compiled relative to it.
                    this.MoveNextRange(ref enumerator, ref area);
                    writer.BeginRecord(BiffWriter.RecordPart.DataValidation);
                    writer.WriteUInt32(Flags);
                    this.WriteOptionalString(writer, PromptTitle);
                    this.WriteOptionalString(writer, ErrorTitle);
                    this.WriteOptionalString(writer, Prompt);
                    this.WriteOptionalString(writer, ErrorMessage);
                    writer.WriteCellAddress(area.FirstRow(), area.FirstColumn());
                    for (int index = 0; index < 2; index++)
                    {
                        Calc.EvalResult formula = index == 0 ? Formula1.GetFormula() : Formula2.GetFormula();
                        if (formula != null)
                        {
                            Calc.FormulaEvaluator.EvalResult compiled;
                            Calc.FormulaEvaluator.EvalResult extra;
                            // Each formula is written as its compiled length, a zero word and the
                            // compiled bytes. A missing formula takes four zero bytes, which fill
                            // the space of those two words.
                            writer.GetCellContext().FormulaWriter.Compile(area.FirstRow(), area.FirstColumn(), formula, false, true, out compiled, out extra);
                            writer.WriteUInt16(compiled.Length());
                            writer.WriteUInt16(0);
                            writer.WriteBytes(compiled.GetBytes(), 0, compiled.Length());
                        }
                        else
                        {
                            writer.WriteZeros(4);
                        }
                    }
                    writer.EndSection();
                    // The batch size is written after EndSection, ahead of the area list.
                    int batch = Math.Min(512, remaining);
                    writer.WriteUInt16(batch);
                    remaining -= batch;
                    // The first area is already current. Each further area in the batch is fetched
                    // after the previous one is written, so the next record starts from the area
                    // that follows.
                    while (true)
                    {
                        writer.WriteUInt16(area.FirstRow());
                        writer.WriteUInt16(area.LastRow());
                        writer.WriteUInt16(area.FirstColumn());
                        writer.WriteUInt16(area.LastColumn());
                        if (--batch == 0)
                        {
                            break;
                        }
                        this.MoveNextRange(ref enumerator, ref area);
                    }
                    writer.EndRecord();
                }
            }

            /// <summary>
            /// Rebinds both formula holders to the owner's current cell context.
            /// </summary>
            internal void Refresh()
            {
                CellContext context = Owner.cellContext;
                Formula1.Rebind(context);
                Formula2.Rebind(context);
            }

            /// <summary>
            /// Reads one dataValidation element into Validation2. sqref fills FirstRow and
            /// FirstColumn, and ReadChild uses them as the anchor when parsing formulas.
            /// FormulaIndex and Formula2 record which formula the current child element holds.
            /// </summary>
            private sealed class DataValidationReader
            {
                public IXmlReader Reader;
                public int FirstRow;
                public int FirstColumn;
                public bool HasRange;
                public int FormulaIndex;
                public Calc.FormulaHolder Formula2;
                public Worksheet2.DataValidationSet.TableItem Validation2;

                internal void ReadAttribute()
                {
                    switch (Reader.AttributeName())
                    {
                        case "type":
                        {
                            this.Validation2.SetType(TableItem.ParseType(Reader, Reader.RawValue()));
                            break;
                        }
                        case "errorStyle":
                        {
                            this.Validation2.SetAlertStyle(TableItem.ParseAlertStyle(Reader, Reader.RawValue()));
                            break;
                        }
                        case "imeMode":
                        {
                            // imeMode is skipped and not stored.
                            Reader.Skip();
                            break;
                        }
                        case "operator":
                        {
                            this.Validation2.SetOperator(TableItem.ParseOperator(Reader, Reader.RawValue()));
                            break;
                        }
                        case "allowBlank":
                        {
                            this.Validation2.SetAllowBlank(Reader.ReadBoolean());
                            break;
                        }
                        case "showDropDown":
                        {
                            // The stored flag is the inverse of the attribute: showDropDown="1"
                            // calls SetShowDropDown(false).
                            this.Validation2.SetShowDropDown(!Reader.ReadBoolean());
                            break;
                        }
                        case "showInputMessage":
                        {
                            this.Validation2.SetShowInputMessage(Reader.ReadBoolean());
                            break;
                        }
                        case "showErrorMessage":
                        {
                            this.Validation2.SetShowErrorMessage(Reader.ReadBoolean());
                            break;
                        }
                        case "errorTitle":
                        {
                            this.Validation2.ErrorTitle = Reader.DecodedValue();
                            break;
                        }
                        case "error":
                        {
                            this.Validation2.ErrorMessage = Reader.DecodedValue();
                            break;
                        }
                        case "promptTitle":
                        {
                            this.Validation2.PromptTitle = Reader.DecodedValue();
                            break;
                        }
                        case "prompt":
                        {
                            this.Validation2.Prompt = Reader.DecodedValue();
                            break;
                        }
                        case "sqref":
                        {
                            // Parses the reference list into Ranges and writes its anchor row and
                            // column into FirstRow and FirstColumn.
                            this.Validation2.Ranges.Parse(this.Validation2.Owner.GetReferenceContext(), Reader.GetContext(), Reader.DecodedValue(), ref FirstRow, ref FirstColumn, HasRange);
                            break;
                        }
                        default:
                        {
                            Reader.SkipUnknownAttribute();
                            break; // ignore unexpected attrs
                        }
                    }
                }

                /// <summary>
                /// Only formula1 and formula2 are read. Any other child is skipped and returns
                /// before any text is read.
                /// </summary>
                internal void ReadChild()
                {
                    switch (Reader.ElementName())
                    {
                        case "formula1":
                        {
                            this.FormulaIndex = 1;
                            this.Formula2 = this.Validation2.Formula1;
                            break;
                        }
                        case "formula2":
                        {
                            this.FormulaIndex = 2;
                            this.Formula2 = this.Validation2.Formula2;
                            break;
                        }
                        default:
                        {
                            Reader.SkipElement();
                            return;
                        }
                    }
                    string text = Reader.ReadElementText();
                    // Empty formula text leaves the holder as it is.
                    if (text.Length != 0)
                    {
                        // Parsing uses the rule type and operator read so far, together with the
                        // anchor cell from sqref. Those values must be set before this child is
                        // read.
                        Calc.EvalResult formula = CellRange.RangeValidation.ParseFormula(this.Validation2.Owner, FirstRow, FirstColumn, this.Validation2.Type(), this.Validation2.Operator(), text, this.FormulaIndex, true, Reader.GetContext());
                        EvalContext context = this.Validation2.Owner.GetEvalContext();
                        this.Formula2.SetFormula(context, formula);
                        formula.Release(context);
                    }
                }
            }

            internal enum ValidationTypeKind : int
            {
                Item0 = 0,
                Item1 = 1,
                Item2 = 2,
                Item3 = 3,
                Item4 = 4,
                Item5 = 5,
                Item6 = 6,
                Item7 = 7,
            }

            internal enum ValidationOperatorKind : int
            {
                Item0 = 0,
                Item1 = 1,
                Item2 = 2,
                Item3 = 3,
                Item4 = 4,
                Item5 = 5,
                Item6 = 6,
                Item7 = 7,
            }
        }

        /// <summary>
        /// Reads the dataValidations container into Parent. It takes the window position and
        /// creates one rule for each dataValidation child.
        /// </summary>
        private sealed class DataValidationsReader
        {
            public IXmlReader Reader;
            public bool IsStrict;
            public Worksheet2.DataValidationSet Parent;

            internal void ReadAttribute()
            {
                switch (Reader.AttributeName())
                {
                    case "disablePrompts":
                    {
                        // disablePrompts is skipped and not stored.
                        Reader.Skip();
                        break;
                    }
                    case "xWindow":
                    {
                        this.Parent.xWindow = Reader.ReadInt32();
                        break;
                    }
                    case "yWindow":
                    {
                        this.Parent.yWindow = Reader.ReadInt32();
                        break;
                    }
                    case "count":
                    {
                        // The rules array is replaced with one of length ruleCount. The
                        // attribute's own value is not read here.
                        this.Parent.rules = new TableItem[this.Parent.ruleCount];
                        break;
                    }
                    default:
                    {
                        Reader.SkipUnknownAttribute();
                        break; // ignore unexpected attrs
                    }
                }
            }

            internal void ReadChild()
            {
                if (Reader.ElementName() == "dataValidation")
                {
                    // The rule is added to the parent before its XML is read, and ReadXml then
                    // fills it in place.
                    TableItem validation = new TableItem(this.Parent.owner);
                    this.Parent.AddRule(validation);
                    validation.ReadXml(Reader, IsStrict);
                    return;
                }
                Reader.SkipElement();
            }
        }

        [Flags]
        internal enum ValidationFlags : ushort
        {
            Option1 = 1,
            Option2 = 2,
            Option3 = 4,
        }
    }

    /// <summary>
    /// Finds worksheets by name through the lookup's indexer, using a probe Worksheet2 whose
    /// lastFormula holds the name being searched for. Every call overwrites the probe's name.
    /// </summary>
    internal sealed class WorksheetSlot : WorksheetCollection<Worksheet2>.KeyLookup
    {
        private Worksheet2 probe;

        internal Worksheet2 GetWorksheet(TextCursor name)
        {
            // The name is copied from the cursor into the probe's lastFormula before the lookup.
            name.CopyTo(ref probe.lastFormula);
            return this[probe];
        }

        internal Worksheet2 GetWorksheetByValue(SparseMap name)
        {
            // The same lookup, but the name is copied from a SparseMap.
            probe.lastFormula.CopyFrom(ref name);
            return this[probe];
        }

        internal WorksheetSlot(Workbook2 workbook)
            : base(3)
        {
            probe = new Worksheet2(workbook.workbookSet);
            // The probe starts with an empty name until a lookup fills it.
            probe.lastFormula = SparseMap.Empty2;
        }
    }

    /// <summary>
    /// Holds outline settings and cached outline level data. The Low fields receive the size from
    /// ComputeLevels, and the High fields receive the level count plus one. The stale flags defer
    /// recomputation until the counts are next read or written.
    /// </summary>
    internal sealed class DisplayOptions : SpreadsheetGear.IOutline
    {
        internal bool IsVisible;
        internal bool SummaryRowBelow;
        internal bool SummaryColumnRight;
        internal bool RowLevelFlag;
        internal bool ColumnLevelFlag;
        private ushort RowLevelsLow;
        private ushort ColumnLevelsLow;
        private ushort RowLevelsHigh;
        private ushort ColumnLevelsHigh;
        private bool RowLevelsStale;
        private bool ColumnLevelsStale;
        private Worksheet2 Owner;
        /// <summary>
        /// Masks[n] has the low n + 1 bits set. For example, level 2 maps to 7, which covers levels
        /// 0, 1 and 2.
        /// </summary>
        private static readonly byte[] Masks = new byte[] { 1, 3, 7, 15, 31, 63, 127, 255 };

        /// <summary>
        /// Each getter loads the sheet first. Each setter starts an edit and raises LayoutChanged
        /// only when the stored value actually changes.
        /// </summary>
        public SpreadsheetGear.SummaryColumn SummaryColumn
        {
            get
            {
                this.EnsureLoaded();
                if (!SummaryColumnRight)
                {
                    return SpreadsheetGear.SummaryColumn.Left;
                }
                return SpreadsheetGear.SummaryColumn.Right;
            }
            set
            {
                this.EnsureLoaded();
                this.Owner.BeginEdit();
                // The flag is toggled only when it differs from whether the value is Right.
                if (SummaryColumnRight != (value != SpreadsheetGear.SummaryColumn.Left))
                {
                    SummaryColumnRight = !SummaryColumnRight;
                    this.Owner.NotifyChanged(ComponentAction.LayoutChanged);
                }
            }
        }

        public SpreadsheetGear.SummaryRow SummaryRow
        {
            get
            {
                this.EnsureLoaded();
                if (!SummaryRowBelow)
                {
                    return SpreadsheetGear.SummaryRow.Above;
                }
                return SpreadsheetGear.SummaryRow.Below;
            }
            set
            {
                this.EnsureLoaded();
                this.Owner.BeginEdit();
                if (SummaryRowBelow != (value != SpreadsheetGear.SummaryRow.Above))
                {
                    SummaryRowBelow = !SummaryRowBelow;
                    this.Owner.NotifyChanged(ComponentAction.LayoutChanged);
                }
            }
        }

        public void ShowLevels(int rowLevels, int columnLevels)
        {
            this.EnsureLoaded();
            this.Owner.BeginEdit();
            // The non-short-circuit | runs both the row and column calls, even when the first one
            // reports a change. Rows use the cellFormats table and columns the cellFlags table,
            // each with its own summary direction.
            if (this.Owner.ShowOutlineLevels(ref this.Owner.cellFormats, rowLevels, this.Owner.displayOptions.SummaryRowBelow) | this.Owner.ShowOutlineLevels(ref this.Owner.cellFlags, columnLevels, this.Owner.displayOptions.SummaryColumnRight))
            {
                this.Owner.NotifyChanged(ComponentAction.LayoutChanged);
            }
        }

        internal int ColumnLevelCount()
        {
            this.EnsureLoaded();
            // A stale column count is recomputed before it is returned.
            this.ApplyColumnLevels();
            return this.ColumnLevelsHigh;
        }

        internal int RowLevelCount()
        {
            this.ApplyRowLevels();
            return this.RowLevelsHigh;
        }

        internal DisplayOptions(Worksheet2 owner)
        {
            this.Owner = owner;
            // Summary rows start below and summary columns start to the right.
            SummaryRowBelow = SummaryColumnRight = true;
        }

        internal void EnsureLoaded()
        {
            this.Owner.EnsureLoaded();
        }

        internal void CopyFrom(Worksheet2.DisplayOptions source)
        {
            IsVisible = source.IsVisible;
            SummaryRowBelow = source.SummaryRowBelow;
            SummaryColumnRight = source.SummaryColumnRight;
            this.RowLevelsLow = source.RowLevelsLow;
            this.ColumnLevelsLow = source.ColumnLevelsLow;
            this.RowLevelsHigh = source.RowLevelsHigh;
            this.ColumnLevelsHigh = source.ColumnLevelsHigh;
            this.RowLevelsStale = source.RowLevelsStale;
            this.ColumnLevelsStale = source.ColumnLevelsStale;
            RowLevelFlag = source.RowLevelFlag;
            ColumnLevelFlag = source.ColumnLevelFlag;
        }

        /// <summary>
        /// Marks the column levels stale. The flag is combined with OR, so a false argument never
        /// clears it. Only ComputeLevels clears it, and only when it finds no levels.
        /// </summary>
        internal void SetColumnDirty(bool value)
        {
            this.ColumnLevelsStale = true;
            ColumnLevelFlag |= value;
        }

        /// <summary>
        /// Same as SetColumnDirty, for the row levels.
        /// </summary>
        internal void SetRowDirty(bool value)
        {
            this.RowLevelsStale = true;
            RowLevelFlag |= value;
        }

        internal void Read(BiffWriter reader)
        {
            this.RowLevelsLow = reader.ReadUInt16();
            this.ColumnLevelsLow = reader.ReadUInt16();
            this.RowLevelsHigh = reader.ReadUInt16();
            this.ColumnLevelsHigh = reader.ReadUInt16();
            // Values that have just been read are treated as current, so they are written back
            // unchanged unless something marks them dirty.
            this.RowLevelsStale = this.ColumnLevelsStale = false;
        }

        internal void Apply()
        {
            this.ApplyRowLevels();
            this.ApplyColumnLevels();
        }

        internal void ApplyRowLevels()
        {
            if (this.RowLevelsStale)
            {
                this.ComputeLevels(ref this.Owner.cellFormats, out this.RowLevelsLow, out this.RowLevelsHigh, ref RowLevelFlag, SummaryRowBelow);
                this.RowLevelsStale = false;
            }
        }

        internal void ApplyColumnLevels()
        {
            if (this.ColumnLevelsStale)
            {
                this.ComputeLevels(ref this.Owner.cellFlags, out this.ColumnLevelsLow, out this.ColumnLevelsHigh, ref ColumnLevelFlag, SummaryColumnRight);
                this.ColumnLevelsStale = false;
            }
        }

        internal void Write(BiffWriter writer)
        {
            // Stale counts are recomputed first, so the values written match the current tables.
            this.Apply();
            writer.WriteUInt16(this.RowLevelsLow);
            writer.WriteUInt16(this.ColumnLevelsLow);
            writer.WriteUInt16(this.RowLevelsHigh);
            writer.WriteUInt16(this.ColumnLevelsHigh);
        }

        /// <summary>
        /// Walks the runs of a flag table forward from 0 or backward from MaxIndex. Bits 0 to 2 of
        /// each run give its level, bit 8 is tested, and bit 16 is recomputed. It returns the level
        /// count as the highest level plus one, and the size as 5 + 12 × levels, or zeros when no
        /// level is above 0.
        /// </summary>
        private void ComputeLevels(ref CellFlagTable table, out ushort size, out ushort levels, ref bool dirty, bool forward)
        {
            levels = 0;
            size = 0;
            // A table that is not dirty is not walked, and the counts are left at zero.
            if (!dirty)
            {
                return;
            }
            int index = forward ? 0 : table.MaxIndex();
            int previousLevel = 0;
            int expandedMask = 0;
            while (true)
            {
                int first, last, flags;
                table.GetRun(index, out first, out last, out flags);
                // newFlags starts with bit 16 cleared, so bit 16 is rewritten for every run
                // visited.
                int newFlags = flags & ~16;
                int level = flags & 7;
                byte mask = Masks[level];
                // A run without bit 8 marks its own level and every lower level in expandedMask.
                if ((flags & 8) == 0)
                {
                    expandedMask |= mask;
                }
                // When the level drops below the previous run, childMask holds every level above
                // this one. Bit 16 is set on this entry only when no deeper level is marked. If
                // bit 8 is set, the flags are kept unchanged. The deeper marks are then cleared,
                // and first and last are narrowed so that only this single index is rewritten.
                if (level < previousLevel)
                {
                    int childMask = mask ^ 255;
                    if ((expandedMask & childMask) == 0)
                    {
                        if ((flags & 8) == 0)
                        {
                            newFlags |= 16;
                        }
                        else
                        {
                            newFlags = flags;
                        }
                    }
                    expandedMask &= ~childMask;
                    first = last = index;
                }
                else if (level > levels)
                {
                    levels = (ushort)level;
                }
                // A changed run is rewritten from the current index towards the walk direction, up
                // to last going forward or from first going backward.
                if (newFlags != flags)
                {
                    if (forward)
                    {
                        first = index;
                    }
                    else
                    {
                        last = index;
                    }
                    table.SetRun(first, last, newFlags);
                }
                if (forward)
                {
                    // Going forward, the walk continues after the run's last index. Going
                    // backward, it continues before the run's first index. It stops once it passes
                    // the end of the table.
                    if ((index = last + 1) > table.MaxIndex())
                    {
                        break;
                    }
                }
                else if ((index = first - 1) < 0)
                {
                    break;
                }
                previousLevel = level;
            }
            // With no level above 0, dirty is cleared so later calls return zeros immediately.
            if (levels == 0)
            {
                dirty = false;
                return;
            }
            // For example, a highest level of 2 gives levels 3 and size 5 + 3 × 12 = 41.
            levels = (ushort)(levels + 1);
            size = (ushort)(5 + levels * 12);
        }
    }

    internal sealed partial class RowShifter : SpreadsheetGear.IHPageBreaks, SpreadsheetGear.IVPageBreaks
    {
        /// <summary>
        /// Breaks is kept in ascending order of position and may have more slots than breakCount.
        /// Only the first breakCount entries are in use.
        /// </summary>
        private PageBreak[] Breaks;
        private int breakCount;
        private bool isVertical;
        private Worksheet2 Owner;

        SpreadsheetGear.IHPageBreak SpreadsheetGear.IHPageBreaks.this[int index]
        {
            get
            {
                this.EnsureLoaded();
                return this.GetBreakAt(index);
            }
        }

        SpreadsheetGear.IVPageBreak SpreadsheetGear.IVPageBreaks.this[int index]
        {
            get
            {
                this.EnsureLoaded();
                return this.GetBreakAt(index);
            }
        }

        SpreadsheetGear.IHPageBreak SpreadsheetGear.IHPageBreaks.Add(SpreadsheetGear.IRange range)
        {
            this.EnsureLoaded();
            // A horizontal break is placed at the range's row and spans 0 to 16383. OnChanged runs
            // after it is added.
            PageBreak point = this.AddBreak(range.Row, 0, 16383);
            this.OnChanged();
            return point;
        }

        SpreadsheetGear.IVPageBreak SpreadsheetGear.IVPageBreaks.Add(SpreadsheetGear.IRange range)
        {
            this.EnsureLoaded();
            // A vertical break is placed at the range's column and spans 0 to 1048575.
            PageBreak point = this.AddBreak(range.Column, 0, 1048575);
            this.OnChanged();
            return point;
        }

        public int Count
        {
            get
            {
                return breakCount;
            }
        }

        internal RowShifter(Worksheet2 owner, bool isVertical)
        {
            this.Owner = owner;
            this.isVertical = isVertical;
            this.Breaks = EmptyBreaks;
        }

        internal PageBreak GetBreakAt(int index)
        {
            // The index is checked against breakCount, not the array length, so unused slots are
            // never returned.
            if (index >= 0 && index < breakCount)
            {
                return Breaks[index];
            }
            throw new IndexOutOfRangeException();
        }

        /// <summary>
        /// Adds a break at the range's row or column through AddBreak. An existing break at that
        /// position is widened and returned instead of a new one being made.
        /// </summary>
        internal PageBreak FindBreak(SpreadsheetGear.IRange range)
        {
            if (!this.isVertical)
            {
                return this.AddBreak(range.Row, 0, 16383);
            }
            return this.AddBreak(range.Column, 0, 1048575);
        }

        internal void ShiftColumnBreaks(int start, int count)
        {
            this.ShiftBreaks(start, count, 1048575);
        }

        internal void ShiftRowBreaks(int start, int count)
        {
            this.ShiftBreaks(start, count, 16383);
        }

        /// <summary>
        /// Unshift passes a negative delta, so breaks after start move back toward it.
        /// </summary>
        internal void UnshiftColumnBreaks(int start, int count)
        {
            this.ShiftBreaks(start, -count, 1048575);
        }

        internal void UnshiftRowBreaks(int start, int count)
        {
            this.ShiftBreaks(start, -count, 16383);
        }

        /// <summary>
        /// Moves each break at or after start by delta, with a maximum of max. A break is removed
        /// if it lands before start, which only a negative delta can cause, if it lands on 0, or if
        /// it collides with the break before it. For example, breaks at 5 and 10 with start 4 and
        /// delta −3: 5 becomes 2 and is removed, and 10 becomes 7 and is kept.
        /// </summary>
        private void ShiftBreaks(int start, int delta, int max)
        {
            for (int i = 0; i < breakCount; i++)
            {
                PageBreak point = Breaks[i];
                if (point.Position() >= start)
                {
                    int newVal = point.Position() + delta;
                    if (newVal > max)
                    {
                        newVal = max;
                    }
                    point.SetPosition(newVal);
                    if (newVal < start || newVal == 0 || (i > 0 && point.Collides(Breaks[i - 1])))
                    {
                        this.RemoveBreakAt(i);
                        // The index is stepped back so that the break moved into this slot is
                        // examined next.
                        i--;
                    }
                }
            }
        }

        private void RemoveBreakAt(int index)
        {
            // Shifts the remaining breaks left by one and clears the freed slot.
            ArrayCopy.Copy(Breaks, index + 1, Breaks, index, breakCount - (index + 1));
            breakCount--;
            Breaks[breakCount] = null;
        }

        internal PageBreak AddBreak(int position, int start, int end)
        {
            // A break at position 0 is rejected.
            if (position == 0)
            {
                throw new ArgumentOutOfRangeException(
                    "Page break cannot be before first row/column.");
            }
            if (breakCount == Breaks.Length)
            {
                // The array grows to (n + 1) × 5 / 3 slots, so the capacity goes 0, 1, 3, 6, 11.
                // This growth happens before the duplicate check, so a merge can also enlarge the
                // array.
                PageBreak[] points1 = new PageBreak[((breakCount + 1) * 5) / 3];
                ArrayCopy.Copy(Breaks, points1, breakCount);
                Breaks = points1;
            }
            int num1 = -1;
            for (int i = 0; i != breakCount; i++)
            {
                PageBreak point1 = Breaks[i];
                // A new break is inserted before the first break with a greater position, which
                // keeps the array sorted.
                if (position > num1 && position < point1.Position())
                {
                    PageBreak point2 = new PageBreak(this, position, start, end);
                    ArrayCopy.Copy(Breaks, i, Breaks, i + 1, breakCount - i);
                    Breaks[i] = point2;
                    breakCount++;
                    return point2;
                }
                else if (position == point1.Position())
                {
                    // A break at an existing position is merged by widening that break's start and
                    // end. The existing break is returned.
                    if (start < point1.Start())
                    {
                        point1.SetStart(start);
                    }
                    if (end > point1.End())
                    {
                        point1.SetEnd(end);
                    }
                    return point1;
                }
                num1 = point1.Position();
            }
            // A position beyond every existing break is appended at the end.
            PageBreak point3 = new PageBreak(this, position, start, end);
            Breaks[breakCount++] = point3;
            return point3;
        }

        internal void EnsureLoaded()
        {
            this.Owner.EnsureLoaded();
        }

        internal void CopyFrom(RowShifter source)
        {
            // A deep copy. Each break is recreated with this instance as its owner, and the array
            // is sized exactly to the source count.
            Breaks = new PageBreak[source.breakCount];
            for (int i = 0; i < Breaks.Length; i++)
            {
                PageBreak point1 = source.Breaks[i];
                Breaks[i] = new PageBreak(this, point1.Position(), point1.Start(), point1.End());
            }
            breakCount = source.breakCount;
            isVertical = source.isVertical;
        }

        /// <summary>
        /// Binary search for the smallest break position strictly greater than position. Returns
        /// defaultValue when there is none. With breaks at 5, 10 and 20, position 10 gives 20, and
        /// position 25 gives defaultValue.
        /// </summary>
        internal int FindBreakPosition(int position, int defaultValue)
        {
            int num1 = 0;
            int num2 = breakCount - 1;
            int num3 = defaultValue;
            while (num1 <= num2)
            {
                int num4 = (num1 + num2) / 2;
                int num5 = Breaks[num4].Position();
                if (num5 <= position)
                {
                    num1 = num4 + 1;
                }
                else
                {
                    num3 = num5;
                    num2 = num4 - 1;
                }
            }
            return num3;
        }

        /// <summary>
        /// Compacts the array in place, dropping every break at the given position and clearing the
        /// slots left behind.
        /// </summary>
        internal void RemoveBreaksAt(int position)
        {
            int num1 = 0;
            for (int i = 0; i < breakCount; i++)
            {
                PageBreak point1 = Breaks[i];
                Breaks[i] = null;
                if (point1.Position() != position)
                {
                    Breaks[num1++] = point1;
                }
            }
            breakCount = num1;
        }

        internal void Clear2()
        {
            Breaks = EmptyBreaks;
            breakCount = 0;
        }

        /// <summary>
        /// Reads a count, then one position, start and end triple per break. Entries are appended
        /// from the current breakCount, so this expects breakCount to be 0. Skipped entries leave
        /// null slots past breakCount.
        /// </summary>
        internal void Read(BiffWriter reader)
        {
            int num1 = reader.ReadUInt16();
            PageBreak[] points1 = new PageBreak[num1];
            for (int i = 0; i < num1; i++)
            {
                int num3 = reader.ReadUInt16();
                int num4 = reader.ReadUInt16();
                int num5 = reader.ReadUInt16();
                // An entry at position 0, or with start greater than end, is dropped.
                if ((num3 != 0) && (num4 <= num5))
                {
                    if (isVertical)
                    {
                        // Vertical breaks above position 255 are dropped. A span that starts at 0
                        // and reaches 65535 is widened to 1048575.
                        if (num3 > 255)
                        {
                            continue;
                        }
                        else if (num4 == 0 && num5 >= 65535)
                        {
                            num5 = 1048575;
                        }
                        else if (num5 > 65535)
                        {
                            continue;
                        }
                    }
                    else
                    {
                        // For horizontal breaks, a span that starts at 0 and reaches 255 is
                        // widened to 16383. A longer span that starts elsewhere is dropped.
                        if (num3 > 65535)
                        {
                            continue;
                        }
                        else if ((num4 == 0) && (num5 >= 255))
                        {
                            num5 = 16383;
                        }
                        else if (num5 > 255)
                        {
                            continue;
                        }
                    }
                    points1[breakCount++] = new PageBreak(this, num3, num4, num5);
                }
            }
            Breaks = points1;
        }

        internal void Write(BiffWriter writer)
        {
            int num1 = 0;
            // These are the same limits Read applies, swapped for vertical breaks. Only breaks
            // that fit them are counted and written, and the record is omitted when none fit.
            int num2 = 65535;
            int num3 = 255;
            if (this.isVertical)
            {
                num2 = 255;
                num3 = 65535;
            }
            for (int i = 0; i < breakCount; i++)
            {
                if (Breaks[i].FitsBiff(num2, num3))
                {
                    num1++;
                }
            }
            if (num1 != 0)
            {
                writer.BeginRecord(isVertical ? BiffWriter.RecordPart.VerticalPageBreaks : BiffWriter.RecordPart.HorizontalPageBreaks);
                writer.WriteUInt16(num1);
                for (int j = 0; j < breakCount; j++)
                {
                    PageBreak point1 = Breaks[j];
                    if (point1.FitsBiff(num2, num3))
                    {
                        int num4;
                        int num5;
                        int num6;
                        // Each break that fits is written as the three values GetBiffValues
                        // returns for these limits.
                        point1.GetBiffValues(num2, num3, out num4, out num5, out num6);
                        writer.WriteUInt16(num4);
                        writer.WriteUInt16(num5);
                        writer.WriteUInt16(num6);
                    }
                }
                writer.EndRecord();
            }
        }
    }
}
