/*
 * Tests single input rules of the Abel and Munipay forms. Each test builds its case tree in code
 * and, where no main window flow is needed, constructs the form directly and reads its controls
 * after each step.
 */
using System.Linq;
using System.Windows.Forms;
using Ixdezo.Common;
using Xunit;
using Abel = Ixdezo.Abel;
using Munipay = Ixdezo.Munipay;

namespace Ixdezo.Tests;

public class RulesTests
{
    [Fact]
    public void AbelTaxStatusTakesTheFirstFirmTypeSetAndDefaultsToExempt()
    {
        using frmMain main = Ui.Start("abl", Abel.Globals.LoadSS, Abel.Globals.GetFooter);
        // Loads a fresh PR case holding only the given tax status flags and returns the firm type
        // from Case!B11.
        string Status(params string[] flags)
        {
            IniTree colMain = Cases.Tree(new[] { "CASE", "State=PR", "TaxYear=2022", "TaxYears=3", "TAX_STATUS" }.Concat(flags).ToArray());
            Spreadsheet.LoadSS(colMain);
            return Spreadsheet.Instance["Case", "B11"];
        }

        // C beats P and S beats C when both are set; with no flag set the type is E.
        Assert.Equal(new[] { "C", "S", "E" }, new[] { Status("PR_TaxStatus_P=1", "PR_TaxStatus_C=1"), Status("PR_TaxStatus_S=1", "PR_TaxStatus_C=1"), Status() });
    }

    [Fact]
    public void AbelRunFormDropsTheYearOfAZeroEstimateAndTheTreatmentOfAZeroRemediation()
    {
        // A Superfund run with zero remediation, plus a depreciable estimate with its year.
        using var run = new Abel.frmRun(Cases.Tree("CASE", "Scale=Dollars", @"RUNS\Run 1\RUN", "Superfund=1", "SuperfundRemediation=0",
            "Depreciable_CI=5000", "Depreciable_CI_Year=2020"), "Run 1");
        run.Show();
        bool treatmentEnabled = Ui.Find<Control>(run, "cboTaxTreatment").Enabled;
        // A Superfund run cleared the other inputs, the estimate's year with it; a new estimate opens its year.
        Ui.Find<CheckBox>(run, "chkSuperfund").CheckState = CheckState.Unchecked;
        Ui.Type(run, "txtCostEstimate_1", "7000");
        Ui.Find<Control>(run, "txtCostEstimate_1").Focus();
        Ui.Find<Control>(run, "txtPenaltyYear").Focus();

        // The tax treatment stays disabled while the remediation is zero.
        Assert.False(treatmentEnabled);
        Assert.Equal(("", false, true), (Ui.Find<Control>(run, "txtCostYear_0").Text, Ui.Find<Control>(run, "txtCostYear_0").Enabled, Ui.Find<Control>(run, "txtCostYear_1").Enabled));
    }

    [Fact]
    public void MunipayRefusesMoreElderlyThanAdultsAndUntickingTheDebtLimitClearsItsAmount()
    {
        // The 2000 column has 60 persons over 65 against 50 over 18, which bracket 2 must refuse.
        IniTree colMain = Cases.Tree("CASE", "Entity_GF=1", "DEMOGRAPHIC", "Population_2000=100", "Population18_2000=50", "Population65_2000=60",
            "Population125_2000=1", "Population_2010=100", "Population18_2010=50", "Population65_2010=5", "Population125_2010=1");
        using frmMain main = Ui.Start("mun", Munipay.Globals.LoadSS, Munipay.Globals.GetFooter);
        using var demographic = new Munipay.frmDemographicData(colMain);
        demographic.Show();
        foreach (int i in new[] { 0, 1, 2, 3 })
            Ui.Type(demographic, "txtValue_" + i, "1");
        Ui.Click(demographic, "cmdOK");
        using var financial = new Munipay.frmFinancialData(colMain);
        financial.Show();
        Ui.Type(financial, "txtGFInput_4", "5000");
        // Unticking the state debt limit clears and disables its amount box.
        Ui.Find<CheckBox>(financial, "chkStateDebtLimit").CheckState = CheckState.Unchecked;

        Assert.Equal("Must be less than \"Number of Persons Age 18 and Above\"", Ui.Error(demographic, "txtPopulationBracket_2"));
        Assert.Equal(("", false), (Ui.Find<Control>(financial, "txtGFInput_4").Text, Ui.Find<Control>(financial, "txtGFInput_4").Enabled));
    }
}
