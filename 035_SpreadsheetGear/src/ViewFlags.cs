/*
 * Five single-bit view flags; Combined is 15, which is Flag1 | Flag2 | Flag4 | Flag8 and excludes
 * Flag16.
 */
using System;



[Flags]

internal enum ViewFlags

{

    None,

    Flag1,

    Flag2,

    Flag4 = 4,

    Flag8 = 8,

    Flag16 = 16,

    Combined = 15,

}
