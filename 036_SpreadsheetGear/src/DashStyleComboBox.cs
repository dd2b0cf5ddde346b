/*
 * Wraps a DashStyleButton in a combo-box style control and passes its Color, SetColor, DashStyle
 * and SetDashStyle calls on to that button, which in turn reads or writes its picker. The color
 * setter repaints this control as well as the button when the color changes.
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
internal class DashStyleComboBox : ButtonWrapperBase<DashStyleItem>
{
    // Methods
    internal override BindableWrapper<DashStyleItem> __nd1c3b3ca7bff156c1bf02be8()
    {
        // The button field is set only here, so Button() returns null until this factory has run.
        return this.button = new DashStyleButton();
    }

    // Properties
    [System.Runtime.CompilerServices.SpecialName]
    internal DashStyleButton Button()
    {
        return this.button;
    }

    [System.Runtime.CompilerServices.SpecialName]
    internal System.Drawing.Color Color()
    {
        return this.Button().Color();
    }

    [System.Runtime.CompilerServices.SpecialName]
    internal void SetColor(System.Drawing.Color color)
    {
        // The color is compared here too, so this control is invalidated only on a real change;
        // the button's SetColor repaints the button itself.
        if (this.Button().Color() != color)
        {
            this.Button().SetColor(color);
            this.Invalidate();
        }
    }

    [System.Runtime.CompilerServices.SpecialName]
    internal global::SpreadsheetGear.Shapes.LineDashStyle DashStyle()
    {
        return this.Button().DashStyle();
    }

    [System.Runtime.CompilerServices.SpecialName]
    internal void SetDashStyle(global::SpreadsheetGear.Shapes.LineDashStyle dashStyle)
    {
        // Unlike SetColor, nothing here invalidates this control.
        this.Button().SetDashStyle(dashStyle);
    }


    // Fields
    private DashStyleButton button;
}
