/*
 * Applies a numeric editor's value only on an explicit commit (Enter, or a spin commit) and then
 * raises the committed handler. While the editor has focus, a help hint describes how to apply the
 * value.
 */
using System;
using System.Windows.Forms;

internal class CommitOnEnterBinding : SpinEditorBase {
    private SimpleEventHandler valueCommitted;
    internal CommitOnEnterBinding(PanelContext context, ErrorProvider errorProvider, Control editor, Control label, DataEventHandler dataHandler, SimpleEventHandler committedHandler, ExportFormat format, double minimum, double maximum) : base(context, errorProvider, editor, label, dataHandler, format, minimum, maximum) {
        // Raised only after TryCommitValue succeeds, so listeners see committed values only.
        this.valueCommitted += committedHandler;
    }

    internal override void OnKeyDown(object sender, KeyEventArgs e) {
        base.OnKeyDown(sender, e);
        if (e.KeyCode == Keys.Return) {
            // Marking the key handled and suppressed keeps Return from also reaching the control
            // as a keystroke.
            e.Handled = true;
            e.SuppressKeyPress = true;
            // With spin buttons visible, Enter commits nothing here.
            if (this.SpinButtonsHidden() && TryCommitValue()) {
                this.valueCommitted(sender, EventArgs.Empty);
            }
            // Runs even when the commit fails.
            RefreshDisplay();
        }
    }

    internal override void OnSpinCommit(object sender, EventArgs e) {
        if (TryCommitValue()) {
            this.valueCommitted(sender, EventArgs.Empty);
        }
        RefreshDisplay();
    }

    internal override void OnEnter(object sender, EventArgs e) {
        base.OnEnter(sender, e);
        string hint = this.SpinButtonsHidden() ? "Use the Enter key to apply the value" : "Use the spin buttons or Enter key to apply the value";
        ContextMenuHelper.SetHelp(this.GetContext(), (object)this.GetEditor(), new HelpText(hint, HelpIconKind.Information));
    }

    internal override void OnLeave(object sender, EventArgs e) {
        base.OnLeave(sender, e);
        // Cleared on leave so the hint does not outlive focus.
        ContextMenuHelper.SetHelp(this.GetContext(), (object)this.GetEditor(), HelpText.Empty);
    }
}
