/*
 * Builds a component selection string from a macro sheet data row.
 */
using TalteVan.MacroSheet.IO;

namespace TalteVan.SwxCommon.ComponentSelectionStrings
{
    interface IComponentSelectionString
    {
        string GetComponentSelectionStringFromDataRow(MacroSheetDataRow data);
    }
}
