using Eldatix.TorvaNia.Infrastructure.Orchestration.Notification;

namespace Eldatix.TorvaNia.Infrastructure.Orchestration.Manager
{
    public interface IOrchestrationManager
    {
        /// <summary>
        /// Creates a client reading the publisher's topic through the given subscription, or through
        /// the configured SubscriberName when none is given.
        /// </summary>
        INotificationClient CreateNotificationClient(string subscriber = null);
    }
}
