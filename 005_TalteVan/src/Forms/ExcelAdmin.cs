/*
 * Hosts a spreadsheet editor for a macro sheet tied to the open SolidWorks document, and wires its
 * menus and toolbar to loading, saving, testing and selection sync. On Load the sheet is loaded,
 * or created after asking the user, and InitializeMacroSheet then builds the selection-string
 * refresher and the SwxSelectionHandler and sets _formLoaded. Only after that do row clicks on the
 * second worksheet select the matching object in SolidWorks. The test handlers push sheet values
 * into the model, either for all rows or for a range taken from the active cell. Closing asks
 * about unsaved changes unless ApiCall is set.
 */
using System;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;
using SpreadsheetGear;
using SpreadsheetGear.Windows.Forms;
using TalteVan.My;
using TalteVan.My.Resources.Languages;
using TalteVan.MacroSheet;
using TalteVan.MacroSheet.Enums;
using TalteVan.MacroSheet.IO;
using TalteVan.Selection;
using TalteVan.Selection.Refresher;

namespace TalteVan.Forms
{
	public partial class ExcelAdmin : Form
{

	/// <summary>
	/// Set from the constructor argument; when true, a derived sheet is accepted on load and the
	/// sheet is saved right after InitializeMacroSheet.
	/// </summary>
	private readonly bool _saveAfterWindowIsLoaded;

	/// <summary>
	/// Stays NotLoaded unless AskUserToCreateNewMacroSheet creates a new sheet; the load results in
	/// ExcelAdmin_Load are not stored here.
	/// </summary>
	private MacroSheetLoadState _sheetLoadState = MacroSheetLoadState.NotLoaded;

	/// <summary>
	/// Chosen in InitializeMacroSheet from the active document type, and null before that, which
	/// tsbTest_Click checks.
	/// </summary>
	private SelectionStringRefresherBase _selectionStringRefresher;
	private SwxSelectionHandler __selectionHandler;
	/// <summary>
	/// Passed to GetSaveInfoForClosingMacroSheet, so closing after the user declines or fails sheet
	/// creation is handled differently from a normal close.
	/// </summary>
	private bool _userClosesApplicationOnStartUp = false;
	/// <summary>
	/// Guards excelSheetAdmin_RangeSelectionChanged so that selection changes during loading are
	/// not sent to SolidWorks.
	/// </summary>
	private bool _formLoaded = false;
	/// <summary>
	/// Events are subscribed before InitializeComponent, and the designer sets KeyPreview, so
	/// ExcelAdmin_KeyUp sees keys before the focused control does.
	/// </summary>
	internal ExcelAdmin(bool saveAfterWindowIsLoaded = false)
		{
		this.KeyUp += this.ExcelAdmin_KeyUp;
		this.Load += this.ExcelAdmin_Load;
		this.FormClosing += this.ExcelAdmin_FormClosing;
		_saveAfterWindowIsLoaded = false;
		this.InitializeComponent();
		this.InitializeUiLanguage();
		this._saveAfterWindowIsLoaded = saveAfterWindowIsLoaded;
		}

	/// <summary>
	/// Always assign through this property rather than the backing field, so the Progress handler
	/// moves from the old handler instance to the new one and the old instance no longer updates
	/// the progress bar.
	/// </summary>
	private SwxSelectionHandler _selectionHandler
	{
		get
		{
		    return __selectionHandler;
		}
		[MethodImpl(MethodImplOptions.Synchronized)]
		set
		{
		    SwxSelectionHandler.ProgressEventHandler value_Progress = this._selectionHandler_Progress;
		    
		    if(this.__selectionHandler != null)
		    {
		        this.__selectionHandler.Progress -= value_Progress;
		    }
		    
		    this.__selectionHandler = value;
		    
		    if(this.__selectionHandler != null)
		    {
		        this.__selectionHandler.Progress += value_Progress;
		    }
		}
	}

	/// <summary>
	/// Each toolbar button gets the same resource string as its menu twin, so both stay in step
	/// when the language changes; two labels are fixed literals.
	/// </summary>
	private void InitializeUiLanguage()
		{
		// --- Allgemeine Texte ---
		this.Text = Language.Dlg_ExcelAdmin_Title;
		this.miFile.Text = Language.Dlg_ExcelAdmin_miFile;
		this.miSave.Text = Language.Dlg_ExcelAdmin_miSave;
		this.miCopyMasterAssembly.Text = Language.Dlg_ExcelAdmin_miCopyMasterAssembly;
		this.miEnd.Text = Language.Dlg_ExcelAdmin_miEnd;
		this.miEdit.Text = Language.Dlg_ExcelAdmin_miEdit;
		this.miSelect.Text = Language.Dlg_ExcelAdmin_miSelect;
		this.miDefineCells.Text = Language.Dlg_ExcelAdmin_miDefineCells;
		this.miView.Text = Language.Dlg_ExcelAdmin_miView;
		this.miShowHideLog.Text = Language.Dlg_ExcelAdmin_ShowHideLog;
		this.miExtras.Text = Language.Dlg_ExcelAdmin_miExtras;
		this.miTest.Text = Language.Dlg_ExcelAdmin_miTest;
		this.miTestLine.Text = Language.Dlg_ExcelAdmin_miTestLine;
		this.miTestToLine.Text = Language.Dlg_ExcelAdmin_miTestToLine;
		this.miWorkbookDesigner.Text = "Workbook Designer";
		this.miHelp.Text = Language.Dlg_ExcelAdmin_miHelp;
		this.miShowHelp.Text = Language.Dlg_ExcelAdmin_miShowHelp;
		this.miInfo.Text = "Info";

		this.tsbSave.Text = Language.Dlg_ExcelAdmin_miSave;
		this.tsbSelect.Text = Language.Dlg_ExcelAdmin_miSelect;
		this.tsbDefineCells.Text = Language.Dlg_ExcelAdmin_miDefineCells;
		this.tsbShowHideLog.Text = Language.Dlg_ExcelAdmin_ShowHideLog;
		this.tsbTest.Text = Language.Dlg_ExcelAdmin_miTest;
		this.tsbTestLine.Text = Language.Dlg_ExcelAdmin_miTestLine;
		this.tsbTestToLine.Text = Language.Dlg_ExcelAdmin_miTestToLine;
		this.tsbWbDesigner.Text = "Workbook Designer";
		this.tsbHelp.Text = Language.Dlg_ExcelAdmin_miHelp;
		
		this.tsbInsertRebuild.Text = Language.ExcelAdmin_tsbInsertRebuild_Text;
		this.miInsertRefresh.Text = Language.ExcelAdmin_tsbInsertRebuild_Text;
		this.tsbRangeExplorer.Text = Language.ExcelAdmin_tsbRangeExplorer_Text;
		this.miRangeExplorer.Text = Language.ExcelAdmin_tsbRangeExplorer_Text;
		}

	/// <summary>
	/// Runs only when neither Ctrl nor Alt is held: F5 without Shift runs the full test, Shift+F11
	/// tests up to the current row, and F11 alone tests the active row, all by clicking the toolbar
	/// button so tsbTest_Click can tell the mode from the sender.
	/// </summary>
	private void ExcelAdmin_KeyUp(object sender, KeyEventArgs e)
	{
		if (!e.Control & !e.Alt)
		{
			switch (e.KeyCode)
			{
				case Keys.F5:
				if (!e.Shift)
				{
					this.tsbTest.PerformClick();
				}
				break;
			case Keys.F11:
				if (e.Shift)
				{
					this.tsbTestToLine.PerformClick();
				}
				else
				{
					this.tsbTestLine.PerformClick();
				}
				break;
			}
		}
	}

	private void ExcelAdmin_Load(object sender, EventArgs e)
	{
		// The load info decides between loading, offering creation, or only informing the user; in
		// the message-only cases the form stays open without InitializeMacroSheet, so _formLoaded
		// stays false and no selection handler exists.
		switch (MacroSheetLoader.GetMacroSheetLoadInfo(this.adminWorkbook))
		{
		case MacroSheetLoadInfo.CanLoadMacroSheet:
			switch (MacroSheetLoader.LoadSheet(this.adminWorkbook))
			{
				case MacroSheetLoadState.LoadedCentralMasterSheet:
					this.InitializeMacroSheet();
					break;

				case MacroSheetLoadState.LoadedLocalMasterSheet:
					this.InitializeMacroSheet();
					break;

				// A derived sheet is rejected interactively, but accepted when the form was opened
				// only to save it.
				case MacroSheetLoadState.LoadedDerivedSheet:
					if (!_saveAfterWindowIsLoaded)
					{
						MessageBox.Show(Language.ExcelAdmin_Load_LoadedSheetIsNotMaster, Language.Warning_NotAnMacroSheetAssembly_Header, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
						this.Close();
					}
					else
					{
						this.InitializeMacroSheet();
					}
					break;
			}

			break;
		case MacroSheetLoadInfo.HasToCreateNewMacroSheet:
			this.AskUserToCreateNewMacroSheet();
			break;

		case MacroSheetLoadInfo.NoMatchingMacroSheetFound:
			MessageBox.Show(Language.Info_NoMatchingMacroSheetForThisFile, Language.Info_NoMatchingMacroSheetForThisFile_Header,
			 MessageBoxButtons.OK, MessageBoxIcon.Information);
			
			break;

		case MacroSheetLoadInfo.MacroSheetDoesntExist:
			MessageBox.Show(Language.TextMacroSheetNotExisting, Language.TextMacroSheetNotExisting_Header,
			 MessageBoxButtons.OK, MessageBoxIcon.Hand);
			break;

		case MacroSheetLoadInfo.NoSwxFileOpen:
			MessageBox.Show(Language.Warning_NoUsableSwxFileOpen, Language.Warning_NoUsableSwxFileOpen_Header,
			 MessageBoxButtons.OK, MessageBoxIcon.Warning);
			break;
		}
	}

	private void InitializeMacroSheet()
	{

		// Needs a loaded workbook, so this runs only after a successful load or creation.
		this.Text = Language.Dlg_ExcelAdmin_Title + " - " + this.adminWorkbook.ActiveWorkbook.Name;
		
		// An assembly gets AssemblySelectionStringRefresher and a part gets
		// PartSelectionStringRefresher; no other document type is handled here.
		if(MacroSheetMain.GetInstance().ActiveDocumentType == SolidWorks.Interop.swconst.swDocumentTypes_e.swDocASSEMBLY)
		{
		   _selectionStringRefresher = new AssemblySelectionStringRefresher();
		}
		else if(MacroSheetMain.GetInstance().ActiveDocumentType == SolidWorks.Interop.swconst.swDocumentTypes_e.swDocPART)
		{
		   _selectionStringRefresher = new PartSelectionStringRefresher();
		}
		
		// The selection strings are refreshed before the handler is built, so the handler reads
		// the refreshed sheet.
		this._selectionStringRefresher.Refresh(this.adminWorkbook.ActiveWorkbook);
		this._selectionHandler = new SwxSelectionHandler(this.adminWorkbook.ActiveWorkbook);
		// From here on, row clicks are passed to SolidWorks.
		this._formLoaded = true;

		MacroSheetLog.InitializeRichTextBoxLogger("AdminRichTextBox", "ExcelAdmin", "rtbLog");

		if(this._saveAfterWindowIsLoaded)
		{
			MacroSheetSaver.Save(this.adminWorkbook);
		}
	}

	private void AskUserToCreateNewMacroSheet()
	{
		// Declining or a failed creation both set the startup-close flag before Close, so
		// FormClosing receives it.
		if (MessageBox.Show(Language.TextNotMacroSheetAssembly, Language.Warning_NotAnMacroSheetAssembly_Header, MessageBoxButtons.YesNo,
		 MessageBoxIcon.Exclamation) == DialogResult.Yes)
		{
			if (MacroSheetCreator.CreateNewSheet(this.adminWorkbook))
			{
				this.SheetLoadState = MacroSheetLoadState.LoadedLocalMasterSheet;
				this.InitializeMacroSheet();
				_userClosesApplicationOnStartUp = false;
			}
			else
			{
				this._userClosesApplicationOnStartUp = true;
				this.Close();
			}
		}
		else
		{
			this._userClosesApplicationOnStartUp = true;
			this.Close();
		}
	}

	private void tsbSave_Click(object sender, EventArgs e)
	{
		// Only a modified sheet or one that must become a new master is saved; any other save info
		// leaves the click without effect.
		MacroSheetSaveInfo sheetInfo = MacroSheetSaver.GetMacroSheetSaveInfo(this.adminWorkbook);
		switch (sheetInfo)
		{
			case MacroSheetSaveInfo.MacroSheetWasModified:
				MacroSheetSaver.Save(this.adminWorkbook);
				break;

			case MacroSheetSaveInfo.HasToSaveAsNewMasterSheet:
				MacroSheetSaver.SaveAsNewMaster(this.adminWorkbook);
				break;
		}
	}

	private void tsbSelect_Click(object sender, EventArgs e)
	{
		// The handler exists only after InitializeMacroSheet, so before that the click does
		// nothing.
		if (this._selectionHandler != null)
		{
			this._selectionHandler.GetSelectedObject();
		}
	}

	private void tsbInputCells_Click(object sender, EventArgs e)
	{
		WritableCellsDialog writableCellsDialog = new WritableCellsDialog(this.adminWorkbook);
		writableCellsDialog.Show();
	}

	/// <summary>
	/// Shared by the three test buttons and the three test menu items; the sender picks full,
	/// up-to-row or single-row mode.
	/// </summary>
	private void tsbTest_Click(object sender, EventArgs e)
	{
		this.rtbLog.Clear();
		MacroSheetLog.WriteLogMessage("tsbTest_Click: Start", NLog.LogLevel.Debug);
		// The log panel is collapsed at the start of every run.
		this.scExcelAndLogAndToolstrip.Panel2Collapsed = true;

		MacroSheetLog.WriteLogMessage("tsbTest_Click: selectionStringRefresher.Refresh", NLog.LogLevel.Debug);
		// Nothing runs unless a refresher exists and its Refresh returns true; the progress bar is
		// still hidden at the end either way.
		if (this._selectionStringRefresher != null && this._selectionStringRefresher.Refresh(this.adminWorkbook.ActiveWorkbook))
		{
			MacroSheetLog.WriteLogMessage("tsbTest_Click: updated", NLog.LogLevel.Debug);
			this.tspbProgress.Visible = true;
			// Both -1 means no row range, so the whole sheet is processed; any error while reading
			// the active cell also leaves them at -1.
			int firstRow = -1;
			int lastRow = -1;
			int setValuesLine = -1;
			if(sender == this.tsbTestToLine | sender == this.miTestLine | sender == this.tsbTestLine | sender == this.miTestToLine)
			{
				try
				{
					this.adminWorkbook.ActiveWorkbookSet.GetLock();
					// Worksheets[1] is the second sheet, the same one that
					// excelSheetAdmin_RangeSelectionChanged reads. Example: the active cell on
					// displayed row 5 has Row 4, so activeLine is 5.
					int activeLine = this.adminWorkbook.ActiveWorkbook.Worksheets[1].WindowInfo.ActiveCell.Row + 1;	  // +1 da es in SpreadsheetGear Zeilentabelle bei 0 beginnt, obwohl die erste Zeile ganz oben 1 ist
					if(sender == this.tsbTestToLine | sender == this.miTestToLine)
					{
						firstRow = 0;
						// With activeLine 5 this gives firstRow 0 and lastRow 4.
						lastRow = activeLine - 1;	// -1 um bis zur letzten Zeile vor der Aktiven zu kommen
					}
					else if(sender == this.tsbTestLine | sender == this.miTestLine)
					{
						// With activeLine 5 both firstRow and lastRow are 5.
						firstRow = activeLine;
						lastRow = firstRow;
					}
				}
				catch (Exception ex)
				{}
				finally
				{
					this.adminWorkbook.ActiveWorkbookSet.ReleaseLock();
				}
				
			}
			
			MacroSheetLog.WriteLogMessage("tsbTest_Click: SetValuesOfSelectedSwxObjects", NLog.LogLevel.Debug);
			// A fresh handler is built on every run through the property, so the previous one
			// stops reporting progress.
			this._selectionHandler = new SwxSelectionHandler(this.adminWorkbook.ActiveWorkbook);
			if(firstRow > -1 && lastRow > -1)
		    {
		       // The returned row number minus one is kept so the single-row mode can select that
		       // row afterwards.
		       setValuesLine = this._selectionHandler.SetValuesOfSelectedSwxObjects(firstRow, lastRow) - 1;
		    }
		    else
		    {
		       this._selectionHandler.SetValuesOfSelectedSwxObjects();
		    }
			
			MacroSheetLog.WriteLogMessage("tsbTest_Click: WriteInputCellPropertiesToSwx", NLog.LogLevel.Debug);
			// Runs after the values are set, in every mode.
			TalteVan.SwxCommon.SwxCustomProperties.WriteInputCellPropertiesToSwx(this.adminWorkbook.ActiveWorkbook);
			
			if(sender == this.tsbTestLine | sender == this.miTestLine)
			{
				// The row is selected only when setValuesLine is above 0, so a result of 0 or 1
				// from the handler leaves the selection unchanged.
				if(setValuesLine > 0)
				{
					try
					{
						this.adminWorkbook.ActiveWorkbookSet.GetLock();
						this.adminWorkbook.ActiveWorkbook.Worksheets[1].Cells[setValuesLine, 0].EntireRow.Select();
					}
					catch (Exception ex)
					{	}
					finally
					{
						adminWorkbook.ActiveWorkbookSet.ReleaseLock();
					}
				}
			}
		}
		this.tspbProgress.Visible = false;
		MacroSheetLog.WriteLogMessage("tsbTest_Click: End", NLog.LogLevel.Debug);
	}

	private void tsbWbDesigner_Click(object sender, EventArgs e)
	{
		// The view lock is held while the designer is built and shown; the property setter hooks
		// FormClosed.
		this.adminWorkbook.GetLock();
		this._workbookDesigner = new WorkbookDesigner(this.adminWorkbook.ActiveWorkbookSet);
		this._workbookDesigner.Show(this.adminWorkbook);
		this.adminWorkbook.ReleaseLock();
	}


	private void tsbRangeExplorer_Click(object sender, EventArgs e)
	{
		adminWorkbook.GetLock();
		try
		{
			RangeExplorer rangeExplorer = new RangeExplorer(adminWorkbook.ActiveWorkbookSet);
			rangeExplorer.Show(adminWorkbook);
		}
		catch (Exception ex)
		{
		}
		finally
		{
			adminWorkbook.ReleaseLock();
		}
	}

	private void tsbInsertRebuild_Click(object sender, EventArgs e)
	{
		this.adminWorkbook.GetLock();
		try
		{
			if (adminWorkbook.RangeSelection.RowCount > 1)
			{
				MessageBox.Show(Language.ExcelAdmin_Msg_MoreThanOneLineSelected, Language.ExcelAdmin_Msg_Caption_InsertRebuild, MessageBoxButtons.OK, MessageBoxIcon.Warning);
				return;
			}
			int activeRow = adminWorkbook.RangeSelection.Row;

			IWorksheet activeSheet = adminWorkbook.ActiveWorksheet;
			if (!string.IsNullOrEmpty(activeSheet.Cells[activeRow, 0].Formula) || !string.IsNullOrEmpty(activeSheet.Cells[activeRow, 1].Formula))
			{
				MessageBox.Show(Language.ExcelAdmin_Msg_ColAandBmustBeEmpty, Language.ExcelAdmin_Msg_Caption_InsertRebuild, MessageBoxButtons.OK, MessageBoxIcon.Warning);
				return;
			}
			activeSheet.Cells[activeRow, 0].Value = "rebuild";
			activeSheet.Cells[activeRow, 1].Value = "swCommand";
		}
		catch (Exception ex)
		{
		}
		finally
		{
			this.adminWorkbook.ReleaseLock();
		}
	}

	private WorkbookDesigner __workbookDesigner;
	private WorkbookDesigner _workbookDesigner
	{
		get
		{
		    return __workbookDesigner;
		}
		[MethodImpl(MethodImplOptions.Synchronized)]
		set
		{
		    FormClosedEventHandler value_FormClosed = this._workbookDesigner_FormClosed;
		    
		    if(this.__workbookDesigner != null)
		    {
		        this.__workbookDesigner.FormClosed -= value_FormClosed;
		    }
		    
		    this.__workbookDesigner = value;
		    
		    if(this.__workbookDesigner != null)
		    {
		        this.__workbookDesigner.FormClosed += value_FormClosed;
		    }
		}
	}

	private void _workbookDesigner_FormClosed(object sender, FormClosedEventArgs e)
	{
		// Clearing the property also unhooks FormClosed from the closed designer.
		this._workbookDesigner = null;
		this.adminWorkbook.ActiveWorkbookSet.GetLock();
		int count = this.adminWorkbook.ActiveWorkbookSet.Workbooks.Count;
		this.adminWorkbook.ActiveWorkbookSet.ReleaseLock();
		// If the designer left no workbook in the set, the admin form closes as well.
		if (count == 0)
		{
			this.Close();
		}
	}

	private void excelSheetAdmin_RangeSelectionChanged(object sender, RangeSelectionChangedEventArgs e)
	{
		// Ignored until InitializeMacroSheet has run.
		if (this._formLoaded)
		{
			try
			{
				IWorksheet swxValuesSheet = this.adminWorkbook.ActiveWorkbook.Worksheets[1];

				if (this.adminWorkbook.ActiveSheet != swxValuesSheet)
				{
					// Wenn Sheets gewechselt wird, darf keine Markierung in Solidworks ausgwählt werden
					return;
				}

				// The lock is taken only after the sheet check, since the early return above does
				// not release it.
				this.adminWorkbook.GetLock();
				
				string activeRow = Conversions.ToString(this.adminWorkbook.ActiveCell.Row);
				// Columns 0 to 4 of the active row supply name, type, value, read-only value and
				// value type.
				MacroSheetDataRow sheetDataRow = new MacroSheetDataRow
				{
					ObjectName = Conversions.ToString(swxValuesSheet.Cells[Conversions.ToInteger(activeRow), 0].Value),
					ObjectType = Conversions.ToString(swxValuesSheet.Cells[Conversions.ToInteger(activeRow), 1].Value),
					ObjectValue = Conversions.ToString(swxValuesSheet.Cells[Conversions.ToInteger(activeRow), 2].Value),
					ObjectReadOnlyValue = Conversions.ToString(swxValuesSheet.Cells[Conversions.ToInteger(activeRow), 3].Value),
					ObjectValueType = Conversions.ToString(swxValuesSheet.Cells[Conversions.ToInteger(activeRow), 4].Value)
				};
				
				// The lock is released before calling into SolidWorks.
				this.adminWorkbook.ReleaseLock();

				SwxElemementSelector.GetInstance().SelectInSwx(sheetDataRow);
			}
			catch (IndexOutOfRangeException ex)
			{
				MacroSheetLog.WriteLogMessage("Selection Error", NLog.LogLevel.Info);
			}
		}
	}

	
	
	private void ExcelAdmin_FormClosing(object sender, FormClosingEventArgs e)
	{
		// The save info is read before the ApiCall check, but when ApiCall is true it is ignored
		// and the form closes without prompting or saving.
		MacroSheetSaveInfo saveInfo = MacroSheetSaver.GetSaveInfoForClosingMacroSheet(this.adminWorkbook, this._userClosesApplicationOnStartUp);
		if(ApiCall)
		{
			return;
		}
		switch (saveInfo)
		{
			case MacroSheetSaveInfo.MacroSheetWasModified:
				// Yes saves, No closes without saving, and Cancel keeps the form open through
				// e.Cancel.
				DialogResult result = MessageBox.Show(Language.Warning_SaveFileBeforeClosing, Language.Warning_SaveFileBeforeClosing_Header,
				 MessageBoxButtons.YesNoCancel, MessageBoxIcon.Exclamation);
				switch (result)
				{
					case DialogResult.Yes:
						MacroSheetSaver.Save(this.adminWorkbook);
						break;
					case DialogResult.No:
						break;
					case DialogResult.Cancel:
						e.Cancel = true;
						break;
				}
				break;
				
			case MacroSheetSaveInfo.HasToSaveAsNewMasterSheet:
				// A sheet that must become a new master is saved without asking.
				MacroSheetSaver.SaveAsNewMaster(this.adminWorkbook);
				break;
		}
		
	}


	private void tsbHelp_Click(object sender, EventArgs e)
	{
		// Looks for Manual.pdf in the application directory and opens it with the shell's default
		// program; if the file is missing, nothing happens.
		System.IO.FileInfo f = new System.IO.FileInfo(System.IO.Path.Combine(MyProject.Application.Info.DirectoryPath,"Manual.pdf"));
		if(f.Exists)
		{
			System.Diagnostics.Process.Start(f.FullName);
		}
	}

	private void tsbLog_Click(object sender, EventArgs e)
	{
		// Toggles the log pane below the spreadsheet.
		if (!this.scExcelAndLogAndToolstrip.Panel2Collapsed)
		{
			this.scExcelAndLogAndToolstrip.Panel2Collapsed = true;
		}
		else
		{
			this.scExcelAndLogAndToolstrip.Panel2Collapsed = false;
		}
	}

	private void tvMacroSheets_AfterSelect(object sender, TreeViewEventArgs e)
	{
		// The tree sits in scTreeviewExcel.Panel1, which the designer collapses, so this runs only
		// once that panel is shown.
		TreeView tv = sender as TreeView;
		if(tv != null)
		{
			if (tv.SelectedNode.Tag != null)
			{
				// The tag is indexed late-bound at position 1; an empty string there shows the
				// "sheet does not exist" text in statusLabel, which is Items[0].
				if(NewLateBinding.LateIndexGet(tv.SelectedNode.Tag, new object[] { 1 }, null).ToString().Length == 0)
				{
					this.StatusStrip1.Items[0].Text = Language.TextMacroSheetNotExisting;
				}
				else
				{
					this.StatusStrip1.Items[0].Text = "MacroSheet heißt: " + NewLateBinding.LateIndexGet(tv.SelectedNode.Tag, new object[] { 1 }, null).ToString();
				}
			}
		}
	}

	private void miEnd_Click(object sender, EventArgs e)
	{
		this.Close();
	}
	
	private void miInfo_Click(object sender, EventArgs e)
	{
		string title = MyProject.Application.Info.Title;
		string hint = Language.MenuHint;
		string version = MyProject.Application.Info.Version.ToString();
		string copyright = MyProject.Application.Info.Copyright;
		string productName = MyProject.Application.Info.ProductName;
		string trademark = MyProject.Application.Info.Trademark;
		MacroSheetMain main = MacroSheetMain.GetInstance();
		// The About dialog receives the license object, so the serial may change while the dialog
		// is open.
		SOLROTIA.FrameWork.Common.About.Show(title, hint, version, copyright, productName, trademark, "", main.License, System.Threading.Thread.CurrentThread.CurrentUICulture, this);
		// After the dialog, a non-empty serial that differs from the stored key is written to
		// local settings and saved.
		if (main.License.Sn.Length > 0 & !main.Settings.LocalSettings.LicenseKey.Equals(main.License.Sn))
		{
			main.Settings.LocalSettings.LicenseKey = main.License.Sn;
			main.Settings.LocalSettings.Save();
		}
	}

	/// <summary>
	/// Shows a hint in infoLabel for the item under the mouse; menu items and their toolbar twins
	/// share one hint.
	/// </summary>
	private void uiButton_MouseHover(object sender, EventArgs e)
	{
		if (sender == this.miSave | sender == this.tsbSave)
		{
			this.infoLabel.Text = Language.Hint_ButtonSave;
		}
		else if (sender == this.miSelect | sender == this.tsbSelect)
		{
			this.infoLabel.Text = Language.Hint_ButtonSelect;
		}
		else if (sender == this.miDefineCells | sender == this.tsbDefineCells)
		{
			this.infoLabel.Text = Language.Hint_ButtonDefineCells;
		}
		else if (sender == this.miShowHideLog | sender == this.tsbShowHideLog)
		{
			this.infoLabel.Text = Language.Hint_ButtonShowHideLog;
		}
		else if (sender == this.miTest | sender == this.tsbTest)
		{
			this.infoLabel.Text = Language.Hint_ButtonTest;
		}
		else if (sender == this.miTestLine | sender == this.tsbTestLine)
		{
			this.infoLabel.Text = Language.Hint_ButtonTestLine;
		}
		else if (sender == this.miTestToLine | sender == this.tsbTestToLine)
		{
			this.infoLabel.Text = Language.Hint_ButtonTestToLine;
		}
		else if (sender == this.miWorkbookDesigner | sender == this.tsbWbDesigner)
		{
			this.infoLabel.Text = Language.Hint_ButtonWorkbookDesigner;
		}
		else if (sender == this.miShowHelp | sender == this.tsbHelp)
		{
			this.infoLabel.Text = Language.Hint_ButtonShowHelp;
		}
		else if (sender == this.miInfo)
		{
			this.infoLabel.Text = Language.Hint_ButtonInfo;
		}
		else if(sender == this.miCopyMasterAssembly)
		{
			this.infoLabel.Text = Language.Dlg_ExcelAdmin_miCopyMasterAssembly; 
		}
	}

	/// <summary>
	/// Clears the hint so it does not outlast the hover.
	/// </summary>
	private void uiButton_MouseLeave(object sender, EventArgs e)
	{
		this.infoLabel.Text = "";
	}

	/// <summary>
	/// Lets other code show or hide the log pane without going through the toggle.
	/// </summary>
	internal void CollapseLogControl(bool collapse)
	{
		this.scExcelAndLogAndToolstrip.Panel2Collapsed = collapse;
	}

	/// <summary>
	/// Static, so it touches no form state; on OK the admin UI is restarted through MacroSheetMain.
	/// </summary>
	private static void tsbCopyMacroSheet_Click(object sender, EventArgs e)
	{
		using (CopyMasterAssemblyDialog dialog = new CopyMasterAssemblyDialog())
			if (dialog.ShowDialog() == DialogResult.OK)
				MacroSheetMain.GetInstance().RestartAdminUi();
	}


	
	private void _selectionHandler_Progress(object sender, SwxSelectionHandler.ProgressEventArgs e)
	{
		// Example: 40 sets the bar to 41 and then 40, ending on the reported value; 100 or more is
		// shown as 99. With the default maximum of 100, p+1 stays within range for p up to 99.
		if (e.ProgressPercentage <= 99)
		{
			tspbProgress.Value = e.ProgressPercentage + 1;
			tspbProgress.Value = e.ProgressPercentage;
		}
		else
		{
			tspbProgress.Value = 99;
		}
	}
	
	public MacroSheetLoadState SheetLoadState
	{
		get { return _sheetLoadState; }
		private set { _sheetLoadState = value; }
	}
	
	public SpreadsheetGear.Windows.Forms.WorkbookView AdminWb
	{
		get
		{
		    return this.adminWorkbook;
		}
	}
	
	/// <summary>
	/// Set by outside callers to suppress the save dialogs in ExcelAdmin_FormClosing.
	/// </summary>
	public bool ApiCall
	{
		get { return _apiCall; }
		set { _apiCall = value; }
	}
	private bool _apiCall = false;

}
}
