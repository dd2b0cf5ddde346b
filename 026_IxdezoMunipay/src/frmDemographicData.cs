/*
 * Sets the demographic fields to number or currency input, then, on load, puts the two year-column
 * headings from spreadsheet cells into the labels and adds an "A=" entry with that heading to each
 * field's Tag. The left column (suffixes 0, 2 and 4) gets the first heading and the right column
 * (1, 3 and 5) gets the second. Validation requires each bracket count to be strictly below its
 * total.
 */
using Ixdezo.Common;
using System.Text.RegularExpressions;

namespace Ixdezo.Munipay;

internal partial class frmDemographicData : BaseForm
{
    public frmDemographicData(Common.IniTree colMain)
        : base(colMain, colMain[Globals.DEMOGRAPHIC_SEC], "1040")
    {
        InitializeComponent();

        // Must come after InitializeComponent, because the text boxes are only created there.
        Util.SetInputType(txtPopulation_0, ControlType.Number, 0);
        Util.SetInputType(txtPopulation_1, ControlType.Number, 0);
        Util.SetInputType(txtPopulationBracket_0, ControlType.Number, 0);
        Util.SetInputType(txtPopulationBracket_1, ControlType.Number, 0);
        Util.SetInputType(txtPopulationBracket_2, ControlType.Number, 0);
        Util.SetInputType(txtPopulationBracket_3, ControlType.Number, 0);
        Util.SetInputType(txtPopulationBracket_4, ControlType.Number, 0);
        Util.SetInputType(txtPopulationBracket_5, ControlType.Number, 0);
        Util.SetInputType(txtValue_0, ControlType.Currency, 0M);
        Util.SetInputType(txtValue_1, ControlType.Currency, 0M);
        Util.SetInputType(txtValue_2, ControlType.Currency, 0M);
        Util.SetInputType(txtValue_3, ControlType.Currency, 0M);
    }

    protected override void Load_FormCustom()
    {
        // Loads the spreadsheet first, so the "Case&Cen" cells can be read from
        // Spreadsheet.Instance below.
        Spreadsheet.LoadSS(_colMain, null, false);
        string year;

        // Replaces the "yyyy" placeholder in the designer text; if B8 held "2015", the label would
        // read "2015\r\nACS 5-Year".
        year = Spreadsheet.Instance["Case&Cen", "B8"];
        lblYear0.Text = lblYear0.Text.Replace("yyyy", year);

        year = Spreadsheet.Instance["Case&Cen", "C8"];
        lblYear1.Text = lblYear1.Text.Replace("yyyy", year);

        // Collapses any run of two or more spaces into one space; the line break is not a space,
        // so it stays.
        Regex regx = new("[ ]{2,}");
        string year0 = regx.Replace(lblYear0.Text, " ");
        string year1 = regx.Replace(lblYear1.Text, " ");

        // Appends after the designer's "F=...;" entry, giving, for example,
        // "F=Population_2000;A=<heading>;".
        txtPopulation_0.Tag += "A=" + year0 + ";";
        txtPopulationBracket_0.Tag += "A=" + year0 + ";";
        txtPopulationBracket_2.Tag += "A=" + year0 + ";";
        txtPopulationBracket_4.Tag += "A=" + year0 + ";";
        txtValue_0.Tag += "A=" + year0 + ";";
        txtValue_2.Tag += "A=" + year0 + ";";


        txtPopulation_1.Tag += "A=" + year1 + ";";
        txtPopulationBracket_1.Tag += "A=" + year1 + ";";
        txtPopulationBracket_3.Tag += "A=" + year1 + ";";
        txtPopulationBracket_5.Tag += "A=" + year1 + ";";
        txtValue_1.Tag += "A=" + year1 + ";";
        txtValue_3.Tag += "A=" + year1 + ";";
    }

    protected override bool AreRequiredFieldsFilledCustom()
    {
        bool ret = true;
        // Drops the label's last character, the colon, so "Population:" becomes "Population".
        string message = "Must be less than \"" + lblPopulation.Text[..(lblPopulation.Text.Length - 1)] + "\"";
        string message2 = "Must be less than \"" + lblGt18.Text[..(lblGt18.Text.Length - 1)] + "\"";

        // This is an else-if chain, so only the first failing field is marked. Equal values fail:
        // a population of 1000 with 1000 aged 18 and above is rejected.
        if (decimal.Parse(txtPopulationBracket_0.Text) >= decimal.Parse(txtPopulation_0.Text))
        {
            ret = false;
            Util.ErrorControlWithMessage(txtPopulationBracket_0, message, null);
        }
        else if (decimal.Parse(txtPopulationBracket_2.Text) >= decimal.Parse(txtPopulationBracket_0.Text))
        {
            ret = false;
            Util.ErrorControlWithMessage(txtPopulationBracket_2, message2, null);
        }
        else if (decimal.Parse(txtPopulationBracket_4.Text) >= decimal.Parse(txtPopulation_0.Text))
        {
            ret = false;
            Util.ErrorControlWithMessage(txtPopulationBracket_4, message, null);
        }
        else if (decimal.Parse(txtPopulationBracket_1.Text) >= decimal.Parse(txtPopulation_1.Text))
        {
            ret = false;
            Util.ErrorControlWithMessage(txtPopulationBracket_1, message, null);
        }
        else if (decimal.Parse(txtPopulationBracket_3.Text) >= decimal.Parse(txtPopulationBracket_1.Text))
        {
            ret = false;
            Util.ErrorControlWithMessage(txtPopulationBracket_3, message2, null);
        }
        else if (decimal.Parse(txtPopulationBracket_5.Text) >= decimal.Parse(txtPopulation_1.Text))
        {
            ret = false;
            Util.ErrorControlWithMessage(txtPopulationBracket_5, message, null);
        }

        return ret;
    }
}
