using SpreadsheetGear.Commands;

namespace SpreadsheetGear.Windows.Forms
{
	/// <summary>
	/// Argument class used to notify the main application about <see cref="WorkbookView"/>
	/// commands.  These events let you add strong typing and perform other proprietary
	/// operations within your application as you see fit.
	/// </summary>
	public class WorkbookViewEventArgs : System.EventArgs, System.IDisposable
	{
		Context _uiJob;
		IWorkbookApplication _savedWorkbookView;

		/// <summary>
		/// The job shows this view until Dispose restores the previous one, so use it in a using
		/// block.
		/// </summary>
		internal WorkbookViewEventArgs(Context uiJob, WorkbookView workbookView)
		{
			_uiJob = uiJob;
			_savedWorkbookView = uiJob.DoublyIndexed;
			uiJob.DoublyIndexed = workbookView;
		}

		void System.IDisposable.Dispose()
		{
			if (_uiJob != null)
			{
				// A previous view that was disposed in the meantime is not restored; null is put
				// back instead.
				if (_savedWorkbookView != null && _savedWorkbookView.IsDisposed == true)
					_savedWorkbookView = null;
				_uiJob.DoublyIndexed = _savedWorkbookView;
				// Cleared so a second Dispose does nothing.
				_uiJob = null;
				_savedWorkbookView = null;
			}
		}

		internal ActionResult WaitForCompletionAsync() => ActionHelper.Singleton;
	}
}
