/*
 * Int-backed table identifiers with fixed values 0 through 4.
 */
using System.Collections.Generic;

namespace TalteVan.MacroSheet.Enums
{
    public enum MacroSheetTables : int
    {
        Input = 0,
        Variables = 1,
        Calculation = 2,
        List = 3,
        Parameter = 4
    }
}
