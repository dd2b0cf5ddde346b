using System.Windows.Forms;
using Ixdezo.Common;
using Xunit;

namespace Ixdezo.Tests;

/// <summary>Runs of the Ben and Indipay model workbooks with the options their formulas used to leave out or fail on.</summary>
public class ModelTests
{
    [Fact]
    public void BenReplacesTheCapitalInvestmentEachUsefulLifeAndInflatesTheAnnualCostByItsIndex()
    {
        using frmMain main = Ui.Start("ben", Ben.Globals.LoadSS, Ben.Globals.GetFooter);
        Ui.WhenShown<Ben.frmRun>(run =>
        {
            string[] costs = { "100000", "20000", "5000" }, dates = { "01-Jan-2019", "01-Jan-2019", "01-Jan-2018" };
            for (int i = 0; i < 3; i++)
            {
                Ui.Type(run, "txtCECost_" + i, costs[i]);
                Ui.Type(run, "txtCEDate_" + i, dates[i]);
            }
            Ui.Type(run, "txtNonCompDate", "01-Jan-2019");
            Ui.Type(run, "txtCompDate", "01-Jan-2023");
            Ui.WhenShown<Ben.frmOptions>(options =>
            {
                Ui.Type(options, "txtUsefulLife", "3");
                Ui.Find<ComboBox>(options, "cboCostIndex_2").SelectedItem = "PPI";
                Ui.Click(options, "cmdOK");
            });
            Ui.Click(run, "cmdOptions");
        });
        main.NewRun();
        Ui.Check();

        string[] rows = Cases.Output(main, "Run 1");

        // Four years (1,461 days) of delay: the annual cost of 2018 a year (365 days) of PPI (3.5%)
        // on, 5,000 * 1.035^(365/365.25) * 4 = 20,699.5; one replacement after three years.
        Assert.Contains("Avoided annually recurring costs=$20,700", rows);
        Assert.Contains("Avoided capital replacements=$100,000", rows);
    }

    [Fact]
    public void IndipayAtZeroInterestCanPayTheAmountAvailableTimesTheYearsWithData()
    {
        var colMain = new IniTree();
        colMain[Constants.CASE_SEC].SetValue("Name", "Household");
        colMain[Indipay.Globals.TAX_FORM_SEC].SetValue("ApplicantForm_Y1", "1040");
        IniTree tax = colMain[Indipay.Globals.PHASE2_SEC][Indipay.Globals.PHASE2_TAX_SEC];
        tax.SetValue("Applicant_1_Y1", "52000");
        tax.SetValue("Applicant_5_Y1", "6000");
        IniTree run = colMain[Constants.RUNS_SEC]["Run 1"];
        run[Constants.RUN_SEC].SetValue("Penalty", "25000");
        run[Indipay.Globals.OPTIONS_SEC].SetValue("Interest_Rate", "0");
        run[Indipay.Globals.OPTIONS_SEC].SetValue("Payment_Years", "4");
        run[Indipay.Globals.OPTIONS_SEC].SetValue("Living_Expense_Share", "0.5");
        using frmMain main = Cases.Open("ind", Indipay.Globals.LoadSS, Indipay.Globals.GetFooter, colMain);

        string[] rows = Cases.Output(main, "Run 1");

        // One year holds data: 46,000 after tax, half of it available in each of 4 years.
        Assert.Contains("Average annual income after tax=$46,000", rows);
        Assert.Contains("Ability to pay (present value)=$92,000", rows);
    }
}
