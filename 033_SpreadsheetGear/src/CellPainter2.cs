/*
 * Paints a cell overlay made of two optional parts: a horizontal bar fill with an optional dashed
 * axis line, and a small vector icon built from rectangles, ellipses, polygons, lines and pie
 * arcs. The outer element reads its bounds, flags and alignment from an ICellLayout. It creates a
 * BorderRenderer or an IconRenderer only when DrawStyled receives a set style or slot. At Draw
 * time each renderer first arranges its geometry in cell-local pixels and caches it until Reset,
 * then paints it shifted by an offset chosen from the chart type. Icon shapes are described in
 * ratios of a square icon box and converted to pixels when each shape is constructed.
 */
using System;
using System.Collections.Generic;
using SpreadsheetGear;
using SpreadsheetGear.Shapes;

/// <summary>
/// Overlay element that owns at most one border renderer and one icon renderer. Both are null until
/// the matching DrawStyled input arrives, and CopyFrom can set them back to null.
/// </summary>
internal class CellPainter2 : Rendering.ElementBase
{
    /// <summary>
    /// Source of the cell rectangle, layout flags and alignments. The renderers read it through
    /// Bounds, Flags and the align properties each time they arrange.
    /// </summary>
    private readonly CellPainter2.ICellLayout layout;

    private CellPainter2.IconRenderer icon;

    private CellPainter2.BorderRenderer border;

    internal CellPainter2(CellPainter2.ICellLayout layout)
    {
        this.layout = layout;
    }

    internal CellPainter2.BorderRenderer Border
    {
        get { return this.border; }
    }

    internal CellPainter2.IconRenderer Icon
    {
        get { return this.icon; }
    }

    internal bool HasBorder
    {
        get { return this.border != null; }
    }

    internal bool HasIcon
    {
        get { return this.icon != null; }
    }

    /// <summary>
    /// Returns 0 when no icon renderer exists. Otherwise it returns the slot's Index, which
    /// IconRenderer.Arrange uses as the starting pixel size of the icon.
    /// </summary>
    internal int IconIndex
    {
        get
        {
            if (!this.HasIcon)
            {
                return 0;
            }
            return this.icon.IconIndex;
        }
    }

    /// <summary>
    /// Cell rectangle from the layout. Its Width and Height size the bar area and place the icon,
    /// and its X and Y serve as draw offsets for some chart types.
    /// </summary>
    internal CellRange Bounds
    {
        get { return this.Layout.Bounds; }
    }

    internal CellPainter2.ICellLayout Layout
    {
        get { return this.layout; }
    }

    internal CellPainter2.LayoutKind Flags
    {
        get { return this.Layout.Flags; }
    }

    internal HAlign HorizontalAlign
    {
        get { return this.Layout.HorizontalAlign; }
    }

    internal VAlign VerticalAlign
    {
        get { return this.Layout.VerticalAlign; }
    }

    internal override ElementKind Kind
    {
        get { return ElementKind.CellOverlay; }
    }

    /// <summary>
    /// Clears each existing renderer's settings and cached geometry but keeps the renderer objects,
    /// so HasBorder and HasIcon stay true afterwards.
    /// </summary>
    internal void Reset()
    {
        if (this.HasBorder)
        {
            this.border.Reset();
        }
        if (this.HasIcon)
        {
            this.icon.Reset();
        }
    }

    /// <summary>
    /// Copies only the settings of the other element. A renderer missing on the source is dropped
    /// here. A renderer present on the source is created if needed and given the source's style or
    /// slot, and its geometry is rebuilt on the next Draw.
    /// </summary>
    internal override void CopyFrom(Rendering source)
    {
        base.CopyFrom(source);
        CellPainter2 other = source as CellPainter2;
        if (other.HasBorder)
        {
            this.EnsureBorder().CopyFrom(other.border);
        }
        else
        {
            this.border = null;
        }
        if (other.HasIcon)
        {
            this.EnsureIcon().CopyFrom(other.icon);
            return;
        }
        this.icon = null;
    }

    internal override void ResetAll()
    {
        this.Reset();
    }

    /// <summary>
    /// Icon-only entry point: the style stays Empty, so DrawStyled skips the border and only
    /// creates or updates the icon renderer.
    /// </summary>
    internal void DrawIcon(Cell cell, Icon iconKind, int iconIndex)
    {
        IconStyle style = IconStyle.Empty;
        IconSlot slot = IconSlot.Empty;
        slot.Icon = iconKind;
        slot.Index = iconIndex;
        this.DrawStyled(cell, ref style, ref slot);
    }

    /// <summary>
    /// Creates each renderer only when its input is set. An unset style or slot leaves that
    /// renderer, and anything it already holds, untouched. Setting a value clears the renderer's
    /// cached geometry, so the next Draw recomputes it.
    /// </summary>
    internal void DrawStyled(Cell cell, ref IconStyle style, ref IconSlot slot)
    {
        if (style.IsSet)
        {
            this.EnsureBorder().SetStyle(style);
        }
        if (slot.IsSet)
        {
            this.EnsureIcon().SetSlot(slot);
        }
    }

    internal override void Move(int dx, int dy)
    {
    }

    /// <summary>
    /// Chooses a pixel offset from the chart type reported for this element. Column shifts by
    /// Bounds.X, and by Bounds.Y only when the Outline flag is set. Line shifts by both. Bar uses
    /// no offset but wraps painting in a clip. Any other type draws at the stored cell-local
    /// positions.
    /// </summary>
    internal override void Draw(Cell cell)
    {
        int offsetX = 0;
        int offsetY = 0;
        bool clip = false;
        switch (cell.GetChartType(this))
        {
            case ChartType2.Column:
                offsetX = this.Bounds.X;
                if ((this.Flags & CellPainter2.LayoutKind.Outline) != CellPainter2.LayoutKind.None)
                {
                    offsetY = this.Bounds.Y;
                }
                break;
            case ChartType2.Line:
                offsetX = this.Bounds.X;
                offsetY = this.Bounds.Y;
                break;
            case ChartType2.Bar:
                clip = true;
                break;
            default:
                break;
        }
        // The clip is pushed inside a BeginElement/EndElement pair and popped only after both
        // renderers have painted, so the pop must stay after the icon draw.
        if (clip)
        {
            cell.BeginElement(this);
            this.PushClip(cell, true);
            cell.EndElement();
        }
        // The border is painted before the icon, so the icon lies on top of the fill.
        if (this.HasBorder)
        {
            this.border.Draw(cell, offsetX, offsetY);
        }
        if (this.HasIcon)
        {
            this.icon.Draw(cell, offsetX, offsetY);
        }
        if (clip)
        {
            this.PopClip(cell, true);
        }
    }

    /// <summary>
    /// Lazy creation used by DrawStyled and CopyFrom. The renderer keeps a back reference to this
    /// element for its bounds.
    /// </summary>
    private CellPainter2.BorderRenderer EnsureBorder()
    {
        if (!this.HasBorder)
        {
            this.border = new CellPainter2.BorderRenderer(this);
        }
        return this.border;
    }

    private CellPainter2.IconRenderer EnsureIcon()
    {
        if (!this.HasIcon)
        {
            this.icon = new CellPainter2.IconRenderer(this);
        }
        return this.icon;
    }

    /// <summary>
    /// Paints a horizontal bar whose extent comes from the style's MinRatio and MaxRatio,
    /// optionally with a vertical axis line and a border stroke.
    /// </summary>
    internal class BorderRenderer
    {
        private readonly CellPainter2 owner;

        /// <summary>
        /// Cached bar rectangle in cell-local pixels, empty until Arrange computes it.
        /// </summary>
        private CellRange bounds;

        /// <summary>
        /// Cached axis line endpoints, left empty when the style does not show an axis.
        /// </summary>
        private EdgeInset inset;

        private IconStyle style;

        internal BorderRenderer(CellPainter2 owner)
        {
            this.owner = owner;
        }

        internal bool HasInset
        {
            get { return !this.inset.IsEmpty; }
        }

        internal bool HasBounds
        {
            get { return !this.bounds.IsEmpty; }
        }

        /// <summary>
        /// True once Arrange has produced a bar or an axis. Arrange uses its negation so that it
        /// computes geometry only once per style.
        /// </summary>
        internal bool IsVisible
        {
            get { return this.HasInset || this.HasBounds; }
        }

        /// <summary>
        /// Set by SetStyle or CopyFrom. Arrange does nothing without it.
        /// </summary>
        internal bool HasFill
        {
            get { return this.style.IsSet; }
        }

        internal void Reset()
        {
            this.bounds = CellRange.Empty;
            this.inset = EdgeInset.Empty;
            this.style = IconStyle.Empty;
        }

        /// <summary>
        /// Takes the style but not the cached geometry, which is recomputed from this element's own
        /// layout at the next Draw.
        /// </summary>
        internal void CopyFrom(CellPainter2.BorderRenderer other)
        {
            this.Reset();
            this.style.CopyFrom(other.style);
        }

        internal void SetStyle(IconStyle style)
        {
            this.Reset();
            this.style = style;
        }

        /// <summary>
        /// Geometry is stored relative to the cell. The offset is applied before painting and its
        /// negation afterwards, so repeated Draw calls start from the same stored positions.
        /// </summary>
        internal void Draw(Cell cell, int offsetX, int offsetY)
        {
            this.Arrange(cell);
            bool shifted = offsetX != 0 || offsetY != 0;
            if (shifted)
            {
                this.bounds.Offset(offsetX, offsetY);
                this.inset.Offset(offsetX, offsetY);
            }
            if (this.HasInset)
            {
                cell.DrawEdge(this.CreateAxisPen(cell), this.inset);
            }
            // A bar whose width or height is zero or negative is skipped, for example when
            // MinRatio equals MaxRatio.
            if (this.HasBounds && this.bounds.Width > 0 && this.bounds.Height > 0)
            {
                cell.FillRectangle(this.CreateFill(cell), this.bounds);
                if (this.style.ShowBorder)
                {
                    // The stroke rectangle is one pixel narrower and shorter than the fill, so its
                    // right and bottom edges fall on the last filled pixels. A bar only one pixel
                    // wide or tall therefore gets no border.
                    CellRange outline = this.bounds;
                    int size = outline.Width;
                    outline.Width = size - 1;
                    size = outline.Height;
                    outline.Height = size - 1;
                    if (outline.Width > 0 && outline.Height > 0)
                    {
                        cell.StrokeRectangle(this.CreateBorderPen(cell), outline);
                    }
                }
            }
            if (shifted)
            {
                this.bounds.Offset(-offsetX, -offsetY);
                this.inset.Offset(-offsetX, -offsetY);
            }
        }

        /// <summary>
        /// Axis pen: one unit wide, flat, dashed, in the style's axis color.
        /// </summary>
        private PathStroke CreateAxisPen(Cell cell)
        {
            return cell.CreatePen(this.style.AxisColor, 1f, LineOptions.Flat, PathOptions.None, LineDashStyle.SysDash);
        }

        private PathStroke CreateBorderPen(Cell cell)
        {
            return cell.CreateSolidPen(this.style.BorderColor);
        }

        /// <summary>
        /// Gradient bars fade from the fill color at position 0 toward white, whose stop sits at
        /// 1.25, past the end of the 0 to 1 range. The angle is 180 in right-to-left mode, so the
        /// fade runs the other way.
        /// </summary>
        private ElementCollection CreateFill(Cell cell)
        {
            Color fillColor = this.style.FillColor;
            if (this.style.IsGradient)
            {
                GradientStop2[] stops = new GradientStop2[]{new GradientStop2(fillColor, 0f), new GradientStop2(Colors.White, 1.25f)};
                int angle = this.style.IsRightToLeft ? 180 : 0;
                FillModeTypes.GradientShape shape = FillModeTypes.GradientShape.Linear;
                FloatRect rect = new FloatRect(0f, 0f, 1f, 1f);
                FillModeTypes.GradientDirection mode = FillModeTypes.GradientDirection.Angle;
                GradientFill.GradientDirection direction = GradientFill.GradientDirection.Clamp;
                GradientFill gradient = new GradientFill(rect, mode, angle, direction);
                GradientStops area = new GradientStops(this.bounds);
                // The gradient area is the bar rectangle. The third FillOptions argument is true
                // for every chart type except Column, matching ShapeBase.DrawRatio.
                ChartType2 chartType = cell.GetChartType(this.Owner);
                FillOptions2.FillOptions options = new FillOptions2.FillOptions(area, true, chartType != ChartType2.Column);
                return cell.CreateGradientBrush(shape, stops, gradient, options);
            }
            return cell.CreateSolidBrush(fillColor);
        }

        private CellPainter2 Owner
        {
            get { return this.owner; }
        }

        /// <summary>
        /// Runs only when a style is set and no geometry is cached yet. Worked example,
        /// left-to-right with axis, cell 100×20, MinRatio 0, MaxRatio 0.5: barWidth is 97,
        /// barHeight 17, start 0, end 48.5, so left is 2, right 50, top 2, bottom 19. The axis goes
        /// at x 2 from y 1 to 20. Left and right then shift to 3 and 51 so the bar starts right of
        /// the axis, and clamping to 2..99 leaves them unchanged.
        /// </summary>
        private void Arrange(Cell cell)
        {
            if (this.HasFill && !this.IsVisible)
            {
                int padding = 2;
                int axisTop = 1;
                CellRange cellBounds = this.Owner.Bounds;
                int cellWidth = cellBounds.Width;
                int cellHeight = cellBounds.Height;
                // The usable width is the cell width minus padding on both sides, plus one pixel.
                // The height is derived the same way.
                int barWidth = cellWidth - padding * 2 + 1;
                int barHeight = cellHeight - padding * 2 + 1;
                double start = (double)barWidth * this.style.MinRatio;
                double end = (double)barWidth * this.style.MaxRatio;
                bool showAxis = this.style.ShowAxis;
                bool rightToLeft = this.style.IsRightToLeft;
                // In right-to-left mode the positions are mirrored across the bar area, so the
                // mirrored MaxRatio position becomes the left edge and the mirrored MinRatio
                // position becomes the right edge.
                if (rightToLeft)
                {
                    double swap = start;
                    start = (double)barWidth - end;
                    end = (double)barWidth - swap;
                }
                // The int casts truncate fractional ratio positions toward zero.
                int left = (int)((double)padding + start);
                int top = padding;
                int right = (int)((double)padding + end);
                int bottom = top + barHeight;
                // In right-to-left mode the axis sits at the right edge of the computed bar and
                // the bar is not shifted. With the numbers above, start becomes 48.5 and end 97,
                // giving left 50, right 99 and the axis at x 99.
                if (showAxis)
                {
                    int axisX = rightToLeft ? right : left;
                    int axisY = axisTop;
                    int axisBottom = cellHeight;
                    // The axis always runs from y 1 down to the full cell height, ignoring the bar
                    // padding.
                    this.inset = new EdgeInset(axisX, axisY, axisX, axisBottom);
                    if (!rightToLeft)
                    {
                        left++;
                        right++;
                    }
                }
                // Clamping keeps the bar inside the padded area even when ratios fall outside 0 to
                // 1 or the axis shift pushes right past padding plus barWidth.
                left = Math.Max(left, padding);
                right = Math.Min(right, padding + barWidth);
                this.bounds = CellRange.FromLTRB(left, top, right, bottom);
            }
        }
    }

    /// <summary>
    /// Builds a list of vector shapes for the slot's icon, sized and aligned within the cell. It
    /// paints them in list order, so later shapes cover earlier ones.
    /// </summary>
    internal class IconRenderer
    {
        private readonly CellPainter2 owner;

        /// <summary>
        /// Cached shapes in pixel coordinates, empty until Arrange runs and cleared by Reset.
        /// </summary>
        private readonly List<CellPainter2.IconRenderer.ShapeBase> shapes;

        private IconSlot slot;

        private CellRange iconBounds;

        /// <summary>
        /// Pen width for every shape outline, derived from the icon size in Arrange.
        /// </summary>
        private int outlineWidth;

        internal IconRenderer(CellPainter2 owner)
        {
            this.owner = owner;
            this.shapes = new List<CellPainter2.IconRenderer.ShapeBase>();
        }

        private int ShapeCount
        {
            get { return this.shapes.Count; }
        }

        internal bool HasShapes
        {
            get { return this.ShapeCount > 0; }
        }

        internal Icon Icon
        {
            get { return this.slot.Icon; }
        }

        internal int IconIndex
        {
            get { return this.slot.Index; }
        }

        internal bool IsEnabled
        {
            get { return this.slot.IsSet; }
        }

        internal void Reset()
        {
            // Clearing the shape list makes the next Arrange rebuild every shape from the slot.
            this.shapes.Clear();
            this.iconBounds = CellRange.Empty;
            this.slot = IconSlot.Empty;
            this.outlineWidth = 0;
        }

        /// <summary>
        /// Copies only the slot. Shapes are rebuilt from it at the next Draw.
        /// </summary>
        internal void CopyFrom(CellPainter2.IconRenderer other)
        {
            this.Reset();
            this.slot.CopyFrom(other.slot);
        }

        internal void SetSlot(IconSlot slot)
        {
            this.Reset();
            this.slot = slot;
        }

        /// <summary>
        /// Each shape is shifted by the offset, painted and shifted back, so the cached shapes stay
        /// in cell-local coordinates between calls.
        /// </summary>
        internal void Draw(Cell cell, int offsetX, int offsetY)
        {
            this.Arrange(cell);
            bool shifted = offsetX != 0 || offsetY != 0;
            for (int i = 0; i < this.ShapeCount; i++)
            {
                CellPainter2.IconRenderer.ShapeBase shape = this.shapes[i];
                if (shifted)
                {
                    shape.Offset(offsetX, offsetY);
                }
                shape.Paint(cell);
                if (shifted)
                {
                    shape.Offset(-offsetX, -offsetY);
                }
            }
        }

        private CellPainter2 Owner
        {
            get { return this.owner; }
        }

        private int OutlineWidth
        {
            get { return this.outlineWidth; }
        }

        private CellRange IconBounds
        {
            get { return this.iconBounds; }
        }

        /// <summary>
        /// Builds shapes once per slot: it runs only when a slot is set and the list is empty.
        /// Worked example with no transform, Index 41, cell 100×30 and left/top alignment: margin
        /// 0, size 40 after clearing the low bit, outline width max(round(1.6), 1) = 2, margin 2,
        /// so iconBounds is (2, 2, 40, 40). Centered instead, left is (100 - 40) / 2 = 30 and top
        /// is (30 - 40) / 2 = -5. The margin therefore only affects edge alignment.
        /// </summary>
        private void Arrange(Cell cell)
        {
            if (this.IsEnabled && !this.HasShapes)
            {
                ChartTransform transform = cell.GetTransform();
                // When the cell provides a transform, the base margin is its scaling of 24;
                // otherwise the margin starts at zero.
                int margin = transform != null ? transform.Scale(24) : 0;
                int size = this.IconIndex - margin;
                // Clearing the lowest bit makes the size even, so 41 becomes 40 and centred
                // placement divides evenly when the cell size is even too.
                size &= -2;
                // The outline is about 4 percent of the icon size but never below one pixel.
                this.outlineWidth = Math.Max((int)Math.Round((double)size * 0.04), 1);
                CellRange cellBounds = this.Owner.Bounds;
                // From here the margin also includes the outline width, which keeps edge-aligned
                // icons that much further from the cell edge.
                margin += this.outlineWidth;
                int left;
                switch (this.Owner.HorizontalAlign)
                {
                    case HAlign.Center:
                        left = (cellBounds.Width - size) / 2;
                        break;
                    case HAlign.Right:
                        left = cellBounds.Width - size - margin;
                        break;
                    // Any alignment other than Center or Right places the icon at the left margin.
                    default:
                        left = margin;
                        break;
                }
                int top;
                switch (this.Owner.VerticalAlign)
                {
                    case VAlign.Top:
                        top = margin;
                        break;
                    case VAlign.Center:
                        top = (cellBounds.Height - size) / 2;
                        break;
                    // Any vertical alignment other than Top or Center puts the icon at the bottom
                    // margin.
                    default:
                        top = cellBounds.Height - size - margin;
                        break;
                }
                // The icon box is square, and every shape constructor scales both axes by its
                // width.
                this.iconBounds = new CellRange(left, top, size, size);
                // Each case appends one or more shapes built from ratio coordinates inside
                // iconBounds. The three colors passed are fill, gradient accent and outline, and
                // null skips that part. An icon not listed adds nothing, so nothing paints and
                // Arrange runs again on every Draw.
                switch (this.Icon)
                {
                    // Arrow angles turn the upward arrow clockwise on screen: 45 points up-right,
                    // 90 right, 135 down-right and 180 down.
                    case Icon.GrayUpArrow:
                        this.AddArrow(new Color?(LightGray), new Color?(Gray), new Color?(DarkGray), 0.0);
                        break;
                    case Icon.GrayUpInclineArrow:
                        this.AddArrow(new Color?(LightGray), new Color?(Gray), new Color?(DarkGray), 45.0);
                        break;
                    case Icon.GraySideArrow:
                        this.AddArrow(new Color?(LightGray), new Color?(Gray), new Color?(DarkGray), 90.0);
                        break;
                    case Icon.GrayDownInclineArrow:
                        this.AddArrow(new Color?(LightGray), new Color?(Gray), new Color?(DarkGray), 135.0);
                        break;
                    case Icon.GrayDownArrow:
                        this.AddArrow(new Color?(LightGray), new Color?(Gray), new Color?(DarkGray), 180.0);
                        break;
                    case Icon.GreenUpArrow:
                        this.AddArrow(new Color?(LightGreen), new Color?(MediumGreen), new Color?(DarkGreen), 0.0);
                        break;
                    case Icon.YellowUpInclineArrow:
                        this.AddArrow(new Color?(LightYellow), new Color?(MediumYellow), new Color?(DarkYellow), 45.0);
                        break;
                    case Icon.YellowSideArrow:
                        this.AddArrow(new Color?(LightYellow), new Color?(MediumYellow), new Color?(DarkYellow), 90.0);
                        break;
                    case Icon.YellowDownInclineArrow:
                        this.AddArrow(new Color?(LightYellow), new Color?(MediumYellow), new Color?(DarkYellow), 135.0);
                        break;
                    case Icon.RedDownArrow:
                        this.AddArrow(new Color?(LightRed), new Color?(MediumRed), new Color?(DarkRed), 180.0);
                        break;
                    case Icon.BlackCircle:
                        this.AddCircle(new Color?(Black), null, new Color?(Black));
                        break;
                    case Icon.BlackCircleWithBorder:
                        this.AddCircle(new Color?(Gray), new Color?(Black), new Color?(Black));
                        break;
                    case Icon.GrayCircle:
                        this.AddCircle(new Color?(Silver), null, new Color?(Silver));
                        break;
                    case Icon.GreenCircle:
                        this.AddCircle(new Color?(LightGreen), new Color?(MediumGreen), new Color?(DarkGreen));
                        break;
                    case Icon.PinkCircle:
                        this.AddCircle(new Color?(Pink), null, new Color?(Pink));
                        break;
                    case Icon.RedCircle:
                        this.AddCircle(new Color?(Red), null, new Color?(Red));
                        break;
                    case Icon.RedCircleWithBorder:
                        this.AddCircle(new Color?(LightRed), new Color?(MediumRed), new Color?(DarkRed));
                        break;
                    case Icon.YellowCircle:
                        this.AddCircle(new Color?(LightYellow), new Color?(MediumYellow), new Color?(DarkYellow));
                        break;
                    case Icon.RedDiamond:
                        this.AddDiamond(new Color?(LightRed), new Color?(MediumRed), new Color?(DarkRed));
                        break;
                    case Icon.YellowTriangle:
                        this.AddWarningTriangle(new Color?(LightYellow), new Color?(MediumYellow), new Color?(DarkYellow));
                        break;
                    case Icon.GreenTrafficLight:
                        this.AddTrafficLight(new Color?(LightGreen), new Color?(MediumGreen), new Color?(DarkGreen));
                        break;
                    case Icon.YellowTrafficLight:
                        this.AddTrafficLight(new Color?(LightYellow), new Color?(MediumYellow), new Color?(DarkYellow));
                        break;
                    case Icon.RedTrafficLight:
                        this.AddTrafficLight(new Color?(LightRed), new Color?(MediumRed), new Color?(DarkRed));
                        break;
                    case Icon.GreenFlag:
                        this.AddFlag(new Color?(LightGreen), new Color?(MediumGreen), new Color?(DarkGreen));
                        break;
                    case Icon.YellowFlag:
                        this.AddFlag(new Color?(LightYellow), new Color?(MediumYellow), new Color?(DarkYellow));
                        break;
                    case Icon.RedFlag:
                        this.AddFlag(new Color?(LightRed), new Color?(MediumRed), new Color?(DarkRed));
                        break;
                    case Icon.GreenCheck:
                        this.AddCheck(new Color?(LightGreen), new Color?(MediumGreen), new Color?(DarkGreen));
                        break;
                    case Icon.GreenCheckSymbol:
                        this.AddCheckSymbol(new Color?(LightGreen), new Color?(MediumGreen), new Color?(DarkGreen));
                        break;
                    case Icon.YellowExclamation:
                        this.AddExclamation(new Color?(LightYellow), new Color?(MediumYellow), new Color?(DarkYellow));
                        break;
                    case Icon.YellowExclamationSymbol:
                        this.AddExclamationSymbol(new Color?(LightYellow), new Color?(MediumYellow), new Color?(DarkYellow));
                        break;
                    case Icon.RedCross:
                        this.AddCross(new Color?(LightRed), new Color?(MediumRed), new Color?(DarkRed));
                        break;
                    case Icon.RedCrossSymbol:
                        this.AddCrossSymbol(new Color?(LightRed), new Color?(MediumRed), new Color?(DarkRed));
                        break;
                    case Icon.ZeroBars:
                        this.AddBars(0);
                        break;
                    case Icon.OneBar:
                        this.AddBars(1);
                        break;
                    case Icon.TwoBars:
                        this.AddBars(2);
                        break;
                    case Icon.ThreeBars:
                        this.AddBars(3);
                        break;
                    case Icon.FourBars:
                        this.AddBars(4);
                        break;
                    case Icon.ZeroFilledBoxes:
                        this.AddBoxes(0);
                        break;
                    case Icon.OneFilledBox:
                        this.AddBoxes(1);
                        break;
                    case Icon.TwoFilledBoxes:
                        this.AddBoxes(2);
                        break;
                    case Icon.ThreeFilledBoxes:
                        this.AddBoxes(3);
                        break;
                    case Icon.FourFilledBoxes:
                        this.AddBoxes(4);
                        break;
                    // The quarter icons draw a black disc, then a white pie over part of it, then
                    // a black ring on top. Only the start and sweep angle differ between them.
                    case Icon.CircleWithOneWhiteQuarter:
                        this.AddQuarters(180f, 90f);
                        break;
                    case Icon.CircleWithTwoWhiteQuarters:
                        this.AddQuarters(90f, 180f);
                        break;
                    case Icon.CircleWithThreeWhiteQuarters:
                        this.AddQuarters(0f, 270f);
                        break;
                    case Icon.WhiteCircleAllWhiteQuarters:
                        this.AddCircle(new Color?(White), null, new Color?(Black));
                        break;
                    case Icon.SilverStar:
                        this.AddStar(new Color?(White), null, new Color?(Silver), false);
                        break;
                    // The half star draws a silver full star first and then a gold left half over
                    // it.
                    case Icon.HalfGoldStar:
                        this.AddStar(new Color?(White), null, new Color?(Silver), false);
                        this.AddStar(new Color?(LightYellow), new Color?(MediumYellow), new Color?(DarkYellow), true);
                        break;
                    case Icon.GoldStar:
                        this.AddStar(new Color?(LightYellow), new Color?(MediumYellow), new Color?(DarkYellow), false);
                        break;
                    case Icon.GreenUpTriangle:
                        this.AddTriangle(new Color?(LightGreen), new Color?(MediumGreen), new Color?(DarkGreen), false);
                        break;
                    case Icon.YellowDash:
                        this.AddDash(new Color?(LightYellow), new Color?(MediumYellow), new Color?(DarkYellow));
                        break;
                    case Icon.RedDownTriangle:
                        this.AddTriangle(new Color?(LightRed), new Color?(MediumRed), new Color?(DarkRed), true);
                        break;
                    default:
                        return;
                }
            }
        }

        /// <summary>
        /// The arrow points up, with its tip at (0.5, 0) and a shaft from x 0.32 to 0.68. Other
        /// directions rotate this outline about the icon centre before it becomes a polygon.
        /// </summary>
        private void AddArrow(Color? fillColor, Color? accentColor, Color? outlineColor, double angle)
        {
            RatioPoint[] points = new RatioPoint[]{new RatioPoint(0.5f, 1f), new RatioPoint(0.32f, 1f), new RatioPoint(0.32f, 0.5f), new RatioPoint(0.02f, 0.5f), new RatioPoint(0.5f, 0f), new RatioPoint(0.98f, 0.5f), new RatioPoint(0.68f, 0.5f), new RatioPoint(0.68f, 1f)};
            if (angle != 0.0)
            {
                CellPainter2.IconRenderer.Rotate(points, angle, 0.5, 0.5);
            }
            this.AddPolygon(points, fillColor, accentColor, outlineColor);
        }

        /// <summary>
        /// Draws a 2×2 grid of 0.45-wide squares with a 0.1 gap, so offset = 0.45 + (1 - 0.9) =
        /// 0.55. Boxes fill in the order bottom-left (0, 0.55), bottom-right (0.55, 0.55), top-left
        /// (0, 0), top-right (0.55, 0). Box i uses the blue colors when filled &gt; i, so filled 2
        /// colors the bottom row.
        /// </summary>
        private void AddBoxes(int filled)
        {
            int count = 4;
            float size = 0.45f;
            float offset = size + (1f - size * 2f);
            for (int i = 0; i < count; i++)
            {
                float x = (i % 2 > 0) ? offset : 0f;
                float y = (i < 2) ? offset : 0f;
                GradientStops area = new GradientStops(x, y, size, size);
                Color fill = (filled > i) ? LightBlue : LightGray;
                Color accent = (filled > i) ? MediumBlue : LightGray;
                Color outline = (filled > i) ? DarkBlue : Gray;
                // Thickness 90 is passed as the gradient angle in DrawGradient, in place of the
                // default 45.
                this.AddRectangle(area, new Color?(fill), new Color?(accent), new Color?(outline)).Thickness = 90f;
            }
        }

        private void AddCircle(Color? fillColor, Color? accentColor, Color? outlineColor)
        {
            // Radius 0.45 leaves a 5 percent border on each side of the icon box.
            this.AddEllipse(new RatioPoint(0.5f, 0.5f), 0.45, 0.45, fillColor, accentColor, outlineColor);
        }

        /// <summary>
        /// The cross polygon is symmetric about the centre (0.5, 0.5). It is filled white with no
        /// outline over a disc of radius 0.5 in the given colors.
        /// </summary>
        private void AddCrossSymbol(Color? fillColor, Color? accentColor, Color? outlineColor)
        {
            RatioPoint[] points = new RatioPoint[]{new RatioPoint(0.5f, 0.59656477f), new RatioPoint(0.6944496f, 0.7910144f), new RatioPoint(0.7910144f, 0.6944496f), new RatioPoint(0.59656477f, 0.5f), new RatioPoint(0.7910144f, 0.30555043f), new RatioPoint(0.6944496f, 0.20898564f), new RatioPoint(0.5f, 0.40343523f), new RatioPoint(0.30555043f, 0.20898564f), new RatioPoint(0.20898564f, 0.30555043f), new RatioPoint(0.40343523f, 0.5f), new RatioPoint(0.20898564f, 0.6944496f), new RatioPoint(0.30555043f, 0.7910144f)};
            this.AddEllipse(new RatioPoint(0.5f, 0.5f), 0.5, 0.5, fillColor, accentColor, outlineColor);
            this.AddPolygon(points, new Color?(White), null, null);
        }

        /// <summary>
        /// Stand-alone cross whose arms reach the corners of the icon box, using the given colors
        /// directly.
        /// </summary>
        private void AddCross(Color? fillColor, Color? accentColor, Color? outlineColor)
        {
            RatioPoint[] points = new RatioPoint[]{new RatioPoint(0f, 0.86870766f), new RatioPoint(0.13129233f, 1f), new RatioPoint(0.5f, 0.63129234f), new RatioPoint(0.86870766f, 1f), new RatioPoint(1f, 0.86870766f), new RatioPoint(0.63129234f, 0.5f), new RatioPoint(1f, 0.13129233f), new RatioPoint(0.86870766f, 0f), new RatioPoint(0.5f, 0.3687077f), new RatioPoint(0.13129233f, 0f), new RatioPoint(0f, 0.13129233f), new RatioPoint(0.3687077f, 0.5f)};
            this.AddPolygon(points, fillColor, accentColor, outlineColor);
        }

        /// <summary>
        /// White check mark with no outline over a full-size disc.
        /// </summary>
        private void AddCheckSymbol(Color? fillColor, Color? accentColor, Color? outlineColor)
        {
            RatioPoint[] points = new RatioPoint[]{new RatioPoint(0.1f, 0.56f), new RatioPoint(0.22f, 0.44f), new RatioPoint(0.35f, 0.57f), new RatioPoint(0.74f, 0.18f), new RatioPoint(0.86f, 0.3f), new RatioPoint(0.35f, 0.82f)};
            this.AddEllipse(new RatioPoint(0.5f, 0.5f), 0.5, 0.5, fillColor, accentColor, outlineColor);
            this.AddPolygon(points, new Color?(White), null, null);
        }

        private void AddCheck(Color? fillColor, Color? accentColor, Color? outlineColor)
        {
            RatioPoint[] points = new RatioPoint[]{new RatioPoint(0f, 0.57f), new RatioPoint(0.17f, 0.4f), new RatioPoint(0.33f, 0.57f), new RatioPoint(0.83f, 0.07f), new RatioPoint(1f, 0.23f), new RatioPoint(0.33f, 0.9f)};
            this.AddPolygon(points, fillColor, accentColor, outlineColor);
        }

        private void AddDiamond(Color? fillColor, Color? accentColor, Color? outlineColor)
        {
            RatioPoint[] points = new RatioPoint[]{new RatioPoint(0.5f, 0f), new RatioPoint(1f, 0.5f), new RatioPoint(0.5f, 1f), new RatioPoint(0f, 0.5f)};
            this.AddPolygon(points, fillColor, accentColor, outlineColor);
        }

        /// <summary>
        /// A white bar and dot, both using the given outline color, laid over a full-size colored
        /// disc.
        /// </summary>
        private void AddExclamationSymbol(Color? fillColor, Color? accentColor, Color? outlineColor)
        {
            RatioPoint[] points = new RatioPoint[]{new RatioPoint(0.37f, 0.12f), new RatioPoint(0.63f, 0.12f), new RatioPoint(0.58f, 0.6f), new RatioPoint(0.42f, 0.6f)};
            this.AddEllipse(new RatioPoint(0.5f, 0.5f), 0.5, 0.5, fillColor, accentColor, outlineColor);
            this.AddPolygon(points, new Color?(White), null, outlineColor);
            this.AddEllipse(new RatioPoint(0.5f, 0.8f), 0.11, 0.11, new Color?(White), null, outlineColor);
        }

        /// <summary>
        /// Colored bar from the top down to 0.6, plus a dot centred at 0.85, without a background
        /// disc.
        /// </summary>
        private void AddExclamation(Color? fillColor, Color? accentColor, Color? outlineColor)
        {
            RatioPoint[] points = new RatioPoint[]{new RatioPoint(0.35f, 0f), new RatioPoint(0.65f, 0f), new RatioPoint(0.6f, 0.6f), new RatioPoint(0.4f, 0.6f)};
            this.AddPolygon(points, fillColor, accentColor, outlineColor);
            this.AddEllipse(new RatioPoint(0.5f, 0.85f), 0.12, 0.12, fillColor, accentColor, outlineColor);
        }

        /// <summary>
        /// A black pole line at x 0.1 plus a triangular pennant over the top half. Thickness 0 sets
        /// the pennant's gradient angle to 0.
        /// </summary>
        private void AddFlag(Color? fillColor, Color? accentColor, Color? outlineColor)
        {
            RatioPoint[] points = new RatioPoint[]{new RatioPoint(0.2f, 0f), new RatioPoint(1f, 0.25f), new RatioPoint(0.2f, 0.5f)};
            this.AddLine(new RatioPoint(0.1f, 0f), new RatioPoint(0.1f, 1f), new Color?(Black));
            this.AddPolygon(points, fillColor, accentColor, outlineColor).Thickness = 0f;
        }

        /// <summary>
        /// The last circle has no fill color, so DrawGradient returns null for it and only the
        /// black ring paints over the pie.
        /// </summary>
        private void AddQuarters(float startAngle, float sweepAngle)
        {
            this.AddCircle(new Color?(Black), null, null);
            this.AddArc(new GradientStops(0f, 0f, 1f, 1f), new Color?(White), null, null, startAngle, sweepAngle);
            this.AddCircle(null, null, new Color?(Black));
        }

        /// <summary>
        /// Four bars of width 0.16 rising left to right. Spacing is round((1 - 0.64) / 3, 2) =
        /// 0.12, so the bars start at x 0, 0.28, 0.56 and 0.84. Heights step by 0.8 / 3 from 0.2
        /// and round to 0.2, 0.47, 0.73 and 1.0, each bottom-aligned at y 1. Bar i is blue when
        /// level &gt; i.
        /// </summary>
        private void AddBars(int level)
        {
            int count = 4;
            int gaps = count - 1;
            float barWidth = 0.16f;
            float spacing = (float)Math.Round((double)((1f - barWidth * (float)count) / (float)gaps), 2);
            float minHeight = 0.2f;
            float step = (1f - minHeight) / (float)gaps;
            for (int i = 0; i < count; i++)
            {
                float height = (float)Math.Round((double)(minHeight + (float)i * step), 2);
                GradientStops area = new GradientStops(((float)i * (barWidth + spacing)), (1f - height), barWidth, height);
                Color fill = (level > i) ? LightBlue : LightGray;
                Color accent = (level > i) ? MediumBlue : LightGray;
                Color outline = (level > i) ? DarkBlue : Gray;
                this.AddRectangle(area, new Color?(fill), new Color?(accent), new Color?(outline)).Thickness = 90f;
            }
        }

        private void AddBackground(Color? fillColor, Color? accentColor, Color? outlineColor)
        {
            this.AddRectangle(new GradientStops(0f, 0f, 1f, 1f), fillColor, accentColor, outlineColor);
        }

        /// <summary>
        /// Polygon points alternate between radius 1 (tips) and 0.5 (inner corners) every 36
        /// degrees, starting straight up at -90 degrees, and then map from -1..1 to 0..1. The full
        /// star uses 11 points, closing back at the top tip. The half star uses 6 points over 180
        /// degrees with x mirrored through cos(angle - pi) = -cos(angle), which gives the left
        /// half.
        /// </summary>
        private void AddStar(Color? fillColor, Color? accentColor, Color? outlineColor, bool half)
        {
            int tips = 5;
            int count = (half ? tips : (tips * 2)) + 1;
            double startAngle = -1.5707963267948966;
            double step = 6.283185307179586 / (double)tips * 0.5;
            RatioPoint[] points = new RatioPoint[count];
            for (int i = 0; i < count; i++)
            {
                double angle = startAngle + step * (double)i;
                double radius = ((i % 2 == 0) ? 1.0 : 0.5);
                double x = radius * Math.Cos(angle - (half ? 3.141592653589793 : 0.0));
                double y = radius * Math.Sin(angle);
                points[i] = new RatioPoint((float)(x * 0.5 + 0.5), (float)(y * 0.5 + 0.5));
            }
            // The star's outline pen gets PathOptions.Miter in place of the default None.
            this.AddPolygon(points, fillColor, accentColor, outlineColor).Rotation = PathOptions.Miter;
        }

        /// <summary>
        /// Black square background with a dark gray outline, then the colored lamp of radius 0.4 on
        /// top.
        /// </summary>
        private void AddTrafficLight(Color? fillColor, Color? accentColor, Color? outlineColor)
        {
            this.AddBackground(new Color?(Black), null, new Color?(DarkGray));
            this.AddEllipse(new RatioPoint(0.5f, 0.5f), 0.4, 0.4, fillColor, accentColor, outlineColor);
        }

        private void AddWarningTriangle(Color? fillColor, Color? accentColor, Color? outlineColor)
        {
            RatioPoint[] points = new RatioPoint[]{new RatioPoint(0.5f, 0.07f), new RatioPoint(1f, 0.93f), new RatioPoint(0f, 0.93f)};
            this.AddPolygon(points, fillColor, accentColor, outlineColor);
        }

        /// <summary>
        /// Upward triangle between y 0.27 and 0.73. Flipping rotates it 180 degrees about the
        /// centre, which puts the apex at (0.5, 0.73).
        /// </summary>
        private void AddTriangle(Color? fillColor, Color? accentColor, Color? outlineColor, bool flip)
        {
            RatioPoint[] points = new RatioPoint[]{new RatioPoint(0.5f, 0.27f), new RatioPoint(1f, 0.73f), new RatioPoint(0f, 0.73f)};
            if (flip)
            {
                CellPainter2.IconRenderer.Rotate(points, 180.0, 0.5, 0.5);
            }
            this.AddPolygon(points, fillColor, accentColor, outlineColor);
        }

        /// <summary>
        /// Horizontal band across the full width, from y 0.4 to 0.6.
        /// </summary>
        private void AddDash(Color? fillColor, Color? accentColor, Color? outlineColor)
        {
            GradientStops area = new GradientStops(0f, 0.4f, 1f, 0.2f);
            this.AddRectangle(area, fillColor, accentColor, outlineColor);
        }

        /// <summary>
        /// Each Add helper converts ratio coordinates to pixels using the current iconBounds, so it
        /// must run after Arrange sets iconBounds. It then appends the shape to the paint list.
        /// </summary>
        private CellPainter2.IconRenderer.ShapeBase.EllipseShape AddEllipse(RatioPoint center, double radiusX, double radiusY, Color? fillColor, Color? accentColor, Color? outlineColor)
        {
            CellPainter2.IconRenderer.ShapeBase.EllipseShape shape = new CellPainter2.IconRenderer.ShapeBase.EllipseShape(this, center, radiusX, radiusY, fillColor, accentColor, outlineColor, this.IconBounds);
            this.shapes.Add(shape);
            return shape;
        }

        private CellPainter2.IconRenderer.ShapeBase.LineShape AddLine(RatioPoint start, RatioPoint end, Color? outlineColor)
        {
            CellPainter2.IconRenderer.ShapeBase.LineShape shape = new CellPainter2.IconRenderer.ShapeBase.LineShape(this, start, end, outlineColor, this.IconBounds);
            this.shapes.Add(shape);
            return shape;
        }

        private CellPainter2.IconRenderer.ShapeBase.ArcShape AddArc(GradientStops area, Color? fillColor, Color? accentColor, Color? outlineColor, float startAngle, float sweepAngle)
        {
            CellPainter2.IconRenderer.ShapeBase.ArcShape shape = new CellPainter2.IconRenderer.ShapeBase.ArcShape(this, area, fillColor, accentColor, outlineColor, this.IconBounds, startAngle, sweepAngle);
            this.shapes.Add(shape);
            return shape;
        }

        private CellPainter2.IconRenderer.ShapeBase.PolylineShape AddPolygon(RatioPoint[] points, Color? fillColor, Color? accentColor, Color? outlineColor)
        {
            CellPainter2.IconRenderer.ShapeBase.PolylineShape shape = new CellPainter2.IconRenderer.ShapeBase.PolylineShape(this, points, fillColor, accentColor, outlineColor, this.IconBounds);
            this.shapes.Add(shape);
            return shape;
        }

        private CellPainter2.IconRenderer.ShapeBase.RectangleShape AddRectangle(GradientStops area, Color? fillColor, Color? accentColor, Color? outlineColor)
        {
            CellPainter2.IconRenderer.ShapeBase.RectangleShape shape = new CellPainter2.IconRenderer.ShapeBase.RectangleShape(this, fillColor, accentColor, outlineColor, area, this.IconBounds);
            this.shapes.Add(shape);
            return shape;
        }

        /// <summary>
        /// Rotates the points in place about (centerX, centerY) by angle degrees. With y growing
        /// downward, a positive angle turns clockwise: 90 degrees about the centre moves (0.5, 0)
        /// to (1, 0.5).
        /// </summary>
        private static void Rotate(RatioPoint[] points, double angle, double centerX, double centerY)
        {
            angle = angle * 3.141592653589793 / 180.0;
            double sin = Math.Sin(angle);
            double cos = Math.Cos(angle);
            for (int i = 0; i < points.Length; i++)
            {
                double dx = (double)points[i].X - centerX;
                double dy = (double)points[i].Y - centerY;
                points[i].X = (float)(dx * cos - dy * sin + centerX);
                points[i].Y = (float)(dx * sin + dy * cos + centerY);
            }
        }

        /// <summary>
        /// Palette for icons. Most colors come as Light/Medium/Dark triples, used as fill, gradient
        /// accent and outline.
        /// </summary>
        private static readonly Color Red = Color.FromArgb(255, 0, 0);

        private static readonly Color LightRed = Color.FromArgb(255, 191, 201);

        private static readonly Color MediumRed = Color.FromArgb(235, 85, 88);

        private static readonly Color DarkRed = Color.FromArgb(164, 0, 5);

        private static readonly Color LightYellow = Color.FromArgb(255, 245, 212);

        private static readonly Color MediumYellow = Color.FromArgb(254, 213, 70);

        private static readonly Color DarkYellow = Color.FromArgb(216, 133, 3);

        private static readonly Color LightGreen = Color.FromArgb(181, 250, 200);

        private static readonly Color MediumGreen = Color.FromArgb(68, 178, 99);

        private static readonly Color DarkGreen = Color.FromArgb(0, 100, 0);

        private static readonly Color Pink = Color.FromArgb(255, 127, 127);

        private static readonly Color LightBlue = Color.FromArgb(122, 152, 183);

        private static readonly Color MediumBlue = Color.FromArgb(48, 95, 143);

        private static readonly Color DarkBlue = Color.FromArgb(0, 46, 95);

        private static readonly Color White = Color.FromArgb(255, 255, 255);

        private static readonly Color LightGray = Color.FromArgb(213, 213, 213);

        private static readonly Color Silver = Color.FromArgb(187, 187, 187);

        private static readonly Color Gray = Color.FromArgb(128, 128, 128);

        private static readonly Color DarkGray = Color.FromArgb(64, 64, 64);

        private static readonly Color Black = Color.FromArgb(0, 0, 0);

        /// <summary>
        /// Base for one painted primitive. It holds nullable fill, accent and outline colors and
        /// builds the brush and pen from them. Subclasses keep pixel geometry and implement Offset
        /// and Paint.
        /// </summary>
        internal abstract class ShapeBase
        {
            private readonly CellPainter2.IconRenderer owner;

            private Color? fillColor;

            private Color? accentColor;

            private Color? outlineColor;

            /// <summary>
            /// Passed to the gradient as its angle, default 45. Some icon builders override it.
            /// </summary>
            private float thickness;

            /// <summary>
            /// Path options handed to the outline pen, default None.
            /// </summary>
            private PathOptions rotation;

            internal abstract void Offset(int dx, int dy);

            internal abstract void Paint(Cell cell);

            internal ShapeBase(CellPainter2.IconRenderer owner, Color? fillColor, Color? accentColor, Color? outlineColor)
            {
                this.owner = owner;
                this.fillColor = fillColor;
                this.accentColor = accentColor;
                this.outlineColor = outlineColor;
                this.thickness = 45f;
                this.rotation = PathOptions.None;
            }

            internal float Thickness
            {
                get { return this.thickness; }
                set { this.thickness = value; }
            }

            internal PathOptions Rotation
            {
                get { return this.rotation; }
                set { this.rotation = value; }
            }

            protected CellPainter2.IconRenderer Owner
            {
                get { return this.owner; }
            }

            protected Color? FillColor
            {
                get { return this.fillColor; }
            }

            protected Color? AccentColor
            {
                get { return this.accentColor; }
            }

            protected Color? OutlineColor
            {
                get { return this.outlineColor; }
            }

            protected ElementCollection DrawRect(Cell cell, CellRange rect)
            {
                return this.DrawRatio(cell, new GradientStops(rect));
            }

            /// <summary>
            /// The third FillOptions argument is true for every chart type except Column, as in
            /// BorderRenderer.CreateFill.
            /// </summary>
            protected ElementCollection DrawRatio(Cell cell, GradientStops area)
            {
                ChartType2 chartType = cell.GetChartType(this.Owner.Owner);
                FillOptions2.FillOptions options = new FillOptions2.FillOptions(area, true, chartType != ChartType2.Column);
                return this.DrawGradient(cell, options);
            }

            /// <summary>
            /// Returns null when there is no fill color. Returns a solid brush when the accent is
            /// missing or equal to the fill. Otherwise it returns a scaled linear gradient from
            /// fill to accent at the Thickness angle.
            /// </summary>
            protected ElementCollection DrawGradient(Cell cell, FillOptions2.FillOptions options)
            {
                if (this.FillColor.HasValue)
                {
                    Color startColor = this.FillColor.Value;
                    if (this.AccentColor.HasValue)
                    {
                        Color endColor = this.AccentColor.Value;
                        if (endColor != startColor)
                        {
                            GradientStop2[] stops = new GradientStop2[]{new GradientStop2(startColor, 0f), new GradientStop2(endColor, 1f)};
                            FillModeTypes.GradientShape shape = FillModeTypes.GradientShape.Linear;
                            FloatRect rect = new FloatRect(0f, 0f, 1f, 1f);
                            FillModeTypes.GradientDirection mode = FillModeTypes.GradientDirection.Angle;
                            GradientFill.GradientDirection direction = GradientFill.GradientDirection.Scaled;
                            GradientFill gradient = new GradientFill(rect, mode, this.Thickness, direction);
                            return cell.CreateGradientBrush(shape, stops, gradient, options);
                        }
                    }
                    return cell.CreateSolidBrush(startColor);
                }
                return null;
            }

            /// <summary>
            /// Returns null when no outline color is set. Otherwise it returns a solid pen whose
            /// width is the owner's OutlineWidth.
            /// </summary>
            protected PathStroke CreateOutline(Cell cell)
            {
                if (this.OutlineColor.HasValue)
                {
                    return cell.CreatePen(this.OutlineColor.Value, this.Owner.OutlineWidth, LineOptions.Flat, this.Rotation, LineDashStyle.Solid);
                }
                return null;
            }

            internal class EllipseShape : CellPainter2.IconRenderer.ShapeBase
            {
                private CellRange bounds;

                /// <summary>
                /// Converts the ratio ellipse to pixels by insetting each edge of the icon box. For
                /// a 40-pixel box with centre 0.5 and radius 0.45, each side moves in by (int)(0.05
                /// × 40) = 2 pixels. Only the width is used as scale, which relies on the icon box
                /// being square.
                /// </summary>
                internal EllipseShape(CellPainter2.IconRenderer owner, RatioPoint center, double radiusX, double radiusY, Color? fillColor, Color? accentColor, Color? outlineColor, CellRange iconBounds) : base(owner, fillColor, accentColor, outlineColor)
                {
                    double size = (double)iconBounds.Width;
                    float centerX = center.X;
                    float centerY = center.Y;
                    double leftRatio = (double)centerX - radiusX;
                    double topRatio = (double)centerY - radiusY;
                    double rightRatio = 1.0 - ((double)centerX + radiusX);
                    double bottomRatio = 1.0 - ((double)centerY + radiusY);
                    int left = iconBounds.X + (int)(leftRatio * size);
                    int top = iconBounds.Y + (int)(topRatio * size);
                    int right = iconBounds.Right - (int)(rightRatio * size);
                    int bottom = iconBounds.Bottom - (int)(bottomRatio * size);
                    this.bounds = CellRange.FromLTRB(left, top, right, bottom);
                }

                internal override void Offset(int dx, int dy)
                {
                    this.bounds.Offset(dx, dy);
                }

                /// <summary>
                /// Graphics state is saved first and restored in finally, so a failing draw still
                /// restores it.
                /// </summary>
                internal override void Paint(Cell cell)
                {
                    try
                    {
                        cell.Save();
                        cell.DrawEllipse(this.DrawRect(cell, this.bounds), this.CreateOutline(cell), this.bounds);
                    }
                    finally
                    {
                        cell.Restore();
                    }
                }
            }

            internal class LineShape : CellPainter2.IconRenderer.ShapeBase
            {
                private CellValue2 start;

                private CellValue2 end;

                /// <summary>
                /// Lines have no fill. Their endpoints are rounded to the nearest pixel within the
                /// icon box.
                /// </summary>
                internal LineShape(CellPainter2.IconRenderer owner, RatioPoint start, RatioPoint end, Color? outlineColor, CellRange iconBounds) : base(owner, null, null, outlineColor)
                {
                    int size = iconBounds.Width;
                    this.start = new CellValue2(iconBounds.X + (int)Math.Round((double)((float)size * start.X)), iconBounds.Y + (int)Math.Round((double)((float)size * start.Y)));
                    this.end = new CellValue2(iconBounds.X + (int)Math.Round((double)((float)size * end.X)), iconBounds.Y + (int)Math.Round((double)((float)size * end.Y)));
                }

                internal override void Offset(int dx, int dy)
                {
                    this.start.Offset(dx, dy);
                    this.end.Offset(dx, dy);
                }

                /// <summary>
                /// Paints with the outline pen only; with no outline color, that pen is null.
                /// </summary>
                internal override void Paint(Cell cell)
                {
                    cell.DrawLine(this.CreateOutline(cell), this.start.X, this.start.Y, this.end.X, this.end.Y);
                }
            }

            internal class ArcShape : CellPainter2.IconRenderer.ShapeBase
            {
                private CellRange bounds;

                private float startAngle;

                private float sweepAngle;

                /// <summary>
                /// The pie's ratio rectangle is scaled by the icon width and rounded to pixels.
                /// </summary>
                internal ArcShape(CellPainter2.IconRenderer owner, GradientStops area, Color? fillColor, Color? accentColor, Color? outlineColor, CellRange iconBounds, float startAngle, float sweepAngle) : base(owner, fillColor, accentColor, outlineColor)
                {
                    int size = iconBounds.Width;
                    this.bounds = new CellRange(iconBounds.X + (int)Math.Round((double)((float)size * area.X)), iconBounds.Y + (int)Math.Round((double)((float)size * area.Y)), (int)Math.Round((double)((float)size * area.Width)), (int)Math.Round((double)((float)size * area.Height)));
                    this.startAngle = startAngle;
                    this.sweepAngle = sweepAngle;
                }

                internal override void Offset(int dx, int dy)
                {
                    this.bounds.Offset(dx, dy);
                }

                /// <summary>
                /// The path is released and the state restored in finally. Save happens after
                /// AddPie, inside the try.
                /// </summary>
                internal override void Paint(Cell cell)
                {
                    HitTester path = cell.CreatePath();
                    try
                    {
                        path.AddPie(this.bounds.X, this.bounds.Y, this.bounds.Width, this.bounds.Height, this.startAngle, this.sweepAngle);
                        cell.Save();
                        cell.DrawPath(this.DrawRect(cell, this.bounds), this.CreateOutline(cell), path);
                    }
                    finally
                    {
                        cell.Restore();
                        path.Release();
                    }
                }
            }

            internal class PolylineShape : CellPainter2.IconRenderer.ShapeBase
            {
                private CellValue2[] points;

                /// <summary>
                /// Each ratio point becomes the iconBounds origin plus its rounded product with the
                /// icon width. For example, 0.32 in a 40-pixel box at x 2 gives 2 + 13 = 15.
                /// </summary>
                internal PolylineShape(CellPainter2.IconRenderer owner, RatioPoint[] points, Color? fillColor, Color? accentColor, Color? outlineColor, CellRange iconBounds) : base(owner, fillColor, accentColor, outlineColor)
                {
                    int size = iconBounds.Width;
                    this.points = new CellValue2[points.Length];
                    for (int i = 0; i < points.Length; i++)
                    {
                        this.points[i] = new CellValue2(iconBounds.X + (int)Math.Round((double)((float)size * points[i].X)), iconBounds.Y + (int)Math.Round((double)((float)size * points[i].Y)));
                    }
                }

                internal override void Offset(int dx, int dy)
                {
                    for (int i = 0; i < this.points.Length; i++)
                    {
                        this.points[i].Offset(dx, dy);
                    }
                }

                /// <summary>
                /// The gradient area is the bounding box of the pixel points, so the fill spans the
                /// polygon itself rather than the whole icon box.
                /// </summary>
                internal override void Paint(Cell cell)
                {
                    try
                    {
                        cell.Save();
                        cell.DrawPolygon(this.DrawRect(cell, FontConverter.GetBounds(this.points)), this.CreateOutline(cell), this.points, 0, this.points.Length);
                    }
                    finally
                    {
                        cell.Restore();
                    }
                }
            }

            internal class RectangleShape : CellPainter2.IconRenderer.ShapeBase
            {
                private CellRange bounds;

                /// <summary>
                /// Uses the same ratio-to-pixel scaling as the other shapes, with the area's width
                /// and height also scaled by the icon width.
                /// </summary>
                internal RectangleShape(CellPainter2.IconRenderer owner, Color? fillColor, Color? accentColor, Color? outlineColor, GradientStops area, CellRange iconBounds) : base(owner, fillColor, accentColor, outlineColor)
                {
                    int size = iconBounds.Width;
                    this.bounds = new CellRange(iconBounds.X + (int)Math.Round((double)(area.X * size)), iconBounds.Y + (int)Math.Round((double)(area.Y * size)), (int)Math.Round((double)(area.Width * size)), (int)Math.Round((double)(area.Height * size)));
                }

                internal override void Offset(int dx, int dy)
                {
                    this.bounds.Offset(dx, dy);
                }

                /// <summary>
                /// Unlike ellipses and polygons, rectangles are drawn without saving and restoring
                /// graphics state.
                /// </summary>
                internal override void Paint(Cell cell)
                {
                    cell.DrawRectangle(this.DrawRect(cell, this.bounds), this.CreateOutline(cell), this.bounds);
                }
            }
        }
    }

    /// <summary>
    /// Bit flags from the layout. Draw tests only Outline, which enables the vertical offset for
    /// Column charts.
    /// </summary>
    [Flags]
    internal enum LayoutKind
    {
        None = 0,
        Outline = 1,
        All = 255
    }

    /// <summary>
    /// Supplies the cell rectangle, flags and alignment that CellPainter2 forwards to both
    /// renderers.
    /// </summary>
    internal interface ICellLayout
    {
        CellPainter2.LayoutKind Flags { get; }

        CellRange Bounds { get; }

        HAlign HorizontalAlign { get; }

        VAlign VerticalAlign { get; }
    }
}
