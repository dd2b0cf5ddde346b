/*
 * A single swatch cell of a FillColorPicker. It holds its swatch, reads the worksheet from its
 * owner picker, and draws the swatch fill and then the frame.
 */
using System.Drawing;

internal class PickerButton : ItemFrame
{
    private FillColorPicker owner;
    private ColorSwatch swatch;

    internal PickerButton(FillColorPicker owner, int index, ColorSwatch swatch) : base(index)
    {
        this.owner = owner;
        this.swatch = swatch;
    }

    internal ColorSwatch Source
    {
        get { return swatch; }
    }

    internal SpreadsheetGear.IWorksheet Worksheet
    {
        get { return owner.Worksheet; }
    }

    internal override string Label
    {
        // The label is empty, so the button is shown by its color alone.
        get { return string.Empty; }
    }

    internal override void DrawContent(Graphics graphics, Rectangle bounds, bool selected, bool hot)
    {
        // The swatch is painted only when the owner has a worksheet with a workbook set. The frame
        // is drawn in every case, so a button without a sheet still shows its outline.
        if (Worksheet != null && Worksheet.WorkbookSet != null)
        {
            using (GraphicsScope scope = PickerLayout.CreateScope(graphics, Worksheet))
            {
                SwatchPainter painter = new SwatchPainter();
                ColorRect rect = RegionHelper.ToColorRect(bounds);
                painter.SetColor(this.Source, ref rect);
                ((IFocusHost)painter).Render(scope);
            }
        }
        this.DrawFrame(graphics, bounds, selected, hot);
    }
}
