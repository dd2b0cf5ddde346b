/*
 * Declares the public delegate types through which the controls in this namespace raise events.
 * These cover active-tab changes, calculation, the begin, cancel and end of cell edits, range
 * changes, range and shape selection before and after a change, scroll-position changes, shape
 * actions and error display. Each delegate takes the sender and its own event-args type, so the
 * paired Changing and Changed selection events pass different argument types. CellBeginEditReason
 * tells whether an edit began through the API, the formula bar, a key event or a mouse event.
 * ShapeActionType names the action a shape control raised: a click or double click, or a change of
 * check state, selection, text or value. ISizedSurface, declared outside the namespace, is the
 * internal contract for a sized surface holding surface elements.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Automation;
using System.Windows.Controls.Primitives;
using SpreadsheetGear.Data;
using SpreadsheetGear.Shapes;

namespace SpreadsheetGear.Windows.Controls
{
	///////////////////////////////////////////////////////////
    // ActiveTabChangingEventHandler
	///////////////////////////////////////////////////////////
    public delegate void ActiveTabChangingEventHandler(object sender, ActiveTabChangingEventArgs e);

	///////////////////////////////////////////////////////////
    // CalculateEventHandler
	///////////////////////////////////////////////////////////
	public delegate void CalculateEventHandler(object sender, CalculateEventArgs e);

	///////////////////////////////////////////////////////////
    // CellBeginEditReason
	///////////////////////////////////////////////////////////
	public enum CellBeginEditReason { API, FormulaBar, KeyEvent, MouseEvent }

	///////////////////////////////////////////////////////////
    // CellBeginEditEventHandler
	///////////////////////////////////////////////////////////
	public delegate void CellBeginEditEventHandler(object sender, CellBeginEditEventArgs e);

	///////////////////////////////////////////////////////////
    // CellCancelEditEventHandler
	///////////////////////////////////////////////////////////
	public delegate void CellCancelEditEventHandler(object sender, CellCancelEditEventArgs e);

	///////////////////////////////////////////////////////////
    // CellEndEditEventHandler
	///////////////////////////////////////////////////////////
	public delegate void CellEndEditEventHandler(object sender, CellEndEditEventArgs e);

	///////////////////////////////////////////////////////////
    // RangeChangedEventHandler
	///////////////////////////////////////////////////////////
	public delegate void RangeChangedEventHandler(object sender, RangeChangedEventArgs e);

	///////////////////////////////////////////////////////////
    // RangeSelectionChangedEventHandler
	///////////////////////////////////////////////////////////
	public delegate void RangeSelectionChangedEventHandler(object sender, RangeSelectionChangedEventArgs e);

	///////////////////////////////////////////////////////////
    // RangeSelectionChangingEventHandler
	///////////////////////////////////////////////////////////
	public delegate void RangeSelectionChangingEventHandler(object sender, RangeSelectionChangingEventArgs e);

	///////////////////////////////////////////////////////////
    // ScrollPositionChangedEventHandler
	///////////////////////////////////////////////////////////
	public delegate void ScrollPositionChangedEventHandler(object sender, ScrollPositionChangedEventArgs e);

	///////////////////////////////////////////////////////////
    // ShapeActionType
	///////////////////////////////////////////////////////////
	public enum ShapeActionType { CheckStateChanged, Click, DoubleClick, SelectedIndexChanged, TextChanged, ValueChanged }

	///////////////////////////////////////////////////////////
    // ShapeActionEventHandler
	///////////////////////////////////////////////////////////
	public delegate void ShapeActionEventHandler(object sender, ShapeActionEventArgs e);

	///////////////////////////////////////////////////////////
    // ShapeSelectionChangedEventHandler
	///////////////////////////////////////////////////////////
	public delegate void ShapeSelectionChangedEventHandler(object sender, ShapeSelectionChangedEventArgs e);

	///////////////////////////////////////////////////////////
    // ShapeSelectionChangingEventHandler
	///////////////////////////////////////////////////////////
	public delegate void ShapeSelectionChangingEventHandler(object sender, ShapeSelectionChangingEventArgs e);

	///////////////////////////////////////////////////////////
    // ShowErrorEventHandler
	///////////////////////////////////////////////////////////
	public delegate void ShowErrorEventHandler(object sender, ShowErrorEventArgs e);
}

/// <summary>
/// A surface whose height and width are set from outside and whose contents are supplied as a whole
/// array of SurfaceElement items.
/// </summary>
internal interface ISizedSurface
{
	double Height { get; set; }
	double Width { get; set; }
	/// <summary>
	/// SetItems takes all the elements at once in a single array rather than adding them one at a
	/// time.
	/// </summary>
	void SetItems(SurfaceElement[] items);
	/// <summary>
	/// AddHandlers takes two layout-updated handlers, the second named for Silverlight, and returns
	/// a SurfaceElement; which handler is attached is left to each implementation.
	/// </summary>
	SurfaceElement AddHandlers(RoutedEventHandler layoutUpdated, RoutedEventHandler layoutUpdatedSilverlight);
	void Refresh();
}
