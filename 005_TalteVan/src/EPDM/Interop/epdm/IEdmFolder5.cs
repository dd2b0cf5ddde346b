/*
 * Embedded COM view of a folder, derived from IEdmObject5, exposing its integer ID and AddFile.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace EPDM.Interop.epdm
{
  [Guid("050E7719-E0B4-4824-824F-6055B41B52FD")]
  [ComImport]
  [TypeIdentifier]
  public interface IEdmFolder5 : IEdmObject5
  {
    [DispId(1)]
    int ID
    {
      [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)] [DispId(1)] get;
    }

    /// <summary>
    /// Only the parent window handle and source path are required; the new file name defaults to
    /// empty and the add flags to 0.
    /// </summary>
    [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
    [DispId(15)]
    int AddFile([In] int lParentWnd, [In, MarshalAs(UnmanagedType.BStr)] string bsSrcPath,
      [In, MarshalAs(UnmanagedType.BStr)] string bsNewFileName = "", [In] int lEdmAddFlags = 0);
  }
}
