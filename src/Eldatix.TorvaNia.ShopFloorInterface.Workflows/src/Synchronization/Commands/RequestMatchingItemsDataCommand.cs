/*
 * Asks the server to prepare the matching items changed within a time range and records the
 * resulting blob id in DownloadMatchingItemsContext. Unlike the full variant, it makes a single
 * request per run and has no queue of ids. A later step reads MatchingItemsBlobId from the shared
 * context.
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
    internal class RequestMatchingItemsDataCommand : RetrySuccessorHandlerCommand
    {
        private readonly DownloadMatchingItemsContext _context;
        private readonly ISynchronizationHttpClient _client;
        private readonly string _appVersion;
        private readonly Range<System.DateTimeOffset> _timeRange;

        /// <summary>
        /// The range bounds are formatted as Unix epoch milliseconds, for example 1000 for one
        /// second after the epoch. Only the two settings values are URL-encoded.
        /// </summary>
        private const string AddressFormat = "Synchronization/PrepareMatchingItems/?from={0}&to={1}&customerSecret={2}&masterKey={3}&applicationVersion={4}";

        public RequestMatchingItemsDataCommand (
            DownloadMatchingItemsContext context,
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
            // A failed status throws before the cancellation check, and both checks come before
            // any context write.
            httpRequest.EnsureSuccessStatusCode();
            Token.ThrowIfCancellationRequested();

            // The JSON is bound dynamically, so a misspelt or absent MatchingItemsBlobId field
            // shows up only when this line runs.
            dynamic synchronizationData = JsonConvert.DeserializeObject(httpRequest.Content.ReadAsStringAsync().Result);
            _context.MatchingItemsBlobId = synchronizationData.MatchingItemsBlobId;
        }
    }
}
