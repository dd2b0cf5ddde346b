/*
 * Embedded COM position type whose only member, IsNull, reports whether the position is empty;
 * IEdmFile5 folder listing uses it.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace EPDM.Interop.epdm
{
  [Guid("31732F6B-3B90-44D2-BBC4-4B009A607524")]
  [ComImport]
  [TypeIdentifier]
  public interface IEdmPos5
  {
    [DispId(1)]
    bool IsNull
    {
      [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)] [DispId(1)] get;
    }
  }
}
