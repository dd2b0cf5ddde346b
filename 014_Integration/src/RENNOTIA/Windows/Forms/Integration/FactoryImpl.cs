/*
 * Bridges Windows Forms and WPF for a workbook view host. It builds a SpreadsheetGear workbook
 * view for either UI stack, optionally wrapped in the other stack's interop host, and turns owner
 * objects into window handles. Most members forward to one IntegrationServices instance that the
 * Integration property creates lazily. IsSupportedHost and CreateThread pass their owner through
 * WrapWindowHandle first.
 */
using System;
using System.Windows;
using System.Windows.Forms;
using SpreadsheetGear;

namespace RENNOTIA.Windows.Forms.Integration
{
    internal partial class FactoryImpl : HostFactoryBase
    {
        /// <summary>
        /// Runs once, before the type is first used, so Windows Forms interop is enabled before any
        /// WindowsFormsHost below is created.
        /// </summary>
        static FactoryImpl()
        {
            System.Windows.Forms.Integration.WindowsFormsHost.EnableWindowsFormsInterop();
        }

        internal override HostControl ConvertToHostControl(object control)
        {
            return Integration.ToHostControl(control);
        }

        internal override WorkbookHost GetWorkbookHost()
        {
            return Integration.GetWorkbookHost();
        }

        /// <summary>
        /// A Windows Forms owner goes to the integration services. A WPF Visual becomes a
        /// VisualWindowHandle over its HWND. Any other object, or a Visual whose wrapping throws,
        /// comes back unchanged.
        /// </summary>
        internal override object WrapWindowHandle(object ownerObject)
        {

            if (ownerObject is IWin32Window)
                return Integration.WrapWindowHandle(ownerObject);
            else
                if (ownerObject is System.Windows.Media.Visual)
                    try
                    {
                        return new VisualWindowHandle(ownerObject as System.Windows.Media.Visual);
                    }
                    catch { }
            return ownerObject;
        }

        /// <summary>
        /// A WPF Window is returned as is, and a Windows Forms Control as its HWND; reading Handle
        /// creates the handle if needed. Any other object gives null.
        /// </summary>
        internal override object GetNativeHandle(object ownerObject)
        {
            if (ownerObject is Window)
                return ownerObject;
            if (ownerObject is Control)
                return (ownerObject as Control).Handle;
            return null;            
        }

        /// <summary>
        /// nativeRetVal always gets the bare view. interopRetVal gets the same view, or with
        /// usingInterop the other stack's host holding it.
        /// </summary>
        internal override void CreateWorkbookView(
            ViewKind platform, bool usingInterop, IWorkbook workbook,
            out ViewTarget nativeRetVal, out object interopRetVal)
        {
            if (platform == ViewKind.WinForms)
            {
                SpreadsheetGear.Windows.Forms.WorkbookView av =
                     (workbook != null) ? new SpreadsheetGear.Windows.Forms.WorkbookView(workbook) :
                        new SpreadsheetGear.Windows.Forms.WorkbookView();

                // The Windows Forms view is placed in a WindowsFormsHost so WPF can contain it,
                // and OwnerElementHost tells the view which host holds it.
                if (usingInterop)
                {
                    System.Windows.Forms.Integration.WindowsFormsHost wfHost =
                        new System.Windows.Forms.Integration.WindowsFormsHost();

                    av.OwnerElementHost = wfHost;
                    wfHost.Child = av;
                    interopRetVal = wfHost;
                }
                else
                    interopRetVal = av;

                nativeRetVal = av;
            }
            else
            {
                SpreadsheetGear.Windows.Controls.WorkbookView awpf =
                    (workbook != null) ? new SpreadsheetGear.Windows.Controls.WorkbookView(workbook) :
                        new SpreadsheetGear.Windows.Controls.WorkbookView();

                // This is the mirror case: the WPF view is placed in an ElementHost so Windows
                // Forms can contain it.
                if (usingInterop)
                {
                    System.Windows.Forms.Integration.ElementHost eh =
                            new System.Windows.Forms.Integration.ElementHost();

                    awpf.OwnerElementHost = eh;
                    eh.Child = awpf;
                    interopRetVal = eh;
                }
                else
                    interopRetVal = awpf;

                nativeRetVal = awpf;

                // This static handler is shared by all WPF views and is reassigned on each pass
                // through this branch, so printing gets its dialog from PrintDialogHost.
                SpreadsheetGear.Windows.Controls.CommandPrint.PrintDialogFactoryMethodHandler =
                    new Func<System.Windows.Controls.PrintDialog>(PrintDialogHost.GetPrintDialogInstance);
            }
        }

        internal override void ConfigureHostOptions(HostOptions options)
        {
            Integration.ConfigureHostOptions(options);
        }

        internal override ViewModel ResolveViewRequest(ViewRequest request)
        {
            return Integration.ResolveViewRequest(request);
        }

        internal override bool IsSupportedHost(object wfControl)
        {
            // The owner is normalized first, so a WPF Visual is checked as its window handle.
            return Integration.IsSupportedHost(WrapWindowHandle(wfControl));
        }

        internal override ViewModel ResolveLoadRequest(LoadRequest request, LoadMode mode, string name, bool throwError, out string formula)
        {
            return Integration.ResolveLoadRequest(request, mode, name, throwError, out formula);
        }

        internal override HostThread CreateThread(LoadRequest request, ViewTarget target,
            object wfOwner, object mutex)
        {
            return Integration.CreateThread(request, target, WrapWindowHandle(wfOwner), mutex, false, true, false);
        }

        /// <summary>
        /// Created on first access and reused by every later call.
        /// </summary>
        private IntegrationServices Integration
        {
            get
            {
                if (_integration == null)
                {
                    _integration = new IntegrationServices();
                }
                return _integration;
            }
        }
    }
}
