/*
 * Resolves the current thread principal's user and user group to their ids. Both lookups use
 * caches keyed by customer id and upper-cased name. On a cache miss, the whole list of users or
 * groups is fetched through a newly created access-control client, every entry is stored, and the
 * lookup is repeated. A name that is still missing raises UnauthorizedAccessException. Nothing
 * here removes cache entries, so later changes to users or groups are picked up only when a miss
 * causes a refetch.
 */
using System;
using System.Collections.Concurrent;
using System.Threading;
using System.Threading.Tasks;
using Eldatix.TorvaNia.AccessControl.DailyUse.Client;
using Eldatix.TorvaNia.Security;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Helpers;

namespace Eldatix.TorvaNia.Stock.Services.DailyUse.Helpers
{
    public sealed class PrincipalHelper : IPrincipalHelper
    {
        /// <summary>
        /// Keys pair the customer id with the upper-cased name, so lookups ignore case and entries
        /// of different customers stay apart.
        /// </summary>
        private readonly ConcurrentDictionary<ValueTuple<Int32, String>, UserViewProxy> _usersCache;
        private readonly ConcurrentDictionary<ValueTuple<Int32, String>, UserGroupViewProxy> _userGroupsCache;
        private readonly IAccessControlDailyUseClientFactory _clientFactory;

        public PrincipalHelper(IAccessControlDailyUseClientFactory factory)
        {
            _clientFactory = factory;
            _usersCache = new ConcurrentDictionary<ValueTuple<Int32, String>, UserViewProxy>();
            _userGroupsCache = new ConcurrentDictionary<ValueTuple<Int32, String>, UserGroupViewProxy>();
        }

        public async Task<String> GetUserIdAsync(CancellationToken cancellationToken)
        {
            var customerId = Thread.CurrentPrincipal.GetCustomerId();
            var userName = Thread.CurrentPrincipal.GetUserName();

            if (_usersCache.TryGetValue(new ValueTuple<Int32, String>(customerId, userName.ToUpper()), out UserViewProxy userViewProxy))
            {
                return userViewProxy.Id;
            }

            foreach (var proxy in await _clientFactory.Create().GetUsersAsync(cancellationToken).ConfigureAwait(false))
            {
                // Each fetched entry is filed under the caller's customer id. AddOrUpdate lets a
                // new fetch overwrite an existing entry, and when two names are equal after
                // upper-casing, the later one wins.
                _usersCache.AddOrUpdate(new ValueTuple<Int32, String>(customerId, proxy.Name.ToUpper()), proxy, (key, value) => proxy);
            }

            // The lookup is repeated after the refresh, and a name absent from the fetched list is
            // refused with an exception.
            if (!_usersCache.TryGetValue(new ValueTuple<Int32, String>(customerId, userName.ToUpper()), out userViewProxy))
            {
                throw new UnauthorizedAccessException($"User '{userName}' does not exist for customer '{customerId}'");
            }

            return userViewProxy.Id;
        }

        /// <summary>
        /// Follows the same flow as GetUserIdAsync, using the principal's role as the group name.
        /// </summary>
        public async Task<String> GetUserGroupIdAsync(CancellationToken token)
        {
            var customerId = Thread.CurrentPrincipal.GetCustomerId();
            var userGroupName = Thread.CurrentPrincipal.GetRole();

            if (_userGroupsCache.TryGetValue(new ValueTuple<Int32, String>(customerId, userGroupName.ToUpper()), out UserGroupViewProxy userGroupViewProxy))
            {
                return userGroupViewProxy.Id;
            }

            foreach (var proxy in await _clientFactory.Create().GetUserGroupsAsync(token).ConfigureAwait(false))
            {
                _userGroupsCache.AddOrUpdate(new ValueTuple<Int32, String>(customerId, proxy.Name.ToUpper()), proxy, (key, value) => proxy);
            }

            if (!_userGroupsCache.TryGetValue(new ValueTuple<Int32, String>(customerId, userGroupName.ToUpper()), out userGroupViewProxy))
            {
                throw new UnauthorizedAccessException($"User group '{userGroupName}' does not exist for customer '{customerId}'");
            }

            return userGroupViewProxy.Id;
        }
    }
}
