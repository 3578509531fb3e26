using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;

namespace Eldatix.CD.Storage
{
    /// <summary>
    ///     Wraps <see cref="HttpClient" />. Could have been implemented within a traditional arrow stack (i.e. REST ->
    ///     Service -> Storage / Storage Abstraction), however, implementing it as a single class gives more readable code.
    /// </summary>
    internal sealed class RestClient
    {
        /// <summary>
        ///     Create a new instance of <see cref="RestClient" />.
        /// </summary>
        /// <param name="messageHandler">
        ///     Optional parameter. If a message handler is not provided, `new HttpClientHandler()` will
        ///     be used instead.
        /// </param>
        public RestClient(HttpMessageHandler messageHandler = null)
        {
            _messageHandler = messageHandler;
        }

        /// <summary>
        ///     Sends a request to the HTTP endpoint. Response message is returned in all
        ///     cases, no matter the HTTP status code of the server (2xx, 4xx, 5xx). In case of network error
        ///     (e.g. DNS name resolution error) exception is thrown.
        /// </summary>
        /// <param name="request">Request to send</param>
        /// <param name="cancellationToken">Cancel the request</param>
        /// <returns>Task containing an instance of <see cref="HttpResponseMessage" /></returns>
        public async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            // A new HttpClient is built for every call. SendAsync with the default completion
            // option buffers the whole response body before it completes, so the returned content
            // stays readable after this client is disposed.
            using (var client = CreateHttpClient())
            {
                return await client.SendAsync(request, cancellationToken).ConfigureAwait(false);
            }
        }

        /// <summary>
        ///     Sends a request to the HTTP endpoint and checks for unsuccessful status code afterwards. Throws an
        ///     <see cref="Exception" /> if the HTTP return code is 4xx or 5xx.
        /// </summary>
        /// <param name="request">Request to send</param>
        /// <param name="cancellationToken">Cancel the request</param>
        /// <returns>Task containing an instance of <see cref="HttpResponseMessage" /></returns>
        public async Task<HttpResponseMessage> SendThrowUnsuccessfulAsync(
            HttpRequestMessage request,
            CancellationToken cancellationToken)
        {
            var response = await SendAsync(request, cancellationToken).ConfigureAwait(false);

            // Any status of 400 or more counts as failure. 3xx and other codes below 400 are
            // returned to the caller as they are.
            if ((int) response.StatusCode >= 400)
            {
                var exception = await GetExceptionAsync(response, cancellationToken).ConfigureAwait(false);
                throw exception;
            }

            return response;
        }

        /// <summary>
        ///     Attempts to extract error info from <see cref="HttpResponseMessage" />, returns a new instance of
        ///     <see cref="Exception" /> containing all extracting error details.
        /// </summary>
        /// <param name="response">Response containing error</param>
        /// <param name="cancellationToken">Cancel the operation</param>
        /// <returns></returns>
        public async Task<Exception> GetExceptionAsync(HttpResponseMessage response, CancellationToken cancellationToken)
        {
            if (response == null)
            {
                throw new ArgumentNullException(nameof(response));
            }

            // The error body is parsed by the Web API client formatters into ErrorContract.
            ErrorContract error = null;
            try
            {
                error = await response.Content.ReadAsAsync<ErrorContract>(cancellationToken).ConfigureAwait(false);
            }
            catch (Exception ex) when (!(ex is OperationCanceledException))
            {
                // A body that cannot be read as an error contract leaves only the reason phrase.
            }

            var message = response.ReasonPhrase;

            // When no error contract was read, the message is the bare reason phrase and the error
            // code is null.
            if (error != null)
            {
                // Example: a 404 with reason "Not Found" and error message "Blob missing" gives
                // "Not Found: Blob missing".
                message += ": " + error.Message;
            }

            return new CDStorageException(message, error?.Code, response.StatusCode);
        }

        /// <summary>
        ///     Creates an instance of <see cref="HttpClient" />, using the provided or default
        ///     <see cref="HttpMessageHandler" />
        /// </summary>
        /// <returns>An instance of <see cref="HttpClient" /></returns>
        private HttpClient CreateHttpClient()
        {
            // Pass null for the message handler to create a default one
            var client = _messageHandler == null ? new HttpClient() : new HttpClient(_messageHandler, false);

            // Specify that we are using JSON Accept header by default.
            client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));

            return client;
        }

        private readonly HttpMessageHandler _messageHandler;
    }
}
