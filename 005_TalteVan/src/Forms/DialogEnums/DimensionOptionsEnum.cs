/*
 * Dimension choices; None is listed last but has value 0.
 */
namespace TalteVan.Forms.DialogEnums
{
    public enum DimensionOptionsEnum
    {
        ControlDimension = 1,
        ReadDimension = 2,
        None = 0,
    }
}
