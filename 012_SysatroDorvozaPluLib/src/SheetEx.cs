/*
 * Attaches a string ID to each ISheet object through a weak table, so entries die with the sheet.
 * ID returns null until SetID has run for that same instance.
 */
using System.Runtime.CompilerServices;
using SpreadsheetGear;

namespace Sysatro.Dorvoza.PluLib {
    public static class SheetEx {
        class StrObject {
            public string Value;
        }
        static readonly ConditionalWeakTable<ISheet, StrObject> CWT = new ConditionalWeakTable<ISheet, StrObject>();
        public static string ID(this ISheet sheet) {
            var strObject = CWT.GetOrCreateValue(sheet);
            return strObject.Value;
        }
        public static void SetID(this ISheet sheet, string newFlags) {
            var strObject = CWT.GetOrCreateValue(sheet);
            strObject.Value = newFlags;
        }
    }
}
