/*
 * Hosts the user-facing MacroSheet window: on load it finds out whether a macro sheet fits the
 * open SolidWorks document, loads it into the workbook view, hides the spreadsheet chrome and
 * picks a selection refresher by document type. The Refresh button reruns that refresher and, when
 * it reports success, pushes the selected objects' values and the input-cell custom properties
 * back to SolidWorks. _selectionStringRefresher is set only during loading, so a refresh before a
 * successful load does nothing.
 */
using System;
using TalteVan.MacroSheet;
using TalteVan.MacroSheet.Enums;
using TalteVan.MacroSheet.IO;
using TalteVan.Selection;
using TalteVan.Selection.Refresher;
using TalteVan.SwxCommon;
using NLog;
using SolidWorks.Interop.swconst;
using SpreadsheetGear;


namespace TalteVan.Forms
{
    public partial class ExcelUser
	{

        public ExcelUser()
        {
            // The Load handler is attached before InitializeComponent, so LoadSheet runs only
            // after the form's controls exist.
            Load += new EventHandler(ExcelUser_Load);
            _sheetLoadState = MacroSheetLoadState.NotLoaded;

            //Dieser Aufruf ist für den Designer erforderlich.
            InitializeComponent();
            // Replaces the designer's fixed German caption with the localized resource text, so it
            // must come after InitializeComponent.
            btnRefresh.Text = My.Resources.Languages.Language.Dlg_ExcelUser_btnRefresh;

            //Fügen Sie Initialisierungen nach dem InitializeComponent()-Aufruf hinzu.
        }
        private void ExcelUser_Load(object sender, EventArgs e)
	    {
	        // The sheet is loaded before the rich-text logger is set up; the "rtbLog" argument
	        // matches this form's log control name.
	        LoadSheet();

	        MacroSheetLog.InitializeRichTextBoxLogger("UserRichTextBox", "ExcelUser", "rtbLog");
	    }

	    private void btnRefresh_Click(object sender, EventArgs e)
	    {
	        // The log is emptied and its panel hidden on every refresh; CollapseLogControl(false)
	        // is the way to show it again.
	        rtbLog.Clear();
	        scTableLog.Panel2Collapsed = true;

            // The null check covers a sheet that never loaded. The SolidWorks write-back runs only
            // when Refresh returns true.
            if (_selectionStringRefresher != null && _selectionStringRefresher.Refresh(userWorkbook.ActiveWorkbook))
            {
                var handler = new SwxSelectionHandler(userWorkbook.ActiveWorkbook);
                handler.SetValuesOfSelectedSwxObjects();

                SwxCustomProperties.WriteInputCellPropertiesToSwx(userWorkbook.ActiveWorkbook);
            }
            
            
	    }
        private void LoadSheet()
        {
            // Each MacroSheetLoadInfo value gets its own branch. Only CanLoadMacroSheet loads
            // anything, and only HasToCreateNewMacroSheet closes the form.
            var loadInfo = MacroSheetLoader.GetMacroSheetLoadInfo(userWorkbook);
            switch (loadInfo)
            {
                case MacroSheetLoadInfo.CanLoadMacroSheet:
                    SheetLoadState = MacroSheetLoader.LoadSheet(userWorkbook);
                    // A NotLoaded result leaves the form at its designer size and title, with no
                    // refresher.
                    if (SheetLoadState != MacroSheetLoadState.NotLoaded)
                    {
                        // The window size comes from SwxCustomProperties.X and Y, not from the
                        // designer's 753x500.
                        ClientSize = new System.Drawing.Size(SwxCustomProperties.X, SwxCustomProperties.Y);

                        HideAdminUi();

                        // Only assembly and part documents get a refresher.
                        if (MacroSheetMain.GetInstance().ActiveDocumentType == swDocumentTypes_e.swDocASSEMBLY)
                        {
                            _selectionStringRefresher = new AssemblySelectionStringRefresher();
                        }
                        else if (MacroSheetMain.GetInstance().ActiveDocumentType == swDocumentTypes_e.swDocPART)
                        {
                            _selectionStringRefresher = new PartSelectionStringRefresher();
                        }
                        Text = "MacroSheet - " + userWorkbook.ActiveWorkbook.Name;
                        // Runs one initial refresh so the sheet reflects the current selection.
                        // Its return value is ignored here.
                        _selectionStringRefresher.Refresh(userWorkbook.ActiveWorkbook);
                    }
                    break;

                case MacroSheetLoadInfo.HasToCreateNewMacroSheet:
                    System.Windows.Forms.MessageBox.Show(My.Resources.Languages.Language.Info_NoMatchingMacroSheetForThisFile, My.Resources.Languages.Language.Info_NoMatchingMacroSheetForThisFile_Header, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Information);
                    // Closes the form from inside its own Load handler. The other message branches
                    // leave an empty form open.
                    Close();
                    break;

                case MacroSheetLoadInfo.NoMatchingMacroSheetFound:
                    System.Windows.Forms.MessageBox.Show(My.Resources.Languages.Language.Info_NoMatchingMacroSheetForThisFile, My.Resources.Languages.Language.Info_NoMatchingMacroSheetForThisFile_Header, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Information);
                    break;

                case MacroSheetLoadInfo.MacroSheetDoesntExist:
                    System.Windows.Forms.MessageBox.Show(My.Resources.Languages.Language.TextMacroSheetNotExisting, My.Resources.Languages.Language.TextMacroSheetNotExisting_Header, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
                    break;

                case MacroSheetLoadInfo.NoSwxFileOpen:
                    System.Windows.Forms.MessageBox.Show(My.Resources.Languages.Language.Warning_NoUsableSwxFileOpen,
                        My.Resources.Languages.Language.Warning_NoUsableSwxFileOpen_Header, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning);
                    break;
            }
        }

        private void HideAdminUi()
        {
            // The workbook set is locked while the view settings change and released at the end;
            // every GetLock needs a matching ReleaseLock.
            userWorkbook.ActiveWorkbookSet.GetLock();
            // Forces the first sheet to be active before the window options are hidden.
            userWorkbook.ActiveSheet = userWorkbook.ActiveWorkbook.Sheets[0];
            userWorkbook.ActiveWorkbookWindowInfo.DisplayHorizontalScrollBar = false;
            userWorkbook.ActiveWorkbookWindowInfo.DisplayVerticalScrollBar = false;
            userWorkbook.ActiveWorkbookWindowInfo.DisplayWorkbookTabs = false;
            userWorkbook.ActiveWorksheetWindowInfo.DisplayHeadings = false;
            userWorkbook.ActiveWorkbookSet.ReleaseLock();
        }


	    /// <summary>
	    /// Shows (false) or hides (true) the log panel below the workbook.
	    /// </summary>
	    internal void CollapseLogControl(bool collapse)
	    {
            scTableLog.Panel2Collapsed = collapse;
        }
	}
}
