using Ixdezo.Common;

namespace Ixdezo.Munipay;

/// <summary>The case file's sections of this program and how a case and run go into the model's cells.</summary>
static class Globals
{
    public static readonly Section DEMOGRAPHIC_SEC = (Section)"DEMOGRAPHIC", FINANCIAL_SEC = (Section)"FINANCIAL",
        OPTIONS_SEC = (Section)"OPTIONS";

    /// <summary>Financial data keys in the order of their rows on Case&amp;Cen, from row 16.</summary>
    static readonly string[] FinancialKeys =
    {
        "CO_GFUnreservedBalance", "CO_GFExpenditures", "CO_MedianHouseholdIncome", "CO_MHIEstimateYear", "CO_UnrestrictedNetPosition",
        "GF_AnnualDebtPayments", "GF_TotalRevenues", "GF_DirectNetDebt", "GF_OverallNetDebt", "GF_StateDebtLimit",
        "GF_AmountStateDebtLimit", "GF_MarketValueTaxableProperty", "GF_MedianHomeValue", "GF_MHVEstimateYear",
        "EF_CurrentAssets", "EF_CurrentLiabilities", "EF_AnnualDebtPayments", "EF_OperatingRevenues", "EF_OperatingExpenses",
        "EF_AnticipatedExpenses", "EF_AverageAnnualResidentialCharge", "EF_ServicedHouseholds"
    };

    /// <summary>
    /// Writes the case (its name and whether the entity has a general fund), the demographic data
    /// of the two census years (columns B and C) and the financial data into Case&amp;Cen; for a
    /// run, with options, its optional inputs into Option. Then recalculates.
    /// </summary>
    public static void LoadSS(IniTree colMain, string run, bool options = true)
    {
        IniTree ini = colMain[Constants.CASE_SEC];
        Spreadsheet.Instance["Case&Cen", "B1"] = ini["Case_Name"];
        Spreadsheet.Instance["Case&Cen", "B3"] = ini["Entity_GF"];

        ini = colMain[DEMOGRAPHIC_SEC];
        string[] demographics = { "Population", "Population18", "Population65", "Population125", "MedianHomeValue", "MedianHouseholdIncome" };
        for (int i = 0; i < demographics.Length; i++)
        {
            Spreadsheet.Instance["Case&Cen", "B" + (9 + i)] = ini[demographics[i] + "_2000"];
            Spreadsheet.Instance["Case&Cen", "C" + (9 + i)] = ini[demographics[i] + "_2010"];
        }

        ini = colMain[FINANCIAL_SEC];
        for (int i = 0; i < FinancialKeys.Length; i++)
            Spreadsheet.Instance["Case&Cen", "B" + (16 + i)] = ini[FinancialKeys[i]];

        if (!string.IsNullOrEmpty(run))
        {
            Spreadsheet.Instance["Case&Cen", "B2"] = run;
            ini = colMain[Constants.RUNS_SEC][run][OPTIONS_SEC];
            if (options && ini.Count > 0)
            {
                Spreadsheet.Instance["Option", "B2"] = ini["GF_MaxDebtServiceRatio"];
                Spreadsheet.Instance["Option", "B3"] = ini["GF_MaxONDPVRatio"];
                Spreadsheet.Instance["Option", "B4"] = ini["GF_MaxPropertyTaxIncrease"];
                Spreadsheet.Instance["Option", "D2"] = ini["CO_ComplianceCostsBondMaturity"];
                Spreadsheet.Instance["Option", "D3"] = ini["CO_SuperfundContributionNoteMaturity"];
                Spreadsheet.Instance["Option", "D4"] = ini["CO_PenaltyPaymentSchedule"];
                Spreadsheet.Instance["Option", "D5"] = ini["CO_InterestRate"];
                Spreadsheet.Instance["Option", "D6"] = ini["CO_MinGFBalance"];
                Spreadsheet.Instance["Option", "F4"] = ini["EF_MaxAvgResidentialChargeIncrease"];
                Spreadsheet.Instance["Option", "F5"] = ini["EF_MaxAvgResidentialChargeTotal"];
                Spreadsheet.Instance["Option", "F6"] = ini["EF_MinWorkingCapital"];
            }
        }
        Spreadsheet.Instance.Calculate();
    }

    public static string GetFooter(IniTree colMain, string run)
    {
        // &D prints the date.
        return string.Format("Case = {0}; Run = {1}; &D", colMain[Constants.CASE_SEC]["Case_Name"], run);
    }
}
