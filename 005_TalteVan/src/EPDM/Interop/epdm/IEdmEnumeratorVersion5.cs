/*
 * Embedded COM interface, identified by its GUID, exposing only a read-only VersionCount property
 * with dispatch id 1.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace EPDM.Interop.epdm
{
  [Guid("77438162-67E6-418C-8528-3E8C39DAA498")]
  [ComImport]
  [TypeIdentifier]
  public interface IEdmEnumeratorVersion5
  {
    [DispId(1)]
    int VersionCount
    {
      [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)] [DispId(1)] get;
    }
  }
}
