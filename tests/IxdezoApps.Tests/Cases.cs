using System;
using System.Linq;
using System.Windows.Forms;
using Ixdezo.Common;

namespace Ixdezo.Tests;

/// <summary>Starts a program's main window on a case written to a case file, as a user opens one.</summary>
static class Cases
{
    public static frmMain Open(string app, Action<IniTree, string, bool> loadSS, Func<IniTree, string, string> getFooter, IniTree colMain)
    {
        frmMain main = Ui.Start(app, loadSS, getFooter);
        main.OpenCase(Save(colMain, app));
        return main;
    }

    public static string Save(IniTree colMain, string app)
    {
        string file = Ui.TempFile("case." + app);
        colMain.Save(file);
        return file;
    }

    /// <summary>Runs the model for run and gives the output's rows as "label=value".</summary>
    public static string[] Output(frmMain main, string run)
    {
        string[] rows = null;
        Ui.WhenShown<frmOutput>(output =>
        {
            rows = Ui.Find<DataGridView>(output, "grdOutput").Rows.Cast<DataGridViewRow>().Select(row => row.Cells[0].Value + "=" + row.Cells[1].Value).ToArray();
            output.Close();
        });
        main.RunModel(run);
        Ui.Check();
        return rows;
    }

    /// <summary>A tree of sections given as "SECTION", "key=value", ... (a section path like RUNS\Run 1\RUN allowed).</summary>
    public static IniTree Tree(params string[] lines)
    {
        string file = Ui.TempFile("tree.ini");
        System.IO.File.WriteAllLines(file, Array.ConvertAll(lines, line => line.Contains("=") ? line : "[" + line + "]"));
        return IniTree.Load(file);
    }
}
