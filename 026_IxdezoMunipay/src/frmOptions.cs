/*
 * Shows a dialog of optional numeric inputs for one run, bound to that run's options section in
 * the IniTree. The constructor sets each box's input rules. On load, the caption takes the run
 * name, and the case's Entity_GF flag disables either the General Fund or the Enterprise Fund
 * group. Defaults are then read from the Option sheet of the run's spreadsheet, and the same flag
 * picks which fund group is filled.
 */
using Ixdezo.Common;
using System;
using System.Windows.Forms;

namespace Ixdezo.Munipay;
internal partial class frmOptions: BaseForm
{
    /// <summary>
    /// Run name, used to pick the options section, build the caption and choose which spreadsheet
    /// is loaded.
    /// </summary>
    private readonly string _run;

    public frmOptions(IniTree colMain, string run)
        : base(colMain, colMain[Constants.RUNS_SEC][run][Globals.OPTIONS_SEC], "1070") {
        _run = run;
        InitializeComponent();
        // The three year-period inputs take integers with no bounds, and every other box takes
        // decimals no lower than 0.
        Util.SetInputType(txtCOInput_0, ControlType.IntegerRange, null, null, false);
        Util.SetInputType(txtCOInput_1, ControlType.IntegerRange, null, null, false);
        Util.SetInputType(txtCOInput_2, ControlType.IntegerRange, null, null, false);
        Util.SetInputType(txtCOInput_3, ControlType.DecimalRange, 0M, null, false);
        Util.SetInputType(txtCOInput_4, ControlType.DecimalRange, 0M, null, false);
        Util.SetInputType(txtGFInput_0, ControlType.DecimalRange, 0M, null, false);
        Util.SetInputType(txtGFInput_1, ControlType.DecimalRange, 0M, null, false);
        Util.SetInputType(txtGFInput_2, ControlType.DecimalRange, 0M, null, false);
        Util.SetInputType(txtEFInput_2, ControlType.DecimalRange, 0M, null, false);
        Util.SetInputType(txtEFInput_3, ControlType.DecimalRange, 0M, null, false);
        Util.SetInputType(txtEFInput_4, ControlType.DecimalRange, 0M, null, false);
    }

    protected override void Load_FormCustom() {
        Text = _run + ": Optional Inputs";
        // An Entity_GF value of "1" keeps the General Fund group editable, and any other value
        // keeps the Enterprise Fund group editable.
        if(_colMain[Constants.CASE_SEC]["Entity_GF"] == "1")
            frEF.Enabled = false;
        else
            frGF.Enabled = false;
        GetDefaults();
    }

    private void GetDefaults() {
        // The run's spreadsheet must be loaded before Spreadsheet.Instance is read below.
        Spreadsheet.LoadSS(_colMain, _run, false);
        Util.SetDefault(txtCOInput_0, Spreadsheet.Instance["Option", "D2"]);
        Util.SetDefault(txtCOInput_1, Spreadsheet.Instance["Option", "D3"]);
        Util.SetDefault(txtCOInput_2, Spreadsheet.Instance["Option", "D4"]);
        Util.SetDefault(txtCOInput_3, Spreadsheet.Instance["Option", "D5"]);
        Util.SetDefault(txtCOInput_4, Spreadsheet.Instance["Option", "D6"]);
        if(_colMain[Constants.CASE_SEC]["Entity_GF"] == "1") {
            Util.SetDefault(txtGFInput_0, Spreadsheet.Instance["Option", "B2"]);
            Util.SetDefault(txtGFInput_1, Spreadsheet.Instance["Option", "B3"]);
            Util.SetDefault(txtGFInput_2, Spreadsheet.Instance["Option", "B4"]);
        } else {
            Util.SetDefault(txtEFInput_2, Spreadsheet.Instance["Option", "F4"]);
            Util.SetDefault(txtEFInput_3, Spreadsheet.Instance["Option", "F5"]);
            Util.SetDefault(txtEFInput_4, Spreadsheet.Instance["Option", "F6"]);
        }
    }

    /// <summary>
    /// Empty, but because the designer sets this button's DialogResult to Cancel, a modal dialog
    /// still closes on click.
    /// </summary>
    private void cmdCancel_Click(Object sender, EventArgs e) {
    }
}
