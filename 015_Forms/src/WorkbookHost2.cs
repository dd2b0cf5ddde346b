/// <summary>
/// Adapts either a WorkbookView or a WorkbookDesigner to the host interface. Each constructor sets
/// only one of the two fields, and IsView (the view being non-null) chooses which control supplies
/// the integration host, owner and lock for every call. The async members run their work
/// synchronously and return an already-finished task. Messages are shown under the control's lock.
/// Errors from a view first go through its ShowError event, whose handler may change the caption
/// and message or mark the error handled. Invocations are wrapped in BeginUpdate/EndUpdate on the
/// target.
/// </summary>
internal class WorkbookHost2 : IHostAdapter {
    /// <summary>
    /// Only one of these two fields is set, depending on which constructor ran; the other stays
    /// null.
    /// </summary>
    private SpreadsheetGear.Windows.Forms.WorkbookView workbookView;
    private SpreadsheetGear.Windows.Forms.WorkbookDesigner workbookDesigner;

    internal WorkbookHost2(SpreadsheetGear.Windows.Forms.WorkbookView view) {
        workbookView = view;
    }
    internal WorkbookHost2(SpreadsheetGear.Windows.Forms.WorkbookDesigner designer) {
        workbookDesigner = designer;
    }
    /// <summary>
    /// Creates a throwaway control of the requested kind and reports its preferred size in points.
    /// The finally block disposes the control once the size is read.
    /// </summary>
    void IHostAdapter.GetControlSize(SpreadsheetGear.Shapes.FormControlType controlType, out double width, out double height) {
        System.Windows.Forms.Control control = null;
        try {
            switch (controlType) {
            case SpreadsheetGear.Shapes.FormControlType.Button:
                control = new ButtonControl();
                // Sample text and font give PreferredSize something to measure.
                control.Text = "Button 100";
                control.Font = new System.Drawing.Font("Tahoma", 10f);
                break;
            case SpreadsheetGear.Shapes.FormControlType.CheckBox:
                control = new System.Windows.Forms.CheckBox();
                control.Padding = new System.Windows.Forms.Padding(5, 5, 5, 5);
                control.Text = "Check Box 100";
                control.Font = new System.Drawing.Font("Tahoma", 8f);
                break;
            case SpreadsheetGear.Shapes.FormControlType.DropDown:
                control = new System.Windows.Forms.ComboBox();
                control.Font = new System.Drawing.Font("Tahoma", 8f);
                break;
            case SpreadsheetGear.Shapes.FormControlType.Label:
                control = new System.Windows.Forms.Label();
                control.Padding = new System.Windows.Forms.Padding(5, 5, 5, 5);
                control.Text = "Label 100";
                control.Font = new System.Drawing.Font("Tahoma", 8f);
                break;
            case SpreadsheetGear.Shapes.FormControlType.ListBox:
                control = new System.Windows.Forms.ListBox();
                control.Font = new System.Drawing.Font("Tahoma", 8f);
                break;
            case SpreadsheetGear.Shapes.FormControlType.OptionButton:
                control = new System.Windows.Forms.RadioButton();
                control.Padding = new System.Windows.Forms.Padding(5, 5, 5, 5);
                control.Text = "Option Button 100";
                control.Font = new System.Drawing.Font("Tahoma", 8f);
                break;
            case SpreadsheetGear.Shapes.FormControlType.GroupBox:
                control = new System.Windows.Forms.GroupBox();
                control.Text = "Group Box 100";
                control.Font = new System.Drawing.Font("Tahoma", 8f);
                break;
            case SpreadsheetGear.Shapes.FormControlType.ScrollBar:
                control = new System.Windows.Forms.VScrollBar();
                control.Font = new System.Drawing.Font("Tahoma", 8f);
                break;
            case SpreadsheetGear.Shapes.FormControlType.Spinner:
                control = new System.Windows.Forms.NumericUpDown();
                control.Font = new System.Drawing.Font("Tahoma", 8f);
                break;
            }
            // A control type without a case above leaves control null, so this line throws
            // NullReferenceException.
            System.Drawing.Size size = control.PreferredSize;
            // Converts pixels to points assuming 96 pixels per inch: 100 px × 72 / 96 = 75 points.
            width = size.Width * 72d / 96d;
            height = size.Height * 72d / 96d;
        } finally {
            if (control != null) {
                control.Dispose();
            }
        }
    }
    ColorRect IHostAdapter.GetViewBounds() {
        return this.Integration.GetBounds();
    }
    System.Threading.Tasks.Task<EvaluationResult> IHostAdapter.RequestInputAsync(GotoTarget target, IRequestOptions options) {
        // The prompt runs synchronously, and its result is wrapped in a completed task.
        return TaskHelper.FromResult<EvaluationResult>(this.Integration.RequestInput(options));
    }
    void IHostAdapter.Refresh() {
        this.Integration.Refresh(this.Owner);
    }
    EvaluationResult IHostAdapter.ShowMessage(string text, IEvaluationOptions options) {
        // Both the synchronous and the async message calls go through ShowMessageCore, so both run
        // under the control's lock.
        return this.ShowMessageCore(text, options);
    }
    System.Threading.Tasks.Task<EvaluationResult> IHostAdapter.ShowMessageAsync(GotoTarget target, string text, IEvaluationOptions options) {
        return TaskHelper.FromResult<EvaluationResult>(this.ShowMessageCore(text, options));
    }
    void IHostAdapter.ShowError(string message) {
        this.ShowErrorCore(message);
    }
    System.Threading.Tasks.Task IHostAdapter.ShowErrorAsync(GotoTarget target, string message) {
        this.ShowErrorCore(message);
        return TaskHelper.CompletedTask;
    }
    EvaluationResult IHostAdapter.ShowReferencePrompt(ICellReference reference) {
        return PickerLayout.ShowReferencePrompt(reference);
    }
    System.Threading.Tasks.Task<EvaluationResult> IHostAdapter.ShowReferencePromptAsync(ICellReference reference) {
        return TaskHelper.FromResult<EvaluationResult>(PickerLayout.ShowReferencePrompt(reference));
    }
    System.Threading.Tasks.Task<System.Tuple<EvaluationResult, string>> IHostAdapter.InputBoxAsync(GotoTarget target, IArgumentSet arguments, string text, bool flag) {
        string input;
        // Arguments are evaluated left to right, so InputBox has already assigned input by the
        // time it is read for the tuple's second item.
        return TaskHelper.FromResult<System.Tuple<EvaluationResult, string>>(new System.Tuple<EvaluationResult, string>(this.Integration.InputBox(target, arguments, text, flag, out input), input));
    }
    IInvocationResult IHostAdapter.Invoke(GotoTarget target, object argument) {
        // Without an explicit source, the integration host's owner of the wrapped control is used
        // as the source.
        return this.InvokeCore(target, this.Owner, argument);
    }
    IInvocationResult IHostAdapter.Invoke(GotoTarget target, object source, object argument) {
        return this.InvokeCore(target, source, argument);
    }
    private bool IsView {
        get {
            // True when this adapter wraps a view; false when it wraps a designer.
            return this.View != null;
        }
    }
    private IntegrationHost Integration {
        get {
            if (this.IsView) {
                // Every integration call goes to the wrapped control's integration host.
                return this.View.Integration;
            }
            return this.Designer.Integration;
        }
    }
    private object Owner {
        get {
            if (this.IsView) {
                // The integration host resolves the owner object for whichever control is wrapped.
                return this.Integration.GetOwner((object)this.View);
            }
            return this.Integration.GetOwner((object)this.Designer);
        }
    }
    private SpreadsheetGear.Windows.Forms.WorkbookDesigner Designer {
        get {
            return workbookDesigner;
        }
    }
    private SpreadsheetGear.Windows.Forms.WorkbookView View {
        get {
            return workbookView;
        }
    }
    /// <summary>
    /// Locks the wrapped control; ShowMessageCore pairs this with ReleaseLock in a finally block.
    /// </summary>
    private void AcquireLock() {
        if (this.IsView) {
            this.View.GetLock();
            return;
        }
        this.Designer.GetLock();
    }
    private void ReleaseLock() {
        if (this.IsView) {
            this.View.ReleaseLock();
            return;
        }
        this.Designer.ReleaseLock();
    }
    private EvaluationResult ShowMessageCore(string text, IEvaluationOptions options) {
        this.AcquireLock();
        try {
            string caption = "SpreadsheetGear";
            // The message box is shown while the lock is held and released afterwards, even if
            // showing it throws.
            return PickerLayout.ShowMessage(text, caption, options);
        } finally {
            this.ReleaseLock();
        }
    }
    private void ShowErrorCore(string message) {
        string caption = "SpreadsheetGear";
        SpreadsheetGear.Windows.Forms.ShowErrorEventArgs args = null;
        // Only a view raises the ShowError event, inside a UI job under its lock; for a designer,
        // args stays null and the error is shown directly.
        if (this.IsView) {
            args = this.View.WithUIJobAndLock<SpreadsheetGear.Windows.Forms.ShowErrorEventArgs>(GotoTarget.ActionKind.ShowError, new System.Func<GotoTarget, SpreadsheetGear.Windows.Forms.ShowErrorEventArgs>(target => TaskHelper.Result<SpreadsheetGear.Windows.Forms.ShowErrorEventArgs>(this.View.FireShowErrorAsync(target, caption, message))));
            if (args != null) {
                // The event handler may replace the caption and message that are displayed.
                caption = args.Caption;
                message = args.Message;
            }
        }
        // A handler that sets Handled stops the default error display.
        if (args == null || !args.Handled) {
            PickerLayout.ShowError(message, caption);
        }
    }
    private IInvocationResult InvokeCore(GotoTarget target, object source, object argument) {
        target.BeginUpdate();
        try {
            // The view is cast to ControlHost; for a designer-backed adapter, View is null and
            // null is passed.
            return this.Integration.Invoke(target, (ControlHost)this.View, source, argument, false, true, false);
        } finally {
            // EndUpdate(true) runs in finally, so every BeginUpdate is balanced even when Invoke
            // throws.
            target.EndUpdate(true);
        }
    }
}
