/*
 * Assembly dialog choices; None is the default zero value.
 */
namespace TalteVan.Forms.DialogEnums
{
    public enum AssemblyOptionsEnum
    {
        None,
        ControlReferencedConfig,
        ChangeComponentSuppression,
        WriteUserDefinedProperty,
        HideComponent
    }
}
