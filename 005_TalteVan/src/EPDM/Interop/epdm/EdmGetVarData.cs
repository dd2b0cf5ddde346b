/*
 * Sequential, 4-byte-packed struct passed by reference to IEdmEnumeratorVariable7.GetVersionVars;
 * its int and BStr-marshaled string fields are laid out in declaration order, so reordering fields
 * breaks the COM layout.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

#pragma warning disable 1591

namespace EPDM.Interop.epdm
{
  [StructLayout(LayoutKind.Sequential, Pack = 4)]
  [TypeIdentifier("5FA2C692-8393-4F31-9BDB-05E6F807D0D3", "EPDM.Interop.epdm.EdmGetVarData")]
  public struct EdmGetVarData
  {
    public int mlVersion;
    public int mlLatestVersion;
    [MarshalAs(UnmanagedType.BStr)]
    public string mbsRevision;
    [MarshalAs(UnmanagedType.BStr)]
    public string mbsState;
    [MarshalAs(UnmanagedType.BStr)]
    public string mbsWorkflow;
    [MarshalAs(UnmanagedType.BStr)]
    public string mbsCategory;
    public int mlDateFmt;
    public int mlEdmGetVarDataFlags;
  }
}
