/*
 * Lays out and drives a 10-column colour grid: a base row of ten theme colours, five rows of their
 * tints and shades, a row of ten standard colours, and Automatic, None and More Colors entries
 * placed in the theme header row. Items are created once with fixed indices that equal their
 * positions in the item list, and much of the code reaches items through those indices.
 * SetWorkbook supplies the workbook whose theme drives the shade rows, the swatch colours and the
 * tooltips, while the visibility setters repack the special entries against the right edge. Static
 * helpers name colours for tooltips and read tint amounts back from a ColorValue.
 */
using SpreadsheetGear;
using SpreadsheetGear.Themes;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

internal class ColorPalette : ItemHostBase<ColorMenuItem>
{
    /// <summary>
    /// Index layout used throughout: 0 to 9 base theme colours, 10 to 59 tint and shade rows, 60 to
    /// 69 standard colours, 70 Automatic, 71 None, 72 More Colors.
    /// </summary>
    private const int ColumnCount = 10;
    private const int ShadeRowCount = 5;
    private const int StandardColorsFirstIndex = 60;
    private const int ThemeItemCount = 60;
    private const int StandardColorCount = 10;
    private const int AutomaticItemIndex = 70;
    private const int NoneItemIndex = 71;
    private const int MoreColorsItemIndex = 72;
    private const int GridRowCount = 7;
    private const int GridColumnCount = 10;
    private const int HeightInRows = 9;
    private static readonly int ItemWidth;
    private static readonly int ItemHeight;
    private static readonly int ColumnStep;
    private static readonly int RowStep;
    private static readonly int Spacing;
    /// <summary>
    /// Set in the static constructor: ten columns plus side spacing wide, and nine rows plus three
    /// spacings high (top, the gap under the base theme row, and bottom).
    /// </summary>
    internal static readonly System.Drawing.Size PreferredSize;
    private static SpreadsheetGear.Themes.ColorSchemeIndex[] SchemeIndices;
    private static float[] blackShades;
    private static float[] darkShades;
    private static float[] mediumShades;
    private static float[] lightShades;
    private static float[] whiteShades;
    private static SpreadsheetGear.Drawing.Color[] standardColors;
    private System.Drawing.Rectangle themeHeaderBounds;
    private System.Drawing.Rectangle standardHeaderBounds;
    private GradientModel workbook;
    private bool inSheet;

    internal ColorPalette()
    {
        // Headers span all ten columns; the standard header sits below the header row, the six
        // theme rows and the extra gap, at Spacing * 2 + RowStep * 7.
        int width = ColumnStep * 10 - 1;
        this.themeHeaderBounds = new System.Drawing.Rectangle(Spacing, Spacing, width, ItemHeight);
        this.standardHeaderBounds = new System.Drawing.Rectangle(Spacing, Spacing * 2 + RowStep * 7, width, ItemHeight);
    }

    internal override System.Collections.Generic.List<ColorMenuItem> BuildItems()
    {
        // Items are added in index order so that list position equals index, which AutomaticItem,
        // UpdateThemeShades and the other index lookups depend on.
        System.Collections.Generic.List<ColorMenuItem> list = new System.Collections.Generic.List<ColorMenuItem>(10 * 6 + 3);
        // Row -1 is the base theme row just under the header; rows 0 to 4 are the shade rows, set
        // apart from it by one extra Spacing.
        int top = Spacing + RowStep;
        for (int i = -1; i < 5; i++)
        {
            int left = Spacing;
            if (i == 0)
            {
                top += Spacing;
            }
            for (int j = 0; j < 10; j++)
            {
                ColorMenuItem themeItem = new ColorMenuItem((i + 1) * 10 + j, this);
                // Every theme cell starts as the plain scheme colour of its column;
                // UpdateThemeShades later replaces items 10 to 59 when a theme exists.
                themeItem.SetCurrentColor(new ColorValue(ColorPalette.SchemeIndices[j]));
                themeItem.SetBounds(new System.Drawing.Rectangle(left, top, ColorPalette.ItemWidth, ColorPalette.ItemHeight));
                list.Add(themeItem);
                left += ColorPalette.ColumnStep;
            }
            top += ColorPalette.RowStep;
        }
        // Skips the standard-colours header row.
        top += ColorPalette.RowStep;
        int column = ColorPalette.Spacing;
        for (int k = 0; k < 10; k++)
        {
            ColorMenuItem standardItem = new ColorMenuItem(60 + k, this);
            standardItem.SetCurrentColor(new ColorValue((SpreadsheetGear.Color)standardColors[k]));
            standardItem.SetBounds(new System.Drawing.Rectangle(column, top, ColorPalette.ItemWidth, ColorPalette.ItemHeight));
            list.Add(standardItem);
            column += ColorPalette.ColumnStep;
        }
        // The special entries start in columns 7, 8 and 9 of the header row; ArrangeSpecialItems
        // moves them once a visibility setter runs.
        column = ColorPalette.Spacing + ColorPalette.ColumnStep * 7;
        top = ColorPalette.Spacing;
        ColorMenuItem automaticItem = new ColorMenuItem(70, this);
        // If no workbook is set yet, SetChoice stores Transparent for this item.
        automaticItem.SetChoice(ColorChoice.Automatic);
        automaticItem.SetBounds(new System.Drawing.Rectangle(column, top, ColorPalette.ItemWidth, ColorPalette.ItemHeight));
        list.Add(automaticItem);
        column += ColorPalette.ColumnStep;
        ColorMenuItem noneItem = new ColorMenuItem(71, this);
        noneItem.SetChoice(ColorChoice.None);
        noneItem.SetBounds(new System.Drawing.Rectangle(column, top, ColorPalette.ItemWidth, ColorPalette.ItemHeight));
        list.Add(noneItem);
        column += ColorPalette.ColumnStep;
        ColorMenuItem moreColorsItem = new ColorMenuItem(72, this);
        moreColorsItem.SetBounds(new System.Drawing.Rectangle(column, top, ColorPalette.ItemWidth, ColorPalette.ItemHeight));
        list.Add(moreColorsItem);
        return list;
    }

    /// <summary>
    /// Picks a shade table for each column from the HSL brightness of the theme's scheme colour:
    /// exactly 0 uses black, below 0.2 dark, below 0.8 medium, below 1 light, and 1 white. Does
    /// nothing without a theme.
    /// </summary>
    private void UpdateThemeShades()
    {
        if (this.ActiveTheme() != null)
        {
            for (int i = 0; i < 10; i++)
            {
                float[] shades = null;
                System.Drawing.Color drawingColor = SpreadsheetGear.Drawing.Color.GetDrawingColor(this.ActiveTheme().GetSchemeColor(ColorPalette.SchemeIndices[i]).RGB);
                float brightness = drawingColor.GetBrightness();
                if (brightness == 0f)
                {
                    shades = ColorPalette.blackShades;
                }
                else if (brightness < 0.2)
                {
                    shades = ColorPalette.darkShades;
                }
                else if (brightness < 0.8)
                {
                    shades = ColorPalette.mediumShades;
                }
                else if (brightness < 1f)
                {
                    shades = ColorPalette.lightShades;
                }
                else
                {
                    shades = ColorPalette.whiteShades;
                }
                for (int j = 0; j < 5; j++)
                {
                    // Row j + 1 of column i; for example j = 0, i = 4 is item 14.
                    ColorMenuItem item = this.Items()[10 * (j + 1) + i];
                    ColorValue.ColorBuilder builder = new ColorValue.ColorBuilder(ColorPalette.SchemeIndices[i]);
                    float amount = shades[j];
                    // Negative amounts darken by luminance modulation (-0.25 gives LumMod 0.75);
                    // positive ones lighten (0.8 gives LumMod 0.2 plus LumOff 0.8). A zero amount
                    // adds nothing and leaves the plain scheme colour.
                    if (amount < 0f)
                    {
                        builder.Add(new ColorValue.ColorAdjustment(ColorValue.ColorAdjustment.AdjustmentKind.LuminanceModulation, 1f + amount));
                    }
                    else if (amount > 0f)
                    {
                        builder.Add(new ColorValue.ColorAdjustment(ColorValue.ColorAdjustment.AdjustmentKind.LuminanceModulation, 1f - amount));
                        builder.Add(new ColorValue.ColorAdjustment(ColorValue.ColorAdjustment.AdjustmentKind.LuminanceOffset, amount));
                    }
                    item.SetCurrentColor(builder.Build());
                }
            }
        }
    }

    /// <summary>
    /// Reads back the amount UpdateThemeShades encoded: a single LumMod m gives m - 1 (negative,
    /// darker), LumMod followed by LumOff gives the offset (positive, lighter), and any other shape
    /// gives 0.
    /// </summary>
    private static double GetShadeAmount(ColorValue color)
    {
        if (color.AdjustmentCount() == 1)
        {
            if (color.AdjustmentKindAt(0) == ColorValue.ColorAdjustment.AdjustmentKind.LuminanceModulation)
            {
                return color.AdjustmentValueAt(0) - 1d;
            }
        }
        else if (color.AdjustmentCount() == 2 && color.AdjustmentKindAt(0) == ColorValue.ColorAdjustment.AdjustmentKind.LuminanceModulation && color.AdjustmentKindAt(1) == ColorValue.ColorAdjustment.AdjustmentKind.LuminanceOffset)
        {
            return (double)color.AdjustmentValueAt(1);
        }
        return 0.0;
    }

    /// <summary>
    /// When any special entry is visible, navigation runs on an 8-row, 10-column grid whose extra
    /// first row holds the visible specials in its last cells; otherwise the plain 7-row grid is
    /// used.
    /// </summary>
    internal override int MoveSelection(int index, bool horizontal, bool forward)
    {
        bool automaticVisible = this.AutomaticItem().IsVisible();
        bool noneVisible = this.NoneItem().IsVisible();
        bool moreColorsVisible = this.MoreColorsItem().IsVisible();
        if (automaticVisible || noneVisible || moreColorsVisible)
        {
            List<ItemButtonBase> list = new List<ItemButtonBase>();
            if (automaticVisible)
            {
                list.Add(this.AutomaticItem());
            }
            if (noneVisible)
            {
                list.Add(this.NoneItem());
            }
            if (moreColorsVisible)
            {
                list.Add(this.MoreColorsItem());
            }
            // The visible specials fill the last cells of the virtual row: with all three visible
            // firstSpecial is 7, so Automatic (70, shifted to 80) maps to cell 7, None to 8 and
            // More Colors to 9.
            int firstSpecial = 10 - list.Count;
            // Shifts palette indices down one virtual row, so item 0 becomes cell 10.
            index += 10;
            for (int i = 0; i < list.Count; i++)
            {
                if (index == list[i].Index() + 10)
                {
                    index = firstSpecial + i;
                }
            }
            index = SpreadsheetUiHelpers.MoveInGrid(index, 8, 10, horizontal, forward);
            // Results in the real rows shift back; cell 25 returns item 15.
            if (index >= 10)
            {
                return index - 10;
            }
            // For cells left of the specials, a horizontal-forward move returns the cell number as
            // is, a vertical-forward move jumps to the first visible special, a vertical-backward
            // move resets to 0 before the final 7-row move, and a horizontal-backward move carries
            // its value into that final move.
            if (index < firstSpecial)
            {
                if (horizontal)
                {
                    if (forward)
                    {
                        return index;
                    }
                }
                else if (forward)
                {
                    if (index < firstSpecial)
                    {
                        return list[0].Index();
                    }
                }
                else
                {
                    index = 0;
                }
            }
            else
            {
                // Cells at or past firstSpecial return the special item in that slot.
                return list[index - firstSpecial].Index();
            }
        }
        return SpreadsheetUiHelpers.MoveInGrid(index, 7, 10, horizontal, forward);
    }

    internal override void DrawPalette(System.Drawing.Graphics graphics, bool enabled)
    {
        // The theme header's rule stops Spacing + 1 pixels before Automatic or None when either is
        // visible, since they sit in the header row.
        int right = this.themeHeaderBounds.Right;
        if (this.IsAutomaticItemVisible())
        {
            right = System.Math.Min(right, this.AutomaticItem().Left() - ColorPalette.Spacing - 1);
        }
        if (this.IsNoneItemVisible())
        {
            right = System.Math.Min(right, this.NoneItem().Left() - ColorPalette.Spacing - 1);
        }
        this.DrawGroupHeader(graphics, this.themeHeaderBounds, "Theme colors", right, enabled);
        this.DrawGroupHeader(graphics, this.standardHeaderBounds, "Standard colors", this.standardHeaderBounds.Right, enabled);

        foreach (ColorMenuItem item in this.Items())
        {
            item.Draw(graphics, enabled);
        }
    }

    private void DrawGroupHeader(System.Drawing.Graphics graphics, System.Drawing.Rectangle bounds, string text, int right, bool enabled)
    {
        // The text starts 4 pixels in; one short rule runs from just left of the bounds to the
        // text start, and a second from the text's right edge, less one pixel, to right, both at
        // the vertical middle.
        int lineStart = bounds.X + 4;
        System.Drawing.Size size = SpreadsheetUiHelpers.DrawText(graphics, System.Drawing.FontStyle.Regular, bounds, text, enabled, lineStart);
        int lineEnd = lineStart;
        lineStart = bounds.X - 1;
        int middle = bounds.Y + bounds.Height / 2;
        graphics.DrawLine(System.Drawing.SystemPens.ControlDark, lineStart, middle, lineEnd, middle);
        lineStart = lineEnd + size.Width - 1;
        lineEnd = right;
        graphics.DrawLine(System.Drawing.SystemPens.ControlDark, lineStart, middle, lineEnd, middle);
    }

    internal GradientModel Workbook()
    {
        return this.workbook;
    }

    internal Theme ActiveTheme()
    {
        if (this.Workbook() == null)
        {
            return null;
        }
        return this.Workbook().Theme();
    }

    internal bool IsInSheet()
    {
        return this.inSheet;
    }

    /// <summary>
    /// The shade rows are recomputed only here, so a new workbook takes effect through this call.
    /// </summary>
    internal void SetWorkbook(GradientModel model, bool sheet)
    {
        this.workbook = model;
        this.inSheet = sheet;
        this.UpdateThemeShades();
    }

    internal bool IsAutomaticItemVisible()
    {
        return this.AutomaticItem().IsVisible();
    }

    internal void SetAutomaticItemVisible(bool visible)
    {
        this.AutomaticItem().SetVisible(visible);
        this.ArrangeSpecialItems();
    }

    internal bool IsNoneItemVisible()
    {
        return this.NoneItem().IsVisible();
    }

    internal void SetNoneItemVisible(bool visible)
    {
        this.NoneItem().SetVisible(visible);
        this.ArrangeSpecialItems();
    }

    internal bool IsMoreColorsItemVisible()
    {
        return this.MoreColorsItem().IsVisible();
    }

    internal void SetMoreColorsItemVisible(bool visible)
    {
        this.MoreColorsItem().SetVisible(visible);
        this.ArrangeSpecialItems();
    }

    private void ArrangeSpecialItems()
    {
        // Packs the visible specials against column 9: More Colors stays there, None moves one
        // column left only when More Colors is visible, and Automatic one column left of None only
        // when None is visible. With More Colors hidden, None lands in column 9 and Automatic in
        // column 8; a hidden entry shares its neighbour's slot.
        this.MoreColorsItem().SetLeft(Spacing + ColumnStep * 9);
        this.NoneItem().SetLeft(this.MoreColorsItem().Left() - (this.MoreColorsItem().IsVisible() ? ColumnStep : 0));
        this.AutomaticItem().SetLeft(this.NoneItem().Left() - (this.NoneItem().IsVisible() ? ColumnStep : 0));
    }

    private ColorMenuItem AutomaticItem()
    {
        // Valid only after BuildItems has filled Items(), since index equals list position.
        return this.Items()[70];
    }

    private ColorMenuItem NoneItem()
    {
        return this.Items()[71];
    }

    private ColorMenuItem MoreColorsItem()
    {
        return this.Items()[72];
    }

    public static bool IsAutomaticItem(ColorMenuItem item)
    {
        return item.Index() == 70;
    }

    public static bool IsNoneItem(ColorMenuItem item)
    {
        return item.Index() == 71;
    }

    public static bool IsMoreColorsItem(ColorMenuItem item)
    {
        return item.Index() == 72;
    }

    /// <summary>
    /// Squared colour distance with weights that follow the mean red: red counts more when both
    /// reds are high, blue more when they are low, and green has a fixed weight of 4. The square
    /// root is skipped, which keeps the ordering. Black against pure red gives meanRed 127 and red
    /// 255, so 639 * 65025 &gt;&gt; 8 = 162308.
    /// </summary>
    internal static int ColorDistance(System.Drawing.Color first, System.Drawing.Color second)
    {
        int meanRed = first.R + second.R >> 1;
        int red = first.R - second.R;
        int green = first.G - second.G;
        int blue = first.B - second.B;
        return ((512 + meanRed) * red * red >> 8) + 4 * green * green + ((767 - meanRed) * blue * blue >> 8);
    }

    /// <summary>
    /// Returns the input's own name when it is a named non-system colour. Otherwise an exact black
    /// match is returned at once, and if not, all named colours are scanned, skipping system, empty
    /// and zero-alpha entries, and the closest by ColorDistance is kept. Ties keep the earlier enum
    /// value, and the input's alpha plays no part.
    /// </summary>
    internal static System.Drawing.KnownColor FindNearestKnownColor(System.Drawing.Color color)
    {
        if (color.IsKnownColor && !color.IsSystemColor)
        {
            return color.ToKnownColor();
        }
        System.Drawing.KnownColor knownColor = System.Drawing.KnownColor.Black;
        int distance = ColorPalette.ColorDistance(color, System.Drawing.Color.FromKnownColor(knownColor));
        if (distance != 0)
        {
            foreach (System.Drawing.KnownColor candidate in System.Enum.GetValues(typeof(System.Drawing.KnownColor)))
            {
                System.Drawing.Color candidateColor = System.Drawing.Color.FromKnownColor(candidate);
                if (!candidateColor.IsSystemColor && !candidateColor.IsEmpty && candidateColor.A != 0)
                {
                    int candidateDistance = ColorPalette.ColorDistance(color, candidateColor);
                    if (candidateDistance < distance)
                    {
                        knownColor = candidate;
                        distance = candidateDistance;
                        // An exact match cannot be beaten, so the scan stops.
                        if (distance == 0)
                        {
                            break;
                        }
                    }
                }
            }
            return knownColor;
        }
        return knownColor;
    }

    /// <summary>
    /// Walks backwards so each insert leaves the positions still to visit unchanged. A space goes
    /// before any capital that follows a non-capital, so "LightSeaGreen" becomes "Light Sea Green",
    /// and the first character never gets one.
    /// </summary>
    private static string InsertSpaces(string text)
    {
        int position = text.Length;
        while (position-- > 1)
        {
            if (char.IsUpper(text[position]) && !char.IsUpper(text[position - 1]))
            {
                text = text.Insert(position, " ");
            }
        }
        return text;
    }

    internal static string GetTooltip(ColorMenuItem item, Theme theme)
    {
        if (ColorPalette.IsAutomaticItem(item))
        {
            return "Automatic";
        }
        if (ColorPalette.IsNoneItem(item))
        {
            return "None";
        }
        if (ColorPalette.IsMoreColorsItem(item))
        {
            return "More Colors...";
        }
        ColorValue color = item.CurrentColor();
        // Standard colours (60 to 69) are named after the nearest named colour to their resolved
        // value.
        if (item.Index() >= 60)
        {
            return ColorPalette.InsertSpaces(ColorPalette.FindNearestKnownColor(SpreadsheetGear.Drawing.Color.GetDrawingColor(color.GetColor(theme))).ToString());
        }
        // Theme cells take the name of the nearest colour to the column's base scheme colour,
        // followed by the column's theme name from ThemeColorNames.
        string text = ColorPalette.InsertSpaces(ColorPalette.FindNearestKnownColor(SpreadsheetGear.Drawing.Color.GetDrawingColor(theme.GetSchemeColor(color.SchemeIndex()).RGB)).ToString());
        text = text + ", " + SpreadsheetUiHelpers.ThemeColorNames[item.Index() % 10];
        if (item.Index() >= 10)
        {
            double amount = ColorPalette.GetShadeAmount(color);
            // Rounds half away from zero: LumMod 0.75 gives -0.25 and "Darker 25%", LumOff 0.8
            // gives "Lighter 80%"; an amount that rounds to 0 adds nothing.
            int percent = (int)(amount * 100.0 + 0.5 * (double)System.Math.Sign(amount));
            if (percent < 0)
            {
                text = text + ", " + string.Format("Darker {0}%", -percent);
            }
            else if (percent > 0)
            {
                text = text + ", " + string.Format("Lighter {0}%", percent);
            }
        }
        return text;
    }

    /// <summary>
    /// Returns false for non-scheme colours and for any adjustments other than one LumMod or a
    /// LumMod followed by a LumOff; a scheme colour with no adjustments succeeds with 0.
    /// </summary>
    internal static bool TryGetTintAmount(ColorValue color, out float amount)
    {
        amount = 0f;
        if (color.ModelKind() != ColorValue.ColorModelKind.Scheme)
        {
            return false;
        }
        if (color.HasAdjustments())
        {
            int count = color.AdjustmentCount();
            if (count != 1)
            {
                if (count != 2)
                {
                    return false;
                }
                if (color.AdjustmentKindAt(0) != ColorValue.ColorAdjustment.AdjustmentKind.LuminanceModulation || color.AdjustmentKindAt(1) != ColorValue.ColorAdjustment.AdjustmentKind.LuminanceOffset)
                {
                    return false;
                }
                float modulation = color.AdjustmentValueAt(0);
                if (modulation < 0f || modulation > 1f)
                {
                    return false;
                }
                float offset = color.AdjustmentValueAt(1);
                // The pair counts as a tint only when the offset equals 1 - modulation to five
                // decimals, as with LumMod 0.2 and LumOff 0.8.
                if ((int)((1f - modulation) * 100000f + 0.5) != (int)(offset * 100000f + 0.5))
                {
                    return false;
                }
                amount = offset;
            }
            else
            {
                if (color.AdjustmentKindAt(0) != ColorValue.ColorAdjustment.AdjustmentKind.LuminanceModulation)
                {
                    return false;
                }
                float modulation = color.AdjustmentValueAt(0);
                if (modulation < 0f || modulation > 1f)
                {
                    return false;
                }
                amount = (int)((modulation - 1f) * 100000f + 0.5) / 100000f;
            }
        }
        return true;
    }

    static ColorPalette()
    {
        ColorPalette.SchemeIndices = new SpreadsheetGear.Themes.ColorSchemeIndex[]
        {
        SpreadsheetGear.Themes.ColorSchemeIndex.Background1,
        SpreadsheetGear.Themes.ColorSchemeIndex.Text1,
        SpreadsheetGear.Themes.ColorSchemeIndex.Background2,
        SpreadsheetGear.Themes.ColorSchemeIndex.Text2,
        SpreadsheetGear.Themes.ColorSchemeIndex.Accent1,
        SpreadsheetGear.Themes.ColorSchemeIndex.Accent2,
        SpreadsheetGear.Themes.ColorSchemeIndex.Accent3,
        SpreadsheetGear.Themes.ColorSchemeIndex.Accent4,
        SpreadsheetGear.Themes.ColorSchemeIndex.Accent5,
        SpreadsheetGear.Themes.ColorSchemeIndex.Accent6
        };
        // Per-row amounts for UpdateThemeShades, top shade row first; positive values lighten and
        // negative ones darken. Black and dark colours get only lightening rows, light and white
        // only darkening rows, and medium three lighter and two darker.
        ColorPalette.blackShades = new float[]
        {
        0.5f,
        0.35f,
        0.25f,
        0.15f,
        0.05f
        };
        ColorPalette.darkShades = new float[]
        {
        0.9f,
        0.75f,
        0.5f,
        0.25f,
        0.1f
        };
        ColorPalette.mediumShades = new float[]
        {
        0.8f,
        0.6f,
        0.4f,
        -0.25f,
        -0.5f
        };
        ColorPalette.lightShades = new float[]
        {
        -0.1f,
        -0.25f,
        -0.5f,
        -0.75f,
        -0.9f
        };
        ColorPalette.whiteShades = new float[]
        {
        -0.05f,
        -0.15f,
        -0.25f,
        -0.35f,
        -0.5f
        };
        ColorPalette.standardColors = new SpreadsheetGear.Drawing.Color[]
        {
        SpreadsheetGear.Drawing.Color.FromArgb(255, 192, 0, 0),
        SpreadsheetGear.Drawing.Color.FromArgb(255, 255, 0, 0),
        SpreadsheetGear.Drawing.Color.FromArgb(255, 255, 192, 0),
        SpreadsheetGear.Drawing.Color.FromArgb(255, 255, 255, 0),
        SpreadsheetGear.Drawing.Color.FromArgb(255, 146, 208, 80),
        SpreadsheetGear.Drawing.Color.FromArgb(255, 0, 176, 80),
        SpreadsheetGear.Drawing.Color.FromArgb(255, 0, 176, 240),
        SpreadsheetGear.Drawing.Color.FromArgb(255, 0, 112, 192),
        SpreadsheetGear.Drawing.Color.FromArgb(255, 0, 32, 96),
        SpreadsheetGear.Drawing.Color.FromArgb(255, 112, 48, 160)
        };
        // Item size is 85% of the default control height; 20 gives 17-pixel squares with an
        // 18-pixel step, so cells sit one pixel apart.
        ColorPalette.Spacing = 4;
        ColorPalette.ItemWidth = SpreadsheetUiHelpers.DefaultControlHeight * 85 / 100;
        ColorPalette.ItemHeight = ColorPalette.ItemWidth;
        ColorPalette.ColumnStep = ColorPalette.ItemWidth + 1;
        ColorPalette.RowStep = ColorPalette.ItemHeight + 1;
        // For 17-pixel items this gives 18 * 10 + 8 - 1 = 187 wide and 18 * 9 + 12 - 1 = 173 high.
        ColorPalette.PreferredSize = new System.Drawing.Size(ColorPalette.ColumnStep * 10 + ColorPalette.Spacing * 2 - 1, ColorPalette.RowStep * 9 + ColorPalette.Spacing * 3 - 1);
    }
}
