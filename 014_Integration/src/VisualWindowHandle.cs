/*
 * Wraps a WPF Visual's HwndSource window handle, read once at construction, as a Windows Forms
 * IWin32Window.
 */
using System;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Forms;

internal class VisualWindowHandle : System.Windows.Forms.IWin32Window
{
    private IntPtr handle;

    internal VisualWindowHandle(System.Windows.Media.Visual visual)
    {
        HwndSource source = PresentationSource.FromVisual(visual) as HwndSource;
        handle = source.Handle;
    }

    IntPtr System.Windows.Forms.IWin32Window.Handle
    {
        get
        {
            return handle;
        }
    }
}
