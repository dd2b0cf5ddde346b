/*
 * Save decisions numbered from 0, so an unset value reads as SaveMacroSheetCentral.
 */
namespace TalteVan.MacroSheet.Enums
{
    public enum MacroSheetSaveInfo
    {
        SaveMacroSheetCentral = 0,
        SaveMacroSheetLocal = 1,
        HasToSaveAsNewMasterSheet = 2,
        DontSaveBeforeClosing = 3,
        DontSave = 4,
        MacroSheetWasModified = 5,
    }
}
