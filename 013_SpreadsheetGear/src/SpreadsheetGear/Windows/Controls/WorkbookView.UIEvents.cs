/*
 * Reacts to UI state notifications from the workbook set's UIManager by turning each change kind
 * into invalidations of layout, sheet painter and flags, and into this view's own events.
 * OnUIEventAsync first handles the change in its switch; cases tied to one view return early
 * unless e.WorkbookSetView is this view. Every event, handled or not, is then passed on to
 * SheetPanel. CreateDefaultWorkbookSetFirstTimeAsync and OpenFileHelperObjectsAsync bind the view
 * to a workbook set by replacing _workbookSet, _uiManager and _workbook together. Each then fires
 * WorkbookSetChanged and returns the UIJob that the caller keeps using.
 */
using System;
using System.Windows;
using System.ComponentModel;
using System.Threading.Tasks;

namespace SpreadsheetGear.Windows.Controls
{
	/// <summary>
	/// SpreadsheetGear.Windows.Controls.WorkbookView is a control that displays a workbook
	/// together with its sheet tabs.
	/// </summary>
	[
		TemplatePart(Name="HorizontalScrollbarsPresenter", Type = typeof(HorizontalScrollbarsPresenter)),
		TemplatePart(Name="SheetPresenter", Type = typeof(SheetPresenter)),
		TemplatePart(Name="VerticalScrollbarsPresenter", Type = typeof(VerticalScrollbarsPresenter)),
		TemplateVisualState(Name = "Normal", GroupName = "CommonStates"),
		TemplateVisualState(Name = "Disabled", GroupName = "CommonStates"),
		StyleTypedProperty(Property="ColumnHeaderStyle", StyleTargetType=typeof(ColumnHeader)),
		StyleTypedProperty(Property="RowHeaderStyle", StyleTargetType=typeof(RowHeader)),
		StyleTypedProperty(Property="SheetTabStyle", StyleTargetType=typeof(SheetTab)),
		StyleTypedProperty(Property="SheetTabScrollButtonStyle", StyleTargetType=typeof(SheetTabScrollButton)),
		DefaultEvent("RangeSelectionChanged")
	]
	public partial class WorkbookView 
	{
		#region Member Variables

		/// <summary>
		/// Cleared at the start of CreateDefaultWorkbookSetFirstTimeAsync, which is the only write
		/// to it shown here.
		/// </summary>
		bool _createDefaultWorkbook;
		/// <summary>
		/// Stays null until a workbook set is first bound; CreateDefaultWorkbookSetFirstTimeAsync
		/// uses null to choose between the first-time path and the normal switch.
		/// </summary>
		IWorkbookSet _workbookSet;
		/// <summary>
		/// Obtained from UIManager.FromWorkbookSet for the current _workbookSet and always replaced
		/// at the same time as it.
		/// </summary>
		UIManager _uiManager;
		/// <summary>
		/// Reset to null whenever the workbook set is replaced, or when the active workbook
		/// receives a WorkbookValuesAssigned change.
		/// </summary>
		IWorkbook _workbook;
		#endregion

		#region OnUIEvent
		/// <summary>
		/// Each await on an event-raising call uses Wake(), and awaits run in order, so handlers
		/// for one change see the invalidations made before them in the same case.
		/// </summary>
		async Task OnUIEventAsync(UIJob uiJob, object sender, UIEventArgs e)
		{
			switch (e.ID)
			{
				#region WorkbookSetEnableCalculationChanged event
				case UIStateChange.WorkbookSetEnableCalculationChanged:
				{
					InvalidateEventFlag(true);
					InvalidateLayoutCustomTabs();
					break;
				}
				#endregion
				#region WorkbookSetValuesAssigned event
				case UIStateChange.WorkbookSetValuesAssigned:
				{
					InvalidateLayoutAll();
					break;
				}
				#endregion
				#region RangeChanged event
				case UIStateChange.RangeChanged:
				{
					// The RangeChanged event is raised before the component flag is invalidated,
					// so handlers run while that flag still holds its old state.
					await FireRangeChangedAsync(uiJob, e.Range).Wake();
					InvalidateComponentFlagChanged();
					break;
				}
				#endregion
				#region WorkbookDisplayChanged event
				case UIStateChange.WorkbookDisplayChanged:
				{
					// Hides any locking message, validates flags, then checks whether the GUI must
					// be invalidated when the lock is released, using TabBarMode.EndUpdateCells.
					CheckHideLockingMessage();
					await ValidateFlagsAsync(uiJob).Wake();
					CheckInvalidateGUIOnReleaseLock(TabBarMode.EndUpdateCells);
					break;
				}
				#endregion
				#region WorkbookChanged event
				case UIStateChange.WorkbookChanged:
				{
					// Only these four update types do extra work; any other type only invalidates
					// the component flag below.
					switch (e.UpdateType)
					{
						case UIUpdateType.TabTransition:
							InvalidateUpdateFlags(UIStateUpdateFlags.TabChanged);
							break;
						case UIUpdateType.DisplayFormulas:
							// The sheet painter is invalidated only if
							// InvalidateLayoutStandardTabs reports that it invalidated something.
							if (InvalidateLayoutStandardTabs(e.Sheet.Workbook, true, true, true))
								InvalidateSheetPainter();
							break;
						case UIUpdateType.DisplayReferenceStyle:
							// With a display reference, the painter and all three layout flags are
							// invalidated; without one, only the middle flag is set.
							if (HasDisplayReference)
							{
								InvalidateSheetPainter();
								InvalidateLayout(e.Sheet.Workbook, true, true, true);
							}
							else
								InvalidateLayout(e.Sheet.Workbook, false, true, false);
							break;
						case UIUpdateType.HideZeros:
							InvalidateLayout(e.Sheet.Workbook, false, true, false);
							break;
					}
					InvalidateComponentFlagChanged();
					break;
				}
				#endregion
				#region WorkbookScreenUpdatingChanged event
				case UIStateChange.WorkbookScreenUpdatingChanged:
					InvalidateComponentFlagChanged();
					break;
				#endregion
				#region DisplayReferenceChanged event
				case UIStateChange.DisplayReferenceChanged:
				{
					// When display references are not supported, the case exits before the
					// component flag is invalidated.
					if (!DisplayReferenceSupported)
						break;
					InvalidateLayoutAll();
					InvalidateComponentFlagChanged();
					break;
				}
				#endregion
				#region WorkbookEnableCalculationChanged event
				case UIStateChange.WorkbookEnableCalculationChanged:
				{
					switch (e.CalculationUpdateType)
					{
						// Dependents also sets LayoutLocked; AllDependents does the same painter
						// and layout work without it.
						case CalculationUpdateType.Dependents:
							InvalidateUpdateFlags(UIStateUpdateFlags.LayoutLocked);
							InvalidateSheetPainter();
							InvalidateLayout(e.Workbook, true, true, true);
							break;
						case CalculationUpdateType.AllDependents:
							InvalidateSheetPainter();
							InvalidateLayout(e.Workbook, true, true, true);
							break;
					}
					InvalidateComponentFlagChanged();
					break;
				}
				#endregion
				#region WorkbookValuesAssigned event
				case UIStateChange.WorkbookValuesAssigned:
				{
					// Drops the cached workbook only when the reassigned workbook is the active
					// one.
					if (ActiveWorkbookInternal == e.Workbook)
						_workbook = null;
					InvalidateLayoutAll();
					InvalidateComponentFlagChanged();
					break;
				}
				#endregion
				#region CellChanged event
				case UIStateChange.CellChanged:
				{
					InvalidateComponentFlagChanged();
					break;
				}
				#endregion
				#region WorkbookWindowInfoChanged event
				case UIStateChange.WorkbookWindowInfoChanged:
				{
					switch (e.WorkbookWindowUpdateType)
					{
						case WorkbookWindowUpdateType.DisplayOptionsChanged:
						{
							IWorkbookWindowInfo workbookWindowInfo = e.WorkbookWindowInfo;
							// Changes to a window info that is not active are ignored apart from
							// the component flag.
							if (IsActiveWorkbookWindowInfo(workbookWindowInfo) && InvalidateLayoutStandardTabs(workbookWindowInfo.Workbook, true, true, true))
								InvalidateSheetPainter();
							break;
						}
						// Size and position changes share one handler and skip the first layout
						// flag.
						case WorkbookWindowUpdateType.SizeChanged:
						case WorkbookWindowUpdateType.PositionChanged:
							InvalidateLayout(e.WorkbookWindowInfo, false, true, true);
							break;
					}
					InvalidateComponentFlagChanged();
					break;
				}
				#endregion
				#region WorksheetWindowInfoChanged event
				case UIStateChange.WorksheetWindowInfoChanged:
					switch (e.WorksheetWindowUpdateType)
					{
						case WorksheetWindowUpdateType.WorksheetRecalculated:
							if (IsActiveWorksheetWindowInfo(e.WorksheetWindowInfo))
								InvalidateLayout(false, false, true);
							break;
						case WorksheetWindowUpdateType.WorksheetDisplayOptionsChanged:
							if (IsActiveWorksheetWindowInfo(e.WorksheetWindowInfo))
								FireScrollPositionChanged();
							break;
						case WorksheetWindowUpdateType.WorksheetSelectionChanged:
						{
							IWorksheetWindowInfo selectionInfo = e.WorksheetWindowInfo;
							if (IsActiveWorksheetWindowInfo(selectionInfo))
								await CheckFireSelectionChangedAsync(uiJob, selectionInfo.RangeSelection, selectionInfo.ShapeSelection).Wake();
							// The edit manager is notified whenever editing is in progress, even
							// when the selection change came from a worksheet window that is not
							// active.
							if (IsEditingInternal)
								await EditManager.WorksheetWindowInfoChangedAsync(uiJob, this).Wake();
							break;
						}
						case WorksheetWindowUpdateType.WorksheetDisplayChanged:
						{
							IWorksheetWindowInfo wwi = e.WorksheetWindowInfo;
							// A display change forces a full relayout only when the active window
							// has more than one pane.
							if (IsActiveWorksheetWindowInfo(wwi) && wwi.Panes.Count > 1)
								InvalidateLayoutAll();
							break;
						}
					}
					InvalidateComponentFlagChanged();
					break;
				#endregion
				#region WorkbookSetChanged event
				case UIStateChange.WorkbookSetChanged:
					if (e.WorkbookSetView != this)
						break;
					InvalidateLayoutAll();
					InvalidateComponentFlagChanged();
					break;
				#endregion
				#region ActiveWorkbookWindowInfoChanged event
				case UIStateChange.ActiveWorkbookWindowInfoChanged:
					if (e.WorkbookSetView != this)
						break;
					LayoutDetail.Invalidate(LayoutPart.SheetTabBar);
					break;
				#endregion
				#region RangeSelectionChanged event
				case UIStateChange.RangeSelectionChanged:
					if (e.WorkbookSetView != this)
						break;
					await CheckFireSelectionChangedAsync(uiJob, RangeSelectionInternal, ShapeSelectionInternal).Wake();
					break;
				#endregion
				#region ShapeSelectionChanged event
				case UIStateChange.ShapeSelectionChanged:
					if (e.WorkbookSetView != this)
						break;
					await CheckFireSelectionChangedAsync(uiJob, RangeSelectionInternal, ShapeSelectionInternal).Wake();
					break;
				#endregion
				#region ActiveTabChanged event
				case UIStateChange.ActiveTabChanged:
				{
					if (e.WorkbookSetView != this)
						break;
					// After the layout and painter are invalidated, ActiveTabChanged is raised,
					// then selection changes are checked against the new active sheet.
					InvalidateLayout(false, true, true);
					InvalidateSheetPainter();
					await FireActiveTabChangedAsync(uiJob, ActiveSheetInternal, ActiveTabIndexInternal).Wake();
					await CheckFireSelectionChangedAsync(uiJob, RangeSelectionInternal, ShapeSelectionInternal).Wake();
					break;
				}
				#endregion
				#region SheetPresenterElementChanged event
				case UIStateChange.SheetPresenterElementChanged:
					if (e.WorkbookSetView != this)
						break;
					InvalidateSheetPainter();
					SheetPanel.SheetPresenterElementChanged();
					break;
				#endregion
				#region TabBarElementChanged event
				case UIStateChange.TabBarElementChanged:
					if (e.WorkbookSetView != this)
						break;
					InvalidateLayout(false, true, true);
					TabBar.TabBarElementChanged();
					break;
				#endregion
				#region ThemeChanged event
				case UIStateChange.ThemeChanged:
					if (e.WorkbookSetView != this)
						break;
					InvalidateThemeColors();
					InvalidateLayoutAll();
					break;
				#endregion
				#region Event cases we don't consder before the e.WorkbookSetView != this check.
				// Here we handle events cases in which the workbook may be in a background
				// WorkbookSetView.
				case UIStateChange.ManualTabBreaksVisibleChanged:
					// Unlike the cases above, this one runs without a view check, so a change in a
					// background view still relays out this view.
					InvalidateLayoutAll();
					break;
				#endregion
			}
			// Always forward the event to the sheet panel, even if the workbook 
			// does not belong to this view.
			SheetPanel.UIManagerEvent(sender, e);
			// Refresh the sheet overlays while editing on the active worksheet.
			if ((e.ID == UIStateChange.SheetChanged) && 
				(e.SheetUpdateType == SheetUpdateType.DisplayFormulas) && 
				EditManager.IsEditing &&
				(e.WorkbookSet.ActiveWorksheet == ActiveWorksheetInternal))
				foreach (var visual in FindVisualChildren<SheetOverlay>(SheetPresenterElement))
					visual.InvalidateVisual(true);
		}
		#endregion

		#region ActivateAsync methods

		internal async Task ActivateAsync(UIJob uiJob)
		{
			// Activates the view, then ends any edit without cancelling it and hides the editor,
			// then enables the editor again.
			await ActivateAsync(uiJob, false);
			await EditManager.CheckEndEditNoCancelAsync(uiJob, EditEndMode.FinalizeAndHideEditor);
			EditManager.EnableEditor();
		}
		#endregion
		#region CreateDefaultWorkbookSetFirstTimeAsync methods
		async Task<UIJob> CreateDefaultWorkbookSetFirstTimeAsync(IWorkbookSet workbookSet, bool checkLayoutActive)
		{
			// Cleared before any other step, so a call that takes the second path also leaves it
			// false.
			_createDefaultWorkbook = false;
			// On the first-time path the lock is kept and the returned job carries it; on the
			// other path it is released before delegating.
			workbookSet.Lock();
			if (_workbookSet == null)
			{
				UIManager uiManager = UIManager.FromWorkbookSet(workbookSet, true);
				UIJob uiJob = GetUIJob(UIJob.LockMode.WaitReleaseLockOnly);
				_workbookSet = workbookSet;
				_uiManager = uiManager;
				// The new job starts with an update lock count of 1 for the UIManager creation and
				// the events that follow.
				uiJob.SetUpdateLockCount(1);
				await uiManager.CreateAsync(uiJob, this);
				await FireUIStateChangeAsync(uiJob, UIStateChange.WorkbookSetChanged);
				if (checkLayoutActive) 
					await CheckLayoutActiveAsync(uiJob);
				return uiJob;
			}
			workbookSet.Unlock();
			return await SetActiveWorkbookSetInternalAsync(workbookSet, checkLayoutActive, false /* alwaysFireEvent */);
		}
		#endregion

		#region OpenFileHelperObjectsAsync methods

		internal async Task<UIJob> OpenFileHelperObjectsAsync(UIJob uiJob, IWorkbookSet workbookSet, bool checkLayoutActive)
		{
			IWorkbookSet oldWorkbookSet = _workbookSet;
			// Rebinding to the same set returns the caller's job untouched, with no lock taken.
			if (oldWorkbookSet == workbookSet)
				return uiJob;
			try
			{
				// Any exception from ending the edit is discarded so the switch to the new set
				// still goes ahead.
				await EditManager.CheckEndEditAsync(uiJob, this);
			}
			catch (Exception){}
			workbookSet.Lock();
			await _uiManager.DestroyAsync(uiJob, this);
			// The old job's update lock count is saved before the job is released, so it can be
			// restored onto the new job.
			int updateLockCount = uiJob.GetUpdateLockCount();
			ReleaseUIJob(uiJob);
			UIManager uiManager = UIManager.FromWorkbookSet(workbookSet, true);
			_workbookSet = workbookSet;
			_uiManager = uiManager;
			_workbook = null;
			uiJob = await GetUIJobAsync(UIJob.LockMode.WaitReleaseLockOnly, false, false);
			uiJob.SetUpdateLockCount(1);
			await uiManager.CreateAsync(uiJob, this);
			await FireUIStateChangeAsync(uiJob, UIStateChange.WorkbookSetChanged);
			if (checkLayoutActive) 
				await CheckLayoutActiveAsync(uiJob);
			// The lock depth unwound from the old set, less one, is rewound onto the new set,
			// which was locked once above. The saved update lock count, less one, is set on the
			// new job; a count of 3 gives 2.
			workbookSet.RewindLock(oldWorkbookSet.UnwindLock() - 1);
			uiJob.SetUpdateLockCount(updateLockCount - 1);
			return uiJob;
		}
		#endregion

		#region TempLayout methods when no layout available
		/// <summary>
		/// Makes sure layout information is available, then returns the range
		/// at the given location.
		/// </summary>
		async Task<IRange> TempLayoutFuncAsync(UIJob uiJob, double x, double y)
		{
			// Layout is computed first because RangeFromLocation needs a verified active sheet
			// painter.
			await CheckLayoutAsync(uiJob).Wake();
			return ActiveSheetPainterVerified.RangeFromLocation(x, y);
		}
		#endregion // TempLayout methods when no layout available

		#region Closures
		/// <summary>
		/// Each closure stores the owner and the arguments, then runs the owner's async method to
		/// completion through AsyncExtensions.RunSync. Callers that need a synchronous delegate
		/// taking a UIJob can therefore use these instead.
		/// </summary>
		private sealed class TabIndexClosure
		{
			internal WorkbookView owner;
			internal int value;

			internal void SetActiveTabIndex(UIJob uiJob)
			{
				AsyncExtensions.RunSync(owner.SetActiveTabIndexAsync(uiJob, value));
			}
		}

		private sealed class LocationClosure
		{
			internal WorkbookView owner;
			internal double x;
			internal double y;

			internal Tuple<double, double> LocationToRange(UIJob uiJob)
			{
				return AsyncExtensions.RunSync<Tuple<double, double>>(owner.LocationToRangeAsync(uiJob, x, y));
			}
		}

		private sealed class LocationFlagsClosure
		{
			internal WorkbookView owner;
			internal double x;
			internal double y;
			internal LocationFlags flags;

			internal Tuple<double, double> LocationToRangeFlagged(UIJob uiJob)
			{
				return AsyncExtensions.RunSync<Tuple<double, double>>(owner.LocationToRangeAsync(uiJob, x, y, flags));
			}
		}
		#endregion
	}
}
