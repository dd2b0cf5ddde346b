/*
 * Thirteen single-bit format flags stored in a short; OR-ing all of them gives 8191, which still
 * fits in 16 bits.
 */
using System;






[Flags]

internal enum FormatFlags : short

{

    None,

    Flag1 = 1,

    Flag2 = 2,

    Flag4 = 4,

    Flag8 = 8,

    Flag16 = 16,

    Flag32 = 32,

    Flag64 = 64,

    Flag128 = 128,

    Flag256 = 256,

    Flag512 = 512,

    Flag1024 = 1024,

    Flag2048 = 2048,

    Flag4096 = 4096,

}
