/*
 * Edits one run's optional inputs. The base form is bound to that run's options section. On load,
 * the fields are filled from the Input sheet. The specific-estimates button edits a cloned tree
 * and copies back only its specific section.
 */
using System; using System.Windows.Forms; using Ixdezo.Common;

namespace Ixdezo.Ben;

internal partial class frmOptions
{
	readonly string _run;

    public frmOptions(IniTree colMain, string run) : base(colMain, colMain[Constants.RUNS_SEC][run][Globals.OPTIONS_SEC], "1050")
    {
        _run = run;
        InitializeComponent();
        // Discount rate accepts decimals from 0 to .99, and useful life accepts integers from 3 to
        // 25.
        Util.SetInputType(txtDiscountRate, ControlType.Double, 0m, .99m, false, false);
        Util.SetInputType(txtUsefulLife, ControlType.Integer, 3, 25, false, false);
    }

    protected override void Load_FormCustom()
    {
        Text = _run + ": Optional Inputs";
        // Once the run has any specific cost estimates, the cost-index and delayed-not-avoided
        // controls are disabled here.
        if (_colMain[Constants.RUNS_SEC][_run][Globals.SPECIFIC_SEC].Count > 0)
        {
            DisableControls();
        }
        GetDefaults();
    }

    private void DisableControls()
    {
        Util.EnableControls(false, cboCostIndex_0, cboCostIndex_1, cboCostIndex_2, chkDNA_0, chkDNA_1);
    }

    private void GetDefaults()
    {
        // Spreadsheet.Instance has to be loaded for this run before any Input cell below is read.
        Spreadsheet.LoadSS(_colMain, _run, false);

        Util.SetDefault(txtDiscountRate, Spreadsheet.Instance["Input", "B27"]);
        // A cell reading Y in either case checks the box as "1", and any other value gives "0".
        Util.SetDefault(chkConsiderFutureReplacement, Spreadsheet.Instance["Input", "B35"].ToUpper() == "Y" ? "1" : "0");
        Util.SetDefault(txtUsefulLife, Spreadsheet.Instance["Input", "B36"]);
        Util.SetDefault(chkDNA_0, Spreadsheet.Instance["Input", "B57"].ToUpper() == "Y" ? "1" : "0");
        Util.SetDefault(cboCostIndex_0, Spreadsheet.Instance["Input", "B33"]);
        Util.SetDefault(chkTaxDeductible, Spreadsheet.Instance["Input", "B43"].ToUpper() == "Y" ? "1" : "0");
        Util.SetDefault(chkDNA_1, Spreadsheet.Instance["Input", "B58"].ToUpper() == "Y" ? "1" : "0");
        Util.SetDefault(cboCostIndex_1, Spreadsheet.Instance["Input", "B41"]);
        Util.SetDefault(cboCostIndex_2, Spreadsheet.Instance["Input", "B47"]);
    }

    private void cmdSpecific_Click(object sender, EventArgs e)
    {
        if (AreRequiredFieldsFilled())
        {
            // frmSpecific edits a clone, so cancelling leaves _colMain unchanged.
            var colMain = _colMain.Clone();
            using (var frm = new frmSpecific(colMain, _run))
            {
                if (frm.ShowDialog(this) == DialogResult.OK)
                {
                    _colMain[Constants.RUNS_SEC][_run].Remove(Globals.SPECIFIC_SEC);
                    _colMain[Constants.RUNS_SEC][_run].Add(Globals.SPECIFIC_SEC, colMain[Constants.RUNS_SEC][_run][Globals.SPECIFIC_SEC]);
                }
            }
            // If the options section holds values, the OK handler runs next.
            if (_colMain[Constants.RUNS_SEC][_run][Globals.OPTIONS_SEC].Count > 0)
            {
                cmdOK_Click(null, null);
            }
        }
    }
}
