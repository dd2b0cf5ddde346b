/*
 * COM project-item interface, matched by GUID. IDEAutomationHelper uses it to climb from the
 * active document's item to the project that contains it, which is the second step on its path to
 * the reference list.
 */
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace EnvDTE
{
    [ComImport]
    [TypeIdentifier]
    [Guid("0B48100A-473E-433C-AB8F-66B9739AB620")]
    [DefaultMember("Name")]
    public interface ProjectItem
    {
        /// <summary>
        /// Reserves the leading vtable slots so that Name binds at its native offset.
        /// </summary>
        [SpecialName]
        void _VtblGap1_5();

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
        /// A second gap skips the slots between Name and ContainingProject.
        /// </summary>
        [SpecialName]
        void _VtblGap2_20();

        /// <summary>
        /// Marshaled as an interface pointer and typed as the Project declared alongside this
        /// interface.
        /// </summary>
        [DispId(121)]
        Project ContainingProject
        {
            [DispId(121)]
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Native)]
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
        }
    }
}
