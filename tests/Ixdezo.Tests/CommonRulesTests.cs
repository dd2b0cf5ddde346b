/*
 * Checks that IniTree keeps nested sections, values and copies through Save, Load, Clone and
 * Remove. It also checks the validation rules that Util attaches to BaseForm controls; their
 * messages are read from the form's ErrorProvider.
 */
using System.IO;
using System.Windows.Forms;
using Ixdezo.Common;
using Xunit;

namespace Ixdezo.Tests;

public class CommonRulesTests
{
    [Fact]
    public void IniTreeRoundTripKeepsNestedSectionsAndRunsUnderBothNames()
    {
        var tree = new IniTree();
        // The value itself contains " = ", which must survive the saved key and value format.
        tree[Constants.CASE_SEC].SetValue("Name", "A = B");
        tree[Constants.RUNS_SEC]["Run 1"][Constants.RUN_SEC].SetValue("Penalty", "100");
        // A section can be reached by a string or by a cast to Section; both reach the same run.
        tree[Constants.RUNS_SEC][(Section)"Run 2"][(Section)"OPTIONS"].SetValue("Rate", "0.05");
        // Reading Count only touches the section. Save leaves this empty section out of the file.
        tree[(Section)"EMPTY"].Count.ToString();
        // The change to the copy must not reach tree, as the last assert shows.
        IniTree copy = tree.Clone();
        copy[Constants.CASE_SEC].SetValue("Name", "changed");
        string file = Ui.TempFile("case.ini");
        tree.Save(file);

        IniTree read = IniTree.Load(file);

        Assert.Equal("A = B", read[Constants.CASE_SEC]["Name"]);
        Assert.Equal("100", read[Constants.RUNS_SEC][(Section)"Run 1"][Constants.RUN_SEC]["Penalty"]);
        Assert.Equal("0.05", read[Constants.RUNS_SEC]["Run 2"][(Section)"OPTIONS"]["Rate"]);
        Assert.Equal(2, read[Constants.RUNS_SEC].Count);
        // A missing key reads as null, not as an empty string.
        Assert.Null(read[Constants.CASE_SEC]["Missing"]);
        Assert.DoesNotContain("EMPTY", File.ReadAllText(file));
        read[Constants.RUNS_SEC].Remove((Section)"Run 1");
        Assert.Equal(1, read[Constants.RUNS_SEC].Count);
        Assert.Equal("A = B", tree[Constants.CASE_SEC]["Name"]);
    }

    [Theory]
    [InlineData(ControlType.Integer, 3, 25, "2.5", "Enter a whole number")]
    [InlineData(ControlType.Integer, 3, 25, "26", "Enter a value from 3 to 25")]
    [InlineData(ControlType.Double, 0, null, "-1", "Negative values are not allowed")]
    [InlineData(ControlType.Currency, null, null, "1,250.50", "")]
    [InlineData(ControlType.Real, null, null, "abc", "Enter a number")]
    [InlineData(ControlType.PositiveInteger, null, null, "0", "Enter a whole number greater than zero")]
    [InlineData(ControlType.Date, null, null, "31-Feb-2020", "Enter a valid date")]
    public void TypedInputIsCheckedPerControlType(ControlType type, int? min, int? max, string typed, string error)
    {
        using var form = new BaseForm(new IniTree(), new IniTree());
        var box = new MaskedTextBox { Tag = "F=Value;A=Value;" };
        form.Controls.Add(box);
        form.Show();
        // min and max bound the whole-number types, for example 3..25. With negatives refused,
        // "-1" fails for Double, while "1,250.50" passes for Currency.
        Util.SetInputType(box, type, min, max, negativesAllowed: false);
        box.Text = typed;

        // The form counts as filled only when no error message is expected.
        Assert.Equal(error == "", form.AreRequiredFieldsFilled());
        Assert.Equal(error, form.ErrorProvider.GetError(box));
    }

    [Fact]
    public void DateCheckRefusesOrderAndMissingValuesOnlyWhenRequired()
    {
        using var form = new BaseForm(new IniTree(), new IniTree());
        var first = new TextBox();
        var second = new TextBox();
        form.Controls.AddRange(new Control[] { first, second });
        form.Show();

        first.Text = "01-Jan-2020";
        // With valuesRequired false an empty second date passes. By default it is required.
        Assert.True(Util.DateCheck(first, second, "Noncompliance", "compliance", valuesRequired: false));
        Assert.False(Util.DateCheck(first, second, "Noncompliance", "compliance"));
        Assert.Equal("Compliance date is required", form.ErrorProvider.GetError(second));
        second.Text = "01-Jan-2019";
        // A second date before the first is refused, and the error goes on the second box.
        Assert.False(Util.DateCheck(first, second, "Noncompliance", "compliance"));
        Assert.Equal("Compliance date may not be before the noncompliance date", form.ErrorProvider.GetError(second));
        second.Text = "01-Jan-2021";
        Assert.True(Util.DateCheck(first, second, "Noncompliance", "compliance"));
    }
}
