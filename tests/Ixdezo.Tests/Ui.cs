using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Ixdezo.Common;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Ixdezo.Tests;

/// <summary>Drives the programs' forms as a user would: waits for a dialog, types into its boxes and clicks its buttons.</summary>
static class Ui
{
    static Exception _failure;

    /// <summary>Starts a program's main window the way its Program does, on its model workbook.</summary>
    public static frmMain Start(string app, Action<IniTree, string, bool> loadSS, Func<IniTree, string, string> getFooter)
    {
        var main = new frmMain(Util.Init(new string[0], loadSS, getFooter, false), app, typeof(frmModel));
        main.Show();
        return main;
    }

    /// <summary>Runs act on the dialog of type T once it shows, from within the dialog's own loop.</summary>
    public static void WhenShown<T>(Action<T> act) where T : Form
    {
        var timer = new Timer { Interval = 20 };
        timer.Tick += (sender, e) =>
        {
            var form = Application.OpenForms.OfType<T>().LastOrDefault(f => f.Visible);
            if (form == null)
                return;
            timer.Stop();
            timer.Dispose();
            try
            {
                act(form);
            }
            catch (Exception failure)
            {
                _failure ??= failure;
                form.DialogResult = DialogResult.Cancel;
            }
        };
        timer.Start();
    }

    /// <summary>Answers the next message box with answer.</summary>
    public static void AnswerMessageBox(DialogResult answer) =>
        WhenShown<Form>(box =>
        {
            if (!box.GetType().Name.Contains("MessageBox"))
                throw new InvalidOperationException("Expected a message box, got " + box.GetType().Name);
            box.DialogResult = answer;
        });

    /// <summary>Rethrows what failed inside a dialog.</summary>
    public static void Check()
    {
        Exception failure = _failure;
        _failure = null;
        if (failure != null)
            throw new Exception("Failed inside a dialog", failure);
    }

    public static T Find<T>(Control form, string name) where T : Control => (T)form.Controls.Find(name, true).Single();

    public static void Type(Control form, string name, string text) => Find<Control>(form, name).Text = text;

    public static void Click(Control form, string name) => Find<Button>(form, name).PerformClick();

    public static string Error(BaseForm form, string name) => form.ErrorProvider.GetError(Find<Control>(form, name));

    public static string TempFile(string name) => Path.Combine(Path.GetTempPath(), "ixdezo-" + Guid.NewGuid().ToString("N").Substring(0, 8) + "-" + name);
}
