using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Eldatix.TorvaNia.AccessControl.DailyUse.Client
{
    public interface IAccessControlDailyUseClient
    {
        /// <summary>
        /// The customer's daily-use access-control settings.
        /// </summary>
        Task<SettingsView> GetSettingsAsync(CancellationToken cancellationToken = default(CancellationToken));

        /// <summary>
        /// A one-time login for the user who owns the key read (keyType is a DailyUseUserKeyType);
        /// throws OneTimeAccessException when no single user owns it.
        /// </summary>
        Task<OneTimeCredentialProxy> CreateOneTimeAccessAsync(string key, int keyType);

        /// <summary>
        /// The customer's users (UserViews).
        /// </summary>
        Task<IEnumerable<UserViewProxy>> GetUsersAsync(CancellationToken cancellationToken = default(CancellationToken));

        /// <summary>
        /// The customer's user groups (UserGroupViews).
        /// </summary>
        Task<IEnumerable<UserGroupViewProxy>> GetUserGroupsAsync(CancellationToken cancellationToken = default(CancellationToken));

        /// <summary>
        /// The customer's user who signs in with that name; null when there is none.
        /// </summary>
        Task<UserViewProxy> GetUserAsync(string name, CancellationToken cancellationToken = default(CancellationToken));
    }

    /// <summary>
    /// A one-time credential: its id is the key the user signs in with, together with the password.
    /// </summary>
    public class OneTimeCredentialProxy
    {
        [Newtonsoft.Json.JsonProperty("Id")]
        public string Key { get; set; }

        public string Password { get; set; }
    }
}
