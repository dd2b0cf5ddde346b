using SpreadsheetGear;

namespace SpreadsheetGear.Windows.Controls
{
	/// <summary>
	/// Provides data for the <see cref="SpreadsheetGear.Windows.Controls.WorkbookView.Calculate">Calculate</see> event
	/// only for design time support.
	/// </summary>
	/// <remarks>
	/// <para>Only for design.</para>
	/// </remarks>
	public class CalculateEventArgs : WorkbookViewEventArgs
	{
		/// <summary>
		/// Internal constructor.
		/// </summary>
		internal CalculateEventArgs(UiJob uiJob, WorkbookView workbookView)
			: base(uiJob, workbookView)
		{
		}
	}
}
