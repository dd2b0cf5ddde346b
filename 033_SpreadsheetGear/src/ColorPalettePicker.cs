/*
 * Shows a grid of color buttons: ColorPalettePicker gets its buttons from a ColorPaletteSource,
 * which lays the colors out at most four per row and caps them at 64. The source creates a default
 * red, green and blue list when none is set, recomputes the picker size whenever the list is
 * replaced, and maps arrow-key moves onto grid indices. Only GetPaletteSource and DefaultSize
 * create the source; the other picker members use it directly and need it to exist first.
 */
using System;
using System.Collections.Generic;
using SpreadsheetGear;
using SpreadsheetGear.Windows.Forms;

class ColorPalettePicker : ItemControlBase<PaletteButton>, INamedItemGroup {
    ColorPaletteSource source;
    public ColorPalettePicker() { }
    internal override IItemProvider<PaletteButton> GetPaletteSource() {
        if (source == null) { source = new ColorPaletteSource(); }
        return source;
    }
    internal List<ColorItem2> GetColors() { return source.GetColorItems(); }
    internal void SetColors(List<ColorItem2> colors) {
        source.SetColorItems(colors);
        Size = DefaultSize;
        Invalidate();
    }
    internal ColorItem2 GetSelectedColor() {
        var button = GetSelectedButton();
        return button == null ? null : button.GetColor();
    }
    /// <summary>
    /// Selects the button whose color IsSameAs the given one.
    /// </summary>
    internal void SelectColor(ColorItem2 color) { SelectWhere(button => button.GetColor().IsSameAs(color)); }
    internal IWorksheet GetWorksheet() { return source.GetWorksheet(); }
    internal void SetWorksheet(IWorksheet worksheet) { source.SetWorksheet(worksheet); }
    protected override System.Drawing.Size DefaultSize {
        get {
            GetPaletteSource();
            return source.GetButtonSize();
        }
    }
    PaletteButton GetSelectedButton() { return GetSelectedItem() as PaletteButton; }
    List<ColorItem2> INamedItemGroup.GetItems() { return GetColors(); }
    void INamedItemGroup.SetColors(List<ColorItem2> colors) { SetColors(colors); }
    string INamedItemGroup.Name { get { return Name; } set { Name = value; } }
    ColorItem2 INamedItemGroup.GetColors() { return GetSelectedColor(); }
    void INamedItemGroup.SelectColor(ColorItem2 color) { SelectColor(color); }
}
class ColorPaletteSource : IItemProvider<PaletteButton> {
    List<ColorItem2> colorItems;
    System.Drawing.Size size;
    const int MaxColumns = 4;
    const int MaxItems = 64;
    IWorksheet worksheet;
    internal ColorPaletteSource() { UpdateSize(); }
    /// <summary>
    /// Columns are min(item count, 4): 3 colors give 3 columns, 10 give 4.
    /// </summary>
    internal int GetColumnCount() { return Math.Min(GetItemCount(), MaxColumns); }
    internal int GetItemCount() { return Math.Min(GetColorItems().Count, MaxItems); }
    internal List<ColorItem2> GetColorItems() {
        if (colorItems == null) {
            colorItems = new List<ColorItem2>(3);
            colorItems.Add(new ColorItem2(Colors.Red));
            colorItems.Add(new ColorItem2(Colors.Green));
            colorItems.Add(new ColorItem2(Colors.Blue));
        }
        return colorItems;
    }
    internal void SetColorItems(List<ColorItem2> items) {
        colorItems = items;
        UpdateSize();
        RefreshItems();
    }
    /// <summary>
    /// Rows round up: 10 items in 4 columns give 10 / 4 = 2 plus one for the remainder 2, so 3
    /// rows; no items give 0 rows.
    /// </summary>
    internal int GetRowCount() {
        int rows = GetItemCount();
        int cols = GetColumnCount();
        if (cols == 0) { return 0; }
        int num_rows = rows / cols;
        if (rows % cols > 0) { num_rows++; }
        return num_rows;
    }
    internal System.Drawing.Size  GetButtonSize() { return size; }
    internal IWorksheet GetWorksheet() { return worksheet; }
    internal void SetWorksheet(IWorksheet value) { worksheet = value; }
    /// <summary>
    /// Buttons go left to right from the margin, and after num_columns of them x returns to the
    /// margin and y moves down one button height. With 10 items the last row holds buttons 8 and 9.
    /// </summary>
    internal override List<PaletteButton> BuildItems() {
        List<PaletteButton> buttons = new List<PaletteButton>(GetItemCount());

        int x = ContextMenuHelper.DefaultPickerMargin;
        int y = ContextMenuHelper.DefaultPickerMargin;
        int row = 0;

        GetRowCount();
        int num_columns = GetColumnCount();
        for (int i = 0; i < GetItemCount(); i++) {
            PaletteButton button = new PaletteButton(this, i, GetColorItems()[i]);
            button.SetBounds(new System.Drawing.Rectangle(
                x,
                y,
                ContextMenuHelper.FillPickerButtonWidth,
                ContextMenuHelper.FillPickerButtonHeight));

            x += ContextMenuHelper.FillPickerButtonWidth;
            row++;
            if (row >= num_columns) {
                row = 0;
                x = ContextMenuHelper.DefaultPickerMargin;
                y += ContextMenuHelper.FillPickerButtonHeight;
            }

            buttons.Add(button);
        }

        return buttons;
    }
    /// <summary>
    /// The grid helper can land on an empty cell of a partial last row; such an index becomes 0
    /// when wrapping, otherwise the last item. With 10 items, index 11 becomes 0 or 9.
    /// </summary>
    internal override int GetNextIndex(int index, bool vertical, bool wrap) {
        index = ContextMenuHelper.GetNextGridIndex(index, GetRowCount(), GetColumnCount(), vertical, wrap);
        int last = GetItemCount() - 1;
        if (index > last) {
            index = wrap ? 0 : last;
        }
        return index;
    }
    /// <summary>
    /// Width is button width × columns plus two margins, height is button height × rows plus two
    /// margins; for the default three colors that is 3 columns by 1 row.
    /// </summary>
    void UpdateSize() {
        size = new System.Drawing.Size(
            ContextMenuHelper.FillPickerButtonWidth * GetColumnCount() + ContextMenuHelper.DefaultPickerMargin * 2,
            ContextMenuHelper.FillPickerButtonHeight * GetRowCount() + ContextMenuHelper.DefaultPickerMargin * 2);
    }
}
