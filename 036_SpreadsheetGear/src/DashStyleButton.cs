/*
 * Hosts a dash style picker inside a bindable button. The picker is built by the overridden
 * factory, and the button's color and dash style members read from or write to that picker. A
 * color change repaints the button, but only when the color actually differs. Setting a dash style
 * selects the item whose style matches. With nothing selected, the style reads as Solid.
 */
using global::System;
using global::System.Collections.Generic;

using global::System.Drawing;
using global::System.Drawing.Design;
using global::System.Drawing.Drawing2D;
using global::System.ComponentModel;
using global::System.Runtime.InteropServices;
using global::System.Windows.Forms.Design;
using global::System.Windows.Forms;
using global::System.Windows.Forms.Design.Behavior;

using global::SpreadsheetGear.Shapes;

// For internal use only.
internal class DashStyleButton : BindableWrapper<DashStyleItem>
{
    // Methods
    internal override ItemHostBase<DashStyleItem> ᤚ()
    {
        // The picker field stays null until this factory runs, and Color, SetColor and DashStyle
        // use it without a null check.
        return this.picker = new DashStylePicker();
    }

    // Properties
    [System.Runtime.CompilerServices.SpecialName]
    internal System.Drawing.Color Color()
    {
        return this.picker.PickerColor();
    }

    [System.Runtime.CompilerServices.SpecialName]
    internal void SetColor(System.Drawing.Color color)
    {
        // Comparing first means an unchanged color causes no repaint.
        if (this.picker.PickerColor() != color)
        {
            this.picker.SetPickerColor(color);
            this.Invalidate();
        }
    }

    [System.Runtime.CompilerServices.SpecialName]
    internal global::SpreadsheetGear.Shapes.LineDashStyle DashStyle()
    {
        DashStyleItem item = this.SelectedItem();
        if (item == null)
        {
            // An empty selection reports Solid rather than null, so callers always get a usable
            // style.
            return global::SpreadsheetGear.Shapes.LineDashStyle.Solid;
        }
        return item.DashStyle();
    }

    [System.Runtime.CompilerServices.SpecialName]
    internal void SetDashStyle(global::SpreadsheetGear.Shapes.LineDashStyle dashStyle)
    {
        // The matcher keeps the wanted style so its Matches method can act as a predicate: true
        // only for items whose DashStyle equals that value.
        DashStyleMatcher matcher = new DashStyleMatcher();
        matcher.dashStyle = dashStyle;
        this.ᜀ(new global::System.Predicate<DashStyleItem>(matcher.Matches));
    }

    // Properties
    protected override global::System.Drawing.Size DefaultSize
    {
        get
        {
            // Uses the picker's fixed grid size, so the button opens at exactly the picker's
            // dimensions.
            return DashStylePicker.GridSize;
        }
    }

    [System.Runtime.CompilerServices.SpecialName]
    private DashStyleItem SelectedItem()
    {
        return this.ᜍ();
    }


    // Fields
    private DashStylePicker picker;

    /// <summary>
    /// Holds the target style for the predicate built in SetDashStyle.
    /// </summary>
    private sealed class DashStyleMatcher
    {
        // Methods
        internal bool Matches(DashStyleItem item)
        {
            return (item.DashStyle() == this.dashStyle);
        }

        // Fields
        public global::SpreadsheetGear.Shapes.LineDashStyle dashStyle;
    }
}
