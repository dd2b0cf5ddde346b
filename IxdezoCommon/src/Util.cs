using System;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Windows.Forms;

namespace Ixdezo.Common;

/// <summary>Start-up of a program, typed input checks and control helpers shared by the forms.</summary>
public static class Util
{
    sealed class InputSpec
    {
        public ControlType Type;
        public decimal? Min, Max;
        public bool NegativesAllowed, BlankAllowed;
    }

    static readonly ConditionalWeakTable<Control, InputSpec> _inputSpecs = new ConditionalWeakTable<Control, InputSpec>();

    /// <summary>The program whose Globals were handed to Init: its forms are found there.</summary>
    internal static Assembly AppAssembly { get; private set; }

    /// <summary>The case file named on the command line, opened when the main window starts.</summary>
    internal static string StartupCase { get; private set; }

    /// <summary>
    /// Registers the program's LoadSS and GetFooter and returns the path of its model workbook: the
    /// .xlsx (or .xls) file named like the program, in its folder. With openCaseArgument, a first
    /// argument names a case file to open at start.
    /// </summary>
    public static string Init(string[] args, Action<IniTree, string, bool> loadSS, Func<IniTree, string, string> getFooter, bool openCaseArgument)
    {
        Application.EnableVisualStyles();
        Spreadsheet.LoadSSHandler = loadSS;
        Spreadsheet.GetFooterHandler = getFooter;
        AppAssembly = loadSS.Method.DeclaringType.Assembly;
        StartupCase = openCaseArgument && args != null && args.Length > 0 ? Path.GetFullPath(args[0]) : null;
        string model = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, AppAssembly.GetName().Name);
        return File.Exists(model + ".xls") && !File.Exists(model + ".xlsx") ? model + ".xls" : model + ".xlsx";
    }

    /// <summary>
    /// Checks what is typed into control as the given type, within min and max, when it loses focus
    /// and before a form saves. A bound control is required unless blankAllowed.
    /// </summary>
    public static void SetInputType(Control control, ControlType type, decimal? min = null, decimal? max = null, bool negativesAllowed = true, bool blankAllowed = false)
    {
        if (!_inputSpecs.TryGetValue(control, out var spec))
        {
            spec = new InputSpec();
            _inputSpecs.Add(control, spec);
            control.Validating += (sender, e) => ShowInputError(control, CheckInput(control));
        }
        spec.Type = type;
        spec.Min = min;
        spec.Max = max;
        spec.NegativesAllowed = negativesAllowed;
        spec.BlankAllowed = blankAllowed;
    }

    /// <summary>A box may stay empty when its input type allows a blank; a list, when it offers an empty item.</summary>
    internal static bool IsBlankAllowed(Control control) =>
        (_inputSpecs.TryGetValue(control, out var spec) && spec.BlankAllowed) || (control is ComboBox list && list.Items.Contains(""));

    /// <summary>The error in control's typed input, or null when it is empty, untyped or valid.</summary>
    internal static string CheckInput(Control control)
    {
        string text = control.Text.Trim();
        if (text.Length == 0 || !_inputSpecs.TryGetValue(control, out var spec))
            return null;
        if (spec.Type == ControlType.Date)
            return DateTime.TryParse(text, out _) ? null : "Enter a valid date";
        bool whole = spec.Type is ControlType.Integer or ControlType.Year or ControlType.IntegerRange or ControlType.PositiveInteger;
        var style = spec.Type == ControlType.Currency ? NumberStyles.Currency : whole ? NumberStyles.Integer | NumberStyles.AllowThousands : NumberStyles.Number;
        if (!decimal.TryParse(text, style, CultureInfo.CurrentCulture, out decimal value))
            return whole ? "Enter a whole number" : "Enter a number";
        if (spec.Type == ControlType.PositiveInteger && value <= 0)
            return "Enter a whole number greater than zero";
        if (!spec.NegativesAllowed && value < 0)
            return "Negative values are not allowed";
        if ((spec.Min.HasValue && value < spec.Min) || (spec.Max.HasValue && value > spec.Max))
        {
            if (spec.Min.HasValue && spec.Max.HasValue)
                return $"Enter a value from {spec.Min} to {spec.Max}";
            return spec.Min.HasValue ? $"Enter a value of at least {spec.Min}" : $"Enter a value of at most {spec.Max}";
        }
        return null;
    }

    static void ShowInputError(Control control, string message)
    {
        if (control.FindForm() is BaseForm form)
            form.ErrorProvider.SetError(control, message ?? "");
    }

    /// <summary>True when control is empty or holds zero.</summary>
    public static bool IsZero(Control control)
    {
        string text = control.Text.Trim();
        return text.Length == 0 || (decimal.TryParse(text, NumberStyles.Any, CultureInfo.CurrentCulture, out decimal value) && value == 0);
    }

    /// <summary>Empties every input control inside parent.</summary>
    public static void ClearChildControls(Control parent)
    {
        foreach (Control control in parent.Controls)
        {
            switch (control)
            {
                case TextBoxBase textBox:
                    textBox.Text = "";
                    break;
                case ComboBox comboBox:
                    comboBox.SelectedIndex = -1;
                    break;
                case CheckBox checkBox:
                    checkBox.Checked = false;
                    break;
                case RadioButton radioButton:
                    radioButton.Checked = false;
                    break;
                default:
                    ClearChildControls(control);
                    break;
            }
        }
    }

    /// <summary>Shows value in control as its binding stores it: "1"/"0" ticks check boxes and radio buttons.</summary>
    public static void SetBoundValue(Control control, string value)
    {
        switch (control)
        {
            case CheckBox checkBox:
                checkBox.Checked = value == "1";
                break;
            case RadioButton radioButton:
                radioButton.Checked = value == "1";
                break;
            case ComboBox comboBox when comboBox.DropDownStyle == ComboBoxStyle.DropDownList:
                comboBox.SelectedIndex = comboBox.FindStringExact(value ?? "");
                break;
            default:
                control.Text = value;
                break;
        }
    }

    internal static string GetBoundValue(Control control) => control switch
    {
        CheckBox checkBox => checkBox.Checked ? "1" : "0",
        RadioButton radioButton => radioButton.Checked ? "1" : "0",
        _ => control.Text
    };

    /// <summary>Shows value in control unless the form's section already holds a value for it.</summary>
    public static void SetDefault(Control control, string value)
    {
        if (control.FindForm() is BaseForm form && form.HasSavedValue(control))
            return;
        SetBoundValue(control, value);
    }

    public static void EnableControls(bool enable, params Control[] controls)
    {
        foreach (Control control in controls)
            control.Enabled = enable;
    }

    /// <summary>
    /// Checks that both boxes hold dates and that the first is not after the second; the names go
    /// into the messages. Without valuesRequired an empty box passes.
    /// </summary>
    public static bool DateCheck(Control first, Control second, string firstName, string secondName, bool valuesRequired = true)
    {
        DateTime firstDate = default, secondDate = default;
        foreach (var (control, name) in new[] { (first, firstName), (second, secondName) })
        {
            string text = control.Text.Trim();
            if (text.Length == 0)
            {
                if (!valuesRequired)
                    return true;
                ErrorControlWithMessage(control, Capitalize(name) + " date is required");
                return false;
            }
            if (!DateTime.TryParse(text, out DateTime date))
            {
                ErrorControlWithMessage(control, "Enter a valid " + name + " date");
                return false;
            }
            if (control == first)
                firstDate = date;
            else
                secondDate = date;
        }
        if (firstDate > secondDate)
        {
            ErrorControlWithMessage(second, Capitalize(secondName) + " date may not be before the " + firstName.ToLower() + " date");
            return false;
        }
        return true;
    }

    static string Capitalize(string text) => text.Length == 0 ? text : char.ToUpper(text[0]) + text.Substring(1);

    /// <summary>Marks control with message on its form's error provider and moves the focus to it (or to focus).</summary>
    public static void ErrorControlWithMessage(Control control, string message, Control focus = null)
    {
        ShowInputError(control, message);
        (focus ?? control).Focus();
    }

    public static DialogResult DisplayConfirmMsg(string message)
    {
        return MessageBox.Show(message, Application.ProductName, MessageBoxButtons.YesNo, MessageBoxIcon.Warning);
    }
}
