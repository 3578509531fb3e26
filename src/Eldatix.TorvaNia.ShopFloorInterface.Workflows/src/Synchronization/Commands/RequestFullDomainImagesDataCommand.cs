/*
 * Hands out image blob ids one per execution. The first run asks the server to prepare full-domain
 * images and receives a list of synchronization ids. It stores the list's length as
 * SynchronizationPagesCount, sets the first id as ImagesBlobId and keeps the rest. Later runs see
 * a positive count and take the next stored id without calling the server. The count is never
 * decremented here.
 */
using System.Linq;
using System.Web;

using Eldatix.TorvaNia.Configuration;
using Eldatix.TorvaNia.ShopFloorInterface.Workflows.Synchronization.Contexts;
using Eldatix.TorvaNia.Workflows.Commands;

using Newtonsoft.Json;

using System.Text;

namespace Eldatix.TorvaNia.ShopFloorInterface.Workflows.Synchronization.Commands
{
    internal class RequestFullDomainImagesDataCommand : RetrySuccessorHandlerCommand
    {
        #region Fields

        private readonly DownloadFullDomainImagesContext _context;
        private readonly ISynchronizationHttpClient _client;
        private readonly string _appVersion;
        private readonly bool _initialSynchronization;
        /// <summary>
        /// The customer secret and master key are URL-encoded as UTF-8 before being placed in this
        /// query string.
        /// </summary>
        private const string AddressFormat =
            "Full/Domain/PrepareImages/?customerSecret={0}&masterKey={1}&applicationVersion={2}&initialSynchronization={3}";

        #endregion Fields

        #region Constructor

        public RequestFullDomainImagesDataCommand(
            DownloadFullDomainImagesContext context,
            ISynchronizationHttpClient client,
            string applicationVersion,
            bool initialSynchronization)
        {
            _context = context;
            _client = client;
            _appVersion = applicationVersion;
            _initialSynchronization = initialSynchronization;
        }

        #endregion Constructor

        /// <summary>
        /// Shape of the JSON reply; only the array of ids is read.
        /// </summary>
        class FullDomainPrepareImagesResponse
        {
            public string[] SynchronizationIds { get; set; }
        }

        #region Implementation

        protected override void OnExecute()
        {
            // Example: when the server returns [a, b, c], the first run stores 3, sets a as the
            // blob id and keeps [b, c]. The next run gives b and keeps [c], then c and keeps an
            // empty array. A fourth run would throw from First, because the count stays 3.
            if (_context.SynchronizationPagesCount > 0)
            {
                _context.ImagesBlobId = _context.SynchronizationIds.First();
                _context.SynchronizationIds = _context.SynchronizationIds
                                                      .Skip(1)
                                                      .ToArray();
                return;
            }

            var httpResponseMessage = _client.GetAuthorizedAsync(
                string.Format(AddressFormat,
                    HttpUtility.UrlEncode(SecuritySettings.Instance.CustomerSecret, Encoding.UTF8),
                    HttpUtility.UrlEncode(SecuritySettings.Instance.MasterKey, Encoding.UTF8),
                    _appVersion,
                    _initialSynchronization),
                Token).Result;
            httpResponseMessage.EnsureSuccessStatusCode();

            // Cancellation is checked after the request and before the body is read and parsed.
            Token.ThrowIfCancellationRequested();

            var context = JsonConvert.DeserializeObject<FullDomainPrepareImagesResponse>
                    (httpResponseMessage.Content.ReadAsStringAsync().Result);
            // The count includes the id taken on this run. An empty id array makes First throw on
            // the next line.
            _context.SynchronizationPagesCount = context.SynchronizationIds.Length;
            _context.ImagesBlobId = context.SynchronizationIds.First();
            _context.SynchronizationIds = context.SynchronizationIds
                                                  .Skip(1)
                                                  .ToArray();
        }

        #endregion Implementation
    }
}
