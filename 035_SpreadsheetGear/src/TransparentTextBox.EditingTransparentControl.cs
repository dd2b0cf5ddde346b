/*
 * EditorController holds the shared logic that both editor controls delegate to. It renders a
 * cell's formatted text into its own control, reports user edits back to the workbook's edit
 * manager, and routes key, mouse, text-input and focus events to that manager. Each instance is
 * bound to one host and one control, and UsesRichEditor chooses whether the rich or the plain
 * formatting path runs. editState caches the last rendered or read-back element, so
 * RenderEditState reformats only when the element or the zoom changes. Updating blocks CommitText
 * while the controller itself writes text. Most workbook calls are guarded by HasWorkbook, and the
 * view lock is taken in try/finally.
 */
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using SpreadsheetGear.Windows.Controls;

internal partial class CellEditorHost
{
  internal class EditorController
  {
    internal EditorController(CellEditorHost host, Control control)
    {
      this.host = host;
      this.control = control;
      // Starting from an empty Element at zoom 100 means the first RenderEditState reformats
      // unless the element matches that empty one and the cell's zoom is 100.
      editState = new Element();
      SetZoomPercent(100);
    }

    internal bool IsReadOnly()
    {
      return false;
    }

    internal EditManager GetEditManager()
    {
      // Returns null with no workbook; IsMultiLine, Session, FocusIsElsewhere and GetDocumentModel
      // call this without their own check, so callers must have checked HasWorkbook first.
      if (!HasWorkbook())
        return null;
      return GetWorkbook().EditManager;
    }

    internal CellEditorHost GetHost()
    {
      return host;
    }

    internal Element GetEditState()
    {
      return editState;
    }

    internal Workbook2 GetDocumentModel()
    {
      // The as cast yields null when the edit manager's model is not a Workbook2.
      return GetEditManager().GetModel() as Workbook2;
    }

    internal bool HasWorkbook()
    {
      return GetWorkbook() != null;
    }

    internal bool IsMultiLine()
    {
      return GetEditManager().IsMultiLine();
    }

    internal int GetZoomPercent()
    {
      return zoomPercent;
    }

    internal void SetZoomPercent(int value)
    {
      zoomPercent = value;
    }

    internal WorkbookView GetWorkbook()
    {
      return GetHost().GetWorkbook();
    }

    internal void RenderEditState(SheetCell cell, Element element)
    {
      // Because && binds tighter than ||, the test reads: element differs from the cache, or (a
      // cell is given and its zoom differs). With the same element and a null cell nothing is
      // reformatted; with the same element and a cell at zoom 150 while the stored zoom is 100,
      // the text is reformatted.
      if (!GetEditState().IsSameAs(element) || cell != null && GetZoomPercent() != cell.GetZoom())
      {
        // A null cell is replaced by the sheet's active cell, read under the view lock.
        cell = ResolveCell(cell);
        CellText text = cell.GetText();
        FontState.Format format = element.GetFormat();
        ColorScheme.Entry colors = cell.GetColors(format);
        TextLayout.Options options = cell.GetLayoutOptions(format);
        SetZoomPercent(cell.GetZoom());
        // Writing text into the editor raises its change event, which calls CommitText; this flag
        // makes CommitText return, so the rendered text is not sent back as a user edit.
        Updating = true;
        if (UsesRichEditor)
          TextFormatHelper.Format(text, format, colors, options, false, RichEditor);
        else
          TextFormatHelper.Format(text, format, colors, options, false, PlainEditor);
        // The cache is updated only after formatting, so the next call compares against what is
        // now shown.
        GetEditState().CopyFrom(element);
        Updating = false;
      }

      // Read-only state and the selection are applied on every call, even when the text was not
      // reformatted.
      bool readOnly = element.IsReadOnly();
      if (UsesRichEditor)
        TextFormatHelper.SetReadOnly(RichEditor, readOnly);
      else
        TextFormatHelper.SetReadOnly(PlainEditor, readOnly);
      RestoreSelection(element);
    }

    internal void ApplyAlignment(Element element, TextAlignment alignment)
    {
      // Does nothing without a workbook or when the element is not valid.
      if (HasWorkbook() && element.IsValid())
      {
        if (UsesRichEditor)
        {
          RichCellEditor rich = RichEditor;
          TextFormatHelper.SetAlignment(rich, alignment);
          // Return is accepted only when the edit manager reports multi-line editing; the editors'
          // Ctrl+V handling may turn it on for a while.
          rich.AcceptsReturn = IsMultiLine();
        }
        else
        {
          PlainCellEditor plain = PlainEditor;
          TextFormatHelper.SetAlignment(plain, alignment);
          plain.AcceptsReturn = IsMultiLine();
        }
        RequestFocus(false);
        RestoreSelection(element);
      }
    }

    internal void CommitText(RoutedEventArgs e)
    {
      // Skips edits that arrive while nothing is being edited, and those caused by RenderEditState
      // while Updating is set.
      if (!HasWorkbook() || !IsEditing || Updating)
        return;

      AcquireLock();
      try
      {
        // BuildEditState replaces the cached edit state with the editor's current content, so a
        // later RenderEditState given that same element does not reformat over the user's typing.
        GetEditManager().UpdateText(Editor, BuildEditState());
        if (IsMultiLine())
        {
          // In multi-line editing the session is taken to be a shape session, and the shape gets a
          // TextChanged action naming this editor.
          SheetPresenterBase.ShapeSession session = Session as SheetPresenterBase.ShapeSession;
          GetWorkbook().FireShapeAction(session.GetShape(), ShapeActionType.TextChanged, Editor);
        }
      }
      finally
      {
        ReleaseLock();
      }
    }

    internal void NotifyFocusChanged()
    {
      if (HasWorkbook())
      {
        AcquireLock();
        try
        {
          // Tells the edit manager which kind of editor took focus, based on its multi-line flag
          // at that moment.
          GetEditManager().OnEditorFocused(IsMultiLine() ? EditFocusKind.MultiLine : EditFocusKind.SingleLine);
        }
        finally
        {
          ReleaseLock();
        }
      }
    }

    internal void HandleKeyDown(KeyEventArgs e)
    {
      if (HasWorkbook())
      {
        KeyEventState keyState = InputHelper.GetKeyState(e);
        // The edit manager's key handler runs inside a KeyDown batch, and its task is not awaited.
        // CompleteKeyState then runs on the event args, and the editors' OnKeyDown reads e.Handled
        // from them.
        GetEditManager().RunBatch(IViewContext.ViewBatch.KeyDown,
          context => AwaitExtensions.Forget(GetEditManager().HandleKeyDown(context, Editor, keyState)));
        InputHelper.CompleteKeyState(e, keyState);
      }
    }

    internal void HandleKeyUp(KeyEventArgs e)
    {
      if (HasWorkbook())
      {
        KeyEventState keyState = InputHelper.GetKeyState(e);
        GetEditManager().HandleKeyUp(Editor, keyState);
        InputHelper.CompleteKeyState(e, keyState);
      }
    }

    internal void HandleMouseDown(Cursor pointer)
    {
      if (HasWorkbook())
      {
        GetEditManager().RunBatch(IViewContext.ViewBatch.MouseDown,
          context => AwaitExtensions.Forget(GetEditManager().HandleMouseDown(context, Editor, pointer)));
      }
      // Focus is forced and the pointer marked handled even when there is no workbook.
      RequestFocus(true);
      pointer.SetHandled(true);
    }

    internal void HandleMouseWheel2(MouseWheelEventArgs e)
    {
      if (HasWorkbook())
        GetWorkbook().HandleMouseWheel(e);
    }

    internal void HandleSelectionChanged(RoutedEventArgs e)
    {
      // Unlike the other handlers this one has no HasWorkbook check.
      GetWorkbook().InvokeUIStateChangeSafe(UiStateChange.EditorSelection);
    }

    internal void HandleTextInput(TextCompositionEventArgs e)
    {
      if (HasWorkbook())
      {
        // Unlike key down, reading the text state, calling the edit manager and completing the
        // event args all happen inside the UI job.
        GetWorkbook().WithUIJob(IViewContext.ViewBatch.TextInput, context =>
        {
          TextInputState textState = InputHelper.GetTextState(e);
          AwaitExtensions.Forget(GetEditManager().HandleTextInput(context, Editor, textState));
          InputHelper.CompleteTextState(e, textState);
        });
      }
    }

    internal void RequestFocus(bool force)
    {
      // A forced request always focuses the editor; otherwise it needs a workbook and an edit
      // manager that does not report focus elsewhere. ApplyAlignment and IEventSource.Raise pass
      // false; mouse-down and the host's OnGotFocus pass true.
      if (force || HasWorkbook() && !FocusIsElsewhere)
        InputHelper.SetFocus(Editor);
    }

    private EditorSurface.Session Session
    {
      get
      {
        return GetEditManager().GetSession();
      }
    }

    private bool Updating
    {
      get
      {
        return updating;
      }
      set
      {
        updating = value;
      }
    }

    private bool IsEditing
    {
      get
      {
        return HasWorkbook() && GetEditManager().IsEditing();
      }
    }

    private bool FocusIsElsewhere
    {
      get
      {
        return GetEditManager().IsFocusElsewhere();
      }
    }

    private bool UsesRichEditor
    {
      get
      {
        // True only in the controller whose control is the host's rich editor instance.
        return Editor == GetHost().RichEditor;
      }
    }

    private IEditorTarget EditorTarget
    {
      get
      {
        return Editor as IEditorTarget;
      }
    }

    private Control Editor
    {
      get
      {
        return control;
      }
    }

    private RichCellEditor RichEditor
    {
      get
      {
        return GetHost().RichEditor;
      }
    }

    private PlainCellEditor PlainEditor
    {
      get
      {
        return GetHost().PlainEditor;
      }
    }

    /// <summary>
    /// Leaves a non-null cell unchanged; a null cell becomes the active cell, which the as cast
    /// turns into null if it is not a SheetCell.
    /// </summary>
    private SheetCell ResolveCell(SheetCell cell)
    {
      if (cell == null)
      {
        AcquireLock();
        try
        {
          cell = GetWorkbook().SheetPanel.GetActiveCell() as SheetCell;
        }
        finally
        {
          ReleaseLock();
        }
      }
      return cell;
    }

    /// <summary>
    /// Rich mode reads the formatted runs back into a fresh, initialized Element at the current
    /// zoom. Plain mode builds the element from the TextBox's plain text through the session's
    /// factory. Either way the result becomes the new cache.
    /// </summary>
    private Element BuildEditState()
    {
      if (UsesRichEditor)
      {
        editState = new Element();
        editState.Initialize();
        TextFormatHelper.ReadContent(editState, RichEditor, GetZoomPercent());
      }
      else
      {
        editState = Session.GetElementFactory().Create(PlainEditor.Text, false);
      }
      return editState;
    }

    private void AcquireLock()
    {
      GetHost().LockView();
    }

    private void ReleaseLock()
    {
      GetHost().UnlockView();
    }

    /// <summary>
    /// Acts only when the element carries a caret. A position of -1 moves the caret to the end; any
    /// other value collapses the selection there, so a caret of 3 gives Select(3, 0). Without a
    /// caret the selection is left as it is.
    /// </summary>
    private void RestoreSelection(Element element)
    {
      if (element.HasCaret())
      {
        int caret = element.GetCaretPosition();
        if (caret != -1)
        {
          EditorTarget.Select(caret, 0);
          return;
        }
        EditorTarget.MoveToEnd();
      }
    }

    private readonly CellEditorHost host;
    private readonly Control control;
    private Element editState;
    private int zoomPercent;
    private bool updating;
  }
}
