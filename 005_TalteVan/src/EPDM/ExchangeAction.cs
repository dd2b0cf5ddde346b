/*
 * Power-of-two action codes that can be OR-combined; NoChanges, zero, sets no bit.
 */
using System.Runtime.CompilerServices;

namespace TalteVan.EPDM
{
    internal enum ExchangeAction
    { NoChanges = 0,
      SaveAsGenerateNumber = 1,
      SaveAsName = 2,
      Exchange = 4,
      NoUiid = 8,
      Locked = 16, // 0x00000010
      SaveDrawingAsModelName = 32, // 0x00000020
    }
}
