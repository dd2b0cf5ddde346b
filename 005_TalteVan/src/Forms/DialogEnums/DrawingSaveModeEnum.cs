/*
 * Two drawing save modes, each tagged with a Description string; NumberGenerator is zero.
 */
using System.ComponentModel;

namespace TalteVan.Forms.DialogEnums
{
    public enum DrawingSaveModeEnum
    {
        [Description("DrawingSaveMode_NumberGenerator")]
        NumberGenerator = 0,
        [Description("DrawingSaveMode_ModelName")]
        ModelName = 1,
        
    }
}
