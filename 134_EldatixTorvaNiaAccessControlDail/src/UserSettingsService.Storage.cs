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
    }
}
