/*
 * Loads eight cursors once and shares them as read-only static fields. Each cursor comes from a
 * resource embedded in the assembly that holds WorkbookView, under a name such as
 * Cursors.AutoFill.cur. The Cursor(Type, string) constructor looks that name up relative to the
 * type's namespace.
 */
using System;
using System.Windows.Forms;

using SpreadsheetGear.Windows.Forms;



class SheetCursors {
  internal static readonly Cursor AutoFillCursor;
  internal static readonly Cursor CrossHairCursor;
  internal static readonly Cursor DownArrowCursor;
  internal static readonly Cursor RightArrowCursor;
  internal static readonly Cursor ResizeWECursor;
  internal static readonly Cursor ResizeNSCursor;
  internal static readonly Cursor UnhideWECursor;
  internal static readonly Cursor UnhideNSCursor;

  /// <summary>
  /// Runs before the first use of any field. An exception from one load makes the whole type fail
  /// to initialize.
  /// </summary>
  static SheetCursors() {
    Type resourceType = typeof(WorkbookView);
    AutoFillCursor = new Cursor(resourceType, "Cursors.AutoFill.cur");
    CrossHairCursor = new Cursor(resourceType, "Cursors.CrossHair.cur");
    DownArrowCursor = new Cursor(resourceType, "Cursors.DownArrow.cur");
    RightArrowCursor = new Cursor(resourceType, "Cursors.RightArrow.cur");
    ResizeWECursor = new Cursor(resourceType, "Cursors.ResizeWE.cur");
    ResizeNSCursor = new Cursor(resourceType, "Cursors.ResizeNS.cur");
    UnhideWECursor = new Cursor(resourceType, "Cursors.UnhideWE.cur");
    UnhideNSCursor = new Cursor(resourceType, "Cursors.UnhideNS.cur");
    return;
  }
}
