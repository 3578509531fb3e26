/*
 * Serializes the picks synchronization context into a blob-storage entry under a fresh id. It then
 * reopens that entry as a stream, posts it as multipart form data to the ConsumePicks endpoint,
 * and stores the returned UploadPicksResult on the context. Whether the post succeeds or fails,
 * the finally block deletes the blob and sets the context's SynchronizationContext to null.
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
    internal sealed class FinishSfiPicksSynchronizationOnApCommand : RetrySuccessorHandlerCommand
    {
        #region Fields

        private readonly UploadPicksContext _context;
        private readonly ISynchronizationHttpClient _client;
        private readonly string _deviceId;
        private readonly string _appVersion;
        private readonly Domain.Model.Range<DateTimeOffset> _timeRange;
        private readonly ISynchronizationBlobStorageClient _storageClient;
        private const string AddressFormat = "Synchronization/ConsumePicks/?deviceId={0}&applicationVersion={1}";

        #endregion Fields

        #region Constructor

        public FinishSfiPicksSynchronizationOnApCommand(
            UploadPicksContext context,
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
            // Builds a new id on each execution from the "picks-" prefix, the device id and a new
            // GUID, so two runs for the same device never share a blob.
            string dataId = string.Format("picks-{0}-{1}", _deviceId, Guid.NewGuid());
            try
            {
                // The using block closes the upload stream before the same blob is opened again
                // for reading.
                using (Stream stream = _storageClient.GetUploadStreamAsync(dataId).Result)
                {
                    _context.SynchronizationContext.Serialize(stream: stream);
                }

                // Checks for cancellation between writing the blob and starting the HTTP post.
                Token.ThrowIfCancellationRequested();

                using (MultipartFormDataContent content = new MultipartFormDataContent())
                using (Stream dataStream = _storageClient.GetStreamAsync(dataId).Result)
                {
                    // The buffer size for streaming the blob into the request comes from the
                    // connectivity settings.
                    content.Add(new StreamContent(dataStream, ConnectivitySettings.Instance.StreamContentBufferSize));

                    var httpResponseMessage = _client.PostAuthorizedAsync(
                        string.Format(AddressFormat,
                                _deviceId,
                                _appVersion),
                            content,
                            Token).Result;
                    // A non-success status throws here, so UploadResult is not set; the finally
                    // block still runs.
                    httpResponseMessage.EnsureSuccessStatusCode();
                    _context.UploadResult =
                        httpResponseMessage.Content.ReadAsAsync<Domain.Model.Synchronization.UploadPicksResult>(Token)
                            .Result;
                }
            }
            finally
            {
                // Blocks until the delete completes. It runs after both success and failure, so no
                // temporary blob outlives the command, and the returned value is not used.
                var delete = _storageClient.DeleteSynchronizationDataAsync(dataId).Result;
                // After this line the serialized data is no longer reachable through the context.
                _context.SynchronizationContext = null;
            }
        }

        #endregion Implementation
    }
}
