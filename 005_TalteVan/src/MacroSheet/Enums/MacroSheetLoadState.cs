/*
 * Load states; NotLoaded is zero, the default of an unset field.
 */
namespace TalteVan.MacroSheet.Enums
{
    public enum MacroSheetLoadState
    {
        NotLoaded = 0,
        LoadedCentralMasterSheet = 1,
        LoadedDerivedSheet = 2,
        LoadedLocalMasterSheet = 3
    }
}
