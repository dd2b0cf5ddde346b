/*
 * Exercises the Abel application end to end: case trees built from flat section and key lists; the
 * case, tax status, tax data, data request and run dialogs; and the model's output rows. Dialog
 * handlers are registered with Ui.WhenShown before the call that shows the dialog. Many tests then
 * load the case into the shared Spreadsheet.Instance and read model cells by sheet and address to
 * see where each input landed.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Ixdezo.Abel;
using Ixdezo.Common;
using SpreadsheetGear.Windows.Forms;
using Xunit;

namespace Ixdezo.Tests;

public class AbelTests
{
    /// <summary>
    /// A case with three tax years ending 2022, where TAX keys are Tax_&lt;line&gt;_&lt;year&gt;;
    /// the 2019 value shows that years outside the window are dropped. Extra entries follow TAX, so
    /// they can add keys to it or start new sections.
    /// </summary>
    static IniTree Case(string state = "PR", params string[] more) => Cases.Tree(new[]
    {
        "CASE", "Firm_Name=Plating Co", "State=" + state, "TaxYears=3", "TaxYear=2022", "Scale=Dollars", "Form=1120", "Region=Region 2", "Analyst=Ann",
        "TAX", "Tax_2_2022=310000", "Tax_2_2021=280000", "Tax_2_2020=240000", "Tax_2_2019=999999", "Tax_5_2022=65000", "Tax_5_2021=59000", "Tax_5_2020=50000"
    }.Concat(more).ToArray());

    static frmMain Start(IniTree colMain) => Cases.Open("abl", Globals.LoadSS, Globals.GetFooter, colMain);

    [Fact]
    public void CaseAndItsTaxYearsGoIntoTheModel()
    {
        using frmMain main = Start(Case());

        // Copies the open case into the model so the cells below can be read.
        Spreadsheet.LoadSS(main.Case);

        Assert.Equal(("Plating Co", "1120"), (Spreadsheet.Instance["Case", "B1"], Spreadsheet.Instance["Case", "B10"]));
        // Most recent year first; 2019 lies outside the three years and is left out.
        Assert.Equal(new[] { "310000", "280000", "240000", "" }, new[] { "B3", "C3", "D3", "E3" }.Select(cell => Spreadsheet.Instance["Fin", cell]));
        // A null run gives the footer for the case alone.
        Assert.StartsWith("Firm = Plating Co; Analyst = Ann, Region 2;", Globals.GetFooter(main.Case, null));
    }

    [Fact]
    public void ANewCaseAsksForItsInformationThenRunsTheModel()
    {
        using frmMain main = Start(Case());
        IniTree open = main.Case;
        // Cancelling a new case must leave the very same tree object open.
        Ui.WhenShown<frmCase>(form => Ui.Click(form, "cmdCancel"));
        main.NewCase(true);
        Ui.Check();
        Assert.Same(open, main.Case);
        string required = null;
        Ui.WhenShown<frmCase>(form =>
        {
            foreach (var (name, text) in new[] { ("txtFirmName", "Harbor Co"), ("txtAddress", "12 Dock St"), ("txtCity", "Ponce"), ("txtZipCode", "00716"), ("txtRegion", "Region 2"), ("txtAnalyst", "Bo") })
                Ui.Type(form, name, text);
            foreach (var (name, item) in new[] { ("cboState", "PR"), ("cboForm", "1120"), ("cboTaxYears", "3"), ("cboScale", "Dollars") })
                Ui.Find<ComboBox>(form, name).SelectedItem = item;
            Ui.Click(form, "cmdOK");
            // The first OK goes without a tax year, so the required-field error is read before the
            // year is typed and OK is pressed again.
            required = Ui.Error(form, "txtTaxYear");
            Ui.Type(form, "txtTaxYear", "2022");
            Ui.Click(form, "cmdOK");
        });
        main.NewCase(true);
        Ui.Check();
        Ui.WhenShown<frmRun>(run =>
        {
            Ui.Type(run, "txtPenaltyYear", "2022");
            Ui.Type(run, "txtPenaltyPayment", "150000");
            foreach (int i in new[] { 0, 1, 2, 3 })
                Ui.Type(run, "txtCostEstimate_" + i, "0");
            Ui.Click(run, "cmdOK");
        });
        main.NewRun();
        Ui.Check();

        // Output rows are "label=value" strings for the named run.
        string[] rows = Cases.Output(main, "Run 1");

        Assert.Equal("Most Recent Tax Year is required", required);
        Assert.Equal(("Harbor Co", "2022"), (main.Case[Constants.CASE_SEC]["Firm_Name"], main.Case[Constants.CASE_SEC]["TaxYear"]));
        // No tax data yet: nothing to pay the penalty from.
        Assert.Contains("Penalty payment=150,000", rows);
        Assert.Contains("Can pay the penalty=No", rows);
    }

    [Fact]
    public void TaxStatusOffersFirmTypesInPuertoRicoAndTheIncentiveElsewhere()
    {
        using frmMain main = Start(Case());
        bool[] shown = null;
        Ui.WhenShown<frmTaxStatus>(form =>
        {
            // A PR case shows both PR frames and hides the VI one.
            shown = new[] { "frPR", "frPRGuidance", "frVI" }.Select(name => Ui.Find<Control>(form, name).Visible).ToArray();
            Ui.Find<RadioButton>(form, "_optPR_1").Checked = true;
            Ui.Click(form, "cmdOK");
        });
        main.ShowCaseForm(colMain => new frmTaxStatus(colMain));
        Ui.Check();
        Spreadsheet.LoadSS(main.Case);
        Assert.Equal(new[] { true, true, false }, shown);
        // The chosen firm type reaches Case!B11 only when the case is loaded into the model.
        Assert.Equal("C", Spreadsheet.Instance["Case", "B11"]);

        // Saving a VI case and opening it replaces the PR case, so the same dialog now shows its
        // other frame.
        main.OpenCase(Cases.Save(Case("VI"), "abl"));
        Ui.WhenShown<frmTaxStatus>(form =>
        {
            shown = new[] { "frPR", "frVI" }.Select(name => Ui.Find<Control>(form, name).Visible).ToArray();
            Ui.Find<CheckBox>(form, "chkVI").Checked = true;
            Ui.Click(form, "cmdOK");
        });
        main.ShowCaseForm(colMain => new frmTaxStatus(colMain));
        Ui.Check();
        Spreadsheet.LoadSS(main.Case);
        Assert.Equal(new[] { false, true }, shown);
        // The ticked VI box becomes Y in Case!B14.
        Assert.Equal("Y", Spreadsheet.Instance["Case", "B14"]);
    }

    [Fact]
    public void TaxDataGridShowsTheLineReferenceAndSavesEachCellByRowAndYear()
    {
        using frmMain main = Start(Case());
        string lineReference = null;
        Ui.WhenShown<frmTaxData>(form =>
        {
            var grid = Ui.Find<WorkbookView>(form, "ssInput").Controls.OfType<DataGridView>().Single();
            // Depreciation of the most recent year: cell B4.
            grid.CurrentCell = grid[1, 3];
            // Read after moving to B4 and before the edit; it names Form 1120's line for that row
            // and the column's year.
            lineReference = Ui.Find<TextBox>(form, "txtLineRef").Text;
            grid.BeginEdit(true);
            grid.EditingControl.Text = "120000";
            grid.EndEdit();
            Ui.Click(form, "cmdOK");
        });

        main.ShowCaseForm(colMain => new frmTaxData(colMain));
        Ui.Check();

        Assert.Equal("Form 1120, line 20 (2022)", lineReference);
        // Row 4 maps to Tax_3 and column B to 2022; the key is Tax_<row − 1>_<year>, as Tax_2 in
        // row 3 also shows.
        Assert.Equal("120000", main.Case[Globals.TAX_SEC]["Tax_3_2022"]);
        // An untouched cell keeps its value, so saving writes back what the user did not change.
        Assert.Equal("280000", main.Case[Globals.TAX_SEC]["Tax_2_2021"]);
        // Read back into the same cell it was typed in.
        Spreadsheet.LoadSS(main.Case);
        Assert.Equal("120000", Spreadsheet.Instance["Fin", "B4"]);
    }

    [Fact]
    public void DataRequestFormIsPrintedForTheChosenFormAndYears()
    {
        using frmMain main = Start(Case());
        string folder = Directory.CreateDirectory(Ui.TempFile("print")).FullName;
        string tooEarly = null;
        Ui.WhenShown<frmDataForm>(form =>
        {
            Ui.Find<ComboBox>(form, "cboTaxForm").SelectedItem = "1065";
            Ui.Find<ComboBox>(form, "cboTaxYears").SelectedItem = "4";
            Ui.Type(form, "txtTaxYear", "1998");
            Ui.Click(form, "cmdPrint");
            // 1998 is below the accepted range, so the first print is refused and its error is
            // read before a valid year is typed.
            tooEarly = Ui.Error(form, "txtTaxYear");
            Ui.Type(form, "txtTaxYear", "2021");
            // The printed image goes to the current directory, so that directory is pointed at the
            // temp folder first.
            Environment.CurrentDirectory = folder;
            Ui.Click(form, "cmdPrint");
            form.Close();
        });

        Program.PrintDataRequestForm(main);
        Ui.Check();

        Assert.StartsWith("Enter a value from 1999 to ", tooEarly);
        // The open case's firm, though no other job has loaded it into the model.
        Assert.Equal("Firm: Plating Co", Spreadsheet.Instance["Form", "A11"]);
        Assert.Equal("A1:E11", Spreadsheet.Instance["Read", "B13"]);
        Assert.Equal("Financial Data Request: Form 1065", Spreadsheet.Instance["Form", "A1"]);
        // Four years ending 2021 run 2021, 2020, 2019, 2018 across B to E, so E4 holds the oldest.
        Assert.Equal("2018", Spreadsheet.Instance["Form", "E4"]);
        Assert.True(new FileInfo(Path.Combine(folder, "Form.png")).Length > 0);
        // Only one page is written.
        Assert.False(File.Exists(Path.Combine(folder, "Form-2.png")));
    }

    [Fact]
    public void SuperfundRunTakesTheRemediationCostInsteadOfThePenaltyInputs()
    {
        using frmMain main = Start(Case("NJ"));
        bool nonSuperfundEnabled = true;
        string treatment = null, required = null;
        Ui.WhenShown<frmRun>(run =>
        {
            // As a click does: the check state changes.
            Ui.Find<CheckBox>(run, "chkSuperfund").CheckState = CheckState.Checked;
            // Checking Superfund disables the non-Superfund inputs and defaults the tax treatment
            // to Deductible.
            nonSuperfundEnabled = Ui.Find<Control>(run, "frNonSuperfund").Enabled;
            treatment = Ui.Find<ComboBox>(run, "cboTaxTreatment").Text;
            Ui.Type(run, "txtSuperfundRemediation", "500000");
            Ui.Click(run, "cmdOK");
            // The remediation cost alone is not enough; OK still requires the penalty year.
            required = Ui.Error(run, "txtPenaltyYear");
            Ui.Type(run, "txtPenaltyYear", "2024");
            Ui.Click(run, "cmdOK");
        });
        main.NewRun();
        Ui.Check();

        string[] rows = Cases.Output(main, "Run 1");

        Assert.False(nonSuperfundEnabled);
        Assert.Equal(("Deductible", "A value is required"), (treatment, required));
        // Deductible: the cost net of the 21% income tax.
        Assert.Contains("Present value of compliance costs=395,000", rows);
        // Traced: 500,000 × (1 − 0.21) = 395,000. The penalty payment is 0 because a Superfund run
        // takes no penalty inputs.
        Assert.Contains("Penalty payment=0", rows);
    }

    [Fact]
    public void RunWithoutSuperfundGivesTheAbilityToPayWithTheRunsOptions()
    {
        using frmMain main = Start(Case());
        string[] defaults = null;
        Ui.WhenShown<frmRun>(run =>
        {
            Ui.Type(run, "txtPenaltyYear", "2022");
            Ui.Type(run, "txtPenaltyPayment", "150000");
            foreach (int i in new[] { 0, 1, 2, 3 })
                Ui.Type(run, "txtCostEstimate_" + i, "0");
            Ui.WhenShown<frmOptions>(options =>
            {
                defaults = new[] { "txtDiscountRate", "txtCashFlowYears", "txtPayments" }.Select(name => Ui.Find<Control>(options, name).Text).ToArray();
                // Zero inflation and zero discount leave the projected flow undiscounted.
                Ui.Type(options, "txtInflationRate", "0");
                Ui.Type(options, "txtDiscountRate", "0");
                Ui.Type(options, "txtSmoothingConstant", "1");
                Ui.Click(options, "cmdOK");
            });
            Ui.Click(run, "cmdOptions");
        });
        main.NewRun();
        Ui.Check();

        string[] rows = Cases.Output(main, "Run 1");

        Assert.Equal(new[] { "0.08", "10", "1" }, defaults);
        // Cash flow of 2022 alone (smoothing 1): taxable income less tax; ten undiscounted years.
        Assert.Contains("Projected annual cash flow=245,000", rows);
        // Traced: Tax_2_2022 of 310,000 less Tax_5_2022 of 65,000 gives 245,000 a year. Ten years
        // of that is 2,450,000, above the 150,000 payment, so the answer is Yes.
        Assert.Contains("Ability to pay=2,450,000", rows);
        Assert.Contains("Can pay the penalty=Yes", rows);
    }
}
