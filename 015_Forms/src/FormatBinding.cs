/*
 * Connects the cell protection check boxes to the current selection range. LoadValues copies
 * Locked and FormulaHidden, each with its Defined flag, into the two boxes. A change in either box
 * is forwarded to ᜀ, and __nfaf7c8fd2b0e4ed0f43a2b0b builds a single command on the selection that
 * carries just the changed box's value.
 */
using System;
using System.Windows.Forms;

internal abstract class FormatBinding : ChartControlBase
{
    internal FormatBinding(ParentHost host, System.Windows.Forms.Control control) : base(host, control) { }
    internal FormatBinding(ParentHost host, System.Windows.Forms.Control control, System.Windows.Forms.ErrorProvider errorProvider) : base(host, control, errorProvider) { }


    // Active Helpers.
    internal bool HasSelection() { return ᜊ().ᝃ(); }

    internal SpreadsheetGear.IRange SelectionRange() { return ᜊ().__nf9249ba311dae75419f78cda(); }


    // Enable/Disable
    internal override void __n81b4e79f44288b0cdecc9b91()
    {
        // When ᜐ() is null nothing is changed and no exception arises here.
        if (ᜐ() != null)
            ᜐ().Enabled = ᜊ().__nf1d07b80994e46a0992108fb();
    }


    // Protection
    internal class LockedCheckBoxBinding : FormatBinding
    {
        System.Windows.Forms.CheckBox lockedCheckBox;
        System.Windows.Forms.CheckBox formulaHiddenCheckBox;
        internal LockedCheckBoxBinding(ParentHost host, System.Windows.Forms.Control control, System.Windows.Forms.CheckBox lockedBox, System.Windows.Forms.CheckBox hiddenBox)
            : base(host, control)
        {
            lockedCheckBox = lockedBox;
            formulaHiddenCheckBox = hiddenBox;
            // Both boxes share one handler; the sender is what tells them apart downstream.
            lockedCheckBox.CheckStateChanged += new System.EventHandler(OnCheckStateChanged);
            formulaHiddenCheckBox.CheckStateChanged += new System.EventHandler(OnCheckStateChanged);
        }

        internal override void LoadValues()
        {
            bool lk, lkd, flk, flkd;
            if (this.HasSelection())
            {
                lk = SelectionRange().Locked;
                lkd = SelectionRange().LockedDefined;
                flk = SelectionRange().FormulaHidden;
                flkd = SelectionRange().FormulaHiddenDefined;
            }
            else
            {
                // With no selection both boxes get false with the Defined flag true, and nothing
                // is read from any range.
                lk = false;
                lkd = true;
                flk = false;
                flkd = true;
            }

            PickerLayout.ᜀ(lockedCheckBox, lk, lkd, true);
            PickerLayout.ᜀ(formulaHiddenCheckBox, flk, flkd, true);
        }

        internal override void __nfaf7c8fd2b0e4ed0f43a2b0b(object sender)
        {
            // Nothing is sent without a selection; otherwise at most one setter runs, chosen by
            // which box raised the event, and the command then goes to ᜀ.
            if (this.HasSelection())
            {
                __n72e339a6c48df2d7f70e5ceb.ᜨ cmd = new __n72e339a6c48df2d7f70e5ceb.ᜨ(SelectionRange());
                if (sender == lockedCheckBox)
                    cmd.ᜀ(lockedCheckBox.Checked);
                else if (sender == formulaHiddenCheckBox)
                    cmd.ᜁ(formulaHiddenCheckBox.Checked);
                this.ᜀ(cmd);
            }
        }

        private void OnCheckStateChanged(object sender, System.EventArgs e)
        {
            this.ᜀ(sender);
        }
    }
}
