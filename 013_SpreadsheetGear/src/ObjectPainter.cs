/*
 * Lays out and paints spreadsheet render items (cells, row and column headers, sheet tabs, edit
 * headers and overlays) for a WPF renderer in one of two modes. Draw asks the renderer for the
 * item's kind. When the renderer has a drawing context, DrawToContext paints background, text and
 * border directly. Otherwise it attaches a WPF element and hands it to ArrangeHeader,
 * ArrangeEditHeader or ArrangeOverlay, which set bounds, clips, transforms and text. Arrange is
 * the measuring step: sheet tabs are measured through WPF and their size written back to the cell,
 * and other items go to the cell painter. Both modes share the bounds, alignment, padding and
 * offset helpers, and the renderer from the constructor is the only state.
 */
using SpreadsheetGear;
using SpreadsheetGear.Windows.Controls;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;

// Lays out and paints worksheet cells, headers and sheet tabs.
internal class ObjectPainter
{
	// The active renderer.
	private WpfRenderer renderer;

	/// <summary>
	/// Every method reaches fonts, brushes, styles, the drawing context and element attachment
	/// through this renderer, so it must not be null.
	/// </summary>
	internal ObjectPainter(WpfRenderer renderer)
	{
		this.renderer = renderer;
	}

	/// <summary>
	/// Returns true if items are drawn into a drawing context instead of being arranged as elements.
	/// </summary>
	internal bool IsRenderSuspended()
	{
		// The check runs on every Draw call, so the mode follows whatever state the renderer has
		// at that moment.
		return this.GetRenderer().HasDrawingContext();
	}

	/// <summary>
	/// Draws or arranges the specified item.
	/// </summary>
	internal void Draw(IRenderItem2 item, IShapeTarget fill, ILineStyle border)
	{
		// The kind is needed by both modes: for bounds in context drawing, and to choose the
		// arrange method in element mode.
		ObjectKind kind = this.GetKind((ICellData)item);
		if (this.IsRenderSuspended())
		{
			// In context mode no element is attached, and the method returns before the arrange
			// switch.
			this.DrawToContext(item, kind, fill, border);
			return;
		}
		// The element is attached first because each arrange method reads it with GetElement and
		// casts it to the concrete control it expects.
		this.GetRenderer().AttachElement((IRenderItem)item);
		switch (kind)
		{
			case ObjectKind.ColumnHeader:
			case ObjectKind.RowHeader:
			case ObjectKind.SheetTab:
			case ObjectKind.SelectAllHeader:
				// Column, row and select-all headers and sheet tabs share one method, which
				// switches on the kind again for the per-kind differences.
				this.ArrangeHeader(item, kind, fill, border);
				break;

			case ObjectKind.EditHeader:
				this.ArrangeEditHeader(item, fill, border);
				break;

			default:
				// Every kind not listed above takes the overlay path, which treats the attached
				// element as a SheetOverlay.
				this.ArrangeOverlay(item, kind, fill, border);
				break;
		}
	}

	/// <summary>
	/// Measures the specified item.
	/// </summary>
	internal void Arrange(IRenderItem2 item)
	{
		// PrepareItem is called for every kind; of the two branches, only the sheet-tab branch
		// calls CompleteItem.
		this.GetRenderer().PrepareItem((IRenderItem)item);
		ObjectKind kind = this.GetKind((ICellData)item);
		if (kind == ObjectKind.SheetTab)
		{
			ICellData cell = (ICellData)item;
			this.GetRenderer().AttachElement((IRenderItem)item);
			SheetTab tab = ((IRenderItem)item).GetElement() as SheetTab;
			TextBlock textBlock = tab.TextBlockContent;
			// Unlimited width and height let the tab measure to its natural size. The
			// measured size then becomes the cell size.
			Size available = new Size(double.PositiveInfinity, double.PositiveInfinity);
			CellStyle.TabStyle style = this.GetRenderContext().GetStyle(tab);
			WpfConvert.ResetSize((FrameworkElement)tab);
			// Header text and font go on before Measure, so the desired size reflects the current
			// text rather than whatever the tab held before.
			this.ApplyHeaderText(cell, style, tab, textBlock);
			tab.Measure(available);
			Size desired = tab.DesiredSize;
			cell.SetWidth((float)desired.Width);
			cell.SetHeight((float)desired.Height);
			// The tab's Overlap is stored as a negative right padding, for example Overlap 8 gives
			// padding (0, 0, -8, 0).
			cell.SetPadding(new CellPadding(0f, 0f, (float)(-tab.Overlap), 0f));
			this.GetRenderer().CompleteItem((IRenderItem)item);
			// The measure flag is cleared only after the width, height and padding have been
			// written back.
			cell.SetNeedsMeasure(false);
			return;
		}
		// Other items are measured by the cell painter using the fonts resolved from the item's
		// run formats.
		Font.FontCollection fonts = this.GetRenderer().GetFonts(((ICellData)item).GetFormat());
		this.GetCellPainter().MeasureText((ICellData)item, fonts);
	}

	// Draws the item into the renderer's drawing context.
	private void DrawToContext(IRenderItem2 item, ObjectKind kind, IShapeTarget fill, ILineStyle border)
	{
		ICellData cell = (ICellData)item;
		int left, top, width, height;
		// These bounds include the extra grid-line pixel unless the cell is borderless or a
		// splitter.
		this.GetBounds(cell, kind, out left, out top, out width, out height);
		// Background first, then text, then border, so the border is painted over both.
		this.GetRenderer().DrawBackground(fill, left, top, width, height);
		if (cell.HasText())
		{
			// PrepareText runs against the renderer as sink before the text sizes and the
			// TextMeasure element are read below.
			item.PrepareText((IDrawingSink)this.GetRenderer(), (NoRenderOptions)null);
			DrawingContext context = this.GetRenderer().GetDrawingContext();
			bool rotated = cell.IsRotated();
			bool forceCenter = cell.ForcesCenterAlignment();
			bool forceLeft = cell.ForcesLeftAlignment();
			bool alignRotated = cell.AlignsRotatedText();
			bool useCenterX = cell.UsesCenterX();
			bool clip = cell.RequiresClip((float)width, (float)height);
			int centerX = cell.GetCenterX();
			double textWidth = cell.GetTextWidth();
			double textHeight = cell.GetTextHeight();
			double layoutWidth = cell.GetLayoutWidth();
			double layoutHeight = cell.GetLayoutHeight();
			int rotation = cell.GetRotation();
			HAlign hAlign = cell.GetHAlign();
			VAlign vAlign = cell.GetVAlign();
			HorizontalAlignment horizontal = WpfConvert.ToHorizontalAlignment(hAlign);
			VerticalAlignment vertical = WpfConvert.ToVerticalAlignment(vAlign);
			TextAlignment alignment = this.GetTextAlignment(horizontal, vertical, hAlign, (double)rotation, rotated, forceCenter, forceLeft, alignRotated);
			TextMeasure measure = ((IRenderItem)item).GetElement() as TextMeasure;
			// Overflowing text, or text whose measured height exceeds the text height (say 20
			// against 15), forces clipping and marks the cell clipped.
			if (cell.HasOverflow() || measure.GetDesiredHeight() > textHeight)
			{
				clip = true;
				cell.SetClipped(true);
			}
			if (clip)
			{
				// The clip is the widened cell rectangle, so text can reach the grid-line pixel
				// but not past it.
				this.GetRenderer().PushClip(new IRectangle(left, top, width, height));
			}
			CellPadding padding = cell.GetPadding();
			// Justified text is widened before positioning so the offset is computed from the
			// final width.
			this.ExpandForJustify(ref padding, alignment, (double)width, ref textWidth, ref layoutWidth);
			double textX, textY;
			// Offsets here are absolute, starting from the cell's left and top.
			this.GetTextOffset(ref padding, horizontal, vertical, left, top, width, height, textWidth, textHeight, centerX, useCenterX, out textX, out textY);
			// Rotated text turns about the centre of its own box, then shifts so that centre lands
			// on the centre of the layout box placed with the same alignment. For example, text
			// 40x10 at (100, 50) pivots on (120, 55); a 10x40 layout box at (115, 50) has centre
			// (120, 70), giving a shift of (0, 15).
			if (rotated)
			{
				TransformBuilder builder = this.CreateTransformBuilder();
				double pivotX = textX + textWidth / 2d;
				double pivotY = textY + textHeight / 2d;
				builder.Rotate((double)rotation, pivotX, pivotY);
				double layoutX, layoutY;
				this.GetTextOffset(ref padding, horizontal, vertical, left, top, width, height, layoutWidth, layoutHeight, centerX, useCenterX, out layoutX, out layoutY);
				double layoutCenterX = layoutX + layoutWidth / 2d;
				double layoutCenterY = layoutY + layoutHeight / 2d;
				builder.Translate(layoutCenterX - pivotX, layoutCenterY - pivotY);
				TransformGroup transform = builder.GetTransform();
				// Freezing makes the transform group unmodifiable, which WPF requires of nothing
				// here but lets it be used without change tracking.
				transform.Freeze();
				context.PushTransform(transform);
			}
			// The measure element gets the possibly justify-widened size before it draws at the
			// computed origin.
			measure.SetWidth(textWidth);
			measure.SetHeight(textHeight);
			measure.Draw(this.GetRenderer(), cell, alignment, textX, textY);
			if (rotated)
			{
				// The transform was pushed after the clip, so it is popped first to keep the
				// renderer's push and pop pairs nested.
				context.Pop();
			}
			if (clip)
			{
				this.GetRenderer().PopClip();
			}
		}
		// The border is drawn whether or not the cell has text.
		this.GetRenderer().DrawBorder(border, left, top, width, height);
	}

	// Arranges an overlay element with its marker and label.
	private void ArrangeOverlay(IRenderItem2 item, ObjectKind kind, IShapeTarget fill, ILineStyle border)
	{
		ICellData cell = (ICellData)item;
		int left, top, width, height;
		this.GetBounds(cell, kind, out left, out top, out width, out height);
		bool clipToBounds = cell.ClipsToBounds();
		SheetOverlay overlay = ((IRenderItem)item).GetElement() as SheetOverlay;
		Rectangle marker = overlay.Marker();
		TextBlock label = overlay.Label();
		// The overlay sits at the cell bounds, and the marker and label below are placed relative
		// to its own origin.
		WpfConvert.SetBounds((FrameworkElement)overlay, (double)left, (double)top, (double)width, (double)height);
		if (clipToBounds)
		{
			WpfConvert.SetClip((UIElement)overlay, (double)width, (double)height);
		}
		else
		{
			WpfConvert.ClearClip((UIElement)overlay);
		}
		if (marker != null)
		{
			// The marker covers the whole overlay and takes the fill and border as shape fill and
			// stroke.
			WpfConvert.SetBounds((FrameworkElement)marker, 0d, 0d, (double)width, (double)height);
			this.GetRenderer().ApplyFill(fill, (Shape)marker);
			this.GetRenderer().ApplyStroke(border, (Shape)marker);
		}
		if (cell.HasText())
		{
			item.PrepareText((IDrawingSink)this.GetRenderer(), (NoRenderOptions)null);
			bool rotated = cell.IsRotated();
			bool forceCenter = cell.ForcesCenterAlignment();
			bool forceLeft = cell.ForcesLeftAlignment();
			bool alignRotated = cell.AlignsRotatedText();
			bool useCenterX = cell.UsesCenterX();
			cell.IsShrinkToFit();
			bool wrap = cell.IsWrapText();
			double textWidth = cell.GetTextWidth();
			double textHeight = cell.GetTextHeight();
			double layoutWidth = cell.GetLayoutWidth();
			double layoutHeight = cell.GetLayoutHeight();
			int centerX = cell.GetCenterX();
			int rotation = cell.GetRotation();
			HAlign hAlign = cell.GetHAlign();
			VAlign vAlign = cell.GetVAlign();
			HorizontalAlignment horizontal = WpfConvert.ToHorizontalAlignment(hAlign);
			VerticalAlignment vertical = WpfConvert.ToVerticalAlignment(vAlign);
			TextAlignment alignment = this.GetTextAlignment(horizontal, vertical, hAlign, (double)rotation, rotated, forceCenter, forceLeft, alignRotated);
			// Rotated labels are positioned without padding; the cell padding is added after
			// rotation as part of the shift further down.
			CellPadding padding = rotated ? CellPadding.Zero : cell.GetPadding();
			this.ExpandForJustify(ref padding, alignment, (double)width, ref textWidth, ref layoutWidth);
			double textX, textY;
			// Positions are local to the overlay, so centerX is converted by subtracting left,
			// e.g. centerX 150 and left 100 give 50. The layout size, not the text size, is what
			// gets aligned.
			this.GetTextOffset(ref padding, horizontal, vertical, 0d, 0d, (double)width, (double)height, layoutWidth, layoutHeight, (double)(centerX - left), useCenterX, out textX, out textY);
			// With a fixed text size the label gets both position and size; otherwise only its
			// position, and WPF sizes it from its content.
			if (cell.HasFixedTextSize())
			{
				WpfConvert.SetBounds((FrameworkElement)label, textX, textY, textWidth, textHeight);
			}
			else
			{
				WpfConvert.SetPosition((FrameworkElement)label, textX, textY);
			}
			if (rotated)
			{
				// The shift moves wherever the rotation carries the text centre onto the layout
				// centre, and then adds the padding offset for the current alignment.
				TransformBuilder builder = this.CreateTransformBuilder();
				builder.Rotate((double)rotation);
				double layoutCenterX = layoutWidth / 2d;
				double layoutCenterY = layoutHeight / 2d;
				double textCenterX = textWidth / 2d;
				double textCenterY = textHeight / 2d;
				double rotatedX, rotatedY;
				builder.TransformPoint(textCenterX, textCenterY, out rotatedX, out rotatedY);
				double shiftX = layoutCenterX - rotatedX;
				double shiftY = layoutCenterY - rotatedY;
				CellPadding cellPadding = cell.GetPadding();
				double paddingX, paddingY;
				this.GetPaddingOffset(ref cellPadding, horizontal, vertical, out paddingX, out paddingY);
				shiftX += paddingX;
				shiftY += paddingY;
				builder.Translate(shiftX, shiftY);
				WpfConvert.SetTransform((UIElement)label, (Transform)builder.GetTransform());
			}
			else
			{
				// Clearing the transform stops a rotation set by an earlier arrange of this same
				// label from staying on it.
				WpfConvert.ClearTransform((UIElement)label);
			}
			CellPainter painter = this.GetCellPainter();
			IRunFormat.RunCollection runs = cell.GetFormat();
			Font.FontCollection fonts = this.GetRenderer().GetFonts(runs);
			IShapeTarget.BrushSet brushes = this.GetRenderer().GetBrushes(runs);
			// Runs, fonts and brushes come from the same run collection, so each run keeps its own
			// font and brush in the label.
			painter.ApplyText(runs, fonts, brushes, forceCenter, label);
			WpfConvert.SetTextAlignment(label, alignment);
			WpfConvert.SetWrap(label, wrap);
			WpfConvert.SetShrinkToFit(label, cell.IsShrinkToFit());
			if (overlay.IsShown())
			{
				// The shown flag is consumed once. For comments in a workbook view, the redraw is
				// queued through BeginInvoke, so it runs after this arrange returns rather than
				// inside it.
				overlay.SetShown(false);
				if (this.GetRenderer().HasWorkbookView() && kind == ObjectKind.Comment)
				{
					overlay.Dispatcher.BeginInvoke(new Action<FrameworkElement>(element => element.InvalidateVisual()), overlay);
				}
			}
		}
		else
		{
			// Without text, the label is emptied and collapsed to zero size so stale text from an
			// earlier arrange is not shown.
			label.Text = "";
			WpfConvert.SetBounds((FrameworkElement)label, 0d, 0d, 0d, 0d);
		}
	}

	// Arranges a header edit element.
	private void ArrangeEditHeader(IRenderItem2 item, IShapeTarget fill, ILineStyle border)
	{
		ICellData cell = (ICellData)item;
		// The item must also be an EditPainter, which supplies the highlight state, the edit
		// bounds and the alignment kind.
		EditPainter editor = item as EditPainter;
		bool highlighted = editor.IsHighlighted();
		bool rotated = cell.IsRotated();
		bool forceCenter = cell.ForcesCenterAlignment();
		bool forceLeft = cell.ForcesLeftAlignment();
		bool alignRotated = cell.AlignsRotatedText();
		bool useCenterX = cell.UsesCenterX();
		int left = cell.GetLeft();
		int top = cell.GetTop();
		int width = cell.GetWidth();
		int height = cell.GetHeight();
		int centerX = cell.GetCenterX();
		int rotation = cell.GetRotation();
		HAlign hAlign = cell.GetHAlign();
		VAlign vAlign = cell.GetVAlign();
		HorizontalAlignment horizontal = WpfConvert.ToHorizontalAlignment(hAlign);
		VerticalAlignment vertical = WpfConvert.ToVerticalAlignment(vAlign);
		TextAlignment alignment = this.GetTextAlignment(horizontal, vertical, hAlign, (double)rotation, rotated, forceCenter, forceLeft, alignRotated);
		ColumnHeaderShape shape = ((IRenderItem)item).GetElement() as ColumnHeaderShape;
		Canvas outer = shape.GetOuterCanvas();
		Canvas inner = shape.GetInnerCanvas();
		Rectangle fillRectangle = shape.GetFillRectangle();
		Control content = shape.GetContentControl();
		bool hasButton = shape.HasButton();
		// Both sizes grow by one to take in the grid line, matching GetBounds.
		width++;
		height++;
		content.MinWidth = (double)width;
		IRectangle editBounds = editor.GetEditBounds();
		int editX = editBounds.GetX();
		int editY = editBounds.GetY();
		int editWidth = editBounds.GetWidth() + 1;
		int editHeight = editBounds.GetHeight() + 1;
		// A negative edit X widens the shape leftward by its magnitude. For left 100, width 65
		// after the increment and editX -20, the shape spans from 80 with width 85, and the clip
		// starts at 21 with width 63 and top 1, trimming one pixel on each side of the cell area.
		int offset = Math.Abs(editX);
		int shiftedLeft = left - offset;
		int shiftedWidth = width + offset;
		int clipLeft = offset + 1;
		int clipTop = 1;
		int clipWidth = width - 2;
		int clipHeight = height - 2;
		left = shiftedLeft;
		width = shiftedWidth;
		editX = 0;
		WpfConvert.SetBounds((FrameworkElement)outer, 0d, 0d, (double)shiftedWidth, (double)height);
		WpfConvert.SetBounds((FrameworkElement)fillRectangle, 0d, 0d, (double)shiftedWidth, (double)height);
		WpfConvert.SetBounds((FrameworkElement)inner, (double)editX, (double)editY, (double)editWidth, (double)editHeight);
		double textWidth = cell.GetTextWidth();
		double textHeight = cell.GetTextHeight();
		double layoutWidth = cell.GetLayoutWidth();
		double layoutHeight = cell.GetLayoutHeight();
		double horizontalExtra = 0d;
		double verticalExtra = 0d;
		// For fitted alignment, text taller than the edit area is capped to it, e.g. edit height
		// 18 and text height 22 give 18 for both heights.
		if (editor.GetAlignmentKind() == AlignmentKind.Fitted && editBounds.GetHeight() < textHeight)
		{
			textHeight = layoutHeight = editBounds.GetHeight();
		}
		CellPadding padding = cell.GetPadding();
		float paddingLeft = padding.GetLeft();
		float paddingTop = padding.GetTop();
		float paddingRight = padding.GetRight();
		float paddingBottom = padding.GetBottom();
		// A button adds 12 to the widths and takes 5 off each side's padding; without one the
		// figures are 4 and 2.
		if (hasButton)
		{
			horizontalExtra = 12d;
			paddingLeft -= 5f;
			paddingRight -= 5f;
		}
		else
		{
			horizontalExtra = 4d;
			paddingLeft -= 2f;
			paddingRight -= 2f;
		}
		textWidth += horizontalExtra;
		// Text and layout widths never drop below the cell width, e.g. 30 + 12 = 42 against width
		// 65 becomes 65.
		if (textWidth < width)
		{
			textWidth = width;
		}
		layoutWidth += horizontalExtra;
		if (layoutWidth < width)
		{
			layoutWidth = width;
		}
		textHeight += verticalExtra;
		layoutHeight += verticalExtra;
		padding = new CellPadding(paddingLeft, paddingTop, paddingRight, paddingBottom);
		// The control's own margin and padding are zeroed because padding is applied through the
		// computed offset instead.
		WpfConvert.SetMargin((FrameworkElement)content, CellPadding.Zero);
		WpfConvert.SetPadding(content, CellPadding.Zero);
		double textX, textY;
		// The content is aligned inside the edit bounds with origin (0, 0), and centerX is passed
		// without conversion.
		this.GetTextOffset(ref padding, horizontal, vertical, 0d, 0d, (double)editWidth, (double)editHeight, layoutWidth, layoutHeight, (double)centerX, useCenterX, out textX, out textY);
		WpfConvert.SetBounds((FrameworkElement)content, textX, textY, textWidth, textHeight);
		// The clip on the outer canvas keeps the content inside the cell area minus its one-pixel
		// edges.
		WpfConvert.SetClip((UIElement)outer, WpfConvert.CreateClipGeometry((double)clipLeft, (double)clipTop, (double)clipWidth, (double)clipHeight));
		if (highlighted)
		{
			// Fill and stroke are applied only while highlighted; otherwise the fill rectangle
			// keeps whatever it already has.
			this.GetRenderer().ApplyFill(fill, (Shape)fillRectangle);
			this.GetRenderer().ApplyStroke(border, (Shape)fillRectangle);
		}
		shape.Update(this.GetRenderer(), editor, alignment);
		// The shape takes the shifted left and widened width computed above.
		WpfConvert.SetBounds((FrameworkElement)shape, (double)left, (double)top, (double)width, (double)height);
	}

	// Arranges a row header, column header, select-all header or sheet tab.
	private void ArrangeHeader(IRenderItem2 item, ObjectKind kind, IShapeTarget fill, ILineStyle border)
	{
		ICellData cell = (ICellData)item;
		IRenderItem renderItem = (IRenderItem)item;
		int left = cell.GetLeft();
		int top = cell.GetTop();
		int width = cell.GetWidth();
		int height = cell.GetHeight();
		TextBlock textBlock = null;
		Control control = null;
		CellStyle style = null;
		switch (kind)
		{
			case ObjectKind.ColumnHeader:
				ColumnHeader columnHeader = renderItem.GetElement() as ColumnHeader;
				HeaderItem columnItem = item as HeaderItem;
				style = this.GetRenderContext().GetStyle(columnHeader);
				textBlock = columnHeader.TextBlockContent;
				control = columnHeader;
				// Each header receives its index, and the select-all corner below uses -1 as its
				// column index.
				columnHeader.SetColumnIndex(columnItem.GetColumnIndex());
				columnHeader.IsSelected = renderItem.IsSelected();
				// The one-pixel adjustments differ by kind: column headers move right and grow in
				// height, row headers move down and grow in width, the corner grows in both, and
				// tabs grow in height.
				left++;
				height++;
				break;

			case ObjectKind.RowHeader:
				RowHeader rowHeader = renderItem.GetElement() as RowHeader;
				HeaderItem rowItem = item as HeaderItem;
				style = this.GetRenderContext().GetStyle(rowHeader);
				textBlock = rowHeader.TextBlockContent;
				control = rowHeader;
				rowHeader.SetRowIndex(rowItem.GetRowIndex());
				rowHeader.IsSelected = renderItem.IsSelected();
				top++;
				width++;
				break;

			case ObjectKind.SelectAllHeader:
				ColumnHeader cornerHeader = renderItem.GetElement() as ColumnHeader;
				control = cornerHeader;
				cornerHeader.SetColumnIndex(-1);
				cornerHeader.IsSelected = renderItem.IsSelected();
				width++;
				height++;
				break;

			case ObjectKind.SheetTab:
				SheetTab tab = renderItem.GetElement() as SheetTab;
				CellStyle.TabStyle tabStyle = this.GetRenderContext().GetStyle(tab);
				bool hasLeftSection = tab.HasLeftSectionElement;
				bool hasRightSection = tab.HasRightSectionElement;
				bool selected = renderItem.IsSelected();
				textBlock = tab.TextBlockContent;
				control = tab;
				style = tabStyle;
				// The non-short-circuit & evaluates all three operands. The worksheet tab fill
				// applies only when a fill exists and both section elements are present, and the
				// foreground comes from the first run's brush.
				if (fill != null & hasLeftSection & hasRightSection)
				{
					IRunFormat format = cell.GetFormat().GetFirstRun();
					WpfBrush brush = this.GetRenderer().GetBrush(format);
					WpfConvert.SetForeground(control, (IShapeTarget)brush);
					WpfConvert.SetBackground(tab.LeftSectionElement, fill);
					this.GetRenderer().ApplyFill(fill, (Shape)tab.RightSectionElement);
					tab.HasWorksheetTabFill = true;
				}
				else if (tab.HasWorksheetTabFill)
				{
					tab.Foreground = tabStyle.GetForeground();
					if (hasLeftSection)
					{
						tab.LeftSectionElement.Background = tabStyle.GetBackground();
					}
					if (hasRightSection)
					{
						tab.RightSectionElement.Fill = tabStyle.GetBackground();
					}
					tab.HasWorksheetTabFill = false;
				}
				tab.IsSelected = selected;
				height++;
				break;
		}
		// The select-all corner sets no text block, so it gets bounds but no header text.
		if (textBlock != null)
		{
			this.ApplyHeaderText(cell, style, control, textBlock);
		}
		WpfConvert.SetBounds((FrameworkElement)control, (double)left, (double)top, (double)width, (double)height);
	}

	private CellPainter GetCellPainter()
	{
		// The cell painter is the renderer's base renderer, which handles measuring and applying
		// text.
		return this.GetRenderer().GetBaseRenderer();
	}

	private WpfRenderer GetRenderer()
	{
		return this.renderer;
	}

	private RenderContext GetRenderContext()
	{
		return this.GetRenderer().GetStyleInfo();
	}

	private TransformBuilder CreateTransformBuilder()
	{
		return new TransformBuilder();
	}

	// Widens justified text to the available width inside the padding.
	private void ExpandForJustify(ref CellPadding padding, TextAlignment alignment, double width, ref double textWidth, ref double layoutWidth)
	{
		if (alignment == TextAlignment.Justify)
		{
			// For example, width 100 with padding 3 and 3 leaves 94, so a 60-wide justified text
			// becomes 94 wide.
			double available = width - padding.GetLeft() - padding.GetRight();
			textWidth = Math.Max(textWidth, available);
			layoutWidth = Math.Max(layoutWidth, available);
		}
	}

	private ObjectKind GetKind(ICellData cell)
	{
		return this.GetRenderer().GetObjectKind((IRenderItem)cell);
	}

	// Returns the offset the padding adds for the given alignment.
	private void GetPaddingOffset(ref CellPadding padding, HorizontalAlignment horizontal, VerticalAlignment vertical, out double offsetX, out double offsetY)
	{
		float left = padding.GetLeft();
		float top = padding.GetTop();
		float right = padding.GetRight();
		float bottom = padding.GetBottom();
		// Left and any other value add the left padding, Right subtracts the right padding, and
		// Center adds the absolute difference, e.g. left 2 and right 6 give 4. Vertical follows
		// the same pattern.
		switch (horizontal)
		{
			case HorizontalAlignment.Center:
				offsetX = Math.Abs(left - right);
				break;

			case HorizontalAlignment.Right:
				offsetX = -right;
				break;

			default:
				offsetX = left;
				break;
		}
		switch (vertical)
		{
			case VerticalAlignment.Center:
				offsetY = Math.Abs(top - bottom);
				break;

			case VerticalAlignment.Bottom:
				offsetY = -bottom;
				break;

			default:
				offsetY = top;
				break;
		}
	}

	// Returns the bounds of the item, widened by the grid line where it applies.
	private void GetBounds(ICellData cell, ObjectKind kind, out int left, out int top, out int width, out int height)
	{
		left = cell.GetLeft();
		top = cell.GetTop();
		width = cell.GetWidth();
		height = cell.GetHeight();
		bool fixedSize = false;
		bool borderless = cell.IsBorderless();
		// Outline headers other than the first visible one are moved to top 0; this branch expects
		// the cell to be a HeaderItem.
		if (kind == ObjectKind.OutlineHeader)
		{
			if (!(cell as HeaderItem).IsFirstVisible())
			{
				top = 0;
			}
		}
		else if (kind == ObjectKind.HorizontalSplitter || kind == ObjectKind.VerticalSplitter)
		{
			fixedSize = true;
		}
		// Bordered, non-splitter items grow by one pixel each way, e.g. 64x20 becomes 65x21;
		// splitters keep their exact size.
		if (!borderless && !fixedSize)
		{
			width = width + 1;
			height = height + 1;
		}
	}

	/// <summary>
	/// Returns the text position for the given alignment.
	/// </summary>
	private void GetTextOffset(ref CellPadding padding, HorizontalAlignment horizontal, VerticalAlignment vertical, double x, double y, double width, double height, double textWidth, double textHeight, double centerX, bool useCenterX, out double offsetX, out double offsetY)
	{
		offsetX = x;
		offsetY = y;

		// Adjust for horizontal alignment.
		switch (horizontal)
		{
			case HorizontalAlignment.Center:
				if (useCenterX)
				{
					offsetX = centerX - textWidth / 2d + 1d;
				}
				else
				{
					offsetX = offsetX + (width - textWidth) / 2d;
				}
				break;

			case HorizontalAlignment.Right:
				offsetX = offsetX + (width - textWidth);
				break;

			case HorizontalAlignment.Left:
				break;
		}

		// Adjust for vertical alignment.
		switch (vertical)
		{
			case VerticalAlignment.Center:
				offsetY = offsetY + (height - textHeight) / 2d;
				break;

			case VerticalAlignment.Bottom:
				offsetY = offsetY + (height - textHeight);
				break;

			case VerticalAlignment.Top:
				break;
		}

		// Adjust for padding.
		double paddingX, paddingY;
		// Padding is added last, so with Right alignment and right padding 2 the 70 above becomes
		// 68.
		this.GetPaddingOffset(ref padding, horizontal, vertical, out paddingX, out paddingY);
		offsetX = offsetX + paddingX;
		offsetY = offsetY + paddingY;
	}

	// Returns the text alignment for the cell's alignment and rotation.
	private TextAlignment GetTextAlignment(HorizontalAlignment horizontal, VerticalAlignment vertical, HAlign hAlign, double rotation, bool rotated, bool forceCenter, bool forceLeft, bool alignRotated)
	{
		// The order of precedence is forced left, forced centre, justify when not rotated, rotated
		// alignment, and finally the horizontal mapping.
		if (forceLeft)
		{
			return TextAlignment.Left;
		}
		if (forceCenter)
		{
			return TextAlignment.Center;
		}
		if (hAlign == HAlign.Justify && !rotated)
		{
			return TextAlignment.Justify;
		}
		// At 90 degrees, Top, Center and Bottom give Left, Center and Right, and -90 reverses that
		// order. Any other angle gives Center. A Stretch vertical at plus or minus 90 falls
		// through to the horizontal mapping.
		if (rotated && alignRotated)
		{
			if (rotation == 90d)
			{
				switch (vertical)
				{
					case VerticalAlignment.Top:
						return TextAlignment.Left;
					case VerticalAlignment.Center:
						return TextAlignment.Center;
					case VerticalAlignment.Bottom:
						return TextAlignment.Right;
				}
			}
			else if (rotation == -90d)
			{
				switch (vertical)
				{
					case VerticalAlignment.Top:
						return TextAlignment.Right;
					case VerticalAlignment.Center:
						return TextAlignment.Center;
					case VerticalAlignment.Bottom:
						return TextAlignment.Left;
				}
			}
			else
			{
				return TextAlignment.Center;
			}
		}
		switch (horizontal)
		{
			case HorizontalAlignment.Left:
				return TextAlignment.Left;
			case HorizontalAlignment.Right:
				return TextAlignment.Right;
			// Center and Stretch both map to Center.
			default:
				return TextAlignment.Center;
		}
	}

	// Applies the header's font and text to its text block.
	private void ApplyHeaderText(ICellData cell, CellStyle style, Control control, TextBlock textBlock)
	{
		bool wrap = cell.IsWrapText();
		// Header alignment comes from the control's content alignment, and the text alignment is
		// always centred.
		HorizontalAlignment horizontal = control.HorizontalContentAlignment;
		VerticalAlignment vertical = control.VerticalContentAlignment;
		TextAlignment alignment = TextAlignment.Center;
		// Only the first run supplies the font and text, and shrink-to-fit is always turned off
		// for headers.
		IRunFormat format = cell.GetFormat().GetFirstRun();
		Font font = this.GetRenderer().GetFont(format);
		string text = format.GetText();
		WpfConvert.ApplyFont(font, control, style);
		textBlock.Text = text;
		WpfConvert.SetWrap(textBlock, wrap);
		WpfConvert.SetShrinkToFit(textBlock, false);
		WpfConvert.SetAlignment(textBlock, horizontal, vertical, alignment);
	}
}
