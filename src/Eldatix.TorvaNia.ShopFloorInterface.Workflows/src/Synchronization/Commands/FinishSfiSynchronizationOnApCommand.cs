/*
 * Serializes the domain synchronization context into a blob-storage entry under a per-run id. It
 * reads that entry back as a stream, posts it as multipart form data to the Consume endpoint, and
 * records the returned UploadEntitiesResult on the context. A finally block removes the blob and
 * sets the context's SynchronizationContext to null whatever the outcome of the upload.
 */
using System;
using System.IO;
using System.Net.Http;
using Eldatix.TorvaNia.Configuration;
using Eldatix.TorvaNia.Infrastructure.Cloud;
using Eldatix.TorvaNia.ShopFloorInterface.Workflows.Synchronization.Contexts;
using Eldatix.TorvaNia.Synchronization.Infrastructure;
using Eldatix.TorvaNia.Workflows.Commands;

namespace Eldatix.TorvaNia.ShopFloorInterface.Workflows.Synchronization.Commands
{
    internal class FinishSfiSynchronizationOnApCommand : RetrySuccessorHandlerCommand
    {
        #region Fields

        private readonly UploadDomainContext _context;
        private readonly ISynchronizationHttpClient _client;
        private readonly string _deviceId;
        private readonly string _appVersion;
        private readonly Domain.Model.Range<DateTimeOffset> _timeRange;
        private readonly ISynchronizationBlobStorageClient _storageClient;
        private const string AddressFormat = "Synchronization/Consume/?deviceId={0}&applicationVersion={1}";

        #endregion Fields

        #region Constructor

        public FinishSfiSynchronizationOnApCommand(
            UploadDomainContext context,
            ISynchronizationHttpClient client,
            string deviceId,
            string applicationVersion,
            Domain.Model.Range<DateTimeOffset> timeRange,
            ISynchronizationBlobStorageClient storageClient)
        {
            _context = context;
            _client = client;
            _deviceId = deviceId;
            _appVersion = applicationVersion;
            _timeRange = timeRange;
            _storageClient = storageClient;
        }

        #endregion Constructor

        #region Implementation

        protected override void OnExecute()
        {
            // The "sync-" prefix plus the device id and a new GUID gives every execution its own
            // blob name.
            string dataId = string.Format("sync-{0}-{1}", _deviceId, Guid.NewGuid());
            try
            {
                // Disposing the upload stream at the end of this block happens before the blob is
                // read back for the post.
                using (Stream stream = _storageClient.GetUploadStreamAsync(dataId).Result)
                {
                    _context.SynchronizationContext.Serialize(stream: stream);
                }

                // Cancellation is checked once the blob is written and before any network call to
                // the server.
                Token.ThrowIfCancellationRequested();

                using (MultipartFormDataContent content = new MultipartFormDataContent())
                using (Stream dataStream = _storageClient.GetStreamAsync(dataId).Result)
                {
                    // Streams the blob into the request body using the configured buffer size.
                    content.Add(new StreamContent(dataStream, ConnectivitySettings.Instance.StreamContentBufferSize));

                    var httpResponseMessage = _client.PostAuthorizedAsync(
                        string.Format(AddressFormat,
                                _deviceId,
                                _appVersion),
                            content,
                            Token).Result;
                    // On a non-success status this throws before UploadResult is assigned, and
                    // control still passes through the finally block.
                    httpResponseMessage.EnsureSuccessStatusCode();
                    _context.UploadResult =
                        httpResponseMessage.Content.ReadAsAsync<Domain.Model.Synchronization.UploadEntitiesResult>(Token)
                            .Result;
                }
            }
            finally
            {
                // The blocking delete runs whether the upload succeeded or threw, and its return
                // value is discarded.
                var delete = _storageClient.DeleteSynchronizationDataAsync(dataId).Result;
                // Drops the context's reference to the synchronization data once it has been
                // uploaded or the upload has failed.
                _context.SynchronizationContext = null;
            }
        }

        #endregion Implementation
    }
}
