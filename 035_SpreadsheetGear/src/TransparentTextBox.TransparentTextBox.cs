/*
 * PlainCellEditor is the non-wrapping editor: a borderless, transparent TextBox that sends its
 * events to an EditorController the same way the rich editor does, with the same Ctrl+V
 * AcceptsReturn handling. Caret and selection positions are plain TextBox character indices. Font
 * getters read from the whole TextBox, while font and color setters act on the host's rich editor.
 * CurrentFont loads the cached edit state into the rich editor, copies the selection there and
 * returns its font, and the setter writes the change to it. UpdateFontRunFromCurrentFont then
 * calls ActivateEditor with the rich editor's edit state, which chooses the active editor from
 * that element's wrap setting.
 */
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using SpreadsheetGear;

internal partial class CellEditorHost
{
  internal class PlainCellEditor : TextBox, IEditorTarget, IEventSource, IFont, IColorable
  {
    internal PlainCellEditor(CellEditorHost host)
    {
      controller = new EditorController(host, this);
      this.Background = null;
      this.BorderThickness = new Thickness(0);
      this.HorizontalScrollBarVisibility = ScrollBarVisibility.Hidden;
      this.VerticalScrollBarVisibility = ScrollBarVisibility.Hidden;
      // Text does not wrap here, unlike the rich editor; ActivateEditor picks this editor only for
      // formats without wrapping.
      TextWrapping = TextWrapping.NoWrap;

      // Every text change, including text written by RenderEditState, reaches CommitText, which
      // ignores changes while Updating is set.
      TextChanged += new TextChangedEventHandler(OnTextChanged);
      SelectionChanged += new RoutedEventHandler(OnSelectionChanged);
    }

    protected override void OnKeyDown(KeyEventArgs e)
    {
      // Turn on AcceptsReturn for a Ctrl+V paste so that pasted line feeds are kept, and
      // remember that we've set it here so that it is turned off again when Ctrl goes up.
      if (isCtrlDown && e.Key == Key.V && !AcceptsReturn)
      {
        // acceptsReturnSet marks that the paste turned AcceptsReturn on; if AcceptsReturn was
        // already on, the flag stays false and key-up leaves it on.
        AcceptsReturn = acceptsReturnSet = true;
      }
      else if (e.Key == Key.Ctrl)
      {
        isCtrlDown = true;
      }

      // The base TextBox handles the key only when the edit manager has not marked it handled.
      GetController().HandleKeyDown(e);
      if (!e.Handled)
        base.OnKeyDown(e);
    }

    protected override void OnKeyUp(KeyEventArgs e)
    {
      if (e.Key == Key.Ctrl)
      {
        isCtrlDown = false;
        if (acceptsReturnSet)
        {
          // Only undoes an AcceptsReturn that the Ctrl+V branch turned on.
          AcceptsReturn = acceptsReturnSet = false;
        }
      }

      GetController().HandleKeyUp(e);

      if (!e.Handled)
        base.OnKeyUp(e);
    }

    protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
    {
      base.OnMouseLeftButtonDown(e);

      Cursor pointer = InputHelper.GetCursor(e, this, PointerKind.MouseLeft);
      GetController().HandleMouseDown(pointer);
      InputHelper.CompletePointer(e, pointer);
    }

    protected override void OnTextInput(TextCompositionEventArgs e)
    {
      GetController().HandleTextInput(e);

      if (!e.Handled)
        base.OnTextInput(e);
    }

    protected override void OnGotFocus(RoutedEventArgs e)
    {
      base.OnGotFocus(e);
      GetController().NotifyFocusChanged();
    }

    protected override void OnMouseWheel(MouseWheelEventArgs e)
    {
      GetController().HandleMouseWheel2(e);

      if (!e.Handled)
        base.OnMouseWheel(e);
    }

    private void OnSelectionChanged(object sender, RoutedEventArgs e)
    {
      GetController().HandleSelectionChanged(e);
    }

    private void OnTextChanged(object sender, TextChangedEventArgs e)
    {
      GetController().CommitText(e);
    }

    internal EditorController GetController()
    {
      return controller;
    }

    internal void MoveCaretToEnd()
    {
      // Collapses the selection after the last character; for the text "abc" this is Select(3, 0).
      Select(Text.Length, 0);
    }

    internal void MoveCaretToStart()
    {
      Select(0, 0);
    }

    private FontState CurrentSelectionContext
    {
      get
      {
        // A TextBox has a single format, so the font is read from the whole control at the current
        // zoom rather than from the selection.
        FontState context = new FontState();
        TextFormatHelper.ReadFont(context, this, GetController().GetZoomPercent());
        return context;
      }
    }

    private IFont CurrentFont
    {
      get
      {
        // Each read has side effects on the rich editor. Its content is re-rendered from this
        // controller's cached edit state, and its selection is set to this TextBox's selection
        // start and length, so the returned font acts on the same character range.
        CellEditorHost host = GetController().GetHost();
        Element cur = GetController().GetEditState();
        RichCellEditor tb = host.RichEditor;
        ((IEditorTarget)tb).ApplyText(cur);
        ((IEditorTarget)tb).Select(SelectionStart, SelectionLength);
        return ((IEditorTarget)tb).GetFont();
      }
    }

    private void UpdateFontRunFromCurrentFont()
    {
      CellEditorHost host = GetController().GetHost();
      // Uses the rich controller's edit state, not this controller's.
      Element cur = host.RichEditor.GetController().GetEditState();
      // ActivateEditor chooses the active editor from the element's wrap setting.
      host.ActivateEditor(cur);
    }

    bool IEventSource.IsSubscribed()
    {
      return InputHelper.IsSubscribed(this);
    }

    bool IEventSource.IsActive()
    {
      return InputHelper.IsActive(this);
    }

    FloatVector IEventSource.Handler()
    {
      // No handler vector is kept here either; Raise only requests focus without forcing it.
      return FloatVector.Zero;
    }

    void IEventSource.SetHandler(FloatVector value)
    {
    }

    void IEventSource.Raise()
    {
      GetController().RequestFocus(false);
    }

    bool IEditorTarget.IsReadOnly()
    {
      return GetController().IsReadOnly();
    }

    IFont IEditorTarget.GetFont()
    {
      return this;
    }

    int IEditorTarget.SelectionLength
    {
      get
      {
        return SelectionLength;
      }
    }

    int IEditorTarget.SelectionStart
    {
      get
      {
        return SelectionStart;
      }
    }

    void IEditorTarget.SelectNewlineCharacter()
    {
      // The selected text is replaced by "\n" and the caret lands one past the old start: a
      // selection starting at 4 with length 2 becomes a line break at 4, with the caret at 5.
      int selstart = SelectionStart;
      SelectedText = "\n";
      Select(selstart + 1, 0);
    }

    void IEditorTarget.ShowRange(int start, int length)
    {
    }

    void IEditorTarget.BeginUpdate()
    {
    }

    void IEditorTarget.EndUpdate()
    {
    }

    void IEditorTarget.Refresh()
    {
    }

    void IEditorTarget.MoveToEnd()
    {
      MoveCaretToEnd();
    }

    void IEditorTarget.Select(int start, int length)
    {
      // Start and length are TextBox character indices, with no run offset as in the rich editor.
      Select(start, length);
    }

    void IEditorTarget.ApplyText(Element element)
    {
      // A null cell makes RenderEditState use the sheet's active cell when it reformats.
      GetController().RenderEditState(null, element);
    }

    bool IFont.Bold
    {
      get
      {
        return CurrentSelectionContext.IsBold();
      }
      set
      {
        // The change is written to the matching selection in the rich editor, then the host
        // re-activates its editor from the rich editor's edit state; the italic, name, size,
        // strikethrough, underline and color setters follow the same two steps.
        CurrentFont.Bold = value;
        UpdateFontRunFromCurrentFont();
      }
    }

    bool IFont.BoldDefined
    {
      get
      {
        return true;
      }
    }

    SpreadsheetGear.Color IFont.Color
    {
      get
      {
        // Always Colors.Empty, and the setter ignores its value; color goes through IColorable.
        return SpreadsheetGear.Colors.Empty;
      }
      set
      {
        // Not supported/applicable.
      }
    }

    bool IFont.ColorDefined
    {
      get
      {
        return true;
      }
    }

    int IFont.ColorIndex
    {
      get
      {
        return 0;
      }
      set
      {
        // Not supported/applicable.
      }
    }

    bool IFont.Italic
    {
      get
      {
        return CurrentSelectionContext.IsItalic();
      }
      set
      {
        CurrentFont.Italic = value;
        UpdateFontRunFromCurrentFont();
      }
    }

    bool IFont.ItalicDefined
    {
      get
      {
        return true;
      }
    }

    string IFont.Name
    {
      get
      {
        return CurrentSelectionContext.GetName();
      }
      set
      {
        CurrentFont.Name = value;
        UpdateFontRunFromCurrentFont();
      }
    }

    bool IFont.NameDefined
    {
      get
      {
        return true;
      }
    }

    bool IFont.OutlineFont
    {
      get
      {
        return false;
      }
      set
      {
        // Not supported/applicable.
      }
    }

    bool IFont.OutlineFontDefined
    {
      get
      {
        return false;
      }
    }

    bool IFont.Shadow
    {
      get
      {
        return false;
      }
      set
      {
        // Not supported/applicable.
      }
    }

    bool IFont.ShadowDefined
    {
      get
      {
        return false;
      }
    }

    double IFont.Size
    {
      get
      {
        return CurrentSelectionContext.GetSize();
      }
      set
      {
        // Points are passed on unconverted; the rich editor's Size setter scales them by zoom to
        // pixels.
        CurrentFont.Size = value;
        UpdateFontRunFromCurrentFont();
      }
    }

    bool IFont.SizeDefined
    {
      get
      {
        return true;
      }
    }

    bool IFont.Strikethrough
    {
      get
      {
        return CurrentSelectionContext.IsStrikethrough();
      }
      set
      {
        CurrentFont.Strikethrough = value;
        UpdateFontRunFromCurrentFont();
      }
    }

    bool IFont.StrikethroughDefined
    {
      get
      {
        return true;
      }
    }

    bool IFont.Subscript
    {
      get
      {
        return false;
      }
      set
      {
        // Not supported/applicable.
      }
    }

    bool IFont.SubscriptDefined
    {
      get
      {
        return false;
      }
    }

    bool IFont.Superscript
    {
      get
      {
        return false;
      }
      set
      {
        // Not supported/applicable.
      }
    }

    bool IFont.SuperscriptDefined
    {
      get
      {
        return false;
      }
    }

    SpreadsheetGear.Themes.ColorSchemeIndex IFont.ThemeColor
    {
      get
      {
        // Always Accent1, and the setter ignores its value.
        return SpreadsheetGear.Themes.ColorSchemeIndex.Accent1;
      }
      set
      {
        // Not supported/applicable.
      }
    }

    double IFont.TintAndShade
    {
      get
      {
        return 0;
      }
      set
      {
        // Not supported/applicable.
      }
    }

    UnderlineStyle IFont.Underline
    {
      get
      {
        return CurrentSelectionContext.GetUnderline();
      }
      set
      {
        CurrentFont.Underline = value;
        UpdateFontRunFromCurrentFont();
      }
    }

    bool IFont.UnderlineDefined
    {
      get
      {
        return true;
      }
    }

    IWorkbookSet IFont.WorkbookSet
    {
      get
      {
        // Needs a workbook, since GetDocumentModel goes through the edit manager.
        return GetController().GetDocumentModel().WorkbookSet;
      }
    }

    ColorValue IColorable.GetColor()
    {
      // Read from the TextBox's single font at the current zoom.
      return ColorValue.FromColor(CurrentSelectionContext.GetColor(), true);
    }

    void IColorable.SetColor(ColorValue value)
    {
      ((IColorable)CurrentFont).SetColor(value);
      UpdateFontRunFromCurrentFont();
    }

    private readonly EditorController controller;
    private bool acceptsReturnSet;
    private bool isCtrlDown;
  }
}
