/*
 * Palette entry that paints a sample of one border line style in the owning palette's current
 * colour. The constructor stores the palette and the style. DisplayName maps the style to a label,
 * and DrawContent, called by the base DrawFrame, draws the sample across the middle of the area it
 * is given.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Drawing2D;



internal class
BorderStyleItem:
BorderElement
{
  internal
  BorderStyleItem(BorderPalette owner, 
    int depth, 
    BorderStyle2 borderStyle
  ) : base(depth)
  {
    palette = 
    owner;

    style =
    borderStyle;
  }

  /// <summary>
  /// One pixel on, one pixel off, in units of pen width; only Hairline uses it.
  /// </summary>
  private static readonly float[]
  dashPattern =
  new
  float[]{1, 1};

  BorderPalette
  palette;

  BorderStyle2
  style;

  internal BorderStyle2
  GetStyle()
  {
    return 
    style;
  }

  internal override string
  DisplayName()
  { 
    // Fallback label for any style the switch does not list.
    string name = "Border Style";
    switch(GetStyle())
    {
      case BorderStyle2.Double:
        name = "Double";
        break;
      case BorderStyle2.Hairline:
        name = "Hairline";
        break;
      case BorderStyle2.Medium:
        name = "Medium";
        break;
      case BorderStyle2.None:
        name = "None";
        break;
      case BorderStyle2.Thick:
        name = "Thick";
        break;
      case BorderStyle2.Thin:
        name = "Thin";
        break;
    }
    return name;
  }
 

  internal override void
  DrawContent(Graphics    graphics, 
    Rectangle   rect, 
    bool        drawFrame,
    bool        highlight
  )
  {
    Color
    color =
    palette.GetColor();

    // Margins are 7 pixels on the left and 8 on the right; for example, rect.X 11 and Right 29
    // give a line from 18 to 21.
    int
    startX =
    rect.X + 
    (int)(2.0 * 3.5);

    int
    endX =
    rect.Right - 
    (int)(2.0 * (3.5 + 0.5));

    // For example, Y 11 and Height 18 give midY 20, so Double draws at 19 and 21 with one blank
    // row between.
    int
    midY =
    rect.Y + 
    rect.Height / 
    2;

    switch(GetStyle())
    {
      case BorderStyle2.Double:
        using(Pen pen=new Pen(color, 1))
        {
          graphics.DrawLine(pen,   startX, midY - 1, endX, midY - 1);
          graphics.DrawLine(pen,   startX, midY + 1, endX, midY + 1);
        }

        break;

      case BorderStyle2.Hairline:
        using(Pen pen=
        new Pen(color, 1))
        {
          pen.DashPattern = dashPattern;

          graphics.DrawLine(pen, startX, midY, endX, midY);
        }

        break;

      case BorderStyle2.Medium:
        using(Pen pen=
        new Pen(color, 2))
        {
          // The wider pens end one pixel further right, at endX + 1.
          graphics.DrawLine(pen, startX, midY, endX + 1, midY);
        }

        break;

      case BorderStyle2.None:
        // No line is drawn for None; the word is centred instead, and highlight is passed on to the
        // helper.
        ContextMenuHelper.DrawCenteredText(graphics,
          FontStyle.Regular,
          rect,
          "None", 
          highlight);
        break;

      case BorderStyle2.Thick:
        using(Pen pen=
        new Pen(color, 3))
        {
          graphics.DrawLine(pen, startX, midY, endX + 1, midY);
        }

        break;

      case BorderStyle2.Thin:
        using(Pen pen=
        new Pen(color, 1))
        {
          graphics.DrawLine(pen, startX, midY, endX, midY);
        }
        break;
    }
  }
}
