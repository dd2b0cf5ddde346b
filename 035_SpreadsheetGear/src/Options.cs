/*
 * Eleven single-bit options with two named combinations of them.
 */
using System;



[Flags]

internal enum Options

{

    None,

    Flag1,

    Flag2,

    Flag4 = 4,

    Flag8 = 8,

    Flag16 = 16,

    Flag32 = 32,

    Flag64 = 64,

    Flag128 = 128,

    Flag256 = 256,

    Flag512 = 512,

    Flag1024 = 1024,

    /// <summary>
    /// Combined is 755, which is Flag512 | Flag128 | Flag64 | Flag32 | Flag16 | Flag2 | Flag1; All
    /// is 2047, so it has all eleven bits set.
    /// </summary>
    Combined = 755,

    All = 2047

}
