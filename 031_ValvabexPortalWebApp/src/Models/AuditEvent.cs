/*
 * Names the audited actions; the template controllers pass TemplateAdded and TemplateDeleted to
 * AuditUtils.Audit.
 */
namespace Valvabex.Portal.WebApp.Models
{
    public enum AuditEvent
    {
        AssayCreated,
        AssayUpdated,
        AssayDeleted,
        SamplesImported,
        SampleActivated,
        SampleDeactivated,
        PortalSettingsChanged,
        TemplateAdded,
        TemplateDeleted,
        PlateCreated
    }
}
