/*
 * Hosts the in-cell text editors drawn over a workbook view. InitializeWorkbook builds a primary
 * canvas that holds a border rectangle and a secondary canvas, creates one plain editor and one
 * rich editor, and then empties the secondary canvas. ActivateEditor later picks the rich editor
 * for wrapped formats and the plain one otherwise, and places only that editor in the secondary
 * canvas. The choice is kept in currentEditor, which IsRichMode, ApplyTextToEditor, SetEditorFocus
 * and click handling all read. The editors' controllers reach the workbook view and the view lock
 * through this host.
 */
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using System.Windows.Shapes;
using SpreadsheetGear.Windows.Controls;

internal partial class CellEditorHost : ContentControl
{
  internal Canvas GetPrimaryCanvas()
  {
    return primaryCanvas;
  }

  internal void SetPrimaryCanvas(Canvas value)
  {
    primaryCanvas = value;
  }

  internal Canvas GetSecondaryCanvas()
  {
    return secondaryCanvas;
  }

  internal void SetSecondaryCanvas(Canvas value)
  {
    secondaryCanvas = value;
  }

  internal Rectangle GetBorderRectangle()
  {
    return borderRectangle;
  }

  internal void SetBorderRectangle(Rectangle value)
  {
    borderRectangle = value;
  }

  internal Control GetCurrentEditor()
  {
    return currentEditor;
  }

  internal void SetCurrentEditor(Control value)
  {
    currentEditor = value;
  }

  /// <summary>
  /// True only when the active editor is the rich instance; before ActivateEditor first runs,
  /// currentEditor is null, so every caller treats the host as being in plain mode.
  /// </summary>
  internal bool IsRichMode()
  {
    return GetCurrentEditor() == RichEditor;
  }

  internal WorkbookView GetWorkbook()
  {
    return workbookView;
  }

  internal void SetWorkbook(WorkbookView value)
  {
    workbookView = value;
  }

  protected override void OnGotFocus(RoutedEventArgs e)
  {
    base.OnGotFocus(e);
    // Passing true makes the controller set focus on the active editor even when the edit manager
    // reports focus elsewhere, or when there is no workbook.
    SetEditorFocus(true);
  }

  protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
  {
    base.OnMouseLeftButtonDown(e);
    Cursor pointer = InputHelper.GetCursor(e, this, PointerKind.MouseLeft);
    OnLeftButtonDown(e, pointer);
    InputHelper.CompletePointer(e, pointer);
  }

  /// <summary>
  /// Handles only clicks whose source is one of the host's own parts (canvases, border, the host
  /// itself), because IsEditorEvent also matches the editor and that case is excluded here; the
  /// editor handles clicks on itself.
  /// </summary>
  private void OnLeftButtonDown(MouseButtonEventArgs e, Cursor pointer)
  {
    if (IsEditorEvent(e) && e.OriginalSource != GetCurrentEditor())
    {
      // If we're clicking on the area outside of the current editor, position the cursor
      // either at the beginning of the editor or the end depending on where we clicked.
      Point pt = e.GetPosition(GetCurrentEditor());
      // The position is relative to the editor's top-left corner, so only a click to the right of
      // and below that corner counts as past the text. For example, (-3, 10) to the left of the
      // editor puts the caret at the start, while (40, 5) puts it at the end.
      bool clickedAtEndOfText = pt.X > 0.0 && pt.Y > 0.0;

      if (IsRichMode())
      {
        if (clickedAtEndOfText)
          RichEditor.MoveCaretToEnd();
        else
          RichEditor.MoveCaretToStart();
        // After the caret moves, the controller forwards the pointer to the edit manager, forces
        // focus onto the editor and marks the pointer handled.
        RichEditor.GetController().HandleMouseDown(pointer);
      }
      else
      {
        if (clickedAtEndOfText)
          PlainEditor.MoveCaretToEnd();
        else
          PlainEditor.MoveCaretToStart();
        PlainEditor.GetController().HandleMouseDown(pointer);
      }
    }
  }

  /// <summary>
  /// Updates only the active editor. RenderEditState runs first so that the text, the cached edit
  /// state and the selection are in place before ApplyAlignment sets alignment and AcceptsReturn
  /// and restores the selection again.
  /// </summary>
  internal void ApplyTextToEditor(SheetCell cell, Element element, TextAlignment textAlign)
  {
    if (IsRichMode())
    {
      RichCellEditor rich = RichEditor;
      rich.GetController().RenderEditState(cell, element);
      rich.GetController().ApplyAlignment(element, textAlign);
    }
    else
    {
      PlainCellEditor plain = PlainEditor;
      plain.GetController().RenderEditState(cell, element);
      plain.GetController().ApplyAlignment(element, textAlign);
    }
  }

  internal Control ActivateEditor(Element element)
  {
    // Show the correct editor visually and in logical/visual tree
    if (element.GetFormat().IsWrapped())
      SetCurrentEditor(RichEditor);
    else
      SetCurrentEditor(PlainEditor);

    // Remove the old editor's visual if it doesn't match
    UIElementCollection children = GetSecondaryCanvas().Children;
    // After this step the secondary canvas holds at most the one active editor, so the tree is
    // rebuilt only when the mode changes; repeated calls with the same wrap setting leave it
    // untouched.
    if (children.Count == 0 || children[0] != GetCurrentEditor())
    {
      children.Clear();
      children.Add(GetCurrentEditor());
    }
    return GetCurrentEditor();
  }

  /// <summary>
  /// Must run before the other members are used, because every canvas, rectangle and editor field
  /// is created here; until then those fields are null.
  /// </summary>
  internal void InitializeWorkbook(WorkbookView wbv)
  {
    SetWorkbook(wbv);
    SetPrimaryCanvas(new Canvas());
    SetSecondaryCanvas(new Canvas());
    SetBorderRectangle(new Rectangle());
    PlainEditor = new PlainCellEditor(this);
    RichEditor = new RichCellEditor(this);

    Background = null;
    Cursor = Cursors.IBeam;
    Foreground = GetWorkbook().WindowTextBrush;

    GetPrimaryCanvas().Background = null;
    GetPrimaryCanvas().HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
    GetPrimaryCanvas().VerticalAlignment = System.Windows.VerticalAlignment.Top;
    GetPrimaryCanvas().Children.Add(GetBorderRectangle());
    GetPrimaryCanvas().Children.Add(GetSecondaryCanvas());

    GetSecondaryCanvas().Background = null;
    GetSecondaryCanvas().HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
    GetSecondaryCanvas().VerticalAlignment = System.Windows.VerticalAlignment.Top;

    GetBorderRectangle().HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
    GetBorderRectangle().VerticalAlignment = System.Windows.VerticalAlignment.Top;

    PlainEditor.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
    PlainEditor.VerticalAlignment = System.Windows.VerticalAlignment.Top;

    RichEditor.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
    RichEditor.VerticalAlignment = System.Windows.VerticalAlignment.Top;

    // Resulting tree: host, then the primary canvas, then the border rectangle and the secondary
    // canvas, which later holds the active editor.
    Content = GetPrimaryCanvas();

    GetSecondaryCanvas().Children.Add(PlainEditor);
    GetSecondaryCanvas().Children.Add(RichEditor);

    // Note the we need to work around a Silverlight bug where a RichTextBox will cause an infinite
    // loop if its parent element does not have an assigned Size.  This workaround calls Arrange
    // which ensures that the layout root is sized to (0, 0) even if all children are collapsed,
    Arrange(new Rect());
    // Leaves the secondary canvas empty, so the first ActivateEditor call sees a count of zero and
    // adds the chosen editor.
    GetSecondaryCanvas().Children.Clear();
  }

  /// <summary>
  /// True when the event came from the host, either canvas, the border rectangle or the active
  /// editor; a click on the inactive editor, which is not in the tree, does not match.
  /// </summary>
  internal bool IsEditorEvent(RoutedEventArgs e)
  {
    object originalSource = e.OriginalSource;
    return originalSource == this || originalSource == GetPrimaryCanvas() || originalSource == GetSecondaryCanvas() ||
           originalSource == GetBorderRectangle() || originalSource == GetCurrentEditor();
  }

  internal void SetEditorFocus(bool force)
  {
    if (IsRichMode())
      RichEditor.GetController().RequestFocus(force);
    else
      PlainEditor.GetController().RequestFocus(force);
  }

  private RichCellEditor RichEditor
  {
    get
    {
      return richEditor;
    }
    set
    {
      richEditor = value;
    }
  }

  private PlainCellEditor PlainEditor
  {
    get
    {
      return plainEditor;
    }
    set
    {
      plainEditor = value;
    }
  }

  /// <summary>
  /// LockView and UnlockView are called by the controllers as a pair, inside try/finally blocks,
  /// around work on the edit manager and the sheet panel.
  /// </summary>
  private void LockView()
  {
    GetWorkbook().GetLock();
  }

  private void UnlockView()
  {
    GetWorkbook().ReleaseLock();
  }

  private Canvas primaryCanvas;
  private Canvas secondaryCanvas;
  private Rectangle borderRectangle;
  /// <summary>
  /// After ActivateEditor this refers to the same object as either richEditor or plainEditor;
  /// IsRichMode and IsEditorEvent compare against it by reference.
  /// </summary>
  private Control currentEditor;
  private WorkbookView workbookView;
  private RichCellEditor richEditor;
  private PlainCellEditor plainEditor;
}
