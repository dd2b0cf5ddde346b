/*
 * Builds the option panel for a selected control shape. The constructor hands the designer-created
 * fields to a ControlFormatBinding. RefreshControls then shows or hides those fields using the
 * option flags of the current selection, and finally asks the binding to refresh.
 */
using System.Collections.Generic;
using System.Windows.Forms;

internal partial class PanelShapeRangeControl : PanelBase
{
    public PanelShapeRangeControl() : this(null)
    {
    }

    internal PanelShapeRangeControl(ParentHost parentHost) : base(parentHost)
    {
        // InitializeComponent must run first, because the binding below is given these fields,
        // which are null until then.
        InitializeComponent();
        // The buttons are handed to the binding in the order unchecked, checked, indeterminate.
        List<RadioButton> checkedValueButtons = new List<RadioButton>(3);
        checkedValueButtons.Add(radioButtonUnchecked);
        checkedValueButtons.Add(radioButtonChecked);
        checkedValueButtons.Add(radioButtonIndeterminate);
        controlFormatBinding = new ShapeFormatBinding.ControlFormatBinding(GetWorkbookView(), this, GetPanelHost(), textBoxText, textBoxLinkedCell, textBoxListFillRange, textBoxDropDownLines, numericUpDownMinimum, numericUpDownMaximum, numericUpDownSmallChange, numericUpDownLargeChange, checkedValueButtons);
    }

    internal override void RefreshControls()
    {
        // With no selection, visibility and enabled states stay as they were, and only the binding
        // is refreshed.
        if (GetShapeFormat().HasSelection())
        {
            ControlOptionFlags options = GetShapeFormat().GetControlOptions();
            bool hasText = (options & ControlOptionFlags.Text) != 0;
            bool hasLinkedCell = (options & ControlOptionFlags.LinkedCell) != 0;
            bool hasListFillRange = (options & ControlOptionFlags.ListFillRange) != 0;
            bool hasDropDownLines = (options & ControlOptionFlags.DropDownLines) != 0;
            bool hasScrollValues = (options & ControlOptionFlags.ScrollValues) != 0;
            bool hasLargeChange = (options & ControlOptionFlags.LargeChange) != 0;
            bool hasCheckedValue = (options & ControlOptionFlags.CheckedValue) != 0;
            bool allowsIndeterminate = (options & ControlOptionFlags.Indeterminate) != 0;
            labelText.Visible = hasText;
            textBoxText.Visible = hasText;
            labelLinkedCell.Visible = hasLinkedCell;
            textBoxLinkedCell.Visible = hasLinkedCell;
            labelListFillRange.Visible = hasListFillRange;
            textBoxListFillRange.Visible = hasListFillRange;
            labelDropDownLines.Visible = hasDropDownLines;
            textBoxDropDownLines.Visible = hasDropDownLines;
            tableLayoutPanelScrollValues.Visible = hasScrollValues;
            // Large change is disabled rather than hidden, so the scroll grid keeps all four rows
            // when only ScrollValues is set.
            labelLargeChange.Enabled = hasLargeChange;
            numericUpDownLargeChange.Enabled = hasLargeChange;
            tableLayoutPanelCheckedValues.Visible = hasCheckedValue;
            radioButtonIndeterminate.Enabled = allowsIndeterminate;
            // A section header shows only when a field under it is visible. For example, flags
            // holding just ScrollValues show "Value" and hide "Properties".
            lineLabelProperties.Visible = hasText | hasLinkedCell | hasListFillRange | hasDropDownLines;
            lineLabelValue.Visible = hasScrollValues | hasCheckedValue;
        }
        controlFormatBinding.Refresh();
    }

    internal override string Instructions
    {
        get { return "Select or enter control options"; }
    }
}
