using System.Windows;

namespace SpreadsheetGear.Windows.Controls
{
	//--------------------------------------------------------------------------------
	/// <summary>
	/// Event args for ShowError.
	/// </summary>
	public class ShowErrorEventArgs : WorkbookViewEventArgs
	{
		/// <summary>
		/// Stays false unless a handler sets it.
		/// </summary>
		private bool _handled;
		private string _message;
		private string _caption;

		internal ShowErrorEventArgs(UiJob uiJob, WorkbookView workbookView) :
			base(uiJob, workbookView)
		{
		}

		/// <summary>
		/// The caption to be displayed if the Message property is set to an
		/// non-null non-empty string.
		/// </summary>
		public string Caption
		{
			// A null caption, the value until one is set, reads back as an empty string, so
			// callers never receive null.
			get { return _caption == null ? "" : _caption; }
			set { _caption = value; }
		}

		/// <summary>
		/// Set Handled to true if you set the Message property and do not want to see
		/// the default error message.
		/// </summary>
		public bool Handled
		{
			get { return _handled; }
			set { _handled = value; }
		}

		/// <summary>
		/// The message to be displayed if the Handled property is not set to true.
		/// </summary>
		public string Message
		{
			// Null reads back as empty here too; the setter still stores null as given.
			get { return _message == null ? "" : _message; }
			set { _message = value; }
		}
	}
}
