/*
 * Workbook host contract. It gives access to the current range, sheet, worksheet, workbook,
 * workbook set, view, cells, shapes and selection, and it inherits event raising and deferred
 * invocation from IDelegateEvents. It also declares matching operations that callers can combine:
 * freeze and unfreeze, commit and rollback, lock and unlock, and open and close by name. It can
 * replace the snapshot and the view state as well.
 */
using System;

using SpreadsheetGear;

using SpreadsheetGear.Shapes;



internal interface IWorkbookHost : IDelegateEvents, IEventSource

{

    [System.Runtime.CompilerServices.SpecialName]
    IRange Range();

    [System.Runtime.CompilerServices.SpecialName]
    ISheet Sheet();

    [System.Runtime.CompilerServices.SpecialName]
    Region Region();

    [System.Runtime.CompilerServices.SpecialName]
    Book Book();

    [System.Runtime.CompilerServices.SpecialName]
    IWorkbook Workbook();

    [System.Runtime.CompilerServices.SpecialName]
    IWorkbookView ViewState();

    [System.Runtime.CompilerServices.SpecialName]
    IWorkbookSet WorkbookSet();

    [System.Runtime.CompilerServices.SpecialName]
    IWorksheet Worksheet();

    /// <summary>
    /// This getter returns a Unit rather than the Mode enum, and SetUnit is its setter.
    /// </summary>
    [System.Runtime.CompilerServices.SpecialName]
    Unit Mode();

    [System.Runtime.CompilerServices.SpecialName]
    void SetUnit(Unit unit);

    [System.Runtime.CompilerServices.SpecialName]
    Sink Sink();

    [System.Runtime.CompilerServices.SpecialName]
    IRange Cells();

    [System.Runtime.CompilerServices.SpecialName]
    IShapeRange Shapes();

    [System.Runtime.CompilerServices.SpecialName]
    Selection Selection();

    [System.Runtime.CompilerServices.SpecialName]
    Snapshot Snapshot();

    [System.Runtime.CompilerServices.SpecialName]
    void SetSnapshot(Snapshot snapshot);
    void SetViewState(IWorkbookView view);

    void Freeze();

    void Unfreeze();

    void Reflow();

    /// <summary>
    /// Book returns a single Book, while Books returns every Book as a concrete List.
    /// </summary>
    System.Collections.Generic.List<Book> Books();

    void Commit();

    /// <summary>
    /// Takes one of the four Position2 values, 0 through 3.
    /// </summary>
    void SetPosition(Position2 position);
    void Rollback();

    void OpenNamed(string name);

    void CloseNamed(string name);

    void Recalculate();

    /// <summary>
    /// The area is given as a start row and column plus a row count and a column count.
    /// </summary>
    void SetRect(int row, int column, int rowCount, int columnCount);

    void Dispose();

    void Rename(string name);

    /// <summary>
    /// Receives the same content and InitArgs shape that IWindowControl.Initialize takes.
    /// </summary>
    void Configure(object content, InitArgs args);

    void Lock();

    void Unlock();

}
