/*
 * Raises the view's change notifications (active tab, calculate, range change, range and shape
 * selection, error display) and runs the layout check that matches the sheet tabs to the display
 * reference. Each Fire method returns early when nothing is attached to the event and the control
 * is not subclassed. Otherwise it calls the OnX method inside try/finally, so the event args'
 * completion is awaited even if a handler throws, and any exception is then discarded.
 * RunSelectionChangedAsync compares against the last remembered selections, so an event fires only
 * when its selection object changes. _CheckLayoutActiveAsync may take the UI job lock around
 * CheckLayoutActiveAsync, while _CheckLayoutActiveNoLockAsync rebuilds tabs only while the layout
 * reports it is activating.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using SpreadsheetGear.Shapes;

namespace SpreadsheetGear.Windows.Controls
{

	/// <summary>
	/// The <b>WorkbookView</b> control displays a workbook and enables user interaction.
	/// </summary>
	[TemplatePart(Name = "HorizontalScrollbarsPresenter", Type = typeof(HorizontalScrollbarsPresenter))]
	[StyleTypedProperty(Property = "ColumnHeaderStyle", StyleTargetType = typeof(ColumnHeader))]
	[System.ComponentModel.DefaultEvent("RangeSelectionChanged")]
	[TemplatePart(Name = "SheetPresenter", Type = typeof(SheetPresenter))]
	[TemplatePart(Name = "VerticalScrollbarsPresenter", Type = typeof(VerticalScrollbarsPresenter))]
	[StyleTypedProperty(Property = "SheetTabScrollButtonStyle", StyleTargetType = typeof(SheetTabScrollButton))]
	[TemplateVisualState(Name = "Normal", GroupName = "CommonStates")]
	[TemplateVisualState(Name = "Disabled", GroupName = "CommonStates")]
	[StyleTypedProperty(Property = "RowHeaderStyle", StyleTargetType = typeof(RowHeader))]
	[StyleTypedProperty(Property = "SheetTabStyle", StyleTargetType = typeof(SheetTab))]
	public partial class WorkbookView : Control, IWorkbookViewHost2, IWorkbookViewHost, IPaintHost, IDisposable
	{
        async Task FireActiveTabChangedAsync(IUIJob uiJob, ISheet sheet, int activeTabIndex)
        {
            // The IsSubClassed test lets an override of OnActiveTabChanged run even with no
            // subscribers. Nothing is raised during an edit or for a disposed sheet.
            if (IsEditingInternal || (!IsSubClassed && ActiveTabChanged == null) || sheet.IsDisposed)
                return;
           
            using (var e = new ActiveTabChangedEventArgs(uiJob, this, sheet, activeTabIndex))
            {
                try
                {
                    try
                    {
                        OnActiveTabChanged(e);
                    }
                    finally
                    {
                        // This runs in finally, so completion is awaited even when the handler
                        // throws. That exception then reaches the outer catch and is dropped.
                        await e.WaitForCompletionAsync();
                    }
                }
                catch (Exception)
                {
                }
            }
        }
        async Task FireCalculateAsync(IUIJob uiJob)
        {
            if (!IsSubClassed && Calculate == null)
                return;

            using (var e = new CalculateEventArgs(uiJob, this))
            {
                try
                {
                    try
                    {
                        OnCalculate(e);
                    }
                    finally
                    {
                        await e.WaitForCompletionAsync();
                    }
                }
                catch (Exception)
                {
                }
            }
        }
        async Task FireRangeChangedAsync(IUIJob uiJob, IRange range)
        {
            // Unlike the selection and tab events, this does not check IsEditingInternal, so range
            // changes are reported during an edit too.
            if ((IsSubClassed || RangeChanged != null) && !range.IsDisposed)
            {
                try
                {
                    // The args are built inside the try, so a failure while constructing them is
                    // also discarded.
                    using (var e = new RangeChangedEventArgs(uiJob, this, range))
                    {
                        try
                        {
                            OnRangeChanged(e);
                        }
                        finally
                        {
                            await e.WaitForCompletionAsync();
                        }
                    }
                }
                catch (Exception)
                {
                }
            }
        }
        async Task FireRangeSelectionChangedAsync(IUIJob uiJob, IRange range)
        {
            // A null range is allowed and is passed on to handlers. Only a non-null disposed range
            // suppresses the event.
            if (IsEditingInternal || (!IsSubClassed && RangeSelectionChanged == null) || (range != null && range.IsDisposed))
                return;

            using (var e = new RangeSelectionChangedEventArgs(uiJob, this, range))
            {
                try
                {
                    try
                    {
                        OnRangeSelectionChanged(e);
                    }
                    finally
                    {
                        await e.WaitForCompletionAsync();
                    }
                }
                catch (Exception)
                {
                }
            }
        }
        async Task FireShapeSelectionChangedAsync(IUIJob uiJob, IShapeRange shapeRange)
        {
            if (IsEditingInternal || (!IsSubClassed && ShapeSelectionChanged == null) || (shapeRange != null && shapeRange.IsDisposed))
                return;

            using (var e = new ShapeSelectionChangedEventArgs(uiJob, this, shapeRange))
            {
                try
                {
                    try
                    {
                        OnShapeSelectionChanged(e);
                    }
                    finally
                    {
                        await e.WaitForCompletionAsync();
                    }
                }
                catch (Exception)
                {
                }
            }
        }
        /// <summary>
        /// Returns the args so the caller can read what a handler set. The result is null when
        /// nothing listens or when an exception occurred.
        /// </summary>
        async Task<ShowErrorEventArgs> FireShowErrorAsync(IUIJob uiJob, string caption, string message)
        {
            if (!IsSubClassed && ShowError == null)
                return null;
            using (var e = new ShowErrorEventArgs(uiJob, this))
            {
                e.Caption = caption;
                e.Message = message;
                try
                {
                    try
                    {
                        OnShowError(e);
                        // The return value is produced here, but the finally still awaits
                        // completion first. If that wait throws, the catch drops the exception and
                        // execution falls through to return null.
                        return e;
                    }
                    finally
                    {
                        await e.WaitForCompletionAsync();
                    }
                }
                catch (Exception)
                {
                }
            }
            return null;
        }
        /// <summary>
        /// When activateSheet is set, a tab for the range's worksheet is added or replaced first.
        /// The layout check therefore sees it before the active painter receives the mouse-down.
        /// </summary>
        async Task RunRangeActivatedAsync(IUIJob uiJob, IRange range, MouseButtonState state, bool wasShiftKeyDown, bool activateSheet)
        {
            if (activateSheet)
                await TabsInternal.AddOrReplaceTabForWorkbookAsync(uiJob, range.Worksheet, true);
            await CheckLayoutActiveAsync(uiJob).NoContext();
            await ActiveWorksheetPainterVerified.MouseDownNotifierAsync(uiJob, range, state, wasShiftKeyDown).NoContext();
        }
        async Task RunShapeActivatedAsync(IUIJob uiJob, IShapeRange shapeRange, MouseButtonState state)
        {
            await CheckLayoutActiveAsync(uiJob).NoContext();
            await ActiveWorksheetPainterVerified.GetShapePainter().ActivatedNotifierAsync(uiJob, shapeRange, state).NoContext();
        }
        async Task RunSelectionChangedAsync(IUIJob uiJob, IRange range, IShapeRange shapeRange)
        {
            // Interfaces cannot overload !=, so this compares references. Passing the same range
            // object twice fires the event only the first time. The field is updated after the
            // event, so during the handler it still holds the previous selection.
            if (_lastRangeSelection != range)
            {
                await FireRangeSelectionChangedAsync(uiJob, range).NoContext();
                _lastRangeSelection = range;
            }

            if (_lastShapeSelection != shapeRange)
            {
                await FireShapeSelectionChangedAsync(uiJob, shapeRange).NoContext();
                _lastShapeSelection = shapeRange;
            }
        }
        async Task _CheckLayoutActiveAsync(IUIJob uiJob)
        {
            // The lock is released in finally, so an exception from the layout check does not
            // leave it held.
            if (NeedsLockForCheckLayoutActive)
            {
                await uiJob.AcquireLockAsync();
                try
                {
                    await CheckLayoutActiveAsync(uiJob);
                }
                finally
                {
                    await uiJob.ReleaseLockAsync().NoContext();
                }
            }
            else
                await CheckLayoutActiveAsync(uiJob);
        }

        async Task _CheckLayoutActiveNoLockAsync(IUIJob uiJob)
        {
            // Outside the activating state this method does nothing.
            if (LayoutDetail.IsActivating())
            {
                // The count from before the update is kept so a change can be detected at the end.
                var tabCount = TabsInternal.GetTabCount();
                var workbookSet = ActiveWorkbookSetInternal;
                IWorkbook workbook = null;
                if (HasDisplayReference)
                {
                    // Fallback order: the workbook found by the display reference, then _workbook,
                    // then the first workbook in the set, else null.
                    workbook = workbookSet.Workbooks.Find(_displayReference);
                    if (workbook == null)
                    {
                        workbook = _workbook;
                        if (workbook == null && workbookSet.Workbooks.Count > 0)
                            workbook = workbookSet.Workbooks[0];
                    }
                    // The reference is evaluated on the first sheet of the chosen workbook. With
                    // no workbook, ranges stays null and the tabs are rebuilt.
                    var ranges = workbook == null ? null : workbook.Sheets[0].EvaluateRanges(_displayReference);

                    var updateDisplayReference = true;
                    // Existing tabs are kept only if counts match and every tab accepts its range.
                    // For example, with 3 tabs and 3 ranges, a false from ConfigureTab on the
                    // second gives i = 1, so the tabs are rebuilt.
                    if (ranges != null && TabsInternal.Sheets.Count == ranges.Length)
                    {
                        int i = 0;
                        for (; i < ranges.Length; ++i)
                            if (!TabsInternal.ConfigureTab(TabsInternal.Sheets[i].GetSheet(), ranges[i]))
                                break;
                        if (i == ranges.Length)
                            updateDisplayReference = false;
                    }

                    // Update the sheet tab
                    if (updateDisplayReference)
                    {
                        // Tabs are rebuilt only if the pending edit could be cancelled. Tab names
                        // are configured either way.
                        if (await EditManager.CancelPendingEditAsync(uiJob, this).NoContext())
                        { 
                            await TabsInternal.UpdateDisplayReferenceAsync(uiJob, workbook, EditManager);
                        }
                        TabsInternal.ConfigureTabNames(ranges);
                        ranges = null;
                    }

                    // Names come from _displayReferenceName evaluated on the workbook's active
                    // sheet, and only when at least one tab exists.
                    if (HasDisplayReferenceName && TabsInternal.GetTabCount() > 0)
                    {
                        var values = workbook.ActiveSheet.EvaluateValues(_displayReferenceName);
                        TabsInternal.ConfigureTabNames(workbookSet, values);
                    }
                }
                else
                {
                    workbook = _workbook;
                    // Without a display reference, the first workbook is used as a fallback only
                    // when DisplayReferenceSupported is true.
                    if (workbook == null && DisplayReferenceSupported && workbookSet.Workbooks.Count > 0)
                        workbook = workbookSet.Workbooks[0];
                    await TabsInternal.UpdateDisplayReferenceAsync(uiJob, workbook, EditManager);
                }
                
                InitWorkbook(workbook);

                // The layout moves to New after the workbook is initialized and before the tab
                // layout is updated.
                LayoutDetail.NotifyState(LayoutMode.New);

                await TabsInternal.UpdateSheetTabLayoutAsync(uiJob);

                var newTabCount = TabsInternal.GetTabCount();
                // The tab bar is reset to the start only when the tab count changed and tabs
                // remain. For example, going from 2 to 5 tabs scrolls it, but going from 2 to 0
                // does not.
                if (tabCount != newTabCount && newTabCount > 0)
                    TabBar.GetTabScroller().ScrollTo(0, TabBarMode.Reset);

                workbookSet = null;
                workbook = null;
            }
        }
    }
}
