/*
 * Flags enum with sequential values, so Three (3) equals One | Two and has no separate bit.
 */
using System;



[Flags]

internal enum Weight

{

    Zero,

    One,

    Two,

    Three,

}
