/*
 * Declares small enumerations and the interfaces through which UI parts reach each other: windows,
 * editors, tool items, tree nodes, printing, cell, shape and range operations, and the workbook
 * view and application. Most mutating members take a Context and report through ActionResult or
 * ClipboardResult<T>, several with a Pair payload, while plain void or value-returning forms
 * without a Context sit beside them. IWorkbookApplication routes delegates through Invoke, Post,
 * Send, Evaluate and InvokeDeferred keyed by Context.OperationKind, and exposes GetLock,
 * ReleaseLock, UnwindLock, RewindLock and CreateLockScope for its lock.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Data;
using System.Data.SqlTypes;
using System.Drawing;
using System.Drawing.Design;
using System.Drawing.Drawing2D;
using System.Drawing.Printing;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Windows.Forms;

using Api = SpreadsheetGear;

/// <summary>
/// Triple is 3, which is Single | Double, so it has no bit of its own and
/// HasFlag(ImportMode.Single) is true for it.
/// </summary>
[Flags]
internal enum ImportMode
{
    None = 0,
    Single = 1,
    Double = 2,
    Triple = 3,
}

/// <summary>
/// Not marked [Flags]; Replace is 3 as a separate case, so compare values with == rather than bit
/// tests. Passed to IExportJob.Configure.
/// </summary>
internal enum ExportMode
{
    None = 0,
    Insert = 1,
    Remove = 2,
    Replace = 3,
}

/// <summary>
/// Taken by IExportJob.Start and Configure; values run 0 to 4, with Hundred as default(ViewState2).
/// </summary>
internal enum ViewState2
{
    Hundred = 0,
    Seventy = 1,
    Fifty = 2,
    TwentyFive = 3,
    Fit = 4,
}

/// <summary>
/// Gridlines2 has the same value 1 as Gridlines, so the two compare equal and Enum.ToString gives
/// one name for both.
/// </summary>
[Flags]
internal enum ListOptions
{
    None = 0,
    Gridlines = 1,
    Gridlines2 = 1,
}

/// <summary>
/// Byte-backed, so a field of this type takes one byte; set through SetActionKind and
/// ApplyActionKind on IWorkbookApplication.
/// </summary>
internal enum ActionKind : byte
{
    Unlocked = 0,
    Locked = 1,
    Partial = 2,
}

/// <summary>
/// Byte-backed with dense values from None = 0 to Digit2 = 33, so an array of 34 entries indexed by
/// (int)key covers every named value. These numbers differ from System.Windows.Forms.Keys
/// (Keys.Enter is 13, KeyCode.Enter is 1), so casting between the two does not map keys. Handed to
/// IWorkbookApplication.ProcessKey.
/// </summary>
internal enum KeyCode : byte
{
    None = 0,
    Enter = 1,
    Escape = 2,
    Tab = 3,
    Back = 4,
    Delete = 5,
    Home = 6,
    End = 7,
    Up = 8,
    Down = 9,
    Left = 10,
    Right = 11,
    PageUp = 12,
    PageDown = 13,
    Insert = 14,
    Space = 15,
    Shift = 16,
    Control = 17,
    Alt = 18,
    F1 = 19,
    F2 = 20,
    F3 = 21,
    F4 = 22,
    F5 = 23,
    F6 = 24,
    F7 = 25,
    F8 = 26,
    F9 = 27,
    F10 = 28,
    F11 = 29,
    F12 = 30,
    Digit0 = 31,
    Digit1 = 32,
    Digit2 = 33,
}

/// <summary>
/// Declared in the global namespace, so an unqualified SortOrder in this file resolves to this enum
/// ahead of System.Windows.Forms.SortOrder brought in by the using directive.
/// </summary>
internal enum SortOrder
{
    None = 0,
    Ascending = 1,
    Descending = 2,
    Custom = 3,
}

/// <summary>
/// Read and written through IWorkbookView.GetRefreshKind and SetRefreshKind.
/// </summary>
internal enum RefreshKind
{
    None = 0,
    Horizontal = 1,
    Vertical = 2,
}

/// <summary>
/// Formulas is 3, the bits of Values | Formats, and Hidden jumps to 8 after Comments = 4; a test
/// such as (options &amp; BorderOptions.Values) != 0 is therefore true for Formulas as well.
/// </summary>
[Flags]
internal enum BorderOptions
{
    None = 0,
    Values = 1,
    Formats = 2,
    Formulas = 3,
    Comments = 4,
    Hidden = 8,
}

internal enum ArrangeStyle
{
    None = 0,
    Thin = 1,
    Medium = 2,
    Thick = 3,
    Dashed = 4,
    Dotted = 5,
    Double = 6,
    Hair = 7,
    Mixed = 8,
}

internal interface INamed
{
    string Name { get; set; }
}

/// <summary>
/// PrepareRequest, CanHandle and Execute(Context, CommandTarget) have the same signatures as in
/// IShapeOperations, so a class implementing both interfaces satisfies each pair with one method
/// unless it implements them explicitly.
/// </summary>
internal interface IRangeOperations
{
    ClipboardResult<bool> TryGetRange(Context context);
    ActionResult GetRangeCount(Context context);
    ActionResult Refresh(Context context);
    /// <summary>
    /// Two ApplyFormat overloads: this one also takes a request, a ChartComponent and a replace
    /// switch and returns a bool paired with a ChartComponent; the shorter one takes only the
    /// format and returns a bool.
    /// </summary>
    ClipboardResult<Pair<bool, ChartComponent>> ApplyFormat(Context context, PlotAreaFormat format, OperationRequest request, ChartComponent component, bool replace);
    PlotAreaFormat GetFormat(Context context, int index);
    OperationRequest PrepareRequest(OperationRequest request);
    ClipboardResult<bool> ApplyFormat(Context context, PlotAreaFormat format);
    ActionResult Execute(Context context, CommandTarget target);
    bool CanHandle(OperationRequest request);
}

/// <summary>
/// Both CreatePrintCommand overloads build an Api.Commands.Command and take the same showDialog and
/// preview switches; one targets a single sheet with a PrintWhat choice, the other a collection of
/// IPrintable items.
/// </summary>
internal interface IPrintCommands
{
    bool IsPrintable();
    bool IsPreviewable();
    Api.Commands.Command CreatePrintCommand(Api.ISheet sheet, Api.Printing.PrintWhat printWhat, bool showDialog, bool preview);
    Api.Commands.Command CreatePrintCommand(ICollection<Api.IPrintable> items, bool showDialog, bool preview);
    void ShowPageSetup();
    void ClosePreview();
    /// <summary>
    /// LoadPrinterSettings wraps its object in a ClipboardResult while GetPrinterSettings returns
    /// it directly; both are keyed by a name string.
    /// </summary>
    ClipboardResult<object> LoadPrinterSettings(string name);
    object GetPrinterSettings(string name);
    ClipboardResult<string> SelectPrinter();
    void SavePrinterSettings(object settings, string name, string value);
}

/// <summary>
/// Base of ISyncInvoker and ITextEditor, so anything implementing either must also supply these
/// five members.
/// </summary>
internal interface IControlState
{
    bool IsBusy();
    bool IsReady();
    EditMode ResetText();
    void SetEditMode(EditMode mode);
    void Reset();
}

/// <summary>
/// BeginInvoke here returns void, unlike Control.BeginInvoke, which returns IAsyncResult, so a
/// Windows Forms Control cannot satisfy it with the inherited method alone; InvokeRequired does
/// match the Control property.
/// </summary>
internal interface ISyncInvoker : IControlState
{
    bool IsMarshalled();
    bool InvokeRequired { get; }
    void BeginInvoke(Delegate method, Object[] args);
}

/// <summary>
/// Bottom and Right are read-only while Left, Top, Width and Height are settable; SetPlacement
/// takes those four values in one call.
/// </summary>
internal interface IWindowLayout
{
    ActivationHelper WindowState();
    void SetWindowState(ActivationHelper state);
    int Bottom { get; }
    int Height { get; set; }
    int Left { get; set; }
    int Right { get; }
    int Top { get; set; }
    int Width { get; set; }
    string GetCaption();
    void Close();
    /// <summary>
    /// Returns seven values through out parameters, adding a minimum width and height and a
    /// maximized flag to the four placement values.
    /// </summary>
    void GetPlacement(out int left, out int top, out int width, out int height, out int minWidth, out int minHeight, out bool maximized);
    void LoadSettings();
    void Activate();
    void Refresh();
    void SaveSettings();
    void SetPlacement(int left, int top, int width, int height);
    void Show();
    void Attach(object owner);
    void ShowHelp(object sender, HelpText help);
    /// <summary>
    /// Takes a Context first, unlike the OnStateChanged members of IControlHost and IWorkbookView,
    /// which take only sender and event arguments.
    /// </summary>
    void OnStateChanged(Context context, object sender, StateChangeEventArgs e);
}

/// <summary>
/// Adds an integer index with getter and setter methods, plus key and title strings, on top of
/// every IWindowLayout member.
/// </summary>
internal interface IManagedWindow : IWindowLayout
{
    int GetIndex();
    string GetKey();
    string GetTitle();
    void SetIndex(int index);
}

internal interface ILockable
{
    void Lock();
    void Unlock();
}

/// <summary>
/// Name members come in Context-taking forms that return ActionResult or
/// ClipboardResult&lt;DefinedName&gt; and direct forms that return DefinedName or nothing; AddName
/// and GetName each also have a CellQuery overload.
/// </summary>
internal interface ICellOperations
{
    /// <summary>
    /// Reports a default size for a form control type through two out doubles rather than a return
    /// value.
    /// </summary>
    void GetDefaultSize(Api.Shapes.FormControlType type, out double width, out double height);
    CellRange GetRange();
    void Flush();
    ActionResult DeleteName(Context context, string name);
    ClipboardResult<DefinedName> FindName(Context context, string name, NameScope scope);
    ClipboardResult<DefinedName> AddName(Context context, NameRequest request);
    ClipboardResult<DefinedName> AddName(CellQuery query);
    DefinedName GetName(string name, NameScope scope);
    void RemoveName(string name);
    DefinedName GetName(CellQuery query);
    /// <summary>
    /// The result pairs the DefinedName with a string, and replace is a caller switch.
    /// </summary>
    ClipboardResult<Pair<DefinedName, string>> CreateName(Context context, NameSource source, string name, bool replace);
    /// <summary>
    /// The second overload adds a state object beside the owner; both return an IWorkbookView.
    /// </summary>
    IWorkbookView OpenView(Context context, object owner);
    IWorkbookView OpenView(Context context, object owner, object state);
}

internal interface IDocumentPair
{
    DocumentHost GetFirst();
    EditorHostBase GetSecond();
}

/// <summary>
/// Same member layout as IIconOwner, with ColorItem2 in place of Api.Icon: a list getter and
/// setter, a Name, a single-item getter and a select method.
/// </summary>
internal interface INamedItemGroup
{
    List<ColorItem2> GetItems();
    void SetColors(List<ColorItem2> colors);
    string Name { get; set; }
    ColorItem2 GetColors();
    void SelectColor(ColorItem2 color);
}

/// <summary>
/// GetEditor hands back an ITextEditor, which declares SetValue(CellEditValue) with the same
/// signature as SetValue here. CommitEdit and CancelEdit take a Context and return ActionResult,
/// while BeginEdit and EndEdit take neither.
/// </summary>
internal interface IControlHost
{
    string GetName();
    ITextEditor GetEditor();
    object GetOwner();
    string GetText();
    void SetText(string text);
    bool IsDisposed { get; }
    PanelContext GetPanel();
    ActionResult SetPanel(Context context, PanelContext panel);
    void BeginEdit();
    ActionResult CommitEdit(Context context);
    void EndEdit();
    void OnStateChanged(object sender, StateChangeEventArgs e);
    ActionResult CancelEdit(Context context);
    void SetValue(CellEditValue value);
}

internal interface IIconOwner
{
    List<Api.Icon> GetItems();
    void SetIcons(List<Api.Icon> icons);
    string Name { get; set; }
    Api.Icon GetIcons();
    void SetSelectedIcon(Api.Icon icon);
}

/// <summary>
/// Checked, Enabled and Visible are Is/Set method pairs while Name, Tag and Text are properties.
/// Dispose is declared directly and the interface does not extend IDisposable, so a using statement
/// on an IToolItem variable does not compile.
/// </summary>
internal interface IToolItem
{
    object GetImage();
    void SetImage(object image);
    bool IsChecked();
    void SetChecked(bool value);
    bool IsEnabled();
    void SetEnabled(bool value);
    bool IsVisible();
    void SetVisible(bool value);
    string Name { get; set; }
    object Tag { get; set; }
    string Text { get; set; }
    /// <summary>
    /// Takes an array of IToolItem, so items can nest other items of the same interface.
    /// </summary>
    void AddItems(IToolItem[] items);
    void Dispose();
}

/// <summary>
/// Has two Execute overloads, one taking an OperationRequest and one a CommandTarget, plus
/// ExecuteDeferred with the request form.
/// </summary>
internal interface IShapeOperations
{
    ActionResult DeleteShapes(Context context);
    ActionResult Execute(Context context, OperationRequest request);
    ActionResult ExecuteDeferred(Context context, OperationRequest request);
    ClipboardResult<Pair<EditContext, SelectionContext>> BeginTextEdit(Context context, Api.Shapes.IShape shape);
    void Invalidate();
    ChartTransform GetTransform();
    /// <summary>
    /// Returns the anchor CellRange and reports a count through the out parameter.
    /// </summary>
    CellRange GetAnchorRange(Api.Shapes.IShape shape, int index, bool includeHidden, out int count);
    /// <summary>
    /// x and y are passed by ref, so the implementation can adjust the caller's coordinates in
    /// place for the given grid size.
    /// </summary>
    void Snap(int gridSize, ref int x, ref int y);
    /// <summary>
    /// Returns a List&lt;ShapeBounds&gt; of the same type MoveShapes takes, so a caller can capture
    /// bounds here and hand that list back to MoveShapes with the new rectangle and a
    /// ShapeMoveKind.
    /// </summary>
    List<ShapeBounds> GetBounds(Api.Shapes.IShapeRange shapes);
    void GetLockState(Api.Shapes.IShape shape, out bool locked, out bool textLocked);
    Api.Shapes.IShapes GetShapes();
    Api.Shapes.IShapeRange GetSelection();
    EditContext GetEditContext(Context context, int index);
    bool CanGroup(List<Api.Shapes.IShape> shapes);
    void ClearSelection();
    void Select(Api.Shapes.IShapeRange shapes, bool replace);
    ActionResult Activate(Context context, Api.Shapes.IShape shape);
    OperationRequest PrepareRequest(OperationRequest request);
    ActionResult Execute(Context context, CommandTarget target);
    bool MoveShapes(Api.Shapes.IShapeRange shapes, List<ShapeBounds> bounds, int left, int top, int width, int height, ShapeMoveKind kind);
    bool CanHandle(OperationRequest request);
}

/// <summary>
/// Declares BeginInvoke with the same signature as ISyncInvoker but is not related to it by
/// inheritance, so implementing one does not satisfy the other at the type level.
/// </summary>
internal interface IInvokeTarget
{
    void BeginInvoke(Delegate method, Object[] args);
    ActionResult OnStateChanged(Context context, object sender, StateChangeEventArgs e);
    void ShowMessage(string message);
}

/// <summary>
/// SelectionStart and SelectionLength are read-only; the selection changes through Select(start,
/// length) or SelectAll.
/// </summary>
internal interface ITextEditor : IControlState
{
    bool GetPreferredHeight();
    Api.IFont ClearText();
    int SelectionLength { get; }
    int SelectionStart { get; }
    void ApplyStyle();
    void EnsureVisible(int start, int length);
    void Cut();
    void Copy();
    void Paste();
    void SelectAll();
    void Select(int start, int length);
    void SetValue(CellEditValue value);
}

/// <summary>
/// Start has an overload taking a ViewState2; Configure takes the state, mode, path, format, a
/// first and last number, a copy count and an overwrite switch.
/// </summary>
internal interface IExportJob
{
    void Start();
    void Start(ViewState2 state);
    void BeginExport();
    void EndExport();
    void Configure(ViewState2 state, ExportMode mode, string path, string format, int first, int last, int copies, bool overwrite);
}

/// <summary>
/// IsExpanded is a get-only property, set through SetExpanded, while selection is an
/// IsSelected/SetSelected method pair. Children are reached by index through GetChild, bounded by
/// GetChildCount, and GetParent walks upward.
/// </summary>
internal interface ITreeNode
{
    bool IsSelected();
    void SetSelected(bool value);
    bool IsExpanded { get; }
    void SetExpanded(bool value);
    int GetChildCount();
    ITreeNode GetParent();
    object Tag { get; set; }
    string Text { get; set; }
    void AddChild(ITreeNode child);
    ITreeNode GetChild(int index);
}

internal interface IShapeLabeler
{
    object GetLabel(Api.Shapes.IShape shape);
}

/// <summary>
/// Naming IControlState again beside ISyncInvoker adds no members, since ISyncInvoker already
/// inherits it.
/// </summary>
internal interface IWorkbookView : ISyncInvoker, IControlState
{
    Api.IRange ActiveCell { get; }
    Api.ISheet ActiveSheet { get; }
    CommandValidator GetValidator();
    WorkbookWindow GetActiveWindow();
    Api.IWorkbook ActiveWorkbook { get; }
    IWorkbookApplication GetApplication();
    Api.IWorkbookSet ActiveWorkbookSet { get; }
    Api.IWorksheet ActiveWorksheet { get; }
    DisplayElements GetDisplayElements();
    void SetDisplayElements(DisplayElements elements);
    ICellOperations GetCellOperations();
    Api.IRange RangeSelection { get; }
    Api.Shapes.IShapeRange ShapeSelection { get; }
    PanelContext GetPanel();
    RefreshKind GetRefreshKind();
    void SetRefreshKind(RefreshKind kind);
    void Attach(IWorkbookApplication application);
    void Activate();
    void Deactivate();
    void Close();
    List<WorkbookWindow> GetWindows();
    void ArrangeWindows();
    void SetDisplayKind(DisplayKind kind);
    void RefreshWindows();
    void SetCaption(string caption);
    void SetStatus(string status);
    void Refresh();
    void SetBounds(int x, int y, int width, int height);
    void Show();
    void ShowError(string message);
    void OnStateChanged(object sender, StateChangeEventArgs e);
    void BeginLayout();
    void EndLayout();
}

/// <summary>
/// Several values appear both as a property and as a getter method, such as ActiveCell and
/// GetActiveCell, RangeSelection and GetRangeSelection, ShapeSelection and GetShapeSelection; each
/// is a separate member an implementer must provide, and the interface does not tie them together.
/// </summary>
internal interface IWorkbookApplication : ISyncInvoker, IControlState
{
    Api.ISheet GetDisplayedSheet();
    Api.IWorkbook GetDisplayedWorkbook();
    WorkbookSetContext GetWorkbookSetContext();
    FeatureFlags GetFeatures();
    void SetFeatures(FeatureFlags features);
    Api.IRange ActiveCell { get; }
    Api.Commands.CommandManager ActiveCommandManager { get; }
    Api.Commands.CommandManager GetCommandManager();
    Api.ISheet ActiveSheet { get; set; }
    int ActiveTabIndex { get; set; }
    /// <summary>
    /// The ActiveTabIndex setter and this Context-taking method are two separate ways to change the
    /// tab; only this one returns an ActionResult.
    /// </summary>
    ActionResult SetActiveTabIndex(Context context, int index);
    Api.IWorkbook ActiveWorkbook { get; set; }
    /// <summary>
    /// Like SetActiveTabIndex, this gives a Context-taking, result-returning alternative to the
    /// ActiveWorkbook setter.
    /// </summary>
    ActionResult SetActiveWorkbook(Context context, Api.IWorkbook workbook);
    Api.IWorkbookWindowInfo ActiveWorkbookWindowInfo { get; }
    Api.IWorksheet ActiveWorksheet { get; set; }
    Api.IWorksheetWindowInfo ActiveWorksheetWindowInfo { get; }
    FeatureFlags GetDefaultFeatures();
    Api.IWorksheetWindowInfo GetWorksheetWindowInfo();
    bool AllowChartExplorer { get; set; }
    bool AllowEditCommands { get; set; }
    bool AllowRangeExplorer { get; set; }
    bool AllowShapeExplorer { get; set; }
    bool AllowWorkbookDesigner { get; set; }
    bool AllowWorkbookExplorer { get; set; }
    bool BackgroundCalculation { get; set; }
    Api.IRange GetActiveCell();
    PartBuilder GetRowBuilder();
    PartBuilder GetColumnBuilder();
    Api.IChartSheet GetActiveChartSheet();
    PickerOwner GetPickerOwner();
    WorkbookViewBase GetActiveView();
    WorkbookViewBase GetView(Context context);
    ClipboardResult<WorkbookViewBase> TryGetView(Context context);
    WorkbookSetContext GetWorkbookSet();
    Api.IWorkbookWindowInfo GetWorkbookWindowInfo();
    Api.IWorksheet GetActiveWorksheet();
    bool IsActive(Api.ISheet sheet);
    /// <summary>
    /// Rows, columns and frozen panes each have their own RowLayoutState getter.
    /// </summary>
    RowLayoutState GetRowLayout();
    RowLayoutState GetColumnLayout();
    RowLayoutState GetFrozenLayout();
    Api.IRange GetRangeSelection();
    Api.Shapes.IShapeRange GetShapeSelection();
    IPrintCommands GetPrintCommands();
    DisplayElements GetDisplayElements();
    bool IsEditing();
    FormulaBarState GetFormulaBar();
    ICellOperations GetCellOperations();
    bool IsCalculating();
    bool IsInitialized();
    bool IsUpdating();
    string DisplayReference { get; set; }
    string DisplayReferenceName { get; set; }
    bool IsFormulaBarVisible();
    void SetFormulaBarVisible(bool value);
    IDocumentPair GetDocuments();
    ChartSelection GetChartSelection();
    int GetUpdateCount();
    bool CanUndo();
    bool CanRedo();
    bool IsReadOnly();
    bool AreTabsVisible();
    void SetTabsVisible(bool value);
    bool IsProtected();
    bool CanCut();
    bool CanCopy();
    bool CanPaste();
    bool HasSelection();
    bool AreGridlinesVisible();
    void SetGridlinesVisible(bool value);
    bool AreHeadersVisible();
    void SetHeadersVisible(bool value);
    bool AreScrollBarsVisible();
    void SetScrollBarsVisible(bool value);
    bool IsModified();
    bool IsCellEditing();
    bool AreShapesVisible();
    void SetShapesVisible(bool value);
    PickerOwner GetColorPicker();
    ColorPickerOwner GetColorPickerOwner();
    WorkbookViewBase GetPrimaryView();
    object GetOwner();
    Api.IRange RangeSelection { get; set; }
    bool HasShapeSelection();
    void ClearShapeSelection();
    ActionResult ClearSelection(Context context);
    ShapeSelectionState GetShapeSelectionState();
    Api.Shapes.IShapeRange ShapeSelection { get; set; }
    ChartContext GetChartContext();
    CellPainter GetCellPainter();
    TabStripState GetTabStrip();
    IExportJob GetExportJob();
    PanelContext GetPanel();
    string WorkbookSetState { get; set; }
    ActionResult Recalculate(Context context, bool force);
    void InvalidateLayout();
    /// <summary>
    /// BeginUpdate and EndUpdate sit beside GetUpdateCount and IsUpdating, which report update
    /// state.
    /// </summary>
    void BeginUpdate();
    void BeginEdit(Context context);
    /// <summary>
    /// Copy, Cut and Paste return nothing, while CopySelection, CutSelection and PasteSelection
    /// take a Context and return ActionResult.
    /// </summary>
    void Copy();
    ActionResult CopySelection(Context context);
    void Cut();
    ActionResult CutSelection(Context context);
    void Dispose();
    void EndUpdate();
    /// <summary>
    /// The direct overload returns a bare bool; the Context overload wraps it in a ClipboardResult.
    /// </summary>
    bool Execute(Api.Commands.Command command);
    ClipboardResult<bool> Execute(Context context, Api.Commands.Command command);
    IControlHost GetControlHost();
    ClipboardResult<bool> MoveSheet(Context context, Api.ISheet sheet, int index);
    /// <summary>
    /// GoTo, Find and Replace each return a bool paired with a string inside a ClipboardResult.
    /// </summary>
    ClipboardResult<Pair<bool, string>> GoTo(Context context, ReferenceTarget target, string reference);
    ClipboardResult<Pair<bool, string>> Find(Context context, Api.IRange range, Api.IRange after, string text);
    ClipboardResult<Pair<bool, string>> Replace(Context context, Api.IRange range, Api.IRange after, string text);
    ClipboardResult<bool> SelectRange(Context context, Api.IRange range);
    ClipboardResult<bool> SelectShapes(Context context, Api.Shapes.IShapeRange shapes);
    void SetActionKind(ActionKind kind);
    ActionResult ProcessKey(Context context, KeyCode key);
    void EndEdit(Context context);
    /// <summary>
    /// Invoke, Post, Send, Evaluate and InvokeDeferred each take an OperationKind and a delegate
    /// that receives the Context. Invoke and InvokeDeferred return ActionResult or
    /// ClipboardResult&lt;T&gt;, Evaluate returns T directly, and Post and Send return nothing.
    /// </summary>
    ActionResult Invoke(Context.OperationKind kind, System.Action<Context> action);
    ActionResult Invoke(Context.OperationKind kind, ContextFunc<Context, ActionResult> func);
    ClipboardResult<T> Invoke<T>(Context.OperationKind kind, ContextFunc<Context, ClipboardResult<T>> func);
    void Post(Context.OperationKind kind, System.Action<Context> action);
    /// <summary>
    /// Post and InvokeDeferred also accept an OperationCallback in place of an
    /// Action&lt;Context&gt;.
    /// </summary>
    void Post(Context.OperationKind kind, OperationCallback callback);
    void Send(Context.OperationKind kind, System.Action<Context> action);
    T Evaluate<T>(Context.OperationKind kind, ContextFunc<Context, T> func);
    ActionResult InvokeDeferred(Context.OperationKind kind, OperationCallback callback);
    ActionResult InvokeDeferred(Context.OperationKind kind, System.Action<Context> action);
    ActionResult InvokeDeferred(Context.OperationKind kind, ContextFunc<Context, ActionResult> func);
    ClipboardResult<T> InvokeDeferred<T>(Context.OperationKind kind, ContextFunc<Context, ClipboardResult<T>> func);
    /// <summary>
    /// UnwindLock returns an int and RewindLock takes an int rewindCount, so a caller can hand the
    /// number from one to the other; GetLock and ReleaseLock take no arguments.
    /// </summary>
    void GetLock();
    void Invalidate(CellRange range, SelectionScope scope, CommandTarget target);
    bool CanEdit(bool allowProtected, bool allowShapes);
    ClipboardResult<Api.IRange> GetCell(Context context, int row, int column);
    ActionResult ClearContents(Context context);
    ActionResult DeleteSelection(Context context);
    void Paste();
    ActionResult PasteSelection(Context context);
    void PasteSpecial(Api.PasteType pasteType, Api.PasteOperation pasteOperation, bool skipBlanks, bool transpose);
    ActionResult PasteSpecial(Context context, Api.PasteType pasteType, Api.PasteOperation pasteOperation, bool skipBlanks, bool transpose);
    void Print(bool showPrintDialog);
    void Print(Api.Printing.PrintWhat printWhat, bool showPrintDialog);
    void PrintPreview();
    void PrintPreview(Api.Printing.PrintWhat printWhat);
    CellRange ClipRange(CellRange range);
    CellRange ExpandRange(CellRange range);
    ActionResult ApplyPending();
    void ReleaseLock();
    void RewindLock(int rewindCount);
    int UnwindLock();
    ActionResult OnRangeChanged(Context context, Api.IRange range, RangeChangeKind kind, bool rows, bool columns);
    ActionResult OnShapesChanged(Context context, Api.Shapes.IShapeRange shapes, ShapeChangeKind kind);
    /// <summary>
    /// Returns a LockScope built from exclusive and wait switches.
    /// </summary>
    LockScope CreateLockScope(bool exclusive, bool wait);
    /// <summary>
    /// Three Scroll overloads: this one takes separate row and column offsets plus keepActive and
    /// smooth, the next a single offset with both direction flags, and the last only the horizontal
    /// flag and the four bounds.
    /// </summary>
    void Scroll(bool horizontal, bool vertical, bool keepActive, bool smooth, int firstRow, int firstColumn, int lastRow, int lastColumn, int rowOffset, int columnOffset);
    void Scroll(bool horizontal, bool vertical, int firstRow, int firstColumn, int lastRow, int lastColumn, int offset);
    void Scroll(bool horizontal, int firstRow, int firstColumn, int lastRow, int lastColumn);
    void ActivateSheet(Api.ISheet sheet);
    void AddListener(ViewListener listener);
    void SetCalculationSuspended(bool value);
    void ApplyActionKind(ActionKind kind);
    ActionResult OnStateChanged(Context context, object sender, StateChangeEventArgs e);
    /// <summary>
    /// LocationToRange and RangeToLocation come in Context forms returning a Pair&lt;double,
    /// double&gt; in a ClipboardResult and plain forms writing two out doubles; each form has an
    /// overload adding RangeLocationFlags.
    /// </summary>
    ClipboardResult<Pair<double, double>> LocationToRange(Context context, double x, double y);
    ClipboardResult<Pair<double, double>> LocationToRange(Context context, double x, double y, Api.Controls.RangeLocationFlags flags);
    ClipboardResult<Pair<double, double>> RangeToLocation(Context context, double row, double col);
    ClipboardResult<Pair<double, double>> RangeToLocation(Context context, double row, double col, Api.Controls.RangeLocationFlags flags);
    Api.IRange GetCell(int row, int column);
    void LocationToRange(double x, double y, out double row, out double col);
    void LocationToRange(double x, double y, out double row, out double col, Api.Controls.RangeLocationFlags flags);
    void RangeToLocation(double row, double col, out double x, out double y);
    void RangeToLocation(double row, double col, out double x, out double y, Api.Controls.RangeLocationFlags flags);
}
