/*
 * Load outcomes numbered from 1, so the zero default matches no member.
 */
namespace TalteVan.MacroSheet.Enums
{
    public enum MacroSheetLoadInfo
    {
        MacroSheetDoesntExist = 1,
        HasToCreateNewMacroSheet = 2,
        NoMatchingMacroSheetFound = 3,
        NoSwxFileOpen = 4,
        CanLoadMacroSheet = 5
    }
}
