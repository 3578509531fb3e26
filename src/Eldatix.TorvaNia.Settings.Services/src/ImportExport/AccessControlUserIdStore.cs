/*
 * Maps between a user's plain login and the customer-qualified form "CustomerShortName\Name",
 * using two dictionaries loaded once from the access control service. FillIfRequired must run
 * before either lookup, because both caches start null and the lookups read them directly.
 */
using System.Collections.Generic;
using System.Linq;
using Eldatix.TorvaNia.AccessControl.Client;
using Eldatix.TorvaNia.AccessControl.Client.Proxies;
using Eldatix.TorvaNia.Settings.Contracts.ImportExport;

namespace Eldatix.TorvaNia.Settings.Services.ImportExport
{
  public sealed class AccessControlUserIdStore : IAccessControlUserIdStore
  {
    private readonly IAccessControlClient _accessControlClient;

    private Dictionary<string, string> _userLoginToLoginWithCustomerCache;
    private Dictionary<string, string> _userLoginWithCustomerToLoginCache;

    public AccessControlUserIdStore(IAccessControlClientFactory accessControlClientFactory)
    {
      _accessControlClient = accessControlClientFactory.Create();
    }

    public void FillIfRequired()
    {
      if (_userLoginToLoginWithCustomerCache == null && _userLoginWithCustomerToLoginCache == null)
      {
        // Blocks on the async call. A null user list becomes an empty array, so both caches end up
        // empty rather than null.
        var users = _accessControlClient.GetUsersAsync().Result?.ToArray() ?? new UserProxy[0];
        // For example, user "jdoe" of customer "ACME" maps to "ACME\jdoe". ToDictionary throws if
        // two users produce the same key.
        _userLoginToLoginWithCustomerCache = users.ToDictionary(x => x.Name, x => x.CustomerShortName + "\\" + x.Name);
        _userLoginWithCustomerToLoginCache = users.ToDictionary(x => x.CustomerShortName + "\\" + x.Name, x => x.Name);
      }
    }

    /// <summary>
    /// A null or unknown input gives null rather than throwing.
    /// </summary>
    public string GetUserLogin(string userName) => userName != null && _userLoginWithCustomerToLoginCache.ContainsKey(userName) ? _userLoginWithCustomerToLoginCache[userName] : null;
    public string GetUserName(string login) => login != null && _userLoginToLoginWithCustomerCache.ContainsKey(login) ? _userLoginToLoginWithCustomerCache[login] : null;
  }
}
