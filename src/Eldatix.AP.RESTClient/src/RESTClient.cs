/*
 * Sends HTTP requests to a REST service through one HttpClient that is built once in the
 * constructor, and turns the responses into deserialized objects, streams or exceptions.
 * CreateHttpClient stacks an optional gzip/deflate compression handler and an optional retry
 * handler on top of the base handler. It also sets default Accept and Accept-Encoding headers.
 * Public methods build each request with CreateRequest, which joins the server address and path
 * and adds the access condition, bearer token and custom headers. They then send it through
 * SendAsync or SendThrowUnsuccessfulAsync and read the body with the single preferred formatter.
 * Most entry points run inside HandleExceptions, which converts HttpException into RESTException.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Extensions.Compression.Client;
using System.Net.Http.Extensions.Compression.Core.Compressors;
using System.Net.Http.Formatting;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;
using System.Web;
using Microsoft.Practices.EnterpriseLibrary.TransientFaultHandling;
using Eldatix.AP.RESTClient.Client;
using Eldatix.AP.RESTClient.RetryPolicy;
using Eldatix.AP.RESTContracts;

namespace Eldatix.AP.RESTClient
{
    public sealed class RESTClient : IDisposable
    {
        /// <remarks> 
        /// This retry policy is used by the HttpClient itself, so the actual request will be retried
        /// You cannot modify the sending request inside a RetryStrategy loop for HttpClient requests,
        /// because the objects are disposed. 
        /// </remarks>
        private readonly Microsoft.Practices.EnterpriseLibrary.TransientFaultHandling.RetryPolicy _defaultRetryPolicy = RetryPolicyFactory.Exponential(3,
            TimeSpan.FromSeconds(1), //min Backoff
            TimeSpan.FromSeconds(10), //max Backoff
            TimeSpan.FromSeconds(5)); //delta Backoff
            
        /// <summary>
        /// Factory that CreateHttpClient invokes exactly once; when it is null or returns null, a
        /// new HttpClientHandler becomes the base of the handler chain.
        /// </summary>
        private readonly Func<HttpMessageHandler> _messageHandler;
        /// <summary>
        /// An empty or whitespace token means no Authorization header is added.
        /// </summary>
        private readonly string _accessToken;
        /// <summary>
        /// Added to every request in CreateRequest through Headers.Add, so a header name that fails
        /// its validation makes request creation throw.
        /// </summary>
        private readonly IReadOnlyDictionary<string, string> _customHeaders;
        /// <summary>
        /// Becomes HttpClient.Timeout, and the retry handler sits inside that client. One timeout
        /// therefore spans all retry attempts of a request, not each attempt.
        /// </summary>
        private readonly TimeSpan _requestTimeout;
        /// <summary>
        /// Read only while the client is built, so changing compression later means creating a new
        /// RESTClient.
        /// </summary>
        private readonly bool _useGzipCompression;
        /// <summary>
        /// Like the compression flag, this is only consulted in CreateHttpClient. Without it,
        /// _retryPolicy is never used.
        /// </summary>
        private readonly bool _useRetryDelegate;
        private readonly Uri _serverUri;
        /// <summary>
        /// Serializes every object payload via ObjectContent and supplies the media types for the
        /// Accept header.
        /// </summary>
        private readonly MediaTypeFormatter _preferedFormatter;
        /// <summary>
        /// Passed to ReadAsAsync, so responses are deserialized only by the preferred formatter. A
        /// response content type it cannot read makes deserialization fail.
        /// </summary>
        private readonly MediaTypeFormatter[] _preferedFormatters;
        /// <summary>
        /// Not readonly: the retry handler reads it through a lambda on each send, so
        /// AdjustRetryPolicy affects later requests without rebuilding the client.
        /// </summary>
        private Microsoft.Practices.EnterpriseLibrary.TransientFaultHandling.RetryPolicy _retryPolicy;

        /// <summary>
        /// Underlying http client
        /// </summary>
        private readonly HttpClient _httpClient;

        /// <summary>
        /// Instance of RESTClient used for requests to AP API
        /// </summary>
        /// <param name="serverUri">Specifies an address of the service</param>
        public RESTClient(Uri serverUri, 
                            Func<HttpMessageHandler> messageHandler = default(Func<HttpMessageHandler>), 
                            TimeSpan? requestTimeout = default(TimeSpan?), 
                            string accessToken = default(string),
                            IReadOnlyDictionary<string, string> customHeaders = default(IReadOnlyDictionary<string, string>),
                            MediaTypeFormatter formatter = default(MediaTypeFormatter),
                            bool useGzipCompression = true, 
                            bool useRetryDelegate = false)
        {
            // May be null; GetFullResourceUri then uses the resource string alone, which must be
            // an absolute URI.
            _serverUri = serverUri;
            _messageHandler = messageHandler;
            _accessToken = accessToken;
            _customHeaders = customHeaders;
            // A null timeout falls back to ten minutes.
            _requestTimeout = requestTimeout ?? TimeSpan.FromMinutes(10.0);
            _useGzipCompression = useGzipCompression;
            _useRetryDelegate = useRetryDelegate;

            // The default JSON formatter also makes the Accept header list its JSON media types.
            _preferedFormatter = formatter ?? new JsonMediaTypeFormatter();
            _preferedFormatters = new[] { _preferedFormatter };

            //setting Default Retry Policy to Exponential
            _retryPolicy = _defaultRetryPolicy;
            
            //creating http client
            _httpClient = CreateHttpClient();
        }


        /// <summary>
        /// Adjust retry policy settings
        /// </summary>
        public void AdjustRetryPolicy(int retryCount,
            TimeSpan minBackoff,
            TimeSpan maxBackoff,
            TimeSpan deltaBackoff,
            ITransientErrorDetectionStrategy errorDetectionStrategy = null)
        {
            // Replaces the policy for all later sends. It has an effect only when the client was
            // built with useRetryDelegate, because only RetryDelegatingHandler reads _retryPolicy.
            _retryPolicy = RetryPolicyFactory.Exponential(retryCount, minBackoff, maxBackoff, deltaBackoff, errorDetectionStrategy);
        }


        /// <summary>
        /// Sends an empty request
        /// </summary>
        public Task<HttpResponseMessage> SendAsync(string resourceUri, HttpMethod method, RESTAccessCondition accessCondition = null, HttpCompletionOption completionOption = HttpCompletionOption.ResponseContentRead, CancellationToken cancellationToken = default(CancellationToken))
        {
            // The named content argument makes this call bind to the HttpContent overload rather
            // than back to this one or the generic one.
            return HandleExceptions(() => SendAsync(resourceUri, method, accessCondition, content: null, completionOption: completionOption, cancellationToken: cancellationToken));
        }

        /// <summary>
        /// Sends a specified payload
        /// </summary>
        public Task<HttpResponseMessage> SendAsync<T>(string resourceUri, HttpMethod method, T content, RESTAccessCondition accessCondition = null, HttpCompletionOption completionOption = HttpCompletionOption.ResponseContentRead, CancellationToken cancellationToken = default(CancellationToken))
        {
            // A null payload sends no body. Otherwise ObjectContent serializes the value with the
            // preferred formatter, which also sets the Content-Type.
            return HandleExceptions(() => SendAsync(resourceUri, method, accessCondition, content != null ? new ObjectContent<T>(content, _preferedFormatter) : null, completionOption: completionOption, cancellationToken: cancellationToken));
        }

        /// <summary>
        /// Sends a specified HttpContent with the specified parameters
        /// </summary>
        public Task<HttpResponseMessage> SendAsync(string resourceUri, HttpMethod method, RESTAccessCondition accessCondition = null, HttpContent content = null, HttpCompletionOption completionOption = HttpCompletionOption.ResponseContentRead, CancellationToken cancellationToken = default(CancellationToken))
        {
            // Called directly, this overload does not go through HandleExceptions, so an
            // HttpException reaches the caller unconverted. The wrapping overloads above add that
            // conversion.
            var requestMessage = CreateRequest(resourceUri, method, accessCondition, content);
            return SendAsync(requestMessage, completionOption, cancellationToken);
        }

        /// <summary>
        /// Sends an empty request, throws if HttpResponseMessage is unsuccessful
        /// </summary>
        public Task<HttpResponseMessage> SendThrowUnsuccessfulAsync(string resourceUri, HttpMethod method, RESTAccessCondition accessCondition = null, HttpCompletionOption completionOption = HttpCompletionOption.ResponseContentRead, CancellationToken cancellationToken = default(CancellationToken))
        {
            // Same shape as the plain send, but delegates to the throwing variants so non-success
            // statuses surface as exceptions.
            return HandleExceptions(() => SendThrowUnsuccessfulAsync(resourceUri, method, accessCondition, content: null, completionOption: completionOption, cancellationToken: cancellationToken));
        }

        /// <summary>
        /// Sends a specified payload, throws if HttpResponseMessage is unsuccessful
        /// </summary>
        public Task<HttpResponseMessage> SendThrowUnsuccessfulAsync<T>(string resourceUri, HttpMethod method, T content, RESTAccessCondition accessCondition = null, HttpCompletionOption completionOption = HttpCompletionOption.ResponseContentRead, CancellationToken cancellationToken = default(CancellationToken))
        {
            // A null payload means a bodyless request, matching the non-generic overload.
            return HandleExceptions(() => SendThrowUnsuccessfulAsync(resourceUri, method, accessCondition, content != null ? new ObjectContent<T>(content, _preferedFormatter) : null, completionOption: completionOption, cancellationToken: cancellationToken));
        }

        /// <summary>
        /// Sends a specified HttpContent with the specified parameters, throws if HttpResponseMessage is unsuccessful
        /// </summary>
        public Task<HttpResponseMessage> SendThrowUnsuccessfulAsync(string resourceUri, HttpMethod method, RESTAccessCondition accessCondition = null, HttpContent content = null, HttpCompletionOption completionOption = HttpCompletionOption.ResponseContentRead, CancellationToken cancellationToken = default(CancellationToken))
        {
            // As with the plain SendAsync, calling this overload directly bypasses
            // HandleExceptions.
            var requestMessage = CreateRequest(resourceUri, method, accessCondition, content);
            return SendThrowUnsuccessfulAsync(requestMessage, completionOption, cancellationToken);
        }

        /// <summary>
        /// Calls API and deserialize response
        /// </summary>
        [Obsolete]
        public Task<TOut> ReadAsThrowUnsuccessfulAsync<TOut>(
            string resourceUri,
            HttpMethod method,
            RESTAccessCondition accessCondition = null,
            HttpCompletionOption completionOption = HttpCompletionOption.ResponseContentRead, 
            CancellationToken cancellationToken = default(CancellationToken))
        {
            // Returns only the deserialized body; the status code and ETag are dropped, unlike
            // ReadObjectAsync.
            return HandleExceptions(async () =>
            {
                var httpResponse = await SendThrowUnsuccessfulAsync(resourceUri, method, accessCondition, completionOption: completionOption, cancellationToken: cancellationToken);

                // Reached only for 2xx responses, because the send above throws for anything else.
                return await httpResponse.Content.ReadAsAsync<TOut>(_preferedFormatters, cancellationToken);
            });
        }

        /// <summary>
        /// Calls API and deserialize response
        /// </summary>
        public Task<RestResourceObject<TOut>> ReadObjectAsync<TOut>(string resourceUri, HttpMethod method,
            RESTAccessCondition accessCondition = null,
            HttpCompletionOption completionOption = HttpCompletionOption.ResponseContentRead,
            CancellationToken cancellationToken = default(CancellationToken))
        {
            return HandleExceptions(async () =>
            {
                var httpResponse = await SendThrowUnsuccessfulAsync(resourceUri, method, accessCondition, completionOption: completionOption, cancellationToken: cancellationToken);

                // Status and ETag are taken from the response before the body is read. ETag holds
                // the header's quoted tag string, or null when the response has no ETag.
                return new RestResourceObject<TOut>
                {
                    HttpStatusCode = httpResponse.StatusCode,
                    ETag = httpResponse.Headers.ETag?.Tag,
                    Object = await httpResponse.Content.ReadAsAsync<TOut>(_preferedFormatters, cancellationToken)
                };
            });
        }

        /// <summary>
        /// Calls API and deserialize response, summing up input and output types
        /// </summary>
        [Obsolete]
        public Task<TOut> ReadAsThrowUnsuccessfulAsync<TIn, TOut>(
            string resourceUri,
            HttpMethod method, 
            TIn content, 
            RESTAccessCondition accessCondition = null, 
            HttpCompletionOption completionOption = HttpCompletionOption.ResponseContentRead, 
            CancellationToken cancellationToken = default(CancellationToken))
            where TIn : class
        {
            // TIn is constrained to reference types, so the null check below can mean no body.
            return HandleExceptions(async () =>
            {
                var httpResponse = await SendThrowUnsuccessfulAsync(resourceUri, method, accessCondition, content != null ? new ObjectContent<TIn>(content, _preferedFormatter) : null, completionOption: completionOption, cancellationToken: cancellationToken);

                return await httpResponse.Content.ReadAsAsync<TOut>(_preferedFormatters, cancellationToken);
            });
        }

        /// <summary>
        /// Calls API and deserialize response, summing up input and output types
        /// </summary>
        public Task<RestResourceObject<TOut>> ReadObjectAsync<TIn, TOut>(
            string resourceUri,
            HttpMethod method,
            TIn content,
            RESTAccessCondition accessCondition = null,
            HttpCompletionOption completionOption = HttpCompletionOption.ResponseContentRead,
            CancellationToken cancellationToken = default(CancellationToken))
            where TIn : class
        {
            // Same as the single-type ReadObjectAsync, except an object payload is serialized into
            // the request first.
            return HandleExceptions(async () =>
            {
                var httpResponse = await SendThrowUnsuccessfulAsync(resourceUri, method, accessCondition, content != null ? new ObjectContent<TIn>(content, _preferedFormatter) : null, completionOption: completionOption, cancellationToken: cancellationToken);

                return new RestResourceObject<TOut>
                {
                    HttpStatusCode = httpResponse.StatusCode,
                    ETag = httpResponse.Headers.ETag?.Tag,
                    Object = await httpResponse.Content.ReadAsAsync<TOut>(_preferedFormatters, cancellationToken)
                };
            });
        }

        /// <summary>
        /// Returns 'true' if request is successful, 'false' if HttpStatusCode is NotFound
        /// </summary>
        public Task<bool> IfExistsAsync(string resourceUri, HttpMethod method, RESTAccessCondition accessCondition = null, HttpCompletionOption completionOption = HttpCompletionOption.ResponseContentRead, CancellationToken cancellationToken = default(CancellationToken))
        {
            // Uses the non-throwing send so 404 can be told apart from other failures. For
            // example, 200 or 204 gives true, 404 gives false, and 409 or 500 throws the exception
            // built by GetExceptionAsync.
            return HandleExceptions(async () =>
            {
                var requestMessage = CreateRequest(resourceUri, method, accessCondition);
                var response = await SendAsync(requestMessage, completionOption, cancellationToken);
                if (response.IsSuccessStatusCode)
                    return true;

                if (response.StatusCode == HttpStatusCode.NotFound)
                    return false;

                throw await response.GetExceptionAsync(cancellationToken);
            });
        }

        /// <summary>
        /// Calls API and receives response as stream
        /// </summary>
        [Obsolete]
        public Task<RESTResource> ReadAsStreamThrowUnsuccessfulAsync(string resourceUri, HttpMethod method, RESTAccessCondition accessCondition = null, long? bytesFrom = null, long? bytesTo = null, HttpCompletionOption completionOption = HttpCompletionOption.ResponseContentRead, CancellationToken cancellationToken = default(CancellationToken))
        {
            return HandleExceptions(async () =>
            {
                // The request is built separately so the Range header can be set before sending.
                var request = CreateRequest(resourceUri, method, accessCondition);
                // Range is set only when bytesFrom is given. For example, bytesFrom 0 and bytesTo
                // 99 ask for bytes=0-99, the first 100 bytes. A null bytesTo asks for everything
                // from bytesFrom, and bytesTo alone is ignored.
                if (bytesFrom != null)
                    request.Headers.Range = new RangeHeaderValue(bytesFrom, bytesTo);

                var response = await SendThrowUnsuccessfulAsync(request, completionOption, cancellationToken);
                // The obsolete result type carries only the stream and ETag, without the status
                // code.
                return new RESTResource
                {
                    Stream = await GetDecompressedStreamFromResponse(response),
                    ETag = response.Headers?.ETag?.Tag
                };
            });
        }

        /// <summary>
        /// Calls API and receives response as stream
        /// </summary>
        public Task<RestResourceStream> ReadStreamAsync(string resourceUri, HttpMethod method, RESTAccessCondition accessCondition = null, long? bytesFrom = null, long? bytesTo = null, HttpCompletionOption completionOption = HttpCompletionOption.ResponseContentRead, CancellationToken cancellationToken = default(CancellationToken))
        {
            return HandleExceptions(async () =>
            {
                var request = CreateRequest(resourceUri, method, accessCondition);
                if (bytesFrom != null)
                    request.Headers.Range = new RangeHeaderValue(bytesFrom, bytesTo);

                var response = await SendThrowUnsuccessfulAsync(request, completionOption, cancellationToken);
                // The status is kept so a caller can tell a full 200 body from a 206 partial one,
                // since both pass the success check.
                return new RestResourceStream
                {
                    HttpStatusCode = response.StatusCode,
                    Stream = await GetDecompressedStreamFromResponse(response),
                    ETag = response.Headers?.ETag?.Tag
                };
            });
        }

        /// <summary>
        /// Calls API with a payload and receives response as stream
        /// </summary>
        [Obsolete]
        public Task<RESTResource> ReadAsStreamThrowUnsuccessfulAsync<TIn>(string resourceUri, HttpMethod method, TIn content, RESTAccessCondition accessCondition = null, HttpCompletionOption completionOption = HttpCompletionOption.ResponseContentRead, CancellationToken cancellationToken = default(CancellationToken))
            where TIn : class
        {
            return HandleExceptions(async () =>
            {
                // Payload variant: no Range support, and a null payload sends no body.
                var request = CreateRequest(resourceUri, method, accessCondition, content != null ? new ObjectContent<TIn>(content, _preferedFormatter) : null);
                var response = await SendThrowUnsuccessfulAsync(request, completionOption, cancellationToken);
                return new RESTResource
                {
                    Stream = await GetDecompressedStreamFromResponse(response),
                    ETag = response.Headers?.ETag?.Tag
                };
            });
        }

        /// <summary>
        /// Calls API with a payload and receives response as stream
        /// </summary>
        public Task<RestResourceStream> ReadStreamAsync<TIn>(string resourceUri, HttpMethod method, TIn content, RESTAccessCondition accessCondition = null, HttpCompletionOption completionOption = HttpCompletionOption.ResponseContentRead, CancellationToken cancellationToken = default(CancellationToken))
            where TIn : class
        {
            return HandleExceptions(async () =>
            {
                // Same as the obsolete variant, but the result also carries the status code.
                var request = CreateRequest(resourceUri, method, accessCondition, content != null ? new ObjectContent<TIn>(content, _preferedFormatter) : null);
                var response = await SendThrowUnsuccessfulAsync(request, completionOption, cancellationToken);
                return new RestResourceStream
                {
                    HttpStatusCode = response.StatusCode,
                    Stream = await GetDecompressedStreamFromResponse(response),
                    ETag = response.Headers?.ETag?.Tag
                };
            });
        }

        /// <summary>
        /// Set your stream content into HttpContent, but before stream receives content, check result of Http Response.
        /// It could be failed in preconditions
        /// </summary>
        public Task<Stream> WriteStreamThrowUnsuccessfulAsync(string resourceUri, HttpMethod method, RESTAccessCondition accessCondition = null, HttpCompletionOption completionOption = HttpCompletionOption.ResponseContentRead, CancellationToken cancellationToken = default(CancellationToken))
        {
            // Returns a writable request-body stream while the request is still in flight. The
            // caller writes the upload into it and closes it, and the send completes only after
            // that.
            return HandleExceptions<Stream>(async () =>
            {
                // Kept outside the continuation so the same task can be handed to the returned
                // stream.
                Task<HttpResponseMessage> sendTask;
                var requestMessage = CreateRequest(resourceUri, method, accessCondition);

                //push data to request stream
                var tcs = new TaskCompletionSource<Stream>();
                // PushStreamContent invokes this callback when HttpClient starts serializing the
                // body. Completing tcs passes the open request stream out without closing it, so
                // the body stays open for the caller.
                requestMessage.Content = new PushStreamContent((stream, content, context) => tcs.SetResult(stream));

                //setting chunked encoding, since we don't know the size in advance
                requestMessage.Headers.TransferEncodingChunked = true;
                // Marks the body as raw bytes, since no formatter is involved in this upload.
                requestMessage.Content.Headers.ContentType = new MediaTypeHeaderValue("application/octet-stream");

                // Not awaited: the body finishes only when the caller closes the stream handed
                // back below, so waiting for the response here would never end.
                sendTask = SendAsync(requestMessage, completionOption, cancellationToken); 

                // A send that ends before the body callback runs releases the wait with its failure.
                sendTask.ContinueWith(t =>
                {
                    // Try variants are used because the body callback may already have completed
                    // tcs. In that case a later failure changes nothing here and is left to the
                    // send task held by the returned stream.
                    if (t.IsFaulted)
                        tcs.TrySetException(t.Exception.InnerExceptions);
                    else if (t.IsCanceled)
                        tcs.TrySetCanceled();
                }, TaskContinuationOptions.ExecuteSynchronously);

                //waiting for an actual request stream
                return new ReportExceptionOnCloseStream(await tcs.Task, sendTask, cancellationToken);
            });
        }

        /// <summary>
        /// Sends a specified request and throws an exception if HttpResponseMessage is unsuccessful
        /// </summary>
        public async Task<HttpResponseMessage> SendThrowUnsuccessfulAsync(HttpRequestMessage request, HttpCompletionOption completionOption = HttpCompletionOption.ResponseContentRead, CancellationToken cancellationToken = default(CancellationToken))
        {
            // The single place where a non-2xx status, such as 404 or 500, becomes an exception
            // via the response's GetExceptionAsync; all 2xx codes pass through unchanged.
            var response = await SendAsync(request, completionOption: completionOption, cancellationToken: cancellationToken);
            if (!response.IsSuccessStatusCode)
                throw await response.GetExceptionAsync(cancellationToken);
            return response;
        }

        /// <summary>
        /// Sends a specified request
        /// </summary>
        public async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, HttpCompletionOption completionOption = HttpCompletionOption.ResponseContentRead, CancellationToken cancellationToken = default(CancellationToken))
        {
            // Every request ends here, so each one passes through the compression and retry
            // handlers and the default headers set in CreateHttpClient.
            return await _httpClient.SendAsync(request, completionOption, cancellationToken);
        }

        /// <summary>
        /// Creates a request message for the specified resource
        /// </summary>
        public HttpRequestMessage CreateRequest(string resourceUri, HttpMethod method, RESTAccessCondition accessCondition = null, HttpContent content = null)
        {
            // See GetFullResourceUri for how the server address and resource path are joined.
            var fullResourceUri = GetFullResourceUri(resourceUri);
            var requestMessage = new HttpRequestMessage(method, fullResourceUri);

            // A null access condition leaves the request without conditional headers.
            accessCondition?.ApplyToRequest(requestMessage);
            // A null content leaves the request without a body.
            if (content != null)
                requestMessage.Content = content; //replace HttpContentHeaders

            // Sent as "Bearer <token>" on every request built here. Requests built elsewhere and
            // passed straight to SendAsync do not get it.
            if (!string.IsNullOrWhiteSpace(_accessToken))
                requestMessage.Headers.Authorization = new AuthenticationHeaderValue("Bearer", _accessToken);

            // These headers are added per request, so they come on top of the client's default
            // Accept and Accept-Encoding headers.
            if (_customHeaders != null)
            {
                foreach (var header in _customHeaders)
                    requestMessage.Headers.Add(header.Key, header.Value);
            }

            return requestMessage;
        }

        /// <summary>
        /// Runs once from the constructor, after all fields it reads have been assigned.
        /// </summary>
        private HttpClient CreateHttpClient()
        {
            // The chain is built from the inside out. The base handler is innermost, compression
            // wraps it, and retry, when enabled, wraps both, so each retried attempt goes through
            // compression again.
            HttpMessageHandler handler = _messageHandler?.Invoke() ?? new HttpClientHandler();
            if (_useGzipCompression)
                handler = new ClientCompressionHandler(handler, new GZipCompressor(), new DeflateCompressor());

            // The lambda reads _retryPolicy at call time instead of capturing its current value,
            // which is what lets AdjustRetryPolicy apply later.
            if (_useRetryDelegate)
                handler = new RetryDelegatingHandler(handler, () => _retryPolicy);

            // Owns the handler chain; disposing the client in Dispose also disposes the handlers.
            var httpClient = new HttpClient(handler)
            {
                Timeout = _requestTimeout
            };

            // Advertises gzip and deflate only when the compression handler is in the chain.
            if (_useGzipCompression)
            {
                httpClient.DefaultRequestHeaders.AcceptEncoding.Add(new StringWithQualityHeaderValue("gzip"));
                httpClient.DefaultRequestHeaders.AcceptEncoding.Add(new StringWithQualityHeaderValue("deflate"));
            }

            // Accept is rebuilt from the preferred formatter. With the default JSON formatter it
            // lists application/json and text/json.
            httpClient.DefaultRequestHeaders.Accept.Clear();
            foreach (var mediaType in _preferedFormatter.SupportedMediaTypes)
                httpClient.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue(mediaType.MediaType));

            return httpClient;
        }

        private Uri GetFullResourceUri(string resourceUri)
        {
            return new Uri((_serverUri != null ? _serverUri.ToString().TrimEnd('/') + "/" : "") + resourceUri);
        }
        
        /// <summary>
        /// Only HttpException is converted to RESTException; other exceptions, including
        /// cancellation, propagate unchanged. Awaiting inside the try also catches faults raised
        /// asynchronously.
        /// </summary>
        private async Task<T> HandleExceptions<T>(Func<Task<T>> action)
        {
            try
            {
                return await action();
            }
            catch(HttpException httpEx)
            {
                throw new RESTException(httpEx);
            }
        }

        private async Task<Stream> GetDecompressedStreamFromResponse(HttpResponseMessage response)
        {
            // Only an application/zip body is treated as an archive here. Transport-level gzip or
            // deflate is left to the handler chain.
            var responseMediaType = response.Content.Headers.ContentType?.MediaType;
            var isCompressed = responseMediaType == "application/zip";

            // Holds the response stream itself, not a task.
            var readAsStreamTask = await response.Content.ReadAsStreamAsync();
            return isCompressed ? DecompressStream(readAsStreamTask) : readAsStreamTask;
        }

        private MemoryStream DecompressStream(Stream archive)
        {
            // Rewinds when possible so the archive reader starts at the first byte.
            if (archive.CanSeek)
                archive.Seek(0, SeekOrigin.Begin);
            var outputStream = new MemoryStream();
            // The archive is opened without leaveOpen, so disposing it also closes the response
            // stream; the caller gets only the memory copy.
            using (var zipArchive = new ZipArchive(archive, ZipArchiveMode.Read, false))
            {
                // Single() throws InvalidOperationException unless the archive has exactly one
                // entry, and that entry is copied fully into memory.
                using (var entryStream = zipArchive.Entries.Single().Open())
                {
                    entryStream.CopyTo(outputStream);

                    // Rewinds the copy so callers read it from the start.
                    outputStream.Seek(0, SeekOrigin.Begin);
                    return outputStream;
                }
            }
        }

        public void Dispose()
        {
            // Disposes the shared client and its handlers; any later send on this instance will
            // fail.
            _httpClient?.Dispose();
        }
    }
}
