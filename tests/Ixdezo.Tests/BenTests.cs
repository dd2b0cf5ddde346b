/*
 * Drives the BEN forms through the Ui helpers. Each test first registers a WhenShown handler for
 * the form an action will open, then calls the main-form method, then calls Ui.Check. Handlers
 * nest to follow forms opened from within other forms. Results are read from the case's IniTree,
 * from validation errors on the run form, or from the output grid.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using Ixdezo.Ben;
using Ixdezo.Common;
using Xunit;

namespace Ixdezo.Tests;

public class BenTests
{
    static frmMain Start() => Ui.Start("ben", Globals.LoadSS, Globals.GetFooter);

    /// <summary>Capital investment, one-time and annual costs, each estimated on the noncompliance date.</summary>
    static void FillRun(Form run, string nonComp, string comp)
    {
        // Indexes 0, 1 and 2 are the capital, one-time and annual costs, each estimated on the
        // noncompliance date.
        string[] costs = { "100000", "20000", "5000" };
        for (int i = 0; i < 3; i++)
        {
            Ui.Type(run, "txtCECost_" + i, costs[i]);
            Ui.Type(run, "txtCEDate_" + i, nonComp);
        }
        Ui.Type(run, "txtNonCompDate", nonComp);
        Ui.Type(run, "txtCompDate", comp);
    }

    /// <summary>
    /// Run data lives under RUNS_SEC, then the run's name, then a further section such as RUN_SEC
    /// or OPTIONS_SEC.
    /// </summary>
    static IniTree Run(frmMain main) => main.Case[Constants.RUNS_SEC]["Run 1"];

    [Fact]
    public void CaseIsCreatedSavedAndReopened()
    {
        using frmMain main = Start();
        Ui.WhenShown<frmRun>(run =>
        {
            FillRun(run, "01-Jan-2019", "01-Jan-2021");
            Ui.Click(run, "cmdOK");
        });
        main.NewRun();
        Ui.Check();
        string file = Ui.TempFile("case.ben");
        main.SaveCase(file);
        // NewCase empties the runs, so the values asserted after OpenCase can only have come from
        // the file.
        main.NewCase();
        Assert.Equal(0, main.Case[Constants.RUNS_SEC].Count);

        main.OpenCase(file);

        Assert.Equal("Run 1", main.SelectedRun);
        Assert.Equal("100000", Run(main)[Constants.RUN_SEC]["CI_Cost"]);
        Assert.Equal("01-Jan-2021", Run(main)[Constants.RUN_SEC]["Comp_Date"]);
    }

    [Fact]
    public void ANewCasesNameGoesIntoTheFooter()
    {
        using frmMain main = Start();
        Ui.WhenShown<frmCase>(form =>
        {
            Ui.Type(form, "txtCaseName", "Smelter");
            Ui.Click(form, "cmdOK");
        });

        main.NewCase(true);
        Ui.Check();

        Assert.StartsWith("Case = Smelter; Run = Run 1;", Globals.GetFooter(main.Case, "Run 1"));
    }

    [Fact]
    public void RunFormRefusesAnEmptyRequiredFieldAndASpanOver18Years()
    {
        var colMain = new IniTree();
        using var run = new frmRun(colMain, "Run 1");
        run.Show();
        FillRun(run, "15-Jun-2019", "01-Jan-2037");
        // Clearing the third cost makes the required-field check fail before the date-span check
        // is reached.
        Ui.Type(run, "txtCECost_2", "");

        Ui.Click(run, "cmdOK");
        Assert.Equal("Cost Estimate is required", Ui.Error(run, "txtCECost_2"));
        // The dialog result stays None, so the form does not close.
        Assert.Equal(DialogResult.None, run.DialogResult);

        Ui.Type(run, "txtCECost_2", "5000");
        Ui.Click(run, "cmdOK");
        Assert.Equal("Compliance date may not be more than 18 years after the noncompliance date", Ui.Error(run, "txtCompDate"));
        Assert.Equal(DialogResult.None, run.DialogResult);

        // One day earlier, 31-Dec-2036, is accepted, so for this noncompliance date the limit
        // falls at the start of 2037.
        Ui.Type(run, "txtCompDate", "31-Dec-2036");
        Ui.Click(run, "cmdOK");
        Assert.Equal(DialogResult.OK, run.DialogResult);
        Assert.Equal("31-Dec-2036", colMain[Constants.RUNS_SEC]["Run 1"][Constants.RUN_SEC]["Comp_Date"]);
    }

    [Fact]
    public void OptionsShowTheModelsDefaultsAndTheSpecificCostScreenSavesItsEstimates()
    {
        using frmMain main = Start();
        string discountRate = null, usefulLife = null, costIndex = null, originalCost = null, onTime = null, delayed = null;
        Ui.WhenShown<frmRun>(run =>
        {
            FillRun(run, "01-Jan-2019", "01-Jan-2021");
            // The handlers are registered before the clicks that open their forms: cmdOptions
            // opens frmOptions, and cmdSpecific opens frmSpecific.
            Ui.WhenShown<frmOptions>(options =>
            {
                discountRate = Ui.Find<Control>(options, "txtDiscountRate").Text;
                usefulLife = Ui.Find<Control>(options, "txtUsefulLife").Text;
                costIndex = Ui.Find<Control>(options, "cboCostIndex_0").Text;
                Ui.WhenShown<frmSpecific>(specific =>
                {
                    originalCost = Ui.Find<Control>(specific, "txtOriginalCost_0").Text;
                    onTime = Ui.Find<Control>(specific, "txtCost_0").Text;
                    delayed = Ui.Find<Control>(specific, "txtCost_1").Text;
                    // Pre-answers Yes to the message box that clicking OK raises.
                    Ui.AnswerMessageBox(DialogResult.Yes);
                    Ui.Click(specific, "cmdOK");
                });
                Ui.Click(options, "cmdSpecific");
            });
            Ui.Click(run, "cmdOptions");
        });

        main.NewRun();
        Ui.Check();

        Assert.Equal(("0.07", "15", "ECI"), (discountRate, usefulLife, costIndex));
        Assert.Contains("100,000", originalCost);
        // The on-time estimate equals the capital cost because that cost was estimated on the
        // noncompliance date itself.
        Assert.Equal(100000, double.Parse(onTime), 3);
        // ECI grows 3% a year: the delayed estimate is two years (731 days) of it on top.
        Assert.Equal(100000 * Math.Pow(1.03, 731 / 365.25), double.Parse(delayed), 3);
        Assert.Equal(onTime, Run(main)[Globals.SPECIFIC_SEC]["CI_CS_OT_Cost"]);
        Assert.Equal("0.07", Run(main)[Globals.OPTIONS_SEC]["Discount_Rate"]);
        Assert.Equal("1", Run(main)[Globals.OPTIONS_SEC]["CI_DNA"]);
        Assert.Equal("100000", Run(main)[Constants.RUN_SEC]["CI_Cost"]);
    }

    [Fact]
    public void RunningTheModelShowsTheEconomicBenefit()
    {
        using frmMain main = Start();
        Ui.WhenShown<frmRun>(run =>
        {
            FillRun(run, "01-Jan-2019", "01-Jan-2021");
            Ui.Click(run, "cmdOK");
        });
        main.NewRun();
        string benefit = null;
        Ui.WhenShown<frmOutput>(output =>
        {
            var grid = Ui.Find<DataGridView>(output, "grdOutput");
            // Takes the row whose first cell reads "Economic benefit" and keeps its formatted
            // second cell.
            benefit = grid.Rows.Cast<DataGridViewRow>().Single(row => (string)row.Cells[0].Value == "Economic benefit").Cells[1].Value as string;
            output.Close();
        });

        main.RunModel("Run 1");
        Ui.Check();

        // Defaults: 7% discount rate; ECI (3%) and PPI (3.5%) indexes; one-time costs 21% tax deductible.
        double years = 731 / 365.25;
        // With years ≈ 2.0014, the terms are about 7,342 + 1,017 + 10,007, roughly 18,370.
        double expected = 100000 * (1 - Math.Pow(1.03 / 1.07, years)) + 20000 * (1 - Math.Pow(1.035 / 1.07, years)) * 0.79 + 5000 * years;
        // The "$" is removed and thousands separators are parsed in the invariant culture.
        // Precision 0 compares whole dollars.
        Assert.Equal(expected, double.Parse(benefit.Replace("$", ""), NumberStyles.Number, CultureInfo.InvariantCulture), 0);
    }
}
