/*
 * Routes copy, cut and paste from the workbook view to whichever target is active: the in-cell
 * editor while editing, the selected shapes when a shape selection exists, or otherwise a command
 * built for the current range selection and executed by the active command manager. Each clipboard
 * action first awaits the layout check. A scroll-position change is applied to the active sheet's
 * top-left cell inside a scroll batch lock.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Controls;
using SpreadsheetGear.Commands;
using SpreadsheetGear.Shapes;

namespace SpreadsheetGear.Windows.Controls
{
	public partial class WorkbookView : Control, IWorkbookView, IDelegateEvents, IEventSource, IDisposable
	{
		async Task CopyAsync(IViewContext uiJob)
		{ await CheckLayoutActiveAsync(uiJob);

			if (IsEditingInternal)
				EditManager.Copy();
			else if (ShapeSelectionVerified is IShapeRange shapes)
				ShapeSelectionHelper.Copy(shapes);
			else
			{
				CommandManager cm = ActiveCommandManagerVerified;
				Command command = cm.CreateCommandCopy(RangeSelectionVerified);
				await cm.ExecuteAsync(uiJob, command);
			}
		}

		async Task CutAsync(IViewContext uiJob)
		{ CheckUIJob(uiJob);
			await CheckLayoutActiveAsync(uiJob);

			if (IsEditingInternal)
				EditManager.Cut();
			else if (ShapeSelectionVerified is IShapeRange shapes)
				ShapeSelectionHelper.Cut(shapes);
			else
			{
				CommandManager cm = ActiveCommandManagerVerified;
				Command command = cm.CreateCommandCut(RangeSelectionVerified);
				await cm.ExecuteAsync(uiJob, command);
			}
		}

		async Task PasteAsync(IViewContext uiJob)
		{ await CheckLayoutActiveAsync(uiJob);

			if (IsEditingInternal)
				EditManager.Paste();
			else if (ShapeSelectionVerified is IShapeRange shapes)
				ShapeSelectionHelper.Paste(shapes);
			else
			{
				CommandManager cm = ActiveCommandManagerVerified;
				Command command = cm.CreateCommandPaste(RangeSelectionVerified);
				await cm.ExecuteAsync(uiJob, command);
			}
		}

		async Task PasteSpecialAsync(IViewContext uiJob, PasteType pasteType = PasteType.All, PasteOperation pasteOperation = PasteOperation.None, bool skipBlanks = false, bool transpose = false)
		{ await CheckLayoutActiveAsync(uiJob);

			// Paste special has no editor counterpart, so it throws while editing instead of
			// falling back to a plain editor paste.
			if (IsEditingInternal)
				throw new InvalidOperationException("Unable to paste.");
			else if (ShapeSelectionVerified is IShapeRange shapes)
				ShapeSelectionHelper.Paste(shapes);
			else
			{
				CommandManager cm = ActiveCommandManagerVerified;
				Command command = cm.CreateCommandPasteSpecial(RangeSelectionVerified, pasteType, pasteOperation, skipBlanks, transpose);
				await cm.ExecuteAsync(uiJob, command);
			}
		}

		async Task OnScrollPositionChanged()
		{
			await this.WithUIJobAndLockAsync(IViewContext.ViewBatch.Scroll, uiJob =>
			{
				ActiveSheetViewInternal.SetTopLeftCell(_scrollingInfo.LeftColumnInView, _scrollingInfo.TopRowInView);
			});
			// The flag is reset only after the awaited update finishes, so it stays set if that
			// update throws.
			_scrollPositionChangedInvoked = false;
		}
	}
}
