using System;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Drawing2D;



/// <summary>
/// Base for a selectable swatch: holds bounds, depth and state flags, and draws a ControlDark frame
/// plus an optional three-pixel focus band around the content a subclass paints.
/// </summary>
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
  DrawContent(Graphics A_0, Rectangle A_1, bool A_2, bool A_3);

  internal abstract string
  DisplayName();

  private bool
  enabled =
  true;

  private Rectangle
  bounds =
  Rectangle.Empty;

  internal            BorderElement(int A_0)
  {
    depth = 
    A_0;
  }

  /// <summary>
  /// When true, content and hit area stay inside bounds; when false, the frame sits one pixel
  /// outside them.
  /// </summary>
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
  SetDepth(int A_0)
  {
    depth = 
    A_0;
  }

  internal bool
  IsFocused()
  {
    return focused;
  }

  internal void
  SetFocused(bool A_0)
  {
    focused = 
    A_0;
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
  SetActive(bool A_0)
  {
    active = 
    A_0;
  }

  internal bool
  IsEnabled()
  {
    return 
    enabled;
  }

  internal void
  SetEnabled(bool A_0)
  {
    enabled = 
    A_0;     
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
  SetBounds(Rectangle A_0)
  {
    bounds = 
    A_0;
  }

  internal int
  GetLeft()
  {
    return 
    bounds.X;
  }

  internal void
  SetLeft(int A_0)
  {
    bounds.X = 
    A_0;
  }

  /// <summary>
  /// A disabled element never hits. A non-inset element's hit area starts one pixel up and left,
  /// e.g. bounds (10,10,20,20) tests against (9,9,21,21).
  /// </summary>
  internal bool
  HitTest(int A_0, 
    int A_1
  )
  {
    if (IsEnabled())
    {
      if (IsInset())
      {
        return 
        bounds.Contains(A_0, A_1);
      }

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
      hitBounds.Contains(A_0, A_1);      
    }

    return 
    false;
  }

  internal virtual void
  ResetState()
  {

  }

  /// <summary>
  /// Draws only when enabled; A_1 says whether the owner has keyboard focus, so the focused element
  /// gets its cue only then.
  /// </summary>
  internal void
  DrawFrame(Graphics   A_0, 
    bool       A_1
  )
  {
    if (IsEnabled())
    {
      Rectangle    area=
      bounds;
    
      if (IsInset())
      {
        // Shrinks the area by one pixel per side so the frame drawn on its edge does not cover the
        // content.
        area.Inflate(-1, -1);
      }
          
      DrawContent(A_0, area, false, A_1);

      int
      left =
      area.X;

      int
      top =
      area.Y;

      // Right and Bottom lie one past the last pixel, so subtract one to draw on the edge itself.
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

      if (!IsInset())
      {
        outerLeft--;

        outerTop--;

        outerRight++;

        outerBottom++;
      }

      A_0.DrawLine(SystemPens.ControlDark, outerLeft, outerTop, outerLeft, outerBottom);

      A_0.DrawLine(SystemPens.ControlDark, outerRight, outerTop, outerRight, outerBottom);

      A_0.DrawLine(SystemPens.ControlDark, outerLeft, outerTop, outerRight, outerTop);

      A_0.DrawLine(SystemPens.ControlDark, outerLeft, outerBottom, outerRight, outerBottom);

      // The cue shows for an active element that allows one, or for the focused element while the
      // owner is focused.
      if (IsActive() && HasFocusCue() ||
      A_1 && IsFocused())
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
          // The vertical strokes reach one pixel above and two below so the wide pen also fills
          // the corners where the horizontal strokes end.
          A_0.DrawLine(pen, innerLeft, innerTop - 1, innerLeft, innerBottom + 2);

          A_0.DrawLine(pen, innerRight, innerTop - 1, innerRight, innerBottom + 2);

          A_0.DrawLine(pen, innerLeft, innerTop, innerRight, innerTop);

          A_0.DrawLine(pen, innerLeft, innerBottom, innerRight, innerBottom);
        }

        // Thin Window lines over the centre of the wide band leave a dark-light-dark cue visible
        // on any background.
        A_0.DrawLine(SystemPens.Window, innerLeft, innerTop, innerLeft, innerBottom);

        A_0.DrawLine(SystemPens.Window, innerRight, innerTop, innerRight, innerBottom);

        A_0.DrawLine(SystemPens.Window, innerLeft, innerTop, innerRight, innerTop);

        A_0.DrawLine(SystemPens.Window, innerLeft, innerBottom, innerRight, innerBottom);
      }
    }
  }

  protected void
  DrawOutline(Graphics    A_0, 
    Rectangle   A_1, 
    bool        A_2,
    bool        A_3
  )
  {
    if (A_2)
    {
      // DrawRectangle covers Width+1 by Height+1 pixels, so shrinking by one keeps the outline
      // inside A_1.
      A_1.Width--;

      A_1.Height--;

      A_0.DrawRectangle(SystemPens.ControlDark, A_1);
    }
  }
}
