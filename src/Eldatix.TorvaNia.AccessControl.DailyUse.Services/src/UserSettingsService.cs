/*
 * Reads and writes each user's settings as one blob per user. The user is found by name, or by the
 * current principal's name when none is given. A user with no stored blob gets default settings.
 */
using Eldatix.TorvaNia.AccessControl.Contracts;
using Eldatix.TorvaNia.AccessControl.Infrastructure.Contracts;
using Eldatix.TorvaNia.AccessControl.Infrastructure.Contracts.DailyUse;
using Eldatix.TorvaNia.Infrastructure.Storage;
using Eldatix.TorvaNia.Security;
using System.Linq;
using System.Threading;

namespace Eldatix.TorvaNia.AccessControl.DailyUse.Services
{
    public partial class UserSettingsService : IUserSettingsService
    {
        private const string UserSettingsContainerName = "sssfiusersettings";
        private readonly IReadOnlyUserRepository _userRepository;
        private readonly IBlobClient _blobClient;

        public UserSettingsService(IReadOnlyUserRepository userRepository, IBlobClient blobClient)
        {
            _userRepository = userRepository;
            _blobClient = blobClient;
        }

        public UserSettings InsertOrUpdate(string userName, UserSettings settings)
        {
            var user = GetCurrentUser(userName);
            // InsertOrUpdate returns the same settings object it was given, not a value read back
            // from storage.
            StoreToBlob(userName, user.Id, settings);
            return settings;
        }

        public UserSettings Get(string userName)
        {
            var user = GetCurrentUser(userName);
            return ReadFromBlob(userName, user.Id) ?? GetDefault(user.Id);
        }

        private UserView GetCurrentUser(string userName)
        {
            // A null or empty name falls back to the signed-in principal. First throws when no
            // user has that name.
            var name = string.IsNullOrEmpty(userName) ? Thread.CurrentPrincipal.GetUserName() : userName;

            return _userRepository.Get().Where(x => x.Name == name).First();
        }

        private UserSettings GetDefault(string userId)
        {
            return new UserSettings
            {
                RememberLastDevice = false
            };
        }

        /// <summary>
        /// The name is built from the principal's customer id, the user name and the user id, for
        /// example customer id, then "ACME\bob", then "u1", joined by hyphens and ending in
        /// ".settings".
        /// </summary>
        private static string GetBlobName(string userName, string id)
        {
            return $"{Thread.CurrentPrincipal.GetCustomerId()}-{userName}-{id}.settings";
        }
    }
}
