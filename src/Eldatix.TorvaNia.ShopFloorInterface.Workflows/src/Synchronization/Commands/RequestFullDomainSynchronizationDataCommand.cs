/*
 * Runs a paged full-domain download. On its first run it asks the server to prepare the data and
 * receives a list of synchronization ids. On later runs it hands out the next id without making
 * any request. The shared FullSynchronizationContext carries the state between runs:
 * SynchronizationPagesCount marks whether preparation has happened, SynchronizationId is the page
 * to fetch now, and SynchronizationIds holds the pages still waiting.
 */
using Newtonsoft.Json;

using Eldatix.TorvaNia.ShopFloorInterface.Workflows.Synchronization.Contexts;
using Eldatix.TorvaNia.Workflows.Commands;
using Eldatix.TorvaNia.Configuration;

using System.Linq;
using System.Text;
using System.Web;

namespace Eldatix.TorvaNia.ShopFloorInterface.Workflows.Synchronization.Commands
{
    internal class RequestFullDomainSynchronizationDataCommand : RetrySuccessorHandlerCommand
    {
        /// <summary>
        /// Placeholders are filled in this order: the device id, the initial flag (a bool,
        /// formatted as "True" or "False"), the two URL-encoded security settings, then the
        /// application version.
        /// </summary>
        private const string FullSyncAddressFormat = "Full/Domain/Prepare/?deviceId={0}&initialSynchronization={1}&customerSecret={2}&masterKey={3}&applicationVersion={4}";

        private readonly FullSynchronizationContext _context;
        private readonly ISynchronizationHttpClient _client;
        private readonly string _deviceId;
        private readonly string _appVersion;
        private readonly bool _initialSynchronization;

        public RequestFullDomainSynchronizationDataCommand (
            FullSynchronizationContext context,
            ISynchronizationHttpClient client,
            string deviceId,
            string applicationVersion,
            bool initialSynchronization)
        {
            _context = context;
            _client = client;
            _deviceId = deviceId;
            _appVersion = applicationVersion;
            _initialSynchronization = initialSynchronization;
        }

        protected override void OnExecute ()
        {
            // A non-zero count means the pages were already prepared, so the next queued id moves
            // into SynchronizationId with no request. If the queue is empty, First throws, so this
            // command must not run more times than the page count.
            if (_context.SynchronizationPagesCount > 0)
            {
                _context.SynchronizationId = _context.SynchronizationIds.First();
                _context.SynchronizationIds = _context.SynchronizationIds.Skip(1).ToArray();
                return;
            }

            // Only the two settings values are URL-encoded; the device id and the version are
            // inserted as given. Result blocks until the reply arrives.
            var httpResponse = _client.GetAuthorizedAsync(string.Format(FullSyncAddressFormat, _deviceId, _initialSynchronization,
                    HttpUtility.UrlEncode(SecuritySettings.Instance.CustomerSecret, Encoding.UTF8),
                    HttpUtility.UrlEncode(SecuritySettings.Instance.MasterKey, Encoding.UTF8),
                    _appVersion), Token).Result;
            httpResponse.EnsureSuccessStatusCode();
            Token.ThrowIfCancellationRequested();

            var responseData = JsonConvert.DeserializeObject<FullSynchronizationPrepareResponse>(httpResponse.Content.ReadAsStringAsync().Result);
            // The count holds the total number of pages, not the remaining ones. For ids [a, b, c]
            // the count becomes 3, the current id becomes a and the queue becomes [b, c]; the next
            // run takes b. An empty array makes First throw.
            _context.SynchronizationPagesCount = responseData.SynchronizationIds.Length;
            _context.SynchronizationId = responseData.SynchronizationIds.First();
            _context.SynchronizationIds = responseData.SynchronizationIds.Skip(1).ToArray();
        }

        private class FullSynchronizationPrepareResponse
        {
            public string[] SynchronizationIds { get; set; }
        }
    }
}
