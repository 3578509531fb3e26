using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using AutoMapper;

namespace Eldatix.CD.Storage.Blob
{
    /// <summary>
    /// Block blob reference bound to one URI. Properties stays null until it is filled from a
    /// listing or by FetchAttributesAsync.
    /// </summary>
    internal sealed class CDBlobHttp : ICDBlob
    {
        /// <summary>
        ///     Gets the REST client used to send requests.
        /// </summary>
        public RestClient RestClient { get; }

        /// <summary>
        ///     Gets the blob's name.
        /// </summary>
        public string Name { get; }

        /// <summary>
        ///     Gets the blob type.
        /// </summary>
        public CDBlobType BlobType => CDBlobType.BlockBlob;

        /// <summary>
        ///     Gets the blob's properties.
        /// </summary>
        public ICDBlobProperties Properties { get; private set; }

        /// <summary>
        ///     Gets the blob's Uri.
        /// </summary>
        public Uri Uri { get; }

        internal CDBlobHttp(
            string blobName,
            Uri blobUri,
            RestClient restClient,
            BlobPropertiesContract propertiesContract = null)
        {
            if (blobName == null)
            {
                throw new ArgumentNullException(nameof(blobName));
            }

            if (blobUri == null)
            {
                throw new ArgumentNullException(nameof(blobUri));
            }

            if (restClient == null)
            {
                throw new ArgumentNullException(nameof(restClient));
            }

            Uri = blobUri;
            Name = blobName;
            RestClient = restClient;

            // References from GetBlobReference pass no contract, so Properties stays null until
            // FetchAttributesAsync succeeds.
            if (propertiesContract != null)
            {
                Properties = PropertiesMapper.Map<ICDBlobProperties>(propertiesContract);
            }
        }

        /// <summary>
        ///     Populates the blob's properties.
        /// </summary>
        /// <param name="accessCondition">Access condition</param>
        /// <param name="cancellationToken">Cancel the operation</param>
        public async Task FetchAttributesAsync(CDAccessCondition accessCondition, CancellationToken cancellationToken)
        {
            var response = await FetchAttributesCore(accessCondition, cancellationToken);

            // IsSuccessStatusCode covers only 2xx. A 304 caused by an If-None-Match or
            // If-Modified-Since condition therefore throws here as well.
            if (!response.IsSuccessStatusCode)
            {
                var exception = await RestClient.GetExceptionAsync(response, cancellationToken);
                throw exception;
            }

            // A HEAD response has no body: the blob's attributes come in its headers.
            var contract = new BlobPropertiesContract
            {
                Etag = response.Headers.ETag?.Tag,
                ContentLength = response.Content.Headers.ContentLength?.ToString(),
                ContentType = response.Content.Headers.ContentType?.ToString(),
                ContentEncoding = string.Join(", ", response.Content.Headers.ContentEncoding),
                ContentLanguage = string.Join(", ", response.Content.Headers.ContentLanguage),
                CacheControl = response.Headers.CacheControl?.ToString()
            };

            // Properties are replaced only after a successful status. A failure leaves the
            // previous value in place.
            Properties = PropertiesMapper.Map(contract, new BlobProperties { LastModified = response.Content.Headers.LastModified });
        }

        private async Task<HttpResponseMessage> FetchAttributesCore(
            CDAccessCondition accessCondition,
            CancellationToken cancellationToken)
        {
            var request = CreateRequest(HttpMethod.Head);

            accessCondition?.ApplyToRequest(request);

            return await RestClient.SendAsync(request, cancellationToken).ConfigureAwait(false);
        }

        /// <summary>
        ///     Returns a value indicating whether the blob exists.
        /// </summary>
        /// <param name="cancellationToken">Cancel the operation.</param>
        public async Task<bool> ExistsAsync(CancellationToken cancellationToken)
        {
            // No access condition is applied. Only 200 means the blob exists; any other status,
            // errors included, returns false instead of throwing.
            var response = await FetchAttributesCore(null, cancellationToken);

            return response.StatusCode == HttpStatusCode.OK;
        }

        /// <inheritdoc />
        /// <summary>
        ///     Deletes the blob.
        /// </summary>
        /// <param name="accessCondition">Access condition.</param>
        /// <param name="cancellationToken">Cancel the operation.</param>
        public async Task DeleteAsync(CDAccessCondition accessCondition, CancellationToken cancellationToken)
        {
            var deleted = await DeleteIfExistsAsync(accessCondition, cancellationToken).ConfigureAwait(false);

            if (!deleted)
            {
                throw CDStorageExceptions.BlobNotFound(Uri.AbsolutePath);
            }
        }

        /// <summary>
        ///     Deletes the blob if it exists.
        /// </summary>
        /// <param name="accessCondition">Access condition.</param>
        /// <param name="cancellationToken">Cancel the operation.</param>
        public async Task<bool> DeleteIfExistsAsync(
            CDAccessCondition accessCondition,
            CancellationToken cancellationToken)
        {
            var request = CreateRequest(HttpMethod.Delete);

            accessCondition?.ApplyToRequest(request);

            var response = await RestClient.SendAsync(request, cancellationToken).ConfigureAwait(false);

            // 202 (as for the container) or the blob endpoint's 200 is deleted and only 404 is absent.
            // An unmet access condition such as 412 throws.
            if (response.StatusCode == HttpStatusCode.Accepted || response.StatusCode == HttpStatusCode.OK)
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
        ///     Opens a blob for reading.
        /// </summary>
        /// <param name="accessCondition">Access conditions to use.</param>
        /// <param name="cancellationToken">Cancel the operation.</param>
        /// <returns></returns>
        public async Task<Stream> OpenReadAsync(CDAccessCondition accessCondition, CancellationToken cancellationToken)
        {
            var request = CreateRequest(HttpMethod.Get);
            // The conditions go on the GET itself, so an unmet condition fails the read.
            accessCondition?.ApplyToRequest(request);

            var response = await RestClient.SendThrowUnsuccessfulAsync(request, cancellationToken)
                .ConfigureAwait(false);

            // SendAsync buffered the whole body before its client was disposed, so this stream
            // reads from memory.
            return await response.Content.ReadAsStreamAsync();
        }

        /// <summary>
        ///     Opens a blob for writing.
        /// </summary>
        /// <param name="createNew">
        ///     Whether a new blob shall be created. If set to false, data may be appended to an existing
        ///     blob.
        /// </param>
        /// <param name="accessCondition">Access condition</param>
        /// <param name="cancellationToken">Cancel the operation</param>
        /// <returns></returns>
        public async Task<Stream> OpenWriteAsync(
            bool createNew,
            CDAccessCondition accessCondition,
            CancellationToken cancellationToken)
        {
            // The TaskCompletionSource carries the request body stream out of the
            // PushStreamContent callback, which runs once the request starts sending content. The
            // caller continues on another thread: its Close waits for the send this callback is part of.
            var tcs = new TaskCompletionSource<Stream>(TaskCreationOptions.RunContinuationsAsynchronously);

            var request = CreateRequest(HttpMethod.Put);
            accessCondition?.ApplyToRequest(request);

            // When createNew is false, data is appended through comp=appendblock. When it is true,
            // a plain PUT writes the blob body.
            if (!createNew)
            {
                request.RequestUri = request.RequestUri.AddQueryParameter("comp", "appendblock");
            }

            request.Content = new PushStreamContent(
                (stream, content, context) =>
                {
                    // The callback leaves the stream open. The body ends only when the caller
                    // closes the returned stream.
                    tcs.TrySetResult(stream);
                });

            // This is not awaited, because the send must already be in progress for the callback
            // to run and supply the stream.
            var sendTask = RestClient.SendAsync(request, cancellationToken);
            sendTask.ContinueWith(
                t =>
                {
                    if (t.IsFaulted)
                    {
                        tcs.TrySetException(t.Exception.InnerExceptions);
                    }
                    else if (t.IsCanceled)
                    {
                        tcs.TrySetCanceled();
                    }
                    else
                    {
                        tcs.TrySetException(new InvalidOperationException("The request completed before its body stream was opened."));
                    }
                },
                TaskContinuationOptions.ExecuteSynchronously);

            var requestStream = await tcs.Task;

            // The wrapper makes Close wait for sendTask and turn an error status into an
            // exception.
            return new ReportExceptionOnCloseStream(requestStream, RestClient, sendTask, cancellationToken);
        }

        private HttpRequestMessage CreateRequest(HttpMethod method)
        {
            return new HttpRequestMessage(method, Uri);
        }

        /// <summary>
        ///     Go from <see cref="BlobPropertiesContract" /> to <see cref="ICDBlobProperties" />.
        /// </summary>
        private static readonly IMapper PropertiesMapper = new MapperConfiguration(
            cfg =>
            {
                // The interface's properties have no setters, so the mapper fills BlobProperties in its place.
                cfg.CreateMap<BlobPropertiesContract, ICDBlobProperties>().As<BlobProperties>();
                cfg.CreateMap<BlobPropertiesContract, BlobProperties>();
            }).CreateMapper();

        private sealed class BlobProperties : ICDBlobProperties
        {
            public string CacheControl { get; set; }
            public string ContentDisposition { get; set; }
            public string ContentEncoding { get; set; }
            public string ContentLanguage { get; set; }
            public string ContentType { get; set; }
            public string ETag { get; set; }
            public DateTimeOffset? LastModified { get; set; }
            public long ContentLength { get; set; }
        }
    }
}
