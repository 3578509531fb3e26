using System;
using System.Diagnostics.Tracing;

namespace Eldatix.TorvaNia.Infrastructure.Application
{
    /// <summary>
    /// Events of the shared application layer (controllers, access control, OWIN host, change
    /// tracking). Each event id must stay with its meaning and payload.
    /// </summary>
    [EventSource(Name = "TorvaNia-Application")]
    public sealed class TorvaNiaEventSource : EventSource
    {
        private static readonly Lazy<TorvaNiaEventSource> _instance = new Lazy<TorvaNiaEventSource>(() => new TorvaNiaEventSource());

        public static TorvaNiaEventSource Log => _instance.Value;

        private TorvaNiaEventSource()
        {
            global::TorvaNia.Infrastructure.Logging.StorageEventListener.LogListener.RegisterEvents(this);
        }

        [NonEvent]
        public void Failure(int customerId, Exception exception)
        {
            Failure(customerId, exception?.ToString());
        }

        [Event(1, Message = "{0}/{1}", Level = EventLevel.Error)]
        public void Failure(int customerId, string exception)
        {
            WriteEvent(1, customerId, exception);
        }

        [Event(2, Message = "Health check '{0}' called.", Level = EventLevel.Verbose)]
        public void HealthCheckMethodCalled(string method)
        {
            WriteEvent(2, method);
        }

        [Event(3, Message = "OWIN HttpListener of '{0}' configured: request processing limit {1} (minimum {2}), queue limit {3}.", Level = EventLevel.Informational)]
        public void OwinHttpListenerConfigured(string module, int initialLimit, int minLimit, int queueLimit)
        {
            WriteEvent(3, module, initialLimit, minLimit, queueLimit);
        }

        [Event(4, Message = "Automatic migrations are disabled for module '{0}'.", Level = EventLevel.Warning)]
        public void AutomaticMigrationsDisabledForModule(string module)
        {
            WriteEvent(4, module);
        }

        [Event(5, Message = "Waiting for the identity server at '{0}'.", Level = EventLevel.Informational)]
        public void WaitingForAvailableIdentityServer(string url)
        {
            WriteEvent(5, url);
        }

        [Event(6, Message = "Identity server at '{0}' is not available; next try in {1} s.", Level = EventLevel.Warning)]
        public void IdentityServerIsNotAvailable(string url, int timeToWait)
        {
            WriteEvent(6, url, timeToWait);
        }

        [Event(7, Message = "Identity server at '{0}' is available.", Level = EventLevel.Informational)]
        public void IdentityServerIsAvailable(string url)
        {
            WriteEvent(7, url);
        }

        [Event(8, Message = "{0}/Access control provider '{1}' reloaded in {2}.", Level = EventLevel.Informational)]
        public void AccessControlProviderReloaded(int customerId, string name, string elapsed)
        {
            WriteEvent(8, customerId, name, elapsed);
        }

        [Event(9, Message = "{0}/Reloading access control provider '{1}' failed: {2}", Level = EventLevel.Error)]
        public void AccessControlProviderReloadFailed(int customerId, string provider, string exception)
        {
            WriteEvent(9, customerId, provider, exception);
        }

        [Event(10, Message = "{0}/Access control data inconsistent for '{1}': '{2}' of type {3}.", Level = EventLevel.Warning)]
        public void AclDataInconsistency(int customerId, string key, string name, string type)
        {
            WriteEvent(10, customerId, key, name, type);
        }

        [Event(11, Message = "{0}/{1} started for {2} entities.", Level = EventLevel.Informational)]
        public void MassOperationStarted(int customerId, string method, int count)
        {
            WriteEvent(11, customerId, method, count);
        }

        [Event(12, Message = "{0}/{1} validated {2} entities in {3}.", Level = EventLevel.Informational)]
        public void EntitiesValidatedInMassOperation(int customerId, string method, int count, string elapsed)
        {
            WriteEvent(12, customerId, method, count, elapsed);
        }

        [Event(13, Message = "{0}/{1} processed {2} entities in {3}.", Level = EventLevel.Informational)]
        public void EntitiesUpdatedInMassOperation(int customerId, string method, int count, string elapsed)
        {
            WriteEvent(13, customerId, method, count, elapsed);
        }

        [Event(14, Message = "Reloading the invalidated users cache.", Level = EventLevel.Verbose)]
        public void ReloadingInvalidatedUsersCache()
        {
            WriteEvent(14);
        }

        [Event(15, Message = "Reloading the invalidated users cache failed: {0}", Level = EventLevel.Error)]
        public void ReloadingInvalidatedUsersCacheFailed(string exception)
        {
            WriteEvent(15, exception);
        }

        [Event(16, Message = "Request '{0}' from invalidated user '{1}' refused.", Level = EventLevel.Warning)]
        public void RequestFromInvalidatedUser(string uri, string userName)
        {
            WriteEvent(16, uri, userName);
        }

        [Event(17, Message = "Synchronization change tracking finished in {1}: {0}", Level = EventLevel.Informational)]
        public void SynchronizationChangeTrackingFinished(string summary, string elapsed)
        {
            WriteEvent(17, summary, elapsed);
        }

        [Event(18, Message = "Synchronization change tracking run failed: {0}", Level = EventLevel.Error)]
        public void SynchronizationChangeTrackingRunFailed(string exception)
        {
            WriteEvent(18, exception);
        }
    }
}
