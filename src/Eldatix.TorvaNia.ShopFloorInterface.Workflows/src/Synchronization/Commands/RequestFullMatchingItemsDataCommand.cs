/*
 * Runs the same prepare-then-page flow for matching items. The first run calls the
 * PrepareMatchingItems endpoint and stores the returned ids in DownloadFullMatchingItemsContext.
 * Later runs only advance through those ids. MatchingItemsBlobId is the blob to download now, and
 * SynchronizationIds is the queue after it.
 */
using System.Linq;
using System.Text;
using System.Web;

using Newtonsoft.Json;

using Eldatix.TorvaNia.Configuration;
using Eldatix.TorvaNia.ShopFloorInterface.Workflows.Synchronization.Contexts;
using Eldatix.TorvaNia.Workflows.Commands;

namespace Eldatix.TorvaNia.ShopFloorInterface.Workflows.Synchronization.Commands
{
    internal class RequestFullMatchingItemsDataCommand : RetrySuccessorHandlerCommand
    {
        private readonly DownloadFullMatchingItemsContext _context;
        private readonly ISynchronizationHttpClient _client;
        private readonly string _appVersion;

        /// <summary>
        /// No device id or time range is sent; the placeholders take only the two URL-encoded
        /// settings and the application version.
        /// </summary>
        private const string AddressFormat = "Full/Domain/PrepareMatchingItems/?customerSecret={0}&masterKey={1}&applicationVersion={2}";

        public RequestFullMatchingItemsDataCommand (
            DownloadFullMatchingItemsContext context,
            ISynchronizationHttpClient client,
            string applicationVersion)
        {
            _context = context;
            _client = client;
            _appVersion = applicationVersion;
        }

        protected override void OnExecute ()
        {
            // Once the pages are counted, each run moves the head of the queue into
            // MatchingItemsBlobId without a request. An empty queue makes First throw.
            if (_context.SynchronizationPagesCount > 0)
            {
                _context.MatchingItemsBlobId = _context.SynchronizationIds.First();
                _context.SynchronizationIds = _context.SynchronizationIds.Skip(1).ToArray();
                return;
            }

            var httpResponse =
                _client.GetAuthorizedAsync(string.Format(AddressFormat,
                    HttpUtility.UrlEncode(SecuritySettings.Instance.CustomerSecret, Encoding.UTF8),
                    HttpUtility.UrlEncode(SecuritySettings.Instance.MasterKey, Encoding.UTF8),
                    _appVersion), Token).Result;
            // A non-success status throws here, before cancellation is checked and before the
            // context is touched, so a failed call leaves the context as it was.
            httpResponse.EnsureSuccessStatusCode();
            Token.ThrowIfCancellationRequested();

            var responseData =
                JsonConvert.DeserializeObject<FullDomainPrepareMatchingItemsResponse>(httpResponse.Content
                    .ReadAsStringAsync().Result);

            // For ids [x, y] the count becomes 2, the current blob becomes x and the queue becomes
            // [y].
            _context.SynchronizationPagesCount = responseData.SynchronizationIds.Length;
            _context.MatchingItemsBlobId = responseData.SynchronizationIds.First();
            _context.SynchronizationIds = responseData.SynchronizationIds.Skip(1).ToArray();
        }

        private class FullDomainPrepareMatchingItemsResponse
        {
            public string[] SynchronizationIds { get; set; }
        }
    }
}
