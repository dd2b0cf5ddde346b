/// <summary>
/// Shows a text editor over the current spreadsheet cell. It owns a panel control that Attach adds
/// to the host view's controls and RemoveEditor removes, and the panel holds a borderless multiline
/// text box that serves as the local editor state. ActivateAsync resets and hides the panel.
/// DeactivateAsync styles the text box from the current cell, shows it and lays it out over the
/// cell, and each text change while editing lays it out again with growth. SetActiveCell keeps the
/// shared edit state, the text box and any formula bar in step. Key and mouse input from the text
/// box is routed to the editor context's input handler.
/// </summary>
internal class InCellEditor : EditorBase {
    /// <summary>
    /// Created once in the constructor and set to null only by DisposeEditor; other members use it
    /// without a null check, so they must not run after disposal.
    /// </summary>
    private InCellEditor.EditorPanel panel;

    internal InCellEditor(IParentHost host) : base(host) {
        panel = new InCellEditor.EditorPanel(this);
    }
    internal SpreadsheetGear.Windows.Forms.WorkbookView View {
        get {
            // The owner control is cast through object, so an owner that is not a WorkbookView
            // throws InvalidCastException here; this view receives forwarded mouse-wheel input.
            return (SpreadsheetGear.Windows.Forms.WorkbookView)(object)base.OwnerControl();
        }
    }
    internal override IEditorState ActiveEditor {
        get {
            // While the formula bar is active, its editor is the one commands act on; otherwise
            // the in-cell text box is.
            if (base.IsFormulaBarActive()) {
                return base.FormulaBar().Editor();
            }
            return this.LocalEditor;
        }
    }
    internal SpreadsheetGear.Windows.Forms.WorkbookView HostView {
        get {
            // The panel is added to and removed from this control's Controls, so panel bounds
            // computed in LayoutEditor are in this control's coordinates.
            return (SpreadsheetGear.Windows.Forms.WorkbookView)(object)base.HostControl();
        }
    }
    internal override IEditMode EditMode {
        get {
            return IEditMode.InCell;
        }
    }
    internal override void UpdateVisibility(bool layout) {
        // Visible is written only when it differs, which avoids raising a visibility change on
        // every call.
        if (panel.Visible != base.IsActive()) {
            panel.Visible = base.IsActive();
        }
        if (layout) {
            // Passing false lays out from the cell bounds alone, without keeping the panel's
            // previous extent.
            panel.LayoutEditor(false);
        }
    }
    internal override void Attach(IEditorContext.EditContext context) {
        // Base attachment runs before the panel is added to the host view; RemoveEditor undoes
        // these steps in reverse order.
        base.Attach(context);
        this.HostView.Controls.Add(panel);
    }
    internal override void RemoveEditor() {
        this.HostView.Controls.Remove(panel);
        base.RemoveEditor();
    }
    internal override void DisposeEditor() {
        ParentHost host = base.GetParentHost();
        // The job scope is created before base teardown runs; with no parent host, the panel is
        // still disposed, just without a scope.
        IUIJobScope scope = host != null ? host.CreateJobScope() : null;
        base.DisposeEditor();
        if (panel != null) {
            if (scope != null) {
                scope.Enter();
            }
            // The finally block makes sure Exit balances Enter even if disposing the panel throws.
            try {
                panel.Dispose();
            } finally {
                if (scope != null) {
                    scope.Exit();
                }
            }
            // Clearing the field makes a second DisposeEditor call skip the panel entirely.
            panel = null;
        }
    }
    internal override System.Threading.Tasks.Task ActivateAsync(GotoTarget target) {
        // Hides the panel, zeroes its bounds and clears the text and owned font before base
        // activation, so no stale text or position is shown.
        panel.Reset();
        // The base task is waited on synchronously, so the returned completed task means
        // activation has fully finished.
        TaskHelper.Wait(base.ActivateAsync(target));
        return TaskHelper.CompletedTask;
    }
    internal override System.Threading.Tasks.Task HandleKey(GotoTarget target, object sender, IKeyEventState keyState) {
        // Tab, line feed and carriage return are marked handled and are not passed to the base
        // handler; every other character goes to it and is waited on synchronously.
        switch (keyState.KeyChar()) {
        case '\t':
        case '\n':
        case '\r':
            keyState.SetHandled(true);
            break;
        default:
            TaskHelper.Wait(base.HandleKey(target, sender, keyState));
            break;
        }
        return TaskHelper.CompletedTask;
    }
    internal void ForwardMouseWheel(System.Windows.Forms.MouseEventArgs e) {
        // The panel and the text box both route wheel input here, so wheel input scrolls the
        // workbook view instead of the text box.
        this.View.HandleMouseWheel(e);
    }
    internal override void SetActiveCell(object sender, IEditorValue value) {
        // Returns early when the stored value already matches, so the edit state, text box and
        // formula bar are left untouched.
        if (!base.EditState().Value().IsSameAs(value)) {
            base.EditState().SetValue(value);
            // The value is read back after storing; the reference comparisons below then tell
            // whether the stored object is the one that was passed in.
            IEditorValue current = base.EditState().Value();
            // The text box is rewritten unless it sent the value and that exact object was stored,
            // so typing does not get its own text written back into the control.
            if (sender != this.LocalEditor || current != value) {
                this.LocalEditor.SetValue(current);
            }
            if (base.HasFormulaBar()) {
                // The same rule applies to the formula bar: it is updated unless it was the sender
                // and the stored object is the one it sent.
                if (!base.IsFromFormulaBar(sender) || current != value) {
                    base.FormulaBar().SetValue(current);
                }
            }
        }
    }
    internal override System.Threading.Tasks.Task DeactivateAsync(GotoTarget target) {
        TaskHelper.Wait(base.DeactivateAsync(target));
        // Runs after base deactivation: ShowEditor styles the text box from the cell, lays it out,
        // makes it visible and focuses it.
        panel.ShowEditor();
        if (base.HasFormulaBar()) {
            // The formula bar is synced with the edit state's value after the panel has been
            // shown.
            base.FormulaBar().SetValue(base.EditState().Value());
        }
        return TaskHelper.CompletedTask;
    }
    private IEditorState LocalEditor {
        get {
            // The text box itself implements IEditorState, so it serves directly as the local
            // editor.
            return panel.TextBox;
        }
    }
    /// <summary>
    /// Container control placed over the edited cell. The text box sits inside it at an offset,
    /// which may be negative, so the panel's bounds clip the text box to the visible cell area.
    /// </summary>
    internal class EditorPanel : System.Windows.Forms.Control {
        private InCellEditor editor;
        private InCellEditor.EditorPanel.EditorTextBox textBox;

        internal EditorPanel(InCellEditor owner) {
            editor = owner;
            // AllPaintingInWmPaint and UserPaint, together with DoubleBuffered below, make
            // painting double-buffered; ResizeRedraw repaints the whole control on each resize.
            this.SetStyle(System.Windows.Forms.ControlStyles.AllPaintingInWmPaint, true);
            this.SetStyle(System.Windows.Forms.ControlStyles.UserPaint, true);
            this.SetStyle(System.Windows.Forms.ControlStyles.ResizeRedraw, true);
            // Layout is suspended while the child is added, and ResumeLayout(false) does not force
            // an immediate layout pass.
            this.SuspendLayout();
            this.Cursor = System.Windows.Forms.Cursors.IBeam;
            this.DoubleBuffered = true;
            this.Margin = new System.Windows.Forms.Padding(0, 0, 0, 0);
            this.Padding = new System.Windows.Forms.Padding(0, 0, 0, 0);
            this.textBox = new InCellEditor.EditorPanel.EditorTextBox(this);
            this.textBox.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.textBox.Margin = new System.Windows.Forms.Padding(0, 0, 0, 0);
            this.textBox.Padding = new System.Windows.Forms.Padding(0, 0, 0, 0);
            // Multiline lets Height be set freely and lets wrapped text and inserted CRLF line
            // breaks show, which LayoutEditor's line counting relies on.
            this.textBox.Multiline = true;
            this.Controls.Add(this.textBox);
            this.ResumeLayout(false);
            // Calling Reset starts the panel hidden, with empty bounds and no text.
            this.Reset();
        }
        internal InCellEditor.EditorPanel.EditorTextBox TextBox {
            get {
                return this.textBox;
            }
        }
        protected override void Dispose(bool disposing) {
            // The text box is disposed only on an explicit dispose, and nulling it makes a
            // repeated call skip it.
            if (disposing && this.textBox != null) {
                this.textBox.Dispose();
                this.textBox = null;
            }
            base.Dispose(disposing);
        }
        internal void Reset() {
            // Hiding the panel first means a later LayoutEditor clears the bounds instead of
            // measuring, until ShowEditor makes it visible again.
            this.Visible = false;
            this.ClearBounds();
            this.textBox.ResetText();
        }
        /// <summary>
        /// Positions the panel and text box over the edited cell, clipped to the visible area. grow
        /// is true when called from a text change, so the panel keeps at least its previous left,
        /// top and right edges and does not jitter while typing.
        /// </summary>
        internal void LayoutEditor(bool grow) {
            // No layout happens outside an edit session.
            if (!((IEditorContext)this.Editor).IsEditing()) {
                return;
            }
            if (!this.Visible) {
                this.ClearBounds();
                return;
            }
            ((IEditorContext)this.Editor).BeginLayout();
            try {
                EditorBase.CellInfo cell = this.CellState;
                IEditorSession session = cell.Session();
                // The merge area is used so that a merged cell is edited over its whole extent.
                SpreadsheetGear.IRange range = cell.Range().MergeArea;
                // The format run for the merge area's top-left cell, in editing alignment, gives
                // the layout pass and the right and bottom limits used in clipping below.
                IFormatRun run = session.Layout().GetFormatRun(range.Row, range.Column, IAlignmentMode.Editing, true);
                ILayoutPass pass = run.LayoutPass();
                ICellRange cells = CellRangeFactory.FromRange(range);
                // If the top-left cell is not visible in the layout pass, the panel collapses to
                // empty bounds.
                if (!pass.IsVisible(cells.Row(), cells.Column(), cells.Row(), cells.Column(), ILayoutPass.HitTestMode.Cell)) {
                    this.ClearBounds();
                    return;
                }
                ColorRect bounds = pass.GetBounds(cells, true, ILayoutPass.HitTestMode.Cell);
                int left = bounds.Left();
                int top = bounds.Top();
                int right = bounds.Right();
                int bottom = bounds.Bottom();
                // A one-pixel margin is added to left and top at the end, so the grow branch
                // subtracts it from Location to recover the previous unadjusted edge, e.g.
                // Location.X 101 gives left 100.
                int marginX = 1;
                int marginY = 1;
                if (grow) {
                    // An empty size means no earlier layout produced bounds, so there is nothing
                    // to preserve.
                    if (!this.Size.IsEmpty) {
                        left = System.Math.Min(left, this.Location.X - marginX);
                        top = System.Math.Min(top, this.Location.Y - marginY);
                        right = System.Math.Max(right, this.Right);
                    }
                }
                SpreadsheetGear.HAlign hAlign;
                SpreadsheetGear.VAlign vAlign;
                bool wrapText;
                cell.GetAlignment(out hAlign, out vAlign, out wrapText);
                // While a formula is being entered, the text is always left-aligned, whatever the
                // cell format says.
                if (((IEditorContext)this.Editor).Input().IsEnteringFormula()) {
                    hAlign = SpreadsheetGear.HAlign.Left;
                }
                // With wrapping, text is clipped horizontally to the cell itself; without it, text
                // may spill across the pass's visible area. Both right and bottom are also capped
                // by the format run.
                int clipLeft = wrapText ? left : pass.Left();
                int clipTop = pass.Top();
                int clipRight = System.Math.Min(wrapText ? right : pass.Right(), run.Right());
                int clipBottom = System.Math.Min(pass.Bottom(), run.Bottom());
                // Intersects the cell rectangle with the clip rectangle before alignment is
                // computed.
                left = System.Math.Max(left, clipLeft);
                top = System.Math.Max(top, clipTop);
                right = System.Math.Min(right, clipRight);
                bottom = System.Math.Min(bottom, clipBottom);
                // The centre of the clipped cell, used later to keep centred overflow symmetric.
                int centerX = (left + right) / 2;
                int offsetX;
                int width;
                switch (hAlign) {
                // Centre alignment widens equally on both sides by the smaller free space.
                // Example: left 100, right 160, clipLeft 0, clipRight 400 gives space 100, clip 0
                // to 260, offsetX -100 and width 260.
                case SpreadsheetGear.HAlign.Center: {
                        int spaceLeft = left - clipLeft;
                        int spaceRight = clipRight - right;
                        int space = System.Math.Min(spaceLeft, spaceRight);
                        clipLeft = left - space;
                        clipRight = right + space;
                        offsetX = clipLeft - left;
                        width = clipRight - clipLeft;
                        this.textBox.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
                        break;
                    }
                case SpreadsheetGear.HAlign.Right:
                    // The text box extends left to the clip edge and is right-aligned at the
                    // cell's right edge. Example: left 100, right 160, clipLeft 0 gives offsetX
                    // -100 and width 160.
                    offsetX = clipLeft - left;
                    width = right - clipLeft;
                    this.textBox.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
                    break;
                default:
                    // Left alignment starts at the cell and may run right as far as clipRight.
                    offsetX = 0;
                    width = clipRight - left - offsetX;
                    this.textBox.TextAlign = System.Windows.Forms.HorizontalAlignment.Left;
                    break;
                }
                // Line height is the text box's PreferredHeight recorded by ApplyStyle, so style
                // must be applied before layout.
                int lineHeight = this.textBox.LineHeight;
                int offsetY;
                int height;
                switch (vAlign) {
                case SpreadsheetGear.VAlign.Center:
                    // Centres one line in the cell. Example: top 20, bottom 60, lineHeight 16
                    // gives offsetY 12; height always reaches down to clipBottom.
                    offsetY = (bottom - top - lineHeight) / 2;
                    height = clipBottom - top - offsetY;
                    break;
                case SpreadsheetGear.VAlign.Bottom:
                    // Places one line at the cell's bottom, less one pixel. Example: top 20,
                    // bottom 60, lineHeight 16 gives offsetY 23.
                    offsetY = bottom - top - lineHeight - 1;
                    height = clipBottom - top - offsetY;
                    break;
                default:
                    offsetY = 0;
                    height = clipBottom - top - offsetY;
                    break;
                }
                // The size is set before measuring because, with wrapping, the number of lines
                // depends on the width.
                this.textBox.Width = width;
                this.textBox.Height = height;
                // The line index of the last character plus one gives the line count, so
                // textHeight is the total height of the text.
                int lastLine = this.textBox.GetLineFromCharIndex(this.textBox.TextLength);
                int textWidth = this.textBox.PreferredSize.Width;
                int textHeight = (lastLine + 1) * lineHeight;
                if (wrapText) {
                    // Wrapped text that would pass the cell bottom is shifted up, but never above
                    // the cell top. Example: top 20, bottom 60, offsetY 23, textHeight 48 gives
                    // textBottom 91, then offsetY -8, clamped to 0.
                    int textBottom = top + offsetY + textHeight;
                    if (bottom < textBottom) {
                        offsetY -= textBottom - bottom;
                    }
                    offsetY = System.Math.Max(offsetY, 0);
                } else {
                    int textTop = top + offsetY;
                    // Without wrapping, a negative offsetY (e.g. bottom alignment with a line
                    // taller than the cell) extends the cells up to the row hit at the text's top.
                    // offsetY grows by the same shift so the text stays where it was on screen.
                    if (top > textTop) {
                        IRangeLocation location = pass.HitTest(left, textTop);
                        cells.SetFirstRow(location.Row());
                        ColorRect expanded = pass.GetBounds(cells, true, ILayoutPass.HitTestMode.Cell);
                        int shift = top - expanded.Top();
                        offsetY += shift;
                        top = expanded.Top();
                        bottom = expanded.Bottom();
                    }
                }
                int neededBottom = top + offsetY + textHeight;
                // When the text ends below the current bottom, the last row is extended to the row
                // containing the needed bottom.
                if (bottom < neededBottom) {
                    IRangeLocation location = pass.HitTest(left, neededBottom);
                    cells.SetLastRow(location.Row());
                    ColorRect expanded = pass.GetBounds(cells, true, ILayoutPass.HitTestMode.Cell);
                    top = expanded.Top();
                    bottom = expanded.Bottom();
                }
                if (!wrapText) {
                    switch (hAlign) {
                    case SpreadsheetGear.HAlign.Center: {
                            // Centred text that overflows either side widens the columns to cover
                            // both text ends, clamps them to the clip area, then keeps only the
                            // smaller side so the box stays centred on centerX.
                            int halfWidth = textWidth / 2;
                            int textLeft = centerX - halfWidth;
                            int textRight = centerX + halfWidth;
                            if (left > textLeft || right < textRight) {
                                IRangeLocation leftLocation = pass.HitTest(textLeft, top);
                                IRangeLocation rightLocation = pass.HitTest(textRight, top);
                                cells.SetFirstColumn(leftLocation.Column());
                                cells.SetLastColumn(rightLocation.Column());
                                ColorRect expanded = pass.GetBounds(cells, true, ILayoutPass.HitTestMode.Cell);
                                int expandedLeft = System.Math.Max(expanded.Left(), clipLeft);
                                int expandedRight = System.Math.Min(expanded.Right(), clipRight);
                                int spaceLeft = centerX - expandedLeft;
                                int spaceRight = expandedRight - centerX;
                                int space = System.Math.Min(spaceLeft, spaceRight);
                                left = centerX - space;
                                right = centerX + space;
                                offsetX = clipLeft - left;
                            }
                            break;
                        }
                    case SpreadsheetGear.HAlign.Right: {
                            int textLeft = right - textWidth;
                            // Right-aligned text that overflows extends the first column leftward
                            // to the column under the text's left end.
                            if (left > textLeft) {
                                cells.SetFirstColumn(pass.HitTest(textLeft, top).Column());
                                ColorRect expanded = pass.GetBounds(cells, true, ILayoutPass.HitTestMode.Cell);
                                left = expanded.Left();
                                right = expanded.Right();
                                offsetX = clipLeft - left;
                            }
                            break;
                        }
                    default: {
                            int textRight = left + textWidth;
                            // Left-aligned text that overflows extends the last column rightward;
                            // offsetX stays 0 because the left edge does not move.
                            if (right < textRight) {
                                IRangeLocation location = pass.HitTest(textRight, top);
                                cells.SetLastColumn(location.Column());
                                ColorRect expanded = pass.GetBounds(cells, true, ILayoutPass.HitTestMode.Cell);
                                left = expanded.Left();
                                right = expanded.Right();
                            }
                            break;
                        }
                    }
                }
                // The text box location is relative to the panel, so a negative offsetX places
                // part of it left of the panel, where the panel clips it.
                this.textBox.Location = new System.Drawing.Point(offsetX, offsetY);
                // Final bounds are clamped to the clip rectangle, with the one-pixel margin
                // applied to left and top only.
                left = System.Math.Max(left, clipLeft) + marginX;
                top = System.Math.Max(top, clipTop) + marginY;
                right = System.Math.Min(right, clipRight);
                bottom = System.Math.Min(bottom, clipBottom);
                this.SetBounds(left, top, right - left, bottom - top);
            } finally {
                ((IEditorContext)this.Editor).EndLayout();
            }
        }
        protected override void OnGotFocus(System.EventArgs e) {
            base.OnGotFocus(e);
            // Focus arriving at the panel is passed on to the text box.
            this.textBox.Focus();
        }
        protected override void OnMouseDown(System.Windows.Forms.MouseEventArgs e) {
            base.OnMouseDown(e);
            // A click on the panel around the text box focuses the panel, which then hands focus
            // to the text box.
            this.Focus();
        }
        protected override void OnMouseWheel(System.Windows.Forms.MouseEventArgs e) {
            this.Editor.ForwardMouseWheel(e);
        }
        internal void ShowEditor() {
            // Order matters: styling sets the font and line height, Visible must be true or
            // LayoutEditor would just clear the bounds, and the cleared bounds make the layout
            // start fresh.
            this.textBox.ApplyStyle();
            this.ClearBounds();
            this.Visible = true;
            this.LayoutEditor(false);
            this.textBox.Focus();
        }
        private InCellEditor Editor {
            get {
                return this.editor;
            }
        }
        private EditorBase.CellInfo CellState {
            get {
                return this.Editor.CurrentCell();
            }
        }
        private void ClearBounds() {
            // SetBounds is skipped when the bounds are already empty.
            if (!this.Bounds.IsEmpty) {
                this.SetBounds(0, 0, 0, 0);
            }
        }
        /// <summary>
        /// Plain-text implementation of the editor state: the rich-text members report false or
        /// null, FormatRange does nothing, and key and mouse events are handed to the editor
        /// context's input handler.
        /// </summary>
        internal class EditorTextBox : System.Windows.Forms.TextBox, IEditorState, IFocusable {
            private InCellEditor.EditorPanel panel;
            /// <summary>
            /// A clone owned by this box, disposed in ResetText; lineHeight is recorded in
            /// ApplyStyle.
            /// </summary>
            private System.Drawing.Font editorFont;
            private int lineHeight;

            internal EditorTextBox(InCellEditor.EditorPanel owner) {
                this.panel = owner;
            }
            internal int LineHeight {
                get {
                    return this.lineHeight;
                }
            }
            /// <summary>
            /// Hides the base ResetText. The control is switched to the default font before the
            /// owned clone is disposed, so it never refers to a disposed font.
            /// </summary>
            internal new void ResetText() {
                this.Text = "";
                this.ClearBounds();
                if (this.editorFont != null) {
                    this.Font = System.Drawing.SystemFonts.DefaultFont;
                    this.editorFont.Dispose();
                    this.editorFont = null;
                }
            }
            protected override bool IsInputKey(System.Windows.Forms.Keys keyData) {
                // Tab and Return count as input keys, so they reach this box's key handlers
                // instead of moving focus or triggering a dialog button.
                if (keyData == System.Windows.Forms.Keys.Tab) {
                    return true;
                }
                if (keyData == System.Windows.Forms.Keys.Return) {
                    return true;
                }
                return base.IsInputKey(keyData);
            }
            protected override void OnGotFocus(System.EventArgs e) {
                ((IEditorContext)this.Editor).NotifyFocus(IFocusReason.InCellEditor);
            }
            protected override void OnKeyDown(System.Windows.Forms.KeyEventArgs e) {
                // The key is converted to an editor key state, handled through the input
                // dispatcher, and the result is copied back onto e; base processing runs only if
                // no handler marked the key handled.
                KeyEventState keyState = PickerLayout.ToKeyState(e);
                var input = ((IEditorContext)this.Editor).Input();
                input.Dispatcher().Send(GotoTarget.ActionKind.KeyDown, new System.Action<GotoTarget>(target => TaskHelper.Wait(input.HandleKeyAsync(target, (object)this, keyState))));
                PickerLayout.ApplyKeyState(e, keyState);
                if (!e.Handled) {
                    base.OnKeyDown(e);
                }
            }
            protected override void OnKeyPress(System.Windows.Forms.KeyPressEventArgs e) {
                ((IEditorContext)this.Editor).Input().Post(GotoTarget.ActionKind.KeyPress, new System.Action<GotoTarget>(target => {
                    IKeyEventState keyState = PickerLayout.ToKeyState(e);
                    TaskHelper.Wait(((IEditorContext)this.Editor).Input().HandleKeyAsync(target, (object)this, keyState));
                    PickerLayout.ApplyKeyState(e, keyState);
                    if (!e.Handled) {
                        base.OnKeyPress(e);
                    }
                }));
            }
            protected override void OnKeyUp(System.Windows.Forms.KeyEventArgs e) {
                KeyEventState keyState = PickerLayout.ToKeyState(e);
                ((IEditorContext)this.Editor).Input().HandleKeyUp((object)this, keyState);
                PickerLayout.ApplyKeyState(e, keyState);
                if (!e.Handled) {
                    base.OnKeyUp(e);
                }
            }
            protected override void OnMouseDown(System.Windows.Forms.MouseEventArgs e) {
                // Base mouse-down handling runs first, and the editor's mouse-down handling is
                // posted afterwards.
                base.OnMouseDown(e);
                ((IEditorContext)this.Editor).Input().Post(GotoTarget.ActionKind.MouseDown, new System.Action<GotoTarget>(target => ((IEditorContext)this.Editor).HandleMouseDown(target, (object)this, PickerLayout.ToMouseState(e))));
            }
            protected override void OnMouseWheel(System.Windows.Forms.MouseEventArgs e) {
                this.Editor.ForwardMouseWheel(e);
            }
            protected override void OnTextChanged(System.EventArgs e) {
                base.OnTextChanged(e);
                // Outside an edit session, text changes are ignored. Otherwise the layout grows to
                // fit, and only then is the new value reported.
                if (((IEditorContext)this.Editor).IsEditing()) {
                    this.Panel.LayoutEditor(true);
                    ((IEditorContext)this.Editor).Input().HandleTextChanged((object)this, this.CurrentValue());
                }
            }
            internal void ApplyStyle() {
                // Colours come from the cell's fill and text colours, and the panel background
                // matches the box so the uncovered part of the panel blends in.
                this.ClearBounds();
                EditorBase.CellInfo cell = this.Panel.CellState;
                this.BackColor = SpreadsheetGear.Drawing.Color.GetDrawingColor(((IEditorContext.EditContext)cell).FillColor());
                this.Panel.BackColor = this.BackColor;
                this.ForeColor = SpreadsheetGear.Drawing.Color.GetDrawingColor(((IEditorContext.EditContext)cell).TextColor());
                FontFactory fontFactory = cell.FontSource() as FontFactory;
                try {
                    // The created font is cloned so the box owns its copy; the cell's font source
                    // is released in finally whether or not creation succeeds.
                    System.Drawing.Font font = fontFactory.CreateFont(((IEditorContext.EditContext)cell).FontKey());
                    this.editorFont = (System.Drawing.Font)font.Clone();
                    this.Font = this.editorFont;
                } finally {
                    cell.ReleaseFontSource();
                }
                // Recorded after the new font is set, so LayoutEditor measures lines with the
                // cell's font.
                this.lineHeight = this.PreferredHeight;
                this.SetValue(((IEditorContext.EditContext)cell).Value());
            }
            private InCellEditor Editor {
                get {
                    return this.Panel.Editor;
                }
            }
            private InCellEditor.EditorPanel Panel {
                get {
                    return this.panel;
                }
            }
            private IEditorValue CurrentValue() {
                // The cell's current value with its text replaced by the box's text.
                return ((IEditorContext.EditContext)this.Panel.CellState).Value().WithText(this.Text, false);
            }
            private void ClearBounds() {
                if (!this.Bounds.IsEmpty) {
                    this.SetBounds(0, 0, 0, 0);
                }
            }
            private void SetValue(IEditorValue value) {
                string text = ((ITextValue)value).GetText();
                this.Text = text;
                if (value.HasCaret()) {
                    int caret = value.CaretPosition();
                    // -1 means the end of the text. Example: text "abc" with caret -1 selects
                    // position 3 with zero length.
                    if (caret == -1) {
                        caret = text.Length;
                    }
                    this.Select(caret, 0);
                }
            }
            bool IFocusable.HasFocus {
                get {
                    // HasFocus includes focus held by a child, while IsFocused covers only the box
                    // itself.
                    return this.ContainsFocus;
                }
            }
            bool IFocusable.IsFocused {
                get {
                    return this.Focused;
                }
            }
            IFocusMode IFocusable.FocusMode {
                get {
                    // The focus mode is always TextBox; the setter ignores the value it is given.
                    return IFocusMode.TextBox;
                }
                set {
                }
            }
            void IFocusable.SetFocus() {
                this.Focus();
            }
            bool IEditorState.IsRichText {
                get {
                    return false;
                }
            }
            SpreadsheetGear.IFont IEditorState.SelectionFont {
                get {
                    return null;
                }
            }
            int IEditorState.SelectionLength {
                get {
                    return this.SelectionLength;
                }
            }
            int IEditorState.SelectionStart {
                get {
                    return this.SelectionStart;
                }
            }
            void IEditorState.InsertLineBreak() {
                // Replaces the selection with CRLF, which the multiline box shows as a new line,
                // counted in LayoutEditor's line count.
                this.SelectedText = "\r\n";
            }
            void IEditorState.FormatRange(int start, int length) {
            }
            void IEditorState.Cut() {
                this.Cut();
            }
            void IEditorState.Copy() {
                this.Copy();
            }
            void IEditorState.Paste() {
                base.Paste();
            }
            void IEditorState.MoveCaretToEnd() {
                // Places a zero-length selection after the last character.
                this.Select(this.Text.Length, 0);
            }
            void IEditorState.Select(int start, int length) {
                this.Select(start, length);
            }
            void IEditorState.SetValue(IEditorValue value) {
                this.SetValue(value);
            }
        }
    }
}
