/*
 * COM collection of a project's references, offering enumeration, indexed lookup and Add.
 * IDEAutomationHelper enumerates it to find existing paths, then calls Add with a full file path
 * for each DLL not found.
 */
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Collections;

namespace VSLangProj
{
    [ComImport]
    [Guid("B8758EE4-0553-4BC9-8432-440449D35C14")]
    [TypeIdentifier]
    [DefaultMember("Item")]
    public interface References : IEnumerable
    {
        [SpecialName]
        void _VtblGap1_4();

        [DispId(0)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Native)]
        [return: MarshalAs(UnmanagedType.Interface)]
        Reference Item([In][MarshalAs(UnmanagedType.Struct)] object index);
        
        /// <summary>
        /// Dispatch id -4 is the standard new-enumerator id. The custom marshaler wraps the COM
        /// enumerator as an IEnumerator so that foreach works over References.
        /// </summary>
        [DispId(-4)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Native)]
        [return: MarshalAs(UnmanagedType.CustomMarshaler, MarshalType = "System.Runtime.InteropServices.CustomMarshalers.EnumeratorToEnumVariantMarshaler,CustomMarshalers, Version=1.0.3300.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a", MarshalCookie = "")]
        new IEnumerator GetEnumerator();
        
        /// <summary>
        /// Skips one vtable slot so that Add binds at its native offset.
        /// </summary>
        [SpecialName]
        void _VtblGap2_1();

        [DispId(6)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Native)]
        [return: MarshalAs(UnmanagedType.Interface)]
        Reference Add([In] [MarshalAs(UnmanagedType.BStr)] string bstrPath);
    }
}
