/*
 * Caches access-control users for import and export in four lookup tables: bare login to
 * customer-qualified login, the reverse, id to name, and name to id. FillIfRequired builds each
 * pair only while it is still unset, and it reuses one fetched array between the two pairs. The
 * getters read these tables, so FillIfRequired has to run before any getter. A qualified login
 * joins the customer short name and the user name with a backslash, while the id tables use the
 * name with everything up to the first backslash removed.
 */
using Eldatix.TorvaNia.AccessControl.Client;
using Eldatix.TorvaNia.AccessControl.Client.Proxies;
using Eldatix.TorvaNia.Stock.Contracts.Validation.Import;
using System.Collections.Generic;
using System.Linq;

namespace Eldatix.TorvaNia.Stock.Services.ImportExport
{
    public sealed class AccessControlUserIdStore : IAccessControlUserIdStore
    {
        private readonly IAccessControlClient _accessControlClient;
        private Dictionary<string, string> _userLoginToLoginWithCustomerCache;
        private Dictionary<string, string> _userLoginWithCustomerToLoginCache;
        private Dictionary<string, string> _userIdToNameCache;
        private Dictionary<string, string> _userNameToIdCache;

        public AccessControlUserIdStore(IAccessControlClientFactory accessControlClientFactory)
        {
            _accessControlClient = accessControlClientFactory.Create();
        }

        public void FillIfRequired()
        {
            UserProxy[] users = null;
            if (_userLoginToLoginWithCustomerCache == null &&
                _userLoginWithCustomerToLoginCache == null)
            {
                // users is always null at this point, so this block always queries the service.
                users = users ?? _accessControlClient
                    .GetUsersAsync()
                    .Result
                    ?.ToArray() ?? new UserProxy[0];
                _userLoginToLoginWithCustomerCache = users.ToDictionary(x => x.Name, x => x.CustomerShortName + "\\" + x.Name);
                _userLoginWithCustomerToLoginCache = users.ToDictionary(x => x.CustomerShortName + "\\" + x.Name, x => x.Name);
            }

            if (_userIdToNameCache == null &&
                _userNameToIdCache == null)
            {
                // Reuses the array from the first block when that block ran, so one fill calls the
                // service at most once.
                users = users ?? _accessControlClient
                    .GetUsersAsync()
                    .Result
                    ?.ToArray() ?? new UserProxy[0];
                _userIdToNameCache = users.ToDictionary(x => x.Id, x => GetName(x));
                _userNameToIdCache = users.ToDictionary(x => GetName(x), x => x.Id);
            }
        }

        /// <summary>
        /// Takes a customer-qualified login and returns the bare login; unlike the id lookups, an
        /// empty or blank string is looked up rather than rejected.
        /// </summary>
        public string GetUserLogin(string userName)
        {
            if (userName == null ||
                !_userLoginWithCustomerToLoginCache.ContainsKey(userName))
            {
                return null;
            }

            return _userLoginWithCustomerToLoginCache[userName];
        }

        public string GetUserName(string login)
        {
            if (login == null ||
                !_userLoginToLoginWithCustomerCache.ContainsKey(login))
            {
                return null;
            }

            return _userLoginToLoginWithCustomerCache[login];
        }

        /// <summary>
        /// Returns the name that GetName shortened, not the full stored name.
        /// </summary>
        public string GetUserNameParsed(string id)
        {
            if (string.IsNullOrWhiteSpace(id) ||
                !_userIdToNameCache.ContainsKey(id))
            {
                return null;
            }

            return _userIdToNameCache[id];
        }

        public string GetUserId(string name)
        {
            if (string.IsNullOrWhiteSpace(name) ||
                !_userNameToIdCache.ContainsKey(name))
            {
                return null;
            }

            return _userNameToIdCache[name];
        }

        private string GetName(UserProxy proxy)
        {
            string name = proxy.Name;
            if (proxy.Name.IndexOf('\\') > -1)
            {
                name = proxy.Name.Substring(proxy.Name.IndexOf('\\') + 1);
            }

            return name;
        }
    }
}
