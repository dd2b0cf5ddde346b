/*
 * Language project interface reached by casting Project.Object. IDEAutomationHelper reads and
 * extends its References collection.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace VSLangProj
{
    [ComImport]
    [Guid("2CFB826F-F6BF-480D-A546-95A0381CC411")]
    [TypeIdentifier]
    public interface VSProject
    {
        [DispId(1)]
        References References
        {
            [DispId(1)]
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Native)]
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
        }
    }
}
