using System;
using System.Threading.Tasks;

namespace SpreadsheetGear.Windows.Controls
{
    public partial class WorkbookView
    {
        /// <summary>
        /// Only the first non-null argument among workbook, sheet, rangeSelection and
        /// shapeSelection is applied, in that order. With all four null, only the layout check
        /// runs.
        /// </summary>
        private async Task ActivateWorkbookAsync(IWorkbookSet workbookSet, IWorkbook workbook, ISheet sheet, IRange rangeSelection, SpreadsheetGear.Shapes.IShapeRange shapeSelection)
        {
            // We need a UI job to call the Set... methods.
            IViewContext uiJob = await SetActiveWorkbookSetInternalAsync(workbookSet as CellContext, false, false);
            try
            {
                if (workbook != null)
                    await SetActiveWorkbookInternalAsync(uiJob, workbook as Workbook2, false);
                else if (sheet != null)
                    await SetActiveSheetInternalAsync(uiJob, sheet);
                else if (rangeSelection != null)
                    await SetRangeSelectionInternalAsync(uiJob, rangeSelection);
                else if (shapeSelection != null)
                    await SetShapeSelectionInternalAsync(uiJob, shapeSelection);

                await CheckLayoutActiveAsync(uiJob);
            }
            finally
            {
                // Released in finally so the UI job and its lock are freed even when a Set... call
                // or the layout check throws.
                await ReleaseUIJobAndLockAsync(uiJob);
            }
        }

        private async Task<bool> ActiveTabChangingAsync(IViewContext uiJob, ISheet sheet, int activeTabIndex)
        {
            bool result = true;

            // Don't call user during editing - they can't do anything except cancel anyway.
            // Return if nothing to do.
            if (IsEditingInternal || (!IsSubClassed && ActiveTabChanging == null) || sheet.IsDisposed)
                return result;

            using (var args = new ActiveTabChangingEventArgs(uiJob, this, sheet, activeTabIndex))
            {
                try
                {
                    // If the handler throws, the finally block still waits for completion and
                    // records Cancel, and the outer catch then discards the exception, so a
                    // throwing handler can still cancel. If the wait itself throws, result stays
                    // true and the change goes ahead.
                    try
                    {
                        OnActiveTabChanging(args);
                    }
                    finally
                    {
                        // need to wait here for user code to finish, so then we
                        // can set the result and either cancel or allow the change.
                        await args.WaitForCompletionAsync();
                        // Read only after the wait, so a Cancel set by handler code that finishes
                        // asynchronously is honored.
                        result = !args.Cancel;
                    }
                }
                catch (Exception) { }
            }

            return result;
        }

        /// <summary>
        /// Unlike the tab and selection checks, this one is not skipped while editing. Returns
        /// whether to allow the edit and the entry to use, which the handler may rewrite.
        /// </summary>
        private async Task<Tuple<bool, string>> CellBeginEditAsync(IViewContext uiJob, string entry, ClipboardRange editReason)
        {
            bool result = true;

            if (!IsSubClassed && CellBeginEdit == null)
                return new Tuple<bool, string>(result, entry);

            using (var args = new CellBeginEditEventArgs(uiJob, this, GetCellBeginEditReason(editReason)))
            {
                args.Entry = entry;
                try
                {
                    try
                    {
                        OnCellBeginEdit(args);
                    }
                    finally
                    {
                        // need to wait here for user code to finish, so then we
                        // can set the result and either cancel or allow the change.
                        await args.WaitForCompletionAsync();
                        result = !args.Cancel;
                        // Read after the wait so a rewrite made by asynchronous handler code is
                        // kept. When no handler runs, the caller's entry comes back unchanged.
                        entry = args.Entry;
                    }
                }
                catch (Exception) { }
            }

            return new Tuple<bool, string>(result, entry);
        }

        private async Task<Tuple<bool, string>> CellEndEditAsync(IViewContext uiJob, IRange rangeSelection, string entry, IRange activeCell)
        {
            bool result = true;

            // rangeSelection is dereferenced, so it must not be null. A disposed selection allows
            // the change with the entry unchanged.
            if ((!IsSubClassed && CellEndEdit == null) || rangeSelection.IsDisposed)
                return new Tuple<bool, string>(result, entry);

            using (var args = new CellEndEditEventArgs(uiJob, this, rangeSelection, activeCell))
            {
                args.Entry = entry;
                try
                {
                    try
                    {
                        OnCellEndEdit(args);
                    }
                    finally
                    {
                        // need to wait here for user code to finish, so then we
                        // can set the result and either cancel or allow the change.
                        await args.WaitForCompletionAsync();
                        result = !args.Cancel;
                        entry = args.Entry;
                    }
                }
                catch (Exception) { }
            }

            return new Tuple<bool, string>(result, entry);
        }

        private async Task<Tuple<bool, string>> CellCancelEditAsync(IViewContext uiJob, IRange rangeSelection, string entry, IRange activeCell)
        {
            bool result = true;

            if ((!IsSubClassed && CellCancelEdit == null) || rangeSelection.IsDisposed)
                return new Tuple<bool, string>(result, entry);

            using (var args = new CellCancelEditEventArgs(uiJob, this, rangeSelection, activeCell))
            {
                args.Entry = entry;
                try
                {
                    try
                    {
                        OnCellCancelEdit(args);
                    }
                    finally
                    {
                        // need to wait here for user code to finish, so then we
                        // can set the result and either cancel or allow the change.
                        await args.WaitForCompletionAsync();
                        result = !args.Cancel;
                        entry = args.Entry;
                    }
                }
                catch (Exception) { }
            }

            return new Tuple<bool, string>(result, entry);
        }

        private async Task<bool> RangeSelectionChangingAsync(IViewContext uiJob, IRange range)
        {
            bool result = true;

            // Don't call user during editing - they can't do anything except cancel anyway.
            // Return if nothing to do.
            if (IsEditingInternal || (!IsSubClassed && RangeSelectionChanging == null) || range.IsDisposed)
                return result;

            using (var args = new RangeSelectionChangingEventArgs(uiJob, this, range))
            {
                try
                {
                    try
                    {
                        OnRangeSelectionChanging(args);
                    }
                    finally
                    {
                        // need to wait here for user code to finish, so then we
                        // can set the result and either cancel or allow the change.
                        await args.WaitForCompletionAsync();
                        result = !args.Cancel;
                    }
                }
                catch (Exception) { }
            }

            return result;
        }

        private async Task<bool> ShapeSelectionChangingAsync(IViewContext uiJob, SpreadsheetGear.Shapes.IShapeRange shapeRange)
        {
            bool result = true;

            // Return if nothing to do.
            if ((!IsSubClassed && ShapeSelectionChanging == null) || (shapeRange != null && shapeRange.IsDisposed))
                return result;

            // A null shapeRange still reaches the handler. Only a disposed non-null range skips
            // it.
            using (var args = new ShapeSelectionChangingEventArgs(uiJob, this, shapeRange))
            {
                try
                {
                    try
                    {
                        OnShapeSelectionChanging(args);
                    }
                    finally
                    {
                        // need to wait here for user code to finish, so then we
                        // can set the result and either cancel or allow the change.
                        await args.WaitForCompletionAsync();
                        result = !args.Cancel;
                    }
                }
                catch (Exception) { }
            }

            return result;
        }

        private async Task UpdateActiveSheetAsync(IViewContext uiJob)
        {
            // Tabs are marked stale before the layout check and refreshed after it. The active
            // sheet painter is verified last, after the layout and tabs are updated.
            InvalidateUpdateFlags(UpdateFlagKind.Tabs);
            await AwaitExtensions.AsTask(CheckLayoutActiveAsync(uiJob));
            TabsInternal.Refresh();
            await AwaitExtensions.AsTask(ActiveSheetPainterVerified.VerifyAsync(uiJob));
        }

        private async Task RangeSelectionChangedAsync(IViewContext uiJob)
        {
            // No layout or painter work is done once the view is disposing.
            if (IsDisposing)
                return;

            await CheckLayoutActiveAsync(uiJob);
            // Marks the painter stale instead of verifying it now, as UpdateActiveSheetAsync does.
            ActiveSheetPainterVerified.Invalidate();
        }
    }
}
