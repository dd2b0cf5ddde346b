/*
 * COM project interface from the IDE, matched by its GUID through type equivalence.
 * IDEAutomationHelper reads the late-bound Object and casts it to VSProject to reach the project's
 * reference list.
 */
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace EnvDTE
{
    [ComImport]
    [Guid("866311E6-C887-4143-9833-645F5B93F6F1")]
    [TypeIdentifier]
    [DefaultMember("Name")]
    public interface Project
    {
        [DispId(0)]
        string Name
        {
            [DispId(0)]
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Native)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
            [param: In]
            [param: MarshalAs(UnmanagedType.BStr)]
            [DispId(0)]
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Native)]
            set;
        }

        /// <summary>
        /// The vtable-gap method reserves slots so that Object is bound at the offset the native
        /// interface uses.
        /// </summary>
        [SpecialName]
        void _VtblGap1_10();

        /// <summary>
        /// Returned as IDispatch, so `as VSProject` yields null for a project that does not expose
        /// that interface.
        /// </summary>
        [DispId(205)]
        object Object
        {
            [DispId(205)]
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Native)]
            [return: MarshalAs(UnmanagedType.IDispatch)]
            get;
        }
    }
}
