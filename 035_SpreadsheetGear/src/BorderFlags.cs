/*
 * Six single-bit border flags with three named groups of them.
 */
using System;



[Flags]

internal enum BorderFlags

{

    None,

    Flag1,

    Flag2,

    Flag4 = 4,

    Flag8 = 8,

    Flag16 = 16,

    Flag32 = 32,

    /// <summary>
    /// Low is 15, which is Flag1 | Flag2 | Flag4 | Flag8, and High is 48, which is Flag16 | Flag32;
    /// All is 63, which is Low | High.
    /// </summary>
    Low = 15,

    High = 48,

    All = 63,

}
