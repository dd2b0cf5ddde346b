using Ixdezo.Common;

namespace Ixdezo.Project
{
    /// <summary>How a case and run go into the model's cells.</summary>
    static class Globals
    {
        /// <summary>
        /// Writes the case name and, for a run, its project components, operation date and discount
        /// rate into the Input sheet; a run's inflation rates, credited years and discount rate take
        /// the place of the sheet's defaults. Then recalculates. The run form has no options.
        /// </summary>
        public static void LoadSS(IniTree colMain, string run, bool options = true)
        {
            Spreadsheet.Instance["Input", "B1"] = colMain[Constants.CASE_SEC]["Case_Name"];
            if (!string.IsNullOrEmpty(run))
            {
                IniTree ini = colMain[Constants.RUNS_SEC][run][Constants.RUN_SEC];
                Spreadsheet.Instance["Input", "B2"] = run;
                Spreadsheet.Instance["Input", "B3"] = ini["Operation_Date"];
                Spreadsheet.Instance["Input", "B22"] = ini["Discount_Rate"];
                Spreadsheet.Instance["Input", "B24"] = ini["CI_Cost"];
                Spreadsheet.Instance["Input", "B25"] = ini["CI_Date"];
                Spreadsheet.Instance["Input", "B26"] = ini["CI_Inflation"];
                Spreadsheet.Instance["Input", "B33"] = ini["Annual_Cost"];
                Spreadsheet.Instance["Input", "B34"] = ini["Annual_Date"];
                Spreadsheet.Instance["Input", "B35"] = ini["Annual_Inflation"];
                Spreadsheet.Instance["Input", "B36"] = ini["Annual_Credited_Years"];
            }
            Spreadsheet.Instance.Calculate();
        }

        public static string GetFooter(IniTree colMain, string run)
        {
            // &D prints the date.
            return string.Format("Case = {0}; Run = {1}; &D", colMain[Constants.CASE_SEC]["Case_Name"], run);
        }
    }
}
