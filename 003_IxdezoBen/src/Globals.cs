using Ixdezo.Common;

namespace Ixdezo.Ben;

/// <summary>The case file's sections of this program and how a case and run go into the model's cells.</summary>
static class Globals
{
    public static readonly Section OPTIONS_SEC = (Section)"OPTIONS", SPECIFIC_SEC = (Section)"SPECIFIC";

    /// <summary>
    /// Writes the case name and, for a run, its costs and dates into the Input sheet; with options,
    /// the run's optional inputs (check boxes as Y/N) and its specific cost estimates over the
    /// SpecCost sheet's computed ones. Then recalculates.
    /// </summary>
    public static void LoadSS(IniTree colMain, string run, bool options = true)
    {
        Spreadsheet.Instance["Input", "B1"] = colMain[Constants.CASE_SEC]["Case_Name"];
        if (!string.IsNullOrEmpty(run))
        {
            IniTree ini = colMain[Constants.RUNS_SEC][run][Constants.RUN_SEC];
            Spreadsheet.Instance["Input", "B2"] = run;
            Spreadsheet.Instance["Input", "B3"] = ini["CI_Cost"];
            Spreadsheet.Instance["Input", "B4"] = ini["CI_Date"];
            Spreadsheet.Instance["Input", "B5"] = ini["OT_Cost"];
            Spreadsheet.Instance["Input", "B6"] = ini["OT_Date"];
            Spreadsheet.Instance["Input", "B7"] = ini["Annual_Cost"];
            Spreadsheet.Instance["Input", "B8"] = ini["Annual_Date"];
            Spreadsheet.Instance["Input", "B9"] = ini["NonComp_Date"];
            Spreadsheet.Instance["Input", "B10"] = ini["Comp_Date"];
            if (options)
            {
                ini = colMain[Constants.RUNS_SEC][run][OPTIONS_SEC];
                if (ini.Count > 0)
                {
                    Spreadsheet.Instance["Input", "B27"] = ini["Discount_Rate"];
                    Spreadsheet.Instance["Input", "B33"] = ini["CI_Index"];
                    Spreadsheet.Instance["Input", "B35"] = YesNo(ini["CI_CFR"]);
                    Spreadsheet.Instance["Input", "B36"] = ini["CI_Useful_Life"];
                    Spreadsheet.Instance["Input", "B41"] = ini["OT_Index"];
                    Spreadsheet.Instance["Input", "B43"] = YesNo(ini["OT_TaxDeductible"]);
                    Spreadsheet.Instance["Input", "B47"] = ini["Annual_Index"];
                    Spreadsheet.Instance["Input", "B57"] = YesNo(ini["CI_DNA"]);
                    Spreadsheet.Instance["Input", "B58"] = YesNo(ini["OT_DNA"]);
                }
                ini = colMain[Constants.RUNS_SEC][run][SPECIFIC_SEC];
                if (ini.Count > 0)
                {
                    Spreadsheet.Instance["SpecCost", "B8"] = ini["CI_CS_OT_Cost"];
                    Spreadsheet.Instance["SpecCost", "C8"] = ini["CI_CS_DL_Cost"];
                    Spreadsheet.Instance["SpecCost", "B11"] = ini["OT_CS_OT_Cost"];
                    Spreadsheet.Instance["SpecCost", "C11"] = ini["OT_CS_DL_Cost"];
                }
            }
        }
        Spreadsheet.Instance.Calculate();
    }

    static string YesNo(string flag) => flag == "1" ? "Y" : "N";

    public static string GetFooter(IniTree colMain, string run)
    {
        // &D prints the date.
        return string.Format("Case = {0}; Run = {1}; &D", colMain[Constants.CASE_SEC]["Case_Name"], run);
    }
}
