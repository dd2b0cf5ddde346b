/*
 * Builds an output window in code from one OutputSpec. On load it puts the case and an optional
 * run into Spreadsheet.Instance and reads the region address from the Read sheet. It then copies
 * each cell's displayed text into a read-only grid. The sheet and area parsed on load stay in
 * fields, so PRINT sends that same region to the printer.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using SpreadsheetGear;

namespace Ixdezo.Common;

/// <summary>An output to show: the Read sheet's cell SummaryRegion holds the address ("Sheet!A1:C9") of the region.</summary>
public struct OutputSpec
{
    public string SummaryRegion;
    public string Title;
    public string HelpTopicId;
    public bool SingleRun;
    public bool HideGridLines;
}

/// <summary>Loads the case (and run) into the model, shows an output region's cell texts and prints it.</summary>
public class frmOutput : Form
{
    readonly IniTree _colMain;
    readonly OutputSpec _spec;
    readonly string _run;
    readonly DataGridView grdOutput = new DataGridView();
    readonly Button cmdPrint = new Button(), cmdClose = new Button();
    string _sheet, _area;

    public frmOutput(IniTree colMain, OutputSpec[] outputSpecs, int index = 0, object run = null)
    {
        _colMain = colMain;
        // index must lie within outputSpecs or the indexer throws; the default 0 takes the first
        // spec.
        _spec = outputSpecs[index];
        // run is typed object, so anything that is not a string, including null, gives a null run.
        _run = run as string;
        Text = _spec.Title;
        Font = new Font("Segoe UI", 9.75F);
        ClientSize = new Size(640, 480);
        StartPosition = FormStartPosition.CenterScreen;
        grdOutput.Name = "grdOutput";
        grdOutput.Bounds = new Rectangle(0, 0, 640, 440);
        grdOutput.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
        grdOutput.ReadOnly = true;
        grdOutput.AllowUserToAddRows = false;
        grdOutput.RowHeadersVisible = false;
        grdOutput.ColumnHeadersVisible = false;
        grdOutput.BackgroundColor = System.Drawing.Color.White;
        grdOutput.CellBorderStyle = _spec.HideGridLines ? DataGridViewCellBorderStyle.None : DataGridViewCellBorderStyle.Single;
        cmdPrint.Name = "cmdPrint";
        cmdPrint.Text = "PRINT";
        cmdPrint.Bounds = new Rectangle(472, 448, 76, 25);
        cmdPrint.Click += cmdPrint_Click;
        cmdClose.Name = "cmdClose";
        cmdClose.Text = "CLOSE";
        cmdClose.Bounds = new Rectangle(556, 448, 76, 25);
        cmdClose.DialogResult = DialogResult.Cancel;
        cmdPrint.Anchor = cmdClose.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
        Controls.AddRange(new Control[] { grdOutput, cmdPrint, cmdClose });
        CancelButton = cmdClose;
    }

    protected override void OnLoad(EventArgs e)
    {
        Spreadsheet.LoadSS(_colMain, _run);
        // The address is split at '!'. For example, "'Net Flows'!B2:E9" gives the sheet 'Net
        // Flows' and the area B2:E9, and Trim strips the quotes a sheet name with spaces carries.
        string[] region = Spreadsheet.Instance["Read", _spec.SummaryRegion].Split('!');
        _sheet = region[0].Trim('\'');
        _area = region[1];
        IRange range = Spreadsheet.Instance.Workbook.Worksheets[_sheet].Cells[_area];
        grdOutput.ColumnCount = range.ColumnCount;
        // Each row is added before its cells are filled, because the grid starts empty with
        // AllowUserToAddRows off. Text copies each value as the workbook formats it, not the raw
        // value.
        for (int row = 0; row < range.RowCount; row++)
        {
            grdOutput.Rows.Add();
            for (int column = 0; column < range.ColumnCount; column++)
                grdOutput.Rows[row].Cells[column].Value = range[row, column].Text;
        }
        grdOutput.AutoResizeColumns(DataGridViewAutoSizeColumnsMode.AllCells);
        base.OnLoad(e);
    }

    void cmdPrint_Click(object sender, EventArgs e)
    {
        Spreadsheet.Instance.PrintOneSheet(_sheet, _area, PageOrientation.Portrait);
    }
}
