using System;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;

namespace Eldatix.CD.Storage.Blob
{
    /// <summary>
    ///     Provides a method for obtaining references to containers (<see cref="HttpCDBlobContainer" />).
    /// </summary>
    public sealed class CDBlobClientHttp : ICDBlobClient
    {
        /// <summary>
        ///     Create a new instance of <see cref="CDBlobClientHttp" />.
        /// </summary>
        /// <param name="uri">URI to the storage service.</param>
        /// <param name="messageHandler">
        ///     Optional parameter. If a message handler is not provided, `new HttpClientHandler()` will
        ///     be used instead.
        /// </param>
        public CDBlobClientHttp(Uri uri, HttpMessageHandler messageHandler = null)
        {
            if (uri == null)
            {
                throw new ArgumentNullException(nameof(uri));
            }

            _uri = uri;

            // This one RestClient is shared by every container and blob reference created from
            // this client.
            _restClient = new RestClient(messageHandler);
        }

        /// <summary>
        ///     Gets a reference to a container that may or may not exist.
        /// </summary>
        /// <param name="containerName">Container name</param>
        /// <returns>A reference to the container</returns>
        public ICDBlobContainer GetContainerReference(string containerName)
        {
            if (containerName == null)
            {
                throw new ArgumentNullException(nameof(containerName));
            }

            CDStorageNameValidator.ValidateContainerName(containerName);

            // Relative resolution relies on _uri ending in '/'. Without it, the container name
            // would replace the last path segment of _uri.
            return new HttpCDBlobContainer(new Uri(_uri, containerName), _restClient);
        }

        /// <summary>
        ///     Returns a result segment containing a collection of <see cref="HttpCDBlobContainer" /> objects that are lazily
        ///     initialized and the continuation token.
        /// </summary>
        /// <param name="blobContinuationToken">
        ///     A continuation token returned by a previous listing operation. Please note that
        ///     <see cref="CDStorageContinuationToken" /> is not fully opaque for maximum portability and may have properties
        ///     modified or set to null.
        /// </param>
        /// <param name="maxResults">
        ///     A non-negative integer value that indicates the maximum number of results to be returned
        ///     in the result segment, up to the per-operation limit of 5000. If this value is null, the maximum possible number
        ///     of results will be returned, up to 5000.
        /// </param>
        /// <param name="cancellationToken">Cancel the operation</param>
        /// <returns></returns>
        public async Task<CDResultSegment<ICDBlobContainer>> ListContainersSegmentedAsync(
            CDStorageContinuationToken blobContinuationToken,
            int? maxResults,
            CancellationToken cancellationToken)
        {
            var request = new HttpRequestMessage(HttpMethod.Get, _uri);

            // comp=list always comes first. marker and maxResults are appended after it, and only
            // when set.
            request.RequestUri = request.RequestUri.AddQueryParameter("comp", "list");

            // A null token or an empty NextMarker starts the listing from the beginning.
            if (!string.IsNullOrEmpty(blobContinuationToken?.NextMarker))
            {
                request.RequestUri = request.RequestUri.AddQueryParameter("marker", blobContinuationToken.NextMarker);
            }

            if (maxResults.HasValue)
            {
                // The value is sent as given. No range check is made here.
                request.RequestUri = request.RequestUri.AddQueryParameter(
                    "maxResults",
                    maxResults.Value.ToString());
            }

            var response = await _restClient
                .SendThrowUnsuccessfulAsync(request, cancellationToken)
                .ConfigureAwait(false);

            var enumerationResults = await response.Content.ReadAsAsync<EnumerationResultsContract>(cancellationToken)
                .ConfigureAwait(false);

            // Select is lazy: container objects are built each time the result is enumerated, not
            // here.
            var items = enumerationResults.Containers.Select(
                i => new HttpCDBlobContainer(new Uri(_uri, i.Name), _restClient));

            // A null or empty NextMarker marks the last page and gives a null token.
            var continuationToken = !string.IsNullOrEmpty(enumerationResults.NextMarker)
                ? new CDStorageContinuationToken(enumerationResults.NextMarker)
                : null;

            return new CDResultSegment<ICDBlobContainer>(items, continuationToken);
        }

        private readonly Uri _uri;

        private readonly RestClient _restClient;
    }
}
