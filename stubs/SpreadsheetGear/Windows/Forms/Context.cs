// Stand-in for the view host of the spreadsheet library's engine (absent from the commit): the UI
// job that 033's WorkbookViewEventArgs points at the view whose event is running.
namespace SpreadsheetGear.Windows.Forms
{
    /// <summary>The UI job of a workbook set's views; it knows which view raises the current event.</summary>
    internal sealed class Context
    {
        internal IWorkbookApplication DoublyIndexed { get; set; }
    }

    /// <summary>A view as the UI job sees it.</summary>
    internal interface IWorkbookApplication
    {
        bool IsDisposed { get; }
    }

    /// <summary>The result of a UI action that has completed.</summary>
    internal sealed class ActionResult
    {
    }

    internal static class ActionHelper
    {
        internal static readonly ActionResult Singleton = new ActionResult();
    }
}
