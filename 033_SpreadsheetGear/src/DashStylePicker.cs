/// <summary>
/// Shows the dash-style list as a control that keeps its own item provider, so the dash color can
/// be read and set. The selected style is read from the selected item and set by matching a style.
/// </summary>
internal class DashStylePicker : ItemControlBase<DashStyleItem>
{
    /// <summary>
    /// Assigned only in CreateItemProvider. DashColor reads it, so it is null until that method has
    /// run.
    /// </summary>
    private DashStyleItemProvider itemProvider;

    public DashStylePicker() : base()
    {
    }

    internal override IItemProvider<DashStyleItem> CreateItemProvider() {
        return itemProvider = new DashStyleItemProvider();
    }

    internal System.Drawing.Color DashColor
    {
        get
        {
            return itemProvider.ItemColor;
        }
        set
        {
            // Repaints only when the color actually changes.
            if (itemProvider.ItemColor != value) {
                itemProvider.ItemColor = value;
                Invalidate();
            }
        }
    }

    internal SpreadsheetGear.Shapes.LineDashStyle DashStyle
    {
        get
        {
            DashStyleItem ex = SelectedItem;
            if (ex == null) {
                // Falls back to Solid when no item is selected.
                return SpreadsheetGear.Shapes.LineDashStyle.Solid;
            }
            return ex.Style;
        }
        set
        {
            // Passes a predicate that matches items by their dash style.
            SelectItem(item => item.Style == value);
        }
    }

    protected override System.Drawing.Size DefaultSize
    {
        get
        {
            return DashStyleItemProvider.PickerSize;
        }
    }

    private DashStyleItem SelectedItem
    {
        get
        {
            return GetSelectedItem();
        }
    }
}
