/*
 * Two-bit access mask: None is 0, Read is 1, Write is 2, and Read | Write gives 3, which has no
 * name of its own.
 */
using System;



[Flags]

internal enum AccessFlags

{

    None,

    Read,

    Write = 2,

}
