/*
 * A numeric text box that raises ValueApplied when Enter is pressed or focus leaves with a
 * readable value, and then refreshes the text either way. While the box has focus it shows a usage
 * hint, which is cleared once it validates.
 */
using System;
using System.Windows.Forms;

internal class ValueTextBox : ValueTextBoxBase
{
    /// <summary>
    /// The handler comes from the constructor and is raised without a null check, so applied must
    /// not be null.
    /// </summary>
    private event ValueAppliedHandler ValueApplied;

    internal ValueTextBox(ParentHost parent, ErrorProvider errorProvider, Control textControl, Control spinControl, ValueValidatingHandler validating, ValueAppliedHandler applied, NumericBinding binding, double minimum, double maximum)
        : base(parent, errorProvider, textControl, spinControl, validating, binding, minimum, maximum)
    {
        this.ValueApplied += applied;
    }

    internal override void OnKeyDown(object sender, KeyEventArgs e)
    {
        base.OnKeyDown(sender, e);
        if (e.KeyCode == Keys.Return)
        {
            // Handled and SuppressKeyPress keep Enter from being passed on as a key press.
            e.Handled = true;
            e.SuppressKeyPress = true;
            // Enter applies the value in both modes; the text is refreshed either way so invalid
            // input is reverted.
            if (TryReadValue())
            {
                this.ValueApplied(sender, EventArgs.Empty);
            }
            RefreshText();
        }
    }

    /// <summary>
    /// Leaving applies the value in both modes, like Enter.
    /// </summary>
    internal override void OnLeave(object sender, EventArgs e)
    {
        if (TryReadValue())
        {
            this.ValueApplied(sender, EventArgs.Empty);
        }
        RefreshText();
    }

    internal override void OnEnter(object sender, EventArgs e)
    {
        base.OnEnter(sender, e);
        // The hint mentions the spin buttons only when the box is not in Enter-only mode.
        string hint = IsEnterOnly() ? "Use the Enter key to apply the value" : "Use the spin buttons or Enter key to apply the value";
        PickerLayout.SetHint(this.GetErrorProvider(), this.GetTextControl(), new HintMessage(hint, HintKind.Information));
    }

    internal override void OnValidated(object sender, EventArgs e)
    {
        base.OnValidated(sender, e);
        PickerLayout.SetHint(this.GetErrorProvider(), this.GetTextControl(), HintMessage.None);
    }
}
