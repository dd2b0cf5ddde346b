/*
 * Flags enum with just one bit, Flag1 (1), plus None (0).
 */
using System;



[Flags]

internal enum ScopeFlags

{

    None,

    Flag1,

}
