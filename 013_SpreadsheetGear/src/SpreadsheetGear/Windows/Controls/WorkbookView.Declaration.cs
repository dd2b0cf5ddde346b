using System;

namespace SpreadsheetGear.Windows.Controls
{
	/// <summary>
	/// Represents a WPF control used to display <see cref="SpreadsheetGear.IWorkbook"/>
	/// objects.
	/// </summary>
	public partial class WorkbookView :
		System.Windows.Controls.Control, IWorkbookViewHost2, IWorkbookViewHost, IPaintHost, IDisposable
	{
	}
}
