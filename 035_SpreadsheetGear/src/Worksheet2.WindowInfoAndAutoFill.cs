/*
 * Keeps two kinds of worksheet state: the scroll, activation and selection state of one pane of a
 * sheet window, and the splitting of an area into groups for auto fill and data series. A
 * ChartDescriptor pane stores its scroll row and column either in the window's paneSplit or on the
 * window itself, depending on its split kind. Its public members call EnsureLayout before they
 * read pane state, and its changes raise selection or dirty notifications. The nested reader
 * classes send sheetView, pane and selection XML attributes onto the window, or into fields that
 * the caller collects. AutoFiller narrows each line of an area into cells read into groups
 * (fillRange) and positions handed to Fill (sourceRange). BuildGroups passes the read cells
 * through FillGroup.Extend, which grows a group while cells classify alike and opens a new group
 * otherwise, then lets the groups take turns over the Fill positions.
 */
using System;

internal partial class Worksheet2 : IWorksheetBase, SpreadsheetGear.IWorksheet, SpreadsheetGear.ISheet, SpreadsheetGear.IPrintable, SpreadsheetGear.Advanced.Cells.IValues, SpreadsheetGear.IWorksheetWindowInfos, ISheetContent, SpreadsheetGear.ITab, IComparableWorksheet<Worksheet2>
{
    internal partial class ChartListener : SpreadsheetGear.IWorksheetWindowInfo, SpreadsheetGear.IPanes
    {
        internal partial class ChartDescriptor : SpreadsheetGear.IPane
        {
            /// <summary>
            /// Reads and writes the pane's top visible row; both accessors lay the window out
            /// first, so split and frozen state are current before the row is read or stored.
            /// </summary>
            int SpreadsheetGear.IPane.ScrollRow
            {
                get
                {
                    RefreshLayout();
                    return GetScrollRow();
                }
                set
                {
                    RefreshLayout();
                    // Only panes that are not on the row-split side are clamped to the window's
                    // minimum scroll row. For example, with a minimum of 4, setting 1 stores 4,
                    // while a RowSplit or BothSplit pane passes the value through to SetScrollRow
                    // unchanged.
                    if (!IsRowSplit())
                    {
                        int minRow = owner.GetMinScrollRow();
                        if (value < minRow)
                        {
                            value = minRow;
                        }
                    }

                    SetScrollRow(value);
                }
            }

            /// <summary>
            /// Layout runs first so that MakeActive's frozen check sees the current options.
            /// </summary>
            void SpreadsheetGear.IPane.Activate()
            {
                RefreshLayout();
                MakeActive();
            }
            /// <summary>
            /// Asks the window for the offset of this pane's kind; this is separate from the
            /// per-pane offset field that Assign and CopyFrom set.
            /// </summary>
            internal int GetPaneOffset() => owner.GetPaneOffset(paneKind);
            /// <summary>
            /// Unsplit and RowSplit panes read the left column kept in the window's paneSplit,
            /// while ColumnSplit and BothSplit panes read the window's own left column.
            /// SetScrollColumn writes to the same place for each kind, so a read after a write sees
            /// the new value.
            /// </summary>
            internal int GetScrollColumn()
            {
                if (!IsColumnSplit())
                {
                    return owner.paneSplit.GetLeftColumn();
                }

                return owner.GetLeftColumn();
            }
            internal void SetScrollColumn(int column)
            {
                // An unchanged column returns early, with no validation and no dirty flag.
                if (column != GetScrollColumn())
                {
                    ChangeTracker.ValidateColumn(column);
                    // For a column-split pane of a frozen window, the column is written only when
                    // XSplit is 0; otherwise the write is dropped. The Scroll flag below is still
                    // raised, because the requested value differed from the current one.
                    if (IsColumnSplit())
                    {
                        if (!owner.IsFrozen() || owner.paneSplit.XSplit == 0)
                        {
                            owner.SetLeftColumn(column);
                        }
                    }
                    else
                    {
                        owner.paneSplit.SetLeftColumn(column);
                    }

                    // Raised only after a real difference, whichever store took the value.
                    owner.MarkDirty(DirtyFlag.Scroll);
                }
            }
            /// <summary>
            /// Mirrors GetScrollColumn along rows: Unsplit and ColumnSplit panes read paneSplit's
            /// top row, while RowSplit and BothSplit panes read the window's top row.
            /// </summary>
            internal int GetScrollRow()
            {
                if (!IsRowSplit())
                {
                    return owner.paneSplit.GetTopRow();
                }

                return owner.GetTopRow();
            }
            internal void SetScrollRow(int row)
            {
                // Same pattern as SetScrollColumn: equal values are ignored, the row is validated,
                // and then the write goes to paneSplit or to the window. In a frozen window with a
                // non-zero YSplit, a row-split pane's write is skipped, but Scroll is still marked
                // dirty.
                if (row != GetScrollRow())
                {
                    ChangeTracker.ValidateRow(row);
                    if (IsRowSplit())
                    {
                        if (!owner.IsFrozen() || owner.paneSplit.YSplit == 0)
                        {
                            owner.SetTopRow(row);
                        }
                    }
                    else
                    {
                        owner.paneSplit.SetTopRow(row);
                    }

                    owner.MarkDirty(DirtyFlag.Scroll);
                }
            }
            /// <summary>
            /// Does nothing if this pane is already active or the window is frozen, so a frozen
            /// window keeps its current active pane. Otherwise it swaps the active pane, tells the
            /// worksheet, and marks ActivePane dirty, in that order.
            /// </summary>
            internal void MakeActive()
            {
                if (!ReferenceEquals(owner.activePane, this) && !owner.IsFrozen())
                {
                    owner.activePane = this;
                    owner.worksheet.OnActivePaneChanged();
                    owner.MarkDirty(DirtyFlag.ActivePane);
                }
            }

            /// <summary>
            /// owner must be assigned before SetCachedRange, because that call notifies
            /// owner.worksheet. The cached range and the pane range both start as the same
            /// single-cell range at row 0, column 0.
            /// </summary>
            internal ChartDescriptor(ChartListener listener, ChartListener.ChartRef kind)
            {
                owner = listener;
                paneKind = kind;
                SetCachedRange(paneRange = new CellRange(listener.worksheet, 0, 0));
            }
            /// <summary>
            /// Pane kinds are compared by equality, not as bits; BothSplit counts as both a column
            /// split and a row split.
            /// </summary>
            internal bool IsColumnSplit() => paneKind == ChartListener.ChartRef.BothSplit || paneKind == ChartListener.ChartRef.ColumnSplit;

            internal bool IsRowSplit() => paneKind == ChartListener.ChartRef.BothSplit || paneKind == ChartListener.ChartRef.RowSplit;
            /// <summary>
            /// Prefers the cached range set by the constructor, Assign or CopyFrom, and falls back
            /// to the merge-expanded pane range only when the cached range is null.
            /// </summary>
            internal CellRange GetActiveRange()
            {
                CellRange range = GetCachedRange();
                if (range != null)
                {
                    return range;
                }

                return GetPaneRange();
            }
            internal int GetOffset() => offset;

            internal ChartListener.ChartRef GetPaneType() => paneKind;

            /// <summary>
            /// Recreates a row 0, column 0 range if the pane range was cleared. It then re-expands
            /// the range to its whole merge area each time the worksheet dimensions version moves.
            /// For example, a pane range of B2 becomes B2:C3 after a merge over B2:C3 changes the
            /// version. Storing the new version stops the range from being expanded again until the
            /// next change.
            /// </summary>
            internal CellRange GetPaneRange()
            {
                if (paneRange == null)
                {
                    CellRange range = new CellRange(owner.worksheet, 0, 0);
                    SetCachedRange(range);
                    paneRange = range;
                }

                if (cachedVersion != owner.worksheet.dimensions.GetVersion())
                {
                    paneRange = (CellRange)paneRange.EntireMergeArea;
                    cachedVersion = owner.worksheet.dimensions.GetVersion();
                }

                return paneRange;
            }
            /// <summary>
            /// Public pane members call this before reading scroll state; it only delegates to the
            /// window.
            /// </summary>
            internal void RefreshLayout()
            {
                owner.EnsureLayout();
            }
            /// <summary>
            /// Within one worksheet, the two panes share the same range objects. Across worksheets,
            /// both ranges are rebound with WithWorksheet. cachedVersion is not copied, so this
            /// pane's next GetPaneRange compares against its own stored version. SetCachedRange
            /// also raises OnSelectionChanged on this pane's worksheet.
            /// </summary>
            internal void CopyFrom(ChartListener.ChartDescriptor other)
            {
                if (ReferenceEquals(owner.worksheet, other.owner.worksheet))
                {
                    SetCachedRange(other.GetCachedRange());
                    paneRange = other.paneRange;
                }
                else
                {
                    SetCachedRange(other.GetCachedRange().WithWorksheet(owner.worksheet));
                    paneRange = other.paneRange.WithWorksheet(owner.worksheet);
                }

                offset = other.offset;
            }
            /// <summary>
            /// Sets the cached range, narrows the offset into a ushort field (so it is meant to lie
            /// within 0 to 65535), and stores the pane range. The area is widened to its merge area
            /// only when expandMerge is set and the area is not whole rows or whole columns;
            /// whole-row or whole-column areas are stored as given. Clearing selectionCache makes
            /// the window rebuild it from the new ranges.
            /// </summary>
            internal void Assign(CellRange range, int newOffset, CellRange area, bool expandMerge)
            {
                SetCachedRange(range);
                offset = (ushort)newOffset;
                if (expandMerge && !area.IsEntireColumns && !area.IsEntireRows)
                {
                    area = (CellRange)area.EntireMergeArea;
                }

                paneRange = area;
                owner.selectionCache = null;
            }
            CellRange GetCachedRange() => cachedRange;

            /// <summary>
            /// Every assignment raises OnSelectionChanged, including during construction and when
            /// the range is unchanged.
            /// </summary>
            void SetCachedRange(CellRange range)
            {
                cachedRange = range;
                owner.worksheet.OnSelectionChanged();
            }
        }

        /// <summary>
        /// Reads the attributes of a sheetView element into window. Each case consumes its
        /// attribute either by reading it or by skipping it, and unrecognised names go to
        /// UnknownAttribute.
        /// </summary>
        sealed class SheetViewReader
        {
            public IXmlReader reader;

            public ChartListener window;

            internal void ReadSheetViewAttribute()
            {
                string name = reader.AttributeName();
                switch (name)
                {
                    case "windowProtection":
                        reader.SkipAttribute();
                        return;
                    case "showFormulas":
                        window.SetShowFormulas(reader.ReadBoolean());
                        return;
                    case "showGridLines":
                        window.SetShowGridLines(reader.ReadBoolean());
                        return;
                    case "showRowColHeaders":
                        window.SetShowRowColHeaders(reader.ReadBoolean());
                        return;
                    case "showZeros":
                        window.SetShowZeros(reader.ReadBoolean());
                        return;
                    case "rightToLeft":
                        window.SetRightToLeft(reader.ReadBoolean());
                        return;
                    case "tabSelected":
                        reader.SkipAttribute();
                        return;
                    case "showRuler":
                        reader.SkipAttribute();
                        return;
                    case "showOutlineSymbols":
                        window.SetShowOutlineSymbols(reader.ReadBoolean());
                        return;
                    case "defaultGridColor":
                        window.SetDefaultGridColor(reader.ReadBoolean());
                        return;
                    case "showWhiteSpace":
                        reader.SkipAttribute();
                        return;
                    case "view":
                        string view = reader.ReadString();
                        // The condition reduces to view != "pageBreakPreview", so "normal" and any
                        // other value leave the options alone. Only pageBreakPreview ORs in the
                        // flag, and nothing here clears it.
                        if (view == "normal" || !(view == "pageBreakPreview"))
                        {
                            break;
                        }

                        window.options = window.options | SheetOptions.PageBreakPreview;
                        return;
                    // Sets the window's own top row and left column. A pane element's topLeftCell
                    // instead goes to paneSplit.
                    case "topLeftCell":
                        int row = 0;
                        int column = 0;
                        reader.ReadCellReference(ref row, ref column);
                        window.SetTopRow(row);
                        window.SetLeftColumn(column);
                        return;
                    case "colorId":
                        window.SetGridColorIndex(reader.ReadInt32());
                        return;
                    // The unsigned zoom value is stored directly, with no range check at this
                    // point.
                    case "zoomScale":
                        window.zoom = reader.ReadUInt32();
                        return;
                    case "zoomScaleNormal":
                        reader.SkipAttribute();
                        return;
                    case "zoomScaleSheetLayoutView":
                        reader.SkipAttribute();
                        return;
                    case "zoomScalePageLayoutView":
                        reader.SkipAttribute();
                        return;
                    case "zoomToFit":
                        reader.SkipAttribute();
                        return;
                    case "workbookViewId":
                        reader.SkipAttribute();
                        return;

                    default:
                        reader.UnknownAttribute();
                        break;
                }
            }
            /// <summary>
            /// Child elements pane and selection are read by the window from the same XML reader.
            /// Selection also receives the worksheet, which its references are resolved against;
            /// pivotSelection and extLst are skipped whole.
            /// </summary>
            internal void ReadSheetViewChild()
            {
                switch (reader.ElementName())
                {
                    case "pane":
                        window.ReadPane(reader);
                        return;
                    case "selection":
                        window.ReadSelection(reader, window.worksheet);
                        return;
                    case "pivotSelection":
                        reader.SkipElement();
                        return;
                    case "extLst":
                        reader.SkipElement();
                        return;

                    default:
                        reader.UnknownElement();
                        return;
                }
            }
        }

        /// <summary>
        /// Reads the attributes of a pane element. Split sizes and the top-left cell go straight
        /// onto window.paneSplit, while the active pane kind is kept in paneKind for the caller.
        /// </summary>
        sealed class PaneReader
        {
            public IXmlReader reader;

            public ChartRef paneKind;

            public ChartListener window;

            internal void ReadPaneAttribute()
            {
                string name = reader.AttributeName();
                switch (name)
                {
                    // The split is read as a double and cast to int, which truncates toward zero:
                    // 2.9 becomes 2.
                    case "xSplit":
                        window.paneSplit.XSplit = (int)reader.ReadDouble();
                        return;
                    case "ySplit":
                        window.paneSplit.YSplit = (int)reader.ReadDouble();
                        return;
                    // Positions paneSplit, which is the store that non-split panes read through
                    // GetScrollRow and GetScrollColumn.
                    case "topLeftCell":
                        int row = 0;
                        int column = 0;
                        reader.ReadCellReference(ref row, ref column);
                        window.paneSplit.SetTopRow(row);
                        window.paneSplit.SetLeftColumn(column);
                        return;
                    case "activePane":
                        paneKind = ParsePaneKind(reader.ReadString(), reader);
                        return;
                    // The raw attribute value is compared. "frozen" adds both Frozen and
                    // FrozenNoSplit, "frozenSplit" adds only Frozen, and any other value adds
                    // nothing. The flags are only ORed in and are never cleared here.
                    case "state":
                        string state = reader.CurrentAttribute().Value;
                        if (state == "frozen")
                        {
                            window.options = window.options | (SheetOptions.Frozen | SheetOptions.FrozenNoSplit);
                        }
                        else if (state == "frozenSplit")
                        {
                            window.options = window.options | SheetOptions.Frozen;
                        }

                        return;

                    default:
                        reader.UnknownAttribute();
                        return;
                }
            }
        }

        /// <summary>
        /// Collects the attributes of one selection element into public fields for the caller;
        /// attributes that are absent leave their field at its default.
        /// </summary>
        sealed class SelectionReader
        {
            public IXmlReader reader;

            public ChartRef paneKind;

            public CellRange activeCell;

            public Worksheet2 worksheet;

            public int activeCellIndex;

            public CellRange selectedRange;

            internal void ReadSelectionAttribute()
            {
                switch (reader.AttributeName())
                {
                    case "pane":
                        paneKind = ParsePaneKind(reader.ReadString(), reader);
                        return;
                    case "activeCell":
                        // Resolved through the worksheet's Cells indexer using the attribute text,
                        // then cast to CellRange.
                        activeCell = (CellRange)worksheet.Cells[reader.ReadString()];
                        return;
                    // Both attribute spellings feed the same field.
                    case "activeCellIndex":
                    case "activeCellId":
                        activeCellIndex = reader.ReadInt32();
                        return;
                    case "sqref":
                        // Resolved against the reader's reference context, not through the Cells
                        // indexer used for activeCell.
                        selectedRange = CellRange.FromReference(worksheet, reader.ReferenceContext(), reader.ReadString());
                        return;

                    default:
                        reader.UnknownAttribute();
                        return;
                }
            }
        }
        /// <summary>
        /// Single-bit flags stored in a ushort. DefaultFlags (479) is the union of bits 1, 2, 4, 8,
        /// 16, 64, 128 and 256, and ExtendedFlags (182) is the union of bits 2, 4, 16, 32 and 128.
        /// </summary>
        [FlagsAttribute]
        internal enum SheetOptions : ushort
        {
            ShowFormulas = 1,
            ShowGridLines = 2,
            ShowRowColHeaders = 4,
            Frozen = 8,
            ShowZeros = 16,
            RightToLeft = 32,
            TabSelected = 64,
            ShowRuler = 128,
            FrozenNoSplit = 256,
            ShowWhiteSpace = 512,
            ShowOutlineSymbols = 1024,
            PageBreakPreview = 2048,
            DefaultFlags = 479,
            ExtendedFlags = 182,
        }

        /// <summary>
        /// BothSplit (3) equals RowSplit | ColumnSplit numerically, but IsRowSplit and
        /// IsColumnSplit test each kind by equality.
        /// </summary>
        internal enum ChartRef
        {
            Unsplit = 0,
            RowSplit = 1,
            ColumnSplit = 2,
            BothSplit = 3,
        }
    }

    partial struct AutoFiller
    {
        private Worksheet2 worksheet;

        /// <summary>
        /// BuildGroups reads the cells of fillRange into groups, then hands the positions of
        /// sourceRange to the groups' Fill.
        /// </summary>
        private AreaRef fillRange;

        private AreaRef sourceRange;

        private FillDirection direction;

        private SpreadsheetGear.DataSeriesType seriesType;

        private SpreadsheetGear.DataSeriesDate dateUnit;

        /// <summary>
        /// Starts as +1 for Down and Right and -1 for Up and Left. It is replaced by the caller's
        /// step only in the second Initialize, for non-AutoFill types without autoStep. stop is NaN
        /// whenever no stop is taken.
        /// </summary>
        private double step;

        private double stop;

        /// <summary>
        /// When set, Fill positions start at the beginning of fillRange rather than sourceRange,
        /// non-numeric first cells still open number groups, and format differences do not split
        /// groups.
        /// </summary>
        private bool autoStep;

        /// <summary>
        /// A new list is created for each BuildGroups call and cleared for each line; only the
        /// groups of the most recent line stay in it.
        /// </summary>
        private System.Collections.Generic.List<AutoFiller.FillGroup> groups;
        /// <summary>
        /// Down and Right walk toward higher indexes; Up and Left walk toward lower ones.
        /// </summary>
        static bool IsForwardDirection(FillDirection fillDirection) => fillDirection == FillDirection.Down || fillDirection == FillDirection.Right;
        /// <summary>
        /// Uses separate fill and source areas as given, sets the step to ±1 from the direction
        /// with no stop, and sets autoStep when type is non-zero and trend is set. BuildGroups then
        /// runs once over the whole areas.
        /// </summary>
        internal void Initialize(Worksheet2 sheet, AreaRef fillArea, AreaRef sourceArea, FillDirection fillDirection, SpreadsheetGear.DataSeriesType type, SpreadsheetGear.DataSeriesDate date, bool trend)
        {
            worksheet = sheet;
            fillRange = fillArea;
            sourceRange = sourceArea;
            direction = fillDirection;
            seriesType = type;
            dateUnit = date;
            step = IsForwardDirection(fillDirection) ? 1 : -1;
            stop = double.NaN;
            autoStep = type != 0 && trend;
            BuildGroups();
        }
        /// <summary>
        /// Takes one area and, for each column (Down, Up) or row (Right, Left), narrows fillRange
        /// and sourceRange to that line, then calls BuildGroups. fillRange and sourceRange both
        /// start as the full area, and the sides that no case resets keep the area's bounds.
        /// </summary>
        internal void Initialize(Worksheet2 sheet, AreaRef area, FillDirection fillDirection, SpreadsheetGear.DataSeriesType type, SpreadsheetGear.DataSeriesDate date, double stepValue, double stopValue, bool trend)
        {
            worksheet = sheet;
            fillRange = area;
            sourceRange = area;
            direction = fillDirection;
            seriesType = type;
            dateUnit = date;
            autoStep = false;
            double initialStep = IsForwardDirection(fillDirection) ? 1 : -1;
            step = initialStep;
            stop = double.NaN;
            // Only Linear and Growth turn trend into autoStep; the first overload uses any
            // non-zero type instead.
            switch (type)
            {
                case SpreadsheetGear.DataSeriesType.DataSeriesLinear:
                case SpreadsheetGear.DataSeriesType.Growth:
                    autoStep = trend;
                    break;
            }

            // The caller's step and stop apply to every non-AutoFill type without autoStep;
            // AutoFill and trend fills keep ±1 and NaN.
            if (type != SpreadsheetGear.DataSeriesType.AutoFill && !autoStep)
            {
                step = stepValue;
                stop = stopValue;
            }

            switch (fillDirection)
            {
                case FillDirection.Down:
                    for (int column = area.FirstColumn(); column <= area.LastColumn(); column++)
                    {
                        CellBlock block = sheet.GetColumnBlock(column);
                        int lastRow = area.FirstRow();
                        // The non-short-circuit | evaluates both sides, which gives the same
                        // result as || here.
                        if (type == SpreadsheetGear.DataSeriesType.AutoFill | trend)
                        {
                            // The read part ends at the last row the column block stores, or at
                            // the area's last row if that is smaller. For example, rows 2 to 10
                            // with a block length of 5 give lastRow 4, so rows 2 to 4 are read and
                            // rows 5 to 10 are Fill positions.
                            lastRow = System.Math.Min(area.LastRow(), block.Length() - 1);
                            if (lastRow < area.FirstRow())
                            {
                                continue;
                            }

                            // A column whose stored rows reach the bottom of the area leaves no
                            // Fill positions, so it is skipped unless trend is set.
                            if (lastRow >= area.LastRow() && !trend)
                            {
                                continue;
                            }
                        }
                        else if (area.FirstRow() >= block.Length() || !block.HasValueAt(area.FirstRow()))
                        {
                            // For other series types only the first row is read, and the column is
                            // skipped if that row lies past the block or holds no value.
                            continue;
                        }

                        // fillRange's first row is still the area's first row; these settings
                        // confine both ranges to this column, on either side of lastRow.
                        fillRange.SetLastRow(lastRow);
                        sourceRange.SetFirstRow(lastRow + 1);
                        fillRange.SetFirstColumn(column);
                        fillRange.SetLastColumn(column);
                        sourceRange.SetFirstColumn(column);
                        sourceRange.SetLastColumn(column);
                        BuildGroups();
                    }

                    break;
                case FillDirection.Right:
                    for (int row = area.FirstRow(); row <= area.LastRow(); row++)
                    {
                        int lastColumn = area.FirstColumn();
                        if (type == SpreadsheetGear.DataSeriesType.AutoFill | trend)
                        {
                            // Starts at the last column that the sheet has blocks for, then scans
                            // left to the last cell in the row that holds a value, stopping at the
                            // area's first column. For example, columns 1 to 8 with values in 1 to
                            // 3 give lastColumn 3: columns 1 to 3 are read and 4 to 8 are Fill
                            // positions.
                            lastColumn = System.Math.Min(area.LastColumn(), sheet.columnBlocks.Length - 1);
                            while (lastColumn > area.FirstColumn() && !sheet.HasValueAt(row, lastColumn))
                            {
                                lastColumn--;
                            }

                            // This is break, not continue: a row with no Fill positions ends the
                            // loop, and the remaining rows are not processed.
                            if (lastColumn < area.FirstColumn() || lastColumn >= area.LastColumn())
                            {
                                break;
                            }
                        }
                        else
                        {
                            // Non-AutoFill series read only the first column of each row.
                            lastColumn = area.FirstColumn();
                        }

                        fillRange.SetLastColumn(lastColumn);
                        sourceRange.SetFirstColumn(lastColumn + 1);
                        fillRange.SetFirstRow(row);
                        fillRange.SetLastRow(row);
                        sourceRange.SetFirstRow(row);
                        sourceRange.SetLastRow(row);
                        BuildGroups();
                    }

                    break;
                case FillDirection.Up:
                    for (int column = area.FirstColumn(); column <= area.LastColumn(); column++)
                    {
                        CellBlock block = sheet.GetColumnBlock(column);
                        int firstRow = area.LastRow();
                        if (type == SpreadsheetGear.DataSeriesType.AutoFill | trend)
                        {
                            // Skips the column if the area starts past its stored rows, then scans
                            // down from the top to the first row holding a value, stopping at the
                            // last row. For example, rows 2 to 10 with the first value at row 7
                            // read rows 7 to 10 and leave rows 2 to 6 as Fill positions.
                            int topRow = area.FirstRow();
                            if (topRow >= block.Length())
                            {
                                continue;
                            }

                            firstRow = topRow;
                            while (firstRow < area.LastRow() && !block.HasValueAt(firstRow))
                            {
                                firstRow++;
                            }

                            // A value already at the top row leaves nothing above it, so the
                            // column is skipped unless trend is set.
                            if (firstRow <= area.FirstRow() && !trend)
                            {
                                continue;
                            }
                        }
                        else if (area.FirstRow() >= block.Length() || !block.HasValueAt(area.LastRow()))
                        {
                            // Non-AutoFill series read only the bottom row, which must hold a
                            // value inside the stored block.
                            continue;
                        }

                        fillRange.SetFirstRow(firstRow);
                        sourceRange.SetLastRow(firstRow - 1);
                        fillRange.SetFirstColumn(column);
                        fillRange.SetLastColumn(column);
                        sourceRange.SetFirstColumn(column);
                        sourceRange.SetLastColumn(column);
                        BuildGroups();
                    }

                    break;
                case FillDirection.Left:
                    for (int row = area.FirstRow(); row <= area.LastRow(); row++)
                    {
                        int firstColumn = area.LastColumn();
                        if (type == SpreadsheetGear.DataSeriesType.AutoFill | trend)
                        {
                            // Scans right from the first column to the first cell holding a value.
                            // If none is found through the last column, break ends processing of
                            // all later rows.
                            firstColumn = area.FirstColumn();
                            if (firstColumn >= sheet.columnBlocks.Length)
                            {
                                continue;
                            }

                            while (firstColumn < area.LastColumn() && !sheet.HasValueAt(row, firstColumn))
                            {
                                firstColumn++;
                            }

                            if (firstColumn >= area.LastColumn() && !sheet.HasValueAt(row, firstColumn))
                            {
                                break;
                            }
                        }
                        else
                        {
                            // Non-AutoFill series read only the last column of each row.
                            firstColumn = area.LastColumn();
                        }

                        // Columns from firstColumn to the last column are read; the columns to
                        // their left are Fill positions.
                        fillRange.SetFirstColumn(firstColumn);
                        sourceRange.SetLastColumn(firstColumn - 1);
                        fillRange.SetFirstRow(row);
                        fillRange.SetLastRow(row);
                        sourceRange.SetFirstRow(row);
                        sourceRange.SetLastRow(row);
                        BuildGroups();
                    }

                    break;
            }
        }
        /// <summary>
        /// For each line of fillRange, reads its cells in fill order into a chain of FillGroups. It
        /// then walks the matching sourceRange positions, handing each position to the groups in
        /// turn.
        /// </summary>
        internal void BuildGroups()
        {
            CellBlock.CellValue2 value;
            value = default(CellBlock.CellValue2);
            CellBlock.Cursor cursor;
            cursor = default(CellBlock.Cursor);
            groups = new System.Collections.Generic.List<AutoFiller.FillGroup>();
            switch (direction)
            {
                case FillDirection.Down:
                    for (int column = fillRange.FirstColumn(); column <= fillRange.LastColumn(); column++)
                    {
                        groups.Clear();
                        AutoFiller.FillGroup group = new AutoFiller.FillGroup();
                        groups.Add(group);
                        // AutoFiller is a struct, so the group stores a copy of it taken at this
                        // moment, holding the current ranges, autoStep and the groups list
                        // reference.
                        group.Initialize(this, column, true, true);
                        CellBlock block = worksheet.GetColumnBlock(column);
                        int index;
                        AutoFiller.FillGroup next;
                        for (int row = fillRange.FirstRow(); row <= fillRange.LastRow(); row++)
                        {
                            // TryLocate places the cursor and value on this row; Extend reads the
                            // cell through them.
                            block.TryLocate(row, ref cursor, ref value);
                            // Extend returns the same group while the cell continues it. Otherwise
                            // it returns a new group that already holds this cell, and that group
                            // is appended.
                            next = group.Extend(row, block, ref cursor, ref value, worksheet.GetCell(row, column).GetFormat());
                            if (!ReferenceEquals(next, group))
                            {
                                groups.Add(group = next);
                            }
                        }

                        // Only the last group is completed here; earlier groups were completed
                        // inside Extend when they were replaced. The argument is true when the
                        // whole line formed a single group.
                        group.Complete(groups.Count == 1);
                        index = 0;
                        // With autoStep, Fill positions begin at the first read row, so the read
                        // cells are covered as well as sourceRange.
                        int position = autoStep ? fillRange.FirstRow() : sourceRange.FirstRow();
                        // Groups take turns in round robin: with groups A and B, A fills from
                        // position, then B continues from where A left it, then A again. Each Fill
                        // advances position, and the loop ends once position passes the end or a
                        // Fill returns false.
                        while (position <= sourceRange.LastRow())
                        {
                            AutoFiller.FillGroup current = groups[index];
                            if (++index == groups.Count)
                            {
                                index = 0;
                            }

                            if (!current.Fill(ref position, sourceRange.LastRow(), groups.Count))
                            {
                                break;
                            }
                        }
                    }

                    break;
                case FillDirection.Right:
                    for (int row = fillRange.FirstRow(); row <= fillRange.LastRow(); row++)
                    {
                        groups.Clear();
                        AutoFiller.FillGroup group = new AutoFiller.FillGroup();
                        groups.Add(group);
                        // Row lines pass rowGroup as false because positions along the line are
                        // columns.
                        group.Initialize(this, row, false, true);
                        int index;
                        CellBlock block;
                        AutoFiller.FillGroup next;
                        for (int column = fillRange.FirstColumn(); column <= fillRange.LastColumn(); column++)
                        {
                            // Each column has its own block, and TryLocate finds this row within
                            // it.
                            block = worksheet.GetColumnBlock(column);
                            block.TryLocate(row, ref cursor, ref value);
                            next = group.Extend(column, block, ref cursor, ref value, worksheet.GetCell(row, column).GetFormat());
                            if (!ReferenceEquals(next, group))
                            {
                                groups.Add(group = next);
                            }
                        }

                        group.Complete(groups.Count == 1);
                        index = 0;
                        // Same start rule as the Down case, along columns.
                        int position = autoStep ? fillRange.FirstColumn() : sourceRange.FirstColumn();
                        while (position <= sourceRange.LastColumn())
                        {
                            AutoFiller.FillGroup current = groups[index];
                            if (++index == groups.Count)
                            {
                                index = 0;
                            }

                            if (!current.Fill(ref position, sourceRange.LastColumn(), groups.Count))
                            {
                                break;
                            }
                        }
                    }

                    break;
                case FillDirection.Up:
                    for (int column = fillRange.FirstColumn(); column <= fillRange.LastColumn(); column++)
                    {
                        groups.Clear();
                        AutoFiller.FillGroup group = new AutoFiller.FillGroup();
                        groups.Add(group);
                        // Up is a backward row walk, so the group is told it is not moving
                        // forward.
                        group.Initialize(this, column, true, false);
                        CellBlock block = worksheet.GetColumnBlock(column);
                        int index;
                        AutoFiller.FillGroup next;
                        // Read cells are visited from bottom to top, so the last cell visited is
                        // the one next to the Fill positions above.
                        for (int row = fillRange.LastRow(); row >= fillRange.FirstRow(); row--)
                        {
                            block.TryLocate(row, ref cursor, ref value);
                            next = group.Extend(row, block, ref cursor, ref value, worksheet.GetCell(row, column).GetFormat());
                            if (!ReferenceEquals(next, group))
                            {
                                groups.Add(group = next);
                            }
                        }

                        group.Complete(groups.Count == 1);
                        index = 0;
                        // Backward fills start at the high end and count down toward sourceRange's
                        // first row.
                        int position = autoStep ? fillRange.LastRow() : sourceRange.LastRow();
                        while (position >= sourceRange.FirstRow())
                        {
                            AutoFiller.FillGroup current = groups[index];
                            if (++index == groups.Count)
                            {
                                index = 0;
                            }

                            if (!current.Fill(ref position, sourceRange.FirstRow(), groups.Count))
                            {
                                break;
                            }
                        }
                    }

                    break;

                case FillDirection.Left:
                    for (int row = fillRange.FirstRow(); row <= fillRange.LastRow(); row++)
                    {
                        groups.Clear();
                        AutoFiller.FillGroup group = new AutoFiller.FillGroup();
                        groups.Add(group);
                        group.Initialize(this, row, false, false);
                        int index;
                        CellBlock block;
                        AutoFiller.FillGroup next;
                        // Left reads columns from right to left, mirroring Up along rows.
                        for (int column = fillRange.LastColumn(); column >= fillRange.FirstColumn(); column--)
                        {
                            block = worksheet.GetColumnBlock(column);
                            block.TryLocate(row, ref cursor, ref value);
                            next = group.Extend(column, block, ref cursor, ref value, worksheet.GetCell(row, column).GetFormat());
                            if (!ReferenceEquals(next, group))
                            {
                                groups.Add(group = next);
                            }
                        }

                        group.Complete(groups.Count == 1);
                        index = 0;
                        // Starts at the rightmost position and counts down toward sourceRange's
                        // first column.
                        int position = autoStep ? fillRange.LastColumn() : sourceRange.LastColumn();
                        while (position >= sourceRange.FirstColumn())
                        {
                            AutoFiller.FillGroup current = groups[index];
                            if (++index == groups.Count)
                            {
                                index = 0;
                            }

                            if (!current.Fill(ref position, sourceRange.FirstColumn(), groups.Count))
                            {
                                break;
                            }
                        }
                    }

                    break;
            }
        }

        partial class FillGroup
        {
            /// <summary>
            /// A copy of the AutoFiller made by Initialize; reading autoStep and worksheet through
            /// it sees the values as they were at that moment.
            /// </summary>
            AutoFiller owner;

            /// <summary>
            /// The kind that the group's first cell classified as. It can be demoted to Copy when
            /// later cells break a list or sequence stride.
            /// </summary>
            FillMatchResult matchResult;

            System.Collections.Generic.List<int> matchedIndexes;

            System.Collections.Generic.List<double> matchedValues;

            ColorInfo formatKey;

            DateSpan fillKey;

            double lastNumber;

            int runLength;

            int spanCount;

            const double sentinelValue = 7000005;

            bool isPending;

            bool isSingleton;

            bool isTerminal;

            double minValue;

            double maxValue;

            double prevValue;

            int startIndex;

            int matchStart;

            /// <summary>
            /// Kept from the first cell's Classify call; later Text cells compare it with
            /// candidateList's length before joining a Copy group.
            /// </summary>
            int matchOffset;

            /// <summary>
            /// The sequence value of the latest cell to continue the stride; it is compared against
            /// each new cell's value plus stepDirection.
            /// </summary>
            long lastSequenceValue;

            /// <summary>
            /// Starts at ±1 from the direction. For sequence groups it is reset at the second
            /// member to the difference of the first two values.
            /// </summary>
            int stepDirection;

            /// <summary>
            /// The list index of the latest matched name in a CustomList group.
            /// </summary>
            int cursorPosition;

            /// <summary>
            /// The forward distance between list items in a CustomList group. It is ±1 until a
            /// second member sets it.
            /// </summary>
            int cycleLength;

            FillCycleKind cycleKind;

            System.Collections.Generic.List<string> matchedNames;

            bool isRowGroup;

            bool isForward;

            int groupIndex;

            int startPosition;

            int memberCount;

            Worksheet2 GetOwnerWorksheet() => owner.worksheet;

            /// <summary>
            /// For example, a group starting at 4 with 3 members gives 6. Backward groups record
            /// their first visited position as startPosition.
            /// </summary>
            int GetEndPosition() => startPosition + memberCount - 1;
            /// <summary>
            /// Only stores identity and direction; the first Extend call sets the remaining state.
            /// </summary>
            internal void Initialize(AutoFiller filler, int index, bool rowGroup, bool forward)
            {
                owner = filler;
                groupIndex = index;
                isRowGroup = rowGroup;
                isForward = forward;
            }

            /// <summary>
            /// Formats match when their flags are equal, or when one is General and the other
            /// Numeric. If the first is General but the second is not Numeric, the answer is false
            /// with no further tests.
            /// </summary>
            bool IsSameFormat(ColorInfo first, ColorInfo second)
            {
                ColorInfo.ColorFlags firstFlags = first.GetFlags();
                ColorInfo.ColorFlags secondFlags = second.GetFlags();
                if (firstFlags == secondFlags)
                {
                    return true;
                }

                if ((firstFlags & ColorInfo.ColorFlags.General) != 0)
                {
                    if ((secondFlags & ColorInfo.ColorFlags.Numeric) != 0)
                    {
                        return true;
                    }
                }
                else if ((secondFlags & ColorInfo.ColorFlags.General) != 0)
                {
                    if ((firstFlags & ColorInfo.ColorFlags.Numeric) != 0)
                    {
                        return true;
                    }
                }
                else
                {
                    // When neither format is General and either carries a bit of mask 384, the
                    // formats match only if both or neither have Date or Time. Otherwise, if
                    // either has bit 64, they match only when both have it; any other unequal pair
                    // differs.
                    if ((((ushort)firstFlags | (ushort)secondFlags) & 384) != 0)
                    {
                        return ((firstFlags & (ColorInfo.ColorFlags.Date | ColorInfo.ColorFlags.Time)) != 0) == ((secondFlags & (ColorInfo.ColorFlags.Date | ColorInfo.ColorFlags.Time)) != 0);
                    }

                    if ((((ushort)firstFlags | (ushort)secondFlags) & 64) != 0)
                    {
                        return ((ushort)firstFlags & 64) == ((ushort)secondFlags & 64);
                    }
                }

                return false;
            }
            /// <summary>
            /// Adds one cell to the group, or closes the group and returns a new group started with
            /// the cell. The caller must use the returned group from then on.
            /// </summary>
            internal AutoFiller.FillGroup Extend(int position, CellBlock block, ref CellBlock.Cursor cursor, ref CellBlock.CellValue2 value, ColorInfo format)
            {
                bool isAutoStep = owner.autoStep;
                // The first cell fixes the start position, count, format and default step, and
                // classifies into the candidateList field.
                if (memberCount == 0)
                {
                    startPosition = position;
                    memberCount = 1;
                    formatKey = format;
                    stepDirection = isForward ? 1 : -1;
                    matchResult = Classify(block, ref cursor, ref value, ref candidateList, out matchStart, out matchOffset, out lastSequenceValue, out matchedNames, out cursorPosition);
                    if (matchResult == FillMatchResult.Number)
                    {
                        AddNumber(value.AsNumber());
                    }
                    else if (isAutoStep)
                    {
                        matchResult = FillMatchResult.Number;
                    }
                    else if (matchResult == FillMatchResult.CustomList)
                    {
                        // The cycle stays at ±1 until a second list member fixes it; the case
                        // pattern is taken from the first text.
                        cycleLength = stepDirection;
                        ResolveCycleKind(ref candidateList);
                    }

                    return this;
                }

                // The | always evaluates IsSameFormat; under autoStep, format differences are
                // ignored.
                if (IsSameFormat(format, formatKey) | isAutoStep)
                {
                    int start, offset;
                    long sequenceValue;
                    System.Collections.Generic.List<string> names;
                    int listIndex;
                    CellContext context = GetOwnerWorksheet().cellContext;
                    // Later cells classify into the worksheet's shared text buffer, which the
                    // default case compares with candidateList.
                    FillMatchResult result = Classify(block, ref cursor, ref value, ref GetOwnerWorksheet().cellContext.textBuffer, out start, out offset, out sequenceValue, out names, out listIndex);
                    if (result == matchResult)
                    {
                        switch (result)
                        {
                            // Copy and Empty groups grow with no further checks.
                            case FillMatchResult.Copy:
                            case FillMatchResult.Empty:
                                memberCount++;
                                return this;
                            case FillMatchResult.Number:
                                memberCount++;
                                AddNumber(value.AsNumber());
                                return this;
                            case FillMatchResult.CustomList:
                                // The list must be the same object the group started with, not
                                // just equal content.
                                if (!ReferenceEquals(matchedNames, names))
                                {
                                    break;
                                }

                                memberCount++;
                                // The second member fixes the cycle. The same list index as the
                                // first demotes the group to Copy. Otherwise cycleLength is the
                                // forward distance mod the list size: with 7 names, index 5 then
                                // index 1 gives 7 - (5 - 1) = 3, and the check below holds because
                                // (5 + 3) % 7 = 1.
                                if (memberCount == 2)
                                {
                                    if (cursorPosition == listIndex)
                                    {
                                        matchResult = FillMatchResult.Copy;
                                        return this;
                                    }

                                    if (cursorPosition < listIndex)
                                    {
                                        cycleLength = listIndex - cursorPosition;
                                    }
                                    else
                                    {
                                        cycleLength = names.Count - (cursorPosition - listIndex);
                                    }
                                }

                                // Later members must keep the same stride. A break demotes the
                                // group to Copy, but the cell stays counted.
                                if ((cursorPosition + cycleLength) % names.Count == listIndex)
                                {
                                    cursorPosition = listIndex;
                                    // Backward groups take the case pattern again from each newly
                                    // matched text.
                                    if (!isForward)
                                    {
                                        ResolveCycleKind(ref GetOwnerWorksheet().cellContext.textBuffer);
                                    }

                                    return this;
                                }

                                matchResult = FillMatchResult.Copy;
                                return this;
                            default:
                                // Other classifications continue only when the text part matches
                                // candidateList and starts at the same offset.
                                if (!context.textBuffer.SameAs(ref candidateList) || start != matchStart)
                                {
                                    break;
                                }

                                memberCount++;
                                // The second member sets the step from the two sequence values.
                                // For example, 3 then 5 gives 2, so a third cell must carry 7, or
                                // the group becomes Copy while keeping that cell.
                                if (memberCount == 2)
                                {
                                    stepDirection = (int)(sequenceValue - lastSequenceValue);
                                }

                                if (sequenceValue == lastSequenceValue + stepDirection)
                                {
                                    lastSequenceValue = sequenceValue;
                                    return this;
                                }

                                matchResult = FillMatchResult.Copy;
                                return this;
                        }
                    }

                    // A Text cell still joins a Copy group when candidateList's length plus
                    // matchOffset is non-zero.
                    if (result == FillMatchResult.Text && matchResult == FillMatchResult.Copy && candidateList.Length() + matchOffset != 0)
                    {
                        memberCount++;
                        return this;
                    }

                    // Blank cells are absorbed into a number group instead of starting a new
                    // group.
                    if (matchResult == FillMatchResult.Number && value.IsBlank())
                    {
                        memberCount++;
                        return this;
                    }

                    // Under autoStep, a number group takes any cell that reached this point.
                    if (matchResult == FillMatchResult.Number & isAutoStep)
                    {
                        memberCount++;
                        return this;
                    }
                }

                // The cell did not fit, so this group is closed and a new group with the same
                // owner, line and direction takes the cell as its first member.
                Complete(false);
                AutoFiller.FillGroup nextGroup = new AutoFiller.FillGroup();
                nextGroup.Initialize(owner, groupIndex, isRowGroup, isForward);
                nextGroup.Extend(position, block, ref cursor, ref value, format);
                return nextGroup;
            }
            /// <summary>
            /// Counts the characters that the case map reports as upper case. All upper case gives
            /// UpperCase, an upper-case first character gives Capitalized, and anything else gives
            /// LowerCase. Empty text has 0 of 0 upper and so gives UpperCase.
            /// </summary>
            void ResolveCycleKind(ref SparseMap text)
            {
                bool firstUpper = false;
                int upperCount = 0;
                int length = text.Length();
                HeaderCodeMap caseMap = GetOwnerWorksheet().cellContext.GetCaseMap();
                for (int i = 0; i < length; i++)
                {
                    if (caseMap.IsUpper(text.CharAt(i)))
                    {
                        upperCount++;
                        if (i == 0)
                        {
                            firstUpper = true;
                        }
                    }
                }

                if (upperCount == length)
                {
                    cycleKind = FillCycleKind.UpperCase;
                    return;
                }

                if (firstUpper)
                {
                    cycleKind = FillCycleKind.Capitalized;
                    return;
                }

                cycleKind = FillCycleKind.LowerCase;
            }
        }
    }
}
