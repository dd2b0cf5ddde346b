/*
 * Drives timed work for a workbook view with two WinForms timers. One ticks every 50 ms while
 * repeat is on and calls TryScroll. The other ticks every 250 ms after a restart and calls Refresh
 * until StopDelay turns it off. The base class switches them through StartRepeat and StopRepeat,
 * and through RestartDelayTimer and StopDelay. Once DisposeTimers has run, each of these calls
 * does nothing, because each one checks for a null timer.
 */
#pragma warning disable 644
using System;
using System.Windows.Forms;

using SpreadsheetGear.Drawing;

/// <summary>⁝ Do not use in external development code</summary>
internal class ScrollController : WorkbookViewBase
{
    /// <summary>
    /// Both fields are set to null by DisposeTimers, and the other methods rely on that null check.
    /// </summary>
    private System.Windows.Forms.Timer dragDropScrollTimer, repaintTimer;

    internal ScrollController(IWorkbookApplication application) : base(application)
    {
        this.dragDropScrollTimer = new System.Windows.Forms.Timer();
        this.dragDropScrollTimer.Interval = 50;
        this.dragDropScrollTimer.Tick += new EventHandler(this.DragDropScroll_Tick);

        this.repaintTimer = new System.Windows.Forms.Timer();
        this.repaintTimer.Interval = 250;
        this.repaintTimer.Tick += new EventHandler(this.Repaint_Tick);
    }

    internal override void ApplyCursor(CursorKind cursor)
    {
        Cursor newCursor = ContextMenuHelper.GetCursor(cursor);
        // View.Cursor is assigned only when the cursor differs. A null from GetCursor leaves the
        // current cursor in place.
        if (newCursor != null && newCursor != this.View.Cursor)
            this.View.Cursor = newCursor;
    }

    internal override void DisposeTimers()
    {
        if (this.dragDropScrollTimer != null)
        {
            // The timer is disabled before it is disposed, and the field is then cleared so later
            // calls skip it.
            this.dragDropScrollTimer.Enabled = false;
            this.dragDropScrollTimer.Dispose();
            this.dragDropScrollTimer = null;
        }

        if (this.repaintTimer != null)
        {
            this.repaintTimer.Enabled = false;
            this.repaintTimer.Dispose();
            this.repaintTimer = null;
        }
    }

    internal override void RestartDelayTimer()
    {
        if (this.repaintTimer != null)
        {
            if (!this.repaintTimer.Enabled)
                this.repaintTimer.Enabled = true;
            // Stop followed by Start resets the countdown, so each call pushes the next Refresh a
            // full 250 ms later. Calls arriving every 100 ms delay the Refresh until they stop.
            this.repaintTimer.Stop();
            this.repaintTimer.Start();
        }
    }

    internal override void StartRepeat()
    {
        if (this.dragDropScrollTimer != null)
            this.dragDropScrollTimer.Enabled = true;
    }

    internal override void StopRepeat()
    {
        if (this.dragDropScrollTimer != null)
            this.dragDropScrollTimer.Enabled = false;
    }

    internal override void StopDelay()
    {
        if (this.repaintTimer != null)
            this.repaintTimer.Enabled = false;
    }

    #region Private Getter Functions

    /// <summary>Returns the parent control of type WorkbookView</summary>
    private SpreadsheetGear.Windows.Forms.WorkbookView View { get { return (SpreadsheetGear.Windows.Forms.WorkbookView)ActionCtrl; } }
    private void DragDropScroll_Tick(Object sender, EventArgs e) { TryScroll(); }
    private void Repaint_Tick(Object sender, EventArgs e) { Refresh(); }

    #endregion
}
