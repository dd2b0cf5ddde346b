/*
 * Base for a painted, clickable element that holds a depth, active, focused and enabled flags and
 * a bounds rectangle. IsInset sets the geometry of both hit testing and painting: inset elements
 * stay inside bounds, while the others extend one pixel past it. DrawFrame has the subclass paint
 * its content through DrawContent, then draws a frame and, when the element is active or focused,
 * a focus cue on top. Disabled elements neither hit nor draw.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Drawing2D;



internal abstract class
BorderElement
{
  private int
  depth;

  private bool
  active;

  private bool
  focused;

  internal abstract void
  DrawContent(Graphics graphics, Rectangle area, bool drawOutline, bool ownerFocused);

  internal abstract string
  DisplayName();

  /// <summary>
  /// Starts true, so a new element hit-tests and draws until SetEnabled(false).
  /// </summary>
  private bool
  enabled =
  true;

  private Rectangle
  bounds =
  Rectangle.Empty;

  internal            BorderElement(int initialDepth)
  {
    depth = 
    initialDepth;
  }

  internal virtual bool
  IsInset()
  {
    return true;
  }

  internal int
  GetDepth()
  {
    return depth;
  }

  internal void
  SetDepth(int value)
  {
    depth = 
    value;
  }

  internal bool
  IsFocused()
  {
    return focused;
  }

  internal void
  SetFocused(bool value)
  {
    focused = 
    value;
  }

  internal virtual bool
  IsInteractive()
  {
    return 
    true;
  }

  internal bool
  IsActive()
  {
    return active;
  }

  internal void
  SetActive(bool value)
  {
    active = 
    value;
  }

  internal bool
  IsEnabled()
  {
    return 
    enabled;
  }

  internal void
  SetEnabled(bool value)
  {
    enabled = 
    value;     
  }

  internal virtual bool
  HasFocusCue()
  {
    return 
    true;
  }

  internal Rectangle
  GetBounds()
  {
    return 
    bounds;
  }

  internal void
  SetBounds(Rectangle value)
  {
    bounds = 
    value;
  }

  internal int
  GetLeft()
  {
    return 
    bounds.X;
  }

  internal void
  SetLeft(int value)
  {
    bounds.X = 
    value;
  }

  internal bool
  HitTest(int x, 
    int y
  )
  {
    if (IsEnabled())
    {
      if (IsInset())
      {
        return 
        bounds.Contains(x, y);
      }

      // Rectangle is a struct, so widening this copy leaves bounds alone. Example: bounds
      // (10,10,20,20) becomes (9,9,21,21), which adds the column x=9 and the row y=9 while the
      // right and bottom edges stay at 30.
      Rectangle
      hitBounds =
      bounds;
       
      hitBounds.X -= 
      1;

      hitBounds.Y -= 
      1;

      hitBounds.Width++;

      hitBounds.Height++;
    
      return 
      hitBounds.Contains(x, y);      
    }

    return 
    false;
  }

  internal virtual void
  ResetState()
  {

  }

  /// <summary>
  /// Draws only when enabled; ownerFocused says whether the owner has keyboard focus, so the focused element
  /// gets its cue only then.
  /// </summary>
  internal void
  DrawFrame(Graphics   graphics, 
    bool       ownerFocused
  )
  {
    if (IsEnabled())
    {
      // This is a copy, and for inset elements it shrinks by one pixel per side; for example
      // (10,10,20,20) becomes (11,11,18,18), so content and frame stay inside bounds.
      Rectangle    area=
      bounds;
    
      if (IsInset())
      {
        area.Inflate(-1, -1);
      }
          
      // Content is painted before the frame, so the frame lines overdraw its edges.
      DrawContent(graphics, area, false, ownerFocused);

      int
      left =
      area.X;

      int
      top =
      area.Y;

      int
      right =
      area.Right - 1;

      int
      bottom =
      area.Bottom - 1;

      int
      outerLeft =
      left;

      int
      outerTop =
      top;

      int
      outerRight =
      right;

      int
      outerBottom =
      bottom;

      // Right and Bottom are exclusive, hence the minus one above; a non-inset (10,10,20,20) gets
      // its frame at x=9 and x=30, one pixel outside bounds.
      if (!IsInset())
      {
        outerLeft--;

        outerTop--;

        outerRight++;

        outerBottom++;
      }

      graphics.DrawLine(SystemPens.ControlDark, outerLeft, outerTop, outerLeft, outerBottom);

      graphics.DrawLine(SystemPens.ControlDark, outerRight, outerTop, outerRight, outerBottom);

      graphics.DrawLine(SystemPens.ControlDark, outerLeft, outerTop, outerRight, outerTop);

      graphics.DrawLine(SystemPens.ControlDark, outerLeft, outerBottom, outerRight, outerBottom);

      // && binds tighter than ||, so the cue shows when the element is active and HasFocusCue is
      // true, or when it is focused while its owner has keyboard focus.
      if (IsActive() && HasFocusCue() ||
      ownerFocused && IsFocused())
      {
        int
        innerLeft =
        left;

        int
        innerTop =
        top;

        int
        innerRight =
        right;

        int
        innerBottom =
        bottom;

        if (!IsInset())
        {
          innerLeft++;

          innerTop++;

          innerRight--;

          innerBottom--;
        }

        using (Pen
               pen=
               new Pen(SystemColors.WindowText, 3))
        {
          graphics.DrawLine(pen, innerLeft, innerTop - 1, innerLeft, innerBottom + 2);

          graphics.DrawLine(pen, innerRight, innerTop - 1, innerRight, innerBottom + 2);

          graphics.DrawLine(pen, innerLeft, innerTop, innerRight, innerTop);

          graphics.DrawLine(pen, innerLeft, innerBottom, innerRight, innerBottom);
        }

        // Drawn after the 3-pixel dark lines, these 1-pixel Window lines leave a light line
        // centred in each dark band; in the other order the dark pen would cover them.
        graphics.DrawLine(SystemPens.Window, innerLeft, innerTop, innerLeft, innerBottom);

        graphics.DrawLine(SystemPens.Window, innerRight, innerTop, innerRight, innerBottom);

        graphics.DrawLine(SystemPens.Window, innerLeft, innerTop, innerRight, innerTop);

        graphics.DrawLine(SystemPens.Window, innerLeft, innerBottom, innerRight, innerBottom);
      }
    }
  }

  protected void
  DrawOutline(Graphics    graphics, 
    Rectangle   area, 
    bool        drawOutline,
    bool        ownerFocused
  )
  {
    if (drawOutline)
    {
      // DrawRectangle covers Width+1 by Height+1 pixels, so shrinking by one keeps the outline
      // inside area.
      area.Width--;

      area.Height--;

      graphics.DrawRectangle(SystemPens.ControlDark, area);
    }
  }
}
