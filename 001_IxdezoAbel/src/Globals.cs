/*
 * Copies a saved case tree into cells of the shared Spreadsheet.Instance and then recalculates it.
 * LoadSS fills the Case sheet from the case section, and also a tax status cell when the state is
 * "PR" or "VI". It then writes tax data keys into the Fin sheet, and when a run name is given it
 * writes that run's settings to the Run sheet and, if asked, its options to the Option sheet.
 * GetFooter builds a one-line footer from the same case section.
 */
using System;
using Ixdezo.Common;

namespace Ixdezo.Abel
{
    static class Globals
    {
        public const string FINANCIAL_PROFILE_SUMMARY_OUTPUT_TITLE = ": Financial Profile";
        public const string TAX_DATA_SUMMARY_OUTPUT_TITLE = ": Tax Return Data Summary";
        public const string SUMMARY_OUTPUT_TITLE = ": Ability to Pay Analysis";
        public const string FILE_EXTENSION = "abl";
        public const string FILE_VERSION = "4";
        /// <summary>
        /// Section values are made by casting their key strings, and are used to index IniTree
        /// sections.
        /// </summary>
        public static Section TAX_STATUS_SEC = (Section)"TAX_STATUS", TAX_SEC = (Section)"TAX", OPTIONS_SEC = (Section)"OPTIONS";
        public const string TAX_STUB = "Tax";
        /// <summary>
        /// TaxYear and TaxYears in the case section must parse as integers, or int.Parse throws
        /// before any Fin or Run cell is written.
        /// </summary>
        public static void LoadSS(IniTree colMain, string run, bool options = true)
        {
            IniTree ini = colMain[Constants.CASE_SEC];
            string state = ini["State"];
            Spreadsheet.Instance["Case", "B1"] = ini["Firm_Name"];
            Spreadsheet.Instance["Case", "B2"] = ini["Address"];
            Spreadsheet.Instance["Case", "B4"] = ini["City"];
            Spreadsheet.Instance["Case", "B5"] = state;
            Spreadsheet.Instance["Case", "B6"] = ini["ZipCode"];
            Spreadsheet.Instance["Case", "B7"] = ini["TaxYears"];
            Spreadsheet.Instance["Case", "B8"] = ini["TaxYear"];
            Spreadsheet.Instance["Case", "B9"] = ini["Scale"];
            Spreadsheet.Instance["Case", "B10"] = ini["Form"];
            Spreadsheet.Instance["Case", "B12"] = ini["Region"];
            Spreadsheet.Instance["Case", "B13"] = ini["Analyst"];

            ini = colMain[TAX_STATUS_SEC];
            // Only the "PR" and "VI" states write a tax status cell (B11 or B14); any other state
            // leaves both cells as they were.
            if (state == "PR")
            {
                string fillIn;
                // The flags are tested in the order S, C, P, so the first one equal to "1" wins;
                // with none set the cell gets "E".
                if (ini["PR_TaxStatus_S"] == "1")
                    fillIn = "S";
                else if (ini["PR_TaxStatus_C"] == "1")
                    fillIn = "C";
                else if (ini["PR_TaxStatus_P"] == "1")
                    fillIn = "P";
                else
                    fillIn = "E";
                Spreadsheet.Instance["Case", "B11"] = fillIn;
            }
            else if (state == "VI")
            {
                string fillIn;
                // Any value of the flag other than "1", including a missing one, gives "N".
                fillIn = ini["VI_TaxStatus_E"] == "1" ? "Y" : "N";
                Spreadsheet.Instance["Case", "B14"] = fillIn;
            }

            ini = colMain[TAX_SEC];
            int firstYear = int.Parse(colMain[Constants.CASE_SEC]["TaxYear"]), nYears = int.Parse(colMain[Constants.CASE_SEC]["TaxYears"]);
            // Keys are split on '_', with the second part as the row on Fin (as frmTaxData saves
            // it) and the third as the year. A key with fewer than three parts, or non-numeric
            // parts, throws; years outside the window are skipped.
            foreach (string key in ini.Keys)
            {
                string value = ini[key];
                string[] parts = key.Split('_');
                int column = int.Parse(parts[1]);
                int year = int.Parse(parts[2]);
                // Only keys for the latest nYears years, ending at TaxYear, are kept, with the
                // newest year in column 1. For example, with TaxYear 2020 and TaxYears 3 the
                // window is 2018 to 2020, and years 2020, 2019 and 2018 map to columns 1, 2 and 3.
                if (year <= firstYear && year >= (firstYear - nYears + 1))
                    Spreadsheet.Instance["Fin", column, 2 + firstYear - year - 1] = value;
            }

            if (!string.IsNullOrEmpty(run))
            {
                // The run is looked up by name under the runs section, and its run subsection
                // supplies the Run sheet values.
                ini = colMain[Constants.RUNS_SEC][(Section)run][Constants.RUN_SEC];
                Spreadsheet.Instance["Run", "B2"] = run;

                Spreadsheet.Instance["Run", "B3"] = ini["PenaltyYear"];

                bool superfund = ini["Superfund"] == "1";

                // The two branches write different cells, and neither branch clears the cells that
                // the other one sets.
                if (superfund)
                {
                    Spreadsheet.Instance["Run", "B5"] = "SF";
                    Spreadsheet.Instance["Run", "B15"] = ini["SuperfundRemediation"];
                    Spreadsheet.Instance["Run", "C15"] = ini["TaxTreatment"];
                }
                else
                {
                    Spreadsheet.Instance["Run", "B5"] = "NonSF";
                    Spreadsheet.Instance["Run", "B7"] = ini["PenaltyPayment"];
                    Spreadsheet.Instance["Run", "B9"] = ini["Depreciable_CI"];
                    Spreadsheet.Instance["Run", "C9"] = ini["Depreciable_CI_Year"];
                    Spreadsheet.Instance["Run", "B10"] = ini["TD_OneTime"];
                    Spreadsheet.Instance["Run", "C10"] = ini["TD_OneTimeYear"];
                    Spreadsheet.Instance["Run", "B11"] = ini["NTD_OneTime"];
                    Spreadsheet.Instance["Run", "C11"] = ini["NTD_OneTimeYear"];
                    Spreadsheet.Instance["Run", "B12"] = ini["AR_Costs"];
                    Spreadsheet.Instance["Run", "C12"] = ini["AR_CostsYear"];
                }

                if (options)
                {
                    ini = colMain[Constants.RUNS_SEC][(Section)run][OPTIONS_SEC];
                    // An empty options section leaves the Option sheet unchanged, so its existing
                    // values stay in use.
                    if (ini.Count > 0)
                    {
                        Spreadsheet.Instance["Option", "B2"] = ini["ReinvestmentRate"];
                        Spreadsheet.Instance["Option", "B3"] = ini["InflationRate"];
                        Spreadsheet.Instance["Option", "B4"] = ini["DiscountRate"];
                        Spreadsheet.Instance["Option", "B5"] = ini["SmoothingConstant"];
                        Spreadsheet.Instance["Option", "B6"] = ini["IncomeTaxRate"];
                        Spreadsheet.Instance["Option", "B7"] = ini["CashFlowYears"];
                        Spreadsheet.Instance["Option", "B10"] = ini["Payments"];
                        Spreadsheet.Instance["Option", "B11"] = ini["PaymentPeriod"];
                        Spreadsheet.Instance["Option", "B12"] = ini["InterestRate"];
                    }
                }
            }

            // Calculate runs after every write above, so formulas see the complete set of inputs.
            Spreadsheet.Instance.Calculate();
        }
        /// <summary>
        /// Only the case section is read here. The trailing "&amp;D" is passed through as part of
        /// the returned string.
        /// </summary>
        public static string GetFooter(IniTree colMain, string run)
        {
            IniTree ini = colMain[Constants.CASE_SEC];
            return string.Format("Firm = {0}; Analyst = {1}, {2}; &D",
                ini["Firm_Name"], ini["Analyst"], ini["Region"]);
        }
    }
}
