/*
 * Drives the Indipay main window through whole user sessions and checks what reaches the case
 * tree, the model output and the disk. Each test registers a Ui.WhenShown handler before the call
 * that opens the dialog. The handler fills in and closes the dialog and copies what it saw into
 * locals, and Ui.Check runs before the assertions read those locals. Cases are either built in
 * code and opened from a temporary file, or created through frmCase.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Ixdezo.Common;
using Ixdezo.Indipay;
using SpreadsheetGear;
using SpreadsheetGear.Windows.Forms;
using Xunit;

namespace Ixdezo.Tests;

public class IndipayTests
{
    static frmMain Start() => Ui.Start("ind", Globals.LoadSS, Globals.GetFooter);

    /// <summary>A case whose applicant filed form 1040 in year 1 and 1040-SR in year 2, and whose spouse filed in year 1.</summary>
    static frmMain StartWithCase(Action<IniTree> more = null)
    {
        var colMain = new IniTree();
        colMain[Constants.CASE_SEC].SetValue("Name", "Household");
        colMain[Globals.TAX_FORM_SEC].SetValue("ApplicantForm_Y1", "1040");
        colMain[Globals.TAX_FORM_SEC].SetValue("ApplicantForm_Y2", "1040-SR");
        colMain[Globals.TAX_FORM_SEC].SetValue("SpouseForm_Y1", "1040");
        // Runs after the tax forms are set, so a test can add phase 2 tax values or a run to the
        // tree before the file is written.
        more?.Invoke(colMain);
        // The tree is saved to a temporary file and opened through OpenCase, so the case is read
        // the same way as a file the user opens.
        string file = Ui.TempFile("case.ind");
        colMain.Save(file);
        frmMain main = Start();
        main.OpenCase(file);
        return main;
    }

    [Fact]
    public void RunFormAndOptionsAreSavedAndReopened()
    {
        using frmMain main = Start();
        string[] defaults = null;
        Ui.WhenShown<frmRun>(run =>
        {
            Ui.Type(run, "txtPenalty", "25000");
            // Registered before cmdOptions is clicked, so the options dialog is handled as soon as
            // the run form opens it.
            Ui.WhenShown<frmOptions>(options =>
            {
                // Read before any box is typed in, so these are the form's defaults; the worked
                // output in a later test uses the same 5%, 5 years and 0.7.
                defaults = new[] { "txtInterestRate", "txtPaymentYears", "txtLivingExpenseShare" }.Select(name => Ui.Find<Control>(options, name).Text).ToArray();
                Ui.Type(options, "txtInterestRate", "0.06");
                Ui.Click(options, "cmdOK");
            });
            Ui.Click(run, "cmdOptions");
        });
        main.NewRun();
        Ui.Check();
        string file = Ui.TempFile("case.ind");
        main.SaveCase(file);

        // Reopening the saved file makes the assertions read the tree loaded back from disk, not
        // the one the dialogs wrote to.
        main.OpenCase(file);

        Assert.Equal(new[] { "0.05", "5", "0.7" }, defaults);
        IniTree run1 = main.Case[Constants.RUNS_SEC]["Run 1"];
        Assert.Equal("25000", run1[Constants.RUN_SEC]["Penalty"]);
        Assert.Equal("0.06", run1[Globals.OPTIONS_SEC]["Interest_Rate"]);
        // Payment_Years was never typed, so the default 5 must have been saved alongside the
        // changed rate.
        Assert.Equal("5", run1[Globals.OPTIONS_SEC]["Payment_Years"]);
    }

    [Fact]
    public void Phase2TaxGridLocksColumnsWithoutAFormShowsTheLineReferenceAndSavesValues()
    {
        using frmMain main = StartWithCase();
        bool[] locked = null;
        string lineReference = null;
        Ui.WhenShown<frmPhase2Tax>(form =>
        {
            var view = Ui.Find<WorkbookView>(form, "ssInput");
            IWorksheet sheet = view.ActiveWorksheet;
            // B and C are the applicant's two filed years and G the spouse's one, so they stay
            // open; D and H have no form and are locked.
            locked = new[] { "B3", "C3", "D3", "G3", "H3" }.Select(cell => sheet.Cells[cell].Locked).ToArray();
            // Marks each grid error handled and rethrows it, so an edit the sheet refuses fails
            // the test instead of showing a message.
            view.ShowError += (sender, e) =>
            {
                e.Handled = true;
                throw new InvalidOperationException(e.Message);
            };
            // The user selects applicant year 2, line 1 (cell C3) and types a value.
            var grid = view.Controls.OfType<DataGridView>().Single();
            grid.CurrentCell = grid[2, 2];
            // Read after the cell moves and before editing; it names the year, the form filed that
            // year and the line.
            lineReference = Ui.Find<TextBox>(form, "txtLineRef").Text;
            grid.BeginEdit(true);
            grid.EditingControl.Text = "41000";
            grid.EndEdit();
            Ui.Click(form, "cmdOK");
        });

        main.ShowCaseForm(colMain => new frmPhase2Tax(colMain));
        Ui.Check();

        Assert.Equal(new[] { false, false, true, false, true }, locked);
        Assert.Equal("Year 2, Form 1040-SR: Line 1z", lineReference);
        Assert.Equal("41000", main.Case[Globals.PHASE2_SEC][Globals.PHASE2_TAX_SEC]["Applicant_1_Y2"]);
    }

    [Fact]
    public void ANewCasesTaxFormsOpenThePhase2TaxColumnsOfTheirYears()
    {
        using frmMain main = Start();
        Ui.WhenShown<frmCase>(form =>
        {
            Ui.Type(form, "txtName", "Household");
            Ui.Find<ComboBox>(form, "cboApplicantForm_Y1").SelectedItem = "1040";
            // Only applicant year 1 and spouse year 2 get forms, which the expected pattern below
            // mirrors: B and H open, C and G locked.
            Ui.Find<ComboBox>(form, "cboSpouseForm_Y2").SelectedItem = "1040-SR";
            // The other years had no return: their forms stay empty, and the form closes.
            Ui.Click(form, "cmdOK");
            Assert.Equal(DialogResult.OK, form.DialogResult);
        });
        main.NewCase(true);
        Ui.Check();
        bool[] locked = null;
        Ui.WhenShown<frmPhase2Tax>(form =>
        {
            IWorksheet sheet = Ui.Find<WorkbookView>(form, "ssInput").ActiveWorksheet;
            locked = new[] { "B3", "C3", "G3", "H3" }.Select(cell => sheet.Cells[cell].Locked).ToArray();
            form.Close();
        });

        main.ShowCaseForm(colMain => new frmPhase2Tax(colMain));
        Ui.Check();

        Assert.Equal(new[] { false, true, true, false }, locked);
        Assert.Equal("1040-SR", main.Case[Globals.TAX_FORM_SEC]["SpouseForm_Y2"]);
    }

    [Fact]
    public void RunningTheModelShowsTheAbilityToPayAndPrintsTheSheetToAFile()
    {
        using frmMain main = StartWithCase(colMain =>
        {
            IniTree tax = colMain[Globals.PHASE2_SEC][Globals.PHASE2_TAX_SEC];
            tax.SetValue("Applicant_1_Y1", "52000");
            tax.SetValue("Applicant_5_Y1", "6000");
            tax.SetValue("Spouse_1_Y1", "31000");
            colMain[Constants.RUNS_SEC]["Run 1"][Constants.RUN_SEC].SetValue("Penalty", "25000");
        });
        // The print button writes into the current directory, so it points at a fresh folder while
        // printing and is restored once RunModel returns.
        string folder = Directory.CreateDirectory(Ui.TempFile("print")).FullName, current = Environment.CurrentDirectory;
        string[] rows = null;
        Ui.WhenShown<frmOutput>(output =>
        {
            // Each output row becomes "label=value", the shape the assertions match.
            rows = Ui.Find<DataGridView>(output, "grdOutput").Rows.Cast<DataGridViewRow>().Select(row => row.Cells[0].Value + "=" + row.Cells[1].Value).ToArray();
            Environment.CurrentDirectory = folder;
            Ui.Click(output, "cmdPrint");
            output.Close();
        });

        main.RunModel("Run 1");
        Environment.CurrentDirectory = current;
        Ui.Check();

        // 52,000 - 6,000 + 31,000 in the one year holding data, 70% for living, for 5 years at 5%.
        Assert.Contains("Average annual income after tax=$77,000", rows);
        // Traced: 77,000 × (1 − 0.7) = 23,100 a year; the 5-year annuity factor at 5% is (1 −
        // 1.05^−5) / 0.05 ≈ 4.3295, giving about 100,011. That exceeds the 25,000 penalty, so the
        // answer is Yes.
        Assert.Contains("Ability to pay (present value)=$100,011", rows);
        Assert.Contains("Can pay the sought penalty=Yes", rows);
        Assert.True(new FileInfo(Path.Combine(folder, "Output.png")).Length > 0);
    }

    [Fact]
    public void DataRequestFormsAreHandedToTheDesktopsOpener()
    {
        string folder = Directory.CreateDirectory(Ui.TempFile("opener")).FullName;
        string log = Path.Combine(folder, "opened.txt");
        // Writes a shell script named xdg-open that appends its first argument to the log; the
        // PATH change below puts its folder first so this script is found before any other opener.
        File.WriteAllText(Path.Combine(folder, "xdg-open"), "#!/bin/sh\necho \"$1\" >> '" + log + "'\n");
        File.SetAttributes(Path.Combine(folder, "xdg-open"), FileAttributes.Normal);
        // The script must be executable to be run from PATH.
        System.Diagnostics.Process.Start("chmod", "+x " + Path.Combine(folder, "xdg-open")).WaitForExit();
        string path = Environment.GetEnvironmentVariable("PATH");
        Environment.SetEnvironmentVariable("PATH", folder + ":" + path);
        try
        {
            using frmMain main = Start();
            Program.PrintDataRequestForm1(main);
            Program.PrintDataRequestForm2(main);
            // Opening may finish after the calls return, so this polls every 100 ms for up to 50
            // tries, about 5 seconds, until two paths are logged.
            for (int wait = 0; wait < 50 && (!File.Exists(log) || File.ReadAllLines(log).Length < 2); wait++)
                Thread.Sleep(100);
        }
        finally
        {
            // Restored in finally so a failing step cannot leave later tests running the script.
            Environment.SetEnvironmentVariable("PATH", path);
        }

        string[] opened = File.ReadAllLines(log);
        // Sorted by name because the two opens may be logged in either order.
        Assert.Equal(new[] { "INDIPAY_FDRF.pdf", "INDIPAY_FDRF_Spanish.pdf" }, opened.Select(Path.GetFileName).OrderBy(name => name));
        // Under the test host the opener gets the host's folder; the forms ship beside the program.
        Assert.All(opened, file => Assert.StartsWith("%PDF", File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, Path.GetFileName(file)))));
    }
}
