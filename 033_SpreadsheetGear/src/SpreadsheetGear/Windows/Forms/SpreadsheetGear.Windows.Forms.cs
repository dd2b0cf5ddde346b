/*
** OVERVIEW:
** This file contains code to support the Spreadsheet Component which is 
** exposed to .Net as a .Net assembly.
*/


namespace SpreadsheetGear.Windows.Forms {
using System;
using System.Drawing;
using Generic = System.Collections.Generic;
using System.Drawing.Printing;
using System.Windows.Forms;
using SSG = SpreadsheetGear;
using SSGW = SpreadsheetGear.Windows;
using SpreadsheetGear.Drawing;
using SpreadsheetGear.Shapes;	

/// <summary>
/// This is the after-the-fact counterpart of ActiveTabChangingEventArgs and carries no Cancel.
/// </summary>
public class ActiveTabChangedEventArgs : WorkbookViewEventArgs {
	internal ActiveTabChangedEventArgs(Context uiJob, WorkbookView workbookView, ISheet sheet, int activeTabIndex) : base(uiJob, workbookView) {
		_sheet = sheet;
		_activeTabIndex = activeTabIndex;
	}
	public ISheet Sheet { get { return _sheet; } }
	public int TabIndex { get { return _activeTabIndex; } }

	ISheet _sheet;
	int _activeTabIndex;
}

public class ActiveTabChangingEventArgs : WorkbookViewEventArgs {
	/// <summary>
	/// Cancel starts false. The tab change is vetoed only if a handler sets it to true.
	/// </summary>
	internal ActiveTabChangingEventArgs(Context uiJob, WorkbookView workbookView, ISheet sheet, int activeTabIndex) : base(uiJob, workbookView) {
		_sheet = sheet;
		_activeTabIndex = activeTabIndex;
	}
	public bool Cancel { get { return _cancel; } set { _cancel = value; } }
	public ISheet Sheet { get { return _sheet; } }
	public int TabIndex { get { return _activeTabIndex; } }

	ISheet _sheet;
	int _activeTabIndex;
	bool _cancel;
}

[Obsolete("This event arg was exposed by WorkbookViewer.Calculate which will be removed eventually in favor of IWorkbookSet.Calculate and/or IWorkbook.Calculate.")]
public class CalculateEventArgs : WorkbookViewEventArgs {
	internal CalculateEventArgs(Context uiJob, WorkbookView workbookView) : base(uiJob, workbookView) { }
}

/// <summary>
/// This class provides arguments for an event which can be used to prevent
/// editing of a cell and also change the formula before editing starts.
/// </summary>
public class CellBeginEditEventArgs : WorkbookViewEventArgs {
	internal CellBeginEditEventArgs(Context uiJob, WorkbookView workbookView, CellBeginEditReason reason) : base(uiJob, workbookView) {
		_reason = reason;
	}

	/// <summary>
	/// Gets/sets to prevent editing.
	/// </summary>
	public bool Cancel { get { return _cancel; } set { _cancel = value; } }
	/// <summary>
	/// Gets how edit is being performed.
	/// </summary>
	public CellBeginEditReason Reason { get { return _reason; } }
	/// <summary>
	/// Gets/sets the entry.  Set this to override the Entry to edit.
	/// </summary>
	public string Entry {
		// This never returns null. An unset entry, or one set to null, reads back as an empty
		// string, so "" and null cannot be told apart here.
		get { return null != _entry ? _entry : ""; }
		set { _entry = value; }
	}

	bool _cancel = false;
	string _entry = null;
	CellBeginEditReason _reason;
}

/// <summary>
/// This class provides arguments for an event which can be used to
/// prevent editing of a cell.
/// </summary>
public class CellCancelEditEventArgs : WorkbookViewEventArgs {
	internal CellCancelEditEventArgs(Context uiJob, WorkbookView workbookView, IRange rangeSelection, IRange activeCell) : base(uiJob, workbookView) {
		_rangeSelection = rangeSelection;
		_activeCell = activeCell;
	}

	/// <summary>
	/// Gets the active cell.
	/// </summary>
	public IRange ActiveCell { get { return _activeCell; } }
	/// <summary>
	/// Gets the RangeSelection.
	/// </summary>
	public IRange RangeSelection { get { return _rangeSelection; } }
	/// <summary>
	/// Gets/sets to cancel.
	/// </summary>
	public bool Cancel { get { return _cancel; } set { _cancel = value; } }
	/// <summary>
	/// Gets/sets the entry.
	/// </summary>
	public string Entry { get { return _entry; } set { _entry = value; } }

	/// <summary>
	/// Unlike CellBeginEditEventArgs.Entry, this Entry can return null, which is its value until a
	/// handler sets one.
	/// </summary>
	bool _cancel = false;
	string _entry = null;
	IRange _rangeSelection = null;
	IRange _activeCell = null;
}

/// <summary>
/// This class should be used to prevent a user from changing the contents of a cell
/// or of a region of cells.
/// </summary>
public class CellEndEditEventArgs : WorkbookViewEventArgs {
	internal CellEndEditEventArgs(Context uiJob, WorkbookView workbookView, IRange rangeSelection, IRange activeCell) : base(uiJob, workbookView) {
		_rangeSelection = rangeSelection;
		_activeCell = activeCell;
	}

	/// <summary>
	/// Gets the active cell.
	/// </summary>
	public IRange ActiveCell { get { return _activeCell; } }
	/// <summary>
	/// Gets the RangeSelection.
	/// </summary>
	public IRange RangeSelection { get { return _rangeSelection; } }
	/// <summary>
	/// Gets/sets to cancel.
	/// </summary>
	public bool Cancel { get { return _cancel; } set { _cancel = value; } }
	/// <summary>
	/// Gets/sets the entry.
	/// </summary>
	public string Entry { get { return _entry; } set { _entry = value; } }

	/// <summary>
	/// Entry returns null until set, as in CellCancelEditEventArgs.
	/// </summary>
	bool _cancel = false;
	string _entry = null;
	IRange _rangeSelection = null;
	IRange _activeCell = null;
}

public class RangeChangedEventArgs : WorkbookViewEventArgs {
	internal RangeChangedEventArgs(Context uiJob, WorkbookView workbookView, IRange range) : base(uiJob, workbookView) {
		_range = range;
	}
	public IRange Range { get { return _range; } }
	IRange _range;
}

public class RangeSelectionChangedEventArgs : WorkbookViewEventArgs {
	internal RangeSelectionChangedEventArgs(Context uiJob, WorkbookView workbookView, IRange range) : base(uiJob, workbookView) {
		_range = range;
	}
	public IRange RangeSelection { get { return _range; } }
	IRange _range;
}

public class RangeSelectionChangingEventArgs : WorkbookViewEventArgs {
	internal RangeSelectionChangingEventArgs(Context uiJob, WorkbookView workbookView, IRange range) : base(uiJob, workbookView) {
		_range = range;
	}

	public bool Cancel { get { return _cancel; } set { _cancel = value; } }
	public IRange RangeSelection { get { return _range; } }

	IRange _range;
	bool _cancel;
}

public class ShapeSelectionChangingEventArgs : WorkbookViewEventArgs {
	 internal ShapeSelectionChangingEventArgs(Context uiJob, WorkbookView workbookView, IShapeRange shapeRange) : base(uiJob, workbookView) {
		 _shapeRange = shapeRange;
	 }

	 public bool Cancel { get { return _cancel; } set { _cancel = value; } }
	 public IShapeRange ShapeSelection { get { return _shapeRange; } }

	 IShapeRange _shapeRange;
	 bool _cancel;
}

public class ShapeSelectionChangedEventArgs : WorkbookViewEventArgs {
	 internal ShapeSelectionChangedEventArgs(Context uiJob, WorkbookView workbookView, IShapeRange shapeRange) : base(uiJob, workbookView) {
		 _shapeRange = shapeRange;
	 }
	 public IShapeRange ShapeSelection { get { return _shapeRange; } }

	 readonly IShapeRange _shapeRange;
}


/// <summary>
/// All fields are readonly, and the internal constructor lets only this assembly create instances.
/// Handlers can read the shape, the action type and the control but cannot replace them.
/// </summary>
public class ShapeActionEventArgs : WorkbookViewEventArgs {
	 internal ShapeActionEventArgs(Context uiJob, WorkbookView workbookView, SpreadsheetGear.Shapes.IShape shape, ShapeActionType shapeActionType, Control control) : base(uiJob, workbookView) {
		 _shape = shape;
		 _shapeActionType = shapeActionType;
		 _control = control;
	 }
	 public Control Control { get { return _control; } }
	 public SpreadsheetGear.Shapes.IShape Shape { get { return _shape; } }
	 public ShapeActionType ShapeActionType { get { return _shapeActionType; } }

	 readonly SpreadsheetGear.Shapes.IShape _shape;
	 readonly ShapeActionType _shapeActionType;
	 readonly Control _control;
}

/// <summary>
/// This derives from System.EventArgs directly rather than WorkbookViewEventArgs, so it carries
/// neither the context nor the view. The internal constructor means only this assembly creates
/// instances.
/// </summary>
public class ScrollPositionChangedEventArgs : System.EventArgs {
	internal ScrollPositionChangedEventArgs() { }
}

/// <summary>
/// ShowErrorEventArgs class.
/// </summary>
public class ShowErrorEventArgs : WorkbookViewEventArgs {
	internal ShowErrorEventArgs(Context uiJob, WorkbookView workbookView) : base(uiJob, workbookView) { }
	/// <summary>
	/// Message to show.
	/// </summary>
	public string Message { get { return null != _message ? _message : ""; } set { _message = value; } }
	/// <summary>
	/// Caption for MessageBox.Show.
	/// </summary>
	public string Caption { get { return null != _caption ? _caption : ""; } set { _caption = value; } }
	public bool Handled { get { return _handled; } set { _handled = value; } }

	/// <summary>
	/// The fields may stay null, but Message and Caption substitute an empty string, so readers of
	/// those properties never get null.
	/// </summary>
	bool _handled;
	string _message;
	string _caption;
}
} // Namespace.
