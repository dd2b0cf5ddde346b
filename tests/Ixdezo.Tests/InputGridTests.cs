/*
 * Checks that the phase 2 tax grid reports a locked cell once per user action, not once per window
 * message. It feeds raw messages straight to the grid's window target and counts ShowError calls.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Ixdezo.Common;
using Ixdezo.Indipay;
using SpreadsheetGear.Windows.Forms;
using Xunit;

namespace Ixdezo.Tests;

public class InputGridTests
{
    [Fact]
    public void EachKeystrokeOrDoubleClickOnALockedCellShowsOneError()
    {
        using frmMain main = Ui.Start("ind", Globals.LoadSS, Globals.GetFooter);
        int errors = 0;
        Ui.WhenShown<frmPhase2Tax>(form =>
        {
            var view = Ui.Find<WorkbookView>(form, "ssInput");
            // Counts each error and marks it handled so no message box blocks the test.
            view.ShowError += (sender, e) =>
            {
                errors++;
                e.Handled = true;
            };
            // The user types x twice on the heading "Line" (cell A1, locked), then double-clicks it.
            var grid = view.Controls.OfType<DataGridView>().Single();
            grid.CurrentCell = grid[0, 0];
            Rectangle a1 = grid.GetCellDisplayRectangle(0, 0, false);
            // Packs a point 5 pixels inside A1's top-left corner as a mouse lParam, with y in the
            // high 16 bits and x in the low 16.
            var at = (IntPtr)((a1.Top + 5) << 16 | (a1.Left + 5));
            var keystroke = new[] { (0x100, (IntPtr)Keys.X, IntPtr.Zero), (0x102, (IntPtr)'x', IntPtr.Zero), (0x101, (IntPtr)Keys.X, IntPtr.Zero) };
            var doubleClick = new[] { (0x201, (IntPtr)1, at), (0x202, IntPtr.Zero, at), (0x203, (IntPtr)1, at), (0x202, IntPtr.Zero, at) };
            foreach (var (message, wParam, lParam) in keystroke.Concat(keystroke).Concat(doubleClick))
            {
                Message m = Message.Create(grid.Handle, message, wParam, lParam);
                grid.WindowTarget.OnMessage(ref m);
            }
            Ui.Click(form, "cmdCancel");
        });

        main.ShowCaseForm(colMain => new frmPhase2Tax(colMain));
        Ui.Check();

        // Two keystrokes of three messages each, plus one four-message double-click, must give
        // exactly three errors.
        Assert.Equal(3, errors);
    }
}
