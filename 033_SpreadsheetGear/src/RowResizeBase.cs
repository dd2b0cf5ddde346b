/*
 * Resizes rows when a row boundary is dragged. UpdateBoundaries turns the drag offset into a
 * clamped, converted size stored in newColumnWidth and newRowHeight. ResizeRows later reads
 * newRowHeight back as a change, applies it to the current row height, and runs a row-size
 * command. The nested auto-fit variant replaces the drag with an auto-fit and passes only two
 * operation kinds on to validation.
 */
using SpreadsheetGear;
using System;

internal abstract class RowResizeBase : RowResizeContext
{
    internal RowResizeBase(WorkbookViewBase view, RowLayoutState state) : base(view, state) { }

    #region Methods

    internal override void UpdateBoundaries()
    {
        var axisData = AxisData;
        int commandSize = CommandSize + SizeAdjust;
        // The new size is AxisData.Size plus the change, so this floor keeps it from going below
        // zero. With CommandSize 100, SizeAdjust -50 and axis size 30, the sum 50 is raised to 70,
        // a change of -30 that takes the row to 0.
        commandSize = Math.Max(commandSize, CommandSize - axisData.Size);
        commandSize = Workbook.Prot8PointSizeInBytes(commandSize);
        // Both results hold the same converted size and differ only in the minimum passed first.
        newColumnWidth = new CellValue2(Workbook.MinColumnWidthTwips, commandSize);
        newRowHeight = new CellValue2(Workbook.MinRowHeightTwips, commandSize);
    }

    internal override ClipboardResult<bool> ResizeRows(Context context, bool redo)
    {
        if (redo)
        {
            // The redo path does not read the stored size. It sends size 0 with the true flag for
            // the entire rows of the target range.
            var command = new ConditionCommands.RowSizeCommand(TargetRange.EntireRow, 0d, true);
            command.ReselectOnUndoRedo = TargetRange.IsEntireRows;
            return ExecuteInternal(context, command, true);
        }
        else
        {
            // The size change is read back from newRowHeight, which UpdateBoundaries fills from
            // the clamped value with the row-height minimum.
            int currentAxisSize = newRowHeight.Value - CommandSize;
            // A zero change issues no command and returns a false result.
            if (currentAxisSize != 0)
            {
                var transform = AcquireTransform();
                // The finally block releases the transform even when GetNewSize or the command
                // throws.
                try
                {
                    int newSizeInPixels = AxisData.Size + currentAxisSize;
                    // The transform converts the pixel size into the size value the row command
                    // takes.
                    double newSize = transform.GetNewSize(newSizeInPixels);
                    var rowCommand = new ConditionCommands.RowSizeCommand(TargetRange, newSize, false);
                    // Reselection on undo and redo happens only when the target is made of whole
                    // rows.
                    rowCommand.ReselectOnUndoRedo = TargetRange.IsEntireRows;
                    return ExecuteInternal(context, rowCommand, true);
                }
                finally
                {
                    ReleaseTransform();
                }
            }
            else
                return ActionHelper.CreateResult(false);
        }
    }

    internal override CursorKind GetResizeKind(OperationRequest request)
    {
        if (!IsAdjustAllowed)
            return CursorKind.Disabled;
        return CursorKind.Enabled;
    }

    internal override ClipboardResult<ResizeOutcome> ExecuteResize(Context context, OperationRequest request)
    {
        return Resizer.ApplyResize(context, View, request.Location, request.Modifiers, this);
    }

    private IRange TargetRange
    {
        get
        {
            // A resize that starts on a row inside a whole-row selection applies to every selected
            // row. Otherwise only the dragged row is targeted, through its cell in column 0.
            if (Selection.IsEntireRows && SelectionInfo.ContainsRow(AxisData.Row))
                return Selection;
            return Worksheet.Cells[AxisData.Row, 0];
        }
    }

    #endregion

    #region Class AutoFitRowResize

    /// <summary>
    /// Shares the row target and boundary logic, but a request here auto-fits instead of dragging
    /// and always shows the default cursor.
    /// </summary>
    internal abstract class AutoFitRowResize : RowResizeBase
    {
        internal AutoFitRowResize(WorkbookViewBase view, RowLayoutState state) : base(view, state) { }

        internal override CursorKind GetResizeKind(OperationRequest request)
        {
            return CursorKind.Default;
        }

        internal override ClipboardResult<ResizeOutcome> ExecuteResize(Context context, OperationRequest request)
        {
            return AutoFitter.AutoFit(context, request.Location, request.Modifiers, true, this);
        }

        internal override ClipboardResult<ChartComponent> ValidateRowAction(Context context, OperationRequest request)
        {
            // Only Base2 and RowReadOnly requests reach the base validation. Every other kind is
            // disabled.
            switch (request.Kind)
            {
                case Context.OperationKind.Base2:
                case Context.OperationKind.RowReadOnly:
                    return base.ValidateRowAction(context, request);
                default:
                    return ChartComponent.Disabled;
            }
        }

        internal override ClipboardResult<ChartComponent> ValidateRowActionStrict(Context context, OperationRequest request)
        {
            switch (request.Kind)
            {
                case Context.OperationKind.Base2:
                case Context.OperationKind.RowReadOnly:
                    return base.ValidateRowActionStrict(context, request);
                default:
                    return ChartComponent.Disabled;
            }
        }
    }

    #endregion

}
