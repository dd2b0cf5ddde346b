/*
 * Checks the Project application: the run form's defaults, the dates it requires or drops as costs
 * are entered, the case name in the footer, and the present value the model computes for a run
 * given as RUN keys.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using Ixdezo.Common;
using Ixdezo.Project;
using Xunit;

namespace Ixdezo.Tests;

public class ProjectTests
{
    /// <summary>
    /// Run keys are appended under the RUNS\Run 1\RUN path, so a test can pass a complete run.
    /// </summary>
    static frmMain Start(params string[] run) =>
        Cases.Open("prj", Globals.LoadSS, Globals.GetFooter, Cases.Tree(new[] { "CASE", "Case_Name=Wetland", @"RUNS\Run 1\RUN" }.Concat(run).ToArray()));

    [Fact]
    public void RunFormTakesItsDefaultsFromTheInputSheetAndDropsTheDatesOfAZeroCost()
    {
        using frmMain main = Start();
        string[] defaults = null;
        string required = null;
        bool dateEnabled = true;
        Ui.WhenShown<frmRun>(run =>
        {
            defaults = new[] { "txtInflation_0", "txtInflation_1", "txtCreditedYears", "txtDiscountRate" }.Select(name => Ui.Find<Control>(run, name).Text).ToArray();
            // The user types each cost and leaves its box: the capital date opens, the annual one closes.
            Ui.Type(run, "txtCECost_0", "250000");
            Ui.Find<Control>(run, "txtCECost_0").Focus();
            Ui.Find<Control>(run, "txtCECost_1").Focus();
            Ui.Type(run, "txtCECost_1", "0");
            Ui.Find<Control>(run, "txtCECost_0").Focus();
            // A zero annual cost disables its date once focus leaves the box.
            dateEnabled = Ui.Find<Control>(run, "txtCEDate_1").Enabled;
            Ui.Type(run, "txtOperationDate", "01-Jul-2024");
            Ui.Click(run, "cmdOK");
            required = Ui.Error(run, "txtCEDate_0");
            Ui.Type(run, "txtCEDate_0", "01-Jan-2023");
            Ui.Click(run, "cmdOK");
        });

        main.NewRun();
        Ui.Check();

        Assert.Equal(new[] { "0.03", "0.03", "10", "0.07" }, defaults);
        Assert.Equal("A value is required", required);
        Assert.False(dateEnabled);
        IniTree saved = main.Case[Constants.RUNS_SEC]["Run 1"][Constants.RUN_SEC];
        // The dropped annual inputs are saved empty.
        Assert.Equal(("250000", "0.03", "0.07", "", ""), (saved["CI_Cost"], saved["CI_Inflation"], saved["Discount_Rate"], saved["Annual_Date"], saved["Annual_Credited_Years"]));
    }

    [Fact]
    public void ANewCasesNameGoesIntoTheFooter()
    {
        using frmMain main = Start();
        Ui.WhenShown<frmCase>(form =>
        {
            Ui.Type(form, "txtCaseName", "Marsh");
            Ui.Click(form, "cmdOK");
        });

        main.NewCase(true);
        Ui.Check();

        Assert.StartsWith("Case = Marsh; Run = Run 1;", Globals.GetFooter(main.Case, "Run 1"));
    }

    [Fact]
    public void RunningTheModelGivesThePresentValueOfTheProject()
    {
        using frmMain main = Start("CI_Cost=250000", "CI_Date=01-Jan-2023", "CI_Inflation=0.03", "Annual_Cost=12000", "Annual_Date=01-Jan-2023",
            "Annual_Inflation=0.03", "Annual_Credited_Years=10", "Operation_Date=01-Jul-2024", "Discount_Rate=0.07");
        string[] rows = Cases.Output(main, "Run 1");

        // 547 days of 3% inflation to the operation date; ten credited years at 7%.
        double grown = Math.Pow(1.03, 547 / 365.25);
        // The annuity factor (1 − 1.07^−10) / 0.07 ≈ 7.024 turns the inflated annual cost into the
        // value of ten credited years.
        double value = 250000 * grown + 12000 * grown * (1 - Math.Pow(1.07, -10)) / 0.07;
        Assert.Contains("Present value of the project=" + value.ToString("#,##0"), rows);
    }
}
