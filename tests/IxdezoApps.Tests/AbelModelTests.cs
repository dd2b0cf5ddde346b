using Ixdezo.Abel;
using Ixdezo.Common;
using Xunit;

namespace Ixdezo.Tests;

public class AbelModelTests
{
    [Fact]
    public void ZeroCostsAddNothingAtHighInflationAndCashFlowIsLessTheReinvestmentRateOfReceipts()
    {
        using frmMain main = Cases.Open("abl", Globals.LoadSS, Globals.GetFooter, Cases.Tree(
            "CASE", "Firm_Name=Plating Co", "State=NJ", "TaxYears=3", "TaxYear=2022", "Scale=Dollars", "Form=1120",
            "TAX", "Tax_1_2022=1000000", "Tax_2_2022=300000", "Tax_5_2022=60000",
            @"RUNS\Run 1\RUN", "PenaltyYear=2023", "Superfund=0", "PenaltyPayment=500000", "Depreciable_CI=100000", "Depreciable_CI_Year=2022",
            "TD_OneTime=0", "TD_OneTimeYear=", "NTD_OneTime=0", "NTD_OneTimeYear=", "AR_Costs=0", "AR_CostsYear=",
            @"RUNS\Run 1\OPTIONS", "ReinvestmentRate=0.05", "InflationRate=0.5", "DiscountRate=0.08", "SmoothingConstant=1", "IncomeTaxRate=0.21",
            "CashFlowYears=2", "Payments=1", "PaymentPeriod=5", "InterestRate=0"));

        string[] rows = Cases.Output(main, "Run 1");

        // 300,000 - 60,000 tax - 5% of 1,000,000 receipts, a year of 50% inflation on.
        Assert.Contains("Projected annual cash flow=285,000", rows);
        // Two years at 1.5/1.08 a year: 285,000 * (q + q^2) = 945,602, less the capital cost a year on,
        // net of half the 21% tax: 150,000 * 0.895 = 134,250; the zero costs add nothing.
        Assert.Contains("Present value of compliance costs=134,250", rows);
        Assert.Contains("Ability to pay=811,352", rows);
        Assert.Contains("Affordable installment=162,270", rows);
    }
}
