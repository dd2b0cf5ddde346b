/*
 * COM reference entry, matched by GUID. Its read-only Path is what IDEAutomationHelper compares to
 * decide whether a DLL is already referenced.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace VSLangProj
{
    [ComImport]
    [Guid("35D6FB50-35B6-4C81-B91C-3930B0D95386")]
    [TypeIdentifier]
    public interface Reference
    {
        [SpecialName]
        void _VtblGap1_7();

        [DispId(8)]
        string Path
        {
            [DispId(8)]
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Native)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
        }
    }
}
