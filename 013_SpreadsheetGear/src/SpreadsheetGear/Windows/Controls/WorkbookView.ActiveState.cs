/*
 * Sets the view's active workbook set, workbook, sheet, range selection or shape selection, shows
 * evaluation notices, and raises the cancellable ActiveTabChanging and CellBeginEdit events. Each
 * setter first activates the level that contains its target, so a range selection activates its
 * worksheet and that worksheet's workbook. It then rechecks layout and flushes cached state-change
 * notifications, all under one UIJob. SetActiveStateAsync gets that job from
 * SetActiveWorkbookSetInternalAsync and releases it in a finally block. The setters share
 * _workbook, _lastRangeSelection and _lastShapeSelection; the event helpers wait for asynchronous
 * handlers before reading Cancel.
 */
namespace SpreadsheetGear.Windows.Controls
{
	[global::System.ComponentModel.DefaultEvent("RangeSelectionChanged")]
	[global::System.Windows.TemplatePart(Name = "HorizontalScrollbarsPresenter", Type = typeof(HorizontalScrollbarsPresenter))]
	[global::System.Windows.TemplatePart(Name = "SheetPresenter", Type = typeof(SheetPresenter))]
	[global::System.Windows.TemplatePart(Name = "VerticalScrollbarsPresenter", Type = typeof(VerticalScrollbarsPresenter))]
	[global::System.Windows.StyleTypedProperty(Property = "SheetTabScrollButtonStyle", StyleTargetType = typeof(SheetTabScrollButton))]
	[global::System.Windows.TemplateVisualState(Name = "Normal", GroupName = "CommonStates")]
	[global::System.Windows.TemplateVisualState(Name = "Disabled", GroupName = "CommonStates")]
	[global::System.Windows.StyleTypedProperty(Property = "RowHeaderStyle", StyleTargetType = typeof(RowHeader))]
	[global::System.Windows.StyleTypedProperty(Property = "SheetTabStyle", StyleTargetType = typeof(SheetTab))]
	[global::System.Windows.StyleTypedProperty(Property = "ColumnHeaderStyle", StyleTargetType = typeof(ColumnHeader))]
	public partial class WorkbookView : global::System.Windows.Controls.Control, global::IWorkbookViewHost2, global::IWorkbookViewHost, global::IPaintHost, global::System.IDisposable
	{
		/// <summary>
		/// Does nothing once _checkShowTrialMessage is cleared or the view is disposed. A
		/// non-evaluation manager clears the flag for good. When the view is not active the flag
		/// stays set, so a later call can still show the notice.
		/// </summary>
		private async global::System.Threading.Tasks.Task CheckShowTrialMessageAsync(global::UIJob uiJob)
		{
			if (!_checkShowTrialMessage || IsDisposedView)
			{
				return;
			}
			// Layout is checked under the lock before ActiveUIManagerInternal is read, so the
			// manager reflects the current layout.
			await CheckLayoutActiveWithLockAsync(uiJob);
			ActiveUIManager activeUIManagerInternal = ActiveUIManagerInternal;
			if (!activeUIManagerInternal.IsEvaluation())
			{
				_checkShowTrialMessage = false;
				return;
			}
			if (IsActiveView)
			{
				_checkShowTrialMessage = false;
				string messageText = "SpreadsheetGear Evaluation Version";
				try
				{
					// Appends the assembly version after a space; if reading the version throws,
					// the title keeps only the base text.
					string version = new global::System.Reflection.AssemblyName(typeof(WorkbookView).Assembly.FullName).Version.ToString();
					messageText = string.Concat(messageText, " ", version);
				}
				catch (global::System.Exception)
				{
				}
				if (activeUIManagerInternal.IsEvaluationExpired())
				{
					// This flag is static, so all views share it and the expired dialog appears at
					// most once. Later expired checks fall through to the tooltip below.
					if (WorkbookView._checkShowTrialExpiredDialog)
					{
						WorkbookView._checkShowTrialExpiredDialog = false;
						global::ShowTrialDialog trialDialog = new global::ShowTrialDialog();
						// With a hosting window the dialog is owned by it and centred on it;
						// otherwise it is centred on the screen. ShowDialog blocks until it is
						// closed.
						global::System.Windows.Window window = global::System.Windows.Window.GetWindow(this);
						if (window != null)
						{
							trialDialog.Owner = window;
							trialDialog.WindowStartupLocation = global::System.Windows.WindowStartupLocation.CenterOwner;
						}
						else
						{
							trialDialog.WindowStartupLocation = global::System.Windows.WindowStartupLocation.CenterScreen;
						}
						trialDialog.Title = messageText;
						trialDialog.ShowDialog();
						return;
					}
					ToolTipManager.ShowToolTip(global::ToolTipPosition.Center, global::ToolTipIcon.Information, messageText, global::IWorkbookSetHandle.EvaluationExpiredMessage, 64, 32, 15000, true);
				}
				else if (WorkbookView._checkShowTrial30DayMessage)
				{
					ToolTipManager.ShowToolTip(global::ToolTipPosition.Center, global::ToolTipIcon.Information, messageText, "Please contact SpreadsheetGear LLC to license SpreadsheetGear for .NET.", 64, 32, 4000, true);
				}
			}
		}

		/// <summary>
		/// Raises Calculate only if that bit was cached in _eventFlags, then clears every cached
		/// flag, including bits not raised here.
		/// </summary>
		private async global::System.Threading.Tasks.Task FireCachedCalculateAsync(global::UIJob uiJob)
		{
			if ((_eventFlags & global::UIEventFlags.Calculate) != 0)
			{
				await FireCalculateAsync(uiJob);
			}
			_eventFlags = global::UIEventFlags.None;
		}

		/// <summary>
		/// Activates the range's worksheet first, so ActiveWorksheetWindowInfoVerified refers to
		/// that sheet. A null window info skips the assignment, but cached changes are still
		/// flushed.
		/// </summary>
		private async global::System.Threading.Tasks.Task SetRangeSelectionInternalAsync(global::UIJob uiJob, IRange rangeSelection)
		{
			await SetActiveSheetInternalAsync(uiJob, rangeSelection.Worksheet);
			await global::AsyncExtensions.Wrap(CheckLayoutActiveAsync(uiJob));
			IWorksheetWindowInfo activeWorksheetWindowInfoVerified = ActiveWorksheetWindowInfoVerified;
			if (activeWorksheetWindowInfoVerified != null)
			{
				activeWorksheetWindowInfoVerified.RangeSelection = rangeSelection;
			}
			await global::AsyncExtensions.Wrap(CheckFireCachedStateChangesAsync(uiJob));
		}

		/// <summary>
		/// Mirrors SetRangeSelectionInternalAsync, using the shape range's sheet instead.
		/// </summary>
		private async global::System.Threading.Tasks.Task SetShapeSelectionInternalAsync(global::UIJob uiJob, global::SpreadsheetGear.Shapes.IShapeRange shapeSelection)
		{
			await global::AsyncExtensions.Wrap(SetActiveSheetInternalAsync(uiJob, shapeSelection.Sheet));
			await global::AsyncExtensions.Wrap(CheckLayoutActiveAsync(uiJob));
			IWorksheetWindowInfo activeWorksheetWindowInfoVerified = ActiveWorksheetWindowInfoVerified;
			if (activeWorksheetWindowInfoVerified != null)
			{
				activeWorksheetWindowInfoVerified.ShapeSelection = shapeSelection;
			}
			await global::AsyncExtensions.Wrap(CheckFireCachedStateChangesAsync(uiJob));
		}

		private async global::System.Threading.Tasks.Task SetActiveSheetInternalAsync(global::UIJob uiJob, ISheet sheet)
		{
			// Passes false because the layout check follows on the next line, so it runs once.
			await global::AsyncExtensions.Wrap(SetActiveWorkbookInternalAsync(uiJob, sheet.Workbook as global::IWorkbook2, false));
			await global::AsyncExtensions.Wrap(CheckLayoutActiveAsync(uiJob));
			IWorkbookWindowInfo activeWorkbookWindowInfoInternal = ActiveWorkbookWindowInfoInternal;
			if (activeWorkbookWindowInfoInternal != null)
			{
				activeWorkbookWindowInfoInternal.ActiveSheet = sheet;
			}
			// Drops remembered selections that belong to another sheet. The object casts force
			// reference comparison rather than any overloaded equality.
			if (_lastRangeSelection != null && (object)_lastRangeSelection.Worksheet != (object)sheet)
			{
				_lastRangeSelection = null;
			}
			if (_lastShapeSelection != null && (object)_lastShapeSelection.Sheet != (object)sheet)
			{
				_lastShapeSelection = null;
			}
			await global::AsyncExtensions.Wrap(CheckFireCachedStateChangesAsync(uiJob));
		}

		private async global::System.Threading.Tasks.Task SetActiveWorkbookInternalAsync(global::UIJob uiJob, global::IWorkbook2 workbook, bool checkLayoutActive)
		{
			// Same reference means no change, so no Workbook state change is fired and layout is
			// not rechecked.
			if ((object)_workbook == (object)workbook)
			{
				return;
			}
			InitWorkbook(workbook);
			global::UIStateChange stateChange = global::UIStateChange.Workbook;
			await FireUIStateChangeAsync(uiJob, stateChange);
			if (!checkLayoutActive)
			{
				return;
			}
			await CheckLayoutActiveAsync(uiJob);
		}

		/// <summary>
		/// The null path builds the job itself; the non-null path first acquires one for
		/// SetActiveWorkbookSet. With release true the job and lock are released and null is
		/// returned, otherwise the caller must release it.
		/// </summary>
		private async global::System.Threading.Tasks.Task<global::UIJob> SetActiveWorkbookSetInternalAsync(global::IWorkbookSetHandle workbookSet, bool checkLayoutActive, bool release)
		{
			global::UIJob uiJob;
			if (_workbookSet == null)
			{
				uiJob = await SetActiveWorkbookSetFromNullAsync(workbookSet, checkLayoutActive);
			}
			else
			{
				uiJob = await GetUIJobAsync(global::UIJob.JobKind.SetActiveWorkbookSet, true, true);
				uiJob = await SetActiveWorkbookSetFromNonNullAsync(uiJob, workbookSet, checkLayoutActive);
			}
			if (release)
			{
				await ReleaseUIJobAndLockAsync(uiJob);
				uiJob = null;
			}
			return uiJob;
		}

		/// <summary>
		/// Only the first non-null argument among workbook, sheet, rangeSelection and
		/// shapeSelection is applied. For example, passing both a sheet and a range activates the
		/// sheet only, and the range is ignored.
		/// </summary>
		private async global::System.Threading.Tasks.Task SetActiveStateAsync(IWorkbookSet workbookSet, IWorkbook workbook, ISheet sheet, IRange rangeSelection, global::SpreadsheetGear.Shapes.IShapeRange shapeSelection)
		{
			global::UIJob uiJob = await SetActiveWorkbookSetInternalAsync(workbookSet as global::IWorkbookSetHandle, false, false);
			try
			{
				if (workbook != null)
				{
					await SetActiveWorkbookInternalAsync(uiJob, workbook as global::IWorkbook2, false);
				}
				else if (sheet != null)
				{
					await SetActiveSheetInternalAsync(uiJob, sheet);
				}
				else if (rangeSelection != null)
				{
					await SetRangeSelectionInternalAsync(uiJob, rangeSelection);
				}
				else if (shapeSelection != null)
				{
					await SetShapeSelectionInternalAsync(uiJob, shapeSelection);
				}
				await CheckLayoutActiveAsync(uiJob);
			}
			finally
			{
				// Runs even if a setter throws, so the job and lock are never left held by this
				// path.
				await ReleaseUIJobAndLockAsync(uiJob);
			}
		}

		private async global::System.Threading.Tasks.Task<bool> FireActiveTabChangingAsync(global::UIJob uiJob, ISheet sheet, int activeTabIndex)
		{
			bool result = true;
			// Returns true, allowing the change, while a cell is being edited, when there is no
			// handler and no subclass, or when the sheet is disposed.
			if (IsEditingInternal || !IsSubClassed && ActiveTabChanging == null || sheet.IsDisposed)
			{
				return result;
			}
			using (ActiveTabChangingEventArgs tabChangingArgs = new ActiveTabChangingEventArgs(uiJob, this, sheet, activeTabIndex))
			{
				try
				{
					try
					{
						OnActiveTabChanging(tabChangingArgs);
					}
					finally
					{
						// Waits for asynchronous handlers before reading Cancel. If the handler
						// throws, Cancel is still read and the exception is swallowed by the outer
						// catch. If waiting itself throws, result stays true.
						await tabChangingArgs.WaitForCompletionAsync();
						result = !tabChangingArgs.Cancel;
					}
				}
				catch (global::System.Exception)
				{
				}
			}
			return result;
		}

		/// <summary>
		/// Returns whether editing may begin, paired with the entry text, which a handler may
		/// replace. For example, a handler setting Cancel and Entry to "x" yields (false, "x").
		/// With no handler and no subclass, the input entry is returned unchanged with true.
		/// </summary>
		private async global::System.Threading.Tasks.Task<global::System.Tuple<bool, string>> FireCellBeginEditAsync(global::UIJob uiJob, global::EditReason editReason, string entry)
		{
			bool result = true;
			if (!IsSubClassed && CellBeginEdit == null)
			{
				return new global::System.Tuple<bool, string>(result, entry);
			}
			using (CellBeginEditEventArgs cellBeginEditArgs = new CellBeginEditEventArgs(uiJob, this, WorkbookView.GetCellBeginEditReason(editReason)))
			{
				cellBeginEditArgs.Entry = entry;
				try
				{
					try
					{
						OnCellBeginEdit(cellBeginEditArgs);
					}
					finally
					{
						await cellBeginEditArgs.WaitForCompletionAsync();
						result = !cellBeginEditArgs.Cancel;
						entry = cellBeginEditArgs.Entry;
					}
				}
				catch (global::System.Exception)
				{
				}
			}
			return new global::System.Tuple<bool, string>(result, entry);
		}
	}
}
