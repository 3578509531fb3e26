using System;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;

namespace Eldatix.AP.RESTClient.Client
{
    public static class HttpResponseMessageExtensions
    {
        /// <summary>
        /// Builds a <see cref="RESTException"/> from an unsuccessful response: the reason phrase and, where the
        /// body is a JSON error ({"Message": ..., "Code": ...}), its message and code.
        /// </summary>
        public static async Task<Exception> GetExceptionAsync(this HttpResponseMessage response, CancellationToken cancellationToken)
        {
            if (response == null)
            {
                throw new ArgumentNullException(nameof(response));
            }

            var message = response.ReasonPhrase;
            string code = null;
            var body = response.Content == null ? null : await response.Content.ReadAsStringAsync().ConfigureAwait(false);
            if (!string.IsNullOrWhiteSpace(body) && body.TrimStart().StartsWith("{", StringComparison.Ordinal))
            {
                try
                {
                    var error = JObject.Parse(body);
                    code = (string)error["Code"];
                    var errorMessage = (string)error["Message"];
                    if (errorMessage != null)
                    {
                        message += ": " + errorMessage;
                    }
                }
                catch (Newtonsoft.Json.JsonException)
                {
                    // Not an error object: the reason phrase alone is the message.
                }
            }

            return new RESTException(message, code, response.StatusCode);
        }
    }
}
