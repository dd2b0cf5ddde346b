/*
 * Adds edit, selection and painter helpers to the view. Each of the four private helpers raises
 * one cancellable event, but only when the view is subclassed or a handler is attached and the
 * target is not disposed. Each then waits for the event args to complete, reads Cancel (and Entry
 * for the edit events) and returns whether to proceed. The visual tree helper walks all
 * descendants of an element. AllDirtyAsync and DisposeActiveSheetPainterAsync both await
 * CheckLayoutActiveAsync before touching the active sheet painter.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media;
using SpreadsheetGear;
using SpreadsheetGear.Shapes;

namespace SpreadsheetGear.Windows.Controls
{
	/// <summary>
	/// WorkbookView Control that enables applications to display workbooks.
	/// </summary>
	[System.ComponentModel.DefaultEvent("RangeSelectionChanged")]
	[TemplatePart(Name="SheetPresenter", Type=typeof(SpreadsheetGear.Windows.Controls.SheetPresenter))]
	[TemplatePart(Name="HorizontalScrollbarsPresenter", Type=typeof(SpreadsheetGear.Windows.Controls.HorizontalScrollbarsPresenter))]
	[TemplatePart(Name="VerticalScrollbarsPresenter", Type=typeof(SpreadsheetGear.Windows.Controls.VerticalScrollbarsPresenter))]
	[StyleTypedProperty(Property="ColumnHeaderStyle", StyleTargetType=typeof(SpreadsheetGear.Windows.Controls.ColumnHeader))]
	[StyleTypedProperty(Property="RowHeaderStyle", StyleTargetType=typeof(SpreadsheetGear.Windows.Controls.RowHeader))]
	[StyleTypedProperty(Property="SheetTabStyle", StyleTargetType=typeof(SpreadsheetGear.Windows.Controls.SheetTab))]
	[StyleTypedProperty(Property="SheetTabScrollButtonStyle", StyleTargetType=typeof(SpreadsheetGear.Windows.Controls.SheetTabScrollButton))]
	[TemplateVisualState(Name="Normal", GroupName="CommonStates")]
	[TemplateVisualState(Name="Disabled", GroupName="CommonStates")]
	public partial class WorkbookView : System.Windows.Controls.Control, IWorkbookViewHost2, IWorkbookViewHost, IPaintHost, IDisposable
	{
		#region Visual Tree Helpers

		/// <summary>
		/// Walks the tree depth-first and yields each match before its descendants; with P holding
		/// A (a T, whose child B is a T) and then C (a T), the order is A, B, C. A null root yields
		/// nothing.
		/// </summary>
		internal static IEnumerable<T> FindVisualChildren<T>(DependencyObject depObj) where T : DependencyObject
		{
			if (depObj != null)
			{
				for (int child = 0; child < VisualTreeHelper.GetChildrenCount(depObj); child++)
				{
					DependencyObject dependencyObject = VisualTreeHelper.GetChild(depObj, child);

					if (dependencyObject != null && dependencyObject is T)
						yield return (T)dependencyObject;

					// Recursion continues into children that already matched, so nested matches
					// are yielded too.
					foreach (T childOfChild in FindVisualChildren<T>(dependencyObject))
						yield return childOfChild;
				}
			}
		}

		#endregion Visual Tree Helpers

		#region Private Methods

		/// <summary>
		/// Returns (proceed, entry), where proceed is false when a handler set Cancel and entry is
		/// whatever the handler left in Entry. Without a handler, or with a disposed selection, it
		/// returns (true, entry) unchanged.
		/// </summary>
		private async Task<Tuple<bool, string>> _DataValidationCommandCancelEditAsync(Threading.IUIJob uiJob, IRangeSelection rangeSelection, ICell activeCell, string entry)
		{
			bool proceed = true;

			// Raise the CellCancelEdit event to the end user if subclassed.
			if ((this.IsSubClassed || this.CellCancelEdit != null) && !rangeSelection.IsDisposed)
			{
				using (CellCancelEditEventArgs cancelArgs = new CellCancelEditEventArgs(uiJob, this, rangeSelection, activeCell))
				{
					cancelArgs.Entry = entry;
					try
					{
						Exception caughtException = null;
						try
						{
							// A throwing handler is caught here so that the wait and the reading
							// of its results still happen.
							this.OnCellCancelEdit(cancelArgs);
						}
						catch (Exception ex)
						{
							caughtException = ex;
						}
						// Waiting before reading Cancel lets a handler finish asynchronously;
						// ConfigureAwait(true) resumes on the captured UI context.
						await cancelArgs.WaitForCompletionAsync().ConfigureAwait(true);
						proceed = !cancelArgs.Cancel;
						entry = cancelArgs.Entry;
						// The exception is rethrown only after Cancel and Entry were read, so the
						// handler's choices still take effect; the outer catch then discards it.
						if (caughtException != null)
							throw caughtException;
					}
					catch (Exception ) { }
				}
			}

			return new Tuple<bool, string>(proceed, entry);
		}

		/// <summary>
		/// Follows the same pattern as the cancel-edit helper, but raises CellEndEdit; a handler
		/// can veto the end of the edit or rewrite the entry.
		/// </summary>
		private async Task<Tuple<bool, string>> _DataValidationCommandEndEditAsync(Threading.IUIJob uiJob, IRangeSelection rangeSelection, ICell activeCell, string entry)
		{
			bool proceed = true;

			// Raise the CellEndEdit event to the end user if subclassed.
			if ((this.IsSubClassed || this.CellEndEdit != null) && !rangeSelection.IsDisposed)
			{
				using (CellEndEditEventArgs endArgs = new CellEndEditEventArgs(uiJob, this, rangeSelection, activeCell))
				{
					endArgs.Entry = entry;
					try
					{
						Exception caughtException = null;
						try
						{
							this.OnCellEndEdit(endArgs);
						}
						catch (Exception ex)
						{
							caughtException = ex;
						}
						await endArgs.WaitForCompletionAsync().ConfigureAwait(true);
						proceed = !endArgs.Cancel;
						entry = endArgs.Entry;
						if (caughtException != null)
							throw caughtException;
					}
					catch (Exception ) { }
				}
			}

			return new Tuple<bool, string>(proceed, entry);
		}

		/// <summary>
		/// Returns true without raising the event while a cell edit is in progress, so selection
		/// changes during editing cannot be vetoed here.
		/// </summary>
		private async Task<bool> _RangeSelectionChangingAsync(Threading.IUIJob uiJob, IRange range)
		{
			bool proceed = true;

			// Raise the RangeSelectionChanging event to the end user if subclassed.
			if (!this.IsEditingInternal && (this.IsSubClassed || this.RangeSelectionChanging != null) && !range.IsDisposed)
			{
				using (RangeSelectionChangingEventArgs changingArgs = new RangeSelectionChangingEventArgs(uiJob, this, range))
				{
					try
					{
						Exception caughtException = null;
						try
						{
							this.OnRangeSelectionChanging(changingArgs);
						}
						catch (Exception ex)
						{
							caughtException = ex;
						}
						await changingArgs.WaitForCompletionAsync();
						// Proceeding is the default; only a handler that sets Cancel stops the
						// selection change.
						proceed = !changingArgs.Cancel;
						if (caughtException != null)
							throw caughtException;
					}
					catch (Exception ) { }
				}
			}

			return proceed;
		}

		/// <summary>
		/// A null shapeRange still raises the event; only a non-null range that is already disposed
		/// skips it.
		/// </summary>
		private async Task<bool> _ShapeSelectionChangingAsync(Threading.IUIJob uiJob, IShapeRange shapeRange)
		{
			bool proceed = true;

			// Raise the ShapeSelectionChanging event to the end user if subclassed.
			if ((this.IsSubClassed || this.ShapeSelectionChanging != null) && (shapeRange == null || !shapeRange.IsDisposed))
			{
				using (ShapeSelectionChangingEventArgs changingArgs = new ShapeSelectionChangingEventArgs(uiJob, this, shapeRange))
				{
					try
					{
						Exception caughtException = null;
						try
						{
							this.OnShapeSelectionChanging(changingArgs);
						}
						catch (Exception ex)
						{
							caughtException = ex;
						}
						await changingArgs.WaitForCompletionAsync();
						// The returned flag is read even when the handler threw, because the
						// rethrow below is caught by the outer catch.
						proceed = !changingArgs.Cancel;
						if (caughtException != null)
							throw caughtException;
					}
					catch (Exception ) { }
				}
			}

			return proceed;
		}

		#endregion Private Methods

		#region Miscellaneous

		/// <summary>Update all WorkbookView appearance, including Tabs, etc.</summary>
		internal async Task AllDirtyAsync(Threading.IUIJob uiJob)
		{
			// Marks the tab layout for update before awaiting, so the flag is set even if the
			// layout check yields.
			this.InvalidateUpdateFlags(UpdateFlags.TabsLayout);

			// The layout must be active before the tabs and the sheet painter are marked dirty;
			// the continuation resumes on the captured UI context.
			await this.CheckLayoutActiveAsync(uiJob).ConfigureAwait(true);
			this.TabsInternal.AllDirty();

			// The painter refresh is the last step, so the continuation does not need the UI
			// context.
			await this.ActiveSheetPainterVerified.AllDirty(uiJob).ConfigureAwait(false);
		}

		/// <summary>Releases the painter of the active sheet unless the view is already being disposed.</summary>
		internal async Task DisposeActiveSheetPainterAsync(Threading.IUIJob uiJob)
		{
			// Skips the layout check entirely during disposal, leaving the painter to the disposal
			// path.
			if (this.IsDisposing)
				return;

			// The layout check precedes disposal because the painter is reached through
			// ActiveSheetPainterVerified.
			await this.CheckLayoutActiveAsync(uiJob);
			this.ActiveSheetPainterVerified.Dispose();
		}

		#endregion

	}

}
