using Eldatix.TorvaNia.Application;

namespace Eldatix.TorvaNia.Integration.Accessories.Module
{
    /// <summary>
    /// The module's anonymous health check, as the other modules have theirs:
    /// AccessoriesIntegration/AccessoriesIntegrationHealth/Check.
    /// </summary>
    public class AccessoriesIntegrationHealthController : HealthController
    {
    }
}
