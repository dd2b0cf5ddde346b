/*
 * Asynchronous helpers for a spreadsheet view control, each carrying a UiJob through layout
 * checks, command execution, selection and event raising. Most operations first await a layout
 * check before they use the active mouse handler, command manager or worksheet painter. The Fire
 * methods share one pattern: return early when there is no listener and the view is not
 * subclassed, build disposable args, call the matching On method, await the args' completion, and
 * then rethrow any handler exception into a catch that discards it. Disposal releases each helper
 * object inside a try/finally and, when a workbook set exists, does so under a UiJob.
 */
using System;
using System.Threading.Tasks;

namespace SpreadsheetGear.Windows.Controls
{
  public partial class WorkbookView : System.Windows.Controls.Control, IViewContext, IPresenterHost, IDocumentHost, System.IDisposable
  {

    private async Task<MouseHandler> GetActiveMouseHandlerAsync(UiJob uiJob)
    {
      // The layout check has to finish before the verified mouse handler is read.
      await CheckLayoutActiveAsync(uiJob);
      return ActiveMouseHandlerVerified;
    }

    private async Task ActivateTabInternalWithLockAsync(UiJob uiJob, int activeTabIndex)
    {
      // Unlike the helpers that call CheckLayoutActiveAsync, this uses the variant that takes the
      // lock, and only then changes the tab index.
      await CheckLayoutActiveWithLockAsync(uiJob);
      await SetActiveTabIndexInternalAsync(uiJob, activeTabIndex);
    }

    private async Task FireCachedStateChangesAsync(UiJob uiJob)
    {
      // The body always runs at least once and then repeats while ShouldFireCachedStateChanges is
      // still true after a full pass.
      do
      {
        await CheckFireCachedStateChangesAsync(uiJob);
        CheckCreateDefaultWorkbook();
        await CommandHelper.ᜃ(CheckLayoutDisplayAsync(uiJob));
        CheckUpdateFlags();
        SheetPanel.lil();
        TabBar.ljp();
      }
      while (ShouldFireCachedStateChanges);
    }

    private async Task DisposeInternalAsync()
    {
      // Setting _disposing before the first await means a second call made during teardown returns
      // here instead of releasing the helpers twice.
      if (IsDisposedView || _disposing)
        return;
      _disposing = true;
      UiJob uiJob = (UiJob) null;
      if (_workbookSet != null)
        uiJob = await GetUIJobAsync(UiJob.avh.ᜃ, true, false);
      // The dialog host is held in a local because the field is cleared below, but the finally
      // block still hands it to the UiJob.
      DialogHost uiManager = _uiManager;
      try
      {
        if (uiManager != null)
        {
          await uiManager.ᜂ(uiJob, (IViewContext) this);
          _uiManager = (DialogHost) null;
        }
        if (_tabs != null)
        {
          _tabs.ᜉ();
          _tabs = null;
        }
        if (_sheetPanel != null)
        {
          _sheetPanel.__n72e339a6c48df2d7f70e5ceb();
          _sheetPanel = null;
        }
        if (_toolTipManager != null)
        {
          _toolTipManager.ᜀ();
          _toolTipManager = null;
        }
        if (_keyHandler != null)
        {
          _keyHandler.ᜅ();
          _keyHandler = null;
        }
        if (_mouseHandler != null)
        {
          _mouseHandler.__n10566fb5664ac72cba662113();
          _mouseHandler = null;
        }
        if (_scrollHandler != null)
        {
          _scrollHandler.ᜈ();
          _scrollHandler = null;
        }
        // These references have no release call here; they are just dropped.
        _contextMenuManager = null;
        _tabBar = null;
        _workbook = null;
        _workbookSet = null;
        _workbookViewDesign = null;
        OwnerElementHost = null;
      }
      finally
      {
        // This runs even when a release call throws, so the view is always marked disposed and
        // _disposing is reset.
        _uiJob = (UiJob) null;
        _disposing = false;
        _disposed = true;
        if (uiJob != null)
        {
          uiJob.ᜀ(uiManager);
          uiJob.ᜁ(true);
        }
      }
    }

    private async Task<bool> ExecuteCommandInternalAsync(UiJob uiJob, Commands.Command command)
    {
      await CommandHelper.ᜃ(CheckLayoutActiveAsync(uiJob));
      return await CommandHelper.ᜂ<bool>(ActiveCommandManagerVerified.ExecuteAsync(uiJob, command));
    }

    private async Task FireActiveTabChangedAsync(UiJob uiJob, ISheet sheet, int activeTabIndex)
    {
      // No event is raised while editing, when there is neither a subscriber nor a subclass, or
      // when the sheet is already disposed.
      if (IsEditingInternal || !IsSubClassed && ActiveTabChanged == null || sheet.IsDisposed)
        return;
      using (ActiveTabChangedEventArgs args = new ActiveTabChangedEventArgs(uiJob, this, sheet, activeTabIndex))
      {
        try
        {
          Exception internalException = (Exception) null;
          try
          {
            OnActiveTabChanged(args);
          }
          catch (Exception ex)
          {
            internalException = ex;
          }
          // Completion is awaited even after OnActiveTabChanged throws; the exception is rethrown
          // only afterwards, and the outer catch discards it, so handler failures never reach the
          // caller.
          await args.WaitForCompletionAsync();
          if (internalException != null)
            throw internalException;
        }
        catch (Exception)
        {
        }
      }
    }

    private async Task FireCalculateAsync(UiJob uiJob)
    {
      // Only listener presence is checked; unlike the other raisers there is no editing or
      // disposed guard.
      if (!IsSubClassed && Calculate == null)
        return;
      using (CalculateEventArgs args = new CalculateEventArgs(uiJob, this))
      {
        try
        {
          Exception internalException = (Exception) null;
          try
          {
            OnCalculate(args);
          }
          catch (Exception ex)
          {
            internalException = ex;
          }
          await args.WaitForCompletionAsync();
          if (internalException != null)
            throw internalException;
        }
        catch (Exception)
        {
        }
      }
    }

    private async Task FireRangeChangedAsync(UiJob uiJob, IRange range)
    {
      bool flag;
      if (IsSubClassed)
      {
        flag = true;
      }
      else
      {
        // The delegate is read once into a local and tested against null; a subclass always counts
        // as a listener.
        EventHandler<RangeChangedEventArgs> rangeChanged = RangeChanged;
        flag = rangeChanged != null;
      }
      // Here the using block sits inside the try, so an exception from the args constructor is
      // also discarded.
      if (!flag || range.IsDisposed)
        return;
      try
      {
        using (RangeChangedEventArgs args = new RangeChangedEventArgs(uiJob, this, range))
        {
          Exception internalException = (Exception) null;
          try
          {
            OnRangeChanged(args);
          }
          catch (Exception ex)
          {
            internalException = ex;
          }
          await args.WaitForCompletionAsync();
          if (internalException != null)
            throw internalException;
        }
      }
      catch (Exception)
      {
      }
    }

    private async Task FireRangeSelectionChangedAsync(UiJob uiJob, IRange range)
    {
      // A null range is allowed through and raises the event; only a non-null disposed range
      // suppresses it.
      if (IsEditingInternal || !IsSubClassed && RangeSelectionChanged == null || range != null && range.IsDisposed)
        return;
      using (RangeSelectionChangedEventArgs args = new RangeSelectionChangedEventArgs(uiJob, this, range))
      {
        try
        {
          Exception internalException = (Exception) null;
          try
          {
            OnRangeSelectionChanged(args);
          }
          catch (Exception ex)
          {
            internalException = ex;
          }
          await args.WaitForCompletionAsync();
          if (internalException != null)
            throw internalException;
        }
        catch (Exception)
        {
        }
      }
    }

    private async Task FireShapeSelectionChangedAsync(UiJob uiJob, SpreadsheetGear.Shapes.IShapeRange shapeRange)
    {
      if (IsEditingInternal || !IsSubClassed && ShapeSelectionChanged == null || shapeRange != null && shapeRange.IsDisposed)
        return;
      using (ShapeSelectionChangedEventArgs args = new ShapeSelectionChangedEventArgs(uiJob, this, shapeRange))
      {
        try
        {
          Exception internalException = (Exception) null;
          try
          {
            OnShapeSelectionChanged(args);
          }
          catch (Exception ex)
          {
            internalException = ex;
          }
          await args.WaitForCompletionAsync();
          if (internalException != null)
            throw internalException;
        }
        catch (Exception)
        {
        }
      }
    }

    private async Task<ShowErrorEventArgs> FireShowErrorAsync(UiJob uiJob, string caption, string message)
    {
      // Null means no listener, a throwing handler, or a discarded exception.
      if (!IsSubClassed && ShowError == null)
        return null;
      using (ShowErrorEventArgs args = new ShowErrorEventArgs(uiJob, this))
      {
        args.Caption = caption;
        args.Message = message;
        try
        {
          Exception internalException = (Exception) null;
          bool handled = false;
          try
          {
            OnShowError(args);
            // handled is set only when OnShowError returns normally, so the args are returned only
            // in that case.
            handled = true;
          }
          catch (Exception ex)
          {
            internalException = ex;
          }
          await args.WaitForCompletionAsync();
          if (internalException != null)
            throw internalException;
          if (handled)
            return args;
        }
        catch (Exception)
        {
        }
      }
      return null;
    }

    private async Task SelectInternalWithLockAsync(UiJob uiJob, IRange range, SheetSelectionState state, bool wasShiftKeyDown, bool activateSheet)
    {
      // When activateSheet is true, the tab for the range's worksheet is switched first, before
      // the layout check and the selection call.
      if (activateSheet)
      {
        IWorksheet worksheet = range.Worksheet;
        await TabsInternal.ᜀ(uiJob, (ISheet) worksheet, true);
      }
      await CommandHelper.ᜃ(CheckLayoutActiveAsync(uiJob));
      await CommandHelper.ᜃ(ActiveWorksheetPainterVerified.ᜀ(uiJob, range, state, wasShiftKeyDown));
    }

    private async Task SelectShapesInternalWithoutLockAsync(UiJob uiJob, SpreadsheetGear.Shapes.IShapeRange shapeRange, ShapeSelectionState state)
    {
      // This path never activates a sheet; it checks layout and then passes the shapes and state
      // to the painter's shape selection call.
      await CommandHelper.ᜃ(CheckLayoutActiveAsync(uiJob));
      await CommandHelper.ᜃ(ActiveWorksheetPainterVerified.ᜬ().ᜀ(uiJob, shapeRange, state));
    }
  }
}
