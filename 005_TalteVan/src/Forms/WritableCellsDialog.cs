/*
 * Lets a user choose which cells of the workbook's first sheet count as writable input cells. The
 * list box holds plain cell addresses such as "B3". It is filled from column A of worksheet 4,
 * starting at row 2, when the dialog is shown. OK writes the list back to that column. Adding or
 * removing a cell also colors or clears it in sheet 0, so the sheet's highlighting and the list
 * change together. Every workbook access takes the workbook-set lock and releases it afterwards.
 */
using System;
using SpreadsheetGear;
using SpreadsheetGear.Windows.Forms;
using System.Windows.Forms;


namespace TalteVan.Forms
{

    public partial class WritableCellsDialog
	{

        /// <summary>
        /// The view whose active workbook is read and edited. It is supplied by the caller and kept
        /// for the dialog's lifetime.
        /// </summary>
        private readonly WorkbookView _aWorkbookView;
	    public WritableCellsDialog(WorkbookView workbookView)
		{
            Shown += new EventHandler(FieldsToWrite_Shown);

            //Dieser Aufruf ist für den Designer erforderlich.
            InitializeComponent();
            Text = My.Resources.Languages.Language.Dlg_WritableCellsDialog_Header;
            //Fügen Sie Initialisierungen nach dem InitializeComponent()-Aufruf hinzu.

		    _aWorkbookView = workbookView;
		}

        private void FieldsToWrite_Shown(object sender, EventArgs e)
        {
            // Rows are read from A2 downward until the first empty cell. For example, with
            // A2="B3", A3="C5" and A4 empty, the list gets two entries. Convert.ToString turns a
            // null cell value into "", so blank cells also end the loop.
            int nextCell = 2;
            var activeWorkbook = _aWorkbookView.ActiveWorkbook;
            activeWorkbook.WorkbookSet.GetLock();
            while (Convert.ToString(activeWorkbook.Worksheets[4].Range["A" + nextCell.ToString()].Value) != "") // 4 = Tabellen/Management
            {
                lbxCells.Items.Add(activeWorkbook.Worksheets[4].Range["A" + nextCell.ToString()].Value);
                nextCell += 1;
            }
            activeWorkbook.WorkbookSet.ReleaseLock();

        }

        private void EditInputCells(bool addCell)
        {
            _aWorkbookView.ActiveWorkbookSet.GetLock();
            // Cells can only be edited while the first sheet (index 0) is active; any other sheet
            // gets an information message instead.
            if (_aWorkbookView.ActiveSheet.Index == 0)
            {
                //Zelle markieren
                var userActiveCellAddress = _aWorkbookView.ActiveCell.Address;
                // Strips the absolute markers, for example "$B$3" becomes "B3". That form is used
                // for the list entries, the color lookups and the saved column-A values.
                userActiveCellAddress = userActiveCellAddress.Replace("$", "");

                if (addCell)
                {
                    lbxCells.Items.Add(userActiveCellAddress);
                    // Green marks a cell as writable. Removing it sets the color back to
                    // Transparent.
                    _aWorkbookView.ActiveWorkbook.Worksheets[0].Cells[userActiveCellAddress].Interior.Color = Colors.LawnGreen;
                }
                else
                {
                    // Removal works on the list's selected entry, not on the sheet's active cell.
                    // The color is reset only when an entry was actually selected.
                    var selectedCell = lbxCells.SelectedItem;
                    lbxCells.Items.Remove(selectedCell);
                    if (selectedCell != null)
                        _aWorkbookView.ActiveWorkbook.Worksheets[0].Cells[selectedCell.ToString()].Interior.Color = Colors.Transparent;
                }
            }
            else
            {
                MessageBox.Show(My.Resources.Languages.Language.Info_SwitchToInputTable, My.Resources.Languages.Language.Info_SwitchToInputTable_Header, MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
            _aWorkbookView.ActiveWorkbookSet.ReleaseLock();
        }

        private void btnRemoveCell_Click(object sender, EventArgs e)
        {
            EditInputCells(false);
        }

        private void btnAddCell_Click(object sender, EventArgs e)
        {
            EditInputCells(true);
        }

        private void lbxCells_MouseClick(object sender, MouseEventArgs e)
        {
            // A click on empty list space leaves SelectedItem null and changes nothing in the
            // sheet.
            if (lbxCells.SelectedItem == null)
                return;
            _aWorkbookView.ActiveWorkbook.WorkbookSet.GetLock();
            // Moves the selection in sheet 0 to the clicked address so the user can see which cell
            // the entry means.
            _aWorkbookView.ActiveWorkbook.Worksheets[0].Range[lbxCells.SelectedItem.ToString()].Select();
            _aWorkbookView.ActiveWorkbook.WorkbookSet.ReleaseLock();
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            int nextCell = 2;
            var activeWorkbook = _aWorkbookView.ActiveWorkbook;
            activeWorkbook.WorkbookSet.GetLock();
            // The old column-A entries are cleared first so that, after the list shrinks, stale
            // addresses don't remain below the new last entry.
            while (Convert.ToString(activeWorkbook.Worksheets[4].Range["A" + nextCell.ToString()].Value) != "") // 4 = Tabellen/Management
            {
                activeWorkbook.Worksheets[4].Range["A" + nextCell.ToString()].Value = "";
                nextCell += 1;
            }

            // List index i goes to row i + 2. For example, three items fill A2, A3 and A4; an
            // empty list writes nothing, so the column ends up empty.
            int itemCount = lbxCells.Items.Count - 1;
            for (nextCell = 0; nextCell <= itemCount; nextCell++)
            {
                activeWorkbook.Worksheets[4].Range["A" + (nextCell + 2)].Value = lbxCells.Items[nextCell];
            }
            activeWorkbook.WorkbookSet.ReleaseLock();
            Close();
        }

	}
}
