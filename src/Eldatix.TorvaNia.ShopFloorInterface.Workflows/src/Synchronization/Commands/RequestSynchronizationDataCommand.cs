/*
 * Asks the server to prepare an incremental synchronization for one device over a time range and
 * stores the returned id in SynchronizationContext.SynchronizationId. It is the only time-range
 * request here that also sends a device id. It makes one request per run with no paging.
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
    internal class RequestSynchronizationDataCommand : RetrySuccessorHandlerCommand
    {
        /// <summary>
        /// Placeholders are filled in this order: the device id, the range start and end as Unix
        /// epoch milliseconds, the two URL-encoded settings, and the application version.
        /// </summary>
        private const string AddressFormat = "Synchronization/Prepare/?deviceId={0}&from={1}&to={2}&customerSecret={3}&masterKey={4}&applicationVersion={5}";

        private readonly SynchronizationContext _context;
        private readonly ISynchronizationHttpClient _client;
        private readonly string _deviceId;
        private readonly string _appVersion;
        private readonly Range<System.DateTimeOffset> _timeRange;

        public RequestSynchronizationDataCommand (
            SynchronizationContext context,
            ISynchronizationHttpClient client,
            string deviceId,
            string applicationVersion,
            Range<System.DateTimeOffset> timeRange)
        {
            _context = context;
            _client = client;
            _deviceId = deviceId;
            _appVersion = applicationVersion;
            _timeRange = timeRange;
        }

        protected override void OnExecute ()
        {
            // Result waits on the task, so a failed request surfaces as an exception wrapping the
            // original error rather than being awaited.
            var httpRequest =
                _client.GetAuthorizedAsync(string.Format(AddressFormat, _deviceId, _timeRange.From.ToUnixTimeMilliseconds(), _timeRange.To.ToUnixTimeMilliseconds(),
                    HttpUtility.UrlEncode(SecuritySettings.Instance.CustomerSecret, Encoding.UTF8),
                    HttpUtility.UrlEncode(SecuritySettings.Instance.MasterKey, Encoding.UTF8),
                    _appVersion), Token)
                    .Result;
            // A non-2xx status or a cancellation stops the command before SynchronizationId is
            // written.
            httpRequest.EnsureSuccessStatusCode();
            Token.ThrowIfCancellationRequested();

            // The reply is bound dynamically, and only its SynchronizationId field is copied into
            // the context.
            dynamic synchronizationData = JsonConvert.DeserializeObject(httpRequest.Content.ReadAsStringAsync().Result);
            _context.SynchronizationId = synchronizationData.SynchronizationId;
        }
    }
}
