using Ixdezo.Common;

namespace Ixdezo.Indipay
{
    /// <summary>The case file's sections of this program and how a case and run go into the model's cells.</summary>
    static class Globals
    {
        public static readonly Section OPTIONS_SEC = (Section)"OPTIONS", TAX_FORM_SEC = (Section)"TAX_FORM",
            PHASE2_SEC = (Section)"PHASE2", PHASE2_TAX_SEC = (Section)"PHASE2_TAX";

        /// <summary>
        /// Writes the case name and the phase 2 tax grid (keys Applicant|Spouse_line_type) into the
        /// model; for a run, its sought penalty and, with options, its optional inputs. Then
        /// recalculates.
        /// </summary>
        public static void LoadSS(IniTree colMain, string run, bool options = true)
        {
            Spreadsheet.Instance["Case", "B1"] = colMain[Constants.CASE_SEC]["Name"];

            // Ph2Tax: two heading rows, then one row per line; applicant years in columns 1-5 and
            // spouse years in 6-10, each column's type in the second heading row.
            IniTree ini = colMain[PHASE2_SEC][PHASE2_TAX_SEC];
            foreach (string key in ini.Keys)
            {
                string[] parts = key.Split('_');
                int line = int.Parse(parts[1]);
                int first = parts[0] == "Applicant" ? 1 : 6;
                for (int column = first; column < first + 5; column++)
                {
                    if (Spreadsheet.Instance["Ph2Tax", 1, column] == parts[2])
                        Spreadsheet.Instance["Ph2Tax", 1 + line, column] = ini[key];
                }
            }

            if (!string.IsNullOrEmpty(run))
            {
                Spreadsheet.Instance["Run", "B1"] = run;
                Spreadsheet.Instance["Run", "B2"] = colMain[Constants.RUNS_SEC][run][Constants.RUN_SEC]["Penalty"];
                ini = colMain[Constants.RUNS_SEC][run][OPTIONS_SEC];
                if (options && ini.Count > 0)
                {
                    Spreadsheet.Instance["Option", "B2"] = ini["Interest_Rate"];
                    Spreadsheet.Instance["Option", "B3"] = ini["Payment_Years"];
                    Spreadsheet.Instance["Option", "B4"] = ini["Living_Expense_Share"];
                }
            }
            Spreadsheet.Instance.Calculate();
        }

        public static string GetFooter(IniTree colMain, string run)
        {
            // &D prints the date.
            return string.Format("Case = {0}; Run = {1}; &D", colMain[Constants.CASE_SEC]["Name"], run);
        }
    }
}
