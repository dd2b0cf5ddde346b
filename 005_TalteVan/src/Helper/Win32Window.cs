/*
 * Wraps a native window handle as an IWin32Window so that the SolidWorks main frame can own
 * Windows Forms dialogs.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using SolidWorks.Interop.sldworks;

namespace TalteVan.Helper
{
    internal sealed class Win32Window : IWin32Window
    {
        readonly IntPtr _handle;

        internal Win32Window(IntPtr handlePtr)
        {
            _handle = handlePtr;
        }


        internal Win32Window(ISldWorks swxApp)
        {
            if (swxApp == null)
            {
                throw new ArgumentNullException("swxApp");
            }

            // An 8-byte IntPtr means a 64-bit process, which needs the 64-bit handle getter; a
            // 32-bit process reads the plain handle.
            if (Marshal.SizeOf(typeof(IntPtr)) == 8)
            {
                _handle = new IntPtr(((Frame) swxApp.Frame()).GetHWndx64());

            }
            else
            {
                _handle = new IntPtr(((Frame) swxApp.Frame()).GetHWnd());
            }
        }

        public IntPtr Handle
        {
            get { return _handle; }
        }
    }
}
