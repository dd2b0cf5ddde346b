// Stand-in for the spreadsheet library's Windows Forms layer (absent from the commit): the event
// handler types and enums of WorkbookView's events, whose argument classes are 033's.
namespace SpreadsheetGear.Windows.Forms
{
    public delegate void ActiveTabChangedEventHandler(object sender, ActiveTabChangedEventArgs e);

    public delegate void ActiveTabChangingEventHandler(object sender, ActiveTabChangingEventArgs e);

    public delegate void CalculateEventHandler(object sender, CalculateEventArgs e);

    public delegate void CellBeginEditEventHandler(object sender, CellBeginEditEventArgs e);

    public delegate void CellCancelEditEventHandler(object sender, CellCancelEditEventArgs e);

    public delegate void CellEndEditEventHandler(object sender, CellEndEditEventArgs e);

    public delegate void RangeChangedEventHandler(object sender, RangeChangedEventArgs e);

    public delegate void RangeSelectionChangedEventHandler(object sender, RangeSelectionChangedEventArgs e);

    public delegate void RangeSelectionChangingEventHandler(object sender, RangeSelectionChangingEventArgs e);

    public delegate void ScrollPositionChangedEventHandler(object sender, ScrollPositionChangedEventArgs e);

    public delegate void ShapeActionEventHandler(object sender, ShapeActionEventArgs e);

    public delegate void ShowErrorEventHandler(object sender, ShowErrorEventArgs e);

    /// <summary>How a cell edit started.</summary>
    public enum CellBeginEditReason { API, FormulaBar, KeyEvent, MouseEvent }

    /// <summary>What the user did to a shape.</summary>
    public enum ShapeActionType { CheckStateChanged, Click, DoubleClick, SelectedIndexChanged, TextChanged, ValueChanged }
}
