/*
 * Collects the design-time Type references for the Silverlight build. One part is a list of
 * Silverlight Toolkit control types that is built on first use. The other part is a set of static
 * fields holding the SpreadsheetGear WorkbookView type and the types of its parts. A separate
 * static helper reads WorkbookSetState from a value typed only as object, so callers that hold an
 * untyped reference can still get that state.
 */
using System;
using System.Collections.Generic;
using SpreadsheetGear.Windows.Controls;
using SWC = System.Windows.Controls;
using SWCP = System.Windows.Controls.Primitives;

namespace SpreadsheetGear.Windows.Silverlight.Design.Types
{
    /// <summary>
    /// This class is encapsulates things that cannot be properly encapsulated within <see cref="HelperLibrary"/>
    /// such as types and enums that don't have a parallel cross platform interface, or code files
    /// that have compile time errors on particular frameworks when included or excluded from the project
    /// </summary>
    class SilverlightTypes
    {        
        /// <summary>
        /// Backing store for SilverlightToolkitTypes; it stays null until the getter first runs and
        /// is never reset afterwards.
        /// </summary>
        private static List<Type> _SilverlightToolkitTypes;
        /// <summary>
        /// Gets a List of types that are part of the Silverlight Toolkit
        /// </summary>
        public static List<Type> SilverlightToolkitTypes
        {
            get
            {
                // The list is built only on the first read; every later read skips this block and
                // returns the same List instance, so any change a caller makes to it is seen by
                // all later callers.
                if (_SilverlightToolkitTypes == null)
                {
                    _SilverlightToolkitTypes = new List<Type>();
                    _SilverlightToolkitTypes.Add(typeof(SWC.ContextMenu));
                    _SilverlightToolkitTypes.Add(typeof(SWC.MenuItem));
                    _SilverlightToolkitTypes.Add(typeof(SWC.Separator));
                    _SilverlightToolkitTypes.Add(typeof(SWC.DomainUpDown));
                    _SilverlightToolkitTypes.Add(typeof(SWC.NumericUpDown));
                    // Types taken from the Primitives namespace (SWCP) are mixed in with the SWC
                    // controls; the list keeps no grouping by namespace and holds 27 entries in
                    // this order.
                    _SilverlightToolkitTypes.Add(typeof(SWCP.LinearClipper));
                    _SilverlightToolkitTypes.Add(typeof(SWC.Rating));
                    _SilverlightToolkitTypes.Add(typeof(SWC.RatingItem));
                    _SilverlightToolkitTypes.Add(typeof(SWC.ButtonSpinner));
                    _SilverlightToolkitTypes.Add(typeof(SWC.ListTimePickerPopup));
                    _SilverlightToolkitTypes.Add(typeof(SWC.RangeTimePickerPopup));
                    _SilverlightToolkitTypes.Add(typeof(SWC.TimePicker));
                    _SilverlightToolkitTypes.Add(typeof(SWC.TimeUpDown));
                    _SilverlightToolkitTypes.Add(typeof(SWC.BusyIndicator));
                    _SilverlightToolkitTypes.Add(typeof(SWC.DockPanel));
                    _SilverlightToolkitTypes.Add(typeof(SWC.DragDecorator));
                    _SilverlightToolkitTypes.Add(typeof(SWC.ListBoxDragDropTarget));
                    _SilverlightToolkitTypes.Add(typeof(SWC.PanelDragDropTarget));
                    _SilverlightToolkitTypes.Add(typeof(SWC.TreeViewDragDropTarget));
                    _SilverlightToolkitTypes.Add(typeof(SWC.HeaderedContentControl));
                    _SilverlightToolkitTypes.Add(typeof(SWC.Expander));
                    _SilverlightToolkitTypes.Add(typeof(SWC.GlobalCalendar));
                    _SilverlightToolkitTypes.Add(typeof(SWCP.GlobalCalendarButton));
                    _SilverlightToolkitTypes.Add(typeof(SWCP.GlobalCalendarDayButton));
                    _SilverlightToolkitTypes.Add(typeof(SWCP.GlobalCalendarItem));
                    _SilverlightToolkitTypes.Add(typeof(SWC.TreeViewItemCheckBox));
                    _SilverlightToolkitTypes.Add(typeof(SWC.WrapPanel));
                }
                // The same cached instance is returned on every call.
                return _SilverlightToolkitTypes;
            }
        }

        // Control HelperLibraryInterface is draw code for
        public static readonly Type WorkbookViewType = typeof(WorkbookView);

        // The control types the designer needs
        public static readonly Type FormulaBarType = typeof(FormulaBar);
        /// <summary>
        /// Each of these fields is set once when the class is first initialized and cannot be
        /// reassigned, so comparisons against them always see the same Type objects.
        /// </summary>
        public static readonly Type ColumnHeaderType = typeof(ColumnHeader);
        public static readonly Type DropDownButtonType = typeof(DropDownButton);
        public static readonly Type SheetTabType = typeof(SheetTab);
        public static readonly Type SheetPresenterType = typeof(SheetPresenter);
        public static readonly Type HorizontalScrollbarsPresenterType = typeof(HorizontalScrollbarsPresenter);
        public static readonly Type VerticalScrollbarsPresenterType = typeof(VerticalScrollbarsPresenter);
        public static readonly Type SpinnerType = typeof(Spinner);
        public static readonly Type RowHeaderType = typeof(RowHeader);
        public static readonly Type SheetTabScrollButtonType = typeof(SheetTabScrollButton);
        
    }

    // Since we added workbooksetstate
    static public class WorkbookViewHelper
    {
        /// <summary>
        /// Accepts object rather than WorkbookView, so the caller needs no compile-time reference
        /// to the control type.
        /// </summary>
        static internal string GetWorkbookSetState(object workbookViewObject)
        {
            // The "as" cast yields null for a null argument or for any object that is not a
            // WorkbookView, and reading WorkbookSetState on that null then throws
            // NullReferenceException; nothing is caught here.
            return (workbookViewObject as WorkbookView).WorkbookSetState;
        }
    }

}
