/*
 * Hosts a fill color picker in a bindable button and also acts as an IFillPickerSource. Each
 * interface member just forwards to the matching method here. The color list, the selected color
 * and the worksheet are all passed through to the picker. Setting a new color list resizes the
 * button to the picker's recalculated grid and repaints it. Selecting a color picks the item whose
 * color matches.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Drawing;
using System.Drawing.Design;
using System.Windows.Forms.Design;
using System.Windows.Forms.Design.Behavior;
using System.Windows.Forms;

using SpreadsheetGear;

// For internal use only.
internal class FillButton : BindableWrapper<FillItem>, IFillPickerSource
{

    // Methods
    internal override ItemHostBase<FillItem> ᤚ()
    {
        // The picker is created lazily and reused, so DefaultSize can call this repeatedly without
        // replacing it.
        if (this.picker == null)
        {
            this.picker = new FillPicker();
        }
        return this.picker;
    }

    // Properties
    [System.Runtime.CompilerServices.SpecialName]
    internal System.Collections.Generic.List<FillColor> FillColors()
    {
        return this.picker.Colors();
    }

    [System.Runtime.CompilerServices.SpecialName]
    internal void SetFillColors(System.Collections.Generic.List<FillColor> value)
    {
        // SetColors on the picker recalculates its grid size, so the DefaultSize read on the next
        // line already reflects the new list.
        this.picker.SetColors(value);
        this.Size = this.DefaultSize;
        this.Invalidate();
    }

    [System.Runtime.CompilerServices.SpecialName]
    internal FillColor SelectedColor()
    {
        FillItem item = this.SelectedItem();
        if (item == null)
        {
            // Returns null when no item is selected.
            return null;
        }
        return item.FillColor();
    }

    [System.Runtime.CompilerServices.SpecialName]
    internal void SetSelectedColor(FillColor color)
    {
        FillColorMatcher matcher = new FillColorMatcher();
        matcher.color = color;
        // The predicate is true for items whose FillColor's ᜀ returns true against the requested
        // color.
        base.ᜀ(new System.Predicate<FillItem>(matcher.Matches));
    }

    [System.Runtime.CompilerServices.SpecialName]
    internal global::SpreadsheetGear.IWorksheet Worksheet()
    {
        return this.picker.Worksheet();
    }

    [System.Runtime.CompilerServices.SpecialName]
    internal void SetWorksheet(global::SpreadsheetGear.IWorksheet value)
    {
        this.picker.SetWorksheet(value);
    }

    // Properties
    protected override Size DefaultSize
    {
        get
        {
            // Creates the picker if needed so GridSize is not read through a null field.
            this.ᤚ();
            return this.picker.GridSize();
        }
    }

    [System.Runtime.CompilerServices.SpecialName]
    private FillItem SelectedItem()
    {
        return this.ᜍ();
    }

    /// <summary>
    /// The explicit IFillPickerSource members below each forward to the matching method on this
    /// class.
    /// </summary>
    [System.Runtime.CompilerServices.SpecialName]
    System.Collections.Generic.List<FillColor> IFillPickerSource.ᜀ()
    {
        return this.FillColors();
    }

    [System.Runtime.CompilerServices.SpecialName]
    void IFillPickerSource.ᜀ(System.Collections.Generic.List<FillColor> colors)
    {
        this.SetFillColors(colors);
    }

    string IFillPickerSource.Name
    {
        get { return Name; }
        set { Name = value; }
    }

    [System.Runtime.CompilerServices.SpecialName]
    FillColor IFillPickerSource.ᜁ()
    {
        return this.SelectedColor();
    }

    [System.Runtime.CompilerServices.SpecialName]
    void IFillPickerSource.ᜀ(FillColor value)
    {
        this.SetSelectedColor(value);
    }


    // Fields
    private FillPicker picker;

    private sealed class FillColorMatcher
    {
        // Methods
        internal bool Matches(FillItem item)
        {
            return item.FillColor().ᜀ(this.color);
        }

        // Fields
        public FillColor color;
    }
}
