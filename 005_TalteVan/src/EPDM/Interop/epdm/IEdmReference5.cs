/*
 * Embedded COM view of one entry returned by IEdmFile5.GetReferenceTree, exposing the referenced
 * version number, the path where it was found and the referenced IEdmFile5.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace EPDM.Interop.epdm
{
  [Guid("1CEB77B8-9FDA-45D3-A85A-8E8C0ECA357D")]
  [ComImport]
  [TypeIdentifier]
  public interface IEdmReference5
  {
    [DispId(3)]
    int VersionRef
    {
      [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)] [DispId(3)] get;
    }

    [DispId(6)]
    string FoundPath
    {
      // The path arrives as a BStr and is marshaled to a .NET string.
      [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
      [DispId(6)]
      [return: MarshalAs(UnmanagedType.BStr)]
      get;
    }

    [DispId(8)]
    IEdmFile5 File
    {
      [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
      [DispId(8)]
      [return: MarshalAs(UnmanagedType.Interface)]
      get;
    }
  }
}
