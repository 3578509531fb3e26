/*
 * Keeps one access control provider per customer, created on first use by the supplied factory and
 * chosen by the customer id of the current thread's principal. CheckAccess and ReloadIfRequired
 * forward to that provider. A one-shot timer fires a minute after construction and asks every
 * cached provider to reload if required. It rearms only after the pass finishes, so passes never
 * overlap.
 */
using System;
using System.Collections.Concurrent;
using System.Security.Principal;
using System.Threading;
using Eldatix.TorvaNia.Application.Security.Contracts;
using Eldatix.TorvaNia.Infrastructure.Application;
using Eldatix.TorvaNia.Security;

namespace Eldatix.TorvaNia.Application.Security
{
    public class CustomerAccessControlProvider : IAccessControlProvider
    {
        private static readonly int ReloadDelay = (int)TimeSpan.FromMinutes(1).TotalMilliseconds;
        private readonly Func<IAccessControlProvider> _factory;
        private readonly ConcurrentDictionary<int, IAccessControlProvider> _providersByCustomer;
        private readonly Timer _reloadTimer;

        public CustomerAccessControlProvider(Func<IAccessControlProvider> factory)
        {
            _factory = factory;
            _providersByCustomer = new ConcurrentDictionary<int, IAccessControlProvider>();
            _reloadTimer = new Timer(ReloadTimerCallbackHandler, null, ReloadDelay, Timeout.Infinite);
        }

        public bool CheckAccess(IPrincipal principal, string resource, string action, string id)
        {
            return GetAccessControlProvider().CheckAccess(principal, resource, action, id);
        }

        public IAccessControlProvider ReloadIfRequired()
        {
            // Returns the per-customer provider's result, not this wrapper.
            return GetAccessControlProvider().ReloadIfRequired();
        }

        private IAccessControlProvider GetAccessControlProvider()
        {
            var customerId = Thread.CurrentPrincipal.GetCustomerId();
            // Under contention GetOrAdd may run the factory more than once, but only one instance
            // is kept per customer.
            return _providersByCustomer.GetOrAdd(customerId, (value) => _factory());
        }

        private void ReloadTimerCallbackHandler(object state)
        {
            foreach (var provider in _providersByCustomer)
            {
                try
                {
                    // elevate service user to ensure the correct customerId is in claims
                    Thread.CurrentPrincipal.EnsureCustomerIdClaimForService(provider.Key);
                    provider.Value.ReloadIfRequired();
                }
                catch (Exception exception)
                {
                    // A failure for one customer is logged and the pass continues with the rest.
                    TorvaNiaEventSource.Log.AccessControlProviderReloadFailed(provider.Key,
                        provider.Value.GetType().Name, exception.ToString());
                }
            }

            _reloadTimer.Change(ReloadDelay, Timeout.Infinite);
        }
    }
}
