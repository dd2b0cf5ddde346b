using System.Security.Claims;
using Microsoft.Extensions.Logging;
using Valvabex.Portal.WebApp.Models;

namespace Valvabex.Portal.WebApp.Utils
{
    /// <summary>
    /// Writes who did what to the log, one line an event.
    /// </summary>
    public static class AuditUtils
    {
        public static void Audit(ILogger logger, ClaimsPrincipal user, AuditEvent auditEvent, object details)
        {
            logger.LogInformation("AUDIT {AuditEvent} by {User}: {Details}", auditEvent, user?.Identity?.Name, details);
        }
    }
}
