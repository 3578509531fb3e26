/*
 * Returns a daily-use document's content as an HTTP response, finding the document by id and
 * preferring a cached copy in blob storage when the deployment is on-premise. Get first tries the
 * store; a null result (not on-premise, no matching blob, or a failed download) makes it fetch the
 * document from the administration API with a bearer token instead. On-premise, that fetched
 * content is then uploaded to the same container so later requests can be served from the store.
 * Lookup and upload both build the blob name with GetBlobName, so both refer to the same cached
 * entry.
 */
using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using System.Web;
using Eldatix.TorvaNia.Configuration;
using Eldatix.TorvaNia.Infrastructure.Storage;
using Eldatix.TorvaNia.Security.Proxy;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Services;
using Eldatix.TorvaNia.Stock.Crosscutting;
using Eldatix.TorvaNia.Security;
using IdentityModel.Client;

namespace Eldatix.TorvaNia.Stock.Services.DailyUse
{
    public class RemoteDocumentStreamService : IRemoteDocumentStreamService
    {
        /// <summary>
        /// Blob container used by both the store lookup and the upload, so cached copies are
        /// written where they are later read.
        /// </summary>
        private const string DocumentsContainerName = "sssfidocuments";
        private readonly IDailyUseDocumentService _documentService;
        private readonly IBlobClient _blobClient;

        public RemoteDocumentStreamService(IDailyUseDocumentService documentService, IBlobClient blobClient)
        {
            _documentService = documentService;
            _blobClient = blobClient;
        }

        public async Task<HttpResponseMessage> Get(string documentId, CancellationToken token)
        {
            // Single throws when no document, or more than one, has this id, so an unknown id
            // surfaces as an exception rather than a null response.
            var document = _documentService.Get().Where(x => x.Id == documentId).Single();
            var response =  await TryGetDocumentFromStore(document, token);
            if (response == null)
            {
                response = await GetFromAP(document, token);
            }
            return response;
        }

        private async Task<HttpResponseMessage> GetFromAP(Document document, CancellationToken cancelToken)
        {            
            using (var client = HttpClientProxyFactory.Create())
            {
                var accessToken = await TokenProviderFactory.AdminPortalInstance.GetAccessTokenAsync("shop_floor_interface_client", "admin_portal_api", cancelToken);
                client.SetBearerToken(accessToken);
                client.BaseAddress = new Uri(ConnectivitySettings.Instance.AdministrationBaseUri);
                string filter = "/StockAdministration/DocumentStreams?documentId=" + document.Id;

                var response = await client.GetAsync(filter, cancelToken);
                // Throws on a non-success status, so failed fetches are never uploaded to the
                // store.
                response.EnsureSuccessStatusCode();
                // Upload failures are logged inside UploadDocumentToStoreAsync and not rethrown,
                // so the fetched response is still returned.
                await UploadDocumentToStoreAsync(document, response, cancelToken);
                return response;
            }
        }

        private async Task<HttpResponseMessage> TryGetDocumentFromStore(Document document, CancellationToken cancelToken)
        {
            // Outside on-premise deployments there is no cached copy to use, and null sends Get to
            // the administration API.
            if (!ConnectivitySettings.Instance.IsOnPremise)
                return null;
            string blobName = GetBlobName(document);
            // When no blob is listed under this name, null triggers the fallback fetch.
            if (_blobClient.ListAllBlobs(DocumentsContainerName, blobName, cancelToken).Count() == 0)
                return null;
            try
            {
                return CreateResponse(await _blobClient.DownloadToStream(blobName, DocumentsContainerName, true, cancelToken), document.Name);
            }
            catch (Exception ex)
            {
                // Download errors are logged and turned into null, so the caller falls back to the
                // remote fetch instead of failing.
                StockEventSource.DailyUseInstanceLog.Failure(string.Format("Remote document get from store error: {0}", ex));
                return null;
            }
        }

        private async Task UploadDocumentToStoreAsync(Document document, HttpResponseMessage response, CancellationToken cancelToken)
        {
            if (!ConnectivitySettings.Instance.IsOnPremise)
                return;
            try
            {
                var blobName = GetBlobName(document);
                var stream = await response.Content.ReadAsStreamAsync();
                await _blobClient.UploadStreamAsync(blobName, DocumentsContainerName, stream, cancelToken);
            }
            catch (Exception ex)
            {
                // Swallowing the error means a failed cache write never blocks returning the
                // document.
                StockEventSource.DailyUseInstanceLog.Failure(string.Format("Remote document upload to store error: {0}", ex));
            }
        }

        private static HttpResponseMessage CreateResponse(BlobDownloadModel blob, string documentName)
        {
            // Rewinds the downloaded stream so the response body is sent from its first byte.
            blob.BlobStream.Position = 0;
            var result = new HttpResponseMessage(HttpStatusCode.OK);
            result.Content = new StreamContent(blob.BlobStream, ConnectivitySettings.Instance.StreamContentBufferSize);
            result.Content.Headers.ContentType = new MediaTypeHeaderValue("application/octet-stream");
            result.Content.Headers.ContentDisposition = new ContentDispositionHeaderValue("attachment");
            // URL-encoding keeps characters that are not allowed in a header value out of the
            // Content-Disposition file name.
            result.Content.Headers.ContentDisposition.FileName = HttpUtility.UrlEncode(documentName);
            result.Content.Headers.ContentDisposition.Size = blob.BlobLength;
            return result;
        }

        private static string GetBlobName(Document document)
        {
            // Customer id "c1", document id "42", null Version and Path "docs/report.pdf" give
            // "c1.42.1.pdf". A missing version counts as 1, so the blob name depends on the
            // current principal's customer.
            return string.Format("{0}.{1}.{2}{3}",
                Thread.CurrentPrincipal.GetCustomerId(),
                document.Id,
                document.Version ?? 1,
                Path.GetExtension(document.Path));
        }
    }
}
