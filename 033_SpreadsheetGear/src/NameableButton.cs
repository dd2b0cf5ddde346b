/*
 * Exposes the button's own Name property through the INamed interface.
 */
using System.Windows.Forms;
using System.Drawing.Drawing2D;



internal class
NameableButton:
Button, INamed
{
  string
  INamed.
  Name
  {
    get
    {
      return Name;
    }

    set
    {
      Name = value;
    }
  }
}
