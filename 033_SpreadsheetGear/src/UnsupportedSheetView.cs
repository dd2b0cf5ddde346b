/*
 * Shows a placeholder for sheets it cannot display. It paints one line of text naming the
 * unsupported sheet type, offers no window info and cannot be selected. The constructor asks the
 * subclass for both models, and the secondary model is handed out only after its own load reports
 * success. Refreshing or changing render flags invalidates layout, text and paint so the message
 * is redrawn.
 */
using System;
using SpreadsheetGear;

internal abstract class UnsupportedSheetView : PartBuilder
{
  private FillOptions _paintProperties;
  private ShapeElement _editorText;
  private ChartRenderer _primaryModel;
  private ChartComponent _secondaryModel;

  internal abstract ChartRenderer CreatePrimaryModel();

  internal abstract ChartComponent CreateSecondaryModel();

  /// <summary>
  /// Both abstract factories run inside the base constructor, before any subclass constructor body,
  /// so overrides cannot rely on fields that body sets.
  /// </summary>
  internal UnsupportedSheetView(ChartContext chartContext) : base(chartContext)
  {
    _primaryModel = CreatePrimaryModel();
    _secondaryModel = CreateSecondaryModel();
  }

  internal override IWorksheetWindowInfo GetWindowInfo()
  {
    return null;
  }

  internal override bool CanSelect()
  {
    return false;
  }

  internal override void OnRefresh(SurfaceSource source)
  {
    InvalidateEditorText();
  }

  internal override ClipboardResult<ChartRenderer> GetPrimaryModel(Context context)
  {
    // Hands back the primary model built at construction as an already finished result; the
    // context is not used.
    return ActionHelper.FromResult<ChartRenderer>( _primaryModel );
  }

  internal override ClipboardResult<ChartComponent> LoadSecondaryModelAsync(Context context, OperationRequest request)
  {
    // State -1 means not yet started; the caller gets the builder's task, which ends with the
    // secondary model, null, or the load's exception.
    LoadStateMachine stateMachine = default(LoadStateMachine);
    stateMachine.owner = this;
    stateMachine.context = context;
    stateMachine.options = request;
    stateMachine.builder = AsyncBuilder2<ChartComponent>.Create();
    stateMachine.state = -1;
    AsyncBuilder2<ChartComponent> builder = stateMachine.builder;
    builder.Start<LoadStateMachine>(ref stateMachine);
    return stateMachine.builder.GetTask();
  }

  /// <summary>
  /// Flags go to the surface first, then the invalidation forces the message to be laid out and
  /// painted again.
  /// </summary>
  internal override void UpdateFlags(RenderStage stage)
  {
    GetSurface().SetFlags( stage );
    InvalidateEditorText();
  }

  internal override void Refresh()
  {
    UpdateFlags( RenderStage.Full );
  }

  internal override ActionResult GetView(Context context)
  {
    return GetHost().GetView( context );
  }

  internal override void Reset()
  {
  }

  /// <summary>
  /// Only the content pass draws; every other pass returns Completed at once.
  /// </summary>
  internal override ActionResult Paint(Context context, SurfaceSource source, bool swallowExceptions)
  {
    RenderPass pass = source.GetPass();
    if (pass == RenderPass.Content)
    {
      Cell cell = source.GetCell();
      // Without a sheet the message goes into the cell's background elements instead of its sheet
      // elements.
      ElementCollection elements = GetSheet() == null ? cell.GetElements( FillKind3.Background ) : cell.GetElements( FillKind3.Sheet );
      // The text element and fill options are created on the first content paint and reused; text
      // and bounds are set again on every paint so a changed sheet or moved view shows correctly.
      if (_editorText == null)
      {
        _editorText = new ShapeElement.TextElement();
        _editorText.SetFont( "Tahoma", 10f, CellBorderFlags.None, SpreadsheetGear.SystemColors.WindowText );
        _paintProperties = new FillOptions();
      }
      ((TextStyle)_editorText).SetText( GetEditorText() );
      _editorText.SetBounds( GetLeft(), GetTop(), GetWidth(), GetHeight() );
      _editorText.Prepare( cell, _paintProperties );
      _editorText.Draw( cell, _paintProperties, elements, null );
    }
    return ActionHelper.Completed;
  }

  /// <summary>
  /// Falls back to the invalid reference message when there is no sheet or its type is not one of
  /// the three listed.
  /// </summary>
  private string GetEditorText()
  {
    if (GetSheet() != null)
    {
      switch (GetSheet().Type)
      {
        case SheetType.Excel4MacroSheet:
          return "Macro Sheet Not Supported";
        case SheetType.VisualBasicModule:
          return "Visual Basic Module Sheet Not Supported";
        case SheetType.Worksheet:
          return "Dialog Sheet Not Supported";
        default:
          break;
      }
    }
    return "Invalid Workbook or Display Reference";
  }

  private void InvalidateEditorText()
  {
    GetSurface().Invalidate( RenderStage.Layout | RenderStage.Text | RenderStage.Paint );
  }

  private struct LoadStateMachine : IStateMachine
  {
    public int state;
    public AsyncBuilder2<ChartComponent> builder;
    public UnsupportedSheetView owner;
    public Context context;
    public OperationRequest options;
    private object awaiterBox;

    /// <summary>
    /// In state -1 it starts the load; if that is not done yet, it saves the awaiter, sets state 0
    /// and returns, to be resumed later. In state 0 it takes the saved awaiter back. True yields
    /// the secondary model, false yields null, any exception faults the task, and state -2 marks it
    /// finished.
    /// </summary>
    void IStateMachine.MoveNext()
    {
      int num = state;
      UnsupportedSheetView view = owner;
      ChartComponent result;
      try
      {
        Awaiter<bool> awaiter;
        if (num != 0)
        {
          awaiter = ActionHelper.AsResult<bool>( view._secondaryModel.LoadAsync( context, options ) ).GetAwaiter();
          if (!awaiter.IsCompleted())
          {
            num = 0;
            state = 0;
            awaiterBox = awaiter;
            builder.AwaitOnCompleted<Awaiter<bool>, LoadStateMachine>(ref awaiter, ref this);
            return;
          }
        }
        else
        {
          awaiter = (Awaiter<bool>)awaiterBox;
          awaiterBox = null;
          num = -1;
          state = -1;
        }
        result = awaiter.GetResult() ? view._secondaryModel : null;
      }
      catch (Exception exception)
      {
        state = -2;
        builder.SetException( exception );
        return;
      }
      state = -2;
      builder.SetResult( result );
    }

    [System.Diagnostics.DebuggerHidden]
    void IStateMachine.SetStateMachine(IStateMachine stateMachine)
    {
      builder.SetStateMachine( stateMachine );
    }
  }
}
