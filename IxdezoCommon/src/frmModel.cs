/*
 * Builds an 800 by 600 window filled with a workbook view. The case and the named run go into
 * Spreadsheet.Instance only when the form loads, and only then is that workbook shown. Creating
 * the form loads nothing.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using SpreadsheetGear.Windows.Forms;

namespace Ixdezo.Common;

/// <summary>Shows the whole model workbook with the case and a run loaded into it.</summary>
public class frmModel : Form
{
    readonly IniTree _colMain;
    readonly string _run;
    readonly WorkbookView ssModel = new WorkbookView();

    public frmModel(IniTree colMain, string run)
    {
        _colMain = colMain;
        _run = run;
        Text = "Model: " + run;
        ClientSize = new Size(800, 600);
        StartPosition = FormStartPosition.CenterScreen;
        ssModel.Dock = DockStyle.Fill;
        Controls.Add(ssModel);
    }

    protected override void OnLoad(EventArgs e)
    {
        Spreadsheet.LoadSS(_colMain, _run);
        ssModel.ActiveWorkbook = Spreadsheet.Instance.Workbook;
        base.OnLoad(e);
    }
}
