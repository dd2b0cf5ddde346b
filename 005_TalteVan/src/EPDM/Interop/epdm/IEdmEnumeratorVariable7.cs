/*
 * Embedded COM interface, matched by GUID, extending IEdmEnumeratorVariable6 with GetVersionVars.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

#pragma warning disable 1591

namespace EPDM.Interop.epdm
{
  [Guid("0F6A70CA-34F5-4075-B4D9-F3396210DFD6")]
  [ComImport]
  [TypeIdentifier]
  public interface IEdmEnumeratorVariable7 : IEdmEnumeratorVariable6
  {
    /// <summary>
    /// Variables and configuration names come back as out arrays, while poRetData is both sent in
    /// and filled.
    /// </summary>
    [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
    [DispId(10)]
    void GetVersionVars([In, MarshalAs(UnmanagedType.Struct)] object oVersion, [In] int lFolderID, [Out] out object[] ppoRetVariables, [Out] out string[] ppoRetConfigs, [In, Out] ref EdmGetVarData poRetData);
  }
}
