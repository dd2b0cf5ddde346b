/*
 * Feature folder choices numbered implicitly from 0, None first.
 */
namespace TalteVan.Forms.DialogEnums
{
    public enum FeatureFolderOptionsEnum
    {
        None,
        ControlFeatureFolderSuppression,
        SetAsLibraryFeaturePosition        
    }
}
