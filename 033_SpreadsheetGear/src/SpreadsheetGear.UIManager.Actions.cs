#pragma warning disable 644
using System;

using System.Windows.Forms;

using SpreadsheetGear;
using SpreadsheetGear.Shapes;
using SpreadsheetGear.Windows.Forms;

/// <summary>⁝ Do not use in external development code</summary>
internal class ShapeActionHandler : ShapeHandlerBase
{
    #region Internal Constructors (1)

    /// <summary>Create a new shape action handler</summary>
    /// <param name="view">Parent workbook view</param>
    /// <param name="layout">Layout information</param>
    internal ShapeActionHandler(WorkbookViewBase view, LayoutInfo layout) : base(view, layout)
    {
    }
    #endregion


    /// <summary>
    /// Every shape action is reported as handled; left maps to SingleClick, anything else to
    /// RightClicked.
    /// </summary>
    internal override ActionResult HandleShapeAction(Context context, IShape shape, Boolean left)
    {
        ActionControl.FireShapeAction(shape, left ? ShapeActionType.SingleClick : ShapeActionType.RightClicked, null);
        return ActionHelper.Handled;
    }

    #region Private Properties (1)
    /// <summary>Returns the parent control cast as a WorkbookView</summary>
    private WorkbookView ActionControl { get { return (WorkbookView)ActionCtrl; } }
    #endregion
}
