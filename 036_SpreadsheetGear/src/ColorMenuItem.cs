/*
 * Represents one cell of a colour palette: a colour swatch, the Automatic or None entry, or the
 * More Colors entry, told apart by the index checks on ColorPalette. Each cell keeps its own
 * ColorValue and asks the owning palette for the workbook, its theme and the in-sheet flag, which
 * it needs to turn that value into a drawable colour, a choice or a tooltip. When no theme is
 * available, swatches get no fill and tooltips are empty.
 */
using SpreadsheetGear;
using SpreadsheetGear.Drawing;
using SpreadsheetGear.Themes;
using System;
using System.Drawing;
using System.Windows.Forms;

internal class ColorMenuItem : ItemButtonBase
{
    private ColorPalette palette;
    private ColorValue currentColor = new ColorValue(SpreadsheetGear.Colors.Empty);

    internal ColorMenuItem(int index, ColorPalette owner) : base(index)
    {
        palette = owner;
    }

    internal override bool ClosesMenuOnClick()
    {
        // Picking More Colors opens a dialog instead of making a choice, so only that entry leaves
        // the menu open.
        return !ColorPalette.IsMoreColorsItem(this);
    }

    internal Theme Theme()
    {
        return palette.ActiveTheme();
    }

    internal GradientModel Workbook()
    {
        return palette.Workbook();
    }

    private bool IsInSheet()
    {
        return palette.IsInSheet();
    }

    internal override bool ShowMoreColors()
    {
        if (ColorPalette.IsMoreColorsItem(this))
        {
            System.Windows.Forms.ColorDialog colorDialog = new System.Windows.Forms.ColorDialog();
            ColorMenuItem selectedItem = palette.SelectedItem();
            // The dialog starts at the colour of the currently selected cell, resolved through the
            // theme; with no selection or no theme it keeps the dialog's default.
            if (selectedItem != null && this.Theme() != null)
            {
                colorDialog.Color = SpreadsheetGear.Drawing.Color.GetDrawingColor(selectedItem.CurrentColor().GetColor(this.Theme()));
            }
            colorDialog.FullOpen = true;
            if (colorDialog.ShowDialog() != System.Windows.Forms.DialogResult.OK)
            {
                return false;
            }
            ColorValue chosenColor = new ColorValue(SpreadsheetGear.Drawing.Color.GetSpreadsheetGearColor(colorDialog.Color));
            // The chosen colour is stored on this More Colors cell itself, and the change notice
            // is raised only when it differs; OK still returns true when the colour is unchanged.
            if (!chosenColor.Equals(this.CurrentColor()))
            {
                this.SetCurrentColor(chosenColor);
                base.NotifyChanged(false);
            }
            return true;
        }
        return base.ShowMoreColors();
    }

    internal ColorValue CurrentColor()
    {
        return currentColor;
    }

    internal void SetCurrentColor(ColorValue color)
    {
        currentColor = color;
    }

    internal ColorChoice Choice()
    {
        // Automatic and None are fixed by index; other cells convert their stored colour with the
        // theme, and report None when there is no theme.
        if (ColorPalette.IsAutomaticItem(this))
        {
            return ColorChoice.Automatic;
        }
        if (ColorPalette.IsNoneItem(this))
        {
            return ColorChoice.None;
        }
        if (this.Theme() != null)
        {
            return currentColor.ToChoice(this.Theme());
        }
        return ColorChoice.None;
    }

    internal void SetChoice(ColorChoice choice)
    {
        currentColor = this.ResolveColor(choice);
    }

    internal ColorValue ResolveColor(ColorChoice choice)
    {
        // With no workbook set on the palette the choice cannot be resolved, so Transparent is
        // stored instead.
        if (this.Workbook() == null)
        {
            return new ColorValue(SpreadsheetGear.Colors.Transparent);
        }
        return choice.ToColorValue(this.Workbook(), this.IsInSheet());
    }

    internal override string ToolTipText()
    {
        if (this.Theme() == null)
        {
            return string.Empty;
        }
        return ColorPalette.GetTooltip(this, this.Theme());
    }

    internal override bool IsChecked()
    {
        return false;
    }

    internal override void DrawItem(System.Drawing.Graphics graphics, System.Drawing.Rectangle bounds, bool asText, bool enabled)
    {
        if (ColorPalette.IsAutomaticItem(this))
        {
            // The Automatic entry draws as its label in text mode, or as a bold A on the window
            // background in the grid.
            if (asText)
            {
                SpreadsheetUiHelpers.DrawText(graphics, System.Drawing.FontStyle.Regular, bounds, "Automatic", enabled);
                return;
            }
            graphics.FillRectangle(System.Drawing.SystemBrushes.Window, bounds);
            SpreadsheetUiHelpers.DrawText(graphics, System.Drawing.FontStyle.Bold, bounds, "A", enabled);
            return;
        }
        else if (ColorPalette.IsNoneItem(this))
        {
            if (asText)
            {
                SpreadsheetUiHelpers.DrawText(graphics, System.Drawing.FontStyle.Regular, bounds, "None", enabled);
                return;
            }
            graphics.FillRectangle(System.Drawing.SystemBrushes.Window, bounds);
            using (System.Drawing.Pen pen = new System.Drawing.Pen(System.Drawing.Color.Red, 2f))
            {
                // A red diagonal from bottom-left to top-right marks the None swatch.
                graphics.DrawLine(pen, bounds.X, bounds.Bottom - 1, bounds.Right - 1, bounds.Top);
                return;
            }
        }
        // More Colors uses its image only in grid mode; as text it falls through to the swatch
        // fill and frame, which shows any colour picked in the dialog.
        if (ColorPalette.IsMoreColorsItem(this) && !asText)
        {
            graphics.DrawImage(SpreadsheetGear.Windows.Forms.Properties.Resources.moreColors_Image, bounds);
            return;
        }
        if (this.Theme() != null)
        {
            ColorValue color = this.CurrentColor();
            if (color != null)
            {
                using (System.Drawing.SolidBrush solidBrush = new System.Drawing.SolidBrush(SpreadsheetGear.Drawing.Color.GetDrawingColor(color.GetColor(this.Theme()))))
                {
                    graphics.FillRectangle(solidBrush, bounds);
                }
            }
        }
        // The frame is drawn even when the missing theme prevented a fill.
        this.DrawFrame(graphics, bounds, asText, enabled);
    }
}
