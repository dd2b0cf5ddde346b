/*
 * Shows a grid of color swatches from a FillColorPicker and exposes it through IFilterPicker. The
 * control takes its size from the picker and its selected swatch from the current button. The
 * picker is created lazily in GetItemSource, so members that read colorSource directly need
 * GetItemSource or DefaultSize to have run first.
 */
using System.Collections.Generic;
using System.Drawing;

internal class ColorFilterPicker : ChangeNotifier<PickerButton>, IFilterPicker
{
    private FillColorPicker colorSource;

    public ColorFilterPicker()
    {
    }

    internal override IItemSource<PickerButton> GetItemSource()
    {
        // colorSource is assigned only here, so the first call creates the picker and every later
        // call returns the same instance.
        if (colorSource == null)
        {
            colorSource = new FillColorPicker();
        }
        return colorSource;
    }

    internal List<ColorSwatch> SelectedItems
    {
        get { return colorSource.Colors; }
    }

    internal void SetSelectedItems(List<ColorSwatch> colors)
    {
        colorSource.SetColors(colors);
        // Resetting Size after the colors change gives the control the PickerSize that the picker
        // reports for the new set.
        Size = DefaultSize;
        Invalidate();
    }

    internal ColorSwatch SelectedItem
    {
        get
        {
            PickerButton button = this.CurrentButton;
            if (button == null)
            {
                return null;
            }
            return button.Source;
        }
    }

    internal void SelectItem(ColorSwatch swatch)
    {
        // Selects the first button whose swatch IsSameAs the given one.
        base.SelectFirst(button => button.Source.IsSameAs(swatch));
    }

    internal SpreadsheetGear.IWorksheet ActiveSheet
    {
        get { return colorSource.Worksheet; }
    }

    internal void SetActiveSheet(SpreadsheetGear.IWorksheet worksheet)
    {
        colorSource.SetWorksheet(worksheet);
    }

    protected override Size DefaultSize
    {
        get
        {
            // Makes sure the picker exists, because DefaultSize can be read before anything else
            // has created it.
            GetItemSource();
            return colorSource.PickerSize;
        }
    }

    private PickerButton CurrentButton
    {
        get { return CurrentItem(); }
    }

    List<ColorSwatch> IFilterPicker.SelectedColors
    {
        get { return SelectedItems; }
        set { this.SetSelectedItems(value); }
    }

    string IFilterPicker.Name
    {
        get { return Name; }
        set { Name = value; }
    }

    ColorSwatch IFilterPicker.SelectedColor
    {
        get { return this.SelectedItem; }
        set { this.SelectItem(value); }
    }
}
