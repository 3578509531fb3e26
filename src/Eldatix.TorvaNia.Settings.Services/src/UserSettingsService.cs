/*
 * Stores per-user settings in blob storage. Each blob is named from the current principal's
 * customer id, the user name and a settings id, so the same user name under two customers maps to
 * different blobs.
 */
using Newtonsoft.Json;
using Eldatix.TorvaNia.Configuration;
using Eldatix.TorvaNia.Infrastructure.Storage;
using Eldatix.TorvaNia.Settings.Contracts;
using Eldatix.TorvaNia.Security;
using System.Threading;

namespace Eldatix.TorvaNia.Settings.Services
{
    public partial class UserSettingsService : IUserSettingsService
    {
        private const string UserSettingsContainerName = "ssusersettings";
        private readonly IBlobClient _blobClient;

        public UserSettingsService(IBlobClient blobClient)
        {
            _blobClient = blobClient;
        }

        public UserSettings InsertOrUpdate(string userName, UserSettings settings)
        {
            StoreToBlob(userName, settings, 0);
            // The same instance that was passed in is returned.
            return settings;
        }

        private static string GetBlobName(string userName, string id)
        {
            // The customer id comes from Thread.CurrentPrincipal, so the calling thread must carry
            // the user's principal. Customer "c1", user "ann" and id "ui" give
            // "c1-ann-ui.settings".
            return $"{Thread.CurrentPrincipal.GetCustomerId()}-{userName}-{id}.settings";
        }
    }
}
