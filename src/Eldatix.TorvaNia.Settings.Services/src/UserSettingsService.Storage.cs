using Newtonsoft.Json;
using Eldatix.TorvaNia.Settings.Contracts;

namespace Eldatix.TorvaNia.Settings.Services
{
    public partial class UserSettingsService
    {
        /// <summary>
        /// Keeps the user's settings as a JSON blob of the current customer.
        /// </summary>
        private void StoreToBlob(string userName, UserSettings settings, int id)
        {
            _blobClient.UploadText(GetBlobName(userName, id.ToString()), UserSettingsContainerName, JsonConvert.SerializeObject(settings));
        }
    }
}
