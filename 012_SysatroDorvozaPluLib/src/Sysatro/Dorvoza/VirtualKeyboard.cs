/*
 * Shows an on-screen keyboard control on the given form and replays each key it reports into the
 * focused control with SendKeys. The constructor records the form width and the keyboard's
 * starting size, and ResizeKeyboard scales against those values. PositionKeyboard moves the
 * keyboard between the top and bottom edges of the form so it does not cover the active cell of a
 * WorkbookView.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using KeyboardClassLibrary;
using SpreadsheetGear;

namespace Sysatro.Dorvoza
{
    public class VirtualKeyboard
    {
        Form form;
        Keyboardcontrol keyboard;

        int winWidth;
        int keyWidth;
        int keyHeight;

        /// <summary>
        /// Builds the keyboard hidden and centred horizontally at the top. The sizes saved at the
        /// end are the baseline that ResizeKeyboard scales from.
        /// </summary>
        public VirtualKeyboard(Form form)
        {
            this.form = form;

            keyboard = new Keyboardcontrol();

            // virtual keyboard
            form.SuspendLayout();
            keyboard.KeyboardType = BoW.icKeyboard;
            keyboard.Name = "keyboard";
            keyboard.Size = new Size(993, 282);
            keyboard.Top = 0;
            keyboard.Left = form.Width / 2 - keyboard.Width / 2;
            keyboard.TabIndex = 1;
            keyboard.Visible = false;
            keyboard.UserKeyPressed += new KeyboardDelegate(UserKeyPressed);
            form.ResumeLayout();
            form.Controls.Add(keyboard);
            keyboard.BringToFront();

            winWidth = form.Width;
            keyWidth = keyboard.Width;
            keyHeight = keyboard.Height;
        }

        private void UserKeyPressed(object sender, KeyboardEventArgs e)
        {
            // Keys go to whichever control has focus, which ShowKeyboard sets to the view.
            SendKeys.Send(e.KeyboardKeyPressed);
        }

        public void HideKeyboard()
        {
            keyboard.Visible = false;
        }

        public void ShowKeyboard(SpreadsheetGear.Windows.Forms.WorkbookView view, bool select = false)
        {
            // site is show clicked
            view.Focus();

            if (select)
                SendKeys.Send("+{HOME}");

            PositionKeyboard(view);
            keyboard.Visible = true;
        }

        /// <summary>
        /// Finds the active row's on-screen Y with RangeToLocation. Rows inside the frozen split
        /// are used as they are; other rows are shifted by the pane's scroll row. For example, row
        /// 20 with 2 split rows, scrolled to row 15, maps to 20 - 15 + 2 = 7. A keyboard at the top
        /// then moves to the bottom when Y is above its height, and a keyboard at the bottom moves
        /// to the top when Y is below that height.
        /// </summary>
        public void PositionKeyboard(SpreadsheetGear.Windows.Forms.WorkbookView view)
        {
            double rangeX, rangeY;
            int row = view.ActiveCell.Row;
            int splits = view.ActiveWorksheetWindowInfo.SplitRows;
            int rowOffset = view.ActiveWorksheetWindowInfo.ActivePane.ScrollRow;

            if (row <= splits)
                view.RangeToLocation(row, 0, out rangeX, out rangeY);
            else
                view.RangeToLocation(Math.Max(row - rowOffset + splits, 0), 0, out rangeX, out rangeY);

            if (keyboard.Top == 0)
            {
                // currently displayd at top of screen
                if (rangeY < keyboard.Height)
                {
                    // keyboard is covering
                    keyboard.Top = form.ClientSize.Height - keyboard.Height;
                }
            }
            else
            {
                // currently displayd at bottom of screen
                if (rangeY > keyboard.Height)
                {
                    // keyboard is covering
                    keyboard.Top = 0;
                }
            }
        }

        public void ResizeKeyboard()
        {
            // Shrinks in proportion when the form is narrower than at construction and never grows
            // past the original size. For example, a 993x282 keyboard on a form at half its
            // original width becomes 496 wide and (int)(282/993*496) = 140 high.
            double winScale = (double) form.Width / winWidth;
            double keyScale = (double) keyHeight / keyWidth;

            if (winScale < 1)
            {
                // reduce the size of the keyboard
                keyboard.Width = (int) (winScale * keyWidth);
                keyboard.Height = (int) (keyScale * keyboard.Width);               
            }
            else
            {
                // use normal keyboard size
                keyboard.Width = keyWidth;
                keyboard.Height = keyHeight;
            }

            // A keyboard at the bottom is re-anchored to the new client height, and then the
            // keyboard is re-centred.
            if (keyboard.Top > 0)
                keyboard.Top = form.ClientSize.Height - keyboard.Height;

            keyboard.Left = form.Width / 2 - keyboard.Width / 2;
        }

    }

}
