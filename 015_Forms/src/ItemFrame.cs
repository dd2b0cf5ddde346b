/*
 * Base for a drawable, clickable item with rectangular bounds, a level and enabled, focused and
 * default flags. Subclasses supply Label and DrawContent. DrawBorder calls DrawContent and then
 * paints a one-pixel ControlDark outline. When the item is focused, or is the default item during
 * a highlight, it also adds a thick WindowText frame with a thin Window line. IsInset decides
 * whether the outline sits one pixel inside Bounds or one pixel outside it, and HitTest widens its
 * test area for the outside case. Disabled items neither draw nor report hits.
 */
using System;
using System.Drawing;

internal abstract class ItemFrame
{
	internal ItemFrame(int level)
	{
		this.level = level;
	}

	internal virtual bool IsInset
	{
		get
		{
			return true;
		}
	}

	private int level;

	internal int Level
	{
		get
		{
			return this.level;
		}
		set
		{
			this.level = value;
		}
	}

	private bool isDefault;

	internal bool IsDefault
	{
		get
		{
			return this.isDefault;
		}
		set
		{
			this.isDefault = value;
		}
	}

	/// <summary>
	/// Subclasses paint into rect; DrawBorder always passes drawFrame as false, and DrawFrame is
	/// the helper that honours that flag.
	/// </summary>
	internal abstract void DrawContent(Graphics graphics, Rectangle rect, bool drawFrame, bool highlight);

	private bool isFocused;

	internal virtual bool IsRaised()
	{
		return true;
	}

	internal bool IsFocused
	{
		get
		{
			return this.isFocused;
		}
		set
		{
			this.isFocused = value;
		}
	}

	internal abstract string Label { get; }

	internal bool IsEnabled
	{
		get
		{
			return this.isEnabled;
		}
		set
		{
			this.isEnabled = value;
		}
	}

	private bool isEnabled = true;

	internal virtual bool ShowsFocusRect
	{
		get
		{
			return true;
		}
	}

	private Rectangle bounds = Rectangle.Empty;

	internal Rectangle Bounds
	{
		get
		{
			return this.bounds;
		}
		set
		{
			this.bounds = value;
		}
	}

	internal int X
	{
		get
		{
			return this.bounds.X;
		}
		set
		{
			// Writes straight into the field's X, which works because bounds is a field and not a
			// property; the width is kept, so the rectangle shifts sideways.
			this.bounds.X = value;
		}
	}

	internal bool HitTest(int x, int y)
	{
		if (this.IsEnabled)
		{
			if (!this.IsInset)
			{
				Rectangle rectangle = this.bounds;
				// For an outset item with bounds (10,10,20,20) the test rectangle becomes
				// (9,9,21,21), so hits cover x from 9 through 29.
				rectangle.X = rectangle.X - 1;
				rectangle.Y = rectangle.Y - 1;
				rectangle.Width = rectangle.Width + 1;
				rectangle.Height = rectangle.Height + 1;
				return rectangle.Contains(x, y);
			}
			return this.bounds.Contains(x, y);
		}
		return false;
	}

	internal void DrawBorder(Graphics graphics, bool highlight)
	{
		if (this.IsEnabled)
		{
			Rectangle rectangle = this.bounds;
			if (this.IsInset)
			{
				// Inset content shrinks by one pixel per side, so bounds (10,10,20,20) become
				// (11,11,18,18) and the outline falls inside Bounds.
				rectangle.Inflate(-1, -1);
			}
			this.DrawContent(graphics, rectangle, false, highlight);
			int x = rectangle.X;
			int y = rectangle.Y;
			// Right and Bottom are exclusive, so subtracting one gives the last pixel column and
			// row of the rectangle.
			int right = rectangle.Right - 1;
			int bottom = rectangle.Bottom - 1;
			int x2 = x;
			int y2 = y;
			int right2 = right;
			int bottom2 = bottom;
			// Outset items draw the outline one pixel beyond the content: bounds starting at x 10
			// with width 20 give outline columns 9 and 30.
			if (!this.IsInset)
			{
				x2--;
				y2--;
				right2++;
				bottom2++;
			}
			graphics.DrawLine(SystemPens.ControlDark, x2, y2, x2, bottom2);
			graphics.DrawLine(SystemPens.ControlDark, right2, y2, right2, bottom2);
			graphics.DrawLine(SystemPens.ControlDark, x2, y2, right2, y2);
			graphics.DrawLine(SystemPens.ControlDark, x2, bottom2, right2, bottom2);
			if ((this.IsFocused && this.ShowsFocusRect) || (highlight && this.IsDefault))
			{
				int shadowBorderMask = x;
				int shadowBorderMask2 = y;
				int val = right;
				int num = bottom;
				// Both branches put the heavy frame on the same pixels: with bounds (10,10,20,20),
				// inset and outset items both give columns 11 and 28.
				if (!this.IsInset)
				{
					shadowBorderMask++;
					shadowBorderMask2++;
					val--;
					num--;
				}
				using (Pen pen = new Pen(SystemColors.WindowText, 3f))
				{
					// The 3-pixel pen is centred on each line, and the verticals run from one row
					// above to two rows below, so their ends overlap the horizontals. The thin
					// Window lines drawn next leave a light line down the middle of the dark band.
					graphics.DrawLine(pen, shadowBorderMask, shadowBorderMask2 - 1, shadowBorderMask, num + 2);
					graphics.DrawLine(pen, val, shadowBorderMask2 - 1, val, num + 2);
					graphics.DrawLine(pen, shadowBorderMask, shadowBorderMask2, val, shadowBorderMask2);
					graphics.DrawLine(pen, shadowBorderMask, num, val, num);
				}
				graphics.DrawLine(SystemPens.Window, shadowBorderMask, shadowBorderMask2, shadowBorderMask, num);
				graphics.DrawLine(SystemPens.Window, val, shadowBorderMask2, val, num);
				graphics.DrawLine(SystemPens.Window, shadowBorderMask, shadowBorderMask2, val, shadowBorderMask2);
				graphics.DrawLine(SystemPens.Window, shadowBorderMask, num, val, num);
			}
		}
	}

	internal virtual void OnUpdate()
	{
	}

	protected void DrawFrame(Graphics graphics, Rectangle rect, bool drawFrame, bool highlight)
	{
		if (drawFrame)
		{
			// DrawRectangle covers Width+1 by Height+1 pixels, so shrinking by one keeps the
			// outline inside rect.
			rect.Width = rect.Width - 1;
			rect.Height = rect.Height - 1;
			graphics.DrawRectangle(SystemPens.ControlDark, rect);
		}
	}
}
