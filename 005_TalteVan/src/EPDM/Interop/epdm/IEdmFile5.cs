/*
 * Embedded COM view of a file object, derived from IEdmObject5, declaring only the members used
 * here, each bound by DispId. Folder listing is position-based: GetFirstFolderPosition returns an
 * IEdmPos5 that is handed to GetNextFolder, and IEdmPos5.IsNull reports whether a position is
 * empty. GetReferenceTree returns IEdmReference5 entries for referenced files.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace EPDM.Interop.epdm
{
  [Guid("BDFB0459-491E-4E29-9E86-A726B508766F")]
  [ComImport]
  [TypeIdentifier]
  public interface IEdmFile5 : IEdmObject5
  {
    [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
    [DispId(7)]
    [return: MarshalAs(UnmanagedType.Interface)]
    IEdmPos5 GetFirstFolderPosition();

    [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
    [DispId(8)]
    [return: MarshalAs(UnmanagedType.Interface)]
    IEdmFolder5 GetNextFolder([In, MarshalAs(UnmanagedType.Interface)] IEdmPos5 poPosition);

    /// <summary>
    /// Both object parameters travel by ref as VARIANTs and default to null when omitted;
    /// lEdmGetFlags defaults to 1 and bsNewName to an empty string.
    /// </summary>
    [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
    [DispId(10)]
    void GetFileCopy(
      [In] int lParentWnd,
      [In, Optional, DefaultParameterValue(null), MarshalAs(UnmanagedType.Struct)] ref object poVersionNoOrRevisionName,
      [In, Optional, DefaultParameterValue(null), MarshalAs(UnmanagedType.Struct)] ref object poPathOrFolderID,
      [In] int lEdmGetFlags = 1,
      [In, MarshalAs(UnmanagedType.BStr)] string bsNewName = "");

    /// <summary>
    /// A version number of 0 is passed unless the caller gives one.
    /// </summary>
    [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
    [DispId(17)]
    [return: MarshalAs(UnmanagedType.Interface)]
    IEdmReference5 GetReferenceTree([In] int lParentFolderID, [In] int lVersionNo = 0);
    [DispId(24)]
    int CurrentVersion
    {
      [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)] [DispId(24)] get;
    }

    [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
    [DispId(28)]
    [return: MarshalAs(UnmanagedType.Interface)]
    IEdmEnumeratorVariable5 GetEnumeratorVariable(
      [In, MarshalAs(UnmanagedType.BStr)] string bsOptionalPath = "");

    /// <summary>
    /// The path or folder id is boxed into a VARIANT and passed by ref.
    /// </summary>
    [DispId(29)]
    [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
    int GetLocalVersionNo(
      [In, MarshalAs(UnmanagedType.Struct)] ref object poPathOrFolderID);
  }
}
