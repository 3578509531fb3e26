/*
 * Asks the server to prepare thumbnail images for a time range and stores the returned blob id in
 * DownloadImagesContext for a later step. Each run makes one blocking request and keeps no paging
 * state, so repeating the command repeats the request and overwrites ImagesBlobId.
 */
using System.Linq;
using System.Text;
using System.Web;

using Newtonsoft.Json;

using Eldatix.TorvaNia.Configuration;
using Eldatix.TorvaNia.Domain.Model;
using Eldatix.TorvaNia.ShopFloorInterface.Workflows.Synchronization.Contexts;
using Eldatix.TorvaNia.Workflows.Commands;

namespace Eldatix.TorvaNia.ShopFloorInterface.Workflows.Synchronization.Commands
{
    internal class RequestImagesDataCommand : RetrySuccessorHandlerCommand
    {
        private readonly DownloadImagesContext _context;
        private readonly ISynchronizationHttpClient _client;
        private readonly string _appVersion;
        private readonly Range<System.DateTimeOffset> _timeRange;

        /// <summary>
        /// The from and to values are sent as Unix epoch milliseconds. For example, a bound one
        /// second after the epoch becomes 1000.
        /// </summary>
        private const string AddressFormat = "Synchronization/PrepareImages/?from={0}&to={1}&customerSecret={2}&masterKey={3}&applicationVersion={4}";

        public RequestImagesDataCommand (
            DownloadImagesContext context,
            ISynchronizationHttpClient client,
            string applicationVersion,
            Range<System.DateTimeOffset> timeRange)
        {
            _context = context;
            _client = client;
            _appVersion = applicationVersion;
            _timeRange = timeRange;
        }

        protected override void OnExecute ()
        {
            var httpRequest =
                _client.GetAuthorizedAsync(string.Format(AddressFormat, _timeRange.From.ToUnixTimeMilliseconds(), _timeRange.To.ToUnixTimeMilliseconds(),
                    HttpUtility.UrlEncode(SecuritySettings.Instance.CustomerSecret, Encoding.UTF8),
                    HttpUtility.UrlEncode(SecuritySettings.Instance.MasterKey, Encoding.UTF8),
                    _appVersion), Token)
                    .Result;
            // EnsureSuccessStatusCode throws for any non-2xx reply, so the context is written only
            // after a successful, non-cancelled call.
            httpRequest.EnsureSuccessStatusCode();
            Token.ThrowIfCancellationRequested();

            // The reply is read as dynamic JSON, so only the ThumbnailsBlobId field is used, and
            // whether it exists is known only at run time.
            dynamic synchronizationData = JsonConvert.DeserializeObject(httpRequest.Content.ReadAsStringAsync().Result);
            _context.ImagesBlobId = synchronizationData.ThumbnailsBlobId;
        }
    }
}
