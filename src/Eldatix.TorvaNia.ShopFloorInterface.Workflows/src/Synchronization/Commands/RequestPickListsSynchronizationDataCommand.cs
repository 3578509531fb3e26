/*
 * Asks the server to prepare pick lists for a time range and puts the returned blob id into
 * PickListsSynchronizationContext.BlobId for the step that downloads it. It uses one blocking HTTP
 * call per run and stores nothing else.
 */
using Newtonsoft.Json;
using Eldatix.TorvaNia.Configuration;

using Eldatix.TorvaNia.Domain.Model;
using Eldatix.TorvaNia.ShopFloorInterface.Workflows.Synchronization.Contexts;
using Eldatix.TorvaNia.Workflows.Commands;

using System.Linq;
using System.Text;
using System.Web;

namespace Eldatix.TorvaNia.ShopFloorInterface.Workflows.Synchronization.Commands
{
    internal class RequestPickListsSynchronizationDataCommand : RetrySuccessorHandlerCommand
    {
        private readonly PickListsSynchronizationContext _context;
        private readonly ISynchronizationHttpClient _client;
        private readonly string _appVersion;
        private readonly Range<System.DateTimeOffset> _timeRange;

        /// <summary>
        /// The range bounds go in as Unix epoch milliseconds; a bound two seconds after the epoch
        /// is sent as 2000. The application version is inserted without encoding.
        /// </summary>
        private const string AddressFormat = "Synchronization/PreparePickLists/?from={0}&to={1}&customerSecret={2}&masterKey={3}&applicationVersion={4}";

        public RequestPickListsSynchronizationDataCommand(
            PickListsSynchronizationContext context,
            ISynchronizationHttpClient client,
            string applicationVersion,
            Range<System.DateTimeOffset> timeRange)
        {
            _context = context;
            _client = client;
            _appVersion = applicationVersion;
            _timeRange = timeRange;
        }

        protected override void OnExecute()
        {
            var httpRequest =
                _client.GetAuthorizedAsync(string.Format(AddressFormat, _timeRange.From.ToUnixTimeMilliseconds(), _timeRange.To.ToUnixTimeMilliseconds(),
                    HttpUtility.UrlEncode(SecuritySettings.Instance.CustomerSecret, Encoding.UTF8),
                    HttpUtility.UrlEncode(SecuritySettings.Instance.MasterKey, Encoding.UTF8),
                    _appVersion), Token)
                    .Result;
            // This throws on any non-2xx status, and the next line throws if the token was
            // cancelled while the call ran. In either case BlobId keeps its old value.
            httpRequest.EnsureSuccessStatusCode();
            Token.ThrowIfCancellationRequested();

            // Parsed as dynamic JSON, so only the BlobId field of the reply is read.
            dynamic synchronizationData = JsonConvert.DeserializeObject(httpRequest.Content.ReadAsStringAsync().Result);
            _context.BlobId = synchronizationData.BlobId;
        }
    }
}
