using System;
using System.Collections.Generic;
using System.Windows.Forms;
using SpreadsheetGear;
using SpreadsheetGear.Windows.Forms;

namespace Ixdezo.Common;

/// <summary>One unlocked cell of an input grid: its row and column on the sheet and its value.</summary>
public class InputCell
{
    public int Row { get; set; }

    public int Column { get; set; }

    public string Value { get; set; }
}

/// <summary>
/// A form whose inputs are a grid of cells: the form's WorkbookView named ssInput shows one sheet
/// of the model workbook after the case is loaded into it. The Read sheet's cell given here holds
/// the address of the grid on that sheet; its first splitRows rows and splitColumns columns stay
/// in view as headings. Locked cells can't be edited.
/// </summary>
public class BaseInputForm : BaseForm
{
    readonly string _sheetName, _rangeCell;
    readonly int _splitRows, _splitColumns;
    protected IWorksheet _worksheet;
    protected IWorksheetWindowInfo _windowInfo;
    WorkbookView _view;

    public BaseInputForm(IniTree colMain, string helpTopicId, string sheet, string rangeCell, int splitRows, int splitColumns)
        : base(colMain, new IniTree(), helpTopicId)
    {
        _sheetName = sheet;
        _rangeCell = rangeCell;
        _splitRows = splitRows;
        _splitColumns = splitColumns;
    }

    protected override void OnLoad(EventArgs e)
    {
        GetDefaults();
        base.OnLoad(e);
    }

    void GetDefaults()
    {
        Spreadsheet.LoadSS(_colMain);
        _view = (WorkbookView)Controls.Find("ssInput", true)[0];
        IWorkbook workbook = Spreadsheet.Instance.Workbook;
        _worksheet = workbook.Worksheets[_sheetName];
        _windowInfo = _worksheet.WindowInfo;
        _windowInfo.SplitRows = _splitRows;
        _windowInfo.SplitColumns = _splitColumns;
        _windowInfo.FreezePanes = true;
        _worksheet.ProtectContents = true;
        _worksheet.Select();
        workbook.WindowInfo.DisplayWorkbookTabs = false;
        _view.DisplayReference = Spreadsheet.Instance["Read", _rangeCell];
        _view.ActiveWorkbook = workbook;
        GetDefaultsCustom();
    }

    protected virtual void GetDefaultsCustom()
    {
    }

    /// <summary>The unlocked cells of the grid below and right of the headings; with enteredOnly, those holding a value.</summary>
    protected IEnumerable<InputCell> GetInputCells(bool enteredOnly)
    {
        IRange grid = _worksheet.Cells[_view.DisplayReference];
        for (int row = Math.Max(grid.Row, _splitRows); row < grid.Row + grid.RowCount; row++)
        {
            for (int column = Math.Max(grid.Column, _splitColumns); column < grid.Column + grid.ColumnCount; column++)
            {
                IRange cell = _worksheet.Cells[row, column];
                if (cell.Locked)
                    continue;
                string value = Convert.ToString(cell.Value);
                if (enteredOnly && string.IsNullOrEmpty(value))
                    continue;
                yield return new InputCell { Row = row, Column = column, Value = value };
            }
        }
    }
}
