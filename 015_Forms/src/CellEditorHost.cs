/*
 * Provides the inline text editor for a cell. It is a WinForms control wrapping a borderless
 * multiline text box, and it is added to the host WorkbookView on Attach and removed on Detach.
 * ActivateAsync hides and clears it. DeactivateAsync loads the cell's colors, font and text, makes
 * it visible, and dispatches a layout pass that sizes the control and text box and sets the text
 * alignment. Once text is loaded, each edit is parsed and passed to the host's input target, and a
 * TextChanged shape action is raised. Key events go to the input target, and mouse-wheel events go
 * to the WorkbookView.
 */
using System;
using System.Collections.Generic;
using ms=System.Windows.Forms;
using System.Drawing;
using SpreadsheetGear;
using SpreadsheetGear.Windows.Forms;

/// <summary>
/// CellEditor instance used for inline cell editing.
/// </summary>
class CellEditorHost : CellEditorBase
{
  /// <summary>
  /// Created in the constructor, then disposed and set to null in Release, so no member that
  /// reaches it should be called after Release.
  /// </summary>
  CellEditorControl editorControl;

  internal CellEditorHost(IParentHost parentHost) : base(parentHost)
  {
    this.editorControl = new CellEditorControl(this);
  }

  internal WorkbookView GetWorkbookView()
  {
    // A direct cast, so it throws InvalidCastException if the base view control is not a
    // WorkbookView; GetHostView casts the host control the same way.
    return (WorkbookView)base.GetViewControl();
  }

  internal override IEditorState GetEditor()
  {
    // Returns the inner text box rather than the wrapping control, because the text box is what
    // implements IEditorState.
    return this.editorControl.GetEditBox();
  }

  internal WorkbookView GetHostView()
  {
    return (WorkbookView)base.GetHostControl();
  }

  internal override IEditMode GetShapeType()
  {
    return IEditMode.TextBox;
  }

  internal override void UpdateVisibility(bool subscribe)
  {
    // Visibility follows base.IsActive(); the property is written only when it differs, so an
    // unchanged state triggers no visibility change.
    if (this.editorControl.Visible != base.IsActive())
      this.editorControl.Visible = base.IsActive();
    // When subscribe is true, a layout pass is dispatched; SubscribeUpdates returns without effect
    // when the host is not attached.
    if (subscribe)
      this.editorControl.SubscribeUpdates();
  }

  internal override void Attach(IEditorContext.EditContext context)
  {
    // The base context is attached before the control joins the host view's Controls.
    base.Attach(context);
    this.GetHostView().Controls.Add(this.editorControl);
  }

  internal override void Detach()
  {
    // Detach runs in the reverse order of Attach: the control leaves the view before the base
    // context is detached.
    this.GetHostView().Controls.Remove(this.editorControl);
    base.Detach();
  }

  internal override void Release()
  {
    base.Release();
    // The null check lets Release run a second time without disposing the control twice.
    if (this.editorControl != null)
    {
      this.editorControl.Dispose();
      this.editorControl = null;
    }
  }

  /// <summary>
  /// The editor is hidden, given empty bounds and emptied of its text before the base activation
  /// runs; DeactivateAsync shows it again.
  /// </summary>
  internal override System.Threading.Tasks.Task ActivateAsync(GotoTarget target)
  {
    this.editorControl.Reset();
    TaskHelper.Wait(base.ActivateAsync(target));
    return TaskHelper.CompletedTask;
  }

  internal override void ComputeBounds(IFormatRun formatRun, RenderContext renderContext, out ColorRect cellBounds, out ColorRect textBounds)
  {
    // Only X and Y of both rectangles are passed through the coordinate map; Width and Height keep
    // their render-context values.
    CoordinateMap map = formatRun.GetCoordinateMap();
    cellBounds = renderContext.GetCellBounds();
    textBounds = renderContext.GetTextArea().GetBounds();
    cellBounds.X = map.MapX(cellBounds.X);
    cellBounds.Y = map.MapY(cellBounds.Y);
    textBounds.X = map.MapX(textBounds.X);
    textBounds.Y = map.MapY(textBounds.Y);
  }

  internal void ForwardMouseWheel(System.Windows.Forms.MouseEventArgs e)
  {
    // Wheel input from the editor is handed to the WorkbookView instead of being handled by the
    // editor.
    this.GetWorkbookView().HandleMouseWheel(e);
  }

  internal override System.Threading.Tasks.Task DeactivateAsync(GotoTarget target)
  {
    // The base task is passed to TaskHelper.Wait before Show runs, so the cell's format and text
    // are loaded only after the base deactivation step.
    TaskHelper.Wait(base.DeactivateAsync(target));
    this.editorControl.Show();
    return TaskHelper.CompletedTask;
  }

  internal override void HandleEvent(object sender, IEditorValue value)
  {
    // Events sent by this editor itself are ignored.
    if (base.IsOwnSender(sender))
      return;
    // The context value is written only when the value converter reports that the incoming value
    // does not already match it.
    if (!((IEditorContext.EditContext)base.GetContext()).GetValueConverter().Matches(value))
      ((IEditorContext.EditContext)base.GetContext()).SetValue(value);
  }

  internal class CellEditorControl : ms.Control
  {
    CellTextBox editBox;
    CellEditorHost host;

    internal CellEditorControl(CellEditorHost host)
    {
      this.host = host;
      // With DoubleBuffered set below, these WinForms styles let all painting happen in WM_PAINT
      // through a buffer, which reduces flicker.
      this.SetStyle(ms.ControlStyles.AllPaintingInWmPaint, true);
      this.SetStyle(ms.ControlStyles.UserPaint, true);
      this.SetStyle(ms.ControlStyles.ResizeRedraw, true);
      this.SuspendLayout();
      this.Cursor = ms.Cursors.IBeam;
      this.DoubleBuffered = true;
      this.Margin = new ms.Padding(0, 0, 0, 0);
      this.Padding = new ms.Padding(0, 0, 0, 0);
      this.editBox = new CellTextBox(this);
      this.editBox.BorderStyle = ms.BorderStyle.None;
      this.editBox.Margin = new ms.Padding(0, 0, 0, 0);
      this.editBox.Padding = new ms.Padding(0, 0, 0, 0);
      // Multiline is needed because a single-line TextBox fixes its own height; UpdateLayout must
      // be free to give the box any height from innerBounds.
      this.editBox.Multiline = true;
      this.Controls.Add(this.editBox);
      this.ResumeLayout(false);
      // The control starts hidden, with zero bounds and an empty text box, until Show loads a
      // cell.
      this.Reset();
    }

    internal CellTextBox GetEditBox()
    {
      return this.editBox;
    }

    /// <summary>
    /// The edit box is disposed and nulled only on an explicit dispose, and the null check makes a
    /// repeated Dispose harmless.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      if (disposing && this.editBox != null)
      {
        this.editBox.Dispose();
        this.editBox = null;
      }
      base.Dispose(disposing);
    }

    internal void Reset()
    {
      this.Visible = false;
      this.ClearBounds();
      this.editBox.ResetEditor();
    }

    internal void SubscribeUpdates()
    {
      // When attached, UpdateLayout is queued on the context's dispatcher under
      // ActionKind.UpdateLayout instead of being called directly.
      if (!((IEditorContext)this.GetHost()).IsAttached())
        return;
      ((IEditorContext.EditContext)this.GetContext()).GetDispatcher().RunAction(GotoTarget.ActionKind.UpdateLayout, this.UpdateLayout);
    }

    protected override void OnGotFocus(EventArgs e)
    {
      base.OnGotFocus(e);
      // Focus on the wrapper is passed to the text box, which receives keyboard input and tells
      // the host it has focus.
      this.editBox.Focus();
    }

    protected override void OnMouseDown(ms.MouseEventArgs e)
    {
      base.OnMouseDown(e);
      // A click on the wrapper area around the text box focuses the wrapper, and OnGotFocus then
      // moves focus to the text box.
      this.Focus();
    }

    protected override void OnMouseWheel(ms.MouseEventArgs e)
    {
      // base.OnMouseWheel is not called, so the control itself does nothing with the wheel.
      this.GetHost().ForwardMouseWheel(e);
    }

    /// <summary>
    /// Because of "new", this Show runs only when called through a CellEditorControl reference; a
    /// call through Control reaches Control.Show instead.
    /// </summary>
    internal new void Show()
    {
      this.editBox.LoadCellFormat();
      this.ClearBounds();
      // Visible is set before SubscribeUpdates because UpdateLayout passes Visible to
      // GetLayoutAsync and applies text alignment only while visible.
      this.Visible = true;
      this.SubscribeUpdates();
      this.editBox.Focus();
    }

    CellEditorHost GetHost()
    {
      return this.host;
    }

    CellEditorBase.CellContext GetContext()
    {
      return this.GetHost().GetContext();
    }

    void ClearBounds()
    {
      // Rectangle.IsEmpty is true only when X, Y, Width and Height are all zero, so bounds such as
      // 0,0,5,0 are still reset, while zero bounds cause no SetBounds call or resize.
      if (!this.Bounds.IsEmpty)
        this.SetBounds(0, 0, 0, 0);
    }

    void UpdateLayout(GotoTarget target)
    {
      // The layout task's result is taken here, so the layout is computed within this dispatched
      // action.
      IEditorValue layout = TaskHelper.GetResult<IEditorValue>(this.GetContext().GetLayoutAsync(target, this.Visible, true));
      ColorRect outerBounds = ((IBoundsSource)layout).GetOuterBounds();
      ColorRect innerBounds = layout.GetInnerBounds();
      HAlign align = ((ITextValue)layout).GetHAlign();
      ((ITextValue)layout).Release();
      // Bounds and alignment are read before the layout is released, and only those read values
      // are used from here on; innerBounds is applied to a child control, so WinForms positions it
      // within this control's client area.
      this.SetBounds(outerBounds.X, outerBounds.Y, outerBounds.Width, outerBounds.Height);
      this.editBox.SetBounds(innerBounds.X, innerBounds.Y, innerBounds.Width, innerBounds.Height);
      // HAlign values other than Left, Center and Right leave the current TextAlign unchanged, as
      // does a hidden control.
      if (this.Visible)
      {
        switch (align)
        {
          case HAlign.Left:
            this.editBox.TextAlign = ms.HorizontalAlignment.Left;
            break;
          case HAlign.Center:
            this.editBox.TextAlign = ms.HorizontalAlignment.Center;
            break;
          case HAlign.Right:
            this.editBox.TextAlign = ms.HorizontalAlignment.Right;
            break;
          default:
            break;
        }
      }
    }

    internal class CellTextBox : ms.TextBox, IEditorState, IFocusable
    {
      CellEditorControl owner;
      Font cellFont;
      /// <summary>
      /// False until LoadCellFormat has set the cell text, so text set while resetting or loading
      /// does not reach OnTextChanged's update path.
      /// </summary>
      bool textLoaded;

      internal CellTextBox(CellEditorControl owner)
      {
        this.owner = owner;
      }

      internal void ResetEditor()
      {
        this.textLoaded = false;
        this.Text = "";
        this.ClearBounds();
        if (this.cellFont != null)
        {
          // The default font is assigned before the cloned cell font is disposed, so the text box
          // never keeps a reference to a disposed Font.
          this.Font = System.Drawing.SystemFonts.DefaultFont;
          this.cellFont.Dispose();
          this.cellFont = null;
        }
      }

      protected override bool IsInputKey(ms.Keys keyData)
      {
        // Treating Tab as an input key makes it reach OnKeyDown instead of moving focus to the
        // next control.
        if (keyData == ms.Keys.Tab)
          return true;
        return base.IsInputKey(keyData);
      }

      protected override void OnGotFocus(EventArgs e)
      {
        base.OnGotFocus(e);
        ((IEditorContext)this.owner.GetHost()).OnFocus(IFocusReason.TextBox);
      }

      protected override void OnKeyDown(ms.KeyEventArgs e)
      {
        // The key is captured into a KeyEventState and handled by the input target inside a
        // KeyDown action, and its result is waited on before continuing.
        KeyEventState keyState = PickerLayout.GetKeyState(e);
        var inputTarget = ((IEditorContext)this.owner.GetHost()).GetInputTarget();
        inputTarget.RunAction(GotoTarget.ActionKind.KeyDown, (target) =>
        {
          TaskHelper.Wait(inputTarget.HandleKeyDownAsync(target, this, keyState));
        }
      );
        // The key state may have been changed by the handler; it is copied back into e, and base
        // handling runs only if nothing marked it handled.
        PickerLayout.ApplyKeyState(e, keyState);
        if (!e.Handled)
          base.OnKeyDown(e);
      }

      protected override void OnKeyUp(ms.KeyEventArgs e)
      {
        KeyEventState keyState = PickerLayout.GetKeyState(e);
        ((IEditorContext)this.owner.GetHost()).GetInputTarget().HandleKeyUp(this, keyState);
        PickerLayout.ApplyKeyState(e, keyState);
        if (!e.Handled)
          base.OnKeyUp(e);
      }

      protected override void OnMouseWheel(ms.MouseEventArgs e)
      {
        this.owner.GetHost().ForwardMouseWheel(e);
      }

      protected override void OnTextChanged(EventArgs e)
      {
        base.OnTextChanged(e);
        // Edits are forwarded only after LoadCellFormat has finished and while the host is
        // attached.
        if (!this.textLoaded)
          return;
        CellEditorHost host = this.owner.GetHost();
        if (!((IEditorContext)host).IsAttached())
          return;
        ((IEditorContext)host).BeginUpdate();
        // BeginUpdate and EndUpdate bracket the parsed value and the TextChanged shape action;
        // finally makes EndUpdate run even if either of them throws.
        try
        {
          ((IEditorContext)host).GetInputTarget().SetEditValue(this, this.ParseValue());
          CellEditorBase.CellContext context = this.owner.GetContext();
          host.GetHostView().FireShapeAction(context.GetShape(), ShapeActionType.TextChanged, this);
        }
        finally
        {
          ((IEditorContext)host).EndUpdate();
        }
      }

      internal void LoadCellFormat()
      {
        this.ClearBounds();
        CellEditorBase.CellContext context = this.owner.GetContext();
        this.BackColor = SpreadsheetGear.Drawing.Color.GetDrawingColor(((IEditorContext.EditContext)context).GetBackColor());
        // The wrapper takes the text box's back color, so any area it shows around the text box
        // matches the cell.
        this.owner.BackColor = this.BackColor;
        this.ForeColor = SpreadsheetGear.Drawing.Color.GetDrawingColor(((IEditorContext.EditContext)context).GetForeColor());
        FontFactory fontFactory = context.AcquireFontFactory() as FontFactory;
        try
        {
          Font font = fontFactory.GetFont(((IEditorContext.EditContext)context).GetFont());
          // The font is cloned so the text box holds its own Font, which ResetEditor later
          // disposes; the factory is released in finally whether or not GetFont succeeds.
          this.cellFont = (Font)font.Clone();
          this.Font = this.cellFont;
        }
        finally
        {
          context.ReleaseFontFactory();
        }
        string text = ((IEditorContext.EditContext)context).GetText();
        this.Text = text;
        // Places the caret after the last character with nothing selected.
        this.Select(text.Length, 0);
        // The flag is set only after Text is assigned, so loading the cell's text does not count
        // as an edit.
        this.textLoaded = true;
      }

      IEditorValue ParseValue()
      {
        // Text is parsed through the context's value converter with false as its second argument.
        return ((IEditorContext.EditContext)this.owner.GetContext()).GetValueConverter().Parse(this.Text, false);
      }

      void ClearBounds()
      {
        if (!this.Bounds.IsEmpty)
          this.SetBounds(0, 0, 0, 0);
      }

      bool IFocusable.HasFocusWithin()
      {
        return this.ContainsFocus;
      }

      bool IFocusable.IsFocused
      {
        get
        {
          return this.Focused;
        }
      }

      IFocusMode IFocusable.GetFocusMode()
      {
        // Focus is reported as native, and SetFocusMode ignores any requested mode.
        return IFocusMode.Native;
      }

      void IFocusable.SetFocusMode(IFocusMode mode)
      {
      }

      void IFocusable.TakeFocus()
      {
        this.Focus();
      }

      bool IEditorState.IsRichText()
      {
        // The box edits plain text only, so it has no rich font, and ApplyFormat and FormatRange
        // do nothing.
        return false;
      }

      SpreadsheetGear.IFont IEditorState.GetRichFont()
      {
        return null;
      }

      int IEditorState.SelectionLength
      {
        get
        {
          return this.SelectionLength;
        }
      }

      int IEditorState.SelectionStart
      {
        get
        {
          return this.SelectionStart;
        }
      }

      void IEditorState.ApplyFormat()
      {
      }

      void IEditorState.FormatRange(int start, int length)
      {
      }

      void IEditorState.Cut()
      {
        // Inside an explicit interface member, this.Cut() resolves to TextBoxBase.Cut rather than
        // to itself; Copy and Paste work the same way.
        this.Cut();
      }

      void IEditorState.Copy()
      {
        this.Copy();
      }

      void IEditorState.Paste()
      {
        this.Paste();
      }

      void IEditorState.MoveToEnd()
      {
        this.Select(this.Text.Length, 0);
      }

      void IEditorState.Select(int start, int length)
      {
        this.Select(start, length);
      }

      void IEditorState.SetValue(IEditorValue value)
      {
        // The value must be an ITextValue or the cast throws. Once text is loaded, this assignment
        // passes through OnTextChanged like typed input.
        this.Text = ((ITextValue)value).GetText();
      }
    }
  }
}
