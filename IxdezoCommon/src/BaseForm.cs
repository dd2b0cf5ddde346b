using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace Ixdezo.Common;

/// <summary>
/// Base of the data, run and option forms. Each control whose Tag reads "F=key;A=display name;" is
/// bound to key of the form's section (with "S=name;" in front, of the case's section name): it
/// shows the saved value when the form loads and writes every change back. The button named cmdOK
/// checks the required fields and closes the form with OK.
/// </summary>
public class BaseForm : Form
{
    protected readonly IniTree _colMain;
    readonly IniTree _section;

    public BaseForm(IniTree colMain, IniTree section, string helpTopicId = null)
    {
        _colMain = colMain;
        _section = section;
        HelpTopicId = helpTopicId;
        ErrorProvider = new ErrorProvider { BlinkStyle = ErrorBlinkStyle.NeverBlink };
        Font = new Font("Segoe UI", 9.75F);
        StartPosition = FormStartPosition.CenterParent;
        ShowInTaskbar = false;
    }

    public string HelpTopicId { get; }

    public ErrorProvider ErrorProvider { get; }

    /// <summary>The part of a control's Tag after name= ("F" for the key, "A" for the display name), or null.</summary>
    internal static string TagPart(Control control, string name)
    {
        foreach (string part in (control.Tag as string ?? "").Split(';'))
        {
            if (part.StartsWith(name + "="))
                return part.Substring(name.Length + 1).Trim();
        }
        return null;
    }

    internal bool HasSavedValue(Control control)
    {
        string key = TagPart(control, "F");
        return key != null && SectionOf(control).HasValue(key);
    }

    IniTree SectionOf(Control control) => TagPart(control, "S") is string section ? _colMain[(Section)section] : _section;

    static IEnumerable<Control> BoundControls(Control parent)
    {
        foreach (Control control in parent.Controls)
        {
            if (TagPart(control, "F") != null)
                yield return control;
            foreach (Control child in BoundControls(control))
                yield return child;
        }
    }

    protected override void OnLoad(EventArgs e)
    {
        foreach (Control control in BoundControls(this))
        {
            string key = TagPart(control, "F");
            IniTree section = SectionOf(control);
            if (section.HasValue(key))
                Util.SetBoundValue(control, section[key]);
            // Mono raises TextChanged when an empty box is emptied again: that saves no value, so a
            // default may still be shown.
            EventHandler save = (sender, args) =>
            {
                string value = Util.GetBoundValue(control);
                if (value.Length > 0 || section.HasValue(key))
                    section.SetValue(key, value);
            };
            control.TextChanged += save;
            if (control is CheckBox checkBox)
                checkBox.CheckedChanged += save;
            else if (control is RadioButton radioButton)
                radioButton.CheckedChanged += save;
            else if (control is ComboBox comboBox)
                comboBox.SelectedIndexChanged += save;
        }
        if (Controls.Find("cmdOK", true) is { Length: > 0 } found)
        {
            // Some designers hook the handler themselves; it is hooked once either way.
            found[0].Click -= cmdOK_Click;
            found[0].Click -= cmdOk_Click;
            found[0].Click += cmdOK_Click;
        }
        Load_FormCustom();
        base.OnLoad(e);
    }

    protected virtual void Load_FormCustom()
    {
    }

    /// <summary>
    /// Every enabled bound text box or list must hold a value unless it may stay empty, and every typed
    /// input must be valid; then the form's own checks run. The first fault is marked and refused.
    /// </summary>
    public bool AreRequiredFieldsFilled()
    {
        ErrorProvider.Clear();
        foreach (Control control in BoundControls(this))
        {
            if (!control.Enabled || control is CheckBox || control is RadioButton)
                continue;
            if (control.Text.Trim().Length == 0 && !Util.IsBlankAllowed(control))
            {
                Util.ErrorControlWithMessage(control, (TagPart(control, "A") ?? "A value") + " is required");
                return false;
            }
            string error = Util.CheckInput(control);
            if (error != null)
            {
                Util.ErrorControlWithMessage(control, error);
                return false;
            }
        }
        return AreRequiredFieldsFilledCustom();
    }

    protected virtual bool AreRequiredFieldsFilledCustom() => true;

    /// <summary>The form's own saving step; false keeps the form open.</summary>
    protected virtual bool cmdOK_ClickCustom() => true;

    /// <summary>Saves every bound control into the section and closes the form with OK, once the checks pass.</summary>
    protected void cmdOK_Click(object sender, EventArgs e)
    {
        if (!AreRequiredFieldsFilled() || !cmdOK_ClickCustom())
        {
            DialogResult = DialogResult.None;
            return;
        }
        foreach (Control control in BoundControls(this))
            SectionOf(control).SetValue(TagPart(control, "F"), Util.GetBoundValue(control));
        DialogResult = DialogResult.OK;
    }

    protected void cmdOk_Click(object sender, EventArgs e) => cmdOK_Click(sender, e);
}
