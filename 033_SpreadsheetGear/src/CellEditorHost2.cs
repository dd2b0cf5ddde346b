/*
 * Hosts an in-cell text editor on a WorkbookView through three nested objects: CellEditorHost2
 * owns an EditorContainer control, which owns a borderless EditorTextBox. Activate shows the
 * container, loads colors, font and text from the cell's format info into the text box, and posts
 * a layout operation that sizes both controls; Deactivate hides the container, zeroes its bounds
 * and clears the text. Key presses pass through the host's dispatcher before the TextBox's own
 * handling, user edits are parsed into a CellEditValue and reported to the dispatcher and the
 * view, and mouse wheel input goes to the view. The trackChanges flag keeps text the code assigns
 * itself from being reported as an edit.
 */
using System;
using System.Windows.Forms;
using SpreadsheetGear;
using SpreadsheetGear.Windows.Forms;

class CellEditorHost2 : EditorHostBase {
    /// <summary>
    /// Created in the constructor and nulled only by DisposeEditor; the other members use it
    /// without a null check, so they require that the editor has not been disposed.
    /// </summary>
    EditorContainer container;
    internal CellEditorHost2(IActionDispatcher dispatcher) : base(dispatcher) {
        container = new EditorContainer(this);
    }
    /// <summary>
    /// Both accessors cast to WorkbookView, so a host attached to any other owner or host control
    /// throws InvalidCastException here.
    /// </summary>
    internal WorkbookView GetWorkbookView() { return (WorkbookView)this.GetOwner(); }
    internal override ITextEditor GetTextEditor() { return container.GetTextBox(); }
    internal WorkbookView GetViewControl() { return (WorkbookView)this.GetHostControl(); }
    internal override EditorKind GetEditorKind() { return EditorKind.TextBox; }
    /// <summary>
    /// Visible follows ShouldShow() and is assigned only when it differs. A bounds request does
    /// nothing while the host is inactive.
    /// </summary>
    internal override void SetVisible(bool updateBounds) {
        if (container.Visible != ShouldShow()) {
            container.Visible = ShouldShow();
        }
        if (updateBounds) {
            container.RequestBoundsUpdate();
        }
    }
    /// <summary>
    /// The base registration runs first and the container joins the view's controls after it;
    /// RemoveEditorControl undoes the two steps in reverse order.
    /// </summary>
    internal override void AddEditorControl(HostContext hostContext) {
        base.AddEditorControl(hostContext);
        GetViewControl().Controls.Add(container);
    }
    internal override void RemoveEditorControl() {
        GetViewControl().Controls.Remove(container);
        base.RemoveEditorControl();
    }
    /// <summary>
    /// Nulling the container after disposing it lets a second call do nothing.
    /// </summary>
    internal override void DisposeEditor() {
        base.DisposeEditor();
        if (container != null) {
            container.Dispose();
            container = null;
        }
    }
    /// <summary>
    /// ResetEditor clears the text with change tracking switched off, so deactivating is not
    /// reported to the dispatcher as an edit.
    /// </summary>
    internal override ActionResult Deactivate(Context context) {
        container.ResetEditor();
        return ActionHelper.Done;
    }
    /// <summary>
    /// Only the X and Y of the outer and text-area ranges go through the coordinate mapper; their
    /// widths and heights are left as the edit context gave them.
    /// </summary>
    internal override void ComputeBounds(SelectionContext selection, EditContext edit, out CellRange outerBounds, out CellRange textBounds) {
        CoordinateMapper mapper = selection.GetCoordinateMapper();
        outerBounds = edit.GetBounds();
        textBounds = edit.GetTextArea().GetBounds();
        outerBounds.SetX(mapper.MapX(outerBounds.GetX()));
        outerBounds.SetY(mapper.MapY(outerBounds.GetY()));
        textBounds.SetX(mapper.MapX(textBounds.GetX()));
        textBounds.SetY(mapper.MapY(textBounds.GetY()));
    }
    internal void ForwardMouseWheel(MouseEventArgs e) {
        GetWorkbookView().HandleMouseWheel(e);
    }
    /// <summary>
    /// The base activation must succeed (Verify) before the container is shown, loaded and focused.
    /// </summary>
    internal override ActionResult Activate(Context context) {
        ActionHelper.Verify(base.Activate(context));
        container.ShowEditor();
        return ActionHelper.Done;
    }
    /// <summary>
    /// Values sent by this host are ignored, and a value the model already holds is not applied
    /// again, so routing an edit back here does not loop.
    /// </summary>
    internal override void RouteAction(object sender, CellEditValue value) {
        if (base.IsOwnSender(sender)) { return; }
        if (!GetFormatInfo().GetValueModel().IsCurrent(value)) {
            GetFormatInfo().ApplyValue(value);
        }
    }
    /// <summary>
    /// The container takes the cell's outer bounds and paints its background in the text box's back
    /// color, while the child text box fills only the inner text area.
    /// </summary>
    internal class EditorContainer : Control {
        EditorTextBox textBox;
        CellEditorHost2 host;
        internal EditorContainer(CellEditorHost2 owner) {
            host = owner;
            SetStyle(ControlStyles.AllPaintingInWmPaint, true);
            SetStyle(ControlStyles.UserPaint, true);
            SetStyle(ControlStyles.ResizeRedraw, true);
            SuspendLayout();
            Cursor = Cursors.IBeam;
            DoubleBuffered = true;
            Margin = new Padding(0, 0, 0, 0);
            Padding = new Padding(0, 0, 0, 0);
            textBox = new EditorTextBox(this);
            textBox.BorderStyle = BorderStyle.None;
            textBox.Margin = new Padding(0, 0, 0, 0);
            textBox.Padding = new Padding(0, 0, 0, 0);
            // A multiline WinForms TextBox accepts any height, so the text box can be sized to the
            // inner area instead of the height its font dictates.
            textBox.Multiline = true;
            Controls.Add(textBox);
            ResumeLayout(false);
            // The container starts hidden, with zero bounds and empty text, until ShowEditor runs.
            ResetEditor();
        }
        internal EditorTextBox GetTextBox() { return textBox; }
        protected override void Dispose(bool disposing) {
            if (disposing && textBox != null) {
                textBox.Dispose();
                textBox = null;
            }
            base.Dispose(disposing);
        }
        /// <summary>
        /// textBox.ResetText resolves to EditorTextBox's own `new` method, which turns tracking off
        /// and restores the default font, not Control.ResetText.
        /// </summary>
        internal void ResetEditor() {
            Visible = false;
            ClearBounds();
            textBox.ResetText();
        }
        /// <summary>
        /// Sizing is posted to the scheduler as a Layout operation rather than run at once; while
        /// the host is inactive no request is posted.
        /// </summary>
        internal void RequestBoundsUpdate() {
            if (!GetHost().IsActive()) { return; }
            GetFormatInfo().GetScheduler().Post(Context.OperationKind.Layout, UpdateBounds);
        }
        /// <summary>
        /// The container itself never keeps focus; it hands it to the text box so typing reaches
        /// the editor.
        /// </summary>
        protected override void OnGotFocus(EventArgs e) {
            base.OnGotFocus(e);
            textBox.Focus();
        }
        protected override void OnMouseDown(MouseEventArgs e) {
            base.OnMouseDown(e);

            // Focus the text box manually since we don't have the CanSelect WindowStyle set.
            Focus();
        }
        /// <summary>
        /// Wheel input is not passed to the base class; the view scrolls instead.
        /// </summary>
        protected override void OnMouseWheel(MouseEventArgs e) {
            GetHost().ForwardMouseWheel(e);
        }
        /// <summary>
        /// Reset loads the cell before the container becomes visible, and bounds are zeroed so a
        /// stale size is not shown. The bounds request follows Visible = true because UpdateBounds
        /// passes Visible on and applies alignment only when visible.
        /// </summary>
        internal void ShowEditor() {
            textBox.Reset();
            ClearBounds();
            Visible = true;
            RequestBoundsUpdate();
            textBox.Focus();
        }
        CellEditorHost2 GetHost() { return host; }
        CellFormatInfo GetFormatInfo() { return GetHost().GetFormatInfo(); }
        void ClearBounds() {
            if (!Bounds.IsEmpty) {
                SetBounds(0, 0, 0, 0);
            }
        }
        /// <summary>
        /// Outer bounds position the container; inner bounds position the text box, which as a
        /// child control is placed in the container's coordinates. An HAlign other than Left,
        /// Center or Right leaves TextAlign unchanged.
        /// </summary>
        void UpdateBounds(Context context) {
            CellEditValue value = ActionHelper.Verify<CellEditValue>(GetFormatInfo().ComputeEditValue(context, Visible, true));
            CellRange outer = value.GetOuterBounds();
            CellRange inner = value.GetInnerBounds();
            HAlign alignment = value.GetHorizontalAlignment();
            value.GetVerticalAlignment();
            SetBounds(outer.GetX(), outer.GetY(), outer.GetWidth(), outer.GetHeight());
            textBox.SetBounds(inner.GetX(), inner.GetY(), inner.GetWidth(), inner.GetHeight());
            if (Visible) {
                switch (alignment) {
                    case HAlign.Left: textBox.TextAlign = HorizontalAlignment.Left; break;
                    case HAlign.Center: textBox.TextAlign = HorizontalAlignment.Center; break;
                    case HAlign.Right: textBox.TextAlign = HorizontalAlignment.Right; break;
                }
            }
        }
        /// <summary>
        /// font holds a clone owned by this text box; trackChanges is true only between Reset and
        /// the next ResetText, the span in which text changes count as user edits.
        /// </summary>
        internal class EditorTextBox : TextBox, ITextEditor, IControlState {
            EditorContainer container;
            System.Drawing.Font font;
            bool trackChanges;
            internal EditorTextBox(EditorContainer owner) { container = owner; }
            /// <summary>
            /// Font is switched back to the default before the owned clone is disposed, so the
            /// control never refers to a disposed font. Calls through a Control reference reach the
            /// base ResetText instead.
            /// </summary>
            internal new void ResetText() {
                trackChanges = false;
                Text = "";
                ClearBounds();
                if (font != null) {
                    Font = System.Drawing.SystemFonts.DefaultFont;
                    font.Dispose();
                    font = null;
                }
            }
            /// <summary>
            /// Claiming Tab as an input key sends it to OnKeyDown and the dispatcher instead of
            /// moving focus to the next control.
            /// </summary>
            protected override bool IsInputKey(Keys keyData) {
                if (keyData == Keys.Tab) { return true; }
                return base.IsInputKey(keyData);
            }
            protected override void OnGotFocus(EventArgs e) {
                base.OnGotFocus(e);
                container.GetHost().NotifyFocus(FocusReason.Editor);
            }
            /// <summary>
            /// The dispatcher handles the key inside a KeyDown operation, its result is copied back
            /// into e, and the TextBox default runs only if the key was left unhandled. Key-up goes
            /// to the dispatcher directly, without Run.
            /// </summary>
            protected override void OnKeyDown(KeyEventArgs e) {
                KeyInfo keyInfo = ContextMenuHelper.ToKeyInfo(e);
                var dispatcher = container.GetHost().GetDispatcher();
                dispatcher.Run(Context.OperationKind.KeyDown, context => ActionHelper.Verify(dispatcher.HandleKeyDown(context, this, keyInfo)));
                ContextMenuHelper.ApplyKeyInfo(e, keyInfo);
                if (e.Handled == false) {
                    base.OnKeyDown(e);
                }
            }
            protected override void OnKeyUp(KeyEventArgs e) {
                KeyInfo keyInfo = ContextMenuHelper.ToKeyInfo(e);
                container.GetHost().GetDispatcher().HandleKeyUp(this, keyInfo);
                ContextMenuHelper.ApplyKeyInfo(e, keyInfo);
                if (e.Handled == false) {
                    base.OnKeyUp(e);
                }
            }
            protected override void OnMouseWheel(MouseEventArgs e) {
                container.GetHost().ForwardMouseWheel(e);
            }
            /// <summary>
            /// Edits are reported only while tracking and while the host is active; EndUpdate sits
            /// in finally so it pairs with BeginUpdate even when a handler throws.
            /// </summary>
            protected override void OnTextChanged(EventArgs e) {
                base.OnTextChanged(e);
                if (trackChanges) {
                    CellEditorHost2 host = container.GetHost();
                    if (host.IsActive()) {
                        host.BeginUpdate();
                        try {
                            host.GetDispatcher().HandleTextChanged(this, ParseValue());
                            CellFormatInfo format = container.GetFormatInfo();
                            host.GetViewControl().FireShapeAction(format.GetShape(), ShapeActionType.TextChanged, this);
                        } finally {
                            host.EndUpdate();
                        }
                    }
                }
            }
            /// <summary>
            /// The provider is released in finally even if CreateFont throws. Text is assigned
            /// before tracking starts so loading it is not reported, then the caret goes to the
            /// end: for "abc", Select(3, 0).
            /// </summary>
            internal void Reset() {
                ClearBounds();
                CellFormatInfo format = container.GetFormatInfo();
                BackColor = SpreadsheetGear.Drawing.Color.GetDrawingColor(format.GetBackColor());
                container.BackColor = BackColor;
                ForeColor = SpreadsheetGear.Drawing.Color.GetDrawingColor(format.GetForeColor());
                FontProvider provider = format.GetFontProvider() as FontProvider;
                string text;
                try {
                    System.Drawing.Font created = provider.CreateFont(format.GetFont());
                    font = (System.Drawing.Font) created.Clone();
                    Font = font;
                } finally {
                    format.ReleaseFontProvider();
                }
                text = format.GetText();
                Text = text;
                Select(text.Length, 0);
                trackChanges = true;
            }
            CellEditValue ParseValue() { return container.GetFormatInfo().GetValueModel().Parse(Text, false); }
            void ClearBounds() {
                if (!Bounds.IsEmpty) { SetBounds(0, 0, 0, 0); }
            }
            /// <summary>
            /// Busy means focus is on this control or a child, ready means this control itself is
            /// focused; Reset only refocuses, and several ITextEditor members below are no-ops or
            /// return constants.
            /// </summary>
            bool IControlState.IsBusy() { return ContainsFocus; }
            bool IControlState.IsReady() { return Focused; }
            EditMode IControlState.ResetText() { return EditMode.Edit; }
            void IControlState.SetEditMode(EditMode mode) { }
            void IControlState.Reset() { Focus(); }
            bool ITextEditor.GetPreferredHeight() { return false; }
            SpreadsheetGear.IFont ITextEditor.ClearText() { return null; }
            int ITextEditor.SelectionLength { get { return SelectionLength; } }
            int ITextEditor.SelectionStart { get { return SelectionStart; } }
            void ITextEditor.ApplyStyle() { }
            void ITextEditor.FormatRange(int start, int length) { }
            void ITextEditor.Cut() { this.Cut(); }
            void ITextEditor.Copy() { this.Copy(); }
            void ITextEditor.Paste() { this.Paste(); }
            void ITextEditor.MoveToEnd() { this.Select(this.Text.Length, 0); }
            void ITextEditor.Select(int start, int length) { this.Select(start, length); }
            void ITextEditor.SetValue(CellEditValue value) { this.Text = value.GetText(); }
        }
    }
}
