/*
 * Checks the Munipay dialogs and model for a municipal case whose Entity_GF flag picks the fund: 1
 * enables the general fund inputs and 0 the enterprise fund ones. The demographic and financial
 * forms refuse inconsistent values and show an error on one box until a corrected OK. New cases
 * and runs take their defaults, and the last test recomputes the ability to pay from the financial
 * inputs.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using Ixdezo.Common;
using Ixdezo.Munipay;
using Xunit;

namespace Ixdezo.Tests;

public class MunipayTests
{
    static IniTree Case(string entityGF, params string[] more) => Cases.Tree(new[] { "CASE", "Case_Name=Township", "Entity_GF=" + entityGF }.Concat(more).ToArray());

    static frmMain Start(IniTree colMain) => Cases.Open("mun", Globals.LoadSS, Globals.GetFooter, colMain);

    /// <summary>
    /// Types 1000 into each numbered box with the given prefix, filling inputs whose values don't
    /// matter to the check.
    /// </summary>
    static void TypeAll(Form form, string prefix, params int[] boxes)
    {
        foreach (int i in boxes)
            Ui.Type(form, prefix + i, "1000");
    }

    [Fact]
    public void DemographicDataRefusesABracketOverItsPopulation()
    {
        using frmMain main = Start(Case("1"));
        string year = null, refused = null;
        Ui.WhenShown<frmDemographicData>(form =>
        {
            year = Ui.Find<Label>(form, "lblYear1").Text;
            Ui.Type(form, "txtPopulation_0", "24000");
            Ui.Type(form, "txtPopulation_1", "25000");
            TypeAll(form, "txtValue_", 0, 1, 2, 3);
            foreach (int i in new[] { 0, 1, 2, 3, 4, 5 })
                Ui.Type(form, "txtPopulationBracket_" + i, i < 2 ? "18000" : "3000");
            Ui.Type(form, "txtPopulationBracket_5", "25000");
            Ui.Click(form, "cmdOK");
            refused = Ui.Error(form, "txtPopulationBracket_5");
            Ui.Type(form, "txtPopulationBracket_5", "3400");
            Ui.Click(form, "cmdOK");
        });

        main.ShowCaseForm(colMain => new frmDemographicData(colMain));
        Ui.Check();

        Assert.Equal("2023\r\nACS 5-Year", year);
        Assert.Equal("Must be less than \"Population\"", refused);
        // Bracket 5 is stored as Population125_2010.
        Assert.Equal("3400", main.Case[Globals.DEMOGRAPHIC_SEC]["Population125_2010"]);
    }

    [Fact]
    public void FinancialDataEnablesTheChosenFundsInputsAndRefusesDirectDebtOverOverallDebt()
    {
        using frmMain main = Start(Case("1"));
        bool[] enabled = null;
        string refused = null;
        Ui.WhenShown<frmFinancialData>(form =>
        {
            enabled = new[] { "frGF_0", "frGF_1", "frEF_0", "frEF_1" }.Select(name => Ui.Find<Control>(form, name).Enabled).ToArray();
            TypeAll(form, "txtCOInput_", 0, 1, 2, 4);
            TypeAll(form, "txtGFInput_", 0, 1, 2, 4, 5, 6);
            Ui.Type(form, "txtCOInput_3", "2023");
            Ui.Type(form, "txtGFInput_7", "2023");
            // Overall net debt in box 3 is set to 999, under the 1000 typed as direct debt in box
            // 2, so the error lands on the direct-debt box.
            Ui.Type(form, "txtGFInput_3", "999");
            Ui.Click(form, "cmdOK");
            refused = Ui.Error(form, "txtGFInput_2");
            // At 1000 the two debts are equal, which is allowed, so the direct debt is saved.
            Ui.Type(form, "txtGFInput_3", "1000");
            Ui.Click(form, "cmdOK");
        });
        main.ShowCaseForm(colMain => new frmFinancialData(colMain));
        Ui.Check();
        Assert.Equal(new[] { true, true, false, false }, enabled);
        Assert.Equal("Must be less than or equal to \"Overall Net Debt\"", refused);
        Assert.Equal("1000", main.Case[Globals.FINANCIAL_SEC]["GF_DirectNetDebt"]);

        // Reopening the case with Entity_GF=0 flips which frames are enabled.
        main.OpenCase(Cases.Save(Case("0"), "mun"));
        Ui.WhenShown<frmFinancialData>(form =>
        {
            enabled = new[] { "frGF_0", "frGF_1", "frEF_0", "frEF_1" }.Select(name => Ui.Find<Control>(form, name).Enabled).ToArray();
            form.Close();
        });
        main.ShowCaseForm(colMain => new frmFinancialData(colMain));
        Ui.Check();
        Assert.Equal(new[] { false, false, true, true }, enabled);
    }

    [Fact]
    public void ANewCasesFundChoiceEnablesItsFinancialInputs()
    {
        using frmMain main = Start(Case("0"));
        Ui.WhenShown<frmCase>(form =>
        {
            Ui.Type(form, "txtCaseName", "Township");
            // The fund chosen for the new case overrides the open case's Entity_GF=0.
            Ui.Find<RadioButton>(form, "optGeneralFund").Checked = true;
            Ui.Click(form, "cmdOK");
        });
        main.NewCase(true);
        Ui.Check();
        bool[] enabled = null;
        Ui.WhenShown<frmFinancialData>(form =>
        {
            enabled = new[] { "frGF_0", "frGF_1", "frEF_0", "frEF_1" }.Select(name => Ui.Find<Control>(form, name).Enabled).ToArray();
            form.Close();
        });

        main.ShowCaseForm(colMain => new frmFinancialData(colMain));
        Ui.Check();

        Assert.Equal(new[] { true, true, false, false }, enabled);
    }

    [Fact]
    public void ANewRunIsItsOptionsWithTheModelsDefaults()
    {
        using frmMain main = Start(Case("0"));
        string[] defaults = null;
        bool generalFund = true;
        Ui.WhenShown<frmOptions>(options =>
        {
            defaults = new[] { "txtCOInput_0", "txtCOInput_3", "txtEFInput_3", "txtGFInput_0" }.Select(name => Ui.Find<Control>(options, name).Text).ToArray();
            // A new run opens its options dialog directly with the model's defaults; the general
            // fund frame is off because this case uses the other fund.
            generalFund = Ui.Find<Control>(options, "frGF").Enabled;
            Ui.Type(options, "txtEFInput_3", "2");
            Ui.Click(options, "cmdOK");
        });

        main.NewRun();
        Ui.Check();

        Assert.Equal(new[] { "20", "0.05", "2.5", "" }, defaults);
        Assert.False(generalFund);
        Assert.Equal("Run 1", main.SelectedRun);
        // The typed 2 is saved in the run's options section.
        Assert.Equal("2", main.Case[Constants.RUNS_SEC]["Run 1"][Globals.OPTIONS_SEC]["EF_MaxAvgResidentialChargeTotal"]);
    }

    [Fact]
    public void RunningTheModelGivesTheAbilityToPay()
    {
        using frmMain main = Start(Case("1", "FINANCIAL", "CO_GFUnreservedBalance=4200000", "CO_GFExpenditures=21000000", "CO_MedianHouseholdIncome=67500",
            "GF_AnnualDebtPayments=2100000", "GF_TotalRevenues=23500000", "GF_DirectNetDebt=18000000", "GF_OverallNetDebt=26000000", "GF_StateDebtLimit=1",
            "GF_AmountStateDebtLimit=60000000", "GF_MarketValueTaxableProperty=1900000000", "GF_MedianHomeValue=231000"));
        string[] rows = Cases.Output(main, "Run 1");

        // Balance over 10% of expenditures, plus the lesser of 20 years at 5% of 20% of revenues less debt payments
        // and the state limit's room over the direct debt.
        double borrowing = Math.Min((0.2 * 23500000 - 2100000) * (1 - Math.Pow(1.05, -20)) / 0.05, 60000000 - 18000000);
        // Traced: 20% of 23,500,000 less 2,100,000 leaves 2,600,000 a year, worth about 32.4
        // million over 20 years at 5%, below the 42,000,000 room under the state limit. The
        // balance over 10% of 21,000,000 expenditures is 2,100,000, for about 34.5 million in all.
        Assert.Contains("Ability to pay=" + (4200000 - 2100000 + borrowing).ToString("#,##0"), rows);
    }
}
