using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace Eldatix.CD.Storage.Blob
{
    /// <summary>
    ///     Provides access to container resources.
    /// </summary>
    public sealed class HttpCDBlobContainer : ICDBlobContainer
    {
        internal RestClient RestClient { get; }

        /// <summary>
        ///     Gets the name of the container.
        /// </summary>
        public string Name { get; }

        /// <summary>
        ///     Gets the absolute URI to container.
        /// </summary>
        public Uri Uri { get; }

        internal HttpCDBlobContainer(Uri containerUri, RestClient restClient)
        {
            if (containerUri == null)
            {
                throw new ArgumentNullException(nameof(containerUri));
            }

            if (restClient == null)
            {
                throw new ArgumentNullException(nameof(restClient));
            }

            RestClient = restClient;

            // Trim the container name from any possible trailing slashes.
            // This allows us to be compatible with the Azure Blob SDK, which
            // also sometimes supplies container names with these.
            Name = containerUri.LastSegment().Trim('/');

            // Uri keeps any trailing slash even though Name is trimmed.
            Uri = containerUri;
        }

        /// <summary>
        ///     Creates the container.
        /// </summary>
        /// <param name="accessType">Access type for the container</param>
        /// <param name="cancellationToken">Cancel the operation</param>
        /// <returns></returns>
        public async Task CreateAsync(CDBlobContainerPublicAccessType accessType, CancellationToken cancellationToken)
        {
            // CreateAsync reuses CreateIfNotExistsAsync and turns a false result into an
            // already-exists error.
            var created = await CreateIfNotExistsAsync(accessType, cancellationToken);

            if (!created)
            {
                throw CDStorageExceptions.ContainerAlreadyExists(Uri.AbsolutePath);
            }
        }

        /// <summary>
        ///     Creates the container if it does not already exist.
        /// </summary>
        /// <param name="accessType">Access type for the container.</param>
        /// <param name="cancellationToken">Cancel the operation.</param>
        /// <returns>A bool on whether the container was successfully created.</returns>
        public async Task<bool> CreateIfNotExistsAsync(
            CDBlobContainerPublicAccessType accessType,
            CancellationToken cancellationToken)
        {
            var request = CreateRequest(HttpMethod.Put);

            request.RequestUri = request.RequestUri.AddQueryParameter("restype", "container");

            // Only the Blob access type adds the header. Every other value sends no access header.
            if (accessType == CDBlobContainerPublicAccessType.Blob)
            {
                request.Headers.Add("x-ms-blob-public-access", "blob");
            }

            var response = await RestClient.SendAsync(request, cancellationToken);

            // Only 201 Created returns true. 409 Conflict means the container already exists and
            // returns false. Any other status below 400 returns false, and 400 or above throws.
            if (response.StatusCode == HttpStatusCode.Created)
            {
                return true;
            }

            if (response.StatusCode == HttpStatusCode.Conflict || (int)response.StatusCode < 400)
            {
                return false;
            }

            // Create and throw appropriate rethrow exception.
            var exception = await RestClient.GetExceptionAsync(response, cancellationToken);
            throw exception;
        }

        /// <summary>
        ///     Deletes the container.
        /// </summary>
        /// <param name="cancellationToken">Cancel the operation.</param>
        /// <returns></returns>
        public async Task DeleteAsync(CancellationToken cancellationToken)
        {
            var deleted = await DeleteIfExistsAsync(cancellationToken);

            if (!deleted)
            {
                throw CDStorageExceptions.BlobNotFound(Uri.AbsolutePath);
            }
        }

        /// <summary>
        ///     Deletes the container if it exists.
        /// </summary>
        /// <param name="cancellationToken">Cancel the operation.</param>
        /// <returns></returns>
        public async Task<bool> DeleteIfExistsAsync(CancellationToken cancellationToken)
        {
            var request = CreateRequest(HttpMethod.Delete);

            var response = await RestClient.SendAsync(request, cancellationToken).ConfigureAwait(false);

            // Only 202 Accepted counts as deleted and only 404 as absent. Any other status,
            // including 200 or 204, becomes an exception.
            if (response.StatusCode == HttpStatusCode.Accepted)
            {
                return true;
            }

            if (response.StatusCode == HttpStatusCode.NotFound)
            {
                return false;
            }

            // Create and throw appropriate rethrow exception
            var exception = await RestClient.GetExceptionAsync(response, cancellationToken).ConfigureAwait(false);
            throw exception;
        }

        /// <summary>
        ///     Gets a reference to a blob within the container.
        /// </summary>
        /// <param name="blobName">Blob name</param>
        /// <returns></returns>
        public ICDBlob GetBlobReference(string blobName)
        {
            if (blobName == null)
            {
                throw new ArgumentNullException(nameof(blobName));
            }

            CDStorageNameValidator.ValidateBlobName(blobName);

            // The name is validated first and then appended to the container path as given.
            return new CDBlobHttp(blobName, CreateBlobUri(blobName), RestClient);
        }

		/// <summary>
		///     Returns a result segment containing a collection of blob items in the container.
		/// </summary>
		/// <param name="continuationToken">
		///     A continuation token returned by a previous listing operation. Please note that
		///     <see cref="CDStorageContinuationToken" /> is not fully opaque for maximum portability and may have properties
		///     modified or set to null.
		/// </param>
		/// <param name="maxResults">
		///     A non-negative integer value that indicates the maximum number of results to be returned
		///     in the result segment, up to the per-operation limit of 5000. If this value is null, the maximum possible number
		///     of results will be returned, up to 5000.
		/// </param>
		/// <param name="flat">Flat blob listings put all blobs as the same level, regardless of "directory listings".</param>
		/// <param name="cancellationToken">Cancel the operation.</param>
		/// <returns></returns>
		public async Task<CDResultSegment<ICDBlob>> ListBlobsSegmentedAsync(
			CDStorageContinuationToken continuationToken = null,
			int? maxResults = null,
			bool flat = true,
			string prefix = null,
			CancellationToken cancellationToken = default(CancellationToken))
		{
            // Query order is comp, flat, then the optional prefix, marker and maxResults.
            var request = CreateRequest(HttpMethod.Get);

            request.RequestUri = request.RequestUri.AddQueryParameter("comp", "list");

			// bool.ToString yields "True" or "False" with a capital letter, and that exact text is
			// sent.
			request.RequestUri = request.RequestUri.AddQueryParameter("flat", flat.ToString());

			// An empty prefix is treated the same as none.
			if (!string.IsNullOrEmpty(prefix))
	        {
		        request.RequestUri = request.RequestUri.AddQueryParameter("prefix", prefix);
	        }

			if (!string.IsNullOrEmpty(continuationToken?.NextMarker))
            {
                request.RequestUri = request.RequestUri.AddQueryParameter("marker", continuationToken.NextMarker);
            }

            if (maxResults.HasValue)
            {
                request.RequestUri = request.RequestUri.AddQueryParameter(
                    "maxResults",
                    maxResults.Value.ToString());
            }

            var response = await RestClient.SendThrowUnsuccessfulAsync(request, cancellationToken)
                .ConfigureAwait(false);

            var enumerationResults = await response.Content.ReadAsAsync<EnumerationResultsContract>(cancellationToken)
                .ConfigureAwait(false);

            // Lazy like the container listing. Each blob already carries the properties returned
            // by the listing.
            var blobs = enumerationResults.Blobs.Select(CreateBlobFromEnumerationResult);

            var nextToken = string.IsNullOrEmpty(enumerationResults.NextMarker)
                ? null
                : new CDStorageContinuationToken(enumerationResults.NextMarker);

            return new CDResultSegment<ICDBlob>(blobs, nextToken);
        }

        /// <summary>
        ///     Returns a value indicating whether the container exists.
        /// </summary>
        /// <param name="cancellationToken">Cancel the operation.</param>
        /// <returns></returns>
        public async Task<bool> ExistsAsync(CancellationToken cancellationToken)
        {
            var request = CreateRequest(HttpMethod.Head);

            var response = await RestClient.SendAsync(request, cancellationToken);

            // Only 200 means the container exists and only 404 means it does not. Every other
            // status is raised as an error.
            if (response.StatusCode == HttpStatusCode.OK)
            {
                return true;
            }

            if (response.StatusCode == HttpStatusCode.NotFound)
            {
                return false;
            }

            // Create and throw appropriate rethrow exception.
            var exception = await RestClient.GetExceptionAsync(response, cancellationToken);
            throw exception;
        }

        private HttpRequestMessage CreateRequest(HttpMethod method)
        {
            return new HttpRequestMessage(method, Uri);
        }

        private ICDBlob CreateBlobFromEnumerationResult(BlobContract blob)
        {
            return new CDBlobHttp(blob.Name, CreateBlobUri(blob.Name), RestClient, blob.Properties);
        }

        private Uri CreateBlobUri(string blobName)
        {
            // The separator is added only when missing, so both /c and /c/ with blob x give /c/x.
            // A blob name containing '/' adds further segments: a/b.txt gives /c/a/b.txt.
            var builder = new UriBuilder(Uri);

            if (Uri.AbsolutePath.Last() != '/')
            {
                builder.Path += "/";
            }

            builder.Path += blobName;

            return builder.Uri;
        }
    }
}
