/*
 * A partial of a WPF control that carries out host callbacks for scrollbar and tab-bar layout and
 * registers the control's dependency properties in its static constructor. It also wraps async
 * operations (editing, clipboard, activation, mouse dispatch) as synchronous UIJob handlers by
 * blocking on AsyncExtensions.RunSync. The nested synchronizer and print workflows first await the
 * owner's CheckLayoutActiveAsync, then act on the owner's active state.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using SpreadsheetGear;

namespace SpreadsheetGear.Windows.Controls
{
	[StyleTypedProperty(Property="ColumnHeaderStyle", StyleTargetType=typeof(ColumnHeader))]
	[StyleTypedProperty(Property="RowHeaderStyle", StyleTargetType=typeof(RowHeader))]
	[StyleTypedProperty(Property="SheetTabScrollButtonStyle", StyleTargetType=typeof(SheetTabScrollButton))]
	[StyleTypedProperty(Property="SheetTabStyle", StyleTargetType=typeof(SheetTab))]
	[TemplatePart(Name="HorizontalScrollbarsPresenter", Type=typeof(HorizontalScrollbarsPresenter))]
	[TemplatePart(Name="SheetPresenter", Type=typeof(SheetPresenter))]
	[TemplatePart(Name="VerticalScrollbarsPresenter", Type=typeof(VerticalScrollbarsPresenter))]
	[TemplateVisualState(GroupName="CommonStates", Name="Disabled")]
	[TemplateVisualState(GroupName="CommonStates", Name="Normal")]
	[DefaultEvent("RangeSelectionChanged")]
	public partial class WorkbookView : Control, IWorkbookViewHost2, IWorkbookViewHost, IPaintHost, IDisposable
	{
		/// <summary>
		/// The vertical flag picks the presenter and main is passed through to it.
		/// _settingScrollbarValue is true only while the presenter call runs, so code that reads it
		/// can tell these updates apart from other scrollbar changes.
		/// </summary>
		void IWorkbookViewHost2.SetScrollbarValues(bool main, bool vertical, int minimum, int maximum, int smallChange, int largeChange, int value)
		{
			_settingScrollbarValue = true;
			if (vertical)
				VerticalScrollbarsPresenterElement.SetScrollbarValues(main, minimum, maximum, smallChange, largeChange, value);
			else
				HorizontalScrollbarsPresenterElement.SetScrollbarValues(main, minimum, maximum, smallChange, largeChange, value);
			_settingScrollbarValue = false;
		}

		void IWorkbookViewHost2.SetTabBarBounds(bool visible, int x, int y, int width, int height)
		{
			// Only the horizontal presenter carries the tab bar. When the template supplies no
			// horizontal presenter, the bounds are dropped.
			if (HasScrollBarsPresenter(/*vertical:*/false))
				HorizontalScrollbarsPresenterElement.SetTabBarBounds(visible, x, y, width, height);
		}

		/// <summary>
		/// Maps orientation to the matching property, e.g. vertical false returns
		/// HasHorizontalScrollbarsPresenter.
		/// </summary>
		private bool HasScrollBarsPresenter(bool vertical)
		{
			return vertical ? HasVerticalScrollbarsPresenter : HasHorizontalScrollbarsPresenter;
		}

		/// <summary>
		/// Both manipulation callbacks have empty bodies, so calls to them have no effect on this
		/// control.
		/// </summary>
		void IWorkbookViewHost2.ApplyCachedManipulationState(ManipulationState manipulationState)
		{
		}

		void IWorkbookViewHost2.ApplyManipulationStateChangedInitialClippedOffset(bool first)
		{
		}

		/// <summary>
		/// Each registration passes PropertyMetadata holding only a change callback. Every property
		/// type here is a reference type, so each property starts as null until it is set or
		/// styled.
		/// </summary>
		static WorkbookView()
		{
			_checkShowTrialExpiredDialog = true;
			_checkShowTrial30DayMessage = true;
			ColumnHeaderStyleProperty = DependencyProperty.Register("ColumnHeaderStyle", typeof(Style), typeof(WorkbookView), new PropertyMetadata(OnColumnHeaderStylePropertyChanged));
			GridlineBrushProperty = DependencyProperty.Register("GridlineBrush", typeof(Brush), typeof(WorkbookView), new PropertyMetadata(OnGridlineBrushPropertyChanged));
			RangeSelectionBorderBrushProperty = DependencyProperty.Register("RangeSelectionBorderBrush", typeof(Brush), typeof(WorkbookView), new PropertyMetadata(OnRangeSelectionBorderBrushPropertyChanged));
			RangeSelectionBrushProperty = DependencyProperty.Register("RangeSelectionBrush", typeof(Brush), typeof(WorkbookView), new PropertyMetadata(OnRangeSelectionBrushPropertyChanged));
			RowColumnResizerBrushProperty = DependencyProperty.Register("RowColumnResizerBrush", typeof(Brush), typeof(WorkbookView), new PropertyMetadata(OnRowColumnResizerBrushPropertyChanged));
			RowHeaderStyleProperty = DependencyProperty.Register("RowHeaderStyle", typeof(Style), typeof(WorkbookView), new PropertyMetadata(OnRowHeaderStylePropertyChanged));
			SheetExtraBrushProperty = DependencyProperty.Register("SheetExtraBrush", typeof(Brush), typeof(WorkbookView), new PropertyMetadata(OnSheetExtraBrushPropertyChanged));
			SheetTabStyleProperty = DependencyProperty.Register("SheetTabStyle", typeof(Style), typeof(WorkbookView), new PropertyMetadata(OnSheetTabStylePropertyChanged));
			SheetTabScrollButtonStyleProperty = DependencyProperty.Register("SheetTabScrollButtonStyle", typeof(Style), typeof(WorkbookView), new PropertyMetadata(OnSheetTabScrollButtonStylePropertyChanged));
			// WindowBrush and WindowTextBrush are typed SolidColorBrush, unlike the other brush
			// properties, so they accept only solid brushes.
			WindowBrushProperty = DependencyProperty.Register("WindowBrush", typeof(SolidColorBrush), typeof(WorkbookView), new PropertyMetadata(OnWindowBrushPropertyChanged));
			WindowTextBrushProperty = DependencyProperty.Register("WindowTextBrush", typeof(SolidColorBrush), typeof(WorkbookView), new PropertyMetadata(OnWindowTextBrushPropertyChanged));
			WorkbookSetStateProperty = DependencyProperty.Register("WorkbookSetState", typeof(string), typeof(WorkbookView), new PropertyMetadata(OnWorkbookSetStatePropertyChanged));
			ActiveWorkbookSetProperty = DependencyProperty.Register("ActiveWorkbookSet", typeof(IWorkbookSet), typeof(WorkbookView), new PropertyMetadata(OnActiveWorkbookSetPropertyChanged));
		}

		/// <summary>
		/// Raises the event with new, empty arguments; the job itself supplies no data to them.
		/// </summary>
		private void HandleScrollPositionChangedJob(UIJob uiJob)
		{
			ScrollPositionChangedEventArgs e = new ScrollPositionChangedEventArgs();
			OnScrollPositionChanged(e);
		}

		/// <summary>
		/// Each Get method below returns the matching Verified property, and IsEditing returns
		/// IsEditingInternal.
		/// </summary>
		private IRange GetActiveCell()
		{
			return ActiveCellVerified;
		}

		private SpreadsheetGear.Commands.CommandManager GetActiveCommandManager()
		{
			return ActiveCommandManagerVerified;
		}

		private ISheet GetActiveSheet()
		{
			return ActiveSheetVerified;
		}

		private int GetActiveTabIndex()
		{
			return ActiveTabIndexVerified;
		}

		private IWorkbook2 GetActiveWorkbook()
		{
			return ActiveWorkbookVerified;
		}

		private IWorkbookWindowInfo GetActiveWorkbookWindowInfo()
		{
			return ActiveWorkbookWindowInfoVerified;
		}

		private IWorksheet GetActiveWorksheet()
		{
			return ActiveWorksheetVerified;
		}

		private IWorksheetWindowInfo GetActiveWorksheetWindowInfo()
		{
			return ActiveWorksheetWindowInfoVerified;
		}

		private bool IsEditing()
		{
			return IsEditingInternal;
		}

		private IRange GetRangeSelection()
		{
			return RangeSelectionVerified;
		}

		private SpreadsheetGear.Shapes.IShapeRange GetShapeSelection()
		{
			return ShapeSelectionVerified;
		}

		/// <summary>
		/// The Job wrappers below block until their async operation finishes, which gives each one
		/// the synchronous signature of a UIJob handler.
		/// </summary>
		private void BeginEditJob(UIJob uiJob)
		{
			AsyncExtensions.RunSync(BeginEditAsync(uiJob));
		}

		private void CancelEditJob(UIJob uiJob)
		{
			AsyncExtensions.RunSync(CancelEditAsync(uiJob));
		}

		private void RunEditStateQuery(UIJob uiJob)
		{
			// The bool result of the query is discarded; only running it to completion matters
			// here.
			AsyncExtensions.RunSync<bool>(EditManager.QueryEditStateAsync(uiJob));
		}

		private void CutJob(UIJob uiJob)
		{
			AsyncExtensions.RunSync(CutAsync(uiJob));
		}

		private void CopyJob(UIJob uiJob)
		{
			AsyncExtensions.RunSync(CopyAsync(uiJob));
		}

		private void PasteJob(UIJob uiJob)
		{
			AsyncExtensions.RunSync(PasteAsync(uiJob));
		}

		private void ActivateJob(UIJob uiJob)
		{
			// Because RunSync blocks, EditManager.OnActivated runs only after activation has
			// completed.
			AsyncExtensions.RunSync(ActivateAsync(uiJob, false));
			EditManager.OnActivated();
		}

		private void DispatchActiveMouseEvent(UIJob uiJob)
		{
			// CheckActiveMouseHandlerWithLock selects the handler, and the event is dispatched
			// with EventArgs.Empty.
			AsyncExtensions.RunSync(CheckActiveMouseHandlerWithLock(uiJob).HandleMouseEventAsync(uiJob, EventArgs.Empty));
		}

		private sealed partial class FormulaBarSynchronizer
		{
			internal void SyncFormulaBarJob(UIJob uiJob)
			{
				// The layout is made active before the formula bar is compared or assigned.
				AsyncExtensions.RunSync(owner.CheckLayoutActiveAsync(uiJob));
				// Casting to object forces a reference comparison, bypassing any overloaded
				// equality operator on the formula bar type.
				if ((object)owner._formulaBar != (object)value)
				{
					owner._formulaBar = value;
					// The new bar is always stored on the owner, but it is pushed to the UI
					// manager only when this view is the active one.
					if (owner.IsActiveView)
						AsyncExtensions.RunSync(owner.ActiveUIManagerInternal.SetFormulaBarAsync(uiJob, owner._formulaBar));
				}
			}
		}

		private sealed partial class PrintSheetWorkflow
		{
			internal async Task PrintSheetAsync(UIJob uiJob)
			{
				await owner.CheckLayoutActiveAsync(uiJob);
				ISheet sheet = owner.ActiveSheetVerified;
				// With no active sheet, printing fails with InvalidOperationException instead of
				// building a command.
				if (sheet == null)
					throw new InvalidOperationException("Nothing to print.");
				// The third argument is false here, so this is a real print, and the dialog shows
				// only when showPrintDialog is set.
				SpreadsheetGear.Commands.Command command = owner.ActiveCommandManagerVerified.CreateCommandPrint(sheet, printWhat, false, showPrintDialog);
				await owner.ExecuteAsync(uiJob, command);
			}
		}

		private sealed partial class PrintPreviewWorkflow
		{
			internal async Task PrintPreviewAsync(UIJob uiJob)
			{
				await owner.CheckLayoutActiveAsync(uiJob);
				ISheet sheet = owner.ActiveSheetVerified;
				if (sheet == null)
					throw new InvalidOperationException("Nothing to print.");
				// The third argument is true for preview, and no print dialog is requested.
				SpreadsheetGear.Commands.Command command = owner.ActiveCommandManagerVerified.CreateCommandPrint(sheet, printWhat, true, false);
				await owner.ExecuteAsync(uiJob, command);
			}
		}
	}
}
