using System;
using System.Windows.Forms;

namespace Sysatro.Dorvoza.OutSsg
{
  // Declare MsgBoxProc delegate
  public delegate DialogResult MsgBoxProc(String text, String caption, MessageBoxButtons buttons = MessageBoxButtons.OK);
}
