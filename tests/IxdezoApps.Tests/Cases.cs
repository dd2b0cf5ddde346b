using System;
using Ixdezo.Common;

namespace Ixdezo.Tests;

/// <summary>Starts a program's main window on a case written to a case file, as a user opens one.</summary>
static class Cases
{
    public static frmMain Open(string app, Action<IniTree, string, bool> loadSS, Func<IniTree, string, string> getFooter, IniTree colMain)
    {
        string file = Ui.TempFile("case." + app);
        colMain.Save(file);
        frmMain main = Ui.Start(app, loadSS, getFooter);
        main.OpenCase(file);
        return main;
    }

    /// <summary>A tree of sections given as "SECTION", "key=value", ... (a section path like RUNS\Run 1\RUN allowed).</summary>
    public static IniTree Tree(params string[] lines)
    {
        string file = Ui.TempFile("tree.ini");
        System.IO.File.WriteAllLines(file, Array.ConvertAll(lines, line => line.Contains("=") ? line : "[" + line + "]"));
        return IniTree.Load(file);
    }
}
