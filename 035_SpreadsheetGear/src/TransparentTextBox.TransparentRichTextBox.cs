/*
 * RichCellEditor is the wrapping editor: a borderless, transparent RichTextBox that sends content
 * changes, keys, clicks, text input, focus, wheel and selection events to its EditorController.
 * Keys, text and wheel events reach the base control only when the controller leaves them
 * unhandled. It also serves as the edit target, font and color source for the editing layer. Reads
 * come from the first run at or after the selection start, and writes apply the property to the
 * current selection. The plain editor sends its font and color changes through this class.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using SpreadsheetGear;

internal partial class CellEditorHost
{
  internal class RichCellEditor : RichTextBox, IEditorTarget, IEventSource, IFont, IColorable
  {
    internal RichCellEditor(CellEditorHost host)
    {
      controller = new EditorController(host, this);
      Background = null;
      BorderThickness = new Thickness(0);
      HorizontalScrollBarVisibility = ScrollBarVisibility.Hidden;
      VerticalScrollBarVisibility = ScrollBarVisibility.Hidden;
      TextWrapping = TextWrapping.Wrap;

      // Every content change goes to CommitText, including changes made by RenderEditState, which
      // the controller skips while Updating is set.
      ContentChanged += new ContentChangedEventHandler(OnContentChanged);
      SelectionChanged += new RoutedEventHandler(OnSelectionChanged);
    }

    void OnContentChanged(object sender, ContentChangedEventArgs e)
    {
      GetController().CommitText(e);
    }

    protected override void OnKeyDown(KeyEventArgs e)
    {
      // Turn on AcceptsReturn for a Ctrl+V paste so that pasted line feeds are kept, and
      // remember that we've set it here so that it is turned off again when Ctrl goes up.
      if (isCtrlDown && e.Key == Key.V && !AcceptsReturn)
      {
        // acceptsReturnSet records that AcceptsReturn was turned on here and not by
        // ApplyAlignment. When AcceptsReturn is already true this branch is skipped and the flag
        // stays false, so releasing Ctrl keeps the multi-line setting.
        AcceptsReturn = acceptsReturnSet = true;
      }
      else if (e.Key == Key.Ctrl)
      {
        isCtrlDown = true;
      }

      // The controller sees the key first; the base RichTextBox edits only if the edit manager
      // leaves the event unhandled.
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
          // Resets AcceptsReturn only if the paste branch turned it on.
          AcceptsReturn = acceptsReturnSet = false;
        }
      }

      GetController().HandleKeyUp(e);

      if (!e.Handled)
        base.OnKeyUp(e);
    }

    protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
    {
      // The base control places its caret first; the controller then forces focus and marks the
      // pointer handled.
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

    internal EditorController GetController()
    {
      return controller;
    }

    internal void MoveCaretToEnd()
    {
      // Collapses the selection at the end of the content, leaving an insertion caret.
      TextPointer textPointerEnd = ContentEnd;
      Selection.Select(textPointerEnd, textPointerEnd);
    }

    internal void MoveCaretToStart()
    {
      TextPointer textPointerStart = ContentStart;
      Selection.Select(textPointerStart, textPointerStart);
    }

    internal void SelectRange(int start, int length)
    {
      // Offsets are measured from the first position inside a Run, so with no run (empty content)
      // the selection does not change. GetPositionAtOffset counts symbols, element edges included,
      // so the count matches character indices only inside that first run.
      TextPointer begin = GetPositionOfFirstRun(ContentStart);
      if (begin != null)
      {
        TextPointer start_textpointer = begin.GetPositionAtOffset(start, LogicalDirection.Forward);
        TextPointer end = start_textpointer.GetPositionAtOffset(length, LogicalDirection.Forward);
        Selection.Select(start_textpointer, end);
      }
    }

    int SelectionLength
    {
      get
      {
        // Length of the selected text taken as a string.
        return Selection.Text.Length;
      }
    }

    int SelectionStart
    {
      get
      {
        // Counts backward insertion positions from the selection start until none is left. In a
        // single run the caret after the third character gives 3, and the content start gives 0.
        int ret = 0;
        TextPointer tb = Selection.Start;
        while ((tb = tb.GetNextInsertionPosition(LogicalDirection.Backward)) != null)
          ret++;
        return ret;
      }
    }

    TextPointer GetPositionOfFirstRun(TextPointer tp)
    {
      // Returns the first position at or after tp whose parent is a Run, or null when none
      // follows.
      while (tp != null)
      {
        if (tp.Parent is Run) break;
        tp = tp.GetNextInsertionPosition(LogicalDirection.Forward);
      }
      return tp;
    }

    private FontState CurrentSelectionContext
    {
      get
      {
        // Font state comes from the first run at or after the selection start; with no such run an
        // empty FontState is returned.
        TextPointer tp = Selection.Start;
        tp = GetPositionOfFirstRun(tp);
        Run run = tp != null ? tp.Parent as Run : null;
        FontState context = new FontState();
        if (run != null)
          TextFormatHelper.ReadFont(context, run, GetController().GetZoomPercent());
        return context;
      }
    }

    bool IEventSource.IsSubscribed()
    {
      return InputHelper.IsSubscribed(this);
    }

    bool IEventSource.IsActive()
    {
      return InputHelper.IsActive(this);
    }

    /// <summary>
    /// No handler vector is kept: Handler always returns zero and SetHandler ignores its value.
    /// Raise only asks for focus without forcing it.
    /// </summary>
    FloatVector IEventSource.Handler()
    {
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
      // Remember the position of the Selection before entering a newline.
      TextPointer tp = Selection.End;

      // If the selection end has no next position, move to the end after the newline is
      // entered.  Otherwise select the remembered position.
      bool singleline = (tp.GetNextInsertionPosition(LogicalDirection.Forward) == null);
      // Assigning Selection.Text replaces any selected content, so a non-empty selection is
      // removed before the line break goes in.
      Selection.Text = "\n";

      if (singleline)
        MoveCaretToEnd();
      else
        Selection.Select(tp, tp);
    }

    /// <summary>
    /// ShowRange, BeginUpdate, EndUpdate and Refresh return without doing anything for this
    /// control.
    /// </summary>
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
      SelectRange(start, length);
    }

    void IEditorTarget.ApplyText(Element element)
    {
      // A null cell makes RenderEditState use the active cell when it reformats.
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
        FontWeight newWeight = TextFormatHelper.GetFontWeight(value);
        // Applies only to the current selection; the getter reads back from the first run at the
        // selection start.
        Selection.ApplyPropertyValue(TextElement.FontWeightProperty, newWeight);
      }
    }

    bool IFont.BoldDefined
    {
      get
      {
        // The Defined properties report true for bold, color, italic, name, size, strikethrough
        // and underline, and false for outline, shadow, subscript and superscript.
        return true;
      }
    }

    SpreadsheetGear.Color IFont.Color
    {
      get
      {
        // Always Colors.Empty, and the setter ignores its value; text color is read and written
        // through IColorable.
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
        FontStyle newStyle = TextFormatHelper.GetFontStyle(value);
        Selection.ApplyPropertyValue(TextElement.FontStyleProperty, newStyle);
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
        FontFamily fontFamily = TextFormatHelper.GetFontFamily(value);
        Selection.ApplyPropertyValue(TextElement.FontFamilyProperty, fontFamily);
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
        // Converts points to device-independent pixels at the current zoom: value × zoom/100 ×
        // 96/72. A 12-point font at zoom 100 becomes 16, and at zoom 150 it becomes 24.
        double size = value * GetController().GetZoomPercent() * 0.01 * 96 * (1.0 / 72.0);
        Selection.ApplyPropertyValue(TextElement.FontSizeProperty, size);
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
        TextDecorationCollection strikethrough = TextFormatHelper.GetTextDecorations(value, false);
        // The strikethrough and underline setters both write the whole TextDecorations value, each
        // passing false for the other flag, so setting one removes the other from the selection.
        Selection.ApplyPropertyValue(Inline.TextDecorationsProperty, strikethrough);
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
        // Only UnderlineStyle.Single turns underline on; every other style value clears it.
        bool underline = (value == UnderlineStyle.Single);
        TextDecorationCollection tdc = TextFormatHelper.GetTextDecorations(false, underline);
        Selection.ApplyPropertyValue(Inline.TextDecorationsProperty, tdc);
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
        // Goes through the edit manager's model, so it needs a workbook; without one
        // GetEditManager returns null.
        return GetController().GetDocumentModel().WorkbookSet;
      }
    }

    ColorValue IColorable.GetColor()
    {
      // Reads the color of the first run at or after the selection start.
      return ColorValue.FromColor(CurrentSelectionContext.GetColor(), true);
    }

    void IColorable.SetColor(ColorValue value)
    {
      // The color value is resolved against the document model to a concrete color, which is then
      // applied to the selection as a solid foreground brush.
      SolidColorBrush foregroundBrush = new SolidColorBrush(TextFormatHelper.ToColor(value.Resolve(GetController().GetDocumentModel(), true)));
      Selection.ApplyPropertyValue(TextElement.ForegroundProperty, foregroundBrush);
    }

    private readonly EditorController controller;
    private bool acceptsReturnSet;
    private bool isCtrlDown;
  }
}
