/*
 * Closes the workbook currently shown in a SpreadsheetGear WorkbookView, holding the view's lock
 * around the close; a view with no workbook is left as it is.
 */
using SpreadsheetGear;
using SpreadsheetGear.Windows.Forms;

namespace TalteVan.MacroSheet
{
    internal sealed class MacroSheetBasics
    {
        private MacroSheetBasics()
        { }

        internal static void CloseActiveSheet(WorkbookView activeWorkbookView)
        {
            if (activeWorkbookView.ActiveWorkbook != null)
            {
                activeWorkbookView.GetLock();
                activeWorkbookView.ActiveWorkbook.Close();
                activeWorkbookView.ReleaseLock();
            }
        }
    }
}
