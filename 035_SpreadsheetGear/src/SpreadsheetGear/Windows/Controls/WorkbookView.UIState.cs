/*
 * Routes each UI state notification to the invalidations and events it needs: layout, sheet
 * painter, update flags, component flags, selection and tab events. Every notification is then
 * passed on to the sheet panel. The same partial class also attaches the view to a workbook set,
 * either the first one or a replacement. Attaching creates a new Selection, obtains a view context
 * batch, restores lock counts and announces WorkbookSetChanged. The coordinate helpers first await
 * CheckLayoutAsync, so the active sheet painter maps points against current layout.
 */
using System;
using System.Threading.Tasks;

namespace SpreadsheetGear.Windows.Controls
{
    public partial class WorkbookView
    {
        /// <summary>
        /// Because this is async void, exceptions thrown after an await go to the synchronization
        /// context, not to whoever raised the notification. The final SheetPanel call runs only
        /// after any awaited work in the matched case has finished.
        /// </summary>
        private async void OnUIStateChanged(IViewContext uiJob, object sender, InitArgs e)
        {
            switch (e.Change)
            {
                case UiStateChange.LockReleased:
                    // The locking message is checked before the awaited flag validation, and the
                    // GUI is checked for invalidation only after validation completes.
                    this.CheckHideLockingMessage();
                    await AwaitExtensions.AsTask(this.ValidateFlagsAsync(uiJob));
                    this.CheckInvalidateGUIOnReleaseLock(LockReleaseReason.Released);
                    break;

                case UiStateChange.ComponentChanged:
                    // Actions not listed here skip the inner switch but still reach
                    // InvalidateComponentFlagChanged below.
                    switch (e.Action)
                    {
                        case ComponentAction.ResetFlags:
                            this.InvalidateUpdateFlags(UpdateFlagKind.Components);
                            break;

                        case ComponentAction.StandardTabs:
                            // The sheet painter is invalidated only when the standard-tab layout
                            // call reports true.
                            if (this.InvalidateLayoutStandardTabs(e.Component.Workbook, true, true, true))
                                this.InvalidateSheetPainter();
                            break;

                        case ComponentAction.Layout:
                            // With a display reference, the painter is invalidated and all three
                            // layout flags are set; without one, only the middle flag is set, the
                            // same as LayoutOnly.
                            if (this.HasDisplayReference)
                            {
                                this.InvalidateSheetPainter();
                                this.InvalidateLayout(e.Component.Workbook, true, true, true);
                            }
                            else
                                this.InvalidateLayout(e.Component.Workbook, false, true, false);
                            break;

                        case ComponentAction.LayoutOnly:
                            this.InvalidateLayout(e.Component.Workbook, false, true, false);
                            break;
                    }
                    this.InvalidateComponentFlagChanged();
                    break;

                case UiStateChange.ComponentFlagChanged:
                    this.InvalidateComponentFlagChanged();
                    break;

                case UiStateChange.DisplayReferenceChanged:
                    // When display references are unsupported, this notification is dropped
                    // completely, and component flags are not invalidated either.
                    if (this.DisplayReferenceSupported)
                    {
                        this.InvalidateLayoutAll();
                        this.InvalidateComponentFlagChanged();
                    }
                    break;

                case UiStateChange.CalculationChanged:
                    switch (e.Kind)
                    {
                        // Only a full change invalidates the calculation update flags. Values
                        // changes only repaint and relayout, and other kinds fall through to the
                        // component flag invalidation alone.
                        case ChangeKind.Full:
                            this.InvalidateUpdateFlags(UpdateFlagKind.Calculation);
                            this.InvalidateSheetPainter();
                            this.InvalidateLayout(e.Workbook, true, true, true);
                            break;

                        case ChangeKind.Values:
                            this.InvalidateSheetPainter();
                            this.InvalidateLayout(e.Workbook, true, true, true);
                            break;
                    }
                    this.InvalidateComponentFlagChanged();
                    break;

                case UiStateChange.WorkbookClosed:
                    // The cached workbook is cleared only when the closed workbook is the active
                    // one; layout and component flags are invalidated either way.
                    if (this.ActiveWorkbookInternal == e.Workbook)
                        this._workbook = null;
                    this.InvalidateLayoutAll();
                    this.InvalidateComponentFlagChanged();
                    break;

                case UiStateChange.WorkbookStateChanged:
                    this.InvalidateComponentFlagChanged();
                    break;

                case UiStateChange.WorkbookWindowChanged:
                    switch (e.WindowChange)
                    {
                        case WindowChangeKind.Tabs:
                            IWorkbookWindowInfo workbookWindowInfo = e.WorkbookWindowInfo;
                            // Tab changes matter only for the active workbook window, and the
                            // painter is invalidated only when the tab layout reports a change.
                            if (this.IsActiveWorkbookWindowInfo(workbookWindowInfo) &&
                                this.InvalidateLayoutStandardTabs(workbookWindowInfo.Workbook, true, true, true))
                                this.InvalidateSheetPainter();
                            break;

                        case WindowChangeKind.Size:
                        case WindowChangeKind.Display:
                            this.InvalidateLayout(e.WorkbookWindowInfo, false, true, true);
                            break;
                    }
                    this.InvalidateComponentFlagChanged();
                    break;

                case UiStateChange.WorksheetWindowChanged:
                    switch (e.Flag)
                    {
                        case DirtyFlag.Layout:
                            // Layout and scroll changes from a worksheet window other than the
                            // active one are ignored, though component flags are still invalidated
                            // below.
                            if (this.IsActiveWorksheetWindowInfo(e.WorksheetWindowInfo))
                                this.InvalidateLayout(false, false, true);
                            break;

                        case DirtyFlag.ScrollPosition:
                            if (this.IsActiveWorksheetWindowInfo(e.WorksheetWindowInfo))
                                this.FireScrollPositionChanged();
                            break;

                        case DirtyFlag.Selection:
                            {
                                IWorksheetWindowInfo worksheetWindowInfo = e.WorksheetWindowInfo;

                                if (this.IsActiveWorksheetWindowInfo(worksheetWindowInfo))
                                {
                                    // The selection event is checked only for the active window,
                                    // but an ongoing edit is refreshed on any window's selection
                                    // change.
                                    await AwaitExtensions.AsTask(this.CheckFireSelectionChangedAsync(
                                        uiJob,
                                        worksheetWindowInfo.RangeSelection,
                                        worksheetWindowInfo.ShapeSelection));
                                }

                                if (this.IsEditingInternal)
                                    await AwaitExtensions.AsTypedTask<bool>(this.EditManager.UpdateEditAsync(uiJob, this));
                                break;
                            }

                        case DirtyFlag.Panes:
                            {
                                IWorksheetWindowInfo windowInfo = e.WorksheetWindowInfo;
                                // A single-pane window never triggers this; the active window
                                // needs more than one pane before everything is relaid out.
                                if (this.IsActiveWorksheetWindowInfo(windowInfo) && windowInfo.Panes.Count > 1)
                                    this.InvalidateLayoutAll();
                                break;
                            }
                    }
                    this.InvalidateComponentFlagChanged();
                    break;

                case UiStateChange.WorkbookSetChanged:
                    // From here on, most cases compare e.WorkbookView with this view, so
                    // notifications aimed at another view are ignored.
                    if (e.WorkbookView == this)
                    {
                        this.InvalidateLayoutAll();
                        this.InvalidateComponentFlagChanged();
                    }
                    break;

                case UiStateChange.LayoutDetailChanged:
                    if (e.WorkbookView == this)
                        this.LayoutDetail.Invalidate(LayoutDetailKind.All);
                    break;

                case UiStateChange.SelectionChanged:
                    if (e.WorkbookView == this)
                        await AwaitExtensions.AsTask(this.CheckFireSelectionChangedAsync(uiJob, this.RangeSelectionInternal, this.ShapeSelectionInternal));
                    break;

                case UiStateChange.ActiveCellChanged:
                    if (e.WorkbookView == this)
                        await AwaitExtensions.AsTask(this.CheckFireSelectionChangedAsync(uiJob, this.RangeSelectionInternal, this.ShapeSelectionInternal));
                    break;

                case UiStateChange.ActiveSheetChanged:
                    if (e.WorkbookView == this)
                    {
                        // Layout and painter are invalidated before the events fire, and the
                        // active-tab event is awaited before the selection check.
                        this.InvalidateLayout(false, true, true);
                        this.InvalidateSheetPainter();

                        await AwaitExtensions.AsTask(this.FireActiveTabChangedAsync(uiJob, this.ActiveSheetInternal, this.ActiveTabIndexInternal));
                        await AwaitExtensions.AsTask(this.CheckFireSelectionChangedAsync(uiJob, this.RangeSelectionInternal, this.ShapeSelectionInternal));
                    }
                    break;

                case UiStateChange.DisplayChanged:
                    if (e.WorkbookView == this)
                    {
                        this.InvalidateSheetPainter();
                        this.SheetPanel.Refresh();
                    }
                    break;

                case UiStateChange.SheetTabsChanged:
                    if (e.WorkbookView == this)
                    {
                        this.InvalidateLayout(false, true, true);
                        this.TabBar.Refresh();
                    }
                    break;

                case UiStateChange.ThemeChanged:
                    if (e.WorkbookView == this)
                    {
                        this.InvalidateThemeColors();
                        this.InvalidateLayoutAll();
                    }
                    break;

                // Options and view layout changes carry no view filter and invalidate all layout
                // for any notification.
                case UiStateChange.OptionsChanged:
                    this.InvalidateLayoutAll();
                    break;

                case UiStateChange.EventFlagChanged:
                    this.InvalidateEventFlag(true);
                    this.InvalidateLayoutCustomTabs();
                    break;

                case UiStateChange.ViewLayoutChanged:
                    this.InvalidateLayoutAll();
                    break;

                case UiStateChange.RangeChanged:
                    // The range event is awaited before component flags are invalidated.
                    await AwaitExtensions.AsTask(this.FireRangeChangedAsync(uiJob, e.Range));
                    this.InvalidateComponentFlagChanged();
                    break;
            }

            // Reached for every case and for unmatched change values.
            this.SheetPanel.OnUIStateChanged(sender, e);
        }

        /// <summary>
        /// Clears the default-workbook flag, then locks the incoming set. If a set is already
        /// attached, the lock is undone and the work goes to SetActiveWorkbookSetInternalAsync.
        /// Otherwise a fresh Selection is attached and WorkbookSetChanged is fired. On the fresh
        /// path, the set is still locked when the method returns the job.
        /// </summary>
        private async Task<IViewContext> SetActiveWorkbookSetAsync(CellContext workbookSet, bool checkLayoutActive)
        {
            this._createDefaultWorkbook = false;

            workbookSet.Lock();

            if (this._workbookSet != null)
            {
                // Unlocking here balances the Lock just taken, since the delegated call manages
                // its own locking.
                workbookSet.Unlock();
                return await this.SetActiveWorkbookSetInternalAsync(workbookSet, checkLayoutActive, false);
            }

            Selection uiManager = Selection.Create(workbookSet, true);
            IViewContext uiJob = this.GetUIJob(IViewContext.ViewBatch.WorkbookSet);
            // Both fields are assigned before AttachAsync and the WorkbookSetChanged notification,
            // so handlers already see the new set.
            this._workbookSet = workbookSet;
            this._uiManager = uiManager;
            uiJob.RestoreLock(1);

            await uiManager.AttachAsync(uiJob, this);
            await this.FireUIStateChangeAsync(uiJob, UiStateChange.WorkbookSetChanged);

            if (checkLayoutActive)
                await this.CheckLayoutActiveAsync(uiJob);

            return uiJob;
        }

        /// <summary>
        /// Swaps the attached set. It commits any edit, detaches the old Selection under the old
        /// job and releases that job. It then attaches a new Selection under a new job and carries
        /// the lock depth of the old set and job over to the new ones.
        /// </summary>
        private async Task<IViewContext> ReplaceWorkbookSetAsync(CellContext workbookSet, IViewContext uiJob, bool checkLayoutActive)
        {
            CellContext previousWorkbookSet = this._workbookSet;
            // The same set returns the given job untouched, with no commit, detach or lock
            // changes.
            if (previousWorkbookSet == workbookSet)
                return uiJob;

            try
            {
                // Any commit failure is swallowed so that the replacement always proceeds.
                await this.EditManager.CommitEditAsync(uiJob, this);
            }
            catch (Exception)
            {
                // Pending changes that cannot be committed must not stop the workbook set from being replaced.
            }

            workbookSet.Lock();

            await this._uiManager.DetachAsync(uiJob, this);

            // The old job's lock depth is recorded before the job is released, so it can be
            // reapplied to the new job at the end.
            int previousLockCount = uiJob.UnwindLock();
            this.ReleaseUIJob(uiJob);

            Selection uiManager = Selection.Create(workbookSet, true);
            this._workbookSet = workbookSet;
            this._uiManager = uiManager;
            // Cleared so that no workbook from the previous set remains the active one.
            this._workbook = null;

            uiJob = await this.GetUIJobAsync(IViewContext.ViewBatch.WorkbookSet, false, false);
            uiJob.RestoreLock(1);

            await uiManager.AttachAsync(uiJob, this);
            await this.FireUIStateChangeAsync(uiJob, UiStateChange.WorkbookSetChanged);

            if (checkLayoutActive)
                await this.CheckLayoutActiveAsync(uiJob);

            // The count unwound from the previous set, minus one, is restored onto the new set,
            // which was locked once above. For example, 3 unwound gives RestoreLock(2).
            workbookSet.RestoreLock(previousWorkbookSet.UnwindLock() - 1);
            // RestoreLock(1) was already applied to the new job, so only the remainder is added.
            // With previousLockCount 3, this call restores 2.
            uiJob.RestoreLock(previousLockCount - 1);

            return uiJob;
        }

        /// <summary>
        /// Fire-and-forget: activation completes before the commit, and ResumeEdit runs only if the
        /// commit finishes without throwing.
        /// </summary>
        private async void ActivateAndCommitEdit(IViewContext uiJob)
        {
            await this.ActivateAsync(uiJob, false);

            // Commits with ClipboardRange.None rather than the view.
            await this.EditManager.CommitEditAsync(uiJob, ClipboardRange.None);

            this.EditManager.ResumeEdit();
        }

        private async Task<IRange> GetRangeFromPointAsync(IViewContext uiJob, int x, int y)
        {
            // Layout is brought up to date first so the verified painter maps the point against
            // current geometry.
            await AwaitExtensions.AsTask(this.CheckLayoutAsync(uiJob));

            return this.ActiveSheetPainterVerified.GetRangeFromPoint(x, y);
        }

        /// <summary>
        /// Maps a point to fractional row and column values through the active sheet painter. The
        /// two out values are returned in order as a tuple after layout is checked.
        /// </summary>
        private async Task<Tuple<double, double>> TryGetLocationAsync(IViewContext uiJob, double x, double y, SpreadsheetGear.Controls.RangeLocationFlags flags)
        {
            await AwaitExtensions.AsTask(this.CheckLayoutAsync(uiJob));

            double x1;
            double y1;

            this.ActiveSheetPainterVerified.PointToRowColumn(x, y, out x1, out y1, flags);
            return new Tuple<double, double>(x1, y1);
        }

        /// <summary>
        /// The reverse of TryGetLocationAsync: converts row and column values to a point, with the
        /// same layout check first and the same flags passed through.
        /// </summary>
        private async Task<Tuple<double, double>> TryGetLocationRowColumnAsync(IViewContext uiJob, double row, double column, SpreadsheetGear.Controls.RangeLocationFlags flags)
        {
            await AwaitExtensions.AsTask(this.CheckLayoutAsync(uiJob));

            double x1;
            double y1;

            this.ActiveSheetPainterVerified.RowColumnToPoint(row, column, out x1, out y1, flags);
            return new Tuple<double, double>(x1, y1);
        }
    }
}
