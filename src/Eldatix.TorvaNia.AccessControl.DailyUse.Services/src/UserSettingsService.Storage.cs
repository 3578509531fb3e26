using System.Linq;
using Newtonsoft.Json;
using Eldatix.TorvaNia.AccessControl.Contracts;

namespace Eldatix.TorvaNia.AccessControl.DailyUse.Services
{
    public partial class UserSettingsService
    {
        /// <summary>
        /// Keeps the user's settings as a JSON blob of the current customer.
        /// </summary>
        private void StoreToBlob(string userName, string userId, UserSettings settings)
        {
            _blobClient.UploadText(GetBlobName(userName, userId), UserSettingsContainerName, JsonConvert.SerializeObject(settings));
        }

        /// <summary>
        /// The user's stored settings; null when none are stored.
        /// </summary>
        private UserSettings ReadFromBlob(string userName, string userId)
        {
            var blobName = GetBlobName(userName, userId);
            if (!_blobClient.ListAllBlobs(UserSettingsContainerName, blobName).Any())
            {
                return null;
            }

            return JsonConvert.DeserializeObject<UserSettings>(_blobClient.DownloadText(blobName, UserSettingsContainerName));
        }
    }
}
