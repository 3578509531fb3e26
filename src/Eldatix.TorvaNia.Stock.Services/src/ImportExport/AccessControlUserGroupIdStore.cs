/*
 * Caches the access-control user groups as two lookup tables, id to name and name to id, so import
 * and export code can translate between them without repeated service calls. FillIfRequired loads
 * both tables on its first call by blocking on the client's async query, and both getters read
 * those tables, so FillIfRequired has to run before either getter.
 */
using Eldatix.TorvaNia.AccessControl.Client;
using Eldatix.TorvaNia.AccessControl.Client.Proxies;
using Eldatix.TorvaNia.Stock.Contracts.Validation.Import;
using System.Collections.Generic;
using System.Linq;

namespace Eldatix.TorvaNia.Stock.Services.ImportExport
{
    public sealed class AccessControlUserGroupIdStore : IAccessControlUserGroupIdStore
    {
        private readonly IAccessControlClient _accessControlClient;
        private Dictionary<string, string> _groupIdToNameCache;
        private Dictionary<string, string> _groupNameToIdCache;

        public AccessControlUserGroupIdStore(IAccessControlClientFactory accessControlClientFactory)
        {
            _accessControlClient = accessControlClientFactory.Create();
        }

        public void FillIfRequired()
        {
            UserGroupProxy[] userGroups = null;
            // Both caches are always set together, so the service is queried once per instance.
            if (_groupIdToNameCache == null &&
                _groupNameToIdCache == null)
            {
                // A null result from the service becomes an empty array, which leaves the caches
                // empty but not null.
                userGroups = _accessControlClient
                    .GetUserGroupsAsync()
                    .Result
                    ?.ToArray() ?? new UserGroupProxy[0];
                // ToDictionary throws if two groups share an id or a name.
                _groupIdToNameCache = userGroups.ToDictionary(x => x.Id, x => x.Name);
                _groupNameToIdCache = userGroups.ToDictionary(x => x.Name, x => x.Id);
            }
        }

        public string GetUserGroupName(string id)
        {
            // A blank id and an unknown id both give null rather than throwing.
            if (string.IsNullOrWhiteSpace(id) ||
                !_groupIdToNameCache.ContainsKey(id))
            {
                return null;
            }

            return _groupIdToNameCache[id];
        }

        public string GetUserGroupId(string name)
        {
            if (string.IsNullOrWhiteSpace(name) ||
                !_groupNameToIdCache.ContainsKey(name))
            {
                return null;
            }

            return _groupNameToIdCache[name];
        }
    }
}
