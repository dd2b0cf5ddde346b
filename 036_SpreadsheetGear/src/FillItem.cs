/*
 * Represents one swatch in the fill picker. It holds its index and FillColor and has an empty
 * label. When the picker has a worksheet attached to a workbook set, it paints its color with a
 * ContentPainter through a render context built for that worksheet. It then calls the base method
 * ᜀ with the same arguments.
 */
using System.ComponentModel.Design;
using System.Drawing;
using System.Drawing.Design;
using System.Windows.Forms.Design;
using System.Windows.Forms.Design.Behavior;
using System.Windows.Forms;

using SpreadsheetGear;

// For internal use only.
internal class FillItem : ItemButtonBase
{
    // Methods
    internal FillItem(FillPicker picker, int index, FillColor fillColor) : base(index)
    {
        this.picker = picker;
        this.fillColor = fillColor;
    }

    // Properties
    [System.Runtime.CompilerServices.SpecialName]
    internal FillColor FillColor()
    {
        return this.fillColor;
    }

    [System.Runtime.CompilerServices.SpecialName]
    internal global::SpreadsheetGear.IWorksheet Worksheet()
    {
        // The worksheet is read from the picker at each call, so a worksheet set later applies on
        // the next draw.
        return this.picker.Worksheet();
    }

    [System.Runtime.CompilerServices.SpecialName]
    internal override string GetLabel()
    {
        return string.Empty;
    }

    internal override void DrawItem(System.Drawing.Graphics graphics, System.Drawing.Rectangle bounds, bool isSelected, bool isHighlighted)
    {
        // Without a worksheet or a WorkbookSet, the color fill is skipped and only ᜀ is called.
        if (this.Worksheet() != null && this.Worksheet().WorkbookSet != null)
        {
            // The render context is disposed when the using block ends, right after the painter
            // has used it.
            using (RenderContext2 context = SpreadsheetUiHelpers.ᜀ(graphics, this.Worksheet()))
            {
                ContentPainter painter = new ContentPainter();
                CellRange rect = DrawingHelper.ᜀ(bounds);
                painter.ᜀ(this.FillColor(), ref rect);
                painter.ᜅ(context);
            }
        }
        this.ᜀ(graphics, bounds, isSelected, isHighlighted);
    }


    // Fields
    private FillPicker picker;
    private FillColor fillColor;
}
